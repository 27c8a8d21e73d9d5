/*
 * Holds the status one notification task reports to the host. A new instance starts in the
 * Starting state with zero progress, a translated description and empty notification messages.
 * Every property stays writable so the task can update it while it runs.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTask.Data
{
    public class DataAvailabilityNotificationTaskState : ITaskState
    {
        public DataAvailabilityNotificationTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Starting;
            // The description is looked up by this key through the shared TranslationManager, with
            // the English text passed as its default.
            Description = TranslationManager.Instance.TranslateOrSetDefault(
                "ExportNotificationTask_DataAvailabilityNotificationTaskState_CreatingNotificationFiles", "Creating Data Availability Notification files");
            Type = "Data Availability Notification";
            // Both messages start as empty strings rather than null.
            SMSNotificationMessage = "";
            EmailNotificationMessage = "";
            Progress = 0;
        }

        #region Implementation of ITaskState

        /// <summary>
        /// The constructor never sets this, so it stays null until assigned.
        /// </summary>
        public string AdditionalData { get; set; }

        public string Description { get; set; }

        public string EmailNotificationMessage { get; set; }

        public string Name { get; set; }

        public double Progress { get; set; }

        public string SMSNotificationMessage { get; set; }

        public TaskStateCode StateCode { get; set; }

        public Guid TaskID { get; set; }

        public string Type { get; set; }

        #endregion
    }

}
