/*
 * Checks sequence-type compliance rules for one statistic rule: it finds how long measured values
 * stay beyond each rule's thresholds and turns those runs into pass or fail results.
 * CheckSequenceRule resolves the measurement parameters and their RuleSequence rules, then fetches
 * data in one of three ways: per time chunk for one parameter, once for a batch of parameters, or
 * from ranges the caller already loaded. For each parameter it strips flagged samples and builds
 * limits by limit type (constant, nominal, average or dynamic reference). It tracks exceedance
 * runs per rule and writes one SequenceSummary per rule and parameter. The two nominal helpers
 * turn configured ratios into absolute thresholds from the component's nominal value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Components;
using FENROBEX.Data;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using static FENROBEX.PowerQuality.UpdateRes;
using TelroLor;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.Events;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Data.Common;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        #region CheckSequenceRule

        /// <summary>
        /// Results leave through the ref arguments: ruleResList holds one overall result per rule,
        /// paramToStatisticResList holds one dictionary per rule index keyed by parameter, and
        /// statisticRuleDataAvailableRes is only ever lowered, so the caller's starting value is
        /// its upper bound. A non-null msrPrmDataMAX switches the method to single-parameter mode,
        /// using updatedMsrPrm with the preloaded min and max ranges instead of querying data.
        /// </summary>
        private static void CheckSequenceRule(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, long evaluationPeriod,
            ComplianceResultEnum binaryExistanceResultForISN, float networkNominal, uint networkNum, uint feederNum,
            uint source, TopologyEnum complianceTopologyEnum,
            double minDataAvailabilityPercent, StatisticRuleAndParams statisticRule, short numOfMinToCalcAvg,
            List<PQEvent> PQEventList, ComplianceParam complianceParam,
            ParameterDataAndTimeRange<float> msrPrmDataMIN, ParameterDataAndTimeRange<float> msrPrmDataMAX,
            MeasurementParameterBase msrPrmRef,
            MeasurementParameterBase updatedMsrPrm,
            ConfigurationParameterAndValue timeShiftConfig, bool isFromClient,
            List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList,
            ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList,
            ref double statisticRuleDataAvailableRes, ref List<ComplianceResultEnum> ruleResList, bool isMsrPrmExistsInSummary, CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            // Both presentation settings are copied once and passed into every RuleLimit built at
            // the end, so each rule's summary shows its limits the same way.
            RuleLimitForPresentaionEnum ruleLimitTypeForStatisticPresentation = complianceParam.RuleLimitTypeForStatisticPresentation;
            RuleLimitForPresentaionEnum ruleLimitTypeForStatisticChart = complianceParam.RuleLimitTypeForStatisticChart;
            SequenceSummary sequenceSummary = null;
            List<MeasurementParameterBase> msrPrmList = null;
            List<MeasurementParameterBase> msrPrmListRef = null;
            // Gets one list of per-rule statuses per evaluated parameter;
            // UpdateComplianceRuleResFromMsrPrmsRes folds them into ruleResList after all
            // parameters are done.
            List<List<ComplianceResultEnum>> allRuleResList = new List<List<ComplianceResultEnum>>();
            double numOfIntervalsInFullData;
            ComplianceResultEnum tempRes;
            int msrPrmsLength = 0;
            MeasurementParameterBase curMsrPrm;
            // Without preloaded data the parameters come from the statistic rule and topology, and
            // the first one stands for all of them when the rules and the interval count are
            // looked up.
            if (msrPrmDataMAX == null)
            {
                GetMeasureParamList(statisticRule, complianceTopologyEnum, out msrPrmList, out tempRes);
                if (tempRes != ComplianceResultEnum.Completed)
                {
                    ruleResList.Add(ComplianceResultEnum.Error);
                    return;
                }

                msrPrmsLength = msrPrmList.Count;
                curMsrPrm = msrPrmList.First();
            }
            else
            {
                // Preloaded mode always evaluates exactly one parameter, so the outer loop runs
                // once.
                msrPrmsLength = 1;
                curMsrPrm = updatedMsrPrm;
            }
            bool isMsrPrmRefExists = false;
            // Rules are grouped by value range; a null or empty result means no rule applies to
            // this nominal, topology and parameter, which is reported as Error.
            Dictionary<ValRange, List<RuleStatistic>> rulesDic = FindRuleForNominalNetworkAndPhase(networkNominal, complianceTopologyEnum,
                statisticRule, curMsrPrm, calculatedConfigIEEE519);
            List<RuleSequence> rulesChar = new List<RuleSequence>();
            if (rulesDic == null || rulesDic.Count == 0)
            {
                ruleResList.Add(ComplianceResultEnum.Error);
                return;
            }

            // Only when exactly one range exists are its rules copied into rulesChar, and every
            // one of them must be a RuleSequence, otherwise the whole check ends with Error.
            if (rulesDic.Count == 1)
            {
                List<RuleStatistic> rules = rulesDic.First().Value;
                for (int i = 0, length = rules.Count; i < length; i++)
                {
                    RuleSequence ruleSequence = rules[i] as RuleSequence;
                    if (ruleSequence == null)
                    {
                        ruleResList.Add(ComplianceResultEnum.Error);
                        return;
                    }

                    rulesChar.Add(ruleSequence);
                }
            }

            // Reference parameters are only needed for a dynamic limit with data still to be
            // fetched; in every other case isMsrPrmRefExists is set to true.
            if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.DynamicLimit && msrPrmDataMAX == null)
            {
                GetRefMeasureParamList(statisticRule, complianceTopologyEnum, out msrPrmListRef, out tempRes);
                if (tempRes != ComplianceResultEnum.Completed)
                {
                    ruleResList.Add(ComplianceResultEnum.Error);
                    return;
                }
            }
            else
            {
                isMsrPrmRefExists = true;
            }
            string compGuid = comp.CompGuid.ToString();
            List<RuleHighLowLimits> valuesForInnerRules = new List<RuleHighLowLimits>();
            List<int> thresholdCalculationTypeList = new List<int>();
            List<int> maxDurationTypeList = new List<int>();
            // Fills three lists indexed by rule position: the inner high and low values, the run
            // length a sequence must exceed to count, and the number of such runs allowed before
            // the rule fails.
            GetValusForInnerRules(rulesChar, valuesForInnerRules, thresholdCalculationTypeList,
                maxDurationTypeList, ruleResList);

            float msrPrmNominal = float.NaN;

            // The expected number of intervals over the evaluation period is the denominator of
            // both availability percentages computed later.
            numOfIntervalsInFullData = NumOfIntervalsInFullData(evaluationPeriod, curMsrPrm);
            int numberOfMsrPrmTogether = 0;
            long evaluationPeriodForNumOfIntervals = evaluationPeriod;
            // When the chunk size comes back equal to the whole evaluation period, data for
            // several parameters can be fetched at once; otherwise numberOfMsrPrmTogether stays 0
            // and each parameter is fetched chunk by chunk.
            if (msrPrmDataMAX == null)
            {
                evaluationPeriodForNumOfIntervals =
                    CalcEvaluationPeriodForNumOfIntervals(msrPrmList[0], evaluationPeriodForNumOfIntervals,
                        numOfIntervalsInFullData, 1f);
                if (evaluationPeriodForNumOfIntervals == evaluationPeriod)
                {
                    numberOfMsrPrmTogether = CalcNumOfMsrPrmToGetTogether(numOfIntervalsInFullData, 1f);
                }
            }

            // j is advanced inside the body, by the batch size, by one in per-chunk mode, or by
            // one in preloaded mode; jForMsrPrm keeps the first index of the current batch.
            for (int j = 0; j < msrPrmsLength;)
            {
                int jForMsrPrm = j;
                MeasurementParameterBase msrPrm = null;
                List<List<long>> msrPrmTimeCursorsForFullData = null;
                List<List<long>> msrPrmTimeRangesForFullData = null;
                List<List<float>> msrPrmDataForFullDataMIN = null;
                List<List<float>> msrPrmDataForFullDataMAX = null;
                List<MeasurementParameterBase> msrPrmsForFullData = new List<MeasurementParameterBase>();
                List<MeasurementParameterBase> msrPrmsForFullDataByTarget = new List<MeasurementParameterBase>();
                int numOfMsrPrmCurCollection = 0;
                int numOfMsrPrmToTakeTogether = 0;
                ComplianceResultEnum resOfGetDataAndTimeRange = ComplianceResultEnum.Completed;
                if (msrPrmDataMAX == null)
                {
                    // Takes up to numberOfMsrPrmTogether parameters from position j; when that
                    // count is 0 this loop adds nothing and no batch fetch is made.
                    for (; numOfMsrPrmCurCollection < numberOfMsrPrmTogether &&
                           j < msrPrmsLength; j++, numOfMsrPrmCurCollection++)
                    {
                        msrPrmsForFullData.Add(msrPrmList[j]);
                    }

                    if (msrPrmsForFullData.Count > 0)
                    {
                        resOfGetDataAndTimeRange = GetDataAndTimeRange(comp, startTimeTicks,
                            endTimeTicks,
                            msrPrmsForFullData, msrPrmList[0].SyncInterval, false, statisticRule.ComplianceLimitType,
                            networkNum, feederNum, source, complianceParam.IsTakePrmAsItDefined,
                            isFromClient, out msrPrmTimeCursorsForFullData, out msrPrmTimeRangesForFullData,
                            out msrPrmDataForFullDataMIN, out msrPrmDataForFullDataMAX,
                            out msrPrmsForFullDataByTarget);
                    }

                    // Per-chunk mode: exactly one parameter is taken per outer pass, and its data
                    // is fetched later inside the chunk loop.
                    if (numberOfMsrPrmTogether == 0)
                    {
                        msrPrmsForFullData.Add(msrPrmList[j]);
                        j++;
                    }

                    numOfMsrPrmToTakeTogether = msrPrmsForFullData.Count;
                }
                else
                {
                    numOfMsrPrmToTakeTogether = 1;
                    j++;
                }

                // Each parameter in the batch is evaluated on its own with fresh counters, so
                // runs, averages and availability never carry over from one parameter to the next.
                for (int i2 = 0; i2 < numOfMsrPrmToTakeTogether; i2++)
                {
                    long startTimeCursor = startTimeTicks;
                    bool isLastInterval = false;

                    // Every rule starts at Completed for this parameter, and later steps only
                    // overwrite it with a more specific status.
                    List<ComplianceResultEnum> tempResulList = new List<ComplianceResultEnum>();
                    for (int cr = 0; cr < rulesChar.Count; cr++)
                    {
                        tempResulList.Add(ComplianceResultEnum.Completed);
                    }

                    allRuleResList.Add(tempResulList);
                    List<RuleHighLowLimits> limitsForInnerRules = new List<RuleHighLowLimits>();
                    // countValuesRes counts all samples returned, while numOfValidMsrsToCalcAvgSum
                    // counts only those left after flagged data is removed; the two give the two
                    // availability figures.
                    int countValuesRes = 0;
                    int numOfValidMsrsToCalcAvgSum = 0;
                    double statisticRuleDataAvailabiltyPercentCalc = 0;
                    double dataAvailabilityPercCalc = 0;
                    // The extremes start at the opposite ends of the float range so the first real
                    // sample replaces them; if none does, they are turned into NaN before the
                    // summary is built.
                    float numOfMsrPrmNotNanMax = float.MinValue;
                    float numOfMsrPrmNotNanMin = float.MaxValue;
                    // float.MinValue marks that no nominal or average limit has been computed yet
                    // for this parameter.
                    float avgValue = float.MinValue;
                    List<int> ruleExceededCounter = new List<int>();
                    int tempSumOfMsrPrmThatNotExceedTheMin = 0;
                    List<int> listDuration = new List<int>();
                    List<bool> isExceedList = new List<bool>();
                    List<int> listMaxDurationDT = new List<int>();
                    List<int> listMaxDurationD = new List<int>();
                    List<long> listDurationForMaxDurationDT = new List<long>();
                    // An Error here ends the whole check at once, before any summary is written
                    // for this parameter.
                    if (GetValuesForInnerRulesUsingMoreCriterion(msrPrmsForFullDataByTarget, isMsrPrmRefExists, rulesDic,
                            rulesChar, valuesForInnerRules, thresholdCalculationTypeList, maxDurationTypeList,
                            ruleResList, calculatedConfigIEEE519) == ComplianceResultEnum.Error)
                    {
                        ruleResList.Add(ComplianceResultEnum.Error);
                        return;
                    }
                    // The run-tracking lists get one slot per entry of ruleResList, and every
                    // later read of them is indexed by rule position.
                    for (int cr = 0; cr < ruleResList.Count; cr++)
                    {
                        isExceedList.Add(false);
                        listMaxDurationDT.Add(0);
                        listDuration.Add(0);
                        ruleExceededCounter.Add(0);
                        listDurationForMaxDurationDT.Add(PQZDateTime.MinValue.TicksTelroLor);
                        listMaxDurationD.Add(0);
                    }

                    ParameterDataAndTimeRange<float> dataAndTimeRange = null;
                    ParameterDataAndTimeRange<float> dataAndTimeRangeMin = null;

                    // A failed batch fetch skips the time walk and goes to the else branch, which
                    // marks every rule with the fetch status.
                    if (resOfGetDataAndTimeRange == ComplianceResultEnum.Completed)
                    {
                        long intervalEndTicks;
                        // Walks the period in chunks of evaluationPeriodForNumOfIntervals and
                        // clips the last chunk to endTimeTicks. For example, start 0, end 250 and
                        // chunk 100 give [0,100), [100,200) and [200,250), and only the last is
                        // flagged isLastInterval.
                        for (; startTimeCursor < endTimeTicks; startTimeCursor = intervalEndTicks)
                        {
                            long timeRange = endTimeTicks - startTimeCursor;
                            if (timeRange <= evaluationPeriodForNumOfIntervals)
                            {
                                isLastInterval = true;
                                intervalEndTicks = startTimeCursor + timeRange;
                            }
                            else
                            {
                                intervalEndTicks = startTimeCursor + evaluationPeriodForNumOfIntervals;
                            }

                            List<PQEvent> tempPqEventList = PQEventList;

                            // Three data sources: per-chunk queries for one parameter, the
                            // caller's preloaded ranges, or slice i2 of the batch fetched earlier.
                            if (msrPrmDataMAX == null && numberOfMsrPrmTogether == 0)
                            {
                                msrPrm = msrPrmList[jForMsrPrm];
                                List<long> MsrPrmTimeCursors;
                                List<long> MsrPrmTimeRanges;
                                List<float> MsrPrmArrayMIN;
                                List<float> MsrPrmArrayMAX;
                                PQZDateTime startpqzDate = new PQZDateTime(startTimeCursor);
                                PQZDateTime endpqzDate = new PQZDateTime(intervalEndTicks);
                                // Queries just this chunk; the returned updatedMsrPrm replaces
                                // msrPrm so later steps and the summary key use the parameter as
                                // the query resolved it.
                                resOfGetDataAndTimeRange = GetDataAndTimeRange(comp, startpqzDate.TicksTelroLor, endpqzDate.TicksTelroLor, msrPrm
                                    , true, msrPrm.SyncInterval, isMsrPrmExistsInSummary, statisticRule.ComplianceLimitType, networkNum, feederNum,
                                    source, complianceParam.IsTakePrmAsItDefined,
                                    out MsrPrmTimeCursors, out MsrPrmTimeRanges, out MsrPrmArrayMIN, out MsrPrmArrayMAX,
                                    out updatedMsrPrm);
                                // A failed chunk query marks every rule Error with the query
                                // status and stops walking this parameter's time range.
                                if (resOfGetDataAndTimeRange != ComplianceResultEnum.Completed)
                                {
                                    for (int i4 = 0; i4 < rulesChar.Count; i4++)
                                    {
                                        ruleResList[i4] = ComplianceResultEnum.Error;
                                        tempResulList[i4] = resOfGetDataAndTimeRange;
                                    }
                                    break;
                                }
                                msrPrm = updatedMsrPrm;

                                dataAndTimeRange = new ParameterDataAndTimeRange<float>(MsrPrmTimeCursors, MsrPrmTimeRanges, MsrPrmArrayMAX);
                                dataAndTimeRangeMin = new ParameterDataAndTimeRange<float>(MsrPrmTimeCursors, MsrPrmTimeRanges, MsrPrmArrayMIN);
                                tempPqEventList = new List<PQEvent>();
                                // Per-chunk mode also narrows the events to this chunk, so only
                                // events overlapping it can flag samples.
                                FilterPQEventsByTimeRange(PQEventList, tempPqEventList, startpqzDate, endpqzDate);
                            }
                            else if (msrPrmDataMAX != null)
                            {
                                // Preloaded mode reuses the same ranges for every chunk; the max
                                // list feeds dataAndTimeRange and the min list feeds
                                // dataAndTimeRangeMin.
                                msrPrm = updatedMsrPrm;
                                dataAndTimeRange = msrPrmDataMAX;
                                dataAndTimeRangeMin = msrPrmDataMIN;
                            }
                            else if (numberOfMsrPrmTogether > 0)
                            {
                                // Batch mode picks the i2-th parameter and its data by the same
                                // index the batch fetch used.
                                msrPrm = msrPrmsForFullDataByTarget[i2];
                                dataAndTimeRange = new ParameterDataAndTimeRange<float>(msrPrmTimeCursorsForFullData[i2], msrPrmTimeRangesForFullData[i2], msrPrmDataForFullDataMAX[i2]);
                                dataAndTimeRangeMin = new ParameterDataAndTimeRange<float>(msrPrmTimeCursorsForFullData[i2], msrPrmTimeRangesForFullData[i2], msrPrmDataForFullDataMIN[i2]);
                            }

                            // The raw sample count is added before flagging so data availability
                            // reflects what was recorded, not what survived validation.
                            int numOfMsrs = dataAndTimeRange.HistoricalDataList.Count;
                            countValuesRes += numOfMsrs;
                            List<float> msrPrmDataArrayMax;
                            List<float> msrPrmDataArrayMin;
                            List<long> msrTimeRangeArray;
                            List<long> msrTimeCursorsArray;

                            // Removes samples covered by PQ events or by user-selected flagged
                            // ranges, and returns aligned max, min, time cursor and time range
                            // lists.
                            GetNonFlaggedMsrData(dataAndTimeRangeMin, dataAndTimeRange, tempPqEventList,
                                userSelectedFlaggedTimeRangeInTicksList, msrPrm,
                                out msrPrmDataArrayMax, out msrPrmDataArrayMin, out msrTimeCursorsArray, out msrTimeRangeArray);

                            // The min list's length counts the valid samples; all four output
                            // lists are indexed together by cf later.
                            int numberOfValidIntervals = msrPrmDataArrayMin.Count;
                            numOfValidMsrsToCalcAvgSum += numberOfValidIntervals;
                            if (isLastInterval)
                            {
                                // Availability is computed only once, on the last chunk, over the
                                // totals. For example, 900 samples against 1000 expected intervals
                                // gives 90 percent.
                                statisticRuleDataAvailabiltyPercentCalc = countValuesRes / numOfIntervalsInFullData * 100;
                                // Keeps the lowest availability seen across all parameters of this
                                // rule in the caller's variable.
                                if (statisticRuleDataAvailabiltyPercentCalc < statisticRuleDataAvailableRes)
                                {
                                    statisticRuleDataAvailableRes = statisticRuleDataAvailabiltyPercentCalc;
                                }

                                dataAvailabilityPercCalc = numOfValidMsrsToCalcAvgSum / numOfIntervalsInFullData * 100;
                                // The checks are tried in order, so no data at all wins over
                                // all-flagged, which wins over insufficient data, which wins over
                                // the ISN existence result. Insufficient data requires both
                                // percentages to be below the minimum.
                                for (int i5 = 0; i5 < rulesChar.Count; i5++)
                                {
                                    if (countValuesRes == 0)
                                    {
                                        tempRes = ruleResList[i5];
                                        UpdateComplianceRuleOrParamResult(ComplianceResultEnum.NoDataAvailable,
                                            ref tempRes);
                                        ruleResList[i5] = tempRes;
                                        tempResulList[i5] = ComplianceResultEnum.NoDataAvailable;
                                    }
                                    else if (numOfValidMsrsToCalcAvgSum == 0)
                                    {
                                        tempRes = ruleResList[i5];
                                        tempResulList[i5] = ComplianceResultEnum.AllDataFlagged;
                                        UpdateComplianceRuleOrParamResult(ComplianceResultEnum.AllDataFlagged,
                                            ref tempRes);
                                        ruleResList[i5] = tempRes;
                                    }
                                    else if (dataAvailabilityPercCalc < minDataAvailabilityPercent && statisticRuleDataAvailabiltyPercentCalc < minDataAvailabilityPercent)
                                    {
                                        // UpdateComplianceRuleOrParamResult merges the new status
                                        // into the rule's overall result rather than simply
                                        // overwriting it.
                                        tempRes = ruleResList[i5];
                                        UpdateComplianceRuleOrParamResult(ComplianceResultEnum.InsufficientData,
                                            ref tempRes);
                                        ruleResList[i5] = tempRes;
                                        tempResulList[i5] = ComplianceResultEnum.InsufficientData;
                                    }
                                    else if (binaryExistanceResultForISN == ComplianceResultEnum.NoDataAvailable ||
                                    binaryExistanceResultForISN == ComplianceResultEnum.InsufficientData)
                                    {
                                        tempRes = ruleResList[i5];
                                        UpdateComplianceRuleOrParamResult(binaryExistanceResultForISN,
                                            ref tempRes);
                                        ruleResList[i5] = tempRes;
                                        tempResulList[i5] = binaryExistanceResultForISN;
                                    }
                                }
                            }

                            // Limits and exceedance checks run only for chunks with valid samples;
                            // a chunk without any goes to the else branch, and that branch always
                            // leaves the chunk loop.
                            if (numberOfValidIntervals > 0)
                            {
                                #region CalculateLimit
                                // Constant limits come straight from the rule definitions, so they
                                // are recomputed for each chunk without any data query.
                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Const)
                                {
                                    CalculateLimitForConst(rulesChar.Cast<RuleStatistic>().ToList(), ref limitsForInnerRules);
                                    CheckValuesForSequenceFailures(limitsForInnerRules, thresholdCalculationTypeList, msrPrmDataArrayMax, msrPrmDataArrayMin,
                                        msrTimeCursorsArray, msrTimeRangeArray, ref listDurationForMaxDurationDT, ref isExceedList,
                                        ref listMaxDurationDT, ref listDuration, ref ruleExceededCounter, ref listMaxDurationD, ref numOfMsrPrmNotNanMax,
                                        ref numOfMsrPrmNotNanMin);
                                }
                                else if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Nominal)
                                {
                                    if (float.MinValue == avgValue)//we do calc the nominal and avg once for all calcs
                                    {
                                        CalculateLimitForNominal(comp, startTimeTicks,
                                            endTimeTicks, numOfMinToCalcAvg, valuesForInnerRules,
                                            msrPrm,
                                            ref limitsForInnerRules, ref tempResulList, ref ruleResList,
                                            out msrPrmNominal);
                                        // avgValue stays at its sentinel when this break is taken,
                                        // so nothing else in the chunk loop runs for this
                                        // parameter.
                                        if (float.IsNaN(msrPrmNominal)) //error occurred
                                            break;
                                        avgValue = msrPrmNominal;
                                    }

                                    CheckValuesForSequenceFailures(limitsForInnerRules, thresholdCalculationTypeList, msrPrmDataArrayMax, msrPrmDataArrayMin,
                                     msrTimeCursorsArray, msrTimeRangeArray, ref listDurationForMaxDurationDT, ref isExceedList,
                                    ref listMaxDurationDT, ref listDuration, ref ruleExceededCounter, ref listMaxDurationD, ref numOfMsrPrmNotNanMax,
                                    ref numOfMsrPrmNotNanMin);
                                }
                                else if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.AVG)
                                {
                                    // The average helper signals failure through avgValue set to
                                    // -1, and the chunk walk then stops.
                                    if (avgValue == float.MinValue)//we do calc the nominal and avg once for all calcs
                                    {
                                        CalculateLimitForAvg(startTimeTicks,
                                            numOfMinToCalcAvg, valuesForInnerRules,
                                            msrPrm,
                                            ref limitsForInnerRules, ref tempResulList, ref ruleResList,
                                            out msrPrmNominal, out avgValue);
                                        if (avgValue == -1)
                                            break;//error occurred
                                    }

                                    CheckValuesForSequenceFailures(limitsForInnerRules, thresholdCalculationTypeList, msrPrmDataArrayMax, msrPrmDataArrayMin,
                                        msrTimeCursorsArray, msrTimeRangeArray, ref listDurationForMaxDurationDT, ref isExceedList,
                                        ref listMaxDurationDT, ref listDuration, ref ruleExceededCounter, ref listMaxDurationD, ref numOfMsrPrmNotNanMax,
                                        ref numOfMsrPrmNotNanMin);
                                }
                                else if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.DynamicLimit)
                                {
                                    bool isSingleRuleMeasurePrm = false;
                                    List<long> msrPrmRefTimeCursors;
                                    List<float> msrPrmRefData;

                                    MeasurementParameterBase refMsrPrm;
                                    // In preloaded mode msrPrmRef keeps the value passed in by the
                                    // caller; otherwise it is chosen from the reference list.
                                    if (msrPrmDataMAX == null)
                                    {
                                        try
                                        {
                                            // One reference shared by several measured parameters
                                            // is flagged so the reference query can treat it as
                                            // common to all of them; otherwise the reference pairs
                                            // with the measured parameter by overall position i2 +
                                            // jForMsrPrm.
                                            if (msrPrmListRef.Count == 1 && msrPrmsLength > 1)
                                            {
                                                isSingleRuleMeasurePrm = true;
                                                msrPrmRef = msrPrmListRef[0];
                                            }
                                            else
                                            {
                                                msrPrmRef = msrPrmListRef[i2 + jForMsrPrm];
                                            }
                                        }
                                        catch
                                        {
                                            // An index past the end of the reference list lands
                                            // here and is reported as
                                            // ReferenceMeasurementParameterNotDefined for every
                                            // rule.
                                            for (int i6 = 0; i6 < rulesChar.Count; i6++)
                                            {
                                                ruleResList[i6] = ComplianceResultEnum.Error;
                                                tempResulList[i6] = ComplianceResultEnum.ReferenceMeasurementParameterNotDefined;
                                            }
                                            break;
                                        }
                                    }
                                    // Reference data is fetched for the same chunk and sync
                                    // interval as the measured data so that timestamps can be
                                    // matched one by one.
                                    resOfGetDataAndTimeRange = GetDataAndTimeRangeOfRefMsrPrm(comp, startTimeCursor,
                                                    intervalEndTicks, msrPrm, msrPrmRef, msrPrm.SyncInterval,
                                                    msrPrmRef.SyncInterval, msrPrmRef.Quantity, networkNum,
                                                    feederNum, source, isSingleRuleMeasurePrm,
                                                    out msrPrmRefTimeCursors, out msrPrmRefData, out refMsrPrm);
                                    if (resOfGetDataAndTimeRange != ComplianceResultEnum.Completed)
                                    {
                                        for (int i7 = 0; i7 < rulesChar.Count; i7++)
                                        {
                                            ruleResList[i7] = ComplianceResultEnum.Error;
                                            tempResulList[i7] = resOfGetDataAndTimeRange;
                                        }
                                        break;

                                    }
                                    // Each valid sample is compared against the reference value
                                    // that has exactly the same timestamp.
                                    int numOfRefMsrPrmsInHourlyTable = msrPrmRefData.Count;
                                    for (int cf = 0; cf < numberOfValidIntervals; cf++)
                                    {
                                        long curMsrTime = msrTimeCursorsArray[cf];
                                        bool isSkipCurrentMdr = false;
                                        int indexFromManyHours = cf;

                                        // Fast path: the reference at the same index usually has
                                        // the same time, which avoids a scan.
                                        if (msrPrmRefTimeCursors.Count > indexFromManyHours &&
                                            msrPrmRefTimeCursors[indexFromManyHours] == curMsrTime)
                                        {
                                            CheckValuesForDynamicLimit(valuesForInnerRules, thresholdCalculationTypeList,
                                                msrPrmDataArrayMax, msrPrmDataArrayMin, msrPrmRefData,
                                                cf, indexFromManyHours, ref isSkipCurrentMdr, ref isExceedList, ref listMaxDurationDT, ref listDuration, ref ruleExceededCounter,
                                                ref numOfMsrPrmNotNanMax, ref numOfMsrPrmNotNanMin);
                                            // no need to do any other check because we found the current mdr
                                        }
                                        else
                                        {
                                            // Fallback linear scan from the start. It relies on
                                            // reference cursors being in ascending order, because
                                            // it stops at the first one later than the sample.
                                            indexFromManyHours = 0;
                                            for (; indexFromManyHours < numOfRefMsrPrmsInHourlyTable; indexFromManyHours++)
                                            {
                                                if (msrPrmRefTimeCursors[indexFromManyHours] == curMsrTime)
                                                {
                                                    CheckValuesForDynamicLimit(valuesForInnerRules, thresholdCalculationTypeList,
                                                        msrPrmDataArrayMax, msrPrmDataArrayMin, msrPrmRefData,
                                                        cf, indexFromManyHours, ref isSkipCurrentMdr, ref isExceedList, ref listMaxDurationDT, ref listDuration, ref ruleExceededCounter,
                                                        ref numOfMsrPrmNotNanMax, ref numOfMsrPrmNotNanMin);
                                                    break;
                                                }

                                                if (msrPrmRefTimeCursors[indexFromManyHours] > curMsrTime)
                                                {
                                                    //we want to exit the loop - no need to check other hours time          
                                                    break;
                                                }
                                            }
                                        }

                                        // Samples that CheckValuesForDynamicLimit did not mark as
                                        // skipped are tallied in
                                        // tempSumOfMsrPrmThatNotExceedTheMin for the last-chunk
                                        // adjustment.
                                        if (!isSkipCurrentMdr)
                                        {
                                            tempSumOfMsrPrmThatNotExceedTheMin++;
                                        }
                                    }

                                    // On the last chunk with a non-zero tally, both counts are
                                    // reduced by it and both percentages are recomputed. For
                                    // example, 1000 counted, 900 valid and 100 tallied give 900
                                    // and 800, so 90 and 80 percent of 1000 expected intervals.
                                    if (isLastInterval && tempSumOfMsrPrmThatNotExceedTheMin > 0)
                                    {
                                        countValuesRes -= tempSumOfMsrPrmThatNotExceedTheMin;
                                        numOfValidMsrsToCalcAvgSum -= tempSumOfMsrPrmThatNotExceedTheMin;
                                        dataAvailabilityPercCalc = numOfValidMsrsToCalcAvgSum / numOfIntervalsInFullData * 100;
                                        statisticRuleDataAvailabiltyPercentCalc = countValuesRes / numOfIntervalsInFullData * 100;
                                        if (statisticRuleDataAvailabiltyPercentCalc < statisticRuleDataAvailableRes)
                                        {
                                            statisticRuleDataAvailableRes = statisticRuleDataAvailabiltyPercentCalc;
                                        }
                                        // Every rule's overall result becomes Error here. The
                                        // per-parameter status is set to a dynamic-limit variant
                                        // by the same order of checks, and an existing
                                        // InsufficientData is kept as it is.
                                        for (int cf = 0; cf < rulesChar.Count; cf++)
                                        {
                                            ruleResList[cf] = ComplianceResultEnum.Error;
                                            if (countValuesRes == 0)
                                            {
                                                tempResulList[cf] = ComplianceResultEnum.NoDataAvailableForDynamicLimit;
                                            }
                                            else if (statisticRuleDataAvailabiltyPercentCalc < minDataAvailabilityPercent)
                                            {
                                                if (tempResulList[cf] != ComplianceResultEnum.InsufficientData)
                                                {
                                                    tempResulList[cf] = ComplianceResultEnum.InsufficientDataForDynamicLimit;
                                                }
                                            }
                                            else if (numOfValidMsrsToCalcAvgSum == 0)
                                            {
                                                tempResulList[cf] = ComplianceResultEnum.NoDataValidationPassedDynamicLimit;
                                            }
                                        }

                                    }
                                }
                                #endregion CalculateLimit
                            }
                            else
                            {
                                // Even a chunk without valid samples gets constant limits, so the
                                // summary can still show thresholds.
                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Const)
                                {
                                    CalculateLimitForConst(rulesChar.Cast<RuleStatistic>().ToList(), ref limitsForInnerRules);
                                }
                                // No raw samples yet means nothing can be reported, so the walk
                                // stops here.
                                if (0 >= countValuesRes)
                                {
                                    break;
                                }

                                // Nominal and average limits are still computed once for display,
                                // and the walk then stops.
                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Nominal)
                                {
                                    CalculateLimitForNominal(comp, startTimeTicks,
                                        endTimeTicks, numOfMinToCalcAvg, valuesForInnerRules,
                                        msrPrm,
                                        ref limitsForInnerRules, ref tempResulList, ref ruleResList,
                                        out msrPrmNominal);
                                    break;
                                }

                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.AVG)
                                {
                                    CalculateLimitForAvg(startTimeTicks,
                                        numOfMinToCalcAvg, valuesForInnerRules,
                                        msrPrm,
                                        ref limitsForInnerRules, ref tempResulList, ref ruleResList,
                                        out msrPrmNominal, out avgValue);
                                    break;
                                }

                                // Any other limit type also stops the walk at the first chunk
                                // without valid samples.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The batch fetch failed, so the summary is keyed by the requested
                        // parameter, since no resolved one exists.
                        msrPrm = msrPrmsForFullData[i2];
                        for (int i3 = 0; i3 < rulesChar.Count; i3++)
                        {
                            ruleResList[i3] = ComplianceResultEnum.Error;
                            tempResulList[i3] = resOfGetDataAndTimeRange;
                        }
                    }

                    // Finalising per rule: a run still open when the data ends is closed here the
                    // same way as inside the checks. It counts as long if it exceeds the rule's
                    // threshold count, and it updates the longest run seen.
                    for (int i8 = 0; i8 < rulesChar.Count; i8++)
                    {
                        if (isExceedList[i8] && numOfValidMsrsToCalcAvgSum != 0)
                        {
                            // For example, with a threshold of 3 a closing run of 5 samples adds
                            // one long run, and a run of 3 adds none.
                            if (thresholdCalculationTypeList[i8] < listDuration[i8])
                            {
                                listMaxDurationDT[i8]++;
                            }
                            if (listMaxDurationD[i8] < listDuration[i8])
                            {
                                listMaxDurationD[i8] = listDuration[i8];
                            }
                            listDuration[i8] = 0;
                            isExceedList[i8] = false;
                        }
                        // A rule fails when its long runs outnumber the allowed count, unless its
                        // status already says the data was missing or insufficient.
                        if (numOfValidMsrsToCalcAvgSum != 0 &&
                            tempResulList[i8] != ComplianceResultEnum.NoDataAvailable &&
                            tempResulList[i8] != ComplianceResultEnum.InsufficientData &&
                            tempResulList[i8] != ComplianceResultEnum.InsufficientDataForSequence &&
                            maxDurationTypeList[i8] < listMaxDurationDT[i8])
                        {

                            tempRes = ruleResList[i8];
                            UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Fail,
                                ref tempRes);
                            ruleResList[i8] = tempRes;
                            // A specific status already recorded wins over Fail; only a plain
                            // Completed is turned into Fail.
                            tempResulList[i8] = tempResulList[i8] ==
                                ComplianceResultEnum.Completed
                                ? ComplianceResultEnum.Fail
                                : tempResulList[i8];
                        }
                        // Share of valid samples that exceeded the rule. For example, 12 of 480
                        // gives 2.5 percent, and zero valid samples leave it at 0 so there is no
                        // division by zero.
                        float percentageOfExceeding = 0;
                        if (numOfValidMsrsToCalcAvgSum != 0)
                        {
                            percentageOfExceeding = (float)ruleExceededCounter[i8] /
                                (float)numOfValidMsrsToCalcAvgSum *
                                100; // convert to percentage
                        }

                        float highThreshold = float.NaN;
                        float lowThreshold = float.NaN;
                        // Thresholds stay NaN when no limit was computed for this rule position.
                        if (limitsForInnerRules.Count > i8)
                        {
                            highThreshold = limitsForInnerRules[i8].HighLimit;
                            lowThreshold = limitsForInnerRules[i8].LowLimit;

                            // A low limit of float.MinValue paired with a high limit of
                            // float.MaxValue can never be crossed, and it is reported as
                            // FailSingleSinglePointOnly.
                            if (float.MinValue.Equals(lowThreshold) &&
                                float.MaxValue.Equals(highThreshold))
                            {
                                tempRes = ComplianceResultEnum.FailSingleSinglePointOnly;
                                tempResulList[i8] = ComplianceResultEnum.FailSingleSinglePointOnly;
                            }
                        }



                        // Each RuleLimit pairs the rule's configured value with the computed
                        // threshold, so the configured and the actual limit can both be shown.
                        RuleLimit ruleLimitHigh = new RuleLimit(((RuleStatistic)rulesChar[i8]).HighLimit, highThreshold,
                            statisticRule.ComplianceLimitType, ruleLimitTypeForStatisticPresentation,
                            ruleLimitTypeForStatisticChart);
                        RuleLimit ruleLimitLow = new RuleLimit(((RuleStatistic)rulesChar[i8]).LowLimit, lowThreshold,
                            statisticRule.ComplianceLimitType, ruleLimitTypeForStatisticPresentation,
                            ruleLimitTypeForStatisticChart);


                        // Extremes that still hold their start values mean no sample updated them;
                        // NaN then marks them as unavailable in the summary.
                        if (float.MaxValue == numOfMsrPrmNotNanMin ||
                            float.MinValue == numOfMsrPrmNotNanMax)
                        {
                            numOfMsrPrmNotNanMax = float.NaN;
                            numOfMsrPrmNotNanMin = float.NaN;
                        }

                        sequenceSummary = new SequenceSummary(tempResulList[i8],
                            (float)statisticRuleDataAvailabiltyPercentCalc, (float)dataAvailabilityPercCalc,
                            thresholdCalculationTypeList[i8], listMaxDurationD[i8], numOfMsrPrmNotNanMin,
                            numOfMsrPrmNotNanMax, ComplianceResultEnum.ThresholdsAreNotSupposedToBeActualValues,
                            float.NaN, float.NaN, (int)numOfIntervalsInFullData, countValuesRes,
                            numOfValidMsrsToCalcAvgSum, msrPrmNominal, ruleExceededCounter[i8],
                            percentageOfExceeding,
                            ruleLimitLow, ruleLimitHigh);

                        // The outer list grows one dictionary per rule index the first time that
                        // index is reached, so index i8 always maps to rule i8.
                        if (paramToStatisticResList.Count <= i8)
                        {
                            Dictionary<MeasurementParameterBase, StatisticSummary> temp =
                                new Dictionary<MeasurementParameterBase, StatisticSummary>();
                            paramToStatisticResList.Add(temp);
                        }

                        // Dictionary.Add throws on a duplicate key, so each parameter can be added
                        // only once per rule.
                        paramToStatisticResList[i8].Add(msrPrm, sequenceSummary);
                    }
                }
            }
            // Merges the per-parameter status lists into the overall per-rule results after every
            // parameter has been evaluated.
            UpdateComplianceRuleResFromMsrPrmsRes(allRuleResList, ref ruleResList);

        }

        /// <summary>
        /// Turns each rule's high and low ratios into absolute thresholds around the component's
        /// nominal value, once for the regular ratios and once for the by-target ratios. Both lists
        /// are indexed by the same i, so limitRatioListByTarget needs at least as many entries as
        /// limitRatioList.
        /// </summary>
        private static void CalculateLimitForNominal(FENROBEXLocalComponent comp, long startTimeTicks,
            long endTimeTicks, short numOfMinToCalcAvg,
            List<RuleHighLowLimits> limitRatioList, List<RuleHighLowLimits> limitRatioListByTarget,
            MeasurementParameterBase curMsrPrm, ref List<RuleHighLowLimits> finalLimitList,
            ref List<RuleHighLowLimits> finalLimitListByTarget, ref List<ComplianceResultEnum> measurePrmResultList, ref List<ComplianceResultEnum> ruleResList, out float nominalOrAvg)
        {
            float hightThresholdRelative = 0f;
            float lowThresholdRelative = 0f;
            float hightThresholdAbsolute = 0f;
            float lowThresholdAbsolute = 0f;
            nominalOrAvg = float.NaN;
            double limitForCurPrm;
            // The nominal is read from the configuration for the one second that ends at
            // endTimeTicks, that is, the setting in force at the end of the evaluated range.
            bool isNominalReceived = comp.TryGetNominalConfig(
                (StandardMeasurementParameter)curMsrPrm, endTimeTicks - PQZTimeSpan.FromSeconds(1).TicksTelroLor,
                endTimeTicks, out limitForCurPrm);
            // Without a nominal every rule is marked Error and NominalMSRNotDefined, and
            // nominalOrAvg stays NaN, which callers test to detect the failure.
            if (!isNominalReceived)
            {
                for (int i = 0; i < limitRatioList.Count; i++)
                {
                    ruleResList[i] = ComplianceResultEnum.Error;
                    measurePrmResultList[i] = ComplianceResultEnum.NominalMSRNotDefined;
                }
                return;
            }
            float limit = (float)limitForCurPrm;
            nominalOrAvg = limit;
            // CalcLimit writes into the same threshold variables on each pass, and each pair is
            // copied into a new RuleHighLowLimits before the next pass overwrites it.
            for (int i = 0; i < limitRatioList.Count; i++)
            {

                CalcLimit(limitRatioList[i].HighLimit, limitRatioList[i].LowLimit,
                    limit, ref hightThresholdRelative, ref lowThresholdRelative);
                CalcLimit(limitRatioListByTarget[i].HighLimit, limitRatioListByTarget[i].LowLimit,
                    limit, ref hightThresholdAbsolute, ref lowThresholdAbsolute);

                // RuleHighLowLimits takes the low limit first and the high limit second.
                finalLimitList.Add(new RuleHighLowLimits(lowThresholdRelative, hightThresholdRelative));
                finalLimitListByTarget.Add(new RuleHighLowLimits(lowThresholdAbsolute, hightThresholdAbsolute));

            }

        }
        /// <summary>
        /// Same nominal lookup and threshold conversion as above, for a single ratio list whose
        /// thresholds are appended to finalLimitList in rule order.
        /// </summary>
        private static void CalculateLimitByTargetForNominal(FENROBEXLocalComponent comp, long startTimeTicks,
            long endTimeTicks, short numOfMinToCalcAvg,
             List<RuleHighLowLimits> limitRatioList
, MeasurementParameterBase curMsrPrm, ref List<RuleHighLowLimits> finalLimitList,
            ref List<ComplianceResultEnum> measurePrmResultList, ref List<ComplianceResultEnum> ruleResList, out float nominalOrAvg)
        {
            float hightThresholdAbsolute = 0f;
            float lowThresholdAbsolute = 0f;
            nominalOrAvg = float.NaN;
            double limitForCurPrm;
            // A missing nominal returns before any limit is added, so finalLimitList stays as it
            // was and nominalOrAvg stays NaN.
            bool isNominalReceived = comp.TryGetNominalConfig(
                (StandardMeasurementParameter)curMsrPrm, endTimeTicks - PQZTimeSpan.FromSeconds(1).TicksTelroLor,
                endTimeTicks, out limitForCurPrm);
            if (!isNominalReceived)
            {
                for (int i = 0; i < limitRatioList.Count; i++)
                {
                    ruleResList[i] = ComplianceResultEnum.Error;
                    measurePrmResultList[i] = ComplianceResultEnum.NominalMSRNotDefined;
                }
                return;
            }
            float limit = (float)limitForCurPrm;
            nominalOrAvg = limit;
            // One threshold pair is appended for each ratio pair, so the output index matches the
            // rule index.
            for (int i = 0; i < limitRatioList.Count; i++)
            {

                CalcLimit(limitRatioList[i].HighLimit, limitRatioList[i].LowLimit,
                    limit, ref hightThresholdAbsolute, ref lowThresholdAbsolute);

                finalLimitList.Add(new RuleHighLowLimits(lowThresholdAbsolute, hightThresholdAbsolute));
            }
        }
        #endregion CheckSequenceRule
    }
}
