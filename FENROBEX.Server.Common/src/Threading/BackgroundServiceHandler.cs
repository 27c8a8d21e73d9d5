/*
 * Runs a set of numbered operations on one dedicated background thread, driven by an array of
 * manual-reset events. Start, Pause, Resume, Stop and the protected Run only change the status and
 * set an event. The worker loop in ThreadHandler then takes the lowest-index signaled event,
 * resets it and runs the matching handler or lifecycle hook. Periodic operations are timed on a
 * shared Stopwatch and requested whenever the loop finds nothing pending. Every status change goes
 * through the ServiceStatus setter, which also drives the two wait events used by the synchronous
 * start and stop helpers. Handlers must be supplied through GetHandlers during construction.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using FENROBEX.Server.Common.Collections;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Threading
{
    /// <summary>
    /// Base class for a single-threaded worker. A derived class supplies the handler table and must
    /// implement OnException, which receives every error caught by the worker, the hooks and the
    /// notifications.
    /// </summary>
    public abstract class BackgroundServiceHandler : IDisposable
    {
        /// <summary>
        /// Lifecycle states. Stopped and Running are steady. Starting, Pausing and Stopping are set
        /// by a caller before the worker acts, and Paused is set by the worker itself.
        /// </summary>
        [DataContract]
        public enum BackgroundServiceStatus
        {
            [EnumMember]
            Stopped = 0,
            [EnumMember]
            Stopping = 1,
            [EnumMember]
            Paused = 2,
            [EnumMember]
            Pausing = 3,
            [EnumMember]
            Starting = 4,
            [EnumMember]
            Running = 5,
        }
        /// <summary>
        /// Written only through the ServiceStatus setter, so the wait events and notifications stay
        /// in step with it.
        /// </summary>
        private BackgroundServiceStatus _ServiceStatus;
        /// <summary>
        /// How long the worker blocks waiting for a request before looping again. This also bounds
        /// how often periodic operations are checked when nothing else is requested.
        /// </summary>
        private TimeSpan _PeriodicDelay;
        private String _ServiceName;
        private ThreadPriority _ThreadPriority;

        /// <summary>
        /// The worker thread. It is non-null from Start until the worker exits or Abort clears it,
        /// and Start refuses to create a second one while it is set.
        /// </summary>
        private Thread _Thread;
        /// <summary>
        /// Id of the operation whose handler is executing, or null between handlers.
        /// </summary>
        private int? _CurrentProcess;
        /// <summary>
        /// Maps a caller-facing operation id to its slot in _WaitVector. _IndexOpDictionary is the
        /// reverse map, and _Handlers is keyed by slot.
        /// </summary>
        private Dictionary<int, int> _OpIndexDictionary;
        private Dictionary<int, int> _IndexOpDictionary;
        private Dictionary<int, BackgroundMethodHandler> _Handlers;

        /// <summary>
        /// One event per slot: Stop, Pause and Resume first, then one per handler, then the idle
        /// slot. The array is also the lock object around the worker's waits.
        /// </summary>
        private ManualResetEvent[] _WaitVector;
        /// <summary>
        /// Signaled exactly while the status is Running. _WaitEventForStopped is signaled exactly
        /// while it is Stopped. The ServiceStatus setter keeps both in step.
        /// </summary>
        private ManualResetEvent _WaitEventForRunning;
        private ManualResetEvent _WaitEventForStopped;

        /// <summary>
        /// Slot numbers in _WaitVector, fixed once in the constructor.
        /// </summary>
        private int _EventIndex_Stop;
        private int _EventIndex_Pause;
        private int _EventIndex_Resume;
        private int _EventIndex_Idle;

        /// <summary>
        /// Created on the first SetPeriodicOperation call, together with _Stopwatch. LastExecute
        /// values are readings of that stopwatch.
        /// </summary>
        private PeriodicOperationCollection _PeriodicOperations;
        private Stopwatch _Stopwatch;

        /// <summary>
        /// _PeriodicOperationsLock guards the periodic collection, _StatusLock guards the status
        /// and its wait events, and _GeneralLock guards the start, stop, pause and request paths.
        /// </summary>
        private Object _PeriodicOperationsLock = new Object();
        private Object _StatusLock = new Object();
        private Object _GeneralLock = new Object();

        public BackgroundServiceHandler(String ServiceName, TimeSpan PeriodicDelay)
        {
            if (String.IsNullOrEmpty(ServiceName))
                throw new ArgumentNullException("ServiceName");

            // The constructor clamps a negative delay to zero, whereas the PeriodicDelay setter
            // rejects one.
            if (PeriodicDelay < TimeSpan.Zero)
                PeriodicDelay = TimeSpan.Zero;

            _ServiceStatus = BackgroundServiceStatus.Stopped;
            _PeriodicDelay = PeriodicDelay;
            _CurrentProcess = null;
            _ServiceName = ServiceName;
            _ThreadPriority = ThreadPriority.Normal;

            // Initialize a collection that will link each operation defined in a enum to the event that represents it.
            // When an event is initialized, it is added to a ManualResetEvent array.
            _OpIndexDictionary = new Dictionary<int, int>();
            _IndexOpDictionary = new Dictionary<int, int>();
            _Handlers = new Dictionary<int, BackgroundMethodHandler>();
            // Slots are handed out in order, so Stop is 0, Pause is 1 and Resume is 2.
            // WaitHandle.WaitAny reports the lowest signaled index, so stop wins over pause, pause
            // over resume, and all three over any handler.
            int Index = 0;
            _EventIndex_Stop = Index++;
            _EventIndex_Pause = Index++;
            _EventIndex_Resume = Index++;

            // Get the handlers collection
            HandlersCollection HandlersTmp = GetHandlers();
            if (HandlersTmp != null && HandlersTmp.Count > 0)
            {
                // Keys are sorted so slot order follows operation id. For example, handlers for
                // ids 7 and 2 become slot 3 (id 2) and slot 4 (id 7), the idle slot is 5, and
                // _WaitVector gets six events. When both are requested together, id 2 runs first.
                List<int> SortedList = new List<int>(HandlersTmp.Keys);
                SortedList.Sort();
                for (int OpIndex = 0; OpIndex < SortedList.Count; OpIndex++)
                {
                    Int32 CurrOp = SortedList[OpIndex];
                    BackgroundMethodHandler CurrHandler = HandlersTmp[CurrOp];
                    // A null handler throws here, after the earlier entries have already been
                    // added.
                    if (CurrHandler == null) throw new ArgumentException("The Handlers argument has some null values.");

                    _OpIndexDictionary.Add(CurrOp, Index);
                    _IndexOpDictionary.Add(Index, CurrOp);
                    _Handlers.Add(Index, CurrHandler);
                    Index++;
                }
            }

            _EventIndex_Idle = Index++;

            // All events start unsignaled, so no request is pending when the thread first starts.
            _WaitVector = new ManualResetEvent[Index];
            for (int Count = 0; Count < Index; Count++)
                _WaitVector[Count] = new ManualResetEvent(false);

            _WaitEventForRunning = new ManualResetEvent(false);
            // Starts signaled to match the initial Stopped status.
            _WaitEventForStopped = new ManualResetEvent(true);
        }

        /// <summary>
        /// The finalizer goes through Dispose, which calls SuppressFinalize once it completes.
        /// </summary>
        ~BackgroundServiceHandler()
        {
            Dispose();
        }

        /// <summary>
        /// Returns the operation-id-to-handler table, which the constructor reads once. Null or
        /// empty leaves only the built-in Stop, Pause and Resume slots.
        /// </summary>
        protected virtual HandlersCollection GetHandlers()
        {
            return null;
        }

        /// <summary>
        /// Builds a handler table from an enum. For each value it binds an instance method on this
        /// object named "Do" plus the value's name; for example, value Refresh binds DoRefresh. The
        /// method must take no arguments and return void to match BackgroundMethodHandler.
        /// </summary>
        protected HandlersCollection AutoGenerateHandlers(Type EnumType)
        {
            if (!EnumType.IsEnum)
                throw new ArgumentException(String.Format("The specified type '{0}' is not an enum", EnumType.Name));

            Array OpArray = Enum.GetValues(EnumType);
            HandlersCollection NewCollection = new HandlersCollection(OpArray.Length);

            // Each of the three kinds of binding failure is rethrown as InvalidOperationException
            // naming the method, with the original as the inner exception.
            foreach (Object CurrOp in OpArray)
            {
                String HandlerName = "Do" + CurrOp.ToString();
                BackgroundMethodHandler CurrHandler = null;
                try
                {
                    CurrHandler = (BackgroundMethodHandler)Delegate.CreateDelegate(typeof(BackgroundMethodHandler), this, HandlerName);
                }
                catch (ArgumentException ex)
                {
                    throw new InvalidOperationException(String.Format("Cannot use the method '{0}' as a handler for '{1}'. Make shure that a private method is implemented for each enum value of '{2}'. The method should not get any values.",
                        HandlerName, CurrOp.ToString(), EnumType.Name), ex);
                }
                catch (MissingMethodException ex)
                {
                    throw new InvalidOperationException(String.Format("Cannot use the method '{0}' as a handler for '{1}'. Make shure that a private method is implemented for each enum value of '{2}'. The method should not get any values.",
                        HandlerName, CurrOp.ToString(), EnumType.Name), ex);
                }
                catch (MethodAccessException ex)
                {
                    throw new InvalidOperationException(String.Format("Cannot use the method '{0}' as a handler for '{1}'. Make shure that a private method is implemented for each enum value of '{2}'. The method should not get any values.",
                        HandlerName, CurrOp.ToString(), EnumType.Name), ex);
                }

                // Unboxing to Int32 requires the enum's underlying type to be int. Any other
                // underlying type throws InvalidCastException here.
                NewCollection.Add((Int32)CurrOp, CurrHandler);
            }

            return NewCollection;
        }

        /// <summary>
        /// Registers or replaces a periodic schedule for an operation id. Replacing creates a fresh
        /// entry, so LastExecute goes back to zero and the operation is due once the stopwatch
        /// passes the interval. The id must also have a handler, since Run throws for unknown ids.
        /// </summary>
        protected void SetPeriodicOperation(int OperationID, TimeSpan PeriodicTimeInterval, bool RequireIdleMode)
        {
            lock (_PeriodicOperationsLock)
            {
                if (_PeriodicOperations == null)
                {
                    _PeriodicOperations = new PeriodicOperationCollection();
                    _Stopwatch = new Stopwatch();
                    // If a worker already exists, timing starts now. Otherwise ThreadHandler
                    // starts the stopwatch when the thread begins.
                    if (_Thread != null)
                        _Stopwatch.Start();
                }

                // PeriodicOperationCollection.Add throws on a duplicate id, so an existing entry
                // is removed first.
                if (_PeriodicOperations.Contains(OperationID))
                    _PeriodicOperations.Remove(OperationID);

                PeriodicOperation NewOpInfo = new PeriodicOperation(OperationID, PeriodicTimeInterval, RequireIdleMode);
                _PeriodicOperations.Add(NewOpInfo);
            }
        }

        /// <summary>
        /// Returns the live entry, or null when the id has no schedule.
        /// </summary>
        protected PeriodicOperation GetPeriodicOperation(int OperationID)
        {
            lock (_PeriodicOperationsLock)
            {
                if (!HasPeriodicOperations)
                    return null;

                if (_PeriodicOperations.Contains(OperationID))
                    return _PeriodicOperations[OperationID];
                else
                    return null;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Runs the OnDisposing hook, reporting any failure under code -99. It then aborts and
        /// joins the worker and drops every table, after which calls to Run return without effect.
        /// </summary>
        public void Dispose()
        {
            try
            {
                OnDisposing();
            }
            catch (Exception ex) { NotifyOnException(-99, ex); }


            Abort();
            _Thread = null;
            _OpIndexDictionary = null;
            _IndexOpDictionary = null;
            _Handlers = null;
            _WaitVector = null;
            _CurrentProcess = null;
            // Abort has already set Stopped, and the setter notifies only on an actual change.
            ServiceStatus = BackgroundServiceStatus.Stopped;
            _PeriodicOperations = null;
            _Stopwatch = null;
            GC.SuppressFinalize(this);
        }

        #endregion

        public String ServiceName { get { return _ServiceName; } }

        public TimeSpan PeriodicDelay
        {
            get { return _PeriodicDelay; }
            // The worker reads this value on each wait, so a change takes effect on its next pass.
            set
            {
                if (value < TimeSpan.Zero)
                    throw new ArgumentOutOfRangeException("The PeriodicDelay property cannot have negative value");

                _PeriodicDelay = value;
            }
        }

        /// <summary>
        /// Set by the worker around each handler call, so the value can change right after it is
        /// read.
        /// </summary>
        public int? CurrentProcess
        {
            get { return _CurrentProcess; }
        }

        public ThreadPriority ThreadPriority
        {
            get { return _ThreadPriority; }
            // Also applied to the live thread, if any, so the change does not wait for a restart.
            set
            {
                _ThreadPriority = value;
                if (_Thread != null) _Thread.Priority = _ThreadPriority;
            }
        }

        public BackgroundServiceStatus ServiceStatus
        {
            get { return _ServiceStatus; }
            // The change and the wait-event updates happen under _StatusLock. NotifyStatusChanged
            // runs after that lock is released, so status handlers can read the status or wait on
            // it. Assigning the current value again does nothing and sends no notification.
            private set
            {
                bool StatusWasChanged = false;
                BackgroundServiceStatus OldStatus = _ServiceStatus;
                BackgroundServiceStatus NewStatus = value;
                lock (_StatusLock)
                {
                    if (value != _ServiceStatus)
                    {
                        OldStatus = _ServiceStatus;
                        _ServiceStatus = value;

                        if (_ServiceStatus == BackgroundServiceStatus.Running)
                            _WaitEventForRunning.Set();
                        else
                            _WaitEventForRunning.Reset();

                        if (_ServiceStatus == BackgroundServiceStatus.Stopped)
                            _WaitEventForStopped.Set();
                        else
                            _WaitEventForStopped.Reset();

                        StatusWasChanged = true;
                    }
                }

                if (StatusWasChanged) NotifyStatusChanged(NewStatus, OldStatus);
            }
        }

        /// <summary>
        /// From Stopped, creates and starts a new worker. From Paused or Pausing, requests a
        /// resume. In any other state it does nothing. Everything runs under _GeneralLock, so two
        /// callers cannot both create a thread.
        /// </summary>
        public void Start()
        {
            lock (_GeneralLock)
            {
                if (ServiceStatus == BackgroundServiceStatus.Stopped)
                {
                    ServiceStatus = BackgroundServiceStatus.Starting;
                    if (_Thread == null)
                    {
                        _Thread = new Thread(new ThreadStart(ThreadHandler));
                        _Thread.Priority = _ThreadPriority;
                        // A background thread does not keep the process alive at exit.
                        _Thread.IsBackground = true;
                        _Thread.Name = _ServiceName;
                    }
                    else
                    {
                        // A leftover thread while Stopped is reported under ThreadCreation, and
                        // the status goes back to Stopped without starting anything.
                        NotifyOnException((int)BackgroundServiceBasicOperations.ThreadCreation, new InvalidOperationException("A thread already exists."));
                        ServiceStatus = BackgroundServiceStatus.Stopped;
                        return;
                    }

                    try
                    {
                        // Runs on the calling thread, under _GeneralLock, before the worker runs.
                        // A failure is reported but does not stop the start.
                        OnBeforeThreadStart();
                    }
                    catch (Exception ex)
                    {
                        NotifyOnException((int)BackgroundServiceBasicOperations.OnBeforeThreadStart, ex);
                    }

                    _Thread.Start();
                }
                else if (ServiceStatus == BackgroundServiceStatus.Paused)
                {
                    ServiceStatus = BackgroundServiceStatus.Starting;
                    RequestOperation(_EventIndex_Resume);
                }
                else  if (ServiceStatus == BackgroundServiceStatus.Pausing)
                {
                    // While Pausing, the worker may not have acted on the pause yet. The status
                    // returns to Running and resume is signaled. If the worker then takes the
                    // pause, it briefly sets Paused, finds resume already set and returns to
                    // Running at once.
                    ServiceStatus = BackgroundServiceStatus.Running;
                    RequestOperation(_EventIndex_Resume); 
                }
            }
        }

        /// <summary>
        /// Returns true only if Running is reached within Timeout. It also returns false at once
        /// when, after Start, the status is neither Running nor Starting, for example while a stop
        /// is in progress.
        /// </summary>
        public bool StartSync(TimeSpan Timeout)
        {
            Start();
            return WaitForRunning(Timeout);
        }

        /// <summary>
        /// Checks under _StatusLock whether waiting makes sense: true at once when Running, false
        /// at once unless Starting, otherwise it blocks on the Running event. The timeout is
        /// truncated to whole milliseconds.
        /// </summary>
        public virtual bool WaitForRunning(TimeSpan Timeout)
        {
            if (Timeout <= TimeSpan.Zero)
                throw new ArgumentException("Timeout must be > 0", "Timeout");

            lock (_StatusLock)
            {
                if (ServiceStatus == BackgroundServiceStatus.Running)
                    return true;
                else if (ServiceStatus != BackgroundServiceStatus.Starting)
                    return false;             
            }

            return _WaitEventForRunning.WaitOne((int)Timeout.TotalMilliseconds, true);
        }

        /// <summary>
        /// Only a Running service can be paused. The worker then calls OnPausing and sets Paused
        /// itself.
        /// </summary>
        public void Pause()
        {
            lock (_GeneralLock)
            {
                if (ServiceStatus == BackgroundServiceStatus.Running)
                {
                    ServiceStatus = BackgroundServiceStatus.Pausing;
                    RequestOperation(_EventIndex_Pause);
                }
            }
        }

        /// <summary>
        /// Same transitions as the Paused and Pausing branches of Start.
        /// </summary>
        public void Resume()
        {
            lock (_GeneralLock)
            {
                if (ServiceStatus == BackgroundServiceStatus.Paused)
                {
                    ServiceStatus = BackgroundServiceStatus.Starting;
                    RequestOperation(_EventIndex_Resume);
                }
                else if (ServiceStatus == BackgroundServiceStatus.Pausing)
                {
                    ServiceStatus = BackgroundServiceStatus.Running;
                    RequestOperation(_EventIndex_Resume);
                }
            }
        }

        /// <summary>
        /// Allowed from every active state, including Starting and Paused. A paused worker waits on
        /// the stop event as well as on resume, so it is woken either way.
        /// </summary>
        public void Stop()
        {
            lock (_GeneralLock)
            {
                if (ServiceStatus != BackgroundServiceStatus.Stopping && ServiceStatus != BackgroundServiceStatus.Stopped)
                {
                    ServiceStatus = BackgroundServiceStatus.Stopping;
                    RequestOperation(_EventIndex_Stop);
                }
            }
        }

        /// <summary>
        /// Returns whether Stopped was reached within Timeout.
        /// </summary>
        public bool StopSync(TimeSpan Timeout)
        {
            Stop();
            return WaitForStopped(Timeout);
        }

        /// <summary>
        /// Mirrors WaitForRunning: true at once when Stopped, false at once unless Stopping,
        /// otherwise it waits on the Stopped event.
        /// </summary>
        public virtual bool WaitForStopped(TimeSpan Timeout)
        {
            if (Timeout <= TimeSpan.Zero)
                throw new ArgumentException("Timeout must be > 0", "Timeout");

            lock (_StatusLock)
            {
                if (ServiceStatus == BackgroundServiceStatus.Stopped)
                    return true;
                else if (ServiceStatus != BackgroundServiceStatus.Stopping)
                    return false;
            }

            return _WaitEventForStopped.WaitOne((int)Timeout.TotalMilliseconds, true);
        }

        /// <summary>
        /// Each phase gets the full Timeout, so the call can take up to twice that. When a phase
        /// fails, Stop is requested again so the service is left heading towards Stopped.
        /// </summary>
        public bool Restart(TimeSpan Timeout)
        {
            if (!StopSync(Timeout))
            {
                Stop();
                return false;
            }

            if (!StartSync(Timeout))
            {
                Stop();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Forcibly ends the worker with Thread.Abort and waits for it to exit, then forces the
        /// status to Stopped.
        /// </summary>
        public void Abort()
        {
            Thread AbortedThread = null;
            lock (_GeneralLock)
            {
                if (_Thread != null)
                {
                    AbortedThread = _Thread;
                    _Thread.Abort();
                    _Thread = null;
                }
            }

            // Joined outside the lock: the worker's abort handler reports Stopping, and a status
            // handler that calls Run takes the lock.
            if (AbortedThread != null)
                AbortedThread.Join();

            // Requests still signaled from before the abort are cleared so a later Start does not
            // act on them. The status becomes Stopped whether or not a thread existed.
            lock (_GeneralLock)
            {
                if (AbortedThread != null)
                    foreach (ManualResetEvent CurrEvent in _WaitVector)
                        CurrEvent.Reset();

                ServiceStatus = BackgroundServiceStatus.Stopped;
            }
        }

        /// <summary>
        /// Time left before an operation is due, read from the shared stopwatch. Example: interval
        /// 10 s, LastExecute 4 s and Elapsed 9 s give 10 − 5 = 5 s. At Elapsed 20 s the result is
        /// negative and becomes zero. An id with no schedule gives TimeSpan.MaxValue.
        /// </summary>
        public TimeSpan GetEstimatedTimeForNextPeriodicOperationExecution(int Op)
        {
            if (_PeriodicOperations == null || !_PeriodicOperations.Contains(Op))
                return TimeSpan.MaxValue;

            TimeSpan LastExecute = _PeriodicOperations[Op].LastExecute;
            TimeSpan PeriodicTimeInterval = _PeriodicOperations[Op].PeriodicTimeInterval;

            TimeSpan DiffTime = _Stopwatch.Elapsed - LastExecute;
            TimeSpan EstimatedTime = PeriodicTimeInterval - DiffTime;

            if (EstimatedTime < TimeSpan.Zero)
                return TimeSpan.Zero;
            else
                return EstimatedTime;
        }

        /// <summary>
        /// Only signals the operation's event; the handler runs later on the worker thread. Setting
        /// an already signaled event changes nothing, so repeated requests made before the worker
        /// picks one up collapse into a single run.
        /// </summary>
        protected void Run(int OperationID)
        {
            // After Dispose the tables are null, and requests are ignored.
            if (_OpIndexDictionary == null)
                return;

            lock (_GeneralLock)
            {
                if (!_OpIndexDictionary.ContainsKey(OperationID))
                    throw new ArgumentOutOfRangeException(String.Format("Operation no. {0} was not assign to any handler", OperationID));

                RequestOperation(_OpIndexDictionary[OperationID]);
            }
        }

        protected bool HasPeriodicOperations
        {
            get
            {
                bool HasOperations;
                lock (_PeriodicOperationsLock)
                    HasOperations = _PeriodicOperations != null && _PeriodicOperations.Count > 0;

                return HasOperations;
            }
        }

        /// <summary>
        /// Requests each operation whose time since LastExecute exceeds its interval. Operations
        /// marked RequireIdleMode are requested only while IsSystemIdle is true. LastExecute
        /// changes only when a handler finishes, so a due operation can be requested again until it
        /// has run.
        /// </summary>
        protected void RunOverduePeriodicOperations()
        {
            if (!HasPeriodicOperations)
                return;

            if (ServiceStatus != BackgroundServiceStatus.Running)
                return;

            // Run takes _GeneralLock while this lock is held, so on this path
            // _PeriodicOperationsLock is taken before _GeneralLock.
            lock (_PeriodicOperationsLock)
            {
                foreach (PeriodicOperation OpInfo in _PeriodicOperations)
                {
                    if (_Stopwatch.Elapsed - OpInfo.LastExecute > OpInfo.PeriodicTimeInterval)
                        if ((OpInfo.RequireIdleMode && IsSystemIdle) || !OpInfo.RequireIdleMode)
                        {
                            // The status is rechecked for each item, so a pause or stop that
                            // begins mid-scan halts further requests.
                            if (ServiceStatus != BackgroundServiceStatus.Running)
                                return;
                            Run(OpInfo.OperationID);
                        }
                }
            }
        }

        /// <summary>
        /// Entry point for an outside idle signal. True requests the overdue periodic operations;
        /// false does nothing.
        /// </summary>
        public void NotifySystemIdelStateChanged(bool IsIdle)
        {
            if (IsIdle)
                RunOverduePeriodicOperations();
        }

        #region Virtual methods

        /// <summary>
        /// Defaults to true, so operations marked RequireIdleMode run like any other until a
        /// subclass overrides this.
        /// </summary>
        protected virtual bool IsSystemIdle { get { return true; } }

        protected virtual void OnPausing() { }
        protected virtual void OnResume() { }
        protected virtual void OnStopping() { }
        protected virtual void OnIdle() { }
        protected virtual void OnBeforeThreadStart() { }
        protected virtual void OnThreadStarting() { }
        protected virtual void OnProcessFinished(int OperationID) { }
        protected virtual void OnProcessStarted(int OperationID) { }
        protected virtual void OnStatusChanged(BackgroundServiceStatus NewStatus, BackgroundServiceStatus OldStatus)  { }

        /// <summary>
        /// The given enum's defined names come first, so an id that is also a basic-operation code
        /// gets the enum's name. Other known codes map to fixed labels, and anything else maps to
        /// "Op no. N".
        /// </summary>
        protected String GetOpName(int Op, Type OperationsEnum)
        {
            if (Enum.IsDefined(OperationsEnum, Op))
                return Enum.GetName(OperationsEnum, Op);

            switch (Op)
            {
                case (int)BackgroundServiceBasicOperations.ThreadCreation:
                    return "ThreadCreation";
                case (int)BackgroundServiceBasicOperations.OnBeforeThreadStart:
                    return "OnBeforeThreadStart";
                case (int)BackgroundServiceBasicOperations.OnStart:
                    return "OnThreadStarted";
                case (int)BackgroundServiceBasicOperations.OnPausing:
                    return "OnPausing";
                case (int)BackgroundServiceBasicOperations.OnResume:
                    return "OnResume";
                case (int)BackgroundServiceBasicOperations.OnStopping:
                    return "OnStopping";
                case (int)BackgroundServiceBasicOperations.OnIdle:
                    return "OnIdle";
                case (int)BackgroundServiceBasicOperations.OnProcessFinished:
                    return "OnProcessFinished";
                case (int)BackgroundServiceBasicOperations.OnStatusChanged:
                    return "OnStatusChanged";
                case (int)BackgroundServiceBasicOperations.OnDispose:
                    return "OnDispose";
                case (int)BackgroundServiceBasicOperations.OpUnknown:
                    return "Op Unknown";
                default:
                    return String.Format("Op no. {0}", Op);
            }
        }

        /// <summary>
        /// Receives every caught error with the operation id or basic-operation code it came from.
        /// Anything it throws is swallowed by NotifyOnException.
        /// </summary>
        protected abstract void OnException(int Op, Exception ex);
        protected virtual void OnDisposing() { }

        #endregion

        /// <summary>
        /// The only way requests reach the worker: it sets a slot's manual-reset event, which stays
        /// set until the worker resets it.
        /// </summary>
        private void RequestOperation(int Intex)
        {
            _WaitVector[Intex].Set();
        }

        /// <summary>
        /// Worker loop. It runs OnThreadStarting and sets Running, then takes and handles one
        /// request at a time until a stop, an abort or an unexpected error ends the loop. Outside
        /// an abort it finishes by clearing _Thread and setting Stopped.
        /// </summary>
        private void ThreadHandler()
        {
            ManualResetEvent[] _ComplexSyncObj;

            // Try to execute the OnThreadStarting event
            // It can be canceled
            try
            {
                // A throwing OnThreadStarting cancels the start. The error is reported, the status
                // returns to Stopped and the thread exits without running any handler.
                OnThreadStarting();
            }
            catch (Exception ex)
            {
                NotifyOnException((int)BackgroundServiceBasicOperations.OnStart, ex);
                ServiceStatus = BackgroundServiceStatus.Stopped;
                _Thread = null;
                return;
            }

            /* Start timer to control periodic events */
            if (HasPeriodicOperations)
                _Stopwatch.Start();
            
            ServiceStatus = BackgroundServiceStatus.Running;
            bool Finished = false;
            while (!Finished)
            {
                try
                {
                    int Index;
                    // Locks on the event array, whose reference is copied into the local. Under
                    // the lock, the zero-timeout poll takes a pending request without running any
                    // idle work first.
                    lock (_ComplexSyncObj = _WaitVector)
                    {
                        // Check with no timeout if one of the events were set.
                        Index = WaitHandle.WaitAny(_WaitVector, 0, true);

                        // If there are no waiting events, then set the idle state.
                        if (Index == WaitHandle.WaitTimeout)
                        {
                            // Reached only when nothing was pending. Idle work runs first, and any
                            // periodic requests it makes are picked up by the following wait,
                            // which lasts at most _PeriodicDelay.
                            NotifyIdle();
                            Index = WaitHandle.WaitAny(_WaitVector, _PeriodicDelay, true);
                        }
                    }
                    // If an event was signaled, then reset it.
                    if (Index != WaitHandle.WaitTimeout) _WaitVector[Index].Reset();

                    // The chosen event was reset before being acted on. A new request for it that
                    // arrives while its handler runs therefore stays signaled for the next pass.
                    if (Index == _EventIndex_Stop)
                    {
                        _CurrentProcess = null;
                        try
                        {
                            OnStopping();
                        }
                        catch (Exception ex)
                        {
                            NotifyOnException((int)BackgroundServiceBasicOperations.OnStopping, ex);
                        }
                        // Ending the loop leads to clearing _Thread and setting Stopped below.
                        Finished = true;
                    }
                    else if (Index == _EventIndex_Pause)
                    {
                        _CurrentProcess = null;
                        try
                        {
                            OnPausing();
                        }
                        catch (Exception ex)
                        {
                            NotifyOnException((int)BackgroundServiceBasicOperations.OnPausing, ex);
                        }

                        // While paused, the worker waits only on Stop and Resume. Handler requests
                        // stay signaled and are taken after resuming.
                        ManualResetEvent[] _ResumeStop = new ManualResetEvent[2];
                        _ResumeStop[0] = _WaitVector[_EventIndex_Stop];
                        _ResumeStop[1] = _WaitVector[_EventIndex_Resume];

                        ServiceStatus = BackgroundServiceStatus.Paused;
                        Index = WaitHandle.WaitAny(_ResumeStop);
                        // On resume, only the resume event is reset. On stop, the stop event stays
                        // signaled, so the next pass of the main loop takes the stop branch and
                        // runs OnStopping.
                        if (Index == 1)
                        {
                            // The service is now resuming
                            _ResumeStop[1].Reset();

                            ServiceStatus = BackgroundServiceStatus.Running;
                            try
                            {
                                OnResume();
                            }
                            catch (Exception ex)
                            {
                                NotifyOnException((int)BackgroundServiceBasicOperations.OnResume, ex);
                            }
                        }
                        else if (Index == 0)
                        {
                            // The service is now stopping
                            ServiceStatus = BackgroundServiceStatus.Stopping;
                        }
                    }
                    else if (Index != WaitHandle.WaitTimeout && _ServiceStatus == BackgroundServiceStatus.Running)
                    {
                        // Handlers run only while Running. In any other state the request's event
                        // was already reset, so that request is dropped.
                        _CurrentProcess = _IndexOpDictionary[Index];
                        try
                        {
                            // When the handler throws, NotifyProcessFinished is skipped, so
                            // LastExecute is not updated and a failed periodic operation stays
                            // due.
                            NotifyProcessStarted(_CurrentProcess.Value);
                            _Handlers[Index].Invoke();
                            NotifyProcessFinished(_CurrentProcess.Value);
                        }
                        catch (Exception ex)
                        {
                            if (_CurrentProcess.HasValue)
                                // There may be a case that _CurrentProcess doesn't have a value because another thread changed it.
                                NotifyOnException(_CurrentProcess.Value, ex);
                            else
                                NotifyOnException((int)BackgroundServiceBasicOperations.OpUnknown, ex);
                        }
                        finally
                        {
                            _CurrentProcess = null;
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // Thread.Abort lands here. The runtime raises the abort again at the end of
                    // this block, so the code after the loop is skipped, and Abort sets Stopped
                    // after Join.
                    ServiceStatus = BackgroundServiceStatus.Stopping;
                    Finished = true;
                }
                catch (Exception ex)
                {
                    // Any other escaped error ends the worker instead of looping on it.
                    NotifyOnException((int)BackgroundServiceBasicOperations.OpUnknown, ex);
                    ServiceStatus = BackgroundServiceStatus.Stopping;
                    Finished = true;
                }
            }

            // Clearing the thread lets a later Start create a new worker.
            _Thread = null;
            ServiceStatus = BackgroundServiceStatus.Stopped;
        }

        /// <summary>
        /// Hook failures are reported under their own basic-operation code and never stop the
        /// handler from running.
        /// </summary>
        private void NotifyProcessStarted(int OperationID)
        {
            try
            {
                OnProcessStarted(OperationID);
            }
            catch (Exception ex)
            {
                NotifyOnException((int)BackgroundServiceBasicOperations.OnProcessStarted, ex);
            }
        }

        private void NotifyProcessFinished(int OperationID)
        {
            // Records the completion time on the shared stopwatch. RunOverduePeriodicOperations
            // and GetEstimatedTimeForNextPeriodicOperationExecution measure against this value.
            if (HasPeriodicOperations && _PeriodicOperations.Contains(OperationID))
                _PeriodicOperations[OperationID].LastExecute = _Stopwatch.Elapsed; 

            try
            {
                OnProcessFinished(OperationID);
            }
            catch (Exception ex)
            {
                NotifyOnException((int)BackgroundServiceBasicOperations.OnProcessFinished, ex);
            }
        }

        /// <summary>
        /// Swallows anything OnException throws, so error reporting cannot break the worker loop or
        /// a control call.
        /// </summary>
        private void NotifyOnException(int Op, Exception ex)
        {
            try
            {
                OnException(Op, ex);
            }
            catch   {}
        }

        /// <summary>
        /// Called by the worker whenever no request is pending: it runs OnIdle, then requests
        /// overdue periodic operations.
        /// </summary>
        protected void NotifyIdle()
        {
            try
            {
                OnIdle();
            }
            catch (Exception ex)
            {
                NotifyOnException((int)BackgroundServiceBasicOperations.OnIdle, ex);
            }

            if (HasPeriodicOperations)
                RunOverduePeriodicOperations();
        }
        #region Supplementary Classes

        /// <summary>
        /// Operation id to handler map, as returned by GetHandlers.
        /// </summary>
        public class HandlersCollection : Dictionary<int, BackgroundMethodHandler>
        {
            public HandlersCollection() : base() { }
            public HandlersCollection(int Capacity) : base(Capacity) { }
        }

        /// <summary>
        /// Periodic schedules keyed by operation id. Add throws on a duplicate id, and the indexer
        /// throws for a missing one.
        /// </summary>
        public class PeriodicOperationCollection : IEnumerable<PeriodicOperation>
        {
            private Dictionary<int, PeriodicOperation> _InnerDictionary;

            public PeriodicOperationCollection()
            {
                _InnerDictionary = new Dictionary<int, PeriodicOperation>();
            }

            public PeriodicOperationCollection(int Capacity)
            {
                _InnerDictionary = new Dictionary<int, PeriodicOperation>(Capacity);
            }

            public PeriodicOperation this[int OperationID]
            {
                get
                {
                    return _InnerDictionary[OperationID];
                }
            }

            public void Add(int OperationID, TimeSpan PeriodicTimeInterval, bool RequireIdleMode)
            {
                _InnerDictionary.Add(OperationID, new PeriodicOperation(OperationID, PeriodicTimeInterval, RequireIdleMode));
            }

            public void Add(PeriodicOperation OperationInfo)
            {
                if (OperationInfo == null)
                    throw new ArgumentNullException("OperationInfo can't be null");

                _InnerDictionary.Add(OperationInfo.OperationID, OperationInfo);
            }

            public void Remove(int OperationID)
            {
                _InnerDictionary.Remove(OperationID);
            }

            public bool Contains(int OperationID)
            {
                return _InnerDictionary.ContainsKey(OperationID);
            }

            public int Count
            {
                get
                {
                    return _InnerDictionary.Count;
                }
            }

            #region IEnumerable<PeriodicOperation> Members

            public IEnumerator<PeriodicOperation> GetEnumerator()
            {
                return new Enumerator<PeriodicOperation>(_InnerDictionary.Values.GetEnumerator());
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _InnerDictionary.Values.GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// One schedule. LastExecute is a stopwatch reading, zero until the operation first
        /// completes, and it is the only field that changes.
        /// </summary>
        public class PeriodicOperation
        {
            public readonly int OperationID;
            public readonly TimeSpan PeriodicTimeInterval;
            public TimeSpan LastExecute;
            public readonly bool RequireIdleMode;

            internal PeriodicOperation(int OperationID, TimeSpan PeriodicTimeInterval, bool RequireIdleMode)
            {
                this.OperationID = OperationID;
                this.PeriodicTimeInterval = PeriodicTimeInterval;
                this.RequireIdleMode = RequireIdleMode;
            }
        }

        /// <summary>
        /// Signature every handler must match: no arguments, no result.
        /// </summary>
        public delegate void BackgroundMethodHandler();

        #endregion

        #region Events
        public class StatusChangedEventArgs : EventArgs
        {
            public readonly BackgroundServiceStatus OldStatus;
            public readonly BackgroundServiceStatus NewStatus;

            public StatusChangedEventArgs(BackgroundServiceStatus oldStatus, BackgroundServiceStatus newStatus)
            {
                OldStatus = oldStatus;
                NewStatus = newStatus;
            }
        }

        public delegate void StatusChangedHandler(BackgroundServiceHandler Sender, StatusChangedEventArgs e);

        /// <summary>
        /// Raised after OnStatusChanged, on whichever thread changed the status.
        /// </summary>
        public event StatusChangedHandler eStatusChanged;
        /// <summary>
        /// Runs the virtual hook and then the event, each guarded separately so a failure in one
        /// still lets the other run. Both failures are reported under OnStatusChanged. The event
        /// args take the old status first, the reverse of this method's parameters.
        /// </summary>
        protected void NotifyStatusChanged(BackgroundServiceStatus NewStatus, BackgroundServiceStatus OldStatus)
        {
            try
            {
                OnStatusChanged(NewStatus, OldStatus);
            }
            catch (Exception ex)
            {
                NotifyOnException((int)BackgroundServiceBasicOperations.OnStatusChanged, ex);
            }

            try
            {
                if (eStatusChanged != null)
                    eStatusChanged(this, new StatusChangedEventArgs(OldStatus, NewStatus));
            }
            catch (Exception ex)
            {
                NotifyOnException((int)BackgroundServiceBasicOperations.OnStatusChanged, ex);
            }
        }
        #endregion
    }
}
