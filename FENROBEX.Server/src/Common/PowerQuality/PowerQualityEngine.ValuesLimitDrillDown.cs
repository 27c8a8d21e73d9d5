/*
 * Checks one measurement parameter's samples against rule high/low limits as part of the power
 * quality compliance engine. Data is read through DataComposerManager and turned into parallel
 * lists of start ticks, end ticks and float values. CheckValuesLimit walks those lists and, where
 * samples fall outside the limits, fetches original-resolution data for those stretches or hands
 * them to a summary-database search. It counts valid samples through caller-supplied callbacks,
 * and min/max, interval totals and per-rule results reach the caller through ref and shared list
 * arguments. Smaller helpers shift a time range, filter events by overlap, pick sampling flags and
 * read a single latest value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.Common.PowerQuality.Data;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer;


namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Fetches original-calculation data for one parameter and builds start/end tick and value
        /// lists from it. Returns ComplianceHasDataProblem if anything throws, and Success
        /// otherwise, even when no values came back and the out argument is left null.
        /// </summary>
        private static ComplianceResultEnum GetDataAndTimeRange(FENROBEXLocalComponent comp, long startTimeTicks,
            long endTimeTicks, MeasurementParameterBase msrPrm,
            out ParameterDataAndTimeRange<float> parameterDataAndTimeRange, int whishedPoints)
        {
            // The data request takes a list of parameters, so the single parameter is wrapped in
            // one.
            List<MeasurementParameterBase> msrPrmList = new List<MeasurementParameterBase>();
            msrPrmList.Add(msrPrm);

            // Set before the try so the out argument is assigned on the exception path as well.
            parameterDataAndTimeRange = null;
            try
            {
                uint timeZoneId = comp.GetComponentTimeZoneID();

                #region

                GetBaseDataRecord getBaseDataRecord;
                // A positive point count asks for a reduced number of points and passes the
                // component's time zone. Zero or less asks for every stored sample with no time
                // zone.
                if (0 < whishedPoints)
                {
                    getBaseDataRecord = new GetBaseDataRecord(comp.CompGuid,
                        startTimeTicks,
                        endTimeTicks,
                        msrPrmList,
                        CalculationTypeEnum.Original,
                        whishedPoints: whishedPoints, timeZoneID: timeZoneId);
                }
                else
                {
                    getBaseDataRecord = new GetBaseDataRecord(comp.CompGuid,
                        startTimeTicks,
                        endTimeTicks,
                        msrPrmList,
                        CalculationTypeEnum.Original,
                        whishedPoints: 0, timeZoneID: null);
                }

                // Blocks on the asynchronous request through Result and keeps only the first item
                // of the returned tuple.
                BaseDataRecord baseDataRecord =
                    DataComposerManager.Instance.GetDataAsync(getBaseDataRecord).Result.Item1;

                #endregion

                List<float> valuesList = null;


                var startTicks = new List<long>();
                var endTicks = new List<long>();
                var valuestatuses = new List<DataValueStatus>();

                for (int j = 0; j < msrPrmList.Count; j++)
                {
                    MeasurementParameterAndValues measurementParameterAndValues;
                    // The result of TryGetValue is not checked. If the parameter is absent, the
                    // dereference on the next line throws, and the catch turns that into
                    // ComplianceHasDataProblem.
                    baseDataRecord.MeasurementContainer.TryGetValue(msrPrmList[j], out measurementParameterAndValues);

                    List<BaseValue> dataValues = measurementParameterAndValues.MeasurementValues;

                    // Recreated for each parameter, while the tick lists are not. This is
                    // consistent only because the list holds exactly one parameter.
                    valuesList = new List<float>();
                    if (dataValues != null)
                    {
                        for (int num = 0; num < dataValues.Count; num++)
                        {
                            BaseValue val = dataValues[num];
                            // A value whose type is neither REAL4 nor REAL8 keeps this
                            // float.MinValue marker, and no status is recorded for it.
                            float number = float.MinValue;
                            if (val.Type == FENROBEXType.REAL4)
                            {
                                BaseDataValue<float> valFloat = val as BaseDataValue<float>;
                                // Invalid samples become NaN so they stay in place and keep the
                                // value list aligned with the timestamps.
                                if (valFloat.Status == DataValueStatus.Invalid)
                                {
                                    number = float.NaN;
                                    valuestatuses.Add(DataValueStatus.Invalid);
                                }
                                else
                                {
                                    number = valFloat.Value;
                                    valuestatuses.Add(valFloat.Status);
                                }
                            }
                            else if (val.Type == FENROBEXType.REAL8)
                            {
                                BaseDataValue<double> valDouble = val as BaseDataValue<double>;
                                if (valDouble.Status == DataValueStatus.Invalid)
                                {
                                    number = float.NaN;
                                    valuestatuses.Add(DataValueStatus.Invalid);
                                }
                                else
                                {
                                    // Double values are narrowed to float, which can lose
                                    // precision or become infinity for magnitudes beyond float
                                    // range.
                                    number = (float) valDouble.Value;
                                    valuestatuses.Add(valDouble.Status);
                                }
                            }

                            // Each sample runs from its own timestamp to the next sample's
                            // timestamp. For example, timestamps t0, t1, t2 with a requested end E
                            // give the ranges [t0,t1], [t1,t2] and [t2,E].
                            startTicks.Add(baseDataRecord.DataTimeStamps[num].TicksTelroLor);
                            if (num < dataValues.Count - 1)
                            {
                                endTicks.Add(baseDataRecord.DataTimeStamps[num + 1].TicksTelroLor);
                            }
                            else
                            {
                                // The last sample has no successor, so the requested end of the
                                // range closes it.
                                endTicks.Add(endTimeTicks);
                            }

                            valuesList.Add(number);
                        }

                        // Only built when the record holds a value list, so a null value list
                        // leaves the out argument null.
                        parameterDataAndTimeRange =
                            new ParameterDataAndTimeRange<float>(startTicks, endTicks, valuesList);
                    }
                }
            }
            catch (Exception ex)
            {
                return ComplianceResultEnum.ComplianceHasDataProblem;
            }

            return ComplianceResultEnum.Success;
        }

        /// <summary>
        /// Decides two sampling flags from the sync interval and calculation base and returns
        /// numOfQuantities unchanged. The flags are exclusive, because useSampleFlag is only
        /// considered when useSingleSampleFlag is false.
        /// </summary>
        private static int GetSampleFlag(SyncInterval syncInterval, CalculationBase calcBase, bool isPolynomLimitRule,
            int numOfQuantities, bool isMsrPrmExistsInSummary,
            out bool useSingleSampleFlag, out bool useSampleFlag)
        {
            useSingleSampleFlag = false;
            // The ThirteenMinutes24 interval alone selects the single-sample mode.
            if (syncInterval.SyncIntervalEnum == IntervalSynchronized.ThirteenMinutes24)
            {
                useSingleSampleFlag = true;
            }

            useSampleFlag = false;
            if (!useSingleSampleFlag)
            {
                // For intervals over 60 seconds, a match needs the 600-second interval with the
                // 10-minute base or the 7200-second interval with the 2-hour base. For example, a
                // 600-second interval with the 2-hour base sets neither flag.
                if (syncInterval.TimeIntervalInSec > 60)
                {
                    if (calcBase == CalculationBase.ActualOverOne10MinuteDuration)
                    {
                        if (syncInterval.TimeIntervalInSec == 600)
                        {
                            useSampleFlag = true;
                        }
                    }
                    else if (calcBase == CalculationBase.ActualOverOne2HourDuration)
                    {
                        if (syncInterval.TimeIntervalInSec == 7200)
                        {
                            useSampleFlag = true;
                        }
                    }
                }
                else if (isMsrPrmExistsInSummary)
                {
                    // For intervals of 60 seconds or less, a match needs the parameter to be in
                    // the summary and the interval to fit the base: 3 s for the 3-second flicker
                    // base, 1 s for the one-second base, and 10 s for the 30-second flicker base.
                    switch (calcBase)
                    {
                        case CalculationBase.ActualOverOneShortFlickerPST3SecondDuration:
                            if (syncInterval.TimeIntervalInSec == 3)
                            {
                                useSampleFlag = true;
                            }

                            break;
                        case CalculationBase.ActualOverOneSecondDuration:
                            if (syncInterval.TimeIntervalInSec == 1)
                            {
                                useSampleFlag = true;
                            }

                            break;
                        case CalculationBase.ActualOverOneShortFlicker30SecondDuration:
                            if (syncInterval.TimeIntervalInSec == 10)
                            {
                                useSampleFlag = true;
                            }

                            break;
                    }
                }
            }

            return numOfQuantities;
        }

        /// <summary>
        /// Moves both ends of a time range by the same offset taken from a configuration value. If
        /// the configuration is missing, not in Exists status, or not a long value, the range comes
        /// back unchanged.
        /// </summary>
        internal static void GetTimeAfterShift(ConfigurationParameterAndValue timeShiftConfig,
            PQZDateTime startDateTime, PQZDateTime endDateTime, out PQZDateTime startDateTimeAfterShift,
            out PQZDateTime endDateTimeAfterShift)
        {
            startDateTimeAfterShift = startDateTime;
            endDateTimeAfterShift = endDateTime;

            if (timeShiftConfig != null && timeShiftConfig.Status == PQZStatus.Exists &&
                timeShiftConfig.ConfigurationValue != null)
            {
                FENROBEXValue<long> lTimeShift = timeShiftConfig.ConfigurationValue as FENROBEXValue<long>;
                if (lTimeShift != null)
                {
                    // The stored long is used as a tick count for the span. A negative value moves
                    // the range earlier.
                    PQZTimeSpan ts = new PQZTimeSpan(lTimeShift.Value);

                    startDateTimeAfterShift = startDateTime + ts;
                    endDateTimeAfterShift = endDateTime + ts;
                }
            }
        }

        /// <summary>
        /// Reads the most recent value of one EnergyInfo parameter for a phase over the given
        /// range. Returns NaN when nothing could be read.
        /// </summary>
        private static float GetIlVal(FENROBEXLocalComponent comp, long startTimeTicks,
            long endTimeTicks, uint source, uint network, uint feeder, PhaseMeasurementEnum phaseEnum)
        {
            long startTimeTicksUpdated = startTimeTicks;
            long endTimeTicksUpdated = endTimeTicks;

            ParameterDataAndTimeRange<float> outDataAndTimeRange;

            uint sourceNEW;
            uint networkNEW;
            uint feederNEW;
            // Source, network and feeder are mapped using phase UP123 and the EnergyInfo group,
            // but the parameter built below carries the caller's phase.
            GetSourceNetworkFeeder(network, feeder, source, PhaseMeasurementEnum.UP123, Group.EnergyInfo, out sourceNEW,
                out networkNEW, out feederNEW);

            NetworkFeederMeasurementParameter msrPrm = new NetworkFeederMeasurementParameter(
                sourceNEW,
                networkNEW,
                feederNEW,
                phase: phaseEnum,
                group: Group.EnergyInfo,
                syncInterval: new SyncInterval(IntervalSynchronized.ThirteenMinutes24),
                calcBase: CalculationBase.ActualOverOneShortFlickerPST3SecondDuration,
                quantity: QuantityEnum.OneThird,
                avgType: AvgCalculationType.MinimumOfAggregate);


            // Zero wished points requests every stored sample. The returned status is not checked:
            // a failure leaves the out argument null, and that is handled just below.
            var getStatus = GetDataAndTimeRange(comp, startTimeTicksUpdated, endTimeTicksUpdated, msrPrm,
                out outDataAndTimeRange, 0);

            if (outDataAndTimeRange == null || outDataAndTimeRange.HistoricalDataList.Count == 0)
            {
                return float.NaN;
            }
            else
            {
                // The last element is the latest sample. It can still be NaN for an invalid sample
                // or float.MinValue for a non-real type.
                return outDataAndTimeRange.HistoricalDataList.Last<float>();
            }
        }

        /// <summary>
        /// Appends to eventListForTimeRange every event that overlaps the range. It relies on
        /// PQEventList being ordered by start time, because it stops at the first event starting
        /// after the range end.
        /// </summary>
        private static void FilterPQEventsByTimeRange(List<PQEvent> PQEventList, List<PQEvent> eventListForTimeRange,
            PQZDateTime startDateTime, PQZDateTime endDateTime)
        {
            foreach (PQEvent e in PQEventList)
            {
                // The comparisons are strict, so an event that only touches a boundary is not
                // added. With range [10,20], an event [5,12] is added, while [20,25] is neither
                // added nor ends the loop.
                if (e.StartTime < endDateTime && startDateTime < e.EndTime)
                {
                    eventListForTimeRange.Add(e);
                }
                else if (endDateTime < e.StartTime)
                {
                    // Every later event starts even later, so scanning further cannot find more
                    // overlaps.
                    break;
                }
            }
        }

        /// <summary>
        /// Evaluates one time range of samples against the limits and updates the caller's
        /// valid-sample counts, min/max, interval totals and rule results. There are three paths:
        /// count everything at face value, drill into original data around runs of out-of-limit
        /// samples, or, when the parameter is in the summary, pass out-of-limit stretches to
        /// SearchPrmInSummaryDBAndUpdateValidity. The MIN and MAX lists must have the same length
        /// and line up with the start/end tick lists.
        /// </summary>
        private static ComplianceResultEnum CheckValuesLimit(FENROBEXLocalComponent comp,
            MeasurementParameterBase curMsrPrm, long startTimeTicks,
            long endTimeTicks, bool isNeedToSearchHighResInCaseOfFails, string complianceType, bool isLastTimeRange,
            StatisticRuleAndParams statisticRule, ComplianceParam complianceParam,
            uint networkNum, uint feederNum, uint source, bool isFlagedEventExistInCurTimeRange,
            List<RuleHighLowLimits> limitList,
            List<RuleHighLowLimits> limitByTargetList,
            List<long> startTimeListNonFlagged, List<long> endTimeListNonFlagged,
            List<float> historicalDataListNonFlaggedMIN,
            List<float> historicalDataListNonFlaggedMAX,
            SyncInterval originalSyncInterval,
            bool isMsrPrmExistsInSummary, bool isFromClient,
            Func<List<RuleHighLowLimits>, List<RuleHighLowLimits>, List<int>, List<int>, float, float, short, bool>
                updateNumberOfValidSamples,
            Action<List<RuleHighLowLimits>, List<int>, List<int>, short> addNumberOfValidSamples,
            Func<List<RuleHighLowLimits>, List<RuleHighLowLimits>, float, float, bool> findIfOutsideTheLimits,
            ref float maxVal, ref float minVal, ref PQZTimeSpan binaryTimeSpan,
            ref int numOfDataIntervalsInAllTimeRange, ref int numOfDataIntervalsNonFlaggedInAllTimeRange,
            ref List<int> validDataNumList, List<int> validDataByTargetNumList,
            ref List<ComplianceResultEnum> ruleResList,
            CalculatedConfigIEEE519Individual calculatedConfigIEEE519)
        {
            // The MAX list sets the loop bound, so the MIN list and both tick lists must be at
            // least this long.
            int totalSamplesInCurTimeRange = historicalDataListNonFlaggedMAX.Count;
            bool isOutOfRange = false;
            // res is the scan position shared by all three paths below, and inRangeCount is the
            // length of the current run of out-of-limit samples.
            int res = 0;
            int inRangeCount = 0;
            PQZTimeSpan maxDurationOfBinary = FENROBEX.Data.Configurations.GlobalConfigurations.BINARY_MAXIMUM_DURATION;
            // A time difference counts as a real overlap or gap only when it is more than 0.6 of
            // the original sync interval. For example, a 3-second interval gives a threshold of
            // 1.8 seconds.
            double maxIntervalForTimeDiff = 0.6;

            // With no high-resolution search, every sample is counted once through the update
            // callback and only min/max is tracked.
            if (!isNeedToSearchHighResInCaseOfFails)
            {
                #region Count all samples

                while (res < totalSamplesInCurTimeRange)
                {
                    float valMax = historicalDataListNonFlaggedMAX[res];
                    float valMin = historicalDataListNonFlaggedMIN[res];

                    updateNumberOfValidSamples.Invoke(limitList, limitByTargetList, validDataNumList,
                        validDataByTargetNumList, valMax, valMin, 1);

                    if (minVal > valMin)
                    {
                        minVal = valMin;
                    }

                    if (maxVal < valMax)
                    {
                        maxVal = valMax;
                    }

                    res++;
                }

                #endregion

                return ComplianceResultEnum.Success;
            }

            #region Check if need to search in high resolution

            // The data was stored at a different sync interval than the original. Each stored
            // sample then stands for several original samples, and drilled values are not written
            // back into the lists.
            bool searchSamplesFromRootFolder = false;

            var originalSyncIntervalTicks =
                PQZTimeSpan.FromSeconds(originalSyncInterval.TimeIntervalInSec).TicksTelroLor;
            var maximumTicksDiffIntervalSampleForCompare = (float) (originalSyncIntervalTicks * maxIntervalForTimeDiff);

            var indexCounter = 0;
            if (curMsrPrm.SyncInterval.TimeIntervalInSec != originalSyncInterval.TimeIntervalInSec)
            {
                searchSamplesFromRootFolder = true;
            }

            int sampleRate = 1;

            // The number of original intervals per minute. For example, a 3-second interval gives
            // 20 and a 7-second interval gives about 8.57.
            double statsSyncIntervalsSkipCount = 60.0 / originalSyncInterval.TimeIntervalInSec;
            bool isCounterTheSameAsSkipCount = false;
            if (!searchSamplesFromRootFolder)
            {
                // Skipping is only allowed at the original interval, when that count is a whole
                // number and the range has no flagged event. With 3 seconds, the scan checks one
                // sample and credits the next 19 without checking them.
                if ((int) statsSyncIntervalsSkipCount == statsSyncIntervalsSkipCount &&
                    !isFlagedEventExistInCurTimeRange)
                {
                    isCounterTheSameAsSkipCount = true;
                    indexCounter = (int) statsSyncIntervalsSkipCount;
                }
            }
            else
            {
                // At a different interval, the truncated count becomes the weight of each stored
                // sample. For example, a 1-second original interval makes each in-limit stored
                // sample count as 60 valid samples.
                indexCounter = (int) statsSyncIntervalsSkipCount;
                sampleRate = indexCounter;
            }

            // Becomes false when a run has just been drilled, so the next skip is one sample
            // shorter to keep the per-minute stride aligned.
            bool noDrillDownSinceLastSkip = true;
            // The end tick of the last drilled sample. The next drill-down uses it to detect
            // overlap with the data already counted.
            long valueTicks = 0;

            // For parameters not in the summary, the loop alternates between scanning and drilling
            // into each pending run until a scan ends with no run pending.
            if (!isMsrPrmExistsInSummary)
            {
                do
                {
                    // A run is pending because the previous scan stopped on it. Its index range
                    // depends on why the scan stopped.
                    if (0 < inRangeCount)
                    {
                        #region Calculate start time ticks and end time ticks

                        int curIndex;
                        int lastIndex;
                        // The scan stopped on an out-of-limit sample (gap, duration cap or end of
                        // data), so res is the run's last sample. At the end of the data, res
                        // equals the count and is pulled back by one.
                        if (isOutOfRange)
                        {
                            if (totalSamplesInCurTimeRange == res)
                            {
                                res = res - 1;
                            }

                            curIndex = res - inRangeCount + 1;
                            lastIndex = res;
                        }
                        else
                        {
                            // The scan stopped on the first in-limit sample after the run, so the
                            // run ends just before res.
                            curIndex = res - inRangeCount;
                            lastIndex = res - 1;
                        }

                        // The drill-down covers the run from the start of its first sample to the
                        // end of its last.
                        long fromTimeTicks = startTimeListNonFlagged[curIndex];
                        long toTimeTicks = endTimeListNonFlagged[lastIndex];

                        #endregion

                        #region Get Original data samples

                        ComplianceResultEnum ret;
                        List<long> startTimeListDrillDown;
                        List<long> endTimeListDrillDown;
                        List<float> historicalDataListDrillDownMIN;
                        List<float> historicalDataListDrillDownMAX;
                        MeasurementParameterBase drillDownMsrPrm;

                        // Calls the overload that returns separate MIN and MAX lists, asking for
                        // Original data.
                        ret = GetDataAndTimeRange(comp, fromTimeTicks, toTimeTicks, curMsrPrm, isFromClient,
                            originalSyncInterval, isMsrPrmExistsInSummary, statisticRule.ComplianceLimitType,
                            networkNum, feederNum, source,
                            complianceParam.IsTakePrmAsItDefined, out startTimeListDrillDown,
                            out endTimeListDrillDown, out historicalDataListDrillDownMIN,
                            out historicalDataListDrillDownMAX, out drillDownMsrPrm,
                            CalculationTypeEnum.Original, null);

                        // On failure, every rule result takes the failure status, so the caller
                        // sees the same status for each limit.
                        if (ret != ComplianceResultEnum.Success)
                        {
                            for (int j = 0; j < limitList.Count; j++)
                            {
                                ruleResList[j] = ret;
                            }
                            return ret;
                        }

                        if (startTimeListDrillDown.Count == 0)
                        {
                            return ComplianceResultEnum.DataNotExists;
                        }

                        #endregion

                        #region Calculate binary time span

                        // Run durations add up in binaryTimeSpan across all calls. More than 23
                        // hours in total stops the evaluation.
                        PQZTimeSpan pqzTimeSpan = new PQZTimeSpan(toTimeTicks - fromTimeTicks);

                        binaryTimeSpan = binaryTimeSpan + pqzTimeSpan;

                        if (23 < binaryTimeSpan.TotalHours)
                        {
                            StringBuilder pqMessage = new StringBuilder();

                            pqMessage.Append(complianceType).Append("#")
                                .Append(fromTimeTicks).Append("#")
                                .Append(endTimeTicks).ToString();

                            return ComplianceResultEnum.DurationCalculationExceedMaximumValue;
                        }

                        #endregion

                        #region Skip a drill down sample that overlaps the previous sample

                        // kk is the first drilled index to use, and kff counts drilled samples
                        // dropped as overlapping or already counted.
                        int kff = 0;
                        int kk = 0;
                        if (0 < curIndex)
                        {
                            long maximumDifference = 0;

                            if (0 < startTimeListDrillDown.Count)
                            {
                                // The overlap is measured against the end of the previous
                                // drill-down, or against the end of the summary sample just before
                                // the run. For example, with a 1.8-second threshold, a 2-second
                                // overlap drops the first drilled sample.
                                if (startTimeListDrillDown.First() < valueTicks)
                                {
                                    maximumDifference = valueTicks - startTimeListDrillDown.First();
                                }
                                else if (startTimeListDrillDown.First() < endTimeListNonFlagged[curIndex - 1])
                                {
                                    maximumDifference = endTimeListNonFlagged[curIndex - 1] - startTimeListDrillDown.First();
                                }

                                if (maximumTicksDiffIntervalSampleForCompare < maximumDifference)
                                {
                                    ++curIndex;
                                    ++kk;
                                    ++kff;
                                }
                            }
                            else
                            {
                                PQZTimeSpan diffPQZTimeSpan =
                                    new PQZTimeSpan(toTimeTicks - fromTimeTicks);

                                if (1 < diffPQZTimeSpan.TotalMinutes)
                                {
                                    return ComplianceResultEnum.ComplianceHasDataProblem;
                                }
                            }
                        }

                        #endregion

                        // The number of original samples the run should expand to. For example, a
                        // 10-sample run at weight 1 expects 10.
                        int expectedSamplesCount = inRangeCount * sampleRate;

                        inRangeCount = 0;
                        // At the original interval, drilled values replace the run's values in
                        // place from curIndex on, with bounds checks. Each drilled sample is
                        // counted once.
                        if (!searchSamplesFromRootFolder)
                        {
                            int ii = curIndex;
                            while (kk < historicalDataListDrillDownMAX.Count)
                            {
                                if (ii < historicalDataListNonFlaggedMAX.Count)
                                {
                                    historicalDataListNonFlaggedMAX[ii] = historicalDataListDrillDownMAX[kk];
                                    historicalDataListNonFlaggedMIN[ii] = historicalDataListDrillDownMIN[kk];
                                }

                                var hda = historicalDataListDrillDownMAX[kk];
                                var hdli = historicalDataListDrillDownMIN[kk];
                                updateNumberOfValidSamples.Invoke(limitList, limitByTargetList, validDataNumList,
                                    validDataByTargetNumList, hda, hdli, 1);
                                kk++;
                                ii++;
                            }
                        }
                        else
                        {
                            // At a different interval, drilled samples are only counted, because
                            // their indexes do not match the stored lists.
                            while (kk < historicalDataListDrillDownMAX.Count)
                            {
                                var hda = historicalDataListDrillDownMAX[kk];
                                var hdli = historicalDataListDrillDownMIN[kk];
                                updateNumberOfValidSamples.Invoke(limitList, limitByTargetList, validDataNumList,
                                    validDataByTargetNumList, hda, hdli, 1);
                                kk++;
                            }
                        }

                        // When the run ended on an in-limit sample, that sample was already
                        // credited. If the last drilled sample reaches past its start by more than
                        // the threshold, one credit is taken back so the overlap is not counted
                        // twice.
                        if (kk == historicalDataListDrillDownMAX.Count && !isOutOfRange && 0 < startTimeListDrillDown.Count)
                        {
                            valueTicks = endTimeListDrillDown.Last();
                            if (startTimeListNonFlagged[res] < valueTicks)
                            {
                                if (maximumTicksDiffIntervalSampleForCompare <
                                    valueTicks -
                                    startTimeListNonFlagged[res])
                                {
                                    ++kff;
                                    addNumberOfValidSamples.Invoke(limitList, validDataNumList, validDataByTargetNumList,
                                        -1);
                                }
                            }
                        }

                        #region Calculate number of data intervals in time range

                        // More than two samples beyond the expected count adds the surplus, less
                        // dropped samples, to both interval totals. For example, 20 expected and
                        // 23 drilled with kff 0 adds 3.
                        if (expectedSamplesCount + 2 < historicalDataListDrillDownMAX.Count)
                        {
                            int tmpNumOfIntervals =
                                historicalDataListDrillDownMAX.Count - (expectedSamplesCount + kff);
                            numOfDataIntervalsInAllTimeRange =
                                numOfDataIntervalsInAllTimeRange + tmpNumOfIntervals;

                            numOfDataIntervalsNonFlaggedInAllTimeRange = numOfDataIntervalsNonFlaggedInAllTimeRange +
                                                                         tmpNumOfIntervals;

                            // More than 20 percent above expectation is treated as bad data. For
                            // example, 10 expected and 13 drilled returns
                            // ComplianceHasDataProblem.
                            if (expectedSamplesCount * 1.2 < historicalDataListDrillDownMAX.Count)
                            {
                                return ComplianceResultEnum.ComplianceHasDataProblem;
                            }
                        }

                        // A shortfall lowers both interval totals. For example, 10 expected, 8
                        // drilled and kff 0 subtracts 2.
                        if (startTimeListDrillDown.Count < expectedSamplesCount)
                        {
                            int min = expectedSamplesCount + kff - startTimeListDrillDown.Count;
                            numOfDataIntervalsInAllTimeRange = numOfDataIntervalsInAllTimeRange - min;
                            numOfDataIntervalsNonFlaggedInAllTimeRange = numOfDataIntervalsNonFlaggedInAllTimeRange -
                                                                         min;
                        }

                        #endregion

                        // Moves past the sample the scan stopped on. That is either the in-limit
                        // sample already counted or the run's last sample.
                        res = res + 1;
                    }

                    #region Scan samples until a run outside the limits has to be drilled down

                    // Scans forward, crediting in-limit samples at the current weight and growing
                    // the run on out-of-limit ones. It stops at the first in-limit sample after a
                    // run, at a gap inside a run, or when a long run reaches the binary duration
                    // cap.
                    while (res < totalSamplesInCurTimeRange)
                    {
                        float valMax = historicalDataListNonFlaggedMAX[res];
                        float valMin = historicalDataListNonFlaggedMIN[res];

                        isOutOfRange = findIfOutsideTheLimits(limitList, limitByTargetList, valMax, valMin);
                        if (!isOutOfRange)
                        {
                            addNumberOfValidSamples.Invoke(limitList, validDataNumList, validDataByTargetNumList,
                                (short) sampleRate);
                        }
                        else
                        {
                            inRangeCount++;
                        }

                        if (minVal > valMin)
                        {
                            minVal = valMin;
                        }

                        if (maxVal < valMax)
                        {
                            maxVal = valMax;
                        }

                        // Once a run has started, an in-limit sample ends it and hands control
                        // back to the drill-down at the top of the loop.
                        if (0 < inRangeCount)
                        {
                            if (!isOutOfRange)
                            {
                                noDrillDownSinceLastSkip = false;
                                break;
                            }

                            if (1 < inRangeCount)
                            {
                                // If a run sample does not start where the previous one ended and
                                // the gap is over the threshold, the current sample is left out of
                                // the run and res steps back so it is scanned again after the
                                // drill-down.
                                if (endTimeListNonFlagged[res - 1] != startTimeListNonFlagged[res])
                                {
                                    long gapTicks = Math.Abs(endTimeListNonFlagged[res - 1] -
                                                             startTimeListNonFlagged[res]);
                                    if (maximumTicksDiffIntervalSampleForCompare < gapTicks)
                                    {
                                        res--;
                                        inRangeCount--;
                                        break;
                                    }
                                }

                                // Runs longer than 100 samples are split once their span plus one
                                // interval reaches the maximum binary duration. This bounds each
                                // drill-down request.
                                if (100 < inRangeCount)
                                {
                                    long runTicks = endTimeListNonFlagged[res] -
                                                    startTimeListNonFlagged[res - inRangeCount + 1];
                                    if (maxDurationOfBinary.TicksTelroLor <= runTicks +
                                        PQZTimeSpan.FromSeconds(curMsrPrm.SyncInterval.TimeIntervalInSec)
                                            .TicksTelroLor)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        else if (isCounterTheSameAsSkipCount)
                        {
                            // Only reached on an in-limit sample with no run pending. The
                            // following samples up to the stride are credited without being
                            // checked. With a stride of 20, this is 19 samples normally and 18
                            // right after a drill-down.
                            short skipOffset = 1;
                            if (!noDrillDownSinceLastSkip)
                            {
                                skipOffset = 2;
                            }

                            res += indexCounter - skipOffset;
                            addNumberOfValidSamples.Invoke(limitList, validDataNumList, validDataByTargetNumList,
                                (short) (indexCounter - skipOffset));
                            noDrillDownSinceLastSkip = true;
                        }

                        // res can pass the end after a skip, which simply ends the scan.
                        res++;
                    }

                    #endregion
                } while (inRangeCount != 0);

                return ComplianceResultEnum.Success;
            }

            #endregion

            #region Calculate Non Flagged samples

            // Summary path: in-limit samples are credited at the current weight. The first
            // out-of-limit sample switches to the summary-database search for the rest of the
            // range.
            while (res < totalSamplesInCurTimeRange)
            {
                float valMax = historicalDataListNonFlaggedMAX[res];
                float valMin = historicalDataListNonFlaggedMIN[res];

                isOutOfRange = findIfOutsideTheLimits(limitList, limitByTargetList, valMax, valMin);
                if (!isOutOfRange)
                {
                    addNumberOfValidSamples.Invoke(limitList, validDataNumList, validDataByTargetNumList,
                        (short) sampleRate);

                    if (minVal > valMin)
                    {
                        minVal = valMin;
                    }

                    if (maxVal < valMax)
                    {
                        maxVal = valMax;
                    }

                    res++;
                    continue;
                }

                //If outside limits
                if (isOutOfRange)
                {
                    // The search range runs from the first out-of-limit sample to the end of the
                    // last sample in the range.
                    long fromTimeTicksTmp = startTimeListNonFlagged[res];

                    long toTimeTicksTmp = endTimeListNonFlagged.Last();

                    // For the last time range, the remaining samples are evaluated first. The
                    // search may then be narrowed or skipped if the percentages are already met.
                    if (isLastTimeRange)
                    {
                        long toTimeTicksSamllerNotInRange = 0;
                        // smallestResIndex keeps the first out-of-limit index, and
                        // smallestOutOfRangeIndex moves to the last sample for which the update
                        // callback returns false.
                        int smallestResIndex = res;
                        int smallestOutOfRangeIndex = res;

                        //Copy lists to tmp lists
                        var smallestOutOfRangeIndexes = new List<int>(limitList.Count);
                        // Counts for the remaining samples are kept in zero-initialised temporary
                        // lists, one entry per limit, so the committed counts stay unchanged
                        // unless the percentage check passes.
                        var smallestOutOfRangeByTargetIndexes = new List<int>(limitList.Count);

                        for (int j = 0; j < limitList.Count; j++)
                        {
                            smallestOutOfRangeIndexes.Add(0);
                            smallestOutOfRangeByTargetIndexes.Add(0);
                        }

                        while (res < totalSamplesInCurTimeRange)
                        {
                            valMax = historicalDataListNonFlaggedMAX[res];
                            valMin = historicalDataListNonFlaggedMIN[res];

                            // Each sample for which the callback returns false moves the recorded
                            // end tick to that sample's end. That end bounds the database search
                            // below.
                            if (
                                !updateNumberOfValidSamples.Invoke(limitList, limitByTargetList,
                                    smallestOutOfRangeIndexes, smallestOutOfRangeByTargetIndexes, valMax, valMin,
                                    (short) sampleRate))
                            {
                                toTimeTicksSamllerNotInRange = endTimeListNonFlagged[res];

                                smallestOutOfRangeIndex = res;
                            }

                            if (minVal > valMin)
                            {
                                minVal = valMin;
                            }

                            if (maxVal < valMax)
                            {
                                maxVal = valMax;
                            }

                            res++;
                        }

                        // The search runs only when some limit misses its percentage and the
                        // recorded end is not the range's last end tick.
                        if (!UpdateValidIfMoreThenPercentage(limitList, limitByTargetList,
                                numOfDataIntervalsNonFlaggedInAllTimeRange, validDataNumList,
                                validDataByTargetNumList,
                                smallestOutOfRangeIndexes, smallestOutOfRangeByTargetIndexes) &&
                            endTimeListNonFlagged.Last() != toTimeTicksSamllerNotInRange)
                        {
                            ComplianceResultEnum retSerach = SearchPrmInSummaryDBAndUpdateValidity(comp,
                                curMsrPrm, fromTimeTicksTmp,
                                toTimeTicksSamllerNotInRange, statisticRule, complianceParam, networkNum,
                                feederNum,
                                source, limitList, limitByTargetList, smallestResIndex,
                                smallestOutOfRangeIndex,
                                endTimeListNonFlagged,
                                searchSamplesFromRootFolder, maximumTicksDiffIntervalSampleForCompare,
                                historicalDataListNonFlaggedMIN, historicalDataListNonFlaggedMAX,
                                originalSyncInterval,
                                isMsrPrmExistsInSummary, isFromClient, sampleRate,
                                updateNumberOfValidSamples, addNumberOfValidSamples, findIfOutsideTheLimits,
                                ref maxVal, ref minVal, ref numOfDataIntervalsInAllTimeRange,
                                ref numOfDataIntervalsNonFlaggedInAllTimeRange,
                                ref validDataNumList,
                                validDataByTargetNumList, ref ruleResList, calculatedConfigIEEE519);

                            if (retSerach != ComplianceResultEnum.Success)
                            {
                                return retSerach;
                            }

                            // Samples after the recorded end are credited as valid by duration.
                            // For example, 30 seconds left at a 3-second original interval adds 10
                            // to each count.
                            var currTimeDiff =
                                PQZTimeSpan.FromPQZTicks(toTimeTicksTmp - toTimeTicksSamllerNotInRange);
                            int diffPQZSampleCount = (int) (currTimeDiff.TotalSeconds /
                                                            originalSyncInterval.TimeIntervalInSec);

                            for (int j = 0; j < limitList.Count; j++)
                            {
                                validDataNumList[j] += diffPQZSampleCount;
                                if (validDataByTargetNumList != null)
                                {
                                    validDataByTargetNumList[j] += diffPQZSampleCount;
                                }
                            }
                        }

                        // The last range is fully handled here, so the loop ends and Success is
                        // returned.
                        break;
                    }

                    // For other ranges, the search result for everything from the first
                    // out-of-limit sample to the end decides this call's status.
                    return SearchPrmInSummaryDBAndUpdateValidity(comp, curMsrPrm, fromTimeTicksTmp,
                        toTimeTicksTmp, statisticRule, complianceParam, networkNum, feederNum, source, limitList,
                        limitByTargetList, res,
                        endTimeListNonFlagged.Count - 1, endTimeListNonFlagged,
                        searchSamplesFromRootFolder, maximumTicksDiffIntervalSampleForCompare,
                        historicalDataListNonFlaggedMIN, historicalDataListNonFlaggedMAX,
                        originalSyncInterval,
                        isMsrPrmExistsInSummary, isFromClient, sampleRate,
                        updateNumberOfValidSamples, addNumberOfValidSamples, findIfOutsideTheLimits,
                        ref maxVal, ref minVal, ref numOfDataIntervalsInAllTimeRange,
                        ref numOfDataIntervalsNonFlaggedInAllTimeRange,
                        ref validDataNumList,
                        validDataByTargetNumList, ref ruleResList, calculatedConfigIEEE519);
                }
            }

            #endregion

            return ComplianceResultEnum.Success;
        }

        /// <summary>
        /// Adds the committed counts to temporary per-limit counts and commits them only if every
        /// limit, and every target limit when present, reaches its percentage of non-flagged
        /// intervals. Returns false at the first limit that falls short, leaving validDataNumList
        /// unchanged.
        /// </summary>
        private static bool UpdateValidIfMoreThenPercentage(
            List<RuleHighLowLimits> limitList, List<RuleHighLowLimits> limitByTargetList,
            int numOfDataIntervalsNonFlaggedInAllTimeRange, List<int> validDataNumList,
            List<int> validDataByTargetNumList, List<int> validDataNumTmpList, List<int> validDataByTargetNumTmpList)
        {
            //Calculate if outside percentage range
            for (int i = 0; i < limitList.Count; i++)
            {
                // The temporary list is changed in place. After a false return it may already hold
                // merged sums for the limits checked so far.
                validDataNumTmpList[i] += validDataNumList[i];

                // For example, 90 valid out of 100 intervals is 90 percent, which fails a limit of
                // 95. A zero interval total gives infinity or NaN, and neither compares below the
                // limit.
                if ((float) validDataNumTmpList[i] / (float) numOfDataIntervalsNonFlaggedInAllTimeRange * 100
                    < limitList[i].PercentageLimit)
                {
                    return false;
                }

                if (limitByTargetList != null)
                {
                    validDataByTargetNumTmpList[i] += validDataByTargetNumList[i];

                    // Target counts are compared against the same limitList entry's
                    // PercentageLimit.
                    if ((float) validDataByTargetNumTmpList[i] /
                        (float) numOfDataIntervalsNonFlaggedInAllTimeRange * 100 <
                        limitList[i].PercentageLimit)
                    {
                        return false;
                    }
                }
            }

            // Reached only when all limits pass. The merged temporary counts become the committed
            // counts.
            for (int j = 0; j < limitList.Count; j++)
            {
                validDataNumList[j] = validDataNumTmpList[j];
                if (limitByTargetList != null)
                {
                    validDataByTargetNumList[j] = validDataByTargetNumTmpList[j];
                }
            }

            return true;
        }
    }
}
