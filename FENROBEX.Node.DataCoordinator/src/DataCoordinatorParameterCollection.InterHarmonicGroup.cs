/*
 * Builds the inter-harmonic group parameter codes for Class A measurement, in two sets: one at the
 * base Class A aggregation level and one at the three-second aggregation level. Each private
 * method creates a fresh HashSet and fills it with one SingleHarmonicCode for each voltage
 * channel: three phases, neutral and three phase-to-phase pairs. When the caller sets
 * IsClassACurrentNeeded, it also adds the seven matching current channels. The two methods share
 * no state, and they differ only in the name prefix and the CodesAggregationType they pass. Each
 * method makes seven Add calls when current is not needed and fourteen when it is.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region  Harmonic interharmonic codes

        /// <summary>
        /// Builds the base-level Class A inter-harmonic codes. Every code gets the same group
        /// (InterHarmonicGroup), computation type (BinaryClassABasedHarmonic), aggregation
        /// (BaseClassA), -1 argument and RMS averaging. The codes vary only by name, subtype, unit,
        /// phase and voltage/current type. Att is handed unchanged to every constructor, so
        /// whatever the caller passes, null included, ends up on all codes in the returned set.
        /// IsClassACurrentNeeded only decides whether the seven current codes are appended after
        /// the seven voltage codes. The voltage codes are always produced.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicGroupCodesClassABase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A new set is made on every call, so a caller that edits the returned set does not
            // affect later calls. HashSet.Add skips an element that ParameterCode equality treats
            // as already present. The set can hold fewer codes than Add was called only if two of
            // these codes compare equal.
            var lstCodes = new HashSet<ParameterCode>();

            #region HARMONIC_INTERGROUP_V1_CLASSA

            // SubType is typed by var as BinaryBasedBasicCodesType and reused by every block
            // below. Each block reassigns it immediately before its constructor. If an assignment
            // were moved below its constructor, the code would carry the new name but the previous
            // channel's subtype.
            var SubType = BinaryBasedBasicCodesType.V1;
            // The argument order used by every constructor in this file is: name, group, SubType,
            // Att, unit, phase, computation type, voltage/current type, aggregation type, -1,
            // average calculation type. Keeping the name string, SubType and phase consistent is
            // left to the caller of the constructor, since nothing here checks that they match.
            var InterHarmonicVoltageCodeL1 = new SingleHarmonicCode(
                                                      "HARMONIC_INTERGROUP_V1_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att, CodesQuantityUnit.Volt
                                                    , CodesPhase.L1
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);


            // First entry: phase L1 voltage in volts, subtype V1.
            lstCodes.Add(InterHarmonicVoltageCodeL1);

            #endregion

            #region HARMONIC_INTERGROUP_V2_CLASSA

            // Switches SubType to V2 so the phase L2 voltage code is not built with the V1 subtype
            // left over from the block above.
            SubType = BinaryBasedBasicCodesType.V2;
            // Same arguments as the L1 code except the name, the V2 subtype and phase L2. The unit
            // stays Volt and the type stays Voltage.
            var InterHarmonicVoltageCodeL2 = new SingleHarmonicCode(
                                                     "HARMONIC_INTERGROUP_V2_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L2
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS
                                                    );

            // After this Add the set holds the L1 and L2 voltage codes.
            lstCodes.Add(InterHarmonicVoltageCodeL2);

            #endregion

            #region HARMONIC_INTERGROUP_V3_CLASSA

            // SubType becomes V3 for the third phase voltage.
            SubType = BinaryBasedBasicCodesType.V3;
            // Phase L3 voltage code, following the pattern name HARMONIC_INTERGROUP_ + subtype +
            // _CLASSA.
            var InterHarmonicVoltageCodeL3 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_V3_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L3
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);
            // Adds the third single-phase voltage code. All three line voltages are now in the
            // set.
            lstCodes.Add(InterHarmonicVoltageCodeL3);

            #endregion

            #region HARMONIC_INTERGROUP_VN_CLASSA

            // VN pairs with CodesPhase.LN, giving the neutral voltage channel its own code
            // alongside the three phases.
            SubType = BinaryBasedBasicCodesType.VN;
            // Neutral voltage code, still in volts with the same BaseClassA aggregation and RMS
            // averaging as the phase codes.
            var InterHarmonicVoltageCodeLN = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_VN_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.LN
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);
            // Four voltage codes now: L1, L2, L3 and LN.
            lstCodes.Add(InterHarmonicVoltageCodeLN);

            #endregion

            #region HARMONIC_INTERGROUP_V12_CLASSA

            // The phase-to-phase voltages start here. The V12 subtype pairs with phase L12.
            SubType = BinaryBasedBasicCodesType.V12;
            // Voltage code for the L1-L2 pair, built with the same aggregation and computation
            // settings as the single-phase codes above.
            var InterHarmonicVoltageCode12 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_V12_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L12
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);

            // Fifth voltage code added.
            lstCodes.Add(InterHarmonicVoltageCode12);
            #endregion

            #region HARMONIC_INTERGROUP_V23_CLASSA

            // V23 subtype for the L2-L3 pair.
            SubType = BinaryBasedBasicCodesType.V23;
            // Voltage code for the L2-L3 pair. Only the name, subtype and phase differ from the
            // L12 code.
            var InterHarmonicVoltageCode23 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_V23_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L23
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);
            // Sixth voltage code added.
            lstCodes.Add(InterHarmonicVoltageCode23);
            #endregion

            #region HARMONIC_INTERGROUP_V31_CLASSA

            // V31 subtype for the L3-L1 pair, the last voltage channel.
            SubType = BinaryBasedBasicCodesType.V31;
            // Voltage code for the L3-L1 pair, which completes the seven voltage channels: L1, L2,
            // L3, LN, L12, L23, L31.
            var InterHarmonicVoltageCode31 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_V31_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L31
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);
            // Without current, the set is now complete with seven codes and is returned as it
            // stands.
            lstCodes.Add(InterHarmonicVoltageCode31);

            #endregion

            // Current codes are optional. For example, with IsClassACurrentNeeded false the method
            // returns the seven voltage codes only. With true it continues through seven more
            // blocks and makes fourteen Add calls in total. The current channel list mirrors the
            // voltage list one for one.
            if (IsClassACurrentNeeded)
            {
                #region HARMONIC_INTERGROUP_I1_CLASSA

                // SubType moves from the voltage subtypes to I1. The value V31 left over from the
                // last voltage block must not reach this constructor.
                SubType = BinaryBasedBasicCodesType.I1;
                // Phase L1 current code. Unlike the voltage codes, it uses
                // CodesQuantityUnit.Ampere and CodesVoltageCurrentType.Current. The other
                // arguments are unchanged.
                var InterHarmonicCurrentCodeL1 = new SingleHarmonicCode(
                                                                             "HARMONIC_INTERGROUP_I1_CLASSA"
                                                                            , CodesGroup.InterHarmonicGroup
                                                                            , SubType, Att
                                                                            , CodesQuantityUnit.Ampere
                                                                            , CodesPhase.L1
                                                                            , CodesComputationType.BinaryClassABasedHarmonic
                                                                            , CodesVoltageCurrentType.Current
                                                                            , CodesAggregationType.BaseClassA
                                                                            , -1
                                                                            , AvgCalculationType.RMS);

                // First current code added, the eighth Add call in this method.
                lstCodes.Add(InterHarmonicCurrentCodeL1);

                #endregion

                #region HARMONIC_INTERGROUP_I2_CLASSA

                // I2 subtype for the phase L2 current.
                SubType = BinaryBasedBasicCodesType.I2;
                // Phase L2 current code, in amperes and at BaseClassA aggregation like its voltage
                // counterpart.
                var InterHarmonicCurrentCodeL2 = new SingleHarmonicCode(
                                                                            "HARMONIC_INTERGROUP_I2_CLASSA"
                                                                            , CodesGroup.InterHarmonicGroup
                                                                            , SubType, Att
                                                                            , CodesQuantityUnit.Ampere
                                                                            , CodesPhase.L2
                                                                            , CodesComputationType.BinaryClassABasedHarmonic
                                                                            , CodesVoltageCurrentType.Current
                                                                            , CodesAggregationType.BaseClassA
                                                                            , -1
                                                                            , AvgCalculationType.RMS);

                // Second current code added.
                lstCodes.Add(InterHarmonicCurrentCodeL2);

                #endregion

                #region HARMONIC_INTERGROUP_I3_CLASSA

                // I3 subtype for the phase L3 current.
                SubType = BinaryBasedBasicCodesType.I3;
                // Phase L3 current code. Its name follows the same HARMONIC_INTERGROUP_ + subtype
                // + _CLASSA pattern as the voltage codes.
                var InterHarmonicCurrentCodeL3 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_I3_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.L3
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);
                // Third current code added.
                lstCodes.Add(InterHarmonicCurrentCodeL3);

                #endregion

                #region HARMONIC_INTERGROUP_IN_CLASSA

                // IN pairs with CodesPhase.LN, the same phase value the neutral voltage code uses.
                SubType = BinaryBasedBasicCodesType.IN;
                // Neutral current code. It shares CodesPhase.LN with HARMONIC_INTERGROUP_VN_CLASSA
                // and is told apart from it by name, subtype, unit and voltage/current type.
                var InterHarmonicCurrentCodeLN = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_IN_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.LN
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);
                // Fourth current code added.
                lstCodes.Add(InterHarmonicCurrentCodeLN);

                #endregion

                #region HARMONIC_INTERGROUP_I12_CLASSA

                // I12 subtype for the L1-L2 current pair.
                SubType = BinaryBasedBasicCodesType.I12;
                // Current code for the L1-L2 pair, mirroring HARMONIC_INTERGROUP_V12_CLASSA with
                // the current unit and type.
                var InterHarmonicCurrentCode12 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_I12_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.L12
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);
                // Fifth current code added.
                lstCodes.Add(InterHarmonicCurrentCode12);
                #endregion

                #region HARMONIC_INTERGROUP_I23_CLASSA

                // I23 subtype for the L2-L3 current pair.
                SubType = BinaryBasedBasicCodesType.I23;
                // Current code for the L2-L3 pair.
                var InterHarmonicCurrentCode23 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_I23_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.L23
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);
                // Sixth current code added.
                lstCodes.Add(InterHarmonicCurrentCode23);
                #endregion

                #region HARMONIC_INTERGROUP_I31_CLASSA

                // I31 subtype for the last current channel.
                SubType = BinaryBasedBasicCodesType.I31;
                // Current code for the L3-L1 pair, which completes the seven current channels.
                var InterHarmonicCurrentCode31 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_I31_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.L31
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.BaseClassA
                                                    , -1
                                                    , AvgCalculationType.RMS);

                // With current requested, this is the fourteenth and final Add call.
                lstCodes.Add(InterHarmonicCurrentCode31);

                #endregion

            }

            // Returns the set built in this call: seven voltage codes, plus seven current codes
            // when IsClassACurrentNeeded is true.
            return lstCodes;
        }
        #endregion

        #region 3SecAggregation


        /// <summary>
        /// Builds the three-second aggregation counterpart of the base method above. Every code
        /// passes CodesAggregationType.ThreeSeconds instead of BaseClassA, and every name carries
        /// the extra 3SECAGGREGATION_ segment. All other arguments and the channel order are the
        /// same. Because the two methods list identical channels, adding or removing a channel in
        /// one without the other leaves the two aggregation levels covering different channels. Att
        /// and IsClassACurrentNeeded behave exactly as in the base method.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicGroupCodes3SecAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A fresh set per call, independent of any set returned by the base-level method.
            var lstCodes = new HashSet<ParameterCode>();

            #region HARMONIC_INTERGROUP_3SECAGGREGATION_V1_CLASSA

            // SubType is reassigned before each constructor below, just as in the base method.
            var SubType = BinaryBasedBasicCodesType.V1;
            // Phase L1 voltage code at ThreeSeconds aggregation. The name pattern is
            // HARMONIC_INTERGROUP_3SECAGGREGATION_ + subtype + _CLASSA.
            var InterHarmonicVoltageCodeL1 = new SingleHarmonicCode(
                                                      "HARMONIC_INTERGROUP_3SECAGGREGATION_V1_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att, CodesQuantityUnit.Volt
                                                    , CodesPhase.L1
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);


            // First three-second voltage code added.
            lstCodes.Add(InterHarmonicVoltageCodeL1);

            #endregion

            #region HARMONIC_INTERGROUP_3SECAGGREGATION_V2_CLASSA

            // V2 subtype for the phase L2 voltage.
            SubType = BinaryBasedBasicCodesType.V2;
            // Phase L2 voltage code at three-second aggregation.
            var InterHarmonicVoltageCodeL2 = new SingleHarmonicCode(
                                                     "HARMONIC_INTERGROUP_3SECAGGREGATION_V2_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L2
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS
                                                    );

            // Second three-second voltage code added.
            lstCodes.Add(InterHarmonicVoltageCodeL2);

            #endregion

            #region HARMONIC_INTERGROUP_3SECAGGREGATION_V3_CLASSA

            // V3 subtype for the phase L3 voltage.
            SubType = BinaryBasedBasicCodesType.V3;
            // Phase L3 voltage code at three-second aggregation.
            var InterHarmonicVoltageCodeL3 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_V3_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L3
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);
            // All three single-phase three-second voltage codes are now in the set.
            lstCodes.Add(InterHarmonicVoltageCodeL3);

            #endregion

            #region HARMONIC_INTERGROUP_3SECAGGREGATION_VN_CLASSA

            // VN pairs with CodesPhase.LN for the neutral voltage.
            SubType = BinaryBasedBasicCodesType.VN;
            // Neutral voltage code at three-second aggregation.
            var InterHarmonicVoltageCodeLN = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_VN_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.LN
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);
            // Fourth three-second voltage code added.
            lstCodes.Add(InterHarmonicVoltageCodeLN);

            #endregion

            #region HARMONIC_INTERGROUP_3SECAGGREGATION_V12_CLASSA

            // V12 subtype begins the phase-to-phase voltages.
            SubType = BinaryBasedBasicCodesType.V12;
            // Voltage code for the L1-L2 pair at three-second aggregation.
            var InterHarmonicVoltageCode12 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_V12_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L12
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);

            // Fifth three-second voltage code added.
            lstCodes.Add(InterHarmonicVoltageCode12);
            #endregion

            #region HARMONIC_INTERGROUP_3SECAGGREGATION_V23_CLASSA

            // V23 subtype for the L2-L3 pair.
            SubType = BinaryBasedBasicCodesType.V23;
            // Voltage code for the L2-L3 pair at three-second aggregation.
            var InterHarmonicVoltageCode23 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_V23_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L23
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);
            // Sixth three-second voltage code added.
            lstCodes.Add(InterHarmonicVoltageCode23);
            #endregion

            #region HARMONIC_INTERGROUP_3SECAGGREGATION_V31_CLASSA

            // V31 subtype for the last voltage channel.
            SubType = BinaryBasedBasicCodesType.V31;
            // Voltage code for the L3-L1 pair at three-second aggregation, completing the seven
            // voltage channels.
            var InterHarmonicVoltageCode31 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_V31_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Volt
                                                    , CodesPhase.L31
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Voltage
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);
            // Seven three-second voltage codes are now in the set. This is the full result when
            // current is not needed.
            lstCodes.Add(InterHarmonicVoltageCode31);

            #endregion

            // Same optional current branch as in the base method. With true, seven current codes
            // follow, for fourteen Add calls in total.
            if (IsClassACurrentNeeded)
            {
                #region HARMONIC_INTERGROUP_3SECAGGREGATION_I1_CLASSA

                // SubType switches to I1 for the first current channel.
                SubType = BinaryBasedBasicCodesType.I1;
                // Phase L1 current code in amperes at ThreeSeconds aggregation.
                var InterHarmonicCurrentCodeL1 = new SingleHarmonicCode(
                                                                             "HARMONIC_INTERGROUP_3SECAGGREGATION_I1_CLASSA"
                                                                            , CodesGroup.InterHarmonicGroup
                                                                            , SubType, Att
                                                                            , CodesQuantityUnit.Ampere
                                                                            , CodesPhase.L1
                                                                            , CodesComputationType.BinaryClassABasedHarmonic
                                                                            , CodesVoltageCurrentType.Current
                                                                            , CodesAggregationType.ThreeSeconds
                                                                            , -1
                                                                            , AvgCalculationType.RMS);

                // First three-second current code added.
                lstCodes.Add(InterHarmonicCurrentCodeL1);

                #endregion

                #region HARMONIC_INTERGROUP_3SECAGGREGATION_I2_CLASSA

                // I2 subtype for the phase L2 current.
                SubType = BinaryBasedBasicCodesType.I2;
                // Phase L2 current code at three-second aggregation.
                var InterHarmonicCurrentCodeL2 = new SingleHarmonicCode(
                                                                            "HARMONIC_INTERGROUP_3SECAGGREGATION_I2_CLASSA"
                                                                            , CodesGroup.InterHarmonicGroup
                                                                            , SubType, Att
                                                                            , CodesQuantityUnit.Ampere
                                                                            , CodesPhase.L2
                                                                            , CodesComputationType.BinaryClassABasedHarmonic
                                                                            , CodesVoltageCurrentType.Current
                                                                            , CodesAggregationType.ThreeSeconds
                                                                            , -1
                                                                            , AvgCalculationType.RMS);

                // Second three-second current code added.
                lstCodes.Add(InterHarmonicCurrentCodeL2);

                #endregion

                #region HARMONIC_INTERGROUP_3SECAGGREGATION_I3_CLASSA

                // I3 subtype for the phase L3 current.
                SubType = BinaryBasedBasicCodesType.I3;
                // Phase L3 current code at three-second aggregation.
                var InterHarmonicCurrentCodeL3 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_I3_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.L3
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);
                // Third three-second current code added.
                lstCodes.Add(InterHarmonicCurrentCodeL3);

                #endregion

                #region HARMONIC_INTERGROUP_3SECAGGREGATION_IN_CLASSA

                // IN pairs with CodesPhase.LN for the neutral current.
                SubType = BinaryBasedBasicCodesType.IN;
                // Neutral current code at three-second aggregation. It shares CodesPhase.LN with
                // the neutral voltage code.
                var InterHarmonicCurrentCodeLN = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_IN_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.LN
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);
                // Fourth three-second current code added.
                lstCodes.Add(InterHarmonicCurrentCodeLN);

                #endregion

                #region HARMONIC_INTERGROUP_3SECAGGREGATION_I12_CLASSA

                // I12 subtype for the L1-L2 current pair.
                SubType = BinaryBasedBasicCodesType.I12;
                // Current code for the L1-L2 pair at three-second aggregation.
                var InterHarmonicCurrentCode12 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_I12_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.L12
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);
                // Fifth three-second current code added.
                lstCodes.Add(InterHarmonicCurrentCode12);
                #endregion

                #region HARMONIC_INTERGROUP_3SECAGGREGATION_I23_CLASSA

                // I23 subtype for the L2-L3 current pair.
                SubType = BinaryBasedBasicCodesType.I23;
                // Current code for the L2-L3 pair at three-second aggregation.
                var InterHarmonicCurrentCode23 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_I23_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.L23
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);
                // Sixth three-second current code added.
                lstCodes.Add(InterHarmonicCurrentCode23);
                #endregion

                #region HARMONIC_INTERGROUP_3SECAGGREGATION_I31_CLASSA

                // I31 subtype for the final current channel.
                SubType = BinaryBasedBasicCodesType.I31;
                // Current code for the L3-L1 pair at three-second aggregation, completing the
                // seven current channels.
                var InterHarmonicCurrentCode31 = new SingleHarmonicCode(
                                                    "HARMONIC_INTERGROUP_3SECAGGREGATION_I31_CLASSA"
                                                    , CodesGroup.InterHarmonicGroup
                                                    , SubType, Att
                                                    , CodesQuantityUnit.Ampere
                                                    , CodesPhase.L31
                                                    , CodesComputationType.BinaryClassABasedHarmonic
                                                    , CodesVoltageCurrentType.Current
                                                    , CodesAggregationType.ThreeSeconds
                                                    , -1
                                                    , AvgCalculationType.RMS);

                // Fourteenth and final Add call when current is requested.
                lstCodes.Add(InterHarmonicCurrentCode31);

                #endregion

            }

            // Returns this call's three-second set, holding the same channel list as the
            // base-level set but at ThreeSeconds aggregation.
            return lstCodes;
        }

        #endregion



    }//end partial class DataCoordinatorParameterCollection

}//End FENROBEX.Node.DataCoordinator
