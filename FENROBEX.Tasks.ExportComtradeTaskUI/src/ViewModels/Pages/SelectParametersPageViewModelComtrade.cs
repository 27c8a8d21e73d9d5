/*
 * Shared base for the wizard's parameter pages. The constructor takes its caption from a
 * translation key with the default "Parameters", lets a non-empty displayName replace it, and
 * keeps the shared data source and a dialog controller for subclasses. A subclass's Init must set
 * CurrentWorkspace before IsValid runs, because IsValid reads it.
 */
using System.Windows.Controls;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels.Pages
{
    public abstract class SelectParametersPageViewModelComtrade : WizardPageBase
    {
        protected ExportComtradeWizardDataSource _wizardDataSource;
        protected WizardDialogController _wizardDialogController;

        protected SelectComponentsSelectedItemsDataSource _dataSource;

        public SelectParametersViewModelComtrade CurrentWorkspace { get; set; }

        public abstract void Init(bool doWorkingInEditMode);

        public SelectParametersPageViewModelComtrade(ExportComtradeWizardDataSource wizardDataSource, string displayName = null)
          : base(Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Wizard_SelectParametersCaption", "Parameters"))
        {
            _wizardDialogController = new WizardDialogController();
            _wizardDataSource = wizardDataSource;

            if (!string.IsNullOrEmpty(displayName))
                DisplayName = displayName;
        }


        /// <summary>
        /// Accepts only a rate that parses as an int and is above zero. For example, "50" passes,
        /// while "0", "-5" and "abc" fail.
        /// </summary>
        public override bool IsValid()
        {

            if (int.TryParse(CurrentWorkspace.ComtradeSampleRate, out int num) && num > 0)
            {
                return true;
            }
            return false;
        }

        public override void CleanUp()
        {

            base.CleanUp();
        }

        public override void SaveData()
        {
        }
    }
}
