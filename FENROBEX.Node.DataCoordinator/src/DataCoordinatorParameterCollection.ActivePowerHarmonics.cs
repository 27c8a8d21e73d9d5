/*
 * Builds the active power parameter codes for eight measurement channels, in three variants that
 * differ only in computation type, harmonic selection and aggregation type. Each private static
 * method creates a fresh HashSet, adds one VoltageCurrentCode per channel (L1, L2, L3, LN, L12,
 * L23, L31 and a total), and returns it. No state is shared between calls. The caller's
 * CodesAttribute is passed unchanged into every code. The cycle-based variant leaves out the first
 * harmonic, while the class A and three-second variants include all harmonics.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Returns the cycle-based codes. Each uses BinaryCycleBased computation, Base aggregation
        /// and AllExceptFirstHarmonic, so the first harmonic is excluded from the power value. Only
        /// this method's code names contain HARMONICS, e.g. ACTIVEPOWER_HARMONICS_L1.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerHarmonicsCodesCycleBase(CodesAttribute Att)
        {
            // A new set is created on every call, so a caller that modifies the returned set does
            // not affect later calls or the other two methods.
            HashSet<ParameterCode> _result = new HashSet<ParameterCode>();

            // Reassigned before each code. It names the voltage/current channel pair that feeds
            // the code and must agree with the CodesPhase passed alongside it, e.g. V2I2 with L2.
            BinaryBasedBasicCodesType _dataType;

            _dataType = BinaryBasedBasicCodesType.V1I1;

            // Every code in this method shares the ActivePower group, the Watt unit,
            // VoltageAndCurrent input, Base aggregation and Arithmetic averaging. Only the name,
            // data type and phase change from one channel to the next.
            VoltageCurrentCode pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L1",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L1,
                CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.AllExceptFirstHarmonic, CodesAggregationType.Base, AvgCalculationType.Arithmetic);

            // Each code carries a distinct name. When adding a channel, keep names unique, because
            // a HashSet silently ignores an Add of an entry it considers equal to one already
            // present.
            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V2I2;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L2",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L2,
                CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.AllExceptFirstHarmonic, CodesAggregationType.Base, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V3I3;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L3",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L3,
                CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.AllExceptFirstHarmonic, CodesAggregationType.Base, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // The neutral channel pairs VN with IN and is reported under phase LN.
            _dataType = BinaryBasedBasicCodesType.VNIN;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_LN",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.LN,
                CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.AllExceptFirstHarmonic, CodesAggregationType.Base, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // The line-to-line channels L12, L23 and L31 follow, each with its matching data type.
            // A HashSet keeps no insertion order, so the order of these blocks means nothing to
            // callers.
            _dataType = BinaryBasedBasicCodesType.V12I12;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L12",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L12,
                CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.AllExceptFirstHarmonic, CodesAggregationType.Base, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V23I23;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L23",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L23,
                CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.AllExceptFirstHarmonic, CodesAggregationType.Base, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V31I31;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L31",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L31,
                CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.AllExceptFirstHarmonic, CodesAggregationType.Base, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // The total pairs V123I123 with CodesPhase.L123TopologyDependent. It is the only entry
            // whose phase is not a single channel or channel pair, and its name uses TOTAL in
            // place of a phase suffix.
            _dataType = BinaryBasedBasicCodesType.V123I123;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_TOTAL",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L123TopologyDependent,
                CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.AllExceptFirstHarmonic, CodesAggregationType.Base, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // The set is returned as built, so the caller receives the instance created above.
            return _result;
        }

        /// <summary>
        /// Returns the same eight channels with BinaryClassABased computation and BaseClassA
        /// aggregation. Unlike the cycle-based method, these codes pass
        /// CodeHarmonicsInCalculation.All, so the first harmonic is included. Their names end in
        /// _CLASSA and carry no HARMONICS part, despite the method name.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerHarmonicsCodesClassABase(CodesAttribute Att)
        {
            HashSet<ParameterCode> _result = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType _dataType;

            _dataType = BinaryBasedBasicCodesType.V1I1;

            // Apart from the name, computation type, harmonic selection and aggregation type, each
            // argument matches the corresponding code in the cycle-based method. Changing a
            // channel's data type or phase therefore needs the same edit in all three methods to
            // keep them in step.
            VoltageCurrentCode pc = new VoltageCurrentCode("ACTIVEPOWER_L1_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L1,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V2I2;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L2_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L2,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V3I3;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L3_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L3,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // As in the cycle-based set, the neutral uses VNIN with phase LN.
            _dataType = BinaryBasedBasicCodesType.VNIN;

            pc = new VoltageCurrentCode("ACTIVEPOWER_LN_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.LN,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V12I12;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L12_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L12,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V23I23;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L23_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L23,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V31I31;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L31_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L31,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // The class A total keeps the topology-dependent phase and the V123I123 pairing used
            // by the cycle-based total.
            _dataType = BinaryBasedBasicCodesType.V123I123;

            pc = new VoltageCurrentCode("ACTIVEPOWER_TOTAL_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L123TopologyDependent,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // Returns eight class A codes, provided ParameterCode equality does not treat any two
            // of them as equal.
            return _result;
        }

        /// <summary>
        /// Returns the three-second aggregation variant. Computation type and harmonic selection
        /// match the class A method, but the aggregation type is ThreeSeconds instead of
        /// BaseClassA. Names insert 3SECAGGREGATION after ACTIVEPOWER and keep the _CLASSA suffix,
        /// e.g. ACTIVEPOWER_3SECAGGREGATION_L1_CLASSA.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerHarmonicsCodes3SecAggregationBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> _result = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType _dataType;

            _dataType = BinaryBasedBasicCodesType.V1I1;

            // Averaging stays Arithmetic, as in the other variants. The aggregation type is the
            // only argument that separates each of these codes from its class A counterpart apart
            // from the name.
            VoltageCurrentCode pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L1_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L1,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V2I2;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L2_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L2,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V3I3;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L3_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L3,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // The neutral entry again pairs VNIN with phase LN, mirroring the two earlier methods.
            _dataType = BinaryBasedBasicCodesType.VNIN;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_LN_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.LN,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V12I12;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L12_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L12,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V23I23;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L23_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L23,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.V31I31;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L31_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L31,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // The three-second total reuses V123I123 with the topology-dependent phase, so all
            // three variants describe the total the same way.
            _dataType = BinaryBasedBasicCodesType.V123I123;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_TOTAL_CLASSA",
                CodesGroup.ActivePower, _dataType, Att, CodesQuantityUnit.Watt, CodesPhase.L123TopologyDependent,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            _result.Add(pc);

            // The set is returned to the caller, which, as with the other two methods, gets a new
            // instance on every call.
            return _result;
        }
    }
}
