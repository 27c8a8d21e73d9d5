/*
 * Serializes a compliance summary and its per-parameter results into XML through a caller-supplied
 * XmlWriter, as one part of the PowerQualityUtility partial class. BuildXML writes the
 * summary-level elements first, then one Prm element per parameter summary, and switches on the
 * parameter type to write statistic, event or merged content. The helper methods each write one
 * sub-section to the same writer: the availability and limit-type headers, chart and text-field
 * descriptors, and an optional events-data block. The methods share only the writer, so the order
 * of calls fixes the order of elements in the output, and each shown method closes every element
 * it opens before it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using System.Globalization;
using System.Security.Cryptography;
using FENROBEX.Data.Measurements;
using System.Xml;
using System.Xml.Schema;
using FENROBEX.PowerQuality.Priredor.Results;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Translator;
using TelroLor;
using System.Data;
using System.Data.SqlClient;
using FENROBEX.PQZxml;

namespace FENROBEX.PowerQuality
{
    public partial class PowerQualityUtility
    {
        /// <summary>
        /// Writes only child content, not an enclosing element, so the caller opens and closes the
        /// element around this call. Floats are written with "R" and the invariant culture, and
        /// times as TicksTelroLor values. Bools become "True" or "False" and enums become member
        /// names through ToString. complianceResult and its ParamsSummaryList are dereferenced
        /// without null checks, so both must be non-null.
        /// </summary>
        private static void BuildXML(ComplianceSummary complianceResult, XmlWriter writer)
        {
            writer.WriteElementString(ResultProperty.ComplianceName.ToString(), complianceResult.ComplianceName.ToString());
            writer.WriteElementString(ResultProperty.Result.ToString(), complianceResult.Result.ToString());
            // float.MaxValue marks the availability as undefined. Here a real value is written
            // with "R" and the invariant culture, as in the per-parameter header.
            if (complianceResult.DataAvailablePercent == float.MaxValue)
            {
                // The test is exact equality with float.MaxValue; any other value, including 0 or
                // values above 100, is written as a number.
                writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), NOT_DEFINED);
            }
            else
            {
                // For example, 97.5f is written as "97.5" even when the current culture uses a
                // comma as the decimal separator.
                writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), complianceResult.DataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
            }

            // Production-side fields are written only for Priredor summaries, and they come before
            // the common time and network fields.
            if (complianceResult is ComplianceSummaryPriredor)
            {
                // This as cast cannot yield null, because the is test above has already matched.
                ComplianceSummaryPriredor compResultPriredor = complianceResult as ComplianceSummaryPriredor;
                writer.WriteElementString(ResultProperty.ProdStartComplianceTime.ToString(), compResultPriredor.ProdStartComplianceTime.TicksTelroLor.ToString());
                writer.WriteElementString(ResultProperty.ProdEndComplianceTime.ToString(), compResultPriredor.ProdEndComplianceTime.TicksTelroLor.ToString());
                writer.WriteElementString(ResultProperty.ProdSource.ToString(), compResultPriredor.ProdSource.ToString());
                writer.WriteElementString(ResultProperty.ProdFeeder.ToString(), compResultPriredor.ProdFeeder.ToString());
                writer.WriteElementString(ResultProperty.ProdNetwork.ToString(), compResultPriredor.ProdNetwork.ToString());
                writer.WriteElementString(ResultProperty.ProdNetworkNominal.ToString(), compResultPriredor.ProdNetworkNominal.ToString("R", CultureInfo.InvariantCulture));
                writer.WriteElementString(ResultProperty.ProdComplianceTopology.ToString(), compResultPriredor.ProdComplianceTopology.ToString());
            }

            // These common fields are written for every summary type, after any production-side
            // fields.
            writer.WriteElementString(ResultProperty.StartComplianceTime.ToString(), complianceResult.StartComplianceTime.TicksTelroLor.ToString());
            writer.WriteElementString(ResultProperty.EndComplianceTime.ToString(), complianceResult.EndComplianceTime.TicksTelroLor.ToString());
            writer.WriteElementString(ResultProperty.Source.ToString(), complianceResult.Source.ToString());
            writer.WriteElementString(ResultProperty.Feeder.ToString(), complianceResult.Feeder.ToString());
            writer.WriteElementString(ResultProperty.Network.ToString(), complianceResult.Network.ToString());
            writer.WriteElementString(ResultProperty.NetworkNominal.ToString(), complianceResult.NetworkNominal.ToString("R", CultureInfo.InvariantCulture));
            // SlidingWindow and, further down, EvaluationPeriod are written as TicksTelroLor
            // values, the same form as the compliance start and end times.
            writer.WriteElementString(ResultProperty.SlidingWindow.ToString(), complianceResult.SlidingWindow.TicksTelroLor.ToString());
            writer.WriteElementString(ResultProperty.ComplianceTopology.ToString(), complianceResult.ComplianceTopology.ToString());
            // The element is named IsNeedEventsTableSummary, but it takes its value from
            // IsNeedTotalEventsTableSummary.
            writer.WriteElementString(ResultProperty.IsNeedEventsTableSummary.ToString(), complianceResult.IsNeedTotalEventsTableSummary.ToString());
            writer.WriteElementString(ResultProperty.Version.ToString(), complianceResult.ComplianceVersion.ToString());
            // The ReportImagePath element is left out entirely when the path is null, so readers
            // must allow for its absence.
            if (complianceResult.ReportImagePath != null)
            {
                writer.WriteElementString(ResultProperty.ReportImagePath.ToString(), complianceResult.ReportImagePath.ToString());
            }

            writer.WriteElementString(ResultProperty.EvaluationPeriod.ToString(), complianceResult.ComplianceEvaluationPeriod.TicksTelroLor.ToString());
            writer.WriteElementString(ResultProperty.IsComplianceRunOnRightNetworkNominalAndTopology.ToString(), complianceResult.IsComplianceRunOnRightNetworkNominalAndTopology.ToString());
            writer.WriteElementString(ResultProperty.MaxNumOfEventsToShowDetails.ToString(), complianceResult.MaxNumOfDetailsEvents.ToString());
            // xmlString stays null when there is no additional data. The ComplianceConfigurations
            // element is still written in that case, and it has no text.
            string xmlString = null;
            if (complianceResult.ComplianceAdditionalData != null)
            {
                xmlString = FENROBEX.PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(complianceResult.ComplianceAdditionalData, true, false, null);
            }
            writer.WriteStartElement(ResultProperty.ComplianceConfigurations.ToString());
            // WriteString escapes markup characters. The container XML from PQZxmlWriter is
            // therefore stored as escaped text inside ComplianceConfigurations, not as child
            // elements, and a reader must unescape it and parse it separately.
            writer.WriteString(xmlString);
            writer.WriteEndElement();

            // The interval results based on data existence sit between the configuration block and
            // the first Prm element.
            BuildIntervalResultBasedOnDataExistanceXML(writer,complianceResult.IntervalResultBasedOnDataExistance);

            // Each parameter summary becomes one Prm element. The common fields come first, then
            // the type-specific content from the switch. The element is closed after the switch
            // for every type, including types that match no case.
            foreach (ComplianceBaseParamSummary complianceParamResult in complianceResult.ParamsSummaryList)
            {
                writer.WriteStartElement(ResultProperty.Prm.ToString());

                // WriteValue formats ParamCode according to the XmlWriter's typed-value
                // conversion, not through ToString.
                writer.WriteStartAttribute(ResultProperty.Code.ToString());
                writer.WriteValue(complianceParamResult.ParamCode);
                writer.WriteEndAttribute();

                writer.WriteElementString(ResultProperty.PrmDisplayName.ToString(), complianceParamResult.ParamDisplayName.ToString());
                writer.WriteElementString(ResultProperty.ParamType.ToString(), complianceParamResult.ComplianceParameterType.ToString());
                // This reuses the Result element name from the summary level, here holding the
                // parameter's ComplianceResultType.
                writer.WriteElementString(ResultProperty.Result.ToString(), complianceParamResult.ComplianceResultType.ToString());

                // ResultTag is optional and is left out when null.
                if (complianceParamResult.ResultTag != null)
                {
                    writer.WriteElementString(ResultProperty.ResultTag.ToString(), complianceParamResult.ResultTag.ToString());
                }
                writer.WriteElementString(ResultProperty.IsObservationPeriodExist.ToString(), complianceParamResult.IsObservationPeriodExist.ToString());
                // The ObservationPeriod element is skipped when the value equals
                // PQZTimeSpan.MinValue. IsObservationPeriodExist above is written in every case.
                if (complianceParamResult.ObservationPeriod != PQZTimeSpan.MinValue)
                {
                    writer.WriteElementString(ResultProperty.ObservationPeriod.ToString(), complianceParamResult.ObservationPeriod.TicksTelroLor.ToString());
                }
                writer.WriteElementString(ResultProperty.ShowResultSummaryCondition.ToString(), complianceParamResult.ShowingResultCondition.ToString());

                // Each case casts with as to the subclass that matches ComplianceParameterType. A
                // summary whose runtime type does not match gives null and fails on its first
                // member access.
                switch (complianceParamResult.ComplianceParameterType)
                {
                    case ComplianceParameterEnum.Statistics:
                        ComplianceStatisticParamSummary statisticParamResult = complianceParamResult as ComplianceStatisticParamSummary;

                        // Each map entry writes an IntervalSync, StartPrmTime, EndPrmTime triple
                        // as flat siblings with no wrapper, so a reader must pair them by
                        // position; for example, two entries produce six elements in sequence. The
                        // times are the raw long values of the tuple.
                        foreach (KeyValuePair<SyncInterval, Tuple<long, long>> kvp in statisticParamResult.SyncIntervalToComplianceTimeRangeMap)
                        {
                            SyncInterval syncInterval = kvp.Key;
                            Tuple<long, long> timeRange = kvp.Value;
                            writer.WriteElementString(ResultProperty.IntervalSync.ToString(), syncInterval.ToString());
                            writer.WriteElementString(ResultProperty.StartPrmTime.ToString(), timeRange.Item1.ToString());
                            writer.WriteElementString(ResultProperty.EndPrmTime.ToString(), timeRange.Item2.ToString());
                        }

                        // The second range adds one more StartPrmTime/EndPrmTime pair, with no
                        // IntervalSync before it.
                        if (statisticParamResult.SecondTimeRangeMap != null)
                        {
                            long start = statisticParamResult.SecondTimeRangeMap.Item1;
                            long end = statisticParamResult.SecondTimeRangeMap.Item2;

                            writer.WriteElementString(ResultProperty.StartPrmTime.ToString(), start.ToString());
                            writer.WriteElementString(ResultProperty.EndPrmTime.ToString(), end.ToString());
                        }
                        // The header limit types come from the first StatisticSummary of the first
                        // rule summary. It is taken from StatisticRulesSummaryList, which must be
                        // non-null, or from the time-range list when that list is empty. First on
                        // ParamToStatisticRes throws if the chosen rule summary has no entries.
                        StatisticSummary statisticSummary = null;
                        if (0 < statisticParamResult.StatisticRulesSummaryList.Count)
                        {
                            statisticSummary = statisticParamResult.StatisticRulesSummaryList.First().ParamToStatisticRes.First().Value;

                        }
                        else if (statisticParamResult.ComplianceStatisticRuleSummaryForTimeRangeList != null && statisticParamResult.ComplianceStatisticRuleSummaryForTimeRangeList.Count > 0)
                        {
                            statisticSummary = statisticParamResult.ComplianceStatisticRuleSummaryForTimeRangeList.First().ParamToStatisticRes.First().Value;
                        }

                        // When there is no summary or no HighLimit, the header falls back to
                        // DefinedLimit for presentation and CalculatedLimit for the chart. Neither
                        // default is MissingData, so both limit elements are still written.
                        if (statisticSummary != null && statisticSummary.HighLimit != null)
                        {
                            BuildComplianceStatisticParamHeaderXML(writer, statisticParamResult.DataAvailablePercent, statisticSummary.HighLimit.RuleLimitTypeForPresentation, statisticSummary.HighLimit.RuleLimitTypeForChart);
                        }
                        else
                        {
                            BuildComplianceStatisticParamHeaderXML(writer, statisticParamResult.DataAvailablePercent, RuleLimitForPresentaionEnum.DefinedLimit, RuleLimitForPresentaionEnum.CalculatedLimit);
                        }

                        // These two flags are written only when true, so an absent element stands
                        // for false.
                        if (statisticParamResult.IsShowSummaryTable)
                        {
                            writer.WriteElementString(ResultProperty.IsShowSummaryTable.ToString(), statisticParamResult.IsShowSummaryTable.ToString());
                        }

                        if (statisticParamResult.IsShowTrendForDailyFailedHarmonic)
                        {
                            writer.WriteElementString(ResultProperty.IsShowTrendForDailyFailedHarmonic.ToString(), statisticParamResult.IsShowTrendForDailyFailedHarmonic.ToString());
                        }
                        // The Charts element is written here even when InfoForChartList is null or
                        // empty.
                        BuildComplianceParamChartsSummaryInfo(writer, statisticParamResult.InfoForChartList);



                        // Time-range rules are wrapped in TimeRangeSummary and written before the
                        // main rule list, which goes directly under Prm with no wrapper.
                        if (statisticParamResult.ComplianceStatisticRuleSummaryForTimeRangeList != null)
                        {
                            writer.WriteStartElement(ResultProperty.TimeRangeSummary.ToString());
                            BuildComplianceStatisticParamRulesXML(writer, statisticParamResult.ComplianceStatisticRuleSummaryForTimeRangeList, complianceParamResult.IsObservationPeriodExist);
                            writer.WriteEndElement();
                        }

                        BuildComplianceStatisticParamRulesXML(writer, statisticParamResult.StatisticRulesSummaryList, complianceParamResult.IsObservationPeriodExist);

                        break;
                    // Event parameters write their time range, section flag, count flag,
                    // rule-to-column map, optional events data and charts, then the two rule
                    // lists. The total-in-time-range rules use the two-argument overload and come
                    // before the per-rule summaries.
                    case ComplianceParameterEnum.Events:
                        {
                            ComplianceEventParamSummary eventParamResult = complianceParamResult as ComplianceEventParamSummary;

                            // ParamStartTime and ParamEndTime are written through their own
                            // ToString, unlike the TicksTelroLor values at summary level.
                            writer.WriteElementString(ResultProperty.StartPrmTime.ToString(), eventParamResult.ParamStartTime.ToString());
                            writer.WriteElementString(ResultProperty.EndPrmTime.ToString(), eventParamResult.ParamEndTime.ToString());
                            BuildComplianceEventParamHeaderXML(writer, eventParamResult.IsSectionsExist);
                            writer.WriteElementString(ResultProperty.IsEventCountAboveLimit.ToString(), eventParamResult.IsEventCountAboveLimit.ToString());

                            BuildRuleIDToColXML(writer, eventParamResult.RuleIDToColumnCodeMap);
                            BuildTimeRangeEventDataInfo(writer, eventParamResult.TimeRangeEventDataList);
                            BuildEventComplianceChartsInfo(writer, eventParamResult.ChartSummaryList);

                            BuildComplianceEventParamRulesXML(writer, eventParamResult.EventRulesTotalSummaryInTimeRangeList);
                            BuildComplianceEventParamRulesXML(writer, eventParamResult.EventRulesSummaryList, complianceParamResult.IsObservationPeriodExist, eventParamResult.IsSectionsExist);
                            break;
                        }
                    // Merged summaries combine the statistic header and rules with the event
                    // header and rules. Unlike the Statistics case, there is no fallback here.
                    // StatisticRulesSummaryList must hold at least one entry whose first
                    // StatisticSummary has a non-null HighLimit, or First or the HighLimit access
                    // throws.
                    case ComplianceParameterEnum.Merged:
                        ComplianceStatisticAndEventParamSummary mergedParamSummary = complianceParamResult as ComplianceStatisticAndEventParamSummary;
                        writer.WriteElementString(ResultProperty.StartPrmTime.ToString(), mergedParamSummary.ParamStartTime.ToString());
                        writer.WriteElementString(ResultProperty.EndPrmTime.ToString(), mergedParamSummary.ParamEndTime.ToString());
                        StatisticSummary _statisticSummary = mergedParamSummary.StatisticRulesSummaryList.First().ParamToStatisticRes.First().Value;

                        BuildComplianceStatisticParamHeaderXML(writer, mergedParamSummary.DataAvailablePercent, _statisticSummary.HighLimit.RuleLimitTypeForPresentation, _statisticSummary.HighLimit.RuleLimitTypeForChart);
                        // Passing null writes an empty Charts element, which keeps the same
                        // element layout as the Statistics case but with no chart entries.
                        BuildComplianceParamChartsSummaryInfo(writer, null);
                        BuildComplianceEventParamHeaderXML(writer, mergedParamSummary.IsSectionsExist);
                        BuildComplianceStatisticParamRulesXML(writer, mergedParamSummary.StatisticRulesSummaryList, complianceParamResult.IsObservationPeriodExist);
                        BuildComplianceEventParamRulesXML(writer, mergedParamSummary.EventRulesSummaryList, complianceParamResult.IsObservationPeriodExist
                                                                , mergedParamSummary.IsSectionsExist);
                        break;
                    // Other parameter types get no type-specific content, so their Prm element
                    // holds only the common fields.
                    default:
                        break;
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the IsSectionExist flag as "True" or "False". The Events and Merged cases both
        /// use it.
        /// </summary>
        private static void BuildComplianceEventParamHeaderXML(XmlWriter writer, bool isEventSectionsExist)
        {
            writer.WriteElementString(ResultProperty.IsSectionExist.ToString(), isEventSectionsExist.ToString());
        }

        /// <summary>
        /// Writes the per-parameter availability and the two limit-type elements. A limit type of
        /// MissingData leaves out its element; for example, DefinedLimit with MissingData writes
        /// only StatisticLimitPresType.
        /// </summary>
        private static void BuildComplianceStatisticParamHeaderXML(XmlWriter writer, float dataAvailablePercent, RuleLimitForPresentaionEnum ruleLimitForPresentaion, RuleLimitForPresentaionEnum ruleLimitForChart)
        {
            // This is the same float.MaxValue test as at summary level. For example, 0.5f writes
            // "0.5", and float.MaxValue writes NOT_DEFINED.
            if (dataAvailablePercent == float.MaxValue)
            {
                writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), NOT_DEFINED);
            }
            else
            {
                writer.WriteElementString(ResultProperty.DataAvailabilityPercent.ToString(), dataAvailablePercent.ToString("R", CultureInfo.InvariantCulture));
            }
            if (ruleLimitForPresentaion != RuleLimitForPresentaionEnum.MissingData)
            {
                writer.WriteElementString(ResultProperty.StatisticLimitPresType.ToString(), ruleLimitForPresentaion.ToString());
            }

            if (ruleLimitForChart != RuleLimitForPresentaionEnum.MissingData)
            {
                writer.WriteElementString(ResultProperty.StatisticLimitChartType.ToString(), ruleLimitForChart.ToString());
            }
        }

        /// <summary>
        /// Always writes a Charts element, which stays empty for a null or empty list. Entries are
        /// handled by runtime type: a ChartSummaryInfo becomes a Chart element and a
        /// TxtFieldSummaryInfo becomes a TxtField element. Any other UIElementSummaryInfo is
        /// skipped with no output.
        /// </summary>
        private static void BuildComplianceParamChartsSummaryInfo(XmlWriter writer, List<UIElementSummaryInfo> chartSummaryInfoList)
        {
            writer.WriteStartElement(ResultProperty.Charts.ToString());

            if (chartSummaryInfoList != null && 0 < chartSummaryInfoList.Count)
            {
                foreach (UIElementSummaryInfo chartInfo in chartSummaryInfoList)
                {
                    if (chartInfo is ChartSummaryInfo)
                    {
                        ChartSummaryInfo singleChart = chartInfo as ChartSummaryInfo;
                        writer.WriteStartElement(ResultProperty.Chart.ToString());
                        writer.WriteElementString(ResultProperty.ChartType.ToString(), singleChart.ChartType.ToString());
                        writer.WriteElementString(ResultProperty.ChartTitle.ToString(), singleChart.ChartTitleCode.ToString());

                        // ShortChartTitle is written for every chart; a null code is written as an
                        // empty element.
                        if (singleChart.ShortChartTitleCode != null)
                        {
                            writer.WriteElementString(ResultProperty.ShortChartTitle.ToString(), singleChart.ShortChartTitleCode.ToString());
                        }
                        else
                        {
                            writer.WriteElementString(ResultProperty.ShortChartTitle.ToString(), "");
                        }

                        writer.WriteElementString(ResultProperty.IsOnlyForReport.ToString(), singleChart.IsOnlyForReport.ToString());

                        // Any chart type other than Static and Statistic must be a
                        // StatisticChartSummaryInfo, because the explicit cast throws
                        // InvalidCastException otherwise.
                        if (singleChart.ChartType != ChartTypeEnum.Static && singleChart.ChartType != ChartTypeEnum.Statistic)
                        {
                            StatisticChartSummaryInfo statisticChartInfo = (StatisticChartSummaryInfo)singleChart;

                            if (statisticChartInfo.HarmonicChartMinMaxType != HarmonicChartMinMaxEnum.NotDefined)
                            {
                                writer.WriteElementString(ResultProperty.HarmonicChartMinMaxType.ToString(), statisticChartInfo.HarmonicChartMinMaxType.ToString());
                            }

                            // IsChartContainAllRulesLimits is written only when it is false, and
                            // the rule IDs follow only in that case; for example, IDs 3 and 7 give
                            // "3,7". When the flag is true, neither element appears.
                            if (!statisticChartInfo.IsIncludeAllRulesLimits)
                            {
                                writer.WriteElementString(ResultProperty.IsChartContainAllRulesLimits.ToString(), statisticChartInfo.IsIncludeAllRulesLimits.ToString());
                                if (statisticChartInfo.RuleIDList != null && 0 < statisticChartInfo.RuleIDList.Count)
                                {
                                    string ruleIDs = string.Join(",", statisticChartInfo.RuleIDList);
                                    writer.WriteElementString(ResultProperty.RuleIDList.ToString(), ruleIDs);
                                }
                            }

                            List<string> msrPrmListACode = new List<string>();
                            // MsrPrmsListA must be non-null. Each parameter is turned into a code
                            // by BuidCodeFromParameter and the codes are joined with commas, so an
                            // empty list gives an empty ParameterCollectionA.
                            foreach (MeasurementParameterBase msrPrmAInfo in statisticChartInfo.MsrPrmsListA)
                            {
                                msrPrmListACode.Add(msrPrmAInfo.BuidCodeFromParameter());
                            }
                            string msrPrmList = string.Join(",", msrPrmListACode);
                            writer.WriteElementString(ResultProperty.ParameterCollectionA.ToString(), msrPrmList);


                            // Only ScatterParameters charts carry a second parameter, and MsrPrmB
                            // must then be non-null. The polynom strings are joined with commas
                            // only when there are any.
                            if (singleChart.ChartType == ChartTypeEnum.ScatterParameters)
                            {
                                writer.WriteElementString(ResultProperty.ParameterB.ToString(), statisticChartInfo.MsrPrmB.BuidCodeFromParameter());
                                if (statisticChartInfo.PolynomList != null && 0 < statisticChartInfo.PolynomList.Count)
                                {
                                    List<string> strPolynomList = new List<string>();

                                    foreach (string polynom in statisticChartInfo.PolynomList)
                                    {
                                        strPolynomList.Add(polynom);
                                    }
                                    string polynomListString = string.Join(",", strPolynomList);
                                    writer.WriteElementString(ResultProperty.PolynomCollection.ToString(), polynomListString);
                                }
                            }

                            // The Y axis limits are written only when they differ; equal values,
                            // for example both 0, leave both elements out.
                            if (statisticChartInfo.AxisYLowLimit != statisticChartInfo.AxisYHighLimit)
                            {
                                writer.WriteElementString(ResultProperty.AxisYHighLimit.ToString(), statisticChartInfo.AxisYHighLimit.ToString("R", CultureInfo.InvariantCulture));
                                writer.WriteElementString(ResultProperty.AxisYLowLimit.ToString(), statisticChartInfo.AxisYLowLimit.ToString("R", CultureInfo.InvariantCulture));
                            }
                        }
                        else if(singleChart.ChartType == ChartTypeEnum.Statistic)
                        {
                            // Statistic charts are read as StatisticsChartSummaryInfo, which is a
                            // different type from the StatisticChartSummaryInfo cast above.
                            StatisticsChartSummaryInfo statisticChartInfo = chartInfo as StatisticsChartSummaryInfo;

                            List<string> msrPrmListACode = new List<string>();
                            foreach (MeasurementParameterBase msrPrm in statisticChartInfo.MsrPrmsList)
                            {
                                msrPrmListACode.Add(msrPrm.BuidCodeFromParameter());
                            }
                            string msrPrmList = string.Join(",", msrPrmListACode);
                            writer.WriteElementString(ResultProperty.ParameterCollectionA.ToString(), msrPrmList);

                            writer.WriteElementString(ResultProperty.NumberOFRanges.ToString(), statisticChartInfo.NumberOfRanges.ToString());
                            writer.WriteElementString(ResultProperty.PercentileHigh.ToString(), statisticChartInfo.PercentileHigh.ToString("R", CultureInfo.InvariantCulture));
                            writer.WriteElementString(ResultProperty.PercentileLow.ToString(), statisticChartInfo.PercentileLow.ToString("R", CultureInfo.InvariantCulture));
                            writer.WriteElementString(ResultProperty.AutoDetectMinMax.ToString(), statisticChartInfo.AutoDetectMinMax.ToString());
                            // HighRange and LowRange come from calls to GetHighRange and
                            // GetLowRange, not from stored fields.
                            writer.WriteElementString(ResultProperty.HighRange.ToString(), statisticChartInfo.GetHighRange().ToString("R", CultureInfo.InvariantCulture));
                            writer.WriteElementString(ResultProperty.LowRange.ToString(), statisticChartInfo.GetLowRange().ToString("R", CultureInfo.InvariantCulture));
                            writer.WriteElementString(ResultProperty.AutoRound.ToString(), statisticChartInfo.AutoRound.ToString());
                            writer.WriteElementString(ResultProperty.IncludeFlaggedData.ToString(), statisticChartInfo.IncludeFlaggedData.ToString());
                            writer.WriteElementString(ResultProperty.StatisticsMode.ToString(), statisticChartInfo.StatisticsMode.ToString());
                        }
                        else if (singleChart.ChartType == ChartTypeEnum.Static)
                        {
                            // Static charts carry only their table, which WriteStaticTable writes
                            // together with its header.
                            WriteStaticTable(writer, singleChart.StaticTable, singleChart.StaticTableHeader);
                        }

                        // Closes the Chart element for all three chart branches above.
                        writer.WriteEndElement();
                    }
                    else if (chartInfo is TxtFieldSummaryInfo)
                    {
                        // Text fields carry only their code and the report-only flag.
                        TxtFieldSummaryInfo txtFieldSummaryInfo = chartInfo as TxtFieldSummaryInfo;
                        writer.WriteStartElement(ResultProperty.TxtField.ToString());
                        writer.WriteElementString(ResultProperty.TxtCode.ToString(), txtFieldSummaryInfo.TxtFieldCode.ToString());
                        writer.WriteElementString(ResultProperty.IsOnlyForReport.ToString(), txtFieldSummaryInfo.IsOnlyForReport.ToString());
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// This is the event-chart counterpart of the method above. Charts is always written,
        /// EventChartSummaryInfo entries become Chart elements and TxtFieldSummaryInfo entries
        /// become TxtField elements. Any other entry is skipped.
        /// </summary>
        private static void BuildEventComplianceChartsInfo(XmlWriter writer, List<UIElementSummaryInfo> chartSummaryInfoList)
        {
            writer.WriteStartElement(ResultProperty.Charts.ToString());

            if (chartSummaryInfoList != null && 0 < chartSummaryInfoList.Count)
            {
                foreach (UIElementSummaryInfo chartInfo in chartSummaryInfoList.AsEnumerable().Cast<UIElementSummaryInfo>().ToList())
                {
                    if (chartInfo is EventChartSummaryInfo)
                    {
                        EventChartSummaryInfo singleChart = chartInfo as EventChartSummaryInfo;
                        writer.WriteStartElement(ResultProperty.Chart.ToString());
                        writer.WriteElementString(ResultProperty.ChartType.ToString(), singleChart.ChartType.ToString());
                        writer.WriteElementString(ResultProperty.ChartTitle.ToString(), singleChart.ChartTitleCode.ToString());

                        if (singleChart.ShortChartTitleCode != null)
                        {
                            writer.WriteElementString(ResultProperty.ShortChartTitle.ToString(), singleChart.ShortChartTitleCode.ToString());
                        }
                        else
                        {
                            writer.WriteElementString(ResultProperty.ShortChartTitle.ToString(), "");
                        }

                        writer.WriteElementString(ResultProperty.IsOnlyForReport.ToString(), singleChart.IsOnlyForReport.ToString());

                        // The event class list takes precedence: when it is non-null, the static
                        // table is not written even if one is set. The classes are joined with
                        // commas from their ToString, so an empty list writes an empty EventClass
                        // element. When both are null, the Chart holds only its title and flag
                        // fields.
                        if (singleChart.EventClassForChartList != null)
                        {
                            List<string> classList = new List<string>();

                            foreach (EventClass eventClass in singleChart.EventClassForChartList)
                            {
                                classList.Add(eventClass.ToString());
                            }
                            string classListString = string.Join(",", classList);
                            writer.WriteElementString(ResultProperty.EventClass.ToString(), classListString);
                        }
                        else if (singleChart.StaticTable != null)
                        {
                            WriteStaticTable(writer, singleChart.StaticTable, singleChart.StaticTableHeader);
                        }
                        writer.WriteEndElement();
                    }
                    else if (chartInfo is TxtFieldSummaryInfo)
                    {
                        TxtFieldSummaryInfo txtFieldSummaryInfo = chartInfo as TxtFieldSummaryInfo;
                        writer.WriteStartElement(ResultProperty.TxtField.ToString());
                        writer.WriteElementString(ResultProperty.TxtCode.ToString(), txtFieldSummaryInfo.TxtFieldCode.ToString());
                        writer.WriteElementString(ResultProperty.IsOnlyForReport.ToString(), txtFieldSummaryInfo.IsOnlyForReport.ToString());
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike Charts, the EventsData element is left out altogether when the list is null or
        /// empty. Otherwise it wraps whatever BuildEventDataInfo writes for the list.
        /// </summary>
        private static void BuildTimeRangeEventDataInfo(XmlWriter writer, List<EventsData> eventDataList)
        {
            if (eventDataList != null && 0 < eventDataList.Count)
            {
                writer.WriteStartElement(ResultProperty.EventsData.ToString());
                BuildEventDataInfo(writer, eventDataList);
                writer.WriteEndElement();
            }
        }
    }
}
