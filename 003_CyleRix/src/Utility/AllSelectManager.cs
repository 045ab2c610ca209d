/*
 * Keeps a select-all state in step with a list of attached values, each wrapped by the factory
 * into an item whose selection and filter state are read through delegates. A selection change on
 * an item refreshes the derived state at once. A filter change is throttled and handled on the
 * dispatcher. A refresh works out whether select-all is possible, whether every filtered item is
 * selected, and the array of selected values, and the stop-all and execute-all button flags follow
 * from that array. Setting IsAllSelected pushes the value to each filtered item inside
 * ExecuteWithoutRefresh, so their notifications end in a single refresh.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using System.Reactive.Linq;

namespace CyleRix.Utility
{
    public class AllSelectManager<T> : ObservableObject, IDisposable
    {
        /// <summary>
        /// Items in attach order. Clear replaces this list with a new one instead of emptying it in
        /// place.
        /// </summary>
        private LinkedList<ISelectableItem<T>> _itemList = new LinkedList<ISelectableItem<T>>();
        private SelectableItemFactory<T> _factory;
        private IEnumerable<T> _selectedItems = Enumerable.Empty<T>();
        private Subject<bool> _isAllSelectedSequence = new Subject<bool>();
        private Subject<bool> _isEnabledAllSelectSequence = new Subject<bool>();
        private Subject<bool> _refreshAllSelectedOnlySequence = new Subject<bool>();

        private CompositeDisposable _disposer = new CompositeDisposable();
        private Subject<bool> _clearSequence = new Subject<bool>();
        /// <summary>
        /// While false, Refresh and RefreshAllSelectedOnly return at once. It starts true so the
        /// first Attach refreshes.
        /// </summary>
        private bool _isRefreshExecuted = true;
        /// <summary>
        /// Nothing in this class adds to this list. Clear empties it.
        /// </summary>
        public List<string> RowIDList = new List<string>();
        private bool _isAllSelected;
        private bool _isEnabledAllSelect;

        private bool _isShowExecuteAll;
        private bool _isShowStopAll;

        public AllSelectManager(SelectableItemFactory<T> factory)
        {
            _factory = factory;

            // A burst of filter changes becomes one signal after 3 ms with no new change. For
            // example, refiltering 200 rows gives one refresh, not 200.
            var refreshSignal = _refreshAllSelectedOnlySequence.Throttle(TimeSpan.FromMilliseconds(3));

            // StartWith gives the first subscription to the throttle, and each Clear switches to a
            // fresh one. A throttled refresh still pending from before the Clear is dropped. The
            // refresh then runs on the dispatcher thread.
            _clearSequence
                .StartWith(true)
                .Select(i => refreshSignal)
                .Switch()
                .ObserveOnDispatcher()
                .Subscribe(_ => RefreshAllSelectedOnly())
                .DisposeBy(_disposer);
        }

        /// <summary>
        /// Updates only the select-all flags, not SelectedItems. With no filtered items,
        /// IsEnabledAllSelect and IsAllSelected both become false.
        /// </summary>
        public void RefreshAllSelectedOnly()
        {
            if (!IsRefreshExecuted) return;

            var enabledItems = _itemList.Where(i => i.IsFiltered);
            IsEnabledAllSelect = enabledItems.Any();

            try
            {
                // Written to the field rather than the property because the setter would push the
                // value back to every item.
                _isAllSelected = this.IsEnabledAllSelect && enabledItems.All(i => i.IsSelected);
                _isAllSelectedSequence.OnNext(_isAllSelected);
                this.RaisePropertyChanged(() => this.IsAllSelected);
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Reached from every item selection change, from Attach and detach, and once when a batch
        /// from ExecuteWithoutRefresh ends.
        /// </summary>
        private void Refresh()
        {
            if (!IsRefreshExecuted) return;

            RefreshAllSelectedOnly();

            try
            {
                // ToArray builds a new array each time, so SelectedItems sees a different
                // reference and raises its notifications on every refresh.
                SelectedItems = _itemList.Where(i => i.IsSelected).Select(i => i.Value).ToArray();
            }
            catch (Exception)
            {

            }
        }

        private bool IsRefreshExecuted
        {
            get { return _isRefreshExecuted; }
            set
            {
                // Refresh runs only on a real change from false to true, which is what ends a
                // batch.
                if (this.Set(ref _isRefreshExecuted, value) && value) Refresh();
            }
        }
        public bool IsAllSelected
        {
            get { return _isAllSelected; }
            set
            {
                // The final Refresh after the batch recomputes _isAllSelected from the items. An
                // item whose setter ignores the value can therefore turn the flag back to false.
                if (this.Set(ref _isAllSelected, value))
                {
                    _isAllSelectedSequence.OnNext(value);
                    this.ExecuteWithoutRefresh(() =>
                    {
                        foreach (var item in _itemList.Where(i => i.IsFiltered))
                        {
                            item.IsSelected = value;
                        }
                    });
                }
            }
        }


        public bool IsShowStopAll
        {
            get { return _isShowStopAll; }
            set
            {
                this.Set(ref _isShowStopAll, value);
            }
        }
        public bool IsShowExecuteAll
        {
            get { return _isShowExecuteAll; }
            set
            {
                this.Set(ref _isShowExecuteAll, value);
            }
        }
        public bool IsEnabledAllSelect
        {
            get { return _isEnabledAllSelect; }
            set
            {
                if (this.Set(ref _isEnabledAllSelect, value))
                {
                    _isEnabledAllSelectSequence.OnNext(value);
                }
            }
        }
        public IEnumerable<T> SelectedItems
        {
            get
            {
                return _selectedItems;
            }
            private set
            {
                // Also raises SelectedItemCount and SelectOneOrMore, which are computed from this
                // collection.
                if (this.Set(ref _selectedItems, value))
                {
                    this.RaisePropertyChanged(() => this.SelectedItemCount);
                    this.RaisePropertyChanged(() => this.SelectOneOrMore);

                    //---暫停/執行全部按鍵顯示控制---
                    bool isExecutable = false, canStop = false;
                    // Only SymbolProfitRow values are counted. Any other T is skipped, and both
                    // buttons then stay hidden.
                    foreach (var item in _selectedItems)
                    {
                        var dataRow = item as CyleRix.StrategyProfit.ViewModel.SymbolProfitRow;
                        if (dataRow == null) continue;
                        if (dataRow.IsSelected && dataRow.IsStopEnabled)
                            canStop = true;
                        else if (dataRow.IsSelected && !dataRow.IsStopEnabled)
                            isExecutable = true;
                    }

                    if (!canStop && !isExecutable)
                    {
                        this.IsShowExecuteAll = this.IsShowStopAll = false;
                    }
                    else if (canStop && !isExecutable)
                    {
                        this.IsShowStopAll = true;
                        this.IsShowExecuteAll = false;
                    }
                    else if (!canStop && isExecutable)
                    {
                        this.IsShowStopAll = false;
                        this.IsShowExecuteAll = true;
                    }
                    else if (canStop && isExecutable)
                    {
                        this.IsShowStopAll = false;
                        this.IsShowExecuteAll = true;
                    }
                    //---暫停/執行全部按鍵顯示控制---
                }
            }
        }
        public int SelectedItemCount
        {
            get
            {
                return this.SelectedItems.Count();
            }
        }
        public bool SelectOneOrMore
        {
            get
            {
                return this.SelectedItemCount >= 1;
            }
        }
        public IObservable<bool> IsAllSelectedSequence
        {
            get
            {
                // StartWith reads the current value when a subscriber subscribes, so each
                // subscriber gets the state at that time and then later changes.
                return _isAllSelectedSequence.StartWith(() => this.IsAllSelected);
            }
        }
        public IObservable<bool> IsEnabledAllSelectSequence
        {
            get
            {
                return _isEnabledAllSelectSequence.StartWith(() => this.IsEnabledAllSelect);
            }
        }

        /// <summary>
        /// Refreshes are suppressed while the action runs, and the flag flip afterwards runs one
        /// Refresh. If the action throws, the flag stays false and later refreshes are skipped.
        /// </summary>
        public void ExecuteWithoutRefresh(Action action)
        {
            if (action == null) return;
            IsRefreshExecuted = false;
            action();
            IsRefreshExecuted = true;
        }

        /// <summary>
        /// The item's subscriptions are owned by its Disposer. Disposing the returned handle
        /// removes the item, ends those subscriptions and refreshes.
        /// </summary>
        public IDisposable Attach(T value)
        {
            var item = _factory.Create(value);

            item.IsSelectedNotifySequence
                .Subscribe(_ => Refresh())
                .DisposeBy(item.Disposer);

            item.IsFilteredNotifySequence
                .Subscribe(_ => _refreshAllSelectedOnlySequence.OnNext(true))
                .DisposeBy(item.Disposer);

            _itemList.AddLast(item);
            Refresh();

            return Disposable.Create(() =>
            {
                _itemList.Remove(item);
                item.Disposer.Dispose();
                Refresh();
            });
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }

        /// <summary>
        /// The OnNext comes first so a pending throttled refresh is discarded. The final Refresh in
        /// ExecuteWithoutRefresh then runs on the new, empty list, so SelectedItems becomes empty.
        /// </summary>
        public void Clear()
        {
            _clearSequence.OnNext(true);
            RowIDList.Clear();
            this.ExecuteWithoutRefresh(() =>
            {
                var oldItems = _itemList;
                foreach (var item in oldItems.Select(i => i.Disposer))
                {
                    item.Dispose();
                }
                _itemList = new LinkedList<ISelectableItem<T>>();
                // Only the old list is emptied on a thread-pool task. The field already points to
                // the new list.
                Task.Run(() =>
                {
                    oldItems.Clear();
                    oldItems = null;
                });
            });
        }
    }
}
