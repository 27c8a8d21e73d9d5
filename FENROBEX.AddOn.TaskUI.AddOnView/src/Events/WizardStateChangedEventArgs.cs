using FENROBEX.AddOn.TaskUI.AddOnView.Enums;
using System;

namespace FENROBEX.AddOn.TaskUI.AddOnView.Events
{
    /// <summary>
    /// Raised by a wizard when it ends: the task it created (Guid.Empty when there is none), what triggers
    /// that task, how the wizard ended, and the configuration, if the wizard gives one.
    /// </summary>
    public class WizardStateChangedEventArgs : EventArgs
    {
        public WizardStateChangedEventArgs(Guid taskID, TaskTriggerType taskTriggerType, WizardState wizardState, string configuration = null)
        {
            TaskID = taskID;
            TaskTriggerType = taskTriggerType;
            WizardState = wizardState;
            Configuration = configuration;
        }

        public Guid TaskID { get; private set; }

        public TaskTriggerType TaskTriggerType { get; private set; }

        public WizardState WizardState { get; private set; }

        public string Configuration { get; private set; }
    }
}
