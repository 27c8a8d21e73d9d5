/*
 * Answers read-only queries over the event and aggregation configuration dictionaries, and expands
 * a generic event configuration into concrete per-channel, per-feeder or source searches. The two
 * overlap helpers reduce one time-range list to the ranges that touch a second list. The two
 * search entry points filter targets by the configuration's DuplicationTypeFlag and give each
 * target a cloned configuration inside a DataToFind object. They then run
 * BuildMsrPrmWithChannelOrFeederAndSearchForEvents, which puts the target into the parameter names
 * and passes control to the harmonic or regular search. Results come back on those objects and are
 * gathered after every target has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using Common.Logging;
using System.Collections;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using TelroLor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Data.Events;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.DataBase;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Common;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.Common.EventDetectionModule.EventAggregationData;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Server.Managers.HistoryCalc.Enums;
using FENROBEX.Service;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.Managers.EventsDetection
{
    public partial class FENROBEXEventDetectionManager : FENROBEXService
    {
        /// <summary>
        /// Copies into timeRangeContainerOverlaped each whole range of timeRangeToAdd that overlaps
        /// at least one range of timeRangeForOverlapCheck; the intersection itself is not computed.
        /// Both sides are walked once, like a merge, with currentIdx only moving forward, so the
        /// method relies on both lists being ordered by time. timeRangeForOverlapCheck must hold at
        /// least one range, because index 0 is read before any bounds check.
        /// </summary>
        public static void GetOverlapTimeRange(TimeRangeContainer timeRangeToAdd, TimeRangeContainer timeRangeContainerOverlaped,
                                                        List<Tuple<long, long>> timeRangeForOverlapCheck)
        {

            // Position in the check list, kept across outer iterations so that check ranges
            // already passed are never visited again.
            int currentIdx = 0;
            for (int i = 0; i < timeRangeToAdd.StartTimeList.Count; i++)
            {
                long startTimeOfCurrentRange = timeRangeForOverlapCheck[currentIdx].Item1;
                // Quick skip: a range that ends at or before the current check range's start
                // cannot touch it or any later one. Example: to-add (0,5) against check (10,20) is
                // skipped since 5 <= 10.
                if (timeRangeToAdd.EndTimeList[i] <= startTimeOfCurrentRange)
                {
                    continue;
                }
                long endTimeOfCurrentRange;
                long startTime = timeRangeToAdd.StartTimeList[i];
                long endTime = timeRangeToAdd.EndTimeList[i];

                // Advances past check ranges that end at or before startTime; given the ordering,
                // those cannot overlap this or any later to-add range either.
                for (; currentIdx < timeRangeForOverlapCheck.Count; currentIdx++)
                {
                    startTimeOfCurrentRange = timeRangeForOverlapCheck[currentIdx].Item1;
                    endTimeOfCurrentRange = timeRangeForOverlapCheck[currentIdx].Item2;
                    // Half-open overlap test, so ranges that only share an endpoint do not
                    // overlap: (10,20) against (20,30) fails on 20 < 20. On a match currentIdx
                    // stays put, because the next to-add range may overlap the same check range.
                    if (startTime < endTimeOfCurrentRange && startTimeOfCurrentRange < endTime)
                    {
                        timeRangeContainerOverlaped.AddTimeRange(startTime,endTime);
                        break;
                    }
                    // The check range starts at or after this range ends: no overlap now, but it
                    // may overlap a later to-add range, so the walk stays on it.
                    if (endTime <= startTimeOfCurrentRange)
                    {
                        break;
                    }
                }
                // The check list ran out, so no remaining to-add range can overlap. Trace: to-add
                // [(0,5),(8,12),(25,30)], check [(10,20)]: (0,5) is skipped, (8,12) is added, and
                // (25,30) moves currentIdx to 1 and ends the method with only (8,12) added.
                if (currentIdx == timeRangeForOverlapCheck.Count)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Same merge walk as the overload above with the input types swapped: the candidate ranges
        /// are tuples and the reference ranges come from the container's parallel StartTimeList and
        /// EndTimeList. The same ordering assumption applies, and the check container must not be
        /// empty.
        /// </summary>
        public static void GetOverlapTimeRange(List<Tuple<long, long>> timeRangeToAdd, TimeRangeContainer timeRangeContainerOverlaped,
                                                        TimeRangeContainer timeRangeForOverlapCheck)
        {

            int currentIdx = 0;
            for (int i = 0; i < timeRangeToAdd.Count; i++)
            {
                long startTimeOfCurrentRange = timeRangeForOverlapCheck.StartTimeList[currentIdx];
                if (timeRangeToAdd[i].Item2 <= startTimeOfCurrentRange)
                {
                    continue;
                }
                long endTimeOfCurrentRange;
                long startTime = timeRangeToAdd[i].Item1;
                long endTime = timeRangeToAdd[i].Item2;

                for (; currentIdx < timeRangeForOverlapCheck.StartTimeList.Count; currentIdx++)
                {
                    startTimeOfCurrentRange = timeRangeForOverlapCheck.StartTimeList[currentIdx];
                    endTimeOfCurrentRange = timeRangeForOverlapCheck.EndTimeList[currentIdx];
                    if (startTime < endTimeOfCurrentRange && startTimeOfCurrentRange < endTime)
                    {
                        timeRangeContainerOverlaped.AddTimeRange(startTime, endTime);
                        break;
                    }
                    if (endTime <= startTimeOfCurrentRange)
                    {
                        break;
                    }
                }
                if (currentIdx == timeRangeForOverlapCheck.StartTimeList.Count)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns one '&amp;'-separated record per configured item: ID, description, class or
        /// type, a source marker, and the shared flag. Event configurations come first with marker
        /// 0, then aggregation configurations with marker 1. Example: event 7 with description D
        /// gives "7&amp;D&amp;&lt;class&gt;&amp;0&amp;False", since bool.ToString yields True or
        /// False.
        /// </summary>
        public List<string> GetEventsIdAndName()
        {
            List<string> idsAndNames = new List<string>();
            // Both dictionaries are read under one read lock so that the list reflects a single
            // configuration state; the finally block releases the lock even when building a record
            // throws.
            _eventConfigurationLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, ExploreEventConfiguration> eventConfigurationExId in _eventsConfigurations)
                {
                    string idAndName = eventConfigurationExId.Key.ToString() + '&' + eventConfigurationExId.Value.EventDesc + "&" 
                                        + eventConfigurationExId.Value.EventClassType.ToString() + "&" + ((byte)0).ToString() + "&"
                                        + eventConfigurationExId.Value.IsSharedEvent.ToString();
                    idsAndNames.Add(idAndName);
                }
                // Aggregation records put EventType in the third field and carry marker 1, which
                // lets a reader tell them apart from event records that share an ID.
                foreach (KeyValuePair<uint, ExploreAggregationConfiguration> aggregationExId in _eventsAggregationConfigurations)
                {
                    string idAndName = aggregationExId.Key.ToString() + '&' + aggregationExId.Value.EventDesc + '&'
                                        + aggregationExId.Value.EventType.ToString() + "&" + ((byte)1).ToString() + "&" 
                                        + aggregationExId.Value.IsSharedEvent.ToString();
                    idsAndNames.Add(idAndName);
                }
            }
            finally
            {
                _eventConfigurationLock.ExitReadLock();
            }
            return idsAndNames; 
        }

        /// <summary>
        /// Returns the description of the event configuration, or an empty string when the ID is
        /// unknown; aggregation configurations are not searched.
        /// </summary>
        public string GetEventsNameFromID(uint eventID)
        {
            string eventName = string.Empty;
            _eventConfigurationLock.EnterReadLock();
            try
            {
                ExploreEventConfiguration exploreEventConfiguration;
                if (_eventsConfigurations.TryGetValue(eventID, out exploreEventConfiguration))
                {
                    eventName = exploreEventConfiguration.EventDesc;
                }
            }
            finally
            {
                _eventConfigurationLock.ExitReadLock();
            }

            return eventName;
        }

        /// <summary>
        /// Serializes, through PQZxmlWriter, one EventConfigurationStruct per event configuration
        /// with its ID, description and the parameters needed to start detection. A configuration
        /// whose parameter fails to build is logged and left out, so the XML can list fewer events
        /// than are configured.
        /// </summary>
        public string GetSupportedEventsStruct()
        {
            List<EventConfigurationStruct> eventImportList = new List<EventConfigurationStruct>();
            _eventConfigurationLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, ExploreEventConfiguration> cfg in _eventsConfigurations)
                {
                    try
                    {
                        var eventId = cfg.Key;
                        var eventName = cfg.Value.EventDesc;

                        List<MeasurementParameterBase> startRequiredParameters = new List<MeasurementParameterBase>();
                        // The default is the pre-detection parameter name as written. When the
                        // start-detection name contains the phase placeholder '#', that
                        // start-detection name with '#' replaced by 1 is used instead, giving its
                        // phase-1 form.
                        var onePhase = cfg.Value.StartEventPreDetection.DefinedMsrPrm;

                        if (cfg.Value.StartEventDetection.DefinedMsrPrm.Contains("#"))
                        {
                            onePhase = cfg.Value.StartEventDetection.DefinedMsrPrm.Replace("#", "1");
                        }

                        var phase1InStartDetector =
                            MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(onePhase,
                                                                        FENROBEXType.REAL4, null, true);

                        startRequiredParameters.Add(phase1InStartDetector);

                        // The pre-detection reference parameter, when present, is listed as a
                        // second requirement for the same event.
                        if (cfg.Value.StartEventPreDetection.RefMsrPrm != null)
                        {
                            startRequiredParameters.Add(cfg.Value.StartEventPreDetection.RefMsrPrm);
                        }

                        EventConfigurationStruct eventConf = new EventConfigurationStruct(eventId, eventName, startRequiredParameters);

                        eventImportList.Add(eventConf);
                    }

                    catch (Exception exp)
                    {
                        WriteMessageLog(exp.ToString(), EventLogEntryType.Error);
                    }
                }
            }
            finally
            {
                _eventConfigurationLock.ExitReadLock();
            }
            // Serialization runs after the lock is released and uses only the list collected under
            // it.
            string EventConfigurationStructXml = PQZxmlWriter.WriteEventConfigurationStruct(eventImportList, false);

            return EventConfigurationStructXml;
        }

        /// <summary>
        /// Returns, for each requested ID found in the event configurations, the phase-1
        /// pre-detection parameter followed by its reference parameter when one exists. Unknown IDs
        /// are skipped and repeated IDs add their parameters again, so the result order follows
        /// eventsIds.
        /// </summary>
        public List<MeasurementParameterBase> GetParametersOfEvents(List<uint> eventsIds)
        {
            List<MeasurementParameterBase> measurementList = new List<MeasurementParameterBase>();

            foreach (uint id in eventsIds)
            {
                ExploreEventConfiguration exploreEventConfiguration;

                if (_eventsConfigurations.TryGetValue(id, out exploreEventConfiguration))
                {
                    var onePhase = exploreEventConfiguration.StartEventPreDetection.DefinedMsrPrm;

                    // Here both the check and the replacement use the pre-detection name, so a
                    // name with '#' becomes its phase-1 form.
                    if (exploreEventConfiguration.StartEventPreDetection.DefinedMsrPrm.Contains("#"))
                    {
                        onePhase = exploreEventConfiguration.StartEventPreDetection.DefinedMsrPrm.Replace("#", "1");
                    }

                    measurementList.Add(MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(onePhase,
                                                                                                                FENROBEXType.REAL4,
                                                                                                                null,
                                                                                                                true));

                    if (exploreEventConfiguration.StartEventPreDetection.RefMsrPrm != null)
                    {
                        measurementList.Add(exploreEventConfiguration.StartEventPreDetection.RefMsrPrm);
                    }
                }
            }

            return measurementList;
        }

        /// <summary>
        /// Groups the requested IDs by their configured EventClass. IDs without a configuration are
        /// dropped, an ID repeated in the input appears repeatedly in its class list, and only
        /// classes that occur get a key.
        /// </summary>
        public Dictionary<EventClass, List<uint>> GetEventsClassMapping(List<uint> eventsID)
        {
            ExploreEventConfiguration confData;
            List<uint> eventsList;
            Dictionary<EventClass, List<uint>> eventToClassMapping = new Dictionary<EventClass, List<uint>>();

            _eventConfigurationLock.EnterReadLock();
            try
            {
                foreach (uint id in eventsID)
                {
                    if (_eventsConfigurations.TryGetValue(id, out confData))
                    {
                        EventClass eventClassType = confData.EventClassType;

                        // Creates the class list on first use and stores that same reference in
                        // the dictionary, so later adds through eventsList land in the map.
                        if (!eventToClassMapping.TryGetValue(eventClassType, out eventsList))
                        {
                            eventsList = new List<uint>();
                            eventToClassMapping.Add(eventClassType, eventsList);
                        }

                        eventsList.Add(id);
                    }
                }

            }
            finally
            {
                _eventConfigurationLock.ExitReadLock();
            }

            return eventToClassMapping;
        }

        /// <summary>
        /// Maps each requested, configured ID to its class. The indexer assignment makes a repeated
        /// ID overwrite the same entry, where Add would throw.
        /// </summary>
        public Dictionary<uint, EventClass> GetEventsClassMappingByConfID(IEnumerable<uint> eventsID)
        {
            Dictionary<uint, EventClass> eventToClassMapping = new Dictionary<uint, EventClass>();
            _eventConfigurationLock.EnterReadLock();
            try
            {
                ExploreEventConfiguration confData;
                foreach (uint id in eventsID)
                {
                    if (_eventsConfigurations.TryGetValue(id, out confData))
                    {
                        eventToClassMapping[id] = confData.EventClassType;
                    }
                }

            }
            finally
            {
                _eventConfigurationLock.ExitReadLock();
            }
            return eventToClassMapping;
        }
        /// <summary>
        /// Groups every configured event ID by class without filtering; aggregation configurations
        /// are not included.
        /// </summary>
        public Dictionary<EventClass, List<uint>> GetEventsClassMapping()
        {
            Dictionary<EventClass, List<uint>> eventToClassMapping = new Dictionary<EventClass, List<uint>>();
            List<uint> eventsList;

            _eventConfigurationLock.EnterReadLock();
            try
            {
                foreach (KeyValuePair<uint, ExploreEventConfiguration> eventConfig in _eventsConfigurations)
                {
                    uint eventID = eventConfig.Key;
                    EventClass eventClassType = eventConfig.Value.EventClassType;

                    if (!eventToClassMapping.TryGetValue(eventClassType, out eventsList))
                    {
                        eventsList = new List<uint>();
                        eventToClassMapping.Add(eventClassType, eventsList);
                    }

                    eventsList.Add(eventID);
                }

            }
            finally
            {
                _eventConfigurationLock.ExitReadLock();
            }

            return eventToClassMapping;
        }

        public bool isEventIDIsConfigurable(uint eventID)
        {
            return _eventsConfigurations.ContainsKey(eventID);
        }

        /// <summary>
        /// Looks up the stored value for one configuration key of an event. Returns null when the
        /// event number is unknown or when that event has no entry for the key, because TryGetValue
        /// writes the default, null, into conf on a miss.
        /// </summary>
        public ConfigurationParameterAndValue GetEventConfiguration(EventConfiguration config)
        {
            ConfigurationParameterAndValue conf = null;

            ExploreEventConfiguration eventData;
            if (_eventsConfigurations.TryGetValue(config.EventNumber, out eventData))
            {
                eventData.Configurations.TryGetValue(config, out conf);
            }

            return conf;
        }

        /// <summary>
        /// Runs one event configuration against every channel in channelMap that passes the
        /// DuplicationTypeFlag filter, one at a time in dictionary order. Every accepted channel
        /// gets its own DataToFindEventInChannel that shares the same
        /// msrPointToCalculationEventDetailsMap reference and holds a clone of the configuration.
        /// Events are appended to eventList only after all channels have run, and a non-OK status
        /// from any channel throws.
        /// </summary>
        private static void SearchEventForChannelMsrPrm(
            FENROBEXLocalComponent comp,
            bool isNewInTimeCalcRecordExist,
            PQZDateTime startTimeDate,
            PQZDateTime endTimeDate,
            Dictionary<uint, ChannelTypeEnum> channelMap,
            ExploreEventConfiguration exploreEventConfiguration,
            bool isRunRMSEvenWithoutSummaryPushMode,
            ref Dictionary<MeasurePoint, CalculationEventDetails> msrPointToCalculationEventDetailsMap,
            ref List<EventBase> eventList,
            ref bool isCanRemoveAllCalcRecordsOfEvents,
            CalcHistoricalSourceTypeEnum calcType)
        {
            DataToFindEventInChannel dataToFindEvent;
            int eventSearchRequestID = -1;
            List<DataToFindEventInChannel> dataToFindList = new List<DataToFindEventInChannel>();
            foreach (KeyValuePair<uint, ChannelTypeEnum> channel in channelMap)
            {
                eventSearchRequestID++;
                uint channelID = channel.Key;
                ChannelTypeEnum channelType = channel.Value;

                try
                {
                    // Each case ends in continue to skip the channel or in break to accept it;
                    // flags without a case here accept every channel.
                    switch (exploreEventConfiguration.DuplicationTypeFlag)
                    {
                        //if it's regular channel.
                        case DuplicationFlagEnum.DuplicationAllRegular:
                            // Q channels take part only when the start-detection parameter name
                            // contains FREQ.
                            if (channelType == ChannelTypeEnum.Q && !exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Contains("FREQ"))
                            {
                                continue;
                            }
                            break;
                        case DuplicationFlagEnum.DuplicationAllSynthetic:
                            if (channelType != ChannelTypeEnum.V)
                            {
                                continue;
                            }
                            break;
                        case DuplicationFlagEnum.DuplicationAllDerived:
                            if (channelType != ChannelTypeEnum.C)
                            {
                                continue;
                            }
                            break;
                        //if channel id >= low Range and channel id <= high Range
                        case DuplicationFlagEnum.DuplicationIDChannelRange:
                            // Inclusive range: with Low 3 and High 5, channels 3, 4 and 5 are
                            // kept, while 2 and 6 are skipped.
                            if (exploreEventConfiguration.LowDuplicationRange > channelID ||
                                exploreEventConfiguration.HighDuplicationRange < channelID)
                            {
                                continue;
                            }
                            break;

                        case DuplicationFlagEnum.DuplicationAllRegularNotNuturalOrDC:
                            // The tag is read as of endTimeDate, so a tag that changes inside the
                            // search window is judged by its value at the end.
                            if (IsChannelNeutralOrDC(comp, endTimeDate, channelID))
                            {
                                continue;
                            }

                            if (channelType == ChannelTypeEnum.Q && !exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Contains("FREQ"))
                            {
                                continue;
                            }
                            break;

                        case DuplicationFlagEnum.DuplicationAllRegularVoltNotNuturalOrDC:
                            if (channelType != ChannelTypeEnum.V || IsChannelNeutralOrDC(comp, endTimeDate, channelID))
                            {
                                continue;
                            }
                            break;

                        case DuplicationFlagEnum.DuplicationAllRegularVoltAndRMSCNotNuturalOrDC:
                            // Keeps V, C and RMSC channels whose tag is not neutral or DC.
                            if ((channelType != ChannelTypeEnum.V && channelType != ChannelTypeEnum.C && channelType != ChannelTypeEnum.RMSC)
                                || IsChannelNeutralOrDC(comp, endTimeDate, channelID))
                            {
                                continue;
                            }
                            break;

                        case DuplicationFlagEnum.DuplicationAllRegularCurrNotNuturalOrDC:
                            if (channelType != ChannelTypeEnum.C || IsChannelNeutralOrDC(comp, endTimeDate, channelID))
                            {
                                continue;
                            }
                            break;

                        case DuplicationFlagEnum.DuplicationIDChannelRangeAndNotNuturalOrDC:
                            if (exploreEventConfiguration.LowDuplicationRange > channelID ||
                                exploreEventConfiguration.HighDuplicationRange < channelID ||
                                IsChannelNeutralOrDC(comp, endTimeDate, channelID))
                            {
                                continue;
                            }
                            break;
                    }
                }
                catch (Exception)
                {
                    // A failure while filtering, such as an unexpected tag value type in
                    // IsChannelNeutralOrDC, skips only this channel instead of ending the whole
                    // search.
                    continue;
                }

                // IsCanRemoveAllCalcRecordsOfEvents starts true, and the build step overwrites it
                // with the search result for this channel.
                dataToFindEvent = new DataToFindEventInChannel
                {
                    Comp = comp,
                    IsNewInTimeCalcRecordExist = isNewInTimeCalcRecordExist,
                    StartTimeDate = startTimeDate,
                    EndTimeDate = endTimeDate,
                    MsrPointToCalculationEventDetailsMap = msrPointToCalculationEventDetailsMap,
                    ChannelID = channelID,
                    IsCanRemoveAllCalcRecordsOfEvents = true,
                };

                // Each channel gets its own configuration clone because the build step passes this
                // object's stages to the reference-parameter and search helpers; the original
                // stays shared across channels.
                dataToFindEvent.EventConfiguration = exploreEventConfiguration.Clone();
                dataToFindList.Add(dataToFindEvent);
                // The search runs here right away and fills EventList and SearchEventStatus on
                // dataToFindEvent before the next channel is considered.
                BuildMsrPrmWithChannelOrFeederAndSearchForEvents(dataToFindEvent, isRunRMSEvenWithoutSummaryPushMode, calcType);
            }

            // Gathers results in channel order. The first failed status throws an ErrorException
            // with an empty message, and by then the events of earlier channels are already in
            // eventList.
            for (int dataNum = 0; dataNum < dataToFindList.Count; dataNum++)
            {
                if (dataToFindList[dataNum].SearchEventStatus == PQZStatus.OK)
                {
                    eventList.AddRange(dataToFindList[dataNum].EventList);
                }
                else
                {
                    throw new ErrorException(dataToFindList[dataNum].SearchEventStatus, "");
                }
            }
        }

        /// <summary>
        /// Feeder counterpart of the channel search. When the start-detection name has no SRC_#
        /// placeholder, each feeder key in feederToTopology that passes the filter is searched with
        /// its network ID; otherwise one source-level search runs with feeder and network 0.
        /// Results are gathered, and failures thrown, as in the channel search.
        /// </summary>
        private static void SearchEventForFeederMsrPrm(
            FENROBEXLocalComponent comp,
            bool isNewInTimeCalcRecordExist,
            PQZDateTime startTimeDate,
            PQZDateTime endTimeDate,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetwork,
            ExploreEventConfiguration exploreEventConfiguration,
            bool isRunRMSEvenWithoutSummaryPushMode,
            ref Dictionary<MeasurePoint, CalculationEventDetails> msrPointToCalculationEventDetailsMap,
            ref List<EventBase> eventList,
            ref bool isCanRemoveAllCalcRecordsOfEvents,
            CalcHistoricalSourceTypeEnum calcType)
        {
            DataToFindInFeeder dataToFindEvent;
            int eventSearchRequestID = -1;
            List<DataToFindInFeeder> dataToFindList = new List<DataToFindInFeeder>();



            if (!exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Contains("SRC_#"))
            {

                foreach (var feeder in feederToTopology)
                {
                    eventSearchRequestID++;
                    uint feederID = feeder.Key;
                    try
                    {
                        // Only the range and neutral/DC flags filter feeders. The channel-type
                        // flags have no case here, so under them every feeder is searched.
                        switch (exploreEventConfiguration.DuplicationTypeFlag)
                        {
                            //if feeder id >= low Range and feeder id <= high Range
                            case DuplicationFlagEnum.DuplicationIDChannelRange:
                                if (exploreEventConfiguration.LowDuplicationRange > feederID ||
                                    exploreEventConfiguration.HighDuplicationRange < feederID)
                                {
                                    continue;
                                }
                                break;

                            case DuplicationFlagEnum.DuplicationAllRegularNotNuturalOrDC:
                                // The neutral/DC check needs a concrete feeder parameter, so
                                // _FEEDER_# in the start-detection name is replaced by this
                                // feeder; feeder 12 gives _FEEDER_12.
                                string startDetectMsrPrmWithFeederID =
                                    exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Replace("_FEEDER_#", ("_FEEDER_" + feederID.ToString()));

                                if (IsFeederNeutralOrDC(comp, startDetectMsrPrmWithFeederID))
                                {
                                    continue;
                                }
                                break;

                            case DuplicationFlagEnum.DuplicationIDChannelRangeAndNotNuturalOrDC:
                                if (exploreEventConfiguration.LowDuplicationRange > feederID ||
                                    exploreEventConfiguration.HighDuplicationRange < feederID)
                                {
                                    continue;
                                }
                                string startDetectMsrPrmWithRelativeFeederID =
                                    exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Replace("_FEEDER_#", ("_FEEDER_" + feederID.ToString()));

                                if (IsFeederNeutralOrDC(comp, startDetectMsrPrmWithRelativeFeederID))
                                {
                                    continue;
                                }
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        // A failure while building or checking the feeder parameter skips only
                        // that feeder.
                        continue;
                    }

                    uint networkID = 0;
                    // A feeder missing from feederToNetwork gets network 0, since TryGetValue
                    // writes the default on a miss.
                    feederToNetwork.TryGetValue(feederID, out networkID);

                    dataToFindEvent = new DataToFindInFeeder
                    {
                        Comp = comp,
                        IsNewInTimeCalcRecordExist = isNewInTimeCalcRecordExist,
                        StartTimeDate = startTimeDate,
                        EndTimeDate = endTimeDate,
                        MsrPointToCalculationEventDetailsMap = msrPointToCalculationEventDetailsMap,
                        FeederID = feederID,
                        NetworkID = networkID,
                        IsCanRemoveAllCalcRecordsOfEvents = true,
                    };

                    dataToFindEvent.EventConfiguration = exploreEventConfiguration.Clone();
                    dataToFindList.Add(dataToFindEvent);
                    BuildMsrPrmWithChannelOrFeederAndSearchForEvents(dataToFindEvent, isRunRMSEvenWithoutSummaryPushMode, calcType);
                }
            }
            else
            {
                // Source-level configuration: a single search with feeder 0, whose build step
                // substitutes _SRC_1 and creates a measure point for source 1.
                var feederID = 0u;
                dataToFindEvent = new DataToFindInFeeder
                {
                    Comp = comp,
                    IsNewInTimeCalcRecordExist = isNewInTimeCalcRecordExist,
                    StartTimeDate = startTimeDate,
                    EndTimeDate = endTimeDate,
                    MsrPointToCalculationEventDetailsMap = msrPointToCalculationEventDetailsMap,
                    FeederID = feederID,
                    NetworkID = 0,
                    IsCanRemoveAllCalcRecordsOfEvents = true,
                };

                dataToFindEvent.EventConfiguration = exploreEventConfiguration.Clone();
                dataToFindList.Add(dataToFindEvent);
                BuildMsrPrmWithChannelOrFeederAndSearchForEvents(dataToFindEvent, isRunRMSEvenWithoutSummaryPushMode, calcType);
            }
            

            // Same gathering as the channel search: events in feeder order, with an ErrorException
            // on the first non-OK status after earlier events were added.
            for (int dataNum = 0; dataNum < dataToFindList.Count; dataNum++)
            {
                if (dataToFindList[dataNum].SearchEventStatus == PQZStatus.OK)
                {
                    eventList.AddRange(dataToFindList[dataNum].EventList);
                }
                else
                {
                    throw new ErrorException(dataToFindList[dataNum].SearchEventStatus, "");
                }
            }
        }

        /// <summary>
        /// Reads the channel's STD_TAG configuration over the one-tick window that ends at
        /// endTimeDate and reports whether the last entry marks the channel Neutral, L, PositiveDC
        /// or NegativeDC. No configuration, an empty list, a null value or NoValue all count as not
        /// neutral, so the channel stays eligible.
        /// </summary>
        private static bool IsChannelNeutralOrDC(FENROBEXLocalComponent comp, PQZDateTime endTimeDate, uint channelID)
        {
            IDConfigurationsSortedByTime<BaseValue> channelTagConfigs = comp.GetChannelConfigurationByTime(channelID, StandardConfigurationEnum.STD_TAG, FENROBEXType.REAL4, endTimeDate.TicksTelroLor - 1, endTimeDate.TicksTelroLor);
            if (channelTagConfigs != null)
            {
                if (channelTagConfigs.ConfigurationsList.Count == 0)
                {
                    return false;
                }
                var lastTag = channelTagConfigs.ConfigurationsList.Last();
                if (lastTag.Value == null || lastTag.Value is NoValue)
                {
                    return false;
                }

                // The tag is expected as a byte value. A value of any other type makes this cast
                // throw, and the callers' catch turns that into skipping the channel.
                TagConfigEnum tagConfig = (TagConfigEnum)((FENROBEXValue<byte>)lastTag.Value).Value;
                if (tagConfig == TagConfigEnum.Neutral || tagConfig == TagConfigEnum.L || tagConfig == TagConfigEnum.PositiveDC || tagConfig == TagConfigEnum.NegativeDC)
                {
                    return true;
                }
                return false;

            }
            return false;
        }

        /// <summary>
        /// Decides from the phase of the parsed feeder parameter whether the feeder is excluded. A
        /// name that does not parse to a NetworkFeederMeasurementParameter also returns true, so
        /// such feeders are skipped rather than searched.
        /// </summary>
        private static bool IsFeederNeutralOrDC(FENROBEXLocalComponent comp, string startDetectMsrPrmWithFeederID)
        {
            var netMsrPrm = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(startDetectMsrPrmWithFeederID,
                                                                       FENROBEXType.REAL4, null, true) as
                                                                                           NetworkFeederMeasurementParameter;
            if (netMsrPrm == null)
            {
                return true;
            }
            // The ELN, PN, POS and DC phases exclude the feeder; every other phase keeps it.
            switch (netMsrPrm.Phase)
            {
                case PhaseMeasurementEnum.ELN:
                case PhaseMeasurementEnum.PN:
                case PhaseMeasurementEnum.POS:
                case PhaseMeasurementEnum.DC:

                    return true;
            }
            return false;
        }
        /// <summary>
        /// Turns the cloned generic configuration into concrete measurement parameters for one
        /// target and runs the search. The argument's runtime type picks the target:
        /// DataToFindEventInChannel means a channel, and otherwise the argument is treated as
        /// DataToFindInFeeder, where the start-detection name decides between feeder and source.
        /// The event list, status and record-removal flag are written back to the argument.
        /// </summary>
        private static void BuildMsrPrmWithChannelOrFeederAndSearchForEvents(DataToFindForEventDetection eventSearchDataInfo,
                                                                            bool isRunRMSEvenWithoutSummaryPushMode,
                                                                            CalcHistoricalSourceTypeEnum calcType)
        {
            PQZDateTime startTimeDate = eventSearchDataInfo.StartTimeDate;
            PQZDateTime endTimeDate = eventSearchDataInfo.EndTimeDate;


            ExploreEventConfiguration exploreEventConfiguration = eventSearchDataInfo.EventConfiguration;

            var comp = eventSearchDataInfo.Comp;

            bool isNewInTimeCalcRecordExist = eventSearchDataInfo.IsNewInTimeCalcRecordExist;
            Dictionary<MeasurePoint, CalculationEventDetails> msrPointToCalculationEventDetailsMap = eventSearchDataInfo.MsrPointToCalculationEventDetailsMap;

            string startEventDetectMsrPrm = null;
            string endEventDetectMsrPrm = null;
            string startEventPreDetectMsrPrm = null;

            string currentStartEventDetectMsrPrm = null;
            string currentEndEventDetectMsrPrm = null;
            string currentEndEventPreDetectMsrPrm = null;
            string channelOrFeederDefintion = null;
            string channelOrFeederDefintionGeneric = null;
            uint channelID = 0;

            MeasurePoint href = null;

            DataToFindEventInChannel dataToFindEventChannel = eventSearchDataInfo as DataToFindEventInChannel;
            // Channel target: the placeholder _CH_# becomes _CH_<id>, such as _CH_4 for channel 4,
            // and the measure point carries only the channel ID and the configuration ID.
            if (dataToFindEventChannel != null)
            {
                channelID = dataToFindEventChannel.ChannelID;
                channelOrFeederDefintion = "_CH_" + channelID.ToString();
                channelOrFeederDefintionGeneric = "_CH_#";

                href = new MeasurePoint(0, 0, 0, channelID, PhaseMeasurementEnum.Invalid, exploreEventConfiguration.ConfigID);
            }
            else
            {

                // Direct cast: an argument of any type other than the two handled ones throws
                // InvalidCastException here.
                DataToFindInFeeder dataToFindEventFeeder = (DataToFindInFeeder)eventSearchDataInfo;
                //if its regular feeder
                if (!exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Contains("SRC_#"))
                {
                    uint feederID = dataToFindEventFeeder.FeederID;
                    uint netID = dataToFindEventFeeder.NetworkID;
                    channelOrFeederDefintion = "_FEEDER_" + feederID.ToString();
                    channelOrFeederDefintionGeneric = "_FEEDER_#";
                    href = new MeasurePoint(0, netID, feederID, 0, PhaseMeasurementEnum.Invalid, exploreEventConfiguration.ConfigID);
                }
                else // else its summary (source)
                {
                    // Source target: the placeholder is always replaced with source 1, and the
                    // measure point's first value is 1 with network, feeder and channel set to 0.
                    channelOrFeederDefintion = "_SRC_" + 1.ToString();
                    channelOrFeederDefintionGeneric = "_SRC_#";
                    href = new MeasurePoint(1, 0, 0, 0, PhaseMeasurementEnum.Invalid, exploreEventConfiguration.ConfigID);
                }

            }

            startEventDetectMsrPrm = exploreEventConfiguration.StartEventDetection.DefinedMsrPrm;
            endEventDetectMsrPrm = exploreEventConfiguration.EndEventDetection.DefinedMsrPrm;
            startEventPreDetectMsrPrm = exploreEventConfiguration.StartEventPreDetection.DefinedMsrPrm;

            // String.Replace substitutes every occurrence of the placeholder, so a name that
            // mentions the target twice is fully resolved, and names without the placeholder pass
            // through unchanged.
            currentStartEventDetectMsrPrm = startEventDetectMsrPrm.Replace(channelOrFeederDefintionGeneric, channelOrFeederDefintion);
            currentEndEventDetectMsrPrm = endEventDetectMsrPrm.Replace(channelOrFeederDefintionGeneric, channelOrFeederDefintion);

            // The pre-detection name is optional; when it is absent, no pre-detection parameter is
            // built and null is passed on.
            if (startEventPreDetectMsrPrm != null)
            {
                currentEndEventPreDetectMsrPrm = startEventPreDetectMsrPrm.Replace(channelOrFeederDefintionGeneric, channelOrFeederDefintion);
            }
            //update reference measurment if exist
            if (exploreEventConfiguration.StartEventPreDetection.RefMsrPrm != null)
            {
                BuildRefMsrPrm(href.ChannelID, href.FeederID, href.NetworkID, exploreEventConfiguration.StartEventPreDetection);

            }

            if (exploreEventConfiguration.StartEventDetection.RefMsrPrm != null)
            {

                BuildRefMsrPrm(href.ChannelID, href.FeederID, href.NetworkID, exploreEventConfiguration.StartEventDetection);

            }

            if (exploreEventConfiguration.EndEventDetection.RefMsrPrm != null)
            {
                BuildRefMsrPrm(href.ChannelID, href.FeederID, href.NetworkID, exploreEventConfiguration.EndEventDetection);
            }
            List<MeasurementParameterBase> cancelEventOnePhaseDetectMsrPrmList = null;
            // Cancel conditions are optional: the list stays null when there are none, and each
            // entry's name gets the same placeholder substitution as the start and end names.
            if (exploreEventConfiguration.CancelEventList != null && exploreEventConfiguration.CancelEventList.Count > 0)
            {
                cancelEventOnePhaseDetectMsrPrmList = new List<MeasurementParameterBase>();
                for (int i = 0; i < exploreEventConfiguration.CancelEventList.Count; i++)
                {
                    var currentCancelEventMsrPrm = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(exploreEventConfiguration.CancelEventList[i].DefinedMsrPrm.Replace(channelOrFeederDefintionGeneric, channelOrFeederDefintion),
                                                                                                                        FENROBEXType.REAL4, null, true);
                    if (exploreEventConfiguration.CancelEventList[i].RefMsrPrm != null)
                    {
                        //update reference measurment if exist
                        BuildRefMsrPrm(href.ChannelID, href.FeederID, href.NetworkID, exploreEventConfiguration.CancelEventList[i]);
                    }
                    cancelEventOnePhaseDetectMsrPrmList.Add(currentCancelEventMsrPrm);
                }
            }

            // The start and end parameters are built without phase splitting from the substituted
            // names; the start parameter decides which search path runs.
            MeasurementParameterBase currentStartSearchEventMsrPrm = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(currentStartEventDetectMsrPrm,
                                                                                                                                         FENROBEXType.REAL4, null, true);
            MeasurementParameterBase currentEndSearchEventMsrPrm = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(currentEndEventDetectMsrPrm,
                                                                                                                                         FENROBEXType.REAL4, null, true);
            MeasurementParameterBase currentEndPreSearchEventMsrPrm = null;
            if (startEventPreDetectMsrPrm != null)
            {
                currentEndPreSearchEventMsrPrm = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(currentEndEventPreDetectMsrPrm,
                                                                                                                          FENROBEXType.REAL4, null, true);
            }
            List<EventBase> eventList = new List<EventBase>();
            PQZStatus searchEventStatus = PQZStatus.OK;


            // Starts true and is passed by ref, so the chosen search can clear it.
            bool isAllEventShouldBeRemove = true;
            // Harmonic start parameters go to the harmonic search, which receives every built
            // parameter directly. Otherwise the built parameters go to
            // UpdateSpecificRegularMsrPrmForEventDetections together with the configuration, and
            // that call comes before SearchEvent, which receives only the configuration and the
            // measure point.
            if (currentStartSearchEventMsrPrm.IsHarmonicParameter)
            {
                SearchEventsForHarmonicMsrPrm(comp, exploreEventConfiguration, isNewInTimeCalcRecordExist, startTimeDate, endTimeDate,
                                                href, currentStartSearchEventMsrPrm, currentEndSearchEventMsrPrm, cancelEventOnePhaseDetectMsrPrmList, currentEndPreSearchEventMsrPrm, isRunRMSEvenWithoutSummaryPushMode,
                                                ref searchEventStatus, ref msrPointToCalculationEventDetailsMap, ref eventList, ref isAllEventShouldBeRemove, calcType);
            }
            else
            {
                UpdateSpecificRegularMsrPrmForEventDetections(exploreEventConfiguration, currentStartSearchEventMsrPrm, currentEndSearchEventMsrPrm, cancelEventOnePhaseDetectMsrPrmList, currentEndPreSearchEventMsrPrm);
                SearchEvent(comp, exploreEventConfiguration, isNewInTimeCalcRecordExist, startTimeDate, endTimeDate,
                                                href, isRunRMSEvenWithoutSummaryPushMode,
                                                ref searchEventStatus, ref msrPointToCalculationEventDetailsMap, ref eventList, ref isAllEventShouldBeRemove, calcType);
            }

            // Results go back on the argument object, and the callers check SearchEventStatus
            // before they take EventList.
            eventSearchDataInfo.IsCanRemoveAllCalcRecordsOfEvents = isAllEventShouldBeRemove;
            eventSearchDataInfo.EventList = eventList;
            eventSearchDataInfo.SearchEventStatus = searchEventStatus;
        }

    }
}
