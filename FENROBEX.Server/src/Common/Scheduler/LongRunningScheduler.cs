/*
 * Runs unstarted tasks in first-in, first-out order, with no more than a fixed number of drain
 * loops active at once. It also exposes two lazily created shared instances, capped at 3 and 100
 * loops. QueueTask appends a task to a shared linked list and, while the loop count is under the
 * cap, starts another async drain loop. Each drain loop starts and awaits one task at a time, and
 * exits, decrementing the count, when it finds the list empty. The list and the loop counter are
 * only touched while holding a lock on the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Server.Common.Scheduler
{
    public class LongRunningScheduler
    {
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_HISTORICAL_MANAGER = 3;
        private const int DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_REQUESTS = 100;

        /// <summary>
        /// This is double-checked lazy creation. The volatile field lets the unlocked first check
        /// see a fully built instance, and the second check inside the lock stops two racing
        /// callers from each creating one; RequestHandlerInstance below repeats the pattern.
        /// </summary>
        private static volatile LongRunningScheduler _historicalHandlerInstance = null;
        private static readonly object _historicalHandlerLock = new object();
        public static LongRunningScheduler HistoricalHandlerInstance
        {
            get
            {
                if (_historicalHandlerInstance == null)
                {
                    lock (_historicalHandlerLock)
                    {
                        if (_historicalHandlerInstance == null)
                        {
                            _historicalHandlerInstance = new LongRunningScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_HISTORICAL_MANAGER);
                        }
                    }
                }
                return _historicalHandlerInstance;
            }
        }



        private static volatile LongRunningScheduler _requestHandlerInstance = null;
        private static readonly object _requestHandlerLock = new object();
        public static LongRunningScheduler RequestHandlerInstance
        {
            get
            {
                if (_requestHandlerInstance == null)
                {
                    lock (_requestHandlerLock)
                    {
                        if (_requestHandlerInstance == null)
                        {
                            _requestHandlerInstance = new LongRunningScheduler(DEFAULT_NUMBER_OF_WORKING_THREADS_FOR_REQUESTS);
                        }
                    }
                }
                return _requestHandlerInstance;
            }
        }


        private readonly int _maxDegreeOfParallelism;
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        private int _delegatesQueuedOrRunning;

        /// <summary>
        /// Rejects caps below 1, since with a cap of 0 QueueTask would append tasks without ever
        /// starting a loop to run them.
        /// </summary>
        public LongRunningScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1)
            {
                throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            }
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
        }


        /// <summary>
        /// Returns the same task it was given so the caller can await it. The task runs later,
        /// when a drain loop reaches it.
        /// </summary>
        public Task QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                // The check and increment happen under the same lock the drain loop uses for its
                // empty check and decrement, so a task appended here is either taken by a running
                // loop or gets a new one. Example: with cap 3 and 3 loops running, a fourth task
                // is only appended and waits.
                if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                {
                    ++_delegatesQueuedOrRunning;
                    // Not awaited. The async loop runs synchronously on this thread, re-entering
                    // the lock this method already holds (Monitor allows that), until it reaches
                    // an await that does not complete at once; then control returns here.
                    NotifyThreadPoolOfPendingWork(task);
                }
            }
            return task;
        }

        /// <summary>
        /// Each loop takes the front task, starts it, awaits it, then takes the next, so each loop
        /// has at most one of its tasks in flight. Together the loops run no more tasks at once
        /// than the cap.
        /// </summary>
        private async Task NotifyThreadPoolOfPendingWork(Task function)
        {
            try
            {
                while (true)
                {
                    Task item;
                    lock (_tasks)
                    {
                        if (_tasks.Count == 0)
                        {
                            --_delegatesQueuedOrRunning;
                            break;
                        }


                        item = _tasks.First.Value;
                        _tasks.RemoveFirst();
                    }

                    // Run the task.
                    try
                    {
                        // Start throws if the task was already started; the catch below absorbs
                        // that and the loop moves on to the next task.
                        item.Start();

                        // A faulted or cancelled task throws here. The task itself carries the
                        // error to its awaiting caller, so this loop moves on to the next one.
                        await item;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
