/*
 * Event rule whose type is always COMP_RULE_EV_U. It adds up and down deviation limits, minimum
 * and maximum durations in milliseconds, and a range type for each; its two counters go to
 * RuleEventBase.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleEvent : RuleEventBase
    {
        public float UpLimit
        {
            get; 
            private set;
        }
        public float DownLimit
        {
            get;
            private set;
        }

        public float MaxDurationMilliSec
        {
            get;
            private set;
        }

        public float MinDurationMilliSec
        {
            get;
            private set;
        }

        public RangeEnum DeviationRangeType
        {
            get;
            private set;
        }

        public RangeEnum DurationRangeType
        {
            get;
            private set;
        }

        /// <summary>
        /// The parameters run down, up, minimum duration, maximum duration, which is not the
        /// property order. The constructor does not check that downLimit is below upLimit or that
        /// the minimum duration is below the maximum.
        /// </summary>
        public RuleEvent(float downLimit, float upLimit,float minDurationMilliSec, float maxDurationMilliSec, RangeEnum deviationRangeType, RangeEnum durationRangeType,
            int eventLimitCounter, int eventLimitByTargetCounter): 
            base(EventRuleEnum.COMP_RULE_EV_U, eventLimitCounter, eventLimitByTargetCounter)
        {
            UpLimit = upLimit;
            DownLimit = downLimit;
            MaxDurationMilliSec = maxDurationMilliSec;
            MinDurationMilliSec = minDurationMilliSec;
            DeviationRangeType = deviationRangeType;
            DurationRangeType = durationRangeType;
        }
    }
}
