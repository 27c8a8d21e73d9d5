/*
 * Reads one compliance parameter's summary from a forward-only XML stream and builds the summary
 * object for it. ParseParamSummaryStr reads the header fields in a fixed order, then reads a
 * statistics block, an events block, or both, depending on the parameter type. It hands the rule
 * elements to ParseRuleSummary and passes everything to BuildCompliancePrmSummary, which picks the
 * summary class. All methods share the one XmlReader, so each must leave it where the next read
 * expects it. Optional elements are found by calling MoveToContent and then comparing reader.Name,
 * while mandatory ones are read by position with ReadElementString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using FENROBEX.Data;
using FENROBEX.PowerQuality;
using System.Xml;
using System.Data;
using System.Globalization;

using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using TelroLor;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        #region Private Methods

        #region Compliance Results Methods

        /// <summary>
        /// Parse compliance parameter summary result
        /// </summary>
        /// <param name="reader">xml reader</param>
        /// <returns>compliance parameter summary</returns>
        private static ComplianceBaseParamSummary ParseParamSummaryStr(System.Xml.XmlReader reader)
        {
            #region Lables

            //Parameter start tag
            string paramCode = reader[ResultProperty.Code.ToString()];

            // The Code attribute has to be read before this call, because ReadStartElement moves
            // the reader off the parameter's start tag and its attributes can no longer be
            // reached.
            reader.ReadStartElement(); /* <prm> */

            //Parameter display name
            string paramDisplayName = reader.ReadElementString(); /* </displayName> */

            //Parameter parse enum
            ComplianceParameterEnum complianceParameterEnum;
            // The parsed type decides which of the statistics and events blocks below are read. If
            // the text is unrecognized, TryParse writes default(ComplianceParameterEnum) and
            // parsing carries on without an error.
            Enum.TryParse<ComplianceParameterEnum>(reader.ReadElementString(), out complianceParameterEnum);/* </type> */

            //Parameter parse enum result value
            string complianceResultStr = reader.ReadElementString();/* </res> */

            // Filled from complianceResultStr only after the optional result tag has been read.
            // Unrecognized text leaves the enum's default value.
            ComplianceResultEnum prmResultEnum;

            //Parameter result tag for UI
            string resultTag = null;
            // MoveToContent skips whitespace so that reader.Name shows the next element. When
            // ResultTag is absent, resultTag stays null and is copied onto the built summary at
            // the end.
            reader.MoveToContent();
            if (reader.Name.Equals(ResultProperty.ResultTag.ToString()))
            {
                resultTag = reader.ReadElementString();
            }

            //Parameter enum result value to enum
            Enum.TryParse<ComplianceResultEnum>(complianceResultStr, out prmResultEnum);

            //Parameter is data availability enough
            bool isDataAvailabilityEnough = Boolean.Parse(reader.ReadElementString());/* </isDataEnough> */

            //observation period
            PQZTimeSpan observationPeriod = PQZTimeSpan.MinValue;
            // ObservationPeriod is optional. When absent it stays PQZTimeSpan.MinValue. When
            // present, its text is a count of PQZ ticks and is converted with FromPQZTicks.
            reader.MoveToContent();
            if (reader.Name.Equals(ResultProperty.ObservationPeriod.ToString()))
            {
                observationPeriod = PQZTimeSpan.FromPQZTicks(Int64.Parse(reader.ReadElementString()));
                // This realigns the reader after consuming the element, so the Name check for
                // ShowResultSummaryCondition below needs no MoveToContent of its own. In the
                // absent case, the call above has already positioned the reader.
                reader.MoveToContent(); //Get to the next xml element so we won't miss it
            }

            //Show Compliance Limit In Event Summary
            ShowingResultSummaryConditionEnum showResultSummaryConditionEnum = ShowingResultSummaryConditionEnum.ShowAlways;
            // ShowAlways holds only when the element is absent. When it is present, TryParse
            // overwrites the value, and unrecognized text gives the enum's default value instead.
            if (reader.Name.Equals(ResultProperty.ShowResultSummaryCondition.ToString()))
            {
                Enum.TryParse(reader.ReadElementString(), out showResultSummaryConditionEnum);
            }

            //Statistic param data availability value. 
            float paramDataAvailable = float.MaxValue;

            #endregion //Lables

            #region Params with statistic values

            // Stays empty unless a ChartTitle element follows the data-availability value. It
            // becomes the ChartTitleCode of a synthesized chart in BuildCompliancePrmSummary.
            string chartTitle = string.Empty;
            // These keep NotDefined only for parameters without a statistics block. Every rule
            // parsed later receives both values.
            RuleLimitForPresentaionEnum parameterLimitForStatPres = RuleLimitForPresentaionEnum.NotDefined;
            RuleLimitForPresentaionEnum parameterLimitForStatChart = RuleLimitForPresentaionEnum.NotDefined;

            // Int64.MinValue means "not read". These are overwritten only for Events and Merged
            // parameters.
            long startPrmTimeTicks = Int64.MinValue;
            long endPrmTimeTicks = Int64.MinValue;

            // flag for xml reading - in case of merged param it's sucessfully smart
            bool isOldComplianceSummaryWithNoCharts = true;
            // Both flags stay false unless their optional elements are found in the statistics
            // block.
            bool isShowSummaryTable = false;
            bool isShowTrendForDailyFailedHarmonic = false;

            // Stays null unless charts are read. BuildCompliancePrmSummary receives it by ref and
            // may replace it with a synthesized list.
            List<UIElementSummaryInfo> chartSummaryInfoList = null;
            Dictionary<int, string> ruleIDToColCodeMap = null;
            // Filled only from an EventsData element in the events block, and passed only to the
            // event summary.
            List<EventsData> timeRangeEventsDataListForEntireChapter = null;

            Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfoMap = null;

            // Set only by ParseSyncInterval, and only when a StartPrmTime follows an interval.
            // BuildCompliancePrmSummary treats a start of Int64.MinValue as "no second time
            // range".
            long prodStartTimeTicks = Int64.MinValue, prodEndTimeTicks = Int64.MinValue;
            // Created only for Statistics parameters. For Merged parameters it stays null, so
            // ParseRuleSummary has no interval range to fall back on when a rule has no time range
            // of its own.
            Dictionary<SyncInterval, Tuple<long, long>> SyncIntervalToComplianceTimeRangeMap = null;

            //Only read the statistic values if the parameter is of a Statistic or Merged type
            if (complianceParameterEnum == ComplianceParameterEnum.Statistics || complianceParameterEnum == ComplianceParameterEnum.Merged)
            {
                // Only Statistics parameters carry sync-interval entries before the
                // data-availability value. Merged parameters go straight to that value.
                if (complianceParameterEnum == ComplianceParameterEnum.Statistics)
                {
                    SyncIntervalToComplianceTimeRangeMap = new Dictionary<SyncInterval, Tuple<long, long>>();
                    // ParseSyncInterval returns with the reader on the DataAvailabilityPercent
                    // start tag, which the next ReadElementString consumes.
                    ParseSyncInterval(reader, out prodStartTimeTicks, out prodEndTimeTicks, ref SyncIntervalToComplianceTimeRangeMap);
                }

                //Statistic param data availability value
                string paramDataAvailableStr = reader.ReadElementString(); /* </DataavailablePercent> */
                // The NOT_DEFINED marker leaves float.MaxValue. Other text is parsed with the
                // invariant culture, so "97.5" reads the same on any machine locale, and a comma
                // decimal separator throws FormatException.
                if (paramDataAvailableStr != NOT_DEFINED)
                {
                    paramDataAvailable = float.Parse(paramDataAvailableStr, CultureInfo.InvariantCulture);
                }

                // handle chart title
                reader.MoveToContent(); /* Move To next Element */
                // ChartTitle is optional and sits between the data-availability value and the two
                // limit-presentation elements.
                if (reader.Name == ResultProperty.ChartTitle.ToString())
                {
                    chartTitle = reader.ReadElementString(); // <chartTitle> end */
                }

                // parameter limit presentation for statistics table
                string limitForStatTableStr = reader.ReadElementString();
                // The table and chart presentation elements are mandatory. They are read by
                // position, table first and then chart, and their names are not checked.
                string limitForStatChartStr = reader.ReadElementString();

                // On unrecognized text, TryParse replaces NotDefined with the enum's default
                // value.
                Enum.TryParse(limitForStatTableStr, out parameterLimitForStatPres);
                Enum.TryParse(limitForStatChartStr, out parameterLimitForStatChart);

                // Optional flag. It is read only when its element is the next content node.
                reader.MoveToContent(); /* Move To next Element */
                if (reader.Name == ResultProperty.IsShowSummaryTable.ToString())
                {
                    isShowSummaryTable = Boolean.Parse(reader.ReadElementString()); /* </IsShowSummaryTable> */

                    // MoveToContent does not move a reader that is already on an element, so the
                    // repeated call before the next check skips nothing.
                    reader.MoveToContent(); /* Move To next Element */
                }

                reader.MoveToContent(); /* Move To next Element */
                // Optional flag. It is read only for streams that contain the element.
                if (reader.Name == ResultProperty.IsShowTrendForDailyFailedHarmonic.ToString())
                {
                    isShowTrendForDailyFailedHarmonic = Boolean.Parse(reader.ReadElementString()); /* </isShowTrendForDailyFailedHarmonic> */

                    reader.MoveToContent(); /* Move To next Element */
                }

                // Finding chart info clears isOldComplianceSummaryWithNoCharts, which stops
                // BuildCompliancePrmSummary from synthesizing a default chart.
                if (reader.Name == ResultProperty.Charts.ToString())
                {
                    isOldComplianceSummaryWithNoCharts = false;
                    //Get charts
                    chartSummaryInfoList = ParseStatisticChartInfoSummary(reader);
                }

                reader.MoveToContent(); /* Move To next Element */
                // A ChapterSummaryResults element is parsed the same way as Charts. If both
                // appear, the list from this second read replaces the first.
                if (reader.Name == ResultProperty.ChapterSummaryResults.ToString()) //restore backward compatibility of reading already writen data 
                {
                    isOldComplianceSummaryWithNoCharts = false;
                    //Get charts
                    chartSummaryInfoList = ParseStatisticChartInfoSummary(reader);
                }
            }

            #endregion Params with statistic values

            // Both flags stay false when no events block is read. ParseRuleSummary uses
            // isEventSectionsExist to decide whether each event rule carries a section name.
            bool isEventSectionsExist = false;
            bool isEventCountAboveLimit = false;

            //Only read the events values if the parameter is of an Events or Merged type
            if (complianceParameterEnum == ComplianceParameterEnum.Events || complianceParameterEnum == ComplianceParameterEnum.Merged)
            {
                // StartPrmTime and EndPrmTime are mandatory for Events and Merged parameters.
                // Non-numeric text makes Int64.Parse throw FormatException.
                startPrmTimeTicks = Int64.Parse(reader.ReadElementString()); /* </StartPrmTime> */
                endPrmTimeTicks = Int64.Parse(reader.ReadElementString()); /* </EndPrmTime> */

                // Mandatory and read by position; it comes directly after EndPrmTime.
                isEventSectionsExist = Boolean.Parse(reader.ReadElementString());

                reader.MoveToContent(); /* Move To next Element */
                // Optional. When absent, the flag stays false and is passed to the event summary.
                if (reader.Name == ResultProperty.IsEventCountAboveLimit.ToString())
                {
                    isEventCountAboveLimit = Boolean.Parse(reader.ReadElementString()); /* </isEventCountAboveLimit> */

                    reader.MoveToContent(); /* Move To next Element */
                }

                //Get RuleID to Event Column Code map
                reader.MoveToContent();
                // The map element can be recognized by either the RuleID name or the ColumnsCode
                // name.
                if (reader.Name == ResultProperty.RuleID.ToString() || reader.Name == ResultProperty.ColumnsCode.ToString())
                {
                    ruleIDToColCodeMap = ParseRuleIDColCodeMap(reader);
                    // Realigns so that the EventsData check below sees the next element.
                    reader.MoveToContent();
                }

                //Get Events data
                if (reader.Name == ResultProperty.EventsData.ToString())
                {
                    // Event data for the whole chapter. When absent, the list stays null.
                    timeRangeEventsDataListForEntireChapter = ParseEventsData(reader);
                    reader.MoveToContent();
                }

                //Get charts
                if (reader.Name == ResultProperty.Charts.ToString())
                {
                    // When a Charts element is present, the event chart parser builds the list.
                    chartSummaryInfoList = ParseEventChartInfoSummary(reader);
                }
                else //versions prior to 8.0 
                {
                    // Without a Charts element, the list ends up empty or holds one chart built
                    // from EventLimitPresType. It is never left null here.
                    chartSummaryInfoList = new List<UIElementSummaryInfo>();
                    reader.MoveToContent();
                    if (reader.Name == ResultProperty.EventLimitPresType.ToString())
                    {
                        ChartTypeEnum limitPresType;
                        // Unrecognized text gives default(ChartTypeEnum) as the chart type.
                        Enum.TryParse<ChartTypeEnum>(reader.ReadElementString(), out limitPresType);
                        UIElementSummaryInfo chartSummary = new EventChartSummaryInfo(limitPresType, false); // default chart type 
                        chartSummaryInfoList.Add(chartSummary);
                    }
                }
            }

            //Get rule summaries
            List<ComplianceStatisticRuleSummary> statisticRulesResultList = null;
            // These start as null, and the ParseRuleSummary call below always replaces them with
            // non-null lists.
            List<EventBaseSummary> eventRulesResultList = null;
            List<EventSummary> eventRulesResultInTimeRangeTotalList = null;

            // prepare fot evaluation 
            List<ComplianceStatisticRuleSummary> statisticRulesListForTimeRange = null;

            // The TimeRangeSummary block is optional and comes before the main rule list.
            reader.MoveToContent();
            if (reader.Name == ResultProperty.TimeRangeSummary.ToString())
            {
                // This first call fills statisticRulesListForTimeRange. It stops on the
                // TimeRangeSummary end tag and steps past it. The two event lists it produces are
                // reassigned by the next call, so only its statistic list is kept.
                ParseRuleSummary(reader, isDataAvailabilityEnough, parameterLimitForStatPres, parameterLimitForStatChart, isEventSectionsExist, SyncIntervalToComplianceTimeRangeMap, out statisticRulesListForTimeRange, out eventRulesResultList, out eventRulesResultInTimeRangeTotalList);
            }

            // The main rule list is read until the Prm end tag, and the reader is left on that tag
            // for the caller. Without a TimeRangeSummary block, statisticRulesListForTimeRange
            // stays null.
            ParseRuleSummary(reader, isDataAvailabilityEnough, parameterLimitForStatPres, parameterLimitForStatChart, isEventSectionsExist, SyncIntervalToComplianceTimeRangeMap, out statisticRulesResultList, out eventRulesResultList, out eventRulesResultInTimeRangeTotalList);

            #region Build ComplianceUIResultRules

            //We need both rules reference or the statistic or the event
            ComplianceBaseParamSummary complianceUIPrmSummary = BuildCompliancePrmSummary(
                paramCode,
                paramDisplayName,
                prmResultEnum,
                complianceParameterEnum,
                isDataAvailabilityEnough,
                observationPeriod,
                showResultSummaryConditionEnum,
                paramDataAvailable,
                chartTitle,
                startPrmTimeTicks,
                endPrmTimeTicks,
                prodStartTimeTicks,
                prodEndTimeTicks,
                isOldComplianceSummaryWithNoCharts,
                statisticRulesListForTimeRange,
                ref chartSummaryInfoList,
                ruleIDToColCodeMap,
                timeRangeEventsDataListForEntireChapter,
                SyncIntervalToComplianceTimeRangeMap,
                isShowTrendForDailyFailedHarmonic,
                isShowSummaryTable,
                isEventSectionsExist,
                statisticRulesResultList,
                resultCodeToCustomResultInfoMap,
                isEventCountAboveLimit,
                eventRulesResultList,
                eventRulesResultInTimeRangeTotalList);

            #endregion Build ComplianceUIResultRules

            // Set after building because BuildCompliancePrmSummary takes no result tag. A null
            // here means the header had no ResultTag element.
            complianceUIPrmSummary.ResultTag = resultTag;

            return complianceUIPrmSummary;
        }

        /// <summary>
        /// Reads sync-interval entries until the data-availability element is reached, and leaves
        /// the reader on that element. Production ticks stay Int64.MinValue when no StartPrmTime follows an
        /// interval. If the same interval appears twice, Dictionary.Add throws.
        /// </summary>
        private static void ParseSyncInterval(System.Xml.XmlReader reader, out long productionStartTimeInTicks, out long productionEndTimeInTicks, ref Dictionary<SyncInterval, Tuple<long, long>> syncIntervalToComplianceTimeRangeMap)
        {
            // Both out values must be assigned before any return. Int64.MinValue marks the absence
            // of a production range.
            productionStartTimeInTicks = Int64.MinValue;
            productionEndTimeInTicks = Int64.MinValue;

            //Get rule summaries
            while (reader.Read())
            {
                // Only start tags are examined. Text, end tags and other nodes are passed over by
                // the loop's Read.
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Each IntervalSync entry is a run of consecutive leaf elements: interval
                        // name, range start ticks and range end ticks.
                        if (reader.Name == ResultProperty.IntervalSync.ToString())
                        {
                            IntervalSynchronized syncInterval;
                            // Unrecognized text gives default(IntervalSynchronized) for the key.
                            Enum.TryParse(reader.ReadElementString(), out syncInterval);

                            SyncInterval interval = new SyncInterval(syncInterval);
                            // Mandatory range start and end. Non-numeric text throws
                            // FormatException.
                            long startTimeRange = Int64.Parse(reader.ReadElementString());
                            long endTimeRange = Int64.Parse(reader.ReadElementString());

                            reader.MoveToContent();
                            // Optional production range. If several intervals carry one, the
                            // values from the last one read are returned.
                            if (reader.Name == ResultProperty.StartPrmTime.ToString())
                            {
                                productionStartTimeInTicks = Int64.Parse(reader.ReadElementString());
                                productionEndTimeInTicks = Int64.Parse(reader.ReadElementString());
                            }

                            syncIntervalToComplianceTimeRangeMap.Add(interval,
                                new Tuple<long, long>(startTimeRange, endTimeRange));

                            reader.MoveToContent(); /* Move to next item */
                            // Returning here leaves the reader on the DataAvailabilityPercent
                            // start tag, which the caller reads next.
                            if (reader.Name == ResultProperty.DataAvailabilityPercent.ToString()) /* </dataAvailabilityPercent> */
                            {
                                return;
                            }
                            else
                            {
                                reader.MoveToContent(); /* Move to next item */
                            }
                        }
                        else if (reader.Name == ResultProperty.DataAvailabilityPercent.ToString()) /* </dataAvailabilityPercent> */
                        {
                            // Reached when data availability comes before any interval. The map
                            // then stays empty and both production ticks stay Int64.MinValue.
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads rule elements into three new lists: statistic rules, EV_U and EV_DELTA_U event
        /// rules, and time-range-total event rules. It stops on a TimeRangeSummary end tag (and
        /// steps past it), on the Prm end tag (and stays on it), or at the end of the stream. The
        /// second argument controls whether EV_U and EV_DELTA_U rules read range start and end
        /// ticks. ParseParamSummaryStr passes isDataAvailabilityEnough for it.
        /// </summary>
        private static void ParseRuleSummary(
            System.Xml.XmlReader reader,
            bool isObservationPeriodExist,
            RuleLimitForPresentaionEnum parameterLimitForStatPres,
            RuleLimitForPresentaionEnum parameterLimitForStatChart,
            bool isEventSectionsExist,
            Dictionary<SyncInterval, Tuple<long, long>> syncIntervalToComplianceTimeRangeMap,
            out List<ComplianceStatisticRuleSummary> statisticRulesResultList,
            out List<EventBaseSummary> eventRulesResultList,
            out List<EventSummary> eventRulesResultInTimeRangeTotalList)
        {
            // The lists are created on every call, so callers always get non-null lists.
            // BuildCompliancePrmSummary relies on this when it reads .Count.
            statisticRulesResultList = new List<ComplianceStatisticRuleSummary>();
            eventRulesResultList = new List<EventBaseSummary>();
            eventRulesResultInTimeRangeTotalList = new List<EventSummary>();

            //Get rule summaries
            do
            {
                // The do-while examines the current node before calling Read, so the element the
                // caller left the reader on is processed rather than skipped.
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        if (reader.Name == ResultProperty.Rule.ToString())
                        {
                            // The Code attribute holds the rule kind and must be taken before
                            // ReadStartElement leaves the start tag.
                            string compRuleAsString = reader[ResultProperty.Code.ToString()];
                            reader.ReadStartElement();

                            //Get code and result
                            short id = 0;
                            // RuleID is optional. It is read as a short, stays 0 when absent, and
                            // is used only for statistic rules.
                            reader.MoveToContent();
                            if (reader.Name.Equals(ResultProperty.RuleID.ToString()))
                            {
                                id = Int16.Parse(reader.ReadElementString());
                            }

                            //Get section name if had it
                            string sectionName = null;
                            // SectionName is optional and is used only for statistic rules. It
                            // stays null when absent.
                            reader.MoveToContent();
                            if (reader.Name.Equals(ResultProperty.SectionName.ToString()))
                            {
                                sectionName = reader.ReadElementString();
                            }

                            // The rule result is mandatory and read by position, whatever the
                            // element's name.
                            string complianceResultStr = reader.ReadElementString();
                            ComplianceResultEnum complianceRuleResultEnum;

                            //custom result tag
                            string resultTag = null;
                            // ResultTag is optional. Only category rules receive it.
                            reader.MoveToContent();
                            if (reader.Name.Equals(ResultProperty.ResultTag.ToString()))
                            {
                                resultTag = reader.ReadElementString();
                            }

                            //Parse string to result enum
                            Enum.TryParse(complianceResultStr, out complianceRuleResultEnum);

                            EventRuleEnum eventRule;
                            // StatisticRuleEnum is tried first, so a code valid in both enums is
                            // treated as a statistic rule. Numeric text parses under any enum and
                            // also takes the statistic branch. A code matching neither enum is not
                            // read further, and its children are stepped over by the loop's Read
                            // calls.
                            StatisticRuleEnum statisticRule;

                            //Parse to see if this is a compliance statistic
                            if (Enum.TryParse(compRuleAsString, out statisticRule))
                            {
                                //Get the limit threshold if a numeric value or not defined
                                float thresholdValue = float.MaxValue;
                                // The threshold is mandatory. The NOT_DEFINED marker leaves
                                // float.MaxValue; any other text is parsed with the invariant
                                // culture.
                                string thresholdValueStr = reader.ReadElementString();

                                if (thresholdValueStr != NOT_DEFINED)
                                {
                                    thresholdValue = float.Parse(thresholdValueStr, CultureInfo.InvariantCulture);
                                }

                                reader.MoveToContent();

                                // The time range comes from the rule's own RuleStartTime and end
                                // elements if present, otherwise from the first entry the
                                // sync-interval map enumerates, otherwise it stays null.
                                TimeRange timeRange = null;
                                if (reader.Name == ResultProperty.RuleStartTime.ToString())
                                {
                                    long ruleStartTimeTicks = Int64.Parse(reader.ReadElementString());
                                    long ruleEndTimeTicks = Int64.Parse(reader.ReadElementString());
                                    // Both values are raw ticks wrapped in PQZDateTime. The end
                                    // element is read by position right after the start element.
                                    timeRange = new TimeRange(new PQZDateTime(ruleStartTimeTicks), new PQZDateTime(ruleEndTimeTicks));
                                }
                                else if (syncIntervalToComplianceTimeRangeMap != null && 0 < syncIntervalToComplianceTimeRangeMap.Count)
                                {
                                    timeRange = new TimeRange(new PQZDateTime(syncIntervalToComplianceTimeRangeMap.First().Value.Item1), new PQZDateTime(syncIntervalToComplianceTimeRangeMap.First().Value.Item2));
                                }

                                //Get limit type enum
                                ComplianceLimitTypeEnum limitTypeEnum;
                                // The limit type is mandatory and comes directly after the
                                // optional time range.
                                Enum.TryParse(reader.ReadElementString(), out limitTypeEnum);

                                float valueLimit1 = 0, valueLimit2 = 0;
                                // Category rules carry no numeric limits. For them both values
                                // stay 0, they are not passed on, and no elements are consumed.
                                if (statisticRule != StatisticRuleEnum.COMP_RULE_CATEGORY)
                                {
                                    valueLimit1 = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                                    valueLimit2 = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                                }

                                ComplianceStatisticRuleSummary statisticResult = null;

                                switch (statisticRule)
                                {
                                    case StatisticRuleEnum.COMP_RULE_INTERVALS:
                                        {
                                            // The limits are passed as (valueLimit2, valueLimit1),
                                            // with the second-read value first. The other numeric
                                            // rule kinds use the same order.
                                            statisticResult = ParseIntervalStatisticRule(reader, complianceRuleResultEnum, thresholdValue, timeRange,
                                                limitTypeEnum, valueLimit2, valueLimit1,
                                                parameterLimitForStatPres, parameterLimitForStatChart);
                                        }
                                        break;
                                    case StatisticRuleEnum.COMP_RULE_INTERVALS_BY_TARGET:
                                        {
                                            // By-target rules carry two more mandatory values,
                                            // target and then tolerance, after the limits. They
                                            // are passed in the opposite order, tolerance before
                                            // target.
                                            float valueTarget = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                                            float valueTolerance = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                                            statisticResult = ParseIntervalByTargetStatisticRule(reader, complianceRuleResultEnum, thresholdValue, timeRange,
                                                limitTypeEnum, valueLimit2, valueLimit1, valueTolerance, valueTarget,
                                                parameterLimitForStatPres, parameterLimitForStatChart);
                                        }
                                        break;
                                    case StatisticRuleEnum.COMP_RULE_CATEGORY:
                                        {
                                            // Category is the only rule kind that receives the
                                            // rule's result tag.
                                            statisticResult = ParseCategoryStatisticRule(reader, complianceRuleResultEnum, resultTag, thresholdValue, timeRange,
                                                limitTypeEnum,
                                                parameterLimitForStatPres, parameterLimitForStatChart);
                                        }
                                        break;
                                    case StatisticRuleEnum.COMP_RULE_MIN_MAX:
                                        {
                                            // Min/max rules, like average rules, take no time
                                            // range, so the range read above is discarded for
                                            // them.
                                            statisticResult = ParseMinMaxStatisticRule(reader, complianceRuleResultEnum, thresholdValue,
                                                limitTypeEnum, valueLimit2, valueLimit1,
                                                parameterLimitForStatPres, parameterLimitForStatChart);
                                        }
                                        break;
                                    case StatisticRuleEnum.COMP_RULE_AVG:
                                        {
                                            statisticResult = ParseAvgStatisticRule(reader, complianceRuleResultEnum, thresholdValue,
                                                limitTypeEnum, valueLimit2, valueLimit1,
                                                parameterLimitForStatPres, parameterLimitForStatChart);
                                        }
                                        break;
                                    case StatisticRuleEnum.COMP_RULE_PROB:
                                        {
                                            statisticResult = ParseProbStatisticRule(reader, complianceRuleResultEnum, thresholdValue, timeRange,
                                                limitTypeEnum, valueLimit2, valueLimit1,
                                                parameterLimitForStatPres, parameterLimitForStatChart);
                                        }
                                        break;
                                    case StatisticRuleEnum.COMP_RULE_SEQUENCE:
                                        {
                                            statisticResult = ParseSequenceStatisticRule(reader, complianceRuleResultEnum, thresholdValue, timeRange,
                                                limitTypeEnum, valueLimit2, valueLimit1,
                                                parameterLimitForStatPres, parameterLimitForStatChart);
                                        }
                                        break;
                                    case StatisticRuleEnum.COMP_RULE_PRIREDOR_PROB:
                                        {
                                            statisticResult = ParsePriredorProbStatisticRule(reader, complianceRuleResultEnum, thresholdValue, timeRange,
                                                limitTypeEnum, valueLimit2, valueLimit1,
                                                parameterLimitForStatPres, parameterLimitForStatChart);
                                        }
                                        break;
                                }

                                // A StatisticRuleEnum member with no case here leaves the result
                                // null, and the rule is dropped. RuleID and SectionName are set
                                // here once rather than in each helper.
                                if (statisticResult != null)
                                {
                                    statisticResult.RuleID = id;
                                    statisticResult.SectionName = sectionName;
                                    statisticRulesResultList.Add(statisticResult);
                                }
                            }
                            else //Events rules
                                if (Enum.TryParse(compRuleAsString, out eventRule))
                            {
                                EventBaseSummary eventRuleSum = null;

                                //MeasurementSystemMonitoring ticks
                                long rangeObservationStartTicks = Int64.MinValue, rangeObservationEndTicks = Int64.MinValue;

                                // Event rules start with two mandatory integer range limits. The
                                // constructors receive them as (rangeLimit2, rangeLimit1).
                                int rangeLimit1 = Int32.Parse(reader.ReadElementString());
                                int rangeLimit2 = Int32.Parse(reader.ReadElementString());

                                reader.MoveToContent();
                                // This optional RuleID is read as an int after the limits and is
                                // the ID stored on event summaries. The short id read earlier is
                                // not used for them.
                                int ruleID = 0;
                                if (reader.Name.Equals(ResultProperty.RuleID.ToString()))
                                {
                                    ruleID = Int32.Parse(reader.ReadElementString());
                                }

                                switch (eventRule)
                                {
                                    // EV_U reads limit, nominal, limit unit, residual, second
                                    // nominal and residual unit by position. Then it reads the
                                    // optional section name and range ticks according to the two
                                    // flags, and finally the rule's event data.
                                    case EventRuleEnum.COMP_RULE_EV_U:
                                        float limit = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                                        float nominal = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                                        string limitU = reader.ReadElementString();
                                        float residual = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                                        float nominal2 = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                                        string residualU = reader.ReadElementString();

                                        RangeEnum limitRange;
                                        // Unit text that is not a RangeEnum name gives
                                        // default(RangeEnum).
                                        Enum.TryParse<RangeEnum>(limitU, out limitRange);

                                        RangeEnum residualRange;
                                        Enum.TryParse<RangeEnum>(residualU, out residualRange);

                                        string sectionNameNonTotal = string.Empty;
                                        // A section name is present for every EV_U rule when the
                                        // parameter header declared event sections. Otherwise it
                                        // is an empty string.
                                        if (isEventSectionsExist)
                                        {
                                            sectionNameNonTotal = reader.ReadElementString();
                                        }

                                        // The range ticks are read only when the second argument
                                        // is true. Otherwise they stay Int64.MinValue and are
                                        // stored that way in the summary.
                                        if (isObservationPeriodExist)
                                        {
                                            /* </RangeStartData> </RangeEndData> */
                                            rangeObservationStartTicks = long.Parse(reader.ReadElementString());
                                            rangeObservationEndTicks = long.Parse(reader.ReadElementString());
                                        }

                                        // ParseEventRuleData consumes this rule's event data, so
                                        // it must come after all of the rule's fixed elements.
                                        List<EventsData> outEventsDataSummerizedForRange = ParseEventRuleData(reader);

                                        eventRuleSum = new EventSummary(complianceRuleResultEnum, rangeLimit2, rangeLimit1, outEventsDataSummerizedForRange,
                                            nominal, limit, nominal2, residual, limitRange, residualRange,
                                            rangeObservationStartTicks, rangeObservationEndTicks, sectionNameNonTotal);
                                        eventRuleSum.RuleID = ruleID;

                                        eventRulesResultList.Add(eventRuleSum);
                                        break;
                                    // Time-range-total rules always read a duration string and
                                    // both range ticks, whatever the two flags say. They go into
                                    // their own list, not the event rule list.
                                    case EventRuleEnum.COMP_RULE_TIME_RANGE_TOTAL:
                                        string durationInTimeRangeTotalStr = reader.ReadElementString();

                                        /* </RangeStartData> </RangeEndData> */
                                        rangeObservationStartTicks = Int64.Parse(reader.ReadElementString());
                                        rangeObservationEndTicks = Int64.Parse(reader.ReadElementString());

                                        // Nominal, limit and residual are fixed at -1, the units
                                        // are RangeEnum.None and there is no event data. The
                                        // duration string takes the last constructor slot.
                                        EventSummary eventRuleSummaryForTimeRangeTotal = new EventSummary(complianceRuleResultEnum, rangeLimit2, rangeLimit1, null,
                                            -1f, -1f, -1f, -1f, RangeEnum.None, RangeEnum.None, rangeObservationStartTicks,
                                            rangeObservationEndTicks, durationInTimeRangeTotalStr);
                                        eventRuleSummaryForTimeRangeTotal.RuleID = ruleID;

                                        eventRulesResultInTimeRangeTotalList.Add(eventRuleSummaryForTimeRangeTotal);
                                        break;
                                    // EV_DELTA_U reads limit, nominal and unit by position, then
                                    // the optional section name and range ticks under the same
                                    // flags as EV_U, then its event data.
                                    case EventRuleEnum.COMP_RULE_EV_DELTA_U:
                                        float limitDelta = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);
                                        float nominalDelta = float.Parse(reader.ReadElementString(), CultureInfo.InvariantCulture);

                                        string limitDeltaU = reader.ReadElementString();

                                        RangeEnum limitDeltaRange;
                                        Enum.TryParse<RangeEnum>(limitDeltaU, out limitDeltaRange);

                                        string sectionNameDelta = string.Empty;
                                        if (isEventSectionsExist)
                                        {
                                            sectionNameDelta = reader.ReadElementString();
                                        }

                                        if (isObservationPeriodExist)
                                        {
                                            /* </RangeStartData> </RangeEndData> */
                                            rangeObservationStartTicks = long.Parse(reader.ReadElementString());
                                            rangeObservationEndTicks = long.Parse(reader.ReadElementString());
                                        }

                                        List<EventsData> outEventsDelatSummerizedForRange = ParseEventRuleData(reader);

                                        eventRuleSum = new EventDeltaSummary(complianceRuleResultEnum, rangeLimit2, rangeLimit1, outEventsDelatSummerizedForRange,
                                            nominalDelta, limitDelta, limitDeltaRange, rangeObservationStartTicks, rangeObservationEndTicks, sectionNameDelta);
                                        eventRuleSum.RuleID = ruleID;

                                        eventRulesResultList.Add(eventRuleSum);
                                        break;
                                }
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Read steps past the TimeRangeSummary end tag, so the next call's
                        // do-while starts on the node that follows.
                        if (reader.Name == ResultProperty.TimeRangeSummary.ToString())
                        {
                            reader.Read(); // skip to next node
                            return;
                        }
                        else if (reader.Name == ResultProperty.Prm.ToString())
                        {
                            // Returns without reading, leaving the reader on the Prm end tag.
                            return;
                        }
                        break;
                }
            } while (reader.Read());
        }

        /// <summary>
        /// Build CompliancePrm Summary. 
        /// </summary>
        private static ComplianceBaseParamSummary BuildCompliancePrmSummary(
            string paramCode,
            string paramDisplayName,
            ComplianceResultEnum prmResultEnum,
            ComplianceParameterEnum complianceParameterEnum,
            bool isObservationPeriodExist,
            PQZTimeSpan observationPeriod,
            ShowingResultSummaryConditionEnum showResultSummaryConditionEnum,
            float paramDataAvailable,
            string chartTitle,
            long startPrmTimeTicks,
            long endPrmTimeTicks,
            long prodStartTimeTicks,
            long prodEndTimeTicks,
            bool isOldComplianceSummaryWithNoCharts,
            List<ComplianceStatisticRuleSummary> statisticRuleTimeRangeSummaryList,
            ref List<UIElementSummaryInfo> chartSummaryInfoList,
            Dictionary<int, string> ruleIDToColCodeMap,
            List<EventsData> timeRangeEventsDataListForEntireChapter,
            Dictionary<SyncInterval, Tuple<long, long>> SyncIntervalToComplianceTimeRangeMap,
            bool isShowTrendForDailyFailedHarmonic,
            bool isShowSummaryTable,
            bool isEventSectionsExist,
            List<ComplianceStatisticRuleSummary> statisticRulesResultList,
            Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfoMap,
            bool isEventCountAboveLimit,
            List<EventBaseSummary> eventRulesResultList,
            List<EventSummary> eventRulesResultInTimeRangeTotalList)
        {
            // When both statistic and event rules were parsed, the combined summary is built
            // whatever the declared parameter type. For example, a Merged parameter with one
            // statistic rule and two EV_U rules lands here.
            if (statisticRulesResultList.Count > 0 && eventRulesResultList.Count > 0)
            {
                return new ComplianceStatisticAndEventParamSummary(startPrmTimeTicks, endPrmTimeTicks, prmResultEnum, paramDataAvailable, paramCode, paramDisplayName, 
                                                                statisticRulesResultList, eventRulesResultList, isObservationPeriodExist, observationPeriod, showResultSummaryConditionEnum, isEventSectionsExist);
            }

            // For Statistics parameters, a statistics summary is returned even when no statistic
            // rules were parsed.
            if (complianceParameterEnum == ComplianceParameterEnum.Statistics)
            {
                // When the stream held no chart info, one chart is synthesized. It is a spectrum
                // chart if the first rule's first parameter is harmonic, and a trend chart
                // otherwise. This requires the first rule's ParamToStatisticRes to be non-empty,
                // because First throws on an empty sequence.
                if (isOldComplianceSummaryWithNoCharts)
                {
                    // create charts over rules summaries
                    ChartTypeEnum chartType = ChartTypeEnum.Trend; 
                    // if the 1st statistic rule measurement parameter is harmonic - the chart should be spectrum
                    if (0 < statisticRulesResultList.Count && statisticRulesResultList.First().ParamToStatisticRes.First().Key.IsHarmonicParameter == true)
                    {
                        chartType = ChartTypeEnum.Spectrum;
                    }
                    // This replaces the caller's list through the ref parameter, so
                    // ParseParamSummaryStr's variable also points at the synthesized list.
                    chartSummaryInfoList = new List<UIElementSummaryInfo>();

                    // Collects the parameter key of every entry of every rule in rule order. A
                    // parameter shared by two rules appears twice.
                    List<MeasurementParameterBase> paramList = new List<MeasurementParameterBase>();
                    foreach (ComplianceStatisticRuleSummary ruleSummary in statisticRulesResultList)
                    {
                        foreach (var item in ruleSummary.ParamToStatisticRes)
                        {
                            paramList.Add(item.Key);
                        }
                    }

                    StatisticChartSummaryInfo chartSummaryInfo = new StatisticChartSummaryInfo(chartType, false, true, null, paramList, null);

                    // set to default 
                    if (chartType == ChartTypeEnum.Spectrum)
                        chartSummaryInfo.HarmonicChartMinMaxType = HarmonicChartMinMaxEnum.IncludeFlaggedData;
                    else
                        chartSummaryInfo.HarmonicChartMinMaxType = HarmonicChartMinMaxEnum.NotDefined;

                    // The chart title read from the stream labels the synthesized chart. It is an
                    // empty string when no ChartTitle element was present.
                    chartSummaryInfo.ChartTitleCode = chartTitle;
                    chartSummaryInfoList.Add(chartSummaryInfo);
                }

                ComplianceStatisticParamSummary compStatisticPrmSummary = null;
                compStatisticPrmSummary = new ComplianceStatisticParamSummary(
                    SyncIntervalToComplianceTimeRangeMap,
                    prmResultEnum,
                    paramDataAvailable,
                    paramCode,
                    paramDisplayName,
                    isObservationPeriodExist, 
                    observationPeriod, 
                    chartSummaryInfoList,
                    statisticRulesResultList,
                    isShowSummaryTable,
                    showResultSummaryConditionEnum);
                // Null when no TimeRangeSummary block was read.
                compStatisticPrmSummary.ComplianceStatisticRuleSummaryForTimeRangeList = statisticRuleTimeRangeSummaryList;

                // Set only when ParseSyncInterval found a production range. For example, start
                // 1000 and end 5000 give a SecondTimeRangeMap of (1000, 5000).
                if (prodStartTimeTicks != Int64.MinValue)
                    compStatisticPrmSummary.SecondTimeRangeMap = new Tuple<long, long>(prodStartTimeTicks, prodEndTimeTicks);

                return compStatisticPrmSummary;
            }
            else if (eventRulesResultList.Count > 0 || showResultSummaryConditionEnum != ShowingResultSummaryConditionEnum.ShowNever)
            {
                // Reached for every non-Statistics type, including Merged parameters that did not
                // have both rule kinds, whenever event rules exist or the condition is not
                // ShowNever.
                return new ComplianceEventParamSummary(startPrmTimeTicks,
                    endPrmTimeTicks,
                    prmResultEnum,
                    paramCode,
                    paramDisplayName,
                    ruleIDToColCodeMap,
                    eventRulesResultList,
                    eventRulesResultInTimeRangeTotalList,
                    isObservationPeriodExist,
                    observationPeriod,
                    chartSummaryInfoList,
                    timeRangeEventsDataListForEntireChapter,
                    isEventCountAboveLimit,
                    isEventSectionsExist, 
                    showResultSummaryConditionEnum);
            }

            // Fallback with no rules to show, for example a Merged parameter with only statistic
            // rules and ShowNever. The type is set to WithoutType whatever type was parsed.
            return new ComplianceBaseParamSummary(prmResultEnum, paramCode, paramDisplayName, isObservationPeriodExist, observationPeriod, showResultSummaryConditionEnum, ComplianceParameterEnum.WithoutType);
        }

        /// <summary>
        /// Collects custom result entries keyed by their integer code. It stops on the
        /// CustomResults end tag, leaving the reader on it, or at the end of the stream.
        /// </summary>
        private static Dictionary<int, CustomResultInfo> ParseCustomResultsSummary(XmlReader reader)
        {
            Dictionary<int, CustomResultInfo> customResults = new Dictionary<int, CustomResultInfo>();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            // The outer element and its first child share the CustomResultCode
                            // name. The outer one is matched here, and ReadStartElement steps
                            // inside it.
                            if (reader.Name == ResultProperty.CustomResultCode.ToString())
                            {
                                reader.ReadStartElement();
                                // The named reads require the children in the order code, status,
                                // tag. If a name differs, XmlException is thrown, and non-numeric
                                // code text throws FormatException.
                                int customResultCode = Int32.Parse(reader.ReadElementString(ResultProperty.CustomResultCode.ToString()));
                                string resultEnumAsStr = reader.ReadElementString(ResultProperty.CustomResultStatus.ToString());
                                string resultTag = reader.ReadElementString(ResultProperty.CustomResultTag.ToString());

                                ComplianceResultEnum complianceRuleResultEnum;
                                // Unrecognized status text gives default(ComplianceResultEnum).
                                Enum.TryParse(resultEnumAsStr, out complianceRuleResultEnum);

                                // Dictionary.Add throws ArgumentException when two entries share a
                                // code.
                                customResults.Add(customResultCode, new CustomResultInfo(resultTag, complianceRuleResultEnum));
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        {
                            if (reader.Name == ResultProperty.CustomResults.ToString()) // end reading... 
                            {
                                // Returns on the end tag without reading past it.
                                return customResults;
                            }
                        }
                        break;
                }
            }

            // Reached only when the stream ends before the CustomResults end tag. Whatever was
            // collected up to then is returned.
            return customResults;
        }

    #endregion //Compliance Results Methods

        #endregion
    }
}
