namespace FENROBEX.AddOn.TaskUI.AddOnView
{
    /// <summary>
    /// How the wizard ended, as reported through WizardStateChangedEventArgs (the host view's WizardState).
    /// </summary>
    public enum WizardState
    {
        /// <summary>
        /// The task was created or changed.
        /// </summary>
        Finished,

        /// <summary>
        /// The user cancelled the wizard.
        /// </summary>
        Cancel
    }
}
