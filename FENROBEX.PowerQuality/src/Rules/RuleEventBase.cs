/*
 * Shared base for event rules. It holds the rule type each subclass passes in and two event-count
 * limits, all set once by the constructor. Being abstract, it is only created through subclasses
 * such as RuleEvent and RuleEventDelta.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public abstract class RuleEventBase : IRule
    {
        public EventRuleEnum RuleType
        {
            get;
            private set;
        }

        public int EventLimitCounter
        {
            get;
            private set;
        }

        public int EventLimitByTargetCounter
        {
            get;
            private set;
        }
        public RuleEventBase(EventRuleEnum ruleType, int eventLimitCounter, int eventLimitByTargetCounter) 
        {
            RuleType = ruleType;
            EventLimitCounter = eventLimitCounter;
            EventLimitByTargetCounter = eventLimitByTargetCounter;
        }
        
    }
}
