/*
 * Builds three sets of apparent-power parameter codes, in VA, for the DataCoordinator parameter
 * collection. Each method makes a new HashSet and adds eight VoltageCurrentCode entries: phases
 * L1, L2, L3, neutral, the pairs L12, L23 and L31, and a topology-dependent total. The 3-second
 * and 10-minute sets use Class A binary computation with all harmonics. The cycle set uses
 * cycle-based computation with the fundamental only and Base aggregation. The methods share no
 * state, and the caller's CodesAttribute is passed unchanged into every code built.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region 3 Seconds Aggregation

        /// <summary>
        /// Returns the eight 3-second Class A apparent-power codes, all RMS with all harmonics
        /// included. Each code is tagged with the given attribute, so calling this with two
        /// different attributes yields two separate sets that differ only in that field.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerCodes3SecAggregationBase(CodesAttribute Att)
        {
            // A fresh set is made on every call, so a caller that edits the returned set does not
            // affect later calls.
            HashSet<ParameterCode> paramCodes = new HashSet<ParameterCode>();

            // quantityId is reassigned before each constructor call and read at construction. The
            // id and the phase passed alongside it must match, so keep each assignment directly
            // above the code it belongs to. Moving an assignment below its constructor would pair,
            // for example, V2I2 with L1.
            BinaryBasedBasicCodesType quantityId = BinaryBasedBasicCodesType.V1I1;

            quantityId = BinaryBasedBasicCodesType.V1I1;

            // One variable is reused for every entry. Each Add stores the object just built, and
            // the next assignment points pc at a new object, so earlier entries are not
            // overwritten.
            VoltageCurrentCode pc;

            // Pairs quantity V1I1 with phase L1, which is the pattern repeated for L2 and L3
            // below.
            pc = new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L1_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            // HashSet.Add keeps the first entry and returns false if an equal code is already
            // present. Equality is whatever ParameterCode defines, and the return value is ignored
            // here.
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V2I2;

            pc = new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L2_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V3I3;

            pc = new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L3_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // The neutral entry pairs VNIN with phase LN.
            quantityId = BinaryBasedBasicCodesType.VNIN;

            pc = new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_LN_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // The phase-to-phase entries pair combined ids with the matching pairs: V12I12 with
            // L12, V23I23 with L23, and V31I31 with L31.
            quantityId = BinaryBasedBasicCodesType.V12I12;

            pc = new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L12_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V23I23;

            pc = new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L23_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V31I31;

            pc = new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_L31_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // The total uses L123TopologyDependent instead of a fixed phase, unlike the seven
            // entries above.
            quantityId = BinaryBasedBasicCodesType.V123I123;

            pc = new VoltageCurrentCode("APPARENTPOWER_3SECAGGREGATION_TOTAL_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // Holds eight entries when ParameterCode equality tells all eight apart.
            return paramCodes;
        }

        #endregion 3 Seconds Aggregation

        #region 10 Minutes Aggregation

        /// <summary>
        /// Returns the 10-minute Class A apparent-power codes. It has the same eight id–phase
        /// pairs, unit, computation type, harmonics and RMS setting as the 3-second method. Only
        /// the name text and TenMinutes aggregation differ, so a change to one set's pairing should
        /// be mirrored in the other to keep them aligned.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerCodes10MinBase(CodesAttribute Att)
        {
            // A new set per call, as in the 3-second builder.
            HashSet<ParameterCode> paramCodes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType quantityId = BinaryBasedBasicCodesType.V1I1;
            // Every entry depends on quantityId holding the id that matches its phase when the
            // constructor runs, as in the 3-second method.
            quantityId = BinaryBasedBasicCodesType.V1I1;

            VoltageCurrentCode pc;

            // TenMinutes is the only argument, besides the name, that differs from the 3-second L1
            // entry.
            pc = new VoltageCurrentCode("APPARENTPOWER_10MINAGGREGATION_L1_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V2I2;

            pc = new VoltageCurrentCode("APPARENTPOWER_10MINAGGREGATION_L2_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V3I3;

            pc = new VoltageCurrentCode("APPARENTPOWER_10MINAGGREGATION_L3_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // The neutral entry pairs VNIN with LN, as in the 3-second set.
            quantityId = BinaryBasedBasicCodesType.VNIN;

            pc = new VoltageCurrentCode("APPARENTPOWER_10MINAGGREGATION_LN_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // Each phase pair has its combined id assigned just before its code is built.
            quantityId = BinaryBasedBasicCodesType.V12I12;

            pc = new VoltageCurrentCode("APPARENTPOWER_10MINAGGREGATION_L12_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V23I23;

            pc = new VoltageCurrentCode("APPARENTPOWER_10MINAGGREGATION_L23_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V31I31;

            pc = new VoltageCurrentCode("APPARENTPOWER_10MINAGGREGATION_L31_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // The 10-minute total also uses the topology-dependent phase and V123I123.
            quantityId = BinaryBasedBasicCodesType.V123I123;

            pc = new VoltageCurrentCode("APPARENTPOWER_10MINAGGREGATION_TOTAL_CLASSA", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // Returns the same eight-phase layout as the 3-second set, differing only in
            // aggregation and names.
            return paramCodes;
        }

        #endregion 10 Minutes Aggregation

        #region Fundamental Cycle

        /// <summary>
        /// Returns per-cycle fundamental apparent-power codes. They use BinaryCycleBased
        /// computation, only the fundamental harmonic, Base aggregation and RMS, and their names
        /// carry no CLASSA suffix. The eight id–phase pairs are identical to the two aggregated
        /// sets.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerFundamentalCodesCycleBase(CodesAttribute Att)
        {
            // Each call builds a separate set that is not shared with the other two builders.
            HashSet<ParameterCode> paramCodes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType quantityId = BinaryBasedBasicCodesType.V1I1;
            quantityId = BinaryBasedBasicCodesType.V1I1;

            VoltageCurrentCode pc;

            // Fundamental harmonics and Base aggregation set these codes apart from the aggregated
            // ones, while L1 stays paired with V1I1.
            pc = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L1", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V2I2;

            pc = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L2", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V3I3;

            pc = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L3", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // The neutral id VNIN goes with LN here as well.
            quantityId = BinaryBasedBasicCodesType.VNIN;

            pc = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_LN", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // The phase-pair ids follow the same ordering as in the aggregated sets.
            quantityId = BinaryBasedBasicCodesType.V12I12;

            pc = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L12", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V23I23;

            pc = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L23", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            quantityId = BinaryBasedBasicCodesType.V31I31;

            pc = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L31", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // V123I123 with L123TopologyDependent forms the total, the last of the eight entries.
            quantityId = BinaryBasedBasicCodesType.V123I123;

            pc = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_TOTAL", CodesGroup.ApparentPower, quantityId, Att, CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base, AvgCalculationType.RMS);
            paramCodes.Add(pc);

            // Returns eight codes if ParameterCode equality distinguishes them, matching the count
            // of the two aggregated sets.
            return paramCodes;
        }

        #endregion Fundamental Cycle
    }
}
