/*
 * Keeps a list of weak references, so items can be garbage collected while still listed; reads
 * return default(T) for collected items. Add, Remove, Clear, Clean and the indexer lock the inner
 * list, while Count and enumeration read it without a lock. Enumeration skips entries whose target
 * is gone, and Clean compacts them out. Count includes dead entries until Clean runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace FENROBEX.Server.Common
{
    public class WeakReferenceList<T> : IEnumerable<T>
    {
        List<WeakReference> _InnerList;

        public WeakReferenceList()
        {
            this._InnerList = new List<WeakReference>();
        }

        public static WeakReferenceList<T> operator +(WeakReferenceList<T> Col1, WeakReferenceList<T> Col2)
        {
            // A null operand yields the other operand itself, not a copy. With both present, the
            // result is a new list holding the items still alive at copy time, first from Col1 and
            // then from Col2.
            if (Col1 == null)
                return Col2;

            if (Col2 == null)
                return Col1;

            WeakReferenceList<T> Result = new WeakReferenceList<T>();
            T Item1;
            int CountC1;
            int i1;
            // Each source is locked on the list object itself while its items are copied; items
            // collected before being read come back as default(T) and are skipped.
            lock (Col1)
            {
                CountC1 = Col1.Count;
                if (CountC1 > 0)
                {
                    for (i1 = 0; i1 < CountC1; i1++)
                    {
                        Item1 = Col1[i1];
                        if (Item1 != null)
                            Result.Add(Item1);
                    }
                }
            }
            lock (Col2)
            {
                int CountC2 = Col2.Count;
                if (CountC2 > 0)
                {
                    for (int i2 = 0; i2 < CountC2; i2++)
                    {
                        Item1 = Col2[i2];
                        if (Item1 != null)
                            Result.Add(Item1);
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Appends to and returns the same list, so a = a + x mutates a; a null list drops the item
        /// and gives null.
        /// </summary>
        public static WeakReferenceList<T> operator +(WeakReferenceList<T> Col, T Item)
        {
            if (Col == null)
                return null;
            Col.Add(Item);
            return Col;
        }


        #region Wrap methods

        public T this[int Index]
        {
            get
            {
                lock (this._InnerList)
                {
                    // An index outside the list throws IndexOutOfRangeException; a slot whose
                    // target was collected gives default(T), so callers must expect null even
                    // inside the range.
                    if (Index < 0 || Index >= _InnerList.Count)
                        throw new IndexOutOfRangeException();
                    WeakReference W = _InnerList[Index];
                    if (W.IsAlive)
                        return (T)W.Target;
                    else
                        return default(T);
                }
            }
        }

        public void Clear()
        {
            lock (this._InnerList)
            {
                this._InnerList.Clear();
            }
        }

        public int Count
        {
            get
            {
                return this._InnerList.Count;
            }
        }

        public void Add(T Item)
        {
            // For reference types a null item is ignored. The reference is short
            // (trackResurrection false), so the entry dies once the item is collected, and a value
            // type is held only through its box.
            if (typeof(T).IsValueType == false)
                if (Item == null)
                    return;

            lock (this._InnerList)
            {
                _InnerList.Add(new WeakReference(Item, false));
            }
        }

        public void Remove(T Item)
        {
            if (typeof(T).IsValueType == false)
                if (Item == null)
                    return;

            lock (this._InnerList)
            {
                WeakReference W;
                int ItemList = -1;
                int Counter = this._InnerList.Count;
                // Only the first live entry whose target is the same object by reference is
                // removed; equal but distinct objects and dead entries are left in place.
                for (int i = 0; i < Counter; i++)
                {
                    W = _InnerList[i];
                    if (W != null)
                    {
                        if (W.IsAlive)
                        {
                            if (object.ReferenceEquals(Item, W.Target))
                            {
                                ItemList = i;
                                break;
                            }
                        }
                    }
                }
                if (ItemList != -1)
                    _InnerList.RemoveAt(ItemList);
            }
        }

        public void Clean()
        {
            lock (this._InnerList)
            {
                WeakReference W;
                int Counter = this._InnerList.Count;
                for (int i = 0; i < Counter; i++)
                {
                    W = _InnerList[i];
                    if (W == null || W.IsAlive == false)
                    {
                        // After RemoveAt the following entries shift down one place, so i and
                        // Counter are both decremented to recheck the same index without running
                        // past the end.
                        _InnerList.RemoveAt(i);
                        i--;
                        Counter--;
                    }
                }
            }
        }

        #endregion



        public IEnumerator<T> GetEnumerator()
        {
            // The enumerator wraps the inner list's own enumerator without locking, so an Add,
            // Remove or Clean during iteration makes the next MoveNext throw
            // InvalidOperationException.
            return new Enumerator(this._InnerList.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this._InnerList.GetEnumerator());
        }

        #region Nested type: Enumerator

        internal class Enumerator : IEnumerator<T>
        {
            IEnumerator<WeakReference> _InnerEnumerator;

            public Enumerator(IEnumerator<WeakReference> InnerEnumerator)
            {
                this._InnerEnumerator = InnerEnumerator;
            }

            #region IEnumerator<T> Members

            public T Current
            {
                get
                {
                    WeakReference W = this._InnerEnumerator.Current;
                    // A target can be collected between MoveNext and this read, so Current may
                    // still return default(T).
                    if (W != null && W.IsAlive)
                        return (T)W.Target;
                    else
                        return default(T);
                }
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                if (_InnerEnumerator != null)
                    _InnerEnumerator.Dispose();
                _InnerEnumerator = null;
            }

            #endregion

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get
                {
                    WeakReference W = this._InnerEnumerator.Current;
                    if (W != null && W.IsAlive)
                        return W.Target;
                    else
                        return default(T);
                }
            }

            public bool MoveNext()
            {
                // Advances at least once, then keeps advancing past null or dead entries, so
                // iteration stops only on an entry that was alive when checked.
                if (this._InnerEnumerator.MoveNext() == false)
                    return false;
                WeakReference W = this._InnerEnumerator.Current;
                while (W == null || W.IsAlive == false)
                {
                    if (this._InnerEnumerator.MoveNext() == false)
                        return false;
                    W = this._InnerEnumerator.Current;
                }
                return true;
            }

            public void Reset()
            {
                this._InnerEnumerator.Reset();
            }

            #endregion
        }

        #endregion
    }
}
