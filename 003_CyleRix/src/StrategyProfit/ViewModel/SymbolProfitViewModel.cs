/*
 * Shows and drives the per-symbol profit grid for one strategy at a time. ChangeStrategy drops the
 * previous strategy's subscriptions and hands its filter settings to the previous save handler. It
 * then subscribes to the service's add sequence, which builds rows on background tasks in two
 * batches and appends them on the dispatcher. A combined predicate from Filters and the search
 * text sets each row's Filtered flag, and the ListCollectionView filters and sorts live on that
 * flag. Service notifications for value changes, clear and reload update rows and the dashboard.
 * Two CompositeDisposables split lifetime subscriptions from per-strategy ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using BrideMex.Common.XSTradeProfit;
using BrideMex.Utilities.Logger;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using CyleRix.StrategyProfit.Design;
using CyleRix.StrategyProfit.Events;
using CyleRix.StrategyProfit.Interface;
using CyleRix.StrategyProfit.Utility;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.Utility;

namespace CyleRix.StrategyProfit.ViewModel
{
    public class SymbolProfitViewModel : ViewModelBase, IDisposable
    {
        #region Filters

        public SymbolProfitFilter Filters { get; private set; } = new SymbolProfitFilter();
        /// <summary>
        /// Holds a closure that reports the current search text and filter settings to the save
        /// handler from the last ChangeStrategy call; it starts as a no-op, so the first switch
        /// saves nothing.
        /// </summary>
        private Action _argsSaver = () => { };

        #endregion Filters


        #region Relay Command

        private RelayCommand _stopSelected;
        private RelayCommand _restartSelected;
        private IStrategyProfitService _profitService;
        private string _strategyID;
        private string _searchText;
        /// <summary>
        /// Throttle window used in SearchBoxInitialize.
        /// </summary>
        private readonly TimeSpan SearchDelay = TimeSpan.FromSeconds(.2);
        private AllSelectManager<SymbolProfitRow> _allSelectManager;
        /// <summary>
        /// Emits true while a batch of rows is being added and false afterwards;
        /// HandleCollectionView switches live filtering and sorting off for that span.
        /// </summary>
        private Subject<bool> IsLoadingSequence = new Subject<bool>();
        /// <summary>
        /// Combined filter predicate built in HandleCollectionView; GenerateRow, BuildRows and the
        /// refilter subscription all read it, so it must exist before any rows are built.
        /// </summary>
        private IObservable<Predicate<ISymbolProfitData>> _filterSequence;
        /// <summary>
        /// Per-strategy subscriptions; ChangeStrategy disposes and replaces this on every switch.
        /// </summary>
        private CompositeDisposable _changeStrategyDisposer = new CompositeDisposable();
        private CompositeDisposable _disposer = new CompositeDisposable();
        /// <summary>
        /// Signalled at the start of ClearStrategy; row builds still in flight stop on it through
        /// TakeUntil, so batches from an earlier load are dropped.
        /// </summary>
        private Subject<bool> ClearStrategySequence = new Subject<bool>();
        private bool _isRunning;
        private bool _isDataReady = true;
        private DashBoard _dashBoard;
        /// <summary>
        /// Assigned only at the end of the constructor, so UpdateDashBoard and IsEnabledAllSelected
        /// work only after construction has finished.
        /// </summary>
        private JalriLia.JalriLia _strategyManager;

        public bool AllSelected
        {
            get => _allSelectManager.IsAllSelected;
            set => _allSelectManager.IsAllSelected = value;
        }

        /// <summary>
        /// True only when the cloned strategy exists, is Trading or Idle, and the select manager
        /// also allows select-all; a missing strategy gives false.
        /// </summary>
        public bool IsEnabledAllSelected
        {
            get
            {
                bool result = false;
                if (_strategyManager.GetClonedStrategy(_strategyID) != null)
                {
                    result = _strategyManager.GetClonedStrategy(_strategyID).State == StrategyState.Trading
                          || _strategyManager.GetClonedStrategy(_strategyID).State == StrategyState.Idle;
                }
                return result && _allSelectManager.IsEnabledAllSelect;
            }
        }



        public SymbolProfitColumns Columns { get; set; }
        public ListCollectionView Collection { get; private set; }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Set returns true only when the value actually changes, so restoring identical
                // text raises no SearchTextChanged.
                if (base.Set(ref _searchText, value))
                {
                    this.SearchTextChanged?.Invoke(this, new SearchChangeEventArgs()
                    {
                        SearchText = value
                    });
                }
            }
        }

        #endregion Relay Command
        #region Public Property

        public AllSelectManager<SymbolProfitRow> AllSelectManager => _allSelectManager;

        public bool IsDataReady
        {
            get => _isDataReady;
            set => Set(ref _isDataReady, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => Set(ref _isRunning, value);
        }

        public DashBoard DashBoard
        {
            get => _dashBoard;
            set
            {
                _dashBoard = value;
                RaisePropertyChanged("DashBoard");
            }
        }

        /// <summary>
        /// Backing list for Collection; every add, clear and remove goes through this class.
        /// </summary>
        private RangedObservableCollection<SymbolProfitRow> Rows { get; } = new RangedObservableCollection<SymbolProfitRow>();
        /// <summary>
        /// Value-change IDs whose symbol had no row yet; they are retried after each batch is
        /// appended and cleared by ClearStrategy.
        /// </summary>
        private List<ProfitDetailID> _waitingProfitIDs = new List<ProfitDetailID>();

        public RelayCommand StopSelectedCommand
        {
            get
            {
                return _stopSelected = _stopSelected ?? new RelayCommand(() =>
                {
                    // ToArray takes a snapshot of the selected, stoppable rows before StopRows
                    // runs, so later selection changes don't alter the set.
                    StopRows(_allSelectManager.SelectedItems.Where(r => r.IsStopEnabled).ToArray());
                }, false);
            }
        }

        public RelayCommand RestartSelectedCommand
        {
            get
            {
                return _restartSelected = _restartSelected ?? new RelayCommand(() =>
                {
                    // The snapshot matters here because RestartRows deselects every row before
                    // reading this set.
                    RestartRows(_allSelectManager.SelectedItems.Where(r => r.IsRestartEnabled).ToArray());
                }, false);
            }
        }

        private RelayCommand _addSymbolCommand;

        public RelayCommand AddSymbolCommand
        {
            get
            {
                // Raising CanExecuteChanged on every read makes bindings re-query CanAddSymbol
                // against the current strategy state; the first read only creates the command.
                _addSymbolCommand?.RaiseCanExecuteChanged();
                return _addSymbolCommand = _addSymbolCommand ?? new RelayCommand(AddSymbol, CanAddSymbol, false);
            }
        }

        private void AddSymbol()
        {
            CustomPositionUtility.AddSymbolWhileExecuting(_strategyID);
        }

        /// <summary>
        /// Allows adding only while the strategy is Trading; Idle does not qualify here, unlike
        /// IsEnabledAllSelected.
        /// </summary>
        private bool CanAddSymbol()
        {
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyID);
            if (strategy == null)
            {
                Logger.LogManager.Error("strategy null");
                return false;
            }
            if (strategy.State != StrategyState.Trading)
            {
                return false;
            }
            return true;
        }

        private RelayCommand _columnEditCommand;

        public RelayCommand ColumnEditCommand
        {
            get
            {
                return _columnEditCommand = _columnEditCommand ?? new RelayCommand(() =>
                {
                    this.EditColumnEvent?.Invoke();
                }, false);
            }
        }

        #endregion Public Property

        public event EditColumnEventHandler EditColumnEvent;

        /// <summary>
        /// Switches without restoring saved filters; the given save handler discards what it
        /// receives.
        /// </summary>
        public void ChangeStrategy(string strategyID)
        {
            ChangeStrategy(strategyID, null, i => { });
        }

        /// <summary>
        /// Order matters: old subscriptions are disposed first so they stop touching Rows, and
        /// _argsSaver runs before _strategyID changes so the previous strategy's settings reach its
        /// own handler. Saved args are restored after the row subscription starts, and then a new
        /// saver bound to saveHandler is installed.
        /// </summary>
        public void ChangeStrategy(string strategyID, SymbolProfitInitializeArgs newArgs, Action<SymbolProfitInitializeArgs> saveHandler)
        {
            _changeStrategyDisposer.Dispose();
            _changeStrategyDisposer = new CompositeDisposable();
            _argsSaver();
            _strategyID = strategyID;
            IsRunning = _profitService.IsStrategyRunning(strategyID);
            HandleProfitSubscription(strategyID);
            // Per-state counts feed the execute-state filter entries; each setter ignores its
            // argument and takes the count from the event, and StateAllData receives the total.
            _profitService.GetStateCountSequence(strategyID).ObserveOnDispatcher().Subscribe(e =>
            {
                var data = Filters.ExecuteState;
                data.SetEnum(ProfitExecuteState.Error, _ => e.Error);
                data.SetEnum(ProfitExecuteState.Executing, _ => e.Executing);
                data.SetEnum(ProfitExecuteState.Preparing, _ => e.Preparing);
                data.SetEnum(ProfitExecuteState.Stop, _ => e.Stop);
                data.StateAllData = e.Total;
            }).DisposeBy(_changeStrategyDisposer);
            if (newArgs != null)
            {
                SearchText = newArgs.SearchText;
                Filters.ExecuteState.Index = newArgs.ExecuteStateIndex;
                Filters.TradeState = newArgs.TradeState;
            }
            _argsSaver = () =>
            {
                var args = new SymbolProfitInitializeArgs()
                {
                    SearchText = SearchText,
                    ExecuteStateIndex = Filters.ExecuteState.Index,
                    TradeState = Filters.TradeState
                };
                saveHandler?.Invoke(args);
            };
            UpdateDashBoard();
        }

        public void Dispose()
        {
            // Clears the service hook first, then disposes lifetime and per-strategy
            // subscriptions.
            _profitService.StopSelectedSymbol = null;
            _disposer.Dispose();
            _changeStrategyDisposer.Dispose();
        }

        /// <summary>
        /// Only the row's symbol ID is trimmed, and the comparison is case-sensitive: a row "AB "
        /// matches an incoming "AB", but a row "AB" does not match "AB ".
        /// </summary>
        private static bool MatchRow(SymbolProfitRow row, ProfitDetailID id)
        {
            var matchStrategy = row.ID.StrategyID.Equals(id.StrategyID);
            var matchSymbol = row.ID.SymbolID.Trim().Equals(id.SymbolID);
            return matchStrategy && matchSymbol;
        }

        /// <summary>
        /// Attaches the row to the select manager on the first value of IsStopEnabledSequence.
        /// RowIDList keys the rows by SymbolID, so a symbol that is already listed is never
        /// attached twice. Both subscriptions belong to row.Disposer and end when the row is
        /// disposed.
        /// </summary>
        private void HandleRowSelected(SymbolProfitRow row)
        {
            var rowDisposer = row.Disposer;
            var localEnabledDisposer = Disposable.Empty;
            row.IsStopEnabledSequence.Subscribe(enabled =>
            {
                if (!_allSelectManager.RowIDList.Contains(row.SymbolID))
                {
                    localEnabledDisposer = _allSelectManager.Attach(row);
                    _allSelectManager.RowIDList.Add(row.SymbolID);
                }
            }).DisposeBy(rowDisposer);
            Disposable.Create(() =>
            {
                localEnabledDisposer = null;
            }).DisposeBy(rowDisposer);
        }

        /// <summary>
        /// The row takes the current _strategyID. Filtered is recomputed each time a filter-related
        /// property changes or a new predicate arrives, and StartWith(true) makes it evaluate as
        /// soon as the first predicate is available.
        /// </summary>
        private SymbolProfitRow GenerateRow(ISymbolProfitData data)
        {
            var id = new ProfitDetailID()
            {
                SymbolID = data.SymbolID,
                StrategyID = _strategyID
            };
            var row = new SymbolProfitRow(_profitService, this, AllSelected, id);
            row.AssignedFrom(data);
            row.FilterRelatedPropertyNotifySequence.StartWith(true).CombineLatest(_filterSequence, (_, f) => f).Subscribe(filter =>
            {
                var filtered = filter(row);
                row.Filtered = filtered;
            }).DisposeBy(row.Disposer);
            return row;
        }

        /// <summary>
        /// Fetches fresh data for the ID from the service and copies it into the existing row.
        /// </summary>
        private void AssignRow(ProfitDetailID id, SymbolProfitRow targetRow)
        {
            var targetStatus = targetRow.Status;
            var data = _profitService.UpdateSymbolProfit(id);
            targetRow.AssignedFrom(data);
            var status = data.Status;
        }

        /// <summary>
        /// A change for a symbol whose row is still being built is queued, so
        /// HandleProfitSubscription can apply it after the batch lands.
        /// </summary>
        private void ProcessNewID(ProfitDetailID searchingID)
        {
            var targetRow = Rows.FirstOrDefault(r => MatchRow(r, searchingID));
            if (targetRow != null)
            {
                AssignRow(searchingID, targetRow);
                return;
            }
            _waitingProfitIDs.Add(searchingID);
        }

        /// <summary>
        /// Used for queued IDs; if the row still isn't there, the ID is dropped when the queue is
        /// cleared.
        /// </summary>
        private void ProcessWaitingNewID(ProfitDetailID searchingID)
        {
            var targetRow = Rows.FirstOrDefault(r => MatchRow(r, searchingID));
            if (targetRow != null)
            {
                AssignRow(searchingID, targetRow);
            }
        }

        /// <summary>
        /// The clear signal goes out even when Rows is empty, so pending builds are cancelled. The
        /// early return also skips resetting the state counts.
        /// </summary>
        private void ClearStrategy()
        {
            ClearStrategySequence.OnNext(true);
            if (!Rows.Any())
            {
                return;
            }

            _allSelectManager.Clear();

            var disposingRows = Rows.ToArray();
            Rows.Clear();
            _waitingProfitIDs.Clear();

            // Rows are disposed on the thread pool after leaving the collection, so releasing
            // their subscriptions does not block the UI thread.
            Task.Run(() =>
            {
                foreach (var row in disposingRows)
                {
                    row.Dispose();
                }
            });

            foreach (var item in Filters.ExecuteState.Entries)
            {
                item.Data = 0;
            }
        }

        /// <summary>
        /// Re-reads every row from the service and deselects it, then resets the select manager and
        /// the dashboard.
        /// </summary>
        private void ReloadStrategy()
        {
            foreach (var row in Rows)
            {
                AssignRow(row.ID, row);
                row.IsSelected = false;
            }
            var strategy = _strategyManager.GetClonedStrategy(_strategyID);

            if (strategy != null)
            {
                if (strategy.State != StrategyState.Trading)
                {
                    foreach (var row in Rows)
                    {
                        var rowDisposer = row.Disposer;
                        var localEnabledDisposer = Disposable.Empty;
                        row.IsStopEnabledSequence.Subscribe(enabled =>
                        {
                            localEnabledDisposer.Dispose();
                            localEnabledDisposer = Disposable.Empty;
                        }).DisposeBy(rowDisposer);
                        Disposable.Create(() =>
                        {
                            localEnabledDisposer = null;
                        }).DisposeBy(rowDisposer);
                    }
                }
            }

            // Clear and then RefreshAllSelectedOnly recompute the select-all state after the
            // per-row deselection above.
            _allSelectManager.Clear();
            _allSelectManager.RefreshAllSelectedOnly();
            UpdateDashBoard();
        }

        /// <summary>
        /// Builds the ID under the current strategy; the row is updated now or queued until its
        /// batch arrives.
        /// </summary>
        private void ProfitChange(string symbolID)
        {
            var id = new ProfitDetailID()
            {
                StrategyID = _strategyID,
                SymbolID = symbolID
            };
            ProcessNewID(id);
            UpdateDashBoard();
        }

        /// <summary>
        /// Convert.ToInt32 rounds the day profit to the nearest integer, with halves going to the
        /// even value. Signed filled positions are summed by sign: fills of +3, -2 and +1 give long
        /// 4, short -2 and net 2. The short amount is negated, so 500 becomes -500, and NetAmount
        /// adds long and short. When no profit data exists, a fresh DashBoard replaces the old one,
        /// so every value, including the Profit just written, starts over.
        /// </summary>
        private void UpdateDashBoard()
        {
            this.DashBoard.Profit = Convert.ToInt32(_strategyManager.ProfitManager.GetStrategyDayProfit(_strategyID));

            var profit = _strategyManager.ProfitManager.GetStrategyProfitRef(_strategyID);
            int long_position = 0;
            int short_position = 0;

            if (profit == null || profit.SymbolProfitDetail == null)
            {
                this.DashBoard = new DashBoard() { };
            }
            else
            {
                foreach (KeyValuePair<string, SymbolProfit> kvp in profit.SymbolProfitDetail)
                {
                    var positions = kvp.Value.ProfitData.RealtimeFilled;

                    if (positions >= 0)
                    {
                        long_position += positions;
                    }
                    else
                    {
                        short_position += positions;
                    }
                }

                this.DashBoard.LongPosition = long_position;
                this.DashBoard.ShortPosition = short_position;
                this.DashBoard.LongAmount = profit.StrategyStatementData.PositionAmount_Long;
                this.DashBoard.ShortAmount = (-1) * profit.StrategyStatementData.PositionAmount_Short;
                this.DashBoard.NetPosition = long_position + short_position;
                this.DashBoard.NetAmount = this.DashBoard.LongAmount + this.DashBoard.ShortAmount;
            }
        }

        /// <summary>
        /// onlyOne picks both the message and the handler. A single stop leaves AllSelected alone,
        /// while a multi-row stop clears it. Callers pass arrays because stopRows is enumerated
        /// several times.
        /// </summary>
        private void StopRows(IEnumerable<SymbolProfitRow> stopRows)
        {
            var onlyOne = stopRows.Count() == 1;

            var isRealDeal = _profitService.IsEnabledRealDeal(_strategyID);
            Action<bool> handleSingle = (isCancelEntrust) =>
            {
                var ids = stopRows.Select(i => i.ID);
                _profitService.StopSymbol(ids.First(), isCancelEntrust);
            };
            Action<bool> handleAny = (isCancelEntrust) =>
            {
                var ids = stopRows.Select(i => i.ID);
                _profitService.StopSymbol(ids, isCancelEntrust);
                AllSelected = false;
            };
            string message = onlyOne
                ? string.Format(Properties.Resources.StopSingleSymbolMessage, stopRows.First().SymbolName)
                : string.Format(Properties.Resources.StopSymbolsMessage, stopRows.Count());

            (isRealDeal ?
                new Action<string, Action<bool>>((msg, handle) =>
                {
                    var result = _profitService.YesNoCancel(msg, Properties.Resources.StopSymbolTitle, Properties.Resources.StopSymbolYesNoDescription);
                    switch (result)
                    {
                        case YesNoCancelEnum.Yes:
                            handle(true);
                            break;
                        case YesNoCancelEnum.No:
                            handle(false);
                            break;
                        case YesNoCancelEnum.Cancel:
                            break;
                    }
                }) :
                new Action<string, Action<bool>>((msg, handle) =>
                {
                    if (_profitService.YesOrNo(message, Properties.Resources.StopSymbolTitle))
                        handle(false);
                }))(message, onlyOne ? handleSingle : handleAny);
        }

        /// <summary>
        /// Deselects all rows, then sends the symbol IDs joined by commas, so rows A and B produce
        /// "A,B".
        /// </summary>
        private void RestartRows(IEnumerable<SymbolProfitRow> restartRows)
        {
            foreach (var row in Rows)
            {
                row.IsSelected = false;
            }

            var symbolIDList = restartRows.Select(r => r.SymbolID);
            string symbols = string.Join(",", symbolIDList.ToArray());

            CustomPositionUtility.ModifyPositionWhileExecuting(_strategyID, symbols, true);
        }

        /// <summary>
        /// Maps each search text to a predicate. Blank or whitespace text accepts everything;
        /// otherwise a row matches when its SymbolName or SymbolID contains the text, ignoring
        /// case, so "ab" matches "xABy".
        /// </summary>
        private IObservable<Predicate<ISymbolProfitData>> SearchBoxInitialize()
        {
            var searchTextSequence = this.ObservePropertyWithInitial(vm => vm.SearchText, "SearchText");
            var searchSequence = searchTextSequence.Throttle(SearchDelay).ObserveOnDispatcher();
            return searchTextSequence.Select<string, Predicate<ISymbolProfitData>>(result =>
            {
                Predicate<ISymbolProfitData> f = null;
                if (string.IsNullOrWhiteSpace(result))
                {
                    f = _ => true;
                }
                else
                {
                    f = (ISymbolProfitData r) =>
                    {
                        return r.SymbolName.IndexOf(result, StringComparison.OrdinalIgnoreCase) >= 0
                            || r.SymbolID.IndexOf(result, StringComparison.OrdinalIgnoreCase) >= 0;
                    };
                }
                return f;
            });
        }

        /// <summary>
        /// Combines the select filters and the search predicate so that a row passes only when both
        /// accept it.
        /// </summary>
        private void HandleCollectionView()
        {
            var searchSequence = SearchBoxInitialize();
            var newFilterSequence = Filters.FilterSequence.CombineLatest(searchSequence, (selectFilter, searchFilter) =>
            {
                return new Predicate<ISymbolProfitData>(r =>
                {
                    return selectFilter(r) && searchFilter(r);
                });
            });

            // Later values are published and connected at once, so they are shared through one
            // subscription. Take(1) gives each subscriber the first combined value before those
            // shared values.
            var subject = newFilterSequence.Skip(1).Publish();
            subject.Connect();
            _filterSequence = newFilterSequence.Take(1).Concat(subject).Do(i =>
            {
            });

            _filterSequence.Subscribe(filter =>
            {
                // Rows are refiltered inside ExecuteWithoutRefresh, so the select manager
                // recomputes once rather than once per row.
                _allSelectManager.ExecuteWithoutRefresh(() =>
                {
                    foreach (var row in Rows)
                    {
                        var filtered = filter(row);
                        row.Filtered = filtered;
                    }
                });
            }).DisposeBy(_disposer);

            // Live filtering on Filtered hides or shows a row as soon as its flag changes, without
            // a manual Refresh.
            if (Collection.CanChangeLiveFiltering)
            {
                Collection.LiveFilteringProperties.Add("Filtered");
                Collection.Filter = o => ((SymbolProfitRow)o).Filtered;
            }

            Columns = new SymbolProfitColumns();

            Columns.Manager.ComparerSequence.Subscribe(comparer =>
            {
                // Each new column comparer becomes the view's sort order.
                Collection.CustomSort = comparer;
            }).DisposeBy(_disposer);

            //Update SelectAll CheckBox
            _filterSequence.Subscribe(_ =>
            {
                AllSelected = false;
            }).DisposeBy(_disposer);

            //IsLiveFiltering
            IsLoadingSequence.DistinctUntilChanged().Where(_ => Collection.CanChangeLiveFiltering).Subscribe(isLoading =>
            {
                Collection.IsLiveFiltering = !isLoading;
            }).DisposeBy(_disposer);

            //IsLiveSorting
            IsLoadingSequence.DistinctUntilChanged().Where(_ => Collection.CanChangeLiveSorting).Subscribe(isLoading =>
            {
                Collection.IsLiveSorting = !isLoading;
                if (!isLoading)
                    Collection.Refresh();
            }).DisposeBy(_disposer);
        }

        /// <summary>
        /// Two background tasks run one after the other through Concat. The first reads the current
        /// comparer and predicate, sorts the passing items and builds at most 50 rows. The second
        /// builds the non-passing items plus the rest. With 120 items of which 100 pass, batches of
        /// 50 and 70 result. The second task reads variables set by the first, which is why the
        /// order matters. IsDataReady becomes true after the second batch, even when it is empty,
        /// and only non-empty batches are emitted.
        /// </summary>
        private IObservable<IList<SymbolProfitRow>> BuildRows(IEnumerable<ISymbolProfitData> data)
        {
            IsDataReady = false;

            Func<IEnumerable<ISymbolProfitData>, IList<SymbolProfitRow>> dataToRows = inputData => inputData.Select(i => GenerateRow(i)).ToArray();

            Comparer<ISymbolProfitData> comparer = null;
            Predicate<ISymbolProfitData> filter = null;
            ISymbolProfitData[] filtered = null;
            IEnumerable<ISymbolProfitData> nonFiltered = null;

            var partialBuildRows = Observable.FromAsync(() => Task.Run((Func<IList<SymbolProfitRow>>)(() =>
             {
                 comparer = Columns.Manager.ComparerSequence.Initial();
                 filter = _filterSequence.Initial();
                 filtered = data.Where(i => filter.Invoke(i)).OrderBy(i => i, comparer).ToArray();
                 nonFiltered = data.Where(i => !filter.Invoke(i));
                 var partialRow = filtered.Take(50); // 描繪較少的前幾筆後，再描繪全部保持流暢。
                 return dataToRows(partialRow);
             })));

            var remainingRows = Observable.FromAsync(() => Task.Run((Func<IList<SymbolProfitRow>>)(() =>
             {
                 var remaining = nonFiltered.Concat(filtered.Skip(50));
                 return dataToRows(remaining);
             })));
            var full = partialBuildRows.Concat(remainingRows.Do(i => { IsDataReady = true; })).ObserveOnDispatcher().Do(i => { });
            return full.Where(i => i.Any());
        }

        /// <summary>
        /// Clears first, so the new subscription never sees its own clear signal. Concat processes
        /// batches from successive add notifications strictly in order.
        /// </summary>
        private void HandleProfitSubscription(string strategyID)
        {
            ClearStrategy();
            _profitService.GetSymbolProfitAddSequence(strategyID).Do(_ =>
            {
            }).Select(data => BuildRows(data).TakeUntil(ClearStrategySequence)).Concat().Where(rows => rows.Any()).Subscribe(rows =>
                {
                    // Loading is flagged, rows are attached without per-row select refreshes, and
                    // then the rows are appended. Queued value changes are retried now that their
                    // rows may exist, and the queue is emptied before loading is flagged off.
                    IsLoadingSequence.OnNext(true);
                    _allSelectManager.ExecuteWithoutRefresh(() =>
                    {
                        foreach (var row in rows)
                        {
                            HandleRowSelected(row);
                        }
                    });
                    Rows.AddRange(rows);
                    foreach (var id in _waitingProfitIDs)
                    {
                        ProcessWaitingNewID(id);
                    }
                    _waitingProfitIDs.Clear();
                    IsLoadingSequence.OnNext(false);
                }).DisposeBy(_changeStrategyDisposer);
        }

        /// <summary>
        /// Parameterless constructor: runs on the design-time service and loads a strategy with the
        /// ID "Test".
        /// </summary>
        public SymbolProfitViewModel() : this(new DesignStrategyProfitService())
        {
            ChangeStrategy("Test", null, i => { });
        }

        private void InitializeAllSelectManager()
        {
            // Tells AllSelectManager how to read and write a row's selection and filter state and
            // where to observe changes to them.
            var itemFactory = new SelectableItemFactory<SymbolProfitRow>()
            {
                IsFilteredGetter = i => i.Filtered,
                IsSelectedGetter = i => i.IsSelected,
                IsSelectedNotifySequence = i => i.IsSelectedNotifySequence,
                IsSelectedSetter = (i, v) => i.IsSelected = v,
                IsFilteredNotifySequence = i => i.FilteredNotifySequence,
            };

            _allSelectManager = new AllSelectManager<SymbolProfitRow>(itemFactory);

            _allSelectManager.DisposeBy(_disposer);

            // Forwards the manager's state changes as property notifications so bindings on
            // AllSelected and IsEnabledAllSelected refresh.
            _allSelectManager.IsAllSelectedSequence.Subscribe(i => RaisePropertyChanged(() => this.AllSelected)).DisposeBy(_disposer);
            _allSelectManager.IsEnabledAllSelectSequence.Subscribe(i => RaisePropertyChanged(() => this.IsEnabledAllSelected)).DisposeBy(_disposer);
        }

        /// <summary>
        /// The select manager and Collection must exist before HandleCollectionView, which
        /// subscribes against both. The service subscriptions compare against _strategyID when each
        /// event arrives, so they follow ChangeStrategy without being re-subscribed. All service
        /// events except state changes are marshalled to the dispatcher.
        /// </summary>
        public SymbolProfitViewModel(IStrategyProfitService service)
        {
            _profitService = service;
            InitializeAllSelectManager();

            Collection = CollectionViewSource.GetDefaultView(Rows) as ListCollectionView;
            HandleCollectionView();

            _profitService.StrategyStateChanged.Where(i => i.ID == _strategyID).Select(i => i.IsRunning).DistinctUntilChanged().Subscribe(isRunning =>
            {
                IsRunning = isRunning;
            }).DisposeBy(_disposer);

            _profitService.ClearStrategyProfit.Where(i => i == _strategyID).ObserveOnDispatcher().Subscribe(_ =>
            {
                ClearStrategy();
            }).DisposeBy(_disposer);

            _profitService.ReloadStrategyProfit.Where(i => i == _strategyID).ObserveOnDispatcher().Subscribe(_ =>
            {
                ReloadStrategy();
            }).DisposeBy(_disposer);

            _profitService.SymbolProfitValueChange.Where(i => i.SymbolID != null).Where(i => i.StrategyID == _strategyID).Select(i => i.SymbolID).ObserveOnDispatcher().Subscribe(id =>
            {
                ProfitChange(id);
            }).DisposeBy(_disposer);

            _disposer.Add(Filters);

            this.DashBoard = new DashBoard();
            _strategyManager = JalriLia.JalriLia.Instance;
        }

        /// <summary>
        /// Same state test as IsEnabledAllSelected, but it logs when the strategy is missing and
        /// ignores the select manager.
        /// </summary>
        public bool IsStrategyExecutingORWaiting()
        {
            var strategy = JalriLia.JalriLia.Instance.GetClonedStrategy(_strategyID);
            if (strategy == null)
            {
                Logger.LogManager.Error("strategy null");
                return false;
            }
            return strategy.State == StrategyState.Trading || strategy.State == StrategyState.Idle;
        }

        public event SearchChangeEventHandler SearchTextChanged;

        /// <summary>
        /// Disposes the row's subscriptions before removing it from the view; the RowIDList entry
        /// stays.
        /// </summary>
        public void Remove(SymbolProfitRow row)
        {
            row.Dispose();
            Rows.Remove(row);
        }

        /// <summary>
        /// Stop a Row.
        /// </summary>
        /// <param name="row"></param>
        public void Stop(SymbolProfitRow row)
        {
            StopRows(new SymbolProfitRow[] { row });
        }

        /// <summary>
        /// ReStart a Row.
        /// </summary>
        /// <param name="row"></param>
        public void Restart(SymbolProfitRow row)
        {
            // Restarts through the row itself, not through the comma-joined path that RestartRows
            // uses.
            row.ModifyPosition(true);
        }
    }
}
