/*
 * Builds ISelectableItem wrappers whose selection and filter state come from delegates set on the
 * factory. Each wrapped item reads the factory's delegate at every access, so changing a delegate
 * later also changes items created earlier. Without configuration, items are never selected,
 * ignore selection changes, never notify, and always count as filtered.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace CyleRix.Utility
{
    public class SelectableItemFactory<T>
    {
        /// <summary>
        /// Holds just the value, the factory and a new CompositeDisposable that the owner uses for
        /// subscriptions tied to this item.
        /// </summary>
        private class SelectableItem<T1> : ISelectableItem<T1>
        {
            private SelectableItemFactory<T1> _factory;
            private T1 _value;
            private CompositeDisposable _disposer;

            bool ISelectableItem<T1>.IsSelected
            {
                get { return _factory.IsSelectedGetter(_value); }
                set { _factory.IsSelectedSetter(_value, value); }
            }
            IObservable<bool> ISelectableItem<T1>.IsSelectedNotifySequence
            {
                get { return _factory.IsSelectedNotifySequence(_value); }
            }

            bool ISelectableItem<T1>.IsFiltered
            {
                get { return _factory.IsFilteredGetter(_value); }
            }
            IObservable<bool> ISelectableItem<T1>.IsFilteredNotifySequence
            {
                get { return _factory.IsFilteredNotifySequence(_value); }
            }

            T1 ISelectableItem<T1>.Value
            {
                get { return _value; }
            }


            CompositeDisposable ISelectableItem<T1>.Disposer
            {
                get { return _disposer; }
            }

            public SelectableItem(SelectableItemFactory<T1> factory, T1 value)
            {
                this._factory = factory;
                this._disposer = new CompositeDisposable();
                this._value = value;
            }

        }

        public Func<T, bool> IsSelectedGetter { get; set; } = _ => false;
        public Action<T, bool> IsSelectedSetter { get; set; } = (o, selected) => { };


        public Func<T, IObservable<bool>> IsSelectedNotifySequence { get; set; } = _ => Observable.Never<bool>();



        /// <summary>
        /// Defaults to true, so with no filter delegate every item takes part in select-all.
        /// </summary>
        public Func<T, bool> IsFilteredGetter { get; set; } = _ => true;
        public Func<T, IObservable<bool>> IsFilteredNotifySequence { get; set; } = _ => Observable.Never<bool>();
        public ISelectableItem<T> Create(T value)
        {
            return new SelectableItem<T>(this, value);
        }

    }

}
