/*
 * Keeps a checkable list that holds "select all" items consistent with its real items. For each
 * item list the container emits, Handle disposes the previous StateObject and creates a new one.
 * Selections from the container are passed to that StateObject's Accept. Accept works out which
 * real items are selected and publishes the selection to export through a replaying subject: the
 * whole list, select-all items included, when every real item is selected, or just the selected
 * real items otherwise. That export sequence is switched into container.ChangeItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Disposables;

using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;

namespace CyleRix.Utility.XamlExtension.ComboCheckedSelectAll {
    public class SelectAllStrategy<T> : ISelectAllStrategy<T>
        where T : IItem {
        private class StateObject : IDisposable {
            CompositeDisposable _disposer = new CompositeDisposable();
            Subject<IList<T>> _exportSubject = new Subject<IList<T>>(); 

            ReentrantObject _acceptReentrant = new ReentrantObject();

            IList<T> _allItems;
            IList<T> _allRealItems;
            IList<T> _selectedRealItems;
            IList<T> _selectedItems;

            bool IsAll(IList<T> realItems) {
                return realItems.ToHashSet().SetEquals(_allRealItems);
            }

            bool IsEmpty(IList<T> realItems) {
                return !realItems.Any();
            }

            /// <summary>
            /// Items {All, A, B}, nothing selected. Checking A exports {A}, and then checking B
            /// exports {All, A, B}. From that point, unchecking A exports {B}, while unchecking All
            /// instead exports {}. The reentrancy guard drops any call made while one is running,
            /// for example one triggered from an export subscriber.
            /// </summary>
            public void Accept(IList<T> newItems) {
                _acceptReentrant.Do(() =>
                {
                    if (newItems.ToHashSet().SetEquals(_selectedItems)) {
                        return;
                    }

                    var prevSelectSet = _selectedItems.Except(newItems);
                    var currSelectSet = newItems.Except(_selectedItems);

                    // These are the items that changed state in either direction; only their kind
                    // decides which branch runs.
                    var changeItems = new[] { currSelectSet, prevSelectSet }.SelectMany(i => i).ToArray();
                    void normalUpdateAction()
                    {
                        var isSelectAll = _selectedRealItems.ToHashSet().SetEquals(_allRealItems);
                        _selectedItems = isSelectAll ? _allItems : _selectedRealItems;
                        _exportSubject.OnNext(_selectedItems);
                    }

                    // When only select-all items changed, selecting all real items or none follows
                    // from whether a select-all item is now present. Changes that mix both kinds
                    // fall through both branches and are ignored.
                    if (changeItems.Any(i => i.IsSelectAll)) {
                        if (changeItems.All(i => i.IsSelectAll)) {
                            var isSelectAll = newItems.Any(i => i.IsSelectAll);
                            _selectedRealItems = isSelectAll ? _allRealItems : new T[0];
                            normalUpdateAction();
                            return;
                        }
                    }

                    // When only real items changed, the real items in newItems become the
                    // selection. normalUpdateAction then adds or drops the select-all items
                    // depending on whether every real item is selected.
                    if (changeItems.Any(i => !i.IsSelectAll)) {
                        if (changeItems.All(i => !i.IsSelectAll)) {
                            var count = newItems.Where(i => !i.IsSelectAll).ToArray();
                            var isSelectAll = _allRealItems.ToHashSet().SetEquals(count);

                            _selectedRealItems = count;
                            normalUpdateAction();
                        }
                    }
                });
            }

            public StateObject(IList<T> allItems, Action<IList<T>> exportFunction) {
                // Replay(1) is connected at once, so the initial empty selection is buffered and a
                // subscriber arriving later still receives the latest export.
                var publish = _exportSubject.Replay(1);
                publish.Connect().DisposeBy(_disposer);

                _allItems = allItems;
                _allRealItems = allItems.Where(i => !i.IsSelectAll).ToArray();
                _selectedRealItems = new T[0];
                _selectedItems = new T[0];
                _exportSubject.OnNext(_selectedRealItems);

                ExportSequence = publish;
            }

            public void Dispose() {
                _disposer.Dispose();
            }

            public IObservable<IList<T>> ExportSequence { get; }
        }

        public IDisposable Handle(ISelectAllContainer<T> container) {


            var disposer = new CompositeDisposable();

            var connector = new BrideMex.Utilities.MVVM.CompositeConnector();

            IDisposable prevDisposer = Disposable.Empty;
            Disposable.Create(() =>
            {
                prevDisposer.Dispose();
            }).DisposeBy(disposer);

            // Each new item list disposes the StateObject made for the previous list before
            // replacing it. The disposer registered above disposes the last one.
            IObservable<StateObject> stateObjectSequence = container.ItemListSequence.Select((itemList) =>
            {
                prevDisposer.Dispose();

                var newDispoable = new StateObject(itemList, container.ChangeItems);
                prevDisposer = newDispoable;
                return newDispoable;
            }).Publish().Connect(connector);

            stateObjectSequence
            .Select(i => i.ExportSequence)
            .Switch().Subscribe(i => container.ChangeItems(i)).DisposeBy(disposer);

            // Each selection is paired with the StateObject current when it arrived. Switch drops
            // the older pairing once a new list arrives, so selections reach only the newest
            // StateObject.
            stateObjectSequence
            .Select(stateObject => new[] { container.SelectedItemsSequence.Do(_ => { }) }
                .Merge()
                .Select(r => (r, stateObject))
            )
            .Switch()
            .Publish()
            .Connect(connector)
            .Subscribe(e => {
                var (r, stateObject) = e;
                stateObject.Accept(r);
            }).DisposeBy(disposer);

            connector.Connect().DisposeBy(disposer);
            return disposer;
        }
    }

    internal class ReentrantObject {
        public bool IsReentrant { get; private set; }

        /// <summary>
        /// Runs action only if no call is already in progress. If action throws, the flag stays
        /// set, so every later call does nothing.
        /// </summary>
        public void Do(Action action) {
            if (this.IsReentrant) {
                return;
            }
            this.IsReentrant = true;
            action();
            this.IsReentrant = false;
        }
    }

    internal static class Extension {
        public delegate TOut CombineHandler<T, TOut>(T Current, T Prev);

        /// <summary>
        /// Scan keeps the (current, previous) pair. For a source 1, 2, 3 the results are select(1),
        /// combine(2, 1) and combine(3, 2).
        /// </summary>
        public static IObservable<TOut> WithPrev<T, TOut>(
            this IObservable<T> source,
            Func<T, TOut> selectFunction,
            CombineHandler<T, TOut> combineFunction
        ) {
            return source
            .Scan(Tuple.Create(default(T), default(T)),
              (acc, current) => Tuple.Create(current, acc.Item1))
              .Select((v, i) => (v, IsFirst: i == 0))
              .Select(e => {
                  var (IsFirst, curr, prev) = (e.IsFirst, e.v.Item1, e.v.Item2);
                  if (IsFirst) {
                      return selectFunction(curr);
                  }
                  else {
                      return combineFunction(curr, prev);
                  }
              });
        }

        /// <summary>
        /// The flag is true for the first value and, after that, true whenever equalFunction
        /// reports the value differs from the one before.
        /// </summary>
        public static IObservable<(bool , T)> WithDictinct<T>(
            this IObservable<T> observable,
            CombineHandler<T,bool> equalFunction
        ) {
            return observable.WithPrev(i => (true , i), (curr, prev) => (!equalFunction(curr, prev), curr));
        }
    }

}
