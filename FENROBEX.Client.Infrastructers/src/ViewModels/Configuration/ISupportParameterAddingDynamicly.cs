/*
 * Contract for inserting parameters at an anchor parameter view model and returning the resulting
 * view models, and for clearing the parameters added at that anchor.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public interface ISupportParameterAddingDynamicly
    {
        IEnumerable<ConfigurationParameterViewModel> AddParameters(ConfigurationParameterViewModel anchor, IEnumerable<IClientConfigurationParameterAndValue> parameters);
        void ClearDynamiclyAddedParametersParameter(ConfigurationParameterViewModel anchor);
    }
}
