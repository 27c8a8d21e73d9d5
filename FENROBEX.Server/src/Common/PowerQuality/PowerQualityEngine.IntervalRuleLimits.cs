/*
 * Helpers for the power-quality compliance engine that turn rule ratio limits into absolute bands,
 * count per-rule samples inside those bands, pick inner rules by an extra criterion, downgrade
 * results for missing data, and test time-matched X/Y sample pairs against polynomial boundaries.
 * The methods share parallel lists indexed by rule number: limit ratios, time percents, rule
 * results, parameter results and valid-sample counts. These lists are changed in place, so every
 * list must hold at least as many entries as there are rules. GetValusForInnerRules rebuilds the
 * ratio, time-percent and result lists together, and later steps read or downgrade them by the
 * same index.
 */
using MathNet.Symbolics;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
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
        /// Moves the reported probable max or min for rule ruleNum onto the same side of the limit
        /// as that rule's verdict, using non-flagged historical values. float.MaxValue and
        /// float.MinValue mean no limit on that side. Nothing changes when the flag is false or the
        /// result is neither Negative nor Positive.
        /// </summary>
        private static void CorrectPercentileVal(bool isNeedToSearchHighResInCaseOfFails, Tuple<float, float> limits, List<float> probMaxValList, List<float> probMinValList, List<ComplianceResultEnum> measurePrmResultList, List<float> historicalMaxDataListNotFlaged, List<float> historicalMinDataListNotFlaged, int ruleNum)
        {
            if (isNeedToSearchHighResInCaseOfFails)
            {
                float lowLimit = limits.Item1;
                float highLimit = limits.Item2;

                if (measurePrmResultList[ruleNum] == ComplianceResultEnum.Negative)
                {
                    // The verdict is Negative but the probable max is under the limit. Take the
                    // smallest historical max strictly above it. Example: high 5, probMax 4.8,
                    // sorted maxima [3, 4, 5.2, 6] gives 5.2; a value exactly equal to 5 is
                    // skipped.
                    if (highLimit != float.MaxValue && probMaxValList[ruleNum] < highLimit)
                    {
                        float[] sortedMax = historicalMaxDataListNotFlaged.ToArray();
                        Array.Sort(sortedMax);
                        int i = 0;
                        for (; i < sortedMax.Length; i++)
                        {
                            if (sortedMax[i] > highLimit)
                            {
                                probMaxValList[ruleNum] = sortedMax[i];
                                break;
                            }
                        }

                        // No historical max exceeds the limit, which includes an empty list, so
                        // the value is forced just past the limit, e.g. 5 becomes 5.1.
                        if (sortedMax.Length == i)
                        {
                            probMaxValList[ruleNum] = highLimit + 0.1f;
                            return;
                        }
                    }
                }
                else if (measurePrmResultList[ruleNum] == ComplianceResultEnum.Positive)
                {
                    if (highLimit != float.MaxValue && probMaxValList[ruleNum] > highLimit)
                    {
                        float[] sortedMax = historicalMaxDataListNotFlaged.ToArray();
                        Array.Sort(sortedMax);
                        // Search from the largest value downward for the biggest historical max
                        // strictly under the limit. Example: high 5, probMax 5.3, sorted [3, 4.9,
                        // 5.1] gives 4.9.
                        int i = sortedMax.Length - 1;
                        for (; i >= 0; i--)
                        {
                            if (sortedMax[i] < highLimit)
                            {
                                probMaxValList[ruleNum] = sortedMax[i];
                                break;
                            }
                        }

                        // Nothing lies below the limit, so use the limit minus 0.1 while that
                        // stays positive. Otherwise keep the limit itself: a high limit of 0.05
                        // gives -0.05, which is rejected, so the result is 0.05.
                        if (i < 0)
                        {
                            float tmpVal = highLimit - 0.1f;
                            if (tmpVal > 0)
                            {
                                probMaxValList[ruleNum] = tmpVal;
                            }
                            else
                            {
                                probMaxValList[ruleNum] = highLimit;
                            }
                        }
                    }

                    // Only the Positive branch corrects the minimum. A probable min under the low
                    // limit becomes the smallest historical min strictly above it, or the low
                    // limit plus 0.1 when there is none.
                    if (lowLimit != float.MinValue && probMinValList[ruleNum] < lowLimit)
                    {
                        float[] sortedMin = historicalMinDataListNotFlaged.ToArray();
                        Array.Sort(sortedMin);
                        int i = 0;
                        for (; i < sortedMin.Length; i++)
                        {
                            if (sortedMin[i] > lowLimit)
                            {
                                probMinValList[ruleNum] = sortedMin[i];
                                break;
                            }
                        }
                        if (sortedMin.Length == i)
                            probMinValList[ruleNum] = lowLimit + 0.1f;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the configured nominal value for the parameter and scales every rule's ratio pair
        /// into absolute limits via CalcLimit. The limits are appended to finalLimitList in rule
        /// order. If no nominal is found, every rule becomes ExceptionGeneral and every parameter
        /// result becomes NegativeDueToMissingOtherParams. In that case nominalOrAvg stays NaN and
        /// finalLimitList gets no entries.
        /// </summary>
        private static void CalculateLimitForNominal(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, short numOfMinToCalcAvg, List<RuleHighLowLimits> limitRatioList, MeasurementParameterBase curMsrPrm, ref List<RuleHighLowLimits> finalLimitList, ref List<ComplianceResultEnum> measurePrmResultList, ref List<ComplianceResultEnum> ruleResList, out float nominalOrAvg)
        {
            nominalOrAvg = float.NaN;
            double curNominalVal;
            // The nominal is looked up over a one-second window that ends at endTimeTicks.
            if (!comp.TryGetNominalConfig((StandardMeasurementParameter)curMsrPrm, endTimeTicks - PQZTimeSpan.FromSeconds(1).TicksTelroLor, endTimeTicks, out curNominalVal))
            {
                for (int i = 0; i < limitRatioList.Count; i++)
                {
                    ruleResList[i] = ComplianceResultEnum.ExceptionGeneral;
                    measurePrmResultList[i] = ComplianceResultEnum.NegativeDueToMissingOtherParams;
                }
                return;
            }

            float curOfNominal = (float)curNominalVal;
            nominalOrAvg = curOfNominal;

            // CalcLimit writes both values through ref, so these are overwritten on each pass
            // rather than reset.
            float highLimit = 0;
            float lowLimit = 0;
            for (int i = 0; i < limitRatioList.Count; i++)
            {
                PowerQualityEngine.CalcLimit(limitRatioList[i].HighLimit, limitRatioList[i].LowLimit, curOfNominal, ref highLimit, ref lowLimit);
                // The constructor takes the low limit first, the reverse of the CalcLimit argument
                // order.
                finalLimitList.Add(new RuleHighLowLimits(lowLimit, highLimit));
            }
        }

        /// <summary>
        /// For historical sample i, recomputes each rule's band from reference value j via
        /// CalcLimit and counts the sample valid for rule k when both its max and min fall inside.
        /// isExistRefVal is set to true on every call.
        /// </summary>
        private static void CheckValuesForDynamicLimit(List<RuleHighLowLimits> ratioLimitList, List<float> historicalDataListNonFlaggedMIN, List<float> historicalDataListNonFlaggedMAX, List<float> historicalDataListOfRef, int i, int j, ref bool isExistRefVal, ref List<int> validDataNumList, ref float maxVal, ref float minVal)
        {
            isExistRefVal = true;
            float curValMAX = historicalDataListNonFlaggedMAX[i];
            float curValMIN = historicalDataListNonFlaggedMIN[i];
            float highLimit = 0;
            float lowLimit = 0;
            for (int k = 0; k < ratioLimitList.Count; k++)
            {
                PowerQualityEngine.CalcLimit(ratioLimitList[k].HighLimit, ratioLimitList[k].LowLimit, historicalDataListOfRef[j], ref highLimit, ref lowLimit);

                // Both bounds are inclusive. With a band of [9, 11], a sample with max 11 and min
                // 9.5 counts as valid.
                if (curValMAX <= highLimit && lowLimit <= curValMIN)
                    validDataNumList[k]++;
            }

            // The overall extremes are tracked for every sample, whether or not any rule accepted
            // it.
            if (minVal > curValMIN)
                minVal = curValMIN;

            if (maxVal < curValMAX)
                maxVal = curValMAX;
        }

        /// <summary>
        /// Returns true as soon as any rule's band fails to contain the sample's max and min.
        /// Returns false when every band contains it or limitList is empty.
        /// </summary>
        private static bool FindIfOutsideTheLimits(List<RuleHighLowLimits> limitList, List<RuleHighLowLimits> limitByTargetList, float curValMAX, float curValMIN)
        {
            bool isOutSideTheLimit = false;
            for (int k = 0; k < limitList.Count; k++)
            {
                if (curValMAX <= limitList[k].HighLimit && limitList[k].LowLimit <= curValMIN)
                    isOutSideTheLimit = false;
                else
                {
                    isOutSideTheLimit = true;
                    break;
                }
            }

            return isOutSideTheLimit;
        }

        /// <summary>
        /// Adds addToValid to every rule's count without looking at any sample values.
        /// </summary>
        private static void UpdateNumberOfValidSamples(List<RuleHighLowLimits> limitList, List<int> validDataNumList, List<int> validDataByTargetNumList, short addToValid)
        {
            for (int k = 0; k < limitList.Count; k++)
                validDataNumList[k] += addToValid;
        }

        /// <summary>
        /// Adds addToValid only for rules whose inclusive band contains the sample. Returns true
        /// only when every rule accepted it, including when limitList is empty, and false if any
        /// rule rejected it.
        /// </summary>
        private static bool UpdateNumberOfValidSamples(List<RuleHighLowLimits> limitList, List<RuleHighLowLimits> limitByTargetList, List<int> validDataNumList, List<int> validDataByTargetNumList, float curValMAX, float curValMIN, short addToValid)
        {
            bool isOutSideTheLimit = true;
            for (int k = 0; k < limitList.Count; k++)
            {
                if (curValMAX <= limitList[k].HighLimit && limitList[k].LowLimit <= curValMIN)
                    validDataNumList[k] += addToValid;
                else
                    isOutSideTheLimit = false;
            }

            return isOutSideTheLimit;
        }

        /// <summary>
        /// When filtering is requested, replaces ruleIntervalsList with the inner rules chosen by
        /// the IEEE 519 Isc/IL ratio through FindRuleByMoreCriterion, then rebuilds the ratio,
        /// time-percent and result lists from them. Returns Positive in every other case, including
        /// when the flag is false and nothing is touched.
        /// </summary>
        private static ComplianceResultEnum GetValuesForInnerRulesUsingMoreCriterion(List<MeasurementParameterBase> msrPrmList, int msrPrmNum, bool isNeedToFilterByMoreCriterion, Dictionary<ValRange, List<RuleStatistic>> ruleStatisticMap, List<RuleIntervals> ruleIntervalsList, List<float> ruleTimePercentList, List<ComplianceResultEnum> ruleResList, List<RuleHighLowLimits> limitRatioList, CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            if (isNeedToFilterByMoreCriterion)
            {
                ruleIntervalsList.Clear();

                List<RuleStatistic> ruleStatisticList = null;
                if (calculatedConfigIEEE519 != null)
                {
                    float iscIlRatioVal = calculatedConfigIEEE519.IscIlRatioVal;
                    ruleStatisticList = FindRuleByMoreCriterion(ruleStatisticMap, iscIlRatioVal);

                    // Falls back to the first map entry when no rule matches the ratio or no IEEE
                    // 519 config is given. First() throws on an empty dictionary, so the map must
                    // have at least one entry.
                    if (ruleStatisticList == null)
                        ruleStatisticList = ruleStatisticMap.First().Value;
                }
                else //else get all the inner rules for the param
                    ruleStatisticList = ruleStatisticMap.First().Value;

                int len = ruleStatisticList.Count;
                for (int i = 0; i < len; i++)
                {
                    RuleIntervals ruleInterval = ruleStatisticList[i] as RuleIntervals;
                    // Returning here leaves ruleIntervalsList cleared and partly refilled, while
                    // the other three lists keep their old contents.
                    if (ruleInterval == null)
                        return ComplianceResultEnum.ExceptionGeneral;

                    ruleIntervalsList.Add(ruleInterval);
                }

                GetValusForInnerRules(ruleIntervalsList, ruleTimePercentList, ruleResList, limitRatioList);
            }

            return ComplianceResultEnum.Positive;
        }

        /// <summary>
        /// Clears the three output lists and refills them in step, one entry per interval, so index
        /// k names the same rule everywhere. Each result starts as Positive and later availability
        /// or limit checks can downgrade it.
        /// </summary>
        private static void GetValusForInnerRules(List<RuleIntervals> ruleIntervalsList, List<float> ruleTimePercentList, List<ComplianceResultEnum> ruleResList, List<RuleHighLowLimits> limitRatioList)
        {
            limitRatioList.Clear();
            ruleTimePercentList.Clear();
            ruleResList.Clear();

            for (int k = 0; k < ruleIntervalsList.Count; k++)
            {
                float highLimit;
                float lowLimit;

                RuleIntervals ruleInterval = ruleIntervalsList[k];
                // Low and high go in, and high and low come back out in that order, so the
                // argument order must stay as written.
                PowerQualityEngine.CalcLimitRatio(ruleInterval.LowLimit, ruleInterval.HighLimit, out highLimit, out lowLimit);
                limitRatioList.Add(new RuleHighLowLimits(lowLimit, highLimit));
                ruleTimePercentList.Add(ruleInterval.TimePercentLimit);
                ruleResList.Add(ComplianceResultEnum.Positive);
            }
        }

        /// <summary>
        /// Computes total and non-flagged availability as percentages of the expected interval
        /// count, each capped at 100, and lowers the running minimum in
        /// statisticRuleDataAvailableRes. It then downgrades each rule that is not already
        /// ExceptionGeneral. The whole method is skipped, leaving the percentages unchanged, when
        /// any reference-parameter sample was missing.
        /// </summary>
        private static void SetResultBaseOnDataExistance(double minDataAvailabilityPercent, int numOfDataIntervalsInAllTimeRange, double numOfIntervalsInFullDataCase, int numOfDataIntervalsNonFlaggedInAllTimeRange, int numOfNotExistingDataDueToRefPrm, List<ComplianceResultEnum> probMinHighStatus, ComplianceResultEnum binaryExistanceResultForISN, List<RuleIntervals> ruleIntervalsList, ref double dataAvailablePercent, ref double notFlagedAvailableDataPercent, ref double statisticRuleDataAvailableRes, ref List<ComplianceResultEnum> measurePrmResultList, ref List<ComplianceResultEnum> ruleResList)
        {
            if (0 < numOfNotExistingDataDueToRefPrm)
                return;

            // Example: 90 of 100 expected intervals gives 90, and 105 of 100 is capped to 100. A
            // zero expected count gives infinity, which is capped, or NaN for 0/0, which passes
            // the cap because NaN comparisons are false.
            dataAvailablePercent = ((double)numOfDataIntervalsInAllTimeRange / (double)numOfIntervalsInFullDataCase) * 100;
            if (100 < dataAvailablePercent)
                dataAvailablePercent = 100;

            if (dataAvailablePercent < statisticRuleDataAvailableRes)
                statisticRuleDataAvailableRes = dataAvailablePercent;

            notFlagedAvailableDataPercent = ((double)numOfDataIntervalsNonFlaggedInAllTimeRange / (double)numOfIntervalsInFullDataCase) * 100;
            if (100 < notFlagedAvailableDataPercent)
                notFlagedAvailableDataPercent = 100;

            // Only the first matching case applies, in this order: no data at all, no non-flagged
            // data, both percentages under the minimum, then a failing ISN existence result.
            for (int j = 0; j < ruleIntervalsList.Count; j++)
            {
                if (ruleResList[j] != ComplianceResultEnum.ExceptionGeneral)
                {
                    // ruleResList is merged through UpdateComplianceRuleOrParamResult, while
                    // measurePrmResultList is overwritten directly.
                    if (numOfDataIntervalsInAllTimeRange == 0)
                    {
                        probMinHighStatus[j] = ComplianceResultEnum.NegativeDueToDataInAvailability;
                        var tmpRes = ruleResList[j];
                        UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.NegativeDueToDataInAvailability, ref tmpRes, null);
                        ruleResList[j] = tmpRes;
                        measurePrmResultList[j] = ComplianceResultEnum.NegativeDueToDataInAvailability;
                    }
                    else if (numOfDataIntervalsNonFlaggedInAllTimeRange == 0)
                    {
                        var tmpRes = ruleResList[j];
                        measurePrmResultList[j] = ComplianceResultEnum.ValidDataInAvailability;
                        UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.ValidDataInAvailability, ref tmpRes, null);
                        ruleResList[j] = tmpRes;
                        probMinHighStatus[j] = ComplianceResultEnum.NegativeDueToDataInAvailability;
                    }
                    else if (notFlagedAvailableDataPercent < minDataAvailabilityPercent && dataAvailablePercent < minDataAvailabilityPercent)
                    {
                        var tmpRes = ruleResList[j];
                        UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.NegativeAvailabilityLessThenMin, ref tmpRes, null);
                        ruleResList[j] = tmpRes;
                        measurePrmResultList[j] = ComplianceResultEnum.NegativeAvailabilityLessThenMin;
                    }
                    else if (binaryExistanceResultForISN == ComplianceResultEnum.NegativeDueToDataInAvailability || binaryExistanceResultForISN == ComplianceResultEnum.NegativeAvailabilityLessThenMin)
                    {
                        var tmpRes = ruleResList[j];
                        UpdateRes.UpdateComplianceRuleOrParamResult(binaryExistanceResultForISN, ref tmpRes, null);
                        ruleResList[j] = tmpRes;
                        measurePrmResultList[j] = binaryExistanceResultForISN;
                    }
                }
            }
        }

        /// <summary>
        /// Pairs X and Y samples with equal start times after sorting each by time, and tests each
        /// Y value against polynomials evaluated at the matching X value. Valid pairs are counted
        /// in validDataNumList[0], the Y extremes of all matched pairs are tracked, and Y samples
        /// with no X sample at the same time add to numOfNotExistingDataDueToRefPrm.
        /// </summary>
        private static ComplianceResultEnum CheckValuesLimit(StatisticRuleAndParams statisticRuleAndParams, List<long> startTimeListOfX, List<float> historicalDataListNonFlaggedX, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeOfY, ref int numOfNotExistingDataDueToRefPrm, ref List<int> validDataNumList, ref float maxVal, ref float minVal)
        {
            ComplianceResultEnum complianceRuleAndParamRes = ComplianceResultEnum.Positive;

            int nonFlaggedXLen = historicalDataListNonFlaggedX.Count;
            List<long> startTimeListOfY = parameterDataAndTimeRangeOfY.StartTimeList;
            List<float> historicalDataListY = parameterDataAndTimeRangeOfY.HistoricalDataList;

            var srcYTimeData = new List<TimeAndData>();

            //data of Y param for compare
            for (int i = 0; i < startTimeListOfY.Count; i++)
            {
                srcYTimeData.Add(new TimeAndData(startTimeListOfY[i], historicalDataListY[i]));
            }

            //sort data of Y
            List<TimeAndData> sortedYTimeData = srcYTimeData.OrderBy(p => p.StartTimeTicks).ToList();

            var srcXTimeData = new List<TimeAndData>();

            //data of X param that needed validation
            for (int i = 0; i < startTimeListOfX.Count; i++)
            {
                // X times and values are paired by index, so the X value list must hold at least
                // as many entries as startTimeListOfX.
                srcXTimeData.Add(new TimeAndData(startTimeListOfX[i], historicalDataListNonFlaggedX[i]));
            }

            //sort data of X
            List<TimeAndData> sortedXTimeData = srcXTimeData.OrderBy(p => p.StartTimeTicks).ToList();

            // A forward-only merge walk: the X index never moves backward and stops at the last
            // element. X must hold at least one sample whenever Y does, or the first index read
            // fails. Example: X times [1, 2, 4] and Y times [2, 3, 4] match at 2 and 4, and Y time
            // 3 counts as missing.
            int startIndexX = 0;

            for (int i = 0; i < sortedYTimeData.Count; i++)
            {
                while (sortedXTimeData[startIndexX].StartTimeTicks < sortedYTimeData[i].StartTimeTicks && startIndexX < nonFlaggedXLen - 1)
                    startIndexX++;

                if (sortedYTimeData[i].StartTimeTicks == sortedXTimeData[startIndexX].StartTimeTicks)
                {
                    bool isValid = true;
                    // Rows are alternatives and the first fully satisfied row ends the search.
                    // Within a row, every polynomial constraint must hold. If there are no rows,
                    // isValid stays true and every matched pair counts as valid.
                    foreach (var relativeToPolynom in statisticRuleAndParams.PassSurfaceBetweenPolynoms)
                    {
                        if (relativeToPolynom.Count != statisticRuleAndParams.PolynomList.Count)
                            return ComplianceResultEnum.ExceptionPassFailListSizeIsDiffrentThanPolynomsInRule;

                        isValid = true;
                        for (int k = 0; k < relativeToPolynom.Count; k++)
                        {
                            Expression currExpression = statisticRuleAndParams.PolynomList[k];
                            var dict = new Dictionary<string, FloatingPoint>();
                            // The polynomial's variable "x" is replaced by the matched X value,
                            // and the real part of the result is compared with Y.
                            dict["x"] = sortedXTimeData[startIndexX].Data;

                            double yPolynomVal = MathNet.Symbolics.Evaluate.Evaluate(dict, currExpression).RealValue;

                            switch (relativeToPolynom[k])
                            {
                                // OutsidePolynom requires y >= p(x) and InsidePolynom requires y
                                // <= p(x). Example: p(x) = 2x with x = 3 gives 6, so y = 7 passes
                                // Outside and fails Inside.
                                case FENROBEX.PowerQuality.Enums.SurfaceRelativeToPolynomLimitEnum.OutsidePolynom:
                                    {
                                        if (yPolynomVal > sortedYTimeData[i].Data)
                                            isValid = false;

                                        break;
                                    }

                                case FENROBEX.PowerQuality.Enums.SurfaceRelativeToPolynomLimitEnum.InsidePolynom:
                                    {
                                        if (yPolynomVal < sortedYTimeData[i].Data)
                                            isValid = false;

                                        break;
                                    }
                            }

                            if (!isValid)
                                break;
                        }

                        if (isValid)
                            break;
                    }

                    if (isValid)
                        validDataNumList[0]++;

                    // The extremes cover every matched Y value, whether the pair was valid or not.
                    if (minVal > sortedYTimeData[i].Data)
                        minVal = sortedYTimeData[i].Data;

                    if (maxVal < sortedYTimeData[i].Data)
                        maxVal = sortedYTimeData[i].Data;
                }
                else
                    numOfNotExistingDataDueToRefPrm++;
            }

            return complianceRuleAndParamRes;
        }
    }
}
