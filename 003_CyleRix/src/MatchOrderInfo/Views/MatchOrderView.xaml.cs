/*
 * Shows the order and fill records of one strategy in a list view and lets the user cancel single
 * orders or every checked order. SetStrategy binds the view to a strategy: it loads the existing
 * records on a background task and applies them on the UI thread. Live record, state and property
 * events from the shared JalriLia instance are matched against that strategy's Guid and applied on
 * the dispatcher. Each incoming record either inserts a row or updates the row with the same order
 * number. The view model holds the rows, OrderReportFilter sorts and filters its DisplaySource,
 * and column widths are recomputed after loads and font changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common;
using BrideMex.Common.Events;
using BrideMex.Common.Trade;
using BrideMex.Common.Enums;
using BrideMex.Utilities.Logger;
using CyleRix.MatchOrderInfo.Components;
using CyleRix.MatchOrderInfo.Utility;
using CyleRix.MatchOrderInfo.ViewModel;
using CyleRix.Interface;
using System.Windows.Media;
using CyleRix.ViewConfig;
using CyleRix.Utility;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using CyleRix.Components.MessageBox;
using CyleRix.MatchOrderInfo.Enums;

namespace CyleRix.MatchOrderInfo.Views
{
    public partial class MatchOrderView : UserControl, IStrategyContent
    {
        /// <summary>
        /// Set by SetStrategy; every live handler compares against its Guid and ignores events
        /// while it is null.
        /// </summary>
        private StrategyInfo _strategyInfo;
        /// <summary>
        /// Serves as DataContext and owns the rows, the header check state and the cancel commands.
        /// </summary>
        private MatchOrderViewModel _bean;
        /// <summary>
        /// Built over the view model's DisplaySource, so it must be created after _bean.
        /// </summary>
        private OrderReportFilter _filter;

        public MatchOrderView()
        {
            InitializeComponent();
            _bean = new MatchOrderViewModel();
            // The second argument is MvvmLight's keepTargetAlive, which makes the command hold a
            // strong reference to these instance-method handlers.
            _bean.CancelCmd = new RelayCommand<MatchOrderRowData>(CancelAction, true);
            _bean.MultiCancelCmd = new RelayCommand(MultiCancelCmdAction, true);
            this.DataContext = _bean;
            _filter = new OrderReportFilter(_bean.DisplaySource);

            // The subscribed sources raise events on their own threads, which is why most handlers
            // marshal their work through the Dispatcher.
            RegistEvent();
        }

        private void RegistEvent()
        {
            ViewSettingManager.ViewSetting.XSFontInfoChange += OnXSFontInfoChange;
            JalriLia.JalriLia.Instance.StrategyStateChange += OnExecuteStrategyStateChange;
            JalriLia.JalriLia.Instance.MatchOrderRecordArrive += OnMatchOrderRecordArrive;
            JalriLia.JalriLia.Instance.StrategyPropertyChange += OnStrategyPropertyChange;
        }

        #region columns

        /// <summary>
        /// Columns can only be built once the templated ListView and its MatchOrderGridView exist.
        /// </summary>
        private void MainListView_Loaded(object sender, RoutedEventArgs e)
        {
            var listview = sender as ListView;
            if (listview == null)
                return;

            // Loaded fires again whenever the control re-enters the visual tree, so detaching here
            // keeps the columns from being generated a second time.
            listview.Loaded -= MainListView_Loaded;
            var view = listview.View as MatchOrderGridView;

            GenerateColumns(view);
            ReLoadFontSize();
        }

        private void GenerateColumns(MatchOrderGridView view)
        {
            OrderReportColumnFactory factory = new OrderReportColumnFactory(this.Resources);
            view.BuildColumn(factory);

            // Default order is newest order time first.
            _filter.SetDefaultSort(MatchOrderRecordFieldEnum.OrderTime, SortDirection.Descending, true);
        }

        #endregion

        #region font

        private void OnXSFontInfoChange(object sender, XSFontInfoChangeEventArgs args)
        {
            ReLoadFontSize();
        }

        /// <summary>
        /// The level comes from settings as a string; if it is not a defined FontSizeLevel name,
        /// the current font size stays as it is.
        /// </summary>
        private void ReLoadFontSize()
        {
            string levelStr = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontLevel);
            if (!Enum.IsDefined(typeof(FontSizeLevel), levelStr))
                return;

            FontSizeLevel level = (FontSizeLevel)Enum.Parse(typeof(FontSizeLevel), levelStr);
            this.FontSize = XSFontInfoManager.Manager.GetFontInfo(level).FontSize;

            // Forces a layout pass so that column ActualWidth reflects the new font before the
            // widths are recalculated.
            this.UpdateLayout();
            AutoColumnWidth(MainListView);
        }

        #endregion

        #region listener

        /// <summary>
        /// Only a StrategyCatched change for the bound strategy clears the rows; this runs on the
        /// raising thread without dispatching.
        /// </summary>
        private void OnStrategyPropertyChange(string id, StrategyChangeEnum e)
        {
            if (_strategyInfo == null)
                return;

            if (_strategyInfo.Guid != id || e != StrategyChangeEnum.StrategyCatched)
                return;

            _bean.Clear();
        }

        /// <summary>
        /// The Guid is compared inside the queued action, so it is checked against the strategy
        /// bound when the action runs, not when the event fired.
        /// </summary>
        private void OnExecuteStrategyStateChange(string id, StrategyState state)
        {
            if (_strategyInfo == null)
                return;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (id != _strategyInfo.Guid)
                    return;

                // Only Init clears the rows; every state, Init included, is then forwarded to the
                // view model.
                switch (state)
                {
                    case StrategyState.Init:
                        _bean.Clear();
                        break;
                    case StrategyState.Start:
                        break;
                    case StrategyState.Stopping:
                        break;
                    case StrategyState.Stopped:
                        break;
                    case StrategyState.OutOfSession:
                        break;
                }

                _bean?.SetExecutingState(state);
            }));
        }

        /// <summary>
        /// Records for other strategies, or arriving before SetStrategy, are dropped inside the
        /// queued action.
        /// </summary>
        private void OnMatchOrderRecordArrive(string strategyID, MatchOrderRecord state)
        {
            this.Dispatcher.InvokeAsync(new Action(()=>{
                try
                {
                    if (_strategyInfo == null || _strategyInfo.Guid != strategyID)
                        return;

                    Logger.LogUI.Info(strategyID + " => " + JsonConvert.SerializeObject(state));
                    // True when rows already existed before this record, so the widths are
                    // recomputed only when the first row arrives into an empty list.
                    bool dataIs0 = _bean.Records.Any() ? true: false;

                    switch (state.State)
                    {
                        // An unknown order number is inserted; a known one is refreshed only while
                        // nothing is matched, so a late New cannot overwrite fill data.
                        case TradeOrderState.New:
                            if (_bean.FindRecordByOrderNo(state.OrderNo) == null)
                            {
                                Append(state);
                            }
                            else if (state.Matched == 0)
                            { 
                                Renew(state);
                            }
                            break;
                        case TradeOrderState.Canceled:
                        case TradeOrderState.ManuallyCanceled:
                        case TradeOrderState.Replaced: 
                        case TradeOrderState.CancelRejected:
                        case TradeOrderState.NewRejected:
                        case TradeOrderState.ReplaceRejected:
                        case TradeOrderState.Matched:
                        case TradeOrderState.PartMatched:
                        case TradeOrderState.CancelPartMatched:
                        case TradeOrderState.REQMATCHED:
                        case TradeOrderState.REQPARTMATCHED:
                        case TradeOrderState.REQCANCELLED:
                        case TradeOrderState.ASSUMEDEAL:
                        case TradeOrderState.SESSIONEND_CANCELLED:
                        case TradeOrderState.NOTALLOW_CANCELLED:
                        case TradeOrderState.STOPSTRATEGY_CANCELLED:
                            // Renew inserts the record if its order number is unknown; states not
                            // listed here change nothing.
                            Renew(state);
                            break;
                    }

                    if (dataIs0 == false)
                        AutoColumnWidth(MainListView);
                }
                catch (Exception ex)
                {
                    // Any failure is logged with its message only and the remaining record
                    // processing is skipped.
                    Logger.LogUI.Info(ex.Message);
                }
            }));
        }

        #endregion

        #region auto adjust width

        /// <summary>
        /// Queued on the dispatcher so it runs after pending layout and binding updates.
        /// </summary>
        private void AutoColumnWidth(ListView listview)
        {
            if (listview == null)
                return;

            this.Dispatcher.InvokeAsync(new Action(() => {
                var view = listview.View as System.Windows.Controls.GridView;
                if (view != null)
                {
                    foreach (var c in view.Columns)
                    {
                        HeaderInfo info = FindHeaderInfo(c);
                        // Columns without HeaderInfo, and auto-width columns when rows exist, size
                        // to their content; every other column is sized from its header text and
                        // sample text.
                        if (info == null || (listview.Items.Count > 0 && info.IsAutoWidth))
                        {
                            //自動調整
                            WPFAutoWidth(c);
                        }
                        else
                        {
                            DefaultAutoWidth(c, info);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Returns the HeaderInfo stored as the header's Content, or null if any step along the way
        /// is missing.
        /// </summary>
        private HeaderInfo FindHeaderInfo(GridViewColumn column)
        {
            if (column == null)
                return null;

            var header = column.Header as GridViewColumnHeader;

            if (header == null)
                return null; ;

            HeaderInfo info = header.Content as HeaderInfo;
            if (info == null)
                return null;

            return info;
        }

        /// <summary>
        /// 依據文字計算欄位寬度
        /// </summary>
        /// <param name="column"></param>
        /// <param name="info"></param>
        private void DefaultAutoWidth(GridViewColumn column, HeaderInfo info)
        {
            if (column == null || info == null)
                return;

            // Example: sample text measuring 60 and a display name measuring 40 become 84 and 64,
            // so the column width is 84.
            double defaultWidth = 24;//預設左右pedding 3*8
            double sampleTextWidth = 0;
            double displayNameWidth = 0;

            // An empty SampleText leaves its width at the padding alone, so the display name
            // decides the width.
            if (info.SampleText != string.Empty)
                sampleTextWidth = CalculateTextWidth(info.SampleText, this.FontFamily.GetTypefaces().First(), this.FontSize);

            displayNameWidth = CalculateTextWidth(info.DisplayName, this.FontFamily.GetTypefaces().First(), this.FontSize);

            sampleTextWidth += defaultWidth;
            displayNameWidth += defaultWidth;
            column.Width = sampleTextWidth < displayNameWidth ? displayNameWidth : sampleTextWidth;
        }

        /// <summary>
        ///  wpf critcal width calculate
        /// </summary>
        /// <param name="column"></param>
        private void WPFAutoWidth(GridViewColumn column)
        {
            // Assigning the current width and then NaN changes the property twice, which makes WPF
            // re-measure the column to its content even when it was already NaN.
            column.Width = column.ActualWidth;
            column.Width = double.NaN;
        }

        private double AutoWidth(int wordCount)
        {
            if (wordCount <= 0)
                wordCount = 1;
            string text = this.StrDup(wordCount, "w");
            return CalculateTextWidth(text, this.FontFamily.GetTypefaces().First(), this.FontSize);
        }

        public string StrDup(int count, string value)
        {
            return (new StringBuilder()).Insert(0, value, count).ToString();
        }

        private double CalculateTextWidth(string text, Typeface typeface, double emSize)
        {
            return new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                typeface,
                emSize,
                Brushes.Black).Width;
        }

        #endregion

        /// <summary>
        /// Converts and inserts the record, then refreshes the header so its check state matches
        /// the rows.
        /// </summary>
        private void Append(MatchOrderRecord record)
        {
            if (record == null)
                return;

            MatchOrderRowData data = DataConvert(record);
            _bean.InsertRecord(data);
            _bean.RefreshHeaderUIElement();
        }

        /// <summary>
        /// Falls back to Append when no row has this order number.
        /// </summary>
        private void Renew(MatchOrderRecord record)
        {
            var renew = _bean.FindRecordByOrderNo(record.OrderNo);
            if (renew == null)
            {
                Append(record);
                return;
            }

            // A row that can no longer be cancelled loses its check mark, so multi-cancel will not
            // include it.
            if (!record.Cancelable)
                renew.IsChecked = false;

            // Only the fields that change over an order's life are copied; symbol, side, order
            // time and the other fields keep their inserted values.
            renew.State = record.State;
            renew.MatchTime = record.MatchTime;
            renew.Matched = record.Matched;
            renew.UnMatched = record.UnMatched;
            renew.Cancelable = record.Cancelable;
            renew.MatchPrice = record.MatchPrice;
            renew.OrderNo = record.OrderNo;
            renew.OrderPrice = record.OrderPrice;
            
            _bean.RefreshHeaderUIElement();
        }

        /// <summary>
        /// Builds an unchecked row from every record field; a null record gives null.
        /// </summary>
        private MatchOrderRowData DataConvert(MatchOrderRecord record)
        {
            if (record == null)
                return null;

            MatchOrderRowData row = new MatchOrderRowData();
            row.IsChecked = false;
            row.OrderTime = record.OrderTime;
            row.MatchTime = record.MatchTime;
            row.Symbol = record.Symbol;
            row.StockName = record.StockName;
            row.DealType = record.DealType;
            row.OrderType = record.OrderType;
            row.PriceType = record.PriceType;
            row.BuySell = record.BuySell;
            row.Condition = record.Condition;
            row.Offset = record.Offset;
            row.OriginalOrder = record.OriginalOrder;
            row.Matched = record.Matched;
            row.UnMatched = record.UnMatched;
            row.State = record.State;
            row.OrderPrice = record.OrderPrice;
            row.MatchPrice = record.MatchPrice;
            row.OrderNo = record.OrderNo;
            row.OrderKey = record.OrderKey;
            row.Cancelable = record.Cancelable;

            // Example: a match price of 12.3456 is shown as 12.35 for stocks and 12.346 for
            // domestic futures or options; other deal types keep the value unrounded.
            if (record.DealType == TradeDealType.Stock)
            {
                row.MatchPrice = Math.Round(row.MatchPrice, 2);
            }
            else if (record.DealType == TradeDealType.FuturesDomestic 
                  || record.DealType == TradeDealType.OptionsDomestic)
            {
                row.MatchPrice = Math.Round(row.MatchPrice, 3);
            }

            return row;
        }

        #region interface

        /// <summary>
        /// Returns false and leaves the current binding unchanged for null; otherwise it binds the
        /// view, starts the record load and returns true.
        /// </summary>
        public bool SetStrategy(StrategyInfo info)
        {
            if (info == null)
            {
                Logger.LogUI.Error("MatchOrderView", "null strategy");
                return false;
            }

            _strategyInfo = info;

            InitLoad_Task();

            // The state is read synchronously, but it is applied through the dispatcher along with
            // the other UI updates.
            var state = JalriLia.JalriLia.Instance.GetStrategyState(info.Guid);
            this.Dispatcher.InvokeAsync(new Action(() =>
            {
                _bean?.SetExecutingState(state);
            }));
            return true;
        }

        private void InitLoad_Task()
        {
            // Captured locally so the queued UI step can tell whether SetStrategy has bound
            // another strategy in the meantime.
            StrategyInfo info = _strategyInfo;
            Task.Run(() => 
            {
                List<MatchOrderRecord> records = JalriLia.JalriLia.Instance.GetStrategyMatchOrderRecord(info.Guid);
                // Only the load for the strategy still shown applies its rows.
                this.Dispatcher.InvokeAsync(new Action(() =>
                {
                    if (_strategyInfo != info)
                        return;
                    StrategyCatchDataLoad(records);
                }));
            });
        }

        /// <summary>
        /// A null list leaves the current rows untouched; an empty list clears them.
        /// </summary>
        private void StrategyCatchDataLoad(List<MatchOrderRecord> records)
        {
            if (records == null)
                return;

            this.Dispatcher.BeginInvoke(new Action(() => {
                _bean.Clear();
                if (records.Any())
                {
                    List<MatchOrderRowData> view = new List<MatchOrderRowData>();
                    foreach (MatchOrderRecord record in records)
                        view.Add(DataConvert(record));

                    // The whole batch is appended between StopFilter and CollectionFilter, and the
                    // filter is applied again once afterwards.
                    _filter.StopFilter();
                    _bean.AppendRange(view);
                    _filter.CollectionFilter();
                }

                AutoColumnWidth(MainListView);
            }));
        }

        /// <summary>
        /// Returns null, so the view keeps no temporary data.
        /// </summary>
        public object GetTemporaryData()
        {
            return null;
        }

        #endregion

        #region cell cancel button click

        /// <summary>
        /// Asks for confirmation naming the stock and the side, then sends this single order number
        /// under the bound strategy's Guid.
        /// </summary>
        public void CancelAction(MatchOrderRowData record)
        {
            if (record == null)
                return;

            string stockName = JalriLia.JalriLia.Instance.XQSymbolGroupUtil.FormatStockNameAT(record.Symbol);
            string msg = "確定刪除 " + stockName + BuySellTypeText(record.BuySell) + "委託";

            if (XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, "刪單確認", msg, BrideMexMainWindow.Instance, XSMessageBoxButtonType.ConfirmCancel).ButtonState == XSMessageBoxButtonType.Confirm)
                JalriLia.JalriLia.Instance.CancelTradeOrder(_strategyInfo.Guid, new List<string>() { record.OrderNo });
        }

        public void MultiCancelCmdAction()
        {
            // Only checked rows are considered; with none checked, no dialog is shown.
            var records = _bean.Records.Where(w => w.IsChecked).ToList();

            if (!records.Any())
                return;

            // Example: two checked bids and one checked ask give a message with both counts; if
            // the checked rows hold neither side, the method returns without a dialog.
            int bidCount = records.Where(w => w.BuySell == TradeBuySellType.Bid).Count();
            int askCount = records.Where(w => w.BuySell == TradeBuySellType.Ask).Count();
            string msg = string.Empty;
            if (bidCount != 0 && askCount != 0)
                msg = string.Format("確定刪除{0}筆{1}、{2}筆{3}委託", bidCount, BuySellTypeText(TradeBuySellType.Bid), askCount, BuySellTypeText(TradeBuySellType.Ask));
            else if (bidCount != 0)
                msg = string.Format("確定刪除{0}筆{1}委託", bidCount, BuySellTypeText(TradeBuySellType.Bid));
            else if (askCount != 0)
                msg = string.Format("確定刪除{0}筆{1}委託", askCount, BuySellTypeText(TradeBuySellType.Ask));
            else
                return;

            if (XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, "刪單確認", msg, BrideMexMainWindow.Instance, XSMessageBoxButtonType.ConfirmCancel).ButtonState == XSMessageBoxButtonType.Confirm)
            {
                // Every checked row's order number is sent, not only the ones counted in the
                // message.
                List<string> orderNos = records.Select(s => s.OrderNo).ToList();
                JalriLia.JalriLia.Instance.CancelTradeOrder(_strategyInfo.Guid, orderNos);
            }

        }

        /// <summary>
        /// Returns the localized side label, or an empty string for any other value.
        /// </summary>
        private string BuySellTypeText(TradeBuySellType bs)
        {
            switch (bs)
            {
                case TradeBuySellType.Bid:
                    return Properties.Resources.ResourceManager.GetString("Bid");
                case TradeBuySellType.Ask:
                    return Properties.Resources.ResourceManager.GetString("Ask");
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region checkbox

        private void OnHeaderCheckBoxClick(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;

            var cb = sender as CheckBox;
            // An indeterminate (null) header state counts as unchecked.
            _bean.IsCheckedChangeByRows(cb.IsChecked.HasValue && cb.IsChecked.Value ? true : false);
        }

        /// <summary>
        /// Keeps the header checkbox consistent after a single row is toggled.
        /// </summary>
        private void OnCellCheckBoxClick(object sender, RoutedEventArgs e)
        {
            if (sender == null)
                return;

            _bean.RefreshHeaderUIElement();
        }

        #endregion

        #region search

        /// <summary>
        /// Replaces the symbol condition with the new search text and clears the check marks after
        /// the filter changes.
        /// </summary>
        public void SearchTextChenge(object sender, SearchChangeEventArgs e)
        {
            if (_filter == null)
                return;

            _filter.AppendCondition(MatchOrderRecordFieldEnum.Symbol, e.SearchText);
            _bean.CheckBoxReset();
        }

        #endregion

        #region sort


        /// <summary>
        /// Passes the sort info chosen in the column header to the filter.
        /// </summary>
        private void MatchOrderGridView_SortChange(object sender, Utility.Events.SortChangeEventArgs e)
        {
            if (_filter == null)
                return;

            _filter.Sort(e.Info);
        }

        #endregion

        #region combobox filter

        /// <summary>
        /// Only None and Trading change the state condition; any other selection leaves the filter
        /// as it is but still clears the check marks.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = sender as ComboBox;
            if (box == null)
                return;

            var data = box.SelectedItem as StateElementData;

            if (data == null)
                return;

            if (data.StateType == StateFilterEnum.None)
                _filter.AppendCondition(MatchOrderRecordFieldEnum.State, StateFilterEnum.None);
            else if (data.StateType == StateFilterEnum.Trading)
                _filter.AppendCondition(MatchOrderRecordFieldEnum.State, StateFilterEnum.Trading);

            _bean.CheckBoxReset();
        }

        #endregion
    }
}
