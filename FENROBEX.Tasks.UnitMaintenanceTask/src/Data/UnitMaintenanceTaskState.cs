using System;
using System.ComponentModel;
using System.Threading.Tasks;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data;
using FENROBEX.Translator;


namespace FENROBEX.Tasks.UnitMaintenanceTask.Data
{
    public class UnitMaintenanceTaskState : ITaskState
    {
        /// <summary>
        /// A new state starts Idle at 0 with empty notification messages. AdditionalData is left
        /// null.
        /// </summary>
        public UnitMaintenanceTaskState(Guid taskID, string taskName)
        {
            TaskID = taskID;
            Name = taskName;
            StateCode = TaskStateCode.Idle;
            // The key must stay exactly as written for existing translations to match. The second
            // argument is the English default text.
            Description = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_UnitMaintenanceTaskState_UnitConfigurationsMaintenance", "Unit configurations maintenance");
            // This is the spaced form, matching the TaskType qualification data on the factory
            // rather than its TaskType property.
            Type = "Unit Maintenance";
            SMSNotificationMessage = "";
            EmailNotificationMessage = "";
            Progress = 0;
        }
    
        /// <summary>
        /// Gets or sets the additional data.
        /// </summary>
        public string AdditionalData { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// This gets the email notification message to use if the Task State Monitor is sending email account suspended notifications.
        /// </summary>
        public string EmailNotificationMessage { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the progress, i.e. the percentage it has completed.
        /// 0 to 100
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// This gets the SMS notification message to use if the Task State Monitor is sending SMS account suspended notifications.
        /// </summary>
        public string SMSNotificationMessage { get; set; }

        /// <summary>
        /// Gets or sets the state code.
        /// </summary>
        public TaskStateCode StateCode { get; set; }


        /// <summary>
        /// Gets or sets the task ID.
        /// </summary>
        /// <value>The task ID.</value>
        public Guid TaskID { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set; }
    }
}
