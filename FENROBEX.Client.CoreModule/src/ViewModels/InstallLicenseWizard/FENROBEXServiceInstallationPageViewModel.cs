/*
 * Defines a wizard page whose only behaviour is its title, looked up by translation key with an
 * English fallback text.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard
{
    public class FENROBEXServiceInstallationPageViewModel:WizardPageBase
    {
        public FENROBEXServiceInstallationPageViewModel() : base(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_FENROBEXServiceInstallation", "FENROBEX Service Installation.")){}
    }
}
