/*
 * Turns one requested parameter for one signal into a registered calculation object. The parameter
 * kinds are harmonic RMS percentage, interharmonic RMS, interharmonic amplitude and interharmonic
 * angle. Every builder unpacks the same container and switches on the parameter's calculation
 * base. It raises a "do" flag on the matching per-signal settings in the shared
 * calculated-parameters collections, asks the signal or group collection to initiate calculated
 * data or an aggregation, and adds the returned object to the container's temporary map keyed by
 * the parameter. A HarmonicNum of -1 selects the all-harmonics object and any other value a
 * single-harmonic one; the ref boolean flags report which time intervals are needed, and any
 * unlisted base throws NotSupportedException.
 */
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Server.MathProcessor.Data;
using System;

namespace FENROBEX.Server.MathProcessor.Utils
{
    static partial class ParameterBuilderUtils
    {
        #region Build parameters helper methods

        #region BuildHRMSPresentageParameter
        /// <summary>
        /// Builds a harmonic RMS percentage parameter on the sub-group path for three bases: the
        /// per-cycle 3-second base and the 3-second and 10-minute aggregations. All three set
        /// DoHRMSPercentage on the signal's Class A settings. Only the per-cycle base is skipped
        /// when the data object marks the parameter as already initialized, and only that base sets
        /// isGroupTimeIntervalNeeded. The aggregation bases raise no interval flag and run on every
        /// call.
        /// </summary>
        private static void BuildHRMSPresentageParameter(BuildParameterFunctionContainer functionParametersContainer,
                                                        ref CalculatedParametersCollections calculateParametersCollections,
                                                        ref SignalCollection signalCollection,
                                                        ref SignalGroupsCollection groupCollection,
                                                        int sumNumberCycles,
                                                        bool isExistsLastCycleFromPrevDataObject,
                                                        ref bool isCycleWaveformTimeIntervalNeeded,
                                                        ref bool isCBCTimeIntervalNeeded,
                                                        ref bool isGroupTimeIntervalNeeded,
                                                        ref bool isGroupWaveformTimeIntervalNeeded,
                                                        ref bool isHalfCycleTimeIntervalNeeded,
                                                        ref bool isRMSRWTimeIntervalNeeded)
        {
            // The container carries everything specific to this one parameter; results go into its
            // TempCalculatedParameters map, while calculateParametersCollections only receives the
            // flag.
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            // This is the map the built object is added to, keyed by the parameter, so each
            // builder call contributes at most one entry.
            var calculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var mathProcessorDataObject = functionParametersContainer.DataObject;
            // CalcultionBase decides which collection builds the object, which initiate method is
            // used and which time-interval flag, if any, is raised.
            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.GroupCyc3SecAgg:

                    // InitCollectionsBeforeCalculations is indexed by the parameter itself. When
                    // it is true, the whole case is skipped: no flag is set, nothing is added to
                    // the temporary map, and isGroupTimeIntervalNeeded keeps whatever value the
                    // caller passed in.
                    if (!mathProcessorDataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        // The flag is per signal, so several HRMS percentage parameters on the
                        // same signal all set the same bool to true.
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoHRMSPercentage = true;

                        // -1 is the marker for all harmonics. HarmonicNum 5 builds the object for
                        // harmonic 5 only, while -1 builds the object holding every harmonic. The
                        // same number goes both to the initiate call and to the accessor on its
                        // result, so the two must agree.
                        if (parameter.HarmonicNum.Value != -1)
                        {
                            // The initiate call receives the cycle count, quantity, harmonic
                            // number and averaging type from the parameter.
                            var calculatedData = groupCollection.InitiateCalculatedDataSingleHRMSPercentageSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                            // The stored object is not the initiated data itself but the
                            // per-harmonic calculation that the data returns for this harmonic
                            // number.
                            calculatedParameters.Add(parameter, calculatedData.SingleRMSPercentageHarmonicsSubGroupCalculation(parameter.HarmonicNum.Value));
                        }
                        else
                        {
                            // The all-harmonics path passes no harmonic number to the initiate
                            // call.
                            var calculatedData = groupCollection.InitiateAllHRMSPercentageSubGroupCalculatedData(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            // The stored object here is a property of the data rather than the
                            // result of a per-harmonic method.
                            calculatedParameters.Add(parameter, calculatedData.CalculatedDataAllHRMSPercentageSubGroup);
                        }

                        // This is set only inside the guarded branch, so a parameter that was
                        // already initialized does not request the group time interval from this
                        // call.
                        isGroupTimeIntervalNeeded = true;
                    }

                    break;

                // Unlike the per-cycle base, the 3-second aggregation is built without checking
                // InitCollectionsBeforeCalculations and raises no time-interval flag.
                case FENROBEX.Data.Measurements.Enums.CalculationBase.Group3SecAgg:
                    // This is the same DoHRMSPercentage flag as in the per-cycle case, so a signal
                    // with both per-cycle and aggregated HRMS percentage parameters shares one
                    // flag.
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoHRMSPercentage = true;

                    if (parameter.HarmonicNum.Value != -1)
                    {
                        // The aggregation object comes from the group collection with the same
                        // cycle count, quantity, harmonic and averaging type.
                        var aggregation = groupCollection.InitiateAggregation3SecSingleHRMSPercentageSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                        // What is stored is the aggregation's 3-second calculated data for the
                        // chosen harmonic, not the aggregation object.
                        calculatedParameters.Add(parameter, aggregation.CalculatedDataSubGroupHRMSPercentage3SecAggregation(parameter.HarmonicNum.Value));
                    }
                    else
                    {
                        // All-harmonics 3-second aggregation; no harmonic number is passed.
                        var aggregation = groupCollection.InitiateAggregation3SecAllHRMPercentageSSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        // The property read here holds all harmonics, matching the -1 request.
                        calculatedParameters.Add(parameter, aggregation.CalculatedDataSubGroupAllHRMSPercentage3SecAggregation);
                    }

                    break;

                // The 10-minute case mirrors the 3-second case step for step, calling only the
                // 10-minute initiate methods and accessors.
                case FENROBEX.Data.Measurements.Enums.CalculationBase.Group10MinAgg:
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoHRMSPercentage = true;

                    if (parameter.HarmonicNum.Value != -1)
                    {
                        // Single-harmonic 10-minute aggregation, keyed by the same HarmonicNum
                        // passed to its accessor on the next line.
                        var aggregation = groupCollection.InitiateAggregation10MinHRMSPercentageSingleSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                        calculatedParameters.Add(parameter, aggregation.CalculatedDataSubGroupHRMSPercentage10MinAggregation(parameter.HarmonicNum.Value));
                    }
                    else
                    {
                        // All-harmonics 10-minute aggregation, stored through its all-harmonics
                        // property.
                        var aggregation = groupCollection.InitiateAggregation10MinHRMPercentageAllSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        calculatedParameters.Add(parameter, aggregation.CalculatedDataSubGroupAllHRMSPercentage10MinAggregation);
                    }

                    break;

                // Any other base is rejected here, including the BHCYC and CycBinCnt bases handled
                // by the in-cycle builder.
                default:
                    // The message names both the rejected calculation base and the parameter's
                    // group.
                    throw new NotSupportedException(string.Concat(
                        "Not supported type of CalculationBase of ", parameter.CalcultionBase.ToString(), "for the group: ", parameter.Group.ToString()));
            }
        }
        #endregion

