/*
 * Registers power-related calculated parameters for one signal: active power of harmonics only,
 * active power per harmonic order or of all harmonics, total reactive power, reactive power of the
 * fundamental, and reactive power of harmonics only. Each builder reads the parameter, signal,
 * temporary result dictionary and data object from the container, then switches on the parameter's
 * calculation base: BHCYC builds a half-cycle calculation and BCYC a cycle-by-cycle one. On each
 * path it turns on a flag in the signal's entry in CalculatedParametersCollections, has
 * SignalsCycle initiate the calculation, and stores the resulting ICalculatedData under the
 * parameter. Ref flags tell the caller which time intervals to produce, and any other calculation
 * base throws NotSupportedException.
 */
using System;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        #region Calculated Parameter building Functions
        /// <summary>
        /// Registers active power of harmonics only. The signal's phase chooses between the
        /// combined three-phase calculation and the per-phase one. The chosen path enables the
        /// quantity in the signal's power parameter set, starts the calculation through
        /// SignalsCycle, and stores the returned data under the parameter. sumNumberCycles is
        /// passed by value, so the half-cycle adjustment below changes only the local copy and
        /// never the caller's count.
        /// </summary>
        private static void BuildActivePowerHarmonicsOnlyParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, 
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            // These locals are read from the container once, so every branch works on the same
            // parameter, signal, result dictionary and data object.
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signal = functionParametersContainer.SignalID;
            System.Collections.Generic.Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
               functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            // Only half-cycle (BHCYC) and cycle-by-cycle (BCYC) bases are handled. Any other base
            // falls to the default branch and throws.
            switch (parameter.CalcultionBase)
            {
                
                case CalculationBase.BHCYC:
                    {
                        // When a cycle from the previous data object exists, it is added to the
                        // count, so the half-cycle window spans one more cycle.
                        if (isExistsLastCycleFromPrevDataObject)
                        { sumNumberCycles++; }
                        // Half-cycles are twice the cycles minus one. For example, 10 cycles give
                        // 19 half-cycles, or 21 when a carried-over cycle has raised the count to
                        // 11.
                        int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                        // Raised before the phase check, so half-cycle time intervals are
                        // requested on both the three-phase and the per-phase path.
                        isHalfCycleTimeIntervalNeeded = true;
                        // The as-cast needs the signal to be a NetFeedSignalIdentifier: a signal
                        // of another type yields null, and reading Phase then throws. A_B_C
                        // selects the triple calculation; every other phase uses the single-phase
                        // one.
                        if ((signal as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.HalfCyclePowerTripleParameters[signal].DoActivePowerHarmonics = true;
                            // The half-cycle power pass takes its samples per cycle from the data
                            // object. The value is rewritten each time a parameter is built for
                            // this signal.
                            calculateParametersCollections.HalfCyclePowerTripleParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                            CalculatedBaseSignalCollection sc_ActivePowerHarmonicsCalculationTriple = signalCollection.SignalsCycle.InitiateCalcHalfCycleActivePowerHarmonicsTriple(signal, sumNumberHalfCycles,
                                parameter.Quantity, parameter.AvgType);
                            // Dictionary.Add throws if the parameter is already a key, so a given
                            // parameter can be built only once into the same temporary dictionary.
                            tempCalculatedParameters.Add(parameter, sc_ActivePowerHarmonicsCalculationTriple.ActivePowerHarmonicsCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.HalfCyclePowerParameters[signal].DoActivePowerHarmonics = true;
                            calculateParametersCollections.HalfCyclePowerParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                            // Only the single-phase half-cycle set receives the DC-in-RMS setting.
                            // The three-phase branch above leaves it untouched.
                            calculateParametersCollections.HalfCyclePowerParameters[signal].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                            CalculatedBaseSignalCollection sc_ActivePowerHarmonicsCalculation = signalCollection.SignalsCycle.InitiateCalcHalfCycleActivePowerHarmonics(signal, sumNumberHalfCycles,
                                parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, sc_ActivePowerHarmonicsCalculation.ActivePowerHarmonicsCalculation);
                        }
                        break;
                    }
                // The cycle-by-cycle path uses sumNumberCycles as received. The carried-over cycle
                // is counted only for half-cycle windows.
                case CalculationBase.BCYC:
                    {
                        // Same cast precondition as the half-cycle branch: a signal that is not a
                        // NetFeedSignalIdentifier makes the Phase read throw.
                        if ((signal as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            // Cycle-by-cycle sets get only the enable flag here. No sample count
                            // or DC setting is written on this path.
                            calculateParametersCollections.PowerTripleParameters[signal].DoActivePowerHarmonics = true;
                            CalculatedBaseSignalCollection sc_ActivePowerHarmonicsCalculationTriple = signalCollection.SignalsCycle.InitiateCalcActivePowerHarmonicsTriple(signal, sumNumberCycles,
                                parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, sc_ActivePowerHarmonicsCalculationTriple.ActivePowerHarmonicsCalculationTriple);

                        }
                        else
                        {
                            calculateParametersCollections.PowerSingleParameters[signal].DoActivePowerHarmonics = true;
                            CalculatedBaseSignalCollection curCalcSignalByPhase = signalCollection.SignalsCycle.InitiateCalcActivePowerHarmonics(signal, sumNumberCycles,
                                parameter.Quantity, parameter.AvgType);
                            // The calculated-data object is taken from the collection that the
                            // initiate call returned and is stored under the parameter for the
                            // caller to collect.
                            tempCalculatedParameters.Add(parameter, curCalcSignalByPhase.ActivePowerHarmonicsCalculation);
                        }


                        // Requests cycle-by-cycle time intervals for this data object once either
                        // phase path has registered its calculation.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                default:
                    {
                        // The message names both the calculation base and the parameter group,
                        // which identifies the unsupported combination.
                        throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
                    }
            }
        }
        /// <summary>
        /// Registers active power of harmonics, either for one harmonic order or for all harmonics,
        /// as chosen by the parameter's HarmonicNum. The half-cycle path does not check the phase
        /// and always uses the single-phase half-cycle set. The cycle-by-cycle path works only with
        /// per-phase signals.
        /// </summary>
        private static void BuildHarmonicsActivePowerParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, 
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signal = functionParametersContainer.SignalID;
            System.Collections.Generic.Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
               functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                
                case CalculationBase.BHCYC:
                    {

                        // As in the other builders, a carried-over cycle lengthens only the
                        // half-cycle window, and only in this method's local copy of the count.
                        if (isExistsLastCycleFromPrevDataObject)
                        { sumNumberCycles++; }
                        // Example: 4 cycles with a carried-over cycle become 5, giving 9
                        // half-cycles.
                        int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                        isHalfCycleTimeIntervalNeeded = true;
                        // This one flag on the half-cycle set covers both the single-harmonic and
                        // the all-harmonics branch below.
                        calculateParametersCollections.HalfCyclePowerParameters[signal].DoHarmonicsActivePower = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                        // HarmonicNum is nullable. Reading Value throws InvalidOperationException
                        // when it is empty, so the parameter must carry a harmonic number.
                        int harmonicOrder = parameter.HarmonicNum.Value;
                        // A value of -1 selects the all-harmonics calculation. Any other value,
                        // for example 5, registers only that harmonic order.
                        if (harmonicOrder != -1)
                        {
                            CalculatedBaseSignalCollection cur_SingleHarmActivePower = signalCollection.SignalsCycle.InitiateCalcHalfCycleSingleHarmonicActivePower(signal,
                                sumNumberHalfCycles, parameter.Quantity, harmonicOrder, parameter.AvgType);
                            // The calculated data is looked up in the returned collection by
                            // harmonic order. It must use the same order that was passed to the
                            // initiate call.
                            tempCalculatedParameters.Add(parameter, cur_SingleHarmActivePower.SingaleHarmonicsActivePowerCalculation(harmonicOrder));
                        }
                        else
                        {
                            CalculatedBaseSignalCollection cur_SingleSegHarmonicsActivePower = signalCollection.SignalsCycle.InitiateCalcHalfCycleAllHarmonicsActivePowerData(signal,
                                sumNumberHalfCycles, parameter.Quantity, parameter.AvgType);
                            // The all-harmonics result is one calculated-data object covering
                            // every harmonic, stored under the single parameter.
                            tempCalculatedParameters.Add(parameter, cur_SingleSegHarmonicsActivePower.CalculatedDataActivePowerAllHarmonics);
                        }
                        break;
                    }
                case CalculationBase.BCYC:
                    {
                        // Per-phase signals register a calculation here. The as-cast still needs a
                        // NetFeedSignalIdentifier, or reading Phase throws.
                        if ((signal as NetFeedSignalIdentifier).Phase != PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.PowerSingleParameters[signal].DoHarmonicsActivePower = true;
                            // Same rule as the half-cycle path: HarmonicNum must have a value, and
                            // -1 means all harmonics.
                            int harmonicOrder = parameter.HarmonicNum.Value;
                            if (harmonicOrder != -1)
                            {
                                CalculatedBaseSignalCollection curCalcWS_Voltage = signalCollection.SignalsCycle.InitiateCalcSingleHarmonicsActivePower(
                                    signal, sumNumberCycles, parameter.Quantity, harmonicOrder, parameter.AvgType);

                                // As on the half-cycle path, the single-harmonic result is read
                                // back by the same harmonic order passed to the initiate call.
                                tempCalculatedParameters.Add(parameter, curCalcWS_Voltage.SingaleHarmonicsActivePowerCalculation(harmonicOrder));
                            }
                            else
                            {
                                CalculatedBaseSignalCollection curCalcWS_Voltage = signalCollection.SignalsCycle.InitiateCalcAllHarmonicsActivePowerData(
                                    signal, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                                tempCalculatedParameters.Add(parameter, curCalcWS_Voltage.CalculatedDataActivePowerAllHarmonics);
                            }
                        }

                        // The cycle-by-cycle time interval request is made for every signal that
                        // reaches this case, regardless of phase.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
                    }
            }
        }
        /// <summary>
        /// Registers total reactive power. It follows the same half-cycle and cycle-by-cycle split
        /// as the active-power-harmonics builder. The cycle-by-cycle branch checks the cast result,
        /// so any signal that is not a NetFeedSignalIdentifier takes the single-phase path instead
        /// of throwing.
        /// </summary>
        private static void BuildReactivePowerParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, 
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signal = functionParametersContainer.SignalID;
            System.Collections.Generic.Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
               functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                
                case CalculationBase.BHCYC:
                    {
                        if (isExistsLastCycleFromPrevDataObject)
                        { sumNumberCycles++; }
                        // Example: 3 cycles with no carried-over cycle give 5 half-cycles for the
                        // reactive power window.
                        int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                        isHalfCycleTimeIntervalNeeded = true;
                        // Here the half-cycle branch uses the cast without a null check, unlike
                        // the cycle-by-cycle branch below.
                        if ((signal as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.HalfCyclePowerTripleParameters[signal].DoReactivePower = true;
                            calculateParametersCollections.HalfCyclePowerTripleParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                            CalculatedBaseSignalCollection sc_ReactivePowerCalculationTriple = signalCollection.SignalsCycle.InitiateCalcHalfCycleReactivePowerTriple(signal, sumNumberHalfCycles,
                                parameter.Quantity, parameter.AvgType);
                            // The triple calculation is stored under the parameter, so the
                            // three-phase result is looked up by that key.
                            tempCalculatedParameters.Add(parameter, sc_ReactivePowerCalculationTriple.ReactivePowerCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.HalfCyclePowerParameters[signal].DoReactivePower = true;
                            calculateParametersCollections.HalfCyclePowerParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                            // The DC-in-RMS setting goes only to the per-phase half-cycle set,
                            // copied from the container.
                            calculateParametersCollections.HalfCyclePowerParameters[signal].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                            CalculatedBaseSignalCollection sc_ReactivePowerCalculation = signalCollection.SignalsCycle.InitiateCalcHalfCycleReactivePower(signal, sumNumberHalfCycles,
                                parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, sc_ReactivePowerCalculation.ReactivePowerCalculation);
                        }
                        break;
                    }
                case CalculationBase.BCYC:
                    {
                        // The signal is cast once and the result is reused for both the null check
                        // and the phase test.
                        FENROBEX.Server.MathProcessor.Data.NetFeedSignalIdentifier netFeedSignal = signal as FENROBEX.Server.MathProcessor.Data.NetFeedSignalIdentifier;
                        // Both conditions must hold to take the three-phase path. Null or any
                        // non-A_B_C phase selects the single-phase set.
                        if (netFeedSignal != null && netFeedSignal.Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.PowerTripleParameters[signal].DoReactivePower = true;
                            CalculatedBaseSignalCollection curCalc = signalCollection.SignalsCycle.InitiateCalcReactivePowerTriple(signal, sumNumberCycles,
                                parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, curCalc.ReactivePowerCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.PowerSingleParameters[signal].DoReactivePower = true;
                            CalculatedBaseSignalCollection curCalc = signalCollection.SignalsCycle.InitiateCalcReactivePower(signal, sumNumberCycles,
                                parameter.Quantity, parameter.AvgType);
                            // Adding a parameter that is already in the dictionary throws, so each
                            // reactive power parameter is registered once per build.
                            tempCalculatedParameters.Add(parameter, curCalc.ReactivePowerCalculation);
                        }


                        // Cycle-by-cycle time intervals are requested after whichever phase path
                        // registered its calculation.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                default:
                    {
                        // Same unsupported-base message as the other builders, naming the base and
                        // the parameter group.
                        throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() +
                            "for the group: " + parameter.Group.ToString());
                    }
            }
        }
        /// <summary>
        /// Registers reactive power of the fundamental component only. It mirrors the total
        /// reactive power builder, but sets DoReactivePowerFundamental and calls the fundamental
        /// initiate methods. Both phase checks here use the unchecked cast, so the signal must be a
        /// NetFeedSignalIdentifier on either base.
        /// </summary>
        private static void BuildReactivePowerFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, 
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signal = functionParametersContainer.SignalID;
            System.Collections.Generic.Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
               functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                
                case CalculationBase.BHCYC:
                    {
                        if (isExistsLastCycleFromPrevDataObject)
                        { sumNumberCycles++; }
                        // Example: 6 cycles plus a carried-over cycle make 7, giving 13
                        // half-cycles for the fundamental calculation.
                        int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                        isHalfCycleTimeIntervalNeeded = true;
                        // A_B_C uses the triple half-cycle set; every other phase uses the
                        // per-phase set, which also takes the DC setting.
                        if ((signal as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.
                                HalfCyclePowerTripleParameters[signal].DoReactivePowerFundamental = true;
                            // Samples per cycle come from the data object, as in the other
                            // half-cycle branches.
                            calculateParametersCollections.HalfCyclePowerTripleParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                            CalculatedBaseSignalCollection sc_ReactivePowerFundamentalCalculationTriple = signalCollection.SignalsCycle.
                                InitiateCalcHalfCycleReactivePowerFundamentalTriple(signal, sumNumberHalfCycles,
                                parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, sc_ReactivePowerFundamentalCalculationTriple.ReactivePowerFundamentalCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.HalfCyclePowerParameters[signal].DoReactivePowerFundamental = true;
                            calculateParametersCollections.HalfCyclePowerParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                            // Only the per-phase half-cycle set gets IncludeDCInRMS; the triple
                            // branch above does not set it.
                            calculateParametersCollections.HalfCyclePowerParameters[signal].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                            CalculatedBaseSignalCollection sc_ReactivePowerFundamentalCalculation = signalCollection.SignalsCycle.
                                InitiateCalcHalfCycleReactivePowerFundamental(signal, sumNumberHalfCycles,
                                parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, sc_ReactivePowerFundamentalCalculation.ReactivePowerFundamentalCalculation);
                        }
                        break;
                    }
                case CalculationBase.BCYC:
                    {
                        // The cast has no null check, so a signal that is not a
                        // NetFeedSignalIdentifier throws here instead of taking the single-phase
                        // path.
                        if ((signal as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.
                                PowerTripleParameters[signal].DoReactivePowerFundamental = true;
                            CalculatedBaseSignalCollection curCalc = signalCollection.SignalsCycle.
                                InitiateCalcReactivePowerFundamentalTriple(signal, sumNumberCycles,
                                parameter.Quantity, parameter.AvgType);
                            // The fundamental triple result is stored under the parameter for the
                            // caller to collect.
                            tempCalculatedParameters.Add(parameter, curCalc.ReactivePowerFundamentalCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.PowerSingleParameters[signal].DoReactivePowerFundamental = true;
                            CalculatedBaseSignalCollection curCalc = signalCollection.SignalsCycle.InitiateCalcReactivePowerFundamental(signal, sumNumberCycles,
                                parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, curCalc.ReactivePowerFundamentalCalculation);
                        }


                        // Requests cycle-by-cycle time intervals after either phase path has
                        // registered its calculation.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
                    }
            }
        }
        /// <summary>
        /// Registers reactive power of harmonics only, that is, without the fundamental. It sets
        /// DoReactivePowerHarmonics on the chosen set and uses the harmonics initiate methods. In
        /// other respects it matches the reactive power fundamental builder, including the
        /// unchecked casts on both bases.
        /// </summary>
        private static void BuildReactivePowerHarmonicsOnlyParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, 
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signal = functionParametersContainer.SignalID;
            System.Collections.Generic.Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
               functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                
                case CalculationBase.BHCYC:
                    {
                        if (isExistsLastCycleFromPrevDataObject)
                        { sumNumberCycles++; }
                        // Example: 2 cycles with a carried-over cycle become 3, giving 5
                        // half-cycles.
                        int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                        isHalfCycleTimeIntervalNeeded = true;
                        // Phase A_B_C selects the triple half-cycle set; other phases select the
                        // single-phase set.
                        if ((signal as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.HalfCyclePowerTripleParameters[signal].DoReactivePowerHarmonics = true;
                            calculateParametersCollections.HalfCyclePowerTripleParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                            CalculatedBaseSignalCollection sc_ReactivePowerHarmonicsCalculationTriple = signalCollection.SignalsCycle.InitiateCalcHalfCycleReactivePowerHarmonicsTriple(signal,
                                sumNumberHalfCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, sc_ReactivePowerHarmonicsCalculationTriple.ReactivePowerHarmonicsCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.HalfCyclePowerParameters[signal].DoReactivePowerHarmonics = true;
                            calculateParametersCollections.HalfCyclePowerParameters[signal].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                            // The DC-in-RMS choice applies only to this per-phase half-cycle set,
                            // copied from the container.
                            calculateParametersCollections.HalfCyclePowerParameters[signal].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                            CalculatedBaseSignalCollection sc_ReactivePowerHarmonicsCalculation = signalCollection.SignalsCycle.InitiateCalcHalfCycleReactivePowerHarmonics(signal,
                                sumNumberHalfCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, sc_ReactivePowerHarmonicsCalculation.ReactivePowerHarmonicsCalculation);
                        }
                        break;
                    }
                case CalculationBase.BCYC:
                    {
                        // The fully qualified type names the same NetFeedSignalIdentifier used
                        // elsewhere. A signal of another type makes the Phase read throw.
                        if ((signal as FENROBEX.Server.MathProcessor.Data.NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.A_B_C)
                        {
                            calculateParametersCollections.PowerTripleParameters[signal].DoReactivePowerHarmonics = true;
                            CalculatedBaseSignalCollection curCalc = signalCollection.SignalsCycle.InitiateCalcReactivePowerHarmonicsTriple(signal,
                                sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, curCalc.ReactivePowerHarmonicsCalculationTriple);
                        }
                        else
                        {
                            calculateParametersCollections.PowerSingleParameters[signal].DoReactivePowerHarmonics = true;
                            CalculatedBaseSignalCollection curCalc = signalCollection.SignalsCycle.InitiateCalcReactivePowerHarmonics(signal,
                                sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            // The per-phase harmonics result is stored under the parameter. A
                            // duplicate key makes Add throw.
                            tempCalculatedParameters.Add(parameter, curCalc.ReactivePowerHarmonicsCalculation);
                        }

                        // Cycle-by-cycle time intervals are requested whichever phase path ran.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                default:
                    {
                        // Unsupported calculation bases throw with the base and group in the
                        // message, as in the other builders.
                        throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() +
                            "for the group: " + parameter.Group.ToString());
                    }
            }
        }
        #endregion
    }
}
