/*
 * Builds sets of ParameterCode descriptors for power factor and for negative- and zero-sequence
 * unbalance within the static DataCoordinatorParameterCollection. The builders shown here each
 * create a fixed group of VoltageCurrentCode objects that differ only in name, phase, binary type,
 * voltage/current kind, computation type and aggregation period, and they pass the caller's
 * CodesAttribute through unchanged. GetPowerFactorCodesAll and GetUnbalanceCodesAll read boolean
 * flags and merge the matching builder results into a fresh HashSet with UnionWith, so entries
 * that compare equal are kept only once. No state is shared between calls, and each method shown
 * returns a newly built set.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    /// <summary>
    /// 数据协调器的参数集合
    /// </summary>
    public  static partial class DataCoordinatorParameterCollection
    {
        /// <summary>
        /// 获取10分钟聚合的功率谐波因数代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetPowerHarmonicsFactorCodes10MinBase(CodesAttribute Att)
        {
            // A new set is created on every call, so callers may modify the result without
            // affecting later calls.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            // The binary type variable is reassigned before each code is constructed. It is an
            // enum, so each constructor receives the value current at that moment, and the later
            // reassignments do not alter codes already built.
            BinaryBasedBasicCodesType tmpType = BinaryBasedBasicCodesType.V1I1;
            // All eight codes in this method share group PowerFactor, unit PF, ClassA-based binary
            // computation, combined voltage and current input, all harmonics, ten-minute
            // aggregation and RMS averaging. Only the name, phase and binary type change between
            // them.
            VoltageCurrentCode tmpCodeL1 = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L1_CLASSA",
                CodesGroup.PowerFactor, tmpType, Att, CodesQuantityUnit.PF, CodesPhase.L1,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            // Add returns false if an equal code is already in the set. The return value is
            // ignored because the set only needs to end up containing the code.
            tmpCodes.Add(tmpCodeL1);

            // The phase and the binary type are changed together so that each code pairs L2 with
            // V2I2. A mismatch here would describe one phase while pointing at another phase's
            // binary data.
            tmpType = BinaryBasedBasicCodesType.V2I2;
            VoltageCurrentCode tmpCodeL2 = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L2_CLASSA",
                CodesGroup.PowerFactor, tmpType, Att, CodesQuantityUnit.PF, CodesPhase.L2,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCodeL2);

            tmpType = BinaryBasedBasicCodesType.V3I3;
            VoltageCurrentCode tmpCodeL3 = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L3_CLASSA",
                CodesGroup.PowerFactor, tmpType, Att, CodesQuantityUnit.PF, CodesPhase.L3,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCodeL3);

            // The neutral entry uses VNIN with CodesPhase.LN, following the same pattern as the
            // single phases.
            tmpType = BinaryBasedBasicCodesType.VNIN;
            VoltageCurrentCode tmpCodeLN = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_LN_CLASSA",
                CodesGroup.PowerFactor, tmpType, Att, CodesQuantityUnit.PF, CodesPhase.LN,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCodeLN);

            // The line-to-line entries L12, L23 and L31 pair with V12I12, V23I23 and V31I31 in the
            // same way as the single phases.
            tmpType = BinaryBasedBasicCodesType.V12I12;
            VoltageCurrentCode tmpCodeL12 = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L12_CLASSA",
                CodesGroup.PowerFactor, tmpType, Att, CodesQuantityUnit.PF, CodesPhase.L12,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCodeL12);

            tmpType = BinaryBasedBasicCodesType.V23I23;
            VoltageCurrentCode tmpCodeL23 = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L23_CLASSA",
                CodesGroup.PowerFactor, tmpType, Att, CodesQuantityUnit.PF, CodesPhase.L23,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCodeL23);

            tmpType = BinaryBasedBasicCodesType.V31I31;
            VoltageCurrentCode tmpCodeL31 = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_L31_CLASSA",
                CodesGroup.PowerFactor, tmpType, Att, CodesQuantityUnit.PF, CodesPhase.L31,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCodeL31);

            tmpType = BinaryBasedBasicCodesType.V123I123;
            // The total entry uses V123I123 with CodesPhase.L123TopologyDependent rather than a
            // fixed phase, which leaves the resolution of the total to whatever interprets that
            // phase value.
            VoltageCurrentCode tmpCodeTotal = new VoltageCurrentCode("POWERFACTOR_10MINAGGREGATION_TOTAL_CLASSA",
                CodesGroup.PowerFactor, tmpType, Att, CodesQuantityUnit.PF, CodesPhase.L123TopologyDependent,
                CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.VoltageAndCurrent,
                CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCodeTotal);

            // The result holds eight entries, provided VoltageCurrentCode equality treats codes
            // with different names and phases as distinct.
            return tmpCodes;
        }
        /// <summary>
        /// 获取所有的功率因数代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <param name="IsCycleNeeded">周波是否需要</param>
        /// <param name="IsClassANeeded">ClassA是否需要</param>
        /// <param name="Is3SecAggregationNeeded">3秒聚合是否需要</param>
        /// <param name="Is10MinAggregationNeeded">10分钟聚合是否需要</param>
        /// <param name="IsCycleByCyclePowerNeeded">逐周波功率是否需要</param>
        /// <param name="IsCycleByCyclePowerHarmonicsNeeded">逐周波谐波功率是否需要</param>
        /// <param name="IsCycleByCyclePowerFundamentalNeeded">逐周波基波功率是否需要</param>
        /// <param name="IsClassAPowerNeeded">ClassA功率是否需要</param>
        /// <param name="IsClassAPowerHarmonicsNeeded">ClassA谐波功率是否需要</param>
        /// <param name="IsClassAPowerFundamentalNeeded">ClassA基波功率是否需要</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetPowerFactorCodesAll(CodesAttribute Att,
            bool IsCycleNeeded, bool IsClassANeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded,
            bool IsCycleByCyclePowerNeeded, bool IsCycleByCyclePowerHarmonicsNeeded, bool IsCycleByCyclePowerFundamentalNeeded,
            bool IsClassAPowerNeeded, bool IsClassAPowerHarmonicsNeeded, bool IsClassAPowerFundamentalNeeded)
        {
            // If every flag is false, or if only sub-flags are set without their parent flag, this
            // set is returned empty.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            // IsCycleNeeded gates all three cycle-by-cycle groups. When it is false, the three
            // IsCycleByCycle flags are ignored entirely.
            if (IsCycleNeeded)
            {
                // The three cycle groups are independent and can be combined in any way. UnionWith
                // merges them so that any code shared between groups appears once.
                if (IsCycleByCyclePowerNeeded)
                {
                    tmpCodes.UnionWith(GetPowerFactorCodesCycleBase(Att));
                }
                if (IsCycleByCyclePowerFundamentalNeeded)
                {
                    tmpCodes.UnionWith(GetPowerFactorFundamentalCodesCycleBase(Att));
                }
                if (IsCycleByCyclePowerHarmonicsNeeded)
                {
                    tmpCodes.UnionWith(GetPowerFactorHarmonicsCodesCycleBase(Att));
                }
            }

            // IsClassANeeded gates all ClassA work. The 3-second and 10-minute flags are only
            // consulted inside a power, fundamental or harmonics branch, so they add nothing
            // unless one of those branches is also enabled.
            if (IsClassANeeded)
            {
                // Within each branch, the base ClassA set is always added first, and the
                // aggregation sets are layered on top. For example, with IsClassAPowerNeeded true,
                // Is3SecAggregationNeeded true and Is10MinAggregationNeeded false, the result is
                // the ClassA base set united with the 3-second set.
                if (IsClassAPowerNeeded)//ClassA功率
                {
                    tmpCodes.UnionWith(GetPowerFactorCodesClassABase(Att));
                    // The same aggregation flags are reused by all three branches. Setting
                    // Is3SecAggregationNeeded therefore adds 3-second codes to every ClassA branch
                    // that is enabled, not to just one.
                    if (Is3SecAggregationNeeded)//3秒聚合
                    {
                        tmpCodes.UnionWith(GetPowerFactorCodes3SecAggregationBase(Att));
                    }
                    if (Is10MinAggregationNeeded)//10分钟聚合
                    {
                        tmpCodes.UnionWith(GetPowerFactorCodes10MinBase(Att));
                    }
                }
                // The fundamental branch mirrors the power branch but calls the
                // fundamental-specific builders.
                if (IsClassAPowerFundamentalNeeded)//ClassA基波功率
                {
                    tmpCodes.UnionWith(GetPowerFactorFundamentalCodesClassABase(Att));
                    if (Is3SecAggregationNeeded)//3秒聚合
                    {
                        tmpCodes.UnionWith(GetPowerFactorFundamentalCodes3SecAggregationBase(Att));
                    }
                    if (Is10MinAggregationNeeded)//10分钟聚合
                    {
                        tmpCodes.UnionWith(GetPowerFactorFundamentalCodes10MinBase(Att));
                    }
                }
                // The harmonics branch reaches its 3-second and 10-minute codes through the
                // GetPowerHarmonicsFactor builders. The 10-minute one, shown above, yields the
                // eight phase codes.
                if (IsClassAPowerHarmonicsNeeded)//ClassA谐波功率
                {
                    tmpCodes.UnionWith(GetPowerFactorHarmonicsCodesClassABase(Att));
                    if (Is3SecAggregationNeeded)//3秒聚合
                    {
                        tmpCodes.UnionWith(GetPowerHarmonicsFactorCodes3SecAggregationBase(Att));
                    }
                    if (Is10MinAggregationNeeded)//10分钟聚合
                    {
                        // The codes added here carry the same names as the ten-minute power factor
                        // codes and differ from them in no property passed to the constructor.
                        // Whether they merge with entries from GetPowerFactorCodes10MinBase
                        // depends on VoltageCurrentCode equality.
                        tmpCodes.UnionWith(GetPowerHarmonicsFactorCodes10MinBase(Att));
                    }
                }
            }

            // The returned set is the union of every enabled group, and its iteration order
            // carries no meaning.
            return tmpCodes;
        }

        /// <summary>
        /// 获取周波的不平衡度代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetUnbalanceCycleBase(CodesAttribute Att)
        {
            // This builder takes no current flag, unlike the ClassA variants. The cycle set always
            // contains both a voltage code and a current code.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            // The voltage code uses binary type V123 with Voltage kind. The current code that
            // follows uses I123 with Current kind. Both use unit Percent, Base aggregation and
            // cycle-based computation.
            BinaryBasedBasicCodesType tmpBinaryType = BinaryBasedBasicCodesType.V123;
            VoltageCurrentCode tmpCode = new VoltageCurrentCode("UNBALANCE_VOLTAGE",
                CodesGroup.Negative_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCode);

            // The same local variable is reused for the current code's binary type. This
            // assignment must come before the constructor call that reads it.
            tmpBinaryType = BinaryBasedBasicCodesType.I123;
            VoltageCurrentCode tmpCodeCurrent = new VoltageCurrentCode("UNBALANCE_CURRENT",
                CodesGroup.Negative_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            // Two codes are built, one for voltage and one for current, both in group
            // Negative_Unbalance.
            tmpCodes.Add(tmpCodeCurrent);
            return tmpCodes;
        }
        /// <summary>
        /// 获取ClassA的不平衡度代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <param name="IsClassACurrentNeeded">ClassA中的电流是否需要</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetUnbalanceClassABase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // ClassA unbalance always includes the voltage code. The current code is added only
            // when IsClassACurrentNeeded is true, so the result holds one or two codes.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            // These codes use BinaryClassABased computation and BaseClassA aggregation, which
            // distinguishes them from the cycle codes that use BinaryCycleBased and Base.
            BinaryBasedBasicCodesType tmpBinaryType = BinaryBasedBasicCodesType.V123;
            VoltageCurrentCode tmpCode = new VoltageCurrentCode("UNBALANCE_VOLTAGE_CLASSA",
                CodesGroup.Negative_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            tmpCodes.Add(tmpCode);

            // When IsClassACurrentNeeded is false, the current branch is skipped and only the
            // voltage code is returned.
            if (IsClassACurrentNeeded)
            {
                tmpBinaryType = BinaryBasedBasicCodesType.I123;
                VoltageCurrentCode tmpCodeCurrent = new VoltageCurrentCode(
                    "UNBALANCE_CURRENT_CLASSA", CodesGroup.Negative_Unbalance,
                    tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA,
                    AvgCalculationType.RMS);
                tmpCodes.Add(tmpCodeCurrent);
            }
            return tmpCodes;
        }
        /// <summary>
        /// 获取3秒聚合的不平衡度代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <param name="IsClassACurrentNeeded">ClassA中的电流是否需要</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetUnbalance3SecAggregationBase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // This has the same shape as the ClassA builder, but aggregation is set to
            // ThreeSeconds and the names carry the 3SECAGGREGATION marker.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType tmpBinaryType = BinaryBasedBasicCodesType.V123;
            VoltageCurrentCode tmpCode = new VoltageCurrentCode(
                "UNBALANCE_VOLTAGE_3SECAGGREGATION_CLASSA",
                CodesGroup.Negative_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            tmpCodes.Add(tmpCode);

            // The current code follows the same rule as in the other ClassA builders. Passing the
            // same flag keeps current present or absent consistently across the base, 3-second and
            // 10-minute sets.
            if (IsClassACurrentNeeded)
            {
                tmpBinaryType = BinaryBasedBasicCodesType.I123;
                VoltageCurrentCode tmpCodeCurrent = new VoltageCurrentCode(
                    "UNBALANCE_CURRENT_3SECAGGREGATION_CLASSA",
                    CodesGroup.Negative_Unbalance,
                    tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds,
                    AvgCalculationType.RMS);
                tmpCodes.Add(tmpCodeCurrent);
            }
            return tmpCodes;
        }
        /// <summary>
        /// 获取10分钟聚合的不平衡度代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <param name="IsClassACurrentNeeded">ClassA中的电流是否需要</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetUnbalance10MinAggregationBase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // This has the same shape again, with TenMinutes aggregation and the 10MINAGGREGATION
            // marker in the names.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType tmpBinaryType = BinaryBasedBasicCodesType.V123;
            VoltageCurrentCode tmpCode = new VoltageCurrentCode(
                "UNBALANCE_VOLTAGE_10MINAGGREGATION_CLASSA",
                CodesGroup.Negative_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes,
                AvgCalculationType.RMS);
            tmpCodes.Add(tmpCode);

            // The current code is included only when IsClassACurrentNeeded is true.
            if (IsClassACurrentNeeded)
            {
                tmpBinaryType = BinaryBasedBasicCodesType.I123;
                VoltageCurrentCode tmpCodeCurrent = new VoltageCurrentCode(
                    "UNBALANCE_CURRENT_10MINAGGREGATION_CLASSA",
                    CodesGroup.Negative_Unbalance,
                    tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.TenMinutes,
                    AvgCalculationType.RMS);
                tmpCodes.Add(tmpCodeCurrent);
            }
            return tmpCodes;
        }
        /// <summary>
        /// 获取所有的不平衡度代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <param name="IsCycleNeeded">周波是否需要</param>
        /// <param name="IsClassANeeded">ClassA是否需要</param>
        /// <param name="IsClassACurrentNeeded">ClassA中的电流是否需要</param>
        /// <param name="Is3SecAggregationNeeded">3秒聚合是否需要</param>
        /// <param name="Is10MinAggregationNeeded">10分钟聚合是否需要</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetUnbalanceCodesAll(CodesAttribute Att,
            bool IsCycleNeeded, bool IsClassANeeded, bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded
            , bool Is10MinAggregationNeeded)
        {
            // If both IsCycleNeeded and IsClassANeeded are false, the returned set is empty
            // regardless of the other flags.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            // The cycle set ignores IsClassACurrentNeeded, so a current cycle code is included
            // whenever cycle data is requested.
            if (IsCycleNeeded)
            {
                tmpCodes.UnionWith(GetUnbalanceCycleBase(Att));
            }

            // Worked example: with every flag true, this method gathers two cycle codes plus two
            // codes each from the ClassA, 3-second and 10-minute builders, for eight codes in
            // total. With IsClassACurrentNeeded false, the three ClassA-family builders contribute
            // one voltage code each, so the total is five.
            if (IsClassANeeded)
            {
                // The ClassA base set is added whenever ClassA is needed. The aggregation sets are
                // optional additions to it and never replace it.
                tmpCodes.UnionWith(GetUnbalanceClassABase(Att, IsClassACurrentNeeded));
                // Is3SecAggregationNeeded and Is10MinAggregationNeeded are ignored unless
                // IsClassANeeded is true.
                if (Is3SecAggregationNeeded)//3秒聚合
                {
                    tmpCodes.UnionWith(GetUnbalance3SecAggregationBase(Att, IsClassACurrentNeeded));
                }
                if (Is10MinAggregationNeeded)//10分钟聚合
                {
                    tmpCodes.UnionWith(GetUnbalance10MinAggregationBase(Att, IsClassACurrentNeeded));
                }
            }

            // Only negative-sequence unbalance codes are produced here. None of the zero-sequence
            // builders below are called by this method.
            return tmpCodes;
        }


        /// <summary>
        /// 获取周波的零序分量不平衡度代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetZeroUnbalanceCycleBase(CodesAttribute Att)
        {
            // This mirrors GetUnbalanceCycleBase, but the codes are placed in group Zero_Unbalance
            // and the names start with ZEROUNBALANCE. This keeps them distinct from the
            // negative-sequence codes.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType tmpBinaryType = BinaryBasedBasicCodesType.V123;
            VoltageCurrentCode tmpCode = new VoltageCurrentCode("ZEROUNBALANCE_VOLTAGE",
                CodesGroup.Zero_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCode);

            // The current code reuses the binary type variable in the same way as the voltage
            // code, switching it from V123 to I123 before construction.
            tmpBinaryType = BinaryBasedBasicCodesType.I123;
            VoltageCurrentCode tmpCodeCurrent = new VoltageCurrentCode("ZEROUNBALANCE_CURRENT",
                CodesGroup.Zero_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryCycleBased,
                CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.RMS);
            tmpCodes.Add(tmpCodeCurrent);
            return tmpCodes;
        }
        /// <summary>
        /// 获取ClassA的零序分量不平衡度代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <param name="IsClassACurrentNeeded">ClassA中的电流是否需要</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetZeroUnbalanceClassABase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // This mirrors GetUnbalanceClassABase for the zero-sequence group. The voltage code is
            // always present, and the current code depends on IsClassACurrentNeeded.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType tmpBinaryType = BinaryBasedBasicCodesType.V123;
            VoltageCurrentCode tmpCode = new VoltageCurrentCode("ZEROUNBALANCE_VOLTAGE_CLASSA",
                CodesGroup.Zero_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA,
                AvgCalculationType.RMS);
            tmpCodes.Add(tmpCode);

            // Skipping this branch leaves a single-entry set containing only the zero-sequence
            // voltage code.
            if (IsClassACurrentNeeded)
            {
                tmpBinaryType = BinaryBasedBasicCodesType.I123;
                VoltageCurrentCode tmpCodeCurrent = new VoltageCurrentCode("ZEROUNBALANCE_CURRENT_CLASSA",
                    CodesGroup.Zero_Unbalance,
                    tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.BaseClassA,
                    AvgCalculationType.RMS);
                tmpCodes.Add(tmpCodeCurrent);
            }
            return tmpCodes;
        }
        /// <summary>
        /// 获取3秒聚合的零序分量不平衡度代码
        /// </summary>
        /// <param name="Att">测量属性</param>
        /// <param name="IsClassACurrentNeeded">ClassA中的电流是否需要</param>
        /// <returns>无重参数代码集合</returns>
        private static HashSet<ParameterCode> GetZeroUnbalance3SecAggregationBase(CodesAttribute Att,
            bool IsClassACurrentNeeded)
        {
            // This is the zero-sequence counterpart of GetUnbalance3SecAggregationBase, using
            // ThreeSeconds aggregation and ClassA-based computation.
            HashSet<ParameterCode> tmpCodes = new HashSet<ParameterCode>();

            BinaryBasedBasicCodesType tmpBinaryType = BinaryBasedBasicCodesType.V123;
            VoltageCurrentCode tmpCode = new VoltageCurrentCode(
                "ZEROUNBALANCE_VOLTAGE_3SECAGGREGATION_CLASSA",
                CodesGroup.Zero_Unbalance,
                tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds,
                AvgCalculationType.RMS);
            tmpCodes.Add(tmpCode);

            // The current code is included only when requested. The result is either the voltage
            // code alone or the voltage code together with the current code.
            if (IsClassACurrentNeeded)
            {
                tmpBinaryType = BinaryBasedBasicCodesType.I123;
                VoltageCurrentCode tmpCodeCurrent = new VoltageCurrentCode(
                    "ZEROUNBALANCE_CURRENT_3SECAGGREGATION_CLASSA",
                    CodesGroup.Zero_Unbalance,
                    tmpBinaryType, Att, CodesQuantityUnit.Percent, CodesPhase.L123TopologyDependent, CodesComputationType.BinaryClassABased,
                    CodesVoltageCurrentType.Current, CodeHarmonicsInCalculation.All, CodesAggregationType.ThreeSeconds,
                    AvgCalculationType.RMS);
                tmpCodes.Add(tmpCodeCurrent);
            }
            return tmpCodes;
        }
    }
}
