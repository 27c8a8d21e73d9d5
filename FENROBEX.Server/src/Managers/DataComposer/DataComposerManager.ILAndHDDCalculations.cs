/*
 * Calculations used by the data composer to build derived series from measurement records. The
 * single-record helpers find the billing interval that holds a record's largest valid value, and
 * average the first value of each parameter. The series helpers pad a time series with NotValid
 * slots out to requested bounds. They also roll a yearly average forward one sample at a time, and
 * turn hrms samples into HDD percentages against the load current in force at each sample. Series
 * pass as parallel start-time, end-time and value lists that must stay index-aligned. Invalid data
 * is kept as NotValid entries rather than dropped, so positions never shift. The methods share no
 * fields and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Synchronize;
using FENROBEX.Data.Triggers;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using TelroLor;
using System.Linq;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// Returns false, with both times left at tick zero, when the first parameter has no usable
        /// data or every value is NotValid. Otherwise the interval of the largest valid value runs
        /// from its record timestamp for one billing interval.
        /// </summary>
        private bool FindTimeOfMaxDemandValue(BaseDataRecord record, EnergyIntervalEnum billingInterval, out PQZDateTime startTimeMAxDemand, out PQZDateTime endTimeMaxDemand)
        {
            startTimeMAxDemand = new PQZDateTime(0);
            endTimeMaxDemand = new PQZDateTime(0);
            // Only the first parameter of the record is examined, and First throws on an empty
            // container, so the record must hold at least one parameter.
            var powerParam = record.MeasurementContainer.GetAllMeasurementsParameterAndValues().First();
            if (powerParam.Status != PQZStatus.DataExists && powerParam.Status != PQZStatus.DataWithHoles)
            {
                return false;
            }

            int maxIndex = -1;
            float max = float.MinValue;
            for (int i = 0; i < powerParam.MeasurementValues.Count; i++)
            {
                var item = powerParam.MeasurementValues[i] as BaseDataValue<float>;
                // The strict comparison keeps the earliest index when the maximum repeats, and a
                // NaN value never compares greater, so it is never picked. Example: values 3, 7, 7
                // select index 1.
                if (item.Status != DataValueStatus.NotValid && item.Value > max)
                {
                    max = (float)item.Value;
                    maxIndex = i;
                }
            }
            if (maxIndex == -1)
                return false;

            // Values and DataTimeStamps are index-aligned, so the winning value index selects its
            // start timestamp.
            startTimeMAxDemand = record.DataTimeStamps[maxIndex];

            // GetIntervalDuration receives the start ticks as well as the interval kind, and its
            // tick result is added to the start to form the end.
            var intervalDurationInTicks = GetIntervalDuration(billingInterval, startTimeMAxDemand.TicksTelroLor);
            endTimeMaxDemand = new PQZDateTime(startTimeMAxDemand.TicksTelroLor + intervalDurationInTicks);
            return true;
        }



        /// <summary>
        /// Averages the first value of each parameter in the record. With calcType Avg, any missing
        /// or NotValid parameter makes the whole result invalid; with any other type such
        /// parameters are skipped and the rest are averaged. Example: values 2, 4 and one invalid
        /// give false under Avg and 3 otherwise.
        /// </summary>
        private bool CalcAvgRMSValue(BaseDataRecord record, ILCalcTypeEnum calcType, out double finalRmsValue)
        {
            finalRmsValue = 0.0;
            bool isFinalRMSValueValid = true;
            int numberOfExsitingParamters = 0;
            double sumOfAllValues = 0.0;


            foreach (var measurementParameterAndValue in record.MeasurementContainer.GetAllMeasurementsParameterAndValues())
            {
                if (measurementParameterAndValue.Status == PQZStatus.DataMissingInRangeWhereParameterExists)
                {
                    if (calcType != ILCalcTypeEnum.Avg)// the whole record is invalid, no need to continue calcing the rest of the values.
                        continue;
                    isFinalRMSValueValid = false;
                    break;
                }
                BaseDataValue<float> baseDataValue = measurementParameterAndValue.MeasurementValues.First() as BaseDataValue<float>;
                if (baseDataValue.Status == DataValueStatus.NotValid)
                {
                    if (calcType != ILCalcTypeEnum.Avg)// the whole record is invalid, no need to continue calcing the rest of the values.
                        continue;
                    isFinalRMSValueValid = false;
                    break;
                }
                sumOfAllValues += baseDataValue.Value;
                numberOfExsitingParamters++;
            }
            // False also covers the case where every parameter was skipped, which avoids dividing
            // by zero; finalRmsValue then stays 0.
            if (!isFinalRMSValueValid || numberOfExsitingParamters == 0)
            {
                return false;
            }
            finalRmsValue = sumOfAllValues / numberOfExsitingParamters;
            return true;
        }




        /// <summary>
        /// Surrounds a series with NotValid zero slots of length duration. Leading slots run from
        /// startTimeFromDB to the first sample start, and trailing slots run from the last sample
        /// end to endTimeFromDB. Both time lists must be non-empty and duration positive for the
        /// loops to end.
        /// </summary>
        private static void PadWithHoles(Int64 startTimeFromDB, Int64 endTimeFromDB, List<BaseValue> baseParamData, List<long> baseParamStartTime, List<long> baseParamEndTime, PQZTimeSpan duration,
            out List<Int64> startTimeWithPadding, out List<Int64> endTimeWithPadding, out List<BaseValue> dataWithPadding)
        {
            startTimeWithPadding = new List<long>();
            endTimeWithPadding = new List<long>();
            dataWithPadding = new List<BaseValue>();

            List<Int64> firstPaddingStartTime = new List<long>();
            List<Int64> firstPaddingEndTime = new List<long>();
            List<BaseDataValue<double>> firstPaddingData = new List<BaseDataValue<double>>();

            Int64 currentTime = startTimeFromDB;
            Int64 firstTime = baseParamStartTime.First();
            Int64 durationInTicks = duration.TicksTelroLor;
            // Slots step from the requested start and are not trimmed, so the last leading slot
            // can overlap the first sample. Example: start 0, first sample at 25 and duration 10
            // give slots 0-10, 10-20 and 20-30. No slot is added when the start is already at or
            // after the first sample.
            while (currentTime < firstTime)
            {
                firstPaddingStartTime.Add(currentTime);
                currentTime += durationInTicks;
                firstPaddingEndTime.Add(currentTime);
                firstPaddingData.Add(new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.NotValid));
            }
            List<Int64> endPaddingStartTime = new List<long>();
            List<Int64> endPaddingEndTime = new List<long>();
            List<BaseDataValue<double>> endPaddingData = new List<BaseDataValue<double>>();
            // Trailing padding begins at the end of the last sample, not its start, so it
            // continues without a gap.
            currentTime = baseParamEndTime.Last();
            while (currentTime < endTimeFromDB)
            {
                endPaddingStartTime.Add(currentTime);
                currentTime += durationInTicks;
                endPaddingEndTime.Add(currentTime);
                endPaddingData.Add(new BaseDataValue<double>(0, FENROBEXType.REAL8, DataValueStatus.NotValid));
            }

            // Leading padding, original data and trailing padding are appended in the same order
            // to all three lists, which keeps them index-aligned.
            startTimeWithPadding.AddRange(firstPaddingStartTime);
            startTimeWithPadding.AddRange(baseParamStartTime);
            startTimeWithPadding.AddRange(endPaddingStartTime);

            endTimeWithPadding.AddRange(firstPaddingEndTime);
            endTimeWithPadding.AddRange(baseParamEndTime);
            endTimeWithPadding.AddRange(endPaddingEndTime);

            dataWithPadding.AddRange(firstPaddingData);
            dataWithPadding.AddRange(baseParamData);
            dataWithPadding.AddRange(endPaddingData);
        }
        /// <summary>
        /// Produces one value per entry of middleStartTime: a yearly average moved forward one
        /// sample per entry, then NotValid zeros for entries at or after lastRelavantTimeWithData.
        /// Each sample weighs windowDuration seconds. A window is Real once its valid duration
        /// reaches 365 days, and Virtual below that.
        /// </summary>
        private static void CreateIL1YaerAVGDataWithSlidingWindow(List<long> baseParamStartTime, List<Int64> baseParamEndTime, List<BaseValue> baseParamData,
            Int64 windowDuration, List<Int64> middleStartTime, long lastRelavantTimeWithData,
            out List<BaseValue> middleDataList)
        {
            middleDataList = new List<BaseValue>();
            PQZTimeSpan windowDurationInSec = new PQZTimeSpan(windowDuration);
            // windowDuration in ticks is converted to seconds; this is the weight each sample adds
            // to or removes from the valid duration.
            double avgIntervalValue = windowDurationInSec.TotalSeconds;
            windowDurationInSec = PQZTimeSpan.FromDays(365);
            double yearDurationInSec = windowDurationInSec.TotalSeconds;

            int startTimeParamIndex = 0;
            int middleTimeParamIndex = 0;
            SyncValue yearlyWindowBaseValue = new SyncValue(new List<SyncAction> { SyncAction.Avg }, yearDurationInSec);
            Int64 intervalEnd = middleStartTime[middleTimeParamIndex] + windowDuration;
            // Seeds the window with every sample starting before the end of the first middle
            // interval, letting SyncValue supply the initial average, number of values and valid
            // duration.
            while (startTimeParamIndex < baseParamStartTime.Count && baseParamStartTime[startTimeParamIndex] < intervalEnd)
            {
                yearlyWindowBaseValue.UpdateValue(baseParamData[startTimeParamIndex], avgIntervalValue, 0, 0);
                startTimeParamIndex++;
            }
            middleTimeParamIndex++;

            BaseDataValue<double> oldRMSAVGTotalValue = yearlyWindowBaseValue.FinalValue(SyncAction.Avg) as BaseDataValue<double>;
            int numOfValidValuesInWindow = yearlyWindowBaseValue.NumOfValues;
            double durationOfValidValues = yearlyWindowBaseValue.DurationInSeconds;
            middleDataList.Add(oldRMSAVGTotalValue);

            while (middleTimeParamIndex < middleStartTime.Count && middleStartTime[middleTimeParamIndex] < lastRelavantTimeWithData)
            {
                // The incoming sample is at startTimeParamIndex and the outgoing one at
                // middleTimeParamIndex - 1 of the same base list, so base samples and middle times
                // are treated as sharing indexes. Every base value must be a
                // BaseDataValue<double>.
                BaseDataValue<double> newValue = baseParamData[startTimeParamIndex] as BaseDataValue<double>;

                double oldParamAvgValue = (oldRMSAVGTotalValue.Value);
                double remove2Value = ((baseParamData[middleTimeParamIndex - 1] as BaseDataValue<double>).Value);
                double add2Value = ((baseParamData[startTimeParamIndex] as BaseDataValue<double>).Value);
                DataValueStatus add2Status = newValue.Status;
                int numOfValidValuInWindow = numOfValidValuesInWindow;
                // The valid count follows the statuses of the previous result and the incoming
                // sample. After a NotValid result it resets to 0 for a NotValid sample and adds 1
                // for a valid one. After a Virtual result it adds 1 for a valid sample, and after
                // a Real result it drops 1 for a NotValid sample.
                if (oldRMSAVGTotalValue.Status == DataValueStatus.NotValid)
                {
                    if (add2Status == DataValueStatus.NotValid)
                    {
                        numOfValidValuInWindow = 0;
                    }
                    else
                    {
                        numOfValidValuInWindow += 1;
                    }
                }
                else if (oldRMSAVGTotalValue.Status == DataValueStatus.Virtual && add2Status != DataValueStatus.NotValid)
                {
                    numOfValidValuInWindow += 1;
                }
                else if (oldRMSAVGTotalValue.Status == DataValueStatus.Real && add2Status == DataValueStatus.NotValid)
                {
                    numOfValidValuInWindow -= 1;
                }

                double newParamValue;
                if (oldRMSAVGTotalValue.Status != DataValueStatus.NotValid)
                {
                    // Undoes the old mean, swaps the outgoing value for the incoming one and
                    // divides by the new count. Example: mean 5 over 4 values, remove 3, add 7,
                    // count unchanged gives (20 - 3 + 7) / 4 = 6.
                    newParamValue = ((oldParamAvgValue * numOfValidValuesInWindow) - (remove2Value) + (add2Value)) / (numOfValidValuInWindow);
                }
                else
                {
                    // After a NotValid result the incoming value restarts the average on its own.
                    newParamValue = add2Value;
                }
                DataValueStatus newStatus = DataValueStatus.Real;
                double addDurationValue = avgIntervalValue;
                double removeDurationValue = avgIntervalValue;
                if (add2Status == DataValueStatus.NotValid)
                {
                    addDurationValue = 0;
                }
                if (oldRMSAVGTotalValue.Status == DataValueStatus.NotValid)
                {
                    removeDurationValue = 0;
                }
                // Valid duration moves by one sample weight each way. The removal is skipped after
                // a NotValid result, and the addition is skipped for a NotValid sample. A total of
                // zero makes the result NotValid, and less than a year makes it Virtual.
                if (oldRMSAVGTotalValue.Status != DataValueStatus.NotValid || add2Status != DataValueStatus.NotValid)
                {
                    var newTotalDuration = durationOfValidValues - removeDurationValue + addDurationValue;
                    if (newTotalDuration == 0)
                    {
                        newStatus = DataValueStatus.NotValid;
                    }
                    else if (newTotalDuration < yearDurationInSec)
                    {
                        newStatus = DataValueStatus.Virtual;
                    }
                    durationOfValidValues = newTotalDuration;
                }
                BaseDataValue<double> newBaseParamValue;
                if (newStatus == DataValueStatus.NotValid)
                {
                    newBaseParamValue = new BaseDataValue<double>(0.0, FENROBEXType.REAL8, newStatus);
                }
                else
                {
                    newBaseParamValue = new BaseDataValue<double>(newParamValue, FENROBEXType.REAL8, newStatus);
                }
                startTimeParamIndex++;
                middleDataList.Add(newBaseParamValue);
                // The new result becomes the base for the next step, so its value and status carry
                // forward through the rest of the series.
                oldRMSAVGTotalValue = newBaseParamValue;
                numOfValidValuesInWindow = numOfValidValuInWindow;
                middleTimeParamIndex++;
            }

            // Filling the remaining entries keeps the output the same length as middleStartTime.
            while (middleTimeParamIndex < middleStartTime.Count)
            {
                BaseDataValue<double> newBaseParamValue = new BaseDataValue<double>(0.0, FENROBEXType.REAL8, DataValueStatus.NotValid);
                middleDataList.Add(newBaseParamValue);
                middleTimeParamIndex++;
            }
        }

        /// <summary>
        /// Builds the HDD parameter from hrms samples and adds the finished series to
        /// parmatersContainer. Each sample is divided by the load current in force at its start
        /// time, scaled to PERCENT_PARAM_MAX_VALUE and capped there. finalStartTimeList is indexed
        /// alongside the hrms values, and neededTimesForIL must be ordered by end time for the
        /// forward-only search.
        /// </summary>
        private static void CalcHDDSingleParam(StandardMeasurementParameter HddParamInResponse, MeasurementParameterAndValues hrmsData, List<long> finalStartTimeList,
            List<Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>> neededTimesForIL, MeasurementParameterAndValuesContainer parmatersContainer)
        {
            List<BaseValue> valuesToInsert = new List<BaseValue>();
            BaseDataValue<float> currILValue = null;
            Int64 timeOfCurrILValue = 0;
            int iLindex = 0;
            for (int i = 0; i < hrmsData.MeasurementValues.Count; i++)
            {
                DataValueStatus status = DataValueStatus.Real;
                float finalValue = float.NaN;
                BaseDataValue<float> hrmsDataValue = hrmsData.MeasurementValues[i] as BaseDataValue<float>;
                if (hrmsDataValue.Status == DataValueStatus.NotValid)//abnormal hrms value for calculation
                {
                    finalValue = 0;
                    status = DataValueStatus.NotValid;
                }
                else
                {
                    var startTimeValue = finalStartTimeList[i];
                    // A new load current value is looked up only once the sample start reaches the
                    // end of the current one. The forward scan then picks the first entry whose
                    // end time is still after the sample start.
                    if (startTimeValue >= timeOfCurrILValue)
                    {
                        // If the scan finds no entry ending after the sample, the entry at iLindex
                        // is kept even though it ends at or before the sample, so the next sample
                        // searches again. Example: entries ending at 100 and 200 and a sample at
                        // 150 move iLindex to 1.
                        if (iLindex < neededTimesForIL.Count)
                        {
                            timeOfCurrILValue = neededTimesForIL[iLindex].Item2.TicksTelroLor;
                            currILValue = neededTimesForIL[iLindex].Item3.First();//we already cut the right values from DB in the start function so index [0] is always the right one
                        }
                        for (int j = iLindex; j < neededTimesForIL.Count; j++)
                        {
                            if (startTimeValue < neededTimesForIL[j].Item2.TicksTelroLor)
                            {
                                iLindex = j;
                                timeOfCurrILValue = neededTimesForIL[j].Item2.TicksTelroLor;
                                currILValue = neededTimesForIL[j].Item3.First();
                                break;
                            }
                        }
                    }
                    // A sample for which no load current has been found yet, or whose load current
                    // is NotValid, is stored as a NotValid zero.
                    if (currILValue == null || currILValue.Status == DataValueStatus.NotValid)
                    {
                        finalValue = 0;
                        status = DataValueStatus.NotValid;
                    }
                    else
                    {
                        float ILValue = currILValue.Value;
                        float hrmsValue = hrmsDataValue.Value;
                        finalValue = float.NaN;
                        // Example: hrms 2 over load current 40 gives 0.05 of
                        // PERCENT_PARAM_MAX_VALUE. A NaN input with a non-zero load current leaves
                        // the value NaN, while a load current of 0 gives the maximum even when
                        // hrms is NaN.
                        if (!float.IsNaN(hrmsValue) && !float.IsNaN(ILValue) && ILValue != 0)
                        {
                            finalValue = (hrmsValue / ILValue) * PERCENT_PARAM_MAX_VALUE;
                            if (finalValue > PERCENT_PARAM_MAX_VALUE)
                                finalValue = PERCENT_PARAM_MAX_VALUE;
                        }
                        else if (ILValue == 0)// 0 in denominator results 100%
                        {
                            finalValue = PERCENT_PARAM_MAX_VALUE;
                        }
                        // The result is Virtual unless both the sample and the load current are
                        // Real.
                        if (hrmsDataValue.Status != DataValueStatus.Real || currILValue.Status != DataValueStatus.Real)
                        {
                            status = DataValueStatus.Virtual;
                        }
                    }


                }

                // One value is added per hrms sample, NotValid ones included, so the output stays
                // aligned with the input times.
                valuesToInsert.Add(new BaseDataValue<float>(finalValue, FENROBEXType.REAL4, status));
            }
            MeasurementParameterAndValues hddData = new MeasurementParameterAndValues(HddParamInResponse, valuesToInsert);
            parmatersContainer.Add(hddData);
        }
    }
}
