/*
 * Prepares the per-detection state the event detection engine works from: the interval between
 * samples, the event duration and hysteresis limits in samples, the reference configuration or
 * nominal values, and the pre-event and reference data buffers. FindIntervalsBetweenDataSamples
 * derives the interval from the measurement's calculation base and, for cycle-based bases, from
 * the nominal frequency snapped to 50, 60 or 400. EventDurationFromTicksToNumOfSamples and
 * SuccessHysteresisFromTicksToNumOfSamples divide by that interval, so the interval must be set
 * before they run. Int64.MinValue in a duration field works as a "not yet computed" marker: each
 * of these methods only fills a field that still holds it. Reference value lists are cached on the
 * details object and later searched per time range to build the limits.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Common.EventDetectionModule;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Transient;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    /// <summary>
    /// Class of event detection engine
    /// </summary>
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// When the start detection's interval was derived from a nominal frequency, reads the
        /// nominal frequency again for the current range. If it changed, recomputes the sample
        /// interval, the event duration limits and the hysteresis in samples for both the start and
        /// the other detection. Each field is first reset to Int64.MinValue because the helper
        /// methods called here only recompute a field that holds that marker.
        /// </summary>
        private static void UpdateFrequencyParametersIfNeeded(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration,
            ref CalculationEventDetails calculationEventDetails, EventDetection startEventDetection, EventDetection otherEventDetection,
            ref EventDetectionDetails otherEventDetectionDetails, ref EventDetectionDetails startEventDetectionDetails,
            long tempStartTimeTicks, long endTimeTicks)
        {
            // A zero FrequencyNominal means the interval came from a fixed period or a sync
            // interval, so nothing here depends on frequency.
            if (startEventDetectionDetails.FrequencyNominal != 0f)
            {
                // Any exception is swallowed, for example the ErrorException thrown when no
                // nominal frequency configuration covers the range. If the first lookup fails,
                // every field keeps its previous value.
                try
                {
                    float frequencyNominal = GetFrequencyNominal(comp, tempStartTimeTicks, endTimeTicks);
                    // GetFrequencyNominal snaps the new value to 50, 60 or 400. A difference here
                    // therefore means a move to another band, such as from 50 to 60, not small
                    // drift.
                    if (startEventDetectionDetails.FrequencyNominal != frequencyNominal)
                    {
                        startEventDetectionDetails.IntervalBetweenSamplesDuration = Int64.MinValue;
                        // The interval is recomputed first because the duration and hysteresis
                        // conversions below divide by it.
                        FindIntervalsBetweenDataSamples(comp, startEventDetection.SpecificMsrPrm, tempStartTimeTicks, endTimeTicks, startEventDetectionDetails);
                        // Resetting only MaximumEventDuration is enough:
                        // EventDurationFromTicksToNumOfSamples tests that field and then
                        // recomputes MinimumEventDuration as well.
                        calculationEventDetails.MaximumEventDuration = Int64.MinValue;
                        EventDurationFromTicksToNumOfSamples(eventConfiguration, startEventDetection, startEventDetectionDetails, ref calculationEventDetails);
                        startEventDetectionDetails.MinimumHysteresisDuration = Int64.MinValue;
                        SuccessHysteresisFromTicksToNumOfSamples(startEventDetection, ref startEventDetectionDetails);
                        // FindIntervalsBetweenDataSamples overwrites this value again for
                        // calculation bases whose interval depends on frequency.
                        otherEventDetectionDetails.FrequencyNominal = frequencyNominal;
                        otherEventDetectionDetails.IntervalBetweenSamplesDuration = Int64.MinValue;
                        FindIntervalsBetweenDataSamples(comp, otherEventDetection.SpecificMsrPrm, tempStartTimeTicks, endTimeTicks, otherEventDetectionDetails);
                        otherEventDetectionDetails.MinimumHysteresisDuration = Int64.MinValue;
                        SuccessHysteresisFromTicksToNumOfSamples(otherEventDetection, ref otherEventDetectionDetails);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Merges the maximum sample-to-reference difference found in low-resolution data into the
        /// end-event result, then clears the low-resolution fields for the next pass. NaN in
        /// SampleAndRefMaxDiffLowRes marks "no low-resolution value".
        /// </summary>
        private static void AddLowResCalcToEndEvent(CalculationEventDetails calculationEventDetails, long startTimeOfEndEventInLowRes)
        {
            // Counts whole end-event intervals between the low-resolution start and the pre-event
            // start. For example, PreEventStartTime 1000, low-resolution start 400 and interval
            // 200 give 3. A gap shorter than one interval truncates to 0, and the merge is
            // skipped.
            long preSamplesLeft = (calculationEventDetails.PreEventStartTime - startTimeOfEndEventInLowRes) / calculationEventDetails.EndEventDetectionDetails.IntervalBetweenSamplesDuration;
            //Check if there are samples to check
            if (0 < preSamplesLeft)
            {
                // If either side is NaN, this comparison is false, so a NaN low-resolution
                // difference never replaces the current maximum.
                if (calculationEventDetails.SampleAndRefMaxDiff < calculationEventDetails.SampleAndRefMaxDiffLowRes)
                {
                    calculationEventDetails.EventValueInMaxDiff = calculationEventDetails.EventValueInMaxDiffLowRes;
                    calculationEventDetails.RefValueInMaxDiff = calculationEventDetails.RefValueInMaxDiffLowRes;
                    calculationEventDetails.SampleAndRefMaxDiff = calculationEventDetails.SampleAndRefMaxDiffLowRes;
                    calculationEventDetails.ConfigurationValInMaxDiff = calculationEventDetails.ConfigurationValInMaxDiffLowRes;
                }
            }
            // These fields are reset even when nothing was merged, so a low-resolution maximum
            // never carries over into the next call.
            calculationEventDetails.EventValueInMaxDiffLowRes = 0;
            calculationEventDetails.RefValueInMaxDiffLowRes = 0;
            calculationEventDetails.SampleAndRefMaxDiffLowRes = Double.NaN;
            calculationEventDetails.ConfigurationValInMaxDiffLowRes = 0;
        }

        /// <summary>
        /// Drops the leading samples that do not start after PreEventStartTime from the RMS, DC and
        /// peak data at position 0 of the new container. Each quantity holds four parallel lists
        /// (start times, end times, values and status), and this method trims them together by
        /// removing a prefix.
        /// </summary>
        private static void TruncateDataBeforeStartEventSearch(CalculationEventDetails calculationEventDetails, ParameterDataContainer<float> newParameterDataContainer)
        {
            ParameterDataAndTimeRange<float> quantityRMSDataNew, quantityDCDataNew, quantityPeakDataNew;
            newParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.PeakValue, 0, out quantityPeakDataNew);
            newParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RMS, 0, out quantityRMSDataNew);
            newParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.DC, 0, out quantityDCDataNew);
            // indexToRemove is shared across the three quantities. DC and peak only count their
            // own prefix when no earlier quantity removed anything. Otherwise, the same count is
            // removed from their value and status lists only.
            int indexToRemove = 0;
            if (quantityRMSDataNew != null)
            {
                // For example, RMS start times 100, 200 and 300 with PreEventStartTime 200 give
                // indexToRemove 2, so only the sample starting at 300 remains.
                for (int i = 0; i < quantityRMSDataNew.StartTimeList.Count; i++)
                {
                    if (quantityRMSDataNew.StartTimeList[i] > calculationEventDetails.PreEventStartTime)
                    {
                        break;
                    }
                    indexToRemove++;
                }
                quantityRMSDataNew.StartTimeList.RemoveRange(0, indexToRemove);
                quantityRMSDataNew.EndTimeList.RemoveRange(0, indexToRemove);
                quantityRMSDataNew.HistoricalDataList.RemoveRange(0, indexToRemove);
                quantityRMSDataNew.StatusList.RemoveRange(0, indexToRemove);
            }
            if (quantityDCDataNew != null)
            {
                if (indexToRemove == 0)
                {
                    for (int i = 0; i < quantityDCDataNew.StartTimeList.Count; i++)
                    {
                        // DC uses a strict comparison, so a DC sample starting exactly at
                        // PreEventStartTime is kept. RMS and peak samples starting at that time
                        // are removed.
                        if (quantityDCDataNew.StartTimeList[i] >= calculationEventDetails.PreEventStartTime)
                        {
                            break;
                        }
                        indexToRemove++;
                    }
                    quantityDCDataNew.StartTimeList.RemoveRange(0, indexToRemove);
                    quantityDCDataNew.EndTimeList.RemoveRange(0, indexToRemove);
                    quantityDCDataNew.HistoricalDataList.RemoveRange(0, indexToRemove);
                    quantityDCDataNew.StatusList.RemoveRange(0, indexToRemove);
                }
                else
                {
                    quantityDCDataNew.HistoricalDataList.RemoveRange(0, indexToRemove);
                    quantityDCDataNew.StatusList.RemoveRange(0, indexToRemove);
                }
            }
            if (quantityPeakDataNew != null)
            {
                if (indexToRemove == 0)
                {
                    for (int i = 0; i < quantityPeakDataNew.StartTimeList.Count; i++)
                    {
                        if (quantityPeakDataNew.StartTimeList[i] > calculationEventDetails.PreEventStartTime)
                        {
                            break;
                        }
                        indexToRemove++;
                    }
                    quantityPeakDataNew.StartTimeList.RemoveRange(0, indexToRemove);
                    quantityPeakDataNew.EndTimeList.RemoveRange(0, indexToRemove);
                    quantityPeakDataNew.HistoricalDataList.RemoveRange(0, indexToRemove);
                    quantityPeakDataNew.StatusList.RemoveRange(0, indexToRemove);
                }
                else
                {
                    quantityPeakDataNew.HistoricalDataList.RemoveRange(0, indexToRemove);
                    quantityPeakDataNew.StatusList.RemoveRange(0, indexToRemove);
                }
            }
            // The removed prefix held every sample before the new first one, so the pre-event read
            // position restarts at the head of the lists.
            calculationEventDetails.PreMsrPrmIndex = 0;
        }

        private static void UpdateToOlderAvgPrms(EventDetectionDetails otherEventDetectionDetails)
        {
        }

        /// <summary>
        /// Advances the pre-event average by one RMS sample at PreMsrPrmIndex. When the buffer does
        /// not yet reach that index, RMS data is first fetched and appended. The sample is then
        /// passed to the handler for holes, NaN values, partial windows or full windows.
        /// </summary>
        private static void UpdateLowResAvg(ExploreEventConfiguration eventConfiguration, CalculationEventDetails calculationEventDetails, long endTimeInTicks, FENROBEXLocalComponent comp)
        {
            ParameterDataContainer<float> parameterDataContainer = null;
            ParameterDataAndTimeRange<float> quantityRMSData, quantityRMSDataNew;
            long timeStart = calculationEventDetails.PreEventStartTime;
            long totalTime = endTimeInTicks - timeStart;
            EventDetectionDetails startEventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;
            EventDetection startEventPreDetction = eventConfiguration.StartEventPreDetection;
            uint numOfIntervalsForAvgCalc = startEventPreDetction.NumOfIntervalsForAvgCalc;
            // The evaluation period is computed from how many sampling intervals fit between
            // PreEventStartTime and endTimeInTicks. It is used as a length added to timeStart, not
            // as an absolute time.
            double numOfIntervalsInFullData = NumOfIntervalsInFullData(totalTime, eventConfiguration.StartEventPreDetection.SpecificMsrPrm);
            long endTime = totalTime;
            endTime = CalcEvaluationPeriodForNumOfIntervals(eventConfiguration.StartEventPreDetection.SpecificMsrPrm, endTime, numOfIntervalsInFullData, startEventDetectionDetails, 1f);
            calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RMS, 0, out quantityRMSDataNew);
            // When the buffered RMS data has no sample at PreMsrPrmIndex, the next stretch from
            // PreEventStartTime to PreEventStartTime plus the evaluation period is fetched and
            // appended to the same four lists.
            if (quantityRMSDataNew.HistoricalDataList.Count <= calculationEventDetails.PreMsrPrmIndex)
            {
                var quantityEnums = new HashSet<QuantityEnum>() { QuantityEnum.RMS };
                var endTimeForNewPrm = timeStart + endTime;
                GetDataAndTimeRange(comp, timeStart, endTimeForNewPrm, startEventPreDetction.SpecificMsrPrm, quantityEnums, out parameterDataContainer);
                parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RMS, 0, out quantityRMSData);
                quantityRMSDataNew.StartTimeList.AddRange(quantityRMSData.StartTimeList);
                quantityRMSDataNew.EndTimeList.AddRange(quantityRMSData.EndTimeList);
                quantityRMSDataNew.HistoricalDataList.AddRange(quantityRMSData.HistoricalDataList);
                quantityRMSDataNew.StatusList.AddRange(quantityRMSData.StatusList);
            }
            // The checks run in a fixed order. A DataHole status wins over the value, and NaN is
            // tested before the window size, so only valid samples reach the partial or full
            // averaging handlers.
            if (quantityRMSDataNew.StatusList[calculationEventDetails.PreMsrPrmIndex] == DataValueStatus.DataHole)
            {
                HandleAvgHoleCase(ref startEventDetectionDetails);
            }
            else if (Single.IsNaN(quantityRMSDataNew.HistoricalDataList[calculationEventDetails.PreMsrPrmIndex]))
            {
                HandleAvgNaNCase(startEventPreDetction, ref startEventDetectionDetails);
            }
            else if (startEventDetectionDetails.TotalNumOfSamples < numOfIntervalsForAvgCalc)
            {
                HandleAvgPartialDataCase(ref startEventDetectionDetails, calculationEventDetails.PreMsrPrmIndex);
            }
            else
            {
                HandleAvgFullDataCase(ref startEventDetectionDetails, calculationEventDetails.PreMsrPrmIndex);
            }

        }

        /// <summary>
        /// Converts the minimum hysteresis to a sample count once, guarded by the Int64.MinValue
        /// marker. A value configured in ticks becomes the truncated quotient plus one. A value
        /// configured in samples is copied unchanged.
        /// </summary>
        private static void SuccessHysteresisFromTicksToNumOfSamples(EventDetection eventDetection, ref EventDetectionDetails eventDetectionDetails)
        {
            if (eventDetectionDetails.MinimumHysteresisDuration == Int64.MinValue)
            {
                if (eventDetection.IsMinimumHysteresisInTicks)
                {
                    // For example, 50000 ticks with an interval of 20000 give 50000 / 20000 + 1 =
                    // 3 samples. An interval of 0 makes this integer division throw
                    // DivideByZeroException.
                    eventDetectionDetails.MinimumHysteresisDuration = eventDetection.MinimumHysteresisDuration / eventDetectionDetails.IntervalBetweenSamplesDuration + 1;
                }
                else
                {
                    eventDetectionDetails.MinimumHysteresisDuration = eventDetection.MinimumHysteresisDuration;
                }
            }
        }

        /// <summary>
        /// Converts the configured maximum and minimum event durations to sample counts, once per
        /// Int64.MinValue reset of MaximumEventDuration. Values configured in samples are copied
        /// unchanged.
        /// </summary>
        private static void EventDurationFromTicksToNumOfSamples(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection,
            EventDetectionDetails eventDetectionDetails, ref CalculationEventDetails calculationEventDetails)
        {
            if (calculationEventDetails.MaximumEventDuration == Int64.MinValue)
            {
                if (eventConfiguration.IsMaxEventDurationInTicks)
                {
                    // The maximum adds one after integer division. For example, 1000000 ticks with
                    // an interval of 200000 give 6.
                    calculationEventDetails.MaximumEventDuration = eventConfiguration.MaximumEventDuration / eventDetectionDetails.IntervalBetweenSamplesDuration + 1;
                }
                else
                {
                    calculationEventDetails.MaximumEventDuration = eventConfiguration.MaximumEventDuration;
                }
                if (eventConfiguration.IsMinEventDurationInTicks)
                {
                    // The minimum is truncated without the extra one. For example, 450000 ticks
                    // with an interval of 200000 give 2.
                    calculationEventDetails.MinimumEventDuration = eventConfiguration.MinimumEventDuration / eventDetectionDetails.IntervalBetweenSamplesDuration;
                }
                else
                {
                    calculationEventDetails.MinimumEventDuration = eventConfiguration.MinimumEventDuration;
                }
            }
        }

        /// <summary>
        /// Fills the cached reference value lists (values with their start and end times) for the
        /// detection, only when they are still null. Nominal values or standard configuration
        /// values are used, depending on the sub-engine and reference type. Other combinations
        /// leave the lists null.
        /// </summary>
        private static void FindConfListInTimeRange(ExploreEventConfiguration eventConfiguration, FENROBEXLocalComponent comp, EventDetection eventDetection, long originalStartTime, long originalEndTime, EventDetectionDetails eventDetectionDetails)
        {
            if (eventDetectionDetails.MsrPrmConfList == null)
            {
                // The Standard engine uses nominal values only with a Nominal reference type. The
                // Coverer, PowerQualityEvents, VoltageFluctuation and Flicker engines use them
                // whatever the reference type is.
                if ((eventConfiguration.SubEngineType == SubEngineEnum.EventEngineStandard && (eventDetection.RefType == ReferenceTypeEnum.Nominal)) ||
                    (eventConfiguration.SubEngineType == SubEngineEnum.EventEngineCoverer || eventConfiguration.SubEngineType == SubEngineEnum.EventEnginePowerQualityEvents ||
                    eventConfiguration.SubEngineType == SubEngineEnum.EventEngineVoltageFluctuation || eventConfiguration.SubEngineType == SubEngineEnum.EventEngineFlickerEngine))
                {
                    GetNominalValuesAndTimeRange(comp, eventDetection, originalStartTime, originalEndTime, ref eventDetectionDetails);
                }
                else if (eventConfiguration.SubEngineType == SubEngineEnum.EventEngineStandard && eventDetection.RefType == ReferenceTypeEnum.Configuration)
                {
                    var standardConf = eventDetection.RefConfiguration as StandardConfiguration;
                    if (standardConf == null)
                        throw new Exception("Event Engine: reference configuration is not standard");
                    List<FENROBEX.Data.Configurations.ConfigurationValues.ConfigurationValueAndTimes<BaseValue>> configList = comp.GetConfigurationByTime(standardConf, originalStartTime, originalEndTime);
                    if (configList == null || configList.Count == 0)
                        throw new Exception("Event Engine: reference configuration does not exist");

                    eventDetectionDetails.MsrPrmConfList = new List<float>();
                    eventDetectionDetails.ConfStartTimeList = new List<long>();
                    eventDetectionDetails.ConfEndTimeList = new List<long>();

                    for (int i = 0; i < configList.Count; i++)
                    {
                        var conf = configList[i];
                        // Find configuration value
                        float confVal = Single.NaN;
                        // Converts each stored value to float according to the configuration's
                        // declared type. Any type not listed here throws.
                        switch (standardConf.ParameterType)
                        {
                            case FENROBEXType.INT1:
                                confVal = (conf.Value as FENROBEXValue<sbyte>).Value;
                                break;
                            case FENROBEXType.UINT1:
                                confVal = (conf.Value as FENROBEXValue<byte>).Value;
                                break;
                            case FENROBEXType.INT2:
                                confVal = (conf.Value as FENROBEXValue<Int16>).Value;
                                break;
                            case FENROBEXType.UINT2:
                                confVal = (conf.Value as FENROBEXValue<UInt16>).Value;
                                break;
                            case FENROBEXType.INT4:
                                confVal = (conf.Value as FENROBEXValue<Int32>).Value;
                                break;
                            case FENROBEXType.UINT4:
                                confVal = (conf.Value as FENROBEXValue<UInt32>).Value;
                                break;
                            case FENROBEXType.INT8:
                                // Float keeps 24 bits of precision, so 64-bit integers above
                                // 16777216 may round when converted.
                                confVal = (conf.Value as FENROBEXValue<Int64>).Value;
                                break;
                            case FENROBEXType.UINT8:
                                confVal = (conf.Value as FENROBEXValue<UInt64>).Value;
                                break;
                            case FENROBEXType.REAL4:
                                confVal = (conf.Value as FENROBEXValue<float>).Value;
                                break;
                            case FENROBEXType.REAL8:
                                confVal = (float)(conf.Value as FENROBEXValue<double>).Value;
                                break;
                            // A STRING configuration yields no number, so confVal stays NaN.
                            case FENROBEXType.STRING:
                                break;
                            default:
                                throw new Exception("Event Engine: configuration type is invalid for this engine");
                        }
                        // For this configuration, a NaN value is replaced by 230 so that a limit
                        // can still be computed. Other NaN values are stored as NaN.
                        if (Single.IsNaN(confVal) && standardConf.ParameterEnum == StandardConfigurationEnum.StandardNominalVoltageValueIdentification_720)
                            confVal = 230f;
                        // The three lists are filled at the same index, so entry i of each
                        // describes one configuration period.
                        eventDetectionDetails.MsrPrmConfList.Add(confVal);
                        eventDetectionDetails.ConfStartTimeList.Add(conf.StartTime);
                        eventDetectionDetails.ConfEndTimeList.Add(conf.EndTime);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all three reference lists with the nominal values and their time ranges that
        /// the component returns for the range. If the component reports failure, it throws and the
        /// lists are left unchanged.
        /// </summary>
        private static void GetNominalValuesAndTimeRange(FENROBEXLocalComponent comp, EventDetection eventDetection, long originalStartTime, long originalEndTime, ref EventDetectionDetails eventDetectionDetails)
        {
            List<float> tmpMsrPrmConfList = eventDetectionDetails.MsrPrmConfList;
            List<long> tmpConfStartTimeList = eventDetectionDetails.ConfStartTimeList;
            List<long> tmpConfEndTimeList = eventDetectionDetails.ConfEndTimeList;
            MeasurementParameterBase specificMsrPrm = eventDetection.SpecificMsrPrm;
            // The out arguments overwrite the temporaries. The cast throws InvalidCastException if
            // the parameter is not a StandardMeasurementParameter.
            if (comp.TryGetNominalConfigListInTimeRange((StandardMeasurementParameter)specificMsrPrm,
                originalStartTime, originalEndTime, out tmpConfStartTimeList, out tmpConfEndTimeList, out tmpMsrPrmConfList))
            {
                eventDetectionDetails.MsrPrmConfList = tmpMsrPrmConfList;
                eventDetectionDetails.ConfStartTimeList = tmpConfStartTimeList;
                eventDetectionDetails.ConfEndTimeList = tmpConfEndTimeList;
            }
            else
                throw new Exception("Event Engine: Error getting nominal");
        }

        /// <summary>
        /// Sets IntervalBetweenSamplesDuration once, while it holds Int64.MinValue. Synchronized
        /// measurements get a fixed period or a period derived from the nominal frequency, chosen
        /// by calculation base. Other measurements use their sync interval in seconds.
        /// </summary>
        private static void FindIntervalsBetweenDataSamples(FENROBEXLocalComponent comp, MeasurementParameterBase msrPrm, long originalStartTime, long originalEndTime, EventDetectionDetails eventDetectionDetails)
        {
            long intervalBetweenSamples = 0;
            if (eventDetectionDetails.IntervalBetweenSamplesDuration == Int64.MinValue)
            {
                if (msrPrm.SyncInterval.SyncIntervalEnum == IntervalSynchronized.MeasurementOn_16_48_51_352_Hz)
                {
                    // For this group, this calculation base uses one nominal cycle as the interval
                    // instead of 200 ms. It stores the interval itself and returns, because the
                    // early return skips the shared assignment below.
                    if (msrPrm.GroupCode == Group.PQZ_FENROBEX_V5.ToString() && msrPrm.CalcultionBase == CalculationBase.Sample16_1Cycle_200ms)
                    {
                        float freqNominalFirstAfterChange = GetMostUpdatedFrequency(comp, originalStartTime, originalEndTime);
                        eventDetectionDetails.FrequencyNominal = freqNominalFirstAfterChange;
                        // For example, at 50 Hz the interval is 1000 / 50 = 20 ms, and at 60 Hz it
                        // is about 16.67 ms.
                        intervalBetweenSamples = PQZTimeSpan.FromMilliseconds(1000f / freqNominalFirstAfterChange).TicksTelroLor;
                        eventDetectionDetails.IntervalBetweenSamplesDuration = intervalBetweenSamples;
                        return;
                    }
                    // Bases with a fixed period do not depend on frequency and leave
                    // FrequencyNominal unchanged. Bases derived from frequency store the frequency
                    // they used.
                    switch (msrPrm.CalcultionBase)
                    {
                        case CalculationBase.Signal10_10Minutes:
                            intervalBetweenSamples = PQZTimeSpan.FromHours(2).TicksTelroLor;
                            break;
                        case CalculationBase.Signal9_10Minutes:
                            intervalBetweenSamples = PQZTimeSpan.FromMinutes(10).TicksTelroLor;
                            break;
                        case CalculationBase.Signal8_10Sec:
                            intervalBetweenSamples = PQZTimeSpan.FromSeconds(10).TicksTelroLor;
                            break;
                        case CalculationBase.Sample1964_150Cycle_3sec:
                            intervalBetweenSamples = PQZTimeSpan.FromSeconds(3).TicksTelroLor;
                            break;
                        case CalculationBase.Sample16_1Cycle_200ms:
                            intervalBetweenSamples = PQZTimeSpan.FromMilliseconds(200).TicksTelroLor;
                            break;
                        case CalculationBase.Sample128_1Cycle_20ms:
                            float freqNominalFirst = GetMostUpdatedFrequency(comp, originalStartTime, originalEndTime);
                            eventDetectionDetails.FrequencyNominal = freqNominalFirst;
                            intervalBetweenSamples = PQZTimeSpan.FromMilliseconds(1000f / freqNominalFirst).TicksTelroLor;
                            break;
                        case CalculationBase.Sample256_2Cycle_10ms:
                            float freqNominalSecond = GetMostUpdatedFrequency(comp, originalStartTime, originalEndTime);
                            eventDetectionDetails.FrequencyNominal = freqNominalSecond;
                            // Two intervals per cycle. For example, at 60 Hz this is 1000 / 120,
                            // about 8.33 ms.
                            intervalBetweenSamples = PQZTimeSpan.FromMilliseconds(1000f / (freqNominalSecond * 2)).TicksTelroLor;
                            break;
                        case CalculationBase.Sample1024_10Cycle_0_2ms:
                            // Each of these cases passes its own samples-per-cycle divisor to
                            // GetIntervalDurationInTicks.
                            intervalBetweenSamples = GetIntervalDurationInTicks(comp, originalStartTime, originalEndTime, 16, eventDetectionDetails);
                            break;
                        case CalculationBase.Sample1_1Cycle_20ms:
                            intervalBetweenSamples = GetIntervalDurationInTicks(comp, originalStartTime, originalEndTime, 1024, eventDetectionDetails);
                            break;
                        case CalculationBase.Sample32_1Cycle_20ms:
                            intervalBetweenSamples = GetIntervalDurationInTicks(comp, originalStartTime, originalEndTime, 32, eventDetectionDetails);
                            break;
                        case CalculationBase.Sample64_1Cycle_20ms:
                            intervalBetweenSamples = GetIntervalDurationInTicks(comp, originalStartTime, originalEndTime, 64, eventDetectionDetails);
                            break;
                        case CalculationBase.Sample128_4Cycle_80ms:
                            intervalBetweenSamples = GetIntervalDurationInTicks(comp, originalStartTime, originalEndTime, 128, eventDetectionDetails);
                            break;
                        case CalculationBase.Sample512_4Cycle_80ms:
                            intervalBetweenSamples = GetIntervalDurationInTicks(comp, originalStartTime, originalEndTime, 512, eventDetectionDetails);
                            break;
                        case CalculationBase.Sample256_16Cycle_320ms:
                            intervalBetweenSamples = GetIntervalDurationInTicks(comp, originalStartTime, originalEndTime, 256, eventDetectionDetails);
                            break;
                        default:
                            // An unlisted base yields an interval of 0. The integer divisions by
                            // this interval in the conversion methods then throw
                            // DivideByZeroException.
                            intervalBetweenSamples = 0;
                            break;
                    }
                }
                else
                {
                    // Non-synchronized parameters take their interval directly from the sync
                    // interval length in seconds.
                    intervalBetweenSamples = PQZTimeSpan.FromSeconds(msrPrm.SyncInterval.TimeIntervalInSec).TicksTelroLor;
                }
                eventDetectionDetails.IntervalBetweenSamplesDuration = intervalBetweenSamples;
            }
        }

        /// <summary>
        /// Returns the duration of one cycle at the nominal frequency divided by numOfSamples, and
        /// stores the frequency on the details. For example, 50 Hz with 16 samples gives 20 / 16 =
        /// 1.25 ms.
        /// </summary>
        private static long GetIntervalDurationInTicks(FENROBEXLocalComponent comp, long originalStartTime, long originalEndTime, int numOfSamples, EventDetectionDetails eventDetectionDetails)
        {
            float freqNominalFirst = GetMostUpdatedFrequency(comp, originalStartTime, originalEndTime);
            eventDetectionDetails.FrequencyNominal = freqNominalFirst;
            return PQZTimeSpan.FromMilliseconds(1000f / freqNominalFirst / (numOfSamples)).TicksTelroLor;
        }

        /// <summary>
        /// When the value is in ticks, divides it by the interval without rounding up. For example,
        /// 60000 ticks at 20000 per sample give 3. Unlike SuccessHysteresisFromTicksToNumOfSamples,
        /// no extra sample is added.
        /// </summary>
        private static long DurationInTicksToNumOfSamples(bool isMinimumHysteresisInTicks, long minimumHysteresisDuration, long intervalBetweenSamplesDuration)
        {
            if (isMinimumHysteresisInTicks)
                return minimumHysteresisDuration / intervalBetweenSamplesDuration;

            return minimumHysteresisDuration;
        }

        /// <summary>
        /// Does the reverse of DurationInTicksToNumOfSamples for values counted in samples. For
        /// example, 3 samples at 20000 give 60000 ticks. A round trip loses any remainder the
        /// division dropped.
        /// </summary>
        private static long NumOfSamplesToDurationInTicks(bool isMinimumHysteresisInTicks, long minimumHysteresisDuration, long intervalBetweenSamplesDuration)
        {
            if (isMinimumHysteresisInTicks)
                return minimumHysteresisDuration;

            return minimumHysteresisDuration * intervalBetweenSamplesDuration;
        }

        /// <summary>
        /// Asks the component for the frequency channel covering the range, which also gives that
        /// channel's own time range. The nominal frequency is then read over the channel's range
        /// rather than the requested one.
        /// </summary>
        private static float GetMostUpdatedFrequency(FENROBEXLocalComponent comp, long originalStartTime, long originalEndTime)
        {
            long freqStartTime, freqEndTime;
            var channelType = comp.GetFrequncyChannelTypeByTime(originalStartTime, originalEndTime, out freqStartTime, out freqEndTime);
            // A channel type of 0 means no frequency channel, which is reported as
            // Events_FrequenctNotExist.
            if (channelType == 0)
            {
                throw new ErrorException(PQZStatus.Events_FrequenctNotExist, "Frequency do not exist!");
            }
            return GetFrequencyNominal(comp, freqStartTime, freqEndTime);
        }

        /// <summary>
        /// Reads the nominal frequency configuration for the range and snaps it to one of three
        /// bands. Throws ErrorException when no configuration value exists.
        /// </summary>
        private static float GetFrequencyNominal(FENROBEXLocalComponent comp, long freqStartTime, long freqEndTime)
        {
            float freqNominal = 0;
            StandardConfiguration configuration = new StandardConfiguration(StandardConfigurationEnum.NominalFrequency_281, FENROBEXType.REAL8);
            List<FENROBEX.Data.Configurations.ConfigurationValues.ConfigurationValueAndTimes<BaseValue>> configurationValueAndTimesList = comp.GetConfigurationByTime(configuration, freqStartTime, freqEndTime);
            if (configurationValueAndTimesList == null || configurationValueAndTimesList.Count == 0)
            {
                throw new ErrorException(PQZStatus.Events_FrequenctNotExist, "Frequency do not exist!");
            }

            // Only the first configuration value in the range is used. The value is expected to
            // hold a double.
            freqNominal = (float)(configurationValueAndTimesList.First().Value as FENROBEXValue<double>).Value;

            // Below 55 gives 50, 55 up to below 70 gives 60, and anything else gives 400. For
            // example, 59.8 becomes 60. A NaN fails both tests and becomes 400.
            if (freqNominal < 55f)
            {
                freqNominal = 50f;
            }
            else if (freqNominal < 70f)
            {
                freqNominal = 60f;
            }
            else
            {
                freqNominal = 400f;
            }

            return freqNominal;
        }

        /// <summary>
        /// Merges newly loaded reference-parameter data with the buffered reference data and its
        /// last-sample time, then stores the result. The merged reference data must match the
        /// detection data sample for sample.
        /// </summary>
        private static void LoadDataForRefMsrPrm(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, long tempStartTimeTicks,
            long tempEndTimeTicks, ParameterDataAndTimeRange<float> newPrmDataAndTimeRange, EventDetectionDetails eventDetectionDetails,
            FENROBEXLocalComponent comp, ref CalculationEventDetails calculationEventDetails, out ParameterDataAndTimeRange<float> newPrmDataAndTimeRangeRef)
        {
            newPrmDataAndTimeRangeRef = null;
            bool setHoles = false;
            long startTimeOfLastSample = 0;
            ParameterDataAndTimeRange<float> prmDataAndTimeRangeRef;
            // For these engine and reference combinations, the start and end detections can share
            // one high-resolution reference buffer. The Flicker engine is not in this list.
            if ((eventConfiguration.SubEngineType == SubEngineEnum.EventEngineStandard &&
                eventConfiguration.StartEventDetection.RefType == ReferenceTypeEnum.MsrPrmRef_Nominal &&
                eventConfiguration.EndEventDetection.RefType == ReferenceTypeEnum.MsrPrmRef_Nominal) ||
                (eventConfiguration.SubEngineType == SubEngineEnum.EventEngineCoverer || eventConfiguration.SubEngineType == SubEngineEnum.EventEnginePowerQualityEvents ||
                eventConfiguration.SubEngineType == SubEngineEnum.EventEngineVoltageFluctuation))
            {
                // The shared buffer in calculationEventDetails is used only when both detections
                // take their reference from the same parameter. Otherwise, each detection keeps
                // its own buffer.
                if (eventConfiguration.StartEventDetection.RefMsrPrm.Equals(eventConfiguration.EndEventDetection.RefMsrPrm))
                {
                    prmDataAndTimeRangeRef = calculationEventDetails.refPrmDataAndTimeRangeInHighRes;
                    startTimeOfLastSample = calculationEventDetails.StartTimeOfLastSampleInLastChunkRef;
                }
                else
                {
                    prmDataAndTimeRangeRef = eventDetectionDetails.ParameterDataAndTimeRangeRef;
                    startTimeOfLastSample = eventDetectionDetails.StartTimeOfLastSampleInLastChunkRef;
                }
            }
            else
            {
                prmDataAndTimeRangeRef = eventDetectionDetails.ParameterDataAndTimeRangeRef;
                startTimeOfLastSample = eventDetectionDetails.StartTimeOfLastSampleInLastChunkRef;
            }
            // Merging always uses the start detection's interval, even when this call is for
            // another detection.
            GetMergedDataAndTimeRange(comp, eventDetection.RefMsrPrm, tempStartTimeTicks, tempEndTimeTicks,
                calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration, prmDataAndTimeRangeRef,
                calculationEventDetails, ref startTimeOfLastSample, out newPrmDataAndTimeRangeRef, out setHoles);
            // Detection and reference values are later paired by index, so a different count is
            // rejected.
            if ((null == newPrmDataAndTimeRangeRef || newPrmDataAndTimeRangeRef.StartTimeList.Count != newPrmDataAndTimeRange.StartTimeList.Count))
                throw new Exception("Event Engine: detection and reference have different number of value");
            // Both caches receive the merged data and last-sample time, keeping the shared and
            // per-detection copies equal for the next chunk.
            calculationEventDetails.StartTimeOfLastSampleInLastChunkRef = startTimeOfLastSample;
            eventDetectionDetails.StartTimeOfLastSampleInLastChunkRef = startTimeOfLastSample;
            calculationEventDetails.refPrmDataAndTimeRangeInHighRes = newPrmDataAndTimeRangeRef;
            eventDetectionDetails.ParameterDataAndTimeRangeRef = newPrmDataAndTimeRangeRef;
        }

        /// <summary>
        /// Looks up the reference value for the range and stores it as CurConfVal, NaN included.
        /// When a value is found, rebuilds FinalLimitList with limit A and, if deviation B exists,
        /// limit B. When no value is found, the list keeps its previous limits.
        /// </summary>
        private static void FindCurrentConfValForTimeRange(EventDetection eventDetection, long tempStartTimeTicks, long tempEndTimeTicks, EventDetectionDetails eventDetectionDetails, bool isDeviationBExist, float deviationARatio, float deviationBRatio)
        {
            float curConfVal = FindConfValForTimeRange(tempStartTimeTicks, tempEndTimeTicks, eventDetectionDetails);
            eventDetectionDetails.CurConfVal = curConfVal;
            if (!Single.IsNaN(curConfVal))
            {
                float limA = Single.NaN;
                float limB = Single.NaN;
                eventDetectionDetails.FinalLimitList.Clear();
                // Percent deviations use the ratios passed in and mirror the limit for negative
                // references. Other deviations use the absolute DeviationValA and DeviationValB
                // from the detection.
                if (eventDetection.IsDeviationInPercent)
                {
                    limA = CalcLimitForPercentDeviation(curConfVal, deviationARatio, HandleMinusRefEnum.MirrorLimit);
                    if (isDeviationBExist)
                        limB = CalcLimitForPercentDeviation(curConfVal, deviationBRatio, HandleMinusRefEnum.MirrorLimit);
                }
                else
                {
                    limA = CalcLimitForDiffDeviation(curConfVal, eventDetection.DeviationValA);
                    if (isDeviationBExist)
                        limB = CalcLimitForDiffDeviation(curConfVal, eventDetection.DeviationValB);
                }
                // The order matters: index 0 holds limit A and index 1 holds limit B.
                eventDetectionDetails.FinalLimitList.Add(limA);
                if (isDeviationBExist)
                    eventDetectionDetails.FinalLimitList.Add(limB);
            }
        }

        /// <summary>
        /// Returns the value of the first configuration period whose start and end, both inclusive,
        /// enclose the whole range. Returns NaN when none does, for example when the range spans a
        /// configuration change.
        /// </summary>
        private static float FindConfValForTimeRange(long tempStartTimeTicks, long tempEndTimeTicks, EventDetectionDetails eventDetectionDetails)
        {
            float curConfVal = Single.NaN;
            for (int i = 0; i < eventDetectionDetails.ConfStartTimeList.Count; i++)
            {
                // For example, with periods 0 to 100 holding 230 and 100 to 200 holding 240, the
                // range 120 to 180 gives 240, the range 50 to 150 gives NaN, and the range 100 to
                // 100 gives 230 because the first match wins.
                if (eventDetectionDetails.ConfStartTimeList[i] <= tempStartTimeTicks && tempEndTimeTicks <= eventDetectionDetails.ConfEndTimeList[i])
                {
                    curConfVal = eventDetectionDetails.MsrPrmConfList[i];
                    break;
                }
            }
            return curConfVal;
        }
    }
}
