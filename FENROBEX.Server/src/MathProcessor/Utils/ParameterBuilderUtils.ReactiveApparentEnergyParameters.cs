/*
 * Sets up cycle-by-cycle energy calculations for one measurement parameter: reactive energy in,
 * reactive energy out and apparent energy, through three builders that share the RefAction
 * signature. Each builder reads the parameter, signal id and temporary result dictionary from the
 * container. For BCYC or BHCYC bases it branches on phase. Phase UP123 turns on the matching power
 * flag in the triple power parameters and requests a triple calculation from the signal cycle
 * collection. Any other phase uses the single power parameters and also copies the include-DC
 * setting. The calculation object is stored under the parameter and the CBC time interval flag is
 * raised.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using DataObjects = FENROBEX.Data.MathProcessor;

using Node = FENROBEX.Node;
using MathObject = FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.CalculatedData;

namespace FENROBEX.Server.MathProcessor.Utils
{
    internal static partial class ParameterBuilderUtils
    {
        /// <summary>
        /// Delegate whose signature matches the three builders here, so any of them can be stored
        /// and invoked through one type; the ref bool flags let a builder report which time
        /// intervals later stages must produce.
        /// </summary>
        private delegate void RefAction(BuildParameterFunctionContainer functionParametersContainer, ref MathObject.Data.CalculatedParametersCollections calculateParametersCollections, ref MathObject.CycleCollections.Collections.SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded);


        /// <summary>
        /// Example: a parameter on phase UP123 with base BCYC sets DoReactivePower on
        /// PowerTripleParameters[id], creates the triple calculation from sumNumberCycles, Quantity
        /// and AvgType, stores ReactiveEnergyInCalculationTriple under the parameter and sets
        /// isCBCTimeIntervalNeeded.
        /// </summary>
        private static void BuildReactiveEnergyInParameter(BuildParameterFunctionContainer functionParametersContainer, ref MathObject.Data.CalculatedParametersCollections calculateParametersCollections, ref MathObject.CycleCollections.Collections.SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter currParameter = functionParametersContainer.Parameter;
            MathObject.Data.SignalIdentifier currSignalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> calculatedParameters = functionParametersContainer.TempCalculatedParameters;

            // Only BCYC and BHCYC bases are handled; any other base throws
            // NotSupportedException.
            switch (currParameter.CalcultionBase)
            {
                case CalculationBase.BCYC:
                case CalculationBase.BHCYC:
                    // The as-cast yields null for any identifier that is not a
                    // NetFeedSignalIdentifier, and reading Phase then throws
                    // NullReferenceException, so only network/feeder identifiers may reach this
                    // builder.
                    if ((currSignalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // The indexer throws KeyNotFoundException unless triple power parameters
                        // were registered for this signal id beforehand.
                        calculateParametersCollections.PowerTripleParameters[currSignalID].DoReactivePower = true;
                        MathObject.CalculatedData.Collections.CalculatedBaseSignalCollection calcSignal = signalCollection.SignalsCycle.InitiateCalcReactiveEnergyInTriple(currSignalID, sumNumberCycles, currParameter.Quantity, currParameter.AvgType);
                        // Dictionary.Add throws ArgumentException if this parameter already has an
                        // entry, so each parameter may be built only once per container.
                        calculatedParameters.Add(currParameter, calcSignal.ReactiveEnergyInCalculationTriple);
                    }
                    else
                    {
                        // Only the single-phase branch carries the container's include-DC setting
                        // into the power parameters; the triple branch leaves that setting as it
                        // was.
                        calculateParametersCollections.PowerSingleParameters[currSignalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                        calculateParametersCollections.PowerSingleParameters[currSignalID].DoReactivePower = true;
                        MathObject.CalculatedData.Collections.CalculatedBaseSignalCollection calcSignal = signalCollection.SignalsCycle.InitiateCalcReactiveEnergyIn(currSignalID, sumNumberCycles, currParameter.Quantity, currParameter.AvgType);
                        calculatedParameters.Add(currParameter, calcSignal.ReactiveEnergyInCalculation);
                    }
                    // Set in both branches and never cleared here; other builders may already have
                    // set it, so it only accumulates to true.
                    isCBCTimeIntervalNeeded = true;
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + currParameter.CalcultionBase.ToString() + "for the group: " + currParameter.Group);
            }
        }

        /// <summary>
        /// Same flow as BuildReactiveEnergyInParameter with the Out initiators and result
        /// properties; it sets the same DoReactivePower flag, so reactive energy in and out on one
        /// signal share that flag.
        /// </summary>
        private static void BuildReactiveEnergyOutParameter(BuildParameterFunctionContainer functionParametersContainer, ref MathObject.Data.CalculatedParametersCollections calculateParametersCollections, ref MathObject.CycleCollections.Collections.SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter currParameter = functionParametersContainer.Parameter;
            MathObject.Data.SignalIdentifier currSignalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> currCalculatedParameters = functionParametersContainer.TempCalculatedParameters;

            switch (currParameter.CalcultionBase)
            {
                case CalculationBase.BCYC:
                case CalculationBase.BHCYC:
                    // Same precondition as the other builders: a non-NetFeedSignalIdentifier id
                    // makes the cast null and throws here.
                    if ((currSignalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        calculateParametersCollections.PowerTripleParameters[currSignalID].DoReactivePower = true;
                        MathObject.CalculatedData.Collections.CalculatedBaseSignalCollection calcSignal = signalCollection.SignalsCycle.InitiateCalcReactiveEnergyOutTriple(currSignalID, sumNumberCycles, currParameter.Quantity, currParameter.AvgType);
                        // Throws ArgumentException on a duplicate parameter key, as in the other
                        // builders.
                        currCalculatedParameters.Add(currParameter, calcSignal.ReactiveEnergyOutCalculationTriple);
                    }
                    else
                    {
                        // As in the reactive-in builder, only single-phase power parameters take
                        // the include-DC setting.
                        calculateParametersCollections.PowerSingleParameters[currSignalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                        calculateParametersCollections.PowerSingleParameters[currSignalID].DoReactivePower = true;
                        MathObject.CalculatedData.Collections.CalculatedBaseSignalCollection calcSignal = signalCollection.SignalsCycle.InitiateCalcReactiveEnergyOut(currSignalID, sumNumberCycles, currParameter.Quantity, currParameter.AvgType);
                        currCalculatedParameters.Add(currParameter, calcSignal.ReactiveEnergyOutCalculation);
                    }
                    isCBCTimeIntervalNeeded = true;
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + currParameter.CalcultionBase.ToString() + "for the group: " + currParameter.Group);
            }
        }

        /// <summary>
        /// Same shape as the two reactive builders, but it sets DoApparentPower instead of
        /// DoReactivePower and stores the apparent energy calculations.
        /// </summary>
        private static void BuildApparentEnergyParameter(BuildParameterFunctionContainer functionParametersContainer, ref MathObject.Data.CalculatedParametersCollections calculateParametersCollections, ref MathObject.CycleCollections.Collections.SignalCollection signalCollection, ref Node.MathTools.ClassACalculation.Collections.SignalGroupsCollection groupCollection, int sumNumberCycles, bool isExistsLastCycleFromPrevDataObject, ref bool isCycleWaveformTimeIntervalNeeded, ref bool isCBCTimeIntervalNeeded, ref bool isGroupTimeIntervalNeeded, ref bool isGroupWaveformTimeIntervalNeeded, ref bool isHalfCycleTimeIntervalNeeded, ref bool isRMSRWTimeIntervalNeeded)
        {
            StandardMeasurementParameter currParameter = functionParametersContainer.Parameter;
            MathObject.Data.SignalIdentifier currSignalID = functionParametersContainer.SignalID;
            Dictionary<StandardMeasurementParameter, ICalculatedData> currCalculatedParameters = functionParametersContainer.TempCalculatedParameters;

            switch (currParameter.CalcultionBase)
            {
                case CalculationBase.BCYC:
                case CalculationBase.BHCYC:
                    if ((currSignalID as NetFeedSignalIdentifier).Phase == PhaseMeasurementEnum.UP123)
                    {
                        // Throws KeyNotFoundException if the triple power parameters lack this
                        // signal id.
                        calculateParametersCollections.PowerTripleParameters[currSignalID].DoApparentPower = true;
                        MathObject.CalculatedData.Collections.CalculatedBaseSignalCollection calcSignal = signalCollection.SignalsCycle.InitiateCalcApparentEnergyTriple(currSignalID, sumNumberCycles, currParameter.Quantity, currParameter.AvgType);
                        currCalculatedParameters.Add(currParameter, calcSignal.ApparentEnergyCalculationTriple);

                    }
                    else
                    {
                        // The include-DC setting is applied only for single-phase signals here as
                        // well.
                        calculateParametersCollections.PowerSingleParameters[currSignalID].IncludeDCInRMS = functionParametersContainer.IsIncludeDCInCalc;
                        calculateParametersCollections.PowerSingleParameters[currSignalID].DoApparentPower = true;
                        MathObject.CalculatedData.Collections.CalculatedBaseSignalCollection calcSignal = signalCollection.SignalsCycle.InitiateCalcApparentEnergy(currSignalID, sumNumberCycles, currParameter.Quantity, currParameter.AvgType);
                        currCalculatedParameters.Add(currParameter, calcSignal.ApparentEnergyCalculation);
                    }
                    // Apparent energy also relies on the cycle-by-cycle time interval, as reactive
                    // energy does.
                    isCBCTimeIntervalNeeded = true;
                    break;
                default:
                    throw new NotSupportedException("Not supported type of CalculationBase of " + currParameter.CalcultionBase.ToString() + "for the group: " + currParameter.Group);
            }
        }
    }
}
