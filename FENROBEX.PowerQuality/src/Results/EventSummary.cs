/*
 * Result of an event rule tagged COMP_RULE_EV_U. To the base event summary it adds a deviation
 * limit pair, a duration limit pair in milliseconds, and a separate RangeEnum for each pair.
 */
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality.Results
{
    public class EventSummary : EventBaseSummary
    {
        public float MaxDeviationLimit { get; private set; }
        public float MinDeviationLimit { get; private set; }

        public float MaxDurationMilliSec { get; private set; }
        public float MinDurationMilliSec { get; private set; }

        public RangeEnum DeviationRangeType { get; private set; }
        public RangeEnum DurationRangeType { get; private set; }

        /// <summary>
        /// downLimit is stored as MinDeviationLimit and upLimit as MaxDeviationLimit. The duration
        /// pair arrives min first, then max. The two RangeEnum arguments go to DeviationRangeType
        /// and DurationRangeType in that order.
        /// </summary>
        public EventSummary(ComplianceResultEnum result, int eventCountLimit, int eventCount, List<EventsData> eventDataList, 
                            float downLimit, float upLimit, float minDurationMilliSec, float maxDurationMilliSec,
                            RangeEnum deviationRangeType, RangeEnum durationRangeType,
                            long eventRuleStartTime, long eventRuleEndTime,
                            string sectionName)
            : base(result, eventCountLimit, eventCount, eventRuleStartTime, eventRuleEndTime, eventDataList, sectionName, EventRuleEnum.COMP_RULE_EV_U)
        {
            MaxDeviationLimit = upLimit;
            MinDeviationLimit = downLimit;
            MaxDurationMilliSec = maxDurationMilliSec;
            MinDurationMilliSec = minDurationMilliSec;
            DeviationRangeType = deviationRangeType;
            DurationRangeType = durationRangeType;
        }

    }
}
