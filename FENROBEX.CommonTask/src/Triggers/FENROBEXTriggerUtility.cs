using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Triggers.Event;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.Data.Triggers.Schedule.Enums;
using System;
using TelroLor;

namespace FENROBEX.Data.Triggers
{
    /// <summary>
    /// holds all the logic of building triggers of any type and converting them to xml parsing and vice versa
    /// </summary>
    public static class FENROBEXTriggerUtility
    {
        #region Constants
        /// <summary>
        /// This is the value used to represent no limit to the trigger in the xml file.
        /// </summary>
        const string LIMITLESS_TRIGGER_END_TIME = "NoLimit";

        #endregion
        #region Public Methods
        /// <summary>
        /// Gets the xml strig of a specific trigger instance
        /// </summary>
        /// <param name="trigger"> the Trigger object to get the xml string for</param>
        /// <param name="isUTF8">decoding type</param>
        /// <returns>xml string</returns>
        public static string GetXMLString(IPQSTrigger trigger, bool isUTF8 = true)
        {
            //the xml string to return. 
            string xmlString = null;
            //Using a Memory stream, then we can write it to the current file we are dealing with
            //or show the xml string text somewhere

             using (MemoryStream mStream = new MemoryStream())
             {
                //creating the writer object and setting to it all the settings (indentation, encoding)
                var xmlWriterSettings = new XmlWriterSettings();
                 xmlWriterSettings.Indent = true;
                // The chosen encoding is also named in the XML declaration, so the bytes must
                // later be decoded with the same one: UTF-8 when isUTF8 is true, UTF-16 otherwise.
                if (isUTF8)
                {
                    xmlWriterSettings.Encoding = new UTF8Encoding();
                }
                else
                {
                    xmlWriterSettings.Encoding = new UnicodeEncoding();
                }
                // The writer is disposed before the stream is read so that its buffered output is
                // flushed into the stream first.
                using (XmlWriter xWriter = XmlWriter.Create(mStream, xmlWriterSettings))
                {
                    //start writing to the stream
                    xWriter.WriteStartDocument();
                    //writing Trigger element that contains all the data
                    xWriter.WriteStartElement(Property.Trigger.ToString());
                    //writing specific fields based on the TRIGGER type.
                    WriteXMLByTriggerType(xWriter, trigger);
                    //ending Trigger element 
                    xWriter.WriteEndElement();

                    //ending the document
                    xWriter.WriteEndDocument();
                }
                        
                //taking all the bytes to create a string for it
                if (isUTF8)
                {
                    // Decoded with the same encoding the writer was given above.
                    xmlString = Encoding.UTF8.GetString(mStream.ToArray());
                }
                else
                {
                    xmlString = Encoding.Unicode.GetString(mStream.ToArray());
                }

                
            }

            // For a trigger of none of the three handled types, this is a document with an empty
            // Trigger element, and ParseXMLString returns null for it.
            return xmlString;
        }
        #endregion

