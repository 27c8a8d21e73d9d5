/*
 * Converts lists of event classes, and lists of event-class and config-ID pairs, to and from XML
 * whose element names are the names of the Attributes enum values. The reader and the writers
 * share three root forms: a bare events list, a NoEVents marker for when both lists are empty, and
 * a combined root holding optional events and custom-events sections. The writers fill a
 * MemoryStream through XmlTextWriter in UTF-8 or UTF-16 and decode it back into a string. The
 * reader takes that string and skips entries whose text does not parse.
 */
using FENROBEX.Data.Events.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
namespace FENROBEX.Data.Events
{
    /// <summary>
    /// Contain the logic for writing and reading xml about event parameters
    /// ex:
    /// NoEvents or eventSet(class,class,class...) or eventsSet(class,class...)SetOfCustomEventsByEventClasses((class,eventConfigID),(class,eventConfigID))
    /// </summary>
    public static class EventXMLUtility
    {
        /// <summary>
        /// will extract from the xml string, events and custom events
        /// ex:
        /// input string =
        /// "<EventsAndCustomEvents><Events><Event>IPE_OVER_2_IEC</Event></Events><CustomEvents><CustomEvent><EventClass>PQ_ANSI_TEMP_OVER_110_TO_120</EventClass><EventConfigID>2</EventConfigID></CustomEvent></CustomEvents></EventsAndCustomEvents>";
        /// output:
        /// events = IPE_OVER_2_IEC
        /// customEvents = [PQ_ANSI_TEMP_OVER_110_TO_120, 2]
        /// </summary>
        public static void ReadEventsAndCustomEVents(this string eventsXML, out List<EventClass> events, out List<System.Tuple<EventClass, uint>> customEvents)
        {
            // Both lists are created before parsing, so callers get empty, non-null lists for the
            // NoEVents form, for an empty events element, or for a root matching none of the three
            // forms, which falls through every branch.
            events = new List<EventClass>();
            customEvents = new List<System.Tuple<EventClass, uint>>();

            using (XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(eventsXML)))
            {
                if (reader.IsStartElement(Attributes.Events.ToString()))
                {
                    // An empty events element, such as the one WriteEvents produces for an empty
                    // list, is self-closing, so after ReadStartElement there would be no end tag
                    // left for ReadEndElement to consume.
                    if (reader.IsEmptyElement)
                        return;

                    reader.ReadStartElement(Attributes.Events.ToString());
                    // MoveToContent skips whitespace and other non-content nodes, so the following
                    // IsStartElement test sees the next element.
                    reader.MoveToContent();
                    while (reader.IsStartElement(Attributes.Event.ToString()))
                    {
                        string eventStr = reader.ReadElementString(Attributes.Event.ToString());
                        reader.MoveToContent();
                        EventClass eventE;
                        // Names that are not members of EventClass are dropped instead of failing
                        // the whole read.
                        if (System.Enum.TryParse(eventStr, out eventE))
                            events.Add(eventE);
                    }
                    reader.ReadEndElement();
                }
                else if (reader.IsStartElement(Attributes.NoEVents.ToString()))
                {
                    return;
                }
                else if (reader.IsStartElement(Attributes.EventsAndCustomEvents.ToString()))
                {
                    reader.ReadStartElement(Attributes.EventsAndCustomEvents.ToString());
                    reader.MoveToContent();
                    // Either section may be absent, because WriteEventsAndCustomEvents omits a
                    // section whose list is empty; a root holding only custom events goes straight
                    // to the custom-events check.
                    if (reader.IsStartElement(Attributes.Events.ToString()))
                    {
                        reader.ReadStartElement(Attributes.Events.ToString());
                        reader.MoveToContent();
                        if (reader.IsStartElement(Attributes.Event.ToString()))
                        {
                            while (reader.IsStartElement(Attributes.Event.ToString()))
                            {
                                string eventStr = reader.ReadElementString(Attributes.Event.ToString());
                                reader.MoveToContent();
                                EventClass eventE;
                                if (System.Enum.TryParse(eventStr, out eventE))
                                    events.Add(eventE);
                            }

                        }
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                    if (reader.IsStartElement(Attributes.CustomEvents.ToString()))
                    {
                        reader.ReadStartElement(Attributes.CustomEvents.ToString());
                        reader.MoveToContent();
                        if (reader.IsStartElement(Attributes.CustomEvent.ToString()))
                        {
                            while (reader.IsStartElement(Attributes.CustomEvent.ToString()))
                            {
                                reader.ReadStartElement(Attributes.CustomEvent.ToString());
                                reader.MoveToContent();
                                string eventStr = reader.ReadElementString(Attributes.EventClass.ToString());
                                reader.MoveToContent();
                                EventClass theEvent;
                                // The config ID is read, and the pair added, only when the class
                                // name parses; a pair whose ID is not a valid unsigned integer,
                                // for example the text -1, is not added.
                                if (System.Enum.TryParse(eventStr, out theEvent))
                                {
                                    string eventIDStr = reader.ReadElementString(Attributes.EventConfigID.ToString());
                                    reader.MoveToContent();
                                    uint EventIDUint;
                                    if (uint.TryParse(eventIDStr, out EventIDUint))
                                        customEvents.Add(new System.Tuple<EventClass, uint>(theEvent, EventIDUint));
                                }
                                reader.ReadEndElement();
                                reader.MoveToContent();
                            }
                        }
                        reader.ReadEndElement();
                    }
                    // Closes the combined root after both optional sections.
                    reader.ReadEndElement();
                }

            }
        }

