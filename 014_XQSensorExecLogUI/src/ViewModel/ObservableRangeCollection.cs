/*
 * Extends ObservableCollection with bulk operations that edit the protected Items list directly,
 * which skips the per-item change events, and then raises a single Reset CollectionChanged event.
 * A bound view therefore refreshes once per batch instead of once per row. Every method raises
 * Reset even when nothing changed, and a null argument throws before any edit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace XQSensorExecLogUI.ViewModel
{
    /// <summary>
    /// ObservableRangeCollection
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObservableRangeCollection() : base() { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="collection"></param>
        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) { }
        /// <summary>
        /// 追加
        /// </summary>
        /// <param name="collection"></param>
        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            foreach (T i in collection)
            {
                // Items is edited directly, so no Add event is raised for each element.
                Items.Add(i);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="collection"></param>
        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }
            foreach (T i in collection)
            {
                // Remove drops only the first equal occurrence of each element; elements not in
                // the list are ignored.
                Items.Remove(i);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        /// <summary>
        /// 再生成
        /// </summary>
        /// <param name="item"></param>
        public void Replace(T item)
        {
            // Wraps the single item in an array, so the list ends up holding just that item.
            ReplaceRange(new T[] { item });
        }
        /// <summary>
        /// 再生成
        /// </summary>
        /// <param name="collection"></param>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // If enumerating the source throws partway through, the list is left cleared or partly
            // filled and no Reset is raised.
            Items.Clear();
            foreach (T i in collection)
            {
                Items.Add(i);
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        /// <summary>
        /// 上に挿入する
        /// </summary>
        /// <param name="collection"></param>
        public void InsertTop(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // Inserting from last to first at index 0 keeps the batch in its original order at the
            // top; for example, [a,b,c] into [x] gives [a,b,c,x]. Count() and each ElementAt may
            // enumerate the source again.
            for (int i = collection.Count() - 1; i >= 0; i--)
            {
                Items.Insert(0, collection.ElementAt(i));
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
