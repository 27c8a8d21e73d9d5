using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.DataCoordinator
{
    /// <summary>
    /// Written for the build: the code-set builders that the other pieces of
    /// DataCoordinatorParameterCollection call and none of them holds. Names follow the ones the
    /// pieces and the site use (RMS_V1, RMS_V1_CLASSA, RMS_3SECAGGREGATION_V1_CLASSA ...); every
    /// other property of a code is the one CodeFactory gives its name.
    /// </summary>
    public static partial class DataCoordinatorParameterCollection
    {
        private static readonly string[] VOLTAGE_PHASES = { "V1", "V2", "V3", "VN", "V12", "V23", "V31" };
        private static readonly string[] CURRENT_PHASES = { "I1", "I2", "I3", "IN", "I12", "I23", "I31" };
        private static readonly string[] VOLTAGE_CURRENT_PHASES = { "V1", "V2", "V3", "VN", "V12", "V23", "V31", "I1", "I2", "I3", "IN", "I12", "I23", "I31" };
        private static readonly string[] POWER_PHASES = { "L1", "L2", "L3", "LN", "L12", "L23", "L31", "TOTAL" };
        private static readonly string[] SEQUENCE_SIGNALS = { "VOLTAGE", "CURRENT" };

        /// <summary>
        /// One code per phase, named NameFormat with the phase in place of {0}, with attribute Att.
        /// </summary>
        private static HashSet<ParameterCode> GetCodesByName(CodesAttribute Att, string NameFormat, params string[] Phases)
        {
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();
            foreach (string phase in Phases)
            {
                string name = string.Format(NameFormat, phase);
                VoltageCurrentCode c = (VoltageCurrentCode)CodeFactory.GenerateNewCodeItem(name)[0];
                if (c is StatisticsCode)
                {
                    codes.Add(c);
                }
                else
                {
                    codes.Add(new VoltageCurrentCode(name, c.Group, c.BinaryBasedBasicCodes, Att, c.QuantityUnit, c.Phase, c.ComputationType,
                        c.VoltageCurrentType, c.HarmonicsInCalculation, c.AggregationType, c.AvgType));
                }
            }
            return codes;
        }

        /// <summary>
        /// The cycle codes of Name, and its Class A, 3-second and 10-minute codes (voltage, plus
        /// current when IsClassACurrentNeeded), as GetKFactorCodesAll combines its sets.
        /// </summary>
        private static HashSet<ParameterCode> GetVoltageCurrentCodesAll(CodesAttribute Att, string Name, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();
            if (IsCycleNeeded)
            {
                c.UnionWith(GetCodesByName(Att, Name + "_{0}", VOLTAGE_CURRENT_PHASES));
            }
            if (IsClassANeeded)
            {
                string[] phases = IsClassACurrentNeeded ? VOLTAGE_CURRENT_PHASES : VOLTAGE_PHASES;
                c.UnionWith(GetCodesByName(Att, Name + "_{0}_CLASSA", phases));
                if (Is3SecAggregationNeeded)
                {
                    c.UnionWith(GetCodesByName(Att, Name + "_3SECAGGREGATION_{0}_CLASSA", phases));
                }
                if (Is10MinAggregationNeeded)
                {
                    c.UnionWith(GetCodesByName(Att, Name + "_10MINAGGREGATION_{0}_CLASSA", phases));
                }
            }
            return c;
        }

        /// <summary>
        /// The same combination for a sequence quantity, which has one voltage and one current code.
        /// </summary>
        private static HashSet<ParameterCode> GetSequenceCodesAll(CodesAttribute Att, string Name, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();
            if (IsCycleNeeded)
            {
                c.UnionWith(GetCodesByName(Att, Name + "_{0}_SEQUENCE", SEQUENCE_SIGNALS));
            }
            if (IsClassANeeded)
            {
                string[] signals = IsClassACurrentNeeded ? SEQUENCE_SIGNALS : new string[] { "VOLTAGE" };
                c.UnionWith(GetCodesByName(Att, Name + "_{0}_SEQUENCE_CLASSA", signals));
                if (Is3SecAggregationNeeded)
                {
                    c.UnionWith(GetCodesByName(Att, Name + "_{0}_SEQUENCE_3SECAGGREGATION_CLASSA", signals));
                }
                if (Is10MinAggregationNeeded)
                {
                    c.UnionWith(GetCodesByName(Att, Name + "_{0}_SEQUENCE_10MINAGGREGATION_CLASSA", signals));
                }
            }
            return c;
        }

        private static HashSet<ParameterCode> GetRMSCodesCycleBase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "RMS_{0}", VOLTAGE_CURRENT_PHASES);
        }

        private static HashSet<ParameterCode> GetRMSCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetVoltageCurrentCodesAll(Att, "RMS", IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        private static HashSet<ParameterCode> GetTHDCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetVoltageCurrentCodesAll(Att, "THD", IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        private static HashSet<ParameterCode> GetCrestFactorCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetVoltageCurrentCodesAll(Att, "CREST", IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        private static HashSet<ParameterCode> GetRMSHarmonicsCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetVoltageCurrentCodesAll(Att, "HARMONICRMS", IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        /// <summary>
        /// Deviations are Class A quantities only.
        /// </summary>
        private static HashSet<ParameterCode> GetOverDeviationCodesAll(CodesAttribute Att, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetVoltageCurrentCodesAll(Att, "OVERDEVIATION", false, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        private static HashSet<ParameterCode> GetUnderDeviationCodesAll(CodesAttribute Att, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetVoltageCurrentCodesAll(Att, "UNDERDEVIATION", false, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        /// <summary>
        /// Peaks are cycle-by-cycle values only; with IsPeakNeeded false the set is empty.
        /// </summary>
        private static HashSet<ParameterCode> GetPeakCodesAll(CodesAttribute Att, bool IsPeakNeeded)
        {
            if (!IsPeakNeeded)
            {
                return new HashSet<ParameterCode>();
            }
            return GetCodesByName(Att, "PEAK_{0}", VOLTAGE_CURRENT_PHASES);
        }

        private static HashSet<ParameterCode> GetZeroCycleBase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "ZERO_{0}_SEQUENCE", SEQUENCE_SIGNALS);
        }

        private static HashSet<ParameterCode> GetPositiveCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetSequenceCodesAll(Att, "POSITIVE", IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        private static HashSet<ParameterCode> GetNegativeCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetSequenceCodesAll(Att, "NEGATIVE", IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        private static HashSet<ParameterCode> GetZeroCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            return GetSequenceCodesAll(Att, "ZERO", IsCycleNeeded, IsClassANeeded, IsClassACurrentNeeded, Is3SecAggregationNeeded, Is10MinAggregationNeeded);
        }

        /// <summary>
        /// Combines the zero-unbalance sets the pieces hold, as GetUnbalanceCodesAll does.
        /// </summary>
        private static HashSet<ParameterCode> GetZeroUnbalanceCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool IsClassACurrentNeeded, bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded)
        {
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();
            if (IsCycleNeeded)
            {
                c.UnionWith(GetZeroUnbalanceCycleBase(Att));
            }
            if (IsClassANeeded)
            {
                c.UnionWith(GetZeroUnbalanceClassABase(Att, IsClassACurrentNeeded));
                if (Is3SecAggregationNeeded)
                {
                    c.UnionWith(GetZeroUnbalance3SecAggregationBase(Att, IsClassACurrentNeeded));
                }
            }
            return c;
        }

        private static HashSet<ParameterCode> GetActivePowerCodesCycleBase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "ACTIVEPOWER_{0}", POWER_PHASES);
        }

        private static HashSet<ParameterCode> GetActivePowerCodesClassABase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "ACTIVEPOWER_{0}_CLASSA", POWER_PHASES);
        }

        private static HashSet<ParameterCode> GetPowerFactorCodesCycleBase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "POWERFACTOR_{0}", POWER_PHASES);
        }

        private static HashSet<ParameterCode> GetPowerFactorCodesClassABase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "POWERFACTOR_{0}_CLASSA", POWER_PHASES);
        }

        private static HashSet<ParameterCode> GetPowerFactorHarmonicsCodesCycleBase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "POWERFACTOR_HARMONICS_{0}", POWER_PHASES);
        }

        private static HashSet<ParameterCode> GetPowerFactorHarmonicsCodesClassABase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "POWERFACTOR_HARMONICS_{0}_CLASSA", POWER_PHASES);
        }

        private static HashSet<ParameterCode> GetPowerHarmonicsFactorCodes3SecAggregationBase(CodesAttribute Att)
        {
            return GetCodesByName(Att, "POWERFACTOR_HARMONICS_3SECAGGREGATION_{0}_CLASSA", POWER_PHASES);
        }

        /// <summary>
        /// Combines the apparent power sets the pieces hold, as GetReactivePowerCodesAll does (the
        /// pieces hold no 10-minute set of apparent harmonics power).
        /// </summary>
        private static HashSet<ParameterCode> GetApparentPowerCodesAll(CodesAttribute Att, bool IsCycleNeeded, bool IsClassANeeded,
            bool Is3SecAggregationNeeded, bool Is10MinAggregationNeeded, bool IsCycleByCyclePowerNeeded, bool IsCycleByCyclePowerHarmonicsNeeded,
            bool IsCycleByCyclePowerFundamentalNeeded, bool IsClassAPowerNeeded, bool IsClassAPowerHarmonicsNeeded, bool IsClassAPowerFundamentalNeeded)
        {
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();
            if (IsCycleNeeded)
            {
                if (IsCycleByCyclePowerNeeded)
                    c.UnionWith(GetApparentPowerCodesCycleBase(Att));
                if (IsCycleByCyclePowerFundamentalNeeded)
                    c.UnionWith(GetApparentPowerFundamentalCodesCycleBase(Att));
                if (IsCycleByCyclePowerHarmonicsNeeded)
                    c.UnionWith(GetApparentPowerHarmonicsCodesCycleBase(Att));
            }
            if (IsClassANeeded)
            {
                if (IsClassAPowerNeeded)
                {
                    c.UnionWith(GetApparentPowerCodesClassABase(Att));
                    if (Is3SecAggregationNeeded)
                        c.UnionWith(GetApparentPowerCodes3SecAggregationBase(Att));
                    if (Is10MinAggregationNeeded)
                        c.UnionWith(GetApparentPowerCodes10MinBase(Att));
                }
                if (IsClassAPowerFundamentalNeeded)
                {
                    c.UnionWith(GetApparentPowerFundamentalCodesClassABase(Att));
                    if (Is3SecAggregationNeeded)
                        c.UnionWith(GetApparentPowerFundamentalCodes3SecAggregationBase(Att));
                    if (Is10MinAggregationNeeded)
                        c.UnionWith(GetApparentPowerFundamentalCodes10MinBase(Att));
                }
                if (IsClassAPowerHarmonicsNeeded)
                {
                    c.UnionWith(GetApparentPowerHarmonicsCodesClassABase(Att));
                    if (Is3SecAggregationNeeded)
                        c.UnionWith(GetApparentPowerHarmonicsCodes3SecAggregationBase(Att));
                }
            }
            return c;
        }

        /// <summary>
        /// Harmonic RMS of every harmonic (number -1) of each voltage and current, cycle by cycle.
        /// </summary>
        private static HashSet<ParameterCode> GetHarmonicRMSCodesCycleBase(CodesAttribute Att)
        {
            HashSet<ParameterCode> codes = new HashSet<ParameterCode>();
            foreach (string phase in VOLTAGE_CURRENT_PHASES)
            {
                string name = "HARMONIC_RMS_" + phase;
                VoltageCurrentCode c = (VoltageCurrentCode)CodeFactory.GenerateNewCodeItem(name)[0];
                codes.Add(new SingleHarmonicCode(name, c.Group, c.BinaryBasedBasicCodes, Att, c.QuantityUnit, c.Phase, c.ComputationType,
                    c.VoltageCurrentType, c.AggregationType, -1, c.AvgType));
            }
            return codes;
        }

        /// <summary>
        /// Statistics codes (which carry no attribute) of RMS, THD and the powers, and of the
        /// frequency when its cycle-by-cycle statistics are asked for.
        /// </summary>
        private static HashSet<ParameterCode> GetAllStatisticsCodes(bool IsStatisticNeeded, bool IsFrequencyCycleByCycleStatisticsNeeded)
        {
            HashSet<ParameterCode> c = new HashSet<ParameterCode>();
            if (IsStatisticNeeded)
            {
                c.UnionWith(GetCodesByName(CodesAttribute.Base, "RMS_{0}_STATISTICS", VOLTAGE_CURRENT_PHASES));
                c.UnionWith(GetCodesByName(CodesAttribute.Base, "THD_{0}_STATISTICS", VOLTAGE_CURRENT_PHASES));
                c.UnionWith(GetCodesByName(CodesAttribute.Base, "ACTIVEPOWER_{0}_STATISTICS", POWER_PHASES));
                c.UnionWith(GetCodesByName(CodesAttribute.Base, "REACTIVEPOWER_{0}_STATISTICS", POWER_PHASES));
                c.UnionWith(GetCodesByName(CodesAttribute.Base, "APPARENTPOWER_{0}_STATISTICS", POWER_PHASES));
                c.UnionWith(GetCodesByName(CodesAttribute.Base, "POWERFACTOR_{0}_STATISTICS", POWER_PHASES));
            }
            if (IsFrequencyCycleByCycleStatisticsNeeded)
            {
                c.UnionWith(GetCodesByName(CodesAttribute.Base, "{0}_STATISTICS", "FREQUENCY"));
            }
            return c;
        }

        /// <summary>
        /// The I/O codes of the collection: its digital inputs.
        /// </summary>
        private static HashSet<ParameterCode> GetAllIOCode(CodesAttribute Att)
        {
            return GetDigitalInputIOCode();
        }
    }
}
