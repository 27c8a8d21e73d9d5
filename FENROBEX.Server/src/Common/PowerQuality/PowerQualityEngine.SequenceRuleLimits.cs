/*
 * Builds per-rule limits and counts how measurement points break them, for rules that watch runs
 * of failures. GetValuesForInnerRulesUsingMoreCriterion picks one page of sequence rules, and
 * GetValusForInnerRules rebuilds the caller's parallel per-rule lists from it.
 * CalculateLimitForAvg turns ratio limits into absolute limits around a past average. The two
 * Check methods then test each point's min and max against those limits, or against limits derived
 * from a reference value. All counters live in caller-owned lists indexed by rule position k, so
 * run state carries across points and across calls.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.Common.PowerQuality.Data;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// ruleResList and measurePrmResultList must already hold at least limitRatioList.Count
        /// entries, since they are written by index, while finalLimitList is only appended to.
        /// </summary>
        private static void CalculateLimitForAvg(long startTimeTicks, short numOfMinToCalcAvg,
            List<RuleHighLowLimits> limitRatioList, MeasurementParameterBase curMsrPrm,
            ref List<RuleHighLowLimits> finalLimitList, ref List<ComplianceResultEnum> measurePrmResultList,
            ref List<ComplianceResultEnum> ruleResList, out float nominalOrAvg, out float avgVal)
        {
            avgVal = GetAvgDataBeforeStartTime(startTimeTicks, numOfMinToCalcAvg, curMsrPrm);
            nominalOrAvg = float.NaN;
            // A returned average of -1 means no usable average exists. Every rule is marked
            // AvgDataIsNA, no limits are added, and nominalOrAvg stays NaN.
            if (avgVal == -1f)
            {
                for (int i = 0; i < limitRatioList.Count; i++)
                {
                    ruleResList[i] = ComplianceResultEnum.AvgDataIsNA;
                    measurePrmResultList[i] = ComplianceResultEnum.NotEnoughDataToMakeDecision;
                }
                return;
            }
            nominalOrAvg = avgVal;
            float actHighLimit = 0, actLowLimit = 0;

            // actHighLimit and actLowLimit are reused for each rule, and the new RuleHighLowLimits
            // is built from them before the next CalcLimit overwrites them.
            for (int i = 0; i < limitRatioList.Count; i++)
            {
                CalcLimit(limitRatioList[i].HighLimit, limitRatioList[i].LowLimit, avgVal, ref actHighLimit, ref actLowLimit);
                finalLimitList.Add(new RuleHighLowLimits(actLowLimit, actHighLimit));
            }
        }
        private static ComplianceResultEnum GetValuesForInnerRulesUsingMoreCriterion(List<MeasurementParameterBase> msrPrmList,
            bool isNeedToFilterByMoreCriterion, Dictionary<ValRange, List<RuleStatistic>> ruleStatisticMap,
            List<RuleSequence> ruleSequenceList,
            List<RuleHighLowLimits> limitRatioList, List<int> limitNumOfConsecutiveFailures, List<int> limitNumOfBulkFailures,
            List<ComplianceResultEnum> ruleResList, CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            // When no filtering is asked for, the lists are left untouched and the result is still
            // Succeed.
            if (isNeedToFilterByMoreCriterion)
            {
                ruleSequenceList.Clear();
                List<RuleStatistic> applicableRuleStatisticListPage = null;
                // The Isc/IL ratio from the IEEE 519 config picks the matching page. With no
                // config, or no match, the first entry of the map is used instead, so the map must
                // hold at least one entry, because First() throws on an empty dictionary.
                if (calculatedConfigIEEE519 != null)
                {
                    float iscIlRatioVal = calculatedConfigIEEE519.IscIlRatioVal;
                    applicableRuleStatisticListPage = FindRuleByMoreCriterion(ruleStatisticMap, iscIlRatioVal);
                    if (applicableRuleStatisticListPage == null)
                        applicableRuleStatisticListPage = ruleStatisticMap.First().Value;
                }
                else
                    applicableRuleStatisticListPage = ruleStatisticMap.First().Value;

                int cnt = applicableRuleStatisticListPage.Count;
                for (int i = 0; i < cnt; i++)
                {
                    RuleSequence ruleSeq = applicableRuleStatisticListPage[i] as RuleSequence;
                    // On the first entry that is not a RuleSequence, the method returns at once.
                    // ruleSequenceList is then left partly filled and the other lists are not
                    // rebuilt.
                    if (ruleSeq == null)
                    {
                        return ComplianceResultEnum.ClassCastErrorInComplianceModule;
                    }
                    else
                        ruleSequenceList.Add(ruleSeq);
                }
                GetValusForInnerRules(ruleSequenceList, limitRatioList,
                    limitNumOfConsecutiveFailures, limitNumOfBulkFailures, ruleResList);
            }
            return ComplianceResultEnum.Succeed;
        }
        private static void GetValusForInnerRules(List<RuleSequence> ruleSequenceList,
            List<RuleHighLowLimits> limitRatioList, List<int> limitNumOfConsecutiveFailures,
            List<int> limitNumOfBulkFailures, List<ComplianceResultEnum> ruleResList)
        {
            // The four lists are cleared and rebuilt together so that index k in each one refers
            // to the same rule as ruleSequenceList[k].
            limitRatioList.Clear();
            ruleResList.Clear();
            limitNumOfBulkFailures.Clear();
            limitNumOfConsecutiveFailures.Clear();
            for (int i = 0; i < ruleSequenceList.Count; i++)
            {
                RuleSequence ruleStatistic = ruleSequenceList[i];
                float highLimitRatio, lowLimitRatio;
                // Low is passed before high, but the out values come back high first. They are
                // swapped back into RuleHighLowLimits(low, high) on the next line.
                CalcLimitRatio(ruleStatistic.LowLimit, ruleStatistic.HighLimit, out highLimitRatio, out lowLimitRatio);
                limitRatioList.Add(new RuleHighLowLimits(lowLimitRatio, highLimitRatio));
                limitNumOfBulkFailures.Add(ruleStatistic.ConsecutiveFailureBulkLimit);
                limitNumOfConsecutiveFailures.Add(ruleStatistic.ConsecutiveFailureLimit);
                ruleResList.Add(ComplianceResultEnum.Succeed);
            }
        }
        /// <summary>
        /// Checks a single point i against limits built from reference value j, so the caller
        /// drives the loop over points. isExistRefVal is set to true only to signal that a
        /// reference value was used.
        /// </summary>
        private static void CheckValuesForDynamicLimit(List<RuleHighLowLimits> ratioLimitList,
            List<int> limitNumOfConsecutiveFailures,
            List<float> historicalDataListNonFlaggedMIN, List<float> historicalDataListNonFlaggedMAX,
            List<float> historicalDataListOfRef, int i, int j, ref bool isExistRefVal, ref List<bool> isLastMsrPointWasFailed,
            ref List<int> numBulkOfFailuresList, ref List<int> numOfConsecutiveFailuresList,
            ref List<int> validDataNumList, ref float maxVal, ref float minVal)
        {
            isExistRefVal = true;
            float nominalMax = historicalDataListNonFlaggedMAX[i];
            float nominalMin = historicalDataListNonFlaggedMIN[i];
            float actualLimitValFromHighLimitRatio = 0F, actualLimitValFromLowLimitRatio = 0F;
            for (int k = 0; k < ratioLimitList.Count; k++)
            {
                CalcLimit(ratioLimitList[k].HighLimit, ratioLimitList[k].LowLimit,
                    historicalDataListOfRef[j], ref actualLimitValFromHighLimitRatio, ref actualLimitValFromLowLimitRatio);
                // The bounds are inclusive. For example, with limits 0.9 and 1.1, a point with min
                // 0.95 and max 1.1 passes, while a max of 1.12 fails.
                if (actualLimitValFromHighLimitRatio >= nominalMax &&
                    nominalMin >= actualLimitValFromLowLimitRatio)
                {
                    if (isLastMsrPointWasFailed[k])
                    {
                        // A failure run counts as one bulk failure only when its length is
                        // strictly over the limit. With a limit of 3, a run of 4 failures followed
                        // by a pass adds one, while a run of 3 adds none. A run still open when
                        // the data ends is not counted here.
                        if (limitNumOfConsecutiveFailures[k] < numOfConsecutiveFailuresList[k])
                            numBulkOfFailuresList[k]++;
                        numOfConsecutiveFailuresList[k] = 0;
                        isLastMsrPointWasFailed[k] = false;
                    }
                    validDataNumList[k]++;
                }
                //Invalid Value
                else
                {
                    numOfConsecutiveFailuresList[k]++;
                    isLastMsrPointWasFailed[k] = true;
                }
            }
            // Running extremes across every checked point, whether it passed or failed any rule.
            if (minVal > nominalMin)
                minVal = nominalMin;
            if (maxVal < nominalMax)
                maxVal = nominalMax;
        }
        /// <summary>
        /// Walks all points with fixed limits. Failures are grouped into runs only when they touch
        /// in time, and the longest run per rule is kept in numOfConsecutiveFailuresListMax.
        /// </summary>
        private static void CheckValuesForSequenceFailures(List<RuleHighLowLimits> limitList, List<int> limitNumOfConsecutiveFailures,
            List<float> historicalDataListNonFlaggedMIN, List<float> historicalDataListNonFlaggedMAX, List<long> startTimeTicksList,
            List<long> endTimeTicksList, ref List<long> lastFailedMsrPointEndTime, ref List<bool> isLastMsrPointWasFailed,
            ref List<int> numBulkOfFailuresList, ref List<int> numOfConsecutiveFailuresList,
            ref List<int> validDataNumList, ref List<int> numOfConsecutiveFailuresListMax, ref float maxVal, ref float minVal)
        {
            int cnt = historicalDataListNonFlaggedMAX.Count;
            for (int i = 0; i < cnt; i++)
            {
                float nominalMax = historicalDataListNonFlaggedMAX[i];
                float nominalMin = historicalDataListNonFlaggedMIN[i];
                for (int k = 0; k < limitList.Count; k++)
                {
                    if (limitList[k].HighLimit >= nominalMax &&
                        nominalMin >= limitList[k].LowLimit)
                    {
                        if (isLastMsrPointWasFailed[k])
                        {
                            if (limitNumOfConsecutiveFailures[k] < numOfConsecutiveFailuresList[k])
                                numBulkOfFailuresList[k]++;
                            if (numOfConsecutiveFailuresListMax[k] < numOfConsecutiveFailuresList[k])
                                numOfConsecutiveFailuresListMax[k] = numOfConsecutiveFailuresList[k];
                            numOfConsecutiveFailuresList[k] = 0;
                            // long.MinValue marks that no failure run is open, so the next failure
                            // starts a fresh run whatever its start time.
                            lastFailedMsrPointEndTime[k] = long.MinValue;
                            isLastMsrPointWasFailed[k] = false;
                        }
                        validDataNumList[k]++;
                    }
                    //Invalid Value
                    else
                    {
                        // A failure continues the run when there is no earlier failure end (0 or
                        // MinValue), or when this point starts exactly where the last failed point
                        // ended. For example, a failure ending at tick 600 followed by one
                        // starting at 600 gives a run of 2.
                        if (lastFailedMsrPointEndTime[k] == 0 ||
                            lastFailedMsrPointEndTime[k] == startTimeTicksList[i] ||
                            lastFailedMsrPointEndTime[k] == long.MinValue)
                        {
                            numOfConsecutiveFailuresList[k]++;
                            lastFailedMsrPointEndTime[k] = endTimeTicksList[i];
                        }
                        else
                        {
                            if (limitNumOfConsecutiveFailures[k] < numOfConsecutiveFailuresList[k])
                                numBulkOfFailuresList[k]++;
                            if (numOfConsecutiveFailuresListMax[k] < numOfConsecutiveFailuresList[k])
                                numOfConsecutiveFailuresListMax[k] = numOfConsecutiveFailuresList[k];
                            numOfConsecutiveFailuresList[k] = 1;
                            lastFailedMsrPointEndTime[k] = endTimeTicksList[i];
                        }
                        isLastMsrPointWasFailed[k] = true;
                    }
                }
                if (minVal > nominalMin)
                    minVal = nominalMin;
                if (maxVal < nominalMax)
                    maxVal = nominalMax;
            }
        }
    }
}
