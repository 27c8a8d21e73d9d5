/*
 * Mutable task state for report generation. The constructor sets the starting values: Starting
 * code, a fixed description and type, and zero progress. AdditionalData and the notification
 * messages stay null until they are set.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportNRSTask.Output
{
    public class PQReportTaskState : ITaskState
    {
        public PQReportTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;

            StateCode = TaskStateCode.Starting;
            Description = "Creating PQReport files";
            Type = "ExportPQReport";
            Progress = 0.0;
        }

        public TaskStateCode StateCode { get; set; }

        public string Description { get; set; }

        public double Progress { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public Guid TaskID { get; set; }

        public string AdditionalData { get; set; }

        public string SMSNotificationMessage { get; set; }

        public string EmailNotificationMessage { get; set; }
    }
}
