namespace FENROBEX.Server.Common.PowerQuality
{
    using Components;
    using Data;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Events;
    using FENROBEX.Data.Events.Enums;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.Enums;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.Data.PowerQuality.Enums;
    using Managers.EventsDetection;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Events.Utility;
    using FENROBEX.PowerQuality.Rules;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    ///     Defines the <see cref="PowerQualityEngine" /> class.
    /// </summary>
    public partial class PowerQualityEngine
    {
        #region Methods

        #region Static Methods

        /// <summary>
        ///     Calculate number of measurement parameter to get together
        /// </summary>
        /// <param name="numOfIntervalsInFullDataCase">highest number of interval in parameter list</param>
        /// <param name="maxMultBy">2 if there is more then 1 parameter we want to test</param>
        /// <returns>nummber of interval to bring together</returns>
        private static int CalcNumOfMsrPrmToGetTogether(double numOfIntervalsInFullDataCase, float maxMultBy = 1.0f)
        {
            // The inner cast truncates maxMultBy toward zero, so 1.5 acts as 1 and anything below
            // 1 gives 0. Integer division by a double then truncates again: with the multiplier at
            // 2, a limit of 1000 and 300 intervals per parameter, 2000 / 300 = 6.67, giving 6. A
            // zero interval count divides to infinity, and its conversion to int is not a usable
            // count.
            return (int)((int)maxMultBy * MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD / numOfIntervalsInFullDataCase);
        }

        /// <summary>
        /// Gets the measurement parameters that the rule is defined on.
        /// </summary>
        /// <param name="statisticRuleAndParams">The statistic rule and parameters.</param>
        /// <param name="complianceTopologyEnum">The compliance topology enum.</param>
        /// <param name="msrPrmList">The MSR PRM list.</param>
        /// <param name="ruleRes">The rule res.</param>
        internal static void GetMeasureParamList(StatisticRuleAndParams statisticRuleAndParams, TopologyEnum complianceTopologyEnum, out List<MeasurementParameterBase>msrPrmList, out ComplianceResultEnum ruleRes)
        {
            msrPrmList = null;

            // A map with exactly one entry is used whatever its topology key, so the compliance
            // topology is only consulted when the rule carries several topologies.
            if (1 == statisticRuleAndParams.TopologyToParamListMap.Count)
            {
                // In the UI, it is allowed to apply a rule only on one topology and it does not has to be according to the compliance topology
                msrPrmList = statisticRuleAndParams.TopologyToParamListMap.First().Value;
                
                if (null == msrPrmList)
                {
                    // The parameter list is null
                    ruleRes = ComplianceResultEnum.RULE_CONTAINS_NULL_PARAMETERS;
                    return;
                }
            }
            else
            {
                // Wye compliance looks up the WyeNeutral list, because rule maps are keyed by
                // WyeNeutral rather than plain Wye.
                TopologyEnum topKey = complianceTopologyEnum;

                if (TopologyEnum.WYE == complianceTopologyEnum)
                {
                    topKey = TopologyEnum.WyeNeutral;
                }

                
                // TryGetValue sets msrPrmList to null on a miss, so the out value is null whenever
                // ruleRes is not VALID.
                if (!statisticRuleAndParams.TopologyToParamListMap.TryGetValue(topKey, out msrPrmList))
                {
                    // The compliance topology didn't found
                    ruleRes = ComplianceResultEnum.PARAMETER_MAPPING_ERROR;
                    return;
                }

                if (null == msrPrmList)
                {
                    // The parameter list is null
                    ruleRes = ComplianceResultEnum.RULE_CONTAINS_NULL_PARAMETERS;
                    return;
                }
            }

            // VALID is reached only with a non-null list, though that list may be empty.
            ruleRes = ComplianceResultEnum.VALID;
            return;
        }

