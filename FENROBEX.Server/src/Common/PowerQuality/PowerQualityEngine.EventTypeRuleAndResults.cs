/*
 * Helpers for the power-quality engine's event-count compliance rules. They merge compliance
 * results by precedence, pick the events that overlap a time span, and count events against a hard
 * limit and a target limit, either over the whole period or per sliding time window. Each check
 * builds event or event-delta summaries and folds its outcome into a caller-owned rule result
 * passed by ref. CalcTimeRangeIntervals builds the windows that CheckEventTypeRuleInTimeRanges and
 * the error builder walk. CalcLimitRatio turns percentage limits into fractions that CalcLimit
 * later scales by a reference value.
 */
using FENROBEX.Data;
using FENROBEX.Data.Events;
using FENROBEX.Data.PowerQuality;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Components;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        #region Rules
        /// <summary>
        /// Folds a matrix of per-parameter results into one result per column of ruleResList, with
        /// rows as the items being merged. The column count comes from the first row, so every row
        /// and ruleResList need at least that many entries. An ERROR_NO_ATTRIBUTES cell writes that
        /// value into its column directly. Every other cell is merged into the column's current
        /// value by UpdateRes.UpdateComplianceRuleOrParamResult, using the optional custom result
        /// map.
        /// </summary>
        private static void UpdateComplianceRuleResFromMsrPrmsRes(List<List<ComplianceResultEnum>> msrPrmResMatrix, ref List<ComplianceResultEnum> ruleResList, Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfo = null)
        {
            // An empty matrix leaves ruleResList unchanged.
            if (msrPrmResMatrix.Count > 0)
            {
                ComplianceResultEnum complianceResult = ComplianceResultEnum.Pass;
                int colums = msrPrmResMatrix.First().Count;
                for (int colum = 0; colum < colums; colum++)
                {
                    for (int row = 0; row < msrPrmResMatrix.Count; row++)
                    {
                        ComplianceResultEnum msrPrmRes = msrPrmResMatrix[row][colum];
                        // Cells are visited column by column, top to bottom, so a later row is
                        // merged into whatever earlier rows left in that column.
                        if (msrPrmRes != ComplianceResultEnum.ERROR_NO_ATTRIBUTES)
                        {
                            complianceResult = ruleResList[colum];
                            UpdateRes.UpdateComplianceRuleOrParamResult(msrPrmRes, ref complianceResult, resultCodeToCustomResultInfo);
                            ruleResList[colum] = complianceResult;
                        }
                        else
                        {
                            ruleResList[colum] = ComplianceResultEnum.ERROR_NO_ATTRIBUTES;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges a new measurement-parameter result into a running one by a fixed precedence. A
        /// new value replaces the running one only if the running one ranks lower. Fail and NOTICE
        /// replace only Pass. WARNING_1 and WARNING_2 replace Pass or Fail. ERROR_INVALID_VALUES
        /// replaces Pass, Fail or WARNING_1. ERROR_INVALID_ATTRIBUTES always wins. For example, a
        /// running WARNING_1 stays WARNING_1 when a Fail arrives.
        /// </summary>
        internal static void UpdateComplianceMsrPrmResult(ComplianceResultEnum msrPrmResNew, ref ComplianceResultEnum updatedMsrPrmRes)
        {

            switch (msrPrmResNew)
            {
                case ComplianceResultEnum.Fail:
                    if (updatedMsrPrmRes == ComplianceResultEnum.Pass)
                    {
                        updatedMsrPrmRes = ComplianceResultEnum.Fail;
                        return;
                    }

                    break;

                case ComplianceResultEnum.NOTICE:
                    if (updatedMsrPrmRes == ComplianceResultEnum.Pass)
                    {
                        updatedMsrPrmRes = ComplianceResultEnum.NOTICE;
                        return;
                    }
                    break;

                case ComplianceResultEnum.WARNING_1:
                    if (updatedMsrPrmRes == ComplianceResultEnum.Pass || updatedMsrPrmRes == ComplianceResultEnum.Fail)
                    {
                        updatedMsrPrmRes = ComplianceResultEnum.WARNING_1;
                        return;
                    }
                    break;

                // WARNING_2 does not replace WARNING_1, and WARNING_1 does not replace WARNING_2,
                // so whichever warning came first stays.
                case ComplianceResultEnum.WARNING_2:
                    if (updatedMsrPrmRes == ComplianceResultEnum.Pass || updatedMsrPrmRes == ComplianceResultEnum.Fail)
                    {
                        updatedMsrPrmRes = ComplianceResultEnum.WARNING_2;
                        return;
                    }
                    break;

                case ComplianceResultEnum.ERROR_INVALID_VALUES:
                    if (updatedMsrPrmRes == ComplianceResultEnum.Pass || updatedMsrPrmRes == ComplianceResultEnum.Fail || updatedMsrPrmRes == ComplianceResultEnum.WARNING_1)
                    {
                        updatedMsrPrmRes = ComplianceResultEnum.ERROR_INVALID_VALUES;
                        return;
                    }
                    break;

                // Overrides any running value, including other errors.
                case ComplianceResultEnum.ERROR_INVALID_ATTRIBUTES:
                    updatedMsrPrmRes = ComplianceResultEnum.ERROR_INVALID_ATTRIBUTES;
                    return;

                // Every other non-Pass value overwrites the running result unconditionally. A new
                // Pass never changes it.
                default:
                    if (msrPrmResNew != ComplianceResultEnum.Pass)
                        updatedMsrPrmRes = msrPrmResNew;
                    break;
            }
        }

        /// <summary>
        /// Merges a rule result into a parameter result, with a different order from
        /// UpdateComplianceMsrPrmResult. Here Fail overrides warnings, and SKIPPED_FOR_CALCULATION
        /// overrides Fail. Only ERROR_INVALID_ATTRIBUTES outranks both. With no default branch,
        /// Pass and any value not listed below leave prmRes unchanged.
        /// </summary>
        internal static void UpdateComplianceEventResult(ComplianceResultEnum ruleRes, ref ComplianceResultEnum prmRes)
        {
            switch (ruleRes)
            {
                case ComplianceResultEnum.WARNING_1:
                    if (prmRes == ComplianceResultEnum.Pass)
                    {
                        prmRes = ComplianceResultEnum.WARNING_1;
                    }
                    else
                    {
                        return;
                    }
                    break;
                // WARNING_2 replaces Pass or WARNING_1. Any other running value, including Fail,
                // is kept.
                case ComplianceResultEnum.WARNING_2:
                    if (prmRes == ComplianceResultEnum.Pass || prmRes == ComplianceResultEnum.WARNING_1)
                    {
                        prmRes = ComplianceResultEnum.WARNING_2;
                    }
                    else
                        return;
                    break;
                // Fail replaces everything except ERROR_INVALID_ATTRIBUTES and
                // SKIPPED_FOR_CALCULATION. For example, WARNING_2 becomes Fail.
                case ComplianceResultEnum.Fail:
                    if (prmRes == ComplianceResultEnum.ERROR_INVALID_ATTRIBUTES || prmRes == ComplianceResultEnum.SKIPPED_FOR_CALCULATION)
                        return;
                    prmRes = ComplianceResultEnum.Fail;
                    break;
                // Skipping outranks every result except an invalid-attributes error.
                case ComplianceResultEnum.SKIPPED_FOR_CALCULATION:
                    if (prmRes == ComplianceResultEnum.ERROR_INVALID_ATTRIBUTES)
                        return;
                    prmRes = ComplianceResultEnum.SKIPPED_FOR_CALCULATION;
                    break;
                case ComplianceResultEnum.ERROR_INVALID_ATTRIBUTES:
                    prmRes = ComplianceResultEnum.ERROR_INVALID_ATTRIBUTES;
                    break;
                case ComplianceResultEnum.Pass:
                    break;
            }
        }

        /// <summary>
        /// Returns, in list order, the events whose span overlaps the open interval from startTime
        /// to endTime. Each event's end must be after startTime and its start before endTime, so an
        /// event that only touches a boundary is excluded.
        /// </summary>
        internal static List<PQEvent> FindEventsInTimeRange(PQZDateTime startTime, PQZDateTime endTime, List<PQEvent> PQEventList)
        {

            int numOfEvents = PQEventList.Count;
            List<PQEvent> PQEventListInRange = new List<PQEvent>();
            for (int curEvent = 0; curEvent < numOfEvents; curEvent++)
            {
                if (PQEventList[curEvent].EndTime > startTime && PQEventList[curEvent].StartTime < endTime)
                {
                    PQEventListInRange.Add(PQEventList[curEvent]);
                }

                else if (endTime < PQEventList[curEvent].StartTime)
                {
                    // Stops at the first event that starts after endTime. This assumes PQEventList
                    // is sorted by StartTime, since any later overlapping event would be missed.
                    // An event starting exactly at endTime is skipped without stopping the scan.
                    break;
                }
            }

            return PQEventListInRange;

        }

        /// <summary>
        /// Checks an event rule over the whole period using all events in PQEventList. The full
        /// event count is set against the hard and target limits, and the outcome is folded into
        /// ruleRes. When the rule asks for event data, up to maxNumOfEventsInReportSummary entries
        /// are collected. resultEventBase is replaced with an EventSummary or EventDeltaSummary
        /// according to the rule type.
        /// </summary>
        private static void CheckEventTypeRule(FENROBEXLocalComponent comp, EventRuleAndEvents eventRuleAndEvents, int maxNumOfEventsInReportSummary, List<PQEvent> PQEventList, RuleEventBase ruleEventBase, int eventCountLimit, int eventCountLimitByTarget, ref bool isEventCountAboveLimit, ref int numOfEventsDataToRetrieve, ref EventBaseSummary resultEventBase, ref ComplianceResultEnum ruleRes)
        {
            int countEvents = PQEventList.Count;
            ComplianceResultEnum eventRuleRes = ComplianceResultEnum.Pass;
            // eventRuleRes gets this rule's own verdict, while ruleRes accumulates across rules.
            UpdateEventRuleRes(eventCountLimit, eventCountLimitByTarget, countEvents, ref eventRuleRes, ref ruleRes);


            List<EventsData> EventsDataList = null;
            if (eventRuleAndEvents.IsReturnEventsData)
            {
                EventsDataList = new List<EventsData>();
                // The two loops differ only in whether AdditionalData is copied into each
                // EventsData.
                if (eventRuleAndEvents.IsAddAdditionalData)
                {
                    foreach (var eventItem in PQEventList)
                    {
                        // numOfEventsDataToRetrieve is passed by ref, so the cap is shared by
                        // every call that gets the same counter. For example, with a cap of 100,
                        // the counter at 98 and 5 events, 2 entries are added, the counter ends at
                        // 100, and the flag is set.
                        if (numOfEventsDataToRetrieve < maxNumOfEventsInReportSummary)
                        {
                            var eventItemPhasesStats = FindEventPhases(comp, eventItem);
                            EventsData tmpEvent = new EventsData(eventItem.SystemIndex,
                                eventItem.Description, eventItem.StartTime.TicksTelroLor,
                                eventItem.Duration.TicksTelroLor, eventItem.Deviation, eventItem.Value,
                                eventItemPhasesStats, eventItem.Class, eventItem.AdditionalData);
                            EventsDataList.Add(tmpEvent);
                            numOfEventsDataToRetrieve++;
                        }

                        else
                        {
                            // The flag only marks that entries were dropped. The summary's count
                            // still includes every event.
                            isEventCountAboveLimit = true;
                        }
                    }
                }

                else
                {
                    foreach (var eventItem in PQEventList)
                    {
                        if (numOfEventsDataToRetrieve < maxNumOfEventsInReportSummary)
                        {
                            var eventItemPhasesStats = FindEventPhases(comp, eventItem);
                            EventsData tmpEvent = new EventsData(eventItem.SystemIndex,
                                eventItem.Description, eventItem.StartTime.TicksTelroLor,
                                eventItem.Duration.TicksTelroLor, eventItem.Deviation, eventItem.Value,
                                eventItemPhasesStats, eventItem.Class, null);
                            EventsDataList.Add(tmpEvent);
                            numOfEventsDataToRetrieve++;
                        }
                        else
                        {
                            isEventCountAboveLimit = true;
                        }
                    }
                }
            }

            switch (ruleEventBase.RuleType)
            {
                case EventRuleEnum.EVENT:
                    RuleEvent ruleEvent = ruleEventBase as RuleEvent;
                    // long.MinValue and long.MaxValue as the range bounds mark a summary that
                    // covers the whole period rather than one window.
                    resultEventBase = new EventSummary(eventRuleRes, eventCountLimit, countEvents, EventsDataList, ruleEvent.DownLimit, ruleEvent.UpLimit, ruleEvent.MinDurationMilliSec, ruleEvent.MaxDurationMilliSec, ruleEvent.DeviationRangeType, ruleEvent.DurationRangeType, long.MinValue, long.MaxValue, eventRuleAndEvents.SectionName);
                    break;

                case EventRuleEnum.EVENT_DELTA:
                    RuleEventDelta ruleEventDelta = ruleEventBase as RuleEventDelta;
                    resultEventBase = new EventDeltaSummary(eventRuleRes, eventCountLimit, countEvents, EventsDataList, ruleEventDelta.MinDeltaLimit, ruleEventDelta.MaxDeltaLimit, ruleEventDelta.DeviationRangeType, long.MinValue, long.MaxValue, eventRuleAndEvents.SectionName);
                    break;
            }
        }

        /// <summary>
        /// Runs the per-window check, choosing the variant that also collects event data or the one
        /// that only counts.
        /// </summary>
        private static void CheckEventTypeRuleInTimeRanges(FENROBEXLocalComponent comp, List<TimeRange> timeRangeList, EventRuleAndEvents eventRule, List<PQEvent> PQEventList, RuleEventBase ruleEventBase, int ruleID, int eventCountLimit, int eventCountLimitByTarget, ref List<EventsData> eventDataList, ref List<EventBaseSummary> resultEventBaseList, ref ComplianceResultEnum ruleRes)
        {
            if (eventRule.IsReturnEventsData)
            {
                CheckEventsAndReturnData(comp, timeRangeList, eventRule, PQEventList, ruleEventBase, eventCountLimit,
                    eventCountLimitByTarget, ruleID, ref eventDataList, ref resultEventBaseList, ref ruleRes);
            }

            else
            {
                CheckEventsWithoutReturnData(timeRangeList, eventRule, PQEventList, ruleEventBase, eventCountLimit,
                    eventCountLimitByTarget, ruleID, ref resultEventBaseList, ref ruleRes);
            }
        }

        /// <summary>
        /// For each window, counts the events that overlap it and builds one summary with the
        /// rule's limits and the window's bounds. Each window's result is folded into ruleRes.
        /// Event data is collected once per distinct SystemIndex across all windows and appended to
        /// eventDataList at the end rather than attached to each summary. No count cap is applied
        /// to that data here.
        /// </summary>
        private static void CheckEventsAndReturnData(FENROBEXLocalComponent comp, List<TimeRange> timeRangeList, EventRuleAndEvents eventRuleAndEvents, List<PQEvent> PQEventList, RuleEventBase ruleEventBase, int eventCountLimit, int eventCountLimitByTarget, int ruleID, ref List<EventsData> eventDataList, ref List<EventBaseSummary> resultEventBaseList, ref ComplianceResultEnum ruleRes)
        {
            int countEvents = PQEventList.Count;
            int numOfTimeRanges = timeRangeList.Count;

            var ruleType = ruleEventBase.RuleType;
            HashSet<EventsData> eventDataHashSet = new HashSet<EventsData>();

            // The extreme defaults mean "unbounded". An EVENT_DELTA rule keeps the duration
            // defaults because only EventSummary takes durations.
            float upLimit = float.MaxValue;
            float downLimit = float.MinValue;
            float maxDurationMilliSec = float.MaxValue;
            float minDurationMilliSec = float.MinValue;
            RangeEnum deviationRangeType = RangeEnum.CLOSED;
            RangeEnum durationRangeType = RangeEnum.CLOSED;
            HashSet<long> eventDatasSystemIndexHashSet = new HashSet<long>();

            switch (ruleType)
            {
                case EventRuleEnum.EVENT:
                    RuleEvent ruleEvent = ruleEventBase as RuleEvent;
                    upLimit = ruleEvent.UpLimit;
                    downLimit = ruleEvent.DownLimit;
                    maxDurationMilliSec = ruleEvent.MaxDurationMilliSec;
                    minDurationMilliSec = ruleEvent.MinDurationMilliSec;
                    deviationRangeType = ruleEvent.DeviationRangeType;
                    durationRangeType = ruleEvent.DurationRangeType;
                    break;

                case EventRuleEnum.EVENT_DELTA:
                    RuleEventDelta ruleEventDelta = ruleEventBase as RuleEventDelta;
                    // For delta rules the delta limits take the places of the up and down
                    // deviation limits.
                    upLimit = ruleEventDelta.MaxDeltaLimit;
                    downLimit = ruleEventDelta.MinDeltaLimit;
                    deviationRangeType = ruleEventDelta.DeviationRangeType;
                    break;
            }

            EventBaseSummary resultEventBase = null;
            for (int timeRangeIdx = 0; timeRangeIdx < numOfTimeRanges; timeRangeIdx++)
            {
                ComplianceResultEnum curRuleRes = ComplianceResultEnum.Pass;
                int curEventCount = 0;

                for (int i = 0; i < countEvents; i++)
                {
                    PQEvent pqEventTmp = PQEventList[i];
                    // The strict overlap test matches FindEventsInTimeRange, but every event is
                    // scanned with no early stop, so the list does not need to be sorted here.
                    if (pqEventTmp.StartTime < timeRangeList[timeRangeIdx].EndTime && pqEventTmp.EndTime > timeRangeList[timeRangeIdx].StartTime)
                    {

                        // Sliding windows can overlap, so the same event may fall in several
                        // windows. The SystemIndex set keeps it to one data entry while it is
                        // still counted in each window it touches.
                        if (!eventDatasSystemIndexHashSet.Contains(pqEventTmp.SystemIndex))
                        {
                            //Add event data
                            eventDatasSystemIndexHashSet.Add(pqEventTmp.SystemIndex);
                            var eventItemPhasesStats = FindEventPhases(comp, pqEventTmp);
                            EventsData tmpEvent = null;
                            if (!eventRuleAndEvents.IsAddAdditionalData)
                            {
                                tmpEvent = new EventsData(pqEventTmp.SystemIndex,
                                    pqEventTmp.Description, pqEventTmp.StartTime.TicksTelroLor,
                                    pqEventTmp.Duration.TicksTelroLor, pqEventTmp.Deviation, pqEventTmp.Value,
                                    eventItemPhasesStats, pqEventTmp.Class, null);
                            }
                            else
                            {
                                tmpEvent = new EventsData(pqEventTmp.SystemIndex,
                                    pqEventTmp.Description, pqEventTmp.StartTime.TicksTelroLor,
                                    pqEventTmp.Duration.TicksTelroLor, pqEventTmp.Deviation, pqEventTmp.Value,
                                    eventItemPhasesStats, pqEventTmp.Class, pqEventTmp.AdditionalData);
                            }

                            eventDataHashSet.Add(tmpEvent);
                        }

                        curEventCount++;
                    }
                }

                // Each window starts from Pass, so its verdict reflects only its own count, while
                // ruleRes keeps the worst across windows.
                UpdateEventRuleRes(eventCountLimit, eventCountLimitByTarget, curEventCount, ref curRuleRes, ref ruleRes);

                switch (ruleType)
                {
                    case EventRuleEnum.EVENT:
                        // Per-window summaries carry no event data. The collected entries go to
                        // eventDataList instead.
                        resultEventBase = new EventSummary(curRuleRes, eventCountLimit, curEventCount, null, downLimit, upLimit, minDurationMilliSec, maxDurationMilliSec, deviationRangeType, durationRangeType, timeRangeList[timeRangeIdx].StartTime.TicksTelroLor, timeRangeList[timeRangeIdx].EndTime.TicksTelroLor, eventRuleAndEvents.SectionName);
                        break;

                    case EventRuleEnum.EVENT_DELTA:
                        resultEventBase = new EventDeltaSummary(curRuleRes, eventCountLimit, curEventCount, null, downLimit, upLimit, deviationRangeType, timeRangeList[timeRangeIdx].StartTime.TicksTelroLor, timeRangeList[timeRangeIdx].EndTime.TicksTelroLor, eventRuleAndEvents.SectionName);
                        break;
                }

                // The rule ID links each window summary back to its rule in the flat result list.
                resultEventBase.RuleID = ruleID;
                resultEventBaseList.Add(resultEventBase);
            }

            // HashSet enumeration order is not guaranteed, so the appended entries need not follow
            // event order.
            eventDataList.AddRange(eventDataHashSet.ToList());
        }

        /// <summary>
        /// Same per-window counting and summaries as CheckEventsAndReturnData, but no event data is
        /// collected. Each summary's event list is null.
        /// </summary>
        private static void CheckEventsWithoutReturnData(List<TimeRange> timeRangeList, EventRuleAndEvents eventRuleAndEvents, List<PQEvent> PQEventList, RuleEventBase ruleEventBase, int eventCountLimit, int eventCountLimitByTarget, int ruleID, ref List<EventBaseSummary> resultEventBaseList, ref ComplianceResultEnum ruleRes)
        {
            int countEvents = PQEventList.Count;
            int numOfTimeRanges = timeRangeList.Count;

            EventRuleEnum ruleType = ruleEventBase.RuleType;

            float upLimit = float.MaxValue;
            float downLimit = float.MinValue;
            float maxDurationMilliSec = float.MaxValue;
            float minDurationMilliSec = float.MinValue;
            RangeEnum deviationRangeType = RangeEnum.CLOSED;
            RangeEnum durationRangeType = RangeEnum.CLOSED;

            switch (ruleType)
            {
                case EventRuleEnum.EVENT:
                    RuleEvent ruleEvent = ruleEventBase as RuleEvent;
                    upLimit = ruleEvent.UpLimit;
                    downLimit = ruleEvent.DownLimit;
                    maxDurationMilliSec = ruleEvent.MaxDurationMilliSec;
                    minDurationMilliSec = ruleEvent.MinDurationMilliSec;
                    deviationRangeType = ruleEvent.DeviationRangeType;
                    durationRangeType = ruleEvent.DurationRangeType;
                    break;

                case EventRuleEnum.EVENT_DELTA:
                    RuleEventDelta ruleEventDelta = ruleEventBase as RuleEventDelta;
                    upLimit = ruleEventDelta.MaxDeltaLimit;
                    downLimit = ruleEventDelta.MinDeltaLimit;
                    deviationRangeType = ruleEventDelta.DeviationRangeType;
                    break;
            }

            EventBaseSummary resultEventBase = null;
            for (int timeRangeIdx = 0; timeRangeIdx < numOfTimeRanges; timeRangeIdx++)
            {
                ComplianceResultEnum curRuleRes = ComplianceResultEnum.Pass;
                int curEventCount = 0;
                List<EventsData> EventsDataList = null;

                for (int i = 0; i < countEvents; i++)
                {
                    PQEvent pqEventTmp = PQEventList[i];
                    if (pqEventTmp.StartTime < timeRangeList[timeRangeIdx].EndTime && pqEventTmp.EndTime > timeRangeList[timeRangeIdx].StartTime)
                    {
                        curEventCount++;
                    }
                }

                // Each window counts independently, and the worst verdict builds up in ruleRes.
                UpdateEventRuleRes(eventCountLimit, eventCountLimitByTarget, curEventCount, ref curRuleRes, ref ruleRes);

                switch (ruleType)
                {
                    case EventRuleEnum.EVENT:
                        resultEventBase = new EventSummary(curRuleRes, eventCountLimit, curEventCount, EventsDataList, downLimit, upLimit, minDurationMilliSec, maxDurationMilliSec, deviationRangeType, durationRangeType, timeRangeList[timeRangeIdx].StartTime.TicksTelroLor, timeRangeList[timeRangeIdx].EndTime.TicksTelroLor, eventRuleAndEvents.SectionName);
                        break;

                    case EventRuleEnum.EVENT_DELTA:
                        resultEventBase = new EventDeltaSummary(curRuleRes, eventCountLimit, curEventCount, EventsDataList, downLimit, upLimit, deviationRangeType, timeRangeList[timeRangeIdx].StartTime.TicksTelroLor, timeRangeList[timeRangeIdx].EndTime.TicksTelroLor, eventRuleAndEvents.SectionName);
                        break;
                }

                resultEventBase.RuleID = ruleID;
                resultEventBaseList.Add(resultEventBase);
            }
        }

        /// <summary>
        /// Sets the current verdict from an event count and folds it into the running rule result.
        /// A limit of -1 disables that check. The count must strictly exceed a limit. For example,
        /// with limit 10, target 3 and 5 events, the hard check passes and the target check gives
        /// TARGET_FAIL. With 11 events the result is Fail.
        /// </summary>
        private static void UpdateEventRuleRes(int eventCountLimit, int eventCountLimitByTarget, int countEvents, ref ComplianceResultEnum curRuleRes, ref ComplianceResultEnum ruleRes)
        {
            // Counting applies only while the running result is a count-based outcome. Any other
            // state, such as an error or a skip, is copied into the current verdict unchanged.
            if (ruleRes == ComplianceResultEnum.Pass || ruleRes == ComplianceResultEnum.Fail || ruleRes == ComplianceResultEnum.TARGET_FAIL)
            {
                // The hard limit is checked first, and exceeding it also makes the target check
                // irrelevant.
                if (eventCountLimit != -1 && eventCountLimit < countEvents)
                {
                    ruleRes = ComplianceResultEnum.Fail;
                    curRuleRes = ComplianceResultEnum.Fail;
                }
                else if (eventCountLimitByTarget != -1 && eventCountLimitByTarget < countEvents)
                {
                    // TARGET_FAIL never downgrades a running Fail, so Fail from an earlier window
                    // or rule sticks.
                    if (ruleRes != ComplianceResultEnum.Fail)
                    {
                        ruleRes = ComplianceResultEnum.TARGET_FAIL;
                    }
                    curRuleRes = ComplianceResultEnum.TARGET_FAIL;
                }
            }
            else
            {
                curRuleRes = ruleRes;
            }
        }

        /// <summary>
        /// Builds one whole-period event summary for an error outcome, with placeholder limits (-1,
        /// zero durations, count 0). The error is merged into prmRes by precedence rather than
        /// assigned.
        /// </summary>
        private static void BuildErrorEventResult(ComplianceResultEnum complianceResultEnum, EventRuleAndEvents eventRuleAndEvents, ref EventBaseSummary resultEventBase, ref ComplianceResultEnum prmRes)
        {
            resultEventBase = new EventSummary(complianceResultEnum, -1, 0, null, -1, -1, 0, 0, RangeEnum.CLOSED, RangeEnum.CLOSED, long.MinValue, long.MaxValue, eventRuleAndEvents.SectionName);
            UpdateRes.UpdateComplianceRuleOrParamResult(complianceResultEnum, ref prmRes, null);
        }

        /// <summary>
        /// Builds one error summary per time window with the same placeholder limits. Unlike the
        /// single-summary form, prmRes is overwritten directly, even when the window list is empty
        /// and no summary is added.
        /// </summary>
        private static void BuildErrorEventResult(ComplianceResultEnum complianceResultEnum, List<TimeRange> timeRangeList, EventRuleAndEvents eventRuleAndEvents, ref List<EventBaseSummary> resultEventBaseList, ref ComplianceResultEnum prmRes)
        {
            EventBaseSummary resultEventBase = null;
            for (int timeRangeIdx = 0; timeRangeIdx < timeRangeList.Count; timeRangeIdx++)
            {
                resultEventBase = new EventSummary(complianceResultEnum, -1, 0, null, -1, -1, 0, 0, RangeEnum.CLOSED, RangeEnum.CLOSED, timeRangeList[timeRangeIdx].StartTime.TicksTelroLor, timeRangeList[timeRangeIdx].EndTime.TicksTelroLor, eventRuleAndEvents.SectionName);
                resultEventBaseList.Add(resultEventBase);
            }

            prmRes = complianceResultEnum;
        }

        /// <summary>
        /// Turns percentage limits into fractions, such as 110 into 1.1. An unbounded sentinel
        /// (float.MaxValue or float.MinValue) becomes -1, which CalcLimit reads as "no limit". The
        /// return value is always Pass.
        /// </summary>
        private static ComplianceResultEnum CalcLimitRatio(float downLimit, float upLimit, out float upLimitRatio, out float downLimitRatio)
        {
            int result = (int)ComplianceResultEnum.Pass;
            upLimitRatio = -1;
            downLimitRatio = -1;
            if (upLimit != float.MaxValue)
            {
                upLimitRatio = upLimit / 100.0f;
            }

            if (downLimit != float.MinValue)
            {
                downLimitRatio = downLimit / 100.0f;
            }

            return (ComplianceResultEnum)result;
        }


        /// <summary>
        /// Scales the fractions from CalcLimitRatio by a reference value to get absolute limits. A
        /// ratio of -1 turns back into the matching unbounded sentinel. For example, an up ratio of
        /// 1.1, a down ratio of -1 and a value of 230 give an upper limit of 253 and a lower limit
        /// of float.MinValue.
        /// </summary>
        private static void CalcLimit(float upLimitRatio, float downLimitRatio, float valForCalcLimit, ref float upLimit, ref float downLimit)
        {
            if (downLimitRatio == -1 && upLimitRatio == -1)
            {
                upLimit = float.MaxValue;
                downLimit = float.MinValue;
            }

            else if (upLimitRatio == -1)
            {
                upLimit = float.MaxValue;
                downLimit = downLimitRatio * valForCalcLimit;
            }

            else if (downLimitRatio == -1)
            {
                upLimit = upLimitRatio * valForCalcLimit;
                downLimit = float.MinValue;
            }

            else
            {
                upLimit = upLimitRatio * valForCalcLimit;
                downLimit = downLimitRatio * valForCalcLimit;
            }
        }

        /// <summary>
        /// Builds windows of length observationPeriod, stepping back from the end by slidingWindow,
        /// and returns them in ascending order. slidingWindow must be positive, or the backward
        /// loops never end. When a sync time of day is given, the last window ends on a grid
        /// anchored at that time, so it can end after endTime. Windows keep being added until one
        /// starts at or before startTime, so the first can begin before it.
        /// </summary>
        private static List<TimeRange> CalcTimeRangeIntervals(FENROBEXLocalComponent comp, PQZTimeSpan syncByTimeSinceMidnight, PQZTimeSpan observationPeriod, PQZTimeSpan slidingWindow, bool isCanTakeOnlyPartialObservationPeriod, PQZDateTime startTime, PQZDateTime endTime)
        {
            // Starting both values at endTime makes the main loop add no window when endTime is
            // not after startTime.
            PQZDateTime lastTimeRangeStartTime = endTime;
            PQZDateTime lastTimeRangeEndTime = endTime;

            List<TimeRange> timeRangeList = new List<TimeRange>();

            //First need to Take the highest SyncByTimeSinceMidnight since midnight
            if (syncByTimeSinceMidnight != PQZTimeSpan.MinValue)
            {
                //Find the daylight saving
                bool isDaylightSaving;
                // The offset is taken at endTime only and is used for the whole grid.
                TimeSpan daylightSaving = comp.GetLocalGMTOffset(lastTimeRangeEndTime.DateTime, out isDaylightSaving);
                PQZTimeSpan ptsDaylightSaving = PQZTimeSpan.FromDateTimeTicks(daylightSaving.Ticks);

                //The time that need to add to syncByTimeSinceMidnight
                PQZTimeSpan timeToAdd = syncByTimeSinceMidnight - ptsDaylightSaving;
                // Subtracting the offset turns the sync time of day into endTime's time base. A
                // negative result wraps into the previous day's clock time, so the time of day
                // stays within 0 to 24 hours.
                if (timeToAdd < PQZTimeSpan.Zero)
                {
                    timeToAdd += PQZTimeSpan.FromDays(1);
                }

                //Find the assumed syncByTimeSinceMidnight according end time
                PQZDateTime assumedSyncByTimeSinceMidnight = new PQZDateTime(lastTimeRangeEndTime.Year,
                    lastTimeRangeEndTime.Month,
                    lastTimeRangeEndTime.Day,
                    timeToAdd.Hours,
                    timeToAdd.Minutes,
                    timeToAdd.Seconds);

                // If endTime is already past the sync time on its own date, the anchor moves to
                // the next day, so the anchor always starts at or after endTime.
                if (lastTimeRangeEndTime > assumedSyncByTimeSinceMidnight)
                {
                    assumedSyncByTimeSinceMidnight = new PQZDateTime(lastTimeRangeEndTime.Year,
                    lastTimeRangeEndTime.Month,
                    lastTimeRangeEndTime.Day,
                    timeToAdd.Hours,
                    timeToAdd.Minutes,
                    timeToAdd.Seconds);
                    assumedSyncByTimeSinceMidnight = assumedSyncByTimeSinceMidnight.AddDays(1);
                }

                // Steps the anchor back to the last grid point strictly before endTime. Adding one
                // step then gives the first grid point at or after endTime. For example, with a
                // sync at 00:00, a 10-minute step and endTime at 12:07, the last window ends at
                // 12:10.
                while (lastTimeRangeEndTime <= assumedSyncByTimeSinceMidnight)
                {
                    assumedSyncByTimeSinceMidnight -= slidingWindow;
                }

                lastTimeRangeEndTime = assumedSyncByTimeSinceMidnight + slidingWindow;
            }

            // For example, with the last window ending at 12:10, a 1-hour observation period, a
            // 10-minute step and startTime at 10:05, windows end at 12:10, 12:00 and so on down to
            // 11:00. That window is 10:00 to 11:00, which starts at or before 10:05 and ends the
            // loop.
            while (lastTimeRangeStartTime > startTime)
            {
                lastTimeRangeStartTime = lastTimeRangeEndTime - observationPeriod;

                TimeRange newTimeRange = new TimeRange(lastTimeRangeStartTime, lastTimeRangeEndTime);

                // Inserting at the front keeps the list in ascending time order while it is built
                // backward.
                timeRangeList.Insert(0, newTimeRange);

                lastTimeRangeEndTime -= slidingWindow;
            }


            //Limit the start time if needed
            if (isCanTakeOnlyPartialObservationPeriod)
            {
                // With partial periods allowed, the first window is clipped to startTime and the
                // last to endTime, so they can be shorter than observationPeriod.
                timeRangeList.First().StartTime = startTime;
                timeRangeList.Last().EndTime = endTime;
            }

            return timeRangeList;
        }
        #endregion
    }
}
