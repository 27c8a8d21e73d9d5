/*
 * Builds, for one requested measurement parameter on one signal, the calculation object that
 * matches the parameter's calculation base, and records it in the container's temporary
 * parameter-to-data dictionary. Each builder also sets the matching Do flag on the per-signal
 * entry of the calculated-parameter collections, and raises through its ref arguments the
 * time-interval flags the caller must act on. Positive, negative and zero sequence, zero unbalance
 * and unbalance each handle half-cycle, cycle, Class A cycle, 3-second and 10-minute bases, and
 * throw on any other base. Resistance handles only the cycle base.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.CycleCollections.Collections;
using FENROBEX.Node.MathTools.ClassACalculation.Collections;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ClassACalculation;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using System.Collections.Concurrent;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        #region Positive

        /// <summary>
        /// Sets up a positive-sequence calculation for the signal in the container. Flags are only
        /// ever set to true here, never cleared, so across several builder calls each ref flag ends
        /// up true if any call asked for it. The collections are passed by ref but are never
        /// reassigned; only their members are changed.
        /// </summary>
        private static void BuildPositiveSequenceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections, 
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
           ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            // The parameter is both the switch subject and the dictionary key under which the new
            // calculation result is stored.
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            // Each case chooses the collection that creates the calculator (cycle signals or
            // signal groups) and the per-signal settings object whose flag is switched on.
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    {

                        // sumNumberCycles is passed by value, so this increment only affects the
                        // interval count below and is not seen by the caller. It adds the cycle
                        // carried over from the previous data object.
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        // A half-cycle series over n cycles is sized as 2n - 1 intervals. For
                        // example, 10 cycles give 19, and with a carried-over cycle 11 cycles give
                        // 21. Zero cycles with no carried cycle give -1.
                        int numberOfTimeIntervals = sumNumberCycles * 2 - 1;

                        // Asks the caller to produce half-cycle time intervals for the calculator
                        // created below.
                        isHalfCycleTimeIntervalNeeded = true;
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].DoPosistiveSequenceHalfCycle = true;
                        // The half-cycle settings get the per-cycle waveform sample count from the
                        // data object. Every half-cycle builder in this file writes the same
                        // value, so repeated calls for the same signal leave it unchanged.
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        // This case passes the interval count instead of the cycle count, unlike
                        // the other bases.
                        CalculatedBaseSignalCollection calcHalfCyclePositiveSequence = signalCollection.SignalsCycle.InitiateCalcPositiveSequenceHalfCycle(signalID, numberOfTimeIntervals, parameter.Quantity, parameter.AvgType);
                        // Dictionary.Add throws ArgumentException if this parameter is already a
                        // key, so each parameter can be built only once per temporary dictionary.
                        tempCalculatedParameters.Add(parameter, calcHalfCyclePositiveSequence.HalfCyclePositiveSequenceCalculation);
                        break;
                    }
                // Whole-cycle base: uses the cycle count exactly as passed, with no adjustment for
                // a carried-over cycle.
                case CalculationBase.BCYC:
                    {
                        calculateParametersCollections.TripleSignalParameters[signalID].DoPosistiveSequence = true;

                        // The calculator comes from the cycle signal collection and is sized by
                        // the number of cycles.
                        CalculatedBaseSignalCollection calcCyclePositiveSequence = signalCollection.SignalsCycle.InitiateCalcPositiveSequence(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcCyclePositiveSequence.PositiveSequenceCalculation);

                        // Asks the caller for cycle-by-cycle time intervals. The flag is raised
                        // after the Add, so if Add throws on a duplicate key the flag stays as it
                        // was.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                // Class A per-cycle base. All work is skipped when the data object marks this
                // parameter for collection initialisation before calculations. In that case
                // nothing is added to the dictionary and no flag is raised.
                case CalculationBase.AggregationCycle:
                    {
                        //Class A

                        if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                        {
                            //single entries calcs
                            calculateParametersCollections.ClassAParametersPerSignal[signalID].DoPosistiveSequence = true;

                            // Here the calculator is created by the signal-group collection rather
                            // than the cycle signal collection.
                            CalculatedBaseSignalCollection calcGroupPositiveSequence = groupCollection.InitiateCalculatedDataPositiveSequence(signalID,
                                sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calcGroupPositiveSequence.PositiveSequenceCalculation);

                            // Group time intervals are requested only on the branch that actually
                            // created a calculator.
                            isGroupTimeIntervalNeeded = true;
                        }
                        break;
                    }
                // 3-second aggregation: sets the same Class A flag as the cycle case but is not
                // gated and raises no time-interval flag. The stored value is a member of the
                // returned SignalAggregation, not the aggregation itself.
                case CalculationBase.Aggregation3Sec:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoPosistiveSequence = true;

                        SignalAggregation calc3SecondsPositiveSequenceAggregation = groupCollection.InitiateAggregation3SecPositiveSequence(signalID, sumNumberCycles,
                        parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add((StandardMeasurementParameter)parameter, calc3SecondsPositiveSequenceAggregation.CalculatedDataPositiveSequence3SecAggregation);
                        break;
                    }
                // 10-minute aggregation follows the same pattern as the 3-second case, using the
                // 10-minute initiator and result member.
                case CalculationBase.Aggregation10Min:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoPosistiveSequence = true;

                        SignalAggregation calcPositiveSequenceAggregation10Min = groupCollection.InitiateAggregation10MinPositiveSequence(signalID, sumNumberCycles,
                        parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add((StandardMeasurementParameter)parameter, calcPositiveSequenceAggregation10Min.CalculatedDataPositiveSequence10MinAggregation);
                        break;
                    }

                // Any other base (including ones handled by other builders) is rejected with a
                // message naming the base and the parameter's group.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }
        #endregion

        #region Negative

        /// <summary>
        /// Sets up a negative-sequence calculation and has the same branching, gating and flag
        /// behaviour as the positive-sequence builder. Only the Do flags, initiators and result
        /// members differ.
        /// </summary>
        private static void BuildNegativeSequenceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
           ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            // Branches on the parameter's calculation base. The half-cycle, cycle and Class A
            // cycle branches raise a time-interval flag; the 3-second and 10-minute branches do
            // not.
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    {
                        // Local adjustment only, for the carried-over cycle; the caller's count is
                        // unchanged.
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }

                        // For example, 5 cycles give 9 half-cycle intervals, or 11 if a
                        // carried-over cycle makes it 6.
                        int numberOfTimeIntervals = sumNumberCycles * 2 - 1;

                        isHalfCycleTimeIntervalNeeded = true;
                        // Turns on negative-sequence half-cycle computation for this signal.
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].DoNegativeSequenceHalfCycle = true;
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        CalculatedBaseSignalCollection calcHalfCycleNegativeSequence = signalCollection.SignalsCycle.InitiateCalcNegativeSequenceHalfCycle(signalID, numberOfTimeIntervals, parameter.Quantity, parameter.AvgType);
                        // A duplicate parameter key makes Add throw after the half-cycle flags
                        // above are already set.
                        tempCalculatedParameters.Add(parameter, calcHalfCycleNegativeSequence.HalfCycleNegativeSequenceCalculation);
                        break;
                    }
                case CalculationBase.BCYC:
                    {
                        // In this branch the cycle time-interval flag is raised before the
                        // calculator is created, so it stays set even if the Add below throws.
                        isCBCTimeIntervalNeeded = true;

                        calculateParametersCollections.TripleSignalParameters[signalID].DoNegativeSequence = true;

                        // The cycle calculator is sized by the unadjusted cycle count.
                        CalculatedBaseSignalCollection calcCycleNegativeSequence = signalCollection.SignalsCycle.InitiateCalcNegativeSequence(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcCycleNegativeSequence.NegativeSequenceCalculation);
                        break;
                    }
                // Skipped when the data object marks this parameter for collection initialisation
                // before calculations, leaving the dictionary and flags untouched.
                case CalculationBase.AggregationCycle:
                    {
                        //Class A

                        if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                        {
                            //single entries calcs
                            calculateParametersCollections.ClassAParametersPerSignal[signalID].DoNegativeSequence = true;

                            // The group collection creates the negative-sequence calculator for
                            // the Class A cycle path.
                            CalculatedBaseSignalCollection calcGroupNegativeSequence = groupCollection.InitiateCalculatedDataNegativeSequence(signalID,
                                sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calcGroupNegativeSequence.NegativeSequenceCalculation);

                            isGroupTimeIntervalNeeded = true;
                        }
                        break;
                    }
                // 3-second Class A aggregation, with no time-interval flag and no gating.
                case CalculationBase.Aggregation3Sec:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoNegativeSequence = true;

                        SignalAggregation calc3SecondsNegativeSequenceAggregation = groupCollection.InitiateAggregation3SecNegativeSequence(signalID, sumNumberCycles,
                        parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add((StandardMeasurementParameter)parameter, calc3SecondsNegativeSequenceAggregation.CalculatedDataNegativeSequence3SecAggregation);
                        break;
                    }
                // 10-minute Class A aggregation; the stored value is the aggregation's 10-minute
                // negative-sequence member.
                case CalculationBase.Aggregation10Min:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoNegativeSequence = true;

                        SignalAggregation calcNegativeSequenceAggregation10Min = groupCollection.InitiateAggregation10MinNegativeSequence(signalID, sumNumberCycles,
                        parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add((StandardMeasurementParameter)parameter, calcNegativeSequenceAggregation10Min.CalculatedDataNegativeSequence10MinAggregation);
                        break;
                    }
                // Rejects any base not listed above.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }
        #endregion

        #region Zero

        /// <summary>
        /// Sets up a zero-sequence calculation along the same five-way branching as the positive
        /// and negative builders.
        /// </summary>
        private static void BuildZeroSequenceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                // Half-cycle base: the count becomes 2 × cycles - 1 after the optional
                // carried-over cycle is added. For example, 3 cycles plus a carried one give 7.
                case CalculationBase.BHCYC:
                    {
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        int numberOfTimeIntervals = sumNumberCycles * 2 - 1;

                        isHalfCycleTimeIntervalNeeded = true;
                        // Enables zero-sequence half-cycle work on the signal's half-cycle
                        // settings and, on the next line, sets the samples-per-cycle value used
                        // for them.
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].DoZeroSequenceHalfCycle = true;
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        // Created from the cycle signal collection, sized by half-cycle intervals.
                        CalculatedBaseSignalCollection calcHalfCycleZeroSequence = signalCollection.SignalsCycle.InitiateCalcZeroSequenceHalfCycle(signalID, numberOfTimeIntervals, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcHalfCycleZeroSequence.HalfCycleZeroSequenceCalculation);
                        break;
                    }
                case CalculationBase.BCYC:
                    {

                        // Whole-cycle base: turns on zero-sequence on the signal's cycle settings
                        // before creating the calculator.
                        calculateParametersCollections.TripleSignalParameters[signalID].DoZeroSequence = true;

                        CalculatedBaseSignalCollection calcCycleZeroSequence = signalCollection.SignalsCycle.InitiateCalcZeroSequence(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcCycleZeroSequence.ZeroSequenceCalculation);

                        // Cycle time intervals are requested only after the calculator has been
                        // stored.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                case CalculationBase.AggregationCycle:
                    {
                        // Skipped entirely when the data object marks the parameter for
                        // initialisation before calculations.
                        if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                        {
                            //single entries calcs
                            calculateParametersCollections.ClassAParametersPerSignal[signalID].DoZeroSequence = true;

                            // The group collection creates the zero-sequence calculator for the
                            // Class A cycle path, sized by the raw cycle count.
                            CalculatedBaseSignalCollection calcGroupZeroSequence = groupCollection.InitiateCalculatedDataZeroSequence(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calcGroupZeroSequence.ZeroSequenceCalculation);

                            isGroupTimeIntervalNeeded = true;
                        }
                        break;
                    }
                case CalculationBase.Aggregation3Sec:
                    {
                        // 3-second aggregation: sets the Class A zero-sequence flag but raises no
                        // time-interval flag.
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoZeroSequence = true;

                        SignalAggregation calc3SecondsZeroSequenceAggregation = groupCollection.InitiateAggregation3SecZeroSequence(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calc3SecondsZeroSequenceAggregation.CalculatedDataZeroSequence3SecAggregation);
                        break;
                    }
                case CalculationBase.Aggregation10Min:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoZeroSequence = true;

                        // 10-minute aggregation of the zero sequence, stored under the same
                        // parameter key.
                        SignalAggregation calcZeroSequenceAggregation10Min = groupCollection.InitiateAggregation10MinZeroSequence(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcZeroSequenceAggregation10Min.CalculatedDataZeroSequence10MinAggregation);
                        break;
                    }
                default:
                    // Unlisted bases throw NotSupportedException.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }
        #endregion

        #region ZeroUnbalance

        /// <summary>
        /// Sets up a zero-unbalance calculation. Its structure matches the sequence builders, with
        /// the ZeroUnbalance flags, initiators and result members.
        /// </summary>
        private static void BuildZeroUnbalanceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
           ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    {
                        // Only the local count changes; it includes the cycle kept from the
                        // previous data object.
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        // For example, 4 cycles give 7 intervals, or 9 when a carried-over cycle
                        // is present.
                        int numberOfTimeIntervals = sumNumberCycles * 2 - 1;

                        isHalfCycleTimeIntervalNeeded = true;
                        // Turns on zero-unbalance half-cycle work for the signal; the next line
                        // sets the samples per cycle it uses.
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].DoZeroUnbalanceHalfCycle = true;
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        // The calculator is sized by half-cycle intervals, not by cycles.
                        CalculatedBaseSignalCollection calcHalfCycleZeroUnbalance = signalCollection.SignalsCycle.InitiateCalcZeroUnbalanceHalfCycle(signalID, numberOfTimeIntervals, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcHalfCycleZeroUnbalance.HalfCycleZeroUnbalanceCalculation);
                        break;
                    }
                case CalculationBase.BCYC:
                    {

                        // Whole-cycle base: enables zero unbalance on the signal's cycle settings.
                        calculateParametersCollections.TripleSignalParameters[signalID].DoZeroUnbalance = true;

                        CalculatedBaseSignalCollection calcCycleZeroUnbalance = signalCollection.SignalsCycle.InitiateCalcZeroUnbalance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcCycleZeroUnbalance.ZeroUnbalanceCalculation);

                        // The cycle time-interval flag is raised only after a successful Add.
                        isCBCTimeIntervalNeeded = true;

                        break;
                    }
                case CalculationBase.AggregationCycle:
                    {
                        // Gated like the other Class A cycle branches: nothing happens when the
                        // parameter is marked for initialisation before calculations.
                        if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                        {
                            //single entries calcs
                            calculateParametersCollections.ClassAParametersPerSignal[signalID].DoZeroUnbalance = true;

                            // The group collection provides the Class A cycle zero-unbalance
                            // calculator.
                            CalculatedBaseSignalCollection calcGroupZeroUnbalance = groupCollection.InitiateCalculatedDataZeroUnbalance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calcGroupZeroUnbalance.ZeroUnbalanceCalculation);

                            isGroupTimeIntervalNeeded = true;
                        }
                        break;
                    }
                case CalculationBase.Aggregation3Sec:
                    {
                        // 3-second aggregation: no gating and no time-interval flag.
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoZeroUnbalance = true;

                        SignalAggregation calc3SecondsZeroUnbalanceAggregation = groupCollection.InitiateAggregation3SecZeroUnbalance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calc3SecondsZeroUnbalanceAggregation.CalculatedDataZeroUnbalance3SecAggregation);
                        break;
                    }
                case CalculationBase.Aggregation10Min:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoZeroUnbalance = true;

                        // 10-minute aggregation of zero unbalance.
                        SignalAggregation calcZeroUnbalanceAggregation10Min = groupCollection.InitiateAggregation10MinZeroUnbalance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcZeroUnbalanceAggregation10Min.CalculatedDataZeroUnbalance10MinAggregation);
                        break;
                    }
                default:
                    // Unlisted bases throw NotSupportedException.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }
        #endregion

        #region Unbalance

        /// <summary>
        /// Sets up an unbalance calculation with the same five cases and flag rules as the other
        /// sequence and unbalance builders.
        /// </summary>
        private static void BuildUnbalanceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection, ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
            ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;
            MathProcessorDataObject dataObject = functionParametersContainer.DataObject;

            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BHCYC:
                    {
                        // Increments the local cycle count only when the previous data object left
                        // a cycle to include.
                        if (isExistsLastCycleFromPrevDataObject)
                        {
                            sumNumberCycles++;
                        }
                        // For example, 8 cycles give 15 intervals, or 17 with a carried-over
                        // cycle.
                        int numberOfTimeIntervals = sumNumberCycles * 2 - 1;

                        isHalfCycleTimeIntervalNeeded = true;
                        // Enables unbalance half-cycle work; the next line sets the
                        // samples-per-cycle value, shared by every half-cycle builder for this
                        // signal.
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].DoUnbalanceHalfCycle = true;
                        calculateParametersCollections.HalfCycleTripleParameters[signalID].NumberOfSamplesInWaveform = dataObject.NumberOfSamplesForWavePerCycle;

                        // Half-cycle unbalance calculator created from the cycle signals and sized
                        // by interval count.
                        CalculatedBaseSignalCollection calcHalfCycleUnbalance = signalCollection.SignalsCycle.InitiateCalcUnbalanceHalfCycle(signalID, numberOfTimeIntervals, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcHalfCycleUnbalance.HalfCycleUnbalanceCalculation);
                        break;
                    }
                case CalculationBase.BCYC:
                    {

                        // Whole-cycle base: turns on unbalance on the signal's cycle settings.
                        calculateParametersCollections.TripleSignalParameters[signalID].DoUnbalance = true;

                        CalculatedBaseSignalCollection calcCycleUnbalance = signalCollection.SignalsCycle.InitiateCalcUnbalance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcCycleUnbalance.UnbalanceCalculation);

                        // Requests cycle-by-cycle time intervals once the calculator is stored.
                        isCBCTimeIntervalNeeded = true;
                        break;
                    }
                case CalculationBase.AggregationCycle:
                    {
                        // The Class A cycle calculator is built only when the data object does not
                        // mark this parameter for initialisation before calculations.
                        if (!dataObject.InitCollectionsBeforeCalculations[parameter])
                        {
                            //single entries calcs
                            calculateParametersCollections.ClassAParametersPerSignal[signalID].DoUnbalance = true;

                            CalculatedBaseSignalCollection calcGroupUnbalance = groupCollection.InitiateCalculatedDataUnbalance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                            tempCalculatedParameters.Add(parameter, calcGroupUnbalance.UnbalanceCalculation);

                            // Group time intervals are requested only in the branch that created a
                            // calculator.
                            isGroupTimeIntervalNeeded = true;
                        }
                        break;
                    }
                case CalculationBase.Aggregation3Sec:
                    {
                        // 3-second unbalance aggregation, with no time-interval flag raised.
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoUnbalance = true;

                        SignalAggregation calc3SecondsUnbalanceAggregation = groupCollection.InitiateAggregation3SecUnbalance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calc3SecondsUnbalanceAggregation.CalculatedDataUnbalance3SecAggregation);
                        break;
                    }
                case CalculationBase.Aggregation10Min:
                    {
                        calculateParametersCollections.ClassAParametersPerSignal[signalID].DoUnbalance = true;

                        // 10-minute unbalance aggregation stored under the parameter key.
                        SignalAggregation calcUnbalanceAggregation10Min = groupCollection.InitiateAggregation10MinUnbalance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                        tempCalculatedParameters.Add(parameter, calcUnbalanceAggregation10Min.CalculatedDataUnbalance10MinAggregation);
                        break;
                    }
                default:
                    // Unlisted bases throw NotSupportedException.
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }
        #endregion

        #region Resistance

        /// <summary>
        /// Sets up a resistance calculation. Only the whole-cycle base is accepted, and unlike the
        /// other builders it reads the container's DC-inclusion option and never reads the data
        /// object.
        /// </summary>
        private static void BuildResistanceParameter(BuildParameterFunctionContainer functionParametersContainer, ref CalculatedParametersCollections calculateParametersCollections,
            ref SignalCollection signalCollection,ref SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject,
           ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter parameter = functionParametersContainer.Parameter;
            SignalIdentifier signalID = functionParametersContainer.SignalID;

            Dictionary<StandardMeasurementParameter, ICalculatedData> tempCalculatedParameters = functionParametersContainer.TempCalculatedParameters;

            // A single case is handled; every other base, including half-cycle and the
            // aggregations, reaches the throwing default.
            switch (parameter.CalcultionBase)
            {
                case CalculationBase.BCYC:
                    calculateParametersCollections.PowerSingleParameters[signalID].DoResistance = true;
                    // Copies the container's DC-inclusion choice onto the signal's power settings.
                    // A later resistance build for the same signal overwrites it with its own
                    // container's value.
                    calculateParametersCollections.PowerSingleParameters[signalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;

                    // The resistance calculator is created from the cycle signal collection, sized
                    // by the unadjusted cycle count.
                    CalculatedBaseSignalCollection calcCycleResistance = signalCollection.SignalsCycle.InitiateCalcResistance(signalID, sumNumberCycles, parameter.Quantity, parameter.AvgType);
                    tempCalculatedParameters.Add(parameter, calcCycleResistance.ResistanceCalculation);

                    // Requests cycle-by-cycle time intervals, set only after the Add succeeds.
                    isCBCTimeIntervalNeeded = true;
                    break;
                // Any base other than whole-cycle throws NotSupportedException.
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + parameter.CalcultionBase.ToString()
                        + "for the group: " + parameter.Group.ToString());
            }
        }
        #endregion
    }
}
