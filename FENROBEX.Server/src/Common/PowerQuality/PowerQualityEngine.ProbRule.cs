/*
 * Evaluates a probability (percentile) compliance rule for one statistic rule over a time range.
 * It resolves the measurement parameters and the matching RuleProb limits, then retrieves each
 * parameter's data and drops flagged intervals. It takes a high and a low percentile per rule and
 * checks them against limits that are constant or scaled from a nominal value or an average. Data
 * are supplied by the caller, fetched in one retrieve for a batch of parameters, or fetched window
 * by window per parameter, depending on whether the evaluation period allows a single retrieve.
 * Results come back through ref lists: one status per rule in ruleResList, a per-parameter status
 * list merged into it at the end, and a statistic summary per parameter written by
 * PrepareProbRuleSummary. CalculateLimitForNominal and CalculateLimitForAvg turn per-rule limit
 * ratios into absolute limits and report a missing base value through NaN or -1 plus error
 * statuses.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Components;

namespace FENROBEX.Server.Common.PowerQuality {
public partial class PowerQualityEngine
{
    /// <summary>
    /// Returns true for the eleven Group values listed below (voltage fundamental, neutral current
    /// maximum, flicker, voltage harmonics and interharmonics, and current harmonic groups) and
    /// false for every other value.
    /// </summary>
    internal static bool IsCapInd( Group group )
    {
        
        switch (group)
        {
        case Group.VoltageFundamentalMaximum:
        case Group.VoltageFundamentalMinimum:
        case Group.VoltageFundamentalVector95Average:
        case Group.NeutralCurrentMaximum:
        case Group.VoltageArithmeticFlickerValues:
        case Group.VoltageArithmeticFlickerStatistics:
        case Group.VoltageHarmonics:
        case Group.VoltageInterharmonics:
        case Group.CurrentHarmonicsComponents:
        case Group.CurrentHarmonics3rdZeroSequence:
        case Group.CurrentHarmonics3rdPositiveSequence:
            return true;
        default:
            return false;
            
        }
    }



    /// <summary>
    /// Sets one status per rule in ruleResList and, for each evaluated parameter, adds a summary
    /// through paramToStatisticResList. When msrPrmDataAVG is null, the parameters come from the
    /// statistic rule and topology and their data are retrieved here. When it is given, exactly one
    /// parameter, updatedMsrPrm, is evaluated on that data. statisticRuleDataAvailableRes is only
    /// ever lowered here. Early returns after appending Error or NoLimitDefinedFound skip both the
    /// summaries and the final merge.
    /// </summary>
    private static void CheckProbRule(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, long evaluationPeriod, ComplianceResultEnum binaryExistanceResultForISN, float networkNominal, uint networkNum, uint feederNum, uint source, TopologyEnum complianceTopologyEnum, double minDataAvailabilityPercent, StatisticRuleAndParams statisticRule, short numOfMinToCalcAvg, List<PQEvent> PQEventList, ComplianceParam complianceParam, ParameterDataAndTimeRange<float> msrPrmDataAVG, MeasurementParameterBase updatedMsrPrm, ConfigurationParameterAndValue timeShiftConfig, bool isFromClient, List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList, ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList, ref List<float> ruleTimePercentileList, ref double statisticRuleDataAvailableRes, ref List<ComplianceResultEnum> ruleResList, FENROBEX.Server.Common.EventDetectionModule.IEEE519.CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
    {
        // Both presentation types are only forwarded to the limit helpers and to
        // PrepareProbRuleSummary.
        var ruleLimitForStatPresentaionType = complianceParam.RuleLimitTypeForStatisticPresentation;
        var ruleLimitForStatChartType = complianceParam.RuleLimitTypeForStatisticChart;

        var ruleObj = (RuleProb)null;
        List<MeasurementParameterBase> msrPrmList = null;
        // One status list per evaluated parameter, each with one entry per rule; these lists are
        // merged into ruleResList at the end.
        List<List<ComplianceResultEnum>> multipleMsrPrmPerRuleResList = new List<List<ComplianceResultEnum>>();
        

        ComplianceResultEnum result;
        double numOfIntervalsInFullDataCase;
        int numOfMsrPrms = 0;
        MeasurementParameterBase measurementParameter;
        // A null value means this method resolves and fetches the parameters itself; otherwise the
        // caller has supplied averaged data for a single parameter.
        if (msrPrmDataAVG == null)
        {
            GetMeasureParamList(statisticRule, complianceTopologyEnum, out msrPrmList, out result);
            // Any lookup result other than Calculated ends the evaluation with a single Error
            // entry.
            if (result != ComplianceResultEnum.Calculated)
            {
                ruleResList.Add(ComplianceResultEnum.Error);
                return;
            }
            numOfMsrPrms = msrPrmList.Count;
            // The first parameter is used to pick the rules and to count the expected intervals
            // for the whole list.
            measurementParameter = msrPrmList.First();
        }
        else
        {
            numOfMsrPrms = 1;
            measurementParameter = updatedMsrPrm;
        }

        var isProbLimitAndThreshMix = false;
        // Rules are chosen by nominal network value, topology, statistic rule and parameter, with
        // the IEEE 519 config passed along. An empty result means no limit applies. A single entry
        // supplies the RuleProb list used below. More than one entry is treated as a mix of
        // probability limits and thresholds, and ruleList is left empty here.
        var rulesAndLimitsChosenList = FindRuleForNominalNetworkAndPhase(networkNominal, complianceTopologyEnum, statisticRule, measurementParameter, calculatedConfigIEEE519);
        var ruleList = new List<RuleProb>();
        if (rulesAndLimitsChosenList == null || rulesAndLimitsChosenList.Count == 0)
        {
            ruleResList.Add(ComplianceResultEnum.NoLimitDefinedFound);
            return;
        }
        else if (rulesAndLimitsChosenList.Count == 1)
        {
            // Only the rule list of the single entry is used.
            var ruleStatList = rulesAndLimitsChosenList.First().Value;
            for (var i = 0; i < ruleStatList.Count; i++)
            {
                // Every rule in that entry must be a RuleProb; the first one that is not aborts
                // the evaluation with an Error entry.
                ruleObj = ruleStatList[i] as RuleProb;
                if (ruleObj == null)
                {
                    ruleResList.Add(ComplianceResultEnum.Error);
                    return;
                }
                ruleList.Add(ruleObj);
            }
        }
        else
        {
            // GetValuesForInnerRulesUsingMoreCriterion receives this flag together with the chosen
            // rules and ruleList.
            isProbLimitAndThreshMix = true;
        }


        var compGuid = comp.CompGuid;
        // A new list is assigned, so the caller's reference is replaced rather than appended to.
        ruleTimePercentileList = new List<float>();

        var limitRatioList =
            new List<RuleHighLowLimits>();

        // For each rule, this stores the limit ratios, the percentile and a starting Calculated
        // status. Position j in ruleList matches position j in limitRatioList and
        // ruleTimePercentileList, and later loops index ruleResList by the same rule position.
        for (var j = 0; j < ruleList.Count; j++)
        {
            
            var rule = ruleList[j];
            float ratioForHigh, ratioForLow;
            // CalcLimitRatio takes the low limit first and returns the high ratio first, while
            // RuleHighLowLimits is built with the low value first, so the argument order matters.
            CalcLimitRatio(rule.LowLimit, rule.HighLimit, out ratioForHigh, out ratioForLow);
            limitRatioList.Add(new RuleHighLowLimits(ratioForLow, ratioForHigh));
            ruleTimePercentileList.Add(rule.ProbPercentile);
            ruleResList.Add(ComplianceResultEnum.Calculated);
        }

        // Stays NaN until a nominal or average is found. It is passed by ref to the limit helpers
        // and then into every summary.
        float nominalOrAvg = float.NaN;
        // Expected interval count for full data over the period; it is the divisor of both
        // availability percentages.
        numOfIntervalsInFullDataCase = NumOfIntervalsInFullData(evaluationPeriod, measurementParameter);


        int numOfMsrPrmsToGetTogether = 0;
        long msrPrmEvaluationPeriod = evaluationPeriod;

        if (msrPrmDataAVG == null)
        {
            // If the period computed for the first parameter equals the requested one, all data
            // can be fetched at once and numOfMsrPrmsToGetTogether gives the batch size. Otherwise
            // the batch size stays 0, and each parameter is fetched window by window using
            // msrPrmEvaluationPeriod.
            msrPrmEvaluationPeriod = CalcEvaluationPeriodForNumOfIntervals(msrPrmList[0], msrPrmEvaluationPeriod,
                numOfIntervalsInFullDataCase, 1f);

            if (msrPrmEvaluationPeriod == evaluationPeriod) //Single retrieve is possible
            {
                numOfMsrPrmsToGetTogether = CalcNumOfMsrPrmToGetTogether(numOfIntervalsInFullDataCase,
                    1f);
            }

        }

        //For ALL mearsurement parameters - get ALL the data assigned to them so not bo get them seperatly and waste
        //time
        //So algorithm build list of data - measurement parameter
        //Then cooy the data from results of above list to caclcLimit function

        var prmCount = 0;
        // Each pass takes a batch of parameters (or a single one), fetches the batch data when
        // batching, then evaluates each parameter of the batch in the inner loop. prmCount is
        // advanced inside the branches, not by the loop header.
        while (prmCount < numOfMsrPrms)
        {
            var curPrmIndex = prmCount;
            measurementParameter = null;
            List<List<long>> startTimeListForDataRangesFromGetAll = null;
            List<List<long>> endTimeListForDataRangesFromGetAll = null;
            List<List<float>> dataForDataRangesFromGetAll = null;
            var msrPrmListForRange = new List<MeasurementParameterBase>();
            List<MeasurementParameterBase> msrPrmsForDataRangesFromGetAll = new List<MeasurementParameterBase>();
            var listIndex = 0;
            var result1 = ComplianceResultEnum.Calculated;

            if (msrPrmDataAVG == null)
            {
                // Fills the batch up to numOfMsrPrmsToGetTogether or to the end of the list.
                // Example: 7 parameters with a batch size of 3 give batches of 3, 3 and 1.
                while (listIndex < numOfMsrPrmsToGetTogether && prmCount < numOfMsrPrms)
                {

                    msrPrmListForRange.Add(msrPrmList[prmCount]);
                    prmCount++;
                    listIndex++;
                }

                if (msrPrmListForRange.Count > 0)
                {

                    // One call returns, for each parameter in the batch, parallel lists of start
                    // times, end times and values, plus the parameter each list belongs to. The
                    // inner loop reads them by the same index, kkk.
                    result1 = GetDataAndTimeRange(comp, startTimeTicks, endTimeTicks, msrPrmListForRange,
                        msrPrmList[0].SyncInterval, networkNum, feederNum, source, complianceParam.IsTakePrmAsItDefined,
                        out startTimeListForDataRangesFromGetAll, out endTimeListForDataRangesFromGetAll, out dataForDataRangesFromGetAll,
                        out msrPrmsForDataRangesFromGetAll);


                }

                // Without batching, the loop above adds nothing. One parameter is taken per pass
                // instead, and its data are fetched later, per window.
                if (numOfMsrPrmsToGetTogether == 0)
                {
                    msrPrmListForRange.Add(msrPrmList[prmCount]);
                    prmCount++;

                }

                // Number of parameters the inner loop evaluates in this pass.
                listIndex = msrPrmListForRange.Count;
            }
            else
            {
                // Caller-supplied data give one pass for one parameter.
                listIndex = 1;
                prmCount++;
            }

            // Evaluates one parameter of the batch. It slides over the time range in windows and,
            // after the last window, computes availability, percentiles and limit checks, then
            // writes the parameter's summary.
            for (var kkk = 0; kkk < listIndex; kkk++)
            {
                var isLastInt = false;
                var startTime = startTimeTicks;
                var calcLowPercentileList = new List<float>();
                var calcHighPercentileList = new List<float>();
                var percentileStatus = ComplianceResultEnum.Calculated;
                var msrPrmResultList = new List<ComplianceResultEnum>();

                // This runs for every parameter. An Error result appends Error and returns,
                // skipping the final merge.
                if (GetValuesForInnerRulesUsingMoreCriterion(msrPrmsForDataRangesFromGetAll, isProbLimitAndThreshMix,
                        rulesAndLimitsChosenList, ruleList, ruleTimePercentileList,
                        ruleResList, limitRatioList, calculatedConfigIEEE519) == ComplianceResultEnum.Error)
                {
                    ruleResList.Add(ComplianceResultEnum.Error);
                    return;
                }

                // Percentiles start as NaN and the parameter's statuses as Calculated, one per
                // rule, so a parameter that never reaches the percentile step still gets a
                // full-length summary.
                for (var k = 0; k < ruleList.Count; k++)
                {
                    calcLowPercentileList.Add(float.NaN);
                    calcHighPercentileList.Add(float.NaN);
                    msrPrmResultList.Add(ComplianceResultEnum.Calculated);
                }
                multipleMsrPrmPerRuleResList.Add(msrPrmResultList); // for every parameter add list of limit results
                //variables for statistic summary
                var finalLimit = new List<RuleHighLowLimits>();
                int numOfDataIntervalsInAllTimeRange = 0;
                int numOfDataIntervalsNonFlaggedInAllTimeRange = 0;
                double dataAvailablePercent = 0, flagedAvailableDataPercent = 0;
                // maxVal and minVal start at the opposite float bounds and are updated by ref in
                // FindNumOfValidAndMinMax.
                float maxVal = float.MinValue;
                float minVal = float.MaxValue;
                // float.MinValue marks that no nominal, or below no average, has been computed yet
                // for this parameter; both are declared per parameter.
                float calcedNominal = float.MinValue;
                float avgVal = float.MinValue;
                List<int> limitsValidDataNumList = null;
                ParameterDataAndTimeRange<float> msrPrmDataAndTimeRange = null;

                // result1 differs from Calculated here only when the batch retrieve failed.
                if (result1 == ComplianceResultEnum.Calculated)
                {
                    long tmpEvaluationPeriod;
                    // Windows start at startTimeTicks, and the last one ends exactly at
                    // endTimeTicks. tmpEvaluationPeriod is the end time of the window, not a
                    // duration. Example: a range of 0 to 250 with a period of 100 gives windows
                    // 0–100, 100–200 and 200–250, and the last one sets isLastInt.
                    while (startTime < endTimeTicks)
                    {
                        var intervalDuration = endTimeTicks - startTime;
                        if (intervalDuration <= msrPrmEvaluationPeriod)
                        {
                            isLastInt = true;
                            tmpEvaluationPeriod = startTime + intervalDuration;
                        }
                        else
                        {
                            tmpEvaluationPeriod = startTime + msrPrmEvaluationPeriod;
                        }



                        // Per-window retrieve path, used only when the parameters were not batched
                        // and no caller data exist.
                        if (msrPrmDataAVG == null && numOfMsrPrmsToGetTogether == 0)
                        {
                            List<long> startTimeListForDataRange;
                            List<long> endTimeListForDataRange;
                            List<float> dataForDataRange;
                            var evaluationPeriodDataRange = evaluationPeriod;

                            if (msrPrmDataAVG == null)
                            {
                                measurementParameter = msrPrmList[curPrmIndex];
                                // A second period check, this time with factor 2, guards the
                                // per-window retrieve. If the result does not equal
                                // evaluationPeriod, every rule of this parameter gets WrongSeconds
                                // and the window loop stops.
                                evaluationPeriodDataRange = CalcEvaluationPeriodForNumOfIntervals(msrPrmList[0], evaluationPeriodDataRange,
                                    numOfIntervalsInFullDataCase, 2f);

                                if (evaluationPeriodDataRange == evaluationPeriod) //Single retrieve is possible
                                {

                                    var tmpStartTimeQualifiedDateTime = new TelroLor.PQZDateTime(startTime);
                                    var tmpEndimeQualifiedDateTime = new TelroLor.PQZDateTime(tmpEvaluationPeriod);
                                    // Fetches the data for this window. On success it also
                                    // replaces updatedMsrPrm, which then becomes the parameter
                                    // used for flag filtering, limits and the summary.
                                    result1 = GetDataAndTimeRange(comp,
                                        tmpStartTimeQualifiedDateTime.TicksTelroLor,
                                        tmpEndimeQualifiedDateTime.TicksTelroLor,
                                        measurementParameter,
                                        measurementParameter.SyncInterval,
                                        QuantityEnum.Range, // Percentil is always in range
                                        networkNum, feederNum, source,
                                        complianceParam.IsTakePrmAsItDefined,
                                        out startTimeListForDataRange,
                                        out endTimeListForDataRange,
                                        out dataForDataRange,
                                        out updatedMsrPrm);

                                    // A failed window marks every rule as Error and the
                                    // parameter's statuses with the failure, then leaves the
                                    // window loop; the else branch after the loop writes the
                                    // summary.
                                    if (result1 != ComplianceResultEnum.Calculated)
                                    {
                                        for (var addErr = 0; addErr < ruleList.Count; addErr++)
                                        {
                                            ruleResList[addErr] = ComplianceResultEnum.Error;
                                            msrPrmResultList[addErr] = result1;
                                        }

                                        break;
                                    }
                                    else
                                    {
                                        // Windows are appended in time order into one series, so
                                        // the percentiles are later taken over the whole range
                                        // rather than per window.
                                        if (msrPrmDataAndTimeRange != null)
                                        {
                                            msrPrmDataAndTimeRange.StartTimeList.AddRange(startTimeListForDataRange);
                                            msrPrmDataAndTimeRange.EndTimeList.AddRange(endTimeListForDataRange);
                                            msrPrmDataAndTimeRange.HistoricalDataList.AddRange(dataForDataRange);
                                        }
                                        else
                                        {
                                            msrPrmDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeListForDataRange,
                                                endTimeListForDataRange, dataForDataRange);
                                        }


                                    }
                                }
                                else
                                {
                                    for (var wrongSecond = 0; wrongSecond < ruleList.Count; wrongSecond++)
                                    {
                                        msrPrmResultList[wrongSecond] = ComplianceResultEnum.WrongSeconds;
                                    }

                                    result1 = ComplianceResultEnum.WrongSeconds;
                                    break;
                                }
                            }

                            // Reached only after a successful retrieve in this path, because both
                            // failure branches above break out first.
                            measurementParameter = updatedMsrPrm;
                        }
                        else if (msrPrmDataAVG != null)
                        {
                            // Caller data and batched data already cover the whole range, so each
                            // window just reassigns the same series; for them the loop only serves
                            // to reach the last window.
                            measurementParameter = updatedMsrPrm;
                            msrPrmDataAndTimeRange = msrPrmDataAVG;
                        }
                        else if (numOfMsrPrmsToGetTogether > 0)
                        {
                            // Takes the kkk-th batch result; msrPrmsForDataRangesFromGetAll gives
                            // the parameter that was actually returned for it.
                            measurementParameter = msrPrmsForDataRangesFromGetAll[kkk];
                            msrPrmDataAndTimeRange =
                                new ParameterDataAndTimeRange<float>(startTimeListForDataRangesFromGetAll[kkk],
                                    endTimeListForDataRangesFromGetAll[kkk], dataForDataRangesFromGetAll[kkk]);
                        }

                        startTime = tmpEvaluationPeriod;
                    }
                    //End period
                    if (isLastInt && result1 == ComplianceResultEnum.Calculated)
                    {
                        // A null series is replaced with empty lists, so the counting and
                        // filtering below can still run.
                        if (msrPrmDataAndTimeRange == null)
                        {
                            msrPrmDataAndTimeRange = new ParameterDataAndTimeRange<float>(new List<long>(),
                                new List<long>(), new List<float>());
                        }

                        // Removes intervals flagged by PQ events or by user-selected ranges. The
                        // unfiltered interval count still drives total availability.
                        var nonFlaggedMsrPrmDataAndTimeRange =
                            GetNonFlaggedMsrData(msrPrmDataAndTimeRange, measurementParameter, PQEventList, userSelectedFlaggedTimeRangeInTicksList);
                        List<float> msrPrmDataList;
                        int numOfNonFlaggedIntervalsInFullDataCase;
                        int numOfIntervalsInDataRange;
                        // A null filtered list counts as no data at all: both the non-flagged
                        // count and the total count for this parameter become 0.
                        if (nonFlaggedMsrPrmDataAndTimeRange.HistoricalDataList != null)
                        {
                            numOfNonFlaggedIntervalsInFullDataCase = nonFlaggedMsrPrmDataAndTimeRange.HistoricalDataList.Count;
                            numOfDataIntervalsNonFlaggedInAllTimeRange += numOfNonFlaggedIntervalsInFullDataCase;
                            msrPrmDataList = nonFlaggedMsrPrmDataAndTimeRange.HistoricalDataList;
                            numOfIntervalsInDataRange = msrPrmDataAndTimeRange.StartTimeList.Count;
                        }
                        else
                        {
                            nonFlaggedMsrPrmDataAndTimeRange.HistoricalDataList = new List<float>();
                            numOfNonFlaggedIntervalsInFullDataCase = 0;
                            msrPrmDataList = nonFlaggedMsrPrmDataAndTimeRange.HistoricalDataList;
                            numOfIntervalsInDataRange = 0;
                        }

                        numOfDataIntervalsInAllTimeRange += numOfIntervalsInDataRange;

                        // Both percentages divide by the expected full-data count. Example: 900
                        // retrieved and 720 non-flagged intervals out of 1000 expected give 90%
                        // and 72%.
                        dataAvailablePercent =
                            numOfDataIntervalsInAllTimeRange / numOfIntervalsInFullDataCase * 100;
                        // Keeps the lowest availability across all parameters evaluated with this
                        // ref value.
                        if (dataAvailablePercent < statisticRuleDataAvailableRes)
                        {
                            statisticRuleDataAvailableRes = dataAvailablePercent;
                        }

                        flagedAvailableDataPercent =
                            numOfDataIntervalsNonFlaggedInAllTimeRange / numOfIntervalsInFullDataCase * 100;

                        // Status precedence for the parameter is: no data, then all data flagged,
                        // then too little data, then the binary existence result passed in. The
                        // rule result goes through UpdateComplianceRuleOrParamResult, which
                        // receives the current value by ref, while the parameter's own status is
                        // overwritten.
                        if (numOfDataIntervalsInAllTimeRange == 0)
                        {
                            for (var convertNotAvailble = 0; convertNotAvailble < ruleList.Count; convertNotAvailble++)
                            {
                                percentileStatus = ComplianceResultEnum.NotAvailable;

                                var ruleRes = ruleResList[convertNotAvailble];
                                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.NotAvailable, ref ruleRes, null);
                                ruleResList[convertNotAvailble] = ruleRes;

                                msrPrmResultList[convertNotAvailble] = ComplianceResultEnum.NotAvailable;
                            }
                        }
                        else if (numOfDataIntervalsNonFlaggedInAllTimeRange == 0)
                        {
                            for (var convertArllFlagged = 0; convertArllFlagged < ruleList.Count; convertArllFlagged++)
                            {
                                var ruleRes = ruleResList[convertArllFlagged];
                                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.AllMeasurementsFlagged, ref ruleRes, null);
                                ruleResList[convertArllFlagged] = ruleRes;

                                msrPrmResultList[convertArllFlagged] = ComplianceResultEnum.AllMeasurementsFlagged;
                                percentileStatus = ComplianceResultEnum.NotAvailable;
                            }
                        }
                        else if (flagedAvailableDataPercent < minDataAvailabilityPercent &&
                                 dataAvailablePercent < minDataAvailabilityPercent)
                        {
                            // Too little data requires both percentages to be under the minimum.
                            // With a minimum of 80, 90% total and 72% non-flagged do not trigger
                            // this status.
                            for (var convertLess = 0; convertLess < ruleList.Count; convertLess++)
                            {
                                var ruleRes = ruleResList[convertLess];
                                FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.LessThanMinData, ref ruleRes, null);
                                ruleResList[convertLess] = ruleRes;

                                msrPrmResultList[convertLess] = ComplianceResultEnum.LessThanMinData;
                            }
                        }
                        else
                        {
                            // With enough data, a NotAvailable or LessThanMinData result from the
                            // binary existence check is still copied to every rule and to the
                            // parameter; any other value changes nothing here.
                            if (binaryExistanceResultForISN == ComplianceResultEnum.NotAvailable ||
                                binaryExistanceResultForISN == ComplianceResultEnum.LessThanMinData)
                            {
                                for (var convertErr = 0; convertErr < ruleList.Count; convertErr++)
                                {
                                    var ruleRes = ruleResList[convertErr];
                                    FENROBEX.PowerQuality.UpdateRes.UpdateComplianceRuleOrParamResult(binaryExistanceResultForISN, ref ruleRes, null);
                                    ruleResList[convertErr] = ruleRes;
                                    msrPrmResultList[convertErr] = binaryExistanceResultForISN;
                                }
                            }
                        }


                        // Percentiles, limits and checks run only when non-flagged values exist;
                        // otherwise the else branch below writes a summary with NaN percentiles.
                        if (numOfNonFlaggedIntervalsInFullDataCase > 0)
                        {
                            var tempPercentileList = msrPrmDataList.ToArray();
                            for (var k = 0; k < ruleList.Count; k++)
                            {
                                // For each rule, the high percentile is taken at ProbPercentile
                                // and the low one at its complement, each computed on a fresh list
                                // copied from the array. Example: a ProbPercentile of 95 gives the
                                // 95th and 5th percentiles of the non-flagged values.
                                var histHighPercentile = CalculationUtils.Percentile(tempPercentileList.ToList(),
                                    ruleList[k].ProbPercentile, true);
                                var histlowPercentile = CalculationUtils.Percentile(tempPercentileList.ToList(),
                                    100 - ruleList[k].ProbPercentile, true);
                                calcHighPercentileList[k] = (float)histHighPercentile;
                                calcLowPercentileList[k] = (float)histlowPercentile;
                            }

                            // Limits depend on the rule's limit type. A type other than the three
                            // handled here skips the limit check and goes straight to the summary.
                            if (statisticRule.ComplianceLimitType ==
                                ComplianceLimitTypeEnum.ConstVal)
                            {
                                // Constant limits come straight from the rules and are built only
                                // once per parameter.
                                if (finalLimit.Count == 0)
                                {
                                    CalculateLimitForConst(ruleList.Cast<RuleStatistic>().ToList(),
                                        ref finalLimit);
                                }
                                //first find errors then we can find number of valid data.

                                CheckValsLimit(finalLimit, calcHighPercentileList, calcLowPercentileList, ref ruleResList, ref msrPrmResultList);

                                // Fills limitsValidDataNumList from the final limits and the
                                // non-flagged values, and updates maxVal and minVal by ref; the
                                // list is then passed into the summary.
                                limitsValidDataNumList = FindNumOfValidAndMinMax(finalLimit, msrPrmDataList, ref maxVal, ref minVal);

                            }
                            else if (statisticRule.ComplianceLimitType ==
                                     ComplianceLimitTypeEnum.CalcNominal)
                            {

                                // The nominal is looked up once per parameter.
                                // CalculateLimitForNominal appends the absolute limits to
                                // finalLimit and sets nominalOrAvg.
                                if (calcedNominal == float.MinValue)
                                {
                                    CalculateLimitForNominal(comp, statisticRule, ruleLimitForStatPresentaionType,
                                        ruleLimitForStatChartType, ruleList, numOfIntervalsInFullDataCase, measurementParameter,
                                        msrPrmResultList, finalLimit, endTimeTicks, limitRatioList,
                                        numOfDataIntervalsInAllTimeRange, numOfDataIntervalsNonFlaggedInAllTimeRange,
                                        dataAvailablePercent, flagedAvailableDataPercent, limitsValidDataNumList, percentileStatus,
                                        calcLowPercentileList, calcHighPercentileList,
                                        maxVal, minVal, ref nominalOrAvg, ref paramToStatisticResList, ref ruleResList);
                                    // NaN means no nominal configuration was found. The error
                                    // results are already set by CalculateLimitForNominal, so the
                                    // summary is written and the next parameter is taken
                                    // without checking limits.
                                    if (float.IsNaN(nominalOrAvg))
                                    {
                                        PrepareProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleList,
                                            numOfIntervalsInFullDataCase, nominalOrAvg, measurementParameter, msrPrmResultList,
                                            finalLimit,
                                            numOfDataIntervalsInAllTimeRange,
                                            numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                                            flagedAvailableDataPercent, limitsValidDataNumList, percentileStatus, calcLowPercentileList,
                                            calcHighPercentileList,
                                            maxVal, minVal, ref paramToStatisticResList, ref ruleResList);

                                        continue;
                                    }

                                    // Recorded so that the lookup is not repeated for this
                                    // parameter.
                                    calcedNominal = nominalOrAvg;
                                }

                                // Compares each rule's high and low percentiles with finalLimit
                                // and writes the outcomes into ruleResList and msrPrmResultList.
                                CheckValsLimit(finalLimit, calcHighPercentileList, calcLowPercentileList, ref ruleResList, ref msrPrmResultList);
                                //first find errors then we can find number of valid data.
                                limitsValidDataNumList = FindNumOfValidAndMinMax(finalLimit, msrPrmDataList, ref maxVal, ref minVal);

                            }
                            else if (statisticRule.ComplianceLimitType ==
                                     ComplianceLimitTypeEnum.CalcAvg)
                            {
                                // Mirrors the nominal path. A value of -1 from
                                // CalculateLimitForAvg means no average was found and its error
                                // statuses are already set, so only the summary is written before
                                // moving on.
                                if (avgVal == float.MinValue)
                                {
                                    CalculateLimitForAvg(comp, statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType,
                                        ruleList,
                                        numOfIntervalsInFullDataCase, measurementParameter, msrPrmResultList, finalLimit, startTimeTicks,
                                        endTimeTicks, limitRatioList, numOfDataIntervalsInAllTimeRange,
                                        numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                                        flagedAvailableDataPercent,
                                        limitsValidDataNumList, percentileStatus, calcLowPercentileList,
                                        calcHighPercentileList, maxVal, minVal, numOfMinToCalcAvg, out avgVal,
                                        ref nominalOrAvg, ref paramToStatisticResList, ref ruleResList);

                                    if (avgVal == -1)
                                    {
                                        PrepareProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleList,
                                            numOfIntervalsInFullDataCase, nominalOrAvg, measurementParameter,
                                            msrPrmResultList, finalLimit,
                                            numOfDataIntervalsInAllTimeRange,
                                            numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                                            flagedAvailableDataPercent, limitsValidDataNumList, percentileStatus, calcLowPercentileList,
                                            calcHighPercentileList,
                                            maxVal, minVal, ref paramToStatisticResList, ref ruleResList);
                                        continue;
                                    }
                                }

                                CheckValsLimit(finalLimit, calcHighPercentileList, calcLowPercentileList, ref ruleResList, ref msrPrmResultList);

                                //first find errors then we can find number of valid data.
                                limitsValidDataNumList = FindNumOfValidAndMinMax(finalLimit, msrPrmDataList, ref maxVal, ref minVal);

                            }

                            // Summary for the normal case, written once per parameter after the
                            // limits have been checked.
                            PrepareProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleList,
                                numOfIntervalsInFullDataCase, nominalOrAvg, measurementParameter, msrPrmResultList, finalLimit,
                                numOfDataIntervalsInAllTimeRange,
                                numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                                flagedAvailableDataPercent, limitsValidDataNumList, percentileStatus, calcLowPercentileList,
                                calcHighPercentileList,
                                maxVal, minVal, ref paramToStatisticResList, ref ruleResList);
                        }
                        else
                        {
                            // With no non-flagged values, constant limits are still built so they
                            // appear in the summary.
                            if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.ConstVal)
                            {
                                CalculateLimitForConst(
                                    ruleList.Cast<RuleStatistic>().ToList(),
                                    ref finalLimit);
                            }

                            if (0 < numOfDataIntervalsInAllTimeRange) //data availabilty as zero is saved as defualt
                            {
                                if (statisticRule.ComplianceLimitType ==
                                    ComplianceLimitTypeEnum.CalcNominal)
                                {
                                    // The helpers' results are not tested here, but they still set
                                    // NoNominal or NoAvgFound statuses when nothing is found.
                                    CalculateLimitForNominal(comp, statisticRule, ruleLimitForStatPresentaionType,
                                        ruleLimitForStatChartType,
                                        ruleList, numOfIntervalsInFullDataCase, measurementParameter,
                                        msrPrmResultList, finalLimit, endTimeTicks,
                                        limitRatioList, numOfDataIntervalsInAllTimeRange,
                                        numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                                        flagedAvailableDataPercent, limitsValidDataNumList, percentileStatus,
                                        calcLowPercentileList, calcHighPercentileList, maxVal,
                                        minVal, ref nominalOrAvg, ref paramToStatisticResList, ref ruleResList);

                                }
                                else if (statisticRule.ComplianceLimitType ==
                                         ComplianceLimitTypeEnum.CalcAvg)
                                {
                                    CalculateLimitForAvg(comp, statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType,
                                        ruleList,
                                        numOfIntervalsInFullDataCase, measurementParameter, msrPrmResultList, finalLimit, startTimeTicks,
                                        endTimeTicks, limitRatioList, numOfDataIntervalsInAllTimeRange,
                                        numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                                        flagedAvailableDataPercent,
                                        limitsValidDataNumList, percentileStatus, calcLowPercentileList,
                                        calcHighPercentileList, maxVal, minVal, numOfMinToCalcAvg, out avgVal,
                                        ref nominalOrAvg, ref paramToStatisticResList, ref ruleResList);
                                }


                            }

                            PrepareProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleList,
                                numOfIntervalsInFullDataCase, nominalOrAvg, measurementParameter, msrPrmResultList, finalLimit,
                                numOfDataIntervalsInAllTimeRange,
                                numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                                flagedAvailableDataPercent, limitsValidDataNumList, percentileStatus, calcLowPercentileList,
                                calcHighPercentileList,
                                maxVal, minVal, ref paramToStatisticResList, ref ruleResList);

                            // The continue moves on to the next parameter of this group. The
                            // time-window loop has already ended, since startTime was advanced
                            // to endTimeTicks.
                            continue;
                        }
                    }
                    else
                    {
                        // The window loop stopped on a failure. WrongSeconds is kept as the rule
                        // status, any other failure becomes Error, and the parameter keeps the
                        // actual result.
                        for (var addErr = 0; addErr < ruleList.Count; addErr++)
                        {
                            if (result1 == ComplianceResultEnum.WrongSeconds)
                            {
                                ruleResList[addErr] = ComplianceResultEnum.WrongSeconds;
                            }
                            else
                            {
                                ruleResList[addErr] = ComplianceResultEnum.Error;
                            }


                            msrPrmResultList[addErr] = result1;
                        }

                        PrepareProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleList,
                            numOfIntervalsInFullDataCase, nominalOrAvg, measurementParameter, msrPrmResultList, finalLimit,
                            numOfDataIntervalsInAllTimeRange, numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                            flagedAvailableDataPercent, limitsValidDataNumList, percentileStatus, calcLowPercentileList,
                            calcHighPercentileList, maxVal, minVal, ref paramToStatisticResList, ref ruleResList);

                        continue;
                    }
                }
                else
                {

                    // The batch retrieve failed. Every parameter in the batch gets Error for each
                    // rule and the retrieve result as its own status, and a summary is still
                    // written for it.
                    for (var convertToErrNotCaculated = 0; convertToErrNotCaculated < ruleList.Count; convertToErrNotCaculated++)
                    {
                        ruleResList[convertToErrNotCaculated] = ComplianceResultEnum.Error;
                        msrPrmResultList[convertToErrNotCaculated] = result1;
                    }

                    PrepareProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleList,
                        numOfIntervalsInFullDataCase, nominalOrAvg, measurementParameter,
                        msrPrmResultList, finalLimit,
                        numOfDataIntervalsInAllTimeRange,
                        numOfDataIntervalsNonFlaggedInAllTimeRange, dataAvailablePercent,
                        flagedAvailableDataPercent, limitsValidDataNumList, percentileStatus, calcLowPercentileList, calcHighPercentileList,
                        maxVal, minVal,
                        ref paramToStatisticResList, ref ruleResList);
                    continue;
                }
            }
        }

        // Merges the per-parameter status lists into the per-rule statuses in ruleResList; this is
        // reached only when no early return happened.
        UpdateComplianceRuleResFromMsrPrmsRes(multipleMsrPrmPerRuleResList, ref ruleResList, null);


    }

    /// <summary>
    /// Builds absolute limits from the nominal configured for the parameter. On success,
    /// nominalOrAvg holds the nominal and finalLimitList gets one RuleHighLowLimits per limit
    /// ratio. On failure, nominalOrAvg stays NaN, and every rule becomes Error with NoNominal as
    /// the parameter's status.
    /// </summary>
    private static void CalculateLimitForNominal(FENROBEXLocalComponent comp, StatisticRuleAndParams statisticRule,
        RuleLimitForPresentaionEnum ruleLimitForStatPresentaionType,
        RuleLimitForPresentaionEnum ruleLimitForStatChartType,
        List<RuleProb> ruleProbList, double numOfIntervalsInFullDataCase, MeasurementParameterBase curMsrPrm,
        List<ComplianceResultEnum> measurePrmResultList, List<RuleHighLowLimits> finalLimitList,
        long endTimeTicks, List<RuleHighLowLimits> limitRatioList,
        int numOfDataIntervalsInAllTimeRange, int numOfDataIntervalsNonFlaggedInAllTimeRange, double dataAvailablePercent,
        double notFlagedAvailableDataPercent, List<int> validDataNumList, ComplianceResultEnum percentileStatus,
        List<float> calculatedLowPercentileList,
        List<float> calculatedHighPercentileList, float maxVal, float minVal, ref float nominalOrAvg,
        ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList,
        ref List<ComplianceResultEnum> ruleResList)
    {
        // Reset to NaN first, because the caller tests for NaN to detect a missing nominal.
        nominalOrAvg = float.NaN;
        // Looks up the nominal over the one-second span that ends at endTimeTicks, so the value in
        // force at the end of the range is used.
        if (comp.TryGetNominalConfig((FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter)curMsrPrm,
            endTimeTicks - TelroLor.PQZTimeSpan.FromSeconds(1).TicksTelroLor, endTimeTicks, out var nominal))
        {
            var nominalFloat = (float)nominal;
            nominalOrAvg = nominalFloat;
            float ratioForHigh = 0, ratioForLow = 0;

            // chart and presentation
            for (var j = 0; j < limitRatioList.Count; j++)
            {
                // Scales each rule's high and low ratios by the nominal. The high ratio is passed
                // first, while RuleHighLowLimits is built with the low value first.
                CalcLimit(limitRatioList[j].HighLimit, limitRatioList[j].LowLimit, nominalFloat,
                    ref ratioForHigh,
                    ref ratioForLow);
                finalLimitList.Add(new RuleHighLowLimits(ratioForLow, ratioForHigh));

            }

        }
        else
        {
            //nomnial not found
            for (var converToErrNomnialNotFound = 0; converToErrNomnialNotFound < limitRatioList.Count; converToErrNomnialNotFound++)
            {
                ruleResList[converToErrNomnialNotFound] = ComplianceResultEnum.Error;
                measurePrmResultList[converToErrNomnialNotFound] = ComplianceResultEnum.NoNominal;
            }


        }
    }

    /// <summary>
    /// Works like CalculateLimitForNominal, but the base value is the average from
    /// GetAvgDataBeforeStartTime for startTimeTicks and numOfMinToCalcAvg. avgVal is returned to
    /// the caller, which treats -1 as no average. In that case every rule becomes Error with
    /// NoAvgFound as the parameter's status, and nominalOrAvg is left unchanged. Otherwise,
    /// nominalOrAvg is set to the average and finalLimitList gets one limit pair per ratio.
    /// </summary>
    private static void CalculateLimitForAvg(FENROBEXLocalComponent comp, StatisticRuleAndParams statisticRule,
    RuleLimitForPresentaionEnum ruleLimitForStatPresentaionType,
    RuleLimitForPresentaionEnum ruleLimitForStatChartType,
    List<RuleProb> ruleProbList, double numOfIntervalsInFullDataCase, MeasurementParameterBase curMsrPrm,
    List<ComplianceResultEnum> measurePrmResultList, List<RuleHighLowLimits> finalLimitList,
    long startTimeTicks, long endTimeTicks, List<RuleHighLowLimits> limitRatioList,
    int numOfDataIntervalsInAllTimeRange, int numOfDataIntervalsNonFlaggedInAllTimeRange, double dataAvailablePercent,
    double notFlagedAvailableDataPercent, List<int> validDataNumList, ComplianceResultEnum percentileStatus,
    List<float> calculatedLowPercentileList,
    List<float> calculatedHighPercentileList, float maxVal, float minVal, int numOfMinToCalcAvg, out float avgVal, ref float nominalOrAvg,
    ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList,
    ref List<ComplianceResultEnum> ruleResList)
    {
        float ratioForHigh = 0, ratioForLow = 0;

        // -1 is the not-found value, tested here and again by the caller.
        avgVal = GetAvgDataBeforeStartTime(startTimeTicks, numOfMinToCalcAvg, curMsrPrm);


        if (avgVal == -1)
        {
            for (var convertNomialNot = 0; convertNomialNot < limitRatioList.Count; convertNomialNot++)
            {
                ruleResList[convertNomialNot] = ComplianceResultEnum.Error;
                measurePrmResultList[convertNomialNot] = ComplianceResultEnum.NoAvgFound;
            }

        }
        else
        {
            nominalOrAvg = avgVal;

            // chart and presentation
            for (var j = 0; j < limitRatioList.Count; j++)
            {

                // Same scaling as in the nominal case, with the average as the base value.
                CalcLimit(limitRatioList[j].HighLimit, limitRatioList[j].LowLimit, (float)avgVal, ref ratioForHigh,
                    ref ratioForLow);
                finalLimitList.Add(new RuleHighLowLimits(ratioForLow, ratioForHigh));

            }
        }




    }
}
}
