/*
 * Holds the shared state of one background operation (percent done, message, result value, working
 * thread, and the finished, aborted, cancelled and error flags) so a worker thread can write it
 * while UI code reads it. Every property reads and writes its field under the single SyncLock
 * object. Setting ProgressPercent, Message, IsFinished or IsAborted, or calling SetIsError, raises
 * the matching event after the lock is released, on whichever thread made the change. AllowCancel,
 * IsCancelled and ResultValue change without any event. A subscriber sees only changes made after
 * its handler is attached.
 */
using System;
using System.Threading;

using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform
{
    public class Progress
    {

        #region Delegates

        /// <summary>
        /// The percent reaches handlers exactly as assigned, null included; null is also the value
        /// the constructor starts with.
        /// </summary>
        public delegate void ProgressPercentChangedHandler(Progress Sender, int? ProgressPercent);
        public delegate void MessageChangedHandler(Progress Sender, string Message);
        public delegate void FinishedHandler(Progress Sender);
        public delegate void AbortedHandler(Progress Sender);
        public delegate void ErrorHandler(Progress Sender, Exception Exception);


        #endregion


        #region Event Declarations

        public event ProgressPercentChangedHandler eProgressPercentChanged;
        public event MessageChangedHandler eMessageChanged;
        public event FinishedHandler eFinished;
        public event AbortedHandler eAborted;
        public event ErrorHandler eError;

        #endregion


        #region Properties

        /// <summary>
        /// The getter and setter convert through the WeakReference&lt;Thread&gt; type from
        /// FENROBEX.Server.Common, so this object does not hold the thread strongly.
        /// </summary>
        public Thread WorkingThread
        {
            get
            {
                lock (SyncLock)
                {
                    return (Thread)_WorkingThread;
                }
            }
            set
            {
                lock (SyncLock)
                {
                    _WorkingThread = (FENROBEX.Server.Common.WeakReference<Thread>)value;
                }
            }
        }

        public bool AllowCancel
        {
            get
            {
                lock (SyncLock)
                {
                    return _AllowCancel;
                }
            }
            set
            {
                lock (SyncLock)
                {
                    _AllowCancel = value;
                }
            }
        }

        public int? ProgressPercent
        {
            get
            {
                lock (SyncLock)
                {
                    return _ProgressPercent;
                }
            }
            set
            {
                lock (SyncLock)
                {
                    _ProgressPercent = value;
                }
                // The event is raised after the lock is released, so handlers run without holding
                // SyncLock and other threads can read properties meanwhile. The handler gets the
                // value just assigned, even if another thread has changed it since.
                NotifyProgressPercentChanged(value);
            }
        }

        public string Message
        {
            get
            {
                lock (SyncLock)
                {
                    return _Message;
                }
            }
            set
            {
                lock (SyncLock)
                {
                    _Message = value;
                }
                // Same pattern as ProgressPercent: the event fires outside the lock with the value
                // just stored, null included.
                NotifyMessageChanged(value);
            }
        }

        public bool IsCancelled
        {
            get
            {
                lock (SyncLock)
                {
                    return _IsCancelled;
                }
            }
            // Setting this raises no event, so a change is seen only by code that reads
            // IsCancelled.
            set
            {
                lock (SyncLock)
                {
                    _IsCancelled = value;
                }
            }
        }

        public bool IsFinished
        {
            get
            {
                lock (SyncLock)
                {
                    return _IsFinished;
                }
            }
            set
            {
                lock (SyncLock)
                {
                    _IsFinished = value;
                }
                // eFinished fires on every assignment, false as well as true, and carries no
                // value; a handler must read IsFinished to learn which was set.
                NotifyFinished();
            }
        }

        public bool IsAborted
        {
            get
            {
                lock (SyncLock)
                {
                    return _IsAborted;
                }
            }
            set
            {
                lock (SyncLock)
                {
                    _IsAborted = value;
                }
                // As with IsFinished, eAborted fires on every assignment whatever the value.
                NotifyAborted();
            }
        }

        public object ResultValue
        {
            get
            {
                lock (SyncLock)
                {
                    return _ResultValue;
                }
            }
            set
            {
                lock (SyncLock)
                {
                    _ResultValue = value;
                }
            }
        }

        /// <summary>
        /// Read-only: the flag becomes true only through SetIsError, and no member here sets it
        /// back to false.
        /// </summary>
        public bool IsError
        {
            get
            {
                lock (SyncLock)
                {
                    return _IsError;
                }
            }
        }

        #endregion



        /// <summary>
        /// Sets the flag under the lock, then raises eError outside it with the given exception.
        /// The exception is not stored, so only handlers attached at that moment receive it.
        /// </summary>
        public void SetIsError(Exception Exception)
        {
            lock (SyncLock)
            {
                _IsError = true;
            }
            NotifyError(Exception);
        }




        /// <summary>
        /// Subscribers run synchronously on the caller's thread; with none attached, the change is
        /// stored and nobody is notified.
        /// </summary>
        private void NotifyProgressPercentChanged(int? ProgressPercent)
        {
            if (eProgressPercentChanged != null)
            {
                eProgressPercentChanged(this, ProgressPercent);
            }
        }

        private void NotifyMessageChanged(string Message)
        {
            if (eMessageChanged != null)
            {
                eMessageChanged(this, Message);
            }
        }

        private void NotifyFinished()
        {
            if (eFinished != null)
            {
                eFinished(this);
            }
        }

        private void NotifyAborted()
        {
            if (eAborted != null)
            {
                eAborted(this);
            }
        }

        private void NotifyError(Exception Exception)
        {
            if (eError != null)
            {
                eError(this, Exception);
            }
        }


        #region Data Members

        /// <summary>
        /// One lock shared by all accessors. It guards each field separately, so reading two
        /// properties in a row is not one atomic snapshot.
        /// </summary>
        private readonly Object SyncLock = new Object();

        private volatile FENROBEX.Server.Common.WeakReference<Thread> _WorkingThread;

        public Progress()
        {
            _AllowCancel = false;
            _ProgressPercent = null;
            _IsError = false;
        }

        private volatile bool _AllowCancel;
        /// <summary>
        /// Not volatile because C# does not allow volatile on a nullable value type; only SyncLock
        /// orders access to this field.
        /// </summary>
        private int? _ProgressPercent;
        private volatile bool _IsCancelled;
        private volatile bool _IsFinished;
        private volatile bool _IsAborted;
        private volatile string _Message;
        private volatile object _ResultValue;
        private volatile bool _IsError;

        #endregion
    }
}
