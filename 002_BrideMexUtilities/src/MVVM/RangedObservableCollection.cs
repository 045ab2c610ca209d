using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace BrideMex.Utilities.MVVM
{
    /// <summary>
    /// An ObservableCollection that adds, inserts and removes many items with one Reset
    /// notification instead of one per item.
    /// </summary>
    public class RangedObservableCollection<T> : ObservableCollection<T>
    {
        public RangedObservableCollection()
        {
        }

        public RangedObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            // Appending is the same as inserting at the end.
            InsertRange(Count, items);
        }

        public void InsertRange(int index, IEnumerable<T> items)
        {
            // This throws while a CollectionChanged handler is still running, so the list cannot
            // change under that handler.
            CheckReentrancy();
            foreach (var item in items)
            {
                // Items.Insert raises no per-item event. The index++ keeps the input order.
                Items.Insert(index++, item);
            }
            NotifyReset();
        }

        public void RemoveRange(int index, int count)
        {
            CheckReentrancy();
            for (int i = 0; i < count; i++)
            {
                // Each removal shifts the later items down, so the same index is removed count
                // times. A count of 0 still raises a Reset.
                Items.RemoveAt(index);
            }
            NotifyReset();
        }

        private void NotifyReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            // "Item[]" is the indexer name that bindings listen to for element changes.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
