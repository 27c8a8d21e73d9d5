/*
 * Tracks the state of one export task run. The constructor puts it in the Starting state at zero
 * progress, with the fixed type "ExportExcel" and a description looked up through the translation
 * manager with English text passed as the default. Every property is settable, so the same object
 * can be updated as the task proceeds. AdditionalData alone starts null.
 */
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Tasks.ExportExcelTask.Data
{
    public class ExcelTaskState : ITaskState
    {

        public ExcelTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Starting;
            Description = TranslationManager.Instance.TranslateOrSetDefault("ExportExcelTask_ExcelTaskState_CreatingExcelFiles", "Creating Excel files");
            Type = "ExportExcel";
            // Notification messages start as empty strings rather than null.
            SMSNotificationMessage = "";
            EmailNotificationMessage = "";
            Progress = 0.0;
        }

        #region Implementation of ITaskState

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
