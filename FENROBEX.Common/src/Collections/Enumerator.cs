/*
 * Adapts a non-generic IEnumerator to IEnumerator<T> by forwarding MoveNext and Reset and casting
 * each element to T. StatisticsInfo uses it to hand out a list snapshot as a typed sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Common.Collections
{

    public class Enumerator<T> : IEnumerator<T>
    {

        private IEnumerator _InnerEnumerator;

        public Enumerator(IEnumerator InnerEnumerator)
        {
            if(InnerEnumerator == null)
            {
                throw new ArgumentNullException("InnerEnumerator can't be null");
            }
            _InnerEnumerator = InnerEnumerator;
        }

        #region IEnumerator<T> Members

        public T Current
        {
            get
            {
                // The cast throws InvalidCastException when the inner element is not a T.
                return (T)_InnerEnumerator.Current;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only drops the reference; the wrapped enumerator is not disposed.
        /// </summary>
        public void Dispose()
        {
            _InnerEnumerator = null;
        }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get
            {
                return _InnerEnumerator.Current;
            }
        }

        public bool MoveNext()
        {
            return _InnerEnumerator.MoveNext();
        }

        public void Reset()
        {
            _InnerEnumerator.Reset();
        }

        #endregion

    }

}
