/*
 * Defines the serializable base for server events: an ID, code, start and end times, source
 * identifiers, severity and a string parameter map, plus two text renderings of that core data for
 * notifications. The KnownType list lets a data contract serializer write and read SystemEvent,
 * JobEvent and PQEvent instances through an EventBase-typed member. The EventType property sorts
 * instances by their runtime type.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Runtime.Serialization;

    [DataContract]
    [KnownType(typeof(SystemEvent))]
    [KnownType(typeof(JobEvent))]
    [KnownType(typeof(PQEvent))]
    abstract public class EventBase
    {
        #region Ctor

        /// <summary>
        /// Defaults mark an unset event: ID -1, an open range from DateTime.MinValue to
        /// DateTime.MaxValue, and a placeholder device string. Params starts empty rather than
        /// null, so callers can add to it without a check.
        /// </summary>
        public EventBase()
        {
            _Params = new Dictionary<string, string>(0);
            _ID = -1;
            _StartTime = DateTime.MinValue;
            _EndTime = DateTime.MaxValue;
            _DeviceMACAdress = "NoMAC";
        }

        #endregion Ctor

        #region Data

        private int _ID;
        private EventCode _Code;

        private DateTime _StartTime;
        private DateTime _EndTime;

        private string _SourceComponentID;
        private string _DeviceMACAdress;
        private Nullable<int> _SourceEventID;

        private int _Severity;

        private Dictionary<string, string> _Params;

        #endregion Data

        #region Properties

        [DataMember]
        public Dictionary<string, string> Params
        {
            get { return _Params; }
            internal set { _Params = value; }
        }

        [DataMember]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        [DataMember]
        public EventCode Code
        {
            get { return _Code; }
            set { _Code = value; }
        }

        [DataMember]
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        [DataMember]
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        /// <summary>
        /// This is a raw tick difference, so an end before the start gives a negative span, and the
        /// constructor defaults give the full DateTime range. Example: start 10:00:00 and end
        /// 10:05:30 give 00:05:30. It is not a DataMember, so it is recomputed after
        /// deserialization instead of being stored.
        /// </summary>
        public TimeSpan Duration
        {
            get { return new TimeSpan(EndTime.Ticks - StartTime.Ticks); }
        }

        [DataMember]
        public string DeviceMACAdress
        {
            get { return _DeviceMACAdress; }
            set { _DeviceMACAdress = value; }
        }

        [DataMember]
        public string SourceComponentID
        {
            get { return _SourceComponentID; }
            set { _SourceComponentID = value; }
        }

        [DataMember]
        public Nullable<int> SourceEventID
        {
            get { return _SourceEventID; }
            set { _SourceEventID = value; }
        }

        [DataMember]
        public int Severity
        {
            get { return _Severity; }
            set { _Severity = value; }
        }

        /// <summary>
        /// Written for the build (the PQZIP viewer shows it as an event record's type): a PQ event
        /// or else a system event.
        /// </summary>
        public EventType EventType
        {
            // The is test also matches classes derived from PQEvent; every other subclass falls to
            // the system type.
            get { return this is PQEvent ? EventType.G4K_PQ : EventType.G4K_SYSTEM; }
        }

        #endregion Properties

        #region Functions

        public virtual string ToReportFormatForNotification()
        {
            StringBuilder r = new StringBuilder("<u class=\"Header\">Event Infomation</u><br>");
            r.Append("<span class=\"Event_Text\">ID:" + ID + "<br>Code: " + Code + "<br>");
            // DateTime equality compares ticks only, so an instantaneous event prints one time,
            // while the constructor defaults always take the range branch. The UTC label is fixed
            // text, and no conversion is done here.
            if (StartTime == EndTime)
            {
                r.Append("Time: " + StartTime + " [UTC +0]<br>");
            }
            else
            {
                r.Append("Start Time: " + StartTime + "  [UTC +0] End Time:" + EndTime + "  [UTC +0] (Duration:" + Duration + ")<br>");
            }
            return r.ToString();
        }

        public virtual string ToShortReportFormatForNotification()
        {
            StringBuilder r = new StringBuilder();
            // Concatenating with an empty string renders the enum by its name, or by its number
            // for a value without a name.
            r.AppendLine("" + Code);
            r.AppendLine("ID: " + ID);

            if (StartTime == EndTime)
            {
                r.AppendLine("Time: " + StartTime + " [UTC +0]");
            }
            else
            {
                r.AppendLine("Start Time: " + StartTime + " [UTC +0] End Time:" + EndTime + " [UTC +0] (Duration:" + Duration + ")<br>");
            }

            return r.ToString();
        }
        #endregion Functions

    }
}
