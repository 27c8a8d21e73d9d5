/*
 * Configuration view model that picks a PMUCommandTypeEnum value through the generic enum base. It
 * passes all constructor arguments straight through and adds a settable reference to a PMU command
 * view model.
 */
using FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.DataAcquisition;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.Configurations
{
    public class PmuCommandDataMethodViewModel : EnumConfigurationViewModel<PMUCommandTypeEnum>
    {
        public PmuCommandDataMethodViewModel(Client.Infrastructers.Data.Configurations.IClientConfigurationParameterAndValue paramValue, bool shouldChangedBeIgnored = false) : base(paramValue, shouldChangedBeIgnored)
        { }

        public PmuCommandViewModel PmuCommandVM { get; set; }
    }
}
