/*
 * Builds the catalogue of apparent-power parameter definitions, in VA, for a partial static class.
 * Three factory methods each return a new set of eight VoltageCurrentCode entries: the phases L1,
 * L2, L3 and neutral, the line pairs L12, L23 and L31, and a total. The three sets differ only in
 * name suffix, computation type and aggregation type: cycle-based base values, Class A base
 * values, and Class A values aggregated over three seconds. The CodesAttribute argument is passed
 * unchanged into every entry, and the methods share no state, so they can be called in any order.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Returns the per-cycle set: every entry uses CodesComputationType.BinaryCycleBased and
        /// CodesAggregationType.Base, with plain names that carry no suffix. Every entry includes
        /// all harmonics and averages by RMS.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerHarmonicsCodesCycleBase(CodesAttribute Att)
        {
            // A new set is made on each call, so a caller that changes the returned set does not
            // affect sets returned by later calls.
            var ret = new HashSet<ParameterCode>();

            // The phase variable is reassigned before each Add and passed as the third argument.
            // It must name the same line as the CodesPhase argument in the same call, because the
            // two are set separately; changing one and not the other would give an inconsistent
            // definition.
            var phase = BinaryBasedBasicCodesType.V1I1;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L1", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V2I2;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L2", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V3I3;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L3", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));

            // The neutral entry pairs neutral voltage with neutral current through VNIN and
            // CodesPhase.LN.
            phase = BinaryBasedBasicCodesType.VNIN;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_LN", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));

            // The three line-pair entries use the V12I12, V23I23 and V31I31 channel pairs. Their
            // CodesPhase values are L12, L23 and L31 respectively.
            phase = BinaryBasedBasicCodesType.V12I12;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L12", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V23I23;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L23", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V31I31;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L31", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));

            // The total entry takes CodesPhase.L123TopologyDependent rather than a fixed phase, so
            // how L1 to L3 combine depends on the configured wiring topology.
            phase = BinaryBasedBasicCodesType.V123I123;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_TOTAL", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));

            // Eight Add calls are made; the count that ends up in the set depends on how
            // ParameterCode defines equality.
            return ret;
        }

        /// <summary>
        /// Returns the Class A set. The eight entries mirror the per-cycle method but use
        /// BinaryClassABased computation and BaseClassA aggregation.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerHarmonicsCodesClassABase(CodesAttribute Att)
        {
            var ret = new HashSet<ParameterCode>();

            var phase = BinaryBasedBasicCodesType.V1I1;
            // Every name gets the _CLASSA suffix so it stays distinct from the per-cycle entry for
            // the same phase; APPARENTPOWER_L1 becomes APPARENTPOWER_L1_CLASSA.
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L1_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V2I2;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L2_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V3I3;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L3_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.VNIN;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_LN_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V12I12;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L12_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V23I23;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L23_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V31I31;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_L31_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V123I123;
            // As in the per-cycle set, the total is topology dependent rather than tied to a fixed
            // line.
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_TOTAL_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));

            return ret;
        }

        /// <summary>
        /// Returns the three-second set. It keeps the Class A computation type but uses
        /// CodesAggregationType.ThreeSeconds, so it differs from the Class A base set only in
        /// aggregation and names.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerHarmonicsCodes3SecAggregationBase(CodesAttribute Att)
        {
            var ret = new HashSet<ParameterCode>();

            var phase = BinaryBasedBasicCodesType.V1I1;
            // Names put 3SECAGGREGATION after APPARENTPOWER and keep the _CLASSA suffix, for
            // example APPARENTPOWER_3SECAGGREGATION_L1_CLASSA. This keeps them apart from the
            // Class A base names.
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L1_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V2I2;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L2_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V3I3;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L3_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.VNIN;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_LN_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V12I12;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L12_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V23I23;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L23_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V31I31;
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L31_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS));

            phase = BinaryBasedBasicCodesType.V123I123;
            // The total entry again uses the topology-dependent phase, so all three sets cover the
            // same eight phase combinations.
            ret.Add(new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_TOTAL_CLASSA", CodesGroup.ApparentPower, phase, Att, CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS));

            // The set holds eight entries that differ only in channel pair, phase and name; every
            // other argument is the same for each.
            return ret;
        }
    }
}
