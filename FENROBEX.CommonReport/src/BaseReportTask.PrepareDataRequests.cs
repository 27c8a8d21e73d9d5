/*
 * Turns one parameter's compliance summary into per-chart data objects for the report and into
 * grouped measurement-parameter requests, and builds a fallback report from configuration alone.
 * PrepareComplianceResForDataRequestsAndForBuildingReport walks the parameter's chart list and
 * takes rule limits from GetChartLimits. It clones each chart's measurement parameters with the
 * quantities that chart type needs and passes them to the PrepareMapBeforeBuildRecord overloads.
 * Those overloads merge them into caller-owned maps, keyed first by a request code or a
 * chapter-and-chart code and then by time range. Because the maps are only ever added to, entries
 * from earlier calls on the same maps stay and are merged with. BuildNoDataAndConfigReport fetches
 * three configuration values through the XML request delegate, renders the master report to PDF
 * and moves it to the configured output folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using FENROBEX.Data.Tasks;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.CommonReport.Output;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;

using TPQZSortedList = System.Collections.Generic.List<TelroLor.PQZDateTime>;

using TPQZxmlWriter = FENROBEX.PQZxml.PQZxmlWriter;
using TPQZxmlReader = FENROBEX.PQZxml.PQZxmlReader;

using DateTimeAxisShowEnum = DevExpress.XtraCharts.ChartElementVisibility;
using DevExpress.XtraReports.UI;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DevExpress.XtraPrinting;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.Priredor.Results;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.CommonReport
{
    public abstract partial class BaseReportTask : BaseTask, ITask, IDisposable
    {
        /// <summary>
        /// For one parameter summary, fills a new chart-data list registered under the summary's
        /// ParamCode and adds the data requests its charts need to the matching map. Dictionary.Add
        /// means a ParamCode already present in complianceParamNameToPrmData throws
        /// ArgumentException, so each summary can go into a given dictionary once. All requests use
        /// the single range built from compliancePrmTimeRange, with Item1 as the start ticks and
        /// Item2 as the end ticks.
        /// </summary>
        protected virtual void PrepareComplianceResForDataRequestsAndForBuildingReport(
            string prmCodeToDifferDataRequests,
            Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
            ref Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToRegularMeasureSetMap,
            ref Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToHarmonicMeasureSetMap,
            ref Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>> timeIntervalToStatisticMeasureSetMap,
            ref Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToScatterMeasureSetMap,
            ComplianceStatisticParamSummary complianceStatisticParamSummary,
            Tuple<long, long> compliancePrmTimeRange)
        {
            // Receives the limit type reported by each GetLimitForChart call; only the returned
            // float is used below.
            FENROBEX.PowerQuality.Enums.RuleLimitTypeEnum ruleLimitType = default(FENROBEX.PowerQuality.Enums.RuleLimitTypeEnum);
            long tmpCompliancePrmTimeRange_FromTicksTelroLor = compliancePrmTimeRange.Item1;
            long tmpCompliancePrmTimeRange_ToTicksTelroLor = compliancePrmTimeRange.Item2;
            // One range serves every chart of this summary, so every map entry written in this
            // call sits under the same TimeRangeInTicks key.
            var tmpTimeRangeInTicks = new TimeRangeInTicks(tmpCompliancePrmTimeRange_FromTicksTelroLor, tmpCompliancePrmTimeRange_ToTicksTelroLor);
            HashSet<MeasurementParameterBase> complianceMsrPrmSetP;
            List<CompliancePrmChartInfo> complianceParamPrmDataList = new List<CompliancePrmChartInfo>();
            // The list is registered before it is filled, so entries added in the loop are also
            // visible through the dictionary.
            complianceParamNameToPrmData.Add(complianceStatisticParamSummary.ParamCode, complianceParamPrmDataList);

            // Created fresh on each call, so the cache inside GetChartLimits is shared only by the
            // charts of this one summary.
            Dictionary<FENROBEX.PowerQuality.Enums.ChartTypeEnum, List<RuleMinMaxLimits>> chartTypeToRuleLimits = new Dictionary<FENROBEX.PowerQuality.Enums.ChartTypeEnum, List<RuleMinMaxLimits>>();
            // The order of InfoForChartList sets the order of the entries appended to
            // complianceParamPrmDataList.
            foreach (var UISummaryInfo in complianceStatisticParamSummary.InfoForChartList)
            {
                // An entry that is not a chart summary gets an empty CompliancePrmChartInfo only
                // when it is a text field; any other kind is skipped with nothing added.
                if (!(UISummaryInfo is ChartSummaryInfo))
                {
                    if (UISummaryInfo is TxtFieldSummaryInfo)
                    {
                        var tmpCompliancePrmChartInfo = new CompliancePrmChartInfo();
                        complianceParamPrmDataList.Add(tmpCompliancePrmChartInfo);
                    }
                    // Skips the switch, which reads the entry as a chart summary.
                    continue;
                }

                ChartSummaryInfo complianceStatisticChartSummary = UISummaryInfo as ChartSummaryInfo;
                var chartType = complianceStatisticChartSummary.ChartType;
                // Each case adds at most one entry to complianceParamPrmDataList. Scatter charts
                // that fail their parameter checks and unknown chart types add none.
                switch (chartType)
                {
                    case FENROBEX.PowerQuality.Enums.ChartTypeEnum.RegularChart:
                        {
                            // The as casts in the regular, harmonic and scatter cases expect a
                            // StatisticChartSummaryInfo. Any other type gives null, and the first
                            // member access on it throws NullReferenceException.
                            StatisticChartSummaryInfo regularChartSummaryInfo = complianceStatisticChartSummary as StatisticChartSummaryInfo;
                            //regularChartSummaryInfo.MsrPrmsListA和IncludedRulesList已提前塞好，可以直接使用
                            List<RuleMinMaxLimits> chartLimitsList = GetChartLimits(chartTypeToRuleLimits, complianceStatisticParamSummary, regularChartSummaryInfo);

                            // Each source parameter becomes two clones, one asking for QMAX and
                            // one for QMIN. Three parameters in MsrPrmsListA give six entries, or
                            // fewer if the set's equality treats some clones as the same.
                            complianceMsrPrmSetP = new HashSet<MeasurementParameterBase>();
                            {
                                foreach (var tmpMeasurementParametersBase in regularChartSummaryInfo.MsrPrmsListA)
                                {
                                    {
                                        MeasurementParameterBase tmpP = (MeasurementParameterBase)tmpMeasurementParametersBase.Clone();
                                        tmpP.Quantity = QuantityEnum.QMAX;
                                        MeasurementParameterBase tmpM = (MeasurementParameterBase)tmpMeasurementParametersBase.Clone();
                                        tmpM.Quantity = QuantityEnum.QMIN;
                                        complianceMsrPrmSetP.Add(tmpP);
                                        complianceMsrPrmSetP.Add(tmpM);
                                    }
                                }
                            }

                            // GetChartLimits always returns two items: index 0 holds the plain
                            // rule limits and index 1 the by-target limits.
                            var tmpRuleMinMaxLimits_ = chartLimitsList[0];
                            var tmpLimitsByTargetRuleMinMaxLimits_ = chartLimitsList[1];

                            // The data object is built with the set before ChangeMsrPrmSync runs;
                            // the request map below gets the set as it stands after that call.
                            ComplianceRegularPrmData tmpComplianceRegularPrmData = new ComplianceRegularPrmData(tmpRuleMinMaxLimits_, tmpLimitsByTargetRuleMinMaxLimits_, complianceMsrPrmSetP);
                            complianceParamPrmDataList.Add(tmpComplianceRegularPrmData);

                            // ChangeMsrPrmSync gets the range, the NUMBER_OF_POINTS_IN_GRAPH
                            // target and the set by ref, so the variable may refer to a different
                            // set afterwards.
                            ChangeMsrPrmSync(tmpTimeRangeInTicks, NUMBER_OF_POINTS_IN_GRAPH, ref complianceMsrPrmSetP);
                            {
                                // Regular charts are keyed by prmCodeToDifferDataRequests, which
                                // is the same for every chart in this call. All regular charts of
                                // the summary over this range therefore merge into one request
                                // set.
                                PrepareMapBeforeBuildRecord(prmCodeToDifferDataRequests, tmpTimeRangeInTicks, complianceMsrPrmSetP, ref timeIntervalToRegularMeasureSetMap);
                            }
                        }
                        break;
                    // Priredor harmonic charts only gather a limit per harmonic, together with
                    // each result's FarmContribution. They request no measurement data and write
                    // to no map.
                    case FENROBEX.PowerQuality.Enums.ChartTypeEnum.PriredorHarmonicChart:
                        {
                            CompliancePriredorHarmonicPrmData tmpComplianceHarmonicPrmData = new CompliancePriredorHarmonicPrmData();
                            StatisticChartSummaryInfo harmonicChartSummaryInfo = complianceStatisticChartSummary as StatisticChartSummaryInfo;
                            int harmonicNumber;

                            // IsIncludeAllRulesLimits takes every rule of the summary; otherwise
                            // only rules whose RuleID is in RuleIDList count. With neither, the
                            // data object gets no limits but is still added below.
                            if (harmonicChartSummaryInfo.IsIncludeAllRulesLimits)
                            {
                                foreach (var tmpComplianceStatisticRuleSummary in complianceStatisticParamSummary.StatisticRulesSummaryList)
                                {
                                    // The chart limit is read once per rule, from its first
                                    // result, and reused for every harmonic of that rule. An empty
                                    // ParamToStatisticRes makes First throw
                                    // InvalidOperationException.
                                    float tmpLimitMax = tmpComplianceStatisticRuleSummary.ParamToStatisticRes.Values.First().HighLimit.GetLimitForChart(out ruleLimitType);
                                    float timePercentLimit = tmpComplianceStatisticRuleSummary.TimePercentLimit;
                                    // Each result key names one harmonic, so a rule covering
                                    // harmonics 3, 5 and 7 adds three limits that share
                                    // tmpLimitMax and timePercentLimit.
                                    foreach (var tmpParamToStatisticRes in tmpComplianceStatisticRuleSummary.ParamToStatisticRes)
                                    {
                                        harmonicNumber = tmpParamToStatisticRes.Key.HarmonicNum.Value;
                                        // The hard cast expects every result of a Priredor
                                        // harmonic rule to be a PriredorSummary, so its
                                        // FarmContribution can go with each limit.
                                        PriredorSummary tmpPriredorSummary = (PriredorSummary)tmpParamToStatisticRes.Value;
                                        tmpComplianceHarmonicPrmData.AddLimit(harmonicNumber, tmpLimitMax, timePercentLimit, tmpPriredorSummary.FarmContribution);
                                    }
                                }
                            }
                            else if (null != harmonicChartSummaryInfo.RuleIDList && 0 < harmonicChartSummaryInfo.RuleIDList.Count)
                            {
                                // Same per-rule steps as above, restricted to the rules listed in
                                // RuleIDList. A listed ID that matches no rule summary contributes
                                // nothing.
                                foreach (var tmpComplianceStatisticRuleSummary in complianceStatisticParamSummary.StatisticRulesSummaryList)
                                {
                                    if (harmonicChartSummaryInfo.RuleIDList.Contains(tmpComplianceStatisticRuleSummary.RuleID))
                                    {
                                        float tmpLimitMax = tmpComplianceStatisticRuleSummary.ParamToStatisticRes.Values.First().HighLimit.GetLimitForChart(out ruleLimitType);
                                        float timePercentLimit = tmpComplianceStatisticRuleSummary.TimePercentLimit;
                                        foreach (var tmpParamToStatisticRes in tmpComplianceStatisticRuleSummary.ParamToStatisticRes)
                                        {
                                            MeasurementParameterBase tmpMeasurementParameter = tmpParamToStatisticRes.Key;
                                            PriredorSummary tmpPriredorSummary = (PriredorSummary)tmpParamToStatisticRes.Value;
                                            harmonicNumber = tmpMeasurementParameter.HarmonicNum.Value;
                                            tmpComplianceHarmonicPrmData.AddLimit(harmonicNumber, tmpLimitMax, timePercentLimit, tmpPriredorSummary.FarmContribution);
                                        }
                                    }
                                }
                            }

                            // Added even when no rule was selected, so every Priredor chart keeps
                            // an entry in the list.
                            complianceParamPrmDataList.Add(tmpComplianceHarmonicPrmData);
                        }
                        break;

                    case FENROBEX.PowerQuality.Enums.ChartTypeEnum.HarmonicChart:
                        {
                            ComplianceHarmonicPrmData tmpComplianceHarmonicPrmData = new ComplianceHarmonicPrmData();
                            StatisticChartSummaryInfo harmonicChartSummaryInfo = complianceStatisticChartSummary as StatisticChartSummaryInfo;
                            int harmonicNumber;

                            // This follows the same rule selection as the Priredor branch, but it
                            // records no farm contribution, and this branch also collects
                            // measurement parameters for the data request.
                            if (harmonicChartSummaryInfo.IsIncludeAllRulesLimits)
                            {
                                foreach (var tmpComplianceStatisticRuleSummary in complianceStatisticParamSummary.StatisticRulesSummaryList)
                                {
                                    float tmpLimitMax = tmpComplianceStatisticRuleSummary.ParamToStatisticRes.Values.First().HighLimit.GetLimitForChart(out ruleLimitType);
                                    float timePercentLimit = tmpComplianceStatisticRuleSummary.TimePercentLimit;
                                    // Only the keys are walked here; apart from the first result
                                    // used for the limit, the results themselves are not read.
                                    foreach (var tmpMeasurementParameter in tmpComplianceStatisticRuleSummary.ParamToStatisticRes.Keys)
                                    {
                                        harmonicNumber = tmpMeasurementParameter.HarmonicNum.Value;
                                        {
                                            tmpComplianceHarmonicPrmData.AddLimit(harmonicNumber, tmpLimitMax, timePercentLimit);
                                        }
                                    }
                                }
                            }
                            else if (null != harmonicChartSummaryInfo.RuleIDList && 0 < harmonicChartSummaryInfo.RuleIDList.Count)
                            {
                                foreach (var tmpComplianceStatisticRuleSummary in complianceStatisticParamSummary.StatisticRulesSummaryList)
                                {
                                    if (harmonicChartSummaryInfo.RuleIDList.Contains(tmpComplianceStatisticRuleSummary.RuleID))
                                    {
                                        float tmpLimitMax = tmpComplianceStatisticRuleSummary.ParamToStatisticRes.Values.First().HighLimit.GetLimitForChart(out ruleLimitType);
                                        float timePercentLimit = tmpComplianceStatisticRuleSummary.TimePercentLimit;
                                        foreach (var tmpMeasurementParameter in tmpComplianceStatisticRuleSummary.ParamToStatisticRes.Keys)
                                        {
                                            harmonicNumber = tmpMeasurementParameter.HarmonicNum.Value;
                                            {
                                                tmpComplianceHarmonicPrmData.AddLimit(harmonicNumber, tmpLimitMax, timePercentLimit);
                                            }
                                        }
                                    }
                                }
                            }

                            //regularChartSummaryInfo.MsrPrmsList已提前塞好，可以直接使用
                            complianceMsrPrmSetP = new HashSet<MeasurementParameterBase>();
                            {
                                // As with regular charts, each listed parameter yields a QMAX
                                // clone and a QMIN clone. No ChangeMsrPrmSync follows in this
                                // case, so the request keeps the sync intervals the clones carry.
                                foreach (var tmpMeasurementParametersBase in harmonicChartSummaryInfo.MsrPrmsListA)
                                {
                                    {
                                        MeasurementParameterBase tmpP = (MeasurementParameterBase)tmpMeasurementParametersBase.Clone();
                                        tmpP.Quantity = QuantityEnum.QMAX;
                                        MeasurementParameterBase tmpM = (MeasurementParameterBase)tmpMeasurementParametersBase.Clone();
                                        tmpM.Quantity = QuantityEnum.QMIN;
                                        complianceMsrPrmSetP.Add(tmpP);
                                        complianceMsrPrmSetP.Add(tmpM);
                                    }
                                }
                            }
                            // The same set object goes to the data object and, through a copy of
                            // its items, to the request map below.
                            tmpComplianceHarmonicPrmData.AddMsrPrms(complianceMsrPrmSetP);
                            complianceParamPrmDataList.Add(tmpComplianceHarmonicPrmData);

                            {
                                // Harmonic requests are keyed by parameter code plus chart title
                                // code, so two harmonic charts of one parameter with different
                                // titles get separate request sets.
                                ComplianceChapterAndChartCode complianceChapterAndChartCode = new ComplianceChapterAndChartCode(complianceStatisticParamSummary.ParamCode, harmonicChartSummaryInfo.ChartTitleCode);
                                // The min/max type is set on the key after construction;
                                // ComplianceChapterAndChartCode's own equality decides whether it
                                // separates keys.
                                complianceChapterAndChartCode.HarmonicChartMinMaxType = harmonicChartSummaryInfo.HarmonicChartMinMaxType;
                                PrepareMapBeforeBuildRecord(complianceChapterAndChartCode, tmpTimeRangeInTicks, complianceMsrPrmSetP, ref timeIntervalToHarmonicMeasureSetMap);
                            }
                        }
                        break;

                    // Text fields that arrive as chart summaries get the same empty placeholder as
                    // the TxtFieldSummaryInfo entries handled above the switch.
                    case FENROBEX.PowerQuality.Enums.ChartTypeEnum.TxtField:
                        {
                            var tmpCompliancePrmChartInfo = new CompliancePrmChartInfo();
                            complianceParamPrmDataList.Add(tmpCompliancePrmChartInfo);
                        }
                        break;

                    case FENROBEX.PowerQuality.Enums.ChartTypeEnum.Scatter:
                        {
                            StatisticChartSummaryInfo scatterChartSummaryInfo = complianceStatisticChartSummary as StatisticChartSummaryInfo;
                            //regularChartSummaryInfo.MsrPrmsListA和IncludedRulesList已提前塞好，可以直接使用
                            List<RuleMinMaxLimits> tmpRuleMinMaxLimitsList = GetChartLimits(chartTypeToRuleLimits, complianceStatisticParamSummary, scatterChartSummaryInfo);

                            // Scatter pairs the first parameter of MsrPrmsListA with MsrPrmB. With
                            // an empty list or a null MsrPrmB, the chart adds neither a list entry
                            // nor a request.
                            complianceMsrPrmSetP = new HashSet<MeasurementParameterBase>();
                            if (0 < scatterChartSummaryInfo.MsrPrmsListA.Count && null != scatterChartSummaryInfo.MsrPrmB)
                            {
                                var tmpMeasurementParametersBaseA = (MeasurementParameterBase)scatterChartSummaryInfo.MsrPrmsListA.First().Clone();
                                var tmpMeasurementParametersBaseB = (MeasurementParameterBase)scatterChartSummaryInfo.MsrPrmB.Clone();
                                // When A and B have different sync intervals, continue moves on to
                                // the next chart summary, skipping both the data entry and the
                                // request.
                                if (!(tmpMeasurementParametersBaseB.SyncInterval.Equals(tmpMeasurementParametersBaseA.SyncInterval)))
                                {
                                    continue;
                                }
                                // Unlike in the other chart types, the scatter clones keep their
                                // own Quantity.
                                complianceMsrPrmSetP.Add(tmpMeasurementParametersBaseA);
                                complianceMsrPrmSetP.Add(tmpMeasurementParametersBaseB);

                                // The constructor takes B first and A second.
                                ComplianceScatterPrmData tmp = new ComplianceScatterPrmData(tmpMeasurementParametersBaseB, tmpMeasurementParametersBaseA);
                                // Same two-item list as for regular charts: plain limits first,
                                // by-target limits second.
                                tmp.RuleLimits = tmpRuleMinMaxLimitsList[0];
                                tmp.RuleLimitsByTarget = tmpRuleMinMaxLimitsList[1];
                                complianceParamPrmDataList.Add(tmp);

                                // Point count for the range at A's sync interval; B shares that
                                // interval because of the check above.
                                double numOfPoints = tmpTimeRangeInTicks.MsrPrmNumOfPoints(tmpMeasurementParametersBaseA.SyncInterval.TimeIntervalInSec);
                                // Only ranges whose count exceeds MAX_NUM_OF_POINTS_TO_REQUEST go
                                // through ChangeMsrPrmSync; otherwise the pair keeps its sync
                                // interval.
                                if (numOfPoints > MAX_NUM_OF_POINTS_TO_REQUEST)
                                {
                                    ChangeMsrPrmSync(tmpTimeRangeInTicks, MAX_NUM_OF_POINTS_TO_REQUEST, ref complianceMsrPrmSetP);
                                }
                                // Scatter requests use the same string key as regular charts but
                                // go into their own map.
                                PrepareMapBeforeBuildRecord(prmCodeToDifferDataRequests, tmpTimeRangeInTicks, complianceMsrPrmSetP, ref timeIntervalToScatterMeasureSetMap);
                            }
                        }
                        break;

                    case FENROBEX.PowerQuality.Enums.ChartTypeEnum.Statistics:
                        {
                            StatisticsChartSummaryInfo Statistics_ChartSummaryInfo = complianceStatisticChartSummary as StatisticsChartSummaryInfo;
                            // Statistics charts read MsrPrmsList rather than MsrPrmsListA and
                            // request the QAVG of each listed parameter.
                            complianceMsrPrmSetP = new HashSet<MeasurementParameterBase>();
                            foreach (var tmpMeasurementParametersBase in Statistics_ChartSummaryInfo.MsrPrmsList)
                            {
                                MeasurementParameterBase StatisticsP = tmpMeasurementParametersBase.Clone() as MeasurementParameterBase;
                                StatisticsP.Quantity = QuantityEnum.QAVG;
                                complianceMsrPrmSetP.Add(StatisticsP);

                            }
                            // As for regular charts, ChangeMsrPrmSync gets the set by ref with the
                            // NUMBER_OF_POINTS_IN_GRAPH target.
                            ChangeMsrPrmSync(tmpTimeRangeInTicks, NUMBER_OF_POINTS_IN_GRAPH, ref complianceMsrPrmSetP);

                            // Writes the requested set back into the summary info, replacing its
                            // MsrPrmsList before the data object is built from it. Later readers
                            // of that summary see the QAVG clones.
                            Statistics_ChartSummaryInfo.MsrPrmsList = complianceMsrPrmSetP.ToList();
                            {
                                ComplianceStatisticsPrmData tmpComplianceStatisticsPrmData = new ComplianceStatisticsPrmData(Statistics_ChartSummaryInfo);
                                complianceParamPrmDataList.Add(tmpComplianceStatisticsPrmData);

                                {
                                    ComplianceChapterAndChartCode complianceChapterAndChartCode = new ComplianceChapterAndChartCode(complianceStatisticParamSummary.ParamCode, Statistics_ChartSummaryInfo.ChartTitleCode);
                                    // This overload keeps the first statistics data registered for
                                    // a key and range, so a later chart with the same title code
                                    // and range is not stored.
                                    PrepareMapBeforeBuildRecord(complianceChapterAndChartCode, tmpTimeRangeInTicks, tmpComplianceStatisticsPrmData, ref timeIntervalToStatisticMeasureSetMap);
                                }
                            }
                        }
                        break;

                    // Any other chart type adds nothing to the list or the maps.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Adds complianceMsrPrmSet to the set stored under prmCode and timeRangeInTicks, creating
        /// the inner dictionary and the set when missing. Sets are merged, not replaced: a call
        /// with {a, b} followed by one with {b, c} on the same key and range leaves {a, b, c}. Only
        /// the items are copied in, so later adds or removes on the incoming set do not reach the
        /// map.
        /// </summary>
        protected void PrepareMapBeforeBuildRecord(string prmCode, TimeRangeInTicks timeRangeInTicks, HashSet<MeasurementParameterBase> complianceMsrPrmSet, ref Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToMeasureSetMap)
        {
            Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>> tmpTimeIntervalToMeasureSetMap = null;
            // First time this key is seen: both levels are created.
            if (false == timeIntervalToMeasureSetMap.TryGetValue(prmCode, out tmpTimeIntervalToMeasureSetMap))
            {
                tmpTimeIntervalToMeasureSetMap = new Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>();
                timeIntervalToMeasureSetMap.Add(prmCode, tmpTimeIntervalToMeasureSetMap);
                HashSet<MeasurementParameterBase> tmpMsrPrmSet = new HashSet<MeasurementParameterBase>();
                tmpTimeIntervalToMeasureSetMap.Add(timeRangeInTicks, tmpMsrPrmSet);
                tmpMsrPrmSet.UnionWith(complianceMsrPrmSet);
            }
            else
            {
                // Key already known: reuse its inner dictionary and add a set only for a new
                // range.
                HashSet<MeasurementParameterBase> tmpMsrPrmSet = null;
                if (false == tmpTimeIntervalToMeasureSetMap.TryGetValue(timeRangeInTicks, out tmpMsrPrmSet))
                {
                    tmpMsrPrmSet = new HashSet<MeasurementParameterBase>();
                    tmpTimeIntervalToMeasureSetMap.Add(timeRangeInTicks, tmpMsrPrmSet);
                }
                tmpMsrPrmSet.UnionWith(complianceMsrPrmSet);
            }
        }

        /// <summary>
        /// Same merge as the string-keyed overload, for maps keyed by
        /// ComplianceChapterAndChartCode; lookups rely on that type's equality and hashing.
        /// </summary>
        protected void PrepareMapBeforeBuildRecord(ComplianceChapterAndChartCode complianceChapterAndChartCode, TimeRangeInTicks timeRangeInTicks, HashSet<MeasurementParameterBase> complianceMsrPrmSet, ref Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToMeasureSetMap)
        {
            Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>> tmpTimeIntervalToMeasureSetMap = null;
            if (false == timeIntervalToMeasureSetMap.TryGetValue(complianceChapterAndChartCode, out tmpTimeIntervalToMeasureSetMap))
            {
                tmpTimeIntervalToMeasureSetMap = new Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>();
                timeIntervalToMeasureSetMap.Add(complianceChapterAndChartCode, tmpTimeIntervalToMeasureSetMap);
                HashSet<MeasurementParameterBase> tmpMsrPrmSet = new HashSet<MeasurementParameterBase>();
                tmpTimeIntervalToMeasureSetMap.Add(timeRangeInTicks, tmpMsrPrmSet);
                tmpMsrPrmSet.UnionWith(complianceMsrPrmSet);
            }
            else
            {
                HashSet<MeasurementParameterBase> tmpMsrPrmSet = null;
                if (false == tmpTimeIntervalToMeasureSetMap.TryGetValue(timeRangeInTicks, out tmpMsrPrmSet))
                {
                    tmpMsrPrmSet = new HashSet<MeasurementParameterBase>();
                    tmpTimeIntervalToMeasureSetMap.Add(timeRangeInTicks, tmpMsrPrmSet);
                }
                tmpMsrPrmSet.UnionWith(complianceMsrPrmSet);
            }
        }

        /// <summary>
        /// Stores the statistics data object itself rather than merging sets. The first object
        /// registered for a key and range stays, and later ones for the same pair are dropped.
        /// </summary>
        protected void PrepareMapBeforeBuildRecord(ComplianceChapterAndChartCode complianceChapterAndChartCode, TimeRangeInTicks timeRangeInTicks, ComplianceStatisticsPrmData complianceStatisticsPrmData, ref Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>> timeIntervalToMeasureSetMap)
        {
            Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData> tmpTimeIntervalToMeasureSetMap = null;
            if (false == timeIntervalToMeasureSetMap.TryGetValue(complianceChapterAndChartCode, out tmpTimeIntervalToMeasureSetMap))
            {
                tmpTimeIntervalToMeasureSetMap = new Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>();
                timeIntervalToMeasureSetMap.Add(complianceChapterAndChartCode, tmpTimeIntervalToMeasureSetMap);
                tmpTimeIntervalToMeasureSetMap.Add(timeRangeInTicks, complianceStatisticsPrmData);
            }
            else
            {
                ComplianceStatisticsPrmData tmpMsrPrmSet = null;
                // An existing entry wins; nothing is updated when the range is already present.
                if (false == tmpTimeIntervalToMeasureSetMap.TryGetValue(timeRangeInTicks, out tmpMsrPrmSet))
                {
                    tmpTimeIntervalToMeasureSetMap.Add(timeRangeInTicks, complianceStatisticsPrmData);
                }
            }
        }

        /// <param name="singleCompProgressOutOfTotal">加载单个element报告的进度</param>
        protected TaskStateCode BuildNoDataAndConfigReport(PQZTimeSpan clientUTCOffset, ConfigurationParameterAndValueContainer configurationRequest,
            Guid componentPhysicalName, uint feederID, string complianceTypeStr,
            double singleCompProgressOutOfTotal, ComplianceParametersSelection complianceParametersSelection,
            ComplianceSummary complianceSummaryAllTimeRangeMain, string reportImagePath)
        {
            // Requests three configuration values from the component: the
            // LastConfigurationChangeTime entry, the feeder entry for feederID and the meter
            // location name.
            List<ConfigurationParameterBase> confParamList = new List<ConfigurationParameterBase>();

            StandardConfiguration tmpConf = new StandardConfiguration(StandardConfigurationEnum.LastConfigurationChangeTime, FENROBEXType.STRING);
            confParamList.Add(tmpConf);

            // The same Feeder object is passed to TryGetConfigurationValue below to look up the
            // answer for this feeder.
            NetworkFeederConfiguration Feeder = new NetworkFeederConfiguration(StandardConfigurationEnum.LocationAndNetRelatedFeederIDWithProtocolRevesion,
                                                                     FENROBEXType.STRING, feederID, false);
            confParamList.Add(Feeder);

            tmpConf = new StandardConfiguration(StandardConfigurationEnum.LocationMeterName, FENROBEXType.STRING);
            confParamList.Add(tmpConf);

            // componentPhysicalName selects the component whose current configuration is
            // requested.
            GetInstantConfigurationRecord tmpRecord = new GetInstantConfigurationRecord(componentPhysicalName, confParamList);

            FENROBEXRequest tmpFENROBEXRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            tmpFENROBEXRequest.AddRecord(tmpRecord);
            // The request is serialized to an XML string and sent synchronously through the
            // _xmlRequest delegate; the reply string is parsed back with the matching reader.
            string TTBinaryXMLStrRequest = TPQZxmlWriter.WriteMessage(tmpFENROBEXRequest, true);
            string TTBinaryXMLStrResponse = _xmlRequest.Invoke(TTBinaryXMLStrRequest);
            // Only the first record of the response is used. A reply that is not a
            // FENROBEXResponse makes GetRecord throw NullReferenceException. A first record of
            // another type leaves null here, which fails on the Configuration access below.
            InstantConfigurationRecord getConfigurationsRecord = (TPQZxmlReader.ReadMessage(TTBinaryXMLStrResponse) as FENROBEXResponse).GetRecord(0) as InstantConfigurationRecord;


            string chipNum = "";
            // chipNum takes the value stored under LastConfigurationChangeTime; it is then passed
            // to HandleMasterReport, BuildOutput and the custom-path move.
            chipNum = getConfigurationsRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.LastConfigurationChangeTime);
            string feederName;
            // The feeder name falls back to the number as text, so feederID 4 with no configured
            // name gives "4". A feederID of 0 then overrides either result with an empty string.
            if (!getConfigurationsRecord.Configuration.TryGetConfigurationValue<string>(Feeder, out feederName))
            {
                feederName = feederID.ToString();
            }
            if (0U == feederID)
            {
                feederName = string.Empty;
            }
            // Unlike the feeder lookup, this read has no fallback value.
            string StationName = getConfigurationsRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.LocationMeterName);

            string[] additionalConfigsForFooterArray;
            // Reads, for this component, the configurations that the summary's
            // AdditionalReportInfo names for the footer; the values come back through the out
            // array.
            GetFooterConfs(componentPhysicalName, complianceSummaryAllTimeRangeMain.AdditionalReportInfo.ConfigurationForFooter, out additionalConfigsForFooterArray);

            // Progress is reported as a pair: the component's share of the total, then a second
            // value that is 5, 10, BUILD_REPORT_PERCENT and 10 in turn in this method.
            HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 5 });
            // HandleMasterReport receives everything gathered above and returns the report that is
            // exported below.
            MasterReportBase rep = this.HandleMasterReport(clientUTCOffset, complianceTypeStr, additionalConfigsForFooterArray, complianceParametersSelection,
                            complianceSummaryAllTimeRangeMain, chipNum, feederName, StationName, reportImagePath);
            {
                HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 10 });
                HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, BUILD_REPORT_PERCENT });

                // File time is the MsrPrmRequestTimeRange value of configurationRequest shifted by
                // the client's UTC offset, taken as TicksTelroLor; it feeds BuildOutput.
                long GetFileRecordTicks = (configurationRequest.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.MsrPrmRequestTimeRange) + clientUTCOffset).TicksTelroLor;
                PQReportOutput tmpOutput = this.BuildOutput(complianceSummaryAllTimeRangeMain.ComplianceName, componentPhysicalName, chipNum, GetFileRecordTicks);
                // The output is registered in _outputs before the PDF is written, so an exception
                // during export leaves it in the list.
                _outputs.Add(tmpOutput);

                // Writes the PDF to the output's current OutputFullName, so the moves below act on
                // a file that already exists.
                rep.ExportReportToPDF(tmpOutput.OutputFullName);
                HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 10 });

                //有自定義的輸出路徑就使用自定義的輸出路徑
                string customReportFilePath;
                // A custom path found in _confAndValContainer, not in configurationRequest, takes
                // precedence over the default folder.
                if (_confAndValContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.CustomReportFilePath, out customReportFilePath))
                {
                    this.HandleReportMoveFilesToCustomPath(_confAndValContainer, tmpOutput, componentPhysicalName, chipNum, feederID);

                }
                else if (!string.IsNullOrEmpty(_defaultFolderPath))
                {
                    // Only the default-folder move updates OutputFullName here, using the path
                    // MoveOutputFilesToDefaultFolder returns. With neither a custom path nor a
                    // default folder, the PDF stays where it was written.
                    tmpOutput.OutputFullName = this.MoveOutputFilesToDefaultFolder(_defaultFolderPath, tmpOutput.OutputFullName);
                }
            }

            // No path returns another state; failures surface only as exceptions.
            return TaskStateCode.FinishedSuccessfully;
        }

        /// <summary>
        /// Returns the chart limits as a two-item list: index 0 holds the plain min/max limits per
        /// rule, and index 1 the by-target limits flagged IsLimitsByTarget. With
        /// IsIncludeAllRulesLimits, the list is built once and cached under RegularChart whatever
        /// the calling chart type, so regular and scatter charts of one summary share the same
        /// objects. With a RuleIDList, a fresh list holds only the listed rules; otherwise both
        /// items stay empty.
        /// </summary>
        List<RuleMinMaxLimits> GetChartLimits(Dictionary<FENROBEX.PowerQuality.Enums.ChartTypeEnum, List<RuleMinMaxLimits>> chartTypeToRuleLimits, ComplianceStatisticParamSummary complianceStatisticParamSummary, StatisticChartSummaryInfo statisticChartSummaryInfo)
        {
            RuleMinMaxLimits tmpRuleMinMaxLimits;
            RuleMinMaxLimits tmpLimitsByTargetRuleMinMaxLimits;
            List<RuleMinMaxLimits> chartLimitsList;
            FENROBEX.PowerQuality.Enums.RuleLimitTypeEnum ruleLimitType = default(FENROBEX.PowerQuality.Enums.RuleLimitTypeEnum);
            // Include-all case: reuse the cached list when an earlier chart of this summary has
            // already built it.
            if (statisticChartSummaryInfo.IsIncludeAllRulesLimits)
            {
                //拿所有的规则限值画出图表
                if (false == chartTypeToRuleLimits.TryGetValue(FENROBEX.PowerQuality.Enums.ChartTypeEnum.RegularChart, out chartLimitsList))
                {
                    // Both RuleMinMaxLimits objects go into the list before being filled, so the
                    // list items fill through these references.
                    chartLimitsList = new List<RuleMinMaxLimits>();
                    tmpRuleMinMaxLimits = new RuleMinMaxLimits();
                    tmpLimitsByTargetRuleMinMaxLimits = new RuleMinMaxLimits();
                    tmpLimitsByTargetRuleMinMaxLimits.IsLimitsByTarget = true;
                    chartLimitsList.Add(tmpRuleMinMaxLimits);
                    chartLimitsList.Add(tmpLimitsByTargetRuleMinMaxLimits);
                    foreach (var tmpComplianceStatisticRuleSummary in complianceStatisticParamSummary.StatisticRulesSummaryList)
                    {
                        // Each rule's limits come from its first result only; an empty result map
                        // makes First throw.
                        StatisticSummary tmpStatisticSummary = tmpComplianceStatisticRuleSummary.ParamToStatisticRes.Values.First();
                        // In this case, a rule whose first result has no HighLimit is skipped
                        // entirely, LowLimit included.
                        if (null != tmpStatisticSummary.HighLimit)
                        {
                            float limitMax = tmpStatisticSummary.HighLimit.GetLimitForChart(out ruleLimitType);
                            float limitMin = tmpStatisticSummary.LowLimit.GetLimitForChart(out ruleLimitType);

                            tmpRuleMinMaxLimits.AddRule(limitMin, limitMax, tmpComplianceStatisticRuleSummary.TimePercentLimit);
                            // By-target limits are added only for rules whose first result is an
                            // IntervalByTargetSummary, so index 1 may hold fewer rules than index
                            // 0. For example, with R1 as an interval-by-target rule and R2 as a
                            // plain one, index 0 gets R1 and R2 while index 1 gets only R1.
                            if (tmpStatisticSummary is FENROBEX.PowerQuality.Results.IntervalByTargetSummary)
                            {
                                FENROBEX.PowerQuality.Results.IntervalByTargetSummary tmpIntervalByTargetSummary = tmpStatisticSummary as FENROBEX.PowerQuality.Results.IntervalByTargetSummary;
                                float limitMaxTarget = tmpIntervalByTargetSummary.HighLimitByTarget.GetLimitForChart(out ruleLimitType);
                                float limitMinTarget = tmpIntervalByTargetSummary.LowLimitByTarget.GetLimitForChart(out ruleLimitType);

                                tmpLimitsByTargetRuleMinMaxLimits.AddRule(limitMinTarget, limitMaxTarget, tmpComplianceStatisticRuleSummary.TimePercentLimit);
                            }
                        }
                    }
                    // Cached under RegularChart whatever chart type called, so later include-all
                    // charts of any type reuse this list.
                    chartTypeToRuleLimits.Add(FENROBEX.PowerQuality.Enums.ChartTypeEnum.RegularChart, chartLimitsList);
                }
            }
            else if (null != statisticChartSummaryInfo.RuleIDList && 0 < statisticChartSummaryInfo.RuleIDList.Count)
            {
                //只拿正在畫的圖表的包含的規則限值畫出圖表
                chartLimitsList = new List<RuleMinMaxLimits>();
                tmpRuleMinMaxLimits = new RuleMinMaxLimits();
                tmpLimitsByTargetRuleMinMaxLimits = new RuleMinMaxLimits();
                tmpLimitsByTargetRuleMinMaxLimits.IsLimitsByTarget = true;
                chartLimitsList.Add(tmpRuleMinMaxLimits);
                chartLimitsList.Add(tmpLimitsByTargetRuleMinMaxLimits);
                foreach (var tmpComplianceStatisticRuleSummary in complianceStatisticParamSummary.StatisticRulesSummaryList)
                {
                    // Example: with rules R1, R2 and R3 and a RuleIDList of {R3, R9}, only R3's
                    // limits are added, and R9 matches nothing. This case builds a new list on
                    // every call and does not use the cache.
                    if (statisticChartSummaryInfo.RuleIDList.Contains(tmpComplianceStatisticRuleSummary.RuleID))
                    {
                        StatisticSummary tmpStatisticSummary = tmpComplianceStatisticRuleSummary.ParamToStatisticRes.Values.First();
                        float limitMax = tmpStatisticSummary.HighLimit.GetLimitForChart(out ruleLimitType);
                        float limitMin = tmpStatisticSummary.LowLimit.GetLimitForChart(out ruleLimitType);

                        tmpRuleMinMaxLimits.AddRule(limitMin, limitMax, tmpComplianceStatisticRuleSummary.TimePercentLimit);
                        if (tmpStatisticSummary is FENROBEX.PowerQuality.Results.IntervalByTargetSummary)
                        {
                            FENROBEX.PowerQuality.Results.IntervalByTargetSummary tmpIntervalByTargetSummary = tmpStatisticSummary as FENROBEX.PowerQuality.Results.IntervalByTargetSummary;
                            float limitMaxTarget = tmpIntervalByTargetSummary.HighLimitByTarget.GetLimitForChart(out ruleLimitType);
                            float limitMinTarget = tmpIntervalByTargetSummary.LowLimitByTarget.GetLimitForChart(out ruleLimitType);

                            tmpLimitsByTargetRuleMinMaxLimits.AddRule(limitMinTarget, limitMaxTarget, tmpComplianceStatisticRuleSummary.TimePercentLimit);
                        }
                    }
                }
            }
            else
            {
                // No rules to draw: two empty RuleMinMaxLimits, so callers indexing [0] and [1]
                // still find both items.
                chartLimitsList = new List<RuleMinMaxLimits>();
                tmpRuleMinMaxLimits = new RuleMinMaxLimits();
                tmpLimitsByTargetRuleMinMaxLimits = new RuleMinMaxLimits();
                tmpLimitsByTargetRuleMinMaxLimits.IsLimitsByTarget = true;
                chartLimitsList.Add(tmpRuleMinMaxLimits);
                chartLimitsList.Add(tmpLimitsByTargetRuleMinMaxLimits);
            }
            return chartLimitsList;
        }
    }

}