        #region Build HRMS Parameter (Revaluate only the RMS parameter for the aggregation in cycle)
        /// <summary>
        /// Builds the HRMS percentage parameter for cycle-level bases from the signal collection's
        /// per-cycle signals instead of the group collection. BHCYC widens the cycle window, writes
        /// half-cycle settings and sets isHalfCycleTimeIntervalNeeded. CycBinCnt keeps the cycle
        /// count and sets isCBCTimeIntervalNeeded. Neither case consults
        /// InitCollectionsBeforeCalculations, so both run on every call.
        /// </summary>
        private static void BuildHRMSPresentageInCYCParameter(BuildParameterFunctionContainer functionParametersContainer,
                                                                ref CalculatedParametersCollections calculateParametersCollections,
                                                                ref SignalCollection signalCollection,
                                                                ref SignalGroupsCollection groupCollection,
                                                                int sumNumberCycles,
                                                                bool isExistsLastCycleFromPrevDataObject,
                                                                ref bool isCycleWaveformTimeIntervalNeeded,
                                                                ref bool isCBCTimeIntervalNeeded,
                                                                ref bool isGroupTimeIntervalNeeded,
                                                                ref bool isGroupWaveformTimeIntervalNeeded,
                                                                ref bool isHalfCycleTimeIntervalNeeded,
                                                                ref bool isRMSRWTimeIntervalNeeded)
        {
            // The same four values are unpacked as in the group builders, so every builder reads
            // its inputs from the container in the same way.
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var calculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var mathProcessorDataObject = functionParametersContainer.DataObject;
            // Only BHCYC and CycBinCnt are handled here; each writes to a different per-signal
            // settings collection.
            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC:
                    // A last cycle carried over from the previous data object is counted into the
                    // window built here.
                    if (isExistsLastCycleFromPrevDataObject)
                    {
                        // sumNumberCycles is a by-value copy, so this increment only widens the
                        // window built in this case and is not seen by the caller or by other
                        // builders. For example, 10 cycles plus a carried-over cycle become 11.
                        sumNumberCycles++;
                    }
                    //the window of half cycle equal to two window of cycle minus one sample 
                    //for example - to the RMS prameter need in half cycle window contains (184 + 184 - 1) * 10.24 
                    //and for RMS prameter need in Any cycle window contains (88 + 88 - 1) * 10.24
                    var numberCycleForHalfCycleCalculation = sumNumberCycles * 2 - 1 ;

                    // The flag is raised on HalfCycleSingleParameters, not on the Class A
                    // per-signal settings used by the group builders.
                    calculateParametersCollections.HalfCycleSingleParameters[signalID].DoHalfCycleHRMSPresentage = true;

                    //create HRMS Pre. for half cycle parameter, the new section
                    //the history information about RMS prameter for half cycle window, additional to the main section
                    //needs to be acquired in the correct marker from the collection of the main section, because it can be different
                    //for each section
                    if (parameter.HarmonicNum.Value != -1)
                    {
                        // Both branches copy the data object's samples-per-cycle count into the
                        // half-cycle settings, so the waveform length is stored whichever harmonic
                        // choice is made.
                        calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = mathProcessorDataObject.NumberOfSamplesForWavePerCycle;

                        // The doubled count computed above, not sumNumberCycles, sizes this
                        // half-cycle data. Continuing the example, 11 cycles give 11 * 2 - 1 = 21,
                        // and without the carried-over cycle 10 give 19.
                        var calculatedData = signalCollection.SignalsCycle.InitiateCalcHalfCycleSingleHRMSPercentage(signalID, numberCycleForHalfCycleCalculation, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                        // As elsewhere, the stored object is the single-harmonic calculation
                        // returned for HarmonicNum.
                        calculatedParameters.Add(parameter, calculatedData.SingleHalfCycleHRMSPercentageCalculation(parameter.HarmonicNum.Value));
                    }
                    else
                    {
                        calculateParametersCollections.HalfCycleSingleParameters[signalID].NumberOfSamplesInWaveform = mathProcessorDataObject.NumberOfSamplesForWavePerCycle;

                        // All-harmonics half-cycle data uses the same doubled window and takes no
                        // harmonic number.
                        var calculatedData = signalCollection.SignalsCycle.InitiateCalcHalfCycleAllHRMSPercentage(signalID, numberCycleForHalfCycleCalculation, parameter.Quantity, parameter.AvgType);
                        // The stored object is the half-cycle all-harmonics property of the
                        // initiated data.
                        calculatedParameters.Add(parameter, calculatedData.CalculatedDataHalfCycleHRMSPercentageAll);
                    }

                    // Because this builder has no initialization guard, this flag is raised for
                    // every BHCYC parameter passed in.
                    isHalfCycleTimeIntervalNeeded = true;

                    break;

                // The cycle-bin case uses the unadjusted sumNumberCycles; the carried-over cycle
                // and the doubling apply only to the BHCYC window.
                case FENROBEX.Data.Measurements.Enums.CalculationBase.CycBinCnt:
                    // Here the flag sits on SimpleVirtualParameters, a third per-signal settings
                    // collection besides the Class A and half-cycle ones.
                    calculateParametersCollections.SimpleVirtualParameters[signalID].DoHRMSPercentage = true;

                    //the signal spectrum parameter
                    if (parameter.HarmonicNum.Value != -1)
                    {
                        // Same -1 rule: a specific harmonic builds single-harmonic cycle data and
                        // stores the calculation it returns for that number.
                        var calculatedData = signalCollection.SignalsCycle.InitiateCalcSingleHRMSPercentage(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                        calculatedParameters.Add(parameter, calculatedData.SingleHarmonicsRMSPercentageCalculation(parameter.HarmonicNum.Value));
                    }
                    else
                    {
                        // All-harmonics cycle data, stored through its all-harmonics property.
                        var calculatedData = signalCollection.SignalsCycle.InitiateCalcAllHRMSPercentageData(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        calculatedParameters.Add(parameter, calculatedData.CalculatedDataRMSPercentageAllHarmonics);
                    }

                    // Within these builders only this case sets isCBCTimeIntervalNeeded.
                    isCBCTimeIntervalNeeded = true;
                    break;
                // Group-based bases such as the 3-second and 10-minute aggregations are not
                // accepted by this builder and end here.
                default:
                    throw new NotSupportedException(string.Concat(
                        "Not supported type of CalculationBase of ", parameter.CalcultionBase.ToString(), "for the group: ", parameter.Group.ToString()));
            }

        }
        #endregion

        #region BuildHRMSPresentageGroupParameter
        /// <summary>
        /// Builds the group form of the HRMS percentage parameter. It differs from the sub-group
        /// builder in the flag it raises, DoHRMSPercentageGroup, and in the group-level initiate
        /// methods. It accepts only the per-cycle 3-second base and keeps the same initialization
        /// guard.
        /// </summary>
        private static void BuildHRMSPresentageGroupParameter(BuildParameterFunctionContainer functionParametersContainer,
                                                                ref CalculatedParametersCollections calculateParametersCollections,
                                                                ref SignalCollection signalCollection,
                                                                ref SignalGroupsCollection groupCollection,
                                                                int sumNumberCycles,
                                                                bool isExistsLastCycleFromPrevDataObject,
                                                                ref bool isCycleWaveformTimeIntervalNeeded,
                                                                ref bool isCBCTimeIntervalNeeded,
                                                                ref bool isGroupTimeIntervalNeeded,
                                                                ref bool isGroupWaveformTimeIntervalNeeded,
                                                                ref bool isHalfCycleTimeIntervalNeeded,
                                                                ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var calculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var mathProcessorDataObject = functionParametersContainer.DataObject;
            // Only the per-cycle 3-second base is listed, so the aggregated bases that the
            // sub-group builder accepts reach the default and throw.
            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.GroupCyc3SecAgg:

                    // As in the sub-group builder, a parameter already marked as initialized
                    // leaves the flags and the map untouched.
                    if (!mathProcessorDataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        // The group flag is separate from DoHRMSPercentage, so the sub-group and
                        // group forms can be requested independently for the same signal.
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoHRMSPercentageGroup = true;

                        if (parameter.HarmonicNum.Value != -1)
                        {
                            // Single-harmonic group data; the stored object is its per-harmonic
                            // calculation for HarmonicNum.
                            var calculatedData = groupCollection.InitiateCalculatedDataSingleRMSPercentageHarmonicGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                            calculatedParameters.Add(parameter, calculatedData.SingleRMSPercentageHarmonicsGroupCalculation(parameter.HarmonicNum.Value));
                        }
                        else
                        {
                            // All-harmonics group data, stored through its group all-harmonics
                            // property.
                            var calculatedData = groupCollection.InitiateCalculatedDataAllRMSPercentageHarmonicsGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            calculatedParameters.Add(parameter, calculatedData.CalculatedDataRMSPercentageHarmonicsGroupAll);
                        }

                        // The group time interval is requested only when this branch actually
                        // built an object.
                        isGroupTimeIntervalNeeded = true;
                    }

                    break;

                default:
                    throw new NotSupportedException(string.Concat(
                        "Not supported type of CalculationBase of ", parameter.CalcultionBase.ToString(), "for the group: ", parameter.Group.ToString()));
            }
        }
        #endregion

        #region BuildIHRMSParameter
        /// <summary>
        /// Builds interharmonic RMS parameters with the same three-base layout as the HRMS
        /// percentage sub-group builder, raising DoIHRMS instead. Only the per-cycle 3-second base
        /// checks InitCollectionsBeforeCalculations and sets isGroupTimeIntervalNeeded; both
        /// aggregations run unguarded and set no flag.
        /// </summary>
        private static void BuildIHRMSParameter(BuildParameterFunctionContainer functionParametersContainer,
                                                ref CalculatedParametersCollections calculateParametersCollections,
                                                ref SignalCollection signalCollection,
                                                ref SignalGroupsCollection groupCollection,
                                                int sumNumberCycles,
                                                bool isExistsLastCycleFromPrevDataObject,
                                                ref bool isCycleWaveformTimeIntervalNeeded,
                                                ref bool isCBCTimeIntervalNeeded,
                                                ref bool isGroupTimeIntervalNeeded,
                                                ref bool isGroupWaveformTimeIntervalNeeded,
                                                ref bool isHalfCycleTimeIntervalNeeded,
                                                ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var calculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var mathProcessorDataObject = functionParametersContainer.DataObject;
            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.GroupCyc3SecAgg:

                    // An already-initialized parameter skips flag, map entry and interval request
                    // together.
                    if (!mathProcessorDataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        //create iRMS, iRMSAG parameters...
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoIHRMS = true;

                        // -1 again means all; any other number is passed unchanged to the
                        // interharmonic initiate call and to its accessor.
                        if (parameter.HarmonicNum.Value != -1)
                        {
                            var calculatedData = groupCollection.InitiateCalculatedDataSingleInterHarmonicSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                            // The stored object is the per-interharmonic calculation for this
                            // number, not the initiated data.
                            calculatedParameters.Add(parameter, calculatedData.SingleInterHarmonicsSubGroupCalculation(parameter.HarmonicNum.Value));
                        }
                        else
                        {
                            var calculatedData = groupCollection.InitiateAllInterHarmonicsSubGroupCalculatedData(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            // All-interharmonics data is stored through its property.
                            calculatedParameters.Add(parameter, calculatedData.CalculatedDataInterHarmonicsSubGroupAll);
                        }

                        // The group time interval is requested only from the guarded per-cycle
                        // branch.
                        isGroupTimeIntervalNeeded = true;
                    }

                    break;

                // The 3-second interharmonic aggregation has no guard and sets no interval flag.
                case FENROBEX.Data.Measurements.Enums.CalculationBase.Group3SecAgg:
                    // This is the same DoIHRMS flag as the per-cycle case, shared per signal.
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoIHRMS = true;

                    if (parameter.HarmonicNum.Value != -1)
                    {
                        var aggregation = groupCollection.InitiateAggregation3SecSingleInterHarmonicSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                        // The aggregation's 3-second data for the chosen interharmonic number is
                        // what enters the map.
                        calculatedParameters.Add(parameter, aggregation.CalculatedDataInterHarmonicSubGroup3SecAggregation(parameter.HarmonicNum.Value));
                    }
                    else
                    {
                        var aggregation = groupCollection.InitiateAggregation3SecAllInterHarmonicsSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        // The all-interharmonics 3-second object is read from a property of the
                        // aggregation rather than from a method taking a number.
                        calculatedParameters.Add(parameter, aggregation.CalculatedDataInterHarmonicSubGroupAllRMS3SecAggregation);
                    }

                    break;

                // The 10-minute case follows the 3-second case exactly, using the 10-minute
                // initiate methods and accessors.
                case FENROBEX.Data.Measurements.Enums.CalculationBase.Group10MinAgg:
                    calculateParametersCollections.ClassAParametersPerSignal[signalID].DoIHRMS = true;

                    if (parameter.HarmonicNum.Value != -1)
                    {
                        var aggregation = groupCollection.InitiateAggregation10MinSingleInterHarmonicSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                        // Stores the 10-minute data for the chosen interharmonic number.
                        calculatedParameters.Add(parameter, aggregation.CalculatedDataInterHarmonicSubGroup10MinAggregation(parameter.HarmonicNum.Value));
                    }
                    else
                    {
                        var aggregation = groupCollection.InitiateAggregation10MinAllInterHarmonicsSubGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        // The all-interharmonics 10-minute object comes from the aggregation's
                        // property.
                        calculatedParameters.Add(parameter, aggregation.CalculatedDataInterHarmonicSubGroupAllRMS10MinAggregation);
                    }

                    break;

                default:
                    throw new NotSupportedException(string.Concat(
                        "Not supported type of CalculationBase of ", parameter.CalcultionBase.ToString(), "for the group: ", parameter.Group.ToString()));
            }
        }
        #endregion

        #region BuildIHRMSGParameter


        /// <summary>
        /// Group form of the interharmonic RMS builder. It accepts only the per-cycle 3-second
        /// base, raises DoIHRMSG, and keeps the initialization guard and the group time-interval
        /// request.
        /// </summary>
        private static void BuildIHRMSGParameter(BuildParameterFunctionContainer functionParametersContainer,
                                                ref CalculatedParametersCollections calculateParametersCollections,
                                                ref SignalCollection signalCollection,
                                                ref SignalGroupsCollection groupCollection,
                                                int sumNumberCycles,
                                                bool isExistsLastCycleFromPrevDataObject,
                                                ref bool isCycleWaveformTimeIntervalNeeded,
                                                ref bool isCBCTimeIntervalNeeded,
                                                ref bool isGroupTimeIntervalNeeded,
                                                ref bool isGroupWaveformTimeIntervalNeeded,
                                                ref bool isHalfCycleTimeIntervalNeeded,
                                                ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var calculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var mathProcessorDataObject = functionParametersContainer.DataObject;
            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.GroupCyc3SecAgg:

                    // When the parameter is already marked as initialized, nothing is built or
                    // flagged.
                    if (!mathProcessorDataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoIHRMSG = true;

                        if (parameter.HarmonicNum.Value != -1)
                        {
                            // Single-interharmonic group data; the stored object is its
                            // calculation for HarmonicNum.
                            var calculatedData = groupCollection.InitiateCalculatedDataSingleInterHarmonicGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                            calculatedParameters.Add(parameter, calculatedData.SingleInterHarmonicsGroupCalculation(parameter.HarmonicNum.Value));
                        }
                        else
                        {
                            // All-interharmonics group data, stored through its property.
                            var calculatedData = groupCollection.InitiateCalculatedDataAllInterHarmonicsGroup(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            calculatedParameters.Add(parameter, calculatedData.CalculatedDataInterHarmonicsGroupAll);
                        }

                        // Set only when an object was built in this branch.
                        isGroupTimeIntervalNeeded = true;
                    }

                    break;

                default:
                    throw new NotSupportedException(string.Concat(
                        "Not supported type of CalculationBase of ", parameter.CalcultionBase.ToString(), "for the group: ", parameter.Group.ToString()));
            }
        }
        #endregion

        #region BuildIHRMSBParameter
        /// <summary>
        /// Builds interharmonic amplitude parameters for the per-cycle 3-second base only, raising
        /// DoIHRMSB. It uses the same guard and -1 rule as the other group builders.
        /// </summary>
        private static void BuildIHRMSBParameter(BuildParameterFunctionContainer functionParametersContainer,
                                                ref CalculatedParametersCollections calculateParametersCollections,
                                                ref SignalCollection signalCollection,
                                                ref SignalGroupsCollection groupCollection,
                                                int sumNumberCycles,
                                                bool isExistsLastCycleFromPrevDataObject,
                                                ref bool isCycleWaveformTimeIntervalNeeded,
                                                ref bool isCBCTimeIntervalNeeded,
                                                ref bool isGroupTimeIntervalNeeded,
                                                ref bool isGroupWaveformTimeIntervalNeeded,
                                                ref bool isHalfCycleTimeIntervalNeeded,
                                                ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var calculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var mathProcessorDataObject = functionParametersContainer.DataObject;
            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.GroupCyc3SecAgg:

                    // An already-initialized parameter leaves everything as it was.
                    if (!mathProcessorDataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoIHRMSB = true;

                        if (parameter.HarmonicNum.Value != -1)
                        {
                            // The single-interharmonic amplitude initiate call takes the usual
                            // cycle count, quantity, number and averaging type.
                            var calculatedData = groupCollection.InitiateCalculatedDataSingleInterHarmonicAmplitude(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                            calculatedParameters.Add(parameter, calculatedData.SingleInterHarmonicsAmplitudeCalculation(parameter.HarmonicNum.Value));
                        }
                        else
                        {
                            // Only the all-interharmonics amplitude path passes the container's
                            // FreqSystemNominal to the initiate call; the single-number path does
                            // not.
                            var calculatedData = groupCollection.InitiateAllInterHarmonicsAmplitudeCalculatedData(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType, functionParametersContainer.FreqSystemNominal);
                            // The stored object is the all-interharmonics amplitude property of
                            // the initiated data.
                            calculatedParameters.Add(parameter, calculatedData.CalculatedDataInterHarmonicsAmplitudeAll);
                        }

                        // The group time interval is requested only when an amplitude object was
                        // built.
                        isGroupTimeIntervalNeeded = true;
                    }

                    break;

                default:
                    throw new NotSupportedException(string.Concat(
                        "Not supported type of CalculationBase of ", parameter.CalcultionBase.ToString(), "for the group: ", parameter.Group.ToString()));
            }

        }
        #endregion

        #region BuildInterHarmonicAngleParameter
        /// <summary>
        /// Builds interharmonic angle parameters for the per-cycle 3-second base only, raising
        /// DoInterHarmonicAngle. It has the same structure as the amplitude builder, including the
        /// nominal frequency passed only on the all-interharmonics path.
        /// </summary>
        private static void BuildInterHarmonicAngleParameter(BuildParameterFunctionContainer functionParametersContainer,
                                                            ref CalculatedParametersCollections calculateParametersCollections,
                                                            ref SignalCollection signalCollection,
                                                            ref SignalGroupsCollection groupCollection,
                                                            int sumNumberCycles,
                                                            bool isExistsLastCycleFromPrevDataObject,
                                                            ref bool isCycleWaveformTimeIntervalNeeded,
                                                            ref bool isCBCTimeIntervalNeeded,
                                                            ref bool isGroupTimeIntervalNeeded,
                                                            ref bool isGroupWaveformTimeIntervalNeeded,
                                                            ref bool isHalfCycleTimeIntervalNeeded,
                                                            ref bool isRMSRWTimeIntervalNeeded)
        {
            var parameter = functionParametersContainer.Parameter;
            var signalID = functionParametersContainer.SignalID;
            var calculatedParameters = functionParametersContainer.TempCalculatedParameters;
            var mathProcessorDataObject = functionParametersContainer.DataObject;
            switch (parameter.CalcultionBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.GroupCyc3SecAgg:

                    // As in the other group builders, a parameter already marked as initialized is
                    // skipped entirely.
                    if (!mathProcessorDataObject.InitCollectionsBeforeCalculations[parameter])
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoInterHarmonicAngle = true;

                        if (parameter.HarmonicNum.Value != -1)
                        {
                            // The single-interharmonic angle data is initiated without the nominal
                            // frequency.
                            var calculatedData = groupCollection.InitiateCalculatedDataSingleInterHarmonicAngle(signalID, sumNumberCycles, parameter.Quantity, parameter.HarmonicNum.Value, parameter.AvgType);
                            // The stored object is the angle calculation for HarmonicNum.
                            calculatedParameters.Add(parameter, calculatedData.SingleInterHarmonicsAngleCalculation(parameter.HarmonicNum.Value));
                        }
                        else
                        {
                            // The container's FreqSystemNominal is passed here, as for the
                            // all-interharmonics amplitude data.
                            var calculatedData = groupCollection.InitiateAllInterHarmonicsAngleCalculatedData(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType, functionParametersContainer.FreqSystemNominal);
                            calculatedParameters.Add(parameter, calculatedData.CalculatedDataInterHarmonicsAngleAll);
                        }

                        // The group time interval is requested only from this guarded branch.
                        isGroupTimeIntervalNeeded = true;
                    }

                    break;

                // Any base other than the per-cycle 3-second one, including both aggregations,
                // throws here.
                default:
                    throw new NotSupportedException(string.Concat(
                        "Not supported type of CalculationBase of ", parameter.CalcultionBase.ToString(), "for the group: ", parameter.Group.ToString()));
            }

        }
        #endregion

        #endregion Build parameters helper methods
    }
}