        /// <summary>
        /// convert list of events to xml represntation
        /// </summary>
        public static string WriteEvents(IEnumerable<EventClass> events, bool isUTF8)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Text.Encoding encoding;
            // UTF8Encoding built with the default constructor writes no byte-order mark, while
            // UnicodeEncoding writes little-endian UTF-16 with one.
            if (isUTF8)
                encoding = new System.Text.UTF8Encoding();
            else
                encoding = new System.Text.UnicodeEncoding();
            using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(ms, encoding))
            {
                // The events element is written even when the list is empty, giving the
                // self-closing form on which the reader returns early.
                writer.WriteStartElement(Attributes.Events.ToString());
                foreach (var item in events)
                {
                    writer.WriteElementString(Attributes.Event.ToString(), item.ToString());
                }
                writer.WriteEndElement();

            }
            // Disposing the writer closes the stream, but ToArray still works on a closed
            // MemoryStream; StreamReader takes the encoding from a byte-order mark when one is
            // present and otherwise reads UTF-8, so either encoding decodes to the same string.
            return new System.IO.StreamReader(new System.IO.MemoryStream(ms.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// convert list of events and list of custom events to the xml represntation
        /// </summary>
        public static string WriteEventsAndCustomEvents(this IEnumerable<EventClass> events, IEnumerable<System.Tuple<EventClass, uint>> customEvents, bool isUTF8)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Text.Encoding encoding;
            if (isUTF8)
                encoding = new System.Text.UTF8Encoding();
            else
                encoding = new System.Text.UnicodeEncoding();
            using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(ms, encoding))
            {
                // Count() enumerates each sequence and events is enumerated again below, so both
                // inputs must be re-enumerable; when both are empty, only the NoEVents element is
                // written, and the final WriteEndElement closes it.
                if (events.Count() == 0 && customEvents.Count() == 0)
                    writer.WriteStartElement(Attributes.NoEVents.ToString());
                else
                {
                    writer.WriteStartElement(Attributes.EventsAndCustomEvents.ToString());
                    if (events.Count() > 0)
                    {
                        writer.WriteStartElement(Attributes.Events.ToString());
                        foreach (var item in events)
                        {
                            writer.WriteElementString(Attributes.Event.ToString(), item.ToString());
                        }
                        writer.WriteEndElement();

                    }
                    // Example: events [A] and customEvents [(B, 2)] give the combined root holding
                    // an events section with one event element A, then a custom-events section
                    // with one custom-event element containing class B and config ID 2.
                    if (customEvents.Count() > 0)
                    {
                        writer.WriteStartElement(Attributes.CustomEvents.ToString());
                        foreach (var item in customEvents)
                        {
                            writer.WriteStartElement(Attributes.CustomEvent.ToString());
                            writer.WriteElementString(Attributes.EventClass.ToString(), item.Item1.ToString());
                            writer.WriteElementString(Attributes.EventConfigID.ToString(), item.Item2.ToString());
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                }
                // Closes whichever root was opened, NoEVents or the combined root.
                writer.WriteEndElement();
            }
            return new System.IO.StreamReader(new System.IO.MemoryStream(ms.ToArray())).ReadToEnd();
        }


    }
}
