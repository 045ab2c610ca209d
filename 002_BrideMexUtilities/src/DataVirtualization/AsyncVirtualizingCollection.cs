using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BrideMex.Utilities.DataVirtualization
{
    /// <summary>
    /// A read-only list over a paged source that loads its count and pages in the background.
    /// Items are DataWrapper placeholders filled when their page arrives; pages not shown for
    /// pageTimeout milliseconds are dropped.
    /// </summary>
    public class AsyncVirtualizingCollection<T> : IList<DataWrapper<T>>, IList, INotifyCollectionChanged, INotifyPropertyChanged
        where T : class
    {
        private readonly IPagedSourceProvider<T> _provider;
        private readonly int _pageSize;
        private readonly long _pageTimeout;
        private readonly SynchronizationContext _context;
        private readonly Dictionary<int, DataPage<T>> _pages = new Dictionary<int, DataPage<T>>();
        /// <summary>
        /// -1 means the count was never asked for. The Count getter turns it into 0 before starting
        /// the fetch, so reads made while the fetch runs return 0 and start no second fetch.
        /// </summary>
        private int _count = -1;
        private bool _isLoading;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public AsyncVirtualizingCollection(IPagedSourceProvider<T> provider, int pageSize, int pageTimeout)
        {
            _provider = provider;
            _pageSize = pageSize;
            _pageTimeout = pageTimeout;
            // This is the context of the constructing thread. Fetch results are posted back to it,
            // so _pages, IsLoading and the events are only touched there. When it is null, results
            // are applied on the continuation's thread.
            _context = SynchronizationContext.Current;
        }

        public IPagedSourceProvider<T> Provider => _provider;

        /// <summary>
        /// True while the count or a page is being fetched.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged(nameof(IsLoading));
                }
            }
        }

        /// <summary>
        /// 0 until the first fetch of the count has returned.
        /// </summary>
        public int Count
        {
            get
            {
                // The count is set to 0 before LoadCount runs, so a read that arrives while the
                // first fetch is out does not fetch again.
                if (_count == -1)
                {
                    _count = 0;
                    LoadCount();
                }
                return _count;
            }
        }

        public DataWrapper<T> this[int index]
        {
            get
            {
                // With a page size of 100, index 250 is page 2 at offset 50.
                int pageIndex = index / _pageSize;
                int pageOffset = index % _pageSize;
                RequestPage(pageIndex);
                // The neighbouring page is fetched ahead when the index is past the middle.
                if (pageOffset > _pageSize / 2 && (pageIndex + 1) * _pageSize < Count)
                {
                    RequestPage(pageIndex + 1);
                }
                // The previous page is fetched when the index is before the middle. Page 0 has no
                // previous page. An offset of exactly pageSize / 2 fetches neither neighbour.
                if (pageOffset < _pageSize / 2 && pageIndex > 0)
                {
                    RequestPage(pageIndex - 1);
                }
                // This runs after the requests, so an existing page touched above has a fresh
                // TouchTime and is not dropped.
                CleanUpPages();
                return _pages[pageIndex].Items[pageOffset];
            }
            set { throw new NotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { throw new NotSupportedException(); }
        }

        private void LoadCount()
        {
            IsLoading = true;
            Task.Run(() => _provider.FetchCount()).ContinueWith(t =>
            {
                // Result would throw on a faulted task, so a failed count fetch is taken as an
                // empty list.
                int count = t.IsFaulted ? 0 : t.Result;
                Post(() =>
                {
                    _count = count;
                    // Pages made before the count arrived were sized against the old count.
                    // Clearing them makes the next reads fetch them again at the right length.
                    // Reset tells bound views to read everything again.
                    _pages.Clear();
                    IsLoading = false;
                    OnPropertyChanged(nameof(Count));
                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                });
            });
        }

        private void RequestPage(int pageIndex)
        {
            DataPage<T> page;
            if (_pages.TryGetValue(pageIndex, out page))
            {
                page.TouchTime = DateTime.Now;
                return;
            }
            int first = pageIndex * _pageSize;
            // The length is clamped to the items left. With a count of 250 and a page size of 100,
            // page 2 gets 50, and any page past the end gets 0.
            int length = Math.Max(0, Math.Min(_pageSize, Count - first));
            // A page holds at least one placeholder, so the indexer can read Items[0] while the
            // count is still 0.
            page = new DataPage<T>(first, Math.Max(length, 1));
            // The page is added before its fetch starts, so repeated requests for it while it
            // loads do not fetch again.
            _pages.Add(pageIndex, page);
            IsLoading = true;
            Task.Run(() => _provider.FetchRange(first, length)).ContinueWith(t =>
            {
                IList<T> items = t.IsFaulted ? null : t.Result;
                Post(() =>
                {
                    page.Populate(items);
                    IsLoading = false;
                });
            });
        }

        private void CleanUpPages()
        {
            // The keys are copied first so that Remove does not break the enumeration.
            foreach (var key in _pages.Keys.ToList())
            {
                var page = _pages[key];
                // A page in use is never dropped, however old it is.
                if (!page.IsInUse && (DateTime.Now - page.TouchTime).TotalMilliseconds > _pageTimeout)
                {
                    _pages.Remove(key);
                }
            }
        }

        private void Post(Action action)
        {
            if (_context == null)
            {
                action();
            }
            else
            {
                _context.Post(_ => action(), null);
            }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public IEnumerator<DataWrapper<T>> GetEnumerator()
        {
            // Count is read on every pass. The first enumeration starts the count fetch and yields
            // nothing.
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool IsReadOnly => true;

        bool IList.IsFixedSize => false;

        object ICollection.SyncRoot => this;

        bool ICollection.IsSynchronized => false;

        /// <summary>
        /// These members never search the loaded pages.
        /// </summary>
        public int IndexOf(DataWrapper<T> item) => -1;

        int IList.IndexOf(object value) => -1;

        public bool Contains(DataWrapper<T> item) => false;

        bool IList.Contains(object value) => false;

        public void Add(DataWrapper<T> item) { throw new NotSupportedException(); }

        int IList.Add(object value) { throw new NotSupportedException(); }

        public void Insert(int index, DataWrapper<T> item) { throw new NotSupportedException(); }

        void IList.Insert(int index, object value) { throw new NotSupportedException(); }

        public bool Remove(DataWrapper<T> item) { throw new NotSupportedException(); }

        void IList.Remove(object value) { throw new NotSupportedException(); }

        public void RemoveAt(int index) { throw new NotSupportedException(); }

        public void Clear() { throw new NotSupportedException(); }

        public void CopyTo(DataWrapper<T>[] array, int arrayIndex) { throw new NotSupportedException(); }

        void ICollection.CopyTo(Array array, int index) { throw new NotSupportedException(); }
    }
}
