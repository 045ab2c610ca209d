/*
 * Wraps a Dictionary in a class whose members are all virtual, so subclasses can change how
 * entries are added, read or removed; most members pass straight through to the protected
 * container. The parameterless constructor keeps the container made by the field initializer. The
 * other two constructors replace it, one with an empty dictionary that uses a custom key comparer
 * and one with a copy of the given entries. Enumeration hands out the container's own enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SystemState = System.Object;


namespace BrideVo.Common
{
    public class DictionaryTemp<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, IDictionary<TKey, TValue>
    {
        #region > Constructors/Destructor
        public DictionaryTemp() { }

        public DictionaryTemp(IEqualityComparer<TKey> comparer)
        { m_container = new Dictionary<TKey, TValue>(comparer); }

        public DictionaryTemp(IDictionary<TKey, TValue> dict)
        { m_container = new Dictionary<TKey, TValue>(dict); }

        ~DictionaryTemp() { }
        #endregion

        #region > IDictionary<TKey, TValue>

        #region >> ICollection<KeyValuePair<TKey, TValue>>
        public virtual bool IsReadOnly { get { return false; } }

        public virtual Int32 Count { get { return m_container.Count; } }

        /// <summary>
        /// Throws ArgumentException when the key is already present, unlike the indexer setter,
        /// which overwrites.
        /// </summary>
        public virtual void Add(TKey key, TValue value)
        { m_container.Add(key, value); }
        public virtual void Add(KeyValuePair<TKey, TValue> item)
        { m_container.Add(item.Key, item.Value); }

        public virtual bool Contains(KeyValuePair<TKey, TValue> item)
        { return m_container.Contains(item); }

        public virtual bool ContainsKey(TKey key)
        { return m_container.ContainsKey(key); }
        public virtual bool ContainsValue(TValue value)
        { return m_container.ContainsValue(value); }

        public virtual bool TryGetValue(TKey key, out TValue value)
        { return m_container.TryGetValue(key, out value); }

        public virtual bool Remove(TKey key)
        { return m_container.Remove(key); }
        /// <summary>
        /// Removes only when an entry equals item in both key and value. The loop returns right
        /// after Remove, so enumeration never continues over the changed container.
        /// </summary>
        public virtual bool Remove(KeyValuePair<TKey, TValue> item)
        {
            foreach (KeyValuePair<TKey, TValue> pair in m_container)
            {
                if (pair.Equals(item))
                {
                    m_container.Remove(item.Key);
                    return true;
                }
            }

            return false;
        }

        public virtual void Clear()
        { m_container.Clear(); }

        public virtual void CopyTo(KeyValuePair<TKey, TValue>[] collection, int index)
        { }
        #endregion

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException; writing adds the key or replaces its
        /// value.
        /// </summary>
        public virtual TValue this[TKey key]
        {
            get { return m_container[key];}
            set { m_container[key] = value; }
        }

        /// <summary>
        /// The container's key and value collections are live views, so they reflect later changes
        /// to the dictionary.
        /// </summary>
        public virtual ICollection<TKey> Keys { get { return m_container.Keys; } }

        public virtual ICollection<TValue> Values { get { return m_container.Values; } }
        #endregion

        #region > Private Data Members
        protected Dictionary<TKey, TValue> m_container = new Dictionary<TKey, TValue>();
        #endregion

        #region > IEnumerable<KeyValuePair<TKey, TValue>>
        IEnumerator IEnumerable.GetEnumerator()
        { return m_container.GetEnumerator(); }
        System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TKey, TValue>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TKey, TValue> >.GetEnumerator()
        { return m_container.GetEnumerator(); }
        #endregion
    }
}
