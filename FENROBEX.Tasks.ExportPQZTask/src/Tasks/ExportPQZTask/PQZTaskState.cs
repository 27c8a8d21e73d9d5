/*
 * Holds the mutable state reported for a PQZ export task. It starts in the Starting state at zero
 * progress, with fixed description and type text and empty notification messages.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportPQZTask {
    public class PQZTaskState : ITaskState {
        public PQZTaskState( Guid taskID, string taskName ) {
            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Starting;
            Description = "Creating PQZ files";
            Type = "ExportPQZ";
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
