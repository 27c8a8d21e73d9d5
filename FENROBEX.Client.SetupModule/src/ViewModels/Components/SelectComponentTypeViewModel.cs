/*
 * A wizard selection page whose choices are ComponentType values. Its title comes from a
 * translation key, with "Component type" as the fallback.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class SelectComponentTypeViewModel : SelectPageViewModel<ComponentType>
    {
        public SelectComponentTypeViewModel()
            : base(Translator.TranslationManager.Instance.TranslateOrSetDefault("Setup_Wizard_PageTitle_SelectComponentType", "Component type"))
        {
            
        }
    }
}
