/*
 * Abstract event data that hands TaskStateChanged handlers the task's new state.
 */
using System;

namespace FENROBEX.AddOn.HostView.Tasks.Events
{
    public abstract class TaskStateChangendArgs : EventArgs
    {
        /// <summary>
        /// Derived classes decide which state object this returns.
        /// </summary>
        public abstract ITaskState TaskState { get; }
    }
}
