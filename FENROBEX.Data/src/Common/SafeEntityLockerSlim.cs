/*
 * Wraps one item behind a ReaderWriterLockSlim. Reading Value takes the shared read lock, while
 * setting Value or calling Do takes the exclusive write lock. Value only guards fetching or
 * replacing the reference itself. Work on a referenced object that must exclude other users of the
 * lock goes through Do.
 */
using System;
using System.Threading;

namespace FENROBEX.Data.Common
{
    /// <summary>
    /// helper class needed to wrap object that of type referance
    /// task - make the item lockable
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class SafeEntityLockerSlim<T>
    {
        protected T _item;
        protected ReaderWriterLockSlim _locker;

        /// <summary>
        /// default(T) is null for reference types, so this constructor throws for them and only
        /// works for value types.
        /// </summary>
        public SafeEntityLockerSlim() : this(default(T)) { }

        public SafeEntityLockerSlim(T item)
        {
            if (item == null)
            {
                throw new NullReferenceException("Null is not an option");
            }

            _item = item;
            _locker = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// warpped property (thread safe)
        /// </summary>
        public virtual T Value
        {
            get
            {
                _locker.EnterReadLock();
                try
                {
                    return _item;
                }
                finally
                {
                    _locker.ExitReadLock();
                }
            }

            set
            {
                _locker.EnterWriteLock();
                try
                {
                    _item = value;
                }
                finally
                {
                    _locker.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// The lock uses the default non-recursive policy, so reading or setting Value inside
        /// safeAction on the same thread throws LockRecursionException.
        /// </summary>
        public void Do(Action<T> safeAction)
        {
            _locker.EnterWriteLock();
            try
            {
                safeAction(_item);
            }
            finally
            {
                _locker.ExitWriteLock();
            }
        }
    }
}