        /// <summary>
        /// Gets the measure param.
        /// </summary>
        /// <param name="topologyToMsrPrmListMap">The topology to MSR PRM list map.</param>
        /// <param name="complianceTopologyEnum">The compliance topology enum.</param>
        /// <param name="msrPrmList">The MSR PRM list.</param>
        /// <param name="ruleRes">The rule res.</param>
        private static void GetMeasureParam(Dictionary<TopologyEnum,List<MeasurementParameterBase>> topologyToMsrPrmListMap, TopologyEnum complianceTopologyEnum, out List<MeasurementParameterBase> msrPrmList, out ComplianceResultEnum ruleRes)
        {
            msrPrmList = null;
            // Same Wye-to-WyeNeutral mapping as GetMeasureParamList, but with no single-entry
            // shortcut: the compliance topology must always be present as a key.
            TopologyEnum topKey = complianceTopologyEnum;

            if (TopologyEnum.WYE == complianceTopologyEnum)
            {
                topKey = TopologyEnum.WyeNeutral;
            }

            if (!topologyToMsrPrmListMap.TryGetValue(topKey, out msrPrmList))
            {
                // The compliance topology didn't found
                ruleRes = ComplianceResultEnum.PARAMETER_MAPPING_ERROR;
                return;
            }

            if (null == msrPrmList)
            {
                // The parameter list is null
                ruleRes = ComplianceResultEnum.RULE_CONTAINS_NULL_PARAMETERS;
                return;
            }

            ruleRes = ComplianceResultEnum.VALID;
            return;
        }

