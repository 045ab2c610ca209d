/*
 * Runs a two-step modal wizard that gathers the settings for a history-data request. Step one
 * builds an ordered list of selected symbols; step two picks the fields, the frequency, the data
 * length and how formulas and real-time data are written. Symbol and group lookups call the shared
 * DAQEngineCommMgr instance on background tasks. These tasks share one task slot and one
 * cancellation source, and they post results back to the UI thread with BeginInvoke before
 * touching any control. Each selection is held both in a list view and in a dictionary or set that
 * rejects duplicates, and the handlers keep the two in step. When the form closes, FormClosed
 * copies the final choices into public fields that the caller reads after the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

using DAQEngineComm;
using DAQEngineComm.Data;
using XQEngineExcelAddIn.Properties;

namespace XQEngineExcelAddIn.Form
{
    /// <summary>
    /// 歷史資料查詢對話窗
    /// </summary>
    public partial class HistoryDataForm: System.Windows.Forms.Form
    {
        /// <summary>
        /// 選擇的商品清單
        /// </summary>
        private SortedDictionary<string, string> _selectedSymbols = new SortedDictionary<string, string>(); // 將已選定的商品以ID區分-為了預防使用者加入相同商品

        /// <summary>
        /// 選擇的欄位清單
        /// </summary>
        private HashSet<string> m_mapSelectFieldID = new HashSet<string>();

        /// <summary>
        /// 非同步Task工作相關
        /// </summary>
        private CancellationTokenSource m_ctsTask = null;
        /// <summary>
        /// One slot for every background lookup: group queries, symbol lists and keyword searches
        /// all store their task here and their token source in m_ctsTask. Starting a new lookup
        /// cancels whichever one is still pending.
        /// </summary>
        private System.Threading.Tasks.Task m_Task = null;

        /// <summary>
        /// 查詢後的商品清單，提供外部使用
        /// </summary>
        public List<System.Tuple<string, string>/*ID, StockName*/> ResultDataStockNameIDList = new List<System.Tuple<string, string>>();

        /// <summary>
        /// 查詢後的欄位Enum資料
        /// </summary>
        public List<HistFieldType> ResultHistFieldTypeList = new List<HistFieldType>();

        /// <summary>
        /// 查詢後的選擇的頻率資料
        /// </summary>
        public ExcelFrequencyInfo SelectFreq = null;

        /// <summary>
        /// 選擇的資料取得方式
        /// </summary>
        public bool UseDDE;

        /// <summary>
        /// Set in FormClosed from the second formula radio button, so it is true only when the
        /// single-field-formula option was chosen.
        /// </summary>
        public bool UseSingleFormulaOnCell = false;

        /// <summary>
        /// 查詢後的資料長度設定
        /// true : 使用資料筆計算
        /// false : 使用資料日計算
        /// </summary>
        public bool UseDataCount = true;

        /// <summary>
        /// 使用資料筆計算時的值
        /// </summary>
        public int DataCount = 260; //一年

        /// <summary>
        /// 起始日
        /// </summary>
        public DateTime StartDate
        {
            // Stays default(DateTime) until FormClosed copies the start picker's value into it.
            get;
            set;
        }

        /// <summary>
        /// 結束日
        /// </summary>
        public DateTime EndDate
        {
            // Stays default(DateTime) until FormClosed copies the end picker's value into it.
            get;
            set;
        }

        /// <summary>
        /// Frequencies offered in step two. InitFrequencyComboBox shows only those that
        /// FrequencyFieldMgr has an entry for.
        /// </summary>
        List<FrequencyType> DataFreqList = new List<FrequencyType> {
                                                                        FrequencyType.Day,
                                                                        FrequencyType.Week,
                                                                        FrequencyType.Month,
                                                                        FrequencyType.WeekBeginEnd,
                                                                        FrequencyType.MonthBeginEnd,
                                                                        FrequencyType.SeasonBeginEnd,
                                                                   };

        /// <summary>
        /// 取得AQEngine使用的欄位Enum
        /// </summary>
        List<HistFieldType> HistFieldList = new List<HistFieldType> {   HistFieldType.Count,
                                                                        HistFieldType.Open,
                                                                        HistFieldType.High,
                                                                        HistFieldType.Low,
                                                                        HistFieldType.Close,
                                                                        HistFieldType.Volume,
                                                                        HistFieldType.VolumeUnit,
                                                                        HistFieldType.DealAmount,
                                                                        HistFieldType.DealUnit,
                                                                        HistFieldType.Refer,
                                                                        HistFieldType.LimitUp,
                                                                        HistFieldType.LimitDown,
                                                                        HistFieldType.DealCount,
                                                                        HistFieldType.DealAverage,
                                                                        HistFieldType.DealPerson,
                                                                        HistFieldType.DealCompany,
                                                                        HistFieldType.DealRetail,
                                                                        HistFieldType.DealMore,
                                                                        HistFieldType.AddMoneyStock,
                                                                        HistFieldType.BenefitStock,
                                                                        HistFieldType.AddUnitStock,
                                                                        HistFieldType.TaxStock,
                                                                        HistFieldType.EquityStock,
                                                                        HistFieldType.ResumeStock,
                                                                        HistFieldType.PriceChange,
                                                                        HistFieldType.PriceChangeRate,
                                                                        HistFieldType.Amplitude,
                                                                        HistFieldType.TurnoverRate,
                                                                        HistFieldType.AveragePrice,
                                                                        HistFieldType.PERatio,
                                                                        HistFieldType.PBRatio,
                                                                        HistFieldType.DividendYield,
                                                                        HistFieldType.MarketValue,
                                                                        HistFieldType.TotalShares,
                                                                        HistFieldType.Ask,
                                                                        HistFieldType.Bid,
                                                                        HistFieldType.AskVolume,
                                                                        HistFieldType.BidVolume,
                                                                        HistFieldType.SettlementPrice,
                                                                        HistFieldType.PresentStock,
                                                                        HistFieldType.SubscriptionAmountStock,
                                                                        HistFieldType.MarginalBakeQuota,
                                                                        HistFieldType.MarginalUseQuota,
                                                                        HistFieldType.MarginalQuota,
                                                                        HistFieldType.MarginalClosing,
                                                                        HistFieldType.MarginalCompay,
                                                                        HistFieldType.MarginalChangeToday,
                                                                        HistFieldType.MarginalLoanQuota,
                                                                        HistFieldType.MarginalSaleTotal,
                                                                        HistFieldType.MarginalCloseOut,
                                                                        HistFieldType.MarginalBuy,
                                                                        HistFieldType.MarginalSale,
                                                                        HistFieldType.MarginalCloseQuota,
                                                                        HistFieldType.MarginalRedEnvelope,
                                                                        HistFieldType.MarginalIncreasedBuying,
                                                                        HistFieldType.MarginalTodayQuota,
                                                                        HistFieldType.MarginalNextQuota,
                                                                        HistFieldType.MarginalOvertakeRate,
                                                                        HistFieldType.MarginalRetail,
                                                                        HistFieldType.MarginalLoanBuyTotal,
                                                                        HistFieldType.MarginalLoanBuyPrincipal,
                                                                        HistFieldType.MarginalLoanDecrease,
                                                                        HistFieldType.MarginalLoanSaleTotal,
                                                                        HistFieldType.MarginalLoanSalePrincipal,
                                                                        HistFieldType.MarginalLoanIncrease,
                                                                        HistFieldType.MarginalLoanBalance,
                                                                        HistFieldType.InvestQuantity,
                                                                        HistFieldType.SubCategory,
                                                                        HistFieldType.ForeignBuy,
                                                                        HistFieldType.ForeignSell,
                                                                        HistFieldType.ForeignNetBuy,
                                                                        HistFieldType.ForeignHolding,
                                                                        HistFieldType.ForeignHoldingRate,
                                                                        HistFieldType.TrustBuy,
                                                                        HistFieldType.TrustSell,
                                                                        HistFieldType.TrustNetBuy,
                                                                        HistFieldType.TrustHolding,
                                                                        HistFieldType.TrustHoldingRate,
                                                                        HistFieldType.DealerBuy,
                                                                        HistFieldType.DealerSell,
                                                                        HistFieldType.DealerNetBuy,
                                                                        HistFieldType.DealerHolding,
                                                                        HistFieldType.DealerHoldingRate,
                                                                        HistFieldType.InstitutionNetBuy,
                                                                        HistFieldType.InstitutionHolding,
                                                                        HistFieldType.InstitutionHoldingRate,
                                                                        HistFieldType.MainForceNetBuy,
                                                                        HistFieldType.BrokerCount,
      };

        /// <summary>
        /// 建構函式
        /// </summary>
        public HistoryDataForm()
        {
            // Must run first: it creates every control and wires the event handlers that the rest
            // of the class relies on.
            InitializeComponent();
        }

        /// <summary>
        /// 第一次顯示前的初始化作業
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HistoryDataForm_Load(object sender, EventArgs e)
        {
            // The null-conditional call is skipped entirely when GlobalData.ThisApp is null.
            GlobalData.ThisApp?.Init(true);

            // InitUI defines the list columns and binds the frequency combo box before InitUIData
            // adds rows and selects the first main group.
            InitUI();   // 初始化UI
            InitUIData();   // 初始化要顯示的資料

            // These three subscriptions are made on the shared singleton. FormClosed removes
            // exactly the same three handlers, so the instance stops calling back into a closed
            // form.
            DAQEngineCommMgr.instance.OnConnectStatus += OnConnectStatus;
            DAQEngineCommMgr.instance.OnDataReadyNotify += OnDataReadyNotify;
            DAQEngineCommMgr.instance.OnSymbolCacheInitFinish += OnSymbolCacheInitFinish;
        }

        /// <summary>
        /// 關閉時的最後結束動作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HistoryDataForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // An exception anywhere in this block is logged, and the remaining result fields keep
            // their earlier values. The unsubscribing below still runs because it sits after the
            // catch.
            try
            {
                // 將已選擇的商品清單放到外部可讀取的記憶體
                for (int i = 0; i < this.Step1_SelectionStockListView.Items.Count; ++i)
                {
                    // Rows are copied in their on-screen order, so the moves, deletes and sorting
                    // done in step one decide the order the caller sees.
                    ResultDataStockNameIDList.Add(
                        new Tuple<string /*ID*/, string /*Name*/>(
                            this.Step1_SelectionStockListView.Items[i].Tag.ToString(),
                            this.Step1_SelectionStockListView.Items[i].Text
                        )
                    );
                }

                // 將已選擇的欄位清單放到外部可讀取的記憶體
                this.ResultHistFieldTypeList.Add(HistFieldType.IDS);
                // The result list starts with the IDS entry added just above, followed by the
                // chosen fields in list order. For example, choosing Close then Volume yields IDS,
                // Close, Volume.
                for (int i = 0; i < this.Step2_SelectionFieldListView.Items.Count; ++i)
                {
                    ExcelHistFieldInfo excelFieldInfo = this.Step2_SelectionFieldListView.Items[i].Tag as ExcelHistFieldInfo;
                    // Rows whose Tag is not a field description are skipped rather than ending the
                    // copy.
                    if (excelFieldInfo == null) continue;

                    this.ResultHistFieldTypeList.Add(excelFieldInfo.FieldEnum);
                }

                // FormClosed runs on both Finish and Cancel, so all of these fields are filled
                // either way; only DialogResult tells the caller which button closed the form.
                this.UseSingleFormulaOnCell = this.Step2_CellSaveFormulaType2RadioBtn.Checked;
                // True when the all-fields-formula option is chosen, or when the single-field
                // option is chosen together with the DDE server radio button.
                this.UseDDE = this.Step2_CellSaveFormulaType1RadioBtn.Checked || this.SelectRTType1RadioBox.Checked;

                // 頻率
                this.SelectFreq = ((KeyValuePair<string, ExcelFrequencyInfo>)Step2_FrequencyComboBox.SelectedItem).Value;

                // 資料長度設定
                this.UseDataCount = this.DataCountRadioBtn.Checked;
                // Copied even when date mode is active. Callers are expected to check UseDataCount
                // to know whether the count or the two dates apply.
                this.DataCount = (int)this.DataCountSpin.Value;

                // Both dates are copied even in count mode, so they always hold the pickers' last
                // values.
                this.StartDate = StartDateTimePicker.Value;
                this.EndDate = EndDateTimePicker.Value;
            }
            catch (Exception ex)
            {
                // Logged only; closing is not interrupted.
                GlobalData.LogException(ex);
            }

            // Removes the handlers added in HistoryDataForm_Load; without this the singleton would
            // keep delegates to a disposed form.
            DAQEngineCommMgr.instance.OnConnectStatus -= OnConnectStatus;
            DAQEngineCommMgr.instance.OnDataReadyNotify -= OnDataReadyNotify;
            DAQEngineCommMgr.instance.OnSymbolCacheInitFinish -= OnSymbolCacheInitFinish;
        }

        /// <summary>
        /// 初始化UI
        /// </summary>
        private void InitUI()
        {
            // Any failure while setting up columns or the combo box is logged, and the form opens
            // with whatever was configured before the failure.
            try
            {
                string[] fieldName = null;
                int[] fieldWidth = null;
                Color[] fieldColor = null;

                // 查詢商品清單
                fieldName = new string[]{   "代碼",
                                            "名稱",
                                        };
                // Widths are matched to names by index: 80 pixels for the code column and 290 for
                // the name column.
                fieldWidth = new int[]{ 80, 290 };
                fieldColor = new Color[] { Color.Black, Color.Black };
                // The query list and the selected list get the same two columns, so a row can be
                // copied from one to the other with its subitem intact.
                this.InitListView(Step1_QueryStockListView, fieldName, fieldWidth, false);


                // 已選商品清單的欄位
                this.InitListView(Step1_SelectionStockListView, fieldName, fieldWidth, false);

                Step1_SelectionStockListView.MultiSelect = false;    // 不允許同時選多筆

                // 查詢欄位清單-單一欄位
                fieldName = new string[]{   "欄位",
                                        };
                // A single 180-pixel column that holds the field name for both step-two lists.
                fieldWidth = new int[]{ 180 };
                fieldColor = new Color[] { Color.Black };
                // The fieldColor arrays built here are not passed on, because InitListView takes
                // no colour argument.
                this.InitListView(Step2_QueryFieldListView, fieldName, fieldWidth, true);


                // 已選欄位清單的欄位
                this.InitListView(Step2_SelectionFieldListView, fieldName, fieldWidth, true);

                // 初始化資料長度值勾選項目
                this.DataCountSpin.Maximum = decimal.MaxValue;

                // 初始話資料頻率選單
                InitFrequencyComboBox(Step2_FrequencyComboBox, this.DataFreqList);

                // Stays disabled until Step1_QueryStockNOTextBox_TextChanged sees text in the
                // search box.
                this.Step1_SearchSymbolBtn.Enabled = false;

                // The designer checks the first formula option, so the real-time server choice
                // starts disabled. ToggleCellSaveFormulaTypeRadioBtn_CheckedChanged keeps this
                // rule afterwards.
                this.Step2_SelectRealTimeServerTypeGroupBox.Enabled = this.Step2_CellSaveFormulaType2RadioBtn.Checked;
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }

        }

        // 停用64位元下無法使用的伺服器方式
        private void DisableRTD64Bit()
        {
            // In a 64-bit process the RTD radio button is disabled, which leaves DDE as the only
            // server that can be picked.
            if (Environment.Is64BitProcess)
            {
                this.SelectRTType2RadioBox.Enabled = false;
            }
        }

        /// <summary>
        /// 切換上一步、下一步、完成按鈕顯示的文字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StepTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Page 0 hides the back button and labels the main button as next. Any other page
            // shows the back button and relabels the main button as finish, matching the two
            // branches in FinishBtn_Click.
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
        /// 限制使用者第二頁有查詢商品的欄位才能操作非常重要的第二頁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // Cancels the tab change to step two while no symbol has been selected, which matches
            // the check FinishBtn_Click makes before moving forward.
            if (this.StepTabControl.SelectedIndex == 1 &&
                this.Step1_SelectionStockListView.Items.Count == 0)
            {
                MessageBox.Show(Resources.NoSymbol);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 初始化要顯示的資料
        /// </summary>
        private void InitUIData()
        {
            // Errors from the engine calls are logged and leave the combo box and field list
            // partly filled.
            try
            {
                //主群組- 一台電腦只有一種
                GroupFields[] mainGroups = DAQEngineCommMgr.instance.GetMainGroup(1);
                // With no main groups the method returns before the field list is filled, so step
                // two would offer no fields.
                if (mainGroups == null)
                {
                    return;
                }

                // Cleared first because this method also runs again from OnSymbolCacheInitFinish.
                this.Step1_QueryMainGroupComboBox.Items.Clear();
                foreach (var main in mainGroups)
                {
                    this.Step1_QueryMainGroupComboBox.Items.Add(new GroupComboBoxItem(main));
                }

                if (this.Step1_QueryMainGroupComboBox.Items.Count > 0)
                {
                    // Setting the index fires Step1_QueryMainGroupComboBox_SelectedIndexChanged.
                    // That handler loads the subgroups and selects the first one, which in turn
                    // loads that subgroup's symbols, so this one line fills the whole step-one
                    // chain.
                    this.Step1_QueryMainGroupComboBox.SelectedIndex = 0;    // 選定第一個以便後面的元件動作
                }

                // 因目前使用的程式庫取得的資料都一樣，所以此處不根據組合做區別
                Step2_QueryFieldListView.BeginUpdate();
                foreach (var fieldType in HistFieldList)
                {
                    // Each fixed field type is turned into its display description. The row keeps
                    // that description in Tag, which the add, delete and close handlers read back.
                    ExcelHistFieldInfo excelFieldInfo = HistFieldMgr.instance.GetHistFieldInfo(fieldType);
                    ListViewItem lvChild = new ListViewItem(excelFieldInfo.Name);
                    lvChild.Tag = excelFieldInfo;
                    Step2_QueryFieldListView.Items.Add(lvChild);
                }
                // BeginUpdate and EndUpdate bracket the loop so the list is redrawn once rather
                // than once per field.
                Step2_QueryFieldListView.EndUpdate();

            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }

        }

        /// <summary>
        /// 以選擇欄位作為條件刷新可選欄位
        /// </summary>
        private void Step2_QueryFieldListView_Refresh()
        {

            // Rebuilt from scratch in HistFieldList order, so the available list keeps a fixed
            // order however fields are added or removed.
            Step2_QueryFieldListView.BeginUpdate();
            Step2_QueryFieldListView.Items.Clear();
            foreach (var fieldType in HistFieldList)
            {
                ExcelHistFieldInfo excelFieldInfo = HistFieldMgr.instance.GetHistFieldInfo(fieldType);

                // Fields already chosen are left out. For example, after Open is added it
                // disappears from the available list until Step2_DelBtn_Click removes it from the
                // set.
                if (m_mapSelectFieldID.Contains(excelFieldInfo.IDS)) continue;


                ListViewItem lvChild = new ListViewItem(excelFieldInfo.Name);
                lvChild.Tag = excelFieldInfo;
                Step2_QueryFieldListView.Items.Add(lvChild);
            }
            Step2_QueryFieldListView.EndUpdate();
        }

        /// <summary>
        /// 初始化表格
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldWidth"></param>
        /// <param name="fieldColor"></param>
        /// <returns></returns>
        private bool InitGridView(DataGridView grid, string[] fieldName, int[] fieldWidth, Color[] fieldColor, bool bColumnHeadersVisible = true)
        {
            // Turns a DataGridView into a read-only grid with one centred column per name.
            grid.VirtualMode = true;
            // Returns false when the three arrays differ in length, for example two names with one
            // width. The columns are then left as they were.
            if (grid == null || fieldName.Length != fieldWidth.Length || fieldWidth.Length != fieldColor.Length) return false;

            grid.ColumnHeadersVisible = bColumnHeadersVisible;
            // Setting ColumnCount creates or removes columns, so the Columns indexer below is
            // valid for every i up to the name count.
            grid.ColumnCount = fieldName.Length;
            for (int i = 0; i < fieldName.Length; ++i)
            {
                grid.Columns[i].HeaderText = fieldName[i];
                grid.Columns[i].HeaderCell.Style.ForeColor = fieldColor[i];
                grid.Columns[i].Width = fieldWidth[i];
                grid.Columns[i].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                grid.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

                // 停用選取項顯示
                grid.Columns[i].DefaultCellStyle.SelectionBackColor = Color.Transparent;
                // Transparent selection colours leave selected cells looking the same as
                // unselected ones.
                grid.Columns[i].DefaultCellStyle.SelectionForeColor = Color.Transparent;
            }
            // Read-only, so cells cannot be edited from the grid.
            grid.ReadOnly = true;
            grid.Refresh();
            return true;
        }

        /// <summary>
        /// 初始化清單
        /// </summary>
        /// <param name="view"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldWidth"></param>
        /// <returns></returns>
        private bool InitListView(ListView view, string[] fieldName, int[] fieldWidth, bool bColumnHeadersVisible = true)
        {
            // Details view is what makes the columns visible. Full-row selection makes a click
            // anywhere on a row select the whole row.
            view.View = View.Details;
            view.FullRowSelect = true;
            // Clears existing columns so a second call replaces the layout instead of adding to
            // it.
            view.Columns.Clear();

            if (bColumnHeadersVisible == true)
            {
                view.HeaderStyle = ColumnHeaderStyle.None;
            }

            // Widths are read by the same index as names, so fieldWidth must have at least as many
            // entries as fieldName.
            for (int i = 0; i < fieldName.Length; ++i)
            {
                ColumnHeader tmpColumn = new ColumnHeader();
                tmpColumn.Text = fieldName[i];
                tmpColumn.Width = fieldWidth[i];
                view.Columns.Add(tmpColumn);
            }
            return true;
        }


        /// <summary>
        /// 初始化頻率下拉顯示清單
        /// </summary>
        /// <param name="combobox"></param>
        /// <param name="comboSource"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private bool InitFrequencyComboBox(ComboBox combobox, object comboSource, decimal min = 0, decimal max = decimal.MaxValue)
        {
            // Also resets the range of the data-count spinner. With the defaults the minimum
            // becomes 0 and the maximum decimal.MaxValue, so the 1 to 720 range is enforced only
            // in FinishBtn_Click.
            DataCountSpin.Minimum = min;
            DataCountSpin.Maximum = max;

            // The list comes from DataFreqList rather than from the comboSource argument.
            var filterList = this.DataFreqList;
            var combItemList = new Dictionary<string, ExcelFrequencyInfo>();
            foreach (var freq in filterList)
            {
                ExcelFrequencyInfo freqInfo = null;
                // A frequency that FrequencyFieldMgr does not know is skipped rather than shown.
                if (FrequencyFieldMgr.instance.FieldMap.TryGetValue(freq, out freqInfo))
                {
                    // Keyed by display name through the indexer, so two frequencies with the same
                    // name leave only the later one in the list.
                    combItemList[freqInfo.Name] = freqInfo;
                }
            }

            // The BindingSource exposes the dictionary's KeyValuePair entries as list items, and
            // FormClosed casts SelectedItem back to that type.
            combobox.DataSource = new BindingSource()
            {
                DataSource = combItemList
            };

            // The key, which is the name, is shown. The value, which is the frequency description,
            // is what callers read from SelectedItem.
            combobox.DisplayMember = "Key";
            combobox.ValueMember = "Value";

            return true;
        }

        /// <summary>
        /// 商品快取已初始完成的通知
        /// 影響下拉清單內容變化，以通知的內容為主
        /// </summary>
        private void OnSymbolCacheInitFinish()
        {
            // 如果沒有建立Handle，則視為不用收到通知
            if (!this.IsHandleCreated) return;

            // 如果确实已释放
            if (this.IsDisposed) return;


            // BeginInvoke requires a created handle, which the checks above ensure, and it moves
            // the refresh onto the UI thread that owns the controls.
            this.BeginInvoke((MethodInvoker)delegate ()
            {
                // The sleep runs on the UI thread and blocks the form for 500 ms before the
                // reload.
                Thread.Sleep(500);
                this.InitUIData();
            });
        }

        /// <summary>
        /// 進度通知的資料收到後通知
        /// </summary>
        /// <param name="waiter"></param>
        private void OnDataReadyNotify(ResultWaiter waiter)
        {
            // 如果沒有建立Handle，則視為不用收到通知
            if (!this.IsHandleCreated) return;

            // Posts an empty delegate to the UI thread, so a data-ready notification changes
            // nothing on this form.
            this.BeginInvoke((MethodInvoker)delegate ()
            {
            });

        }


        /// <summary>
        /// 連線狀態通知多通道檢查
        /// </summary>
        /// <param name="bIsConnected"></param>
        private void OnConnectStatus(bool bIsConnected)
        {
            //如果沒有建立Handle，則視為不用收到通知
            if (!this.IsHandleCreated) return;

            // Posts an empty delegate, so connection status changes have no visible effect here.
            this.BeginInvoke((MethodInvoker)delegate ()
            {

            });
        }


        /// <summary>
        /// 下一頁/完成下載
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FinishBtn_Click(object sender, EventArgs e)
        {
            // On page 0 the button only advances, and only when at least one symbol is selected.
            if (this.StepTabControl.SelectedIndex == 0)
            {
                if (this.Step1_SelectionStockListView.Items.Count == 0)
                {
                    MessageBox.Show(Resources.NoSymbol);
                    return;
                }
                // Changing SelectedIndex fires StepTabControl_SelectedIndexChanged, which relabels
                // this button and shows the back button.
                this.StepTabControl.SelectedIndex = 1;
            }
            else if (this.StepTabControl.SelectedIndex == 1)
            {
                // Truncates the decimal spinner value to int before the range check.
                this.DataCount = (int)this.DataCountSpin.Value;

                // Spinner Enabled stands in for count mode, because
                // ToggleDataLength_CheckedChanged enables it only when the count radio button is
                // checked. Date mode skips the range check.
                if (this.DataCountSpin.Enabled == true)
                {
                    // Accepts 1 through 720 inclusive. For example, 20 passes, while 0 or 800
                    // shows the error and keeps the dialog open.
                    if (this.DataCount < 1 || this.DataCount > 720) // 1-720筆
                    {
                        MessageBox.Show(Resources.DataLengthError);
                        return;
                    }
                }

                // At least one field must be selected; the IDS entry that FormClosed adds does not
                // count here.
                if (this.Step2_SelectionFieldListView.Items.Count == 0)
                {
                    MessageBox.Show(Resources.NoColumn);
                    return;
                }

                // Setting DialogResult on a modal form closes it, and that triggers
                // HistoryDataForm_FormClosed, which copies the choices out.
                this.DialogResult = DialogResult.OK;
            }
        }


        /// <summary>
        /// 上一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrevStepBtn_Click(object sender, EventArgs e)
        {
            // Going back only changes the page; selections on both pages are kept.
            this.StepTabControl.SelectedIndex = 0;
        }


        /// <summary>
        /// 關閉視窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelBtn_Click(object sender, EventArgs e)
        {
            // Closes the modal form. FormClosed still fills the result fields, so callers must
            // check for DialogResult.Cancel.
            this.DialogResult = DialogResult.Cancel;
        }


        /// <summary>
        /// 主群組選定變化，要找第二層群子群組
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_QueryMainGroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards the indexer below against an index past the end. An index of -1, meaning no
            // selection, is not caught here.
            if (this.Step1_QueryMainGroupComboBox.SelectedIndex >= this.Step1_QueryMainGroupComboBox.Items.Count)
            {
                return;
            }

            // Items that are not GroupComboBoxItem end the handler without starting a query.
            GroupComboBoxItem curGroup = this.Step1_QueryMainGroupComboBox.Items[this.Step1_QueryMainGroupComboBox.SelectedIndex] as GroupComboBoxItem;
            if (curGroup == null) return;

            // 如果上一個工作還沒做完
            if (m_Task != null && (m_Task.IsCanceled == false || m_Task.IsCompleted == false || m_Task.IsFaulted == false))
            {
                // Signals the previous lookup to stop. WaitOne on the token's wait handle returns
                // as soon as cancellation is signalled, and the old task then drops its results
                // when it checks IsCancellationRequested.
                m_ctsTask.Cancel();
                m_ctsTask.Token.WaitHandle.WaitOne();
            }

            // 清除舊的結果
            this.Step1_QuerySubGroupComboBox.Items.Clear();
            

            // 呼叫查詢第二層群組ID
            m_ctsTask = new CancellationTokenSource();
            // The token passed to StartNew also stops the task from starting at all if
            // cancellation comes first.
            m_Task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // Copies the shared source into a local so all later checks in this task body use
                // one instance.
                CancellationTokenSource ctsForTask = m_ctsTask;
                GroupFields[] arGroups = DAQEngineCommMgr.instance.QueryListSubGroupID(1, curGroup.GroupID, ctsForTask);
                // Checked after the blocking query, so a lookup superseded while it was running
                // never reaches the UI.
                if (ctsForTask.IsCancellationRequested) return;

                // An empty or null result leaves the subgroup combo box cleared, and so no symbol
                // list is loaded.
                if (arGroups == null || arGroups.Length == 0) return;

                if (this.IsDisposed) return;

                // Controls may only be touched on the UI thread, so the results are posted there.
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    this.Step1_QuerySubGroupComboBox.Items.Clear();
                    foreach (var sub in arGroups)
                    {
                        this.Step1_QuerySubGroupComboBox.Items.Add(new GroupComboBoxItem(sub));
                    }

                    if (this.Step1_QuerySubGroupComboBox.Items.Count > 0)
                    {
                        // Selecting the first subgroup fires
                        // Step1_QuerySubGroupComboBox_SelectedIndexChanged, which starts the
                        // symbol query for that subgroup.
                        this.Step1_QuerySubGroupComboBox.SelectedIndex = 0;
                    }
                });


            }, m_ctsTask.Token);

        }

        /// <summary>
        /// 子群組選定後
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_QuerySubGroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.Step1_QuerySubGroupComboBox.SelectedIndex >= this.Step1_QuerySubGroupComboBox.Items.Count)
            {
                return;
            }

            GroupComboBoxItem curGroup = this.Step1_QuerySubGroupComboBox.Items[this.Step1_QuerySubGroupComboBox.SelectedIndex] as GroupComboBoxItem;
            if (curGroup == null) return;

            // 如果上一個工作還沒做完
            if (m_Task != null && (m_Task.IsCanceled == false || m_Task.IsCompleted == false || m_Task.IsFaulted == false))
            {
                // A task that already ran to completion is not cancelled, since its wait handle
                // would never be signalled.
                if (m_Task.Status != TaskStatus.RanToCompletion)
                {
                    m_ctsTask.Cancel();
                    m_ctsTask.Token.WaitHandle.WaitOne();
                }
            }

            // 先清掉舊資料
            this.Step1_QueryStockListView.Items.Clear();
            

            // 呼叫查詢子群組的商品代碼
            m_ctsTask = new CancellationTokenSource();
            m_Task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                CancellationTokenSource ctsForTask = m_ctsTask;
                // First resolves the group into one key string, then uses that key to fetch the
                // symbol details. The same token source is passed to both calls.
                string groupKeyID = DAQEngineCommMgr.instance.QueryGroupSymbolIDs(1, curGroup.GroupID, ctsForTask);
                if (ctsForTask.IsCancellationRequested) return;
                if (string.IsNullOrEmpty(groupKeyID)) return;

                // 使用商品ID反查商品，回來的資料順序不一定和ID順序相同
                SymbolInfo_QuoteFields[] arSymbol = DAQEngineCommMgr.instance.QuerySymbolIDs(groupKeyID, ctsForTask);
                // Rechecked after the second query, so cancellation between the two calls also
                // discards the results.
                if (ctsForTask.IsCancellationRequested) return;

                if (arSymbol == null || arSymbol.Length == 0) return;

                // A disposed form cannot accept BeginInvoke, so the results are dropped.
                if (this.IsDisposed) return;
                // The list is cleared again on the UI thread because another fill may have run
                // since the clear made before the task started.
                this.BeginInvoke((MethodInvoker)delegate ()
                {
                    // 清除舊資料
                    this.Step1_QueryStockListView.Items.Clear();

                    // 整理結果
                    this.Step1_QueryStockListView.BeginUpdate();
                    for (int i = 0; i < arSymbol.Length; ++i)
                    {
                        // Text and Tag both hold the symbol ID and the second column holds the
                        // name, which is the layout the add handlers read from.
                        ListViewItem lvChild = new ListViewItem(arSymbol[i].SymInfo.sID);
                        lvChild.Tag = arSymbol[i].SymInfo.sID;

                        ListViewItem.ListViewSubItem stock = new ListViewItem.ListViewSubItem();
                        stock.Text = arSymbol[i].SymInfo.sName;
                        lvChild.SubItems.Add(stock);

                        Step1_QueryStockListView.Items.Add(lvChild);
                    }
                    Step1_QueryStockListView.EndUpdate();
                });
            }, m_ctsTask.Token);

        }


        /// <summary>
        /// 查詢商品清單- 雙擊加入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_QueryStockListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a left double click adds a row. HitTest picks the row under the cursor and
            // ignores any other selection.
            ListView listView = sender as ListView;

            if (e.Button == MouseButtons.Left)
            {
                ListViewItem resultItem = listView.HitTest(e.Location).Item;
                if (resultItem == null) return;

                // Tag holds the ID in query rows, and SubItems[1] is the name column.
                string sID = resultItem.Tag.ToString();
                if (string.IsNullOrEmpty(sID)) return;
                string sName = resultItem.SubItems[1].Text;

                // 需明確授權才允許查詢亞洲-交易所以下的商品
                if( ExchFilter.CheckSymbolValid(sID) == false )
                {
                    MessageBox.Show(Resources.NoDDEAuth);
                    return;
                }

                // A duplicate only triggers the message. The add call below still runs, but
                // AddStockNO2SelectionList returns at once for a known ID.
                if (IsSymbolExist(sID))
                {
                    string strName = sID + " " +sName;
                    MessageBox.Show(Resources.QuoteSymbolAlreadyExist1 + "\n" + strName + "\n" + Resources.QuoteSymbolAlreadyExist2);
                }

                // 加到已選清單
                AddStockNO2SelectionList(sID, sName);
            }
        }

        /// <summary>
        /// 加入商品到已選擇清面
        /// 控制只能增加不同商品ID
        /// </summary>
        /// <param name="sStockNO"></param>
        private void AddStockNO2SelectionList(string sStockNO, string sName)
        {
            // _selectedSymbols is the single duplicate check for step one: an ID that is already
            // present leaves both the dictionary and the list unchanged.
            if (_selectedSymbols.ContainsKey(sStockNO)) return;
            // The sorted dictionary later lets Step1_OrderbyIDBtn_Click rebuild the list in key
            // order.
            _selectedSymbols.Add(sStockNO, sName);

            // New symbols go to the end of the list, so the order follows the order they were
            // added until the user moves or sorts them.
            ListViewItem lvChild = new ListViewItem(sStockNO);
            lvChild.Tag = sName;

            lvChild.Text = sStockNO;

            ListViewItem.ListViewSubItem lvChildName = new ListViewItem.ListViewSubItem();
            lvChildName.Text = sName;
            lvChildName.Tag = sStockNO;
            lvChild.SubItems.Add(lvChildName);

            // The list row and the dictionary entry are added together; Step1_DelBtn_Click removes
            // both, keeping them the same size.
            this.Step1_SelectionStockListView.Items.Add(lvChild);
        }

        /// <summary>
        /// 已選商品上移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_MoveUpBtn_Click(object sender, EventArgs e)
        {
            // MultiSelect is off for this list, so only the first selected row is moved.
            ListView.SelectedListViewItemCollection SelectedItems = this.Step1_SelectionStockListView.SelectedItems;
            if (SelectedItems.Count == 0) return;

            int nIndex = SelectedItems[0].Index;
            // Row 0 cannot move up; the handler then only refocuses the list.
            if (nIndex > 0)
            {
                this.Step1_SelectionStockListView.BeginUpdate();    // 取用新版本且方便批次作業
                ListViewItem curitem = this.Step1_SelectionStockListView.Items[nIndex];
                // Moves the row by removing and reinserting it. For example, index 2 is reinserted
                // at index 1 and the row that was at 1 shifts to 2.
                this.Step1_SelectionStockListView.Items.RemoveAt(nIndex);
                this.Step1_SelectionStockListView.Items.Insert(nIndex - 1, curitem);
                this.Step1_SelectionStockListView.EndUpdate();

                // The moved row is reselected and focused so repeated clicks keep moving the same
                // symbol.
                this.Step1_SelectionStockListView.SelectedItems.Clear();
                this.Step1_SelectionStockListView.Items[nIndex - 1].Focused = true;
                this.Step1_SelectionStockListView.Items[nIndex - 1].Selected = true;
            }

            // Returns focus to the list so the selection highlight stays visible after the button
            // click.
            this.Step1_SelectionStockListView.Focus();
        }

        /// <summary>
        /// 已選商品下移
        /// </summary>
        /// <param name="sender">ListView</param>
        /// <param name="e"></param>
        private void Step1_MoveDownBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection SelectedItems = this.Step1_SelectionStockListView.SelectedItems;
            if (SelectedItems.Count == 0) return;

            int nIndex = SelectedItems[0].Index;
            // The last row cannot move down. With 3 rows, index 2 fails the test since 3 is not
            // less than 3.
            if (nIndex + 1 < this.Step1_SelectionStockListView.Items.Count)
            {
                this.Step1_SelectionStockListView.BeginUpdate();    // 取用新版本且方便批次作業
                ListViewItem curitem = this.Step1_SelectionStockListView.Items[nIndex];
                this.Step1_SelectionStockListView.Items.RemoveAt(nIndex);
                this.Step1_SelectionStockListView.Items.Insert(nIndex + 1, curitem);
                this.Step1_SelectionStockListView.EndUpdate();

                this.Step1_SelectionStockListView.SelectedItems.Clear();
                this.Step1_SelectionStockListView.Items[nIndex + 1].Focused = true;
                this.Step1_SelectionStockListView.Items[nIndex + 1].Selected = true;
            }

            // Focus goes back to the list whether or not the row moved.
            this.Step1_SelectionStockListView.Focus();
        }

        /// <summary>
        /// 從已選商品刪除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_DelBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection SelectedItems = this.Step1_SelectionStockListView.SelectedItems;
            if (SelectedItems.Count == 0) return;

            int nIndex = SelectedItems[0].Index;
            // Removes the row from the list, then removes its ID from the dictionary, found by the
            // row's Text.
            if (nIndex < this.Step1_SelectionStockListView.Items.Count)
            {
                this.Step1_SelectionStockListView.BeginUpdate();    // 取用新版本且方便批次作業
                ListViewItem curitem = this.Step1_SelectionStockListView.Items[nIndex];
                this.Step1_SelectionStockListView.Items.RemoveAt(nIndex);
                this.Step1_SelectionStockListView.EndUpdate();

                // Keeps the dictionary in step with the list, so the same symbol can be added
                // again later.
                _selectedSymbols.Remove(curitem.Text);
            }

            // Selects the row just above the deleted one. When row 0 was deleted and rows remain,
            // the new first row is selected.
            if (nIndex > 0)
            {
                this.Step1_SelectionStockListView.Items[nIndex - 1].Selected = true;
            }
            else if (this.Step1_SelectionStockListView.Items.Count > 0)
            {
                this.Step1_SelectionStockListView.Items[0].Selected = true;
            }

            this.Step1_SelectionStockListView.Focus();
        }

        /// <summary>
        /// 依商品代碼由小到大重新列定已選商品的顯示排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_OrderbyIDBtn_Click(object sender, EventArgs e)
        {
            // 取用新版本且方便批次作業
            this.Step1_SelectionStockListView.BeginUpdate();

            // Replaces the list with the dictionary's keys in sorted order, so any manual up or
            // down ordering is lost.
            this.Step1_SelectionStockListView.Items.Clear();
            // For example, rows added as 2454, 1101, 2330 come back as 1101, 2330, 2454 under the
            // default string comparer.
            foreach(var key in _selectedSymbols.Keys)
            {
                ListViewItem lvChild = new ListViewItem(key);
                lvChild.Tag = key;

                ListViewItem.ListViewSubItem stock = new ListViewItem.ListViewSubItem();
                stock.Text = _selectedSymbols[key];
                lvChild.SubItems.Add(stock);

                Step1_SelectionStockListView.Items.Add(lvChild);
            }
            Step1_SelectionStockListView.EndUpdate();
        }

        /// <summary>
        /// 将此群组内所有查询股票内容加入已选股票清单内
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_AddAllSymbolBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing to add when the query list is empty, so no messages are shown.
                if (this.Step1_QueryStockListView.Items.Count == 0) return;

                // Limits the missing-authorisation message to one per click, however many symbols
                // fail the check.
                bool bShowNotAuthWarning = false;
                // Collects duplicates into one comma-separated message. For example, two known
                // symbols give "A1 NameA,B2 NameB".
                string alreadyExistSymboList = "";
                for (int i = 0; i < this.Step1_QueryStockListView.Items.Count; ++i)
                {
                    string sID = this.Step1_QueryStockListView.Items[i].Tag.ToString();
                    string sName = this.Step1_QueryStockListView.Items[i].SubItems[1].Text;

                    // 需明確授權才允許查詢亞洲-交易所以下的商品
                    if (ExchFilter.CheckSymbolValid(sID) == false)
                    {
                        // Unauthorised symbols are skipped; the rest of the list is still
                        // processed.
                        if (bShowNotAuthWarning == false)
                        {
                            bShowNotAuthWarning = true;
                            MessageBox.Show(Resources.NoDDEAuth);
                        }
                        continue;
                    }

                    // Duplicates are listed in the message and skipped; they are not added again.
                    if (IsSymbolExist(sID))
                    {
                        if (alreadyExistSymboList.Length > 0)
                        {
                            alreadyExistSymboList += "," + sID + " " + sName;
                        }
                        else
                        {
                            alreadyExistSymboList += sID + " " + sName;
                        }
                        continue;
                    }

                    // 加到已選清單
                    AddStockNO2SelectionList(sID, sName);
                }

                // Shown once after the loop, not once per duplicate.
                if (alreadyExistSymboList.Length > 0)
                {
                    MessageBox.Show(Resources.QuoteSymbolAlreadyExist1 + "\n" + alreadyExistSymboList + "\n" + Resources.QuoteSymbolAlreadyExist2);
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>
        /// 加入此查詢的項目第一筆到已選股票項目
        /// or 加入此查詢清單內所有被選取的商品内容到已選股票清单內
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_AddOneSymbolBtn_Click(object sender, EventArgs e)
        {
            // With no keyword, the button adds the rows the user selected in the query list; with
            // a keyword, it searches.
            if (this.Step1_QueryStockNOTextBox.Text.Length == 0)
            {
                // 沒有查詢代碼欄位，走查詢第一筆指令
                ListView.SelectedListViewItemCollection SelectedItems = this.Step1_QueryStockListView.SelectedItems;
                // With nothing selected the click does nothing.
                if (SelectedItems.Count > 0)
                {
                    string alreadyExistSymboList = "";
                    for (int i = 0; i < SelectedItems.Count; ++i)
                    {
                        string sID = SelectedItems[i].Tag.ToString();
                        string sName = SelectedItems[i].SubItems[1].Text;

                        // This branch checks for duplicates but makes no authorisation call.
                        if (IsSymbolExist(sID))
                        {
                            if (alreadyExistSymboList.Length > 0)
                            {
                                alreadyExistSymboList += "," + sID + " " + sName;
                            }
                            else
                            {
                                alreadyExistSymboList += sID + " " + sName;
                            }
                            continue;
                        }

                        // 加到已選清單
                        AddStockNO2SelectionList(sID, sName);
                    }

                    if (alreadyExistSymboList.Length > 0)
                    {
                        MessageBox.Show(Resources.QuoteSymbolAlreadyExist1 + "\n" + alreadyExistSymboList + "\n" + Resources.QuoteSymbolAlreadyExist2);
                    }
                }
            }
            else
            {
                // 有查詢代碼欄位，使用這樣的方式找商品
                string sKeyword = this.Step1_QueryStockNOTextBox.Text;

                // 如果上一個工作還沒做完
                if (m_Task != null && (m_Task.IsCanceled == false || m_Task.IsCompleted == false || m_Task.IsFaulted == false))
                {
                    // A pending lookup is cancelled before the search so that its late results
                    // cannot overwrite the new ones.
                    if (m_Task.Status != TaskStatus.RanToCompletion)
                    {
                        m_ctsTask.Cancel();
                        m_ctsTask.Token.WaitHandle.WaitOne();
                    }
                }

                // 找出查詢代碼欄位的條件是否可以完全匹配市場清單的條件
                string exactSymbolID;
                string exactSymbolName;
                // IsUniqueID runs synchronously on the UI thread and decides whether the keyword
                // names exactly one symbol.
                if (IsUniqueID(sKeyword, out exactSymbolID, out exactSymbolName) == true)
                {
                    // 如果完全匹配則視為需要的商品ID
            
                    // 需明確授權才允許查詢亞洲-交易所以下的商品
                    if (ExchFilter.CheckSymbolValid(exactSymbolID) == false)
                    {
                        MessageBox.Show(Resources.NoDDEAuth);
                        return;
                    }

                    // The duplicate message is informational; AddStockNO2SelectionList still
                    // refuses the duplicate ID.
                    if (IsSymbolExist(exactSymbolID))
                    {
                        string strName = exactSymbolID + " " + exactSymbolName;
                        MessageBox.Show(Resources.QuoteSymbolAlreadyExist1 + "\n" + strName + "\n" + Resources.QuoteSymbolAlreadyExist2);
                    }

                    // 加到已選清單
                    AddStockNO2SelectionList(exactSymbolID, exactSymbolName);
                }
                else
                {
                    // 呼叫查詢股市台資料
                    m_ctsTask = new CancellationTokenSource();
                    // A keyword with no unique match falls back to a background search whose rows
                    // replace the query list.
                    m_Task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        CancellationTokenSource ctsForTask = m_ctsTask;
                        // Asks for up to 5000 matches and passes the token source so a newer
                        // lookup can cancel it.
                        SearchInfo[] arSymbol = DAQEngineCommMgr.instance.QuerySearchSymbol(sKeyword, 5000, ctsForTask);
                        if (ctsForTask.IsCancellationRequested) return;

                        // Unlike the group lookups, this posts back without checking IsDisposed
                        // first.
                        this.BeginInvoke((MethodInvoker)delegate ()
                        {
                            // An empty result shows the not-found message and leaves the current
                            // query list unchanged.
                            if (arSymbol == null || arSymbol.Length == 0)
                            {
                                MessageBox.Show(Resources.QuoteNoSymbol);
                                return;
                            }

                            // The disposed check comes after the empty-result message, so that
                            // message can still appear.
                            if (this.IsDisposed) return;
                            // Tells the user the keyword matched several symbols before the list
                            // is replaced with all of them.
                            MessageBox.Show(Resources.QuoteNotUniqueSymbol);

                            //清空搜尋欄
                            this.Step1_QueryStockNOTextBox.Clear();

                            //清空原先查詢清單
                            this.Step1_QueryStockListView.Items.Clear();

                            this.Step1_QueryStockListView.BeginUpdate();
                            for (int i = 0; i < arSymbol.Length; ++i)
                            {
                                ListViewItem lvChild = new ListViewItem(arSymbol[i].SymInfo.sID);
                                lvChild.Tag = arSymbol[i].SymInfo.sID;

                                ListViewItem.ListViewSubItem lvChildName = new ListViewItem.ListViewSubItem();
                                lvChildName.Text = arSymbol[i].SymInfo.sName;
                                lvChild.SubItems.Add(lvChildName);

                                Step1_QueryStockListView.Items.Add(lvChild);
                            }
                            Step1_QueryStockListView.EndUpdate();

                            // 選取文字以動便使用者修改調整輸入
                            Step1_QueryStockNOTextBox.SelectAll();
                        });

                    }, m_ctsTask.Token);
                }
            }
        }

        /// <summary>
        /// 檢查是否已存在清單中
        /// </summary>
        /// <param name="sID"></param>
        /// <returns></returns>
        private bool IsSymbolExist(string sID)
        {
            // The result comes from _selectedSymbols alone; the loop only makes an empty list
            // return false.
            foreach(var view in this.Step1_SelectionStockListView.Items)
            {
                ListViewItem idx = (ListViewItem)view;

                // The same dictionary check repeats for every row, so the first iteration decides
                // the answer.
                if (_selectedSymbols.ContainsKey(sID) == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 查詢商品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_SearchSymbolBtn_Click(object sender, EventArgs e)
        {
            // An empty box does nothing; TextChanged also keeps the button disabled in that case.
            if (this.Step1_QueryStockNOTextBox.Text.Length == 0)
                return;

            string sKeyword = this.Step1_QueryStockNOTextBox.Text;

            // 如果上一個工作還沒做完
            if (m_Task != null && (m_Task.IsCanceled == false || m_Task.IsCompleted == false || m_Task.IsFaulted == false))
            {
                if (m_Task.Status != TaskStatus.RanToCompletion)
                {
                    m_ctsTask.Cancel();
                    m_ctsTask.Token.WaitHandle.WaitOne();
                }
            }

            string exactSymbolID;
            string exactSymbolName;
            // A unique match is added straight to the selected list; otherwise the query list is
            // replaced with the search results.
            if (IsUniqueID(sKeyword, out exactSymbolID, out exactSymbolName) == true)
            {

                // 需明確授權才允許查詢亞洲-交易所以下的商品
                if (ExchFilter.CheckSymbolValid(exactSymbolID) == false)
                {
                    MessageBox.Show(Resources.NoDDEAuth);
                    return;
                }

                // Here a duplicate is rejected silently inside AddStockNO2SelectionList, with no
                // message.
                AddStockNO2SelectionList(exactSymbolID, exactSymbolName);
            }
            else
            {
                // 呼叫查詢股市台資料
                m_ctsTask = new CancellationTokenSource();
                // Same background search and UI update as the keyword branch of
                // Step1_AddOneSymbolBtn_Click.
                m_Task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    CancellationTokenSource ctsForTask = m_ctsTask;
                    SearchInfo[] arSymbol = DAQEngineCommMgr.instance.QuerySearchSymbol(sKeyword, 5000, ctsForTask);
                    if (ctsForTask.IsCancellationRequested) return;

                    this.BeginInvoke((MethodInvoker)delegate ()
                    {
                        if (arSymbol == null || arSymbol.Length == 0)
                        {
                            MessageBox.Show(Resources.QuoteNoSymbol);
                            return;
                        }

                        if (this.IsDisposed) return;
                        MessageBox.Show(Resources.QuoteNotUniqueSymbol);

                        //清空搜尋欄
                        this.Step1_QueryStockNOTextBox.Clear();

                        //清空原先查詢清單
                        this.Step1_QueryStockListView.Items.Clear();

                        this.Step1_QueryStockListView.BeginUpdate();
                        for (int i = 0; i < arSymbol.Length; ++i)
                        {
                            ListViewItem lvChild = new ListViewItem(arSymbol[i].SymInfo.sID);
                            lvChild.Tag = arSymbol[i].SymInfo.sID;

                            ListViewItem.ListViewSubItem lvChildName = new ListViewItem.ListViewSubItem();
                            lvChildName.Text = arSymbol[i].SymInfo.sName;
                            lvChild.SubItems.Add(lvChildName);

                            Step1_QueryStockListView.Items.Add(lvChild);
                        }
                        Step1_QueryStockListView.EndUpdate();

                        // 選取文字以動便使用者修改調整輸入
                        Step1_QueryStockNOTextBox.SelectAll();
                    });

                }, m_ctsTask.Token);
            }
        }

        /// <summary>
        /// 檢查關鍵字是否完全匹配市場清單的選項？
        /// </summary>
        /// <param name="sKeyWord"></param>
        /// <param name="sExactSymbolID"></param>
        /// <param name="sExactSymbolName"></param>
        /// <returns></returns>
        private bool IsUniqueID(string sKeyWord, out string sExactSymbolID, out string sExactSymbolName)
        {
            // Both outputs are null whenever the method returns false.
            sExactSymbolID = sExactSymbolName = null;

            // 以空白區隔成兩個字串 2330 台積電
            string[] arKeyWord = sKeyWord.Split(' ');
            string sKeyID = null;
            string sKeyName = null;
            // Text after the first space is read as a name part. A keyword such as "123 Foo" sets
            // sKeyName to "Foo".
            if (arKeyWord.Length >= 2) sKeyName = arKeyWord[1];

            // 以.區隔成前後字串 2330.TW
            string[] arKeyWordMarket = arKeyWord[0].Split('.');
            // The text after the first dot in the code part is the market suffix. For example,
            // "123.AB" gives sKeyID "AB".
            if (arKeyWordMarket.Length >= 2) sKeyID = arKeyWordMarket[1];


            // The exchange list is read on every call, and only used when a suffix is present.
            ExchInfo[] arExchange = DAQEngineCommMgr.instance.GetAllExchangeInfo();
            // When a suffix is given, the result depends only on whether it names a known exchange
            // and the lookup below finds a symbol.
            if (string.IsNullOrEmpty(sKeyID) == false)
            {
                bool bMarketExist = false;
                foreach (ExchInfo eachExch in arExchange)
                {
                    // Exchange codes are compared to the suffix with ordinal, case-sensitive
                    // string equality.
                    if (sKeyID.Equals(eachExch.sCode.ToString()))
                    {
                        bMarketExist = true;
                        break;
                    }
                }

                // 如果有合法的市場，檢查是否有合法的商品
                if (bMarketExist == true)
                {
                    // Searches with the full code including the suffix, limited to one result, and
                    // accepts the first hit.
                    SearchInfo[] arSymbol = DAQEngineCommMgr.instance.QuerySearchSymbol(arKeyWord[0], 1, null);    //Index [0]為商品代碼
                    if (arSymbol != null && arSymbol.Length > 0)
                    {
                        sExactSymbolID = arSymbol[0].SymInfo.sID;
                        sExactSymbolName = arSymbol[0].SymInfo.sName;
                        return true;
                    }
                }
                // A suffix that names no known exchange, or that finds no symbol, means no unique
                // match.
                return false;
            }

            // A code followed by a name part, with no market suffix, is never treated as unique,
            // so callers fall through to the background search.
            if (string.IsNullOrEmpty(sKeyName) == false)
            {
                return false;
            }

            // 先取前兩百筆商品檢查有沒有完全匹配的結果如果完全匹配則視為需要的商品
            SearchInfo[] arMatchSymbol = DAQEngineCommMgr.instance.QuerySearchSymbol(arKeyWord[0], 200, null);    //Index [0]為商品代碼
            // Exactly one match among the first 200 counts as unique. Several matches fall through
            // to the name comparison below.
            if (arMatchSymbol != null && arMatchSymbol.Length == 1)
            {
                sExactSymbolID = arMatchSymbol[0].SymInfo.sID;
                sExactSymbolName = arMatchSymbol[0].SymInfo.sName;
                return true;
            }

            // Among several matches, one whose name equals the whole keyword is accepted. For
            // example, typing a full name that matches one result's name exactly selects that
            // result.
            if (arMatchSymbol != null)
            {
                foreach( var eachSymbol in arMatchSymbol)
                {
                    SearchInfo curSymbol = eachSymbol;
                    // Compares against the whole original keyword, including any spaces, with
                    // case-sensitive equality.
                    if (curSymbol.SymInfo.sName.Equals(sKeyWord))
                    {
                        sExactSymbolID = curSymbol.SymInfo.sID;
                        sExactSymbolName = curSymbol.SymInfo.sName;
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 查詢一筆
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_QueryStockNOTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            //當按下 Enter 鍵
            if (e.KeyChar == (char)13 && this.Step1_QueryStockNOTextBox.Text.Length > 0)
            {
                // Enter runs the same logic as the add button. Null is passed for the event args
                // because that handler does not read them.
                this.Step1_AddOneSymbolBtn_Click(sender, null);
            }
        }

        /// <summary>
        /// 查詢後將焦點移至列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step1_QueryStockNOTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // The Down key moves focus from the search box into the result list so arrow keys can
            // pick a row.
            if (e.KeyData == Keys.Down)
            {
                Step1_QueryStockListView.Focus();
            }
        }


        /// <summary>
        /// 將欄位加到已選欄位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step2_AddFieldBtn_Click(object sender, EventArgs e)
        {
            // Copied, since each add refreshes the query list and empties its live selection.
            List<ListViewItem> SelectedItems = this.Step2_QueryFieldListView.SelectedItems.Cast<ListViewItem>().ToList();
            // Nothing is added when no available field is selected.
            if (SelectedItems.Count == 0) return;

            for (int i = 0; i < SelectedItems.Count; ++i)
            {
                ExcelHistFieldInfo excelFieldInfo = SelectedItems[i].Tag as ExcelHistFieldInfo;
                // A row without a field description stops the loop, so later selected rows are not
                // added.
                if (excelFieldInfo == null) return;

                // Each add rebuilds the available list, which is why the selection was copied to a
                // list above.
                this.AddField2SelectionList(excelFieldInfo);
            }
        }

        /// <summary>
        /// 雙擊時加入已選欄位
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step2_QueryFieldListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A left double click adds the row under the cursor; double clicks with other buttons
            // add every selected row instead.
            ListView listView = sender as ListView;
            if (e.Button == MouseButtons.Left)
            {
                // HitTest returns no item when the click lands on empty space, and the handler
                // then exits.
                ListViewItem resultItem = listView.HitTest(e.Location).Item;
                if (resultItem == null) return;

                ExcelHistFieldInfo excelFieldInfo = resultItem.Tag as ExcelHistFieldInfo;
                if (excelFieldInfo == null) return;

                this.AddField2SelectionList(excelFieldInfo);
            }
            else
            {
                // Copied for the same reason as in Step2_AddFieldBtn_Click: each add rebuilds the
                // list and clears its selection.
                List<ListViewItem> SelectedItems = this.Step2_QueryFieldListView.SelectedItems.Cast<ListViewItem>().ToList();
                if (SelectedItems.Count == 0) return;

                for (int i = 0; i < SelectedItems.Count; ++i)
                {
                    ExcelHistFieldInfo excelFieldInfo = SelectedItems[i].Tag as ExcelHistFieldInfo;
                    if (excelFieldInfo == null) return;

                    this.AddField2SelectionList(excelFieldInfo);
                }
            }

        }

        /// <summary>
        /// Adds one field to the end of the selected list and removes it from the available list; a
        /// field already chosen is ignored.
        /// </summary>
        private void AddField2SelectionList(ExcelHistFieldInfo field)
        {
            // 去掉重複性
            if (m_mapSelectFieldID.Contains(field.IDS)) return;
            // The IDS string is the duplicate key; Step2_DelBtn_Click removes it again so the
            // field can be re-added.
            m_mapSelectFieldID.Add(field.IDS);

            // Tag keeps the field description so FormClosed and Step2_DelBtn_Click can recover its
            // enum value and IDS.
            ListViewItem lvChildField = new ListViewItem(field.Name);
            lvChildField.Tag = field;
            this.Step2_SelectionFieldListView.Items.Add(lvChildField);

            // 撈掉已選欄位防止重複選中
            this.Step2_QueryFieldListView_Refresh();
        }

        /// <summary>
        /// 已選欄位上移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step2_MoveUpBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection SelectedItems = this.Step2_SelectionFieldListView.SelectedItems;
            if (SelectedItems.Count == 0) return;

            // Only the first selected field moves. Index 0 stays put, and the list is just
            // refocused.
            int nIndex = SelectedItems[0].Index;
            if (nIndex > 0)
            {
                this.Step2_SelectionFieldListView.BeginUpdate();    // 取用新版本且方便批次作業
                ListViewItem curitem = this.Step2_SelectionFieldListView.Items[nIndex];
                this.Step2_SelectionFieldListView.Items.RemoveAt(nIndex);
                this.Step2_SelectionFieldListView.Items.Insert(nIndex - 1, curitem);
                this.Step2_SelectionFieldListView.EndUpdate();

                this.Step2_SelectionFieldListView.SelectedItems.Clear();
                this.Step2_SelectionFieldListView.Items[nIndex - 1].Focused = true;
                this.Step2_SelectionFieldListView.Items[nIndex - 1].Selected = true;
            }

            this.Step2_SelectionFieldListView.Focus();
        }

        /// <summary>
        /// 已選欄位下移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step2_MoveDownBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection SelectedItems = this.Step2_SelectionFieldListView.SelectedItems;
            if (SelectedItems.Count == 0) return;

            int nIndex = SelectedItems[0].Index;
            // The last field cannot move down; with 4 rows, index 3 fails the bound check.
            if (nIndex + 1 < this.Step2_SelectionFieldListView.Items.Count)
            {
                this.Step2_SelectionFieldListView.BeginUpdate();    // 取用新版本且方便批次作業
                ListViewItem curitem = this.Step2_SelectionFieldListView.Items[nIndex];
                this.Step2_SelectionFieldListView.Items.RemoveAt(nIndex);
                this.Step2_SelectionFieldListView.Items.Insert(nIndex + 1, curitem);
                this.Step2_SelectionFieldListView.EndUpdate();

                this.Step2_SelectionFieldListView.SelectedItems.Clear();
                this.Step2_SelectionFieldListView.Items[nIndex + 1].Focused = true;
                this.Step2_SelectionFieldListView.Items[nIndex + 1].Selected = true;
            }

            this.Step2_SelectionFieldListView.Focus();
        }


        /// <summary>
        /// 從已選欄位去除訂閱
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Step2_DelBtn_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection SelectedItems = this.Step2_SelectionFieldListView.SelectedItems;
            if (SelectedItems.Count == 0) return;

            int nIndex = SelectedItems[0].Index;
            // After the row is removed, its IDS is dropped from the set so the field returns to
            // the available list.
            if (nIndex < this.Step2_SelectionFieldListView.Items.Count)
            {
                this.Step2_SelectionFieldListView.BeginUpdate();    // 取用新版本且方便批次作業
                ListViewItem curitem = this.Step2_SelectionFieldListView.Items[nIndex];
                this.Step2_SelectionFieldListView.Items.RemoveAt(nIndex);
                this.Step2_SelectionFieldListView.EndUpdate();


                ExcelHistFieldInfo excelFieldInfo = curitem.Tag as ExcelHistFieldInfo;
                if (excelFieldInfo != null)
                {
                    // Rows without a field description leave the set unchanged.
                    m_mapSelectFieldID.Remove(excelFieldInfo.IDS);
                }
            }

            // Selects the row above the deleted one, or the new first row when row 0 was deleted
            // and rows remain.
            if (nIndex > 0)
            {
                this.Step2_SelectionFieldListView.Items[nIndex - 1].Selected = true;
            }
            else if (this.Step2_SelectionFieldListView.Items.Count > 0)
            {
                this.Step2_SelectionFieldListView.Items[0].Selected = true;
            }

            // 撈掉已選欄位防止重複選中
            this.Step2_QueryFieldListView_Refresh();

            // Focus returns to the selected list so the new selection is visible.
            this.Step2_SelectionFieldListView.Focus();
        }

        /// <summary>
        /// Changing the frequency has no immediate effect; FormClosed reads the selection when the
        /// form closes.
        /// </summary>
        private void Step2_FrequencyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }



        // 資料長度
        private void ToggleDataLength_CheckedChanged(object sender, EventArgs e)
        {
            // Both data-length radio buttons share this handler. Count mode enables only the
            // spinner and date mode only the two pickers, and FinishBtn_Click relies on the
            // spinner's Enabled state.
            this.DataCountSpin.Enabled = this.DataCountRadioBtn.Checked;
            this.StartDateTimePicker.Enabled = !this.DataCountRadioBtn.Checked;
            this.EndDateTimePicker.Enabled = !this.DataCountRadioBtn.Checked;
        }

        private void ToggleCellSaveFormulaTypeRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            // The real-time server choice is enabled only with the single-field-formula option.
            this.Step2_SelectRealTimeServerTypeGroupBox.Enabled = this.Step2_CellSaveFormulaType2RadioBtn.Checked;
        }

        // 当字符串有文字时，启动搜寻按钮
        private void Step1_QueryStockNOTextBox_TextChanged(object sender, EventArgs e)
        {
            // The search button is enabled exactly when the box holds text, matching the empty
            // check in Step1_SearchSymbolBtn_Click.
            if(this.Step1_QueryStockNOTextBox.Text.Length == 0)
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
