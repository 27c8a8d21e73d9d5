/*
 * Builds three sets of fundamental reactive power parameter codes, one for each aggregation: base
 * class A, three seconds and ten minutes. Each method creates a new set and adds eight
 * VoltageCurrentCode entries covering phases L1, L2, L3, LN, L12, L23, L31 and the total. Before
 * each Add, a local type variable is reassigned so that each binary voltage/current channel is
 * paired with its matching phase. Every entry uses the unit VAr, the BinaryClassABased
 * computation, the fundamental harmonic only and arithmetic averaging. Across the methods, only
 * the aggregation type and the name prefix change, and the caller's Att is passed unchanged into
 * every code.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region private methods

        /// <summary>
        /// Collect reactive power fundamental codes classa.
        /// </summary>
        /// <param name="Att">Attributes</param>
        /// <returns>Codes</returns>
        private static HashSet<ParameterCode> GetReactivePowerFundamentalCodesClassABase(CodesAttribute Att)
        {
            // A new set is made on each call, so callers never share one. Because it is a HashSet,
            // an Add that equals an earlier entry under ParameterCode equality is silently
            // dropped.
            var res = new HashSet<ParameterCode>();

            // The local type is read by the next Add and then reassigned before each later one.
            // Each assignment must stay directly above its own Add; moving one would pair a
            // channel with the wrong CodesPhase.
            BinaryBasedBasicCodesType type = BinaryBasedBasicCodesType.V1I1;

            // The first class A base entry pairs channel V1I1 with phase L1 and uses aggregation
            // BaseClassA. The same Att instance goes into all eight codes in this set.
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L1_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic));

            // Phase 2 follows the same pattern as L1: V2I2 with L2, with the phase also repeated
            // in the name string.
            type = BinaryBasedBasicCodesType.V2I2;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L2_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V3I3;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L3_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic));

            // The neutral entry pairs VNIN with CodesPhase.LN, and its name uses LN.
            type = BinaryBasedBasicCodesType.VNIN;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_LN_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic));

            // The three phase-to-phase entries start here. V12I12, V23I23 and V31I31 pair with
            // L12, L23 and L31, following the cyclic order 1-2, 2-3, 3-1 rather than 1-3.
            type = BinaryBasedBasicCodesType.V12I12;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L12_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V23I23;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L23_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V31I31;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_L31_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic));

            // The total entry is the only one whose phase is not a fixed phase: it uses V123I123
            // with L123TopologyDependent, and its name ends in TOTAL rather than a phase label.
            type = BinaryBasedBasicCodesType.V123I123;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_TOTAL_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic));

            // The set holds at most eight codes, one per phase entry, unless equality merges some
            // of them.
            return res;
        }

        /// <summary>
        /// Collect reactive power fundamental codes 3 second aggregation.
        /// </summary>
        /// <param name="Att">Attributes</param>
        /// <returns>Codes</returns>
        private static HashSet<ParameterCode> GetReactivePowerFundamentalCodes3SecAggregationBase(CodesAttribute Att)
        {
            // This set mirrors the class A base set, with CodesAggregationType.ThreeSeconds
            // instead of BaseClassA. The computation stays BinaryClassABased, and the names still
            // end in CLASSA.
            var res = new HashSet<ParameterCode>();

            // As in the base method, type is declared with V1I1 and reassigned before each later
            // Add, so each reassignment must stay next to its own entry.
            BinaryBasedBasicCodesType type = BinaryBasedBasicCodesType.V1I1;
            // The 3SECAGGREGATION segment sits between FUNDAMENTAL and the phase label, which
            // keeps these names distinct from the base class A names built with the same channels
            // and phases.
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L1_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V2I2;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L2_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V3I3;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L3_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic));

            // The neutral three-second entry pairs VNIN with LN, exactly as in the base set.
            type = BinaryBasedBasicCodesType.VNIN;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_LN_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V12I12;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L12_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic));

            // The L23 line-to-line entry keeps the same channel and phase pairing as the base set,
            // V23I23 with L23; only the aggregation differs.
            type = BinaryBasedBasicCodesType.V23I23;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L23_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V31I31;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L31_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic));

            // The three-second total uses V123I123 with L123TopologyDependent, matching the base
            // total apart from its aggregation and name.
            type = BinaryBasedBasicCodesType.V123I123;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_TOTAL_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic));

            // This returns a separate set from the base method, so a caller that needs both
            // aggregations must combine them.
            return res;
        }

        /// <summary>
        /// Collect reactive power fundamental codes 10 minute aggregation.
        /// </summary>
        /// <param name="Att">Attributes</param>
        /// <returns>Codes</returns>
        private static HashSet<ParameterCode> GetReactivePowerFundamentalCodes10MinBase(CodesAttribute Att)
        {
            // This set is the ten-minute counterpart, built in the same order and with the same
            // pairings; every entry uses CodesAggregationType.TenMinutes.
            var res = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType type = BinaryBasedBasicCodesType.V1I1;
            // The 10MINAGGREGATION segment is placed where the three-second names have
            // 3SECAGGREGATION, so the phase label and CLASSA suffix stay in the same positions in
            // all three sets.
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L1_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V2I2;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L2_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V3I3;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L3_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));

            // The neutral ten-minute entry pairs VNIN with LN.
            type = BinaryBasedBasicCodesType.VNIN;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_LN_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V12I12;
            // The first ten-minute line-to-line entry pairs V12I12 with L12; the next two follow
            // as V23I23 with L23 and V31I31 with L31.
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L12_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V23I23;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L23_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));

            type = BinaryBasedBasicCodesType.V31I31;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L31_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));

            // The ten-minute total again pairs V123I123 with L123TopologyDependent, so all three
            // sets end with a topology-dependent total entry.
            type = BinaryBasedBasicCodesType.V123I123;
            res.Add(new VoltageCurrentCode("REACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_TOTAL_CLASSA",
                CodesGroup.ReactivePower, type, Att, CodesQuantityUnit.VAr,
                CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));

            // The set holds up to eight ten-minute codes, made independently of the other two
            // sets. As with them, the only input is Att, and no check is made on its value here.
            return res;
        }
        #endregion
    }
}
