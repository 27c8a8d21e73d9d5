using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Common;
using FENROBEX.Server.Common.EventDetectionModule.Transient;
using MathNet.Numerics;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    /// <summary>
    /// Implement the following: <br />
    /// a. Checking whether an event should be opened/closed.<br />
    /// b. Calculating the event duration.<br />
    /// c. Calculation of event value.<br />
    /// d. Calculation of deviation.<br />
    /// e. Defines which recording must be associated with the event (Tracking list).<br />
    /// f. Handle rules.<br />
    /// </summary>
    public partial class EventDetectionEngine
    {
        #region Private Method

        /// <summary>
        /// Check Msr Prm Validity.
        /// </summary>
        /// <param name="eventConfiguration">Event configuration.</param>
        /// <param name="finalLimitList"> List of final limit.</param>
        /// <param name="eventDetection">Event detection.</param>
        /// <param name="numOfIntervalsOfEvent">Num Of Intervals Of Event.</param>
        /// <param name="parameterDataContainer">Parameter Data Container.</param>
        /// <param name="isDeviationAExists">Indication if there is the deviation A.</param>
        /// <param name="isDeviationBExists">Indication if there is the deviation B.</param>
        /// <param name="calculationEventDetails">Calculation Event Details.</param>

        private static void CheckMsrPrmValidity(ExploreEventConfiguration eventConfiguration, List<float> finalLimitList, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, bool isDeviationAExists, bool isDeviationBExists, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // Single-deviation variant: only deviation A or deviation B is evaluated, against the
            // matching entry of finalLimitList, and either the RmsU or the Deviation series may be
            // missing from the container. isEvaluateDeviation receives the per-interval operator
            // result by reference and is then combined through the event's logic setting.
            bool isEvaluateDeviation = false;

            int deviationIndex = 0;
            int countHistoricalsDataList = 0;
            bool isNumOfSuccessBigEnough = false;
            // These defaults, Exclusion and index 0, stay in force when neither deviation flag is
            // set, so finalLimitList must then still hold at least one entry.
            DeviationEqualityEnum deviationEquality = DeviationEqualityEnum.Exclusion;
            ParameterDataAndTimeRange<float> paramUDataParameterRange = null;
            ParameterDataAndTimeRange<float> deviationDataParameter = null;

            #region Getting the Param Data
            //Get the parameter values data for currentPosition
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RmsU, 0, out paramUDataParameterRange);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Deviation, 0, out deviationDataParameter);

            // Get the number of values
            if (paramUDataParameterRange != null)
            {
                // When both series are present, the Deviation count assigned below replaces this
                // one, so the loop length follows the Deviation series. If neither series is
                // present, the count stays 0 and the loop body never runs.
                countHistoricalsDataList = paramUDataParameterRange.HistoricalDataList.Count;
            }
            if (deviationDataParameter != null)
            {
                countHistoricalsDataList = deviationDataParameter.HistoricalDataList.Count;
            }
            #endregion Getting the Param Data

            #region Getting the EndEventParameterData
            ParameterDataAndTimeRange<float> endEventParamUDataParameterRange = null;
            ParameterDataAndTimeRange<float> endEventDeviationDataParameter = null;
            
            // The end-event container in calculationEventDetails is read only while an event is
            // open in low resolution. Its values are later indexed by the same interval number, so
            // the loop bound is cut to the shorter EndTimeList. For example, 10 historical values
            // and 7 end times limit the scan to 7 intervals.
            if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
            {
                calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RmsU, 0, out endEventParamUDataParameterRange);
                calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Deviation, 0, out endEventDeviationDataParameter);

                // Without a Deviation series in the end-event container, its RmsU series sets the
                // bound instead and is dereferenced directly, so the container must hold one of
                // the two.
                if (endEventDeviationDataParameter == null)
                {
                    if (endEventParamUDataParameterRange.EndTimeList.Count < countHistoricalsDataList)
                        countHistoricalsDataList = endEventParamUDataParameterRange.EndTimeList.Count;
                }
                else
                {
                    if (endEventDeviationDataParameter.EndTimeList.Count < countHistoricalsDataList)
                        countHistoricalsDataList = endEventDeviationDataParameter.EndTimeList.Count;
                }
            }

            #endregion

            #region Decide between 2 operators

            // Only one of these two values is filled in the loop: RmsU when that series is
            // present, otherwise Deviation. The other stays NaN for the whole call.
            float medWeekParamUValue = float.NaN;
            float deviationValue = float.NaN;
            bool isIntervalsConditionTrue = false;

            float finalLimit = float.NaN;

            // Deviation A takes priority, so B is ignored when both flags are set. Index 0 picks
            // the A limit and index 1 the B limit, which means finalLimitList needs two entries
            // when only B exists.
            if (isDeviationAExists)
            {
                deviationIndex = 0;
                deviationEquality = eventDetection.DevaitionEqualityA;
            }
            else if (isDeviationBExists)
            {
                deviationIndex = 1;
                deviationEquality = eventDetection.DevaitionEqualityB;
            }

            finalLimit = finalLimitList[deviationIndex];

            // An Invalid status in either present series breaks the current run of qualifying
            // intervals. In state None the scan then simply moves on to the next interval.
            for (int intervalsNum = 0; intervalsNum < countHistoricalsDataList; intervalsNum++)
            { 
                //Handle the case that there are invalid intervals
                if ((deviationDataParameter != null && deviationDataParameter.StatusList[intervalsNum] == DataValueStatus.Invalid) ||
                    paramUDataParameterRange != null && paramUDataParameterRange.StatusList[intervalsNum] == DataValueStatus.Invalid)
                {
                    // Clearing the counter means that after any invalid interval a new start needs
                    // the full required number of qualifying intervals again.
                    numOfIntervalsOfEvent = 0;
                    //If sample is invalid and we search the end in low-Resolution - we cancel the event in low-resolution.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // Both cancellation flags are set, and the cancel time is the start of
                        // this invalid interval, taken from RmsU when present. The state then
                        // moves to SearchEndOrCancel and later intervals are not read.
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        //if the sample is invalid then set the lastEventTime as the PreEventStartTime.
                        calculationEventDetails.PreEventStartTime = paramUDataParameterRange != null ? paramUDataParameterRange.StartTimeList[intervalsNum] : deviationDataParameter.StartTimeList[intervalsNum];
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                }
                else
                {
                    // An interval holding NaN in either present series is passed over without
                    // changing numOfIntervalsOfEvent, so here a run carries on across it, unlike
                    // after an invalid status.
                    if ((deviationDataParameter == null || !float.IsNaN(deviationDataParameter.HistoricalDataList[intervalsNum])) &&
                            (paramUDataParameterRange == null || !float.IsNaN(paramUDataParameterRange.HistoricalDataList[intervalsNum])))
                    {
                        if (paramUDataParameterRange != null)
                        {
                            medWeekParamUValue = paramUDataParameterRange.HistoricalDataList[intervalsNum];
                        }
                        else
                        {
                            deviationValue = deviationDataParameter.HistoricalDataList[intervalsNum];
                        }

                        //Handle the case that there is no current event
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None)
                        {
                            // The measured value, the selected equality and the single finalLimit
                            // give one operator result. It is combined through the event's logic
                            // setting, and IsNumOfSuccessBigEnough then receives the run counter
                            // by reference together with the threshold details in
                            // PreStartEventDetectionDetails.
                            EvaluateOperatorResult(deviationEquality, deviationValue, medWeekParamUValue, finalLimit, ref isEvaluateDeviation);
                            isIntervalsConditionTrue = EvaluateLogicBetweenOperators(eventDetection, isEvaluateDeviation);
                            isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(calculationEventDetails.PreStartEventDetectionDetails, isIntervalsConditionTrue, ref numOfIntervalsOfEvent);

                            if (isIntervalsConditionTrue)
                            {
                                // When the counter reads 1 after this interval, the interval is
                                // taken as the first of a new run, and its start time is kept as
                                // the event's start. Later qualifying intervals of the same run
                                // leave that time unchanged.
                                if (numOfIntervalsOfEvent == 1)
                                {
                                    calculationEventDetails.PreEventStartTime = paramUDataParameterRange != null ? paramUDataParameterRange.StartTimeList[intervalsNum] :deviationDataParameter.StartTimeList[intervalsNum];
                                }
                                // As soon as the run is judged long enough, the state becomes
                                // SearchStart and the method returns. Intervals after this one are
                                // left unread by this call.
                                if (isNumOfSuccessBigEnough)
                                {
                                    calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                    return;
                                }
                            }
                        }
                        //Handle the case that there is an event in low-resolution that has been started
                        else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                        {
                            // Counts each valid, non-NaN interval seen while the event is open,
                            // including the interval that ends it.
                            calculationEventDetails.NumOfValidSamplesInLowRes++;

                            EvaluateOperatorResult(deviationEquality, medWeekParamUValue, deviationValue, finalLimit, ref isEvaluateDeviation);
                            // The combined result is negated here, so true means the interval no
                            // longer meets the event condition. The event then ends at this
                            // interval's start time.
                            isIntervalsConditionTrue = !EvaluateLogicBetweenOperators(eventDetection, isEvaluateDeviation);
                            if (isIntervalsConditionTrue)
                            {
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange != null ? paramUDataParameterRange.StartTimeList[intervalsNum] : deviationDataParameter.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                                return;
                            }

                            // Timestamps come from RmsU when that series exists, otherwise from
                            // Deviation, as in the rest of the method.
                            ParameterDataAndTimeRange<float> parameterUParameterRange = paramUDataParameterRange != null ? paramUDataParameterRange : deviationDataParameter;
                            long timeStampEnd = parameterUParameterRange.EndTimeList[intervalsNum];

                            // CancelDetectionInLowRes receives the interval index and its end
                            // time. When IsEventAlreadyCanceled is then set, the event ends at
                            // this interval's start and the method returns before this interval's
                            // value is recorded.
                            CancelDetectionInLowRes(eventConfiguration, intervalsNum, true, timeStampEnd, ref calculationEventDetails);
                            if (calculationEventDetails.IsEventAlreadyCanceled)
                            {
                                calculationEventDetails.PreEventStartTime = parameterUParameterRange.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                                return;
                            }

                            // The recorded value comes from the end-event container, preferring
                            // its Deviation series over RmsU, not from the series used for the
                            // condition. The earlier cut of the loop bound keeps this index inside
                            // that container's lists.
                            float valueAndDeviationCalcIndex = (endEventDeviationDataParameter != null)
                                ? endEventDeviationDataParameter.HistoricalDataList[intervalsNum]
                                : endEventParamUDataParameterRange.HistoricalDataList[intervalsNum];

                            // Each interval that keeps the event open passes its end-event value,
                            // the active limit and the event's user-defined value to
                            // PrepareValueAndDeviationCalculationLoweRes.
                            PrepareValueAndDeviationCalculationLoweRes(valueAndDeviationCalcIndex, finalLimit, eventDetection.UserDefinedVal, ref calculationEventDetails);
                        } 
                    }
                }
            }
            #endregion Decide between 2 operators
        }

        /// <summary>
        /// Check Msr Prm Validity.
        /// </summary>
        /// <param name="eventConfiguration">Event configuration.</param>
        /// <param name="finalLimitList"> List of final limit.</param>
        /// <param name="eventDetection">Event detection.</param>
        /// <param name="numOfIntervalsOfEvent">Num Of Intervals Of Event.</param>
        /// <param name="parameterDataContainer">Parameter Data Container.</param>
        /// <param name="calculationEventDetails">Calculation Event Details.</param>
        private static void CheckMsrPrmValidity(ExploreEventConfiguration eventConfiguration, List<float> finalLimitList, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // Two-deviation variant: deviations A and B are both evaluated, A against
            // finalLimitList[0] and B against finalLimitList[1], and the two results are combined
            // by LogicBetweenOperatorsType. Both series are dereferenced without null checks, so
            // both must be present, and the Deviation lists must be at least as long as the RmsU
            // count that bounds the loop.
            bool isEvaluatedResultA = false;
            bool isEvaluatedResultB = false;
            ParameterDataAndTimeRange<float> paramUDataParameterRange = null, deviationDataParameter = null;

            //Get the parameter values data for currentPosition
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RmsU, 0, out paramUDataParameterRange);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Deviation, 0, out deviationDataParameter);

            int countHistoricalsDataList = paramUDataParameterRange.HistoricalDataList.Count;
            bool isIntervalsConditionTrue = false;
            bool isNumOfSuccessBigEnough = false;

            #region Decide between 2 operators

            for (int intervalsNum = 0; intervalsNum < countHistoricalsDataList; intervalsNum++)
            {
                //Handle the case that there are invalid intervals
                if (deviationDataParameter.StatusList[intervalsNum] == DataValueStatus.Invalid || paramUDataParameterRange.StatusList[intervalsNum] == DataValueStatus.Invalid)
                {
                    // An invalid interval breaks the run of qualifying intervals whatever the
                    // state.
                    numOfIntervalsOfEvent = 0;
                    //If sample is invalid and we search the end in low-Resolution - we cancel the event in low-resolution.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        // While the event is open, invalid data cancels it at this interval's RmsU
                        // start time, moves the state to SearchEndOrCancel and ends the call.
                        calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                }
                else
                {
                    // A NaN in either series also resets the run counter here, so only consecutive
                    // intervals with valid numbers in both series count toward a start.
                    if (float.IsNaN(deviationDataParameter.HistoricalDataList[intervalsNum]) || float.IsNaN(paramUDataParameterRange.HistoricalDataList[intervalsNum]))
                    {
                        numOfIntervalsOfEvent = 0;
                    }
                    else
                    {
                        //Handle the case that there is no current event
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None)
                        {
                            // Each limit is paired with its own equality setting. The Deviation
                            // value and the RmsU value of the interval are passed as the two
                            // measured values.
                            EvaluateOperationResult(eventDetection.DevaitionEqualityA, eventDetection.DevaitionEqualityB, finalLimitList[0], finalLimitList[1], deviationDataParameter.HistoricalDataList[intervalsNum], paramUDataParameterRange.HistoricalDataList[intervalsNum], ref isEvaluatedResultA, ref isEvaluatedResultB);
                            // The combined A/B result then feeds IsNumOfSuccessBigEnough, so the
                            // same run-length rule as in the single-deviation variant decides the
                            // start.
                            isIntervalsConditionTrue = EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, isEvaluatedResultA, isEvaluatedResultB);
                            isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(calculationEventDetails.PreStartEventDetectionDetails, isIntervalsConditionTrue, ref numOfIntervalsOfEvent);

                            if (isIntervalsConditionTrue)
                            {
                                // The first interval of a run fixes PreEventStartTime from the
                                // RmsU start times.
                                if (numOfIntervalsOfEvent == 1)
                                {
                                    calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                                }
                                // Reaching the required run length switches to SearchStart and
                                // stops the scan.
                                if (isNumOfSuccessBigEnough)
                                {
                                    calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                    return;
                                }
                            }
                        }
                        //Handle the case that there is an event in low-resolution that has been started
                        else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                        {
                            // Every valid interval seen while the event is open is counted before
                            // it is evaluated.
                            calculationEventDetails.NumOfValidSamplesInLowRes++;
                            EvaluateOperationResult(eventDetection.DevaitionEqualityA, eventDetection.DevaitionEqualityB, finalLimitList[0], finalLimitList[1], paramUDataParameterRange.HistoricalDataList[intervalsNum], deviationDataParameter.HistoricalDataList[intervalsNum], ref isEvaluatedResultA, ref isEvaluatedResultB);
                            // Negated combined result: true means neither configured condition
                            // holds any more in the way the logic setting requires, so the event
                            // closes at this interval's start.
                            isIntervalsConditionTrue = !EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, isEvaluatedResultA, isEvaluatedResultB);
                            if (isIntervalsConditionTrue)
                            {
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                                return;
                            }

                            // Cancellation is checked against the end time of the RmsU interval.
                            CancelDetectionInLowRes(eventConfiguration, intervalsNum, true, paramUDataParameterRange.EndTimeList[intervalsNum], ref calculationEventDetails);

                            if (calculationEventDetails.IsEventAlreadyCanceled)
                            {
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                                // A cancellation reported by CancelDetectionInLowRes ends the
                                // event at this interval's start and returns before anything is
                                // recorded.
                                return;
                            }

                            // Both measured values of the interval are handed on, together with
                            // the user-defined value and 0.0f as the last value argument.
                            PrepareValueAndDeviationCalculationLoweRes(deviationDataParameter.HistoricalDataList[intervalsNum], paramUDataParameterRange.HistoricalDataList[intervalsNum], eventDetection.UserDefinedVal, 0.0f, ref calculationEventDetails);
                        }
                    }
                }
            }
            #endregion Decide between 2 operators
        }
        /// <summary>
        /// Check Msr Prm Validity.
        /// </summary>
        /// <param name="exploreEventConfiguration">Explore Event Configuration.</param>
        /// <param name="eventDetection">Event Detection.</param>
        /// <param name="numOfIntervalsOfEvent">Num Of Intervals Of Event.</param>
        /// <param name="parameterDataContainer">Parameter Data Container.</param>
        /// <param name="isDeviationAExists">Indication if there is the deviation A.</param>
        /// <param name="isDeviationBExists">Indication if there is the deviation B.</param>
        /// <param name="calculationEventDetails">Calculation Event Details.</param>
        private static void CheckMsrPrmValidity(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, bool isDeviationAExists, bool isDeviationBExists, bool isShortPeriodEvent, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // IEEE 519 variant: the limit is not read from a list but computed from the IEEE 519
            // individual configuration, according to the group of the standard parameter. This
            // cast throws InvalidCastException when SpecificMsrPrm is not a
            // StandardMeasurementParameter.
            StandardMeasurementParameter stdPrm = (StandardMeasurementParameter)eventDetection.SpecificMsrPrm;
            bool isEvaluateDeviation = false;
            int countHistoricalsDataList = 0;
            ParameterDataAndTimeRange<float> paramUDataParameterRange = null, deviationDataParameter = null;
            bool isNumOfSuccessBigEnough = false;

            #region Getting the Param Data
            //Get the parameter values data for currentPosition
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RmsU, 0, out paramUDataParameterRange);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Deviation, 0, out deviationDataParameter);

            // Get the number of values
            if (paramUDataParameterRange != null)
            {
                // When both series exist, the Deviation count set below replaces this one. With
                // neither series the count stays 0 and no interval is scanned.
                countHistoricalsDataList = paramUDataParameterRange.HistoricalDataList.Count;
            }
            if (deviationDataParameter != null)
            {
                countHistoricalsDataList = deviationDataParameter.HistoricalDataList.Count;
            }
            #endregion Getting the Param Data

            #region Getting the EndEventParameterData
            ParameterDataAndTimeRange<float> endEventParamUDataParameterRange = null;
            ParameterDataAndTimeRange<float> endEventDeviationDataParameter = null;

            // As in the single-deviation variant, the bound is cut to the end-event container's
            // list length, so that the value lookup further down stays in range.
            if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
            {
                calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RmsU, 0, out endEventParamUDataParameterRange);
                calculationEventDetails.ParameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Deviation, 0, out endEventDeviationDataParameter);

                if (endEventDeviationDataParameter == null)
                {
                    if (endEventParamUDataParameterRange.EndTimeList.Count < countHistoricalsDataList)
                        countHistoricalsDataList = endEventParamUDataParameterRange.EndTimeList.Count;
                }
                else
                {
                    if (endEventDeviationDataParameter.EndTimeList.Count < countHistoricalsDataList)
                        countHistoricalsDataList = endEventDeviationDataParameter.EndTimeList.Count;
                }
            }

            #endregion

            #region Decide between 2 operators

            // Only the equality of the chosen deviation is used here. A still wins over B, and
            // Exclusion remains when neither flag is set.
            DeviationEqualityEnum deviationEquality = DeviationEqualityEnum.Exclusion;
            float medWeekParamUValue = float.NaN;
            float deviationValue = float.NaN;
            bool isIntervalsConditionTrue = false;
            // finalLimit stays NaN for any group other than Harmonics, TddIc and TddIl, because
            // the switch below has no default case.
            float finalLimit = float.NaN;

            if (isDeviationAExists)
            {
                deviationEquality = eventDetection.DevaitionEqualityA;
            }
            else if (isDeviationBExists)
            {
                deviationEquality = eventDetection.DevaitionEqualityB;
            }
            // Its CurConfVal is later passed along with the recorded values, where the other
            // variants pass the user-defined value.
            EventDetectionDetails eventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;

            // These three configuration values feed both the harmonic and the distortion limit
            // lookups.
            float voltageLevel = (float)calculationEventDetails.ConfigurationsIEEE519Individual.VoltageLevel;
            float shortCircultCurrent = calculationEventDetails.ConfigurationsIEEE519Individual.ShortCircuitCurrent;
            float maximumDemandLoadCurrent = calculationEventDetails.ConfigurationsIEEE519Individual.MaximumDemandLoadCurrent;

            switch (stdPrm.Group)
            {
                case Group.Harmonics:
                    float evenHarmonicMultFactor = calculationEventDetails.ConfigurationsIEEE519Individual.EvenHarmonicMultFactor;
                    float numOfPulsesInPCC = calculationEventDetails.ConfigurationsIEEE519Individual.NumOfPulsesInPCC;
                    // numOfPulsesInPCC is a float, so the division is not truncated. For example,
                    // 12 pulses give sqrt(2) ≈ 1.414, 6 pulses give 1 and 3 pulses give about
                    // 0.707.
                    float pq = (float)Math.Sqrt((numOfPulsesInPCC/6));
                    bool isNumOfPulseGreaterThenSix = numOfPulsesInPCC > 6 ? true : false;
                    int harmonicNum = eventDetection.SpecificMsrPrm.HarmonicNum.Value;
                    // The harmonic limit returned here is then scaled by maximumDemandLoadCurrent
                    // / 100. For example, a limit of 4 with a maximum demand load current of 500
                    // gives 20.
                    exploreEventConfiguration.NominalToThresholdsIEEE519.GetHarmonicLimits(harmonicNum, shortCircultCurrent, evenHarmonicMultFactor, pq, maximumDemandLoadCurrent, voltageLevel, isNumOfPulseGreaterThenSix, out finalLimit);
                    finalLimit = (finalLimit * maximumDemandLoadCurrent) / 100;
                    break;
                case Group.TddIc:
                case Group.TddIl:
                    // For the TDD groups the distortion limit is used as returned, without the
                    // scaling applied to harmonics.
                    exploreEventConfiguration.NominalToThresholdsIEEE519.GetDistortionLimits(shortCircultCurrent, maximumDemandLoadCurrent, voltageLevel, out finalLimit);
                    break;
            }
            
            // Same per-interval checks as the single-deviation variant, except that a NaN value
            // resets the run counter here.
            for (int intervalsNum = 0; intervalsNum < countHistoricalsDataList; intervalsNum++)
            {
                if ((deviationDataParameter != null && deviationDataParameter.StatusList[intervalsNum] == DataValueStatus.Invalid) ||
                    paramUDataParameterRange != null && paramUDataParameterRange.StatusList[intervalsNum] == DataValueStatus.Invalid)
                {
                    // An invalid interval breaks the current run whatever the state.
                    numOfIntervalsOfEvent = 0;
                    //If sample is invalid and we search the end in low-Resolution - we cancel the event in low-resolution.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        //if the sample is invalid then set the lastEventTime as the PreEventStartTime.
                        calculationEventDetails.PreEventStartTime = (paramUDataParameterRange != null ? paramUDataParameterRange.StartTimeList[intervalsNum] : deviationDataParameter.StartTimeList[intervalsNum]);
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                }
                else if ((deviationDataParameter != null && float.IsNaN(deviationDataParameter.HistoricalDataList[intervalsNum])) ||
                            (paramUDataParameterRange != null && float.IsNaN(paramUDataParameterRange.HistoricalDataList[intervalsNum])))
                {
                    // A NaN in either present series resets the run, so a start needs consecutive
                    // intervals with valid numbers.
                    numOfIntervalsOfEvent = 0;
                }
                else
                {
                    // Only one measured value is filled per interval, RmsU taking precedence. The
                    // other stays NaN for the whole call.
                    if (paramUDataParameterRange != null)
                    {
                        medWeekParamUValue = paramUDataParameterRange.HistoricalDataList[intervalsNum];
                        long timeStampA = paramUDataParameterRange.EndTimeList[intervalsNum];
                    }
                    else
                    {
                        deviationValue = deviationDataParameter.HistoricalDataList[intervalsNum];
                        long timeStampB = deviationDataParameter.EndTimeList[intervalsNum];
                    }

                    //Handle the case that there is no current event
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None)
                    {
                        // In state None the computed IEEE 519 limit is evaluated with the chosen
                        // equality, and IsNumOfSuccessBigEnough decides from the run counter
                        // whether a start is reached.
                        EvaluateOperatorResult(deviationEquality, deviationValue, medWeekParamUValue, finalLimit, ref isEvaluateDeviation);
                        isIntervalsConditionTrue = EvaluateLogicBetweenOperators(eventDetection, isEvaluateDeviation);
                        isNumOfSuccessBigEnough = IsNumOfSuccessBigEnough(calculationEventDetails.PreStartEventDetectionDetails, isIntervalsConditionTrue, ref numOfIntervalsOfEvent);

                        if (isIntervalsConditionTrue)
                        {
                            // The first interval of a run marks the pre-event start time.
                            if (numOfIntervalsOfEvent == 1)
                            {
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange != null ? paramUDataParameterRange.StartTimeList[intervalsNum] : 
                                    deviationDataParameter.StartTimeList[intervalsNum];
                            }
                            // A long enough run switches to SearchStart and ends the call.
                            if (isNumOfSuccessBigEnough)
                            {
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                return;
                            }
                        }
                    }
                    //Handle the case that there is an event in low-resolution that has been started
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // Counts the valid intervals seen while the event is open in low
                        // resolution.
                        calculationEventDetails.NumOfValidSamplesInLowRes++;
                        EvaluateOperatorResult(deviationEquality, medWeekParamUValue, deviationValue, finalLimit, ref isEvaluateDeviation);
                        // Negated: true means this interval no longer meets the condition, so the
                        // event ends at its start time.
                        isIntervalsConditionTrue = !EvaluateLogicBetweenOperators(eventDetection, isEvaluateDeviation);
                        if (isIntervalsConditionTrue)
                        {
                            calculationEventDetails.PreEventStartTime = paramUDataParameterRange != null ? paramUDataParameterRange.StartTimeList[intervalsNum] : 
                                deviationDataParameter.StartTimeList[intervalsNum];
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        ParameterDataAndTimeRange<float> param = paramUDataParameterRange != null ? paramUDataParameterRange : deviationDataParameter;
                        long timeStampEnd = param.EndTimeList[intervalsNum];

                        // A cancellation reported through IsEventAlreadyCanceled ends the event at
                        // this interval's start, before its value is recorded.
                        CancelDetectionInLowRes(exploreEventConfiguration, intervalsNum, true, timeStampEnd, ref calculationEventDetails);

                        if (calculationEventDetails.IsEventAlreadyCanceled)
                        {
                            calculationEventDetails.PreEventStartTime = param.StartTimeList[intervalsNum];
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                            return;
                        }

                        // The value to record comes from the end-event container, preferring
                        // Deviation over RmsU, at the same interval index.
                        float valueAndDeviationCalcIndex = (endEventDeviationDataParameter != null)
                            ? endEventDeviationDataParameter.HistoricalDataList[intervalsNum]
                            : endEventParamUDataParameterRange.HistoricalDataList[intervalsNum];

                        // The computed IEEE 519 limit and CurConfVal are passed along with the
                        // value for each interval that keeps the event open.
                        PrepareValueAndDeviationCalculationLoweRes(valueAndDeviationCalcIndex, finalLimit, eventDetectionDetails.CurConfVal, ref calculationEventDetails);
                    }
                }
            }
            #endregion Decide between 2 operators
        }

        /// <summary>
        /// Check Msr Prm Validity For Transient.
        /// </summary>
        /// <param name="numOfIntervalsOfEvent">Num Of Intervals Of Event.</param>
        /// <param name="parameterDataContainer">Parameter Data Container.</param>
        /// <param name="calculationEventDetails">Calculation Event Details.</param>
        private static void CheckMsrPrmValidityForTransient(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // Transient variant: both series must be present, with the RmsU count bounding the
            // loop. No run counter is consulted in state None, so a single qualifying interval
            // moves the state to SearchStart. The limit is worked out again for each interval.
            EventDetectionDetails eventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;
            ParameterDataAndTimeRange<float> paramUDataParameterRange = null, deviationDataParameter = null;
            //Get the parameter values data for currentPosition
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RmsU, 0, out paramUDataParameterRange);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Deviation, 0, out deviationDataParameter);

            int countHistoricalsDataList = paramUDataParameterRange.HistoricalDataList.Count;
            bool isEvaluatedResultA = false;
            bool isEvaluatedResultB = false;

            #region Decide between 2 operators
            float medsWeekValue = float.NaN;
            float medValue = float.NaN;
            float limitForPercentDeviation;

            for (int intervalsNum = 0; intervalsNum < countHistoricalsDataList; intervalsNum++)
            {
                //Handle the case that there are invalid intervals
                if (deviationDataParameter.StatusList[intervalsNum] == DataValueStatus.Invalid || paramUDataParameterRange.StatusList[intervalsNum] == DataValueStatus.Invalid)
                {
                    // An invalid interval breaks the run whatever the state.
                    numOfIntervalsOfEvent = 0;
                    //If sample is invalid and we search the end in low-Resolution - we cancel the event in low-resolution.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // While the event is open, invalid data cancels it at this interval's RmsU
                        // start time and ends the call.
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        return;
                    }
                }
                else
                {
                    if (float.IsNaN(deviationDataParameter.HistoricalDataList[intervalsNum]) || float.IsNaN(paramUDataParameterRange.HistoricalDataList[intervalsNum]))
                    {
                        // A NaN in either series resets the run counter, and the interval is not
                        // evaluated.
                        numOfIntervalsOfEvent = 0;
                    }
                    else
                    {
                        // RmsU and Deviation values of the interval are used as the two measured
                        // values for deviations A and B.
                        medsWeekValue = paramUDataParameterRange.HistoricalDataList[intervalsNum];
                        medValue = deviationDataParameter.HistoricalDataList[intervalsNum];

                        // When CurConfVal is NaN, the configuration value in force at the
                        // interval's end time is looked up and turned into a limit by
                        // CalcLimitForPercentDeviation, using DeviationARatio with MirrorLimit
                        // handling. Otherwise the precomputed first final limit is used.
                        if (float.IsNaN(eventDetectionDetails.CurConfVal))
                        {
                            limitForPercentDeviation = CalcLimitForPercentDeviation(FindConfValForTimeStamp(eventDetectionDetails, paramUDataParameterRange.EndTimeList[intervalsNum]), eventDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            limitForPercentDeviation = eventDetectionDetails.FinalLimitList[0];
                        }
                        //Handle the case that there is no current event
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None)
                        {
                            // The same limit is supplied for both A and B, so only the equality
                            // settings tell the two operators apart.
                            EvaluateOperationResult(eventDetection.DevaitionEqualityA, eventDetection.DevaitionEqualityB, limitForPercentDeviation, limitForPercentDeviation, medValue, medsWeekValue, ref isEvaluatedResultA, ref isEvaluatedResultB);

                            if (EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, isEvaluatedResultA, isEvaluatedResultB))
                            {
                                // The qualifying interval's own start time becomes
                                // PreEventStartTime, since one interval is enough to start.
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                return;
                            }
                        }
                        //Handle the case that there is an event in low-resolution that has been started
                        else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                        {
                            // Every valid interval is counted while the event is open.
                            calculationEventDetails.NumOfValidSamplesInLowRes++;
                            EvaluateOperationResult(eventDetection.DevaitionEqualityA, eventDetection.DevaitionEqualityB, limitForPercentDeviation, limitForPercentDeviation, medsWeekValue, medValue, ref isEvaluatedResultA, ref isEvaluatedResultB);

                            // When the combined condition fails, the event closes at this
                            // interval's start.
                            if (!EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, isEvaluatedResultA, isEvaluatedResultB))
                            {
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                                return;
                            }

                            // Cancellation is checked against the end time of the RmsU interval; a
                            // reported cancellation ends the event here.
                            CancelDetectionInLowRes(eventConfiguration, intervalsNum, true, paramUDataParameterRange.EndTimeList[intervalsNum], ref calculationEventDetails);

                            if (calculationEventDetails.IsEventAlreadyCanceled)
                            {
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                                return;
                            }

                            // Both measured values are passed, with CurConfVal given for both of
                            // the remaining value arguments.
                            PrepareValueAndDeviationCalculationLoweRes(medValue, medsWeekValue, eventDetectionDetails.CurConfVal, eventDetectionDetails.CurConfVal, ref calculationEventDetails);
                        }
                    }
                }
            }
            #endregion Decide between 2 operators
        }

        /// <summary>
        /// Check Msr Prm Validity For RVC.
        /// </summary>
        /// <param name="numOfIntervalsOfEvent">Num Of Intervals Of Event.</param>
        /// <param name="parameterDataContainer">Parameter Data Container.</param>
        /// <param name="calculationEventDetails">Calculation Event Details.</param>

        private static void CheckMsrPrmValidityForRVC(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // RVC variant: the absolute difference between the RmsU and Deviation values of each
            // interval is compared with a limit derived from the Deviation value itself. The
            // previous limit held in PreStartEventDetectionDetails serves as a second test, and a
            // single qualifying interval moves the state from None to SearchStart.
            EventDetectionDetails eventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;
            ParameterDataAndTimeRange<float> paramUDataParameterRange = null, deviationDataParameter = null;
            //Get the parameter values data for currentPosition
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RmsU, 0, out paramUDataParameterRange);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Deviation, 0, out deviationDataParameter);

            int countHistoricalsDataList = paramUDataParameterRange.HistoricalDataList.Count;
            bool isEvaluatedResultA = false;
            bool isEvaluatedResultB = false;

            #region Decide between 2 operators
            float medsWeekValue = float.NaN;
            float medValue = float.NaN;
            float limitForPercentDeviation;

            for (int intervalsNum = 0; intervalsNum < countHistoricalsDataList; intervalsNum++)
            {
                //Handle the case that there are invalid intervals
                if (deviationDataParameter.StatusList[intervalsNum] == DataValueStatus.Invalid || paramUDataParameterRange.StatusList[intervalsNum] == DataValueStatus.Invalid)
                {
                    numOfIntervalsOfEvent = 0;
                    //If sample is invalid and we search the end in low-Resolution - we cancel the event in low-resolution.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        // In this variant an invalid interval while the event is open only sets
                        // the cancellation flags. The state is left as it is and the scan goes on.
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                    }
                }
                else
                {
                    if (float.IsNaN(deviationDataParameter.HistoricalDataList[intervalsNum]) || float.IsNaN(paramUDataParameterRange.HistoricalDataList[intervalsNum]))
                    {
                        // A NaN in either series resets the run counter, and the interval is
                        // skipped.
                        numOfIntervalsOfEvent = 0;
                    }
                    else
                    {
                        long currentIntervalEndTime = paramUDataParameterRange.EndTimeList[intervalsNum];
                        medsWeekValue = paramUDataParameterRange.HistoricalDataList[intervalsNum];
                        medValue = deviationDataParameter.HistoricalDataList[intervalsNum];

                        // The limit follows the current Deviation value, so each interval is
                        // measured against its own limit.
                        limitForPercentDeviation = CalcLimitForPercentDeviation(medValue, eventDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                        // PreviousLimit may be NaN, in which case only the current limit is
                        // tested.
                        float previousLimit = calculationEventDetails.PreStartEventDetectionDetails.PreviousLimit;


                        // For example, an RmsU value of 230 and a Deviation value of 224 give a
                        // delta of 6.
                        float delta = Math.Abs(medsWeekValue - medValue);

                        //Handle the case that there is no current event
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None)
                        {

                            EvaluateOperatorResult(DeviationEqualityEnum.Inclusion, delta, limitForPercentDeviation, ref isEvaluatedResultA);
                            // The previous limit is tried only when the current one fails and
                            // PreviousLimit is a number. Otherwise result B is cleared, so that a
                            // result from an earlier interval cannot carry over.
                            if(!isEvaluatedResultA && !float.IsNaN(previousLimit))
                            {
                                EvaluateOperatorResult(DeviationEqualityEnum.Inclusion, delta, previousLimit, ref isEvaluatedResultB);
                            }
                            else
                            {
                                isEvaluatedResultB = false;
                            }

                            // The two results are combined with the Or setting, and a pass moves
                            // the state to SearchStart at this interval's start time.
                            if (EvaluateLogicBetweenOperators(LogicBetweenOperatorsEnum.Or, isEvaluatedResultA, isEvaluatedResultB))
                            {
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                return;
                            }
                        }
                        //Handle the case that there is an event in low-resolution that has been started
                        else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                        {
                        }
                    }
                }
            }
            #endregion Decide between 2 operators
        }

        /// <summary>
        /// Check Msr Prm Validity For Oscillation.
        /// </summary>
        /// <param name="eventConfiguration">Event Configuration.</param>
        /// <param name="numOfIntervalsOfEvent">Num Of Intervals Of Event.</param>
        /// <param name="parameterDataContainer">Parameter Data Container.</param>
        /// <param name="calculationEventDetails">Calculation Event Details.</param>
        private static void CheckMsrPrmValidityForOscillation(ExploreEventConfiguration eventConfiguration, EventDetection eventDetection, ParameterDataContainer<float> parameterDataContainer, ref int numOfIntervalsOfEvent, ref CalculationEventDetails calculationEventDetails)
        {
            // Oscillation variant: measures the peak-to-peak swing across consecutive intervals,
            // with the RmsU value as the high side and the Deviation value as the low side, and
            // tests it by Inclusion against a limit. The previous interval's high and low are held
            // in OscillationDetails, and a single qualifying interval moves the state from None to
            // SearchStart.
            EventDetectionDetails eventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;
            ParameterDataAndTimeRange<float> paramUDataParameterRange = null, deviationDataParameter = null;
            //Get the parameter values data for currentPosition
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.RmsU, 0, out paramUDataParameterRange);
            parameterDataContainer.GetQuantityPrmDataInPosition(QuantityEnum.Deviation, 0, out deviationDataParameter);

            int countHistoricalsDataList = paramUDataParameterRange.HistoricalDataList.Count;
            bool isEvaluatedResultA = false;

            #region Decide Start State
            float medsWeekValue = float.NaN;
            float medValue = float.NaN;
            long currentIntervalEndTime;
            float limitForPercentDeviation;

            OscillationDetailsInfo oscillationDetailsInfo = calculationEventDetails.OscillationDetails;
            for (int intervalsNum = 0; intervalsNum < countHistoricalsDataList; intervalsNum++)
            {
                //Handle the case that there are invalid intervals
                if (deviationDataParameter.StatusList[intervalsNum] == DataValueStatus.Invalid || paramUDataParameterRange.StatusList[intervalsNum] == DataValueStatus.Invalid)
                {
                    numOfIntervalsOfEvent = 0;
                    //If sample is invalid and we search the end in low-Resolution - we cancel the event in low-resolution.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                    {
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                    }
                    // Setting the previous max to Single.MinValue and the previous min to
                    // Single.MaxValue makes the next valid interval compare only against its own
                    // values. No swing is then measured across the invalid interval.
                    oscillationDetailsInfo.LowResPreviousMax = Single.MinValue;
                    oscillationDetailsInfo.LowResPreviousMin = Single.MaxValue;
                }
                else
                {
                    if (float.IsNaN(deviationDataParameter.HistoricalDataList[intervalsNum]) || float.IsNaN(paramUDataParameterRange.HistoricalDataList[intervalsNum]))
                    {
                        numOfIntervalsOfEvent = 0;
                        // The same reset follows a NaN, so a gap in the data also breaks the swing
                        // measurement.
                        oscillationDetailsInfo.LowResPreviousMax = Single.MinValue;
                        oscillationDetailsInfo.LowResPreviousMin = Single.MaxValue;
                    }
                    else
                    {
                        currentIntervalEndTime = paramUDataParameterRange.EndTimeList[intervalsNum];
                        medsWeekValue = paramUDataParameterRange.HistoricalDataList[intervalsNum];
                        medValue = deviationDataParameter.HistoricalDataList[intervalsNum];

                        // Example: a previous max of 231 and min of 228 with a current RmsU of 229
                        // and Deviation of 226 give max 231, min 226 and a swing of 5. Right after
                        // a reset the swing is just this interval's RmsU minus its Deviation.
                        float maxValueOfPreviousInterval = oscillationDetailsInfo.LowResPreviousMax < medsWeekValue ? medsWeekValue : oscillationDetailsInfo.LowResPreviousMax;
                        float min_Prev = oscillationDetailsInfo.LowResPreviousMin > medValue ? medValue : oscillationDetailsInfo.LowResPreviousMin;
                        // The interval's own values, not the widened max and min, are kept for the
                        // next comparison, so each swing spans at most two consecutive intervals.
                        oscillationDetailsInfo.LowResPreviousMax = medsWeekValue;
                        oscillationDetailsInfo.LowResPreviousMin = medValue;
                        float deviationPP = Math.Abs(maxValueOfPreviousInterval - min_Prev);

                        // With a percent-of-configuration reference and no current configuration
                        // value, the limit comes from the configuration value at this interval's
                        // end time, and the swing stays in absolute units.
                        if (eventDetection.RefType == ReferenceTypeEnum.PercentConfigurationValue && float.IsNaN(eventDetectionDetails.CurConfVal))
                        {
                            limitForPercentDeviation = CalcLimitForPercentDeviation(FindConfValForTimeStamp(eventDetectionDetails, currentIntervalEndTime), eventDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                        }
                        else
                        {
                            // In every other case the first final limit is used, and the swing is
                            // turned into a percentage of the minimum, e.g. 5 / 226 * 100 ≈ 2.21.
                            limitForPercentDeviation = eventDetectionDetails.FinalLimitList[0];

                            //handle division by zero - we consider 0.1 as min value.
                            if (min_Prev == 0.0f)
                            {
                                // A minimum of exactly zero is replaced by 0.1, so a swing of 5
                                // becomes 5000 rather than infinity.
                                min_Prev = 0.1f;
                            }
                            deviationPP = Math.Abs((deviationPP / min_Prev)) * 100;
                        }

                        //Handle the case that there is no current event
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.None)
                        {
                            // A single Inclusion test of the swing against the limit; its result
                            // alone, passed through the And setting, decides whether the state
                            // moves to SearchStart.
                            EvaluateOperatorResult(DeviationEqualityEnum.Inclusion, deviationPP, limitForPercentDeviation, ref isEvaluatedResultA);
                            if (EvaluateLogicBetweenOperators(LogicBetweenOperatorsEnum.And, isEvaluatedResultA))
                            {
                                calculationEventDetails.PreEventStartTime = paramUDataParameterRange.StartTimeList[intervalsNum];
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                                return;
                            }
                        }
                        //Handle the case that there is an event in low-resolution that has been started
                        else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
                        {
                        }
                    }
                }
            }
            #endregion Decide Start State
        }

        #endregion Private Method
    }
}
