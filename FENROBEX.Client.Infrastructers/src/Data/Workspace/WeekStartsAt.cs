/*
 * XML-serialisable holder for the first day of the week. It defaults to Shabbat when built without
 * an argument, including by the serialiser before it applies a stored Day attribute.
 */
using System;
using FENROBEX.Data.LocalizationSettings.Enums;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    [Serializable]
    [XmlType]
    public class WeekStartsAt
    {
        public WeekStartsAt()
        {
            Day = WeekStartsAtEnum.Shabbat;
        }

        public WeekStartsAt(WeekStartsAtEnum weekStartsAt)
        {
            Day = weekStartsAt;
        }

        [XmlAttribute]
        public WeekStartsAtEnum Day { get; set; }
    }
}
