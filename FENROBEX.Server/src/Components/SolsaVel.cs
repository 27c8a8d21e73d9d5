/*
 * Defines the abstract base for a component identified by a Guid, whose concrete subclasses supply
 * the configuration, electrical mapping, measurement, event and log operations declared here. The
 * only behavior implemented at this level is identity. The Guid passed to the constructor is fixed
 * for the object's life, feeds the derived PhysicalName, and alone decides equality and hashing.
 * Two instances therefore count as the same component whenever their Guids match, even if they are
 * different subclasses or carry different VirtualName values, so they collapse to one entry in
 * hash-based collections.
 */
using Common.Logging;
using Npgsql;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Log;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;

namespace FENROBEX.Server.Components
{
    public abstract class SolsaVel
    {
        /// <summary>
        /// Prefix joined to the hyphen-free Guid text to build PhysicalName.
        /// </summary>
        private const string COMP = "Comp_";

        /// <summary>
        /// Readonly so the identity used by Equals and GetHashCode cannot change after
        /// construction, which keeps an instance findable in dictionaries and hash sets it was
        /// added to.
        /// </summary>
        protected readonly Guid _compID;

        public Guid CompGuid
        {
            get { return _compID; }
        }

        public string PhysicalName
        {
            // Guid.ToString() gives the 36-character hyphenated form, and removing the hyphens
            // leaves 32 hex digits. For example, Guid 00112233-4455-6677-8899-aabbccddeeff yields
            // Comp_00112233445566778899aabbccddeeff. The string is rebuilt on every read and stays
            // the same because the Guid never changes.
            get { return COMP + _compID.ToString().Replace("-", string.Empty); }
        }

        /// <summary>
        /// Settable name kept apart from the Guid; it plays no part in equality, hashing or
        /// PhysicalName.
        /// </summary>
        public string VirtualName { get; set; }

        public bool IsSupportInstatntParams { get; set; }


        /// <summary>
        /// No validation is done here; the Guid is stored as given and becomes the component's
        /// identity.
        /// </summary>
        public SolsaVel(Guid guid)
        {
            _compID = guid;
        }

        #region Configurations

        /// <summary>
        /// Set one configuration.
        /// </summary>
        public abstract ConfigurationParameterAndValue SetConfiguration(ConfigurationParameterAndValue value, PQZDateTime timestamp, string generatedBy = "");

        /// <summary>
        /// Set a container of configurations.
        /// </summary>
        public abstract ConfigurationParameterAndValueContainer SetConfigurations(ConfigurationParameterAndValueContainer confParameters, PQZDateTime timestamp, string generatedBy = "");

        /// <summary>
        /// Unlike SetConfigurations it returns nothing and instead hands back a flag through
        /// isElectricalConfsChanged, so callers must supply a bool variable to receive it.
        /// </summary>
        public abstract void SetConfigurationWithoutIsValidChange(ConfigurationParameterAndValueContainer confParameters, PQZDateTime timestamp, out bool isElectricalConfsChanged);

        /// <summary>
        /// Get last valid configuration.
        /// </summary>
        public abstract ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter, Guid? sessionID = null, string unitTypeExtensions = null);

