/*
 * Extends PQEvent with state used on the mobile side: a flag that marks the event as new and two
 * name sets, one for feeders and one for channels. The constructors add no logic of their own.
 * Each passes its arguments to a matching PQEvent constructor, so the added properties start at
 * their default values.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using TelroLor;

namespace FENROBEX.Mobile.Core
{
    public class MobilePQEvent : PQEvent
    {
        /// <summary>
        /// No constructor sets this, so every instance starts with false.
        /// </summary>
        public bool IsNewEvent { get; set; }
        /// <summary>
        /// Both name sets start as null, so callers must create them before adding names.
        /// </summary>
        public HashSet<string> FeederNameSet { get; set; }
        public HashSet<string> ChNameSet { get; set; }

        /// <summary>
        /// Builds a new MobilePQEvent from an existing event by passing each of its properties to
        /// the base constructor, and the argument order must match that base overload.
        /// </summary>
        public MobilePQEvent(PQEvent pqEvent) : 
            base(pqEvent.SystemIndex, pqEvent.ObjectID, pqEvent.Class, pqEvent.StartTime, pqEvent.EndTime, pqEvent.Duration, pqEvent.ConfigurationID,
                pqEvent.VoltagePhases, pqEvent.Value, pqEvent.UserTag, pqEvent.Severity, pqEvent.Deviation, pqEvent.Channels, pqEvent.Networks, pqEvent.Feeders,
                pqEvent.AdditionalData, pqEvent.IsMask, pqEvent.DeviceIndex, pqEvent.GeneratedBy, pqEvent.Note, pqEvent.Attachments, pqEvent.Status, pqEvent.CurrentPhases, pqEvent.ActivateThreshold)
        {

        }

        /// <summary>
        /// When optional arguments are left out, the text fields are empty, status is New,
        /// currentPhases is null and the activation threshold is NaN.
        /// </summary>
        public MobilePQEvent(PQZDateTime startTime, PQZDateTime endTime, PQZTimeSpan duration, EventClass eventCode, byte severity, byte userTag,
            int configID, float value, float deviation, IEnumerable<int> channels, IEnumerable<uint> networks, IEnumerable<uint> feeders,
            EventPhases voltagePhases, string additionalData, long deviceIndex = 0, long SystemIndex = 0, Guid objectID = default(Guid), string generatedBy = "", string note = "", string attchments = "", EventStatusEnum status = EventStatusEnum.New,
            EventPhases currentPhases = null, float activateThreshold = float.NaN)
            : base(startTime, endTime, duration, eventCode, severity, userTag, configID, value, deviation, channels, networks, feeders, voltagePhases, additionalData, deviceIndex, SystemIndex, objectID, generatedBy, note, attchments, status, currentPhases, activateThreshold)
        {

        }

        /// <summary>
        /// Unlike the overload above, userTag comes before severity here, and both are bytes, so
        /// swapped arguments still compile.
        /// </summary>
        public MobilePQEvent(Guid componentID, EventClass eventCode, PQZDateTime startTime, PQZDateTime endTime, PQZTimeSpan duration, int configID, EventPhases phases,
            float value, byte userTag, byte severity, float deviation, IEnumerable<int> channels, IEnumerable<uint> networks, IEnumerable<uint> feeders, string additionalData, string generatedBy = "", string note = "", string attchments = "",
            EventStatusEnum status = EventStatusEnum.New, EventPhases currentPhases = null, float activateThreshold = float.NaN)
            : base(componentID, eventCode, startTime, endTime, duration, configID, phases, value, userTag, severity, deviation, channels, networks, feeders,
                  additionalData, generatedBy, note, attchments, status, currentPhases, activateThreshold)
        {

        }
    }
}
