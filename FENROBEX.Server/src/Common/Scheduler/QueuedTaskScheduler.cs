using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Server.Common.Scheduler
{
    /// <summary>
    /// A fixed set of dedicated background threads shared by several queues. ActivateNewQueue gives
    /// the TaskScheduler of a new queue; a free thread always takes the next task of the non-empty
    /// queue with the lowest priority number, and queues of the same priority take turns.
    /// </summary>
    public sealed class QueuedTaskScheduler
    {
        [ThreadStatic]
        private static bool _isSchedulerThread;

        private readonly object _lock = new object();
        private readonly List<QueueScheduler> _queues = new List<QueueScheduler>();
        private readonly int _threadCount;
        private int _turn;

        public QueuedTaskScheduler(int threadCount)
        {
            if (threadCount < 1)
            {
                throw new ArgumentOutOfRangeException("threadCount");
            }

            _threadCount = threadCount;
            for (int i = 0; i < threadCount; i++)
            {
                Thread thread = new Thread(ThreadLoop);
                thread.IsBackground = true;
                thread.Name = "QueuedTaskScheduler thread " + i;
                thread.Start();
            }
        }

        /// <summary>
        /// A new queue served by this scheduler's threads; lower priority numbers are served first.
        /// </summary>
        public TaskScheduler ActivateNewQueue(int priority)
        {
            QueueScheduler queue = new QueueScheduler(this, priority);
            lock (_lock)
            {
                int index = _queues.FindIndex(q => q.Priority > priority);
                if (index < 0)
                {
                    _queues.Add(queue);
                }
                else
                {
                    _queues.Insert(index, queue);
                }
            }
            return queue;
        }

        private void ThreadLoop()
        {
            _isSchedulerThread = true;
            while (true)
            {
                QueueScheduler queue;
                Task task;
                lock (_lock)
                {
                    while (!TryDequeue(out queue, out task))
                    {
                        Monitor.Wait(_lock);
                    }
                }
                queue.Execute(task);
            }
        }

        /// <summary>
        /// Called under _lock. Scans the priority groups in order; inside a group the scan starts at
        /// a rotating offset so that equal queues take turns.
        /// </summary>
        private bool TryDequeue(out QueueScheduler queue, out Task task)
        {
            int groupStart = 0;
            while (groupStart < _queues.Count)
            {
                int priority = _queues[groupStart].Priority;
                int groupEnd = groupStart;
                while (groupEnd < _queues.Count && _queues[groupEnd].Priority == priority)
                {
                    groupEnd++;
                }

                int groupCount = groupEnd - groupStart;
                for (int k = 0; k < groupCount; k++)
                {
                    QueueScheduler candidate = _queues[groupStart + ((_turn + k) % groupCount)];
                    if (candidate.Tasks.Count > 0)
                    {
                        _turn++;
                        queue = candidate;
                        task = candidate.Tasks.Dequeue();
                        return true;
                    }
                }
                groupStart = groupEnd;
            }

            queue = null;
            task = null;
            return false;
        }

        private void Enqueue(QueueScheduler queue, Task task)
        {
            lock (_lock)
            {
                queue.Tasks.Enqueue(task);
                Monitor.Pulse(_lock);
            }
        }

        private sealed class QueueScheduler : TaskScheduler
        {
            private readonly QueuedTaskScheduler _owner;

            internal readonly Queue<Task> Tasks = new Queue<Task>();

            internal QueueScheduler(QueuedTaskScheduler owner, int priority)
            {
                _owner = owner;
                Priority = priority;
            }

            internal int Priority { get; private set; }

            public override int MaximumConcurrencyLevel
            {
                get { return _owner._threadCount; }
            }

            internal void Execute(Task task)
            {
                TryExecuteTask(task);
            }

            protected override void QueueTask(Task task)
            {
                _owner.Enqueue(this, task);
            }

            /// <summary>
            /// Only the scheduler's own threads run a task inline, and only one not queued yet.
            /// </summary>
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return _isSchedulerThread && !taskWasPreviouslyQueued && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (_owner._lock)
                {
                    return Tasks.ToArray();
                }
            }
        }
    }
}
