/*
 * Converts task data to and from XML strings. The data covers task logs, task list status,
 * selected components and tags, notification settings, measurement parameters grouped by tag or by
 * resolution, component electrical maps, digital input messages and event-to-output links. Each
 * public Read method wraps its string in an XmlReader and walks a fixed element order, handing
 * nested parts to private readers that start on their first child element. Each Write method
 * serializes into a MemoryStream as UTF-8 or UTF-16 and decodes the bytes back into a string.
 * Readers and writers must agree on element names and order, and nested documents such as the
 * components and tags are stored as escaped text and parsed again. GetComponentsIDs also combines
 * a tag map fetched through a request handler with the directly selected components to produce a
 * set of component IDs.
 */
using FENROBEX.CommonTask;
using ControlTaskData = FENROBEX.CommonTask.ControlTaskData;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FENROBEX.Data.Tasks
{
    /// <summary>
    /// The class holds no state; each method works only on its arguments, so a Read method and its
    /// Write counterpart are tied together only by the element names taken from Attributes and
    /// DigitalInputTaskXMLAttributes and by the order in which those elements are written and read.
    /// </summary>
    public static class TaskXMLUtility
    {
        /// <summary>
        /// Parses a TasksLog document into one TaskLogData per Task child, in document order. The
        /// content of each Task goes to the private overload of the same name, which starts on the
        /// ID element and must leave the reader on the Task end tag so that ReadEndElement here can
        /// close it.
        /// </summary>
        public static IEnumerable<TaskLogData> ReadXMLToTaskLog(string tasksLogXML)
        {
            List<TaskLogData> results = new List<TaskLogData>();

            using (XmlReader reader = XmlReader.Create(new StringReader(tasksLogXML)))
            {
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement(Attributes.TasksLog.ToString());
                    reader.MoveToContent();
                    // An empty log written by WrtiteTaskLogToXML comes out as a self-closing
                    // TasksLog, which ReadStartElement consumes whole. The closing ReadEndElement
                    // is therefore reached only when at least one Task is present.
                    if (reader.IsStartElement(Attributes.Task.ToString()))
                    {
                        while (reader.IsStartElement(Attributes.Task.ToString()))
                        {
                            reader.ReadStartElement(Attributes.Task.ToString());
                            reader.MoveToContent();
                            // The argument is an XmlReader, so this call binds to the private
                            // overload that reads one Task body, not recursively to this string
                            // overload.
                            TaskLogData currLog = ReadXMLToTaskLog(reader);
                            results.Add(currLog);
                            reader.ReadEndElement();
                            reader.MoveToContent();
                        }
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Parses a TaskList document, as written by WrtiteTaskListStatusToXML, into TaskListData
        /// items. The structure matches the log reader, but each Task holds the summary fields and
        /// at most one TaskInstance, which is the last instance.
        /// </summary>
        public static IEnumerable<TaskListData> ReadXMLToTaskListStatus(string tasksListXML)
        {
            List<TaskListData> results = new List<TaskListData>();

            using (XmlReader reader = XmlReader.Create(new StringReader(tasksListXML)))
            {
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement(Attributes.TaskList.ToString());
                    reader.MoveToContent();
                    // As with the log, an empty list is self-closing and fully consumed above, so
                    // the end tag is read only after one or more Task elements.
                    if (reader.IsStartElement(Attributes.Task.ToString()))
                    {
                        while (reader.IsStartElement(Attributes.Task.ToString()))
                        {
                            reader.ReadStartElement(Attributes.Task.ToString());
                            reader.MoveToContent();
                            TaskListData currItem = ReadXMLToTaskStatus(reader);
                            results.Add(currItem);
                            reader.ReadEndElement();
                            reader.MoveToContent();
                        }
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Parses the standalone document produced by WriteTaskComponentsAndTags. Inside log and
        /// list entries the same document is stored as escaped text, so the private readers pull it
        /// out with ReadElementString and pass it here to be parsed with a fresh reader.
        /// </summary>
        public static TaskSelectedComponentsAndTags ReadTaskComponentsAndTags(string taskComponents)
        {
            TaskSelectedComponentsAndTags result = null;

            using (XmlReader reader = XmlReader.Create(new StringReader(taskComponents)))
            {
                reader.ReadStartElement(Attributes.TaskComponentsAndTags.ToString());
                reader.MoveToContent();

                // The helper reads SelectedTags, SelectedComponents, TagsOrder and
                // SelectedTagsAndValues in that order and leaves the reader on the root end tag
                // that is closed next.
                result = GetTaskSelectedTagsAndComponents(reader);

                reader.ReadEndElement();
                reader.MoveToContent();
            }

            return result;
        }

        /// <summary>
        /// Parses the document from WriteTaskRequiredNotifications. IsPopup is mandatory and goes
        /// through bool.Parse, which accepts "True" or "False" in any letter case and throws on
        /// anything else. Emails and Phones are both optional, but when both are present they must
        /// appear in that order.
        /// </summary>
        public static TaskRequiredNotifications ReadTaskRequiredNotifications(string taskNotification)
        {
            TaskRequiredNotifications res = null;

            using (XmlReader reader = XmlReader.Create(new StringReader(taskNotification)))
            {
                reader.ReadStartElement(Attributes.TaskRequiredNotifications.ToString());
                reader.MoveToContent();

                bool isPopup = bool.Parse(reader.ReadElementString(Attributes.IsPopup.ToString()));
                reader.MoveToContent();

                List<string> emails = null;
                if (reader.IsStartElement(Attributes.Emails.ToString()))
                {
                    // The element holds one comma-separated string. For example "first,second"
                    // gives two entries. Nothing is trimmed, so "first, second" keeps the leading
                    // space in its second entry.
                    emails = new List<string>(reader.ReadElementString(Attributes.Emails.ToString()).Split(','));
                    reader.MoveToContent();
                }


                List<string> phones = null;
                if (reader.IsStartElement(Attributes.Phones.ToString()))
                {
                    phones = new List<string>(reader.ReadElementString(Attributes.Phones.ToString()).Split(','));
                    reader.MoveToContent();
                }

                // The writer omits each list element when its collection is empty. Such a list is
                // then left null here and nothing is added, so the object ends up holding only the
                // popup flag.
                res = new TaskRequiredNotifications(isPopup);

                if (emails != null)
                    res.AddEmails(emails);

                if (phones != null)
                    res.AddPhosne(phones);
            }
            return res;
        }

        /// <summary>
        /// Parses a TagsParameters document. A TagParameters child holds a tag container, that is,
        /// NumOfParameters followed by Item elements with no wrapper, and then a Parameters list of
        /// parameter codes. The container becomes the dictionary key, and Dictionary.Add throws if
        /// an equal key is added a second time.
        /// </summary>
        public static Dictionary<ConfigurationParametersAndValuesContainer, HashSet<MeasurementParameterBase>> ReadTaskTagParameters(string tagParameters)
        {
            Dictionary<ConfigurationParametersAndValuesContainer, HashSet<MeasurementParameterBase>> result = new Dictionary<ConfigurationParametersAndValuesContainer, HashSet<MeasurementParameterBase>>();

            using (XmlReader reader = XmlReader.Create(new StringReader(tagParameters)))
            {
                reader.ReadStartElement(Attributes.TagsParameters.ToString());
                reader.MoveToContent();
                while (reader.IsStartElement(Attributes.TagParameters.ToString()))
                {
                    reader.ReadStartElement(Attributes.TagParameters.ToString());
                    reader.MoveToContent();

                    ConfigurationParametersAndValuesContainer container = ReadConfigurationAndValuesContainer(reader);
                    // IsEmptyElement must be read before ReadStartElement. On a self-closing
                    // Parameters, which WriteTaskTagParameters produces for an empty set,
                    // ReadStartElement consumes the whole element and there is no end tag to read
                    // afterwards.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.ReadStartElement(Attributes.Parameters.ToString());
                    reader.MoveToContent();
                    HashSet<MeasurementParameterBase> parameters = new HashSet<MeasurementParameterBase>();
                    if (reader.IsStartElement(Attributes.Parameter.ToString()))
                    {
                        while (reader.IsStartElement(Attributes.Parameter.ToString()))
                        {
                            string code = reader.ReadElementString(Attributes.Parameter.ToString());
                            reader.MoveToContent();
                            // A single stored code can expand into several measurement parameters.
                            // All of them are added, and the set drops any that the HashSet
                            // considers equal.
                            foreach (MeasurementParameterBase parameter in MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(code))
                            {
                                parameters.Add(parameter);
                            }
                        }
                    }

                    if (!isEmpty)
                    {
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }

                    result.Add(container, parameters);
                }

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            return result;

        }

        /// <summary>
        /// Parses a Parameters document written by WriteTaskParameters into a set of measurement
        /// parameters. Each Parameter text is one code, expanded by the factory as in the tag
        /// reader.
        /// </summary>
        public static HashSet<MeasurementParameterBase> ReadTaskParameters(string parametersXML)
        {
            HashSet<MeasurementParameterBase> result = new HashSet<MeasurementParameterBase>();
            using (XmlReader reader = XmlReader.Create(new StringReader(parametersXML)))
            {
                reader.ReadStartElement(Attributes.Parameters.ToString());
                reader.MoveToContent();
                if (reader.IsStartElement(Attributes.Parameter.ToString()))
                {
                    while (reader.IsStartElement(Attributes.Parameter.ToString()))
                    {
                        string code = reader.ReadElementString(Attributes.Parameter.ToString());
                        reader.MoveToContent();
                        foreach (MeasurementParameterBase parameter in MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(code))
                        {
                            result.Add(parameter);
                        }
                    }
                }

                // This matches the writer. A null or empty set is written as a self-closing
                // Parameters, which ReadStartElement consumes entirely, so the end tag is read
                // only when parameters were found.
                if (result.Count > 0)
                {
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

            }
            return result;
        }

        /// <summary>
        /// Parses a ResolutionsAndParameters document from WriteTaskResolutionParameters. Unlike
        /// most readers here, a document whose root has another name yields an empty dictionary
        /// instead of throwing, because the root is first tested with IsStartElement.
        /// </summary>
        public static Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> ReadTaskResolutionParameters(string parametersXML)
        {
            Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> result = new Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>>();
            using (XmlReader reader = XmlReader.Create(new StringReader(parametersXML)))
            {
                // IsStartElement calls MoveToContent, which takes the reader from its initial
                // state onto the root element before the name is compared.
                if (reader.IsStartElement(Attributes.ResolutionsAndParameters.ToString()))
                {
                    reader.ReadStartElement(Attributes.ResolutionsAndParameters.ToString());
                    reader.MoveToContent();
                    if (reader.IsStartElement(Attributes.ResolutionAndParameters.ToString()))
                    {
                        while (reader.IsStartElement(Attributes.ResolutionAndParameters.ToString()))
                        {
                            reader.ReadStartElement(Attributes.ResolutionAndParameters.ToString());
                            reader.MoveToContent();
                            ResolutionTypeData resolution;
                            // Text that is not a resolution name leaves resolution at the enum's
                            // default value, because the TryParse result is ignored. result.Add
                            // below throws when a resolution occurs twice with parameters.
                            Enum.TryParse(reader.ReadElementString(Attributes.Resolution.ToString()), out resolution);
                            HashSet<MeasurementParameterBase> currResParameters = new HashSet<MeasurementParameterBase>();
                            if (reader.IsStartElement(Attributes.Parameters.ToString()))
                            {
                                // For example, the writer produces "<Parameters />" for a
                                // resolution whose set is empty. isEmptyParameters is then true
                                // and no Parameters end tag is read.
                                bool isEmptyParameters = reader.IsEmptyElement;
                                reader.ReadStartElement(Attributes.Parameters.ToString());
                                reader.MoveToContent();
                                if (reader.IsStartElement(Attributes.Parameter.ToString()))
                                {
                                    while (reader.IsStartElement(Attributes.Parameter.ToString()))
                                    {
                                        string code = reader.ReadElementString(Attributes.Parameter.ToString());
                                        reader.MoveToContent();

                                        foreach (MeasurementParameterBase parameter in MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(code))
                                        {
                                            currResParameters.Add(parameter);
                                        }
                                    }
                                }
                                // The Parameters end tag is read only when the element was not
                                // self-closing.
                                if (!isEmptyParameters)
                                {
                                    reader.ReadEndElement();
                                    reader.MoveToContent();
                                }
                            }
                            // This closes the ResolutionAndParameters element, so the loop test
                            // then sees either the next entry or the root end tag.
                            reader.ReadEndElement();
                            reader.MoveToContent();

                            // A resolution with no parameters is dropped, so an entry written with
                            // an empty set does not come back from a round trip.
                            if (currResParameters.Count > 0)
                            {
                                result.Add(resolution, currResParameters);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Parses a ComponentsElectricalMapping document. ComponentID and componentMapping
        /// alternate as direct children with no wrapper per entry, exactly as
        /// WriteComponentsElectricalMap emits them. Each mapping is XML stored as text and parsed
        /// separately by XMLSystemElectricalMappingUtils.
        /// </summary>
        public static Dictionary<Guid, SystemElectricalMappingByTime> ReadComponentsElectricalMap(string componentsElectricalMap)
        {
            Dictionary<Guid, SystemElectricalMappingByTime> result = new Dictionary<Guid, SystemElectricalMappingByTime>();
            using (XmlReader reader = XmlReader.Create(new StringReader(componentsElectricalMap)))
            {
                reader.ReadStartElement(Attributes.ComponentsElectricalMapping.ToString());
                reader.MoveToContent();
                if (reader.IsStartElement(Attributes.ComponentID.ToString()))
                {
                    while (reader.IsStartElement(Attributes.ComponentID.ToString()))
                    {
                        string compIDstr = reader.ReadElementString(Attributes.ComponentID.ToString());
                        reader.MoveToContent();
                        Guid compID;
                        // An ID that does not parse becomes Guid.Empty. A repeated ID, including a
                        // second Guid.Empty, makes result.Add throw.
                        Guid.TryParse(compIDstr, out compID);
                        string electricalMappingXml = reader.ReadElementString(Attributes.componentMapping.ToString());
                        reader.MoveToContent();
                        SystemElectricalMappingByTime electricalMapping = XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(electricalMappingXml);
                        result.Add(compID, electricalMapping);
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Parses the Items document from CreateDigitalTaskInputXML into a map from channel number
        /// to messages. Each Item must begin with Channel; MessageON, MessageOFF and Name are each
        /// optional, but those present must keep that order.
        /// </summary>
        public static Dictionary<uint, ControlTaskData.DigitalTaskMessages> ParseInput(string xml)
        {
            Dictionary<uint, ControlTaskData.DigitalTaskMessages> dictToRet = new Dictionary<uint, ControlTaskData.DigitalTaskMessages>();

            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // Read moves the reader off its initial state onto the first node. If that node is
                // an XML declaration, MoveToContent then skips to the Items root.
                // CreateDigitalTaskInputXML writes no declaration, so Read lands on Items
                // directly.
                reader.Read();
                reader.MoveToContent();
                reader.ReadStartElement(DigitalInputTaskXMLAttributes.Items.ToString());
                reader.MoveToContent();

                // The loop compares only Name. It runs while the reader is on an Item start tag;
                // after the last Item the reader sits on the Items end tag, whose name differs,
                // and the loop ends.
                while (reader.Name == DigitalInputTaskXMLAttributes.Item.ToString())
                {
                    try
                    {
                        reader.MoveToContent();
                        reader.ReadStartElement(DigitalInputTaskXMLAttributes.Item.ToString());
                        reader.MoveToContent();

                        string strNum = reader.ReadElementString(DigitalInputTaskXMLAttributes.Channel.ToString());
                        reader.MoveToContent();

                        uint illNum = 0;
                        // A channel text that is not an unsigned number leaves illNum at 0, so
                        // such an Item is stored under key 0.
                        uint.TryParse(strNum, out illNum);

                        string msgON = String.Empty;
                        if (reader.Name == DigitalInputTaskXMLAttributes.MessageON.ToString())
                        {
                            msgON = reader.ReadElementString(DigitalInputTaskXMLAttributes.MessageON.ToString());
                            reader.MoveToContent();
                        }

                        string msgOff = String.Empty;
                        if (reader.Name == DigitalInputTaskXMLAttributes.MessageOFF.ToString())
                        {
                            msgOff = reader.ReadElementString(DigitalInputTaskXMLAttributes.MessageOFF.ToString());
                        }

                        string chName = String.Empty;
                        if (reader.Name == DigitalInputTaskXMLAttributes.Name.ToString())
                        {
                            chName = reader.ReadElementString(DigitalInputTaskXMLAttributes.Name.ToString());
                        }

                        reader.MoveToContent();

                        // The indexer is used, not Add, so a repeated channel replaces the earlier
                        // entry. Two Items with Channel 3 leave only the second one in the
                        // dictionary.
                        dictToRet[illNum] = new ControlTaskData.DigitalTaskMessages(illNum, chName, msgON, msgOff);

                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                    catch (Exception ex)
                    { }
                }
            }

            return dictToRet;
        }

        /// <summary>
        /// Parses an EventsAndOutpus document into EventToOutputs items. Each EventAndOutpus body
        /// is read by ReadXMLToEventToOutputs, which leaves the reader on that element's end tag. A
        /// self-closing root from an empty list is consumed by ReadStartElement, and the root end
        /// tag is read only after one or more entries.
        /// </summary>
        public static List<EventToOutputs> ReadXMLEventToOutputs(string eventsOutputXML)
        {
            List<EventToOutputs> results = new List<EventToOutputs>();

            using (XmlReader reader = XmlReader.Create(new StringReader(eventsOutputXML)))
            {
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement(Attributes.EventsAndOutpus.ToString());
                    reader.MoveToContent();
                    if (reader.IsStartElement(Attributes.EventAndOutpus.ToString()))
                    {
                        while (reader.IsStartElement(Attributes.EventAndOutpus.ToString()))
                        {
                            reader.ReadStartElement(Attributes.EventAndOutpus.ToString());
                            reader.MoveToContent();
                            EventToOutputs currItem = ReadXMLToEventToOutputs(reader);
                            results.Add(currItem);
                            reader.ReadEndElement();
                            reader.MoveToContent();
                        }
                        reader.ReadEndElement();
                        reader.MoveToContent();
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Collects the component IDs a task covers: components reached through each selected tag
        /// by way of the device tag map, plus the directly selected components. A null tagsAndComps
        /// returns an empty set without calling either handler.
        /// </summary>
        public static HashSet<Guid> GetComponentsIDs(TaskSelectedComponentsAndTags tagsAndComps, Func<FENROBEXRequest, FENROBEXResponse> requestHandler, Func<IEnumerable<Guid>, List<ComponentMeasurementPoint>> getCompsKeysHandler)
        {
            HashSet<Guid> resList = new HashSet<Guid>();

            if (tagsAndComps != null)
            {
                // This builds a request with one record that asks for the STD_TAGS_MAP standard
                // configuration as a string. The reply's first record is expected to carry it.
                FENROBEXRequest req = new FENROBEXRequest();
                List<ConfigurationParameterBase> parameters = new List<ConfigurationParameterBase>();
                ConfigurationParameterBase param = new StandardConfiguration(Data.Configurations.Enums.StandardConfigurationEnum.STD_TAGS_MAP, Data.Configurations.Enums.FENROBEXType.STRING);
                parameters.Add(param);
                GetInstantConfigurationRecord record = new GetInstantConfigurationRecord(null, parameters);

                req.AddRecord(record);

                TagMap tagMap = null;
                FENROBEXRecordsContainer respContainer = requestHandler(req) as FENROBEXRecordsContainer;
                // An ErrorRecord as the first reply record stops the method with an exception
                // before any ID has been collected.
                if (respContainer.GetRecord(0) is ErrorRecord)
                {
                    throw new Exception("Failed to load tag map");
                }

                var confResult = respContainer.GetRecord(0) as InstantConfigurationRecord;
                ConfigurationParameterAndValue tagXmlParameterAndValue;

                // The tag map is built from the reply only when the first record is an
                // InstantConfigurationRecord holding an STD_TAGS_MAP value of string type. Any
                // other shape falls through to an empty TagMap below, and the selected tags then
                // add no components.
                if (confResult != null &&
                    confResult.Configuration != null &&
                    confResult.Configuration.TryGetValue(StandardConfigurationMapping.Instance.GetParameterBase(Data.Configurations.Enums.StandardConfigurationEnum.STD_TAGS_MAP),
                    out tagXmlParameterAndValue))
                {
                    var value = tagXmlParameterAndValue.ConfigurationValue as FENROBEXValue<string>;
                    if (value != null)
                    {
                        tagMap = new TagMap(value.Value, false);
                    }
                }

                if (tagMap == null)
                {
                    tagMap = new TagMap();
                }

                foreach (var currTag in tagsAndComps.Tags)
                {
                    IEnumerable<Guid> compsFromTag = tagMap.GetComponentsWithTags(currTag);

                    // The component IDs found for a tag go to getCompsKeysHandler, which returns
                    // measurement points. Only SelectedCompID is kept from each point, and the
                    // HashSet removes duplicates across tags and across the direct selections
                    // added after the loop.
                    List<ComponentMeasurementPoint> cmpfromTag = getCompsKeysHandler(compsFromTag);
                    foreach (var comp in cmpfromTag)
                    {
                        resList.Add(comp.SelectedCompID);
                    }
                }

                foreach (var currComp in tagsAndComps.SelectedComponents)
                {
                    resList.Add(currComp.SelectedCompID);
                }
            }
            return resList;
        }

        #region Write XML

        /// <summary>
        /// Writes the TasksLog document read by ReadXMLToTaskLog. isUTF8 chooses UTF-8 without a
        /// byte order mark or UTF-16 with one. The flag is also passed down, so the nested
        /// component documents are serialized with the same choice.
        /// </summary>
        public static string WrtiteTaskLogToXML(IEnumerable<TaskLogData> tasksLog, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            // No XML declaration is written, since WriteStartDocument is never called. Leaving the
            // using block closes the writer and flushes its buffered text into the stream before
            // the bytes are copied out below.
            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.TasksLog.ToString());
                foreach (var currLog in tasksLog)
                {
                    WriteTaskLogDataToXML(writer, currLog, isUTF8);
                }
                writer.WriteEndElement();
            }
            // MemoryStream.ToArray still works after the writer has closed the stream.
            // StreamReader decodes the copy as UTF-8 unless a byte order mark says otherwise, so
            // UTF-16 output, which begins with a mark, is decoded correctly as well.
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes the TaskList document read by ReadXMLToTaskListStatus, one Task per item, using
        /// the same encoding and byte-to-string steps as the log writer.
        /// </summary>
        public static string WrtiteTaskListStatusToXML(IEnumerable<TaskListData> tasksListStatus, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.TaskList.ToString());
                foreach (var currTask in tasksListStatus)
                {
                    WriteTaskListDataToXML(writer, currTask, isUTF8);
                }
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes the notification settings read by ReadTaskRequiredNotifications. Emails and
        /// Phones are joined with commas, and an empty collection produces no element at all, which
        /// the reader reads back as no entries. notification, Emails and Phones must be non-null,
        /// because their Count is read before anything is written.
        /// </summary>
        public static string WriteTaskRequiredNotifications(TaskRequiredNotifications notification, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            string strEmails = string.Empty;
            if (notification.Emails.Count > 0)
            {
                strEmails = string.Join(",", notification.Emails);
            }

            string strPhones = string.Empty;
            if (notification.Phones.Count > 0)
            {
                strPhones = string.Join(",", notification.Phones);
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.TaskRequiredNotifications.ToString());
                // bool.ToString yields "True" or "False", which bool.Parse accepts on the reading
                // side.
                writer.WriteElementString(Attributes.IsPopup.ToString(), notification.IsPopupNeeded.ToString());
                if (!string.IsNullOrEmpty(strEmails))
                    writer.WriteElementString(Attributes.Emails.ToString(), strEmails);
                if (!string.IsNullOrEmpty(strPhones))
                    writer.WriteElementString(Attributes.Phones.ToString(), strPhones);
                writer.WriteEndElement();

            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes the standalone TaskComponentsAndTags document. The log and list writers also call
        /// it to produce the text nested inside their entries. taskComponentsAndTags must be
        /// non-null, because the helper reads its Tags and SelectedComponents.
        /// </summary>
        public static string WriteTaskComponentsAndTags(TaskSelectedComponentsAndTags taskComponentsAndTags, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.TaskComponentsAndTags.ToString());
                WriteTaskSelectedTagsAndComponentsToXML(writer, taskComponentsAndTags);
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes a ComponentsParameters document: one ComponentParameters per dictionary entry,
        /// holding its ComponentID and a Parameters list of codes from BuidCodeFromParameter. A
        /// component with an empty set gets a self-closing Parameters.
        /// </summary>
        public static string WriteTaskComponentsParameters(Dictionary<Guid, HashSet<MeasurementParameterBase>> componentsParameters, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.ComponentsParameters.ToString());
                foreach (var comp in componentsParameters)
                {
                    writer.WriteStartElement(Attributes.ComponentParameters.ToString());
                    writer.WriteElementString(Attributes.ComponentID.ToString(), comp.Key.ToString());
                    writer.WriteStartElement(Attributes.Parameters.ToString());
                    foreach (var v in comp.Value)
                    {
                        writer.WriteElementString(Attributes.Parameter.ToString(), v.BuidCodeFromParameter());
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes the TagsParameters document. Each tag writes its container's NumOfParameters and
        /// Item elements directly inside TagParameters, followed by the Parameters codes, which is
        /// the layout ReadTaskTagParameters expects.
        /// </summary>
        public static string WriteTaskTagParameters(Dictionary<ConfigurationParametersAndValuesContainer, HashSet<MeasurementParameterBase>> tagParameters, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.TagsParameters.ToString());
                foreach (var tagItem in tagParameters)
                {
                    writer.WriteStartElement(Attributes.TagParameters.ToString());
                    ConvertParameterAndValuesContainerWithoutStatusToXML(tagItem.Key, writer);
                    writer.WriteStartElement(Attributes.Parameters.ToString());
                    foreach (var v in tagItem.Value)
                    {
                        writer.WriteElementString(Attributes.Parameter.ToString(), v.BuidCodeFromParameter());
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes a Parameters document. Null and empty sets both produce a self-closing root,
        /// which ReadTaskParameters reads back as an empty set.
        /// </summary>
        public static string WriteTaskParameters(HashSet<MeasurementParameterBase> parameters, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.Parameters.ToString());
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (var param in parameters)
                    {
                        writer.WriteElementString(Attributes.Parameter.ToString(), param.BuidCodeFromParameter());
                    }
                }
                writer.WriteEndElement();

            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes the ResolutionsAndParameters document. Each resolution is written by its enum
        /// name for Enum.TryParse on the reading side, and a null or empty dictionary produces a
        /// self-closing root that reads back as empty.
        /// </summary>
        public static string WriteTaskResolutionParameters(Dictionary<ResolutionTypeData, HashSet<MeasurementParameterBase>> parameters, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.ResolutionsAndParameters.ToString());
                if (parameters != null && parameters.Count > 0)
                {
                    foreach (var resolutions in parameters)
                    {
                        writer.WriteStartElement(Attributes.ResolutionAndParameters.ToString());
                        writer.WriteElementString(Attributes.Resolution.ToString(), resolutions.Key.ToString());
                        writer.WriteStartElement(Attributes.Parameters.ToString());
                        foreach (var param in resolutions.Value)
                        {
                            writer.WriteElementString(Attributes.Parameter.ToString(), param.BuidCodeFromParameter());
                        }
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }

            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes ComponentID and componentMapping as sibling pairs, one pair per entry. The
        /// mapping XML from XMLSystemElectricalMappingUtils is written as escaped text, so it is
        /// nested as a string rather than as child elements, and ReadComponentsElectricalMap parses
        /// it again.
        /// </summary>
        public static string WriteComponentsElectricalMap(Dictionary<Guid, SystemElectricalMappingByTime> componentsElectricalMap, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.ComponentsElectricalMapping.ToString());
                foreach (var comp in componentsElectricalMap)
                {
                    writer.WriteElementString(Attributes.ComponentID.ToString(), comp.Key.ToString());
                    string xmlElectricalMapping = XMLSystemElectricalMappingUtils.WriteToXMLString(comp.Value, true);
                    writer.WriteElementString(Attributes.componentMapping.ToString(), xmlElectricalMapping);
                }
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();

        }

        /// <summary>
        /// Writes TaskTags with one Item per tuple, using the same Item layout of Name, optional
        /// Type and Values as the tag containers inside the component documents.
        /// </summary>
        public static string WriteTaskTags(List<Tuple<ConfigurationParameterBase, List<BaseValue>>> tags, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }
            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.TaskTags.ToString());
                foreach (var currTag in tags)
                {
                    ConvertConfigurationAndValues(currTag.Item1, currTag.Item2, writer);
                }
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes the Items document for ParseInput. All four children are always written, in the
        /// order ParseInput checks for them, even though the reader treats the last three as
        /// optional.
        /// </summary>
        public static string CreateDigitalTaskInputXML(Dictionary<uint, ControlTaskData.DigitalTaskMessages> inputTask, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(DigitalInputTaskXMLAttributes.Items.ToString());
                foreach (var currItem in inputTask)
                {
                    writer.WriteStartElement(DigitalInputTaskXMLAttributes.Item.ToString());
                    writer.WriteElementString(DigitalInputTaskXMLAttributes.Channel.ToString(), currItem.Key.ToString());
                    writer.WriteElementString(DigitalInputTaskXMLAttributes.MessageON.ToString(), currItem.Value.OnMessage.ToString());
                    writer.WriteElementString(DigitalInputTaskXMLAttributes.MessageOFF.ToString(), currItem.Value.OffMessage.ToString());
                    writer.WriteElementString(DigitalInputTaskXMLAttributes.Name.ToString(), currItem.Value.ChannelName.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        /// <summary>
        /// Writes the EventsAndOutpus document. The component ID goes under a Component element and
        /// each output path under Output. An entry with no outputs gets a self-closing Outputs,
        /// which the reader detects through IsEmptyElement.
        /// </summary>
        public static string WriteEventToOutputs(List<EventToOutputs> evToOutputs, bool isUTF8)
        {
            Encoding encoding;
            MemoryStream stream = new MemoryStream();
            if (isUTF8)
            {
                encoding = new UTF8Encoding();
            }
            else
            {
                encoding = new UnicodeEncoding();
            }

            using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
            {
                writer.WriteStartElement(Attributes.EventsAndOutpus.ToString());
                foreach (var evToOutp in evToOutputs)
                {
                    writer.WriteStartElement(Attributes.EventAndOutpus.ToString());
                    writer.WriteElementString(Attributes.Component.ToString(), evToOutp.CompID.ToString());
                    writer.WriteElementString(Attributes.EventIndex.ToString(), evToOutp.EventIndex.ToString());
                    writer.WriteStartElement(Attributes.Outputs.ToString());
                    foreach (var outp in evToOutp.OutputPath)
                    {
                        writer.WriteElementString(Attributes.Output.ToString(), outp);
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return new StreamReader(new MemoryStream(stream.ToArray())).ReadToEnd();
        }

        #endregion

        #region Read XML

        /// <summary>
        /// Reads one event entry with the reader on its Component element. new Guid and long.Parse
        /// throw on malformed text instead of falling back to defaults.
        /// </summary>
        private static EventToOutputs ReadXMLToEventToOutputs(XmlReader reader)
        {
            string compIDStr = reader.ReadElementString(Attributes.Component.ToString());
            Guid compID = new Guid(compIDStr);
            reader.MoveToContent();

            long eventIndex = long.Parse(reader.ReadElementString(Attributes.EventIndex.ToString()));
            reader.MoveToContent();

            bool isEmptyOutputs = reader.IsEmptyElement;
            reader.ReadStartElement(Attributes.Outputs.ToString());
            reader.MoveToContent();
            List<string> outputs = new List<string>();
            // The outputs keep their document order. The loop stops at the first element not named
            // Output, which is normally the Outputs end tag.
            while (reader.IsStartElement(Attributes.Output.ToString()))
            {
                string output = reader.ReadElementString(Attributes.Output.ToString());
                outputs.Add(output);
                reader.MoveToContent();
            }
            // This closes the Outputs element when it was not self-closing. The caller closes EventAndOutpus.
            if (!isEmptyOutputs)
            {
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            return new EventToOutputs(compID, eventIndex, outputs);
        }

        /// <summary>
        /// Reads one Task of a log with the reader on its ID element. The fixed order is ID, Name,
        /// TriggerType, TaskComponentsAndTags and TaskAddOnCode, followed by zero or more
        /// TaskInstance elements. ReadElementString throws when the expected element is not next.
        /// </summary>
        private static TaskLogData ReadXMLToTaskLog(XmlReader reader)
        {
            string taskIDStr = reader.ReadElementString(Attributes.ID.ToString());
            Guid taskID = new Guid(taskIDStr);
            reader.MoveToContent();

            string taskName = reader.ReadElementString(Attributes.Name.ToString());
            reader.MoveToContent();

            Data.Tasks.Enums.TaskTriggerType triggerType;
            Enum.TryParse(reader.ReadElementString(Attributes.TriggerType.ToString()), out triggerType);
            reader.MoveToContent();

            // The element holds a whole document as text. ReadElementString returns it unescaped,
            // and ReadTaskComponentsAndTags parses it with a separate reader.
            TaskSelectedComponentsAndTags taskComponents = ReadTaskComponentsAndTags(reader.ReadElementString(Attributes.TaskComponentsAndTags.ToString()));
            reader.MoveToContent();

            string taskAddOn = reader.ReadElementString(Attributes.TaskAddOnCode.ToString());
            reader.MoveToContent();

            TaskLogData currLog = new TaskLogData(taskID, taskName, triggerType, taskComponents, taskAddOn);

            while (reader.IsStartElement(Attributes.TaskInstance.ToString()))
            {
                reader.ReadStartElement(Attributes.TaskInstance.ToString());
                reader.MoveToContent();
                // The task's own components are passed in, so that an instance flagged to use them
                // gets the same object rather than a separate copy.
                TaskInstanceStatus currInstaneStatus = ReadXMLToTaskInstance(reader, taskComponents);
                currLog.AddTaskInstance(currInstaneStatus);
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            return currLog;
        }

        /// <summary>
        /// Reads one TaskInstance body. Status, StatusMessage, Progress, StartTime, EndTime and the
        /// components flag are mandatory and in that order. The components, attachments, ResultID
        /// and TaskResultParameters are optional, but those present must follow in that order.
        /// </summary>
        private static TaskInstanceStatus ReadXMLToTaskInstance(XmlReader reader, TaskSelectedComponentsAndTags taskLogComponents)
        {
            Data.Tasks.Enums.TaskStatus taskSratus;
            Enum.TryParse(reader.ReadElementString(Attributes.Status.ToString()), out taskSratus);
            reader.MoveToContent();

            string taskStatusMessage = reader.ReadElementString(Attributes.StatusMessage.ToString());
            double taskProgress;
            // Progress is parsed with the invariant culture, the culture the writers use.
            double.TryParse(reader.ReadElementString(Attributes.Progress.ToString()), NumberStyles.Any, CultureInfo.InvariantCulture, out taskProgress);
            reader.MoveToContent();
            // Unlike status, progress and the flag, which fall back to defaults when unparsable,
            // malformed start and end times make long.Parse throw.
            long taskStartTime = long.Parse(reader.ReadElementString(Attributes.StartTime.ToString()));
            reader.MoveToContent();
            long taskEndTime = long.Parse(reader.ReadElementString(Attributes.EndTime.ToString()));
            reader.MoveToContent();

            bool useTaskLogGompnents;
            bool.TryParse(reader.ReadElementString(Attributes.UseTaksLogDataComopnents.ToString()), out useTaskLogGompnents);
            reader.MoveToContent();
            TaskSelectedComponentsAndTags taskSelectedComponents = taskLogComponents;
            // The components element exists only when the flag is false. The writer also omits it
            // when the components are null, and they are then read back as null.
            if (!useTaskLogGompnents)
            {
                taskSelectedComponents = null;
                if (reader.IsStartElement(Attributes.TaskComponentsAndTags.ToString()))
                {
                    taskSelectedComponents = ReadTaskComponentsAndTags(reader.ReadElementString(Attributes.TaskComponentsAndTags.ToString()));
                    reader.MoveToContent();
                }
            }

            Dictionary<string, long> attachments = ReadAttachments(reader);

            // A ResultID element whose text is not a number leaves resultID null, the same result
            // as an absent element.
            long? resultID = null;
            if (reader.IsStartElement(Attributes.ResultID.ToString()))
            {
                long currID;
                if (long.TryParse(reader.ReadElementString(Attributes.ResultID.ToString()), out currID))
                {
                    resultID = currID;
                }
                reader.MoveToContent();
            }

            // TaskList entries never contain TaskResultParameters, so the last instance read from
            // a list always gets this empty container.
            ConfigurationParameterAndValueContainer resultParameters = new ConfigurationParameterAndValueContainer();
            if (reader.IsStartElement(Attributes.TaskResultParameters.ToString()))
            {
                resultParameters = PQZxml.PQZxmlReader.ReadConfigurationAndValueContainer(reader.ReadElementString(Attributes.TaskResultParameters.ToString()), null);
            }

            return new TaskInstanceStatus(resultParameters, taskSratus, taskStatusMessage, taskProgress, taskStartTime, taskEndTime, taskSelectedComponents, attachments, resultID);

        }

        /// <summary>
        /// Reads one TaskList entry with the reader on its ID element, in the order
        /// WriteTaskListDataToXML writes the fields. Status and trigger type fall back to their
        /// enum defaults when their text is not recognized.
        /// </summary>
        private static TaskListData ReadXMLToTaskStatus(XmlReader reader)
        {
            string taskIDStr = reader.ReadElementString(Attributes.ID.ToString());
            Guid taskID = new Guid(taskIDStr);
            reader.MoveToContent();

            string taskName = reader.ReadElementString(Attributes.Name.ToString());
            reader.MoveToContent();

            Data.Tasks.Enums.TaskStatus taskSratus;
            Enum.TryParse(reader.ReadElementString(Attributes.Status.ToString()), out taskSratus);
            reader.MoveToContent();

            Data.Tasks.Enums.TaskTriggerType triggerType;
            Enum.TryParse(reader.ReadElementString(Attributes.TriggerType.ToString()), out triggerType);
            reader.MoveToContent();

            TaskSelectedComponentsAndTags taskComponents = ReadTaskComponentsAndTags(reader.ReadElementString(Attributes.TaskComponentsAndTags.ToString()));
            reader.MoveToContent();

            string taskAddOn = reader.ReadElementString(Attributes.TaskAddOnCode.ToString());
            reader.MoveToContent();

            double taskProgress;

            double.TryParse(reader.ReadElementString(Attributes.Progress.ToString()), NumberStyles.Any, CultureInfo.InvariantCulture, out taskProgress);
            reader.MoveToContent();

            bool isPopupNeeded;
            bool.TryParse(reader.ReadElementString(Attributes.IsPopupNeeded.ToString()), out isPopupNeeded);
            reader.MoveToContent();

            long? nextExecution = null;
            // The writer emits NextExecution only when a value exists, so an absent element gives
            // null. Text that does not parse still gives a value, namely 0.
            if (reader.IsStartElement(Attributes.NextExecution.ToString()))
            {
                long currNextExecution;
                long.TryParse(reader.ReadElementString(Attributes.NextExecution.ToString()), out currNextExecution);
                nextExecution = currNextExecution;
                reader.MoveToContent();
            }

            TaskInstanceStatus lastInstance = null;
            // A list entry carries at most one instance; when none was written, lastInstance stays
            // null.
            if (reader.IsStartElement(Attributes.TaskInstance.ToString()))
            {
                reader.ReadStartElement(Attributes.TaskInstance.ToString());
                reader.MoveToContent();
                lastInstance = ReadXMLToTaskInstance(reader, taskComponents);
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            return new TaskListData(taskID, taskName, taskSratus, triggerType, taskComponents, taskAddOn, taskProgress, isPopupNeeded, nextExecution, lastInstance);
        }

        /// <summary>
        /// Returns null when the Attchments element is absent. The writers omit it for null and for
        /// empty dictionaries, so an empty dictionary comes back as null. long.Parse throws on a
        /// malformed size, and Add throws on a repeated name.
        /// </summary>
        private static Dictionary<string, long> ReadAttachments(XmlReader reader)
        {
            Dictionary<string, long> attachments = null;
            if (reader.IsStartElement(Attributes.Attchments.ToString()))
            {
                attachments = new Dictionary<string, long>();
                reader.ReadStartElement(Attributes.Attchments.ToString());
                reader.MoveToContent();
                while (reader.IsStartElement(Attributes.Attchment.ToString()))
                {
                    reader.ReadStartElement(Attributes.Attchment.ToString());
                    reader.MoveToContent();

                    string attachmentName = reader.ReadElementString(Attributes.AttachmentName.ToString());
                    // ReadElementString moves to content itself before checking the name, so no
                    // explicit MoveToContent is needed between the name and the size.
                    long attachmentSize = long.Parse(reader.ReadElementString(Attributes.AttachmentSize.ToString()));
                    attachments.Add(attachmentName, attachmentSize);
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            return attachments;
        }

        /// <summary>
        /// Reads the body of a TaskComponentsAndTags document, starting on SelectedTags. It returns
        /// the tag containers, the component measurement points and an optional tag hierarchy.
        /// </summary>
        private static TaskSelectedComponentsAndTags GetTaskSelectedTagsAndComponents(XmlReader reader)
        {
            List<ConfigurationParametersAndValuesContainer> currTags = new List<ConfigurationParametersAndValuesContainer>();
            List<ComponentMeasurementPoint> currComponents = new List<ComponentMeasurementPoint>();

            reader.ReadStartElement(Attributes.SelectedTags.ToString());
            reader.MoveToContent();

            string numOfTagsStr = reader.ReadElementString(Attributes.NumOfTags.ToString());
            reader.MoveToContent();
            int numOfTags;
            // NumOfTags drives the loop below. For example, "2" reads exactly two containers, and
            // text that is not a number leaves numOfTags at 0, so no containers are read.
            int.TryParse(numOfTagsStr, out numOfTags);

            for (int tagIndex = 0; tagIndex < numOfTags; tagIndex++)
            {
                // Containers follow one another with no wrapper, and each starts with its own
                // NumOfParameters. The container reader stops at the first element not named Item,
                // which is the next NumOfParameters or the SelectedTags end tag.
                ConfigurationParametersAndValuesContainer parameters = ReadConfigurationAndValuesContainer(reader);
                currTags.Add(parameters);
            }

            // This closes SelectedTags. The following ReadStartElement moves to content itself, so
            // no MoveToContent is needed in between.
            reader.ReadEndElement();

            reader.ReadStartElement(Attributes.SelectedComponents.ToString());
            reader.MoveToContent();
            // An empty component list is written as a self-closing SelectedComponents, which
            // ReadStartElement consumes. The flag records whether an end tag remains to be read.
            // For example, zero components give "<SelectedComponents />" and the flag stays false.
            bool isElementExist = false;
            while (reader.IsStartElement(Attributes.Component.ToString()))
            {
                reader.ReadStartElement(Attributes.Component.ToString());
                reader.MoveToContent();
                isElementExist = true;
                string compIDStr = reader.ReadElementString(Attributes.ComponentID.ToString());
                Guid compID = new Guid(compIDStr);
                uint feederNum = uint.Parse(reader.ReadElementString(Attributes.ComponentFeederNum.ToString()));
                currComponents.Add(new ComponentMeasurementPoint(compID, feederNum));
                reader.MoveToContent();
                // This closes one Component after its ComponentID and ComponentFeederNum have been
                // read.
                reader.ReadEndElement();
            }
            // The end tag exists only when at least one Component was read. Otherwise the
            // self-closing element was already consumed above.
            if (isElementExist)
                reader.ReadEndElement();

            string tagsOrder = reader.ReadElementString(Attributes.TagsOrder.ToString());
            reader.MoveToContent();
            string tagsToTagsAndValuesXML = reader.ReadElementString(Attributes.SelectedTagsAndValues.ToString());
            reader.MoveToContent();
            SortedTagsAndValuesList tagsTreeHierarchy;
            // Either sentinel text gives a null hierarchy. The writer always writes both sentinels
            // together, and it writes both real values together when a hierarchy exists.
            if (tagsToTagsAndValuesXML.Equals(Attributes.SelectedTagsAndValuesIsNull.ToString()) ||
                tagsOrder.Equals(Attributes.TagsOrderIsNull.ToString()))
            {
                tagsTreeHierarchy = null;
            }
            else
            {
                tagsTreeHierarchy = new SortedTagsAndValuesList(tagsOrder, tagsToTagsAndValuesXML);
            }


            return new TaskSelectedComponentsAndTags(currTags, currComponents, tagsTreeHierarchy);
        }

        /// <summary>
        /// Reads one container: a NumOfParameters element, then Item elements until some other
        /// element appears. The count text is read past, and the loop is driven by the Item
        /// elements themselves.
        /// </summary>
        private static ConfigurationParametersAndValuesContainer ReadConfigurationAndValuesContainer(XmlReader reader)
        {
            ConfigurationParametersAndValuesContainer container = new ConfigurationParametersAndValuesContainer();
            ////////    Read Num Of Parameters    ///////
            reader.MoveToContent();
            string numOfValuesStr = reader.ReadElementString(Attributes.NumOfParameters.ToString());
            reader.MoveToContent();

            //////////   Read Parameters   //////////
            while (reader.IsStartElement(Attributes.Item.ToString()))
            {
                ConfigurationParameterBase parameter;
                List<BaseValue> values;
                ReadConfigurationAndValues(reader, out parameter, out values);
                container.AddConfigurationParametersAndValues(parameter, values);
            }
            return container;
        }

        /// <summary>
        /// Reads one Item: Name, optional Type, then a Values element holding zero or more Value
        /// children. It leaves the reader after the Item end tag, on the next content node.
        /// </summary>
        private static void ReadConfigurationAndValues(XmlReader reader,out ConfigurationParameterBase conf,out List<BaseValue> values)
        {
            reader.ReadStartElement(Attributes.Item.ToString());
            reader.MoveToContent();
            conf = ReadConfigurationNameAndType(reader);
            reader.MoveToContent();

            values =new List<BaseValue>();

            // As with the other Values reads in this class, the flag must be taken before
            // ReadStartElement, because a self-closing Values is consumed whole and has no end
            // tag.
            bool isEmptyValues = reader.IsEmptyElement;
            reader.ReadStartElement(Attributes.Values.ToString());
            reader.MoveToContent();
            while (reader.IsStartElement(Attributes.Value.ToString()))
            {
                if (reader.Name == Attributes.Value.ToString())
                {
                    // A Value holds an optional NumOfValues and an optional inner Values text. A
                    // Value written with neither is self-closing; valueString then stays empty and
                    // is still converted into a value.
                    bool isEmptyValue = reader.IsEmptyElement;
                    reader.ReadStartElement(Attributes.Value.ToString());
                    reader.MoveToContent();
                    string valueString = string.Empty;
                    if (!isEmptyValue && reader.Name == Attributes.NumOfValues.ToString())
                    {
                        // The count is read past and not used; the value is rebuilt from the inner
                        // Values text alone.
                        reader.ReadElementString(Attributes.NumOfValues.ToString());
                    }
                    if (!isEmptyValue && reader.Name == Attributes.Values.ToString())
                    {
                        valueString = reader.ReadElementString(Attributes.Values.ToString());
                        // An inner Values element with empty text is rejected here. The writer
                        // omits that element when the text would be empty, so its own output never
                        // triggers this case.
                        if (string.IsNullOrEmpty(valueString))
                        {
                            throw new Exception("Missing element 'Value' in node 'Param'");
                        }
                        reader.MoveToContent();
                    }
                    // The conversion uses the type of the parameter read from Name and Type, so
                    // the same text can give values of different types for different parameters.
                    BaseValue currVal = Configurations.Utilities.ConfigurationParametersUtils.GetConfigurationValue(conf.ParameterType, valueString);
                    values.Add(currVal);
                    if (!isEmptyValue)
                    {
                        reader.ReadEndElement();
                    }
                }
            }

            // This closes the outer Values element, unless it was self-closing, and then the Item.
            if (!isEmptyValues)
            {
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
            reader.MoveToContent();
        }

        /// <summary>
        /// Reads the parameter's Name and optional Type with the reader on Name, then resolves them
        /// to a parameter. Type is omitted for names of standard configurations, and typeStr is
        /// then passed as null.
        /// </summary>
        private static ConfigurationParameterBase ReadConfigurationNameAndType(XmlReader paramReader)
        {
            if (paramReader == null)
            {
                throw new Exception("The parameters reader is with null value.");
            }

            string typeStr = null;

            paramReader.MoveToContent();
            string nameStr = paramReader.ReadElementString(Attributes.Name.ToString());
            paramReader.MoveToContent();

            if (nameStr == null)
            {
                throw new Exception("Missing element 'Name' or 'Code' in node 'Param'");
            }

            if (paramReader.Name == Attributes.Type.ToString())
            {
                typeStr = paramReader.ReadElementString(Attributes.Type.ToString());
                paramReader.MoveToContent();
            }


            return ConfigurationParametersUtils.GetConfigurationBase(nameStr, typeStr);

        }

        #endregion

        #region Write

        /// <summary>
        /// Writes one Task of the log in the order ReadXMLToTaskLog reads it. TaskComponentsAndTags
        /// must be non-null here, because it is always serialized.
        /// </summary>
        private static void WriteTaskLogDataToXML(XmlWriter writer, TaskLogData taskLog, bool isUTF8)
        {
            writer.WriteStartElement(Attributes.Task.ToString());
            // log task meta data
            writer.WriteElementString(Attributes.ID.ToString(), taskLog.TaskID.ToString());
            writer.WriteElementString(Attributes.Name.ToString(), taskLog.TaskName);
            writer.WriteElementString(Attributes.TriggerType.ToString(), taskLog.TriggerType.ToString());
            // The components are serialized into a separate string and inserted with
            // WriteElementString, which escapes it as text. ReadXMLToTaskLog then unescapes it and
            // parses it again.
            string xmlTaskComponents = WriteTaskComponentsAndTags(taskLog.TaskComponentsAndTags, isUTF8);
            writer.WriteElementString(Attributes.TaskComponentsAndTags.ToString(), xmlTaskComponents);
            writer.WriteElementString(Attributes.TaskAddOnCode.ToString(), taskLog.TaskAddOnCode);
            // log task instances
            foreach (var currInstanceStatus in taskLog.TaskInstances)
            {
                writer.WriteStartElement(Attributes.TaskInstance.ToString());
                writer.WriteElementString(Attributes.Status.ToString(), currInstanceStatus.Status.ToString());
                writer.WriteElementString(Attributes.StatusMessage.ToString(), currInstanceStatus.StatusMessage.ToString());
                // Progress is written with the invariant culture. For example, 0.5 becomes "0.5"
                // rather than "0,5" on a machine whose culture uses a decimal comma, which matches
                // the invariant parse on the reading side.
                writer.WriteElementString(Attributes.Progress.ToString(), currInstanceStatus.Progress.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString(Attributes.StartTime.ToString(), currInstanceStatus.StartTime.ToString());
                writer.WriteElementString(Attributes.EndTime.ToString(), currInstanceStatus.EndTime.ToString());
                writer.WriteElementString(Attributes.UseTaksLogDataComopnents.ToString(), currInstanceStatus.UseTaksLogDataComopnents.ToString());
                // The components are omitted when the flag is true or when they are null. The
                // reader reads them back as null when the flag is false and they are absent.
                if (!currInstanceStatus.UseTaksLogDataComopnents && currInstanceStatus.TaskComponentsAndTags != null)
                {
                    xmlTaskComponents = WriteTaskComponentsAndTags(currInstanceStatus.TaskComponentsAndTags, isUTF8);
                    writer.WriteElementString(Attributes.TaskComponentsAndTags.ToString(), xmlTaskComponents);
                }
                if (currInstanceStatus.AttachmentsFileNameAndSize != null && currInstanceStatus.AttachmentsFileNameAndSize.Count > 0)
                {
                    WriteAttachments(writer, currInstanceStatus.AttachmentsFileNameAndSize);
                }
                if (currInstanceStatus.ResultID.HasValue)
                {
                    writer.WriteElementString(Attributes.ResultID.ToString(), currInstanceStatus.ResultID.ToString());
                }
                // Result parameters are always written for a log instance, even when there are
                // none, so log instances are always read back with a parsed container.
                string resultParameters = PQZxml.PQZxmlWriter.WriteParameterAndValueContainer(currInstanceStatus.ResultParameters, true, false, null);
                writer.WriteElementString(Attributes.TaskResultParameters.ToString(), resultParameters);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

        }

        /// <summary>
        /// Writes one TaskList entry in the order ReadXMLToTaskStatus reads it. The last instance
        /// is written like a log instance, except that no TaskResultParameters element is written.
        /// </summary>
        private static void WriteTaskListDataToXML(XmlWriter writer, TaskListData taskListData, bool isUTF8)
        {
            writer.WriteStartElement(Attributes.Task.ToString());

            // write task meta data
            writer.WriteElementString(Attributes.ID.ToString(), taskListData.TaskID.ToString());
            writer.WriteElementString(Attributes.Name.ToString(), taskListData.TaskName);
            writer.WriteElementString(Attributes.Status.ToString(), taskListData.TaskStatus.ToString());

            writer.WriteElementString(Attributes.TriggerType.ToString(), taskListData.TriggerType.ToString());
            string xmlTaskComponents = WriteTaskComponentsAndTags(taskListData.TaskComponentsAndTags, isUTF8);
            writer.WriteElementString(Attributes.TaskComponentsAndTags.ToString(), xmlTaskComponents);

            writer.WriteElementString(Attributes.TaskAddOnCode.ToString(), taskListData.TaskAddOnCode);
            writer.WriteElementString(Attributes.Progress.ToString(), taskListData.Progress.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString(Attributes.IsPopupNeeded.ToString(), taskListData.IsPopupNeeded.ToString());
            // The nullable time is written only when it has a value, so the reader can tell
            // absence from a stored 0.
            if (taskListData.NextExecutionTime != null)
            {
                writer.WriteElementString(Attributes.NextExecution.ToString(), taskListData.NextExecutionTime.ToString());
            }

            // write task lastInstace

            if (taskListData.LastInstance != null)
            {
                TaskInstanceStatus inst = taskListData.LastInstance;
                writer.WriteStartElement(Attributes.TaskInstance.ToString());
                writer.WriteElementString(Attributes.Status.ToString(), inst.Status.ToString());
                writer.WriteElementString(Attributes.StatusMessage.ToString(), inst.StatusMessage.ToString());
                writer.WriteElementString(Attributes.Progress.ToString(), inst.Progress.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString(Attributes.StartTime.ToString(), inst.StartTime.ToString());
                writer.WriteElementString(Attributes.EndTime.ToString(), inst.EndTime.ToString());
                writer.WriteElementString(Attributes.UseTaksLogDataComopnents.ToString(), inst.UseTaksLogDataComopnents.ToString());
                if (!inst.UseTaksLogDataComopnents && inst.TaskComponentsAndTags != null)
                {
                    xmlTaskComponents = WriteTaskComponentsAndTags(inst.TaskComponentsAndTags, isUTF8);
                    writer.WriteElementString(Attributes.TaskComponentsAndTags.ToString(), xmlTaskComponents);
                }
                if (inst.AttachmentsFileNameAndSize != null && inst.AttachmentsFileNameAndSize.Count > 0)
                {
                    WriteAttachments(writer, inst.AttachmentsFileNameAndSize);
                }
                if (inst.ResultID.HasValue)
                {
                    writer.WriteElementString(Attributes.ResultID.ToString(), inst.ResultID.ToString());
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();

        }

        /// <summary>
        /// Writes the body read by GetTaskSelectedTagsAndComponents: SelectedTags with NumOfTags
        /// and the containers, then SelectedComponents, TagsOrder and SelectedTagsAndValues.
        /// </summary>
        private static void WriteTaskSelectedTagsAndComponentsToXML(XmlWriter writer, TaskSelectedComponentsAndTags tags)
        {
            writer.WriteStartElement(Attributes.SelectedTags.ToString());

            // The reader loops exactly this many times, so this count must equal the number of
            // containers written below.
            writer.WriteElementString(Attributes.NumOfTags.ToString(), tags.Tags.Count.ToString());

            foreach (var tag in tags.Tags)
            {
                ConvertParameterAndValuesContainerWithoutStatusToXML(tag, writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement(Attributes.SelectedComponents.ToString());
            foreach (var comp in tags.SelectedComponents)
            {
                writer.WriteStartElement(Attributes.Component.ToString());
                writer.WriteElementString(Attributes.ComponentID.ToString(), comp.SelectedCompID.ToString());
                writer.WriteElementString(Attributes.ComponentFeederNum.ToString(), comp.FeederID.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // When there is no hierarchy, the names of the two sentinel enum members are written
            // in place of both values, and the reader maps them back to null.
            if (tags.TagsTreeHierarchy != null)
            {
                writer.WriteElementString(Attributes.TagsOrder.ToString(), tags.TagsTreeHierarchy.WriteSelectedTagsOrderToXML(false));
                writer.WriteElementString(Attributes.SelectedTagsAndValues.ToString(), tags.TagsTreeHierarchy.WriteSelectedTagsAndValuesToXML());
            }
            else
            {
                writer.WriteElementString(Attributes.TagsOrder.ToString(), Attributes.TagsOrderIsNull.ToString());
                writer.WriteElementString(Attributes.SelectedTagsAndValues.ToString(), Attributes.SelectedTagsAndValuesIsNull.ToString());
            }

        }

        /// <summary>
        /// Writes a container body with no wrapping element: NumOfParameters, then one Item per
        /// parameter. The caller supplies the enclosing element, such as SelectedTags or
        /// TagParameters.
        /// </summary>
        private static void ConvertParameterAndValuesContainerWithoutStatusToXML(ConfigurationParametersAndValuesContainer container, XmlWriter writer)
        {
            writer.WriteElementString(Attributes.NumOfParameters.ToString(), container.Count.ToString());
            foreach (var parameter in container.GetConfigurationParameters())
            {
                IEnumerable<BaseValue> values = container.GetConfigurationParameterValues(parameter);
                ConvertConfigurationAndValues(parameter, values, writer);
            }
        }

        private static void ConvertConfigurationAndValues(ConfigurationParameterBase config, IEnumerable<BaseValue> values, XmlWriter writer)
        {
            writer.WriteStartElement(Attributes.Item.ToString());
            ConvertParameterNameAndTypeToXml(config, writer);
            ConvertParameterValuesToXml(values, writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes Values with one Value per item. NumOfValues is written only when it is nonzero
        /// and the text only when it is non-empty, so a value with neither becomes "&lt;Value
        /// /&gt;".
        /// </summary>
        private static void ConvertParameterValuesToXml(IEnumerable<BaseValue> values, XmlWriter writer)
        {
            writer.WriteStartElement(Attributes.Values.ToString());
            foreach (var value in values)
            {
                writer.WriteStartElement(Attributes.Value.ToString());

                int numOfValues = value.GetNumOfValues();
                if (numOfValues != 0)
                {
                    writer.WriteElementString(Attributes.NumOfValues.ToString(), numOfValues.ToString());
                }

                string valueStr = value.ToString();
                if (!string.IsNullOrEmpty(valueStr))
                {
                    writer.WriteElementString(Attributes.Values.ToString(), valueStr);
                }

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the name of a ConfigurationParameterBase, and its type when it is not a standard configuration, to XML.
        /// </summary>
        /// <param name="currParameter">The current parameters.</param>
        /// <param name="writer">The XML writer.</param>
        private static void ConvertParameterNameAndTypeToXml(ConfigurationParameterBase currParameter, XmlWriter writer)
        {
            // The parameter's ToString text is its stored name, and the reader passes it to
            // GetConfigurationBase to rebuild the parameter.
            string nameStr = currParameter.ToString();

            writer.WriteElementString(Attributes.Name.ToString(), nameStr);



            Configurations.Enums.StandardConfigurationEnum parameterType;
            if (!Enum.TryParse(currParameter.ToString(), out parameterType))
            {
                writer.WriteElementString(Attributes.Type.ToString(), currParameter.ParameterType.ToString());

            }
        }

        /// <summary>
        /// Writes Attchments with one Attchment per entry, name before size, the order
        /// ReadAttachments reads. The callers skip this method for null or empty dictionaries.
        /// </summary>
        private static void WriteAttachments(XmlWriter writer, Dictionary<string, long> attachments)
        {
            writer.WriteStartElement(Attributes.Attchments.ToString());
            foreach (var atch in attachments)
            {
                writer.WriteStartElement(Attributes.Attchment.ToString());
                writer.WriteElementString(Attributes.AttachmentName.ToString(), atch.Key);
                writer.WriteElementString(Attributes.AttachmentSize.ToString(), atch.Value.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #endregion
    }
}
