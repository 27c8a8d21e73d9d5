/*
 * Builds per-rule probability compliance summaries for one measurement parameter.
 * GetValuesForInnerRulesUsingMoreCriterion picks a rule list and refills the parallel limit,
 * percentile and result lists through GetValusForInnerRules. FindNumOfValidAndMinMax counts, for
 * each limit pair, the averaged non-flagged values inside it and tracks the extremes.
 * CheckValsLimit downgrades results whose percentiles fall outside the final limits, and
 * PrepareProbRuleSummary turns each rule into a ProbSummary. All these lists are parallel: index i
 * or j always refers to the same rule.
 */
namespace FENROBEX.Server.Common.PowerQuality
{
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.PowerQuality.Enums;
    using FENROBEX.PowerQuality;
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Results;
    using FENROBEX.PowerQuality.Rules;
    using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
    using FENROBEX.Server.Common.PowerQuality.Data;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This class is a collector for all function that been use to generate a report output
    /// </summary>
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// For each rule index j, pairs the rule's own high and low limits with the final limits,
        /// builds a ProbSummary and stores it under curMsrPrm in the j-th dictionary of
        /// paramToStatisticResList. measurePrmResultList, ruleResList, both calculated percentile
        /// lists and a non-null validDataNum must be at least as long as ruleProbList.
        /// </summary>
        private static void PrepareProbRuleSummary(StatisticRuleAndParams statisticRule,
          RuleLimitForPresentaionEnum ruleLimitForStatPresentaionType, RuleLimitForPresentaionEnum ruleLimitForStatChartType,
                        List<RuleProb> ruleProbList, double numOfIntervalsInFullDataCase, float nominalOrAvg, MeasurementParameterBase curMsrPrm,
                        List<ComplianceResultEnum> measurePrmResultList, List<RuleHighLowLimits> finalLimitList, int numOfDataIntervalsInAllTimeRange, int numOfDataIntervalsNonFlaggedInAllTimeRange, double dataAvailablePercent,
                        double notFlagedAvailableDataPercent, List<int> validDataNum, ComplianceResultEnum percentileStatus, List<float> calculatedLowPercentileList,
                        List<float> calculatedHighPercentileList, float maxVal, float minVal,
                        ref List<Dictionary<MeasurementParameterBase, StatisticSummary>> paramToStatisticResList,
                        ref List<ComplianceResultEnum> ruleResList)
        {
            float tmpHighLimit;
            float tmpLowLimit;
            float pctValidData;

            for (int j = 0; j < ruleProbList.Count; j++)
            {
                // Limits default to NaN when finalLimitList has fewer entries than there are
                // rules.
                tmpHighLimit = float.NaN;
                tmpLowLimit = float.NaN;
                if (finalLimitList.Count > j)
                {
                    tmpHighLimit = finalLimitList[j].HighLimit;
                    tmpLowLimit = finalLimitList[j].LowLimit;
                    if (float.MinValue.Equals(tmpLowLimit) && float.MaxValue.Equals(tmpHighLimit))
                    {
                        // this is the case that the limits don't exit in the rule and the proccess will skip this compliance
                        ruleResList[j] = ComplianceResultEnum.NotApplicable;
                        // The summary for this rule is still built below, but it carries
                        // NotApplicable as its result.
                        measurePrmResultList[j] = ComplianceResultEnum.NotApplicable;
                    }
                }

                var ruleHighLimit = new RuleLimit(ruleProbList[j].HighLimit, tmpHighLimit, statisticRule.ComplianceLimitType,
                  ruleLimitForStatPresentaionType, ruleLimitForStatChartType);
                var ruleLowLimit = new RuleLimit(ruleProbList[j].LowLimit, tmpLowLimit, statisticRule.ComplianceLimitType,
                  ruleLimitForStatPresentaionType, ruleLimitForStatChartType);

                // Extremes still at their sentinel start values mean no value moved them, so both
                // are reported as NaN. After the first pass they are already NaN, so the check
                // stays false for later rules.
                if ((minVal == float.MaxValue) || (maxVal == float.MinValue))
                {
                    maxVal = float.NaN;
                    minVal = float.NaN;
                }

                StatisticSummary summary;
                pctValidData = 0;
                // Without per-rule counts, the summary gets a valid count of 0 and a valid
                // percentage of 0.
                if (validDataNum == null)
                {
                    summary = new ProbSummary(measurePrmResultList[j], (float)dataAvailablePercent, (float)notFlagedAvailableDataPercent,
                      minVal, maxVal, percentileStatus,
                      calculatedLowPercentileList[j], calculatedHighPercentileList[j], (int)numOfIntervalsInFullDataCase,
                      numOfDataIntervalsInAllTimeRange, numOfDataIntervalsNonFlaggedInAllTimeRange,
                      0, pctValidData,
                      nominalOrAvg, ruleLowLimit, ruleHighLimit);
                }
                else
                {
                    // The guard keeps the percentage at 0 instead of producing NaN or infinity
                    // when there are no non-flagged intervals.
                    if (numOfDataIntervalsNonFlaggedInAllTimeRange != 0)
                    {
                        // Example: 45 values in range out of 60 non-flagged intervals gives 45 /
                        // 60 * 100 = 75.
                        pctValidData = (float)validDataNum[j] / (float)numOfDataIntervalsNonFlaggedInAllTimeRange * 100;
                    }
                    summary = new ProbSummary(measurePrmResultList[j], (float)dataAvailablePercent, (float)notFlagedAvailableDataPercent,
                      minVal, maxVal, percentileStatus,
                      calculatedLowPercentileList[j], calculatedHighPercentileList[j], (int)numOfIntervalsInFullDataCase,
                      numOfDataIntervalsInAllTimeRange, numOfDataIntervalsNonFlaggedInAllTimeRange,
                      validDataNum[j], pctValidData,
                      nominalOrAvg, ruleLowLimit, ruleHighLimit);
                }

                // Each rule index owns one dictionary from parameter to summary. It is created on
                // first use, so calls for other parameters add to the same dictionary.
                if (paramToStatisticResList.Count <= j)
                {
                    Dictionary<MeasurementParameterBase, StatisticSummary> paramAndSummaryInner = new Dictionary<MeasurementParameterBase, StatisticSummary>();
                    paramToStatisticResList.Add(paramAndSummaryInner);
                }

                // Dictionary.Add throws if this parameter already has a summary at this rule
                // index.
                paramToStatisticResList[j].Add(curMsrPrm, summary);
            }
        }

