/*
 * Holds the mutable status of one export task through the ITaskState contract; every property has
 * a public setter, so any holder of the object can update state, progress and messages in place.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;


namespace FENROBEX.Tasks.ExportIEEE519.Output
{
    public class PQReportTaskState : ITaskState
    {
        public PQReportTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;
            // A new task starts waiting for data at zero progress; AdditionalData and both
            // notification messages stay null until set.
            StateCode = TaskStateCode.WaitForData;
            Description = "Creating PQReport files";
            Type = "ExportPQReport";
            Progress = 0.0;
        }

        #region [ ITaskState的一部分 ]

        public TaskStateCode StateCode { get; set; }

        public string Description { get; set; }

        public double Progress { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public Guid TaskID { get; set; }

        public string AdditionalData { get; set; }

        public string SMSNotificationMessage { get; set; }

        public string EmailNotificationMessage { get; set; }

        #endregion        
    }
}
