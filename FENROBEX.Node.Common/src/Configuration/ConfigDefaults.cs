/*
 * Supplies a hard-coded default for each configuration parameter through one generic lookup. A
 * switch on the ConfigParams value stores a boxed int, bool, double, long or string in ret. A
 * single conversion at the end turns that value into whatever type the caller asks for. Time spans
 * and times of day are kept as long tick counts rather than TimeSpan or DateTime, so they convert
 * cleanly when read with T = long. Any parameter without a case throws, so each ConfigParams
 * member that can be read here needs its own entry.
 */
using System;
using System.Globalization;

namespace FENROBEX.Node.Common.Configuration {
    public static class ConfigDefaults {
        /// <summary>
        /// Returns the default for Param converted to T. The conversion follows Convert.ChangeType
        /// with the invariant culture, so T must be reachable from the boxed type of the case. For
        /// example, the 90-day limit is 77,760,000,000,000 ticks and throws an OverflowException if
        /// read as int. A string such as "ASC" read as int throws a FormatException.
        /// </summary>
        public static T GetDefaultValue<T>(ConfigParams Param) {
            // Stays null only for defaults that mean no value; the null check after the switch
            // turns that into default(T).
            Object ret = null;
            switch (Param) {
                #region Node_Common
                case ConfigParams.NODE_VIRTUAL_NAME:
                    ret = "FENROBEX Node";
                    break;
                case ConfigParams.NODE_DESCRIPTION:
                    ret = "FENROBEX Node Description";
                    break;
                case ConfigParams.NODE_PARENT_COMPONENT_PHYSICAL_NAME:
                    // A null default skips the conversion and yields default(T): null for string,
                    // but 0 or false if a value type is requested.
                    ret = null;
                    break;
                case ConfigParams.NODE_WEBSERVICE_CLOSE_CONNECTION_AFTER_Response_bool:
                    ret = true;
                    break;
                case ConfigParams.LOCAL_PQZIP_DIRECTORY_SIZE_LIMIT_IN_MB:
                    ret = 2000;
                    break;
                case ConfigParams.BAD_PQZIP_DIRECTORY_SIZE_LIMIT_IN_MB:
                    ret = 200;
                    break;
                case ConfigParams.GMT_OFFSET:
                    // A zero offset, stored as ticks (0L, a long) like the other time values in
                    // this method.
                    TimeSpan gmt = new TimeSpan(0);
                    ret = gmt.Ticks;
                    break;
                #endregion Node_Common

                #region Service_Initiialization
                // Only the data coordinator defaults to a start state; the event manager and FTP
                // fetcher default to stopped. These are strings, so they have to be read with T =
                // string.
                case ConfigParams.SERVICE_INITIALIZATION_STATUS__DATA_COORDINATOR:
                    ret = "Manual_Start";
                    break;
                case ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER:
                    ret = "Manual_Stopped";
                    break;
                case ConfigParams.SERVICE_INITIALIZATION_STATUS__FTP_FILE_FETCHER:
                    ret = "Manual_Stopped";
                    break;
                #endregion Service_Initiialization

                #region DataCoordinator
                case ConfigParams.DATACOORDINATOR_CPU_THRESHOLD_FOR_PARSING:
                    ret = 100; //Infinity
                    break;
                case ConfigParams.DATACOORDINATOR_CPU_THRESHOLD_FOR_RECALCULATE:
                    ret = 100; //Infinity
                    break;
                case ConfigParams.DATACOORDINATOR_PQZIPS_BACKUP_DIRECTORY_MAX_SIZE_mb:
                    ret = 200; //200 MB
                    break;
                case ConfigParams.DATACOORDINATOR_PQZIPS_BACKUP_ENABLED:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_PARSING_DIRECTION:
                    ret = "ASC";
                    break;
                case ConfigParams.DATACOORDINATOR_LIMIT_DATA_SIZE_IN_DATABASE:
                    ret = false;
                    break;
                // A double (10000d), unlike the int megabyte limits above. Reading it as int still
                // gives 10000, and reading it as double keeps it exact.
                case ConfigParams.DATACOORDINATOR_MAX_DATA_SIZE_IN_DATABASE:
                    ret = 10000d; //10 GB
                    break;
                case ConfigParams.DATACOORDINATOR_LIMIT_DATA_TIME_IN_DATABASE:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_MAX_DATA_TIME_IN_DATABASE:
                    // 90 days as ticks: 90 × 864,000,000,000 = 77,760,000,000,000, which fits in a
                    // long but not an int.
                    ret = new TimeSpan(90, 0, 0, 0).Ticks;
                    break;
                case ConfigParams.DATACOORDINATOR_TRUNCATE_DATA_AUTOMATICALY:
                    ret = true;
                    break;
                // Cycle-by-cycle computation is on for waveform, harmonics RMS, harmonics power
                // and power, but off for frequency and for the fundamental and harmonic power
                // breakdowns. Every class A option and both statistics switches below default to
                // off.
                case ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE:
                    ret = true;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_WAVEFORM:
                    ret = true;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_FREQUENCY:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_RMS:
                    ret = true;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_HARMONICS_POWER:
                    ret = true;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER:
                    ret = true;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_FUNDAMENTAL:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CYCLE_BY_CYCLE_POWER_HARMONICS:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS_ANGLE:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_CURRENT:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_NONE_STANDARD_PARAMETERS:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_FUNDAMENTAL:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_POWER_HARMONICS:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_INTER_HARMONICS:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_HARMONICS:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_3_SECONDS_AGGREGATION:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_CLASS_A_10_MINUTES_AGGREGATION:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_ENABLE_STATISTICS:
                    ret = false;
                    break;
                case ConfigParams.DATACOORDINATOR_COMPUTE_FREQUENCY_CYCLE_BY_CYCLE_STATISTICS:
                    ret = false;
                    break;
                #endregion DataCoordinator

                #region Device
                case ConfigParams.DEVICE_FTP_IP:
                    ret = String.Empty;
                    break;
                case ConfigParams.DEVICE_FETCH_PQZIPS_USERNAME:
                    ret = "ftpuser";
                    break;
                case ConfigParams.DEVICE_FETCH_PQZIPS_PASSWORD:
                    ret = "ftppassword";
                    break;
                case ConfigParams.DEVICE_PQZIP_DIRECTORIES_PATH:
                    ret = "/CF_UPMB/PQZIPDATA_";
                    break;
                case ConfigParams.DEVICE_USE_PASSIVE_FTP:
                    ret = true;
                    break;
                case ConfigParams.DEVICE_UPDATE_USERNAME:
                    ret = "G4kAdmin";
                    break;
                case ConfigParams.DEVICE_UPDATE_PASSWORD:
                    ret = "<device-update-password>";
                    break;
                case ConfigParams.DEVICE_UPLOAD_PATH:
                    ret = "/CF_UPMB/upload";
                    break;
                case ConfigParams.DEVICE_CONFIGURATION_PATH:
                    ret = "/CF_UPMB/configuration";
                    break;
                #endregion Device

                #region FTPAutoFetcher

                case ConfigParams.FTPAUTOFETCHER_OPERATION_DAYS:
                    // 127 is binary 1111111, so all of the lowest seven bits of this mask are set.
                    ret = 127; //Sunday+Monday+Tuesday+Wednesday+Thursday+Friday+Saturday:
                    break;
                case ConfigParams.FTPAUTOFETCHER_OPERATION_START_TIME:
                    // Start and end use the same calendar date and differ only in time of day,
                    // from 00:00:00.000 to 23:59:59.999. The default operating window therefore
                    // spans a whole day, and both bounds are returned as DateTime ticks.
                    ret = new DateTime(1977, 5, 3, 0, 0, 0).Ticks;
                    break;
                case ConfigParams.FTPAUTOFETCHER_OPERATION_END_TIME:
                    ret = new DateTime(1977, 5, 3, 23, 59, 59, 999).Ticks;
                    break;
                case ConfigParams.FTPAUTOFETCHER_PREIODIC_DELAY:
                    ret = 600; //10 * 60
                    break;
                case ConfigParams.FTPAUTOFETCHER_FILE_DOWNLOAD_MODE:
                    ret = 0;
                    break;
                // Start and end timestamps return the same tick value, so the default range has
                // zero width. LIMIT_DOWNLOAD_RANGE below defaults to false.
                case ConfigParams.FTPAUTOFETCHER_START_TS_FOR_PQZIP_FETHCING:
                    ret = new DateTime(1977, 1, 1).Ticks;
                    break;
                case ConfigParams.FTPAUTOFETCHER_END_TS_FOR_PQZIP_FETHCING:
                    ret = new DateTime(1977, 1, 1).Ticks;
                    break;
                // Uses the same "ASC" value as the data coordinator's parsing direction.
                case ConfigParams.FTPAUTOFETCHER_DOWNLOAD_DIRECTION:
                    ret = "ASC";
                    break;
                // Passive mode is on by default here and in DEVICE_USE_PASSIVE_FTP alike.
                case ConfigParams.FTPAUTOFETCHER_PASSIVE_FTP_bool:
                    ret = true;
                    break;
                case ConfigParams.FTPAUTOFETCHER_KEEP_ALIVE_FTP_bool:
                    ret = true;
                    break;
                case ConfigParams.FTPAUTOFETCHER_LIMIT_DOWNLOAD_RANGE:
                    ret = false;
                    break;

                #endregion FetchPQZips

                #region Statistics
                // All seven statistics step parameters share one step string and must be read with
                // T = string.
                case ConfigParams.STATISTICS_FREQUENCY_STEP:
                    ret = "Step_001";
                    break;

                case ConfigParams.STATISTICS_RMS_STEP:
                    ret = "Step_001";
                    break;

                case ConfigParams.STATISTICS_THD_STEP:
                    ret = "Step_001";
                    break;

                case ConfigParams.STATISTICS_ACTIVEPOWER_STEP:
                    ret = "Step_001";
                    break;

                case ConfigParams.STATISTICS_REACTIVEPOWER_STEP:
                    ret = "Step_001";
                    break;

                case ConfigParams.STATISTICS_APPARENTPOWER_STEP:
                    ret = "Step_001";
                    break;

                case ConfigParams.STATISTICS_POWERFACTOR_STEP:
                    ret = "Step_001";
                    break;

                #endregion Statistics
                // Ten minutes as ticks: 10 × 600,000,000 = 6,000,000,000, returned as a long. This
                // case sits outside every region.
                case ConfigParams.SummaryTimeInterval:
                    ret = TimeSpan.FromMinutes(10).Ticks;
                    break;
                default:
                    // Reached for any ConfigParams member that has no case above; the message
                    // names the parameter.
                    throw new NotSupportedException("Parameter " + Param.ToString() + " does not have a default");
            }
            if (ret != null) {
                // Convert.ChangeType converts between the primitive types, so a bool default read
                // as int gives 1 and an int read as long widens without loss.
                return (T)Convert.ChangeType(ret, typeof(T), CultureInfo.InvariantCulture);
            }
            // Reached only when the chosen case left ret null.
            return default(T);
        }
    }
}
