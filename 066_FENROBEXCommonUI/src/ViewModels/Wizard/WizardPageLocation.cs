namespace FENROBEX.CommonUI.ViewModels.Wizard
{
    /// <summary>
    /// The location of the wizard page in the queue
    /// </summary>
    public enum WizardPageLocation
    {
        /// <summary>
        /// The Current page
        /// </summary>
        Current,

        /// <summary>
        /// Before the Current Page
        /// </summary>
        BeforeCurrent,

        /// <summary>
        /// After the current Page
        /// </summary>
        AfterCurrent
    }
}
