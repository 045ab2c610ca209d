/*
 * Wraps a List in a class whose members are all virtual, so subclasses can override list behavior;
 * most members pass straight through to the protected container. It adds an indexer that finds
 * elements by equality and a few LINQ-style helpers. Select and Where return lazy sequences over
 * the live container, so they see later changes. Changing the list while one of them is being
 * enumerated throws InvalidOperationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SystemState = System.Object;

namespace BrideVo.Common
{
    public class ListTemp<T> : IEnumerable<T>, IList<T>
    {
        #region > Constructor
        public ListTemp() { }

        /// <summary>
        /// Copies the elements of list; a null list throws ArgumentNullException.
        /// </summary>
        public ListTemp(IEnumerable<T> list) { m_container.AddRange(list); }

        ~ListTemp() { }
        #endregion

        #region > IList<T>

        #region >> ICollection<T>
        public virtual Boolean IsReadOnly { get { return false; } }

        public virtual Int32 Count { get { return m_container.Count; } }

        public virtual void Add(T item)
        { m_container.Add(item); }

        public virtual void AddRange(IEnumerable<T> list )
        { m_container.AddRange( list ); }

        public virtual void Insert(Int32 index, T item)
        { m_container.Insert(index, item); }

        public virtual bool Remove(T item)
        { return m_container.Remove(item); }

        public virtual void RemoveAt(Int32 index)
        { m_container.RemoveAt(index); }

        public virtual void Clear()
        { m_container.Clear(); }

        public virtual void CopyTo(T[] collection, Int32 index)
        { m_container.CopyTo(collection, index); }

        public virtual Int32 IndexOf(T item)
        { return m_container.IndexOf(item); }

        /// <summary>
        /// Copies the range into a new ListTemp. The elements themselves are shared, but adding to
        /// or removing from either list does not affect the other.
        /// </summary>
        public virtual ListTemp<T> GetRange(Int32 index, Int32 count)
        { return new ListTemp<T>(m_container.GetRange(index, count)); }

        public virtual Boolean Contains(T item)
        { return m_container.Contains( item ); }
        #endregion

        public virtual T this[Int32 idx]
        {
            get { return m_container[idx]; }
            set { m_container[idx] = value; }
        }

        /// <summary>
        /// Finds elements by item.Equals(obj) in a linear scan. Getting returns the first match, or
        /// default(T) when none is found; setting replaces only the first match and does nothing
        /// when none is found. For [a, b, a], setting [a] to c gives [c, b, a]. For
        /// ListTemp&lt;int&gt;, list[3] picks the Int32 indexer, which C# prefers over the T-typed
        /// one.
        /// </summary>
        public virtual T this[T obj]
        {
            get
            {
                foreach (T item in this)
                { if( item.Equals(obj) ) return item; }

                return default(T);
            }
            set
            {
                for (var i = 0; i < this.Count; ++i)
                { if (this[i].Equals(obj)) { this[i] = value; return; } }
            }
        }

        /// <summary>
        /// Uses the default comparer, so it throws InvalidOperationException when T has no default
        /// ordering.
        /// </summary>
        public virtual void Sort()
        { m_container.Sort(); }
        public virtual void Sort( Comparison<T> comparison )
        { m_container.Sort( comparison ); }
        public virtual T Find( Predicate<T> predicate  )
        { return m_container.Find( predicate ); }
        public virtual IEnumerable<TResult> Select<TResult>(Func<T, TResult> selector )
        { return m_container.Select<T, TResult>( selector ); }
        public virtual IEnumerable<T> Where(Func<T, bool> predicate)
        { return m_container.Where(predicate); }
        public virtual T[] ToArray()
        { return m_container.ToArray(); }
        public virtual T FirstOrDefault()
        { return m_container.FirstOrDefault(); }
        public virtual void Reverse()
        { m_container.Reverse(); }
        #endregion

        #region > Private Data Members
        protected List<T> m_container = new List<T>();
        #endregion

        #region > IEnumerable<T>
        IEnumerator IEnumerable.GetEnumerator()
        { return m_container.GetEnumerator(); }
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        { return m_container.GetEnumerator(); }
        #endregion
    }
}
