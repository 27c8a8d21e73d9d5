using System;
using System.Xml;
using FENROBEX.Data.TOU.Enums;
using TelroLor;

namespace FENROBEX.Data.TOU.Item
{
    /// <summary>
    /// A work shift: it starts at StartAt each day and lasts Duration, running past midnight when
    /// it has to (22:00 for 08:00 ends at 06:00 the next day).
    /// </summary>
    public class ShiftData
    {
        private const int MINUTES_IN_DAY = 24 * 60;

        public ShiftData()
        {
            Name = string.Empty;
            Duration = new HoursAndMinutesData(0, 0);
        }

        public ShiftData(int id, string name, TimeSpan startAt, HoursAndMinutesData duration, string color)
        {
            ID = id;
            Name = name;
            StartAt = startAt;
            Duration = duration;
            Color = color;
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public TimeSpan StartAt { get; set; }

        public HoursAndMinutesData Duration { get; set; }

        /// <summary>
        /// True from StartAt (included) until StartAt + Duration (excluded).
        /// </summary>
        public bool IsTimeStampInShift(int hour, int minute)
        {
            int startMinute = (int)StartAt.TotalMinutes;
            int durationMinutes = Duration.Hours * 60 + Duration.Minutes;
            int offset = ((hour * 60 + minute - startMinute) % MINUTES_IN_DAY + MINUTES_IN_DAY) % MINUTES_IN_DAY;
            return offset < durationMinutes;
        }

        public bool IsTimeStampInShift(PQZDateTime localTimeStamp)
        {
            return IsTimeStampInShift(localTimeStamp.Hour, localTimeStamp.Minute);
        }

        /// <summary>
        /// Writes the ID, Name, Color, StartDateTime and Duration attributes that TOUXmlRead parses
        /// back.
        /// </summary>
        public XmlElement ToXML(string elementName, XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(elementName);
            element.SetAttribute(XmlAttributes.ID.ToString(), ID.ToString());
            element.SetAttribute(XmlAttributes.Name.ToString(), Name);
            element.SetAttribute(XmlAttributes.Color.ToString(), Color);
            element.SetAttribute(XmlAttributes.StartDateTime.ToString(), StartAt.ToString());
            element.SetAttribute(XmlAttributes.Duration.ToString(), Duration.ToString());
            return element;
        }
    }
}
