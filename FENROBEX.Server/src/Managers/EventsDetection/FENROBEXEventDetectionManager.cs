/*
 * Loads event detection configurations into in-memory maps, arranges aggregation events into
 * dependency levels, and decides for each event class whether the server or the device produces
 * its events. Init or InitForTests reads each configuration returned by the configuration manager.
 * A configuration that has an aggregation time window is treated as an aggregation and any other
 * as a simple event, and BuildAggEventsLevels then runs while the write lock is held. The level
 * build calls AddEventToLevel, CheckIfAggEventBelongToLevel and both IsAggEventBelongToLevel
 * overloads repeatedly. It uses each aggregation's IsAggEventBelongToSingleLevel and
 * NumOfAppearanceInLevels as working state and resets them at the end. The
 * GetComplianceEventGeneratedBy methods intersect a component's server and device configuration ID
 * lists with a class-to-config-ID mapping to label each class SERVER, DEVICE or NOT_VALUABLE.
 */
using MathNet.Numerics;
using MathNet.Symbolics;
using Npgsql;
using FENROBEX.CommonTask;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Service;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Common.EventDetectionModule.EventAggregationData;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;





namespace FENROBEX.Server.Managers.EventsDetection
{
    public partial class FENROBEXEventDetectionManager : FENROBEXService
    {
        
        private const string EVENT_ID_NAME_SEPERATOR = "&";
        private const string EVENT_FILE_TYPE = ".xml";
        private const short MAX_EVENTS_TO_LOAD_IN_BATCH = 10000;
        private const string AGG_EVENT_DESCRIPTION_PREFIX = "Agg_";
        /// <summary>
        /// Simple (non-aggregation) configurations keyed by ConfigID; the level build also looks
        /// sub-events up here to derive an aggregation's maximum duration.
        /// </summary>
        private Dictionary<uint, ExploreEventConfiguration> _eventsConfigurations;
        /// <summary>
        /// Aggregation configurations keyed by ConfigurationID, that is, those whose container
        /// holds AGGREGATION_TIME_WINDOW.
        /// </summary>
        private Dictionary<uint, ExploreAggregationConfiguration> _eventsAggregationConfigurations;
        /// <summary>
        /// One shared configuration per event class. Init adds to this map last, so a second shared
        /// configuration for the same class throws here and stays registered in the other maps but
        /// not in this one.
        /// </summary>
        private Dictionary<EventClass, uint> _sharedEventsClassToConfIDMap;
        /// <summary>
        /// Aggregation levels by list index: level 0 holds aggregations with a sub-event among the
        /// simple configuration IDs, and level n holds those with a sub-event in level n-1; one ID
        /// can sit in several levels.
        /// </summary>
        private List<HashSet<uint>> _eventAggregationConfLevels;
        /// <summary>
        /// Init and InitForTests hold its write lock across loading and the level build.
        /// </summary>
        private ReaderWriterLockSlim _eventConfigurationLock;
        /// <summary>
        /// Mapping file name to config id.
        /// </summary>
        private Dictionary<string, uint> _eventFileNameToEventConfigID;

        /// <summary>
        /// Description per config ID for both kinds. It is written with the indexer, so when a
        /// simple and an aggregation configuration share an ID, the one loaded later wins instead
        /// of throwing.
        /// </summary>
        private Dictionary<uint, string> _configIDToDescription;        
        
        private bool _isNeedToRebuildEventLevels = false;        
        
        #region Constructor        
        /// <summary>
        /// Private, so instances are created only from inside the class; the service name passed to
        /// the base is the enum member's name.
        /// </summary>
        private FENROBEXEventDetectionManager() : base(FENROBEXServiceType.EventDetectionManager.ToString())   
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the field itself, not a copy, so a holder sees later additions to that
        /// dictionary but not the new instance a later Init creates.
        /// </summary>
        public Dictionary<uint,ExploreEventConfiguration> EventsConfigurations 
        {
            get { return this._eventsConfigurations; }
        }

        public Dictionary<uint, string> EventsDescription
        {
            get { return this._configIDToDescription; }
        }

