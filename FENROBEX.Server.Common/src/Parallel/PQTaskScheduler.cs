/*
 * Runs PQTask items on ThreadPool threads, in the queue's sorted order, while capping how many
 * pool workers run at once. QueueTask adds the task and, if the worker count is under the cap,
 * counts a new worker and posts it. Each worker dequeues and runs tasks until the queue is empty,
 * then lowers the count. If tasks remain and there is room, it counts itself again and repeats.
 * The worker count and the queue are guarded together by locking the queue object, always taken
 * before PQTaskQueue's inner lock. Only PQTask instances are accepted.
 */
namespace FENROBEX.Server.Common.Parallel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides a task scheduler that ensures a maximum concurrency level while 
    /// running on top of the ThreadPool.
    /// </summary>
    public class PQTaskScheduler : TaskScheduler
    {
        const int DEFAULT_NUMBER_OF_WORKING_THREADS = 4;
        /// <summary>
        /// Per-thread flag set only while a pool thread runs this scheduler's worker loop.
        /// TryExecuteTaskInline uses it to allow inlining only on those threads.
        /// </summary>
        [ThreadStatic]
        private static volatile bool _currentThreadIsProcessingItems;

        readonly PQTaskQueue _tasks = new PQTaskQueue();

        private volatile int _maxDegreeOfParallelism;
        public sealed override int MaximumConcurrencyLevel
        {
            get
            {
                return _maxDegreeOfParallelism;
            }
        }

        /// <summary>
        /// Running workers read the cap on every loop pass. After a decrease, they leave their loop
        /// once the worker count exceeds the new value; an increase starts extra workers only
        /// through later QueueTask calls.
        /// </summary>
        public int SetMaximumConcurrencyLevel
        {
            set
            {
                _maxDegreeOfParallelism = value;
            }
        }

        /// <summary>
        /// Counts worker loops that are posted or running, not OS threads. It is changed only under
        /// the queue lock.
        /// </summary>
        private volatile int _delegatesQueuedOrRunning;
        public int NumberOfWorkingThreads
        {
            get
            {
                return _delegatesQueuedOrRunning;
            }
        }

        public int NumberOfThreadsInQueue
        {
            get
            {
                return _tasks.Count;
            }
        }
        
        private System.Threading.ThreadPriority _DefaultThreadPriority;
        public System.Threading.ThreadPriority DefaultThreadPriority
        {
            get
            {
                return _DefaultThreadPriority;
            }
            set
            {
                _DefaultThreadPriority = value;
            }
        }

        public PQTaskScheduler()
        {
            try
            {
                // Falls back to 4 workers if reading the processor count throws.
                _maxDegreeOfParallelism = Environment.ProcessorCount;
            }
            catch
            {
                _maxDegreeOfParallelism = DEFAULT_NUMBER_OF_WORKING_THREADS;
            }
            _DefaultThreadPriority = ThreadPriority.Normal;
        }

        public void ClearQueue()
        {
            lock (_tasks)
            {
                _tasks.Clear();
            }
        }

        protected sealed override void QueueTask(Task task)
        {
            bool alreadyRunning = false;
            lock (_tasks)
            {
                _tasks.Enqueue(task);
                if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                {
                    // Counting the worker under the lock, before posting it, stops concurrent
                    // QueueTask calls from exceeding the cap. When the cap is reached, the task
                    // just waits for an existing worker to take it.
                    ++_delegatesQueuedOrRunning;
                    alreadyRunning = true;
                }
            }
            if (alreadyRunning)
            {
                NotifyThreadPoolOfPendingWork();
            }
        }

        protected void NotifyThreadPoolOfPendingWork()
        {            
            // UnsafeQueueUserWorkItem does not carry the caller's ExecutionContext to the pool
            // thread.
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                // Tasks set their own priority on the pool thread; it is restored when the worker ends.
                System.Threading.ThreadPriority originalPriority = System.Threading.Thread.CurrentThread.Priority;
                do
                {
                    bool again = false;
                    _currentThreadIsProcessingItems = true;
                    try
                    {
                        // Each worker is counted before it starts, so with all workers busy the
                        // count equals the cap; hence <= rather than <.
                        while (_delegatesQueuedOrRunning <= _maxDegreeOfParallelism)
                        {
                            PQTask item;
                            lock (_tasks)
                            {
                                item = null;
                                // Dequeuing and setting IsRunning under the scheduler lock keeps
                                // TryDequeue and inline execution from claiming the same task.
                                if (!_tasks.TryDequeue(out item)) break;
                                item.IsRunning = true;
                            }
                            if (item.RequestedThreadPriority != null)
                            {
                                System.Threading.Thread.CurrentThread.Priority = item.RequestedThreadPriority.Value;
                            }
                            else
                            {
                                System.Threading.Thread.CurrentThread.Priority = _DefaultThreadPriority;
                            }
                            // TryExecuteTask returns false when the task was already run
                            // elsewhere. The exception leaves the loop through the finally below,
                            // which still lowers the count, and is not caught in this method.
                            if (!base.TryExecuteTask(item))
                            {
                                throw new Exception("Could not execute the task");
                            }
                        }
                    }
                    finally
                    {
                        _currentThreadIsProcessingItems = false;
                        lock (_tasks)
                        {
                            --_delegatesQueuedOrRunning;
                            // Rechecked under the lock because a task queued after this worker's
                            // last failed dequeue found the cap full and started no worker.
                            // Without this, such a task could sit unrun.
                            if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism && _tasks.Count > 0)
                            {
                                again = true;
                                ++_delegatesQueuedOrRunning;
                            }
                        }
                    }
                    if (!again) break;
                } while (true);
                // Reached only when the loop ends normally; every task set its own priority on
                // this thread.
                System.Threading.Thread.CurrentThread.Priority = originalPriority;
            }, null);
        }

        /// <summary>
        /// Inlining happens only on this scheduler's own workers. A previously queued task must
        /// first be removed, and that succeeds only if it is at the head of the queue.
        /// </summary>
        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            lock (_tasks)
            {
                if (!_currentThreadIsProcessingItems) return false;
                if (taskWasPreviouslyQueued)
                {
                    if (!TryDequeue(task))
                    {
                        return false;
                    }
                }
            }
            return base.TryExecuteTask(task);
        }

        /// <summary>
        /// Succeeds only when the task is exactly the current head of the queue. Any non-PQTask
        /// throws instead of returning false.
        /// </summary>
        protected sealed override bool TryDequeue(Task task)
        {
            if (!(task is PQTask))
            {
                throw new ArgumentException("Only PQTask!");
            }
            PQTask pqTask;
            lock (_tasks)
            {
                pqTask = task as PQTask;
                return _tasks.TryDequeue(pqTask);
            }
        }

        protected bool TryDequeue(out Task task)
        {
            PQTask pqTask = null;
            task = null;
            lock (_tasks)
            {
                if (_tasks.TryDequeue(out pqTask))
                {
                    task = pqTask;
                    return true;
                }
            }
            return false;
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            throw new NotSupportedException();
        }

    }
}
