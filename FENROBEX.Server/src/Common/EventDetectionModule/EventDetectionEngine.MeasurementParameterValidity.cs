using System.Collections.Generic;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Components;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;

namespace FENROBEX.Server.Common.EventDetectionModule
{
	public partial class EventDetectionEngine
    {
        #region CheckMsrPrmValidity
        /// <summary>
        /// The facility for this comportment is defined in some calling methods:
        ///  - CheckMsrPrmValidity code 2001
        ///  - CheckMsrPrmValidity code 2002
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="exploreEventConfiguration">Event configuration of the historical exploration.</param>
        /// <param name="eventDetection">The event detection.</param>
        /// <param name="otherEventDetection">The other event detection DTO.</param>
        /// <param name="eventDetectionDetails">The event detection details.</param>
        /// <param name="cancelEventDetectionList">The cancel event detection list.</param>
        /// <param name="parameterDataAndTimeRangeSample">The parameter data and time range sample.</param>
        /// <param name="parameterDataAndTimeRangeRef">The parameter data and time range reference.</param>
        /// <param name="isCancelDetectExist">if set to <c>true</c> [is cancel detect exist].</param>
        /// <param name="isDeviationAExist">if set to <c>true</c> [is deviation a exist].</param>
        /// <param name="isDeviationBExist">if set to <c>true</c> [is deviation b exist].</param>
        /// <param name="numOfSucceedingSuccessIntervals">The num of succeeding success intervals.</param>
        /// <param name="cancelDetectionDetailsList">The cancel detection details list.</param>
        /// <param name="calculationEventDetails">The calculation event details.</param>
        private static void CheckMsrPrmValidity(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetection eventDetection, EventDetection otherEventDetection, EventDetectionDetails eventDetectionDetails, List<EventDetection> cancelEventDetectionList, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeRef, bool isCancelDetectExist, bool isDeviationAExist, bool isDeviationBExist, ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            // Overload for a reference series with one active deviation (A or B). Each sample is
            // compared with a limit derived from the reference value at the same index. The
            // reference status and value lists are read at the sample index, so they must be at
            // least as long as the sample list.
            bool evaluationRes = false;

            //number of samples
            int numOfSamples = parameterDataAndTimeRangeSample.HistoricalDataList.Count;

            //initialize values with default
            DeviationEqualityEnum deviationEquality = DeviationEqualityEnum.BiggerEquals; //1

            // NaN here means no deviation was selected. A limit computed from NaN is NaN, so the
            // operator evaluation then works on a NaN limit.
            float deviationVal = float.NaN;
            float deviationRatio = float.NaN;

            //update deviation type variables according to A\B type
            if (isDeviationAExist)
            {
                // A takes precedence: when both A and B are flagged, only the A equality, value
                // and ratio are used. When neither is flagged, the equality stays BiggerEquals and
                // the value and ratio stay NaN.
                deviationEquality = eventDetection.DevaitionEqualityA;
                deviationVal = eventDetection.DeviationValA;
                deviationRatio = eventDetectionDetails.DeviationARatio;
            }
            else if (isDeviationBExist)
            {
                deviationEquality = eventDetection.DevaitionEqualityB;
                deviationVal = eventDetection.DeviationValB;
                deviationRatio = eventDetectionDetails.DeviationBRatio;
            }
            float conditionLimit = float.NaN;

            bool isCurrentSampleInvalid = false;
            bool isCurrentRefInvalid = false;
            bool isCurrentSampleStatusInvalid = false;
            bool isCurrentRefStatusInvalid = false;
            //actions
            //note - even if stayed in if clause we still need indexOfDataSample and indexOfRef to go over all intervals,
            //cause otherTypeDetection, defined with AVG for reference, must be handled for every interval in the end (even if current are invalid).
            for (int indexOfDataSample = 0; indexOfDataSample < numOfSamples; indexOfDataSample++)
            {
                isCurrentSampleInvalid = false;
                isCurrentRefInvalid = false;
                isCurrentSampleStatusInvalid = false;
                isCurrentRefStatusInvalid = false;
                bool isCurrentSampleAlreadyCanceled = false;

                bool isGenuineEventGot = false;
                float sampleCurVal = parameterDataAndTimeRangeSample.HistoricalDataList[indexOfDataSample];
                if (parameterDataAndTimeRangeSample.StatusList[indexOfDataSample] == DataValueStatus.Invalid)
                {
                    // Any invalid sample breaks the run of consecutive successful intervals, so
                    // the counter restarts from zero.
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleStatusInvalid = true;
                }
                else if (float.IsNaN(sampleCurVal))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleInvalid = true;
                }

                // A reference with Invalid status marks the event as canceled, both already and
                // now, in the shared calculation state. The flags are set even when the sample
                // itself is valid, and they stay set for the following samples because nothing in
                // this loop clears them.
                if (parameterDataAndTimeRangeRef.StatusList[indexOfDataSample] == DataValueStatus.Invalid)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentRefStatusInvalid = true;

                    //update as validatyCancel function - the fictive cansel detection is sufficient!
                    calculationEventDetails.IsEventAlreadyCanceled = true;
                    calculationEventDetails.IsEventCanceledNow = true;
                }
                else if (float.IsNaN(parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample]))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentRefInvalid = true;
                }

                //OtherEventDetection Hendle logic
                if (otherEventDetection != null)
                {
                    // Called before the validity branch, so the other detection is updated on
                    // every interval, even one whose sample or reference is invalid. It receives
                    // the success counter after any reset made above.
                    HandleRefTypeAvgForOtherEventDetection(otherEventDetection, numOfSucceedingSuccessIntervals, calculationEventDetails, indexOfDataSample);
                }

                //main functionality
                if (!isCurrentSampleInvalid && !isCurrentSampleStatusInvalid && !isCurrentRefInvalid && !isCurrentRefStatusInvalid)
                {
                    if (eventDetection.IsDeviationInPercent)
                    {
                        // With a percent deviation, the limit comes from the ratio and the
                        // reference value. MirrorLimit is passed so that a negative reference
                        // value is handled by mirroring.
                        conditionLimit = CalcLimitForPercentDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample], deviationRatio,
                            HandleMinusRefEnum.MirrorLimit);
                    }
                    else
                    {
                        conditionLimit = CalcLimitForDiffDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample], deviationVal);
                    }

                    EvaluateOperatorResult(deviationEquality, sampleCurVal, conditionLimit, ref evaluationRes);

                    isGenuineEventGot = EvaluateLogicBetweenOperators(eventDetection, evaluationRes);

                    // Updates the consecutive-success counter before the state branch. The counter
                    // therefore advances or resets on every valid interval, whatever the current
                    // search state.
                    bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, isGenuineEventGot, ref numOfSucceedingSuccessIntervals);

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0,
                            isCancelDetectExist, isGenuineEventGot, indexOfDataSample, isNumOfSuccessBigEnough, sampleCurVal,
                            parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample], ref numOfSucceedingSuccessIntervals,
                            ref isCurrentSampleAlreadyCanceled, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        //return from func;
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            // Stops the scan as soon as an event start is detected. Samples after
                            // this index are not examined under the start rules in this call.
                            return;
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0,
                            indexOfDataSample, isGenuineEventGot, cancelDetectionDetailsList,
                            numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough, sampleCurVal, parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample],
                            ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                        {
                            // Stops the scan once the event ended or was canceled and the state
                            // went back to SearchStart. The remaining samples are not examined in
                            // this call.
                            return;
                        }
                    }
                }
                else
                {

                    //if current sample is VALID calc avg
                    if (!isCurrentSampleStatusInvalid && !isCurrentSampleInvalid && !isCurrentRefStatusInvalid
                        && calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        calculationEventDetails.SamplesSum += sampleCurVal;
                        calculationEventDetails.NumOfValidIntervalsOfEvent++;
                    }

                    //handle cansel Detection while deviation val is invalid!
                    //but not if value was already canceled
                    bool shutLoop = HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist,
                    numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isCurrentSampleStatusInvalid, indexOfDataSample, ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                    if (shutLoop)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The facility for this comportment is defined in some calling methods:
        ///  - CheckMsrPrmValidity code 2003
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="exploreEventConfiguration">Event configuration of the historical exploration.</param>
        /// <param name="eventDetection">The event detection.</param>
        /// <param name="otherEventDetection">The other event detection dto.</param>
        /// <param name="eventDetectionDetails">The event detection details.</param>
        /// <param name="cancelEventDetectionList">The cancel event detection list.</param>
        /// <param name="parameterDataAndTimeRangeSample">The parameter data and time range sample.</param>
        /// <param name="parameterDataAndTimeRangeRef">The parameter data and time range reference.</param>
        /// <param name="isCancelDetectExist">if set to <c>true</c> [is cancel detect exist].</param>
        /// <param name="numOfSucceedingSuccessIntervals">The num of succeeding success intervals.</param>
        /// <param name="cancelDetectionDetailsList">The cancel detection details list.</param>
        /// <param name="calculationEventDetails">The calculation event details.</param>
        private static void CheckMsrPrmValidity(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetection eventDetection, EventDetection otherEventDetection, EventDetectionDetails eventDetectionDetails, List<EventDetection> cancelEventDetectionList, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeRef, bool isCancelDetectExist, ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            // Overload for a reference series with both deviations A and B, combined by the
            // configured logic between operators. It has the same sample-to-reference index
            // pairing as the single-deviation overload.
            bool evaluationResA = false;
            bool evaluationResB = false;

            //number of samples
            int numOfSamples = parameterDataAndTimeRangeSample.HistoricalDataList.Count;

            float conditionLimitA = float.NaN;
            float conditionLimitB = float.NaN;

            bool isCurrentSampleInvalid = false;
            bool isCurrentRefInvalid = false;
            bool isCurrentSampleStatusInvalid = false;
            bool isCurrentRefStatusInvalid = false;
            //actions
            //note - even if stayed in if clause we still need indexOfDataSample and indexOfRef to go over all intervals,
            //cause otherTypeDetection, defined with AVG for reference, must be handled for every interval in the end (even if current are invalid).
            for (int indexOfDataSample = 0; indexOfDataSample < numOfSamples; indexOfDataSample++)
            {
                isCurrentSampleInvalid = false;
                isCurrentRefInvalid = false;
                isCurrentSampleStatusInvalid = false;
                isCurrentRefStatusInvalid = false;
                bool isCurrentSampleAlreadyCanceled = false;

                bool isGenuineEventGot = false;
                float sampleCurVal = parameterDataAndTimeRangeSample.HistoricalDataList[indexOfDataSample];
                if (parameterDataAndTimeRangeSample.StatusList[indexOfDataSample] == DataValueStatus.Invalid)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleStatusInvalid = true;
                }
                else if (float.IsNaN(sampleCurVal))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleInvalid = true;
                }

                if (parameterDataAndTimeRangeRef.StatusList[indexOfDataSample] == DataValueStatus.Invalid)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentRefStatusInvalid = true;
                    // Here an Invalid reference status also marks the sample status as invalid. As
                    // a result, the interval is not added to the event average below, and the
                    // cancel handler receives true for the sample status flag.
                    isCurrentSampleStatusInvalid = true;

                    //update as validatyCancel function - the fictive cansel detection is sufficient!
                    calculationEventDetails.IsEventAlreadyCanceled = true;
                    calculationEventDetails.IsEventCanceledNow = true;
                }
                else if (float.IsNaN(parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample]))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentRefInvalid = true;
                }

                //OtherEventDetection Hendle logic
                if (otherEventDetection != null)
                {
                    // Runs for every interval, before the validity check, so the other detection
                    // sees invalid intervals too.
                    HandleRefTypeAvgForOtherEventDetection(otherEventDetection, numOfSucceedingSuccessIntervals, calculationEventDetails, indexOfDataSample);
                }

                //main functionality
                if (!isCurrentSampleInvalid && !isCurrentSampleStatusInvalid && !isCurrentRefInvalid && !isCurrentRefStatusInvalid)
                {
                    if (eventDetection.IsDeviationInPercent)
                    {
                        // Both limits come from the same reference value at this index: A with its
                        // ratio and B with its ratio.
                        conditionLimitA = CalcLimitForPercentDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample], eventDetectionDetails.DeviationARatio,
                            HandleMinusRefEnum.MirrorLimit);
                        conditionLimitB = CalcLimitForPercentDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample], eventDetectionDetails.DeviationBRatio,
                            HandleMinusRefEnum.MirrorLimit);
                    }
                    else
                    {
                        conditionLimitA = CalcLimitForDiffDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample], eventDetection.DeviationValA);
                        conditionLimitB = CalcLimitForDiffDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample], eventDetection.DeviationValB);
                    }

                    // Each operator gets its own limit. The two boolean results are then combined
                    // by the configured logic type.
                    EvaluateOperatorResult(eventDetection, sampleCurVal, conditionLimitA, conditionLimitB, ref evaluationResA, ref evaluationResB);

                    isGenuineEventGot = EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, evaluationResA, evaluationResB);

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        // Unlike the single-deviation overload, the success counter is updated
                        // only inside a state branch. If the state is neither SearchStart nor
                        // SearchEndOrCancel, a valid interval leaves the counter unchanged.
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, isGenuineEventGot, ref numOfSucceedingSuccessIntervals);

                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0, isCancelDetectExist, isGenuineEventGot, indexOfDataSample, isNumOfSuccessBigEnough,
                            sampleCurVal, parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample], ref numOfSucceedingSuccessIntervals,
                            ref isCurrentSampleAlreadyCanceled, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        //return from func;
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            // Returns on the switch to SearchEndOrCancel, as in the
                            // single-deviation overload.
                            return;
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, isGenuineEventGot, ref numOfSucceedingSuccessIntervals);

                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0, indexOfDataSample, isGenuineEventGot, cancelDetectionDetailsList,
                            numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough, sampleCurVal, parameterDataAndTimeRangeRef.HistoricalDataList[indexOfDataSample],
                            ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                        {
                            // Returns on the switch back to SearchStart.
                            return;
                        }
                    }
                }
                else
                {

                    //if current sample is VALID calc avg
                    if (!isCurrentSampleStatusInvalid && !isCurrentSampleInvalid && !isCurrentRefStatusInvalid
                        && calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        calculationEventDetails.SamplesSum += sampleCurVal;
                        calculationEventDetails.NumOfValidIntervalsOfEvent++;
                    }

                    //handle cansel Detection while deviation val is invalid!
                    //but not if value was already canceled
                    bool shutLoop = HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist,
                    numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isCurrentSampleStatusInvalid, indexOfDataSample, ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                    if (shutLoop)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The facility for this comportment is defined in some calling methods:
        ///  - CheckMsrPrmValidity code 3001
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="exploreEventConfiguration">Event configuration of the historical exploration.</param>
        /// <param name="eventDetectionDetails">The event detection details.</param>
        /// <param name="eventDetection">The event detection.</param>
        /// <param name="otherEventDetection">The other event detection DTO.</param>
        /// <param name="cancelEventDetectionList">The cancel event detection list.</param>
        /// <param name="parameterDataAndTimeRangeSample">The parameter data and time range sample.</param>
        /// <param name="isCancelDetectExist">if set to <c>true</c> [is cancel detect exist].</param>
        /// <param name="isDeviationAExist">if set to <c>true</c> [is deviation a exist].</param>
        /// <param name="isDeviationBExist">if set to <c>true</c> [is deviation b exist].</param>
        /// <param name="numOfSucceedingSuccessIntervals">The num of succeeding success intervals.</param>
        /// <param name="cancelDetectionDetailsList">The cancel detection details list.</param>
        /// <param name="calculationEventDetails">The calculation event details.</param>
        private static void CheckMsrPrmValidity(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetectionDetails eventDetectionDetails, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, bool isCancelDetectExist, bool isDeviationAExist, bool isDeviationBExist, ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            // Overload without a reference series. The limit comes from a configured value, chosen
            // for each sample's end time unless a fixed value is already set. Only the sample
            // status and value decide validity.
            bool evaluationRes = false;
            int numOfDataSamples = parameterDataAndTimeRangeSample.HistoricalDataList.Count;

            //initialize values with default
            DeviationEqualityEnum deviationEquality = DeviationEqualityEnum.BiggerEquals; //1

            float deviationVal = float.NaN;
            float deviationRatio = float.NaN;
            // Declared outside the loop, so the last computed limit persists across samples until
            // a valid sample recomputes it.
            float deviationLimit = float.NaN;

            //update deviation type variables according to A\B type
            if (isDeviationAExist)
            {
                // A takes precedence over B. With neither flagged, the equality is BiggerEquals
                // and the ratio and value remain NaN.
                deviationEquality = eventDetection.DevaitionEqualityA;
                deviationVal = eventDetection.DeviationValA;
                deviationRatio = eventDetectionDetails.DeviationARatio;
            }
            else if (isDeviationBExist)
            {
                deviationEquality = eventDetection.DevaitionEqualityB;
                deviationVal = eventDetection.DeviationValB;
                deviationRatio = eventDetectionDetails.DeviationBRatio;
            }

            bool isCurrentSampleInvalid = false;
            bool isCurrentSampleStatusInvalid = false;
            //actions
            for (int indexOfDataSample = 0; indexOfDataSample < numOfDataSamples; indexOfDataSample++)
            {
                isCurrentSampleInvalid = false;
                isCurrentSampleStatusInvalid = false;
                bool isCurrentSampleAlreadyCanceled = false;
                bool isGenuineEventGot = false;
                float sampleCurVal = parameterDataAndTimeRangeSample.HistoricalDataList[indexOfDataSample];
                if (parameterDataAndTimeRangeSample.StatusList[indexOfDataSample] == DataValueStatus.Invalid)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleStatusInvalid = true;
                }
                else if (float.IsNaN(sampleCurVal))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleInvalid = true;
                }

                //OtherEventDetection Hendle logic
                if (otherEventDetection != null)
                {
                    // Runs for every interval, including invalid ones, so the other detection
                    // stays in step with the sample index.
                    HandleRefTypeAvgForOtherEventDetection(otherEventDetection, numOfSucceedingSuccessIntervals, calculationEventDetails, indexOfDataSample);
                }

                float curConfVal = float.NaN;
                //main functionality
                if (!isCurrentSampleInvalid && !isCurrentSampleStatusInvalid)
                {
                    //first preform calc if no other event started (deviation by Engine)
                    if (float.IsNaN(eventDetectionDetails.CurConfVal))
                    {
                        curConfVal = FindConfValForTimeStamp(eventDetectionDetails, parameterDataAndTimeRangeSample.EndTimeList[indexOfDataSample]);
                        //v1.17 - keep used conf!!!
                        calculationEventDetails.CurrentUsedConfigurationVal = curConfVal;

                        if (eventDetection.IsDeviationInPercent)
                        {
                            deviationLimit = CalcLimitForPercentDeviation(curConfVal, deviationRatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            deviationLimit = CalcLimitForDiffDeviation(curConfVal, deviationVal);
                        }
                    }
                    else
                    {
                        // With a fixed configured value, the precomputed limit at index 0 is
                        // reused for every sample. This applies whether A or B was selected, and
                        // the ratio and value above are not used on this path.
                        curConfVal = eventDetectionDetails.CurConfVal;
                        deviationLimit = eventDetectionDetails.FinalLimitList[0];
                    }

                    EvaluateOperatorResult(deviationEquality, sampleCurVal, deviationLimit, ref evaluationRes);
                    isGenuineEventGot = EvaluateLogicBetweenOperators(eventDetection, evaluationRes);

                    // Updated on every valid interval before the state branch, as in the
                    // reference-series single-deviation overload.
                    bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, isGenuineEventGot, ref numOfSucceedingSuccessIntervals);

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0, isCancelDetectExist, isGenuineEventGot, indexOfDataSample, isNumOfSuccessBigEnough,
                            sampleCurVal, curConfVal, ref numOfSucceedingSuccessIntervals,
                            ref isCurrentSampleAlreadyCanceled, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        //return from func;
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            // Returns as soon as an event start moves the state to
                            // SearchEndOrCancel.
                            return;
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0, indexOfDataSample, isGenuineEventGot, cancelDetectionDetailsList,
                            numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough, sampleCurVal, curConfVal,
                            ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                        {
                            // Returns once the event closes and the state returns to SearchStart.
                            return;
                        }
                    }
                }
                else
                {

                    //handle cansel Detection while deviation val is invalid!
                    //but not if value was already canceled
                    bool shutLoop = HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist,
                    numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isCurrentSampleStatusInvalid, indexOfDataSample, ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                    if (shutLoop)
                    {
                        return;
                    }
                }
            }
        }

        #region Engine HistUserDefinedComment

        /// <summary>
        /// The facility for this comportment is defined in some calling methods:
        ///  - CheckMsrPrmValidity code 4001
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="exploreEventConfiguration">Event configuration of the historical exploration.</param>
        /// <param name="eventDetectionDetails">The event detection details.</param>
        /// <param name="eventDetection">The event detection.</param>
        /// <param name="otherEventDetection">The other event detection.</param>
        /// <param name="cancelEventDetectionList">The cancel event detection list.</param>
        /// <param name="parameterDataAndTimeRangeSample">The parameter data and time range sample.</param>
        /// <param name="isCancelDetectExist">if set to <c>true</c> [is cancel detect exist].</param>
        /// <param name="maxEventDuration">Duration of the max event.</param>
        /// <param name="numOfSucceedingSuccessIntervals">The num of succeeding success intervals.</param>
        /// <param name="cancelDetectionDetailsList">The cancel detection details list.</param>
        /// <param name="calculationEventDetails">The calculation event details.</param>
        private static void CheckMsrPrmValidity(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetectionDetails eventDetectionDetails, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, bool isCancelDetectExist, long maxEventDuration, ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            // Overload for a configured value with both deviations A and B. The maxEventDuration
            // parameter is not read in this body.
            bool evaluationResA = false;
            bool evaluationResB = false;

            //number of samples
            int numOfSamples = parameterDataAndTimeRangeSample.HistoricalDataList.Count;

            // These limits persist across loop iterations. A sample that takes neither
            // recomputation path keeps the previous values.
            float deviationLimitA = float.NaN;
            float deviationLimitB = float.NaN;


            //actions
            //note - even if stayed in if clause we still need indexOfDataSample and indexOfRef to go over all intervals,
            //cause otherTypeDetection, defined with AVG for reference, must be handled for every interval in the end (even if current are invalid).
            bool isCurrentSampleInvalid = false;
            bool isCurrentSampleStatusInvalid = false;
            for (int indexOfDataSample = 0; indexOfDataSample < numOfSamples; indexOfDataSample++)
            {
                isCurrentSampleInvalid = false;
                isCurrentSampleStatusInvalid = false;
                bool isCurrentSampleAlreadyCanceled = false;
                float sampleCurVal = parameterDataAndTimeRangeSample.HistoricalDataList[indexOfDataSample];
                if (parameterDataAndTimeRangeSample.StatusList[indexOfDataSample] == DataValueStatus.Invalid)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleStatusInvalid = true;
                }
                else if (float.IsNaN(sampleCurVal))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleInvalid = true;
                }

                //OtherEventDetection Hendle logic
                if (otherEventDetection != null)
                {
                    // Runs before the validity check on every interval.
                    HandleRefTypeAvgForOtherEventDetection(otherEventDetection, numOfSucceedingSuccessIntervals, calculationEventDetails, indexOfDataSample);
                }

                float curConfVal = float.NaN;
                //main functionality
                if (!isCurrentSampleInvalid && !isCurrentSampleStatusInvalid)
                {
                    //first preform calc if no other event started
                    if (float.IsNaN(eventDetectionDetails.CurConfVal))
                    {
                        curConfVal = FindConfValForTimeStamp(eventDetectionDetails, parameterDataAndTimeRangeSample.EndTimeList[indexOfDataSample]);
                        //v1.17 - keep used conf!!!
                        calculationEventDetails.CurrentUsedConfigurationVal = curConfVal;

                        if (eventDetection.IsDeviationInPercent)
                        {
                            // With a percent deviation, both limits are derived from the same
                            // configured value using the A and B ratios.
                            deviationLimitA = CalcLimitForPercentDeviation(curConfVal, eventDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                            deviationLimitB = CalcLimitForPercentDeviation(curConfVal, eventDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            deviationLimitA = CalcLimitForDiffDeviation(curConfVal, eventDetection.DeviationValA);
                            deviationLimitB = CalcLimitForDiffDeviation(curConfVal, eventDetection.DeviationValB);
                        }
                    }
                    else
                    {
                        curConfVal = eventDetectionDetails.CurConfVal;
                        // A fixed configured value uses the precomputed limits: index 0 for A and
                        // index 1 for B. FinalLimitList must therefore hold at least two entries
                        // on this path.
                        deviationLimitA = eventDetectionDetails.FinalLimitList[0];
                        deviationLimitB = eventDetectionDetails.FinalLimitList[1];
                    }

                    EvaluateOperatorResult(eventDetection, sampleCurVal, deviationLimitA, deviationLimitB, ref evaluationResA, ref evaluationResB);

                    bool isGenuineEvent = EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, evaluationResA, evaluationResB);

                    // Called for every valid interval before the state check, unlike the
                    // reference-series A/B overload.
                    bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, isGenuineEvent, ref numOfSucceedingSuccessIntervals);

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0, isCancelDetectExist, isGenuineEvent, indexOfDataSample, isNumOfSuccessBigEnough,
                            sampleCurVal, curConfVal, ref numOfSucceedingSuccessIntervals,
                            ref isCurrentSampleAlreadyCanceled, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        //return from func;
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            // Returns on the switch to SearchEndOrCancel.
                            return;
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0, indexOfDataSample, isGenuineEvent, cancelDetectionDetailsList,
                            numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough, sampleCurVal, curConfVal,
                            ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                        {
                            // Returns on the switch back to SearchStart.
                            return;
                        }
                    }
                }
                else
                {
                    //handle cansel Detection while deviation val is invalid!
                    //but not if value was already canceled
                    bool shutLoop = HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist,
                    numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isCurrentSampleStatusInvalid, indexOfDataSample, ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                    if (shutLoop)
                    {
                        return;
                    }
                }

            }
        }
        #endregion

        #region CheckMsrPrmValidityForUserDefined HistUserDefinedComment

        /// <summary>
        /// The facility for this comportment is defined in some calling methods:
        ///  - CheckMsrPrmValidityForUserDefined code 5001
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="exploreEventConfiguration">Event configuration of the historical exploration.</param>
        /// <param name="finalLimitList">The final limit list.</param>
        /// <param name="eventDetection">The event detection.</param>
        /// <param name="otherEventDetection">The other event detection</param>
        /// <param name="cancelEventDetectionList">The cancel event detection list.</param>
        /// <param name="parameterDataAndTimeRangeSample">The parameter data and time range sample.</param>
        /// <param name="isCancelDetectExist">if set to <c>true</c> [is cancel detect exist].</param>
        /// <param name="isDeviationAExist">if set to <c>true</c> [is deviation a exist].</param>
        /// <param name="isDeviationBExist">if set to <c>true</c> [is deviation b exist].</param>
        /// <param name="numOfSucceedingSuccessIntervals">The num of succeeding success intervals.</param>
        /// <param name="cancelDetectionDetailsList">The cancel detection details list.</param>
        /// <param name="calculationEventDetails">The calculation event details.</param>
        private static void CheckMsrPrmValidityForUserDefined(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration,
            List<float> finalLimitList, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList,
            ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, bool isCancelDetectExist, bool isDeviationAExist, bool isDeviationBExist, ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            // Overload for user-defined limits with one active deviation. The limit is taken from
            // finalLimitList once and stays fixed for the whole scan, so it does not depend on any
            // sample time.
            bool evaluationRes = false;
            int numOfDataSamples = parameterDataAndTimeRangeSample.HistoricalDataList.Count;

            //initialize values with default
            int deviationIndex = 0;
            DeviationEqualityEnum deviationEquality = DeviationEqualityEnum.BiggerEquals; //1

            float deviationLimit = float.NaN;

            //update deviation type variables according to A\B type
            if (isDeviationAExist)
            {
                // Index 0 is used for A and also when neither deviation is flagged. Index 1 is
                // used only for B, so finalLimitList needs a second entry in that case.
                deviationIndex = 0;
                deviationEquality = eventDetection.DevaitionEqualityA;
            }
            else if (isDeviationBExist)
            {
                deviationIndex = 1;
                deviationEquality = eventDetection.DevaitionEqualityB;
            }
            // Read before the loop. A later change to finalLimitList during the scan does not
            // affect this call.
            deviationLimit = finalLimitList[deviationIndex];

            bool isCurrentSampleInvalid = false;
            bool isCurrentSampleStatusInvalid = false;
            //actions
            //note - even if stayed in if clause we still need indexOfDataSample and indexOfRef to go over all intervals,
            //cause otherTypeDetection, defined with AVG for reference, must be handled for every interval in the end (even if current are invalid).
            for (int indexOfDataSample = 0; indexOfDataSample < numOfDataSamples; indexOfDataSample++)
            {
                isCurrentSampleInvalid = false;
                isCurrentSampleStatusInvalid = false;
                bool isCurrentSampleAlreadyCanceled = false;
                bool isGenuineEventGot = false;
                float sampleCurVal = parameterDataAndTimeRangeSample.HistoricalDataList[indexOfDataSample];
                if (parameterDataAndTimeRangeSample.StatusList[indexOfDataSample] == DataValueStatus.Invalid)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleStatusInvalid = true;
                }
                else if (float.IsNaN(sampleCurVal))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleInvalid = true;
                }

                //OtherEventDetection Hendle logic
                if (otherEventDetection != null)
                {
                    // Runs on every interval, valid or not, before the main evaluation.
                    HandleRefTypeAvgForOtherEventDetection(otherEventDetection, numOfSucceedingSuccessIntervals, calculationEventDetails, indexOfDataSample);
                }

                //main functionality
                if (!isCurrentSampleInvalid && !isCurrentSampleStatusInvalid)
                {
                    EvaluateOperatorResult(deviationEquality, sampleCurVal, deviationLimit, ref evaluationRes);

                    isGenuineEventGot = EvaluateLogicBetweenOperators(eventDetection, evaluationRes);


                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        // While searching for a start, the counter threshold comes from the start
                        // detection details. After a start, the end detection details are used.
                        // This lets start and end require different numbers of consecutive
                        // intervals.
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(calculationEventDetails.StartEventDetectionDetails, isGenuineEventGot, ref numOfSucceedingSuccessIntervals);

                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0, isCancelDetectExist, isGenuineEventGot, indexOfDataSample, isNumOfSuccessBigEnough,
                            sampleCurVal, eventDetection.UserDefinedVal, ref numOfSucceedingSuccessIntervals,
                            ref isCurrentSampleAlreadyCanceled, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        //return from func;
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            // Returns as soon as the start is detected and the state becomes
                            // SearchEndOrCancel.
                            return;
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        // The end-phase details decide when enough consecutive intervals have
                        // passed to close the event.
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(calculationEventDetails.EndEventDetectionDetails, isGenuineEventGot, ref numOfSucceedingSuccessIntervals);

                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0, indexOfDataSample, isGenuineEventGot, cancelDetectionDetailsList,
                            numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough, sampleCurVal, eventDetection.UserDefinedVal,
                            ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                        {
                            // Returns once the state falls back to SearchStart.
                            return;
                        }
                    }
                }
                else
                {

                    //handle cansel Detection while deviation val is invalid!
                    //but not if value was already canceled
                    bool shutLoop = HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist,
                    numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isCurrentSampleStatusInvalid, indexOfDataSample, ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                    if (shutLoop)
                    {
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// The facility for this comportment is defined in some calling methods:
        ///  - CheckMsrPrmValidityForUserDefined code 6001
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="exploreEventConfiguration">Event configuration of the historical exploration.</param>
        /// <param name="finalLimitList">The final limit list.</param>
        /// <param name="eventDetection">The event detection.</param>
        /// <param name="otherEventDetection">The other event detection.</param>
        /// <param name="cancelEventDetectionList">The cancel event detection list.</param>
        /// <param name="parameterDataAndTimeRangeSample">The parameter data and time range sample.</param>
        /// <param name="isCancelDetectExist">if set to <c>true</c> [is cancel detect exist].</param>
        /// <param name="maxEventDuration">Duration of the max event.</param>
        /// <param name="numOfSucceedingSuccessIntervals">The num of succeeding success intervals.</param>
        /// <param name="cancelDetectionDetailsList">The cancel detection details list.</param>
        /// <param name="calculationEventDetails">The calculation event details.</param>
        private static void CheckMsrPrmValidityForUserDefined(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration,
            List<float> finalLimitList, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList,
            ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, bool isCancelDetectExist, long maxEventDuration,
            ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            // Overload for user-defined limits with both deviations A and B. Index 0 of
            // finalLimitList is always the A limit and index 1 is always the B limit, so the list
            // needs at least two entries. The maxEventDuration parameter is not read in this body.
            bool evaluationResA = false;
            bool evaluationResB = false;

            //number of samples
            int numOfSamples = parameterDataAndTimeRangeSample.HistoricalDataList.Count;

            int indexA = 0;
            int indexB = 1;

            bool isCurrentSampleInvalid = false;
            bool isCurrentSampleStatusInvalid = false;
            //actions
            //note - even if stayed in if clause we still need indexOfDataSample and indexOfRef to go over all intervals,
            //cause otherTypeDetection, defined with AVG for reference, must be handled for every interval in the end (even if current are invalid).
            for (int indexOfDataSample = 0; indexOfDataSample < numOfSamples; indexOfDataSample++)
            {
                isCurrentSampleInvalid = false;
                isCurrentSampleStatusInvalid = false;
                bool isCurrentSampleAlreadyCanceled = false;

                // Assigned only in the valid branch; the invalid branch does not read it.
                bool isGenuineEventGot;
                float sampleCurVal = parameterDataAndTimeRangeSample.HistoricalDataList[indexOfDataSample];
                if (parameterDataAndTimeRangeSample.StatusList[indexOfDataSample] == DataValueStatus.Invalid)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleStatusInvalid = true;
                }
                else if (float.IsNaN(sampleCurVal))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isCurrentSampleInvalid = true;
                }

                //OtherEventDetection Hendle logic
                if (otherEventDetection != null)
                {
                    // Runs before the validity check, so every interval is passed to the other
                    // detection.
                    HandleRefTypeAvgForOtherEventDetection(otherEventDetection, numOfSucceedingSuccessIntervals, calculationEventDetails, indexOfDataSample);
                }

                //main functionality
                if (!isCurrentSampleInvalid && !isCurrentSampleStatusInvalid)
                {
                    // Both limits are read from the list on every valid sample, combined by the
                    // configured logic between operators.
                    EvaluateOperatorResult(eventDetection, sampleCurVal, finalLimitList[indexA], finalLimitList[indexB], ref evaluationResA, ref evaluationResB);

                    isGenuineEventGot = EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, evaluationResA, evaluationResB);

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        // The start-phase details set the threshold while searching for a start.
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(calculationEventDetails.StartEventDetectionDetails, isGenuineEventGot, ref numOfSucceedingSuccessIntervals);

                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0, isCancelDetectExist, isGenuineEventGot, indexOfDataSample, isNumOfSuccessBigEnough,
                            sampleCurVal, eventDetection.UserDefinedVal, ref numOfSucceedingSuccessIntervals,
                            ref isCurrentSampleAlreadyCanceled, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        //return from func;
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            // Returns on the switch to SearchEndOrCancel.
                            return;
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        // The end-phase details set the threshold once an event is open.
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(calculationEventDetails.EndEventDetectionDetails, isGenuineEventGot, ref numOfSucceedingSuccessIntervals);

                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0, indexOfDataSample, isGenuineEventGot, cancelDetectionDetailsList,
                            numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough, sampleCurVal, eventDetection.UserDefinedVal,
                            ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                        {
                            // Returns on the switch back to SearchStart.
                            return;
                        }
                    }
                }
                else
                {

                    //handle cansel Detection while deviation val is invalid!
                    //but not if value was already canceled
                    bool shutLoop = HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist,
                    numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isCurrentSampleStatusInvalid, indexOfDataSample, ref calculationEventDetails, ref isCurrentSampleAlreadyCanceled);
                    // Exits the scan when the cancel handling for an invalid interval requests it.
                    if (shutLoop)
                    {
                        return;
                    }
                }

            }
        }
        #endregion
        #endregion
    }
}
