/*
 * Builds the parameter-code sets for harmonic group RMS values: one set for the base Class A
 * aggregation and one for the three-second aggregation. Each method makes a new HashSet and adds
 * one SingleHarmonicCode for each voltage channel: three phases, neutral and three phase pairs.
 * When the caller asks for Class A current, it also adds the matching seven current channels. The
 * two methods are identical except for the code-name prefix and the CodesAggregationType they
 * pass. Neither method reads or writes shared state, so they can be called in any order and as
 * often as needed.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region HARMONICS Codes

        #region 1. HARMONIC_GROUPRMS
        // HARMONIC GROUPRMS
        private static HashSet<ParameterCode> GetHarmonicGroupRMSCodesClassABase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A fresh set is created on every call, so the caller owns the result and can change
            // it without affecting any later call. Seven voltage codes are always added, and seven
            // more current codes only when IsClassACurrentNeeded is true, giving 7 or 14 Add calls
            // in total.
            var ret = new HashSet<ParameterCode>();

            // tmpBinaryType is reassigned before each construction, and its value must agree with
            // the CodesPhase passed in the same call: V1 goes with L1, VN with LN, V12 with L12,
            // and so on. Changing one without the other produces a code whose channel and phase
            // disagree.
            var tmpBinaryType = BinaryBasedBasicCodesType.V1;
            // The variable is typed as the ParameterCode base so that the set of ParameterCode can
            // hold it. Att is passed through unchanged to every code built here. The same -1 and
            // AvgCalculationType.RMS are used for every entry in both methods.
            ParameterCode tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V1_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            // The variable is overwritten by the next construction, but the set keeps this
            // instance, so reusing tmpParameterCode does not lose earlier entries.
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.V2;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V2_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.V3;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V3_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            // The neutral channel uses the same voltage unit and type as the line channels; only
            // the binary type, the phase and the name suffix change.
            tmpBinaryType = BinaryBasedBasicCodesType.VN;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_VN_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            // The three phase-pair channels follow, still built as Voltage and Volt. Only the
            // channel pairing changes, in the order 12, 23, 31.
            tmpBinaryType = BinaryBasedBasicCodesType.V12;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V12_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.V23;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V23_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.V31;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_V31_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            // Everything inside this block differs from the voltage entries in the unit (Ampere
            // instead of Volt) and the type (Current instead of Voltage). Its phase sequence
            // repeats L1, L2, L3, LN, L12, L23, L31. When the flag is false, the returned set
            // holds only the seven voltage codes.
            if (IsClassACurrentNeeded)
            {
                // Each current code pairs an I-prefixed binary type with the same phase its
                // V-prefixed counterpart uses above. For example, I1 goes with L1, just as V1
                // does.
                tmpBinaryType = BinaryBasedBasicCodesType.I1;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I1_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.I2;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I2_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.I3;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I3_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                // The neutral current is included in the same set as the phase currents, with no
                // separate flag.
                tmpBinaryType = BinaryBasedBasicCodesType.IN;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_IN_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                // Phase-pair current codes are built like the voltage pairs, keeping the 12, 23,
                // 31 order.
                tmpBinaryType = BinaryBasedBasicCodesType.I12;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I12_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.I23;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I23_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.I31;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_I31_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.BaseClassA, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);
            }

            // The set is returned as built, with no filtering, so its contents depend only on Att
            // and IsClassACurrentNeeded.
            return ret; 
        }

        #endregion

        #region 2. 3 Sec Aggregation

        /// <summary>
        /// Mirrors GetHarmonicGroupRMSCodesClassABase entry for entry, in the same channel order
        /// and under the same flag rule. Each name gains the 3SECAGGREGATION segment, and each code
        /// carries CodesAggregationType.ThreeSeconds instead of BaseClassA. The computation type
        /// stays BinaryClassABasedHarmonic, and the names keep the _CLASSA suffix.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicGroupRMSCodes3SecAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A new set per call, as in the base method, holding 7 voltage codes, or 14 codes when
            // current is requested.
            var ret = new HashSet<ParameterCode>();

            var tmpBinaryType = BinaryBasedBasicCodesType.V1;
            // Here only the aggregation type and the name differ from the base Class A entry for
            // V1. The unit, phase, group, computation type, the -1 argument and the RMS averaging
            // are the same, so a change made to one method's entry usually needs the same change
            // in the other.
            ParameterCode tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V1_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.V2;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V2_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.V3;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V3_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            // The neutral voltage entry, paired with CodesPhase.LN as in the base method.
            tmpBinaryType = BinaryBasedBasicCodesType.VN;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_VN_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            // Voltage phase-pair entries with the three-second aggregation, in the order 12, 23,
            // 31.
            tmpBinaryType = BinaryBasedBasicCodesType.V12;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V12_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.V23;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V23_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            tmpBinaryType = BinaryBasedBasicCodesType.V31;
            tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_V31_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            ret.Add(tmpParameterCode);

            // The current entries here are added under the same condition as in the base method.
            // If the two flags are passed differently, one set can include currents while the
            // other does not.
            if (IsClassACurrentNeeded)
            {
                // Current entries switch to Ampere and CodesVoltageCurrentType.Current while
                // keeping ThreeSeconds aggregation.
                tmpBinaryType = BinaryBasedBasicCodesType.I1;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I1_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.I2;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I2_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.I3;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I3_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                // Neutral current at three-second aggregation, added together with the phase
                // currents.
                tmpBinaryType = BinaryBasedBasicCodesType.IN;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_IN_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                // Current phase-pair entries complete the seven current codes.
                tmpBinaryType = BinaryBasedBasicCodesType.I12;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I12_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.I23;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I23_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);

                tmpBinaryType = BinaryBasedBasicCodesType.I31;
                tmpParameterCode = new SingleHarmonicCode("HARMONIC_GROUPRMS_3SECAGGREGATION_I31_CLASSA", CodesGroup.RMSHarmonicGroup, tmpBinaryType, Att, CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                ret.Add(tmpParameterCode);
            }
            // Returns the set without further processing, so the caller receives 7 or 14
            // three-second harmonic group RMS codes.
            return ret;
        }

        #endregion
        #endregion
    }
}
