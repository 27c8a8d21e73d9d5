using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {
        #region Active Power Harmonics
        /// <summary>
        /// Returns eight codes: L1, L2, L3, LN, the line pairs L12, L23 and L31, and a total. Every
        /// code is Class A, in kW, averaged (CodesAggregationType.Avg) and computed with harmonics.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerHarmonicsCodes10MinBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> Ret = new HashSet<ParameterCode>();
            // Type and OutputCode are reused for each entry. Each block must assign its own Type
            // before constructing its code, or it inherits the previous phase's source type.
            BinaryBasedBasicCodesType Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L1;
            ParameterCode OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L1_CLASSA", CodesGroup.ActivePowerHarmonicsLinearized, Type, Att, CodesQuantityUnit.KW, CodesPhase.L1, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.UseHarmonics, CodesAggregationType.Avg, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L2;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L2_CLASSA", CodesGroup.ActivePowerHarmonicsLinearized, Type, Att, CodesQuantityUnit.KW, CodesPhase.L2, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.UseHarmonics, CodesAggregationType.Avg, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L3;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L3_CLASSA", CodesGroup.ActivePowerHarmonicsLinearized, Type, Att, CodesQuantityUnit.KW, CodesPhase.L3, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.UseHarmonics, CodesAggregationType.Avg, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_LN;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_LN_CLASSA", CodesGroup.ActivePowerHarmonicsLinearized, Type, Att, CodesQuantityUnit.KW, CodesPhase.LN, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.UseHarmonics, CodesAggregationType.Avg, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L12;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L12_CLASSA", CodesGroup.ActivePowerHarmonicsLinearized, Type, Att, CodesQuantityUnit.KW, CodesPhase.L12, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.UseHarmonics, CodesAggregationType.Avg, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L23;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L23_CLASSA", CodesGroup.ActivePowerHarmonicsLinearized, Type, Att, CodesQuantityUnit.KW, CodesPhase.L23, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.UseHarmonics, CodesAggregationType.Avg, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L31;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_L31_CLASSA", CodesGroup.ActivePowerHarmonicsLinearized, Type, Att, CodesQuantityUnit.KW, CodesPhase.L31, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.UseHarmonics, CodesAggregationType.Avg, AvgCalculationType.None);
            Ret.Add(OutputCode);

            // The total uses CodesPhase.ALL, while its name ends in TOTAL. Lookups by phase must
            // use ALL, not a separate total value.
            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_Total;
            OutputCode = new VoltageCurrentCode("ACTIVEPOWER_10MINAGGREGATION_TOTAL_CLASSA", CodesGroup.ActivePowerHarmonicsLinearized, Type, Att, CodesQuantityUnit.KW, CodesPhase.ALL, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.UseHarmonics, CodesAggregationType.Avg, AvgCalculationType.None);
            Ret.Add(OutputCode);
            // A new set is built on every call, so callers may union into or change the result
            // without affecting later calls.
            return Ret;
        }
        #endregion Active Power Harmonics
        #region Active Power
        /// <summary>
        /// Builds the active power code set from the requested flags. IsCycleNeeded and
        /// IsClassANeeded gate whole groups: when one is false, every flag inside that group is
        /// ignored. When all flags are false, an empty set is returned.
        /// </summary>
        private static HashSet<ParameterCode> GetActivePowerCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded, bool IsCycleByCyclePowerNeeded, bool IsCycleByCyclePowerHarmonicsNeeded, bool IsCycleByCyclePowerFundamentalNeeded, bool IsClassAPowerNeeded, bool IsClassAPowerHarmonicsNeeded, bool IsClassAPowerFundamentalNeeded)
        {
            HashSet<ParameterCode> Ret = new HashSet<ParameterCode>();
            // The three per-cycle families are independent. Any mix of them can be requested, and
            // none of them has an aggregated variant here.
            if (IsCycleNeeded)
            {
                if (IsCycleByCyclePowerNeeded)
                {
                    // UnionWith keeps set semantics, so a code returned by more than one builder
                    // appears once in the result.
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
            // Each Class A family contributes its base codes first. The 3-second and 10-minute
            // flags only add codes inside a family whose own flag is set. For example,
            // IsClassAPowerNeeded true with IsClassAPowerFundamentalNeeded false and
            // Is10MinAggregationNeeded true gives the plain Class A and plain 10-minute codes, but
            // no fundamental codes at all.
            if (IsClassANeeded)
            {
                if (IsClassAPowerNeeded)
                {
                    Ret.UnionWith(GetActivePowerCodesClassABase(Att));
                    // Is3SecAggregationNeeded and Is10MinAggregationNeeded are shared by all three
                    // Class A families. They cannot be turned on for one family and off for
                    // another.
                    if (Is3SecAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerCodes3SecAggregationBase(Att));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerCodes10MinBase(Att));
                    }
                }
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
                if (IsClassAPowerHarmonicsNeeded)
                {
                    Ret.UnionWith(GetActivePowerHarmonicsCodesClassABase(Att));
                    if (Is3SecAggregationNeeded)
                    {
                        Ret.UnionWith(GetActivePowerHarmonicsCodes3SecAggregationBase(Att));
                    }
                    if (Is10MinAggregationNeeded)
                    {
                        // This is the only 10-minute builder in this part of the class. It yields
                        // eight averaged Class A codes that include harmonics.
                        Ret.UnionWith(GetActivePowerHarmonicsCodes10MinBase(Att));
                    }
                }
            }
            return Ret;
        }
        #endregion Active Power
        #region Reactive Power
        /// <summary>
        /// Per-cycle reactive power codes, in kvar, for the same eight phase positions as the
        /// active power builders. They use Normal computation, no aggregation and exclude
        /// harmonics.
        /// </summary>
        private static HashSet<ParameterCode> GetReactivePowerCodesCycleBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> Ret = new HashSet<ParameterCode>();
            // Each code's source type is the fundamental reactive power type of the same phase, so
            // the phase argument and the source type must be changed together.
            BinaryBasedBasicCodesType Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L1;
            ParameterCode OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L1", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L1, CodesComputationType.Normal, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.None, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L2;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L2", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L2, CodesComputationType.Normal, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.None, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L3;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L3", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L3, CodesComputationType.Normal, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.None, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_LN;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_LN", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.LN, CodesComputationType.Normal, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.None, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L12;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L12", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L12, CodesComputationType.Normal, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.None, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L23;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L23", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L23, CodesComputationType.Normal, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.None, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L31;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L31", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L31, CodesComputationType.Normal, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.None, AvgCalculationType.None);
            Ret.Add(OutputCode);

            // As with the active power total, the total entry is tagged CodesPhase.ALL.
            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_Total;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_TOTAL", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.ALL, CodesComputationType.Normal, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.None, AvgCalculationType.None);
            Ret.Add(OutputCode);
            return Ret;
        }
        /// <summary>
        /// Class A counterpart of the per-cycle reactive codes. It differs only in the _CLASSA name
        /// suffix and in using ClassA for both the computation type and the aggregation type.
        /// Units, source types and harmonics exclusion are identical.
        /// </summary>
        private static HashSet<ParameterCode> GetReactivePowerCodesClassABase(CodesAttribute Att)
        {
            HashSet<ParameterCode> Ret = new HashSet<ParameterCode>();
            BinaryBasedBasicCodesType Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L1;
            // Unlike the 10-minute active power codes, which use Avg, these carry
            // CodesAggregationType.ClassA. That value marks the Class A interval rather than an
            // averaged result.
            ParameterCode OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L1_CLASSA", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L1, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.ClassA, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L2;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L2_CLASSA", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L2, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.ClassA, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L3;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L3_CLASSA", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L3, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.ClassA, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_LN;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_LN_CLASSA", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.LN, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.ClassA, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L12;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L12_CLASSA", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L12, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.ClassA, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L23;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L23_CLASSA", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L23, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.ClassA, AvgCalculationType.None);
            Ret.Add(OutputCode);

            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_L31;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_L31_CLASSA", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.L31, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.ClassA, AvgCalculationType.None);
            Ret.Add(OutputCode);

            // Keep the eight entries here in step with GetReactivePowerCodesCycleBase. Each
            // per-cycle name has exactly one _CLASSA partner.
            Type = BinaryBasedBasicCodesType.ST_Cycle_ReactivePowerFund_Total;
            OutputCode = new VoltageCurrentCode("REACTIVEPOWER_TOTAL_CLASSA", CodesGroup.Reactivepower, Type, Att, CodesQuantityUnit.Kvar, CodesPhase.ALL, CodesComputationType.ClassA, CodesVoltageCurrentType.L, CodeHarmonicsInCalculation.DoNotUseHarmonics, CodesAggregationType.ClassA, AvgCalculationType.None);
            Ret.Add(OutputCode);
            // The returned set always holds eight codes, whatever Att is, because every entry has
            // a distinct name.
            return Ret;
        }
        #endregion Reactive Power
    }
}
