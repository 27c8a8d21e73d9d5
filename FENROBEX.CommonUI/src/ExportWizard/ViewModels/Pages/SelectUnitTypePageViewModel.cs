/*
 * Wizard page for unit types that only sets its translated caption and keeps the export data
 * source; it defines no loading, saving or validation of its own.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public class SelectUnitTypePageViewModel : WizardPageBase
    {
        private ExportWizardDataSource _wizardDataSource;

        public SelectUnitTypePageViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_UnitTypesCaption", "Unit Types"))
        {
            _wizardDataSource = wizardDataSource;
        }
    }
}
