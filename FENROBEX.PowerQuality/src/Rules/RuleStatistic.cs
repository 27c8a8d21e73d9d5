/*
 * Abstract base for statistic rules, holding the rule type each subclass picks plus a low and a
 * high limit. HighLimit alone stays publicly writable after construction; LowLimit and RuleType
 * are fixed.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public abstract class RuleStatistic : IRule
    {
        public float HighLimit
        {
            get;
            set;
        }

        public float LowLimit
        {
            get;
            private set;
        }

        public StatisticRuleEnum RuleType
        {
            get; 
            private set;
        }

        public RuleStatistic(StatisticRuleEnum ruleType, float lowLimit, float highLimit)
        {
            RuleType = ruleType;
            HighLimit = highLimit;
            LowLimit = lowLimit;
        }
    }
}
