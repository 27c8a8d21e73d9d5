/*
 * Turns power-quality compliance summaries into display and chart data: formatted limit values,
 * sets of high/low limit pairs per rule and parameter, and the largest magnitude among limits and
 * statistic values. GetMeasurementsLimits walks each rule's parameter-to-statistic map and hands
 * every entry to GetLimitsFromStatistics, which builds each limit through CreateLimit; the pairs
 * are gathered in a HashSet. The max-value methods fold every statistic through
 * GetStatisticSummaryMaxValue and the two GetMaxValue overloads, which compare absolute values and
 * skip NaN. GetFormattedValue and GetPqParameterName stand alone and read the shared localization
 * and translation singletons.
 */
using FENROBEX.Client.PQModule.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.PQModule.Utils
{
    public static class ComplianceExtensions
    {
        /// <summary>
        /// Chooses decimal places from the localization settings: the percentage count when the
        /// limit type is booldt or the units are exactly "%", otherwise the number count. In that
        /// percent-or-boolean case maxValue is dropped and the last flag is passed as true;
        /// otherwise maxValue, widened to double, goes to the formatter with false.
        /// </summary>
        public static string GetFormattedValue(RuleLimitTypeEnum lowLimiType, float value, MeasurementParameterBase measurementParameter, float? maxValue)
        {
            var isPrecentOrBoolean = ((lowLimiType == RuleLimitTypeEnum.booldt) || measurementParameter.GetUnits() == @"%");
            ushort decemalPlaces = isPrecentOrBoolean
                ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces
                : LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

            // For value-type limits, units that merely contain "%" also switch to percentage
            // decimal places, but unlike an exact "%" they still take the maxValue branch at the
            // end.
            if (lowLimiType == RuleLimitTypeEnum.value)
            {                
                var units = measurementParameter.GetUnits();
                if (!string.IsNullOrEmpty(units))
                {
                    if (units.Contains(@"%"))
                    {
                        decemalPlaces = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;                        
                    }
                }

            }

            // Widens the nullable float to the nullable double the formatter call takes; null
            // stays null.
            var maxValueAsDouble = default(Double?);
            if (maxValue.HasValue)
            { 
                maxValueAsDouble = maxValue.Value;
             }

            if (isPrecentOrBoolean)
            {
                return NumericFormatUtils.FormatValueWithoutUnits(value, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), null, decemalPlaces, true);
            }
            return NumericFormatUtils.FormatValueWithoutUnits(value, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), maxValueAsDouble, decemalPlaces, false);
        }


        /// <summary>
        /// Returns an empty set for any summary that is not a ComplianceStatisticParamSummary.
        /// Otherwise every rule and every parameter entry adds zero to two HighLowLimits, and the
        /// HashSet drops entries that compare equal under HighLowLimits' own equality.
        /// </summary>
        public static IEnumerable<HighLowLimits> GetMeasurementsLimits(this ComplianceBaseParamSummary summary)
        {
            var summaryBase = summary as ComplianceStatisticParamSummary;
            var complianceLimits = new HashSet<HighLowLimits>();

            if (summaryBase == null)
            {
                return complianceLimits;
            }

            foreach (var rule in summaryBase.StatisticRulesSummaryList)
            {
                foreach (var kvp in rule.ParamToStatisticRes)
                {
                    var limits = GetLimitsFromStatistics(rule, kvp);
                    if (limits != null)
                    { 
                        foreach (var item in limits)
                        {
                            if (!complianceLimits.Contains(item))
                            {
                                complianceLimits.Add(item);
                            }
                        }
                    }
                }
            }

            return complianceLimits;
        }

        /// <summary>
        /// Same as the overload above, but only rules whose RuleID is in rules are read; the list
        /// is copied into a HashSet for lookups, and a null list throws there once the summary has
        /// passed the type check. Null items are skipped.
        /// </summary>
        public static IEnumerable<HighLowLimits> GetMeasurementsLimits(this ComplianceBaseParamSummary summary, List<short> rules)
        {
            var summaryBase = summary as ComplianceStatisticParamSummary;
            var complianceLimits = new HashSet<HighLowLimits>();

            if (summaryBase == null)
            {
                return complianceLimits;
            }
            var rulesSet = new HashSet<short>(rules);


            foreach (var rule in summaryBase.StatisticRulesSummaryList)
            {
                if (rulesSet.Contains(rule.RuleID))
                {
                    foreach (var kvp in rule.ParamToStatisticRes)
                    {
                        var limits = GetLimitsFromStatistics(rule, kvp);
                        foreach (var item in limits)
                        {
                            if (item != null && !complianceLimits.Contains(item))
                                complianceLimits.Add(item);
                        }
                    }
                }
            }

            return complianceLimits;
        }

        /// <summary>
        /// Returns the larger absolute value of the two, ignoring NaN operands, and null when both
        /// are NaN. Example: (-5, 3) gives 5 and (NaN, -2) gives 2.
        /// </summary>
        private static float? GetMaxValue(float val1, float val2)
        {
            if (!(float.IsNaN(val1) || float.IsNaN(val2)))
            {
                return ((System.Math.Abs(val1) > System.Math.Abs(val2)) ? System.Math.Abs(val1) : System.Math.Abs(val2));
            }
            else if (!float.IsNaN(val1))
            {
                return (System.Math.Abs(val1));
            }
            else if (!float.IsNaN(val2))
            {
                return (System.Math.Abs(val2));
            }
            else
            {
                return null;
            }            
        }

        /// <summary>
        /// Folds the peak magnitude of every statistic under every rule through the nullable
        /// GetMaxValue, starting from null, so a summary with no rules or statistics yields null.
        /// </summary>
        public static float? GetComplianceStatisticSummaryMaxValue(this ComplianceStatisticParamSummary summary)
        {
            float? maxVal=null;
            foreach (var rule in summary.StatisticRulesSummaryList)
            {
                foreach (var stat in rule.ParamToStatisticRes.Values)
                {
                    var curVal = stat.GetStatisticSummaryMaxValue();
                    maxVal = GetMaxValue(maxVal, curVal);
                }
            }
            return maxVal;
        }

        /// <summary>
        /// Same fold as above, over a plain list of rules.
        /// </summary>
        public static float? GetComplianceStatisticSummaryMaxValue(this List<ComplianceStatisticRuleSummary> rulses)
        {
            float? maxVal = null;
            foreach (var rule in rulses)
            {
                foreach (var stat in rule.ParamToStatisticRes.Values)
                {
                    var curVal = stat.GetStatisticSummaryMaxValue();
                    maxVal = GetMaxValue(maxVal,curVal);
                }
            }            
            return maxVal;
        }

        /// <summary>
        /// Takes the larger magnitude of the presentation low and high limits, then of the
        /// presentation min and max statistic values, and returns the larger of the two results, or
        /// whichever one is non-null. A missing low limit counts as NaN and is ignored, while
        /// HighLimit is read without a null check. Example: limits -10 and 20 give 20, values -30
        /// and 5 give 30, so the result is 30.
        /// </summary>
        public static float? GetStatisticSummaryMaxValue(this StatisticSummary summary)
        {
            float? maxVal = null;

            // Only receives the limit types written through the out arguments; they are not used
            // here.
            var tmpLimitType = new RuleLimitTypeEnum();
            float lowLimit = summary.LowLimit != null ? summary.LowLimit.GetLimitForPresentation(out tmpLimitType) : float.NaN;
            float highLimit = summary.HighLimit.GetLimitForPresentation(out tmpLimitType);

            maxVal = GetMaxValue(lowLimit,highLimit);

            var minVal = summary.GetMinValForPresentation(out tmpLimitType);
            var maxCalcVal = summary.GetMaxValForPresentation(out tmpLimitType);
            var statisticVal =GetMaxValue(minVal, maxCalcVal);

            if (maxVal != null)
            {
                if (statisticVal != null)
                {
                    return GetMaxValue(statisticVal.Value, maxVal.Value);
                }
                else 
                {
                    return maxVal;
                }
            }
            else
            {
                return statisticVal;
            }            
        }

        /// <summary>
        /// Builds the limit pairs for one parameter of one rule. Only the default rule type,
        /// NoIntervalStep1, NoIntervalStep2, IntervalByTarget and IntervalByAbsoluteValue produce
        /// anything; other types return an empty list. A limit is created only when it is non-null
        /// and its LimitDefinition is not NaN, and a pair is added only when at least one side
        /// exists, so the list holds zero, one or two entries.
        /// </summary>
        private static IEnumerable<HighLowLimits> GetLimitsFromStatistics(ComplianceStatisticRuleSummary rule, KeyValuePair<MeasurementParameterBase, StatisticSummary> statisticSummary)
        {
            var res = new List<HighLowLimits>();
            // Hi/Low limit
            MeasurementComplianceLimit maxLimit = null;
            MeasurementComplianceLimit minLimit = null;

            if (statisticSummary.Value.RuleType == default(StatisticRuleEnum) ||
                statisticSummary.Value.RuleType == StatisticRuleEnum.NoIntervalStep1 ||
                statisticSummary.Value.RuleType == StatisticRuleEnum.NoIntervalStep2 ||
                statisticSummary.Value.RuleType == StatisticRuleEnum.IntervalByTarget ||
                statisticSummary.Value.RuleType == StatisticRuleEnum.IntervalByAbsoluteValue)
            {
                if (statisticSummary.Value.HighLimit != null && !float.IsNaN(statisticSummary.Value.HighLimit.LimitDefinition))
                {
                    maxLimit = CreateLimit(rule, statisticSummary.Value.HighLimit, statisticSummary.Key, false);
                }

                if (statisticSummary.Value.LowLimit != null && !float.IsNaN(statisticSummary.Value.LowLimit.LimitDefinition))
                {  
                    minLimit = CreateLimit(rule, statisticSummary.Value.LowLimit, statisticSummary.Key, true);
                }


                // IntervalByTarget adds a second pair, tagged IntervalByTarget, from the
                // target-relative limits, placed before the ordinary pair; this relies on the
                // summary being an IntervalByTargetSummary.
                if (statisticSummary.Value.RuleType == StatisticRuleEnum.IntervalByTarget)
                {
                    MeasurementComplianceLimit minLimitByTarget = null;
                    MeasurementComplianceLimit maxLimitByTarget = null;
                    // Interval by Target high/low limit
                    var intervalByTargetRes = statisticSummary.Value as IntervalByTargetSummary;
                    if (intervalByTargetRes.LowLimitByTarget != null && !float.IsNaN(intervalByTargetRes.LowLimitByTarget.LimitDefinition))
                    {
                        minLimitByTarget = CreateLimit(rule, intervalByTargetRes.LowLimitByTarget, statisticSummary.Key, true);
                    }

                    if (intervalByTargetRes.HighLimitByTarget != null && !float.IsNaN(intervalByTargetRes.HighLimitByTarget.LimitDefinition))
                    {
                        maxLimitByTarget = CreateLimit(rule, intervalByTargetRes.HighLimitByTarget, statisticSummary.Key, false);
                    }

                    if (minLimitByTarget != null || maxLimitByTarget != null) 
                    {
                        var decimalParam = statisticSummary.Key;
                        // The max limit is passed first, then the min, here and for the ordinary
                        // pair below.
                        var limitsByTarget = new HighLowLimits(maxLimitByTarget, minLimitByTarget, StatisticRuleEnum.IntervalByTarget);
                        // Harmonic parameters carry their harmonic number as GroupCode; other
                        // parameters leave GroupCode unset.
                        if (decimalParam.HarmonicNum.HasValue)
                        {
                            limitsByTarget.GroupCode = decimalParam.HarmonicNum.Value;
                        }

                        res.Add(limitsByTarget);
                    }
                }
            }

            if (minLimit != null || maxLimit != null)
            {
                var decimalParam = statisticSummary.Key;
                var limits = new HighLowLimits(maxLimit, minLimit, statisticSummary.Value.RuleType);

                if (decimalParam.HarmonicNum.HasValue)
                {
                    limits.GroupCode = decimalParam.HarmonicNum.Value;
                }

                res.Add(limits);

                return res;
            }

            return res;
        }

        /// <summary>
        /// Copies the parameter and the rule's TimePercentLimit into a new limit. Value and limit
        /// type come from GetLimitForChart, whereas the max-value methods use
        /// GetLimitForPresentation; isMin marks which side of the pair this is.
        /// </summary>
        private static MeasurementComplianceLimit CreateLimit(ComplianceStatisticRuleSummary rule, RuleLimit ruleLimit, MeasurementParameterBase parameter, bool isMin)
        {
            var newLimit =  new MeasurementComplianceLimit();
            newLimit.Parameter = parameter;
            newLimit.Percentage = rule.TimePercentLimit;
            var tmpLimitType = new RuleLimitTypeEnum();                
            var limit = ruleLimit.GetLimitForChart(out tmpLimitType);
            newLimit.LimitType = tmpLimitType;
            newLimit.AbsoluteValue = limit;
            newLimit.IsMinLimit = isMin;

            return newLimit;
        }

        /// <summary>
        /// With both values present the larger absolute value wins through the float overload; with
        /// only one present that value is returned with its sign kept, or null if it is NaN.
        /// Example: (3, -4) gives 4, but (null, -4) gives -4.
        /// </summary>
        public static float? GetMaxValue(this float? v1,float? v2)
        { 
            if (v1 != null && v2!=null)
            {
                return GetMaxValue(v1.Value, v2.Value);
            }
            else if (v1 != null)
            {
                if (float.IsNaN(v1.Value))
                {
                    return null;
                }
                return v1.Value;
            }
            else if (v2 != null)
            {
                if (float.IsNaN(v2.Value))
                {
                    return null;
                }
                return v2.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// SyncInterval is matched against ActivationWhole by comparing string forms; on a match
        /// the name is built from the base description with the translated "All period" label,
        /// otherwise the ordinary translated name is returned.
        /// </summary>
        public static string GetPqParameterName(this MeasurementParameterBase parameter)
        { 
           if(  Convert.ToString( parameter.SyncInterval)==Convert.ToString(IntervalSynchronized.ActivationWhole) )
            {
                return parameter.GetParameterBaseDescTranslatedName(TranslationManager.Instance.TranslateOrSetDefault("Common_COMPLIANCE_All_Period", "All period"));// As per specs, if ActivationWhole then All Period
           }

            return parameter.GetParameterTranslatedName();
        }
    }
}
