/*
 * Holds the per-chart data a compliance report uses: which measurement parameters to plot and
 * which limits to check them against. Every chart type derives from CompliancePrmChartInfo, which
 * carries the two optional limit sets and a report-only flag. Harmonic charts fill their limits
 * step by step through AddLimit, grouped by harmonic number and kept unique by time percent.
 * Regular, scatter and statistics charts take their parameters in the constructor; the statistics
 * chart expands each parameter into a statistics parameter using the summary's low and high range.
 */
using System;
using System.Collections.Generic;
using MathNet.Symbolics;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.PowerQuality.Results;


namespace FENROBEX.CommonReport
{
    public class ComplianceHarmonicPrmData : CompliancePrmChartInfo
    {
        /// <summary>
        /// Counts distinct harmonic numbers, and goes up only when AddLimit creates a new key, so
        /// it always equals HarmonicNumToRuleMap.Count unless a subclass sets it directly.
        /// </summary>
        public int NumOfHarmonic { get; protected set; }
        public HashSet<MeasurementParameterBase> MsrPrmSet { get; private set; }
        public Dictionary<int, List<RuleMinMaxLimit>> HarmonicNumToRuleMap { get; private set; }

        public ComplianceHarmonicPrmData()
        {
            NumOfHarmonic = 0;
            MsrPrmSet = new HashSet<MeasurementParameterBase>();
            HarmonicNumToRuleMap = new Dictionary<int, List<RuleMinMaxLimit>>();
        }

        /// <summary>
        /// Merges into the existing set and never replaces it, so repeated calls build up
        /// parameters; items already present by HashSet equality are skipped, and a null argument
        /// throws from UnionWith.
        /// </summary>
        public void AddMsrPrms(HashSet<MeasurementParameterBase> msrPrmSet)
        {
            MsrPrmSet.UnionWith(msrPrmSet);
        }

        /// <summary>
        /// The first limit given for a harmonic and time percent wins; a later call with the same
        /// pair is ignored even if highLimit differs. For example, AddLimit(5, 6, 95) then
        /// AddLimit(5, 8, 95) keeps 6, while AddLimit(5, 8, 99) adds a second rule. Float equality
        /// is exact, and a NaN time percent never matches, so it is appended on every call.
        /// </summary>
        public void AddLimit(int harmonicNum, float highLimit, float timePercent)
        {
            List<RuleMinMaxLimit> rules;
            if (!HarmonicNumToRuleMap.TryGetValue(harmonicNum, out rules))
            {
                NumOfHarmonic++;
                rules = new List<RuleMinMaxLimit>();
                HarmonicNumToRuleMap.Add(harmonicNum, rules);
                var newRuleLimit = new RuleMinMaxLimit(timePercent, highLimit, Single.NaN);
                rules.Add(newRuleLimit);
            }
            else if (!rules.Exists((x) => x.TimePercent == timePercent))
            {
                var newRuleLimit = new RuleMinMaxLimit(timePercent, highLimit, Single.NaN);
                rules.Add(newRuleLimit);
            }
        }
    }
    /// <summary>
    /// Its parameterless constructor leaves both limit sets null, so consumers must allow for
    /// missing limits.
    /// </summary>
    public class CompliancePrmChartInfo
    {
        public bool IsOnlyForReport { get; set; }
        public RuleMinMaxLimits RuleLimits { get; set; }
        public RuleMinMaxLimits RuleLimitsByTarget { get; set; }

        public CompliancePrmChartInfo()
        {
        }
        public CompliancePrmChartInfo(RuleMinMaxLimits ruleLimits, RuleMinMaxLimits ruleLimitsByTarget)
        {
            this.RuleLimits = ruleLimits;
            this.RuleLimitsByTarget = ruleLimitsByTarget;
        }
    }
    /// <summary>
    /// Groups the upper and lower bounds for regulation and frequency with single upper bounds for
    /// unbalance, THD and flicker, and compares them by value.
    /// </summary>
    class CompliancePrmProbLimits
    {
        public float RegulationHighest { get; private set; }
        public float RegulationLowest { get; private set; }
        public float UnbalanceHighest { get; private set; }
        public float THDHighest { get; private set; }
        public float FlickerHighest { get; private set; }
        public float FrequencyHighest { get; private set; }
        public float FrequencyLowest { get; private set; }

        /// <summary>
        /// Each lower bound comes before its upper bound in the parameter list, while the
        /// properties are assigned in a different order.
        /// </summary>
        public CompliancePrmProbLimits(float regulationLowest, float regulationHighest, float unbalanceHighest, float THDHighestPrm,
                                       float flickerHighest, float frequencyLowest, float frequencyHighest)
        {
            this.RegulationHighest = regulationHighest;
            this.RegulationLowest = regulationLowest;
            this.UnbalanceHighest = unbalanceHighest;
            this.THDHighest = THDHighestPrm;
            this.FlickerHighest = flickerHighest;
            this.FrequencyHighest = frequencyHighest;
            this.FrequencyLowest = frequencyLowest;
        }
        /// <summary>
        /// Compares all seven bounds exactly; because NaN never equals NaN, two instances that both
        /// hold a NaN bound are not equal.
        /// </summary>
        public bool Equals(CompliancePrmProbLimits other)
        {
            if (other == null) return false;
            if (other.RegulationHighest != this.RegulationHighest) return false;
            if (other.RegulationLowest != this.RegulationLowest) return false;
            if (other.UnbalanceHighest != this.UnbalanceHighest) return false;
            if (other.THDHighest != this.THDHighest) return false;
            if (other.FlickerHighest != this.FlickerHighest) return false;
            if (other.FrequencyHighest != this.FrequencyHighest) return false;
            if (other.FrequencyLowest != this.FrequencyLowest) return false;
            return true;
        }

