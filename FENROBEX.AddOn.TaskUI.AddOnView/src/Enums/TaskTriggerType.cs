namespace FENROBEX.AddOn.TaskUI.AddOnView.Enums
{
    /// <summary>
    /// What runs the task the wizard created (the host view's TaskTriggerType).
    /// </summary>
    public enum TaskTriggerType
    {
        /// <summary>
        /// Not known (not relevant).
        /// </summary>
        None,

        /// <summary>
        /// Run once, when started.
        /// </summary>
        Instance,

        /// <summary>
        /// Run by a schedule.
        /// </summary>
        Schedule,

        /// <summary>
        /// Run by an event.
        /// </summary>
        EventBase
    }
}
