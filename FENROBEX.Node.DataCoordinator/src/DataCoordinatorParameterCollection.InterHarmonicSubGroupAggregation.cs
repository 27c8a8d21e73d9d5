/*
 * Builds the base sets of Class A inter-harmonic subgroup parameter codes, one set for
 * three-second aggregation and one for ten-minute aggregation. Each method creates a new HashSet
 * and adds a SingleHarmonicCode for each of seven voltage channels: three phase-to-ground,
 * neutral-to-ground and three phase-to-phase. It then adds the matching seven current channels
 * only when the caller asks for Class A current. The two methods share no state. They differ only
 * in the class constants passed as the code and in the aggregation type, so a change to one
 * usually needs the same change in the other.
 */
using System.Collections.Generic;
using FENROBEX.Node.Common;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region Aggregation Base Codes

        #region 3SECAGGREGATION

        #region Class A
        /// <summary>
        /// Returns a new set on every call, so a caller can add to it or trim it without affecting
        /// later calls. Att is passed unchanged into every code built here, so all entries carry
        /// the same attribute. With IsClassACurrentNeeded false the method makes seven Add calls,
        /// voltages only. With true it makes fourteen: the voltages first, then the currents in the
        /// same channel order.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicSubGroupCodes3SecAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // Because this is a HashSet, adding a code equal to one already present leaves the set
            // unchanged instead of storing it twice. What counts as equal is decided by
            // ParameterCode, not by this method.
            HashSet<ParameterCode> ParametersClassA = new HashSet<ParameterCode>();

            #region 3 ŽASN. AY. A SINIFI, AGREGASYON

            #region VOLTAJ

            #region V1

            // BasicType is declared once and reassigned before each constructor call. Each
            // assignment must stay directly ahead of the constructor that reads it. Otherwise a
            // code would be built with the previous channel's basic type while its constant and
            // phase name another channel.
            BinaryBasedBasicCodesType BasicType;
            
            //L1-G
            BasicType = BinaryBasedBasicCodesType.V1;
            // Every code in this method shares the same fixed arguments: the InterHarmonicSubGroup
            // group, BinaryClassABasedHarmonic computation, ThreeSeconds aggregation, -1 and RMS
            // averaging. Only the constant, basic type, unit, phase and voltage/current flag
            // change from one channel to the next.
            SingleHarmonicCode VoltagePhase1 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_V1_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
            // The bool returned by Add is ignored, so a code that compared equal to an existing
            // entry would silently stay out of the set.
            ParametersClassA.Add(VoltagePhase1);

            #endregion //V1

            #region V2
            
            //L2-G
            BasicType = BinaryBasedBasicCodesType.V2;
            // Same pattern as V1, with basic type V2 and phase L2. The constant, the basic type
            // and the phase must all refer to the same channel.
            SingleHarmonicCode VoltagePhase2 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_V2_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase2);

            #endregion //V2

            #region V3
            
            //L3-G
            BasicType = BinaryBasedBasicCodesType.V3;
            // Third phase-to-ground voltage, pairing basic type V3 with phase L3 and the V3
            // constant.
            SingleHarmonicCode VoltagePhase3 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_V3_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase3);

            #endregion //V3

            #region VN

            //LN-G
            BasicType = BinaryBasedBasicCodesType.VN;
            // The neutral channel uses phase LN, paired with basic type VN and the VN constant.
            SingleHarmonicCode VoltagePhaseN = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_VN_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhaseN);

            #endregion //VN

            #region V12

            //L1-L2
            BasicType = BinaryBasedBasicCodesType.V12;
            // Phase-to-phase voltages start here. The phase value L12 names a pair of lines rather
            // than a single line, and the basic type V12 matches it.
            SingleHarmonicCode VoltagePhase12 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_V12_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase12);

            #endregion //V12

            #region V23

            //L2-L3
            BasicType = BinaryBasedBasicCodesType.V23;
            // The L23 pair takes basic type V23, following the same naming pattern as L12.
            SingleHarmonicCode VoltagePhase23 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_V23_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase23);

            #endregion //V23

            #region V31

            //L3-L1
            BasicType = BinaryBasedBasicCodesType.V31;
            // V31 closes the voltage group. After this Add the set holds the seven voltage codes,
            // whatever the current flag says.
            SingleHarmonicCode VoltagePhase31 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_V31_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase31);

            #endregion //V31

            #endregion //VOLTAJ

            #region AKIM

            if (IsClassACurrentNeeded)
            {
                #region I1

                //L1-G
                BasicType = BinaryBasedBasicCodesType.I1;
                // Current codes mirror the voltage codes channel for channel. They switch the unit
                // to Ampere and the flag to Current but reuse the same phase values as the
                // voltages.
                SingleHarmonicCode CurrentPhase1 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_I1_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase1);

                #endregion //I1

                #region I2

                //L2-G
                BasicType = BinaryBasedBasicCodesType.I2;
                // Second phase current, pairing I2 with L2, the same phase value the V2 voltage
                // uses.
                SingleHarmonicCode CurrentPhase2 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_I2_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase2);

                #endregion //I2

                #region I3

                //L3-G
                BasicType = BinaryBasedBasicCodesType.I3;
                // Third phase current, pairing I3 with L3.
                SingleHarmonicCode CurrentPhase3 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_I3_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase3);

                #endregion //I3

                #region IN

                //LN-G
                BasicType = BinaryBasedBasicCodesType.IN;
                // Neutral current pairs basic type IN with phase LN, as VN does for voltage.
                SingleHarmonicCode CurrentPhaseN = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_IN_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhaseN);

                #endregion //IN

                #region I12

                //L1-L2
                BasicType = BinaryBasedBasicCodesType.I12;
                // Line-to-line current entries reuse the L12, L23 and L31 phase values from the
                // voltage section.
                SingleHarmonicCode CurrentPhase12 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_I12_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase12);

                #endregion //I12

                #region I23

                //L2-L3
                BasicType = BinaryBasedBasicCodesType.I23;
                // The I23 entry follows the L23 pair, matching V23 on the voltage side.
                SingleHarmonicCode CurrentPhase23 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_I23_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase23);

                #endregion //I23

                #region I31

                //L3-L1
                BasicType = BinaryBasedBasicCodesType.I31;
                // Last current channel. With the flag true, fourteen Add calls have now been made
                // in this method.
                SingleHarmonicCode CurrentPhase31 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_3SECAGGREGATION_I31_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase31);

                #endregion //I31
            }

            #endregion //AKİM

            #endregion //3 ŽASN. AY. A SINIFI, AGREGASYON

            // Returns the set with the voltage codes always present and the current codes present
            // only if the flag was true. The method never returns null.
            return ParametersClassA;
        }
        #endregion //Class A

        #endregion //3SECAGGREGATION

        #region 10MINAGGREGATION

        #region Class A

        /// <summary>
        /// Counterpart of the three-second builder with the same channel layout and the same
        /// handling of Att and the flag. Each code here uses a 10MINAGGREGATION constant and
        /// CodesAggregationType.TenMinutes instead. Like the three-second version, each call
        /// returns its own new set.
        /// </summary>
        private static HashSet<ParameterCode> GetInterHarmonicSubGroupCodes10MinAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A separate set from the one the three-second method builds. Its codes are
            // constructed afresh here, so the two results can be used together or apart.
            HashSet<ParameterCode> ParametersClassA = new HashSet<ParameterCode>();

            #region 10 ŽASN. AY. A SINIFI, AGREGASYON

            #region VOLTAJ

            #region V1

            // As in the three-second method, BasicType is reassigned before each constructor call.
            // Each assignment must stay directly above the code that reads it.
            BinaryBasedBasicCodesType BasicType;

            //L1-G
            BasicType = BinaryBasedBasicCodesType.V1;
            // These arguments differ from the three-second V1 entry only in the constant and in
            // TenMinutes. Keeping the other arguments in step between the two methods keeps both
            // aggregation periods describing the same channels.
            SingleHarmonicCode VoltagePhase1 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_V1_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase1);

            #endregion //V1

            #region V2

            //L2-G
            BasicType = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode VoltagePhase2 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_V2_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase2);

            #endregion //V2

            #region V3

            //L3-G
            BasicType = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode VoltagePhase3 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_V3_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase3);

            #endregion //V3

            #region VN

            //LN-G
            BasicType = BinaryBasedBasicCodesType.VN;
            // The neutral voltage again pairs VN with phase LN.
            SingleHarmonicCode VoltagePhaseN = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_VN_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhaseN);

            #endregion //VN

            #region V12

            //L1-L2
            BasicType = BinaryBasedBasicCodesType.V12;
            // Phase-to-phase ten-minute voltages use the same L12, L23 and L31 phase values as the
            // three-second set.
            SingleHarmonicCode VoltagePhase12 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_V12_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase12);

            #endregion //V12

            #region V23

            //L2-L3
            BasicType = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode VoltagePhase23 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_V23_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase23);

            #endregion //V23

            #region V31

            //L3-L1
            BasicType = BinaryBasedBasicCodesType.V31;
            // Closes the ten-minute voltage group. Seven voltage codes are now in the set
            // regardless of the flag.
            SingleHarmonicCode VoltagePhase31 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_V31_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Volt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
            ParametersClassA.Add(VoltagePhase31);

            #endregion //V31

            #endregion //VOLTAJ

            #region AKIM
            // Same optional current block as in the three-second method. With the flag false, the
            // returned set holds only the seven ten-minute voltage codes.
            if (IsClassACurrentNeeded)
            {
                #region I1

                //L1-G
                BasicType = BinaryBasedBasicCodesType.I1;
                // Ten-minute current codes use Ampere and Current, added in the same order as the
                // voltages: I1, I2, I3, IN, I12, I23, I31.
                SingleHarmonicCode CurrentPhase1 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_I1_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase1);

                #endregion //I1

                #region I2

                //L2-G
                BasicType = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode CurrentPhase2 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_I2_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase2);

                #endregion //I2

                #region I3

                //L3-G
                BasicType = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode CurrentPhase3 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_I3_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase3);

                #endregion //I3

                #region IN

                //LN-G
                BasicType = BinaryBasedBasicCodesType.IN;
                // Neutral current pairs IN with LN, as in the three-second method.
                SingleHarmonicCode CurrentPhaseN = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_IN_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhaseN);

                #endregion //IN

                #region I12

                //L1-L2
                BasicType = BinaryBasedBasicCodesType.I12;
                // Line-to-line ten-minute currents start here, reusing the phase-pair values from
                // the voltage section.
                SingleHarmonicCode CurrentPhase12 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_I12_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase12);

                #endregion //I12

                #region I23

                //L2-L3
                BasicType = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode CurrentPhase23 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_I23_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase23);

                #endregion //I23

                #region I31

                //L3-L1
                BasicType = BinaryBasedBasicCodesType.I31;
                // Last Add of the method. With the flag true, fourteen Add calls have now been
                // made.
                SingleHarmonicCode CurrentPhase31 = new SingleHarmonicCode(HARMONIC_INTERSUBGROUP_10MINAGGREGATION_I31_CLASSA, CodesGroup.InterHarmonicSubGroup, BasicType, Att, CodesQuantityUnit.Ampere, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes,  -1, AvgCalculationType.RMS);
                ParametersClassA.Add(CurrentPhase31);

                #endregion //I31
            }
            #endregion //AKİM

            #endregion //10 ŽASN. AY. A SINIFI, AGREGASYON
            // Returns the new set with the voltage codes always present and the ten-minute current
            // codes only when IsClassACurrentNeeded was true.
            return ParametersClassA;
        }

        #endregion //Class A

        #endregion //10MINAGGREGATION

        #endregion //Aggregation Base Codes
    }
}
