/*
 * EventArgs naming the event class chosen in an event settings type change; the constructor stores
 * it unchanged.
 */
using System;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Client.SystemModule.Events
{
    public class EventSettingsTypeChangedEventArgs : EventArgs
    {
        public EventClassEventConfigEnum EventType { get; set; }

        public EventSettingsTypeChangedEventArgs(EventClassEventConfigEnum eventType)
        {
            EventType = eventType;
        }
    }
}
