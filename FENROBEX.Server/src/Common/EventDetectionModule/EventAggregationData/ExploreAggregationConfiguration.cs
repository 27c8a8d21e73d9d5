/*
 * Reads one event-aggregation rule from a configuration container and tests sets of PQEvent
 * objects against it. The constructor pulls up to four operands, A to D, each built from a
 * configuration ID, an optional comma-separated tag or channel string, a voltage/current type and
 * a NOT flag, and turns them into EventIdentifier objects through BuildEventIdentifier.
 * IsAggregationConditionSatisfied checks each operand with IsConditionSatisfiedForAndCondtition,
 * which uses the static IsSameEventIdentifier to match single events. Rule state is read once in
 * the constructor, while some properties, such as MaxEventDuration and IsSharedEvent, keep public
 * setters for callers.
 */
using FENROBEX.Server.Common.EventDetectionModule.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.Linq;


namespace FENROBEX.Server.Common.EventDetectionModule.EventAggregationData
{
    internal class ExploreAggregationConfiguration
    {
        #region Properties
        /// <summary>
        /// The container passed to the constructor, kept as given.
        /// </summary>
        public ConfigurationParameterAndValueContainer Configurations
        {
            get;
            private set;
        }
        /// <summary>
        /// Required: the constructor throws ArgumentException when the container lacks it, though
        /// the public setter allows later changes.
        /// </summary>
        public UInt32 ConfigurationID { get; set; }
        /// <summary>
        /// Operands A to D are each null when their configuration ID is zero or missing, and a null
        /// operand counts as satisfied in the AND check.
        /// </summary>
        public EventIdentifier EventIdA    
        {
            get;
            private set;
        }
        public EventIdentifier EventIdB
        {
            get;
            private set;
        }
        public EventIdentifier EventIdC
        {
            get;
            private set;
        }

        public EventIdentifier EventIdD
        {
            get;
            private set;
        }
        public LogicBetweenEventsEnum LogicBetweenEventsType
        {
            get;
            private set;
        }
        public EventAggDevModeEnum EventAggDevModeType
        {
            get;
            private set;
        }

        /// <summary>
        /// NOT flags are true only when the stored byte is exactly 1; a negated operand cancels the
        /// aggregation when a matching event is present.
        /// </summary>
        public bool IsNotEventIdA
        {
            get;
            private set;
        }

        public bool IsNotEventIdB
        {
            get;
            private set;
        }

        public bool IsNotEventIdC
        {
            get;
            private set;
        }

        public bool IsNotEventIdD
        {
            get;
            private set;
        }
        /// <summary>
        /// Keeps the enum default when the container has no event class entry. The constructor also
        /// reads it to decide the MaxDeviation to MinDeviation swap.
        /// </summary>
        public FENROBEX.Data.Events.Enums.EventClass EventType
        {
            get;
            private set;
        }
        /// <summary>
        /// Indicate if the aggregated events belong to the event PQ level
        /// </summary>
        public bool IsAggEventBelongToSingleLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Not assigned by this class, so it stays zero until a caller sets it.
        /// </summary>
        public short NumOfAppearanceInLevels
        {
            get;
            set;
        }

        /// <summary>
        /// Set to PQZTimeSpan.MaxValue in the constructor and stays there until a caller assigns a
        /// smaller span.
        /// </summary>
        public TelroLor.PQZTimeSpan MaxEventDuration
        { 
            get; 
            set;
        }
        /// <summary>
        /// Keeps its default unless the container holds an aggregation phase byte, which is cast
        /// directly to the enum.
        /// </summary>
        public FENROBEX.Data.Events.Enums.EventPhaseTypeEnum AggEventPhaseType { get; set; }
        /// <summary>
        /// Set to an empty string when the container has no description entry.
        /// </summary>
        public string EventDesc
        {
            get; 
            private set;
        }
        /// <summary>
        /// IsNotLimitedByDuration is True in case of aggregation
        /// limited by higher event level (for example : INT from DIP ).
        /// </summary>
        public bool IsNotLimitedByDuration
        {
            get;
            set;
        }

