/*
 * Builds the parameter code sets for power factor. The 3-second and 10-minute sets use class A
 * binary computation over all harmonics; the cycle set uses the fundamental only, cycle-based
 * computation and Base aggregation. Each of the three private static builders takes a
 * CodesAttribute and returns a new HashSet of eight VoltageCurrentCode entries: L1, L2, L3, LN,
 * L12, L23, L31 and a topology-dependent total. The builders share no state and do not call each
 * other, so callers may invoke them in any order, and each call creates fresh code objects. The
 * attribute is passed unchanged into every code.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region Private Codes

        #region Power Factor  Codes

        #region 3Sec 
        /// <summary>
        ///  Power Factor 3Sec Aggregation  Codes 
        /// </summary>
        private static HashSet<ParameterCode> GetPowerFactorCodes3SecAggregationBase(CodesAttribute Att)
        {
            // The set gathers the eight 3-second power factor codes. Every entry uses the
            // PowerFactor group, the PF unit, VoltageAndCurrent, all harmonics, BinaryClassABased
            // computation, ThreeSeconds aggregation and RMS averaging, so the entries differ only
            // in name string, binary pair and phase. If ParameterCode equality treated two of them
            // as equal, HashSet.Add would return false and the later one would be dropped without
            // notice.
            HashSet<ParameterCode> HashHarmonicsParameters = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V1I1;
            BinaryBasedBasicCodesType FifteenSecAggregationAverageCode = BinaryBasedBasicCodesTypeTemp;
            BinaryBasedBasicCodesTypeTemp = FifteenSecAggregationAverageCode;

            // Each constructor call keeps three values in step: the name string suffix, the
            // BinaryBasedBasicCodesType pair and the CodesPhase. Here "_L1_CLASSA" goes with V1I1
            // and L1. A new phase entry must change all three together, or its name and its binary
            // source will disagree.
            VoltageCurrentCode SecondHighestVoltageFifteenSecAggregationL1ClassACode = new VoltageCurrentCode("POWERFACTOR_3SECAGGREGATION_L1_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V1I1, Att, CodesQuantityUnit.PF, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            // Adding right after construction keeps the set in phase order: L1, L2, L3, LN, then
            // the line-to-line pairs, then the total. HashSet gives no ordering guarantee, though,
            // so callers should not rely on that order when they enumerate.
            HashHarmonicsParameters.Add(SecondHighestVoltageFifteenSecAggregationL1ClassACode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V2I2;
            // Phase 2 follows the same pattern, with "_L2_CLASSA", V2I2 and L2.
            VoltageCurrentCode SecondHighestFifteenSecValueAggregationL2ClassACode = new VoltageCurrentCode("POWERFACTOR_3SECAGGREGATION_L2_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V2I2, Att, CodesQuantityUnit.PF, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(SecondHighestFifteenSecValueAggregationL2ClassACode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V3I3;
            // Phase 3 uses V3I3 with L3; the other arguments are identical to the L1 entry.
            VoltageCurrentCode  SecondHighestFifteenSecValueAggregationL3ClassACode = new VoltageCurrentCode("POWERFACTOR_3SECAGGREGATION_L3_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V3I3, Att, CodesQuantityUnit.PF, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(SecondHighestFifteenSecValueAggregationL3ClassACode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.VNIN;
            // The neutral entry pairs VNIN with CodesPhase.LN and keeps the same class A,
            // all-harmonics, 3-second settings as the phase conductors.
            VoltageCurrentCode SecondHighestVoltageFifteenSecAggregationLNClassACode = new VoltageCurrentCode("POWERFACTOR_3SECAGGREGATION_LN_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.VNIN, Att, CodesQuantityUnit.PF, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(SecondHighestVoltageFifteenSecAggregationLNClassACode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V12I12;
            // The line-to-line entries start here. V12I12 is paired with L12, and the same
            // numbering applies to 23 and 31 below.
            VoltageCurrentCode SecondHighestVoltageFifteenSecAggregationL12ClassACode = new VoltageCurrentCode("POWERFACTOR_3SECAGGREGATION_L12_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V12I12, Att, CodesQuantityUnit.PF, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(SecondHighestVoltageFifteenSecAggregationL12ClassACode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V23I23;
            // The L23 entry uses the pair V23I23 with phase L23.
            VoltageCurrentCode SecondHighestVoltageFifteenSecAggregationL23ClassACode = new VoltageCurrentCode("POWERFACTOR_3SECAGGREGATION_L23_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V23I23, Att, CodesQuantityUnit.PF, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(SecondHighestVoltageFifteenSecAggregationL23ClassACode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V31I31;
            // The L31 entry uses V31I31. Its pair order is 3 then 1, not 1 then 3, and it must
            // match the enum member names exactly.
            VoltageCurrentCode SecondHighestVoltageFifteenSecAggregationL31ClassACode = new VoltageCurrentCode("POWERFACTOR_3SECAGGREGATION_L31_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V31I31, Att, CodesQuantityUnit.PF, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(SecondHighestVoltageFifteenSecAggregationL31ClassACode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V123I123;
            // The total entry uses V123I123 with L123TopologyDependent instead of a fixed phase,
            // so it is the only entry whose phase is marked as dependent on the wiring topology.
            // Its name ends in "_TOTAL_CLASSA" rather than a phase label.
            VoltageCurrentCode SecondHighestVoltageFifteenSecAggregationTotalClassACode = new VoltageCurrentCode("POWERFACTOR_3SECAGGREGATION_TOTAL_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V123I123, Att, CodesQuantityUnit.PF, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(SecondHighestVoltageFifteenSecAggregationTotalClassACode);
          

            // The caller receives the new set with all eight codes. Since no field holds it, every
            // call returns a separate set that the caller may change freely.
            return HashHarmonicsParameters;
        }
        #endregion

        #region 10 Min

        /// <summary>
        ///  Power Factor 10Min Aggregation  Codes 
        /// </summary>
        private static HashSet<ParameterCode> GetPowerFactorCodes10MinBase(CodesAttribute Att)
        {
            // The set gathers the eight 10-minute power factor codes. They mirror the 3-second set
            // argument for argument, except that the aggregation is
            // CodesAggregationType.TenMinutes and the names use "10MINAGGREGATION". A change to
            // the phase list or the computation settings here usually has to be made in the
            // 3-second builder as well, or the two intervals will cover different phases.
            HashSet<ParameterCode> HashHarmonicsParameters = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V1I1;
            BinaryBasedBasicCodesType FifteenSecAggregationAverageCode = BinaryBasedBasicCodesTypeTemp;
            BinaryBasedBasicCodesTypeTemp = FifteenSecAggregationAverageCode;

            // The phase 1 entry is "POWERFACTOR_10MINAGGREGATION_L1_CLASSA" with V1I1, phase L1,
            // BinaryClassABased computation, all harmonics and RMS averaging.
            VoltageCurrentCode PennomL1ClassAAggregation10MinCode = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L1_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V1I1, Att, CodesQuantityUnit.PF, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(PennomL1ClassAAggregation10MinCode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V2I2;
            // Phase 2 keeps the same pairing rule as phase 1: the suffix, the binary pair and the
            // phase all name L2.
            VoltageCurrentCode PennomL2ClassAAggregation10MinCode = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L2_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V2I2, Att, CodesQuantityUnit.PF, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(PennomL2ClassAAggregation10MinCode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V3I3;
            // Phase 3 uses V3I3 with L3 and TenMinutes aggregation.
            VoltageCurrentCode PennomL3ClassAAggregation10MinCode = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L3_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V3I3, Att, CodesQuantityUnit.PF, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(PennomL3ClassAAggregation10MinCode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.VNIN;
            // The neutral entry pairs VNIN with LN and uses the 10-minute interval.
            VoltageCurrentCode PennomLNClassAAggregation10MinCode = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_LN_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.VNIN, Att, CodesQuantityUnit.PF, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(PennomLNClassAAggregation10MinCode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V12I12;
            // The line-to-line entries at the 10-minute interval begin with V12I12 and L12.
            VoltageCurrentCode PennomL12ClassAAggregation10MinCode = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L12_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V12I12, Att, CodesQuantityUnit.PF, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(PennomL12ClassAAggregation10MinCode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V23I23;
            // The L23 entry uses V23I23 with phase L23.
            VoltageCurrentCode PennomL23ClassAAggregation10MinCode = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L23_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V23I23, Att, CodesQuantityUnit.PF, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(PennomL23ClassAAggregation10MinCode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V31I31;
            // The L31 entry uses V31I31 with phase L31.
            VoltageCurrentCode PennomL31ClassAAggregation10MinCode = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L31_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V31I31, Att, CodesQuantityUnit.PF, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(PennomL31ClassAAggregation10MinCode);

            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V123I123;
            // The total again uses V123I123 with L123TopologyDependent, so the 10-minute total
            // follows the same topology-dependent phase as the 3-second total.
            VoltageCurrentCode PennomTotalClassAAggregation10MinCode = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_TOTAL_CLASSA", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V123I123, Att, CodesQuantityUnit.PF, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            HashHarmonicsParameters.Add(PennomTotalClassAAggregation10MinCode);


            // A fresh eight-entry set is returned each time the method is called.
            return HashHarmonicsParameters;
        }
        #endregion

        #region  Power Factor Fundamental Codes Cycle

        /// <summary>
        ///    Fundamental Codes Cycle Power Factor
        /// </summary>
        private static HashSet<ParameterCode> GetPowerFactorFundamentalCodesCycleBase(CodesAttribute Att)
        {
            // The set gathers the eight fundamental-only power factor codes. Three settings differ
            // from the aggregation builders: the computation is BinaryCycleBased instead of
            // BinaryClassABased, the harmonics setting is Fundamental instead of All, and the
            // aggregation is Base instead of a time interval. The names also carry no "CLASSA" or
            // interval part, for example "POWERFACTOR_FUNDAMENTAL_L1".
            HashSet<ParameterCode> HashHarmonicsParameters = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V1I1;
            // The phase 1 fundamental code pairs V1I1 with L1. The unit, group, voltage-current
            // type and RMS averaging are the same as in the aggregated codes, so only the
            // computation, harmonics and aggregation arguments set it apart.
            VoltageCurrentCode VoltageFundamentalCycleL1Code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L1", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V1I1, Att, CodesQuantityUnit.PF, CodesPhase.L1, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.RMS);

            HashHarmonicsParameters.Add(VoltageFundamentalCycleL1Code);
            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V2I2;
            // Phase 2 uses V2I2 with L2, fundamental only.
            VoltageCurrentCode VoltageFundamentalCycleL2Code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L2", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V2I2, Att, CodesQuantityUnit.PF, CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.RMS);

            HashHarmonicsParameters.Add(VoltageFundamentalCycleL2Code);
            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V3I3;
            // Phase 3 uses V3I3 with L3, fundamental only.
            VoltageCurrentCode VoltageFundamentalCycleL3Code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L3", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V3I3, Att, CodesQuantityUnit.PF, CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.RMS);

            HashHarmonicsParameters.Add(VoltageFundamentalCycleL3Code);
            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.VNIN;
            // The neutral entry pairs VNIN with LN and uses the same cycle-based, fundamental-only
            // settings.
            VoltageCurrentCode VoltageFundamentalCycleLNCode = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_LN", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.VNIN, Att, CodesQuantityUnit.PF, CodesPhase.LN, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.RMS);

            HashHarmonicsParameters.Add(VoltageFundamentalCycleLNCode);
            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V12I12;
            // The line-to-line fundamental entries begin with V12I12 and L12.
            VoltageCurrentCode VoltageFundamentalCycleL12Code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L12", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V12I12, Att, CodesQuantityUnit.PF, CodesPhase.L12, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.RMS);

            HashHarmonicsParameters.Add(VoltageFundamentalCycleL12Code);
            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V23I23;
            // The L23 entry uses V23I23 with phase L23.
            VoltageCurrentCode VoltageFundamentalCycleL23Code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L23", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V23I23, Att, CodesQuantityUnit.PF, CodesPhase.L23, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.RMS);

            HashHarmonicsParameters.Add(VoltageFundamentalCycleL23Code);
            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V31I31;
            // The L31 entry uses V31I31 with phase L31.
            VoltageCurrentCode VoltageFundamentalCycleL31Code = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_L31", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V31I31, Att, CodesQuantityUnit.PF, CodesPhase.L31, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.RMS);

            HashHarmonicsParameters.Add(VoltageFundamentalCycleL31Code);
            BinaryBasedBasicCodesTypeTemp = BinaryBasedBasicCodesType.V123I123;
            // The fundamental total pairs V123I123 with L123TopologyDependent, matching how both
            // aggregated builders form their totals. Its name ends in "_TOTAL".
            VoltageCurrentCode VoltageFundamentalCycleTotalCode = new VoltageCurrentCode("POWERFACTOR_FUNDAMENTAL_TOTAL", CodesGroup.PowerFactor, BinaryBasedBasicCodesType.V123I123, Att, CodesQuantityUnit.PF, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.Base, AvgCalculationType.RMS);

            HashHarmonicsParameters.Add(VoltageFundamentalCycleTotalCode);
            // Like the other two builders, this returns a new eight-entry set on every call and
            // keeps no reference to it.
            return HashHarmonicsParameters;
        }
        #endregion

        #endregion

        #endregion
    }
}
