/*
 * Mutable task-state record implementing ITaskState for the PQReport export. The constructor fills
 * the identity and starting values, and every property stays publicly settable so callers can
 * later advance the state code, progress and notification texts.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.CommonReport.Output
{
    public class PQReportTaskState : ITaskState
    {
        /// <summary>
        /// A new state always starts as Starting with zero progress and fixed description and type
        /// texts.
        /// </summary>
        public PQReportTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Starting;
            Description = "Creating PQReport files";
            Type = "ExportPQReport";
            Progress = 0.0;
        }

        #region ITaskState Members
        public TaskStateCode StateCode { get; set; }
        public string Description { get; set; }
        public double Progress { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public Guid TaskID { get; set; }
        /// <summary>
        /// AdditionalData and the two notification messages are not set by the constructor, so they
        /// start as null.
        /// </summary>
        public string AdditionalData { get; set; }
        public string SMSNotificationMessage { get; set; }
        public string EmailNotificationMessage { get; set; }
        #endregion
    }
}
