/*
 * Result of a delta event rule. It is the base event summary tagged COMP_RULE_EV_DELTA_U, plus the
 * lower and upper delta limits and a RangeEnum that says how that range is applied.
 */
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality.Results
{
    public class EventDeltaSummary : EventBaseSummary
    {
        public float MaxDeltaLimit { get; private set; }
        public float MinDeltaLimit { get; private set; }

        public RangeEnum DeviationRangeType { get; private set; }

        /// <summary>
        /// The parameter order differs from the base constructor's. Here the limits come before the
        /// time bounds and the section name comes last, and min is passed before max, so positional
        /// callers must follow this order.
        /// </summary>
        public EventDeltaSummary(ComplianceResultEnum result, int eventCountLimit, int eventCount, 
                                 List<EventsData> eventDataList, float minDeltaLimit, float maxDeltaLimit,
                                 RangeEnum deviationRangeType,
                                 long eventRuleStartTime, long eventRuleEndTime,
                                 string sectionName)
            : base(result, eventCountLimit, eventCount, eventRuleStartTime, eventRuleEndTime, eventDataList, sectionName, EventRuleEnum.COMP_RULE_EV_DELTA_U)
        {
            MaxDeltaLimit = maxDeltaLimit;
            MinDeltaLimit = minDeltaLimit;
            DeviationRangeType = deviationRangeType;
        }
    }
}
