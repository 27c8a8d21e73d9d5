/*
 * Sets up apparent power calculations for one signal of a standard measurement parameter: total,
 * fundamental, harmonics-only, and per-harmonic apparent and reactive power. Each method takes the
 * parameter, signal ID, temporary result map and data object from the container. It branches on
 * CalculationBase and turns on the matching Do flag in calculateParametersCollections. It then
 * asks signalCollection.SignalsCycle to initiate the calculation and stores the returned
 * calculation in TempCalculatedParameters under the parameter. The UP123 phase goes to the
 * triple-parameter collections and other phases to the single ones. Through the ref flags the
 * caller learns which intervals to produce: BHCYC sets isHalfCycleTimeIntervalNeeded, BCYC sets
 * isCBCTimeIntervalNeeded, and the other flags stay as passed in.
 */
using System;

using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Utils;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        
        /// <summary>
        /// Sets up the reactive power of one harmonic, or of all harmonics, for one signal. The
        /// harmonic number comes from the parameter's HarmonicNum, and the interval from its
        /// CalcultionBase. The collections are filled in place, and the interval flags tell the
        /// caller which time intervals must be produced. CalculationBase values other than BHCYC
        /// and BCYC throw NotSupportedException.
        /// </summary>
        private static void BuildHarmonicsReactivePowerParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            // These locals only alias the container's members; the calculation is stored in
            // TempCalculatedParameters at the end of each branch.
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var TempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var DataObject = functionParametersContainer.DataObject;
            switch (standardParameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    // sumNumberCycles is passed by value, so this increment for the cycle carried
                    // over from the previous data object only affects the count used in this call.
                    if (isExistsLastCycleFromPrevDataObject) { sumNumberCycles++; }
                    // The half-cycle count is twice the cycle count minus one. For example, 10
                    // cycles plus a carried-over cycle give 11, and 11 * 2 - 1 = 21; without the
                    // carried cycle, 10 gives 19.
                    int numSumNumberCycles = sumNumberCycles * 2 - 1;
                    isHalfCycleTimeIntervalNeeded = true;
                    // The half-cycle branch does not check the phase, so every signal reaching it
                    // is registered in HalfCyclePowerParameters, the single-signal collection.
                    calculateParametersCollections.HalfCyclePowerParameters[signalID].DoHarmonicsReactivePower = true;
                    // The half-cycle set-up needs the per-cycle sample count of the current data
                    // object, copied here from DataObject.
                    calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = DataObject.NumberOfSamplesForWavePerCycle;
                    
                    // -1 selects all harmonics; any other value is the single harmonic number
                    // passed on to the initiation call and to the result lookup.
                    int harmForHalfCycle = standardParameter.HarmonicNum.Value;
                    if (harmForHalfCycle != -1)
                    {
                        // The harmonic number is passed here and again to
                        // SingleHarmonicsReactivePowerCalculation, so both calls must use the same
                        // value for the stored calculation to match the one initiated.
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleSingleHarmonicReactivePower(signalID, numSumNumberCycles,
                            standardParameter.Quantity, harmForHalfCycle, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.SingleHarmonicsReactivePowerCalculation(harmForHalfCycle));
                    }
                    else
                    {
                        // With harmonic -1, the all-harmonics data is initiated and its
                        // CalculatedDataReactivePowerAllHarmonics result is stored instead of a
                        // single-harmonic calculation.
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleAllHarmonicsReactivePowerData(signalID, numSumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.CalculatedDataReactivePowerAllHarmonics);
                    }
                    break;

                case CalculationBase.BCYC:
                    // signalID must be a NetFeedSignalIdentifier; the as-cast gives null otherwise
                    // and reading Phase throws. On this base only non-UP123 signals get a
                    // calculation, and UP123 signals only set the interval flag below.
                    if ((signalID as NetFeedSignalIdentifier).Phase != PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerSingleParameters[signalID].DoHarmonicsReactivePower = true;

                        int harm = standardParameter.HarmonicNum.Value;
                        if (harm != -1)
                        {
                            // The cycle count is passed unchanged: the carry-over increment and
                            // doubling happen only in the BHCYC branch.
                            CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcSingleHarmonicsReactivePower(signalID, sumNumberCycles,
                                standardParameter.Quantity, harm, standardParameter.AvgType);
                            TempCalculatedParameters.Add(standardParameter, CalcHCCollection.SingleHarmonicsReactivePowerCalculation(harm));
                        }
                        else
                        {
                            CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcAllHarmonicsReactivePowerData(signalID, sumNumberCycles,
                                standardParameter.Quantity, standardParameter.AvgType);
                            TempCalculatedParameters.Add(standardParameter, CalcHCCollection.CalculatedDataReactivePowerAllHarmonics);
                        }
                    }
                    // This is set for every signal on this base, UP123 included, even when no
                    // calculation was registered.
                    isCBCTimeIntervalNeeded = true;
                    break;

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() + "for the group: " + standardParameter.Group.ToString());

            }
        }

        
        /// <summary>
        /// Registers the total apparent power calculation for one signal on either base. Unlike the
        /// per-harmonic builders, it reads no harmonic number and registers a calculation for UP123
        /// signals on both bases, using the triple collections for them.
        /// </summary>
        private static void BuildApparentPowerParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var TempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var DataObject = functionParametersContainer.DataObject;
            switch (standardParameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    // As in the other builders, a carried-over cycle adds one before doubling: 4
                    // cycles with the carry become 5, giving 5 * 2 - 1 = 9.
                    if (isExistsLastCycleFromPrevDataObject) { sumNumberCycles++; }
                    int numSumNumberCycles = sumNumberCycles * 2 - 1;
                    isHalfCycleTimeIntervalNeeded = true;
                    // The UP123 phase is handled as a triple of phases, with its own parameter
                    // collection and initiation method; every other phase uses the single-signal
                    // path.
                    if ((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // The triple path sets the apparent power flag and the sample count, but
                        // no DC option.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoApparentPower = true;
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform = DataObject.NumberOfSamplesForWavePerCycle;
                        // The returned collection exposes the triple result through
                        // ApparentPowerCalculationTriple, which is stored as the parameter's
                        // calculation.
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleApparentPowerTriple(signalID, numSumNumberCycles,
                                standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.ApparentPowerCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoApparentPower = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = DataObject.NumberOfSamplesForWavePerCycle;
                        // Only the single-signal path copies the container's IsIncludeDCInCalc
                        // into IncludeDCInRMS, so the DC choice follows the container for this
                        // parameter.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                        // The initiation receives the doubled half-cycle count, not the raw cycle
                        // count.
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleApparentPower(signalID, numSumNumberCycles,
                                standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.ApparentPowerCalculation);
                    }
                    break;

                case CalculationBase.BCYC:
                    // Here the cycle count arrives without the carry-over adjustment, and the
                    // phase again selects the triple or single collections.
                    if ((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerTripleParameters[signalID].DoApparentPower = true;
                        CalculatedBaseSignalCollection CalcPSCollection = signalCollection.SignalsCycle.InitiateCalcApparentPowerTriple(signalID, sumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcPSCollection.ApparentPowerCalculationTriple);
                    }
                    else
                    {
                        // On this base the single-signal path also takes the DC option from the
                        // container, set before the apparent power flag.
                        calculateParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                        calculateParametersCollections.PowerSingleParameters[signalID].DoApparentPower = true;
                        // The returned collection provides ApparentPowerCalculation, which becomes
                        // the stored calculation for the parameter.
                        CalculatedBaseSignalCollection CalcPSCollection = signalCollection.SignalsCycle.InitiateCalcApparentPower(signalID, sumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcPSCollection.ApparentPowerCalculation);
                    }
                    // Set after either phase branch, so every BCYC apparent power parameter
                    // requests the CBC interval.
                    isCBCTimeIntervalNeeded = true;
                    break;

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() + "for the group: " + standardParameter.Group.ToString());

            }
        }

        
        /// <summary>
        /// Registers the fundamental apparent power calculation for one signal, routing by base and
        /// phase as the total apparent power builder does. It turns on DoApparentPowerFundamental
        /// and stores the fundamental calculation from the returned collection.
        /// </summary>
        private static void BuildApparentPowerFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var TempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var DataObject = functionParametersContainer.DataObject;
            switch (standardParameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    // The carried-over cycle is counted before doubling, so 7 cycles with the
                    // carry become 8, giving 15 half-cycle steps.
                    if (isExistsLastCycleFromPrevDataObject) { sumNumberCycles++; }
                    int numSumNumberCycles = sumNumberCycles * 2 - 1;
                    isHalfCycleTimeIntervalNeeded = true;
                    // UP123 goes to HalfCyclePowerTripleParameters and the triple initiation;
                    // other phases go to HalfCyclePowerParameters.
                    if ((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoApparentPowerFundamental = true;
                        // The sample count comes from the current data object's per-cycle waveform
                        // length.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform = DataObject.NumberOfSamplesForWavePerCycle;
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleApparentPowerFundamentalTriple(signalID, numSumNumberCycles,
                                standardParameter.Quantity, standardParameter.AvgType);
                        // The triple collection's ApparentPowerFundamentalCalculationTriple is
                        // stored under the parameter.
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.ApparentPowerFundamentalCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoApparentPowerFundamental = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = DataObject.NumberOfSamplesForWavePerCycle;
                        // On the half-cycle single-signal path the DC option is copied from the
                        // container; the BCYC single-signal path of this method sets only the
                        // flag.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                        // The doubled count is passed here, matching the half-cycle base.
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleApparentPowerFundamental(signalID, numSumNumberCycles,
                                standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.ApparentPowerFundamentalCalculation);
                    }
                    break;

                case CalculationBase.BCYC:
                    // The BCYC branch uses the raw sumNumberCycles, because the carry-over
                    // adjustment lives only in the BHCYC case.
                    if ((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerTripleParameters[signalID].DoApparentPowerFundamental = true;
                        // The triple initiation for the fundamental returns a collection whose
                        // ApparentPowerFundamentalCalculationTriple is stored.
                        CalculatedBaseSignalCollection CalcPSCollection = signalCollection.SignalsCycle.InitiateCalcApparentPowerFundamentalTriple(signalID, sumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcPSCollection.ApparentPowerFundamentalCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.PowerSingleParameters[signalID].DoApparentPowerFundamental = true;
                        // The single-signal initiation returns a collection whose
                        // ApparentPowerFundamentalCalculation is stored.
                        CalculatedBaseSignalCollection CalcPSCollection = signalCollection.SignalsCycle.InitiateCalcApparentPowerFundamental(signalID, sumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcPSCollection.ApparentPowerFundamentalCalculation);
                    }
                    // Requested for both phase branches on this base.
                    isCBCTimeIntervalNeeded = true;
                    break;

                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() + "for the group: " + standardParameter.Group.ToString());

            }
        }

        
        /// <summary>
        /// Registers the harmonics-only apparent power calculation for one signal with the same
        /// base and phase routing as the other apparent power builders. It turns on
        /// DoApparentPowerHarmonics and stores the harmonics calculation.
        /// </summary>
        private static void BuildApparentPowerHarmonicsOnlyParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var TempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var DataObject = functionParametersContainer.DataObject;
            switch (standardParameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    // A carried-over cycle raises the count before doubling: 3 cycles with the
                    // carry become 4, giving 4 * 2 - 1 = 7.
                    if (isExistsLastCycleFromPrevDataObject) { sumNumberCycles++; }
                    int numSumNumberCycles = sumNumberCycles * 2 - 1;
                    // The half-cycle interval is requested before the phase branch, so both paths
                    // need it.
                    isHalfCycleTimeIntervalNeeded = true;
                    if ((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // The triple path enables harmonics apparent power and sets the per-cycle
                        // sample count.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoApparentPowerHarmonics = true;
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform = DataObject.NumberOfSamplesForWavePerCycle;
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleApparentPowerHarmonicsTriple(signalID, numSumNumberCycles,
                                standardParameter.Quantity, standardParameter.AvgType);
                        // The stored calculation is the triple collection's
                        // ApparentPowerHarmonicsCalculationTriple.
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.ApparentPowerHarmonicsCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoApparentPowerHarmonics = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = DataObject.NumberOfSamplesForWavePerCycle;
                        // On this half-cycle single-signal path, IncludeDCInRMS follows the
                        // container's IsIncludeDCInCalc.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                        // The initiation receives the doubled half-cycle count.
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleApparentPowerHarmonics(signalID, numSumNumberCycles,
                                standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.ApparentPowerHarmonicsCalculation);
                    }
                    break;
                case CalculationBase.BCYC:
                    // The phase picks the triple or single collections; the count passed below has
                    // no carry-over adjustment.
                    if ((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerTripleParameters[signalID].DoApparentPowerHarmonics = true;
                        // The triple collection returned here provides
                        // ApparentPowerHarmonicsCalculationTriple.
                        CalculatedBaseSignalCollection CalcPSCollection = signalCollection.SignalsCycle.InitiateCalcApparentPowerHarmonicsTriple(signalID, sumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcPSCollection.ApparentPowerHarmonicsCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.PowerSingleParameters[signalID].DoApparentPowerHarmonics = true;
                        // The single-signal collection returned here provides
                        // ApparentPowerHarmonicsCalculation.
                        CalculatedBaseSignalCollection CalcPSCollection = signalCollection.SignalsCycle.InitiateCalcApparentPowerHarmonics(signalID, sumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcPSCollection.ApparentPowerHarmonicsCalculation);
                    }
                    // Set after both phase branches, so every parameter on this base requests the
                    // CBC interval.
                    isCBCTimeIntervalNeeded = true;
                    break;
                default:
                    // Only BHCYC and BCYC are handled.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() + "for the group: " + standardParameter.Group.ToString());

            }
        }

        /// <summary>
        /// Registers per-harmonic apparent power, for one harmonic or for all, and mirrors
        /// BuildHarmonicsReactivePowerParameter step for step, using the apparent power flag,
        /// initiation methods and results.
        /// </summary>
        private static void BuildHarmonicsApparentPowerParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var TempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var DataObject = functionParametersContainer.DataObject;
            switch (standardParameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    // The carried-over cycle is added before doubling, so 6 cycles with the carry
                    // give 7 * 2 - 1 = 13.
                    if (isExistsLastCycleFromPrevDataObject) { sumNumberCycles++; }
                    int numSumNumberCycles = sumNumberCycles * 2 - 1;
                    isHalfCycleTimeIntervalNeeded = true;
                    // As in the reactive variant, the half-cycle branch does not check the phase
                    // and always uses the single-signal HalfCyclePowerParameters.
                    calculateParametersCollections.HalfCyclePowerParameters[signalID].DoHarmonicsApparentPower = true;
                    calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = DataObject.NumberOfSamplesForWavePerCycle;
                    
                    // -1 selects the all-harmonics calculation; any other value names one
                    // harmonic.
                    int harmForHalfCycle = standardParameter.HarmonicNum.Value;
                    if (harmForHalfCycle != -1)
                    {
                        // The same harmonic number goes to the initiation and to
                        // SingleHarmonicsApparentPowerCalculation, so both refer to the same
                        // harmonic.
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleSingleHarmonicApparentPower(signalID, numSumNumberCycles,
                            standardParameter.Quantity, harmForHalfCycle, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.SingleHarmonicsApparentPowerCalculation(harmForHalfCycle));
                    }
                    else
                    {
                        // For -1 the stored calculation is
                        // CalculatedDataApparentPowerAllHarmonics.
                        CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleAllHarmonicsApparentPowerData(signalID, numSumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        TempCalculatedParameters.Add(standardParameter, CalcHCCollection.CalculatedDataApparentPowerAllHarmonics);
                    }
                    break;

                case CalculationBase.BCYC:
                    // Only non-UP123 signals are registered on this base; for UP123 nothing is
                    // stored and only the interval flag is set.
                    if ((signalID as NetFeedSignalIdentifier).Phase != PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerSingleParameters[signalID].DoHarmonicsApparentPower = true;

                        // The harmonic number is read only for non-UP123 signals, inside the phase
                        // check.
                        int harm = standardParameter.HarmonicNum.Value;
                        if (harm != -1)
                        {
                            // The raw cycle count is passed, since the carry-over adjustment is
                            // only in the BHCYC branch.
                            CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcSingleHarmonicsApparentPower(signalID, sumNumberCycles,
                                standardParameter.Quantity, harm, standardParameter.AvgType);
                            TempCalculatedParameters.Add(standardParameter, CalcHCCollection.SingleHarmonicsApparentPowerCalculation(harm));
                        }
                        else
                        {
                            // With harmonic -1, all harmonics are initiated and their combined
                            // data is stored.
                            CalculatedBaseSignalCollection CalcHCCollection = signalCollection.SignalsCycle.InitiateCalcAllHarmonicsApparentPowerData(signalID, sumNumberCycles,
                                standardParameter.Quantity, standardParameter.AvgType);
                            TempCalculatedParameters.Add(standardParameter, CalcHCCollection.CalculatedDataApparentPowerAllHarmonics);
                        }
                    }
                    // Set for every signal on this base, whether or not a calculation was
                    // registered.
                    isCBCTimeIntervalNeeded = true;
                    break;

                default:
                    // Only BHCYC and BCYC are handled here as well.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() + "for the group: " + standardParameter.Group.ToString());

            }
        }
    }
}
