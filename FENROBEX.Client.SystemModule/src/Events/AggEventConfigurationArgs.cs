/*
 * Turns one aggregated event definition from a ConfigurationParameterAndValueContainer into
 * read-only properties: up to four referenced event ids, a NOT flag for each, the logic joining
 * them, and whether groups must match. Only the constructor sets these values. The event type and
 * name are always read with GetConfigurationValue. Every other value is read with
 * TryGetConfigurationValue and keeps its default (0, false or the enum's zero value) when that
 * read fails. The event type goes through EventConfigurationArgs.GetEventType, so both argument
 * classes use one id table.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Client.SystemModule.Events
{
    /// <summary>
    /// Agg Event configuration
    /// </summary>
    public class AggEventConfigurationArgs
    {
        public EventClassEventConfigEnum EventType { get; set; }
        public string EventName { get; set; }
        public uint EventConfigurationID { get; set; }

        public uint EventIdA { get; private set; }
        public uint EventIdB { get; private set; }
        public uint EventIdC { get; private set; }
        public uint EventIdD { get; private set; }
        public LogicBetweenEventsEnum LogicBetweenEventsType { get; private set; }
        public bool IsNotEventIdA { get; private set; }
        public bool IsNotEventIdB { get; private set; }
        public bool IsNotEventIdC { get; private set; }
        public bool IsNotEventIdD { get; private set; }
        public bool IsMatchGroups { get; private set; }

        public AggEventConfigurationArgs(ConfigurationParameterAndValueContainer eventConfigurations)
        {
            // The raw header type id goes through the same switch as plain events, so an id
            // outside that table also yields AggEvent.
            this.EventType = EventConfigurationArgs.GetEventType(eventConfigurations.GetConfigurationValue<ushort>(StandardConfigurationEnum.EVT_RAW_EVENT_HEADER_TYPE_ID));
            this.EventName = eventConfigurations.GetConfigurationValue<string>(StandardConfigurationEnum.EVT_EVENT_TYPE);

            uint eventId;
            if (eventConfigurations.TryGetConfigurationValue<uint>(StandardConfigurationEnum.EVT_ID, out eventId))
            {
                this.EventConfigurationID = eventId;
            }
          
            byte eventOperation;
            if (eventConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_EV_AGG_LOGIC, out eventOperation))
            {
                // Only a stored 1 gives Addition; 0, 2 or any other byte gives Multiplication.
                // With no stored value the property keeps the enum's default.
                this.LogicBetweenEventsType = eventOperation == 1 ? LogicBetweenEventsEnum.Addition : LogicBetweenEventsEnum.Multiplication;
            }

            byte eventGroup;
            if (eventConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.EVT_COMB_EVENTS_USE_CHANNELS_FLAG, out eventGroup))
            {
                EventPhaseTypeEnum eventPhaseType = (EventPhaseTypeEnum)eventGroup;
                // The byte is cast to EventPhaseTypeEnum without a range check. Only a value equal
                // to LogicWiseSelection clears the flag, and every other byte, including one with
                // no named member, sets IsMatchGroups to true.
                this.IsMatchGroups = eventPhaseType == EventPhaseTypeEnum.LogicWiseSelection ? false : true;
            }

            // Each NOT flag is true only for an exact 1. A stored 0, 2 or higher, or a missing
            // value, leaves it false.
            byte notEventIdA;
            if (eventConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_EV_AGG_NOTA, out notEventIdA))
            {
                this.IsNotEventIdA = notEventIdA == 1 ? true : false;
            }

            byte notEventIdB;
            if (eventConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_EV_AGG_NOTB, out notEventIdB))
            {
                this.IsNotEventIdB = notEventIdB == 1 ? true : false;
            }

            byte notEventIdC;
            if (eventConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_EV_AGG_NOTC, out notEventIdC))
            {
                this.IsNotEventIdC = notEventIdC == 1 ? true : false;
            }

            byte notEventIdD;
            if (eventConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_EV_AGG_NOTD, out notEventIdD))
            {
                this.IsNotEventIdD = notEventIdD == 1 ? true : false;
            }

            // The out argument overwrites the initial 0 whether or not the read succeeds, and the
            // property is assigned only on success, so an absent id leaves EventIdA through
            // EventIdD at 0.
            uint eventIdA = 0;
            if (eventConfigurations.TryGetConfigurationValue<uint>(StandardConfigurationEnum.STD_EV_AGG_EVA, out eventIdA))
            {
                this.EventIdA = eventIdA;
            }

            uint eventIdB = 0;
            if (eventConfigurations.TryGetConfigurationValue<uint>(StandardConfigurationEnum.STD_EV_AGG_EVB, out eventIdB))
            {
                this.EventIdB = eventIdB;
            }

            uint eventIdC = 0;
            if (eventConfigurations.TryGetConfigurationValue<uint>(StandardConfigurationEnum.STD_EV_AGG_EVC, out eventIdC))
            {
                this.EventIdC = eventIdC;
            }

            uint eventIdD = 0;
            if (eventConfigurations.TryGetConfigurationValue<uint>(StandardConfigurationEnum.STD_EV_AGG_EVD, out eventIdD))
            {
                this.EventIdD = eventIdD;
            }

        }
    }
}
