namespace FENROBEX.AddOn.TaskUI.HostView
{
    /// <summary>
    /// Outcome reported through WizardStateChangedEventArgs; Finished is the default value zero.
    /// </summary>
    public enum WizardState
    {
        /// <summary>
        /// The task selection is done.
        /// </summary>
        Finished,

        /// <summary>
        /// The task creation is canceled by the user.
        /// </summary>
        Cancel
    }
}
