/*
 * Parses the old XML form of a job time frame: a TimeFrameDefinition element whose TimeFrameType
 * attribute names one of four kinds, and whose single child element is deserialized by
 * XmlSerializer into the matching nested details class. Parsing starts from the string
 * constructor, which hands the text to XmlBasedObject; that base class builds an XmlReader and
 * calls the LoadXml override here. Writing back to XML is not supported. UpgradeJobData later
 * reads the type and the details fields to flatten them into parameter rows.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace FENROBEX.Server.DBScripts.Upgrade.SqlServer.OldObjects
{
    public partial class TimeFrameDefinition : XmlBasedObject
    {

        /// <summary>
        /// Set only by LoadXml or the setter; after a successful load it tells which concrete
        /// details class _TimeFrameDetails holds.
        /// </summary>
        private TimeFrameTypeEnum _TimeFrameType;

        private ITimeFrameDetails _TimeFrameDetails;

        /// <summary>
        /// Leaves the type at Fixed, the enum's zero value, and the details null.
        /// </summary>
        public TimeFrameDefinition()
        { }

        /// <summary>
        /// Parses at once through the base constructor, so malformed text throws here rather than
        /// later.
        /// </summary>
        public TimeFrameDefinition(string Xml)
            : base(Xml)
        { }

        public TimeFrameTypeEnum TimeFrameType
        {
            set { _TimeFrameType = value; }
            get { return _TimeFrameType; }
        }
        public ITimeFrameDetails TimeFrameDetails
        {
            set { _TimeFrameDetails = value; }
            get { return _TimeFrameDetails; }
        }

        protected override void LoadXml(XmlReader XmlReader)
        {
            // The reader must already sit on the start tag; XmlBasedObject moves it there before
            // calling in.
            if (!XmlReader.IsStartElement("TimeFrameDefinition"))
            {
                throw new InvalidXmlFormatException("TimeFrameDefinition element is missing");
            }
            if (!XmlReader.MoveToAttribute("TimeFrameType"))
            {
                throw new InvalidXmlFormatException("The TimeFrameDefinition xml must have a OldTimeFrameType attribute");
            }
            string OldTimeFrameType = XmlReader.GetAttribute("TimeFrameType");
            if (string.IsNullOrEmpty(OldTimeFrameType))
            {
                throw new InvalidXmlFormatException("The TimeFrameType of the TimeFrameDefinition xml is empty");
            }
            // Enum.IsDefined with a string matches member names exactly, so "Daily" passes while
            // "daily" or "1" does not; such a value raises ArgumentException rather than
            // InvalidXmlFormatException.
            if (!Enum.IsDefined(typeof(TimeFrameTypeEnum), OldTimeFrameType))
            {
                throw new ArgumentException(string.Format("Type argument value '{0}' is invalid for OldTimeFrameType element", OldTimeFrameType));
            }
            _TimeFrameType = (TimeFrameTypeEnum)Enum.Parse(typeof(TimeFrameTypeEnum), OldTimeFrameType);
            // The reader is still on the attribute; ReadStartElement first moves back to the
            // owning element, then consumes the start tag so the child element becomes current.
            XmlReader.ReadStartElement("TimeFrameDefinition");
            // Each case expects the child element that XmlSerializer uses as root for that class,
            // by default the class name, e.g. <WeeklyTimeFrameDetails>.
            switch (_TimeFrameType)
            {
                case TimeFrameTypeEnum.Fixed:
                    XmlSerializer ser = new XmlSerializer(typeof(FixedTimeFrameDetails));
                    FixedTimeFrameDetails ftfd = (FixedTimeFrameDetails)ser.Deserialize(XmlReader);
                    _TimeFrameDetails = ftfd;
                    break;
                case TimeFrameTypeEnum.Daily:
                    XmlSerializer ser2 = new XmlSerializer(typeof(DailyTimeFrameDetails));
                    DailyTimeFrameDetails dtfd = (DailyTimeFrameDetails)ser2.Deserialize(XmlReader);
                    _TimeFrameDetails = dtfd;
                    break;
                case TimeFrameTypeEnum.Weekly:
                    XmlSerializer ser3 = new XmlSerializer(typeof(WeeklyTimeFrameDetails));
                    WeeklyTimeFrameDetails wtfd = (WeeklyTimeFrameDetails)ser3.Deserialize(XmlReader);
                    _TimeFrameDetails = wtfd;
                    break;
                case TimeFrameTypeEnum.Monthly:
                    XmlSerializer ser4 = new XmlSerializer(typeof(MonthlyTimeFrameDetails));
                    MonthlyTimeFrameDetails mtfd = (MonthlyTimeFrameDetails)ser4.Deserialize(XmlReader);
                    _TimeFrameDetails = mtfd;
                    break;
            }

            // The serializer leaves the reader just after the child, so the next content must be
            // the closing tag; any further sibling makes this throw.
            if (!ReadEndElement(XmlReader, "TimeFrameDefinition"))
            {
                throw new InvalidXmlFormatException("No closing tag exists for the 'TimeFrameDefinition' tag");
            }
        }

        /// <summary>
        /// MoveToContent skips whitespace and comments; if the current node is not the named end
        /// tag this returns false and consumes nothing more.
        /// </summary>
        public static bool ReadEndElement(XmlReader Reader, string ElementName)
        {
            XmlNodeType Ret = Reader.MoveToContent();
            if (Ret == XmlNodeType.EndElement && Reader.Name == ElementName)
            {
                Reader.ReadEndElement();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Because this throws, ToString and IXmlConvertable.ToXml inherited from XmlBasedObject
        /// also throw for this type.
        /// </summary>
        protected override void ToXml(XmlWriter Writer)
        {
            throw new NotSupportedException();
        }
     
        /// <summary>
        /// The DateTime fields are hidden from XmlSerializer; the XML carries them as tick counts
        /// under StartTimeUtc and EndTimeUtc through the two long properties below.
        /// </summary>
        public class FixedTimeFrameDetails : ITimeFrameDetails
        {
            [XmlIgnore]
            public DateTime StartTimeUtc;
            [XmlIgnore]
            public DateTime EndTimeUtc;

            public FixedTimeFrameDetails()
            { }

            public FixedTimeFrameDetails(DateTime StartTimeUtc, DateTime EndTimeUtc)
            {
                this.StartTimeUtc = StartTimeUtc;
                this.EndTimeUtc = EndTimeUtc;
            }

            [XmlElement(ElementName = "StartTimeUtc")]
            public long StartDateTimeUtcTicks
            {
                // new DateTime(ticks) yields Kind Unspecified and throws
                // ArgumentOutOfRangeException for counts outside DateTime's range.
                set { StartTimeUtc = new DateTime(value); }
                get { return StartTimeUtc.Ticks; }
            }

            [XmlElement(ElementName = "EndTimeUtc")]
            public long EndTimeUtcTicks
            {
                set { EndTimeUtc = new DateTime(value); }
                get { return EndTimeUtc.Ticks; }
            }

        }

        /// <summary>
        /// Public fields are serialized as elements with their own names; values are TimeSpan tick
        /// counts, e.g. 08:00 becomes 288000000000.
        /// </summary>
        public class DailyTimeFrameDetails : ITimeFrameDetails
        {
            public long StartTimeOfDay_ticks;

            public long EndTimeOfDay_ticks;

            public DailyTimeFrameDetails()
            { }

            public DailyTimeFrameDetails(TimeSpan StartTimeOfDay, TimeSpan EndTimeOfDay)
            {
                StartTimeOfDay_ticks = StartTimeOfDay.Ticks;
                EndTimeOfDay_ticks = EndTimeOfDay.Ticks;
            }

        }

        /// <summary>
        /// Day numbers are stored as given, with no range check here; times of day are tick counts
        /// as in the daily class.
        /// </summary>
        public class WeeklyTimeFrameDetails : ITimeFrameDetails
        {
            public int StartDay;

            public long StartTimeOfDay_ticks;

            public int EndDay;

            public long EndTimeOfDay_ticks;

            public WeeklyTimeFrameDetails()
            { }

            public WeeklyTimeFrameDetails(int StartDay, TimeSpan StartTimeOfDay, int EndDay, TimeSpan EndTimeOfDay)
            {
                this.StartDay = StartDay;
                this.StartTimeOfDay_ticks = StartTimeOfDay.Ticks;
                this.EndDay = EndDay;
                this.EndTimeOfDay_ticks = EndTimeOfDay.Ticks;
            }

        }

        /// <summary>
        /// Holds only a start day and a start time of day; there is no end.
        /// </summary>
        public class MonthlyTimeFrameDetails : ITimeFrameDetails
        {
            public int StartDay;

            public long StartTimeOfDay_ticks;

            public MonthlyTimeFrameDetails()
            { }

            public MonthlyTimeFrameDetails(int StartDay, TimeSpan StartTimeOfDay)
            {
                this.StartDay = StartDay;
                this.StartTimeOfDay_ticks = StartTimeOfDay.Ticks;
            }
        }

        /// <summary>
        /// Names must match the TimeFrameType attribute text exactly; Fixed is the default value 0.
        /// </summary>
        public enum TimeFrameTypeEnum
        {
            Fixed, Daily, Weekly, Monthly,
        }

    }
}
