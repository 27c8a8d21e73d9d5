/*
 * Prism event that passes a status message about a task upload to its subscribers; the message
 * stays settable after construction.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using System;

namespace FENROBEX.Client.Schedule.Events
{
    public class TaksUploadEventArgs : EventArgs
    {
        public TaksUploadEventArgs(string message)
        {
            this.StatusMessage = message;
        }

        public string StatusMessage
        {
            get;
            set;
        }
    }

    public class TaskUploadEvent : CompositePresentationEvent<TaksUploadEventArgs>
    {
    }
}
