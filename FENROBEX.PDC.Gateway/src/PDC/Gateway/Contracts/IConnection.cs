using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using System;
using System.Collections.Generic;

namespace FENROBEX.PDC.Gateway.Contracts
{
    /// <summary>
    /// Interface for connection that implement this data source
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// Identifier that doesn't change
        /// </summary>
        Guid ConnectionId { get; set; }

        /// <summary>
        /// Identifies if system is connected to PDC
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Connected to dataSource
        /// </summary>
        PQZStatus Connect();

        /// <summary>
        /// Disconnect
        /// </summary>
        PQZStatus Disconnect();

        /// <summary>
        /// Gets params values for specific dataSource (must be specefic for source ID)
        /// </summary>
        /// <param name="parameters">Parameters to read</param>
        /// <returns>Status and values</returns>
        Tuple<PQZStatus, Dictionary<MeasurementParameterBase, BaseValue>> GetParametersValues(IEnumerable<MeasurementParameterBase> parameters);

        /// <summary>
        /// Gets parameters for specific source ID
        /// </summary>
        /// <param name="configurations">configurations to read</param>
        /// <returns>configurations and values</returns>
        ConfigurationParameterAndValueContainer GetConfigurationsValues(IEnumerable<ConfigurationParameterBase> configurations);

        /// <summary>
        /// Set parameters to specific device
        /// </summary>
        /// <param name="configurations">configurations to write</param>
        /// <returns>configurations and values</returns>
        ConfigurationParameterAndValueContainer SetConfigurationsValues(ConfigurationParameterAndValueContainer configurations);

    }
}
