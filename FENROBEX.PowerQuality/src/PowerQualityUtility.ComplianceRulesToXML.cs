/*
 * Serializes one compliance standard (a ComplianceData object) into XML through a caller-supplied
 * XmlWriter. BuildXML first writes the global settings, event-ID list, configuration container and
 * report configuration pairs. It then writes a Prm element for each parameter, holding its
 * statistic rule groups and event rule groups. For each rule group, the type of its first rule
 * selects one of the per-type writers below, and that writer emits the limits. These writers share
 * a nesting pattern: a helper call starts a nominal-range or value-range element, and the caller
 * writes the matching WriteEndElement. Keeping that balance is what makes the output well-formed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PQZxml;
using TelroLor;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Writes one compliance standard as child elements of whatever element the caller has
        /// open. It first writes the global settings and event lists, then one Prm element per
        /// measured parameter that has statistic or event rules. The caller owns the writer and must close
        /// the enclosing element.
        /// </summary>
        private static void BuildXML(ComplianceData complianceClass, XmlWriter writer)
        {
            // The standard-level settings are written as flat sibling elements, in a fixed order,
            // directly under whatever element the caller opened.
            writer.WriteElementString(Property.Code.ToString(), complianceClass.ComplianceCode);
            writer.WriteElementString(Property.ComplianceName.ToString(), complianceClass.ComplianceName);
            // Durations are written as the string form of their TicksTelroLor property, not as
            // formatted time text. A reader must rebuild each span from that value.
            writer.WriteElementString(Property.EvaluationPeriod.ToString(), complianceClass.EvaluationPeriod.TicksTelroLor.ToString());
            writer.WriteElementString(Property.SlidingWindow.ToString(), complianceClass.SlidingWindow.TicksTelroLor.ToString());
            writer.WriteElementString(Property.ClientReqSlidingWindow.ToString(), complianceClass.ClientRequestSlidingWindow.TicksTelroLor.ToString());
            writer.WriteElementString(Property.SyncByTimeSinceMidnight.ToString(), complianceClass.SyncByTimeSinceMidnight.TicksTelroLor.ToString());
            writer.WriteElementString(Property.MinDataAvailability.ToString(), complianceClass.MinDataAvailability.ToString());
            // Booleans here go through bool.ToString, so the element text is "True" or "False" and
            // not 1/0.
            writer.WriteElementString(Property.IsStoreComplianceIfBelowMinDataAvailability.ToString(), complianceClass.IsStoreComplianceIfBelowMinDataAvailability.ToString());
            writer.WriteElementString(Property.NumOfMinToCalcAvg.ToString(), complianceClass.NumOfMinToCalcAvg.ToString());
            writer.WriteElementString(Property.IsNeedEventsTableSummary.ToString(), complianceClass.IsNeedTotalEventsTableSummary.ToString());
            writer.WriteElementString(Property.Version.ToString(), complianceClass.ComplianceVersion.ToString());
            writer.WriteElementString(Property.TaskCode.ToString(), complianceClass.TaskCode.ToString());
            writer.WriteElementString(Property.TaskVersion.ToString(), complianceClass.TaskVersion.ToString());
            // ReportImagePath is left out entirely when null, so a reader must treat a missing
            // element as "no image path" rather than as an empty string.
            if (complianceClass.ReportImagePath != null)
            {
                writer.WriteElementString(Property.ReportImagePath.ToString(), complianceClass.ReportImagePath.ToString());
            }
            writer.WriteElementString(Property.IsEventCountLimitIsConstant.ToString(), complianceClass.IsEventCountLimitIsConstant.ToString());
            writer.WriteElementString(Property.IsShowDataAvailability.ToString(), complianceClass.IsNeedToShowDataAvailabilityInReport.ToString());
            writer.WriteElementString(Property.IsUseOptimizationForExistingSmallSyncPrm.ToString(), complianceClass.IsFastModeForLessThan60SecPrmsEnabled.ToString());
            writer.WriteElementString(Property.IsNeedToIgnoreExistanceOfLessThan60SecPrm.ToString(), complianceClass.IsNeedToIgnoreExistanceOfLessThan60SecPrm.ToString());
            writer.WriteElementString(Property.MaxNumOfEventsToShowDetails.ToString(), complianceClass.MaxNumOfEventsInReportSummary.ToString());
            writer.WriteElementString(Property.EventsAggDuration.ToString(), complianceClass.EventsAggDuration.TicksTelroLor.ToString());
            // The three report-layout elements are written only when AdditionalReportInfo exists.
            // With a null object, none of the three appears.
            if (complianceClass.AdditionalReportInfo != null)
            {
                writer.WriteElementString(Property.IsOmitReportImage.ToString(), complianceClass.AdditionalReportInfo.IsOmitReportImage.ToString());
                writer.WriteElementString(Property.IsOmitReportFooter.ToString(), complianceClass.AdditionalReportInfo.IsOmitReportFooter.ToString());
                writer.WriteElementString(Property.NumOfMinorTicksInTrend.ToString(), complianceClass.AdditionalReportInfo.NumOfMinorTicksInTrend.ToString());
            }
            // Event IDs are joined with commas and no trailing separator, e.g. {3, 7, 12} becomes
            // "3,7,12". An empty collection still writes the element, with empty text.
            var eventIdsListStr = String.Join(",", complianceClass.EventsIDForCompliance);
            writer.WriteElementString(Property.EventsIDList.ToString(), eventIdsListStr);


            // The configuration container is first rendered to a separate XML string, which is
            // then embedded as text by the steps below.
            var configListXmlStr = PQZxmlWriter.WriteParameterAndValueContainer(complianceClass.ConfigurationsForCompliance, true, false, null);
            writer.WriteStartElement(Property.ConfigurationsForComplianceEvents.ToString());
            // WriteString escapes the markup, so the container XML is stored as text inside this
            // element and not as child elements. For example, "<a>" is written as "&lt;a&gt;".
            writer.WriteString(configListXmlStr);
            writer.WriteEndElement();

            // The comma list of measured parameters not covered by rules is written only when the
            // collection is non-null.
            if (complianceClass.MsrPrmNotInRules != null)
            {
                var msrPrmListStr = String.Join(",", complianceClass.MsrPrmNotInRules);
                writer.WriteElementString(Property.MsrPrmNotInRules.ToString(), msrPrmListStr);
            }
            
            // Report configurations are written as alternating ConfigType/ConfigVal siblings with
            // no wrapper per pair. For example, {A: 1, B: 2} gives ConfigType A, ConfigVal 1,
            // ConfigType B, ConfigVal 2, and a reader must pair them by position.
            if (complianceClass.ConfigToValForReportMap != null)
            {
                writer.WriteStartElement(Property.ConfigurationsForReport.ToString());
                foreach (var configToVal in complianceClass.ConfigToValForReportMap)
                {
                    writer.WriteElementString(Property.ConfigType.ToString(), configToVal.Key);
                    writer.WriteElementString(Property.ConfigVal.ToString(), configToVal.Value.ToString());
                }
                writer.WriteEndElement();
            }

            // Prm elements come out in the order of ComplianceParamList.
            foreach (var complianceParam in complianceClass.ComplianceParamList)
            {
                // A parameter with neither statistic rules nor event rules is skipped entirely.
                // Count throws NullReferenceException if the statistic list is null.
                if (complianceParam.ListOfStatisticRuleAndParams.Count == 0
                    && (complianceParam.ListOfEventRuleAndEvent == null || complianceParam.ListOfEventRuleAndEvent.Count == 0))
                {
                    continue;
                }

                // This Prm element stays open through the statistic and event sections and is
                // closed by the last WriteEndElement of the loop body.
                writer.WriteStartElement(Property.Prm.ToString());
                writer.WriteElementString(Property.PrmCode.ToString(), complianceParam.ComplianceParamCode);
                writer.WriteElementString(Property.PrmDisplayName.ToString(), complianceParam.ComplianceParamDisplayName);

                // PrmDesc is written only when the description map exists. It gets one child entry
                // per nominal range in the map.
                if (complianceParam.NominalRangeToDescriptionInfoMap != null)
                {
                    writer.WriteStartElement(Property.PrmDesc.ToString());
                    foreach (var nominalRangeToPrmCode in complianceParam.NominalRangeToDescriptionInfoMap)
                    {
                        var prmDescCodeMapMap = nominalRangeToPrmCode.Value;
                        var nominalRange = nominalRangeToPrmCode.Key;

                        NominalRangePrmDescToXML(writer, nominalRange, prmDescCodeMapMap.DescriptionCode, prmDescCodeMapMap.DescriptionData);
                    }
                    writer.WriteEndElement();
                }

                // PQZTimeSpan.MinValue marks a period as unset for this parameter, and the
                // NOT_DEFINED constant is written in place of a tick value. The same check is
                // repeated for the observation period, sliding window and midnight sync below.
                if (complianceParam.EvaluationPeriod == PQZTimeSpan.MinValue)
                    writer.WriteElementString(Property.EvaluationPeriod.ToString(), NOT_DEFINED);
                else
                    writer.WriteElementString(Property.EvaluationPeriod.ToString(), complianceParam.EvaluationPeriod.TicksTelroLor.ToString());

                if (complianceParam.ObservationPeriod == PQZTimeSpan.MinValue)
                    writer.WriteElementString(Property.ObservationPeriod.ToString(), NOT_DEFINED);
                else
                    writer.WriteElementString(Property.ObservationPeriod.ToString(), complianceParam.ObservationPeriod.TicksTelroLor.ToString());

                if (complianceParam.SlidingWindow == PQZTimeSpan.MinValue)
                    writer.WriteElementString(Property.SlidingWindow.ToString(), NOT_DEFINED);
                else
                    writer.WriteElementString(Property.SlidingWindow.ToString(), complianceParam.SlidingWindow.TicksTelroLor.ToString());

                if (complianceParam.SyncByTimeSinceMidnight == PQZTimeSpan.MinValue)
                    writer.WriteElementString(Property.SyncByTimeSinceMidnight.ToString(), NOT_DEFINED);
                else
                    writer.WriteElementString(Property.SyncByTimeSinceMidnight.ToString(), complianceParam.SyncByTimeSinceMidnight.TicksTelroLor.ToString());

                writer.WriteElementString(Property.IsTakePrmAsItDefined.ToString(), complianceParam.IsTakePrmAsItDefined.ToString());

                // Presentation, chart type and result condition come from enum values, so the
                // element text is the enum member name.
                writer.WriteElementString(Property.StatisticPresType.ToString(), complianceParam.RuleLimitTypeForStatisticPresentation.ToString());
                writer.WriteElementString(Property.StatisticChartType.ToString(), complianceParam.RuleLimitTypeForStatisticChart.ToString());
                writer.WriteElementString(Property.ShowResultCondition.ToString(), complianceParam.ShowingResultSummaryCondition.ToString());

                // This section is written only when the parameter has statistic rules. It holds
                // the three display flags, the chart information and then one Rule element per
                // statistic rule group.
                if (complianceParam.ListOfStatisticRuleAndParams != null && complianceParam.ListOfStatisticRuleAndParams.Count > 0)
                {
                    writer.WriteElementString(Property.IsShowSummaryTable.ToString(), complianceParam.IsShowSummaryTable.ToString());
                    writer.WriteElementString(Property.IsShowTrendForDailyFailedHarmonic.ToString(), complianceParam.IsShowTrendForDailyFailedHarmonic.ToString());
                    writer.WriteElementString(Property.IsShowTrendForFailedHarmonicInFullTimeRange.ToString(), complianceParam.IsShowTrendForFailedHarmonicInFullTimeRange.ToString());

                    // Chart information is written before the rules, so in the output it precedes
                    // every statistic Rule element.
                    BuildComplianceParamChartsInfo(writer, complianceParam.ChartDataInfoList);
                    foreach (StatisticRuleAndParams statisticRuleAndParams in complianceParam.ListOfStatisticRuleAndParams)
                    {
                        writer.WriteStartElement(Property.Rule.ToString());
                        // The rule type is read from the first rule found by walking the first
                        // nominal-range/phase entry, then its first value range, then that range's
                        // first rule. First() throws InvalidOperationException if any of these
                        // levels is empty, so every group needs at least one rule.
                        var nominalRangAndPhasesFirstItem = statisticRuleAndParams.StatisticRuleDictionary.First();

                        var rule = nominalRangAndPhasesFirstItem.Value.First();

                        var ruleStatisticFirstItem = rule.Value.First();

                        // This one type decides which per-type writer serializes the whole group.
                        // The later "as" casts in those writers give null for any rule of another
                        // type, so every rule in the group is expected to share this type.
                        StatisticRuleEnum ruleType = ruleStatisticFirstItem.RuleType;
                        

                        // The rule type name is written as the Code element, and readers use it to
                        // know which body layout follows.
                        writer.WriteElementString(Property.Code.ToString(), ruleType.ToString());

                        writer.WriteElementString(Property.RuleID.ToString(), statisticRuleAndParams.RuleID.ToString());

                        // SectionTag is optional and is left out when null.
                        if (statisticRuleAndParams.SectionTag != null)
                        {
                            writer.WriteElementString(Property.SectionTag.ToString(), statisticRuleAndParams.SectionTag);
                        }
                        
                        // Event types to exclude are written as one comma-joined string.
                        var exclude = String.Join(",", statisticRuleAndParams.EventToExcludeList);
                        writer.WriteElementString(Property.Exclude.ToString(), exclude);

                        var rTopologyToParamListMap = statisticRuleAndParams.TopologyToParamListMap;
                        var refTopologyToParamListMap = statisticRuleAndParams.LimitByMeasurePrmMap;

                        // Each topology becomes a Topology element followed by a sibling
                        // ParameterCollection. For example, a topology with parameters whose codes
                        // are X and Y writes Topology, then ParameterCollection "X,Y".
                        writer.WriteStartElement(Property.Topologies.ToString());
                        foreach (var topologie in rTopologyToParamListMap)
                        {
                            var complianceTopology = topologie.Key;
                            var paramList = topologie.Value;
                            writer.WriteElementString(Property.Topology.ToString(), complianceTopology.ToString());
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0, length = paramList.Count; i < length; i++)
                            {
                                // Every code is appended with a trailing comma, e.g. "X,Y,", and
                                // the Remove after the loop trims the last one.
                                sb.Append(paramList[i].BuidCodeFromParameter() + ",");
                            }
                            // This removal assumes at least one parameter. With an empty list the
                            // length is 0, and Remove(-1, 1) throws ArgumentOutOfRangeException.
                            sb.Remove(sb.Length - 1, 1);
                            writer.WriteElementString(Property.ParameterCollection.ToString(), sb.ToString());
                        }
                        writer.WriteEndElement();
 

                        // Only the dynamic-percent and polynomial limit types write a
                        // reference-parameter block, taken from LimitByMeasurePrmMap. For every
                        // other limit type, nothing is written here.
                        switch (statisticRuleAndParams.ComplianceLimitType)
                        {
                            case ComplianceLimitTypeEnum.DynamicPercentLimit:
                            case ComplianceLimitTypeEnum.PolynomLimit:
                                writer.WriteStartElement(Property.ReferancePrmsLimit.ToString());
                                // Same Topology/ParameterCollection pairing and trailing-comma
                                // trimming as the Topologies block, so each list here also needs
                                // at least one parameter.
                                foreach (var topologie in refTopologyToParamListMap)
                                {
                                    var complianceTopology = topologie.Key;
                                    var paramList = topologie.Value;
                                    writer.WriteElementString(Property.Topology.ToString(), complianceTopology.ToString());
                                    StringBuilder sb = new StringBuilder();
                                    for (int i = 0, length = paramList.Count; i < length; i++)
                                    {
                                        sb.Append(paramList[i].BuidCodeFromParameter() + ",");
                                    }
                                    sb.Remove(sb.Length - 1, 1);
                                    writer.WriteElementString(Property.ParameterCollection.ToString(), sb.ToString());
                                }
                                writer.WriteEndElement();
                                break;
                        }

                        // The limit type is written after the optional reference block. It also
                        // controls whether interval rules write fixed limits or polynomial
                        // conditions.
                        writer.WriteElementString(Property.ComplianceLimitType.ToString(), statisticRuleAndParams.ComplianceLimitType.ToString());

                        // Seven statistic rule types have a body writer. For any other value, the
                        // Rule element is closed with only its header fields.
                        switch (ruleType)
                        {
                            case StatisticRuleEnum.COMP_RULE_INTERVALS:
                                IntervalRuleToXML(statisticRuleAndParams, writer);
                                break;
                            case StatisticRuleEnum.COMP_RULE_INTERVALS_BY_TARGET:
                                IntervalByTargetRuleToXML(statisticRuleAndParams, writer);
                                break;
                            case StatisticRuleEnum.COMP_RULE_CATEGORY:
                                CategoryRuleToXML(statisticRuleAndParams, writer);
                                break;
                            case StatisticRuleEnum.COMP_RULE_SEQUENCE:
                                SequenceRuleToXML(statisticRuleAndParams.StatisticRuleDictionary, writer);
                                break;
                            case StatisticRuleEnum.COMP_RULE_PROB:
                                ProbRuleToXML(statisticRuleAndParams.StatisticRuleDictionary, writer);
                                break;
                            case StatisticRuleEnum.COMP_RULE_PRIREDOR_PROB:
                                PriredorProbRuleToXML(statisticRuleAndParams.StatisticRuleDictionary, writer);
                                break;
                            case StatisticRuleEnum.COMP_RULE_AVG:
                                AvgRuleToXML(statisticRuleAndParams.StatisticRuleDictionary, writer);
                                break;
                        }

                        // Closes the Rule element opened at the top of this iteration.
                        writer.WriteEndElement();
                    }
                }

                // The event section is written only when the parameter has event rules. The
                // total-count limits come first, then the chart information, then one Rule element
                // per event rule group.
                if (complianceParam.ListOfEventRuleAndEvent != null && complianceParam.ListOfEventRuleAndEvent.Count > 0)
                {
                    // Writes nothing when the total-limit map is null.
                    EventsInTimeRangeTotalLimit(complianceParam.NominalToTotalEventNumLimitInTimeRangeMap, writer);
                    BuildComplianceEventsChartsInfo(writer, complianceParam.ChartDataInfoList);

                    foreach (EventRuleAndEvents eventsAndSetting in complianceParam.ListOfEventRuleAndEvent)
                    {
                        writer.WriteStartElement(Property.Rule.ToString());
                        // As with statistic rules, the first nominal-range entry's rule type
                        // decides how every range in this group is serialized. An empty map makes
                        // First() throw InvalidOperationException.
                        EventRuleEnum ruleType = eventsAndSetting.ComplianceNominalRangeToEventBaseRuleMap.First().Value.RuleType;
                        writer.WriteElementString(Property.Code.ToString(), ruleType.ToString());

                        // Unlike the other flags, which are written as "True"/"False", this flag
                        // is written as 1 or 0, so its reader must parse a number.
                        byte val = (byte)(eventsAndSetting.IsReturnEventsData ? 1 : 0);
                        writer.WriteElementString(Property.IsReturnEventsData.ToString(), val.ToString());

                        var eventsType = String.Join(",", eventsAndSetting.EventClassList);
                        writer.WriteElementString(Property.Events.ToString(), eventsType);

                        // User tags are joined the same way as event classes: comma-separated,
                        // with no trailing comma.
                        var userTags = String.Join(",", eventsAndSetting.UserTagSet);
                        writer.WriteElementString(Property.UserTagSet.ToString(), userTags);

                        writer.WriteElementString(Property.IsSectionsExist.ToString(), eventsAndSetting.IsSectionsExist.ToString());

                        // SectionName is written only when IsSectionsExist is true, and the flag
                        // itself is always written just before it.
                        if (eventsAndSetting.IsSectionsExist)
                        {
                            writer.WriteElementString(Property.SectionName.ToString(), eventsAndSetting.SectionName.ToString());
                        }

                        // Each nominal range gets its own element holding that range's limits. The
                        // WriteEndElement at the end of this loop body closes the element started
                        // by NominalRangeToXML.
                        foreach (var nominalRangeToEvents in eventsAndSetting.ComplianceNominalRangeToEventBaseRuleMap)
                        {
                            var key = nominalRangeToEvents.Key;
                            NominalRangeToXML(writer, key);

                            switch (ruleType)
                            {
                                case EventRuleEnum.COMP_RULE_EV_U:
                                    // The cast gives null if the value is not a RuleEvent, and the
                                    // next line would then throw NullReferenceException. This is
                                    // why all values in the map must match the type read from the
                                    // first entry.
                                    var event_rule = nominalRangeToEvents.Value as RuleEvent;
                                    HighAndLowLimitsToXML(event_rule.DownLimit, event_rule.UpLimit, writer);
                                    // IncludeLimit appears twice for this rule type: once after
                                    // the value limits (deviation range type) and once after the
                                    // duration limits (duration range type). A reader tells them
                                    // apart only by position.
                                    writer.WriteElementString(Property.IncludeLimit.ToString(), event_rule.DeviationRangeType.ToString());

                                    MaxAndMinDurationLimitsToXML(event_rule.MinDurationMilliSec, event_rule.MaxDurationMilliSec, writer);
                                    writer.WriteElementString(Property.IncludeLimit.ToString(), event_rule.DurationRangeType.ToString());

                                    writer.WriteElementString(Property.EventCountLimit.ToString(), event_rule.EventLimitCounter.ToString());
                                    // A by-target counter of -1 means no by-target limit, and the
                                    // element is omitted.
                                    if(event_rule.EventLimitByTargetCounter != -1)
                                        writer.WriteElementString(Property.EventCountLimitByTarget.ToString(), event_rule.EventLimitByTargetCounter.ToString());
                                    break;

                                case EventRuleEnum.COMP_RULE_EV_DELTA_U:
                                // Delta rules carry no duration limits, so only the value limits,
                                // their IncludeLimit and the count limits are written. The minimum
                                // delta takes the low-limit slot and the maximum the high-limit
                                // slot.
                                var event_rule_delta = nominalRangeToEvents.Value as RuleEventDelta;
                                    HighAndLowLimitsToXML(event_rule_delta.MinDeltaLimit, event_rule_delta.MaxDeltaLimit, writer);
                                    writer.WriteElementString(Property.IncludeLimit.ToString(), event_rule_delta.DeviationRangeType.ToString());

                                    writer.WriteElementString(Property.EventCountLimit.ToString(), event_rule_delta.EventLimitCounter.ToString());
                                    // The same -1 check as for voltage events: -1 omits the
                                    // by-target count element.
                                    if (event_rule_delta.EventLimitByTargetCounter != -1)
                                        writer.WriteElementString(Property.EventCountLimitByTarget.ToString(), event_rule_delta.EventLimitByTargetCounter.ToString());
                                    break;
                            }

                            // For event rule types other than the two handled above, the
                            // nominal-range element is closed here with no limit children.
                            writer.WriteEndElement();
                        }

                        // Closes the event Rule element opened at the top of this iteration.
                        writer.WriteEndElement();
                    }
                }

                // Closes the Prm element for this parameter.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes one nominal-range element per map entry, each holding a single EventCountLimit
        /// with that range's total event count. A null map writes nothing.
        /// </summary>
        private static void EventsInTimeRangeTotalLimit(Dictionary<ValRange, int> eventInTimeRangeLimitMap, XmlWriter writer)
        {
            if (eventInTimeRangeLimitMap != null)
            {
                foreach (var nominalToEventNum in eventInTimeRangeLimitMap)
                {
                    NominalRangeToXML(writer, nominalToEventNum.Key);
                    writer.WriteElementString(Property.EventCountLimit.ToString(), nominalToEventNum.Value.ToString());
                    // Pairs with the element left open by NominalRangeToXML, so the count limit
                    // becomes its child.
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Writes an interval rule group as two nested levels: an element per nominal-range/phase
        /// key, and inside it an element per value range. Each value range holds its rules'
        /// time-percent limits and bounds.
        /// </summary>
        private static void IntervalRuleToXML(StatisticRuleAndParams statisticRuleAndParams, XmlWriter writer)
        {
            foreach (var nominalRangAndPhasesToRules in statisticRuleAndParams.StatisticRuleDictionary)
            {
                var phaseNominalRange = nominalRangAndPhasesToRules.Key;
                var rangesToParam = nominalRangAndPhasesToRules.Value;
                NominalRangeAndPhaseToXML(writer, phaseNominalRange);
                foreach (var rangesToParams in rangesToParam)
                {
                    var key = rangesToParams.Key;
                    ValRangesToXML(writer, key);
                    // Each rule in a value range adds its own TimePercentLimit and limit elements
                    // in sequence, all inside the same value-range element.
                    for (int i = 0; i < rangesToParams.Value.Count; i++)
                    {
                        // A rule that is not RuleIntervals becomes null here and fails on the next
                        // line.
                        var rule = rangesToParams.Value[i] as RuleIntervals;
                        writer.WriteElementString(Property.TimePercentLimit.ToString(), rule.TimePercentLimit.ToString());
                         
                        // Under a polynomial limit type, the rule's own Low/High limits are not
                        // written.
                        if (statisticRuleAndParams.ComplianceLimitType != ComplianceLimitTypeEnum.PolynomLimit)
                        {
                            HighAndLowLimitsToXML(rule.LowLimit, rule.HighLimit, writer);
                        }
                        else
                        {
                            // The polynomial strings and pass-surface condition come from the
                            // group, not the rule, so the same block is repeated once for each
                            // rule in the value range.
                            PolynomAndSurfaceConditionToXML(statisticRuleAndParams.PolynomStrList, statisticRuleAndParams.PassSurfaceBetweenPolynoms, writer);
                        }
                    }
                    // Closes the value-range element opened by ValRangesToXML.
                    writer.WriteEndElement();
                }
                // Closes the nominal-range/phase element opened by NominalRangeAndPhaseToXML.
                writer.WriteEndElement();
            }
        }
        
        /// <summary>
        /// Same nesting as IntervalRuleToXML, but the fixed limits are always written whatever the
        /// limit type, followed by a second pair of limits relative to the target.
        /// </summary>
        private static void IntervalByTargetRuleToXML(StatisticRuleAndParams statisticRuleAndParams, XmlWriter writer)
        {
            foreach (var nominalRangAndPhasesToRules in statisticRuleAndParams.StatisticRuleDictionary)
            {
                var phaseNominalRange = nominalRangAndPhasesToRules.Key;
                var rangesToParam = nominalRangAndPhasesToRules.Value;
                NominalRangeAndPhaseToXML(writer, phaseNominalRange);
                foreach (var rangesToParams in rangesToParam)
                {
                    var key = rangesToParams.Key;
                    ValRangesToXML(writer, key);
                    for (int i = 0; i < rangesToParams.Value.Count; i++)
                    {
                        // A rule that is not RuleIntervalsByTarget becomes null and fails on the
                        // next line.
                        var rule = rangesToParams.Value[i] as RuleIntervalsByTarget;
                        writer.WriteElementString(Property.TimePercentLimit.ToString(), rule.TimePercentLimit.ToString());
                        HighAndLowLimitsToXML(rule.LowLimit, rule.HighLimit, writer);
                        HighAndLowLimitsByTargetToXML(rule.LowLimitByTarget, rule.HighLimitByTarget, writer);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Category rules ignore the outer value-range keys. Instead, each rule's CategoryLevelMap
        /// supplies its own value ranges, each written with the result type and tag for values in
        /// that range.
        /// </summary>
        private static void CategoryRuleToXML(StatisticRuleAndParams statisticRuleAndParams, XmlWriter writer)
        {
            foreach (var nominalRangAndPhasesToRules in statisticRuleAndParams.StatisticRuleDictionary)
            {
                var phaseNominalRange = nominalRangAndPhasesToRules.Key;
                var rangesToParam = nominalRangAndPhasesToRules.Value;
                NominalRangeAndPhaseToXML(writer, phaseNominalRange);
                foreach (var rangesToParams in rangesToParam)
                {
                    for (int i = 0; i < rangesToParams.Value.Count; i++)
                    {
                        var rule = rangesToParams.Value[i] as RuleStatisticCategory;
                        // One value-range element is written per category. For example, a map with
                        // two ranges writes two elements, each with its own Result and ResultTag.
                        foreach (var item in rule.CategoryLevelMap)
                        {
                            CustomResultInfo customResultInfo = item.Value;
                            ValRangesToXML(writer, item.Key);
                            writer.WriteElementString(Property.Result.ToString(), customResultInfo.ComplianceResultType.ToString());
                            writer.WriteElementString(Property.ResultTag.ToString(), ((customResultInfo.ResultTag.ToString())));
                            // Closes the category's value-range element, so Result and ResultTag
                            // stay its only children.
                            writer.WriteEndElement();
                        }
                    }                                       
                }
                // There is no per-value-range close at the outer level here, because none was
                // opened for the outer keys.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the same nominal-range and value-range nesting as the interval writer. For each
        /// sequence rule it writes the consecutive-failure limit, the bulk limit, and then the
        /// Low/High bounds.
        /// </summary>
        private static void SequenceRuleToXML(Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>> nominalRangeAndPhaseTypeToRule, XmlWriter writer)
        {
            foreach (var nominalRangAndPhasesToRules in nominalRangeAndPhaseTypeToRule)
            {
                var phaseNominalRange = nominalRangAndPhasesToRules.Key;
                var rangesToParam = nominalRangAndPhasesToRules.Value;
                NominalRangeAndPhaseToXML(writer, phaseNominalRange);
                foreach (var rangesToParams in rangesToParam)
                {
                    var key = rangesToParams.Key;
                    ValRangesToXML(writer, key);
                    for (int i = 0; i < rangesToParams.Value.Count; i++)
                    {
                        var rule = rangesToParams.Value[i] as RuleSequence;
                        writer.WriteElementString(Property.ConsecutiveFailureLimit.ToString(), rule.ConsecutiveFailureLimit.ToString());
                        writer.WriteElementString(Property.ConsecutiveFailureBulkLimit.ToString(), rule.ConsecutiveFailureBulkLimit.ToString());
                        HighAndLowLimitsToXML(rule.LowLimit, rule.HighLimit, writer);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Handles a shape with one level fewer: rules hang directly off the nominal-range/phase
        /// key with no value-range element. Each rule writes only its Low/High limits.
        /// </summary>
        private static void MinMaXRuleToXML(Dictionary<ComplianceNominalRangeAndPhases, List<RuleStatistic>> nominalRangeAndPhaseTypeToRule, XmlWriter writer)
        {
            foreach (var nominalRangAndPhasesToRules in nominalRangeAndPhaseTypeToRule)
            {
                var phaseNominalRange = nominalRangAndPhasesToRules.Key;
                var rangesToParam = nominalRangAndPhasesToRules.Value;
                NominalRangeAndPhaseToXML(writer, phaseNominalRange);
                for (int i = 0; i < rangesToParam.Count; i++)
                {
                    // A rule that is not RuleMinMax becomes null and fails on the next line.
                    var rule = rangesToParam[i] as RuleMinMax;
                    HighAndLowLimitsToXML(rule.LowLimit, rule.HighLimit, writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Average rules use the full nominal-range and value-range nesting, but each rule
        /// contributes only its Low/High limits.
        /// </summary>
        private static void AvgRuleToXML(Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>> nominalRangeAndPhaseTypeToRule, XmlWriter writer)
        {
            foreach (var nominalRangAndPhasesToRules in nominalRangeAndPhaseTypeToRule)
            {
                var phaseNominalRange = nominalRangAndPhasesToRules.Key;
                var rangesToParam = nominalRangAndPhasesToRules.Value;
                NominalRangeAndPhaseToXML(writer, phaseNominalRange);
                foreach (var rangesToParams in rangesToParam)
                {
                    var key = rangesToParams.Key;
                    ValRangesToXML(writer, key);
                    for (int i = 0; i < rangesToParams.Value.Count; i++)
                    {
                        // A rule that is not RuleAvg becomes null and fails on the next line.
                        var rule = rangesToParams.Value[i] as RuleAvg;
                        HighAndLowLimitsToXML(rule.LowLimit, rule.HighLimit, writer);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
