/*
 * Keeps a physical component's runtime state and gateway connections in line with its
 * configuration. UpdateConfigurationChangesInSystem is the central handler: for each changed
 * configuration it adjusts the file-fetcher, data-fetching or calculation status, clears cached
 * calibration data, pushes the value to the device gateway asynchronously, or drops a gateway and
 * forces a rescan. UpdateDeviceConnection folds the file-fetcher and data-fetching statuses into
 * one DeviceConnection value. The remaining helpers read gateway parameter lists, compute
 * compliance for external devices over configured time ranges, map parameters between channel and
 * network/feeder addressing through the data access layer, resolve configurations over a time
 * range, mask sensitive values for display, and request the device settings as XML. They share
 * DeviceGateway, FileFetchGateway, the two fetch statuses and _DAL.
 */
using FENROBEX.AddOn.HostView;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.GatewayUtilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Server.Managers.RealTimeData;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        /// <summary>
        ///Decide the device connection status by finding the current Data and File fetcher satuses
        /// </summary>
        private void UpdateDeviceConnection()
        {
            // Two-level lookup: the outer switch picks the file-fetcher status and the inner
            // switch the data-fetching status. For example, Ready with None gives Ready, and Error
            // with Active gives Connect. Any status pair not listed here leaves DeviceConnection
            // at its previous value.
            switch (_fileFetcherStatus)
            {
                // Even when file fetching has failed, an Active or Busy data fetch still counts as
                // Connect, and a Passive one counts as Trying.
                case FileFetcherStatusEnum.Error:
                    switch (_fetchingDataStatus)
                    {
                        case FetchingDataStatusEnum.None:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;
                        case FetchingDataStatusEnum.Active:
                        case FetchingDataStatusEnum.Busy:
                            DeviceConnection = DeviceConnectionStatusEnum.Connect;
                            break;
                        case FetchingDataStatusEnum.Passive:
                            DeviceConnection = DeviceConnectionStatusEnum.Trying;
                            break;
                    }
                    break;
                // While a file scan is Active, a data fetch that is also running is logged as an
                // error and the device is reported as Connecting.
                case FileFetcherStatusEnum.Active:
                    switch (_fetchingDataStatus)
                    {
                        case FetchingDataStatusEnum.None:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;
                        case FetchingDataStatusEnum.Active:
                        case FetchingDataStatusEnum.Busy:
                            WriteLog(string.Format("Component : {0} On scanning fetching data statud {1}", _compID, _fetchingDataStatus), EventLogEntryType.Error);
                            DeviceConnection = DeviceConnectionStatusEnum.Connecting;
                            break;
                        case FetchingDataStatusEnum.Passive:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;

                    }
                    break;
                case FileFetcherStatusEnum.Busy:
                    switch (_fetchingDataStatus)
                    {
                        case FetchingDataStatusEnum.None:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;
                        case FetchingDataStatusEnum.Active:
                        case FetchingDataStatusEnum.Busy:
                            DeviceConnection = DeviceConnectionStatusEnum.Connecting;
                            break;
                        case FetchingDataStatusEnum.Passive:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;

                    }
                    break;
                // Ready is the only file-fetcher status that can produce a Ready device status.
                // With data fetching Active or Busy it produces Connect instead.
                case FileFetcherStatusEnum.Ready:
                    switch (_fetchingDataStatus)
                    {
                        case FetchingDataStatusEnum.None:
                            DeviceConnection = DeviceConnectionStatusEnum.Ready;
                            break;
                        case FetchingDataStatusEnum.Active:
                        case FetchingDataStatusEnum.Busy:
                            DeviceConnection = DeviceConnectionStatusEnum.Connect;
                            break;
                        case FetchingDataStatusEnum.Passive:
                            DeviceConnection = DeviceConnectionStatusEnum.Ready;
                            break;

                    }
                    break;
                // Enabled and Terminated use the same mapping as Busy and Waiting: a running data
                // fetch gives Connecting, and None or Passive gives NotTesting.
                case FileFetcherStatusEnum.Enabled:
                case FileFetcherStatusEnum.Terminated:
                    switch (_fetchingDataStatus)
                    {
                        case FetchingDataStatusEnum.None:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;
                        case FetchingDataStatusEnum.Active:
                        case FetchingDataStatusEnum.Busy:
                            DeviceConnection = DeviceConnectionStatusEnum.Connecting;
                            break;
                        case FetchingDataStatusEnum.Passive:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;
                    }
                    break;
                case FileFetcherStatusEnum.Waiting:
                    switch (_fetchingDataStatus)
                    {
                        case FetchingDataStatusEnum.None:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;
                        case FetchingDataStatusEnum.Active:
                        case FetchingDataStatusEnum.Busy:
                            DeviceConnection = DeviceConnectionStatusEnum.Connecting;
                            break;
                        case FetchingDataStatusEnum.Passive:
                            DeviceConnection = DeviceConnectionStatusEnum.NotTesting;
                            break;
                    }
                    break;
                // Any other file-fetcher status leaves DeviceConnection untouched.
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates the statuses in the main components if the correspondent configuration has been changed
        /// </summary>
        /// <param name="configAndVal"></param>
        protected override void UpdateConfigurationChangesInSystem(ConfigurationParameterAndValue configAndVal)
        {
            // The as-cast gives null for any parameter that is not a StandardConfiguration, and
            // those parameters go to the custom-configuration branch below.
            StandardConfiguration standardConfiguration = configAndVal.ConfigurationParameter as StandardConfiguration;

            if (standardConfiguration != null)
            {
                StandardConfigurationEnum standardConfigurationEnum = standardConfiguration.ParameterEnum;

                switch (standardConfigurationEnum)
                {
                    case StandardConfigurationEnum.IsDataFetchingEnable:
                        {
                            bool isFileFetch = false;
                            // The lookup's return value is ignored. If no file-fetching value is
                            // stored, isFileFetch stays false, which forces the disabled branch
                            // below.
                            TryGetLastConfiguration<bool>(StandardConfigurationEnum.IsFileFetchingEnable, out isFileFetch);

                            bool isDataFetchEnable = ((FENROBEXValue<bool>)configAndVal.ConfigurationValue).Value;
                            // Both flags must be true before the file fetcher is enabled. For
                            // example, data=true and file=false gives FileFetcherStatus Error with
                            // the data status unchanged. data=false gives Passive data fetching as
                            // well as an Error file fetcher.
                            if (!isDataFetchEnable || !isFileFetch)
                            {
                                //if data fetch state will be disable we set the data fetch state to passive
                                if (!isDataFetchEnable)
                                {
                                    FetchingDataStatus = FetchingDataStatusEnum.Passive;
                                }
                                FileFetcherStatus = FileFetcherStatusEnum.Error;
                            }
                            else
                            {
                                // A Busy data fetch is moved back to Passive before the file
                                // fetcher is set to Enabled. Other data statuses are kept.
                                if (FetchingDataStatus == FetchingDataStatusEnum.Busy)
                                    FetchingDataStatus = FetchingDataStatusEnum.Passive;
                                FileFetcherStatus = FileFetcherStatusEnum.Enabled;
                            }

                            if (DeviceGateway != null)
                            {
                                // The permanent current-data setting is read here so it can go to
                                // the report side together with the changed value. The
                                // IaskPormanctlyCurrentData branch sends the same pair the other
                                // way round.
                                var configuration = GetLastConfiguration(StandardConfigurationEnum.IaskPormanctlyCurrentData);
                                if (DeviceGateway.GetReportStatus() == ReportEnum.ReportEnabled)
                                {
                                    var container = new ConfigurationParameterAndValueContainer();
                                    container.Add(configAndVal);
                                    container.Add(configuration);
                                    DeviceGateway.OperationRequestAsync(OperationType.SetConfigurationAsyncForReport, container);
                                }
                                // The changed value is sent to the gateway for this component
                                // whether or not reporting is enabled.
                                var configContainer = new ConfigurationParameterAndValueContainer();
                                configContainer.Add(configAndVal);
                                DeviceGateway.OperationRequestAsync(OperationType.SetConfigurationAsyncForMe, configContainer);                                

                            }
                        }
                        break;

                    case StandardConfigurationEnum.IsFileFetchingEnable:
                        {
                            bool isDataFetch = false;
                            // Mirrors the data-fetching case. A missing data-fetching value counts
                            // as false and leads to the Error status.
                            TryGetLastConfiguration<bool>(StandardConfigurationEnum.IsDataFetchingEnable, out isDataFetch);

                            bool isFileFetchEnable = ((FENROBEXValue<bool>)configAndVal.ConfigurationValue).Value;
                            if (!isFileFetchEnable || !isDataFetch)
                            {
                                // Unlike the data-fetching case, the data status is not touched
                                // here and nothing is sent to the gateway.
                                FileFetcherStatus = FileFetcherStatusEnum.Error;
                            }
                            else
                            {
                                if (FetchingDataStatus == FetchingDataStatusEnum.Busy)
                                    FetchingDataStatus = FetchingDataStatusEnum.Passive;
                                FileFetcherStatus = FileFetcherStatusEnum.Enabled;
                            }
                        }
                        break;

                    case StandardConfigurationEnum.IsEnableCalculation:
                        // The value is expected to be a FENROBEXValue<bool>. A value of any other
                        // type makes this cast throw InvalidCastException.
                        var value = ((FENROBEXValue<bool>)configAndVal.ConfigurationValue).Value;
                        if (!value)
                        {
                            // Before the calculation state becomes Terminated, every record's
                            // calculation status is set to NeedToCalc through the data layer.
                            _DAL.UpdateAllRecordStatusForCalculation(CalcEnum.NeedToCalc);
                            CalculationState = CalculationStateEnum.Terminated;
                        }
                        else
                        {
                            CalculationState = CalculationStateEnum.Enabled;
                        }
                        break;

                    case StandardConfigurationEnum.CExternalDataFetchingMethod:
                        var value2 = ((FENROBEXValue<string>)configAndVal.ConfigurationValue).Value;
                        // The string value is parsed as XML into groups of parameter selections,
                        // and the data layer stores the fetching method for all parameters from
                        // that list.
                        var listOfParametersFetchingSelection = ParametersSelectionUtils.ReadGroupsFromXML(value2);
                        _DAL.UpdateDataFetchMethodAllParametersList(listOfParametersFetchingSelection);
                        break;

                    case StandardConfigurationEnum.NCalibration:
                        // Resets the cached calibration result and its last request time to their
                        // empty values.
                        _lastCalibrationResult = null;
                        _lastCaloibrationInfoRequest = DateTime.MinValue;
                        //we need to refrash by force the data fetcher in order to configure the compliances files
                        if (DeviceGateway != null)
                        {
                            // The reset applies only while file fetching is not in Error. Enabled
                            // with None maps to NotTesting in UpdateDeviceConnection until the
                            // fetchers report again.
                            if (FileFetcherStatus != FileFetcherStatusEnum.Error)
                            {
                                FileFetcherStatus = FileFetcherStatusEnum.Enabled;
                                FetchingDataStatus = FetchingDataStatusEnum.None;
                            }
                        }
                        // Dependent items are removed even when no device gateway exists.
                        RemoveItemsAfterConfigurationsChanges();
                        break;
                    // Same fetcher reset and item removal as for calibration, but the calibration
                    // cache is left as it is.
                    case StandardConfigurationEnum.IsRegisteredTimeEnable:
                    case StandardConfigurationEnum.IsApplierTransformerEnable:
                        if (DeviceGateway != null)
                        {
                            if (FileFetcherStatus != FileFetcherStatusEnum.Error)
                            {
                                FileFetcherStatus = FileFetcherStatusEnum.Enabled;
                                FetchingDataStatus = FetchingDataStatusEnum.None;
                            }
                        }
                        RemoveItemsAfterConfigurationsChanges();
                        break;

                    case StandardConfigurationEnum.StandartSource:
                        if (DeviceGateway != null)
                        {
                            // The unit type is compared as a string with the names of the UnitType
                            // and Source enum members. Other unit types skip the fetcher reset but
                            // still have their items removed.
                            if (UnitType == ComponentUnitTypeEnum.UnitType.ToString() || UnitType == ComponentUnitTypeEnum.Source.ToString())
                            {
                                if (FileFetcherStatus != FileFetcherStatusEnum.Error)
                                {
                                    FileFetcherStatus = FileFetcherStatusEnum.Enabled;
                                    FetchingDataStatus = FetchingDataStatusEnum.None;
                                }
                            }
                        }
                        RemoveItemsAfterConfigurationsChanges();
                        break;

                    case StandardConfigurationEnum.IaskPormanctlyCurrentData:
                        if (DeviceGateway != null)
                        {
                            // Turning the setting off sets data fetching to Passive. The file
                            // fetcher moves to Error only if it is Waiting or Enabled, and other
                            // statuses are kept. Turning it on changes statuses only if data
                            // fetching is also enabled.
                            var enableValue = ((FENROBEXValue<bool>)configAndVal.ConfigurationValue).Value;
                            var isDataFetchEnable = false;
                            TryGetLastConfiguration<bool>(StandardConfigurationEnum.IsDataFetchingEnable, out isDataFetchEnable);
                            if (!enableValue)
                            {
                                FetchingDataStatus = FetchingDataStatusEnum.Passive;
                                if (FileFetcherStatus == FileFetcherStatusEnum.Waiting || FileFetcherStatus == FileFetcherStatusEnum.Enabled)
                                    FileFetcherStatus = FileFetcherStatusEnum.Error;
                            }
                            else if (isDataFetchEnable)
                            {
                                if (FetchingDataStatus == FetchingDataStatusEnum.Busy)
                                    FetchingDataStatus = FetchingDataStatusEnum.Passive;
                                // An Error file fetcher is re-enabled. Any other status is left
                                // unchanged.
                                if (FileFetcherStatus == FileFetcherStatusEnum.Error)
                                    FileFetcherStatus = FileFetcherStatusEnum.Enabled;
                            }

                            // With reporting on, the report side receives this value together with
                            // the current IsDataFetchingEnable value.
                            if (DeviceGateway.GetReportStatus() == ReportEnum.ReportEnabled)
                            {
                                var configuration = GetLastConfiguration(StandardConfigurationEnum.IsDataFetchingEnable);
                                var container = new ConfigurationParameterAndValueContainer();
                                container.Add(configAndVal);
                                container.Add(configuration);
                                DeviceGateway.OperationRequestAsync(OperationType.SetConfigurationAsyncForReport, container);
                            }
                        }
                        break;
                    case StandardConfigurationEnum.IaskCurrentInstantData:
                        if (DeviceGateway != null)
                        {
                            var configcontainer = new ConfigurationParameterAndValueContainer();
                            configcontainer.Add(configAndVal);
                            // When instant data is fetched through the sync utility, the data
                            // fetcher manager is told about this component and the current UTC
                            // time before the request goes to the device.
                            if (IsFetchingInstantDataUsingSyncUtil)
                            {
                                var pqzCurrentTime = PQZDateTime.UtcNowTelroLor;
                                FENROBEXDataFetcherManager.Instance.UpdateParametersAndCollectionsOfInstantDataFetch(this, pqzCurrentTime);
                            }
                            try
                            {
                               DeviceGateway.OperationRequestAsync(OperationType.SetConfigurationsAsyncForMeInstantFetch, configcontainer);
                            }
                            catch (Exception ex)
                            {
                                // If this version of device does not support instant fetching do nothing
                            }
                          }
                        break;
                    // Changing the protocol display name or the unit type only removes the items
                    // that depend on the configuration.
                    case StandardConfigurationEnum.ICProtoclDisplayName:
                    case StandardConfigurationEnum.IUnitType:
                        RemoveItemsAfterConfigurationsChanges();
                        break;
                    // Only forwarded to the gateway. No status changes follow.
                    case StandardConfigurationEnum.IsLastCalibrationEnable:
                        if (DeviceGateway != null)
                        {
                            var configcontainer = new ConfigurationParameterAndValueContainer();
                            configcontainer.Add(configAndVal);
                            DeviceGateway.OperationRequestAsync(OperationType.SetConfigurationAsyncForMe, configcontainer);

                        }
                        break;
                }
            }
            else
            {
                // Custom configurations: the protocol type sets the converter flags, and a change
                // of gateway name replaces the matching gateway.
                var customConfiguration = configAndVal.ConfigurationParameter as CustomConfiguration;
                if (customConfiguration != null)
                {
                    // The parameter is matched by comparing its string form with the ProtocolType
                    // enum name.
                    if (customConfiguration.ToString().Equals(CustomConfigurationEnum.ProtocolType.ToString()))
                    {
                        // The two Contains checks are independent, so a value that contains both
                        // converter names sets both flags to true.
                        if (configAndVal.ConfigurationValue.ToString().Contains(COMTRADE_CONVERTER_NAME))
                        {
                            IsComtradeComponent = true;
                        }
                        else
                        {
                            IsComtradeComponent = false;
                        }
                        if (configAndVal.ConfigurationValue.ToString().Contains(NOT_SPECIFY_CONVERTER_NAME))
                        {
                            IsNotSpecifyConverterComponent = true;
                        }
                        else
                        {
                            IsNotSpecifyConverterComponent = false;
                        }
                    }
                    else if (customConfiguration.Equals(new CustomConfiguration(CustomConfigurationEnum.CGatewayDataFetch, FENROBEXType.STRING)))
                    {
                        // StopRealTimeParameters runs before the connection is closed. If
                        // DeviceGateway is already null, the close call throws
                        // NullReferenceException, which the empty catch absorbs, and the steps
                        // below still run.
                        try
                        {
                            StopRealTimeParameters();
                            DeviceGateway.CloseConnection();
                        }
                        catch { }
                        // After the reference is cleared, a file scan is forced and this
                        // component's real-time requests are activated again.
                        DeviceGateway = null;
                        FENROBEXFileFetcherManager.Instance.TryToForceScan(this);
                        FENROBEXRealTimeDataManager.Instance.ActiveAgainTheRequests(this);
                    }
                    else if (customConfiguration.Equals(new CustomConfiguration(CustomConfigurationEnum.CGatewayFileFetch, FENROBEXType.STRING)))
                    {
                        try
                        {
                            // Same handling for the file-fetch gateway, except that real-time
                            // requests are not reactivated.
                            FileFetchGateway.CloseConnection();
                        }
                        catch { }
                        FileFetchGateway = null;
                        FENROBEXFileFetcherManager.Instance.TryToForceScan(this);
                    }

                }
            }
        }

        /// <summary>
        /// Gets the configurations of the framework's gateway for data fetch from the db.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ConfigurationParameterBase> GetGatewayConfigurations()
        {
            // Returns an empty list when no data-fetch gateway name is stored. Otherwise it
            // returns every configuration parameter in the add-on manager's container for that
            // gateway name.
            string gatewayName = String.Empty;
            if (TryGetLastConfiguration<string>(new CustomConfiguration(CustomConfigurationEnum.CGatewayDataFetch, FENROBEXType.STRING), out gatewayName))
            {
                return FENROBEXAddOnManager.Instance.GetGatewayParametersContainer(gatewayName).GetAllConfigurationsParameter();
            }
            return new List<ConfigurationParameterBase>();
        }

        /// <summary>
        /// Same lookup as GetGatewayConfigurations, but the caller chooses the gateway type (data
        /// or file fetch), and the add-on manager's reset-connection container is used.
        /// </summary>
        private List<ConfigurationParameterBase> GetGatewayConfigurationsForResetConnection(CustomConfigurationEnum gatewayTypeEnum)
        {
            string gatewayName = String.Empty;
            if (TryGetLastConfiguration<string>(new CustomConfiguration(gatewayTypeEnum, FENROBEXType.STRING), out gatewayName))
            {
                return FENROBEXAddOnManager.Instance.GetGatewayParametersForResetConnectionContainer(gatewayName).GetAllConfigurationsParameter();
            }
            return new List<ConfigurationParameterBase>();
        }

        /// <summary>
        /// Built the complicances of the device old data, for device which can't fetch complicance by them self.
        /// </summary>
        private void BuildComplianceForExternalDeviceOldData()
        {
            // Reads the stored list of compliance method names. The method returns early if the
            // value is not a list of strings, or if the list is null or empty.
            var complianceMethodsWithLoadData = new StandardConfiguration(StandardConfigurationEnum.NExternalDataComplianceMethods, FENROBEXType.VSTRING);
            var loadCompliacneTimestamp = 0l;
            var complianceMethodsParameterValue = GetLastConfiguration(complianceMethodsWithLoadData, out loadCompliacneTimestamp);
            var compMethodsValues = complianceMethodsParameterValue.ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;
            if (compMethodsValues == null)
                return;
            var compMethods = compMethodsValues.Value;
            if (compMethods == null || compMethods.Count == 0)
                return;

            // The NCalcDataTimeout value is read from the device gateway, not from local storage,
            // so DeviceGateway must be non-null at this point.
            var complianceConfTimeout = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NCalcDataTimeout);

            List<long> startTimesToCalcCompliance;
            List<long> endTimesToCalcCompliance;
            var loadCompliacneConfTimeoutParameterValue = DeviceGateway.GetLastConfiguration(complianceConfTimeout);
            // The value must be a FENROBEXValue<string>. Parsing fills two parallel lists in which
            // start and end times are paired by index.
            TimeRangeGroupsUtility.ParseTimeRangeGroupString(((FENROBEXValue<string>)loadCompliacneConfTimeoutParameterValue.ConfigurationValue).Value, out startTimesToCalcCompliance, out endTimesToCalcCompliance);
            // Compliance is computed once for each method and range. For example, 2 methods and 3
            // time ranges make 6 calls to the compliance manager.
            foreach (string compMethod in compMethods)
            {
                for (int i = 0; i < startTimesToCalcCompliance.Count; i++)
                {
                    FENROBEXComplianceManager.Instance.CalculateAndStoreCompliancesInTimeRange(this, false, compMethod, startTimesToCalcCompliance[i], endTimesToCalcCompliance[i], 1, 1, 1);
                }
            }

        }

        /// <summary>
        /// The outputs are set to zero and None before the null check, so a false result always
        /// comes with these defaults.
        /// </summary>
        private bool IsNeedToChangeParameterToNetworkFeeder(ChannelMeasurementParameter param, out uint source, out uint network, out uint feeder, out PhaseMeasurementEnum phase)
        {
            source = 0;
            network = 0;
            feeder = 0;
            phase = PhaseMeasurementEnum.None;

            if (param == null)
                return false;


            // The data layer takes its outputs in the order network, feeder, source, which differs
            // from this method's order of source, network, feeder. Its boolean result is returned
            // unchanged.
            return _DAL.GetMostUpdateFeederNetworkPhaseAccordingToChannelConfigurationIfExists((uint)param.ChannelNumber, out network, out feeder, out source, out phase);
        }

        private bool IsNeedToChangeParameterToChannelParam(NetworkFeederMeasurementParameter param, out uint channelNumber)
        {
            channelNumber = 0;

            if (param == null)
                return false;

            // Parameter groups that cannot be addressed by channel return false without a database
            // lookup.
            if (!MeasurementParameterFactory.IsGroupSupportByChannel(param.Group))
                return false;

            // The phase is turned into a tag before the channel is looked up by network number,
            // feeder number and tag.
            var tagConfig = TagPhaseUtils.ConvertPhaseToTag(param.Phase);

            return _DAL.GetMostUpdateChannelAccordingToElectricalConfigurationIfExists((uint)param.NetworkNumber, (uint)param.FeederNumber, tagConfig, out channelNumber);
        }

        /// <summary>
        /// For each requested key, a channel configuration is built for KfactorsEachHarmonicOrder
        /// (VINT4) or ICableLoss (REAL8). Its value is resolved from the device if the device holds
        /// that configuration, and from the database otherwise. Through ref, the caller's
        /// dictionary is replaced with a new one that holds the resolved values under the same
        /// keys.
        /// </summary>
        private void GetConfsFromExternalDB(long startTimeTicks, long endTimeTicks, List<uint> chList, ref Dictionary<StandardConfigurationEnum, ConfigurationParameterAndValue> confTypeToValMap)
        {
            var updatedConf = new Dictionary<StandardConfigurationEnum, ConfigurationParameterAndValue>();

            for (uint chIndex = 0; chIndex < chList.Count; chIndex++)
            {
                foreach (var item in confTypeToValMap)
                {
                    ConfigurationParameterBase configParam = null;

                    if ((int)item.Key == (int)StandardConfigurationEnum.KfactorsEachHarmonicOrder)
                    {
                        configParam = new ChannelConfiguration(StandardConfigurationEnum.KfactorsEachHarmonicOrder, FENROBEXType.VINT4, chList[(int)chIndex]);
                    }
                    else if ((int)item.Key == (int)StandardConfigurationEnum.ICableLoss)
                    {
                        configParam = new ChannelConfiguration(StandardConfigurationEnum.ICableLoss, FENROBEXType.REAL8, chList[(int)chIndex]);
                    }

                    // Configurations held by the device are read from the gateway over the time
                    // range. An exception is thrown when no device gateway exists.
                    if (FENROBEXConfigurationManager.Instance.IsConfigurationDevice(configParam, this.UnitType))
                    {
                        if (DeviceGateway == null)
                            throw new Exception("Device gateway not exists!");

                        var time2ConfContainer = DeviceGateway.GetConfigurationsInTimeRange(new PQZDateTime(startTimeTicks), new PQZDateTime(endTimeTicks), new List<ConfigurationParameterBase> { configParam });
                        var closestTime = PQZDateTime.MinValue;
                        var closestContainer = (ConfigurationParameterAndValueContainer)null;
                        // Keeps the container with the latest timestamp. For example, entries at
                        // t1<t2 keep the t2 container. If the range returns nothing, conf stays
                        // null and null is stored for that key.
                        foreach (var pair in time2ConfContainer)
                        {
                            if (closestTime < pair.Key)
                            {
                                closestTime = pair.Key;
                                closestContainer = pair.Value;
                            }
                        }
                        ConfigurationParameterAndValue conf = null;
                        if (closestContainer != null)
                            closestContainer.TryGetValue(configParam, out conf);
                        updatedConf[item.Key] = conf;
                    }
                    else
                    {
                        // Otherwise the database values in the range are read and the last one is
                        // taken. Last() throws InvalidOperationException if the range holds no
                        // values.
                        var val = _DAL.GetConfigurationByTime(configParam, startTimeTicks, endTimeTicks).Last();
                        var confValue = new ConfigurationParameterAndValue(item.Key, val.Value, null);
                        updatedConf[item.Key] = confValue;
                    }
                }
                if (confTypeToValMap.Count > 0)
                    break;
            }
            confTypeToValMap = updatedConf;
        }


        /// <summary>
        /// The value is rendered as one word. For the listed passwords, host ports and the
        /// data-fetch gateway name, a fixed string of asterisks is returned instead. Parameters
        /// that are not standard configurations are never masked.
        /// </summary>
        private string GetConfigurationValueAsString(ConfigurationParameterAndValue configAndVal)
        {
            string res = configAndVal.ConfigurationValue.ToStringOneWord();

            StandardConfiguration paramConfig = configAndVal.ConfigurationParameter as StandardConfiguration;
            if (paramConfig != null)
            {
                if (paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CPasswordAccessToSetting ||
                     paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CPasswordAccessRemote ||
                     paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CDataUploadPassWord ||
                     paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CHostPort ||
                     paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CPasswordServicePQBox ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.ProxyPassword ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.PasswordPQBoxTransferFileToUpdateMBOX ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CPasswordServicePQView ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.SCommandGetSettingsHostPort ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.SenderPassword ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CTransferFilesProxyPassword ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CSftpPQWebBoxProxyPassword ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.CGatewayDataFetch ||
                    paramConfig.ParameterEnum ==
                    StandardConfigurationEnum.MQTTPassword)
                {
                    res = "**************";
                }
            }

            return res;
        }


        /// <summary>
        /// Request operation from the gateway and return the resilt as a record
        /// </summary>
        /// <param name="fenroBexRecordBase">The operation request record.</param>
        /// <returns>FENROBEXRecordBase.</returns>
        internal override FENROBEXRecordBase RequestXML(FENROBEXRecordBase fenroBexRecordBase)
        {
            // Only an OperationRequestRecord of type GetXmlFromDevice is handled. Every other
            // record, a missing gateway, an empty response or an exception all give the same
            // No_Retrieved_Used error record.
            if (fenroBexRecordBase is OperationRequestRecord)
            {
                try
                {
                    if ((fenroBexRecordBase as OperationRequestRecord).OperationType == OperationType.GetXmlFromDevice)
                    {
                        if (DeviceGateway == null)
                            return new ErrorRecord(fenroBexRecordBase.ObjectID, PQZStatus.No_Retrieved_Used);

                        //create the configuration to request the xml settings in base64
                        var container = new ConfigurationParameterAndValueContainer();
                        string valHost;
                        // The component's stored host address and port are copied into the command
                        // settings, and BGetSettingSelfData is set to false.
                        TryGetLastConfiguration(StandardConfigurationEnum.CHostAddress, out valHost);

                        string valPort;
                        TryGetLastConfiguration(StandardConfigurationEnum.CHostPort, out valPort);

                        container.AddParamWithValue(StandardConfigurationEnum.BGetSettingSelfData, false);
                        container.AddParamWithValue(StandardConfigurationEnum.SCommandGetSettingsHostAddress, valHost);
                        container.AddParamWithValue(StandardConfigurationEnum.SCommandGetSettingsHostPort, valPort);

                        //send to the gateway the new configuration so he will get the request
                        var opretionRequestRecord = new OperationRequestRecord(fenroBexRecordBase.ObjectID, OperationType.GetCurrentSettingFromDeviceAsXML, container);
                        var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                        fenrobexRequest.AddRecord(opretionRequestRecord);

                        // The request goes directly to the gateway over a temporary connection,
                        // and the call waits for the reply. Only the first record of the response
                        // is returned.
                        var response = DeviceGateway.RequestDevice(fenrobexRequest, gatewayConnectionType: GatewayConnectionTypeEnum.TempConnection, requestApproach: DeviceGatewayRequestAproach.RequestGatewayDirectly);

                        if (response != null && response.RecordsCount > 0)
                        {
                            return response.GetRecord(0);
                        }
                        return new ErrorRecord(fenroBexRecordBase.ObjectID, PQZStatus.No_Retrieved_Used);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from building or sending the request becomes the same error
                    // record.
                    return new ErrorRecord(fenroBexRecordBase.ObjectID, PQZStatus.No_Retrieved_Used);
                }
            }

            return new ErrorRecord(fenroBexRecordBase.ObjectID, PQZStatus.No_Retrieved_Used);
        }

        private void SetFENROBEXRemoteComponent()
        {
            string configValue;
            // Nothing changes when no value is stored or the value cannot be parsed. On success,
            // both remote ids are set together.
            if (!TryGetLastConfiguration(StandardConfigurationEnum.CRemoteComponentIdAndServerID, out configValue))
                return;
            Guid serverId = Guid.Empty, compID = Guid.Empty;
            if (Utils.ParseTransferToData(configValue, out serverId, out compID))
            {
                _remoteComponentId = compID;
                _remoteServerId = serverId;
            }
        }
        private IOperationStatus TryOpenDeviceConnection()
        {
            // Requires a non-null DeviceGateway and returns the gateway's own status.
            return DeviceGateway.TryOpenConnection();
        }
        private IOperationStatus TryOpenFileFetchConnection()
        {
            // Returns null when no file-fetch gateway exists, so callers must handle a null
            // status.
            return FileFetchGateway?.TryOpenConnection(); // if not exists we acually can check the file fetching as already open               
        }
    }

}
