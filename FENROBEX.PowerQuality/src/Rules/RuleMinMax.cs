/*
 * Statistic rule of type COMP_RULE_MIN_MAX that adds nothing beyond the inherited low and high
 * limits.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleMinMax : RuleStatistic
    {
        public RuleMinMax(float lowLimit, float highLimit) : 
            base( StatisticRuleEnum.COMP_RULE_MIN_MAX, lowLimit, highLimit)
        {
        }
    }
}
