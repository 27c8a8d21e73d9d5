/*
 * Builds the apparent-power fundamental parameter codes for the partial
 * DataCoordinatorParameterCollection class, in three groups that differ only in aggregation type:
 * BaseClassA, ThreeSeconds and TenMinutes. Each of the three private builders creates a new
 * HashSet and adds eight VoltageCurrentCode entries, one per phase selection: L1, L2, L3, LN, the
 * pairs L12, L23 and L31, and a total built from V123I123 with a topology-dependent phase. Every
 * entry shares the ApparentPower group, VA unit, binary ClassA-based computation,
 * voltage-and-current input, fundamental-only harmonics and RMS averaging, and carries the
 * caller's CodesAttribute unchanged. The builders keep no shared state, so they can be called in
 * any order, and each call returns new objects.
 */
using FENROBEX.Logger;
using FENROBEX.PQZIP;
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;


namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {

        #region Apparent Power Fundamental ClassA


        /// <summary>
        /// Returns the base ClassA set: eight codes, each built with
        /// CodesAggregationType.BaseClassA. The Att argument is handed to every constructor as is,
        /// so all codes in the set share the same attribute object, and the method does no checks
        /// of its own on it. A new HashSet is created on each call, so a caller that adds or
        /// removes codes from the result does not change what later calls return.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerFundamentalCodesClassABase(CodesAttribute Att)
        {
            //ApparentPower
            HashSet<ParameterCode> lstResult = new HashSet<ParameterCode>();

            // APPARENTPOWER_FUNDAMENTAL_L1_CLASSA
            BinaryBasedBasicCodesType basicType = BinaryBasedBasicCodesType.V1I1;


            basicType = BinaryBasedBasicCodesType.V1I1;
            // The name string, the basic type just assigned and the CodesPhase argument describe
            // one measurement and must be edited together. Here V1I1 goes with CodesPhase.L1, and
            // the name ends in L1_CLASSA.
            VoltageCurrentCode e = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L1_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            // HashSet.Add relies on ParameterCode equality. If two of these codes compared equal,
            // Add would return false and the later one would be dropped without any error, leaving
            // fewer than eight members.
            lstResult.Add(e);


            // APPARENTPOWER_FUNDAMENTAL_L2_CLASSA
            basicType = BinaryBasedBasicCodesType.V2I2;

            // basicType is one variable reused by every block, so each block must assign its own
            // value before the constructor call. A block that skipped the assignment would
            // silently pass on the previous pair, here V1I1 instead of V2I2.
            VoltageCurrentCode f = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L2_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            lstResult.Add(f);


            // APPARENTPOWER_FUNDAMENTAL_L3_CLASSA
            basicType = BinaryBasedBasicCodesType.V3I3;

            // The L3 entry repeats the single-phase pattern with V3I3 and CodesPhase.L3. Only
            // these two values and the name separate it from the L1 and L2 entries.
            VoltageCurrentCode g = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L3_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            lstResult.Add(g);

            
            // APPARENTPOWER_FUNDAMENTAL_LN_CLASSA
            basicType = BinaryBasedBasicCodesType.VNIN;

            // The LN entry pairs VNIN with CodesPhase.LN. This gives a fourth single-label entry
            // alongside L1 to L3, before the pair entries begin.
            VoltageCurrentCode l = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_LN_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            lstResult.Add(l);

            // APPARENTPOWER_FUNDAMENTAL_L12_CLASSA
            basicType = BinaryBasedBasicCodesType.V12I12;
            // The pair entries start here. Each pair's basic type names both labels in the same
            // order as its phase: V12I12 with L12, then V23I23 with L23 and V31I31 with L31.
            VoltageCurrentCode h = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L12_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            lstResult.Add(h);

            // APPARENTPOWER_FUNDAMENTAL_L23_CLASSA
            basicType = BinaryBasedBasicCodesType.V23I23;
            // As in the other pair entries, the basic type and phase must match. Swapping only one
            // of them would give a code whose name and inputs disagree.
            VoltageCurrentCode i = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L23_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            lstResult.Add(i);

            // APPARENTPOWER_FUNDAMENTAL_L31_CLASSA
            basicType = BinaryBasedBasicCodesType.V31I31;
            // The L31 pair runs from 3 back to 1, and its basic type V31I31 keeps that same order
            // rather than V13I13.
            VoltageCurrentCode j = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_L31_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            lstResult.Add(j);

            // APPARENTPOWER_FUNDAMENTAL_TOTAL_CLASSA
            basicType = BinaryBasedBasicCodesType.V123I123;
            // The total is the only entry whose phase is not a fixed label or pair. It uses
            // CodesPhase.L123TopologyDependent with V123I123, and its name ends in TOTAL rather
            // than a phase label.
            VoltageCurrentCode k = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_TOTAL_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            lstResult.Add(k);

            // The set is returned with its eight additions and no filtering. HashSet gives no
            // ordering guarantee, so callers that enumerate it should not rely on the order of the
            // Add calls.
            return lstResult;

        }
 
        #endregion Apparent Power Fundamental ClassA

        #region Apparent Power Fundamental 3SecAggregation

        /// <summary>
        /// Builds the same eight phase entries as the base ClassA builder, but each one passes
        /// CodesAggregationType.ThreeSeconds and every name carries the 3SECAGGREGATION infix. All
        /// other constructor arguments are identical. A phase added or changed in one builder does
        /// not appear in the others unless it is edited there too.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerFundamentalCodes3SecAggregationBase(CodesAttribute Att)
        {
            //ApparentPower Fundamental 3SecAggregation
            HashSet<ParameterCode> lst = new HashSet<ParameterCode>();

            //APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L1_CLASSA
            BinaryBasedBasicCodesType basicType = BinaryBasedBasicCodesType.V1I1;


            basicType = BinaryBasedBasicCodesType.V1I1;
            // Only the aggregation argument and the name separate this code from the BaseClassA L1
            // entry. V1I1 and CodesPhase.L1 stay paired as before, and Att is passed through
            // unchanged.
            VoltageCurrentCode e = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L1_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            lst.Add(e);


            //APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L2_CLASSA
            basicType = BinaryBasedBasicCodesType.V2I2;

            // The reset-then-construct order matters here as in the ClassA builder: basicType must
            // hold V2I2 before this constructor reads it.
            VoltageCurrentCode f = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L2_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            lst.Add(f);


            //APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L3_CLASSA
            basicType = BinaryBasedBasicCodesType.V3I3;

            VoltageCurrentCode g = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L3_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            lst.Add(g);

            
            //APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_LN_CLASSA
            basicType = BinaryBasedBasicCodesType.VNIN;

            // The LN entry keeps the VNIN basic type from the ClassA set, so the three aggregation
            // groups line up entry for entry.
            VoltageCurrentCode l = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_LN_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            lst.Add(l);

            //APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L12_CLASSA
            basicType = BinaryBasedBasicCodesType.V12I12;

            // basicType is set to V12I12 just above, so this constructor gets the pair value and
            // not the VNIN value left over from the LN block.
            VoltageCurrentCode h = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L12_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            lst.Add(h);


            //APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L23_CLASSA
            basicType = BinaryBasedBasicCodesType.V23I23;

            VoltageCurrentCode i = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L23_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            lst.Add(i);


            //APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L31_CLASSA
            basicType = BinaryBasedBasicCodesType.V31I31;

            VoltageCurrentCode j = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_L31_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            lst.Add(j);
            

            //APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_TOTAL_CLASSA
            basicType = BinaryBasedBasicCodesType.V123I123;

            // The three-second total keeps the topology-dependent phase and the V123I123 basic
            // type, matching the ClassA total except for aggregation and name.
            VoltageCurrentCode k = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_3SECAGGREGATION_TOTAL_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            lst.Add(k);

            // Returns the locally built set. This method names it lst rather than lstResult, which
            // has no effect on behaviour.
            return lst;
        }


        #endregion Apparent Power Fundamental 3SecAggregation

        #region Apparent Power Fundamental 10MinAggregation
        /// <summary>
        /// Builds the TenMinutes counterpart of the two builders above. The same eight phase
        /// entries use CodesAggregationType.TenMinutes and a 10MINAGGREGATION infix in each name.
        /// As with the others, each call builds new codes around the caller's Att, and nothing is
        /// cached between calls.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerFundamentalCodes10MinBase(CodesAttribute Att)
        {
            //ApparentPower Fundamental 10MinAggregation
            HashSet<ParameterCode> lstResult = new HashSet<ParameterCode>();

            //APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L1_CLASSA
            BinaryBasedBasicCodesType basicType = BinaryBasedBasicCodesType.V1I1;


            basicType = BinaryBasedBasicCodesType.V1I1;
            // The first ten-minute entry. Apart from TenMinutes and the name, its arguments equal
            // the ClassA and three-second L1 entries.
            VoltageCurrentCode e = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L1_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            lstResult.Add(e);


            //APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L2_CLASSA
            basicType = BinaryBasedBasicCodesType.V2I2;

            // L2 pairs V2I2 with CodesPhase.L2; basicType must be reassigned just above, as in the
            // other builders.
            VoltageCurrentCode f = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L2_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            lstResult.Add(f);


            //APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L3_CLASSA
            basicType = BinaryBasedBasicCodesType.V3I3;

            VoltageCurrentCode g = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L3_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            lstResult.Add(g);

            
            //APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_LN_CLASSA
            basicType = BinaryBasedBasicCodesType.VNIN;

            // The ten-minute LN entry again uses VNIN with CodesPhase.LN, keeping the
            // per-aggregation sets parallel.
            VoltageCurrentCode l = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_LN_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            lstResult.Add(l);

            //APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L12_CLASSA
            basicType = BinaryBasedBasicCodesType.V12I12;

            // From here the pair entries follow the same basic-type and phase pairing as the other
            // two builders: V12I12, V23I23, V31I31.
            VoltageCurrentCode h = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L12_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            lstResult.Add(h);


            //APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L23_CLASSA
            basicType = BinaryBasedBasicCodesType.V23I23;

            VoltageCurrentCode i = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L23_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            lstResult.Add(i);


            //APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L31_CLASSA
            basicType = BinaryBasedBasicCodesType.V31I31;

            // The L31 entry uses V31I31, the same ordering as in the other two builders.
            VoltageCurrentCode j = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_L31_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            lstResult.Add(j);
            

            //APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_TOTAL_CLASSA
            basicType = BinaryBasedBasicCodesType.V123I123;

            // The ten-minute total uses L123TopologyDependent and V123I123, and its name ends in
            // 10MINAGGREGATION_TOTAL_CLASSA.
            VoltageCurrentCode k = new VoltageCurrentCode("APPARENTPOWER_FUNDAMENTAL_10MINAGGREGATION_TOTAL_CLASSA", CodesGroup.ApparentPower, basicType, Att,
                CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            lstResult.Add(k);

            // Returns the ten-minute set, which holds eight members provided that no two codes
            // compare equal.
            return lstResult;

        }
        #endregion Apparent Power Fundamental 10MinAggregation


    }
}
