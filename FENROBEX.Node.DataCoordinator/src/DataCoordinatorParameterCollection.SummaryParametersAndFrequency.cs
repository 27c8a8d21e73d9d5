/*
 * Builds sets of measurement parameter descriptors (ParameterCode) for a given CodesAttribute by
 * merging smaller sets into one HashSet, so a code returned by more than one helper appears only
 * once under the set's equality. The summary builders pass configuration flags down to
 * per-quantity getters, and each getter decides which aggregation variants to add. A few flags are
 * combined with a logical AND before being passed on, so some variants appear only when several
 * options are all enabled. The frequency getters at the end build their codes directly rather than
 * delegating.
 */
using FENROBEX.Server.Common.Data.Codes;
using System.Collections.Generic;

namespace FENROBEX.Node.DataCoordinator
{
    public static partial class DataCoordinatorParameterCollection
    {

        /// <summary>
        /// Returns only the zero-sequence cycle-based codes for the attribute, wrapped in a fresh
        /// set that the caller may modify freely.
        /// </summary>
        public static HashSet<ParameterCode> Tset(CodesAttribute Att)
        {
            var _res = new HashSet<ParameterCode>();
            _res.UnionWith(GetZeroCycleBase(Att));
            return _res;
        }

        /// <summary>
        /// When the attribute is MinMaxAvg it is expanded into three separate RMS lookups for Min,
        /// Max and Avg, and their results are merged. For example, MinMaxAvg yields the union of
        /// the Min, Max and Avg RMS cycle codes, while Avg alone yields only the Avg codes. Any
        /// other attribute is passed through unchanged.
        /// </summary>
        public static HashSet<ParameterCode> GetFirstStageParametersCode(CodesAttribute Att)
        {
            var _res = new HashSet<ParameterCode>();

            if (Att == CodesAttribute.MinMaxAvg)
            {
                _res.UnionWith(GetRMSCodesCycleBase(CodesAttribute.Min));
                _res.UnionWith(GetRMSCodesCycleBase(CodesAttribute.Max));
                _res.UnionWith(GetRMSCodesCycleBase(CodesAttribute.Avg));
            }
            else
            {
                _res.UnionWith(GetRMSCodesCycleBase(Att));
            }

            return _res;
        }

        /// <summary>
        /// 获取前端 第一/ 二个报文 合并后 需要判断是通过间谐波计算
        /// </summary>
        public static HashSet<ParameterCode> GetSummaryOneParametersCode(CodesAttribute Att, ParametersCollectionConfiguration Configuration)
        {
            // Each call below reads its own subset of Configuration and contributes one parameter
            // family. The harmonic call passes false for both the harmonic group and the
            // inter-harmonic group flags, so no configuration value turns those on here. The
            // statistics codes do not depend on Att at all.
            var _res = new HashSet<ParameterCode>();
            _res.UnionWith(GetSummariesBasicGroupParameters(Att, Configuration.IsCycleByCycleNeeded, Configuration.IsClassANeeded, Configuration.IsWaveformAndCrestFatorNeeded, Configuration.IsNoneSupportedClassAParameters, Configuration.IsClassACurrentNeeded, Configuration.Is3SecAggregationNeeded, Configuration.Is10MinAggregationNeeded, Configuration.IsFrequencyWithFFTFilterNeeded));
            _res.UnionWith(GetSummariesPowerGroupParameters(Att, Configuration.IsCycleByCycleNeeded, Configuration.IsClassANeeded, Configuration.Is3SecAggregationNeeded, Configuration.Is10MinAggregationNeeded, Configuration.IsCycleByCyclePowerNeeded, Configuration.IsCycleByCyclePowerFundamentalNeeded, Configuration.IsCycleByCyclePowerHarmonicsNeeded, Configuration.IsClassAPowerNeeded, Configuration.IsClassAPowerFundamentalNeeded, Configuration.IsClassAPowerHarmonicsNeeded));
            _res.UnionWith(GetSummariesParametersUnbalanceParameters(Att, Configuration.IsCycleByCycleNeeded, Configuration.IsClassANeeded, Configuration.IsClassACurrentNeeded, Configuration.Is3SecAggregationNeeded, Configuration.Is10MinAggregationNeeded));
            _res.UnionWith(GetSummariesAllHarmonicParameters(Att, Configuration.IsCycleByCycleNeeded, Configuration.IsClassANeeded, Configuration.IssCycleByCycleRMSHarmonicNeeded, Configuration.IsCycleByCycleHarmonicPowerNeeded, false, Configuration.IsHarmonicSubGroupNeeded, Configuration.IsInterHarmonicNeeded, false, Configuration.IsInterHarmonicSubGroupNeeded, Configuration.IsNoneSupportedClassAParameters, Configuration.IsClassACurrentNeeded, Configuration.Is3SecAggregationNeeded, Configuration.Is10MinAggregationNeeded, Configuration.IsInterHarmonicAngleNeeded));
            _res.UnionWith(GetAllStatisticsCodes(Configuration.IsStatisticNeeded, Configuration.IsFrequencyCycleByCycleStatisticsNeeded));
            return _res;
        }

