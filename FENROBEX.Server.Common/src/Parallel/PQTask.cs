/*
 * A Task subclass that carries an integer priority, a display name, a life counter and an optional
 * requested thread priority, for use by a priority-queue scheduler. CompareTo and Compare both
 * subtract priorities, so a smaller number sorts first. Each constructor resets the extra state
 * through CtorInit and only then stores the priority. Names are "PQTask" plus a random number
 * below 10000, so two tasks can share a name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using FENROBEX.Server.Common.Manager;


namespace FENROBEX.Server.Common.Parallel
{
    public class PQTask : Task, IComparable<PQTask>, IComparer<PQTask>
    {
        #region Fields

        /// <summary>
        /// Shared by every instance and seeded from the clock's tick count truncated to int.
        /// </summary>
        private static Random _Rand = new Random((int)DateTime.Now.Ticks);

        private int _Priority;
        private int _LifeCounter;
        private String _Name;
        private Boolean _IsRunning;
        private ThreadPriority? _RequestedThreadPriority;

        #endregion

        #region C'tor(s)

        public PQTask(Action Action, int Priority)
            : base(Action)
        {
            CtorInit();
            _Priority = Priority;
        }

        public PQTask(Action<Object> Action, Object State, int Priority)
            : base(Action, State)
        {
            CtorInit();
            _Priority = Priority;
        }

        public PQTask(Action action, CancellationToken cancellationToken, TaskCreationOptions creationOptions, int Priority)
            : base(action, cancellationToken, creationOptions)
        {
            CtorInit();
            _Priority = Priority;
        }

        #endregion
        
        /// <summary>
        /// Runs in every constructor; the priority is assigned afterwards by the caller.
        /// </summary>
        private void CtorInit()
        {
            _RequestedThreadPriority = null;
            _IsRunning = false;
            _LifeCounter = 0;
            _Name = "PQTask" + _Rand.Next(10000);
        }

        public int Priority
        {
            get { return _Priority; }
            internal set { _Priority = value; }
        }

        public ThreadPriority? RequestedThreadPriority
        {
            get { return _RequestedThreadPriority; }
            set { _RequestedThreadPriority = value; }
        }

        /// <summary>
        /// Returns a new factory on each access rather than a cached one.
        /// </summary>
        public static PQTaskFactory PQFactory
        {
            get { return new PQTaskFactory(); }
        }

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public Boolean IsRunning
        {
            get { return _IsRunning; }
            // Acts as a latch: once set to true, later assignments are ignored, so a task cannot
            // be marked as not running again.
            set
            {
                if (!_IsRunning)
                    _IsRunning = value;
            }
        }

        public override string ToString()
        {
            return "" + _Name + " P[" + _Priority + "]";
        }

        /// <summary>
        /// Starts at zero and can be changed only from within this assembly.
        /// </summary>
        internal int LifeCounter
        {
            get { return _LifeCounter; }
            set { _LifeCounter = value; }
        }

        /// <summary>
        /// Example: priorities 2 and 5 give -3, so the task with priority 2 orders before the one
        /// with priority 5.
        /// </summary>
        public int CompareTo(PQTask other)
        {
            return this._Priority - other._Priority;
        }

        /// <summary>
        /// Same rule as CompareTo, but reads the public Priority property, so one instance can
        /// serve as an IComparer for sorting.
        /// </summary>
        public int Compare(PQTask x, PQTask y)
        {
            return x.Priority - y.Priority;
        }

        /// <summary>
        /// Priority levels: a smaller number runs first, and a waiting task above Normal is moved
        /// back toward Normal by the queue.
        /// </summary>
        public static class PQTask_Priority
        {
            public const int Normal = 0;
        }
    }
}
