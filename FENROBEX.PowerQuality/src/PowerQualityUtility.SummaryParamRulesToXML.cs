/*
 * Writes power quality compliance results as XML into a caller-supplied XmlWriter, at the writer's
 * current position, with element names taken from ResultProperty members. Event rule summaries
 * become Rule elements that can hold nested EventData records. Time-range totals become Rule
 * elements with a fixed code. Statistic rule summaries become Rule elements that are passed by
 * rule type to per-type writers, and the interval writers add one MeasureParam child per measured
 * parameter. Two further helpers write flat sequences of rule-to-column codes and of per-interval
 * results. Unset limits arrive as float.MaxValue or float.MinValue and are written as NaN, and
 * most numbers use the invariant culture.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using TelroLor;
using System.Xml;
using System.Collections.Generic;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations.Enums;
using System;
using FENROBEX.Data.PowerQuality;
using System.Globalization;
using System.Linq;
using System.Data;
using FENROBEX.Data.Configurations;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Builds the compliance event parameter rules XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="eventSummaryList">The event summary list.</param>
        /// <param name="isObservationPeriodExist">if set to <c>true</c> [is observation period exist].</param>
        /// <param name="isEventSectionsExist">if set to <c>true</c> [is event sections exist].</param>
        private static void BuildComplianceEventParamRulesXML(XmlWriter writer, List<EventBaseSummary> eventSummaryList, bool isObservationPeriodExist, bool isEventSectionsExist)
        {
            // Each event summary becomes one Rule element. The list must not be null, because
            // foreach on null throws, but an empty list simply writes nothing.
            foreach (EventBaseSummary eventSummary in eventSummaryList)
            {
                writer.WriteStartElement(ResultProperty.Rule.ToString());
                // The Code attribute has to be written while the Rule start tag is still open, so
                // these three calls must stay ahead of the first WriteElementString for this rule.
                writer.WriteStartAttribute(ResultProperty.Code.ToString());
                writer.WriteValue(eventSummary.EventRuleType.ToString());
                writer.WriteEndAttribute();
                // These common children are written for every event rule type, in the order
                // Result, Count, CountLimit, RuleID, before any type-specific children.
                writer.WriteElementString(ResultProperty.Result.ToString(), eventSummary.Result.ToString());
                writer.WriteElementString(ResultProperty.Count.ToString(), eventSummary.EventCount.ToString());
                writer.WriteElementString(ResultProperty.CountLimit.ToString(), eventSummary.EventCountLimit.ToString());
                writer.WriteElementString(ResultProperty.RuleID.ToString(), eventSummary.RuleID.ToString());
               
                // Only the two voltage event rule types add limit, section and time children. Any
                // other EventRuleType goes straight from RuleID to the optional event data.
                switch (eventSummary.EventRuleType)
                {
                    case EventRuleEnum.COMP_RULE_EV_U:
                        // The summary is converted with 'as', so for this rule type the list entry
                        // is expected to be an EventSummary.
                        EventSummary currentSummary = eventSummary as EventSummary;
                        // float.MaxValue marks an unset upper deviation limit and is written as
                        // the invariant string "NaN" instead of the sentinel.
                        if (currentSummary.MaxDeviationLimit != float.MaxValue)
                        {
                           // The "R" round-trip format with the invariant culture gives text that
                           // parses back to the same float and always uses a '.' separator. For
                           // example, 230.5f is written as "230.5" even where the current culture
                           // would print "230,5".
                           writer.WriteElementString(ResultProperty.MaxDeviationPercent.ToString(), currentSummary.MaxDeviationLimit.ToString("R", CultureInfo.InvariantCulture));
                        }
                        else 
                        {
                            writer.WriteElementString(ResultProperty.MaxDeviationPercent.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                        }

                        // The lower bound uses float.MinValue as its unset sentinel, which mirrors
                        // the MaxValue check for the upper bound.
                        if (currentSummary.MinDeviationLimit != float.MinValue)
                        {
                            writer.WriteElementString(ResultProperty.MinDeviationPercent.ToString(), currentSummary.MinDeviationLimit.ToString("R", CultureInfo.InvariantCulture));
                        }
                        else 
                        {
                            writer.WriteElementString(ResultProperty.MinDeviationPercent.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                        }


                        
                        // This IncludeLimit element carries the deviation range type. A second
                        // IncludeLimit element for the duration range follows later, so a reader
                        // can tell the two apart only by their position.
                        writer.WriteElementString(ResultProperty.IncludeLimit.ToString(), currentSummary.DeviationRangeType.ToString());

                        // The durations use the same sentinel rules as the deviation limits, but
                        // they are formatted with the invariant culture only and not with "R".
                        if (currentSummary.MaxDurationMilliSec != float.MaxValue)
                        {
                            writer.WriteElementString(ResultProperty.MaxDurationInMilliSec.ToString(), currentSummary.MaxDurationMilliSec.ToString(CultureInfo.InvariantCulture));
                        }
                        else 
                        {
                            writer.WriteElementString(ResultProperty.MaxDurationInMilliSec.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                        }

                        if (currentSummary.MinDurationMilliSec != float.MinValue)
                        {
                            writer.WriteElementString(ResultProperty.MinDurationInMilliSec.ToString(), currentSummary.MinDurationMilliSec.ToString(CultureInfo.InvariantCulture));
                        }
                        else 
                        {
                            writer.WriteElementString(ResultProperty.MinDurationInMilliSec.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                        }
                        
                        

                        // The second IncludeLimit, written straight after the Min/Max duration
                        // pair that it qualifies.
                        writer.WriteElementString(ResultProperty.IncludeLimit.ToString(), currentSummary.DurationRangeType.ToString());

                        // SectionName is written only when the caller reports that event sections
                        // exist, so the element can be absent from the output.
                        if (isEventSectionsExist)
                        {
                            writer.WriteElementString(ResultProperty.SectionName.ToString(), currentSummary.SectionName.ToString());
                        }

                        // The rule start and end times appear only when an observation period
                        // exists. They use the default ToString of those values.
                        if (isObservationPeriodExist)
                        {
                            writer.WriteElementString(ResultProperty.StartEventRuleTime.ToString(), currentSummary.EventRuleStartTime.ToString());
                            writer.WriteElementString(ResultProperty.EndEventRuleTime.ToString(), currentSummary.EventRuleEndTime.ToString());
                        }
                        break;
                    case EventRuleEnum.COMP_RULE_EV_DELTA_U:
                        // Delta summaries reuse the MaxDeviationPercent and MinDeviationPercent
                        // element names for their delta limits, so a consumer reads both event
                        // rule types the same way.
                        EventDeltaSummary currentDeltaSummeray = eventSummary as EventDeltaSummary;
                        // The same unset-limit sentinels apply here: MaxValue for the upper delta
                        // limit and MinValue for the lower one, each written as "NaN".
                        if (currentDeltaSummeray.MaxDeltaLimit != float.MaxValue)
                        {
                            writer.WriteElementString(ResultProperty.MaxDeviationPercent.ToString(), currentDeltaSummeray.MaxDeltaLimit.ToString("R", CultureInfo.InvariantCulture));
                        }
                        else 
                        {
                            writer.WriteElementString(ResultProperty.MaxDeviationPercent.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                        }

                        if (currentDeltaSummeray.MinDeltaLimit != float.MinValue)
                        {
                            writer.WriteElementString(ResultProperty.MinDeviationPercent.ToString(), currentDeltaSummeray.MinDeltaLimit.ToString("R", CultureInfo.InvariantCulture));
                        }
                        else 
                        {
                            writer.WriteElementString(ResultProperty.MinDeviationPercent.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                        }

                        
                        // Delta rules have no duration limits, so only a single IncludeLimit
                        // element, for the deviation range, is written.
                        writer.WriteElementString(ResultProperty.IncludeLimit.ToString(), currentDeltaSummeray.DeviationRangeType.ToString());

                        if (isEventSectionsExist)
                        {
                            writer.WriteElementString(ResultProperty.SectionName.ToString(), currentDeltaSummeray.SectionName.ToString());
                        }

                        if (isObservationPeriodExist)
                        {
                            writer.WriteElementString(ResultProperty.StartEventRuleTime.ToString(), currentDeltaSummeray.EventRuleStartTime.ToString());
                            writer.WriteElementString(ResultProperty.EndEventRuleTime.ToString(), currentDeltaSummeray.EventRuleEndTime.ToString());
                        }
                        break;
                }

                // A null EventDataList writes no EventData children, while an empty list writes
                // none either. This call must come before WriteEndElement so that the records nest
                // inside the current Rule.
                if (eventSummary.EventDataList != null)
                {
                    PowerQualityUtility.BuildEventDataInfo(writer, eventSummary.EventDataList);
                }

                // Closes the Rule opened at the top of the loop, after all type-specific children
                // and event data have been written.
                writer.WriteEndElement();

            }
        }

        /// <summary>
        /// Builds the event data info.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="eventDataList">The event data list.</param>
        private static void BuildEventDataInfo(XmlWriter writer, List<EventsData> eventDataList)
        {
            // Each event record becomes one EventData element under the Rule that is currently
            // open.
            foreach (EventsData eventData in eventDataList)
            {
                
                writer.WriteStartElement(ResultProperty.EventData.ToString());
                writer.WriteElementString(ResultProperty.EventID.ToString(), eventData.EventID.ToString());

                 // The description is optional and is left out when null. The other fields below
                 // are always written.
                 if (eventData.EventDescription != null)
                {
                     writer.WriteElementString(ResultProperty.EventDescription.ToString(), eventData.EventDescription.ToString());
                }
                // StartTime and Duration use their default ToString, while Deviation and Value use
                // the invariant "R" form so that they round-trip exactly.
                writer.WriteElementString(ResultProperty.StartTime.ToString(), eventData.StartTime.ToString());
                writer.WriteElementString(ResultProperty.Duration.ToString(), eventData.Duration.ToString());
                writer.WriteElementString(ResultProperty.Deviation.ToString(), eventData.Deviation.ToString("R", CultureInfo.InvariantCulture));
                writer.WriteElementString(ResultProperty.Value.ToString(), eventData.Val.ToString("R", CultureInfo.InvariantCulture));

                // The phase tags are joined with '#'. A set holding two members is written as
                // their two names with a '#' between them, and an empty set gives an empty Phases
                // element.
                string phases = string.Join<TagConfigEnum>("#", eventData.TagConfigTypeSet);
                writer.WriteElementString(ResultProperty.Phases.ToString(),phases);
                writer.WriteElementString(ResultProperty.EventClass.ToString(), eventData.EventClassType.ToString());
              
                // AdditionalData is written only when present, as the last child of EventData.
                if (eventData.AdditionalData != null)
                {
                    writer.WriteElementString(ResultProperty.EventAdditionalData.ToString(), eventData.AdditionalData.ToString());
                }
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Builds the compliance event parameter rules XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="eventTotalSummaryInTimeRangeList">The event total summary in time range list.</param>
        private static void BuildComplianceEventParamRulesXML(XmlWriter writer, List<EventSummary> eventTotalSummaryInTimeRangeList)
        {
            // A null list is allowed here and writes nothing.
            if (eventTotalSummaryInTimeRangeList != null)
            {
                foreach (EventSummary eventSummary in eventTotalSummaryInTimeRangeList)
                {
                    // Each total-in-time-range summary produces a Rule element that has the same
                    // Result/Count/CountLimit layout as event rules but carries no RuleID child.
                    writer.WriteStartElement(ResultProperty.Rule.ToString());
                    writer.WriteStartAttribute(ResultProperty.Code.ToString());
                    // The code is the fixed COMP_RULE_TIME_RANGE_TOTAL for every entry, whatever
                    // the summary's own EventRuleType holds.
                    writer.WriteValue(EventRuleEnum.COMP_RULE_TIME_RANGE_TOTAL.ToString());
                    writer.WriteEndAttribute();
                    writer.WriteElementString(ResultProperty.Result.ToString(), eventSummary.Result.ToString());
                    writer.WriteElementString(ResultProperty.Count.ToString(), eventSummary.EventCount.ToString());
                    writer.WriteElementString(ResultProperty.CountLimit.ToString(), eventSummary.EventCountLimit.ToString());

                  
                    // SectionName is always emitted. A null or empty name becomes an empty
                    // element, so readers can rely on it being present.
                    if (!string.IsNullOrEmpty(eventSummary.SectionName))
                    {
                        writer.WriteElementString(ResultProperty.SectionName.ToString(), eventSummary.SectionName);
                    }
                    else
                    {
                        writer.WriteElementString(ResultProperty.SectionName.ToString(), string.Empty);
                    }

                    // Unlike the event rule overload, the start and end times here are written
                    // unconditionally, with no observation-period flag.
                    writer.WriteElementString(ResultProperty.StartEventRuleTime.ToString(), eventSummary.EventRuleStartTime.ToString());
                    writer.WriteElementString(ResultProperty.EndEventRuleTime.ToString(), eventSummary.EventRuleEndTime.ToString());

                    writer.WriteEndElement();

                }
            }
        }

        /// <summary>
        /// Builds the rule ID to col XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="ruleIDToColCodeMap">The rule ID to col code map.</param>
        private static void BuildRuleIDToColXML(XmlWriter writer, Dictionary<int, string> ruleIDToColCodeMap)
        {
            // A null or empty map writes nothing at all, not even the ColumnsCode wrapper.
            if (ruleIDToColCodeMap != null && 0 < ruleIDToColCodeMap.Count)
            {

                writer.WriteStartElement(ResultProperty.ColumnsCode.ToString());

                // Each pair is written as sibling RuleID and ColumnCode elements with no wrapper
                // per pair, so readers match them by order. For example, a map with entries 3 and
                // 7 writes RuleID 3, its ColumnCode, then RuleID 7, its ColumnCode, in the
                // dictionary's enumeration order.
                foreach (KeyValuePair<int, string> pair in ruleIDToColCodeMap)
                {
                    writer.WriteElementString(ResultProperty.RuleID.ToString(), pair.Key.ToString());
                    writer.WriteElementString(ResultProperty.ColumnCode.ToString(), pair.Value.ToString());
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Builds the interval result based on data existance XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="intervalResultBasedOnDataExistance">The interval result based on data existance.</param>
        private static void BuildIntervalResultBasedOnDataExistanceXML(XmlWriter writer, Dictionary<TimeRangeInTicks, ComplianceResultEnum> intervalResultBasedOnDataExistance)
        {
            // As with the column map, a null or empty dictionary leaves out the whole
            // IntervalsResultsBasedOnDataExistance element.
            if (intervalResultBasedOnDataExistance != null && 0 < intervalResultBasedOnDataExistance.Count)
            {

                writer.WriteStartElement(ResultProperty.IntervalsResultsBasedOnDataExistance.ToString());

                // Each interval is written as a flat StartTime, EndTime, Result triplet with no
                // wrapper per interval, so consumers must read the elements in groups of three.
                foreach (KeyValuePair<TimeRangeInTicks, ComplianceResultEnum> pair in intervalResultBasedOnDataExistance)
                {
                    TimeRangeInTicks timeRange = pair.Key;
                    writer.WriteElementString(ResultProperty.StartTime.ToString(), timeRange.StartTime.ToString());
                    writer.WriteElementString(ResultProperty.EndTime.ToString(), timeRange.EndTime.ToString());
                    writer.WriteElementString(ResultProperty.Result.ToString(), pair.Value.ToString());
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Builds the compliance statistic param rules XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="statisticRuleSummaryList">The statistic rule summary list.</param>
        /// <param name="isObservationPeriodExist">if set to <c>true</c> [is observation period exist].</param>
        private static void BuildComplianceStatisticParamRulesXML(XmlWriter writer, List<ComplianceStatisticRuleSummary> statisticRuleSummaryList, bool isObservationPeriodExist)
        {
            // Each statistic rule summary becomes one Rule element. The list must be non-null, and
            // an empty list writes nothing.
            foreach (ComplianceStatisticRuleSummary statisticRuleResult in statisticRuleSummaryList)
            {

                writer.WriteStartElement(ResultProperty.Rule.ToString());
                writer.WriteStartAttribute(ResultProperty.Code.ToString());
                writer.WriteValue(statisticRuleResult.StatisticRuleType.ToString());
                writer.WriteEndAttribute();

                writer.WriteElementString(ResultProperty.RuleID.ToString(), statisticRuleResult.RuleID.ToString());

                // SectionName and ResultTag are optional and left out when null, so their
                // positions between RuleID, Result and DataAvailabilityPercent can vary.
                if (statisticRuleResult.SectionName != null)
                {
                    writer.WriteElementString(ResultProperty.SectionName.ToString(), statisticRuleResult.SectionName.ToString());
                }

                writer.WriteElementString(ResultProperty.Result.ToString(), statisticRuleResult.Result.ToString());

                if (statisticRuleResult.ResultTag != null)
                {
                    writer.WriteElementString(ResultProperty.ResultTag.ToString(), statisticRuleResult.ResultTag.ToString());
                }


                // float.MaxValue marks an undefined availability, which is written as the
                // NOT_DEFINED constant and not as NaN as the limits are. This rule-level value is
                // formatted with the default ToString.
                if (statisticRuleResult.DataAvailablePercent == float.MaxValue) {
                    writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), PowerQualityUtility.NOT_DEFINED);
                } else 
                {
                    writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), statisticRuleResult.DataAvailablePercent.ToString());
                }
                

                // Rule times need both a non-null RuleTimeRange and an observation period. They
                // are written as TicksTelroLor values.
                if (statisticRuleResult.RuleTimeRange != null && isObservationPeriodExist)
                {
                    writer.WriteElementString(ResultProperty.RuleStartTime.ToString(), statisticRuleResult.RuleTimeRange.StartTime.TicksTelroLor.ToString());
                    writer.WriteElementString(ResultProperty.RuleEndTime.ToString(), statisticRuleResult.RuleTimeRange.EndTime.TicksTelroLor.ToString());
                }


                // The limit data for the whole rule is taken from the first entry of
                // ParamToStatisticRes in enumeration order. First throws when the collection is
                // empty, so every statistic rule must carry at least one parameter result.
                StatisticSummary statisticSummaryOfCurRule = statisticRuleResult.ParamToStatisticRes.First().Value;

                // Gets Limit Type 
                ComplianceLimitTypeEnum complianceLimitType = ComplianceLimitTypeEnum.ConstLimit;

                // Without a high limit on that first summary, the limit type defaults to
                // ConstLimit. The type chosen here is also passed to the interval writers, where
                // it decides whether calculated limits or polynomial coefficients are written.
                if (statisticSummaryOfCurRule.HighLimit != null)
                {
                    complianceLimitType = statisticSummaryOfCurRule.HighLimit.ComplianceLimitType;
                }

                writer.WriteElementString(ResultProperty.ComplianceLimitType.ToString(), complianceLimitType.ToString());

                // Category rules skip the client-defined limit pair. Every other rule type reads
                // HighLimit and LowLimit from the first parameter's summary.
                if (statisticRuleResult.StatisticRuleType != StatisticRuleEnum.COMP_RULE_CATEGORY)
                {
                    // The client-defined limits follow the usual convention, with MaxValue for an
                    // unset high limit and MinValue for an unset low limit, each written as "NaN".
                    if(statisticSummaryOfCurRule.HighLimit.LimitDefinition != float.MaxValue)
                    {
                        writer.WriteElementString(ResultProperty.HighLimitDefinedByClient.ToString(), statisticSummaryOfCurRule.HighLimit.LimitDefinition.ToString("R", CultureInfo.InvariantCulture));
                    } else
                    {
                        writer.WriteElementString(ResultProperty.HighLimitDefinedByClient.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                    }

                    if (statisticSummaryOfCurRule.LowLimit.LimitDefinition != float.MinValue)
                    {
                        writer.WriteElementString(ResultProperty.LowLimitDefinedByClient.ToString(), statisticSummaryOfCurRule.LowLimit.LimitDefinition.ToString("R", CultureInfo.InvariantCulture));
                    } else
                    {
                        writer.WriteElementString(ResultProperty.LowLimitDefinedByClient.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                    }
                }

                // After the shared children, each rule type adds its own detail. A
                // StatisticRuleType not listed here gets only the shared elements.
                switch (statisticRuleResult.StatisticRuleType)
                {
                    case StatisticRuleEnum.COMP_RULE_INTERVALS:
                        IntervalRuleToXML(statisticRuleResult, complianceLimitType, writer);
                        break;
                    case StatisticRuleEnum.COMP_RULE_INTERVALS_BY_TARGET:
                        // The by-target client limits come from the first parameter's summary and
                        // are written here, so they appear before the TimePercent and MeasureParam
                        // children that IntervalRuleByTargetToXML adds.
                        IntervalByTargetSummary statisticByTargetSummeray = statisticSummaryOfCurRule as IntervalByTargetSummary;

                        // The same sentinel rules apply to the by-target limits: MaxValue for high
                        // and MinValue for low, each written as "NaN".
                        if(statisticByTargetSummeray.HighLimitByTarget.LimitDefinition != float.MaxValue)
                        {
                            writer.WriteElementString(ResultProperty.HighLimitDefinedByClientByTarget.ToString(), statisticByTargetSummeray.HighLimitByTarget.LimitDefinition.ToString("R", CultureInfo.InvariantCulture));
                        } else
                        {
                            writer.WriteElementString(ResultProperty.HighLimitDefinedByClientByTarget.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                        }

                        if (statisticByTargetSummeray.LowLimitByTarget.LimitDefinition != float.MinValue)
                        {
                            writer.WriteElementString(ResultProperty.LowLimitDefinedByClientByTarget.ToString(), statisticByTargetSummeray.LowLimitByTarget.LimitDefinition.ToString("R", CultureInfo.InvariantCulture));
                        } else
                        {
                            writer.WriteElementString(ResultProperty.LowLimitDefinedByClientByTarget.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                        }

                        IntervalRuleByTargetToXML(statisticSummaryOfCurRule, statisticRuleResult, complianceLimitType, writer);
                        break;
                    case StatisticRuleEnum.COMP_RULE_MIN_MAX:
                        // The remaining rule types are handled by their own writers, which are
                        // called with only the rule summary and the writer.
                        MinMaxRuleToXML(statisticRuleResult, writer);
                        break;
                    case StatisticRuleEnum.COMP_RULE_AVG:
                        AvgRuleToXML(statisticRuleResult, writer);
                        break;
                    case StatisticRuleEnum.COMP_RULE_PROB:
                        ProbRuleToXML(statisticRuleResult, writer);
                        break;
                    case StatisticRuleEnum.COMP_RULE_SEQUENCE:
                        SequenceRuleToXML(statisticRuleResult, writer);
                        break;
                    case StatisticRuleEnum.COMP_RULE_CATEGORY:
                        CategoryRuleToXML(statisticRuleResult, writer);
                        break;
                    case StatisticRuleEnum.COMP_RULE_PRIREDOR_PROB:
                        PriredorProbRuleToXML(statisticRuleResult, writer);
                        break;

                }
                // Closes this rule's Rule element after the type-specific writer has finished, so
                // those writers must leave every element they open closed.
                writer.WriteEndElement();

            }
        }

        /// <summary>
        /// Intervals the rule to XML.
        /// </summary>
        /// <param name="statisticRuleResult">The statistic rule result.</param>
        /// <param name="complianceLimitType">Type of the compliance limit.</param>
        /// <param name="writer">The writer.</param>
        private static void IntervalRuleToXML(ComplianceStatisticRuleSummary statisticRuleResult, ComplianceLimitTypeEnum complianceLimitType, XmlWriter writer)
        {
            // TimePercent is written once per rule, ahead of the MeasureParam children, using the
            // invariant culture.
            writer.WriteElementString(ResultProperty.TimePercent.ToString(), statisticRuleResult.TimePercentLimit.ToString(CultureInfo.InvariantCulture));

            // Each measured parameter of the rule becomes one MeasureParam element, coded by
            // BuidCodeFromParameter.
            foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> paramtoStat in statisticRuleResult.ParamToStatisticRes)
            {

                // A direct cast is used, so every entry of an interval rule has to be an
                // IntervalSummary, or an InvalidCastException is thrown with this element left
                // open.
                IntervalSummary intervalSummaryresult = (IntervalSummary)paramtoStat.Value;

                writer.WriteStartElement(ResultProperty.MeasureParam.ToString());
                writer.WriteStartAttribute(ResultProperty.Code.ToString());
                writer.WriteValue(paramtoStat.Key.BuidCodeFromParameter());
                writer.WriteEndAttribute();

                writer.WriteElementString(ResultProperty.Result.ToString(), intervalSummaryresult.Result.ToString());

                 // Per-parameter availability uses the same MaxValue sentinel and NOT_DEFINED
                 // output as the rule level, but a defined value here is written in the invariant
                 // "R" form.
                 if (intervalSummaryresult.DataAvailablePercent == float.MaxValue) 
                 {
                    writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), PowerQualityUtility.NOT_DEFINED);
                 } else
                 {
                    writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), intervalSummaryresult.DataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
                }

                // The non-flagged availability has no sentinel check and is always written as a
                // number.
                writer.WriteElementString(ResultProperty.NonFlagedDataAvailablePercent.ToString(), intervalSummaryresult.NonFlagedDataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));

                // These are interval counts: the count expected with full data, the count actually
                // available, and the count available without flags, followed by the valid and
                // non-valid counts.
                writer.WriteElementString(ResultProperty.NumOfIntervals.ToString(), intervalSummaryresult.NumOfIntervalsInFullDataCase.ToString());
                writer.WriteElementString(ResultProperty.AvailableIntervals.ToString(), intervalSummaryresult.AvailableDataIntervalsNum.ToString());
                writer.WriteElementString(ResultProperty.AvailableNotFlagedIntervals.ToString(), intervalSummaryresult.AvailableNotFluggedNum.ToString());

                writer.WriteElementString(ResultProperty.ValidNum.ToString(), intervalSummaryresult.ValidNum.ToString());
                writer.WriteElementString(ResultProperty.NotValidNum.ToString(), intervalSummaryresult.NonValidNum.ToString());
                writer.WriteElementString(ResultProperty.ValidDataPercent.ToString(), intervalSummaryresult.ValidDataPercent.ToString("R", CultureInfo.InvariantCulture));

                // NominalOrAvg is labelled by this parameter's own high-limit type: Nominal for
                // ConstLimit and AvgForLimit for AveragePercentLimit. Any other type, such as
                // PolynomLimit, writes neither element.
                if (intervalSummaryresult.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.ConstLimit)
                {
                    writer.WriteElementString(ResultProperty.Nominal.ToString(), intervalSummaryresult.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
                }
                else if (intervalSummaryresult.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                {
                    writer.WriteElementString(ResultProperty.AvgForLimit.ToString(), intervalSummaryresult.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
                }

                // The ProbHighVal and ProbMinVal values are written only when this status is Fail,
                // so their presence in the output depends on the status.
                writer.WriteElementString(ResultProperty.ProbMinHighStatus.ToString(), intervalSummaryresult.ProbLowHighStatus.ToString());

                if (intervalSummaryresult.ProbLowHighStatus == ComplianceResultEnum.Fail)
                {
                    writer.WriteElementString(ResultProperty.ProbHighVal.ToString(), intervalSummaryresult.ProbHighVal.ToString("R", CultureInfo.InvariantCulture));
                    writer.WriteElementString(ResultProperty.ProbMinVal.ToString(), intervalSummaryresult.ProbLowVal.ToString("R", CultureInfo.InvariantCulture));
                }

                // The measured extremes are always written in round-trip form, with no sentinel
                // handling.
                writer.WriteElementString(ResultProperty.MeasuredMaxVal.ToString(), intervalSummaryresult.MeasuredMaxVal.ToString("R", CultureInfo.InvariantCulture));
                writer.WriteElementString(ResultProperty.MeasuredMinVal.ToString(), intervalSummaryresult.MeasuredMinVal.ToString("R", CultureInfo.InvariantCulture));

                // The branch follows the rule-level limit type from the first summary.
                // Non-polynomial rules write calculated limits with NaN for sentinels, while
                // polynomial rules write the coefficient list instead.
                if (complianceLimitType != ComplianceLimitTypeEnum.PolynomLimit)
                {
                    if(intervalSummaryresult.HighLimit.CalculatedLimit != float.MaxValue)
                    {
                        writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), intervalSummaryresult.HighLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
                    }else
                    {
                        writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                    }

                     if (intervalSummaryresult.LowLimit.CalculatedLimit != float.MinValue)
                    {
                         writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), intervalSummaryresult.LowLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
                    }else
                     {
                        writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                    }
                   
                }
                else if (intervalSummaryresult.PolynomList != null)
                {
                    // Polynomial entries are joined with commas through each entry's own ToString,
                    // so three entries become three values separated by two commas. When
                    // PolynomList is null, nothing is written for the limits.
                    string polynomValues = string.Join(",", intervalSummaryresult.PolynomList);
                    writer.WriteElementString(ResultProperty.PolynomCollection.ToString(), polynomValues);
                }
                
                // Closes this parameter's MeasureParam. The enclosing Rule stays open for the
                // caller to close.
                writer.WriteEndElement();

            }
        }

        /// <summary>
        /// Intervals the rule by target to XML.
        /// </summary>
        /// <param name="statisticSummaryOfCurRule">The statistic summary of current rule.</param>
        /// <param name="statisticRuleResult">The statistic rule result.</param>
        /// <param name="complianceLimitType">Type of the compliance limit.</param>
        /// <param name="writer">The writer.</param>
        private static void IntervalRuleByTargetToXML(StatisticSummary statisticSummaryOfCurRule, ComplianceStatisticRuleSummary statisticRuleResult, ComplianceLimitTypeEnum complianceLimitType, XmlWriter writer)
        {
            // The first summary of the rule; the by-target limits written below for each parameter
            // come from that parameter's own summary.
            IntervalByTargetSummary intervalTargetSummaryresult = statisticSummaryOfCurRule as IntervalByTargetSummary;
            // As in IntervalRuleToXML, TimePercent comes before the parameter elements, and here
            // it also follows the by-target client limits written by the caller.
            writer.WriteElementString(ResultProperty.TimePercent.ToString(), statisticRuleResult.TimePercentLimit.ToString(CultureInfo.InvariantCulture));

            foreach (KeyValuePair<MeasurementParameterBase, StatisticSummary> paramtoStat in statisticRuleResult.ParamToStatisticRes)
            {
                // The hard cast means every parameter of a by-target rule must carry an
                // IntervalByTargetSummary.
                IntervalByTargetSummary intervalSummaryresult = (IntervalByTargetSummary)paramtoStat.Value;

                writer.WriteStartElement(ResultProperty.MeasureParam.ToString());
                writer.WriteStartAttribute(ResultProperty.Code.ToString());
                writer.WriteValue(paramtoStat.Key.BuidCodeFromParameter());
                writer.WriteEndAttribute();

                writer.WriteElementString(ResultProperty.Result.ToString(), intervalSummaryresult.Result.ToString());

                // Availability is written in the same way as for plain interval rules, with
                // NOT_DEFINED standing for the MaxValue sentinel.
                if (intervalSummaryresult.DataAvailablePercent == float.MaxValue)
                {
                    writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), PowerQualityUtility.NOT_DEFINED);
                }
                else 
                {
                    writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), intervalSummaryresult.DataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
                }
                

                writer.WriteElementString(ResultProperty.NonFlagedDataAvailablePercent.ToString(), intervalSummaryresult.NonFlagedDataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));

                writer.WriteElementString(ResultProperty.NumOfIntervals.ToString(), intervalSummaryresult.NumOfIntervalsInFullDataCase.ToString());
                writer.WriteElementString(ResultProperty.AvailableIntervals.ToString(), intervalSummaryresult.AvailableDataIntervalsNum.ToString());
                writer.WriteElementString(ResultProperty.AvailableNotFlagedIntervals.ToString(), intervalSummaryresult.AvailableNotFluggedNum.ToString());

                writer.WriteElementString(ResultProperty.ValidNum.ToString(), intervalSummaryresult.ValidNum.ToString());
                writer.WriteElementString(ResultProperty.NotValidNum.ToString(), intervalSummaryresult.NonValidNum.ToString());
                writer.WriteElementString(ResultProperty.ValidDataPercent.ToString(), intervalSummaryresult.ValidDataPercent.ToString("R", CultureInfo.InvariantCulture));

                // These by-target counters are the only extra children before the shared nominal,
                // probability and measured-value block.
                writer.WriteElementString(ResultProperty.ValidNumByTarget.ToString(), intervalSummaryresult.ValidNumByTarget.ToString());

                writer.WriteElementString(ResultProperty.ValidDataPercentByTarget.ToString(), intervalSummaryresult.ValidDataPercentByTarget.ToString());

                // As for plain interval rules, the label for NominalOrAvg depends on this
                // parameter's own high-limit type.
                if (intervalSummaryresult.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.ConstLimit)
                {
                    writer.WriteElementString(ResultProperty.Nominal.ToString(), intervalSummaryresult.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
                }
                else if (intervalSummaryresult.HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                {
                    writer.WriteElementString(ResultProperty.AvgForLimit.ToString(), intervalSummaryresult.NominalOrAvg.ToString("R", CultureInfo.InvariantCulture));
                }

                writer.WriteElementString(ResultProperty.ProbMinHighStatus.ToString(), intervalSummaryresult.ProbLowHighStatus.ToString());

                // The probability values appear only when the status is Fail.
                if (intervalSummaryresult.ProbLowHighStatus == ComplianceResultEnum.Fail)
                {
                    writer.WriteElementString(ResultProperty.ProbHighVal.ToString(), intervalSummaryresult.ProbHighVal.ToString("R", CultureInfo.InvariantCulture));
                    writer.WriteElementString(ResultProperty.ProbMinVal.ToString(), intervalSummaryresult.ProbLowVal.ToString("R", CultureInfo.InvariantCulture));
                }

                writer.WriteElementString(ResultProperty.MeasuredMaxVal.ToString(), intervalSummaryresult.MeasuredMaxVal.ToString("R", CultureInfo.InvariantCulture));
                writer.WriteElementString(ResultProperty.MeasuredMinVal.ToString(), intervalSummaryresult.MeasuredMinVal.ToString("R", CultureInfo.InvariantCulture));

                // No polynomial branch exists here. Calculated limits are always written, with
                // MaxValue and MinValue sentinels turned into "NaN".
                if (intervalSummaryresult.HighLimit.CalculatedLimit != float.MaxValue)
                {
                    writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), intervalSummaryresult.HighLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
                } else
                {
                    writer.WriteElementString(ResultProperty.HighLimitCalculated.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                }

                if (intervalSummaryresult.LowLimit.CalculatedLimit != float.MinValue)
                {
                    writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), intervalSummaryresult.LowLimit.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
                } else
                {
                    writer.WriteElementString(ResultProperty.LowLimitCalculated.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                }

                // The by-target calculated limits follow the plain ones and use the same sentinel
                // rules, so each MeasureParam ends with four calculated-limit elements.
                if (intervalSummaryresult.HighLimitByTarget.CalculatedLimit != float.MaxValue)
                {
                    writer.WriteElementString(ResultProperty.HighLimitCalculatedByTarget.ToString(), intervalSummaryresult.HighLimitByTarget.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
                } else
                {
                    writer.WriteElementString(ResultProperty.HighLimitCalculatedByTarget.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                }

                if (intervalSummaryresult.LowLimitByTarget.CalculatedLimit != float.MinValue)
                {
                    writer.WriteElementString(ResultProperty.LowLimitCalculatedByTarget.ToString(), intervalSummaryresult.LowLimitByTarget.CalculatedLimit.ToString("R", CultureInfo.InvariantCulture));
                } else
                {
                    writer.WriteElementString(ResultProperty.LowLimitCalculatedByTarget.ToString(), float.NaN.ToString(CultureInfo.InvariantCulture));
                }

                // Closes this parameter's MeasureParam. The Rule element is closed by
                // BuildComplianceStatisticParamRulesXML.
                writer.WriteEndElement();
            }
        }
    }

}