        public static HashSet<ParameterCode> GetSummaryTwoParametersCode(CodesAttribute Att)
        {
            // Contains only the IO codes for the attribute; no configuration flags affect this
            // set.
            var _res = new HashSet<ParameterCode>();
            _res.UnionWith(GetAllIOCode(Att));
            return _res;
        }

        public static HashSet<ParameterCode> GetSummariesBasicGroupParameters(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded, bool IsWaveformNeeded, bool IsNotInClassAStandardParametersNeeded, bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded, bool IsFrequencyWithFFTFilterNeeded)
        {
            // Frequency codes always contribute their base entry, whatever the flags are; the
            // FFT-filter flag is passed as GetFrequencyAll's third argument, which controls the
            // per-phase FFT frequencies.
            var _res = new HashSet<ParameterCode>();
            _res.UnionWith(GetFrequencyAll(Att, IsClassANeeded, IsFrequencyWithFFTFilterNeeded));
            _res.UnionWith(GetRMSCodesAll(Att, IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetTHDCodesAll(Att, IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            // Crest factor, RMS harmonics and K-factor (the next three calls) receive the Class A
            // flag only when both non-standard Class A parameters and Class A are enabled; with
            // Class A alone, their Class A variants are not requested.
            _res.UnionWith(GetCrestFactorCodesAll(Att, IsCycleNeeded, IsNotInClassAStandardParametersNeeded && IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetRMSHarmonicsCodesAll(Att, IsCycleNeeded, IsNotInClassAStandardParametersNeeded && IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetKFactorCodesAll(Att, IsCycleNeeded, IsNotInClassAStandardParametersNeeded && IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            // Over- and under-deviation take no cycle flag, so only the Class A, current and
            // aggregation flags shape their output.
            _res.UnionWith(GetOverDeviationCodesAll(Att, (IsClassANeeded), IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetUnderDeviationCodesAll(Att, (IsClassANeeded), IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            // Peak codes are requested only when both cycle-by-cycle and waveform output are
            // enabled.
            _res.UnionWith(GetPeakCodesAll(Att, IsCycleNeeded && IsWaveformNeeded));
            return _res;
        }
        public static HashSet<ParameterCode> GetSummariesPowerGroupParameters(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded, bool IsCycleByCyclePowerNeeded, bool IsCycleByCyclePowerFundamentalNeeded, bool IsCycleByCyclePowerHarmonicsNeeded, bool IsClassAPowereNeeded, bool IsClassAPowerFundamentalNeeded, bool IsClassAPowerHarmonicsNeeded)
        {
            // All four power getters receive the same flags, but the cycle-by-cycle and Class A
            // groups are passed in the order power, harmonics, fundamental. This differs from the
            // order of this method's own parameters, which is power, fundamental, harmonics. Keep
            // these positions in mind when changing either signature.
            var _res = new HashSet<ParameterCode>();
            _res.UnionWith(GetActivePowerCodesAll(Att, IsCycleNeeded, IsClassANeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded, IsCycleByCyclePowerNeeded, IsCycleByCyclePowerHarmonicsNeeded, IsCycleByCyclePowerFundamentalNeeded, IsClassAPowereNeeded, IsClassAPowerHarmonicsNeeded, IsClassAPowerFundamentalNeeded));
            _res.UnionWith(GetReactivePowerCodesAll(Att, IsCycleNeeded, IsClassANeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded, IsCycleByCyclePowerNeeded, IsCycleByCyclePowerHarmonicsNeeded, IsCycleByCyclePowerFundamentalNeeded, IsClassAPowereNeeded, IsClassAPowerHarmonicsNeeded, IsClassAPowerFundamentalNeeded));
            _res.UnionWith(GetApparentPowerCodesAll(Att, IsCycleNeeded, IsClassANeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded, IsCycleByCyclePowerNeeded, IsCycleByCyclePowerHarmonicsNeeded, IsCycleByCyclePowerFundamentalNeeded, IsClassAPowereNeeded, IsClassAPowerHarmonicsNeeded, IsClassAPowerFundamentalNeeded));
            _res.UnionWith(GetPowerFactorCodesAll(Att, IsCycleNeeded, IsClassANeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded, IsCycleByCyclePowerNeeded, IsCycleByCyclePowerHarmonicsNeeded, IsCycleByCyclePowerFundamentalNeeded, IsClassAPowereNeeded, IsClassAPowerHarmonicsNeeded, IsClassAPowerFundamentalNeeded));
            return _res;
        }

        public static HashSet<ParameterCode> GetSummariesAllHarmonicParameters(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded, bool IssCycleByCycleRMSHarmonicNeeded, bool IsCycleByCycleHarmonicPowerNeeded, bool IsHarmonicGroupNeeded, bool IsHarmonicSubGroupNeeded, bool IsInterHarmonicNeeded, bool IsInterHarmonicGroupNeeded, bool IsInterHarmonicSubGroupNeeded, bool IsNotInClassAStandardParametersNeeded, bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded, bool IsInterHarmonicAngleNeeded)
        {
            var _res = new HashSet<ParameterCode>();
            // Cycle-by-cycle harmonic RMS is enabled only when both the RMS-harmonic and general
            // cycle flags are true. The RMS getter takes the Class A flag before the cycle flag,
            // while the percentage getter takes it after the group flags, so the argument
            // positions differ between the two calls.
            _res.UnionWith(GetHarmonicRMSCodesAll(Att, IsClassANeeded, IssCycleByCycleRMSHarmonicNeeded && IsCycleNeeded, IsHarmonicGroupNeeded, IsHarmonicSubGroupNeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetHarmonicRMSPercentageCodesAll(Att, IssCycleByCycleRMSHarmonicNeeded && IsCycleNeeded, IsHarmonicGroupNeeded, IsHarmonicSubGroupNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            // Class A harmonic power, active here and reactive below, requires three flags at
            // once: non-standard Class A parameters, Class A, and Class A current.
            _res.UnionWith(GetHarmonicActivePowerCodesAll(Att, IsCycleByCycleHarmonicPowerNeeded && IsCycleNeeded, IsNotInClassAStandardParametersNeeded && IsClassANeeded && IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetHarmonicReactivePowerCodesAll(Att, IsCycleByCycleHarmonicPowerNeeded && IsCycleNeeded, IsNotInClassAStandardParametersNeeded && IsClassANeeded && IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            // When inter-harmonics are off, the inter-harmonic group, subgroup and angle flags
            // have no effect on the result.
            if (IsInterHarmonicNeeded)
            {
                _res.UnionWith(GetInterHarmonicCodesAll(Att, IsClassANeeded, IsInterHarmonicGroupNeeded, IsInterHarmonicSubGroupNeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded, IsInterHarmonicAngleNeeded));
            }

            return _res;
        }

        public static HashSet<ParameterCode> GetSummariesParametersUnbalanceParameters(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded, bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            // The five sequence and unbalance getters share the same flag set, so enabling one
            // option affects every family in the same way.
            var _res = new HashSet<ParameterCode>();
            _res.UnionWith(GetUnbalanceCodesAll(Att, IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetZeroUnbalanceCodesAll(Att, IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetPositiveCodesAll(Att, IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetNegativeCodesAll(Att, IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            _res.UnionWith(GetZeroCodesAll(Att, IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded));
            return _res;
        }


        /// <summary>
        /// 获取默认的频率参数
        /// </summary>
        private static HashSet<ParameterCode> GetFrequencyCodesCycleBase(CodesAttribute Att)
        {
            // Produces one phase-independent entry (CodesPhase.None, voltage/current type None)
            // built as a VoltageCurrentCode rather than a FrequencyCode, with the Frequency
            // computation type and Base aggregation. GetFrequencyAll adds it unconditionally.
            var _res = new HashSet<ParameterCode>();
            var binarybasedbasiccodestype = BinaryBasedBasicCodesType.Frequency;
            var c1 = new VoltageCurrentCode("FREQUENCY", CodesGroup.Frequency, binarybasedbasiccodestype, Att, CodesQuantityUnit.Hertz, CodesPhase.None, CodesComputationType.Frequency, CodesVoltageCurrentType.None, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
            _res.Add(c1);
            return _res;
        }

        /// <summary>
        /// 获取 采用 FFT 过滤方法， Class S 要求提供的 实际频点
        /// </summary>
        private static HashSet<ParameterCode> GetTrueFrequency(CodesAttribute Att)
        {
            // Adds one FrequencyCode per voltage phase, V1 on L1, V2 on L2 and V3 on L3, all
            // cycle-based with Base aggregation in the FrequencyWithFFTFilter group. Each block is
            // scoped so that the local names can be reused.
            var _res = new HashSet<ParameterCode>();
            {
                var binarybasedbasiccodestype = BinaryBasedBasicCodesType.V1;
                var c1 = new FrequencyCode("FREQUENCYWITHFFTFILTER_V1", CodesGroup.FrequencyWithFFTFilter, binarybasedbasiccodestype, Att, CodesQuantityUnit.Hertz, CodesPhase.L1, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
                _res.Add(c1);
            }
            {
                var binarybasedbasiccodestype = BinaryBasedBasicCodesType.V2;
                var c1 = new FrequencyCode("FREQUENCYWITHFFTFILTER_V2", CodesGroup.FrequencyWithFFTFilter, binarybasedbasiccodestype, Att, CodesQuantityUnit.Hertz, CodesPhase.L2, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
                _res.Add(c1);
            }
            {
                var binarybasedbasiccodestype = BinaryBasedBasicCodesType.V3;
                var c1 = new FrequencyCode("FREQUENCYWITHFFTFILTER_V3", CodesGroup.FrequencyWithFFTFilter, binarybasedbasiccodestype, Att, CodesQuantityUnit.Hertz, CodesPhase.L3, CodesComputationType.BinaryCycleBased, CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.Base, AvgCalculationType.Arithmetic);
                _res.Add(c1);
            }
            return _res;
        }





        /// <summary>
        /// 获取前端 频率 10 秒 Class A 标准 参数
        /// </summary>
        private static HashSet<ParameterCode> GetFrequencyCodes10SecAvg(CodesAttribute Att)
        {
            // Only a single code is produced, tied to V1 on phase L1, using Class A binary
            // computation and ten-second aggregation; the other phases get no ten-second frequency
            // entry.
            var _res = new HashSet<ParameterCode>();
            var binarybasedbasiccodestype = BinaryBasedBasicCodesType.V1;
            var c1 = new FrequencyCode("FREQUENCY_V1_10SECAGGREGATION_CLASSA", CodesGroup.Frequency, binarybasedbasiccodestype, Att, CodesQuantityUnit.Hertz, CodesPhase.L1, CodesComputationType.BinaryClassABased, CodesVoltageCurrentType.Voltage, CodeHarmonicsInCalculation.All, CodesAggregationType.TenSeconds, AvgCalculationType.Arithmetic);
            _res.Add(c1);
            return _res;
        }

        #region FrequencyCodesAll
        /// <summary>
        /// The cycle-based frequency code is always included, the ten-second Class A code is added
        /// when IsClassANeeded is true, and the three FFT-filtered phase frequencies are added when
        /// the third flag is true. For example, Class A on and the third flag off gives the base
        /// code plus the V1 ten-second code, two entries; both flags on gives five entries.
        /// </summary>
        private static HashSet<ParameterCode> GetFrequencyAll(CodesAttribute Att, bool IsClassANeeded, bool IsCycleByCYcleNeeded)
        {
            var _res = new HashSet<ParameterCode>();
            _res.UnionWith(GetFrequencyCodesCycleBase(Att));
            if (IsClassANeeded)
            {
                _res.UnionWith(GetFrequencyCodes10SecAvg(Att));
            }
            if (IsCycleByCYcleNeeded)
            {
                _res.UnionWith(GetTrueFrequency(Att));
            }
            return _res;
        }
        #endregion

    }
}
