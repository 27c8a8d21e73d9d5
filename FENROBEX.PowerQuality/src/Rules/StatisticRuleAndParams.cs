/*
 * Gathers one statistic-rule setup. It holds a nested map from nominal range and phases to value
 * ranges to rule lists, per-topology parameter lists, excluded event classes and the limit type.
 * The two constructors differ only in the polynomial data: the first leaves PolynomList,
 * PolynomStrList and PassSurfaceBetweenPolynoms null. Neither constructor sets RuleID or
 * SectionTag, so they stay 0 and null until assigned.
 */
using System.Collections.Generic;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.Measurements;
using MathNet.Symbolics;

namespace FENROBEX.PowerQuality.Rules
{
    public class StatisticRuleAndParams
    {
        public bool IsNominalLimitless
        {
            get;
            private set;
        }

        /// <summary>
        /// The outer keys are ComplianceNominalRangeAndPhases, which lacks an Equals override, so a
        /// lookup needs the same instance used at insertion. The inner ValRange keys match by
        /// value.
        /// </summary>
        public Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>> StatisticRuleDictionary
        {
            get;
            private set;
        }

        public List<EventClass> EventToExcludeList
        {
            get;
            private set;
        }

        public ComplianceLimitTypeEnum ComplianceLimitType
        {
            get;
            private set;
        }
        public short RuleID
        {
            get;
            set;
        }
        public string SectionTag
        {
            get;
            set;
        }
        public Dictionary<TopologyEnum, List<MeasurementParameterBase>> TopologyToParamListMap
        {
            get;
            set;
        }
        public Dictionary<TopologyEnum, List<MeasurementParameterBase>> LimitByMeasurePrmMap
        {
            get;
            private set;
        }
        public List<Expression> PolynomList
        {
            get;
            private set;
        }
        public List<string> PolynomStrList
        {
            get;
            private set;
        }

        public List<List<SurfaceRelativeToPolynomLimitEnum>> PassSurfaceBetweenPolynoms
        {
            get;
            private set;
        }

        /// <summary>
        /// limitByMeasurePrmMap is optional and stays null when omitted.
        /// </summary>
        public StatisticRuleAndParams(List<EventClass> eventToExcludeList, ComplianceLimitTypeEnum complianceLimitType, bool isNominalLimitless,
                                    Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>> statisticRule,
                                    Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList, Dictionary<TopologyEnum, List<MeasurementParameterBase>> limitByMeasurePrmMap = null)
        {
            IsNominalLimitless = isNominalLimitless;
            StatisticRuleDictionary = statisticRule;
            TopologyToParamListMap = topologyToParamList;
            EventToExcludeList = eventToExcludeList;
            ComplianceLimitType = complianceLimitType;
            LimitByMeasurePrmMap = limitByMeasurePrmMap;
        }

        /// <summary>
        /// The polynomial strings, expressions and pass-surface lists are stored as given, with no
        /// check on their lengths or on nulls.
        /// </summary>
        public StatisticRuleAndParams(List<EventClass> eventToExcludeList, ComplianceLimitTypeEnum complianceLimitType, bool isNominalLimitless,
                                    Dictionary<ComplianceNominalRangeAndPhases, Dictionary<ValRange, List<RuleStatistic>>> statisticRule,
                                    Dictionary<TopologyEnum, List<MeasurementParameterBase>> topologyToParamList,
                                    List<string> polynomStrList, List<Expression> polynomList, 
									List<List<SurfaceRelativeToPolynomLimitEnum>> passSurfaceBetweenPolynoms,
                                     Dictionary<TopologyEnum, List<MeasurementParameterBase>> limitByMeasurePrmMap = null)
        {
            IsNominalLimitless = isNominalLimitless;
            StatisticRuleDictionary = statisticRule;
            TopologyToParamListMap = topologyToParamList;
            EventToExcludeList = eventToExcludeList;
            ComplianceLimitType = complianceLimitType;
            PolynomStrList = polynomStrList;
            PolynomList = polynomList;
            PassSurfaceBetweenPolynoms = passSurfaceBetweenPolynoms;
            LimitByMeasurePrmMap = limitByMeasurePrmMap;
        }

        /// <summary>
        /// MemberwiseClone copies only references, so the copy shares every dictionary and list
        /// with the original. Reassigning RuleID, SectionTag or TopologyToParamListMap on the copy
        /// leaves the original unchanged, but editing a shared collection's contents affects both.
        /// </summary>
        public StatisticRuleAndParams ShallowCopy()
        {
            return (StatisticRuleAndParams)this.MemberwiseClone();
        }
    }
}
