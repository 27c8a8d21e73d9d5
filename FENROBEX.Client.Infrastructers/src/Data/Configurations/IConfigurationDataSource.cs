using System;
using System.Collections.Generic;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{

    /// <summary>
    /// GOAL:
    /// This interface was created for abstracting ConfigurationViewModel. 
    /// ConfigurationViewModel should be able to display all type of configurations (for server/device/system/anomaly detection).
    /// </summary>


    #region IConfigurationDataSource

    /// <summary>
    /// This interface is abstraction of configurations (server/device/system/anomaly detection)
    /// </summary>
    public interface IConfigurationDataSource
    {
        #region Methods

        /// <summary>
        /// Get configurations group
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        IEnumerable<IClientConfigurationParameterAndValue> GetConfigurationPropertiesByGroup(string group);
        /// <summary>
        /// Updating configuration
        /// </summary>
        /// <param name="group"></param>
        /// <param name="value"></param>
        /// <param name="parametr"></param>
        void UpdateConfigurationProperty(string group, BaseValue value, ConfigurationParameterBase parametr);
        /// <summary>
        /// Get configurations group only changed
        /// </summary>
        /// <returns></returns>
        ConfigurationParameterAndValueContainer GetUpdatedConfigurationProperties();
        /// <summary>
        /// When Configurations are invalid add them to list
        /// </summary>
        /// <param name="configurationParameterBase"></param>
        void AddInvalidParameter(ConfigurationParameterBase configurationParameterBase);
        /// <summary>
        /// Remove parameter from invalid parameter list when puted valid values
        /// </summary>
        /// <param name="configurationParameterBase"></param>
        void RemoveInvalidParameter(ConfigurationParameterBase configurationParameterBase);

        /// <summary>
        /// Get composite key of server
        /// </summary>
        ServerCompositeKey ServerKey { get; }

        /// <summary>
        /// Get component keys
        /// </summary>
        /// <returns></returns>
        IEnumerable<Guid> GetSelectedComponents();

        /// <summary>
        /// Get device type
        /// </summary>
        /// <returns></returns>
        string GetDeviceType();

        /// <summary>
        /// Remove from changed
        /// </summary>
        /// <param name="configurationParameterBase"></param>
        void RemoveUpdatedConfigurations(ConfigurationParameterBase configurationParameterBase);
        #endregion

        #region Propreties
        /// <summary>
        /// Get is any configurations changed?
        /// </summary>
        bool IsDataSourceChanged { get; }
        /// <summary>
        /// invalid state
        /// </summary>
        bool HasInvalidValues { get; }
        #endregion

        /// <summary>
        /// Clear all updated values
        /// </summary>
        void ClearUpdateValues();

        /// <summary>
        /// Get invalid message
        /// </summary>
        /// <returns></returns>
        string GetInvalidMessage();
    }
    #endregion

    /// <summary>
    /// One parameter with its current value, as shown and edited in the configuration view.
    /// </summary>
    public interface IClientConfigurationParameterAndValue
    {
        ConfigurationParameterBase ConfigurationParameter { get; }

        BaseValue ConfigurationValue { get; }

        /// <summary>
        /// Marks the parameter to be shown as a tag. It can be set from the view.
        /// </summary>
        bool SignAsTag { get; set; }

        bool IsEditable { get; }

        /// <summary>
        /// Replaces ConfigurationValue. Callers check IsEditable before calling this.
        /// </summary>
        void UpdateValue(BaseValue value);

        PQZStatus Status { get; set; }
    }
}
