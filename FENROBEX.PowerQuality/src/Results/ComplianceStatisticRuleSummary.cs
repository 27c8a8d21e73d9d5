/*
 * Records one statistic rule's outcome: result, data availability, rule time range, a time-percent
 * limit, and a map from measured parameters to their StatisticSummary. The rule type is copied
 * from the first map entry at construction. Two queries inspect that map: whether its first
 * parameter is a harmonic, and whether no parameter carries a non-empty low limit.
 */
namespace FENROBEX.PowerQuality.Results
{
    using System.Collections.Generic;
    using System.Linq;
    using FENROBEX.Data;
    using FENROBEX.Data.Common;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Enums;
    using FENROBEX.PowerQuality.Rules;

    /// <summary>
    /// summary of compliance per frame for rule compliance summary
    /// </summary>
    public class ComplianceStatisticRuleSummary 
    {
        #region properties

        public ComplianceResultEnum Result { get; set; }

        public float DataAvailablePercent { get; set; }

        public string ResultTag { get; set; }

        public TimeRange RuleTimeRange { get; private set; }

        /// <summary>
        /// percent limit that need to be over in order to fail
        /// </summary>
        public float TimePercentLimit { get; private set; }

        public StatisticRuleEnum StatisticRuleType { get; set; }

        public short RuleID { get; set; }

        public string SectionName { get; set; }

        public Dictionary<MeasurementParameterBase, StatisticSummary> ParamToStatisticRes { get; private set; }

        #endregion

        public ComplianceStatisticRuleSummary(ComplianceResultEnum result, float dataAvailablePercent, 
                    float timePercentLimitOrPercentile, TimeRange ruleTimeRange, Dictionary<MeasurementParameterBase, StatisticSummary> paramToStatisticRes)
        {
            Result = result;
            DataAvailablePercent = dataAvailablePercent;
            // An empty map leaves StatisticRuleType at its default, which callers can set later.
            // The map must not be null, because Count is read before anything else.
            if (0 < paramToStatisticRes.Count)
            {
                StatisticRuleType = paramToStatisticRes.First().Value.RuleType;
            }
            
                // The one argument is stored whether the caller means a time-percent limit or a
                // percentile.
                TimePercentLimit = timePercentLimitOrPercentile;
            
            ParamToStatisticRes = paramToStatisticRes;

            RuleTimeRange = ruleTimeRange;
        }

        public bool IsMsrPrmInRuleOfHarmonicType()
        {
            // The map must be non-empty, because First() throws otherwise. Any non-null
            // HarmonicNum on the first key counts as harmonic.
            if (ParamToStatisticRes.First().Key.HarmonicNum != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// returns true in case this rule has no low limit
        /// </summary>
        public bool HasOnlyMaxLimit()
        {
            // An empty map returns false, so a rule with no parameters is not reported as
            // max-only.
            if (ParamToStatisticRes.Count == 0)
            {
                return false;
            }

            foreach (StatisticSummary statSummary in ParamToStatisticRes.Values)
            {
                // A low limit that is null or reports IsEmpty() is ignored; one real low limit on
                // any parameter makes the answer false. For example, one parameter with a null low
                // limit and another with an empty one gives true.
                if ((statSummary.LowLimit != null) && (!statSummary.LowLimit.IsEmpty()))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
