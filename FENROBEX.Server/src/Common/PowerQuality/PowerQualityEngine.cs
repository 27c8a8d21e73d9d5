/*
 * Evaluates a category-type statistic compliance rule and reports, for each parameter and each
 * category of the rule, which category the measured values fall in. The parameter list comes
 * either from the rule and topology, or from the single parameter whose MIN/MAX data the caller
 * supplied. CheckCategoryRule picks the rule's categories, loads interval data, by parameter batch
 * or time slice, to stay under an interval cap, and drops flagged intervals. It then computes
 * data-availability percentages and the overall min/max. Categories come from the max value
 * through FindRuleForValRange, and per-parameter results are folded into ruleResList at the end.
 */
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Results;
using static FENROBEX.PowerQuality.UpdateRes;
using FENROBEX.Server.Common.EventDetectionModule;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Components;

using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Cap on measurement intervals read at once; it is used to shrink the evaluation slice or
        /// to size the batch of parameters loaded together.
        /// </summary>
        private const int MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD = 100000;
        private const int MAX_NUM_OF_EVENTS_IN_COMPLIANCE_CHAPTER = 10000;
        private const short MAX_BINARY_INVESTIGATION_IN_HOURS = 23;
        private const short MIN_BINARY_CHECKING_FAILS_INVESTIGATION_IN_HOURS = 2;

        /// <summary>
        /// The result is written into ruleResList, one entry per category, and into
        /// paramToStatisticResList, one dictionary per category index mapping parameter to its
        /// CategorySummary. statisticRuleDataAvailableRes is only ever lowered, so it ends as the
        /// minimum full-data availability seen. Any structural problem with the rule appends
        /// FAILED_RULE to ruleResList and returns at once.
        /// </summary>
        private static void CheckCategoryRule(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, long evaluationPeriod, ComplianceResultEnum binaryExistanceResultForISN, float networkNominal, uint networkNum, uint feederNum, uint source, TopologyEnum complianceTopologyEnum,
                                          double minDataAvailabilityPercent, StatisticRuleAndParams statisticRule, List<PQEvent> PQEventList, ComplianceParam complianceParam,
                                          ParameterDataAndTimeRange<float> msrPrmDataMIN, ParameterDataAndTimeRange<float> msrPrmDataMAX, MeasurementParameterBase updatedMsrPrm,
                                          ConfigurationParameterAndValue timeShiftConfig, Dictionary<string, int> categoryTagToResultCodeMap, Dictionary<int,
                                          CustomResultInfo> resultCodeToCustomResultInfo, bool isFromClient, List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList,
                                          ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList, ref double statisticRuleDataAvailableRes, ref List<ComplianceResultEnum> ruleResList, CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            RuleLimitForPresentaionEnum StatisticChartRuleLimitTypeEnum = complianceParam.RuleLimitTypeForStatisticChart;
            RuleLimitForPresentaionEnum StatisticPresentationRuleLimitTypeEnum = complianceParam.RuleLimitTypeForStatisticPresentation;

            CategorySummary categorySummary = null;

            List<MeasurementParameterBase> measureParameterList = null;
            List<List<ComplianceResultEnum>> categoryResList =
                                              new List<List<ComplianceResultEnum>>();


            // Supplied data (msrPrmDataMAX not null) means exactly one parameter, updatedMsrPrm;
            // otherwise every parameter the rule resolves to for the topology is checked, and the
            // first one stands in for rule lookup and interval counting.
            int numOfParametersToComply;
            MeasurementParameterBase msrPrm;
            if (msrPrmDataMAX == null)
            {
                ComplianceResultEnum paramterTypeResult;
                GetMeasureParamList(statisticRule, complianceTopologyEnum, out measureParameterList, out paramterTypeResult);
                // A non-NONE result means the rule could not be mapped to parameters, so the rule
                // fails without looking at data.
                if (paramterTypeResult != ComplianceResultEnum.NONE)
                {
                    ruleResList.Add(ComplianceResultEnum.FAILED_RULE);
                    return;
                }

                numOfParametersToComply = measureParameterList.Count;
                msrPrm = measureParameterList.First();
            }
            else
            {
                numOfParametersToComply = 1;
                msrPrm = updatedMsrPrm;
            }
            bool isNeedToFilterByMoreCriterion = false;
            // The map is keyed by value range, and its lists hold the rule variants; more than one
            // key means the variant must be chosen with more criteria, such as the Isc/Il ratio.
            var ruleStatisticMap = FindRuleForNominalNetworkAndPhase(networkNominal, complianceTopologyEnum, statisticRule, msrPrm, calculatedConfigIEEE519);
            List<RuleStatisticCategory> ruleCategoryList = new List<RuleStatisticCategory>();
            // No rule for this nominal voltage, topology and parameter makes the whole rule fail.
            if ((ruleStatisticMap == null) || (ruleStatisticMap.Count == 0))
            {
                ruleResList.Add(ComplianceResultEnum.FAILED_RULE);
                return;
            }
            // With one entry the category list is fixed for the whole call. Every entry must be a
            // RuleStatisticCategory; a single other kind fails the rule.
            if (ruleStatisticMap.Count == 1)
            {
                List<RuleStatistic> ruleStatisticList = ruleStatisticMap.First().Value;
                int count = ruleStatisticList.Count;
                for (int i = 0; i < count; i++)
                {
                    if (!(ruleStatisticList[i] is RuleStatisticCategory ruleCategory))
                    {
                        ruleResList.Add(ComplianceResultEnum.FAILED_RULE);
                        return;
                    }
                    ruleCategoryList.Add(ruleCategory);
                }
            }
            else
            {
                // Categories are left empty here and filled per parameter by
                // GetValuesForInnerRulesUsingMoreCriterion.
                isNeedToFilterByMoreCriterion = true;
            }

            var compGuid = comp.CompGuid;
            List<RuleHighLowLimits> ruleHighLowLimitList = new List<RuleHighLowLimits>();
            // Resets ruleResList to one NONE per category; with a multi-entry map the list is
            // still empty, so ruleResList stays empty until the per-parameter call.
            GetValusForInnerRules(ruleCategoryList, ruleResList);



            double numOfColllectedData;

            int numOfMsrPrmToGetTogether = 0;
            long evalPeriod = evaluationPeriod;
            // Expected interval count for a full evaluation period of this parameter; it is the
            // denominator of both availability percentages.
            numOfColllectedData = NumOfIntervalsInFullData(evaluationPeriod, msrPrm);
            if (msrPrmDataMAX == null)
            {
                // If a full period would exceed the interval cap, the period comes back shorter
                // and data is read per parameter in time slices. Otherwise parameters are read
                // together in batches sized by CalcNumOfMsrPrmToGetTogether.
                evalPeriod = CalcEvaluationPeriodForNumOfIntervals(measureParameterList[0], evalPeriod, numOfColllectedData, MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD);
                if (evalPeriod == evaluationPeriod)
                {
                    numOfMsrPrmToGetTogether = CalcNumOfMsrPrmToGetTogether(numOfColllectedData, MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD);
                }
            }
            // The index is advanced inside the body: by a whole batch, by one parameter in sliced
            // mode, or by one for supplied data.
            for (int measureParameterIndex = 0; measureParameterIndex < numOfParametersToComply;)
            {
                int currentParameterIndex = measureParameterIndex;

                MeasurementParameterBase parameter = null;

                List<List<long>> msrPrmTicksForAllSelectedTimeBoundaries = null;
                List<List<long>> msrPrmIntervalForAllSelectedTimeBoundaries = null;
                List<List<float>> msrPrmMaxValForAllSelectedTimeBoundaries = null;
                List<List<float>> msrPrmMinValForAllSelectedTimeBoundaries = null;
                List<MeasurementParameterBase> measureParameterListForDynamicCalculation = new List<MeasurementParameterBase>();
                List<MeasurementParameterBase> updatedMeasureParameterListForDynamicCalculation = new List<MeasurementParameterBase>();
                int startResCount = 0;
                int endResCount = 0;
                ComplianceResultEnum measureRes = ComplianceResultEnum.NONE;
                if (msrPrmDataMAX == null)
                {
                    // Batch mode: takes up to numOfMsrPrmToGetTogether parameters from the current
                    // index. When that count is 0 the condition is false at once and nothing is
                    // taken here.
                    for (; startResCount < numOfMsrPrmToGetTogether && measureParameterIndex < numOfParametersToComply; measureParameterIndex++, startResCount++)
                    {
                        measureParameterListForDynamicCalculation.Add(measureParameterList[measureParameterIndex]);
                    }

                    if (measureParameterListForDynamicCalculation.Count > 0)
                    {

                        // Reads the whole time range for every parameter of the batch in one call,
                        // giving per-parameter lists of ticks, intervals, min and max values, and
                        // the updated parameters. A non-NONE result marks every parameter of the
                        // batch as failed below.
                        measureRes = GetDataAndTimeRange(comp, startTimeTicks, endTimeTicks, measureParameterListForDynamicCalculation,
                                                                                                                     measureParameterList[0].SyncInterval, false,
                                                                                statisticRule.ComplianceLimitType, networkNum, feederNum, source, complianceParam.IsTakePrmAsItDefined,
                                                                                isFromClient, out msrPrmTicksForAllSelectedTimeBoundaries,
                                                                                out msrPrmIntervalForAllSelectedTimeBoundaries,
                                                                                out msrPrmMinValForAllSelectedTimeBoundaries,
                                                                                out msrPrmMaxValForAllSelectedTimeBoundaries,
                                                                                out updatedMeasureParameterListForDynamicCalculation);
                    }
                    // Sliced mode: one parameter per outer pass; its data is read slice by slice
                    // in the time loop.
                    if (numOfMsrPrmToGetTogether == 0)
                    {
                        measureParameterListForDynamicCalculation.Add(measureParameterList[measureParameterIndex]);
                        measureParameterIndex++;
                    }
                    // Number of parameters processed by the inner loop in this pass.
                    endResCount = measureParameterListForDynamicCalculation.Count;
                }
                else
                {
                    // Supplied-data mode has one parameter, so one pass finishes the outer loop.
                    endResCount = 1;
                    measureParameterIndex++;
                }

                for (int prmResCount = 0; prmResCount < endResCount; prmResCount++)
                {
                    // Event list used to drop flagged intervals; in sliced mode it is replaced per
                    // slice with the events inside that slice.
                    List<PQEvent> PQEventListR = PQEventList;

                    long startTimeTicksRule = startTimeTicks;
                    bool isRuleCompleted = false;
                    List<ComplianceResultEnum> currentParamCategoryResList = new List<ComplianceResultEnum>();

                    // Must run before the category result list is sized, because with a
                    // multi-entry map it is what fills ruleCategoryList for this parameter.
                    if (GetValuesForInnerRulesUsingMoreCriterion(updatedMeasureParameterListForDynamicCalculation, isNeedToFilterByMoreCriterion, ruleStatisticMap, ruleCategoryList, ruleResList, calculatedConfigIEEE519) == ComplianceResultEnum.FAILED_RULE)
                    {
                        ruleResList.Add(ComplianceResultEnum.FAILED_RULE);
                        return;
                    }

                    // MAX_ENUM_VAL marks a category result as not yet decided; only such entries
                    // are later given a category code from the max value.
                    for (int categoryIndex = 0; categoryIndex < ruleCategoryList.Count; categoryIndex++)
                    {
                        currentParamCategoryResList.Add(ComplianceResultEnum.MAX_ENUM_VAL);
                    }

                    categoryResList.Add(currentParamCategoryResList);
                    List<RuleHighLowLimits> prmRuleHighLowLimitList = new List<RuleHighLowLimits>();

                    int msrPrmNumOfPieces;
                    int numOfMsrPrmCompliedFullData;

                    numOfMsrPrmCompliedFullData = 0;
                    msrPrmNumOfPieces = 0;
                    double complianceDataAvailablePercentFullData;
                    double statisticRuleDataAvailablePercent;

                    complianceDataAvailablePercentFullData = 0;
                    statisticRuleDataAvailablePercent = 0;

                    float maxValAllFullData;
                    float minValAllFullData;
                    ParameterDataAndTimeRange<float> prmDataHistoricalDataList = null;
                    ParameterDataAndTimeRange<float> prmDataHistoricalMinDataList = null;

                    List<float> prmMaxDataByIntervalList = null;
                    List<float> prmMinDataByIntervalList = null;

                    // Start values chosen so the first real interval replaces them; if they
                    // survive, no interval was counted and both become NaN below.
                    maxValAllFullData = float.MinValue;
                    minValAllFullData = float.MaxValue;
                    // A batch read error skips the time loop, and every category of this parameter
                    // takes that error.
                    if (measureRes == FENROBEX.Data.PowerQuality.Enums.ComplianceResultEnum.NONE)
                    {
                        // Walks the range in evalPeriod steps, and the last step is cut to the
                        // range end. For example, a 10-day range with a 4-day period gives slices
                        // of 4, 4 and 2 days, with only the last setting isRuleCompleted.
                        while (startTimeTicksRule < endTimeTicks)
                        {
                            long duration = endTimeTicks - startTimeTicksRule;
                            long endTimeTicksRule;
                            if (duration <= evalPeriod)
                            {
                                isRuleCompleted = true;
                                endTimeTicksRule = startTimeTicksRule + duration;
                            }
                            else
                            {
                                endTimeTicksRule = startTimeTicksRule + evalPeriod;
                            }

                            List<long> msrDataTicks;
                            List<long> intervalInSec;


                            // Sliced mode reads this parameter's data for the current slice only.
                            if ((msrPrmDataMAX == null) && (numOfMsrPrmToGetTogether == 0))
                            {


                                parameter = measureParameterList[currentParameterIndex];

                                measureRes = GetDataAndTimeRange(comp, startTimeTicksRule, endTimeTicksRule, parameter,
                                                                                                           true, parameter.SyncInterval,
                                                                                                           false, statisticRule.ComplianceLimitType, networkNum,
                                                                                                           feederNum, source, complianceParam.IsTakePrmAsItDefined,
                                                                                                           out msrDataTicks,
                                                                                                           out intervalInSec,
                                                                                                           out prmMinDataByIntervalList,
                                                                                                           out prmMaxDataByIntervalList,
                                                                                                           out updatedMsrPrm);

                                // A read error fails every category of the rule, records the error
                                // as this parameter's category result, and stops slicing.
                                if (measureRes != ComplianceResultEnum.NONE)
                                {
                                    for (int rules = 0; rules < ruleCategoryList.Count; rules++)
                                    {
                                        ruleResList[rules] = ComplianceResultEnum.FAILED_RULE;
                                        currentParamCategoryResList[rules] = measureRes;

                                    }
                                    break;
                                }
                                // Later lookups and the summary key use the parameter returned by
                                // the read, not the one requested.
                                parameter = updatedMsrPrm;

                                prmDataHistoricalDataList = new ParameterDataAndTimeRange<float>(msrDataTicks, intervalInSec, prmMaxDataByIntervalList);
                                prmDataHistoricalMinDataList = new ParameterDataAndTimeRange<float>(msrDataTicks, intervalInSec, prmMinDataByIntervalList);


                                PQZDateTime tmpPQZDateTimeStart = new PQZDateTime(startTimeTicksRule);
                                PQZDateTime tmpPQZDateTimeEnd = new PQZDateTime(endTimeTicksRule);

                                // Keeps only events within this slice, so flagging checks events
                                // that overlap the data just read.
                                PQEventListR = new List<PQEvent>();
                                FilterPQEventsByTimeRange(PQEventList, PQEventListR, tmpPQZDateTimeStart, tmpPQZDateTimeEnd);

                            }
                            else if (msrPrmDataMAX != null)
                            {
                                // Supplied data is reused for each slice; evalPeriod is not
                                // shortened in this mode.
                                parameter = updatedMsrPrm;
                                prmDataHistoricalDataList = msrPrmDataMAX;
                                prmDataHistoricalMinDataList = msrPrmDataMIN;
                            }
                            else if (numOfMsrPrmToGetTogether > 0)
                            {
                                // Batch mode takes this parameter's lists from the arrays read for
                                // the whole batch, indexed by position in the batch.
                                parameter = updatedMeasureParameterListForDynamicCalculation[prmResCount];
                                prmDataHistoricalDataList = new ParameterDataAndTimeRange<float>(msrPrmTicksForAllSelectedTimeBoundaries[prmResCount],
                                                                                                                                                         msrPrmIntervalForAllSelectedTimeBoundaries[prmResCount],
                                                                                                                                                         msrPrmMaxValForAllSelectedTimeBoundaries[prmResCount]);

                                prmDataHistoricalMinDataList = new ParameterDataAndTimeRange<float>(msrPrmTicksForAllSelectedTimeBoundaries[prmResCount],
                                                                                                                                                      msrPrmIntervalForAllSelectedTimeBoundaries[prmResCount],
                                                                                                                                                      msrPrmMinValForAllSelectedTimeBoundaries[prmResCount]);

                            }

                            // Raw interval count before flagged intervals are removed; it
                            // accumulates across slices as numOfMsrPrmCompliedFullData.
                            int numOfMsrPrmToLoadInRule = prmDataHistoricalDataList.HistoricalDataList.Count;
                            numOfMsrPrmCompliedFullData += numOfMsrPrmToLoadInRule;
                            List<float> prmDataHistorical;
                            List<float> prmDataHistoricalMin;
                            List<long> phaseFailIntervalInMinute;
                            List<long> phaseFailIntervalInSec;


                            // Splits out intervals that are not flagged by the PQ events or the
                            // user-selected flagged ranges. The max and min lists come back
                            // aligned by index, and msrPrmNumOfPieces counts only these kept
                            // intervals.
                            GetNonFlaggedMsrData(prmDataHistoricalMinDataList, prmDataHistoricalDataList, PQEventListR, userSelectedFlaggedTimeRangeInTicksList, parameter, out prmDataHistoricalMin, out prmDataHistorical, out phaseFailIntervalInMinute, out phaseFailIntervalInSec);

                            int msrPrmNumOfPiecesSub = prmDataHistorical.Count;
                            msrPrmNumOfPieces = msrPrmNumOfPieces + msrPrmNumOfPiecesSub;
                            // Availability and data-quality results are decided once, after the
                            // last slice, from totals over all slices.
                            if (isRuleCompleted)
                            {
                                // For example, 950 raw intervals of an expected 1000 give 95%; the
                                // lowest value over all parameters is kept in
                                // statisticRuleDataAvailableRes.
                                complianceDataAvailablePercentFullData = (double)numOfMsrPrmCompliedFullData / numOfColllectedData * 100;
                                if (complianceDataAvailablePercentFullData < statisticRuleDataAvailableRes)
                                {
                                    statisticRuleDataAvailableRes = complianceDataAvailablePercentFullData;
                                }

                                // Same ratio using only non-flagged intervals, for example 900 of
                                // 1000 gives 90%.
                                statisticRuleDataAvailablePercent = (float)msrPrmNumOfPieces / numOfColllectedData * 100;

                                for (int rules = 0; rules < ruleCategoryList.Count; rules++)
                                {
                                    ComplianceResultEnum currentRuleRes;

                                    // Checks run in priority order: no raw data, then raw data all
                                    // flagged, then low availability, then the binary existence
                                    // result. Each merges into the rule result through
                                    // UpdateComplianceRuleOrParamResult and sets this parameter's
                                    // category result.
                                    if (numOfMsrPrmCompliedFullData == 0)
                                    {
                                        currentRuleRes = ruleResList[rules];
                                        UpdateComplianceRuleOrParamResult(ComplianceResultEnum.NO_DATA_AVAILABLE, ref currentRuleRes, resultCodeToCustomResultInfo);
                                        ruleResList[rules] = currentRuleRes;

                                        currentParamCategoryResList[rules] = ComplianceResultEnum.NO_DATA_AVAILABLE;
                                    }

                                    else if (msrPrmNumOfPieces == 0)
                                    {
                                        // Data existed but every interval was flagged, which is
                                        // reported as COMMUNICATION_ERROR.
                                        currentRuleRes = ruleResList[rules];

                                        currentParamCategoryResList[rules] = ComplianceResultEnum.COMMUNICATION_ERROR;
                                        UpdateComplianceRuleOrParamResult(ComplianceResultEnum.COMMUNICATION_ERROR, ref currentRuleRes, resultCodeToCustomResultInfo);
                                        ruleResList[rules] = currentRuleRes;
                                    }
                                    else if ((complianceDataAvailablePercentFullData < minDataAvailabilityPercent) &&
                                (statisticRuleDataAvailablePercent < minDataAvailabilityPercent))
                                    {
                                        // Reached only when both the raw and non-flagged
                                        // availability are under the minimum; one of them meeting
                                        // it is enough to go on.
                                        currentRuleRes = ruleResList[rules];

                                        UpdateComplianceRuleOrParamResult(ComplianceResultEnum.INSUFFICIENT_DATA, ref currentRuleRes, resultCodeToCustomResultInfo);
                                        ruleResList[rules] = currentRuleRes;
                                        currentParamCategoryResList[rules] = ComplianceResultEnum.INSUFFICIENT_DATA;
                                    }
                                    else if (binaryExistanceResultForISN == ComplianceResultEnum.NO_DATA_AVAILABLE ||
                                     binaryExistanceResultForISN == ComplianceResultEnum.INSUFFICIENT_DATA)
                                    {
                                        // The binary existence result is used only when it is
                                        // NO_DATA_AVAILABLE or INSUFFICIENT_DATA; other values
                                        // leave the category undecided.
                                        currentRuleRes = ruleResList[rules];
                                        UpdateComplianceRuleOrParamResult(binaryExistanceResultForISN, ref currentRuleRes, resultCodeToCustomResultInfo);
                                        ruleResList[rules] = currentRuleRes;
                                        currentParamCategoryResList[rules] = binaryExistanceResultForISN;
                                    }

                                }

                            }
                            // Overall min comes from the min series and overall max from the max
                            // series, over kept intervals of all slices.
                            if (msrPrmNumOfPiecesSub > 0)
                            {
                                for (int msrIntervalIndx = 0; msrIntervalIndx < prmDataHistorical.Count; msrIntervalIndx++)
                                {

                                    float maxByInterval = prmDataHistorical[msrIntervalIndx];
                                    float minByInterval = prmDataHistoricalMin[msrIntervalIndx];
                                    if (minValAllFullData > minByInterval)
                                    {
                                        minValAllFullData = minByInterval;
                                    }
                                    if (maxValAllFullData < maxByInterval)
                                    {
                                        maxValAllFullData = maxByInterval;
                                    }
                                }

                            }
                            else if (isRuleCompleted)
                            {
                                break; //No data in full rule
                            }

                            startTimeTicksRule = endTimeTicksRule;
                        }
                    }
                    else
                    {
                        // The summary is keyed by the requested parameter, since no updated
                        // parameter exists after a failed batch read.
                        parameter = measureParameterListForDynamicCalculation[prmResCount];
                        for (int rules = 0; rules < ruleCategoryList.Count; rules++)
                        {
                            ruleResList[rules] = ComplianceResultEnum.FAILED_RULE;
                            currentParamCategoryResList[rules] = measureRes;
                        }
                    }
                    // Each category gets its final result, and this parameter's summary is stored
                    // for that category.
                    for (int rules = 0; rules < ruleCategoryList.Count; rules++)
                    {
                        Dictionary<ValRange, CustomResultInfo> categoryLevelToCodeMap = ruleCategoryList[rules].CategoryLevelMap;
                        // A category is chosen from values only when kept data exists and no
                        // data-quality or calculated-Isc error was set.
                        if (msrPrmNumOfPieces != 0 && currentParamCategoryResList[rules] != ComplianceResultEnum.INSUFFICIENT_DATA &&
                            currentParamCategoryResList[rules] != ComplianceResultEnum.COMMUNICATION_ERROR &&
                            currentParamCategoryResList[rules] != ComplianceResultEnum.ERROR_IN_CALCULATED_ISC &&
                            currentParamCategoryResList[rules] != ComplianceResultEnum.NO_DATA_AVAILABLE)
                        {
                            // The category is decided by the overall maximum of the kept
                            // intervals.
                            CustomResultInfo customResultInfo = FindRuleForValRange(categoryLevelToCodeMap, maxValAllFullData);
                            // Only undecided entries (still MAX_ENUM_VAL) take the matched
                            // category, so a result set earlier by the binary existence check is
                            // kept.
                            if (customResultInfo != null && currentParamCategoryResList[rules] >= ComplianceResultEnum.MAX_ENUM_VAL)
                            {
                                int code;
                                // The category's ResultTag is turned into a numeric result code; a
                                // tag missing from the map yields 0.
                                categoryTagToResultCodeMap.TryGetValue(customResultInfo.ResultTag, out code);
                                currentParamCategoryResList[rules] = (ComplianceResultEnum)code;
                            }
                        }



                        // No kept intervals leaves the start values in place; they become NaN so
                        // the summary shows no min/max.
                        if (minValAllFullData == float.MaxValue || maxValAllFullData == float.MinValue)
                        {
                            maxValAllFullData = float.NaN;
                            minValAllFullData = float.NaN;
                        }

                        string resultTag;
                        // FindResultTag gives the summary's result and its tag from the category
                        // code, using the custom result map.
                        categorySummary = new CategorySummary(FindResultTag(currentParamCategoryResList[rules], resultCodeToCustomResultInfo, out resultTag), (float)complianceDataAvailablePercentFullData,
                                                   (float)statisticRuleDataAvailablePercent, minValAllFullData,
                                                   maxValAllFullData, (int)numOfColllectedData, numOfMsrPrmCompliedFullData, msrPrmNumOfPieces);
                        categorySummary.ResultTag = resultTag;


                        // Per-category dictionaries are created lazily, so index rules always has
                        // one before the Add. Dictionary.Add throws if this parameter is already a
                        // key for that category.
                        if (paramToStatisticResList.Count <= rules)
                        {
                            Dictionary<MeasurementParameterBase, StatisticSummary> summaryMap = new Dictionary<MeasurementParameterBase, StatisticSummary>();
                            paramToStatisticResList.Add(summaryMap);
                        }
                        paramToStatisticResList[rules].Add(parameter, categorySummary);

                    }
                }

            }

            // Combines each parameter's category results into the final per-category rule results.
            UpdateComplianceRuleResFromMsrPrmsRes(categoryResList, ref ruleResList, resultCodeToCustomResultInfo);

        }

        /// <summary>
        /// Only acts with a multi-entry rule map: rebuilds ruleCategoryList for the current
        /// parameter and resets ruleResList. Returns FAILED_RULE if a chosen entry is not a
        /// category rule, otherwise NONE. Because it resets ruleResList on each call, what carries
        /// across parameters in that case is categoryResList.
        /// </summary>
        private static ComplianceResultEnum GetValuesForInnerRulesUsingMoreCriterion(List<MeasurementParameterBase> msrPrmList, bool isNeedToFilterByMoreCriterion,
                                          Dictionary<ValRange, List<RuleStatistic>> ruleStatisticMap,
                                          List<RuleStatisticCategory> ruleCategoryList,
                                          List<ComplianceResultEnum> ruleResList,
            CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            if (isNeedToFilterByMoreCriterion)
            {
                ruleCategoryList.Clear();

                List<RuleStatistic> ruleStatisticList = null;
                // With IEEE 519 data, the variant is chosen by the Isc/Il ratio; without it, or
                // when no ratio range matches, the map's first entry is used.
                if (calculatedConfigIEEE519 != null)
                {
                    float iscIlRatioVal = calculatedConfigIEEE519.IscIlRatioVal;
                    ruleStatisticList = FindRuleByMoreCriterion(ruleStatisticMap, iscIlRatioVal);
                    if (ruleStatisticList == null)
                    {
                        //the rule is not dependent on Isc/Il ratio (the rule is dependent only on voltage)
                        ruleStatisticList = ruleStatisticMap.First().Value;
                    }
                }
                else
                {
                    ruleStatisticList = ruleStatisticMap.First().Value;
                }

                int count = ruleStatisticList.Count;
                for (int i = 0; i < count; i++)
                {
                    // A single non-category entry fails the rule; ruleCategoryList may then hold
                    // only the entries before it.
                    if (!(ruleStatisticList[i] is RuleStatisticCategory ruleCategory))
                    {
                        return ComplianceResultEnum.FAILED_RULE;
                    }
                    ruleCategoryList.Add(ruleCategory);
                }
                // Resizes ruleResList to match the newly chosen categories.
                GetValusForInnerRules(ruleCategoryList, ruleResList);
            }
            return ComplianceResultEnum.NONE;
        }
        /// <summary>
        /// Replaces the list's contents with one NONE per category, so ruleResList lines up index
        /// by index with ruleCategoryList; an empty category list gives an empty result list.
        /// </summary>
        private static void GetValusForInnerRules(List<RuleStatisticCategory> ruleCategoryList, List<ComplianceResultEnum> ruleResList)
        {
            ruleResList.Clear();
            for (int i = 0; i < ruleCategoryList.Count; i++)
            {
                ruleResList.Add(ComplianceResultEnum.NONE);
            }
        }
        /// <summary>
        /// Returns the result info of the first range holding maxVal, or null if none does or
        /// maxVal is NaN. If ranges overlap, which one wins depends on the dictionary's enumeration
        /// order.
        /// </summary>
        private static CustomResultInfo FindRuleForValRange(Dictionary<ValRange, CustomResultInfo> categoryLevelToCodeMap, float maxVal)
        {
            foreach (KeyValuePair<ValRange, CustomResultInfo> item in categoryLevelToCodeMap)
            {
                ValRange val = item.Key;
                CustomResultInfo code = item.Value;
                switch (val.RangeType)
                {
                    // Lower bound excluded, upper included; with range 5 to 8, the value 8 matches
                    // and 5 does not.
                    case RangeEnum.OPEN:
                        {
                            if ((val.MinVal < maxVal) && (maxVal <= val.MaxVal))
                            {
                                return code;
                            }
                        }
                        break;
                    // Lower bound included, upper excluded; with range 5 to 8, the value 5 matches
                    // and 8 does not.
                    case RangeEnum.CLOSE:
                        {
                            if ((val.MinVal <= maxVal) && (maxVal < val.MaxVal))
                            {
                                return code;
                            }
                        }
                        break;
                    // Both bounds included; with range 5 to 8, both 5 and 8 match.
                    case RangeEnum.CLOSE_INCLUDE:
                        {
                            if ((val.MinVal <= maxVal) && (maxVal <= val.MaxVal))
                            {
                                return code;
                            }
                        }
                        break;
                    // Both bounds excluded; with range 5 to 8, only values strictly between them
                    // match.
                    case RangeEnum.OPEN_INCLUDE:
                        {
                            if ((val.MinVal < maxVal) && (maxVal < val.MaxVal))
                            {
                                return code;
                            }
                        }
                        break;
                }
            }

            // No range held the value; the caller then leaves the category undecided.
            return null;
        }
    }
}
