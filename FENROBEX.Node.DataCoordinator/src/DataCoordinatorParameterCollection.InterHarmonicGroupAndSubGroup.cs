/*
 * Builds the sets of inter-harmonic parameter codes used by the data coordinator, one set for
 * ten-minute aggregated values and one for base class A values. Each method creates a new HashSet
 * and fills it with SingleHarmonicCode entries for seven voltage channels. It adds the matching
 * seven current channels only when its flag asks for them. The caller's CodesAttribute goes
 * unchanged into every code, and neither method writes shared state, so they can be called in any
 * order and any number of times.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Returns inter-harmonic group codes tagged with the ten-minute aggregation type, one per
        /// channel. The names are inline literals of the form
        /// HARMONIC_INTERGROUP_10MINAGGREGATION_&lt;channel&gt;_CLASSA, so renaming a channel means
        /// editing both the literal and the enum values beside it. Att goes into every code, and
        /// IsClassACurrentNeeded only decides whether current channels are added. For example, with
        /// the flag false the set receives V1, V2, V3, VN, V12, V23 and V31. With it true, I1
        /// through I31 follow, for fourteen Add calls in all.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicGroupCodes10MinAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A new set is created on each call, so a caller that modifies the returned set does
            // not affect later calls. Whether two codes count as duplicates depends on how
            // ParameterCode defines equality. HashSet also gives no guaranteed enumeration order,
            // so callers must not rely on the order of the Add calls below.
            HashSet<ParameterCode> v_result = new HashSet<ParameterCode>();

            // This single variable is reassigned before each constructor call and holds the
            // channel type of the code being built. Every block must set it first, otherwise the
            // new code silently takes the previous block's channel type.
            BinaryBasedBasicCodesType v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V1;
            // Each code ties a channel type to the phase of the same name (V1 to L1, V12 to L12,
            // VN to LN), with Volt as unit and Voltage as quantity type. The -1 and
            // AvgCalculationType.RMS arguments are the same for every code in both methods.
            SingleHarmonicCode v_SingleHarmonicCode_V1_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_V1_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V1_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode v_SingleHarmonicCode_V2_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_V2_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V2_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode v_SingleHarmonicCode_V3_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_V3_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V3_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode v_SingleHarmonicCode_VN_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_VN_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_VN_CLASSA);

            // From here the voltage codes use the line-to-line phases L12, L23 and L31 instead of
            // single phases, while every other argument stays as in the blocks above.
            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode v_SingleHarmonicCode_V12_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_V12_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V12_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode v_SingleHarmonicCode_V23_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_V23_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V23_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode v_SingleHarmonicCode_V31_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_V31_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V31_CLASSA);

            // The current channels are optional. When the flag is false the method returns after
            // the voltage codes only, and no code with Ampere unit is added.
            if (IsClassACurrentNeeded)
            {
                // Current codes mirror the voltage codes one to one. They switch the unit to
                // Ampere and the quantity type to Current, while group, computation type,
                // aggregation and phase mapping stay the same.
                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I1;
                SingleHarmonicCode v_SingleHarmonicCode_I1_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_I1_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I1_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode v_SingleHarmonicCode_I2_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_I2_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I2_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode v_SingleHarmonicCode_I3_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_I3_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I3_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.IN;
                // The neutral current channel IN pairs with phase LN, the same phase used by the
                // VN voltage code.
                SingleHarmonicCode v_SingleHarmonicCode_IN_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_IN_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_IN_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode v_SingleHarmonicCode_I12_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_I12_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I12_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode v_SingleHarmonicCode_I23_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_I23_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I23_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode v_SingleHarmonicCode_I31_CLASSA = new SingleHarmonicCode("HARMONIC_INTERGROUP_10MINAGGREGATION_I31_CLASSA", CodesGroup.InterHarmonicGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I31_CLASSA);
            }

            // The set goes back to the caller as built; this method keeps no reference to it after
            // returning.
            return v_result;
        }

        /// <summary>
        /// Builds the inter-harmonic subgroup counterpart of the method above, with the same
        /// fourteen channel and phase pairs, the same flag for current channels and the same
        /// pass-through of Att. Three arguments per code differ. The name comes from a
        /// HARMONIC_INTERSUBGROUP_ member of this class instead of a literal, the group is
        /// CodesGroup.InterHarmonicSubGroup, and the aggregation type is BaseClassA rather than
        /// TenMinutes. A channel added to one method does not appear in the other unless it is
        /// added there as well.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicSubGroupCodesClassABase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // As in the group method, a new set is made per call, so sets returned by separate
            // calls are independent objects.
            HashSet<ParameterCode> v_result = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V1;
            // Code names here come from class members rather than string literals, so the name
            // each code carries is fixed where those members are defined. The remaining arguments
            // follow the same per-channel pattern as the ten-minute set.
            SingleHarmonicCode v_SingleHarmonicCode_V1_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_V1_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V1_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode v_SingleHarmonicCode_V2_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_V2_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V2_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode v_SingleHarmonicCode_V3_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_V3_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V3_CLASSA);

            // VN sits among the voltage channels and pairs with phase LN, as in the ten-minute
            // set, so both sets cover the same channels.
            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode v_SingleHarmonicCode_VN_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_VN_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_VN_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode v_SingleHarmonicCode_V12_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_V12_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V12_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode v_SingleHarmonicCode_V23_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_V23_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V23_CLASSA);

            v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode v_SingleHarmonicCode_V31_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_V31_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            v_result.Add(v_SingleHarmonicCode_V31_CLASSA);

            // The rule is the same as in the group method: current codes are added only when
            // IsClassACurrentNeeded is true, giving seven or fourteen Add calls.
            if (IsClassACurrentNeeded)
            {
                // Each current block reassigns the shared channel variable before building its
                // code, in the order I1, I2, I3, IN, I12, I23, I31, matching the voltage order
                // above.
                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I1;
                SingleHarmonicCode v_SingleHarmonicCode_I1_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_I1_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I1_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode v_SingleHarmonicCode_I2_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_I2_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I2_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode v_SingleHarmonicCode_I3_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_I3_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I3_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.IN;
                SingleHarmonicCode v_SingleHarmonicCode_IN_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_IN_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_IN_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode v_SingleHarmonicCode_I12_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_I12_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I12_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode v_SingleHarmonicCode_I23_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_I23_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I23_CLASSA);

                v_BinaryBasedBasicCodesType = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode v_SingleHarmonicCode_I31_CLASSA = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_I31_CLASSA, CodesGroup.InterHarmonicSubGroup, v_BinaryBasedBasicCodesType, Att, CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                v_result.Add(v_SingleHarmonicCode_I31_CLASSA);
            }

            // Returned without further processing, so callers receive codes whose aggregation type
            // is BaseClassA only, never TenMinutes.
            return v_result;
        }
    }
}