        #region XML Building methods
        /// <summary>
        /// a function that define which xml type we build, e.g. Daily, Weekly, etc..
        /// </summary>
        /// <param name="writer">The Outside writer available that we use to build the xml string</param>
        /// <param name="trigger">the Trigger object we build and define its type (Hourly, Weekly, Daily, ..)</param>
        private static void WriteXMLByTriggerType(XmlWriter writer, IPQSTrigger trigger)
        {
            // The first matching type wins. The parser chooses its branch from the Type element
            // written first in each of these methods.
            if (trigger is FENROBEXImmediateTrigger)
            {
                FENROBEXImmediateTrigger immTrigger = trigger as FENROBEXImmediateTrigger;
                WriteXMLByImmediateType(writer, immTrigger);
                return;
            }
            if (trigger is FENROBEXScheduleTrigger)
            {
                FENROBEXScheduleTrigger schedTrigger = trigger as FENROBEXScheduleTrigger;
                WriteXMLByScheduleType(writer, schedTrigger);
                return;
            }
            if (trigger is FENROBEXEventTrigger)
            {
                FENROBEXEventTrigger eventTrigger = trigger as FENROBEXEventTrigger;
                WriteXMLByEventBaseType(writer, eventTrigger );
                return;
            }
        }
        /// <summary>
        /// write the XML data if it is an Event Base Trigger
        /// </summary>
        /// <param name="writer">an xmlWriter that lets us write into an XML file</param>
        /// <param name="eventTrigger">the Event Trigger object</param>
        private static void WriteXMLByEventBaseType(XmlWriter writer, FENROBEXEventTrigger eventTrigger)
        {
            // Type must come before the configuration element because the parser reads the
            // configuration from the position right after Type.
            writer.WriteElementString(Property.Type.ToString(), FENROBEXTriggerType.Event.ToString());
            writer.WriteStartElement(Property.EventTriggerConfigurations.ToString());
            //here we concat two lists (CustomEvents and SelectedEvents with an extention from the events namespace)
            string allEvents = eventTrigger.SelectedEvents.WriteEventsAndCustomEvents(eventTrigger.SelectedCustomEvents, true);
            writer.WriteElementString(Property.SelectedEvents.ToString(), allEvents);
            // PreMargin and PostMargin must stay adjacent and in this order, because the parser
            // reads PostMargin straight after PreMargin.
            writer.WriteElementString(Property.PreMargin.ToString(), eventTrigger.PreMarginPQZTimeSpanTicks.ToString());
            writer.WriteElementString(Property.PostMargin.ToString(), eventTrigger.PostMarginPQZTimeSpanTicks.ToString());
            writer.WriteEndElement();
        }
        /// <summary>
        /// write the XML data if it is a Schedule Trigger
        /// </summary>
        /// <param name="writer">an xmlWriter that lets us write into an XML file</param>
        /// <param name="scheduleTrigger">the schedule Trigger object (Hourly, Daily, Weekly, ..)</param>
        private static void WriteXMLByScheduleType(XmlWriter writer, FENROBEXScheduleTrigger scheduleTrigger)
        {
            writer.WriteElementString(Property.Type.ToString(), FENROBEXTriggerType.Schedule.ToString());
            writer.WriteStartElement(Property.ScheduleTriggerConfigurations.ToString());
            // GMTOffset is stored as raw ticks, while GMTStartTimeOffset below uses the TimeSpan
            // text form, such as "02:00:00" for two hours ahead.
            writer.WriteElementString(Property.GMTOffset.ToString(), scheduleTrigger.GMTOffsetNow.Ticks.ToString());
            // This is the local zone's offset at the trigger's start date, so a start date in
            // summer time can differ from GMTOffsetNow. The parser falls back to GMTOffset if it
            // cannot read this value.
            writer.WriteElementString(Property.GMTStartTimeOffset.ToString(), TimeZoneInfo.Local.GetUtcOffset(new DateTime(scheduleTrigger.StartTime.TicksDateTimeFormat)).ToString());
            writer.WriteElementString(Property.IsRunningTimeNow.ToString(), scheduleTrigger.IsRunningNow.ToString());
            // The parser reads the elements inside ScheduleTriggerConfigurations by name and in
            // this exact order, so inserting or reordering one makes ParseScheduleXMLType throw.
            writer.WriteElementString(Property.TaskStartTime.ToString(), scheduleTrigger.StartTime.TicksTelroLor.ToString());
            
            //If the end time has the max value (no limit) we save the LIMITLESS_TRIGGER_END_TIME constant in the Xml file.
            if (scheduleTrigger.EndTime == TelroLor.PQZDateTime.MaxValue)
            {
                // NoLimit is written instead of the ticks of PQZDateTime.MaxValue, and the parser
                // turns it back into a null end time.
                writer.WriteElementString(Property.TriggerEndTime.ToString(), LIMITLESS_TRIGGER_END_TIME);
            }
            else
            {
                writer.WriteElementString(Property.TriggerEndTime.ToString(), scheduleTrigger.EndTime.TicksTelroLor.ToString());
            }
            
            // The parser reads both double values with the invariant culture.
            writer.WriteElementString(Property.ShiftFromExecution.ToString(), scheduleTrigger.ShiftFromNextExecutionInHours.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(Property.DataDurationAccordingToType.ToString(), scheduleTrigger.DataTimeDurationAccordingToType.ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.WriteElementString(Property.DataDurationType.ToString(), scheduleTrigger.DataDurationType.ToString());
            writer.WriteEndElement();

            // Below this point the parser reads elements by position, not by name, so the element
            // order in every branch is part of the format.
            writer.WriteStartElement(Property.ScheduleTriggerTypeConfigurations.ToString());

            // A schedule trigger of none of these types leaves this element without a
            // ScheduleTriggerType child, and parsing such a document fails.
            if (scheduleTrigger is HourlyTrigger)
            {
                HourlyTrigger hourlyTrigger = scheduleTrigger as HourlyTrigger;
                writer.WriteElementString(Property.ScheduleTriggerType.ToString(), DateTypeEnum.Hourly.ToString());
                writer.WriteElementString(Property.TimeAfterRoundHour.ToString(), hourlyTrigger.TimeAfterRoundHour.TicksTelroLor.ToString());
            }
            else if (scheduleTrigger is DailyTrigger)
            {
                DailyTrigger dailyTrigger = scheduleTrigger as DailyTrigger;
                writer.WriteElementString(Property.ScheduleTriggerType.ToString(), DateTypeEnum.Daily.ToString());
                writer.WriteElementString(Property.TimeSinceMidnight.ToString(), dailyTrigger.TimeSpanSinceMidnight.TicksTelroLor.ToString());
                switch (dailyTrigger.ScheduleMode)
                {
                    case (ScheduleModeEnum.DayInterval):
                        writer.WriteElementString(Property.Mode.ToString(), ScheduleModeEnum.DayInterval.ToString());
                        writer.WriteElementString(Property.DayReoccurrence.ToString(), dailyTrigger.DayReoccurrence.ToString());
                        break;
                    case (ScheduleModeEnum.EveryWeekday):
                        writer.WriteElementString(Property.Mode.ToString(), ScheduleModeEnum.EveryWeekday.ToString());
                        writer.WriteElementString(Property.IsWeekStartOnSunday.ToString(), dailyTrigger.IsWeekStartOnSunday.ToString());
                        break;
                }
            }
            else if (scheduleTrigger is WeeklyTrigger)
            {
                WeeklyTrigger weeklyTrigger = scheduleTrigger as WeeklyTrigger;
                writer.WriteElementString(Property.ScheduleTriggerType.ToString(), DateTypeEnum.Weekly.ToString());
                writer.WriteElementString(Property.TimeSinceMidnight.ToString(), weeklyTrigger.TimeSpanSinceMidnight.TicksTelroLor.ToString());
                // The count is written as a byte and read back with byte.Parse. The parser then
                // reads exactly that many WeekDay elements before WeeklyReoccurrence.
                byte dayListCount = (byte)weeklyTrigger.WeekDayList.Count;
                writer.WriteElementString(Property.WeekDayCount.ToString(), dayListCount.ToString());
                for (int i = 0; i < dayListCount; i++)
                    writer.WriteElementString(Property.WeekDay.ToString(), weeklyTrigger.WeekDayList[i].ToString());

                writer.WriteElementString(Property.WeeklyReoccurrence.ToString(), weeklyTrigger.WeeklyReoccurrence.ToString());
            }
            else if (scheduleTrigger is MonthlyTrigger)
            {
                MonthlyTrigger monthlyTrigger = scheduleTrigger as MonthlyTrigger;
                writer.WriteElementString(Property.ScheduleTriggerType.ToString(), DateTypeEnum.Monthly.ToString());
                writer.WriteElementString(Property.TimeSinceMidnight.ToString(), monthlyTrigger.TimeSpanSinceMidnight.TicksTelroLor.ToString());
                switch (monthlyTrigger.ScheduleMode)
                {
                    case (ScheduleModeEnum.FixedDayInMonth):
                        writer.WriteElementString(Property.Mode.ToString(), ScheduleModeEnum.FixedDayInMonth.ToString());
                        writer.WriteElementString(Property.DayInMonth.ToString(), monthlyTrigger.DayInMonth.ToString());
                        writer.WriteElementString(Property.MonthlyReoccurrence.ToString(), monthlyTrigger.MonthlyReoccurrence.ToString());
                        break;
                    case (ScheduleModeEnum.NotFixedDayInMonth):
                        writer.WriteElementString(Property.Mode.ToString(), ScheduleModeEnum.NotFixedDayInMonth.ToString());
                        writer.WriteElementString(Property.IsLastDayInMonth.ToString(), monthlyTrigger.IsLastDayInMonth.ToString());
                        // When IsLastDayInMonth is true, WeekDay and NumberOfOccurrenceInMonth are
                        // left out. The parser checks the same flag before it reads them.
                        if (!monthlyTrigger.IsLastDayInMonth)
                        {
                            writer.WriteElementString(Property.WeekDay.ToString(), monthlyTrigger.WeekDay.ToString());
                            writer.WriteElementString(Property.NumberOfOccurrenceInMonth.ToString(), monthlyTrigger.IndexOfWeekDayInMonth.ToString());
                        }
                        break;
                }
            }
            else if (scheduleTrigger is YearlyTrigger)
            {
                YearlyTrigger yearlyTrigger = scheduleTrigger as YearlyTrigger;
                writer.WriteElementString(Property.ScheduleTriggerType.ToString(), DateTypeEnum.Yearly.ToString());
                writer.WriteElementString(Property.TimeSinceMidnight.ToString(), yearlyTrigger.TimeSpanSinceMidnight.TicksTelroLor.ToString());
                // For yearly triggers YearlyReoccurrence comes before Mode, unlike the monthly
                // layout, and the parser relies on this position.
                writer.WriteElementString(Property.YearlyReoccurrence.ToString(), yearlyTrigger.YearlyReoccurrence.ToString());
                switch (yearlyTrigger.ScheduleMode)
                {
                    case (ScheduleModeEnum.FixedDayInMonth):
                        writer.WriteElementString(Property.Mode.ToString(), ScheduleModeEnum.FixedDayInMonth.ToString());
                        writer.WriteElementString(Property.DayInMonth.ToString(), yearlyTrigger.DayInMonth.ToString());
                        writer.WriteElementString(Property.Month.ToString(), yearlyTrigger.Month.ToString());
                        break;
                    case (ScheduleModeEnum.NotFixedDayInMonth):
                        writer.WriteElementString(Property.Mode.ToString(), ScheduleModeEnum.NotFixedDayInMonth.ToString());
                        writer.WriteElementString(Property.WeekDay.ToString(), yearlyTrigger.WeekDay.ToString());
                        writer.WriteElementString(Property.NumberOfOccurrenceInMonth.ToString(), yearlyTrigger.IndexOfWeekDayInMonth.ToString());
                        writer.WriteElementString(Property.Month.ToString(), yearlyTrigger.Month.ToString());
                        break;
                }
            }

            writer.WriteEndElement();
        }
        /// <summary>
        /// write the XML data if it is an Immediate Trigger
        /// </summary>
        /// <param name="writer">an xmlWriter that lets us write into an XML file</param>
        /// <param name="immediateTrigger">the Immediate object (Immediate as in One Shot, run just once when the task is run)</param>
        private static void WriteXMLByImmediateType(XmlWriter writer, FENROBEXImmediateTrigger immediateTrigger)
        {
            writer.WriteElementString(Property.Type.ToString(), FENROBEXTriggerType.Immediate.ToString());
            writer.WriteStartElement(Property.ImmediateTriggerConfigurations.ToString());
            // The parser reads these four values back in this order and expects each of the three
            // time values to be a whole number.
            writer.WriteElementString(Property.DoRunNow.ToString(), immediateTrigger.RunNow.ToString());
            writer.WriteElementString(Property.RunningTime.ToString(), immediateTrigger.RunningTime.ToString());
            writer.WriteElementString(Property.DataStartTime.ToString(), immediateTrigger.DataStartTime.ToString());
            writer.WriteElementString(Property.DataEndTime.ToString(), immediateTrigger.DataEndTime.ToString());
            writer.WriteEndElement();
        }
        #endregion

        #region XML Parsing Methods
        /// <summary>
        /// parse the xml string and build a series of objects according to all the possible Triggers IPQSTrigger instances
        /// </summary>
        /// <param name="XMLString">the xml string holding all the information</param>
        /// <returns></returns>
        public static IPQSTrigger ParseXMLString(string XMLString)
        {

            IPQSTrigger resultTrigger = null;
            //read the XML document from our memory stream
            using (XmlTextReader xReader = new XmlTextReader(new StringReader(XMLString)))
            {
                // With no XmlResolver, any DTDs or external entities the string refers to are not
                // fetched.
                xReader.XmlResolver = null;
                //while there are more elements to read
                while (xReader.Read())
                {
                    //if the node we are looking at is an element and it called "TYPE"  this calls the recursive parsing methods and map the elements to the object version
                    if (xReader.NodeType == XmlNodeType.Element && xReader.Name == Property.Type.ToString())
                    {
                        FENROBEXTriggerType triggerType;
                        if (!Enum.TryParse<FENROBEXTriggerType>(xReader.ReadElementString(), out triggerType))
                        {
                            // An unknown type name stops parsing. Unlike a missing Type element,
                            // it does not yield null.
                            throw new Exception("Unable to parse trigger type");
                        }
                        resultTrigger = ParseXMLByTriggerType(xReader, triggerType);
                    }
                }
            }
            return resultTrigger;
        }
        /// <summary>
        /// parse the xml string and build the Object instance with all the values read from the xml file
        /// </summary>
        /// <param name="reader">the object that lets us read the xml string</param>
        /// <param name="triggerType">to determine which type of object we read, e.g. WeeklyTrigger, Hourly Trigger, etc..</param>
        /// <returns>a filled object with all the relevant data</returns>
        private static IPQSTrigger ParseXMLByTriggerType(XmlReader reader, FENROBEXTriggerType triggerType)
        {
            IPQSTrigger resultTrigger = null;
            switch (triggerType)
            {
                case (FENROBEXTriggerType.Immediate):
                    ParseImmediateXMLType(reader, ref resultTrigger);
                    break;
                case (FENROBEXTriggerType.Schedule):
                    {
                        ParseScheduleXMLType(reader, ref resultTrigger);
                        break;
                    }
                case FENROBEXTriggerType.Event:
                    {
                        ParseEventBaseXMLType(reader, ref resultTrigger);
                        break;
                    }
                case FENROBEXTriggerType.Continuous:
                    break;
            }
            return resultTrigger;
        }
        /// <summary>
        /// parsing the Event Type, if the type of the trigger is Event
        /// </summary>
        /// <param name="reader">an object that reads the xml string</param>
        /// <param name="trigger">the trigger object that we build according to the xml data</param>
        private static void ParseEventBaseXMLType(XmlReader reader, ref IPQSTrigger trigger)
        {
            reader.ReadStartElement(Property.EventTriggerConfigurations.ToString());

            //Get the string that holds both events and custom that are provided from the xml file with an extension from the events namespace
            string allEvents = reader.ReadElementString(Property.SelectedEvents.ToString());

            //helper lists to hold the data, at the end of the reading function we can them and see
            //which events are selected and their location (if it is a custom event)
            List<EventClass> selectedChoices;
            List<Tuple<EventClass, uint>> selectedCustomChoices;

            //Populating the two lists, one for the regular events, and one for the custom events
            allEvents.ReadEventsAndCustomEVents(out selectedChoices, out selectedCustomChoices);
            // The trigger is only built when PreMargin is found, so a document without it leaves
            // the trigger null. The loop then runs to the end of the document.
            while (reader.Read())
            {
                //in case we found an element that is labeled as PREMARGIN it means all the values
                //were read prior (Parsing of the event choices)
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == Property.PreMargin.ToString())
                    {
                        long preMarginPQZTimeSpanTicks;
                        //parsing the pre and post margins to the tick class
                        if (!long.TryParse(reader.ReadElementString(Property.PreMargin.ToString()), out preMarginPQZTimeSpanTicks))
                        {
                            throw new Exception("fail to parse PreMargin");
                        }
                        long postMarginPQZTimeSpanTicks;
                        // ReadElementString with a name throws XmlException when the next element
                        // has a different name, so PostMargin must follow PreMargin directly.
                        if (!long.TryParse(reader.ReadElementString(Property.PostMargin.ToString()), out postMarginPQZTimeSpanTicks))
                        {
                            throw new Exception("fail to parse PostMargin");
                        }
                        trigger = new FENROBEXEventTrigger(selectedChoices, selectedCustomChoices, preMarginPQZTimeSpanTicks, postMarginPQZTimeSpanTicks);
                        // Closes EventTriggerConfigurations.
                        reader.ReadEndElement();
                    }
                }
            }
        }
        /// <summary>
        /// this method parses the output string and being create trigger objects
        /// </summary>
        /// <param name="reader">objects for reidng the xml file</param>
        /// <param name="trigger">the Trigger object that we build according to the xml data</param>
        private static void ParseScheduleXMLType(XmlReader reader, ref IPQSTrigger trigger)
        {
            //here we parse the XML string with an object and we populate with the prop names (e.g. GMT, TimeZone) with their respected values.
            reader.ReadStartElement(Property.ScheduleTriggerConfigurations.ToString());
            //GMT
            long gmtOffsetTicks;
            // The value is raw TimeSpan ticks, for example 72000000000 ticks for two hours.
            if (!long.TryParse(reader.ReadElementString(Property.GMTOffset.ToString()), out gmtOffsetTicks))
            {
                throw new Exception("fail to parse GMTOffset");
            }
            TimeSpan gmtOffset = new TimeSpan(gmtOffsetTicks);
            TimeSpan gmtStartOffset;
            //GMT Start
            if (!TimeSpan.TryParse(reader.ReadElementString(Property.GMTStartTimeOffset.ToString()), out gmtStartOffset))
            {
                // A missing or unreadable start offset falls back to the current GMT offset
                // instead of throwing.
                gmtStartOffset = gmtOffset;
            }
            //IS RUNNING
            bool isRunningNow;
            if (!bool.TryParse(reader.ReadElementString(Property.IsRunningTimeNow.ToString()), out isRunningNow))
            {
                throw new Exception("fail to parse IsRunningNow");
            }
            //count on the fact that a given string contains the start time or the no limit tag
            string taskStartTime = reader.ReadElementString(Property.TaskStartTime.ToString());
            // Unlike the checked fields around them, the start and end times use long.Parse, so
            // malformed text raises FormatException rather than one of the messages thrown here.
            PQZDateTime startTime;
            // If the start element holds the NoLimit tag, the current time is used as the start.
            if (taskStartTime.Equals(LIMITLESS_TRIGGER_END_TIME))
            {
                startTime = PQZDateTime.NowTelroLor;
            }
            else
            {
                //the value was written as a long representing the tick number of the TelroLor
                long startTimeNum = long.Parse(taskStartTime);
                startTime = new PQZDateTime(startTimeNum);
            }
            //count on the fact that a given string contains the end time or the no limit tag for the LimitlessScheduleTrigger.
            string taskEndTime = reader.ReadElementString(Property.TriggerEndTime.ToString());
            PQZDateTime? endTime;
            // NoLimit maps to a null end time, which is passed as such to every trigger
            // constructor below.
            if (taskEndTime.Equals(LIMITLESS_TRIGGER_END_TIME))
            {
                endTime = null;
            }
            else
            {
                //the value was written as a long representing the tick number of the TelroLor
                long endTimeNum = long.Parse(taskEndTime);
                endTime = new PQZDateTime(endTimeNum);
            }
            double shiftFromExecution;
            // NumberStyles.Any with the invariant culture accepts forms such as "1.5", "1,000" or
            // "1e3", with a period as the decimal separator.
            if (!double.TryParse(reader.ReadElementString(Property.ShiftFromExecution.ToString()), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out shiftFromExecution))
            {
                throw new Exception("fail to parse ShiftFromExecution");
            }
            double dataDurationAccordingToType;
            if (!double.TryParse(reader.ReadElementString(Property.DataDurationAccordingToType.ToString()), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dataDurationAccordingToType))
            {
                throw new Exception("fail to parse dataDurationAccordingToType");
            }
            DataDurationLength dataDurationType;
            if (!Enum.TryParse<DataDurationLength>(reader.ReadElementString(Property.DataDurationType.ToString()), out dataDurationType))
            {
                throw new Exception("fail to parse dataDurationType");
            }
            reader.ReadEndElement();
            //end of general schedule property parsing.
            //from here we either move to the time a day is starting (Daily), the time of the hour (Hourly), the weekly run time (Weekly) Monthly, Yearly

            reader.ReadStartElement(Property.ScheduleTriggerTypeConfigurations.ToString());
            //read the enum type that defines the type of the trigger
            DateTypeEnum dateType;
            if (!Enum.TryParse<DateTypeEnum>(reader.ReadElementString(Property.ScheduleTriggerType.ToString()), out dateType))
            {
                throw new Exception("Unable to parse date type");
            }
            switch (dateType)
            {
                case (DateTypeEnum.Hourly):
                    // Hourly builds its time with PQZTimeSpan.FromPQZTicks, while the other
                    // branches use the PQZTimeSpan constructor.
                    PQZTimeSpan timeAfterRoundHour = PQZTimeSpan.FromPQZTicks(long.Parse(reader.ReadElementString()));
                    trigger = new HourlyTrigger(timeAfterRoundHour, gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                    break;
                case DateTypeEnum.Daily:
                    string timeTaskStartString = reader.ReadElementString();
                    long timeTaskStart = long.Parse(timeTaskStartString);
                    PQZTimeSpan timeTaskDay = new PQZTimeSpan(timeTaskStart);
                    ScheduleModeEnum dailyScheduleMode;
                    // The TryParse result is not checked, so a mode that cannot be read becomes
                    // the enum's default value. If the mode matches neither case below, no trigger
                    // is created.
                    Enum.TryParse<ScheduleModeEnum>(reader.ReadElementString(), out dailyScheduleMode);
                    switch (dailyScheduleMode)
                    {
                        case (ScheduleModeEnum.DayInterval):
                            string dayReocurrence = reader.ReadElementString();
                            trigger = new DailyTrigger(short.Parse(dayReocurrence), timeTaskDay, gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                            break;
                        case (ScheduleModeEnum.EveryWeekday):
                            bool isWeekStartOnSunday = bool.Parse(reader.ReadElementString());
                            trigger = new DailyTrigger(timeTaskDay, isWeekStartOnSunday, gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                            break;
                    }
                    break;
                case (DateTypeEnum.Weekly):
                    {
                        string timeTaskStringWeekly = reader.ReadElementString();
                        long timeTaskStartWeekly = long.Parse(timeTaskStringWeekly);
                        PQZTimeSpan timeTaskWeekDay = new PQZTimeSpan(timeTaskStartWeekly);
                        // Reads exactly as many WeekDay elements as the stored count. A day that
                        // cannot be parsed is added as default(DayOfWeek), which is Sunday.
                        byte weekDayCountByte = byte.Parse(reader.ReadElementString());
                        List<DayOfWeek> weekDayList = new List<DayOfWeek>();
                        for (int i = 0; i < weekDayCountByte; i++)
                        {
                            DayOfWeek day;
                            Enum.TryParse<DayOfWeek>(reader.ReadElementString(), out day);
                            weekDayList.Add(day);
                        }
                        string weekReocurrenceString = reader.ReadElementString();
                        trigger = new WeeklyTrigger(short.Parse(weekReocurrenceString), weekDayList, timeTaskWeekDay, gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                        break;
                    }
                case DateTypeEnum.Monthly:
                    {
                        string timeStartString = reader.ReadElementString();
                        long timeStart = long.Parse(timeStartString);
                        PQZTimeSpan timeTaskMonthlyDay = new PQZTimeSpan(timeStart);
                        ScheduleModeEnum monthlyScheduleMode;
                        Enum.TryParse<ScheduleModeEnum>(reader.ReadElementString(), out monthlyScheduleMode);
                        switch (monthlyScheduleMode)
                        {
                            case (ScheduleModeEnum.FixedDayInMonth):
                                string monthlyReoccurrenceString = reader.ReadElementString();
                                string dayInMonthString = reader.ReadElementString();
                                trigger = new MonthlyTrigger(short.Parse(dayInMonthString), timeTaskMonthlyDay, byte.Parse(monthlyReoccurrenceString), gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                                break;
                            case (ScheduleModeEnum.NotFixedDayInMonth):
                                // This flag decides whether WeekDay and NumberOfOccurrenceInMonth
                                // follow, matching the writer.
                                bool isLastDayInMonth = bool.Parse(reader.ReadElementString());
                                if (isLastDayInMonth)
                                {
                                    trigger = new MonthlyTrigger(timeTaskMonthlyDay, gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                                }
                                else
                                {
                                    DayOfWeek weekDay;
                                    Enum.TryParse<DayOfWeek>(reader.ReadElementString(), out weekDay);
                                    string occurenceInMonthString = reader.ReadElementString();
                                    trigger = new MonthlyTrigger(byte.Parse(occurenceInMonthString), timeTaskMonthlyDay, weekDay, gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                                }
                                break;
                        }
                    }
                    break;
                case DateTypeEnum.Yearly:
                    {
                        string timeStartString = reader.ReadElementString();
                        long timeStart = long.Parse(timeStartString);
                        PQZTimeSpan timeTaskYearlyDay = new PQZTimeSpan(timeStart);
                        // YearlyReoccurrence is read before Mode, matching the writer's order.
                        string yearlyReoccurrenceString = reader.ReadElementString();
                        ScheduleModeEnum yearlyScheduleMode;
                        Enum.TryParse<ScheduleModeEnum>(reader.ReadElementString(), out yearlyScheduleMode);
                        switch (yearlyScheduleMode)
                        {
                            case (ScheduleModeEnum.FixedDayInMonth):
                                string dayInMonthString = reader.ReadElementString();
                                MonthEnum month;
                                Enum.TryParse<MonthEnum>(reader.ReadElementString(), out month);
                                trigger = new YearlyTrigger(short.Parse(yearlyReoccurrenceString), month, byte.Parse(dayInMonthString), timeTaskYearlyDay, gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                                break;
                            case (ScheduleModeEnum.NotFixedDayInMonth):
                                DayOfWeek weekDay;
                                Enum.TryParse<DayOfWeek>(reader.ReadElementString(), out weekDay);
                                string occurenceInMonthString = reader.ReadElementString();
                                MonthEnum monthNotFixedDay;
                                Enum.TryParse<MonthEnum>(reader.ReadElementString(), out monthNotFixedDay);
                                trigger = new YearlyTrigger(short.Parse(yearlyReoccurrenceString), byte.Parse(occurenceInMonthString), weekDay, monthNotFixedDay, timeTaskYearlyDay, gmtOffset, shiftFromExecution, dataDurationAccordingToType, dataDurationType, startTime, gmtStartOffset, isRunningNow, endTime);
                                break;
                        }
                    }
                    break;
            }
            // Closes ScheduleTriggerTypeConfigurations.
            reader.ReadEndElement();
        }
        /// <summary>
        /// supporting the immediate trigger with the XML writer hanlder
        /// </summary>
        /// <param name="reader">an xml string reader</param>
        /// <param name="trigger">the object we creaet according to the data in the xml string</param>
        private static void ParseImmediateXMLType(XmlReader reader, ref IPQSTrigger trigger)
        {
            reader.ReadStartElement(Property.ImmediateTriggerConfigurations.ToString());
            bool doRunNow;
            if (!bool.TryParse(reader.ReadElementString(Property.DoRunNow.ToString()), out doRunNow))
            {
                throw new Exception("fail to parse Do Run Now");
            }
            long runningTime;
            if (!long.TryParse(reader.ReadElementString(Property.RunningTime.ToString()), out runningTime))
            {
                throw new Exception("fail to parse RunningTime");
            }
            long dataStartTime;
            if (!long.TryParse(reader.ReadElementString(Property.DataStartTime.ToString()), out dataStartTime))
            {
                throw new Exception("fail to parse DataStartTime");
            }
            long dataEndTime;
            if (!long.TryParse(reader.ReadElementString(Property.DataEndTime.ToString()), out dataEndTime))
            {
                throw new Exception("fail to parse DataEndTime");
            }
            reader.ReadEndElement();
            // The trigger is assigned only after all four values have been parsed and the element
            // closed, so any failure throws before it is set.
            trigger = new FENROBEXImmediateTrigger(doRunNow, runningTime, dataStartTime, dataEndTime);
        }
        #endregion
    }

}
