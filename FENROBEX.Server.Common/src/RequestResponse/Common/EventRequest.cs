/*
 * Describes a query for stored events: a time window, event codes, phases, severity and quality
 * bounds, paging limits, two-level sorting, a category filter and an event ID, carried as a data
 * contract on top of BaseRequest. Callers build it with either constructor, both of which start
 * from empty Codes and Phases lists and a limit of DEFAULT_MAX_NUMBER_OF_EVENTS. FromXmlNode
 * starts from the same defaults and overwrites only the values whose elements are non-empty.
 * Nullable members use null to mean no bound or no preference. FromXmlNode never reads JobName or
 * JobInstanceID, so those stay null on parsed requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Xml;

namespace FENROBEX.Server.Common.RequestResponse.Common
{
    [DataContract]
    public class EventRequest : BaseRequest
    {
        /// <summary>
        /// The Guid constructor assigns this to MaxNumberOfEvents, so every request, including one
        /// parsed from XML without a MaxNumberOfEvents element, starts at 10000.
        /// </summary>
        const int DEFAULT_MAX_NUMBER_OF_EVENTS = 10000;

        /// <summary>
        /// What types of events to retrieve
        /// </summary>
        public enum EventsFilterEnum
        {
            /// <summary>
            /// Includes both system and power events
            /// </summary>
            All = 0,
            G4kPowerQualityOnly = 1,
            G4kSystemOnly = 2,
            SitePowerQualityOnly = 3,
            SiteSystemOnly = 4,
            JobsOnly = 5,
            // Names the server and other parts use.
            TimeFrameOnly = 6,
            SourceChannelOnly = 7,
            JobEvents = 8
        };
        
        /// <summary>
        /// Stays default(DateTime), which is DateTime.MinValue, when never set, because the type
        /// has no null state. FromXmlNode leaves it that way when the StartTime element is null or
        /// empty.
        /// </summary>
        private DateTime _StartTime;
        /// <summary>
        /// If specified then all events with EndTime later than this time will be included
        /// </summary>
        [DataMember]
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        private DateTime _EndTime;
        /// <summary>
        /// If specified then all events with EndTime earlier than this time will be included
        /// </summary>
        [DataMember]
        public DateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        /// <summary>
        /// The Guid constructor creates this list empty, and only this class can replace it.
        /// Callers add codes to the returned list rather than assigning a new one.
        /// </summary>
        private List<EventCode> _Codes;
        /// <summary>
        /// Event codes.
        /// </summary>
        [DataMember]
        public List<EventCode> Codes
        {
            get { return _Codes; }
            private set { _Codes = value; }
        }

        /// <summary>
        /// Unknown is a named member, so FromXmlNode accepts the text Unknown as a phase just like
        /// L1 to LN.
        /// </summary>
        public enum PhaseType
        {
            Unknown = 0,
            L1 = 1,
            L2 = 2,
            L3 = 3,
            LN = 4
        }

        /// <summary>
        /// Managed like Codes: created empty by the Guid constructor and filled by adding to the
        /// list.
        /// </summary>
        private List<PhaseType> _Phases;
        /// <summary>
        /// Event phases.
        /// </summary>
        [DataMember]
        public List<PhaseType> Phases
        {
            get { return _Phases; }
            private set { _Phases = value; }
        }

        /// <summary>
        /// Null means no lower severity bound. A value of 0 is a real bound, not the same as null.
        /// </summary>
        private byte? _MinSeverity;
        /// <summary>
        /// If specified, all events with severities equal to or bigger than this will be included
        /// </summary>
        [DataMember]
        public byte? MinSeverity
        {
            get { return _MinSeverity; }
            set { _MinSeverity = value; }
        }

        private byte? _MaxSeverity;
        /// <summary>
        /// If specified, all events with severities equal to or smaller than this will be included
        /// </summary>
        [DataMember]
        public byte? MaxSeverity
        {
            get { return _MaxSeverity; }
            set { _MaxSeverity = value; }
        }
        private byte? _MinQuality;
        /// <summary>
        /// If specified, all events with quality equal to or bigger than this will be included
        /// </summary>
        [DataMember]
        public byte? MinQuality
        {
            get { return _MinQuality; }
            set { _MinQuality = value; }
        }

        private byte? _MaxQuality;
        /// <summary>
        /// If specified, all events with quality equal to or smaller than this will be included
        /// </summary>
        [DataMember]
        public byte? MaxQuality
        {
            get { return _MaxQuality; }
            set { _MaxQuality = value; }
        }

        /// <summary>
        /// Nullable, yet the Guid constructor sets it to 10000, so it is only null if a caller
        /// assigns null.
        /// </summary>
        private int? _MaxNumberOfEvents;
        /// <summary>
        /// Maximum number of events to return
        /// </summary>
        [DataMember]
        public int? MaxNumberOfEvents
        {
            get { return _MaxNumberOfEvents; }
            set { _MaxNumberOfEvents = value; }
        }

        private int? _NumberOfEventsToSkip;
        /// <summary>
        /// When sorting events in one direction, the number of events you want to skip before you get the interesting events
        /// </summary>
        [DataMember]
        public int? NumberOfEventsToSkip
        {
            get { return _NumberOfEventsToSkip; }
            set { _NumberOfEventsToSkip = value; }
        }

        private int? _MaxNumberOfEventsPerEventDef;
        /// <summary>
        /// Maximum number of events to return per event definition
        /// </summary>
        [DataMember]
        public int? MaxNumberOfEventsPerEventDef
        {
            get { return _MaxNumberOfEventsPerEventDef; }
            set { _MaxNumberOfEventsPerEventDef = value; }
        }
                        

        /// <summary>
        /// Numbering starts at 1, so no member has the value 0. The nullable sort properties below
        /// use null for no sort preference.
        /// </summary>
        public enum EventSortField
        {
            EventType = 1,
            Severity = 2,
            EndTime = 3,
            // Names the server and other parts use.
            StartTime = 4,
            DateAndTime = 5,
            EventTimestamp = 6
        }

        /// <summary>
        /// Which field to sort by as primary sorting
        /// </summary>
        private EventSortField? _PrimarySortField;
        [DataMember]
        public EventSortField? PrimarySortField
        {
            get { return _PrimarySortField; }
            set { _PrimarySortField = value; }
        }

        public enum SortDirection
        {
            Ascending = 1,
            Descending = 2
        }

        /// <summary>
        /// Which sort direction to use for the primary sort field
        /// </summary>
        private SortDirection? _PrimarySortDirection;
        [DataMember]
        public SortDirection? PrimarySortDirection
        {
            get { return _PrimarySortDirection; }
            set { _PrimarySortDirection = value; }
        }
        /// <summary>
        /// Which field to sort by as secondary sorting
        /// </summary>
        private EventSortField? _SecondarySortField;
        [DataMember]
        public EventSortField? SecondarySortField
        {
            get { return _SecondarySortField; }
            set { _SecondarySortField = value; }
        }

        /// <summary>
        /// Which sort direction to use for the secondary sort field
        /// </summary>
        private SortDirection? _SecondarySortDirection;
        [DataMember]
        public SortDirection? SecondarySortDirection
        {
            get { return _SecondarySortDirection; }
            set { _SecondarySortDirection = value; }
        }

        /// <summary>
        /// Specifies the job name to filter by when fetching events
        /// </summary>
        private string _JobName;
        [DataMember]
        public string JobName
        {
            get { return _JobName; }
            set { _JobName = value; }
        }

        /// <summary>
        /// Specifies the job instance to filter by when fetching events
        /// </summary>
        private int? _JobInstanceID;
        [DataMember]
        public int? JobInstanceID
        {
            get { return _JobInstanceID; }
            set { _JobInstanceID = value; }
        }

        /// <summary>
        /// Unlike the other optional members, the filter is non-nullable. This initializer starts
        /// it at All, and FromXmlNode keeps that value when no Filter element is given.
        /// </summary>
        private EventsFilterEnum _Filter = EventsFilterEnum.All;
        /// <summary>
        /// What types of events to retrieve
        /// </summary>
        [DataMember]
        public EventsFilterEnum Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }

        private int? _EventID;
        /// <summary>
        /// Specifies the event id to filter by when fetching events
        /// </summary>
        [DataMember]
        public int? EventID
        {
            get { return _EventID; }
            set { _EventID = value; }
        }

        /// <summary>
        /// Every other construction path runs through here, so Codes and Phases are never null
        /// afterwards and the event limit starts at 10000.
        /// </summary>
        public EventRequest(Guid ID)
            : base(ID)
        {
            _Codes = new List<EventCode>();
            _Phases = new List<PhaseType>();
            MaxNumberOfEvents = DEFAULT_MAX_NUMBER_OF_EVENTS;
        }

        /// <summary>
        /// Creates a new event request object
        /// </summary>
        /// <param name="ID">The ID of the request, should be unique.</param>
        public EventRequest(Guid ID, List<EventCode> Events, DateTime StartTime, DateTime EndTime, 
            int MaxNumberOfEvents, EventSortField PrimarySortField, SortDirection PrimarySortDirection)
            : this(ID)
        {
            // Copies the caller's events into the list created by the chained constructor, so
            // later changes to the caller's list do not reach the request. A null Events makes
            // AddRange throw ArgumentNullException.
            this.Codes.AddRange(Events);
            _StartTime = StartTime;
            _EndTime = EndTime;
            // Replaces the 10000 default set by the chained constructor.
            _MaxNumberOfEvents = MaxNumberOfEvents;
            _PrimarySortField = PrimarySortField;
            _PrimarySortDirection = PrimarySortDirection;
        }

        #region Creation from XML

        /// <summary>
        /// Builds a request from an EventRequest element by validating and copying each optional
        /// child element in turn, with Guid.Empty as the request ID. The first invalid value stops
        /// parsing with an exception, so a partly filled request is never returned.
        /// </summary>
        public static EventRequest FromXmlNode(XmlNode xmlNode)
        {
            EventRequest request = new EventRequest(Guid.Empty);

            // The name comparison is ordinal and case-sensitive, so an element named eventRequest
            // is rejected.
            if (xmlNode.Name != "EventRequest")
            {
                throw new InvalidXmlFormatException("The name of the request is invalid. The root item in the xml should be 'EventRequest'");
            }

            // version
            string version = xmlNode.GetAttribute("Version");
            if(string.IsNullOrEmpty(version)) 
                throw new InvalidXmlFormatException("Version attribute missing");
            
            try 
            {
                Version v = new Version(version);
                if (v != new Version(1, 0, 0, 0))
                {
                    throw new InvalidXmlFormatException("Version not supported");
                }
            }
            catch (Exception e)
            {
                // Every exception from the try block, including the unsupported-version one thrown
                // above, is rethrown with this message and the original as the inner exception.
                throw new InvalidXmlFormatException("Invalid syntax in Version attribute", e);
            }

            // date range
            string sStartTime = xmlNode.GetElementValue("StartTime");
            long iStartTime;
            // Times are whole DateTime ticks written in decimal; for example, 0 gives
            // DateTime.MinValue. Text that is not a long raises InvalidXmlFormatException. A long
            // outside the tick range, such as -1, makes the DateTime constructor throw
            // ArgumentOutOfRangeException instead.
            if (!string.IsNullOrEmpty(sStartTime))
            {
                if (!long.TryParse(sStartTime, out iStartTime)) throw new InvalidXmlFormatException("Invalid StartTime value");
                request.StartTime  = new DateTime(iStartTime);
            }

            string sEndTime = xmlNode.GetElementValue("EndTime");
            long iEndTime;
            // Parsed the same way as StartTime. The two times are not compared with each other, so
            // any order is accepted.
            if (!string.IsNullOrEmpty(sEndTime))
            {
                if (!long.TryParse(sEndTime, out iEndTime)) throw new InvalidXmlFormatException("Invalid EndTime value");
                request.EndTime = new DateTime(iEndTime);
            }
            
            // events
            XmlNode eventCodesNode = xmlNode.GetFirstNode("Codes");
            // Each child node's inner text must be an exact, case-sensitive EventCode member name.
            // The child's own tag name is not checked, and a repeated code is added again.
            if (eventCodesNode != null)
            {
                foreach (XmlNode type in eventCodesNode.ChildNodes)
                {
                    string s = type.InnerText;
                    if (string.IsNullOrEmpty(s)) throw new InvalidXmlFormatException("Code tag cannot be empty");
                    // Enum.IsDefined with a string matches member names only, so numeric text or a
                    // comma-separated list is rejected here even though Enum.Parse alone would
                    // accept it.
                    if (!Enum.IsDefined(typeof(EventCode), s)) throw new InvalidXmlFormatException(string.Format("The code '{0}' is not a valid event code", s));
                    EventCode et = (EventCode)Enum.Parse(typeof(EventCode), s);
                    request.Codes.Add(et);
                }
            }

            // phases
            XmlNode eventPhasesNode = xmlNode.GetFirstNode("Phases");
            if (eventPhasesNode != null)
            {
                foreach (XmlNode type in eventPhasesNode.ChildNodes)
                {
                    string s = type.InnerText;
                    if (string.IsNullOrEmpty(s)) throw new InvalidXmlFormatException("Phase tag cannot be empty");
                    // Same rules as the codes above, checked against the PhaseType names L1, L2,
                    // L3, LN and Unknown.
                    if (!Enum.IsDefined(typeof(PhaseType), s)) throw new InvalidXmlFormatException(string.Format("The phase '{0}' is not a valid phase", s));
                    PhaseType pt = (PhaseType)Enum.Parse(typeof(PhaseType), s);
                    request.Phases.Add(pt);
                }
            }

            // severity
            string sMinSeverity = xmlNode.GetElementValue("Severity");
            // Accepts 0 to 255. Text such as 256, -1 or 2.5 fails byte.TryParse and is rejected.
            if (!string.IsNullOrEmpty(sMinSeverity))
            {
                byte minSeverity;
                if (!byte.TryParse(sMinSeverity, out minSeverity)) throw new InvalidXmlFormatException("Invalid value for MinSeverity");
                request.MinSeverity  = minSeverity;
            }

            // Reads the same Severity element as MinSeverity, so one value sets both bounds. For
            // example, <Severity>3</Severity> yields 3 for MinSeverity and for MaxSeverity.
            string sMaxSeverity = xmlNode.GetElementValue("Severity");
            if (!string.IsNullOrEmpty(sMaxSeverity))
            {
                byte maxSeverity;
                if (!byte.TryParse(sMaxSeverity, out maxSeverity)) throw new InvalidXmlFormatException("Invalid value for MaxSeverity");
                request.MaxSeverity = maxSeverity;
            }

            //quality
            string sMinQuality = xmlNode.GetElementValue("Quality");
            // Works like severity: one Quality element within 0 to 255 sets both MinQuality and,
            // below, MaxQuality to the same value.
            if (!string.IsNullOrEmpty(sMinQuality))
            {
                byte minQuality;
                if (!byte.TryParse(sMinQuality, out minQuality)) throw new InvalidXmlFormatException("Invalid value for MinQuality");
                request.MinQuality = minQuality;
            }

            string sMaxQuality = xmlNode.GetElementValue("Quality");
            if (!string.IsNullOrEmpty(sMaxQuality))
            {
                byte maxQuality;
                if (!byte.TryParse(sMaxQuality, out maxQuality)) throw new InvalidXmlFormatException("Invalid value for MaxQuality");
                request.MaxQuality = maxQuality;
            }

            string sMaxNumberOfEvents = xmlNode.GetElementValue("MaxNumberOfEvents");
            // Overrides the 10000 default only when the element has text. int.TryParse accepts any
            // Int32 text, including zero and negative numbers.
            if (!string.IsNullOrEmpty(sMaxNumberOfEvents))
            {
                int MaxNumberOfEvents;
                if (!int.TryParse(sMaxNumberOfEvents, out MaxNumberOfEvents)) throw new InvalidXmlFormatException("Invalid value for MaxNumberOfEvents");
                request.MaxNumberOfEvents = MaxNumberOfEvents;
            }

            string sNumberOfEventsToSkip = xmlNode.GetElementValue("NumberOfEventsToSkip");
            if (!string.IsNullOrEmpty(sNumberOfEventsToSkip))
            {
                int NumberOfEventsToSkip;
                if (!int.TryParse(sNumberOfEventsToSkip, out NumberOfEventsToSkip)) throw new InvalidXmlFormatException("Invalid value for NumberOfEventsToSkip");
                // Assigned through the backing field, which has the same effect as the property
                // setter.
                request._NumberOfEventsToSkip = NumberOfEventsToSkip;
            }

            string sMaxNumberOfEventsPerEventDef = xmlNode.GetElementValue("MaxNumberOfEventsPerEventDef");
            if (!string.IsNullOrEmpty(sMaxNumberOfEventsPerEventDef))
            {
                int MaxNumberOfEventsPerEventDef;
                if (!int.TryParse(sMaxNumberOfEventsPerEventDef, out MaxNumberOfEventsPerEventDef)) throw new InvalidXmlFormatException("Invalid value for MaxNumberOfEventsPerEventDef");
                request.MaxNumberOfEventsPerEventDef = MaxNumberOfEventsPerEventDef;
            }

            string sPrimarySortField = xmlNode.GetElementValue("PrimarySortField");
            if(!string.IsNullOrEmpty(sPrimarySortField)) 
            {
                // Sort fields and directions follow the same name-only rule as codes. For example,
                // EndTime and Descending are accepted, while 3 and descending are rejected.
                if(!Enum.IsDefined(typeof(EventSortField), sPrimarySortField)) throw new InvalidXmlFormatException(string.Format("The PrimarySortField '{0}' is not a valid sort field", sPrimarySortField));
                request.PrimarySortField = (EventSortField)Enum.Parse(typeof(EventSortField), sPrimarySortField);
            }

            string sPrimarySortDirection = xmlNode.GetElementValue("PrimarySortDirection");
            if(!string.IsNullOrEmpty(sPrimarySortDirection)) 
            {
                if(!Enum.IsDefined(typeof(SortDirection), sPrimarySortDirection)) throw new InvalidXmlFormatException(string.Format("The PrimarySortDirection '{0}' is not a valid sort direction", sPrimarySortDirection));
                request.PrimarySortDirection = (SortDirection)Enum.Parse(typeof(SortDirection), sPrimarySortDirection);
            }

            string sSecondarySortField = xmlNode.GetElementValue("SecondarySortField");
            if(!string.IsNullOrEmpty(sSecondarySortField)) 
            {
                // Parsed on its own, with no check against the primary field or its direction.
                if(!Enum.IsDefined(typeof(EventSortField), sSecondarySortField)) throw new InvalidXmlFormatException(string.Format("The SecondarySortField '{0}' is not a valid sort field", sSecondarySortField));
                request.SecondarySortField = (EventSortField)Enum.Parse(typeof(EventSortField), sSecondarySortField);
            }

            string sSecondarySortDirection = xmlNode.GetElementValue("SecondarySortDirection");
            if(!string.IsNullOrEmpty(sSecondarySortDirection)) 
            {
                if(!Enum.IsDefined(typeof(SortDirection), sSecondarySortDirection)) throw new InvalidXmlFormatException(string.Format("The SecondarySortDirection '{0}' is not a valid sort direction", sSecondarySortDirection));
                request.SecondarySortDirection = (SortDirection)Enum.Parse(typeof(SortDirection), sSecondarySortDirection);
            }

            string sFilter = xmlNode.GetElementValue("Filter");
            if (!string.IsNullOrEmpty(sFilter))
            {
                // An absent or empty Filter leaves the All default. Names such as JobsOnly are
                // accepted, but numbers are not.
                if (!Enum.IsDefined(typeof(EventsFilterEnum), sFilter)) throw new InvalidXmlFormatException(string.Format("The Filter '{0}' is not a valid filter", sFilter));
                request.Filter = (EventsFilterEnum)Enum.Parse(typeof(EventsFilterEnum), sFilter);
            }

            string sEventID = xmlNode.GetElementValue("EventID");
            // Any Int32 text is accepted. When the element is absent, EventID stays null.
            if (!string.IsNullOrEmpty(sEventID))
            {
                int EventID;
                if (!int.TryParse(sEventID, out EventID)) throw new InvalidXmlFormatException("Invalid value for EventID");
                request.EventID = EventID;
            }

            // Child elements not read above are ignored rather than rejected.
            return request;
        }
        #endregion
    }

}
