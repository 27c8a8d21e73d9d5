/*
 * Evaluates an interval-type compliance rule over a time range for one or more measurement
 * parameters and writes its results into the caller's lists. The method first resolves the
 * measured parameters, the reference parameters and the rule set that matches the network nominal
 * and topology. It then walks the range in windows of the evaluation period, reading data per
 * window or per batch of parameters, or taking data the caller passed in. In each window it drops
 * flagged samples and counts the remaining ones against limits of the rule's limit type: Const,
 * Nominal, Average, Statistical or Rule. For every parameter it then judges data availability and
 * the out-of-limit percentage and stores one IntervalSummary per rule in paramToStatisticResList.
 * At the end the per-parameter results in rulesResPerMsrPrm are merged into ruleResList, which is
 * indexed by rule throughout.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Components;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Results come back only through the ref arguments. paramToStatisticResList holds one
        /// dictionary per rule index, keyed by measurement parameter. ruleTimePercentList is
        /// replaced by a new list. statisticRuleDataAvailableRes can only be lowered to the
        /// smallest availability percentage seen. ruleResList holds one result per rule, and early
        /// failures are appended to it before returning. When msrPrmDataMAX is non-null the method
        /// uses the caller's data for updatedMsrPrm and reads nothing from storage.
        /// </summary>
        private static void CheckIntervalRule(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, string
            complianceType, long evaluationPeriod, ComplianceResultEnum binaryExistanceResultForISN, float
            networkNominal, uint networkNum, uint feederNum, uint source, TopologyEnum complianceTopologyEnum, double
            minDataAvailabilityPercent, StatisticRuleAndParams statisticRule, short numOfMinToCalcAvg, List<PQEvent>
            PQEventList, ComplianceParam complianceParam, ParameterDataAndTimeRange<float> msrPrmDataMIN,
            ParameterDataAndTimeRange<float> msrPrmDataMAX, MeasurementParameterBase msrPrmRef, MeasurementParameterBase
            updatedMsrPrm, ConfigurationParameterAndValue timeShiftConfig, bool isNeedToSearchHighResInCaseOfFails, bool
            isFromClient, List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList, ref
            List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList, ref List<float>
            ruleTimePercentList, ref double statisticRuleDataAvailableRes, ref List<ComplianceResultEnum> ruleResList,
            SyncInterval originalSyncInterval, bool isMsrPrmExistsInSummary, int numOfHighResSamplesInOriginalSync,
            FENROBEX.Server.Common.EventDetectionModule.IEEE519.CalculatedConfigIEEE519Individual calculatedConfigIEEE519,
            bool isFromHistoricalCalculation)
        {
            // Both presentation settings are read once and passed into every RuleLimit built for
            // the per-rule summaries.
            RuleLimitForPresentaionEnum statisticChartLimit = complianceParam.RuleLimitTypeForStatisticChart;
            RuleLimitForPresentaionEnum statisticPresentationLimit = complianceParam.RuleLimitTypeForStatisticPresentation;
            // Rebuilt for each rule of each parameter and added straight into
            // paramToStatisticResList; the variable is only a holder.
            IntervalSummary ruleRes = null;
            List<MeasurementParameterBase> measurePrmList = null;
            List<MeasurementParameterBase> refMeasurePrmList = null;
            // Gets one inner list per processed measurement parameter, each holding one result per
            // rule. The final merge into ruleResList reads it.
            List<List<ComplianceResultEnum>> rulesResPerMsrPrm = new List<List<ComplianceResultEnum>>();
            // Number of samples a fully covered evaluation period would hold. It is the
            // denominator of every availability percentage.
            double numOfSamplesInFullData;
            ComplianceResultEnum retVal;
            int numOfMsrPrms = 0;
            MeasurementParameterBase msrPrm;
            // Without caller data the parameters come from the statistic rule and topology. With
            // caller data there is exactly one parameter, updatedMsrPrm.
            if (msrPrmDataMAX == null)
            {
                GetMeasureParamList(statisticRule, complianceTopologyEnum, out measurePrmList, out retVal);
                if (retVal != ComplianceResultEnum.Success)
                {
                    // Failure is appended rather than written per rule, because no rules have been
                    // resolved yet.
                    ruleResList.Add(ComplianceResultEnum.OperationFailed);
                    return;
                }
                numOfMsrPrms = measurePrmList.Count;
                // The first parameter stands for all of them in the rule lookup and in the
                // interval count. First() throws if the returned list is empty.
                msrPrm = measurePrmList.First();
            }
            else
            {
                numOfMsrPrms = 1;//will not take the data but already have it
                msrPrm = updatedMsrPrm;
            }
            // Reference parameters are needed only for the Rule limit type, and only when this
            // method reads the data itself. In caller-data mode the supplied msrPrmRef is used
            // unchanged.
            if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Rule && msrPrmDataMAX == null)
            {
                GetRefMeasureParamList(statisticRule, complianceTopologyEnum, out refMeasurePrmList, out retVal);
                if (retVal != ComplianceResultEnum.Success)
                {
                    ruleResList.Add(ComplianceResultEnum.OperationFailed);
                    return;
                }
            }
            bool isStronger;
            // Rules are grouped by value range. The number of matching ranges decides whether the
            // interval rules can be collected here or must be chosen per parameter.
            Dictionary<ValRange, List<RuleStatistic>> rules = FindRuleForNominalNetworkAndPhase(networkNominal, complianceTopologyEnum, statisticRule, msrPrm, calculatedConfigIEEE519);
            List<RuleIntervals> RuleIntervalList = new List<RuleIntervals>();
            // A missing or empty match means no rule fits this nominal and phase, so nothing is
            // evaluated.
            if (rules == null || rules.Count == 0)
            {
                ruleResList.Add(ComplianceResultEnum.IncorrectComplianceRule);
                return;
            }
            else if (rules.Count == 1)
            {
                // With a single range, every RuleStatistic in it must be a RuleIntervals. Any
                // other type fails the whole check.
                List<RuleStatistic> listRules = rules.First().Value;
                int numOfStatisticRules = listRules.Count;
                for (int statisticRuleIdx = 0; statisticRuleIdx < numOfStatisticRules; statisticRuleIdx++)
                {
                    RuleIntervals ruleInterval = listRules[statisticRuleIdx] as RuleIntervals;
                    if (ruleInterval == null)
                    {
                        Debug.Assert(false);
                        ruleResList.Add(ComplianceResultEnum.OperationFailed);
                        return;
                    }
                    RuleIntervalList.Add(ruleInterval);
                }
                // isStronger false tells the per-parameter selection that RuleIntervalList was
                // already filled from the single range.
                isStronger = false;
            }
            else
            {
                // With several ranges RuleIntervalList stays empty here. The per-parameter call
                // receives the whole rules dictionary with isStronger true.
                isStronger = true;
            }
            string messageIdStr = comp.CompGuid.ToString();//has to be there so can create measure parameters
            // The caller's list is discarded; the caller sees this fresh list through the ref.
            ruleTimePercentList = new List<float>();
            List<RuleHighLowLimits> tempCalculatedLimitsList = new List<RuleHighLowLimits>();
            // Receives the collected rules together with the time-percent, result and temporary
            // limit lists. Later code indexes ruleResList and tempCalculatedLimitsList by rule
            // number.
            GetValusForInnerRules(RuleIntervalList, ruleTimePercentList, ruleResList, tempCalculatedLimitsList);
            // Stays NaN unless a Nominal or Average limit calculation sets it. It is stored in
            // each IntervalSummary.
            float mean = float.NaN;
            // Example: 1008 intervals in the period with 3 high-resolution samples per original
            // sync interval gives 3024. A parameter with 1512 unflagged scaled samples is then at
            // 50% availability.
            numOfSamplesInFullData = NumOfIntervalsInFullData(evaluationPeriod, msrPrm) * numOfHighResSamplesInOriginalSync; //if data multi frequency will count the most detailed one
            int numOfMsrPrmsToGetTogether = 0;
            // Window length used to walk from startTimeTicks to endTimeTicks. It keeps the
            // evaluation period unless recalculated below.
            long newEvalPeriod = evaluationPeriod;
            if (msrPrmDataMAX == null)
            {
                // Recalculated from the first parameter's sync interval. Batching is enabled only
                // when the period is unchanged; otherwise numOfMsrPrmsToGetTogether stays 0 and
                // each parameter is read window by window.
                newEvalPeriod = CalcEvaluationPeriodForNumOfIntervals(measurePrmList[0], newEvalPeriod,
                   numOfSamplesInFullData, 1);
                if (newEvalPeriod == evaluationPeriod)
                {
                    numOfMsrPrmsToGetTogether = CalcNumOfMsrPrmToGetTogether(numOfSamplesInFullData, 1);
                }
            }
            // Each pass of this loop handles one batch of parameters. msrPrmNum advances inside
            // the batch setup, not at the loop head.
            int msrPrmNum = 0;
            while (msrPrmNum < numOfMsrPrms)
            {
                // Start index of the batch. Adding the inner index n maps back to the matching
                // entry in refMeasurePrmList.
                int firstMsrPrmNum = msrPrmNum;
                MeasurementParameterBase mPrm = null;
                // Filled only by the batch read, one list per parameter in the batch. The
                // per-window path leaves them null.
                List<List<long>> historicalDataListStartTimeAllPrms = null;
                List<List<long>> historicalDataListEndTimeAllPrms = null;
                List<List<float>> highFreqHighLimit = null;
                List<List<float>> highFreqLowLimit = null;
                List<MeasurementParameterBase> measurePrmListFull = new List<MeasurementParameterBase>();
                List<MeasurementParameterBase> measurePrmListFullWithData = new List<MeasurementParameterBase>();
                int numOfMsrPrmsTogether = 0;
                int n = 0;
                ComplianceResultEnum retValDataAndTimeRange = ComplianceResultEnum.Success;
                if (msrPrmDataMAX == null)
                {
                    // Takes up to numOfMsrPrmsToGetTogether parameters. Example: 5 parameters with
                    // a batch size of 2 give batches of 2, 2 and 1.
                    for (; n < numOfMsrPrmsToGetTogether && msrPrmNum < numOfMsrPrms; msrPrmNum++, n++)
                    {
                        measurePrmListFull.Add(measurePrmList[msrPrmNum]);
                    }
                    if (measurePrmListFull.Count > 0)
                    {
                        // A single read covers the whole range for every parameter in the batch.
                        // Its output lists are indexed by position in measurePrmListFullWithData.
                        retValDataAndTimeRange = GetDataAndTimeRange(
                               comp, startTimeTicks, endTimeTicks, measurePrmListFull, measurePrmList[0].SyncInterval,
                               isMsrPrmExistsInSummary, statisticRule.ComplianceLimitType, networkNum, feederNum, source,
                               complianceParam.IsTakePrmAsItDefined, isFromClient, out historicalDataListStartTimeAllPrms,
                               out historicalDataListEndTimeAllPrms, out highFreqHighLimit, out highFreqLowLimit, out measurePrmListFullWithData);
                    }
                    // With batching off, exactly one parameter is taken per outer pass. Its data
                    // is read later, one window at a time.
                    if (numOfMsrPrmsToGetTogether == 0)
                    {
                        measurePrmListFull.Add(measurePrmList[msrPrmNum]);
                        msrPrmNum++;
                    }
                    // The inner loop runs once per parameter placed in the batch.
                    numOfMsrPrmsTogether = measurePrmListFull.Count;
                }
                else
                {
                    // Caller-data mode runs the inner loop once. Incrementing msrPrmNum ends the
                    // outer loop after that pass, since numOfMsrPrms is 1.
                    numOfMsrPrmsTogether = 1;
                    msrPrmNum++;
                }
                n = 0;
                // Each iteration evaluates one parameter and ends by storing one summary per rule
                // for it.
                for (; n < numOfMsrPrmsTogether; n++)
                {
                    long intervalStartTimeTicks = startTimeTicks;
                    bool isLastInterval = false;
                    PQZTimeSpan rangeOfClient = PQZTimeSpan.Zero;
                    // The per-rule accumulators below start empty and are sized to the rule count
                    // right after rule selection.
                    List<ComplianceResultEnum> isRangeCensored = new List<ComplianceResultEnum>();
                    List<float> probAbove = new List<float>();
                    List<float> probBelow = new List<float>();
                    List<int> numOfIntervalAboveMax = new List<int>();
                    List<ComplianceResultEnum> rulesResPerMsrPrmInner = new List<ComplianceResultEnum>();
                    // Rules are selected again for each parameter, so RuleIntervalList and the
                    // per-rule lists can change between parameters. A failure here stops the whole
                    // method.
                    if (GetValuesForInnerRulesUsingMoreCriterion(measurePrmListFullWithData, n, isStronger, rules, RuleIntervalList,
                        ruleTimePercentList, ruleResList, tempCalculatedLimitsList, calculatedConfigIEEE519) == ComplianceResultEnum.OperationFailed)
                    {
                        ruleResList.Add(ComplianceResultEnum.OperationFailed);
                        return;
                    }
                    // Limits used for this parameter's comparisons. It is filled lazily in the
                    // first window that has unflagged data.
                    List<RuleHighLowLimits> calculatedLimitsList = new List<RuleHighLowLimits>();
                    // One neutral entry per rule, so every later access by rule index is valid.
                    for (int ruleNum = 0; ruleNum < RuleIntervalList.Count; ruleNum++)
                    { isRangeCensored.Add(ComplianceResultEnum.Success); probAbove.Add(0f); probBelow.Add(0f); numOfIntervalAboveMax.Add(0); rulesResPerMsrPrmInner.Add(ComplianceResultEnum.Success); }
                    // Added before evaluation. Results written into rulesResPerMsrPrmInner later
                    // show up in rulesResPerMsrPrm through the shared list.
                    rulesResPerMsrPrm.Add(rulesResPerMsrPrmInner);
                    // totalTotalNumOfIntervals counts every scaled sample read.
                    // totalNumOfIntervals counts only the unflagged ones. The two percentages in
                    // the summary come from them.
                    int totalTotalNumOfIntervals = 0;
                    int totalNumOfIntervals = 0;
                    double totalTimePercentActual = 0.0;
                    double timePercentActual = 0.0;
                    // Sentinels: if no comparison changes them, both probabilities become NaN
                    // before the summary is built.
                    float probAbovePrm = float.MinValue;
                    float probBelowPrm = float.MaxValue;
                    bool isNoDataOutsideLimit = true;
                    // Set to the computed mean, so the Nominal limit is calculated only once per
                    // parameter.
                    float maxValue = float.MinValue;
                    // Set by the Average limit calculation, so it runs only once per parameter. A
                    // value of -1 afterwards stops the window loop.
                    float sumIfAvgFalls = float.MinValue;
                    // Counts samples that could not be checked: no reference match in the Rule
                    // path, or as returned by the Statistical check. The count is taken off both
                    // totals in the last window.
                    int numOfMinCalced = 0;
                    ParameterDataAndTimeRange<float> msrPrmDataMINNew = null, msrPrmDataMAXNew = null;
                    List<float> nonFlaggedValues = null;
                    List<float> nonFlaggedValuesMax = null;
                    // Only a non-Success, non-EndOfFile value from a Const, Nominal or Average
                    // check marks every rule failed after the window loop.
                    ComplianceResultEnum retValCheckValuesLimit = ComplianceResultEnum.Success;
                    // A failed batch read skips the windows and marks every rule as failed in the
                    // else branch.
                    if (retValDataAndTimeRange == ComplianceResultEnum.Success)
                    {
                        long intervalEndTimeTicks;
                        // Example: start 0, end 250 and period 100 give windows 0-100, 100-200 and
                        // 200-250, and the last one sets isLastInterval. With end 200 the second
                        // window is the last.
                        for (; intervalStartTimeTicks < endTimeTicks; intervalStartTimeTicks = intervalEndTimeTicks)
                        {
                            // Holds the ticks remaining to endTimeTicks until it is turned into
                            // the window end below.
                            intervalEndTimeTicks = endTimeTicks - intervalStartTimeTicks;
                            if (intervalEndTimeTicks <= newEvalPeriod)
                            {
                                isLastInterval = true;
                                intervalEndTimeTicks = intervalStartTimeTicks + intervalEndTimeTicks;
                            }
                            else
                            {
                                intervalEndTimeTicks = intervalStartTimeTicks + newEvalPeriod;
                            }
                            // Historical recalculation is abandoned as soon as the component
                            // stops. The exception carries the stop status instead of returning
                            // partial results.
                            if (comp.IsComponentHistoricalProcessEnable == false && isFromHistoricalCalculation)
                            {
                                // after the method is called from the historical calculation the component may be stopped,
                                // no need to return success in this case as the process is abort, 
                                // if during the calculation if throw exceptions will indicate as failure in U.I but since
                                // data is not correct anyway I return an error to U.I
                                throw new FENROBEX.Data.Exceptions.ErrorException(PQZStatus.Eng_HistoricalCalculateStop);
                            }

                            // Every event applies by default. Only the per-window read narrows the
                            // list to the current window.
                            List<PQEvent> eventTimeRangeList = PQEventList;

                            // One of three data sources: a per-window read of a single parameter,
                            // caller data, or the n-th entry of the batch read.
                            if (msrPrmDataMAX == null && numOfMsrPrmsToGetTogether == 0)
                            {
                                mPrm = measurePrmList[firstMsrPrmNum];
                                List<long> historicalDataListStartTime;
                                List<long> historicalDataListEndTime;
                                List<float> highFreqHighLimitSingle, highFreqLowLimitSingle;

                                PQZDateTime dtTmp1 = new PQZDateTime(intervalStartTimeTicks);
                                PQZDateTime dtTmp2 = new PQZDateTime(intervalEndTimeTicks);

                                // Reads just this window for the batch's only parameter.
                                // updatedMsrPrm is overwritten with the parameter the read
                                // returns.
                                retValDataAndTimeRange = GetDataAndTimeRange(comp, dtTmp1.TicksTelroLor, dtTmp2.TicksTelroLor, mPrm, isFromClient, mPrm.SyncInterval,
                                    isMsrPrmExistsInSummary, statisticRule.ComplianceLimitType, networkNum, feederNum, source,
                                    complianceParam.IsTakePrmAsItDefined, out
                                    historicalDataListStartTime, out historicalDataListEndTime, out highFreqHighLimitSingle,
                                    out highFreqLowLimitSingle, out updatedMsrPrm);

                                eventTimeRangeList = new List<PQEvent>();

                                // Keeps only the events inside this window, so flagging uses
                                // window-local events.
                                FilterPQEventsByTimeRange(PQEventList, eventTimeRangeList, dtTmp1, dtTmp2);

                                // Every rule fails, with the read status recorded for this
                                // parameter. The break ends the window loop, and the summaries are
                                // still built.
                                if (retValDataAndTimeRange != ComplianceResultEnum.Success)
                                {
                                    for (int rl = 0; rl < RuleIntervalList.Count; rl++)
                                    {
                                       ruleResList[rl] = ComplianceResultEnum.OperationFailed;
                                       rulesResPerMsrPrmInner[rl] = retValDataAndTimeRange;
                                    }
                                    break;
                                }
                                mPrm = updatedMsrPrm;
                                // Both series share the same start and end times. MIN holds the
                                // low-limit values and MAX holds the high-limit values of the
                                // read.
                                msrPrmDataMINNew = new ParameterDataAndTimeRange<float>(historicalDataListStartTime,
                                    historicalDataListEndTime, highFreqLowLimitSingle);
                                msrPrmDataMAXNew = new ParameterDataAndTimeRange<float>(historicalDataListStartTime,
                                    historicalDataListEndTime, highFreqHighLimitSingle);
                                // In the per-window path every rule starts as ExistanceCensored,
                                // and isNoDataOutsideLimit is false for the probability step.
                                for (int i = 0; i < isRangeCensored.Count; i++)
                                {
                                    isRangeCensored[i] = ComplianceResultEnum.ExistanceCensored;
                                }
                                isNoDataOutsideLimit = false;
                            }
                            else if (msrPrmDataMAX != null)
                            {
                                mPrm = updatedMsrPrm;
                                msrPrmDataMINNew = msrPrmDataMAX;
                                msrPrmDataMAXNew = msrPrmDataMIN;
                                isNoDataOutsideLimit = true;
                            }
                            else if (numOfMsrPrmsToGetTogether > 0)
                            {
                                // The batch outputs are indexed like measurePrmListFullWithData,
                                // so index n selects this parameter's data.
                                mPrm = measurePrmListFullWithData[n];
                                msrPrmDataMINNew = new ParameterDataAndTimeRange<float>(historicalDataListStartTimeAllPrms[n],
                                    historicalDataListEndTimeAllPrms[n], highFreqLowLimit[n]);
                                msrPrmDataMAXNew = new ParameterDataAndTimeRange<float>(historicalDataListStartTimeAllPrms[n],
                                    historicalDataListEndTimeAllPrms[n], highFreqHighLimit[n]);
                                isNoDataOutsideLimit = true;
                            }
                            // Scaled sample count of the window. Example: 10 stored values with 3
                            // high-resolution samples each count as 30.
                            int numOfIntervalOrAllData = msrPrmDataMINNew.HistoricalDataList.Count * numOfHighResSamplesInOriginalSync;
                            totalTotalNumOfIntervals += numOfIntervalOrAllData;
                            // Drops samples covered by the window's events or by user-flagged
                            // ranges. It returns parallel lists of low values, high values, start
                            // times and original indexes.
                            GetNonFlaggedMsrData(msrPrmDataMAXNew, msrPrmDataMINNew, eventTimeRangeList, userSelectedFlaggedTimeRangeInTicksList, mPrm,
                                out nonFlaggedValuesMax, out nonFlaggedValues, out List<long> nonFlaggedValuesTimes, out List<long> nonFlaggedValesIndexes);

                            int numOfIntervalsWithoutFlagging = nonFlaggedValues.Count * numOfHighResSamplesInOriginalSync;
                            totalNumOfIntervals += numOfIntervalsWithoutFlagging;
                            bool isThereFlagging;
                            // Flagging is detected only by the count difference between all
                            // samples and unflagged samples.
                            if (numOfIntervalOrAllData == numOfIntervalsWithoutFlagging)
                                isThereFlagging = false;
                            else
                                isThereFlagging = true;
                            // Windows without unflagged samples are skipped. If none of the
                            // windows had any, the last window goes to the else-if at the end of
                            // this chain.
                            if (numOfIntervalsWithoutFlagging > 0)
                            {
                                // Each limit type computes its limits once per parameter. The
                                // check then accumulates counts and probabilities through the ref
                                // arguments.
                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Const)
                                {

                                    if (calculatedLimitsList.Count == 0)
                                    {
                                        // it is better to set it outside of the loop of the parameter because there is only one rule
                                        // even if there is more than one measurement parameter. 
                                        // initialaize the list of ranges in  calculatedLimitsList only in the first loop and than only update the HighLimit  and LowLimit;
                                        CalculateLimitForConst(RuleIntervalList.Cast<RuleStatistic>().ToList(), ref calculatedLimitsList);
                                        // Every computed limit gets its rule's TimePercentLimit,
                                        // matched by the same rule index.
                                        for (int ruleNum = 0; ruleNum < RuleIntervalList.Count; ruleNum++)
                                        {
                                            calculatedLimitsList[ruleNum].PercentageLimit = RuleIntervalList[ruleNum].TimePercentLimit;
                                        }
                                    }
                                    // Receives the window's unflagged data but the full
                                    // startTimeTicks..endTimeTicks range. Out-of-limit counts go
                                    // into numOfIntervalAboveMax per rule.
                                    retValCheckValuesLimit = CheckValuesLimit(
                                        comp, mPrm, startTimeTicks,
                                        endTimeTicks, isNeedToSearchHighResInCaseOfFails,
                                        complianceType,
                                        isLastInterval, statisticRule, complianceParam, networkNum, feederNum, source,
                                        isThereFlagging, calculatedLimitsList, null,
                                        nonFlaggedValuesTimes, nonFlaggedValesIndexes, nonFlaggedValuesMax, nonFlaggedValues, originalSyncInterval,
                                        isMsrPrmExistsInSummary, isFromClient, UpdateNumberOfValidSamples, UpdateNumberOfValidSamples, FindIfOutsideTheLimits,
                                        ref probAbovePrm, ref probBelowPrm, ref rangeOfClient, ref totalTotalNumOfIntervals, ref
                                        totalNumOfIntervals, ref numOfIntervalAboveMax, null, ref ruleResList, calculatedConfigIEEE519);
                                    // Any status other than Success ends the window loop. The
                                    // switch after the loop accepts EndOfFile as normal.
                                    if (retValCheckValuesLimit != ComplianceResultEnum.Success) break;
                                }
                                else
                                {
                                    if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Nominal)
                                    {
                                        // The float.MinValue sentinel shows that the Nominal
                                        // limits have not yet been computed for this parameter.
                                        if (maxValue == float.MinValue)
                                        {
                                            // if the limit is nominal there is only one measurement parameter so no need to calculate maxValue for each parameter again and again
                                            // if there is more than one measurement parameter the limit will be nominal only in case the rule is on voltages, the voltages have the same nominal value
                                            CalculateLimitForNominal(comp, startTimeTicks, endTimeTicks,
                                                numOfMinToCalcAvg, tempCalculatedLimitsList, mPrm, ref calculatedLimitsList, ref rulesResPerMsrPrmInner,
                                                ref ruleResList, out mean);
                                            // A NaN mean leaves no limit to compare against, so
                                            // the window loop stops. retValCheckValuesLimit keeps
                                            // its earlier value.
                                            if (float.IsNaN(mean))
                                            {
                                                break;
                                            }
                                            // Storing the mean also clears the sentinel, so later
                                            // windows skip the calculation.
                                            maxValue = mean;
                                            for (int rl = 0; rl < RuleIntervalList.Count; rl++)
                                            {
                                                calculatedLimitsList[rl].PercentageLimit = RuleIntervalList[rl].TimePercentLimit;
                                            }
                                        }
                                        // Same accumulation as for Const, with the limits derived
                                        // from the nominal mean.
                                        retValCheckValuesLimit = CheckValuesLimit(
                                           comp, mPrm, startTimeTicks,
                                           endTimeTicks, isNeedToSearchHighResInCaseOfFails,
                                           complianceType,
                                           isLastInterval, statisticRule, complianceParam, networkNum, feederNum, source,
                                           isThereFlagging, calculatedLimitsList, null,
                                           nonFlaggedValuesTimes, nonFlaggedValesIndexes, nonFlaggedValuesMax, nonFlaggedValues, originalSyncInterval,
                                           isMsrPrmExistsInSummary, isFromClient, UpdateNumberOfValidSamples, UpdateNumberOfValidSamples, FindIfOutsideTheLimits,
                                           ref probAbovePrm, ref probBelowPrm, ref rangeOfClient, ref totalTotalNumOfIntervals, ref
                                           totalNumOfIntervals, ref numOfIntervalAboveMax, null, ref ruleResList, calculatedConfigIEEE519);
                                        if (retValCheckValuesLimit != ComplianceResultEnum.Success) break;
                                    }
                                    else
                                    {
                                        if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Average)
                                        {
                                            // Same sentinel pattern as Nominal: the Average limits
                                            // are computed once, in the first window with data.
                                            if (sumIfAvgFalls == float.MinValue)
                                            {
                                                CalculateLimitForAvg(startTimeTicks,
                                                    numOfMinToCalcAvg, tempCalculatedLimitsList, mPrm,
                                                    ref calculatedLimitsList, ref rulesResPerMsrPrmInner, ref ruleResList,
                                                    out mean, out sumIfAvgFalls);
                                                if (sumIfAvgFalls == -1)
                                                {
                                                    //this means that the values for average aren't high enough and compliance probability is 100% from the beginning of the file  
                                                    break;
                                                }
                                                // Limits from the average also take each rule's
                                                // TimePercentLimit.
                                                for (int rl = 0; rl < RuleIntervalList.Count; rl++)
                                                {
                                                    calculatedLimitsList[rl].PercentageLimit = RuleIntervalList[rl].TimePercentLimit;
                                                }
                                            }
                                            // Same accumulation as the other fixed-limit types,
                                            // with the limits derived from the average.
                                            retValCheckValuesLimit = CheckValuesLimit(
                                                comp, mPrm, startTimeTicks,
                                                endTimeTicks, isNeedToSearchHighResInCaseOfFails,
                                                complianceType,
                                                isLastInterval, statisticRule, complianceParam, networkNum, feederNum, source,
                                                isThereFlagging, calculatedLimitsList, null,
                                                nonFlaggedValuesTimes, nonFlaggedValesIndexes, nonFlaggedValuesMax, nonFlaggedValues, originalSyncInterval,
                                                isMsrPrmExistsInSummary, isFromClient, UpdateNumberOfValidSamples, UpdateNumberOfValidSamples, FindIfOutsideTheLimits,
                                                ref probAbovePrm, ref probBelowPrm, ref rangeOfClient, ref totalTotalNumOfIntervals, ref
                                                totalNumOfIntervals, ref numOfIntervalAboveMax, null, ref ruleResList, calculatedConfigIEEE519);
                                            if (retValCheckValuesLimit != ComplianceResultEnum.Success) break;
                                        }
                                        else
                                        {
                                            if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Statistical)
                                            {
                                                // The window bounds are converted the same way as in
                                                // the per-window read of the measured parameter.
                                                PQZDateTime dtTmp1 = new PQZDateTime(intervalStartTimeTicks);
                                                PQZDateTime dtTmp2 = new PQZDateTime(intervalEndTimeTicks);

                                                // This call reads the statistical limit parameter into
                                                // its own list, so measurePrmList keeps the measured
                                                // parameters for later intervals and batches.
                                                GetMeasureParam(statisticRule.LimitByMeasurePrmMap, complianceTopologyEnum, out List<MeasurementParameterBase> limitPrmList, out retVal);
                                                // This failure is appended to ruleResList, not
                                                // written per rule. It ends only the window loop.
                                                if (retVal != ComplianceResultEnum.Success)
                                                {
                                                    ruleResList.Add(ComplianceResultEnum.OperationFailed);
                                                    break;
                                                }
                                                // Only the first limit parameter is used, even if
                                                // the map yields several.
                                                MeasurementParameterBase msrPrm2 = limitPrmList.First();
                                                // Reads the limit parameter over this window,
                                                // aligned to the measured parameter. msrPrm2 is
                                                // replaced by the parameter the read returns.
                                                ComplianceResultEnum dataRetVal = GetDataAndTimeRangeOfRefMsrPrm(
                                                    comp, dtTmp1.TicksTelroLor, dtTmp2.TicksTelroLor, mPrm, msrPrm2,
                                                    mPrm.SyncInterval, msrPrm2.SyncInterval, msrPrm2.Quantity, networkNum, feederNum, source,
                                                    false, out List<long> historicalDataListStartTime, out
                                                    List<float> historicalDataListValue, out msrPrm2);

                                                // get samples time from measurements that are more detail and save all the values when we fall into the ref measurement parameter because
                                                // we need the times to discard those the are flag
                                                if (dataRetVal != ComplianceResultEnum.Success)
                                                {
                                                    for (int i = 0; i < RuleIntervalList.Count; i++)
                                                    {
                                                        ruleResList[i] = ComplianceResultEnum.OperationFailed;
                                                        rulesResPerMsrPrmInner[i] = dataRetVal;
                                                    }
                                                    break;
                                                }
                                                // The limit data has only start times, so each end
                                                // time is start plus one full sync interval.
                                                // Example: with a 600 s sync interval, a sample at T
                                                // ends at T plus 600 seconds in ticks.
                                                long ticksFull = PQZTimeSpan.FromSeconds(msrPrm2.SyncInterval.TimeIntervalInSec).TicksTelroLor;
                                                List<long> historicalDataListEndTime = new List<long>();
                                                for (int i = 0; i < historicalDataListStartTime.Count; i++)
                                                {
                                                    historicalDataListEndTime.Add(historicalDataListStartTime[i] + ticksFull);
                                                }
                                                // Flagging is applied to the limit series as well,
                                                // with the same events and user ranges as the
                                                // measured data.
                                                ParameterDataAndTimeRange<float> nonFlaggedData = GetNonFlaggedMsrData
                                                       (new ParameterDataAndTimeRange<float>(historicalDataListStartTime, historicalDataListEndTime, historicalDataListValue)
                                                       , mPrm, eventTimeRangeList, userSelectedFlaggedTimeRangeInTicksList);
                                                // This overload compares the limit values with the
                                                // window's low series. Counts go into
                                                // numOfIntervalAboveMax and numOfMinCalced.
                                                ComplianceResultEnum retCheckVal = CheckValuesLimit(statisticRule, nonFlaggedData.StartTimeList,
                                                    nonFlaggedData.HistoricalDataList, msrPrmDataMINNew, ref numOfMinCalced, ref numOfIntervalAboveMax,
                                                    ref probAbovePrm, ref probBelowPrm);
                                                // A failed comparison marks every rule failed with
                                                // the returned status and stops the windows.
                                                if (retCheckVal != ComplianceResultEnum.Success)
                                                {
                                                    for (int i = 0; i < RuleIntervalList.Count; i++)
                                                    {
                                                        ruleResList[i] = ComplianceResultEnum.OperationFailed;
                                                        rulesResPerMsrPrmInner[i] = retCheckVal;
                                                    }
                                                    break;
                                                }
                                                // In the last window, if any samples went uncounted,
                                                // availability is judged once with the raw totals.
                                                // It is then recomputed with those samples removed.
                                                if (isLastInterval && numOfMinCalced > 0)
                                                {
                                                    SetResultBaseOnDataExistance(
                                                        minDataAvailabilityPercent, totalTotalNumOfIntervals, numOfSamplesInFullData,
                                                        totalNumOfIntervals, numOfMinCalced,
                                                        isRangeCensored, binaryExistanceResultForISN, RuleIntervalList, ref timePercentActual,
                                                        ref totalTimePercentActual, ref statisticRuleDataAvailableRes, ref rulesResPerMsrPrmInner,
                                                        ref ruleResList);
                                                    totalTotalNumOfIntervals -= numOfMinCalced;
                                                    totalNumOfIntervals -= numOfMinCalced;
                                                    // Example: 1000 samples with 100 uncounted leaves
                                                    // 900; against 1008 expected, that is about 89.3%.
                                                    timePercentActual = (totalTotalNumOfIntervals / numOfSamplesInFullData) * 100;
                                                    // statisticRuleDataAvailableRes only ever keeps the
                                                    // lowest availability seen across calls.
                                                    if (timePercentActual < statisticRuleDataAvailableRes)
                                                    {
                                                        statisticRuleDataAvailableRes = timePercentActual;
                                                    }
                                                    totalTimePercentActual = (totalNumOfIntervals / numOfSamplesInFullData) * 100;
                                                    for (int i = 0; i < RuleIntervalList.Count; i++)
                                                    {
                                                        // Checked in order: no data at all, then no
                                                        // unflagged data, then both percentages under the
                                                        // minimum. Only the first matching case applies to
                                                        // each rule.
                                                        if (totalTotalNumOfIntervals == 0)
                                                        {
                                                            // With no data at all the existence result is merged
                                                            // into the rule result, and this parameter is marked
                                                            // InsufficentData.
                                                            isRangeCensored[i] = ComplianceResultEnum.ExistanceCorrect;
                                                            ComplianceResultEnum UpdatedComplianceRuleResult = ruleResList[i];
                                                            FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(
                                                                isRangeCensored[i], ref UpdatedComplianceRuleResult);
                                                            ruleResList[i] = UpdatedComplianceRuleResult;
                                                            rulesResPerMsrPrmInner[i] = ComplianceResultEnum.InsufficentData;
                                                        }
                                                        else if (totalNumOfIntervals == 0)
                                                        {
                                                            ComplianceResultEnum UpdatedComplianceRuleResult = ruleResList[i];
                                                            // All data was flagged. The rule result takes
                                                            // NotComplianceDueToMissingData through the merge
                                                            // helper rather than by direct assignment.
                                                            rulesResPerMsrPrmInner[i] = ComplianceResultEnum.NoExistingData;
                                                            FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(
                                                                ComplianceResultEnum.NotComplianceDueToMissingData, ref UpdatedComplianceRuleResult);
                                                            ruleResList[i] = UpdatedComplianceRuleResult;
                                                            isRangeCensored[i] = ComplianceResultEnum.ExistanceCorrect;
                                                        }
                                                        else if (totalTimePercentActual < minDataAvailabilityPercent &&
                                                             timePercentActual < minDataAvailabilityPercent &&
                                                             rulesResPerMsrPrmInner[i] != ComplianceResultEnum.ComplianceIndeterminateDueToMissingData)
                                                        {
                                                            // Both availability figures fall below the minimum.
                                                            // An existing
                                                            // ComplianceIndeterminateDueToMissingData result is
                                                            // left as it is.
                                                            rulesResPerMsrPrmInner[i] = ComplianceResultEnum.InvalidDueToMissingData;
                                                            {
                                                                ComplianceResultEnum UpdatedComplianceRuleResult = ruleResList[i];
                                                                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(
                                                                    ComplianceResultEnum.ComplianceIndeterminateDueToMissingData, ref UpdatedComplianceRuleResult);
                                                                ruleResList[i] = UpdatedComplianceRuleResult;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Rule)
                                            {
                                                // Rule limits come from a reference parameter
                                                // sampled at the same times as the measured one.
                                                bool isSingleRefMsrPrm = false;
                                                List<long> refDataStartTimeList;
                                                List<float> refDataValueList;
                                                MeasurementParameterBase refMsrPrmFromData;
                                                ComplianceResultEnum refDataRetVal;
                                                int numOfRefValues;
                                                // Any exception while picking the reference, such as
                                                // an index beyond refMeasurePrmList, is reported as
                                                // MissingReferenceMeasurementParameter for every
                                                // rule.
                                                try
                                                {
                                                    // In caller-data mode the msrPrmRef argument is used
                                                    // as given.
                                                    if (msrPrmDataMAX == null)
                                                    {
                                                        // One reference for several measured parameters is
                                                        // shared, and the read is told so through
                                                        // isSingleRefMsrPrm.
                                                        if (refMeasurePrmList.Count == 1 && numOfMsrPrms > 1)
                                                        {
                                                            isSingleRefMsrPrm = true;
                                                            msrPrmRef = refMeasurePrmList[0];
                                                        }
                                                        else
                                                        {
                                                            // Otherwise references pair with measured parameters
                                                            // by absolute position.
                                                            msrPrmRef = refMeasurePrmList[n + firstMsrPrmNum];
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                    for (int i = 0; i < RuleIntervalList.Count; i++)
                                                    {
                                                        ruleResList[i] = ComplianceResultEnum.OperationFailed;
                                                        rulesResPerMsrPrmInner[i] = ComplianceResultEnum.MissingReferenceMeasurementParameter;
                                                    }
                                                    break;
                                                }
                                                // Reads the reference over the current window,
                                                // aligned to the measured parameter's sync interval.
                                                refDataRetVal = GetDataAndTimeRangeOfRefMsrPrm(
                                                    comp, intervalStartTimeTicks, intervalEndTimeTicks, mPrm, msrPrmRef,
                                                    mPrm.SyncInterval, msrPrmRef.SyncInterval, msrPrmRef.Quantity, networkNum, feederNum, source,
                                                    isSingleRefMsrPrm, out refDataStartTimeList, out refDataValueList, out refMsrPrmFromData);
                                                if (refDataRetVal != ComplianceResultEnum.Success)
                                                {
                                                    for (int i = 0; i < RuleIntervalList.Count; i++)
                                                    {
                                                        ruleResList[i] = ComplianceResultEnum.OperationFailed;
                                                        rulesResPerMsrPrmInner[i] = refDataRetVal;
                                                    }
                                                    break;
                                                }
                                                numOfRefValues = refDataValueList.Count;
                                                // Each unflagged sample needs a reference value with
                                                // exactly the same start time before it can be
                                                // checked.
                                                for (int valIdx = 0; valIdx < nonFlaggedValues.Count; valIdx++)
                                                {
                                                    long valTime = nonFlaggedValuesTimes[valIdx];
                                                    bool isRefFound = false;
                                                    int refIdx = valIdx;
                                                    // the reference usually has the same times, so try the same index first
                                                    if (refDataStartTimeList.Count > refIdx && refDataStartTimeList[refIdx] == valTime)
                                                    {
                                                        // The dynamic limit check counts an out-of-limit
                                                        // sample for each rule and sets isRefFound.
                                                        CheckValuesForDynamicLimit(tempCalculatedLimitsList, nonFlaggedValuesMax, nonFlaggedValues,
                                                            refDataValueList, valIdx, refIdx, ref isRefFound, ref numOfIntervalAboveMax,
                                                            ref probAbovePrm, ref probBelowPrm);
                                                    }
                                                    else
                                                    {
                                                        // The fallback scan assumes ascending reference
                                                        // times and stops at the first later time. Example:
                                                        // reference times 0, 600 and 1200 for a sample at
                                                        // 900 stop at 1200 with no match.
                                                        for (refIdx = 0; refIdx < numOfRefValues; refIdx++)
                                                        {
                                                            if (refDataStartTimeList[refIdx] == valTime)
                                                            {
                                                                CheckValuesForDynamicLimit(tempCalculatedLimitsList, nonFlaggedValuesMax, nonFlaggedValues,
                                                                    refDataValueList, valIdx, refIdx, ref isRefFound, ref numOfIntervalAboveMax,
                                                                    ref probAbovePrm, ref probBelowPrm);
                                                                break;
                                                            }
                                                            if (refDataStartTimeList[refIdx] > valTime)
                                                            {
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // Samples with no matching reference are counted as
                                                    // uncounted and later taken off both totals.
                                                    if (!isRefFound)
                                                    {
                                                        numOfMinCalced++;
                                                    }
                                                }
                                                // Same last-window correction as the Statistical
                                                // path, but with a different classification.
                                                if (isLastInterval && numOfMinCalced > 0)
                                                {
                                                    SetResultBaseOnDataExistance(
                                                        minDataAvailabilityPercent, totalTotalNumOfIntervals, numOfSamplesInFullData,
                                                        totalNumOfIntervals, numOfMinCalced,
                                                        isRangeCensored, binaryExistanceResultForISN, RuleIntervalList, ref timePercentActual,
                                                        ref totalTimePercentActual, ref statisticRuleDataAvailableRes, ref rulesResPerMsrPrmInner,
                                                        ref ruleResList);
                                                    totalTotalNumOfIntervals -= numOfMinCalced;
                                                    totalNumOfIntervals -= numOfMinCalced;
                                                    totalTimePercentActual = (totalNumOfIntervals / numOfSamplesInFullData) * 100;
                                                    timePercentActual = (totalTotalNumOfIntervals / numOfSamplesInFullData) * 100;
                                                    if (timePercentActual < statisticRuleDataAvailableRes)
                                                    {
                                                        statisticRuleDataAvailableRes = timePercentActual;
                                                    }
                                                    for (int i = 0; i < RuleIntervalList.Count; i++)
                                                    {
                                                        // Every rule is set to OperationFailed in
                                                        // ruleResList whenever uncounted samples exist. The
                                                        // branches below set only the per-parameter reason.
                                                        ruleResList[i] = ComplianceResultEnum.OperationFailed;
                                                        if (totalTotalNumOfIntervals == 0)
                                                        {
                                                            rulesResPerMsrPrmInner[i] = ComplianceResultEnum.InsufficentData;
                                                        }
                                                        else if (timePercentActual < minDataAvailabilityPercent)
                                                        {
                                                            if (rulesResPerMsrPrmInner[i] != ComplianceResultEnum.ComplianceIndeterminateDueToMissingData)
                                                            {
                                                                rulesResPerMsrPrmInner[i] = ComplianceResultEnum.InvalidDueToMissingData;
                                                            }
                                                        }
                                                        else if (totalNumOfIntervals == 0)
                                                        {
                                                            rulesResPerMsrPrmInner[i] = ComplianceResultEnum.NoExistingData;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                Debug.Assert(false);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (isLastInterval && totalNumOfIntervals == 0)
                            {
                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Const)
                                {
                                    CalculateLimitForConst(RuleIntervalList.Cast<RuleStatistic>().ToList(),
                                       ref calculatedLimitsList);
                                }
                                // Nominal and Average limits need measured samples, so they are
                                // skipped when nothing was read at all.
                                if (0 < totalTotalNumOfIntervals)
                                {
                                    if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Nominal)
                                    {
                                        CalculateLimitForNominal(comp, startTimeTicks, endTimeTicks,
                                            numOfMinToCalcAvg, tempCalculatedLimitsList, mPrm, ref calculatedLimitsList,
                                            ref rulesResPerMsrPrmInner, ref ruleResList, out mean);
                                    }
                                    if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.Average)
                                    {
                                        CalculateLimitForAvg(startTimeTicks,
                                              numOfMinToCalcAvg, tempCalculatedLimitsList, mPrm,
                                              ref calculatedLimitsList, ref rulesResPerMsrPrmInner, ref ruleResList,
                                              out mean, out sumIfAvgFalls);
                                    }
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        // The batch read failed, so no windows ran. Every rule fails with the read
                        // status.
                        for (int rl = 0; rl < RuleIntervalList.Count; rl++)
                        {
                            ruleResList[rl] = ComplianceResultEnum.OperationFailed;
                            rulesResPerMsrPrmInner[rl] = retValDataAndTimeRange;
                        }
                    }

                    // Only a non-Success status from a Const, Nominal or Average check reaches the
                    // default branch. EndOfFile is treated as success.
                    switch (retValCheckValuesLimit)
                    {
                        case ComplianceResultEnum.Success:
                        case ComplianceResultEnum.EndOfFile:
                            {
                                break;
                            }
                        default:
                            {
                                for (int i = 0; i < RuleIntervalList.Count; i++)
                                {
                                    ruleResList[i] = ComplianceResultEnum.OperationFailed;
                                    rulesResPerMsrPrmInner[i] = retValCheckValuesLimit;
                                }
                                break;
                            }
                    }

                    // Final availability judgement for this parameter, from the totals after all
                    // windows.
                    SetResultBaseOnDataExistance(minDataAvailabilityPercent, totalTotalNumOfIntervals, numOfSamplesInFullData,
                        totalNumOfIntervals, numOfMinCalced, isRangeCensored, binaryExistanceResultForISN,
                        RuleIntervalList, ref timePercentActual, ref totalTimePercentActual, ref statisticRuleDataAvailableRes, ref rulesResPerMsrPrmInner,
                        ref ruleResList);
                    // Results of probabilities
                    CalcLowHighProb(RuleIntervalList, nonFlaggedValuesMax, nonFlaggedValues, probBelowPrm, probAbovePrm, isNoDataOutsideLimit,
                        ref isRangeCensored, ref probBelow, ref probAbove);

                    // Builds the summary for each rule, using this parameter's accumulated counts.
                    for (int i = 0; i < RuleIntervalList.Count; i++)
                    {
                        float probBelowPrcnt = 0;
                        // The out-of-limit percentage is judged only when the result is not
                        // already an existence or missing-data state.
                        if (rulesResPerMsrPrmInner[i] != ComplianceResultEnum.ExistanceCorrect && rulesResPerMsrPrmInner[i]
                            != ComplianceResultEnum.ComplianceIndeterminateDueToMissingData && rulesResPerMsrPrmInner[i] !=
                            ComplianceResultEnum.IndeterminateDueToMissingDataResult && rulesResPerMsrPrmInner[i] != ComplianceResultEnum.
                            NotComplianceDueToMissingData)
                        {
                            // Example: 30 counted out of 1000 unflagged gives 3%, and with a
                            // TimePercentLimit of 5 the rule becomes NotCompliance. With
                            // totalNumOfIntervals 0 the float division gives NaN for 0/0 or
                            // infinity otherwise.
                            probBelowPrcnt = (float)numOfIntervalAboveMax[i] / (float)totalNumOfIntervals * 100;
                            if (probBelowPrcnt < RuleIntervalList[i].TimePercentLimit)
                            {
                                retVal = ruleResList[i];
                                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.NotCompliance,
                                    ref retVal);
                                ruleResList[i] = retVal;

                                // The per-parameter reason is changed only if it is still Success,
                                // so earlier failure reasons survive.
                                rulesResPerMsrPrmInner[i] = rulesResPerMsrPrmInner[i] ==
                                    ComplianceResultEnum.Success ? ComplianceResultEnum.NotCompliance :
                                    rulesResPerMsrPrmInner[i];
                            }
                            // Caps the stored percentage at 100, for example after division by a
                            // zero total.
                            if (100 < probBelowPrcnt)
                            { probBelowPrcnt = 100; }
                        }
                        float minLimitForStatisticalPresentation = float.NaN;
                        float maxLimitForStatisticalPresentation = float.NaN;
                        if (calculatedLimitsList.Count > i)
                        {
                            // These values go into the RuleLimit objects below. The one named min
                            // is built with the rule's HighLimit, and the one named max with its
                            // LowLimit.
                            minLimitForStatisticalPresentation = calculatedLimitsList[i].HighLimit;
                            maxLimitForStatisticalPresentation = calculatedLimitsList[i].LowLimit;
                            // Both bounds still at their extreme float values means no limit was
                            // computed, so this rule is marked indeterminate due to a calculation
                            // error.
                            if (float.MinValue.Equals(calculatedLimitsList[i].LowLimit))
                            {
                                if (float.MaxValue.Equals(calculatedLimitsList[i].HighLimit))
                                {
                                    retVal = ComplianceResultEnum.ComplianceIndeterminateDueToCalculationError;
                                    rulesResPerMsrPrmInner[i] = ComplianceResultEnum.ComplianceIndeterminateDueToCalculationError;
                                }
                            }
                        }
                        // Pairs the rule's configured bound with the computed one, together with
                        // the limit type and the two presentation settings.
                        RuleLimit statisticChartMaxLimit =
                            new RuleLimit(((RuleStatistic)RuleIntervalList[i]).HighLimit,
                            minLimitForStatisticalPresentation, statisticRule.ComplianceLimitType, statisticPresentationLimit, statisticChartLimit);
                        RuleLimit statisticChartMinLimit =
                            new RuleLimit(((RuleStatistic)RuleIntervalList[i]).LowLimit, maxLimitForStatisticalPresentation,
                            statisticRule.ComplianceLimitType, statisticPresentationLimit, statisticChartLimit);
                        // Sentinels still in place mean no value was compared. Once set to NaN,
                        // they stay NaN for the remaining rules of this parameter.
                        if (probBelowPrm == float.MaxValue || probAbovePrm == float.MinValue)
                        {
                            probAbovePrm = float.NaN;
                            probBelowPrm = float.NaN;
                        }

                        // update the high and low

                        CorrectPercentileVal(
                            isNeedToSearchHighResInCaseOfFails,
                            new Tuple<float, float>(maxLimitForStatisticalPresentation, minLimitForStatisticalPresentation),
                            probAbove,
                            probBelow, rulesResPerMsrPrmInner, nonFlaggedValues, nonFlaggedValuesMax, i);

                        // save result for each measurement and result between
                        ruleRes = new IntervalSummary(rulesResPerMsrPrmInner[i], (float)timePercentActual, (float)totalTimePercentActual,
                            probBelowPrm, probAbovePrm, isRangeCensored[i], probBelow[i], probAbove[i], (int)numOfSamplesInFullData,
                            totalTotalNumOfIntervals, totalNumOfIntervals, mean, numOfIntervalAboveMax[i], probBelowPrcnt,
                            statisticChartMinLimit, statisticChartMaxLimit);

                        // The outer list grows on demand, one dictionary per rule index, shared by
                        // all parameters.
                        if (paramToStatisticResList.Count <= i)
                        {
                            Dictionary<MeasurementParameterBase, StatisticSummary> multiCompPrmToStatisticSummaryMap
                                = new Dictionary<MeasurementParameterBase, StatisticSummary>();
                            paramToStatisticResList.Add(multiCompPrmToStatisticSummaryMap);
                        }
                        // Cloning before changing the sync interval keeps the shared parameter
                        // object unchanged. The stored key carries the original sync interval.
                        if (mPrm.SyncInterval != originalSyncInterval) // since this is parameter we take from the matrix we can update and the data is not updated in memory. 
                        {
                            mPrm = (MeasurementParameterBase)mPrm.Clone();
                            mPrm.SyncInterval = originalSyncInterval;
                        }
                        mPrm.SyncInterval = originalSyncInterval;
                        // Dictionary.Add throws if an equal key is already in this rule's map, for
                        // example the same parameter evaluated twice.
                        paramToStatisticResList[i].Add(mPrm, ruleRes);
                    }
                }
            }
            // When we use mutable parameter such as current in some cases will not save the result when the limit is defined with quota as there is no ref. current.
            // therfore every rule we update the rule result according to the result of all its measurement parameters
            UpdateComplianceRuleResFromMsrPrmsRes(rulesResPerMsrPrm,
                ref ruleResList);
        }
    }
}
