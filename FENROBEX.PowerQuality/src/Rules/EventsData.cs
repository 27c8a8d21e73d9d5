/*
 * Records one event occurrence: its ID, start time, duration, deviation, value, class, tag-config
 * set and extra text. Identity rests on EventID alone, so hash sets and dictionaries treat two
 * records with the same ID as one, whatever their other fields hold. Only EventDescription can
 * change after construction.
 */
using System.Collections.Generic;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class EventsData
    {
        public long EventID
        {
            get;
            private set;
        }
        public long StartTime
        {
            get;
            private set;
        }
        public long Duration
        {
            get;
            private set;
        }
        public float Deviation
        {
            get;
            private set;
        }

        public float Val
        {
            get;
            private set;
        }

        public EventClass EventClassType
        {
            get;
            private set;
        }

        public HashSet<TagConfigEnum> TagConfigTypeSet
        {
            get;
            private set;
        }

        public string AdditionalData
        {
            get;
            private set;
        }

        public string EventDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Null fails the is test and gives false. Any EventsData, including a derived type, with
        /// the same EventID counts as equal; for example, two records with ID 7 but different
        /// durations are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is EventsData))
            {
                return false;
            }
            return ((EventsData)obj).EventID == EventID;
        }

        /// <summary>
        /// Hashes only EventID, matching Equals, so equal records share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return EventID.GetHashCode();
        }

        public EventsData(long eventID, string description, long startTime, long duration, float deviation, 
            float value, HashSet<TagConfigEnum> tagConfigEnumSet, EventClass eventClass, string additionalData)
        {
            EventID = eventID;
            EventDescription = description;
            StartTime = startTime;
            Duration = duration;
            Deviation = deviation;
            Val = value;
            EventClassType = eventClass;
            TagConfigTypeSet = tagConfigEnumSet;
            AdditionalData = additionalData;
        }
    }
}
