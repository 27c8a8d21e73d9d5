/*
 * Builds the sets of parameter codes for harmonic sub-group RMS values and merges them into one
 * selection driven by caller flags. Two builders each return the same list of SingleHarmonicCode
 * entries. One tags its entries with a three-second aggregation and the other with a ten-minute
 * aggregation: seven voltage channels always, plus seven current channels when Class A current is
 * requested. GetHarmonicRMSCodesAll is the entry point that chooses which builders to run,
 * including the cycle-based, Class A base and harmonic group builders defined elsewhere in the
 * class, and unions their results into one fresh set. Nothing is cached or shared between calls,
 * so each call allocates new sets and new code objects.
 */
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region [ Harmonic SubGroupRMS,3SecAggregation codes ]

        /// <summary>
        /// Returns the sub-group RMS codes for three-second aggregation. Every entry shares the
        /// caller's attribute, the RMSHarmonicSubGroup group, the BinaryClassABasedHarmonic
        /// computation type, RMS averaging and the same -1 argument. Only the code constant, binary
        /// channel type, unit, phase and voltage/current kind vary between entries. With
        /// IsClassACurrentNeeded false there are seven Add calls (voltages only); with it true
        /// there are fourteen.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicSubGroupRMSCodes3SecAggregationBase(CodesAttribute Att, Boolean IsClassACurrentNeeded)
        {
            // A new set is created on every call, so callers may modify or merge the result
            // without affecting later calls.
            HashSet<ParameterCode> HSet = new HashSet<ParameterCode>();

            #region [ Voltage phase L1 ]
            // TempType and TempCode are reused for each entry below. Every step assigns a new
            // object before calling Add, so no entry in the set is overwritten by a later step.
            BinaryBasedBasicCodesType TempType = BinaryBasedBasicCodesType.V1;
            // The code constant, the binary channel (V1) and the phase (L1) must stay paired.
            // Changing one without the others would tag L1 data with another channel's identity.
            SingleHarmonicCode TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_V1_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);
            #endregion

            #region [ Voltage phase L2 ]
            TempType = BinaryBasedBasicCodesType.V2;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_V2_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);
            #endregion

            #region [ Voltage phase L3 ]
            TempType = BinaryBasedBasicCodesType.V3;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_V3_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);
            #endregion

            #region [ Voltage neutral ]
            // The neutral voltage channel uses CodesPhase.LN, the same phase value the neutral
            // current channel uses further down. The two are told apart by the unit and the
            // CodesVoltageCurrentType argument.
            TempType = BinaryBasedBasicCodesType.VN;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_VN_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);
            #endregion

            #region [ Voltage phase to phase ]
            // Line-to-line voltages use the paired phases L12, L23 and L31. The L23 and L31
            // entries sit inside this region, so the region covers all three.
            TempType = BinaryBasedBasicCodesType.V12;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_V12_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);

            #region [ Phase L23 ]
            TempType = BinaryBasedBasicCodesType.V23;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_V23_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);
            #endregion
            #region [ Phase L31 ]
            TempType = BinaryBasedBasicCodesType.V31;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_V31_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);
            #endregion
            #endregion

            #region [ Current ]
            // Current channels are added only on request. When the flag is false the method
            // returns just the seven voltage entries and the whole block is skipped.
            if (IsClassACurrentNeeded)
            {
                #region [ Current phase L1 ]
                // The current entries mirror the voltage list channel for channel (L1, L2, L3,
                // neutral, L12, L23, L31). The differences are the Ampere unit, the Current kind
                // and the I-channel constants.
                TempType = BinaryBasedBasicCodesType.I1;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_I1_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);
                #endregion
                #region [ Current phase L2 ]
                TempType = BinaryBasedBasicCodesType.I2;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_I2_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);
                #endregion
                #region [ Current phase L3 ]
                TempType = BinaryBasedBasicCodesType.I3;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_I3_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);
                #endregion
                #region [ Current neutral ]
                TempType = BinaryBasedBasicCodesType.IN;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_IN_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);
                #endregion

                #region [ Current phase difference ]
                // Like the voltage block, the L12 current entry and the nested L23 and L31 entries
                // form one region of three line-pair channels.
                TempType = BinaryBasedBasicCodesType.I12;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_I12_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);

                #region [ Phase L23 ]
                TempType = BinaryBasedBasicCodesType.I23;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_I23_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);
                #endregion
                #region [ Phase L31 ]
                TempType = BinaryBasedBasicCodesType.I31;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_3SECAGGREGATION_I31_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);
                #endregion
                #endregion
            }
            #endregion

            // The set holds whatever survived the Add calls. Any two codes that ParameterCode
            // equality treats as equal would appear only once.
            return HSet;
        }

        #endregion

        #region [ Harmonic SubGroupRMS,10MinAggregation codes ]

        /// <summary>
        /// Ten-minute twin of the three-second builder. The argument lists match entry for entry
        /// except for the code constants and CodesAggregationType.TenMinutes. Adding a channel to
        /// one builder without the other makes the two aggregations report different channel sets.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicSubGroupRMSCodes10MinAggregationBase(CodesAttribute Att, Boolean IsClassACurrentNeeded)
        {
            HashSet<ParameterCode> HSet = new HashSet<ParameterCode>();
            #region [ Voltage phase L1 ]

            // The V1 entry opens the voltage list, which is always included whatever the current
            // flag says.
            BinaryBasedBasicCodesType TempType = BinaryBasedBasicCodesType.V1;
            SingleHarmonicCode TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_V1_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);

            #endregion
            #region [ Voltage phase L2 ]

            TempType = BinaryBasedBasicCodesType.V2;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_V2_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);

            #endregion
            #region [ Voltage phase L3 ]

            TempType = BinaryBasedBasicCodesType.V3;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_V3_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);

            #endregion
            #region [ Voltage neutral ]

            TempType = BinaryBasedBasicCodesType.VN;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_VN_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);

            #endregion

            #region [ Voltage phase to phase ]

            TempType = BinaryBasedBasicCodesType.V12;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_V12_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);

            #region [ Phase L23 ]

            TempType = BinaryBasedBasicCodesType.V23;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_V23_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);

            #endregion
            #region [ Phase L31 ]

            TempType = BinaryBasedBasicCodesType.V31;
            TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_V31_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Volt,
                    CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Voltage, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
            HSet.Add(TempCode);

            #endregion

            #endregion

            #region [ Current ]
            // Same gate as in the three-second builder: false yields seven voltage entries, true
            // adds seven current entries for fourteen Add calls in total.
            if (IsClassACurrentNeeded)
            {
                #region [ Current phase L1 ]

                TempType = BinaryBasedBasicCodesType.I1;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_I1_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);

                #endregion
                #region [ Current phase L2 ]

                TempType = BinaryBasedBasicCodesType.I2;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_I2_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);

                #endregion
                #region [ Current phase L3 ]

                TempType = BinaryBasedBasicCodesType.I3;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_I3_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);

                #endregion
                #region [ Current neutral ]

                // The neutral current uses CodesPhase.LN like the neutral voltage. The Current
                // kind and Ampere unit keep them apart.
                TempType = BinaryBasedBasicCodesType.IN;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_IN_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);

                #endregion

                #region [ Current phase difference ]

                TempType = BinaryBasedBasicCodesType.I12;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_I12_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);

                #region [ Phase L23 ]

                TempType = BinaryBasedBasicCodesType.I23;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_I23_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);

                #endregion
                #region [ Phase L31 ]

                TempType = BinaryBasedBasicCodesType.I31;
                TempCode = new SingleHarmonicCode(HARMONIC_SUBGROUPRMS_10MINAGGREGATION_I31_CLASSA, CodesGroup.RMSHarmonicSubGroup, TempType, Att, CodesQuantityUnit.Ampere,
                        CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.Current, CodesAggregationType.TenMinutes, -1, AvgCalculationType.RMS);
                HSet.Add(TempCode);

                #endregion

                #endregion
            }
            #endregion

            // The set is returned without any further filtering or ordering. HashSet iteration
            // order is unspecified, so callers should not rely on entry order.
            return HSet;
        }

        #endregion

        #region [ Harmonic Codes All ]

        /// <summary>
        /// Merges the harmonic RMS code sets selected by the flags into one set. The cycle-based
        /// codes depend only on IsCycleBaseHarmonicNeeded. Everything else sits under
        /// IsClassANeeded, then splits by group and sub-group. The aggregation flags only take
        /// effect inside a group or sub-group branch. If every flag is false the result is an empty
        /// set, never null.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicRMSCodesAll(CodesAttribute Att, Boolean IsClassANeeded, Boolean IsCycleBaseHarmonicNeeded,
            Boolean IsHarmonicGroupNeeded, Boolean IsHarmonicSubGroupNeeded, Boolean IsClassACurrentNeeded, Boolean Is3SecAggregationNeeded, Boolean Is10MinAggregationNeeded)
        {
            // Results are merged with UnionWith into this new set, so codes returned by more than
            // one builder collapse by ParameterCode equality. The order of the unions does not
            // change the final contents.
            HashSet<ParameterCode> HSet = new HashSet<ParameterCode>();

            // This branch is independent of IsClassANeeded. With only IsCycleBaseHarmonicNeeded
            // true, the result is exactly the cycle-based set.
            if (IsCycleBaseHarmonicNeeded)
            {
                HSet.UnionWith(GetHarmonicRMSCodesCycleBase(Att));
            }

            // When IsClassANeeded is false, the group, sub-group, current and aggregation flags
            // are all ignored. For example, IsClassANeeded false with Is3SecAggregationNeeded true
            // adds no three-second codes.
            if (IsClassANeeded)
            {
                // The Class A base group codes are always added once this branch is taken. The
                // three-second and ten-minute builders are added on top only when their flags are
                // also set.
                if (IsHarmonicGroupNeeded)
                {
                    HSet.UnionWith(GetHarmonicGroupRMSCodesClassABase(Att, IsClassACurrentNeeded));

                    // Both aggregation flags may be true together, in which case both aggregation
                    // sets are unioned in.
                    if (Is3SecAggregationNeeded)
                    {
                        HSet.UnionWith(GetHarmonicGroupRMSCodes3SecAggregationBase(Att, IsClassACurrentNeeded));
                    }

                    if (Is10MinAggregationNeeded)
                    {
                        HSet.UnionWith(GetHarmonicGroupRMSCodes10MinAggregationBase(Att, IsClassACurrentNeeded));
                    }
                }

                // Example: IsClassANeeded, IsHarmonicSubGroupNeeded and Is3SecAggregationNeeded
                // true, IsClassACurrentNeeded false, other flags false. The result is the Class A
                // sub-group base codes plus the seven three-second voltage codes built above.
                // There are no ten-minute, group or cycle codes.
                if (IsHarmonicSubGroupNeeded)
                {
                    HSet.UnionWith(GetHarmonicSubGroupRMSCodesClassABase(Att, IsClassACurrentNeeded));

                    if (Is3SecAggregationNeeded)
                    {
                        // IsClassACurrentNeeded is passed through unchanged. Current channels
                        // therefore appear in the aggregated sets only when the caller asks for
                        // them here as well.
                        HSet.UnionWith(GetHarmonicSubGroupRMSCodes3SecAggregationBase(Att, IsClassACurrentNeeded));
                    }

                    if (Is10MinAggregationNeeded)
                    {
                        // The ten-minute sub-group builder from this file. It is reached only when
                        // Class A and sub-group are both requested.
                        HSet.UnionWith(GetHarmonicSubGroupRMSCodes10MinAggregationBase(Att, IsClassACurrentNeeded));
                    }
                }
            }

            // The returned set is owned by the caller, and no reference to it is kept in this
            // class.
            return HSet;
        }

        #endregion
    }
}
