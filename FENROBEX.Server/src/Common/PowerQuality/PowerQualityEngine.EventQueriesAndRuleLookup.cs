/*
 * Fetches power-quality events for compliance rules, filters them in memory per rule, and picks
 * the rule, limit or rule list that applies to a network's nominal value, phase topology or
 * measured value. Event fetching follows one path: gather the event classes, ask
 * FENROBEXEventDetectionManager how each class is generated, turn that map into a filter with
 * BuildEventFilter, then load the whole time range with a single GetPQEvents call. The per-rule
 * methods then take subsets of that one list, so no query is made per rule. Every range check uses
 * the same RangeEnum rules, and all members are static, sharing state only through ref and out
 * arguments.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Server.Common.EventDetectionModule;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers;
using Npgsql.PostgresTypes;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Loads, in one query, every event that any event rule in eventRuleAndEventsList may need,
        /// and replaces eventClassToGeneratedByMap and eventClassToComputedConfigIDListMap with
        /// what the detection manager reports. When no class has a generated-by value other than
        /// NotCalculated, it returns an empty list without querying and sets isEventsNotCalcultaed
        /// to true. An empty map also ends this way.
        /// </summary>
        private static List<PQEvent> GetAllPQEventsForEventParam(FENROBEXLocalComponent comp, FENROBEXValue<ListValuesContainer<uint>> serverPQEventValue, FENROBEXValue<ListValuesContainer<uint>> deviceEventValue,
            Dictionary<EventClass, List<uint>> eventClassToEventIDListMap, long endTimeTicks, long startTimeTicks, uint network, uint feeder, List<EventRuleAndEvents> eventRuleAndEventsList,
            ConfigurationParameterAndValue timeShiftConfig, ref Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap, out Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap, out bool isEventsNotCalcultaed)
        {
            int count = eventRuleAndEventsList.Count;
            List<EventClass> allEventClassList = new List<EventClass>();

            // Builds a list of distinct event classes, in the order each class first appears
            // across the rules, so the manager and the filter see each class once.
            for (int j = 0; j < count; j++)
            {
                foreach (var eventClass in eventRuleAndEventsList[j].EventClassList)
                {
                    if (!allEventClassList.Contains(eventClass))
                    {
                        allEventClassList.Add(eventClass);
                    }
                }
            }

            // The ref map passed in is overwritten here, so callers read the refreshed
            // generated-by values after the call.
            eventClassToGeneratedByMap = FENROBEXEventDetectionManager.Instance.GetComplianceEventGeneratedByWithNotCalculated(comp, allEventClassList, eventClassToEventIDListMap, serverPQEventValue, deviceEventValue, out bool isUserTagOnly, out eventClassToComputedConfigIDListMap);

            // The filter is built before the NotCalculated check, but it is only used when the
            // query below runs.
            FiltersGroupContainer eventFilter = BuildEventFilter(eventClassToGeneratedByMap, eventClassToComputedConfigIDListMap);
            isEventsNotCalcultaed = false;
            bool allEventsNotCalculated = false;
            // The loop stops at the first class whose value is not NotCalculated. For example, a
            // map of {A: NotCalculated, B: NoCustomerEvent} sets the flag at B, and events are
            // loaded.
            foreach (var kvp in eventClassToGeneratedByMap)
            {
                if (kvp.Value != GeneratedByEnum.NotCalculated)
                {
                    allEventsNotCalculated = true;
                    break;
                }
            }

            // This branch runs only when every class is NotCalculated or the map is empty, so a
            // query that would match nothing is skipped.
            if (!allEventsNotCalculated)
            {
                isEventsNotCalcultaed = true;
                return new List<PQEvent>();
            }

            // Get all events at once
            PQZDateTime pqzStartTime = new PQZDateTime(startTimeTicks);
            // Both bounds are wrapped in PQZDateTime so that GetPQEvents receives them in its
            // TicksTelroLor form.
            PQZDateTime pqzEndTime = new PQZDateTime(endTimeTicks);

            // uint.MaxValue with TopCount sets the count limit to the largest value, so the whole
            // range is returned in one call.
            return comp.GetPQEvents(pqzStartTime.TicksTelroLor, pqzEndTime.TicksTelroLor, eventFilter, uint.MaxValue, LimitTypeEnum.TopCount, true, false, false);
        }

        /// <summary>
        /// Created as a speed up for DataBase
        /// </summary>
        /// <returns>List of needed events per event rule</returns>
        private static List<PQEvent> GetPQEventsForEventRule(FENROBEXLocalComponent comp, Dictionary<EventClass, List<uint>> eventClassToEventIDListMap, List<EventClass> eventClassList, HashSet<byte> userTagSet,
            RuleEvent ruleEvent, TopologyEnum complianceTopologyEnum, bool isMultiGeneratedBy, uint network, uint feeder, ref List<PQEvent> eventList)
        {
            // Selects the events in eventList that match one RuleEvent: the class must be in
            // eventClassList, the user tag must be allowed, the deviation must fall within UpLimit
            // and DownLimit under DeviationRangeType, and the duration must fall within the rule's
            // duration bounds under DurationRangeType. The result keeps the order of eventList.
            float upLimit = ruleEvent.UpLimit;
            float downLimit = ruleEvent.DownLimit;

            bool isGetAllUserTags = false;
            // A tag of 0 in the set works as a wildcard, so events with any user tag pass the tag
            // check.
            if (userTagSet.Contains((byte)0))
            {
                isGetAllUserTags = true;
            }

            List<PQEvent> ret = new List<PQEvent>();
            int count = eventList.Count;
            for (int i = 0; i < count; i++)
            {
                PQEvent ev = eventList[i];
                // List.Contains is a linear scan, so each event costs time in proportion to the
                // number of classes in eventClassList.
                if (eventClassList.Contains(ev.Class))
                {
                    if (isGetAllUserTags || userTagSet.Contains(ev.UserTag))
                    {
                        bool isIncluded = false;
                        // The duration is compared in milliseconds, the same unit as
                        // MinDurationMilliSec and MaxDurationMilliSec.
                        float cur = (float)ev.Duration.TotalMilliseconds;
                        float deviation = ev.Deviation;
                        float maxDurationMilliSec = ruleEvent.MaxDurationMilliSec;
                        float minDurationMilliSec = ruleEvent.MinDurationMilliSec;

                        var deviationRngType = ruleEvent.DeviationRangeType;
                        var durationRngType = ruleEvent.DurationRangeType;

                        // An event needs both a deviation match and a duration match. Example:
                        // with limits 10 and 90 under CloseBoth, and durations from 10 to 60000
                        // under OpenFromRightCloseFromLeft, an event with deviation 50 and
                        // duration 10 ms passes the deviation check but fails the duration check,
                        // because 10 is not above 10. A NaN deviation fails every case, and a
                        // RangeType value not listed here leaves the event out.
                        switch (deviationRngType)
                        {
                            case RangeEnum.OpenFromRightCloseFromLeft:

                                if (downLimit < deviation && deviation <= upLimit)
                                {
                                    isIncluded = IsEventInRange(minDurationMilliSec, maxDurationMilliSec, cur, durationRngType);
                                }
                                break;

                            case RangeEnum.CloseFromRightOpenFromLeft:

                                if (downLimit <= deviation && deviation < upLimit)
                                {
                                    isIncluded = IsEventInRange(minDurationMilliSec, maxDurationMilliSec, cur, durationRngType);
                                }
                                break;

                            case RangeEnum.CloseBoth:

                                if (downLimit <= deviation && deviation <= upLimit)
                                {
                                    isIncluded = IsEventInRange(minDurationMilliSec, maxDurationMilliSec, cur, durationRngType);
                                }
                                break;

                            case RangeEnum.OpenBoth:

                                if (downLimit < deviation && deviation < upLimit)
                                {
                                    isIncluded = IsEventInRange(minDurationMilliSec, maxDurationMilliSec, cur, durationRngType);
                                }
                                break;
                        }

                        // isIncluded stays false unless a case above matched, so events are added
                        // only on an explicit match.
                        if (isIncluded)
                        {
                            ret.Add(ev);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Tests curValue against the two bounds, with the range type choosing which ends are
        /// inclusive, and returns false for a range type not listed and for a NaN value. Example
        /// with bounds 10 and 20: OpenFromRightCloseFromLeft accepts 20 but rejects 10,
        /// CloseFromRightOpenFromLeft accepts 10 but rejects 20, CloseBoth accepts both, and
        /// OpenBoth accepts neither.
        /// </summary>
        private static bool IsEventInRange(float downLimit, float upLimit, float curValue, RangeEnum rangeType)
        {
            bool ret = false;
            switch (rangeType)
            {
                case RangeEnum.OpenFromRightCloseFromLeft:

                    if (downLimit < curValue && curValue <= upLimit)
                    {
                        ret = true;
                    }
                    break;

                case RangeEnum.CloseFromRightOpenFromLeft:

                    if (downLimit <= curValue && curValue < upLimit)
                    {
                        ret = true;
                    }
                    break;

                case RangeEnum.CloseBoth:

                    if (downLimit <= curValue && curValue <= upLimit)
                    {
                        ret = true;
                    }
                    break;

                case RangeEnum.OpenBoth:

                    if (downLimit < curValue && curValue < upLimit)
                    {
                        ret = true;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Created as a speed up for DataBase
        /// </summary>
        /// <returns>List of needed events per event rule</returns>
        private static List<PQEvent> GetPQEventsForEventDeltaRule(FENROBEXLocalComponent comp, Dictionary<EventClass, List<uint>> eventClassToEventIDListMap, List<EventClass> eventClassList, HashSet<byte> userTagSet,
           RuleEventDelta ruleEventDelta, TopologyEnum complianceTopologyEnum, bool isMultiGeneratedBy, uint network, uint feeder, ref List<PQEvent> eventList)
        {
            // Selects events for a delta rule with the same class and user-tag checks as
            // GetPQEventsForEventRule. The event's Deviation is then tested against MinDeltaLimit
            // and MaxDeltaLimit under DeviationRangeType, and duration plays no part.
            float upLimit = ruleEventDelta.MaxDeltaLimit;
            float downLimit = ruleEventDelta.MinDeltaLimit;

            bool isGetAllUserTags = false;
            // As in the event rule, a tag of 0 in the set accepts every user tag.
            if (userTagSet.Contains((byte)0))
            {
                isGetAllUserTags = true;
            }

            List<PQEvent> ret = new List<PQEvent>();
            int count = eventList.Count;
            for (int i = 0; i < count; i++)
            {
                PQEvent ev = eventList[i];
                if (eventClassList.Contains(ev.Class))
                {
                    if (isGetAllUserTags || userTagSet.Contains(ev.UserTag))
                    {
                        float maxDurationMilliSec = ruleEventDelta.MaxDeltaLimit;
                        float minDurationMilliSec = ruleEventDelta.MinDeltaLimit;
                        float deviation = ev.Deviation;
                        var deviationRngType = ruleEventDelta.DeviationRangeType;
                        // The delta limits are passed as the lower and upper bounds of
                        // IsEventInRange. For example, limits 5 and 15 under OpenBoth keep an
                        // event with deviation 10 and drop one with deviation 15.
                        if (IsEventInRange(minDurationMilliSec, maxDurationMilliSec, deviation, deviationRngType))
                        {
                            ret.Add(ev);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Get all events for statistic rules
        /// </summary>
        private static List<PQEvent> GetAllPQEventsForStatisticParam(FENROBEXLocalComponent comp, FENROBEXValue<ListValuesContainer<uint>> serverPQEventValue, FENROBEXValue<ListValuesContainer<uint>> deviceEventValue,
            bool isAllPrmsFlagEventsTheSame,ref Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap, Dictionary<EventClass, List<uint>> eventClassToServerEventIDListMap, long endTimeTicks, long startTimeTicks, uint network, uint feeder,
            List<StatisticRuleAndParams> statisticRuleAndParamsList, FiltersGroupContainer filtersGroupContainer, ref Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap, ref Dictionary<TimeRangeInTicks, List<PQEvent>> timeRangeToEventListMap, MeasurementParameterBase msrPrm)
        {

            // Returns null when neither branch below runs, that is, when all parameters share the
            // same flag events, the group is not FREQ or FREQBYPHASE, and timeRangeToEventListMap
            // already has an entry for this exact start and end.
            List<PQEvent> eventListForCompliance = null;

            // When the parameters flag different events, the class list, generated-by map,
            // computed config IDs and filter are rebuilt from the rules' exclusion lists, and the
            // container passed in is not used for the query.
            if (!isAllPrmsFlagEventsTheSame)
            {
                int count = statisticRuleAndParamsList.Count;
                List<EventClass> eventClassList = new List<EventClass>(); 
                // Collects distinct classes from every rule's EventToExcludeList, in the order
                // each first appears.
                for (int j = 0; j < count; j++)
                {
                    foreach (var eventClassFromExclude in statisticRuleAndParamsList[j].EventToExcludeList)
                    {
                        if (!eventClassList.Contains(eventClassFromExclude))
                        {
                            eventClassList.Add(eventClassFromExclude);
                        }
                    }
                }

                // eventClassToGeneratedByMap and eventClassToComputedConfigIDListMap are replaced
                // through their ref parameters, so the caller sees the maps built for this
                // parameter.
                eventClassToGeneratedByMap = FENROBEXEventDetectionManager.Instance.GetComplianceEventGeneratedByWithNotCalculated(comp, eventClassList, eventClassToServerEventIDListMap,
                    serverPQEventValue, deviceEventValue, out bool isUserTagOnly, out eventClassToComputedConfigIDListMap);

                filtersGroupContainer = BuildEventFilter(eventClassToGeneratedByMap, eventClassToComputedConfigIDListMap);
                eventListForCompliance = comp.GetPQEvents(startTimeTicks, endTimeTicks, filtersGroupContainer, uint.MaxValue, LimitTypeEnum.TopCount, true, false, false);
            }
            else if (msrPrm.GroupCode == "FREQ" || msrPrm.GroupCode == "FREQBYPHASE" || !timeRangeToEventListMap.ContainsKey(new TimeRangeInTicks(startTimeTicks, endTimeTicks)))
            {
                // Frequency groups are loaded again even when the range is already in
                // timeRangeToEventListMap. Other groups are queried only when the range is not
                // there. The filter used is the one the caller passed in.
                eventListForCompliance = comp.GetPQEvents(startTimeTicks, endTimeTicks, filtersGroupContainer, uint.MaxValue, LimitTypeEnum.TopCount, true, false, false);
            }

            return eventListForCompliance;
        }

        /// <summary>
        /// Builds one filter group per event class, based on how that class is generated.
        /// FENROBEXComputedConfig classes are matched on class, generated-by name, their computed
        /// config IDs and not-aggregated. NoCustomerEvent classes are matched on class and
        /// not-aggregated. Any other generated-by value, including NotCalculated, adds no group, so
        /// an all-NotCalculated map gives an empty container.
        /// </summary>
        internal static FiltersGroupContainer BuildEventFilter(Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap, Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap)
        {
            FiltersGroupContainer container = new FiltersGroupContainer();

            foreach (var kvp in eventClassToGeneratedByMap)
            {
                var eventClass = kvp.Key;
                var generatedBy = kvp.Value;
                // The generated-by filter is given the enum's ToString name, so it matches by
                // member name rather than by numeric value.
                if (generatedBy == GeneratedByEnum.FENROBEXComputedConfig)
                {
                    ClassFilter classFilter = new ClassFilter();
                    classFilter.AddSingleValue(eventClass);

                    GeneratedByFilter generatedByFilter = new GeneratedByFilter();
                    generatedByFilter.AddSingleValue(generatedBy.ToString());

                    IsAggregatedFilter isAggregatedFilter = new IsAggregatedFilter();
                    isAggregatedFilter.isAggregated = false;

                    ConfigIDFilter configIDFilter = new ConfigIDFilter();

                    List<uint> configIDsList;
                    // A class missing from the config-ID map still gets its group, with a
                    // ConfigIDFilter that holds no values.
                    if (eventClassToComputedConfigIDListMap.TryGetValue(eventClass, out configIDsList))
                    {
                        for (int i = 0; i < configIDsList.Count; i++)
                        {
                            // Config IDs are held as uint but are added to the filter as int.
                            configIDFilter.AddSingleValue((int)configIDsList[i]);
                        }
                    }

                    // All four filters go into one group, so the class and its conditions are kept
                    // together for that class. Each class has its own group in FilterGroups.
                    FiltersGroup group = new FiltersGroup();
                    group.AddFilter(classFilter);
                    group.AddFilter(generatedByFilter);
                    group.AddFilter(configIDFilter);
                    group.AddFilter(isAggregatedFilter);

                    container.FilterGroups.Add(group);
                }
                else if (generatedBy == GeneratedByEnum.NoCustomerEvent)
                {
                    // Groups for NoCustomerEvent have no generated-by or config-ID filter, so they
                    // limit only the class and the aggregation flag.
                    ClassFilter classFilter = new ClassFilter();
                    classFilter.AddSingleValue(eventClass);

                    IsAggregatedFilter isAggregatedFilter = new IsAggregatedFilter();
                    isAggregatedFilter.isAggregated = false;

                    FiltersGroup group = new FiltersGroup();
                    group.AddFilter(classFilter);
                    group.AddFilter(isAggregatedFilter);

                    container.FilterGroups.Add(group);
                }
            }

            return container;
        }

        /// <summary>
        /// Returns the events from eventToExcludeListForParam whose class is in eventClassList, in
        /// their original order. An empty class list gives an empty result.
        /// </summary>
        internal static List<PQEvent> GetPQEventsForStatisticRule(List<EventClass> eventClassList, List<PQEvent> eventToExcludeListForParam)
        {
            List<PQEvent> ret = new List<PQEvent>();
            int count = eventToExcludeListForParam.Count;
            for (int i = 0; i < count; i++)
            {
                PQEvent ev = eventToExcludeListForParam[i];
                if (eventClassList.Contains(ev.Class))
                {
                    ret.Add(ev);
                }
            }
            return ret;
        }

        /// <summary>
        /// Counts how many sync intervals of the measurement parameter fit in a span given in PQZ
        /// ticks. For example, a span of 86400 seconds with a 600-second SyncInterval gives 144.0.
        /// The result is a double, so a partial interval stays as a fraction.
        /// </summary>
        private static double NumOfIntervalsInFullData(long timeSpan, MeasurementParameterBase msrPrm)
        {
            PQZTimeSpan pqzTimeSpanFromDataForLongEvaluationPeriod = PQZTimeSpan.FromPQZTicks(timeSpan);
            double numOfIntervalsInFullDataCase = ((pqzTimeSpanFromDataForLongEvaluationPeriod.TotalSeconds) / msrPrm.SyncInterval.TimeIntervalInSec);
            return numOfIntervalsInFullDataCase;
        }

        /// <summary>
        /// Returns the event rule whose nominal range contains networkNominal, taking the first
        /// matching entry in enumeration order, or null when no range matches.
        /// </summary>
        private static RuleEventBase FindRuleForNominalNetwork(float networkNominal, EventRuleAndEvents eventRuleAndEvents)
        {
            RuleEventBase ret = null;
            // When ranges overlap, the entry enumerated first wins. For example, with CloseBoth
            // ranges [100,240] and [200,400], a nominal of 230 returns the first range's rule.
            foreach (var item in eventRuleAndEvents.ComplianceNominalRangeToEventBaseRuleMap)
            {
                var nominalRange = item.Key;
                switch (nominalRange.RangeType)
                {
                    case RangeEnum.OpenFromRightCloseFromLeft:

                        if (nominalRange.MinVal < networkNominal && networkNominal <= nominalRange.MaxVal)
                        {
                            ret = item.Value;
                            return ret;
                        }
                        break;

                    case RangeEnum.CloseFromRightOpenFromLeft:

                        if (nominalRange.MinVal <= networkNominal && networkNominal < nominalRange.MaxVal)
                        {
                            ret = item.Value;
                            return ret;
                        }
                        break;

                    case RangeEnum.CloseBoth:

                        if (nominalRange.MinVal <= networkNominal && networkNominal <= nominalRange.MaxVal)
                        {
                            ret = item.Value;
                            return ret;
                        }
                        break;

                    case RangeEnum.OpenBoth:

                        if (nominalRange.MinVal < networkNominal && networkNominal < nominalRange.MaxVal)
                        {
                            ret = item.Value;
                            return ret;
                        }
                        break;
                }
            }

            // ret is still null here, because each match returns at once.
            return ret;
        }

        /// <summary>
        /// Returns the total event-count limit for the first nominal range that contains
        /// networkNominal, using the same inclusive and exclusive rules as IsEventInRange.
        /// </summary>
        private static int FindTimeRangeTotalLimitInNominalNetwork(float networkNominal, ComplianceParam complianceParam)
        {

            foreach (var item in complianceParam.NominalToTotalEventNumLimitInTimeRangeMap)
            {
                var nominalRange = item.Key;
                switch (nominalRange.RangeType)
                {
                    case RangeEnum.OpenFromRightCloseFromLeft:

                        if (nominalRange.MinVal < networkNominal && networkNominal <= nominalRange.MaxVal)
                        {
                            return item.Value;
                        }
                        break;

                    case RangeEnum.CloseFromRightOpenFromLeft:

                        if (nominalRange.MinVal <= networkNominal && networkNominal < nominalRange.MaxVal)
                        {
                            return item.Value;
                        }
                        break;

                    case RangeEnum.CloseBoth:

                        if (nominalRange.MinVal <= networkNominal && networkNominal <= nominalRange.MaxVal)
                        {
                            return item.Value;
                        }
                        break;

                    case RangeEnum.OpenBoth:

                        if (nominalRange.MinVal < networkNominal && networkNominal < nominalRange.MaxVal)
                        {
                            return item.Value;
                        }
                        break;
                }
            }

            // When no range matches, int.MaxValue is returned, so a count of events can never
            // exceed it.
            return int.MaxValue;
        }

        /// <summary>
        /// Returns the list of range-to-rules entries for the first StatisticRuleDictionary key
        /// whose nominal range contains networkNominal and whose phase type fits the topology. When
        /// the rule is nominal-limitless, the nominal range is ignored and only the phase fit
        /// counts. Returns null when nothing matches.
        /// </summary>
        private static Dictionary<ValRange, List<RuleStatistic>> FindRuleForNominalNetworkAndPhase(float networkNominal, TopologyEnum complianceTopologyEnum, StatisticRuleAndParams statisticRule
            , MeasurementParameterBase msrPrm, CalculatedConfigIEEE519Individual calculatedConfigIEEE519 = null)
        {
            bool isTopologyValid = false;
            // isTopologyValid is false at the start of each pass, because a true value returns at
            // once. It becomes true only when this entry's range contains the nominal and its
            // phase type fits.
            if (!statisticRule.IsNominalLimitless)
            {
                foreach (var item in statisticRule.StatisticRuleDictionary)
                {
                    var phasesEnum = item.Key.PhasesType;
                    var nominalRange = item.Key.ComplianceNominalRange;

                    switch (nominalRange.RangeType)
                    {
                        case RangeEnum.OpenFromRightCloseFromLeft:

                            if (nominalRange.MinVal < networkNominal && networkNominal <= nominalRange.MaxVal)
                            {
                                isTopologyValid = IsTopologyMatchToPhase(complianceTopologyEnum, phasesEnum);
                            }
                            break;

                        case RangeEnum.CloseFromRightOpenFromLeft:

                            if (nominalRange.MinVal <= networkNominal && networkNominal < nominalRange.MaxVal)
                            {
                                isTopologyValid = IsTopologyMatchToPhase(complianceTopologyEnum, phasesEnum);
                            }
                            break;

                        case RangeEnum.CloseBoth:

                            if (nominalRange.MinVal <= networkNominal && networkNominal <= nominalRange.MaxVal)
                            {
                                isTopologyValid = IsTopologyMatchToPhase(complianceTopologyEnum, phasesEnum);
                            }
                            break;

                        case RangeEnum.OpenBoth:

                            if (nominalRange.MinVal < networkNominal && networkNominal < nominalRange.MaxVal)
                            {
                                isTopologyValid = IsTopologyMatchToPhase(complianceTopologyEnum, phasesEnum);
                            }
                            break;

                    }

                    if (isTopologyValid)
                    {
                        return item.Value;
                    }
                }
            }
            else // Limitless nominal voltage
            {
                // With a limitless nominal value, the first entry whose phase type fits the
                // topology is chosen.
                foreach (var item in statisticRule.StatisticRuleDictionary)
                {
                    var phasesEnum = item.Key.PhasesType;
                    isTopologyValid = IsTopologyMatchToPhase(complianceTopologyEnum, phasesEnum);

                    if (isTopologyValid)
                    {
                        return item.Value;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the rule list whose value range contains curVal, taking the first match in
        /// enumeration order, or null when none matches.
        /// </summary>
        private static List<RuleStatistic> FindRuleByMoreCriterion(Dictionary<ValRange, List<RuleStatistic>> rangeToRulesMap, float curVal)
        {
            // A NaN value fails every comparison, so the first entry is returned instead. First()
            // throws InvalidOperationException if the map is empty.
            if (float.IsNaN(curVal))
            {
                return rangeToRulesMap.First().Value;
            }

            foreach (var item in rangeToRulesMap)
            {
                var range = item.Key;
                var rulesList = item.Value;
                switch (range.RangeType)
                {
                    case RangeEnum.OpenFromRightCloseFromLeft:

                        if (range.MinVal < curVal && curVal <= range.MaxVal)
                        {
                            return rulesList;
                        }
                        break;

                    case RangeEnum.CloseFromRightOpenFromLeft:

                        if (range.MinVal <= curVal && curVal < range.MaxVal)
                        {
                            return rulesList;
                        }
                        break;

                    case RangeEnum.CloseBoth:

                        if (range.MinVal <= curVal && curVal <= range.MaxVal)
                        {
                            return rulesList;
                        }
                        break;

                    case RangeEnum.OpenBoth:

                        if (range.MinVal < curVal && curVal < range.MaxVal)
                        {
                            return rulesList;
                        }
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Reports whether a rule's phase type applies to the compliance topology. NoPhase fits
        /// every topology. The three topologies in the first group accept LineToLine and
        /// AllPhasesAndLine. SinglePhase2Wire and SinglePhase3Wire accept LineToNeutral and
        /// AllPhasesOnly. Any other topology fits only NoPhase.
        /// </summary>
        private static bool IsTopologyMatchToPhase(TopologyEnum complianceTopologyEnum, PhasesEnum phaseType)
        {
            if (phaseType == PhasesEnum.NoPhase)
            {
                return true;
            }

            // Example: ThreePhase4Wire with LineToNeutral returns false here, while
            // SinglePhase2Wire with LineToNeutral returns true in the next branch.
            if (complianceTopologyEnum == TopologyEnum.OneAndHalfPhase3Wire || complianceTopologyEnum == TopologyEnum.TwoPhase4Wire || complianceTopologyEnum == TopologyEnum.ThreePhase4Wire)
            {
                if (phaseType == PhasesEnum.LineToLine || phaseType == PhasesEnum.AllPhasesAndLine)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (complianceTopologyEnum == TopologyEnum.SinglePhase2Wire || complianceTopologyEnum == TopologyEnum.SinglePhase3Wire)
            {
                if (phaseType == PhasesEnum.LineToNeutral || phaseType == PhasesEnum.AllPhasesOnly)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Reached only for topologies in neither group when the phase type is not NoPhase.
            return false;
        }

        /// <summary>
        /// Fills in the probable low and high values for each rule interval, position i matching
        /// ruleIntervalsList[i]. The three ref lists must already hold at least as many items as
        /// ruleIntervalsList. The whole method runs only when the first status is
        /// NoDataForCalculations or ToLongToCalculate; otherwise all the lists stay unchanged.
        /// </summary>
        private static void CalcLowHighProb(List<RuleIntervals> ruleIntervalsList, List<float> HistoricalMinDataList, List<float> HistoricalMaxDataList, float measuredMinVal, float measuredMaxVal, bool isCanLoadFullMsrPrm,
                                                            ref List<ComplianceResultEnum> probMinHighStatusList, ref List<float> probMinValList, ref List<float> probMaxValList)
        {

            // Reading index 0 needs probMinHighStatusList to be non-empty. The status at position
            // 0 decides for every interval.
            if (probMinHighStatusList[0] == ComplianceResultEnum.NoDataForCalculations || probMinHighStatusList[0] == ComplianceResultEnum.ToLongToCalculate)
            {
                // Percentile receives a new list built from these snapshot arrays on each call, so
                // the historical lists passed in are never handed to it.
                float[] arrCopyMax = HistoricalMaxDataList.ToArray();
                float[] arrCopyMin = HistoricalMinDataList.ToArray();
                for (int i = 0; i < ruleIntervalsList.Count; i++)
                {
                    // A limit of 0 or 100 percent takes the measured minimum and maximum directly,
                    // with no percentile.
                    if (ruleIntervalsList[i].TimePercentLimit == 0 || ruleIntervalsList[i].TimePercentLimit == 100)
                    {
                        probMaxValList[i] = measuredMaxVal;
                        probMinValList[i] = measuredMinVal;
                        probMinHighStatusList[i] = ComplianceResultEnum.NoDataForCalculations;
                    }
                    else
                    {
                        if (isCanLoadFullMsrPrm)
                        {
                            // The high value is the TimePercentLimit percentile of the historical
                            // maxima, and the low value is the mirrored percentile of the minima.
                            // For example, a limit of 95 uses the 95th percentile of the maxima
                            // and the 5th percentile of the minima.
                            probMaxValList[i] = (float)CalculationUtils.Percentile(arrCopyMax.ToList(), ruleIntervalsList[i].TimePercentLimit, true);
                            probMinValList[i] = (float)CalculationUtils.Percentile(arrCopyMin.ToList(), 100 - ruleIntervalsList[i].TimePercentLimit, true);
                            probMinHighStatusList[i] = ComplianceResultEnum.NoDataForCalculations;
                        }
                        else
                        {
                            // Without full data, only the status changes, and the value lists at
                            // this position keep what they held.
                            probMinHighStatusList[i] = ComplianceResultEnum.ToLongToCalculate;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works the same as the RuleIntervals overload, but for RuleIntervalsByTarget. It reads
        /// only TimePercentLimit, and has the same preconditions, the same check on status 0 and
        /// the same percentile mirroring.
        /// </summary>
        private static void CalcLowHighProb(List<RuleIntervalsByTarget> ruleIntervalsList, List<float> HistoricalMinDataList, List<float> HistoricalMaxDataList, float measuredMinVal, float measuredMaxVal, bool isCanLoadFullMsrPrm,
                                                    ref List<ComplianceResultEnum> probMinHighStatusList, ref List<float> probMinValList, ref List<float> probMaxValList)
        {
            if (probMinHighStatusList[0] == ComplianceResultEnum.NoDataForCalculations || probMinHighStatusList[0] == ComplianceResultEnum.ToLongToCalculate)
            {
                float[] arrCopyMax = HistoricalMaxDataList.ToArray();
                float[] arrCopyMin = HistoricalMinDataList.ToArray();
                for (int i = 0; i < ruleIntervalsList.Count; i++)
                {
                    if (ruleIntervalsList[i].TimePercentLimit == 0 || ruleIntervalsList[i].TimePercentLimit == 100)
                    {
                        probMaxValList[i] = measuredMaxVal;
                        probMinValList[i] = measuredMinVal;
                        probMinHighStatusList[i] = ComplianceResultEnum.NoDataForCalculations;
                    }
                    else
                    {
                        if (isCanLoadFullMsrPrm)
                        {
                            probMaxValList[i] = (float)CalculationUtils.Percentile(arrCopyMax.ToList(), ruleIntervalsList[i].TimePercentLimit, true);
                            probMinValList[i] = (float)CalculationUtils.Percentile(arrCopyMin.ToList(), 100 - ruleIntervalsList[i].TimePercentLimit, true);
                            probMinHighStatusList[i] = ComplianceResultEnum.NoDataForCalculations;
                        }
                        else
                        {
                            probMinHighStatusList[i] = ComplianceResultEnum.ToLongToCalculate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one fixed low-high pair per statistic rule, in rule order. It does this only when
        /// finalLimitList is empty, so a second call with a filled list changes nothing.
        /// </summary>
        private static void CalculateLimitForConst(List<RuleStatistic> ruleStatisticList, ref List<RuleHighLowLimits> finalLimitList)
        {
            if (finalLimitList.Count == 0)
            {
                for (int i = 0; i < ruleStatisticList.Count; i++)
                {
                    finalLimitList.Add(new RuleHighLowLimits(ruleStatisticList[i].LowLimit, ruleStatisticList[i].HighLimit));
                }
            }
        }

        /// <summary>
        /// Fills the plain limits and the by-target limits side by side, so both lists gain one
        /// pair per rule in the same order. Only finalLimitList is checked for emptiness, so a
        /// by-target list that already holds items gets the new pairs added after them.
        /// </summary>
        private static void CalculateLimitForConst(List<RuleIntervalsByTarget> ruleStatisticList, ref List<RuleHighLowLimits> finalLimitList, ref List<RuleHighLowLimits> finalLimitByTargetList)
        {
            if (finalLimitList.Count == 0)
            {
                for (int i = 0; i < ruleStatisticList.Count; i++)
                {
                    finalLimitList.Add(new RuleHighLowLimits(ruleStatisticList[i].LowLimit, ruleStatisticList[i].HighLimit));
                    finalLimitByTargetList.Add(new RuleHighLowLimits(ruleStatisticList[i].LowLimitByTarget, ruleStatisticList[i].HighLimitByTarget));
                }
            }
        }

        /// <summary>
        /// Caps an evaluation period so that it covers at most maxMultBy times
        /// MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD sync intervals. A period under the cap is returned as
        /// given.
        /// </summary>
        private static long CalcEvaluationPeriodForNumOfIntervals(MeasurementParameterBase msrPrm, long tempEvaluationPeriodInTicks, double numOfIntervalsInFullDataCase, float maxMultBy = 1.0f)
        {
            // maxMultBy is truncated to an int before the multiplication. For example, 2.7 gives a
            // factor of 2, and any value below 1 gives 0, so any positive interval count is then
            // capped to a period of 0.
            int intervalsMaxNum = ((int)maxMultBy) * MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD;
            if (numOfIntervalsInFullDataCase > intervalsMaxNum)
            {
                // The new period is the capped count times one interval in PQZ ticks. For example,
                // a cap of 2 times the constant with a 600-second interval gives that many
                // 600-second intervals, expressed in ticks.
                long ticksPerIntervalInTicksPQZFormat = PQZTimeSpan.FromSeconds(msrPrm.SyncInterval.TimeIntervalInSec).TicksTelroLor;
                tempEvaluationPeriodInTicks = intervalsMaxNum * ticksPerIntervalInTicksPQZFormat;
            }
            return tempEvaluationPeriodInTicks;
        }


    }//end of class
}//end of namespace
