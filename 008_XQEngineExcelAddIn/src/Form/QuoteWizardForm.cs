/*
 * Runs a two-step modal wizard: the user picks quote symbols, then quote fields, and both lists
 * plus two formula-mode flags go back to the caller when the form closes. Step 1 cascades.
 * Choosing a market fills the sub-group box through a background query, and choosing a sub-group
 * loads its symbols into the query list. A typed keyword goes through IsUniqueID before falling
 * back to a background search. All Step 1 background work shares one Task and
 * CancellationTokenSource pair, so each new query cancels the previous one, and results return to
 * the UI thread through BeginInvoke. Step 2 fills the field list from QuoteFieldMgr categories and
 * hides fields already in m_mapSelectFieldID, so no field appears in both lists. Engine events are
 * subscribed in Load and removed in FormClosed, which is also where the public result fields are
 * filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using XQEngineExcelAddIn.Properties;
using DAQEngineComm;
using DAQEngineComm.Data;

namespace XQEngineExcelAddIn.Form
{
    public partial class QuoteWizardForm : System.Windows.Forms.Form
    {
        #region 變數宣告

        /// <summary>
        /// Cancellation source of the most recent Step 1 background query. Each new query cancels
        /// the old source and replaces it, and the running task reads this field to get its own
        /// source.
        /// </summary>
        CancellationTokenSource m_ctsTask = null;
        /// <summary>
        /// Most recent Step 1 background query (sub-groups, group symbols or keyword search). Only
        /// one is tracked at a time, so a new query of any kind supersedes the previous one.
        /// </summary>
        Task m_Task = null;
        /// <summary>
        /// Maps symbol ID to name for every row in Step1_SelectionStockListView and is kept in step
        /// with that list by AddStockNO2SelectionList and Step1_DelBtn_Click. It blocks duplicate
        /// IDs and, because it is sorted by key, supplies the order used by
        /// Step1_OrderbyIDBtn_Click.
        /// </summary>
        SortedDictionary<string, string> _selectedSymbols = new SortedDictionary<string, string>();
        /// <summary>
        /// IDs of the fields now in Step2_SelectionFieldListView. Used to reject duplicates, to
        /// hide chosen fields from the query list and, on close, to decide whether fields 1 and 2
        /// must be prepended.
        /// </summary>
        HashSet<int> m_mapSelectFieldID = new HashSet<int>();

        /// <summary>
        /// 使用者選取的合約ID
        /// </summary>
        public List<string> ResultDataStockNOList = new List<string>();

        /// <summary>
        /// 使用者選取的欄位ID (前面2個欄位一定是代碼和名稱)
        /// </summary>
        public List<string> ResultQuoteFieldIDList = new List<string>();

        /// <summary>
        /// 儲存格公式儲存方式是 DDE-TYPE1
        /// </summary>
        public bool UseDDE = false;

        /// <summary>
        /// 儲存格公式儲存方式是 DDE-TYPE1(所有欄位都存同一個) or TYPE2(單一欄位的變化，會自動累計每一筆不同代碼)
        /// </summary>
        public bool UseSingleFormulaOnCell = false;
        #endregion

        #region 初始化
        public QuoteWizardForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the UI before subscribing. InitUIData selects the first market and the first
        /// category, which fires the selection handlers that start the first sub-group query and
        /// fill the field list.
        /// </summary>
        private void QuoteWizardForm_Load(object sender, EventArgs e)
        {
            // Called only when GlobalData.ThisApp is non-null; the form still loads without it.
            GlobalData.ThisApp?.Init(true);

            InitUI();
            InitUIData();

            // Subscribed after the UI is built so that a cache-ready notification can refill the
            // combo boxes. Each subscription is removed in QuoteWizardForm_FormClosed.
            DAQEngineCommMgr.instance.OnConnectStatus += new ConnectStatusDelegate(OnConnectStatus);
            DAQEngineCommMgr.instance.OnDataReadyNotify += new DataReadyNotifyDelegate(OnDataReadyNotify);
            DAQEngineCommMgr.instance.OnSymbolCacheInitFinish += new SymbolCacheInitFinishDelegate(OnSymbolCacheInitFinish);
        }

        /// <summary>
        /// Runs on every close, including Cancel and the title-bar close, so the result lists are
        /// filled either way and the caller has to check DialogResult before using them. Both lists
        /// are appended to, not cleared.
        /// </summary>
        private void QuoteWizardForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            #region 先儲存來自步驟一的合約ID
            try
            {
                // Each Tag holds the symbol ID string set in AddStockNO2SelectionList. The result
                // therefore follows the on-screen order the user arranged, not the sorted order of
                // _selectedSymbols.
                for (var i = 0; i < Step1_SelectionStockListView.Items.Count; i++)
                {
                    ResultDataStockNOList.Add(Step1_SelectionStockListView.Items[i].Tag.ToString());
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
            #endregion

            #region 步驟二
            try
            {
                #region 先增加2個必要欄位
                // Fields 1 and 2 go first unless the user already picked them, in which case they
                // keep their chosen position. Example: picking field 5 and then field 1 gives
                // m_mapSelectFieldID {5,1}, so only "2" is prepended and the list becomes
                // "2","5","1".
                if (m_mapSelectFieldID.Contains(1) == false)
                {
                    ResultQuoteFieldIDList.Add("1");
                }
                if (m_mapSelectFieldID.Contains(2) == false)
                {
                    ResultQuoteFieldIDList.Add("2");
                }
                #endregion

                #region 其它欄位
                for (var i = 0; i < Step2_SelectionFieldListView.Items.Count; i++)
                {
                    // A row whose Tag is not an ExcelQuoteFieldInfo is skipped and the loop
                    // continues.
                    ExcelQuoteFieldInfo item = Step2_SelectionFieldListView.Items[i].Tag as ExcelQuoteFieldInfo;
                    if (item == null)
                        continue;

                    // XS fields are identified by their RealID string; all other fields by their
                    // numeric ID as text.
                    if (!item.IsXSField)
                    {
                        ResultQuoteFieldIDList.Add(item.ID.ToString());
                    }
                    else
                    {
                        ResultQuoteFieldIDList.Add(item.RealID);
                    }
                }
                #endregion

                #region 設定
                // Single-formula mode is the second radio button. While it is unchecked, the cell
                // holds formulas for all selected fields.
                this.UseSingleFormulaOnCell = this.Step2_CellSaveFormulaType2RadioBtn.Checked;
                // True in all-fields mode whatever server is chosen; in single-formula mode it
                // follows the DDE/RTD radio pair. Example: Type2 with RTD chosen gives false, and
                // Type2 with DDE chosen gives true.
                this.UseDDE = this.Step2_CellSaveFormulaType1RadioBtn.Checked || this.SelectRTType1RadioBox.Checked;
                #endregion
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
            #endregion


            // Removing with a new delegate works because delegate equality compares target and
            // method, so these lines detach the handlers added in Load.
            DAQEngineCommMgr.instance.OnConnectStatus -= new ConnectStatusDelegate(OnConnectStatus);
            DAQEngineCommMgr.instance.OnDataReadyNotify -= new DataReadyNotifyDelegate(OnDataReadyNotify);
            DAQEngineCommMgr.instance.OnSymbolCacheInitFinish -= new SymbolCacheInitFinishDelegate(OnSymbolCacheInitFinish);
        }

        /// <summary>
        /// Sets up the four ListViews: two-column (code, name) views for Step 1 and one-column
        /// (field) views for Step 2. Also sets the starting enabled state of the Step 1 search
        /// button and the server-type group.
        /// </summary>
        private void InitUI()
        {
            try
            {
                string[] columsName = null;
                int[] columsWidth = null;

                #region 步驟 列表初始化
                columsName = new string[] { "代碼", "名稱" };
                columsWidth = new int[] { 80, 290 };
                System.Drawing.Color[] columsColor = new System.Drawing.Color[] { System.Drawing.Color.Black, System.Drawing.Color.Black };
                // Both Step 1 lists share one column layout because the add handlers read the
                // symbol name from SubItems[1] of either list.
                InitListView(Step1_QueryStockListView, columsName, columsWidth, false);
                InitListView(Step1_SelectionStockListView, columsName, columsWidth, false);
                // Single selection keeps move and delete working on exactly one row, since those
                // handlers act on SelectedItems[0].
                this.Step1_SelectionStockListView.MultiSelect = false;
                #endregion

                #region 步驟 列表初始化
                columsName = new string[] { "欄位" };
                columsWidth = new int[] { 180 };
                columsColor = new System.Drawing.Color[] { System.Drawing.Color.Black };
                InitListView(Step2_QueryFieldListView, columsName, columsWidth, true);
                InitListView(Step2_SelectionFieldListView, columsName, columsWidth, true);
                #endregion

                // Stays disabled until Step1_QueryStockNOTextBox_TextChanged sees text.
                this.Step1_SearchSymbolBtn.Enabled = false;
                // The designer checks the all-fields radio button by default, so the server-type
                // group starts disabled.
                this.Step2_SelectRealTimeServerTypeGroupBox.Enabled = this.Step2_CellSaveFormulaType2RadioBtn.Checked;
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>
        /// Environment.Is64BitProcess reports on the host process, so in a 32-bit host both server
        /// choices stay enabled, and only the RTD button is ever turned off.
        /// </summary>
        private void DisableRTD64Bit()
        {
            // RTD 不支援 64-bit，64-bit時就關掉RTD

            if (Environment.Is64BitProcess)
            {
                this.SelectRTType2RadioBox.Enabled = false;
            }
        }

        // 儲存格公式儲存方式有兩種模式
        private void ToggleCellSaveFormulaTypeRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            // Both formula-mode radio buttons share this handler. A toggle fires it for the button
            // losing the check and for the one gaining it, and both calls set the same state.
            this.Step2_SelectRealTimeServerTypeGroupBox.Enabled = this.Step2_CellSaveFormulaType2RadioBtn.Checked;
        }

        // 步驟一：請使用者挑選合約商品
        // 步驟二：請使用者挑選欄位
        private void StepTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs whether the page changed through the buttons or through a direct tab click, so
            // the Back button and the Next/Finish caption always match the page.
            if (this.StepTabControl.SelectedIndex == 0)
            {
                this.PrevStepBtn.Visible = false;
                this.FinishBtn.Text = "下一步(&N)";
            }
            else
            {
                this.PrevStepBtn.Visible = true;
                this.FinishBtn.Text = "完成(&K)";
            }
        }

        /// <summary>
        /// Cancels the tab change and shows NoSymbol when SelectedIndex reads 1 while no symbol has
        /// been chosen. In every other case it lets the change go through.
        /// </summary>
        private void TabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (this.StepTabControl.SelectedIndex == 1)
            {
                if (this.Step1_SelectionStockListView.Items.Count == 0)
                {
                    MessageBox.Show(XQEngineExcelAddIn.Properties.Resources.NoSymbol);
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region 初始化 Query GUI (商品)
        /// <summary>
        /// Fills the market combo box from GetMainGroup and the field-category combo box from
        /// QuoteFieldMgr. OnSymbolCacheInitFinish also calls it, which is why each box is cleared
        /// before it is refilled.
        /// </summary>
        private void InitUIData()
        {
            try
            {
                #region 初始化「市場」
                GroupFields[] groups = DAQEngineCommMgr.instance.GetMainGroup(1);

                // A null market list returns before the category box is touched, so on that call
                // Step 2 is left unfilled as well.
                if (groups == null)
                    return;

                this.Step1_QueryMainGroupComboBox.Items.Clear();
                foreach (GroupFields fd in groups)
                {
                    this.Step1_QueryMainGroupComboBox.Items.Add(new GroupComboBoxItem(fd));
                }
                if (this.Step1_QueryMainGroupComboBox.Items.Count > 0)
                {
                    // Setting the index fires Step1_QueryMainGroupComboBox_SelectedIndexChanged,
                    // which starts the sub-group query chain.
                    this.Step1_QueryMainGroupComboBox.SelectedIndex = 0;
                }
                #endregion

                #region 初始化「欄位類別」
                this.Step2_QuoteFieldCategoryComboBox.Items.Clear();
                foreach (CategoryInfo categoryInfo in QuoteFieldMgr.instance.CategoryInfoList)
                {
                    // Categories flagged IsInternal are left out of the combo box.
                    if (categoryInfo.IsInternal)
                    {
                        continue;
                    }
                    this.Step2_QuoteFieldCategoryComboBox.Items.Add(new CategoryComboBoxItem(categoryInfo));
                }
                if (this.Step2_QuoteFieldCategoryComboBox.Items.Count > 0)
                {
                    // Fires Step2_QuoteFieldCategoryComboBox_SelectedIndexChanged, which fills the
                    // Step 2 field list for the first category.
                    this.Step2_QuoteFieldCategoryComboBox.SelectedIndex = 0;
                }
                #endregion

            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }
        #endregion

        #region 步驟 拖拉代碼或是欄位

        #region 初始化 Grid View

        //屏蔽列表數據剛加載時被選中（加藍）
        private bool InitGridView(DataGridView grid,
            string[] fieldName,
            Int32[] fieldWidth,
            System.Drawing.Color[] fieldColor,
            bool bColumnHeadersVisible = true)
        {
            grid.VirtualMode = true;

            // Returns false without creating any columns when the three arrays differ in length.
            // Example: two names and two widths with only one color fail here.
            if (grid == null ||
                fieldName.Length != fieldWidth.Length ||
                fieldWidth.Length != fieldColor.Length
                )
            {
                return false;
            }

            grid.ColumnHeadersVisible = bColumnHeadersVisible;
            // ColumnCount creates one column per name. Column i then takes fieldName[i],
            // fieldColor[i] and fieldWidth[i], with header and cells centered.
            grid.ColumnCount = fieldName.Length;
            for (int i = 0; i < fieldName.Length; i++)
            {
                grid.Columns[i].HeaderText = fieldName[i];
                grid.Columns[i].HeaderCell.Style.ForeColor = fieldColor[i];
                grid.Columns[i].Width = fieldWidth[i];
                grid.Columns[i].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                grid.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                grid.Columns[i].DefaultCellStyle.SelectionBackColor = System.Drawing.Color.Transparent;
                grid.Columns[i].DefaultCellStyle.SelectionForeColor = System.Drawing.Color.Transparent;
            }
            grid.ReadOnly = true;
            grid.Refresh();

            return true;
        }

        /// <summary>
        /// Rebuilds a ListView's columns in Details mode with full-row selection. Existing columns
        /// are removed, then one header per fieldName entry is added with the matching width, so
        /// fieldWidth needs at least as many entries. Always returns true.
        /// </summary>
        private bool InitListView(
            ListView view,
            string[] fieldName,
            Int32[] fieldWidth,
            bool bColumnHeadersVisible = true)
        {
            view.View = View.Details;
            view.FullRowSelect = true;
            view.Columns.Clear();

            if (bColumnHeadersVisible)
            {
                view.HeaderStyle = ColumnHeaderStyle.None;
            }

            for (int i = 0; i < fieldName.Length; i++)
            {
                ColumnHeader newHeader = new ColumnHeader();

                newHeader.Text = fieldName[i];
                newHeader.Width = fieldWidth[i];
                view.Columns.Add(newHeader);
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Raised by the engine when its symbol cache is ready. It refreshes the market and
        /// category lists so that data missing at Load time appears.
        /// </summary>
        private void OnSymbolCacheInitFinish()
        {
            // BeginInvoke needs a window handle, and a disposed form cannot take one, so both
            // states drop the notification.
            if (this.IsHandleCreated == false)
                return;

            if (this.IsDisposed)
                return;

            this.BeginInvoke(new MethodInvoker(() =>
            {
                // The sleep runs on the UI thread inside the invoked delegate, so the form pauses
                // for half a second before the lists are rebuilt.
                System.Threading.Thread.Sleep(500);
                InitUIData(); //重新刷新一次市場、類別
            }));
        }

        /// <summary>
        /// Marshals to the UI thread only once the window handle exists, since BeginInvoke requires
        /// one.
        /// </summary>
        private void OnDataReadyNotify(ResultWaiter waiter)
        {
            if (this.IsHandleCreated == false)
                return;

            this.BeginInvoke(new MethodInvoker(() =>
            {
            }));
        }

        private void OnConnectStatus(bool bIsConnected)
        {
            if (this.IsHandleCreated == false)
                return;

            this.BeginInvoke(new MethodInvoker(() =>
            {
            }));
        }

        /// <summary>
        /// Acts as Next on page 0 and as Finish on page 1, matching the caption set in
        /// StepTabControl_SelectedIndexChanged. Each page needs at least one chosen item. Setting
        /// DialogResult on a modal form closes it, which runs QuoteWizardForm_FormClosed to collect
        /// the results.
        /// </summary>
        private void FinishBtn_Click(object sender, EventArgs e)
        {
            if (this.StepTabControl.SelectedIndex == 0)
            {
                if (this.Step1_SelectionStockListView.Items.Count == 0)
                {
                    MessageBox.Show(XQEngineExcelAddIn.Properties.Resources.NoSymbol);
                    return;
                }
                // Changing SelectedIndex fires StepTabControl_SelectedIndexChanged, which shows
                // Back and renames this button.
                this.StepTabControl.SelectedIndex = 1;
            }
            else if (this.StepTabControl.SelectedIndex == 1)
            {
                if (this.Step2_SelectionFieldListView.Items.Count == 0)
                {
                    MessageBox.Show(XQEngineExcelAddIn.Properties.Resources.NoColumn);
                    return;
                }
                this.DialogResult = DialogResult.OK;
            }
        }

        private void PrevStepBtn_Click(object sender, EventArgs e)
        {
            this.StepTabControl.SelectedIndex = 0;
        }

        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Closes the modal dialog. FormClosed still collects results, so callers rely on this
            // value to ignore them.
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region 步驟一： 頁面事件
        /// <summary>
        /// Loads the sub-groups of the chosen market on a background task. When they arrive it
        /// selects the first one, which in turn loads that sub-group's symbols.
        /// </summary>
        private void Step1_QueryMainGroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards against an index past the end of the item list. The cast below gives null for
            // anything other than a GroupComboBoxItem.
            if (this.Step1_QueryMainGroupComboBox.SelectedIndex >= this.Step1_QueryMainGroupComboBox.Items.Count)
                return;
            GroupComboBoxItem item = this.Step1_QueryMainGroupComboBox.Items[this.Step1_QueryMainGroupComboBox.SelectedIndex] as GroupComboBoxItem;
            if (item == null)
                return;

            // Any running Step 1 query is canceled first. The wait on the token's handle returns
            // once cancellation is signalled, and the old task drops its results through its own
            // IsCancellationRequested check.
            if (m_Task != null)
            {
                if (m_Task.IsCanceled == false ||
                    m_Task.IsCompleted == false ||
                    m_Task.IsFaulted == false)
                {
                    m_ctsTask.Cancel();
                    m_ctsTask.Token.WaitHandle.WaitOne();
                }
            }

            // Cleared at once so the previous market's sub-groups are not shown while the new
            // query runs.
            this.Step1_QuerySubGroupComboBox.Items.Clear();

            m_ctsTask = new CancellationTokenSource();
            m_Task = Task.Factory.StartNew(() =>
            {
                // Reads the shared field when the task body starts, then uses that source for the
                // query and for every cancel check.
                CancellationTokenSource ctsToken = m_ctsTask;
                // Blocking engine call, run off the UI thread. The first argument, 1, is the same
                // value GetMainGroup receives in InitUIData.
                GroupFields[] arGroups = DAQEngineCommMgr.instance.QueryListSubGroupID(1,
                                                                                        item.GroupID,
                                                                                        ctsToken);


                // A canceled query never touches the UI, so an older result cannot overwrite a
                // later market choice.
                if (ctsToken.IsCancellationRequested)
                {
                    return;
                }

                // A null or empty result leaves the sub-group box empty.
                if (arGroups == null || arGroups.Length == 0)
                    return;

                // BeginInvoke on a disposed form would throw, so a closed wizard drops the result.
                if (this.IsDisposed)
                    return;

                this.BeginInvoke(new MethodInvoker(() =>
                {
                    // Cleared again on the UI thread, in case items were added after the earlier
                    // clear.
                    this.Step1_QuerySubGroupComboBox.Items.Clear();
                    foreach (GroupFields fd in arGroups)
                    {
                        this.Step1_QuerySubGroupComboBox.Items.Add(new GroupComboBoxItem(fd));
                    }
                    if (this.Step1_QuerySubGroupComboBox.Items.Count > 0)
                    {
                        // Selecting the first sub-group fires
                        // Step1_QuerySubGroupComboBox_SelectedIndexChanged, which chains into the
                        // symbol query.
                        this.Step1_QuerySubGroupComboBox.SelectedIndex = 0;
                    }
                }));

            }, m_ctsTask.Token);
        }

        /// <summary>
        /// Loads the chosen sub-group's symbols with two blocking engine calls on a background
        /// task. QueryGroupSymbolIDs returns an ID string for the group, and QuerySymbolIDs turns
        /// that string into symbol records.
        /// </summary>
        private void Step1_QuerySubGroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.Step1_QuerySubGroupComboBox.SelectedIndex >= this.Step1_QuerySubGroupComboBox.Items.Count)
                return;
            GroupComboBoxItem item = this.Step1_QuerySubGroupComboBox.Items[this.Step1_QuerySubGroupComboBox.SelectedIndex] as GroupComboBoxItem;
            if (item == null)
                return;

            if (m_Task != null)
            {
                if (m_Task.IsCanceled == false ||
                    m_Task.IsCompleted == false ||
                    m_Task.IsFaulted == false)
                {
                    // A task that has already run to completion is not canceled.
                    if (m_Task.Status != TaskStatus.RanToCompletion)
                    {
                        m_ctsTask.Cancel();
                        m_ctsTask.Token.WaitHandle.WaitOne();
                    }
                }
            }

            // Emptied now so the old group's symbols do not linger while the new query runs.
            this.Step1_QueryStockListView.Items.Clear();

            m_ctsTask = new CancellationTokenSource();

            m_Task = Task.Factory.StartNew(() =>
           {
               CancellationTokenSource ctsToken = m_ctsTask;
               var results = DAQEngineCommMgr.instance.QueryGroupSymbolIDs(1, item.GroupID, ctsToken);
               // Checked after each of the two engine calls, so a superseded query stops before
               // the second call or before it updates the UI.
               if (ctsToken.IsCancellationRequested)
               {
                   return;
               }
               // A null or empty ID string means the group has no symbols, and the list stays
               // empty.
               if (string.IsNullOrEmpty(results))
                   return;

               SymbolInfo_QuoteFields[] arSymbol = DAQEngineCommMgr.instance.QuerySymbolIDs(results, ctsToken);
               if (ctsToken.IsCancellationRequested)
               {
                   return;
               }
               if (arSymbol == null || arSymbol.Length == 0)
                   return;



               if (this.IsDisposed)
                   return;

               this.BeginInvoke(new MethodInvoker(() =>
               {
                   this.Step1_QueryStockListView.Items.Clear();

                   // BeginUpdate and EndUpdate suspend redrawing while many rows are added.
                   this.Step1_QueryStockListView.BeginUpdate();
                   for (int i = 0; i < arSymbol.Length; i++)
                   {
                       // Column 0 and the Tag both carry the symbol ID, and the name goes in
                       // SubItems[1]. The add handlers rely on this layout.
                       ListViewItem newItem = new ListViewItem(arSymbol[i].SymInfo.sID);
                       newItem.Tag = arSymbol[i].SymInfo.sID;

                       ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                       subItem.Text = arSymbol[i].SymInfo.sName;
                       newItem.SubItems.Add(subItem);

                       this.Step1_QueryStockListView.Items.Add(newItem);
                   }
                   this.Step1_QueryStockListView.EndUpdate();
               }));
           }, m_ctsTask.Token);
        }

        /// <summary>
        /// A left double-click adds the symbol under the pointer; other buttons are ignored.
        /// </summary>
        private void Step1_QueryStockListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListView lv = sender as ListView;
            if (e.Button == MouseButtons.Left)
            {
                // HitTest finds the row at the click point. A click on empty space gives null and
                // is ignored.
                var lvi = lv.HitTest(e.Location).Item;
                if (lvi == null)
                    return;

                string sStockNO = lvi.Tag.ToString();
                if (String.IsNullOrEmpty(sStockNO))
                    return;

                string sName = lvi.SubItems[1].Text;

                // A symbol that fails ExchFilter.CheckSymbolValid is rejected with NoDDEAuth and
                // never added.
                if (ExchFilter.CheckSymbolValid(sStockNO) == false)
                {
                    MessageBox.Show(Resources.NoDDEAuth);
                    return;
                }

                // A duplicate only shows a notice. The add call below then does nothing, because
                // the ID is already in _selectedSymbols.
                if (IsSymbolExist(sStockNO))
                {
                    string strAlreadyExistMsg = sStockNO + " " + sName;
                    MessageBox.Show(Resources.QuoteSymbolAlreadyExist1 + "\n" + strAlreadyExistMsg + "\n" + Resources.QuoteSymbolAlreadyExist2);
                }

                AddStockNO2SelectionList(sStockNO, sName);
            }
        }

        /// <summary>
        /// The single path for appending a symbol to the Step 1 selection. It updates
        /// _selectedSymbols and the ListView together and ignores an ID already present, so
        /// repeated adds from any handler leave one row per ID.
        /// </summary>
        private void AddStockNO2SelectionList(string sStockNO, string sName)
        {
            if (_selectedSymbols.ContainsKey(sStockNO))
            {
                return;
            }

            _selectedSymbols.Add(sStockNO, sName);

            // Same layout as the query list: the ID as text and Tag, the name in SubItems[1].
            // QuoteWizardForm_FormClosed reads the Tag.
            ListViewItem newItem = new ListViewItem(sStockNO);
            newItem.Tag = sStockNO;

            ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
            subItem.Text = sName;
            newItem.SubItems.Add(subItem);

            this.Step1_SelectionStockListView.Items.Add(newItem);
        }


        /// <summary>
        /// Swaps the selected row with the one above by removing it and inserting it one place
        /// higher. Example: with five rows and index 2 selected, the row moves to index 1 and stays
        /// selected there. At index 0 nothing moves, but the list regains focus.
        /// </summary>
        private void Step1_MoveUpBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection LVICollection = Step1_SelectionStockListView.SelectedItems;
            if (LVICollection.Count == 0)
            {
                return;
            }
            var nSelectedIndex = LVICollection[0].Index;
            if (nSelectedIndex > 0)
            {
                this.Step1_SelectionStockListView.BeginUpdate();
                var item = this.Step1_SelectionStockListView.Items[nSelectedIndex];
                this.Step1_SelectionStockListView.Items.RemoveAt(nSelectedIndex);
                this.Step1_SelectionStockListView.Items.Insert(nSelectedIndex - 1, item);
                this.Step1_SelectionStockListView.EndUpdate();
                // Selection is reset and reapplied to the moved row, so repeated clicks keep
                // moving the same symbol.
                this.Step1_SelectionStockListView.SelectedItems.Clear();
                this.Step1_SelectionStockListView.Items[nSelectedIndex - 1].Focused = true;
                this.Step1_SelectionStockListView.Items[nSelectedIndex - 1].Selected = true;

            }
            Step1_SelectionStockListView.Focus();
        }

        /// <summary>
        /// Mirrors Step1_MoveUpBtn_Click: the row moves one place down unless it is already last.
        /// Example: index 3 of 4 rows stays where it is.
        /// </summary>
        private void Step1_MoveDownBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection LVICollection = Step1_SelectionStockListView.SelectedItems;
            if (LVICollection.Count == 0)
            {
                return;
            }
            var nSelectedIndex = LVICollection[0].Index;
            if (nSelectedIndex + 1 < this.Step1_SelectionStockListView.Items.Count)
            {
                this.Step1_SelectionStockListView.BeginUpdate();
                var item = this.Step1_SelectionStockListView.Items[nSelectedIndex];
                this.Step1_SelectionStockListView.Items.RemoveAt(nSelectedIndex);
                this.Step1_SelectionStockListView.Items.Insert(nSelectedIndex + 1, item);
                this.Step1_SelectionStockListView.EndUpdate();
                this.Step1_SelectionStockListView.SelectedItems.Clear();
                this.Step1_SelectionStockListView.Items[nSelectedIndex + 1].Focused = true;
                this.Step1_SelectionStockListView.Items[nSelectedIndex + 1].Selected = true;
            }
            Step1_SelectionStockListView.Focus();
        }

        /// <summary>
        /// Removes the selected symbol from both the list and _selectedSymbols, then selects a
        /// neighbouring row so repeated clicks keep deleting.
        /// </summary>
        private void Step1_DelBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection LVICollection = Step1_SelectionStockListView.SelectedItems;
            if (LVICollection.Count == 0)
            {
                return;
            }
            var nSelectedIndex = LVICollection[0].Index;
            if (nSelectedIndex < this.Step1_SelectionStockListView.Items.Count)
            {
                this.Step1_SelectionStockListView.BeginUpdate();
                var item = this.Step1_SelectionStockListView.Items[nSelectedIndex];
                this.Step1_SelectionStockListView.Items.RemoveAt(nSelectedIndex);
                this.Step1_SelectionStockListView.EndUpdate();
                // Keeps the dictionary in step with the list, so the same ID can be added again
                // later.
                _selectedSymbols.Remove(item.Tag.ToString());
            }
            // Selects the row that was above the deleted one, or the new first row when the first
            // row was deleted. Example: deleting index 3 selects index 2; deleting index 0 of
            // three rows selects the former second row, now at index 0.
            if (nSelectedIndex > 0)
            {
                this.Step1_SelectionStockListView.Items[nSelectedIndex - 1].Selected = true;
            }
            else if (this.Step1_SelectionStockListView.Items.Count > 0)
            {
                this.Step1_SelectionStockListView.Items[0].Selected = true;
            }
            Step1_SelectionStockListView.Focus();
        }

        /// <summary>
        /// Rebuilds the selection list from _selectedSymbols, whose keys come out in sorted order,
        /// and discards any manual ordering. Example: IDs added as 2412, 1101, 2330 come back as
        /// 1101, 2330, 2412.
        /// </summary>
        private void Step1_OrderbyIDBtn_Click(object sender, EventArgs e)
        {
            this.Step1_SelectionStockListView.BeginUpdate();
            this.Step1_SelectionStockListView.Items.Clear();
            foreach (string sID in _selectedSymbols.Keys)
            {
                ListViewItem newItem = new ListViewItem(sID);
                newItem.Tag = sID;
                ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                subItem.Text = _selectedSymbols[sID];
                newItem.SubItems.Add(subItem);
                this.Step1_SelectionStockListView.Items.Add(newItem);
            }
            this.Step1_SelectionStockListView.EndUpdate();
        }

        /// <summary>
        /// Adds every symbol in the query list, skipping those that fail CheckSymbolValid and those
        /// already chosen. Notices are batched rather than shown once per row.
        /// </summary>
        private void Step1_AddAllSymbolBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.Step1_QueryStockListView.Items.Count == 0)
                {
                    return;
                }

                bool bUserHasNoDDEAuth = false;
                string strAlreadyExistMsg = "";

                for (int i = 0; i < this.Step1_QueryStockListView.Items.Count; i++)
                {
                    string sStockNO = this.Step1_QueryStockListView.Items[i].Tag.ToString();
                    string strName = this.Step1_QueryStockListView.Items[i].SubItems[1].Text;

                    // NoDDEAuth is shown at most once per click, however many symbols fail.
                    if (ExchFilter.CheckSymbolValid(sStockNO) == false)
                    {
                        if (bUserHasNoDDEAuth == false)
                        {
                            bUserHasNoDDEAuth = true;
                            MessageBox.Show(Resources.NoDDEAuth);
                        }

                        continue;
                    }

                    // Duplicates are gathered into one comma-separated message shown after the
                    // loop. Example: two repeats give "1101 A,2330 B".
                    if (IsSymbolExist(sStockNO))
                    {
                        if (strAlreadyExistMsg.Length > 0)
                        {
                            strAlreadyExistMsg = strAlreadyExistMsg + "," + sStockNO + " " + strName;
                        }
                        else
                        {
                            strAlreadyExistMsg = strAlreadyExistMsg + sStockNO + " " + strName;
                        }

                        continue;
                    }

                    AddStockNO2SelectionList(sStockNO, strName);
                }

                if (strAlreadyExistMsg.Length > 0)
                {
                    MessageBox.Show(Resources.QuoteSymbolAlreadyExist1 + "\n" + strAlreadyExistMsg + "\n" + Resources.QuoteSymbolAlreadyExist2);
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>
        /// With an empty textbox, adds the rows selected in the query list. With a keyword,
        /// resolves it through IsUniqueID and adds a single match directly; otherwise it runs a
        /// background search and lists the candidates for the user to pick from.
        /// </summary>
        private void Step1_AddOneSymbolBtn_Click(object sender, EventArgs e)
        {
            //先判斷是否是有指定被選到的合約
            if (this.Step1_QueryStockNOTextBox.Text.Length == 0)
            {
                //若無指定，應該要將已被選到的合約加入
                var list = this.Step1_QueryStockListView.SelectedItems;
                // IDs already chosen are skipped and reported together in one message, and the
                // handler ends whether or not that message is shown.
                if (list.Count > 0)
                {
                    string strAlreadyExistMsg = "";
                    for (int index = 0; index < list.Count; index++)
                    {
                        string sStockNO = list[index].Tag.ToString();
                        string strName = list[index].SubItems[1].Text;

                        if (IsSymbolExist(sStockNO))
                        {
                            if (strAlreadyExistMsg.Length > 0)
                            {
                                strAlreadyExistMsg = strAlreadyExistMsg + "," + sStockNO + " " + strName;
                            }
                            else
                            {
                                strAlreadyExistMsg = strAlreadyExistMsg + sStockNO + " " + strName;
                            }
                            continue;
                        }

                        AddStockNO2SelectionList(sStockNO, strName);
                    }
                    if (strAlreadyExistMsg.Length > 0)
                    {
                        MessageBox.Show(Resources.QuoteSymbolAlreadyExist1 + "\n" + strAlreadyExistMsg + "\n" + Resources.QuoteSymbolAlreadyExist2);
                        return;
                    }
                }

                return;
            }

            //有指定代碼或名稱，就進行查詢
            switch (this.Step1_QueryStockNOTextBox.Text.Length)
            {
                case 0:
                    break;
                default:
                    {
                        //繼續查詢
                        string sKeyword = this.Step1_QueryStockNOTextBox.Text;

                        // Any running Step 1 query is canceled before the keyword lookup, so its
                        // results cannot replace those of this search.
                        if (m_Task != null)
                        {
                            if (m_Task.IsCanceled == false ||
                                m_Task.IsCompleted == false ||
                                m_Task.IsFaulted == false)
                            {
                                if (m_Task.Status != TaskStatus.RanToCompletion)
                                {
                                    m_ctsTask.Cancel();
                                    m_ctsTask.Token.WaitHandle.WaitOne();
                                }
                            }
                        }

                        string sExactSymbolID = null;
                        string sExactSymbolName = null;
                        // IsUniqueID runs synchronously on the UI thread and issues its own engine
                        // searches without a cancellation source.
                        if (IsUniqueID(sKeyword, out sExactSymbolID, out sExactSymbolName))
                        {
                            if (ExchFilter.CheckSymbolValid(sExactSymbolID) == false)
                            {
                                MessageBox.Show(Resources.NoDDEAuth);
                                return;
                            }

                            // A duplicate only shows the notice; AddStockNO2SelectionList then
                            // ignores the ID.
                            if (IsSymbolExist(sExactSymbolID))
                            {
                                string strAlreadyExistMsg = sExactSymbolID + " " + sExactSymbolName;
                                MessageBox.Show(Resources.QuoteSymbolAlreadyExist1 + "\n" + strAlreadyExistMsg + "\n" + Resources.QuoteSymbolAlreadyExist2);
                            }

                            AddStockNO2SelectionList(sExactSymbolID, sExactSymbolName);
                            return;
                        }

                        m_ctsTask = new CancellationTokenSource();
                        m_Task = Task.Factory.StartNew(() =>
                        {
                            CancellationTokenSource ctsToken = m_ctsTask;
                            // Background search for every candidate. Its second argument, 5000, is
                            // larger than the 200 used inside IsUniqueID.
                            SearchInfo[] arSymbol = DAQEngineCommMgr.instance.QuerySearchSymbol(sKeyword, 5000, ctsToken);
                            if (ctsToken.IsCancellationRequested)
                            {
                                return;
                            }

                            this.BeginInvoke(new MethodInvoker(() =>
                            {
                                // No results shows QuoteNoSymbol and leaves the query list
                                // unchanged.
                                if (arSymbol == null || arSymbol.Length == 0)
                                {
                                    MessageBox.Show(Resources.QuoteNoSymbol);
                                    return;
                                }

                                if (this.IsDisposed)
                                    return;

                                // With several matches the user is told the keyword is not unique,
                                // the textbox is cleared, and the query list is replaced with the
                                // candidates.
                                MessageBox.Show(Resources.QuoteNotUniqueSymbol);
                                this.Step1_QueryStockNOTextBox.Clear();
                                this.Step1_QueryStockListView.Items.Clear();
                                this.Step1_QueryStockListView.BeginUpdate();
                                for (int i = 0; i < arSymbol.Length; i++)
                                {
                                    ListViewItem newItem = new ListViewItem(arSymbol[i].SymInfo.sID);
                                    newItem.Tag = arSymbol[i].SymInfo.sID;

                                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                                    subItem.Text = arSymbol[i].SymInfo.sName;
                                    newItem.SubItems.Add(subItem);

                                    this.Step1_QueryStockListView.Items.Add(newItem);
                                }
                                this.Step1_QueryStockListView.EndUpdate();
                                this.Step1_QueryStockNOTextBox.SelectAll();
                            }));
                        }, m_ctsTask.Token);
                    }
                    break;
            }
        }

        /// <summary>
        /// Answers from _selectedSymbols whether sID is already chosen. With an empty selection
        /// list the loop body never runs, and the result is false.
        /// </summary>
        private bool IsSymbolExist(string sID)
        {
            foreach (ListViewItem item in this.Step1_SelectionStockListView.Items)
            {
                if (_selectedSymbols.ContainsKey(sID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same lookup path as the keyword branch of Step1_AddOneSymbolBtn_Click. A
        /// unique match that is already chosen is ignored without a notice.
        /// </summary>
        private void Step1_SearchSymbolBtn_Click(object sender, EventArgs e)
        {
            if (this.Step1_QueryStockNOTextBox.Text.Length == 0)
            {
                return;
            }

            //繼續查詢
            string sKeyword = this.Step1_QueryStockNOTextBox.Text;

            if (m_Task != null)
            {
                if (m_Task.IsCanceled == false ||
                    m_Task.IsCompleted == false ||
                    m_Task.IsFaulted == false)
                {
                    if (m_Task.Status != TaskStatus.RanToCompletion)
                    {
                        m_ctsTask.Cancel();
                        m_ctsTask.Token.WaitHandle.WaitOne();
                    }
                }
            }

            string sExactSymbolID;
            string sExactSymbolName;
            if (IsUniqueID(sKeyword, out sExactSymbolID, out sExactSymbolName))
            {
                if (ExchFilter.CheckSymbolValid(sExactSymbolID) == false)
                {
                    MessageBox.Show(Resources.NoDDEAuth);
                    return;
                }

                AddStockNO2SelectionList(sExactSymbolID, sExactSymbolName);
                return;
            }
            m_ctsTask = new CancellationTokenSource();
            m_Task = Task.Factory.StartNew(() =>
            {
                CancellationTokenSource ctsToken = m_ctsTask;
                SearchInfo[] arSymbol = DAQEngineCommMgr.instance.QuerySearchSymbol(sKeyword, 5000, ctsToken);
                if (ctsToken.IsCancellationRequested)
                {
                    return;
                }

                this.BeginInvoke(new MethodInvoker(() =>
                {
                    if (arSymbol == null || arSymbol.Length == 0)
                    {
                        MessageBox.Show(Resources.QuoteNoSymbol);
                        return;
                    }

                    if (this.IsDisposed)
                        return;

                    MessageBox.Show(Resources.QuoteNotUniqueSymbol);
                    this.Step1_QueryStockNOTextBox.Clear();
                    this.Step1_QueryStockListView.Items.Clear();
                    this.Step1_QueryStockListView.BeginUpdate();
                    for (int i = 0; i < arSymbol.Length; i++)
                    {
                        ListViewItem newItem = new ListViewItem(arSymbol[i].SymInfo.sID);
                        newItem.Tag = arSymbol[i].SymInfo.sID;

                        ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                        subItem.Text = arSymbol[i].SymInfo.sName;
                        newItem.SubItems.Add(subItem);

                        this.Step1_QueryStockListView.Items.Add(newItem);
                    }
                    this.Step1_QueryStockListView.EndUpdate();
                    this.Step1_QueryStockNOTextBox.SelectAll();
                }));

            }, m_ctsTask.Token);
        }

        /// <summary>
        /// Resolves a keyword to one symbol. The keyword is split on spaces, with the second part
        /// taken as a market, and its first part is split on dots, with the second piece taken as
        /// an exchange code; "ABC.X M" gives market "M" and exchange "X". With an exchange, the
        /// code must match an ExchInfo.sCode, and the first search hit wins. A market alone never
        /// resolves. Otherwise the match is a single hit, or a hit whose name equals the whole
        /// keyword.
        /// </summary>
        private bool IsUniqueID(string sKeyWord, out string sExactSymbolID, out string sExactSymbolName)
        {
            sExactSymbolID = sExactSymbolName = null;

            string[] arKeyword = sKeyWord.Split(new char[] { ' ' });
            string sMarket = null; // 有指定市場

            string sExchange = null; // 有指定交易所

            if (arKeyword.Length >= 2)
            {
                sMarket = arKeyword[1];
            }

            string[] exchAndKeyword = arKeyword[0].Split(new char[] { '.' });
            if (exchAndKeyword.Length >= 2)
            {
                sExchange = exchAndKeyword[1];
            }

            // Fetched on every call, even when no exchange is given.
            ExchInfo[] arExch = DAQEngineCommMgr.instance.GetAllExchangeInfo();
            //有指定交易所的搜尋
            if (!string.IsNullOrEmpty(sExchange))
            {
                bool bIsExchExist = false;
                foreach (var exch in arExch)
                {
                    // Compared with string.Equals, so the case must match exactly.
                    if (sExchange.Equals(exch.sCode.ToString()))
                    {
                        bIsExchExist = true;
                        break;
                    }
                }

                if (bIsExchExist)
                {
                    // Searches the full first part including the exchange suffix, passing 1 and no
                    // cancellation source, and accepts the first hit.
                    SearchInfo[] arResultSearchExchInfo = DAQEngineCommMgr.instance.QuerySearchSymbol(arKeyword[0], 1, null);
                    if (arResultSearchExchInfo != null && arResultSearchExchInfo.Length > 0)
                    {
                        sExactSymbolID = arResultSearchExchInfo[0].SymInfo.sID;
                        sExactSymbolName = arResultSearchExchInfo[0].SymInfo.sName;
                        return true;
                    }
                }

                return false;
            }
            else if (!string.IsNullOrEmpty(sMarket)) //有指定市場
            {
                // A market without an exchange is never treated as unique, so the caller falls
                // back to the list search.
                return false;
            }
            else
            {
                // Searches the first space-separated part, passing 200 and no cancellation source.
                SearchInfo[] arResultSearchExchInfo = DAQEngineCommMgr.instance.QuerySearchSymbol(arKeyword[0], 200, null);
                if (arResultSearchExchInfo != null && arResultSearchExchInfo.Length == 1)
                {
                    sExactSymbolID = arResultSearchExchInfo[0].SymInfo.sID;
                    sExactSymbolName = arResultSearchExchInfo[0].SymInfo.sName;
                    return true;
                }

                else if (arResultSearchExchInfo != null)
                {
                    foreach (var result in arResultSearchExchInfo)
                    {
                        SearchInfo res = result;
                        // With several hits, a symbol whose name equals the entire keyword is
                        // taken; for a keyword without spaces this is the same text that was
                        // searched. Example: of three hits, the one named exactly as typed is
                        // returned, and if none matches the result is false.
                        if (res.SymInfo.sName.Equals(sKeyWord))
                        {
                            sExactSymbolID = res.SymInfo.sID;
                            sExactSymbolName = res.SymInfo.sName;
                            return true;
                        }
                    }

                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// Enter with text in the box runs the same path as the add-one button. That handler does
        /// not use its EventArgs, so null is passed.
        /// </summary>
        private void Step1_QueryStockNOTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r' && this.Step1_QueryStockNOTextBox.Text.Length > 0) //有指定要找的合約
            {
                Step1_AddOneSymbolBtn_Click(sender, null);
            }
        }

        private void Step1_QueryStockNOTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // The Down arrow moves focus into the query list so a result can be picked with the
            // keyboard.
            if (e.KeyData == Keys.Down)
            {
                this.Step1_QueryStockListView.Focus();
            }
        }
        #endregion

        #region 步驟二： 頁面事件

        private void Step2_QuoteFieldCategoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Step2_QuoteFieldCategoryComboBox_Refresh();
        }

        /// <summary>
        /// Rebuilds the Step 2 query list from the selected category, or from every category when
        /// the item's CategoryID is -1. It lists only Excel-capable fields not already chosen.
        /// Called after each add and each delete, so a field is never in both lists.
        /// </summary>
        private void Step2_QuoteFieldCategoryComboBox_Refresh()
        {
            var selectIndex = this.Step2_QuoteFieldCategoryComboBox.SelectedIndex;
            // -1 means no category is selected, for example while the combo box is being refilled.
            if (selectIndex == -1)
                return;

            CategoryComboBoxItem categoryItem = this.Step2_QuoteFieldCategoryComboBox.Items[selectIndex] as CategoryComboBoxItem;
            if (categoryItem == null)
                return;

            List<CategoryInfo> lstCategory = null;
            if (categoryItem.CategoryID == -1)
            {
                // Lists every category from QuoteFieldMgr, including the internal ones that
                // InitUIData leaves out of the combo box.
                lstCategory = QuoteFieldMgr.instance.CategoryInfoList;
            }
            else
            {
                lstCategory = new List<CategoryInfo>();
                lstCategory.Add(categoryItem.m_CategoryInfo);
            }

            // Cleared and refilled, so any selection the user had in the query list is lost.
            this.Step2_QueryFieldListView.Items.Clear();
            Step2_QueryFieldListView.BeginUpdate();
            foreach (CategoryInfo info in lstCategory)
            {
                foreach (ExcelQuoteFieldInfo field in info.FieldList)
                {
                    if (!field.IsSupportExcel)
                    {
                        continue;
                    }

                    if (m_mapSelectFieldID.Contains(field.ID))
                        continue;

                    ListViewItem item = new ListViewItem(field.Name);
                    // The Tag holds the ExcelQuoteFieldInfo itself, which the add handlers and
                    // FormClosed read back.
                    item.Tag = field;

                    this.Step2_QueryFieldListView.Items.Add(item);
                }
            }
            Step2_QueryFieldListView.EndUpdate();
        }

        private void Step2_AddFieldBtn_Click(object sender, EventArgs e)
        {
            // The selection is copied to a list first because each AddField2SelectionList call
            // refreshes the query list, which clears its SelectedItems.
            var list = this.Step2_QueryFieldListView.SelectedItems.Cast<ListViewItem>().ToList();
            if (list.Count == 0)
                return;

            for (int i = 0; i < list.Count; i++)
            {
                ExcelQuoteFieldInfo item = list[i].Tag as ExcelQuoteFieldInfo;
                // A row without an ExcelQuoteFieldInfo tag ends the loop, so selected rows after
                // it are not added.
                if (item == null)
                {
                    return;
                }

                AddField2SelectionList(item);
            }
        }

        private void Step2_QueryFieldListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListView lv = sender as ListView;
            // A left double-click adds the row under the pointer. Any other button adds every
            // selected row, copied first for the same reason as in Step2_AddFieldBtn_Click.
            if (e.Button == MouseButtons.Left)
            {
                var lvi = lv.HitTest(e.Location).Item;
                if (lvi == null)
                    return;

                ExcelQuoteFieldInfo field = lvi.Tag as ExcelQuoteFieldInfo;
                if (field == null)
                    return;

                AddField2SelectionList(field);
            }
            else //其他按鍵加入所有已選取的欄位(shift、ctrl)
            {
                var list = this.Step2_QueryFieldListView.SelectedItems.Cast<ListViewItem>().ToList();
                if (list.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    ExcelQuoteFieldInfo item = list[i].Tag as ExcelQuoteFieldInfo;
                    if (item == null)
                    {
                        return;
                    }

                    AddField2SelectionList(item);
                }
            }
        }

        /// <summary>
        /// Adds a field to the selection list and to the ID set, ignoring an ID already chosen,
        /// then refreshes the query list so the field disappears from it.
        /// </summary>
        private void AddField2SelectionList(ExcelQuoteFieldInfo field)
        {
            if (m_mapSelectFieldID.Contains(field.ID))
                return;

            m_mapSelectFieldID.Add(field.ID);

            ListViewItem newItem = new ListViewItem(field.Name);
            newItem.Tag = field;

            this.Step2_SelectionFieldListView.Items.Add(newItem);

            Step2_QuoteFieldCategoryComboBox_Refresh();
        }

        /// <summary>
        /// Moves the first selected field up one place, as Step1_MoveUpBtn_Click does. This list
        /// allows multi-select, but only the first selected row moves.
        /// </summary>
        private void Step2_MoveUpBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection LVICollection = Step2_SelectionFieldListView.SelectedItems;
            if (LVICollection.Count == 0)
            {
                return;
            }
            var nSelectedIndex = LVICollection[0].Index;
            if (nSelectedIndex > 0)
            {
                this.Step2_SelectionFieldListView.BeginUpdate();
                var item = this.Step2_SelectionFieldListView.Items[nSelectedIndex];
                this.Step2_SelectionFieldListView.Items.RemoveAt(nSelectedIndex);
                this.Step2_SelectionFieldListView.Items.Insert(nSelectedIndex - 1, item);
                this.Step2_SelectionFieldListView.EndUpdate();
                this.Step2_SelectionFieldListView.SelectedItems.Clear();
                this.Step2_SelectionFieldListView.Items[nSelectedIndex - 1].Focused = true;
                this.Step2_SelectionFieldListView.Items[nSelectedIndex - 1].Selected = true;
            }
            this.Step2_SelectionFieldListView.Focus();
        }

        /// <summary>
        /// Moves the first selected field down one place unless it is already last.
        /// </summary>
        private void Step2_MoveDownBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection LVICollection = Step2_SelectionFieldListView.SelectedItems;
            if (LVICollection.Count == 0)
            {
                return;
            }
            var nSelectedIndex = LVICollection[0].Index;
            if (nSelectedIndex + 1 < this.Step2_SelectionFieldListView.Items.Count)
            {
                this.Step2_SelectionFieldListView.BeginUpdate();
                var item = this.Step2_SelectionFieldListView.Items[nSelectedIndex];
                this.Step2_SelectionFieldListView.Items.RemoveAt(nSelectedIndex);
                this.Step2_SelectionFieldListView.Items.Insert(nSelectedIndex + 1, item);
                this.Step2_SelectionFieldListView.EndUpdate();
                this.Step2_SelectionFieldListView.SelectedItems.Clear();
                this.Step2_SelectionFieldListView.Items[nSelectedIndex + 1].Focused = true;
                this.Step2_SelectionFieldListView.Items[nSelectedIndex + 1].Selected = true;
            }
            this.Step2_SelectionFieldListView.Focus();
        }

        /// <summary>
        /// Removes the first selected field and drops its ID from m_mapSelectFieldID. It then
        /// refreshes the query list so the field can be picked again, and selects the row above or
        /// the new first row.
        /// </summary>
        private void Step2_DelBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection LVICollection = Step2_SelectionFieldListView.SelectedItems;
            if (LVICollection.Count == 0)
            {
                return;
            }
            var nSelectedIndex = LVICollection[0].Index;
            if (nSelectedIndex < this.Step2_SelectionFieldListView.Items.Count)
            {
                this.Step2_SelectionFieldListView.BeginUpdate();
                var item = this.Step2_SelectionFieldListView.Items[nSelectedIndex];
                this.Step2_SelectionFieldListView.Items.RemoveAt(nSelectedIndex);
                this.Step2_SelectionFieldListView.EndUpdate();

                ExcelQuoteFieldInfo field = item.Tag as ExcelQuoteFieldInfo;
                if (field != null)
                {
                    this.m_mapSelectFieldID.Remove(field.ID);

                    Step2_QuoteFieldCategoryComboBox_Refresh();
                }
            }
            if (nSelectedIndex > 0)
            {
                this.Step2_SelectionFieldListView.Items[nSelectedIndex - 1].Selected = true;
            }
            else if (this.Step2_SelectionFieldListView.Items.Count > 0)
            {
                this.Step2_SelectionFieldListView.Items[0].Selected = true;
            }
            this.Step2_SelectionFieldListView.Focus();
        }
        #endregion
        /// <summary>
        /// Enables the search button only while the keyword box has text; InitUI sets the disabled
        /// starting state.
        /// </summary>
        private void Step1_QueryStockNOTextBox_TextChanged(object sender, EventArgs e)
        {
            if (this.Step1_QueryStockNOTextBox.Text.Length == 0)
            {
                this.Step1_SearchSymbolBtn.Enabled = false;
            }
            else
            {
                this.Step1_SearchSymbolBtn.Enabled = true;
            }
        }
    }
}
