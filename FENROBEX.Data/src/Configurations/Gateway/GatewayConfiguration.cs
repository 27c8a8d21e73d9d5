using System.Collections.Generic;

namespace FENROBEX.Data.Configurations.Gateway
{

    /// <summary>
    /// stores new gateway configuration, after create the gateway layers, shold remove gateway configuration instance
    /// </summary>
    public class GatewayConfiguration
    {

        #region Properties

        /// <summary>
        /// Both lists start empty. Callers are expected to fill them.
        /// </summary>
        public List<ConfigurationParameterBase> CommonConfiguration { get; set; }

        public List<ConfigurationParameterBase> ComponentConfiguration { get; set; }

        #endregion

        #region Construction

        public GatewayConfiguration()
        {
            CommonConfiguration = new List<ConfigurationParameterBase>();
            ComponentConfiguration = new List<ConfigurationParameterBase>();
        }
        #endregion
    }
}
