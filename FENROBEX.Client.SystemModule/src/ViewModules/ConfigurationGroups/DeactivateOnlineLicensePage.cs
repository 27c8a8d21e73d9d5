/*
 * Wizard page for online deactivation that carries only the translated Deactivation title, with no
 * fields or commands of its own.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class DeactivateOnlineLicensePage : WizardPageBase
    {
        public DeactivateOnlineLicensePage() : base(TranslationManager.Instance.TranslateOrSetDefault("System_DeactivateLicensePageTitle", "Deactivation"))
        {

        }
    }
}