        /// <summary>
        /// This method will filter all rules that their more criterion is not met.
        /// </summary>
        /// <param name="msrPrmList">which measurement parameter we calculate for.</param>
        /// <param name="isNeedToFilterByMoreCriterion">If true then calculation will be performed only for rules that meet their 'more criterion',</param>
        /// <param name="ruleStatisticMap">all statistic rules of current standard.</param>
        /// <param name="ruleProbList">an output parameter.</param>
        /// <param name="ruleTimePercentileList">an output parameter.</param>
        /// <param name="ruleResList">an output parameter.</param>
        /// <param name="limitRatioList">an output parameter.</param>
        private static ComplianceResultEnum GetValuesForInnerRulesUsingMoreCriterion(List<MeasurementParameterBase> msrPrmList, bool isNeedToFilterByMoreCriterion, Dictionary<ValRange, List<RuleStatistic>> ruleStatisticMap,
                        List<RuleProb> ruleProbList, List<float> ruleTimePercentileList, List<ComplianceResultEnum> ruleResList, List<RuleHighLowLimits> limitRatioList, CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            // When filtering is off, the output lists are left as they are and success is
            // returned.
            if (isNeedToFilterByMoreCriterion)
            {
                ruleProbList.Clear();

                List<RuleStatistic> statisticRuleList = null;
                if (calculatedConfigIEEE519 != null)
                {
                    // The configured Isc/IL ratio selects the value range whose rules apply.
                    float ratioAvg = calculatedConfigIEEE519.IscIlRatioVal;

                    statisticRuleList = FindRuleByMoreCriterion(ruleStatisticMap, ratioAvg);
                    if (statisticRuleList == null)
                    {
                        // If no range matches the ratio, the first entry of the map is used.
                        // First() throws on an empty map.
                        statisticRuleList = ruleStatisticMap.First().Value;
                    }
                }
                else
                {
                    statisticRuleList = ruleStatisticMap.First().Value;
                }
                int tmpCount = statisticRuleList.Count;
                for (int i = 0; i < tmpCount; i++)
                {
                    // A non-RuleProb entry aborts with an error. ruleProbList then holds only the
                    // rules added so far, and the other lists are not refreshed.
                    var rule = statisticRuleList[i] as RuleProb;
                    if (rule == null)
                    {
                        return ComplianceResultEnum.ERROR_INVALID_MEASUREMENT_PARAMETER_PASSED_TO_THE_RULE;
                    }

                    ruleProbList.Add(rule);
                }
                // Rebuilds the parallel lists so they match the newly selected rules.
                GetValusForInnerRules(ruleProbList, ruleTimePercentileList,
                  ruleResList, limitRatioList);
            }

            return ComplianceResultEnum.COMPLETED_SUCCESSFULLY;
        }