        /// <summary>
        ///     Is event has computed by configuration in case the config is GeneratedBy == true
        ///     Is event has not computed by configuration in case the config is GeneratedBy == false
        /// </summary>
        /// <param name="comp">The com.</param>
        /// <param name="eventClassToGeneratedByMap">The event class to generated by map.</param>
        /// <param name="eventClassToComputedConfigIDListMap">The event class to computed configId list map.</param>
        /// <param name="powerQualityEvent">The power quality event.</param>
        /// <returns>true if event has computed by configuration</returns>
        public static bool IsEventHasCorrectGeneratedBy(FENROBEXLocalComponent comp,
            Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap,
            Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap,
            PQEvent powerQualityEvent)
        {
            GeneratedByEnum generatedBy;
            // Classes missing from the map, and any setting other than Calculated or Detected,
            // count as not matching.
            if (eventClassToGeneratedByMap.TryGetValue(powerQualityEvent.Class, out generatedBy))
            {
                // A Calculated setting accepts every event of the class, whatever the event's own
                // GeneratedBy text.
                if (generatedBy == GeneratedByEnum.Calculated)
                {
                    return true;
                }

                if (generatedBy ==GeneratedByEnum.Detected)
                {
                    // Events are compared by the enum's name string, so any value other than the
                    // exact text of Calculated, including null, passes as detected.
                    if (powerQualityEvent.GeneratedBy != GeneratedByEnum.Calculated.ToString())
                    {
                        return true; 
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the compliance event generated by.
        /// </summary>
        /// <param name="comp">The component.</param>
        /// <param name="eventClassToEventIDListMap">The event class to event ID list map.</param>
        /// <param name="eventClassList">The event class list.</param>
        /// <param name="isEventsNotCalculated">True if the events are not calculated.</param>
        /// <returns></returns>
        private static HashSet<string> GetComplianceEventGeneratedBy(FENROBEXLocalComponent comp,
                        Dictionary<EventClass, List<uint>> eventClassToEventIDListMap, List<EventClass> eventClassList, out bool isEventsNotCalculated)
        {
            List<uint> tmpVal;
            var retVal = new HashSet<string>();
            
            // Both configuration lookups dereference the result of GetLastConfiguration, so each
            // configuration must exist on the component; only a value of a different type becomes
            // null through the as cast.
            var detectedEventsConf = ((SolsaVel)comp).GetLastConfiguration(StandardConfigurationEnum.DetectedEvents)
                .ConfigurationValue as FENROBEXValue<ListValuesContainer<uint>>;

            ListValuesContainer<uint> calculatedEventsList = null;
            var calculatedEventsConf = ((SolsaVel)comp).GetLastConfiguration(StandardConfigurationEnum.CalculatedEvents)
                .ConfigurationValue as FENROBEXValue<ListValuesContainer<uint>>;

            // Null return together with isEventsNotCalculated = true means no usable event
            // configuration; callers must test the flag before using the set.
            if(detectedEventsConf==null && calculatedEventsConf==null)
            {
                isEventsNotCalculated = true;
                return null;
            }
            // Only the calculated events are configured
            if (detectedEventsConf==null)
            {
                // With only the calculated list configured, every mapped class must have its first
                // event ID in that list, or the whole result is discarded.
                calculatedEventsList = calculatedEventsConf.Value;

                if (calculatedEventsList == null || calculatedEventsList.Count == 0)
                {
                    isEventsNotCalculated = true;
                    return null;
                }

                // Classes absent from the ID map still add Detected, so an empty class list yields
                // an empty set, not null.
                foreach (var evRecord in eventClassList)
                {
                    if(eventClassToEventIDListMap.TryGetValue(evRecord,out tmpVal))
                    {
                        // Only the first ID of each class is checked; First throws if a class maps
                        // to an empty list.
                        var eventID = tmpVal.First();
                        // Check if the event id contains in List
                        if (calculatedEventsList != null && calculatedEventsList.Contains(eventID))
                        {
                            retVal.Add(GeneratedByEnum.Detected.ToString());                                
                        }
                        else
                        // In case the event id isn't contains in List
                        {
                            isEventsNotCalculated = true;
                            return null;
                        }
                    }
                    else
                    {
                        retVal.Add(GeneratedByEnum.Detected.ToString());
                    }
                }
                isEventsNotCalculated = false;
                return retVal;
            }
            var detectedEventsList = detectedEventsConf.Value;

            if (calculatedEventsConf != null)
                calculatedEventsList = calculatedEventsConf.Value;

            // Both lists null or empty means zero events of either kind are configured.
            if (detectedEventsList == null || detectedEventsList.Count == 0)
            {
                if (calculatedEventsList == null || calculatedEventsList.Count == 0)
                {
                    isEventsNotCalculated = true;
                    return null; //0 CALCULATED EVENTS 
                }
            }

            // Here the detected list is empty but the calculated list is not, so Detected is
            // returned at once without checking the class list.
            if (detectedEventsList == null || detectedEventsList.Count == 0)
            {
                isEventsNotCalculated = false;
                retVal.Add(GeneratedByEnum.Detected.ToString());
                return retVal;
            }
            
            foreach (var evRecord in eventClassList)
            {
                if (eventClassToEventIDListMap.TryGetValue(evRecord, out tmpVal))
                {
                    var eventID = tmpVal.First();
                    // An ID in the detected list adds Calculated, and one found only in the
                    // calculated list adds Detected. The strings are deliberately crossed, and
                    // IsEventHasCorrectGeneratedBy expects this crossed meaning.
                    if (detectedEventsList.Contains(eventID))
                    {
                        retVal.Add(GeneratedByEnum.Calculated.ToString());
                    }
                    else
                    {
                        if (calculatedEventsList != null && calculatedEventsList.Contains(eventID))
                        {
                            retVal.Add(GeneratedByEnum.Detected.ToString());
                        }
                        else
                        {
                            // One class whose ID is in neither list voids the whole result, even
                            // if earlier classes matched.
                            isEventsNotCalculated = true;
                            return null;
                        }
                    }
                }
                else
                {
                    retVal.Add(GeneratedByEnum.Detected.ToString());
                }
            }
            // The set can hold both strings when classes differ, so callers may get two values.
            isEventsNotCalculated = false;
            return retVal;
        }

        /// <summary>
        /// Gets the compliance event mapping.
        /// </summary>
        /// <param name="eventIDList">The event identifier list.</param>
        /// <returns></returns>
        internal static Dictionary<EventClass, List<uint>> GetComplianceEventMapping(List<uint> eventIDList)
        {
            return FENROBEXEventDetectionManager.Instance.GetEventsClassMapping(eventIDList);
        }

        /// <summary>
        /// Is event belongs to the feeder and network.
        /// </summary>
        /// <param name="curEvent">The current event.</param>
        /// <param name="feeder">The feeder.</param>
        /// <param name="network">The network.</param>
        /// <returns></returns>
        private static bool IsEventInFeederNetwork(PQEvent curEvent, uint feeder, uint network)
        {
            // An event on the same network matches even when its feeder differs, as long as every
            // feeder on the event is 0. A 0 feeder is taken to mean the event is not tied to any
            // feeder.
            if (curEvent.Networks.Contains(network))
            {
                if (!curEvent.Feeders.Contains(feeder))
                {
                    var isNoHasSources = true;
                    foreach (var src in curEvent.Feeders)
                    {
                        if (0 != src)
                        {
                            isNoHasSources = false;
                            break;
                        }
                    }

                    if (!isNoHasSources)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // On a different network the event still matches if it lists this feeder number.
                if (!curEvent.Feeders.Contains(feeder))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the reference measurement parameters that the rule is defined on as reference.
        /// </summary>
        /// <param name="statisticRule">The statistic rule.</param>
        /// <param name="complianceTopologyEnum">The compliance topology enum.</param>
        /// <param name="msrPrmList">The MSR PRM list.</param>
        /// <param name="ruleRes">The rule res.</param>
        private static void GetRefMeasureParamList(StatisticRuleAndParams statisticRule, TopologyEnum complianceTopologyEnum, out List<MeasurementParameterBase> msrPrmList, out ComplianceResultEnum ruleRes)
        {
            msrPrmList = null;

            // Mirrors GetMeasureParamList for the reference (limit-by) parameters, with the
            // reference-specific error codes.
            if (1 == statisticRule.LimitByMeasurePrmMap.Count)
            {
                // In the UI, it is allowed to apply a rule only on one topology and it does not has to be according to the compliance topology
                msrPrmList = statisticRule.LimitByMeasurePrmMap.First().Value;

                if (null == msrPrmList)
                {
                    // The parameter list is null
                    ruleRes = ComplianceResultEnum.RULE_NULL_REFER_PARAMETERS;
                    return;
                }
            }
            else
            {
                TopologyEnum topKey = complianceTopologyEnum;

                if (TopologyEnum.WYE == complianceTopologyEnum)
                {
                    topKey = TopologyEnum.WyeNeutral;
                }

                if (!statisticRule.LimitByMeasurePrmMap.TryGetValue(topKey, out msrPrmList))
                {
                    // The compliance topology didn't found
                    ruleRes = ComplianceResultEnum.REFER_PARAMETER_MAPPING_ERROR;
                    return;
                }

                if (null == msrPrmList)
                {
                    // The parameter list is null
                    ruleRes = ComplianceResultEnum.RULE_NULL_REFER_PARAMETERS;
                    return;
                }
            }

            ruleRes = ComplianceResultEnum.VALID;
            return;
        }

        /// <summary>
        /// Gets the non flagged MSR data list.
        /// </summary>
        /// <param name="parameterDataAndTimeRange">The parameter data and time range.</param>
        /// <param name="curMsrPrm">The current MSR PRM.</param>
        /// <param name="eventList">The event list.</param>
        /// <param name="userSelectedFlaggedTimeRangeInTicksList">Time range in ticks list of user selected flagged measurement.</param>
        /// <returns></returns>
        private static ParameterDataAndTimeRange<float> GetNonFlaggedMsrData(ParameterDataAndTimeRange<float> parameterDataAndTimeRange, MeasurementParameterBase curMsrPrm, List<PQEvent> eventList, List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList)
        {
            // The start, end and data lists must be index-aligned and equal in length; all three
            // are indexed with the same i.
            var historicalDataCount = parameterDataAndTimeRange.StartTimeList.Count;
            var retParameterDataAndTimeRange = parameterDataAndTimeRange;

            // filter event by phase;
            var newEventlist = FilterEventByPrmPhase(curMsrPrm, eventList);
            var newEventCount = newEventlist.Count;

            // Check if there are user selected flagged range or events has been found and can applayed
            if ((0 < newEventCount) || (null != userSelectedFlaggedTimeRangeInTicksList))
            {
                var startTimeList = new List<long>();
                var endTimeList = new List<long>();
                var historicalDataList = new List<float>();
                // The temp aliases let the second pass write into whichever fresh lists exist at
                // that point. After flag filtering they are re-pointed at new lists, so the flag
                // pass output is left untouched.
                var tempStartTimeList = startTimeList;
                var tempEndTimeList = endTimeList;
                var tempHistoricalDataList = historicalDataList;
                // first, remove the data that contained in the user selected flagged time range in ticks
                if (null != userSelectedFlaggedTimeRangeInTicksList)
                {
                    for (int i = 0; i < historicalDataCount; i++)
                    {
                        bool isContainInFlag = false;
                        for (int j = 0; j < userSelectedFlaggedTimeRangeInTicksList.Count; j++)
                        {
                            // Overlap is tested with half-open intervals: an interval that only
                            // touches a flag boundary is kept.
                            if (parameterDataAndTimeRange.StartTimeList[i] < userSelectedFlaggedTimeRangeInTicksList[j].EndTime
                                          && parameterDataAndTimeRange.EndTimeList[i] > userSelectedFlaggedTimeRangeInTicksList[j].StartTime)
                            {
                                isContainInFlag = true;
                                break;
                            }
                         else if (
                         parameterDataAndTimeRange.EndTimeList[i] < userSelectedFlaggedTimeRangeInTicksList[j].StartTime)
                            {
                                break;
                            }                          
                        }
                        if (false == isContainInFlag)
                        {
                            tempHistoricalDataList.Add(parameterDataAndTimeRange.HistoricalDataList[i]);
                            tempStartTimeList.Add(parameterDataAndTimeRange.StartTimeList[i]);
                            tempEndTimeList.Add(parameterDataAndTimeRange.EndTimeList[i]);
                        }
                    }

                    historicalDataCount = startTimeList.Count;
                    // The flag-filtered result replaces the input, so the event pass scans only
                    // the surviving intervals.
                    parameterDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, historicalDataList);

                    startTimeList = new List<long>();
                    endTimeList = new List<long>();
                    historicalDataList = new List<float>();

                    tempStartTimeList = startTimeList;
                    tempEndTimeList = endTimeList;
                    tempHistoricalDataList = historicalDataList;
                }

                // i0 is never reset between intervals, so this is a single merge pass. It needs
                // both the intervals and the filtered events sorted by time, or overlaps are
                // skipped.
                var i0 = 0;
                for (int i = 0; i < historicalDataCount; i++)
                {
                    var isContainInEvent = false;
                    while (i0 < newEventCount)
                    {
                        // the current flagged event end time is before the current interval start time
                        if (newEventlist[i0].EndTime.TicksTelroLor <= parameterDataAndTimeRange.StartTimeList[i])
                        {
                            i0++;
                            continue;
                        }

                        // we know that newEventList[i0].EndTime.TicksTelroLor > parameterDataAndTimeRange.StartTimeList[i]
                        if ((parameterDataAndTimeRange.StartTimeList[i] < newEventlist[i0].EndTime.TicksTelroLor) &&
                            (parameterDataAndTimeRange.EndTimeList[i] > newEventlist[i0].StartTime.TicksTelroLor))
                        {
                            isContainInEvent = true;
                            break;
                        }

                        // The event lies wholly after this interval, so the interval is kept and
                        // the same event is tested against the next one.
                        if (parameterDataAndTimeRange.EndTimeList[i] <= newEventlist[i0].StartTime.TicksTelroLor)
                        {
                            break;
                        }
                    }

                    if (!isContainInEvent)
                    {
                        tempHistoricalDataList.Add(parameterDataAndTimeRange.HistoricalDataList[i]);
                        tempStartTimeList.Add(parameterDataAndTimeRange.StartTimeList[i]);
                        tempEndTimeList.Add(parameterDataAndTimeRange.EndTimeList[i]);
                    }
                }

                retParameterDataAndTimeRange = new ParameterDataAndTimeRange<float>(tempStartTimeList, 
                                                                              tempEndTimeList,
                                                                              tempHistoricalDataList);
            }
                       
            return retParameterDataAndTimeRange;
        }

        /// <summary>
        /// Gets the non flagged MSR data list.
        /// </summary>
        /// <param name="parameterMinDataAndTimeRange">The parameter min data and time range.</param>
        /// <param name="parameterMaxDataAndTimeRange">The parameter MAX data and time range.</param>
        /// <param name="eventList">The event list.</param>
        /// <param name="userSelectedFlaggedTimeRangeInTicksList">Time range in ticks list of user selected flagged measurement.</param>
        /// <param name="curMsrPrm">The current MSR PRM.</param>
        /// <param name="historicalMinDataListNotFlaged">The historical minimum data list notflaged.</param>
        /// <param name="historicalMaxDataListNotFlaged">The historical maximum data list notflaged.</param>
        /// <param name="startTimeList">The start time list.</param>
        /// <param name="endTimeList">The end time list.</param>
        private static void GetNonFlaggedMsrData(ParameterDataAndTimeRange<float> parameterMinDataAndTimeRange, ParameterDataAndTimeRange<float> parameterMaxDataAndTimeRange, List<PQEvent> eventList, List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList, MeasurementParameterBase curMsrPrm, out List<float> historicalMinDataListNotFlaged, out List<float> historicalMaxDataListNotFlaged, out List<long> startTimeList, out List<long> endTimeList)
        {
            // The min series is assumed to share the max series' times and count; only the max
            // times are used to decide what is dropped, and the min value at the same index goes
            // with it.
            var historicalDataCount = parameterMaxDataAndTimeRange.StartTimeList.Count;

            // filter event by phase;
            var newEventlist = FilterEventByPrmPhase(curMsrPrm, eventList);
            var newEventCount = newEventlist.Count;

            // Check if there are user selected flagged range or events has been found and can applayed
            if ((0 < newEventCount) || (null != userSelectedFlaggedTimeRangeInTicksList))
            {                                
                // The output lists are filled first by the flag pass and then become the backing
                // of the new ranges; fresh lists then take the event pass output.
                historicalMaxDataListNotFlaged = new List<float>();
                historicalMinDataListNotFlaged = new List<float>();
                startTimeList = new List<long>();
                endTimeList = new List<long>();
                // first, remove the data that contained in the user selected flagged time range in ticks
                if (null != userSelectedFlaggedTimeRangeInTicksList)
                {
                    for (int i = 0; i < historicalDataCount; i++)
                    {
                        bool isContainInFlag = false;
                        for (int j = 0; j < userSelectedFlaggedTimeRangeInTicksList.Count; j++)
                        {
                            if (parameterMaxDataAndTimeRange.StartTimeList[i] < userSelectedFlaggedTimeRangeInTicksList[j].EndTime
                                          && parameterMaxDataAndTimeRange.EndTimeList[i] > userSelectedFlaggedTimeRangeInTicksList[j].StartTime)
                            {
                                isContainInFlag = true;
                                break;
                            }
                            else if (
                         parameterMaxDataAndTimeRange.EndTimeList[i] < userSelectedFlaggedTimeRangeInTicksList[j].StartTime)
                            {
                                break;
                            }
                        }
                        if (false == isContainInFlag)
                        {
                            historicalMaxDataListNotFlaged.Add(parameterMaxDataAndTimeRange.HistoricalDataList[i]);
                            historicalMinDataListNotFlaged.Add(parameterMinDataAndTimeRange.HistoricalDataList[i]);
                            startTimeList.Add(parameterMaxDataAndTimeRange.StartTimeList[i]);
                            endTimeList.Add(parameterMaxDataAndTimeRange.EndTimeList[i]);
                        }
                    }

                    historicalDataCount = startTimeList.Count;
                    parameterMaxDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, historicalMaxDataListNotFlaged);
                    parameterMinDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, historicalMinDataListNotFlaged);

                    historicalMaxDataListNotFlaged = new List<float>();
                    historicalMinDataListNotFlaged = new List<float>();
                    startTimeList = new List<long>();
                    endTimeList = new List<long>();
                }

                var i0 = 0;
                for (int i = 0; i < historicalDataCount; i++)
                {
                    var isContainInEvent = false;
                    while (i0 < newEventCount)
                    {
                        // the current flagged event end time is before the current interval start time
                        if (newEventlist[i0].EndTime.TicksTelroLor <= parameterMaxDataAndTimeRange.StartTimeList[i])
                        {
                            i0++;
                            continue;
                        }

                        // we know that newEventList[i0].EndTime.TicksTelroLor > parameterDataAndTimeRange.StartTimeList[i]
                        if ((parameterMaxDataAndTimeRange.StartTimeList[i] < newEventlist[i0].EndTime.TicksTelroLor) &&
                            (parameterMaxDataAndTimeRange.EndTimeList[i] > newEventlist[i0].StartTime.TicksTelroLor))
                        {
                            isContainInEvent = true;
                            break;
                        }

                        if (parameterMaxDataAndTimeRange.EndTimeList[i] <= newEventlist[i0].StartTime.TicksTelroLor)
                        {
                            break;
                        }
                    }

                    if (!isContainInEvent)
                    {
                        historicalMaxDataListNotFlaged.Add(parameterMaxDataAndTimeRange.HistoricalDataList[i]);
                        historicalMinDataListNotFlaged.Add(parameterMinDataAndTimeRange.HistoricalDataList[i]);
                        startTimeList.Add(parameterMaxDataAndTimeRange.StartTimeList[i]);
                        endTimeList.Add(parameterMaxDataAndTimeRange.EndTimeList[i]);
                    }
                }
            }
            else
            {
                // With nothing to filter, the out lists are the input's own lists, not copies;
                // changing them changes the caller's data.
                historicalMaxDataListNotFlaged = parameterMaxDataAndTimeRange.HistoricalDataList;
                historicalMinDataListNotFlaged = parameterMinDataAndTimeRange.HistoricalDataList;
                startTimeList = parameterMaxDataAndTimeRange.StartTimeList;
                endTimeList = parameterMaxDataAndTimeRange.EndTimeList;
            }
        }

        /// <summary>
        /// Filters the event by MSR PRM phase.
        /// </summary>
        /// <param name="curMsrPrm">The current MSR PRM.</param>
        /// <param name="eventList">The event list.</param>
        /// <returns></returns>
        private static List<PQEvent> FilterEventByPrmPhase(MeasurementParameterBase curMsrPrm, List<PQEvent> eventList)
        {
            // filter event by phase
            var newEventCount = eventList.Count;
            var newEventlist = eventList;
            // Only network/feeder parameters are filtered by phase; any other parameter type and
            // Source phase get the full event list.
            if (curMsrPrm is NetworkFeederMeasurementParameter)
            {
                var netFeederMsrPrm = curMsrPrm as NetworkFeederMeasurementParameter;
                if (netFeederMsrPrm.Phase == PhaseMeasurementEnum.Source)
                {
                    return eventList;
                }

                HashSet<EventsPhasesEnum> eventPhasesEnumHash;
                bool isVolt, isCurrent;
                // When the phase cannot be converted, the original list is returned unfiltered.
                if (PhaseConvertersUtility.TryConvertFromPhaseMsrToEventPhase(netFeederMsrPrm.Phase, out eventPhasesEnumHash, out isVolt, out isCurrent))
                {
                    newEventlist = new List<PQEvent>();
                    // A parameter of both voltage and current keeps an event if either its voltage
                    // or its current phases share a phase with the parameter.
                    if (isVolt && isCurrent)
                    {
                        for (int i = 0; i < newEventCount; i++)
                        {
                            if (eventList[i].VoltagePhases.NamePhases.Intersect(eventPhasesEnumHash).Any())
                            {
                                newEventlist.Add(eventList[i]);
                            }
                            else if (eventList[i].CurrentPhases.NamePhases.Intersect(eventPhasesEnumHash).Any())
                            {
                                newEventlist.Add(eventList[i]);
                            }
                        }
                    }
                    else if (isVolt)
                    {
                        for (int i = 0; i < newEventCount; i++)
                        {
                            if (eventList[i].VoltagePhases.NamePhases.Intersect(eventPhasesEnumHash).Any())
                            {
                                newEventlist.Add(eventList[i]);
                            }
                        }
                    }
                    else if (isCurrent)
                    {
                        for (int i = 0; i < newEventCount; i++)
                        {
                            if (eventList[i].CurrentPhases.NamePhases.Intersect(eventPhasesEnumHash).Any())
                            {
                                newEventlist.Add(eventList[i]);
                            }
                        }
                    }
                }               
            }

            return newEventlist;
        }

        /// <summary>
        /// Gets the source network feeder.
        /// </summary>
        /// <param name="network">The network.</param>
        /// <param name="feeder">The feeder.</param>
        /// <param name="source">The source.</param>
        /// <param name="phaseEnum">The phase enum.</param>
        /// <param name="group">The group.</param>
        /// <param name="srcNum">The source number.</param>
        /// <param name="netNum">The network number.</param>
        /// <param name="feederNum">The feeder number.</param>
        private static void GetSourceNetworkFeeder(uint network, uint feeder, uint source, PhaseMeasurementEnum phaseEnum, Group group, out uint srcNum, out uint netNum, out uint feederNum)
        {
            // Outputs start at 0. Demand phases and any value not listed keep all three at 0, and
            // netNum is never set here. The network and group arguments are not read.
            srcNum = 0;
            netNum = 0;
            feederNum = 0;
            switch (phaseEnum)
            {
                case PhaseMeasurementEnum.VA_IA_PF:
                case PhaseMeasurementEnum.VB_IB_PF:
                case PhaseMeasurementEnum.VC_IC_PF:
                case PhaseMeasurementEnum.VAB_IAB_PF:
                case PhaseMeasurementEnum.VBC_IBC_PF:
                case PhaseMeasurementEnum.VCA_ICA_PF:
                case PhaseMeasurementEnum.THD_V_IA:
                case PhaseMeasurementEnum.THD_V_IB:
                case PhaseMeasurementEnum.THD_V_IC:
                case PhaseMeasurementEnum.THD_VAB_IAB:
                case PhaseMeasurementEnum.Line:
                case PhaseMeasurementEnum.IN:
                case PhaseMeasurementEnum.IL1L2:
                    feederNum = feeder;
                    break;
                case PhaseMeasurementEnum.THD_VBC_IBC:
                case PhaseMeasurementEnum.THD_VCA_ICA:
                case PhaseMeasurementEnum.THD_V_IN:
                case PhaseMeasurementEnum.HARM_V_IA:
                case PhaseMeasurementEnum.HARM_V_IB:
                case PhaseMeasurementEnum.HARM_V_IC:
                case PhaseMeasurementEnum.HARM_VAB_IAB:
                case PhaseMeasurementEnum.HARM_VBC_IBC:
                case PhaseMeasurementEnum.HARM_VCA_ICA:
                case PhaseMeasurementEnum.HARM_V_IN:
                case PhaseMeasurementEnum.THD_VM_IM:
                case PhaseMeasurementEnum.THD_VL1L2_IL1L2:
                case PhaseMeasurementEnum.THD_V_I1:
                case PhaseMeasurementEnum.THD_V_I2:
                case PhaseMeasurementEnum.HARM_V_I1:
                case PhaseMeasurementEnum.HARM_V_I2:
                case PhaseMeasurementEnum.HARM_VM_IM:
                case PhaseMeasurementEnum.HARM_VL1L2_IL1L2:
                case PhaseMeasurementEnum.ANGLE_VM_IM:
                case PhaseMeasurementEnum.ANGLE_VL1L2_IL1L2:
                    feederNum = feeder;
                    break;
                // Source phases carry only the source number; every other listed phase carries
                // only the feeder number.
                case PhaseMeasurementEnum.Source:
                    srcNum = source;
                    break;
                case PhaseMeasurementEnum.K_Factor_VA_IA:
                case PhaseMeasurementEnum.K_Factor_VB_IB:
                case PhaseMeasurementEnum.K_Factor_VC_IC:
                case PhaseMeasurementEnum.K_Factor_VAB_IAB:
                case PhaseMeasurementEnum.K_Factor_VBC_IBC:
                case PhaseMeasurementEnum.K_Factor_VCA_ICA:
                case PhaseMeasurementEnum.K_Factor_VM_IM:
                case PhaseMeasurementEnum.K_Factor_VL1L2_IL1L2:
                    feederNum = feeder;
                    break;
                case PhaseMeasurementEnum.Dmd_IA:
                case PhaseMeasurementEnum.Dmd_IB:
                case PhaseMeasurementEnum.Dmd_IC:
                case PhaseMeasurementEnum.Dmd_IAB:
                case PhaseMeasurementEnum.Dmd_IBC:
                case PhaseMeasurementEnum.Dmd_ICA:
                case PhaseMeasurementEnum.Dmd_PA:
                case PhaseMeasurementEnum.Dmd_PB:
                case PhaseMeasurementEnum.Dmd_PC:
                case PhaseMeasurementEnum.Dmd_PT:
                case PhaseMeasurementEnum.Dmd_PAB:
                case PhaseMeasurementEnum.Dmd_PBC:
                case PhaseMeasurementEnum.Dmd_PCA:
                case PhaseMeasurementEnum.Dmd_QA:
                case PhaseMeasurementEnum.Dmd_QB:
                case PhaseMeasurementEnum.Dmd_QC:
                case PhaseMeasurementEnum.Dmd_QT:
                case PhaseMeasurementEnum.Dmd_QAB:
                case PhaseMeasurementEnum.Dmd_QBC:
                case PhaseMeasurementEnum.Dmd_QCA:
                case PhaseMeasurementEnum.Dmd_SA:
                case PhaseMeasurementEnum.Dmd_SB:
                case PhaseMeasurementEnum.Dmd_SC:
                case PhaseMeasurementEnum.Dmd_ST:
                case PhaseMeasurementEnum.Dmd_SAB:
                case PhaseMeasurementEnum.Dmd_SBC:
                case PhaseMeasurementEnum.Dmd_SCA:
                case PhaseMeasurementEnum.Dmd_I1:
                case PhaseMeasurementEnum.Dmd_I2:
                case PhaseMeasurementEnum.Dmd_P1:
                case PhaseMeasurementEnum.Dmd_P2:
                case PhaseMeasurementEnum.Dmd_Q1:
                case PhaseMeasurementEnum.Dmd_Q2:
                case PhaseMeasurementEnum.Dmd_S1:
                case PhaseMeasurementEnum.Dmd_S2:
                case PhaseMeasurementEnum.Dmd_PF:
                    break;
            }
        }

        /// <summary>
        /// Finds the event phases.
        /// </summary>
        /// <param name="comp">The com.</param>
        /// <param name="curEvent">The current event.</param>
        /// <returns></returns>
        private static HashSet<TagConfigEnum> FindEventPhases(FENROBEXLocalComponent comp, PQEvent curEvent)
        {
            // The component argument is not used; the tags come only from the event.
            var attNames = curEvent.GetTags();

            return attNames;
        }

        #endregion Static Methods

        #endregion Methods
    }
}
