/*
 * Turns one requested measurement parameter into a configured calculation. Each builder unpacks
 * the parameter, signal and data object from the container and picks a branch by the parameter's
 * CalculationBase. It then switches on the matching Do... flags in the per-signal settings held by
 * calculateParametersCollections, asks either the signal-cycle collection or the signal-group
 * collection to initiate the calculation, and stores the resulting calculated data in the
 * container's temporary dictionary under the parameter. The ref bool arguments tell the caller
 * which time intervals to produce; builders here only ever set them to true, so they accumulate
 * across calls. A CalculationBase a builder does not handle ends in NotSupportedException.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.Data;
using CalculationBase = FENROBEX.Data.Measurements.Enums.CalculationBase;
using PhaseMeasurementEnum = FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        #region TimeCalculation
        /// <summary>
        /// Build calculation of THDI parameter according to the basis and the grouping (10 cycles, Class A)
        /// </summary>
        private static void BuildTHDIParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            // The container carries all per-parameter inputs; these four are unpacked once so
            // every branch below works on the same parameter, signal, result dictionary and data
            // object.
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;
            // Three bases are accepted: the 10-cycle group collection and the 3-second and
            // 10-minute aggregations. Each branch ends with a THDI result stored under the
            // parameter.
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.SignalGroupCollection:
                    // Only this branch raises an interval flag; the two aggregation branches leave
                    // every interval flag as the caller passed it.
                    isGroupTimeIntervalNeeded = true;

                    // The per-signal THDI switch is raised here only when the data object's
                    // InitCollectionsBeforeCalculations entry for this parameter is false. When it
                    // is true, DoTHDI keeps whatever value earlier builders gave it. The lookup
                    // needs an entry for this parameter.
                    if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        //into the SignalCycle parameter is calculated
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoTHDI = true;
                    }

                    // The group collection builds the THDI collection for the signal, sized from
                    // sumNumberCycles and shaped by the parameter's quantity and averaging type.
                    CalculatedBaseSignalCollection collectionTHDI = groupCollection.InitiateCalculatedDataTHDI(signalID, sumNumberCycles,
                                                                                                                parameter.Quantity, parameter.AvgType);
                    // Dictionary.Add throws ArgumentException if this parameter is already a key,
                    // so a parameter can be built at most once per temporary dictionary; the same
                    // holds for every builder below.
                    tempCalculatedParameters.Add(parameter, collectionTHDI.THDICalculation);
                    break;
                // The aggregation cases also go through the group collection, not the signal-cycle
                // collection.
                case CalculationBase.Agg3Sec:
                    // Unlike the group case, both aggregation cases raise DoTHDI without
                    // consulting InitCollectionsBeforeCalculations.
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoTHDI = true;

                    SignalAggregation signalAggregationTHDI3Sec
                        = groupCollection.InitiateAggregation3SecTHDI(signalID,
                                                            sumNumberCycles,
                                                            parameter.Quantity,
                                                            parameter.AvgType);

                    // What is stored is the aggregation's THDI result property, not the
                    // SignalAggregation object itself.
                    tempCalculatedParameters.Add(parameter, signalAggregationTHDI3Sec.CalculatedDataTHDI3SecAggregation);
                    break;
                case CalculationBase.Agg10Min:
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoTHDI = true;

                    // Same pattern as the 3-second case, with the 10-minute initiation method and
                    // its own result property.
                    SignalAggregation signalAggregationTHDI10Min
                        = groupCollection.InitiateAggregation10MinTHDI(signalID,
                                                            sumNumberCycles,
                                                            parameter.Quantity,
                                                            parameter.AvgType);

                    tempCalculatedParameters.Add(parameter, signalAggregationTHDI10Min.CalculatedDataTHDI10MinAggregation);
                    break;
                default:
                    // Any other base, BCYC included, is rejected; the message names both the base
                    // and the parameter group.
                    throw new NotSupportedException("Not supported type of CalculationBase of "
                        + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }



        /// <summary>
        /// Build calculation of Peak parameter according to its CalculationBase type
        /// </summary>
        private static void BuildPeakParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;
            // Peak is built only cycle by cycle: BCYC is the one accepted base, and anything else
            // falls past the block to the exception.
            if (functionParametersContainer.Parameter.CalcultionBase == CalculationBase.BCYC)
            {
                // Reports to the caller that cycle-by-cycle time intervals are needed for this
                // result.
                isCBCTimeIntervalNeeded = true;

                //into the SignalCycle parameter is calculated
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoPeak = true;

                // The waveform sample count is copied from the data object's per-cycle value. The
                // fundamental and harmonic peak builders write the same value into the same
                // per-signal settings, so their order does not matter for this field.
                calculateParametersCollections.SimpleVirtualParameters[signalID].NumberOfSamplesInWaveform
                    = dataObject.NumberOfSamplesForWavePerCycle;

                //Include or not DC to calculation
                if (functionParametersContainer.IsIncludeDCInCalc)
                    calculateParametersCollections.SimpleVirtualParameters[signalID].IncludeDCInRMS = true;

                // The IncludeDCInRMS assignment above only ever switches DC inclusion on, never
                // off, so once any peak request on this signal asked for DC it stays included.
                CalculatedBaseSignalCollection collectionPeak = signalCollection.SignalsCycle.InitiateCalcPeak(signalID,
                                                                                                               sumNumberCycles,
                                                                                                               parameter.Quantity,
                                                                                                               parameter.AvgType);

                // The peak result property is what the caller later reads through the temporary
                // dictionary.
                tempCalculatedParameters.Add(parameter, collectionPeak.PeakCalculation);
                return;
            }
            throw new NotSupportedException("Not supported type of CalculationBase of "
                    + parameter.CalcultionBase.ToString()
                    + "for the group: " + parameter.Group.ToString());
        }


        /// <summary>
        /// Same shape as BuildPeakParameter, for the fundamental peak: BCYC only, sets
        /// DoPeakFundamental and the waveform sample count, but does not look at IsIncludeDCInCalc.
        /// </summary>
        private static void BuildPeakFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            if (functionParametersContainer.Parameter.CalcultionBase == CalculationBase.BCYC)
            {
                isCBCTimeIntervalNeeded = true;

                //into the SignalCycle parameter is calculated
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoPeakFundamental = true;

                calculateParametersCollections.SimpleVirtualParameters[signalID].NumberOfSamplesInWaveform
                    = dataObject.NumberOfSamplesForWavePerCycle;

                // The signal-cycle collection creates the fundamental-peak collection; its
                // PeakFundamentalCalculation property is what gets stored.
                CalculatedBaseSignalCollection collectionPeakFundamental
                        = signalCollection.SignalsCycle.InitiateCalcPeakFundamental(signalID,
                                                                                    sumNumberCycles,
                                                                                    parameter.Quantity,
                                                                                    parameter.AvgType);

                tempCalculatedParameters.Add(parameter, collectionPeakFundamental.PeakFundamentalCalculation);
                return;
            }
            throw new NotSupportedException("Not supported type of CalculationBase of "
                + parameter.CalcultionBase.ToString()
                + "for the group: " + parameter.Group.ToString());
        }

        /// <summary>
        /// Harmonic peaks for one signal; like the other peak builders it accepts only BCYC.
        /// </summary>
        private static void BuildPeakHarmonicsParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            if (functionParametersContainer.Parameter.CalcultionBase == CalculationBase.BCYC)
            {
                isCBCTimeIntervalNeeded = true;

                //into the SignalCycle parameter is calculated
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoPeakHarmonics = true;
                // Besides its own switch, this builder turns on plain peak and fundamental-peak
                // computation for the same signal, so requesting harmonic peaks alone still
                // enables those two per-signal calculations.
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoPeak = true;
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoPeakFundamental = true;

                calculateParametersCollections.SimpleVirtualParameters[signalID].NumberOfSamplesInWaveform
                    = dataObject.NumberOfSamplesForWavePerCycle;

                CalculatedBaseSignalCollection collectionPeakHarmonics
                        = signalCollection.SignalsCycle.InitiateCalcPeakHarmonics(signalID,
                                                                                    sumNumberCycles,
                                                                                    parameter.Quantity,
                                                                                    parameter.AvgType);

                // Only the harmonics result is stored; the peak and fundamental switches raised
                // above add no entries to the temporary dictionary.
                tempCalculatedParameters.Add(parameter, collectionPeakHarmonics.PeakHarmonicsCalculation);
                return;
            }
            throw new NotSupportedException("Not supported type of CalculationBase of "
                + parameter.CalcultionBase.ToString()
                + "for the group: " + parameter.Group.ToString());
        }

        /// <summary>
        /// Two bases are supported. Half-cycle phasors (BHCYC) are configured on
        /// HalfCycleSingleParameters; cycle phasors (BCYC) are configured on
        /// SimpleVirtualParameters.
        /// </summary>
        private static void BuildPhasorParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    // sumNumberCycles is passed by value, so this increment changes only the count
                    // used below, not the caller's value.
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    // Converts cycles to half-cycles as one less than double. Example: 10 cycles
                    // with a carried-over last cycle become 11 and then 21 half-cycles; without
                    // the carry-over, 10 gives 19.
                    int sumHalfCycles = sumNumberCycles * 2 - 1;

                    // Half-cycle results need half-cycle time intervals rather than cycle-by-cycle
                    // ones.
                    isHalfCycleTimeIntervalNeeded = true;

                    //into the Filter parameter is calculated
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].DoHalfCyclePhasor = true;

                    // The half-cycle settings still get the full per-cycle sample count from the
                    // data object.
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform
                        = dataObject.NumberOfSamplesForWavePerCycle;

                    // The half-cycle phasor collection is sized by sumHalfCycles, not by
                    // sumNumberCycles.
                    CalculatedBaseSignalCollection collectionHalfCyclePhasor
                        = signalCollection.SignalsCycle.InitiateCalcHalfCyclePhasor(signalID,
                                                                    sumHalfCycles,
                                                                    parameter.Quantity,
                                                                    parameter.AvgType);

                    tempCalculatedParameters.Add(parameter, collectionHalfCyclePhasor.HalfCyclePhasorCalculation);
                    break;
                // The cycle case uses the incoming sumNumberCycles unchanged, ignores
                // isExistsLastCycleFromPrevDataObject and leaves NumberOfSamplesInWaveform as it
                // is.
                case CalculationBase.BCYC:
                    isCBCTimeIntervalNeeded = true;

                    //into the SignalCycle parameter is calculated

                    calculateParametersCollections.SimpleVirtualParameters[signalID].DoPhasor = true;

                    CalculatedBaseSignalCollection collectionPhasor
                            = signalCollection.SignalsCycle.InitiateCalcPhasor(signalID,
                                                                    sumNumberCycles,
                                                                    parameter.Quantity,
                                                                    parameter.AvgType);

                    // The plain PhasorCalculation property is stored, distinct from the half-cycle
                    // phasor result of the other branch.
                    tempCalculatedParameters.Add(parameter, collectionPhasor.PhasorCalculation);
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of "
                        + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }

        }

        /// <summary>
        /// Flicker-based parameter. Besides the usual inputs it needs the nominal value of the
        /// channel behind the signal.
        /// </summary>
        private static void BuildPinstMaxParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            // The channel is resolved in one of two ways: a channel signal carries it directly;
            // otherwise the signal is treated as a net feed and looked up in NetFeedToChannels.
            ChannelSignalIdentifiear chSignalID = signalID as ChannelSignalIdentifiear;
            Tuple<uint, Guid> channel;
            if (chSignalID != null)
            {
                channel = chSignalID.Channel;
            }
            else
            {
                NetFeedSignalIdentifier netFeedSignalID = signalID as NetFeedSignalIdentifier;
                // If this lookup fails, TryGetValue leaves channel at its default, which is null
                // for this tuple type.
                dataObject.NetFeedToChannels.TryGetValue(netFeedSignalID, out channel);
            }
            ConfigurationsOfChannel channeCfg = null;

            // Precondition: the resolved channel must have an entry in ChannelsConfigurations.
            // Nominal is read from the result without a check, and a missing entry leaves
            // channeCfg null.
            dataObject.ChannelsConfigurations.TryGetValue(channel, out channeCfg);
            double nominalValue = channeCfg.Nominal;

            switch (parameter.CalcultionBase)
            {
                // Only 10-minute aggregation is accepted. The channel and nominal lookup runs
                // before the switch, so it also runs when the base is then rejected.
                case CalculationBase.Agg10Min:
                    //into the SignalCycle parameter is calculated
                    calculateParametersCollections
                        .SimpleVirtualParameters[signalID].DoFlicker = true;

                    // The flicker sample count is a fixed 128 here. The peak and half-cycle
                    // builders take their count from the data object instead.
                    calculateParametersCollections
                        .SimpleVirtualParameters[signalID]
                            .NumberOfSamplesInWaveformForFlicker = 128;

                    // The flicker collection takes no cycle count or averaging type. It gets the
                    // quantity, false as its third argument, the nominal frequency setting and the
                    // channel nominal value; BuildPSTParameter makes the same call with true.
                    CalculatedBaseSignalCollection collectionPinstMax
                            = signalCollection.SignalsCycle.InitiateCalcFlicker(signalID,
                                                                    parameter.Quantity,
                                                                    false,
                                                                    dataObject.FreqNominalEnum,
                                                                    nominalValue
                                                                    );

                    tempCalculatedParameters.Add(parameter, collectionPinstMax.FlickerData);
                    // The flag is set after the result is stored, and it is the cycle-waveform
                    // interval rather than the cycle-by-cycle one.
                    isCycleWaveformTimeIntervalNeeded = true;
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of "
                        + parameter.CalcultionBase.ToString()
                        + " for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Same steps as BuildPinstMaxParameter, including the channel and nominal lookup, with two
        /// differences: the flicker collection is initiated with true as its third argument, and no
        /// time interval flag is raised.
        /// </summary>
        private static void BuildPSTParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            // Channel resolution follows the same two paths as in BuildPinstMaxParameter, with the
            // same precondition that the channel has a configuration entry.
            ChannelSignalIdentifiear chSignalID = signalID as ChannelSignalIdentifiear;
            Tuple<uint, Guid> channel;
            if (chSignalID != null)
            {
                channel = chSignalID.Channel;
            }
            else
            {
                NetFeedSignalIdentifier netFeedSignalID = signalID as NetFeedSignalIdentifier;
                dataObject.NetFeedToChannels.TryGetValue(netFeedSignalID, out channel);
            }
            ConfigurationsOfChannel channeCfg = null;

            dataObject.ChannelsConfigurations.TryGetValue(channel, out channeCfg);
            double nominalValue = channeCfg.Nominal;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.Agg10Min:
                    //into the SignalCycle parameter is calculated
                    calculateParametersCollections
                        .SimpleVirtualParameters[signalID].DoFlicker = true;

                    calculateParametersCollections
                        .SimpleVirtualParameters[signalID]
                            .NumberOfSamplesInWaveformForFlicker = 128;

                    // The only argument that differs from the PinstMax call is the boolean, true
                    // here.
                    CalculatedBaseSignalCollection collectionPinstMax
                            = signalCollection.SignalsCycle.InitiateCalcFlicker(signalID,
                                                                    parameter.Quantity,
                                                                    true,
                                                                    dataObject.FreqNominalEnum,
                                                                    nominalValue
                                                                    );

                    // The stored result is the FlickerData property, as for PinstMax; the two
                    // builders differ only in the boolean passed to InitiateCalcFlicker.
                    tempCalculatedParameters.Add(parameter, collectionPinstMax.FlickerData);
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of "
                        + parameter.CalcultionBase.ToString()
                        + " for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Time stamps for a signal. The base decides which collection starts the time calculation
        /// and which interval flag is raised.
        /// </summary>
        private static void BuildTimeParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            // This builder needs no data object, so only three values are unpacked.
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;

            switch (parameter.CalcultionBase)
            {
                // BHCYC and BCYC make the identical InitiateTimeCalc call on the signal-cycle
                // collection; they differ only in the interval flag raised.
                case CalculationBase.BHCYC:
                    isHalfCycleTimeIntervalNeeded = true;

                    CalculatedBaseSignalCollection collectionTimeHalfCycles = signalCollection.SignalsCycle.InitiateTimeCalc(signalID);

                    tempCalculatedParameters.Add(parameter, collectionTimeHalfCycles.TimeCalc);
                    break;
                case CalculationBase.BCYC:
                    isCBCTimeIntervalNeeded = true;

                    CalculatedBaseSignalCollection collectionTimeCBC = signalCollection.SignalsCycle.InitiateTimeCalc(signalID);

                    tempCalculatedParameters.Add(parameter, collectionTimeCBC.TimeCalc);
                    break;
                // The 10-cycle group collection and the 3-second aggregation share one path
                // through the group collection: both raise the group interval flag and store the
                // group TimeCalc.
                case CalculationBase.SignalGroupCollection:
                case CalculationBase.Agg3Sec:
                    isGroupTimeIntervalNeeded = true;

                    CalculatedBaseSignalCollection collectionTimeGroupCollection = groupCollection.InitiateCalculatedDataTime(signalID);

                    tempCalculatedParameters.Add(parameter, collectionTimeGroupCollection.TimeCalc);
                    break;
                // Agg10Min, like any other base not listed, is rejected for time.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of "
                        + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Incoming active energy for a net feed signal; BCYC and TimeRangeFullConsolidation take
        /// the same path.
        /// </summary>
        private static void BuildActiveEnergyInParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BCYC:
                case CalculationBase.TimeRangeFullConsolidation:
                    // Precondition: the signal must be a NetFeedSignalIdentifier, because for any
                    // other type the as cast yields null and reading Phase throws
                    // NullReferenceException. UP123 selects the three-phase power settings; any
                    // other phase selects the single-phase ones.
                    if ((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // The three-phase branch only sets DoActivePower; it does not touch DC
                        // inclusion.
                        calculateParametersCollections
                        .PowerTripleParameters[signalID]
                        .DoActivePower = true;

                        CalculatedBaseSignalCollection collectionActiveEnergyInTriple
                           = signalCollection.SignalsCycle.InitiateCalcActiveEnergyInTriple(signalID,
                                                                       sumNumberCycles,
                                                                       parameter.Quantity,
                                                                       parameter.AvgType);

                        tempCalculatedParameters.Add(parameter, collectionActiveEnergyInTriple.ActiveEnergyInCalculationTriple);
                    }
                    else
                    {
                        // The single-phase branch assigns IncludeDCInRMS straight from the
                        // container, so it can turn DC inclusion off as well as on, unlike the
                        // peak builder.
                        calculateParametersCollections
                        .PowerSingleParameters[signalID]
                        .IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;

                        calculateParametersCollections
                        .PowerSingleParameters[signalID]
                        .DoActivePower = true;

                        // The single-phase collection uses the same cycle count, quantity and
                        // averaging type as the three-phase one; only the initiation method and
                        // the result property differ.
                        CalculatedBaseSignalCollection collectionActiveEnergyIn
                            = signalCollection.SignalsCycle.InitiateCalcActiveEnergyIn(signalID,
                                                                        sumNumberCycles,
                                                                        parameter.Quantity,
                                                                        parameter.AvgType);

                        tempCalculatedParameters.Add(parameter, collectionActiveEnergyIn.ActiveEnergyInCalculation);
                    }
                    // The cycle-by-cycle interval flag is raised after either phase branch, for
                    // both accepted bases.
                    isCBCTimeIntervalNeeded = true;
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of "
                        + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Mirror of BuildActiveEnergyInParameter for outgoing energy; only the initiation methods
        /// and the stored result properties differ.
        /// </summary>
        private static void BuildActiveEnergyOutParameter(BuildParameterFunctionContainer functionParametersContainer
            , ref CalculatedParametersCollections calculateParametersCollections
            , ref SignalCollection signalCollection
            , ref SignalGroupsCollection groupCollection
            , int sumNumberCycles//number cycle to calculate first group
            , bool isExistsLastCycleFromPrevDataObject
            , ref bool isCycleWaveformTimeIntervalNeeded
            , ref bool isCBCTimeIntervalNeeded
            , ref bool isGroupTimeIntervalNeeded
            , ref bool isGroupWaveformTimeIntervalNeeded
            , ref bool isHalfCycleTimeIntervalNeeded
            , ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BCYC:
                case CalculationBase.TimeRangeFullConsolidation:
                    // Same NetFeedSignalIdentifier precondition and UP123 split as for incoming
                    // energy. Both directions raise the same DoActivePower switch on the same
                    // settings entry.
                    if ((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections
                        .PowerTripleParameters[signalID]
                        .DoActivePower = true;

                        CalculatedBaseSignalCollection collectionActiveEnergyOutTriple
                           = signalCollection.SignalsCycle.InitiateCalcActiveEnergyOutTriple(signalID,
                                                                       sumNumberCycles,
                                                                       parameter.Quantity,
                                                                       parameter.AvgType);

                        tempCalculatedParameters.Add(parameter, collectionActiveEnergyOutTriple.ActiveEnergyOutCalculationTriple);
                    }
                    else
                    {
                        // As in the incoming case, DC inclusion is copied from the container. If
                        // In and Out are built for one signal, whichever runs last decides the
                        // value.
                        calculateParametersCollections
                            .PowerSingleParameters[signalID]
                            .IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;

                        calculateParametersCollections
                            .PowerSingleParameters[signalID]
                            .DoActivePower = true;

                        CalculatedBaseSignalCollection collectionActiveEnergyOut
                            = signalCollection.SignalsCycle.InitiateCalcActiveEnergyOut(signalID,
                                                                        sumNumberCycles,
                                                                        parameter.Quantity,
                                                                        parameter.AvgType);

                        // The outgoing result is stored under its own parameter key, so In and Out
                        // for one signal can coexist in the temporary dictionary.
                        tempCalculatedParameters.Add(parameter, collectionActiveEnergyOut.ActiveEnergyOutCalculation);
                    }
                    // Raised for both phase branches, exactly as in the incoming-energy builder.
                    isCBCTimeIntervalNeeded = true;
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of "
                        + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        } 
        #endregion TimeCalculation
    }
}
