/*
 * Statistic rule of type COMP_RULE_AVG that adds nothing beyond the inherited low and high limits.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleAvg : RuleStatistic
    {
        public RuleAvg(float lowLimit, float highLimit) : 
            base( StatisticRuleEnum.COMP_RULE_AVG, lowLimit, highLimit)
        {
        }
    }
}
