/*
 * Checks a node's voltage samples against an event's deviation limits and moves the
 * event-detection state kept in CalculationEventDetails forward. The four overloads read the Urms
 * and Uharm0Math series at position 0 and walk their samples in order. Two take the reference from
 * a per-sample reference series, and two take it from a configuration value found by time stamp or
 * from FinalLimitList. Within each pair, one overload tests a single operator, A or B, and the
 * other tests both A and B joined by the configured logic. In state None, consecutive passing
 * samples are counted through numOfIntervalsOfEvent until SearchStart is reached; in
 * SearchEndInLowRes, each valid sample either ends the stage with SearchEndOrCancel or is passed
 * on to PrepareValueAndDeviationCalculationLoweRes.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Transient;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.DataBase.Data;
using System;
using System.Linq;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Events;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// Single-operator check against a reference series, where sample j of the measured series
        /// is compared with a limit built from sample j of parameterDataAndTimeRangeRef.
        /// isDeviationAExists and isDeviationBExists choose the operator; numOfIntervalsOfEvent and
        /// calculationEventDetails are passed by ref because the counter and the state carry over
        /// between calls. The method returns early whenever the state changes, so later samples in
        /// the window are not looked at.
        /// </summary>
        private static void CheckMsrPrmValidity(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeRef, bool isDeviationAExists, bool isDeviationBExists, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // Declared outside the loop and passed by ref to EvaluateOperatorResult on each valid
            // sample; only the value set for the current sample is read afterwards.
            bool operatorDeviationResult = false;

            // Stays 0 when neither series is found, so the loop does not run.
            int numOfSamples = 0;

            ParameterDataAndTimeRange<float> phase1Data = null;
            ParameterDataAndTimeRange<float> phase0Data = null;

            EventDetectionDetails preStartEventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;

            // Either output can be null; later code chooses between the two series based on which
            // one was found.
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Urms, 0, out phase1Data);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Uharm0Math, 0, out phase0Data);

            if (phase1Data != null)
            {
                numOfSamples = phase1Data.HistoricalDataList.Count;
            }

            // When Uharm0Math exists, its count replaces the Urms count, so the loop length
            // follows Uharm0Math.
            if (phase0Data != null)
                numOfSamples = phase0Data.HistoricalDataList.Count;

            // If neither isDeviationAExists nor isDeviationBExists is set, the operator stays LE
            // and deviationVal and ratioVal stay NaN.
            DeviationEqualityEnum deviationEqualityType = DeviationEqualityEnum.LE;
            ParameterDataAndTimeRange<float> tempPhase1Data = null;
            ParameterDataAndTimeRange<float> tempPhase0Data = null;

            // In low-resolution end search, the loop is capped by the sample count of the series
            // held in calculationEventDetails.ParameterDataContainer, because index j is read from
            // that series further down. For example, with 10 current samples and 6 stored end
            // times, only j = 0..5 are checked.
            if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
            {
                calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Urms, 0, out tempPhase1Data);
                calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Uharm0Math, 0, out tempPhase0Data);

                if (tempPhase0Data == null) // 1ph
                {
                    if (tempPhase1Data.EndTimeList.Count < numOfSamples)
                        numOfSamples = tempPhase1Data.EndTimeList.Count;
                }
                else if (tempPhase0Data.EndTimeList.Count < numOfSamples) // 3ph
                        numOfSamples = tempPhase0Data.EndTimeList.Count;
            }

            // Holds the combined operator result for the current sample; in SearchEndInLowRes it
            // holds the negated result instead.
            bool logResult = false;
            float deviationVal = float.NaN;
            float ratioVal = float.NaN;


            // A takes priority: when both flags are true, only operator A, DeviationValA and
            // DeviationARatio are used.
            if (isDeviationAExists)
            { //A
                deviationEqualityType = eventDetection.DevaitionEqualityA;
                deviationVal = eventDetection.DeviationValA;
                ratioVal = preStartEventDetectionDetails.DeviationARatio;

            }
            else if (isDeviationBExists)
            { //B
                deviationEqualityType = eventDetection.DevaitionEqualityB;
                deviationVal = eventDetection.DeviationValB;
                ratioVal = preStartEventDetectionDetails.DeviationBRatio;
            }

            float phase1Value = float.NaN;
            float phase0Value = float.NaN;
            float limit = float.NaN;

            // The branches run in a fixed order: missing status first, then NaN measured value,
            // then missing reference, then NaN reference, and only a sample that passes all four
            // checks is evaluated.
            for (int j = 0; j < numOfSamples; j++)
            {
                // Missing status wins over NaN, so a sample that is both Missing and NaN takes
                // this branch.
                if ((phase0Data != null && phase0Data.StatusList[j] == DataValueStatus.Missing) || (phase1Data != null && phase1Data.StatusList[j] == DataValueStatus.Missing))
                {
                    // A missing sample breaks the run of consecutive passing samples, so the count
                    // starts again from 0.
                    numOfIntervalsOfEvent = 0;

                    // In low-resolution end search, missing measured data ends the stage at once;
                    // in any other state the loop just goes on to the next sample.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;

                        // The time of the failing sample is written to PreEventStartTime, taken
                        // from Urms when present and from Uharm0Math otherwise.
                        calculationEventDetails.PreEventStartTime = phase1Data != null ? phase1Data.StartTimeList[j] : phase0Data.StartTimeList[j];

                        // Should jump imediate to stage end
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                }
                else if ((phase0Data != null && float.IsNaN(phase0Data.HistoricalDataList[j])) || (phase1Data != null && float.IsNaN(phase1Data.HistoricalDataList[j])))
                {
                    // A NaN value only resets the count and never cancels, even in
                    // SearchEndInLowRes, unlike a Missing status.
                    numOfIntervalsOfEvent = 0;
                }
                else if (parameterDataAndTimeRangeRef.StatusList[j] == DataValueStatus.Missing)
                { // in this sample range the meter was not send data calculated and it's too late (performance from the device is to low to consume)
                    // Same reset for a missing reference sample, because no limit can be built for
                    // it.
                    numOfIntervalsOfEvent = 0;

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // Unlike the measured-data branch above, this branch sets
                        // IsEventAlreadyCanceled but leaves IsEventCanceledNow unchanged.
                        calculationEventDetails.IsEventAlreadyCanceled = true;

                        calculationEventDetails.PreEventStartTime = phase1Data != null ? phase1Data.StartTimeList[j] : phase0Data.StartTimeList[j];

                        // Should jump imediate to stage end
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                }
                else if (float.IsNaN(parameterDataAndTimeRangeRef.HistoricalDataList[j]))
                {
                    // A NaN reference would give a NaN limit, so the sample is skipped and the run
                    // count is reset.
                    numOfIntervalsOfEvent = 0;
                }
                else
                {
                    // Only one of phase1Value and phase0Value is filled for the whole call, and which one
                    // depends on whether Urms exists. The other stays NaN.
                    if (phase1Data != null)
                    {
                        phase1Value = phase1Data.HistoricalDataList[j];
                    }
                    else
                    {
                        phase0Value = phase0Data.HistoricalDataList[j];
                    }

                    // The limit is rebuilt on every sample from that sample's reference value: the
                    // percent form uses the stored ratio with MirrorLimit handling, and the
                    // absolute form uses the configured deviation value.
                    if (eventDetection.IsDeviationInPercent)
                    {
                        limit = CalcLimitForPercentDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[j], ratioVal, HandleMinusRefEnum.MirrorLimit);
                    }
                    else
                    {
                        limit = CalcLimitForDiffDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[j], deviationVal);
                    }

                    // State None means the event start has not been confirmed yet, so this branch
                    // counts passing samples towards the start threshold.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None)
                    {

                        // Exactly one of phase0Value and phase1Value holds a number here; the
                        // other is NaN.
                        EvaluateOperatorResult(deviationEqualityType, phase0Value, phase1Value, limit, ref operatorDeviationResult);
                        logResult = EvaluateLogicBetweenOperators(eventDetection, operatorDeviationResult);

                        // Called for every valid sample, whether it passes or fails, so the helper
                        // can update the ref counter and report whether the required number of
                        // passing samples has been reached.
                        bool isCountSuccessfullyInThresold = IsNumOfSuccessBigEnough(calculationEventDetails.PreStartEventDetectionDetails, logResult, ref numOfIntervalsOfEvent);

                        if (logResult)
                        {
                            // A count of 1 after a passing sample marks the first sample of a new
                            // run, so its start time becomes the event's start time; after any
                            // reset this is recorded again.
                            if (numOfIntervalsOfEvent == 1)
                            {
                                /* 
                                 * The firest time that fullfill the condition, 
                                 * so it should save since this value is time starting of the event
                                 * */
                                calculationEventDetails.PreEventStartTime = phase1Data != null ? phase1Data.StartTimeList[j] : phase0Data.StartTimeList[j];
                            }

                            // Once the threshold is reached, the state moves to SearchStart and
                            // the method stops, leaving the remaining samples unchecked.
                            if (isCountSuccessfullyInThresold)
                            {
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                return;
                            }
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // Incremented before evaluation, so the sample that ends the stage is
                        // counted too.
                        calculationEventDetails.NumOfValidSamplesInLowRes++;

                        EvaluateOperatorResult(deviationEqualityType, phase1Value, phase0Value, limit, ref operatorDeviationResult);

                        // Negated, so true here means the deviation condition no longer holds for
                        // this sample.
                        logResult = !EvaluateLogicBetweenOperators(eventDetection, operatorDeviationResult);

                        // In Case there is deviation
                        if (logResult)
                        {
                            // Event end in current sample duration only low resolution
                            calculationEventDetails.PreEventStartTime = phase1Data != null ? phase1Data.StartTimeList[j] : phase0Data.StartTimeList[j];

                            // Should jump imediate to stage end
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        // The as cast to the same type leaves the reference unchanged, so this is
                        // phase1Data when present and phase0Data otherwise.
                        ParameterDataAndTimeRange<float> tempPhaseData = phase1Data as ParameterDataAndTimeRange<float> ?? phase0Data;

                        // The sample's end time is passed as the point in time for the stage
                        // time-limit check.
                        long prmStartReady = tempPhaseData.EndTimeList[j];

                        /* 
                         * In case reach to the point that the limit reach stage time limit, 
                         * it should check if this stage can continue to next one, 
                         * in case it can not so it cancel this event. 
                         * Otherwise it excluding this measurements because event was finished in previous fineness (low resolution).  
                        */
                        CancelDetectionInLowRes(eventConfiguration, j, true, prmStartReady, ref calculationEventDetails);
                        // CancelDetectionInLowRes reports its decision only through
                        // IsEventAlreadyCanceled, which is read here.
                        if (calculationEventDetails.IsEventAlreadyCanceled)
                        {
                            calculationEventDetails.PreEventStartTime = tempPhaseData.StartTimeList[j];

                            // Should jump imediate to stage end
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }


                        // Reached only when the sample still meets the condition and the stage was
                        // not cancelled; the measured value comes from the stored container, with
                        // Uharm0Math preferred over Urms, which is why the loop was capped to that
                        // container's count.
                        PrepareValueAndDeviationCalculationLoweRes(
                            tempPhase0Data != null ? tempPhase0Data.HistoricalDataList[j] : tempPhase1Data.HistoricalDataList[j],
                            parameterDataAndTimeRangeRef.HistoricalDataList[j],
                            calculationEventDetails.CurrentUsedConfigurationVal,
                            ref calculationEventDetails);
                    }
                }
            }
        }

        /// <summary>
        /// Two-operator check against a reference series: each sample is tested with operators A
        /// and B, and the two results are combined with LogicBetweenOperatorsType. Neither series
        /// is null-checked, so both Urms and Uharm0Math must be present in parameterDataContainer.
        /// </summary>
        private static void CheckMsrPrmValidity(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeRef, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // Filled by EvaluateOperationResult on each evaluated sample, one result per operator.
            bool operatorDeviationResultA = false;
            bool operatorDeviationResultB = false;
            // Limits for A and B, both recomputed on every valid sample from the same reference
            // value.
            float deviationCalcA = float.NaN;
            float deviationCalcB = float.NaN;

            EventDetectionDetails preStartEventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;

            ParameterDataAndTimeRange<float> phase1Data = null;
            ParameterDataAndTimeRange<float> phase0Data = null;

            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Urms, 0, out phase1Data);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Uharm0Math, 0, out phase0Data);

            // The count comes from Urms only, and j also indexes Uharm0Math and the reference
            // series; unlike the single-operator variants, there is no cap from the stored
            // container.
            int numOfSamples = phase1Data.HistoricalDataList.Count;

            bool logResult = false;

