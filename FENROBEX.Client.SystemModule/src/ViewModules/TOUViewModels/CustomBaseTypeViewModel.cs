/*
 * Shared base type for the tariff, value, two-value and parameter editors.
 */
namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class CustomBaseTypeViewModel : ViewModelBase
    {
        public CustomBaseTypeViewModel()
        {
        }
    }
}
