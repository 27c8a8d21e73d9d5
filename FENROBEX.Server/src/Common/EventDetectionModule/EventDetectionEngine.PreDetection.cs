/*
 * Runs the pre-detection stage of the event detection engine. It picks a checking routine by
 * sub-engine type and then by reference type. The reference is a user-defined value, a time-ranged
 * configuration value, a merged second parameter, or a running average. Limits derived from that
 * reference are compared with the new samples. The state shared between calls is held in
 * calculationEventDetails.PreStartEventDetectionDetails: cached limits, ratios, the user value and
 * the running sums. The count of successive successful intervals is passed by ref. Cached limits
 * are built on the first call and reused afterwards. The low-res end-event details are built
 * lazily from the pre-start details.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Transient;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using System;
using System.Collections.Generic;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// Looks up the configuration value that applies at a timestamp, using the parallel lists
        /// ConfStartTimeList, ConfEndTimeList and MsrPrmConfList, which share indices. If no entry
        /// applies, it falls back to the first configuration value. If the value list is empty, it
        /// throws.
        /// </summary>
        private static float FindConfValForTimeStamp(EventDetectionDetails eventDetectionDetails, long endTimeOfTimeStamp)
        {
            float val = float.NaN;
            // Linear scan in list order, so the first matching range wins when ranges overlap;
            // ConfEndTimeList and MsrPrmConfList must be at least as long as ConfStartTimeList.
            for (int confCounter = 0; confCounter < eventDetectionDetails.ConfStartTimeList.Count; confCounter++)
            {
                // The range is open at the start and closed at the end: for start 100 and end 200,
                // timestamp 200 matches and timestamp 100 does not.
                if (eventDetectionDetails.ConfStartTimeList[confCounter] < endTimeOfTimeStamp && endTimeOfTimeStamp <= eventDetectionDetails.ConfEndTimeList[confCounter])
                {
                    val = eventDetectionDetails.MsrPrmConfList[confCounter];
                    break;
                }
            }

            // NaN doubles as the "not found" marker, so a matched entry whose own value is NaN
            // also falls through to the first-entry fallback.
            if (float.IsNaN(val))
            {
                if (eventDetectionDetails.MsrPrmConfList.Count > 0)
                {
                    val = eventDetectionDetails.MsrPrmConfList[0];
                }
                else
                {
                    throw new Exception("Event Engine: error getting configuration");
                }
            }
            return val;
        }


        #region HandlePreDetection
        /// <summary>
        /// Entry point for one pre-detection pass over a time range. The switch is on
        /// SubEngineType, and some branches refresh or build limits before calling the matching
        /// validity check. The ref counter and calculationEventDetails carry state across
        /// successive time ranges.
        /// </summary>
        private static void HandlePreDetectionSubEngine(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration, ref CalculationEventDetails calculationEventDetails, System.Guid compGuid, long tempStartTimeTicks, long tempEndTimeTicks, EventDetection eventPreDetection,
            EventDetectionDetails eventDetectionDetails, ParameterDataContainer<float> newParameterDataContainer, ref int numOfIntervalsOfSuccessPreStartEvent)
        {
            //switch for each of the sub engines (ReferenceAndOrRVC/RVC/transient/swell...)
            switch (eventConfiguration.SubEngineType)
            {
                #region ReferenceAndOrRVC
                // The reference-type sub-engine has its own second-level dispatch on RefType.
                case SubEngineEnum.ReferenceAndOrRVC:
                    HandlePreDetectionRefTypes(comp, eventConfiguration, tempStartTimeTicks, tempEndTimeTicks, eventPreDetection,
                        eventDetectionDetails, newParameterDataContainer, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    break;
                #endregion
                #region RVC
                case SubEngineEnum.RapidVoltageChange:
                    CheckMsrPrmValidityForRVC(eventConfiguration, eventPreDetection, newParameterDataContainer, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    break;
                #endregion
                #region Transient
                // Transient, Swell and Sag share one path: first refresh the configuration-derived
                // limits for this time range, then run the transient check against them.
                case SubEngineEnum.Transient:
                case SubEngineEnum.Swell:
                case SubEngineEnum.Sag:
                    FindCurrentConfValForTimeRange(eventPreDetection, tempStartTimeTicks, tempEndTimeTicks, eventDetectionDetails, eventDetectionDetails.IsDeviationBExist, eventDetectionDetails.DeviationARatio, eventDetectionDetails.DeviationBRatio);
                    CheckMsrPrmValidityForTransient(eventConfiguration, eventPreDetection, newParameterDataContainer, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    break;
                #endregion
                #region Oscillation
                case SubEngineEnum.Oscillation:
                    // For oscillation, configuration-based references refresh their limits on
                    // every range. A user-defined reference builds its limit once, and the NaN
                    // check on UserDefinedVal is what makes that happen once.
                    if (((ReferenceTypeEnum)eventPreDetection.RefType == ReferenceTypeEnum.QuantityAndPhase ||
                        (ReferenceTypeEnum)eventPreDetection.RefType == ReferenceTypeEnum.QuantityOrPhases))
                    {
                        FindCurrentConfValForTimeRange(eventPreDetection, tempStartTimeTicks, tempEndTimeTicks, eventDetectionDetails, eventDetectionDetails.IsDeviationBExist, eventDetectionDetails.DeviationARatio, eventDetectionDetails.DeviationBRatio);
                       
                    }
                    else if ((ReferenceTypeEnum)eventPreDetection.RefType == ReferenceTypeEnum.UserDefined && float.IsNaN(eventDetectionDetails.UserDefinedVal))
                    {
                           // Only deviation A is turned into a limit on this path; deviation B is
                           // not considered.
                           float finalLimit = float.NaN;
                      
                        
                            // Storing the user value makes UserDefinedVal non-NaN, so later passes
                            // skip this block and reuse the cached limit.
                            eventDetectionDetails.UserDefinedVal = eventPreDetection.UserDefinedVal;

                            if (eventPreDetection.IsDeviationInPercent) 
                            {
                                // A percent deviation is applied through the deviation ratio, with
                                // negative references handled in MirrorLimit mode.
                                finalLimit = CalcLimitForPercentDeviation(eventDetectionDetails.UserDefinedVal, eventDetectionDetails.DeviationARatio, Transient.Enums.HandleMinusRefEnum.MirrorLimit);
                            }
                            else
                            {
                                // A difference deviation uses the raw DeviationValA instead of the
                                // ratio.
                                finalLimit = CalcLimitForDiffDeviation(eventDetectionDetails.UserDefinedVal, eventPreDetection.DeviationValA);
                            }
                        // FinalLimitList is not created on this path, so it must already exist
                        // before the first oscillation pass with a user-defined reference.
                        eventDetectionDetails.FinalLimitList.Add(finalLimit);
                         
                    }
                    // Runs for every oscillation reference type, including ones that refreshed no
                    // limits above.
                    CheckMsrPrmValidityForOscillation(eventConfiguration, eventPreDetection, newParameterDataContainer, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    break;
                #endregion
                #region Phase Unbalance
                case SubEngineEnum.PhaseUnbalance:
                    // Phase unbalance skips limit preparation here and passes both deviation flags
                    // straight to the comparison.
                    CheckMsrPrmValidity(comp, eventConfiguration, eventPreDetection, newParameterDataContainer, eventDetectionDetails.IsDeviationAExist, eventDetectionDetails.IsDeviationBExist, true, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    break;
                #endregion PhaseUnbalance
                // Sub-engine types not listed have no pre-detection and leave the counter and
                // state untouched.
                default:
                    break;
            }
        }


        /// <summary>
        /// Second-level dispatch for the reference-type sub-engine. Each case prepares the
        /// reference (user value, configuration value, second parameter or average) and then picks
        /// the overload for "both deviations" or "one of them".
        /// </summary>
        private static void HandlePreDetectionRefTypes(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration, long tempStartTimeTicks, long tempEndTimeTicks, EventDetection eventPreDetection,
          EventDetectionDetails eventDetectionDetails, ParameterDataContainer<float> newParameterDataContainer, ref int numOfIntervalsOfSuccessPreStartEvent, ref CalculationEventDetails calculationEventDetails)
        {
            switch ((ReferenceTypeEnum)eventPreDetection.RefType)
            {
                #region UserDefined
                case ReferenceTypeEnum.UserDefined:
                    // A NaN UserDefinedVal acts as "limits not built yet". After the first pass it
                    // holds the configured value, so FinalLimitList is built once per details
                    // object and reused.
                    if (float.IsNaN(eventDetectionDetails.UserDefinedVal))
                    {

                        float limitA = float.NaN;
                        float limitB = float.NaN;

                        eventDetectionDetails.UserDefinedVal = eventPreDetection.UserDefinedVal;
                        // The list is created lazily, so an existing list keeps whatever entries
                        // it already has.
                        if (eventDetectionDetails.FinalLimitList == null)
                        {
                            eventDetectionDetails.FinalLimitList = new List<float>();
                        }
                        float userDefinedVal = eventDetectionDetails.UserDefinedVal;
                        // Percent mode converts the stored ratios into limits. Difference mode
                        // offsets the user value by the raw deviation values.
                        if (eventPreDetection.IsDeviationInPercent) //check what kind of calc should be done according to the config
                        {
                            limitA = CalcLimitForPercentDeviation(userDefinedVal, eventDetectionDetails.DeviationARatio, Transient.Enums.HandleMinusRefEnum.MirrorLimit);
                            if (eventDetectionDetails.IsDeviationBExist == true)
                            {
                                limitB = CalcLimitForPercentDeviation(userDefinedVal, eventDetectionDetails.DeviationBRatio, Transient.Enums.HandleMinusRefEnum.MirrorLimit);
                            }
                        }
                        else
                        {
                            limitA = CalcLimitForDiffDeviation(userDefinedVal, eventPreDetection.DeviationValA);
                            if (eventDetectionDetails.IsDeviationBExist == true)
                            {
                                limitB = CalcLimitForDiffDeviation(userDefinedVal, eventPreDetection.DeviationValB);
                            }
                        }
                        // The list order sets the indices: limit A is always at index 0, and limit
                        // B is at index 1 only when deviation B exists.
                        eventDetectionDetails.FinalLimitList.Add(limitA);
                        if (eventDetectionDetails.IsDeviationBExist == true)
                        {
                            eventDetectionDetails.FinalLimitList.Add(limitB);
                        }
                    }

                    // With both deviations present, the overload without flags is used. Otherwise
                    // the flags tell the comparison which single deviation, and so which list
                    // index, applies.
                    if (eventDetectionDetails.IsDeviationAExist && eventDetectionDetails.IsDeviationBExist)
                    {
                        CheckMsrPrmValidity(eventConfiguration, eventDetectionDetails.FinalLimitList, eventPreDetection, newParameterDataContainer, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    }
                    else
                    {
                        CheckMsrPrmValidity(eventConfiguration, eventDetectionDetails.FinalLimitList, eventPreDetection, newParameterDataContainer,
                            eventDetectionDetails.IsDeviationAExist, eventDetectionDetails.IsDeviationBExist, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    }
                    break;
                #endregion
                #region QuantityOrPhase
                case ReferenceTypeEnum.QuantityAndPhase:
                case ReferenceTypeEnum.QuantityOrPhases:
                    // Configuration-based references are recomputed for every time range, because
                    // the configuration value can change between ranges.
                    FindCurrentConfValForTimeRange(eventPreDetection, tempStartTimeTicks, tempEndTimeTicks, eventDetectionDetails, eventDetectionDetails.IsDeviationBExist, eventDetectionDetails.DeviationARatio, eventDetectionDetails.DeviationBRatio);
                    if (eventDetectionDetails.IsDeviationAExist && eventDetectionDetails.IsDeviationBExist)
                    {
                        CheckMsrPrmValidity(eventConfiguration, eventPreDetection, newParameterDataContainer, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    }
                    else
                    {
                        CheckMsrPrmValidity(eventConfiguration, eventPreDetection, newParameterDataContainer,
                            eventDetectionDetails.IsDeviationAExist, eventDetectionDetails.IsDeviationBExist, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    }
                    break;
                #endregion
                #region TwoQuantitiesOrPhases
                // The reference is a second measured parameter. Its data is merged into
                // low-resolution intervals for the same time range, so it can be compared sample
                // by sample.
                case ReferenceTypeEnum.TwoQuantitiesOrPhases:
                    {
                        ParameterDataAndTimeRange<float> refPrmInLowRes;

                        ParameterDataAndTimeRange<float> refPrmAndTimeRangeInLowRes = calculationEventDetails.refPrmAndTimeRangeInLowRes;
                        long tempLastStartTimeOfLowResData = 0;
                        // The merge resumes after the last interval already merged on an earlier
                        // call. With no earlier data, the start time is 0.
                        if (refPrmAndTimeRangeInLowRes != null && refPrmAndTimeRangeInLowRes.StartTimeList.Count > 0)
                        {
                            tempLastStartTimeOfLowResData = refPrmAndTimeRangeInLowRes.StartTimeList[refPrmAndTimeRangeInLowRes.StartTimeList.Count - 1];
                        }

                        // The merging-in-progress flag is required by the call signature, and this
                        // branch ignores it.
                        bool isStillMergingDataAndTime;//not in use here
                        GetMergedDataAndTimeRange(comp, eventPreDetection.RefMsrPrm, tempStartTimeTicks, tempEndTimeTicks,
                            calculationEventDetails.PreStartEventDetectionDetails.IntervalBetweenSamplesDuration, refPrmAndTimeRangeInLowRes, calculationEventDetails, ref tempLastStartTimeOfLowResData,
                            out refPrmInLowRes, out isStillMergingDataAndTime);
                        // Stored back so the next call can continue merging from where this one
                        // stopped.
                        calculationEventDetails.refPrmAndTimeRangeInLowRes = refPrmInLowRes;

                        if (eventDetectionDetails.IsDeviationAExist && eventDetectionDetails.IsDeviationBExist)
                        {
                            CheckMsrPrmValidity(eventConfiguration, eventPreDetection, newParameterDataContainer, refPrmInLowRes, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                        }
                        else
                        {
                            CheckMsrPrmValidity(eventConfiguration, eventPreDetection, newParameterDataContainer, refPrmInLowRes,
                                eventDetectionDetails.IsDeviationAExist, eventDetectionDetails.IsDeviationBExist, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                        }
                        break;
                    }
                #endregion
                #region AverageQuantityOrPhase
                // The averaging window length comes from the configured number of intervals.
                case ReferenceTypeEnum.AverageQuantityAndPhase:
                    if (eventDetectionDetails.IsDeviationAExist && eventDetectionDetails.IsDeviationBExist)
                    {
                        CheckAvgMsrPrmValidity(eventConfiguration, eventPreDetection, eventPreDetection.NumOfIntervalsForAvgCalc, newParameterDataContainer, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    }
                    else
                    {
                        CheckAvgMsrPrmValidity(eventConfiguration, eventPreDetection, eventPreDetection.NumOfIntervalsForAvgCalc, newParameterDataContainer,
                        eventDetectionDetails.IsDeviationAExist, eventDetectionDetails.IsDeviationBExist, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    }


                    break;
                #endregion
                #region AverageQuantityOrPhases
                // The window length is fixed at 1 here; the two-flag overload chosen when only one
                // deviation exists does not take the window length into its comparison.
                case ReferenceTypeEnum.AverageQuantityOrPhases:
                    if (eventDetectionDetails.IsDeviationAExist && eventDetectionDetails.IsDeviationBExist)
                    {
                        CheckAvgMsrPrmValidity(eventConfiguration, eventPreDetection, 1, newParameterDataContainer, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    }
                    else
                    {
                        CheckAvgMsrPrmValidity(eventConfiguration, eventPreDetection, 1, newParameterDataContainer,
                        eventDetectionDetails.IsDeviationAExist, eventDetectionDetails.IsDeviationBExist, ref numOfIntervalsOfSuccessPreStartEvent, ref calculationEventDetails);
                    }
                    break;
                #endregion
                // Other reference types do nothing in pre-detection.
                default:
                    break;
            }
        }
        #endregion HandlePreDetection


        #region HandleLowResEndEvent
        /// <summary>
        /// Builds the detection details used to search for the event end in low resolution. They
        /// are created only once and cached on calculationEventDetails, so later calls return the
        /// same object even if the pre-start details have changed since.
        /// </summary>
        private static EventDetectionDetails BuildLowResEventDetectionFromPreStartEventDetection(CalculationEventDetails calculationEventDetails)
        {
            if (calculationEventDetails.EndEventInLowResDetectionDetails == null)
            {
                EventDetectionDetails tempPreStartEventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;

                HashSet<QuantityEnum> quantitySetLowRes;
                bool isQuantitySameAsPreStartDetection;
                // Works out which quantities the low-res end search should use, and whether they
                // are the same as the ones used in pre-start detection.
                FindQuantitiesForEndEventInLowRes(calculationEventDetails.PreStartEventDetectionDetails, out quantitySetLowRes, out isQuantitySameAsPreStartDetection);

                calculationEventDetails.EndEventInLowResDetectionDetails = new EventDetectionDetails();
                calculationEventDetails.IsQuantitySameAsPreStartDetection = isQuantitySameAsPreStartDetection;
                calculationEventDetails.EndEventInLowResDetectionDetails.IsDeviationAExist = tempPreStartEventDetectionDetails.IsDeviationAExist;
                calculationEventDetails.EndEventInLowResDetectionDetails.IsDeviationBExist = tempPreStartEventDetectionDetails.IsDeviationBExist;
                calculationEventDetails.EndEventInLowResDetectionDetails.DeviationARatio = tempPreStartEventDetectionDetails.DeviationARatio;
                calculationEventDetails.EndEventInLowResDetectionDetails.DeviationBRatio = tempPreStartEventDetectionDetails.DeviationBRatio;
                // FinalLimitList is assigned by reference, so the end-event details and the
                // pre-start details share one list, and adding to either changes both.
                calculationEventDetails.EndEventInLowResDetectionDetails.FinalLimitList = tempPreStartEventDetectionDetails.FinalLimitList;
                calculationEventDetails.EndEventInLowResDetectionDetails.UserDefinedVal = tempPreStartEventDetectionDetails.UserDefinedVal;
                calculationEventDetails.EndEventInLowResDetectionDetails.CurConfVal = tempPreStartEventDetectionDetails.CurConfVal;
                calculationEventDetails.EndEventInLowResDetectionDetails.MsrPrmConfList = tempPreStartEventDetectionDetails.MsrPrmConfList;
                calculationEventDetails.EndEventInLowResDetectionDetails.ConfStartTimeList = tempPreStartEventDetectionDetails.ConfStartTimeList;
                calculationEventDetails.EndEventInLowResDetectionDetails.ConfEndTimeList = tempPreStartEventDetectionDetails.ConfEndTimeList;
                calculationEventDetails.EndEventInLowResDetectionDetails.IntervalBetweenSamplesDuration = tempPreStartEventDetectionDetails.IntervalBetweenSamplesDuration;
                calculationEventDetails.EndEventInLowResDetectionDetails.QuantitySetLowRes = quantitySetLowRes;
            }

            // On any call after the first, only the cached object is returned and nothing is
            // copied again.
            return calculationEventDetails.EndEventInLowResDetectionDetails;

        }

        #endregion
        #region CheckAvg
        /// <summary>
        /// Average-based check using two quantities: the event-aggregation series and a
        /// phase-to-phase or phase-to-neutral series. Only one deviation is used, with A taking
        /// priority over B. For each sample, a limit R is built from a reference value and the
        /// other value is tested against it. Only the SearchStart state counts successes.
        /// </summary>
        private static void CheckAvgMsrPrmValidity(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, uint numOfIntervalsForAvgCalc
         , ParameterDataContainer<float> parameterDataContainer, bool isDeviationAExists, bool isDeviationBExists, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            
            int numOfNewSamples = 0;
            EventDetectionDetails eventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;
            ParameterDataAndTimeRange<float> aggregationDataAndTimeParameter = null;
            ParameterDataAndTimeRange<float> secondDataAndTimeParameter = null;

            // Both series are read from position 0 of their quantity.
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.EventAggregation, 0, out aggregationDataAndTimeParameter);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.PhaseToPhaseOrPhaseToNeutral, 0, out secondDataAndTimeParameter);
            // The loop length comes only from the aggregation series, so the second series must
            // have at least as many samples and status entries; when aggregation data is missing
            // the loop does not run.
            if (aggregationDataAndTimeParameter != null)
            {
                numOfNewSamples = aggregationDataAndTimeParameter.HistoricalDataList.Count;
            }

            // With neither flag set, the comparison defaults to LessThan with NaN deviation
            // values.
            DeviationEqualityEnum deviationEquality = DeviationEqualityEnum.LessThan;
            float deviationRatio = float.NaN;
            float deviationVal = float.NaN;
            bool isNumOfSuccessBigEnough = false;
            bool isSuccess = false;
            if (isDeviationAExists)
            {
                deviationEquality = eventDetection.DevaitionEqualityA;
                deviationVal = eventDetection.DeviationValA;
                deviationRatio = eventDetectionDetails.DeviationARatio;
            }
            else if (isDeviationBExists)
            {
                deviationEquality = eventDetection.DevaitionEqualityB;
                deviationVal = eventDetection.DeviationValB;
                deviationRatio = eventDetectionDetails.DeviationBRatio;
            }

            //Figure out the reference value
            float e = float.NaN, u = float.NaN;
            // Starts from the limit saved at the last confirmed start. This lets the first sample
            // of this call also be checked against the previous interval's limit.
            float lastAvgResults = calculationEventDetails.PreStartEventDetectionDetails.PreviousLimit;
           
            // The comparison direction decides which series is the reference: when the minimum is
            // taken for the limit, the second series is the reference (e) and aggregation is the
            // tested value (u). Otherwise the roles are swapped.
            bool isTakeMINValForLimit = IsTakeMINValForLimit(deviationEquality);
            float R = float.NaN;

            for (int i = 0; i < numOfNewSamples; i++)
            {
                bool success = false;

                // A no-change marker in either series breaks the run. It clears the previous limit
                // and the success counter, and during the low-res end search it marks the event as
                // cancelled.
                if (secondDataAndTimeParameter.StatusList[i] == DataValueStatus.ValueChangeNoChangeIndicator || aggregationDataAndTimeParameter.StatusList[i] == DataValueStatus.ValueChangeNoChangeIndicator)
                {
                    lastAvgResults = float.NaN;
                    numOfIntervalsOfEvent = 0;
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        calculationEventDetails.IsEventCanceledNow = true;
                    }

                    continue;
                }

                // A NaN in either series also resets the run, but never cancels an event.
                if (float.IsNaN(secondDataAndTimeParameter.HistoricalDataList[i]) || float.IsNaN(aggregationDataAndTimeParameter.HistoricalDataList[i]))
                {
                    lastAvgResults = float.NaN;
                    numOfIntervalsOfEvent = 0;
                    continue;
                }

                if (isTakeMINValForLimit)
                {
                    u = aggregationDataAndTimeParameter.HistoricalDataList[i];
                    e = secondDataAndTimeParameter.HistoricalDataList[i];
                }
                else
                {
                    e = aggregationDataAndTimeParameter.HistoricalDataList[i];
                    u = secondDataAndTimeParameter.HistoricalDataList[i];
                }

                // The limit is rebuilt from the reference value for every sample, so it follows
                // the reference instead of staying fixed.
                if (eventDetection.IsDeviationInPercent)
                {
                    R = CalcLimitForPercentDeviation(e, deviationRatio, Transient.Enums.HandleMinusRefEnum.MirrorLimit);
                }
                else
                {
                    R = CalcLimitForDiffDeviation(e, deviationVal);
                }

                EvaluateOperatorResult(deviationEquality, u, R, ref success);

                // validate num of successive success
                if ((int)calculationEventDetails.CalculationEventStateType == (int)CalculationEventEnum.SearchStart)
                {
                    // A failed sample gets a second chance against the previous interval's limit,
                    // so a sample passes if it meets either the current limit or the previous one.
                    if (success == false && float.IsNaN(lastAvgResults) == false)
                    {
                        //check also against the limit of the previous interval
                        EvaluateOperatorResult(deviationEquality, u, lastAvgResults, ref success);
                    }

                    isSuccess = success;

                    // Updates the successive-success counter through ref and reports whether it
                    // has reached the required number of intervals.
                    isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(calculationEventDetails.PreStartEventDetectionDetails, isSuccess, ref numOfIntervalsOfEvent);
                    if (isSuccess)
                    {
                        // The first sample of a successful run sets the candidate event start
                        // time.
                        if (numOfIntervalsOfEvent == 1)
                        {
                            calculationEventDetails.PreEventStartTime = aggregationDataAndTimeParameter.StartTimeList[i];
                        }

                        if (isNumOfSuccessBigEnough)
                        {
                            // Once enough successive successes are reached, the current limit is
                            // saved as PreviousLimit for the next call and the method stops,
                            // leaving the remaining samples unprocessed.
                            calculationEventDetails.PreStartEventDetectionDetails.PreviousLimit = R;
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                            return;
                        }
                    }
                }

                // Also reached after a reset-free failure, so the next sample's fallback check
                // always uses this sample's limit.
                lastAvgResults = R; //Updates lastAvgResults for the next interval
            }
        }

        #region CheckAvg2
        /// <summary>
        /// Average-based check on one Vrms_Irms series, where the reference is a running average of
        /// earlier samples. In SearchStart it counts successive samples that meet the combined A/B
        /// condition. In SearchEndInLowRes it looks for the first sample that no longer meets it,
        /// or for a cancellation, and then moves to SearchEndOrCancel.
        /// </summary>
        private static void CheckAvgMsrPrmValidity(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, uint numOfIntervalsForAvgCalc
          , ParameterDataContainer<float> parameterDataContainer, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            bool successTemp = false;
            bool isNumOfSuccessBigEnough = false;
            ParameterDataAndTimeRange<float> dataAndTimeParameter = null;

            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Vrms_Irms, 0, out dataAndTimeParameter);


            EventDetectionDetails eventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;
            // Exposes the series through the shared details object so the average helper routines
            // can work on the same data.
            eventDetectionDetails.ParameterDataAndTimeRange = dataAndTimeParameter;
            // The data is read without a null check, so a Vrms_Irms series at position 0 must
            // exist.
            int timeCurrentSampleCounter = dataAndTimeParameter.HistoricalDataList.Count;


            float U = float.NaN;

            bool success11 = false;
            bool success12 = false;

            for (int i = 0; i < timeCurrentSampleCounter; i++)
            {
                #region calculateAvg_and_NumOfSuccess

                float currentValue = dataAndTimeParameter.HistoricalDataList[i];
                
                // A no-change marker breaks the average as well as the run. During the low-res end
                // search it cancels the event at this sample's start time and stops.
                if (dataAndTimeParameter.StatusList[i] == DataValueStatus.ValueChangeNoChangeIndicator)
                {
                    numOfIntervalsOfEvent = 0;
                    HandleAvgHoleCase(ref eventDetectionDetails);

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        calculationEventDetails.PreEventStartTime = dataAndTimeParameter.StartTimeList[i];
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                        
                    continue;
                }
                else if (float.IsNaN(currentValue))
                {
                    // A NaN sample resets the success run, and the average helper decides how the
                    // NaN affects the running sums.
                    numOfIntervalsOfEvent = 0;
                    HandleAvgNaNCase(eventDetection, ref eventDetectionDetails);
                    continue;
                }


                // Until TotalNumOfSamples reaches the window size, samples only feed the average
                // and are never compared. With a window of 3, comparisons start only once 3
                // samples have been counted.
                if (eventDetectionDetails.TotalNumOfSamples < numOfIntervalsForAvgCalc)
                {
                    HandleAvgPartialDataCase(ref eventDetectionDetails, i);
                    numOfIntervalsOfEvent = 0;
                    continue;
                }
                else if (0 < eventDetectionDetails.NumOfSamplesWithoutNan)
                {
                    // The average is taken before this sample is added at HandleAvgFullDataCase,
                    // so each sample is tested against the mean of the earlier ones; for example a
                    // sum of 690 over 3 samples gives U = 230.
                    U = eventDetectionDetails.SamplesSum / eventDetectionDetails.NumOfSamplesWithoutNan;
                }
                else
                {
                    // With no non-NaN samples, the run is reset and U keeps its last value, which
                    // is NaN if nothing has been averaged yet.
                    numOfIntervalsOfEvent = 0;
                }

                HandleAvgFullDataCase(ref eventDetectionDetails, i);

                #endregion

                // Both limits are always computed from U, even when one deviation is not
                // configured, and the configured logic decides how the two results combine.
                float limitForDevA;
                float limitForDevB;
                if (eventDetection.IsDeviationInPercent)
                {
                    limitForDevA = CalcLimitForPercentDeviation(U, calculationEventDetails.PreStartEventDetectionDetails.DeviationARatio, Transient.Enums.HandleMinusRefEnum.MirrorLimit);
                    limitForDevB = CalcLimitForPercentDeviation(U, calculationEventDetails.PreStartEventDetectionDetails.DeviationBRatio, Transient.Enums.HandleMinusRefEnum.MirrorLimit);
                }
                else
                {
                    limitForDevA = CalcLimitForDiffDeviation(U, eventDetection.DeviationValA);
                    limitForDevB = CalcLimitForDiffDeviation(U, eventDetection.DeviationValB);
                }

                if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                {
                    // validate num of successive success
                  
                    EvaluateOperatorResult(eventDetection, currentValue, limitForDevA, limitForDevB, ref success11, ref success12);
                    // Combines the A and B results with the configured logic between operators,
                    // such as AND or OR.
                    successTemp = EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, success11, success12);

                    isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, successTemp, ref numOfIntervalsOfEvent);

                    if (successTemp)
                    {
                        if (numOfIntervalsOfEvent == 1)
                        {
                            calculationEventDetails.PreEventStartTime = dataAndTimeParameter.StartTimeList[i];
                        }

                        // Reaching the required count ends the method right away, with the state
                        // still set to SearchStart and later samples left unprocessed.
                        if (isNumOfSuccessBigEnough)
                        {
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                            return;
                        }
                    }

                }
                else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                {
                    // Counts every sample that was actually evaluated in the low-res end search.
                    calculationEventDetails.NumOfValidSamplesInLowRes++;
                    EvaluateOperatorResult(eventDetection, currentValue, limitForDevA, limitForDevB, ref success11, ref success12);
                    // The combined condition is inverted here: the end is found at the first
                    // sample where the event condition no longer holds.
                    successTemp = !EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, success11, success12);
                    //The logic for deciding if an event has ended in lowres, is dependent on the logic between the operators
                    //if the logic is AND, and both operators (a,b) were true during the event, the event can cancel only when both of them are false.
                    //if the logic is OR, and atleast one of them was true during the event, the event can cancel when all of them are false. 

                    if (successTemp)
                    {
                        // The end is marked at this sample's start time, and the engine moves on
                        // to the SearchEndOrCancel stage.
                        calculationEventDetails.PreEventStartTime = dataAndTimeParameter.StartTimeList[i];
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                    else
                    {
                        // While the event still holds, a cancellation check runs using this
                        // sample's end time. If that check sets IsEventAlreadyCanceled, the search
                        // stops at this sample.
                        CancelDetectionInLowRes(eventConfiguration, i, true, dataAndTimeParameter.EndTimeList[i], ref calculationEventDetails);
                        if (calculationEventDetails.IsEventAlreadyCanceled)
                        {
                            calculationEventDetails.PreEventStartTime = dataAndTimeParameter.StartTimeList[i];
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }
                        // Otherwise the value and deviation bookkeeping for the low-res search is
                        // updated. The current sample is passed as both arguments, together with
                        // the running average and the current configuration value.
                        PrepareValueAndDeviationCalculationLoweRes(dataAndTimeParameter.HistoricalDataList[i], dataAndTimeParameter.HistoricalDataList[i], U, calculationEventDetails.CurrentUsedConfigurationVal, ref calculationEventDetails);
                    }


                }
            }
        }
        #endregion


        #endregion
    }
}
