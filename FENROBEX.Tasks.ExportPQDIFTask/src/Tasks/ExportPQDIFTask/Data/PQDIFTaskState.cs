/*
 * Carries the status of one export task, which begins in the Starting code with zero progress and
 * a fixed description and type.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.ExportPQDIFTask.Data
{
    public class PQDIFTaskState: ITaskState
    {
        public PQDIFTaskState(Guid taskID, string taskName)
        {

            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Starting;
            Description = "Creating pqdif files";
            Type = "ExportPQDIF";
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
        /// <summary>
        /// The constructor leaves AdditionalData null, while both notification messages start as
        /// empty strings.
        /// </summary>
        public string AdditionalData { get; set; }
        public string SMSNotificationMessage { get; set; }
        public string EmailNotificationMessage { get; set; }
    }
}
