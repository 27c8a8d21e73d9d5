/*
 * Contract that maps a configuration parameter to the name of its group.
 */
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public interface ISubGroupSelector
    {
        string GetGroup(ConfigurationParameterBase prm);
    }
}