        #endregion

        #region Service Implementation
        /// <summary>
        /// Recreates every map and the lock, so a second call discards earlier state. Loading and
        /// the level build both run inside the write lock, which finally releases even if the build
        /// throws.
        /// </summary>
        public override void Init()            
        {
            this._eventsConfigurations = new Dictionary<uint, ExploreEventConfiguration>();
            this._eventsAggregationConfigurations = new Dictionary<uint, ExploreAggregationConfiguration>();
            _eventConfigurationLock = new ReaderWriterLockSlim();
            _eventFileNameToEventConfigID = new Dictionary<string, uint>();
            _eventAggregationConfLevels = new List<HashSet<uint>>();
            _configIDToDescription = new Dictionary<uint, string>();
            _sharedEventsClassToConfIDMap = new Dictionary<EventClass, uint>();

            _eventConfigurationLock.EnterWriteLock();
            try
            {
                KeyValuePair<string, string>[] eventsConfFiles = FENROBEXConfigurationManager.Instance.GetEventsConfigurations().ToArray();
                //read each XML file save the data into the manager.
                foreach (KeyValuePair<string, string> pair in eventsConfFiles)
                {
                    try
                    {
                        // Any exception in this block, such as a parse error or a duplicate ID on
                        // Add, skips the rest of this file's steps. Adds that already succeeded
                        // stay, and the loop goes on with the next file.
                        ConfigurationParameterAndValueContainer confAndValues = PQZxmlReader.ReadConfigurationAndValueContainer(pair.Value);
                        // The aggregation time window is the only test that separates aggregation
                        // configurations from simple ones.
                        if (!confAndValues.Contains(StandardConfigurationEnum.AGGREGATION_TIME_WINDOW))
                        {
                            ExploreEventConfiguration exploreEventConf = new ExploreEventConfiguration(confAndValues);
                            this._eventsConfigurations.Add(exploreEventConf.ConfigID, exploreEventConf);
                            this._eventFileNameToEventConfigID.Add(pair.Key, exploreEventConf.ConfigID);
                            this._configIDToDescription[exploreEventConf.ConfigID] = exploreEventConf.EventDesc;
                            if (exploreEventConf.IsSharedEvent)
                            {
                                // Dictionary Add throws on a repeated class; the catch below then
                                // skips only this step, since the other maps were filled first.
                                _sharedEventsClassToConfIDMap.Add(exploreEventConf.EventClassType, exploreEventConf.ConfigID);
                            }
                        }
                        else
                        {//Aggregation Event
                            ExploreAggregationConfiguration exploreAggregationEventConf = new ExploreAggregationConfiguration(confAndValues);
                            this._eventsAggregationConfigurations.Add(exploreAggregationEventConf.ConfigurationID, exploreAggregationEventConf);
                            this._eventFileNameToEventConfigID.Add(pair.Key, exploreAggregationEventConf.ConfigurationID);
                            this._configIDToDescription[exploreAggregationEventConf.ConfigurationID] = exploreAggregationEventConf.EventDesc;
                        }
                    }
                    catch(Exception ex)
                    {
                    }
                }
                // Runs once after every file is read, because a level check needs all simple and
                // aggregation IDs present.
                BuildAggEventsLevels();
            }
            finally
            {
                this._eventConfigurationLock.ExitWriteLock();
            }

        }
        