        /// <summary>
        /// Adds the field hashes, so equal instances give equal hashes; different bounds can still
        /// collide, for example when two values are swapped between fields.
        /// </summary>
        public override int GetHashCode()
        {
            return RegulationHighest.GetHashCode() + RegulationLowest.GetHashCode()
                 + UnbalanceHighest.GetHashCode() + THDHighest.GetHashCode() + FlickerHighest.GetHashCode() + FrequencyHighest.GetHashCode() + FrequencyLowest.GetHashCode();
        }
    }
    public class ComplianceRegularPrmData : CompliancePrmChartInfo
    {
        public HashSet<MeasurementParameterBase> MsrPrmSet { get; private set; }
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public HashSet<MeasurementParameterBase> SecondaryMsrPrmSet { get; set;}

        /// <summary>
        /// Keeps the caller's set reference, so later changes to that set show up here.
        /// </summary>
        public ComplianceRegularPrmData(RuleMinMaxLimits ruleLimits, RuleMinMaxLimits ruleLimitsByTarget, HashSet<MeasurementParameterBase> msrPrmSet) : base(ruleLimits, ruleLimitsByTarget)
        {
            this.MsrPrmSet = msrPrmSet;
        }
    }

    public class ComplianceScatterPrmData : CompliancePrmChartInfo
    {
        public MeasurementParameterBase MsrPrmY { get; private set; }
        public MeasurementParameterBase MsrPrmX { get; private set; }
        public List<string> PolynomLimits { get; set; }
        public List<Expression> PolynomList { get; private set; }

        /// <summary>
        /// Uses the base parameterless constructor, so both limit sets start null.
        /// </summary>
        public ComplianceScatterPrmData(MeasurementParameterBase msrPrmX, MeasurementParameterBase msrPrmY)
        {
            this.MsrPrmY = msrPrmY;
            this.MsrPrmX = msrPrmX;
        }
    }

    public class ComplianceStatisticsPrmData : CompliancePrmChartInfo
    {
        public HashSet<StatisticsMeasurementParameter> StatisticsMeasurementPrms { get; set; }
        public StatisticsChartSummaryInfo StatisticsChartSummaryInfo { get; set; }

        /// <summary>
        /// The summary must be non-null, and the parameter list is read and expanded once, here.
        /// </summary>
        public ComplianceStatisticsPrmData(StatisticsChartSummaryInfo statisticsChartSummaryInfo)
        {
            this.StatisticsChartSummaryInfo = statisticsChartSummaryInfo;
            CreateStatisticsPrms(statisticsChartSummaryInfo.MsrPrmsList, StatisticsChartSummaryInfo.GetLowRange(), StatisticsChartSummaryInfo.GetHighRange());
        }
        /// <summary>
        /// Builds a new set on each call; every parameter gets the same low and high range.
        /// </summary>
        private void CreateStatisticsPrms(IEnumerable<MeasurementParameterBase> prms, float lowRange, float highRange)
        {
            StatisticsMeasurementPrms = new HashSet<StatisticsMeasurementParameter>();
            foreach (var prm in prms)
            {
                var statPrm = new StatisticsMeasurementParameter(prm, lowRange, highRange);
                StatisticsMeasurementPrms.Add(statPrm);
            }
        }
    }

    public class CompliancePriredorHarmonicPrmData : ComplianceHarmonicPrmData
    {
        /// <summary>
        /// Follows the same first-wins rule per harmonic and time percent as the base AddLimit, and
        /// also stores farmContribution in PrmVal; a duplicate call does not change the stored
        /// contribution.
        /// </summary>
        public void AddLimit(int harmonicNum, float highLimit, float timePercent, float farmContribution)
        {
            List<RuleMinMaxLimit> rules;
            if (!HarmonicNumToRuleMap.TryGetValue(harmonicNum, out rules))
            {
                NumOfHarmonic++;
                rules = new List<RuleMinMaxLimit>();
                HarmonicNumToRuleMap.Add(harmonicNum, rules);
                var newRuleLimit = new RuleMinMaxLimit(timePercent, highLimit, Single.NaN);
                newRuleLimit.PrmVal = farmContribution;
                rules.Add(newRuleLimit);
            }
            else if (!rules.Exists((x) => x.TimePercent == timePercent))
            {
                var newRuleLimit = new RuleMinMaxLimit(timePercent, highLimit, Single.NaN);
                newRuleLimit.PrmVal = farmContribution;
                rules.Add(newRuleLimit);
            }
        }
    }
}
