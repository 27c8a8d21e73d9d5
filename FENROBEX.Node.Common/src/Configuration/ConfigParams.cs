/*
 * Lists the keys of the node's configuration settings as one enum, with blank lines only grouping
 * related keys by prefix. Only the first member has an explicit value, so every other member takes
 * the previous value plus one. A key's number therefore depends on its position: inserting,
 * removing or reordering members changes the number of every key after it, while appending at the
 * end keeps all existing numbers.
 */
namespace FENROBEX.Node.Common.Configuration
{
    /// <summary>
    /// All of the configuration parameters the node has
    /// </summary>
    public enum ConfigParams
    {
        /// <summary>
        /// The count starts here: NODE_DESCRIPTION is 1, GMT_OFFSET is 6, and
        /// RealTimeDataModbusSource at the end is 87.
        /// </summary>
        NODE_VIRTUAL_NAME = 0,
        NODE_DESCRIPTION,
        NODE_PARENT_COMPONENT_PHYSICAL_NAME,
        NODE_WEBSERVICE_CLOSE_CONNECTION_AFTER_Response_bool,
        LOCAL_PQZIP_DIRECTORY_SIZE_LIMIT_IN_MB,
        BAD_PQZIP_DIRECTORY_SIZE_LIMIT_IN_MB,

        GMT_OFFSET,

        SERVICE_INITIALIZATION_STATUS__DATA_COORDINATOR,
        SERVICE_INITIALIZATION_STATUS__FTP_FILE_FETCHER,
        SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER,

        /// <summary>
        /// Blank lines add nothing to the count, so DEVICE_FTP_IP is 10, directly after the three
        /// initialization status keys at 7 to 9.
        /// </summary>
        DEVICE_FTP_IP,
        DEVICE_FETCH_PQZIPS_USERNAME,
        DEVICE_FETCH_PQZIPS_PASSWORD,

        DEVICE_UPDATE_USERNAME,
        DEVICE_UPDATE_PASSWORD,

        DEVICE_PQZIP_DIRECTORIES_PATH,

        DEVICE_UPLOAD_PATH,
        DEVICE_CONFIGURATION_PATH,
        DEVICE_CONFIGURATOR_DELAY,
        DEVICE_WANTED_CONFIGURATION,
        DEVICE_WANTED_CONFIGURATION_FILE_NAME,
        DEVICE_WANTED_CONFIGURATION_WAS_UPLOADED,
        DEVICE_LAST_FIRMWARE_FILE_NAME,
        DEVICE_LAST_FIRMWARE_FILE,
        DEVICE_WANTED_FIRMWARE_FILE_NAME,
        DEVICE_WANTED_FIRMWARE_FILE,
        DEVICE_USE_PASSIVE_FTP,
        DEVICE_MODBUS_IP,

        DATACOORDINATOR_CPU_THRESHOLD_FOR_PARSING,
        DATACOORDINATOR_CPU_THRESHOLD_FOR_RECALCULATE,
        DATACOORDINATOR_PQZIPS_BACKUP_DIRECTORY_MAX_SIZE_mb,
        DATACOORDINATOR_PQZIPS_BACKUP_ENABLED,
        DATACOORDINATOR_PARSING_DIRECTION,
        DATACOORDINATOR_LIMIT_DATA_SIZE_IN_DATABASE,
        DATACOORDINATOR_MAX_DATA_SIZE_IN_DATABASE,
        DATACOORDINATOR_LIMIT_DATA_TIME_IN_DATABASE,
        DATACOORDINATOR_MAX_DATA_TIME_IN_DATABASE,
        DATACOORDINATOR_TRUNCATE_DATA_AUTOMATICALY,

        /// <summary>
        /// DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE is 38, and the seven keys below it run from 39 to
        /// 45.
        /// </summary>
        DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE, // Compute cycle values
        DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_WAVEFORM,
        DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_FREQUENCY,
        DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_RMS,
        DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_POWER,
        DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER,
        DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_FUNDAMENTAL,
        DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_HARMONICS,

        /// <summary>
        /// DATACOORDINATOR_COMPUTE_CLASS_A is 46, and the nine keys below it run from 47 to 55.
        /// </summary>
        DATACOORDINATOR_COMPUTE_CLASS_A,        // Compute Class A summaries
        DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS,
        DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT,
        DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS,
        DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS,
        DATACOORDINATOR_COMPUTE_CLASS_A_POWER,
        DATACOORDINATOR_COMPUTE_CLASS_A_POWER_FUNDAMENTAL,
        DATACOORDINATOR_COMPUTE_CLASS_A_POWER_HARMONICS,
        DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION,
        DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION,

        DATACOORDINATOR_ENABLE_STATISTICS,
        DATACOORDINATOR_COMPUTE_FREQUENCY_CYCLE_BY_CYCLE_STATISTICS,
        DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_ANGLE,

        FTPAUTOFETCHER_OPERATION_DAYS,
        FTPAUTOFETCHER_PASSIVE_FTP_bool,
        FTPAUTOFETCHER_KEEP_ALIVE_FTP_bool,
        FTPAUTOFETCHER_OPERATION_START_TIME,
        FTPAUTOFETCHER_OPERATION_END_TIME,
        FTPAUTOFETCHER_PREIODIC_DELAY,

        FTPAUTOFETCHER_FILE_DOWNLOAD_MODE, // Get all PQZip before selected day or just that day
        FTPAUTOFETCHER_LIMIT_DOWNLOAD_RANGE,
        FTPAUTOFETCHER_START_TS_FOR_PQZIP_FETHCING,
        FTPAUTOFETCHER_END_TS_FOR_PQZIP_FETHCING,
        FTPAUTOFETCHER_DOWNLOAD_DIRECTION,

        //     STATISTICS Thresholds
        STATISTICS_FREQUENCY_STEP,
        /// <summary>
        /// STATISTICS_FREQUENCY_STEP is 70, so this key is 71 and STATISTICS_POWERFACTOR_STEP is
        /// 76.
        /// </summary>
        STATISTICS_RMS_STEP,
        STATISTICS_THD_STEP,
        STATISTICS_ACTIVEPOWER_STEP,
        STATISTICS_REACTIVEPOWER_STEP,
        STATISTICS_APPARENTPOWER_STEP,
        STATISTICS_POWERFACTOR_STEP,

        /// <summary>
        /// Mixed-case names such as this one are ordinary members and continue the count, starting
        /// at 77.
        /// </summary>
        ExtendedFeatures_bool,
        SummaryTimeInterval,
        FTP_IS_SECURE_PROTOCOL,
        // Names the server and other parts use.
        Node_MaxDataClients,
        Detection_IsEnabled,
        NODE_MAIN_DRIVER,
        Detection_OutputDriverForAlarmsEx,
        Node_FileFetcherKeepAliveMins,
        Detection_DeviceIP,
        Detection_IncomingPath,
        /// <summary>
        /// This is the last member, with value 87, so new keys added below it take 88 and up
        /// without shifting any existing value.
        /// </summary>
        RealTimeDataModbusSource
    }
}
