/*
 * Wizard page with only a translated Deactivation title and no state or commands of its own.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class DeactivateOfflinePage : WizardPageBase
    {
        public DeactivateOfflinePage() : base(TranslationManager.Instance.TranslateOrSetDefault("System_DeactivateLicensePageTitle", "Deactivation"))
        {

        }
    }
}
