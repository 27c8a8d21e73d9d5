/*
 * Builds the sets of harmonic active-power and reactive-power parameter codes for the partial
 * DataCoordinatorParameterCollection class. Each builder method creates a fresh HashSet and adds
 * seven SingleHarmonicCode entries, one for each phase or phase pair (L1, L2, L3, LN, L12, L23,
 * L31), and pairs each with the matching voltage/current basic type, such as V1I1 for L1 or V31I31
 * for L31. The builders differ only in the code constants, the unit (Watt for active power, VAr
 * for reactive power), the computation type and the aggregation type.
 * GetHarmonicActivePowerCodesAll merges builder output into one set through UnionWith, gated by
 * its flags. The builders share no state, so each call returns a new, independent set.
 */
using System;
using System.Collections.Generic;

using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region ActivePower

        /// <summary>
        /// Returns the seven Class A active-power harmonic codes aggregated over three seconds.
        /// Every entry uses BinaryClassABasedHarmonic computation, ThreeSeconds aggregation, Watt
        /// and arithmetic averaging. Only the code constant, the phase and the basic type change
        /// from entry to entry. Att is passed unchanged into every constructor, so all seven codes
        /// carry the same attribute.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicActivePowerCodes3SecAggregationBase(CodesAttribute Att)
        { 
            // The set is created per call, so a caller may add to it or union into it without
            // affecting later calls. Membership follows ParameterCode equality: if two constructed
            // codes compare equal, Add keeps only the first and the set ends up with fewer than
            // seven entries.
            HashSet<ParameterCode> Codes = new HashSet<ParameterCode>();

            //#First Harmonic Cycle Based
            BinaryBasedBasicCodesType BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V1I1;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code1 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_3SECAGGREGATION_L1_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            // The local BinaryBasedBasicCodeType is reused for every entry and is reassigned
            // before each constructor call. If a reassignment were moved below its constructor,
            // that entry would take the previous basic type. For example, L2 would be paired with
            // V1I1.
            Codes.Add(Code1);

            //Second Harmonic Cycle Based
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V2I2;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code2 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_3SECAGGREGATION_L2_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            // The digits in the basic type name follow the phase: L2 takes V2I2, just as L1 took
            // V1I1.
            Codes.Add(Code2);

            //Third Harmonic Cycle Based
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V3I3;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code3 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_3SECAGGREGATION_L3_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att, 
                CodesQuantityUnit.Watt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            // At this point the set holds the three single-line phases. The neutral entry and the
            // three line-to-line pairs follow.
            Codes.Add(Code3);

            // Neutral entry: VNIN is paired with CodesPhase.LN.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.VNIN;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code4 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_3SECAGGREGATION_LN_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            // After this Add the set holds four entries: L1, L2, L3 and LN.
            Codes.Add(Code4);

            // The line-to-line pairs start here and follow the cyclic order 1-2, 2-3, 3-1: V12I12
            // with L12, then V23I23 with L23, then V31I31 with L31.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V12I12;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code5 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_3SECAGGREGATION_L12_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att, 
                CodesQuantityUnit.Watt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code5);

            // The pair 2-3 uses V23I23 with L23.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V23I23;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code6 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_3SECAGGREGATION_L23_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att, 
                CodesQuantityUnit.Watt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code6);

            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V31I31;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code7 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_3SECAGGREGATION_L31_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att, 
                CodesQuantityUnit.Watt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.ThreeSeconds, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code7);

            // If all seven codes are distinct under ParameterCode equality, the returned set has a
            // Count of 7.
            return Codes;
        }
        /// <summary>
        /// Builds the same seven phase entries as the three-second builder. The only differences
        /// are the _10MINAGGREGATION_ code constants and CodesAggregationType.TenMinutes.
        /// Computation stays BinaryClassABasedHarmonic and the unit stays Watt, so the two
        /// intervals report the same phases side by side. If the phase list changes in one builder,
        /// the other has to change too, or the intervals stop lining up.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicActivePowerCodes10MinAggregationBase(CodesAttribute Att)
        {
            // A new set is created on every call, as in the three-second builder, so the two
            // results never share an instance.
            HashSet<ParameterCode> Codes = new HashSet<ParameterCode>();

            //#First Harmonic Cycle Based
            BinaryBasedBasicCodesType BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V1I1;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code1 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_10MINAGGREGATION_L1_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            // L1 is paired with V1I1 and TenMinutes. This is the first of seven entries that
            // differ from their three-second counterparts only in the constant and the aggregation
            // type.
            Codes.Add(Code1);

            //Second Harmonic Cycle Based
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V2I2;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code2 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_10MINAGGREGATION_L2_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            // The basic type is reassigned to V2I2 before the L2 code is built, so each entry gets
            // the basic type meant for it.
            Codes.Add(Code2);

            //Third Harmonic Cycle Based
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V3I3;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code3 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_10MINAGGREGATION_L3_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            // The three single-line phases are now in the set.
            Codes.Add(Code3);

            // The neutral entry pairs VNIN with LN and uses ten-minute aggregation.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.VNIN;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code4 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_10MINAGGREGATION_LN_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code4);

            // The line-to-line pairs follow in the same cyclic order 12, 23, 31 as in the
            // three-second builder.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V12I12;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code5 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_10MINAGGREGATION_L12_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code5);

            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V23I23;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code6 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_10MINAGGREGATION_L23_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code6);

            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V31I31;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code7 = new SingleHarmonicCode(HARMONIC_ACTIVEPOWER_10MINAGGREGATION_L31_CLASSA, CodesGroup.ActivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.Watt, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.TenMinutes, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code7);

            // The caller receives the set it owns; nothing else keeps a reference to it.
            return Codes;
        }
        /// <summary>
        /// Collects active-power harmonic codes according to the boolean flags. The result is built
        /// by union, so codes that several sources return appear only once.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicActivePowerCodesAll(CodesAttribute Att, 
            bool IsCycleBaseHarmonicNeeded, bool IsClassANeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            // The set starts empty, so when IsCycleBaseHarmonicNeeded is false the caller receives
            // an empty set rather than null.
            HashSet<ParameterCode> Codes = new HashSet<ParameterCode>();

            if (IsCycleBaseHarmonicNeeded == true)
            {
                // UnionWith adds every element of the returned set that is not already present,
                // using the HashSet's equality comparer. Unioning the same codes a second time
                // leaves Count unchanged.
                Codes.UnionWith(GetHarmonicActivePowerCodesCycleBase(Att));
            }

            // The returned set holds exactly the codes merged above.
            return Codes;
        }

        #endregion

        #region Reactive Power

        /// <summary>
        /// Returns seven reactive-power harmonic codes using BinaryCycleBasedHarmonic computation
        /// and Base aggregation, measured in VAr with arithmetic averaging. Unlike the active-power
        /// builders in this file, the constants carry no aggregation or CLASSA suffix, for example
        /// HARMONIC_REACTIVEPOWER_L1.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicReactivePowerCodesCycleBase(CodesAttribute Att)
        {
            // A new set is created on every call. Equal codes collapse into one entry, exactly as
            // in the active-power builders.
            HashSet<ParameterCode> Codes = new HashSet<ParameterCode>();

            //#First Harmonic Cycle Based
            BinaryBasedBasicCodesType BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V1I1;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code1 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L1, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryCycleBasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            // CodesGroup.ReactivePowerHarmonic is a different group value from the one used by the
            // active-power codes, even though the phase and basic-type pairings are the same.
            Codes.Add(Code1);

            //Second Harmonic Cycle Based
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V2I2;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code2 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L2, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryCycleBasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            // The basic type is reassigned to V2I2 before building the L2 code. Leaving out the
            // reassignment would reuse V1I1.
            Codes.Add(Code2);

            //Third Harmonic Cycle Based
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V3I3;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code3 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L3, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryCycleBasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            // The three single-line phases are now present.
            Codes.Add(Code3);

            // The neutral entry pairs VNIN with LN.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.VNIN;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code4 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_LN, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryCycleBasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code4);

            // The line-to-line pairs in VAr start here, in the order 12, 23, 31.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V12I12;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code5 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L12, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryCycleBasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code5);

            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V23I23;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code6 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L23, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryCycleBasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code6);

            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V31I31;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code7 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L31, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryCycleBasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.Base, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code7);

            // With seven distinct codes, Count is 7.
            return Codes;
        }
        /// <summary>
        /// The Class A counterpart of the cycle-based reactive builder. It keeps the same phases,
        /// unit, group and averaging, but uses BinaryClassABasedHarmonic computation,
        /// CodesAggregationType.BaseClassA and the _CLASSA constants. Att is shared by all seven
        /// entries, just as in the other builders.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicReactivePowerCodesClassABase(CodesAttribute Att)
        {
            // A new set is created on every call, so the Class A codes never share a set with the
            // cycle-based reactive codes.
            HashSet<ParameterCode> Codes = new HashSet<ParameterCode>();

            //#First Harmonic Cycle Based
            BinaryBasedBasicCodesType BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V1I1;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code1 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L1_CLASSA, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            // L1 is paired with V1I1 under BaseClassA aggregation. The existing entry comments say
            // cycle based, but the computation type passed here is BinaryClassABasedHarmonic.
            Codes.Add(Code1);

            //Second Harmonic Cycle Based
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V2I2;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code2 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L2_CLASSA, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            // Reassigning to V2I2 before this constructor keeps the L2 entry on its own basic
            // type.
            Codes.Add(Code2);

            //Third Harmonic Cycle Based
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V3I3;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code3 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L3_CLASSA, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            // After this Add the three single-line Class A phases are present.
            Codes.Add(Code3);

            // The neutral entry pairs VNIN with LN, matching the other builders.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.VNIN;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code4 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_LN_CLASSA, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code4);

            // The line-to-line pairs start here, with the same cyclic ordering as every other
            // builder in this file.
            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V12I12;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code5 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L12_CLASSA, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code5);

            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V23I23;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code6 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L23_CLASSA, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            Codes.Add(Code6);

            BinaryBasedBasicCodeType = BinaryBasedBasicCodesType.V31I31;
            //Single Harmonic Code Definition
            SingleHarmonicCode Code7 = new SingleHarmonicCode(HARMONIC_REACTIVEPOWER_L31_CLASSA, CodesGroup.ReactivePowerHarmonic, BinaryBasedBasicCodeType, Att,
                CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryClassABasedHarmonic, CodesVoltageCurrentType.VoltageAndCurrent, CodesAggregationType.BaseClassA, -1, AvgCalculationType.Arithmetic);
            // This is the seventh and last Class A reactive entry: V31I31 with L31.
            Codes.Add(Code7);

            // The caller receives a new set of up to seven codes. Fewer appear only if some of
            // them compare equal.
            return Codes;
        }

        #endregion
    }
}
