/*
 * Builds sets of harmonic group RMS percentage parameter codes, one set per aggregation window: 3
 * seconds and 10 minutes. Each builder first adds seven voltage codes: phases 1 to 3, neutral, and
 * the three phase pairs 12, 23 and 31. Only when the caller asks for class A currents does it add
 * the seven matching current codes. Every code gets the same caller-supplied attribute, percent
 * unit, class A binary computation type, -1 argument and arithmetic averaging. Only the name,
 * basic code type, phase, voltage/current kind and window differ. The two methods share no state,
 * and each call returns a new set.
 */
using System.Collections.Generic;

using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Returns the 3-second codes: seven voltage codes, plus seven current codes when
        /// IsClassACurrentNeeded is true. For example, false yields the V1 to V31 codes only, and
        /// true yields those plus I1 to I31. Att is passed unchanged into every code, so all codes
        /// in one result carry the same attribute. Because the result is a HashSet, any two codes
        /// that ParameterCode equality treats as equal collapse to the first one added.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicGroupRMSPercentageCodes3SecAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A new set is built on every call, so callers may add to or remove from the result
            // without affecting later calls.
            HashSet<ParameterCode> Codes = new HashSet<ParameterCode>();

            // This one variable is reassigned before each constructor call, and each code reads
            // its current value. A block copied without its reassignment would silently reuse the
            // previous basic code type.
            BinaryBasedBasicCodesType BasicCodeType = BinaryBasedBasicCodesType.V1;
            // The basic code type and the phase argument are kept in step by hand (V1 with L1, V2
            // with L2, and so on). Nothing here checks that they match, so a mismatched pair would
            // still be built and added.
            SingleHarmonicCode v1_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_V1_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v1_Code);

            BasicCodeType = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode v2_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_V2_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v2_Code);

            BasicCodeType = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode v3_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_V3_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v3_Code);

            // The neutral code pairs basic type VN with phase LN. It otherwise uses the same
            // arguments as the single-phase codes.
            BasicCodeType = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode vn_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_VN_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(vn_Code);

            // The three phase-pair codes follow, using phases L12, L23 and L31 with the matching
            // V12, V23 and V31 basic types.
            BasicCodeType = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode v12_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_V12_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v12_Code);

            BasicCodeType = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode v23_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_V23_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v23_Code);

            BasicCodeType = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode v31_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_V31_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v31_Code);

            // When this flag is false, no current code is created at all, and the set returned
            // below holds exactly the seven voltage entries.
            if (IsClassACurrentNeeded)
            {
                BasicCodeType = BinaryBasedBasicCodesType.I1;
                SingleHarmonicCode i1_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_I1_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i1_Code);

                BasicCodeType = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode i2_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_I2_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i2_Code);

                BasicCodeType = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode i3_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_I3_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i3_Code);

                // As on the voltage side, the neutral current code pairs IN with phase LN.
                BasicCodeType = BinaryBasedBasicCodesType.IN;
                SingleHarmonicCode in_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_IN_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                Codes.Add(in_Code);

                // The three current phase-pair codes follow, matching the voltage pairs in phase
                // and order.
                BasicCodeType = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode i12_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_I12_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i12_Code);

                BasicCodeType = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode i23_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_I23_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i23_Code);

                BasicCodeType = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode i31_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_3SECAGGREGATION_I31_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i31_Code);
            }

            // The set is returned as built, with no further filtering, so its contents depend only
            // on Att and the flag.
            return Codes;
        }

        /// <summary>
        /// Builds the same fourteen-code layout as the 3-second method, with the same flag rule,
        /// attribute handling and argument order. It differs only in the TENMIN names and
        /// CodesAggregationType.TenMinutes. The two lists are written out separately, so an entry
        /// added to or changed in one method does not appear in the other.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicGroupRMSPercentageCodes10MinAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // As in the 3-second builder, each call allocates its own set, so returned sets are
            // never shared between calls.
            HashSet<ParameterCode> Codes = new HashSet<ParameterCode>();

            // The same reassign-then-construct pattern applies here: each block must set
            // BasicCodeType before its constructor call, or it inherits the previous block's
            // value.
            BinaryBasedBasicCodesType BasicCodeType = BinaryBasedBasicCodesType.V1;
            // Apart from the name and the TenMinutes aggregation type, these arguments match the
            // 3-second V1 code, including the -1 argument and arithmetic averaging.
            SingleHarmonicCode v1_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_V1_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v1_Code);

            BasicCodeType = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode v2_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_V2_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v2_Code);

            BasicCodeType = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode v3_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_V3_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v3_Code);

            // The neutral voltage code for the 10-minute window, again pairing VN with LN.
            BasicCodeType = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode vn_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_VN_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(vn_Code);

            // These three phase-pair voltage codes complete the seven entries that are always
            // present in the 10-minute result.
            BasicCodeType = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode v12_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_V12_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v12_Code);

            BasicCodeType = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode v23_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_V23_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v23_Code);

            BasicCodeType = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode v31_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_V31_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(v31_Code);

            // With the flag false, the 10-minute result holds seven codes; with it true, it holds
            // fourteen. This matches the 3-second builder for the same flag.
            if (IsClassACurrentNeeded)
            {
                // The current codes carry CodesVoltageCurrentType.Current and the same phases as
                // the voltage codes above, so the phase alone does not tell voltage and current
                // entries apart.
                BasicCodeType = BinaryBasedBasicCodesType.I1;
                SingleHarmonicCode i1_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_I1_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i1_Code);

                BasicCodeType = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode i2_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_I2_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i2_Code);

                BasicCodeType = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode i3_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_I3_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i3_Code);

                // The neutral current code for the 10-minute window pairs IN with LN.
                BasicCodeType = BinaryBasedBasicCodesType.IN;
                SingleHarmonicCode in_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_IN_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                Codes.Add(in_Code);

                // The current phase-pair codes follow, in the same order as the voltage pairs.
                BasicCodeType = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode i12_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_I12_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i12_Code);

                BasicCodeType = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode i23_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_I23_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i23_Code);

                BasicCodeType = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode i31_Code = new SingleHarmonicCode("HARMONIC_GROUPRMSPERCENT_10MINAGGREGATION_I31_CLASSA", CodesGroup.RMSHarmonicPercentGroup, BasicCodeType, Att, CodesQuantityUnit.Percent, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                Codes.Add(i31_Code);
            }

            // The set is returned as built, with either seven or fourteen additions depending only
            // on the flag.
            return Codes;
        }
    }
}
