/*
 * Registers harmonic-angle and RMS-family parameters for calculation, one signal at a time. Each
 * Build method reads the parameter, signal ID, temporary result map and data object from the
 * container, then branches on the parameter's calculation base. In most branches it turns on a
 * flag in that signal's entry of the calculated-parameters collections. It then asks either the
 * signal collection's SignalsCycle or the group collection to initiate the matching
 * calculated-data object, and adds that object's result to the temporary map under the parameter.
 * The ref bool arguments tell the caller which time-interval series the chosen bases need; these
 * methods only ever set them to true and never clear them. Any calculation base a method does not
 * handle raises NotSupportedException.
 */
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using System;

namespace FENROBEX.Server.MathProcessor.Utils
{
    /// <summary>
    /// Static utilities for building standard measurement parameters.
    /// </summary>
    static partial class ParameterBuilderUtils
    {

        /// <summary>
        /// Registers a harmonic phase-angle parameter and accepts only the BCYC base. A HarmonicNum
        /// of -1 selects every harmonic; any other value selects that one harmonic. For example, 5
        /// requests only the fifth harmonic's angle, while -1 initiates the all-harmonics
        /// calculation, which also needs the nominal frequency. Of the shared signature, this
        /// method uses only the signal collection and the CBC time-interval flag.
        /// </summary>
        private static void BuildHarmonicsAngleParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            // These four locals are unpacked the same way at the top of every builder here, so the
            // rest of each method works only with the parameter, the signal ID, the result map and
            // the data object.
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            if (parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC)
            {
                // Indexing SimpleVirtualParameters by signalID and mutating the result means an
                // entry for this signal must already be present before this builder runs.
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoAngleHarmonics = true;
                // HarmonicNum is read through Value, so the parameter must carry a harmonic number
                // for this group.
                var h = parameter.HarmonicNum.Value;
                // -1 is the sentinel for every harmonic; anything else is passed on as a single
                // harmonic number.
                if (h != -1)
                {
                    var calculatedSignalCollection = signalCollection.SignalsCycle.InitiateCalcSingleHarmonicsAngle(signalID, sumNumberCycles, parameter.Quantity, h, parameter.AvgType);
                    // The stored result is the object that SingleHarmonicAngleCalculation returns
                    // for this harmonic number. It is not the calculated-data collection itself.
                    tempCalculatedParameters.Add(parameter, calculatedSignalCollection.SingleHarmonicAngleCalculation(h));
                }
                else
                {
                    // Unlike the single-harmonic call, the all-harmonics initiation also receives
                    // the data object's nominal frequency enum.
                    var calculatedSignalCollection = signalCollection.SignalsCycle.InitiateCalcAllHarmonicsAngle(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType, dataObject.FreqNominalEnum);
                    tempCalculatedParameters.Add(parameter, calculatedSignalCollection.CalculatedDataHarmonicAngleAll);
                }
                // The flag is set only after registration succeeds, so a base that throws leaves
                // the caller's CBC flag untouched.
                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Mirrors the plain angle builder, but uses the angle relative to V1. It sets its own
        /// flag, DoAngleHarmonicsRelativeToV1, so one signal can request both the absolute and the
        /// relative angle. Only BCYC is accepted, and -1 again selects all harmonics.
        /// </summary>
        private static void BuildHarmonicsAngleRelativeToV1Parameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {

            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            if (parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC)
            {
                // This separate flag on the same SimpleVirtualParameters entry lets the
                // relative-angle work be switched on independently of DoAngleHarmonics.
                calculateParametersCollections.SimpleVirtualParameters[signalID].DoAngleHarmonicsRelativeToV1 = true;
                var h = parameter.HarmonicNum.Value;
                if (h != -1)
                {
                    var calculatedSignalCollection = signalCollection.SignalsCycle.InitiateCalcSingleHarmonicsAngleRelativeToV1(signalID, sumNumberCycles, parameter.Quantity, h, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedSignalCollection.SingleHarmonicAngleRelativeToV1Calculation(h));
                }
                else
                {
                    // As in the absolute variant, the all-harmonics relative call needs the
                    // nominal frequency, while the single-harmonic call does not.
                    var calculatedSignalCollection = signalCollection.SignalsCycle.InitiateCalcAllHarmonicsAngleRelativeToV1(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType, dataObject.FreqNominalEnum);
                    tempCalculatedParameters.Add(parameter, calculatedSignalCollection.CalculatedDataHarmonicAngleRelativeToV1All);
                }
                isCBCTimeIntervalNeeded = true;
            }
            else
            {
                throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Registers RMS without the fundamental across five bases. BHCYC and BCYC are initiated on
        /// SignalsCycle, while Second, AGG3SEC and AGG10MIN are initiated on the group collection.
        /// Each base writes to a different per-signal settings collection:
        /// HalfCycleSingleParameters, SimpleVirtualParameters or ClassAParametersPerSignal.
        /// </summary>
        private static void BuildRMSNonFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC:
                    // sumNumberCycles is passed by value, so this increment changes only the count
                    // used below, not the caller's value.
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    // Converts the cycle count into a half-cycle count of twice the cycles minus
                    // one. For example, 10 cycles with a carried-over cycle become 11, giving 21
                    // half cycles; without the carried-over cycle the result is 19.
                    var half = sumNumberCycles * 2 - 1;
                    isHalfCycleTimeIntervalNeeded = true;
                    // The half-cycle entry records both the work to do and the per-cycle sample
                    // count taken from the data object.
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].DoHalfCycleRMSNonFundametal = true;
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                    // IncludeDCInRMS is set here but never cleared. The half-cycle RMS,
                    // fundamental, non-fundamental and rolling-window builders all write this same
                    // field on the signal's entry. Once any of them asks for DC, it stays on for
                    // that signal's entry.
                    if (functionParametersContainer.IsIncludeDCInCalc == true)
                    {
                        calculateParametersCollections.HalfCycleSingleParameters[signalID].IncludeDCInRMS = true;
                    }

                    // The half-cycle count computed above is passed here, not sumNumberCycles.
                    var calculatedHalfCycleSignalCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleRMSNonFundamental(signalID, half, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedHalfCycleSignalCollection.HalfCycleRMSNonFundamentalCalculation);
                    break;
                // The per-cycle branch marks the CBC interval and sets the flag on
                // SimpleVirtualParameters. DC inclusion is not set in this branch.
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC:
                    isCBCTimeIntervalNeeded = true;
                    calculateParametersCollections.SimpleVirtualParameters[signalID].DoRMSNonFundamental = true;
                    var calculatedCBCSignalCollection = signalCollection.SignalsCycle.InitiateCalcRMSNonFundamental(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedCBCSignalCollection.RMSNonFundamentalCalculation);
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.Second:
                    // Per-second registration happens only when the data object's
                    // InitCollectionsBeforeCalculations entry for this parameter is false. When it
                    // is true, this branch adds nothing to the result map and sets no flag. The
                    // map must hold a value for this parameter in either case.
                    if (dataObject.InitCollectionsBeforeCalculations[parameter] == false)
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMSNonFundamental = true;
                        var calculatedGroupSignalCollection = groupCollection.InitiateCalculatedDataRMSNonFundamental(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calculatedGroupSignalCollection.RMSNonFundamentalCalculation);
                        // The group time-interval flag is raised only inside the guarded block, so
                        // a skipped registration does not request the interval.
                        isGroupTimeIntervalNeeded = true;
                    }
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.AGG3SEC:
                    // The 3-second aggregation sets the same ClassAParametersPerSignal flag as the
                    // per-second base and does not raise any time-interval flag.
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMSNonFundamental = true;
                    var calculatedAggregation3SecSignalCollection = groupCollection.InitiateAggregation3SecRMSNonFundamental(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedAggregation3SecSignalCollection.CalculatedDataRMSNonFundamental3SecAggregation);
                    break;
                // The 10-minute aggregation follows the 3-second branch and differs only in the
                // group collection method it calls and the result it stores.
                case FENROBEX.Data.Measurements.Enums.CalculationBase.AGG10MIN:
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMSNonFundamental = true;
                    var aggregation10MinSignalGroup = groupCollection.InitiateAggregation10MinRMSNonFundamental(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, aggregation10MinSignalGroup.CalculatedDataRMSNonFundamental10MinAggregation);
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Mirrors the non-fundamental builder, with fundamental-RMS flags, initiators and results
        /// in place of the non-fundamental ones. The same five bases are accepted, and the same
        /// half-cycle count rule and per-second guard apply.
        /// </summary>
        private static void BuildRMSFundamentalParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC:
                    // A cycle carried over from the previous data object adds one to the local
                    // count before it is doubled below.
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    // Same conversion as elsewhere here: n cycles become 2n - 1 half cycles, so 4
                    // cycles become 7 half cycles.
                    var half = sumNumberCycles * 2 - 1;
                    isHalfCycleTimeIntervalNeeded = true;
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].DoHalfCycleRMSFundamental = true;
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                    // This writes the shared IncludeDCInRMS field on the half-cycle entry, which
                    // any other half-cycle RMS builder for this signal can also turn on.
                    if (functionParametersContainer.IsIncludeDCInCalc == true)
                    {
                        calculateParametersCollections.HalfCycleSingleParameters[signalID].IncludeDCInRMS = true;
                    }

                    var calculatedHalfCycleSignalCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleRMSFundamental(signalID, half, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedHalfCycleSignalCollection.HalfCycleRMSFundamentalCalculation);
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC:
                    isCBCTimeIntervalNeeded = true;
                    calculateParametersCollections.SimpleVirtualParameters[signalID].DoRMSFundamental = true;
                    var calculatedCBCSignalCollection = signalCollection.SignalsCycle.InitiateCalcRMSFundamental(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedCBCSignalCollection.RMSFundamentalCalculation);
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.Second:
                    // Registration is skipped entirely when the data object's
                    // InitCollectionsBeforeCalculations entry for this parameter is true.
                    if (dataObject.InitCollectionsBeforeCalculations[parameter] == false)
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMSFundamental = true;
                        var calculatedGroupSignalCollection = groupCollection.InitiateCalculatedDataRMSFundamental(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calculatedGroupSignalCollection.RMSFundamentalCalculation);
                        isGroupTimeIntervalNeeded = true;
                    }
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.AGG3SEC:
                    // Aggregated bases write the per-signal Class A flag but leave every
                    // time-interval flag as it was.
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMSFundamental = true;
                    var calculatedAggregation3SecSignalCollection = groupCollection.InitiateAggregation3SecRMSFundamental(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedAggregation3SecSignalCollection.CalculatedDataRMSFundamental3SecAggregation);
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.AGG10MIN:
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMSFundamental = true;
                    var aggregation10MinSignalGroup = groupCollection.InitiateAggregation10MinRMSFundamental(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, aggregation10MinSignalGroup.CalculatedDataRMSFundamental10MinAggregation);
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Registers total RMS for the same five bases as the fundamental and non-fundamental
        /// builders. Unlike those two, the BCYC branch also honours the include-DC option, writing
        /// it to the SimpleVirtualParameters entry instead of the half-cycle one.
        /// </summary>
        private static void BuildRMSParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded,
            ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            // Switches on the same value held in the local parameter, read through the container.
            switch (functionParametersContainer.Parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC:

                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        sumNumberCycles++;
                    }

