/*
 * Answers reads of "special" standard configuration parameters for a physical component by
 * switching on the parameter enum and building a ConfigurationParameterAndValue for the out
 * argument. Some values come straight from fields and properties that track download, fetch and
 * file-processing state. Others come from the component's data access layer (_DAL): database
 * details, stored configuration, electrical mapping, feeder networks and channel lists. A few come
 * from singleton managers: folder paths and aggregated events. Many cases hand off to helper
 * Get... methods that fill the out value themselves. The startTime and endTime arguments matter
 * only to the mapping and feeder cases, where a startTime of 0 selects the most recent data.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Security;
using FENROBEX.Server;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;


namespace FENROBEX.Server.Components
{
    /// <summary>
    /// Local Physical componenet like Local Server PC Information.
    /// </summary>
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        /// <summary>
        /// Returns true when this method handled the parameter. It returns false for a parameter
        /// enum with no case here, and for the feeder cases when config is not a
        /// NetworkFeederConfiguration. Cases that delegate return whatever the helper returns.
        /// Several cases also have side effects: caching binary time bounds, persisting the
        /// encrypted-password flag and throttling calibration requests.
        /// </summary>
        public override bool TryGetSpecialConfiguration(StandardConfiguration config, Guid? sessionID, out ConfigurationParameterAndValue value, long startTime = 0, long endTime = 0)
        {
            // Starts as null so that every path returning false without assigning, such as the
            // final fallthrough and the feeder cases, leaves the caller a null value.
            value = null;

            // Most cases tag the returned value with config.ParameterType. The channel lists,
            // network-by-time, report and credential cases instead hard-code their FENROBEXType.
            switch (config.ParameterEnum)
            {
                case StandardConfigurationEnum.TRANSFER_DATA_STATUS:
                    // The status enum is cast to byte for transport, so its underlying values must
                    // fit in 0 to 255.
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)this.TransferDataStatus, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.STD_COMPONENT_TIME_ZONE:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(base.GetComponentTimeZoneStr(), config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.AVERAGE_DOWNLOAD_PER_SECOND:
                    // Reports the last stored figure from the field; nothing is measured at read
                    // time.
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<double>(this._averageDownloadPerSecond, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.DOWNLOAD_FILE_PROGRESS:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<double>(this._downloadFileProgress, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.FILE_PROCESS_PERFORMANCE_RATIO:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<double>(this._historyPerformance.FileProcessPerformanceRatio, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.STD_FILE_FETCHER_STATUS:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)this.FileFetcherStatus, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.FTP_ERROR:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)this.FTPError, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.STD_HISTORICAL_DATA_CALCULATION_STATE:
                    // The helper sets the out value and decides the return value itself.
                    return this.GetHistoricalDataCalculationState(config, out value);

                case StandardConfigurationEnum.MINUTES_SINCE_LAST_DOWNLOAD:
                    {
                        double minutesSinceLastDownload;
                        // Subtracts the last download time from the current UTC time using
                        // PQZDateTime arithmetic, which yields a PQZTimeSpan.
                        PQZTimeSpan span = (PQZDateTime.UtcNowTelroLor - this.LastDownloadingTime);
                        minutesSinceLastDownload = span.TotalMinutes;
                        // A negative span means the last download time is later than the current
                        // UTC clock. For example, a last download at 10:05 read at 10:00 gives -5,
                        // which is reported as 0, so the value is never negative.
                        if (minutesSinceLastDownload < 0)
                        {
                            minutesSinceLastDownload = 0;
                        }
                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<double>(minutesSinceLastDownload, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.DB_SIZE_IN_USE_MB:
                    return this.GetDBSizeInUseINMB(out value);

                case StandardConfigurationEnum.DB_LIMIT_SIZE_MB:
                    return this.GetDBLimitSizeInMB(out value);

                case StandardConfigurationEnum.DB_DEFINED_SIZE_LIMIT_MB:
                    {
                        double dbSizeLimitInMegaByte;
                        // The DAL fills the limit through an out argument. Any return value is not
                        // checked, so whatever it wrote is reported with status OK.
                        this._DAL.GetDBDefinedSizeLimit(out dbSizeLimitInMegaByte);
                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<double>(dbSizeLimitInMegaByte, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.IS_DB_USER_PASSWORD_ENCRYPTED:
                    {
                        // Defaults used when no stored record exists: the password is reported as
                        // not encrypted, and the re-encryption path is taken.
                        bool IsDB_UserPasswordEncrypted = false;
                        bool ReencryptionRequired = true;
                        ConfigurationParameterBase cpbLastDB_UserPasswordEncryptedConfig = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IS_DB_USER_PASSWORD_ENCRYPTED);
                        // Reads the last stored value of this same parameter together with its
                        // time, so the reply reflects what was previously persisted.
                        Dictionary<ConfigurationParameterAndValue, long> DicLastValue = base._DAL.GetLastConfigurationAndTime(new List<ConfigurationParameterBase>() { cpbLastDB_UserPasswordEncryptedConfig });

                        if (0 < DicLastValue.Count)
                        {
                            KeyValuePair<ConfigurationParameterAndValue, long> KVP_Config_Time = DicLastValue.First();
                            // The stored value must be a FENROBEXValue<bool>. The record's time
                            // decides the next branch: a time of exactly 0 clears
                            // ReencryptionRequired, and any other time keeps it set.
                            IsDB_UserPasswordEncrypted = (KVP_Config_Time.Key.ConfigurationValue as FENROBEXValue<bool>).Value;

                            if (KVP_Config_Time.Value == 0)
                            {
                                ReencryptionRequired = false;
                            }
                            else
                            {
                                ReencryptionRequired = true;
                            }
                        }

                        // Only the PQSSQLiteComponentDAL checks the component version. Every other
                        // DAL type reports the stored flag, or false if none was stored.
                        if (this._DAL is PQSSQLiteComponentDAL)
                        {
                            if (!ReencryptionRequired)
                            {
                                // Looks up the STD_COMPONENT_VERSION records that
                                // GetConfigurationByTime returns for the arguments 0 and 1. Only
                                // the first record is used.
                                ConfigurationParameterBase cp = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPONENT_VERSION);
                                List<ConfigurationValueAndTimes<BaseValue>> baseConfigAndTimes_List = base._DAL.GetConfigurationByTime(cp, 0, 1);
                                if (0 < baseConfigAndTimes_List.Count)
                                {
                                    // The stored version string is parsed with System.Version,
                                    // which throws on a string that is not in dotted numeric form.
                                    Version dbLocalVersion = new Version((baseConfigAndTimes_List.First().Value as FENROBEXValue<string>).Value);

                                    // The comparison is strict. With a LIMIT_DB_FROM_VERSION of
                                    // 2.0, a stored version of 2.1 persists and reports true,
                                    // while a stored version of exactly 2.0 reports false.
                                    if (this._DAL.LIMIT_DB_FROM_VERSION < dbLocalVersion)
                                    {
                                        bool res;
                                        // Writes true back as the stored flag so later reads find
                                        // it. The res outcome is not checked, so the reply below
                                        // is true whether or not the write succeeded.
                                        this._DAL.SetConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IS_DB_USER_PASSWORD_ENCRYPTED), new FENROBEXValue<bool>(true, FENROBEXType.BOOL), out res);

                                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(true, config.ParameterType), PQZStatus.OK, null);
                                    }
                                    else
                                    {
                                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(false, config.ParameterType), PQZStatus.OK, null);
                                    }
                                }
                                else
                                {
                                    // No version record was found, so the password is reported as
                                    // not encrypted and nothing is persisted.
                                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(false, config.ParameterType), PQZStatus.OK, null);
                                }
                            }
                            else
                            {
                                // Re-encryption is flagged, so the last stored flag, or false when
                                // none was stored, is returned without any version check.
                                value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(IsDB_UserPasswordEncrypted, config.ParameterType), PQZStatus.OK, null);
                            }
                        }
                        else
                        {
                            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(IsDB_UserPasswordEncrypted, config.ParameterType), PQZStatus.OK, null);
                        }
                        return true;
                    }

                case StandardConfigurationEnum.LICENSE_DATA_DURATION_LIMIT_MONTHS:
                    return this.GetLicenseDataDurationLimitInMonths(out value);

                case StandardConfigurationEnum.BINARY_DATA_START_TIME:
                    {
                        // Falls back to PQZDateTime.MinValue when the DAL has no binary start
                        // time. That fallback is still shifted by the manual offset below.
                        PQZDateTime mnimum = PQZDateTime.MinValue;

                        // The start time is cached in _binaryStartTime after the first successful
                        // DAL query. If the DAL returns no value, the field stays empty and the
                        // next call queries again.
                        if (!_binaryStartTime.HasValue)
                        {
                            _binaryStartTime = _DAL.GetBinaryDataStartTime();
                        }

                        if (_binaryStartTime.HasValue)
                        {
                            mnimum = _binaryStartTime.Value;
                        }

                        // Applies the stored IS_FILE_TIME_UTC_MANUAL_MINUTES value by adding a
                        // PQZTimeSpan built from its negation. A stored value of 120 therefore
                        // adds PQZTimeSpan(-120). A missing record, a non-OK status or a value
                        // that is not a long leaves the time unchanged.
                        ConfigurationParameterAndValue confIsFileTimeManual = GetLastConfiguration(StandardConfigurationEnum.IS_FILE_TIME_UTC_MANUAL_MINUTES);
                        if (confIsFileTimeManual != null && confIsFileTimeManual.Status == PQZStatus.OK && confIsFileTimeManual.ConfigurationValue != null)
                        {
                            FENROBEXValue<long> timeToAddInMinutes = confIsFileTimeManual.ConfigurationValue as FENROBEXValue<long>;

                            if (timeToAddInMinutes != null)
                            {
                                long val = timeToAddInMinutes.Value;

                                mnimum = mnimum + new PQZTimeSpan(-val);
                            }
                        }

                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<PQZDateTime>(mnimum, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.BINARY_DATA_END_TIME:
                    {
                        // Mirrors the start-time case, but falls back to PQZDateTime.MaxValue when
                        // the DAL has no end time.
                        PQZDateTime maximum = PQZDateTime.MaxValue;

                        if (!_binaryEndTime.HasValue)
                        {
                            // The end time is cached separately in _binaryEndTime. As with the
                            // start time, only a non-empty DAL result stops later queries.
                            _binaryEndTime = _DAL.GetBinaryDataEndTime();
                        }

                        if (_binaryEndTime.HasValue)
                        {
                            maximum = _binaryEndTime.Value;
                        }
                        // The same manual offset is applied to the end time, so the reported start
                        // and end always shift by the same amount.
                        ConfigurationParameterAndValue confIsFileTimeManual = GetLastConfiguration(StandardConfigurationEnum.IS_FILE_TIME_UTC_MANUAL_MINUTES);
                        if (confIsFileTimeManual != null && confIsFileTimeManual.Status == PQZStatus.OK && confIsFileTimeManual.ConfigurationValue != null)
                        {
                            FENROBEXValue<long> timeToAddInMinutes = confIsFileTimeManual.ConfigurationValue as FENROBEXValue<long>;

                            if (timeToAddInMinutes != null)
                            {
                                long val = timeToAddInMinutes.Value;

                                maximum = maximum + new PQZTimeSpan(-val);
                            }
                        }

                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<PQZDateTime>(maximum, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.HISTORICAL_START_TIME:
                    return this.GetHistoricalStartTime(config, out value);

                case StandardConfigurationEnum.HISTORICAL_END_TIME:
                    return this.GetHistoricalEndTime(config, out value);

                case StandardConfigurationEnum.COMPONENT_GUID:
                    return this.GetGuid(config, out value);

                case StandardConfigurationEnum.STD_LAST_EVENT_ID:
                    return this.GetLastEventID(config, out value);

                case StandardConfigurationEnum.STD_DB_TYPE:
                    return this.GetDBType(config, out value);

                case StandardConfigurationEnum.STD_DB_URL:
                    return this.GetDBURL(config, out value);

                case StandardConfigurationEnum.STD_DB_USER_NAME:
                    return this.GetDBUserName(config, out value);

                case StandardConfigurationEnum.STD_DB_PASSWORD:
                    return this.GetDBPassword(config, out value);

                case StandardConfigurationEnum.STD_COMPONENT_TREE_ICON:
                    return this.GetComponentTreeIcon(config, out value);

                case StandardConfigurationEnum.STD_COMPONENT_MAP_ICON:
                    return this.GetComponentMapIcon(config, out value);

                case StandardConfigurationEnum.STD_IS_IN_DELETE_DATA_STATUS:
                    return this.GetIsInDeleteDataStatus(config, out value);

                case StandardConfigurationEnum.STD_FETCHING_DATA_STATUS:
                    // Reports the fetch status enum as a byte, the same way as the other status
                    // cases.
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)this.FetchingDataStatus, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.INCOMING_FOLDER_PATH:
                    // The path is computed by SolsaVelsManager for this component at read time,
                    // not stored in configuration.
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(SolsaVelsManager.Instance.GetIncomingFolderPath(this), config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.TEMP_FOLDER_PATH:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(SolsaVelsManager.Instance.GetTempFolderPath(this), config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.STD_COMPLIANCE_SUPPORTED:
                    return this.GetComplainceSupported(config, out value);

                case StandardConfigurationEnum.ENABLED_EVENTS_WITH_AGG_EVENTS:
                    {
                        // Builds an EnabledEvents configuration with the caller's ParameterType
                        // and reads its last stored list. The time of that record is fetched but
                        // not used.
                        StandardConfiguration enabledEventsConfig = new StandardConfiguration(StandardConfigurationEnum.EnabledEvents, config.ParameterType);
                        long lastTime;
                        FENROBEXValue<ListValuesContainer<uint>> enabledEvents = this._DAL.GetLastConfiguration(enabledEventsConfig, out lastTime).ConfigurationValue as FENROBEXValue<ListValuesContainer<uint>>;

                        // With no enabled events, the reply is an empty list rather than null, and
                        // no event-detection lookup is made.
                        if (enabledEvents == null || enabledEvents.Value == null || enabledEvents.Value.Count == 0)
                        {
                            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<uint>>(new ListValuesContainer<uint>(), config.ParameterType), PQZStatus.OK, null);
                            return true;
                        }

                        // The aggregated events come first and the enabled events are appended
                        // after them, with no duplicates removed. For example, enabled [5, 7] with
                        // aggregate [20] gives [20, 5, 7].
                        List<uint> eventIds = FENROBEXEventDetectionManager.Instance.GetAggEventsThatDependsOnGivenEvents(enabledEvents.Value.ToList());
                        eventIds.AddRange(enabledEvents.Value.ToList());

                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<uint>>(new ListValuesContainer<uint>(eventIds), config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.LAST_COMPLIANCES_CHAPTER_SUMMARY:
                    return this.GetLastComplaincesChapterSummary(config, out value);

                case StandardConfigurationEnum.SystemElectricalMappingXML:
                    {
                        // The mapping for the startTime to endTime range is serialized to an XML
                        // string, passing false as the second argument of WriteToXMLString.
                        string xmlSystemElectricalMapping = XMLSystemElectricalMappingUtils.WriteToXMLString(this._DAL.GetElectricalConfigurationsMapping(startTime, endTime), false);

                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(xmlSystemElectricalMapping, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.ELECTRICAL_MAPPING:
                    {
                        Dictionary<uint, ChannelTypeEnum> channelIdsTypes;
                        Dictionary<uint, uint> channelsToFeedersIds;
                        Dictionary<uint, TopologyEnum> feedersIdsTopology;

                        string mappingStrToSendToGUI;

                        List<uint> expectedChannelIdOrder;

                        List<uint> channelIdsToSkip;


                        // A startTime of 0 selects the latest mapping, and any other value selects
                        // the mapping within the startTime to endTime range. Either way, only the
                        // mapping string for the GUI is returned, and the channel, feeder,
                        // topology, order and skip outputs are discarded.
                        if (startTime == 0)
                        {
                            // most updated
                            _DAL.GetLastElectricalMapping(out channelIdsTypes, out channelsToFeedersIds, out feedersIdsTopology, out mappingStrToSendToGUI, out expectedChannelIdOrder, out channelIdsToSkip);
                        }
                        else
                        {
                            _DAL.GetElectricalMappingInTimeRange(startTime, endTime, out channelIdsTypes, out channelsToFeedersIds, out feedersIdsTopology, out mappingStrToSendToGUI, out expectedChannelIdOrder, out channelIdsToSkip);
                        }

                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(mappingStrToSendToGUI, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.FEEDERS_NAMES_AND_NETWORKS:
                    {
                        string feedersNamesAndNetworks;
                        // Same selection rule as the electrical mapping: a startTime of 0 reads
                        // the most recent feeder-to-network text, otherwise the text for the given
                        // time range.
                        if (startTime == 0)
                        {
                            this._DAL.GetFeedersNamesAndNetworks(out feedersNamesAndNetworks);
                        }
                        else
                        {
                            this._DAL.GetFeedersToNetworksOfElectricalMappingByTime(startTime, endTime, out feedersNamesAndNetworks);
                        }
                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(feedersNamesAndNetworks, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.NETWORK_OF_FEEDER:
                    {
                        // The feeder id comes only from a NetworkFeederConfiguration. A plain
                        // StandardConfiguration makes this case return false with a null value.
                        NetworkFeederConfiguration networkFeederConfig = config as NetworkFeederConfiguration;
                        uint networkIdToSearch;

                        if (networkFeederConfig != null)
                        {
                            // A startTime of 0 asks for the feeder's most recent network.
                            // Otherwise the last network for the feeder within the time range is
                            // returned.
                            if (startTime == 0)
                            {
                                this._DAL.GetNetworkIdOfFeederMostUpdated(networkFeederConfig.NetworkFeederID, out networkIdToSearch);
                            }
                            else
                            {
                                networkIdToSearch = this._DAL.GetLastNetworkForFeeder(startTime, endTime, networkFeederConfig.NetworkFeederID);
                            }

                            value = new ConfigurationParameterAndValue(config, new FENROBEXValue<uint>(networkIdToSearch, config.ParameterType), PQZStatus.OK, null);
                            return true;
                        }
                        return false;
                    }

                case StandardConfigurationEnum.NETWORK_OF_FEEDER_BY_TIME:
                    {
                        NetworkFeederConfiguration networkFeederConfig = config as NetworkFeederConfiguration;

                        if (networkFeederConfig != null)
                        {
                            List<IDAndStartEndTimes> networkIDAndStartEndTimes;
                            // Collects every network the feeder belonged to within the range, each
                            // with its own start and end time.
                            this._DAL.GetNetworkIDOfFeederByTime(networkFeederConfig.NetworkFeederID, startTime, endTime, out networkIDAndStartEndTimes);

                            List<string> idAndStartEndTimes = new List<string>();

                            // Flattens each record into three consecutive strings: ID, StartTime,
                            // EndTime. Two records therefore produce six strings, and a reader
                            // must consume the list in groups of three.
                            for (int i = 0; i < networkIDAndStartEndTimes.Count; i++)
                            {
                                idAndStartEndTimes.Add(networkIDAndStartEndTimes[i].ID.ToString());
                                idAndStartEndTimes.Add(networkIDAndStartEndTimes[i].StartTime.ToString());
                                idAndStartEndTimes.Add(networkIDAndStartEndTimes[i].EndTime.ToString());
                            }

                            // Tagged VSTRING regardless of config.ParameterType.
                            FENROBEXValue<ListValuesContainer<string>> val = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(idAndStartEndTimes), FENROBEXType.VSTRING);

                            value = new ConfigurationParameterAndValue(config, val, PQZStatus.OK, null);
                            return true;
                        }
                        return false;
                    }

                case StandardConfigurationEnum.STD_HISTORICAL_DATA_CALCULATION_PROGRESS:
                    return this.GetHistoricalDataCalculationProgress(config, out value);

                case StandardConfigurationEnum.PROCESSING_FILE_NAME:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(ProcessingFileName, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.STD_LAST_DOWNLOADED_FILENAME:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(LastDownloadedFileName, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.ALL_FILES_PROCESS_PROGRESS:
                    {
                        // AllFilesProcessProgress is narrowed from double to float for the reply.
                        double FilesPrecentage = 0;

                        FilesPrecentage = AllFilesProcessProgress;

                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<float>((float)FilesPrecentage, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.IS_HISTORICAL_DATA_CALCULATING:
                    return this.GetIsHistoricalDataCalculating(config, out value);

                case StandardConfigurationEnum.HISTORICAL_DATA_ESTIMATED_TIME_LEFT_SEC:
                    return this.GetHistoricalDataEstimatedTimeLeftInSec(config, out value);

                case StandardConfigurationEnum.NUMBER_OF_FILES_IN_QUEUE:
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<int>(NumberOfFilesInQueue, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.STD_DATA_BASE_STATUS:
                    return this.GetDataBaseStatus(config, out value);

                case StandardConfigurationEnum.IS_COMPONENT_FINISHED_CALCULATE:
                    return this.GetIsComponentFinisedCalculate(config, out value);

                case StandardConfigurationEnum.IS_COMPONENT_FINISHED_CALCULATE_FIRST_TIME:
                    return this.GetIsComponentFinisedCalculateFirstTime(config, out value);

                case StandardConfigurationEnum.ALL_COMPONENT_PARAMETERS:
                    {
                        // All component parameters are reported as one string built by
                        // GetAllComponentParametersStr.
                        string allValuesToSendToGUI = GetAllComponentParametersStr();

                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<string>(allValuesToSendToGUI, config.ParameterType), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.STD_SUPPORTED_SYNC_INTERVALS:
                    return this.GetSupportedSyncIntervals(config, out value);

                case StandardConfigurationEnum.PARAMETERS_NOT_CALCULATED_BY_SERVER:
                    return this.GetParametersNotCalculateByServer(config, out value);

                case StandardConfigurationEnum.STD_DEVICE_CONNECTION_STATUS:
                    // The device connection state is cast to byte like the other status enums.
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<byte>((byte)DeviceConnection, config.ParameterType), PQZStatus.OK, null);
                    return true;

                case StandardConfigurationEnum.CALIBRATION_INFO:
                    // Throttles calibration requests. DeviceGateway is only asked again when more
                    // than MAX_TIME_TO_ASK_FOR_CALIBRATION has passed since the last request,
                    // measured with local DateTime.Now. Otherwise the cached
                    // _lastCalibrationResult is returned as is.
                    if (DateTime.Now - _lastCaloibrationInfoRequest > MAX_TIME_TO_ASK_FOR_CALIBRATION)
                    {
                        value = DeviceGateway.GetLastConfiguration(config);
                        // The timestamp and cache are updated only after the gateway call returns,
                        // so a call that throws leaves the old timestamp and the next read asks
                        // again.
                        _lastCaloibrationInfoRequest = DateTime.Now;
                        _lastCalibrationResult = value;
                    }
                    else
                    {
                        value = _lastCalibrationResult;
                    }
                    return true;

                case StandardConfigurationEnum.STD_PERMISSION_LEVEL:
                    // Permission level is the only case that uses sessionID, which is passed
                    // through to the helper.
                    return this.GetPermissionLevel(config, sessionID, out value);

                case StandardConfigurationEnum.ALL_PHYSICAL_CHANNELS:
                    {
                        // The DAL result is materialized with ToList before being copied into the
                        // container.
                        List<uint> allPhysicalChannels = this._DAL.GetAllPhysicalChannels().ToList();
                        ListValuesContainer<uint> channelsContainer = new ListValuesContainer<uint>();
                        channelsContainer.AddRange(allPhysicalChannels);
                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<uint>>(channelsContainer, FENROBEXType.VUINT4), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.IO_CHANNELS:
                    {
                        // Channels are concatenated in a fixed order: digital inputs, analog
                        // inputs, digital outputs, analog outputs. Each group uses the most
                        // updated mapping, and the result is tagged VUINT4.
                        List<uint> ioChannels = new List<uint>();
                        List<uint> digitalInputChannels = this._DAL.GetPhysicalChannelsByTypeMostUpdated(ChannelTypeEnum.DigitalInput).ToList();
                        ioChannels.AddRange(digitalInputChannels);
                        List<uint> analogInputChannels = this._DAL.GetPhysicalChannelsByTypeMostUpdated(ChannelTypeEnum.AnalogInput).ToList();
                        ioChannels.AddRange(analogInputChannels);
                        List<uint> digitalOutputChannels = this._DAL.GetPhysicalChannelsByTypeMostUpdated(ChannelTypeEnum.DigitalOutput).ToList();
                        ioChannels.AddRange(digitalOutputChannels);
                        List<uint> analogOutputChannels = this._DAL.GetPhysicalChannelsByTypeMostUpdated(ChannelTypeEnum.AnalogOutput).ToList();
                        ioChannels.AddRange(analogOutputChannels);
                        ListValuesContainer<uint> channelsContainer = new ListValuesContainer<uint>();
                        channelsContainer.AddRange(ioChannels);
                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<uint>>(channelsContainer, FENROBEXType.VUINT4), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.VOLTAGE_CHANNELS:
                    {
                        // Same pattern as IO_CHANNELS, but limited to voltage channels from the
                        // most updated mapping.
                        List<uint> voltageChannels = this._DAL.GetPhysicalChannelsByTypeMostUpdated(ChannelTypeEnum.Voltage).ToList();
                        ListValuesContainer<uint> channelsContainer = new ListValuesContainer<uint>();
                        channelsContainer.AddRange(voltageChannels);
                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<uint>>(channelsContainer, FENROBEXType.VUINT4), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.CURRENT_CHANNELS:
                    {
                        List<uint> currentChannels = this._DAL.GetPhysicalChannelsByTypeMostUpdated(ChannelTypeEnum.Current).ToList();
                        ListValuesContainer<uint> channelsContainer = new ListValuesContainer<uint>();
                        channelsContainer.AddRange(currentChannels);
                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<uint>>(channelsContainer, FENROBEXType.VUINT4), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.ENABLED_VIRTUAL_CHANNELS:
                    {
                        // Virtual channels come from a DAL query for enabled virtual channels,
                        // unlike the physical channel cases.
                        List<uint> virtualChannels = this._DAL.GetAllEnabledVirtualChannels().ToList();
                        ListValuesContainer<uint> channelsContainer = new ListValuesContainer<uint>();
                        channelsContainer.AddRange(virtualChannels);
                        value = new ConfigurationParameterAndValue(config, new FENROBEXValue<ListValuesContainer<uint>>(channelsContainer, FENROBEXType.VUINT4), PQZStatus.OK, null);
                        return true;
                    }

                case StandardConfigurationEnum.REPORT_PARAMETERS_STATUS_TYPE:
                    // Uses a different constructor that takes the enum instead of config, with a
                    // fixed UINT1 type and no explicit status argument.
                    value = new ConfigurationParameterAndValue(StandardConfigurationEnum.REPORT_PARAMETERS_STATUS_TYPE, new FENROBEXValue<byte>((byte)_reportPrmStatusType, FENROBEXType.UINT1), null);
                    return true;

                case StandardConfigurationEnum.REPORT_DISABLED_PARAMETERS_LIST:
                    // The reply is built from the _reportDisabledPrmsList field and tagged
                    // VSTRING.
                    value = new ConfigurationParameterAndValue(StandardConfigurationEnum.REPORT_DISABLED_PARAMETERS_LIST, new FENROBEXValue<List<string>>(_reportDisabledPrmsList, FENROBEXType.VSTRING), null);
                    return true;

                case StandardConfigurationEnum.FTP_USERNAME:
                case StandardConfigurationEnum.FTP_PASSWORD:
                case StandardConfigurationEnum.SFTP_USER_NAME:
                case StandardConfigurationEnum.SFTP_PASSWORD:
                    {
                        // The four credential parameters share one path: the stored value is read
                        // from the DAL and then decrypted before it is returned.
                        value = this._DAL.GetLastConfiguration(config);
                        FENROBEXValue<string> encryptedValue = value.ConfigurationValue as FENROBEXValue<string>;
                        if (encryptedValue != null)
                        {
                            string decryptedValue;
                            try
                            {
                                // The stored string is decrypted with TripleDES. If decryption
                                // throws for any reason, the stored string is returned unchanged,
                                // so values stored in plain text can still be read.
                                decryptedValue = FENROBEX.Security.Encryption.DecryptWithTripleDES(encryptedValue.Value);
                            }
                            catch
                            {
                                decryptedValue = encryptedValue.Value;
                            }
                            // Replaces the value in place, so the reply keeps the stored record's
                            // parameter and status but always carries a STRING-typed value.
                            value.UpdateValue(new FENROBEXValue<string>(decryptedValue, FENROBEXType.STRING));
                        }
                        return true;
                    }

                case StandardConfigurationEnum.IS_SUPPORT_INSTANT_PARAMS:
                    // Reports the IsSupportInstatntParams property as a bool.
                    value = new ConfigurationParameterAndValue(config, new FENROBEXValue<bool>(IsSupportInstatntParams, config.ParameterType), PQZStatus.OK, null);
                    return true;
            }

            // Reached only for parameter enums with no case above. It returns false with the null
            // value from the start, so the caller can tell the parameter is not handled here.
            return false;
        }
    }
}
