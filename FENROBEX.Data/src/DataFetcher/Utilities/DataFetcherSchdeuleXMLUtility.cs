/*
 * Converts a download schedule to and from a small XML document whose root holds three children: a
 * comma-separated list of weekday names, a start time and an end time, both stored as TimeSpan
 * tick counts. XMLToDataFetcherSchdeule reads with an XmlReader and DataFetcherSchdeuleToXML
 * writes with an XmlWriter. Both use the same Attributes element names, so text written by one can
 * be read back by the other.
 */
using FENROBEX.Data.Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FENROBEX.Data.DataFetcher.Utilities
{
    public static class DataFetcherSchdeuleXMLUtility
    {
        public static DataFetcherSchdeule XMLToDataFetcherSchdeule(string DataFetcherSchdeuleXml)
        {
            DataFetcherSchdeule retDataFetcherSchdeule = null;

            // Returns null when the root element is not the schedule element; otherwise it always
            // builds a schedule, using defaults for any child that is missing or fails to parse.
            using (var reader = XmlReader.Create(new StringReader(DataFetcherSchdeuleXml)))
            {
                //move to root element
                reader.Read();
                reader.MoveToContent();

                //check if first element is the download schedule element
                if (reader.Name == Attributes.DownlloadSchedule.ToString())
                {
                    // Consumes the root start tag; MoveToContent then lands on the first child.
                    // The children are checked once each, in the order days, start, end, so a
                    // child placed before one that should precede it is never read.
                    reader.ReadStartElement(Attributes.DownlloadSchedule.ToString());
                    reader.MoveToContent();

                    HashSet<DayOfWeek> DownloadDays = new HashSet<DayOfWeek>();
                    //move to download days
                    if (reader.Name == Attributes.DownlloadScheduleDays.ToString())
                    {
                        var downlladScheduleDaysString = reader.ReadElementString(Attributes.DownlloadScheduleDays.ToString());
                        reader.MoveToContent();

                        // Each comma-separated entry is parsed on its own: entries that are not
                        // DayOfWeek names or values are dropped, and repeats collapse in the
                        // HashSet. An empty element yields an empty set.
                        var downlodeDaysList = downlladScheduleDaysString.Split(new char[] { ',' });

                        foreach (var downlodeDay in downlodeDaysList)
                        {
                            DayOfWeek dayOfWeek;
                            if (Enum.TryParse<DayOfWeek>(downlodeDay, out dayOfWeek))
                            {
                                DownloadDays.Add(dayOfWeek);
                            }
                        }

                    }

                    //move to DOwnlodescheduleStart
                    TimeSpan StartTime = TimeSpan.MinValue;

                    if (reader.Name == Attributes.DownlloadScheduleStart.ToString())
                    {
                        var downlladScheduleStratTimeString = reader.ReadElementString(Attributes.DownlloadScheduleStart.ToString());
                        reader.MoveToContent();

                        long result;

                        if (long.TryParse(downlladScheduleStratTimeString, out result))
                        {
                            // The text is a tick count, so "324000000000" gives 9 hours.
                            StartTime = new TimeSpan(result);
                        }
                    }


                    // MaxValue stays as the end under the same conditions as the start default.
                    TimeSpan EndTime = TimeSpan.MaxValue;

                    if (reader.Name == Attributes.DownlloadScheduleEnd.ToString())
                    {
                        var downlladScheduleEndTimeString = reader.ReadElementString(Attributes.DownlloadScheduleEnd.ToString());
                        reader.MoveToContent();

                        long endResult;
                        if (long.TryParse(downlladScheduleEndTimeString, out endResult))
                        {
                            EndTime = new TimeSpan(endResult);
                        }
                    }

                    retDataFetcherSchdeule = new DataFetcherSchdeule(DownloadDays,StartTime,EndTime);
                }
            }

            return retDataFetcherSchdeule;
        }


        public static string DataFetcherSchdeuleToXML(DataFetcherSchdeule datafetcherSchedule)
        {
            string retDataFetcherSchduleString = null;

            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;

                using (XmlWriter writer = XmlWriter.Create(stringWriter, settings))
                {
                    writer.WriteStartDocument();
                    //write start element
                    writer.WriteStartElement(Attributes.DownlloadSchedule.ToString());


                    //write download days
                    string downloadDays = string.Empty;
                    // Joins the days with commas, e.g. {Monday, Friday} becomes "Monday,Friday,".
                    // The step below trims the trailing comma, and an empty set leaves an empty
                    // string.
                    foreach(var downloadday in datafetcherSchedule.DownloadDays)
                    {
                        downloadDays += downloadday.ToString() + ",";
                    }

                    if (downloadDays.Length > 0)
                    {
                        downloadDays = downloadDays.Remove(downloadDays.Length - 1, 1);
                    }

                    writer.WriteElementString(Attributes.DownlloadScheduleDays.ToString(), downloadDays);

                    //write start time
                    writer.WriteElementString(Attributes.DownlloadScheduleStart.ToString(), datafetcherSchedule.StartTime.Ticks.ToString());
                    

                    //write end time
                    writer.WriteElementString(Attributes.DownlloadScheduleEnd.ToString(), datafetcherSchedule.EndTime.Ticks.ToString());
                   
                    //close root element
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }

                // Read only after the inner using block has disposed the XmlWriter, which flushes
                // everything into the StringWriter.
                retDataFetcherSchduleString = stringWriter.ToString();
            }

            return retDataFetcherSchduleString;

        }
    }
}
