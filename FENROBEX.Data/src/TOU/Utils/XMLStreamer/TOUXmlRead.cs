/*
 * Reads a TOU configuration from XML, given either a file path or the XML text, into a
 * TOUConfigurationData. ReadData loads the document, builds a fallback tariff and calls ParseData.
 * ParseData dispatches the root's Configuration and Plan children. Plan parsing fills tariffs,
 * shifts, seasons, templates and charges in that order, and later steps read back what earlier
 * steps stored in _Data. Day indexing also reads the billing week start from the configuration.
 * Element and attribute names are matched by parsing their local names against the XmlNodes and
 * XmlAttributes enums, and most parsers throw on names or values they cannot accept.
 */
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Item.PlanRecord;
using FENROBEX.Data.TOU.ItemCollection;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace FENROBEX.Data.TOU.Utils.XMLStreamer
{
    /// <summary>
    /// Each instance holds the state of one read. ReadData replaces _XmlReader, _Data and
    /// _DefaultTariff. The private parsers read _Data while it is still being filled, for the
    /// tariff list, the billing week start day and the plan seasons. They only give meaningful
    /// results when called from within ReadData, after BuildDeafults and in the order ParseData
    /// uses.
    /// </summary>
    public class TOUXmlRead
    {
        /// <summary>
        /// Fallback tariff for day parts and range parts whose TariffID matches no tariff in
        /// _Data.TariffCollection. BuildDeafults rebuilds it on every ReadData, and it is never
        /// added to the tariff collection itself.
        /// </summary>
        private TariffData _DefaultTariff;
        /// <summary>
        /// Holds either a file path or the XML text itself. Only the isFileForLoad flag passed to
        /// ReadData decides which, not the content.
        /// </summary>
        private String _FileName;
        /// <summary>
        /// The document loaded by the latest ReadData; ParseData walks its root children.
        /// </summary>
        private XDocument _XmlReader;
        /// <summary>
        /// The result under construction. It is created fresh in ReadData, and later parsing steps
        /// read from it, so fields assigned earlier in ParseData are inputs to the ones assigned
        /// later.
        /// </summary>
        private TOUConfigurationData _Data;
        /// <summary>
        /// This literal text is stored as the colour wherever none is given.
        /// </summary>
        private String DEFAULT_COLOR = "DEFAULT_COLOR";
        /// <summary>
        /// Used only as the name of the default tariff built in BuildDeafults.
        /// </summary>
        private String DEFAULT_NAME = "DEFAULT";

        /// <summary>
        /// Only stores the argument. Nothing is opened or parsed until ReadData runs, so a bad path
        /// or bad text shows up there as FailToParseEntireFile.
        /// </summary>
        public TOUXmlRead(String fileName)
        {
            _FileName = fileName;
        }

        /// <summary>
        /// Rewinds the stream before reading, so the stream must be seekable. Every line ending is
        /// rewritten as Environment.NewLine, including a trailing one after the last line.
        /// </summary>
        public static String ReadStream(Stream stream)
        {
            // Rewinding makes the result contain the whole stream, even bytes an earlier reader
            // already consumed. On a stream that cannot seek, setting Position throws before
            // anything is read.
            stream.Position = 0;

            // StreamReader decodes as UTF-8 unless it detects a byte order mark, so text in
            // another encoding without a mark may come back altered.
            StreamReader reader = new StreamReader(stream);
            StringBuilder str = new StringBuilder();

            string currline = reader.ReadLine(); // Read the first line.

            while (currline != null)
            {
                // Read through all lines until we hit the end (when currline becomes null)
                str.Append(currline);
                // For example, the two lines "a" and "b" come back as "a", NewLine, "b", NewLine,
                // whether the stream separated them with "\n" or "\r\n".
                str.Append(Environment.NewLine);
                currline = reader.ReadLine(); // Read the next line
            }
            // Closing the reader also closes the underlying stream.
            reader.Close();
            // An empty stream gives an empty string, because the first ReadLine already returns
            // null and the loop body never runs.
            return str.ToString();
        }

        /// <summary>
        /// Loads the document, builds the default tariff, then parses everything into a fresh
        /// TOUConfigurationData. The returned status carries Data whenever ParseData returns. A
        /// section that failed inside ParseData still yields Data, with that section's fields left
        /// unset, and this method does not change Status in that case.
        /// </summary>
        public BillingStatusObj ReadData(bool isFileForLoad = false)
        {
            // Only the failure branch below assigns Status. On success the status keeps whatever
            // BillingStatusObj starts with.
            BillingStatusObj statusObj = new BillingStatusObj();
            try
            {
                //Load xml
                if (isFileForLoad)
                {
                    // A missing file, an unreadable path or malformed XML throws here and is
                    // caught below, as does malformed text given to Parse.
                    _XmlReader = XDocument.Load(_FileName);
                }
                else
                {
                    // When isFileForLoad is false, _FileName holds the XML text itself rather than
                    // a path.
                    _XmlReader = XDocument.Parse(_FileName);
                }
                // _Data is created before parsing. If a root attribute is then missing, the Data
                // property still returns this partly filled object while statusObj.Data stays
                // unset.
                _Data = new TOUConfigurationData();

                // The default tariff must exist before ParseData, because day and range parts fall
                // back to it during parsing.
                this.BuildDeafults();
                ParseData();

                // Reached only when ParseData did not throw.
                statusObj.Data = _Data;
            }
            catch (Exception ex)
            {
                // On any load or root-attribute failure the status carries no Data. Failures
                // inside individual sections never reach this catch.
                statusObj.Status = BillingStatus.FailToParseEntireFile;
            }

            return statusObj;
        }

        /// <summary>
        /// Returns the object from the most recent ReadData. It is null before the first call and
        /// may be partly filled after a failure, unlike statusObj.Data.
        /// </summary>
        public TOUConfigurationData Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// Reads the root Version and ID attributes, then dispatches each root child element by
        /// name. Configuration and Plan are each parsed inside their own try, so one bad section
        /// does not stop the others.
        /// </summary>
        private void ParseData()
        {
            // Version and ID sit outside the per-section try. If either root attribute is missing,
            // the whole read fails with FailToParseEntireFile. An ID that is present but not a
            // GUID only leaves TouConfigurationID unchanged.
            _Data.XMLFormatVersion = _XmlReader.Root.Attribute(XmlAttributes.Version.ToString()).Value;
            Guid id;
            // Attributes are looked up by exact name. Enum ToString gives the member name, so the
            // root must spell its attributes exactly as the XmlAttributes members, including case.
            if (Guid.TryParse(_XmlReader.Root.Attribute(XmlAttributes.ID.ToString()).Value, out id))
            {
                this.Data.TouConfigurationID = id;
            }

            // Each top-level element is parsed inside its own try. A failing section leaves only
            // its own fields unset, and the remaining sections are still read.
            foreach (var item in _XmlReader.Root.Nodes())
            {
                try
                {
                    // Text, whitespace and comment nodes at root level are skipped here. Most
                    // nested parsers instead cast every child to XElement and throw on such nodes.
                    if (item.NodeType == XmlNodeType.Element)
                    {
                        var element = item as XElement;
                        XmlNodes xmlType;
                        // Root children whose names are not XmlNodes values are skipped silently.
                        // A known name that has no case here throws, and the catch below swallows
                        // it.
                        if (Enum.TryParse(element.Name.LocalName, out xmlType))
                        {
                            switch (xmlType)
                            {
                                // Binary is a recognised name that needs no parsing. Without this
                                // case it would reach the default and throw, and the catch would
                                // swallow it.
                                case XmlNodes.Binary:
                                    break;
                                // The Configuration element has to come before Plan in the
                                // document. Plan parsing reads the billing week start day from
                                // _Data.ConfigurationCollection, so a Plan that is read first
                                // fails and its fields stay unset.
                                case XmlNodes.Configuration:
                                    {
                                        // If Configuration appears twice, the later element
                                        // replaces both the collection and the Name.
                                        _Data.ConfigurationCollection = GetConfiguraitonCollection(element);
                                        _Data.Name = _Data.ConfigurationCollection.CalendarName;
                                    }
                                    break;
                                case XmlNodes.Plan:
                                    {
                                        // Tariffs are read first because day parts, range parts,
                                        // tax, fixed and penalty charges all look tariffs up in
                                        // _Data.TariffCollection. Seasons come before charges
                                        // because TOU charge seasons are matched by ID against
                                        // _Data.Seasons.
                                        _Data.TariffCollection = GetTarrifCollection(element);
                                        // If any step in this sequence throws, the catch below
                                        // skips the rest. For example, a bad shift leaves Seasons,
                                        // TemplatesCollection and ChargeCollection unset, while
                                        // TariffCollection, assigned just before, is kept. A step
                                        // that throws never gets its own field assigned.
                                        _Data.Shifts = GetShiftCollection(element);
                                        _Data.Seasons = GetPlanRecordList(element);
                                        _Data.TemplatesCollection = GetTemplatesList(element);
                                        _Data.ChargeCollection = GetChargesList(element);
                                        break;
                                    }
                                default:
                                    // The exception is swallowed by the catch below, so the
                                    // element is simply lost.
                                    throw new Exception("Unvalid Element type - " + xmlType.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    //condition is needed for usage which should not trow exception when some item is wrong in configuration
                }
            }
        }

        /// <summary>
        /// Builds a Steps group. It reads the Size attribute, then turns each child into a
        /// RageRecordData placed either at one day index or across the week structure. It needs
        /// _Data.ConfigurationCollection for the billing week start day and _Data.TariffCollection
        /// for the range tariffs.
        /// </summary>
        private RageGroupData ParseStepsGroupElement(XElement groupElm)
        {
            var newGroup = new RageGroupData();

            // Steps groups default to a set size of 1. A Size attribute that cannot be parsed
            // throws.
            int daysSet = 1;
            // Every group attribute name must be an XmlAttributes member or this throws; known
            // names other than Size are ignored. An overflowing Size such as "3000000000" fails
            // int.TryParse and throws too.
            foreach (var atr in groupElm.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    if (xmlType == XmlAttributes.Size)
                    {
                        if (!int.TryParse(atr.Value.ToString(), out daysSet))
                            throw new ArgumentException("Unvalid Number of DaysSet for a group");
                    }
                }
                else
                    throw new ArgumentException("Unknown Group Type - " + xmlType.ToString());
            }

            // Example: no Size attribute gives 1, and Size "7" gives 7.
            newGroup.DaysSetNumber = daysSet;

            // Parse Day records
            int counter = 0;
            // Each child is cast to XElement, so the group may contain only element children.
            foreach (XElement dailyRecord in groupElm.Nodes())
            {
                // A record without an ID attribute stays NotSet and is spread over the week below.
                DayType dayType = DayType.NotSet;

                foreach (var atr in dailyRecord.Attributes())
                {
                    XmlAttributes xmlType;
                    // In steps groups, attribute names that are not XmlAttributes values are
                    // ignored. Any known attribute other than ID throws.
                    if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                    {
                        if (xmlType == XmlAttributes.ID)
                        {
                            if (!Enum.TryParse(atr.Value.ToString(), out dayType))
                                throw new ArgumentException("Unvalid DailyRecord ID type");
                        }
                        else
                            throw new Exception("Unvalid Daily Record Attribute type");
                    }
                }

                // The record is parsed before it is placed, so a bad range inside throws before
                // any day of this record is set.
                var dailyRec = ParseStepsRecordElement(dailyRecord);

                // The index is computed before the NotSet check, so it is evaluated even for
                // records that go through SetDaysAccordingWeekStructure.
                int index = DateTimeManipulations.GetIndexOfDay((DayOfWeek)dayType, _Data.ConfigurationCollection.GetBillingWeekStartDay());

                if (dayType != DayType.NotSet)
                {
                    // Records are placed in document order. When two records name the same day,
                    // the later SetDay call is the last to run for that index.
                    newGroup.SetDay(index, dailyRec);
                }
                else
                {
                    newGroup.SetDaysAccordingWeekStructure(dailyRec);
                }
                counter++;
            }

            return newGroup;
        }

        /// <summary>
        /// Builds one steps record from an optional non-empty Name and one range per child element.
        /// The ranges go straight into RangePartCollection in document order, not through AddSteps
        /// as in ParseRangeRecordElement.
        /// </summary>
        private RageRecordData ParseStepsRecordElement(XElement recElm)
        {
            var newRecord = new RageRecordData();

            var name = recElm.Attribute("Name");
            // An empty Name attribute is treated the same as a missing one.
            if (name != null && name.Value != "")
                newRecord.Name = name.Value.ToString();

            // Every child is cast to XElement, so a comment inside the record throws. Each child
            // is read as a range with From, To and TariffID children.
            foreach (XElement dailyRecord in recElm.Nodes())
            {
                var stepPart = ParseStepsPartElement(dailyRecord);
                newRecord.RangePartCollection.Add(stepPart);
            }

            return newRecord;
        }

        /// <summary>
        /// Reads one range from From, To and TariffID children and ignores other child names.
        /// Example: From "10", To "abc" and TariffID "2" give begin 10, end decimal.MaxValue and
        /// the tariff with ID 2, or null if there is none. Decimal parsing follows the current
        /// culture.
        /// </summary>
        private RangeData ParseStepsPartElement(XElement stepsElm)
        {
            decimal begin = default(decimal), end = default(decimal);
            // -1 marks a missing TariffID. It then matches only a collection tariff whose ID is
            // -1, never _DefaultTariff.
            int tariffID = -1;
            // _Data.TariffCollection must already be assigned, so this works only after the Plan
            // tariffs are read. Otherwise the lookup loop below throws.
            var tariffsCollection = _Data.TariffCollection;

            foreach (XElement Element in stepsElm.Nodes())
            {
                XmlNodes xmlType;
                if (Enum.TryParse(Element.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlNodes.From:
                            // A missing From stays 0, and an unparseable From also becomes 0.
                            begin = Decimal.TryParse(Element.Value, out begin) ? begin : default(decimal);
                            break;
                        case XmlNodes.To:
                            // An unparseable To becomes decimal.MaxValue, which leaves the range
                            // open upward. A missing To element leaves end at 0.
                            end = Decimal.TryParse(Element.Value, out end) ? end : decimal.MaxValue;
                            break;
                        case XmlNodes.TariffID:
                            // A non-integer or overflowing TariffID throws and aborts the
                            // surrounding group, unlike From and To, which fall back to defaults.
                            if (!int.TryParse(Element.Value, out tariffID))
                                throw new ArgumentException("ID value is not valid");
                            break;
                    }
                }
            }

            //find tariff
            TariffData tariff = null;
            // The first matching tariff wins. With no match, tariff stays null and RangeData
            // receives null rather than the default tariff.
            foreach (var item in tariffsCollection.Items)
            {
                if (item.ID == tariffID)
                {
                    tariff = item;
                    break;
                }
            }

            var newStep = new RangeData(begin, end, tariff);
            return newStep;
        }

        /// <summary>
        /// Builds a TOU group. It reads the Type and Size attributes, then turns each child into a
        /// daily record and places it by day index or by week structure. The first record alone
        /// decides which index rule applies to the whole group.
        /// </summary>
        private DailyGroupData ParseTOUGroupElemet(XElement groupElm)
        {
            //Take the calendar start day from the configuration

            DailyGroupData newGroup = new DailyGroupData(this._Data.ConfigurationCollection.GetBillingWeekStartDay());

            // TOU groups default to a set size of -1 when no Size attribute is given.
            int daysSet = -1;
            // The group Type is used only for records without an ID. It is passed together with
            // each record's own Type to SetDaysAccordingWeekStructure.
            var type = WeekStructureEnum.NotSet;
            // As in steps groups, any attribute name outside XmlAttributes throws, and known names
            // other than Type and Size are ignored.
            foreach (var atr in groupElm.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    if (xmlType == XmlAttributes.Type)
                    {
                        // An unknown Type value does not throw; the week structure simply stays
                        // NotSet.
                        if (!Enum.TryParse(atr.Value.ToString(), out type))
                            type = WeekStructureEnum.NotSet;
                    }
                    else if (xmlType == XmlAttributes.Size)
                    {
                        // Example: Size "abc" or an empty Size throws, while a missing Size keeps
                        // -1.
                        if (!int.TryParse(atr.Value.ToString(), out daysSet))
                            throw new ArgumentException("Unvalid Number of DaysSet for a group");
                    }
                }
                else
                    throw new ArgumentException("Unknown Group Type - " + xmlType.ToString());
            }
            newGroup.DaysSetNumber = daysSet;

            // Parse Day records
            bool isFirstRecord = true;
            // Only the first day record decides the indexing mode for the whole group. If its day
            // differs from the billing week start, every later record uses the shifted index as
            // well.
            bool isFirstDayOfWeekNotStartWeek = false;
            // The billing week start comes from the Configuration section, so no TOU group can be
            // parsed before Configuration has been read.
            DayType firstDay = this._Data.ConfigurationCollection.GetBillingWeekStartDay();
            foreach (XElement el in groupElm.Nodes())
            {
                DayType dayType = DayType.NotSet;
                var stepType = WeekStructureEnum.NotSet;
                // Unknown attribute names are ignored here. Any known name other than ID and Type
                // throws, and that includes Name, which the shift and tariff parsers show to be an
                // XmlAttributes member.
                foreach (var atr in el.Attributes())
                {
                    XmlAttributes xmlType;
                    if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                    {
                        switch (xmlType)
                        {
                            case XmlAttributes.ID:
                                if (!Enum.TryParse(atr.Value.ToString(), out dayType))
                                    throw new ArgumentException("Unvalid DailyRecord ID type");
                                break;
                            case XmlAttributes.Type:
                                if (!Enum.TryParse(atr.Value.ToString(), out stepType))
                                    throw new ArgumentException("Unvalid DailyRecord type");
                                break;
                            default:
                                throw new Exception("Unvalid Daily Record Attribute type");
                        }
                    }
                }

                // Example: with a week starting on Monday, a first record with ID Sunday puts
                // every record of the group in shifted mode. A first record without an ID is
                // NotSet, so it also switches the mode unless the start day is NotSet too.
                if (isFirstRecord)
                {
                    if (dayType != firstDay)
                        isFirstDayOfWeekNotStartWeek = true;

                    isFirstRecord = false;
                }

                // The record is parsed before its index is chosen, so a bad day part throws
                // whatever ID the record carries.
                var dailyRec = ParseDailyRecordElement(el);

                if (isFirstDayOfWeekNotStartWeek)
                {
                    // Shifted mode subtracts one from the day value and wraps it through Mod with
                    // 7. For example, a day value of 3 gives index 2.
                    int index = (int)dayType - 1;
                    index = DateTimeManipulations.Mod(index, 7);

                    // In shifted mode the index is computed even for NotSet records, but it is
                    // used only when an ID was given.
                    if (dayType != DayType.NotSet)
                        newGroup.SetDay(index, dailyRec);
                    else
                        newGroup.SetDaysAccordingWeekStructure(type, stepType, dailyRec);
                }
                else if (dayType != DayType.NotSet)
                {
                    // In unshifted mode the raw day value is the index, unless the week starts on
                    // Monday. In that case the index is shifted down by one and wrapped, as in the
                    // branch above.
                    int index = (int)dayType;
                    // This compares the week start day, not the record's day. With any other start
                    // day the raw enum value is used as the index directly.
                    if (firstDay == DayType.Monday)
                        index = DateTimeManipulations.Mod((int)dayType - 1, 7);
                    newGroup.SetDay(index, dailyRec);
                }
                else
                    newGroup.SetDaysAccordingWeekStructure(type, stepType, dailyRec);
            }

            return newGroup;
        }

        /// <summary>
        /// Builds one daily record from an optional non-empty Name and one day part per child. Each
        /// part is handed to AddPeriodTimeAndPrice in document order.
        /// </summary>
        private DailyRecordData ParseDailyRecordElement(XElement recElm)
        {
            DailyRecordData newRecord = new DailyRecordData();

            var name = recElm.Attribute("Name");
            if (name != null && name.Value != "")
                newRecord.Name = name.Value.ToString();

            foreach (var dayPart in recElm.Nodes())
            {
                // The cast throws on any non-element child, such as a comment. A day part lacking
                // Begin or End also throws, which fails the whole record.
                DayPartData part = ParseDayPartElement((XElement)dayPart);
                newRecord.AddPeriodTimeAndPrice(part);
            }

            return newRecord;
        }

        /// <summary>
        /// Same shape as ParseDailyRecordElement, but for range records. Each child is read by
        /// ParseRangePartElement and added through AddSteps.
        /// </summary>
        private RageRecordData ParseRangeRecordElement(XElement recElm)
        {
            RageRecordData newRecord = new RageRecordData();

            var name = recElm.Attribute("Name");
            if (name != null && name.Value != "")
                newRecord.Name = name.Value.ToString();

            foreach (var dayPart in recElm.Nodes())
            {
                RangeData part = ParseRangePartElement((XElement)dayPart);
                newRecord.AddSteps(part);
            }

            return newRecord;
        }

        /// <summary>
        /// Reads one range from From, To and TariffID children. Unlike ParseStepsPartElement, both
        /// bounds are required and an unmatched tariff falls back to _DefaultTariff.
        /// </summary>
        private RangeData ParseRangePartElement(XElement rangePartElm)
        {
            decimal begin = -1, end = -1;
            int tariffID = -1;
            RangeData rangePart = null;

            var tariffsCollection = _Data.TariffCollection;

            foreach (XElement Element in rangePartElm.Nodes())
            {
                XmlNodes xmlType;
                if (Enum.TryParse(Element.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlNodes.From:
                            // The TryParse result is ignored, so "abc" leaves 0 in begin rather
                            // than the -1 marker. Example: From "abc" and To "5" give a range from
                            // 0 to 5.
                            Decimal.TryParse(Element.Value, out begin);
                            break;
                        case XmlNodes.To:
                            Decimal.TryParse(Element.Value, out end);
                            break;
                        case XmlNodes.TariffID:
                            if (!int.TryParse(Element.Value, out tariffID))
                                throw new ArgumentException("ID value is not valid");
                            break;
                    }
                }
            }

            // -1 marks a missing From or To. A genuine value of -1 is therefore rejected as
            // missing. An unparseable value becomes 0, because TryParse sets its out value to 0 on
            // failure.
            if (begin == -1 || end == -1)
                throw new Exception("Missing of range parts element");

            TariffData tariff = null;
            // There is no break, so when several tariffs share an ID the last one wins. If none
            // matches, including when TariffID was missing and stayed -1, the default tariff is
            // used.
            foreach (var item in tariffsCollection.Items)
            {
                if (item.ID == tariffID)
                {
                    tariff = item;
                }
            }

            // Example: TariffID 7 with no tariff 7 in the collection gives _DefaultTariff, named
            // DEFAULT with ID -1.
            if (tariff != null)
                rangePart = new RangeData(begin, end, tariff);
            else
                rangePart = new RangeData(begin, end, this._DefaultTariff);

            return rangePart;
        }

        /// <summary>
        /// Reads one day part from Begin, End and TariffID children and ignores other names. Begin
        /// and End text goes straight to HoursAndMinutesData, so any format rule is that type's
        /// own.
        /// </summary>
        private DayPartData ParseDayPartElement(XElement dayPartElm)
        {
            HoursAndMinutesData begin = null, end = null;
            int tariffID = -1;
            DayPartData dayPart = null;

            var tariffsCollection = _Data.TariffCollection;

            // Every child must be an element, because the foreach casts each node to XElement.
            foreach (XElement Element in dayPartElm.Nodes())
            {
                XmlNodes xmlType;
                if (Enum.TryParse(Element.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlNodes.Begin:
                            begin = new HoursAndMinutesData(Element.Value);
                            break;
                        case XmlNodes.End:
                            end = new HoursAndMinutesData(Element.Value);
                            break;
                        case XmlNodes.TariffID:
                            if (!int.TryParse(Element.Value, out tariffID))
                                throw new ArgumentException("ID value is not valid");
                            break;
                    }
                }
            }

            // Example: a day part with only Begin "08:00" throws here. That fails the daily record
            // and everything above it, up to the Plan section.
            if (begin == null || end == null)
                throw new Exception("Missing of day parts element");

            TariffData tariff = null;
            // Last matching tariff wins. With no match, the part falls back to the default tariff,
            // whose ID is -1.
            foreach (var item in tariffsCollection.Items)
            {
                if (item.ID == tariffID)
                {
                    tariff = item;
                }
            }

            if (tariff != null)
                dayPart = new DayPartData(begin, end, tariff);
            else
                dayPart = new DayPartData(begin, end, this._DefaultTariff);

            return dayPart;
        }

        /// <summary>
        /// Collects the Templates children as records and decides each one's kind by its children.
        /// A DayPart child makes it a daily record; otherwise a RangePart child makes it a range
        /// record; otherwise it is skipped. A missing Templates element gives an empty list.
        /// </summary>
        private List<BaseRecordData> GetTemplatesList(XElement root)
        {
            List<BaseRecordData> templatesList = new List<BaseRecordData>();

            var templatesElm = FindElement(root, XmlNodes.Templates);
            if (templatesElm == null)
                return templatesList;

            // Each template is cast to XElement, and FindElement below also needs the template's
            // own children to be elements.
            foreach (XElement item in templatesElm.Nodes())
            {
                BaseRecordData template = null;

                if (FindElement(item, XmlNodes.DayPart) != null)
                {
                    // Every child of a daily template is read as a day part. A template that also
                    // holds a RangePart is still parsed as daily, so each of its children must
                    // have Begin and End.
                    template = ParseDailyRecordElement(item);
                    templatesList.Add(template);
                }
                else if (FindElement(item, XmlNodes.RangePart) != null)
                {
                    template = ParseRangeRecordElement(item);
                    templatesList.Add(template);
                }
                else
                {
                    //Unknown element
                }
            }

            return templatesList;
        }

        /// <summary>
        /// Builds a shift from its attributes only; child elements are not read. Missing attributes
        /// keep the defaults above: ID -1, an empty name, DEFAULT_COLOR, a start of 0 and a zero
        /// duration.
        /// </summary>
        private ShiftData ParseShiftElement(XElement elm)
        {
            int ID = -1;
            String name = String.Empty, color = DEFAULT_COLOR;
            TimeSpan start = new TimeSpan();
            HoursAndMinutesData duration = new HoursAndMinutesData("00:00");

            // Attribute names outside XmlAttributes are ignored, and a known name without a case
            // here throws.
            foreach (var atr in elm.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlAttributes.ID:
                            // A non-integer or overflowing ID throws. That aborts the whole shift
                            // list and the rest of the Plan section.
                            if (!int.TryParse(atr.Value.ToString(), out ID))
                                throw new ArgumentException("Unvalid ID type (xml reader)");
                            break;
                        case XmlAttributes.Color:
                            color = atr.Value.ToString();
                            break;
                        case XmlAttributes.Name:
                            name = atr.Value.ToString();
                            break;
                        case XmlAttributes.StartDateTime:
                            // TimeSpan.TryParse accepts forms such as "08:30" or "1.02:00";
                            // anything else gives a start of zero.
                            if (!TimeSpan.TryParse(atr.Value, out start))
                                start = new TimeSpan();
                            break;
                        case XmlAttributes.Duration:
                            // An unreadable duration becomes zero length.
                            if (!HoursAndMinutesData.TryParse(atr.Value, out duration))
                                duration = new HoursAndMinutesData("00:00");
                            break;
                        default:
                            throw new ArgumentException("Unknown Type - " + xmlType.ToString());
                    }
                }
            }

            // A start of 24 hours or more has exactly one day removed. Example: "1.02:00" is 26
            // hours and becomes 02:00, but "2.03:00" is 51 hours and becomes 27 hours, still over
            // a day.
            return new ShiftData()
            {
                ID = ID,
                Name = name,
                Color = color,
                StartAt = start.TotalHours >= 24 ? start - TimeSpan.FromDays(1) : start,
                Duration = duration,
            };
        }

        /// <summary>
        /// Builds a tariff from its ID, Color, Name and Units attributes, then reads its Prices
        /// child if there is one. Missing attributes keep the defaults above.
        /// </summary>
        private TariffData ParseTariffElement(XElement elm)
        {
            int ID = -1;
            String name = String.Empty, color = DEFAULT_COLOR;
            TariffUnitType unit = TariffUnitType.Currency;

            foreach (var atr in elm.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlAttributes.ID:
                            // A non-integer or overflowing ID throws. GetTarrifCollection then
                            // never returns, TariffCollection stays unset and the whole Plan
                            // section stops.
                            if (!int.TryParse(atr.Value.ToString(), out ID))
                                throw new ArgumentException("Unvalid ID type (xml reader)");
                            break;
                        case XmlAttributes.Color:
                            color = atr.Value.ToString();
                            break;
                        case XmlAttributes.Name:
                            name = atr.Value.ToString();
                            break;
                        case XmlAttributes.Units:
                            // An unknown unit name falls back to Currency. Enum.TryParse also
                            // accepts a numeric string, even one that matches no member.
                            if (!Enum.TryParse(atr.Value.ToString(), out unit))
                                unit = TariffUnitType.Currency;
                            break;
                        default:
                            throw new ArgumentException("Unknown Type - " + xmlType.ToString());
                    }
                }
            }

            var tarif = new TariffData();
            tarif.ID = ID;
            tarif.Name = name;
            tarif.Color = color;
            tarif.Unit = unit;

            // Only the first Prices child is read. Without one, PriceList keeps whatever
            // TariffData starts with.
            var priceElm = FindElement(elm, XmlNodes.Prices);
            if (priceElm != null)
                tarif.PriceList = ParsePriceElement(priceElm);

            return tarif;
        }

        /// <summary>
        /// Turns every child node of Prices into one PriceData, in document order.
        /// </summary>
        private List<PriceData> ParsePriceElement(XElement elm)
        {
            List<PriceData> result = new List<PriceData>();
            // Every child node yields one PriceData, even a comment, whitespace or another element
            // name. Such entries keep the default DateTime and a price of 0.
            foreach (var item in elm.Nodes())
            {
                decimal p = 0;
                DateTime dt = new DateTime();

                if (item.NodeType == XmlNodeType.Element)
                {
                    var element = item as XElement;
                    XmlNodes xmlType;
                    if (Enum.TryParse(element.Name.LocalName, out xmlType))
                    {
                        if (xmlType == XmlNodes.PriceElement)
                        {
                            // Attribute names outside XmlAttributes are ignored, and so are known
                            // names other than StartDateTime and Price.
                            foreach (var atr in element.Attributes())
                            {
                                XmlAttributes xmlItemType;
                                if (Enum.TryParse(atr.Name.LocalName, out xmlItemType))
                                {
                                    switch (xmlItemType)
                                    {
                                        // DateTime.TryParse follows the current culture, so the
                                        // same text may give different dates on machines with
                                        // different settings.
                                        case XmlAttributes.StartDateTime:
                                            // An unparseable start date falls back to
                                            // default(DateTime).
                                            if (!DateTime.TryParse(atr.Value.ToString(), out dt))
                                                dt = new DateTime();
                                            break;
                                        // decimal.TryParse also follows the current culture. For
                                        // example, "1,5" reads as 15 where the comma separates
                                        // thousands and as 1.5 where it marks decimals.
                                        case XmlAttributes.Price:
                                            if (!decimal.TryParse(atr.Value.ToString(), out p))
                                                p = 0;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

                //add new item
                PriceData priceData = new PriceData(dt, p);
                result.Add(priceData);
            }

            return result;
        }

        /// <summary>
        /// Builds one charge from its ID and Name attributes. Its charge-kind child elements then
        /// set ChargeType and ChargeData.
        /// </summary>
        private PlanChargeData ParseChargeElement(XElement elm)
        {
            PlanChargeData charge = new PlanChargeData();
            int ID = -1;
            string name = string.Empty;

            // Unknown attribute names are skipped. Any known name other than ID and Name throws.
            foreach (var atr in elm.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlAttributes.ID:
                            // An unparseable charge ID becomes 0 rather than throwing, unlike
                            // tariff and shift IDs.
                            if (!int.TryParse(atr.Value.ToString(), out ID))
                                ID = 0;
                            break;
                        case XmlAttributes.Name:
                            name = atr.Value.ToString();
                            break;
                        default:
                            throw new ArgumentException("Unknown Type - " + xmlType.ToString());
                    }
                }
            }

            charge.ID = ID;
            charge.Name = name;

            // Non-element children are skipped here, and unknown element names are ignored.
            foreach (var item in elm.Nodes())
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    var element = item as XElement;
                    XmlNodes xmlType;
                    if (Enum.TryParse(element.Name.LocalName, out xmlType))
                    {
                        // If a charge holds several charge-kind elements, the last one sets both
                        // ChargeType and ChargeData.
                        switch (xmlType)
                        {
                            case XmlNodes.ChargeConsumption:
                                {
                                    charge.ChargeType = ChargeTypeEnum.Consumption;
                                    charge.ChargeData = ParseChargeConsumption(element);
                                    break;
                                }
                            case XmlNodes.ChargeDemand:
                                {
                                    charge.ChargeType = ChargeTypeEnum.Demand;
                                    charge.ChargeData = ParseChargeDemand(element);
                                    break;
                                }
                            case XmlNodes.ChargeFix:
                                {
                                    charge.ChargeType = ChargeTypeEnum.Fix;
                                    charge.ChargeData = ParseChargeFix(element);
                                    break;
                                }
                            case XmlNodes.ChargeTax:
                                {
                                    charge.ChargeType = ChargeTypeEnum.Tax;
                                    charge.ChargeData = ParseChargeTax(element);
                                    break;
                                }
                            case XmlNodes.ChargePenalties:
                                {
                                    charge.ChargeType = ChargeTypeEnum.Penalties;
                                    charge.ChargeData = ParseChargePenalties(element);
                                    break;
                                }
                        }
                    }
                }
            }
            // A charge with no kind element keeps the ChargeType and ChargeData that
            // PlanChargeData starts with.
            return charge;
        }

        /// <summary>
        /// Reads the PenaltyParameter attribute. Depending on its value, it builds consumption and
        /// demand data or custom data from the same element's children.
        /// </summary>
        private ChargePenaltiesData ParseChargePenalties(XElement chargePenaltyElem)
        {
            ChargeTypeEnum parameter = ChargeTypeEnum.Consumption;
            ChargePenaltiesParameterData data = new ChargePenaltiesParameterData();
            foreach (var item in chargePenaltyElem.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(item.Name.LocalName, out xmlType))
                {
                    if (xmlType == XmlAttributes.PenaltyParameter)
                    {
                        // Example: "Demand" builds consumption and demand data, "Custom" builds
                        // custom data, and "Fix", "Tax" or "Penalties" keep the empty parameter
                        // data. An unreadable value falls back to Consumption and so builds
                        // consumption and demand data.
                        if (!Enum.TryParse(item.Value.ToString(), out parameter))
                            parameter = ChargeTypeEnum.Consumption;

                        // Parameter data is built only when a PenaltyParameter attribute exists.
                        // Without it, the result is Consumption with an empty
                        // ChargePenaltiesParameterData.
                        if (parameter == ChargeTypeEnum.Consumption || parameter == ChargeTypeEnum.Demand)
                        {
                            data = ParsePenaltyConsumptionDemandData(chargePenaltyElem);
                        }
                        else if (parameter == ChargeTypeEnum.Custom)
                        {
                            data = ParsePenaltyCustomData(chargePenaltyElem);
                        }
                    }
                }
            }

            return new ChargePenaltiesData(parameter, data);
        }

        /// <summary>
        /// Reads custom penalty settings. The Charges child lists the selected charge IDs, and the
        /// Condition child gives the unit, relational operator, two values and the formulas.
        /// </summary>
        private ChargePenaltiesParameterData ParsePenaltyCustomData(XElement chargecustomElem)
        {
            ChargePenaltiesCustomData custom = new ChargePenaltiesCustomData();

            // Same cast rule applies: only element children are allowed.
            foreach (XElement item in chargecustomElem.Nodes())
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    var el = item as XElement;
                    XmlNodes xmlType;
                    if (Enum.TryParse(el.Name.LocalName, out xmlType))
                    {
                        switch (xmlType)
                        {
                            //Parse Charges
                            case XmlNodes.Charges:
                                {
                                    // Each child of Charges is cast to XElement. Only ID
                                    // attributes that parse as int are collected, and everything
                                    // else is skipped.
                                    foreach (var charge in item.Nodes())
                                    {
                                        // Each child of Charges is cast to XElement, so a comment
                                        // there throws.
                                        foreach (var atr in ((XElement)charge).Attributes())
                                        {
                                            XmlAttributes xmlchargeType;
                                            if (Enum.TryParse(atr.Name.LocalName, out xmlchargeType))
                                            {
                                                if (xmlchargeType == XmlAttributes.ID)
                                                {
                                                    int chargeID;
                                                    if (int.TryParse(atr.Value.ToString(), out chargeID))
                                                    {
                                                        custom.SelecedChargesID.Add(chargeID);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    break;
                                }
                            case XmlNodes.Condition://parse else conditions
                                {
                                    foreach (var atr in el.Attributes())
                                    {
                                        XmlAttributes xmlPropsType;
                                        if (Enum.TryParse(atr.Name.LocalName, out xmlPropsType))
                                        {
                                            switch (xmlPropsType)
                                            {
                                                case XmlAttributes.Parameter:
                                                    // Each Condition attribute that fails to parse
                                                    // resets its field to a default: KWh for the unit,
                                                    // EqualTo for the operator and 0 for the values.
                                                    ChargeUnitsEnum unit = ChargeUnitsEnum.KWh;
                                                    if (!Enum.TryParse(atr.Value.ToString(), out unit))
                                                        custom.Unit = ChargeUnitsEnum.KWh;
                                                    else
                                                        custom.Unit = unit;
                                                    break;
                                                case XmlAttributes.RelationalOperator:
                                                    RelationalOperatorEnum relationalOperator = RelationalOperatorEnum.EqualTo;
                                                    if (!Enum.TryParse(atr.Value.ToString(), out relationalOperator))
                                                        custom.RelationalOperator = RelationalOperatorEnum.EqualTo;
                                                    else
                                                        custom.RelationalOperator = relationalOperator;
                                                    break;
                                                case XmlAttributes.Value:
                                                    decimal val = 0;
                                                    if (!decimal.TryParse(atr.Value.ToString(), out val))
                                                        val = 0;
                                                    custom.Value = val;
                                                    break;
                                                // SecondValue is read the same way as Value. Both
                                                // become 0 when unparseable.
                                                case XmlAttributes.SecondValue:
                                                    decimal val2 = 0;
                                                    if (!decimal.TryParse(atr.Value.ToString(), out val2))
                                                        val2 = 0;
                                                    custom.SecondValue = val2;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }

                                    //parse fomulas
                                    custom.Formulas = ParseFomulasElement(el);
                                    break;
                                }

                            default:
                                break;
                        }
                    }
                }
            }

            return custom;
        }

        /// <summary>
        /// Looks for Formulas children of the given Condition element. Every child of each Formulas
        /// element becomes one formula, and all of them go into one list in document order.
        /// </summary>
        private List<PenaltiesCustomFormulaData> ParseFomulasElement(XElement element)
        {
            List<PenaltiesCustomFormulaData> formulas = new List<PenaltiesCustomFormulaData>();
            foreach (XElement item in element.Nodes())
            {
                XmlNodes xmlType;
                // The loop variable is typed XElement, so a non-element child throws before the
                // NodeType check runs.
                if (item.NodeType == XmlNodeType.Element && Enum.TryParse((item as XElement).Name.LocalName, out xmlType))
                {

                    if (xmlType == XmlNodes.Formulas)
                    {
                        foreach (var formula in item.Nodes())
                        {
                            // Each formula child is cast to XElement, so only element children are
                            // allowed.
                            formulas.Add(ParseFomulaElement((XElement)formula));
                        }
                    }
                }
            }
            return formulas;
        }

        /// <summary>
        /// Builds one formula from its ArithmeticOperator attribute and its Statement children.
        /// </summary>
        private PenaltiesCustomFormulaData ParseFomulaElement(XElement form)
        {
            PenaltiesCustomFormulaData formula = new PenaltiesCustomFormulaData();

            // The Statements assignment sits inside this attribute loop. It runs once per
            // recognised attribute, rebuilding the same list each time. It never runs when the
            // formula has no recognised attribute, which leaves Statements as the type starts it.
            foreach (var atr in form.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    if (xmlType == XmlAttributes.ArithmeticOperator)
                    {
                        ArithmeticOperatorsEnum aOp = ArithmeticOperatorsEnum.Plus;
                        if (!Enum.TryParse(atr.Value.ToString(), out aOp))
                            formula.ArithmeticOperator = ArithmeticOperatorsEnum.Plus;
                        else
                            formula.ArithmeticOperator = aOp;
                    }

                    //parse statements
                    formula.Statements = ParseStatmentsElement(form);
                }

            }

            return formula;
        }

        /// <summary>
        /// Collects the Statement children in document order. Other element names are skipped, but
        /// a non-element child throws at the typed foreach.
        /// </summary>
        private List<PenaltiesCustomStatementData> ParseStatmentsElement(XElement element)
        {
            List<PenaltiesCustomStatementData> statements = new List<PenaltiesCustomStatementData>();

            foreach (XElement item in element.Nodes())
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    var el = item as XElement;
                    XmlNodes xmlType;
                    if (Enum.TryParse((item as XElement).Name.LocalName, out xmlType))
                    {
                        if (xmlType == XmlNodes.Statement)
                        {
                            var statement = new PenaltiesCustomStatementData();

                            foreach (var atr in el.Attributes())
                            {
                                XmlAttributes xmlItemType;
                                if (Enum.TryParse(atr.Name.LocalName, out xmlItemType))
                                {
                                    switch (xmlItemType)
                                    {
                                        case XmlAttributes.ArithmeticOperator:
                                            ArithmeticOperatorsEnum aOp = ArithmeticOperatorsEnum.Plus;
                                            if (!Enum.TryParse(atr.Value.ToString(), out aOp))
                                                statement.ArithmeticOperator = ArithmeticOperatorsEnum.Plus;
                                            else
                                                statement.ArithmeticOperator = aOp;
                                            break;
                                        case XmlAttributes.FirstParamenterType:
                                            StatementParameterTypeEnum pType = StatementParameterTypeEnum.KWh;
                                            // The initializer is overwritten by TryParse, so a
                                            // failed parse stores None, not KWh. The second
                                            // parameter type below follows the same rule.
                                            if (!Enum.TryParse(atr.Value.ToString(), out pType))
                                                statement.FirstParameterType = StatementParameterTypeEnum.None;
                                            else
                                                statement.FirstParameterType = pType;
                                            break;
                                        case XmlAttributes.FirstParameter:
                                            ChargeUnitsEnum pUnit = ChargeUnitsEnum.KWh;
                                            // Parameter units fall back to KWh when unreadable,
                                            // for both the first and second parameter.
                                            if (!Enum.TryParse(atr.Value.ToString(), out pUnit))
                                                statement.FirstParameter = ChargeUnitsEnum.KWh;
                                            else
                                                statement.FirstParameter = pUnit;
                                            break;
                                        case XmlAttributes.SecondParameterType:
                                            StatementParameterTypeEnum pType2 = StatementParameterTypeEnum.KWh;
                                            if (!Enum.TryParse(atr.Value.ToString(), out pType2))
                                                statement.SecondParameterType = StatementParameterTypeEnum.None;
                                            else
                                                statement.SecondParameterType = pType2;
                                            break;
                                        case XmlAttributes.SecondParamenter:
                                            ChargeUnitsEnum pUnit2 = ChargeUnitsEnum.KWh;
                                            if (!Enum.TryParse(atr.Value.ToString(), out pUnit2))
                                                statement.SecondParameter = ChargeUnitsEnum.KWh;
                                            else
                                                statement.SecondParameter = pUnit2;
                                            break;
                                        case XmlAttributes.FirstValue:
                                            decimal val = 0;
                                            if (!decimal.TryParse(atr.Value.ToString(), out val))
                                                statement.FirstValue = 0;
                                            else
                                                statement.FirstValue = val;
                                            break;
                                        case XmlAttributes.SecondValue:
                                            decimal val2 = 0;
                                            if (!decimal.TryParse(atr.Value.ToString(), out val2))
                                                statement.SecondValue = 0;
                                            else
                                                statement.SecondValue = val2;
                                            break;
                                        case XmlAttributes.TariffID:
                                            int ID = 0;
                                            // A non-integer TariffID leaves statement.Tariff as
                                            // the type starts it. A valid one is resolved against
                                            // the plan tariffs, so TariffCollection must already
                                            // be set.
                                            if (!int.TryParse(atr.Value.ToString(), out ID))
                                                break;
                                            statement.Tariff = _Data.TariffCollection.Find(ID);
                                            break;
                                        case XmlAttributes.ArithmeticOperatorBetweenStatements:
                                            ArithmeticOperatorsEnum operatorBetweenStatements = ArithmeticOperatorsEnum.Plus;
                                            if (!Enum.TryParse(atr.Value.ToString(), out operatorBetweenStatements))
                                                statement.ArithmeticOperatorBetweenStatements = ArithmeticOperatorsEnum.Plus;
                                            else
                                                statement.ArithmeticOperatorBetweenStatements = operatorBetweenStatements;
                                            break;
                                        default:
                                            break;
                                    }

                                }
                            }

                            // Every Statement element adds one entry, even one without any
                            // attributes.
                            statements.Add(statement);
                        }

                    }
                }
            }

            return statements;
        }

        /// <summary>
        /// Reads consumption or demand penalty settings: the Units of the ChargeUnits child, one
        /// StepsRecord range and the Charges list of selected charge IDs. Other child names are
        /// ignored.
        /// </summary>
        private ChargePenaltiesConsumptionDemandData ParsePenaltyConsumptionDemandData(XElement chargePenaltyElem)
        {
            // The data is always built with Consumption, including when the penalty parameter is
            // Demand.
            ChargePenaltiesConsumptionDemandData parameter = new ChargePenaltiesConsumptionDemandData(ChargeTypeEnum.Consumption);

            // Children must all be elements, because the foreach casts each node to XElement.
            foreach (XElement item in chargePenaltyElem.Nodes())
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    var el = item as XElement;
                    XmlNodes xmlType;
                    if (Enum.TryParse(el.Name.LocalName, out xmlType))
                    {
                        switch (xmlType)
                        {
                            //Parse Charge units
                            case XmlNodes.ChargeUnits:
                                {
                                    foreach (var atr in el.Attributes())
                                    {
                                        XmlAttributes xmlPropsType;
                                        if (Enum.TryParse(atr.Name.LocalName, out xmlPropsType))
                                        {
                                            if (xmlPropsType == XmlAttributes.Units)
                                            {
                                                ChargeUnitsEnum unit = ChargeUnitsEnum.KWh;
                                                // An unreadable unit falls back to KWh.
                                                if (!Enum.TryParse(atr.Value.ToString(), out unit))
                                                    parameter.Unit = ChargeUnitsEnum.KWh;
                                                else
                                                    parameter.Unit = unit;
                                            }
                                        }
                                    }
                                    break;
                                }
                            //Parse Steups ranges
                            case XmlNodes.StepsRecord:
                                {
                                    // The StepsRecord element itself is passed in, so its From, To
                                    // and TariffID children are read directly as one range.
                                    parameter.PenaltyRangeData = ParseStepsPartElement(el);
                                    break;
                                }
                            //Parse Charges
                            case XmlNodes.Charges:
                                {
                                    // Charge IDs are collected as in ParsePenaltyCustomData. ID
                                    // attributes that are not integers are skipped silently.
                                    foreach (var charge in item.Nodes())
                                    {
                                        foreach (var atr in ((XElement)charge).Attributes())
                                        {
                                            XmlAttributes xmlchargeType;
                                            if (Enum.TryParse(atr.Name.LocalName, out xmlchargeType))
                                            {
                                                if (xmlchargeType == XmlAttributes.ID)
                                                {
                                                    int chargeID;
                                                    if (int.TryParse(atr.Value.ToString(), out chargeID))
                                                    {
                                                        parameter.SelecedChargesID.Add(chargeID);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }

                            default:
                                break;
                        }
                    }
                }
            }

            return parameter;
        }

        /// <summary>
        /// Reads the tax charge's TariffID attribute and resolves it through TariffCollection.Find.
        /// Other attributes are ignored, and child elements are not read.
        /// </summary>
        private ChargeTaxData ParseChargeTax(XElement chargeTax)
        {
            var tax = new ChargeTaxData();
            int tariffID = -1;
            foreach (var item in chargeTax.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(item.Name.LocalName, out xmlType))
                {
                    // A missing or unparseable TariffID is looked up as -1.
                    if (xmlType == XmlAttributes.TariffID && !int.TryParse(item.Value.ToString(), out tariffID))
                        tariffID = -1;
                }
            }
            // The lookup runs even when no TariffID was given, using -1. What Find returns for an
            // ID it does not hold is decided by TariffDataCollection.
            tax.Tariff = _Data.TariffCollection.Find(tariffID);
            return tax;
        }

        /// <summary>
        /// Reads the Units and TariffID attributes; other attributes are ignored.
        /// </summary>
        private ChargeFixData ParseChargeFix(XElement chargeFix)
        {
            var fix = new ChargeFixData();
            ChargeFixUnitsEnum unit = ChargeFixUnitsEnum.Day;
            int tariffID = -1;

            foreach (var atr in chargeFix.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlAttributes.Units:
                            if (!Enum.TryParse(atr.Value.ToString(), out unit))
                                unit = ChargeFixUnitsEnum.Day;
                            break;
                        case XmlAttributes.TariffID:
                            // A missing or bad TariffID is looked up as -1, and a bad Units value
                            // falls back to Day.
                            if (!int.TryParse(atr.Value.ToString(), out tariffID))
                                tariffID = -1;
                            break;
                        default:
                            break;
                    }
                }
            }

            fix.Unit = unit;
            // Uses the same lookup as the tax charge, including the -1 case when TariffID is
            // missing.
            fix.Tariff = _Data.TariffCollection.Find(tariffID);
            return fix;
        }

        /// <summary>
        /// Reads Units, DemandCalculation and RoloverMonths, then the seasons and special days,
        /// parsed as Steps groups.
        /// </summary>
        private ChargeDemandData ParseChargeDemand(XElement chargeDemand)
        {
            var demand = new ChargeDemandData();
            ChargeUnitsEnum unit = ChargeUnitsEnum.KW;
            ChargeDemandCalcEnum demandCalc = ChargeDemandCalcEnum.Month;
            // Example: RoloverMonths "-1" fails uint.TryParse, so nothing is written, while "3"
            // sets RoloverMonths to 3.
            uint rolover = 0;

            foreach (var atr in chargeDemand.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlAttributes.Units:
                            if (!Enum.TryParse(atr.Value.ToString(), out unit))
                                unit = ChargeUnitsEnum.KW;
                            break;
                        case XmlAttributes.DemandCalculation:
                            if (!Enum.TryParse(atr.Value.ToString(), out demandCalc))
                                demandCalc = ChargeDemandCalcEnum.Month;
                            break;
                        case XmlAttributes.RoloverMonths:

                            // A failed parse only resets the local. demand.RoloverMonths keeps
                            // whatever value the object was created with.
                            if (!uint.TryParse(atr.Value.ToString(), out rolover))
                                rolover = 0;
                            else
                                demand.RoloverMonths = rolover;

                            break;
                    }
                    // This resets a zero enum value to KW. Enum.TryParse also accepts numeric
                    // text, so "0" lands here.
                    if (unit == 0)
                        unit = ChargeUnitsEnum.KW;
                }
            }
            // Values are stored after the loop, so the order of the Units and DemandCalculation
            // attributes does not matter.
            demand.Unit = unit;
            demand.DemandCalculation = demandCalc;
            // Demand charges always parse their groups as Steps, whatever calculation method the
            // consumption charges use.
            demand.SeasonDataList = PraseChargeSeasonsSpecialDays(chargeDemand, ChargeCalcMethEnum.Steps, XmlNodes.ChargeSeasons);
            demand.SpecialDataList = PraseChargeSeasonsSpecialDays(chargeDemand, ChargeCalcMethEnum.Steps, XmlNodes.ChargeSpecials);

            return demand;
        }

        /// <summary>
        /// Reads Units and CalculationMethod, then seasons and special days. The calculation method
        /// picks the group parser: TOU groups for TOU and steps groups for Steps.
        /// </summary>
        private ChargeConsumptionData ParseChargeConsumption(XElement ChargeConsumption)
        {
            var consumption = new ChargeConsumptionData();
            ChargeUnitsEnum unit = ChargeUnitsEnum.KWh;
            ChargeCalcMethEnum calcMeth = ChargeCalcMethEnum.TOU;
            foreach (var atr in ChargeConsumption.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(atr.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlAttributes.Units:
                            if (!Enum.TryParse(atr.Value.ToString(), out unit))
                                unit = ChargeUnitsEnum.KWh;
                            break;
                        case XmlAttributes.CalculationMethod:
                            if (!Enum.TryParse(atr.Value.ToString(), out calcMeth))
                                calcMeth = ChargeCalcMethEnum.TOU;
                            break;
                    }
                    // Same zero check as for demand: a parsed value of 0 is replaced by KWh.
                    if (unit == 0)
                        unit = ChargeUnitsEnum.KWh;
                }
            }
            consumption.Unit = unit;
            consumption.CalcMeth = calcMeth;
            // Both lists are read after the attribute loop, so CalculationMethod may appear in any
            // attribute position.
            consumption.SeasonDataList = PraseChargeSeasonsSpecialDays(ChargeConsumption, calcMeth, XmlNodes.ChargeSeasons);
            consumption.SpecialDataList = PraseChargeSeasonsSpecialDays(ChargeConsumption, calcMeth, XmlNodes.ChargeSpecials);

            return consumption;
        }

        /// <summary>
        /// Finds the container named by seasonOrSpecial and turns each child into one item. The
        /// item holds the matched plan season (TOU only), the week structure and the parsed group.
        /// A missing container gives an empty list.
        /// </summary>
        private List<ChargeSeasonAndSpecialDaysData> PraseChargeSeasonsSpecialDays(XElement chargeConsumption, ChargeCalcMethEnum calcMeth, XmlNodes seasonOrSpecial)
        {
            List<ChargeSeasonAndSpecialDaysData> dataList = new List<ChargeSeasonAndSpecialDaysData>();

            //Parse Charge Seasons
            var chargeSeasons = FindElement(chargeConsumption, seasonOrSpecial);
            if (chargeSeasons == null)
                return dataList;

            // The week structure is declared outside the loop, so a season without a WeekStructure
            // attribute inherits the value of the previous season.
            WeekStructure structure = WeekStructure.None;
            // Each child must be an element because of the typed foreach.
            foreach (XElement season in chargeSeasons.Nodes())
            {
                //parse attributes                        
                ChargeSeasonAndSpecialDaysData dataItem = new ChargeSeasonAndSpecialDaysData();
                foreach (var atr in season.Attributes())
                {
                    XmlAttributes xmlSeasonType;
                    if (Enum.TryParse(atr.Name.LocalName, out xmlSeasonType))
                    {
                        switch (xmlSeasonType)
                        {
                            // An unparseable GUID leaves SelectdSeasonOrSpecialDay unset, whatever
                            // the calculation method.
                            case XmlAttributes.ID:
                                Guid id;
                                if (Guid.TryParse(atr.Value.ToString(), out id))
                                {

                                    switch (calcMeth)
                                    {
                                        case ChargeCalcMethEnum.Steps:
                                            break;
                                        case ChargeCalcMethEnum.TOU:
                                            // Only TOU seasons resolve their GUID against the plan
                                            // seasons. A GUID with no matching season leaves
                                            // SelectdSeasonOrSpecialDay null. Steps seasons ignore
                                            // the ID.
                                            dataItem.SelectdSeasonOrSpecialDay = _Data.Seasons.FirstOrDefault(x => x.ID == id);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            case XmlAttributes.WeekStructure:
                                if (!Enum.TryParse(atr.Value.ToString(), out structure))
                                {
                                    structure = WeekStructure.None;
                                    // An unreadable WeekStructure throws out of the whole Charges
                                    // parse. The Plan section then stops, and ChargeCollection
                                    // stays unset.
                                    throw new Exception(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_FailToParse_Message", "Fail to parse data"));
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                //add values
                dataItem.WeekStructureValue = structure;
                // A season without a Group child throws here and ends the whole charges list.
                dataItem.DayAndStepsGroupData = ParseChargeConsumptionSeasonSpecialGroup(season, calcMeth);

                dataList.Add(dataItem);
            }

            return dataList;
        }

        /// <summary>
        /// Finds a season's Group child and parses each of its children with the group parser that
        /// calcMeth selects.
        /// </summary>
        private BaseGroupData ParseChargeConsumptionSeasonSpecialGroup(XElement season, ChargeCalcMethEnum calcMeth)
        {
            BaseGroupData returnGroup = null;
            var dayAndStepGroupElem = FindElement(season, XmlNodes.Group);


            // A season must contain a Group child, otherwise this loop throws and aborts the whole
            // charges list. When Group has several children, each one is parsed but only the last
            // is returned.
            foreach (var dayGroupItem in dayAndStepGroupElem.Nodes())
            {
                //Parse Groups of day part
                switch (calcMeth)
                {
                    case ChargeCalcMethEnum.TOU:
                        returnGroup = ParseTOUGroupElemet((XElement)dayGroupItem);
                        break;
                    case ChargeCalcMethEnum.Steps:
                        returnGroup = ParseStepsGroupElement((XElement)dayGroupItem);
                        break;
                    // For any other calculation method nothing is parsed and null is returned.
                    default:
                        break;
                }
            }
            return returnGroup;
        }

        /// <summary>
        /// Reads the Charges container under Plan. Each ChargeElement child becomes one charge, in
        /// document order, and a missing container gives an empty collection.
        /// </summary>
        private ChargeDataCollection GetChargesList(XElement root)
        {
            var charges = new ChargeDataCollection();
            XElement chargeElem = FindElement(root, XmlNodes.Charges);
            if (chargeElem == null)
                return charges;

            //Parse Charge element
            foreach (var item in chargeElem.Nodes())
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    var element = item as XElement;
                    XmlNodes xmlType;
                    // Only ChargeElement children are read; other names are skipped.
                    if (Enum.TryParse(element.Name.LocalName, out xmlType) && xmlType == XmlNodes.ChargeElement)
                        charges.Add(ParseChargeElement(element));
                }
            }

            return charges;
        }

        /// <summary>
        /// Reads the Shift container under Plan, in document order. A missing container gives an
        /// empty collection.
        /// </summary>
        private ShiftDataCollection GetShiftCollection(XElement root)
        {
            var shifts = new ShiftDataCollection();

            var shiftElem = FindElement(root, XmlNodes.Shift);
            if (shiftElem == null)
                return shifts;

            //Parse Shift element
            foreach (var item in shiftElem.Nodes())
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    var element = item as XElement;
                    XmlNodes xmlType;
                    // Only ShiftElement children are read.
                    if (Enum.TryParse(element.Name.LocalName, out xmlType) && xmlType == XmlNodes.ShiftElement)
                        shifts.Add(ParseShiftElement(element));
                }
            }

            return shifts;
        }

        /// <summary>
        /// Reads the Tariff container under Plan. Tariff IDs are not checked for uniqueness: steps
        /// ranges take the first match, while range and day parts take the last.
        /// </summary>
        private TariffDataCollection GetTarrifCollection(XElement root)
        {
            var tarifs = new TariffDataCollection();

            var tariffElem = FindElement(root, XmlNodes.Tariff);
            if (tariffElem == null)
                return tarifs;

            //Parse Tariff element
            foreach (var item in tariffElem.Nodes())
            {
                if (item.NodeType == XmlNodeType.Element)
                {
                    var element = item as XElement;
                    XmlNodes xmlType;
                    // Only TariffElement children are read.
                    if (Enum.TryParse(element.Name.LocalName, out xmlType) && xmlType == XmlNodes.TariffElement)
                        tarifs.Add(ParseTariffElement(element));
                }
            }

            return tarifs;
        }

        /// <summary>
        /// Parses each child of root's first Group child as a TOU group. With no Group child,
        /// planRec is null and the loop throws.
        /// </summary>
        private GroupDataCollection GetGroupList(XElement root)
        {
            var list = new GroupDataCollection();

            var planRec = FindElement(root, XmlNodes.Group);
            foreach (var item in planRec.Nodes())
            {
                DailyGroupData group = ParseTOUGroupElemet((XElement)item);

                list.Add(group);
            }

            return list;
        }

        /// <summary>
        /// Reads the SeasonAndSpecialDays container. Every child must be a Season element, and a
        /// missing container gives an empty list.
        /// </summary>
        private List<PlanRecordSeasonData> GetPlanRecordList(XElement plan)
        {
            var list = new List<PlanRecordSeasonData>();
            XmlNodes nodeType;

            var planRec = FindElement(plan, XmlNodes.SeasonAndSpecialDays);
            if (planRec == null)
                return list;

            // Only Season records are accepted here. Any other child throws and stops the Plan
            // section.
            foreach (XElement item in planRec.Nodes())
            {
                PlanRecordBaseData record;
                if (Enum.TryParse<XmlNodes>(item.Name.LocalName, out nodeType))
                {
                    if (nodeType == XmlNodes.Season)
                    {
                        record = ReadPlanRecordSeason(item);
                    }
                    else
                        throw new Exception("UnKnown Plan Record Type - " + nodeType.ToString());
                }
                else
                    throw new Exception("UnKnown Xml Node Type - " + item.Name.LocalName);

                // The cast succeeds, because ReadPlanRecordSeason builds a PlanRecordSeasonData.
                list.Add(record as PlanRecordSeasonData);
            }

            return list;
        }

        /// <summary>
        /// Builds one season from its Name, ID and Color attributes and its StartDay, EndDay,
        /// Priority and Group children. Any other known attribute or child throws.
        /// </summary>
        private PlanRecordBaseData ReadPlanRecordSeason(XElement PlanRecord)
        {
            String Name = String.Empty;
            // With no ID attribute the season keeps Guid.Empty. Only an ID that is present but
            // invalid gets a new GUID.
            Guid ID = Guid.Empty;
            long startTicks = -1, endTicks = -1;
            // A missing Priority stays -1.
            int priority = -1;
            int groupID = -1;
            string color = DEFAULT_COLOR;

            // Attribute names outside XmlAttributes are ignored here.
            foreach (var Attribute in PlanRecord.Attributes())
            {
                XmlAttributes xmlType;
                if (Enum.TryParse(Attribute.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlAttributes.Name:
                            Name = Attribute.Value;
                            break;
                        case XmlAttributes.ID:
                            // An invalid season ID is replaced by a new GUID, so charge seasons
                            // that refer to it by ID will not find it.
                            if (!Guid.TryParse(Attribute.Value, out ID))
                                ID = Guid.NewGuid();
                            break;
                        case XmlAttributes.Color:
                            color = Attribute.Value.ToString();
                            break;
                        default:
                            throw new Exception("Plan Record Season : Unvalid Attribute Type - " + xmlType.ToString());

                    }
                }
            }

            var begin = new SeasonRecordElementData();
            var end = new SeasonRecordElementData();
            // Every child must be a known XmlNodes element. Any other element name throws and
            // fails the whole Plan section.
            foreach (XElement Element in PlanRecord.Nodes())
            {
                XmlNodes xmlType;
                if (Enum.TryParse(Element.Name.LocalName, out xmlType))
                {
                    switch (xmlType)
                    {
                        case XmlNodes.StartDay:
                            {
                                foreach (XElement item in Element.Nodes())
                                {
                                    XmlNodes YElementType;
                                    if (Enum.TryParse<XmlNodes>(item.Name.LocalName, out YElementType))
                                    {
                                        // Children of StartDay and EndDay with unknown names are
                                        // skipped. Known ones go to CreateSeasonRecordElemntData,
                                        // which writes the tick count and the element data back
                                        // through ref.
                                        CreateSeasonRecordElemntData(ref startTicks, ref begin, item, YElementType);
                                    }
                                }
                            }
                            break;
                        case XmlNodes.EndDay:
                            {
                                foreach (XElement item in Element.Nodes())
                                {
                                    XmlNodes ZElementType;
                                    if (Enum.TryParse<XmlNodes>(item.Name.LocalName, out ZElementType))
                                    {
                                        CreateSeasonRecordElemntData(ref endTicks, ref end, item, ZElementType);
                                    }
                                }
                            }
                            break;
                        case XmlNodes.Priority:
                            if (!int.TryParse(Element.Value, out priority))
                                throw new Exception("Plan Record Season : Not Valid int Format - Priority");
                            break;
                        case XmlNodes.Group:
                            // A Group value that is not an integer throws, failing the whole Plan
                            // section.
                            if (!int.TryParse(Element.Value, out groupID))
                                throw new Exception("Plan Record Season : Not Valid int Format  - Group Id");
                            break;
                        default:
                            throw new Exception("Plan Record Season : Unvalid Scheduler type " + xmlType.ToString());
                    }
                }
                else
                    throw new Exception("Plan Record Season : Cannot Parse plan type " + xmlType.ToString());
            }

            // Both StartDay and EndDay need a Ticks child. The -1 default is not a valid DateTime
            // tick count, so a missing one throws here. An unparseable Ticks value becomes 0.
            var period = new TimePeriodData(new DateTime(startTicks), new DateTime(endTicks));

            // The season gets a new, empty daily group built with the billing week start day.
            return new PlanRecordSeasonData(ID, period, priority, new DailyGroupData(this._Data.ConfigurationCollection.GetBillingWeekStartDay()), Name, begin, end, color);
        }

        /// <summary>
        /// Copies one child's value into the matching field of the day data, or into Time for
        /// Ticks. Other XmlNodes values are ignored. A later child with the same name overwrites an
        /// earlier one.
        /// </summary>
        private void CreateSeasonRecordElemntData(ref long Time, ref SeasonRecordElementData DayData, XElement elm, XmlNodes ElemType)
        {
            switch (ElemType)
            {
                case XmlNodes.DateType:
                    // The enum fields of the element data are passed by reference and written
                    // directly. Failed parses fall back to the defaults below.
                    if (!Enum.TryParse<DateTypeEnum>(elm.Value, out DayData.DateType))
                    {
                        DayData.DateType = DateTypeEnum.CalendarDate;
                    }
                    break;
                case XmlNodes.Ticks:
                    // Example: Ticks "abc" or an overflowing value gives 0, which is
                    // DateTime.MinValue. A missing Ticks keeps -1 and throws later.
                    if (!long.TryParse(elm.Value, out Time))
                    {
                        Time = 0;
                    }
                    break;
                case XmlNodes.DayAppearance:
                    if (!Enum.TryParse<DayAppearance>(elm.Value, out DayData.DayAppearance))
                    {
                        DayData.DayAppearance = DayAppearance.First;
                    }
                    break;
                case XmlNodes.WeekDayType:
                    if (!Enum.TryParse<DaysOfWeek>(elm.Value, out DayData.SelectedWeektDay))
                    {
                        DayData.SelectedWeektDay = DaysOfWeek.Day;
                    }
                    break;
                case XmlNodes.MonthType:
                    if (!Enum.TryParse<MonthNames>(elm.Value, out DayData.SelectedMonthName))
                    {
                        DayData.SelectedMonthName = MonthNames.January;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the Configuration children: calendar name, utility name, billing day, description,
        /// week start and currency. All are optional except Currency.
        /// </summary>
        private ConfigurationDataCollection GetConfiguraitonCollection(XElement element)
        {
            var config = new ConfigurationDataCollection();

            //Configuration Name
            var nameElm = FindElement(element, XmlNodes.CalendarName);
            if (nameElm != null)
                config.CalendarName = nameElm.Value;

            //Utility Company Name
            var utilityElm = FindElement(element, XmlNodes.UtilityCompanyName);
            if (utilityElm != null)
                config.UtilityCompanyName = utilityElm.Value;

            //Billing Day
            int bDay;
            var billingDay = FindElement(element, XmlNodes.BillingDay);
            // Example: BillingDay "15" stores 15, and "abc" stores 0.
            if (billingDay != null)
            {
                // A BillingDay that is present but not an integer is stored as 0. A missing
                // BillingDay leaves the collection default.
                if (!int.TryParse(billingDay.Value, out bDay))
                    config.BillingDay = 0;
                else
                    config.BillingDay = bDay;
            }

            //Configuration description
            var descriptionElm = FindElement(element, XmlNodes.Decription);
            if (descriptionElm != null)
                config.Description = descriptionElm.Value;

            //Day start in a week
            var firsDayInWeek = FindElement(element, XmlNodes.WeekStartsAt);
            if (firsDayInWeek != null)
            {
                WeekStartsAtEnum weekAtEnumValue;
                // WeekStartsAt must be a WeekStartsAtEnum member name, matched exactly, or a
                // number.
                if (!Enum.TryParse<WeekStartsAtEnum>(firsDayInWeek.Value, out weekAtEnumValue))
                {
                    // A WeekStartsAt value that cannot be parsed throws and loses the whole
                    // Configuration section.
                    throw new Exception("Not Valid Configuration - WeekStartsAt Format");
                }
                else
                    config.WeekStartAt = weekAtEnumValue;
            }

            //set currency
            var currencyElm = FindElement(element, XmlNodes.Currency);
            // Currency is required. Without it this line throws, the Configuration section is
            // lost, and a later Plan then fails because no week start day is available.
            config.Currency = currencyElm.Value;

            return config;
        }

        /// <summary>
        /// Returns the first direct child whose name parses to the given XmlNodes member;
        /// descendants are not searched. Names must match the enum member exactly, including case.
        /// </summary>
        private XElement FindElement(XElement root, XmlNodes type)
        {
            foreach (var item in root.Nodes())
            {
                XmlNodes xmlEnum;
                // Every child node is cast with "as". A comment or text child yields null and
                // throws here, so the parent must contain elements only. The first matching child
                // wins.
                if (Enum.TryParse((item as XElement).Name.LocalName, out xmlEnum) && xmlEnum == type)
                {
                    return (XElement)item;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs at the start of each ReadData, so _DefaultTariff is a new object for every read.
        /// </summary>
        private void BuildDeafults()
        {
            // The default tariff has ID -1, the same value used as the "no TariffID" sentinel in
            // the part parsers.
            this._DefaultTariff = new TariffData();
            this._DefaultTariff.Color = DEFAULT_COLOR;
            this._DefaultTariff.ID = -1;
            this._DefaultTariff.Name = DEFAULT_NAME;
        }


    }
}
