/*
 * Builds the sets of parameter codes that describe subgroup RMS harmonic percentage values, one
 * set per aggregation kind. Each of the two private builders creates a fresh HashSet and adds a
 * SingleHarmonicCode for each of seven voltage channels: three single phases, neutral, and three
 * phase pairs. It adds the seven matching current channels only when the caller's flag asks for
 * them. The two builders take the same inputs and differ only in the code constants they pass and
 * in the aggregation type, BaseClassA versus ThreeSeconds. No state is kept between calls, and the
 * caller's attribute is attached to every entry.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {

        #region Subgroup RMS % Codes

        #endregion

        /// <summary>
        /// Returns the base class A set: seven voltage entries always, plus seven current entries
        /// when IsClassACurrentNeeded is true, so the set receives 7 or 14 Add calls. Every entry
        /// carries the same group, the percent unit, the BinaryClassABasedHarmonic computation
        /// type, BaseClassA aggregation, the -1 argument and arithmetic averaging. Only the
        /// constant, binary code, phase and voltage/current type change from block to block. Att is
        /// passed unchanged to each constructor, so all entries share the caller's attribute.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicSubGroupRMSPercentageCodesClassABase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A new set is made on every call, so the caller owns it and may change it without
            // affecting later calls. Because it is a HashSet, an entry that equals one already
            // added under ParameterCode equality is ignored by Add rather than stored twice.
            HashSet<ParameterCode> tmpParameterCodeCollection = new HashSet<ParameterCode>();

            #region V

            // BinaryCode is a single variable reused for every block and reassigned just before
            // each constructor, which receives its current value. If a reassignment were left out
            // when a block is added or copied, the new entry would silently carry the previous
            // channel's binary code.
            var BinaryCode = BinaryBasedBasicCodesType.V1;
            // First voltage channel: binary code V1 is paired with phase L1 and the Voltage type.
            // Each later block follows the same pairing, for example V2 with L2, VN with LN and
            // V12 with L12.
            SingleHarmonicCode tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V1_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            // Each entry is added as soon as it is built, so the same local variable can be
            // overwritten for the next channel without losing this one.
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.V2;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V2_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.V3;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V3_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);

            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            // Neutral voltage follows the three single phases, and its constant, binary code and
            // phase all use the N form.
            BinaryCode = BinaryBasedBasicCodesType.VN;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_VN_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            // The three phase pairs follow in the rotation 12, 23, 31. The rule every block must
            // keep is that the constant, the binary code and the CodesPhase value name the same
            // pair; a mismatch would not fail to compile and would only show up in the data.
            BinaryCode = BinaryBasedBasicCodesType.V12;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V12_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.V23;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V23_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.V31;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V31_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            #endregion

            #region I

            // Current entries are added only when the flag is true. With false the result holds
            // just the seven voltage entries, so callers must not expect any I1 to I31 code in it.
            if (IsClassACurrentNeeded)
            {

                BinaryCode = BinaryBasedBasicCodesType.I1;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I1_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.I2;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I2_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.I3;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I3_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                // Neutral current comes after the single phases, in the same order as the voltage
                // section, and pairs IN with phase LN.
                BinaryCode = BinaryBasedBasicCodesType.IN;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_IN_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                // The current phase pairs use the same 12, 23, 31 rotation and phase values as the
                // voltage pairs above.
                BinaryCode = BinaryBasedBasicCodesType.I12;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I12_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.I23;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I23_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.I31;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I31_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);
            }

            #endregion

            // The set is returned as built. With the flag true it received fourteen Add calls,
            // seven per section, and with the flag false it received seven.
            return tmpParameterCodeCollection;
        }

        /// <summary>
        /// Builds the same channel list as the class A builder, but every entry uses the
        /// 3SECAGGREGATION constants and CodesAggregationType.ThreeSeconds. It keeps the
        /// BinaryClassABasedHarmonic computation type, the -1 argument and arithmetic averaging.
        /// Att goes onto every entry, and IsClassACurrentNeeded decides whether the seven current
        /// entries are added. If one builder's channel list is changed without the other, the two
        /// aggregation sets cover different channels.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicSubGroupRMSPercentageCodes3SecAggregationBase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // A fresh set is made per call, so callers can change it freely, and equal entries
            // under ParameterCode equality collapse into one.
            HashSet<ParameterCode> tmpParameterCodeCollection = new HashSet<ParameterCode>();

            #region V

            // BinaryCode is again reassigned before each constructor. The ThreeSeconds entries use
            // the same binary codes as the base class A entries, so the two sets differ by
            // constant and aggregation type rather than by channel.
            var BinaryCode = BinaryBasedBasicCodesType.V1;
            // First 3-second voltage channel: V1 with L1 and Voltage, the same pairing pattern the
            // later blocks follow.
            SingleHarmonicCode tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V1_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.V2;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V2_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.V3;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V3_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);

            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            // Neutral voltage for the 3-second set, with VN paired with LN as in the base class A
            // set.
            BinaryCode = BinaryBasedBasicCodesType.VN;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_VN_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            // Phase pairs follow in the rotation 12, 23, 31. The constant, the binary code and the
            // phase must name the same pair in each block.
            BinaryCode = BinaryBasedBasicCodesType.V12;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V12_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.V23;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V23_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.V31;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V31_CLASSA,
                            CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                            CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage,
                            CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            #endregion

            #region I

            // With the flag false the method returns after the voltage section, and the set has no
            // 3-second current codes.
            if (IsClassACurrentNeeded)
            {

                BinaryCode = BinaryBasedBasicCodesType.I1;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I1_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.I2;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I2_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.I3;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I3_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                // Neutral current pairs IN with LN, placed after the three single phases as in
                // every other section.
                BinaryCode = BinaryBasedBasicCodesType.IN;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_IN_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.I12;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I12_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.I23;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I23_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                // The last current pair, I31 with L31, completes the seven current entries for
                // this aggregation.
                BinaryCode = BinaryBasedBasicCodesType.I31;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I31_CLASSA,
                                CodesGroup.RMSHarmonicPercentSubGroup, BinaryCode, Att, CodesQuantityUnit.Percent,
                                CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current,
                                CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);
            }

            #endregion

            // The returned set holds the seven 3-second voltage entries, plus seven current
            // entries only when the flag was true.
            return tmpParameterCodeCollection;
        }


    }
}
