/*
 * Holds the progress and status record for one template-export task, which a new run starts in the
 * Starting state. It also defines a small wrapper that pairs a file path with a lock flag.
 */
using FENROBEX.AddOn.Views.Tasks;
using System;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Data
{
    public class BasedOnTemplateTaskState : ITaskState
    {
        /// <summary>
        /// Both notification messages start as empty strings and Progress starts at 0, while
        /// AdditionalData is left null.
        /// </summary>
        public BasedOnTemplateTaskState(Guid taskID, string taskName, string description, string type)
        {
            this.TaskID = taskID;
            this.Name = taskName;
            this.StateCode = TaskStateCode.Starting;
            this.Description = description;
            this.Type = type;
            this.SMSNotificationMessage = "";
            this.EmailNotificationMessage = "";
            this.Progress = 0;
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
    /// <summary>
    /// IsLocked starts true. FilePath can only be set through the constructor.
    /// </summary>
    public class FilePathObject
    {
        public string FilePath { get; private set; }
        public bool IsLocked { get; set; } = true;

        public FilePathObject(string filePath)
        {
            FilePath = filePath;
        }
    }
}
