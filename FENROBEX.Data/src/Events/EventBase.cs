/*
 * Holds the fields shared by every event (system and device index, object identifier, start and
 * end time, duration, class, severity, status and free text) and converts lists of configuration
 * parameters with their values to and from XML. Writing starts at
 * ConvertConfiugrationParameterAndValueContainerWithStatusToXML, which emits a count and then one
 * Item element per entry by calling ConvertParameterNameAndTypeToXml, optionally
 * WriteParametersDetailsToXML, and then WriteConfigurationValueWithStatus. Reading goes through
 * ReadConfigurationAndValueContainer, which loops over Item elements and hands each to
 * ReadConfigurationAndValue. That method reads name and type, an optional timestamp, optional
 * details, status and values in that fixed sequence. Each step only looks at the reader's current
 * element name, so the element order the writer uses is the order the reader needs.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;





using TelroLor;





namespace FENROBEX.Data.Events
{
    /// <summary>
    /// Base for concrete event types, which must implement TryConvertMessageToConfigurations; the
    /// fields are protected, so subclasses can change values that have no public setter.
    /// </summary>
    public abstract class EventBase
    {
        /// <summary>
        /// Sets both indexes explicitly and always starts the event unmasked.
        /// </summary>
        public EventBase(EventSourceEnum eventSource, Guid objectID, long SystemIndex, long deviceIndex,
            PQZDateTime startTime, PQZDateTime endTime, PQZTimeSpan duration,
            EventClass eventCls, byte severity, string generatedBy, string note, string attachments, EventStatusEnum status)
        {
            this._systemIndex = SystemIndex;
            this._deviceIndex = deviceIndex;
            this._objectID = objectID;
            this._class = eventCls;
            this._startTime = startTime;
            this._endTime = endTime;
            this._duration = duration;
            this._severity = severity;
            this._status = status;
            this._attachments = attachments;
            this._generatedBy = generatedBy;
            this._note = note;
            IsMask = false;
            _eventSource = eventSource;
        }

        /// <summary>
        /// The id argument becomes SystemIndex, the device index defaults to 0 when omitted, and
        /// the mask flag is taken from the caller rather than forced to false.
        /// </summary>
        public EventBase(EventSourceEnum eventSource, long id, Guid objectID,
            EventClass eventCls, PQZDateTime startTime, PQZDateTime endTime,
            PQZTimeSpan duration, byte severity, string generatedBy, string note, string attschments,
            EventStatusEnum status, bool isMasked, long deviceID = 0)
        {
            this._systemIndex = id;
            this._deviceIndex = deviceID;
            this._objectID = objectID;
            this._class = eventCls;
            this._startTime = startTime;
            this._endTime = endTime;
            this._duration = duration;
            this._severity = severity;
            this._status = status;
            this._attachments = attschments;
            this._generatedBy = generatedBy;
            this._note = note;
            IsMask = isMasked;
            _eventSource = eventSource;
        }

        /// <summary>
        /// Both indexes start at 0 and the event starts unmasked; the public SystemIndex and
        /// DeviceIndex setters can assign the indexes later.
        /// </summary>
        public EventBase(EventSourceEnum eventSource, Guid objectID, EventClass eventCls, PQZDateTime startTime, PQZDateTime endTime,
            PQZTimeSpan duration, byte severity, string generatedBy, string note, string attschments, EventStatusEnum status)
        {
            this._systemIndex = 0;
            this._deviceIndex = 0;
            this._class = eventCls;
            this._objectID = objectID;
            this._startTime = startTime;
            this._endTime = endTime;
            this._duration = duration;
            this._severity = severity;
            this._status = status;
            this._attachments = attschments;
            this._generatedBy = generatedBy;
            this._note = note;
            IsMask = false;
            _eventSource = eventSource;
        }

        public long SystemIndex
        {
            get { return this._systemIndex; }
            set { this._systemIndex = value; }
        }

        public long DeviceIndex
        {
            get { return this._deviceIndex; }
            set { this._deviceIndex = value; }
        }

        public Guid ObjectID
        {
            get { return this._objectID; }
            set { this._objectID = value; }
        }

        public PQZDateTime StartTime
        {
            get { return this._startTime; }
            set { _startTime = value; }
        }

        public PQZDateTime EndTime
        {
            get { return this._endTime; }
            set { this._endTime = value; }
        }

        /// <summary>
        /// Declared nullable, but the backing field is a plain enum, so this property never returns
        /// null.
        /// </summary>
        public EventSourceEnum? EventSource
        {
            get { return _eventSource; }
        }

        /// <summary>
        /// Duration, Class and Severity have no setters, so outside code cannot change them after
        /// construction.
        /// </summary>
        public PQZTimeSpan Duration
        {
            get { return this._duration; }
        }

        public EventClass Class
        {
            get { return this._class; }
        }

        public byte Severity
        {
            get { return this._severity; }
        }

        public EventStatusEnum Status
        {
            get { return this._status; }
            set { this._status = value; }
        }

        public string Attachments
        {
            get { return this._attachments; }
            set { this._attachments = value; }

        }

        public string GeneratedBy
        {
            get { return _generatedBy; }
            set { this._generatedBy = value; }
        }

        public string Note
        {
            get { return this._note; }
            set { this._note = value; }
        }

        /// <summary>
        /// Starts as true through its field initializer; no constructor changes it.
        /// </summary>
        public bool StoreEventToDB
        {
            get { return this._writeEventToDB; }
            set { this._writeEventToDB = value; }
        }

        /// <summary>
        /// Starts as true through its field initializer; no constructor changes it.
        /// </summary>
        public bool WriteAdditionalData
        {
            get { return this._writeAdditionalData; }
            set { this._writeAdditionalData = value; }
        }


        /// <summary>
        /// Returns null when GeneratedBy is null or empty; otherwise returns true when the text
        /// contains the name of GeneratedByEnum.PQServer. For example, "PQServer-1" gives true and
        /// "Device" gives false; the check is case-sensitive.
        /// </summary>
        public bool? IsGeneratedByScada
        {
            get
            {
                if (string.IsNullOrEmpty(GeneratedBy))
                    return null;

                return _generatedBy.Contains(FENROBEX_SERVER_SOURCE_NAME);
            }
        }


        protected const ulong STD_EV_SEV_BASE_DEFAULT = 55;
        protected const ulong STD_EV_SEV_T_MAX_DEFAULT = 100;
        protected const ulong STD_EV_SEV_D_MAX_DEFAULT = 100;
        protected const float STD_EV_SEV_TF_DEFAULT = 0.1f;
        protected const float STD_EV_SEV_DF_DEFAULT = 1.0f;


        protected long _systemIndex;
        protected long _deviceIndex;
        protected Guid _objectID;
        protected EventStatusEnum _status;
        protected PQZDateTime _startTime;
        protected PQZDateTime _endTime;
        protected PQZTimeSpan _duration;
        protected EventClass _class;
        protected byte _severity;
        protected bool _filterEvent;
        protected string _generatedBy;
        protected string _note;
        protected string _attachments;
        protected EventSourceEnum _eventSource;
        /// <summary>
        /// An instance field holding the enum member's name as text, which IsGeneratedByScada
        /// searches for inside GeneratedBy.
        /// </summary>
        public readonly string FENROBEX_SERVER_SOURCE_NAME = GeneratedByEnum.PQServer.ToString();

        protected bool _writeEventToDB = true;
        protected bool _writeAdditionalData = true;

        /// <summary>
        /// Set by the constructors: false in two of them, and taken from the isMasked argument in
        /// the other.
        /// </summary>
        public bool IsMask { get; set; }

        /// <summary>
        /// No constructor assigns this set, so it stays null until a caller sets it.
        /// </summary>
        public HashSet<long> SystemIndexSet { get; set; }

        /// <summary>
        /// Two events are equal only when their runtime types match exactly and their indexes,
        /// object identifier, start and end time, duration and severity all agree. Class, status,
        /// note, attachments, source and mask flag are not compared, so events that differ only in
        /// those fields count as equal in list searches.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;
            EventBase eventMask = obj as EventBase;
            if (eventMask == null)
                return false;

            if (!this.SystemIndex.Equals(eventMask.SystemIndex))
                return false;

            if (!this.DeviceIndex.Equals(eventMask.DeviceIndex))
                return false;

            if (!this.ObjectID.Equals(eventMask.ObjectID))
                return false;

            if (!this.StartTime.Equals(eventMask.StartTime))
                return false;

            if (!this.EndTime.Equals(eventMask.EndTime))
                return false;

            if (!this.Duration.Equals(eventMask.Duration))
                return false;

            if (!this.Severity.Equals(eventMask.Severity))
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            return this._class.GetHashCode() ^ this._endTime.GetHashCode() ^ this._startTime.GetHashCode();
        }

        public override string ToString()
        {
            return "Class: " + this._class.ToString() + " End time: " + this._endTime.ToString() + " Start time: " + this._startTime.ToString() + " Severity: " + this._severity;
        }

        /// <summary>
        /// Each member's ToString text is used as an XML element name by both the writer and the
        /// reader methods, so renaming a member changes the element names on both sides at once.
        /// </summary>
        public enum PQZXMLAttributesEvents
        {
            Parameters,
            NumOfParameters,
            Item,
            Status,
            NumOfValues,
            Values,
            MaxValue,
            MinValue,
            Group,
            IsAdminCanEdit,
            IsDeviceParameter,
            IsValuesExtendable,
            PossibleValues,
            Range,
            Units,
            Description,
            Details,
            Timestamp,
            Type,
            Name,
            Code,
            IsTaggable,
        }


        /// <summary>
        /// Writes NumOfParameters and then one Item per entry, with no enclosing element. The
        /// string-based reader expects the caller to have wrapped these in a Parameters element.
        /// The timestamp is passed on only when writeTimeStampOfConfig is true.
        /// </summary>
        protected void ConvertConfiugrationParameterAndValueContainerWithStatusToXML(
            ConfigurationParameterAndValueContainer container, bool writeTimeStampOfConfig, XmlWriter writer, bool withDetails,
            ProtocolMapping protocolMapping = null)
        {
            writer.WriteElementString(PQZXMLAttributesEvents.NumOfParameters.ToString(), container.Count.ToString());
            for (int i = 0; i < container.Count; i++)
            {
                //start item
                writer.WriteStartElement(PQZXMLAttributesEvents.Item.ToString());

                ConfigurationParameterAndValue currParameterAndValue = container[i];
                long? confSetTs = null;
                if (writeTimeStampOfConfig)
                    confSetTs = currParameterAndValue.Timestamp;
                //Paramter
                ConvertParameterNameAndTypeToXml(currParameterAndValue.ConfigurationParameter, writer, confSetTs, false, true, protocolMapping);

                // Details are added here only when withDetails is true and the parameter object is
                // a StandardConfiguration.
                if (withDetails)
                    if (container[i].ConfigurationParameter is StandardConfiguration)
                    {
                        WriteParametersDetailsToXML(currParameterAndValue.ConfigurationParameter, writer);
                    }
                WriteConfigurationValueWithStatus(writer, currParameterAndValue);

                //end item
                writer.WriteEndElement();
            }
        }


        /// <summary>
        /// Writes the parameter's identity and, depending on the flags, its details. With a
        /// protocol mapping, the mapped code goes out as a Code element instead of a Name element;
        /// ReadConfigurationNameAndType throws on Code, so XML written with a mapping cannot be
        /// read back by this class.
        /// </summary>
        protected void ConvertParameterNameAndTypeToXml(ConfigurationParameterBase currParameter, XmlWriter writer, long? timeStamp,
            bool writeDetalisOnStandrdParameters
            , bool writeDetalisOnCustomParameters = true,
            ProtocolMapping protocolMapping = null)
        {
            var paramName = currParameter.ToString();
            StandardConfigurationEnum result;

            if (protocolMapping != null)
            {
                string paramNameToWrite = GetConfigurationCodeFromMap(protocolMapping, paramName);
                writer.WriteElementString(PQZXMLAttributesEvents.Code.ToString(), paramNameToWrite);
            }
            else
                writer.WriteElementString(PQZXMLAttributesEvents.Name.ToString(), paramName);

            bool isStandard = true;
            // A name that parses as a StandardConfigurationEnum member is treated as standard and
            // gets no Type element. Any other name is custom and has its ParameterType written,
            // which the reader then uses to build the parameter.
            if (!Enum.TryParse<StandardConfigurationEnum>(currParameter.ToString(), out result))
            {
                writer.WriteElementString(PQZXMLAttributesEvents.Type.ToString(), currParameter.ParameterType.ToString());
                isStandard = false;
            }

            // A Timestamp element is written only when a value was passed in.
            if (timeStamp.HasValue)
                if (timeStamp.HasValue)
                    writer.WriteElementString(PQZXMLAttributesEvents.Timestamp.ToString(), timeStamp.Value.ToString());

            // For a custom parameter with custom details enabled, details are written and the
            // method returns at once, so the standard-details branch below cannot write them a
            // second time.
            if (!isStandard && writeDetalisOnCustomParameters)
            {
                WriteParametersDetailsToXML(currParameter, writer);
                return;
            }


            if (writeDetalisOnStandrdParameters)
                WriteParametersDetailsToXML(currParameter, writer);

        }

        /// <summary>
        /// Writes nothing when the parameter has no Details. Inside Details, the text fields,
        /// units, range, possible values, group and min/max are written only when present, while
        /// the three boolean flags are always written. The child order must match the fixed order
        /// in which ReadParamDetails checks for them.
        /// </summary>
        protected void WriteParametersDetailsToXML(ConfigurationParameterBase CurrParameter, XmlWriter writer)
        {
            if (CurrParameter.Details == null)
                return;
            writer.WriteStartElement(PQZXMLAttributesEvents.Details.ToString());
            if (!string.IsNullOrEmpty(CurrParameter.Details.Description))
                writer.WriteElementString(PQZXMLAttributesEvents.Description.ToString(), CurrParameter.Details.Description.ToString());
            if (CurrParameter.Details.Units != null)
                writer.WriteElementString(PQZXMLAttributesEvents.Units.ToString(), CurrParameter.Details.Units.Name);
            if (CurrParameter.Details.Range != null)
                writer.WriteElementString(PQZXMLAttributesEvents.Range.ToString(), CurrParameter.Details.Range.ToString());
            if (CurrParameter.Details.Values != null)
            {
                if (CurrParameter.Details.Values.Count > 0)
                {
                    // Joins the possible values with commas and then strips the trailing comma:
                    // values 1, 2, 3 become "1,2,3," and then "1,2,3". The Count > 0 check
                    // guarantees there is a comma to remove. ReadParamDetails splits this text on
                    // ',' again.
                    string possibleValuesString = "";
                    foreach (BaseValue currBaseValue in CurrParameter.Details.Values)
                        possibleValuesString += currBaseValue.ToString() + ",";
                    possibleValuesString = possibleValuesString.Remove(possibleValuesString.Length - 1);
                    writer.WriteElementString(PQZXMLAttributesEvents.PossibleValues.ToString(), possibleValuesString);
                }
            }
            // Boolean ToString gives "True" or "False", which Convert.ToBoolean accepts on the
            // reading side.
            writer.WriteElementString(PQZXMLAttributesEvents.IsValuesExtendable.ToString(), CurrParameter.Details.IsValuesExtendable.ToString());
            writer.WriteElementString(PQZXMLAttributesEvents.IsDeviceParameter.ToString(), CurrParameter.Details.IsDeviceParameter.ToString());
            writer.WriteElementString(PQZXMLAttributesEvents.IsAdminCanEdit.ToString(), CurrParameter.Details.IsAdminCanEdit.ToString());
            if (!string.IsNullOrEmpty(CurrParameter.Details.Group))
                writer.WriteElementString(PQZXMLAttributesEvents.Group.ToString(), CurrParameter.Details.Group);
            if (CurrParameter.Details.MinValue != null)
                writer.WriteElementString(PQZXMLAttributesEvents.MinValue.ToString(), CurrParameter.Details.MinValue.ToString());
            if (CurrParameter.Details.MaxValue != null)
                writer.WriteElementString(PQZXMLAttributesEvents.MaxValue.ToString(), CurrParameter.Details.MaxValue.ToString());

            writer.WriteEndElement();


        }

        /// <summary>
        /// Status is always written. NumOfValues and Values follow only for OK or READ_ONLY with a
        /// non-null value that reports a non-zero count, and Values is also left out when its text
        /// is empty. For any other status, only the Status element appears.
        /// </summary>
        protected void WriteConfigurationValueWithStatus(XmlWriter writer, ConfigurationParameterAndValue value)
        {
            writer.WriteElementString(PQZXMLAttributesEvents.Status.ToString(), value.Status.ToString());
            if (value.Status == PQZStatus.OK || value.Status == PQZStatus.READ_ONLY)
            {
                if (value.ConfigurationValue != null)
                {
                    int numOfValues = value.ConfigurationValue.GetNumOfValues();
                    if (numOfValues != 0)
                    {
                        writer.WriteElementString(PQZXMLAttributesEvents.NumOfValues.ToString(), numOfValues.ToString());
                        string valueToWrite = value.ConfigurationValue.ToString();
                        if (!string.IsNullOrEmpty(valueToWrite))
                            writer.WriteElementString(PQZXMLAttributesEvents.Values.ToString(), valueToWrite);
                    }
                }
            }
        }




        /// <summary>
        /// Returns the code text that the mapping gives for the parameter name.
        /// </summary>
        protected string GetConfigurationCodeFromMap(ProtocolMapping protocolMapping, string paramName)
        {
            return protocolMapping.GetConfiguraionCode(paramName).ToString();
        }

        /// <summary>
        /// Parses a whole Parameters document from a string. Read and MoveToContent skip any XML
        /// declaration and whitespace to reach the root. ReadStartElement and ReadEndElement throw
        /// XmlException unless the root is Parameters and nothing but the items lies inside it.
        /// </summary>
        protected static ConfigurationParameterAndValueContainer ReadConfigurationAndValueContainer(string configurationAndValue)
        {
            using (var configurationAndValueReader = System.Xml.XmlReader.Create(new StringReader(configurationAndValue)))
            {
                configurationAndValueReader.Read();
                configurationAndValueReader.MoveToContent();
                configurationAndValueReader.ReadStartElement(PQZXMLAttributesEvents.Parameters.ToString());
                configurationAndValueReader.MoveToContent();
                ConfigurationParameterAndValueContainer container = ReadConfigurationAndValueContainer(configurationAndValueReader);
                configurationAndValueReader.ReadEndElement();
                configurationAndValueReader.MoveToContent();
                return container;
            }
        }

        /// <summary>
        /// The reader must be at NumOfParameters. Its value is read and discarded, so the item
        /// count comes only from how many Item elements follow, and a mismatched count is not
        /// detected. No Item elements give an empty container, and the loop stops at the first
        /// element that is not an Item.
        /// </summary>
        protected static ConfigurationParameterAndValueContainer ReadConfigurationAndValueContainer(XmlReader reader)
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            reader.MoveToContent();

            reader.ReadElementString(PQZXMLAttributesEvents.NumOfParameters.ToString());
            reader.MoveToContent();
            while (reader.IsStartElement(PQZXMLAttributesEvents.Item.ToString()))
            {
                reader.ReadStartElement(PQZXMLAttributesEvents.Item.ToString());
                reader.MoveToContent();

                // Called without a protocol mapping, so items that carry Code instead of Name
                // cause an exception.
                ConfigurationParameterAndValue confVal = ReadConfigurationAndValue(reader);
                container.Add(confVal);
                // Consumes the closing Item tag. Any child element that ReadConfigurationAndValue
                // left unread makes this call throw.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            return container;
        }

        /// <summary>
        /// Reads one parameter starting at its Name element. If no Status element is present,
        /// status stays OK. The protocolMapping argument is not used in this method.
        /// </summary>
        protected static ConfigurationParameterAndValue ReadConfigurationAndValue(XmlReader paramReader, ProtocolMapping protocolMapping = null)
        {
            ConfigurationParameterBase configuration = ReadConfigurationNameAndType(paramReader);
            PQZStatus status = PQZStatus.OK;
            string valueString = null;
            string statusString = null;
            string timestampString = null;
            long? timestamp = null;

            paramReader.MoveToContent();
            // The optional Timestamp must hold text that parses as a long, otherwise an exception
            // is thrown.
            if (paramReader.Name == PQZXMLAttributesEvents.Timestamp.ToString())
            {
                timestampString = paramReader.ReadElementString(PQZXMLAttributesEvents.Timestamp.ToString());
                paramReader.MoveToContent();
                if (string.IsNullOrEmpty(timestampString))
                    throw new Exception("Missing element 'Timestamp' in node 'Param'");
                long ts;
                if (!long.TryParse(timestampString, out ts))
                    throw new Exception("The Timestamp '" + timestampString + "' not a long type");
                timestamp = ts;

            }
            // Details, if present, must come after the timestamp and before Status. The
            // configuration is passed by ref, but only its Details property is replaced.
            ReadParamDetails(paramReader, ref configuration);
            paramReader.MoveToContent();
            if (paramReader.Name == PQZXMLAttributesEvents.Status.ToString())
            {
                statusString = paramReader.ReadElementString(PQZXMLAttributesEvents.Status.ToString());
                paramReader.MoveToContent();
                if (string.IsNullOrEmpty(statusString))
                    throw new Exception("Missing element 'Status' in node 'Param'");
                if (!Enum.TryParse<PQZStatus>(statusString, out status))
                    throw new Exception("The StatusValue '" + statusString + "' not supported in enum PQZStatus");
            }

            // With a Status element, values are read only for OK or READ_ONLY. For other statuses
            // the value elements are not consumed and valueString stays null.
            if (statusString != null)
            {
                if (status == PQZStatus.OK || status == PQZStatus.READ_ONLY)
                {
                    if (paramReader.Name == PQZXMLAttributesEvents.NumOfValues.ToString())
                    {
                        paramReader.ReadElementString(PQZXMLAttributesEvents.NumOfValues.ToString());
                        paramReader.MoveToContent();
                    }
                    if (paramReader.Name == PQZXMLAttributesEvents.Values.ToString())
                    {
                        valueString = paramReader.ReadElementString(PQZXMLAttributesEvents.Values.ToString());
                        paramReader.MoveToContent();
                        // An empty Values element is accepted only for STRING parameters; for
                        // every other type it throws.
                        if ((!(configuration.ParameterType == FENROBEXType.STRING) && string.IsNullOrEmpty(valueString)) || valueString == null)
                            throw new Exception("Missing element 'Value' in node 'Param'");
                    }
                    else
                        valueString = null;

                }
            }
            else
            {

                // Without a Status element, values are still read, but an empty Values element
                // throws even for STRING parameters.
                if (paramReader.Name == PQZXMLAttributesEvents.NumOfValues.ToString())
                {
                    paramReader.ReadElementString(PQZXMLAttributesEvents.NumOfValues.ToString());
                    paramReader.MoveToContent();
                }


                if (paramReader.Name == PQZXMLAttributesEvents.Values.ToString())
                {
                    valueString = paramReader.ReadElementString(PQZXMLAttributesEvents.Values.ToString());
                    if (string.IsNullOrEmpty(valueString))
                        throw new Exception("Missing element 'Value' in node 'Param'");
                    paramReader.MoveToContent();
                }
                else
                    valueString = null;
            }
            // The value text, or null when no Values element was present, is converted according
            // to the parameter type read earlier.
            BaseValue value = ConfigurationParametersUtils.GetConfigurationValue(configuration.ParameterType, valueString);

            return new ConfigurationParameterAndValue(configuration, value, status, timestamp);

        }

        /// <summary>
        /// Reads the parameter's Name and optional Type and builds the parameter object from them.
        /// A Code element always throws, because no mapping is available to turn a code back into a
        /// name.
        /// </summary>
        protected static ConfigurationParameterBase ReadConfigurationNameAndType(XmlReader paramReader)
        {
            if (paramReader == null)
                throw new Exception("The parameters reader is with null value.");
            string name = null;
            string type = null;


            paramReader.MoveToContent();
            if (paramReader.Name == PQZXMLAttributesEvents.Code.ToString())
            {
                throw new Exception("no mapping exist : parameter with code.");
            }
            else
            {
                // ReadElementString throws XmlException when the current element is not Name.
                name = paramReader.ReadElementString(PQZXMLAttributesEvents.Name.ToString());
                paramReader.MoveToContent();
            }
            if (name == null)
                throw new Exception("Missing element 'Name' or 'Code' in node 'Param'");


            // Type is optional; standard parameters are written without it, so type stays null for
            // them.
            if (paramReader.Name == PQZXMLAttributesEvents.Type.ToString())
            {
                type = paramReader.ReadElementString(PQZXMLAttributesEvents.Type.ToString());
                paramReader.MoveToContent();
            }

            return ConfigurationParametersUtils.GetConfigurationBase(name, type);
        }

        /// <summary>
        /// Reads an optional Details block and attaches it to the given parameter. Children are
        /// checked in a fixed order: IsTaggable, Description, Units, Range, PossibleValues,
        /// IsValuesExtendable, IsDeviceParameter, IsAdminCanEdit, Group, MinValue, MaxValue. A
        /// child found out of that order is left unread, and the ReadEndElement below then throws.
        /// Absent flags default to false, except IsAdminCanEdit, which defaults to true.
        /// </summary>
        protected static void ReadParamDetails(XmlReader paramReader, ref ConfigurationParameterBase configurationBase)
        {
            paramReader.MoveToContent();
            if (paramReader.Name == PQZXMLAttributesEvents.Details.ToString())
            {
                string description = null;
                UnitBase units = null;
                ConfigurationRange range = null;
                string[] possibleValues = null;
                bool isValuesExtendable = false;
                bool isDeviceParameter = false;
                bool isAdminCanEdit = true;
                string group = string.Empty;

                string minValue = string.Empty;
                string maxValue = string.Empty;
                string unitsString = string.Empty;



                paramReader.ReadStartElement(PQZXMLAttributesEvents.Details.ToString());
                paramReader.MoveToContent();
                // IsTaggable is only validated: Convert.ToBoolean throws on text other than true
                // or false, and the result is not stored anywhere.
                if (paramReader.Name == PQZXMLAttributesEvents.IsTaggable.ToString())
                {
                    string isTaggableString = paramReader.ReadElementString(PQZXMLAttributesEvents.IsTaggable.ToString());
                    try
                    {
                        Convert.ToBoolean(isTaggableString);
                    }
                    catch
                    {
                        throw;
                    }
                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.Description.ToString())
                    description = paramReader.ReadElementString(PQZXMLAttributesEvents.Description.ToString());


                paramReader.MoveToContent();
                unitsString = null;
                if (paramReader.Name == PQZXMLAttributesEvents.Units.ToString())
                {
                    unitsString = paramReader.ReadElementString(PQZXMLAttributesEvents.Units.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(unitsString))
                        throw new Exception("missing value of 'Units'");
                    //test if standatd units
                    UnitsEnum standardUnit;
                    // Text that names a UnitsEnum member becomes a standard unit; any other
                    // non-empty text becomes a custom unit carrying that text.
                    if (Enum.TryParse<UnitsEnum>(unitsString, out standardUnit))
                        //Standard Units
                        units = new StandartUnits(standardUnit);
                    else
                        //Cuystom units - created at runtime
                        units = new CustomUnit(unitsString);

                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.Range.ToString())
                {
                    string rangeString = paramReader.ReadElementString(PQZXMLAttributesEvents.Range.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(rangeString))
                        throw new Exception("missing Range value");
                    range = new ConfigurationRange(rangeString);


                }
                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.PossibleValues.ToString())
                {
                    string possibleValuesString = paramReader.ReadElementString(PQZXMLAttributesEvents.PossibleValues.ToString());
                    if (string.IsNullOrEmpty(possibleValuesString))
                        throw new Exception("missing value of 'Values'");
                    // Splits on commas, the reverse of the join in WriteParametersDetailsToXML;
                    // "1,2,3" yields three entries.
                    possibleValues = possibleValuesString.Split(new char[] { ',' });
                }

                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.IsValuesExtendable.ToString())
                {
                    string isValuesExtandableString = paramReader.ReadElementString(PQZXMLAttributesEvents.IsValuesExtendable.ToString());
                    if (string.IsNullOrEmpty(isValuesExtandableString))
                        throw new Exception("missing value of 'IsValuesExtendable'");
                    // Convert.ToBoolean accepts "True" or "False" in any letter case and throws
                    // FormatException on other text.
                    isValuesExtendable = Convert.ToBoolean(isValuesExtandableString);
                }

                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.IsDeviceParameter.ToString())
                {
                    string canFetchFromDeviceString = paramReader.ReadElementString(PQZXMLAttributesEvents.IsDeviceParameter.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(canFetchFromDeviceString))
                        throw new Exception("missing value of 'CanFetchFromDevice'");
                    isDeviceParameter = Convert.ToBoolean(canFetchFromDeviceString);


                }

                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.IsAdminCanEdit.ToString())
                {
                    string adminCanEditString = paramReader.ReadElementString(PQZXMLAttributesEvents.IsAdminCanEdit.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(adminCanEditString))
                        throw new Exception("missing value of 'IsAdminCanEdit'");
                    isAdminCanEdit = Convert.ToBoolean(adminCanEditString);
                }

                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.Group.ToString())
                {
                    group = paramReader.ReadElementString(PQZXMLAttributesEvents.Group.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(group))
                        throw new Exception("missing value of 'Group'");
                }

                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.MinValue.ToString())
                {
                    minValue = paramReader.ReadElementString(PQZXMLAttributesEvents.MinValue.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(minValue))
                        throw new Exception("missing value of 'MinValue'");
                }

                paramReader.MoveToContent();
                if (paramReader.Name == PQZXMLAttributesEvents.MaxValue.ToString())
                {
                    maxValue = paramReader.ReadElementString(PQZXMLAttributesEvents.MaxValue.ToString());
                    paramReader.MoveToContent();
                    if (string.IsNullOrEmpty(maxValue))
                        throw new Exception("missing value of 'MaxValue'");
                }

                // Consumes the closing Details tag, so every child inside it must have been read
                // by the checks above.
                paramReader.ReadEndElement();
                paramReader.MoveToContent();

                // Possible values and min/max are converted using the ParameterType already set by
                // ReadConfigurationNameAndType, so name and type must be read before details.
                // Empty min/max strings leave those properties unset.
                ConfigurationParameterDetails confParamDetails = new ConfigurationParameterDetails();
                if (!string.IsNullOrEmpty(description))
                    confParamDetails.Description = description;
                confParamDetails.Units = units;
                confParamDetails.Range = range;
                if (possibleValues != null)
                    confParamDetails.Values = ConfigurationParametersUtils.BuildConfigurationValues(configurationBase.ParameterType, possibleValues);
                if (!string.IsNullOrEmpty(minValue))
                    confParamDetails.MinValue = ConfigurationParametersUtils.GetConfigurationValue(configurationBase.ParameterType, minValue);
                if (!string.IsNullOrEmpty(maxValue))
                    confParamDetails.MaxValue = ConfigurationParametersUtils.GetConfigurationValue(configurationBase.ParameterType, maxValue);
                confParamDetails.IsValuesExtendable = isValuesExtendable;
                confParamDetails.IsDeviceParameter = isDeviceParameter;
                confParamDetails.IsAdminCanEdit = isAdminCanEdit;
                confParamDetails.Group = group;

                // Replaces whatever Details the parameter object had before.
                configurationBase.Details = confParamDetails;
            }

        }



        /// <summary>
        /// Orders events by SystemIndex, smallest first, and returns 0 for equal indexes. Comparing
        /// the values instead of subtracting them keeps the result correct for any two long values.
        /// A null argument throws NullReferenceException.
        /// </summary>
        private class EventIndexAscendingHelper : IComparer<EventBase>
        {
            public int Compare(EventBase x, EventBase y)
            {
                if (x.SystemIndex > y.SystemIndex)
                    return 1;
                if (x.SystemIndex < y.SystemIndex)
                    return -1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Returns a new comparer on each call, suitable for List.Sort or a sorted collection.
        /// </summary>
        public static IComparer<EventBase> EventIndexAscending()
        {
            return new EventIndexAscendingHelper();
        }

        /// <summary>
        /// Each event type decides how, or whether, its message can be turned into configuration
        /// parameters; the bool reports success.
        /// </summary>
        public abstract bool TryConvertMessageToConfigurations(out ConfigurationParameterAndValueContainer configurations);
    }
}
