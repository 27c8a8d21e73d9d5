/*
 * Holds string names for configuration groups and sub-groups under the PowerQuality area. Callers
 * look groups up by these values.
 */
namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    /// <summary>
    /// Contains constants or configurations group
    /// </summary>
    public static class ConfigurationConsts
    {
        #region PowerQuality
        public const string PQGROUP_CONFIGURATION_NAME = "PowerQuality";
        public const string ADVANCED_COMPONENT_CONFIGURATION_NAME = "AdvancedComponentConfiguration";

        /// <summary>
        /// Contains constants of sub-group names under PowerQuality
        /// </summary>
        public const string GENERAL = "General";
        /// <summary>
        /// Several values differ from their identifiers. For example, OTHER is "Additional" and
        /// G3_REMOTE_API is "RemoteInterface", so matching must use the value and not the constant
        /// name.
        /// </summary>
        public const string ADVANCED = "Advanced";
        public const string NO_GROUP = "NoGroup";
        public const string DATA_ACQUISITION_AND_PROCESSING = "DataAcquisitionAndProcessing";
        public const string DATABASE = "DataBase";
        public const string DATA_FETCHER = "DataFetcher";
        public const string DATA_PROCESSING = "DataProcessing";
        public const string TAGS = "Tags";
        public const string OTHER = "Additional";
        public const string G3_REMOTE_API = "RemoteInterface";
        public const string EXTERNAL_DATABASE = "ExternalDataBase";
        public const string Log = "Log";
        public const string QUERY_SETTINGS = "QuerySettings";
        /// <summary>
        /// These values contain spaces and mixed case, so they are written out exactly as the full
        /// group names and are not identifier-style keys.
        /// </summary>
        public const string G3_DEVICE_SETTINGS = "Device configurations";
        public const string G3_POWER_QUALITY = "Power quality measurements";
        public const string Energy = "Energy";
        public const string FIRMWARE_UPGRADE_AND_CONFIGURATION_UPDATE = "Firmware upgrade and Configuration update";
        public const string EvbelorDB = "EvbelorDB";
        public const string G3_Overview_Configuration = "Groups configuration";
        public const string PushRemoteConfiguration = "PushRemoteComponent";
        #endregion
    }
}
