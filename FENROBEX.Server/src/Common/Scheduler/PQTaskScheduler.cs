/*
 * Provides a TaskScheduler that runs queued tasks in first-in, first-out order on thread-pool
 * threads, with the number of concurrent drain loops capped per instance. A set of lazily created
 * shared instances gives each workload its own queue and cap; some caps follow the processor
 * count. QueueTask appends to a linked list and queues another drain loop to the pool while the
 * loop count is under the cap. Each loop gives its thread the instance's configured priority, runs
 * tasks until the list is empty, then decrements the count and restores the thread's priority.
 * TryExecuteTaskInline lets a thread that is already draining run a waited-on task directly. Three
 * further properties return queues taken from one shared QueuedTaskScheduler rather than a
 * PQTaskScheduler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Server.Common.Scheduler
{
    public class PQTaskScheduler : TaskScheduler
    {
        /// <summary>
        /// These are loop caps for the shared instances. For several properties the cap is a floor,
        /// and those properties use the processor count instead when it is larger.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS = 4;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_REQUESTS_HANDLER = 100;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_INSTANT_DATA_FETCH = 4;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FETCH = 10;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FTP_SCANNING = 100;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FETCHING_FILES = 4;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_DISK = 100000;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_EVENTS = 100;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FILE_PROCESS = 4;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_DATA_MANAGER = 4;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_LOADING_ADD_ON = 4;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_MATH_PROCESSOR = 4;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_INNER_TASKS = 2;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_HISTORICAL_TASKS = 10;

        /// <summary>
        /// This lock and field belong to RequestHandlerInstance below. Each shared instance pairs a
        /// lock with a volatile field for double-checked creation: the unlocked check skips the
        /// lock once the instance exists, and the check inside the lock stops racing callers from
        /// each building one.
        /// </summary>
        private static readonly object _requestHandlerInstanceLock = new object();
        private static volatile PQTaskScheduler _requestHandlerInstance = null;
        /// <summary>
        /// Uses the parameterless constructor, so its cap is the processor count, or 4 if reading
        /// that throws.
        /// </summary>
        public static PQTaskScheduler DataBaseInstance
        {
            get
            {
                if (_dataBaseInstance == null)
                {
                    lock (_dataBaseInstanceLock)
                    {
                        if (_dataBaseInstance == null)
                        {
                            _dataBaseInstance = new PQTaskScheduler();
                        }
                    }
                }
                return _dataBaseInstance;
            }
        }

        private static readonly object _dataBaseInstanceLock = new object();
        private static volatile PQTaskScheduler _dataBaseInstance = null;
        public static PQTaskScheduler RequestHandlerInstance
        {
            get
            {
                if (_requestHandlerInstance == null)
                {
                    lock (_requestHandlerInstanceLock)
                    {
                        if (_requestHandlerInstance == null)
                        {
                            _requestHandlerInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_REQUESTS_HANDLER);
                            // Worker threads of this instance run each task at AboveNormal
                            // priority instead of Normal.
                            _requestHandlerInstance._DefaultThreadPriority = ThreadPriority.AboveNormal;
                        }
                    }
                }
                return _requestHandlerInstance;
            }
        }

        private static PQTaskScheduler _insertHistoricalDataInstance;
        public static PQTaskScheduler InsertHistoricalData
        {
            get
            {
                if (_insertHistoricalDataInstance == null)
                {
                    // The lock object for this property, _insertHistoricalDataLock, is declared
                    // further down beside QueueTask.
                    lock (_insertHistoricalDataLock)
                    {
                        if (_insertHistoricalDataInstance == null)
                        {
                            // The cap is twice the processor count; for example, 4 processors give
                            // 8 loops. If reading the count throws, the catch sets the cap to 8.
                            int processors = 0;

                            try
                            {
                                processors = Environment.ProcessorCount * 2;
                            }
                            catch
                            {
                                processors = 8;
                            }

                            _insertHistoricalDataInstance = new PQTaskScheduler(processors);
                        }
                    }
                }
                return _insertHistoricalDataInstance;
            }
        }

        private static readonly object _instantDataFetchLock = new object();
        private static volatile PQTaskScheduler _instantDataFetchInstance = null;
        public static PQTaskScheduler InstantDataFetch
        {
            get
            {
                if (_instantDataFetchInstance == null)
                {
                    lock (_instantDataFetchLock)
                    {
                        if (_instantDataFetchInstance == null)
                        {
                            // Fixed cap of 4 loops, whatever the processor count.
                            _instantDataFetchInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_INSTANT_DATA_FETCH);
                        }
                    }
                }
                return _instantDataFetchInstance;
            }
        }



        private static readonly object _confFetchLock = new object();
        private static volatile PQTaskScheduler _confFetchInstance = null;
        /// <summary>
        /// ConfFetch and EventFetch both use the fetch cap of 10, but they are separate instances,
        /// so each has its own list and up to 10 loops of its own.
        /// </summary>
        public static PQTaskScheduler ConfFetch
        {
            get
            {
                if (_confFetchInstance == null)
                {
                    lock (_confFetchLock)
                    {
                        if (_confFetchInstance == null)
                        {
                            _confFetchInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FETCH);
                        }
                    }
                }
                return _confFetchInstance;
            }
        }

        private static readonly object _historicalDataFetchLock = new object();
        private static volatile PQTaskScheduler _historicalDataFetchInstance = null;
        public static PQTaskScheduler HistoricalDataFetch
        {
            get
            {
                if (_historicalDataFetchInstance == null)
                {
                    lock (_historicalDataFetchLock)
                    {
                        if (_historicalDataFetchInstance == null)
                        {
                            // Fixed cap of 10 at Normal priority. Unlike HistoricalCalculation, it
                            // neither scales with processors nor lowers its priority.
                            _historicalDataFetchInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_HISTORICAL_TASKS);
                        }
                    }
                }
                return _historicalDataFetchInstance;
            }
        }

        private static readonly object _eventFetchLock = new object();
        private static volatile PQTaskScheduler _eventFetchInstance = null;
        public static PQTaskScheduler EventFetch
        {
            get
            {
                if (_eventFetchInstance == null)
                {
                    lock (_eventFetchLock)
                    {
                        if (_eventFetchInstance == null)
                        {
                            _eventFetchInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FETCH);
                        }
                    }
                }
                return _eventFetchInstance;
            }
        }

        private static readonly object _ftpScanningInstanceLock = new object();
        private static volatile PQTaskScheduler _ftpScanningInstance = null;
        public static PQTaskScheduler FTPScanningInstance
        {
            get
            {
                if (_ftpScanningInstance == null)
                {
                    lock (_ftpScanningInstanceLock)
                    {
                        if (_ftpScanningInstance == null)
                        {
                            try
                            {
                                // The cap is the larger of the processor count and 100: a
                                // 16-processor machine gets 100 and a 128-processor machine gets
                                // 128. If reading the count throws, the catch uses 100.
                                if (Environment.ProcessorCount > DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FTP_SCANNING)
                                {
                                    _ftpScanningInstance = new PQTaskScheduler(Environment.ProcessorCount);
                                }
                                else
                                {
                                    _ftpScanningInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FTP_SCANNING);
                                }
                            }
                            catch
                            {
                                _ftpScanningInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FTP_SCANNING);
                            }
                        }
                    }
                }
                return _ftpScanningInstance;
            }
        }

        private static readonly object _ftpDownloadingInstanceLock = new object();
        private static volatile PQTaskScheduler _ftpDownloadingInstance = null;
        public static PQTaskScheduler FileFetcherInstance
        {
            get
            {
                if (_ftpDownloadingInstance == null)
                {
                    lock (_ftpDownloadingInstanceLock)
                    {
                        if (_ftpDownloadingInstance == null)
                        {
                            try
                            {
                                // The cap is the larger of the processor count and 4: 2 processors
                                // give 4, and 12 give 12. The catch uses 4.
                                if (Environment.ProcessorCount > DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FETCHING_FILES)
                                {
                                    _ftpDownloadingInstance = new PQTaskScheduler(Environment.ProcessorCount);
                                }
                                else
                                {
                                    _ftpDownloadingInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FETCHING_FILES);
                                }
                            }
                            catch
                            {
                                _ftpDownloadingInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FETCHING_FILES);
                            }
                        }
                    }
                }
                return _ftpDownloadingInstance;
            }
        }

        private static readonly object _dataManagerInstanceLock = new object();
        private static volatile PQTaskScheduler _dataManagerInstance = null;
        public static PQTaskScheduler DataManagerInstance
        {
            get
            {
                if (_dataManagerInstance == null)
                {
                    lock (_dataManagerInstanceLock)
                    {
                        if (_dataManagerInstance == null)
                        {
                            try
                            {
                                // Same rule with the data manager floor of 4: the larger of the
                                // processor count and 4, or 4 if reading the count throws.
                                if (Environment.ProcessorCount > DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_DATA_MANAGER)
                                {
                                    _dataManagerInstance = new PQTaskScheduler(Environment.ProcessorCount);
                                }
                                else
                                {
                                    _dataManagerInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_DATA_MANAGER);
                                }
                            }
                            catch
                            {
                                _dataManagerInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_DATA_MANAGER);
                            }
                        }
                    }
                }
                return _dataManagerInstance;
            }
        }

        private static readonly object _diskInstanceLock = new object();
        private static volatile PQTaskScheduler _diskInstance = null;
        public static PQTaskScheduler DiskInstance
        {
            get
            {
                if (_diskInstance == null)
                {
                    lock (_diskInstanceLock)
                    {
                        if (_diskInstance == null)
                        {
                            // With a cap of 100000, almost every QueueTask call that finds loops
                            // busy queues another pool work item. The number of loops then tracks
                            // how many tasks are queued at once, not a fixed limit.
                            _diskInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_DISK);
                        }
                    }
                }
                return _diskInstance;
            }
        }

        private static readonly object _historicalCalculationLock = new object();
        private static volatile PQTaskScheduler _historicalCalculation = null;
        public static PQTaskScheduler HistoricalCalculation
        {
            get
            {
                if (_historicalCalculation == null)
                {
                    lock (_historicalCalculationLock)
                    {
                        if (_historicalCalculation == null)
                        {
                            try
                            {
                                // Above 10 processors the cap is twice the processor count;
                                // otherwise it is 10. For example, 8 processors give 10 and 16
                                // give 32.
                                if (Environment.ProcessorCount > DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_HISTORICAL_TASKS)
                                {
                                    _historicalCalculation = new PQTaskScheduler(Environment.ProcessorCount * 2);
                                }
                                else
                                {
                                    _historicalCalculation = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_HISTORICAL_TASKS);
                                }
                            }
                            catch
                            {
                                _historicalCalculation = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_HISTORICAL_TASKS);
                            }
                        }

                        // Runs after the inner null check, not inside it. Every thread that enters
                        // this lock applies it, including one that finds the instance already
                        // built, and each time it sets the same Lowest priority.
                        _historicalCalculation._DefaultThreadPriority = ThreadPriority.Lowest;
                    }
                }
                return _historicalCalculation;
            }
        }

        private static readonly object _eventsInstanceLock = new object();
        private static volatile PQTaskScheduler _eventsInstance = null;
        public static PQTaskScheduler EventsInstance
        {
            get
            {
                if (_eventsInstance == null)
                {
                    lock (_eventsInstanceLock)
                    {
                        if (_eventsInstance == null)
                        {
                            // Uses the same 100000 cap as DiskInstance, so its loop count also
                            // grows with the number of tasks queued at once.
                            _eventsInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_DISK);
                        }
                    }
                }
                return _eventsInstance;
            }
        }

        private static readonly object _fileProcessInstanceLock = new object();
        private static volatile PQTaskScheduler _fileProcessInstance = null;
        public static PQTaskScheduler FileProcessInstance
        {
            get
            {
                if (_fileProcessInstance == null)
                {
                    lock (_fileProcessInstanceLock)
                    {
                        if (_fileProcessInstance == null)
                        {
                            try
                            {
                                // The larger of the processor count and 4, with 4 used if reading
                                // the count throws.
                                if (Environment.ProcessorCount > DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FILE_PROCESS)
                                {
                                    _fileProcessInstance = new PQTaskScheduler(Environment.ProcessorCount);
                                }
                                else
                                {
                                    _fileProcessInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FILE_PROCESS);
                                }
                            }
                            catch
                            {
                                _fileProcessInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_FILE_PROCESS);
                            }

                        }
                    }
                }
                return _fileProcessInstance;
            }
        }


        private static readonly object _dataComposerMathProcessorCalculateLock = new object();
        private static volatile TaskScheduler _dataComposerMathProcessorCalculateInstance = null;
        public static TaskScheduler DataComposerMathProcessorCalculateInstance
        {
            get
            {
                if (_dataComposerMathProcessorCalculateInstance == null)
                {
                    lock (_dataComposerMathProcessorCalculateLock)
                    {
                        if (_dataComposerMathProcessorCalculateInstance == null)
                        {
                            // The shared QueuedTaskScheduler is created at most once across the
                            // three math-processor properties. Its own lock and double check sit
                            // inside each property's lock, and it is sized to the processor count,
                            // or 4 if reading that throws.
                            if (_queuedScheduler == null)
                            {
                                lock (_queuedSchedulerLock)
                                {
                                    int _procCount;
                                    try
                                    {
                                        _procCount = Environment.ProcessorCount;
                                    }
                                    catch
                                    {
                                        _procCount = DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_MATH_PROCESSOR;
                                    }
                                    if (_queuedScheduler == null)
                                    {
                                        _queuedScheduler = new QueuedTaskScheduler(_procCount);
                                    }
                                }
                            }

                            // Each math-processor property gets its own queue from the shared
                            // scheduler, passing 0 here and 1 and 2 in the other two. All three
                            // are therefore served by one scheduler object, not by separate
                            // PQTaskScheduler instances.
                            _dataComposerMathProcessorCalculateInstance = _queuedScheduler.ActivateNewQueue(0);
                        }
                    }
                }

                return _dataComposerMathProcessorCalculateInstance;
            }
        }

        private static readonly object _stage1CalculationsMathProcessorCalculateLock = new object();
        private static volatile TaskScheduler _stage1CalculationsMathProcessorCalculateInstance = null;
        public static TaskScheduler Stage1CalculationsMathProcessorCalculateInstance
        {
            get
            {
                if (_stage1CalculationsMathProcessorCalculateInstance == null)
                {
                    lock (_stage1CalculationsMathProcessorCalculateLock)
                    {
                        if (_stage1CalculationsMathProcessorCalculateInstance == null)
                        {
                            if (_queuedScheduler == null)
                            {
                                lock (_queuedSchedulerLock)
                                {
                                    int _procCount;
                                    try
                                    {
                                        _procCount = Environment.ProcessorCount;
                                    }
                                    catch
                                    {
                                        _procCount = DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_MATH_PROCESSOR;
                                    }
                                    if (_queuedScheduler == null)
                                    {
                                        _queuedScheduler = new QueuedTaskScheduler(_procCount);
                                    }
                                }
                            }

                            // The second of the three queues, requested with argument 1 from the
                            // same shared scheduler as the other two.
                            _stage1CalculationsMathProcessorCalculateInstance = _queuedScheduler.ActivateNewQueue(1);
                        }
                    }
                }

                return _stage1CalculationsMathProcessorCalculateInstance;
            }
        }

        private static readonly object _historicalDataMathProcessorCalculateLock = new object();
        private static volatile TaskScheduler _historicalDataMathProcessorCalculateInstance = null;
        public static TaskScheduler HistoricalDataMathProcessorCalculateInstance
        {
            get
            {
                if (_historicalDataMathProcessorCalculateInstance == null)
                {
                    lock (_historicalDataMathProcessorCalculateLock)
                    {
                        if (_historicalDataMathProcessorCalculateInstance == null)
                        {
                            if (_queuedScheduler == null)
                            {
                                lock (_queuedSchedulerLock)
                                {
                                    int _procCount;
                                    try
                                    {
                                        _procCount = Environment.ProcessorCount;
                                    }
                                    catch
                                    {
                                        _procCount = DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_MATH_PROCESSOR;
                                    }
                                    if (_queuedScheduler == null)
                                    {
                                        _queuedScheduler = new QueuedTaskScheduler(_procCount);
                                    }
                                }
                            }

                            // The third queue, requested with argument 2. Whichever of the three
                            // properties is read first creates the shared scheduler.
                            _historicalDataMathProcessorCalculateInstance = _queuedScheduler.ActivateNewQueue(2);
                        }
                    }
                }

                return _historicalDataMathProcessorCalculateInstance;
            }
        }


        /// <summary>
        /// ThreadStatic gives each thread its own copy, false until a drain loop sets it. Because
        /// the field is static, it is shared by all instances: a thread draining any
        /// PQTaskScheduler counts as processing for every instance in TryExecuteTaskInline.
        /// </summary>
        [ThreadStatic]
        private static volatile bool _currentThreadIsProcessingItems;
        /// <summary>
        /// Volatile so that a change made through SetMaximumConcurrencyLevel on one thread is seen
        /// by QueueTask and MaximumConcurrencyLevel on others.
        /// </summary>
        private volatile int _maxDegreeOfParallelism;

        private static readonly object _loadingAddOnInstanceLock = new object();
        private static volatile PQTaskScheduler _loadingAddOnInstance = null;
        public static PQTaskScheduler LoadingAddOnInstance
        {
            get
            {
                if (_loadingAddOnInstance == null)
                {
                    lock (_loadingAddOnInstanceLock)
                    {
                        if (_loadingAddOnInstance == null)
                        {
                            // Fixed cap of 4 loops at Normal priority.
                            _loadingAddOnInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_LOADING_ADD_ON);
                        }
                    }
                }

                return _loadingAddOnInstance;
            }
        }

        private static readonly object _innerTkasLock = new object();
        private static volatile PQTaskScheduler _innerTkasInstance = null;
        public static PQTaskScheduler InnerTasksInstance
        {
            get
            {
                if (_innerTkasInstance == null)
                {
                    lock (_innerTkasLock)
                    {
                        if (_innerTkasInstance == null)
                        {
                            // Fixed cap of 2, the smallest of the shared instances.
                            _innerTkasInstance = new PQTaskScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_INNER_TASKS);
                        }
                    }
                }

                return _innerTkasInstance;
            }
        }
        /// <summary>
        /// Number of drain loops queued to the pool or running. It is changed only under the list
        /// lock and read without it by NumberOfWorkingThreads.
        /// </summary>
        private volatile int _delegatesQueuedOrRunning;
        /// <summary>
        /// FIFO queue of tasks waiting for a drain loop. It also serves as the lock object for
        /// every queue and counter change.
        /// </summary>
        private readonly System.Collections.Generic.LinkedList<System.Threading.Tasks.Task> _tasks = new System.Collections.Generic.LinkedList<System.Threading.Tasks.Task>();
        /// <summary>
        /// Priority a drain loop gives its pool thread before each task. It is Normal unless a
        /// property or DefaultThreadPriority changes it, and a change affects the next task each
        /// loop runs.
        /// </summary>
        ThreadPriority _DefaultThreadPriority;
        /// <summary>
        /// Private, so instances come only from the shared properties; every shown caller passes a
        /// positive cap.
        /// </summary>
        private PQTaskScheduler(int NumberOfWorkingThreads)
        {
            _maxDegreeOfParallelism = NumberOfWorkingThreads;

            _DefaultThreadPriority = ThreadPriority.Normal;
        }

        private PQTaskScheduler()
        {
            try
            {
                // Environment.ProcessorCount is read inside a try, and the catch falls back to a
                // cap of 4.
                _maxDegreeOfParallelism = Environment.ProcessorCount;
            }
            catch
            {
                _maxDegreeOfParallelism = DEFAULT_NUMBER_OF_WORKING_THREADS;
            }

            _DefaultThreadPriority = ThreadPriority.Normal;
        }

        public sealed override int MaximumConcurrencyLevel
        {
            get
            {
                // Reflects the current cap, including any value set later through
                // SetMaximumConcurrencyLevel.
                return _maxDegreeOfParallelism;
            }
        }

        public int SetMaximumConcurrencyLevel
        {
            set
            {
                // Only later QueueTask calls use the new cap. Lowering it does not stop loops
                // already running, and raising it adds loops only as new tasks arrive. Example:
                // with cap 4 and 4 loops busy, setting 6 lets the next two queued tasks each start
                // a loop.
                _maxDegreeOfParallelism = value;
            }
        }

        /// <summary>
        /// Get the number of working threads
        /// </summary>
        public int NumberOfWorkingThreads
        {
            get
            {
                // Counts drain loops, including ones queued to the pool but not yet started, not
                // tasks or OS threads.
                return _delegatesQueuedOrRunning;
            }
        }

        /// <summary>
        /// Get the number of tasks in queue
        /// </summary>
        public int NumberOfThreadsInQueue
        {
            get
            {
                // Read without taking the list lock.
                return _tasks.Count;
            }
        }

        /// <summary>
        /// Get Set working thread priority
        /// </summary>
        public ThreadPriority DefaultThreadPriority
        {
            get
            {
                return _DefaultThreadPriority;
            }
            set {
                _DefaultThreadPriority = value;
            }
        }

        public void ClearQueue()
        {
            lock (_tasks)
            {
                // Drops tasks no loop has taken yet, so this scheduler does not run them. Tasks
                // already running continue, and each loop exits once it finds the list empty.
                _tasks.Clear();
            }
        }


        /// <summary>
        /// Backs the three math-processor properties and is created by whichever of them is read
        /// first.
        /// </summary>
        private static QueuedTaskScheduler _queuedScheduler = null;
        private static readonly object _queuedSchedulerLock = new object();
        protected sealed override void QueueTask(System.Threading.Tasks.Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                // The check and increment share the list lock with the loop's empty check and
                // decrement, so an appended task is either taken by a running loop or gets a new
                // one. Example: with cap 4 and 4 loops running, a fifth task is only appended and
                // waits.
                if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                {
                    ++_delegatesQueuedOrRunning;
                    // Called inside the lock, but it only queues a pool work item, so the lock is
                    // released before the loop starts on another thread.
                    NotifyThreadPoolOfPendingWork();
                }
            }
        }

        private static readonly object _insertHistoricalDataLock = new object();

        private void NotifyThreadPoolOfPendingWork()
        {
            // UnsafeQueueUserWorkItem does not flow the caller's ExecutionContext into the loop.
            System.Threading.ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(_ =>
            {
                // Saved so the finally block hands the pool thread back with the priority it had
                // before this loop.
                ThreadPriority originalPriority = Thread.CurrentThread.Priority;
                // Set for the whole loop and cleared in finally, which is what lets
                // TryExecuteTaskInline accept work on this thread.
                _currentThreadIsProcessingItems = true;
                try{
                    while (true) {
                        Task item;
                        lock (_tasks)
                        {
                            if (_tasks.Count == 0)
                            {
                                // The decrement happens under the lock, in the same step as
                                // finding the list empty. QueueTask therefore never counts a loop
                                // that has already decided to exit, and no task is left in the
                                // list without a loop.
                                --_delegatesQueuedOrRunning;
                                break;
                            }

                            // Get the next item from the queue
                            item = _tasks.First.Value;
                            // Taking from the front keeps first-in, first-out order. The task then
                            // runs outside the lock, so QueueTask and other loops are not blocked
                            // while it executes.
                            _tasks.RemoveFirst();
                        }



                        // Set before every task because pool threads are reused. The priority
                        // is restored on the pool thread when the loop ends.
                        Thread.CurrentThread.Priority = _DefaultThreadPriority;
                        // Execute the task we pulled out of the queue
                        base.TryExecuteTask(item);
                    }
                }
                finally { _currentThreadIsProcessingItems = false; Thread.CurrentThread.Priority = originalPriority; }
            }), null);
        }

        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Threads that are not draining a loop get false, so the task stays queued for a loop.
            // On a draining thread, a task being waited on can run right there instead.
            if (!_currentThreadIsProcessingItems)
            {
                return false;
            }

            // If the task was previously queued, remove it from the queue
            if (taskWasPreviouslyQueued)
            {
                // The removal result is ignored. If a loop has already taken the task,
                // TryExecuteTask below returns false rather than running it twice.
                TryDequeue(task);
            }

            // Try to run the task.
            return TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (_tasks)
            {
                // Returns false if a loop has already taken the task or it is not in this list.
                return _tasks.Remove(task);
            }
        }

        protected sealed override System.Collections.Generic.IEnumerable<System.Threading.Tasks.Task> GetScheduledTasks()
        {
            bool lockTaken = false;
            try
            {
                // TryEnter does not wait. If another thread holds the list lock, the method throws
                // NotSupportedException instead of blocking; on success it returns a copy, so the
                // caller iterates outside the lock.
                Monitor.TryEnter(_tasks, ref lockTaken);
                if (lockTaken)
                {
                    return _tasks.ToArray();
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_tasks);
                }
            }
        }
    }
}
