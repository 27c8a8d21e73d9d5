/*
 * Holds the progress record of one comtrade export task, and every member is settable, so the
 * running task can update state, description and progress in place.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportComtradeTask.Data
{
    public class ComtradeTaskState : ITaskState
    {
        /// <summary>
        /// A new state starts as Starting at progress 0.0, with fixed description and type text and
        /// empty notification messages.
        /// </summary>
        public ComtradeTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Starting;
            Description = "Creating comtrade files";
            Type = "ExportComtrade";
            SMSNotificationMessage = "";
            EmailNotificationMessage = "";
            Progress = 0.0;
        }
        public TaskStateCode StateCode { get; set; }
        public string Description { get; set; }
        public double Progress { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public Guid TaskID { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public string AdditionalData { get; set; }
        public string SMSNotificationMessage { get; set; }
        public string EmailNotificationMessage { get; set; }
    }
}