        public bool IsSharedEvent { get; set; }
        /// <summary>
        /// Computed once at the end of the constructor, so it reflects the operands and NOT flags
        /// as first read.
        /// </summary>
        public bool IsAggConfBuildOfSingleEventAndNotCondition {
            get;
            private set;
        }
       

        /// <summary>
        /// Counts operands that are present and not negated. It returns false at once if any
        /// counted operand has two or more tags or a defined voltage/current type. It returns true
        /// only when exactly one operand is counted and at least one NOT flag is set. The NOT flags
        /// are read on their own, so a flag on a null operand also qualifies. Example: A is a plain
        /// identifier and B is negated, so the count is 1 and IsNotEventIdB is true, giving true.
        /// </summary>
        private bool IsAggConfigBuildOfSingleEventAndNotCondition()
        {
            int eventCount = 0;
            if ((this.EventIdA != null) && !this.IsNotEventIdA)
            {
                eventCount++;
                // A channel-based operand carries TagCollection {NONE}, which is one entry, so it
                // passes; only tag lists of two or more fail here.
                if (((this.EventIdA.TagCollection != null) && (1 < this.EventIdA.TagCollection.Count())) ||
                   this.EventIdA.VoltageCurrentType != VoltageCurrentEnum.NotDefined)
                {
                    return false;
                }
            }


            if ((this.EventIdB != null) && !this.IsNotEventIdB)
            {
                eventCount++;
                if (((this.EventIdB.TagCollection != null) && (1 < this.EventIdB.TagCollection.Count())) ||
                    this.EventIdB.VoltageCurrentType != VoltageCurrentEnum.NotDefined)
                {
                    return false;
                }
            }

            if ((this.EventIdC != null) && !this.IsNotEventIdC)
            {
                eventCount++;
                if (((this.EventIdC.TagCollection != null) && (1 < this.EventIdC.TagCollection.Count())) ||
                    this.EventIdC.VoltageCurrentType != VoltageCurrentEnum.NotDefined)
                {
                    return false;
                }
            }

            if ((this.EventIdD != null) && !this.IsNotEventIdD)
            {
                eventCount++;
                if (((this.EventIdD.TagCollection != null) && (1 < this.EventIdD.TagCollection.Count())) ||
                   this.EventIdD.VoltageCurrentType != VoltageCurrentEnum.NotDefined)
                {
                    return false;
                }
            }

            if (eventCount == 1)
            {
                if (this.IsNotEventIdA || this.IsNotEventIdB || this.IsNotEventIdC || this.IsNotEventIdD)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion Properties

        #region Construction

        /// <summary>
        /// Only the aggregation configuration ID is mandatory. Every other entry is optional and,
        /// when missing, leaves its operand absent, untyped or not negated.
        /// </summary>
        public ExploreAggregationConfiguration(
            ConfigurationParameterAndValueContainer configurations)
        {
            this.Configurations = configurations;
            MaxEventDuration = TelroLor.PQZTimeSpan.MaxValue;
            UInt32 confID;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_ConfigurationID, out confID))
            {
                this.ConfigurationID = confID;
            }
            else
            {
                throw new ArgumentException("Events Aggregation Configuration Must Hold Event Configuration ID");
            }


            // Zero means the operand is not used; BuildEventIdentifier returns null for it.
            UInt32 idA = 0;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventAConfigurationID, out idA);

            UInt32 idB = 0;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventBConfigurationID, out idB);

