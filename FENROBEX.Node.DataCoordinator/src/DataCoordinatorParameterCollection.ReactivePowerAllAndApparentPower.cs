/*
 * Assembles HashSets of ParameterCode entries for reactive and apparent power on each phase, each
 * phase pair, the neutral and the total. Every entry is a VoltageCurrentCode built from a name,
 * group, binary voltage/current base code, the caller's CodesAttribute, unit, phase, computation
 * type, harmonic setting, aggregation type and averaging type. Each builder returns a fresh set,
 * so the builders share no state and can run in any order. GetReactivePowerCodesAll checks its
 * flags and merges the chosen builders' sets with UnionWith into one result. Att is passed
 * unchanged into every code created.
 */
using System.Collections.Generic;
using FENROBEX.Node.DAL;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
     
        /// <summary>
        /// Builds the ten-minute, Class A reactive power codes: eight VoltageCurrentCode entries in
        /// VAr, each computed BinaryClassABased with CodeHarmonicsInCalculation.All, aggregated
        /// over TenMinutes and averaged arithmetically rather than by RMS. GetReactivePowerCodesAll
        /// reaches it only when class A, class A harmonics and ten-minute aggregation are all
        /// requested.
        /// </summary>
        private static HashSet<ParameterCode> GetReactivePowerHarmonicsCodes10MinBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> ParameterCodeHashSet = new HashSet<ParameterCode>();
            // The constructor on the next statement reads BaseCode, and BaseCode is reassigned
            // before each Add, so each assignment must stay directly above its entry. Moving an
            // Add without its assignment would pair, for example, the L2 name with the V1I1
            // channels.
            BinaryBasedBasicCodesType BaseCode = BinaryBasedBasicCodesType.V1I1;
            // Phase L1 is paired with the V1I1 base code, and the next six entries follow the same
            // pattern for L2, L3, the neutral and the three phase pairs.
            ParameterCodeHashSet.Add(new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L1_CLASSA", CodesGroup.ReactivePower,
                BaseCode, Att, CodesQuantityUnit.VAr, CodesPhase.L1, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));
            BaseCode = BinaryBasedBasicCodesType.V2I2;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L2_CLASSA", CodesGroup.ReactivePower,
                BaseCode, Att, CodesQuantityUnit.VAr, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent, 
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));
            BaseCode = BinaryBasedBasicCodesType.V3I3;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L3_CLASSA", CodesGroup.ReactivePower,
                BaseCode, Att, CodesQuantityUnit.VAr, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));
            // The neutral entry uses VNIN together with CodesPhase.LN.
            BaseCode = BinaryBasedBasicCodesType.VNIN;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_LN_CLASSA", CodesGroup.ReactivePower,
                BaseCode, Att, CodesQuantityUnit.VAr, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));
            // Phase-to-phase entries pair a combined base code, such as V12I12, with the matching
            // pair phase, such as L12.
            BaseCode = BinaryBasedBasicCodesType.V12I12;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L12_CLASSA", CodesGroup.ReactivePower,
                BaseCode, Att, CodesQuantityUnit.VAr, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));
            BaseCode = BinaryBasedBasicCodesType.V23I23;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L23_CLASSA", CodesGroup.ReactivePower,
                BaseCode, Att, CodesQuantityUnit.VAr, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));
            BaseCode = BinaryBasedBasicCodesType.V31I31;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_L31_CLASSA", CodesGroup.ReactivePower,
                BaseCode, Att, CodesQuantityUnit.VAr, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));
            // The total entry pairs V123I123 with CodesPhase.L123TopologyDependent rather than
            // with a fixed single phase or phase pair.
            BaseCode = BinaryBasedBasicCodesType.V123I123;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("REACTIVEPOWER_10MINAGGREGATION_TOTAL_CLASSA", CodesGroup.ReactivePower,
                BaseCode, Att, CodesQuantityUnit.VAr, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.Arithmetic));
            // A new set is created on each call, so callers may add to it or union it without
            // changing what later calls return.
            return ParameterCodeHashSet;
        }

        /// <summary>
        /// Returns the union of the reactive power code sets chosen by the flags, and every flag
        /// defaults to true, so a call with only Att asks for every category. The flags are nested:
        /// the cycle flags are read only when IsCycleNeeded is true, and the class A flags only
        /// when IsClassANeeded is true. Is3SecAggregationNeeded and Is10MinAggregationNeeded are
        /// read only inside the class A branches. For example, passing IsClassANeeded false with
        /// Is10MinAggregationNeeded true yields no ten-minute codes.
        /// </summary>
        private static HashSet<ParameterCode> GetReactivePowerCodesAll(CodesAttribute Att, 
            bool IsCycleNeeded = true, 
            bool IsClassANeeded = true,
            bool Is3SecAggregationNeeded = true,
            bool Is10MinAggregationNeeded = true,
            bool IsCycleByCyclePowerNeeded = true,
            bool IsCycleByCyclePowerHarmonicsNeeded = true, 
            bool IsCycleByCyclePowerFundamentalNeeded = true,
            bool IsClassAPowerNeeded = true,
            bool IsClassAPowerHarmonicsNeeded = true,
            bool IsClassAPowerFundamentalNeeded = true)
        {
            // The set starts empty, so an empty set is returned when IsCycleNeeded and
            // IsClassANeeded are both false or when every inner flag is false.
            HashSet<ParameterCode> ParameterCodeHashSet = new HashSet<ParameterCode>();
            // The three cycle-by-cycle builders are independent, so each inner flag adds its own
            // set regardless of the others.
            if (IsCycleNeeded)
            {
                // Cycle by Cycle
                if (IsCycleByCyclePowerNeeded)
                {
                    // Reactive Power Codes Cycle By Cycle Base (not in the standard but for PQ Analyzer)
                    ParameterCodeHashSet.UnionWith(GetReactivePowerCodesCycleBase(Att));
                }
                if (IsCycleByCyclePowerFundamentalNeeded)
                {
                    // Reactive Power Fundamental Codes Cycle By Cycle Base (not in the standard but for PQ Analyzer)
                    ParameterCodeHashSet.UnionWith(GetReactivePowerFundamentalCodesCycleBase(Att));
                }
                if (IsCycleByCyclePowerHarmonicsNeeded)
                {
                    // Reactive Power Harmonic Codes Cycle By Cycle Base (not in the standard but for PQ Analyzer)
                    ParameterCodeHashSet.UnionWith(GetReactivePowerHarmonicsCodesCycleBase(Att));
                }
            }
            // Under class A, each of the three categories (plain, fundamental, harmonics) adds its
            // base set first and then, if requested, its 3-second and 10-minute sets.
            if (IsClassANeeded)
            {
                // IsClassAPowerNeeded also gates the plain reactive power 3-second and 10-minute
                // sets, so turning it off removes them even when the aggregation flags are true.
                if (IsClassAPowerNeeded)
                {
                    // Reactive Power Codes Class A Base
                    ParameterCodeHashSet.UnionWith(GetReactivePowerCodesClassABase(Att));
                    // E) 3 seconds aggregation parameters.  
                    if (Is3SecAggregationNeeded)
                    {
                        // UnionWith adds only entries not already present by ParameterCode
                        // equality, so a code produced by more than one builder appears once.
                        ParameterCodeHashSet.UnionWith(GetReactivePowerCodes3SecAggregationBase(Att));
                    }
                    // F) 10 minutes aggregation parameters
                    if (Is10MinAggregationNeeded)
                    {
                        ParameterCodeHashSet.UnionWith(GetReactivePowerCodes10MinBase(Att));
                    }
                }

                // 1) Not specified in Standard
                if (IsClassAPowerFundamentalNeeded)
                {
                    // Reactive Power Fundamental Codes ClassA Base
                    ParameterCodeHashSet.UnionWith(GetReactivePowerFundamentalCodesClassABase(Att));
                    // E) 3 seconds aggregation parameters.  
                    if (Is3SecAggregationNeeded)
                    {
                        // The two aggregation flags are shared by all three class A categories, so
                        // 3-second codes cannot be requested for one category while being left out
                        // for another.
                        ParameterCodeHashSet.UnionWith(GetReactivePowerFundamentalCodes3SecAggregationBase(Att));
                    }
                    // F) 10 minutes aggregation parameters
                    if (Is10MinAggregationNeeded)
                    {
                        ParameterCodeHashSet.UnionWith(GetReactivePowerFundamentalCodes10MinBase(Att));
                    }
                }
                // This branch is the only path in this file that adds the codes from
                // GetReactivePowerHarmonicsCodes10MinBase.
                if (IsClassAPowerHarmonicsNeeded)
                {
                    // Reactive Power Harmonic Codes ClassA Base
                    ParameterCodeHashSet.UnionWith(GetReactivePowerHarmonicsCodesClassABase(Att));
                    // E) 3 seconds aggregation parameters.  
                    if (Is3SecAggregationNeeded)
                    {
                        ParameterCodeHashSet.UnionWith(GetReactivePowerHarmonicsCodes3SecAggregationBase(Att));
                    }
                    // F) 10 minutes aggregation parameters
                    if (Is10MinAggregationNeeded)
                    {
                        // Reached only when IsClassANeeded, IsClassAPowerHarmonicsNeeded and
                        // Is10MinAggregationNeeded are all true.
                        ParameterCodeHashSet.UnionWith(GetReactivePowerHarmonicsCodes10MinBase(Att));
                    }
                }
            }
            return ParameterCodeHashSet;
        }

        /// <summary>
        /// Builds the cycle-by-cycle apparent power codes: eight VoltageCurrentCode entries in VA,
        /// computed BinaryCycleBased with CodeHarmonicsInCalculation.All, using aggregation type
        /// Base and RMS averaging. Unlike the ten-minute reactive codes above, these use RMS
        /// averaging.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerCodesCycleBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> ParameterCodeHashSet = new HashSet<ParameterCode>();

            // The reactive builder's BaseCode rule applies here too: each assignment must stay
            // directly before the Add that uses it.
            BinaryBasedBasicCodesType BaseCode = BinaryBasedBasicCodesType.V1I1;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L1", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V2I2;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L2", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V3I3;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L3", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.VNIN;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_LN", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V12I12;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L12", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V23I23;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L23", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V31I31;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L31", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V123I123;
            // Like the reactive total, the apparent power total pairs V123I123 with
            // L123TopologyDependent.
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_TOTAL", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS));
            return ParameterCodeHashSet;
        }

        /// <summary>
        /// Builds the class A counterparts of the cycle-based apparent power codes. They use the
        /// same base codes, phases, unit and RMS averaging, but with BinaryClassABased computation,
        /// aggregation type BaseClassA and names ending in _CLASSA.
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerCodesClassABase(CodesAttribute Att)
        {
            HashSet<ParameterCode> ParameterCodeHashSet = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType BaseCode = BinaryBasedBasicCodesType.V1I1;
            // As in the cycle-based builder, the phase in each entry must match the base code
            // assigned just before it, e.g. L1 with V1I1.
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L1_CLASSA", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L1, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.VoltageAndCurrent, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V2I2;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L2_CLASSA", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L2, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V3I3;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L3_CLASSA", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L3, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.VNIN;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_LN_CLASSA", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.LN, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V12I12;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L12_CLASSA", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L12, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V23I23;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L23_CLASSA", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L23, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V31I31;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_L31_CLASSA", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L31, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));
            BaseCode = BinaryBasedBasicCodesType.V123I123;
            ParameterCodeHashSet.Add(new VoltageCurrentCode("APPARENTPOWER_TOTAL_CLASSA", CodesGroup.ApparentPower,
                BaseCode, Att, CodesQuantityUnit.VA, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA, AvgCalculationType.RMS));
            // Like the other builders, this returns a fresh set on each call.
            return ParameterCodeHashSet;
        }

    }
}
