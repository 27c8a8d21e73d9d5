/*
 * Wraps a Dictionary so that each single read or write runs under one private lock, which lets
 * several threads share it. Every member forwards to the inner dictionary inside lock(_lock),
 * except IsReadOnly and the enumerators. A sequence of calls, such as ContainsKey followed by Add,
 * is not atomic, because another thread can change the dictionary between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.Threading
{
    public class ThreadSafeDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        #region IDictionary<TKey,TValue> Members

        #region Implemented methods

        /// <summary>
        /// Like Dictionary.Add, throws ArgumentException for a key that is already present and
        /// ArgumentNullException for a null key.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (_lock)
            {
                _InnerDictionary.Add(key, value);
            }
        }

        public bool ContainsKey(TKey key)
        {
            lock (_lock)
            {
                return _InnerDictionary.ContainsKey(key);
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                lock (_lock)
                {
                    // Returns the inner dictionary's live key collection, so enumerating it later
                    // happens outside the lock and sees later changes.
                    return _InnerDictionary.Keys;
                }
            }
        }

        public bool Remove(TKey key)
        {
            lock (_lock)
            {
                return _InnerDictionary.Remove(key);
            }
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_lock)
            {
                return _InnerDictionary.TryGetValue(key, out value);
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                lock (_lock)
                {
                    // As with Keys, this is a live view that is read outside the lock.
                    return _InnerDictionary.Values;
                }
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                lock (_lock)
                {
                    // Throws KeyNotFoundException for a missing key; TryGetValue avoids that.
                    return _InnerDictionary[key];
                }
            }
            set
            {
                lock (_lock)
                {
                    // Adds the key or overwrites its value, and unlike Add never throws on a
                    // duplicate.
                    _InnerDictionary[key] = value;
                }
            }
        }

        #endregion
        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members
        #region Implemented methods

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            lock (_lock)
            {
                _InnerDictionary.Add(item.Key, item.Value);
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _InnerDictionary.Clear();
            }
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            lock (_lock)
            {
                return ((ICollection<KeyValuePair<TKey, TValue>>)_InnerDictionary).Contains(item);
            }
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            lock (_lock)
            {
                ((ICollection<KeyValuePair<TKey, TValue>>)_InnerDictionary).CopyTo(array, arrayIndex);
            }
        }

        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _InnerDictionary.Count;
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // A Dictionary is never read-only, so this returns false without needing the lock.
                return ((ICollection<KeyValuePair<TKey, TValue>>)_InnerDictionary).IsReadOnly;
            }
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (_lock)
            {
                return ((ICollection<KeyValuePair<TKey, TValue>>)_InnerDictionary).Remove(item);
            }
        }

        #endregion
        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The enumerator is taken without the lock and walks the inner dictionary directly; if
            // another thread changes the dictionary during the walk, the Dictionary enumerator
            // throws InvalidOperationException.
            return _InnerDictionary.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _InnerDictionary.GetEnumerator();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Both fields are created with the object and never replaced, so every lock statement uses
        /// the same monitor.
        /// </summary>
        private Dictionary<TKey, TValue> _InnerDictionary = new Dictionary<TKey, TValue>();

        private object _lock = new object();

        #endregion
    }
}