#region test



            // Same branch order as the single-operator variant: missing status, NaN measured
            // value, missing reference, NaN reference, then evaluation.
            for (int j = 0; j < numOfSamples; j++)
            {
                if (phase0Data.StatusList[j] == DataValueStatus.Missing || phase1Data.StatusList[j] == DataValueStatus.Missing)
				{
					numOfIntervalsOfEvent = 0;
					// In low-resolution end search, missing data sets both cancel flags, records
					// the Urms start time and moves the state to SearchEndOrCancel.
					if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
					{
						calculationEventDetails.IsEventCanceledNow = true;
						calculationEventDetails.IsEventAlreadyCanceled = true;
						calculationEventDetails.PreEventStartTime = phase1Data.StartTimeList[j];
						calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
						return;
					}
				}
				else if (float.IsNaN(phase0Data.HistoricalDataList[j]) || float.IsNaN(phase1Data.HistoricalDataList[j]))
				{
					// NaN in either series only resets the run count.
					numOfIntervalsOfEvent = 0;
				}
				else if (parameterDataAndTimeRangeRef.StatusList[j] == DataValueStatus.Missing)
				{
					// In case the meter is set for highRes but the receiver get the counting in low
					numOfIntervalsOfEvent = 0;
					// A missing reference sample is treated the same as missing measured data,
					// setting both flags.
					if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
					{
						calculationEventDetails.IsEventCanceledNow = true;
						calculationEventDetails.IsEventAlreadyCanceled = true;
						calculationEventDetails.PreEventStartTime = phase1Data.StartTimeList[j];
						calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
						return;
					}
				}
				else if (float.IsNaN(parameterDataAndTimeRangeRef.HistoricalDataList[j]))
				{
					// With a NaN reference both limits would be NaN, so the sample is skipped.
					numOfIntervalsOfEvent = 0;
				}
                else
                {
                    // The percent form uses DeviationARatio and DeviationBRatio from the pre-start
                    // details; the absolute form uses DeviationValA and DeviationValB from the
                    // event.
                    if (eventDetection.IsDeviationInPercent)
                    {
                        deviationCalcA = CalcLimitForPercentDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[j], preStartEventDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                        deviationCalcB = CalcLimitForPercentDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[j], preStartEventDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                    }
                    else
                    {
                        deviationCalcA = CalcLimitForDiffDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[j], eventDetection.DeviationValA);
                        deviationCalcB = CalcLimitForDiffDeviation(parameterDataAndTimeRangeRef.HistoricalDataList[j], eventDetection.DeviationValB);
                    }

                    if ((calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None))
                    {
                        // Fills both operator results for this sample from the Uharm0Math and Urms
                        // values against their limits.
                        EvaluateOperationResult(eventDetection.DevaitionEqualityA, eventDetection.DevaitionEqualityB, deviationCalcA, deviationCalcB, phase0Data.HistoricalDataList[j],
                                                   phase1Data.HistoricalDataList[j], ref operatorDeviationResultA, ref operatorDeviationResultB);

                        // The configured logic type joins the A and B results into one pass or
                        // fail for the sample.
                        logResult = EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, operatorDeviationResultA, operatorDeviationResultB);

                        // The counter is updated on every evaluated sample; the returned flag
                        // tells whether the start threshold is met.
                        bool isCountSuccessfullyInThresold = IsNumOfSuccessBigEnough(calculationEventDetails.PreStartEventDetectionDetails, logResult, ref numOfIntervalsOfEvent);

						if (logResult)
                        {
                            // The first sample of a run gives the event start time, and here the
                            // time always comes from Urms.
                            if (numOfIntervalsOfEvent == 1)
                            {
                                calculationEventDetails.PreEventStartTime = phase1Data.StartTimeList[j];
                            }

                            // Once the threshold is met, the state moves to SearchStart and the
                            // rest of the window is left unchecked.
                            if (isCountSuccessfullyInThresold)
                            {
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
								return;
                            }
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // Counted before the end test, so the sample that ends the stage is
                        // included.
                        calculationEventDetails.NumOfValidSamplesInLowRes++;


                        EvaluateOperationResult(eventDetection.DevaitionEqualityA, eventDetection.DevaitionEqualityB, deviationCalcA, deviationCalcB, phase1Data.HistoricalDataList[j],
                                                   phase0Data.HistoricalDataList[j], ref operatorDeviationResultA, ref operatorDeviationResultB);

                        // True means the combined A/B condition has stopped holding, which ends
                        // the low-resolution stage at this sample.
                        logResult = !EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, operatorDeviationResultA, operatorDeviationResultB);

                        // In Case there is deviation
                        if (logResult)
                        {
                            // Event end in current sample duration only low resolution
                            calculationEventDetails.PreEventStartTime = phase1Data.StartTimeList[j];
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        // phase1Data was already dereferenced above, so it is never null here and
                        // this always gives phase1Data.
                        ParameterDataAndTimeRange<float> tempPhaseData = phase1Data as ParameterDataAndTimeRange<float> ?? phase0Data;

                        // The Urms end time of the sample is used as the time point for the stage
                        // time-limit check.
                        long prmStartReady = tempPhaseData.EndTimeList[j];

                        /* 
                         * In case reach to the point that the limit reach stage time limit, 
                         * it should check if this stage can continue to next one, 
                         * in case it can not so it cancel this event. 
                         * Otherwise it excluding this measurements because event was finished in previous fineness (low resolution).  
                        */
                        CancelDetectionInLowRes(eventConfiguration, j, true, prmStartReady, ref calculationEventDetails);
                        // A cancel decided by CancelDetectionInLowRes ends the stage at this
                        // sample's start time.
                        if (calculationEventDetails.IsEventAlreadyCanceled)
                        {
                            calculationEventDetails.PreEventStartTime = tempPhaseData.StartTimeList[j];
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        // Unlike the single-operator variants, this call passes both
                        // current-container values instead of a value from the stored container,
                        // together with the sample's reference value.
                        PrepareValueAndDeviationCalculationLoweRes(phase0Data.HistoricalDataList[j], phase1Data.HistoricalDataList[j],
                                                                                parameterDataAndTimeRangeRef.HistoricalDataList[j],
                                                                                calculationEventDetails.CurrentUsedConfigurationVal,
                                                                                ref calculationEventDetails);
                    }
                }
            }
