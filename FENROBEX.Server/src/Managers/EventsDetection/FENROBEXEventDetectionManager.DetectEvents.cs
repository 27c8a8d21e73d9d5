/*
 * Runs historical event detection for one component over a set of time ranges. DetectEvents
 * narrows the ranges to binary-backed parts when recording is not continuous and picks the
 * configuration IDs to evaluate. It then walks the ranges bulk by bulk; in push mode it may split
 * a bulk into sub-ranges tagged for full or RMS-only detection. For each sub-range and
 * configuration it runs a single-point, harmonic, channel or feeder search that fills a shared
 * list of new events and advances the component's progress. Found events are inserted with a
 * calc-table record naming dependent aggregated configurations, and in recalc mode older events in
 * the range are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics;
using TelroLor;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Server.Managers.EventsDetection
{
    public partial class FENROBEXEventDetectionManager : FENROBEX.Service.FENROBEXService
    {
        #region Calculate Historical
        /// <summary>
        /// The parameters steer the run. calcType and isRefetchExists can end it early, and
        /// configSelectedForRecalc supplies recalc mode and the IDs. progressForCalculateEvents is
        /// split into equal shares per configuration and bulk. isCanRemoveAllCalcRecordsOfEvents is
        /// reported back and can be cleared by the search routines or by the DataNotReady error.
        /// Component state is changed along the way: progress, last calc record time, earliest
        /// event start and the per-configuration calculation map.
        /// </summary>
        public void DetectEvents(FENROBEXLocalComponent comp,
                               TimeRangeContainer timeRangeContainer,
                               bool isContinuesBinaryRecording,
                               float progressForCalculateEvents,
                               FENROBEX.Server.Managers.HistoryCalc.ConfigSelectedForRecalc<int> configSelectedForRecalc,
                               FENROBEX.Server.Managers.HistoryCalc.Enums.CalcHistoricalSourceTypeEnum calcType,
                               bool isHistoricalFetchDataExist,
                               out bool isCanRemoveAllCalcRecordsOfEvents,
                               bool isRefetchExists)
        {
            // Set before any check so that every early return below reports true.
            isCanRemoveAllCalcRecordsOfEvents = true;

            // There is nothing to search when there is no container or it has no start times.
            if (timeRangeContainer == null || timeRangeContainer.StartTimeList.Count == 0)
            {
                return;
            }

            // A recalc request is skipped entirely when a refetch is also pending, and the output
            // flag stays true.
            if (calcType == FENROBEX.Server.Managers.HistoryCalc.Enums.CalcHistoricalSourceTypeEnum.Recalc && isRefetchExists)
            {
                return;
            }

            // Only a single-range container is split, with a one-hour span as the note says;
            // containers with several entries are used as they are.
            if (timeRangeContainer.StartTimeList.Count == 1)
            {
                timeRangeContainer = FENROBEXHistoryCalcManager.Instance.SplitLargeTimeRange(
                                                                timeRangeContainer,
                                                                PQZTimeSpan.FromHours(1));//JSON to events max 1 h
            }

            // Recalc mode affects both the choice of IDs below and whether existing events are
            // removed before each sub-range is searched.
            bool isReclacMode = configSelectedForRecalc.IsReclacMode;

            // Without continuous binary recording only the parts overlapping binary bulks are
            // kept. A null or empty result means there is no binary data, and the method returns.
            var filterdSummaryTimeRangeContainer = FilterSummaryWithoutBinary(comp, isContinuesBinaryRecording, timeRangeContainer);

            if (filterdSummaryTimeRangeContainer == null || filterdSummaryTimeRangeContainer.StartTimeList.Count == 0)
            {
                return;
            }

            List<uint> eventsIDListSelected = null;

            // An explicit recalc list is used only when it is present and has no -1 entry. A -1
            // anywhere in it makes the code read the component's stored selection instead, exactly
            // as when recalc mode is off.
            if (isReclacMode && configSelectedForRecalc.SelectedConfigList != null && !configSelectedForRecalc.SelectedConfigList.Contains(-1))
            {
                eventsIDListSelected = new List<uint>();
                foreach (var ev in configSelectedForRecalc.SelectedConfigList)
                {
                    eventsIDListSelected.Add((uint)ev);
                }
            }
            else
            {
                // The last stored SELECTED_EVENT_CONF_TO_CALCULATE value supplies the IDs. If that
                // value is not a uint list, the as-cast gives null and the method returns below.
                StandardConfiguration sc = new StandardConfiguration(StandardConfigurationEnum.SELECTED_EVENT_CONF_TO_CALCULATE, FENROBEXType.VUINT4);
                long t;
                ListValuesContainer<uint> idListOfSelectedEvents = (comp.GetLastConfiguration(sc, out t).ConfigurationValue as FENROBEXValue<ListValuesContainer<uint>>)?.Value;

                if (idListOfSelectedEvents == null || idListOfSelectedEvents.Count == 0)
                {
                    return;
                }

                eventsIDListSelected = idListOfSelectedEvents.ToList();
            }

            // Splits the filtered ranges into bulks using the helper's size argument of 30. The
            // loop below handles each bulk on its own, with its own mappings and push-mode checks.
            var timeSplitTimeRangeContainer = FENROBEXHistoryCalcManager.Instance.SeperateToSequenceTimeRangeBulks(filterdSummaryTimeRangeContainer, 30 * 1);

            // The set is shared with configSelectedForRecalc and filled by reference in
            // FilterToTimeWithSummaryForEvents, so the caller can read the channels collected
            // during this call.
            HashSet<uint> voltageChannelsOfEventSet = new HashSet<uint>();
            configSelectedForRecalc.VoltCurrentChSet = voltageChannelsOfEventSet;

            // Read once before the reset a few lines below, so every search call in this run
            // receives the value the component had on entry.
            bool isNewInTimeCalcRecordExist = comp.IsNewInTimeCalcRecordExist;

            bool isRunEventCalc, isRunRMSEvenWithoutSummaryPushMode;
            // The out value named isIgnoreRMSEventsPushMode lands in isRunEventCalc. It is true
            // only for a Fetch run that finds handler-generated events, and IsNeedToCalcEventType
            // then skips RMS configurations.
            GetFlagsForFastPushMode(comp, calcType, timeSplitTimeRangeContainer, out isRunEventCalc, out isRunRMSEvenWithoutSummaryPushMode);


            comp.IsNewInTimeCalcRecordExist = false;

            // Maps configuration IDs to parsed configurations. A selected ID missing from it is
            // skipped, but its progress share is still added.
            var allExploreEventConfigurations = _eventsConfigurations;


            // Each configuration and bulk pair gets an equal share; for example, 60 with 3 IDs and
            // 4 bulks gives 5 per pair. Shares are added once per configuration in each sub-range,
            // so a bulk split into sub-ranges adds more shares, and bulks skipped by continue add
            // none.
            float progressForEachEvent = progressForCalculateEvents / (eventsIDListSelected.Count * timeSplitTimeRangeContainer.StartTimeList.Count);
            // Resolved only when the first sub-range needs it, then reused for the rest of the
            // call.
            List<uint> aggEventsTheDependsOnTheEvents = null;

            for (var i = 0; i < timeSplitTimeRangeContainer.StartTimeList.Count; i++)
            {
                var startTime = timeSplitTimeRangeContainer.StartTimeList[i];
                var endTime = timeSplitTimeRangeContainer.EndTimeList[i];

                #region Handle JSON Summary
                // By default the whole bulk is one sub-range with status 1, meaning full
                // detection. Push-mode handling below may replace or extend this list.
                var timeRangeWithStatus = new TimeRangeWithStatus(startTime, endTime, 1);
                var timeRangesList = new List<TimeRangeWithStatus>() { timeRangeWithStatus };

                /* Get all electrical mapping values for channels in time range */
                Dictionary<uint, ChannelTypeEnum> chIDToChannelTypeMap = null;
                Dictionary<uint, TopologyEnum> chIDToTopologyTypeMap = null;
                Dictionary<uint, uint> chIDToCVTChIDMap = null;
                // These mappings are valid for this bulk. The summary filter uses the channel
                // types, and the channel and feeder searches use all three maps.
                comp.GetElectricalMappingInTimeRange(startTime, endTime,
                                                      out chIDToChannelTypeMap,
                                                      out chIDToTopologyTypeMap,
                                                      out chIDToCVTChIDMap);
                // True lets every configuration be a candidate. False leaves only RMS
                // configurations, and only when isRunRMSEvenWithoutSummaryPushMode is set (see
                // IsNeedToCalcEventType).
                bool isRunEventdetectionInLoop = true;

                // Only push runs that already have fetched historical data narrow the bulk by
                // summaries; other runs keep the default sub-range.
                if (isHistoricalFetchDataExist && calcType == FENROBEX.Server.Managers.HistoryCalc.Enums.CalcHistoricalSourceTypeEnum.Push)
                {
                    // Asks for a calculated percentage over the bulk, passing a 250 ms span and
                    // the VOLTAGE_CHANGE and CURRENT_CHANGE configuration numbers. Only a result
                    // of exactly 100 takes the first branch.
                    var countcl = comp.GetCalcPercentAtTimeRange(startTime, endTime, (int)PQZTimeSpan.FromMilliseconds(250).TotalMilliseconds, new int[] { (int)StandardEventConfNumEnum.VOLTAGE_CHANGE, (int)StandardEventConfNumEnum.CURRENT_CHANGE });
                    if (countcl == 100)
                    {
                        // The bulk is dropped unless RMS-only mode is on. If it goes on, its list
                        // still holds the status-1 sub-range, and the status check in the inner
                        // loop sets detection back to true for it.
                        isRunEventdetectionInLoop = false;
                        if (!isRunRMSEvenWithoutSummaryPushMode)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        List<Tuple<Int64, Int64>> filteredSummaryList;
                        // Returns whether filtering applied. The out list holds summary intervals
                        // for the bulk, and channels found are added to the shared set. When it
                        // returns false, the default status-1 sub-range is kept unchanged.
                        if (FENROBEXHistoryCalcManager.Instance.FilterToTimeWithSummaryForEvents(comp, startTime, endTime,
                                                                     chIDToChannelTypeMap,
                                                                     ref voltageChannelsOfEventSet,
                                                                     out filteredSummaryList))
                        {
                            if (filteredSummaryList != null && filteredSummaryList.Count > 0)
                            {
                                // The overlap of the summary intervals with this bulk's bounds is
                                // written into the new container, then split into bulks with size
                                // argument 30.
                                TimeRangeContainer filteredSummaryTimeRangeContainer = new TimeRangeContainer();

                                TimeRangeContainer intervalTimeRangeContainer = new TimeRangeContainer(
                                    new List<Int64>() {startTime},
                                    new List<Int64>() {endTime}
                                );

                                GetOverlapTimeRange(filteredSummaryList, filteredSummaryTimeRangeContainer,
                                    intervalTimeRangeContainer);


                                // The default sub-range is discarded, so from here on only
                                // summary-backed sub-ranges with status 1 remain, plus any edges
                                // added below.
                                timeRangesList.Clear();
                                filteredSummaryTimeRangeContainer = FENROBEXHistoryCalcManager.Instance
                                    .SeperateToSequenceTimeRangeBulks(filteredSummaryTimeRangeContainer, 30);
                                for (var j = 0; j < filteredSummaryTimeRangeContainer.StartTimeList.Count; j++)
                                {
                                    TimeRangeWithStatus tr = new TimeRangeWithStatus(
                                        filteredSummaryTimeRangeContainer.StartTimeList[j],
                                        filteredSummaryTimeRangeContainer.EndTimeList[j], 1);
                                    timeRangesList.Add(tr);
                                }

                                // In RMS-only mode the parts of the bulk before the first and
                                // after the last summary sub-range are added with status 2; gaps
                                // between summary sub-ranges are not added. For example, bulk
                                // 0–100 with summaries 20–40 and 60–80 gives 0–20 (2), 20–40 (1),
                                // 60–80 (1), 80–100 (2).
                                if (isRunRMSEvenWithoutSummaryPushMode)
                                {
                                    /*מתחילים ומסייימים את מה ששייך לרשימה החוץ, בלי פוש מוד*/

                                    if (timeRangesList.Count > 0)
                                    {
                                        var firstTimeRange = timeRangesList.First();
                                        if (startTime < firstTimeRange.StartTime)
                                        {
                                            timeRangesList.Insert(0, new TimeRangeWithStatus(startTime, firstTimeRange.StartTime, 2));
                                        }
                                        var lastTimeRange = timeRangesList.Last();
                                        if (endTime > lastTimeRange.EndTime)
                                        {
                                            timeRangesList.Add(new TimeRangeWithStatus(lastTimeRange.EndTime, endTime, 2));
                                        }
                                    }
                                    else
                                    {
                                        // When the split produced no sub-ranges, the whole bulk
                                        // runs as one status-2 sub-range.
                                        timeRangesList.Add(new TimeRangeWithStatus(startTime, endTime, 2));
                                    }
                                }
                            }
                            else
                            {
                                // There are no summary intervals. As with full coverage, the bulk
                                // is dropped unless RMS-only mode is on, and then the default
                                // status-1 sub-range remains.
                                isRunEventdetectionInLoop = false;
                                if (!isRunRMSEvenWithoutSummaryPushMode)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                }

                // startTime and endTime are overwritten with each sub-range's bounds, so
                // everything after this point works on the sub-range, not the whole bulk.
                for (var j = 0; j < timeRangesList.Count; j++)
                {
                    var timeRangeWithStatusBulk = timeRangesList[j];
                    startTime = timeRangeWithStatusBulk.StartTime;
                    endTime = timeRangeWithStatusBulk.EndTime;
                    // Status 1 turns full detection on and status 2 limits it to RMS
                    // configurations. Any other status keeps the value left from before.
                    if (timeRangeWithStatusBulk.Status == 1)
                    {
                        isRunEventdetectionInLoop = true;
                    }
                    else if (timeRangeWithStatusBulk.Status == 2)
                    {
                        isRunEventdetectionInLoop = false;
                    }
                    #endregion

                    var pqzStartTime = new PQZDateTime(startTime);
                    var pqzEndTime = new PQZDateTime(endTime);

                    // Stored before the search. The earliest start is reset to the maximum so that
                    // the first event found in this sub-range lowers it.
                    comp.LastCalcRecordTime = endTime;
                    comp.EarliestEventStartTimeInChunk = PQZDateTime.MaxValue;

                    // In recalc mode the selected configurations' events in this sub-range are
                    // removed before searching, so the new results replace them.
                    if (isReclacMode)
                    {
                        comp.RemoveEventsInTimeRange(startTime, endTime, eventsIDListSelected);
                    }

                    // Gathers every event the search routines create for this sub-range across all
                    // configurations. They are inserted together after the loop.
                    List<EventBase> eventsToInsertDebug = new List<EventBase>();

                    ExploreEventConfiguration exploreEventConfiguration = null;
                    foreach (var evConfID in eventsIDListSelected)
                    {

                        if (!allExploreEventConfigurations.TryGetValue(evConfID, out exploreEventConfiguration))
                        {
                            comp.CalculateHistoricalDataProgress += progressForEachEvent;
                            continue;
                        }

                        // Arguments are the sub-range detection flag, the RMS-only flag and the
                        // ignore-RMS flag from GetFlagsForFastPushMode. No progress is added when
                        // it declines.
                        if (!IsNeedToCalcEventType(isRunEventdetectionInLoop, isRunRMSEvenWithoutSummaryPushMode, isRunEventCalc, exploreEventConfiguration))
                        {
                            continue;
                        }

                        // Disabled and GraphSystemEvent configurations are skipped, and their
                        // progress share is counted.
                        if (exploreEventConfiguration.EventsStatusType == EventCreatingStatusEnum.Disabled || exploreEventConfiguration.EventsStatusType == EventCreatingStatusEnum.GraphSystemEvent)
                        {
                            comp.CalculateHistoricalDataProgress += progressForEachEvent;
                            continue;
                        }

                        // A conditioned configuration runs only when its condition value lies
                        // within LowConditionVal and HighConditionVal, inclusive. With bounds 10
                        // and 20, a value of 25 skips it while 15 or 20 lets it run.
                        if (exploreEventConfiguration.IsEventConditionedEnabled)
                        {
                            var configParamValues = comp.GetConfigurationByTime(exploreEventConfiguration.EventConditionConfiguration, startTime, endTime);

                            // This exception is thrown outside the try below, so it is not handled
                            // by the status switch and leaves DetectEvents.
                            if (configParamValues == null || configParamValues.Count == 0)
                            {
                                // Error
                                throw new Exception("Event Detection Manager: event condition configuration do not exist!");
                            }

                            // Only the last value returned for the range is compared, and it must
                            // be a float value for the cast to yield one.
                            float confVal = (configParamValues.Last().Value as FENROBEXValue<float>).Value;
                            if (confVal < exploreEventConfiguration.LowConditionVal || exploreEventConfiguration.HighConditionVal < confVal)
                            {
                                comp.CalculateHistoricalDataProgress += progressForEachEvent;
                                continue;
                            }
                        }

                        try
                        {
                            Dictionary<MeasurePoint, CalculationEventDetails> compToCalcEventMapSavedOnCompObj = null;
                            // The map is looked up, and created if missing, under the write lock
                            // on _eventConfigurationLock. The lock is released before searching.
                            // The map stays on the component and is passed by ref to the search
                            // routines, which keep per-measure-point calculation details in it.
                            _eventConfigurationLock.EnterWriteLock();
                            try
                            {
                                if (!comp.IDToCalculationDataInMsrPointMap.TryGetValue(exploreEventConfiguration.ConfigID, out compToCalcEventMapSavedOnCompObj))
                                {
                                    compToCalcEventMapSavedOnCompObj = new Dictionary<MeasurePoint, CalculationEventDetails>();
                                    comp.IDToCalculationDataInMsrPointMap.Add(exploreEventConfiguration.ConfigID, compToCalcEventMapSavedOnCompObj);
                                }
                            }
                            finally
                            {
                                _eventConfigurationLock.ExitWriteLock();
                            }

                            // Single configurations are searched at one measure point built from
                            // the start parameter. Other duplication types go to the channel or
                            // feeder search, chosen by the parameter string.
                            if (exploreEventConfiguration.DuplicationTypeFlag == DuplicationFlagEnum.Single)
                            {
                                var startMeasurementStr = exploreEventConfiguration.StartEventDetection.DefinedMsrPrm;
                                var endMeasurementStr = exploreEventConfiguration.EndEventDetection.DefinedMsrPrm;
                                var preEventStartMeasurementStr = exploreEventConfiguration.StartEventPreDetection.DefinedMsrPrm;

                                // All definitions are parsed as REAL4 parameters. The
                                // pre-detection parameter is optional and stays null when its
                                // string is null or empty.
                                var startMeasurement = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(startMeasurementStr, FENROBEXType.REAL4);
                                var endMeasurement = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(endMeasurementStr, FENROBEXType.REAL4);
                                MeasurementParameterBase preEventStartMeasurement = null;
                                if (!string.IsNullOrEmpty(preEventStartMeasurementStr))
                                {
                                    preEventStartMeasurement = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(preEventStartMeasurementStr, FENROBEXType.REAL4);
                                }
                                MeasurePoint msrPrtMeasurePoint = null;

                                List<MeasurementParameterBase> cancelEventDeftctionMsrPrmList = null;

                                // A channel parameter gives a point holding its channel number. A
                                // start string containing SRC_# gives a point with first argument
                                // 1 and the other fields zero. Anything else is read as a
                                // network/feeder parameter with its network, feeder and phase.
                                // Every point carries the configuration ID.
                                if (startMeasurement is ChannelMeasurementParameter)
                                {
                                    ChannelMeasurementParameter chPrm = startMeasurement as ChannelMeasurementParameter;
                                    msrPrtMeasurePoint = new MeasurePoint(0, 0, 0, chPrm.ChannelNumber, PhaseMeasurementEnum.ABSOLUTE, exploreEventConfiguration.ConfigID);
                                }
                                else if (exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Contains("SRC_#"))
                                {
                                    msrPrtMeasurePoint = new MeasurePoint(1, 0, 0, 0, PhaseMeasurementEnum.ABSOLUTE, exploreEventConfiguration.ConfigID);
                                }

                                else
                                {
                                    NetworkFeederMeasurementParameter networkFeederMsrPrm = startMeasurement as NetworkFeederMeasurementParameter;
                                    msrPrtMeasurePoint = new MeasurePoint(0, networkFeederMsrPrm.NetworkNumber, networkFeederMsrPrm.FeederNumber, 0, networkFeederMsrPrm.Phase, exploreEventConfiguration.ConfigID);
                                }

                                // When cancel entries exist, the list gets one entry for each of
                                // them, and all entries hold the parameter parsed from the first
                                // entry's definition.
                                if (exploreEventConfiguration.CancelEventList != null && exploreEventConfiguration.CancelEventList.Count > 0)
                                {
                                    cancelEventDeftctionMsrPrmList = new List<MeasurementParameterBase>();
                                    MeasurementParameterBase canceMpb = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(exploreEventConfiguration.CancelEventList[0].DefinedMsrPrm, FENROBEXType.REAL4);
                                    for (int cancelIndex = 0; cancelIndex < exploreEventConfiguration.CancelEventList.Count; cancelIndex++)
                                    {
                                        cancelEventDeftctionMsrPrmList.Add(canceMpb);
                                    }

                                }

                                // The search routines report failure through outStatus. A non-OK
                                // value is rethrown as ErrorException and handled by the status
                                // switch below like any other search error.
                                PQZStatus outStatus = PQZStatus.OK;
                                // Harmonic start parameters go to a dedicated search that receives
                                // the parsed parameters directly. Other parameters are first
                                // passed with the configuration to
                                // UpdateSpecificRegularMsrPrmForEventDetections, then SearchEvent
                                // runs.
                                if (startMeasurement.IsHarmonicParameter)
                                {
                                    SearchEventsForHarmonicMsrPrm(comp, exploreEventConfiguration, isNewInTimeCalcRecordExist, pqzStartTime,
                                                                 pqzEndTime, msrPrtMeasurePoint, startMeasurement, endMeasurement,
                                                                 cancelEventDeftctionMsrPrmList, preEventStartMeasurement, isRunRMSEvenWithoutSummaryPushMode,
                                                                                 ref outStatus,
                                                                                 ref compToCalcEventMapSavedOnCompObj,
                                                                                 ref eventsToInsertDebug, ref isCanRemoveAllCalcRecordsOfEvents, calcType);
                                }
                                else
                                {
                                    UpdateSpecificRegularMsrPrmForEventDetections(exploreEventConfiguration,
                                                                                startMeasurement, endMeasurement,
                                                                                cancelEventDeftctionMsrPrmList,
                                                                                preEventStartMeasurement);

                                    SearchEvent(comp, exploreEventConfiguration, isNewInTimeCalcRecordExist,
                                                    pqzStartTime, pqzEndTime, msrPrtMeasurePoint, isRunRMSEvenWithoutSummaryPushMode,
                                                                                 ref outStatus,
                                                                                 ref compToCalcEventMapSavedOnCompObj,
                                                                                 ref eventsToInsertDebug, ref isCanRemoveAllCalcRecordsOfEvents, calcType);
                                }

                                if (outStatus != PQZStatus.OK)
                                {
                                    throw new FENROBEX.Data.Exceptions.ErrorException(outStatus);
                                }
                            }
                            else
                            {
                                // A stopped component ends the whole call here. Later
                                // configurations and sub-ranges are not searched, and events
                                // collected for this sub-range are not inserted.
                                if (comp.CompStatus == ComponentStatus.Stoped)
                                {
                                    return;
                                }

                                // The _CH_ marker in the start parameter string selects the
                                // channel search, which takes the channel-type map. Otherwise the
                                // feeder search takes the topology and CVT channel maps.
                                if (exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Contains("_CH_"))
                                {
                                    SearchEventForChannelMsrPrm(comp, isNewInTimeCalcRecordExist, pqzStartTime, pqzEndTime, chIDToChannelTypeMap, exploreEventConfiguration, isRunRMSEvenWithoutSummaryPushMode, ref compToCalcEventMapSavedOnCompObj, ref eventsToInsertDebug, ref isCanRemoveAllCalcRecordsOfEvents, calcType);
                                }
                                else
                                {
                                    SearchEventForFeederMsrPrm(comp, isNewInTimeCalcRecordExist, pqzStartTime,
                                        pqzEndTime, chIDToTopologyTypeMap, chIDToCVTChIDMap,
                                        exploreEventConfiguration, isRunRMSEvenWithoutSummaryPushMode, ref compToCalcEventMapSavedOnCompObj, ref eventsToInsertDebug, ref isCanRemoveAllCalcRecordsOfEvents, calcType);
                                }
                            }
                        }
                        catch (FENROBEX.Data.Exceptions.ErrorException ex)
                        {
                            // ImportFunctionException and DataNotReady are rethrown and leave
                            // DetectEvents. Duplication, null-reference, create and cancel
                            // failures are raised as system events. The two range-limit statuses
                            // and unknown statuses are ignored. In every case that does not
                            // rethrow, the configuration's progress share is still added after the
                            // try.
                            switch (ex.ErrorStatus)
                            {
                                case PQZStatus.Historical_ProcessingDataFailed_ImportFunctionException:
                                    throw ex;
                                case PQZStatus.Historical_ProcessingDataFailed_EventDuplicationWasFailed:
                                    // The message holds '#'-separated parts: first the
                                    // configuration ID, then error texts. For example, "12#a#b"
                                    // removes ID 12 from the stored selection and logs "a" and
                                    // "b".
                                    var idsAndErr = ex.Message.Split('#');

                                    {
                                        StandardConfiguration spConfgTemp = new StandardConfiguration(StandardConfigurationEnum.SELECTED_EVENT_CONF_TO_CALCULATE, FENROBEXType.VUINT4);
                                        long lsUtDt = 0;
                                        var lsVl = comp.GetLastConfiguration(spConfgTemp, out lsUtDt);
                                        FENROBEXValue<ListValuesContainer<uint>> fenrobexVal = lsVl.ConfigurationValue as FENROBEXValue<ListValuesContainer<uint>>;
                                        var lstEvtsToCalc = fenrobexVal?.Value;
                                        // The failing ID is removed from the stored selection, and
                                        // eventsIDListSelected is replaced by the reduced stored
                                        // list. The running foreach keeps enumerating the old
                                        // list, so the change applies from the next sub-range.
                                        if (lstEvtsToCalc != null && lstEvtsToCalc.Count > 0)
                                        {
                                            // uint.Parse throws FormatException when the first
                                            // part is not a number. An exception thrown inside a
                                            // catch block is not caught by the sibling catch
                                            // clauses, so it leaves the method.
                                            uint searchedEventID = uint.Parse(idsAndErr[0]);

                                            eventsIDListSelected = lstEvtsToCalc.ToList();
                                            eventsIDListSelected.RemoveAll(p => p == searchedEventID);
                                            lstEvtsToCalc = new ListValuesContainer<uint>(eventsIDListSelected);
                                            var spvTemp = new FENROBEXValue<ListValuesContainer<uint>>(lstEvtsToCalc, FENROBEXType.VUINT4);
                                            ConfigurationParameterAndValue cpcvTemp;
                                            cpcvTemp = new ConfigurationParameterAndValue(StandardConfigurationEnum.SELECTED_EVENT_CONF_TO_CALCULATE, spvTemp);
                                            // Stamped with the current UTC time, so later reads of
                                            // the last configuration return the reduced list.
                                            comp.SetConfiguration(cpcvTemp, PQZDateTime.UtcNowTelroLor);
                                        }
                                    }


                                    ConfigurationParameterAndValueContainer notePrmValPair = new ConfigurationParameterAndValueContainer();
                                    ListValuesContainer<string> erorsList = new ListValuesContainer<string>();
                                    for (int i1 = 1; i1 < idsAndErr.Length; i1++)
                                    {
                                        erorsList.Add(idsAndErr[i1]);
                                    }

                                    FENROBEXValue<ListValuesContainer<string>> value = new FENROBEXValue<ListValuesContainer<string>>(erorsList, FENROBEXType.VSTRING);
                                    notePrmValPair.Add(StandardConfigurationEnum.DESCRIPTION, value);

                                    // Logged and stored as a
                                    // HistoricalExceptionEventDuplicationFiled system event for
                                    // this component, dated now.
                                    SystemEvent evt1 = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.HistoricalExceptionEventDuplicationFiled, PQZDateTime.UtcNowTelroLor, notePrmValPair);
                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt1);
                                    break;
                                case PQZStatus.Historical_ProcessingDataFailed_DataNotReady:
                                    isCanRemoveAllCalcRecordsOfEvents = false;
                                    throw ex;
                                case PQZStatus.DuplicationFailedObjectReferenceSetToNull:
                                    // The whole message becomes a single description entry of the
                                    // system event.
                                    string note = ex.Message;
                                    ConfigurationParameterAndValueContainer notePrmValPair1 = new ConfigurationParameterAndValueContainer();

                                    FENROBEXValue<ListValuesContainer<string>> value1 = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { note }, FENROBEXType.VSTRING);
                                    notePrmValPair1.Add(StandardConfigurationEnum.DESCRIPTION, value1);

                                    SystemEvent evt2 = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.DuplicationFailedObjectReferenceSetToNull, PQZDateTime.UtcNowTelroLor, notePrmValPair1);
                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt2);
                                    break;

                                case PQZStatus.Historical_ProcessingDataFailed_CreateEventFailed:
                                    // Only the first two '#'-separated parts are kept; for
                                    // example, "x#y#z" logs "x" and "y".
                                    var notes = ex.Message.Split('#');
                                    ConfigurationParameterAndValueContainer notePrmValPair2 = new ConfigurationParameterAndValueContainer();
                                    ListValuesContainer<string> notesPvl = new ListValuesContainer<string>();
                                    notesPvl.Add(notes[0]);

                                    if (1 < notes.Count())
                                    {
                                        notesPvl.Add(notes[1]);
                                    }


                                    FENROBEXValue<ListValuesContainer<string>> value2 = new FENROBEXValue<ListValuesContainer<string>>(notesPvl, FENROBEXType.VSTRING);
                                    notePrmValPair2.Add(StandardConfigurationEnum.DESCRIPTION, value2);

                                    SystemEvent evt3 = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.HistoricalExceptionEventCreateFailed, PQZDateTime.UtcNowTelroLor, notePrmValPair2);
                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt3);
                                    break;
                                // Both range-limit statuses are ignored without logging, and the
                                // progress share is still added below.
                                case PQZStatus.Requested_range_smaller_than_defined_min_val_for_event_calculation:
                                    break;
                                case PQZStatus.Requested_range_exceeds_defined_max_val_for_event_calculation:
                                    break;
                                case PQZStatus.Historical_Fail_to_handle_cancel_event:
                                    // Unlike the create-failure case, all '#'-separated parts are
                                    // logged.
                                    var notesObj = ex.Message.Split('#');

                                    ConfigurationParameterAndValueContainer notePrmValPair3 = new ConfigurationParameterAndValueContainer();
                                    ListValuesContainer<string> notesPvl3 = new ListValuesContainer<string>();
                                    notesPvl3.AddRange(notesObj.ToList());
                                    FENROBEXValue<ListValuesContainer<string>> value3 = new FENROBEXValue<ListValuesContainer<string>>(notesPvl3, FENROBEXType.VSTRING);
                                    notePrmValPair3.Add(StandardConfigurationEnum.DESCRIPTION, value3);
                                    SystemEvent evt5 = new FENROBEX.Data.Events.SystemEvent(comp.CompGuid, EventClass.HistoricalExceptionFailedToHandleCancelEvent, PQZDateTime.UtcNowTelroLor, notePrmValPair3);
                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt5);

                                    break;
                                default:
                                    break;
                            }
                        }

                        catch
                        {
                        }

                        // Reached after a successful search and after handled or swallowed errors,
                        // so each searched configuration adds one share per sub-range.
                        comp.CalculateHistoricalDataProgress += progressForEachEvent;
                    }

                    // Events were found, so the aggregation levels are rebuilt if flagged,
                    // dependent aggregated configurations are resolved, and the events and a calc
                    // record are stored.
                    if (0 < eventsToInsertDebug.Count)
                    {

                        // The levels list is replaced and rebuilt under the write lock. The flag
                        // is cleared afterwards, outside the lock, even when no rebuild was
                        // needed.
                        if (_isNeedToRebuildEventLevels)
                        {
                            _eventConfigurationLock.EnterWriteLock();
                            try
                            {
                                _eventAggregationConfLevels = new List<HashSet<uint>>();
                                BuildAggEventsLevels();
                            }
                            finally
                            {
                                _eventConfigurationLock.ExitWriteLock();
                            }
                        }
                        _isNeedToRebuildEventLevels = false;

                        if (aggEventsTheDependsOnTheEvents == null)
                        {
                            aggEventsTheDependsOnTheEvents = GetAggEventsThatDependsOnGivenEvents(eventsIDListSelected);
                        }

                        // EarliestEventStartTimeInChunk ends as the lower of the earliest new
                        // event and the sub-range start. For example, events at 10:05 and 10:02 in
                        // a sub-range starting 10:00 give 10:02 first, then 10:00.
                        var minimalStartTimeOfEventsThatInsertNow = eventsToInsertDebug.Min(ev => ev.StartTime);
                        if (minimalStartTimeOfEventsThatInsertNow < comp.EarliestEventStartTimeInChunk)
                        {
                            comp.EarliestEventStartTimeInChunk = minimalStartTimeOfEventsThatInsertNow;
                        }

                        if (pqzStartTime < comp.EarliestEventStartTimeInChunk)
                        {
                            comp.EarliestEventStartTimeInChunk = pqzStartTime;
                        }
                        // In recalc mode, events of the dependent aggregated configurations are
                        // removed from that earliest start to the sub-range end.
                        if (isReclacMode)
                        {
                            comp.RemoveEventsInTimeRange(comp.EarliestEventStartTimeInChunk.TicksTelroLor, endTime, aggEventsTheDependsOnTheEvents);
                        }

                        // The dependent IDs are joined as a comma list such as "7,9". They are
                        // stored with one calc-table record from the earliest start to the
                        // sub-range end, under the recalc group number and NeedToCalc.
                        var idConfListForDelete = string.Join(",", aggEventsTheDependsOnTheEvents);
                        comp.InsertCalcTable(400, new List<long>() { comp.EarliestEventStartTimeInChunk.TicksTelroLor }, new List<long>() { endTime }, configSelectedForRecalc.RecalcGroupNum, CalcEnum.NeedToCalc, idConfListForDelete);//here we insert the first chunck calace and the last num of calacs.
                        // New events are wrapped in one container and inserted in one call. The
                        // container is passed by ref, so the component may replace it.
                        var updatedEvents = new EventsContainer(eventsToInsertDebug);
                        comp.InsertEventContainer(ref updatedEvents);
                    }
                    else if (isReclacMode)
                    {
                        // With no new events in recalc mode, the dependent aggregated events are
                        // still removed, starting from the sub-range start, and no calc record is
                        // written.
                        if (aggEventsTheDependsOnTheEvents == null)
                        {
                            aggEventsTheDependsOnTheEvents = GetAggEventsThatDependsOnGivenEvents(eventsIDListSelected);
                        }
                        comp.RemoveEventsInTimeRange(pqzStartTime.TicksTelroLor, endTime, aggEventsTheDependsOnTheEvents);
                    }
                }
            }
        }

        /// <summary>
        /// Both flags start false and are set only while the component's fast-push end time lies in
        /// the future. For Push, a span under four minutes turns on RMS-only detection for bulks
        /// without summaries. For Fetch, any handler-generated event in the span sets the first
        /// flag, which makes RMS configurations be skipped.
        /// </summary>
        private static void GetFlagsForFastPushMode(FENROBEXLocalComponent comp, FENROBEX.Server.Managers.HistoryCalc.Enums.CalcHistoricalSourceTypeEnum calcType, TimeRangeContainer timeToSearchEvents, out bool isIgnoreRMSEventsPushMode, out bool isRunRMSEvenWithoutSummaryPushMode)
        {
            isIgnoreRMSEventsPushMode = false;
            isRunRMSEvenWithoutSummaryPushMode = false;
            if (calcType == FENROBEX.Server.Managers.HistoryCalc.Enums.CalcHistoricalSourceTypeEnum.Push)
            {
                if (comp.EndTimeForEventCalcFastPushMode > PQZDateTime.UtcNowTelroLor)
                {
                    // The span runs from the first start to the last end, gaps included. Bulks
                    // 10:00–10:01 and 10:05–10:06 give six minutes, which is not under four.
                    var totalTimeToCalc = timeToSearchEvents.EndTimeList.Last() - timeToSearchEvents.StartTimeList[0];
                    if (totalTimeToCalc < PQZTimeSpan.FromMinutes(4).TicksTelroLor)
                    {
                        isRunRMSEvenWithoutSummaryPushMode = true;
                        return;
                    }
                }
            }
            else if (calcType == FENROBEX.Server.Managers.HistoryCalc.Enums.CalcHistoricalSourceTypeEnum.Fetch && comp.EndTimeForEventCalcFastPushMode > PQZDateTime.UtcNowTelroLor)
            {
                // One filter group holding one GeneratedBy value is queried over the whole span.
                // The call passes uint.MaxValue, the History_Data_Base_Calc limit type and true
                // for UTC times.
                FiltersGroupContainer fgc = new FiltersGroupContainer();
                GeneratedByFilter filterHandler = new GeneratedByFilter();
                filterHandler.AddSingleValue(FENROBEX.Data.Events.Enums.GeneratedByEnum.Handler.ToString());//the handler means the component - all events=binary, summary events=handler, and manualy=analytical
                FiltersGroup fg = new FiltersGroup();
                fg.AddFilter(filterHandler);
                fgc.AddFilterGroup(fg);

                List<PQEvent> handlerEvents = comp.GetPQEvents(timeToSearchEvents.StartTimeList[0], timeToSearchEvents.EndTimeList.Last(), fgc,
                                                                        uint.MaxValue, FENROBEX.Data.Events.Enums.LimitTypeEnum.History_Data_Base_Calc, true/* means to return UTCTime not calendar time*/);

                // A single matching event is enough to set the flag.
                if (0 < handlerEvents.Count)
                {
                    isIgnoreRMSEventsPushMode = true;
                }
            }
        }

        /// <summary>
        /// A configuration counts as RMS when its start parameter string contains the RMS group
        /// name. With detection off, only RMS configurations run, and only in RMS-only mode. With
        /// detection on, only RMS configurations are refused, and only when the ignore flag is set.
        /// For example, detection off with RMS-only off refuses every configuration.
        /// </summary>
        private bool IsNeedToCalcEventType(bool isRunEventCalc, bool runRMSEvenWithoutSummaryPushMode, bool isIgnoreRMSEventsPushMode, ExploreEventConfiguration exploreEventConfiguration)
        {
            if (!isRunEventCalc)
            {
                if(runRMSEvenWithoutSummaryPushMode)
                {
                    var isRMSEvent = exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Contains(Group.RMS.ToString());
                    if(isRMSEvent)
                    {
                        return true;
                    }
                }
                return false;
            }
            if(isRunEventCalc)
            {
                if(isIgnoreRMSEventsPushMode)
                {
                    var isRMSEvent = exploreEventConfiguration.StartEventDetection.DefinedMsrPrm.Contains(Group.RMS.ToString());
                    if(isRMSEvent)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// With continuous binary recording, the input is returned as it is. Otherwise null is
        /// returned when no binary bulks exist, and the overlap with the binary bulks when they do.
        /// This method casts the component to FENROBEXPhysicalComponent.
        /// </summary>
        private TimeRangeContainer FilterSummaryWithoutBinary(FENROBEXLocalComponent comp, bool isContinuesBinaryRecording, TimeRangeContainer timeRangeContainer)
        {
            TimeRangeContainer filterdSummaryTimeRangeContainer = null;
            if (!isContinuesBinaryRecording)
            {
                filterdSummaryTimeRangeContainer = new TimeRangeContainer();
                // Binary bulks are fetched once for the span from the first start to the last end,
                // and the overlap is then computed against every input range.
                var regularBinaryBulks = (comp as FENROBEXPhysicalComponent).GetNumOfBinaryStartAndEndTimesInTimeRange(timeRangeContainer.StartTimeList[0],
                                                                                                                   timeRangeContainer.EndTimeList.Last());
                if (regularBinaryBulks.Count == 0)
                {
                    return null;
                }

                // The overlap is written into the new container. It can come out empty, and
                // DetectEvents treats that the same as null.
                GetOverlapTimeRange(timeRangeContainer, filterdSummaryTimeRangeContainer, regularBinaryBulks);
            }
            else
            {
                filterdSummaryTimeRangeContainer = timeRangeContainer;
            }
            return filterdSummaryTimeRangeContainer;
        }
        #endregion Calculate Historical(Events)

    }
}
