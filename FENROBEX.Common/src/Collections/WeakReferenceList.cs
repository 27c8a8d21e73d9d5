/*
 * Keeps a list of weakly referenced items, so being in the list does not stop them from being
 * garbage collected. Entries whose targets were collected stay in the inner list, and are counted
 * by Count, until Clean or Clear removes them. The indexer returns default(T) for such entries and
 * the nested Enumerator skips them. Writes and indexed reads lock the inner list, and the +
 * operators merge two lists or add an item in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Common.Collections
{
    public class WeakReferenceList<T> : IEnumerable<T>
    {
        private List<WeakReference> _InnerList;

        public WeakReferenceList() 
        {
            _InnerList = new List<WeakReference>();
        }

        /// <summary>
        /// When one side is null, returns the other operand itself, not a copy; otherwise builds a
        /// new list holding the live items of Col1 followed by those of Col2.
        /// </summary>
        public static WeakReferenceList<T> operator +(WeakReferenceList<T> Col1, WeakReferenceList<T> Col2)
        {
            if(Col1 == null)
            {
                return Col2;
            }
            if(Col2 == null)
            {
                return Col1;
            }

            WeakReferenceList<T> newList = new WeakReferenceList<T>();
            T item;
            int count, i;
            // Locks the list object itself, while the indexer locks its inner list; items that
            // read as null because they were collected are left out of the result.
            lock(Col1)
            {
                count = Col1.Count;
                if(count > 0)
                {
                    for(i = 0; i < count; i++)
                    {
                        item = Col1[i];
                        if(item != null)
                        {
                            newList.Add(item);
                        }
                    }
                }
            }
            lock(Col2)
            {
                count = Col2.Count;
                if(count > 0)
                {
                    for(i = 0; i < count; i++)
                    {
                        item = Col2[i];
                        if(item != null)
                        {
                            newList.Add(item);
                        }
                    }
                }
            }
            return newList;
        }

        /// <summary>
        /// Adds to and returns the same list, so list += item changes list in place; a null list
        /// yields null and the item is dropped.
        /// </summary>
        public static WeakReferenceList<T> operator +(WeakReferenceList<T> Col, T Item)
        {
            if(Col == null)
            {
                return null;
            }

            Col.Add(Item);
            return Col;
        }


        public T this[int Index]
        {
            get
            {
                // The bounds check counts dead entries too, so an index that holds a collected
                // item is valid and yields default(T).
                if(Index < 0 || Index >= _InnerList.Count)
                {
                    throw new IndexOutOfRangeException();
                }

                WeakReference weakRef;
                

                lock(_InnerList)
                {
                    weakRef = _InnerList[Index];
                    if(weakRef.IsAlive)
                    {
                        return (T)weakRef.Target;
                    }

                    return default(T);
                }
            }
        }

        public void Clear()
        {
            lock(_InnerList)
            {
                _InnerList.Clear();
            }
        }

        public int Count
        {
            get
            {
                return _InnerList.Count;
            }
        }

        /// <summary>
        /// Null references are ignored. The WeakReference does not track resurrection, so the entry
        /// goes dead as soon as the item is collected.
        /// </summary>
        public void Add(T Item)
        {
            if(!typeof(T).IsValueType && Item == null)
            {
                return;
            }

            lock(_InnerList)
            {
                _InnerList.Add(new WeakReference(Item, false));
            }
        }

        /// <summary>
        /// Matches by reference identity, not Equals, and removes only the first live match; dead
        /// entries are left for Clean.
        /// </summary>
        public void Remove(T Item)
        {
            if(!typeof(T).IsValueType && Item == null)
            {
                return;
            }

            WeakReference weakRef;
            int target, count, i;

            lock(_InnerList)
            {
                target = -1;
                count = _InnerList.Count;
                for(i = 0; i < count; i++)
                {
                    weakRef = _InnerList[i];
                    if(weakRef != null && weakRef.IsAlive && object.ReferenceEquals(Item, weakRef.Target))
                    {
                        target = i;
                        break;
                    }
                }
                if(target != -1)
                {
                    _InnerList.RemoveAt(target);
                }
            }
        }

        /// <summary>
        /// Drops every null or dead entry in one pass. After each RemoveAt, i steps back and count
        /// shrinks so the element that shifted into slot i is checked next; for live, dead, dead,
        /// live, slot 1 is removed twice and both live items stay.
        /// </summary>
        public void Clean()
        {
            WeakReference weakRef;
            int count, i;
            lock(_InnerList)
            {
                count = _InnerList.Count;
                for(i = 0; i < count; i++)
                {
                    weakRef = _InnerList[i];
                    if(weakRef == null || weakRef.IsAlive == false)
                    {
                        _InnerList.RemoveAt(i--);
                        count--;
                    }
                }
            }
        }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return new Enumerator(_InnerList.GetEnumerator());
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(_InnerList.GetEnumerator());
        }

        #endregion

        /// <summary>
        /// Walks the inner List&lt;WeakReference&gt; without a lock, so changing the list during
        /// enumeration makes the List enumerator throw InvalidOperationException.
        /// </summary>
        internal class Enumerator : IEnumerator<T>
        {
            private IEnumerator<WeakReference> _InnerEnumerator;

            public Enumerator(IEnumerator<WeakReference> InnerEnumerator)
            {
                _InnerEnumerator = InnerEnumerator;
            }

            #region IEnumerator<T> Members

            public T Current
            {
                get
                {
                    WeakReference weakRef = _InnerEnumerator.Current;
                    // A target can still be collected between MoveNext and this read, so Current
                    // may return default(T) even after MoveNext returned true.
                    if(weakRef != null && weakRef.IsAlive)
                    {
                        return (T)weakRef.Target;
                    }
                    return default(T);
                }
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                if(_InnerEnumerator != null)
                {
                    _InnerEnumerator.Dispose();
                }
                _InnerEnumerator = null;
            }

            #endregion

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get
                {
                    WeakReference weakRef = _InnerEnumerator.Current;
                    if(weakRef != null && weakRef.IsAlive)
                    {
                        return weakRef.Target;
                    }
                    return default(T);
                }
            }

            public bool MoveNext()
            {
                // After advancing once, keeps advancing past null and dead slots and returns false
                // only when the list runs out, so a true result leaves Current on a slot that was
                // live when checked.
                if(!_InnerEnumerator.MoveNext())
                {
                    return false;
                }
                #region Bypass the empty or "dead" entries.
                WeakReference weakRef = _InnerEnumerator.Current;
                while(weakRef == null || weakRef.IsAlive == false)
                {
                    if(!_InnerEnumerator.MoveNext())
                    {
                        return false;
                    }
                    weakRef = _InnerEnumerator.Current;
                }
                #endregion

                return true;
            }

            public void Reset()
            {
                _InnerEnumerator.Reset();
            }

            #endregion

        }
    }
}
