/*
 * Empty notifying view model with no state or behaviour of its own, serving only as a bindable
 * object.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class CommonConfigurationChangeViewModel : NotificationObject
    {
        public CommonConfigurationChangeViewModel()
        {

        }
    }
}
