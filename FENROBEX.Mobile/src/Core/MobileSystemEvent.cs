/*
 * Extends SystemEvent with an IsNewEvent flag for mobile use. One constructor copies an existing
 * system event through the base constructor. The other four only pass their arguments to matching
 * SystemEvent overloads. They differ in whether the event is identified by start and end times and
 * indexes or by a component ID, and in whether they take configuration data or message parameters.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Mobile.Core
{
    public class MobileSystemEvent : SystemEvent
    {
        /// <summary>
        /// No constructor sets this, so every new instance starts with false.
        /// </summary>
        public bool IsNewEvent { get; set; }

        /// <summary>
        /// The copy passes StartTime but not EndTime or Duration, because this base overload takes
        /// neither.
        /// </summary>
        public MobileSystemEvent(SystemEvent systemEvent) : base(systemEvent.SystemIndex, systemEvent.ObjectID, systemEvent.Class, systemEvent.StartTime,
             systemEvent.Severity, systemEvent.Message, systemEvent.ConfigurationArgs, systemEvent.DeviceIndex, systemEvent.IsMask, systemEvent.GeneratedBy,
             systemEvent.Note, systemEvent.Attachments, systemEvent.Status)
        {

        }
        /// <summary>
        /// Optional arguments that are left out give zero indexes, an empty Guid, empty text and
        /// status New.
        /// </summary>
        public MobileSystemEvent(PQZDateTime startTime, PQZDateTime endTime, PQZTimeSpan duration, EventClass eventCode, byte severity, string message,
            long deviceIndex = 0, long systemIndex = 0, Guid objectID = default(Guid), string generatedBy = "", string note = "", string attachments = "", EventStatusEnum status = EventStatusEnum.New)
            : base(startTime, endTime, duration, eventCode, severity, message, deviceIndex, systemIndex, objectID, generatedBy, note, attachments, status)
        { }

        public MobileSystemEvent(Guid componentID, EventClass eventCode, PQZDateTime startTime, byte severity, string message = "", string generatedBy = "", string note = "",
            string attachments = "", EventStatusEnum status = EventStatusEnum.New)
            : base(componentID, eventCode, startTime, severity, message, generatedBy, note, attachments, status)
        { }

        /// <summary>
        /// Differs from the next overload only in the fourth argument, which is a configuration
        /// container here and a list of message parameters there.
        /// </summary>
        public MobileSystemEvent(Guid componentID, EventClass eventCode, PQZDateTime startTime, ConfigurationParameterAndValueContainer configurations, byte severity,
            string message, string generatedBy = "", string note = "", string attachments = "", EventStatusEnum status = EventStatusEnum.New)
            : base(componentID, eventCode, startTime, configurations, severity, message, generatedBy, note, attachments, status)
        { }

        public MobileSystemEvent(Guid componentID, EventClass eventCode, PQZDateTime startTime, List<string> messageParameters, byte severity,
            string message, string generatedBy = "", string note = "", string attachments = "", EventStatusEnum status = EventStatusEnum.New)
            : base(componentID, eventCode, startTime, messageParameters, severity, message, generatedBy, note, attachments, status)
        { }
    }
}
