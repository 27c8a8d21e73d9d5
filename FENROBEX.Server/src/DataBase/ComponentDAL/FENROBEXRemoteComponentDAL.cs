using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.Server.Components;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// The data access of a component that belongs to another FENROBEX server: every read and write
    /// is a request record sent through that server's connection (FENROBEXRemoteServer.Request) and
    /// answered by its request manager, which serves the component from its own database.
    /// The last configuration values are kept here: the remote server's refresh
    /// (RefreshRemoteComponentsConfiguration) pushes the recently requested ones in through
    /// UpdateConfigurations, and a value not held yet is asked for directly.
    /// </summary>
    public class FENROBEXRemoteComponentDAL
    {
        internal readonly FENROBEXRemoteServer _remoteServer;
        private readonly Guid _compGuid;

        private readonly Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue> _configurations = new Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue>();
        private readonly object _configurationsLock = new object();

        public FENROBEXRemoteComponentDAL(FENROBEXRemoteServer remoteServer, Guid compGuid)
        {
            _remoteServer = remoteServer;
            _compGuid = compGuid;
        }

        #region Configuration(s):

        public ConfigurationParameterAndValue SetInstanceConfiguration(ConfigurationParameterAndValue paramAndValue, string generatedBy)
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            container.Add(paramAndValue);

            ConfigurationParameterAndValueContainer result = SetInstanceConfiguration(container, generatedBy);

            ConfigurationParameterAndValue resultParamAndValue;
            if (result.TryGetValue(paramAndValue.ConfigurationParameter, out resultParamAndValue))
            {
                return resultParamAndValue;
            }

            return new ConfigurationParameterAndValue(paramAndValue.ConfigurationParameter, paramAndValue.ConfigurationValue, PQZStatus.GenericError);
        }

        /// <summary>
        /// The remote server answers with every value and its own status; the ones it accepted
        /// replace the values held here.
        /// </summary>
        public ConfigurationParameterAndValueContainer SetInstanceConfiguration(ConfigurationParameterAndValueContainer confParameters, string generatedBy = "")
        {
            SetInstantConfigurationRecord setRecord = new SetInstantConfigurationRecord(_compGuid, confParameters);
            setRecord.UserName = generatedBy;

            InstantConfigurationRecord response = RequestRecord<InstantConfigurationRecord>(setRecord);

            UpdateConfigurations(response.Configuration);

            return response.Configuration;
        }

        public ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter)
        {
            ConfigurationParameterAndValueContainer result = GetLastConfiguration(new HashSet<ConfigurationParameterBase> { confParameter });

            ConfigurationParameterAndValue paramAndValue;
            result.TryGetValue(confParameter, out paramAndValue);

            return paramAndValue;
        }

        public ConfigurationParameterAndValue GetLastConfiguration(StandardConfigurationEnum confParameter)
        {
            return GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(confParameter));
        }

        /// <summary>
        /// Values held here are answered at once; the rest are asked for in one request and kept.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetLastConfiguration(HashSet<ConfigurationParameterBase> configurations)
        {
            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();
            HashSet<ConfigurationParameterBase> missing = new HashSet<ConfigurationParameterBase>();

            lock (_configurationsLock)
            {
                foreach (ConfigurationParameterBase confParameter in configurations)
                {
                    ConfigurationParameterAndValue paramAndValue;
                    if (_configurations.TryGetValue(confParameter, out paramAndValue))
                    {
                        result.Add(paramAndValue);
                    }
                    else
                    {
                        missing.Add(confParameter);
                    }
                }
            }

            if (missing.Count > 0)
            {
                InstantConfigurationRecord response = RequestRecord<InstantConfigurationRecord>(new GetInstantConfigurationRecord(_compGuid, missing));

                UpdateConfigurations(response.Configuration);
                result.AddRange(response.Configuration);
            }

            return result;
        }

        public T GetLastConfiguration<T>(StandardConfigurationEnum confParameter)
        {
            return GetLastConfiguration<T>(StandardConfigurationMapping.Instance.GetParameterBase(confParameter));
        }

        /// <summary>
        /// Throws when the remote server has no value for the parameter (as the local DAL does).
        /// </summary>
        public T GetLastConfiguration<T>(ConfigurationParameterBase confParameter)
        {
            ConfigurationParameterAndValue paramAndValue = GetLastConfiguration(confParameter);

            if (paramAndValue == null || paramAndValue.ConfigurationValue == null)
            {
                throw new ErrorException(PQZStatus.EntityNotFound, "Remote component " + _compGuid + " has no value for " + confParameter);
            }

            return ((FENROBEXValue<T>)paramAndValue.ConfigurationValue).Value;
        }

        /// <summary>
        /// The time stamp is the one the remote server sent with the value (0 when it sent none).
        /// </summary>
        public ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter, out long timeStamp)
        {
            ConfigurationParameterAndValue paramAndValue = GetLastConfiguration(confParameter);

            timeStamp = (paramAndValue != null && paramAndValue.Timestamp.HasValue) ? paramAndValue.Timestamp.Value : 0;

            return paramAndValue;
        }

        public ConfigurationParameterAndValueContainer GetAllConfiguration()
        {
            InstantConfigurationRecord response = RequestRecord<InstantConfigurationRecord>(new GetInstantConfigurationRecord(_compGuid));

            UpdateConfigurations(response.Configuration);

            return response.Configuration;
        }

        /// <summary>
        /// Called with the values the remote server's refresh brought; only accepted values are kept.
        /// </summary>
        public void UpdateConfigurations(ConfigurationParameterAndValueContainer configurations)
        {
            if (configurations == null)
            {
                return;
            }

            lock (_configurationsLock)
            {
                foreach (ConfigurationParameterAndValue paramAndValue in configurations)
                {
                    if (paramAndValue.Status == PQZStatus.OK && paramAndValue.ConfigurationValue != null)
                    {
                        _configurations[paramAndValue.ConfigurationParameter] = paramAndValue;
                    }
                }
            }
        }

        /// <summary>
        /// The configurations themselves stay in the remote server's database; these drop the copies
        /// held here, so the next read asks the remote server again.
        /// </summary>
        public void RemoveConfiguration(ConfigurationParameterBase confName)
        {
            lock (_configurationsLock)
            {
                _configurations.Remove(confName);
            }
        }

        public void RemoveAllNotValidConfigurations()
        {
            lock (_configurationsLock)
            {
                foreach (ConfigurationParameterBase confName in _configurations.Where(c => c.Value.Status != PQZStatus.OK || c.Value.ConfigurationValue == null).Select(c => c.Key).ToList())
                {
                    _configurations.Remove(confName);
                }
            }
        }

        public void RemoveAllConfigurations()
        {
            lock (_configurationsLock)
            {
                _configurations.Clear();
            }
        }

        public List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(long startTime, long endTime, StandardConfigurationEnum confParameter)
        {
            return GetConfigurationByTime(startTime, endTime, StandardConfigurationMapping.Instance.GetParameterBase(confParameter));
        }

        /// <summary>
        /// Each value is valid from its time until the next value's time; the last one stays open.
        /// </summary>
        public List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(long startTime, long endTime, ConfigurationParameterBase confParameter)
        {
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> byParameter = GetConfigurationsByTime(startTime, endTime, new List<ConfigurationParameterBase> { confParameter }, false);

            List<ConfigurationValueAndTimes<BaseValue>> result;
            if (!byParameter.TryGetValue(confParameter, out result))
            {
                result = new List<ConfigurationValueAndTimes<BaseValue>>();
            }

            return result;
        }

        /// <summary>
        /// The enable configurations (names with "ENABLED", as the local DAL selects them) that
        /// changed in the time range.
        /// </summary>
        public Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetEnableConfigurationTypeByTime(long start, long end)
        {
            if (start > end)
            {
                throw new Exception("End time must be bigger than start time");
            }

            return GetConfigurationsByTime(start, end, new List<ConfigurationParameterBase>(), true)
                .Where(c => c.Key.ToString().Contains("ENABLED"))
                .ToDictionary(c => c.Key, c => c.Value);
        }

        private Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetConfigurationsByTime(long startTime, long endTime, List<ConfigurationParameterBase> parameters, bool isAllConfigurationsNeeded)
        {
            GetBaseConfigurationRecord getRecord = new GetBaseConfigurationRecord(_compGuid, new PQZDateTime(startTime), new PQZDateTime(endTime), parameters, isAllConfigurationsNeeded, false);
            BaseConfigurationRecord response = RequestRecord<BaseConfigurationRecord>(getRecord);

            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> result = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();

            foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> timeAndValues in response.GetValuesSortedByTime())
            {
                foreach (ConfigurationParameterAndValue paramAndValue in timeAndValues.Value)
                {
                    List<ConfigurationValueAndTimes<BaseValue>> values;
                    if (!result.TryGetValue(paramAndValue.ConfigurationParameter, out values))
                    {
                        values = new List<ConfigurationValueAndTimes<BaseValue>>();
                        result.Add(paramAndValue.ConfigurationParameter, values);
                    }

                    if (values.Count > 0)
                    {
                        values[values.Count - 1].EndTime = timeAndValues.Key.TicksTelroLor;
                    }

                    values.Add(new ConfigurationValueAndTimes<BaseValue>(paramAndValue.ConfigurationValue, timeAndValues.Key.TicksTelroLor));
                }
            }

            return result;
        }

        #endregion Configuration(s)

        #region Electrical mapping:

        /// <summary>
        /// A feeder's network is the network of its channels: the channels' SetFeederIdChannel and
        /// SetNetworkIdChannel configurations (the ones the local configuration cache builds its
        /// feeder collection from), read from the remote server for the time range.
        /// </summary>
        public bool GetNetworkIDOfFeeder(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> networksAndTimes)
        {
            networksAndTimes = new List<IDAndStartEndTimes>();

            foreach (Tuple<uint, uint, long, long> feederNetworkAndTimes in GetFeederNetworkPeriods(startTime, endTime).Where(p => p.Item1 == feederID))
            {
                IDAndStartEndTimes last = networksAndTimes.LastOrDefault();
                if (last != null && last.ID == feederNetworkAndTimes.Item2 && last.EndTime >= feederNetworkAndTimes.Item3)
                {
                    // The same network through another channel: one period.
                    networksAndTimes[networksAndTimes.Count - 1] = new IDAndStartEndTimes(last.ID, last.StartTime, Math.Max(last.EndTime, feederNetworkAndTimes.Item4));
                    continue;
                }

                networksAndTimes.Add(new IDAndStartEndTimes(feederNetworkAndTimes.Item2, feederNetworkAndTimes.Item3, feederNetworkAndTimes.Item4));
            }

            return networksAndTimes.Count > 0;
        }

        public bool GetNetworkIDOfFeeder(uint feederID, long startTime, long endTime, out uint networkID)
        {
            List<IDAndStartEndTimes> networksAndTimes;
            networkID = 0;

            if (!GetNetworkIDOfFeeder(feederID, startTime, endTime, out networksAndTimes))
            {
                return false;
            }

            networkID = networksAndTimes.Last().ID;
            return true;
        }

        /// <summary>
        /// The feeder's network now.
        /// </summary>
        public bool GetNetworkIDOfFeeder(uint feederID, out uint networkID)
        {
            return GetNetworkIDOfFeeder(feederID, 0, PQZDateTime.UtcNowTelroLor.TicksTelroLor, out networkID);
        }

        public void GetElectricalMappingFeederToNetwork(long startTime, long endTime, out Dictionary<uint, uint> feederToNetwork)
        {
            feederToNetwork = new Dictionary<uint, uint>();

            // Ordered by time, so the latest network of each feeder in the range wins.
            foreach (Tuple<uint, uint, long, long> feederNetworkAndTimes in GetFeederNetworkPeriods(startTime, endTime).OrderBy(p => p.Item3))
            {
                feederToNetwork[feederNetworkAndTimes.Item1] = feederNetworkAndTimes.Item2;
            }
        }

        /// <summary>
        /// (feeder, network, start, end) for every period in which a channel had both a feeder and a
        /// network, ordered by feeder and start time.
        /// </summary>
        private List<Tuple<uint, uint, long, long>> GetFeederNetworkPeriods(long startTime, long endTime)
        {
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> configurations = GetConfigurationsByTime(startTime, endTime, new List<ConfigurationParameterBase>(), true);

            Dictionary<uint, List<ConfigurationValueAndTimes<BaseValue>>> feedersOfChannels = new Dictionary<uint, List<ConfigurationValueAndTimes<BaseValue>>>();
            Dictionary<uint, List<ConfigurationValueAndTimes<BaseValue>>> networksOfChannels = new Dictionary<uint, List<ConfigurationValueAndTimes<BaseValue>>>();

            foreach (KeyValuePair<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> configuration in configurations)
            {
                ChannelConfiguration channelConfiguration = configuration.Key as ChannelConfiguration;
                if (channelConfiguration == null)
                {
                    continue;
                }

                if (channelConfiguration.ParameterEnum == StandardConfigurationEnum.SetFeederIdChannel)
                {
                    feedersOfChannels[channelConfiguration.Channel] = configuration.Value;
                }
                else if (channelConfiguration.ParameterEnum == StandardConfigurationEnum.SetNetworkIdChannel)
                {
                    networksOfChannels[channelConfiguration.Channel] = configuration.Value;
                }
            }

            List<Tuple<uint, uint, long, long>> result = new List<Tuple<uint, uint, long, long>>();

            foreach (KeyValuePair<uint, List<ConfigurationValueAndTimes<BaseValue>>> feedersOfChannel in feedersOfChannels)
            {
                List<ConfigurationValueAndTimes<BaseValue>> networksOfChannel;
                if (!networksOfChannels.TryGetValue(feedersOfChannel.Key, out networksOfChannel))
                {
                    continue;
                }

                foreach (ConfigurationValueAndTimes<BaseValue> feeder in feedersOfChannel.Value)
                {
                    foreach (ConfigurationValueAndTimes<BaseValue> network in networksOfChannel)
                    {
                        long periodStart = Math.Max(feeder.StartTime, network.StartTime);
                        long periodEnd = Math.Min(feeder.EndTime, network.EndTime);
                        double feederID = feeder.Value.GetValueDouble();
                        double networkID = network.Value.GetValueDouble();

                        // Feeder and network 0 mean "not assigned".
                        if (periodEnd > periodStart && feederID > 0 && networkID > 0)
                        {
                            result.Add(Tuple.Create((uint)feederID, (uint)networkID, periodStart, periodEnd));
                        }
                    }
                }
            }

            return result.OrderBy(p => p.Item1).ThenBy(p => p.Item3).ToList();
        }

        #endregion Electrical mapping

        #region InstantData(s):

        /// <summary>
        /// Real time parameters belong to the unit's own server: it opens them, maps phasor and
        /// converted parameters and stops them itself when it serves instant data
        /// (GetInstantDataRecord below), and its request protocol has no request to start or stop
        /// them from here. So nothing is sent and no mapping is added on this side.
        /// </summary>
        public void UpdateRealTimeDataParameters(List<MeasurementParameterBase> parameters,
                                        ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping,
                                        ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> convertedParamsToOriginals, bool isEnableOpenConnectionPQZ)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
        }

        /// <summary>
        /// See UpdateRealTimeDataParameters: the unit's own server stops them.
        /// </summary>
        public void StopRealTimeParameters()
        {
        }

        public MeasurementParameterAndValue GetInstanceData(MeasurementParameterBase parameter)
        {
            MeasurementParameterAndValueContainer container = GetInstanceData(new List<MeasurementParameterBase> { parameter });

            return container.GetMeasurementValue(parameter);
        }

        public MeasurementParameterAndValueContainer GetInstanceData(List<MeasurementParameterBase> parameters)
        {
            InstantDataRecord response = RequestRecord<InstantDataRecord>(new GetInstantDataRecord(_compGuid, parameters));

            return response.MeasurementContainer;
        }

        public bool CheckIfFrequencyExists(long startTime, long endTime)
        {
            ConfigurationParameterAndValueContainer operationConfiguration = new ConfigurationParameterAndValueContainer();
            operationConfiguration.AddParamWithValue(StandardConfigurationEnum.START_TIME, new PQZDateTime(startTime));
            operationConfiguration.AddParamWithValue(StandardConfigurationEnum.END_TIME, new PQZDateTime(endTime));

            OperationResponseRecord response = RequestOperation(OperationType.IsFrequencyExists, operationConfiguration);

            return response.OperationConfigurationResult.GetConfigurationValue<bool>(StandardConfigurationEnum.FREQUENCY_EXISTS);
        }

        #endregion InstantData(s)

        #region Events:

        /// <summary>
        /// Sent as an event record to the component; the remote server stores it under its own
        /// index, which it does not send back, so no index is returned (long.MinValue, as the
        /// local DAL returns when it gets none).
        /// </summary>
        public long InsertEvent(EventBase eventBase, bool insertAdditionalData)
        {
            EventsContainer events = new EventsContainer();
            events.AddEvent(eventBase);

            InsertEventContainer(ref events);

            return long.MinValue;
        }

        public void InsertEventContainer(ref EventsContainer eventsContainer)
        {
            EventsRecord eventsRecord = new EventsRecord(_compGuid, PQZStatus.OK, 0, long.MaxValue, EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE, (uint)eventsContainer.Count, eventsContainer);

            RequestRecord<EventsRecord>(eventsRecord);
        }

        public void UpdateEventStatus(long systemID, EventStatusEnum eventStatus)
        {
            ConfigurationParameterAndValueContainer operationConfiguration = new ConfigurationParameterAndValueContainer();
            operationConfiguration.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, systemID);
            operationConfiguration.AddParamWithValue<byte>(StandardConfigurationEnum.EVENT_STATUS, (byte)eventStatus);

            RequestOperation(OperationType.UPDATE_EVENT_STATUS, operationConfiguration);
        }

        public void UpdateEventMask(long systemID, bool isMasked)
        {
            UpdateEventMask(new List<long> { systemID }, isMasked);
        }

        public void UpdateEventMask(List<long> systemIDList, bool isMasked)
        {
            ConfigurationParameterAndValueContainer operationConfiguration = new ConfigurationParameterAndValueContainer();
            operationConfiguration.AddParamWithValue(StandardConfigurationEnum.DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID, new ListValuesContainer<long>(systemIDList));
            operationConfiguration.AddParamWithValue<bool>(StandardConfigurationEnum.EVENT_MASK, isMasked);

            RequestOperation(OperationType.MaskUnmaskEventFromUnit, operationConfiguration);
        }

        public void UpdateEventAttachment(long systemID, string attachment)
        {
            ConfigurationParameterAndValueContainer operationConfiguration = new ConfigurationParameterAndValueContainer();
            operationConfiguration.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, systemID);
            operationConfiguration.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_ATTACHMENT, attachment);

            RequestOperation(OperationType.UPDATE_EVENT_ATTACHMENT, operationConfiguration);
        }

        public void UpdateEventAdditionalData(long systemID, string additionalData)
        {
            ConfigurationParameterAndValueContainer operationConfiguration = new ConfigurationParameterAndValueContainer();
            operationConfiguration.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, systemID);
            operationConfiguration.AddParamWithValue<string>(StandardConfigurationEnum.STD_EVENT_ADDITIONAL_DATA, additionalData);

            RequestOperation(OperationType.UPDATE_EVENT_ADDITIONALDATA, operationConfiguration);
        }

        /// <summary>
        /// The request manager's UPDATE_EVENT_PARAMS takes the description and the classification
        /// and hands them on as generatedBy and note (UpdateEvent(id, status, description,
        /// classification, attachment)).
        /// </summary>
        public void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment)
        {
            ConfigurationParameterAndValueContainer operationConfiguration = new ConfigurationParameterAndValueContainer();
            operationConfiguration.AddParamWithValue<long>(StandardConfigurationEnum.EVENT_ID, systemID);
            operationConfiguration.AddParamWithValue<byte>(StandardConfigurationEnum.EVENT_STATUS, (byte)eventStatus);
            operationConfiguration.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_DESCRIPTION, generatedBy);
            operationConfiguration.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_CLASSIFICATION, note);
            operationConfiguration.AddParamWithValue<string>(StandardConfigurationEnum.EVENT_ATTACHMENT, attachment);

            RequestOperation(OperationType.UPDATE_EVENT_PARAMS, operationConfiguration);
        }

        public EventsContainer GetEvents(long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, SegmentationTypeEnum separateType, out uint numberOfEntireEvents, string userName)
        {
            GetEventsRecord getEventsRecord = new GetEventsRecord(_compGuid, startTime, endTime, requestType, maxAllowedEvents, limitType, separateType, eventFilterContainer);
            getEventsRecord.UserName = userName;

            EventsRecord response = RequestRecord<EventsRecord>(getEventsRecord);

            numberOfEntireEvents = response.NumberOfEntireEvents;

            return response.GetEventsContainer();
        }

        /// <summary>
        /// The remote server describes its events itself, so eventsDescription is not needed here.
        /// </summary>
        public List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, Dictionary<uint, string> eventsDescription, LimitTypeEnum limitType, out uint numberOfEntireEvents, bool isGetAlsoSingleAggregated, bool isGetStartedEvents)
        {
            EventsContainer events = GetEvents(startTime, endTime, EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE, eventFilterContainer, maxAllowedEvents, limitType, SegmentationTypeEnum.None, out numberOfEntireEvents, string.Empty);

            return events == null ? new List<PQEvent>() : events.OfType<PQEvent>().ToList();
        }

        public List<SystemEvent> GetSystemEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, out uint numberOfEntireEvents, string userName)
        {
            EventsContainer events = GetEvents(startTime, endTime, EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE, eventFilterContainer, maxAllowedEvents, limitType, SegmentationTypeEnum.None, out numberOfEntireEvents, userName);

            return events == null ? new List<SystemEvent>() : events.OfType<SystemEvent>().ToList();
        }

        #endregion Events

        #region Auxiliary functions:

        /// <summary>
        /// Sends one record for the component in the remote server's session and returns the
        /// answer; an error answer (or none) is thrown as an ErrorException with its status.
        /// </summary>
        private T RequestRecord<T>(FENROBEXRecordBase record) where T : FENROBEXRecordBase
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), _remoteServer.SessionID);
            request.AddRecord(record);

            FENROBEXResponse response = _remoteServer.Request(request);

            if (response == null || response.RecordsCount == 0)
            {
                throw new ErrorException(PQZStatus.EntityNotFound, "No answer from the remote server for component " + _compGuid);
            }

            FENROBEXRecordBase responseRecord = response.GetRecord(0);

            T result = responseRecord as T;
            if (result == null)
            {
                FENROBEXStatusRecordeBase statusRecord = responseRecord as FENROBEXStatusRecordeBase;
                throw new ErrorException(statusRecord != null ? statusRecord.Status : PQZStatus.GenericError, "Remote component " + _compGuid + " answered " + responseRecord.GetType().Name);
            }

            return result;
        }

        /// <summary>
        /// The request manager answers a handled operation with OK.
        /// </summary>
        private OperationResponseRecord RequestOperation(OperationType operationType, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            OperationResponseRecord response = RequestRecord<OperationResponseRecord>(new OperationRequestRecord(_compGuid, operationType, operationConfiguration));

            if (response.Status != PQZStatus.OK)
            {
                throw new ErrorException(response.Status, "Operation " + operationType + " failed on remote component " + _compGuid);
            }

            return response;
        }

        #endregion Auxiliary functions
    }
}