                    // With sumNumberCycles of 3 and no carried-over cycle, this gives 5 half
                    // cycles; with a carried-over cycle it gives 7.
                    var half = sumNumberCycles * 2 - 1;
                    isHalfCycleTimeIntervalNeeded = true;
                    // Half-cycle RMS gets its own DoHalfCycleRMS flag on the entry, alongside the
                    // fundamental, non-fundamental and rolling-window flags that other builders
                    // set on it.
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].DoHalfCycleRMS = true;
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                    if (functionParametersContainer.IsIncludeDCInCalc == true)
                    {
                        calculateParametersCollections.HalfCycleSingleParameters[signalID].IncludeDCInRMS = true;
                    }

                    var calculatedHalfCycleSignalCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleRMS(signalID, half, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedHalfCycleSignalCollection.HalfCycleRMSCalculation);
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC:
                    isCBCTimeIntervalNeeded = true;
                    calculateParametersCollections.SimpleVirtualParameters[signalID].DoRMS = true;
                    // IncludeDCInRMS on SimpleVirtualParameters is separate from the half-cycle
                    // field of the same name. It is set only in this branch and never cleared.
                    if (functionParametersContainer.IsIncludeDCInCalc == true)
                    {
                        calculateParametersCollections.SimpleVirtualParameters[signalID].IncludeDCInRMS = true;
                    }

                    var calculatedCBCSignalCollection = signalCollection.SignalsCycle.InitiateCalcRMS(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedCBCSignalCollection.RMSCalculation);
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.Second:
                    // As in the other RMS builders, a true InitCollectionsBeforeCalculations entry
                    // for this parameter makes this branch register nothing.
                    if (dataObject.InitCollectionsBeforeCalculations[parameter] == false)
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMS = true;
                        // Here the group interval flag is raised before the initiation call, so it
                        // stays set even if that call throws.
                        isGroupTimeIntervalNeeded = true;
                        var calculatedGroupSignalCollection = groupCollection.InitiateCalculatedDataRMS(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calculatedGroupSignalCollection.RMSCalculation);
                    }
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.AGG3SEC:
                    // The 3-second aggregation reuses the DoRMS Class A flag that the per-second
                    // base sets, so both bases turn on the same per-signal work.
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMS = true;
                    var calculatedAggregation3SecSignalCollection = groupCollection.InitiateAggregation3SecRMS(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calculatedAggregation3SecSignalCollection.CalculatedDataRMS3SecAggregation);
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.AGG10MIN:
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoRMS = true;
                    var aggregation10MinSignalGroup = groupCollection.InitiateAggregation10MinRMS(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, aggregation10MinSignalGroup.CalculatedDataRMS10MinAggregation);
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }

        /// <summary>
        /// Registers the rolling-window RMS and accepts only BHCYC. It uses the same half-cycle
        /// count and include-DC rule as the half-cycle RMS builders, but raises the rolling-window
        /// interval flag instead of the half-cycle one.
        /// </summary>
        private static void BuildRMSRollingWindowParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection,
            int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded,
            ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var dataObject = functionParametersContainer.DataObject;

            if (functionParametersContainer.Parameter.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC)
            {
                if (isExistsLastCycleFromPrevDataObject)
                {
                    sumNumberCycles++;
                }

                // For example, 6 cycles plus a carried-over cycle gives 7, which yields 13 half
                // cycles passed to the rolling-window initiation.
                var half = sumNumberCycles * 2 - 1;
                // The half-cycle interval flag is not raised here; only the rolling-window
                // interval is requested.
                isRMSRWTimeIntervalNeeded = true;
                // DoRMSRW lives on the same half-cycle entry as the other half-cycle RMS flags,
                // and the sample count written next overwrites any value those builders stored.
                calculateParametersCollections.HalfCycleSingleParameters[signalID].DoRMSRW = true;
                calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;
                if (functionParametersContainer.IsIncludeDCInCalc == true)
                {
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].IncludeDCInRMS = true;
                }

                var calculatedHalfCycleSignalCollection = signalCollection.SignalsCycle.InitiateCalcHalfCycleRMSRW(signalID, half, parameter.Quantity, parameter.AvgType);
                tempCalculatedParameters.Add(parameter, calculatedHalfCycleSignalCollection.RMSRWCalculation);
            }
            else
            {
                // Any base other than BHCYC is rejected, including BCYC, which the other RMS
                // builders here accept.
                throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString() + "for the group: " + parameter.Group.ToString());
            }
        }
    }
}