        /// <summary>
        /// Same loading as Init but from the given folder. It fills neither descriptions nor the
        /// shared-class map, and it keeps the shared-class map from before instead of recreating
        /// it.
        /// </summary>
        public void InitForTests(string eventsFolderPath)
        {
            _eventsConfigurations = new Dictionary<uint, ExploreEventConfiguration>();
            _eventsAggregationConfigurations = new Dictionary<uint, ExploreAggregationConfiguration>();
            _eventConfigurationLock = new ReaderWriterLockSlim();
            _eventFileNameToEventConfigID = new Dictionary<string, uint>();
            _eventAggregationConfLevels = new List<HashSet<uint>>();
            _configIDToDescription = new Dictionary<uint, string>();
            _eventConfigurationLock.EnterWriteLock();
            try
            {
                KeyValuePair<string, string>[] eventsConfFiles = FENROBEXConfigurationManager.Instance.GetEventsConfigurations(eventsFolderPath).ToArray();
                //read each XML file save the data into the manager.
                foreach (KeyValuePair<string, string> pair in eventsConfFiles)
                {
                    try
                    {
                        ConfigurationParameterAndValueContainer confAndValues = PQZxmlReader.ReadConfigurationAndValueContainer(pair.Value);
                        if (!confAndValues.Contains(StandardConfigurationEnum.AGGREGATION_TIME_WINDOW))
                        {
                            ExploreEventConfiguration exploreEventConf = new ExploreEventConfiguration(confAndValues);
                            this._eventsConfigurations.Add(exploreEventConf.ConfigID, exploreEventConf);
                            this._eventFileNameToEventConfigID.Add(pair.Key, exploreEventConf.ConfigID);
                        }
                        else
                        {//Aggregation Event
                            ExploreAggregationConfiguration exploreAggregationEventConf = new ExploreAggregationConfiguration(confAndValues);
                            // Marking each aggregation as not limited by duration makes the level
                            // build skip deriving MaxEventDuration from its sub-events.
                            exploreAggregationEventConf.IsNotLimitedByDuration = true;
                            this._eventsAggregationConfigurations.Add(exploreAggregationEventConf.ConfigurationID, exploreAggregationEventConf);
                            this._eventFileNameToEventConfigID.Add(pair.Key, exploreAggregationEventConf.ConfigurationID);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                BuildAggEventsLevels();
            }
            finally
            {
                this._eventConfigurationLock.ExitWriteLock();
            }
        }

        public override bool IsManagerCanRunWithoutLicense
        {            
            get { return false; }
        }

        #endregion
        /// <summary>
        /// Filled only by Init; empty when no shared configuration was loaded.
        /// </summary>
        public Dictionary<EventClass, uint> GetSharedEvents { get { return _sharedEventsClassToConfIDMap; } }

        /// <summary>
        /// Passes the caller's class-to-config-ID mapping unchanged to the private overload.
        /// </summary>
        public Dictionary<EventClass, GeneratedByEnum> GetComplianceEventGeneratedBy(FENROBEXLocalComponent comp, List<EventClass> eventClassList, List<uint> eventsID, Dictionary<EventClass, List<uint>> eventClassToEventConfIDList, out bool isAllEventTypeCalculatedByPQServer, out Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap)
        {
           return GetComplianceEventGeneratedBy(comp, eventClassList, eventClassToEventConfIDList, out isAllEventTypeCalculatedByPQServer, out eventClassToComputedConfigIDListMap);
        }

        /// <summary>
        /// Builds the mapping with GetEventsClassMapping() and lets the private overload label each
        /// class.
        /// </summary>
        public Dictionary<EventClass, GeneratedByEnum> GetComplianceEventGeneratedBy(FENROBEXLocalComponent comp, List<EventClass> eventClassList, out bool isAllEventTypeCalculatedByPQServer, out Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap)
        {
            Dictionary<EventClass, List<uint>> eventClassToEventConfIDList = GetEventsClassMapping();
            return GetComplianceEventGeneratedBy(comp, eventClassList, eventClassToEventConfIDList,out isAllEventTypeCalculatedByPQServer, out eventClassToComputedConfigIDListMap);
        }

        /// <summary>
        /// Builds the mapping with GetEventsClassMapping(eventsID) and lets the private overload
        /// label each class.
        /// </summary>
        public Dictionary<EventClass, GeneratedByEnum> GetComplianceEventGeneratedBy(FENROBEXLocalComponent comp, List<EventClass> eventClassList, List<uint> eventsID, out bool isAllEventTypeCalculatedByPQServer, out Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap)
        {
            Dictionary<EventClass, List<uint>> eventClassToEventConfIDList = GetEventsClassMapping(eventsID);
            return GetComplianceEventGeneratedBy(comp, eventClassList, eventClassToEventConfIDList, out isAllEventTypeCalculatedByPQServer, out eventClassToComputedConfigIDListMap);
        }
        
        /// <summary>
        /// Decides per event class whether the server or the device detects it. The component's
        /// last EVENT_CONFIGURATION_DETECTED_ON_FENROBEX_SERVER value lists the config IDs the server
        /// computes. A class is SERVER when it shares at least one config ID with that list, and
        /// the shared IDs are then returned in eventClassToComputedConfigIDListMap. Every other
        /// class, including one missing from the mapping, is DEVICE. The out flag stays true only
        /// if no class fell back to DEVICE.
        /// </summary>
        private Dictionary<EventClass, GeneratedByEnum> GetComplianceEventGeneratedBy(FENROBEXLocalComponent comp, List<EventClass> eventClassList, Dictionary<EventClass, List<uint>> eventClassToEventConfIDList, out bool isAllEventTypeCalculatedByPQServer, out Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap)
        {
            Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap = new Dictionary<EventClass, GeneratedByEnum>();
            eventClassToComputedConfigIDListMap = new Dictionary<EventClass, List<uint>>();
            ConfigurationParameterAndValue configVal = comp.GetLastConfiguration(StandardConfigurationEnum.EVENT_CONFIGURATION_DETECTED_ON_FENROBEX_SERVER);
            ListValuesContainer<uint> confIDs;
            List<uint> eventsConf;
            // An as-cast: a configuration value of any other type yields null, and every class
            // then falls back to DEVICE.
            FENROBEXValue<ListValuesContainer<uint>> eventsConfValues = configVal.ConfigurationValue as FENROBEXValue<ListValuesContainer<uint>>;
            isAllEventTypeCalculatedByPQServer = true;
            if (eventsConfValues == null)
            {
                foreach (EventClass eventClass in eventClassList)
                {
                     eventClassToGeneratedByMap.Add(eventClass, GeneratedByEnum.DEVICE);
                }
                isAllEventTypeCalculatedByPQServer = false;
                return eventClassToGeneratedByMap;
            }
            confIDs = eventsConfValues.Value;
            // An empty server list means the server computes nothing, so the result matches the
            // no-value case.
            if (confIDs == null || confIDs.Count == 0)
            {
                foreach (EventClass eventClass in eventClassList)
                {
                    eventClassToGeneratedByMap.Add(eventClass, GeneratedByEnum.DEVICE);
                }
                isAllEventTypeCalculatedByPQServer = false;
                return eventClassToGeneratedByMap;
            }
            // Each class is stored with Add, so a class listed twice in eventClassList throws
            // ArgumentException.
            foreach (EventClass eventClassVar in eventClassList)
            {
                if (eventClassToEventConfIDList.TryGetValue(eventClassVar, out eventsConf))
                {
                    // Intersect yields distinct IDs in the order of confIDs and is evaluated
                    // lazily: once by Count() and again by the foreach. Example: with confIDs
                    // {5,7,9}, a class mapped to {7,12} becomes SERVER with [7], and a class
                    // mapped to {3} becomes DEVICE and clears the flag.
                    IEnumerable<uint> computedSharedEvents = confIDs.Intersect(eventsConf);
                    if (computedSharedEvents != null && computedSharedEvents.Count() > 0)
                    {
                        eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.SERVER);
                        List<uint> eventConfigID = new List<uint>();
                        eventClassToComputedConfigIDListMap.Add(eventClassVar, eventConfigID);
                        foreach (uint curId in computedSharedEvents)
                        {
                            eventConfigID.Add(curId);
                        }
                    }
                    else
                    {
                        eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                        isAllEventTypeCalculatedByPQServer = false;
                    }
                }
                else
                {
                    eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                    isAllEventTypeCalculatedByPQServer = false;
                }
            }
            return eventClassToGeneratedByMap;
        }

        /// <summary>
        /// Three-way variant: a class is SERVER when its mapped IDs meet the server list, otherwise
        /// DEVICE when they meet the device list, otherwise NOT_VALUABLE. Once either list has IDs,
        /// a class missing from the mapping is DEVICE. The flag drops to false only with a DEVICE
        /// result or a null class list, so it stays true when every class is SERVER or
        /// NOT_VALUABLE.
        /// </summary>
        public Dictionary<EventClass, GeneratedByEnum> GetComplianceEventGeneratedByWithNotCalculated(FENROBEXLocalComponent comp, List<EventClass> eventClassList, Dictionary<EventClass, List<uint>> eventClassToEventConfIDList, FENROBEXValue<ListValuesContainer<uint>> serverPQEventValue, FENROBEXValue<ListValuesContainer<uint>> deviceEventValue, out bool isAllEventTypeCalculatedByPQServer, out Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap)
        {
            Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap = new Dictionary<EventClass, GeneratedByEnum>();
            eventClassToComputedConfigIDListMap = new Dictionary<EventClass, List<uint>>();
            // A null class list gives an empty map with the flag false.
            if (eventClassList == null)
            {
                isAllEventTypeCalculatedByPQServer = false;
                return eventClassToGeneratedByMap;
            }
            ListValuesContainer<uint> serverEvents;
            ListValuesContainer<uint> deviceEvents = null;
            List<uint> eventsConf;
            isAllEventTypeCalculatedByPQServer = true;
            // With no value on either side nothing is known, so every class is NOT_VALUABLE and
            // the flag keeps its true value.
            if (serverPQEventValue == null && deviceEventValue == null)
            {
                for (int i = 0; i < eventClassList.Count; ++i)
                {
                    eventClassToGeneratedByMap.Add(eventClassList[i], GeneratedByEnum.NOT_VALUABLE);
                }
                return eventClassToGeneratedByMap;
            }
            // Device data only, and deviceEventValue is not null here because the both-null case
            // has returned: a class matching the device list is DEVICE, and a mapped class with no
            // match is NOT_VALUABLE.
            if (serverPQEventValue == null)
            {
                deviceEvents = deviceEventValue.Value;
                if (deviceEvents == null || deviceEvents.Count == 0)
                {
                    for (int i = 0; i < eventClassList.Count; ++i)
                    {
                        eventClassToGeneratedByMap.Add(eventClassList[i], GeneratedByEnum.NOT_VALUABLE);
                    }
                    return eventClassToGeneratedByMap;
                }
                foreach (EventClass eventClassVar in eventClassList)
                {
                    if (eventClassToEventConfIDList.TryGetValue(eventClassVar, out eventsConf))
                    {
                        var computedSharedEvents = deviceEvents.Intersect(eventsConf);
                        if (computedSharedEvents != null && computedSharedEvents.Count() > 0)
                        {
                            eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                            isAllEventTypeCalculatedByPQServer = false;
                        }
                        else
                        {
                            eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.NOT_VALUABLE);
                        }
                    }
                    else
                    {
                        eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                        isAllEventTypeCalculatedByPQServer = false;
                    }
                }
                return eventClassToGeneratedByMap;
            }
            // From here on the server value exists and the device value is optional, so
            // deviceEvents stays null without one.
            serverEvents = serverPQEventValue.Value;
            if (deviceEventValue != null)
            {
                deviceEvents = deviceEventValue.Value;
            }
            // Both lists empty or missing leaves nothing to decide from, so all classes become
            // NOT_VALUABLE.
            if (serverEvents == null || serverEvents.Count == 0)
            {
                if (deviceEvents == null || deviceEvents.Count == 0)
                {
                    for (int i = 0; i < eventClassList.Count; ++i)
                    {
                        eventClassToGeneratedByMap.Add(eventClassList[i], GeneratedByEnum.NOT_VALUABLE);
                    }
                    return eventClassToGeneratedByMap;
                }
            }

            // An empty server list reaches this point only with a non-empty device list, because
            // the check above returned otherwise. deviceEvents is therefore not null, and the
            // device-only rules apply.
            if (serverEvents == null || serverEvents.Count == 0)
            {
                foreach (EventClass eventClassVar in eventClassList)
                {
                    if (eventClassToEventConfIDList.TryGetValue(eventClassVar, out eventsConf))
                    {
                        var computedSharedEvents = deviceEvents.Intersect(eventsConf);
                        if (computedSharedEvents != null && computedSharedEvents.Count() > 0)
                        {
                            eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                            isAllEventTypeCalculatedByPQServer = false;
                        }
                        else
                        {
                            eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.NOT_VALUABLE);
                        }
                    }
                    else
                    {
                        eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                        isAllEventTypeCalculatedByPQServer = false;
                    }
                }
                return eventClassToGeneratedByMap;
            }

            // Both lists have IDs, and the server list is tried first, so a class matching both is
            // SERVER. Example: with server {4} and device {8}, a class mapped to {4,8} is SERVER
            // with [4], one mapped to {8} is DEVICE and clears the flag, and one mapped to {2} is
            // NOT_VALUABLE.
            if (deviceEvents != null && deviceEvents.Count > 0)
            {
                foreach (EventClass eventClassVar in eventClassList)
                {
                    if (eventClassToEventConfIDList.TryGetValue(eventClassVar, out eventsConf))
                    {
                        IEnumerable<uint> computedSharedEvents = serverEvents.Intersect(eventsConf);
                        if (computedSharedEvents != null && computedSharedEvents.Count() > 0)
                        {
                            eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.SERVER);
                            List<uint> eventConfigID = new List<uint>();
                            eventClassToComputedConfigIDListMap.Add(eventClassVar, eventConfigID);
                            foreach (uint curId in computedSharedEvents)
                            {
                                eventConfigID.Add(curId);
                            }
                        }
                        else
                        {
                            // The device list is consulted only after the server intersection came
                            // out empty.
                            if (deviceEvents.Intersect(eventsConf).Count() > 0)
                            {
                                eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                                isAllEventTypeCalculatedByPQServer = false;
                            }
                            else
                            {
                                eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.NOT_VALUABLE);
                            }
                        }
                    }
                    else
                    {
                        eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                        isAllEventTypeCalculatedByPQServer = false;
                    }
                }
            }
            else
            {
                // Only the server list has IDs, so a mapped class without a server match is
                // NOT_VALUABLE rather than DEVICE.
                foreach (EventClass eventClassVar in eventClassList)
                {
                    if (eventClassToEventConfIDList.TryGetValue(eventClassVar, out eventsConf))
                    {
                        IEnumerable<uint> computedSharedEvents = serverEvents.Intersect(eventsConf);
                        if (computedSharedEvents != null && computedSharedEvents.Count() > 0)
                        {
                            eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.SERVER);
                            List<uint> eventConfigID = new List<uint>();
                            eventClassToComputedConfigIDListMap.Add(eventClassVar, eventConfigID);
                            foreach (uint curId in computedSharedEvents)
                            {
                                eventConfigID.Add(curId);
                            }
                        }
                        else
                        {
                            eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.NOT_VALUABLE);
                        }
                    }
                    else
                    {
                        eventClassToGeneratedByMap.Add(eventClassVar, GeneratedByEnum.DEVICE);
                        isAllEventTypeCalculatedByPQServer = false;
                    }
                }
            }

            return eventClassToGeneratedByMap;
        }

        /// <summary>
        /// Takes no lock itself; Init and InitForTests call it under the write lock. Existing
        /// levels are not cleared, so a later call adds to them and relies on each HashSet to drop
        /// repeated IDs.
        /// </summary>
        public void BuildAggEventsLevels()
        {
            Dictionary<uint, FENROBEX.Server.Common.EventDetectionModule.EventAggregationData.ExploreAggregationConfiguration> aggEvents =
                this._eventsAggregationConfigurations;
            Dictionary<uint, ExploreEventConfiguration> simpleEvents = this._eventsConfigurations;
            List<HashSet<uint>> eventConfLevels = this._eventAggregationConfLevels;
            // Level 0 must exist: AddEventToLevel checks it against the simple IDs and reads the
            // last level after its loop, which would fail on an empty list.
            if (eventConfLevels.Count == 0)
                eventConfLevels.Add(new HashSet<uint>());
            // A list copy of the simple IDs, so membership tests against it scan linearly.
            List<uint> confsOfSimpleEvents = simpleEvents.Keys.ToList();
            bool isLevelMapUpdated;
            // Repeats full passes until one adds no ID to any level. Dictionary order can leave an
            // aggregation unplaced until a later pass, after its sub-aggregation has found a
            // level.
            do
            {
                isLevelMapUpdated = false;
                foreach (KeyValuePair<uint, ExploreAggregationConfiguration> aggEvent in aggEvents)
                {
                    bool isUpdatedByAggEvent = false;
                    this.AddEventToLevel(aggEvent.Value, eventConfLevels, confsOfSimpleEvents, out isUpdatedByAggEvent);
                    if (isUpdatedByAggEvent)
                        isLevelMapUpdated = true;
                }
            }
            while (isLevelMapUpdated);
            // Both flags are working state for this build only; resetting them lets a later build
            // place every aggregation again.
            foreach (KeyValuePair<uint, ExploreAggregationConfiguration> aggEvent in aggEvents)
            {
                aggEvent.Value.IsAggEventBelongToSingleLevel = false;
                aggEvent.Value.NumOfAppearanceInLevels = 0;
            }
        }

        /// <summary>
        /// Walks the levels from 0 upward, checking level i against the IDs of the level before it
        /// (the simple IDs for level 0), and stops at the first level where every sub-event is
        /// found. If no level settles the aggregation, it tries a new level above the last one and
        /// appends it only when a sub-event sits in the last level.
        /// </summary>
        private void AddEventToLevel(ExploreAggregationConfiguration aggEvent, List<HashSet<uint>> eventConfLevels, IEnumerable<uint> confsOfSimpleEvents, out bool isLevelMapUpdated)
        {
            isLevelMapUpdated = false;
            // An aggregation already settled in one level, or present in five or more levels, is
            // not placed again; this bounds how far an aggregation whose sub-events span several
            // levels can spread.
            if (aggEvent.IsAggEventBelongToSingleLevel || aggEvent.NumOfAppearanceInLevels > 4)
                return;
            IEnumerable<uint> lastLevelConfs = confsOfSimpleEvents;
            for (int i = 0; i < eventConfLevels.Count; i++)
            {
                if(CheckIfAggEventBelongToLevel(aggEvent, eventConfLevels[i], lastLevelConfs))
                    isLevelMapUpdated = true;
                // Example: with simple IDs {1,2}, aggregation 10 with sub-events 1 and 2 finds
                // both at level 0, joins it, is marked single and returns. Aggregation 11 with
                // sub-events 10 and 1 joins level 0 through 1, is not single, and goes on.
                if (aggEvent.IsAggEventBelongToSingleLevel)
                    return;
                lastLevelConfs = eventConfLevels[i];
            }
            // Continuing the example, a new level checked against level 0 {10,11} finds sub-event
            // 10 but not 1, so 11 also lands in a new level 1 and has appeared twice.
            IEnumerable<uint> eventsLevelConfs = eventConfLevels[eventConfLevels.Count - 1];
            HashSet<uint> eventLevelsHash = new HashSet<uint>();
            // Adding to an empty set always succeeds, so the candidate level is appended exactly
            // when some sub-event is in the last level.
            if (CheckIfAggEventBelongToLevel(aggEvent, eventLevelsHash, eventsLevelConfs))
            {
                isLevelMapUpdated = true;
                eventConfLevels.Add(eventLevelsHash);
            }   
        }

        /// <summary>
        /// Checks all four sub-event slots against confOfEvents: the aggregation belongs when any
        /// non-null slot is found there, and is complete when every non-null slot is. Only a
        /// belonging aggregation is added to curLevelConfs and has its single-level flag set to the
        /// completeness result. The return value is true only for a new addition, so a repeat visit
        /// reports no change.
        /// </summary>
        private bool CheckIfAggEventBelongToLevel(ExploreAggregationConfiguration aggEvent, HashSet<uint> curLevelConfs, IEnumerable<uint> confOfEvents)
        {
            bool isAggEventContainCompletelyToCurLevel = true, isEventBelongToCurLevel = false;
            bool hasLevelBeenUpdated = false;
            IsAggEventBelongToLevel(aggEvent, aggEvent.EventIdA, confOfEvents, ref isAggEventContainCompletelyToCurLevel, ref isEventBelongToCurLevel);
            IsAggEventBelongToLevel(aggEvent, aggEvent.EventIdB, confOfEvents, ref isAggEventContainCompletelyToCurLevel, ref isEventBelongToCurLevel);
            IsAggEventBelongToLevel(aggEvent, aggEvent.EventIdC, confOfEvents, ref isAggEventContainCompletelyToCurLevel, ref isEventBelongToCurLevel);
            IsAggEventBelongToLevel(aggEvent, aggEvent.EventIdD, confOfEvents, ref isAggEventContainCompletelyToCurLevel, ref isEventBelongToCurLevel);
            if (isEventBelongToCurLevel)
            {
                // NumOfAppearanceInLevels counts only new additions, which is what the cap in
                // AddEventToLevel measures.
                if (curLevelConfs.Add(aggEvent.ConfigurationID))
                {
                    aggEvent.NumOfAppearanceInLevels++;
                    hasLevelBeenUpdated = true;
                }
                if (isAggEventContainCompletelyToCurLevel)
                {
                    aggEvent.IsAggEventBelongToSingleLevel = true;
                }
                else
                {
                    aggEvent.IsAggEventBelongToSingleLevel = false;
                }
            }
            return hasLevelBeenUpdated;
        }

        /// <summary>
        /// A null slot is ignored and changes neither flag; a found slot sets the belong flag, and
        /// a slot not found clears the completeness flag.
        /// </summary>
        private void IsAggEventBelongToLevel(ExploreAggregationConfiguration aggEvent, EventIdentifier eventIdentifier, IEnumerable<uint> confsOfEvents, ref bool isAggEventContainCompletelyToCurLevel, ref bool isEventBelongToCurLevel)
        {
            if (eventIdentifier == null)
                return;
            if (IsAggEventBelongToLevel(eventIdentifier.ConfID, confsOfEvents))
            {
                ExploreEventConfiguration innerEvent;
                // For a duration-limited aggregation, the first slot found in each check (A, then
                // B, C, D) sets MaxEventDuration if it is a simple configuration. Later matches in
                // the same check leave it as is, but each new check can set it again.
                if (!aggEvent.IsNotLimitedByDuration)
                {
                    if (!isEventBelongToCurLevel)
                    {
                        if (this._eventsConfigurations.TryGetValue(eventIdentifier.ConfID, out innerEvent))
                        {
                            // PQSPACE_TICKS durations are used as ticks directly, MICORSECONDS
                            // durations are multiplied by the tick count of 10 ms, and any other
                            // format leaves MaxEventDuration unchanged.
                            if (innerEvent.TimeFormatEnum == EventDetectionTimeFormatEnum.PQSPACE_TICKS)
                            {
                                aggEvent.MaxEventDuration = TelroLor.PQZTimeSpan.FromPQZTicks(innerEvent.MaximumEventDuration);
                            }
                            else if (innerEvent.TimeFormatEnum == EventDetectionTimeFormatEnum.MICORSECONDS)
                            {
                                aggEvent.MaxEventDuration = TelroLor.PQZTimeSpan.FromPQZTicks(innerEvent.MaximumEventDuration * (TelroLor.PQZTimeSpan.FromMilliseconds(10).TicksTelroLor));
                            }
                        }
                    }
                }
                
                isEventBelongToCurLevel = true;
                return;
            }
            isAggEventContainCompletelyToCurLevel = false;
        }

        /// <summary>
        /// Contains is a hash lookup when given a level HashSet and a linear scan when given the
        /// simple-ID list.
        /// </summary>
        private bool IsAggEventBelongToLevel(uint confID, IEnumerable<uint> confsOfEvents)
        {
            if (confsOfEvents.Contains(confID))
                return true;
            return false;
        }
    }
    
}
