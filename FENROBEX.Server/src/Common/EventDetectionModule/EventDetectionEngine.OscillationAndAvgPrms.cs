/*
 * Detects oscillation events on a stream of parameter samples and keeps running averages for
 * average-based references. CheckMsrPrmValidityForOscillation walks a batch sample by sample and
 * keeps a fixed-count sliding window with its minimum and maximum in the shared
 * OscillationDetails. While searching for a start, it tests whether the window spread is out of
 * the limit and seeds the first extremum through AddFirstExtermum; while searching for an end, it
 * follows extremums and ends the oscillation once none appears within OscillationWindowDuration.
 * The extremum helpers scan the window backwards and use UpdateMaxDiff to pick the sample farthest
 * from the current value that is beyond the limit. HandleRefTypeAvg and its helpers keep a sum, a
 * slot list and counters over the last NumOfIntervalsForAvgCalc samples, and UpdateAvgPrms copies
 * those figures between start, end and cancel detections so they are computed once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData.Oscillation;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.Common.EventDetectionModule.Enums;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    /// <summary> Controller for parameter events detection including triggering, executing and releasing of event waveform recording</summary>
    public partial class EventDetectionEngine
    {
		/// <summary>
		/// Runs the oscillation state machine over one batch, index by index. Each sample first
		/// updates the sliding window. Real values then either seek an event start (SearchStart) or
		/// follow extremums toward an end or cancel (SearchEndOrCancel), while holes and NaNs go to
		/// the cancel handling instead. The method returns as soon as the state switches, so
		/// samples after that index are not handled in this call. The ref counters and lists are
		/// changed in place for the caller.
		/// </summary>
		static void CheckMsrPrmValidityForOscillation(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration, EventDetectionDetails curEventDetectionDetails, EventDetection curEventDetection, EventDetection otherEventDetection,
            List<EventDetection> cancelEventDetectionList, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, bool isCancelDetectExist,
            ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref  CalculationEventDetails calculationEventDetails)
        {
            var curPrmDataListCount = parameterDataAndTimeRangeSample.HistoricalDataList.Count;
            var isEvaluateResultSuccess = false;
            var isSucceedingSuccess = false;
            float limitVal, deviation;

            // OscillationDetails holds the window and extremum state that every helper below reads
            // and changes in place, so each sample builds on the ones before it.
            var oscillationDetails = calculationEventDetails.OscillationDetails;
            // limitVal is the absolute deviation and deviation the ratio form;
            // IsDeviationInPercent decides which one a configuration reference turns into a limit.
            limitVal = curEventDetection.DeviationValA;
            deviation = curEventDetectionDetails.DeviationARatio;

            bool isThereANaN;
            bool isThereIsSipLastMeasurement;
            bool isWindowNotFull;
            for (var i = 0; i < curPrmDataListCount; i++)
            {
                // The three flags are reset for every sample, so a hole or NaN affects only the
                // sample that carries it.
                isWindowNotFull = isThereANaN = isThereIsSipLastMeasurement = false;

                var isCancelDetectExistSuccess = false;
                var curVal = parameterDataAndTimeRangeSample.HistoricalDataList[i];

                if (parameterDataAndTimeRangeSample.StatusList[i] == DataValueStatus.HOLE)
                {
                    // A hole breaks continuity: the success run, the window and the extremum
                    // statistics are all discarded, and a new window fills from the next sample.
                    numOfSucceedingSuccessIntervals = 0;
                    oscillationDetails.ClearWindowStatistics();
                    oscillationDetails.ClearOscillationEventStatistics();
                    // This flag routes the sample to the invalid-value branch at the end of the
                    // loop.
                    isThereIsSipLastMeasurement = true;
                }
                else if (float.IsNaN(curVal))
                {
                    // A NaN still takes a slot in the window, so the window keeps its time span.
                    // Once full, the oldest slot is dropped first. The non-NaN count is updated, and
                    // MinValInWindow and MaxValInWindow are recalculated if the dropped value was one of them.
                    if (oscillationDetails.SamplesInWindowList.Count >= oscillationDetails.NumOfSamplesDefinedInWindow)
                    {
                        // The slot is read before removal so its value can still be compared
                        // against the window extremums.
                        var droppedVal = oscillationDetails.SamplesInWindowList[0];
                        // Only a real value lowers the non-NaN count, because NaN slots were never
                        // counted in it.
                        if (!float.IsNaN(oscillationDetails.SamplesInWindowList[0]))
                            oscillationDetails.NumOfSamplesWithoutNan--;
                        oscillationDetails.SamplesInWindowList.RemoveAt(0);
                        oscillationDetails.SamplesTimeInWindowList.RemoveAt(0);
                        // Comparisons with NaN are false, so dropping a NaN slot never triggers
                        // the rescan.
                        if (droppedVal == oscillationDetails.MinValInWindow || droppedVal == oscillationDetails.MaxValInWindow)
                        {
                            // Starting from the opposite extremes lets the rescan take any real
                            // value as the new maximum; NaN slots fail the comparison and are
                            // passed over.
                            oscillationDetails.MaxValInWindow = float.MinValue;
                            oscillationDetails.MinValInWindow = float.MaxValue;
                            for (var j = 0; j < oscillationDetails.SamplesInWindowList.Count; j++)
                            {
                                if (oscillationDetails.MaxValInWindow < oscillationDetails.SamplesInWindowList[j])
                                    oscillationDetails.MaxValInWindow = oscillationDetails.SamplesInWindowList[j];
                                SetMinValInWindow(oscillationDetails, oscillationDetails.SamplesInWindowList[j]);
                            }
                        }
                    }
                    oscillationDetails.SamplesInWindowList.Add(float.NaN);
                    oscillationDetails.SamplesTimeInWindowList.Add(parameterDataAndTimeRangeSample.StartTimeList[i]);
                    // A NaN breaks the run of consecutive successes.
                    numOfSucceedingSuccessIntervals = 0;
                    isThereANaN = true;
                }
                else if (oscillationDetails.SamplesInWindowList.Count < oscillationDetails.NumOfSamplesDefinedInWindow)
                {
                    // Filling phase: the window holds fewer than NumOfSamplesDefinedInWindow
                    // slots, so the value is appended and nothing is dropped.
                    if (oscillationDetails.MaxValInWindow < curVal)
                        oscillationDetails.MaxValInWindow = curVal;
                    SetMinValInWindow(oscillationDetails, curVal);
                    oscillationDetails.SamplesInWindowList.Add(curVal);
                    oscillationDetails.SamplesTimeInWindowList.Add(parameterDataAndTimeRangeSample.StartTimeList[i]);
                    oscillationDetails.NumOfSamplesWithoutNan++;

                    // Once the window reaches its size, isWindowNotFull stays false and the end
                    // test below may run. Until then, the success run is held at zero; for
                    // example, with size 5 the fourth value leaves the window at 4 slots, still
                    // not full.
                    if (oscillationDetails.NumOfSamplesDefinedInWindow == oscillationDetails.SamplesInWindowList.Count)
                    {
                        isWindowNotFull = false;
                    }
                    else
                    {
                        isWindowNotFull = true;
                        numOfSucceedingSuccessIntervals = 0;
                    }
                }
                else
                {
                    // Full window: the new value is appended first, so for a moment the list holds
                    // one slot more than the window size, and index 0 is removed at the end of
                    // this branch.
                    if (oscillationDetails.MaxValInWindow < curVal)
                        oscillationDetails.MaxValInWindow = curVal;
                    SetMinValInWindow(oscillationDetails, curVal);
                    oscillationDetails.SamplesInWindowList.Add(curVal);
                    oscillationDetails.SamplesTimeInWindowList.Add(parameterDataAndTimeRangeSample.StartTimeList[i]);
                    oscillationDetails.NumOfSamplesWithoutNan++;

                    var firstValInWindow = oscillationDetails.SamplesInWindowList[0];
                    if (!float.IsNaN(firstValInWindow))
                    {
                        // Adding and then subtracting keeps the non-NaN count unchanged when a
                        // real value replaces a real value; the count grows by one only when a NaN
                        // slot leaves.
                        oscillationDetails.NumOfSamplesWithoutNan--;
                        // The value leaving the window was an extremum of the window, so the extremums are recalculated
                        if ((firstValInWindow == oscillationDetails.MinValInWindow || firstValInWindow == oscillationDetails.MaxValInWindow) && firstValInWindow != curVal)
                        {
                            // The rescan is skipped when the new value equals the leaving one,
                            // because that extremum is still present. It starts at index 1 because
                            // index 0 is the slot about to be removed.
                            oscillationDetails.MaxValInWindow = float.MinValue;
                            oscillationDetails.MinValInWindow = float.MaxValue;
                            for (var j = 1; j < oscillationDetails.SamplesInWindowList.Count; j++)
                            {
                                if (oscillationDetails.MaxValInWindow < oscillationDetails.SamplesInWindowList[j])
                                    oscillationDetails.MaxValInWindow = oscillationDetails.SamplesInWindowList[j];
                                SetMinValInWindow(oscillationDetails, oscillationDetails.SamplesInWindowList[j]);
                            }
                        }
                    }
                    // Both lists are trimmed together so each value keeps its timestamp at the
                    // same index.
                    oscillationDetails.SamplesInWindowList.RemoveAt(0);
                    oscillationDetails.SamplesTimeInWindowList.RemoveAt(0);
                }

                // confVal stays NaN unless a configuration or previous-event reference supplies
                // it.
                var confVal = float.NaN;
                // Only real values reach the event logic; holes and NaNs take the else branch at
                // the end of the loop.
                if (!isThereANaN && !isThereIsSipLastMeasurement)
                {
                    // For reference types other than Configuration and PrevEvent, the limit stays
                    // 0.
                    var limitVal_ = 0f;
                    if (curEventDetection.RefType == ReferenceTypeEnum.Configuration)
                    {
                        // A NaN CurConfVal means no fixed configuration value is held, so the
                        // value valid at this sample's end time is looked up and its limit is
                        // computed for this sample. Otherwise, the stored value and its first
                        // precomputed limit are used.
                        if (float.IsNaN(curEventDetectionDetails.CurConfVal))
                        {
                            confVal = FindConfValForTimeStamp(curEventDetectionDetails, parameterDataAndTimeRangeSample.EndTimeList[i]);
                            // The looked-up value is kept on calculationEventDetails as the
                            // configuration value currently in use.
                            calculationEventDetails.CurrentUsedConfigurationVal = confVal;
                            if (curEventDetection.IsDeviationInPercent)
                                limitVal_ = CalcLimitForPercentDeviation(confVal, deviation, HandleMinusRefEnum.MirrorLimit);
                            else
                                limitVal_ = CalcLimitForDiffDeviation(confVal, limitVal);
                        }
                        else
                        {
                            confVal = curEventDetectionDetails.CurConfVal;
                            limitVal_ = curEventDetectionDetails.FinalLimitList[0];
                        }
                    }

                    // Start search: a start needs the window spread, maximum minus minimum, to be
                    // out of the limit.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        var windowRange = Math.Abs(oscillationDetails.MaxValInWindow - oscillationDetails.MinValInWindow);
                        if (curEventDetection.RefType == ReferenceTypeEnum.PrevEvent)
                        {
                            confVal = curEventDetectionDetails.CurConfVal;
                            limitVal_ = curEventDetectionDetails.FinalLimitList[0];
                            // For PrevEvent the spread becomes a percentage of the window minimum,
                            // to match a percent limit. Example: maximum 12 and minimum 10 give a
                            // range of 2, then 2 / 10 * 100 = 20.
                            windowRange = Math.Abs(windowRange / oscillationDetails.MinValInWindow) * 100;
                        }

                        var isNumOfSuccessBigEnough = false;
                        EvaluateOperatorResult(DeviationEqualityEnum.OutOf, windowRange, limitVal_, ref isEvaluateResultSuccess);
                        isSucceedingSuccess = EvaluateLogicBetweenOperators(curEventDetection, isEvaluateResultSuccess);
                        // A wide window is not enough by itself: an extremum point must also be
                        // located, or the sample counts as a failure.
                        if (isSucceedingSuccess)
                        {
                            // The current sample's start time is passed both as the sample time
                            // and as the current sample time.
                            AddFirstExtermum(limitVal_, oscillationDetails, parameterDataAndTimeRangeSample.StartTimeList[i], curVal, parameterDataAndTimeRangeSample.StartTimeList[i], curEventDetection.RefType);
                            // If no extremum point is held after the attempt, the success flags
                            // are cleared and the run of successes restarts.
                            if (oscillationDetails.ExtermumPoints.Count == 0)
                            {
                                isSucceedingSuccess = false;
                                isNumOfSuccessBigEnough = false;
                                numOfSucceedingSuccessIntervals = 0;
                            }
                            else if (!calculationEventDetails.IsWaitingForStabilizationMode)
                            {
                                // Outside stabilization waiting, successes accumulate toward the
                                // required count. While waiting, the collected extremums are
                                // dropped instead, and isNumOfSuccessBigEnough stays false.
                                isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(curEventDetectionDetails, isSucceedingSuccess, ref numOfSucceedingSuccessIntervals);
                            }
                            else
                            {
                                calculationEventDetails.OscillationDetails.ClearOscillationEventStatistics();
                            }
                        }

                        // CheckEventStart decides on the start from these flags and may switch the
                        // state to SearchEndOrCancel.
                        CheckEventStart(comp, eventConfiguration, cancelEventDetectionList, curEventDetection, parameterDataAndTimeRangeSample, 0f, isCancelDetectExist, isSucceedingSuccess, i,
                            isNumOfSuccessBigEnough, curVal, confVal, ref numOfSucceedingSuccessIntervals, ref isCancelDetectExistSuccess, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        // Once the start is taken, the loop stops here; samples after index i are
                        // not handled in this call.
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            return;
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        // End search: each sample may extend the extremum chain, and the
                        // oscillation ends when no new extremum has appeared for
                        // OscillationWindowDuration.
                        var isOscillationEnded = false;
                        if (curEventDetection.RefType == ReferenceTypeEnum.PrevEvent)
                        {
                            confVal = curEventDetectionDetails.CurConfVal;
                            limitVal_ = curEventDetectionDetails.FinalLimitList[0];
                        }

                        // A value of exactly zero is not offered to the extremum search.
                        if (curVal != 0)
                        {
                            SearchExtermum(limitVal_, curVal, parameterDataAndTimeRangeSample.StartTimeList[i], curEventDetection.RefType, oscillationDetails);
                        }

                        // The end test only runs on a full window.
                        if (!isWindowNotFull)
                        {
                            // Last() needs at least one extremum point in the list at this stage.
                            var timeFromLastExtermum = parameterDataAndTimeRangeSample.EndTimeList[i] - oscillationDetails.ExtermumPoints.Last().Time;
                            // Example: with a duration of 10, a last extremum at 100 and a sample
                            // ending at 111, the gap is 11, which is at least 10, so the
                            // oscillation is over.
                            if (oscillationDetails.OscillationWindowDuration <= timeFromLastExtermum)
                            {
                                isSucceedingSuccess = true;
                                isOscillationEnded = true;
                                // Count minus one is the number of swings between consecutive
                                // extremum points, and at least two per averaging interval are
                                // required. Example: NumOfIntervalsForAvgCalc 3 needs 6 swings, so
                                // 7 points; with 6 points, 5 < 6 marks the event as already
                                // canceled.
                                if (oscillationDetails.ExtermumPoints.Count - 1 < 2 * curEventDetection.NumOfIntervalsForAvgCalc)
                                {
                                    calculationEventDetails.IsEventAlreadyCanceled = true;
                                }
                            }
                        }

                        // CheckEventEndOrCancel closes or cancels the event and may switch the
                        // state back to SearchStart.
                        CheckEventEndOrCancel(comp, eventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0f, i, isSucceedingSuccess, cancelDetectionDetailsList,
                            numOfSucceedingSuccessIntervals, isOscillationEnded, curVal, confVal, ref calculationEventDetails, ref isCancelDetectExistSuccess);
                        // As in the start search, the loop stops once the state flips.
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    // A NaN during the end search can still close a short oscillation: once the
                    // quiet time has passed with fewer than 4 extremum points, the event is marked
                    // canceled. Holes skip this check.
                    if (isThereANaN && calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        var timeFromLastExtermum = parameterDataAndTimeRangeSample.EndTimeList[i] - oscillationDetails.ExtermumPoints.Last().Time;
                        if (oscillationDetails.OscillationWindowDuration <= timeFromLastExtermum && oscillationDetails.ExtermumPoints.Count < 4)
                        {
                            calculationEventDetails.IsEventAlreadyCanceled = true;
                        }
                    }
                    // A true result from the cancel handling stops the loop at this sample.
                    if (HandleCancelDetectionWhileEventDetectionValIsInvalid(eventConfiguration, cancelEventDetectionList, 0f, isCancelDetectExist,
                        numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isThereIsSipLastMeasurement, i, ref calculationEventDetails, ref isCancelDetectExistSuccess))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reuses average figures already computed for one detection instead of recomputing them.
        /// When start and end share the same average reference, the current detection takes the
        /// other's sum, counts and slot list. Cancel detections with an average reference receive
        /// the figures only when the other detection is marked as sharing the cancel average and
        /// the current one is not.
        /// </summary>
        static void UpdateAvgPrms(ExploreEventConfiguration eventConfiguration, CalculationEventDetails calculationEventDetails, bool isCancelDetectExist, EventDetection curEventDetection, EventDetection otherEventDetection,
            EventDetectionDetails curEventDetectionDetails, EventDetectionDetails otherEventDetectionDetails)
        {
            if (calculationEventDetails.IsRefIsSameAvgInStartAndEndEvent)
            {
                curEventDetectionDetails.SamplesSum = otherEventDetectionDetails.SamplesSum;
                curEventDetectionDetails.TotalNumOfSamples = otherEventDetectionDetails.TotalNumOfSamples;
                curEventDetectionDetails.LastValList = otherEventDetectionDetails.LastValList;
                curEventDetectionDetails.NumOfSamplesWithoutNan = otherEventDetectionDetails.NumOfSamplesWithoutNan;
            }

            // The avg of cancel detection is the same as the event detection so in order not to run again on all the avg we copy the values from the event detection which we have already calculated 
            if (isCancelDetectExist)
            {
                // Index i addresses both CancelEventList and CancelDetectionDetailsList, so the
                // two lists have to be in the same order, and the details list at least as long.
                for (var i = 0; i < eventConfiguration.CancelEventList.Count; i++)
                {
                    if (eventConfiguration.CancelEventList[i].RefType == ReferenceTypeEnum.AvgBeforeEvent || eventConfiguration.CancelEventList[i].RefType == ReferenceTypeEnum.AvgAfterEvent)
                    {
                        if (otherEventDetectionDetails.IsSameAvgLikeCancel && !curEventDetectionDetails.IsSameAvgLikeCancel)
                        { 
                            calculationEventDetails.CancelDetectionDetailsList[i].TotalNumOfSamples = otherEventDetectionDetails.TotalNumOfSamples;
                            calculationEventDetails.CancelDetectionDetailsList[i].SamplesSum = otherEventDetectionDetails.SamplesSum;
                            calculationEventDetails.CancelDetectionDetailsList[i].NumOfSamplesWithoutNan = otherEventDetectionDetails.NumOfSamplesWithoutNan;
                            // A new list is built here, so later slot changes on either side stay
                            // separate.
                            calculationEventDetails.CancelDetectionDetailsList[i].LastValList = new List<float>(otherEventDetectionDetails.LastValList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the running average of the detection that is not being searched for moving with
        /// each sample. It acts only for average reference types, and only when start and end keep
        /// separate averages. During the start search it advances the end detection's average;
        /// during the end search it advances the start detection's.
        /// </summary>
        static void HandleRefTypeAvgForOtherEventDetection(EventDetection otherEventDetection, int numOfSucceedingSuccessIntervals, CalculationEventDetails calculationEventDetails, int i)
        {
            if (otherEventDetection.RefType == ReferenceTypeEnum.AvgBeforeEvent || otherEventDetection.RefType == ReferenceTypeEnum.AvgAfterEvent)
            {
                if (!calculationEventDetails.IsRefIsSameAvgInStartAndEndEvent)
                {
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        var otherEventDetectionDetails = calculationEventDetails.EndEventDetectionDetails;
                        HandleRefTypeAvg(otherEventDetection, i, numOfSucceedingSuccessIntervals, ref otherEventDetectionDetails);
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        var otherEventDetectionDetails = calculationEventDetails.StartEventDetectionDetails;
                        HandleRefTypeAvg(otherEventDetection, i, numOfSucceedingSuccessIntervals, ref otherEventDetectionDetails);
                    }
                }
            }
        }

        /// <summary>
        /// Applies one sample at msrNum to exactly one average update: hole, NaN, filling or full
        /// sliding window, tested in that order. Holes and NaNs must be caught first so they never
        /// enter the sum.
        /// </summary>
        static void HandleRefTypeAvg(EventDetection eventDetection, int msrNum, int numOfSucceedingSuccessIntervals, ref EventDetectionDetails eventDetectionDetails)
        {
            if (eventDetectionDetails.ParameterDataAndTimeRange.StatusList[msrNum] == DataValueStatus.HOLE)
            {
                HandleAvgHoleCase(ref eventDetectionDetails);
                return;
            }
            if (float.IsNaN(eventDetectionDetails.ParameterDataAndTimeRange.HistoricalDataList[msrNum]))
            {
                HandleAvgNaNCase(eventDetection, ref eventDetectionDetails);
                return;
            }
            // TotalNumOfSamples counts slots, NaN slots included, up to NumOfIntervalsForAvgCalc;
            // after that the window slides.
            if (eventDetectionDetails.TotalNumOfSamples < eventDetection.NumOfIntervalsForAvgCalc)
            {
                HandleAvgPartialDataCase(ref eventDetectionDetails, msrNum);
                return;
            }
            HandleAvgFullDataCase(ref eventDetectionDetails, msrNum);
        }

        private static void HandleAvgPartialDataCase(ref EventDetectionDetails eventDetectionDetails, int i)
        {
            // Filling step: the value joins the sum and the slot list, and both the slot count and
            // the non-NaN count grow by one.
            eventDetectionDetails.SamplesSum += eventDetectionDetails.ParameterDataAndTimeRange.HistoricalDataList[i];
            eventDetectionDetails.LastValList.Add(eventDetectionDetails.ParameterDataAndTimeRange.HistoricalDataList[i]);
            eventDetectionDetails.TotalNumOfSamples++;
            eventDetectionDetails.NumOfSamplesWithoutNan++;
        }

        private static void HandleAvgFullDataCase(ref EventDetectionDetails eventDetectionDetails, int i)
        {
            // Sliding step once all slots exist: the oldest slot leaves and the new value enters,
            // so TotalNumOfSamples stays fixed. A real outgoing value is taken off the sum and the
            // non-NaN count is unchanged; an outgoing NaN has nothing to subtract, but the
            // incoming real value raises the non-NaN count. Example with 3 slots [2, NaN, 4], sum
            // 6, count 2: value 5 gives [NaN, 4, 5], sum 9, count 2; then 7 gives [4, 5, 7], sum
            // 16, count 3.
            if (!float.IsNaN(eventDetectionDetails.LastValList[0]))
                eventDetectionDetails.SamplesSum -= eventDetectionDetails.LastValList[0];
            else
                eventDetectionDetails.NumOfSamplesWithoutNan++;
            eventDetectionDetails.LastValList.RemoveAt(0);
            eventDetectionDetails.SamplesSum += eventDetectionDetails.ParameterDataAndTimeRange.HistoricalDataList[i];
            eventDetectionDetails.LastValList.Add(eventDetectionDetails.ParameterDataAndTimeRange.HistoricalDataList[i]);
        }

        private static void HandleAvgNaNCase(EventDetection eventDetection, ref EventDetectionDetails eventDetectionDetails)
        {
            // A NaN takes a slot without touching the sum. While filling, it only raises the slot
            // count; once the window is full, it pushes out the oldest slot, and a real outgoing
            // value leaves both the sum and the non-NaN count. Example with [4, 5, 7] and sum 16:
            // a NaN gives [5, 7, NaN], sum 12, non-NaN count 2.
            if (eventDetectionDetails.TotalNumOfSamples < eventDetection.NumOfIntervalsForAvgCalc)
            { 
                eventDetectionDetails.TotalNumOfSamples++;
            }
            else
            {
                var lastVal = eventDetectionDetails.LastValList[0];
                if (!float.IsNaN(lastVal))
                {
                    eventDetectionDetails.NumOfSamplesWithoutNan--;
                    eventDetectionDetails.SamplesSum -= lastVal;
                }
                eventDetectionDetails.LastValList.RemoveAt(0);
            }
            eventDetectionDetails.LastValList.Add(float.NaN);
        }

        private static void HandleAvgHoleCase(ref EventDetectionDetails eventDetectionDetails)
        {
            // A hole resets the average completely, so it is rebuilt from the next sample as if
            // from the start.
            eventDetectionDetails.TotalNumOfSamples = 0;
            eventDetectionDetails.SamplesSum = 0f;
            eventDetectionDetails.LastValList.Clear();
            eventDetectionDetails.NumOfSamplesWithoutNan = 0;
        }

        /// <summary>
        /// Seeks the first extremum point once the window spread is out of the limit, looking back
        /// from the newest sample, which sits in the last slot. If the newest value is the window
        /// maximum, a minimum before it is sought; if it is the minimum, a maximum is sought;
        /// otherwise, the recent trend decides. On success, the opposite point is recorded, the
        /// search type flips to look for the next extremum, and the newest value becomes the
        /// current extremum candidate; otherwise, no point is added.
        /// </summary>
        private static void AddFirstExtermum(float limitVal, OscillationDetailsInfo oscillationDetailsInfo, long sampleTime, float val, long curSampleTime, ReferenceTypeEnum refType)
        {
            var idx = 0;
            if (val == oscillationDetailsInfo.MaxValInWindow)
            {
                var maxDiff = 0f;
                var valInMaxDiff = 0f;
                var timeOfMaxDiff = 0L;

                // The scan starts at Count - 2 because the last slot holds val itself.
                for (var j = oscillationDetailsInfo.SamplesInWindowList.Count - 2; 0 <= j; j--)
                {
                    // Reaching the window minimum settles the first point directly at that
                    // sample's time.
                    if (oscillationDetailsInfo.SamplesInWindowList[j] == oscillationDetailsInfo.MinValInWindow)
                    {
                        var firstPoint = new ExtermumPointInfo(oscillationDetailsInfo.SamplesTimeInWindowList[j], oscillationDetailsInfo.SamplesInWindowList[j], ExtermumEnum.Min);
                        oscillationDetailsInfo.ExtermumPoints.Add(firstPoint);
                        oscillationDetailsInfo.ExtermumSearchType = ExtermumSearchEnum.SearchMax;
                        oscillationDetailsInfo.CurExtermumVal = val;
                        oscillationDetailsInfo.CurExtermumTime = curSampleTime;

                        return;
                    }
                    // Meanwhile, the sample farthest from val that is beyond the limit is tracked
                    // as the fallback point.
                    UpdateMaxDiff(limitVal, oscillationDetailsInfo, val, refType, ref maxDiff, ref valInMaxDiff, ref timeOfMaxDiff, j);

                    // Going back, a value above its successor means the series was falling forward
                    // in time, against the rise toward val. One such step is tolerated and reset
                    // by the next step that is not one; two in a row end the scan. Example: window
                    // [1, 6, 4, 3, 8] with val 8: 3 < 8 resets, 4 > 3 counts one, 6 > 4 ends the
                    // scan, and the window minimum 1 is never reached.
                    if (oscillationDetailsInfo.SamplesInWindowList[j] > oscillationDetailsInfo.SamplesInWindowList[j + 1])
                    {
                        if (idx > 0)
                        {
                            // maxDiff still 0 means no scanned sample was beyond the limit, so
                            // nothing is added.
                            if (maxDiff != 0)
                            {
                                var firstPoint = new ExtermumPointInfo(timeOfMaxDiff, valInMaxDiff, ExtermumEnum.Min);
                                oscillationDetailsInfo.ExtermumPoints.Add(firstPoint);
                                oscillationDetailsInfo.ExtermumSearchType = ExtermumSearchEnum.SearchMax;
                                oscillationDetailsInfo.CurExtermumVal = val;
                                oscillationDetailsInfo.CurExtermumTime = curSampleTime;

                                return;
                            }
                            return;
                        }
                        idx++;
                    }
                    else
                    {
                        idx = 0;
                    }
                }
            }
            else if (val == oscillationDetailsInfo.MinValInWindow)
            {
                // Mirror of the maximum case: val is the window minimum, so a maximum before it is
                // sought, and the direction checks are reversed.
                var maxDiff = 0f;
                var valInMaxDiff = 0f;
                var timeOfMaxDiff = 0L;

                for (var j = oscillationDetailsInfo.SamplesInWindowList.Count - 2; 0 <= j; j--)
                {
                    if (oscillationDetailsInfo.SamplesInWindowList[j] == oscillationDetailsInfo.MaxValInWindow)
                    {
                        var firstPoint = new ExtermumPointInfo(oscillationDetailsInfo.SamplesTimeInWindowList[j], oscillationDetailsInfo.SamplesInWindowList[j], ExtermumEnum.Max);
                        oscillationDetailsInfo.ExtermumPoints.Add(firstPoint);
                        oscillationDetailsInfo.ExtermumSearchType = ExtermumSearchEnum.SearchMin;
                        oscillationDetailsInfo.CurExtermumVal = val;
                        oscillationDetailsInfo.CurExtermumTime = curSampleTime;
                        return;
                    }
                    UpdateMaxDiff(limitVal, oscillationDetailsInfo, val, refType, ref maxDiff, ref valInMaxDiff, ref timeOfMaxDiff, j);

                    if (oscillationDetailsInfo.SamplesInWindowList[j] < oscillationDetailsInfo.SamplesInWindowList[j + 1])
                    {
                        if (idx > 0)
                        {
                            if (maxDiff != 0)
                            {
                                var firstPoint = new ExtermumPointInfo(timeOfMaxDiff, valInMaxDiff, ExtermumEnum.Max);
                                oscillationDetailsInfo.ExtermumPoints.Add(firstPoint);
                                oscillationDetailsInfo.ExtermumSearchType = ExtermumSearchEnum.SearchMin;
                                oscillationDetailsInfo.CurExtermumVal = val;
                                oscillationDetailsInfo.CurExtermumTime = curSampleTime;
                                return;
                            }
                            return;
                        }
                        idx++;
                    }
                    else
                    {
                        idx = 0;
                    }
                }
            }
            else if (oscillationDetailsInfo.SamplesInWindowList[oscillationDetailsInfo.SamplesInWindowList.Count - 2] != oscillationDetailsInfo.SamplesInWindowList.Last())
            {
                // Here val is neither window extremum and differs from the previous sample. The
                // backward scan counts forward rises and forward falls; equal neighbours count as
                // neither.
                var sameDirTo1Max = 0; // Num of samples with same direction relative to the least one added
                var sameDirTo1Min = 0; // Num of samples with same direction relative to the least one added

                for (var j = oscillationDetailsInfo.SamplesInWindowList.Count - 2; 0 <= j; j--)
                {
                    if (oscillationDetailsInfo.SamplesInWindowList[j] < oscillationDetailsInfo.SamplesInWindowList[j + 1])
                    {
                        sameDirTo1Max++;
                    }
                    else if (oscillationDetailsInfo.SamplesInWindowList[j] > oscillationDetailsInfo.SamplesInWindowList[j + 1])
                    {
                        sameDirTo1Min++;
                    }

                    if ((sameDirTo1Min > 0) && (sameDirTo1Max > 0)) // The new value can no longer be a potential extremum point
                    {
                        break;
                    }

                    if (sameDirTo1Max > 1) // Maximum point is at the start of a window
                    {
                        // Two rises in a row toward val, with no fall between them, put val on a
                        // rising stretch, so a minimum before it is sought. First, val itself must
                        // be far enough from the window extremes. Example: [2, 4, 7] with val 7
                        // gives 4 < 7, then 2 < 4.
                        if (IsPotentialExtermumForCurVal(limitVal, oscillationDetailsInfo, val, refType) == false)
                        {
                            break;
                        }
                        AddMinExtermumIfOverLimit(limitVal, oscillationDetailsInfo, val, curSampleTime, refType);
                        return;
                    }

                    if (sameDirTo1Min > 1) // Minimum point is at the start of a window
                    {
                        // Mirror case: two falls in a row lead to a search for a maximum before
                        // val.
                        if (IsPotentialExtermumForCurVal(limitVal, oscillationDetailsInfo, val, refType) == false)
                        {
                            break;
                        }

                        AddMaxExtermumIfOverLimit(limitVal, oscillationDetailsInfo, val, curSampleTime, refType);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether val is far enough from the window extremes to be an extremum: the larger
        /// of its distances to the maximum and to the minimum is compared with the limit. Example:
        /// maximum 10, minimum 4 and val 7 give distances 3 and 3; for PrevEvent this becomes 3 / 4
        /// * 100 = 75.
        /// </summary>
        private static bool IsPotentialExtermumForCurVal(float limitVal, OscillationDetailsInfo oscillationDetailsInfo, float val, ReferenceTypeEnum refType)
        {
            var diffFromMax = Math.Abs(oscillationDetailsInfo.MaxValInWindow - val);
            var diffFromMin = Math.Abs(val - oscillationDetailsInfo.MinValInWindow);
            var maxDiff = diffFromMax > diffFromMin ? diffFromMax : diffFromMin;
            if (refType == ReferenceTypeEnum.PrevEvent)
            {
                maxDiff = Math.Abs(maxDiff / oscillationDetailsInfo.MinValInWindow) * 100; // handcrafted for relative change;
            }

            var isEvaluateResultSuccess = false;
            EvaluateOperatorResult(DeviationEqualityEnum.OutOf, maxDiff, limitVal, ref isEvaluateResultSuccess); // compare diff with the prm limit

            return isEvaluateResultSuccess;
        }

        /// <summary>
        /// Looks back from the sample before val for the peak of the rise that came before the
        /// current fall. Every sample is offered to UpdateMaxDiff. A forward rise seen going back
        /// counts once, and a second in a row ends the scan. If a sample qualified, it is recorded
        /// as a maximum, the search flips to minimum, and val becomes the candidate; reaching the
        /// window start without two rises in a row adds nothing.
        /// </summary>
        private static void AddMaxExtermumIfOverLimit(float limitVal, OscillationDetailsInfo oscillationDetailsInfo, float val, long curSampleTime, ReferenceTypeEnum refType)
        {
            var maxDiff = 0f;
            var valInMaxDiff = 0f;
            var timeOfMaxDiff = 0L;

            var idx = 0;
            for (var j = oscillationDetailsInfo.SamplesInWindowList.Count - 2; 0 <= j; j--)
            {
                // UpdateMaxDiff runs before the direction check, so the sample at which the turn
                // is seen is also a candidate.
                UpdateMaxDiff(limitVal, oscillationDetailsInfo, val, refType, ref maxDiff, ref valInMaxDiff, ref timeOfMaxDiff, j);

                if (oscillationDetailsInfo.SamplesInWindowList[j] < oscillationDetailsInfo.SamplesInWindowList[j + 1])
                {
                    if (idx > 0)
                    {
                        if (maxDiff != 0)
                        {
                            // Recognized new max
                            var secondPoint = new ExtermumPointInfo(timeOfMaxDiff, valInMaxDiff, ExtermumEnum.Max);
                            oscillationDetailsInfo.ExtermumPoints.Add(secondPoint);
                            oscillationDetailsInfo.ExtermumSearchType = ExtermumSearchEnum.SearchMin;
                            oscillationDetailsInfo.CurExtermumVal = val;
                            oscillationDetailsInfo.CurExtermumTime = curSampleTime;
                            break;
                        }
                        break;
                    }
                    idx++;
                }
                else
                {
                    idx = 0;
                }
            }
        }

        /// <summary>
        /// Mirror of AddMaxExtermumIfOverLimit: two forward falls in a row, seen going back, mark
        /// the trough before the current rise, and the farthest qualifying sample becomes a
        /// minimum.
        /// </summary>
        private static void AddMinExtermumIfOverLimit(float limitVal, OscillationDetailsInfo oscillationDetailsInfo, float val, long curSampleTime, ReferenceTypeEnum refType)
        {
            var maxDiff = 0f;
            var valInMaxDiff = 0f;
            var timeOfMaxDiff = 0L;

            var idx = 0;
            for (var j = oscillationDetailsInfo.SamplesInWindowList.Count - 2; 0 <= j; j--)
            {
                UpdateMaxDiff(limitVal, oscillationDetailsInfo, val, refType, ref maxDiff, ref valInMaxDiff, ref timeOfMaxDiff, j);

                if (oscillationDetailsInfo.SamplesInWindowList[j] > oscillationDetailsInfo.SamplesInWindowList[j + 1])
                {
                    if (idx > 0)
                    {
                        if (maxDiff != 0)
                        {
                            // Recognized new min
                            var secondPoint = new ExtermumPointInfo(timeOfMaxDiff, valInMaxDiff, ExtermumEnum.Min);
                            oscillationDetailsInfo.ExtermumPoints.Add(secondPoint);
                            oscillationDetailsInfo.ExtermumSearchType = ExtermumSearchEnum.SearchMax;
                            oscillationDetailsInfo.CurExtermumVal = val;
                            oscillationDetailsInfo.CurExtermumTime = curSampleTime;
                            break;
                        }
                        break;
                    }
                    idx++;
                }
                else
                {
                    idx = 0;
                }
            }
        }

        /// <summary>
        /// Measures the gap between val and the sample at sampleNum, and keeps that sample when the
        /// gap is beyond the limit and larger than any kept so far. The percentage is taken against
        /// the smaller of the two values, so direction doesn't matter: val 12 against 10 and val 10
        /// against 12 both give 2 / 10 * 100 = 20. The absolute gap is used unless the reference is
        /// PrevEvent. Since the callers start maxDiff at 0, a 0 afterwards means no sample
        /// qualified.
        /// </summary>
        private static void UpdateMaxDiff(float limitVal, OscillationDetailsInfo oscillationDetailsInfo, float val, ReferenceTypeEnum refType, ref float maxDiff, ref float valInMaxDiff, ref long timeOfMaxDiff, int sampleNum)
        {
            var diff = Math.Abs(val - oscillationDetailsInfo.SamplesInWindowList[sampleNum]);
            float percentageDiff;
            if (val > oscillationDetailsInfo.SamplesInWindowList[sampleNum])
                percentageDiff = Math.Abs(diff / oscillationDetailsInfo.SamplesInWindowList[sampleNum]) * 100;
            else
                percentageDiff = Math.Abs(diff / val) * 100;

            var relevantDiff = refType == ReferenceTypeEnum.PrevEvent ? percentageDiff : diff;

            var isEvaluateResultSuccess = false;
            EvaluateOperatorResult(DeviationEqualityEnum.OutOf, relevantDiff, limitVal, ref isEvaluateResultSuccess); // compare diff with the prm limit

            // A NaN sample gives a NaN gap, and comparing maxDiff with NaN is false, so NaN slots
            // are never kept.
            if (isEvaluateResultSuccess && maxDiff < relevantDiff)
            {
                timeOfMaxDiff = oscillationDetailsInfo.SamplesTimeInWindowList[sampleNum];
                valInMaxDiff = oscillationDetailsInfo.SamplesInWindowList[sampleNum];
                maxDiff = relevantDiff;
            }
        }
    }
}
