using System;
using System.Xml;
using System.Runtime.Serialization;

namespace FENROBEX.Common.Data.Event
{
    /// <summary>
    /// Written for the build: PQEvent derives from it and no file of this namespace held it. The
    /// fields every event has (code, id, times, severity, source) and the XML form a subclass writes.
    /// </summary>
    [DataContractAttribute]
    [KnownType(typeof(PQEvent))]
    public abstract class EventBase
    {
        protected EventCode _Code;

        public EventBase()
        {
            ID = -1;
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MaxValue;
        }

        [DataMemberAttribute]
        public EventCode Code
        {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
            }
        }

        [DataMemberAttribute]
        public int ID { get; set; }

        [DataMemberAttribute]
        public byte Severity { get; set; }

        [DataMemberAttribute]
        public DateTime StartTime { get; set; }

        [DataMemberAttribute]
        public DateTime EndTime { get; set; }

        [DataMemberAttribute]
        public EventSourceType SourceComponentType { get; set; }

        public abstract XmlNode ToXML(XmlDocument OriginalXml);
    }
}
