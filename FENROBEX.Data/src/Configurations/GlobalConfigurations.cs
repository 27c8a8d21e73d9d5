/*
 * Builds the fixed list of configuration parameters that a component refresh reads, plus a
 * three-hour maximum duration constant. Most entries are looked up from the shared
 * StandardConfigurationMapping instance. Two are built directly with type UINT2, and the optional
 * push flag appends two more.
 */
using System.Collections.Generic;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;

namespace FENROBEX.Data.Configurations
{
    /// <summary>
    /// A static class contain some usefull tools
    /// </summary>
    public static class GlobalConfigurations
    {

        /// <summary>
        /// Represent the maximum duration time
        /// </summary>
        public static readonly PQZTimeSpan BINARY_MAXIMUM_DURATION = PQZTimeSpan.FromHours(3);


        /// <summary>
        /// Retrieve the configurations for component refresh.
        /// </summary>
        /// <param name="includePush">Include configurations for push device.</param>
        /// <returns>The list of configurations.</returns>
        public static List<ConfigurationParameterBase> GetComponentRefreshConfigurations(bool includePush = false)
        {
            // A new list is built on every call, so a caller can add to or remove from its copy
            // without changing what later calls return.
            var result = new List<ConfigurationParameterBase>();

            // STD_NAME is built here with type UINT2 rather than looked up, but
            // StandardConfiguration.Equals compares only the enum, so it still equals a mapped
            // STD_NAME entry.
            result.Add(new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.UINT2));
            // Entries keep the order in which they are added, from this one through
            // STD_SUPPORT_RT_PARAMETERS.
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_GEOGRAPHIC_COORDINATE));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_UNIT_TYPE));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_DEVICE_IP));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_FEEDERS_NAMES_AND_NETWORKS));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPLIANCE_RUNNING));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PERMISSION_LEVEL));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_FETCHING_DATA_STATUS));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_DATA_BASE_STATUS));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_TIMESYNCHRONIZATION));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_IS_SUPPORT_WEBSITE));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_LINE_DIAGRAM_COMPONENT_LOCATION));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PRODUCT_VERSION));
            // GATEWAY_CODE is a CustomConfiguration rather than a standard one, so it is created
            // directly instead of taken from the standard mapping.
            result.Add(new CustomConfiguration(CustomConfigurationEnum.GATEWAY_CODE, FENROBEXType.UINT2));
            result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_SUPPORT_RT_PARAMETERS));

            // Without push the list holds 15 entries, and with includePush set to true it holds
            // 17, with the two push entries last.
            if (includePush)
            {
                result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_FETCHDATA_MODE));
                result.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TRANSFER_FILES_TO));
            }

            return result;
        }

    }
}
