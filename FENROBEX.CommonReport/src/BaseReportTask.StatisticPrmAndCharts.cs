/*
 * Builds the per-parameter statistic section of a compliance report and the master report that
 * holds it. HandleStatisticPrmCommon takes one chapter index into the main summary's
 * ParamsSummaryList. When an observation period exists it adds tables only. Otherwise it adds one
 * table per compliance time range and then calls AddChartsToReport. AddChartsToReport walks
 * InfoForChartList and, by ChartType, picks data from parallel CompliancePrmChartInfo entries and
 * responses keyed by chapter and chart code. The failed-harmonic trend fetches its own data from
 * the server. Shared state read here includes _networkNominal, _preTranslationStr and
 * DIGITS_AFTER_POINT_LIMIT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using DevExpress.XtraCharts;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.CommonReport.Enums;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Data.Events;
using FENROBEX.CommonTask;

namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Base class for check tasks
    /// </summary>
    public abstract partial class BaseReportTask : BaseTask
    {
        /// <summary>
        /// Changes the MSR PRM sync.
        /// </summary>
        /// <param name="timeRangeInTicks">The time range in ticks.</param>
        /// <param name="numOfPointsInChart">The number of points in chart.</param>
        /// <param name="compliancePrmMsrPrmSet">The compliance PRM MSR PRM set.</param>
        protected void ChangeMsrPrmSync(TimeRangeInTicks timeRangeInTicks, int numOfPointsInChart, ref HashSet<MeasurementParameterBase> compliancePrmMsrPrmSet)
        {
            // The interval is worked out from the whole time range and the wanted number of chart
            // points, so a longer range or fewer points gives a coarser interval for every
            // parameter alike.
            var newInterval = timeRangeInTicks.TimeIntervalOfMsrPrm(numOfPointsInChart);
            // Each parameter gets its own new SyncInterval built from the same interval value. The
            // set is passed by ref, but only its elements are changed; the set reference is never
            // reassigned.
            foreach (var prm in compliancePrmMsrPrmSet)
            {
                prm.SyncInterval = new SyncInterval(newInterval);
            }
        }

        /// <summary>
        /// Handles the master report and attaches the vendor picture to it.
        /// </summary>
        /// <param name="complianceSummaryAllTimeRangeMain">The result for the overall compliance for all the compliance time ranges.</param>
        /// <param name="complianceTypeStr">The name of the compliance, used to build the path for the compliance image.</param>
        /// <param name="userImageURL">The user URL chosen for the image to be attached to the report.</param>
        /// <param name="reportInLandscape">if set to <c>true</c> means that the report needs to be in landscape view.</param>
        /// <returns>MasterReportBase which has the attached to the report image.</returns>
        protected MasterReportBase HandleMasterPrmCommonVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain, string complianceTypeStr, string userImageURL, bool reportInLandscape = false)
        {
            // Orientation is chosen once, when the master report is built. The picture or the
            // smaller margin below is applied to that same object before it is returned.
            var masterReport = BuildMasterReport(reportInLandscape);

            if (!complianceSummaryAllTimeRangeMain.AdditionalReportInfo.IsOmitReportImage)
            {
                masterReport.AddComplianceAndVendorPicture(complianceSummaryAllTimeRangeMain.ComplianceName, complianceTypeStr, userImageURL);
            }
            else
            {
                //shrink the top margin the title height (40f) so that the report does not contain the title at all times (if selected to omit the title of the report)
                masterReport.TopMargin.HeightF = 40f;
            }

            // The picture and the margin are mutually exclusive. A report either gets the
            // compliance and vendor picture or has its top margin set to 40, never both.
            return masterReport;
        }

        /// <summary>
        /// Handles the result of the PRM without differntiation between the compliance which requested to display the report (Mains/Regional)
        /// </summary>
        /// <param name="clientUTCOffset">The UTC offset of the client machine PQZTimeSpan</param>
        /// <param name="componentPhysicalName">The component physical name GUID</param>
        /// <param name="complianceSummaryAllTimeRangeMain">The compliance result summary of all the time ranges when the compliance was executed.</param>
        /// <param name="complianceSummaryAllTimeRangeList">The list of all the compliance time ranges.</param>
        /// <param name="complianceParamNameToPrmData">A dictionary of compliance prm code to the data of it to present in the report.</param>
        /// <param name="resComplianceData">A dictionary which matches all the charts to the data (for presenting in the report)</param>
        /// <param name="complianceChapterAndStatisticChartToResData">The compliance chapter and the statistic chart title code to response object (dictionary).</param>
        /// <param name="resComplianceScatterData">The response of all scatter data charts.</param>
        /// <param name="complianceChapterNum">The number (index) of the chapter (prm) to handle and present in the report.</param>
        /// <param name="preTranslationStr">The pre translated string of the main compliance result name.</param>
        /// <param name="isShowPercentageInResult">if set to <c>true</c> [is show percentage in result].</param>
        /// <returns>Returns the correct result for all the PRM: Allways result or failed result only for the current PRM.</returns>
        protected StatisticParamReportBase HandleStatisticPrmCommon(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, ComplianceSummary complianceSummaryAllTimeRangeMain, List<ComplianceSummary> complianceSummaryAllTimeRangeList,
                                                                    Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
                                                                    Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData,
                                                                    Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData,
                                                                    FENROBEXResponse resComplianceScatterData, int complianceChapterNum, string preTranslationStr,
                                                                    bool isShowPercentageInResult = true)
        {
            // The entry at complianceChapterNum must exist and must be a
            // ComplianceStatisticParamSummary. With the as cast, any other type yields null, which
            // the next check then dereferences.
            var complianceStatisticParamSummaryOfMainCompliance = complianceSummaryAllTimeRangeMain.ParamsSummaryList[complianceChapterNum] as ComplianceStatisticParamSummary;

            //check that we have summary
            if (complianceStatisticParamSummaryOfMainCompliance.StatisticRulesSummaryList == null && complianceStatisticParamSummaryOfMainCompliance.SyncIntervalToComplianceTimeRangeMap == null)
            {
                //IsAlwaysResult or Status.disabled do not have results, so do nothing.
                return null;
            }

            // Building happens only after the summary check, so a disabled or always-result
            // parameter produces no sub-report and the caller receives null.
            var statisticParamReport = BuildStatisticSubReport();

            var showingResultCondition = complianceStatisticParamSummaryOfMainCompliance.ShowingResultCondition;
            //get the param name for printing in the report
            var prmNameStr = TranslateOrSetDefault(preTranslationStr + "_" + complianceStatisticParamSummaryOfMainCompliance.ParamCode, complianceStatisticParamSummaryOfMainCompliance.ParamDisplayName);
            //Compose prm name and prm desc
            var prmDescStr = GetPrmDesc(preTranslationStr, complianceStatisticParamSummaryOfMainCompliance, _networkNominal);
            // The name's translation key is preTranslationStr, an underscore and ParamCode, with
            // ParamDisplayName as the fallback. For example, "PQ" and "Freq" give the key
            // "PQ_Freq". The description comes from GetPrmDesc using the network nominal.
            statisticParamReport.AddComplianceParamHeader(prmNameStr, prmDescStr);

            //if not of regional type - only then we need to present all the tables and there will be only one value of SyncIntervalToComplianceTimeRangeMap
            if (complianceStatisticParamSummaryOfMainCompliance.IsObservationPeriodExist)
            {
                // With an observation period, tables are added only when IsNeedToShowTableByResult
                // allows it. This branch never adds charts.
                if (IsNeedToShowTableByResult(complianceStatisticParamSummaryOfMainCompliance))
                {
                    // Only the first entry of SyncIntervalToComplianceTimeRangeMap is used. First
                    // throws on an empty map, so the map must hold at least one entry here. Item1
                    // is the start tick and Item2 the end tick of the range that is printed.
                    var firstCompliancePrmOrComplianceTimeRange = complianceStatisticParamSummaryOfMainCompliance.SyncIntervalToComplianceTimeRangeMap.First().Value;
                    var prmStartTicks = firstCompliancePrmOrComplianceTimeRange.Item1;
                    var prmEndTicks = firstCompliancePrmOrComplianceTimeRange.Item2;
                    if (complianceStatisticParamSummaryOfMainCompliance.IsCompliancePrmHaveTable())
                    {
                        var dataFormat = GetMsrPrmsUnitType(complianceStatisticParamSummaryOfMainCompliance, GraphicElementEnum.Table);
                        // The flag starts true and becomes false once a summary table is added.
                        // The date and time are therefore passed as shown to the first table
                        // printed only, and the time-range tables that follow get false.
                        var showTimeAndDateOnTable = true;
                        if (!complianceStatisticParamSummaryOfMainCompliance.IsCompliancePrmOfHarmonicType())
                        {
                            // A summary table needs both IsShowSummaryTable and a non-null
                            // ComplianceStatisticRuleSummaryForTimeRangeList. If either is
                            // missing, the time-range tables below are printed with date and time
                            // instead.
                            if (complianceStatisticParamSummaryOfMainCompliance.IsShowSummaryTable && complianceStatisticParamSummaryOfMainCompliance.ComplianceStatisticRuleSummaryForTimeRangeList != null)
                            {
                                // This call, like the other observation-period calls, passes the
                                // _preTranslationStr field rather than the preTranslationStr
                                // parameter used in the map branch below.
                                statisticParamReport.AddTable(prmStartTicks, prmEndTicks, clientUTCOffset,
                                                              complianceStatisticParamSummaryOfMainCompliance.ComplianceStatisticRuleSummaryForTimeRangeList, dataFormat,
                                                              complianceStatisticParamSummaryOfMainCompliance,
                                                              showTimeAndDateOnTable, DIGITS_AFTER_POINT_LIMIT, _preTranslationStr, this, isShowPercentageInResult);
                                showTimeAndDateOnTable = false;
                            }

                            // Per-range tables for the regular path are built from
                            // StatisticRulesSummaryList together with the compliance topology of
                            // the main summary.
                            statisticParamReport.AddPrmTimeRangeTables(prmStartTicks, prmEndTicks, clientUTCOffset,
                                                                       complianceStatisticParamSummaryOfMainCompliance.StatisticRulesSummaryList, dataFormat,
                                                                       complianceSummaryAllTimeRangeMain.ComplianceTopology, DIGITS_AFTER_POINT_LIMIT,
                                                                       showTimeAndDateOnTable, _preTranslationStr, this);
                        }
                        else
                        {
                            // The harmonic path uses the same summary-table condition and the same
                            // date/time hand-over as the regular path, but through
                            // AddHarmonicTable.
                            if (complianceStatisticParamSummaryOfMainCompliance.IsShowSummaryTable && complianceStatisticParamSummaryOfMainCompliance.ComplianceStatisticRuleSummaryForTimeRangeList != null)
                            {
                                statisticParamReport.AddHarmonicTable(prmStartTicks, prmEndTicks, clientUTCOffset,
                                                                      complianceStatisticParamSummaryOfMainCompliance.ComplianceStatisticRuleSummaryForTimeRangeList, dataFormat,
                                                                      complianceSummaryAllTimeRangeMain.ComplianceTopology, DIGITS_AFTER_POINT_LIMIT,
                                                                      showTimeAndDateOnTable, _preTranslationStr, this);
                                showTimeAndDateOnTable = false;
                            }
                            var isShowTrendForDailyFailedHarmonic = complianceStatisticParamSummaryOfMainCompliance.IsShowTrendForDailyFailedHarmonic;
                            // Beyond what the regular time-range tables get, the harmonic tables
                            // also receive the component id, AdditionalReportInfo and the daily
                            // failed-harmonic trend flag.
                            statisticParamReport.AddHarmonicStatisticTimeRangeTables(prmStartTicks, prmEndTicks, clientUTCOffset, componentPhysicalName,
                                                                                     complianceStatisticParamSummaryOfMainCompliance.StatisticRulesSummaryList,
                                                                                     isShowTrendForDailyFailedHarmonic, dataFormat, complianceSummaryAllTimeRangeMain.ComplianceTopology,
                                                                                     complianceSummaryAllTimeRangeMain.AdditionalReportInfo,
                                                                                     DIGITS_AFTER_POINT_LIMIT, showTimeAndDateOnTable, _preTranslationStr, this);
                        }
                    }
                }
            }
            else // building the result for map
            {

                // Without an observation period, each compliance time range in the list may add
                // its own table. All of them are read at the same chapter index, so every
                // ParamsSummaryList must keep its parameters in the same order as the main
                // summary.
                for (var complianceTimeRangeListInd = 0; complianceTimeRangeListInd < complianceSummaryAllTimeRangeList.Count; complianceTimeRangeListInd++)
                {
                    var complianceSummaryEveryTimeRangeSpecific = complianceSummaryAllTimeRangeList[complianceTimeRangeListInd];
                    // The entry must again be a ComplianceStatisticParamSummary for this chapter
                    // in every time range.
                    var complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance = complianceSummaryEveryTimeRangeSpecific.ParamsSummaryList[complianceChapterNum] as ComplianceStatisticParamSummary;
                    // Only the eight result values listed here produce a table. A time range whose
                    // result is any other ComplianceResultEnum value is skipped without adding
                    // anything.
                    if (complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.ComplianceResultType == ComplianceResultEnum.Fail ||
                        complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.ComplianceResultType == ComplianceResultEnum.AlertMarginalLow ||
                        complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.ComplianceResultType == ComplianceResultEnum.NoData ||
                        complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.ComplianceResultType == ComplianceResultEnum.NONE ||
                        complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.ComplianceResultType == ComplianceResultEnum.Pass ||
                        complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.ComplianceResultType == ComplianceResultEnum.ObservationRangeToSmallToCalculateCompliance ||
                        complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.ComplianceResultType == ComplianceResultEnum.Warning ||
                        complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.ComplianceResultType == ComplianceResultEnum.AlertMarginalBoth)
                    {
                        //this fetching for a specific parameter of a compliance of a compliance time range
                        var firstCompliancePrmOrComplianceTimeRange = complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.SyncIntervalToComplianceTimeRangeMap.First().Value;
                        // Each time range reads the first entry of its own map, so each printed
                        // table carries the start and end ticks of its own range.
                        var prmStartTicks = firstCompliancePrmOrComplianceTimeRange.Item1;
                        var prmEndTicks = firstCompliancePrmOrComplianceTimeRange.Item2;
                        // The choice between a harmonic and a regular table is made per time
                        // range, from that range's own summary.
                        if (complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.IsCompliancePrmOfHarmonicType())
                        {
                            if (complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.IsCompliancePrmHaveTable())
                            {
                                var dataFormat = GetMsrPrmsUnitType(complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance, GraphicElementEnum.Table);
                                // true is passed for date and time on every table here, because
                                // each table stands for a different time range. The rule list
                                // passed is StatisticRulesSummaryList, not a summary list.
                                statisticParamReport.AddHarmonicTable(prmStartTicks, prmEndTicks, clientUTCOffset,
                                                                      complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.StatisticRulesSummaryList, dataFormat,
                                                                      complianceSummaryEveryTimeRangeSpecific.ComplianceTopology, DIGITS_AFTER_POINT_LIMIT, true, preTranslationStr, this);
                            }
                        }
                        else
                        {
                            if (complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.IsCompliancePrmHaveTable())
                            {
                                var dataFormat = GetMsrPrmsUnitType(complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance, GraphicElementEnum.Table);
                                // Unlike the observation-period path, the percentage flag from the
                                // caller is passed through together with the per-range summary.
                                statisticParamReport.AddTable(prmStartTicks, prmEndTicks, clientUTCOffset,
                                                              complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance.StatisticRulesSummaryList, dataFormat, complianceStatisticParamSummaryEveryTimeRangeOfCurrentCompliance,
                                                              true, DIGITS_AFTER_POINT_LIMIT, preTranslationStr, this, isShowPercentageInResult);
                            }
                        }
                    }
                }

                // Charts are added after all per-range tables, and only in this branch. They use
                // the main summary, not the per-range summaries.
                AddChartsToReport(clientUTCOffset, componentPhysicalName, statisticParamReport, complianceStatisticParamSummaryOfMainCompliance, 
                    complianceSummaryAllTimeRangeMain, complianceParamNameToPrmData, resComplianceData, 
                    complianceChapterAndStatisticChartToResData, resComplianceScatterData, preTranslationStr);
            }

            // The sub-report is returned even when no table or chart was added, as long as the
            // summary check above passed.
            return statisticParamReport;
        }

        /// <summary>
        /// Adds the charts to report.
        /// </summary>
        /// <param name="clientUTCOffset">The client UTC offset.</param>
        /// <param name="componentPhysicalName">Name of the component physical.</param>
        /// <param name="statisticParamReport">The statistic parameter report.</param>
        /// <param name="complianceStatisticParamSummaryOfMainCompliance">The compliance statistic parameter summary of main compliance.</param>
        /// <param name="complianceSummaryAllTimeRangeMain">The compliance summary all time range main.</param>
        /// <param name="complianceParamNameToPrmData">The compliance parameter name to PRM data.</param>
        /// <param name="complianceChapterAndChartToResData">The compliance chapter and chart to response data.</param>
        /// <param name="complianceChapterAndStatisticChartToResData">The compliance chapter and statistic chart to response data.</param>
        /// <param name="resComplianceScatterData">The response compliance scatter data.</param>
        /// <param name="preTranslationStr">The pre translation string.</param>
        protected virtual void AddChartsToReport(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, StatisticParamReportBase statisticParamReport, ComplianceStatisticParamSummary complianceStatisticParamSummaryOfMainCompliance, ComplianceSummary complianceSummaryAllTimeRangeMain, Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndChartToResData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData, FENROBEXResponse resComplianceScatterData, string preTranslationStr)
        {
            //1. for every compliance param we can have several charts.
            var multipleChartToDisplayForPrm = false;
            // Only ChartSummaryInfo entries are counted. For example, a list with one
            // ChartSummaryInfo and one TxtFieldSummaryInfo gives a count of 1, so the
            // multiple-chart flag stays false.
            var countChartsForParam = 0;
            //if we have two charts to display then we put headers to inform which chart we display.
            foreach (var uiElementToPresent in complianceStatisticParamSummaryOfMainCompliance.InfoForChartList)
            {
                if ((uiElementToPresent as ChartSummaryInfo) != null)
                {
                    countChartsForParam++;
                }
            }
            if (1 < countChartsForParam)
            {
                //if more than one (HarmonicCompliancePrmSummaryInfo can be one of the charts) we display individual headers per chart
                multipleChartToDisplayForPrm = true;
            }

            // FlaggedEventsIDs are passed to BuildDataTable for the spectrum chart only. The
            // failed-harmonic trend passes null instead.
            var startEndTimesList = complianceSummaryAllTimeRangeMain.FlaggedEventsIDs;

            List<CompliancePrmChartInfo> complianceExceptionInfoList;
            // If the parameter code has no entry, the list stays null and nothing is added at all,
            // not even text fields or static tables.
            complianceParamNameToPrmData.TryGetValue(complianceStatisticParamSummaryOfMainCompliance.ParamCode, out complianceExceptionInfoList);
            if (complianceExceptionInfoList != null)
            {
                // The index i is used in both InfoForChartList and complianceExceptionInfoList, so
                // the two lists are parallel. Entry i of the data list must be of the class that
                // the chart type at i casts to, or the cast throws. Text-field entries still take
                // up positions.
                for (var i = 0; i < complianceStatisticParamSummaryOfMainCompliance.InfoForChartList.Count; i++)
                {
                    var uiElementToPresent = complianceStatisticParamSummaryOfMainCompliance.InfoForChartList[i];
                    if (uiElementToPresent is ChartSummaryInfo)
                    {
                        var chartInfoForPresent = uiElementToPresent as ChartSummaryInfo;
                        // Each element is dispatched on ChartType. A ChartSummaryInfo whose type
                        // matches none of the five branches adds nothing.
                        if (chartInfoForPresent.ChartType == ChartTypeEnum.SpectrumBarChart)
                        {
                            if (complianceStatisticParamSummaryOfMainCompliance.IsCompliancePrmHaveChart())
                            {
                                var complianceRegularPrmData = (ComplianceRegularPrmData)complianceExceptionInfoList[i];

                                // A spectrum chart is skipped entirely when the main result is
                                // NoData.
                                if (complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType != ComplianceResultEnum.NoData)
                                {
                                    var isShowPercentageInResult = false;
                                    // Units come from the first measurement parameter only. When
                                    // they equal the Hz description, the chart shows percentages;
                                    // for any other unit it does not.
                                    var dataFormat = MsrPrmTranslator.GetMsrPrmUnits(complianceRegularPrmData.MsrPrmSet.First());
                                    if (dataFormat == EnumHelper.Description(UnitsEnum.Hz))
                                    {
                                        isShowPercentageInResult = true;
                                    }

                                    var firstCompliancePrmOrComplianceTimeRange = complianceStatisticParamSummaryOfMainCompliance.SyncIntervalToComplianceTimeRangeMap.First().Value;
                                    var prmStartTicks = firstCompliancePrmOrComplianceTimeRange.Item1;
                                    var prmEndTicks = firstCompliancePrmOrComplianceTimeRange.Item2;
                                    // This starts as false and is overwritten through
                                    // BuildDataTable's last out argument before being handed to
                                    // AddChart.
                                    var isCompliancePrmOfDailyType = false;

                                    // The response is chosen by GetChartCorrectResponse: the
                                    // AllRegular entry or the parameter's own entry when there are
                                    // several, otherwise the single entry.
                                    var responseToUse = GetChartCorrectResponse(complianceStatisticParamSummaryOfMainCompliance, complianceChapterAndChartToResData);
                                    //build the data table for the IChart presentation
                                    float while_out_prmMax;
                                    float while_out_prmMin;
                                    float while_out_prmAvg;
                                    List<string> while_out_seriesDisplayNames;
                                    List<Color> while_out_colorForSeries;
                                    // Besides the table, BuildDataTable returns the series names
                                    // and colors and the average, minimum and maximum, which
                                    // AddChart uses for drawing. The final false here differs from
                                    // the true passed by the trend call below.
                                    var dataTable = BuildDataTable(prmStartTicks, prmEndTicks, clientUTCOffset, responseToUse, complianceRegularPrmData, dataFormat, complianceRegularPrmData.MsrPrmSet, isShowPercentageInResult, startEndTimesList, out while_out_colorForSeries, out while_out_seriesDisplayNames, out while_out_prmAvg, out while_out_prmMin, out while_out_prmMax, out isCompliancePrmOfDailyType, false);
                                    // Chart titles use the same key pattern as parameter names,
                                    // with ChartTitleCode as the fallback text.
                                    var chartTitle = TranslateOrSetDefault(preTranslationStr + "_" + chartInfoForPresent.ChartTitleCode, chartInfoForPresent.ChartTitleCode);
                                    statisticParamReport.AddChart(dataTable, chartInfoForPresent, complianceRegularPrmData, while_out_seriesDisplayNames, while_out_colorForSeries, chartTitle, dataFormat, while_out_prmAvg, while_out_prmMin, while_out_prmMax, isShowPercentageInResult, multipleChartToDisplayForPrm, 
                                        complianceSummaryAllTimeRangeMain.AdditionalReportInfo, this, preTranslationStr, isCompliancePrmOfDailyType);
                                }
                            }
                        }
                        else if (chartInfoForPresent.ChartType == ChartTypeEnum.HarmonicBarChart)
                        {
                            if (complianceStatisticParamSummaryOfMainCompliance.IsCompliancePrmHaveChart())
                            {
                                var complianceHarmonicPrmData = (ComplianceHarmonicPrmData)complianceExceptionInfoList[i];

                                // With a NoData result the harmonic chart is still drawn, but only
                                // if the first harmonic's rule list is non-null and its first
                                // rule's HighLimit is not NaN. Otherwise the loop moves on to the
                                // next element.
                                if (complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType == ComplianceResultEnum.NoData)
                                {
                                    var harmonicNumToRuleMapKv = complianceHarmonicPrmData.HarmonicNumToRuleMap.First();
                                    if (harmonicNumToRuleMapKv.Value == null)
                                    {
                                        continue;
                                    }

                                    harmonicNumToRuleMapKv = complianceHarmonicPrmData.HarmonicNumToRuleMap.First();
                                    // First on the rule list requires it to be non-empty. A NaN
                                    // high limit means the chart and the trend below are both
                                    // skipped for this element.
                                    if (float.IsNaN(harmonicNumToRuleMapKv.Value.First().HighLimit))
                                    {
                                        continue;
                                    }
                                }

                                // Units are taken from the first measurement parameter of the
                                // harmonic data and are reused for the trend chart below.
                                var dataFormat = MsrPrmTranslator.GetMsrPrmUnits(complianceHarmonicPrmData.MsrPrmSet.First());

                                var firstCompliancePrmOrComplianceTimeRange = complianceStatisticParamSummaryOfMainCompliance.SyncIntervalToComplianceTimeRangeMap.First().Value;
                                var prmStartTicks = firstCompliancePrmOrComplianceTimeRange.Item1;
                                var prmEndTicks = firstCompliancePrmOrComplianceTimeRange.Item2;
                                List<string> while_out_seriesDisplayNames;
                                List<Color> while_out_colorForSeries;

                                // The as cast yields null unless the chart info is a
                                // StatisticChartSummaryInfo, and its HarmonicChartMinMaxType is
                                // read below. Harmonic chart entries must therefore be of that
                                // type.
                                var chartInfoForPresentForcedToSpecificHarmonicType = chartInfoForPresent as StatisticChartSummaryInfo;
                                var responseToUse = GetChartCorrectSpectrumResponse(complianceStatisticParamSummaryOfMainCompliance, complianceChapterAndChartToResData, chartInfoForPresent);

                                // The result maps an argument key to its own data table. One set
                                // of series names and colors is shared by all tables in the map.
                                var dataTableByMapToSeveralDataTables = BuildSortedHarmonicDataTable(prmStartTicks, prmEndTicks, responseToUse, complianceHarmonicPrmData, complianceSummaryAllTimeRangeMain, complianceStatisticParamSummaryOfMainCompliance, chartInfoForPresentForcedToSpecificHarmonicType.HarmonicChartMinMaxType,
                                                                                                 out while_out_colorForSeries, out while_out_seriesDisplayNames);

                                var chartTitle = TranslateOrSetDefault(preTranslationStr + "_" + chartInfoForPresent.ChartTitleCode, chartInfoForPresent.ChartTitleCode);
                                //there are several Arguments keys that match to different List<string> with serial names
                                if (1 < dataTableByMapToSeveralDataTables.Count)
                                {
                                    // Setting the flag here also keeps it true for every later
                                    // element in the loop, since the variable is shared across
                                    // iterations.
                                    multipleChartToDisplayForPrm = true;
                                }

                                foreach (var one in dataTableByMapToSeveralDataTables)
                                {
                                    // -1 marks a single chart with no specific key. When the flag
                                    // is set, the title is replaced by the key with a percent
                                    // sign, so key 5 gives " 5% ". This also happens when the flag
                                    // was already set by the chart count.
                                    var currentArgumentKey = -1f;
                                    if (multipleChartToDisplayForPrm)
                                    {
                                        currentArgumentKey = one.Key;
                                        chartTitle = string.Format(" {0}% ", one.Key);
                                    }

                                    statisticParamReport.AddHarmonicChart(one.Value, complianceHarmonicPrmData, while_out_seriesDisplayNames, while_out_colorForSeries, currentArgumentKey, chartTitle, dataFormat, multipleChartToDisplayForPrm, complianceSummaryAllTimeRangeMain.ComplianceTopology);
                                }

                                //add the chart with trend of failed harmonic for a compliance in all the compliance time range!
                                if (complianceStatisticParamSummaryOfMainCompliance.IsShowTrendForFailedHarmonicInAllComplianceTimeRnage
                                    && (complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType == ComplianceResultEnum.Fail ||
                                        complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType == ComplianceResultEnum.AlertMarginalBoth))
                                {
                                    //go over all the params and check that Fail or AlertMarginal
                                    var failedOrAlertParamSet = new HashSet<MeasurementParameterBase>(); // because sometimes we will have P, Q and S for the same harmonic
                                    // Every parameter that failed or alerted in any rule gives two
                                    // entries, a magnitude one and an angle one. The HashSet keeps
                                    // each equal parameter only once.
                                    foreach (var one in complianceStatisticParamSummaryOfMainCompliance.StatisticRulesSummaryList)
                                    {
                                        foreach (var keyValue in one.ParamToStatisticRes)
                                        {
                                            if (keyValue.Value.Result == ComplianceResultEnum.Fail || keyValue.Value.Result == ComplianceResultEnum.AlertMarginalBoth)
                                            {
                                                // Clones are changed so the keys of
                                                // ParamToStatisticRes keep their own Quantity.
                                                var magnitudeProp = (MeasurementParameterBase)keyValue.Key.Clone();
                                                magnitudeProp.Quantity = QuantityEnum.
                                                                                    Magnitude;
                                                failedOrAlertParamSet.Add(magnitudeProp);
                                                var phaseProp = (MeasurementParameterBase)keyValue.Key.Clone();
                                                phaseProp.Quantity = QuantityEnum.Angle;
                                                failedOrAlertParamSet.Add(phaseProp);
                                            }
                                        }
                                    }

                                    if (0 < failedOrAlertParamSet.Count)
                                    {
                                        var failedHarmonics = failedOrAlertParamSet.ToList();
                                        // The parameters are sorted with SortHarmonicForTrend
                                        // before being put into the request, so they go out in
                                        // that order.
                                        failedHarmonics.Sort(new SortHarmonicForTrend());

                                        // The request covers the same start and end ticks as the
                                        // harmonic chart and uses the client offset in TelroLor
                                        // ticks.
                                        var getBaseDataRecord = new GetBaseDataRecord(componentPhysicalName, prmStartTicks, prmEndTicks, failedHarmonics, CalculationTypeEnum.AUTOMATIC,
                                                                                      0, clientUTCOffset.TicksTelroLor, null, false, null, false, false,
                                                                                      default(FlaggingApproachEnum), true);
                                        var requestMessage = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                                        requestMessage.AddRecord(getBaseDataRecord);

                                        // This is a server round trip made while the report is
                                        // built, and its response feeds the trend table directly.
                                        var communicationResMsg = RequestBinaryFromServer(requestMessage);
                                        var fenrobexResponse = communicationResMsg;

                                        float while_out_prmMax; // here we do not care about it
                                        float while_out_prmMin; // here we do not care about it
                                        float while_out_prmAvg; // here we do not care about it
                                        bool while_out_isPercentage; // here we do not care about it
                                        var isMultipleChart = false;
                                        // There is no chart data object and no flagged-event list
                                        // here. The last argument is true, unlike the spectrum
                                        // chart call.
                                        var dataTable = BuildDataTable(prmStartTicks, prmEndTicks, clientUTCOffset, fenrobexResponse, null, dataFormat, failedHarmonics, false, null, out while_out_colorForSeries, out while_out_seriesDisplayNames, out while_out_prmAvg, out while_out_prmMin, out while_out_prmMax, out while_out_isPercentage, true);
                                        // The key is only preTranslationStr and an underscore,
                                        // with "Failed Harmonics" as the fallback title.
                                        chartTitle = TranslateOrSetDefault(preTranslationStr + "_", "Failed Harmonics");
                                        // A page break is added before the trend chart, so the
                                        // trend starts on a new page after the harmonic bar
                                        // charts.
                                        statisticParamReport.AddPageBreakToReport();

                                        statisticParamReport.AddChart(dataTable, null, null, while_out_seriesDisplayNames, null, chartTitle, dataFormat, while_out_prmAvg, while_out_prmMin, while_out_prmMax, isMultipleChart, true, complianceSummaryAllTimeRangeMain.AdditionalReportInfo, this, preTranslationStr, while_out_isPercentage);
                                    }
                                }
                            }
                        }
                        else if (chartInfoForPresent.ChartType == ChartTypeEnum.ScatterChart)
                        {
                            if (complianceStatisticParamSummaryOfMainCompliance.IsCompliancePrmHaveChart())
                            {
                                // The cast requires entry i to be ComplianceScatterPrmData
                                // whenever the parameter has a chart.
                                var complianceScatterPrmData = (ComplianceScatterPrmData)complianceExceptionInfoList[i];
                                if (complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType != ComplianceResultEnum.NoData)
                                {
                                    // Each axis takes its units from its own measurement
                                    // parameter.
                                    var dataFormatY = MsrPrmTranslator.GetMsrPrmUnits(complianceScatterPrmData.MsrPrmY);
                                    var dataFormatX = MsrPrmTranslator.GetMsrPrmUnits(complianceScatterPrmData.MsrPrmX);

                                    var firstCompliancePrmOrComplianceTimeRange = complianceStatisticParamSummaryOfMainCompliance.SyncIntervalToComplianceTimeRangeMap.First().Value;
                                    var prmStartTicks = firstCompliancePrmOrComplianceTimeRange.Item1;
                                    var prmEndTicks = firstCompliancePrmOrComplianceTimeRange.Item2;

                                    float var_Xmax;
                                    float var_Ymax;
                                    float var_Xmin;
                                    float var_Ymin;
                                    List<float> while_out_dataX;
                                    List<float> while_out_dataY;

                                    var chartTitle = TranslateOrSetDefault(preTranslationStr + "_" + chartInfoForPresent.ChartTitleCode, chartInfoForPresent.ChartTitleCode);
                                    // Scatter data comes from the single scatter response, not
                                    // from the chart dictionaries. The out values arrive in the
                                    // order X max, X min, Y min, Y max.
                                    GetChartData(prmStartTicks, prmEndTicks, resComplianceScatterData, complianceScatterPrmData.MsrPrmX, complianceScatterPrmData.MsrPrmY, out var_Xmax, out var_Xmin, out var_Ymin, out var_Ymax, out while_out_dataX, out while_out_dataY);

                                    statisticParamReport.AddScatterPrmChart(complianceScatterPrmData, while_out_dataX, while_out_dataY, dataFormatX, dataFormatY, chartTitle, var_Xmax, var_Xmin, var_Ymin,
                                                                            var_Ymax, this, preTranslationStr);
                                }
                            }
                        }
                        else if (chartInfoForPresent.ChartType == ChartTypeEnum.StaticTable)
                        {
                            // Static tables are added regardless of IsCompliancePrmHaveChart and
                            // of the result. The title stays null when ChartTitleCode is null or
                            // empty.
                            string translatedTableTitle = null;
                            if (!string.IsNullOrEmpty(chartInfoForPresent.ChartTitleCode))
                            {
                                translatedTableTitle = TranslateOrSetDefault(preTranslationStr + "_" + chartInfoForPresent.ChartTitleCode, chartInfoForPresent.ChartTitleCode);
                            }
                            var tableToPrint = chartInfoForPresent.StaticTable;
                            statisticParamReport.AddStaticTable(tableToPrint, chartInfoForPresent.StaticTableHeader, translatedTableTitle, preTranslationStr, this);
                        }
                        else if (chartInfoForPresent.ChartType == ChartTypeEnum.StatisticsChart)
                        {
                            // This cast runs before the chart check, so entry i must be
                            // ComplianceStatisticsPrmData even when no chart ends up drawn.
                            var complianceStatisticsPrmData = (ComplianceStatisticsPrmData)complianceExceptionInfoList[i];
                            if (complianceStatisticParamSummaryOfMainCompliance.IsCompliancePrmHaveChart())
                            {
                                var chartTitle = TranslateOrSetDefault(preTranslationStr + "_" + chartInfoForPresent.ChartTitleCode, chartInfoForPresent.ChartTitleCode);
                                if (complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType != ComplianceResultEnum.NoData)
                                {
                                    FENROBEXResponse fenrobexResponse;
                                    // When the statistics response map does not hold exactly one
                                    // entry, the statistics response is looked up by parameter code
                                    // and chart title code and may be null; with a single entry,
                                    // that statistics response is used as is.
                                    if (1 != complianceChapterAndStatisticChartToResData.Count)
                                    {
                                        if (!complianceChapterAndStatisticChartToResData.TryGetValue(new ComplianceChapterAndChartCode(complianceStatisticParamSummaryOfMainCompliance.ParamCode, chartInfoForPresent.ChartTitleCode), out fenrobexResponse))
                                        {
                                            fenrobexResponse = null;
                                        }
                                    }
                                    else
                                    {
                                        fenrobexResponse = complianceChapterAndStatisticChartToResData.First().Value;
                                    }

                                    // A null response yields an empty list, so the chart and table
                                    // below are still added, just without values.
                                    var statisticValues = ParseStatisticsResponse(fenrobexResponse);
                                    statisticParamReport.AddStatisticsChart(statisticValues, chartTitle, multipleChartToDisplayForPrm, this, complianceStatisticsPrmData.StatisticsChartSummaryInfo.StatisticsMode, complianceStatisticsPrmData.StatisticsChartSummaryInfo.NumberOfRanges);

                                    var tempForTable = chartInfoForPresent as StatisticsChartSummaryInfo;
                                    // The table is built from the same parsed values as the chart,
                                    // using the chart info cast to StatisticsChartSummaryInfo.
                                    statisticParamReport.AddStatiticsTable(statisticValues, tempForTable, this);
                                }
                            }
                        }
                    }
                    else if (uiElementToPresent is TxtFieldSummaryInfo)
                    {
                        var txtTableInfo = uiElementToPresent as TxtFieldSummaryInfo;
                        // Text fields use the _preTranslationStr field rather than the
                        // preTranslationStr parameter.
                        statisticParamReport.AddTextField(txtTableInfo, this, _preTranslationStr);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the statistics response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>List&lt;StatisticsParameterValue&gt;.</returns>
        private List<StatisticsParameterValue> ParseStatisticsResponse(FENROBEXResponse response)
        {
            // An empty list is returned for a null response. Records that are not
            // StatisticsRecord, or that have null values, are skipped. Values are appended in
            // record order.
            var statisticsValues = new List<StatisticsParameterValue>();
            if (response != null)
            {
                var records = response.GetRecords();
                foreach (var fenrobexRecordBase in records)
                {
                    var statisticsRecord = fenrobexRecordBase as StatisticsRecord;
                    if (statisticsRecord != null && statisticsRecord.StatisticsValues != null)
                    {
                        statisticsValues.AddRange(new List<StatisticsParameterValue>(statisticsRecord.StatisticsValues));
                    }
                }
            }

            return statisticsValues;
        }

        /// <summary>
        /// Gets the chart correct response.
        /// </summary>
        /// <param name="complianceStatisticParamSummaryOfMainCompliance">The compliance statistic parameter summary of main compliance.</param>
        /// <param name="complianceChapterAndChartToResData">The compliance chapter and chart to response data.</param>
        /// <returns>FENROBEXResponse.</returns>
        protected FENROBEXResponse GetChartCorrectResponse(ComplianceStatisticParamSummary complianceStatisticParamSummaryOfMainCompliance, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndChartToResData)
        {
            FENROBEXResponse fenrobexResponse;
            // With more than one entry, the AllRegular key is tried first, built from only the
            // enum name.
            if (1 < complianceChapterAndChartToResData.Count)
            {
                if (!complianceChapterAndChartToResData.TryGetValue(new ComplianceChapterAndChartCode(PrmsOfChartResEnum.AllRegular.ToString()), out fenrobexResponse))
                {
                    // Without an AllRegular key, the first entry in enumeration order whose
                    // PrmCode equals ParamCode is taken. First throws if no entry matches.
                    fenrobexResponse = complianceChapterAndChartToResData.Where(x => x.Key.PrmCode == complianceStatisticParamSummaryOfMainCompliance.ParamCode).First().Value; // after getting the statistics there is no special key PrmsOfChartResEnum.All, because all the response are seperated by their corresponding chart code
                }
            }
            else
            {
                // With exactly one entry it is used whatever its key. An empty dictionary makes
                // First throw.
                fenrobexResponse = complianceChapterAndChartToResData.First().Value; // we must have at least one value. Takes everything that was returned as one big chart
            }

            return fenrobexResponse;
        }
    }
}
