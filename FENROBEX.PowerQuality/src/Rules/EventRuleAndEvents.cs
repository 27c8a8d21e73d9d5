/*
 * Holds one event-rule setup: event rules keyed by value range, the event classes and byte user
 * tags involved, and flags for returning event data, for sections and for adding data. The
 * constructor sets every property once and stores the given collections by reference.
 */
using System.Collections.Generic;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class EventRuleAndEvents
    {
        public bool IsReturnEventsData
        {
            get;
            private set;
        }
        /// <summary>
        /// ValRange keys compare by MinVal, MaxVal and RangeType, so two separate range objects
        /// with equal values find the same rule. Changing a key's MinVal or MaxVal after insertion
        /// changes its hash, and the entry can then no longer be found.
        /// </summary>
        public Dictionary<ValRange, RuleEventBase> ComplianceNominalRangeToEventBaseRuleMap
        {
            get;
            private set;
        }
        public List<EventClass> EventClassList
        {
            get;
            private set;
        }
        public HashSet<byte> UserTagSet
        {
            get;
            private set;
        }
        public bool IsSectionsExist
        {
            get;
            private set;
        }

        public bool IsAddAdditionalData
        {
            get;
            private set;
        }

        public string SectionName
        {
            get;
            private set;
        }
            
        public EventRuleAndEvents(Dictionary<ValRange, RuleEventBase> complianceNominalRangeToEventBaseRuleMap, List<EventClass> eventClassList,
                                    HashSet<byte> userTagSet, bool returnEventsData, bool isSectionsExist, bool isAddAdditionalData, string sectionName)
        {
            ComplianceNominalRangeToEventBaseRuleMap = complianceNominalRangeToEventBaseRuleMap;
            EventClassList = eventClassList;
            UserTagSet = userTagSet;
            IsReturnEventsData = returnEventsData;
            IsSectionsExist = isSectionsExist;
            IsAddAdditionalData = isAddAdditionalData;
            SectionName = sectionName;
        }
    }
}
