/*
 * Signature for handlers told which value is selected for a given tag parameter.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public delegate void TagValueSelectionChangeDelegate(ConfigurationParameterBase tag, BaseValue tagValue);
}
