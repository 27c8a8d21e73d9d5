/*
 * Evaluates one batch of historical samples of a measured parameter against event limits for three
 * kinds of check: IEEE 519 current distortion, transients, and rapid voltage changes. Each check
 * walks the samples in order and sets aside samples flagged as corrected data or holding NaN. It
 * compares the remaining samples with a limit and passes the result to IsNumOfSuccessBigEnough,
 * then to CheckEventStart or CheckEventEndOrCancel according to CalculationEventStateType. The
 * succeeding-success counter, the cancel detection list and calculationEventDetails are passed by
 * ref, so they carry event state from sample to sample and from call to call. Each check returns
 * as soon as a start or end check switches the phase, or when the invalid-sample handler returns
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Common.EventDetectionModule.Transient;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Components;
using MeasurementEnums = FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {
        #region Private Static Functions
        /// <summary>
        /// Computes one limit per call from the IEEE 519 settings in calculationEventDetails and
        /// uses it in both phases. During the start search, a sample at or above the limit counts
        /// toward a start. During the end search, a sample below the limit counts toward an end. If
        /// the parameter group is neither harmonic nor a distortion group, limitVal stays NaN.
        /// </summary>
        private static void CheckMsrPrmValidityForCurrentDistortion(FENROBEXLocalComponent comp,ExploreEventConfiguration exploreEventConfiguration, EventDetectionDetails eventDetectionDetails, EventDetection eventDetection, List<EventDetection> cancelEventDetectionList, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, bool isCancelDetectExist, bool isDeviationAExist, bool isDeviationBExist, bool isShortPeriodEvent, ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            bool pointFound = false;
            int histDataCount = parameterDataAndTimeRangeSample.HistoricalDataList.Count;
            bool boolteResult = false;

            // Cleared on every call, because this check takes its limit from the IEEE 519 settings
            // rather than from a configuration value.
            eventDetectionDetails.CurConfVal = Single.NaN;

            //indicates whether sample is invalid (NaN) or valid (not NaN)
            bool isDataInvalid = false;
            //indicates whether sample is marked as interval with incomplete time but it has value (that is why was passed the validation filter)
            bool isDataOK = false;
            int i = 0;
            float limitVal = Single.NaN;

            // This is an explicit cast, so a SpecificMsrPrm of any other type throws here. Its
            // Group decides which limit lookup runs.
            FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter specMsrPrm = (FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter)eventDetection.SpecificMsrPrm;

            if (specMsrPrm.Group == MeasurementEnums.Group.Harmonic)
            {
                float harmMultFactor = calculationEventDetails.ConfigurationsIEEE519Individual.EvenHarmonicMultFactor;

                //only relevant if even harmonics Multiplying Factor (EvenHarmonicMultFactor) (only for even harmonics) is more than 1
                float resonance = calculationEventDetails.ConfigurationsIEEE519Individual.NumOfPulsesInPCC; //stays 0 in other cases
                // The factor is the square root of pulses over six: 12 pulses give sqrt(2), about
                // 1.414, and the default 0 gives 0. isResonance is true only above six pulses, so
                // a 6-pulse setting gives factor 1 with no resonance flag.
                float resonanceRootMultFactor = (float)Math.Sqrt(resonance / 6);
                bool isResonance = resonance > 6;

                // HarmonicNum is truncated to an int before the lookup.
                int harmonicNum = (int)eventDetection.SpecificMsrPrm.HarmonicNum;
                exploreEventConfiguration.NominalToThresholdsIEEE519.GetHarmonicLimits(harmonicNum,
                                                                                         calculationEventDetails.ConfigurationsIEEE519Individual.ShortCircuitCurrent,
                                                                                         harmMultFactor,
                                                                                         resonanceRootMultFactor,
                                                                                         calculationEventDetails.ConfigurationsIEEE519Individual.MaximumDemandLoadCurrent,
                                                                                         (float)calculationEventDetails.ConfigurationsIEEE519Individual.VoltageLevel,
                                                                                         isResonance,
                                                                                         out limitVal);
                // The harmonic limit is scaled by MaximumDemandLoadCurrent / 100, so it is treated
                // as a percentage of that current. For example, a limit of 4 with a maximum demand
                // of 500 becomes 20. The distortion branch below applies no such scaling.
                limitVal = (limitVal * (calculationEventDetails.ConfigurationsIEEE519Individual.MaximumDemandLoadCurrent) / 100);
            }
            else if (specMsrPrm.Group == MeasurementEnums.Group.Distortion || specMsrPrm.Group == MeasurementEnums.Group.DistortionAmps)
            {
                // Distortion groups get a single overall limit from the same settings, with no
                // harmonic number, multipliers or resonance flag.
                exploreEventConfiguration.NominalToThresholdsIEEE519.GetDistortionLimits(calculationEventDetails.ConfigurationsIEEE519Individual.ShortCircuitCurrent,
                                                                                         calculationEventDetails.ConfigurationsIEEE519Individual.MaximumDemandLoadCurrent,
                                                                                         (float)calculationEventDetails.ConfigurationsIEEE519Individual.VoltageLevel,
                                                                                         out limitVal);
            }

            // The loop walks by index, so HistoricalDataList and StatusList must hold at least
            // histDataCount entries and stay aligned.
            while (i < histDataCount)
            {
                isDataInvalid = false;
                isDataOK = false;
                bool removeSucceedingSuccessNum = false;
                float compValue = parameterDataAndTimeRangeSample.HistoricalDataList[i];

                // Status is checked before NaN, so a corrected sample counts as
                // present-but-incomplete even if its value is NaN. Both cases reset the success
                // streak, so a run of successes cannot continue across the gap.
                if (parameterDataAndTimeRangeSample.StatusList[i] == DataValueStatus.CorrectedData)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isDataOK = true;
                }
                else if (Single.IsNaN(compValue))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isDataInvalid = true;
                }

                // Only samples that are neither corrected nor NaN reach the limit comparison.
                if (isDataInvalid == false && isDataOK == false)
                {
                    // While no event is open, the None grouping makes the single comparison the
                    // outcome.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        //for value != NaN always perform validation check

                        EvaluateOperatorResult(DeviationEqualityEnum.MoreThanOrEqualTo, compValue, limitVal, ref pointFound);

                        //Calculate the measurement outcome according to the logical grouping
                        //Current distortion contains only a single logical grouping (i.e., not deviation A and B as in voltage level deviation)
                        boolteResult = EvaluateLogicBetweenOperators(LogicBetweenOperatorsEnum.None, pointFound);
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, boolteResult, ref numOfSucceedingSuccessIntervals);

                        // CheckEventStart receives the sample index, the value and the limit, and
                        // may move the state to SearchEndOrCancel. The literal 0 is passed in the
                        // same position in every start, end and cancel call in this file.
                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0, isCancelDetectExist,
                                        boolteResult, i, isNumOfSuccessBigEnough, compValue, limitVal, ref numOfSucceedingSuccessIntervals, ref removeSucceedingSuccessNum, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        // The method stops at the sample that opened the event, so later samples
                        // of this batch are not examined in this call.
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                            return;
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        //for value != NaN always perform validation check

                        EvaluateOperatorResult(DeviationEqualityEnum.LessThan, compValue, limitVal, ref pointFound);

                        //Calculate the measurement outcome according to the logical grouping
                        //Current distortion contains only a single logical grouping (i.e., not deviation A and B as in voltage level deviation)
                        boolteResult = EvaluateLogicBetweenOperators(LogicBetweenOperatorsEnum.None, pointFound);
                        // In the end phase the comparison is inverted: a sample below the limit
                        // counts toward the run of successes that ends or cancels the event.
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, boolteResult, ref numOfSucceedingSuccessIntervals);

                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0,
                                                                              i, boolteResult, cancelDetectionDetailsList,
                                                                              numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough,
                                                                              compValue, limitVal, ref calculationEventDetails, ref removeSucceedingSuccessNum);
                        // Returning once the state falls back to SearchStart means no new event
                        // can open on a later sample of this batch within this call.
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                            return;
                    }
                }
                else
                {
                    // Corrected and NaN samples skip the limit test.
                    // HandleCancelDetectionWhileEventDetectionValIsInvalid handles them against
                    // the open event or its cancel checks, and a true result ends processing of
                    // this batch.
                    if (HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist, numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isDataOK,
                                                                             i, ref calculationEventDetails, ref removeSucceedingSuccessNum))
                        return;
                }

                i++;
            }
        }

        /// <summary>
        /// Uses deviation A of the event detection as the threshold, measured from a configuration
        /// value that is either looked up per sample or held in CurConfVal. A parallel reference
        /// series is used to classify or reject starts by sign. That series is read at the same
        /// index as the sample series, so it must be at least as long.
        /// </summary>
        private static void CheckMsrPrmValidityForTransient(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetection eventDetection, EventDetection otherEventDetection, EventDetectionDetails eventDetectionDetails, List<EventDetection> cancelEventDetectionList, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeRef, bool isCancelDetectExist, ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            bool pointFound = false;
            int histDataCount = parameterDataAndTimeRangeSample.HistoricalDataList.Count;
            DeviationEqualityEnum deviationEquality = DeviationEqualityEnum.LessThan;
            bool boolteResult = false;

            float deviationVal = Single.NaN;
            float deviationValRatio = Single.NaN;
            // Only the A settings are used: the ratio for percent deviations and the raw value for
            // absolute differences.
            deviationEquality = eventDetection.DevaitionEqualityA;
            deviationVal = eventDetection.DeviationValA;
            deviationValRatio = eventDetectionDetails.DeviationARatio;

            //indicates whether sample is invalid (NaN) or valid (not NaN)
            bool isDataInvalid = false;
            //indicates whether sample is marked as interval with incomplete time but it has value (that is why was passed the validation filter)
            bool isDataOK = false;
            for (int i = 0; i < histDataCount; i++)
            {
                isDataInvalid = false;
                isDataOK = false;
                bool removeSucceedingSuccessNum = false;
                float sampleValImpact = parameterDataAndTimeRangeSample.HistoricalDataList[i];

                // Classification is the same as in the distortion check: corrected status takes
                // precedence over NaN, and both reset the success streak.
                if (parameterDataAndTimeRangeSample.StatusList[i] == DataValueStatus.CorrectedData)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isDataOK = true;
                }

                else if (Single.IsNaN(sampleValImpact))
                {
                    numOfSucceedingSuccessIntervals = 0;
                    isDataInvalid = true;
                }

                // Both values are reset for each sample and stay NaN for samples that skip the
                // comparison.
                float confValImpact = Single.NaN;
                float limitValImpact = Single.NaN;

                if (isDataInvalid == false && isDataOK == false)
                {
                    // With no fixed configuration value, the value in force at the sample's end
                    // time is looked up, recorded in CurrentUsedConfigurationVal and used to
                    // derive the limit. Otherwise the stored CurConfVal and the first entry of
                    // FinalLimitList are used, so that list must not be empty.
                    if (Single.IsNaN(eventDetectionDetails.CurConfVal))
                    {
                        confValImpact = FindConfValForTimeStamp(eventDetectionDetails, parameterDataAndTimeRangeSample.EndTimeList[i]);
                        calculationEventDetails.CurrentUsedConfigurationVal = confValImpact;
                        if (eventDetection.IsDeviationInPercent)
                        {
                            // Percent deviations are derived through the ratio with MirrorLimit
                            // handling, while absolute deviations use the raw deviation value.
                            limitValImpact = CalcLimitForPercentDeviation(confValImpact, deviationValRatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            limitValImpact = CalcLimitForDiffDeviation(confValImpact, deviationVal);
                        }
                    }
                    else
                    {
                        confValImpact = eventDetectionDetails.CurConfVal;
                        limitValImpact = eventDetectionDetails.FinalLimitList[0];
                    }

                    // The operator from deviation A is applied in both phases, and the grouping
                    // between operators comes from the event detection itself.
                    EvaluateOperatorResult(deviationEquality, sampleValImpact, limitValImpact, ref pointFound);

                    boolteResult = EvaluateLogicBetweenOperators(eventDetection, pointFound);

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        // The reference sample is read only during the start search and only when
                        // the start condition already holds.
                        if (boolteResult)
                        {
                            float refParamValImpact = parameterDataAndTimeRangeRef.HistoricalDataList[i];

                            // A corrected or NaN reference sample voids the start. The streak is
                            // reset and the cancel handler runs, with isDataOK set only in the
                            // corrected case. The handler's result is ignored, and the loop moves
                            // to the next sample without calling CheckEventStart.
                            if (parameterDataAndTimeRangeRef.StatusList[i] == DataValueStatus.CorrectedData || Single.IsNaN(refParamValImpact))
                            {
                                numOfSucceedingSuccessIntervals = 0;
                                if (parameterDataAndTimeRangeRef.StatusList[i] == DataValueStatus.CorrectedData)
                                    isDataOK = true;
                                HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist, numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isDataOK,
                                                                                i, ref calculationEventDetails, ref removeSucceedingSuccessNum);

                                continue;
                            }
                            // For the Transient sub-engine, the sample's sign relative to the
                            // reference sets the type. Opposite signs give Negative, while the
                            // same sign or a zero sample gives Positive. For example, reference
                            // 230 with sample -15 is Negative, and reference -230 with sample -15
                            // is Positive.
                            if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Transient)
                            {
                                if (parameterDataAndTimeRangeRef.HistoricalDataList[i] >= 0)
                                {
                                    if (0 > sampleValImpact)
                                        calculationEventDetails.TransienteType = TransienteTypeEnum.Negative;
                                    else
                                        calculationEventDetails.TransienteType = TransienteTypeEnum.Positive;
                                }
                                else if (parameterDataAndTimeRangeRef.HistoricalDataList[i] < 0)
                                {
                                    if (0 < sampleValImpact)
                                        calculationEventDetails.TransienteType = TransienteTypeEnum.Negative;
                                    else
                                        calculationEventDetails.TransienteType = TransienteTypeEnum.Positive;
                                }
                            }
                            // For Omission, a start is rejected when the sample's sign is opposite
                            // to the reference, for example reference 230 with sample -15. A zero
                            // sample is never rejected.
                            if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Omission)
                            {
                                if (parameterDataAndTimeRangeRef.HistoricalDataList[i] >= 0)
                                {
                                    if (0 > sampleValImpact)
                                    {
                                        boolteResult = false;
                                    }
                                }
                                else if (parameterDataAndTimeRangeRef.HistoricalDataList[i] < 0)
                                {
                                    if (0 < sampleValImpact)
                                    {
                                        boolteResult = false;
                                    }
                                }
                            }
                            else if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Swell)
                            {
                                // For Swell the rule is reversed: a start is rejected when the
                                // sample has the same strict sign as the reference, for example
                                // reference 230 with sample 15, or reference -230 with sample -15.
                                // A zero sample is kept.
                                if (parameterDataAndTimeRangeRef.HistoricalDataList[i] >= 0)
                                {
                                    if (0 < sampleValImpact)
                                    {
                                        boolteResult = false;
                                    }
                                }
                                else if (parameterDataAndTimeRangeRef.HistoricalDataList[i] < 0)
                                {
                                    if (0 > sampleValImpact)
                                    {
                                        boolteResult = false;
                                    }
                                }
                            }
                        }

                        // Rejected starts are not skipped. They go on to IsNumOfSuccessBigEnough
                        // and CheckEventStart as a false result.
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, boolteResult, ref numOfSucceedingSuccessIntervals);

                        // Unlike the distortion check, this call passes the configuration value
                        // rather than the limit as the comparison value.
                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0, isCancelDetectExist,
                                        boolteResult, i, isNumOfSuccessBigEnough, sampleValImpact, confValImpact, ref numOfSucceedingSuccessIntervals, ref removeSucceedingSuccessNum, ref cancelDetectionDetailsList, ref calculationEventDetails);
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                            return;
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        // In the end phase, the same operator result computed above is used, and
                        // the reference series is not consulted.
                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, boolteResult, ref numOfSucceedingSuccessIntervals);

                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0,
                                                                              i, boolteResult, cancelDetectionDetailsList,
                                                                              numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough,
                                                                              sampleValImpact, confValImpact, ref calculationEventDetails, ref removeSucceedingSuccessNum);
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                            return;
                    }
                }
                else
                {
                    // As in the distortion check, a true result from the handler ends processing
                    // of this batch.
                    if (HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist, numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isDataOK,
                                                                             i, ref calculationEventDetails, ref removeSucceedingSuccessNum))
                        return;
                }
            }
        }

        /// <summary>
        /// Detects rapid voltage changes against a sliding observation window of RMS values kept in
        /// RVCObservationWindowStatistics. The window mean ussS sets a band from deviation A's
        /// ratio, and uFSS holds the mean from before the newest sample. The window's list, running
        /// sum and non-NaN count must stay in step. uFSS starts at 0 on every call.
        /// </summary>
        private static void CheckMsrPrmValidityForRVC(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetectionDetails eventDetectionDetails, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample,
                                                       bool isCancelDetectExist, bool isDeviationAExist, bool isDeviationBExist, ref int numOfSucceedingSuccessIntervals, ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref CalculationEventDetails calculationEventDetails)
        {
            bool pointFoundA = false;
            bool pointFoundB = false;
            int histDataCount = parameterDataAndTimeRangeSample.HistoricalDataList.Count;
            bool boolteResult = false;

            float rLimitPos = Single.NaN;
            float rLimitNeg = Single.NaN;
            RVCObservationWindow rvcObservationWindow = calculationEventDetails.RVCObservationWindowStatistics;

            // Only the A ratio is used, and it sets the band symmetrically on both sides of ussS.
            float deviationValA = eventDetection.DeviationValA;
            float deviationValRatioA = eventDetectionDetails.DeviationARatio;

            //indicates whether sample is invalid (NaN) or valid (not NaN)
            bool isDataInvalid = false;
            //indicates whether sample is marked as interval with incomplete time but it has value (that is why was passed the validation filter)
            bool isDataOK = false;
            // indicate whether current sample is collected during recovery from interruption period
            bool isRecoveryTime = false;
            // Mean value of samples within observation window
            float uFSS = 0f;
            // The window is updated before any test, so its state advances even for samples that
            // later skip the comparison.
            for (int i = 0; i < histDataCount; i++)
            {
                isDataInvalid = false;
                isDataOK = false;
                isRecoveryTime = false;
                bool removeSucceedingSuccessNum = false;
                float rms = parameterDataAndTimeRangeSample.HistoricalDataList[i];

                // A corrected sample counts as a gap: the window is cleared, so later samples are
                // treated as recovery until it refills.
                if (parameterDataAndTimeRangeSample.StatusList[i] == DataValueStatus.CorrectedData)
                {
                    numOfSucceedingSuccessIntervals = 0;
                    // clear window statistics when gap has been found in data
                    rvcObservationWindow.ClearWindowStatistics();
                    isDataOK = true;
                }
                else if (Single.IsNaN(rms))
                {
                    // A NaN still takes a slot in the window. When the window is full, the oldest
                    // entry is dropped first, lowering the non-NaN count if that entry was a
                    // number. When it is not full, the NaN simply lengthens the list.
                    if (rvcObservationWindow.SamplesInWindowList.Count >= rvcObservationWindow.NumOfSamplesDefinedInWindow)
                    {
                        if (!Single.IsNaN(rvcObservationWindow.SamplesInWindowList[0]))
                        {
                            rvcObservationWindow.NumOfSamplesWithoutNan--;
                        }
                        rvcObservationWindow.SamplesInWindowList.RemoveAt(0);
                    }
                    rvcObservationWindow.SamplesInWindowList.Add(Single.NaN);

                    numOfSucceedingSuccessIntervals = 0;
                    isDataInvalid = true;
                }
                else if (!(rvcObservationWindow.SamplesInWindowList.Count < rvcObservationWindow.NumOfSamplesDefinedInWindow))
                {

                    // In a full window, uFSS is taken as the mean before this sample enters; the
                    // sample is then added and the oldest entry dropped, so the length stays
                    // fixed. For example, with four samples of 230 (sum 920) and a new 200, uFSS
                    // is 230, the sum becomes 890, and the ussS used below is 222.5. Float
                    // division by a zero count does not throw.
                    rvcObservationWindow.SamplesInWindowList.Add(rms);
                    // save mean of samples before latest rms insert
                    uFSS = rvcObservationWindow.SamplesSum / rvcObservationWindow.NumOfSamplesWithoutNan;
                    rvcObservationWindow.SamplesSum += rms;
                    rvcObservationWindow.NumOfSamplesWithoutNan++;
                    // Only numeric entries were added to the sum and count, so only a numeric
                    // oldest entry is subtracted.
                    float popedOutRmsValue = rvcObservationWindow.SamplesInWindowList[0];
                    if (!Single.IsNaN(popedOutRmsValue))
                    {
                        rvcObservationWindow.SamplesSum -= popedOutRmsValue;
                        rvcObservationWindow.NumOfSamplesWithoutNan--;
                    }

                    rvcObservationWindow.SamplesInWindowList.RemoveAt(0);
                }
                else if (rvcObservationWindow.SamplesInWindowList.Count < rvcObservationWindow.NumOfSamplesDefinedInWindow)
                {
                    // While the window is filling, each sample joins the running totals. Until the
                    // list reaches the defined size, the sample counts as recovery: it resets the
                    // streak and skips the band test.
                    rvcObservationWindow.SamplesInWindowList.Add(rms);
                    rvcObservationWindow.NumOfSamplesWithoutNan++;
                    rvcObservationWindow.SamplesSum += rms;

                    if (rvcObservationWindow.NumOfSamplesDefinedInWindow == rvcObservationWindow.SamplesInWindowList.Count)
                    {
                        isRecoveryTime = false;
                    }
                    else
                    {
                        // window size has not been reached yet
                        isRecoveryTime = true;
                        numOfSucceedingSuccessIntervals = 0;
                        // when window is almost full but not full yet save current mean
                        if ((rvcObservationWindow.SamplesInWindowList.Count + 1) == rvcObservationWindow.NumOfSamplesDefinedInWindow)
                        {
                            uFSS = rvcObservationWindow.SamplesSum / rvcObservationWindow.NumOfSamplesWithoutNan;
                        }
                    }
                }

                float confValSet = Single.NaN;

                // Only numeric, non-corrected samples taken with a full window are compared with
                // the band.
                if (isDataInvalid == false && isDataOK == false && isRecoveryTime == false)
                {
                    // ussS includes the current sample. The band is ussS plus and minus the offset
                    // that CalcLimitForPercentDeviation derives from ussS and the deviation A
                    // ratio.
                    float ussS = rvcObservationWindow.SamplesSum / rvcObservationWindow.NumOfSamplesWithoutNan;

                    // Stationary, average-RMS value of the voltage during the observation window before the event starts.
                    rLimitPos = ussS + CalcLimitForPercentDeviation(ussS, deviationValRatioA, HandleMinusRefEnum.MirrorLimit);
                    rLimitNeg = ussS - CalcLimitForPercentDeviation(ussS, deviationValRatioA, HandleMinusRefEnum.MirrorLimit);

                    // confValSet plays no part in the band. It is only passed on to the start and
                    // end checks.
                    if (Single.IsNaN(eventDetectionDetails.CurConfVal))
                        confValSet = FindConfValForTimeStamp(eventDetectionDetails, parameterDataAndTimeRangeSample.EndTimeList[i]);
                    else
                        confValSet = eventDetectionDetails.CurConfVal;

                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        // Check if sample is equal or more than limit
                        EvaluateOperatorResult(DeviationEqualityEnum.MoreThanOrEqualTo, rms, rLimitPos, ref pointFoundA);
                        EvaluateOperatorResult(DeviationEqualityEnum.LessThan, rms, rLimitNeg, ref pointFoundB);

                        // The two start tests are joined with the And grouping. The end phase
                        // below uses the complementary tests joined with Or.
                        boolteResult = EvaluateLogicBetweenOperators(LogicBetweenOperatorsEnum.And, pointFoundA, pointFoundB);

                        bool isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, boolteResult, ref numOfSucceedingSuccessIntervals);

                        // save to sum in case event starts and usfs will be required for duration calculation
                        rvcObservationWindow.UFSS = uFSS;
                        // Extremes are reset to the current value on every start-phase sample, so
                        // if an event opens here, its extremes begin from the sample that opened
                        // it.
                        rvcObservationWindow.MaxValDuringEvent = rms;
                        rvcObservationWindow.MinValDuringEvent = rms;

                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, 0, isCancelDetectExist,
                                        boolteResult, i, isNumOfSuccessBigEnough, rms, confValSet, ref numOfSucceedingSuccessIntervals, ref removeSucceedingSuccessNum, ref cancelDetectionDetailsList, ref calculationEventDetails);

                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                            return;
                    }
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        bool isNumOfSuccessBigEnough = false;
                        
                        // Check if sample is less than limit
                        EvaluateOperatorResult(DeviationEqualityEnum.LessThan, rms, rLimitPos, ref pointFoundA);
                        EvaluateOperatorResult(DeviationEqualityEnum.MoreThanOrEqualTo, rms, rLimitNeg, ref pointFoundB);

                        boolteResult = EvaluateLogicBetweenOperators(LogicBetweenOperatorsEnum.Or, pointFoundA, pointFoundB);

                        // calc success num
                        isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(eventDetectionDetails, boolteResult, ref numOfSucceedingSuccessIntervals);
                        // if event is not over and its numSucceeding is not 0
                        // then update min and max during event
                        if (numOfSucceedingSuccessIntervals > 0)
                        {
                            // While the success counter is positive, extremes are collected in the
                            // AfterSuccess pair and kept apart from the event's main extremes.
                            if (rvcObservationWindow.MaxValDuringEventAfterSuccess < rms)
                            {
                                rvcObservationWindow.MaxValDuringEventAfterSuccess = rms;
                            }
                            if (rvcObservationWindow.MinValDuringEventAfterSuccess > rms)
                            {
                                rvcObservationWindow.MinValDuringEventAfterSuccess = rms;
                            }
                        }
                        // Event is over, continue updating min and max during event
                        else
                        {
                            // save max and min during event
                            if (rvcObservationWindow.MaxValDuringEvent < rms)
                            {
                                rvcObservationWindow.MaxValDuringEvent = rms;
                            }
                            if (rvcObservationWindow.MinValDuringEvent > rms)
                            {
                                rvcObservationWindow.MinValDuringEvent = rms;
                            }
                            // float.MinValue marks an empty AfterSuccess pair. Once the counter is
                            // back at 0, any held extremes are merged into the main pair and the
                            // AfterSuccess pair is reset, so a later streak starts empty.
                            if (rvcObservationWindow.MaxValDuringEventAfterSuccess != float.MinValue)
                            {
                                if (rvcObservationWindow.MaxValDuringEvent < rvcObservationWindow.MaxValDuringEventAfterSuccess)
                                {
                                    rvcObservationWindow.MaxValDuringEvent = rvcObservationWindow.MaxValDuringEventAfterSuccess;
                                }
                                if (rvcObservationWindow.MinValDuringEventAfterSuccess < rvcObservationWindow.MinValDuringEvent)
                                {
                                    rvcObservationWindow.MinValDuringEvent = rvcObservationWindow.MinValDuringEventAfterSuccess;
                                }
                                // clear values in case event start will occur again
                                rvcObservationWindow.MaxValDuringEventAfterSuccess = float.MinValue;
                                rvcObservationWindow.MinValDuringEventAfterSuccess = float.MaxValue;
                            }
                        }
                        // USSS follows ussS only on samples that pass the end test, so it keeps
                        // the last mean seen inside the band.
                        if (boolteResult)
                        {
                            // update usss
                            rvcObservationWindow.USSS = ussS;
                        }

                        // Once enough successes are counted, the event is marked as already
                        // canceled when USSS differs from UFSS by less than UserDefinedVal percent
                        // of UFSS. For example, UFSS 230 and USSS 228 differ by 0.87 percent, so a
                        // UserDefinedVal of 1 sets the flag. A UFSS of 0 gives an infinite or NaN
                        // ratio, so the test fails and nothing is flagged.
                        if (isNumOfSuccessBigEnough && (Math.Abs(rvcObservationWindow.UFSS - rvcObservationWindow.USSS) / rvcObservationWindow.UFSS) * 100 < eventDetectionDetails.UserDefinedVal)
                        {
                            calculationEventDetails.IsEventAlreadyCanceled = true;
                        }
                        // Clearing this flag before each end check keeps a value left by an
                        // earlier sample from reaching CheckEventEndOrCancel.
                        if (calculationEventDetails.IsEventCanceledNow)
                        {
                            calculationEventDetails.IsEventCanceledNow = false;
                        }
                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, 0,
                                                                              i, boolteResult, cancelDetectionDetailsList,
                                                                              numOfSucceedingSuccessIntervals, isNumOfSuccessBigEnough,
                                                                              rms, confValSet, ref calculationEventDetails, ref removeSucceedingSuccessNum);
                        
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                            return;
                    }
                }
                else
                {
                    // in case of a valid sample collected during recovery time while an event is open, add it to the event statistics
                    if (!isDataOK && !isDataInvalid)
                    {
                        // While an event is open, recovery samples still feed
                        // calculationEventDetails' own sum and valid-interval count, which are
                        // separate from the window's SamplesSum.
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            // calculate sum for ussS calculation
                            calculationEventDetails.SamplesSum += rms;
                            calculationEventDetails.NumOfValidIntervalsOfEvent++;
                        }
                    }

                    // Valid recovery samples reach this handler with isDataOK false, as NaN
                    // samples do, and a true result ends this call.
                    if (HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, 0, isCancelDetectExist, numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isDataOK,
                                                                             i, ref calculationEventDetails, ref removeSucceedingSuccessNum))
                        return;
                }
            }
        }
        #endregion
    }
}
