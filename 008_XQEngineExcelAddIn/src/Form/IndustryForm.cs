/*
 * Shows a modal picker for macro industry indicators. Area, country, group and subgroup combos
 * fill a query list from DAQEngineCommMgr.QueryMacroIndustryInfo, and the user copies entries into
 * an ordered selection list. Each combo change cancels any running lookup and starts a background
 * task. That task queries the levels below, taking the first entry at each level, and posts the
 * results back with BeginInvoke. A hash set shared by the add and delete paths keeps the selection
 * free of repeats. On close, the selection, the chosen frequency and either a record count or a
 * date range are copied into public fields for the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using DAQEngineComm;
using DAQEngineComm.Data;
using System.Threading;

namespace XQEngineExcelAddIn.Form
{
    /// <summary>
    /// The public result fields hold the user's choices only after IndustryForm_FormClosed has run;
    /// read earlier, they still have their initial defaults.
    /// </summary>
    public class IndustryForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cancellation source for the lookup task in m_Task. Each combo handler cancels it and
        /// replaces both before starting a new lookup, so a superseded cascade stops at its next
        /// cancellation check.
        /// </summary>
        private CancellationTokenSource m_ctsTask;
        private Task m_Task;

        /// <summary>
        /// Filled from FrequencyComboBox on close; null until then.
        /// </summary>
        public ExcelFrequencyInfo SelectFreq = null;
        public string DateRange;
        /// <summary>
        /// Copied from the date pickers on close, together with EndDate; they matter when
        /// UseDataCount is false.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Codes already shown in SelectionStockListView. AddStockNO2SelectionList checks it to
        /// refuse duplicates, and DelBtn_Click removes from it so a deleted code can be added
        /// again.
        /// </summary>
        private HashSet<string> m_mapSelectDetail = new HashSet<string>();
        /// <summary>
        /// Consulted on close: when it lacks field ID 134, that ID is appended to
        /// ResultQuoteFieldIDList.
        /// </summary>
        private HashSet<int> m_mapSelectFieldID = new HashSet<int>();
        /// <summary>
        /// (code, name) pairs in the on-screen order of the selection list, built on close.
        /// </summary>
        public List<Tuple<string, string>> ResultDataDetailList = new List<Tuple<string, string>>();
        public List<int> ResultQuoteFieldIDList = new List<int>();
        /// <summary>
        /// Initial values; on close they take the state of DataCountRadioBtn and DataCountSpin.
        /// </summary>
        public bool UseDataCount = true;
        public int DataCount = 260;
        /// <summary>
        /// Frequencies offered in FrequencyComboBox, in this order; any type with no entry in
        /// FrequencyFieldMgr.FieldMap is left out.
        /// </summary>
        private List<FrequencyType> DataFreqList = new List<FrequencyType>()
        {
            FrequencyType.eFrequencyDay,
            FrequencyType.eFrequencyWeek,
            FrequencyType.eFrequencyMonth,
            FrequencyType.eFrequency4Month,
            FrequencyType.eFrequencyQuarter,
        };

        public IndustryForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers attached here are detached in IndustryForm_FormClosed, so the shared manager
        /// instance stops calling into the form once it has closed.
        /// </summary>
        private void IndustryForm_Load(object sender, EventArgs e)
        {
            // Null-conditional: initialisation is skipped when GlobalData.ThisApp is null.
            GlobalData.ThisApp?.Init(true);
            // InitUI binds the area list, which starts the first lookup, so the combos are
            // populated before the user interacts.
            InitUI();
            DAQEngineCommMgr.instance.OnConnectStatus += OnConnectStatus;
            DAQEngineCommMgr.instance.OnDataReadyNotify += OnDataReadyNotify;
            DAQEngineCommMgr.instance.OnSymbolCacheInitFinish += OnSymbolCacheInitFinish;
        }

        /// <summary>
        /// Runs on every close, whether through Finish, Cancel or the window frame, so results are
        /// collected regardless of DialogResult.
        /// </summary>
        private void IndustryForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // Tag holds the code and Text the display name, as set in
                // AddStockNO2SelectionList.
                for (int i = 0; i < SelectionStockListView.Items.Count; ++i)
                {
                    ResultDataDetailList.Add(new Tuple<string, string>(SelectionStockListView.Items[i].Tag.ToString(), SelectionStockListView.Items[i].Text));
                }

                if (!m_mapSelectFieldID.Contains(134))
                {
                    ResultQuoteFieldIDList.Add(134);
                }

                // The combo is bound to a dictionary, so SelectedItem is a KeyValuePair. A null
                // selection makes this unboxing throw; the catch logs it, and the fields below
                // keep their earlier values.
                SelectFreq = ((KeyValuePair<string, ExcelFrequencyInfo>)FrequencyComboBox.SelectedItem).Value;
                UseDataCount = DataCountRadioBtn.Checked;
                DataCount = (int)DataCountSpin.Value;
                StartDate = StartDateTimePicker.Value;
                EndDate = EndDateTimePicker.Value;
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }

            // Kept outside the try so the handlers are detached even when collecting results
            // fails.
            DAQEngineCommMgr.instance.OnConnectStatus -= OnConnectStatus;
            DAQEngineCommMgr.instance.OnDataReadyNotify -= OnDataReadyNotify;
            DAQEngineCommMgr.instance.OnSymbolCacheInitFinish -= OnSymbolCacheInitFinish;
        }

        /// <summary>
        /// Sets up both lists, the frequency combo and the area combo. A failure is logged, and the
        /// form stays open with whatever was already set up.
        /// </summary>
        private void InitUI()
        {
            try
            {
                RefreshPanel();

                //初始化商品清單1
                string[] QueryFieldName = null;
                int[] QueryFieldWidth = null;
                QueryFieldName = new string[] { "數據名稱" };
                QueryFieldWidth = new int[] { 200 };
                Color[] QueryHeadForeColors = new Color[] { System.Drawing.Color.Black };

                InitListView(QueryStockListView, QueryFieldName, QueryFieldWidth, false);
                //商品清單2，Hide Column Header
                InitListView(SelectionStockListView, QueryFieldName, QueryFieldWidth, true);

                //資料長度
                DataCountSpin.Maximum = decimal.MaxValue;

                //初始化資料週期
                InitFrequencyComboBox(FrequencyComboBox, DataFreqList);
                // Runs after InitFrequencyComboBox; both reset DataCountSpin's range, and binding
                // the areas starts the first cascade lookup.
                InitAreaComboBox(AreaComboBox);
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>
        /// Enables the spin box in record-count mode and the two date pickers otherwise; called
        /// from InitUI, on each radio change and on Finish.
        /// </summary>
        private void RefreshPanel ()
        {
            DataCountSpin.Enabled = DataCountRadioBtn.Checked;

            StartDateTimePicker.Enabled = !(DataCountRadioBtn.Checked);
            EndDateTimePicker.Enabled = !(DataCountRadioBtn.Checked);
        }

        /// <summary>
        /// When bColumnHeadersVisible is true, the header is hidden with HeaderStyle.None. So
        /// InitUI's call with false keeps the query list's header, and the call with true removes
        /// the selection list's.
        /// </summary>
        private bool InitListView(ListView view, string[] fieldName, int[] fieldWidth, bool bColumnHeadersVisible = true)
        {
            view.View = System.Windows.Forms.View.Details;
            view.FullRowSelect = true;
            // Clearing first means a repeated call does not stack duplicate columns.
            view.Columns.Clear();
            if (bColumnHeadersVisible)
            {
                view.HeaderStyle = ColumnHeaderStyle.None;
            }
            // fieldWidth must be at least as long as fieldName; each name becomes one column with
            // the width at the same index.
            for (int i = 0; i < fieldName.Length; ++i)
            {
                ColumnHeader cHeader = new ColumnHeader();
                cHeader.Text = fieldName[i];
                cHeader.Width = fieldWidth[i];
                view.Columns.Add(cHeader);
            }
            return true;
        }

        /// <summary>
        /// Builds the dictionary from DataFreqList, keyed by ExcelFrequencyInfo.Name, so a later
        /// frequency with the same name replaces an earlier one. DataCountSpin's range is reset to
        /// min..max, by default 0 to decimal.MaxValue.
        /// </summary>
        private bool InitFrequencyComboBox(ComboBox combobox, object comboSource, decimal min = 0, decimal max = decimal.MaxValue)
        {
            DataCountSpin.Minimum = min;
            DataCountSpin.Maximum = max;

            Dictionary<string, ExcelFrequencyInfo> dataSource = new Dictionary<string, ExcelFrequencyInfo>();
            foreach (FrequencyType type in DataFreqList)
            {
                ExcelFrequencyInfo ft = null;
                if (FrequencyFieldMgr.instance.FieldMap.TryGetValue(type, out ft))
                {
                    dataSource[ft.Name] = ft;
                }
            }
            // A BindingSource over the dictionary exposes KeyValuePair items: Key is displayed,
            // and Value is what FrequencyComboBox_SelectedIndexChanged and IndustryForm_FormClosed
            // read.
            combobox.DataSource = new BindingSource(dataSource, null);
            combobox.DisplayMember = "Key";
            combobox.ValueMember = "Value";

            return true;
        }

        /// <summary>
        /// Four empty arguments query the top level, which returns area names separated by ';'. The
        /// spin box range is reset as in InitFrequencyComboBox.
        /// </summary>
        private bool InitAreaComboBox(ComboBox combobox, decimal min = 0, decimal max = decimal.MaxValue)
        {
            DataCountSpin.Minimum = min;
            DataCountSpin.Maximum = max;

            string sResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo("", "", "", "");
            // Example: "X;Y" gives two areas. An empty result still yields one empty entry, which
            // AreaComboBox_SelectedIndexChanged rejects with its IsNullOrEmpty check.
            string[] sAreaList = sResult.Split(';');
            // Binding selects an entry and raises SelectedIndexChanged, which starts the first
            // cascade in AreaComboBox_SelectedIndexChanged.
            combobox.DataSource = new BindingSource(sAreaList, null);
            combobox.SelectedText = sAreaList[0];
            return true;
        }

        /// <summary>
        /// Manager callbacks may arrive on another thread. BeginInvoke needs a window handle, so
        /// calls that come before the handle exists or after disposal are dropped.
        /// </summary>
        private void OnSymbolCacheInitFinish()
        {
            if (!IsHandleCreated) return;
            if (IsDisposed) return;
            BeginInvoke(new MethodInvoker(() =>
            {
                // This runs on the UI thread, so it pauses the form's message loop for half a
                // second.
                Thread.Sleep(500);
            }));
        }

        private void OnDataReadyNotify(ResultWaiter waiter)
        {
            // BeginInvoke throws without a window handle, hence the guard; OnConnectStatus uses
            // the same one.
            if (!IsHandleCreated) return;
            BeginInvoke(new MethodInvoker(() =>
            {

            }));
        }

        private void OnConnectStatus(bool bIsConnected)
        {
            if (!IsHandleCreated) return;
            BeginInvoke(new MethodInvoker(() =>
            {

            }));
        }

        /// <summary>
        /// Top of the cascade. After the area changes, the task queries that area's countries, then
        /// the groups of the first country, the subgroups of the first group, and finally the
        /// detail list of that subgroup. Each level narrows the query by one more argument.
        /// </summary>
        private void AreaComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (AreaComboBox.SelectedIndex >= AreaComboBox.Items.Count)
                return;
            // The selection is read here, on the UI thread, so the task captures a string rather
            // than reading the control from another thread.
            string sSelectArea = AreaComboBox.Items[AreaComboBox.SelectedIndex] as string;
            if (string.IsNullOrEmpty(sSelectArea))
                return;

            // Only a task that is still running is cancelled.
            if (m_Task != null && (m_Task.IsCanceled || m_Task.IsCompleted || m_Task.IsFaulted) == false)
            {
                if (m_Task.Status != TaskStatus.RanToCompletion)
                {
                    m_ctsTask.Cancel();
                    // Cancel signals the token's wait handle, so this returns as soon as
                    // cancellation is recorded. The old task is not awaited; it stops at its next
                    // IsCancellationRequested check.
                    m_ctsTask.Token.WaitHandle.WaitOne();
                }
            }
            //初始化商品清單
            QueryStockListView.Items.Clear();
            // New source for the new task. Passing m_ctsTask.Token to StartNew also lets the task
            // be cancelled before it begins running.
            m_ctsTask = new CancellationTokenSource();
            m_Task = Task.Factory.StartNew(() =>
            {
                // Copied into a local, so later checks in this task keep using one source even
                // after a newer handler reassigns m_ctsTask.
                CancellationTokenSource ctsTask = m_ctsTask;

                // Returns the area's countries as a ';'-separated string. Before each next query,
                // the task checks for cancellation and for an empty result.
                string sCountryResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, "", "", "", ctsTask);
                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (string.IsNullOrEmpty(sCountryResult))
                {
                    return;
                }
                string[] sCountryList = sCountryResult.Split(';');

                // Only the first country, group and subgroup are followed, matching the first
                // entries that rebinding shows in the lower combos.
                string sGroupResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sCountryList[0], "", "", ctsTask);
                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (string.IsNullOrEmpty(sGroupResult))
                {
                    return;
                }
                string[] sGroupList = sGroupResult.Split(';');

                string sSubGroupResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sCountryList[0], sGroupList[0], "", ctsTask);
                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (string.IsNullOrEmpty(sSubGroupResult))
                {
                    return;
                }
                string[] sSubGroupList = sSubGroupResult.Split(';');

                string sSelectCountry = sCountryList[0];
                string sSelectGroup = sGroupList[0];
                string sSelectSubGroup = sSubGroupList[0];

                string sResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sSelectCountry, sSelectGroup, sSelectSubGroup, ctsTask);
                // The detail string alternates code and name; it is split here and paired on the
                // UI thread below.
                string[] sDetailList = sResult.Split(';');

                // Checked after the last query and before touching the form, so a cascade
                // cancelled by then does not post its results.
                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                // BeginInvoke on a disposed form throws, hence this check.
                if (IsDisposed)
                    return;

                BeginInvoke(new MethodInvoker(() =>
                {
                    // Setting DataSource raises SelectedIndexChanged. The handler is detached
                    // during rebinding so it does not start another cascade that would cancel this
                    // one; the same applies to the two combos below.
                    CountryComboBox.SelectedIndexChanged -= new EventHandler(CountryComboBox_SelectedIndexChanged);
                    CountryComboBox.DataSource = new BindingSource(sCountryList, null);
                    CountryComboBox.Update();
                    CountryComboBox.SelectedIndexChanged += new EventHandler(CountryComboBox_SelectedIndexChanged);

                    GroupComboBox.SelectedIndexChanged -= new EventHandler(GroupComboBox_SelectedIndexChanged);
                    GroupComboBox.DataSource = new BindingSource(sGroupList, null);
                    GroupComboBox.Update();
                    GroupComboBox.SelectedIndexChanged += new EventHandler(GroupComboBox_SelectedIndexChanged);

                    SubGroupComboBox.SelectedIndexChanged -= new EventHandler(SubGroupComboBox_SelectedIndexChanged);
                    SubGroupComboBox.DataSource = new BindingSource(sSubGroupList, null);
                    SubGroupComboBox.Update();
                    SubGroupComboBox.SelectedIndexChanged += new EventHandler(SubGroupComboBox_SelectedIndexChanged);

                    //Add 數據名稱
                    QueryStockListView.Items.Clear();
                    QueryStockListView.BeginUpdate();
                    // Pairs entries two at a time: "C1;N1;C2;N2" gives items (C1,N1) and (C2,N2).
                    // With an odd count, the last code has no name and is skipped. Tag keeps the
                    // code and Text shows the name.
                    for (int i = 0; i < sDetailList.Length && (i + 1) < sDetailList.Length; i = i + 2)
                    {
                        ListViewItem item = new ListViewItem(sDetailList[i]);
                        item.Tag = sDetailList[i];
                        item.Text = sDetailList[i + 1];
                        QueryStockListView.Items.Add(item);
                    }
                    QueryStockListView.EndUpdate();
                }));
            }, m_ctsTask.Token);
        }

        /// <summary>
        /// Works like AreaComboBox_SelectedIndexChanged one level down: it keeps the chosen area
        /// and country and follows the first group and its first subgroup.
        /// </summary>
        private void CountryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CountryComboBox.SelectedIndex >= CountryComboBox.Items.Count)
                return;
            string sSelectArea = AreaComboBox.Items[AreaComboBox.SelectedIndex] as string;
            string sSelectCountry = CountryComboBox.Items[CountryComboBox.SelectedIndex] as string;
            if (string.IsNullOrEmpty(sSelectArea) || string.IsNullOrEmpty(sSelectCountry))
                return;

            if (m_Task != null && (m_Task.IsCanceled || m_Task.IsCompleted || m_Task.IsFaulted) == false)
            {
                if (m_Task.Status != TaskStatus.RanToCompletion)
                {
                    m_ctsTask.Cancel();
                    m_ctsTask.Token.WaitHandle.WaitOne();
                }
            }
            //初始化商品清單
            QueryStockListView.Items.Clear();
            m_ctsTask = new CancellationTokenSource();
            m_Task = Task.Factory.StartNew(() =>
            {
                CancellationTokenSource ctsTask = m_ctsTask;
                string sGroupResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sSelectCountry, "", "", ctsTask);
                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (string.IsNullOrEmpty(sGroupResult))
                {
                    return;
                }
                string[] sGroupList = sGroupResult.Split(';');

                string sSubGroupResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sSelectCountry, sGroupList[0], "", ctsTask);
                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (string.IsNullOrEmpty(sSubGroupResult))
                {
                    return;
                }
                string[] sSubGroupList = sSubGroupResult.Split(';');

                string sSelectGroup = sGroupList[0];
                string sSelectSubGroup = sSubGroupList[0];

                string sResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sSelectCountry, sSelectGroup, sSelectSubGroup, ctsTask);
                string[] sDetailList = sResult.Split(';');

                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (IsDisposed)
                    return;

                BeginInvoke(new MethodInvoker(() =>
                {
                    // The country combo is not rebound, so the user's country choice stays
                    // selected.
                    GroupComboBox.SelectedIndexChanged -= new EventHandler(GroupComboBox_SelectedIndexChanged);
                    GroupComboBox.DataSource = new BindingSource(sGroupList, null);
                    GroupComboBox.Update();
                    GroupComboBox.SelectedIndexChanged += new EventHandler(GroupComboBox_SelectedIndexChanged);

                    SubGroupComboBox.SelectedIndexChanged -= new EventHandler(SubGroupComboBox_SelectedIndexChanged);
                    SubGroupComboBox.DataSource = new BindingSource(sSubGroupList, null);
                    SubGroupComboBox.Update();
                    SubGroupComboBox.SelectedIndexChanged += new EventHandler(SubGroupComboBox_SelectedIndexChanged);

                    //Add 數據名稱
                    QueryStockListView.Items.Clear();
                    QueryStockListView.BeginUpdate();
                    for (int i = 0; i < sDetailList.Length && (i + 1) < sDetailList.Length; i = i + 2)
                    {
                        ListViewItem item = new ListViewItem(sDetailList[i]);
                        item.Tag = sDetailList[i];
                        item.Text = sDetailList[i + 1];
                        QueryStockListView.Items.Add(item);
                    }
                    QueryStockListView.EndUpdate();
                }));
            }, m_ctsTask.Token);
        }

        /// <summary>
        /// Keeps area, country and group, re-queries the subgroups and loads the details of the
        /// first one; only the subgroup combo is rebound.
        /// </summary>
        private void GroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (GroupComboBox.SelectedIndex >= GroupComboBox.Items.Count)
                return;
            string sSelectArea = AreaComboBox.Items[AreaComboBox.SelectedIndex] as string;
            string sSelectCountry = CountryComboBox.Items[CountryComboBox.SelectedIndex] as string;
            string sSelectGroup = GroupComboBox.Items[GroupComboBox.SelectedIndex] as string;
            if (string.IsNullOrEmpty(sSelectArea) || string.IsNullOrEmpty(sSelectCountry) || string.IsNullOrEmpty(sSelectGroup))
                return;

            if (m_Task != null && (m_Task.IsCanceled || m_Task.IsCompleted || m_Task.IsFaulted) == false)
            {
                if (m_Task.Status != TaskStatus.RanToCompletion)
                {
                    m_ctsTask.Cancel();
                    m_ctsTask.Token.WaitHandle.WaitOne();
                }
            }
            //初始化商品清單
            QueryStockListView.Items.Clear();
            m_ctsTask = new CancellationTokenSource();
            m_Task = Task.Factory.StartNew(() =>
            {
                CancellationTokenSource ctsTask = m_ctsTask;
                string sSubGroupResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sSelectCountry, sSelectGroup, "", ctsTask);
                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (string.IsNullOrEmpty(sSubGroupResult))
                {
                    return;
                }
                string[] sSubGroupList = sSubGroupResult.Split(';');

                string sSelectSubGroup = sSubGroupList[0];

                string sResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sSelectCountry, sSelectGroup, sSelectSubGroup, ctsTask);
                string[] sDetailList = sResult.Split(';');

                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (IsDisposed)
                    return;

                BeginInvoke(new MethodInvoker(() =>
                {
                    SubGroupComboBox.SelectedIndexChanged -= new EventHandler(SubGroupComboBox_SelectedIndexChanged);
                    SubGroupComboBox.DataSource = new BindingSource(sSubGroupList, null);
                    SubGroupComboBox.Update();
                    SubGroupComboBox.SelectedIndexChanged += new EventHandler(SubGroupComboBox_SelectedIndexChanged);

                    //Add 數據名稱
                    QueryStockListView.Items.Clear();
                    QueryStockListView.BeginUpdate();
                    for (int i = 0; i < sDetailList.Length && (i + 1) < sDetailList.Length; i = i + 2)
                    {
                        ListViewItem item = new ListViewItem(sDetailList[i]);
                        item.Tag = sDetailList[i];
                        item.Text = sDetailList[i + 1];
                        QueryStockListView.Items.Add(item);
                    }
                    QueryStockListView.EndUpdate();
                }));
            }, m_ctsTask.Token);
        }

        /// <summary>
        /// Bottom of the cascade: a single query for the detail list of the chosen path, with no
        /// combo rebinding.
        /// </summary>
        private void SubGroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SubGroupComboBox.SelectedIndex >= SubGroupComboBox.Items.Count)
                return;
            string sSelectArea = AreaComboBox.Items[AreaComboBox.SelectedIndex] as string;
            string sSelectCountry = CountryComboBox.Items[CountryComboBox.SelectedIndex] as string;
            string sSelectGroup = GroupComboBox.Items[GroupComboBox.SelectedIndex] as string;
            string sSelectSubGroup = SubGroupComboBox.Items[SubGroupComboBox.SelectedIndex] as string;
            if (string.IsNullOrEmpty(sSelectArea) || string.IsNullOrEmpty(sSelectCountry) || string.IsNullOrEmpty(sSelectGroup) || string.IsNullOrEmpty(sSelectSubGroup))
                return;

            if (m_Task != null && (m_Task.IsCanceled || m_Task.IsCompleted || m_Task.IsFaulted) == false)
            {
                if (m_Task.Status != TaskStatus.RanToCompletion)
                {
                    m_ctsTask.Cancel();
                    m_ctsTask.Token.WaitHandle.WaitOne();
                }
            }
            //初始化商品清單
            QueryStockListView.Items.Clear();
            m_ctsTask = new CancellationTokenSource();
            m_Task = Task.Factory.StartNew(() =>
            {
                CancellationTokenSource ctsTask = m_ctsTask;
                // With no earlier queries, cancellation is checked once, after this call.
                string sResult = DAQEngineCommMgr.instance.QueryMacroIndustryInfo(sSelectArea, sSelectCountry, sSelectGroup, sSelectSubGroup, ctsTask);
                string[] sDetailList = sResult.Split(';');

                if (ctsTask.IsCancellationRequested)
                {
                    return;
                }
                if (IsDisposed)
                    return;

                BeginInvoke(new MethodInvoker(() =>
                {
                    //Add 數據名稱
                    QueryStockListView.Items.Clear();
                    QueryStockListView.BeginUpdate();
                    for (int i = 0; i < sDetailList.Length && (i + 1) < sDetailList.Length; i = i + 2)
                    {
                        ListViewItem item = new ListViewItem(sDetailList[i]);
                        item.Tag = sDetailList[i];
                        item.Text = sDetailList[i + 1];
                        QueryStockListView.Items.Add(item);
                    }
                    QueryStockListView.EndUpdate();
                }));
            }, m_ctsTask.Token);
        }

        /// <summary>
        /// Both radio buttons share this handler, so the panel is refreshed whichever of them
        /// changes.
        /// </summary>
        private void ToggleDataLength_CheckedChanged(object sender, EventArgs e)
        {
            RefreshPanel();
        }

        /// <summary>
        /// Loads the frequency's default record count into the spin box. NumericUpDown rejects a
        /// value outside the range set by the Init methods.
        /// </summary>
        private void FrequencyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ExcelFrequencyInfo ftSelected = ((KeyValuePair<string, ExcelFrequencyInfo>)FrequencyComboBox.SelectedItem).Value;
            if (ftSelected != null)
            {
                DataCountSpin.Value = ftSelected.DefaultValue;
            }
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it, which runs IndustryForm_FormClosed to
        /// collect the results.
        /// </summary>
        private void FinishBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            RefreshPanel();
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Adds every query entry in list order; AddStockNO2SelectionList skips codes that are
        /// already selected.
        /// </summary>
        private void AddAllBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (QueryStockListView.Items.Count <= 0)
                {
                    return;
                }

                for (int i = 0; i < QueryStockListView.Items.Count; ++i)
                {
                    string sCode = QueryStockListView.Items[i].Tag.ToString();
                    string sName = QueryStockListView.Items[i].Text;
                    AddStockNO2SelectionList(sCode, sName);
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>
        /// Appends to the end of the selection list only when sID is new. m_mapSelectDetail and the
        /// list stay in step because DelBtn_Click removes from both.
        /// </summary>
        private void AddStockNO2SelectionList(string sID, string sName)
        {
            if (m_mapSelectDetail.Contains(sID))
            {
                return;
            }

            m_mapSelectDetail.Add(sID);

            ListViewItem selectItem = new ListViewItem(sID);
            selectItem.Tag = sID;
            selectItem.Text = sName;
            SelectionStockListView.Items.Add(selectItem);
        }

        /// <summary>
        /// Moves the first selected item up one row, for example from index 3 to 2, and reselects
        /// it so repeated clicks keep moving it. At index 0 nothing moves.
        /// </summary>
        private void MoveUpBtn_Click(object sender, EventArgs e)
        {
            //檢查是否可以往上移
            ListView.SelectedListViewItemCollection item = SelectionStockListView.SelectedItems;
            if (item.Count == 0)
            {
                return;
            }

            int nSetIndex = item[0].Index;
            if (nSetIndex > 0)
            {
                //往上移
                SelectionStockListView.BeginUpdate();
                ListViewItem SourceItem = SelectionStockListView.Items[nSetIndex];
                // Remove-then-insert moves the same ListViewItem, so its Tag and Text travel with
                // it.
                SelectionStockListView.Items.RemoveAt(nSetIndex);
                SelectionStockListView.Items.Insert(nSetIndex - 1, SourceItem);
                SelectionStockListView.EndUpdate();

                SelectionStockListView.SelectedItems.Clear();
                SelectionStockListView.Items[nSetIndex - 1].Focused = true;
                SelectionStockListView.Items[nSetIndex - 1].Selected = true;
            }

            SelectionStockListView.Focus();
        }

        /// <summary>
        /// Mirror of MoveUpBtn_Click: index 2 of 5 moves to 3, and the last row stays where it is.
        /// </summary>
        private void MoveDownBtn_Click(object sender, EventArgs e)
        {
            //檢查是否可以往下移
            ListView.SelectedListViewItemCollection item = SelectionStockListView.SelectedItems;
            if (item.Count == 0)
            {
                return;
            }

            int nSetIndex = item[0].Index;
            if ((nSetIndex + 1) < SelectionStockListView.Items.Count)
            {
                //往下移
                SelectionStockListView.BeginUpdate();
                ListViewItem SourceItem = SelectionStockListView.Items[nSetIndex];
                SelectionStockListView.Items.RemoveAt(nSetIndex);
                SelectionStockListView.Items.Insert(nSetIndex + 1, SourceItem);
                SelectionStockListView.EndUpdate();

                SelectionStockListView.SelectedItems.Clear();
                SelectionStockListView.Items[nSetIndex + 1].Focused = true;
                SelectionStockListView.Items[nSetIndex + 1].Selected = true;
            }

            SelectionStockListView.Focus();
        }

        /// <summary>
        /// Removes the first selected item and its code from m_mapSelectDetail, then selects the
        /// row above, or the new first row when the top row was removed. Example: deleting index 2
        /// of 5 selects index 1; deleting index 0 selects the item that moved up to 0.
        /// </summary>
        private void DelBtn_Click(object sender, EventArgs e)
        {
            //刪除
            ListView.SelectedListViewItemCollection item = SelectionStockListView.SelectedItems;
            if (item.Count == 0)
            {
                return;
            }

            int nSetIndex = item[0].Index;
            if (nSetIndex < SelectionStockListView.Items.Count)
            {
                SelectionStockListView.BeginUpdate();
                ListViewItem ItemData = SelectionStockListView.Items[nSetIndex];
                SelectionStockListView.Items.RemoveAt(nSetIndex);
                SelectionStockListView.EndUpdate();
                m_mapSelectDetail.Remove(ItemData.Tag.ToString());
            }

            if (nSetIndex > 0)
            {
                SelectionStockListView.Items[nSetIndex - 1].Selected = true;
            }
            else if (SelectionStockListView.Items.Count > 0)
            {
                SelectionStockListView.Items[0].Selected = true;
            }

            SelectionStockListView.Focus();
        }

        /// <summary>
        /// A left double-click adds the item under the pointer. Other buttons add every selected
        /// item in order, and an empty code ends that loop early.
        /// </summary>
        private void QueryStockListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListView lv = sender as ListView;

            //滑鼠雙擊 - 商品清單1
            if (e.Button == MouseButtons.Left)
            {
                // HitTest gives a null Item when the click lands outside the rows.
                ListViewItem item = lv.HitTest(e.Location).Item;
                if (item == null)
                {
                    return;
                }

                string sCode = item.Tag.ToString();
                if (string.IsNullOrEmpty(sCode))
                {
                    return;
                }
                string sName = item.Text;

                AddStockNO2SelectionList(sCode, sName);
            }
            else
            {
                ListView.SelectedListViewItemCollection items = QueryStockListView.SelectedItems;
                if (items.Count == 0)
                {
                    return;
                }
                for (int i = 0; i < items.Count; ++i)
                {
                    string sCode = items[i].Tag.ToString();
                    if (string.IsNullOrEmpty(sCode))
                    {
                        return;
                    }
                    string sName = items[i].Text;

                    AddStockNO2SelectionList(sCode, sName);
                }
            }
        }

        #region Designer
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the components container together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, lays them out and wires every event handler above. Both radio
        /// buttons share ToggleDataLength_CheckedChanged, and DataCountRadioBtn starts checked, so
        /// the form opens in record-count mode.
        /// </summary>
        private void InitializeComponent()
        {
            this.Step1Panel = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.EndDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.StartDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.DataCountSpin = new System.Windows.Forms.NumericUpDown();
            this.DataDateRadioBtn = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this.DataCountRadioBtn = new System.Windows.Forms.RadioButton();
            this.label8 = new System.Windows.Forms.Label();
            this.FrequencyComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.QueryStockListGroupBox = new System.Windows.Forms.GroupBox();
            this.QueryStockListView = new System.Windows.Forms.ListView();
            this.AreaComboBox = new System.Windows.Forms.ComboBox();
            this.AddAllBtn = new System.Windows.Forms.Button();
            this.SubGroupComboBox = new System.Windows.Forms.ComboBox();
            this.GroupComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.CountryComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SelectionStockListGroupBox = new System.Windows.Forms.GroupBox();
            this.SelectionStockListView = new System.Windows.Forms.ListView();
            this.DelBtn = new System.Windows.Forms.Button();
            this.MoveDownBtn = new System.Windows.Forms.Button();
            this.MoveUpBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.FinishBtn = new System.Windows.Forms.Button();
            this.Step1Panel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataCountSpin)).BeginInit();
            this.QueryStockListGroupBox.SuspendLayout();
            this.SelectionStockListGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // Step1Panel
            // 
            this.Step1Panel.Controls.Add(this.groupBox1);
            this.Step1Panel.Controls.Add(this.QueryStockListGroupBox);
            this.Step1Panel.Controls.Add(this.SelectionStockListGroupBox);
            this.Step1Panel.Location = new System.Drawing.Point(12, 12);
            this.Step1Panel.Name = "Step1Panel";
            this.Step1Panel.Size = new System.Drawing.Size(641, 539);
            this.Step1Panel.TabIndex = 7;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this.FrequencyComboBox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(273, 369);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(355, 155);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "資料設定";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.EndDateTimePicker);
            this.groupBox2.Controls.Add(this.StartDateTimePicker);
            this.groupBox2.Controls.Add(this.DataCountSpin);
            this.groupBox2.Controls.Add(this.DataDateRadioBtn);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.DataCountRadioBtn);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Location = new System.Drawing.Point(6, 49);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(292, 90);
            this.groupBox2.TabIndex = 23;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "資料長度(&L) :";
            // 
            // EndDateTimePicker
            // 
            this.EndDateTimePicker.Location = new System.Drawing.Point(175, 59);
            this.EndDateTimePicker.Name = "EndDateTimePicker";
            this.EndDateTimePicker.Size = new System.Drawing.Size(111, 22);
            this.EndDateTimePicker.TabIndex = 23;
            // 
            // StartDateTimePicker
            // 
            this.StartDateTimePicker.Location = new System.Drawing.Point(41, 59);
            this.StartDateTimePicker.Name = "StartDateTimePicker";
            this.StartDateTimePicker.Size = new System.Drawing.Size(110, 22);
            this.StartDateTimePicker.TabIndex = 24;
            // 
            // DataCountSpin
            // 
            this.DataCountSpin.Location = new System.Drawing.Point(41, 26);
            this.DataCountSpin.Name = "DataCountSpin";
            this.DataCountSpin.Size = new System.Drawing.Size(83, 22);
            this.DataCountSpin.TabIndex = 21;
            this.DataCountSpin.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // DataDateRadioBtn
            // 
            this.DataDateRadioBtn.AccessibleName = "";
            this.DataDateRadioBtn.AutoSize = true;
            this.DataDateRadioBtn.Location = new System.Drawing.Point(12, 63);
            this.DataDateRadioBtn.Name = "DataDateRadioBtn";
            this.DataDateRadioBtn.Size = new System.Drawing.Size(14, 13);
            this.DataDateRadioBtn.TabIndex = 19;
            this.DataDateRadioBtn.UseVisualStyleBackColor = true;
            this.DataDateRadioBtn.CheckedChanged += new System.EventHandler(this.ToggleDataLength_CheckedChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(134, 32);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(17, 12);
            this.label7.TabIndex = 17;
            this.label7.Text = "筆";
            // 
            // DataCountRadioBtn
            // 
            this.DataCountRadioBtn.AccessibleName = "";
            this.DataCountRadioBtn.AutoSize = true;
            this.DataCountRadioBtn.Checked = true;
            this.DataCountRadioBtn.Location = new System.Drawing.Point(12, 31);
            this.DataCountRadioBtn.Name = "DataCountRadioBtn";
            this.DataCountRadioBtn.Size = new System.Drawing.Size(14, 13);
            this.DataCountRadioBtn.TabIndex = 20;
            this.DataCountRadioBtn.TabStop = true;
            this.DataCountRadioBtn.UseVisualStyleBackColor = true;
            this.DataCountRadioBtn.CheckedChanged += new System.EventHandler(this.ToggleDataLength_CheckedChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(156, 65);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(17, 12);
            this.label8.TabIndex = 16;
            this.label8.Text = "到";
            // 
            // FrequencyComboBox
            // 
            this.FrequencyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FrequencyComboBox.FormattingEnabled = true;
            this.FrequencyComboBox.Location = new System.Drawing.Point(94, 18);
            this.FrequencyComboBox.Name = "FrequencyComboBox";
            this.FrequencyComboBox.Size = new System.Drawing.Size(170, 20);
            this.FrequencyComboBox.TabIndex = 1;
            this.FrequencyComboBox.SelectedIndexChanged += new System.EventHandler(this.FrequencyComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "資料頻率(&F) :";
            // 
            // QueryStockListGroupBox
            // 
            this.QueryStockListGroupBox.Controls.Add(this.QueryStockListView);
            this.QueryStockListGroupBox.Controls.Add(this.AreaComboBox);
            this.QueryStockListGroupBox.Controls.Add(this.AddAllBtn);
            this.QueryStockListGroupBox.Controls.Add(this.SubGroupComboBox);
            this.QueryStockListGroupBox.Controls.Add(this.GroupComboBox);
            this.QueryStockListGroupBox.Controls.Add(this.label3);
            this.QueryStockListGroupBox.Controls.Add(this.label5);
            this.QueryStockListGroupBox.Controls.Add(this.label4);
            this.QueryStockListGroupBox.Controls.Add(this.CountryComboBox);
            this.QueryStockListGroupBox.Controls.Add(this.label2);
            this.QueryStockListGroupBox.Location = new System.Drawing.Point(272, 10);
            this.QueryStockListGroupBox.Name = "QueryStockListGroupBox";
            this.QueryStockListGroupBox.Size = new System.Drawing.Size(356, 344);
            this.QueryStockListGroupBox.TabIndex = 1;
            this.QueryStockListGroupBox.TabStop = false;
            this.QueryStockListGroupBox.Text = "查詢商品";
            // 
            // QueryStockListView
            // 
            this.QueryStockListView.GridLines = true;
            this.QueryStockListView.Location = new System.Drawing.Point(15, 146);
            this.QueryStockListView.Name = "QueryStockListView";
            this.QueryStockListView.Size = new System.Drawing.Size(322, 190);
            this.QueryStockListView.TabIndex = 10;
            this.QueryStockListView.UseCompatibleStateImageBehavior = false;
            this.QueryStockListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.QueryStockListView_MouseDoubleClick);
            // 
            // AreaComboBox
            // 
            this.AreaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AreaComboBox.FormattingEnabled = true;
            this.AreaComboBox.Location = new System.Drawing.Point(66, 24);
            this.AreaComboBox.Name = "AreaComboBox";
            this.AreaComboBox.Size = new System.Drawing.Size(170, 20);
            this.AreaComboBox.TabIndex = 3;
            this.AreaComboBox.SelectedIndexChanged += new System.EventHandler(this.AreaComboBox_SelectedIndexChanged);
            // 
            // AddAllBtn
            // 
            this.AddAllBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowLeft;
            this.AddAllBtn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AddAllBtn.Location = new System.Drawing.Point(242, 116);
            this.AddAllBtn.Name = "AddAllBtn";
            this.AddAllBtn.Size = new System.Drawing.Size(95, 25);
            this.AddAllBtn.TabIndex = 5;
            this.AddAllBtn.Text = "   全部加入";
            this.AddAllBtn.UseVisualStyleBackColor = true;
            this.AddAllBtn.Click += new System.EventHandler(this.AddAllBtn_Click);
            // 
            // SubGroupComboBox
            // 
            this.SubGroupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SubGroupComboBox.FormattingEnabled = true;
            this.SubGroupComboBox.Location = new System.Drawing.Point(66, 118);
            this.SubGroupComboBox.Name = "SubGroupComboBox";
            this.SubGroupComboBox.Size = new System.Drawing.Size(170, 20);
            this.SubGroupComboBox.TabIndex = 3;
            this.SubGroupComboBox.SelectedIndexChanged += new System.EventHandler(this.SubGroupComboBox_SelectedIndexChanged);
            // 
            // GroupComboBox
            // 
            this.GroupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GroupComboBox.FormattingEnabled = true;
            this.GroupComboBox.Location = new System.Drawing.Point(66, 88);
            this.GroupComboBox.Name = "GroupComboBox";
            this.GroupComboBox.Size = new System.Drawing.Size(170, 20);
            this.GroupComboBox.TabIndex = 3;
            this.GroupComboBox.SelectedIndexChanged += new System.EventHandler(this.GroupComboBox_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 12);
            this.label3.TabIndex = 2;
            this.label3.Text = "地區";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 121);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(41, 12);
            this.label5.TabIndex = 2;
            this.label5.Text = "子類別";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 91);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(29, 12);
            this.label4.TabIndex = 2;
            this.label4.Text = "類別";
            // 
            // CountryComboBox
            // 
            this.CountryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CountryComboBox.FormattingEnabled = true;
            this.CountryComboBox.Location = new System.Drawing.Point(66, 57);
            this.CountryComboBox.Name = "CountryComboBox";
            this.CountryComboBox.Size = new System.Drawing.Size(170, 20);
            this.CountryComboBox.TabIndex = 3;
            this.CountryComboBox.SelectedIndexChanged += new System.EventHandler(this.CountryComboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 60);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "國家";
            // 
            // SelectionStockListGroupBox
            // 
            this.SelectionStockListGroupBox.Controls.Add(this.SelectionStockListView);
            this.SelectionStockListGroupBox.Controls.Add(this.DelBtn);
            this.SelectionStockListGroupBox.Controls.Add(this.MoveDownBtn);
            this.SelectionStockListGroupBox.Controls.Add(this.MoveUpBtn);
            this.SelectionStockListGroupBox.Location = new System.Drawing.Point(10, 10);
            this.SelectionStockListGroupBox.Name = "SelectionStockListGroupBox";
            this.SelectionStockListGroupBox.Size = new System.Drawing.Size(256, 514);
            this.SelectionStockListGroupBox.TabIndex = 0;
            this.SelectionStockListGroupBox.TabStop = false;
            this.SelectionStockListGroupBox.Text = "已選商品";
            // 
            // SelectionStockListView
            // 
            this.SelectionStockListView.FullRowSelect = true;
            this.SelectionStockListView.GridLines = true;
            this.SelectionStockListView.Location = new System.Drawing.Point(7, 42);
            this.SelectionStockListView.Name = "SelectionStockListView";
            this.SelectionStockListView.Size = new System.Drawing.Size(243, 466);
            this.SelectionStockListView.TabIndex = 5;
            this.SelectionStockListView.UseCompatibleStateImageBehavior = false;
            this.SelectionStockListView.View = System.Windows.Forms.View.Details;
            // 
            // DelBtn
            // 
            this.DelBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_Delete;
            this.DelBtn.Location = new System.Drawing.Point(67, 16);
            this.DelBtn.Name = "DelBtn";
            this.DelBtn.Size = new System.Drawing.Size(29, 23);
            this.DelBtn.TabIndex = 4;
            this.DelBtn.UseVisualStyleBackColor = true;
            this.DelBtn.Click += new System.EventHandler(this.DelBtn_Click);
            // 
            // MoveDownBtn
            // 
            this.MoveDownBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowDown;
            this.MoveDownBtn.Location = new System.Drawing.Point(37, 16);
            this.MoveDownBtn.Name = "MoveDownBtn";
            this.MoveDownBtn.Size = new System.Drawing.Size(29, 23);
            this.MoveDownBtn.TabIndex = 3;
            this.MoveDownBtn.UseVisualStyleBackColor = true;
            this.MoveDownBtn.Click += new System.EventHandler(this.MoveDownBtn_Click);
            // 
            // MoveUpBtn
            // 
            this.MoveUpBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_ArrowUp;
            this.MoveUpBtn.Location = new System.Drawing.Point(7, 16);
            this.MoveUpBtn.Name = "MoveUpBtn";
            this.MoveUpBtn.Size = new System.Drawing.Size(29, 23);
            this.MoveUpBtn.TabIndex = 2;
            this.MoveUpBtn.UseVisualStyleBackColor = true;
            this.MoveUpBtn.Click += new System.EventHandler(this.MoveUpBtn_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Location = new System.Drawing.Point(574, 557);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(79, 23);
            this.CancelBtn.TabIndex = 8;
            this.CancelBtn.Text = "取消(&C)";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // FinishBtn
            // 
            this.FinishBtn.Location = new System.Drawing.Point(484, 557);
            this.FinishBtn.Name = "FinishBtn";
            this.FinishBtn.Size = new System.Drawing.Size(74, 23);
            this.FinishBtn.TabIndex = 9;
            this.FinishBtn.Text = "完成(&K)";
            this.FinishBtn.UseVisualStyleBackColor = true;
            this.FinishBtn.Click += new System.EventHandler(this.FinishBtn_Click);
            // 
            // IndustryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(666, 588);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.FinishBtn);
            this.Controls.Add(this.Step1Panel);
            this.Name = "IndustryForm";
            this.ShowIcon = false;
            this.Text = "宏觀行業-經濟指標 請選擇商品";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.IndustryForm_FormClosed);
            this.Load += new System.EventHandler(this.IndustryForm_Load);
            this.Step1Panel.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataCountSpin)).EndInit();
            this.QueryStockListGroupBox.ResumeLayout(false);
            this.QueryStockListGroupBox.PerformLayout();
            this.SelectionStockListGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.Panel Step1Panel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox FrequencyComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox QueryStockListGroupBox;
        private System.Windows.Forms.ListView QueryStockListView;
        private System.Windows.Forms.ComboBox AreaComboBox;
        private System.Windows.Forms.Button AddAllBtn;
        private System.Windows.Forms.ComboBox SubGroupComboBox;
        private System.Windows.Forms.ComboBox GroupComboBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox CountryComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox SelectionStockListGroupBox;
        private System.Windows.Forms.ListView SelectionStockListView;
        private System.Windows.Forms.Button DelBtn;
        private System.Windows.Forms.Button MoveDownBtn;
        private System.Windows.Forms.Button MoveUpBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button FinishBtn;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.NumericUpDown DataCountSpin;
        private System.Windows.Forms.RadioButton DataDateRadioBtn;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.RadioButton DataCountRadioBtn;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.DateTimePicker EndDateTimePicker;
        private System.Windows.Forms.DateTimePicker StartDateTimePicker;
        #endregion
    }
}
