using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {

        #region Subgroup RMS % Codes

        /// <summary>
        /// Per-minute Class A code names. Each string equals its constant's name, and each must
        /// differ from its three-second counterpart so the two aggregation sets can be told apart
        /// by name.
        /// </summary>
        private const string HARMONIC_SUBGROUPRMSPERCENT_V1_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_V1_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_V2_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_V2_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_V3_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_V3_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_VN_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_VN_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_V12_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_V12_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_V23_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_V23_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_V31_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_V31_CLASSA";

        private const string HARMONIC_SUBGROUPRMSPERCENT_I1_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_I1_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_I2_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_I2_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_I3_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_I3_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_IN_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_IN_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_I12_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_I12_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_I23_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_I23_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_I31_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_I31_CLASSA";

        // 3-seconds
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V1_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V1_CLASSA";
        /// <summary>
        /// Three-second names add 3SECAGGREGATION to the matching per-minute name. They are paired
        /// position for position with the per-minute list above.
        /// </summary>
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V2_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V2_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V3_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V3_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_VN_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_VN_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V12_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V12_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V23_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V23_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V31_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V31_CLASSA";

        /// <summary>
        /// Three-second current names, paired with the per-minute current names.
        /// </summary>
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I1_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I1_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I2_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I2_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I3_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I3_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_IN_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_IN_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I12_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I12_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I23_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I23_CLASSA";
        private const string HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I31_CLASSA = "HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I31_CLASSA";

        #endregion

        /// <summary>
        /// Builds the per-minute set of Class A subgroup RMS percentage codes. It always holds the
        /// seven voltage codes: phases U, V and W, the neutral, and the line pairs UV, VW and WU.
        /// The seven current codes for the same positions are added only when IsClassACurrentNeeded
        /// is true. That gives 7 entries without current or 14 with it, provided ParameterCode
        /// equality treats them as distinct. Att is passed unchanged to every code, so all entries
        /// share one attribute.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicSubGroupRMSPercentageCodesClassABase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A fresh set is built on every call, so each caller owns its result and changes to it
            // never reach other callers. HashSet.Add returns false and keeps the existing entry
            // when ParameterCode equality finds a match, which means a duplicate definition would
            // silently shrink the set instead of failing.
            HashSet<ParameterCode> tmpParameterCodeCollection = new HashSet<ParameterCode>();

            #region V

            // BinaryCode and tmpSingleHarmonicCode are reassigned for each position. Each block
            // must set both before its Add, or a code would carry the previous position's binary
            // value.
            var BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V1;
            // Each code's name string, binary code and CodesPhase must match one position. Here V1
            // goes with UPhase, V2 with VPhase, V3 with WPhase, VN with AggregateNPhase, V12 with
            // UV, V23 with VW and V31 with WU. A mismatch would label one position's data with
            // another's phase.
            SingleHarmonicCode tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V1_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.UPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.MinuteAgg, -1);
            // The object is added straight after it is built. The next block replaces the local,
            // so the set holds the only remaining reference to each code.
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V2;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V2_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.VPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.MinuteAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V3;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V3_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.WPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.MinuteAgg, -1);

            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            // The neutral uses CodesPhase.AggregateNPhase rather than a single-phase value.
            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_VN;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_VN_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.AggregateNPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.MinuteAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            // Line-pair codes follow the cyclic order 12, 23, 31, which maps to UV, VW and WU. The
            // third pair is WU, not UW.
            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V12;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V12_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.UV, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.MinuteAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V23;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V23_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.VW, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.MinuteAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V31;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_V31_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.WU, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.MinuteAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            #endregion

            #region I

            // Current codes are optional. With false the returned set holds only the seven voltage
            // codes, and callers must not expect current entries in it.
            if (IsClassACurrentNeeded)
            {

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I1;
                // Current codes carry CodesQuantityUnit.A and CodesVoltageCurrentType.CurrentCode,
                // where the voltage codes carry PERCENT and VoltageCode. They reuse the same
                // CodesPhase values, so the phase alone does not separate a current entry from a
                // voltage entry.
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I1_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.UPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.MinuteAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I2;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I2_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.VPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.MinuteAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I3;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I3_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.WPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.MinuteAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                // The neutral current uses AggregateNPhase, the same value as the neutral voltage.
                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_IN;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_IN_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.AggregateNPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.MinuteAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                // Current line pairs keep the same cyclic mapping as the voltage pairs: UV, VW,
                // WU.
                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I12;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I12_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.UV, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.MinuteAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I23;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I23_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.VW, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.MinuteAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I31;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_I31_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.WU, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.MinuteAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);
            }

            #endregion

            // The returned set is never null and always has at least the seven voltage codes. Its
            // enumeration order is not the insertion order guaranteed by any contract, so callers
            // should look codes up, not rely on position.
            return tmpParameterCodeCollection;
        }

        /// <summary>
        /// Three-second counterpart of GetHarmonicSubGroupRMSPercentageCodesClassABase. It uses the
        /// same binary codes, phases, units and current rule, but different names and
        /// CodesAggregationType.ThreeSecAgg. The two methods must stay in step: a position added to
        /// one and not the other leaves the two aggregation sets with different members. The result
        /// is 7 codes without current or 14 with it.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicSubGroupRMSPercentageCodes3SecAggregationBase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // A new set is made per call. As in the per-minute builder, an equal code that is
            // added twice is dropped without error.
            HashSet<ParameterCode> tmpParameterCodeCollection = new HashSet<ParameterCode>();

            #region V

            // The binary code is shared with the per-minute set. Only the name string and the
            // aggregation type tell a three-second code apart from its per-minute twin.
            var BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V1;
            SingleHarmonicCode tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V1_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.UPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.ThreeSecAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V2;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V2_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.VPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.ThreeSecAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V3;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V3_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.WPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.ThreeSecAgg, -1);

            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            // The neutral at three-second aggregation also uses AggregateNPhase.
            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_VN;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_VN_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.AggregateNPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.ThreeSecAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            // Three-second line pairs use the same UV, VW, WU mapping as the per-minute set.
            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V12;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V12_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.UV, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.ThreeSecAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V23;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V23_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.VW, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.ThreeSecAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_V31;
            tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_V31_CLASSA,
                            CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.PERCENT,
                            CodesPhase.WU, CodesComputationType.Class_A, CodesVoltageCurrentType.VoltageCode,
                            CodesAggregationType.ThreeSecAgg, -1);
            tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

            #endregion

            #region I

            // Same current rule as the per-minute builder. With false only the seven voltage codes
            // are returned.
            if (IsClassACurrentNeeded)
            {

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I1;
                // As in the per-minute builder, current entries use unit A and CurrentCode, with
                // the same phase values as the voltage entries.
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I1_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.UPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.ThreeSecAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I2;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I2_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.VPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.ThreeSecAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I3;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I3_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.WPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.ThreeSecAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_IN;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_IN_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.AggregateNPhase, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.ThreeSecAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                // Three-second current line pairs use the same UV, VW, WU mapping.
                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I12;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I12_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.UV, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.ThreeSecAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I23;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I23_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.VW, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.ThreeSecAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);

                BinaryCode = BinaryBasedBasicCodesType.SubGroupRMSPercent_I31;
                tmpSingleHarmonicCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_3SECAGGREGATION_I31_CLASSA,
                                CodesGroup.Harmonic, BinaryCode, Att, CodesQuantityUnit.A,
                                CodesPhase.WU, CodesComputationType.Class_A, CodesVoltageCurrentType.CurrentCode,
                                CodesAggregationType.ThreeSecAgg, -1);
                tmpParameterCodeCollection.Add(tmpSingleHarmonicCode);
            }

            #endregion

            // Never null, with 7 or 14 entries. Do not depend on enumeration order.
            return tmpParameterCodeCollection;
        }


    }
}
