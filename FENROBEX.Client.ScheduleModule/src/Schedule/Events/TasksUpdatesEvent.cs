/*
 * Prism event that delivers a diff of task changes together with the key of the server they belong
 * to.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Infrastructers.Data;
using System;

namespace FENROBEX.Client.Schedule.Events
{
     
    public class TasksUpdateEventArgs:EventArgs
    {
        /// <summary>
        /// The server key is readonly once constructed, and only the constructor can set the diff
        /// report.
        /// </summary>
        public readonly ServerCompositeKey ServerKey;

        public TasksUpdateEventArgs(TasksDiffResult result, ServerCompositeKey serverKey)
        {
            this.ServerKey = serverKey;
            this.TasksUpdates = result;
        }

        /// <summary>
        /// Gets the tasks updates report 
        /// </summary>
        public TasksDiffResult TasksUpdates { get; private set; }
    }

    public class TasksUpdatesEvent : CompositePresentationEvent<TasksUpdateEventArgs>
    {
    }
}
