/*
 * Summary page for a trial license request; it supplies only a translated title with a fallback,
 * and its validity check always returns true.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard
{
    public class TrialLicenceRequestSuccessfullPage : WizardPageBase
    {
        public TrialLicenceRequestSuccessfullPage() : base(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_TrialLicenseSuccessfulSummaryPage", "Summary"))
        {
        }

        public override bool IsValid()
        {
            return true;
        }
    }
}
