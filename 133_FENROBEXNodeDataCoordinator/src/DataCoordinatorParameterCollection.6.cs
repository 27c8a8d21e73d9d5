using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Builds the eight per-cycle active-power harmonics definitions, one each for L1, L2, L3,
        /// LN, L12, L23, L31 and TOTAL, all in watts, measured, absolute, with harmonics setting N1
        /// and cycle aggregation. The caller's attribute is passed unchanged to every definition.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerHarmonicsCodesCycleBase(CodesAttribute Att)
        {
            // The set is new on each call, so callers may add to or remove from it without
            // touching another call's result.
            HashSet<ParameterCode> _result = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType _dataType;

            // Bit slots run BIT16 to BIT23 across the eight definitions, each used once per set.
            // The other two builders repeat the same phase-to-slot mapping, so a change to a slot
            // here must be made there too.
            _dataType = BinaryBasedBasicCodesType.BIT16;

            VoltageCurrentCode pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L1",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L1,
                CodesComputationType.MEASURED, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CYCLE, default(AvgCalculationType));

            // HashSet.Add returns false and keeps the existing element if an equal code is already
            // present, so the method relies on each definition here differing from the others
            // under ParameterCode's equality.
            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT17;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L2",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L2,
                CodesComputationType.MEASURED, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CYCLE, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT18;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L3",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L3,
                CodesComputationType.MEASURED, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CYCLE, default(AvgCalculationType));

            _result.Add(pc);

            // LN takes BIT23, the last slot, although it is built fourth. The slot follows the
            // phase, not the order of insertion, so moving a block does not move its slot.
            _dataType = BinaryBasedBasicCodesType.BIT23;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_LN",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.LN,
                CodesComputationType.MEASURED, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CYCLE, default(AvgCalculationType));

            _result.Add(pc);

            // The line pairs L12, L23 and L31 take BIT19, BIT20 and BIT21, and TOTAL takes BIT22.
            _dataType = BinaryBasedBasicCodesType.BIT19;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L12",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L12,
                CodesComputationType.MEASURED, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CYCLE, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT20;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L23",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L23,
                CodesComputationType.MEASURED, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CYCLE, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT21;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_L31",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L31,
                CodesComputationType.MEASURED, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CYCLE, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT22;

            pc = new VoltageCurrentCode("ACTIVEPOWER_HARMONICS_TOTAL",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.TOTAL,
                CodesComputationType.MEASURED, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CYCLE, default(AvgCalculationType));

            _result.Add(pc);

            // Always eight elements if every definition is distinct; fewer would mean two
            // definitions compared equal and one was dropped.
            return _result;
        }

        /// <summary>
        /// Builds the class A definitions for the same eight phases. Unlike the per-cycle set, both
        /// the computation type and the aggregation type are CLASS_A. Names here carry no HARMONICS
        /// part, while the definitions still carry the N1 harmonics setting.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerHarmonicsCodesClassABase(CodesAttribute Att)
        {
            HashSet<ParameterCode> _result = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType _dataType;

            // Uses the same slots as the per-cycle set, BIT16 for L1 up to BIT23 for LN, so a slot
            // number alone does not tell the two sets apart. Only one set's slots should be read
            // against one storage layout.
            _dataType = BinaryBasedBasicCodesType.BIT16;

            VoltageCurrentCode pc = new VoltageCurrentCode("ACTIVEPOWER_L1_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L1,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CLASS_A, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT17;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L2_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L2,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CLASS_A, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT18;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L3_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L3,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CLASS_A, default(AvgCalculationType));

            _result.Add(pc);

            // LN again takes BIT23 and is built fourth, matching the per-cycle set.
            _dataType = BinaryBasedBasicCodesType.BIT23;

            pc = new VoltageCurrentCode("ACTIVEPOWER_LN_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.LN,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CLASS_A, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT19;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L12_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L12,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CLASS_A, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT20;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L23_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L23,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CLASS_A, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT21;

            pc = new VoltageCurrentCode("ACTIVEPOWER_L31_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L31,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CLASS_A, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT22;

            pc = new VoltageCurrentCode("ACTIVEPOWER_TOTAL_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.TOTAL,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.CLASS_A, default(AvgCalculationType));

            _result.Add(pc);

            // Returns a new set of eight definitions on each call.
            return _result;
        }

        /// <summary>
        /// Builds the three-second aggregation definitions for the same eight phases. Computation
        /// type is CLASS_A and aggregation type is THREE_SECONDS_AGGREGATION; each name ends in
        /// _CLASSA.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerHarmonicsCodes3SecAggregationBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> _result = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType _dataType;

            // The slots match the other two builders, for example L12 is BIT19 in all three, so
            // code that decodes slots can treat the three bases alike by phase.
            _dataType = BinaryBasedBasicCodesType.BIT16;

            VoltageCurrentCode pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L1_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L1,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.THREE_SECONDS_AGGREGATION, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT17;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L2_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L2,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.THREE_SECONDS_AGGREGATION, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT18;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L3_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L3,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.THREE_SECONDS_AGGREGATION, default(AvgCalculationType));

            _result.Add(pc);

            // LN is built fourth but keeps BIT23, as in the other two sets.
            _dataType = BinaryBasedBasicCodesType.BIT23;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_LN_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.LN,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.THREE_SECONDS_AGGREGATION, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT19;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L12_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L12,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.THREE_SECONDS_AGGREGATION, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT20;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L23_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L23,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.THREE_SECONDS_AGGREGATION, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT21;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_L31_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.L31,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.THREE_SECONDS_AGGREGATION, default(AvgCalculationType));

            _result.Add(pc);

            _dataType = BinaryBasedBasicCodesType.BIT22;

            pc = new VoltageCurrentCode("ACTIVEPOWER_3SECAGGREGATION_TOTAL_CLASSA",
                CodesGroup.POWER, _dataType, Att, CodesQuantityUnit.WATT, CodesPhase.TOTAL,
                CodesComputationType.CLASS_A, CodesVoltageCurrentType.ABS,
                CodeHarmonicsInCalculation.N1, CodesAggregationType.THREE_SECONDS_AGGREGATION, default(AvgCalculationType));

            _result.Add(pc);

            // Returns a new set of eight definitions on each call.
            return _result;
        }
    }
}