            UInt32 idC = 0;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventCConfigurationID, out idC);

            UInt32 idD = 0;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventDConfigurationID, out idD);

            
            // Comma-separated tag names or channel numbers. Null leaves the operand matching on
            // configuration ID and voltage/current type only.
            string ATags = null;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventATags, out ATags);

            string BTags = null;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventBTags, out BTags);

            string CTags = null;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventCTags, out CTags);

            string DTags = null;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventDTags, out DTags);

            // Raw byte cast to VoltageCurrentEnum; it stays NotDefined when the entry is missing.
            byte voltageCurrentAVal;
            VoltageCurrentEnum VoltageCurrentAType  = VoltageCurrentEnum.NotDefined;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventATagsVoltageCurrentType, out voltageCurrentAVal))
            {
                VoltageCurrentAType = (VoltageCurrentEnum)voltageCurrentAVal;
            }

            byte voltageCurrentBVal;
            VoltageCurrentEnum VoltageCurrentBType = VoltageCurrentEnum.NotDefined;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventBTagsVoltageCurrentType, out voltageCurrentBVal))
            {
                VoltageCurrentBType = (VoltageCurrentEnum)voltageCurrentBVal;
            }

            byte voltageCurrentCVal;
            VoltageCurrentEnum VoltageCurrentCType = VoltageCurrentEnum.NotDefined;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventCTagsVoltageCurrentType, out voltageCurrentCVal))
            {
                VoltageCurrentCType = (VoltageCurrentEnum)voltageCurrentCVal;
            }

            byte voltageCurrentDVal;
            VoltageCurrentEnum VoltageCurrentDType = VoltageCurrentEnum.NotDefined;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventDTagsVoltageCurrentType, out voltageCurrentDVal))
            {
                VoltageCurrentDType = (VoltageCurrentEnum)voltageCurrentDVal;
            }

            this.EventIdA = BuildEventIdentifier(idA, ATags,VoltageCurrentAType);
            this.EventIdB = BuildEventIdentifier(idB, BTags,VoltageCurrentBType);
            this.EventIdC = BuildEventIdentifier(idC, CTags,VoltageCurrentCType);
            this.EventIdD = BuildEventIdentifier(idD, DTags,VoltageCurrentDType);


            byte notOperatorA;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventAIsNotOperator, out notOperatorA);

            byte notOperatorB;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventBIsNotOperator, out notOperatorB);

            byte notOperatorC;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventCIsNotOperator, out notOperatorC);

            byte notOperatorD;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventDIsNotOperator, out notOperatorD);

            // Cast to LogicBetweenEventsEnum below. IsAggregationConditionSatisfied evaluates
            // operands only for AndOperator and returns EnoughAgg for any other value.
            byte logicalOperator;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventAggregationLogicalOperator, out logicalOperator);

            byte aggDevMode;
            configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventAggDeviationMode, out aggDevMode);

            ushort eventType;

            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventAggregation_EventClassType, out eventType))
            {
                this.EventType =(FENROBEX.Data.Events.Enums.EventClass) eventType;
            }

            this.LogicBetweenEventsType = (LogicBetweenEventsEnum)logicalOperator;
            this.EventAggDevModeType = (EventAggDevModeEnum)aggDevMode;
            // MaxDeviation is swapped to MinDeviation only for the SubCycleOscillatoryTransient
            // and StepTransient classes. This depends on EventType, which is read just above; all
            // other modes are kept as configured.
            if (this.EventAggDevModeType == EventAggDevModeEnum.MaxDeviation)
            {
                if ((this.EventType == FENROBEX.Data.Events.Enums.EventClass.SubCycleOscillatoryTransient) ||
                    (this.EventType == FENROBEX.Data.Events.Enums.EventClass.StepTransient))
                {
                    this.EventAggDevModeType = EventAggDevModeEnum.MinDeviation;
                }
            }
            // Any byte other than 1, such as 0 or 2, leaves the flag false.
            this.IsNotEventIdA = (notOperatorA == 1) ? true : false;
            this.IsNotEventIdB = (notOperatorB == 1) ? true : false;
            this.IsNotEventIdC = (notOperatorC == 1) ? true : false;
            this.IsNotEventIdD = (notOperatorD == 1) ? true : false;

            byte eventPhase;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventAggregationPhase, out eventPhase))
            {
                this.AggEventPhaseType =(FENROBEX.Data.Events.Enums.EventPhaseTypeEnum)eventPhase;
            }

            string eventDescription;
            if (configurations.TryGetConfigurationValue(StandardConfigurationEnum.EventsAggregation_EventDescription, out  eventDescription))
            {
                this.EventDesc = eventDescription;
            }
            else
            {
                this.EventDesc = "";
            }





            // Must run after the operands and NOT flags are set, because the check reads both.
            IsAggConfBuildOfSingleEventAndNotCondition = IsAggConfigBuildOfSingleEventAndNotCondition();
        }
        #endregion Construction

        #region Methods

        #region Public

        /// <summary>
        /// Checks operands A to D in order against the whole events array. Under AndOperator, the
        /// first negated operand with a matching event returns Canceled, and later operands are
        /// skipped. Otherwise the result is EnoughAgg only if every operand is satisfied, else
        /// PartialAgg. Example: A matches, B is negated with no match, and C and D are null. That
        /// gives true, true, true, true, so the result is EnoughAgg.
        /// </summary>
        public EventAggStateEnum IsAggregationConditionSatisfied(
            params PQEvent[] events)
        {
            switch (LogicBetweenEventsType)
            {
                case LogicBetweenEventsEnum.AndOperator:
                    bool isAggNeedToBeCanceled;
                    bool eventAReml = IsConditionSatisfiedForAndCondtition(EventIdA, IsNotEventIdA,out isAggNeedToBeCanceled, events);
                    if (isAggNeedToBeCanceled)
                    {
                        return EventAggStateEnum.Canceled;
                    }
                    bool eventBReml = IsConditionSatisfiedForAndCondtition(EventIdB, IsNotEventIdB, out isAggNeedToBeCanceled, events);
                    if (isAggNeedToBeCanceled)
                    {
                        return EventAggStateEnum.Canceled;
                    }
                    bool eventCReml = IsConditionSatisfiedForAndCondtition(EventIdC, IsNotEventIdC, out isAggNeedToBeCanceled, events);
                    if (isAggNeedToBeCanceled)
                    {
                        return EventAggStateEnum.Canceled;
                    }
                    bool eventDReml = IsConditionSatisfiedForAndCondtition(EventIdD, IsNotEventIdD, out isAggNeedToBeCanceled, events);
                    if (isAggNeedToBeCanceled)
                    {
                        return EventAggStateEnum.Canceled;
                    }
                    // Because null operands count as satisfied, with only A configured this
                    // reduces to whether A matched.
                    if (!(eventAReml && eventBReml && eventCReml && eventDReml))
                    {

                        return 
                        EventAggStateEnum.PartialAgg;
                    }
                    else
                    {


                        return EventAggStateEnum.EnoughAgg;
                    }

                default:
                    return EventAggStateEnum.EnoughAgg;
            }

        }

        /// <summary>
        /// Returns If Event match EventIdentifier , Parameters match
        /// </summary>
        internal static bool IsSameEventIdentifier(PQEvent newEv, EventIdentifier eventIdentifier)
        {
            // Matching starts with the configuration ID. If a channel list exists, every listed
            // channel must be on the event. Otherwise, a real tag list needs at least one tag
            // shared with newEv.GetTags(). When the tags are just NONE, the voltage/current type
            // needs at least one named phase of that kind.
            if (eventIdentifier == null)
            {
                return false;
            }
            if (newEv.ConfigurationID != eventIdentifier.ConfID)
            {
                return false;
            }
            if (eventIdentifier.ChList == null)
            {
                // Collections built by BuildEventIdentifier hold at least one entry, so First()
                // finds an element there.
                if (eventIdentifier.TagCollection != null && eventIdentifier.TagCollection.First() != FENROBEX.Data.Configurations.Enums.TagConfigEnum.NONE)
                {
                    // Example: identifier tags {X, Y} and event tags {Y} intersect to {Y}, so the
                    // event matches.
                    IEnumerable<FENROBEX.Data.Configurations.Enums.TagConfigEnum> intersectTags = eventIdentifier.TagCollection.Intersect(newEv.GetTags());
                    if ((intersectTags == null) || (intersectTags.Count() == 0))
                    {
                        return false;
                    }
                }
                else
                {

                    // NotDefined falls to default and accepts the event once the ID has matched.
                    switch (eventIdentifier.VoltageCurrentType)
                    {
                        case VoltageCurrentEnum.Voltage:
                            if (newEv.VoltagePhases.NamePhases.Count < 1)
                            {
                                return false;
                            }
                            break;
                        case VoltageCurrentEnum.Current:
                            if (newEv.CurrentPhases.NamePhases.Count < 1)
                            {
                                return false;
                            }
                            break;
                        default:
                            break;
                    }
                }

            }
            else
            {
                // Extra channels on the event are allowed. Example: ChList {1,3} matches event
                // channels {1,2,3} but fails against {1,2}.
                if (!eventIdentifier.ChList.All(ch => { return newEv.Channels.Contains(ch); }))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Returns true when the operand is satisfied: a plain operand needs at least one matching
        /// event, a negated one needs none. A match on a negated operand also returns true but sets
        /// isAggNeedToBeCanceled, which the caller checks before the result. A null identifier is
        /// satisfied and never cancels.
        /// </summary>
        private bool IsConditionSatisfiedForAndCondtition(EventIdentifier eventIdentifier, bool isNotEvent, out bool isAggNeedToBeCanceled, params PQEvent[] events)
        {
           
            isAggNeedToBeCanceled = false;
            if (eventIdentifier == null)
           {
               return true;
           }

            // Stops at the first match; further matching events change nothing.
            foreach (var ev in events)
            {
                if (IsSameEventIdentifier(ev, eventIdentifier))
                {
                    if (isNotEvent)
                    {
                        isAggNeedToBeCanceled = true;
                    }
                    return true;
                }
            }

            if (isNotEvent)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Turns one operand's raw values into an EventIdentifier. A zero ID gives null. A null
        /// string gives tags {NONE} and no channels. A string whose first entry is a non-numeric
        /// TagConfigEnum name gives a tag list; any other string gives a channel list with tags
        /// {NONE}.
        /// </summary>
        private EventIdentifier BuildEventIdentifier(UInt32 eventConf, string eventTags,VoltageCurrentEnum voltageCurrentEnum)
        {
            if (eventConf != 0)
            {
                if (eventTags != null)
                {
                    FENROBEX.Data.Configurations.Enums.TagConfigEnum t;
                    
                    var tagArr = eventTags.Split(new char[] { ',' });

                    // The first comma-separated entry decides the kind. If it parses as
                    // TagConfigEnum and is not a number, every entry is read as a tag; otherwise
                    // every entry is read as a channel number.
                    int firstCh;
                    // Enum.TryParse also accepts numeric text, so the int.TryParse test is what
                    // keeps an entry like "5" in the channel branch.
                    if (!int.TryParse(tagArr[0], out firstCh) && Enum.TryParse(tagArr[0], out t))
                    {
                        var tags = new System.Collections.Generic.List<FENROBEX.Data.Configurations.Enums.TagConfigEnum>();
                        foreach (var tagStr in tagArr)
                        {
                            // Entries after the first are not checked: one that fails to parse
                            // adds the default TagConfigEnum value, which Enum.TryParse leaves in
                            // t on failure.
                            Enum.TryParse(tagStr, out t);
                            tags.Add(t);
                        }
                        IEnumerable<FENROBEX.Data.Configurations.Enums.TagConfigEnum> CastList = tags.Cast<FENROBEX.Data.Configurations.Enums.TagConfigEnum>();

                        return new EventIdentifier(eventConf, CastList, null, voltageCurrentEnum);
                    }
                    else
                    {
                        var chList = new System.Collections.Generic.List<int>();
                        // Every entry must parse as an integer, so int.Parse throws
                        // FormatException for input such as "1,,2" or an unknown name in the first
                        // slot.
                        var chArr = eventTags.Split(new char[] { ',' });
                        foreach (var ch in chArr)
                        {
                            chList.Add(int.Parse(ch));
                        }
                        return new EventIdentifier(eventConf, new[] { FENROBEX.Data.Configurations.Enums.TagConfigEnum.NONE }, chList,voltageCurrentEnum);
                    }
                }
                else
                {
                  return  new EventIdentifier(eventConf, new[] { FENROBEX.Data.Configurations.Enums.TagConfigEnum.NONE },null,voltageCurrentEnum);
                }
            }
            return null;
        }
        #endregion Private

        #endregion Methods
    }
}
