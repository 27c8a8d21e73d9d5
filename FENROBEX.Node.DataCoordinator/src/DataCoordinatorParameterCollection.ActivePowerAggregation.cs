/*
 * Builds the active power parameter code definitions as three separate sets: Class A based values
 * aggregated over three seconds, Class A based values aggregated over ten minutes, and cycle based
 * fundamental-only values at base aggregation. Each method creates a fresh HashSet and fills it
 * with eight VoltageCurrentCode entries, one per phase selection: L1, L2, L3, LN, the pairs L12,
 * L23 and L31, and a topology dependent total. The caller's CodesAttribute is passed unchanged
 * into every code. The methods share no state, so they can be called in any order, and each call
 * returns a new, independent set.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;


namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// Returns the eight three-second Class A active power codes, all built with the given
        /// attribute. Within a block only the name string, the binary code type and the phase
        /// change; computation type, harmonics, aggregation, unit and averaging are the same for
        /// all eight, so a new phase is added by copying one block and changing those three values
        /// together.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerCodes3SecAggregationBase(CodesAttribute Att)
        {
            // A new set is made on every call, so callers may add to or remove from it without
            // affecting later calls. If two codes compare equal under ParameterCode's equality,
            // HashSet.Add keeps the first and returns false for the second, so the returned set
            // would hold fewer than eight entries.
            HashSet<ParameterCode> instrumentCodes = new HashSet<ParameterCode>();
            //// AVERAGE RMS PARAMETERS - (1-3 SEC) AGGREGATED ////
            var codeType = BinaryBasedBasicCodesType.V1I1;

            // L1
            codeType = BinaryBasedBasicCodesType.V1I1;
            // The argument order is fixed: name, group, binary code type, attribute, unit, phase,
            // computation type, voltage/current type, harmonics, aggregation, averaging. For L1
            // this gives the name ACTIVEPOWER_3SECAGGREGATION_L1_CLASSA with code type V1I1 and
            // phase L1, combined with ThreeSeconds aggregation and all harmonics.
            VoltageCurrentCode ActivePower3SecL1CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_3SECAGGREGATION_L1_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L1,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds,
                AvgCalculationType.Arithmetic
            );
            // The result of Add is not checked, so an entry rejected as a duplicate is dropped
            // without notice.
            instrumentCodes.Add(ActivePower3SecL1CodeAggregation);
            
            // L2
            codeType = BinaryBasedBasicCodesType.V2I2;
            // The code type must move in step with the phase: L2 pairs the V2I2 voltage/current
            // type with CodesPhase.L2, just as L1 paired V1I1 with L1.
            VoltageCurrentCode ActivePower3SecL2CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_3SECAGGREGATION_L2_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L2,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower3SecL2CodeAggregation);

            // L3
            codeType = BinaryBasedBasicCodesType.V3I3;
            // L3 follows the same pairing, V3I3 with CodesPhase.L3, and adds the third
            // single-phase entry.
            VoltageCurrentCode ActivePower3SecL3CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_3SECAGGREGATION_L3_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L3,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower3SecL3CodeAggregation);

            // LN
            codeType = BinaryBasedBasicCodesType.VNIN;
            // The LN entry pairs the VNIN code type with CodesPhase.LN, using the same Class A
            // settings as the line entries above.
            VoltageCurrentCode ActivePower3SecLNCodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_3SECAGGREGATION_LN_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.LN,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower3SecLNCodeAggregation);


            // L12
            codeType = BinaryBasedBasicCodesType.V12I12;
            // The pair entries start here: L12 uses the combined V12I12 code type with
            // CodesPhase.L12, and L23 and L31 below follow the same pattern.
            VoltageCurrentCode ActivePower3SecL12CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_3SECAGGREGATION_L12_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L12,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower3SecL12CodeAggregation);

            // L23
            codeType = BinaryBasedBasicCodesType.V23I23;
            // L23 pairs V23I23 with CodesPhase.L23, keeping the three-second aggregation and
            // all-harmonics settings.
            VoltageCurrentCode ActivePower3SecL23CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_3SECAGGREGATION_L23_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L23,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower3SecL23CodeAggregation);

            // L31
            codeType = BinaryBasedBasicCodesType.V31I31;
            // L31 pairs V31I31 with CodesPhase.L31 and completes the three pair entries.
            VoltageCurrentCode ActivePower3SecL31CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_3SECAGGREGATION_L31_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L31,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower3SecL31CodeAggregation);

            // L123
            codeType = BinaryBasedBasicCodesType.V123I123;
            // The total uses the V123I123 code type with L123TopologyDependent instead of a fixed
            // phase, so which lines feed it is left to the topology setting wherever that phase is
            // resolved. Its name ends in TOTAL rather than L123.
            VoltageCurrentCode ActivePower3SecTotalCodeAggregation = new VoltageCurrentCode(
               "ACTIVEPOWER_3SECAGGREGATION_TOTAL_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L123TopologyDependent,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.ThreeSeconds,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower3SecTotalCodeAggregation);
            // The set now holds the eight entries L1, L2, L3, LN, L12, L23, L31 and TOTAL. HashSet
            // does not promise insertion order when enumerated, so callers should not rely on this
            // order.
            return instrumentCodes;
        }

        /// <summary>
        /// Builds the ten-minute counterpart of the three-second set. Each entry has the same code
        /// type, phase, computation, harmonics and averaging as the matching three-second entry;
        /// only the aggregation type is TenMinutes and the name says 10MINAGGREGATION. Edits to one
        /// of these two methods usually need the same change in the other.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerCodes10MinBase(CodesAttribute Att)
        {
            // As in the three-second method, each call returns its own set, and duplicate entries
            // would be silently dropped by HashSet.Add.
            HashSet<ParameterCode> instrumentCodes = new HashSet<ParameterCode>();
            // AVERAGE PARAMETERS - (10 MIN) AGGREGATED ////
            var codeType = BinaryBasedBasicCodesType.V1I1;

            // L1
            codeType = BinaryBasedBasicCodesType.V1I1;
            // For example, the L1 entry is ACTIVEPOWER_10MINAGGREGATION_L1_CLASSA with V1I1,
            // CodesPhase.L1, BinaryClassABased and TenMinutes. It is the same tuple as
            // ACTIVEPOWER_3SECAGGREGATION_L1_CLASSA except for the aggregation type and the name.
            VoltageCurrentCode ActivePower10MinL1CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_10MINAGGREGATION_L1_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L1,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower10MinL1CodeAggregation);
            
            // L2
            codeType = BinaryBasedBasicCodesType.V2I2;
            VoltageCurrentCode ActivePower10MinL2CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_10MINAGGREGATION_L2_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L2,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower10MinL2CodeAggregation);

            // L3
            codeType = BinaryBasedBasicCodesType.V3I3;
            VoltageCurrentCode ActivePower10MinL3CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_10MINAGGREGATION_L3_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L3,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower10MinL3CodeAggregation);

            // LN
            codeType = BinaryBasedBasicCodesType.VNIN;
            // The neutral entry keeps VNIN and CodesPhase.LN together, as in the three-second set.
            VoltageCurrentCode ActivePower10MinLNCodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_10MINAGGREGATION_LN_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.LN,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower10MinLNCodeAggregation);


            // L12
            codeType = BinaryBasedBasicCodesType.V12I12;
            // The pair entries again use combined code types: V12I12 with L12 here, then V23I23
            // with L23 and V31I31 with L31.
            VoltageCurrentCode ActivePower10MinL12CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_10MINAGGREGATION_L12_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L12,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower10MinL12CodeAggregation);

            // L23
            codeType = BinaryBasedBasicCodesType.V23I23;
            VoltageCurrentCode ActivePower10MinL23CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_10MINAGGREGATION_L23_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L23,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower10MinL23CodeAggregation);

            // L31
            codeType = BinaryBasedBasicCodesType.V31I31;
            VoltageCurrentCode ActivePower10MinL31CodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_10MINAGGREGATION_L31_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L31,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower10MinL31CodeAggregation);

            // TOTAL
            codeType = BinaryBasedBasicCodesType.V123I123;
            // The ten-minute total uses V123I123 with the topology dependent phase, mirroring the
            // three-second total.
            VoltageCurrentCode ActivePower10MinTotalCodeAggregation = new VoltageCurrentCode(
                "ACTIVEPOWER_10MINAGGREGATION_TOTAL_CLASSA",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L123TopologyDependent,
                CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All,
                CodesAggregationType.TenMinutes,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePower10MinTotalCodeAggregation);
            // Returns eight ten-minute entries, one for each phase selection used in the
            // three-second set.
            return instrumentCodes;
        }

        /// <summary>
        /// Returns the eight cycle based active power codes that include only the fundamental. They
        /// differ from the aggregated sets in three fixed arguments: BinaryCycleBased instead of
        /// BinaryClassABased, Fundamental instead of All harmonics, and Base instead of a time
        /// aggregation. Their names have no aggregation or CLASSA part, for example
        /// ACTIVEPOWER_FUNDAMENTAL_L1.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerFundamentalCodesCycleBase(CodesAttribute Att)
        {
            //// FUNDAMENTAL PARAMETERS ////
            HashSet<ParameterCode> instrumentCodes = new HashSet<ParameterCode>();
            // Here the initial V1I1 value is used directly for the L1 entry, whereas the other two
            // methods set it again before L1. Each later block must still reassign it before
            // building its code.
            var codeType = BinaryBasedBasicCodesType.V1I1;
            // The L1 fundamental entry pairs V1I1 with CodesPhase.L1, with Base aggregation and
            // arithmetic averaging.
            VoltageCurrentCode ActivePowerL1FundamentalCode = new VoltageCurrentCode(
                "ACTIVEPOWER_FUNDAMENTAL_L1",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L1,
                CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePowerL1FundamentalCode);

            // L2
            codeType = BinaryBasedBasicCodesType.V2I2;
            // L2 pairs V2I2 with CodesPhase.L2. Only the set entry is used, not the local
            // variable's name.
            VoltageCurrentCode CurrentL2FundamentalCode = new VoltageCurrentCode(
                "ACTIVEPOWER_FUNDAMENTAL_L2",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L2,
                CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(CurrentL2FundamentalCode);

            // L3
            codeType = BinaryBasedBasicCodesType.V3I3;
            VoltageCurrentCode ActivePowerL3FundamentalCode = new VoltageCurrentCode(
                "ACTIVEPOWER_FUNDAMENTAL_L3",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L3,
                CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePowerL3FundamentalCode);

            // LN
            codeType = BinaryBasedBasicCodesType.VNIN;
            // The neutral fundamental entry pairs VNIN with CodesPhase.LN, like the neutral
            // entries in the aggregated sets.
            VoltageCurrentCode ActivePowerLNFundamentalCode = new VoltageCurrentCode(
                "ACTIVEPOWER_FUNDAMENTAL_LN",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.LN,
                CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePowerLNFundamentalCode);



            // L12
            codeType = BinaryBasedBasicCodesType.V12I12;
            // The pair entries for fundamental power use the same combined code types as the
            // aggregated sets, starting with V12I12 and L12.
            VoltageCurrentCode ActivePowerL12FundamentalCode = new VoltageCurrentCode(
                "ACTIVEPOWER_FUNDAMENTAL_L12",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L12,
                CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePowerL12FundamentalCode);

            // L23
            codeType = BinaryBasedBasicCodesType.V23I23;
            VoltageCurrentCode ActivePowerL23FundamentalCode = new VoltageCurrentCode(
                "ACTIVEPOWER_FUNDAMENTAL_L23",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L23,
                CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePowerL23FundamentalCode);

            // L31
            codeType = BinaryBasedBasicCodesType.V31I31;
            VoltageCurrentCode ActivePowerL31FundamentalCode = new VoltageCurrentCode(
                "ACTIVEPOWER_FUNDAMENTAL_L31",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L31,
                CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePowerL31FundamentalCode);

            // L123
            codeType = BinaryBasedBasicCodesType.V123I123;
            // The fundamental total uses V123I123 and the topology dependent phase and is named
            // ACTIVEPOWER_FUNDAMENTAL_TOTAL.
            VoltageCurrentCode ActivePowerLnFundamentalCode = new VoltageCurrentCode(
                "ACTIVEPOWER_FUNDAMENTAL_TOTAL",
                CodesGroup.ActivePower,
                codeType,
                Att,
                CodesQuantityUnit.Watt,
                CodesPhase.L123TopologyDependent,
                CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.Fundamental,
                CodesAggregationType.Base,
                AvgCalculationType.Arithmetic
            );
            instrumentCodes.Add(ActivePowerLnFundamentalCode);

            // Returns eight fundamental entries covering the same phase selections as the two
            // aggregated sets, which gives 24 active power codes across all three methods,
            // assuming no entries compare equal.
            return instrumentCodes;
        }
    }
}
