/*
 * A wizard page for choosing a unit type from string options. Its title is the translated "Unit
 * type" text, or that default.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
   public class SelectUnitTypeViewModel : SelectPageViewModel<string>
    {
        public SelectUnitTypeViewModel() : base(TranslationManager.Instance.TranslateOrSetDefault("Setup_Wizard_PageTitle_SelectUnitType", "Unit type"))
        {
        }

    }
}
