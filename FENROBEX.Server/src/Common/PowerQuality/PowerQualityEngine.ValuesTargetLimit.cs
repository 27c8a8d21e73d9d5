/*
 * Checks power-quality measurement values against per-rule limit pairs (a rule range and a target
 * range) and counts, for each rule, how many samples lie inside them. Before the check,
 * GetValuesForInnerRulesUsingMoreCriterion and GetValusForInnerRules turn rule statistics into
 * ratio pairs, time percents and one Success entry per rule. The Const, Nominal and AvgByTarget
 * methods then turn those into absolute low/high lists. CheckValuesTargetLimit walks the
 * non-flagged history rows with these lists. When high-resolution search is on, each run of
 * failing rows is requeried at the current parameter's sync interval, and the returned samples are
 * counted instead. Counters, min/max, accumulated binary duration and per-rule results reach the
 * caller through shared lists and ref arguments, so every list indexed per limit needs at least as
 * many entries as limitList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Components;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        #region Check based on values&target
        /// <summary>
        /// Check the values versus limits defined in the rules + limit by target in limits element
        /// </summary>
        private static ComplianceResultEnum CheckValuesTargetLimit(FENROBEXLocalComponent comp, MeasurementParameterBase curMsrPrm,
            long startTimeTicks, long endTimeTicks, bool isNeedToSearchHighResInCaseOfFails,
            string complianceType, StatisticRuleAndParams statisticRule,
            ComplianceParam complianceParam, uint networkNum, uint feederNum, uint source,
            bool isFlagedEventExistInCurTimeRange,
            List<long> startTimeListNonFlagged, List<long> endTimeListNonFlagged,
            List<int> validDataNumList, List<int> validDataByTargetNumList,
            List<RuleHighLowLimits> limitList, List<RuleHighLowLimits> limitByTargetList,
            List<float> historicalDataListNonFlaggedMIN, List<float> historicalDataListNonFlaggedMAX,
            SyncInterval originalSyncInterval, bool isMsrPrmExistsInSummary, bool isFromClient,
            ref float maxVal, ref float minVal, ref PQZTimeSpan binaryTimeSpan,
            ref int numOfDataIntervalsNonFlaggedInAllTimeRange, ref List<ComplianceResultEnum> ruleResList)
        {
            // curIndex is the scan position in the non-flagged history rows.
            // numOfRowsOutsideLimitsPerRule is the length of the current run of failing rows.
            // outsideTheLimit records whether the last scanned row failed, which decides below how
            // the run's index range is formed.
            int nonFlaggedListLen = historicalDataListNonFlaggedMAX.Count;
            bool outsideTheLimit = false;
            int curIndex = 0;
            int numOfRowsOutsideLimitsPerRule = 0;

            ComplianceResultEnum queryOK;
            // Caps how long a single run may grow before it is requeried on its own (see the check
            // with 100 rows below).
            PQZTimeSpan MAX_BINARY_DURATION = FENROBEX.Data.Configurations.GlobalConfigurations.BINARY_MAXIMUM_DURATION;

            // High-resolution path: rows that pass every limit are counted from history, and each
            // run of failing rows is replaced by a fresh query of the same time span.
            if (isNeedToSearchHighResInCaseOfFails)
            {
                // safety buffer: if the event is at the end of the sampling window set the end window to SAFETY_PERCENT of the sync interval.
                double SAFETY_PERCENT_for_flagged_time = 0.6;
                // Add safety buffer for no flagged times  ticks
                float END_TIME_WITH_SAFETY_BUFFER_NO_FLAGGED_ticks =
                    (float)(PQZTimeSpan.FromSeconds(curMsrPrm.SyncInterval.TimeIntervalInSec).TicksTelroLor * SAFETY_PERCENT_for_flagged_time);


                // check if interval changed in order to use all the data in the interval
                bool isToIntervalChangeInng = false;
                // A different interval means each history row stands for several samples at the
                // current parameter's interval, and requeried samples are counted without being
                // written back to history.
                if (curMsrPrm.SyncInterval.TimeIntervalInSec != originalSyncInterval.TimeIntervalInSec)
                {
                    isToIntervalChangeInng = true;
                }

                int numOfMinToRun = 0;
                int stepToRunInMinuteNum = 1;
                // Number of samples per minute at the current interval. For example, 10 s gives 6
                // and 7 s gives about 8.57.
                double PowerSignalStepNum = 60d / curMsrPrm.SyncInterval.TimeIntervalInSec;
                bool isRuns = false;

                // Row skipping (isRuns) is enabled only when the interval is unchanged, divides a
                // minute evenly, and no flagged event lies in the range.
                if (!isToIntervalChangeInng)
                {
                    if ((int)PowerSignalStepNum == PowerSignalStepNum && !isFlagedEventExistInCurTimeRange)
                    {
                        isRuns = true;
                        numOfMinToRun = (int)PowerSignalStepNum;
                    }
                }
                else
                {
                    // With a changed interval, each passing history row adds this many samples to
                    // the counts, and a run of n rows is expected to return n times this many
                    // samples.
                    numOfMinToRun = (int)PowerSignalStepNum;
                    stepToRunInMinuteNum = numOfMinToRun;
                }

                // shouldApplyNumOfMinToRun becomes false after a run ends at a passing row, which
                // shortens the next skip. queryEndTimeNonFlagged holds the end of the last requery
                // and is used for overlap checks.
                bool shouldApplyNumOfMinToRun = true;
                long queryEndTimeNonFlagged = 0;
                // Each pass first requeries the run found by the previous pass, if any, then scans
                // onward until a new run ends. The loop stops when a scan finishes without an open
                // run.
                do
                {
                    if (0 < numOfRowsOutsideLimitsPerRule)
                    {
                        int startIndex, endIndex;
                        // The scan stopped on a passing row at curIndex, so the run is the n rows
                        // just before it. Otherwise curIndex is the run's last failing row.
                        if (!outsideTheLimit)
                        {
                            startIndex = curIndex - numOfRowsOutsideLimitsPerRule;
                            endIndex = curIndex - 1;
                        }
                        else //outsideTheLimit = true, need to extend the query.
                        {
                            // The scan reached the end of the list with the run still open, so
                            // step back to the last real row.
                            if (curIndex == nonFlaggedListLen)
                            {
                                curIndex--;
                            }
                            startIndex = curIndex - numOfRowsOutsideLimitsPerRule + 1;
                            endIndex = curIndex;
                        }
                        long startTime = startTimeListNonFlagged[startIndex];
                        long endTime = endTimeListNonFlagged[endIndex];

                        MeasurementParameterBase unifiedMsrPrm;
                        List<long> timesRes;
                        List<long> endTimesRes;
                        List<float> valMAXRes;
                        List<float> valMINRes;

                        // Fetches the run's time span at the current parameter's sync interval,
                        // returning per-sample start/end times and min/max values.
                        queryOK = GetDataAndTimeRange(comp, startTime, endTime, curMsrPrm, isFromClient, curMsrPrm.SyncInterval, isMsrPrmExistsInSummary,
                            statisticRule.ComplianceLimitType,
                            networkNum, feederNum, source, complianceParam.IsTakePrmAsItDefined,
                            out timesRes, out endTimesRes, out valMINRes, out valMAXRes, out unifiedMsrPrm);



                        // A failed query marks every rule with the same result and stops the whole
                        // check.
                        if (queryOK != ComplianceResultEnum.Success)
                        {
                            for (int i = 0; i < limitList.Count; i++)
                            {
                                ruleResList[i] = queryOK;
                            }
                            return queryOK;
                        }


                        //checking for too long a duration for binary high-res
                        binaryTimeSpan += new PQZTimeSpan(endTime - startTime);
                        // Total requeried duration accumulates across all runs and calls sharing
                        // binaryTimeSpan. Beyond 23 hours the check aborts with an error carrying
                        // the compliance type and times.
                        if (23d < binaryTimeSpan.TotalHours)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(complianceType).Append("#").Append(startTime).Append("#").Append(endTimeTicks).ToString();
                            throw new ErrorException(PQZStatus.err_BFR_too_long_total_higher_res_duration, sb.ToString());
                        }

                        // dataRowsCount is the read position in the returned samples. Starting it
                        // at 1 skips the first sample.
                        int dataRowsCount = 0;
                        // safety buffer
                        if (0 < startIndex)
                        {
                            long timeDistance = 0;
                            // Measures how far the first returned sample reaches back into time
                            // already covered, either by the previous requery or by the preceding
                            // history row.
                            if (timesRes[0] < queryEndTimeNonFlagged)
                            {
                                timeDistance = queryEndTimeNonFlagged - timesRes[0];
                            }
                            else if (timesRes[0] < endTimeListNonFlagged[startIndex - 1])
                            {
                                timeDistance = endTimeListNonFlagged[startIndex - 1] - timesRes[0];
                            }

                            // An overlap of more than 0.6 of an interval means the first sample
                            // was already counted. It is skipped, and startIndex moves with it so
                            // returned sample k still lands on history row startIndex+k.
                            if (END_TIME_WITH_SAFETY_BUFFER_NO_FLAGGED_ticks < timeDistance)
                            {
                                startIndex++;
                                dataRowsCount++;
                            }
                        }

                        // Expected sample count for the run. For example, 2 failing rows at 6
                        // samples per row expect 12.
                        int processIndex = numOfRowsOutsideLimitsPerRule * stepToRunInMinuteNum;
                        //
                        //edge case - bad data dropped
                        //
                        if (processIndex + 2 < valMAXRes.Count)
                        {
                            // More than two extra samples are added to the interval total, less
                            // the expected count, any skipped sample, and one.
                            numOfDataIntervalsNonFlaggedInAllTimeRange += valMAXRes.Count - (processIndex + dataRowsCount + 1);

                            //
                            //we assume that 16.6% or more dropped values is not legitimate..
                            //
                            if (processIndex * 1.2 < valMAXRes.Count)
                            {
                                // For example, with 12 expected and 15 returned, 15 exceeds 12*1.2
                                // = 14.4, so the data is rejected. With 14 returned, counting
                                // continues.
                                return ComplianceResultEnum.BadQualityData;
                            }
                        }
                        //
                        // clean data drop
                        //
                        if (timesRes.Count < processIndex)
                        {
                            // Fewer samples than expected removes the shortfall from the total.
                            // For example, 12 expected, 10 returned and none skipped subtracts 2.
                            numOfDataIntervalsNonFlaggedInAllTimeRange -= processIndex + dataRowsCount - timesRes.Count;
                        }
                        //end edge case
                        //
                        //normal dataflow
                        //
                        numOfRowsOutsideLimitsPerRule = 0;
                        // Same interval: returned samples overwrite the run's history rows one to
                        // one, stopping at the end of the history list, and each sample is counted
                        // against every limit.
                        if (!isToIntervalChangeInng)
                        {
                            // A sample counts toward a rule's target tally only if it is also
                            // inside that rule's range, so a target count never exceeds its rule
                            // count here.
                            for (int i = startIndex; i < historicalDataListNonFlaggedMAX.Count && dataRowsCount < valMAXRes.Count; dataRowsCount++, i++)
                            {
                                historicalDataListNonFlaggedMAX[i] = valMAXRes[dataRowsCount];
                                historicalDataListNonFlaggedMIN[i] = valMINRes[dataRowsCount];
                                float curValMAX = historicalDataListNonFlaggedMAX[i];
                                float curValMIN = historicalDataListNonFlaggedMIN[i];

                                for (int lmt = 0; lmt < limitList.Count; lmt++)
                                {
                                    if (limitList[lmt].HighLimit >= curValMAX && curValMIN >= limitList[lmt].LowLimit)
                                    {
                                        validDataNumList[lmt]++;
                                        if (limitByTargetList[lmt].HighLimit >= curValMAX && curValMIN >= limitByTargetList[lmt].LowLimit)
                                        {
                                            validDataByTargetNumList[lmt]++;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Changed interval: returned samples are only counted, because they do
                            // not map one to one onto history rows.
                            for (int i = startIndex; dataRowsCount < valMAXRes.Count; dataRowsCount++, i++)
                            {
                                float curValMAX = valMAXRes[dataRowsCount];
                                float curValMIN = valMINRes[dataRowsCount];
                                for (int lmt = 0; lmt < limitList.Count; lmt++)
                                {
                                    if (limitList[lmt].HighLimit >= curValMAX && curValMIN >= limitList[lmt].LowLimit)
                                    {
                                        validDataNumList[lmt]++;
                                        if (limitByTargetList[lmt].HighLimit >= curValMAX && curValMIN >= limitByTargetList[lmt].LowLimit)
                                        {
                                            validDataByTargetNumList[lmt]++;
                                        }
                                    }
                                }
                            }
                        }

                        // safety buffer
                        if (dataRowsCount == valMAXRes.Count && !outsideTheLimit)
                        {
                            // Applies only when the run ended at a passing row and all samples
                            // were consumed. If the requery's end reaches more than 0.6 of an
                            // interval into that passing row, the row's earlier count is reduced
                            // by one for every limit.
                            queryEndTimeNonFlagged = endTimesRes.Last();
                            if (startTimeListNonFlagged[curIndex] < queryEndTimeNonFlagged &&
                                END_TIME_WITH_SAFETY_BUFFER_NO_FLAGGED_ticks < queryEndTimeNonFlagged - startTimeListNonFlagged[curIndex])
                            {
                                for (int i = 0; i < limitList.Count; i++)
                                {
                                    validDataNumList[i]--;
                                    validDataByTargetNumList[i]--;
                                }
                            }
                        }
                        // Moves past the row that ended the run: either the passing row already
                        // counted by the scan, or the run's last failing row just requeried.
                        curIndex++;
                    }

                    // Scans history rows. A row passes only if, for every limit, its max is at
                    // most High and its min at least Low, in both the rule range and the target
                    // range. The first failure stops checking further limits.
                    while (curIndex < nonFlaggedListLen)
                    {
                        //check the cur row for outside the limit
                        float curRowValMAX = historicalDataListNonFlaggedMAX[curIndex];
                        float curRowValMIN = historicalDataListNonFlaggedMIN[curIndex];

                        for (int i = 0; i < limitList.Count; ++i)
                        {
                            if (limitList[i].HighLimit >= curRowValMAX && curRowValMIN >= limitList[i].LowLimit) //data in the rule limit
                            {
                                if (limitByTargetList[i].HighLimit >= curRowValMAX && curRowValMIN >= limitByTargetList[i].LowLimit) //data in the target limit
                                {
                                    outsideTheLimit = false;
                                }
                                else //data in the rule limit, and outside the target limit
                                {
                                    outsideTheLimit = true;
                                    numOfRowsOutsideLimitsPerRule++;
                                    break;
                                }
                            }
                            else //else (row val outside the rule limit)
                            {
                                outsideTheLimit = true;
                                numOfRowsOutsideLimitsPerRule++;
                                break;
                            }
                        }

                        //inside the limits
                        if (!outsideTheLimit)
                        {
                            // A passing row adds its weight to both counts of every limit. The
                            // weight is 1 row, or the samples-per-minute figure when the interval
                            // changed.
                            for (int i = 0; i < limitList.Count; ++i)
                            {
                                validDataNumList[i] += stepToRunInMinuteNum;
                                validDataByTargetNumList[i] += stepToRunInMinuteNum;
                            }
                        }

                        // Min/max track history rows as scanned, including the row that ends a
                        // run. Requeried samples are not included.
                        if (minVal > curRowValMIN)
                        {
                            minVal = curRowValMIN;
                        }
                        if (maxVal < curRowValMAX)
                        {
                            maxVal = curRowValMAX;
                        }

                        // While a run is open, a passing row ends it. The run is then requeried on
                        // the next outer pass, starting from that passing row.
                        if (0 < numOfRowsOutsideLimitsPerRule)
                        {
                            if (!outsideTheLimit)
                            {
                                shouldApplyNumOfMinToRun = false;
                                break;
                            }


                            //
                            // calc the distance before runrule
                            //
                            if (1 < numOfRowsOutsideLimitsPerRule
                                && endTimeListNonFlagged[curIndex - 1] != startTimeListNonFlagged[curIndex])
                            {
                                // A time gap of more than 0.6 of an interval between this row and
                                // the previous one splits the run. The row is dropped from the run
                                // and scanned again after the requery.
                                long timeDistance = endTimeListNonFlagged[curIndex - 1] - startTimeListNonFlagged[curIndex];
                                timeDistance = Math.Abs(timeDistance);
                                if (END_TIME_WITH_SAFETY_BUFFER_NO_FLAGGED_ticks < timeDistance)
                                {
                                    //shift back
                                    curIndex--;
                                    numOfRowsOutsideLimitsPerRule--;
                                    break;
                                }
                            }
                            //
                            //end calc interval
                            //
                            //Bug 1954: Prevent the performance of the query to cover a too long period of time
                            if (100 < numOfRowsOutsideLimitsPerRule)
                            {
                                // Once a run exceeds 100 rows, it is closed at this row when its
                                // duration plus one interval reaches the maximum binary duration.
                                // For example, a run covering the maximum minus half an interval
                                // closes here.
                                long duration = endTimeListNonFlagged[curIndex] - startTimeListNonFlagged[curIndex - numOfRowsOutsideLimitsPerRule + 1];
                                if (MAX_BINARY_DURATION.TicksTelroLor <= duration + PQZTimeSpan.FromSeconds(curMsrPrm.SyncInterval.TimeIntervalInSec).TicksTelroLor)
                                {
                                    break;
                                }
                            }
                        }
                        else if (isRuns)
                        {
                            // With row skipping, a passing row outside any run jumps ahead and
                            // counts the skipped rows as valid without checking them. For example,
                            // 6 rows per minute advances 6 rows in total, or 5 right after a run
                            // ended at a passing row.
                            short minuteToReturn = 1;
                            // if the first row of the event wasn't outside 
                            if (!shouldApplyNumOfMinToRun)
                            {
                                minuteToReturn = 2;
                            }

                            // safety buffer
                            curIndex += (numOfMinToRun - minuteToReturn);

                            // The skipped rows are credited to every limit's rule and target
                            // counts alike.
                            for (int i = 0; i < limitList.Count; ++i)
                            {
                                validDataNumList[i] += numOfMinToRun - minuteToReturn;
                                validDataByTargetNumList[i] += numOfMinToRun - minuteToReturn;
                            }

                            shouldApplyNumOfMinToRun = true;
                        }

                        ++curIndex;
                    }
                } while (0 != numOfRowsOutsideLimitsPerRule);
            }
            else
            {
                // Without high-resolution search, every history row is counted against each limit
                // directly, and min/max cover all rows.
                for (int i = 0; i < nonFlaggedListLen; i++)
                {
                    float curValMAX = historicalDataListNonFlaggedMAX[i];
                    float curValMIN = historicalDataListNonFlaggedMIN[i];
                    for (int lmt = 0; lmt < limitList.Count; lmt++)
                    {
                        if (limitList[lmt].HighLimit >= curValMAX && curValMIN >= limitList[lmt].LowLimit)
                        {
                            validDataNumList[lmt]++;
                            if (limitByTargetList[lmt].HighLimit >= curValMAX && curValMIN >= limitByTargetList[lmt].LowLimit)
                            {
                                validDataByTargetNumList[lmt]++;
                            }
                        }
                    }

                    if (minVal > curValMIN)
                    {
                        minVal = curValMIN;
                    }
                    if (maxVal < curValMAX)
                    {
                        maxVal = curValMAX;
                    }
                }
            }

            // Runs ending early return a query failure or BadQualityData; otherwise the counts,
            // min/max and durations are left in the ref and list arguments.
            return ComplianceResultEnum.Success;
        }
        /// <summary>
        /// Fills the absolute rule and target limit lists from fixed rule values, one pair per
        /// rule, but only when the rule list is still empty, so repeated calls do not append
        /// duplicates.
        /// </summary>
        private static void CalculateLimitByTargetForConst(List<RuleIntervalsByTarget> ruleStatisticList, ref List<RuleHighLowLimits> finalLimitList, ref List<RuleHighLowLimits> finalLimitListByTarget)
        {
            if (finalLimitList.Count == 0)
            {
                for (int i = 0; i < ruleStatisticList.Count; ++i)
                {
                    finalLimitList.Add(new RuleHighLowLimits( ruleStatisticList[i].LowLimit, ruleStatisticList[i].HighLimit));
                    finalLimitListByTarget.Add(new RuleHighLowLimits( ruleStatisticList[i].LowLimitByTarget, ruleStatisticList[i].HighLimitByTarget));
                }
            }
        }
        /// <summary>
        /// Returns true as soon as any limit's rule range or target range excludes the row's
        /// max/min pair. Returns false for an empty limit list.
        /// </summary>
        private static bool FindIfOutsideTheLimitsByTarget(List<RuleHighLowLimits> limitList, List<RuleHighLowLimits> limitByTargetList,
            float curValMAX, float curValMIN)
        {
            bool outsideTheLimit = false;
            for (int i = 0; i < limitList.Count; i++)
            {
                if (limitList[i].HighLimit >= curValMAX && curValMIN >= limitList[i].LowLimit) //data in the rule limit
                {
                    if (limitByTargetList[i].HighLimit >= curValMAX && curValMIN >= limitByTargetList[i].LowLimit) //data in the target limit
                    {
                        outsideTheLimit = false;
                    }
                    else //data in the rule limit, and outside the target limit
                    {
                        outsideTheLimit = true;
                        break;
                    }
                }
                else //else (row val outside the rule limit)
                {
                    outsideTheLimit = true;
                    break;
                }
            }
            return outsideTheLimit;
        }
        /// <summary>
        /// Adds the same amount to both counts of every limit, without checking any values.
        /// </summary>
        private static void UpdateNumberOfValidByTargetSamples(List<RuleHighLowLimits> limitList, List<int> validDataNumList, List<int> validDataByTargetNumList, short addToValid)
        {
            for (int i = 0; i < limitList.Count; ++i)
            {
                validDataNumList[i] += addToValid;
                validDataByTargetNumList[i] += addToValid;
            }
        }
        /// <summary>
        /// Counts the row against every limit without stopping early. It returns true only when the
        /// row is inside the rule and target ranges of all limits, and true for an empty list.
        /// </summary>
        private static bool UpdateNumberOfValidByTargetSamples(List<RuleHighLowLimits> limitList, List<RuleHighLowLimits> limitByTargetList, List<int> validDataNumList, List<int> validDataByTargetNumList,
            float curValMAX, float curValMIN, short addToValid)
        {
            bool outsideTheLimit = true;
            for (int i = 0; i < limitList.Count; i++)
            {
                if (limitList[i].HighLimit >= curValMAX && curValMIN >= limitList[i].LowLimit) //data in the rule limit
                {
                    validDataNumList[i] += addToValid;
                    if (limitByTargetList[i].HighLimit >= curValMAX && curValMIN >= limitByTargetList[i].LowLimit) //data in the target limit
                    {
                        validDataByTargetNumList[i] += addToValid;
                    }
                    else //data in the rule limit, and outside the target limit
                    {
                        outsideTheLimit = false;
                    }
                }
                else
                {
                    outsideTheLimit = false;
                }
            }
            return outsideTheLimit;
        }
        /// <summary>
        /// Only when filtering is requested: selects the rule statistics matching the IEEE 519
        /// Isc/Il ratio, then rebuilds the ratio, time-percent and result lists from them.
        /// Otherwise nothing is changed.
        /// </summary>
        private static ComplianceResultEnum GetValuesForInnerRulesUsingMoreCriterion(List<MeasurementParameterBase> msrPrmList, int msrPrmNum,
            bool isNeedToFilterByMoreCriterion, Dictionary<ValRange, List<RuleStatistic>> ruleStatisticMap, List<RuleIntervalsByTarget> ruleIntervalsList,
            List<RuleHighLowLimits> limitRatioList, List<RuleHighLowLimits> limitRatioByTargetList, List<float> ruleTimePercentList, List<ComplianceResultEnum> ruleResList, CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            if (isNeedToFilterByMoreCriterion)
            {
                ruleIntervalsList.Clear();
                //get the current Ratios & calculate the limits
                List<RuleStatistic> tmpRuleList = null;
                if (calculatedConfigIEEE519 != null)
                {
                    float ilIscRatioVal = calculatedConfigIEEE519.IscIlRatioVal;
                    tmpRuleList = FindRuleByMoreCriterion(ruleStatisticMap, ilIscRatioVal);
                    if (tmpRuleList == null)
                    {
                        // No match for the ratio, or no IEEE 519 configuration, falls back to the
                        // first map entry. An empty map makes First throw.
                        tmpRuleList = ruleStatisticMap.First().Value;
                    }
                }
                else
                {
                    tmpRuleList = ruleStatisticMap.First().Value;
                }

                int count = tmpRuleList.Count;
                for (int i = 0; i < count; ++i)
                {
                    // Every selected statistic must carry target limits. The first one that does
                    // not returns FlickerRule, leaving ruleIntervalsList partly filled and the
                    // other lists unchanged.
                    RuleIntervalsByTarget tmpRuleIntervalsElem = tmpRuleList[i] as RuleIntervalsByTarget;
                    if (tmpRuleIntervalsElem == null)
                    {
                        return ComplianceResultEnum.FlickerRule;
                    }
                    ruleIntervalsList.Add(tmpRuleIntervalsElem);
                }

                GetValusForInnerRules(ruleIntervalsList, limitRatioList, limitRatioByTargetList, ruleTimePercentList, ruleResList);
            }

            return ComplianceResultEnum.Success;
        }
        /// <summary>
        /// Rebuilds four output lists from scratch, so each index matches the same rule in
        /// ruleIntervalsList and every rule starts with a Success result.
        /// </summary>
        private static void GetValusForInnerRules(List<RuleIntervalsByTarget> ruleIntervalsList, List<RuleHighLowLimits> limitRatioList,
            List<RuleHighLowLimits> limitRatioByTargetList, List<float> ruleTimePercentList, List<ComplianceResultEnum> ruleResList)
        {
            //get the current Ratios & calculate the limits
            limitRatioList.Clear();
            ruleTimePercentList.Clear();
            ruleResList.Clear();
            limitRatioByTargetList.Clear();
            for (int i = 0; i < ruleIntervalsList.Count; ++i)
            {
                RuleIntervalsByTarget ruleStats = ruleIntervalsList[i];

                float highRatioVal; float lowRatioVal;
                float highRatioValByTarget; float lowRatioValByTarget;
                // CalcLimitRatio takes low then high and returns high then low. The rule range and
                // the target range are converted separately.
                CalcLimitRatio(ruleStats.LowLimit, ruleStats.HighLimit, out highRatioVal, out lowRatioVal);
                CalcLimitRatio(ruleStats.LowLimitByTarget, ruleStats.HighLimitByTarget, out highRatioValByTarget, out lowRatioValByTarget);

                limitRatioList.Add(new RuleHighLowLimits(lowRatioVal, highRatioVal));
                limitRatioByTargetList.Add(new RuleHighLowLimits(lowRatioValByTarget, highRatioValByTarget));
                ruleTimePercentList.Add(ruleStats.TimePercentLimit);
                ruleResList.Add(ComplianceResultEnum.Success);
            }
        }
        #endregion

        #region Nominal
        /// <summary>
        /// Turns ratio limits into absolute limits around the nominal value configured for the
        /// parameter. The results are appended to the final lists, and nominalOrAvg is set to the
        /// nominal used.
        /// </summary>
        private static void CalculateLimitByTargetForNominal(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, short numOfMinToCalcAvg,
            List<RuleHighLowLimits> limitRatioList, List<RuleHighLowLimits> limitRatioByTargetList, MeasurementParameterBase curMsrPrm,
            ref List<RuleHighLowLimits> finalLimitList, ref List<RuleHighLowLimits> finalLimitByTargetList, ref List<ComplianceResultEnum> measurePrmResultList, ref List<ComplianceResultEnum> ruleResList, out float nominalOrAvg)
        {
            nominalOrAvg = Single.NaN;
            double nominal;
            // The nominal is read for the one-second window ending at endTimeTicks. curMsrPrm must
            // be a StandardMeasurementParameter, or the cast throws.
            if (!comp.TryGetNominalConfig((StandardMeasurementParameter)curMsrPrm, endTimeTicks - PQZTimeSpan.FromSeconds(1).TicksTelroLor, endTimeTicks, out nominal))
            {
                // Without a nominal, every rule is marked FlickerRule with a missing-nominal
                // result, and nominalOrAvg stays NaN. Both result lists need at least as many
                // entries as limitList.
                for (int i = 0; i < limitRatioList.Count; ++i)
                {
                    ruleResList[i] = ComplianceResultEnum.FlickerRule;
                    measurePrmResultList[i] = ComplianceResultEnum.MsrPrmMissingNominalConfigInClient;
                }
                return;
            }



            float nominalVal = (float)nominal;

            nominalOrAvg = nominalVal;

            float highLimit, lowLimit;
            float highLimitByTarget, lowLimitByTarget;
            // The limits are passed by ref, so C# requires them assigned first. CalcLimit
            // overwrites them for each rule before they are appended.
            highLimit = 0; lowLimit = 0;
            highLimitByTarget = 0; lowLimitByTarget = 0;
            // Appends one absolute rule pair and one absolute target pair per ratio pair, keeping
            // them index-aligned with the ratio lists.
            for (int i = 0; i < limitRatioList.Count; ++i)
            {
                //Calc the limits
                CalcLimit(limitRatioList[i].HighLimit, limitRatioList[i].LowLimit, nominalVal, ref highLimit, ref lowLimit);
                CalcLimit(limitRatioByTargetList[i].HighLimit, limitRatioByTargetList[i].LowLimit, nominalVal, ref highLimitByTarget, ref lowLimitByTarget);


                finalLimitList.Add(new RuleHighLowLimits(lowLimit, highLimit));
                finalLimitByTargetList.Add(new RuleHighLowLimits(lowLimitByTarget, highLimitByTarget));
            }
        }
        #endregion

        #region AvgByTarget


        /// <summary>
        /// Same as the nominal case, but the base is the average of data before startTimeTicks over
        /// numOfMinToCalcAvg minutes.
        /// </summary>
        private static void CalculateLimitForAvgByTarget(long startTimeTicks, short numOfMinToCalcAvg,
            List<RuleHighLowLimits> limitRatioList, List<RuleHighLowLimits> limitRatioListByTarget, MeasurementParameterBase curMsrPrm,
            ref List<RuleHighLowLimits> finalLimitList, ref List<RuleHighLowLimits> finalLimitListByTarget, ref List<ComplianceResultEnum> measurePrmResultList, ref List<ComplianceResultEnum> ruleResList, out float nominalOrAvg, out float avgVal)
        {
            avgVal = GetAvgDataBeforeStartTime(startTimeTicks, numOfMinToCalcAvg, curMsrPrm);
            nominalOrAvg = Single.NaN;
            // A value of -1 from the average lookup means no average. Every rule is then marked
            // FlickerRule with CalculationRule, nominalOrAvg stays NaN, and avgVal is returned as
            // -1.
            if (avgVal == -1)
            {
                for (int i = 0; i < limitRatioList.Count; ++i)
                {
                    ruleResList[i] = ComplianceResultEnum.FlickerRule;
                    measurePrmResultList[i] = ComplianceResultEnum.CalculationRule;
                }
                return;
            }
            nominalOrAvg = avgVal;

            float highLimit;
            float lowLimit;
            float highLimitByTarget;
            float lowLimitByTarget;
            highLimit = 0; lowLimit = 0;
            highLimitByTarget = 0; lowLimitByTarget = 0;
            // Each ratio pair is scaled around the average into absolute rule and target limits,
            // appended in rule order.
            for (int i = 0; i < limitRatioList.Count; ++i)
            {
                CalcLimit(limitRatioList[i].HighLimit, limitRatioList[i].LowLimit, avgVal, ref highLimit, ref lowLimit);
                CalcLimit(limitRatioListByTarget[i].HighLimit, limitRatioListByTarget[i].LowLimit, avgVal, ref highLimitByTarget, ref lowLimitByTarget);


                finalLimitList.Add(new RuleHighLowLimits(lowLimit, highLimit));
                finalLimitListByTarget.Add(new RuleHighLowLimits(lowLimitByTarget, highLimitByTarget));
            }
        }
        #endregion

    }
}
