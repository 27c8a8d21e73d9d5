/*
 * Carries one log entry as a data contract for serialization: its source component, ID, time,
 * severity, message, keywords, optional binary payload and user name. Each serialized value is
 * exposed through a property marked DataMember.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FENROBEX.Logger;

namespace FENROBEX.Server.Common.Server.Log
{
    [DataContract]
    public class LogRecord
    {
        private String _ComponentPhysicalName;
        private Int32 _LogID;
        private DateTime _LogDateTime;
        private LogType _Severity;
        private String _LogMessage;
        private byte[] _AdditionalData;
        private List<String> _Keywords;
        private Int32 _UserID;
        private String _UserName;

        [DataMember]
        public String ComponentPhysicalName
        {
            get { return _ComponentPhysicalName; }
            set { _ComponentPhysicalName = value; }
        }

        [DataMember]
        public Int32 LogID
        {
            get { return _LogID; }
            set { _LogID = value; }
        }

        [DataMember]
        public DateTime LogDateTime
        {
            get { return _LogDateTime; }
            set { _LogDateTime = value; }
        }

        [DataMember]
        public String LogMessage
        {
            get { return _LogMessage; }
            set { _LogMessage = value; }
        }

        [DataMember]
        public LogType Severity
        {
            get { return _Severity; }
            set { _Severity = value; }
        }

        /// <summary>
        /// The setter is private, so callers fill Keywords by adding to the list; the serializer
        /// can still assign it during deserialization.
        /// </summary>
        [DataMember]
        public List<string> Keywords
        {
            get { return _Keywords; }
            private set { _Keywords = value; }
        }

        [DataMember]
        public byte[] AdditionalData
        {
            get { return _AdditionalData; }
            set { _AdditionalData = value; }
        }

        [DataMember]
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        /// <summary>
        /// The constructor gives Keywords an empty list and leaves AdditionalData null.
        /// DataContractSerializer does not run constructors, so deserialized records get these
        /// members only from the incoming data.
        /// </summary>
        public LogRecord()
        {
            _Keywords = new List<string>();
            _AdditionalData = null;
        }
    }
}
