/*
 * Signature for handlers told which configuration parameter, used as a tag, is selected.
 */
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public delegate void TagSelectionChangeDelegate(ConfigurationParameterBase value);
}