        /// <summary>
        /// Clears and refills the three output lists in ruleProbList order, one entry per rule.
        /// </summary>
        private static void GetValusForInnerRules(List<RuleProb> ruleProbList,
              List<float> ruleTimePercentileList, List<ComplianceResultEnum> ruleResList,
              List<RuleHighLowLimits> limitRatioList)
        {
            limitRatioList.Clear();
            ruleTimePercentileList.Clear();
            ruleResList.Clear();
            for (int i = 0; i < ruleProbList.Count; i++)
            {
                float limitRatioCompliance_LimitedBy, limitRatioAcceptability;
                RuleProb ruleProb = ruleProbList[i];

                // Derives the two limit ratios from the rule's low and high limits.
                CalcLimitRatio(ruleProb.LowLimit, ruleProb.HighLimit, out limitRatioCompliance_LimitedBy, out limitRatioAcceptability);

                // The acceptability ratio is the first argument and the compliance-limited-by
                // ratio the second.
                limitRatioList.Add(new RuleHighLowLimits(limitRatioAcceptability, limitRatioCompliance_LimitedBy));
                ruleTimePercentileList.Add(ruleProb.ProbPercentile);
                // Every rule starts as completed successfully; CheckValsLimit may downgrade it
                // later.
                ruleResList.Add(ComplianceResultEnum.COMPLETED_SUCCESSFULLY);
            }
        }

        /// <summary>
        /// Returns one count per limit pair and widens minVal and maxVal in place. Example: limits
        /// [0.9, 1.1] with values 1.0, 1.2 and 0.95, starting from min = MaxValue and max =
        /// MinValue, give count 2, min 0.95 and max 1.2.
        /// </summary>
        private static List<int> FindNumOfValidAndMinMax(List<RuleHighLowLimits> limitList, List<float> historicalDataListNonFlaggedAVG, ref float maxVal, ref float minVal)
        {
            List<int> validDataNum = new List<int>();
            for (int i = 0; i < limitList.Count; i++) //we put zeroes first so later we will only update according to place in the list
            {
                validDataNum.Add(0);
            }

            //Statistic
            var tmpHistCount = historicalDataListNonFlaggedAVG.Count;
            for (int t = 0; t < tmpHistCount; t++)
            {
                float tmpVal = historicalDataListNonFlaggedAVG[t];
                for (int i = 0; i < limitList.Count; i++)
                {
                    // Both bounds are inclusive. A NaN value fails every comparison, so it is
                    // never counted and never changes the extremes.
                    if (limitList[i].HighLimit >= tmpVal && tmpVal >= limitList[i].LowLimit)
                    {
                        validDataNum[i]++;
                    }
                }
                // The extremes are updated once per value, independent of how many limit pairs it
                // falls in.
                if (minVal > tmpVal)
                {
                    minVal = tmpVal;
                }

                if (maxVal < tmpVal)
                {
                    maxVal = tmpVal;
                }
            }

            return validDataNum;
        }

        /// <summary>
        /// Marks a rule FAIL_OUTSIDE_FINAL_LIMITS when its high percentile is above the high limit
        /// or its low percentile is below the low limit. Example: a high limit of 1.1 with a high
        /// percentile of 1.15 trips it. A NaN limit or percentile makes both comparisons false.
        /// highPercentileList, lowPercentileList and both result lists must be at least as long as
        /// limitList.
        /// </summary>
        private static void CheckValsLimit(List<RuleHighLowLimits> limitList, List<float> highPercentileList, List<float> lowPercentileList,
                                                     ref List<ComplianceResultEnum> ruleResList, ref List<ComplianceResultEnum> measurePrmResultList)
        {
            for (int i = 0; i < limitList.Count; i++)
            {
                if (limitList[i].HighLimit < highPercentileList[i] || lowPercentileList[i] < limitList[i].LowLimit)
                {
                    if (measurePrmResultList[i] != ComplianceResultEnum.Fail && //Because we don't want to overide FAIL to FAIL OUTSIDE FINAL LIMITS
                      measurePrmResultList[i] != ComplianceResultEnum.FAIL_WITH_100_PERCENTILE &&
                      measurePrmResultList[i] != ComplianceResultEnum.ERROR_THE_RULE_IS_NOT_APPLICABLE_FOR_CALCULATION_IN_PHYSICAL_OR_LOGICAL_PARAMETERS_SECONDARY)
                    {
                        var rule = ruleResList[i];
                        // The element is copied to a local because a list indexer cannot be passed
                        // by ref. The updated value is written back on the next line.
                        UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.FAIL_OUTSIDE_FINAL_LIMITS, ref rule, null);
                        ruleResList[i] = rule;
                        // The parameter result changes only from Pass; any other status, such as
                        // NotApplicable, stays as it is.
                        measurePrmResultList[i] = measurePrmResultList[i] == ComplianceResultEnum.Pass ? ComplianceResultEnum.FAIL_OUTSIDE_FINAL_LIMITS : measurePrmResultList[i];
                    }
                }
            }
        }
    }
}
