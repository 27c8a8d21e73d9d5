using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;

using TelroLor;

namespace FENROBEX.Data.Events
{
    /// <summary>
    /// A class that represents a system event that happened in the FENROBEX 
    /// can be an event related to the system or to the the database and so on
    /// the parameters will be kept in the messages field.
    /// </summary>
    public class SystemEvent : EventBase
    {
        /// <summary>
        /// when we store the event we store all the configuration into the message as a xml
        /// </summary>
        private string _message;
        /// <summary>
        /// Every constructor sets this container except the first constructor's overload, which
        /// takes it as a parameter, and the second constructor, which stores the given parameters
        /// as they are, or keeps an empty container when they are null.
        /// </summary>
        private ConfigurationParameterAndValueContainer _configurationArgs;

        /// <summary>
        /// constructor that excepts all the fields
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="duration"></param>
        /// <param name="eventCode"></param>
        /// <param name="severity"></param>
        /// <param name="message"></param>
        /// <param name="deviceIndex"></param>
        /// <param name="systemIndex"></param>
        /// <param name="objectID"></param>
        /// <param name="generatedBy"></param>
        /// <param name="note"></param>
        /// <param name="attachments"></param>
        /// <param name="status"></param>
        /// <param name="configurations">if we want to store the system event we need to add all the configurations in the event </param>
        public SystemEvent(PQZDateTime startTime, PQZDateTime endTime, PQZTimeSpan duration,
                       EventClass eventCode, byte severity,
                       string message, long deviceIndex = 0, long systemIndex = 0, System.Guid objectID = default(Guid),
                       string generatedBy = "", string note = "", string attachments = "", EventStatusEnum status = EventStatusEnum.New, ConfigurationParameterAndValueContainer configurations = null)
            : base(EventSourceEnum.FENROBEX, objectID, systemIndex, deviceIndex, startTime, endTime, duration,
                       eventCode, severity, generatedBy, note, attachments, status)
        {
            // Placed after the base call, this overrides the empty value the base stored, so every
            // system event names a generator.
            if (string.IsNullOrEmpty(generatedBy))
                _generatedBy = GeneratedByEnum.PQServer.ToString();

            // A null container is replaced with an empty one so the AddConfiguration methods and
            // the Count checks can work on it.
            if(configurations!= null)
            {
                // The caller's container is kept by reference, so later additions made through
                // this event also change the caller's container.
                _configurationArgs = configurations;
            }else
            {
                _configurationArgs = new ConfigurationParameterAndValueContainer();
            }
            _message = message;
        }

        /// <summary>
        /// constructor that excepts all the fields
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="componentID"></param>
        /// <param name="eventCode"></param>
        /// <param name="startTime"></param>
        /// <param name="severity"></param>
        /// <param name="message"></param>
        /// <param name="parameters"></param>
        /// <param name="deviceID"></param>
        /// <param name="isMasked"></param>
        /// <param name="generatedBy"></param>
        /// <param name="note"></param>
        /// <param name="attachments"></param>
        /// <param name="status"></param>
        public SystemEvent(long ID, Guid componentID,
                       EventClass eventCode, PQZDateTime startTime, byte severity,
                       string message, ConfigurationParameterAndValueContainer parameters,
                       long deviceID = 0, bool isMasked = false,
                       string generatedBy = "", string note = "", string attachments = "", EventStatusEnum status = EventStatusEnum.New)
            : base(EventSourceEnum.FENROBEX, ID, componentID,
                       eventCode, startTime, new PQZDateTime(0), new PQZTimeSpan(0),
                       severity, generatedBy, note, attachments, status, isMasked, deviceID)
        {
            if (string.IsNullOrEmpty(generatedBy))
                _generatedBy = GeneratedByEnum.PQServer.ToString();

            // Overwritten below by the parameters argument when one is given, so a null argument
            // leaves this empty container in place.
            _configurationArgs = new ConfigurationParameterAndValueContainer();
           
            _message = message;
            if (parameters != null)
                _configurationArgs = parameters;
        }

