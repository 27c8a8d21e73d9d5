namespace FENROBEX.CommonUI.ViewModels.Wizard {
    /// <summary>
    /// I wizard page
    /// </summary>
    public interface IWizardPage {
        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>Is it valid</returns>
        bool IsValid();

        /// <summary>
        /// Gets or sets the type of the page.
        /// </summary>
        /// <value>The type of the page.</value>
        PageStepType PageType { get; set; }

        /// <summary>
        /// Gets or sets the page location.
        /// </summary>
        /// <value>The page location.</value>
        WizardPageLocation PageLocation { get; set; }

        /// <summary>
        /// Saves the data.
        /// </summary>
        void SaveData();

        /// <summary>
        ///   Cleans up.
        /// </summary>
        void CleanUp();

        /// <summary>
        /// Settable so the wizard can enable or disable the page independently of IsValid.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
