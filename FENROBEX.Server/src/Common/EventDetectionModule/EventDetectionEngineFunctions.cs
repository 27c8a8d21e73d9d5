/*
 * Reads all samples of one measurement parameter for a component into parallel lists of start
 * time, end time, value and status, marking gaps as NaN entries with HOLE status. The same code
 * merges successive chunks with data kept from before and evaluates cancel conditions for a
 * detected event. GetDataAndTimeRange fetches a time window synchronously and carries the last
 * sample start across calls through a ref argument, so the next chunk can skip a repeated boundary
 * sample. The UpdateOld and Update helpers trim old data to a start tick and prepend retained old
 * entries to new data, keeping the four lists of a ParameterDataAndTimeRange index-aligned. The
 * CalcLimit helpers turn a reference value into a threshold. The CancelDetection overloads pick a
 * reference sample per measurement index and route it to sub-engine specific cancel checks,
 * recording cancellation in CalculationEventDetails.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Common.EventDetectionModule.Transient;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.DataComposer;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Translator;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// Fetches every sample of msrPrm between startTimeTicks and endTimeTicks into parallel
        /// start, end, value and status lists. A NaN entry with HOLE status is inserted wherever a
        /// gap larger than half a sample interval appears. startTimeOfLastSampleInLastChunk is read
        /// to drop a first sample already returned by the previous call, and it is then updated to
        /// the last sample start of this call.
        /// </summary>
        private static void GetDataAndTimeRange(FENROBEXLocalComponent comp, long startTimeTicks, long endTimeTicks, long intervalBetweenSamples, MeasurementParameterBase msrPrm, EventClass eventClassType, ref long startTimeOfLastSampleInLastChunk, out ParameterDataAndTimeRange<float> parameterDataAndTimeRange)
        {
            // The fetch takes a list, so the single parameter is wrapped, and the loop below runs
            // once with i equal to 0.
            List<MeasurementParameterBase> msrPrmList = new List<MeasurementParameterBase>();
            msrPrmList.Add(msrPrm);

            parameterDataAndTimeRange = null;

            // Gap tolerance: with a 10 tick interval the margin is 5, so a sample starting up to 5
            // ticks after the previous end still counts as contiguous.
            double errorMarginInSampleInterval = intervalBetweenSamples*0.5;

            try
            {
                uint guidTimeZoneId = comp.GetComponentTimeZoneID();

                var recordToFetch = new GetBaseDataRecord(
                    objectID: comp.CompGuid,
                    startTime: startTimeTicks,
                    endTime: endTimeTicks,
                    parameters: msrPrmList,
                    calculationType: CalculationTypeEnum.None,
                    whishedPoints: 0,//We want all samples
                    utcOffset: long.MinValue,
                    classFilter: null,
                    isRTA: false,
                    timeZoneID: guidTimeZoneId);

                // Blocks on the asynchronous fetch through Result; Item1 holds the record whose
                // timestamps and values are walked below.
                var dataFetchResult = DataComposerManager.Instance.GetDataAsync(recordToFetch).Result;

                BaseDataRecord dataRecord = dataFetchResult.Item1;

                // Counts every hole inserted between samples in this call. It is never reset, so
                // it is a running total rather than a run length, and a leading hole before the
                // first sample is not counted.
                int numOfConsecutiveHoleSamples = 0;
                long startTimePqz, endTimePqz;
                DataValueStatus sampleStatus = DataValueStatus.Success;
                List<float> parameterValuesInChunk = null;
                List<long> startTimeList = new List<long>();
                List<long> endTimeList = new List<long>();
                List<DataValueStatus> statusList = new List<DataValueStatus>();

                for (int i = 0; i < msrPrmList.Count; i++)
                {
                    parameterValuesInChunk = new List<float>();
                    dataRecord.MeasurementContainer.TryGetValue(msrPrmList[i], out MeasurementParameterAndValues measurement);
                    // A failed fetch or an empty timestamp list yields a result with empty lists
                    // rather than null.
                    if (measurement.Status == PQZStatus.Failed || dataRecord.DataTimeStamps.Count == 0)
                    {
                        parameterDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, parameterValuesInChunk, statusList);
                        return;
                    }
                    int j;
                    // When the first timestamp equals the last sample start of the previous chunk,
                    // that sample was already emitted, so the walk starts at index 1 to avoid
                    // returning it twice.
                    if (dataRecord.DataTimeStamps[0].TicksTelroLor == startTimeOfLastSampleInLastChunk)
                    {
                        j = 1;
                    }
                    else
                    {
                        j = 0;
                    }

                    List<BaseValue> paramDataInChunk = measurement.MeasurementValues;
                    // If MeasurementValues is null the output stays null rather than empty, since
                    // the result is built only inside this block.
                    if (paramDataInChunk != null)
                    {
                        // With only one timestamp of an RMS parameter, that sample is given twice
                        // the usual duration. This changes only the end times built in this call,
                        // because the argument is a value copy.
                        if (dataRecord.DataTimeStamps.Count == 1 && msrPrm.CalcultionBase == CalculationBase.Rms)
                        {
                            intervalBetweenSamples *= 2;
                        }
                        while (j < paramDataInChunk.Count)
                        {
                            BaseValue paramData = paramDataInChunk[j];
                            // Value types other than REAL4 and REAL8 leave the value at
                            // float.MinValue and keep the status left by the previous sample.
                            float valueForDetection = float.MinValue;
                            if (paramData.Type == FENROBEXType.REAL4)
                            {
                                var singleVal = paramData as BaseDataValue<float>;


                                // Holes become NaN so detection code sees no number for them,
                                // while the HOLE status keeps them distinguishable from other NaN
                                // values.
                                if (singleVal.Status == DataValueStatus.HOLE)
                                {
                                    valueForDetection = float.NaN;
                                    sampleStatus = DataValueStatus.HOLE;
                                }
                                else
                                {
                                    valueForDetection = singleVal.Value;
                                    sampleStatus = singleVal.Status;
                                }

                            }
                            else if (paramData.Type == FENROBEXType.REAL8)
                            {
                                var doubleVal = paramData as BaseDataValue<double>;

                                if (doubleVal.Status == DataValueStatus.HOLE)
                                {
                                    valueForDetection = float.NaN;
                                    sampleStatus = DataValueStatus.HOLE;
                                }
                                else
                                {
                                    valueForDetection = (float)doubleVal.Value;
                                    sampleStatus = doubleVal.Status;
                                }
                            }

                            // Each sample covers one interval from its timestamp; for example,
                            // timestamp 1000 with interval 200 spans 1000 to 1200.
                            startTimePqz = dataRecord.DataTimeStamps[j].TicksTelroLor;
                            endTimePqz = dataRecord.DataTimeStamps[j].TicksTelroLor + intervalBetweenSamples;

                            // Time and status lists are built only for the first parameter, while
                            // a value is added for every parameter.
                            if (i == 0)
                            {
                                if (0 < endTimeList.Count)
                                {
                                    // Gap example with interval 10: previous end 100 and next
                                    // start 110 give 105 < 110, so a HOLE span from 100 to 110
                                    // with value NaN is inserted before the sample. A next start
                                    // of 104 would not insert one.
                                    if (endTimeList[endTimeList.Count - 1] + errorMarginInSampleInterval < startTimePqz)
                                    {
                                        startTimeList.Add(endTimeList[endTimeList.Count - 1]);
                                        endTimeList.Add(startTimePqz);
                                        statusList.Add(DataValueStatus.HOLE);
                                        parameterValuesInChunk.Add(float.NaN);
                                        numOfConsecutiveHoleSamples++;
                                    }
                                    else if (startTimePqz < startTimeList[startTimeList.Count - 1])
                                    {
                                        // Reached only when there is no gap and the new start
                                        // precedes the previous entry's start, meaning the fetched
                                        // samples are out of order.
                                        throw new ErrorException(PQZStatus.Failed_SamplesNotSortedResult, EnumHelper.Description(eventClassType));
                                    }
                                }
                                else if (startTimeTicks + errorMarginInSampleInterval < startTimePqz)
                                {
                                    // If the first sample starts later than the requested window
                                    // start plus the margin, a leading hole from startTimeTicks to
                                    // that sample is inserted.
                                    startTimeList.Add(startTimeTicks);
                                    endTimeList.Add(startTimePqz);
                                    statusList.Add(DataValueStatus.HOLE);
                                    parameterValuesInChunk.Add(float.NaN);
                                }

                                statusList.Add(sampleStatus);
                                startTimeList.Add(startTimePqz);
                                endTimeList.Add(endTimePqz);
                            }

                            // The value is appended for every sample, so parameterValuesInChunk
                            // stays index-aligned with the time and status lists, inserted holes
                            // included.
                            parameterValuesInChunk.Add(valueForDetection);

                            j++;
                        }
                        
                        if (0 < startTimeList.Count)
                        {
                            // Remembers the last start so the next call can skip a repeated
                            // boundary sample.
                            startTimeOfLastSampleInLastChunk = startTimeList[startTimeList.Count -1];
                        }


                        // After more than 300 gaps in this chunk, recent samples are checked. If
                        // more than a third of the 80 entries before the last one are holes (27 or
                        // more, since 27 times 3 is 81), the chunk is reported as failed.
                        if (300 < numOfConsecutiveHoleSamples)
                        {
                            int numOfSamplesToCheck = 80;
                            if (statusList.Count > numOfSamplesToCheck)
                            {
                                int numOfHoles = 0;
                                // Starts one before the last entry and walks back 80 entries. The
                                // Count greater than 80 test keeps k at 0 or above, because the
                                // value and status lists have equal lengths.
                                int k = parameterValuesInChunk.Count - 2;
                                for (int l = 0; l < numOfSamplesToCheck; l++)
                                {
                                    if (statusList[k] == DataValueStatus.HOLE)
                                    {
                                        numOfHoles++;
                                    }
                                    k--;
                                }

                                if (numOfHoles * 3 > numOfSamplesToCheck)
                                {
                                    throw new ErrorException(PQZStatus.Failed_ProtocolHandler, EnumHelper.Description(eventClassType));
                                }
                            }
                        }

                        parameterDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, parameterValuesInChunk, statusList);
                    }
                }
            }
            catch (ErrorException eEx)
            {
                // Only these three error statuses reach the caller. Any other ErrorException, and
                // any exception caught by the bare catch below, is swallowed, leaving the output
                // as last assigned, which is null if assignment was not reached.
                switch (eEx.ErrorStatus)
                {
                    case PQZStatus.Failed_ProtocolHandler:
                        throw eEx;
                    case PQZStatus.Failed_SamplesNotSortedResult:
                        throw eEx;
                    case PQZStatus.Failed_SamplesNotContinuous:
                        throw eEx;
                    default:
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Drops old entries from the front up to the first one whose start plus the safety margin
        /// reaches tempStartTimeTicks, cutting all four lists the same way so they stay aligned.
        /// Example: starts 0, 10, 20, 30 with tempStartTimeTicks 25 and safety 5 remove two entries
        /// and keep 20 and 30. If no entry qualifies nothing is removed; a null argument is
        /// ignored.
        /// </summary>
        private static void UpdateOldMsrPrmDataAndTimeRange(long tempStartTimeTicks, double diffBetweenSamplesSafety, ParameterDataAndTimeRange<float> oldPrmData)
        {
            if (oldPrmData != null)
            {
                for (int i = 0; i < oldPrmData.HistoricalDataList.Count; i++)
                {
                    if (tempStartTimeTicks <= diffBetweenSamplesSafety + oldPrmData.StartTimeList[i])
                    {
                        // RemoveRange with count i removes indices 0 to i-1; when the first entry
                        // already qualifies, nothing is removed.
                        oldPrmData.StartTimeList.RemoveRange(0, i);
                        oldPrmData.EndTimeList.RemoveRange(0, i);
                        oldPrmData.StatusList.RemoveRange(0, i);
                        oldPrmData.HistoricalDataList.RemoveRange(0, i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Prepends retained old entries to newPrmData so the new chunk carries its recent history.
        /// An old entry qualifies when its start plus the safety margin is at or after
        /// tempStartTimeTicks. Qualifying entries are inserted at increasing positions, so they
        /// keep their original order ahead of the new samples.
        /// </summary>
        private static void UpdateMsrPrmDataAndTimeRange(long tempStartTimeTicks, double diffBetweenSamplesSafety, ParameterDataAndTimeRange<float> newPrmData, ParameterDataAndTimeRange<float> oldPrmData)
        {
            if (oldPrmData != null)
            {
                if (0 < oldPrmData.StartTimeList.Count
                    && 0 < newPrmData.StartTimeList.Count)
                {
                    int count = oldPrmData.StartTimeList.Count;
                    // When the chunks share a boundary sample, the old copy is dropped so that
                    // sample appears once, taken from the new data.
                    if (oldPrmData.StartTimeList.Last() == newPrmData.StartTimeList.First())
                    {
                        oldPrmData.StartTimeList.RemoveAt(count - 1);
                        oldPrmData.EndTimeList.RemoveAt(count - 1);
                        oldPrmData.HistoricalDataList.RemoveAt(count - 1);
                        oldPrmData.StatusList.RemoveAt(count - 1);
                    }
                }

                int index = 0;
                for (int i = 0; i < oldPrmData.HistoricalDataList.Count; i++)
                {
                    if (tempStartTimeTicks <= diffBetweenSamplesSafety + oldPrmData.StartTimeList[i])
                    {
                        newPrmData.StartTimeList.Insert(index, oldPrmData.StartTimeList[i]);
                        newPrmData.EndTimeList.Insert(index, oldPrmData.EndTimeList[i]);
                        newPrmData.StatusList.Insert(index, oldPrmData.StatusList[i]);
                        newPrmData.HistoricalDataList.Insert(index, oldPrmData.HistoricalDataList[i]);
                        index++;
                    }
                }
            }
            // If the last two starts are equal, the last entry is removed from each list. This
            // needs at least three entries, so a two-entry result with equal starts is left as is.
            if (newPrmData != null
                && 2 < newPrmData.StartTimeList.Count
                && newPrmData.StartTimeList[newPrmData.StartTimeList.Count - 2] == newPrmData.StartTimeList[newPrmData.StartTimeList.Count - 1])
            {
                newPrmData.HistoricalDataList.RemoveAt(newPrmData.HistoricalDataList.Count - 1);
                newPrmData.StartTimeList.RemoveAt(newPrmData.StartTimeList.Count - 1);
                newPrmData.EndTimeList.RemoveAt(newPrmData.EndTimeList.Count - 1);
                newPrmData.StatusList.RemoveAt(newPrmData.StatusList.Count - 1);
            }
        }

        /// <summary>
        /// Same front trimming as the margin-based overload, but the data is looked up by quantity
        /// and the cut uses tempStartTimeTicks with no margin. An absent key yields null and
        /// nothing happens.
        /// </summary>
        private static void UpdateOldMsrPrmDataAndTimeRange(long tempStartTimeTicks, Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> quantityToPrmDataMap, QuantityEnum quantityType)
        {
            ParameterDataAndTimeRange<float> prmData;
            quantityToPrmDataMap.TryGetValue(quantityType, out prmData);
            if (prmData != null)
            {
                for (int i = 0; i < prmData.HistoricalDataList.Count; i++)
                {
                    if (tempStartTimeTicks <= prmData.StartTimeList[i])
                    {
                        prmData.StartTimeList.RemoveRange(0, i);
                        prmData.EndTimeList.RemoveRange(0, i);
                        prmData.StatusList.RemoveRange(0, i);
                        prmData.HistoricalDataList.RemoveRange(0, i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Prepends the stored entries for quantityType whose start is at or after
        /// tempStartTimeTicks to the container's position-0 data for that quantity, keeping their
        /// order. Unlike the margin-based overload, no boundary duplicate is removed here.
        /// </summary>
        private static void UpdateMsrPrmDataAndTimeRange(long tempStartTimeTicks, 
                                                         ParameterDataContainer<float> newPrmDataContainer,
                                                         Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> quantityToPrmDataMap, 
                                                         QuantityEnum quantityType)
        {
            ParameterDataAndTimeRange<float> newPrmData;
            newPrmDataContainer.GetQuantityPrmDataInPosition(quantityType, 0, out newPrmData);
            if (newPrmData != null)
            {
                ParameterDataAndTimeRange<float> oldPrmData;
                // When the container yields data, the map must hold an entry for quantityType,
                // since oldPrmData is read without a null check.
                quantityToPrmDataMap.TryGetValue(quantityType, out oldPrmData);
                int index = 0;
                for (int i = 0; i < oldPrmData.HistoricalDataList.Count; i++)
                {
                    if (tempStartTimeTicks <= oldPrmData.StartTimeList[i])
                    {
                        newPrmData.StartTimeList.Insert(index, oldPrmData.StartTimeList[i]);
                        newPrmData.EndTimeList.Insert(index, oldPrmData.EndTimeList[i]);
                        newPrmData.StatusList.Insert(index, oldPrmData.StatusList[i]);
                        newPrmData.HistoricalDataList.Insert(index, oldPrmData.HistoricalDataList[i]);
                        index++;
                    }
                }
            }
        }


        /// <summary>
        /// Scales a reference by a ratio to give a limit. A non-negative reference, or a negative
        /// one with MirrorLimit, is multiplied as is; AbsoluteSignVal flips the sign first.
        /// Example: reference -200 and ratio 1.1 give -220 under MirrorLimit and 220 under
        /// AbsoluteSignVal.
        /// </summary>
        private static float CalcLimitForPercentDeviation(float refType, float deviationRatio, HandleMinusRefEnum handleMinusRefType = HandleMinusRefEnum.MirrorLimit)
        {

            // NaN remains the result for a negative reference when handleMinusRefType matches
            // neither branch, and any comparison against NaN is false.
            float limitAfterDeviation = float.NaN;

            if (refType >= 0)
            {
                limitAfterDeviation = refType * deviationRatio;
            }
            else if (handleMinusRefType == HandleMinusRefEnum.MirrorLimit)
            {
                limitAfterDeviation = refType * deviationRatio;
            }
            else if (handleMinusRefType == HandleMinusRefEnum.AbsoluteSignVal)
            {
                limitAfterDeviation = -refType * deviationRatio;
            }

            return limitAfterDeviation;
        }

        /// <summary>
        /// Additive limit: reference 230 with deviation -23 gives 207.
        /// </summary>
        private static float CalcLimitForDiffDeviation(float refType, float deviation)
        {
            return refType + deviation;
        }

        /// <summary>
        /// Applies the configured offset to the reference according to the relation type; for
        /// example, reference 50 with Minus and 5 gives 45. Relation values other than Plus and
        /// Minus throw.
        /// </summary>
        private static float CalcLimitForParamCodeAndConfiguration(float refType, ParamCodeAndConfRelationEnum paramCodeAndConfRelationType, float confAndDeviation)
        {
            float limitAfterDeviation;

            switch (paramCodeAndConfRelationType)
            {
                case ParamCodeAndConfRelationEnum.Plus: limitAfterDeviation = refType + confAndDeviation; break;
                case ParamCodeAndConfRelationEnum.Minus: limitAfterDeviation = refType - confAndDeviation; break;
                default: throw new NotImplementedException("Event Engine: not exist for paramCodeAndConfRelationType");
            }

            return limitAfterDeviation;
        }

        

        /// <summary>
        /// Evaluates every cancel condition for the current sample and reports whether any of them
        /// fired. Per-condition interval counters live in NumOfIntervalsOfSuccessCancelEventList
        /// and per-condition state in CancelDetectionDetailsList, both indexed like
        /// cancelEventDetectionList, so the three must stay aligned.
        /// </summary>
        private static void CancelDetection(ExploreEventConfiguration exploreEventConfiguration, List<EventDetection> cancelEventDetectionList, float avgOfLastNSamples, int msrNum, bool isNumOfSuccessBigEnoughForStartOrEndEvent, bool isSearchingForEndEvent, ref CalculationEventDetails calculationEventDetails, out bool isEventCanceled)
        {
            isEventCanceled = false;

            bool isCanceled = false;

            // The loop does not stop at the first cancel, so every condition's counter is updated
            // for this sample.
            for (int i = 0; i < cancelEventDetectionList.Count; i++)
            {
                // The counter is copied out, passed by ref and written back, so the change
                // persists in the per-condition list.
                int numOfIntervalsOfCancelEvent = calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList[i];

                CancelDetection(exploreEventConfiguration, cancelEventDetectionList[i], avgOfLastNSamples, msrNum, calculationEventDetails.CancelDetectionDetailsList[i], isNumOfSuccessBigEnoughForStartOrEndEvent, isSearchingForEndEvent, ref numOfIntervalsOfCancelEvent, ref calculationEventDetails, out isCanceled);
                calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList[i] = numOfIntervalsOfCancelEvent;

                if (isCanceled)
                {
                    isEventCanceled = true;
                }
            }
        }

        private static void CancelDetectionInLowRes(ExploreEventConfiguration exploreEventConfiguration,int msrNum, bool isSearchingForEndEvent, long sampleEndTime, ref CalculationEventDetails calculationEventDetails)
        {

            // Estimates the event length in intervals. Example: TotalNumOfIntervalsOfEvent 10,
            // 3000 ticks since PreEventStartTime and an interval of 200 give 10 + 15 = 25, which
            // exceeds a MaximumEventDuration of 20 and cancels the event without evaluating the
            // configured conditions.
            long numOfIntervalsForEvent = calculationEventDetails.TotalNumOfIntervalsOfEvent + (sampleEndTime - calculationEventDetails.PreEventStartTime) / calculationEventDetails.EndEventDetectionDetails.IntervalBetweenSamplesDuration;
            if (calculationEventDetails.MaximumEventDuration < numOfIntervalsForEvent)
            {
                calculationEventDetails.IsEventAlreadyCanceled = true;
                return;
            }

            // Without configured cancel conditions, only the duration limit applies.
            if (exploreEventConfiguration.CancelEventList == null)
            {
                return;
            }

            bool isCanceled = false;

            for (int i = 0; i < exploreEventConfiguration.CancelEventList.Count; i++)
            {
                // Each condition starts from a zero counter that is not kept between calls, with
                // no running average and the success count treated as sufficient. Its state comes
                // from CancelDetectionDetailsInLowResList at the same index.
                int numOfIntervalsOfCancelEvent = 0;
                CancelDetection(exploreEventConfiguration, exploreEventConfiguration.CancelEventList[i], 0, msrNum, calculationEventDetails.CancelDetectionDetailsInLowResList[i], true, isSearchingForEndEvent, ref numOfIntervalsOfCancelEvent, ref calculationEventDetails, out isCanceled);
                if (isCanceled)
                {
                    // The flag is only set here, never cleared, so any firing condition marks the
                    // event canceled.
                    calculationEventDetails.IsEventAlreadyCanceled = true;
                }
            }
        }
        /// <summary>
        /// Decides whether one cancel condition fires for the sample at msrNum. It reads the
        /// reference value and status, resets the interval counter and returns on holes or NaN, and
        /// otherwise passes real values to CheckMsrPrmConfigInCancel or SubEngineForGenericCancel,
        /// which also receive the counter.
        /// </summary>
        private static void CancelDetection(ExploreEventConfiguration exploreEventConfiguration, EventDetection cancelEventDetection, float avgOfLastNSamples, int msrNum, CancelDetectionDetails cancelDetectionDetails, bool isNumOfSuccessBigEnoughForStartOrEndEvent, bool isSearchingForEndEvent, ref int numOfIntervalsOfCancelEvent, ref CalculationEventDetails calculationEventDetails, out bool isEventCanceled)
        {
            // An event already canceled is reported canceled at once, unless this condition must
            // keep its samples or has a hysteresis longer than one interval, in which case it is
            // still evaluated.
            if (calculationEventDetails.IsEventAlreadyCanceled == true && cancelDetectionDetails.IsNeedToSaveLastCancelMsrPrmSamples == false && cancelDetectionDetails.MinimumHysteresisDuration <= 1)
            {
                isEventCanceled = true;
                return;
            }

            isEventCanceled = false; 
            
            bool isCanceled = false; 

        
            float refType = 0;
            float refSecondChannelAB = 0;
            float refSecondChannelCD = 0;

            FENROBEX.Data.Common.Values.DataValueStatus statusRef = DataValueStatus.Success;

            // Outside low resolution end search, the reference is the value at msrNum in the
            // condition's own data.
            if (calculationEventDetails.CalculationEventStateType != CalculationEventEnum.SearchEndInLowRes)
            {
                refType = cancelDetectionDetails.ParameterDataAndTimeRange.HistoricalDataList[msrNum];

                statusRef = cancelDetectionDetails.ParameterDataAndTimeRange.StatusList[msrNum];
            }
            else
            {
                // In low resolution end search, the reference comes from quantities A, C and
                // FrequencyV at position 0, each used only if present and listed in
                // QuantitySetLowRes.
                ParameterDataAndTimeRange<float> prmData;
                cancelDetectionDetails.ParameterDataContainerInCancelLowRes.GetQuantityPrmDataInPosition(QuantityEnum.A, 0, out prmData);
                ParameterDataAndTimeRange<float> prmData2;
                cancelDetectionDetails.ParameterDataContainerInCancelLowRes.GetQuantityPrmDataInPosition(QuantityEnum.C, 0, out prmData2);
                ParameterDataAndTimeRange<float> prmData3;
                cancelDetectionDetails.ParameterDataContainerInCancelLowRes.GetQuantityPrmDataInPosition(QuantityEnum.FrequencyV, 0, out prmData3);

                if (prmData != null && cancelDetectionDetails.QuantitySetLowRes.Contains(QuantityEnum.A))
                {
                    refType = prmData.HistoricalDataList[msrNum];
                    refSecondChannelAB = refType;
                    statusRef = prmData.StatusList[msrNum];

                }
                // Later matches override earlier ones, so FrequencyV takes precedence over C, and
                // C over A. The second channel values keep the A and C readings even when
                // overridden, and stay 0 when absent.
                if (prmData2 != null && cancelDetectionDetails.QuantitySetLowRes.Contains(QuantityEnum.C))
                {
                    refType = prmData2.HistoricalDataList[msrNum];
                    refSecondChannelCD = refType;
                    statusRef = prmData2.StatusList[msrNum];

                }
                if (prmData3 != null && cancelDetectionDetails.QuantitySetLowRes.Contains(QuantityEnum.FrequencyV))
                {
                    refType = prmData3.HistoricalDataList[msrNum];
                    statusRef = prmData3.StatusList[msrNum];
                }

            }

            // Holes are checked before NaN because hole samples built by GetDataAndTimeRange are
            // NaN as well. Averaging references get hole-specific handling, and any hole resets
            // the counter and reports no cancel.
            if (statusRef == DataValueStatus.HOLE)
            {
                if (cancelEventDetection.RefType == ReferenceTypeEnum.AvgOfLastNSamplesInCycleWithRealValues ||
                    cancelEventDetection.RefType == ReferenceTypeEnum.AvgOfLastNSamplesInCycleWithAvgEvenIsMissingValue)
                {
                    // A local of type EventDetectionDetails is used because a ref argument must
                    // match the parameter type exactly; the local is not copied back into
                    // cancelDetectionDetails afterwards.
                    EventDetectionDetails holeDetectionDetails = cancelDetectionDetails;
                    HandleAvgHoleCase(ref holeDetectionDetails);
                }

                numOfIntervalsOfCancelEvent = 0;

                return;
            }

            // A NaN reference with a non-hole status gets the NaN handling for averaging
            // references, and it likewise resets the counter without cancelling.
            if (float.IsNaN(refType))
            {
                if (cancelEventDetection.RefType == ReferenceTypeEnum.AvgOfLastNSamplesInCycleWithRealValues ||
                    cancelEventDetection.RefType == ReferenceTypeEnum.AvgOfLastNSamplesInCycleWithAvgEvenIsMissingValue)
                {
                    EventDetectionDetails nanDetectionDetails = cancelDetectionDetails;
                    HandleAvgNaNCase(cancelEventDetection, ref nanDetectionDetails);
                }

                numOfIntervalsOfCancelEvent = 0;

                return;
            }

            // mvAbsolute references are evaluated only for Tripping. The four listed engines, and
            // any engine not listed, leave isCanceled false.
            if (cancelEventDetection.RefType == ReferenceTypeEnum.mvAbsolute)
            {
                switch (exploreEventConfiguration.SubEngineType)
                {
                    case SubEngineEnum.Imbalance:
                    case SubEngineEnum.Unbalance:
                    case SubEngineEnum.NEUnbalance:
                    case SubEngineEnum.Undercurrent:
                        break;
                    case SubEngineEnum.Tripping:

                        isCanceled = CheckMsrPrmConfigInCancel(cancelEventDetection, refType, refSecondChannelCD, refSecondChannelAB, msrNum, cancelDetectionDetails, ref numOfIntervalsOfCancelEvent, calculationEventDetails);

                        break;
                }
            }
            else
            {
                // All other reference types go to the generic check, which also receives the
                // running average and may change calculationEventDetails through its ref
                // parameter.
                isCanceled = SubEngineForGenericCancel(exploreEventConfiguration, cancelEventDetection, avgOfLastNSamples, refType, refSecondChannelCD, refSecondChannelAB, msrNum, cancelDetectionDetails, ref numOfIntervalsOfCancelEvent, ref calculationEventDetails);
            }

            isEventCanceled = isCanceled;
        }
    }
}
