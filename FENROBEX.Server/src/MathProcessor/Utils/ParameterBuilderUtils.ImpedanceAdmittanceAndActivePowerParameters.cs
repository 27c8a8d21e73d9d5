/*
 * Builds the per-signal impedance, admittance, resistance and active power parameters during
 * parameter setup. Each builder reads the requested parameter and signal from the container and
 * checks the calculation base. It then switches on a Do* flag in the matching settings collection:
 * single, triple, half-cycle or half-cycle triple. Next it asks signalCollection.SignalsCycle to
 * initiate the computation and registers the returned result collection in the container's
 * temporary dictionary, keyed by the parameter. Last, it raises the ref flag for the time interval
 * that base needs. All builders share one signature, and only the active power builders accept the
 * half-cycle base BHCYC as well as BCYC.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Node.MathTools.ClassACalculation;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.Data;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        /// <summary>
        /// Enables the per-cycle fundamental resistance computation for one signal and registers
        /// its result collection under the parameter. Only the BCYC base is accepted. Any other
        /// base throws NotSupportedException before any state is changed.
        /// </summary>
        private static void BuildResistanceFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            // The parameter supplies the base, quantity and average type, and signalID keys both
            // the per-signal settings entry and nothing else here; the result collection is keyed
            // by the parameter, not the signal.
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;

            if (standardParameter.CalcultionBase == CalculationBase.BCYC)
            {
                // Two steps go together here: the flag switches the fundamental resistance
                // computation on in this signal's single-power settings, and the collection
                // returned by InitiateCalcResistanceFundamental is the one registered below, so
                // both are needed for results to reach the parameter.
                calculateParametersCollections.PowerSingleParameters[signalID].DoResistanceFundamental = true;
                var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcResistanceFundamental(signalID,
                    sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                // Dictionary.Add throws ArgumentException if this same parameter was already
                // registered, so each parameter can be built at most once per temporary
                // dictionary.
                tempCalculatedParameters.Add(standardParameter,
                    calcDataCollection.ResistanceFunadamentalCalculations);

                // This is the only one of the six ref flags this method writes; the others keep
                // the values the caller passed in.
                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() + "for the group: " + standardParameter.Group.ToString());
            }
        }

        /// <summary>
        /// Enables the per-cycle harmonics-only resistance computation for one signal and registers
        /// where its results go. Only BCYC is supported.
        /// </summary>
        private static void BuildResistanceHarmonicsOnlyParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;

            if (standardParameter.CalcultionBase == CalculationBase.BCYC)
            {
                // Harmonics-only resistance has its own flag, separate from
                // DoResistanceFundamental, so both can be enabled for the same signal without one
                // overriding the other.
                calculateParametersCollections.PowerSingleParameters[signalID].DoResistanceHarmonics = true;
                var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcResistanceHarmonics(signalID,
                    sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                // The registered value is the harmonics result collection, distinct from the
                // fundamental one, so two parameters for the same signal map to two different
                // collections.
                tempCalculatedParameters.Add(standardParameter,
                    calcDataCollection.ResistanceHarmonicsCalculations);

                // Only the cycle-by-cycle interval is raised, since BCYC is the sole base reaching
                // this point.
                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                // The throw happens before the flag, the initiation and the registration, so an
                // unsupported base leaves every collection and ref flag unchanged.
                throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() + "for the group: " + standardParameter.Group.ToString());
            }
        }

        /// <summary>
        /// Enables the per-cycle impedance angle and amplitude computation for one signal, copies
        /// the container's DC setting into the signal's single-power settings, and registers the
        /// angle result collection under the parameter. Only BCYC is accepted.
        /// </summary>
        private static void BuildImpedanceAngleAndAmpParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;

            if (standardParameter.CalcultionBase == CalculationBase.BCYC)
            {
                calculateParametersCollections.PowerSingleParameters[signalID].DoImpedanceAngle = true;
                // IncludeDCInRMS is one field on the signal's settings, written by the impedance
                // and admittance builders and by the single-signal active power path. Whichever of
                // them runs last for a signal decides the value. For example, building impedance
                // angle with DC included and then admittance real without it leaves the field
                // false.
                calculateParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS =
                    functionParametersContainer.IsIncludeDCInCalc;
                // The call returns a collection object; only its ImpedanceAngleCalculation member
                // is registered as this parameter's result.
                var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcImpedanceAngleAndAmp(signalID,
                    sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                tempCalculatedParameters.Add(standardParameter,
                    calcDataCollection.ImpedanceAngleCalculation);

                // As with the other BCYC builders, per-cycle results need the cycle-by-cycle time
                // interval.
                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                // Rejecting here happens before any settings are touched, so the DC setting above
                // is not written for an unsupported base.
                throw new NotSupportedException("Not supported type of CalculationBase of " + 
                    standardParameter.CalcultionBase.ToString() + "for the group: " + standardParameter.Group.ToString());
            }
        }

        /// <summary>
        /// Enables the per-cycle real part of impedance for one signal, copies the DC setting, and
        /// registers the real-part result collection under the parameter. Only BCYC is accepted.
        /// </summary>
        private static void BuildImpedanceRealParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;

            if (standardParameter.CalcultionBase == CalculationBase.BCYC)
            {
                // The real and imaginary impedance builders set this same flag, so either one
                // turns on the shared real-and-imaginary computation; setting it a second time has
                // no further effect.
                calculateParametersCollections.PowerSingleParameters[signalID].DoImpedanceRealAndImage = true;
                calculateParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS =
                    functionParametersContainer.IsIncludeDCInCalc;
                // Each part still gets its own initiation and its own registered collection, so
                // the real parameter maps to ImpedanceRealCalculation only.
                var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcImpedanceReal(signalID,
                    sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                tempCalculatedParameters.Add(standardParameter,
                    calcDataCollection.ImpedanceRealCalculation);

                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                // Any base other than BCYC stops here with no flag, DC setting or registration
                // made.
                throw new NotSupportedException("Not supported type of CalculationBase of " +
                    standardParameter.CalcultionBase.ToString() + 
                    "for the group: " + standardParameter.Group.ToString());
            }
        }

        /// <summary>
        /// Turns on the imaginary part of impedance for a signal. Only BCYC is accepted.
        /// </summary>
        private static void BuildImpedanceImaginaryParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;

            if (standardParameter.CalcultionBase == CalculationBase.BCYC)
            {
                // The imaginary part shares the DoImpedanceRealAndImage flag with the real part,
                // so building both parameters for one signal leaves a single enabled computation.
                calculateParametersCollections.PowerSingleParameters[signalID].DoImpedanceRealAndImage = true;
                calculateParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS =
                    functionParametersContainer.IsIncludeDCInCalc;
                // The imaginary result collection is initiated separately from the real one, so
                // each parameter is registered against its own collection.
                var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcImpedanceImaginary(signalID,
                    sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                tempCalculatedParameters.Add(standardParameter,
                    calcDataCollection.ImpedanceImaginaryCalculation);

                // Only the cycle-by-cycle interval is requested here.
                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() +
                    "for the group: " + standardParameter.Group.ToString());
            }
        }

        /// <summary>
        /// Enables the per-cycle admittance angle and amplitude computation for one signal, copies
        /// the DC setting, and registers the angle result collection under the parameter. Only BCYC
        /// is accepted.
        /// </summary>
        private static void BuildAdmittanceAngleAndAmpParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculatedParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;

            if (standardParameter.CalcultionBase == CalculationBase.BCYC)
            {
                // Admittance angle has its own flag, independent of the impedance angle flag, so
                // impedance and admittance can be enabled together for the same signal.
                calculatedParametersCollections.PowerSingleParameters[signalID].DoAdmittanceAngle = true;
                calculatedParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS =
                    functionParametersContainer.IsIncludeDCInCalc;
                var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcAdmittanceAngleAndAmp(signalID,
                    sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                // A second Add of the same parameter throws ArgumentException, and by then the
                // flag and DC setting above have already been written.
                tempCalculatedParameters.Add(standardParameter,
                    calcDataCollection.AdmittanceAngleCalculation);

                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                // Unlike the other builders in this class, this message names the parameter's
                // GroupCode rather than its Group.
                throw new NotSupportedException("Non supported CalculationBase " + standardParameter.CalcultionBase.ToString() +
                    " for the " + standardParameter.GroupCode);
            }
        }

        /// <summary>
        /// Enables the per-cycle real part of admittance for one signal, copies the DC setting, and
        /// registers the real-part result collection under the parameter. Only BCYC is accepted.
        /// </summary>
        private static void BuildAdmittanceRealParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;

            if (standardParameter.CalcultionBase == CalculationBase.BCYC)
            {
                // This is the same flag the imaginary admittance builder sets, so either parameter
                // turns on the shared real-and-imaginary admittance computation.
                calculateParametersCollections.PowerSingleParameters[signalID].DoAdmittanceRealAndImage = true;
                calculateParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS =
                    functionParametersContainer.IsIncludeDCInCalc;
                var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcAdmittanceReal(signalID,
                    sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                // Only the real-part member of the returned collection is registered; the
                // imaginary part needs its own parameter and builder.
                tempCalculatedParameters.Add(standardParameter,
                    calcDataCollection.AdmittanceRealCalculation);

                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                // Thrown before any state changes for any base other than BCYC.
                throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() +
                    "for the group: " + standardParameter.Group.ToString());
            }
        }

        /// <summary>
        /// Enables the per-cycle imaginary part of admittance for one signal, copies the DC
        /// setting, and registers the imaginary result collection under the parameter. Only BCYC is
        /// accepted.
        /// </summary>
        private static void BuildAdmittanceImaginaryParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;

            if (standardParameter.CalcultionBase == CalculationBase.BCYC)
            {
                // This flag is shared with the real admittance builder, so building both
                // parameters for one signal enables one computation that serves both.
                calculateParametersCollections.PowerSingleParameters[signalID].DoAdmittanceRealAndImage = true;
                calculateParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS =
                    functionParametersContainer.IsIncludeDCInCalc;
                var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcAdmittanceImaginary(signalID,
                    sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                // The registered collection is AdmittanceImaginaryCalculation, kept apart from the
                // real-part collection.
                tempCalculatedParameters.Add(standardParameter,
                    calcDataCollection.AdmittanceImaginaryCalculation);

                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                // An unsupported base leaves the settings, the dictionary and all ref flags
                // unchanged.
                throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() +
                 "for the group: " + standardParameter.Group.ToString());
            }
        }

        /// <summary>
        /// Builds active power for a signal. BHCYC uses half-cycle results counted from the
        /// cycle total, BCYC uses per-cycle results, and any other base throws.
        /// </summary>
        private static void BuildActivePowerParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;
            // The data object is read only in the half-cycle branches, which copy its
            // samples-per-cycle count into the half-cycle settings.
            MathProcessorDataObject dataObject= functionParametersContainer.DataObject;

            switch(standardParameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:

                    if(isExistsLastCycleFromPrevDataObject)
                    {
                        // An extra cycle is counted when the previous data object left a last
                        // cycle behind. sumNumberCycles is a value parameter, so the increment
                        // changes only this call's copy and not the caller's count.
                        sumNumberCycles++;
                    }
                    // Half-cycles are counted as twice the cycles minus one. For example, 10
                    // cycles plus a carried-over cycle become 11, giving 21 half-cycles; without
                    // the carry-over, 10 cycles give 19.
                    var halfCycleSumNumberCycles = (sumNumberCycles * 2) - 1;

                    // This is set before the phase check, so both the triple and the single
                    // half-cycle paths raise the half-cycle interval.
                    isHalfCycleTimeIntervalNeeded = true;

                    // Phase UP123 selects the triple-phase settings and triple initiation; any
                    // other phase uses the single-signal collections.
                    if((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoActivePower = true;
                        // The half-cycle settings receive the samples-per-cycle count from the
                        // data object; the per-cycle BCYC paths below do not set it.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform
                             = dataObject.NumberOfSamplesForWavePerCycle;
                       // The triple initiation receives the half-cycle count, not sumNumberCycles,
                       // so its result store is counted in half-cycles.
                       var calcDataCollectionTripple = signalCollection.SignalsCycle.InitiateCalcHalfCycleActivePowerTriple(signalID, halfCycleSumNumberCycles,
                           standardParameter.Quantity, standardParameter.AvgType);
                        tempCalculatedParameters.Add(standardParameter,
                        calcDataCollectionTripple.ActivePowerCalculationTriple);

                    }
                    else
                    {
                        // The single half-cycle path also copies the DC setting, which the triple
                        // half-cycle path above does not.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoActivePower = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform
                            = dataObject.NumberOfSamplesForWavePerCycle;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS =
                          functionParametersContainer.IsIncludeDCInCalc;
                        // As in the triple branch, the half-cycle count from the formula above is
                        // what gets passed.
                        var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleActivePower(signalID, halfCycleSumNumberCycles,
                           standardParameter.Quantity, standardParameter.AvgType);
                        tempCalculatedParameters.Add(standardParameter,
                        calcDataCollection.ActivePowerCalculation);
                    }

                    // The half-cycle path raises only the half-cycle time-interval flag. It
                    // returns here so the cycle-by-cycle flag set at the end of the BCYC case
                    // is not raised as well.
                    return;

                // The per-cycle base uses sumNumberCycles as received, with no carry-over
                // adjustment and no doubling.
                case CalculationBase.BCYC:
                    // As in the half-cycle case, UP123 selects the triple-phase settings and any
                    // other phase the single ones.
                    if((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // The triple per-cycle path sets only the active power flag; the DC
                        // setting is copied only in the single branch.
                        calculateParametersCollections.PowerTripleParameters[signalID].DoActivePower = true;
                        var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcActivePowerTriple(signalID,
                            sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                        tempCalculatedParameters.Add(standardParameter,
                            calcDataCollection.ActivePowerCalculationTriple);
                    }
                    else
                    {
                        // This writes the same IncludeDCInRMS field the impedance and admittance
                        // builders write, so the last builder run for this signal decides it.
                        calculateParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS =
                            functionParametersContainer.IsIncludeDCInCalc;

                        calculateParametersCollections.PowerSingleParameters[signalID].DoActivePower = true;
                        var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcActivePower(signalID, sumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        tempCalculatedParameters.Add(standardParameter,
                            calcDataCollection.ActivePowerCalculation);
                    }
                    // Raised after both phase branches, so every BCYC build asks for the
                    // cycle-by-cycle interval.
                    isCBCTimeIntervalNeeded = true;
                    return;

                default:
                    // Any base other than BHCYC or BCYC throws before any settings or flags are
                    // touched.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() +
                        "for the group: " + standardParameter.Group.ToString());
            }
        }

        /// <summary>
        /// Builds fundamental active power for a signal in the same way as the active power
        /// builder: BHCYC goes to half-cycle results with the carry-over-adjusted half-cycle count,
        /// BCYC goes to per-cycle results, and any other base throws.
        /// </summary>
        private static void BuildActivePowerFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer,
            ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection,
            ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded,
            ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded,
            ref bool isHalfCycleTimeIntervalNeeded,
            ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter standardParameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters =
                functionParametersContainer.TempCalculatedParameters;
            // Read only in the half-cycle branch, for the samples-per-cycle count.
            MathProcessorDataObject dataObject= functionParametersContainer.DataObject;

            switch(standardParameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    if(isExistsLastCycleFromPrevDataObject)
                    {
                        // A cycle carried over from the previous data object adds one to this
                        // local copy only.
                        sumNumberCycles++;
                    }
                    // Same count as for active power: 5 cycles without carry-over give 9
                    // half-cycles, and 5 with carry-over give 6 cycles and 11 half-cycles.
                    var halfCycleSumNumberCycles = (sumNumberCycles * 2) - 1;

                    // Raised before the phase split, so both half-cycle branches request the
                    // half-cycle interval.
                    isHalfCycleTimeIntervalNeeded = true;

                    if((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {

                        // The fundamental flag is separate from DoActivePower on the same
                        // half-cycle triple settings, so total and fundamental active power can
                        // both be enabled.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoActivePowerFundamental = true;
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform
                             = dataObject.NumberOfSamplesForWavePerCycle;
                        var calcDataCollectionTripple = signalCollection.SignalsCycle.InitiateCalcHalfCycleActivePowerFundamentalTriple(signalID,
                            halfCycleSumNumberCycles,
                           standardParameter.Quantity, standardParameter.AvgType);
                        tempCalculatedParameters.Add(standardParameter,
                        calcDataCollectionTripple.ActivePowerFundamentalCalculationTriple);
                    }
                    else
                    {
                        // The single half-cycle branch sets the fundamental flag, the samples
                        // count and the DC setting, while the triple branch above sets only the
                        // first two.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoActivePowerFundamental = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform
                            = dataObject.NumberOfSamplesForWavePerCycle;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS =
                          functionParametersContainer.IsIncludeDCInCalc;
                        var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleActivePowerFundamental(signalID, halfCycleSumNumberCycles,
                           standardParameter.Quantity, standardParameter.AvgType);
                        tempCalculatedParameters.Add(standardParameter,
                        calcDataCollection.ActivePowerFundamentalCalculation);
                    }
                    // Leaving here keeps isCBCTimeIntervalNeeded unchanged for the half-cycle
                    // base; only the BCYC case below raises it.
                    return;

                case CalculationBase.BCYC:
                    // UP123 again selects the triple-phase per-cycle settings.
                    if((signalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerTripleParameters[signalID].DoActivePowerFundamental =
                            true;
                        var calcDataCollection =
                            signalCollection.SignalsCycle.InitiateCalcActivePowerFundamentalTriple(signalID,
                            sumNumberCycles, standardParameter.Quantity, standardParameter.AvgType);
                        tempCalculatedParameters.Add(standardParameter,
                            calcDataCollection.ActivePowerFundamentalCalculationTriple);
                    }
                    else
                    {
                        // The single per-cycle fundamental branch sets only its flag and, unlike
                        // active power, does not copy the DC setting.
                        calculateParametersCollections.PowerSingleParameters[signalID].DoActivePowerFundamental =
                            true;
                        var calcDataCollection = signalCollection.SignalsCycle.InitiateCalcActivePowerFundamental(signalID, sumNumberCycles,
                            standardParameter.Quantity, standardParameter.AvgType);
                        // Registered under the parameter key; building the same parameter twice
                        // throws ArgumentException from Dictionary.Add.
                        tempCalculatedParameters.Add(standardParameter,
                            calcDataCollection.ActivePowerFundamentalCalculation);
                    }

                    // Raised after either phase branch for every per-cycle fundamental active
                    // power build.
                    isCBCTimeIntervalNeeded = true;
                    return;

                default:
                    {

                        // Any base other than BHCYC or BCYC is rejected without enabling
                        // anything.
                        throw new NotSupportedException("Not supported type of CalculationBase of " + standardParameter.CalcultionBase.ToString() +
                        "for the group: " + standardParameter.Group.ToString());
                    }
            }
        }
    }
}
