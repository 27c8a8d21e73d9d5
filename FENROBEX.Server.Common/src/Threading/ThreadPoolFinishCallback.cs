/*
 * Runs work items on the thread pool and invokes one finish callback after all queued items
 * complete. A shared counter starts at 1 as a placeholder for the pending callback assignment.
 * Queuing adds one, each finished item subtracts one, and assigning the callback removes the
 * placeholder, so the callback fires only when the count reaches zero after assignment.
 */
using System;
using System.Threading;

namespace FENROBEX.Server.Common.Threading
{
    public class ThreadPoolFinishCallback : IDisposable
    {
        /// <summary>
        /// Example: queue two items (count 3), then assign the callback (2); the items finish (1,
        /// then 0), the callback runs, and the count returns to 1.
        /// </summary>
        private int _RemainingWorkItems = 1;
        private FinishedCallback _FinishedCallback = null;
        private object _FinishedCallbackState = null;

        public void QueueUserWorkItem(WaitCallback callback)
        {
            QueueUserWorkItem(callback, null);
        }

        public void QueueUserWorkItem(WaitCallback callback, object state)
        {
            QueuedCallback pQueuedCallback = new QueuedCallback(callback, state);

            int workItemsRemainingCount = Interlocked.Increment(ref _RemainingWorkItems);
            ThreadPool.QueueUserWorkItem(HandleWorkItem, pQueuedCallback);
        }

        public void AssignFinishedCallback(FinishedCallback FinishedCallback, object State)
        {
            // A null callback returns before the decrement, so the placeholder stays and no finish
            // callback will ever fire.
            if (FinishedCallback == null) {
                return;
            }
            _FinishedCallback = FinishedCallback;
            _FinishedCallbackState = State;
            // If every item has already finished, the count hits zero here and the callback runs
            // on the assigning thread.
            if (Interlocked.Decrement(ref _RemainingWorkItems) == 0) {
                CallFinishedCallback();
            }
        }

        private void CallFinishedCallback()
        {
            if (_FinishedCallback == null) {
                return;
            }
            _FinishedCallback(_FinishedCallbackState);
            // Restoring the placeholder lets the same object run another batch, which needs a
            // fresh assignment.
            Interlocked.Increment(ref _RemainingWorkItems);
        }

        private void HandleWorkItem(object state)
        {
            QueuedCallback pQueuedCallback = (QueuedCallback)state;

            try
            {
                // Execute the callback method
                pQueuedCallback.Callback(pQueuedCallback.State);
            }
            finally
            {
                // The finally block makes the count drop even when the item throws, so the finish
                // callback can still fire.
                DoneWorkItem();
            }
        }

        private void DoneWorkItem()
        {
            int workItemsRemainingCount = Interlocked.Decrement(ref _RemainingWorkItems);
            if (workItemsRemainingCount == 0)
            {
                CallFinishedCallback();
            }
        }

        private class QueuedCallback
        {
            public WaitCallback Callback;
            public object State;

            public QueuedCallback(WaitCallback callback, object state)
            {
                Callback = callback;
                State = state;
            }
        }

        public void Dispose()
        {
            // After disposal, a count that reaches zero skips the callback and the placeholder is
            // not restored.
            _FinishedCallback = null;
        }
    }
}
