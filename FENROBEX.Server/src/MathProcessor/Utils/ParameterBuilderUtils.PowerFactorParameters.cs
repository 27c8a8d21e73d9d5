/*
 * Turns each requested power-factor measurement parameter into scheduled work for the cycle
 * calculations. For each one it sets a flag on the per-signal power settings, starts a result
 * collection in the signal's cycle data, and registers that collection in the temporary
 * calculated-parameters map with the parameter as key. Five builders share one signature and cover
 * plain, true, fundamental, harmonics-only and per-harmonic power factor. Each branches on the
 * parameter's calculation base: BHCYC sizes results in half cycles and raises the half-cycle
 * interval flag, BCYC uses the cycle count and raises the CBC interval flag, and any other base
 * throws NotSupportedException. Within a base, the UP123 phase selects triple-phase settings and
 * result types and other phases the single-phase ones, except that per-harmonic power factor has
 * no triple-phase result.
 */
using System;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Data.Measurements;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        /// <summary>
        /// Schedules the plain power factor for one parameter and signal. It flags the needed power
        /// calculation, registers the result collection under the parameter, and reports back
        /// through the ref flags which time intervals the caller must build. The ref flags are only
        /// ever set to true, never cleared, so one caller can collect them across many parameters.
        /// Any base other than BHCYC or BCYC throws.
        /// </summary>
        private static void BuildPowerFactorParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
                                                        ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
                                                        int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
                                                        ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            // The container supplies four things: the parameter, the signal it is measured on, the
            // map that receives the result collection, and the data object whose samples-per-cycle
            // value sizes the half-cycle waveform.
            StandardMeasurementParameter Parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            // CalcultionBase decides both how the result collection is sized and which
            // time-interval flag is raised for the caller; only BHCYC and BCYC have cases.
            switch (Parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:                //3. Calculate for each half cycle using time interval
                                                               //if the last cycle is used from previous data object - add this cycle
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        // sumNumberCycles is passed by value, so this increment changes only the
                        // local count used below; the caller's count is unchanged.
                        sumNumberCycles = sumNumberCycles + 1;
                    }
                    // Twice the cycle count less one: 10 cycles give 19 half cycles, or 11 cycles
                    // and 21 half cycles when the previous data object's last cycle is added. With
                    // zero cycles and no carried cycle the value is -1, and it is passed on
                    // unchanged.
                    int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                    // The flag is raised before the settings and result collection are set up, so
                    // it is already true for the caller if a later step throws.
                    isHalfCycleTimeIntervalNeeded = true;

                    // The explicit cast throws InvalidCastException when the identifier is not a
                    // NetFeedSignalIdentifier. UP123 routes to the triple-phase settings and
                    // triple result types; every other phase uses the single-phase ones.
                    if (((NetFeedSignalIdentifier)signalID).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // The settings object is looked up by signal identifier, so the other
                        // builders in this class set their own flags (DoPowerFactorTrue,
                        // DoPowerFactorFundamental, DoPowerFactorHarmonics) on this same object
                        // for the same signal.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoPowerFactor = true;
                        // The triple half-cycle path sets the waveform size from the data object's
                        // samples per cycle but, unlike the single-phase branch, leaves
                        // IncludeDCInRMS as it is.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        // The result collection is sized by the half-cycle count and tagged with
                        // the parameter's quantity and averaging type.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorTriple(signalID, sumNumberHalfCycles,
                                                                                                    Parameter.Quantity, Parameter.AvgType);

                        // The triple result is stored under the parameter as key, separate from
                        // the single-phase PowerFactorCalculation result.
                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorCalculationTriple);
                    }
                    else
                    {
                        // Single-phase signals use HalfCyclePowerParameters, keyed by the same
                        // signal identifier as the triple collection.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoPowerFactor = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                        // Only the single-phase half-cycle paths copy the container's DC setting
                        // into the RMS settings.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;

                        // Sized by the half-cycle count derived above, including any carried-over
                        // cycle.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactor(signalID, sumNumberHalfCycles,
                                                                                                                    Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorCalculation);
                    }


                    break;

                // The cycle-by-cycle path uses sumNumberCycles exactly as the caller passed it;
                // the previous data object's last cycle is not added here.
                case CalculationBase.BCYC:                                                        //4. For CBC data
                    if (((NetFeedSignalIdentifier)signalID).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // On this path only the DoPowerFactor flag is set;
                        // NumberOfSamplesInWaveform and IncludeDCInRMS are left untouched.
                        calculateParametersCollections.PowerTripleParameters[signalID].DoPowerFactor = true;
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcPowerFactorTriple(signalID, sumNumberCycles,
                                                                                            Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.PowerSingleParameters[signalID].DoPowerFactor = true;
                        // The result collection is sized by the whole-cycle count, e.g. 10 cycles
                        // give a collection for 10 values where BHCYC would use 19.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcPowerFactor(signalID, sumNumberCycles,
                                                                                                            Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorCalculation);
                    }

                    // The CBC interval is requested only after the calculation is set up, and only
                    // on this path; BHCYC requests the half-cycle interval instead.
                    isCBCTimeIntervalNeeded = true;
                    break;
                // Reached for any base other than BHCYC and BCYC, before any flag, settings or map
                // entry is changed; the message names the base and the parameter group.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + Parameter.CalcultionBase.ToString() +
                                                    "for the group: " + Parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Schedules true power factor the same way BuildPowerFactorParameter schedules the plain
        /// one, with the same half-cycle sizing, phase split and interval flags, but it raises
        /// DoPowerFactorTrue and registers the PowerFactorTrue result collections.
        /// </summary>
        private static void BuildPowerFactorTrueParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
                                                        ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
                                                        int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
                                                        ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter Parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (Parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:                //3. Calculate for each half cycle using time interval
                                                               //if the last cycle is used from previous data object - add this cycle
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        // Local increment only; the caller's cycle count is not changed because
                        // the parameter is passed by value.
                        sumNumberCycles = sumNumberCycles + 1;
                    }
                    // For example 4 cycles plus a carried cycle give 5 cycles and 9 half cycles.
                    int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                    // Raised before setup, so it stays true if the cast or a lookup below throws.
                    isHalfCycleTimeIntervalNeeded = true;

                    // The cast throws InvalidCastException for any identifier that is not a
                    // NetFeedSignalIdentifier.
                    if (((NetFeedSignalIdentifier)signalID).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // Shares the per-signal triple settings object with the other power-factor
                        // builders; only the true power factor flag is raised here.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoPowerFactorTrue = true;
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorTrueTriple(signalID, sumNumberHalfCycles,
                                                                                                                                Parameter.Quantity, Parameter.AvgType);

                        // The registered value is the triple true power factor collection, keyed
                        // by this parameter.
                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorTrueCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoPowerFactorTrue = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                        // As in every single-phase half-cycle branch, the container's DC setting
                        // is copied here; the triple branch above does not do this.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;

                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorTrue(signalID, sumNumberHalfCycles,
                                                                                                                        Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorTrueCalculation);
                    }


                    break;

                // Cycle-by-cycle true power factor: whole-cycle count, no carried cycle and no
                // waveform size.
                case CalculationBase.BCYC:                                                        //4. For CBC data
                    if (((NetFeedSignalIdentifier)signalID).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerTripleParameters[signalID].DoPowerFactorTrue = true;
                        // Sized by sumNumberCycles as passed in by the caller.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcPowerFactorTrueTriple(signalID, sumNumberCycles,
                                                                                            Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorTrueCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.PowerSingleParameters[signalID].DoPowerFactorTrue = true;
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcPowerFactorTrue(signalID, sumNumberCycles,
                                                                                                                Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorTrueCalculation);
                    }

                    // Raised only after the result is registered, so if setup throws above the CBC
                    // flag keeps the value the caller passed.
                    isCBCTimeIntervalNeeded = true;
                    break;
                // Any other base throws before anything is changed for this parameter.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + Parameter.CalcultionBase.ToString() +
                                                    "for the group: " + Parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Schedules fundamental power factor, following the same steps as the plain and true
        /// builders, but it raises DoPowerFactorFundamental and registers the
        /// PowerFactorFundamental result collections.
        /// </summary>
        private static void BuildPowerFactorFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
                                                        ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
                                                        int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
                                                        ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter Parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (Parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:                //3. Calculate for each half cycle using time interval
                                                               //if the last cycle is used from previous data object - add this cycle
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        // Adds the previous data object's last cycle to the local count only.
                        sumNumberCycles = sumNumberCycles + 1;
                    }
                    // For example 5 cycles give 9 half cycles, or 6 and 11 with the carried cycle.
                    int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                    isHalfCycleTimeIntervalNeeded = true;
                    // UP123 selects the triple settings and results; the cast throws
                    // InvalidCastException for other identifier types.
                    if (((NetFeedSignalIdentifier)signalID).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoPowerFactorFundamental = true;
                        // The triple path sets the waveform size but not IncludeDCInRMS.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorFundamentalTriple(signalID, sumNumberHalfCycles,
                                                                                                Parameter.Quantity, Parameter.AvgType);

                        // The triple fundamental collection is registered with this parameter as
                        // key.
                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorFundamentalCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoPowerFactorFundamental = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                        // The container's DC setting is copied only on this single-phase
                        // half-cycle path.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;

                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorFundamental(signalID, sumNumberHalfCycles,
                                                                                                    Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorFundamentalCalculation);
                    }

                    break;

                // The cycle path takes the caller's count as given and sets no waveform size.
                case CalculationBase.BCYC:                                                        //4. For CBC data
                    if (((NetFeedSignalIdentifier)signalID).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerTripleParameters[signalID].DoPowerFactorFundamental = true;
                        // Starts the triple fundamental result for whole cycles, tagged with
                        // quantity and averaging type.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcPowerFactorFundamentalTriple(signalID, sumNumberCycles,
                                                                                            Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorFundamentalCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.PowerSingleParameters[signalID].DoPowerFactorFundamental = true;
                        // Single-phase signals start the single-phase fundamental result, sized by
                        // the whole-cycle count.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcPowerFactorFundamental(signalID, sumNumberCycles,
                                                                                                                        Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorFundamentalCalculation);
                    }

                    // Set after registration, so it changes only when setup above succeeds.
                    isCBCTimeIntervalNeeded = true;
                    break;
                // Other bases throw NotSupportedException with the base and group in the message.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + Parameter.CalcultionBase.ToString() +
                                                    "for the group: " + Parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Schedules harmonics-only power factor through the same BHCYC/BCYC and UP123/single split
        /// as the other builders, raising DoPowerFactorHarmonics and registering the
        /// PowerFactorHarmonics result collections.
        /// </summary>
        private static void BuildPowerFactorHarmonicsOnlyParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
                                                        ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
                                                        int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
                                                        ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter Parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (Parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:                //3. Calculate for each half cycle using time interval
                                                               //if the last cycle is used from previous data object - add this cycle
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        // Local increment; the caller keeps its own cycle count.
                        sumNumberCycles = sumNumberCycles + 1;
                    }
                    // For example 8 cycles give 15 half cycles, or 9 and 17 with the carried
                    // cycle.
                    int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                    // The half-cycle interval flag is raised before any lookup or setup below.
                    isHalfCycleTimeIntervalNeeded = true;
                    // The cast throws InvalidCastException for non-NetFeedSignalIdentifier
                    // identifiers; UP123 selects the triple types.
                    if (((NetFeedSignalIdentifier)signalID).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].DoPowerFactorHarmonics = true;
                        // Waveform size is set here, but the triple path does not copy the DC
                        // setting.
                        calculateParametersCollections.HalfCyclePowerTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorHarmonicsTriple(signalID, sumNumberHalfCycles,
                                                                                                                                        Parameter.Quantity, Parameter.AvgType);

                        // Registers the triple harmonics-only collection under this parameter.
                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorHarmonicsCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].DoPowerFactorHarmonics = true;
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                        // Only the single-phase half-cycle path carries the container's DC setting
                        // into the RMS settings.
                        calculateParametersCollections.HalfCyclePowerParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;

                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCyclePowerFactorHarmonics(signalID, sumNumberHalfCycles,
                                                                                                                                Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorHarmonicsCalculation);
                    }

                    break;

                case CalculationBase.BCYC:                                                        //4. For CBC data
                    // Cycle-by-cycle harmonics-only: caller's count as given, no waveform size.
                    if (((NetFeedSignalIdentifier)signalID).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerTripleParameters[signalID].DoPowerFactorHarmonics = true;
                        // Starts the triple harmonics-only result sized by whole cycles.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcPowerFactorHarmonicsTriple(signalID, sumNumberCycles,
                                                                                            Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorHarmonicsCalculationTriple);
                    }
                    else
                    {
                        calculateParametersCollections.PowerSingleParameters[signalID].DoPowerFactorHarmonics = true;
                        // Single-phase harmonics-only result, also sized by whole cycles.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcPowerFactorHarmonics(signalID, sumNumberCycles,
                                                                                                                       Parameter.Quantity, Parameter.AvgType);

                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.PowerFactorHarmonicsCalculation);
                    }

                    // Raised only after the result is registered.
                    isCBCTimeIntervalNeeded = true;
                    break;
                // Other bases throw before anything is changed for this parameter.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + Parameter.CalcultionBase.ToString() +
                                                    "for the group: " + Parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Schedules power factor per harmonic, either for one harmonic number or, when HarmonicNum
        /// is -1, for all harmonics in one collection. Its half-cycle path has no phase check and
        /// uses the single-phase settings for every signal, and its cycle path starts and registers
        /// nothing for UP123 signals while still raising the CBC flag.
        /// </summary>
        private static void BuildHarmonicsPowerFactorParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
                                                        ref SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection,
                                                        int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
                                                        ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter Parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (Parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:                //3. Calculate for each half cycle using time interval
                                                               //if the last cycle is used from previous data object - add this cycle
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        // Local increment only; the caller's count is unchanged.
                        sumNumberCycles = sumNumberCycles + 1;
                    }
                    // For example 3 cycles give 5 half cycles, or 4 and 7 with the carried cycle.
                    int sumNumberHalfCycles = sumNumberCycles * 2 - 1;

                    isHalfCycleTimeIntervalNeeded = true;

                    // No cast or phase check here, so every signal, UP123 included, uses
                    // HalfCyclePowerParameters, and IncludeDCInRMS is not set on this path.
                    calculateParametersCollections.HalfCyclePowerParameters[signalID].DoHarmonicsPowerFactor = true;
                    calculateParametersCollections.HalfCyclePowerParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                    // HarmonicNum is nullable; reading Value throws InvalidOperationException when
                    // it holds no value, and by then both the interval flag and the settings flag
                    // are already set.
                    int currentHalfCycleHarmonicNum = Parameter.HarmonicNum.Value;

                    // -1 selects the all-harmonics result; any other value, e.g. 5, starts a
                    // result for that harmonic alone.
                    if (currentHalfCycleHarmonicNum != -1)
                    {
                        // Sized by the half-cycle count and given the harmonic number in addition
                        // to quantity and averaging type.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleSingleHarmonicPowerFactor(signalID, sumNumberHalfCycles,
                                                                                                                           Parameter.Quantity, currentHalfCycleHarmonicNum, Parameter.AvgType);

                        // The collection for one harmonic is fetched from the started data by the
                        // same harmonic number and registered under the parameter.
                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.SingleHarmonicsPowerFactorCalculation(currentHalfCycleHarmonicNum));
                    }
                    else
                    {
                        // For -1 a single collection covering all harmonics is started, with no
                        // harmonic number passed.
                        var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleAllHarmonicsPowerFactorData(signalID,
                                                                                                                                    sumNumberHalfCycles,
                                                                                                                                    Parameter.Quantity,
                                                                                                                                    Parameter.AvgType);
                        // The all-harmonics collection, not a per-harmonic one, is registered
                        // under the parameter.
                        tempCalculatedParameters.Add(Parameter, calculationDataCollection.CalculatedDataPowerFactorAllHarmonics);
                    }


                    break;

                case CalculationBase.BCYC:                                                        //4. For CBC data
                    //HarmonicsPowerFactor parameter is related only to Single, N or Triple phase signal (not triple N)
                    if (((NetFeedSignalIdentifier)signalID).Phase != PhaseMeasurementEnum.UP123)
                    {
                        // For UP123 signals this block is skipped, so no settings flag is set, no
                        // result is started and the parameter gets no map entry.
                        calculateParametersCollections.PowerSingleParameters[signalID].DoHarmonicsPowerFactor = true;

                        // HarmonicNum is read only inside this branch, so a UP123 parameter
                        // without a harmonic number does not throw on the cycle path.
                        int currentHarmonicNum = Parameter.HarmonicNum.Value;

                        // Same rule as the half-cycle path: -1 means all harmonics, any other
                        // number means that harmonic only.
                        if (currentHarmonicNum != -1)
                        {
                            // Sized by the caller's whole-cycle count, with the harmonic number
                            // passed alongside quantity and averaging type.
                            var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcSingleHarmonicsPowerFactor(signalID, sumNumberCycles,
                                                                                                                                Parameter.Quantity, currentHarmonicNum, Parameter.AvgType);

                            tempCalculatedParameters.Add(Parameter, calculationDataCollection.SingleHarmonicsPowerFactorCalculation(currentHarmonicNum));
                        }
                        else
                        {
                            // Starts the all-harmonics result for whole cycles; its all-harmonics
                            // collection is what gets registered.
                            var calculationDataCollection = signalCollection.SignalsCycle.InitiateCalcAllHarmonicsPowerFactorData(signalID, sumNumberCycles,
                                                                                                                                Parameter.Quantity, Parameter.AvgType);

                            tempCalculatedParameters.Add(Parameter, calculationDataCollection.CalculatedDataPowerFactorAllHarmonics);
                        }

                    }

                    // Raised for every phase, including UP123 signals where nothing was started or
                    // registered above.
                    isCBCTimeIntervalNeeded = true;
                    break;
                // Any base other than BHCYC or BCYC throws, whatever the harmonic number.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + Parameter.CalcultionBase.ToString() +
                                                    "for the group: " + Parameter.Group.ToString());
            }
        }
    }
}
