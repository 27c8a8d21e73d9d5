/*
 * Keeps PQTask items in a list sorted by PQTask's own comparison, with index 0 as the next item to
 * hand out; every member locks the inner list. Enqueue inserts at the binary-search position, and
 * both TryDequeue overloads remove only from the front. After each insert or removal,
 * HandlePriority checks a stopwatch. Once more than five seconds have passed, it ages every
 * waiting item and re-sorts the list if any priority changed.
 */
namespace FENROBEX.Server.Common.Parallel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    public class PQTaskQueue
    {
        private List<PQTask> _workItems;
        private Stopwatch _PriorityBonusCounter;
        readonly TimeSpan MIN_DURATION_FOR_PRIORITY_CHANGE = TimeSpan.FromSeconds(5);
        const int NUMBER_OF_INTERNAL_ROUNDS_BEFORE_PRIORITY_BONUS = 3;

        public PQTaskQueue()
        {
            _workItems = new List<PQTask>();
            _PriorityBonusCounter = new Stopwatch();
            _PriorityBonusCounter.Start();
        }


        public void Enqueue(Task Task)
        {
            if (Task == null)
            {
                throw new ArgumentNullException("Task can't be null");
            }
            if (!(Task is PQTask))
            {
                throw new ArgumentException("Task must be PQTask");
            }
            lock (_workItems)
            {
                var priorityTask = Task as PQTask;
                // BinarySearch is valid only because the list is kept sorted. A negative result is
                // the complement of the insert point: -3 becomes 3, then 2. When equal items
                // exist, any matching index may be returned, so arrival order among equals is not
                // kept.
                int index = _workItems.BinarySearch(priorityTask);
                if (index < 0)
                {
                    index *= -1;
                    index--;
                }
                _workItems.Insert(index, priorityTask);
                HandlePriority();
            }
        }

        public PQTask Peek()
        {
            lock (_workItems)
            {
                if (_workItems.Count > 0)
                {
                    return _workItems[0];
                }
                else
                    return null;
            }
        }

        public bool TryDequeue(PQTask Task)
        {
            if (Task == null)
            {
                throw new ArgumentNullException("Task can't be null");
            }

            lock (_workItems)
            {
                var pqTask = Task;
                if (_workItems.Count > 0)
                {
                    // Reference comparison against the head only. A task further back is left in
                    // place and false is returned.
                    if (_workItems[0] == pqTask)
                    {
                        _workItems.RemoveAt(0);
                        HandlePriority();
                        return true;
                    }
                }
            }

            return false;
        }

        public bool TryDequeue(out PQTask Task)
        {
            Task = null;
            lock (_workItems)
            {
                if (_workItems.Count > 0)
                {
                    Task = _workItems[0];
                    _workItems.RemoveAt(0);
                    HandlePriority();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while the queue keeps
        /// changing.
        /// </summary>
        public IEnumerable<Task> GetScheduledTasks()
        {
            lock (_workItems)
            {
                var PQTasks = new PQTask[_workItems.Count];
                _workItems.CopyTo(PQTasks);
                IList<PQTask> Tasks = PQTasks.ToList<PQTask>();
                return Tasks;
            }
        }

        public void Clear()
        {
            lock (_workItems)
            {
                _workItems.Clear();
            }
        }


        public int Count
        {
            get
            {

                int count;
                lock (_workItems)
                {
                    count = _workItems.Count;
                }

                return count;
            }
        }

        public void OrderQueue()
        {
            lock (_workItems)
            {
                _workItems.Sort();
            }

        }

        /// <summary>
        /// Ages queued items at most once per five seconds, and only when called from an enqueue or
        /// dequeue, so an idle queue never ages.
        /// </summary>
        void HandlePriority()
        {
            bool WasChangeOccured = false;

            if (_PriorityBonusCounter.Elapsed > MIN_DURATION_FOR_PRIORITY_CHANGE)
            {
                lock (_workItems)
                {
                    for (int i = 0; i < _workItems.Count; i++)
                    {
                        _workItems[i].LifeCounter++;
                        // Acts only when the counter reaches exactly 3. Example: an item two steps
                        // above Normal needs three aging rounds, at least 15 s of queue activity,
                        // for each one-step Priority decrement. Items at Normal keep counting past
                        // 3 and are never reset.
                        if (_workItems[i].LifeCounter == NUMBER_OF_INTERNAL_ROUNDS_BEFORE_PRIORITY_BONUS)
                        {
                            if (_workItems[i].Priority > PQTask.PQTask_Priority.Normal)
                            {
                                _workItems[i].Priority--;
                                _workItems[i].LifeCounter = 0;
                                WasChangeOccured = true;
                            }
                        }
                    }
                }
                // The stopwatch restarts only after a round has actually run, so the next round
                // needs a further five seconds.
                _PriorityBonusCounter.Restart();
            }
            if (WasChangeOccured)
            {
                // OrderQueue locks the list again; Monitor locks are re-entrant, so this works
                // while Enqueue or TryDequeue still hold it.
                OrderQueue();
            }
        }


    }
}
