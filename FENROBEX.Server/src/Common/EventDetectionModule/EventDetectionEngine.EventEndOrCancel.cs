/*
 * Decides, interval by interval, whether a running detected event ends, is canceled or continues.
 * When it ends, it builds the final PQEvent with a value, deviation and additional XML data that
 * depend on the sub-engine. CheckEventEndOrCancel drives this: it updates the interval counters in
 * the shared CalculationEventDetails, applies the maximum-duration, minimum-duration and
 * cancel-detection rules, and on a cancel calls RemoveStartEvent and sets the state back to
 * SearchStart. A start event, which EventsDataUtility.IsStartEvent recognises and BuildStartEvent
 * creates with InProgress status, may be the last entry of PQEventList. The final event takes that
 * entry's place, while a cancel removes it from memory or asks the component to cancel its stored
 * copy. Finished events collect in PQEventList, pass an events-per-minute limit that throws
 * ErrorException, and are handed to the component once the list grows past
 * MAX_EVENTS_IN_MEMORY_BEFORE_INSERT_DB.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;
using FENROBEX.Server.Common.EventDetectionModule.Enums;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// Processes interval i of an event whose start was already found.
        /// numOfSucceedingSuccessIntervals is the trailing run of success intervals, which the code
        /// keeps out of the event's length, and isNumOfSuccessBigEnough closes the event. Results
        /// flow back through calculationEventDetails (counters, flags, state, PQEventList) and
        /// isEventCanceled. The state returns to SearchStart whenever the event is canceled or
        /// closed.
        /// </summary>
        private static void CheckEventEndOrCancel(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, List<EventDetection> cancelEventDetectionList, bool isCancelDetectExist, float avgOfLastNSamples, int i, bool isOperationsLogicExist, List<CancelDetectionDetails> cancelDetectionDetailsList, int numOfSucceedingSuccessIntervals, bool isNumOfSuccessBigEnough, float msrVal, float refVal, ref CalculationEventDetails calculationEventDetails, ref bool isEventCanceled)
        {
            // Shared by every RemoveStartEvent call below, so the start event is removed at most
            // once per call, even if the duration check, cancel detection and the minimum-duration
            // check all cancel.
            var isStartEventRemoved = false;
            // Every interval is counted here, including trailing success intervals; those are
            // subtracted again when the event closes.
            calculationEventDetails.TotalNumOfIntervalsOfEvent++;
            calculationEventDetails.NumOfValidIntervalsOfEvent++;
            if (calculationEventDetails.IsEventAlreadyCanceled == false)
            {
                // Value and deviation statistics are gathered only while the event still holds. A
                // count of exactly 1 is handled in the operations-logic branch below, where the
                // after-success statistics are reset first. Counts above 1 keep adding to those
                // statistics.
                if (numOfSucceedingSuccessIntervals == 0)
                {
                    PrepareValueAndDeviationCalculation(msrVal, refVal, calculationEventDetails.CurrentUsedConfigurationVal, ref calculationEventDetails);
                }
                else if (1 < numOfSucceedingSuccessIntervals)
                {
                    PrepareValueAndDeviationCalculationAfterSuccess(msrVal, refVal, calculationEventDetails.CurrentUsedConfigurationVal, ref calculationEventDetails);
                }

                // The maximum duration is checked on the event's own length, without the trailing
                // success intervals. Example: MaximumEventDuration 10, TotalNumOfIntervalsOfEvent
                // 13 and 2 trailing successes give 11 > 10, so the event is canceled at this
                // interval's end time.
                if (calculationEventDetails.MaximumEventDuration < calculationEventDetails.TotalNumOfIntervalsOfEvent - numOfSucceedingSuccessIntervals)
                {
                    isEventCanceled = true;
                    calculationEventDetails.IsEventAlreadyCanceled = true;
                    calculationEventDetails.EventFinalEndOrCancelTime = calculationEventDetails.prmDataAndTimeRangeInHighRes.EndTimeList[i];
                    RemoveStartEvent(comp, exploreEventConfiguration, calculationEventDetails, ref isStartEventRemoved);
                    calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                }
            }
            else
            {
                // An event canceled on an earlier interval is closed out here: its start event is
                // removed, the search restarts and nothing further is evaluated.
                RemoveStartEvent(comp, exploreEventConfiguration, calculationEventDetails, ref isStartEventRemoved);
                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                calculationEventDetails.EventFinalEndOrCancelTime = calculationEventDetails.prmDataAndTimeRangeInHighRes.EndTimeList[i];
                return;
            }

            // Operations logic can both close the event, when the trailing success run is long
            // enough, and cancel it through cancel detection. Without it, only cancel detection
            // runs, in the last else branch.
            if (isOperationsLogicExist)
            {
                bool isAddEvent = false;
                // The first success interval marks the candidate end. The repeat-success count is
                // updated, the after-success statistics restart from this sample, and EventEndTime
                // becomes this interval's start time, so the final event ends where the successes
                // began.
                if (!calculationEventDetails.IsEventAlreadyCanceled && numOfSucceedingSuccessIntervals == 1)
                {
                    AddCalculationOfRepeatSuccess(ref calculationEventDetails);

                    ResetValueAndDeviationCalculationAfterSuccess(ref calculationEventDetails);
                    PrepareValueAndDeviationCalculationAfterSuccess(msrVal, refVal, calculationEventDetails.CurrentUsedConfigurationVal, ref calculationEventDetails);
                    calculationEventDetails.EventEndTime = calculationEventDetails.prmDataAndTimeRangeInHighRes.StartTimeList[i];
                }
                // Set on every interval, so the end time of the last interval processed is kept
                // whether the event ends, is canceled or continues.
                calculationEventDetails.EventFinalEndOrCancelTime = calculationEventDetails.prmDataAndTimeRangeInHighRes.EndTimeList[i];
                if (isCancelDetectExist)
                {
                    // CancelDetection sets isEventCanceled through its out parameter, so from here
                    // on the caller sees its result.
                    CancelDetection(exploreEventConfiguration, cancelEventDetectionList, avgOfLastNSamples, i, isNumOfSuccessBigEnough, true, ref calculationEventDetails, out isEventCanceled);
                    if (isEventCanceled)
                    {
                        // A cancel by the cancel-detection condition is recorded in three flags,
                        // and it stops the final event from being added.
                        calculationEventDetails.IsEventCanceledByLogicProtocolCondition = true;
                        calculationEventDetails.IsEventCanceledNow = true;
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                        isAddEvent = false;
                        RemoveStartEvent(comp, exploreEventConfiguration, calculationEventDetails, ref isStartEventRemoved);
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                    }
                }
                if (isNumOfSuccessBigEnough)
                {
                    // The trailing successes are not part of the event, so they are removed before
                    // the minimum-duration test. Example: 8 intervals with 3 trailing successes
                    // leave 5; with MinimumEventDuration 6 the event is canceled.
                    calculationEventDetails.TotalNumOfIntervalsOfEvent -= numOfSucceedingSuccessIntervals;
                    calculationEventDetails.NumOfValidIntervalsOfEvent -= numOfSucceedingSuccessIntervals;
                    if (calculationEventDetails.TotalNumOfIntervalsOfEvent < calculationEventDetails.MinimumEventDuration)
                    {
                        calculationEventDetails.IsEventAlreadyCanceled = true;
                    }
                    // In a non-continuous search, an event that starts within one sample interval
                    // of the search start is also marked canceled.
                    if (!calculationEventDetails.IsSearchContinuos)
                    {
                        CancelEventIfStartedAtTheBeginingOfSearchSession(calculationEventDetails);
                    }

                    // Only an event that passed every check is added; otherwise the start event is
                    // removed and the caller sees a cancel. In both cases the engine goes back to
                    // searching for a start.
                    if (!calculationEventDetails.IsEventAlreadyCanceled)
                        isAddEvent = true;
                    else
                    {
                        isEventCanceled = true;
                        RemoveStartEvent(comp, exploreEventConfiguration, calculationEventDetails, ref isStartEventRemoved);
                    }
                    calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                }

                if (isAddEvent)
                {
                    // By default the event spans EventStartTime to EventEndTime and takes its
                    // value and deviation from FindEventValue and FindEventDeviation; the
                    // sub-engine branches below may override these.
                    long startTickIncludingStart = calculationEventDetails.EventStartTime;
                    long endTickIncludingStartAndEnd = calculationEventDetails.EventEndTime;
                    // The second value and deviation are filled only by the Voltage branch, and
                    // only its extra steady-change event uses them.
                    double eventValue = double.NaN;
                    double eventValue2 = double.NaN;
                    double eventDeviation = double.NaN;
                    double eventDeviation2 = double.NaN;
                    var eventDetails = exploreEventConfiguration.EventClassType;
                    long duration = calculationEventDetails.EventEndTime - calculationEventDetails.EventStartTime;
                    PQZTimeSpan durationPQZTS = new PQZTimeSpan(duration);
                    var userTag = exploreEventConfiguration.UserTagClassification;
                    string transientAdditionalXmlData = null;
                    eventValue = FindEventValue(exploreEventConfiguration, calculationEventDetails);
                    eventDeviation = FindEventDeviation(exploreEventConfiguration, calculationEventDetails, eventValue);
                    // For these sub-engines the deviation is the extreme difference as a
                    // percentage of the configured value. Example: EventValueInMaxDiff 30 and
                    // ConfigurationValInMaxDiff 200 give 15. A zero configured value gives NaN
                    // instead of a division.
                    if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Transient
                        || exploreEventConfiguration.SubEngineType == SubEngineEnum.NonHarmonic
                        || exploreEventConfiguration.SubEngineType == SubEngineEnum.RapidVoltageChange
                        )
                    {
                        if (0 != calculationEventDetails.ConfigurationValInMaxDiff)
                        {
                            eventDeviation = (calculationEventDetails.EventValueInMaxDiff / calculationEventDetails.ConfigurationValInMaxDiff) * 100d;
                        }
                        else
                        {
                            eventDeviation = double.NaN;
                        }
                        // The transient type forces the sign: Positive gives 15 and Negative gives
                        // -15 for the example above, while any other type keeps the computed sign.
                        if (TransienteTypeEnum.Positive == calculationEventDetails.TransienteType)
                        {
                            eventDeviation = Math.Abs(eventDeviation);
                        }
                        else if (TransienteTypeEnum.Negative == calculationEventDetails.TransienteType)
                        {
                            eventDeviation = -1 * Math.Abs(eventDeviation);
                        }
                    }
                    else if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Voltage)
                    {
                        endTickIncludingStartAndEnd = calculationEventDetails.EventEndTime;

                        duration = calculationEventDetails.EventEndTime - calculationEventDetails.EventStartTime;
                        durationPQZTS = new PQZTimeSpan(duration);

                        // The event value is the larger distance of the in-event maximum or
                        // minimum from UFSS. Example: maximum 240, minimum 225 and UFSS 230 give
                        // 10 and 5, so 10. The second value is the distance between UFSS and USSS.
                        double valueDeviation = Math.Abs(calculationEventDetails.RVCObservationWindowStatistics.MaxValDuringEvent - calculationEventDetails.RVCObservationWindowStatistics.UFSS);
                        double valueDeviation2 = Math.Abs(calculationEventDetails.RVCObservationWindowStatistics.UFSS - calculationEventDetails.RVCObservationWindowStatistics.MinValDuringEvent);
                        eventValue = valueDeviation > valueDeviation2 ? valueDeviation : valueDeviation2;
                        eventValue2 = Math.Abs(calculationEventDetails.RVCObservationWindowStatistics.UFSS - calculationEventDetails.RVCObservationWindowStatistics.USSS);

                        // Both deviations are percentages of the same configured value, with NaN
                        // for both when it is zero.
                        if (0 != calculationEventDetails.ConfigurationValInMaxDiff)
                        {
                            eventDeviation = (eventValue / calculationEventDetails.ConfigurationValInMaxDiff) * 100d;
                            eventDeviation2 = (eventValue2 / calculationEventDetails.ConfigurationValInMaxDiff) * 100d;
                        }
                        else
                        {
                            eventDeviation = double.NaN;
                            eventDeviation2 = double.NaN;
                        }
                    }
                    else if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Oscillation)
                    {
                        // The oscillation event is bounded by its extremum points, not by
                        // EventStartTime and EventEndTime. The indexing below needs at least two
                        // points.
                        OscillationDetailsInfo oscillationDetailsInfo = calculationEventDetails.OscillationDetails;
                        var totalExtermumPointsCount = oscillationDetailsInfo.ExtermumPoints.Count;
                        var firstExtermumPoint = oscillationDetailsInfo.ExtermumPoints.First();
                        var lastExtermumPoint = oscillationDetailsInfo.ExtermumPoints.Last();

                        // A last minimum that the preceding point exceeds more than tenfold is
                        // dropped only if every point at that preceding point's parity, stepping
                        // back by two, is at least ten times it. Example: values 50, 5, 50, 4 with
                        // the last a Min. Both 50s reach 40, so the 4 is removed and the 5 becomes
                        // the last point.
                        if ((oscillationDetailsInfo.ExtermumPoints[totalExtermumPointsCount - 2].Value > (lastExtermumPoint.Value * 10))
                            && lastExtermumPoint.ExtermumType == EventConfigData.Oscillation.ExtermumEnum.Min)
                        {
                            bool isNeedToReplaveLastExtremeMinum = true;

                            for (int p = totalExtermumPointsCount - 2; p >= 0; p -= 2)
                            {
                                if (oscillationDetailsInfo.ExtermumPoints[p].Value < (lastExtermumPoint.Value * 10))
                                {
                                    isNeedToReplaveLastExtremeMinum = false;
                                    break;
                                }
                            }
                            if (isNeedToReplaveLastExtremeMinum)
                            {
                                oscillationDetailsInfo.ExtermumPoints.RemoveAt(totalExtermumPointsCount - 1);
                                lastExtermumPoint = oscillationDetailsInfo.ExtermumPoints.Last();
                            }
                        }

                        // The end adds one sample interval, so the last extremum's own sample is
                        // included in the span.
                        startTickIncludingStart = firstExtermumPoint.Time;
                        endTickIncludingStartAndEnd = lastExtermumPoint.Time + calculationEventDetails.EndEventDetectionDetails.IntervalBetweenSamplesDuration;

                        duration = endTickIncludingStartAndEnd - startTickIncludingStart;
                        durationPQZTS = new PQZTimeSpan(duration);

                        float halfPeriod = 0;
                        long wholePeriodInTicks = (lastExtermumPoint.Time - firstExtermumPoint.Time);
                        float numOfcyclesIn2Minutes;
                        // Cycles are counted from the extremum points. Same type at both ends
                        // gives Count / 2 in integer division; otherwise (Count - 1) / 2 + 0.5.
                        // Example: Max, Min, Max, Min gives 1 + 0.5 = 1.5 cycles, and five points
                        // from Max to Max give 2.
                        if (firstExtermumPoint.ExtermumType == lastExtermumPoint.ExtermumType)
                            numOfcyclesIn2Minutes = (calculationEventDetails.OscillationDetails.ExtermumPoints.Count / 2);
                        else
                            numOfcyclesIn2Minutes = ((calculationEventDetails.OscillationDetails.ExtermumPoints.Count - 1) / 2) + 0.5f;
                        // The first-to-last time span divided by the cycle count gives halfPeriod
                        // in seconds, and its inverse becomes the event value. Example: a 3 second
                        // span over 1.5 cycles gives 2 seconds and a value of 0.5.
                        halfPeriod = (float)PQZTimeSpan.FromPQZTicks((long)(wholePeriodInTicks / numOfcyclesIn2Minutes)).TotalSeconds;
                        float averageAmplitudeOfExtermumPoints = 0;

                        float maxPercentOfExtermumPoints = 0;
                        // Each neighbouring pair gives its peak-to-peak difference as a percentage
                        // of the smaller of the two values. The maximum becomes the deviation, and
                        // the mean over Count - 1 pairs goes into the additional data. Example:
                        // 100 and 110 give 10 / 100 * 100 = 10 percent.
                        for (int t = 1; t < oscillationDetailsInfo.ExtermumPoints.Count; t++)
                        {
                            float peakToPeakDuferenceAmplitude = Math.Abs(oscillationDetailsInfo.ExtermumPoints[t - 1].Value - oscillationDetailsInfo.ExtermumPoints[t].Value);
                            float minPeakOfTwoExtremums = oscillationDetailsInfo.ExtermumPoints[t - 1].Value > oscillationDetailsInfo.ExtermumPoints[t].Value ? oscillationDetailsInfo.ExtermumPoints[t].Value : oscillationDetailsInfo.ExtermumPoints[t - 1].Value;
                            float forPercentOfExtermumPoints = Math.Abs((peakToPeakDuferenceAmplitude / minPeakOfTwoExtremums)) * 100;
                            if (maxPercentOfExtermumPoints < forPercentOfExtermumPoints)
                            {
                                maxPercentOfExtermumPoints = forPercentOfExtermumPoints;
                            }
                            averageAmplitudeOfExtermumPoints = averageAmplitudeOfExtermumPoints + forPercentOfExtermumPoints;
                        }

                        float frequencyOfEvent = 1f / halfPeriod;
                        averageAmplitudeOfExtermumPoints = (averageAmplitudeOfExtermumPoints / (oscillationDetailsInfo.ExtermumPoints.Count - 1));
                        eventValue = frequencyOfEvent;
                        eventDeviation = maxPercentOfExtermumPoints;

                        // The oscillation text is wrapped in a parameter container under
                        // Transient_Additional and serialized by PQZxmlWriter, the same wrapping
                        // used for the transient and harmonic data below.
                        transientAdditionalXmlData = $"Avg amp in percent: {averageAmplitudeOfExtermumPoints}, Number of cycles: {numOfcyclesIn2Minutes}";

                        FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer transientConfigurationParameterAndValueContainer = new FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer();
                        transientConfigurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.Transient_Additional, transientAdditionalXmlData);

                        transientAdditionalXmlData = FENROBEX.PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(transientConfigurationParameterAndValueContainer, false, false, null);
                    }
                    else if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Harmonic
                        && exploreEventConfiguration.StartEventDetection.SpecificMsrPrm.IsHarmonicParameter
                        )
                    {
                        // For harmonic parameters the event value is a percentage of
                        // MaximumDemandLoadCurrent from the IEEE 519 configuration.
                        eventValue = (calculationEventDetails.EventValueInMaxDiff / calculationEventDetails.ConfigurationsIEEE519Individual.MaximumDemandLoadCurrent) * 100d;
                    }

                    var startEventParameterDetection = exploreEventConfiguration.StartEventDetection.SpecificMsrPrm;
                    var endEventParameterDetection = exploreEventConfiguration.EndEventDetection.SpecificMsrPrm;

                    List<int> relevantChannels = null;
                    List<uint> relevantNetworks = null;
                    List<uint> relevantFeeders = null;
                    EventPhases eventPhases;
                    EventPhases eventCurrentPhases;

                    // When the last in-memory event is a start event, the final event takes over
                    // its channels, networks, feeders and phases, and the start event is removed
                    // so the final event replaces it. Otherwise the electrical map is looked up
                    // for the event's time range.
                    if (exploreEventConfiguration.IsCanBeStartEvent)
                    {
                        if (0 < calculationEventDetails.PQEventList.Count)
                        {
                            int index = calculationEventDetails.PQEventList.Count - 1;
                            if (EventsDataUtility.IsStartEvent(calculationEventDetails.PQEventList[index]))
                            {
                                PQEvent startPqEvent = calculationEventDetails.PQEventList[index];
                                relevantChannels = startPqEvent.Channels.ToList();
                                relevantNetworks = startPqEvent.Networks.ToList();
                                relevantFeeders = startPqEvent.Feeders.ToList();
                                eventPhases = startPqEvent.VoltagePhases;
                                eventCurrentPhases = startPqEvent.CurrentPhases;
                                calculationEventDetails.PQEventList.RemoveAt(index);
                            }
                            else
                            {
                                FindEventElectricalMap(comp, exploreEventConfiguration, calculationEventDetails, startTickIncludingStart, endTickIncludingStartAndEnd, out relevantChannels, out relevantNetworks, out relevantFeeders, out eventPhases, out eventCurrentPhases);
                            }
                        }
                        else
                        {
                            FindEventElectricalMap(comp, exploreEventConfiguration, calculationEventDetails, startTickIncludingStart, endTickIncludingStartAndEnd, out relevantChannels, out relevantNetworks, out relevantFeeders, out eventPhases, out eventCurrentPhases);
                        }
                    }
                    else
                    {
                        FindEventElectricalMap(comp, exploreEventConfiguration, calculationEventDetails, startTickIncludingStart, endTickIncludingStartAndEnd, out relevantChannels, out relevantNetworks, out relevantFeeders, out eventPhases, out eventCurrentPhases);
                    }

                    // Severity uses the final time range, duration and deviation, after every
                    // sub-engine override above.
                    byte severity = CalculateSevirity(comp, startTickIncludingStart, endTickIncludingStartAndEnd, durationPQZTS, eventDeviation);
                    // For these sub-engines the additional data is replaced by pre-event voltage
                    // and time-to-nominal. These are read from a high-resolution VoltageLN RMS
                    // parameter built on the same channel, or on the same source, network, feeder
                    // and phase, as the start detection parameter.
                    if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Transient
                        || exploreEventConfiguration.SubEngineType == SubEngineEnum.NonHarmonic
                        || exploreEventConfiguration.SubEngineType == SubEngineEnum.RapidVoltageChange
                        )
                    {
                        FENROBEX.Data.Measurements.MeasurementParameterBase startMsrPrm = null;
                        FENROBEX.Data.Measurements.ParameterDataAndTimeRange<float> startValueDataAndTimeRange = null;
                        float startValue = Single.NaN;

                        if (startEventParameterDetection is FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter)
                        {
                            startMsrPrm = new FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter(
                                    (startEventParameterDetection as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter).ChannelNumber,
                                    FENROBEX.Data.Measurements.Enums.Group.HIGH_RESOLUTION,
                                    new FENROBEX.Data.Measurements.SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.ExactlyStartSecond),
                                    FENROBEX.Data.Measurements.Enums.CalculationBase.MeasurementLibraryCalc,
                                    FENROBEX.Data.Measurements.Enums.QuantityEnum.VoltageLN,
                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType.RMS);
                        }
                        else if (startEventParameterDetection is FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
                        {
                            var startEventParameterDetectionCast = startEventParameterDetection as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                            startMsrPrm = new FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter(
                                startEventParameterDetectionCast.SRCNumber,
                                startEventParameterDetectionCast.NetworkNumber,
                                startEventParameterDetectionCast.FeederNumber,
                                startEventParameterDetectionCast.Phase,
                                FENROBEX.Data.Measurements.Enums.Group.HIGH_RESOLUTION,
                                new FENROBEX.Data.Measurements.SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.ExactlyStartSecond),
                                FENROBEX.Data.Measurements.Enums.CalculationBase.MeasurementLibraryCalc,
                                FENROBEX.Data.Measurements.Enums.QuantityEnum.VoltageLN,
                                    FENROBEX.Data.Measurements.Enums.AvgCalculationType.RMS);
                        }

                        // Only a single returned value is used; otherwise
                        // transientAdditionalXmlData keeps its earlier value, which is null for
                        // these sub-engines.
                        GetDataAndTimeRange(comp, startTickIncludingStart, endTickIncludingStartAndEnd, startMsrPrm, out startValueDataAndTimeRange, 1);
                        if (null != startValueDataAndTimeRange && 1 == startValueDataAndTimeRange.HistoricalDataList.Count)
                        {
                            startValue = startValueDataAndTimeRange.HistoricalDataList[0];
                            // timeToNominal multiplies the duration's Microseconds by the absolute
                            // gap between the extreme event value and the reference value.
                            double timeToNominal = Math.Abs(durationPQZTS.Microseconds) * Math.Abs(calculationEventDetails.EventValueInMaxDiff - calculationEventDetails.RefValueInMaxDiff);

                            string transientAdditionalData = String.Format(AdditionalDataEnum.PreEventVoltage.ToString() + "={0}," + AdditionalDataEnum.TimeToNominal.ToString() + "={1}", startValue, timeToNominal);

                            FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer transientConfigurationParameterAndValueContainer = new FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer();
                            transientConfigurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.Transient_Additional, transientAdditionalData);

                            transientAdditionalXmlData = FENROBEX.PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(transientConfigurationParameterAndValueContainer, false, false, null);
                        }
                    }
                    else if (exploreEventConfiguration.SubEngineType == SubEngineEnum.Harmonic)
                    {
                        string harmonicAdditionalXmlData = string.Empty;
                        // Harmonic parameters report the harmonic number and the reference value
                        // as a percentage of MaximumDemandLoadCurrent. Other parameters report
                        // RefValueInMaxDiff unscaled under the same PercentForId519 key.
                        if (startEventParameterDetection.IsHarmonicParameter)
                        {
                            float percentForId519 = (float)(calculationEventDetails.RefValueInMaxDiff / calculationEventDetails.ConfigurationsIEEE519Individual.MaximumDemandLoadCurrent) * 100;
                            harmonicAdditionalXmlData = string.Format(AdditionalDataEnum.HarmonicNum.ToString() + "={0}," + AdditionalDataEnum.PercentForId519.ToString() + "={1}", startEventParameterDetection.HarmonicNum, percentForId519);
                        }
                        else
                        {
                            harmonicAdditionalXmlData = string.Format(AdditionalDataEnum.PercentForId519.ToString() + "={0}", calculationEventDetails.RefValueInMaxDiff);
                        }

                        FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer harmonicConfigurationParameterAndValueContainer = new FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer();
                        harmonicConfigurationParameterAndValueContainer.AddParamWithValue(StandardConfigurationEnum.Transient_Additional, harmonicAdditionalXmlData);

                        transientAdditionalXmlData = FENROBEX.PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(harmonicConfigurationParameterAndValueContainer, false, false, null);
                    }

                    // The events-per-minute window starts at a chunk's first event, only when no
                    // events are held in memory and no window start is set yet.
                    if (0 == calculationEventDetails.PQEventList.Count && PQZDateTime.MinValue == calculationEventDetails.ChunkFirstEventStartTime)
                    {
                        calculationEventDetails.ChunkFirstEventStartTime = new PQZDateTime(startTickIncludingStart);
                    }

                    // The final event is stored with status Assumption, the FENROBEXCommon
                    // generator name and the threshold that activated it.
                    PQEvent pqEvent = new PQEvent(comp.CompGuid, eventDetails, new PQZDateTime(startTickIncludingStart),
                        new PQZDateTime(endTickIncludingStartAndEnd), durationPQZTS, (int)exploreEventConfiguration.ConfigID, eventPhases,
                        (float)eventValue, userTag, severity, (float)eventDeviation, relevantChannels, relevantNetworks, relevantFeeders,
                        transientAdditionalXmlData, GeneratedByEnum.FENROBEXCommon.ToString(), "", "", EventStatusEnum.Assumption,
                        eventCurrentPhases, calculationEventDetails.ActivateThreshold);
                    calculationEventDetails.PQEventList.Add(pqEvent);

                    // Events-per-minute limit: the rate is measured only once the continuous count
                    // passes (repeats + 1) times the threshold. Example: threshold 5 and no
                    // repeats, so the 6th event triggers a check. If it comes 0.5 minutes after
                    // the window start the rate is 12, above 5, and an ErrorException is thrown.
                    // After 2 minutes the rate is 3 and the window restarts.
                    calculationEventDetails.TotalNumOfContinuousEvents++;
                    if ((calculationEventDetails.NumberOfRepeatedAboveMaxEventsPerMinute + 1) * exploreEventConfiguration.EventCountPerMinuteThreshold < calculationEventDetails.TotalNumOfContinuousEvents)
                    {
                        // A zero elapsed time makes this double division give infinity, which is
                        // above any threshold.
                        double minutesSinceFirstEventInChunk = (new PQZDateTime(startTickIncludingStart) - calculationEventDetails.ChunkFirstEventStartTime).TotalMinutes;
                        double eventCountPerMinute = calculationEventDetails.TotalNumOfContinuousEvents / minutesSinceFirstEventInChunk;
                        if (exploreEventConfiguration.EventCountPerMinuteThreshold < eventCountPerMinute)
                        {
                            calculationEventDetails.NumberOfRepeatedAboveMaxEventsPerMinute++;
                            // The counter is positive after the increment, so the exception is
                            // thrown. It carries the config ID, event class, the count minus one
                            // and the comma-joined channels, separated by '#', and it needs at
                            // least one relevant channel.
                            if (0 < calculationEventDetails.NumberOfRepeatedAboveMaxEventsPerMinute)
                            {
                                string channelNumsWritedString = relevantChannels[0] + ",";
                                for (int i1 = 1; i1 < relevantChannels.Count; i1++)
                                {
                                    channelNumsWritedString = channelNumsWritedString + relevantChannels[i1] + ",";
                                }
                                channelNumsWritedString = channelNumsWritedString.Remove(channelNumsWritedString.Length - 1, 1);
                                StringBuilder err405QueueOrUserMsgSb = new StringBuilder();
                                throw new ErrorException(PQZStatus.Err_PQEventDefinition_EventsMaxThreshold, err405QueueOrUserMsgSb.Append(exploreEventConfiguration.ConfigID)
                                    .Append("#").Append(exploreEventConfiguration.EventClassType)
                                    .Append("#").Append(calculationEventDetails.TotalNumOfContinuousEvents - 1)
                                    .Append("#").Append(channelNumsWritedString)
                                    .ToString());
                            }
                        }
                        else
                        {
                            // When the rate is within the threshold, the counters restart with
                            // this event as the new window start.
                            calculationEventDetails.NumberOfRepeatedAboveMaxEventsPerMinute = 0;
                            calculationEventDetails.ChunkFirstEventStartTime = new PQZDateTime(startTickIncludingStart);
                            calculationEventDetails.TotalNumOfContinuousEvents = 0;
                        }
                    }

                    // The Voltage sub-engine also records a second event of class
                    // RapidVonltageChangeSteady over the same span, using the second value and
                    // deviation. This test reads the sub-engine from calculationEventDetails, not
                    // from the configuration.
                    if (calculationEventDetails.SubEngineType == FENROBEX.Data.Events.Enums.SubEngineEnum.Voltage)
                    {
                        PQEvent pqEventRvc = new PQEvent(comp.CompGuid, EventClass.RapidVonltageChangeSteady, new PQZDateTime(startTickIncludingStart),
                           new PQZDateTime(endTickIncludingStartAndEnd), durationPQZTS, (int)exploreEventConfiguration.ConfigID, eventPhases,
                           (float)eventValue2, userTag, severity, (float)eventDeviation2, relevantChannels, relevantNetworks, relevantFeeders,
                           transientAdditionalXmlData, GeneratedByEnum.FENROBEXCommon.ToString(), "", "", EventStatusEnum.Assumption,
                           eventCurrentPhases, calculationEventDetails.ActivateThreshold);
                        calculationEventDetails.PQEventList.Add(pqEventRvc);
                    }

                    // Once more than MAX_EVENTS_IN_MEMORY_BEFORE_INSERT_DB events are held, they
                    // go to the component as one EventsContainer and the list is cleared. First,
                    // the component's earliest start time moves back to the first held event if
                    // that event is earlier.
                    if (MAX_EVENTS_IN_MEMORY_BEFORE_INSERT_DB < calculationEventDetails.PQEventList.Count)
                    {
                        if (calculationEventDetails.PQEventList[0].StartTime < comp.EarliestEventStartTimeInChunk)
                        {
                            comp.EarliestEventStartTimeInChunk = calculationEventDetails.PQEventList[0].StartTime;
                        }
                        EventsContainer eventsContainer = new EventsContainer(calculationEventDetails.PQEventList.Select(pqEventItem => (EventBase)pqEventItem).ToList());
                        comp.InsertEventContainer(ref eventsContainer);
                        calculationEventDetails.PQEventList.Clear();
                    }
                }
            }
            else if (isCancelDetectExist)
            {
                // Without operations logic the event can only end here, by cancel detection. If it
                // does not cancel, the event keeps running and its counters keep growing on later
                // intervals.
                CancelDetection(exploreEventConfiguration, cancelEventDetectionList, avgOfLastNSamples, i, isNumOfSuccessBigEnough, true, ref calculationEventDetails, out isEventCanceled);
                if (isEventCanceled)
                {
                    calculationEventDetails.IsEventCanceledByLogicProtocolCondition = true;
                    calculationEventDetails.IsEventCanceledNow = true;
                    calculationEventDetails.IsEventAlreadyCanceled = true;
                    calculationEventDetails.EventFinalEndOrCancelTime = calculationEventDetails.prmDataAndTimeRangeInHighRes.EndTimeList[i];
                    RemoveStartEvent(comp, exploreEventConfiguration, calculationEventDetails, ref isStartEventRemoved);
                    calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                }
            }
        }

        /// <summary>
        /// Removes the last in-memory event if it is a start event and the search start falls
        /// within one sample interval of its start; returns true in that case. Example: interval 1
        /// s and EventStartTime 10 s give the open window 9 s to 11 s. A search start at 10.5 s
        /// removes it; 11 s does not.
        /// </summary>
        private static bool RemoveStartEventIfStartedAtTheBeginingOfSearchSession(CalculationEventDetails calculationEventDetails)
        {
            if (0 < calculationEventDetails.PQEventList.Count)
            {
                int index = calculationEventDetails.PQEventList.Count - 1;
                if (EventsDataUtility.IsStartEvent(calculationEventDetails.PQEventList[index]))
                {
                    long endTickIncludingStartAndEnd = calculationEventDetails.EventStartTime + calculationEventDetails.EndEventDetectionDetails.IntervalBetweenSamplesDuration;
                    if ((calculationEventDetails.EventStartTime - calculationEventDetails.EndEventDetectionDetails.IntervalBetweenSamplesDuration) < calculationEventDetails.StartSearchTime.TicksTelroLor)
                    {
                        if (calculationEventDetails.StartSearchTime.TicksTelroLor < endTickIncludingStartAndEnd)
                        {
                            calculationEventDetails.PQEventList.RemoveAt(index);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same window test as RemoveStartEventIfStartedAtTheBeginingOfSearchSession, but
        /// only marks the event canceled and leaves PQEventList alone. CheckEventEndOrCancel then
        /// removes the start event and adds no final event.
        /// </summary>
        private static void CancelEventIfStartedAtTheBeginingOfSearchSession(CalculationEventDetails calculationEventDetails)
        {
            long endTickIncludingStartAndEnd = calculationEventDetails.EventStartTime + calculationEventDetails.EndEventDetectionDetails.IntervalBetweenSamplesDuration;
            if ((calculationEventDetails.EventStartTime - calculationEventDetails.EndEventDetectionDetails.IntervalBetweenSamplesDuration) < calculationEventDetails.StartSearchTime.TicksTelroLor)
            {
                if (calculationEventDetails.StartSearchTime.TicksTelroLor < endTickIncludingStartAndEnd)
                {
                    calculationEventDetails.IsEventAlreadyCanceled = true;
                }
            }
        }

        /// <summary>
        /// Does nothing for configurations that cannot produce start events, or when
        /// isStartEventRemoved is already set.
        /// </summary>
        private static void RemoveStartEvent(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, CalculationEventDetails calculationEventDetails, ref bool isStartEventRemoved)
        {
            if (exploreEventConfiguration.IsCanBeStartEvent)
            {
                if (isStartEventRemoved) return;
                isStartEventRemoved = true;

                // If events are in memory, only a start event in last position is removed; any
                // other last event leaves the list unchanged.
                if (0 < calculationEventDetails.PQEventList.Count)
                {
                    int index = calculationEventDetails.PQEventList.Count - 1;
                    if (EventsDataUtility.IsStartEvent(calculationEventDetails.PQEventList[index]))
                    {
                        calculationEventDetails.PQEventList.RemoveAt(index);
                    }
                }
                else
                {
                    // With nothing in memory, the start event is canceled in the component
                    // instead, since the list is handed there and cleared once it passes its
                    // limit. The event is identified by start time, configuration ID, the first
                    // feeder and up to three channels. These come from a one-second range
                    // beginning at the event start, and at least one feeder is needed.
                    long startTickIncludingStart = calculationEventDetails.EventStartTime;
                    long endTickIncludingStartAndEnd = startTickIncludingStart + PQZTimeSpan.FromSeconds(1).TicksTelroLor;
                    List<int> relevantChannels = null;
                    List<uint> relevantNetworks = null;
                    List<uint> relevantFeeders = null;
                    EventPhases eventPhases;
                    EventPhases eventCurrentPhases;
                    FindEventElectricalMap(comp, exploreEventConfiguration, calculationEventDetails, startTickIncludingStart, endTickIncludingStartAndEnd, out relevantChannels, out relevantNetworks, out relevantFeeders, out eventPhases, out eventCurrentPhases);

                    int channelNum0 = 0;
                    int channelNum1 = 0;
                    int channelNum2 = 0;
                    int[] channelNumsOfPhases_ = relevantChannels.ToArray();
                    // The first three channels fill the three slots in order, and unfilled slots
                    // stay 0. Example: channels 4, 5, 6, 7 give 4, 5, 6; a single channel 2 gives
                    // 2, 0, 0.
                    for (int i = 0; i < relevantChannels.Count; i++)
                    {
                        if (0 == i)
                        {
                            channelNum0 = channelNumsOfPhases_[i];
                        }
                        else if (1 == i)
                        {
                            channelNum1 = channelNumsOfPhases_[i];
                        }
                        else if (2 == i)
                        {
                            channelNum2 = channelNumsOfPhases_[i];
                        }
                        else
                        {
                            break;
                        }
                    }

                    comp.UpdateToCancelStartPQEvent(startTickIncludingStart, exploreEventConfiguration.ConfigID, relevantFeeders.First(), channelNum0, channelNum1, channelNum2);
                }
            }
        }

        /// <summary>
        /// Builds the InProgress start event. Its start is EventStartTime, while its end time and
        /// duration come from EventsDataUtility.StartEventEndTime and the manager's
        /// StartEventDuration, not from measured data. The electrical map uses the range from
        /// EventStartTime to StartTimeToSearchEndEvent. Severity is 0 and no additional data is
        /// attached.
        /// </summary>
        private static PQEvent BuildStartEvent(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, CalculationEventDetails calculationEventDetails)
        {
            long startTickIncludingStart = calculationEventDetails.EventStartTime;
            long endTickIncludingStartAndEnd = calculationEventDetails.StartTimeToSearchEndEvent;

            double eventValue = FindEventValue(exploreEventConfiguration, calculationEventDetails);
            double eventDeviation = FindEventDeviation(exploreEventConfiguration, calculationEventDetails, eventValue);

            List<int> relevantChannels;
            List<uint> relevantNetworks;
            List<uint> relevantFeeders;
            EventPhases eventPhases;
            EventPhases eventCurrentPhases;
            FindEventElectricalMap(comp, exploreEventConfiguration, calculationEventDetails, startTickIncludingStart, endTickIncludingStartAndEnd, out relevantChannels, out relevantNetworks, out relevantFeeders, out eventPhases, out eventCurrentPhases);

            FENROBEXEventDetectionManager fenrobexEventDetectionManager = FENROBEXEventDetectionManager.Instance;
            PQZDateTime endTimeDuration = EventsDataUtility.StartEventEndTime();

            PQZTimeSpan startEventDuration = fenrobexEventDetectionManager.StartEventDuration();
            PQEvent startPqEvent = new PQEvent(comp.CompGuid, exploreEventConfiguration.EventClassType, new PQZDateTime(startTickIncludingStart),
                endTimeDuration, startEventDuration, (int)exploreEventConfiguration.ConfigID, eventPhases, (float)eventValue, exploreEventConfiguration.UserTagClassification,
                0, (float)eventDeviation, relevantChannels, relevantNetworks, relevantFeeders, null, GeneratedByEnum.FENROBEXCommon.ToString(), "", "", EventStatusEnum.InProgress, eventCurrentPhases);
            return startPqEvent;
        }
    }
}
