/*
 * Checks a Priredor statistic rule by comparing a pre-production and a production recording of the
 * same measurement parameters, and works out for each rule entry how much the production side
 * adds. CheckPriredorRule finds the rule entries for the nominal voltage and topology. It then
 * fetches both sides' interval data in batches, or takes the averaged data passed in, drops
 * flagged intervals and grades data availability. For each entry it takes the TimePercent
 * percentile of both sides. CheckPriredorValsLimit turns the two percentiles into a contribution
 * through the entry's alpha exponent and tests it against limits, and
 * PreparePriredorProbRuleSummary records a summary per entry and parameter.
 */
using Common.Logging;
using MathNet.Numerics;
using MathNet.Numerics.Statistics;
using FENROBEX.Server.Components;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Priredor.Results;
using FENROBEX.PowerQuality.Priredor.Rules;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Server.Common.PowerQuality.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.Common;
using System.Numerics;
using static FENROBEX.PowerQuality.UpdateRes;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Results leave through the ref parameters. ruleResList gets one status per rule entry,
        /// ruleTimePercentileList the entries' time percents, and paramToStatisticResList one
        /// dictionary per entry keyed by pre-production parameter. statisticRuleDataAvailableRes is
        /// lowered to the worst pre-production availability seen. When preProdMsrPrmDataAVG is
        /// given, only that averaged data and the two updated parameters are evaluated and nothing
        /// is fetched. Otherwise the parameters come from the rule and topology and are read from
        /// both components.
        /// </summary>
        internal static void CheckPriredorRule(FENROBEXLocalComponent preProdComp,
                                                    FENROBEXLocalComponent prodComp,
                                                    long preProdStartTimeTicks,
                                                    long preProdEndTimeTicks,
                                                    long preProdEvaluationPeriod,
                                                    float preProdNetworkNominal,
                                                    uint preProdNetworkNum, uint preProdFeederNum, uint preProdSource, TopologyEnum preProdComplianceTopologyEnum,
                                                    long prodStartTimeTicks,
                                                    long prodEndTimeTicks,
                                                    long prodEvaluationPeriod,
                                                    float prodNetworkNominal,
                                                    uint prodNetworkNum, uint prodFeederNum, uint prodSource, TopologyEnum prodComplianceTopologyEnum,
                                                    ComplianceResultEnum binaryExistanceResultForISN,
                                                    double minDataAvailabilityPercent, StatisticRuleAndParams statisticRule,
                                                    short numOfMinToCalcAvg,
                                                    List<PQEvent> preProdPQEventList,
                                                    List<PQEvent> prodPQEventList,
                                                    ComplianceParam complianceParam,
                                                    ParameterDataAndTimeRange<float> preProdMsrPrmDataAVG,
                                                ParameterDataAndTimeRange<float> prodMsrPrmDataAVG,
                                                MeasurementParameterBase preProdUpdatedMsrPrm,
                                                MeasurementParameterBase prodUpdatedMsrPrm,
                                                    ConfigurationParameterAndValue timeShiftConfig,
          bool isFromClient, List<TimeRangeInTicks> userSelectedFlaggedTimeRangeInTicksList,
                                                      ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList, ref List<float> ruleTimePercentileList,
                                            ref double statisticRuleDataAvailableRes,
                                    ref List<ComplianceResultEnum> ruleResList,
                                                    CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            // The presentation and chart limit types are read once and handed to every summary
            // built below.
            RuleLimitForPresentaionEnum ruleLimitForStatPresentaionType = complianceParam.RuleLimitTypeForStatisticPresentation;
            RuleLimitForPresentaionEnum ruleLimitForStatChartType = complianceParam.RuleLimitTypeForStatisticChart;
            PriredorRule updatedDefaultRule = null;

            List<MeasurementParameterBase> preProdMsrPrmList = null;
            List<MeasurementParameterBase> prodMsrPrmList = null;
            // Holds one list per processed parameter, each with a status per rule entry; the final
            // call folds these into ruleResList.
            var measurePrmResultList = new List<List<ComplianceResultEnum>>();
            int paramNumOfDataIntervalsInAllTimeRange;
            MeasurementParameterBase curMsrPrm;

            double numOfIntervalsInFullDataCase;
            int numOfMsrPrms = 0;
            // With no averaged data, parameter lists are resolved for both topologies. Both lists
            // are later read at the same position, so the production list must be at least as long
            // as the pre-production list, whose count sets numOfMsrPrms.
            if (preProdMsrPrmDataAVG == null)
            {
                var preProdRes = ComplianceResultEnum.Success;
                var prodRes = ComplianceResultEnum.Success;
                GetMeasureParamList(statisticRule, preProdComplianceTopologyEnum, out preProdMsrPrmList, out preProdRes);
                GetMeasureParamList(statisticRule, prodComplianceTopologyEnum, out prodMsrPrmList, out prodRes);
                if (preProdRes != ComplianceResultEnum.Success || prodRes != ComplianceResultEnum.Success)
                {
                    ruleResList.Add(ComplianceResultEnum.DefinitionFailure);
                    return;
                }
                numOfMsrPrms = preProdMsrPrmList.Count;
                curMsrPrm = preProdMsrPrmList.First();
            }
            else
            {
                // Averaged-data path: exactly one parameter, handled in a single outer pass.
                numOfMsrPrms = 1;
                curMsrPrm = preProdUpdatedMsrPrm;
            }
            // Rule entries are chosen with the pre-production nominal voltage and topology and the
            // first parameter only; production settings take no part in this choice.
            var ruleForNominalAndPhase = FindRuleForNominalNetworkAndPhase(preProdNetworkNominal, preProdComplianceTopologyEnum, statisticRule, curMsrPrm, calculatedConfigIEEE519);
            var ruleProbList = new List<PriredorRule>();
            if (ruleForNominalAndPhase == null || ruleForNominalAndPhase.Count == 0)
            {
                ruleResList.Add(ComplianceResultEnum.StatisticTableNominalVltFromMeasurementDataNotFound);
                return;
            }

            // Entries are collected only when the lookup yields exactly one key; otherwise
            // ruleProbList stays empty and every per-entry loop below does nothing.
            if (ruleForNominalAndPhase.Count == 1)
            {
                var firstList = ruleForNominalAndPhase.First().Value;
                int count = firstList.Count;
                for (int i = 0; i < count; i++)
                {

                    updatedDefaultRule = firstList[i] as PriredorRule;
                    // Every entry must be a PriredorRule. A single entry of another type makes the
                    // whole rule fail its definition.
                    if (updatedDefaultRule == null)
                    {
                        ruleResList.Add(ComplianceResultEnum.DefinitionFailure);
                        return;
                    }
                    ruleProbList.Add(updatedDefaultRule);

                }
            }
            // ruleTimePercentileList is replaced, not appended to. ruleResList gets one Success
            // per entry, and all later code addresses entry i as ruleResList[i], so this seeding
            // fixes the positions every update relies on.
            ruleTimePercentileList = new List<float>();
            var finalLimitList = new List<RuleHighLowLimits>();
            for (int i = 0; i < ruleProbList.Count; i++)
            {
                var rule = ruleProbList[i];
                float limitHighRatio, limitLowRatio;
                CalcLimitRatio(rule.LowLimit, rule.HighLimit, out limitLowRatio, out limitHighRatio);
                finalLimitList.Add(new RuleHighLowLimits(limitHighRatio, limitLowRatio));
                ruleTimePercentileList.Add(rule.TimePercent);
                ruleResList.Add(ComplianceResultEnum.Success);
            }


            // The longer evaluation period sets the expected interval count; e.g. periods of 7 and
            // 10 days use 10 days, so availability is measured against the longer span.
            long maxEvaluationPeriodTicks = preProdEvaluationPeriod > prodEvaluationPeriod ? preProdEvaluationPeriod : prodEvaluationPeriod;

            numOfIntervalsInFullDataCase = NumOfIntervalsInFullData(maxEvaluationPeriodTicks, curMsrPrm);

            int preProdNumOfMsrPrmTogether = 0;
            var updatedMaxEvaluationPeriodTicks = maxEvaluationPeriodTicks;
            if (preProdMsrPrmDataAVG == null)
            {
                // A batch size is computed only when the period needed for that interval count
                // equals the current one. If it differs, preProdNumOfMsrPrmTogether stays 0 and
                // the first outer pass ends the method with NoDataForDefinedNominalNetwork.
                updatedMaxEvaluationPeriodTicks = CalcEvaluationPeriodForNumOfIntervals(preProdMsrPrmList[0], updatedMaxEvaluationPeriodTicks, numOfIntervalsInFullDataCase, 1);
                if (updatedMaxEvaluationPeriodTicks == maxEvaluationPeriodTicks)
                    preProdNumOfMsrPrmTogether = CalcNumOfMsrPrmToGetTogether(numOfIntervalsInFullDataCase, 1);
            }
            // iMsrPrm is advanced inside the body, either by the batch loop below or by the single
            // increment in the averaged-data branch.
            for (int iMsrPrm = 0; iMsrPrm < numOfMsrPrms;)
            {
                MeasurementParameterBase preProdCurMsrPrm = null;
                MeasurementParameterBase prodCurMsrPrm = null;
                List<List<long>> preProdDataTimeStampPerInterval = null;
                List<List<long>> preProdMsrTimePerInterval = null;
                List<List<float>> preProdValuesPerInterval = null;
                List<List<long>> prodDataTimeStampPerInterval = null;
                List<List<long>> prodMsrTimePerInterval = null;
                List<List<float>> prodValuesPerInterval = null;

                List<MeasurementParameterBase> preProdMsrPrmCurRuleList = new List<MeasurementParameterBase>();
                List<MeasurementParameterBase> prodMsrPrmCurRuleList = new List<MeasurementParameterBase>();
                List<MeasurementParameterBase> preProdMsrPrmHistoricalDataList = null;
                List<MeasurementParameterBase> prodMsrPrmHistoricalDataList = null;

                int loopTimes = 0;
                int preProdTmpNumOfMsrPrmTogether = preProdNumOfMsrPrmTogether;
                var preProdGetRes = ComplianceResultEnum.Success;
                var prodGetRes = ComplianceResultEnum.Success;
                // Takes the next batch of up to preProdTmpNumOfMsrPrmTogether parameters from both
                // lists at the same positions; e.g. 5 parameters with batch size 2 give passes of
                // 2, 2 and 1.
                if (preProdMsrPrmDataAVG == null)
                {
                    preProdMsrPrmHistoricalDataList = new List<MeasurementParameterBase>();
                    prodMsrPrmHistoricalDataList = new List<MeasurementParameterBase>();
                    for (; loopTimes < preProdTmpNumOfMsrPrmTogether && iMsrPrm < numOfMsrPrms; iMsrPrm++, loopTimes++)
                    {
                        preProdMsrPrmCurRuleList.Add(preProdMsrPrmList[iMsrPrm]);
                        prodMsrPrmCurRuleList.Add(prodMsrPrmList[iMsrPrm]);
                    }
                    if (preProdMsrPrmCurRuleList.Count > 0)
                    {
                        // Both sides are read with the sync interval of the batch's first
                        // parameter, so every parameter in a batch is fetched on that one
                        // interval. Each output holds one entry per parameter, indexed like the
                        // batch.
                        preProdGetRes = GetDataAndTimeRange(preProdComp,
                                                 preProdStartTimeTicks,
                                                 preProdEndTimeTicks,
                                                 preProdMsrPrmCurRuleList,
                                                 preProdMsrPrmCurRuleList[0].SyncInterval,
                                                 preProdNetworkNum, preProdFeederNum, preProdSource, complianceParam.IsTakePrmAsItDefined,
                out preProdDataTimeStampPerInterval,
                out preProdMsrTimePerInterval,
                out preProdValuesPerInterval,
                out preProdMsrPrmHistoricalDataList);
                        prodGetRes = GetDataAndTimeRange(
                                                     prodComp,
                                                    prodStartTimeTicks,
                                                    prodEndTimeTicks,
                                                    prodMsrPrmCurRuleList,
                                                    prodMsrPrmCurRuleList[0].SyncInterval,
                                                    prodNetworkNum, prodFeederNum, prodSource, complianceParam.IsTakePrmAsItDefined,
                                                    out prodDataTimeStampPerInterval,
                                                    out prodMsrTimePerInterval,
                                                    out prodValuesPerInterval,
                                                    out prodMsrPrmHistoricalDataList);
                    }
                    if (preProdTmpNumOfMsrPrmTogether == 0)
                    {
                        var count = ruleProbList.Count;
                        for (int i = 0; i < count; i++)
                        {
                            ruleResList[i] = ComplianceResultEnum.NoDataForDefinedNominalNetwork;
                        }
                        // After the loop above, ruleResList[0] is NoDataForDefinedNominalNetwork
                        // whenever an entry exists, so this condition always holds and a zero
                        // batch size always ends the method here.
                        if (count == 0 || ruleResList[0] == ComplianceResultEnum.NoDataForDefinedNominalNetwork)
                            return;
                    }
                    // The inner loop runs once per parameter of this batch.
                    paramNumOfDataIntervalsInAllTimeRange = preProdMsrPrmCurRuleList.Count;
                }
                else
                {
                    // One inner pass; the increment ends the outer loop because numOfMsrPrms is 1.
                    paramNumOfDataIntervalsInAllTimeRange = 1;
                    iMsrPrm++;
                }
                loopTimes = 0;
                for (; loopTimes < paramNumOfDataIntervalsInAllTimeRange; loopTimes++)
                {
                    var farmContributionList = new List<float>();
                    var calculatedPreProdPercentileList = new List<float>();
                    var calculatedProdPercentileList = new List<float>();
                    ComplianceResultEnum percentileStatus = ComplianceResultEnum.Success;
                    var measurePrmResultListOfRule = new List<ComplianceResultEnum>();
                    var preProdValuesNonFlaggedMsrPrmWholeTimeRangeList = new List<float>();
                    var prodValuesNonFlaggedMsrPrmWholeTimeRangeList = new List<float>();
                    // Per-entry slots start as NaN for percentiles and contribution and as Success
                    // for status; a NaN left here is what the summary shows for a value never
                    // computed.
                    for (var i = 0; i < ruleProbList.Count; i++)
                    {
                        farmContributionList.Add(float.NaN);
                        calculatedPreProdPercentileList.Add(float.NaN);
                        calculatedProdPercentileList.Add(float.NaN);
                        measurePrmResultListOfRule.Add(ComplianceResultEnum.Success);

                    }
                    // The row is added before evaluation, so the final merge sees this parameter's
                    // statuses even when a later branch breaks out.
                    measurePrmResultList.Add(measurePrmResultListOfRule);

                    var rulesHighAndLowLimitList = new List<RuleHighLowLimits>();
                    int numOfPreProdDataIntervalsInAllTimeRange = 0;
                    int numOfProdDataIntervalsInAllTimeRange = 0;
                    double notFlagedAvailableDataPreProdPercent = 0;
                    double notFlagedAvailableDataProdPercent = 0;
                    // These sentinels are never updated here, so PreparePriredorProbRuleSummary
                    // turns them into NaN.
                    float valMax = float.MinValue;
                    float valMin = float.MaxValue;
                    List<int> validDataNum = null;
                    ParameterDataAndTimeRange<float> preProdNonFlaggedMsrPrmWholeTimeRange = null;
                    ParameterDataAndTimeRange<float> prodNonFlaggedMsrPrmWholeTimeRange = null;
                    // In the averaged-data path both statuses stay Success, so the failure branch
                    // below is reached only after a failed fetch.
                    if (preProdGetRes == ComplianceResultEnum.Success && prodGetRes == ComplianceResultEnum.Success)
                    {

                        // Averaged data is used as given, paired with the two updated parameters.
                        if (preProdMsrPrmDataAVG != null)
                        {
                            preProdCurMsrPrm = preProdUpdatedMsrPrm;
                            prodCurMsrPrm = prodUpdatedMsrPrm;
                            preProdNonFlaggedMsrPrmWholeTimeRange = preProdMsrPrmDataAVG;
                            prodNonFlaggedMsrPrmWholeTimeRange = prodMsrPrmDataAVG;
                        }
                        else if (preProdTmpNumOfMsrPrmTogether > 0)
                        {

                            // The historical lists come from the fetch and are indexed by position
                            // within the batch; the requested parameters are used only on the
                            // fetch-failure path.
                            preProdCurMsrPrm = preProdMsrPrmHistoricalDataList[loopTimes];
                            prodCurMsrPrm = prodMsrPrmHistoricalDataList[loopTimes];
                            preProdNonFlaggedMsrPrmWholeTimeRange = new ParameterDataAndTimeRange<float>(preProdDataTimeStampPerInterval[loopTimes], preProdMsrTimePerInterval[loopTimes], preProdValuesPerInterval[loopTimes]);
                            prodNonFlaggedMsrPrmWholeTimeRange = new ParameterDataAndTimeRange<float>(prodDataTimeStampPerInterval[loopTimes], prodMsrTimePerInterval[loopTimes], prodValuesPerInterval[loopTimes]);

                        }
                        if (preProdNonFlaggedMsrPrmWholeTimeRange != null)
                        {
                            // GetNonFlaggedMsrData removes values under PQ events or user-selected
                            // flagged ranges; each side uses its own event list but both share the
                            // same user ranges.
                            var preProdNonFlaggedMsrAndTimeValueRes = GetNonFlaggedMsrData(preProdNonFlaggedMsrPrmWholeTimeRange, preProdCurMsrPrm, preProdPQEventList, userSelectedFlaggedTimeRangeInTicksList);
                            var prodNonFlaggedMsrAndTimeValueRes = GetNonFlaggedMsrData(prodNonFlaggedMsrPrmWholeTimeRange, prodCurMsrPrm, prodPQEventList, userSelectedFlaggedTimeRangeInTicksList);

                            // The smaller non-flagged count of the two sides goes into the
                            // production counter; e.g. 800 and 760 give 760.
                            int numOfNonFlaggedDataIntervals = preProdNonFlaggedMsrAndTimeValueRes.HistoricalDataList.Count > prodNonFlaggedMsrAndTimeValueRes.HistoricalDataList.Count ? prodNonFlaggedMsrAndTimeValueRes.HistoricalDataList.Count : preProdNonFlaggedMsrAndTimeValueRes.HistoricalDataList.Count;
                            numOfProdDataIntervalsInAllTimeRange += numOfNonFlaggedDataIntervals;
                            preProdValuesNonFlaggedMsrPrmWholeTimeRangeList = preProdNonFlaggedMsrAndTimeValueRes.HistoricalDataList;
                            prodValuesNonFlaggedMsrPrmWholeTimeRangeList = prodNonFlaggedMsrAndTimeValueRes.HistoricalDataList;
                            // The smaller count of interval start times, taken before flagging,
                            // goes into the pre-production counter. The two counters therefore
                            // hold total overlap and non-flagged overlap, not one count per side.
                            int numOfPreProdDataIntervalsInAllTimeRangeFromStart = preProdNonFlaggedMsrPrmWholeTimeRange.StartTimeList.Count > prodNonFlaggedMsrPrmWholeTimeRange.StartTimeList.Count ? prodNonFlaggedMsrPrmWholeTimeRange.StartTimeList.Count : preProdNonFlaggedMsrPrmWholeTimeRange.StartTimeList.Count;
                            numOfPreProdDataIntervalsInAllTimeRange += numOfPreProdDataIntervalsInAllTimeRangeFromStart;
                            // Availability is the counter over the expected count, in percent;
                            // e.g. 950 of 1000 gives 95 and 760 gives 76. The division is done in
                            // double because numOfIntervalsInFullDataCase is double.
                            notFlagedAvailableDataPreProdPercent = numOfPreProdDataIntervalsInAllTimeRange /
                          numOfIntervalsInFullDataCase * 100d;
                            // statisticRuleDataAvailableRes only goes down, keeping the lowest
                            // pre-production availability across all parameters; its incoming
                            // value acts as the upper bound.
                            if (notFlagedAvailableDataPreProdPercent < statisticRuleDataAvailableRes)
                            {
                                statisticRuleDataAvailableRes = notFlagedAvailableDataPreProdPercent;
                            }
                            notFlagedAvailableDataProdPercent = numOfProdDataIntervalsInAllTimeRange / numOfIntervalsInFullDataCase * 100d;


                            // Branches are tried in order and only the first match applies: no
                            // intervals at all, then no non-flagged intervals, then both
                            // availabilities under the minimum, then an ISN existence result of
                            // Combined or InsufficientDataCheckedPhases.
                            for (var i = 0; i < ruleProbList.Count; i++)
                            {
                                if (numOfPreProdDataIntervalsInAllTimeRange == 0)
                                {
                                    percentileStatus = ComplianceResultEnum.Combined;
                                    var tmpRes = ruleResList[i];
                                    // List elements cannot be passed by ref, so the running result
                                    // goes through a local, is merged with the new status and is
                                    // written back.
                                    UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Combined, ref tmpRes);
                                    ruleResList[i] = tmpRes;
                                    measurePrmResultListOfRule[i] = ComplianceResultEnum.Combined;
                                }
                                else if (numOfProdDataIntervalsInAllTimeRange == 0)
                                {
                                    // No non-flagged intervals: the entry gets the sync status,
                                    // and the percentile status is also marked Combined for the
                                    // summary.
                                    var tmpRes = ruleResList[i];
                                    measurePrmResultListOfRule[i] = ComplianceResultEnum.SyncIssueForSelectedISNsPQ;
                                    UpdateComplianceRuleOrParamResult(ComplianceResultEnum.SyncIssueForSelectedISNsPQ, ref tmpRes);
                                    ruleResList[i] = tmpRes;

                                    percentileStatus = ComplianceResultEnum.Combined;

                                }
                                else if (notFlagedAvailableDataProdPercent < minDataAvailabilityPercent && notFlagedAvailableDataPreProdPercent < minDataAvailabilityPercent)
                                {
                                    // Both availabilities must be low; e.g. with a minimum of 80,
                                    // values 76 and 95 do not trigger this, while 76 and 70 do.
                                    var tmpRes = ruleResList[i];
                                    UpdateComplianceRuleOrParamResult(ComplianceResultEnum.InsufficientDataCheckedPhases, ref tmpRes);
                                    ruleResList[i] = tmpRes;
                                    measurePrmResultListOfRule[i] = ComplianceResultEnum.InsufficientDataCheckedPhases;
                                }
                                else if (binaryExistanceResultForISN == ComplianceResultEnum.Combined || binaryExistanceResultForISN == ComplianceResultEnum.InsufficientDataCheckedPhases)
                                {
                                    // The ISN existence status is copied only when none of the
                                    // data conditions above applied.
                                    var tmpRes = ruleResList[i];
                                    UpdateComplianceRuleOrParamResult(binaryExistanceResultForISN, ref tmpRes);
                                    ruleResList[i] = tmpRes;
                                    measurePrmResultListOfRule[i] = binaryExistanceResultForISN;
                                }
                            }
                            // Percentiles are taken only when both sides have non-flagged values;
                            // the two value lists may differ in length and each is used whole.
                            if (numOfNonFlaggedDataIntervals > 0)
                            {
                                var preProdDataArr = preProdValuesNonFlaggedMsrPrmWholeTimeRangeList.ToArray();
                                var prodDataArr = prodValuesNonFlaggedMsrPrmWholeTimeRangeList.ToArray();
                                for (var i = 0; i < ruleProbList.Count; i++)
                                {
                                    // Each side's percentile uses the entry's TimePercent over
                                    // that side's own non-flagged values.
                                    var tmp = CalculationUtils.Percentile(preProdDataArr.ToList(), ruleProbList[i].TimePercent, true);
                                    var tmpProd = CalculationUtils.Percentile(prodDataArr.ToList(), ruleProbList[i].TimePercent, true);
                                    calculatedPreProdPercentileList[i] = (float)tmp;
                                    calculatedProdPercentileList[i] = (float)tmpProd;
                                }
                                // Only ConstantLimitAsIs compares contributions with limits; with
                                // any other limit type contributions stay NaN and results keep the
                                // data statuses set above.
                                if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.ConstantLimitAsIs)
                                {
                                    // The limit list is created anew for each parameter, so it is
                                    // always filled at this point.
                                    if (rulesHighAndLowLimitList.Count == 0)
                                    {
                                        CalculateLimitForConst(ruleProbList.Cast<RuleStatistic>().ToList(), ref rulesHighAndLowLimitList);
                                    }
                                    // Computes the contribution per entry and marks entries whose
                                    // contribution is outside the limits.
                                    CheckPriredorValsLimit(rulesHighAndLowLimitList, calculatedPreProdPercentileList, calculatedProdPercentileList, ruleProbList, farmContributionList, ref ruleResList, ref measurePrmResultListOfRule);

                                }

                                PreparePriredorProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleProbList, numOfIntervalsInFullDataCase, preProdCurMsrPrm, prodCurMsrPrm, measurePrmResultListOfRule, rulesHighAndLowLimitList,
                                  numOfPreProdDataIntervalsInAllTimeRange,
                                  numOfProdDataIntervalsInAllTimeRange, farmContributionList, notFlagedAvailableDataPreProdPercent, notFlagedAvailableDataProdPercent, validDataNum, percentileStatus, calculatedPreProdPercentileList, calculatedProdPercentileList, valMax, valMin, ref paramToStatisticResList, ref ruleResList);
                                // continue moves on to the next parameter of the batch; every
                                // other path ends in a break, which stops the inner loop after one
                                // summary.
                                continue;
                            }
                            else if (statisticRule.ComplianceLimitType == ComplianceLimitTypeEnum.ConstantLimitAsIs)
                            {
                                // With no non-flagged data, limits are still computed so the
                                // summary below can show them.
                                CalculateLimitForConst(ruleProbList.Cast<RuleStatistic>().ToList(), ref rulesHighAndLowLimitList);
                            }
                        }
                        else
                        {
                            // Without a data range to filter, every entry is reported
                            // NoDataForDefinedNominalNetwork, overriding earlier statuses.
                            for (var i = 0; i < ruleProbList.Count; i++)
                            {
                                ruleResList[i] = ComplianceResultEnum.NoDataForDefinedNominalNetwork;
                                measurePrmResultListOfRule[i] = ComplianceResultEnum.NoDataForDefinedNominalNetwork;
                            }

                            PreparePriredorProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleProbList, numOfIntervalsInFullDataCase, preProdCurMsrPrm, prodCurMsrPrm, measurePrmResultListOfRule, rulesHighAndLowLimitList,
                              numOfPreProdDataIntervalsInAllTimeRange,
                              numOfProdDataIntervalsInAllTimeRange, farmContributionList, notFlagedAvailableDataPreProdPercent, notFlagedAvailableDataProdPercent, validDataNum, percentileStatus, calculatedPreProdPercentileList, calculatedProdPercentileList, valMax, valMin, ref paramToStatisticResList, ref ruleResList);
                            // break leaves the inner loop so the shared summary call below does
                            // not add this parameter a second time.
                            break;
                        }

                    }
                    else
                    {
                        // Fetch failed: summaries are keyed by the requested parameters, since no
                        // historical list exists.
                        preProdCurMsrPrm = preProdMsrPrmCurRuleList[loopTimes];
                        prodCurMsrPrm = prodMsrPrmCurRuleList[loopTimes];
                        for (var i = 0; i < ruleProbList.Count; i++)
                        {
                            ruleResList[i] = ComplianceResultEnum.DefinitionFailure;
                            // The per-parameter status carries the failed fetch status, the
                            // pre-production one first when both failed.
                            measurePrmResultListOfRule[i] = preProdGetRes == ComplianceResultEnum.Success ? prodGetRes : preProdGetRes;
                        }
                    }
                    // Shared summary for the no-percentile and fetch-failure paths; when the limit
                    // list is empty the summary limits are NaN.
                    PreparePriredorProbRuleSummary(statisticRule, ruleLimitForStatPresentaionType, ruleLimitForStatChartType, ruleProbList, numOfIntervalsInFullDataCase, preProdCurMsrPrm, prodCurMsrPrm, measurePrmResultListOfRule, rulesHighAndLowLimitList,
                         numOfPreProdDataIntervalsInAllTimeRange,
                         numOfProdDataIntervalsInAllTimeRange, farmContributionList, notFlagedAvailableDataPreProdPercent, notFlagedAvailableDataProdPercent, validDataNum, percentileStatus, calculatedPreProdPercentileList, calculatedProdPercentileList, valMax, valMin, ref paramToStatisticResList, ref ruleResList);
                    // Ends the inner loop after one parameter on these paths; the outer loop then
                    // takes the next batch.
                    break;
                }

            }

            // Per-parameter statuses are folded into the per-entry results after all batches are
            // done.
            UpdateComplianceRuleResFromMsrPrmsRes(measurePrmResultList, ref ruleResList);

        }
        /// <summary>
        /// Adds one PriredorSummary per rule entry for the given pre-production parameter; position
        /// i in every per-entry list belongs to entry i. The caller passes the pre-production
        /// counter and percent as numOfDataIntervalsInAllTimeRange and dataAvailablePercent, and
        /// the production non-flagged ones as numOfDataIntervalsNonFlaggedInAllTimeRange and
        /// notFlagedAvailableDataPercent.
        /// </summary>
        private static void PreparePriredorProbRuleSummary(StatisticRuleAndParams statisticRule,
                                                        RuleLimitForPresentaionEnum ruleLimitForStatPresentaionType,
                                                        RuleLimitForPresentaionEnum ruleLimitForStatChartType,
                                                        List<PriredorRule> ruleProbList,
                                                         double numOfIntervalsInFullDataCase,
                                                         MeasurementParameterBase preProdCurMsrPrm, MeasurementParameterBase prodCurMsrPrm,
                                                         List<ComplianceResultEnum> measurePrmResultList,
                                                        List<RuleHighLowLimits> finalLimitList,
                                                     int numOfDataIntervalsInAllTimeRange,
                                                         int numOfDataIntervalsNonFlaggedInAllTimeRange,
                                                         List<float> farmContributionList,
                                                         double dataAvailablePercent,
                                                     double notFlagedAvailableDataPercent,
                                                         List<int> validDataNum, ComplianceResultEnum percentileStatus,
                                                         List<float> calculatedPreProdPercentileList,
                                                         List<float> calculatedProdPercentileList,
                                                     float maxVal, float minVal, ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList,
                                            ref List<ComplianceResultEnum> ruleResList)
        {
            for (var i = 0; i < ruleProbList.Count; i++)
            {
                float limitHigh = float.NaN;
                float limitLow = float.NaN;
                // Entries beyond the computed limits keep NaN limits.
                if (finalLimitList.Count > i)
                {
                    limitHigh = finalLimitList[i].HighLimit;
                    limitLow = finalLimitList[i].LowLimit;
                    // A low limit of float.MinValue together with a high limit of float.MaxValue
                    // marks the entry NegativeValue in both result lists, replacing whatever
                    // status it had.
                    if (float.MinValue.Equals(limitLow))
                    {
                        if (float.MaxValue.Equals(limitHigh))
                        { ruleResList[i] = ComplianceResultEnum.NegativeValue; measurePrmResultList[i] = ComplianceResultEnum.NegativeValue; }
                    }
                }

                // Each RuleLimit pairs the entry's configured limit with the computed one, plus
                // the limit type and the presentation and chart types.
                FENROBEX.PowerQuality.Rules.RuleLimit ruleHighLimit = new FENROBEX.PowerQuality.Rules.RuleLimit(ruleProbList[i].HighLimit, limitHigh, statisticRule.ComplianceLimitType, ruleLimitForStatPresentaionType, ruleLimitForStatChartType);
                FENROBEX.PowerQuality.Rules.RuleLimit ruleLowLimit = new FENROBEX.PowerQuality.Rules.RuleLimit(ruleProbList[i].LowLimit, limitLow, statisticRule.ComplianceLimitType, ruleLimitForStatPresentaionType, ruleLimitForStatChartType);

                // An unset sentinel becomes NaN so no extreme float is shown; a single unset value
                // clears both.
                if (minVal == float.MaxValue || maxVal == float.MinValue)
                {
                    maxVal = float.NaN;
                    minVal = float.NaN;
                }
                // The zero arguments are fixed for this summary; the entry's alpha factor and
                // contribution are passed through.
                var stsSummary = new PriredorSummary(measurePrmResultList[i], (float)dataAvailablePercent, (float)notFlagedAvailableDataPercent, minVal,
                                                   maxVal, percentileStatus, calculatedPreProdPercentileList[i], calculatedProdPercentileList[i], (int)numOfIntervalsInFullDataCase, numOfDataIntervalsInAllTimeRange, numOfDataIntervalsNonFlaggedInAllTimeRange, 0f, 0,
                                                   0f, ruleLowLimit, ruleHighLimit, ruleProbList[i].AlfaFactor,
                                                   farmContributionList[i]);
                stsSummary.ProdMeasurementPrm = prodCurMsrPrm;
                // paramToStatisticResList grows to one dictionary per entry on first use, and
                // later calls reuse it.
                if (paramToStatisticResList.Count <= i)
                {
                    var summaryListOfProb = new Dictionary<MeasurementParameterBase, StatisticSummary>();
                    paramToStatisticResList.Add(summaryListOfProb);
                }
                // Dictionary.Add throws ArgumentException on a duplicate key, so each
                // pre-production parameter can be summarized only once per entry.
                paramToStatisticResList[i].Add(preProdCurMsrPrm, stsSummary);
            }
        }
        /// <summary>
        /// Works out the production side's contribution per entry as (prod^α − pre^α)^(1/α) from
        /// the entry's two percentiles and stores it in farmContributionList. Entries whose
        /// contribution lies outside [LowLimit, HighLimit] are marked AnyOutOfLimits. The loop is
        /// bounded by limitList, so the percentile, rule and result lists must be at least as long.
        /// </summary>
        private static void CheckPriredorValsLimit(List<RuleHighLowLimits> limitList,
                                                         List<float> preProdPercentileList,
                                                         List<float> prodPercentileList,
                                                         List<PriredorRule> priredorRuleList,
                                                         List<float> farmContributionList,
                                                         ref List<ComplianceResultEnum> ruleResList,
                                                         ref List<ComplianceResultEnum> measurePrmResultList)
        {
            for (var i = 0; i < limitList.Count; i++)
            {

                var powTo = priredorRuleList[i].AlfaFactor;
                var powedMsrValPreprod = Math.Pow(preProdPercentileList[i], powTo);
                var powedMsrValProd = Math.Pow(prodPercentileList[i], powTo);

                // Example with α = 2: percentiles 3 and 5 give 25 − 9 = 16, and the root below
                // gives 4.
                var contribution = powedMsrValProd - powedMsrValPreprod;
                float farmContribution = float.NaN;
                if (contribution > 0)
                {
                    farmContribution = (float)Math.Pow(contribution, (1 / priredorRuleList[i].AlfaFactor));
                }
                else if (powTo % 2 != 0)
                {
                    // For a non-positive difference, a real root is sought only when powTo % 2 is
                    // nonzero, i.e. α odd or non-integer; even α leaves NaN. Complex.Pow gives the
                    // principal root: α = 1 and −4 give −4 with a near-zero imaginary part, which
                    // is accepted, while α = 3 and −8 give about 1 + 1.73i, which is left as NaN.
                    var res = Complex.Pow(new Complex(contribution, 0), 1 / priredorRuleList[i].AlfaFactor);
                    // Only a root whose imaginary part is under 1e-6 is taken as a real value.
                    if (res.Imaginary < 1e-6)
                    {
                        farmContribution = (float)res.Real;
                    }
                }

                farmContributionList[i] = farmContribution;
                // A NaN contribution is stored but never counted as out of limits.
                if (!double.IsNaN(farmContribution))
                {
                    if ((limitList[i].HighLimit < farmContribution) ||
                        (farmContribution < limitList[i].LowLimit))
                    {
                        // Entries already marked Combined, InsufficientDataCheckedPhases or
                        // GetMeasurementsDataError keep their status, and the breach is not
                        // recorded for them.
                        if (measurePrmResultList[i] != ComplianceResultEnum.Combined && measurePrmResultList[i] != ComplianceResultEnum.InsufficientDataCheckedPhases &&
                            measurePrmResultList[i] != ComplianceResultEnum.GetMeasurementsDataError)

                        {

                            var tmpRes = ruleResList[i];
                            UpdateComplianceRuleOrParamResult(ComplianceResultEnum.AnyOutOfLimits, ref tmpRes);
                            ruleResList[i] = tmpRes;
                            // The per-parameter status changes to AnyOutOfLimits only from Success
                            // and any other status is kept, while the entry result still gets the
                            // merge.
                            measurePrmResultList[i] = measurePrmResultList[i] == ComplianceResultEnum.Success ? ComplianceResultEnum.AnyOutOfLimits : measurePrmResultList[i];
                        }
                    }

                }

            }

        }
    }
}
