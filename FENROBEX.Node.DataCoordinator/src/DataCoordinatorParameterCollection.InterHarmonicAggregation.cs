/*
 * Builds the fixed sets of parameter codes that describe interharmonic amplitude values, one set
 * for three-second aggregation and one for ten-minute aggregation. Each of the two builders
 * creates a fresh HashSet and adds SingleHarmonicCode entries in a set order: first seven voltage
 * entries (V1, V2, V3, VN, V12, V23, V31), then, only when the caller asks for class A current,
 * seven matching current entries (I1, I2, I3, IN, I12, I23, I31). The two builders differ only in
 * the constant passed as the first argument and in the CodesAggregationType. Every other argument
 * is shared across all entries, and the caller's CodesAttribute is passed to each entry unchanged.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region INTERHARMONIC

        #region INTERHARMONIC 3SecAggregation Base
        /// <summary>
        /// Returns a new set on each call, so a caller can add to or remove from the result without
        /// touching what other callers got. The Att argument is not read or checked here; it is
        /// handed as-is to every SingleHarmonicCode built below. IsClassACurrentNeeded is the only
        /// branch point. With false, the method makes seven Add calls, all voltage entries. With
        /// true, it makes fourteen Add calls, the seven voltage entries followed by the seven
        /// current ones.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicCodes3SecAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // INTER Harmonic 3 Sec Values
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            //V1
            BinaryBasedBasicCodesType type = BinaryBasedBasicCodesType.V1;
            // Each entry is built from the same argument pattern: a per-channel constant, the
            // InterHarmonicAmplitude group, the channel type, the shared attribute, unit, phase,
            // the BinaryClassABasedHarmonic computation type, voltage or current, the aggregation
            // window, -1, and RMS averaging. Only the constant, type, phase, unit and
            // voltage/current flag change between entries. When adding a new channel, keep the
            // constant, the BinaryBasedBasicCodesType and the CodesPhase consistent with one
            // another.
            SingleHarmonicCode code = new SingleHarmonicCode(
                HARMONIC_INTER_3SECAGGREGATION_V1_CLASSA, CodesGroup.InterHarmonicAmplitude, type,
                 Att,
                CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            // Whether a later Add replaces or skips an entry depends on how ParameterCode defines
            // equality. Each entry here uses a distinct constant and channel type.
            codes.Add(code);

            //V2
            type = BinaryBasedBasicCodesType.V2;
            // The local variable type is reassigned before each constructor call and then passed
            // in. If a block is moved or copied without updating this assignment, it will pick up
            // the previous channel's type while keeping its own constant and phase.
            var code2 = new SingleHarmonicCode(
                HARMONIC_INTER_3SECAGGREGATION_V2_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            codes.Add(code2);

            //V3
            type = BinaryBasedBasicCodesType.V3;
            var code3 = new SingleHarmonicCode(
                HARMONIC_INTER_3SECAGGREGATION_V3_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            codes.Add(code3);

            //VN
            type = BinaryBasedBasicCodesType.VN;
            // The neutral channel uses CodesPhase.LN and is added after the three line channels
            // and before the line-to-line ones.
            var codeVn = new SingleHarmonicCode(
                HARMONIC_INTER_3SECAGGREGATION_VN_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            codes.Add(codeVn);

            //V12
            type = BinaryBasedBasicCodesType.V12;
            // The line-to-line voltage channels are paired with the L12, L23 and L31 phases. Their
            // local names (code4, code5, code6) do not follow the channel numbering, but only the
            // constructor arguments set the channel.
            var code4 = new SingleHarmonicCode(
                HARMONIC_INTER_3SECAGGREGATION_V12_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            codes.Add(code4);

            //V23
            type = BinaryBasedBasicCodesType.V23;
            var code5 = new SingleHarmonicCode(
                HARMONIC_INTER_3SECAGGREGATION_V23_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
               CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            codes.Add(code5);

            //V31
            type = BinaryBasedBasicCodesType.V31;
            var code6 = new SingleHarmonicCode(
                HARMONIC_INTER_3SECAGGREGATION_V31_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            codes.Add(code6);

            // Current entries are added only when the flag is true. Otherwise the returned set
            // holds only the seven voltage entries, and nothing in this method marks current as
            // left out.
            if (IsClassACurrentNeeded)
            {
                //Current
                // I1
                type = BinaryBasedBasicCodesType.I1;
                // The current block mirrors the voltage block channel for channel. The arguments
                // that change are the Ampere unit, CodesVoltageCurrentType.Current and the
                // I-prefixed constants and types. Phase, computation type, aggregation, -1 and RMS
                // stay the same as for voltage.
                var code7 = new SingleHarmonicCode(
                    HARMONIC_INTER_3SECAGGREGATION_I1_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                codes.Add(code7);

                // I2
                type = BinaryBasedBasicCodesType.I2;
                var code8 = new SingleHarmonicCode(
                     HARMONIC_INTER_3SECAGGREGATION_I2_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                   CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                codes.Add(code8);

                // I3
                type = BinaryBasedBasicCodesType.I3;
                var code9 = new SingleHarmonicCode(
                    HARMONIC_INTER_3SECAGGREGATION_I3_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                codes.Add(code9);

                // IN
                type = BinaryBasedBasicCodesType.IN;
                // The neutral current keeps the same position as the neutral voltage, after the
                // three line channels, so both halves follow one channel order.
                var code10 = new SingleHarmonicCode(
                    HARMONIC_INTER_3SECAGGREGATION_IN_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                codes.Add(code10);

                // I12
                type = BinaryBasedBasicCodesType.I12;
                var code11 = new SingleHarmonicCode(
                    HARMONIC_INTER_3SECAGGREGATION_I12_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                codes.Add(code11);

                // I23
                type = BinaryBasedBasicCodesType.I23;
                var code12 = new SingleHarmonicCode(
                     HARMONIC_INTER_3SECAGGREGATION_I23_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                   CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                codes.Add(code12);

                // I31
                type = BinaryBasedBasicCodesType.I31;
                var code13 = new SingleHarmonicCode(
                    HARMONIC_INTER_3SECAGGREGATION_I31_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                codes.Add(code13);
            }
            // The set is returned directly and is not cached anywhere in this method, so every
            // call rebuilds all of its entries.
            return codes;
        }
        #endregion

        #region INTERHARMONIC 10minAggregation Base
        /// <summary>
        /// Builds the same channel layout as the three-second builder, but uses the ten-minute
        /// constants and CodesAggregationType.TenMinutes. Att and IsClassACurrentNeeded behave the
        /// same way: Att goes unchanged to every entry, and the flag adds the seven current entries
        /// after the seven voltage ones. If a channel is added or removed in one builder, the other
        /// needs the same change to keep the two windows matching.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicCodes10MinAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // INTER Harmonic 10Min Values
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();

            //V1
            BinaryBasedBasicCodesType type = BinaryBasedBasicCodesType.V1;
            // Apart from the constant and the aggregation type, these arguments match the
            // three-second V1 entry, including -1 and RMS averaging.
            SingleHarmonicCode code = new SingleHarmonicCode(
                HARMONIC_INTER_10MINAGGREGATION_V1_CLASSA, CodesGroup.InterHarmonicAmplitude, type,
                 Att,
                CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                 CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            codes.Add(code);

            //V2
            type = BinaryBasedBasicCodesType.V2;
            // Each voltage block here repeats its three-second counterpart in order: the type is
            // reassigned, the entry is built with the matching phase, and then it is added.
            var code2 = new SingleHarmonicCode(
                HARMONIC_INTER_10MINAGGREGATION_V2_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            codes.Add(code2);

            //V3
            type = BinaryBasedBasicCodesType.V3;
            var code3 = new SingleHarmonicCode(
                HARMONIC_INTER_10MINAGGREGATION_V3_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            codes.Add(code3);

            //VN
            type = BinaryBasedBasicCodesType.VN;
            var codeVn = new SingleHarmonicCode(
                HARMONIC_INTER_10MINAGGREGATION_VN_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            codes.Add(codeVn);

            //V12
            type = BinaryBasedBasicCodesType.V12;
            var code4 = new SingleHarmonicCode(
                HARMONIC_INTER_10MINAGGREGATION_V12_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            codes.Add(code4);

            //V23
            type = BinaryBasedBasicCodesType.V23;
            var code5 = new SingleHarmonicCode(
                HARMONIC_INTER_10MINAGGREGATION_V23_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
               CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            codes.Add(code5);

            //V31
            type = BinaryBasedBasicCodesType.V31;
            var code6 = new SingleHarmonicCode(
                HARMONIC_INTER_10MINAGGREGATION_V31_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            codes.Add(code6);

            // Same rule as the three-second builder: with the flag false, the ten-minute set holds
            // only voltage entries. With true, it also gets I1, I2, I3, IN, I12, I23 and I31, in
            // that order.
            if (IsClassACurrentNeeded)
            {
                //Current
                // I1
                type = BinaryBasedBasicCodesType.I1;
                // The ten-minute current entries use the Ampere unit and the Current type, just as
                // the three-second current entries do. Only the constant and
                // CodesAggregationType.TenMinutes tell them apart.
                var code7 = new SingleHarmonicCode(
                    HARMONIC_INTER_10MINAGGREGATION_I1_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                codes.Add(code7);

                // I2
                type = BinaryBasedBasicCodesType.I2;
                var code8 = new SingleHarmonicCode(
                     HARMONIC_INTER_10MINAGGREGATION_I2_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                   CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                codes.Add(code8);

                // I3
                type = BinaryBasedBasicCodesType.I3;
                var code9 = new SingleHarmonicCode(
                    HARMONIC_INTER_10MINAGGREGATION_I3_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                codes.Add(code9);

                // IN
                type = BinaryBasedBasicCodesType.IN;
                // The neutral current entry again uses CodesPhase.LN with the IN type, matching
                // the neutral voltage entry above.
                var code10 = new SingleHarmonicCode(
                    HARMONIC_INTER_10MINAGGREGATION_IN_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                codes.Add(code10);

                // I12
                type = BinaryBasedBasicCodesType.I12;
                var code11 = new SingleHarmonicCode(
                    HARMONIC_INTER_10MINAGGREGATION_I12_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                codes.Add(code11);

                // I23
                type = BinaryBasedBasicCodesType.I23;
                var code12 = new SingleHarmonicCode(
                     HARMONIC_INTER_10MINAGGREGATION_I23_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                   CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                codes.Add(code12);

                // I31
                type = BinaryBasedBasicCodesType.I31;
                var code13 = new SingleHarmonicCode(
                    HARMONIC_INTER_10MINAGGREGATION_I31_CLASSA, CodesGroup.InterHarmonicAmplitude, type, Att,
                    CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                    CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                codes.Add(code13);
            }
            // A new set is returned on each call, as in the three-second builder. It holds seven
            // or fourteen added entries, depending on IsClassACurrentNeeded.
            return codes;
        }
        #endregion
        #endregion
    }
}
