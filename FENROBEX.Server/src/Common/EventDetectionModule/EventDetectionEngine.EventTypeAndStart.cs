/*
 * Picks how one time range of measured samples is checked for an event, based on the configured
 * sub-engine, and handles the point where a run of successful intervals becomes an event start.
 * CheckEventType reads the deviation settings once and prepares what the chosen sub-engine needs:
 * configuration values, user-defined limits, reference data or sample-window sizes. It then hands
 * off to that sub-engine's validity check, and the generic sub-engine is split further by
 * reference type in HandleGenericSubEngine. CheckEventStart takes one sample index with its
 * measured and reference values, updates the interval counts and value statistics, and runs the
 * cancel conditions. It then moves the shared CalculationEventDetails from SearchStart to
 * SearchEndOrCancel, adding a start PQEvent when the configuration allows one.
 */
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Transient;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Components;
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.EventDetectionModule.Enums;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {

        #region Manage Event Type

        /// <summary>
        /// Dispatches on eventConfiguration.SubEngineType. Each branch prepares its limits or
        /// window sizes in eventDetectionDetails and calculationEventDetails, then calls the
        /// matching validity check, which receives the success counter and state by ref. A
        /// SubEngineType value with no case below does nothing.
        /// </summary>
        private static void CheckEventType(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList, bool isCancelDetectExist, long tempStartTimeTicks, long tempEndTimeTicks, ParameterDataAndTimeRange<float> newPrmDataAndTimeRange,
            ref int numOfSucceedingSuccessIntervals, ref EventDetectionDetails eventDetectionDetails, ref CalculationEventDetails calculationEventDetails)
        {
            Guid meterId = comp.CompGuid;
            // The list is passed by ref into the handlers below. This method does not write it
            // back into calculationEventDetails afterwards.
            List<CancelDetectionDetails> cancelDetectionDetailsList = calculationEventDetails.CancelDetectionDetailsList;
            // The deviation flags and ratios are copied into locals once, before dispatch, so
            // every branch works with the values as they were on entry.
            bool isDeviationAExist = eventDetectionDetails.IsDeviationAExist;
            bool isDeviationBExist = eventDetectionDetails.IsDeviationBExist;
            float deviationARatio = eventDetectionDetails.DeviationARatio;
            float deviationBRatio = eventDetectionDetails.DeviationBRatio;

            SubEngineEnum subEngineEnum = eventConfiguration.SubEngineType;
            switch (subEngineEnum)
            {
                case SubEngineEnum.Generic:
                {
                    HandleGenericSubEngine(comp, eventConfiguration, eventDetection, otherEventDetection, cancelEventDetectionList, isCancelDetectExist,
                        tempStartTimeTicks, tempEndTimeTicks, newPrmDataAndTimeRange, ref numOfSucceedingSuccessIntervals, ref eventDetectionDetails, ref calculationEventDetails,
                        ref cancelDetectionDetailsList, isDeviationAExist, isDeviationBExist, deviationARatio, deviationBRatio);
                    break;
                }
                case SubEngineEnum.RapidVoltageChange: //RVC
                {
                    // long.MinValue marks a window size that is not set yet. The size is worked
                    // out only on the first call while still searching for a start.
                    if (calculationEventDetails.RVCObservationWindowStatistics.NumOfSamplesDefinedInWindow == long.MinValue && 
                        calculationEventDetails.CalculationEventStateType == Enums.CalculationEventEnum.SearchStart)
                    {
                        if (eventDetection.IsMinimumHysteresisInTicks)
                        {
                            // The hysteresis is a tick duration here, so it is turned into a
                            // sample count. For example, 4,000,000 ticks over a 1,000,000-tick
                            // sample interval gives a 4-sample window.
                            calculationEventDetails.RVCObservationWindowStatistics.NumOfSamplesDefinedInWindow = 
                                eventDetection.MinimumHysteresisDuration / eventDetectionDetails.IntervalBetweenSamplesDuration;
                        }
                        else
                        {
                            // Here the hysteresis is already a count of samples, so it is used
                            // directly as the window size.
                            calculationEventDetails.RVCObservationWindowStatistics.NumOfSamplesDefinedInWindow = eventDetection.MinimumHysteresisDuration;
                        }
                        // The detail's hysteresis drops to 1 during the start search. The real
                        // window size is kept separately in NumOfSamplesDefinedInWindow.
                        eventDetectionDetails.MinimumHysteresisDuration = 1;
                    }

                    if (calculationEventDetails.CalculationEventStateType == Enums.CalculationEventEnum.SearchEndOrCancel)
                    {
                        // In the end-or-cancel state the window size is copied back into the
                        // hysteresis on every call, replacing the 1 set during the start search.
                        eventDetectionDetails.MinimumHysteresisDuration = calculationEventDetails.RVCObservationWindowStatistics.NumOfSamplesDefinedInWindow;
                    }

                    // Picks the configuration value that applies to this time range. The result is
                    // then copied into calculationEventDetails so that later event values use it.
                    FindCurrentConfValForTimeRange(eventDetection, tempStartTimeTicks, tempEndTimeTicks, eventDetectionDetails, isDeviationBExist, deviationARatio, deviationBRatio);                   
                    calculationEventDetails.CurrentUsedConfigurationVal = eventDetectionDetails.CurConfVal; //Only one time data per event

                    // The RVC check gets the by-ref success counter and state, so it decides
                    // whether this range starts, continues or cancels an event.
                    CheckMsrPrmValidityForRVC(comp, eventConfiguration, eventDetectionDetails, eventDetection, otherEventDetection, cancelEventDetectionList, newPrmDataAndTimeRange, isCancelDetectExist, isDeviationAExist, isDeviationBExist, ref numOfSucceedingSuccessIntervals,
                                        ref cancelDetectionDetailsList, ref calculationEventDetails);
                    break;
                }
                case SubEngineEnum.PositiveTransient:
                case SubEngineEnum.NegativeTransient:
                case SubEngineEnum.TransientInterruption:
                {                

                    // Positive and negative transients set TransienteType. TransientInterruption
                    // leaves whatever value calculationEventDetails already holds.
                    if (eventConfiguration.SubEngineType == SubEngineEnum.PositiveTransient)
                    {
                        calculationEventDetails.TransienteType = TransienteTypeEnum.Positive;
                    }
                    else if (eventConfiguration.SubEngineType == SubEngineEnum.NegativeTransient)
                    {
                        calculationEventDetails.TransienteType = TransienteTypeEnum.Negative;
                    }                   

                    FindCurrentConfValForTimeRange(eventDetection, tempStartTimeTicks, tempEndTimeTicks, eventDetectionDetails, isDeviationBExist, deviationARatio, deviationBRatio);
                    calculationEventDetails.CurrentUsedConfigurationVal = eventDetectionDetails.CurConfVal; //Only one time data per event

                    // Filled by LoadDataForRefMsrPrm and then compared against the measured data
                    // in the transient validity check.
                    ParameterDataAndTimeRange<float> refParameterData;
                    LoadDataForRefMsrPrm(eventConfiguration, eventDetection, 
                        tempStartTimeTicks, tempEndTimeTicks, newPrmDataAndTimeRange, 
                        eventDetectionDetails, comp, ref calculationEventDetails, out refParameterData);

                    CheckMsrPrmValidityForTransient(comp, eventConfiguration, eventDetection, otherEventDetection, eventDetectionDetails,
                        cancelEventDetectionList, newPrmDataAndTimeRange, refParameterData, isCancelDetectExist,
                        ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref calculationEventDetails);

                    break;
                }
                case SubEngineEnum.Oscillation:
                {

                    // Only these three reference types do any work here. Any other reference type
                    // goes straight on to the window setup.
                    ReferenceTypeEnum referenceType = eventDetection.RefType;
                    switch (referenceType)
                    {
                        case ReferenceTypeEnum.PreviousInterval:
                        case ReferenceTypeEnum.NominalVoltage:
                        {
                                FindCurrentConfValForTimeRange(eventDetection, tempStartTimeTicks, tempEndTimeTicks, eventDetectionDetails, isDeviationBExist, deviationARatio, deviationBRatio);
                                calculationEventDetails.CurrentUsedConfigurationVal = eventDetectionDetails.CurConfVal; //Only one time data per event
                            break;
                        }
                            
                        case ReferenceTypeEnum.UserDefined:
                        {
                            // NaN means the user-defined limit has not been built yet for this
                            // detail. It is computed and added once, and later calls skip it, so
                            // FinalLimitList does not gain duplicate entries.
                            if (float.IsNaN(eventDetectionDetails.UserDefinedVal))
                            {
                                float userDefinedRefVal = float.NaN;
                                eventDetectionDetails.UserDefinedVal = eventDetection.UserDefinedVal;
                                if (eventDetection.IsDeviationInPercent)
                                {
                                    // Oscillation builds only limit A, either as a percentage of
                                    // the user value with a mirrored limit or as a plain
                                    // difference using DeviationValA.
                                    userDefinedRefVal = CalcLimitForPercentDeviation(eventDetectionDetails.UserDefinedVal, deviationARatio, HandleMinusRefEnum.MirrorLimit);
                                }
                                else
                                {
                                    userDefinedRefVal = CalcLimitForDiffDeviation(eventDetectionDetails.UserDefinedVal, eventDetection.DeviationValA);
                                }
                                eventDetectionDetails.FinalLimitList.Add(userDefinedRefVal);
                            }
                            break;
                        }
                    }
                    // Same unset-window sentinel as the RVC case. Oscillation also keeps the
                    // window's duration in ticks alongside its sample count.
                    if (calculationEventDetails.OscillationDetails.NumOfSamplesDefinedInWindow == long.MinValue && 
                        calculationEventDetails.CalculationEventStateType == Enums.CalculationEventEnum.SearchStart) 
                    {
                        if (eventDetection.IsMinimumHysteresisInTicks)
                        {
                            calculationEventDetails.OscillationDetails.OscillationWindowDuration = eventDetection.MinimumHysteresisDuration;
                            // The division is done in double and then truncated. For example,
                            // 2,500,000 ticks over a 1,000,000-tick interval gives 2.5, which
                            // becomes a 2-sample window.
                            calculationEventDetails.OscillationDetails.NumOfSamplesDefinedInWindow = (long)((double)eventDetection.MinimumHysteresisDuration / eventDetectionDetails.IntervalBetweenSamplesDuration);
                        }
                        else
                        {
                            // With the hysteresis given in samples, the duration is worked out
                            // instead. For example, 5 samples times a 200,000-tick interval gives
                            // a 1,000,000-tick window.
                            calculationEventDetails.OscillationDetails.OscillationWindowDuration = eventDetection.MinimumHysteresisDuration * eventDetectionDetails.IntervalBetweenSamplesDuration;
                            calculationEventDetails.OscillationDetails.NumOfSamplesDefinedInWindow = eventDetection.MinimumHysteresisDuration;
                        }
                        // As for RVC, the start search runs with a hysteresis of 1 while the
                        // window governs the oscillation check.
                        eventDetectionDetails.MinimumHysteresisDuration = 1;
                    }

                    CheckMsrPrmValidityForOscillation(comp, eventConfiguration, eventDetectionDetails, eventDetection, otherEventDetection, cancelEventDetectionList, newPrmDataAndTimeRange, isCancelDetectExist, ref numOfSucceedingSuccessIntervals,
                                        ref cancelDetectionDetailsList, ref calculationEventDetails);
                    break;
                }

                // Unlike the other sub-engines, this branch does not call
                // FindCurrentConfValForTimeRange, so CurrentUsedConfigurationVal is not refreshed
                // here.
                case SubEngineEnum.CurrentDistortion:
                {
                    CheckMsrPrmValidityForCurrentDistortion(comp, eventConfiguration, eventDetectionDetails, eventDetection,
                        cancelEventDetectionList, newPrmDataAndTimeRange, isCancelDetectExist, isDeviationAExist, isDeviationBExist, true,
                        ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref calculationEventDetails);
                    break;
                }
            }
           
        }

        /// <summary>
        /// Handles the generic sub-engine by reference type. Each case prepares its reference (user
        /// limits, configuration value, loaded reference data, or an averaging count) and then
        /// calls a CheckMsrPrmValidity overload. The overload depends on whether both deviations A
        /// and B are set or only one.
        /// </summary>
        private static void HandleGenericSubEngine(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration,
            EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList, bool isCancelDetectExist, 
            long tempStartTimeTicks, long tempEndTimeTicks, ParameterDataAndTimeRange<float> newPrmDataAndTimeRange,
            ref int numOfSucceedingSuccessIntervals, ref EventDetectionDetails eventDetectionDetails, ref CalculationEventDetails calculationEventDetails,
            ref List<CancelDetectionDetails> cancelDetectionDetailsList, bool isDeviationAExist, bool isDeviationBExist, float deviationARatio, float deviationBRatio)
        {
            ReferenceTypeEnum referenceType = eventDetection.RefType;
            switch (referenceType)
            {
                case ReferenceTypeEnum.UserDefined:
                {
                    // NaN means this detail's user-defined limits are not built yet. They are
                    // built once and reused on later calls.
                    if (float.IsNaN(eventDetectionDetails.UserDefinedVal))
                    {
                        float userDefinedRefValA = float.NaN;
                        float userDefinedRefValB = float.NaN;
                        eventDetectionDetails.UserDefinedVal = eventDetection.UserDefinedVal;
                        // In percent mode each limit comes from the user value and that
                        // deviation's ratio, with negative references mirrored. Otherwise the
                        // deviation value is applied as a plain difference.
                        if (eventDetection.IsDeviationInPercent)
                        {
                            userDefinedRefValA = CalcLimitForPercentDeviation(eventDetectionDetails.UserDefinedVal, deviationARatio, HandleMinusRefEnum.MirrorLimit);
                            if (isDeviationBExist)
                            {
                                userDefinedRefValB = CalcLimitForPercentDeviation(eventDetectionDetails.UserDefinedVal, deviationBRatio, HandleMinusRefEnum.MirrorLimit);
                            }
                        }
                        else
                        {
                            userDefinedRefValA = CalcLimitForDiffDeviation(eventDetectionDetails.UserDefinedVal, eventDetection.DeviationValA);
                            if (isDeviationBExist)
                            {
                                userDefinedRefValB = CalcLimitForDiffDeviation(eventDetectionDetails.UserDefinedVal, eventDetection.DeviationValB);
                            }
                        }
                        // Limit A is always added first and limit B second, only when B exists.
                        // The checks can therefore rely on index 0 being A and index 1 being B.
                        eventDetectionDetails.FinalLimitList.Add(userDefinedRefValA);
                        if (isDeviationBExist)
                        {
                            eventDetectionDetails.FinalLimitList.Add(userDefinedRefValB);
                        }
                    }

                    // The non-short-circuit & reads both flags. The two-limit overload gets
                    // MaximumEventDuration instead of the flags. Return and break end the method
                    // the same way here, since nothing follows the switch.
                    if (isDeviationAExist & isDeviationBExist)
                    {
                        CheckMsrPrmValidityForUserDefined(comp, eventConfiguration, eventDetectionDetails.FinalLimitList, eventDetection, otherEventDetection, cancelEventDetectionList, newPrmDataAndTimeRange, isCancelDetectExist, eventConfiguration.MaximumEventDuration,
                            ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        return;
                    }

                    CheckMsrPrmValidityForUserDefined(comp, eventConfiguration, eventDetectionDetails.FinalLimitList, eventDetection, otherEventDetection, cancelEventDetectionList, newPrmDataAndTimeRange, isCancelDetectExist, isDeviationAExist, isDeviationBExist,
                        ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref calculationEventDetails);
                    break;
                }
                case ReferenceTypeEnum.PreviousInterval:
                case ReferenceTypeEnum.NominalVoltage:
                {
                    // Previous-interval and nominal-voltage references take their limit from the
                    // configuration value that applies to this time range.
                    FindCurrentConfValForTimeRange(eventDetection, tempStartTimeTicks, tempEndTimeTicks, eventDetectionDetails, isDeviationBExist, deviationARatio, deviationBRatio);
                    calculationEventDetails.CurrentUsedConfigurationVal = eventDetectionDetails.CurConfVal; //Only one time data per event

                    if (isDeviationAExist & isDeviationBExist)
                    {
                        CheckMsrPrmValidity(comp, eventConfiguration, eventDetectionDetails, eventDetection, otherEventDetection, cancelEventDetectionList, newPrmDataAndTimeRange, isCancelDetectExist, eventConfiguration.MaximumEventDuration,
                           ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        return;
                    }

                    CheckMsrPrmValidity(comp, eventConfiguration, eventDetectionDetails, eventDetection, otherEventDetection, cancelEventDetectionList, newPrmDataAndTimeRange, isCancelDetectExist, isDeviationAExist, isDeviationBExist,
                        ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref calculationEventDetails);
                    break;
                }
                case ReferenceTypeEnum.OtherMeasurementParameter:
                {
                    ParameterDataAndTimeRange<float> refParameterData;
                    // The reference comes from another measurement parameter, loaded for the same
                    // time range and passed to the overload that takes refParameterData.
                    LoadDataForRefMsrPrm(eventConfiguration, eventDetection, 
                        tempStartTimeTicks, tempEndTimeTicks, newPrmDataAndTimeRange,
                        eventDetectionDetails, comp, ref calculationEventDetails, out refParameterData);

                    if (isDeviationAExist & isDeviationBExist)
                    {
                        CheckMsrPrmValidity(comp, eventConfiguration, eventDetection, otherEventDetection, eventDetectionDetails, cancelEventDetectionList, newPrmDataAndTimeRange, refParameterData, isCancelDetectExist,
                            ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        return;
                    }

                    CheckMsrPrmValidity(comp, eventConfiguration, eventDetection, otherEventDetection, eventDetectionDetails, cancelEventDetectionList, newPrmDataAndTimeRange, refParameterData, isCancelDetectExist, isDeviationAExist, isDeviationBExist,
                        ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref calculationEventDetails);
                    break;
                }
                case ReferenceTypeEnum.SameMeasurementParameter:
                {
                    if (isDeviationAExist & isDeviationBExist)
                    {
                        // The reference is built from this parameter's own recent values, averaged
                        // over NumOfIntervalsForAvgCalc intervals.
                        CheckMsrPrmValidity(comp, eventConfiguration, eventDetection, otherEventDetection, cancelEventDetectionList, eventDetection.NumOfIntervalsForAvgCalc, newPrmDataAndTimeRange, isCancelDetectExist,
                            ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref eventDetectionDetails, ref calculationEventDetails);
                        return;
                    }

                    CheckMsrPrmValidity(comp, eventConfiguration, eventDetection, otherEventDetection, cancelEventDetectionList, eventDetection.NumOfIntervalsForAvgCalc, newPrmDataAndTimeRange, isCancelDetectExist, isDeviationAExist, isDeviationBExist,
                        ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref eventDetectionDetails, ref calculationEventDetails);
                    break;
                }
                case ReferenceTypeEnum.ZeroAsBaseInAbsoluteVal:
                {
                    if (isDeviationAExist & isDeviationBExist)
                    {
                        // Same overload as the same-parameter case, but it passes 1 where that
                        // case passes NumOfIntervalsForAvgCalc.
                        CheckMsrPrmValidity(comp, eventConfiguration, eventDetection, otherEventDetection, cancelEventDetectionList, 1, newPrmDataAndTimeRange, isCancelDetectExist,
                            ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref eventDetectionDetails, ref calculationEventDetails);
                        return;
                    }

                    CheckMsrPrmValidity(comp, eventConfiguration, eventDetection, otherEventDetection, cancelEventDetectionList, 1, newPrmDataAndTimeRange, isCancelDetectExist, isDeviationAExist, isDeviationBExist,
                        ref numOfSucceedingSuccessIntervals, ref cancelDetectionDetailsList, ref eventDetectionDetails, ref calculationEventDetails);
                    break;
                }
            }
        }

        #region Manage Event Start

        /// <summary>
        /// Updates event progress for sample index i. It adds the interval to the running event
        /// statistics when operation logic exists, then runs cancel conditions or moves to
        /// SearchEndOrCancel. If the event was cancelled or is waiting to stabilise, it falls back
        /// to SearchStart and resets the counter. Otherwise it records a start PQEvent when the
        /// state ends at SearchEndOrCancel.
        /// </summary>
        private static void CheckEventStart(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, List<EventDetection> cancelEventDetectionList,
            EventDetection eventDetection,
            ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, float avgOfLastNSamples, bool isCancelDetectExist,
            bool isOperationsLogicExist, int i, bool isNumOfSuccessBigEnough, float msrVal, float refVal, ref int numOfSucceedingSuccessIntervals,
            ref bool isEventCanceled, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            if (isOperationsLogicExist)
            {
                // A counter of 1 marks the first interval of a new run. The run's counts and start
                // time restart here. For example, the third success in a row brings both counts to
                // 3 through the else branch.
                if (numOfSucceedingSuccessIntervals == 1)
                {
                    calculationEventDetails.TotalNumOfIntervalsOfEvent = 1;
                    calculationEventDetails.NumOfValidIntervalsOfEvent = 1; //always start with valid interval
                    calculationEventDetails.EventStartTime = parameterDataAndTimeRangeSample.StartTimeList[i];
                    // The statistics are cleared before the first values are added, so figures
                    // from an earlier run never mix into this one.
                    ResetValueAndDeviationCalculation(ref calculationEventDetails);
                    PrepareValueAndDeviationCalculation(msrVal, refVal, calculationEventDetails.CurrentUsedConfigurationVal, ref calculationEventDetails);
                }
                else
                {
                    calculationEventDetails.TotalNumOfIntervalsOfEvent++;
                    calculationEventDetails.NumOfValidIntervalsOfEvent++;                   
                    PrepareValueAndDeviationCalculation(msrVal, refVal, calculationEventDetails.CurrentUsedConfigurationVal, ref calculationEventDetails);
                }
            }

            // Enough successes with cancel conditions: all conditions are checked together, and
            // the state moves to SearchEndOrCancel whatever isEventCanceled returns. A cancel
            // undoes that move further down through stabilization mode.
            if (isNumOfSuccessBigEnough && isCancelDetectExist)
            {
                CancelDetection(exploreEventConfiguration, cancelEventDetectionList, avgOfLastNSamples, i,
                    isNumOfSuccessBigEnough, false, ref calculationEventDetails, out isEventCanceled);
                calculationEventDetails.ActivateThreshold = refVal;
                calculationEventDetails.StartTimeToSearchEndEvent = parameterDataAndTimeRangeSample.EndTimeList[i];
                calculationEventDetails.CalculationEventStateType = Enums.CalculationEventEnum.SearchEndOrCancel;
            }
            else if (isCancelDetectExist)
            {
                // isEventCanceled is overwritten by each CancelDetection call. This flag keeps an
                // earlier condition's cancel from being cleared by a later one.
                bool isAnyConditionCanceled = false;
                for (int j = 0; j < cancelEventDetectionList.Count; j++)
                {
                    // A condition is only checked in stabilization mode, when it must keep its
                    // samples, when its own hysteresis spans several intervals, or once the run is
                    // longer than one interval.
                    if (calculationEventDetails.IsWaitingForStabilizationMode || 
                        cancelDetectionDetailsList[j].IsNeedToSaveLastCancelMsrPrmSamples || 
                        cancelDetectionDetailsList[j].MinimumHysteresisDuration > 1 ||
                        numOfSucceedingSuccessIntervals > 1
                        ) //Else we do nothing
                    {
                        // Each condition keeps its own success count, read out by index, updated
                        // by ref, and stored back. cancelDetectionDetailsList and
                        // NumOfIntervalsOfSuccessCancelEventList must be at least as long as
                        // cancelEventDetectionList.
                        int calcNumOfSuccessIntervals = calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList[j];
                        CancelDetection(exploreEventConfiguration, cancelEventDetectionList[j], avgOfLastNSamples, i, cancelDetectionDetailsList[j],
                        isNumOfSuccessBigEnough, false, ref calcNumOfSuccessIntervals, ref calculationEventDetails, out isEventCanceled);
                        calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList[j] = calcNumOfSuccessIntervals;
                        isEventCanceled |= isAnyConditionCanceled;
                        if (isEventCanceled)
                        {
                            // A cancel throws away the run of intervals counted so far. Later
                            // conditions still run, but the cancel is kept.
                            isAnyConditionCanceled = true;
                            numOfSucceedingSuccessIntervals = 0;
                        }
                    }                        
                }
            }
            else if (isNumOfSuccessBigEnough)
            {
                calculationEventDetails.ActivateThreshold = refVal;
                calculationEventDetails.StartTimeToSearchEndEvent = parameterDataAndTimeRangeSample.EndTimeList[i];
                calculationEventDetails.CalculationEventStateType = Enums.CalculationEventEnum.SearchEndOrCancel;
            }

            // A cancel enters stabilization mode. Without operation logic a non-cancelled call
            // clears both flags. With operation logic and no cancel, the flags are left as they
            // were.
            if (isEventCanceled)
            {
                calculationEventDetails.IsWaitingForStabilizationMode = true;
            }
            else if (!isOperationsLogicExist)
            {
                calculationEventDetails.IsWaitingForStabilizationMode = false;
                calculationEventDetails.IsEventAlreadyCanceled = false;
            }

            // Stabilization mode overrides any move made above. The state returns to SearchStart
            // and the run restarts from 0, so no start event is built on this call.
            if (calculationEventDetails.IsWaitingForStabilizationMode)
            {
                calculationEventDetails.CalculationEventStateType = Enums.CalculationEventEnum.SearchStart;
                numOfSucceedingSuccessIntervals = 0;
            }

            #region CreateStartEvent

            // A start event is recorded on any call that leaves the state at SearchEndOrCancel, as
            // long as the configuration allows start events.
            if (calculationEventDetails.CalculationEventStateType == Enums.CalculationEventEnum.SearchEndOrCancel &&
                exploreEventConfiguration.IsCanBeStartEvent)
            {
                PQEvent pqEvent = BuildStartEvent(comp, exploreEventConfiguration, calculationEventDetails);
                calculationEventDetails.PQEventList.Add(pqEvent);
            }

            #endregion
        }

        #endregion

        #endregion

    }
}
