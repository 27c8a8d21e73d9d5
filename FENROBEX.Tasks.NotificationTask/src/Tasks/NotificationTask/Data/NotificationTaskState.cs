/*
 * Holds the status of one notification task run, which starts in the Starting state at zero
 * progress with a translated description.
 */
using System;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.NotificationTask.Data
{
    public class NotificationTaskState : ITaskState
    {
        public NotificationTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Starting;
            // The key is looked up through the shared TranslationManager instance, with the
            // English text passed as the default.
            Description =
                TranslationManager.Instance.TranslateOrSetDefault(
                    "ExportNotificationTask_NotificationTaskState_CreatingNotificationFiles",
                    "Creating Notification files");
            Type = "Notification";
            // Both message strings start empty rather than null, so reading them before a message
            // is set never yields null.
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
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public string AdditionalData { get; set; }
        public string SMSNotificationMessage { get; set; }
        public string EmailNotificationMessage { get; set; }
    }
}
