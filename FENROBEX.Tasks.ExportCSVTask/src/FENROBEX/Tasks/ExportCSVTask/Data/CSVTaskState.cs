/*
 * Holds the progress report of one CSV export task. The constructor takes the task ID and name
 * from its arguments and starts the task in the Starting state at zero progress, with both
 * notification messages empty. AdditionalData is left null. Every property stays settable, so the
 * task can update it as the work proceeds.
 */
using FENROBEX.AddOn.Views.Tasks;
using System;

namespace FENROBEX.Tasks.ExportCSVTask.Data
{
    public class CSVTaskState : ITaskState
    {
        public CSVTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Starting;
            Description = "Creating CSV files";
            Type = "ExportCSV";
            SMSNotificationMessage = "";
            EmailNotificationMessage = "";
            Progress = 0;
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
