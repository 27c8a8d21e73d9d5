/*
 * Builds the event-parameter sections of a compliance report and provides the lookups used while
 * assembling it. HandleEventPrmGeneric walks the parameter summaries and gives each one a
 * sub-report, filled with tables, charts and text chosen by each chart summary's type, then
 * appends it with a page break to the master report. Events gathered along the way through
 * LoadAllChapterEvents feed one closing overall event summary table. GetPrmDesc depends on
 * _complianceTypePrmsDesc, which LoadPrmDescriptionMap fills from a server request, so that load
 * must run first. RequestComplianceData and LoadPrmDescriptionMap both serialize a one-record
 * request, send it through _xmlRequest and read back record 0 of the reply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports;
using DevExpress.XtraReports.UI;
using MathNet.Symbolics;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport.Enums;
using FENROBEX.CommonUI.ParameterColorManager;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PQZxml;
using TelroLor;
using Color = System.Drawing.Color;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Base class for all compliance report tasks.
    /// </summary>
    public abstract partial class BaseReportTask : BaseTask
    {
        /// <summary>
        /// Picks the response to chart for one parameter. With more than one entry, an entry under
        /// the AllHarmonic code wins; failing that, it takes the first entry whose chart code
        /// equals the chart title code and whose parameter code equals ParamCode, or null if none
        /// match. With a single entry, that entry is used whatever its key.
        /// </summary>
        protected FENROBEXResponse GetChartCorrectSpectrumResponse(ComplianceStatisticParamSummary complianceStatisticParamSummaryOfMainCompliance, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndChartToResData, ChartSummaryInfo chartSummaryInfo)
        {
            FENROBEXResponse response = null;
            if (complianceChapterAndChartToResData.Count > 1)
            {
                // A hit here skips the per-parameter search entirely, and response already holds
                // the found value.
                if (!complianceChapterAndChartToResData.TryGetValue(new ComplianceChapterAndChartCode(PrmsOfChartResEnum.AllHarmonic.ToString()), out response))
                {
                    // find line matching
                    var matchingItems = complianceChapterAndChartToResData.Where(x => x.Key.ChartCode == chartSummaryInfo.ChartTitleCode && x.Key.PrmCode == complianceStatisticParamSummaryOfMainCompliance.ParamCode);
                    // Count() runs the filter once and First() runs it again, so the first match
                    // in dictionary enumeration order is taken.
                    if (matchingItems != null && 0 < matchingItems.Count())
                    {
                        response = matchingItems.First().Value;
                    }
                }
            }
            else
            {
                // Here the lone entry's key is not compared with the chart or parameter codes.
                response = complianceChapterAndChartToResData.First().Value;
            }
            return response;
        }

        /// <summary>
        /// Emits one sub-report per event parameter whose result is in the accepted set. Events of
        /// every processed parameter are collected into totalEventsDataList for the closing summary
        /// table.
        /// </summary>
        protected void HandleEventPrmGeneric(Guid compGuid, ComplianceSummary complianceSummary, PQZTimeSpan clientUTCOffset, MasterReportBase masterReport, List<ComplianceBaseParamSummary> complianceParamSummaryList)
        {
            var totalEventsDataList = new List<EventsData>();
            // Shared across all parameters through the ref argument of LoadAllChapterEvents; once
            // any contributing parameter sets it, the overall summary table is told the count was
            // above the limit.
            var isEventCountAboveLimitForComplianceOverall = false;

            foreach (ComplianceBaseParamSummary complianceBaseParamSummary in complianceParamSummaryList)
            {
                ComplianceEventParamSummary complianceEventParamSummary = complianceBaseParamSummary as ComplianceEventParamSummary;

                bool isNeedToHandleSection = false;
                bool isNeedNewPageAfterPrmWithChart = false;
                // Results outside this list, such as Warning, Exceeded or Limited, get no section,
                // and their events are not collected for the overall summary either.
                if (complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.Event
                    || complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.Fail
                    || complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.Incomplete
                    || complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.Pass
                    || complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.MissingRequiredData
                    || complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.Error
                    || complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.Skipped)
                {
                    var eventSubReport = BuildEventSubReport();
                    // Translation key is the prefix, an underscore and ParamCode, with the display
                    // name as fallback; for example, prefix "X" and code "Dips" look up "X_Dips".
                    var paramHeader = TranslateOrSetDefault(_preTranslationStr + "_" + complianceBaseParamSummary.ParamCode, complianceBaseParamSummary.ParamDisplayName);
                    var paramDescriptionStr = GetPrmDesc(_preTranslationStr, complianceEventParamSummary, _networkNominal);
                    eventSubReport.AddComplianceParamHeader(paramHeader, paramDescriptionStr);

                    // Appends this parameter's events to the running total. This only happens when
                    // IsNeedTotalEventsTableSummary is set.
                    LoadAllChapterEvents(complianceSummary, complianceEventParamSummary, ref isEventCountAboveLimitForComplianceOverall, ref totalEventsDataList);

                    // Chart summaries are handled in list order, so the order of tables and charts
                    // in the sub-report follows ChartSummaryList.
                    for (int chartIndex = 0; chartIndex < complianceEventParamSummary.ChartSummaryList.Count; chartIndex++)
                    {
                        var chartSummaryAbs = complianceEventParamSummary.ChartSummaryList[chartIndex];
                        if (chartSummaryAbs is ChartSummaryInfo)
                        {
                            var chartSummaryInfo = chartSummaryAbs as ChartSummaryInfo;
                            // Image entries add nothing and set neither flag, so they alone cannot
                            // cause the section to be emitted.
                            if (chartSummaryInfo.ChartType != ChartTypeEnum.Image)
                            {
                                if (chartSummaryInfo.ChartType == ChartTypeEnum.EventTable)
                                {
                                    var eventsDataListForPara = new List<EventsData>();
                                    eventSubReport.AddTable(complianceEventParamSummary.EventRulesSummaryList, ref eventsDataListForPara, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.TimeRangeTable)
                                {
                                    // Picks the single-column or multi-column time-range layout.
                                    // Each layout has its own matching summary table, which is
                                    // added only when the compliance requests total event
                                    // summaries.
                                    if (!complianceEventParamSummary.IsTimeRangeTableHaveMultipleColumns())
                                    {
                                        eventSubReport.AddTimeRangeTable(complianceEventParamSummary.EventRulesSummaryList, clientUTCOffset, complianceEventParamSummary, _preTranslationStr, this);
                                        if (complianceSummary.IsNeedTotalEventsTableSummary)
                                        {
                                            eventSubReport.AddTimeRangeEventSummaryTable(complianceEventParamSummary, complianceEventParamSummary.EventRulesSummaryList, complianceSummary.MaxNumOfDetailsEvents, clientUTCOffset, _preTranslationStr, this);
                                        }
                                    }
                                    else
                                    {
                                        eventSubReport.AddTimeRangeWithSeveralColumnsTable(complianceEventParamSummary.EventRulesSummaryList, complianceEventParamSummary.EventRulesTotalSummaryInTimeRangeList, clientUTCOffset, complianceEventParamSummary, _preTranslationStr, this);
                                        if (complianceSummary.IsNeedTotalEventsTableSummary)
                                        {
                                            eventSubReport.AddTimeRangeEventTypeSummaryTable(complianceEventParamSummary, complianceEventParamSummary.EventRulesSummaryList, complianceSummary.MaxNumOfDetailsEvents, clientUTCOffset, _preTranslationStr, this);
                                        }
                                    }
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.EventTotalCountTable)
                                {
                                    // A fresh list and flag limit this table to the current
                                    // parameter's events, and the flag result is not passed on.
                                    // With the base LoadAllChapterEvents, the list stays empty
                                    // when IsNeedTotalEventsTableSummary is false.
                                    bool isEventCountAboveLimit = false;
                                    var eventDataList = new List<EventsData>();
                                    LoadAllChapterEvents(complianceSummary, complianceEventParamSummary, ref isEventCountAboveLimit, ref eventDataList);
                                    eventSubReport.AddEventSummaryTable(eventDataList, clientUTCOffset, complianceSummary.MaxNumOfDetailsEvents, false, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.NotchTable)
                                {
                                    // The notch table always flattens the events of every rule
                                    // summary directly. It ignores TimeRangeEventDataList and the
                                    // total-summary setting that LoadAllChapterEvents applies.
                                    var eventDataList = new List<EventsData>();
                                    foreach (EventBaseSummary eventBaseSummary in complianceEventParamSummary.EventRulesSummaryList)
                                    {
                                        eventDataList.AddRange(eventBaseSummary.EventDataList);
                                    }

                                    eventSubReport.AddEventNotchTable(
                                        eventDataList,
                                        clientUTCOffset,
                                        complianceSummary.MaxNumOfDetailsEvents,
                                        complianceEventParamSummary.IsEventCountAboveLimit,
                                        _preTranslationStr,
                                        this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.EventStatusBarChart)
                                {
                                    // Looks up the key built from the prefix, the chart title code
                                    // and "_Chart_Title", falling back to the raw title code.
                                    var chartTitle = TranslateOrSetDefault(_preTranslationStr + "_" + chartSummaryInfo.ChartTitleCode + "_Chart_Title", chartSummaryInfo.ChartTitleCode);

                                    var paramDuration = (complianceEventParamSummary.ParamEndTime - complianceEventParamSummary.ParamStartTime);

                                    List<TimeRangeInTicks> allTimeRangesListSorted = null; // for the event stutus chart, every for each param there is a different time range list e.g. frequency variations events on 10/100,  voltage variations events on 20/200 etc.
                                    bool hasLocationFromTrasient = false;
                                    long paramStartTime = 0;
                                    // Besides the bar cells, the call returns the sorted time
                                    // ranges and the parameter start time through out parameters,
                                    // and both go to the status bar along with the parameter's
                                    // duration.
                                    var timeRangeBarChartCells = complianceEventParamSummary.GetTimeRangeBarChartCells(complianceSummary, complianceEventParamSummary, clientUTCOffset, out allTimeRangesListSorted, out hasLocationFromTrasient, out paramStartTime);
                                    eventSubReport.AddHorizontalTimeRangeStatusBar(timeRangeBarChartCells, allTimeRangesListSorted, paramDuration, chartTitle, paramStartTime, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.Scatter_NRS_X)
                                {
                                    // The NRS scatter chart is always followed by its section
                                    // table.
                                    eventSubReport.AddNRSScatterChart(complianceEventParamSummary, chartSummaryInfo, _preTranslationStr, this);
                                    eventSubReport.AddNRSSectionTable(complianceEventParamSummary, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.Scatter_IEEE_Transient || chartSummaryInfo.ChartType == ChartTypeEnum.Scatter_IEEE_HarmInter)
                                {
                                    // Transient and harmonic/interharmonic scatter types share one
                                    // chart builder.
                                    eventSubReport.AddIEEEType12ScatterChart(complianceEventParamSummary, chartSummaryInfo, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.Scatter_IEEE_Flicker)
                                {
                                    eventSubReport.AddIEEEType3ScatterChart(complianceEventParamSummary, chartSummaryInfo, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.Scatter_ITIC_SEMI_Y)
                                {
                                    eventSubReport.AddITICScatterChart(complianceEventParamSummary, chartSummaryInfo, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.Scatter_CBEMA_Y)
                                {
                                    eventSubReport.AddCBEMAScatterChart(complianceEventParamSummary, chartSummaryInfo, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.Scatter_SEMI_Y)
                                {
                                    eventSubReport.AddSEMIScatterChart(complianceEventParamSummary, chartSummaryInfo, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.StaticTable)
                                {
                                    string title = null;
                                    // When the title code is null, the static table is added with
                                    // a null title instead of a translated one.
                                    if (chartSummaryInfo.ChartTitleCode != null)
                                    {
                                        title = TranslateOrSetDefault(_preTranslationStr + "_" + chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);
                                    }

                                    DataTable data = chartSummaryInfo.StaticTable;
                                    eventSubReport.AddStaticTable(data, chartSummaryInfo.StaticTableHeader, title, _preTranslationStr, this);
                                }

                                // flag chart is added
                                isNeedToHandleSection = true;
                                // Every non-Image chart summary sets both flags, including a type
                                // that matches none of the branches above.
                                isNeedNewPageAfterPrmWithChart = true;
                            }
                        }
                        else if (chartSummaryAbs is TxtFieldSummaryInfo)
                        {
                            // Text fields are added to the sub-report but do not set the flags, so
                            // a parameter with only text fields is never added to the master
                            // report.
                            TxtFieldSummaryInfo textSummaryInfo = chartSummaryAbs as TxtFieldSummaryInfo;
                            eventSubReport.AddTextField(textSummaryInfo, this, _preTranslationStr);
                        }
                    }

                    // Both flags are always set together, so every emitted section is followed by
                    // a page break.
                    if (isNeedToHandleSection)
                    {
                        masterReport.AddSubReprtToMasterReport(eventSubReport);

                        if (isNeedNewPageAfterPrmWithChart)
                        {
                            masterReport.AddPageBreakToMasterReport();
                        }
                    }
                }
            }

            // Add event summary table
            if (complianceSummary.IsNeedTotalEventsTableSummary)
            {
                // Runs once after all parameters and lists the events collected from every
                // accepted parameter.
                var eventSubReport = BuildEventSubReport();
                string summaryTitle = TranslateOrSetDefault(_preTranslationStr + "_EventSummary", "Event Summary");
                eventSubReport.AddComplianceParamHeader(summaryTitle, null);
                eventSubReport.AddEventSummaryTable(totalEventsDataList, clientUTCOffset, complianceSummary.MaxNumOfDetailsEvents, isEventCountAboveLimitForComplianceOverall, _preTranslationStr, this);
                masterReport.AddSubReprtToMasterReport(eventSubReport);
            }
        }

        /// <summary>
        /// Appends, and never clears, so repeated calls with the same list build up a running
        /// total. It prefers TimeRangeEventDataList when that is non-empty; otherwise it
        /// concatenates each rule summary's EventDataList. Nothing happens unless the compliance
        /// requests total event summaries.
        /// </summary>
        protected virtual void LoadAllChapterEvents(ComplianceSummary complianceSummary, ComplianceEventParamSummary complianceEventParamSummary, ref bool isEventCountAboveLimit, ref List<EventsData> eventDataList)
        {
            if (complianceSummary.IsNeedTotalEventsTableSummary)
            {
                // Remembers the list size so the code below can tell whether this call added any
                // events.
                int lastEventCount = eventDataList.Count;
                if (complianceEventParamSummary.TimeRangeEventDataList != null && 0 < complianceEventParamSummary.TimeRangeEventDataList.Count)
                {
                    eventDataList.AddRange(complianceEventParamSummary.TimeRangeEventDataList);
                }
                else
                {
                    foreach (EventBaseSummary eventBaseSummary in complianceEventParamSummary.EventRulesSummaryList)
                    {
                        eventDataList.AddRange(eventBaseSummary.EventDataList);
                    }
                }

                // The flag is raised only when this parameter contributed events and is itself
                // above the limit, and it is never reset. For example, a first parameter adding 5
                // events above the limit sets it, and a later parameter adding 0 leaves it true.
                if (lastEventCount < eventDataList.Count && complianceEventParamSummary.IsEventCountAboveLimit)
                {
                    isEventCountAboveLimit = true;
                }
            }
        }

        /// <summary>
        /// Returns the translated description chosen for ParamCode and the nominal network value,
        /// with the numbers from DescriptionData substituted in. It returns an empty string when no
        /// map is loaded, when no entry matches, or when parsing or formatting fails.
        /// </summary>
        protected string GetPrmDesc(string preTranslationStr, ComplianceBaseParamSummary complianceBaseParamSummary, float networkNominal)
        {
            PrmDescriptionCodeInfo prmDescriptionCodeInfo;
            var prmDesc = "";
            if (_complianceTypePrmsDesc != null)
            {
                prmDescriptionCodeInfo = _complianceTypePrmsDesc.FindPrmDescForNominalNetwork(complianceBaseParamSummary.ParamCode, networkNominal);
                if (prmDescriptionCodeInfo != null)
                {
                    // An untranslated description code yields an empty string, so formatting later
                    // works on empty text.
                    prmDesc = TranslateOrSetDefault(preTranslationStr + @"_" + prmDescriptionCodeInfo.DescriptionCode, "");

                    try
                    {
                        // DescriptionData holds numbers separated by '$'. Each one is parsed with
                        // the invariant culture and rewritten with the current culture. For
                        // example, "230$10" becomes {"230","10"} and fills "{0} V ± {1}%" as "230
                        // V ± 10%", while "1.5" shows as "1,5" under a comma-decimal culture.
                        string[] descriptionDataSplited = prmDescriptionCodeInfo.DescriptionData.Split('$');
                        string[] descriptionDataSplitedParsed = new string[descriptionDataSplited.Length];
                        // Split always returns at least one element, so an empty DescriptionData
                        // gives [""] and the translated text is kept without formatting. A null
                        // DescriptionData throws, and the outer catch turns that into an empty
                        // string.
                        if (descriptionDataSplited.Length != 0 && !string.IsNullOrEmpty(descriptionDataSplited[0]))// if we have paramters to set
                        {
                            for (var index = 0; index < descriptionDataSplited.Length; index++)
                            {
                                // A piece that is not a number throws FormatException, and the
                                // outer catch empties the description.
                                descriptionDataSplitedParsed[index] = float.Parse(descriptionDataSplited[index], CultureInfo.InvariantCulture).ToString();
                            }

                            try
                            {
                                prmDesc = string.Format(prmDesc, descriptionDataSplitedParsed);
                            }
                            catch (Exception e)
                            {
                                // A format failure on text containing "{0}" is rethrown, and the
                                // outer catch empties the description. Otherwise the text is kept
                                // as translated; for example, "limit {2}" with two values fails
                                // and stays unformatted.
                                if (prmDesc.Contains("{0}"))// if translation have parameter
                                {
                                    throw;
                                }
                            }
                        }
                    }
                    catch
                    {
                        prmDesc = "";
                    }
                }
            }
            return prmDesc;
        }

        /// <summary>
        /// Works like GetPrmDesc, but the configured values are substituted as given, without
        /// numeric parsing. A null footer tag yields an empty string.
        /// </summary>
        protected string GetFooterDesc(string preTranslationStr, string footerTag, string[] confVals)
        {
            var footerDescription = "";
            if (footerTag != null)
            {
                footerDescription = TranslateOrSetDefault(preTranslationStr + @"_" + footerTag, "");

                try
                {
                    // With no values, the translated text is returned as it is, and any
                    // placeholders in it stay literal.
                    if (confVals != null && confVals.Length != 0)
                    {
                        try
                        {
                            footerDescription = string.Format(footerDescription, confVals);
                        }
                        catch (Exception e)
                        {
                            if (footerDescription.Contains("{0}"))// if translation have parameter
                            {
                                throw;
                            }
                        }
                    }
                }
                catch
                {
                    footerDescription = "";
                }
            }
            return footerDescription;
        }

        /// <summary>
        /// Returns "%" when the parameter's high limit is of the percent type, and otherwise the
        /// units of the first measured parameter. The limit type comes from the presentation form
        /// of the limit for tables and the chart form for charts.
        /// </summary>
        protected string GetMsrPrmsUnitType(ComplianceStatisticParamSummary complianceStatisticParamSummary, GraphicElementEnum graphicElementEnum)
        {
            string msrPrmsUnitType;

            RuleLimitTypeEnum highLimitType = RuleLimitTypeEnum.Default;

            ComplianceStatisticRuleSummary complianceStatisticRuleSummary;
            // Uses the time-range rule list only when the statistic rule list is empty; both lists
            // must then not be empty, or First() throws.
            if (complianceStatisticParamSummary.StatisticRulesSummaryList.Count == 0)
            {
                complianceStatisticRuleSummary = complianceStatisticParamSummary.ComplianceStatisticRuleSummaryForTimeRangeList.First();
            }
            else
            {
                complianceStatisticRuleSummary = complianceStatisticParamSummary.StatisticRulesSummaryList.First();
            }

            Dictionary<MeasurementParameterBase, StatisticSummary> statisticSummaryDict = complianceStatisticRuleSummary.ParamToStatisticRes;

            // Only the first statistic entry's high limit decides the unit for the whole
            // parameter.
            FENROBEX.PowerQuality.Rules.RuleLimit ruleLimit = statisticSummaryDict.Values.First().HighLimit;
            if (ruleLimit != null)
            {
                if (graphicElementEnum == GraphicElementEnum.Table)
                {
                    ruleLimit.GetLimitForPresentation(out highLimitType);
                }
                else if (graphicElementEnum == GraphicElementEnum.Chart)
                {
                    ruleLimit.GetLimitForChart(out highLimitType);
                }
            }
            else
            {
                // Having no high limit counts as absolute, so the measurement's own units are
                // used. A graphic element other than Table or Chart leaves the type at Default,
                // which also leads to the units branch.
                highLimitType = RuleLimitTypeEnum.Absolute;
            }

            if (highLimitType == RuleLimitTypeEnum.Percent)
            {
                // unit is % for percent limit types
                msrPrmsUnitType = @"%";
            }
            else
            {
                msrPrmsUnitType = MsrPrmTranslator.GetMsrPrmUnits(statisticSummaryDict.Keys.First());
            }

            return msrPrmsUnitType;
        }

        /// <summary>
        /// Adds the measurement parameters to the set kept for this time range, creating the set
        /// the first time the range appears. Repeated calls for the same range merge their sets,
        /// and duplicates collapse.
        /// </summary>
        protected void PrepareMapBeforeBuildRecord(TimeRangeInTicks timeRangeInTicks, HashSet<MeasurementParameterBase> complianceMsrPrmSet, ref Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>> timeIntervalToMeasureSetMap)
        {
            HashSet<MeasurementParameterBase> prmsSet;
            if (!timeIntervalToMeasureSetMap.TryGetValue(timeRangeInTicks, out prmsSet))
            {
                prmsSet = new HashSet<MeasurementParameterBase>();
                timeIntervalToMeasureSetMap.Add(timeRangeInTicks, prmsSet);
            }

            prmsSet.UnionWith(complianceMsrPrmSet);
        }

        /// <summary>
        /// Prefers the color registered for the parameter in ParameterColorManager, converted
        /// channel by channel from the WPF color to a System.Drawing color. Otherwise it cycles
        /// through the series palette; with a 4-color palette, for example, seriesIndex 6 gets
        /// entry 2.
        /// </summary>
        public Color SetSeriesColor(MeasurementParameterBase msrPrm, int seriesIndex)
        {
            Color color;
            System.Windows.Media.Color? colorOfPrmInDiagram = ParameterColorManager.Instance.GetColor(msrPrm);
            if (colorOfPrmInDiagram != null)
            {
                System.Windows.Media.Color curColor = colorOfPrmInDiagram.Value;
                color = Color.FromArgb(curColor.A, curColor.R, curColor.G, curColor.B);
            }
            else
            {
                color = CustomStyles.SeriesColorArray[seriesIndex % CustomStyles.SeriesColorArray.Length];
            }

            return color;
        }

        /// <summary>
        /// Is there a feeder matching in the event
        /// </summary>
        /// <param name="curEvent"></param>
        /// <param name="feeder"></param>
        /// <param name="network"></param>
        /// <returns></returns>
        protected bool IsEventInFeederNetwork(PQEvent curEvent, uint feeder, uint network)
        {
            // When the event lists the network, it matches if it also lists the feeder, or if all
            // of its feeders are 0, which includes an empty feeder list. When the network is
            // absent, only a listed feeder counts. For example, networks {1} and feeders {0} match
            // network 1 with feeder 3, but feeders {2} do not.
            if (curEvent.Networks.Contains(network))
            {
                if (!curEvent.Feeders.Contains(feeder))
                {
                    bool isFeederUnknown = true;

                    foreach (uint feederFromEvent in curEvent.Feeders)
                    {
                        if (feederFromEvent != 0)
                        {
                            isFeederUnknown = false;
                            break;
                        }
                    }

                    if (!isFeederUnknown)
                    {
                        return false;
                    }
                }
            }
            else if (!curEvent.Feeders.Contains(feeder))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks the component for the parameter-description configuration of the given compliance
        /// code. It then parses the returned string and replaces _complianceTypePrmsDesc with the
        /// result, which GetPrmDesc reads.
        /// </summary>
        protected virtual void LoadPrmDescriptionMap(Guid compGuid, string complianceCode)
        {
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainerRequest = new ConfigurationParameterAndValueContainer();
            configurationParameterAndValueContainerRequest.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_PARM_DESC_LOCATION_CONFIG, complianceCode);

            OperationRequestRecord operationRequestRecord = new OperationRequestRecord(compGuid, OperationType.GetComponentConfigurationResult, configurationParameterAndValueContainerRequest);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(operationRequestRecord);
            var strRequest = PQZxmlWriter.WriteMessage(request, true);
            // The serialized request goes through _xmlRequest, and its reply is parsed back. Only
            // record 0 of the reply is used below.
            FENROBEXResponse responseMsg = PQZxmlReader.ReadMessage(_xmlRequest(strRequest)) as FENROBEXResponse;

            OperationResponseRecord responseRecord = responseMsg.GetRecord(0) as OperationResponseRecord;
            string complianceData = responseRecord.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.COMPLIANCE_PARM_DESC_LOCATION_RESULT_CONFIG);

            ComplianceTypePrmsDesc compPrmDescriptions = PowerQualityUtility.ParseCompliancePrmsDescriptions(complianceData);

            _complianceTypePrmsDesc = compPrmDescriptions;
        }

        /// <summary>
        /// Lists the result types for which a statistic table is shown. Unlike the event handling
        /// above, Skipped is excluded here, while Warning, Exceeded and Limited are included.
        /// </summary>
        protected virtual bool IsNeedToShowTableByResult(ComplianceStatisticParamSummary complianceStatisticParamSummary)
        {
            if (complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.Event
                || complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.Fail
                || complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.Warning
                || complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.Incomplete
                || complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.MissingRequiredData
                || complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.Pass
                || complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.Error
                || complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.Exceeded
                || complianceStatisticParamSummary.ComplianceResultType == ComplianceResultEnum.Limited)
            {
                return true;
            }

            return false;
        }

        /* Virtual interface */
        protected virtual TaskStateCode RequestComplianceData(Guid componentPhysicalName, ConfigurationParameterAndValueContainer configurationRequest, OperationType operationType, out OperationResponseRecord responseRecordManyCompliance)
        {
            // Sends one request record and maps the reply to a task state.
            OperationRequestRecord operationRequestRecordCompliance = new OperationRequestRecord(componentPhysicalName, operationType, configurationRequest);
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(operationRequestRecordCompliance);
            var strRequest = PQZxmlWriter.WriteMessage(request, true);

            FENROBEXResponse responseMsg = PQZxmlReader.ReadMessage(_xmlRequest(strRequest)) as FENROBEXResponse;
            responseRecordManyCompliance = responseMsg.GetRecord(0) as OperationResponseRecord;
            // A missing record is checked first. Next comes the stop flag, so a stop request
            // outranks any status the server returned. Any status not listed below counts as
            // success, and the out record is still assigned on every error path.
            if (responseRecordManyCompliance == null)
            {
                return TaskStateCode.ServerNoDataError;
            }
            else if (_stopTask)
            {
                return TaskStateCode.Stopped;
            }
            else if (responseRecordManyCompliance.Status == PQZStatus.UKNOWN_OBJECT_ID)
            {
                return TaskStateCode.ObjectNotExistOnServerError;
            }
            else if (responseRecordManyCompliance.Status == PQZStatus.NO_DATA)
            {
                return TaskStateCode.NoDataAvailbleForSpecifiedTimeError;
            }
            else if (responseRecordManyCompliance.Status == PQZStatus.LICENSE_NOT_SUPPORT_REQUEST)
            {
                return TaskStateCode.ServerLicenseError;
            }
            else if (responseRecordManyCompliance.Status == PQZStatus.UNEXPECTED)
            {
                return TaskStateCode.ComponentUnhandeledError;
            }

            return TaskStateCode.FinishedSuccessfully;
        }

        protected virtual MasterReportBase HandleMasterReport(PQZTimeSpan clientUTCOffset, string complianceTypeStr, string[] confVals, ComplianceParametersSelection complianceParametersSelection, ComplianceSummary complianceSummaryAllTimeRangeMain, string componentVirualName, string feederName, string componentUnitType, string userImageURL)
        {
            // The vendor picture call creates the master report, so it must come first; the header
            // and then the page info are added to that report.
            var masterReport = AddVendorPicture(complianceSummaryAllTimeRangeMain, complianceTypeStr, userImageURL);
            var reportVersion = GetReportVersion();
            masterReport.AddComplianceHeader(complianceSummaryAllTimeRangeMain, clientUTCOffset, componentVirualName, feederName, componentUnitType, complianceParametersSelection, reportVersion, _preTranslationStr, this, true);
            if (!complianceSummaryAllTimeRangeMain.AdditionalReportInfo.IsOmitReportFooter)
            {
                masterReport.AddCompliancePageInfo(complianceSummaryAllTimeRangeMain.ComplianceName, complianceSummaryAllTimeRangeMain.AdditionalReportInfo.FooterTag, confVals, _preTranslationStr, this);
            }
            return masterReport;
        }


        protected virtual MasterReportBase HandleMasterReportForPQSummaryWindows( PQZTimeSpan clientUTCOffset, string complianceTypeStr, ComplianceParametersSelection complianceParametersSelection, List<ComplianceSummary> complianceSummaryAllTimeRangeList, string componentVirualName, string feederName, string componentUnitType, string userImageURL, Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary = null, Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null, bool isInLandscape = false)
        {
            bool reportInLandscape = false;
            // Landscape is used only when more than one component/feeder name is given and all
            // feeders share one file. The isInLandscape argument goes separately to the header and
            // does not affect this choice.
            if (compFeederToVirtualName != null && compFeederToVirtualName.Count > 1 && _filePerComponentSetting == FilePerComponentSettingEnum.FilePerComponentAllFeedersTogether)
            {
                reportInLandscape = true;
            }

            // The list must not be empty, because its first summary supplies both the vendor
            // picture and the compliance name used for the page info.
            var masterReport = AddVendorPicture(complianceSummaryAllTimeRangeList[0], complianceTypeStr, userImageURL, reportInLandscape);
            var reportVersion = GetReportVersion();
            masterReport.AddComplianceHeaderForPQSummaryReport(complianceSummaryAllTimeRangeList, clientUTCOffset, componentVirualName, feederName, componentUnitType, complianceParametersSelection, reportVersion, _preTranslationStr, this, false, compFeederToComplianceSummary, compFeederToVirtualName, isInLandscape);
            // Unlike HandleMasterReport, this call passes no footer tag or configured values, and
            // no footer omission setting is checked.
            masterReport.AddCompliancePageInfo(complianceSummaryAllTimeRangeList[0].ComplianceName, null, null, _preTranslationStr, this);
            return masterReport;
        }
    }
}
