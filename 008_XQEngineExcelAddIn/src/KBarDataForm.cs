/*
 * Runs a modal dialog that collects the parameters of a bar-data request: a symbol, a bar
 * frequency, a bar count and how formulas are written into cells. The caller reads the public
 * fields after the dialog closes with OK. The symbol box expects "ID Name" text. The search button
 * starts a background task that asks DAQEngineCommMgr for an exact match and rewrites the box on
 * the UI thread through BeginInvoke. When there is no match, it opens a shared StockSearchForm
 * instead. On Finish the text, the frequency and the count are checked, and the chosen frequency
 * may be renamed to its adjusted form. Engine events are attached on Load and detached on
 * FormClosed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DAQEngineComm;
using DAQEngineComm.Data;

using XQEngineExcelAddIn.Properties;


namespace XQEngineExcelAddIn
{
    namespace Form
    {
        /// <summary>
        /// Results are written to the public fields only when Finish succeeds or the symbol box
        /// loses focus, so callers should read them after ShowDialog returns OK.
        /// </summary>
        public class KBarDataForm : System.Windows.Forms.Form
        {
            private System.ComponentModel.IContainer components;
            
            /// <summary>
            /// Each search gets a new source, so this always belongs to the most recent search;
            /// running tasks keep their own captured copy.
            /// </summary>
            private System.Threading.CancellationTokenSource m_ctsTask;
            /// <summary>
            /// Null until the first search; afterwards it holds the last started search task.
            /// </summary>
            private System.Threading.Tasks.Task m_Task = null;
            private System.Windows.Forms.TextBox QueryStockNOTextBox;
            private System.Windows.Forms.Button SearchBtn;
            private System.Windows.Forms.Label label1;
            private System.Windows.Forms.Label label2;
            private System.Windows.Forms.Label label3;
            private System.Windows.Forms.GroupBox groupBox1;
            private System.Windows.Forms.RadioButton CellSaveFormulaType2RadioBtn;
            private System.Windows.Forms.RadioButton CellSaveFormulaType1RadioBtn;
            public List<string> ResultQuoteFieldIDList = new List<string>() { "DATE", "開盤", "最高", "最低", "收盤", "成交量" };
            /// <summary>
            /// Item1 is the second space-separated token and Item2 the first, so "1234.TW ABC"
            /// gives ("ABC", "1234.TW"). It stays null until Finish or the Leave handler parses the
            /// box.
            /// </summary>
            public Tuple<string, string> ResultDataStockNO = null;
            /// <summary>
            /// Set on every combo change and again on Finish. It is the ExcelFrequencyInfo instance
            /// stored in FrequencyFieldMgr's FieldMap, so renaming its ExcelName changes that
            /// shared object too.
            /// </summary>
            public ExcelFrequencyInfo SelectFreq = null;
            /// <summary>
            /// Static, so one search dialog is created lazily and reused by every KBarDataForm.
            /// </summary>
            private static StockSearchForm m_SearchDialog = null;

            // using for return value;
            public int DataCount = 20;
            private System.Windows.Forms.ComboBox FrequencyComboBox;
            public bool UseDDE = false;
            private HashSet<string> m_mapSelectStockNO = new HashSet<string>();
            private HashSet<int> m_mapSelectFieldID = new HashSet<int>();

            /// <summary>
            /// Fixes the order of the combo entries; a type with no FieldMap entry is skipped when
            /// the combo is filled.
            /// </summary>
            private System.Collections.Generic.List<FrequencyType> DataFreqList = new System.Collections.Generic.List<FrequencyType>() {
                    FrequencyType.F1Min,
                    FrequencyType.F2Min,
                    FrequencyType.F3Min,
                    FrequencyType.F5Min,
                    FrequencyType.F10Min,
                    FrequencyType.F15Min,
                    FrequencyType.F20Min,
                    FrequencyType.F30Min,
                    FrequencyType.F45Min,
                    FrequencyType.F60Min,
                    FrequencyType.F90Min,
                    FrequencyType.F120Min,
                    FrequencyType.F135Min,
                    FrequencyType.F180Min,
                    FrequencyType.F240Min,
                    FrequencyType.Day,
                    FrequencyType.Week,
                    FrequencyType.Month,
                    FrequencyType.Quarter,
                    FrequencyType.HYear,
                    FrequencyType.Year,
            };


            private System.Windows.Forms.GroupBox SelectRealTimeServerTypeGroupBox;
            private System.Windows.Forms.RadioButton SelectRTType2RadioBox;
            private System.Windows.Forms.RadioButton SelectRTType1RadioBox;
            private System.Windows.Forms.Button FinishBtn;
            private System.Windows.Forms.Button CancelBtn;
            private System.Windows.Forms.NumericUpDown DataCountSpin;
            private System.Windows.Forms.RadioButton NormalFreqRadio;
            private System.Windows.Forms.RadioButton AdjustFreqRadio;
            public bool UseSingleFormulaOnCell = false;
            /// <summary>
            /// Kept in step with the two frequency radios and read only by FinishBtn_Click.
            /// </summary>
            public bool bAdjustFreq = false;
            /// <summary>
            /// Keys are plain ExcelName values and values are their adjusted names; filled once by
            /// the constructor.
            /// </summary>
            public Dictionary<string, string> NormalToAdjustFreqMap = new Dictionary<string, string>();


            public KBarDataForm()
            {
                InitializeComponent();
                // Dictionary.Add throws on a duplicate key, so this must run exactly once per
                // instance.
                InitNormalToAdjustFreqMap();
            }

            /// <summary>
            /// Handlers attached here are removed in KBarDataForm_FormClosed, so the singleton
            /// manager does not keep calling into a closed form.
            /// </summary>
            private void KBarDataForm_Load(object sender, EventArgs e)
            {
                // If ThisApp is null, the Init call is skipped and loading continues.
                GlobalData.ThisApp?.Init(true);
                InitUI();

                DAQEngineCommMgr.instance.OnConnectStatus += this.OnConnectStatus;
                DAQEngineCommMgr.instance.OnDataReadyNotify += this.OnDataReadyNotify;
                DAQEngineCommMgr.instance.OnSymbolCacheInitFinish += this.OnSymbolCacheInitFinish;
            }

            /// <summary>
            /// Minute, day, week and month names map to prefixed adjusted names; Quarter, HYear and
            /// Year map to themselves.
            /// </summary>
            void InitNormalToAdjustFreqMap()
            {
                NormalToAdjustFreqMap.Add("1Min", "Normalized_1MIN");
                NormalToAdjustFreqMap.Add("2Min", "Normalized_2MIN");
                NormalToAdjustFreqMap.Add("3Min", "Normalized_3MIN");
                NormalToAdjustFreqMap.Add("5Min", "Normalized_5MIN");
                NormalToAdjustFreqMap.Add("10Min", "Normalized_10MIN");
                NormalToAdjustFreqMap.Add("15Min", "Normalized_15MIN");
                NormalToAdjustFreqMap.Add("20Min", "Normalized_20MIN");
                NormalToAdjustFreqMap.Add("30Min", "Normalized_30MIN");
                NormalToAdjustFreqMap.Add("45Min", "Normalized_45MIN");
                NormalToAdjustFreqMap.Add("60Min", "Normalized_60MIN");
                NormalToAdjustFreqMap.Add("90Min", "Normalized_90MIN");
                NormalToAdjustFreqMap.Add("120Min", "Normalized_120MIN");
                NormalToAdjustFreqMap.Add("135Min", "Normalized_135MIN");
                NormalToAdjustFreqMap.Add("180Min", "Normalized_180MIN");
                NormalToAdjustFreqMap.Add("240Min", "Normalized_240MIN");
                NormalToAdjustFreqMap.Add("Day", "NormalizedDay");
                NormalToAdjustFreqMap.Add("Week", "NormalizedWeek");
                NormalToAdjustFreqMap.Add("Month", "NormalizedMonth");
                NormalToAdjustFreqMap.Add("Quarter", "Quarter");
                NormalToAdjustFreqMap.Add("HYear", "HYear");
                NormalToAdjustFreqMap.Add("Year", "Year");
            }

            /// <summary>
            /// For example, "5Min" becomes "Normalized_5MIN". "Normalized_5MIN" is already a map
            /// value and is left alone, and any other name is replaced by the failure marker.
            /// </summary>
            void ConvertNormalFreqToAdjust()
            {
                // SelectFreq must be non-null here; FinishBtn_Click assigns it just before calling
                // this.
                string sOld = SelectFreq.ExcelName;
                string sNew = "";
                if (NormalToAdjustFreqMap.TryGetValue(sOld, out sNew))
                {
                    SelectFreq.ExcelName = sNew;
                    return;
                }
                // The shared info may already carry the adjusted name from an earlier conversion.
                if (NormalToAdjustFreqMap.ContainsValue(sOld))
                {
                    return;
                }
                SelectFreq.ExcelName = "ConvertNormalFreqToAdjust_Failed";
            }

            private void KBarDataForm_FormClosed(object sender, FormClosedEventArgs e)
            {
                DAQEngineCommMgr.instance.OnConnectStatus -= this.OnConnectStatus;
                DAQEngineCommMgr.instance.OnDataReadyNotify -= this.OnDataReadyNotify;
                DAQEngineCommMgr.instance.OnSymbolCacheInitFinish -= this.OnSymbolCacheInitFinish;
            }

            private void InitUI()
            {
                try
                {
                    // The designer checks SelectRTType1RadioBox and not type 2, so this starts the
                    // server group box disabled.
                    RefreshPanel();
                    InitFrequencyComboBox(this.FrequencyComboBox, DataFreqList);
                    DataCountSpin.Maximum = Decimal.MaxValue;
                }
                catch (Exception ex)
                {
                    GlobalData.LogException(ex);
                }
            }

            private void DisableRTD64Bit()
            {
                if (Environment.Is64BitProcess)
                {
                    this.SelectRTType2RadioBox.Enabled = false;
                }
            }

            private void RefreshPanel()
            {
                this.SelectRealTimeServerTypeGroupBox.Enabled = this.SelectRTType2RadioBox.Checked;
            }

            /// <summary>
            /// The comboSource argument is not read; entries always come from DataFreqList, and
            /// min/max go to DataCountSpin rather than the combo.
            /// </summary>
            bool InitFrequencyComboBox(ComboBox combobox, System.Collections.IEnumerable comboSource, decimal min = 0, decimal max = Decimal.MaxValue)
            {
                // With the default arguments the spin accepts 0 to Decimal.MaxValue; the 1 to 720
                // limit is enforced only in FinishBtn_Click.
                DataCountSpin.Minimum = min;
                DataCountSpin.Maximum = max;

                Dictionary<string, ExcelFrequencyInfo> combolist = new Dictionary<string, ExcelFrequencyInfo>();

                foreach (var type in this.DataFreqList)
                {
                    ExcelFrequencyInfo info = null;
                    if (FrequencyFieldMgr.instance.FieldMap.TryGetValue(type, out info))
                    {
                        // Keyed by display name, so a repeated name overwrites the earlier value
                        // but keeps the earlier position.
                        combolist[info.Name] = info;
                    }
                }

                // Binding a dictionary makes each item a KeyValuePair<string, ExcelFrequencyInfo>,
                // which is why the handlers cast SelectedItem to that type.
                BindingSource bindingSource = new BindingSource();
                bindingSource.DataSource = combolist;
                combobox.DataSource = bindingSource;
                combobox.DisplayMember = "Key";
                combobox.ValueMember = "Value";

                // Selects the entry named exactly 日線圖. FindStringExact returns -1 when none
                // matches, which clears the selection. A change of index raises
                // FrequencyComboBox_SelectedIndexChanged, which sets SelectFreq.
                combobox.SelectedIndex = combobox.FindStringExact("日線圖");
                return true;
            }

            /// <summary>
            /// Shows the shared search dialog modally and, on a non-cancel result with a picked
            /// symbol, copies it into the symbol box. It returns null on every path.
            /// </summary>
            public Action StartupSearchDialog(string sKeyword = "")
            {
                if (m_SearchDialog == null)
                {
                    m_SearchDialog = new StockSearchForm();
                }
                // Seeds the dialog with the keyword, or with an empty string when called from an
                // empty box.
                m_SearchDialog.SetQueryStockNOTextBox(sKeyword);

                if (m_SearchDialog.ShowDialog()== System.Windows.Forms.DialogResult.Cancel)
                {
                    return null;
                }
                if (!string.IsNullOrEmpty(m_SearchDialog.m_sStock))
                {
                    this.QueryStockNOTextBox.Text = m_SearchDialog.m_sStock;
                }

                return null;
            }

            void OnSymbolCacheInitFinish()
            {
                // BeginInvoke needs a window handle, so events arriving before the handle exists
                // are dropped.
                if (!IsHandleCreated)
                {
                    return;
                }
                if (IsDisposed)
                {
                    return;
                }

                // The delegate runs on the UI thread, so the 500 ms sleep holds that thread.
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    System.Threading.Thread.Sleep(500);
                } ));
            }

            void OnDataReadyNotify(ResultWaiter waiter)
            {
                if (!IsHandleCreated)
                {
                    return;
                }

                this.BeginInvoke(new MethodInvoker(() =>
                {
                } ));
            }

            void OnConnectStatus( bool bIsConnected)
            {
                if (!IsHandleCreated)
                {
                    return;
                }
                this.BeginInvoke(new MethodInvoker(() =>
                {
                } ));
            }

            /// <summary>
            /// DialogResult is set to OK first. Every failed check resets it to None, which keeps
            /// the modal form open after the click.
            /// </summary>
            private void FinishBtn_Click(object sender, EventArgs e)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;

                try
                {
                    // The text must be exactly two space-separated tokens with a '.' in the first.
                    // "1234.TW ABC" passes, while "1234" or a name containing a space fails.
                    string[] aStockNO = QueryStockNOTextBox.Text.Split(' ');
                    if (aStockNO[0].IndexOf('.') != -1 && aStockNO.Length == 2)
                        this.ResultDataStockNO = new Tuple<string, string>(aStockNO[1], aStockNO[0]);
                    else
                    {
                        // 無資料代表輸入不正確
                        this.DialogResult = System.Windows.Forms.DialogResult.None;
                        // On rejection the Leave logic runs: "1234" is one token, so it starts a
                        // search, and "1234 ABC" is stored as a tuple without the '.' check.
                        QueryStockNOTextBoxLeave(sender, e);
                        return;
                    }

                    this.SelectFreq = ((KeyValuePair<string, ExcelFrequencyInfo>)FrequencyComboBox.SelectedItem).Value;
                    if(bAdjustFreq == true)
                        ConvertNormalFreqToAdjust();
                    this.DataCount = (int)this.DataCountSpin.Value;
                    // An out-of-range count keeps the form open, but the settings below are still
                    // assigned.
                    if (this.DataCount < 1 || this.DataCount > 720)
                    {
                        MessageBox.Show(Resources.DataLengthError);
                        this.DialogResult = System.Windows.Forms.DialogResult.None;
                    }

                    this.UseSingleFormulaOnCell = CellSaveFormulaType2RadioBtn.Checked;
                    // For example, single-field formulas with the RTD server checked gives
                    // UseSingleFormulaOnCell true and UseDDE false.
                    this.UseDDE = CellSaveFormulaType1RadioBtn.Checked || this.SelectRTType1RadioBox.Checked;
     

                }
                catch (Exception ex)
                {
                    GlobalData.LogException(ex);
                }
            }

            private void CancelBtn_Click(object sender, EventArgs e)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }

 

            /// <summary>
            /// Shared by both formula radios; the server choice is enabled only while single-field
            /// formulas are selected.
            /// </summary>
            private void ToggleCellSaveFormulaTypeRadioBtn_CheckedChanged(object sender, EventArgs e)
            {
                this.SelectRealTimeServerTypeGroupBox.Enabled = this.CellSaveFormulaType2RadioBtn.Checked;
            }

            /// <summary>
            /// A non-empty box starts a background lookup; an empty box opens the search dialog
            /// with no keyword.
            /// </summary>
            private void SearchBtn_Click(object sender, EventArgs e)
            {
                if (string.IsNullOrEmpty(this.QueryStockNOTextBox.Text) == false)
                {
                    if (this.QueryStockNOTextBox.Text.Length == 0)
                    {
                        return;
                    }

                    string sKeyword = this.QueryStockNOTextBox.Text;

                    if (m_Task != null)
                    {
                        // 先取消舊任務
                        if (m_Task.IsCanceled == false || m_Task.IsCompleted == false || m_Task.IsFaulted == false)
                        {
                            if (m_Task.Status != TaskStatus.RanToCompletion)
                            {
                                // The token's WaitHandle is signaled once cancellation is
                                // requested, so WaitOne returns after the Cancel call rather than
                                // after the old task ends.
                                m_ctsTask.Cancel();
                                m_ctsTask.Token.WaitHandle.WaitOne();
                            }
                        }
                    }
                    m_ctsTask = new CancellationTokenSource();
                    CancellationTokenSource taskCTS = m_ctsTask;

                    // 搜尋任務開啟
                    m_Task = Task.Factory.StartNew(() =>
                    {
                        // A null result means no exact match, and control falls through to open
                        // the search dialog on the UI thread with the same keyword.
                        string sSymbol = DAQEngineCommMgr.instance.QueryExactSearchSymbol(sKeyword);
                        if (sSymbol != null)
                        {
                            // A symbol rejected by ExchFilter shows a message and ends the task
                            // without changing the box.
                            if (ExchFilter.CheckSymbolValid(sSymbol) == false)
                            {
                                MessageBox.Show(Resources.NoDDEAuth);
                                return;
                            }

                            // The source is captured before the task starts, so that the cancellation
                            // check below tests this task's own token. A newer search may replace
                            // m_ctsTask in the meantime.
                            CancellationTokenSource thisTaskCTS = taskCTS;
                            // Asks for one result and passes this task's source so the query can
                            // observe cancellation.
                            SearchInfo[] serach_info = DAQEngineCommMgr.instance.QuerySearchSymbol(sSymbol, 1, thisTaskCTS);

                            //　使用者已經取消
                            if (thisTaskCTS.IsCancellationRequested == true)
                            {
                                return;
                            }

                            this.BeginInvoke(new MethodInvoker(() =>
                            {
                                // 回到主執行緒更新UI
                                if (serach_info == null || sKeyword.IndexOf(serach_info[0].sTradeID) == -1)
                                    return;
                                if (IsDisposed)
                                {
                                    // UI is closed
                                    return;
                                }

                                // Writes the "ID Name" form that FinishBtn_Click and the Leave
                                // handler parse.
                                this.QueryStockNOTextBox.Text = $"{serach_info[0].SymInfo.sID} {serach_info[0].SymInfo.sName}";
                            } ));

                            return;
                        }

                        this.BeginInvoke(new MethodInvoker(() =>
                        {
                            // 回到主執行緒更新UI
                            this.StartupSearchDialog(sKeyword);

                        } ));

                    }, m_ctsTask.Token);
                    return;
                }
                this.StartupSearchDialog("");
            }
            /// <summary>
            /// Together with AdjustFreqRadio_CheckedChanged, this keeps bAdjustFreq in step with
            /// whichever frequency radio was last checked.
            /// </summary>
            private void NormalFreqRadio_CheckedChanged(object sender, EventArgs e)
            {
                if (NormalFreqRadio.Checked == true)
                {
                    this.bAdjustFreq = false;
                    AdjustFreqRadio.Checked = false;
                }
            }

            private void AdjustFreqRadio_CheckedChanged(object sender, EventArgs e)
            {
                if (AdjustFreqRadio.Checked== true)
                {
                    this.bAdjustFreq = true;
                    NormalFreqRadio.Checked = false;
                }
            }
            private void FrequencyComboBox_SelectedIndexChanged(object sender, EventArgs e)
            {
                this.SelectFreq = ((KeyValuePair<string, ExcelFrequencyInfo>)FrequencyComboBox.SelectedItem).Value;
                // Quarter, HYear and Year hide the plain/adjusted choice; their map entries are
                // identity mappings in any case.
                switch (SelectFreq.Type)
                {
                    case FrequencyType.Quarter:
                    case FrequencyType.HYear:
                    case FrequencyType.Year:
                        NormalFreqRadio.Visible = false;
                        AdjustFreqRadio.Visible = false;
                        break;
                    default:
                        NormalFreqRadio.Visible = true;
                        AdjustFreqRadio.Visible = true;
                        break;
                }
            }
            /// <summary>
            /// Runs when the symbol box loses focus and from FinishBtn_Click after a rejected
            /// entry.
            /// </summary>
            private void QueryStockNOTextBoxLeave(object sender, EventArgs e)
            {
                if (QueryStockNOTextBox.Text.Length == 0)
                {
                    // j允許空白文字, 關閉後表示不下載股票
                    return;
                }
                string[] aStockNO = QueryStockNOTextBox.Text.Split(' ');
                // Two tokens are stored without checking for '.'. Any other count of tokens, e.g.
                // "1234", starts SearchBtn_Click.
                if(aStockNO.Length == 2)
                    this.ResultDataStockNO = new Tuple<string, string>(aStockNO[1], aStockNO[0]);
                else
                    SearchBtn_Click(sender, e);

            }

            #region Windows Form Designer generated code

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
            /// <param name="disposing">指出是否應該要處置旳 Managed </param>
            protected override void Dispose(bool disposing)
            {
                // Only the designer's component container is disposed here; engine event handlers
                // are detached in KBarDataForm_FormClosed.
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Designer defaults: count 20, plain frequency, all-field formulas and the DDE server.
            /// Finish is the AcceptButton with DialogResult OK, and Cancel is the CancelButton.
            /// </summary>
            private void InitializeComponent()
            {
                this.QueryStockNOTextBox = new System.Windows.Forms.TextBox();
                this.SearchBtn = new System.Windows.Forms.Button();
                this.label1 = new System.Windows.Forms.Label();
                this.label2 = new System.Windows.Forms.Label();
                this.label3 = new System.Windows.Forms.Label();
                this.groupBox1 = new System.Windows.Forms.GroupBox();
                this.SelectRealTimeServerTypeGroupBox = new System.Windows.Forms.GroupBox();
                this.SelectRTType2RadioBox = new System.Windows.Forms.RadioButton();
                this.SelectRTType1RadioBox = new System.Windows.Forms.RadioButton();
                this.CellSaveFormulaType2RadioBtn = new System.Windows.Forms.RadioButton();
                this.CellSaveFormulaType1RadioBtn = new System.Windows.Forms.RadioButton();
                this.FrequencyComboBox = new System.Windows.Forms.ComboBox();
                this.FinishBtn = new System.Windows.Forms.Button();
                this.CancelBtn = new System.Windows.Forms.Button();
                this.DataCountSpin = new System.Windows.Forms.NumericUpDown();
                this.NormalFreqRadio = new System.Windows.Forms.RadioButton();
                this.AdjustFreqRadio = new System.Windows.Forms.RadioButton();
                this.groupBox1.SuspendLayout();
                this.SelectRealTimeServerTypeGroupBox.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.DataCountSpin)).BeginInit();
                this.SuspendLayout();
                // 
                // QueryStockNOTextBox
                // 
                this.QueryStockNOTextBox.CharacterCasing = CharacterCasing.Upper;
                this.QueryStockNOTextBox.Location = new System.Drawing.Point(88, 19);
                this.QueryStockNOTextBox.Name = "QueryStockNOTextBox";
                this.QueryStockNOTextBox.Size = new System.Drawing.Size(176, 22);
                this.QueryStockNOTextBox.TabIndex = 0;
                this.QueryStockNOTextBox.Leave += new System.EventHandler(this.QueryStockNOTextBoxLeave);
                // 
                // SearchBtn
                // 
                this.SearchBtn.AutoSize = true;
                this.SearchBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_FindSymbol;
                this.SearchBtn.Location = new System.Drawing.Point(267, 19);
                this.SearchBtn.Margin = new System.Windows.Forms.Padding(0);
                this.SearchBtn.Name = "SearchBtn";
                this.SearchBtn.Size = new System.Drawing.Size(22, 22);
                this.SearchBtn.TabIndex = 1;
                this.SearchBtn.UseVisualStyleBackColor = true;
                this.SearchBtn.Click += new System.EventHandler(this.SearchBtn_Click);
                // 
                // label1
                // 
                this.label1.AutoSize = true;
                this.label1.Location = new System.Drawing.Point(13, 25);
                this.label1.Name = "label1";
                this.label1.Size = new System.Drawing.Size(46, 12);
                this.label1.TabIndex = 2;
                this.label1.Text = "商品(&S):";
                // 
                // label2
                // 
                this.label2.AutoSize = true;
                this.label2.Location = new System.Drawing.Point(12, 57);
                this.label2.Name = "label2";
                this.label2.Size = new System.Drawing.Size(70, 12);
                this.label2.TabIndex = 2;
                this.label2.Text = "資料頻率(&P):";
                // 
                // label3
                // 
                this.label3.AutoSize = true;
                this.label3.Location = new System.Drawing.Point(12, 90);
                this.label3.Name = "label3";
                this.label3.Size = new System.Drawing.Size(71, 12);
                this.label3.TabIndex = 2;
                this.label3.Text = "資料長度(&L):";
                // 
                // groupBox1
                // 
                this.groupBox1.Controls.Add(this.SelectRealTimeServerTypeGroupBox);
                this.groupBox1.Controls.Add(this.CellSaveFormulaType2RadioBtn);
                this.groupBox1.Controls.Add(this.CellSaveFormulaType1RadioBtn);
                this.groupBox1.Location = new System.Drawing.Point(14, 112);
                this.groupBox1.Name = "groupBox1";
                this.groupBox1.Size = new System.Drawing.Size(275, 108);
                this.groupBox1.TabIndex = 3;
                this.groupBox1.TabStop = false;
                // 
                // SelectRealTimeServerTypeGroupBox
                // 
                this.SelectRealTimeServerTypeGroupBox.Controls.Add(this.SelectRTType2RadioBox);
                this.SelectRealTimeServerTypeGroupBox.Controls.Add(this.SelectRTType1RadioBox);
                this.SelectRealTimeServerTypeGroupBox.Location = new System.Drawing.Point(27, 64);
                this.SelectRealTimeServerTypeGroupBox.Name = "SelectRealTimeServerTypeGroupBox";
                this.SelectRealTimeServerTypeGroupBox.Size = new System.Drawing.Size(213, 35);
                this.SelectRealTimeServerTypeGroupBox.TabIndex = 1;
                this.SelectRealTimeServerTypeGroupBox.TabStop = false;
                this.SelectRealTimeServerTypeGroupBox.Text = "選擇資料伺服器 :";
                // 
                // SelectRTType2RadioBox
                // 
                this.SelectRTType2RadioBox.AutoSize = true;
                this.SelectRTType2RadioBox.Location = new System.Drawing.Point(104, 14);
                this.SelectRTType2RadioBox.Name = "SelectRTType2RadioBox";
                this.SelectRTType2RadioBox.Size = new System.Drawing.Size(82, 16);
                this.SelectRTType2RadioBox.TabIndex = 1;
                this.SelectRTType2RadioBox.Text = "RTD伺服器";
                this.SelectRTType2RadioBox.UseVisualStyleBackColor = true;
                // 
                // SelectRTType1RadioBox
                // 
                this.SelectRTType1RadioBox.AutoSize = true;
                this.SelectRTType1RadioBox.Checked = true;
                this.SelectRTType1RadioBox.Location = new System.Drawing.Point(9, 14);
                this.SelectRTType1RadioBox.Name = "SelectRTType1RadioBox";
                this.SelectRTType1RadioBox.Size = new System.Drawing.Size(82, 16);
                this.SelectRTType1RadioBox.TabIndex = 0;
                this.SelectRTType1RadioBox.TabStop = true;
                this.SelectRTType1RadioBox.Text = "DDE伺服器";
                this.SelectRTType1RadioBox.UseVisualStyleBackColor = true;
                // 
                // CellSaveFormulaType2RadioBtn
                // 
                this.CellSaveFormulaType2RadioBtn.AutoSize = true;
                this.CellSaveFormulaType2RadioBtn.Location = new System.Drawing.Point(11, 40);
                this.CellSaveFormulaType2RadioBtn.Name = "CellSaveFormulaType2RadioBtn";
                this.CellSaveFormulaType2RadioBtn.Size = new System.Drawing.Size(167, 16);
                this.CellSaveFormulaType2RadioBtn.TabIndex = 0;
                this.CellSaveFormulaType2RadioBtn.Text = "儲存格只記錄單一欄位公式";
                this.CellSaveFormulaType2RadioBtn.UseVisualStyleBackColor = true;
                this.CellSaveFormulaType2RadioBtn.CheckedChanged += new System.EventHandler(this.ToggleCellSaveFormulaTypeRadioBtn_CheckedChanged);
                // 
                // CellSaveFormulaType1RadioBtn
                // 
                this.CellSaveFormulaType1RadioBtn.AutoSize = true;
                this.CellSaveFormulaType1RadioBtn.Checked = true;
                this.CellSaveFormulaType1RadioBtn.Location = new System.Drawing.Point(11, 18);
                this.CellSaveFormulaType1RadioBtn.Name = "CellSaveFormulaType1RadioBtn";
                this.CellSaveFormulaType1RadioBtn.Size = new System.Drawing.Size(179, 16);
                this.CellSaveFormulaType1RadioBtn.TabIndex = 0;
                this.CellSaveFormulaType1RadioBtn.TabStop = true;
                this.CellSaveFormulaType1RadioBtn.Text = "儲存格記錄所有選取欄位公式";
                this.CellSaveFormulaType1RadioBtn.UseVisualStyleBackColor = true;
                this.CellSaveFormulaType1RadioBtn.CheckedChanged += new System.EventHandler(this.ToggleCellSaveFormulaTypeRadioBtn_CheckedChanged);
                // 
                // FrequencyComboBox
                // 
                this.FrequencyComboBox.FormattingEnabled = true;
                this.FrequencyComboBox.Location = new System.Drawing.Point(88, 52);
                this.FrequencyComboBox.Name = "FrequencyComboBox";
                this.FrequencyComboBox.Size = new System.Drawing.Size(80, 20);
                this.FrequencyComboBox.TabIndex = 1;
                this.FrequencyComboBox.SelectedIndexChanged += new System.EventHandler(this.FrequencyComboBox_SelectedIndexChanged);
                // 
                // FinishBtn
                // 
                this.FinishBtn.Anchor = AnchorStyles.None;
                this.FinishBtn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                this.FinishBtn.BackColor = System.Drawing.SystemColors.Control;
                this.FinishBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.FinishBtn.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
                this.FinishBtn.Location = new System.Drawing.Point(125, 228);
                this.FinishBtn.Margin = new System.Windows.Forms.Padding(0);
                this.FinishBtn.Name = "FinishBtn";
                this.FinishBtn.Size = new System.Drawing.Size(79, 23);
                this.FinishBtn.TabIndex = 1;
                this.FinishBtn.Text = "完成(&K)";
                this.FinishBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
                this.FinishBtn.UseVisualStyleBackColor = true;
                this.FinishBtn.Click += new System.EventHandler(this.FinishBtn_Click);
                // 
                // CancelBtn
                // 
                this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.CancelBtn.Location = new System.Drawing.Point(210, 228);
                this.CancelBtn.Name = "CancelBtn";
                this.CancelBtn.Size = new System.Drawing.Size(79, 23);
                this.CancelBtn.TabIndex = 1;
                this.CancelBtn.Text = "放棄(&C)";
                this.CancelBtn.UseVisualStyleBackColor = true;
                this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
                // 
                // DataCountSpin
                // 
                this.DataCountSpin.Location = new System.Drawing.Point(88, 84);
                this.DataCountSpin.Name = "DataCountSpin";
                this.DataCountSpin.Size = new System.Drawing.Size(50, 22);
                this.DataCountSpin.TabIndex = 22;
                this.DataCountSpin.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
                // 
                // NormalFreqRadio
                // 
                this.NormalFreqRadio.AutoSize = true;
                this.NormalFreqRadio.Checked = true;
                this.NormalFreqRadio.Location = new System.Drawing.Point(174, 54);
                this.NormalFreqRadio.Name = "NormalFreqRadio";
                this.NormalFreqRadio.Size = new System.Drawing.Size(59, 16);
                this.NormalFreqRadio.TabIndex = 23;
                this.NormalFreqRadio.TabStop = true;
                this.NormalFreqRadio.Text = "原始值";
                this.NormalFreqRadio.UseVisualStyleBackColor = true;
                this.NormalFreqRadio.CheckedChanged += new System.EventHandler(this.NormalFreqRadio_CheckedChanged);
                // 
                // AdjustFreqRadio
                // 
                this.AdjustFreqRadio.AutoSize = true;
                this.AdjustFreqRadio.Location = new System.Drawing.Point(236, 54);
                this.AdjustFreqRadio.Name = "AdjustFreqRadio";
                this.AdjustFreqRadio.Size = new System.Drawing.Size(59, 16);
                this.AdjustFreqRadio.TabIndex = 24;
                this.AdjustFreqRadio.Text = "還原值";
                this.AdjustFreqRadio.UseVisualStyleBackColor = true;
                this.AdjustFreqRadio.CheckedChanged += new System.EventHandler(this.AdjustFreqRadio_CheckedChanged);
                // 
                // KBarDataForm
                // 
                this.AcceptButton = this.FinishBtn;
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.AutoSize = true;
                this.CancelButton = this.CancelBtn;
                this.ClientSize = new System.Drawing.Size(305, 261);
                this.Controls.Add(this.AdjustFreqRadio);
                this.Controls.Add(this.NormalFreqRadio);
                this.Controls.Add(this.DataCountSpin);
                this.Controls.Add(this.FrequencyComboBox);
                this.Controls.Add(this.groupBox1);
                this.Controls.Add(this.label3);
                this.Controls.Add(this.label2);
                this.Controls.Add(this.label1);
                this.Controls.Add(this.CancelBtn);
                this.Controls.Add(this.FinishBtn);
                this.Controls.Add(this.SearchBtn);
                this.Controls.Add(this.QueryStockNOTextBox);
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                this.Name = "KBarDataForm";
                this.ShowIcon = false;
                this.Text = "K線資料";
                this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.KBarDataForm_FormClosed);
                this.Load += new System.EventHandler(this.KBarDataForm_Load);
                this.groupBox1.ResumeLayout(false);
                this.groupBox1.PerformLayout();
                this.SelectRealTimeServerTypeGroupBox.ResumeLayout(false);
                this.SelectRealTimeServerTypeGroupBox.PerformLayout();
                ((System.ComponentModel.ISupportInitialize)(this.DataCountSpin)).EndInit();
                this.ResumeLayout(false);
                this.PerformLayout();

            }

            #endregion

        }
    }
}
