/*
 * Builds sets of harmonic reactive power and inter-harmonic parameter codes for the data
 * coordinator's parameter collection. Each set is a fresh HashSet of SingleHarmonicCode entries
 * that all share the caller's CodesAttribute. Two fixed builders produce one reactive power code
 * per phase entry, one for 3-second and one for 10-minute aggregation, and
 * GetHarmonicReactivePowerCodesAll merges them with the cycle-based set according to the caller's
 * flags. The inter-harmonic builder always yields the voltage entries and adds the current entries
 * only on request. None of the methods writes shared state, so they can be called in any order and
 * each call returns a new set the caller owns.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Configuration;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.IO;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Logger;

namespace FENROBEX.Node.DataCoordinator {
    public static partial class DataCoordinatorParameterCollection {

        /// <summary>
        /// Makes seven Add calls, one per phase entry in the order L1, L2, L3, LN, L12, L23, L31.
        /// Each call pairs a code constant with the BinaryBasedBasicCodesType of the same phase and
        /// passes the same Att. Only the constant, the type and the CodesPhase change between
        /// entries. The VAr unit, group, computation type, VoltageAndCurrent kind, ThreeSeconds
        /// aggregation, the -1 argument and arithmetic averaging are the same for all seven.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicReactivePowerCodes3SecAggregationBase(CodesAttribute Att) {
            // A new set is built on every call, so a caller can modify or merge the result without
            // affecting what later calls return.
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            // Each reactive power entry uses the combined V/I type of its phase, which matches the
            // VoltageAndCurrent argument. The type, the constant and the CodesPhase must be
            // changed together when an entry is edited, because nothing here checks that they
            // agree.
            BinaryBasedBasicCodesType typeL1 = BinaryBasedBasicCodesType.V1I1;
            SingleHarmonicCode paraL1 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_3SECAGGREGATION_L1_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL1,
                Att, CodesQuantityUnit.VAr, CodesPhase.L1
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1
                , AvgCalculationType.Arithmetic);
            // HashSet.Add returns false and keeps the existing entry when an equal ParameterCode
            // is already present, so the final count depends on how ParameterCode defines
            // equality.
            codes.Add(paraL1);

            BinaryBasedBasicCodesType typeL2 = BinaryBasedBasicCodesType.V2I2;
            SingleHarmonicCode paraL2 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_3SECAGGREGATION_L2_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL2,
                Att, CodesQuantityUnit.VAr, CodesPhase.L2
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL2);

            BinaryBasedBasicCodesType typeL3 = BinaryBasedBasicCodesType.V3I3;
            SingleHarmonicCode paraL3 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_3SECAGGREGATION_L3_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL3,
                Att, CodesQuantityUnit.VAr, CodesPhase.L3
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL3);

            // The LN entry takes VNIN rather than a numbered pair, so it does not follow the digit
            // pattern of the three entries above it.
            BinaryBasedBasicCodesType typeLN = BinaryBasedBasicCodesType.VNIN;
            SingleHarmonicCode paraLN = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_3SECAGGREGATION_LN_CLASSA, CodesGroup.ReactivePowerHarmonic, typeLN,
                Att, CodesQuantityUnit.VAr, CodesPhase.LN
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraLN);

            // The last three entries use the pairs 12, 23 and 31, which close the cycle 1-2-3 back
            // to 1. The third pair is 31 and not 13 in both the type and the CodesPhase.
            BinaryBasedBasicCodesType typeL12 = BinaryBasedBasicCodesType.V12I12;
            SingleHarmonicCode paraL12 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_3SECAGGREGATION_L12_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL12,
                Att, CodesQuantityUnit.VAr, CodesPhase.L12
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL12);

            BinaryBasedBasicCodesType typeL23 = BinaryBasedBasicCodesType.V23I23;
            SingleHarmonicCode paraL23 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_3SECAGGREGATION_L23_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL23,
                Att, CodesQuantityUnit.VAr, CodesPhase.L23
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL23);

            BinaryBasedBasicCodesType typeL31 = BinaryBasedBasicCodesType.V31I31;
            SingleHarmonicCode paraL31 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_3SECAGGREGATION_L31_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL31,
                Att, CodesQuantityUnit.VAr, CodesPhase.L31
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL31);

            // Returns the seven 3-second entries and nothing else.
            // GetHarmonicReactivePowerCodesAll, the caller shown here, merges this set with
            // UnionWith.
            return codes;
        }

        /// <summary>
        /// Mirrors the 3-second builder entry for entry. The only differences are TenMinutes
        /// aggregation and the 10MINAGGREGATION constants, so an edit to an entry in one method has
        /// a counterpart at the same position in the other.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicReactivePowerCodes10MinAggregationBase(CodesAttribute Att) {
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            // As in the 3-second set, the phase type and CodesPhase of each entry must agree with
            // the phase named in its constant.
            BinaryBasedBasicCodesType typeL1 = BinaryBasedBasicCodesType.V1I1;
            SingleHarmonicCode paraL1 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_10MINAGGREGATION_L1_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL1,
                Att, CodesQuantityUnit.VAr, CodesPhase.L1
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL1);

            BinaryBasedBasicCodesType typeL2 = BinaryBasedBasicCodesType.V2I2;
            SingleHarmonicCode paraL2 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_10MINAGGREGATION_L2_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL2,
                Att, CodesQuantityUnit.VAr, CodesPhase.L2
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL2);

            BinaryBasedBasicCodesType typeL3 = BinaryBasedBasicCodesType.V3I3;
            SingleHarmonicCode paraL3 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_10MINAGGREGATION_L3_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL3,
                Att, CodesQuantityUnit.VAr, CodesPhase.L3
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL3);

            BinaryBasedBasicCodesType typeLN = BinaryBasedBasicCodesType.VNIN;
            SingleHarmonicCode paraLN = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_10MINAGGREGATION_LN_CLASSA, CodesGroup.ReactivePowerHarmonic, typeLN,
                Att, CodesQuantityUnit.VAr, CodesPhase.LN
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraLN);

            BinaryBasedBasicCodesType typeL12 = BinaryBasedBasicCodesType.V12I12;
            SingleHarmonicCode paraL12 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_10MINAGGREGATION_L12_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL12,
                Att, CodesQuantityUnit.VAr, CodesPhase.L12
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL12);

            BinaryBasedBasicCodesType typeL23 = BinaryBasedBasicCodesType.V23I23;
            SingleHarmonicCode paraL23 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_10MINAGGREGATION_L23_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL23,
                Att, CodesQuantityUnit.VAr, CodesPhase.L23
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL23);

            BinaryBasedBasicCodesType typeL31 = BinaryBasedBasicCodesType.V31I31;
            SingleHarmonicCode paraL31 = new SingleHarmonicCode(
                HARMONIC_REACTIVEPOWER_10MINAGGREGATION_L31_CLASSA, CodesGroup.ReactivePowerHarmonic, typeL31,
                Att, CodesQuantityUnit.VAr, CodesPhase.L31
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1
                , AvgCalculationType.Arithmetic);
            codes.Add(paraL31);

            // Like the 3-second builder, this returns a fresh set built from seven Add calls.
            return codes;
        }

        /// <summary>
        /// The cycle-based set is added when IsCycleBaseHarmonicNeeded is set, and the class A 3-second
        /// and 10-minute sets when IsClassANeeded and the matching aggregation flag are set. When
        /// nothing is requested the caller gets an empty set, not null, so it can always UnionWith
        /// or enumerate the result.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicReactivePowerCodesAll(CodesAttribute Att, bool IsCycleBaseHarmonicNeeded, bool IsClassANeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded) {
            // Starting from an empty set and merging with UnionWith lets one code path serve any
            // combination of flags, including all four flags false.
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            // The cycle-based set does not depend on IsClassANeeded. For example, (Att, true,
            // false, true, true) yields only the cycle-based codes, because the class A branch is
            // skipped and both aggregation flags go unread.
            if (IsCycleBaseHarmonicNeeded) {
                codes.UnionWith(GetHarmonicReactivePowerCodesCycleBase(Att))   ;
            }

            // The two aggregation flags are read only inside this branch, so they have no effect
            // when IsClassANeeded is false. For example, (Att, false, true, true, false) yields
            // just the seven 3-second entries. (Att, false, true, true, true) merges both
            // seven-entry sets.
            if (IsClassANeeded) {
                if (Is3SecAggregationNeeded) {
                    codes.UnionWith(GetHarmonicReactivePowerCodes3SecAggregationBase(Att));
                }
                // Both aggregation sets can be merged in one call. UnionWith keeps an element
                // already in the set and skips an equal one, so the order of these merges does not
                // change which codes are present by equality.
                if (Is10MinAggregationNeeded) {
                    codes.UnionWith(GetHarmonicReactivePowerCodes10MinAggregationBase(Att));
                }
            }

            // The set holds each requested reactive power set, or nothing when none is
            // requested.
            return codes;
        }

        /// <summary>
        /// Builds the class A inter-harmonic amplitude codes: seven voltage entries always, then
        /// seven current entries when IsClassACurrentNeeded is true, so the set receives seven or
        /// fourteen Add calls. Every entry uses BaseClassA aggregation and RMS averaging. The
        /// reactive power builders instead use ThreeSeconds or TenMinutes aggregation with
        /// arithmetic averaging.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicCodesClassABase(CodesAttribute Att,bool IsClassACurrentNeeded) {
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            // Voltage entries take single-channel types from V1 to V31, with Volt units and the
            // Voltage kind. Each entry's constant, type and CodesPhase name the same phase.
            BinaryBasedBasicCodesType typeL1Voltage = BinaryBasedBasicCodesType.V1;
            SingleHarmonicCode paraL1Voltage = new SingleHarmonicCode(
                HARMONIC_INTER_V1_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL1Voltage,
                Att, CodesQuantityUnit.Volt, CodesPhase.L1
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                );
            codes.Add(paraL1Voltage);

            BinaryBasedBasicCodesType typeL2Voltage = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode paraL2Voltage = new SingleHarmonicCode(
                HARMONIC_INTER_V2_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL2Voltage,
                Att, CodesQuantityUnit.Volt, CodesPhase.L2
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                );
            codes.Add(paraL2Voltage);

            BinaryBasedBasicCodesType typeL3Voltage = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode paraL3Voltage = new SingleHarmonicCode(
                HARMONIC_INTER_V3_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL3Voltage,
                Att, CodesQuantityUnit.Volt, CodesPhase.L3
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                );
            codes.Add(paraL3Voltage);

            // The LN voltage entry takes VN, just as the LN reactive power entries take VNIN.
            BinaryBasedBasicCodesType typeLNVoltage = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode paraLNVoltage = new SingleHarmonicCode(
                HARMONIC_INTER_VN_CLASSA, CodesGroup.InterHarmonicAmplitude, typeLNVoltage,
                Att, CodesQuantityUnit.Volt, CodesPhase.LN
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                );
            codes.Add(paraLNVoltage);

            // The pair entries follow the 12, 23, 31 order used throughout this file.
            BinaryBasedBasicCodesType typeL12Voltage = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode paraL12Voltage = new SingleHarmonicCode(
                HARMONIC_INTER_V12_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL12Voltage,
                Att, CodesQuantityUnit.Volt, CodesPhase.L12
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                );
            codes.Add(paraL12Voltage);

            BinaryBasedBasicCodesType typeL23Voltage = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode paraL23Voltage = new SingleHarmonicCode(
                HARMONIC_INTER_V23_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL23Voltage,
                Att, CodesQuantityUnit.Volt, CodesPhase.L23
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                );
            codes.Add(paraL23Voltage);

            BinaryBasedBasicCodesType typeL31Voltage = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode paraL31Voltage = new SingleHarmonicCode(
                HARMONIC_INTER_V31_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL31Voltage,
                Att, CodesQuantityUnit.Volt, CodesPhase.L31
                , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                );
            codes.Add(paraL31Voltage);

            // When the flag is false the method returns only the seven voltage entries, and the
            // current block below is skipped entirely.
            if (IsClassACurrentNeeded) {
                BinaryBasedBasicCodesType typeL1Current = BinaryBasedBasicCodesType.I1;
                SingleHarmonicCode paraL1Current = new SingleHarmonicCode(
                    HARMONIC_INTER_I1_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL1Current,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L1
                    , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                    );
                codes.Add(paraL1Current);

                BinaryBasedBasicCodesType typeL2Current = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode paraL2Current = new SingleHarmonicCode(
                    HARMONIC_INTER_I2_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL2Current,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L2
                    , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                    );
                codes.Add(paraL2Current);

                BinaryBasedBasicCodesType typeL3Current = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode paraL3Current = new SingleHarmonicCode(
                    HARMONIC_INTER_I3_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL3Current,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L3
                    , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                    );
                codes.Add(paraL3Current);

                // IN is used for the LN phase on the current side, just as VN is on the voltage
                // side.
                BinaryBasedBasicCodesType typeLNCurrent = BinaryBasedBasicCodesType.IN;
                SingleHarmonicCode paraLNCurrent = new SingleHarmonicCode(
                    HARMONIC_INTER_IN_CLASSA, CodesGroup.InterHarmonicAmplitude, typeLNCurrent,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.LN
                    , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                    );
                codes.Add(paraLNCurrent);

                BinaryBasedBasicCodesType typeL12Current = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode paraL12Current = new SingleHarmonicCode(
                    HARMONIC_INTER_I12_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL12Current,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L12
                    , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                    );
                codes.Add(paraL12Current);

                BinaryBasedBasicCodesType typeL23Current = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode paraL23Current = new SingleHarmonicCode(
                    HARMONIC_INTER_I23_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL23Current,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L23
                    , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                    );
                codes.Add(paraL23Current);

                BinaryBasedBasicCodesType typeL31Current = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode paraL31Current = new SingleHarmonicCode(
                    HARMONIC_INTER_I31_CLASSA, CodesGroup.InterHarmonicAmplitude, typeL31Current,
                    Att, CodesQuantityUnit.Ampere, CodesPhase.L31
                    , CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS
                    );
                codes.Add(paraL31Current);
            }

            // The result is never empty, because the voltage entries are added unconditionally
            // before the optional current block.
            return codes;
        }
    }
}
