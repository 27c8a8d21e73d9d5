/*
 * Builds calculation objects for waveform fundamental, waveform harmonics, half-cycle waveform
 * statistics, frequency, frequency-by-phase and harmonic RMS parameters, with one builder per
 * parameter kind and all builders sharing one signature. Each builder takes the parameter, signal
 * ID, temporary result map and data object out of the container. It then switches on a Do... flag
 * in the per-signal (or shared frequency) settings, asks the signal cycle collection or the group
 * collection to initiate a calculation, and maps the parameter to the result object that
 * calculation exposes. Builders report which time intervals the caller must prepare by setting ref
 * flags, which this code only ever sets to true. An unsupported calculation base ends in
 * NotSupportedException, except in the cycle statistics builder, which checks no base.
 */
using System;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {

        /// <summary>
        /// Accepts any of eight calculation bases, and all of them take the same path: the signal's
        /// simple virtual settings are switched to compute the waveform fundamental, a fundamental
        /// calculation is initiated on the signal cycle collection, and its result object is mapped
        /// to the parameter.
        /// </summary>
        private static void BuildWaveformFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            // This base list is identical to the one in the harmonics builder; a base outside it
            // falls through to the exception below.
            if ((parameter.CalcultionBase == CalculationBase.SignalFFT) ||
                (parameter.CalcultionBase == CalculationBase.SingleHRMS) ||
                (parameter.CalcultionBase == CalculationBase.AllHRMS) ||
                (parameter.CalcultionBase == CalculationBase.PhaseBased) ||
                (parameter.CalcultionBase == CalculationBase.SignalBaseFFT) ||
                (parameter.CalcultionBase == CalculationBase.GroupList) ||
                (parameter.CalcultionBase == CalculationBase.BCYC) ||
                (parameter.CalcultionBase == CalculationBase.CycleWaveform)
            )
            {
                // The per-signal settings are looked up by signal ID, and the waveform sample
                // count comes from the data object's per-cycle sample count rather than a fixed
                // value.
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoWaveformFundamental = true;
                calculateParametersCollections.SimpleVirtualParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                // The object returned by the initiation call is kept only to reach its fundamental
                // result, which becomes the parameter's calculated value in the temporary map.
                var calc = signalCollection.SignalsCycle.InitiateCalcWaveformFundamental(signalID);
                tempCalculatedParameters.Add(parameter, calc.WaveFundamentalformCalculation);

                // Waveform results are tied to the cycle waveform interval, so the caller is told
                // to prepare it; the return keeps control from reaching the throw.
                isCycleWaveformTimeIntervalNeeded = true;
                return;
            }

            // The message names the rejected calculation base and the parameter's group, so a
            // failing configuration can be traced from the exception text alone.
            throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
        }

        /// <summary>
        /// Mirrors the fundamental builder exactly except for the flag it raises and the
        /// calculation it initiates. With both kinds configured on one signal, both flags end up
        /// set and both write the same per-cycle sample count.
        /// </summary>
        private static void BuildWaveformHarmonicsParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            if ((parameter.CalcultionBase == CalculationBase.SignalFFT) ||
                (parameter.CalcultionBase == CalculationBase.SingleHRMS) ||
                (parameter.CalcultionBase == CalculationBase.AllHRMS) ||
                (parameter.CalcultionBase == CalculationBase.PhaseBased) ||
                (parameter.CalcultionBase == CalculationBase.SignalBaseFFT) ||
                (parameter.CalcultionBase == CalculationBase.GroupList) ||
                (parameter.CalcultionBase == CalculationBase.BCYC) ||
                (parameter.CalcultionBase == CalculationBase.CycleWaveform)
            )
            {
                // Marks the signal for harmonics computation in its simple virtual settings; the
                // fundamental flag is left untouched.
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoWaveformHarmonics = true;
                calculateParametersCollections.SimpleVirtualParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                // The harmonics calculation is initiated on the signal cycle collection, and its
                // harmonics result object is what the parameter maps to.
                var calc = signalCollection.SignalsCycle.InitiateCalcWaveformHarmonics(signalID);
                tempCalculatedParameters.Add(parameter, calc.WaveformHarmonicsCalculation);

                // Like the fundamental case, this needs the cycle waveform interval and returns
                // before the throw.
                isCycleWaveformTimeIntervalNeeded = true;
                return;
            }

            throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
        }

        /// <summary>
        /// Sets up half-cycle waveform statistics for one channel, with no check of the calculation
        /// base. It turns on half-cycle wave sync for the signal, looks up the channel's
        /// configuration to get its nominal value, and initiates the statistics calculation with
        /// that nominal. No time-interval flag is set here.
        /// </summary>
        private static void BuildWafeformCycleStatisticsParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            if (isExistsLastCycleFromPrevDataObject)
                sumNumberCycles++;

            // These settings live in the half-cycle single parameters, not the simple virtual ones
            // used by the waveform builders.
            calculateParametersCollections.HalfCycleSingleParameters[signalID].DoHalfCycleWaveSync = true;
            // The sample count here is the fixed value 1024, unlike the other builders, which copy
            // the data object's per-cycle sample count.
            calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = 1024;

            ConfigurationsOfChannel currChannelNominal;
            // The configuration key pairs the channel number with the data object's current
            // component ID. Because the parameter is cast with as, it must be a
            // ChannelMeasurementParameter; otherwise the cast yields null and reading
            // ChannelNumber throws NullReferenceException.
            var channelTuple = new Tuple<uint, Guid>((parameter as ChannelMeasurementParameter).ChannelNumber, dataObject.CurrComponentID);
            // On a miss, TryGetValue leaves the out variable at its default value and returns
            // false.
            var dictExists = dataObject.ChannelsConfigurations.TryGetValue(channelTuple, out currChannelNominal);

            var nominal = currChannelNominal.Nominal;

            // The channel nominal is handed to the initiation together with the signal ID, and the
            // statistics result object is mapped to the parameter.
            var calc = signalCollection.SignalsCycle.InitiateCalcHalfCycleWaveformCycleStatistics(signalID, nominal);
            tempCalculatedParameters.Add(parameter, calc.HalfCycleWaveformCycleStatisticsCalculation);
        }

        /// <summary>
        /// Supports two calculation bases. BCYC builds a per-cycle frequency calculation, and
        /// Agg10SecArray builds a 10-second aggregation. Both set the same frequency flag, and only
        /// BCYC asks for the CBC interval.
        /// </summary>
        private static void BuildFrequencyParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BCYC:
                    {
                        // Only the BCYC path raises the CBC interval flag.
                        isCBCTimeIntervalNeeded = true;
                        // The frequency settings are a single shared entry rather than one indexed
                        // by signal ID, so any frequency parameter switches frequency computation
                        // on for all of them.
                        var freqParameters = calculateParametersCollections.FreqParameters;
                        freqParameters.Value.DoFrequency = true;
                        // The cycle count, quantity and averaging type are passed through
                        // unchanged, so the caller's cycle count sets the calculation's span.
                        var calc = signalCollection.SignalsCycle.InitiateCalcFrequency(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calc.FrequencyCalculation);
                        break;
                    }
                case CalculationBase.Agg10SecArray:
                    {
                        // The aggregation path raises the same shared frequency flag but sets no
                        // interval flag.
                        var freqParameters = calculateParametersCollections.FreqParameters;
                        freqParameters.Value.DoFrequency = true;
                        // A 10-second frequency aggregation is initiated, and the parameter maps
                        // to its 10-second average result rather than a per-cycle frequency.
                        var calc = signalCollection.SignalsCycle.InitiateAggregation10SecFrequency(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calc.CalculatedDataFrequency10SecAvg);
                        break;
                    }
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Only the HalfCycleArray base is accepted. It raises the per-signal frequency-by-phase
        /// flag in the half-cycle settings, initiates the calculation on the signal cycle
        /// collection and asks for the CBC interval; every other base throws.
        /// </summary>
        private static void BuildFrequencyByPhaseParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {

            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.HalfCycleArray:
                    {
                        // Although the settings used are half-cycle ones, the interval requested
                        // is the CBC one, not the half-cycle one.
                        isCBCTimeIntervalNeeded = true;
                        calculateParametersCollections.HalfCycleSingleParameters[signalID].DoFrequencyByPhase = true;
                        // The cycle count here is not adjusted for a cycle carried over from the
                        // previous data object, unlike the half-cycle HRMS path.
                        var calc = signalCollection.SignalsCycle.InitiateCalcFrequencyByPhase(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calc.CalculatedDataFrequencyPhase);
                        break;
                    }

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Builds harmonic RMS parameters on the group collection for three bases: Group, 3-second
        /// aggregation and 10-minute aggregation. In each base, a harmonic number of -1 selects the
        /// all-harmonics calculation, and any other number selects the single-harmonic one. Only
        /// the Group base consults the data object's pre-initialised set and raises an interval
        /// flag.
        /// </summary>
        private static void BuildHRMSParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {

            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.Group:
                    {
                        // If this parameter is marked as initialised before calculations, the case
                        // does nothing: no flag, no calculation, no map entry, no interval.
                        if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                        {
                            calculateParametersCollections.ClassAParametersPerSignal[signalID].DoHRMS = true;
                            // Example: HarmonicNum 5 initiates a single-harmonic sub-group
                            // calculation for harmonic 5 and maps the parameter to that harmonic's
                            // result, while -1 maps it to the all-harmonics result.
                            int RequiredHarmonicNumber = parameter.HarmonicNum.Value;
                            if (RequiredHarmonicNumber != -1)
                            {
                                var calc = groupCollection.InitiateCalculatedDataSingleHRMS_SubGroup(signalID, sumNumberCycles, parameter.Quantity, RequiredHarmonicNumber, parameter.AvgType);
                                tempCalculatedParameters.Add(parameter, calc.SingleHRMSSubGroupCalculation(RequiredHarmonicNumber));
                            }
                            else
                            {
                                var calc = groupCollection.InitiateCalculatedDataAllHRMS_SubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                                tempCalculatedParameters.Add(parameter, calc.CalculatedDataHRMSAllSubGroup);
                            }

                            // The group interval is requested only when a calculation was actually
                            // built in this case.
                            isGroupTimeIntervalNeeded = true;
                        }
                        break;
                    }
                case CalculationBase.Agg3SecArray:
                    {
                        // Unlike the Group case, the aggregation cases skip the pre-initialisation
                        // check and set no interval flag, but they still set the per-signal HRMS
                        // flag.
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoHRMS = true;
                        int RequiredHarmonicNumber = parameter.HarmonicNum.Value;
                        if (RequiredHarmonicNumber != -1)
                        {
                            // The harmonic number is passed both to the initiation and to the
                            // accessor, so the mapped result is the one for that harmonic.
                            SignalAggregation calc = groupCollection.InitiateAggregation3SecHRMSSingleSubGroup(signalID, sumNumberCycles, parameter.Quantity, RequiredHarmonicNumber, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calc.CalculatedDataSubGroupHRMS3SecAggregation(RequiredHarmonicNumber));
                        }
                        else
                        {
                            SignalAggregation calc = groupCollection.InitiateAggregation3SecHRMSAllSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calc.CalculatedDataSubGroupAllHRMS3SecAggregation);
                        }
                        break;
                    }
                case CalculationBase.Agg10MinArray:
                    {
                        // Same shape as the 3-second case, but it initiates 10-minute sub-group
                        // aggregations and maps to their 10-minute results.
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoHRMS = true;
                        int RequiredHarmonicNumber = parameter.HarmonicNum.Value;
                        if (RequiredHarmonicNumber != -1)
                        {
                            SignalAggregation calc = groupCollection.InitiateAggregation10MinHRMSSingleSubGroup(signalID, sumNumberCycles, parameter.Quantity, RequiredHarmonicNumber, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calc.CalculatedDataSubGroupHRMS10MinAggregation(RequiredHarmonicNumber));
                        }
                        else
                        {
                            SignalAggregation calc = groupCollection.InitiateAggregation10MinHRMSAllSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calc.CalculatedDataSubGroupAllHRMS10MinAggregation);
                        }
                        break;
                    }

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Handles harmonic RMS in two forms. HalfCycleArray counts the span in half cycles and
        /// uses half-cycle settings. BCYC counts whole cycles, uses the simple virtual settings and
        /// asks for the CBC interval. In both, a harmonic number of -1 selects all harmonics.
        /// </summary>
        private static void BuildHRMSINCYCParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.HalfCycleArray:
                    {
                        // The increment only changes the local copy, because the cycle count is
                        // passed by value.
                        if (isExistsLastCycleFromPrevDataObject)
                            sumNumberCycles++;

                        // The count is converted to half cycles as 2n - 1. For example, 10 cycles
                        // plus a carried-over cycle gives 11, and then 21 half cycles; without the
                        // carried cycle it gives 19, and 0 cycles gives -1.
                        int sumNumberCyclesInHalfCycleForm = 2 * sumNumberCycles - 1;

                        calculateParametersCollections.HalfCycleSingleParameters[signalID].DoHalfCycleHRMS = true;

                        int RequiredHarmonicNumber = parameter.HarmonicNum.Value;
                        if (RequiredHarmonicNumber != -1)
                        {
                            // Both branches set the same sample count from the data object before
                            // initiating the single or all-harmonics half-cycle calculation.
                            calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                            var calc = signalCollection.SignalsCycle.InitiateCalcHalfCycleSingleHRMS(signalID, sumNumberCyclesInHalfCycleForm, parameter.Quantity, RequiredHarmonicNumber, parameter.AvgType);
                            // The single-harmonic result is selected by the same harmonic number
                            // that was passed to the initiation.
                            tempCalculatedParameters.Add(parameter, calc.SingleHalfCycleHRMSCalculation(RequiredHarmonicNumber));
                        }
                        else
                        {
                            calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                            var calc = signalCollection.SignalsCycle.InitiateCalcHalfCycleAllHRMS(signalID, sumNumberCyclesInHalfCycleForm, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calc.CalculatedDataHalfCycleHRMSAll);
                        }

                        // The half-cycle form needs the half-cycle interval, which this case alone
                        // raises.
                        isHalfCycleTimeIntervalNeeded = true;
                        break;
                    }
                case CalculationBase.BCYC:
                    {
                        // The BCYC form sets HRMS in the simple virtual settings and uses the raw
                        // cycle count, with no carry-over adjustment or half-cycle conversion.
                        calculateParametersCollections.SimpleVirtualParameters[signalID].DoHRMS = true;
                        int RequiredHarmonicNumber = parameter.HarmonicNum.Value;
                        if (RequiredHarmonicNumber != -1)
                        {
                            var calc = signalCollection.SignalsCycle.InitiateCalcSingleHRMS(signalID, sumNumberCycles, parameter.Quantity, RequiredHarmonicNumber, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calc.SingleHRMSCalculation(RequiredHarmonicNumber));
                        }
                        else
                        {
                            var calc = signalCollection.SignalsCycle.InitiateCalcAllHRMS(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calc.CalculatedDataHRMSAll);
                        }

                        // Cycle-by-cycle HRMS asks for the CBC interval instead of the half-cycle
                        // one.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }



        }

        /// <summary>
        /// Builds group-level harmonic RMS, accepting only the Group base. It follows the same
        /// pattern as the Group case of the HRMS builder, but raises DoHRMSG and initiates group
        /// calculations instead of sub-group ones. A harmonic number of -1 again selects all
        /// harmonics.
        /// </summary>
        private static void BuildHRMSGParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.Group:
                    {
                        // When the data object marks this parameter as initialised before
                        // calculations, nothing is built, and the group interval flag is left as
                        // it was.
                        if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                        {
                            calculateParametersCollections.ClassAParametersPerSignal[signalID].DoHRMSG = true;
                            int RequiredHarmonicNumber = parameter.HarmonicNum.Value;
                            if (RequiredHarmonicNumber != -1)
                            {
                                // The group collection receives the signal ID, cycle count,
                                // quantity, harmonic number and averaging type, and the parameter
                                // maps to that harmonic's group result.
                                var calc = groupCollection.InitiateCalculatedDataSingleHRMS_Group(signalID, sumNumberCycles, parameter.Quantity, RequiredHarmonicNumber, parameter.AvgType);
                                tempCalculatedParameters.Add(parameter, calc.SingleHRMSGroupCalculation(RequiredHarmonicNumber));
                            }
                            else
                            {
                                var calc = groupCollection.InitiateCalculatedDataAllHRMS_Group(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                                tempCalculatedParameters.Add(parameter, calc.CalculatedDataHRMSGroupAll);
                            }
                            

                            // The group interval is requested only after one of the two group
                            // calculations has been initiated.
                            isGroupTimeIntervalNeeded = true;
                        }

                        break;
                    }

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }
    }
}
