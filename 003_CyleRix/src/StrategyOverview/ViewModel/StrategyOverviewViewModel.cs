/*
 * Presents a strategy overview grid: the service supplies accounts, rows, per-row detail and
 * dashboard data as observables, and this view model turns them into a filtered, live-sorted
 * collection view with selection, start/stop commands and configurable columns. The constructor
 * wires each concern in turn, registers the published sequences with _constructorConnector and
 * connects it only at the end, so account and row data start flowing once filters, sorting and
 * columns are in place. Picking accounts pushes a new set through _selectedAccountsSubject, and
 * AccountToRows then rebuilds the row collection and its view for that set. Filtered rows feed the
 * dashboard through _filteredRowsSubject, and every UI-facing update is marshalled with
 * ObserveOnDispatcher.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using CyleRix.StrategyOverview.Common;
using IColumnEditService = CyleRix.StrategyOverview.Common.IColumnEditService;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.ViewModel;
using CyleRix.Utility.XamlExtension.DynamicColumn;
using CyleRix.Properties;
using BrideMex.Utilities;
using BrideMex.Utilities.Performance;
using BrideMex.Utilities.MVVM;

namespace CyleRix.StrategyOverview.ViewModel
{

    /// <summary>
    /// Implements IStrategyOverviewViewModel on top of MVVM Light's ViewModelBase, so every Set
    /// call below raises PropertyChanged only when the value really changes.
    /// </summary>
    public class StrategyOverviewViewModel : ViewModelBase, IStrategyOverviewViewModel
    {
        /// <summary>
        /// Holds every subscription that lives as long as the view model; Dispose releases it.
        /// </summary>
        private CompositeDisposable _disposer = new CompositeDisposable();
        /// <summary>
        /// Published account, row and dashboard sequences register here and are connected together
        /// at the end of the constructor, so nothing is emitted into a half-built view model.
        /// </summary>
        private CompositeConnector _constructorConnector = new CompositeConnector();

        /// <summary>
        /// The select-all sentinel followed by the service's accounts, set by HandleAccount.
        /// </summary>
        private IList<OverviewAccount> _accountList;
        public IList<OverviewAccount> AccountList
        {
            get
            {
                return _accountList;
            }
            set
            {
                Set(ref _accountList, value);
            }
        }

        private string _selectedMessage;
        public string SelectedMessage
        {
            get
            {
                return _selectedMessage;
            }
            set
            {
                Set(ref _selectedMessage, value);
            }
        }

        /// <summary>
        /// Starts empty, so the first account set HandleRows sees (through StartWith) is empty and
        /// produces an empty row collection.
        /// </summary>
        private IList<OverviewAccount> _selectedAccounts = new OverviewAccount[0];
        public IList<OverviewAccount> SelectedAccounts
        {
            get
            {
                return _selectedAccounts;
            }
            // Only a real change is pushed to _selectedAccountsSubject, so assigning the same list
            // again does not rebuild the rows.
            set
            {
                if( Set(ref _selectedAccounts, value))
                {
                    _selectedAccountsSubject.OnNext(_selectedAccounts);
                    
                    RaisePropertyChanged(nameof(SelectedAccounts));
                }
               
            }
        }
        /// <summary>
        /// Source of account-set changes for HandleRows; it has no replay, which is why HandleRows
        /// prepends the current value with StartWith.
        /// </summary>
        private Subject<IList<OverviewAccount>> _selectedAccountsSubject = new Subject<IList<OverviewAccount>>();

        /// <summary>
        /// The deduplicated, de-nulled account set currently shown, shared by the row builder and
        /// the selection message.
        /// </summary>
        private IObservable<HashSet<OverviewAccount>> _currentAccountSequence;

        private RelayCommand _stopAllCommand;

        public RelayCommand StopAllCommand
        {
            get { return _stopAllCommand; }
            private set { Set(ref _stopAllCommand, value); }
        }

        private RelayCommand _stopAllSelectedCommand;
        public RelayCommand StopAllSelectedCommand
        {
            get { return _stopAllSelectedCommand; }
            private set { Set(ref _stopAllSelectedCommand, value); }
        }

        private RelayCommand _editColumnsCommand;
        public RelayCommand EditColumnsCommand
        {
            get { return _editColumnsCommand; }
            private set { Set(ref _editColumnsCommand, value); }
        }

        /// <summary>
        /// Replaced with a fresh collection on every account-set change; filtering, sorting and
        /// selection logic all read it.
        /// </summary>
        private ObservableCollection<OverviewRow> _innerRows;

        private ObservableCollection<OverviewRow> InnerRows
        {
            get
            {
                return _innerRows;
            }
            // Raises a change for Rows rather than InnerRows, because Rows is the public
            // projection bindings listen to.
            set
            {
                _innerRows = value;
                RaisePropertyChanged(() => Rows);
            }
        }

        private ICollectionView _collectionView;
        public ICollectionView CollectionView
        {
            get
            {
                return _collectionView;
            }
            private set
            {
                Set(ref _collectionView , value);
            }
        }
        private Subject<bool> _canStopAllSubject = new Subject<bool>();
        /// <summary>
        /// Carries the rows left visible after each filter pass; HandleDashBoard turns them into
        /// dashboard detail requests.
        /// </summary>
        private Subject<IList<OverviewRow>> _filteredRowsSubject = new Subject<IList<OverviewRow>>();

        /// <summary>
        /// Supplies the user-chosen row comparer; SetCollectionView converts its output into
        /// SortIndex values.
        /// </summary>
        private SortableTitleManager<OverviewRow> _sortManager;
        
        private OverviewColumnFactory _columnFactory;

        private FilterController _filters;
        public IFilterController Filters
        {
            get
            {
                return _filters;
            }
        }
        public IOverviewDashBoard DashBoard { get; private set; }
        public IOverviewColumnManager Columns { get; private set; }

        /// <summary>
        /// Column descriptions produced by _columnFactory from the column types the user chose.
        /// </summary>
        private IList<IColumnInfo> _columnInfos;

        public IList<IColumnInfo> ColumnInfos
        {
            get
            {
                return _columnInfos;
            }
            set
            {
                Set(ref _columnInfos, value);
            }
        }

        /// <summary>
        /// Returns a new array on each read, so callers get a snapshot that later collection
        /// changes do not alter.
        /// </summary>
        public IList<IOverviewRow> Rows
        {
            get
            {
                return InnerRows.Cast<IOverviewRow>().ToArray();
            }
        }
      
        private IStrategyOverviewViewService _service;
        private IColumnEditService _columnEditService;
        

        /// <summary>
        /// Sentinel entry shown first in AccountList; choosing it means every account in the list.
        /// </summary>
        private OverviewAccount _selectAllAccountItem = new OverviewAccount() { Name = Resources.OverviewAllAccount };

        private bool _isRunning;

        public bool IsRunning
        {
            get { return _isRunning; }
            set { Set(ref _isRunning, value); }
        }

        private bool _isSelectAll;
        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            // Refreshes the action header on every assignment, even when the value is unchanged.
            set
            {
                Set(ref _isSelectAll, value);
                ChangeActionHeaderStyle();
            }
        }
        private bool _isSelectAllEnable;
        public bool IsSelectAllEnable
        {
            get { return _isSelectAllEnable; }
            set { Set(ref _isSelectAllEnable, value); }
        }
        /// <summary>
        /// Which header control the grid shows; see ChangeActionHeaderStyle for how it is chosen.
        /// </summary>
        private ActionHeaderState _actionHeaderState;

        public ActionHeaderState ActionHeaderState
        {
            get { return _actionHeaderState; }
            set { Set(ref _actionHeaderState, value); }
        }



        /// <summary>
        /// Collects selected rows whose state allows a restart and starts them in one service call;
        /// the service is not called when nothing qualifies.
        /// </summary>
        private void StartAllSelectedStrategies()
        {
            List<string> rowIDArray = new List<string>();
            foreach (OverviewRow row in InnerRows)
            {
                if (row.IsSelected)
                {
                    // Only Stop and Error count as startable; rows that are executing, preparing
                    // or waiting to stop are skipped.
                    if (row.ExecuteState == ProfitExecuteState.Stop || row.ExecuteState == ProfitExecuteState.Error)
                    {
                        rowIDArray.Add(row.RowID);
                    }
                }
            }
            if (rowIDArray.Count > 0)
            {
                _service.ExecuteRows(rowIDArray);
            }
        }

        /// <summary>
        /// Stops every selected row that is not already in Stop, so Error rows are sent as well.
        /// </summary>
        private void StopAllSelectedStrategies()
        {
            List<string> rowIDArray = new List<string>();
            foreach (OverviewRow row in InnerRows)
            {
                if (row.IsSelected && row.ExecuteState != ProfitExecuteState.Stop)
                {
                    rowIDArray.Add(row.RowID);
                }
            }
            if (rowIDArray.Count > 0)
            {
                _service.StopRows(rowIDArray);
            }
        }

        private RelayCommand _startAllCommand;
        /// <summary>
        /// Each read of the property re-raises CanExecuteChanged on the existing command, then
        /// creates it lazily; the true argument keeps the target strongly referenced.
        /// </summary>
        public RelayCommand StartAllCommand
        {
            get
            {
                _startAllCommand?.RaiseCanExecuteChanged();
                return _startAllCommand ??
                      (_startAllCommand = new RelayCommand(StartAllSelectedStrategies, true));
            }
        }
        private RelayCommand _rowCheckChangedCommand;
        /// <summary>
        /// Bound to each row's check box; it recomputes the select-all state after a single row is
        /// toggled.
        /// </summary>
        public RelayCommand RowCheckChangedCommand
        {
            get
            {
                _rowCheckChangedCommand?.RaiseCanExecuteChanged();
                return _rowCheckChangedCommand ??
                      (_rowCheckChangedCommand = new RelayCommand(RowCheckChange, IsCheckBoxEnable, false));
            }
        }
        private bool IsCheckBoxEnable()
        {
            return true;
        }
        /// <summary>
        /// Select-all is true only when every visible row is selected; hidden rows are ignored, and
        /// with no visible rows the result is true.
        /// </summary>
        private void RowCheckChange()
        {
            bool isAllChecked = true;
            foreach (var row in InnerRows)
            {
                if (!row.IsSelected && row.IsFiltered)
                {
                    isAllChecked = false;
                }
            }
            IsSelectAll = isAllChecked;
        }
        private RelayCommand _allCheckChangedCommand;
        public RelayCommand AllCheckChangedCommand
        {
            get
            {
                _allCheckChangedCommand?.RaiseCanExecuteChanged();
                return _allCheckChangedCommand ??
                      (_allCheckChangedCommand = new RelayCommand(AllCheckChange, false));
            }
        }
        /// <summary>
        /// Applies the select-all state already written to IsSelectAll to the rows: visible rows
        /// follow it and hidden rows are always cleared.
        /// </summary>
        private void AllCheckChange()
        {
            foreach (var row in InnerRows)
            {
                row.IsSelected = IsSelectAll && row.IsFiltered;
            }
            ChangeActionHeaderStyle();
        }
        /// <summary>
        /// A removal keeps the select-all state unless it empties the collection; any other change,
        /// such as an added row that starts unselected, clears it.
        /// </summary>
        private void InnerRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove )
            {
                if( InnerRows.Count == 0)
                {
                    IsSelectAll = false;
                }      
            }
            else
            {
                IsSelectAll = false;
            }
            ChangeActionHeaderStyle();
            // Select-all can only be used while at least one row exists.
            IsSelectAllEnable = (InnerRows.Count > 0);
        }
        private RelayCommand _filterChangedCommand;
        public RelayCommand FilterChangedCommand
        {
            get
            {
                _filterChangedCommand?.RaiseCanExecuteChanged();
                return _filterChangedCommand ??
                      (_filterChangedCommand = new RelayCommand(FilterCheckChanged, true));
            }
        }
        /// <summary>
        /// Picks the header control from the selected, visible rows. Example: one selected row in
        /// Stop and one in Executing gives Combobox; only Stop rows give StopAllbutton; only
        /// non-Stop rows give ExecAllButton; none gives Text.
        /// </summary>
        private void ChangeActionHeaderStyle()
        {
            bool isAnyExecuting = false;
            bool isAnyStopped = false;
            foreach (var row in InnerRows)
            {
                // Any state other than Stop, including Error and Preparing, counts as executing
                // here.
                if ( row.IsFiltered && row.IsSelected)
                {
                    if( row.ExecuteState == ProfitExecuteState.Stop)
                    {
                        isAnyStopped = true;
                    }
                    else
                    {
                        isAnyExecuting = true;
                    }

                }

            }
            if ( !isAnyStopped && !isAnyExecuting)
            {
                ActionHeaderState = ActionHeaderState.Text;
                return;
            }
            if (isAnyStopped && !isAnyExecuting)
            {
                ActionHeaderState = ActionHeaderState.StopAllbutton;
                return;
            }
            if( !isAnyStopped)
            {
                if ( isAnyExecuting)
                {
                    ActionHeaderState = ActionHeaderState.ExecAllButton;
                    return;
                }
            }
            if ( isAnyStopped)
            {
                if( isAnyExecuting)
                {
                    ActionHeaderState = ActionHeaderState.Combobox;
                    return;
                }
            }
            
        }
        /// <summary>
        /// Changing a filter clears every selection, so hidden rows cannot stay selected.
        /// </summary>
        private void FilterCheckChanged()
        {
            foreach (var row in InnerRows)
            {
                row.IsSelected = false;
            }         
            IsSelectAll = false;
        }

        /// <summary>
        /// Takes a snapshot of the rows whose stop command can run now, across all rows whether
        /// visible or not; the command stops that snapshot and is enabled only when it is
        /// non-empty.
        /// </summary>
        private void HandleStopAll()
        {
            var canStopRows = _innerRows.Where(i => i.StopCommand.CanExecute(null)).ToArray();

            // The true argument keeps the closure strongly referenced, because MVVM Light commands
            // otherwise hold their delegates weakly and a lambda over a local array could be
            // collected.
            StopAllCommand = new RelayCommand(() =>
            {
                var ids = canStopRows.Select(i => i.RowID).ToArray();
                _service.StopRows(ids);
            }, () => canStopRows.Any(), true);
        }

        /// <summary>
        /// Uses the same stoppable snapshot, but reads IsSelected when the command runs, so
        /// selections made after the snapshot still count.
        /// </summary>
        private void HandleStopSelectedAll()
        {
            var canStopRows = _innerRows.Where(i => i.StopCommand.CanExecute(null)).ToArray();

            StopAllSelectedCommand = new RelayCommand(() =>
            {
                var ids = canStopRows.Where(i => i.IsSelected).Select(i => i.RowID).ToArray();
                _service.StopRows(ids);
            }, () => canStopRows.Any(), true);
        }

        /// <summary>
        /// The call order matters: HandleRows needs HandleAccount's sequence registered, and
        /// AccountToRows uses _filters and _sortManager, which exist only because the connector is
        /// connected after HandleFilters.
        /// </summary>
        public StrategyOverviewViewModel(IStrategyOverviewViewService service, IColumnEditService columnEditService)
        {
            _service = service;
            _columnEditService = columnEditService;

            HandleRunningState();
            HandleAccount();
            HandleRows();
            HandleDashBoard();
            HandleColumn();
            HandleColumnInfos();
            HandleFilters();
            // Starts the account, row and dashboard sequences; the connection is kept until
            // Dispose.
            _constructorConnector.Connect().DisposeBy(_disposer);
        }

        private void HandleFilters()
        {
            FilterController filterController = new FilterController();
            _filters = filterController;
        }

        /// <summary>
        /// Builds the filtered, live-sorted view over the current _innerRows and returns the
        /// subscriptions that keep it updated, so the caller can end them when the account set
        /// changes.
        /// </summary>
        private IDisposable SetCollectionView()
        {
            CompositeDisposable comp = new CompositeDisposable();
            // Emits once at the start, again on every collection change, and whenever any current
            // row reports Modified; Switch drops the Modified streams of the previous membership.
            var filterChangedSequence = Observable.FromEventPattern(_innerRows, "CollectionChanged")
                .Select(_ => true)
                .StartWith(true)
                 .Select(_ => _innerRows.Select(row => row.Modified)
                     .Merge()
                     .StartWith(true))
                 .Switch();

            // The default view of an ObservableCollection is a ListCollectionView, which provides
            // live filtering and sorting.
            var collectionView = CollectionViewSource.GetDefaultView(_innerRows) as ListCollectionView;
            // Live filtering re-evaluates the Filter predicate when a row's IsFiltered changes, so
            // rows hide or show without a refresh.
            collectionView.LiveFilteringProperties.Add("IsFiltered");
            collectionView.IsLiveFiltering = true;

            collectionView.Filter = i => ((OverviewRow)i).IsFiltered;


            // CombineLatest re-runs the current filter function each time rows change or a new
            // filter arrives; nothing runs until the filter controller has emitted at least once.
            _filters.FilterFunctionSequence
                .CombineLatest(filterChangedSequence, (i, _) => i)
                .ObserveOnDispatcher()
                .Subscribe(filterFunction =>
                {
                    // Writes the outcome to each row, which live filtering then applies to the
                    // view.
                    _innerRows.Foreach(i =>
                    {
                        bool isFiltered = filterFunction(i);
                        i.IsFiltered = isFiltered;
                    });
                     
                    // Stop-all commands are rebuilt from the new row states, so their snapshots
                    // match the last filter pass.
                    HandleStopAll();
                    HandleStopSelectedAll();
                   

                    // Copies the collection first so the filtered list does not depend on later
                    // changes to it.
                    var filteredRow = _innerRows.ToArray().Where(i => i.IsFiltered).ToArray();
                    _filteredRowsSubject.OnNext(filteredRow);
                })
                .DisposeBy(comp);




            //Sort settings
            collectionView.LiveSortingProperties.Add("SortIndex");
            // The view orders purely by SortIndex; the comparer chosen by the user is turned into
            // SortIndex values below instead of being handed to the view.
            collectionView.IsLiveSorting = true;
            collectionView.CustomSort = Comparer<OverviewRow>.Create((l, r) => l.SortIndex.CompareTo(r.SortIndex));


          
            // Re-sorts whenever the user's comparer or the rows change.
            _sortManager.ComparerSequence
                .Select(c => Comparer<OverviewRow>.Create((l , r) => c.Compare(l , r)))
                .CombineLatest(filterChangedSequence, (i, _) => i)
                .Select(comparer =>
                {   
                    // Sorts with the chosen comparer, then checks whether the stored indices
                    // already read 0..n-1 in that order. Example: sorted rows with SortIndex 0, 2,
                    // 1 differ from 0, 1, 2, so the tuple is flagged dirty.
                    var sortedTuple = _innerRows.OrderBy(i => i , comparer).ToArray();
                    bool isDirty = !sortedTuple.Select(i => i.SortIndex).SequenceEqual(sortedTuple.Select((v, i) => i));
                    return Tuple.Create(isDirty, sortedTuple);
                })
                .Filter()
                .ObserveOnDispatcher()
                .Subscribe(sortedTuples =>
                {
                    // Assigns each row its position in the sorted order; live sorting on SortIndex
                    // then moves it in the view.
                    sortedTuples.Foreach((v, i) =>
                    {
                        v.SortIndex = i;
                    });
                })
                .DisposeBy(comp);

            CollectionView = collectionView;
            return comp;
        }


        /// <summary>
        /// Builds the sortable titles for the fixed column manager and a default sort rule;
        /// HandleColumnInfos later replaces _sortManager with one built from an identical rule.
        /// </summary>
        private void HandleColumn()
        {
            // A StopTime of DateTime.MinValue means no stop time has been recorded.
            Func<OverviewRow , bool> HasBeenStopped = i => i.StopTime != DateTime.MinValue;
            CompareComponentFactory<OverviewRow> factory = new CompareComponentFactory<OverviewRow>();
            // Nests three tiers in descending order: rows that are Executing or Preparing by
            // ExecuteTime, then WaitStop, Stop or Error rows that have a stop time by StopTime,
            // then scheduled rows by SchedulerStartTime, with factory.Zero as the last step.
            var defaultSortRule = factory.ManyToOne(CompareMode.Descending,
                new Func<OverviewRow, bool>[]
                {
                    i => i.ExecuteState == ProfitExecuteState.Executing ,
                    i => i.ExecuteState == ProfitExecuteState.Preparing
                },
                factory.Property(CompareMode.Descending, i => i.ExecuteTime),
                factory.ManyToOne(CompareMode.Descending,
                 new Func<OverviewRow, bool>[]
                 {
                     i => i.ExecuteState == ProfitExecuteState.WaitStop && HasBeenStopped(i),
                     i => i.ExecuteState == ProfitExecuteState.Stop && HasBeenStopped(i),
                     i => i.ExecuteState == ProfitExecuteState.Error && HasBeenStopped(i)
                 },
                 factory.Property(CompareMode.Descending, i => i.StopTime),
                 factory.One((i) => i.SchedulerInfo?.IsScheduled ?? false,
                    factory.Property(CompareMode.Descending, i => i.SchedulerStartTime), factory.Zero)));
            _sortManager = new SortableTitleManager<OverviewRow>(Comparer<OverviewRow>.Create((l, r) => defaultSortRule.Compare(l, r) ));


            // Each column title pairs a column name with a comparer over OverviewRow; text columns
            // go through OverviewExtension.SafeCompare.
            OverviewColumnManager columns = new OverviewColumnManager();
            var colName = new SortableTitle<OverviewRow>(nameof(columns.Name), "", Comparer<OverviewRow>.Create((l, r) => OverviewExtension.SafeCompare(l.Name, r.Name)));
            var colTotPL = new SortableTitle<OverviewRow>(nameof(columns.TotalProfit), "", Comparer<OverviewRow>.Create((l, r) => l.TotalProfit.CompareTo(r.TotalProfit)));
            var colUnrealPL = new SortableTitle<OverviewRow>(nameof(columns.UnrealizedProfit), "", Comparer<OverviewRow>.Create((l, r) => l.UnrealizedProfit.CompareTo(r.UnrealizedProfit)));
            var colRealPL = new SortableTitle<OverviewRow>(nameof(columns.RealizedProfit), "", Comparer<OverviewRow>.Create((l, r) => l.RealizedProfit.CompareTo(r.RealizedProfit)));
            var colAccount = new SortableTitle<OverviewRow>(nameof(columns.Account), "", Comparer<OverviewRow>.Create((l, r) => OverviewExtension.SafeCompare(l.Account, r.Account)));

            // Scheduled rows compare on SchedulerStartTime in the default direction, unlike the
            // descending tier in the default rule.
            var rule = factory.One((i) => i.SchedulerInfo?.IsScheduled ?? false,
                factory.Property(i => i.SchedulerStartTime), factory.Zero);

            var colSchInfo = new SortableTitle<OverviewRow>(nameof(columns.SchedulerInfo), "", Comparer<OverviewRow>.Create((l, r) => rule.Compare(l, r)));


            var colExecState = new SortableTitle<OverviewRow>(nameof(columns.ExecuteState), "", Comparer<OverviewRow>.Create((l, r) => l.ExecuteState.CompareTo(r.ExecuteState)));
            // Position columns get separate comparers for the normal and the reversed direction,
            // built by CreatePositionComparer.
            var colTotPos = new SortableTitle<OverviewRow>(
                nameof(columns.TotalPosition),
                "",
                CreatePositionComparer(i => i.TotalPosition, true),
                CreatePositionComparer(i => i.TotalPosition, false));

            var colFilledPos = new SortableTitle<OverviewRow>(
                nameof(columns.FilledPosition),
                "",
                CreatePositionComparer(i => i.FilledPosition, true),
                CreatePositionComparer(i => i.FilledPosition, false));

            columns.Name = colName;
            columns.TotalProfit = colTotPL;
            columns.TotalPosition = colTotPos;
            columns.FilledPosition = colFilledPos;
            columns.UnrealizedProfit = colUnrealPL;
            columns.RealizedProfit = colRealPL;
            columns.ExecuteState = colExecState;
            columns.Account = colAccount;
            columns.SchedulerInfo = colSchInfo;


            Columns = columns;
        }
        /// <summary>
        /// Turns the user's chosen column types into column infos and sortable titles, keeping the
        /// sort manager attached to whichever columns are current.
        /// </summary>
        private void HandleColumnInfos()
        {
            // The factory receives this view model, so the columns it builds can refer back to it.
            _columnFactory = new OverviewColumnFactory(this);
            Func<OverviewRow, bool> HasBeenStopped = i => i.StopTime != DateTime.MinValue;
            CompareComponentFactory<OverviewRow> factory = new CompareComponentFactory<OverviewRow>();


            var defaultSortRule = factory.ManyToOne(CompareMode.Descending,
                new Func<OverviewRow, bool>[]
                {
                    i => i.ExecuteState == ProfitExecuteState.Executing,
                    i => i.ExecuteState == ProfitExecuteState.Preparing
                },
                factory.Property(CompareMode.Descending, i => i.ExecuteTime),
                factory.ManyToOne(CompareMode.Descending,
                 new Func<OverviewRow, bool>[]
                 {
                     i => i.ExecuteState == ProfitExecuteState.WaitStop && HasBeenStopped(i),
                     i => i.ExecuteState == ProfitExecuteState.Stop && HasBeenStopped(i),
                     i => i.ExecuteState == ProfitExecuteState.Error && HasBeenStopped(i)
                 },
                 factory.Property(CompareMode.Descending, i => i.StopTime),
                 factory.One((i) => i.SchedulerInfo?.IsScheduled ?? false,
                    factory.Property(CompareMode.Descending, i => i.SchedulerStartTime), factory.Zero)));
            _sortManager = new SortableTitleManager<OverviewRow>(Comparer<OverviewRow>.Create((l, r) => defaultSortRule.Compare(l, r)));

            // Each emitted list of column types replaces the current column set.
            Subject<IList<System.Type>> columnChangedSubject = new Subject<IList<System.Type>>();

            // The disposable returned by each callback detaches that column set's titles from the
            // sort manager when the next list is handled.
            columnChangedSubject
                .SubscribeWithDisposePrevious(typeList =>
                {


                    // Convert yields both the titles for sorting and the infos bound to
                    // ColumnInfos from one type list.
                    _columnFactory.Convert(typeList, out IList<SortableTitle<OverviewRow>> sortableTitles, out IList<IColumnInfo> infos);
                    IDisposable disposer = _sortManager.Attach(sortableTitles);
                    ColumnInfos = infos;

                    return disposer;
                })
                 .DisposeBy(_disposer);

            // Pushes a new column set only when the edit service reports the user confirmed a
            // result.
            EditColumnsCommand = new RelayCommand(() =>
            {
                if (_columnEditService.TryEditColumns(out IList<Type> result))
                {
                    columnChangedSubject.OnNext(result);
                }
            });

            // Sent after the subscription above exists, because a Subject does not replay, so
            // ColumnInfos is filled before the constructor returns.
            var initColumnList = _columnEditService.GetInitColumns();
            columnChangedSubject.OnNext(initColumnList);

        }
        /// <summary>
        /// Mirrors the service's running flag into IsRunning, skipping repeated equal values.
        /// </summary>
        private void HandleRunningState()
        {
            var sequence = _service.GetRunningState()
                .DistinctUntilChanged();

            sequence
                .Subscribe(isRunning =>
                {
                    IsRunning = isRunning;
                })
                .DisposeBy(_disposer);

        }

        /// <summary>
        /// Prepends the select-all sentinel to every account list from the service and makes the
        /// sentinel the selection each time a list arrives.
        /// </summary>
        private void HandleAccount()
        {
            var combinedAccounts = _service.GetAccountList()
                .Publish()
                .Connect(_constructorConnector)
                .Select(list => new IList<OverviewAccount>[] { new[] { _selectAllAccountItem }, list }
                    .SelectMany(i => i)
                    .ToArray());

                combinedAccounts
                    .ObserveOnDispatcher()
                    .Subscribe(list =>
                    {
                        AccountList = list;
                        // The combined list always starts with the sentinel, so Take(1) selects
                        // all accounts, which rebuilds the rows.
                        SelectedAccounts = list.Take(1).ToArray();
                    })
                    .DisposeBy(_disposer);
            
        }
        /// <summary>
        /// Keeps the dashboard in step with the visible rows: each filtered set becomes a set of
        /// row IDs, the service's detail stream for that set is followed, and each modifier it
        /// emits is applied to the dashboard.
        /// </summary>
        private void HandleDashBoard()
        {
            OverviewDashBoard dashBoard = new OverviewDashBoard();
            DashBoard = dashBoard;

            // Duplicate row IDs collapse in the HashSet; Switch drops the detail stream of an
            // earlier filtered set once a newer one arrives.
            _filteredRowsSubject
                .Select(rows => new HashSet<string>(rows.Select(i => i.RowID)))
                .Select(rowSet => _service.GetDashBoardDetail(rowSet))
                .Switch()
                .Publish()
                .Connect(_constructorConnector)
                .Subscribe(modifiers =>
                {
                    modifiers(dashBoard);
                })
                .DisposeBy(_disposer);
        }

        /// <summary>
        /// Builds the text that summarises the chosen accounts. Example: AccountList holds the
        /// sentinel plus two accounts; choosing the sentinel yields three accounts, equal to
        /// AccountList.Count, so the all-accounts text is returned, while choosing two real
        /// accounts yields the multi-account label with 2.
        /// </summary>
        private String GenerateSelectedMessage(OverviewAccount[] accountSet)
        {
            int selectedAccountCount = accountSet.Count();
            // No accounts yields the no-account text; a single account yields the disabled-account
            // text when flagged IsNoAccount, otherwise its name or an empty string.
            if (selectedAccountCount == 0)
            {
                return Resources.OverviewNoAccount;
            }
            if (selectedAccountCount == 1)
            {
                OverviewAccount selectedAccount = accountSet.First();
                if(selectedAccount.IsNoAccount)
                {
                    return Resources.TradeAccountDisable;
                }
                return selectedAccount.Name ?? "";
            }
            if( AccountList.Count == selectedAccountCount)
            {
                return Resources.OverviewAllAccount;
            }
            return $"多帳號({ selectedAccountCount.ToString()})";
        }

        /// <summary>
        /// Compares positions by long quantity and then by short quantity, reading a missing
        /// position as 0. Example: longs 5 and 5 tie, so shorts 1 and 3 decide; for the reversed
        /// direction both comparers are reversed and short is compared first.
        /// </summary>
        internal static Comparer<OverviewRow> CreatePositionComparer(Func<OverviewRow, IPositionData> positionGetter , bool isReversed = false)
        {
            var longPosComparer = new Func<OverviewRow, OverviewRow, int>((l, r) => l.CompareWith(r, i =>
            {
                return positionGetter(i)?.Long ?? 0;
            }));

            var shortPosComparer = new Func<OverviewRow, OverviewRow, int>((l, r) => l.CompareWith(r, i =>
            {
                return positionGetter(i)?.Short ?? 0;
            }));

            if (!isReversed)
            {
                return ComparerUtility.ToComparer(new[] { longPosComparer , shortPosComparer });
            }
            return ComparerUtility.ToComparer(new[] { shortPosComparer.Reverse(), longPosComparer.Reverse() });

        }


        /// <summary>
        /// Turns selected accounts into the account set that drives row building and the selection
        /// message.
        /// </summary>
        private void HandleRows()
        {
            // Nulls are dropped; when the sentinel is selected the whole AccountList, sentinel
            // included, becomes the set, and HashSet removes duplicates.
            var accountSet = _selectedAccountsSubject
                .StartWith(_selectedAccounts)
                .Select(i => i.Where(v => v != null).ToArray()).Select(i =>
                {
                    if (i.Contains(_selectAllAccountItem))
                    {
                        return AccountList;
                    }
                    return (IList<OverviewAccount>)i;
                })
                .Select(i => i.ToHashSet());


            // Published so the row builder and the message share one subscription to the
            // selection, connected with the other constructor sequences.
            _currentAccountSequence = accountSet
                .Publish()
                .Connect(_constructorConnector);


            // Each account set gets its own row collection from AccountToRows, whose returned
            // disposable owns everything built for that set.
            _currentAccountSequence
                .SubscribeWithDisposePrevious(AccountToRows)
                .DisposeBy(_disposer);


            // Accounts are ordered by ID before the message is built, so a single-account
            // selection is reported the same way whatever the selection order.
            _currentAccountSequence.Select(i => i.OrderBy(v => v.ID).ToArray())
                .Select(GenerateSelectedMessage)
                .Subscribe(msg =>
                {
                    SelectedMessage = msg;
                });
        }

        /// <summary>
        /// Replaces InnerRows with a new collection for the given accounts and fills it as the
        /// service announces rows; all subscriptions made here go into the returned disposable.
        /// </summary>
        private IDisposable AccountToRows(HashSet<OverviewAccount> currentAccounts)
        {
            CompositeDisposable accountDisposer = new CompositeDisposable();

            // The service is queried by account ID, so the sentinel contributes its own ID to the
            // set when it is included.
            var currentIDSet = new HashSet<string>(currentAccounts.Select(i => i.ID));

            // Each announced batch of row IDs becomes RowInfo entries carrying the row's detail
            // stream and a removal signal limited to its first emission.
            var rowSequence = _service.GetRowsAdded(currentIDSet)
                .Select(rowIDList => rowIDList.Select(rowID =>
                {
                    var detailSequence = _service.GetRowDetail(rowID);

                    var removedSequence = _service.GetRowRemoved(rowID)
                        .Take(1);

                    return new RowInfo
                    {
                        RowID = rowID,
                        DetailSequence = detailSequence,
                        RemovedSequence = removedSequence,
                    };
                })
                .ToArray());


            // The change handler is attached before any row is added, so the select-all and header
            // state follow every insertion.
            ObservableCollection<OverviewRow> newCollection = new ObservableCollection<OverviewRow>();
            InnerRows = newCollection;
            InnerRows.CollectionChanged += InnerRows_CollectionChanged;

            // Built after InnerRows is replaced, because SetCollectionView reads _innerRows when
            // it is called.
            SetCollectionView().DisposeBy(accountDisposer);

            // Rows are created on the dispatcher, since the collection and its view are bound to
            // the UI.
            rowSequence.ObserveOnDispatcher()
                .Subscribe(rowInfos =>
                {
                    // Collects this batch's detail and removal streams so they are connected only
                    // after every row of the batch is in the collection.
                    CompositeConnector connector = new CompositeConnector();

                    //執行中執行策略檢查
                    Func<ProfitExecuteState, bool> IsExecutingTurnStop = state =>
                    {
                        // Maps a row state to whether its stop command is enabled: only Executing
                        // gives true. Executing and Stop also refresh the action header; other
                        // states return false without refreshing.
                        switch (state)
                        {
                            case ProfitExecuteState.Executing:
                                ChangeActionHeaderStyle();
                                return true;
                            case ProfitExecuteState.Stop:
                                ChangeActionHeaderStyle();
                                return false;
                        }
                        return false;
                    };


                    // Rows are added in batch order; the view's order comes from SortIndex, not
                    // from this order.
                    Action<OverviewRow> AddToCollection = r => newCollection.Add(r);

                    rowInfos.Select(info =>
                    {
                        // Owns one row's subscriptions; it ends when the row is removed or when
                        // the whole account set is disposed.
                        CompositeDisposable singleRowDisposer = new CompositeDisposable();
                        // Negates the stop flag, so execute and edit are enabled in every state
                        // except Executing.
                        Func<bool, bool> IsExecuting = i => !i;
                        singleRowDisposer.DisposeBy(accountDisposer);


                        //Row

                        OverviewRow row = new OverviewRow();
                        #region DataConvertor
                        // Converts scheduler data into the displayed scheduler info with a command
                        // that lets the user change the schedule for this row.
                        var _scheduleNestConvert = new Func<ISchedulerData, ISchedulerInfo>((ISchedulerData data) =>
                        {
                            SchedulerInfo dataConvert = new SchedulerInfo { 
                                DateTimeString = data.DateTimeString,
                                IsScheduled = data.IsScheduled        
                            };
                            // Writes the new data back to the row only when the service reports
                            // the change succeeded.
                            RelayCommand modifyCommand = new RelayCommand(() =>
                            {
                                if (_service.TryModifyScheduler(info.RowID, out ISchedulerData newData) == true)
                                {
                                    row.SchedulerData = newData;
                                }
                            }, true);
                            dataConvert.SetScheduleTimeCommand = modifyCommand;
                            return dataConvert;
                        });
                        #endregion DataConvertor

                        row.RowID = info.RowID;
                        row.Converter = _scheduleNestConvert;
                        // Each modifier from the service is applied to the row on the dispatcher.
                        info.DetailSequence

                            .Publish()
                            .Connect(connector)
                            .ObserveOnDispatcher()
                            .Subscribe(row.AcceptModifier)
                            .DisposeBy(singleRowDisposer);

                        // The first removal signal takes the row out of the collection and ends
                        // all of its subscriptions.
                        info.RemovedSequence
                            .Publish()
                            .Connect(connector)
                            .ObserveOnDispatcher()
                            .Subscribe(_ =>
                            {
                                newCollection.Remove(row);
                                singleRowDisposer.Dispose();
                            })
                            .DisposeBy(singleRowDisposer);
                        // Shared state stream for the stop command and, negated, for execute and
                        // edit.
                        var afterStateTurned = row.StateSequence
                        .Select(i => IsExecutingTurnStop(i))
                        .ObserveOnDispatcher();

                        var forbiddenStopCanExec = afterStateTurned
                        .Select(i => IsExecuting(i));

                        var stop = RelayCommandFactory.CreateCommand(() => _service.StopRows(new[] { info.RowID }),
                            afterStateTurned);


                        // Publish with RefCount lets the execute and edit commands share one
                        // subscription to the negated state stream.
                        var canExec = forbiddenStopCanExec
                            .Publish().RefCount();

                        var exec = RelayCommandFactory.CreateCommand(() => _service.ExecuteRows(new[] { info.RowID }), canExec);
                        var jump = RelayCommandFactory.CreateCommand(() => _service.JumpToStrategy(info.RowID));
                        var edit = RelayCommandFactory.CreateCommand(() => _service.EditStrategy(info.RowID), canExec);



                        row.StopCommand = stop;
                        row.JumpCommand = jump;
                        row.ExecuteCommand = exec;
                        row.EditCommand = edit;
                        // Every row reuses the view model's column editor command.
                        row.ColumnReorderCommand = EditColumnsCommand;

                        return row;
                    })
                    .Foreach(AddToCollection);

                    // Connected after the loop, so a detail or removal emission can never reach a
                    // row before it has been added.
                    connector.Connect().DisposeBy(accountDisposer);
                })
                .DisposeBy(accountDisposer);

            return accountDisposer;
        }


        #region RowInfoClass
        /// <summary>
        /// Bundles what the service provides per row: its ID, the stream of modifiers applied to
        /// it, and the signal that it was removed.
        /// </summary>
        private class RowInfo
        {
            public string RowID { get; set; }
            public IObservable<Action<IOverviewRowMutable>> DetailSequence { get; set; }
            public IObservable<bool> RemovedSequence { get; set; }
        }
        #endregion RowInfoClass

        /// <summary>
        /// Releases the subscriptions held for the view model's lifetime, including the current
        /// account set's row subscriptions.
        /// </summary>
        public void Dispose()
        {
            _disposer.Dispose();
        }
    }
}
