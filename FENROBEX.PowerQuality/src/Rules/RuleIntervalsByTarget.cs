/*
 * A statistic rule of type COMP_RULE_INTERVALS_BY_TARGET. The base limits go to RuleStatistic, and
 * this class adds by-target low and high limits and a time percent limit. All are fixed at
 * construction because the setters are private.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common;

using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.PowerQuality.Enums;

using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleIntervalsByTarget : RuleStatistic
    {
        public float HighLimitByTarget
        {
            get;
            private set;
        }

        public float LowLimitByTarget
        {
            get;
            private set;
        }

        public float TimePercentLimit
        {
            get;
            private set;
        }

        /// <summary>
        /// All five arguments are floats in the order low, high, low-by-target, high-by-target,
        /// time percent, so swapping two of them compiles without error.
        /// </summary>
        public RuleIntervalsByTarget(float lowLimit, float highLimit, float lowLimitByTarget, float highLimitByTarget, float timePercentLimit)
            : base(StatisticRuleEnum.COMP_RULE_INTERVALS_BY_TARGET, lowLimit, highLimit)
        {
            this.TimePercentLimit = timePercentLimit;
            this.HighLimitByTarget = highLimitByTarget;
            this.LowLimitByTarget = lowLimitByTarget;
        }
    }
}
