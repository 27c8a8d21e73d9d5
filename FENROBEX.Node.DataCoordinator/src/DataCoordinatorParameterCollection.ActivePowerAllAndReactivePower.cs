/*
 * Builds sets of ParameterCode descriptors for active and reactive power. Each builder returns one
 * code per measurement channel: phases L1, L2, L3, neutral LN, pairs L12, L23, L31 and a total.
 * GetActivePowerCodesAll merges per-kind builders into one set, chosen by its boolean flags. Every
 * call creates a fresh set, and the same CodesAttribute is passed unchanged into each code, so no
 * state is shared between calls and the call order does not matter.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region Active Power Harmonics
        /// <summary>
        /// Returns eight ten-minute Class A active power codes, all computed with
        /// CodeHarmonicsInCalculation.All and arithmetic averaging in watts. GetActivePowerCodesAll
        /// adds them only when IsClassANeeded, IsClassAPowerHarmonicsNeeded and
        /// Is10MinAggregationNeeded are all true.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerHarmonicsCodes10MinBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> Ret = new HashSet<ParameterCode>();
            // Type and OutputCode are reused for every channel. Each new code is added to Ret
            // before either variable is reassigned, so every entry keeps its own Type and phase.
            BinaryBasedBasicCodesType Type = BinaryBasedBasicCodesType.V1I1;
            // Each code pairs a BinaryBasedBasicCodesType with the CodesPhase of the same channel,
            // here V1I1 with L1. When a block is copied for another channel, the type, the phase
            // and the name suffix must all change together, or a code will name one channel and
            // describe another.
            ParameterCode OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L1_CLASSA", CodesGroup.ActivePower, Type, Att, CodesQuantityUnit.Watt, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V2I2;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L2_CLASSA", CodesGroup.ActivePower, Type, Att, CodesQuantityUnit.Watt, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V3I3;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L3_CLASSA", CodesGroup.ActivePower, Type, Att, CodesQuantityUnit.Watt, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            // The neutral entry pairs the VNIN voltage-current type with CodesPhase.LN.
            Type = BinaryBasedBasicCodesType.VNIN;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_LN_CLASSA", CodesGroup.ActivePower, Type, Att, CodesQuantityUnit.Watt, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V12I12;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L12_CLASSA", CodesGroup.ActivePower, Type, Att, CodesQuantityUnit.Watt, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V23I23;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L23_CLASSA", CodesGroup.ActivePower, Type, Att, CodesQuantityUnit.Watt, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V31I31;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L31_CLASSA", CodesGroup.ActivePower, Type, Att, CodesQuantityUnit.Watt, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            // The total uses CodesPhase.L123TopologyDependent, unlike the seven fixed phases
            // above, together with the V123I123 type.
            Type = BinaryBasedBasicCodesType.V123I123;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_TOTAL_CLASSA", CodesGroup.ActivePower, Type, Att, CodesQuantityUnit.Watt, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);
            // The set always holds eight entries unless ParameterCode equality treats two of these
            // codes as equal, in which case the duplicate Add is ignored.
            return Ret;
        }
        #endregion Active Power Harmonics
        #region Active Power
        /// <summary>
        /// Assembles the active power codes a caller asked for from ten flags. The two outer flags,
        /// IsCycleNeeded and IsClassANeeded, gate whole groups: an inner flag has no effect while
        /// its outer flag is false. Each builder's result is merged with UnionWith, so a code that
        /// two builders both return appears once. If no branch fires, an empty set is returned
        /// rather than null.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded, bool IsCycleByCyclePowerNeeded, bool IsCycleByCyclePowerHarmonicsNeeded, bool IsCycleByCyclePowerFundamentalNeeded, bool IsClassAPowerNeeded, bool IsClassAPowerHarmonicsNeeded, bool IsClassAPowerFundamentalNeeded)
        {
            HashSet<ParameterCode> Ret = new HashSet<ParameterCode>();
            // Cycle-by-cycle codes come in three independent kinds: plain power, fundamental and
            // harmonics. Any combination may be added, and the cycle group has no 3-second or
            // 10-minute step.
            if (IsCycleNeeded)
            {
                if (IsCycleByCyclePowerNeeded)
                {
                    Ret.UnionWith(GetActivePowerCodesCycleBase(Att));
                }
                if (IsCycleByCyclePowerFundamentalNeeded)
                {
                    Ret.UnionWith(GetActivePowerFundamentalCodesCycleBase(Att));
                }
                if (IsCycleByCyclePowerHarmonicsNeeded)
                {
                    Ret.UnionWith(GetActivePowerHarmonicsCodesCycleBase(Att));
                }
            }
            // Class A codes also come in three kinds. Each kind first adds its base Class A codes,
            // then its own 3-second and 10-minute aggregations. For example, IsClassANeeded,
            // IsClassAPowerNeeded and Is10MinAggregationNeeded true with all else false yields the
            // Class A base set plus the 10-minute set, with no harmonics or fundamental codes.
            if (IsClassANeeded)
            {
                if (IsClassAPowerNeeded)
                {
                    Ret.UnionWith(GetActivePowerCodesClassABase(Att));
                    // Is3SecAggregationNeeded and Is10MinAggregationNeeded apply separately inside
                    // each enabled kind. Setting either one alone adds nothing unless at least one
                    // Class A kind flag is also true.
                    if (Is3SecAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerCodes3SecAggregationBase(Att));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerCodes10MinBase(Att));
                    }
                }
                // The fundamental kind follows the same base-then-aggregation order as plain
                // power. Because UnionWith fills a set, the order of these calls does not change
                // the result's contents.
                if (IsClassAPowerFundamentalNeeded)
                {
                    Ret.UnionWith(GetActivePowerFundamentalCodesClassABase(Att));
                    if (Is3SecAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerFundamentalCodes3SecAggregationBase(Att));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerFundamentalCodes10MinBase(Att));
                    }
                }
                // This harmonics branch is the only caller here of
                // GetActivePowerHarmonicsCodes10MinBase, reached when Is10MinAggregationNeeded is
                // true.
                if (IsClassAPowerHarmonicsNeeded)
                {
                    Ret.UnionWith(GetActivePowerHarmonicsCodesClassABase(Att));
                    if (Is3SecAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerHarmonicsCodes3SecAggregationBase(Att));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerHarmonicsCodes10MinBase(Att));
                    }
                }
            }
            // The returned set belongs to the caller. It is built anew on every call and not
            // cached, so changing it cannot affect later calls.
            return Ret;
        }
        #endregion Active Power
        #region Reactive Power
        /// <summary>
        /// Returns eight reactive power codes in VAr, computed per cycle (BinaryCycleBased) with
        /// CodesAggregationType.Base, one for each channel in the same order as the active power
        /// builders.
        /// </summary>
        private static HashSet<ParameterCode> GetReactivePowerCodesCycleBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> Ret = new HashSet<ParameterCode>();
            // The V1I1/L1 pairing opens the same eight-step sequence used by every builder here,
            // ending with V123I123 and the topology-dependent total.
            BinaryBasedBasicCodesType Type = BinaryBasedBasicCodesType.V1I1;
            ParameterCode OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L1", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V2I2;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L2", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V3I3;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L3", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.VNIN;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_LN", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V12I12;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L12", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V23I23;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L23", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V31I31;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L31", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            // The total again uses L123TopologyDependent, so its value depends on how the channels
            // are wired rather than on a single phase.
            Type = BinaryBasedBasicCodesType.V123I123;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_TOTAL", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);
            return Ret;
        }
        /// <summary>
        /// Returns the Class A versions of the eight reactive power codes. They differ from the
        /// cycle set only in the name suffix, the computation type BinaryClassABased and the
        /// aggregation type BaseClassA.
        /// </summary>
        private static HashSet<ParameterCode> GetReactivePowerCodesClassABase(CodesAttribute Att)
        {
            HashSet<ParameterCode> Ret = new HashSet<ParameterCode>();
            BinaryBasedBasicCodesType Type = BinaryBasedBasicCodesType.V1I1;
            // Computation type and aggregation type change together in this set. A copied entry
            // that sets only one of the two would mix cycle and Class A settings in one code.
            ParameterCode OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L1_CLASSA", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V2I2;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L2_CLASSA", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V3I3;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L3_CLASSA", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.VNIN;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_LN_CLASSA", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V12I12;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L12_CLASSA", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V23I23;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L23_CLASSA", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V31I31;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L31_CLASSA", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.V123I123;
            // The returned set normally holds eight codes. Callers that combine it with the cycle
            // set keep both groups, since their names, computation types and aggregation types
            // differ.
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_TOTAL_CLASSA", CodesGroup.ReactivePower, Type, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.Arithmetic);
            Ret.Add(OutputCode);
            return Ret;
        }
        #endregion Reactive Power
    }
}
