using System.Collections.Generic;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.Data.Map;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    /// <summary>
    /// Data source for server's configurations
    /// </summary>
    public interface IServerConfigurationDataSource : IConfigurationDataSource
    {
        /// <summary>
        /// Assign tags
        /// </summary>
        void AssignTags(FENROBEX.Data.Configurations.ConfigurationParametersAndValuesContainer tags);
        /// <summary>
        /// get tag configurations
        /// </summary>
        Dictionary<FENROBEX.Data.Configurations.ConfigurationParameterBase, TagConfigurationContainer> TagConfiguration { get; }

        /// <summary>
        /// Get/Set server URL
        /// </summary>
        string URL { get; set; }
        /// <summary>
        /// Get virtual name
        /// </summary>
        string VirtualName { get; }
        /// <summary>
        /// Assign server configurations (1. General, 2. Events)
        /// </summary>
        /// <param name="group"></param>
        /// <param name="configurations"></param>
        void AssignServerConfiguration(string group, FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer configurations);

        /// <summary>
        /// Assign map providers
        /// </summary>
        /// <param name="providers"></param>
        void AssignMapProviders(IEnumerable<MapProvider> providers);
        //MapProviders Configuration
        /// <summary>
        /// Modified MapProviders
        /// </summary>
        IEnumerable<MapProvider> ChangedProviders { get; }
        /// <summary>
        /// Installed addons getter/put
        /// </summary>
        IEnumerable<AddOnDetails> InstalledAddons { get; set; }

        /// <summary>
        /// compare URL with new one
        /// </summary>
        /// <param name="server"></param>
        /// <param name="newURL"></param>
        /// <returns></returns>
        bool IsURLChanged(Server server, out string newURL);
    }
}
