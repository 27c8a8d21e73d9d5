/*
 * Statistic rule of type COMP_RULE_INTERVALS that adds a time-percent limit. Unlike the inherited
 * low limit, this can be reassigned after construction.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleIntervals : RuleStatistic
    {
        public float TimePercentLimit
        {
            get; 
            set;
        }

        public RuleIntervals(float lowLimit, float highLimit, float timePercentLimit) : 
            base(FENROBEX.PowerQuality.Enums.StatisticRuleEnum.COMP_RULE_INTERVALS, lowLimit, highLimit)
        {
            TimePercentLimit = timePercentLimit;
        }
    }
}
