/*
 * Base class for event-rule results. It holds the rule's verdict, the counted events against the
 * allowed count, the rule's Int64 start and end bounds, the event records and the section name.
 * Each subclass fixes the rule kind through the constructor: EventSummary passes COMP_RULE_EV_U
 * and EventDeltaSummary passes COMP_RULE_EV_DELTA_U. Result, EventCount and RuleID keep public
 * setters and can be changed after construction. The static FindNotchArea helper reads a
 * notch-area number out of an event's additional-data text.
 */
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using System;
using System.Collections.Generic;
using System.Globalization;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.PowerQuality.Results
{
    public abstract class EventBaseSummary : ISummary
    {
        public ComplianceResultEnum Result { get; set; }
        public int EventCount { get; set; }
        public int EventCountLimit { get; private set; }
        public List<EventsData> EventDataList { get; private set; }
        public EventRuleEnum EventRuleType { get; private set; }  // rule types: delta/deviation/duration
        public Int64 EventRuleStartTime { get; private set; }
        public Int64 EventRuleEndTime { get; private set; }
        public Int32 RuleID { get; set; }
        public string SectionName { get; private set; }


        public EventBaseSummary(ComplianceResultEnum result, 
                                int eventCountLimit, 
                                int eventCount, 
                                Int64 eventRuleStartTime,
                                Int64 eventRuleEndTime, 
                                List<EventsData> eventDataList, 
                                string sectionName,
                                EventRuleEnum eventRuleEnum)
        {
            this.Result = result;
            this.EventCount = eventCount;
            this.EventCountLimit = eventCountLimit;
            this.EventRuleStartTime = eventRuleStartTime;
            this.EventRuleEndTime = eventRuleEndTime;
            this.EventDataList = eventDataList;
            EventRuleType = eventRuleEnum;
            SectionName = sectionName;
        }

        // ANGLEc_deg=-20.98,ANGLEa_deg=-23.04,ANGLEb_deg=-18.92,NOTCH_UNIT_lms_times_deg=9.45          
        public static float FindNotchArea(string additionalData)
        {
            // NaN is returned whenever no matching record is found, so callers must test with
            // float.IsNaN rather than compare to zero.
            float notchArea = float.NaN;

            ConfigurationParameterAndValueContainer config;
            // First the text is tried as a configuration message. If that parse succeeds, only its
            // STD_EVENT_ADDITIONAL_DATA value is searched. If that entry is absent, the result
            // stays NaN and the raw text is never scanned.
            if (PQEvent.TryConvertMessageToConfigurations(additionalData, out config))
            {
                string dataStr;
                if (config.TryGetConfigurationValue(StandardConfigurationEnum.STD_EVENT_ADDITIONAL_DATA, out dataStr))
                {
                    string[] dataList = dataStr.Split(',');
                    foreach (string record in dataList)
                    {
                        string[] recordData = record.Split('=');
                        // Keys are compared exactly against the enum member's name, with no
                        // trimming or case folding. The loop does not stop at a match, so if the
                        // key appears twice the last value wins. For example, "X=1,K=2.5,K=3"
                        // gives 3 when K is that name.
                        if (recordData[0] == AdditionalDataEnum.NOTCH_UNIT_lms_times_deg_.ToString())
                        {
                            // float.Parse uses the invariant culture, so a decimal point is read
                            // the same on systems that use a comma separator.
                            notchArea = float.Parse(recordData[1], CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            else
            {
                // This covers the case where the text is not a configuration message. Null or
                // empty text is returned as NaN here because Split would fail on null.
                if (string.IsNullOrEmpty(additionalData))
                {
                    return float.NaN;
                }

                // The fallback treats the whole raw text as the comma-separated key=value list,
                // using the same matching as the branch above.
                string[] dataList = additionalData.Split(',');
                foreach (string record in dataList)
                {
                    string[] recordData = record.Split('=');

                    if (recordData[0] == AdditionalDataEnum.NOTCH_UNIT_lms_times_deg_.ToString())
                    {
                        notchArea = float.Parse(recordData[1], CultureInfo.InvariantCulture);
                    }
                }
            }
            return notchArea;
        }
    }
}