        /// <summary>
        /// constructor that excepts all the fields
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="eventCode"></param>
        /// <param name="startTime"></param>
        /// <param name="severity"></param>
        /// <param name="message"></param>
        /// <param name="generatedBy"></param>  
        /// <param name="note"></param>
        /// <param name="attachments"></param>
        /// <param name="status"></param>
        public SystemEvent(Guid componentID,
                       EventClass eventCode, PQZDateTime startTime, byte severity = (byte)EventSeverity.Info, string message = "",
                       string generatedBy = "", string note = "", string attachments = "", EventStatusEnum status = EventStatusEnum.New)
            : base(EventSourceEnum.FENROBEX, componentID,
                       eventCode, startTime, new PQZDateTime(0), new PQZTimeSpan(0),
                       severity, generatedBy, note, attachments, status)
        {
            if (string.IsNullOrEmpty(generatedBy))
                _generatedBy = GeneratedByEnum.PQServer.ToString();

            _configurationArgs = new ConfigurationParameterAndValueContainer();
            _message = message;
        }

        /// <summary>
        /// constructor that excepts all the fields
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="eventCode"></param>
        /// <param name="startTime"></param>
        /// <param name="configurations"></param>
        /// <param name="severity"></param>
        /// <param name="message"></param>
        /// <param name="generatedBy"></param>
        /// <param name="note"></param>
        /// <param name="attachments"></param>
        /// <param name="status"></param>
        public SystemEvent(Guid componentID,
                       EventClass eventCode, PQZDateTime startTime, ConfigurationParameterAndValueContainer configurations, byte severity = (byte)EventSeverity.Info, string message = "",
                       string generatedBy = "", string note = "", string attachments = "", EventStatusEnum status = EventStatusEnum.New)
            : base(EventSourceEnum.FENROBEX, componentID,
                       eventCode, startTime, new PQZDateTime(0), new PQZTimeSpan(0),
                       severity, generatedBy, note, attachments, status)
        {
            if (string.IsNullOrEmpty(generatedBy))
                _generatedBy = GeneratedByEnum.PQServer.ToString();

            // Builds a new container from the argument instead of keeping the caller's one, so
            // later additions do not reach the caller.
            _configurationArgs = new ConfigurationParameterAndValueContainer(configurations);
            _message = message;
        }

        /// <summary>
        /// constructor that excepts all the fields
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="eventCode"></param>
        /// <param name="startTime"></param>
        /// <param name="messageParameters"></param>
        /// <param name="severity"></param>
        /// <param name="message"></param>
        /// <param name="generatedBy"></param>
        /// <param name="note"></param>
        /// <param name="attachments"></param>
        /// <param name="status"></param>
        public SystemEvent(Guid componentID,
                       EventClass eventCode, PQZDateTime startTime, List<string> messageParameters, byte severity = (byte)EventSeverity.Info, string message = "",
                       string generatedBy = "", string note = "", string attachments = "", EventStatusEnum status = EventStatusEnum.New)
            : base(EventSourceEnum.FENROBEX, componentID,
                       eventCode, startTime, new PQZDateTime(0), new PQZTimeSpan(0),
                       severity, generatedBy, note, attachments, status)
        {
            if (string.IsNullOrEmpty(generatedBy))
                _generatedBy = GeneratedByEnum.PQServer.ToString();

            _configurationArgs = new ConfigurationParameterAndValueContainer();
            // A null or empty list adds no details entry, and later serialisation then returns an
            // empty string.
            if (messageParameters != null && messageParameters.Count > 0)
            {
                ListValuesContainer<string> messageParams = new ListValuesContainer<string>();
                foreach (string param in messageParameters)
                    messageParams.Add(param);

                // All message parameters are stored together as one string-list value under the
                // event-details parameters key.
                FENROBEXValue<ListValuesContainer<string>> messageParametersValue = new FENROBEXValue<ListValuesContainer<string>>(messageParams, FENROBEXType.VSTRING);
                _configurationArgs.Add(StandardConfigurationEnum.STD_EVENTS_DETAILS_PARAMETERS, messageParametersValue);
            }

            _message = message;
        }

        #region public methods

        /// <summary>
        /// Sets the resource key of the event's text; it is kept as the event message.
        /// </summary>
        public void SetTemplateKeyAndCaption(string templateKey)
        {
            _message = templateKey;
        }

        /// <summary>
        /// add a configuration after the event was created
        /// </summary>
        /// <param name="configuration"></param>
        public void AddConfiguration(ConfigurationParameterAndValue configuration)
        {
            _configurationArgs.Add(configuration.ConfigurationParameter, configuration.ConfigurationValue);
        }

