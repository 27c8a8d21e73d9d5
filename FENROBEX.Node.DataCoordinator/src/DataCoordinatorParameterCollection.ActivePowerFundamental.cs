/*
 * Builds the sets of active-power fundamental parameter codes for three aggregation levels, with
 * one private static builder per level. Each builder creates a new HashSet and adds eight
 * VoltageCurrentCode entries: one for each of the phase selectors L1, L2, L3, LN, L12, L23 and
 * L31, plus a topology-dependent total. Each phase is paired with its own
 * BinaryBasedBasicCodesType. The three builders differ only in the name infix and the
 * CodesAggregationType they pass, which is BaseClassA, ThreeSeconds or TenMinutes. The caller's
 * CodesAttribute is handed unchanged to every code, and the builders keep no state of their own
 * between calls.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region Fundemanetal

        /// <summary>
        /// Gets the ActivePower Fundemanetal codes of class A.
        /// </summary>
        /// <param name="Att">The att.</param>
        /// <returns></returns>
        private static HashSet<ParameterCode> GetActivePowerFundamentalCodesClassABase(CodesAttribute Att)
        {
            // Each call returns a distinct set holding newly constructed codes, so one caller's
            // changes to its result do not reach another call's result.
            HashSet<ParameterCode> ParameterCodes = new HashSet<ParameterCode>();

            // VoltageBaseCodeType fixes the type of the first code, V1I1. VoltageCodeType is the
            // working value that each block below overwrites before passing it to its constructor.
            BinaryBasedBasicCodesType VoltageBaseCodeType = BinaryBasedBasicCodesType.V1I1;
            BinaryBasedBasicCodesType VoltageCodeType = VoltageBaseCodeType;

            // This assignment sets the same V1I1 value already given on the line above, so the L1
            // code is built with the base type.
            VoltageCodeType = VoltageBaseCodeType;
            // Every constructor in this method follows the same argument pattern: the name, the
            // ActivePower group, the current VoltageCodeType, Att, Watt, a phase,
            // BinaryClassABased computation, VoltageAndCurrent, Fundamental harmonics, BaseClassA
            // aggregation and Arithmetic averaging. Only the name, the code type and the phase
            // change from block to block.
            VoltageCurrentCode VoltageL1 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_L1_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                        CodesPhase.L1, CodesComputationType.BinaryClassABased,
                        CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            // HashSet.Add returns false and leaves the set unchanged if an equal ParameterCode is
            // already present. The eight entries therefore survive only as far as ParameterCode
            // equality tells them apart, and the return value is not checked here.
            ParameterCodes.Add(VoltageL1);

            // Each block must set VoltageCodeType before its constructor, because the variable
            // carries over from the previous block. Without this line the L2 code would be built
            // with V1I1.
            VoltageCodeType = BinaryBasedBasicCodesType.V2I2;
            VoltageCurrentCode VoltageL2 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_L2_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L2, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL2);

            VoltageCodeType = BinaryBasedBasicCodesType.V3I3;
            VoltageCurrentCode VoltageL3 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_L3_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L3, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL3);

            // The LN code pairs CodesPhase.LN with VNIN, following the same one-to-one pairing of
            // phase and code type as the single-phase entries above.
            VoltageCodeType = BinaryBasedBasicCodesType.VNIN;
            VoltageCurrentCode VoltageLN = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_LN_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.LN, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageLN);

            // The three blocks from here on pair the L12, L23 and L31 phases with V12I12, V23I23
            // and V31I31 respectively.
            VoltageCodeType = BinaryBasedBasicCodesType.V12I12;
            VoltageCurrentCode VoltageL12 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_L12_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L12, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL12);

            VoltageCodeType = BinaryBasedBasicCodesType.V23I23;
            VoltageCurrentCode VoltageL23 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_L23_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L23, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL23);

            VoltageCodeType = BinaryBasedBasicCodesType.V31I31;
            VoltageCurrentCode VoltageL31 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_L31_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L31, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL31);

            // The total entry uses CodesPhase.L123TopologyDependent rather than a fixed phase,
            // with V123I123 as its code type.
            VoltageCodeType = BinaryBasedBasicCodesType.V123I123;
            VoltageCurrentCode VoltageTOTAL = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_TOTAL_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);

            ParameterCodes.Add(VoltageTOTAL);

            // Eight adds are made on every call, so the count is eight whenever all codes compare
            // as distinct. Names here end in _CLASSA with no aggregation infix, unlike the
            // 3SECAGGREGATION and 10MINAGGREGATION names of the builders below.
            return ParameterCodes;
        }
        /// <summary>
        /// Builds the same eight phase entries as GetActivePowerFundamentalCodesClassABase, but
        /// each name carries the 3SECAGGREGATION infix and each code is created with
        /// CodesAggregationType.ThreeSeconds. Att is passed through unchanged, and a new set is
        /// returned on each call.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerFundamentalCodes3SecAggregationBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> ParameterCodes = new HashSet<ParameterCode>();

            // As in the Class A builder, V1I1 seeds the first code and VoltageCodeType is
            // overwritten block by block.
            BinaryBasedBasicCodesType VoltageBaseCodeType = BinaryBasedBasicCodesType.V1I1;
            BinaryBasedBasicCodesType VoltageCodeType = VoltageBaseCodeType;

            VoltageCodeType = VoltageBaseCodeType;
            // Only the aggregation argument, ThreeSeconds, and the name differ from the matching
            // Class A constructor. Group, unit, computation type, harmonics selection and
            // averaging are identical.
            VoltageCurrentCode VoltageL1 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L1_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L1, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL1);

            VoltageCodeType = BinaryBasedBasicCodesType.V2I2;
            VoltageCurrentCode VoltageL2 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L2_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L2, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL2);

            VoltageCodeType = BinaryBasedBasicCodesType.V3I3;
            VoltageCurrentCode VoltageL3 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L3_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L3, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL3);

            // The order of adds does not fix the order of enumeration, since HashSet does not
            // guarantee one, so callers should not rely on L1 coming first.
            VoltageCodeType = BinaryBasedBasicCodesType.VNIN;
            VoltageCurrentCode VoltageLN = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_LN_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.LN, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageLN);

            VoltageCodeType = BinaryBasedBasicCodesType.V12I12;
            VoltageCurrentCode VoltageL12 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L12_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L12, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL12);

            VoltageCodeType = BinaryBasedBasicCodesType.V23I23;
            VoltageCurrentCode VoltageL23 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L23_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L23, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL23);

            VoltageCodeType = BinaryBasedBasicCodesType.V31I31;
            VoltageCurrentCode VoltageL31 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_L31_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L31, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL31);

            // The total code again uses the topology-dependent phase selector with V123I123, now
            // at ThreeSeconds aggregation.
            VoltageCodeType = BinaryBasedBasicCodesType.V123I123;
            VoltageCurrentCode VoltageTOTAL = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_3SECAGGREGATION_TOTAL_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.ThreeSeconds, AvgCalculationType.Arithmetic);

            ParameterCodes.Add(VoltageTOTAL);

            // Returns the set. Nothing here checks that it is non-empty or that it has exactly
            // eight members.
            return ParameterCodes;
        }
        /// <summary>
        /// Builds the ten-minute counterpart, with the same eight pairs of phase and code type,
        /// names carrying the 10MINAGGREGATION infix, and CodesAggregationType.TenMinutes on every
        /// code.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerFundamentalCodes10MinBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> ParameterCodes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType VoltageBaseCodeType = BinaryBasedBasicCodesType.V1I1;
            BinaryBasedBasicCodesType VoltageCodeType = VoltageBaseCodeType;

            VoltageCodeType = VoltageBaseCodeType;
            // Of the ten constructor arguments after the name, only the aggregation type
            // TenMinutes separates this code from the L1 codes of the two builders above.
            VoltageCurrentCode VoltageL1 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L1_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L1, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL1);

            // Any change to the phase list, such as adding a phase, has to be repeated in all
            // three builders, since each spells out its eight blocks separately.
            VoltageCodeType = BinaryBasedBasicCodesType.V2I2;
            VoltageCurrentCode VoltageL2 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L2_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L2, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL2);

            VoltageCodeType = BinaryBasedBasicCodesType.V3I3;
            VoltageCurrentCode VoltageL3 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L3_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L3, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL3);

            VoltageCodeType = BinaryBasedBasicCodesType.VNIN;
            VoltageCurrentCode VoltageLN = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_LN_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.LN, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageLN);

            VoltageCodeType = BinaryBasedBasicCodesType.V12I12;
            VoltageCurrentCode VoltageL12 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L12_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L12, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL12);

            VoltageCodeType = BinaryBasedBasicCodesType.V23I23;
            VoltageCurrentCode VoltageL23 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L23_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L23, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL23);

            VoltageCodeType = BinaryBasedBasicCodesType.V31I31;
            VoltageCurrentCode VoltageL31 = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_L31_CLASSA",
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L31, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            ParameterCodes.Add(VoltageL31);

            VoltageCodeType = BinaryBasedBasicCodesType.V123I123;
            // Names across the three builders share the ACTIVEPOWER_FUNDAMENTAL prefix and the
            // _CLASSA suffix. A name such as ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_TOTAL_CLASSA
            // therefore identifies both the aggregation level and the phase.
            VoltageCurrentCode VoltageTOTAL = new VoltageCurrentCode("ACTIVEPOWER_FUNDAMENTAL_10MINAGGREGATION_TOTAL_CLASSA", 
                    CodesGroup.ActivePower, VoltageCodeType, Att, CodesQuantityUnit.Watt, 
                    CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.Fundamental, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);

            ParameterCodes.Add(VoltageTOTAL);

            // Returns the ten-minute set. Like the other builders, it gives back a new collection
            // on each call.
            return ParameterCodes;
        }
        #endregion
    }
}
