/*
 * Scans a series of float samples for one measurement parameter and moves an event search between
 * its start state and its end-or-cancel state, then derives what is reported for a found event.
 * The two CheckMsrPrmValidity overloads walk the samples in order and keep a running reference
 * average in EventDetectionDetails. They compare each valid sample with a limit built from that
 * average and pass the result to CheckEventStart or CheckEventEndOrCancel, which change the shared
 * CalculationEventDetails. Both return as soon as that state flips. FindEventValue,
 * FindEventDeviation, FindEventElectricalMap and CalculateSevirity turn the accumulated details,
 * channel configuration and feeder topology into the event's magnitude, deviation, channels,
 * networks, feeders, phases and severity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Components;
using Common.Logging;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using System.Collections;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Server.Common.EventDetectionModule.Transient.Enums;
using FENROBEX.Server.Common.EventDetectionModule.Transient;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.CommonTask;
using TelroLor;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    /// <summary>
    /// Detect events according to data in local cache
    /// The next events detection should be done via IRP messages
    /// </summary>
    public partial class EventDetectionEngine
    {
        private const int MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD = 40000; //Messagae max size is 20 MB ~ 40K intervals / each interval 0.5 KB
        /// <summary>
        /// In percent mode, returns EventValueInMaxDiff as a percentage of RefValueInMaxDiff;
        /// otherwise returns the caller's value unchanged. For example, an event value of 230
        /// against a reference of 200 gives 230 / 200 * 100 = 115. A zero reference returns NaN
        /// instead of dividing, so callers must be ready for a NaN deviation.
        /// </summary>
        private static double FindEventDeviation(ExploreEventConfiguration exploreEventConfiguration, CalculationEventDetails calculationEventDetails, double value)
        {
            if (exploreEventConfiguration.IsDeviationIsPercent)
            {
                if(calculationEventDetails.RefValueInMaxDiff != 0)
                    return calculationEventDetails.EventValueInMaxDiff / calculationEventDetails.RefValueInMaxDiff * 100;
                else
                    return Double.NaN;
            }

            return value;
        }

        /// <summary>
        /// Peak mode reports the value at the point of maximum difference. Otherwise it reports the
        /// mean of the values gathered while the event was open: a SamplesSum of 690 over 3 valid
        /// intervals gives 230. CheckMsrPrmValidity always increases SamplesSum and
        /// NumOfValidIntervalsOfEvent together.
        /// </summary>
        private static double FindEventValue(ExploreEventConfiguration exploreEventConfiguration, CalculationEventDetails calculationEventDetails)
        {
            if (exploreEventConfiguration.IsMagnitudeIsPeak)
            {
                return calculationEventDetails.EventValueInMaxDiff;
            }
            else
            {
                return calculationEventDetails.SamplesSum / calculationEventDetails.NumOfValidIntervalsOfEvent;
            }
        }

        /// <summary>
        /// Resolves which channels, networks, feeders, voltage phases and current phases an event
        /// covers, from the parameter that started detection, over the event's start-to-end window.
        /// A channel parameter is expanded through its time-bounded phase, feeder and network
        /// configuration. A network/feeder parameter is mapped back to channels through the
        /// electrical configuration. Both lists are empty and both phase outputs are null when the
        /// channel parameter has no phase configuration, so callers must accept null phases.
        /// </summary>
        private static void FindEventElectricalMap(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, CalculationEventDetails calculationEventDetails, long eventStartTime, long eventEndTime, out List<int> channelList, 
            out List<uint> networkIDList, out List<uint> feederIDList, out EventPhases eventVoltagePhases, out EventPhases eventCurrentPhases)
        {
            MeasurementParameterBase startEventMsrPrm = exploreEventConfiguration.StartEventDetection.SpecificMsrPrm;

            channelList = new List<int>();
            networkIDList = new List<uint>();
            feederIDList = new List<uint>();
            
            // Gathers feeders from both the network and the feeder configuration loops, so a
            // feeder reached more than once appears only once in feederIDList.
            HashSet<uint> feederSet = new HashSet<uint>();

            // These stay null on the channel path when no phase configuration exists; the
            // network/feeder path always assigns them.
            eventVoltagePhases = null;
            eventCurrentPhases = null;

            if (calculationEventDetails.IsMsrPrmOfStartAndEndSame)
            {
                if (startEventMsrPrm is ChannelMeasurementParameter)
                {
                    List<FENROBEX.Data.Configurations.ConfigurationValues.ConfigurationValueAndTimes<FENROBEX.Data.Common.Values.BaseValue>> networkNumConfig = null;
                    List<FENROBEX.Data.Configurations.ConfigurationValues.ConfigurationValueAndTimes<FENROBEX.Data.Common.Values.BaseValue>> feederNumNumConfig = null;
                    List<FENROBEX.Data.Configurations.ConfigurationValues.ConfigurationValueAndTimes<FENROBEX.Data.Common.Values.BaseValue>> phaseTagConfig = null;

                    ChannelMeasurementParameter startChannelMeasurementParameter = startEventMsrPrm as ChannelMeasurementParameter;
                    // A channel parameter always contributes exactly its own channel number.
                    channelList.Add((int)startChannelMeasurementParameter.ChannelNumber);



                    // Each lookup spans the whole event window, so a configuration that changed
                    // during the event can yield several entries, and the loops below process
                    // every one of them.
                    IDConfigurationsSortedByTime<BaseValue> idConfigurationPhase = comp.GetChannelConfigurationByTime(startChannelMeasurementParameter.ChannelNumber, StandardConfigurationEnum.Phase, FENROBEXType.UINT1, eventStartTime, eventEndTime);
                    IDConfigurationsSortedByTime<BaseValue> idConfigurationFeeder = comp.GetChannelConfigurationByTime(startChannelMeasurementParameter.ChannelNumber, StandardConfigurationEnum.FeederNumber, FENROBEXType.UINT4, eventStartTime, eventEndTime);
                    IDConfigurationsSortedByTime<BaseValue> idConfigurationNetwork = comp.GetChannelConfigurationByTime(startChannelMeasurementParameter.ChannelNumber, StandardConfigurationEnum.NetworkNumber, FENROBEXType.UINT4, eventStartTime, eventEndTime);

                    // A missing configuration leaves its list null, and the matching loop below is
                    // skipped.
                    if(idConfigurationPhase!=null)
                        phaseTagConfig = idConfigurationPhase.ConfigurationsList;
                    if(idConfigurationFeeder!=null)
                        feederNumNumConfig = idConfigurationFeeder.ConfigurationsList;
                    if(idConfigurationNetwork!=null)
                        networkNumConfig = idConfigurationNetwork.ConfigurationsList;


                    var voltagePhasesList = new HashSet<EventsPhasesEnum>();
                    var currentPhasesList = new HashSet<EventsPhasesEnum>();
                    // isVG becomes true only from the first phase entry, and only when that entry
                    // is the U_RS, U_ST or U_TR tag.
                    bool isVG = false;

                    if (phaseTagConfig != null)
                    {
                        for (int i = 0; i < phaseTagConfig.Count; i++)
                        {
                            // Entries whose value is not a byte value are ignored instead of
                            // throwing.
                            FENROBEXValue<byte> curItem = phaseTagConfig[i].Value as FENROBEXValue<byte>;

                            if(curItem != null)
                            {
                                TagConfigEnum tagConfigEnum = (TagConfigEnum)(curItem.Value);
                                EventsPhasesEnum eventsPhasesEnum = default(EventsPhasesEnum);
                                bool isVoltage = default(bool);

                                // Tags that do not convert to an event phase are skipped. The rest
                                // are split by the isVoltage flag, and the HashSets drop a phase
                                // that repeats across time entries.
                                if (PhaseConvertersUtility.TryConvertFromTagToEventPhase(tagConfigEnum, out eventsPhasesEnum, out isVoltage))
                                {
                                    if (isVoltage)
                                    {
                                        voltagePhasesList.Add(eventsPhasesEnum);

                                        if (i == 0 && (tagConfigEnum == TagConfigEnum.U_RS || tagConfigEnum == TagConfigEnum.U_ST || tagConfigEnum == TagConfigEnum.U_TR))
                                        {
                                            isVG = true;
                                        }
                                    }
                                    else
                                    {
                                        currentPhasesList.Add(eventsPhasesEnum);
                                    }
                                }
                            }
                        }

                        // Phase objects are created only when phase configuration exists, even if
                        // every tag failed to convert and both sets are empty.
                        eventVoltagePhases = new EventPhases(voltagePhasesList);
                        eventCurrentPhases = new EventPhases(currentPhasesList);
                    }

                    // The single-voltage case is at least one voltage phase and no current phase,
                    // for example tags that give only VRS. Only in this case are feeders filtered
                    // by topology. In every other case, network values are taken as they stand and
                    // feeder values add no feeders.
                    bool isSingleVoltagePhase = voltagePhasesList.Count > 0 && currentPhasesList.Count == 0;

                    if (networkNumConfig != null)
                    {
                        for (int i = 0; i < networkNumConfig.Count; i++)
                        {
                            FENROBEXValue<uint> curItem = networkNumConfig[i].Value as FENROBEXValue<uint>;
                            // Zero values and non-uint values are skipped.
                            if (curItem != null && curItem.Value != 0)
                            {
                                if (isSingleVoltagePhase)
                                {
                                    // A fresh list for each value; FilterFeedersByTopology appends
                                    // at most one entry, because its phase conditions exclude each
                                    // other.
                                    List<uint> feederWithSameTopologyAsEvent = new List<uint>();

                                    // First() picks one phase from a HashSet, so with several
                                    // voltage phases the phase used depends on the set's
                                    // enumeration order.
                                    FilterFeedersByTopology(comp, eventEndTime, feederWithSameTopologyAsEvent, voltagePhasesList.First(), curItem.Value, isVG);
                                    
                                    feederSet.UnionWith(feederWithSameTopologyAsEvent);
                                }
                                else
                                {
                                    feederSet.Add(curItem.Value);
                                }
                            }
                        }
                    }

                    if (feederNumNumConfig != null)
                    {
                        for (int i = 0; i < feederNumNumConfig.Count; i++)
                        {
                            FENROBEXValue<uint> curItem = feederNumNumConfig[i].Value as FENROBEXValue<uint>;

                            if (curItem != null)
                            {
                                // Every readable value is recorded here before any topology
                                // filtering, whether or not the single-voltage case applies.
                                networkIDList.Add(curItem.Value);

                                if (isSingleVoltagePhase)
                                {
                                    List<uint> feederList = null;

                                    // Expands the value into its feeders over the event window; a
                                    // null result contributes nothing.
                                    comp.GetNetworkToFeeders(curItem.Value, eventStartTime, eventEndTime, out feederList);

                                    if (feederList != null)
                                    {
                                        var feederIDListTemp = new List<uint>();

                                        if ((int)exploreEventConfiguration.EventClassType != MAX_NUMBER_OF_MSR_INTERVAL_TO_LOAD)
                                        {
                                            EventsPhasesEnum phases = voltagePhasesList.First();
                                            foreach (uint item in feederList)
                                            {
                                                FilterFeedersByTopology(comp, eventEndTime, feederIDListTemp, phases, item, isVG);
                                            }
                                        }
                                        else
                                        {
                                            feederIDListTemp.AddRange(feederList);
                                        }

                                        feederSet.UnionWith(feederIDListTemp);
                                    }
                                }
                            }
                        }
                    }
                    
                    // VG is added only after all feeder filtering, so it cannot change
                    // isSingleVoltagePhase or the phase passed to FilterFeedersByTopology.
                    if (isVG)
                    {
                        voltagePhasesList.Add(EventsPhasesEnum.VG);
                    }

                    // Feeder order follows the HashSet's enumeration order, not the configuration
                    // order.
                    feederIDList.AddRange(feederSet);
                }
                else if (startEventMsrPrm is NetworkFeederMeasurementParameter)
                {
                    NetworkFeederMeasurementParameter networkFeederMeasurementParameter = startEventMsrPrm as NetworkFeederMeasurementParameter;

                    // Finds the channels that the electrical configuration ties to this parameter
                    // during the event; each ID is narrowed to int.
                    IList<IDAndStartEndTimes> channelEntities = comp.GetChannelsAccordingToElectricalConfiguration(startEventMsrPrm, eventStartTime, eventEndTime);

                    foreach(IDAndStartEndTimes id in channelEntities)
                    {
                        channelList.Add((int)id.ID);
                    }

                    // Network and feeder come straight from the parameter, with no topology
                    // filtering on this path.
                    networkIDList.Add(networkFeederMeasurementParameter.NetworkNumber);
                    feederIDList.Add(networkFeederMeasurementParameter.FeederNumber);

                    var phase = networkFeederMeasurementParameter.Phase;

                    HashSet<EventsPhasesEnum> voltagePhasesList = new HashSet<EventsPhasesEnum>();
                    HashSet<EventsPhasesEnum> currentPhasesList = new HashSet<EventsPhasesEnum>();

                    HashSet<EventsPhasesEnum> phasesList;
                    bool isSingleVoltagePhase, isSingleCurrentPhase;

                    // Converts the parameter's phase into event phases. The two flags decide
                    // whether the phases count as voltage, current or both. If the conversion
                    // fails, both sets stay empty, yet EventPhases objects are still created,
                    // unlike on the channel path where they stay null.
                    if (PhaseConvertersUtility.TryConvertFromPhaseMsrToEventPhase(phase, out phasesList, out isSingleVoltagePhase, out isSingleCurrentPhase))
                    {
                        foreach (var item in phasesList)
                        {
                            if (isSingleVoltagePhase)
                            {
                                voltagePhasesList.Add(item);
                            }

                            if (isSingleCurrentPhase)
                            {
                                currentPhasesList.Add(item);
                            }
                        }
                    }

                    eventVoltagePhases = new EventPhases(voltagePhasesList);
                    eventCurrentPhases = new EventPhases(currentPhasesList);

                    return;
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Appends curFeeder when the feeder's topology near the event end can carry the given
        /// voltage phase. VR, VS and VT match only four-wire topologies, and FourWireDelta accepts
        /// only VR. VRS, VST and VTR match three-wire topologies when isVG is false and four-wire
        /// topologies when it is true, except that FourWireDelta rejects VTR. For example,
        /// ThreeWireDelta with VST adds the feeder when isVG is false and skips it when isVG is
        /// true. Topologies that are not listed add nothing.
        /// </summary>
        private static void FilterFeedersByTopology(FENROBEXLocalComponent comp, long eventEndTime, List<uint> feederWithSameTopologyAsEvent, EventsPhasesEnum eventPhase, uint curFeeder, bool isVG)
        {
            
            TopologyEnum topologyExistInEventPhase;
            // Reads the topology over the last second of the event, ending at eventEndTime. The
            // switch runs on the out value whatever the call returns.
            comp.TryGetTopologyForFeederInTimeStamp(curFeeder, eventEndTime - PQZTimeSpan.FromSeconds(1).TicksTelroLor, eventEndTime, out topologyExistInEventPhase);

            switch (topologyExistInEventPhase)
            {

                // On this topology, VRS is the only phase that matches, and only without the VG
                // marker.
                case TopologyEnum.TopologyThreeWire4W: //V_t_1p, V_t_2p
                    if (!isVG && eventPhase == EventsPhasesEnum.VRS)
                    {
                        feederWithSameTopologyAsEvent.Add(curFeeder);
                    }
                    break;

                case TopologyEnum.TopologyThreeWireDelta:
                case TopologyEnum.TopologyThreeWireOpenDelta: //V_t_1p, V_t_2p
                    if (!isVG && (eventPhase == EventsPhasesEnum.VRS || eventPhase == EventsPhasesEnum.VST || eventPhase == EventsPhasesEnum.VTR))
                    {
                        feederWithSameTopologyAsEvent.Add(curFeeder);
                    }
                    break;

                // VR matches regardless of isVG. With isVG, VRS and VST also match, but VTR does
                // not.
                case TopologyEnum.TopologyFourWireDelta: //V_tn_3p
                    if (eventPhase == EventsPhasesEnum.VR)
                    {
                        feederWithSameTopologyAsEvent.Add(curFeeder);
                    }

                    if (isVG)
                    {
                        if (eventPhase == EventsPhasesEnum.VRS || eventPhase == EventsPhasesEnum.VST)
                        {
                            feederWithSameTopologyAsEvent.Add(curFeeder);
                        }
                    }
                    break;

                // Any of the three single phases matches. The two-letter phases match only when
                // isVG is set.
                case TopologyEnum.TopologyFourWireWye: //V_tn_3p
                    switch (eventPhase)
                    {
                        case EventsPhasesEnum.VR:
                        case EventsPhasesEnum.VS:
                        case EventsPhasesEnum.VT:
                            feederWithSameTopologyAsEvent.Add(curFeeder);
                            break;

                        default:
                            if (isVG && (eventPhase == EventsPhasesEnum.VRS || eventPhase == EventsPhasesEnum.VST || eventPhase == EventsPhasesEnum.VTR))
                            {
                                feederWithSameTopologyAsEvent.Add(curFeeder);
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads the configuration parameters that PQEvent needs for severity over the event
        /// window. It keeps one value for each parameter and passes them, together with duration
        /// and deviation, to PQEvent.CalculateSevirity. When a parameter changed during the event,
        /// its last entry in the returned list is the one used.
        /// </summary>
        private static byte CalculateSevirity(FENROBEXLocalComponent comp, long eventStartTime, long eventEndTime, PQZTimeSpan eventDuration, double deviation)
        {
            List<ConfigurationParameterBase> parametersToRead = PQEvent.GetConfigurationsForCalculatingSeverity();

            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> allConfigValues = comp.GetConfigurationByTime(parametersToRead, eventStartTime, eventEndTime);

            // Convert - only one configuraiotn value
            Dictionary<ConfigurationParameterBase, BaseValue> configurationValues = new Dictionary<ConfigurationParameterBase, BaseValue>();
            foreach (var configParamAndValues in allConfigValues)
            {
                // Last() needs at least one entry per parameter; an empty list throws
                // InvalidOperationException.
                var valuesAndTimes = configParamAndValues.Value.Last();
                // The keys come from a dictionary, so Add never meets a duplicate key.
                configurationValues.Add(configParamAndValues.Key, valuesAndTimes.Value);
            }
            

            return PQEvent.CalculateSevirity(eventDuration, deviation, configurationValues);
        }


        #region Event Detect

        /// <summary>
        /// Walks the samples for a detection that uses one deviation operator: A when it exists,
        /// otherwise B. For each sample it updates the reference average and takes the limit from
        /// calcValue, which is computed before the average handler runs for that sample. It then
        /// either treats the sample as invalid or evaluates it and advances the start or end/cancel
        /// check. The success streak, the details and the cancel list are passed by ref, so their
        /// values carry over to the caller and to the next call.
        /// </summary>
        private static void CheckMsrPrmValidity(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList, uint numOfIntervalsForAvgCalc, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, 
                                                bool isCancelDetectExist, bool isDeviationAExist, bool isDeviationBExist, ref int numOfSucceedingSuccessIntervals, 
                                                ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref EventDetectionDetails eventDetectionDetails, ref CalculationEventDetails calculationEventDetails)
        {
            bool operatorEvaluationSuccessful = false;

            int numOfSamples = 0;
            // A null sample set gives zero iterations, and the method returns without touching any
            // state.
            if(parameterDataAndTimeRangeSample != null)
                numOfSamples = parameterDataAndTimeRangeSample.HistoricalDataList.Count;
            // These defaults apply when neither A nor B exists.
            DeviationEqualityEnum deviationEquality = DeviationEqualityEnum.EqualBiggerThan;
            float deviationVal = float.NaN;
            float deviationRatio = float.NaN;
            float calcValue = Single.NaN;


            // A takes precedence: when both exist, this overload uses only A, and the other
            // overload evaluates both.
            if (isDeviationAExist)
            {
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

            float deviationLimit = float.NaN;

            bool isHoleInInterval = false;
            bool isAvgInEventNaN = false;
            bool isAvgInEventDead = false;
            bool eventDetAvgNaN = false;
            bool eventDetAvgValueFailed = false;

            // The flags are reset for each sample, so one interval's hole or NaN does not carry
            // into the next. calcValue is not reset, so a hole or NaN sample is handled with the
            // last average that was computed.
            for (int j = 0; j < numOfSamples; j++)
            {
                isHoleInInterval = false;
                isAvgInEventNaN = false;
                isAvgInEventDead = false;
                eventDetAvgNaN = false;
                eventDetAvgValueFailed = false;
                bool avgValueFailed = false;

                // A hole or NaN sample breaks the run of consecutive successes by zeroing the
                // counter.
                if (parameterDataAndTimeRangeSample.StatusList[j] == DataValueStatus.HoleData)
                {
                    HandleAvgHoleCase(ref eventDetectionDetails);
                    numOfSucceedingSuccessIntervals = 0;
                    isHoleInInterval = true;
                }
                else if (Single.IsNaN(parameterDataAndTimeRangeSample.HistoricalDataList[j]))
                {
                    HandleAvgNaNCase(eventDetection, ref eventDetectionDetails);
                    numOfSucceedingSuccessIntervals = 0;
                    isAvgInEventNaN = true;
                }
                else
                {
                    // The average of the non-NaN samples gathered so far; for example, a
                    // SamplesSum of 460 over 2 samples gives 230. When there are none yet, the
                    // average is marked failed and the streak restarts.
                    if (0 < eventDetectionDetails.NumOfSamplesWithoutNan)
                    {
                        calcValue = eventDetectionDetails.SamplesSum / eventDetectionDetails.NumOfSamplesWithoutNan;
                    }
                    else
                    {
                        avgValueFailed = true;
                        numOfSucceedingSuccessIntervals = 0;
                    }

                    // The partial-data handler is used until the window holds the detection's
                    // NumOfIntervalsForAvgCalc samples, and the full-data handler from then on.
                    if (eventDetectionDetails.TotalNumOfSamples < eventDetection.NumOfIntervalsForAvgCalc)
                    {
                        HandleAvgPartialDataCase(ref eventDetectionDetails, j);
                    }
                    else
                    {
                        HandleAvgFullDataCase(ref eventDetectionDetails, j);
                    }


                }


                // The other detection's reference average is updated with the current streak on
                // every sample, including holes and NaN values.
                if (otherEventDetection != null )
                {
                    HandleRefTypeAvgForOtherEventDetection(otherEventDetection, numOfSucceedingSuccessIntervals,
                                                           calculationEventDetails, j);
                }
                

                // The limit is computed for every sample, but only the evaluation branch below
                // reads it.
                if (eventDetection.IsDeviationInPercent)
                {
                    deviationLimit = CalcLimitForPercentDeviation(calcValue, deviationRatio, HandleMinusRefEnum.MirrorLimit);
                }
                else
                {
                    deviationLimit = CalcLimitForDiffDeviation(calcValue, deviationVal);
                }

                if (isHoleInInterval || isAvgInEventNaN || eventDetAvgNaN || avgValueFailed)
                {
                    // While an event is open, a sample whose value is real but whose average
                    // failed still adds to the event's sum and count, so the mean in
                    // FindEventValue includes it. Holes and NaN values are left out.
                    if (!isHoleInInterval && !isAvgInEventNaN && calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        calculationEventDetails.SamplesSum += parameterDataAndTimeRangeSample.HistoricalDataList[j];
                        calculationEventDetails.NumOfValidIntervalsOfEvent++;
                    }

                    // Lets cancel detections run even though this detection cannot evaluate the
                    // sample; a true result ends the pass over the samples.
                    if(HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration,cancelEventDetectionList, calcValue, isCancelDetectExist, numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isHoleInInterval, j, ref calculationEventDetails, ref eventDetAvgValueFailed))
                        return;
                }
                else
                {
                    // Compares the sample with the limit using the chosen equality, then applies
                    // the detection's logic to get one pass or fail for this interval.
                    EvaluateOperatorResult(deviationEquality,parameterDataAndTimeRangeSample.HistoricalDataList[j], deviationLimit, ref operatorEvaluationSuccessful);
                    bool singleOperatorRsltAboveZero = EvaluateLogicBetweenOperators(eventDetection, operatorEvaluationSuccessful);

                    // Updates the success streak and reports whether it has reached the required
                    // count.
                    bool isEventDectionCondSatisfied = IsNumOfSuccessBigEnough(eventDetectionDetails, singleOperatorRsltAboveZero, ref numOfSucceedingSuccessIntervals);

                    // In SearchStart the sample may open an event; in SearchEndOrCancel it may
                    // close or cancel one. After a state change the method returns, and the
                    // remaining samples are not processed by this call.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {

                        CheckEventStart(comp,exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, calcValue, isCancelDetectExist, singleOperatorRsltAboveZero, j, isEventDectionCondSatisfied, parameterDataAndTimeRangeSample.HistoricalDataList[j], calcValue, 
                                                ref numOfSucceedingSuccessIntervals, ref eventDetAvgValueFailed, ref cancelDetectionDetailsList, ref calculationEventDetails);

                        //event detected
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                            return;
                    }
                        //event is detected
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, calcValue, j,
                                                singleOperatorRsltAboveZero, cancelDetectionDetailsList, numOfSucceedingSuccessIntervals,
                                                isEventDectionCondSatisfied, parameterDataAndTimeRangeSample.HistoricalDataList[j], calcValue, ref calculationEventDetails, ref eventDetAvgValueFailed);

                        //event ended / cancelled
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                            return;
                    }

                }

                
            }   
        }

        /// <summary>
        /// Runs the same walk as the single-operator overload, but evaluates both the A and the B
        /// limit on every valid sample and combines the two results with LogicBetweenOperatorsType.
        /// It always uses the full-data average handler, and it computes limits only for samples
        /// that reach evaluation. It requires a non-null sample set.
        /// </summary>
        private static void CheckMsrPrmValidity(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, EventDetection eventDetection, EventDetection otherEventDetection, List<EventDetection> cancelEventDetectionList, uint numOfIntervalsForAvgCalc, ParameterDataAndTimeRange<float> parameterDataAndTimeRangeSample, 
                                                bool isCancelDetectExist, ref int numOfSucceedingSuccessIntervals, 
                                                ref List<CancelDetectionDetails> cancelDetectionDetailsList, ref EventDetectionDetails eventDetectionDetails, ref CalculationEventDetails calculationEventDetails)
        {
            bool aOperatorEvaluationSuccessful = false;
            bool bOperatorEvaluationSuccessful = false;

            
            // StatusList is read at the same index as HistoricalDataList, so it must be at least
            // as long.
            int numOfSamples = parameterDataAndTimeRangeSample.HistoricalDataList.Count;
            
            float deviationALimit;
            float deviationBLimit;
            float calcValue = Single.NaN;
            

            bool isHoleInInterval = false;
            bool isAvgInEventNaN = false;
            bool isAvgInEventDead = false;
            bool eventDetAvgNaN = false;
            bool eventDetAvgValueFailed = false;

            for (int j = 0; j < numOfSamples; j++)
            {
                isHoleInInterval = false;
                isAvgInEventNaN = false;
                isAvgInEventDead = false;
                eventDetAvgNaN = false;
                eventDetAvgValueFailed = false;
                bool avgValueFailed = false;

                if (parameterDataAndTimeRangeSample.StatusList[j] == DataValueStatus.HoleData)
                {
                    HandleAvgHoleCase(ref eventDetectionDetails);
                    numOfSucceedingSuccessIntervals = 0;
                    isHoleInInterval = true;
                }
                else if (Single.IsNaN(parameterDataAndTimeRangeSample.HistoricalDataList[j]))
                {
                    HandleAvgNaNCase(eventDetection, ref eventDetectionDetails);
                    numOfSucceedingSuccessIntervals = 0;
                    isAvgInEventNaN = true;
                }
                else
                {
                    if (0 < eventDetectionDetails.NumOfSamplesWithoutNan)
                    {
                        calcValue = eventDetectionDetails.SamplesSum / eventDetectionDetails.NumOfSamplesWithoutNan;
                    }
                    else
                    {
                        avgValueFailed = true;
                        numOfSucceedingSuccessIntervals = 0;
                    }

                    // There is no partial-data branch here; every valid sample goes through the
                    // full-data handler.
                    HandleAvgFullDataCase(ref eventDetectionDetails, j);


                }


                if (otherEventDetection != null)
                {
                    HandleRefTypeAvgForOtherEventDetection(otherEventDetection, numOfSucceedingSuccessIntervals,
                                                           calculationEventDetails, j);
                }

                if (isHoleInInterval || isAvgInEventNaN || isAvgInEventDead || eventDetAvgNaN || avgValueFailed)
                {
                    // Same rule as the single-operator path: while an event is open, a real value
                    // whose average failed still counts toward the event mean.
                    if (!isHoleInInterval && !isAvgInEventNaN && calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        calculationEventDetails.SamplesSum += parameterDataAndTimeRangeSample.HistoricalDataList[j];
                        calculationEventDetails.NumOfValidIntervalsOfEvent++;
                    }

                    // A true result from the cancel check ends the pass over the samples.
                    if (HandleCancelDetectionWhileEventDetectionValIsInvalid(exploreEventConfiguration, cancelEventDetectionList, calcValue, isCancelDetectExist, numOfSucceedingSuccessIntervals, cancelDetectionDetailsList, isHoleInInterval, j, ref calculationEventDetails, ref eventDetAvgValueFailed))
                        return;
                }
                else
                {
                    // Both limits come from the same average and differ only in their ratio or
                    // their deviation value.
                    if (eventDetection.IsDeviationInPercent)
                    {
                        deviationALimit = CalcLimitForPercentDeviation(calcValue, eventDetectionDetails.DeviationARatio, HandleMinusRefEnum.MirrorLimit);
                        deviationBLimit = CalcLimitForPercentDeviation(calcValue, eventDetectionDetails.DeviationBRatio, HandleMinusRefEnum.MirrorLimit);
                    }
                    else
                    {
                        deviationALimit = CalcLimitForDiffDeviation(calcValue, eventDetection.DeviationValA);
                        deviationBLimit = CalcLimitForDiffDeviation(calcValue, eventDetection.DeviationValB);
                    }

                    // Sets the A and B results for this sample, and the next step combines them
                    // into one pass or fail.
                    EvaluateOperatorResult(eventDetection,
                                           parameterDataAndTimeRangeSample.HistoricalDataList[j], deviationALimit,
                                           deviationBLimit, ref aOperatorEvaluationSuccessful, ref bOperatorEvaluationSuccessful);

                    bool singleOperatorRsltBetweenZero = EvaluateLogicBetweenOperators(eventDetection.LogicBetweenOperatorsType, aOperatorEvaluationSuccessful, bOperatorEvaluationSuccessful);

                    // we will compare here number of successive and succeeding success .                
                    bool isEventDectionCondSatisfied = IsNumOfSuccessBigEnough(eventDetectionDetails, singleOperatorRsltBetweenZero, ref numOfSucceedingSuccessIntervals);

                    // The same state handling as the single-operator path: a transition in either
                    // direction returns at once.
                    if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                    {
                        CheckEventStart(comp, exploreEventConfiguration, cancelEventDetectionList, eventDetection, parameterDataAndTimeRangeSample, calcValue,
                                        isCancelDetectExist, singleOperatorRsltBetweenZero, j, isEventDectionCondSatisfied, parameterDataAndTimeRangeSample.HistoricalDataList[j], calcValue,
                                        ref numOfSucceedingSuccessIntervals, ref eventDetAvgValueFailed, ref cancelDetectionDetailsList, ref calculationEventDetails);

                        //event detected
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                            return;
                    }
                    //event is detected
                    else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                    {
                        CheckEventEndOrCancel(comp, exploreEventConfiguration, cancelEventDetectionList, isCancelDetectExist, calcValue, j,
                                                singleOperatorRsltBetweenZero, cancelDetectionDetailsList, numOfSucceedingSuccessIntervals,
                                                isEventDectionCondSatisfied, parameterDataAndTimeRangeSample.HistoricalDataList[j], calcValue, ref calculationEventDetails, ref eventDetAvgValueFailed);

                        //event ended / cancelled
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                            return;
                    }

                }

                
            }
        }

        #endregion
    }
}
