/*
 * Carries a list of events and nominal values back to a caller, stamped with the UTC time it was
 * built, and can render itself as XML. The XML is a records element that holds the construction
 * time in ticks and, under RecEvents/Events, one Event element per event. Each Event has an
 * optional Type attribute, its common fields and times, and any fields specific to its subclass.
 * Nominals is not written to the XML.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using System;
using System.Globalization;

namespace FENROBEX.Server.Common.RequestResponse.Common
{
    [DataContract]
    public class EventResponse : IResponse, IXmlResponse
    {
        private List<EventBase> _Events;
        [DataMember]
        public List<EventBase> Events
        {
            // The private setter lets the data-contract serializer replace the list; other code
            // only changes its contents.
            private set { _Events = value; }
            get { return _Events; }
        }

        private NominalRecord _Nominals;
        [DataMember]
        public NominalRecord Nominals
        {
            set { _Nominals = value; }
            get { return _Nominals; }
        }
        
        private DateTime _ConstrcutionTime;
        [DataMember]
        public DateTime ConstrcutionTime
        {
            get { return _ConstrcutionTime; }
            set { _ConstrcutionTime = value; }
        }
        
        public EventResponse()
        {
            _Events = new List<EventBase>();
            // On deserialization the constructor does not run, so the time comes from the payload
            // and reflects when the sender built the response.
            _ConstrcutionTime = DateTime.UtcNow;
        }

        #region IXmlResponse Members

        /// <summary>
        /// As an explicit interface implementation, this is reachable only through an IXmlResponse
        /// reference.
        /// </summary>
        void IXmlResponse.ToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("records");

            // Times are written as raw DateTime tick counts, not formatted dates.
            Writer.WriteElementString("ConstrcutionTime", _ConstrcutionTime.Ticks.ToString(CultureInfo.InvariantCulture));

            Writer.WriteStartElement("RecEvents");
            
            // Write events
            Writer.WriteStartElement("Events");
            foreach (EventBase Event in _Events)
            {
                Writer.WriteStartElement("Event");
                string typ;
                // An event of any other type gets no Type attribute, but its common fields are
                // still written.
                if (Event is PQEvent)
                    typ = "PQ";
                else if (Event is SystemEvent)
                    typ = "System";
                else if (Event is JobEvent)
                    typ = "Job";
                else
                    typ = string.Empty;
                if (string.IsNullOrEmpty(typ) == false)
                    Writer.WriteAttributeString("Type", typ);
                Writer.WriteElementString("Code", Event.Code.ToString());
                Writer.WriteElementString("ID", Event.ID.ToString(CultureInfo.InvariantCulture));
                Writer.WriteElementString("Severity", Event.Severity.ToString(CultureInfo.InvariantCulture));
                // Equal start and end produce a single Time element; otherwise StartTime and
                // EndTime are both written. Readers must handle both shapes.
                if (Event.StartTime == Event.EndTime)
                    Writer.WriteElementString("Time", Event.StartTime.Ticks.ToString());
                else
                {
                    Writer.WriteElementString("StartTime", Event.StartTime.Ticks.ToString());
                    Writer.WriteElementString("EndTime", Event.EndTime.Ticks.ToString());
                }
                // SourceID is left out when it is null or empty.
                if (string.IsNullOrEmpty(Event.SourceComponentID) == false)
                    Writer.WriteElementString("SourceID", Event.SourceComponentID);
                if (Event is PQEvent)
                {
                    PQEvent pqe = (PQEvent)Event;
                    Writer.WriteElementString("Quality", pqe.Quality.ToString());
                    Writer.WriteElementString("Phases", pqe.Phases.ToString());
                    Writer.WriteElementString("Value", pqe.Value.ToString(CultureInfo.InvariantCulture));
                    Writer.WriteElementString("Deviation", pqe.Deviation.ToString(CultureInfo.InvariantCulture));
                }
                if (Event is JobEvent)
                {
                    // Write job name and job instance ID as regular xml element. It's easier for
                    // crosstalk queries to work this way.
                    string jobName, instanceID;
                    // JobName and JobInstanceID become direct child elements, and only when they
                    // are present and non-empty.
                    if (Event.Params.TryGetValue("JobName", out jobName) &&
                        string.IsNullOrEmpty(jobName) == false)
                        Writer.WriteElementString("JobName", jobName);
                    if (Event.Params.TryGetValue("JobInstanceID", out instanceID) &&
                        string.IsNullOrEmpty(instanceID) == false)
                        Writer.WriteElementString("JobInstanceID", instanceID);
                    // Write other job parameters
                    Writer.WriteStartElement("Parameters");
                    // Each remaining key is used as an element name, so every key must be a valid
                    // XML name for the writer to accept it.
                    foreach(KeyValuePair<string, string> kvp in Event.Params)
                    {
                        if (kvp.Key != "JobName" && kvp.Key != "JobInstanceID")
                            Writer.WriteElementString(kvp.Key, kvp.Value);
                    }
                    // The Parameters element is written for every job event, and is empty when
                    // there are no other parameters.
                    Writer.WriteEndElement();
                }

                Writer.WriteEndElement();
            }
            Writer.WriteEndElement(); // End events
            // Closes RecEvents; the next call closes the outer records element.
            Writer.WriteEndElement();

            Writer.WriteEndElement();
        }

        #endregion
    }
}
