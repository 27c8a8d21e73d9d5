/*
 * Event rule whose type is always COMP_RULE_EV_DELTA_U. It holds a minimum and maximum delta limit
 * and a deviation range type, and passes both counters to RuleEventBase.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleEventDelta : RuleEventBase
    {
        public float MaxDeltaLimit
        {
            get; 
            private set;
        }
        public float MinDeltaLimit
        {
            get;
            private set;
        }

        public RangeEnum DeviationRangeType
        {
            get;
            private set;
        }

        /// <summary>
        /// minDeltaLimit comes first and maxDeltaLimit second. Neither their order nor their values
        /// are checked.
        /// </summary>
        public RuleEventDelta(float minDeltaLimit, float maxDeltaLimit, RangeEnum deviationRangeType,
            int eventLimitCounter, int eventLimitByTargetCounter) : 
            base(FENROBEX.PowerQuality.Enums.EventRuleEnum.COMP_RULE_EV_DELTA_U, eventLimitCounter, eventLimitByTargetCounter)   
        {
            MaxDeltaLimit = maxDeltaLimit;
            MinDeltaLimit = minDeltaLimit;
            DeviationRangeType = deviationRangeType;
        }
    }
}
