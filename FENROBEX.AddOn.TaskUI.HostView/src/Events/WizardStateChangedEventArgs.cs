/*
 * Carries a task wizard's outcome, trigger kind, task ID and a configuration string to event
 * subscribers.
 */
using FENROBEX.AddOn.TaskUI.HostView.Enums;
using System;

namespace FENROBEX.AddOn.TaskUI.HostView.Events
{
    public abstract class WizardStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Abstract, so each concrete subclass fixes its own trigger kind.
        /// </summary>
        public abstract TaskTriggerType TaskTriggerType { get; }
        public Guid TaskID { get; set; }
        public abstract WizardState WizardState { get; }

        public string Configuration { get; set; }

    }
}
