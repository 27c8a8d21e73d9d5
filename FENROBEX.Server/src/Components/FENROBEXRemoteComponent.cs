/*
 * A component that lives on another server, with nearly every configuration, measurement and event
 * call passed straight to a FENROBEXRemoteComponentDAL bound to that server and this component's
 * guid. Each standard-parameter read of a last configuration also records the parameter with the
 * current UTC ticks, under a shared lock. GetLastRequestedConfigurations then returns the
 * parameters read within the last five minutes and prunes older ones. Several overloads accept
 * arguments they do not pass on, such as timestamps, flags and session data. RequestXML sends a
 * single record to the remote server and returns the first record of the reply.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Log;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FENROBEX.Server.Components
{
    public class FENROBEXRemoteComponent : SolsaVel
    {
        /// <summary>
        /// Created once in the constructor; every operation delegates to it, and its _remoteServer
        /// also supplies ServerGuid, RemoteServer and the transport used by RequestXML.
        /// </summary>
        private FENROBEXRemoteComponentDAL _DAL;

        /// <summary>
        /// Maps each parameter read through a standard GetLastConfiguration overload to the UTC
        /// ticks of its latest read; written by those overloads, read and pruned by
        /// GetLastRequestedConfigurations, always under _lastConfigurationLock.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, long> _lastConfigurationsAndTimeStamps;

        /// <summary>
        /// Five minutes in ticks; a tracked parameter not read again within this span is dropped
        /// from the tracking map.
        /// </summary>
        private readonly long MAX_PERIOD_FOR_LAST_REQUESTED_CONFIGURATION = PQZTimeSpan.FromMinutes(5).TicksTelroLor;
        private object _lastConfigurationLock = new object();
        #region Constructor(s):
        public FENROBEXRemoteComponent(Guid guid, FENROBEXRemoteServer RemoteServer): base(guid)
        {
            _DAL = new FENROBEXRemoteComponentDAL(RemoteServer, CompGuid);

            _lastConfigurationsAndTimeStamps = new Dictionary<ConfigurationParameterBase, long>();
        }
        #endregion Constructor(s)

        #region Configuration(s):

        public override ConfigurationParameterAndValue SetConfiguration(ConfigurationParameterAndValue paramAndvalue, PQZDateTime timestamp, string generatedBy = "")
        {
            // The timestamp argument is not passed on; only the value and generatedBy reach the
            // DAL.
            return _DAL.SetInstanceConfiguration(paramAndvalue, generatedBy);
        }

        public override ConfigurationParameterAndValueContainer SetConfigurations(ConfigurationParameterAndValueContainer confParameters, PQZDateTime timestamp, string generatedBy = "")
        {
            // Only the container is passed; timestamp and generatedBy are not used.
            return _DAL.SetInstanceConfiguration(confParameters);
        }

        /// <summary>
        /// The remote server applies the values and rebuilds its own electrical mapping, so no
        /// electrical change is reported on this side.
        /// </summary>
        public override void SetConfigurationWithoutIsValidChange(ConfigurationParameterAndValueContainer confParameters, PQZDateTime timestamp, out bool isElectricalConfsChanged)
        {
            _DAL.SetInstanceConfiguration(confParameters);
            isElectricalConfsChanged = false;
        }

        public override ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter, Guid? sessionID = null, string unitTypeExtensions = null)
        {
            // Only the bookkeeping is done under the lock; the DAL read runs after it is released,
            // so a slow remote call does not block other callers.
            lock(_lastConfigurationLock)
            {
                // The indexer overwrites any earlier entry, so each parameter keeps one entry
                // holding its latest read time. sessionID and unitTypeExtensions are not used.
                _lastConfigurationsAndTimeStamps[confParameter] = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            }
            
            return _DAL.GetLastConfiguration(confParameter);
        }

        public override ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter, out long timeStamp)
        {
            lock (_lastConfigurationLock)
            {
                _lastConfigurationsAndTimeStamps[confParameter] = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            }

            return _DAL.GetLastConfiguration(confParameter, out timeStamp);
        }

        public override ConfigurationParameterAndValue GetLastConfiguration(StandardConfigurationEnum confParameter)
        {
            lock (_lastConfigurationLock)
            {
                // The enum is converted to its ConfigurationParameterBase so the entry is keyed
                // like those from the other overloads.
                _lastConfigurationsAndTimeStamps[StandardConfigurationMapping.Instance.GetParameterBase(confParameter)] = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            }

            return _DAL.GetLastConfiguration(confParameter);
        }

        public override ConfigurationParameterAndValueContainer GetLastConfiguration(HashSet<ConfigurationParameterBase> configurations, Guid? sessionID, string unitTypeExtensions = null)
        {
            lock (_lastConfigurationLock)
            {
                // Each parameter in the set gets its own timestamp; an empty set records nothing
                // but is still sent to the DAL.
                foreach (var confParam in configurations)
                {
                    _lastConfigurationsAndTimeStamps[confParam] = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                }
            }

            return _DAL.GetLastConfiguration(configurations);
        }

        public override T GetLastConfiguration<T>(StandardConfigurationEnum confParameter)
        {
            lock (_lastConfigurationLock)
            {
                _lastConfigurationsAndTimeStamps[StandardConfigurationMapping.Instance.GetParameterBase(confParameter)] = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
            }
            return _DAL.GetLastConfiguration<T>(confParameter);
        }

        public override T GetLastConfiguration<T>(StandardConfigurationEnum confParameter, out long timeStamp)
        {
            // Goes through the out overload above, so this read is also recorded as requested.
            ConfigurationParameterAndValue paramAndValue = GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(confParameter), out timeStamp);
            // If the stored value is not a FENROBEXValue<T>, the as cast yields null and reading
            // Value throws NullReferenceException.
            return (paramAndValue.ConfigurationValue as FENROBEXValue<T>).Value;
        }
        public override T GetLastConfiguration<T>(CustomConfigurationEnum confParameter, FENROBEXType confType)
        {
            // Unlike the standard overloads, this read is not recorded, so custom parameters never
            // appear in GetLastRequestedConfigurations.
            ConfigurationParameterBase confName = new CustomConfiguration (confParameter, confType);
            return _DAL.GetLastConfiguration<T>(confName);
        }

        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetEnableConfigurationTypeByTime(long start, long end)
        {
            return _DAL.GetEnableConfigurationTypeByTime(start, end);
        }

        public override ConfigurationParameterAndValueContainer GetAllConfiguration()
        {
            return _DAL.GetAllConfiguration();
        }

        public override List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(ConfigurationParameterBase confParameter, long start, long end)
        {
            // The DAL takes the time range before the parameter, the reverse of this method's
            // signature.
            return _DAL.GetConfigurationByTime(start, end, confParameter);
        }

        public override List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(long startTime, long endTime, StandardConfigurationEnum confParameter)
        {
            return _DAL.GetConfigurationByTime(startTime, endTime, confParameter);
        }

        /// <summary>
        /// Returns the first value in the range, or default(T) when the range is null or empty. The
        /// cast assumes the stored value is a FENROBEXValue&lt;T&gt;.
        /// </summary>
        public override T GetConfigurationByTime<T>(StandardConfigurationEnum confParameter, long startTime, long endTime)
        {
            var configurations = _DAL.GetConfigurationByTime(startTime, endTime, confParameter);

            if ((configurations != null) && (configurations.Count > 0))
            {
                // Takes the first entry in the order the DAL returns the list.
                return (configurations.First().Value as FENROBEXValue<T>).Value;
            }

            return default(T);
        }


        /// <param name="endTime">on this time the method will return the feeder network</param>

        public override uint GetLastNetworkForFeeder( long startTime, long endTime, uint feederID)
        {
            uint networkID;

            // The DAL's boolean result is discarded; the returned id is whatever the DAL writes to
            // networkID.
            _DAL.GetNetworkIDOfFeeder(feederID, startTime, endTime, out networkID);

            return networkID;
        }

        public override bool GetNetworkIDOfFeeder(uint feederID, out uint networkID)
        {
            return _DAL.GetNetworkIDOfFeeder(feederID, out networkID);
        }

        public override bool GetNetworkIDOfFeeder(uint feederID,  long startTime, long endTime, out List<IDAndStartEndTimes> networksAndTimes)
        {
            return _DAL.GetNetworkIDOfFeeder(feederID, startTime, endTime, out networksAndTimes);
        }

        public override void GetElectricalMappingFeederToNetwork(long startTime, long endTime, out Dictionary<uint, uint> feederToNetwork)
        {
            _DAL.GetElectricalMappingFeederToNetwork(startTime, endTime, out feederToNetwork);
        }

        public override void RemoveConfiguration(ConfigurationParameterBase confName)
        {
            _DAL.RemoveConfiguration(confName);
        }

        public override void RemoveAllNotValidConfigurations()
        {
            _DAL.RemoveAllNotValidConfigurations();
        }

        public override void RemoveAllConfigurations()
        {
            _DAL.RemoveAllConfigurations();
        }

        /// <summary>
        /// Returns the parameters read within the last MAX_PERIOD_FOR_LAST_REQUESTED_CONFIGURATION
        /// and deletes older entries. For example, a parameter read at time T is returned if this
        /// is called at T+3 minutes, but at T+6 minutes 6 &gt; 5, so it is removed and left out.
        /// </summary>
        public ICollection<ConfigurationParameterBase> GetLastRequestedConfigurations()
        {
            List<ConfigurationParameterBase> result = new List<ConfigurationParameterBase>();

            Dictionary<ConfigurationParameterBase, long> copyOfLastConfigurationsAndTimeStamps;

            lock (_lastConfigurationLock)
            {
                // The map is copied under the lock and the copy is enumerated outside it, so
                // concurrent GetLastConfiguration writes and the removals below cannot invalidate
                // the enumeration.
                copyOfLastConfigurationsAndTimeStamps = new Dictionary<ConfigurationParameterBase, long>(_lastConfigurationsAndTimeStamps);
            }

            foreach (var entryConfAndTime in copyOfLastConfigurationsAndTimeStamps)
            {
                // The current time is read again for each entry, so every entry is compared with a
                // fresh now.
                if ((PQZDateTime.UtcNowTelroLor.TicksTelroLor - entryConfAndTime.Value) > MAX_PERIOD_FOR_LAST_REQUESTED_CONFIGURATION)
                {
                    // The lock is taken again for each removal because the loop runs outside it.
                    lock (_lastConfigurationLock)
                    {
                        _lastConfigurationsAndTimeStamps.Remove(entryConfAndTime.Key);
                    }

                    continue;
                }

                result.Add(entryConfAndTime.Key);
            }

            return result;
        }
        #endregion Configuration(s)

        #region InstantData(s):
        public override void UpdateRealTimeDataParameters(List<MeasurementParameterBase> parameters,
                                        ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping,
                                        ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> convertedParamsToOriginals, bool isEnableOpenConnectionPQZ)
        {
            // Both mapping dictionaries are passed by ref, so the DAL may replace or fill them for
            // the caller.
            _DAL.UpdateRealTimeDataParameters(parameters, ref phasorAndAmpParamTpOriginalMapping, ref convertedParamsToOriginals, isEnableOpenConnectionPQZ);
        }

        public override void StopRealTimeParameters()
        {
            _DAL.StopRealTimeParameters();
        }
        public override MeasurementParameterAndValue GetInstanceData(MeasurementParameterBase parameter)
        {
            return _DAL.GetInstanceData(parameter);
        }

        public override MeasurementParameterAndValueContainer GetInstanceData(List<MeasurementParameterBase> parameters, bool updateFetchDataStatus = true)
        {
            // updateFetchDataStatus is not passed on.
            return _DAL.GetInstanceData(parameters);
        }

        public override long InsertEvent(EventBase eventBase, bool insertAdditionalData = true)
        {
            // insertAdditionalData is ignored; the DAL always receives true.
            return _DAL.InsertEvent(eventBase, true);
        }

        public override void InsertEventContainer(ref EventsContainer eventsContainer)
        {
            _DAL.InsertEventContainer(ref eventsContainer);
        }

        public override void UpdateEventStatus(long systemID, EventStatusEnum eventStatus)
        {
            _DAL.UpdateEventStatus(systemID, eventStatus);
        }

        public override void UpdateEventMask(long systemID, bool isMasked)
        {
            _DAL.UpdateEventMask(systemID, isMasked);
        }

        public override void UpdateEventMask(List<long> systemIDList, bool isMasked)
        {
            _DAL.UpdateEventMask(systemIDList, isMasked);
        }

        public override void UpdateEventAttachment(long systemID, string attachment)
        {
            _DAL.UpdateEventAttachment(systemID, attachment);
        }

        public override void UpdateEventAdditionalData(long systemID, string additionalData)
        {
            _DAL.UpdateEventAdditionalData(systemID, additionalData);
        }

        public override void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment)
        {
            _DAL.UpdateEvent(systemID, eventStatus, generatedBy, note, attachment);
        }

        public override EventsContainer GetEvents(long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, SegmentationTypeEnum separateType, bool isTimeShiftRelevant, out uint numberOfEntireEvents, string userName = "")
        {
            // isTimeShiftRelevant is not passed on; the total event count comes back from the DAL
            // through numberOfEntireEvents.
            return _DAL.GetEvents(startTime, endTime, requestType, eventFilterContainer, maxAllowedEvents, limitType, separateType, out numberOfEntireEvents, userName);
        }

        public override List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, bool isTimeShiftRelevant = true, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            uint numberOfEntireEvents;
            // Event descriptions come from the FENROBEXEventDetectionManager singleton.
            // isTimeShiftRelevant, isGetAlsoSingleAggregated and isGetStartedEvents are not passed
            // on; fixed false values go to the DAL instead, and the total count is discarded.
            return _DAL.GetPQEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out numberOfEntireEvents, false, false);
        }

        public override List<SystemEvent> GetSystemEvent(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, bool isTimeShiftRelevant = true)
        {
            uint numberOfEntireEvents;
            // The DAL is called with an empty user name, and the total count is discarded.
            return _DAL.GetSystemEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, limitType, out numberOfEntireEvents, "");
        }

        /// <summary>
        /// The component's log records are kept in the remote server's database, and its request
        /// protocol has no request to read or clear them.
        /// </summary>
        public override List<LogEventRecord> GetLogEventRecords(string owner, LogEventLevelEnum logEventEnum, long startTime, long endTime, int maxNumLogs)
        {
            throw new NotSupportedException("The log records of remote component " + CompGuid + " are kept by its server " + ServerGuid);
        }

        public override void RemoveAllLogEventRecords()
        {
            // Clearing is refused for the same reason as reading; the message names both guids.
            throw new NotSupportedException("The log records of remote component " + CompGuid + " are kept by its server " + ServerGuid);
        }

        public override bool IsInBlackList
        {
            get
            {
                bool result = false;

                //Here I take the configuration directly from the DAL NOT from FENROBEX cache, so there is a timeout exception to be well defined
                // PLEASE be careful with this code

                try
                {
                    // This goes through the overridden GetLastConfiguration<T>, so the read is
                    // also recorded as requested. Any exception leaves result at its default of
                    // false.
                    result = GetLastConfiguration<bool>(StandardConfigurationEnum.IsInBlackList);
                }
                catch (Exception Ex)
                {
                    // the configuration is not existing
                }

                return result;
            }
        }

        public override bool CheckIfFrequencyExists(long startTime, long endTime)
        {
            return _DAL.CheckIfFrequencyExists(startTime, endTime);
        }
        public void UpdateConfigurations(ConfigurationParameterAndValueContainer configurations)
        {
            // Passes the whole container to the DAL in a single call.
            _DAL.UpdateConfigurations(configurations);
        }
        #endregion InstantData(s)

        /// <summary>
        /// Read through the DAL's remote server on each access.
        /// </summary>
        public Guid ServerGuid { get { return _DAL._remoteServer.ServerGuid; } }
        public FENROBEXRemoteServer RemoteServer { get { return _DAL._remoteServer; } }


        /// <summary>
        /// Equality and hashing are left to the base class.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region Auxiliary functions:
        /// <summary>
        /// Wraps the single record in a new FENROBEXRequest and sends it through the remote server.
        /// A null or empty response becomes an ErrorRecord with EntityNotFound, keyed by the sent
        /// record's ObjectID. Otherwise only the first returned record is given back.
        /// </summary>
        internal override FENROBEXRecordBase RequestXML(FENROBEXRecordBase fenrobexRecor)
        {
            FENROBEXRequest requestRecord = new FENROBEXRequest();
            requestRecord.AddRecord(fenrobexRecor);

            var fenrobexResponse = _DAL._remoteServer.Request(requestRecord);
            if (fenrobexResponse == null || fenrobexResponse.RecordsCount == 0)
            {
                return new ErrorRecord(fenrobexRecor.ObjectID, PQZStatus.EntityNotFound);
            }

            return fenrobexResponse.GetRecord(0);
        }
        #endregion Auxiliary functions
    }
}
