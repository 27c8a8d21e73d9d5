/*
 * Statistic rule of type COMP_RULE_SEQUENCE. It carries two consecutive-failure counts alongside
 * the inherited low and high limits, all fixed by the constructor.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleSequence : RuleStatistic
    {
        public int ConsecutiveFailureLimit
        {
            get;
            private set;
        }
        public int ConsecutiveFailureBulkLimit
        {
            get;
            private set;
        }

        /// <summary>
        /// Both counts are stored as given; nothing checks their range or how they relate to each
        /// other.
        /// </summary>
        public RuleSequence(float lowLimit, float highLimit, int consecutiveFailureLimit, int consecutiveFailureBulkLimit):
            base(FENROBEX.PowerQuality.Enums.StatisticRuleEnum.COMP_RULE_SEQUENCE, lowLimit, highLimit)
        {
            ConsecutiveFailureLimit = consecutiveFailureLimit;
            ConsecutiveFailureBulkLimit = consecutiveFailureBulkLimit;
        }
    }
}
