/*
 * Builds sets of harmonic parameter codes: one method describes group RMS values aggregated over
 * ten minutes, the other describes subgroup RMS values at the class A base aggregation. Both are
 * private static helpers that share no state, and each call allocates and returns a new set. Each
 * method always adds seven voltage codes, for the L1, L2, L3, LN, L12, L23 and L31 phases, and
 * adds the matching seven current codes only when its flag is true. The caller-supplied attribute
 * is passed unchanged to every code created.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region 4.0使用到的一些参数

        #region GroupRMS
        #region 8.5.2.5.3、8.5.2.5.4、8.5.2.5.5、8.5.2.5.6

        /// <summary>
        ///     获取10分钟的相关参数（ClassA）
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicGroupRMSCodes10MinAggregationBase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // HashSet membership relies on how ParameterCode defines equality. Two codes that
            // compare equal would be stored once, so the returned count could be lower than the
            // number of Add calls.
            var result = new HashSet<ParameterCode>();

            // cType is reassigned before each constructor call and read as its third argument.
            // When adding a channel, set it first; otherwise the new code silently takes the
            // previous channel's type.
            var cType = BinaryBasedBasicCodesType.V1;
            // Every code in this method shares CodesGroup.RMSHarmonicGroup, the class A
            // binary-based computation type, CodesAggregationType.TenMinutes, the same -1 argument
            // and RMS averaging. Only the name, channel type, phase, unit and voltage/current kind
            // vary. Here the name is a literal string, unlike the constants used by the subgroup
            // method, so a rename has to be made in the literal itself.
            var harmonicVoltage1 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_V1_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
                Att, CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            // V1 pairs with CodesPhase.L1, and each later block keeps that pattern (V2 with L2, VN
            // with LN, V12 with L12 and so on). A mismatch between channel type and phase would
            // still compile, so the pairing has to be checked by eye.
            result.Add(harmonicVoltage1);

            cType = BinaryBasedBasicCodesType.V2;
            var harmonicVoltage2 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_V2_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
               Att, CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage2);

            cType = BinaryBasedBasicCodesType.V3;
            var harmonicVoltage3 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_V3_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
               Att, CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage3);

            cType = BinaryBasedBasicCodesType.VN;
            var harmonicVoltage4 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_VN_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
              Att, CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage4);

            // The line-to-line blocks differ from the single-phase ones only in channel type,
            // phase and name; the unit stays Volt.
            cType = BinaryBasedBasicCodesType.V12;
            var harmonicVoltage5 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_V12_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
              Att, CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage5);

            cType = BinaryBasedBasicCodesType.V23;
            var harmonicVoltage6 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_V23_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
             Att, CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage6);

            cType = BinaryBasedBasicCodesType.V31;
            var harmonicVoltage7 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_V31_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
              Att, CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage7);

            // When IsClassACurrentNeeded is false, the set holds only the seven voltage codes.
            // When it is true, seven current codes follow with the same phase pattern. Example: a
            // caller passing true makes fourteen Add calls, and passing false makes seven.
            if (IsClassACurrentNeeded)
            {
                // Each current block mirrors a voltage block except for CodesQuantityUnit.Ampere,
                // CodesVoltageCurrentType.Current and the I-prefixed channel type and name.
                cType = BinaryBasedBasicCodesType.I1;
                var harmonicCurrent1 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_I1_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent1);

                cType = BinaryBasedBasicCodesType.I2;
                var harmonicCurrent2 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_I2_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent2);

                cType = BinaryBasedBasicCodesType.I3;
                var harmonicCurrent3 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_I3_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent3);

                cType = BinaryBasedBasicCodesType.IN;
                var harmonicCurrent4 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_IN_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent4);

                cType = BinaryBasedBasicCodesType.I12;
                var harmonicCurrent5 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_I12_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
                   Att, CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent5);

                cType = BinaryBasedBasicCodesType.I23;
                var harmonicCurrent6 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_I23_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
                   Att, CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent6);

                cType = BinaryBasedBasicCodesType.I31;
                var harmonicCurrent7 = new SingleHarmonicCode("HARMONIC_GROUPRMS_10MINAGGREGATION_I31_CLASSA", CodesGroup.RMSHarmonicGroup, cType,
                   Att, CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent7);
            }

            // The caller owns the returned set; nothing in this method keeps a reference to it
            // after returning.
            return result;
        }

        /// <summary>
        ///     获取Code
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicSubGroupRMSCodesClassABase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // This method has the same structure as the ten-minute method. It uses
            // CodesGroup.RMSHarmonicSubGroup and CodesAggregationType.BaseClassA in place of the
            // group and ten-minute values.
            var result = new HashSet<ParameterCode>();

            // ctype plays the same role as cType above and must be assigned before each
            // constructor that reads it.
            var ctype = BinaryBasedBasicCodesType.V1;
            // Names come from class constants rather than literal strings, so each code's name is
            // whatever the corresponding constant holds.
            var harmonicVoltage =
                new SingleHarmonicCode(
                    HARMONIC_SUBGROUPRMS_V1_CLASSA,
                    CodesGroup.RMSHarmonicSubGroup, ctype,
                    Att, CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Voltage,
                    CodesAggregationType.BaseClassA,-1,AvgCalculationType.RMS);
            // The harmonicVoltage variable is reused for every voltage code. Reassigning it after
            // Add does not change the instance already in the set, because the set holds the
            // reference that was added, not the variable.
            result.Add(harmonicVoltage);
            // Each voltage block sets ctype, builds a code with the matching phase, then adds it.
            // Those three steps must stay in that order.
            ctype = BinaryBasedBasicCodesType.V2;
            harmonicVoltage =
                new SingleHarmonicCode(
                    HARMONIC_SUBGROUPRMS_V2_CLASSA,
                    CodesGroup.RMSHarmonicSubGroup, ctype,
                    Att, CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Voltage,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage);
            ctype = BinaryBasedBasicCodesType.V3;
            harmonicVoltage =
                new SingleHarmonicCode(
                    HARMONIC_SUBGROUPRMS_V3_CLASSA,
                    CodesGroup.RMSHarmonicSubGroup, ctype,
                    Att, CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Voltage,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage);
            ctype = BinaryBasedBasicCodesType.VN;
            harmonicVoltage =
                new SingleHarmonicCode(
                    HARMONIC_SUBGROUPRMS_VN_CLASSA,
                    CodesGroup.RMSHarmonicSubGroup, ctype,
                    Att, CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Voltage,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage);

            // Line-to-line voltage codes use the L12, L23 and L31 phases with the V12, V23 and V31
            // channel types, still in Volt.
            ctype = BinaryBasedBasicCodesType.V12;
            harmonicVoltage =
                new SingleHarmonicCode(
                    HARMONIC_SUBGROUPRMS_V12_CLASSA,
                    CodesGroup.RMSHarmonicSubGroup, ctype,
                    Att, CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Voltage,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage);

            ctype = BinaryBasedBasicCodesType.V23;
            harmonicVoltage =
                new SingleHarmonicCode(
                    HARMONIC_SUBGROUPRMS_V23_CLASSA,
                    CodesGroup.RMSHarmonicSubGroup, ctype,
                    Att, CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Voltage,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage);

            ctype = BinaryBasedBasicCodesType.V31;
            harmonicVoltage =
                new SingleHarmonicCode(
                    HARMONIC_SUBGROUPRMS_V31_CLASSA,
                    CodesGroup.RMSHarmonicSubGroup, ctype,
                    Att, CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Voltage,
                    CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            result.Add(harmonicVoltage);

            // The flag gates the current codes exactly as in the ten-minute method: true yields
            // fourteen Add calls and false yields seven.
            if (IsClassACurrentNeeded)
            {
                ctype = BinaryBasedBasicCodesType.I1;
                // harmonicCurrent is declared inside the if block. It exists only when current
                // codes are requested and is reused for each of the seven current codes.
                var harmonicCurrent =
                    new SingleHarmonicCode(
                        HARMONIC_SUBGROUPRMS_I1_CLASSA,
                        CodesGroup.RMSHarmonicSubGroup, ctype,
                        Att, CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic,
                        CodesVoltageCurrentType.Current,
                        CodesAggregationType.BaseClassA,-1, AvgCalculationType.RMS);
                // Like the voltage blocks, each current block assigns ctype, constructs the code,
                // then adds it.
                result.Add(harmonicCurrent);
                ctype = BinaryBasedBasicCodesType.I2;
                harmonicCurrent =
                    new SingleHarmonicCode(
                        HARMONIC_SUBGROUPRMS_I2_CLASSA,
                        CodesGroup.RMSHarmonicSubGroup, ctype,
                        Att, CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic,
                        CodesVoltageCurrentType.Current,
                        CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent);
                ctype = BinaryBasedBasicCodesType.I3;
                harmonicCurrent =
                    new SingleHarmonicCode(
                        HARMONIC_SUBGROUPRMS_I3_CLASSA,
                        CodesGroup.RMSHarmonicSubGroup, ctype,
                        Att, CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic,
                        CodesVoltageCurrentType.Current,
                        CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent);
                ctype = BinaryBasedBasicCodesType.IN;
                harmonicCurrent =
                    new SingleHarmonicCode(
                        HARMONIC_SUBGROUPRMS_IN_CLASSA,
                        CodesGroup.RMSHarmonicSubGroup, ctype,
                        Att, CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic,
                        CodesVoltageCurrentType.Current,
                        CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent);

                // Line-to-line current codes use the L12, L23 and L31 phases and keep Ampere and
                // the current kind.
                ctype = BinaryBasedBasicCodesType.I12;
                harmonicCurrent =
                    new SingleHarmonicCode(
                        HARMONIC_SUBGROUPRMS_I12_CLASSA,
                        CodesGroup.RMSHarmonicSubGroup, ctype,
                        Att, CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic,
                        CodesVoltageCurrentType.Current,
                        CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent);

                ctype = BinaryBasedBasicCodesType.I23;
                harmonicCurrent =
                    new SingleHarmonicCode(
                        HARMONIC_SUBGROUPRMS_I23_CLASSA,
                        CodesGroup.RMSHarmonicSubGroup, ctype,
                        Att, CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic,
                        CodesVoltageCurrentType.Current,
                        CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent);

                ctype = BinaryBasedBasicCodesType.I31;
                harmonicCurrent =
                    new SingleHarmonicCode(
                        HARMONIC_SUBGROUPRMS_I31_CLASSA,
                        CodesGroup.RMSHarmonicSubGroup, ctype,
                        Att, CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic,
                        CodesVoltageCurrentType.Current,
                        CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                result.Add(harmonicCurrent);
            }
            // Every call builds new code objects and a new set, even when called twice with the
            // same arguments.
            return result;
        }

        #endregion 8.5.2.5.3、8.5.2.5.4、8.5.2.5.5、8.5.2.5.6

        #endregion GroupRMS
        #endregion 4.0使用到的一些参数
    }
}
