/*
 * Declares a view model with no members of its own beyond Prism's inherited property-change
 * notification support.
 */
using Microsoft.Practices.Prism.ViewModel;



namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Save
{
    public class CommonConfigurationChangeViewModel : NotificationObject
    {
        //构造函数
        public CommonConfigurationChangeViewModel()
        {

        }
    }
}