        /// <summary>
        /// Get last valid configuration.
        /// </summary>
        public abstract ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter, out long timeStamp);

        /// <summary>
        /// Get last valid configuration.
        /// </summary>
        public abstract ConfigurationParameterAndValue GetLastConfiguration(StandardConfigurationEnum confParameter);

        /// <summary>
        /// These generic overloads return the value typed as T, and T must implement
        /// IEquatable&lt;T&gt;, which admits types such as int, bool and string.
        /// </summary>
        public abstract T GetLastConfiguration<T>(StandardConfigurationEnum confParameter) where T : IEquatable<T>;
        public abstract T GetLastConfiguration<T>(StandardConfigurationEnum confParameter, out long timeStamp) where T : IEquatable<T>;
        public abstract T GetLastConfiguration<T>(CustomConfigurationEnum confParameter, FENROBEXType confType) where T : IEquatable<T>;

        /// <summary>
        /// Get last valid configuration.
        /// </summary>
        public abstract ConfigurationParameterAndValueContainer GetLastConfiguration(HashSet<ConfigurationParameterBase> configurations, Guid? sessionID = null, string unitTypeExtensions = null);

        /// <summary>
        /// The result maps each parameter to a list of values paired with times, bounded by the
        /// start and end arguments given as long values.
        /// </summary>
        public abstract Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetEnableConfigurationTypeByTime(long start, long end);


        public abstract ConfigurationParameterAndValueContainer GetAllConfiguration();

        public abstract List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(long startTime, long endtime, StandardConfigurationEnum confParameter);

        public abstract T GetConfigurationByTime<T>(StandardConfigurationEnum confParameter, long startTime, long endTime) where T : IEquatable<T>;

        public abstract List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(ConfigurationParameterBase confParameter, long start, long end);

        #endregion

        #region Electrical

        /// <summary>
        /// Per C# rules any override must assign networksAndTimes before returning, including on
        /// the paths that return false.
        /// </summary>
        public abstract bool GetNetworkIDOfFeeder(uint feederID, long startTime, long endTime, out List<FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID.IDAndStartEndTimes> networksAndTimes);

        public abstract bool GetNetworkIDOfFeeder(uint feederID, out uint networkID);

        public abstract uint GetLastNetworkForFeeder(long startTime, long endTime, uint feederID);

        public abstract void GetElectricalMappingFeederToNetwork(long startTime, long endTime, out Dictionary<uint, uint> feederToNetwork);

        #endregion Electrical
        /// <summary>
        ///  remove configuration.
        /// </summary>
        public abstract void RemoveConfiguration(ConfigurationParameterBase confName);

        public abstract void RemoveAllNotValidConfigurations();

        public abstract void RemoveAllConfigurations();

        public abstract MeasurementParameterAndValue GetInstanceData(MeasurementParameterBase parameter);


        public abstract MeasurementParameterAndValueContainer GetInstanceData(List<MeasurementParameterBase> parameters, bool updateFetchDataStatus = true);

        /// <summary>
        /// Both dictionaries are passed by ref, so an override may fill them or replace them with
        /// new instances that the caller then sees.
        /// </summary>
        public abstract void UpdateRealTimeDataParameters(List<MeasurementParameterBase> parameters,
                                                          ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping,
                                                          ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> convertedParamsToOriginals,
                                                          bool isEnableOpenConnectionInPQZ);

        public abstract void StopRealTimeParameters();

        public abstract long InsertEvent(EventBase eventBase, bool insertAdditionalData = true);
        /// <summary>
        /// Passed by ref, so an override may swap in a different container that the caller's
        /// variable will then refer to.
        /// </summary>
        public abstract void InsertEventContainer(ref EventsContainer eventsContainer);
        public abstract void UpdateEventStatus(long systemID, EventStatusEnum eventStatus);
        public abstract void UpdateEventMask(long systemID, bool isMasked);
        public abstract void UpdateEventMask(List<long> systemIDList, bool isMasked);
        public abstract void UpdateEventAttachment(long systemID, string attachment);
        public abstract void UpdateEventAdditionalData(long systemID, string additionalData);

        public abstract void UpdateEvent(long systemID, EventStatusEnum eventStatus, string generatedBy, string note, string attachment);

        /// <summary>
        /// numberOfEntireEvents is an out value every override must assign. userName defaults to an
        /// empty string when omitted.
        /// </summary>
        public abstract EventsContainer GetEvents(long startTime, long endTime, EventRequestTypeEnum requestType, FiltersGroupContainer eventFilter,
                                                         uint maxAllowedEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, bool isTimeShiftRelevant, out uint numberOfEntireEvents, string userName = "");


        public abstract List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer,
                                                         uint maxAllowedEvents, LimitTypeEnum limitType, bool isTimeShiftRelevant = true,bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false);
        public abstract List<SystemEvent> GetSystemEvent(long startTime, long endTime, FiltersGroupContainer eventFilterContainer,
                                                         uint maxAllowedEvents, LimitTypeEnum limitType, bool isTimeShiftRelevant = true);


        public abstract List<LogEventRecord> GetLogEventRecords(string owner, LogEventLevelEnum logEventEnum, long startTime, long endTime, int maxNumLogs);

        public abstract void RemoveAllLogEventRecords();

        /// <summary>
        /// Abstract read-only property, so each subclass decides how the value is computed.
        /// </summary>
        public abstract bool IsInBlackList { get; }
        public abstract bool CheckIfFrequencyExists(long startTime, long endTime);
        /// <summary>
        /// An internal abstract member can only be overridden inside this assembly, so no class
        /// outside it can derive concretely from SolsaVel.
        /// </summary>
        internal abstract FENROBEXRecordBase RequestXML(FENROBEXRecordBase fenroBexRecordBase);
        

        /// <summary>
        /// Equal component if has the same component id.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast yields null both for a null argument and for any object not derived from
            // SolsaVel, so both cases reach the false branch instead of throwing.
            var other = obj as SolsaVel;
            if(other == null)
            {
                return false;
            }

            // Only the Guid is compared, so the runtime subclass and VirtualName are ignored.
            return other.CompGuid == this._compID;
        }

        public override int GetHashCode()
        {
            // Hashing the same Guid that Equals compares keeps equal components on equal hash
            // codes, as hash-based collections require.
            return _compID.GetHashCode();
        }

    }
}
