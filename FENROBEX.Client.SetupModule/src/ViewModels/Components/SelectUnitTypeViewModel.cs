/*
 * A wizard selection page over string choices. Its title is translated, with "Unit type" as the
 * fallback text.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class SelectUnitTypeViewModel : SelectPageViewModel<string>
    {
        public SelectUnitTypeViewModel()
            : base(Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Wizard_PageTitle_SelectUnitType", "Unit type"))
        {
        }
    }
}
