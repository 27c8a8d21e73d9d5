/*
 * Builds sets of harmonic parameter code descriptors for the static partial class: 10-minute
 * subgroup RMS percentage codes, a flag-driven selector that merges RMS percentage code families,
 * and cycle-based and Class A harmonic active power codes. Each builder creates a fresh HashSet,
 * constructs one SingleHarmonicCode per channel (L1, L2, L3, LN, L12, L23, L31) from a constant
 * code, a binary type, the caller's Att and fixed group, unit, computation and aggregation
 * settings, and returns the set. GetHarmonicRMSPercentageCodesAll calls these builders, and
 * builders defined elsewhere in the class, and merges their results with UnionWith. No state is
 * shared between calls, so the builders can be called in any order.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region Harmonic 10min Aggregation

        /// <summary>
        /// Returns the 10-minute subgroup RMS percentage codes. The seven voltage codes are always
        /// added, and seven current codes are added only when IsClassACurrentNeeded is true, giving
        /// 7 or 14 entries if the constants are distinct. Every entry shares
        /// RMSHarmonicPercentSubGroup, Percent, BinaryClassABasedHarmonic, TenMinutes, the -1
        /// argument and arithmetic averaging. Per entry only the constant, the binary type and the
        /// phase change. Att is passed unchanged into every code.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicSubGroupRMSPercentageCodes10MinAggregationBase(CodesAttribute Att, bool IsClassACurrentNeeded)
        {
            // A new set is made on every call, so a caller that unions or changes the result does
            // not affect later calls.
            HashSet<ParameterCode> retVal = new HashSet<ParameterCode>();

            #region Voltage

            // This one local is reassigned before each construction instead of declaring one per
            // entry. Its value and the CodesPhase argument change together (V1 with L1, V2 with
            // L2, and so on), so a new entry must set both to the same channel, as every entry
            // here does.
            BinaryBasedBasicCodesType binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V1;
            SingleHarmonicCode H10MinVSubgroupRMSPercVolPhase1_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_V1_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            // Add relies on ParameterCode equality. If two constants ever produced equal codes,
            // the second would be ignored and the set would hold fewer than seven voltage entries.
            retVal.Add(H10MinVSubgroupRMSPercVolPhase1_ClassA);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V2;
            SingleHarmonicCode H10MinVSubgroupRMSPercVolPhase2_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_V2_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            retVal.Add(H10MinVSubgroupRMSPercVolPhase2_ClassA);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V3;
            SingleHarmonicCode H10MinVSubgroupRMSPercVolPhase3_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_V3_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            retVal.Add(H10MinVSubgroupRMSPercVolPhase3_ClassA);

            // VN is paired with CodesPhase.LN. The same LN pairing is used for IN and VNIN further
            // down, so these three channels stay aligned across the builders.
            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.VN;
            SingleHarmonicCode H10MinVSubgroupRMSPercVolPhaseTotal_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_VN_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            retVal.Add(H10MinVSubgroupRMSPercVolPhaseTotal_ClassA);

            // The last three voltage entries use the pair channels V12/L12, V23/L23 and V31/L31.
            // Otherwise they are configured the same way as the single-phase entries above.
            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V12;
            SingleHarmonicCode H10MinVSubgroupRMSPercVolL12_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_V12_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            retVal.Add(H10MinVSubgroupRMSPercVolL12_ClassA);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V23;
            SingleHarmonicCode H10MinVSubgroupRMSPercVolL23_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_V23_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            retVal.Add(H10MinVSubgroupRMSPercVolL23_ClassA);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V31;
            SingleHarmonicCode H10MinVSubgroupRMSPercVolL31_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_V31_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            retVal.Add(H10MinVSubgroupRMSPercVolL31_ClassA);

            #endregion

            #region Current

            // This is the only branch in the builder. When it is false, the method returns just
            // the seven voltage codes, and no current codes are added under the voltage settings.
            if (IsClassACurrentNeeded)
            {
                binaryBasedBasicCodesType = BinaryBasedBasicCodesType.I1;
                SingleHarmonicCode H10MinISubgroupRMSPercCurPhase1_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_I1_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                    binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                retVal.Add(H10MinISubgroupRMSPercCurPhase1_ClassA);

                binaryBasedBasicCodesType = BinaryBasedBasicCodesType.I2;
                SingleHarmonicCode H10MinISubgroupRMSPercCurPhase2_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_I2_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                    binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                retVal.Add(H10MinISubgroupRMSPercCurPhase2_ClassA);

                binaryBasedBasicCodesType = BinaryBasedBasicCodesType.I3;
                SingleHarmonicCode H10MinISubgroupRMSPercCurPhase3_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_I3_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                    binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                retVal.Add(H10MinISubgroupRMSPercCurPhase3_ClassA);

                // IN pairs with CodesPhase.LN, matching the VN voltage entry.
                binaryBasedBasicCodesType = BinaryBasedBasicCodesType.IN;
                SingleHarmonicCode H10MinISubgroupRMSPercCurPhaseTotal_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_IN_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                    binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                retVal.Add(H10MinISubgroupRMSPercCurPhaseTotal_ClassA);

                // The current pair channels I12, I23 and I31 follow, mirroring V12, V23 and V31.
                binaryBasedBasicCodesType = BinaryBasedBasicCodesType.I12;
                SingleHarmonicCode H10MinISubgroupRMSPercCurL12_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_I12_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                    binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                retVal.Add(H10MinISubgroupRMSPercCurL12_ClassA);

                binaryBasedBasicCodesType = BinaryBasedBasicCodesType.I23;
                SingleHarmonicCode H10MinISubgroupRMSPercCurL23_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_I23_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                    binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                retVal.Add(H10MinISubgroupRMSPercCurL23_ClassA);

                binaryBasedBasicCodesType = BinaryBasedBasicCodesType.I31;
                SingleHarmonicCode H10MinISubgroupRMSPercCurL31_ClassA = new SingleHarmonicCode(HARMONIC_SUBGROUPRMSPERCENT_10MINAGGREGATION_I31_CLASSA, CodesGroup.RMSHarmonicPercentSubGroup,
                    binaryBasedBasicCodesType, Att, CodesQuantityUnit.Percent, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic,
                    CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
                retVal.Add(H10MinISubgroupRMSPercCurL31_ClassA);
            }

            #endregion

            // The result is never null: at least the seven voltage codes are present.
            return retVal;
        }

        #endregion

        /// <summary>
        /// Merges harmonic RMS percentage code families chosen by the flags. For example, with
        /// IsClassANeeded, IsHarmonicSubGroupNeeded and Is10MinAggregationNeeded true and every
        /// other flag false, the result is the subgroup Class A base codes plus the seven 10-minute
        /// voltage codes. With every flag false, the method returns an empty set.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicRMSPercentageCodesAll(CodesAttribute Att, bool IsCycleBaseHarmonicNeeded, bool IsHarmonicGroupNeeded, bool IsHarmonicSubGroupNeeded, bool IsClassANeeded, bool IsClassACurrentNeeded,
            bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            // The merge starts from an empty set, and each chosen family is unioned into it.
            // UnionWith skips codes that are already present, so families that overlap do not
            // produce duplicates.
            HashSet<ParameterCode> retVal = new HashSet<ParameterCode>();

            // Cycle
            if (IsCycleBaseHarmonicNeeded)
            {
                // Cycle-based codes depend only on IsCycleBaseHarmonicNeeded. They are added
                // whatever the Class A and aggregation flags are.
                retVal.UnionWith(GetHarmonicRMSPercentageCodesCycleBase(Att));
            }

            // Everything below is gated by IsClassANeeded. When it is false,
            // IsHarmonicGroupNeeded, IsHarmonicSubGroupNeeded, both aggregation flags and
            // IsClassACurrentNeeded have no effect, even if they are set.
            if (IsClassANeeded)
            {
                // Group-3s-10min
                if (IsHarmonicGroupNeeded)
                {
                    // The Class A base codes of a family are added whenever that family is chosen.
                    // The aggregation flags only add codes to them and never replace them.
                    retVal.UnionWith(GetHarmonicGroupRMSPercentageCodesClassABase(Att, IsClassACurrentNeeded));
                    // The 3-second and 10-minute checks are independent, so both families of
                    // aggregated codes are added when both flags are true.
                    if (Is3SecAggregationNeeded)
                    {
                        retVal.UnionWith(GetHarmonicGroupRMSPercentageCodes3SecAggregationBase(Att, IsClassACurrentNeeded));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        // IsClassACurrentNeeded is passed to every Class A builder, so a single
                        // flag decides whether current codes appear in the base, 3-second and
                        // 10-minute results alike.
                        retVal.UnionWith(GetHarmonicGroupRMSPercentageCodes10MinAggregationBase(Att, IsClassACurrentNeeded));
                    }
                }

                // SubGroup-3s-10min
                if (IsHarmonicSubGroupNeeded)
                {
                    // The subgroup branch mirrors the group branch call for call. Group and
                    // subgroup can both be chosen, in which case both sets are merged.
                    retVal.UnionWith(GetHarmonicSubGroupRMSPercentageCodesClassABase(Att, IsClassACurrentNeeded));
                    if (Is3SecAggregationNeeded)
                    {
                        retVal.UnionWith(GetHarmonicSubGroupRMSPercentageCodes3SecAggregationBase(Att, IsClassACurrentNeeded));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        // This is the builder defined at the top of this file, so the 7-or-14 rule
                        // above applies to this part of the result.
                        retVal.UnionWith(GetHarmonicSubGroupRMSPercentageCodes10MinAggregationBase(Att, IsClassACurrentNeeded));
                    }
                }
            }

            // The returned set is newly built on each call and holds only codes from the families
            // whose flags were set.
            return retVal;
        }

        #region Active Power
        /// <summary>
        /// Builds the seven cycle-based harmonic active power codes in Watt. Each code combines
        /// voltage and current (VoltageAndCurrent), uses BinaryCycleBasedHarmonic and Base
        /// aggregation, and has the same -1 argument and arithmetic averaging as the RMS codes.
        /// Unlike the RMS builders, this one has no flag to leave out current: every entry is built
        /// from a voltage and current pair.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicActivePowerCodesCycleBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> retVal = new HashSet<ParameterCode>();

            // Each binary type names a voltage and current pair that matches the phase it is
            // given, such as V1I1 with L1 or V2I2 with L2. Any new entry should keep that match.
            BinaryBasedBasicCodesType binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V1I1;
            SingleHarmonicCode HActivePowerL1 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L1, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L1, CodesComputationType.BinaryCycleBasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL1);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V2I2;
            SingleHarmonicCode HActivePowerL2 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L2, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L2, CodesComputationType.BinaryCycleBasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL2);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V3I3;
            SingleHarmonicCode HActivePowerL3 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L3, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L3, CodesComputationType.BinaryCycleBasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL3);

            // VNIN pairs with CodesPhase.LN, in line with VN and IN in the RMS builder above.
            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.VNIN;
            SingleHarmonicCode HActivePowerLN = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_LN, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.LN, CodesComputationType.BinaryCycleBasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerLN);

            // The pair channels V12I12, V23I23 and V31I31 are built in the same way as the
            // single-phase entries.
            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V12I12;
            SingleHarmonicCode HActivePowerL12 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L12, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L12, CodesComputationType.BinaryCycleBasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL12);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V23I23;
            SingleHarmonicCode HActivePowerL23 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L23, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L23, CodesComputationType.BinaryCycleBasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL23);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V31I31;
            SingleHarmonicCode HActivePowerL31 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L31, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L31, CodesComputationType.BinaryCycleBasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL31);

            // Returns a new set holding the seven cycle-based power codes, provided the
            // HARMONIC_ACTIVEPOWER constants are distinct.
            return retVal;
        }

        /// <summary>
        /// Class A counterpart of the cycle-based builder. It covers the same seven channels, pairs
        /// and Watt unit, but uses the _CLASSA constants, BinaryClassABasedHarmonic and BaseClassA
        /// aggregation. Unlike the Class A RMS builders, it takes no current flag, so its result is
        /// always the same seven-code set for a given Att.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicActivePowerCodesClassABase(CodesAttribute Att)
        {
            // A separate new set is built here, so Class A and cycle-based power codes can be
            // unioned together without affecting each other's results.
            HashSet<ParameterCode> retVal = new HashSet<ParameterCode>();

            // The same single-local pattern applies: reassign the binary type and the phase
            // together when adding or changing an entry.
            BinaryBasedBasicCodesType binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V1I1;
            SingleHarmonicCode HActivePowerL1 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L1_CLASSA, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL1);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V2I2;
            SingleHarmonicCode HActivePowerL2 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L2_CLASSA, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL2);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V3I3;
            SingleHarmonicCode HActivePowerL3 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L3_CLASSA, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL3);

            // VNIN with LN again, which keeps the Class A power channels aligned with the
            // cycle-based ones.
            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.VNIN;
            SingleHarmonicCode HActivePowerLN = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_LN_CLASSA, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerLN);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V12I12;
            SingleHarmonicCode HActivePowerL12 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L12_CLASSA, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL12);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V23I23;
            SingleHarmonicCode HActivePowerL23 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L23_CLASSA, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL23);

            binaryBasedBasicCodesType = BinaryBasedBasicCodesType.V31I31;
            SingleHarmonicCode HActivePowerL31 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_L31_CLASSA, CodesGroup.ActivePowerHarmonic,
                binaryBasedBasicCodesType, Att, CodesQuantityUnit.Watt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic,
                CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            retVal.Add(HActivePowerL31);

            // Returns the seven Class A power codes. No entry depends on a flag, so the result
            // only changes with Att.
            return retVal;
        }
        #endregion
    }
}
