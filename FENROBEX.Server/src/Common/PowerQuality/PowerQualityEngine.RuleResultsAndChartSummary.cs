/*
 * Helpers for the power quality compliance run. They expand coarse max/min parameter data into one
 * sample per sync interval. They map custom result codes to a compliance result and a tag, decide
 * which inner rules of a statistic rule are reported, and keep a per-time-range cache of
 * data-availability verdicts. They also copy a system error name into a log entry and build chart
 * and text-field summary descriptors from a compliance parameter's UI element list. All methods
 * are static and share no fields; state passes only through ref/out parameters, the caller's cache
 * dictionary and the log object.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Data;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.Log;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        #region Init Rule Result Class For Run Statistic

        /// <summary>
        /// When the flag is false, or the flag is true but no events were collected, the method
        /// only passes the sample count through and leaves the parameter and data untouched.
        /// Otherwise it switches the parameter back to the original sync interval and sets the
        /// count to 1. It replaces both data containers with expanded copies in which every source
        /// point is repeated once per sync interval that fits in 60 seconds. Each copy keeps the
        /// point's max and min value.
        /// </summary>
        internal static void GetOriginalPrmDataIfNeeded(SyncInterval originalSyncInterval, bool isNeedToChangeSyncIntervalToGetMoreData, List<PQEvent> tempPQEventList, int numOfHighResSamplesInOriginalSync,
            ref MeasurementParameterBase updatedMsrPrm, out int numOfHighResSamplesInOriginalSyncUpdated, ref ParameterDataAndTimeRange<float> curMsrPrmDataMAX, ref ParameterDataAndTimeRange<float> curMsrPrmDataMIN)
        {
            if (isNeedToChangeSyncIntervalToGetMoreData)
            {
                if (tempPQEventList.Count == 0)
                {
                    // Without events there is nothing to resample, so the caller keeps working at
                    // the current resolution.
                    numOfHighResSamplesInOriginalSyncUpdated = numOfHighResSamplesInOriginalSync;
                    return;
                }

                // After expansion each entry covers exactly one original sync interval, so one
                // high-resolution sample stands for one entry.
                numOfHighResSamplesInOriginalSyncUpdated = 1;//work with high resolution
                // The SyncInterval change is applied to the object returned by Clone, and the ref
                // is repointed to it, rather than to the instance the caller passed in.
                updatedMsrPrm = updatedMsrPrm.Clone() as MeasurementParameterBase;
                updatedMsrPrm.SyncInterval = originalSyncInterval;
                // Tick width of one sync interval; it is both the length of each new entry and the
                // step between consecutive entries.
                var dataWidthTicks = PQZTimeSpan.FromSeconds(updatedMsrPrm.SyncInterval.TimeIntervalInSec).TicksTelroLor;
                // Integer truncation: a 10 s interval gives 6 copies per point and a 7 s interval
                // gives 8 (8.57 truncated). An interval longer than 60 s gives 0, so the inner
                // loop never runs and each point is still added once.
                int numOfSyncToEqualGetDataPoint = (int)(60.0 / updatedMsrPrm.SyncInterval.TimeIntervalInSec);
                // Capacity only; sized from the MAX start list, which is expected to have as many
                // entries as HistoricalDataList.
                int newSize = numOfSyncToEqualGetDataPoint * curMsrPrmDataMAX.StartTimeList.Count;
                List<long> newStartTimeList = new List<long>(newSize);
                List<long> newEndTimeList = new List<long>(newSize);
                List<float> newMaxList = new List<float>(newSize);
                List<float> newMinList = new List<float>(newSize);
                long tempStartTime;
                long tempEndTime;
                // MIN values are read with the same index as MAX, so the MIN container must hold
                // at least as many values, aligned point by point.
                for (int i = 0; i < curMsrPrmDataMAX.HistoricalDataList.Count; i++)
                {
                    tempStartTime = curMsrPrmDataMAX.StartTimeList[i];
                    // End times are rebuilt as start plus one sync width; the source end times are
                    // not used.
                    tempEndTime = tempStartTime + dataWidthTicks;
                    newStartTimeList.Add(tempStartTime);
                    newEndTimeList.Add(tempEndTime);
                    newMaxList.Add(curMsrPrmDataMAX.HistoricalDataList[i]);
                    newMinList.Add(curMsrPrmDataMIN.HistoricalDataList[i]);

                    // Starts at 1 because the first sub-interval of the point was added above.
                    // Example: point at tick T with 6 copies yields starts T, T+w, …, T+5w.
                    for (int j = 1; j < numOfSyncToEqualGetDataPoint; j++)
                    {
                        tempStartTime += dataWidthTicks;
                        tempEndTime += dataWidthTicks;
                        newStartTimeList.Add(tempStartTime);
                        newEndTimeList.Add(tempEndTime);
                        newMaxList.Add(curMsrPrmDataMAX.HistoricalDataList[i]);
                        newMinList.Add(curMsrPrmDataMIN.HistoricalDataList[i]);
                    }
                }

                // MAX and MIN containers are built on the same start and end list instances.
                curMsrPrmDataMAX = new ParameterDataAndTimeRange<float>(newStartTimeList, newEndTimeList, newMaxList);
                curMsrPrmDataMIN = new ParameterDataAndTimeRange<float>(newStartTimeList, newEndTimeList, newMinList);
                return;
            }

            // Flag false: data stays at the resolution it was fetched in.
            numOfHighResSamplesInOriginalSyncUpdated = numOfHighResSamplesInOriginalSync;
        }

        /// <summary>
        /// Values below 1000 are standard results and are returned as given with a null tag. A
        /// value of 1000 or more is looked up in the custom map. If found, the mapped result type
        /// and its tag are returned. With a null map or a missing key, the input result comes back
        /// unchanged and the tag stays null.
        /// </summary>
        internal static ComplianceResultEnum FindResultTag(ComplianceResultEnum res, Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfo, out string ruleResultTag)
        {
            ruleResultTag = null;
            var complianceResultEnum = res;

            CustomResultInfo customResultInfo;
            if (resultCodeToCustomResultInfo != null && 1000 <= (int)res && resultCodeToCustomResultInfo.TryGetValue((int)res, out customResultInfo))
            {
                complianceResultEnum = customResultInfo.ComplianceResultType;
                ruleResultTag = customResultInfo.ResultTag;
            }

            return complianceResultEnum;
        }


        /// <summary>
        /// Under ShowByDuration, an inner rule is marked for adding when it is NotComply or
        /// NotComply_Note in any time range. The method returns true as soon as every inner rule is
        /// marked, or at the end if at least one is. Every inner result visited is folded into
        /// prmRes and clears isNoLimitForAllRules unless it is NoLimit. After an early return,
        /// results of the remaining time ranges are not folded in. Any other condition marks all
        /// inner rules and returns true without touching prmRes. Zero inner rules returns false
        /// under ShowByDuration.
        /// </summary>
        internal static bool IsNeedToAddRule(ComplianceParam complianceParam, ComplianceRuleSummaryDetail summaryForRuleInDifferentTimeRange, out List<bool> isNeedToAddInnerRuleList,
            ref bool isNoLimitForAllRules, ref ComplianceResultEnum prmRes, Dictionary<int, CustomResultInfo> resultCodeToCustomResultInfo)
        {
            isNeedToAddInnerRuleList = new List<bool>();
            var numOfInnerRules = summaryForRuleInDifferentTimeRange.GetNumOfInnerRules();
            if (complianceParam.ShowingResultSummaryCondition == ShowingResultSummaryConditionEnum.ShowByDuration)
            {
                var numOfTimeRanges = summaryForRuleInDifferentTimeRange.GetNumOfTimeRanges();

                for (int i = 0; i < numOfInnerRules; i++)
                {
                    isNeedToAddInnerRuleList.Add(false);
                }

                // Example: 2 inner rules, 3 ranges. Range 0 rule 1 is NotComply, giving [false,
                // true]. Range 1 rule 0 is NotComply, giving [true, true], so it returns true
                // before range 2 is visited.
                for (int i = 0; i < numOfTimeRanges; i++)
                {
                    var res = summaryForRuleInDifferentTimeRange.GetDataAvailableResInTimeRange(i);

                    for (int j = 0; j < numOfInnerRules; j++)
                    {
                        var curRes = summaryForRuleInDifferentTimeRange.GetInnerRuleResultInTimeRange(i, j);
                        // prmRes accumulates over every visited (range, rule) pair, with custom
                        // codes resolved through the map.
                        FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(curRes, ref prmRes, resultCodeToCustomResultInfo);
                        if (curRes != ComplianceResultEnum.NoLimit)
                        {
                            isNoLimitForAllRules = false;
                        }

                        if (curRes == ComplianceResultEnum.NotComply || curRes == ComplianceResultEnum.NotComply_Note)
                        {
                            isNeedToAddInnerRuleList[j] = true;
                            bool isNeedToAddAll = true;
                            // Checks whether every inner rule is now marked; only then can the
                            // scan stop early.
                            foreach (var isNeedToAddElement in isNeedToAddInnerRuleList)
                            {
                                if (isNeedToAddElement == false)
                                {
                                    isNeedToAddAll = false;
                                    break;
                                }
                            }

                            if (isNeedToAddAll == true)
                            {
                                return true;
                            }
                        }
                    }

                }
                // No early exit happened; a single marked inner rule is enough to report the rule.
                foreach (var isNeedToAddElement in isNeedToAddInnerRuleList)
                {
                    if (isNeedToAddElement == true)
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < numOfInnerRules; i++)
                {
                    isNeedToAddInnerRuleList.Add(true);
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Event limits, or a parameter taken exactly as defined, need one data set. In that case
        /// MIN is pointed at the same container as MAX, so both refs refer to one object. Otherwise
        /// the overload with two outputs fills separate MAX and MIN containers for time range j.
        /// </summary>
        internal static void GetMinMaxPrmData(ComplianceParam complianceParam, List<MeasurementParameterBase> updatedMsrPrmList, ParameterDataContainer<float> parameterDataContainer, int j, int numOfTimeRange, long startTimeTicksInterval,
            long endTimeTicksInterval, ref MeasurementParameterBase updatedMsrPrm, ref ParameterDataAndTimeRange<float> curMsrPrmDataMAX, ref ParameterDataAndTimeRange<float> curMsrPrmDataMIN, ComplianceLimitTypeEnum complianceLimitTypeEnum)
        {
            if (complianceLimitTypeEnum == ComplianceLimitTypeEnum.EventLimit || complianceParam.IsTakePrmAsItDefined)
            {
                GetMsrPrmTimeRangeAndData(updatedMsrPrmList, parameterDataContainer, j, numOfTimeRange, startTimeTicksInterval, endTimeTicksInterval, ref updatedMsrPrm, ref curMsrPrmDataMAX);
                curMsrPrmDataMIN = curMsrPrmDataMAX;

            }
            else
            {
                GetMsrPrmTimeRangeAndData(updatedMsrPrmList, parameterDataContainer, j, numOfTimeRange, startTimeTicksInterval, endTimeTicksInterval, ref updatedMsrPrm, ref curMsrPrmDataMAX, ref curMsrPrmDataMIN);
            }
        }
        #endregion

        #region Compliance Run


        //Function tries to take data from timeRange to noDataFlagMap if exists.
        //Else calculates data availability response, adds it to noDataFlagMap 
        private static ComplianceResultEnum CheckNoDataByBinaryExistance(FENROBEXLocalComponent comp, double minDataAvailability, Dictionary<TimeRange, ComplianceResultEnum> timeRangeToNoDataFlagMap, long compliancePrmStartTimeTicks, long compliancePrmEndTimeTicks, TimeRange timeRange)
        {
            // The cache is keyed by timeRange, while the availability itself is computed from the
            // two tick arguments. A later call with an equal key returns the stored verdict even
            // if the ticks differ.
            ComplianceResultEnum res;
            if (!timeRangeToNoDataFlagMap.TryGetValue(timeRange, out res))
            {
                long startTimeTicksaIntervalCompliance2;
                long endTimeTicksaIntervalCompliance2;
                long startTimeCompliance;
                long endTimeCompliance;
                long numOfDurationTicks;
                // The request window is shifted through the composer manager first; only the
                // shifted start and end are used for the availability query.
                DataComposerManager.InitShiftTimeOfRequest(comp, compliancePrmStartTimeTicks,
                    compliancePrmEndTimeTicks, true, out startTimeTicksaIntervalCompliance2,
                    out startTimeCompliance, out endTimeTicksaIntervalCompliance2,
                    out endTimeCompliance, out numOfDurationTicks);

                double dataAvailabilityPercentage = comp.GetDataAvalilablePercentage(startTimeCompliance, endTimeCompliance);
                // Example with minDataAvailability 80: 95 gives Comply, 50 gives
                // Insufficient_Data, and 0 or less gives NoData. Comply here only means enough
                // data exists, not that limits were met.
                if (dataAvailabilityPercentage > 0)
                {
                    if (dataAvailabilityPercentage >= minDataAvailability)
                    {
                        res = ComplianceResultEnum.Comply;
                    }
                    else
                    {
                        res = ComplianceResultEnum.Insufficient_Data;
                    }
                }
                else
                {
                    res = ComplianceResultEnum.NoData;
                }
                // Stored after computing so repeated checks of the same range skip the
                // availability query.
                timeRangeToNoDataFlagMap[timeRange] = res;
            }
            return res;
        }

        /// <summary>
        /// The log entry is changed only when a reason is found. For SystemError, the param
        /// summaries are searched. For GeneralError, the enum description is written. Any other
        /// result leaves logData as it was.
        /// </summary>
        internal static void FindSystemErrorForLog(LogData logData, ComplianceSummary complianceClassResult)
        {
            if (complianceClassResult.Result == ComplianceResultEnum.SystemError)
            {
                //some of the rule params had returned with system error need to find and print the error
                foreach (var paramSummary in complianceClassResult.ParamsSummaryList)
                {
                    // Only params that themselves report SystemError are inspected; the rest are
                    // skipped.
                    if (paramSummary.ComplianceResultType == ComplianceResultEnum.SystemError)
                    {
                        if (paramSummary is ComplianceStatisticParamSummary)
                        {
                            ComplianceStatisticParamSummary bb = paramSummary as ComplianceStatisticParamSummary;
                            // A statistic param with no rule summaries has no more specific cause,
                            // so the param's own result name is logged.
                            if (bb.StatisticRulesSummaryList.Count == 0)
                            {
                                logData.LogType = EventLogEntryType.Error;
                                logData.LogMessage = paramSummary.ComplianceResultType.ToString();
                            }
                            foreach (var rule in bb.StatisticRulesSummaryList)
                            {
                                if (rule.Result == ComplianceResultEnum.SystemError)
                                {
                                    foreach (var ruleInner in rule.ParamToStatisticRes)
                                    {
                                        var res = ruleInner.Value.Result;
                                        // The listed values are ordinary rule outcomes; the first
                                        // inner result outside them is taken as the error. Because
                                        // the loops continue after a match, a later rule or param
                                        // can overwrite the message, so the last match wins.
                                        if (res != ComplianceResultEnum.Comply &&
                                            res != ComplianceResultEnum.NoData &&
                                            res != ComplianceResultEnum.Statistics_Is_Not_Relevant &&
                                            res != ComplianceResultEnum.Insufficient_Data &&
                                            res != ComplianceResultEnum.Pattern_Recognition_In_Progress_Result &&
                                            res != ComplianceResultEnum.NotComply &&
                                            res != ComplianceResultEnum.NotComply_Note)
                                        {
                                            logData.LogType = EventLogEntryType.Error;
                                            logData.LogMessage = res.ToString();
                                            // Leaves only the loop over this rule's parameter
                                            // results; the remaining rules and params are still
                                            // searched.
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        else if (paramSummary is ComplianceEventParamSummary)
                        {
                            ComplianceEventParamSummary bb = paramSummary as ComplianceEventParamSummary;
                            if (bb.ComplianceResultType == ComplianceResultEnum.SystemError)
                            {
                                foreach (var rule in bb.EventRulesSummaryList)
                                {
                                    var res = rule.Result;
                                    //Event rule system error is only for result comply, not comply, no data, insufficient
                                    if (res != ComplianceResultEnum.Comply &&
                                        res != ComplianceResultEnum.NotComply &&
                                        res != ComplianceResultEnum.NoData &&
                                        res != ComplianceResultEnum.Insufficient_Data &&
                                        res != ComplianceResultEnum.NA_Event_Status_Error)
                                    {
                                        logData.LogType = EventLogEntryType.Error;
                                        logData.LogMessage = res.ToString();
                                        break;
                                    }

                                }
                            }
                        }
                    }
                }

            }
            else if (complianceClassResult.Result == ComplianceResultEnum.GeneralError)
            {
                logData.LogType = EventLogEntryType.Error;
                logData.LogMessage = ComplianceResultEnum.GeneralError.Description();
            }
        }
        #endregion

        #region BuildChartSummary

        /// <summary>
        /// Returns a null list when the parameter has no UI element list. Otherwise it produces one
        /// summary per ChartInfo or TxtFieldInfo element, in input order, and skips other element
        /// types. Charts either gather parameters from all statistic rule results, or take them
        /// from the chart's topology maps. Table charts instead carry static table data. Every
        /// parameter taken from configuration is rebased onto the given feeder, network and source.
        /// </summary>
        internal static void BuildChartSummary(TopologyEnum complianceTopologyEnum, ComplianceParam complianceParam, List<ComplianceStatisticRuleSummary> statisticRulesResultList, uint feeder, uint network,
            uint source, out List<UIElementSummaryInfo> chartInfoList)
        {
            chartInfoList = null;

            if (complianceParam.ChartDataInfoList != null)
            {
                chartInfoList = new List<UIElementSummaryInfo>();
                // Declared outside the loop, so each branch that uses it must assign it before
                // reading; both branches do so through TryGetValue or an explicit assignment.
                List<MeasurementParameterBase> tempList = null;
                for (int i = 0; i < complianceParam.ChartDataInfoList.Count; i++)
                {
                    UIElementInfo uiElementInfo = complianceParam.ChartDataInfoList[i];
                    if (uiElementInfo is ChartInfo)
                    {
                        ChartInfo chartInfo = uiElementInfo as ChartInfo;
                        ChartSummaryInfo chartSummaryInfo = null;

                        HashSet<MeasurementParameterBase> PrmSet = new HashSet<MeasurementParameterBase>();
                        if (chartInfo.IsTakeAllPrmsFromRules)
                        {
                            #region Take All Prm From Rules

                            // The set keeps one copy of each result parameter, by the parameter
                            // type's own equality.
                            foreach (var statRuleRes in statisticRulesResultList)
                            {
                                foreach (var prmRes in statRuleRes.ParamToStatisticRes)
                                {
                                    PrmSet.Add(prmRes.Key);
                                }
                            }

                            MeasurementParameterBase msrPrmB = null;

                            List<string> polynoms = new List<string>();
                            if (chartInfo.ChartType == ChartTypeEnum.ScatterChart)
                            {
                                // For scatter charts, the B parameter is overwritten by every rule
                                // with a non-empty list for this topology, so the last such rule's
                                // first parameter wins. Polynomials from all rules are
                                // concatenated.
                                foreach (var statRule in complianceParam.ListOfStatisticRuleAndParams)
                                {
                                    statRule.LimitByMeasurePrmMap.TryGetValue(complianceTopologyEnum, out tempList);
                                    if (tempList != null && tempList.Count > 0)
                                    {
                                        msrPrmB = tempList.First();
                                        msrPrmB = UpdateMsrPrmPoint(feeder, network, source, msrPrmB);
                                    }
                                    if (statRule.PolynomStrList != null)
                                    {
                                        polynoms.AddRange(statRule.PolynomStrList);

                                    }
                                }
                            }
                            chartSummaryInfo = CreateStatisticChartInfo(chartInfo, PrmSet, msrPrmB, polynoms);
                            #endregion
                        }
                        else if (chartInfo.ChartType != ChartTypeEnum.TableChart)
                        {
                            MeasurementParameterBase msrPrmB = null;

                            // A single map entry is used whatever the topology.
                            if (chartInfo.TopologyToParamListAMap.Count == 1)
                            {
                                foreach (var tempList2 in chartInfo.TopologyToParamListAMap.Values)
                                {
                                    tempList = tempList2;
                                }
                            }
                            else
                            {
                                tempList = null;
                                // Open_Delta reuses the DELTA lists. A topology not listed here
                                // leaves tempList null, so the chart gets an empty parameter set.
                                switch (complianceTopologyEnum)
                                {
                                    case TopologyEnum.Unsupported:
                                        chartInfo.TopologyToParamListAMap.TryGetValue(TopologyEnum.Unsupported, out tempList);
                                        break;
                                    case TopologyEnum.Open_Delta:
                                    case TopologyEnum.DELTA:
                                        chartInfo.TopologyToParamListAMap.TryGetValue(TopologyEnum.DELTA, out tempList);
                                        break;
                                    case TopologyEnum.WYE:
                                        chartInfo.TopologyToParamListAMap.TryGetValue(TopologyEnum.WYE, out tempList);
                                        break;
                                    case TopologyEnum.SinglePhase:
                                        chartInfo.TopologyToParamListAMap.TryGetValue(TopologyEnum.SinglePhase, out tempList);
                                        break;
                                }
                            }


                            // The null check in the loop condition covers a topology with no entry
                            // in the map.
                            for (int j = 0; tempList != null && j < tempList.Count; j++)
                            {
                                PrmSet.Add(UpdateMsrPrmPoint(feeder, network, source, tempList[j]));
                            }
                            List<MeasurementParameterBase> tempListB = null;
                            if (chartInfo.ChartType == ChartTypeEnum.ScatterChart)
                            {
                                if (chartInfo.TopologyToParamBMap.Count == 1)
                                {
                                    foreach (var tempList2 in chartInfo.TopologyToParamBMap.Values)
                                    {
                                        tempListB = tempList2;
                                    }
                                }
                                else
                                {
                                    // tempListB starts null, so an unlisted topology or a missing
                                    // key leaves no B parameter.
                                    switch (complianceTopologyEnum)
                                    {
                                        case TopologyEnum.Unsupported:
                                            chartInfo.TopologyToParamBMap.TryGetValue(TopologyEnum.Unsupported, out tempListB);
                                            break;
                                        case TopologyEnum.Open_Delta:
                                        case TopologyEnum.DELTA:
                                            chartInfo.TopologyToParamBMap.TryGetValue(TopologyEnum.DELTA, out tempListB);
                                            break;
                                        case TopologyEnum.WYE:
                                            chartInfo.TopologyToParamBMap.TryGetValue(TopologyEnum.WYE, out tempListB);
                                            break;
                                        case TopologyEnum.SinglePhase:
                                            chartInfo.TopologyToParamBMap.TryGetValue(TopologyEnum.SinglePhase, out tempListB);
                                            break;
                                    }
                                }
                                // Only the first B parameter is used as the scatter chart's second
                                // axis.
                                if (tempListB != null && tempListB.Count > 0)
                                {
                                    msrPrmB = tempListB.First();
                                    msrPrmB = UpdateMsrPrmPoint(feeder, network, source, msrPrmB);
                                }
                            }
                            chartSummaryInfo = CreateStatisticChartInfo(chartInfo, PrmSet, msrPrmB, chartInfo.PolynomLimits);
                        }
                        else
                        {
                            // Table charts take no parameters; only title and static table content
                            // are copied.
                            chartSummaryInfo = new StatisticChartSummaryInfo(chartInfo.ChartType, chartInfo.IsOnlyForReport);
                            chartSummaryInfo.ChartTitleCode = chartInfo.ChartTitleCode;
                            chartSummaryInfo.StaticTableHeader = chartInfo.StaticDataTableHeader;
                            chartSummaryInfo.StaticTable = chartInfo.StaticDataTable;
                        }

                        chartInfoList.Add(chartSummaryInfo);
                    }
                    else if (uiElementInfo is TxtFieldInfo)
                    {
                        // Text fields carry only their code and the report-only flag.
                        TxtFieldSummaryInfo txtFieldSummaryInfo = new TxtFieldSummaryInfo(((uiElementInfo as TxtFieldInfo).TxtFieldCode), uiElementInfo.IsOnlyForReport);

                        chartInfoList.Add(txtFieldSummaryInfo);
                    }
                }
            }
        }

        /// <summary>
        /// A StatisticChart with statistics settings becomes a StatisticsChartSummaryInfo with
        /// range and mode settings and the parameter list; B and polynomials are not used there.
        /// Every other case, including a StatisticChart without settings, becomes a
        /// StatisticChartSummaryInfo with rule IDs, parameters, B parameter, axis limits and
        /// polynomials. Both kinds get the chart titles.
        /// </summary>
        private static ChartSummaryInfo CreateStatisticChartInfo(ChartInfo chartInfo, HashSet<MeasurementParameterBase> msrPrmSet, MeasurementParameterBase msrPrmB, List<string> polynomList)
        {
            var chartSummaryInfo = (ChartSummaryInfo)null;

            if (chartInfo.ChartType == ChartTypeEnum.StatisticChart && chartInfo.StatisticsChart != null)
            {
                {
                    StatisticsChartInfo staticticsChartInfo = null;
                    if (chartInfo.StatisticsChart != null)
                    {
                        staticticsChartInfo = chartInfo.StatisticsChart;
                    }

                    chartSummaryInfo = new StatisticsChartSummaryInfo(chartInfo.ChartType, chartInfo.IsOnlyForReport, staticticsChartInfo.NumberOFRanges, staticticsChartInfo.PercentageLow,
                        staticticsChartInfo.PercentageHigh, staticticsChartInfo.AutoDetecetMinMax, staticticsChartInfo.MinimumValue, staticticsChartInfo.MaximumValue, staticticsChartInfo.AutoRound,
                        staticticsChartInfo.Mode, staticticsChartInfo.IncludeFlaggedData);
                    (chartSummaryInfo as StatisticsChartSummaryInfo).MsrPrmsList = msrPrmSet.ToList();
                }

            }
            else
            {
                // Set order is not guaranteed, so the parameter list order may differ from
                // configuration order.
                chartSummaryInfo = new StatisticChartSummaryInfo(chartInfo.ChartType, chartInfo.IsOnlyForReport, chartInfo.IsChartIncludeLimits, chartInfo.RuleIDList,
                    msrPrmSet.ToList(), msrPrmB);

                (chartSummaryInfo as StatisticChartSummaryInfo).HarmonicChartMinMaxType = chartInfo.HarmonicChartMinMaxType;
                (chartSummaryInfo as StatisticChartSummaryInfo).AxisYHighLimit = chartInfo.AxisYHighLimit;
                (chartSummaryInfo as StatisticChartSummaryInfo).AxisYLowLimit = chartInfo.AxisYLowLimit;
                (chartSummaryInfo as StatisticChartSummaryInfo).PolynomList = new List<string>();
                // A null polynomial list leaves the empty list set above. Otherwise the strings
                // are copied into a new list, so later changes to the caller's list do not reach
                // the summary.
                if (polynomList != null)
                {
                    (chartSummaryInfo as StatisticChartSummaryInfo).PolynomList = new List<string>();
                    (chartSummaryInfo as StatisticChartSummaryInfo).PolynomList.AddRange(polynomList);
                }
            }

            // Titles are set after either branch, so both summary kinds carry them.
            chartSummaryInfo.ChartTitleCode = chartInfo.ChartTitleCode;
            chartSummaryInfo.ShortChartTitleCode = chartInfo.ShortChartTitleCode;
            return chartSummaryInfo;
        }

        /// <summary>
        /// Only NetworkFeederMeasurementParameter values are rebuilt; any other parameter is
        /// returned as passed. The rebuilt one takes network, feeder and source from
        /// GetSourceNetworkFeeder for its phase and group. Its quantity is forced to QAVG, and
        /// sync, calculation base, average type and harmonic are copied.
        /// </summary>
        private static MeasurementParameterBase UpdateMsrPrmPoint(uint feeder, uint network, uint source, MeasurementParameterBase msrPrmB)
        {

            if (msrPrmB is NetworkFeederMeasurementParameter)
            {
                var msrPrm = (NetworkFeederMeasurementParameter)msrPrmB;
                var phase = msrPrm.Phase;
                var group = msrPrm.Group;
                uint net;
                uint fdr;
                uint src;
                GetSourceNetworkFeeder(network, feeder, source, phase, group, out net, out fdr, out src);

                var calcBase = msrPrm.CalcultionBase;
                var sync = msrPrm.SyncInterval;
                // QAVG is used regardless of the original parameter's quantity.
                var quantity = QuantityEnum.QAVG;
                var aggType = msrPrm.AvgType;
                var harmonic = msrPrm.HarmonicNum;
                // Both branches use the same sync interval, since msrPrm and msrPrmB are the same
                // object; they differ only in passing null or the harmonic number.
                if (harmonic == null)
                {
                    msrPrmB = new NetworkFeederMeasurementParameter(net, fdr, src, phase, group, msrPrmB.SyncInterval, calcBase, quantity, aggType, null);
                }
                else
                {
                    msrPrmB = new NetworkFeederMeasurementParameter(net, fdr, src, phase, group, sync, calcBase, quantity, aggType, msrPrm.HarmonicNum);

                }


            }
            return msrPrmB;
        }

        /// <summary>
        /// The foreach casts each element to ChartInfo, so this overload requires a list holding
        /// only ChartInfo items. Each becomes an EventChartSummaryInfo with titles, event classes
        /// and static table data; a null list yields a null result.
        /// </summary>
        internal static void BuildChartSummary(ComplianceParam complianceParam, out List<UIElementSummaryInfo> chartInfoList)
        {
            chartInfoList = null;

            if (complianceParam.ChartDataInfoList != null)
            {
                chartInfoList = new List<UIElementSummaryInfo>();

                foreach (ChartInfo chartInfo in complianceParam.ChartDataInfoList)
                {
                    var eventChartSummaryInfo = new EventChartSummaryInfo(chartInfo.ChartType, chartInfo.IsOnlyForReport);
                    eventChartSummaryInfo.ChartTitleCode = chartInfo.ChartTitleCode;
                    eventChartSummaryInfo.ShortChartTitleCode = chartInfo.ShortChartTitleCode;
                    eventChartSummaryInfo.EventClassForChartList = chartInfo.EventClassList;
                    eventChartSummaryInfo.StaticTableHeader = chartInfo.StaticDataTableHeader;
                    eventChartSummaryInfo.StaticTable = chartInfo.StaticDataTable;
                    chartInfoList.Add(eventChartSummaryInfo);
                }
            }
        }

        #endregion
    }
}
