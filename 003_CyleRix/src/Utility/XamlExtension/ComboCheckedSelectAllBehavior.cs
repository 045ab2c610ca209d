/*
 * Adds a select-all entry to a CheckComboBox. Each ItemList value is wrapped into Item objects,
 * with one extra Item carrying SelectAllHeader, and those values become the box's ItemsSource.
 * Selections from the bound SelectedItems property and from the box's own SelectedItemsOverride
 * are mapped back to Item objects through a dictionary keyed by value. They reach a select-all
 * strategy together with the item list. When ChangeItems is called, the full set, header included,
 * goes to the box and only the real values go back to SelectedItems. Subscriptions added to
 * _disposer end on detach.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Xceed.Wpf.Toolkit;
using BrideMex.Utilities.MVVM;
using BrideMex.Utilities.Performance;
using CyleRix.Utility.XamlExtension.ComboCheckedSelectAll;

namespace CyleRix.Utility.XamlExtension
{
    /// <summary>
    /// All behavior is set up once in Initiailize, called from OnAttached, so nothing reacts to the
    /// properties before the behavior is attached to a box.
    /// </summary>
    internal class ComboCheckedSelectAllBehavior : Behavior<CheckComboBox>, IComboCheckedSelectAllBehavior
    {
        #region Property(DependencyProperty)

        private static object ItemListDefaultValue = null;
        public static readonly DependencyProperty
            ItemListProperty = DependencyProperty.Register(@"ItemList", typeof(object), typeof(ComboCheckedSelectAllBehavior), new PropertyMetadata(ItemListDefaultValue));

        public object ItemList
        {
            get { return GetValue(ItemListProperty); }
            set { SetValue(ItemListProperty, value); }
        }

        private static object SelectedItemsDefaultValue = null;
        /// <summary>
        /// Two-way by default, so the value written in the change action reaches the bound source
        /// without an explicit TwoWay mode.
        /// </summary>
        public static readonly DependencyProperty
            SelectedItemsProperty = DependencyProperty.Register(@"SelectedItems", typeof(object), typeof(ComboCheckedSelectAllBehavior), new FrameworkPropertyMetadata(SelectedItemsDefaultValue) { BindsTwoWayByDefault = true });

        public object SelectedItems
        {
            get { return GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        /// <summary>
        /// The header is read only when a new ItemList value arrives, so changing it alone does not
        /// rebuild the items.
        /// </summary>
        private static object SelectAllHeaderDefaultValue = null;
        public static readonly DependencyProperty
            SelectAllHeaderProperty = DependencyProperty.Register(@"SelectAllHeader", typeof(object), typeof(ComboCheckedSelectAllBehavior), new PropertyMetadata(SelectAllHeaderDefaultValue));

        public object SelectAllHeader
        {
            get { return GetValue(SelectAllHeaderProperty); }
            set { SetValue(SelectAllHeaderProperty, value); }
        }

        #endregion

        #region Property

        /// <summary>
        /// AssociatedObject is only set between attach and detach, so _box is usable only in that
        /// window.
        /// </summary>
        private CheckComboBox _box { get { return this.AssociatedObject; } }

        private CompositeDisposable _disposer = new CompositeDisposable();

        #endregion

        #region Method

        protected override void OnAttached()
        {
            base.OnAttached();
            // Called after base.OnAttached so that AssociatedObject, and therefore _box, is
            // already set.
            Initiailize();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            _disposer.Dispose();
        }

        private ISelectAllStrategy<Item> CreateStrategy()
        {
            return new SelectAllStrategy<Item>();
        }

        private void Initiailize()
        {
            // Writes done inside selectedReentrant.Do are bracketed so that the IsReentrant
            // filters below drop values arriving during those writes.
            var selectedReentrant = new ReentrantObject();
            // Published sequences register with this connector and are connected together at the
            // end of Initiailize, after every subscriber is attached, so none of them misses the
            // first ItemList value.
            var compositeConnector = new CompositeConnector();

            // ItemList
            var itemListSequenceRaw = this.PropertySequence(ItemListProperty, i => i.ItemList)
                .Select(itemListRaw =>
                {
                    // Throws if ItemList is not an IList; a typed list such as IList<int> is read
                    // as objects.
                    var itemList = ((System.Collections.IList)itemListRaw).Cast<object>();
                    // The header Item is appended last; ItemList [a, b] with header "All" gives
                    // Items a, b, All, where only All has IsSelectAll set.
                    return new[] { itemList.Select(v => new Item() { IsSelectAll = false, Value = v }),
                        new [] { SelectAllHeader }.Select(v => new Item() { IsSelectAll = true, Value = v }) }
                    .SelectMany(v => v)
                    .ToArray()
                    .ToIList();
                })
                .Publish()
                .Connect(compositeConnector);

            // ToDictionary throws if two Items share a value, for example a header equal to a list
            // entry, or if a value is null.
            var itemDictionarySequence = itemListSequenceRaw
                .Select(i => i.ToDictionary(v => v.Value, v => v));

            // SelectionChanged
            var selectedItemsSource = this.PropertySequence(SelectedItemsProperty, i => i.SelectedItems)
                .Where(i => !selectedReentrant.IsReentrant)
                .FromItemsSource();

            // This timer ticks every second while the behavior is attached. Its subscription is
            // added to _disposer.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .ObserveOnDispatcher()
                .Subscribe(_ => { if (_box.SelectedItemsOverride != null) { return; } if (SelectedItems != null) { return; } })
                .DisposeBy(_disposer);

            // Carries each collection written to the box, so the box-side sequence starts watching
            // that new collection.
            var selectedItemsNotifySubject = new Subject<object>();

            // ChangeSelectedItems
            var changeSelectedItemsAction = new Action<IList<Item>>(selected =>
            {
                // selectedArray keeps the header and realItems drops it; selected {a, All} puts
                // [a, All] in the box and [a] in SelectedItems.
                var selectedArray = selected.Select(i => i.Value).ToArray();
                var newCollection = new ObservableCollection<object>(selectedArray);

                var realItems = selected.Where(i => i.IsSelectAll == false).Select(i => i.Value).ToArray();

                selectedReentrant.Do(() =>
                {
                    // The box gets its collection before the subject is told, so the box-side
                    // sequence watches the collection the box now holds.
                    _box.SelectedItemsOverride = newCollection;

                    selectedItemsNotifySubject.OnNext(newCollection);
                    SelectedItems = realItems;
                });
            });

            // Starts from the box's current override, then follows each new collection;
            // FromItemsSource re-emits on CollectionChanged, so checks made in the box flow
            // through here.
            var selectedItemsSequenceRaw = Observable.Return<object>(_box.SelectedItemsOverride)
                .Merge(selectedItemsNotifySubject)
                .FromItemsSource()
                .Where(i => !selectedReentrant.IsReentrant);

            // Order and duplicates are ignored: [a, b] and [b, a, a] count as the same selection.
            var isSameSelection = new Func<IList<object>, IList<object>, bool>((l, r) =>
            {
                return l.ToHashSet().SetEquals(r);
            });

            // Each selected value is looked up in the latest item dictionary. A value that is not
            // in ItemList is skipped.
            var selectedItemsSequence = selectedItemsSource
                .DistinctUntilChanged(isSameSelection)
                .Merge(selectedItemsSequenceRaw)
                .WithLatestFrom(itemDictionarySequence, (rawSelected, dict) => (rawSelected.Where(i => dict.ContainsKey(i)).Select(i => dict[i]).ToArray().ToIList()));

            // Both sequences are published again so the strategy's subscribers share one upstream
            // subscription each.
            var strategyData = new SelectAllContainer()
            {
                ItemListSequence = itemListSequenceRaw.Publish().Connect(compositeConnector),
                SelectedItemsSequence = selectedItemsSequence.Publish().Connect(compositeConnector),
                ChangeItemsAction = changeSelectedItemsAction
            };

            // The box shows the raw values, header included, in ItemList order.
            itemListSequenceRaw
                .Subscribe(items =>
                {
                    var selectedItemsArray = items.Select(i => i.Value).ToArray();
                    _box.ItemsSource = selectedItemsArray;
                })
                .DisposeBy(_disposer);

            // The strategy subscribes before the connector is connected below, so it sees the
            // first list and selection.
            CreateStrategy().Handle(strategyData).DisposeBy(_disposer);

            compositeConnector.Connect().DisposeBy(_disposer);
        }

        /// <summary>
        /// Adapts the two sequences and the change action into the container the strategy works
        /// with.
        /// </summary>
        private class SelectAllContainer : ISelectAllContainer<Item>
        {
            public IObservable<IList<Item>> ItemListSequence { get; set; }
            public IObservable<IList<Item>> SelectedItemsSequence { get; set; }

            public Action<IList<Item>> ChangeItemsAction { get; set; }

            public void ChangeItems(IList<Item> items)
            {
                ChangeItemsAction(items);
            }
        }

        private class Item : IItem
        {
            public bool IsSelectAll { get; set; }
            public object Value { get; set; }
        }

        /// <summary>
        /// Opens its own window with a read-only text box and appends a count line for each list or
        /// selection. Both subscriptions share one counter, and the tenth message clears the text
        /// before it is written. Handle returns Disposable.Empty, so disposing its result does not
        /// end these subscriptions.
        /// </summary>
        private class DebugSelectAllStrategy : ISelectAllStrategy<Item>
        {
            private TextBox _box;
            private const int _maxMessageCount = 10;
            private int _msgCount = 0;
            private ISelectAllContainer<Item> _decorated;

            public DebugSelectAllStrategy()
            {
                _box = new TextBox()
                {
                    IsReadOnly = true,
                };

                var window = new Window()
                {
                    Content = new Viewbox()
                    {
                        Child = _box
                    }
                };

                window.Show();
            }

            public IDisposable Handle(ISelectAllContainer<Item> container)
            {
                container.SelectedItemsSequence.Subscribe(i =>
                {
                    string msg;

                    if (++_msgCount == _maxMessageCount)
                    {
                        _msgCount = 0;
                        _box.Text = "";
                    }

                    msg = $"Selected: ({i.Count})\n";
                    _box.Text += msg;
                });

                container.ItemListSequence.Subscribe(list =>
                {
                    string msg;

                    if (++_msgCount == _maxMessageCount)
                    {
                        _msgCount = 0;
                        _box.Text = "";
                    }

                    msg = $"List: ({list.Count})\n";
                    _box.Text += msg;
                });

                return Disposable.Empty;
            }
        }

        #endregion
    }
}
