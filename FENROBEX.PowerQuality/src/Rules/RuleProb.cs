/*
 * Statistic rule of type COMP_RULE_PROB that adds a percentile. The constructor takes it first, as
 * probTime, ahead of the low and high limits.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleProb : RuleStatistic
    {
        public float ProbPercentile
        {
            get;
            private set;
        }

        public RuleProb(float probTime, float lowLimit, float highLimit) : 
            base(StatisticRuleEnum.COMP_RULE_PROB, lowLimit, highLimit)
        {
            ProbPercentile = probTime;
        }
    }
}
