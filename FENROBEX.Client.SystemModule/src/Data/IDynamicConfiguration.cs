using FENROBEX.Data.Configurations;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.SystemModule.Data
{
    /// <summary>
    /// Interface which is define single dynamic configuration
    /// It groups multiple technical configurations (PQZXButes) into one and provide additional meta data.
    /// </summary>
    public interface IDynamicConfiguration
    {
        /// <summary>
        /// The name visible in the client
        /// </summary>
        string DisplayName { get; }
        /// <summary>
        /// Is it possible to export data to excell, only value based configuration is exported
        /// </summary>
        bool SupportExport { get; }
        /// <summary>
        /// Gets list of PQZXButes
        /// </summary>
        /// <returns></returns>
        IEnumerable<ConfigurationParameterBase> GetConfigurations();
        /// <summary>
        /// Can be is it possible to remove configuration from the client, if yes it is removed from config file and from the configuration table
        ///  for device is just hidden.
       /// </summary>
        bool CanBeRemoved { get; } 
        /// <summary>
        /// After removal/add column the configuration changes, so this counter tells you if column need to be refreshed
        /// </summary>
        int VisualCounter { get; set; }
        /// <summary>
        /// Is it column var on it is showed for all components.
        /// </summary>
        bool IsOperation { get; }
    }
}
