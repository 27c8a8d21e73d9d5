/*
 * Describes an event parameters template and its lookup key, which pairs the event class with a
 * one-byte user tag that also shapes the displayed name.
 */
using System;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.CommonUI.Template
{
    public class EventParametersTemplate : TemplateBase
    {
        public EventParametersTemplate(EventClass eventClass)
            : base(ParametersTemplateType.Event)
        {
            EventClass = eventClass;
        }

        public EventClass EventClass { get; private set; } 

        public EventTemplateKey EventKey => new EventTemplateKey(EventClass, UserTag);

        public override string Name
        {
            get
            {
                // Tag 0 gives the bare class name; tag 3 gives the class name plus "_3", a suffix
                // that ParseTag in the XML reader turns back into 3.
                if (UserTag == 0)
                    return EventClass.ToString();

                return EventClass.ToString() + "_" + UserTag.ToString();
            }
            // Assignments are ignored because the name is always derived from EventClass and
            // UserTag.
            set { }
        }

        public byte UserTag { get; set; }
    }

    public struct EventTemplateKey: IEquatable<EventTemplateKey>
    {
        public readonly EventClass EventType;
        public readonly byte UserTag;

        public EventTemplateKey(EventClass eventType, byte userTag)
        {
            UserTag = userTag;
            EventType = eventType;
        }

        public bool Equals(EventTemplateKey other)
        {
            return other.UserTag == UserTag && other.EventType == EventType;
        }
    }
}