        /// <summary>
        /// add a configuration after the event was created
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="value"></param>
        public void AddConfiguration(ConfigurationParameterBase configuration, BaseValue value)
        {
            _configurationArgs.Add(configuration, value);
        }

        /// <summary>
        /// add a list of configuration in to the exist list
        /// </summary>
        /// <param name="configurations"></param>
        public void AddConfiguration(List<ConfigurationParameterAndValue> configurations)
        {
            foreach (ConfigurationParameterAndValue c in configurations)
            {
                _configurationArgs.Add(c.ConfigurationParameter, c.ConfigurationValue);
            }
        }

        /// <summary>
        /// add a container of configuration into the exist list
        /// </summary>
        /// <param name="configurations"></param>
        public void AddConfiguration(ConfigurationParameterAndValueContainer configurations)
        {
            _configurationArgs.AddRange(configurations);
        }

        /// <summary>
        /// checks if an event equals another one
        /// we are not checking the configurations because some are creted on the fly like ID , 
        /// and DateTimeStamp in this case we will get a mistake in the hashkey calculation
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            bool flag = false;

            SystemEvent tempObj = obj as SystemEvent;
            if (tempObj == null)
                return false;

            // Configurations are left out of equality on purpose, because some of them, such as
            // IDs and timestamps, are generated on the fly and would make equal events compare
            // unequal.
            if (base.Equals(obj))
            {
                // Throws if this event's message is null; an empty message is compared like any
                // other value.
                if (_message.Equals(tempObj._message))
                    flag = true;
            }

            return flag;
        }

        /// <summary>
        /// build the hashkey 
        /// we are not calculating the hash from the configurations because some are creted on the fly like ID , 
        /// and DateTimeStamp in the end we will get a mistake in the hashkey calculations
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals and therefore also leaves out configurations; it
            // throws when the message is null.
            return base.GetHashCode() + _message.GetHashCode();
        }
        
        #endregion
    
        /// <summary>
        /// writing the configurations into the MESSAGE field as xml
        /// </summary>
        /// <param name="isUTF8"></param>
        /// <returns></returns>
        public string ConvertConfigurationsToString(bool isUTF8)
        {
            // With no configurations this returns an empty string instead of an empty Parameters
            // element.
            if (_configurationArgs.Count == 0)
                return string.Empty;

            Encoding enc;
            MemoryStream mstr = new MemoryStream();
            if (isUTF8)
                enc = new UTF8Encoding();
            else
                enc = new UnicodeEncoding();

            // Disposing the writer flushes it and closes the memory stream, which is why the
            // buffer is read through ToArray afterwards.
            using (XmlTextWriter writer = new XmlTextWriter(mstr, enc))
            {
                writer.WriteStartElement(PQZXMLAttributesEvents.Parameters.ToString());
                ConvertConfiugrationParameterAndValueContainerWithStatusToXML(_configurationArgs, false, writer, false, null);
                writer.WriteEndElement();
            }

            // StreamReader detects the byte order mark that both encodings write, so the text
            // decodes correctly whether UTF-8 or UTF-16 was chosen.
            return new StreamReader(new MemoryStream(mstr.ToArray())).ReadToEnd();
        }

        public override bool TryConvertMessageToConfigurations(out ConfigurationParameterAndValueContainer configurations)
        {
            // Configurations that are already in memory take priority over whatever the message
            // text holds.
            if(_configurationArgs!=null && _configurationArgs.Count>0)
            {
                configurations = _configurationArgs;
                return true;
            }
            configurations = null;
            
            // Only a message that begins with the exact "<Parameters>" tag is parsed; a tag with
            // attributes or leading whitespace is rejected.
            if(string.IsNullOrEmpty(_message) || !_message.StartsWith("<Parameters>"))
                return false;
            
            try
            {
                configurations =  ReadConfigurationAndValueContainer(_message);
                return true;
            }catch
            {
                return false;
            }
        }
        public ConfigurationParameterAndValueContainer ConfigurationArgs
        {
            get { return _configurationArgs; }
            // The setter allows null to be assigned, which makes later Count checks and additions
            // throw.
            set { _configurationArgs = value; }
        }
        /// <summary>
        /// the message of the event
        /// </summary>
        public string Message
        {
            get { return _message; }
        }
    }
}
