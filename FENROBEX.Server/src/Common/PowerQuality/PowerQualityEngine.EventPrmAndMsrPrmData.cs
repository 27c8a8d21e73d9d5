/*
 * Evaluates event-based compliance parameters for a compliance report and cuts measurement series
 * down to report intervals. Both event checks use one pipeline: fetch candidate events, aggregate
 * the list in place, and filter it by feeder, network, phase, generated-by and mask. Then, for
 * each rule in complianceParam.ListOfEventRuleAndEvent, they pick its nominal-network variant,
 * take its matching events from the shared list and fold its result into prmRes.
 * CheckEventPrmInTimeRange yields time-range rows per rule plus per-range totals, while
 * CheckEventPrm yields one row per rule with limits that may be scaled to the report duration. The
 * other helpers group statistic rules by sync interval and clip series to an interval.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using static FENROBEX.PowerQuality.UpdateRes;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.Remoting;
using System.Runtime.Versioning;
using System.Xml.Serialization;
using FENROBEX.FTP;
using WinSCP;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        //compliance code for events of type rule 2.4
        private static void CheckEventPrmInTimeRange(FENROBEXLocalComponent comp, FENROBEXValue<ListValuesContainer<uint>> serverPQEventValue, FENROBEXValue<ListValuesContainer<uint>> deviceEventValue,
                                                Dictionary<EventClass, List<uint>> eventClassToEventIDListMap, PQZTimeSpan eventsAggDuration, int maxNumOfEventsInReportSummary, float networkNominal,
                                                uint network, uint feeder, ComplianceParam complianceParam, List<TimeRange> timeRangeList, long firstStartTimeTicks, long lastEndTimeTicks, TopologyEnum complianceTopologyEnum,
                                                ComplianceResultEnum ruleRes, ConfigurationParameterAndValue timeShiftConfig, out bool isEventCountAboveLimit, out List<EventsData> eventDataList, ref Dictionary<int, string> ruleIDToColCodeMap,
                                                ref List<EventBaseSummary> eventRulesResultList, ref List<EventSummary> eventRulesTotalSummaryResultList, ref ComplianceResultEnum prmRes)
        {
            // Rule rows go to eventRulesResultList, cross-rule totals per time range go to
            // eventRulesTotalSummaryResultList, and event details go to eventDataList. The flag
            // starts false and is set only when the cap on eventDataList trims it.
            isEventCountAboveLimit = false;
            // Both flags are overwritten through out arguments below. The second one receives the
            // filter's frequency flag, which comes back false here because no measurement
            // parameter is passed.
            bool isMappingToMaxGenerationDeltaNotPossible = false;
            bool isMappingToSagsHasGeneratedBy = false;

            // get all the events for this item in the compliance report
            Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap = null;
            Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap;
            // Events are fetched once for the whole span, from the first range start to the last
            // range end, and each rule splits them per range later. The generated-by map goes in
            // as null by ref so the call can supply it; it and the computed-config map then drive
            // the generated-by check in the filter.
            List<PQEvent> PQEventListForParam = GetAllPQEventsForEventParam(comp, serverPQEventValue, deviceEventValue,
                                                                            eventClassToEventIDListMap, lastEndTimeTicks, firstStartTimeTicks,
                                                                            network, feeder, complianceParam.ListOfEventRuleAndEvent, timeShiftConfig,
                                                                            ref eventClassToGeneratedByMap, out eventClassToComputedConfigIDListMap, out isMappingToMaxGenerationDeltaNotPossible);


            // aggregate the events
            AggregateEvents(PQEventListForParam, eventsAggDuration);
            // filter out events that do not apply for the feeder & network, or topology
            PQEventListForParam = FilterEventByFeederAndTopology(comp, eventClassToGeneratedByMap,
                                                                 eventClassToComputedConfigIDListMap, network, feeder, complianceTopologyEnum, PQEventListForParam, null, out isMappingToSagsHasGeneratedBy);

            // A failed mapping marks ruleRes as CannotCalculateParam before any rule runs, which
            // also blocks the LimitMissing override below for every rule.
            if (isMappingToMaxGenerationDeltaNotPossible)
            {
                ruleRes = ComplianceResultEnum.CannotCalculateParam;
            }

            // run thru all the rules
            int ruleID = 1;
            // Both outputs are replaced with new instances, so anything the caller had in
            // ruleIDToColCodeMap is dropped; eventDataList then grows across all rules.
            eventDataList = new List<EventsData>();
            ruleIDToColCodeMap = new Dictionary<int, string>();

            // IDs go only to rules that resolve a nominal-network variant, since the unsupported
            // branch continues before the increment. With three rules of which the second is
            // unsupported, the evaluated rules get 1 and 2 and ruleID ends at 3. ruleRes is not
            // reset per rule, so a result set for one rule, such as LimitMissing, carries into the
            // rules after it.
            foreach (EventRuleAndEvents curRuleAndEvents in complianceParam.ListOfEventRuleAndEvent)
            {
                List<EventBaseSummary> eventBaseSummaryListPertRule = new List<EventBaseSummary>();
                RuleEventBase ruleEvent = FindRuleForNominalNetwork(networkNominal, curRuleAndEvents);
                if (ruleEvent == null)
                {
                    // No variant exists for networkNominal, so UnSupportedNetwork rows are built
                    // over timeRangeList with prmRes passed along for updating, and this rule
                    // receives no ruleID.
                    BuildErrorEventResult(ComplianceResultEnum.UnSupportedNetwork, timeRangeList, curRuleAndEvents, ref eventBaseSummaryListPertRule, ref prmRes);
                    eventRulesResultList.AddRange(eventBaseSummaryListPertRule);
                    continue;
                }

                // A limit of -1 means unset. With neither the absolute nor the target limit set,
                // the rule becomes LimitMissing unless the parameter already cannot be calculated,
                // and prmRes follows unless it holds CannotCalculateThreshold.
                if ((ruleEvent.EventLimitCounter == -1) && (ruleEvent.EventLimitByTargetCounter == -1) && (ruleRes != ComplianceResultEnum.CannotCalculateParam))
                {
                    ruleRes = ComplianceResultEnum.LimitMissing;
                    if (prmRes != ComplianceResultEnum.CannotCalculateThreshold)
                    {
                        prmRes = ComplianceResultEnum.LimitMissing;
                    }
                }

                // Unlike in CheckEventPrm, the limit is used as configured here, with no scaling
                // to the report duration.
                int maxEventCounter = ruleEvent.EventLimitCounter;

                // A rule type outside these two cases adds no rows but still takes a ruleID and
                // folds the current ruleRes into prmRes.
                switch (ruleEvent.RuleType)
                {
                    case EventRuleEnum.RuleEventType:
                        {
                            RuleEvent evtRule = ruleEvent as RuleEvent;
                            // find the matching events
                            List<EventClass> curEventClassList = curRuleAndEvents.EventClassList;
                            HashSet<byte> curUserTagSet = curRuleAndEvents.UserTagSet;
                            // The shared event list is passed by ref, so this call can replace the
                            // list that later rules draw their events from.
                            List<PQEvent> matchingEvents = GetPQEventsForEventRule(comp, eventClassToEventIDListMap, curEventClassList,
                                                                                 curUserTagSet, evtRule, complianceTopologyEnum,
                                                                                 isMappingToSagsHasGeneratedBy,
                                                                                 network, feeder, ref PQEventListForParam);

                            // Evaluates the matching events over every time range, appending event
                            // details to the shared eventDataList and this rule's rows to the
                            // per-rule list; ruleRes is passed by ref and can change here.
                            CheckEventTypeRuleInTimeRanges(comp, timeRangeList, curRuleAndEvents, matchingEvents, ruleEvent,
                                                                 ruleID, maxEventCounter, ruleEvent.EventLimitByTargetCounter, ref eventDataList,
                                                                 ref eventBaseSummaryListPertRule, ref ruleRes);
                            break;
                        }
                    case EventRuleEnum.RuleEventDelta:
                        {
                            RuleEventDelta evtRule = ruleEvent as RuleEventDelta;
                            // find the matching events
                            List<EventClass> curEventClassList = curRuleAndEvents.EventClassList;
                            HashSet<byte> curUserTagSet = curRuleAndEvents.UserTagSet;
                            // Same flow as the event-type case, except that the matching events
                            // are selected for a delta rule.
                            List<PQEvent> matchingEvents = GetPQEventsForEventDeltaRule(comp, eventClassToEventIDListMap, curEventClassList,
                                                                                      curUserTagSet, evtRule, complianceTopologyEnum,
                                                                                      isMappingToSagsHasGeneratedBy,
                                                                                      network, feeder, ref PQEventListForParam);

                            CheckEventTypeRuleInTimeRanges(comp, timeRangeList, curRuleAndEvents, matchingEvents, ruleEvent,
                                                                 ruleID, maxEventCounter, ruleEvent.EventLimitByTargetCounter, ref eventDataList,
                                                                 ref eventBaseSummaryListPertRule, ref ruleRes);
                            break;
                        }
                }

                // The cap applies to the combined list of all rules so far. With a cap of 100 and
                // 130 entries after this rule, RemoveRange(100, 30) keeps the first 100 and sets
                // the flag.
                if (maxNumOfEventsInReportSummary < eventDataList.Count)
                {
                    eventDataList.RemoveRange(maxNumOfEventsInReportSummary, (eventDataList.Count - maxNumOfEventsInReportSummary));
                    isEventCountAboveLimit = true;
                }
                // Rows are appended to the caller's list, so any rows it already held stay in
                // front and also take part in the totals step below.
                eventRulesResultList.AddRange(eventBaseSummaryListPertRule);

                // The rule result is merged into the running parameter result after each rule, so
                // prmRes reflects every rule processed so far.
                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(ruleRes, ref prmRes, null);

                ruleID++;
            }

            // Totals are built only when there is more than one row and a total limit map is
            // configured. The count is of rows, not rules, so one rule evaluated over two time
            // ranges already qualifies. Otherwise rows are filtered one by one in the else branch.
            if ((eventRulesResultList != null) && (1 < eventRulesResultList.Count) && (complianceParam.NominalToTotalEventNumLimitInTimeRangeMap != null))
            {
                // One total per time range, plus the rows belonging to that range, both keyed
                // alike so that a hidden total can drop its rows.
                Dictionary<TimeRangeInTicks, EventSummary> timeRangeToEventSummaryTotalMap = new Dictionary<TimeRangeInTicks, EventSummary>();
                // The same nominal-dependent total limit is used for every time range.
                int nominalTotalEventLimit = FindTimeRangeTotalLimitInNominalNetwork(networkNominal, complianceParam);
                Dictionary<TimeRangeInTicks, List<EventBaseSummary>> timeRangeToEventBaseMap = new Dictionary<TimeRangeInTicks, List<EventBaseSummary>>();
                foreach (EventBaseSummary eventBaseSummary in eventRulesResultList)
                {
                    // Rows are grouped by their rule start and end time, which depends on
                    // TimeRangeInTicks comparing equal for equal bounds.
                    TimeRangeInTicks eventBaseTimeRangeInTicks = new TimeRangeInTicks(eventBaseSummary.EventRuleStartTime, eventBaseSummary.EventRuleEndTime);
                    EventSummary eventSummaryForTotal;
                    if (!timeRangeToEventSummaryTotalMap.TryGetValue(eventBaseTimeRangeInTicks, out eventSummaryForTotal))
                    {
                        // The first row of a range seeds its total with that row's result and
                        // count and with the shared limit.
                        eventSummaryForTotal = new EventSummary(eventBaseSummary.Result, nominalTotalEventLimit, eventBaseSummary.EventCount, null, 0, 0, 0, 0, RangeEnum.NoLimitation, RangeEnum.NoLimitation, eventBaseSummary.EventRuleStartTime, eventBaseSummary.EventRuleEndTime, "");
                        // The total takes the ID after the last evaluated rule, e.g. 3 when rules
                        // 1 and 2 were evaluated.
                        eventSummaryForTotal.RuleID = ruleID;
                        timeRangeToEventSummaryTotalMap.Add(eventBaseTimeRangeInTicks, eventSummaryForTotal);

                        List<EventBaseSummary> eventBaseList = new List<EventBaseSummary>();
                        eventBaseList.Add(eventBaseSummary);
                        timeRangeToEventBaseMap.Add(eventBaseTimeRangeInTicks, eventBaseList);
                    }
                    else
                    {
                        // Later rows of the same range add their count, e.g. 3 and 5 give 8, and
                        // merge their result into the total's result through the same update used
                        // for prmRes.
                        timeRangeToEventBaseMap[eventBaseTimeRangeInTicks].Add(eventBaseSummary);
                        ComplianceResultEnum total_RuleRes = eventSummaryForTotal.Result;
                        eventSummaryForTotal.EventCount = eventSummaryForTotal.EventCount + eventBaseSummary.EventCount;
                        FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(eventBaseSummary.Result, ref total_RuleRes, null);
                        eventSummaryForTotal.Result = total_RuleRes;
                    }
                }
                // Column codes are read from the first range's rows only.
                List<EventBaseSummary> eventBaseList1 = timeRangeToEventBaseMap.First().Value;

                //in ruleIDToColCodeMap save the col_code for later use
                for (int i = 0; i < eventBaseList1.Count; i++)
                {
                    // The indexer overwrites a RuleID that is already present instead of throwing.
                    ruleIDToColCodeMap[eventBaseList1[i].RuleID] = eventBaseList1[i].SectionName;
                }

                // Add, unlike the indexer above, requires that the total's ID is not yet a key.
                EventSummary evtSummary = timeRangeToEventSummaryTotalMap.First().Value;
                //in ruleIDToColCodeMap save the col_code for later use
                ruleIDToColCodeMap.Add(evtSummary.RuleID, "Common_COMPLIANCE_Total_events");

                bool checkTimeRangeTotalWasRemoved = false;
                foreach (KeyValuePair<TimeRangeInTicks, EventSummary> evtSummaryItem in timeRangeToEventSummaryTotalMap)
                {
                    TimeRangeInTicks eventBaseTimeRangeInTicks = evtSummaryItem.Key;
                    EventSummary totalEvtSummaryWithTimeRange = evtSummaryItem.Value;
                    // A total that is otherwise NoLimitation fails when the summed count exceeds
                    // the limit. With a limit of 10 and rows of 4 and 8, 12 is over 10 and gives
                    // NoCompliance; exactly 10 events would still pass.
                    if ((totalEvtSummaryWithTimeRange.Result == ComplianceResultEnum.NoLimitation) && (totalEvtSummaryWithTimeRange.EventCountLimit < totalEvtSummaryWithTimeRange.EventCount))
                    {
                        totalEvtSummaryWithTimeRange.Result = ComplianceResultEnum.NoCompliance;
                    }

                    // Only totals whose result the parameter's show condition accepts are
                    // reported. A hidden total also removes its range's rows, taken from the
                    // second map rather than the one being enumerated.
                    if (complianceParam.IsNeedToShowResult(totalEvtSummaryWithTimeRange.Result))
                    {
                        eventRulesTotalSummaryResultList.Add(totalEvtSummaryWithTimeRange);
                    }
                    else
                    {
                        checkTimeRangeTotalWasRemoved = true;
                        timeRangeToEventBaseMap.Remove(eventBaseTimeRangeInTicks);
                    }
                }

                // When any range was hidden, the row list is rebuilt from the remaining buckets,
                // which leaves it grouped by range instead of by rule.
                if (checkTimeRangeTotalWasRemoved)
                {
                    eventRulesResultList.Clear();
                    foreach (List<EventBaseSummary> eventBaseList in timeRangeToEventBaseMap.Values)
                    {
                        eventRulesResultList.AddRange(eventBaseList);
                    }
                }
            }

            else if ((eventRulesResultList != null) && (complianceParam.ShowingResultSummaryCondition != ShowingResultSummaryConditionEnum.ShowWithAll))
            {
                // Without totals, each row is checked on its own unless the condition is
                // ShowWithAll. Walking backwards keeps RemoveAt from shifting rows that have not
                // been visited yet.
                for (int ebIdx = eventRulesResultList.Count - 1; 0 <= ebIdx; ebIdx--)
                {
                    ComplianceResultEnum resultEB = eventRulesResultList[ebIdx].Result;
                    if (!complianceParam.IsNeedToShowResult(resultEB))
                    {
                        eventRulesResultList.RemoveAt(ebIdx);
                    }
                }
            }

        }

        /// <summary>
        /// Returns a new list of the events that pass and leaves the input untouched. For a
        /// frequency parameter (GroupCode FREQ or FREQBYPHASE), the feeder, network and phase
        /// checks are skipped, while masked events and wrong generated-by events are dropped on
        /// both paths. A null msrPrm takes the full-check path, and the out flag reports which path
        /// ran.
        /// </summary>
        private static List<PQEvent> FilterEventByFeederAndTopology(FENROBEXLocalComponent comp, Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap, Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap,
                                                                              uint network, uint feeder, TopologyEnum complianceTopologyEnum,
                                                                              List<PQEvent> PQEventListForParam, MeasurementParameterBase msrPrm, out bool isFrequency)
        {
            List<PQEvent> PQEventListForParamTmp = new List<PQEvent>();
            isFrequency = false;
            if (msrPrm != null)
            {
                if ((msrPrm.GroupCode == "FREQ") || (msrPrm.GroupCode == "FREQBYPHASE"))
                {
                    isFrequency = true;
                }
            }

            if (!isFrequency)
            {
                foreach (PQEvent PQEvent in PQEventListForParam)
                {
                    // An event is kept when it belongs to the feeder and network, lies in a phase
                    // of the compliance topology, has the expected generated-by and is not masked.
                    if (IsEventInFeederNetwork(PQEvent, feeder, network) &&
                        EventsDataUtility.IsEventInPhase(PQEvent, complianceTopologyEnum) &&
                        IsEventHasCorrectGeneratedBy(comp, eventClassToGeneratedByMap, eventClassToComputedConfigIDListMap, PQEvent) &&
                        !PQEvent.IsMask)

                    {
                        PQEventListForParamTmp.Add(PQEvent);
                    }
                }
            }
            else
            {
                foreach (PQEvent PQEvent in PQEventListForParam)
                {
                    if (IsEventHasCorrectGeneratedBy(comp, eventClassToGeneratedByMap, eventClassToComputedConfigIDListMap, PQEvent) && !PQEvent.IsMask)
                    {
                        PQEventListForParamTmp.Add(PQEvent);
                    }
                }
            }
            return PQEventListForParamTmp;
        }



        /// <summary>
        /// Single-row variant: one EventBaseSummary is added per rule for the whole report. The
        /// summary cap and the above-limit flag are handed to CheckEventTypeRule per rule instead
        /// of being applied here.
        /// </summary>
        private static void CheckEventPrm(FENROBEXLocalComponent comp, FENROBEXValue<ListValuesContainer<uint>> serverPQEventValue, FENROBEXValue<ListValuesContainer<uint>> deviceEventValue, PQZTimeSpan eventsAggDuration,
                                    int maxNumOfEventsInReportSummary, bool isEventCountLimitIsConstant, Dictionary<EventClass, List<uint>> eventClassToEventIDListMap, float networkNominal,
                                 uint network, uint feeder, PQZDateTime startDateTime, long durationReport, ComplianceParam complianceParam, long evaluationPeriod, long startTimeTicks, long endTimeTicks,
                                 ComplianceResultEnum ruleRes, ConfigurationParameterAndValue timeShiftConfig, TopologyEnum complianceTopologyEnum,
                                   out bool isEventCountAboveLimit, ref List<EventBaseSummary> eventRulesResultList, ref ComplianceResultEnum prmRes)
        {
            bool isMappingToMaxGenerationDeltaNotPossible = false;
            bool isMappingToSagsHasGeneratedBy = false;

            // get all the events for this item in the compliance report
            Dictionary<EventClass, GeneratedByEnum> eventClassToGeneratedByMap = null;
            Dictionary<EventClass, List<uint>> eventClassToComputedConfigIDListMap;
            List<PQEvent> PQEventListForParam = GetAllPQEventsForEventParam(comp, serverPQEventValue, deviceEventValue,
                                                                            eventClassToEventIDListMap, endTimeTicks, startTimeTicks, network,
                                                                            feeder, complianceParam.ListOfEventRuleAndEvent, timeShiftConfig,
                                                                            ref eventClassToGeneratedByMap, out eventClassToComputedConfigIDListMap,  out isMappingToMaxGenerationDeltaNotPossible);

            // aggregate the events
            AggregateEvents(PQEventListForParam, eventsAggDuration);
            // filter out events that do not apply for the feeder & network, or topology
            PQEventListForParam = FilterEventByFeederAndTopology(comp, eventClassToGeneratedByMap,
                                                                 eventClassToComputedConfigIDListMap, network, feeder, complianceTopologyEnum, PQEventListForParam, null, out isMappingToSagsHasGeneratedBy);

            // As in the time-range variant, a failed mapping marks every rule CannotCalculateParam
            // and blocks the LimitMissing override.
            if (isMappingToMaxGenerationDeltaNotPossible)
            {
                ruleRes = ComplianceResultEnum.CannotCalculateParam;
            }
            // Set after the fetch; CheckEventTypeRule receives it by ref and may raise it.
            isEventCountAboveLimit = false;

            // run thru all the rules
            int ruleID = 0;
            foreach (EventRuleAndEvents curRuleAndEvents in complianceParam.ListOfEventRuleAndEvent)
            {
                EventBaseSummary eventBaseSummaryPertRule = null;
                RuleEventBase ruleEvent = FindRuleForNominalNetwork(networkNominal, curRuleAndEvents);
                if (ruleEvent == null)
                {
                    // Unsupported nominal: a single error row is added and the rule skips
                    // evaluation.
                    BuildErrorEventResult(ComplianceResultEnum.UnSupportedNetwork, curRuleAndEvents, ref eventBaseSummaryPertRule, ref prmRes);
                    eventRulesResultList.Add(eventBaseSummaryPertRule);
                    continue;
                }
                EventRuleEnum ruleEnum = ruleEvent.RuleType;

                int maxEventCounterInProportionOfDurationOfEvaluationPeriod = ruleEvent.EventLimitCounter;
                int targetEventCounterInProportionOfDurationOfEvaluationPeriod = ruleEvent.EventLimitByTargetCounter;
                // Limits are scaled by the report's share of the evaluation period only when a
                // start date is given and the limits are not constant. Example: a limit of 10 with
                // a report of 7 units against a period of 30 gives 10 × 0.2333 = 2.33, which the
                // int cast truncates to 2. A limit of -1 stays -1, and the target is scaled
                // whenever it is set.
                if ((startDateTime != PQZDateTime.MinValue) && (!isEventCountLimitIsConstant))
                {
                    if (maxEventCounterInProportionOfDurationOfEvaluationPeriod != -1)
                    {
                        double durationPercent = durationReport / (double)evaluationPeriod;
                        maxEventCounterInProportionOfDurationOfEvaluationPeriod = (int)(maxEventCounterInProportionOfDurationOfEvaluationPeriod * durationPercent);
                        if (targetEventCounterInProportionOfDurationOfEvaluationPeriod != -1)
                        {
                            targetEventCounterInProportionOfDurationOfEvaluationPeriod = (int)(targetEventCounterInProportionOfDurationOfEvaluationPeriod * durationPercent);
                        }
                    }
                    else if (targetEventCounterInProportionOfDurationOfEvaluationPeriod != -1)
                    {
                        double durationPercent = durationReport / (double)evaluationPeriod;
                        targetEventCounterInProportionOfDurationOfEvaluationPeriod = (int)(targetEventCounterInProportionOfDurationOfEvaluationPeriod * durationPercent);
                    }
                    else if ((ruleRes != ComplianceResultEnum.CannotCalculateParam) &&
                             (ruleRes != ComplianceResultEnum.InvalidParamsValues))
                    {
                        // Neither limit is set, so the rule becomes LimitMissing unless ruleRes
                        // already says the parameter cannot be calculated or its values are
                        // invalid.
                        ruleRes = ComplianceResultEnum.LimitMissing;
                        if (prmRes != ComplianceResultEnum.CannotCalculateThreshold)
                        {
                            prmRes = ComplianceResultEnum.LimitMissing;
                        }
                    }
                }
                else if ((maxEventCounterInProportionOfDurationOfEvaluationPeriod == -1) &&
                            (targetEventCounterInProportionOfDurationOfEvaluationPeriod == -1) &&
                            (ruleRes != ComplianceResultEnum.CannotCalculateParam) &&
                            (ruleRes != ComplianceResultEnum.InvalidParamsValues))
                {
                    // Same LimitMissing rule for the case where the limits are used unscaled.
                    ruleRes = ComplianceResultEnum.LimitMissing;
                    if (prmRes != ComplianceResultEnum.CannotCalculateThreshold)
                    {
                        prmRes = ComplianceResultEnum.LimitMissing;
                    }
                }

                switch (ruleEnum)
                {
                    case EventRuleEnum.RuleEventType:
                        {
                            RuleEvent evtRule = ruleEvent as RuleEvent;
                            // find the matching events
                            List<EventClass> curEventClassList = curRuleAndEvents.EventClassList;
                            HashSet<byte> curUserTagSet = curRuleAndEvents.UserTagSet;
                            List<PQEvent> matchingEvents = GetPQEventsForEventRule(comp, eventClassToEventIDListMap, curEventClassList,
                                                                                 curUserTagSet, evtRule, complianceTopologyEnum,
                                                                                 isMappingToSagsHasGeneratedBy,
                                                                                 network, feeder, ref PQEventListForParam);

                            // Evaluates the rule once over the whole report with the possibly
                            // scaled limits and fills the single summary row; ruleID and the
                            // above-limit flag are shared by ref across rules.
                            CheckEventTypeRule(comp, curRuleAndEvents, maxNumOfEventsInReportSummary, matchingEvents, ruleEvent, maxEventCounterInProportionOfDurationOfEvaluationPeriod,
                                                                                     targetEventCounterInProportionOfDurationOfEvaluationPeriod, ref isEventCountAboveLimit, ref ruleID, ref eventBaseSummaryPertRule, ref ruleRes);
                            break;
                        }
                    case EventRuleEnum.RuleEventDelta:
                        {
                            RuleEventDelta evtRule = ruleEvent as RuleEventDelta;
                            // find the matching events
                            List<EventClass> curEventClassList = curRuleAndEvents.EventClassList;
                            HashSet<byte> curUserTagSet = curRuleAndEvents.UserTagSet;
                            List<PQEvent> matchingEvents = GetPQEventsForEventDeltaRule(comp, eventClassToEventIDListMap, curEventClassList,
                                                                                      curUserTagSet, evtRule, complianceTopologyEnum,
                                                                                      isMappingToSagsHasGeneratedBy,
                                                                                      network, feeder, ref PQEventListForParam);

                            CheckEventTypeRule(comp, curRuleAndEvents, maxNumOfEventsInReportSummary, matchingEvents, ruleEvent, maxEventCounterInProportionOfDurationOfEvaluationPeriod,
                                                                                     targetEventCounterInProportionOfDurationOfEvaluationPeriod, ref isEventCountAboveLimit, ref ruleID, ref eventBaseSummaryPertRule, ref ruleRes);
                            break;
                        }
                }
                eventRulesResultList.Add(eventBaseSummaryPertRule);

                // The rule result is merged into the parameter result after every rule, including
                // rules whose limits went missing.
                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(ruleRes, ref prmRes, null);
            }
        }

        /// <summary>
        /// Rewrites the caller's list in place, so the reference the caller holds sees the result.
        /// Each event is wrapped in an EventDataSource, AggregatePQEvents runs over them with
        /// eventsAggDuration, and the list is refilled with the returned entries' events cast back
        /// to PQEvent. Its content and count are whatever AggregatePQEvents returns, and the cast
        /// throws if a returned event is not a PQEvent.
        /// </summary>
        private static void AggregateEvents(List<PQEvent> PQEventListForParam, PQZTimeSpan eventsAggDuration)
        {
            List<EventDataSource> allEventDataSourceList = new List<EventDataSource>();
            foreach (PQEvent PQEvent in PQEventListForParam)
            {
                EventDataSource eds = new EventDataSource(PQEvent);
                allEventDataSourceList.Add(eds);
            }
            var aggregatedEvents = InvestigationUtils.AggregatePQEvents(allEventDataSourceList, eventsAggDuration);
            PQEventListForParam.Clear();
            foreach (EventDataSource eventDataSource in aggregatedEvents)
            {
                PQEventListForParam.Add((PQEvent)eventDataSource.Event);
            }
        }
        /// <summary>
        /// Groups statistic rules by sync interval while keeping their original order within each
        /// group. Grouping relies on SyncInterval equality for the dictionary keys.
        /// </summary>
        internal static Dictionary<SyncInterval, List<StatisticRuleAndParams>> DistributeRulesByMsrPrmSync(ComplianceParam complianceParam)
        {
            List<StatisticRuleAndParams> syncIntervalStatisticList = null;
            Dictionary<SyncInterval, List<StatisticRuleAndParams>> syncToRuleMap = new Dictionary<SyncInterval, List<StatisticRuleAndParams>>();
            for (int i = 0; i < complianceParam.ListOfStatisticRuleAndParams.Count; i++)
            {
                StatisticRuleAndParams statisticRuleAndParams = complianceParam.ListOfStatisticRuleAndParams[i];
                // Only the first parameter of the first topology entry decides the group, and
                // First() throws when a rule has an empty map or an empty first list.
                SyncInterval key = statisticRuleAndParams.TopologyToParamListMap.First().Value.First().SyncInterval;
                if (!syncToRuleMap.TryGetValue(key, out syncIntervalStatisticList))
                {
                    syncIntervalStatisticList = new List<StatisticRuleAndParams>();
                    syncToRuleMap.Add(key, syncIntervalStatisticList);
                }
                syncIntervalStatisticList.Add(statisticRuleAndParams);
            }
            return syncToRuleMap;
        }

        /// <summary>
        /// MAX/MIN overload: with a null container the ref outputs keep their incoming values. j
        /// indexes both updatedMsrPrmList and the container position. With more than one time range
        /// both series are clipped to the interval; otherwise the full series are returned as they
        /// are.
        /// </summary>
        private static void GetMsrPrmTimeRangeAndData(List<MeasurementParameterBase> updatedMsrPrmList, ParameterDataContainer<float> parameterDataContainer,
           int j, int numOfTimeRange, long startTimeTicksInterval, long endTimeTicksInterval, ref MeasurementParameterBase updatedMsrPrm, ref ParameterDataAndTimeRange<float> curMsrPrmDataMAX, ref ParameterDataAndTimeRange<float> curMsrPrmDataMIN)
        {
            if (parameterDataContainer != null)
            {
                updatedMsrPrm = updatedMsrPrmList[j];
                ParameterDataAndTimeRange<float> fullMsrPrmDataMAX;
                ParameterDataAndTimeRange<float> fullMsrPrmDataMIN;
                parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.QMAX, j, out fullMsrPrmDataMAX);
                parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.QMIN, j, out fullMsrPrmDataMIN);
                if (numOfTimeRange > 1)
                {
                    GetMsrPrmTimeAndDataAtTimeInterval(startTimeTicksInterval, endTimeTicksInterval, fullMsrPrmDataMAX, fullMsrPrmDataMIN,
                                                       ref curMsrPrmDataMAX, ref curMsrPrmDataMIN);
                }
                else
                {
                    curMsrPrmDataMAX = fullMsrPrmDataMAX;
                    curMsrPrmDataMIN = fullMsrPrmDataMIN;
                }
            }
        }

        public static void GetMsrPrmTimeRangeAndData(List<MeasurementParameterBase> updatedMsrPrmList, ParameterDataContainer<float> parameterDataContainer,
                                                     int j, int numOfTimeRange, long startTimeTicksInterval, long endTimeTicksInterval, ref MeasurementParameterBase updatedMsrPrm, ref ParameterDataAndTimeRange<float> curMsrPrmDataAVG)
        {
            if (parameterDataContainer != null)
            {
                updatedMsrPrm = updatedMsrPrmList[j];
                ParameterDataAndTimeRange<float> fullMsrPrmDataAVG;
                // Falls back to the QMAX series when the container reports no QAVG data at
                // position j.
                if (!parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.QAVG, j, out fullMsrPrmDataAVG))
                {
                    parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.QMAX, j, out fullMsrPrmDataAVG);
                }

                if (numOfTimeRange > 1)
                {
                    GetMsrPrmTimeAndDataAtTimeInterval(startTimeTicksInterval, endTimeTicksInterval, fullMsrPrmDataAVG,
                                                       ref curMsrPrmDataAVG);
                }
                else
                {
                    curMsrPrmDataAVG = fullMsrPrmDataAVG;
                }
            }
        }
        /// <summary>
        /// Keeps each sample whose own start–end interval overlaps the requested one, using strict
        /// comparisons. For an interval of 10–20, a sample of 5–10 is skipped, 19–25 is kept, and
        /// 20–30 ends the scan. MIN values are taken by the MAX series' indices and timestamps, so
        /// both series must share one sample layout, and both results receive the same time list
        /// objects.
        /// </summary>
        private static void GetMsrPrmTimeAndDataAtTimeInterval(long startTimeTicksInterval, long endTimeTicksInterval,
            ParameterDataAndTimeRange<float> fullMsrPrmDataMAX, ParameterDataAndTimeRange<float> fullMsrPrmDataMIN,
                                                              ref ParameterDataAndTimeRange<float> partialMsrPrmDataMAX, ref ParameterDataAndTimeRange<float> partialMsrPrmDataMIN)
        {
            List<long> startTimeListMAX = new List<long>();
            List<long> endTimeListMAX = new List<long>();
            List<float> dataListMAX = new List<float>();
            List<float> dataListMIN = new List<float>();
            var tmpStartTimeListMAX = fullMsrPrmDataMAX.StartTimeList;
            var tmpEndTimeListMAX = fullMsrPrmDataMAX.EndTimeList;
            for (int i = tmpStartTimeListMAX.Count, k = 0; k < i; k++)
            {
                if ((startTimeTicksInterval < tmpEndTimeListMAX[k]) && (tmpStartTimeListMAX[k] < endTimeTicksInterval))
                {
                    startTimeListMAX.Add(tmpStartTimeListMAX[k]);
                    endTimeListMAX.Add(tmpEndTimeListMAX[k]);
                    dataListMAX.Add(fullMsrPrmDataMAX.HistoricalDataList[k]);
                    dataListMIN.Add(fullMsrPrmDataMIN.HistoricalDataList[k]);
                }
                else if (endTimeTicksInterval <= tmpStartTimeListMAX[k])
                {
                    // Once a sample starts at or after the interval end, no later sample can
                    // overlap, provided the samples are sorted by start time.
                    break;
                }
            }
            partialMsrPrmDataMAX = new ParameterDataAndTimeRange<float>(startTimeListMAX, endTimeListMAX, dataListMAX);
            partialMsrPrmDataMIN = new ParameterDataAndTimeRange<float>(startTimeListMAX, endTimeListMAX, dataListMIN);
        }

        /// <summary>
        /// Same overlap and early-stop rules as the MAX/MIN overload, applied to a single series.
        /// </summary>
        private static void GetMsrPrmTimeAndDataAtTimeInterval(long startTimeTicksInterval, long endTimeTicksInterval,
                                                               ParameterDataAndTimeRange<float> fullMsrPrmDataAVG,
                                                              ref ParameterDataAndTimeRange<float> partialMsrPrmDataAVG)
        {
            List<long> startTimeListAVG = new List<long>();
            List<long> endTimeListAVG = new List<long>();
            List<float> dataListAVG = new List<float>();
            var tmpStartTimeListAVG = fullMsrPrmDataAVG.StartTimeList;
            var tmpEndTimeListAVG = fullMsrPrmDataAVG.EndTimeList;
            for (int i = tmpStartTimeListAVG.Count, k = 0; k < i; k++)
            {
                if ((startTimeTicksInterval < tmpEndTimeListAVG[k]) && (tmpStartTimeListAVG[k] < endTimeTicksInterval))
                {
                    startTimeListAVG.Add(tmpStartTimeListAVG[k]);
                    endTimeListAVG.Add(tmpEndTimeListAVG[k]);
                    dataListAVG.Add(fullMsrPrmDataAVG.HistoricalDataList[k]);
                }
                else if (endTimeTicksInterval <= tmpStartTimeListAVG[k])
                {
                    break;
                }
            }
            partialMsrPrmDataAVG = new ParameterDataAndTimeRange<float>(startTimeListAVG, endTimeListAVG, dataListAVG);
        }
    }
}
