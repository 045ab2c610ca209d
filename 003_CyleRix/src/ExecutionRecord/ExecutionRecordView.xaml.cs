/*
 * Shows the execution records of one selected strategy, either as a live list filled from an
 * ExecutionRecordReader or as a paged, virtualized view of one past execution picked in the
 * history combo box. SetStrategy stores the strategy, loads its execution history (cached per
 * Guid) and, with the realtime entry selected, calls OpenRead on the reader; the reader's
 * DataReady then rebuilds the live list and NewDataArrived adds filtered new records. In live
 * mode, scrolling to an end pages more records around the first or last shown item, and
 * _scrollAction decides whether new data is still added. The live list is capped by trimming
 * records from the end opposite the insert. Search text, type filter, sort toggle and history
 * selection each rebuild the current view, and Dispose detaches the event handlers and
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.ExecuteRecord;
using BrideMex.Utilities.DataVirtualization;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Logger;
using CyleRix.Components.MessageBox;
using CyleRix.Extensions;
using CyleRix.ExecutionRecord.Enums;
using CyleRix.Interface;
using CyleRix.Properties;
using CyleRix.Singleton;
using CyleRix.Utility;
using CyleRix.ViewConfig;
using JalriLia;
using JalriLia.ExecutionRecord;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace CyleRix.ExecutionRecord
{
    /// <summary>
    /// ExecutionRecordView.xaml 的互動邏輯
    /// </summary>
    public partial class ExecutionRecordView : IDisposable
    {
        /// <summary>
        /// Creates the collections before InitFilterBar, because it binds the combo box to
        /// _executionHistory. Index 0 of that list is the resource string for the last execution,
        /// which IsHistoryMode reads as live mode.
        /// </summary>
        public ExecutionRecordView()
        {
            InitializeComponent();
            // Rows are DataWrapper objects, so the detail column binds through Data to reach the
            // record's Message.
            uxDetailColumn.DisplayMemberBinding = new System.Windows.Data.Binding("Data.Message");

            _historyCache = new Dictionary<string, ExecutionHistoryResult>();
            _executionHistory = new ObservableCollection<object> {Properties.Resources.ExecutionRecordView_ComboBox_LastExecution};
            InitFilterBar();
            InitRecordReader();
            uxListView.Loaded += ListView_OnLoaded;
            LoadFontSize();
            ViewSettingManager.ViewSetting.XSFontInfoChange += ViewSetting_XSFontInfoChange;
            // Field initializers run before this body, so each limit keeps its default (10000,
            // 2500, 5000) unless GlobalObject supplies a value.
            _MAX_RECORDS_COUNT = GlobalObject.Instance.RecordViewMaxCnt.HasValue ? GlobalObject.Instance.RecordViewMaxCnt.Value : _MAX_RECORDS_COUNT;
            _FETCH_COUNT = GlobalObject.Instance.RecordViewFetchCnt.HasValue ? GlobalObject.Instance.RecordViewFetchCnt.Value : _FETCH_COUNT;
            _TRIM_COUNT = GlobalObject.Instance.RecordViewTrimCnt.HasValue ? GlobalObject.Instance.RecordViewTrimCnt.Value : _TRIM_COUNT;
        }

        #region fields and properties

        /// <summary>
        /// Defaults to Descending, so newest records sit at the top until the sort button toggles
        /// the order.
        /// </summary>
        public static readonly DependencyProperty ListDirectionProperty =
            DependencyProperty.Register("ListDirection", typeof(ListSortDirection),
                typeof(ExecutionRecordView), new PropertyMetadata(ListSortDirection.Descending));

        /// <summary>
        /// Starts the export dialog in the Personal folder and later keeps the folder of the last
        /// saved export.
        /// </summary>
        private string _userCsvFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Once the live list grows past this count, AppendRecords trims it.
        /// </summary>
        private readonly int _MAX_RECORDS_COUNT = 10000;

        /// <summary>
        /// Page size for every live fetch. A fetch returning fewer records than this marks the end
        /// of the available range.
        /// </summary>
        private readonly int _FETCH_COUNT = 2500;

        /// <summary>
        /// Number of records RemoveRecords drops in one trim.
        /// </summary>
        private readonly int _TRIM_COUNT = 5000;

        /// <summary>
        /// Live rows. The instance is created once and reused, and it is locked around Clear calls.
        /// </summary>
        private RangedObservableCollection<DataWrapper<ExecutionRecordItem>> _realtimeItems;

        private AsyncVirtualizingCollection<ExecutionRecordItem> _histItems;

        private ObservableCollection<object> _executionHistory;

        private ScrollViewer _scrollViewer;

        private ExecutionRecordReader _recordReader;

        private StrategyInfo _strategyInfo;

        private Dictionary<string, ExecutionHistoryResult> _historyCache;

        /// <summary>
        /// KeepUpdate means new records are added and the view is pinned to the newest end. Any
        /// other value makes RecordReader_OnNewDataArrived ignore incoming data until a fetch at
        /// the newest end sets KeepUpdate again.
        /// </summary>
        private ScrollAction _scrollAction = ScrollAction.KeepUpdate;

        /// <summary>
        /// Result count of the last paged fetch, used as the scroll offset when the extent grows
        /// under KeepUpdateAtEnd.
        /// </summary>
        private int _preFetchCount;

        /// <summary>
        /// Set when the strategy switches to Executing. The next InitRealtimeCollectionView clears
        /// it and returns after binding, skipping the reload.
        /// </summary>
        private bool _isExec;

        private bool _disposed = false;

        public ListSortDirection ListDirection
        {
            get => (ListSortDirection) GetValue(ListDirectionProperty);
            set => SetValue(ListDirectionProperty, value);
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand.
        /// </summary>
        public ICommand ExportCsvCommand => new RelayCommand(ExportCsvAction);

        public ICommand SortingCommand => new RelayCommand(TimeSortingAction);

        /// <summary>
        /// Any selection past index 0 is a past execution time. An empty or missing selector counts
        /// as live mode.
        /// </summary>
        private bool IsHistoryMode
        {
            get
            {
                if (uxHistorySelector == null || uxHistorySelector.Items.Count == 0)
                    return false;
                return uxHistorySelector.SelectedIndex > 0;
            }
        }

        #endregion

        #region methods

        #region InitializeCollectionView
        /// <summary>
        /// Rebuilds the live list. It reads the last execution time, then on a worker thread
        /// fetches up to _FETCH_COUNT records up to now, newest first, with the current filter. The
        /// results are added back on the dispatcher in the current sort order.
        /// </summary>
        private async void InitRealtimeCollectionView()
        {
            // Stays disabled if the method returns early at either guard below.
            uxSortingButton.IsEnabled = false;

            if (_strategyInfo == null || _strategyInfo.Guid == null)
                return;

            _scrollAction = ScrollAction.KeepUpdate;
            // The collection is created lazily and reused, so other handlers keep working on the
            // same bound instance.
            if (_realtimeItems == null)
            {
                _realtimeItems = new RangedObservableCollection<DataWrapper<ExecutionRecordItem>>(new List<DataWrapper<ExecutionRecordItem>>());
            }
            DataContext = _realtimeItems;
           
            // Consumes the flag set on an Executing state change. After the binding it returns
            // without clearing or fetching.
            if (_isExec)
            {
                _isExec = false;
                return;
            }

            // Now is only a fallback. GetLastExecTime overwrites it on the worker thread, and the
            // await makes the value ready before the fetch.
            var execTime = DateTime.Now;
            await Task.Run(() => _recordReader.GetLastExecTime(out execTime));

            // A LastInstanceID of -1 stops here and leaves the list as it is. A null strategy
            // makes the comparison false, so loading goes on.
            if (JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyInfo.Guid)?.LastInstanceID == -1)
                return;

            // Locked because other handlers clear the same collection under its own lock.
            lock (_realtimeItems)
                _realtimeItems.Clear();

            // ListDirection is a dependency property, so it is read here on the dispatcher thread
            // before the worker task starts.
            var isAsc = ListDirection == ListSortDirection.Ascending;

            var triggerTime = DateTime.Now;
            var filter = GetUIFilterCondition();

            await Task.Run(() =>
            {
                // Always fetched newest first, between the last execution time and now, so the cap
                // keeps the latest _FETCH_COUNT records.
                var records =_recordReader.FetchRangeByTriggerTime(execTime, triggerTime,
                    _FETCH_COUNT, ExecutionRecordOrdering.TriggerTimeDesc, filter, out var resultCount);
                var list = records?.ToList();
                    
                if (list == null)
                {
                    Logger.LogUI.Info("InitRealtimeCollectionView : FetchRangeByTriggerTime list null");
                    return;
                }

                // The collection is bound to the view, so it is changed only on the dispatcher
                // thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _scrollAction = ScrollAction.KeepUpdate;
                    // The list is reversed to oldest first. For records c,b,a (newest first), Bot
                    // adds a,b,c at the end. Top lets AppendRecords reverse again and insert c,b,a
                    // at index 0, so newest comes first.
                    if (isAsc)
                        AppendRecords(Enumerable.Reverse(list).ToList(), AppendRemoveDirection.Bot);
                    else
                        AppendRecords(Enumerable.Reverse(list).ToList(), AppendRemoveDirection.Top);
                }));
            });
            uxSortingButton.IsEnabled = _realtimeItems.Count > 0;
        }

        /// <summary>
        /// Builds a fresh paged collection for the selected execution time, so sort and filter
        /// changes take effect. The order is handled by the provider and not by reversing lists.
        /// </summary>
        private void InitHistoryCollectionView()
        {
            var guid = _strategyInfo.Guid;
            // Only called when the selection is past index 0, where the items are execution times.
            var execDt = Convert.ToDateTime(uxHistorySelector.SelectedItem);
            var order = ListDirection == ListSortDirection.Ascending
                ? ExecutionRecordOrdering.TriggerTimeAsc
                : ExecutionRecordOrdering.TriggerTimeDesc;
            var filter = GetUIFilterCondition();
            // The provider supplies pages for the Guid, execution time, order and filter, with 500
            // and 30000 passed to the collection.
            _histItems = new AsyncVirtualizingCollection<ExecutionRecordItem>(
                new PagedDataProvider(guid, execDt, order, filter), 500, 30000);
            // Lets VirtualCollection_PropertyChanged scroll to the top after the first load
            // finishes.
            _histItems.PropertyChanged += VirtualCollection_PropertyChanged;
            DataContext = _histItems;
            uxSortingButton.IsEnabled = true;
        }
        #endregion

        /// <summary>
        /// Wires the filter controls. Search text changes are throttled to 100 ms, so a burst of
        /// typing triggers one rebuild, and they are observed on the dispatcher because the handler
        /// touches controls.
        /// </summary>
        private void InitFilterBar()
        {
            uxSearchTextBox.Text = string.Empty;
            uxHistorySelector.SelectionChanged += HistorySelector_OnSelectionChanged;
            uxHistorySelector.ItemsSource = _executionHistory;
            uxTypeSelectionBox.SelectionChanged += TypeSelector_SelectionChanged;
            _searchTextChangedObservable = Observable.FromEventPattern(uxSearchTextBox, "TextChanged")
                .Throttle(TimeSpan.FromMilliseconds(100)).DistinctUntilChanged().ObserveOnDispatcher()
                .Subscribe(o => SearchTextBox_OnTextChanged(o.Sender, o.EventArgs as TextChangedEventArgs));
        }

        /// <summary>
        /// The reader events and the global StrategyStateChange event are detached in Dispose.
        /// </summary>
        private void InitRecordReader()
        {
            _recordReader = new ExecutionRecordReader();
            _recordReader.DataReady += RecordReader_OnDataReady;
            _recordReader.NewDataArrived += RecordReader_OnNewDataArrived;
            JalriLia.JalriLia.Instance.StrategyStateChange += JalriLia_OnStrategyStateChange;
        }

        /// <summary>
        /// Removes records in place. A record stays only when actions contains its Type and, if a
        /// keyword is set, its Symbol or StockName contains the keyword, ignoring case. For
        /// example, keyword "23" keeps Symbol "2330" when its type is selected. With no keyword and
        /// no actions, the list is untouched.
        /// </summary>
        private void filterRecords(ref List<ExecutionRecordItem> records, SearchCondition filter)
        {
            var keyword = filter.SymbolKeyword;
            var actions = filter.Actions;

            if (string.IsNullOrEmpty(keyword) && actions.Count == 0)
                return;

            records.RemoveAll(record => (!string.IsNullOrEmpty(keyword)
                                         && record.Symbol.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) == -1
                                         && record.StockName.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) == -1)
                                        || !actions.Contains(record.Type));
        }

        /// <summary>
        /// Uses InvokeAsync so callers on any thread can toggle the busy icon. The history selector
        /// is disabled while a load is running.
        /// </summary>
        private void BusyWaiting(bool isBusy)
        {
            Dispatcher.InvokeAsync(() =>
            {
                if (isBusy)
                {
                    uxHistorySelector.IsEnabled = false;
                    uxBusyIcon.Visibility = Visibility.Visible;
                }
                else
                {
                    uxHistorySelector.IsEnabled = true;
                    uxBusyIcon.Visibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Fills the history combo box for the current strategy from the per-Guid cache or from the
        /// reader. forceReload skips the cache, so a newly started execution shows up.
        /// </summary>
        private async void ReloadHistoryComboBox(bool forceReload)
        {
            BusyWaiting(true);
            // 是否有歷史紀錄快取?
            var cached = false;
            if (!forceReload)
            {
                lock (_historyCache)
                {
                    cached = _historyCache.ContainsKey(_strategyInfo.Guid);
                }
            }

            // SetHistoryComboBox only queues work on the dispatcher, so the lock covers only the
            // cache read and the queuing.
            if (cached)
            {
                lock (_historyCache)
                {
                    SetHistoryComboBox(_historyCache[_strategyInfo.Guid]);
                }
            }
            else
            {
                var history = await _recordReader.GetExecutionHistory(_strategyInfo.Guid);
                // A failed load is only logged. The result is still cached and applied below if
                // its StrategyID matches.
                if (!history.OK)
                {
                    Logger.LogUI.Info("ExecutionRecordView", "load history exec list error: " + history.Message);
                }

                // Drops the result when the user switched strategies while the reader was loading.
                if (history.StrategyID == _strategyInfo.Guid)
                {
                    lock (_historyCache)
                    {
                        _historyCache[_strategyInfo.Guid] = history;
                    }

                    SetHistoryComboBox(history);
                }
            }

            BusyWaiting(false);
        }

        /// <summary>
        /// Replaces the history entries on the dispatcher and then selects the live entry at index
        /// 0.
        /// </summary>
        private void SetHistoryComboBox(ExecutionHistoryResult history)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // 目前選取的交易紀錄是否已經換成別的 guid 了?
                if (_strategyInfo.Guid != history.StrategyID) return;

                // Detached so each RemoveAt or Add below does not fire a rebuild.
                uxHistorySelector.SelectionChanged -= HistorySelector_OnSelectionChanged;
                // Stops above index 0 to keep the live entry.
                for (var i = _executionHistory.Count - 1; i > 0; i--)
                {
                    _executionHistory.RemoveAt(i);
                }

                // Adds the entries in the reverse of the order the reader returned them.
                foreach (var execTime in Enumerable.Reverse(history.ExecutionHistory))
                {
                    _executionHistory.Add(execTime);
                }
                uxHistorySelector.SelectionChanged += HistorySelector_OnSelectionChanged;

                // Setting SelectedIndex to 0 when it is already 0 raises no SelectionChanged, so
                // the live list is cleared and reopened here. Otherwise the assignment below
                // raises the handler, which does the same.
                if (uxHistorySelector.SelectedIndex == 0)
                {
                    if (_realtimeItems != null)
                    {
                        lock (_realtimeItems)
                            _realtimeItems?.Clear();
                    }
                    _recordReader.OpenRead(_strategyInfo.Guid);
                }
                uxHistorySelector.SelectedIndex = 0;
            }));
        }
        #region AppendRemoveRecords
        /// <summary>
        ///     Bot = end of the content (bottom)
        ///     Top = beginning of the content (top)
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="direction"></param>
        private void AppendRecords(List<ExecutionRecordItem> datas, AppendRemoveDirection direction)
        {
            // Empty or null input changes nothing.
            if (datas == null || datas.Count <= 0)
                return;

            // Drops incoming records already shown, so overlapping fetches do not duplicate rows.
            RemoveDuplicateData(ref datas);
            if (direction == AppendRemoveDirection.Bot)
            {
                _realtimeItems.AddRange(datas.Select(o => new DataWrapper<ExecutionRecordItem>(o)).ToList());
                // Trims the opposite end. With a max of 10000 and a trim of 5000, reaching 10300
                // removes the first 5000 rows and leaves 5300.
                if (_realtimeItems.Count > _MAX_RECORDS_COUNT)
                    RemoveRecords(AppendRemoveDirection.Top);
            }
            else if (direction == AppendRemoveDirection.Top)
            {
                // The wrapped list is reversed before insertion, so an oldest-first batch ends up
                // newest-first at the top.
                _realtimeItems.InsertRange(0, datas.Select(o => new DataWrapper<ExecutionRecordItem>(o)).Reverse().ToList());
                if (_realtimeItems.Count > _MAX_RECORDS_COUNT)
                    RemoveRecords(AppendRemoveDirection.Bot);
            }
        }

        #region Suppress duplicate records

        /// <summary>
        /// IsCustom == true : 起始列
        /// [ES]2023_01_12_11:07:13-[ID]0-[Start : Manual start (Investor)]
        /// 
        /// IsCustom == false : 一般列
        /// [ES]2023_01_12_11:07:13-[ID]14-[MarketOrder : BuyAll 3041]
        /// </summary>
        private bool IsCustomRecord(ExecutionRecordItem item)
        {
            // Custom rows are excluded from duplicate matching in RemoveDuplicateData.
            return item.IsCustom;
        }

        /// <summary>
        /// Compares by EventSerialID, and only between non-custom records. Custom records are never
        /// removed, because their IDs can repeat, like the ID 0 start rows in the example above.
        /// </summary>
        private void RemoveDuplicateData(ref List<ExecutionRecordItem> datas)
        {
            if (datas == null || datas.Count == 0 || _realtimeItems == null || _realtimeItems.Count == 0)
                return;

            // Builds the set from the whole live list on each call.
            var existingESIDs = new HashSet<int>(_realtimeItems.Where(item => !IsCustomRecord(item.Data))
                                                                .Select(item => item.Data.EventSerialID));
            datas.RemoveAll(data => !IsCustomRecord(data) && existingESIDs.Contains(data.EventSerialID));
        }
        #endregion

        /// <summary>
        ///     Avoid memory leaking
        /// </summary>
        /// <param name="direction"></param>
        private void RemoveRecords(AppendRemoveDirection direction)
        {
            // Removes exactly _TRIM_COUNT rows, and only when at least that many exist. Bot drops
            // the last rows, Top drops the first.
            if (direction == AppendRemoveDirection.Bot)
            {
                if (_realtimeItems.Count >= _TRIM_COUNT)
                    _realtimeItems.RemoveRange(_realtimeItems.Count - _TRIM_COUNT, _TRIM_COUNT);
            }
            else if (direction == AppendRemoveDirection.Top)
            {
                if (_realtimeItems.Count >= _TRIM_COUNT)
                    _realtimeItems.RemoveRange(0, _TRIM_COUNT);
            }
        }
        #endregion

        /// <summary>
        /// Asks for a target file with a Windows Forms save dialog, then streams records through
        /// RecordExportHelper. IO errors show their own message, and any other error shows a
        /// generic failure message.
        /// </summary>
        private async void ExportCsvAction()
        {
            var sfd = new SaveFileDialog()
            {
                InitialDirectory = _userCsvFilePath,
                Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*",
                FileName = FormatExportFilename(),
                DefaultExt = "csv"
            };

            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            // Remembers the folder for the next export.
            _userCsvFilePath = Path.GetDirectoryName(sfd.FileName);
            try
            {
                using (var fs = sfd.OpenFile() as FileStream)
                {
                    // In live mode with no rows, it returns after the chosen file has been opened,
                    // so nothing is exported.
                    if (!IsHistoryMode && _realtimeItems.Count <= 0)
                        return;

                    RecordExportHelper record;
                    // Only history entries are DateTime. The string at index 0 makes this an
                    // export by Guid alone.
                    if (uxHistorySelector.SelectedItem is DateTime)
                        record = new RecordExportHelper(_strategyInfo.Guid, Convert.ToDateTime(uxHistorySelector.SelectedItem));
                    else
                        record = new RecordExportHelper(_strategyInfo.Guid);

                    await record.ExportAsync(fs);
                }
            }
            catch (IOException ioEx)
            {
                Logger.LogManager.Error(ioEx);
                XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, Properties.Resources.ExportCSV, ioEx.Message, this);
            }
            catch (Exception ex)
            {
                Logger.LogManager.Error(ex);
                XSMessageBox.ShowDialog(XSMessageBoxIconType.Alert, Properties.Resources.ExportCSV, Properties.Resources.ExportCSV_FailMessgae, this);
            }
        }

        private string FormatExportFilename()
        {
            // Removes every character that is invalid in file names by splitting on them and
            // joining the pieces, so "A/B:C" becomes "ABC". A name left empty falls back to
            // "AutoTrade".
            var name = string.Concat(_strategyInfo.Name.Split(Path.GetInvalidFileNameChars()));
            if (string.IsNullOrEmpty(name))
                name = "AutoTrade";

            if (IsHistoryMode)
            {
                // Adds the selected execution time as yyyyMMdd-HHmmss after a hyphen.
                return string.Format("{0}-{1:yyyyMMdd-HHmmss}", name,
                    Convert.ToDateTime(uxHistorySelector.SelectedValue));
            }

            return name;
        }

        /// <summary>
        /// Toggles ListDirection and rebuilds the current view in the new order. History mode first
        /// scrolls to the top, because its collection is replaced.
        /// </summary>
        private void TimeSortingAction()
        {
            ListDirection = ListDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;

            if (IsHistoryMode)
            {
                _scrollViewer?.ScrollToTop();
                InitHistoryCollectionView();
            }
            else
            {
                InitRealtimeCollectionView();
            }

            // Ascending shows the Down icon and Descending shows the Up icon.
            SortDirection direction = ListDirection == ListSortDirection.Ascending
                ? SortDirection.Down
                : ListDirection == ListSortDirection.Descending
                    ? SortDirection.Up
                    : SortDirection.None;

            uxSortingButton.SortDirection = direction;
        }

        /// <summary>
        /// Returns false only for null. Passing the same instance again returns true without any
        /// reload.
        /// </summary>
        public bool SetStrategy(StrategyInfo info)
        {
            if (info == null)
            {
                Logger.LogUI.Error("ExecutionRecordView", "null strategy");
                return false;
            }

            if (ReferenceEquals(_strategyInfo, info))
                return true;
            _strategyInfo = info;
            // Runs asynchronously, so this method returns before the history list is filled.
            ReloadHistoryComboBox(false);
            ChangeListViewItemStyle(JalriLia.JalriLia.Instance.GetStrategyState(_strategyInfo.Guid));
            uxSortingButton.IsEnabled = _realtimeItems?.Count > 0;
            return true;
        }
        #region ListViewStyle

        /// <summary>
        /// Measures the text with the list's first typeface and current font size, so column widths
        /// follow the font setting.
        /// </summary>
        private double CalculateTextWidth(string text)
        {
            var formattedText = new FormattedText(
            text,
            System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            uxListView.FontFamily.GetTypefaces().First(),
            uxListView.FontSize,
            Brushes.Black);

            return formattedText.Width;

        }

        /// <summary>
        /// Subtracts every column width except the last from the control's width, minus 10 for
        /// padding, with a floor of 100. For example, a width of 800 with columns of 120, 130 and
        /// 130 gives 800 - 380 - 10 = 410.
        /// </summary>
        private double CalculateLastColumnWidth()
        {
            var uxDetailColumnWidth = this.ActualWidth;
            for (int i=0; i < uxGridView.Columns.Count -1 ; i++ )
                uxDetailColumnWidth = uxDetailColumnWidth - uxGridView.Columns[i].Width;
            //float Padding
            uxDetailColumnWidth -= 10;
            return uxDetailColumnWidth < 100 ? 100 : uxDetailColumnWidth;
        }
        /// <summary>
        /// Sizes the fixed columns from runs of the wide letter W, eight for time and nine for
        /// symbol and action, then gives the rest to the detail column.
        /// </summary>
        private void InitializeColumnWidth()
        {
            if (uxGridView.Columns.Any())
            {
                uxTriggerTimeColumn.Width = CalculateTextWidth("WWWWWWWW");
                uxSymbolColumn.Width = CalculateTextWidth("WWWWWWWWW");
                uxActionColumn.Width = CalculateTextWidth("WWWWWWWWW");
                uxDetailColumn.Width = CalculateLastColumnWidth();
            }
        }

        #endregion

        /// <summary>
        /// Enum.IsDefined needs the stored text to match a FontSizeLevel name exactly. Any other
        /// value leaves the font and widths unchanged.
        /// </summary>
        private void LoadFontSize()
        {
            var fontSetting = ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontSetting);
            if (!Enum.IsDefined(typeof(FontSizeLevel), fontSetting))
                return;

            var level = (FontSizeLevel) Enum.Parse(typeof(FontSizeLevel), fontSetting);
            FontSize = XSFontInfoManager.Manager.GetFontInfo(level).FontSize;
            // Widths depend on FontSize, so they are recalculated after each change.
            InitializeColumnWidth();
        }

        private void ViewSetting_XSFontInfoChange(object sender, XSFontInfoChangeEventArgs args)
        {
            LoadFontSize();
        }

        /// <summary>
        /// Ignores events for other strategies. On Executing it enables sorting on the dispatcher,
        /// forces a history reload so the new execution appears, and sets _isExec.
        /// </summary>
        private void JalriLia_OnStrategyStateChange(string id, StrategyState state)
        {
            if (_strategyInfo == null || id == null || id != _strategyInfo.Guid) return;

            if (state == StrategyState.Executing)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    uxSortingButton.IsEnabled = true;
                }));
                ReloadHistoryComboBox(true);
                _isExec = true;
            }
            ChangeListViewItemStyle(state);
        }

        /// <summary>
        /// Executing and Monitoring get the CTA item style, and the other listed states get the
        /// normal style. Any state not listed leaves the style as it is.
        /// </summary>
        private void ChangeListViewItemStyle(StrategyState state)
        {
            switch (state)
            {
                case StrategyState.Executing:
                case StrategyState.Monitoring:
                    Dispatcher.InvokeAsync(() => uxListView.ItemContainerStyle = Resources["RecordItemContainerStyleCTA"] as Style);
                    break;
                case StrategyState.Finished:
                case StrategyState.Initializing:
                case StrategyState.Ready:
                case StrategyState.Waitting:
                    Dispatcher.InvokeAsync(() => uxListView.ItemContainerStyle = Resources["RecordItemContainerStyle"] as Style);
                    break;
            }
        }

        /// <summary>
        /// Adds newly arrived records to the live list, but only for the current strategy, in live
        /// mode and while _scrollAction is KeepUpdate.
        /// </summary>
        private void RecordReader_OnNewDataArrived(object sender, ExecutionRecordEventArgs e)
        {
            var isHistory = false;
            // Invoke blocks until the dispatcher has read the selector, because the event can
            // arrive on another thread.
            Dispatcher.Invoke(() => { isHistory = IsHistoryMode; });
            if (e.StrategyID != _strategyInfo.Guid || isHistory)
                return;

            // 向下滾或向上滾的時候永遠都只處理新的 Execution Record
            if (_scrollAction != ScrollAction.KeepUpdate) return;

            if (e.Records is null)
                return;

            SearchCondition filterCondition = null;
            // The filter is read from controls, so it is taken on the dispatcher. Filtering then
            // runs on a worker task.
            Dispatcher.Invoke(() => { filterCondition = GetUIFilterCondition(); });

            Task.Run(() =>
            {
                var records = e.Records;
                filterRecords(ref records, filterCondition);
                if (records is null || records.Count ==0)
                    return;

                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // Ascending puts new records at the bottom. Descending puts them at the top,
                    // where AppendRecords reverses the batch so the newest comes first.
                    if (ListDirection == ListSortDirection.Ascending)
                        AppendRecords(records, AppendRemoveDirection.Bot);
                    else
                        AppendRecords(records, AppendRemoveDirection.Top);

                    // The first records to arrive enable sorting.
                    if (!uxSortingButton.IsEnabled)
                        uxSortingButton.IsEnabled = true;
                }));
            });
        }

        /// <summary>
        /// Rebuilds the live list when the reader reports data for the current strategy. Both
        /// checks run on the dispatcher, because IsHistoryMode reads controls.
        /// </summary>
        private void RecordReader_OnDataReady(object sender, ExecutionRecordEventArgs e)
        {

            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // new a collection or update an existing collection
                if (e.StrategyID != _strategyInfo.Guid || IsHistoryMode)
                    return;
                InitRealtimeCollectionView();
            }));
        }

        /// <summary>
        /// Runs once, because the ListView's ScrollViewer exists only after load. Size changes are
        /// then throttled to 200 ms and handled on the dispatcher.
        /// </summary>
        private void ListView_OnLoaded(object sender, RoutedEventArgs e)
        {
            uxListView.Loaded -= ListView_OnLoaded;
            SetScrollViewer();
            _viewSizeChangeObservable = Observable.FromEventPattern(this, "SizeChanged")
                .Throttle(TimeSpan.FromMilliseconds(200)).DistinctUntilChanged().ObserveOnDispatcher()
                .Subscribe(o => RecordView_SizeChanged(o.Sender, o.EventArgs as SizeChangedEventArgs));
        }

        /// <summary>
        /// Removes the handler before adding it, so repeated calls never attach it twice. Returns
        /// null when the list has no ScrollViewer yet.
        /// </summary>
        private ScrollViewer SetScrollViewer()
        {
            var scv = uxListView.GetVisualChildCollection<ScrollViewer>();
            if (scv.Any())
            {
                _scrollViewer = scv.First();
                _scrollViewer.ScrollChanged -= ScrollViewerScrollChanged;
                _scrollViewer.ScrollChanged += ScrollViewerScrollChanged;
                return _scrollViewer;
            }

            return null;
        }

        /// <summary>
        /// Refits the detail column and retries the ScrollViewer lookup. Below a width of 1070 the
        /// export button is minimized.
        /// </summary>
        private void RecordView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            uxDetailColumn.Width = CalculateLastColumnWidth();
            if(_scrollViewer == null)
                SetScrollViewer();

            uxExportButton.IsMinimized = this.ActualWidth < 1070;
        }

        /// <summary>
        /// Pages the live list when the user scrolls to an end. In Ascending, top loads older and
        /// bottom loads newer. In Descending, top loads newer and bottom loads older. Each fetch
        /// starts from the edge item's TriggerTime and EventSerialID. Stopping mid-list sets
        /// LeaveEnd, and when content growth changes the extent, the offset is adjusted to match
        /// _scrollAction.
        /// </summary>
        private async void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!(sender is ScrollViewer) || _strategyInfo == null || _strategyInfo.Guid == null)
                return;

            if (IsHistoryMode)
                return;

            // A nonzero extent change means rows were added or removed. The vertical-only branch
            // below handles user scrolling without such a change.
            bool isSizeChange = e.ExtentHeightChange != 0;
            bool isVerticalChange = e.VerticalChange != 0;
            bool isAtTop = _scrollViewer.VerticalOffset == 0;
            bool isAtBot = _scrollViewer.VerticalOffset == _scrollViewer.ScrollableHeight;
            bool isAsc = ListDirection == ListSortDirection.Ascending;
            bool isDesc = ListDirection == ListSortDirection.Descending;

            /***
            *  Used simple state machine means:
            *  bool isAsc = Control is Ascending state
            *  bool iDesc = Control is Descending state
            *  bool isAtTop = ScrollViewer is at the top (horizontal scroll skipped)
            *  bool isAtBot = ScrollViewer is at the bottom (horizontal scroll skipped)
            **/

            if (isVerticalChange && !isSizeChange)
            {

                if (isAsc)
                {
                    if (isAtTop)
                    {
                        // A fetch for older records runs at the top even while KeepUpdate is
                        // active.
                        if (_realtimeItems == null)
                            return;
                        var topItemData = _realtimeItems[0].Data;

                        var execTime = DateTime.Now;
                        await Task.Run(() => _recordReader.GetLastExecTime(out execTime));

                        var triggerTime = topItemData.TriggerTime;
                        var eventSerialID = topItemData.EventSerialID;
                        var filter = GetUIFilterCondition();

                        await Task.Run(() =>
                        {
                            // Newest first, starting from the top item, so the batch reversed by
                            // AppendRecords keeps ascending order after insertion at index 0.
                            var records = _recordReader.FetchRangeByTriggerTimeAndIndex(execTime, triggerTime, eventSerialID,
                                _FETCH_COUNT, ExecutionRecordOrdering.TriggerTimeDesc, filter, out var resultCount);

                            var list = records?.ToList();

                            if (list == null)
                            {
                                Logger.LogUI.Info("Asc AtTop : FetchRangeByTriggerTimeAndIndex list null");
                                return;
                            }

                            // index = 0 && records.Count == 1 削除自己
                            if(eventSerialID == 0 && list.Count == 1)
                            {
                                return;
                            }

                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                AppendRecords(list, AppendRemoveDirection.Top);
                                _preFetchCount = resultCount;
                                // Fewer results than _FETCH_COUNT means no older records remain,
                                // so the list stays in LeaveEnd. A full page keeps paging with
                                // KeepUpdateAtEnd.
                                _scrollAction = _preFetchCount < _FETCH_COUNT ? ScrollAction.LeaveEnd : ScrollAction.KeepUpdateAtEnd;
                            }));
                        });
                    }
                    else if (isAtBot)
                    {
                        // Under KeepUpdate the bottom already receives live data, so no fetch is
                        // needed.
                        if (_realtimeItems == null || _scrollAction == ScrollAction.KeepUpdate)
                            return;
                        var topItemData = _realtimeItems[_realtimeItems.Count - 1].Data;

                        var execTime = DateTime.Now;
                        await Task.Run(() => _recordReader.GetLastExecTime(out execTime));

                        var triggerTime = topItemData.TriggerTime;
                        var eventSerialID = topItemData.EventSerialID;
                        var filter = GetUIFilterCondition();

                        await Task.Run(() =>
                        {
                            var records = _recordReader.FetchRangeByTriggerTimeAndIndex(execTime, triggerTime, eventSerialID,
                                _FETCH_COUNT, ExecutionRecordOrdering.TriggerTimeAsc, filter, out var resultCount);

                            var list = records?.ToList();
                            if (list == null)
                            {
                                Logger.LogUI.Info("Asc AtBot : FetchRangeByTriggerTimeAndIndex list null");
                                return;
                            }

                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                AppendRecords(list, AppendRemoveDirection.Bot);
                                _preFetchCount = resultCount;
                                // A short page means the newest record was reached, so live
                                // appending resumes with KeepUpdate.
                                _scrollAction = _preFetchCount < _FETCH_COUNT ? ScrollAction.KeepUpdate : ScrollAction.KeepUpdateAtEnd;
                            }));
                        });
                    }
                    else
                    {
                        _scrollAction = ScrollAction.LeaveEnd;
                    }
                }
                else if (isDesc)
                {
                    if (isAtTop)
                    {
                        // Under KeepUpdate new records are already inserted at the top.
                        if (_realtimeItems == null || _scrollAction == ScrollAction.KeepUpdate)
                            return;
                        var topItemData = _realtimeItems[0].Data;

                        var execTime = DateTime.Now;
                        await Task.Run(() => _recordReader.GetLastExecTime(out execTime));

                        var triggerTime = topItemData.TriggerTime;
                        var eventSerialID = topItemData.EventSerialID;
                        var filter = GetUIFilterCondition();

                        await Task.Run(() =>
                        {
                            // Oldest first from the top item. AppendRecords reverses the batch, so
                            // the newest lands at index 0.
                            var records = _recordReader.FetchRangeByTriggerTimeAndIndex(execTime, triggerTime, eventSerialID,
                                _FETCH_COUNT, ExecutionRecordOrdering.TriggerTimeAsc, filter, out var resultCount);

                            var list = records?.ToList();
                            if (list == null)
                            {
                                Logger.LogUI.Info("Desc AtTop : FetchRangeByTriggerTimeAndIndex list null");
                                return;
                            }

                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                AppendRecords(list, AppendRemoveDirection.Top);
                                _preFetchCount = resultCount;
                                // A short page means the newest record was reached, so KeepUpdate
                                // resumes live insertion at the top.
                                _scrollAction = _preFetchCount < _FETCH_COUNT ? ScrollAction.KeepUpdate : ScrollAction.KeepUpdateAtEnd;
                            }));
                        });
                    }
                    else if (isAtBot)
                    {
                        if (_realtimeItems == null)
                            return;
                        var topItemData = _realtimeItems[_realtimeItems.Count - 1].Data;

                        var execTime = DateTime.Now;
                        await Task.Run(() => _recordReader.GetLastExecTime(out execTime));

                        var triggerTime = topItemData.TriggerTime;
                        var eventSerialID = topItemData.EventSerialID;
                        var filter = GetUIFilterCondition();

                        await Task.Run(() =>
                        {
                            // Newest first from the last item, so older records continue below it
                            // in descending order.
                            var records = _recordReader.FetchRangeByTriggerTimeAndIndex(execTime, triggerTime, eventSerialID,
                                _FETCH_COUNT, ExecutionRecordOrdering.TriggerTimeDesc, filter, out var resultCount);

                            var list = records?.ToList();
                            if (list == null)
                            {
                                Logger.LogUI.Info("Desc AtBot : FetchRangeByTriggerTimeAndIndex list null");
                                return;
                            }

                            // index = 0 && records.Count == 1 刪除自己
                            if (eventSerialID == 0 && list.Count == 1)
                            {
                                return;
                            }

                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                AppendRecords(list, AppendRemoveDirection.Bot);
                                _preFetchCount = resultCount;
                                // A short page means the oldest record was reached. The list stays
                                // in LeaveEnd and live data stays paused.
                                _scrollAction = _preFetchCount < _FETCH_COUNT ? ScrollAction.LeaveEnd : ScrollAction.KeepUpdateAtEnd;
                            }));
                        });
                    }
                    else
                    {
                        // Leaving both ends pauses live appends until a fetch reaches the newest
                        // end.
                        _scrollAction = ScrollAction.LeaveEnd;
                    }
                }
            }

            // The extent changed, which happens when rows are added, removed or rewrapped.
            if (isSizeChange)
            {
                if (_scrollAction == ScrollAction.KeepUpdate)
                {
                    if (isAsc)
                    {
                        // KeepUpdate pins the view to the newest end: the bottom in Ascending and
                        // the top in Descending.
                        _scrollViewer.ScrollToBottom();
                    }
                    else if (isDesc)
                    {
                        _scrollViewer.ScrollToTop();
                    }
                }
                else if (_scrollAction == ScrollAction.KeepUpdateAtEnd)
                {
                    if (isAtTop)
                    {
                        // 列表本身寬度發生改變導致滾軸高度發生改變:因為本身 ScrollViewer VeticalOffset = 0
                        _scrollViewer.ScrollToVerticalOffset(_preFetchCount);
                    }
                    else if (isAtBot)
                    {
                        // 列表本身寬度發生改變導致滾軸高度發生改變:因為本身 ScrollViewer IsAtTop
                        _scrollViewer.ScrollToVerticalOffset(_scrollViewer.ScrollableHeight - _preFetchCount);
                    }
                }
            }
        }
        #region FilterBarHandler

        /// <summary>
        /// Live mode clears the list and reopens the reader for the strategy, which later rebuilds
        /// it through DataReady. History mode builds the paged view.
        /// </summary>
        private void HistorySelector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (uxHistorySelector.Items.Count <= 0
                || _strategyInfo == null
                || string.IsNullOrEmpty(_strategyInfo.Guid))
                return;

            if(!IsHistoryMode)
            {
                uxSortingButton.IsEnabled = false;
                if (_realtimeItems != null)
                {
                    lock (_realtimeItems)
                    {
                        _realtimeItems.Clear();
                    }
                }

                _recordReader.OpenRead(_strategyInfo.Guid);
                return;
            }

            InitHistoryCollectionView();
        }

        /// <summary>
        /// Ignores senders other than the search box, then rebuilds the current view with the new
        /// filter.
        /// </summary>
        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender != uxSearchTextBox)
                return;

            if (IsHistoryMode)
                InitHistoryCollectionView();
            else
                InitRealtimeCollectionView();
        }

        /// <summary>
        /// Ignores senders other than the type selector, then rebuilds the current view with the
        /// new filter.
        /// </summary>
        private void TypeSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender != uxTypeSelectionBox)
                return;

            if (IsHistoryMode)
                InitHistoryCollectionView();
            else
                InitRealtimeCollectionView();
        }

        #endregion

        /// <summary>
        /// Reacts only once per collection. When the current history collection first finishes
        /// loading, it unsubscribes, waits 100 ms and scrolls to the top.
        /// </summary>
        private async void VirtualCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != _histItems)
                return;
            if (e.PropertyName == "IsLoading" && !_histItems.IsLoading)
            {
                _histItems.PropertyChanged -= VirtualCollection_PropertyChanged;
                await Task.Delay(TimeSpan.FromMilliseconds(100));
                SetScrollViewer().ScrollToTop();
            }
        }

        #region Dispose

        /// <summary>
        /// Throttled size-change subscription. It stays null until the list has loaded.
        /// </summary>
        private IDisposable _viewSizeChangeObservable;

        /// <summary>
        /// Throttled search-text subscription created in InitFilterBar.
        /// </summary>
        private IDisposable _searchTextChangedObservable;

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. The method detaches the reader,
        /// strategy-state, font, scroll and selector handlers, then disposes both Rx subscriptions.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;

            _recordReader.NewDataArrived -= RecordReader_OnNewDataArrived;
            _recordReader.DataReady -= RecordReader_OnDataReady;
            JalriLia.JalriLia.Instance.StrategyStateChange -= JalriLia_OnStrategyStateChange;
            ViewSettingManager.ViewSetting.XSFontInfoChange -= ViewSetting_XSFontInfoChange;
            if (_scrollViewer != null)
                _scrollViewer.ScrollChanged -= ScrollViewerScrollChanged;
            uxHistorySelector.SelectionChanged -= HistorySelector_OnSelectionChanged;
            uxTypeSelectionBox.SelectionChanged -= TypeSelector_SelectionChanged;
            _viewSizeChangeObservable?.Dispose();
            _searchTextChangedObservable.Dispose();
        }
        #endregion
        #endregion
    }
}
