/*
 * Prism event published when a task has been added, carrying its ID and trigger type.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Data.Tasks.Enums;
using System;

namespace FENROBEX.Client.Schedule.Events
{
    public class NewTaskSuccessfullyAddedEvent : CompositePresentationEvent<NewTaskSuccessfullyAddedEventArgs>
    {

    }

    public class NewTaskSuccessfullyAddedEventArgs
    {
        public NewTaskSuccessfullyAddedEventArgs(Guid taskID, TaskTriggerType taskTriggerType)
        {
            this.TaskID = taskID;
            this.TaskTriggerType = taskTriggerType;
        }

        /// <summary>
        /// Subscribers can reassign TaskID, while TaskTriggerType is fixed at construction.
        /// </summary>
        public Guid TaskID { get; set; }

        public TaskTriggerType TaskTriggerType { get; private set; }
    }
}