#endregion test
        }

        /// <summary>
        /// Single-operator check against a configured value rather than a reference series. The
        /// limit comes from FindConfValForTimeStamp while CurConfVal is NaN, and from
        /// FinalLimitList[0] once it is set. It uses the same state handling as the
        /// reference-series variant, except that there are no reference status or NaN checks.
        /// </summary>
        private static void CheckMsrPrmValidity(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, bool isDeviationAExists, bool isDeviationBExists, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // Passed by ref to EvaluateOperatorResult; only its value for the current sample is
            // read.
            bool operatorDeviationResult = false;
            // Stays 0 when neither series exists, so nothing is evaluated.
            int numOfSamples = 0;

            EventDetectionDetails preStartEventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;

            ParameterDataAndTimeRange<float> phase1Data = null;
            ParameterDataAndTimeRange<float> phase0Data = null;

            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Urms, 0, out phase1Data);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Uharm0Math, 0, out phase0Data);

            if (phase1Data != null)
            {
                numOfSamples = phase1Data.HistoricalDataList.Count;
            }

            // Uharm0Math's count replaces the Urms count whenever that series is present.
            if (phase0Data != null)
                numOfSamples = phase0Data.HistoricalDataList.Count;

            ParameterDataAndTimeRange<float> tempPhase1Data = null;
            ParameterDataAndTimeRange<float> tempPhase0Data = null;

            // In low-resolution end search, the loop is capped by the stored container's sample
            // count because index j reads that series before
            // PrepareValueAndDeviationCalculationLoweRes.
            if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
            {
                calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Urms, 0, out tempPhase1Data);
                calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Uharm0Math, 0, out tempPhase0Data);

                if (tempPhase0Data == null) // 1ph
                {
                    if (tempPhase1Data.EndTimeList.Count < numOfSamples)
                        numOfSamples = tempPhase1Data.EndTimeList.Count;
                }
                else if (tempPhase0Data.EndTimeList.Count < numOfSamples) // 3ph
                    numOfSamples = tempPhase0Data.EndTimeList.Count;
            }

            // Stays LE if neither flag is set.
            DeviationEqualityEnum deviationEqualityType = DeviationEqualityEnum.LE;
            bool logResult = false;
            float limitValue = float.NaN;

            // Only the operator is chosen here; the deviation value or ratio is chosen per sample
            // when the limit is built.
            if (isDeviationAExists)
            { //A
                deviationEqualityType = eventDetection.DevaitionEqualityA;
            }
            else if (isDeviationBExists)
            { //B
                deviationEqualityType = eventDetection.DevaitionEqualityB;
            }

            float phase1Value = float.NaN;
            float phase0Value = float.NaN;

            // Branch order: missing status, then NaN value, then evaluation.
            for (int j = 0; j < numOfSamples; j++)
            {
                // A missing sample in either available series resets the count and, in
                // low-resolution end search, ends the stage.
                if ((phase0Data != null && phase0Data.StatusList[j] == DataValueStatus.Missing) || (phase1Data != null && phase1Data.StatusList[j] == DataValueStatus.Missing))
                {
                    numOfIntervalsOfEvent = 0;
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // This variant sets IsEventAlreadyCanceled only, not IsEventCanceledNow.
                        calculationEventDetails.IsEventAlreadyCanceled = true;

                        calculationEventDetails.PreEventStartTime = phase1Data != null ? phase1Data.StartTimeList[j] : phase0Data.StartTimeList[j];

                        // Should jump imediate to stage end
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                }
                else if ((phase0Data != null && float.IsNaN(phase0Data.HistoricalDataList[j])) || (phase1Data != null && float.IsNaN(phase1Data.HistoricalDataList[j])))
                {
                    // A NaN value resets the count without cancelling in any state.
                    numOfIntervalsOfEvent = 0;
                }
                else
                {
                    // Always overwritten below, since the loop only runs when at least one series
                    // exists.
                    long endTimeCurSample = -1;

                    if (phase1Data != null)
                    {
                        phase1Value = phase1Data.HistoricalDataList[j];
                        // The end time of the sample, from whichever series is in use, is the time
                        // stamp used to look up the configuration value.
                        endTimeCurSample = phase1Data.EndTimeList[j];
                    }
                    else
                    {
                        phase0Value = phase0Data.HistoricalDataList[j];
                        endTimeCurSample = phase0Data.EndTimeList[j];
                    }

                    // In case the event start isn't found yet
                    if (float.IsNaN(calculationEventDetails.PreStartEventDetectionDetails.CurConfVal))
                    {
                        // Holds the configuration value in force at this sample's end time, which
                        // serves as the reference for the limit.
                        float conf = float.NaN;

                        conf = FindConfValForTimeStamp(preStartEventDetectionDetails, endTimeCurSample);

                        if (eventDetection.IsDeviationInPercent)
                        {
                            // B is used only when A is absent and B is present; for example,
                            // A=false and B=true picks DeviationBRatio, while A=true and B=true
                            // picks DeviationARatio.
                            limitValue = CalcLimitForPercentDeviation(conf, !isDeviationAExists && isDeviationBExists ? preStartEventDetectionDetails.DeviationBRatio : preStartEventDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            limitValue = CalcLimitForDiffDeviation(conf, !isDeviationAExists && isDeviationBExists ? eventDetection.DeviationValB : eventDetection.DeviationValA);
                        }
                    }
                    else
                    {
                        // Once CurConfVal is known, the stored first limit is reused for every
                        // sample instead of being recomputed.
                        limitValue = calculationEventDetails.PreStartEventDetectionDetails.FinalLimitList[0];
                    }

                    // In state None, passing samples are counted towards the start threshold in
                    // the same way as in the reference-series variant.
                    if ((calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None))
                    {
                        EvaluateOperatorResult(deviationEqualityType, phase0Value, phase1Value, limitValue, ref operatorDeviationResult);
                        logResult = EvaluateLogicBetweenOperators(eventDetection, operatorDeviationResult);

                        // The ref counter is updated on each evaluated sample, and the result
                        // tells whether enough passing samples have been seen.
                        bool isCountSuccessfullyInThresold = IsNumOfSuccessBigEnough(calculationEventDetails.PreStartEventDetectionDetails, logResult, ref numOfIntervalsOfEvent);

                        if (logResult)
                        {
                            // A count of 1 after a pass marks the first sample of the run, so its
                            // start time is recorded.
                            if (numOfIntervalsOfEvent == 1)
                            {
                                /* 
                                 * The firest time that fullfill the condition, 
                                 * so it should save since this value is time starting of the event
                                 * */
                                calculationEventDetails.PreEventStartTime = phase1Data != null ? phase1Data.StartTimeList[j] : phase0Data.StartTimeList[j];
                            }

                            // When the threshold is reached, the state moves to SearchStart and
                            // the method returns without looking at later samples.
                            if (isCountSuccessfullyInThresold)
                            {
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                return;
                            }
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // Counts every evaluated low-resolution sample, including the one that
                        // ends the stage.
                        calculationEventDetails.NumOfValidSamplesInLowRes++;

                        EvaluateOperatorResult(deviationEqualityType, phase1Value, phase0Value, limitValue, ref operatorDeviationResult);

                        // Negated, so true means the sample no longer deviates and the stage ends
                        // here.
                        logResult = !EvaluateLogicBetweenOperators(eventDetection, operatorDeviationResult);

                        // In Case there is deviation
                        if (logResult)
                        {
                            // Event end in current sample duration only low resolution
                            calculationEventDetails.PreEventStartTime = phase1Data != null ? phase1Data.StartTimeList[j] : phase0Data.StartTimeList[j];

                            // Should jump imediate to stage end
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        // phase1Data when present, otherwise phase0Data; the as cast does not
                        // change the reference.
                        ParameterDataAndTimeRange<float> tempPhaseData = phase1Data as ParameterDataAndTimeRange<float> ?? phase0Data;

                        // The sample's end time is the time point for the stage time-limit check.
                        long prmStartReady = tempPhaseData.EndTimeList[j];

                        /* 
                         * In case reach to the point that the limit reach stage time limit, 
                         * it should check if this stage can continue to next one, 
                         * in case it can not so it cancel this event. 
                         * Otherwise it excluding this measurements because event was finished in previous fineness (low resolution).  
                        */
                        CancelDetectionInLowRes(eventConfiguration, j, true, prmStartReady, ref calculationEventDetails);
                        // The cancel decision comes back only through IsEventAlreadyCanceled.
                        if (calculationEventDetails.IsEventAlreadyCanceled)
                        {
                            calculationEventDetails.PreEventStartTime = tempPhaseData.StartTimeList[j];

                            // Should jump imediate to stage end
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        // The stored container's value at j, with Uharm0Math preferred, is paired
                        // with CurConfVal as the reference instead of a per-sample reference
                        // value.
                        PrepareValueAndDeviationCalculationLoweRes(tempPhase0Data != null ? tempPhase0Data.HistoricalDataList[j] : tempPhase1Data.HistoricalDataList[j],
                                                                       calculationEventDetails.PreStartEventDetectionDetails.CurConfVal,
                                                                       calculationEventDetails.CurrentUsedConfigurationVal,
                                                                       ref calculationEventDetails);
                    }
                }
            }
        }

        /// <summary>
        /// Check if the conditions of the event for each data of the measurments parameters are val.
        /// </summary>
        /// <param name="eventConfiguration">Contain the conditions of the event and the current node of the event are stored in</param>
        /// <param name="parameterDataContainer">Contains the data measurments parameters (VL1, VDiff, A1, A2 ...) of the specific node.</param>
        /// <param name="numOfIntervalsOfEvent">Counting the number of sequence value that validate the event configuration</param>
        /// <param name="calculationEventDetails">Contain information of the time and other characteristics that was appied at begining of the event that match for the maintain stage we need from the previous stages</param>
        private static void CheckMsrPrmValidity(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // Per-sample results of operators A and B, written by EvaluateOperationResult.
            bool operatorDeviationResultA = false;
            bool operatorDeviationResultB = false;

            // Limits for A and B, taken from the configuration value or from FinalLimitList.
            float deviationCalcA = float.NaN;
            float deviationCalcB = float.NaN;

            // Source of CurConfVal, the ratios and FinalLimitList, all read on every valid sample.
            EventDetectionDetails preStartEventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;

            ParameterDataAndTimeRange<float> phase1Data = null;
            ParameterDataAndTimeRange<float> phase0Data = null;

            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Urms, 0, out phase1Data);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Uharm0Math, 0, out phase0Data);
            // The count comes from Urms, and both series are dereferenced without null checks, so
            // both must be present.
            int numOfSamples = phase1Data.HistoricalDataList.Count;

            bool logResult = false;

            // Branch order: missing status in either series, then NaN in either series, then
            // evaluation.
            for (int j = 0; j < numOfSamples; j++)
            {
                // Missing data resets the count and, in low-resolution end search, ends the stage.
                if (phase0Data.StatusList[j] == DataValueStatus.Missing || phase1Data.StatusList[j] == DataValueStatus.Missing)
                {
                    numOfIntervalsOfEvent = 0;
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // Sets IsEventAlreadyCanceled only, and the state change that follows ends
                        // the stage.
                        calculationEventDetails.IsEventAlreadyCanceled = true;

                        calculationEventDetails.PreEventStartTime = phase1Data.StartTimeList[j];

                        // Should jump imediate to stage end
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                }
                else if (float.IsNaN(phase0Data.HistoricalDataList[j]) || float.IsNaN(phase1Data.HistoricalDataList[j]))
                {
                    // A NaN in either series resets the run count only.
                    numOfIntervalsOfEvent = 0;
                }
                else
                {
                    // The Urms end time of this sample is the time stamp for the configuration
                    // value lookup.
                    long endTimeCurSample = phase1Data.EndTimeList[j];

                    if (float.IsNaN(calculationEventDetails.PreStartEventDetectionDetails.CurConfVal))
                    {
                        float conf = float.NaN;

                        // The configuration value in force at the sample's end time becomes the
                        // reference for both limits.
                        conf = FindConfValForTimeStamp(preStartEventDetectionDetails, endTimeCurSample);

                        if (eventDetection.IsDeviationInPercent)
                        {
                            // Both limits use the same configuration value, with the A and B
                            // ratios and MirrorLimit handling.
                            deviationCalcA = CalcLimitForPercentDeviation(conf, preStartEventDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                            deviationCalcB = CalcLimitForPercentDeviation(conf, preStartEventDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            // The absolute form offsets the same configuration value by
                            // DeviationValA and DeviationValB.
                            deviationCalcA = CalcLimitForDiffDeviation(conf, eventDetection.DeviationValA);
                            deviationCalcB = CalcLimitForDiffDeviation(conf, eventDetection.DeviationValB);
                        }
                    }
                    else
                    {
                        // Once CurConfVal is set, the stored limits are reused, with index 0 for A
                        // and index 1 for B.
                        deviationCalcA = calculationEventDetails.PreStartEventDetectionDetails.FinalLimitList[0];
                        deviationCalcB = calculationEventDetails.PreStartEventDetectionDetails.FinalLimitList[1];
                    }

                    // In state None, samples are counted towards the start threshold with the
                    // combined A/B result.
                    if ((calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None))
                    {
                        // Evaluates both operators on this sample's Uharm0Math and Urms values
                        // against their limits.
                        EvaluateOperationResult(eventDetection.DevaitionEqualityA, eventDetection.DevaitionEqualityB, deviationCalcA, deviationCalcB, phase0Data.HistoricalDataList[j],
                                                   phase1Data.HistoricalDataList[j], ref operatorDeviationResultA, ref operatorDeviationResultB);

                        // Joins the A and B results with the configured logic type.
                        logResult = EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, operatorDeviationResultA, operatorDeviationResultB);

                        // The ref counter is updated for each evaluated sample; the returned flag
                        // tells whether the start threshold is met.
                        bool isCountSuccessfullyInThresold = IsNumOfSuccessBigEnough(calculationEventDetails.PreStartEventDetectionDetails, logResult, ref numOfIntervalsOfEvent);

                        if (logResult)
                        {
                            if (numOfIntervalsOfEvent == 1)
                            {
                                // The first passing sample of a run gives the event start time,
                                // always taken from Urms here.
                                calculationEventDetails.PreEventStartTime = phase1Data.StartTimeList[j];
                            }

                            if (isCountSuccessfullyInThresold)
                            {
                                // When the threshold is met, the state moves to SearchStart and
                                // the remaining samples are skipped.
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                return;
                            }
                        }
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // Counted before the end test, so the ending sample is included.
                        calculationEventDetails.NumOfValidSamplesInLowRes++;

                        EvaluateOperationResult(eventDetection.DevaitionEqualityA, eventDetection.DevaitionEqualityB, deviationCalcA, deviationCalcB, phase1Data.HistoricalDataList[j],
                                                   phase0Data.HistoricalDataList[j], ref operatorDeviationResultA, ref operatorDeviationResultB);

                        // Negated, so true means the combined condition no longer holds and the
                        // stage ends at this sample.
                        logResult = !EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, operatorDeviationResultA, operatorDeviationResultB);

                        // In Case there is deviation
                        if (logResult)
                        {
                            // Event end in current sample duration only low resolution
                            calculationEventDetails.PreEventStartTime = phase1Data.StartTimeList[j];

                            // Should jump imediate to stage end
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        // phase1Data was already dereferenced earlier, so this always gives
                        // phase1Data.
                        ParameterDataAndTimeRange<float> tempPhaseData = phase1Data as ParameterDataAndTimeRange<float> ?? phase0Data;

                        // The Urms end time of the sample is the time point for the stage
                        // time-limit check.
                        long prmStartReady = tempPhaseData.EndTimeList[j];

                        /* 
                         * In case reach to the point that the limit reach stage time limit, 
                         * it should check if this stage can continue to next one, 
                         * in case it can not so it cancel this event. 
                         * Otherwise it excluding this measurements because event was finished in previous fineness (low resolution).  
                        */
                        CancelDetectionInLowRes(eventConfiguration, j, true, prmStartReady, ref calculationEventDetails);
                        // A cancel decided by CancelDetectionInLowRes ends the stage at this
                        // sample's start time.
                        if (calculationEventDetails.IsEventAlreadyCanceled)
                        {
                            calculationEventDetails.PreEventStartTime = tempPhaseData.StartTimeList[j];

                            // Should jump imediate to stage end
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        // Both current-container values are passed with CurConfVal as the
                        // reference and the configuration value in use; this runs only for samples
                        // that keep the event going.
                        PrepareValueAndDeviationCalculationLoweRes(phase0Data.HistoricalDataList[j], phase1Data.HistoricalDataList[j],
                                                                                calculationEventDetails.PreStartEventDetectionDetails.CurConfVal,
                                                                                calculationEventDetails.CurrentUsedConfigurationVal,
                                                                                ref calculationEventDetails);
                    }
                }
            }
        }
    }
}
