/*
 * Sub-header variant that inherits all header behavior unchanged, passing the group code straight
 * to the base.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class ConfigurationSubHeaderViewModel : ConfigurationHeaderViewModel
    {
        public ConfigurationSubHeaderViewModel(string groupCode) : base(groupCode)
        {
        }
    }
}
