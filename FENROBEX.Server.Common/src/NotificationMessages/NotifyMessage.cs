using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.Jobs;

namespace FENROBEX.Server.Common.NotificationMessages
{
    /// <summary>
    /// A notification (email, popup or SMS) sent to the notification server through its data
    /// contract. The Job and Event members carry no DataMember and are used only locally to format
    /// text.
    /// </summary>
    [DataContract]
    public class NotifyMessage
    {
        #region Ctor
        public NotifyMessage()
        {
            // A new message starts as ToProcess, Normal importance, Email, with empty attachment
            // and recipient lists.
            _Status = NotificationStatus.ToProcess;
            _Importance = ImportanceLevel.Normal;
            _MessageType = MessageType.Email;
            _Attachments = new List<Attachment>();
            _Recipients = new List<Recipient>();
            // Only ServerPhysicalName starts as an empty string. PhysicalName, Subject, Body and
            // From stay null, and Components and ComponentsVirtualName stay null until they are
            // assigned.
            _ServerPhysicalName = "";

        }
        #endregion

        #region Private Properties
        private string _ServerPhysicalName;
        private int _NotifyMessageID;
        private string _PhysicalName;
        private MessageType _MessageType;
        private string _Subject;
        private string _Body;
        private List<Attachment> _Attachments;
        private List<Recipient> _Recipients;
        private string _From;
        private NotificationStatus _Status;
        private ImportanceLevel _Importance;
        private DateTime _InsertDateTime;
        private List<string> _Components;
        private List<string> _ComponentsVirtualName;

            // These fields will only be used to evaluate and format Notifiy messages
        private string _JobName;
        private string _JobDescription;
        private int _JobInstanceID;
        private EventBase _Event;
        private JobResult _Result;

        #endregion

        #region Public enums
        /// <summary>
        /// Enum members travel by name over the data contract, so renaming a member breaks existing
        /// peers.
        /// </summary>
        [DataContract]
        public enum MessageType
        {
            [EnumMember]
            Email = 0,
            [EnumMember]
            Popup = 1,
            [EnumMember]
            SMS = 2,
            // Names the server and other parts use.
            SMTPMail = 3,
            SNMP = 4,
            HTML = 5,
            REAL_TIME = 6,
            ALARM = 7,
            INFO = 8,
            WARNING = 9,
            Active = 10
        }

        /// <summary>
        /// The numeric values rise with importance, so comparisons such as Importance &gt;= High
        /// follow the order shown.
        /// </summary>
        [DataContract]
        public enum ImportanceLevel
        {
            [EnumMember]
            Undefined = 0,
            [EnumMember]
            Low = 10,
            [EnumMember]
            Normal = 20,
            [EnumMember]
            High = 30
        }

        /// <summary>
        /// Enum members travel by name. Adding or renaming a status must be matched on every peer.
        /// </summary>
        [DataContract]
        public enum NotificationStatus
        {
            [EnumMember]
            ToProcess = 0,
            [EnumMember]
            Processed = 1,
            [EnumMember]
            Sent = 2,
            [EnumMember]
            Error = 3,
            [EnumMember]
            Disabled = 4,
            // Names the server and other parts use.
            UnProcessed = 5
        }
        #endregion

        #region Public Properties
        [DataMember]
        public string ServerPhysicalName
        {
            get
            {
                return _ServerPhysicalName;
            }
            set
            {
                _ServerPhysicalName = value;
            }
        }

        [DataMember]
        public string PhysicalName
        {
            get
            {
                return _PhysicalName;
            }
            set
            {
                _PhysicalName = value;
            }
        }
        
        [DataMember]
        public int NotifyMessageID
        {
            get
            {
                return _NotifyMessageID;
            }
            set
            {
                _NotifyMessageID = value;
            }
        }

        [DataMember]
        public MessageType MsgType
        {
            get
            {
                return _MessageType;
            }
            set
            {
                _MessageType = value;
            }
        }

        [DataMember]
        public string Subject
        {
            get
            {
                return _Subject;
            }
            set
            {
                _Subject = value;
            }
        }

        [DataMember]
        public string Body
        {
            get
            {
                return _Body;
            }
            set
            {
                _Body = value;
            }
        }

        [DataMember]
        public List<Attachment> Attachments
        {
            get
            {
                return _Attachments;
            }
            // The setter is private, so outside code can change the list contents but cannot swap
            // the list. The data contract serializer can still set it.
            private set
            {
                _Attachments = value;
            }
        }

        [DataMember]
        public List<Recipient> Recipients
        {
            get
            {
                return _Recipients;
            }
            // Same rule as Attachments: the contents can be changed, but not the list itself.
            private set
            {
                _Recipients = value;
            }
        }

        [DataMember]
        public string From
        {
            get
            {
                return _From;
            }
            set
            {
                _From = value;
            }
        }

        [DataMember]
        public NotificationStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
            }
        }

        [DataMember]
        public ImportanceLevel Importance
        {
            get
            {
                return _Importance;
            }
            set
            {
                _Importance = value;
            }
        }

        [DataMember]
        public DateTime InsertDateTime
        {
            get
            {
                return _InsertDateTime;
            }
            set
            {
                _InsertDateTime = value;
            }
        }

        [DataMember]
        public List<string> Components
        {
            get
            {
                return _Components;
            }
            set
            {
                _Components = value;
            }
        }

        [DataMember]
        public List<string> ComponentsVirtualName
        {
            get
            {
                return _ComponentsVirtualName;
            }
            set
            {
                _ComponentsVirtualName = value;
            }
        }

        /// <summary>
        /// Gets or sets the Job name. This is only used for evaluation and formatting strings.
        /// it will not be sent to the NotificationServer via data contract
        /// </summary>
        public string JobName
        {
            get
            {
                return _JobName;
            }
            set
            {
                _JobName = value;
            }
        }

        /// <summary>
        /// Gets or sets the Job desccription. This is only used for evaluation and formatting strings.
        /// it will not be sent to the NotificationServer via data contract
        /// </summary>
        public string JobDescription
        {
            get
            {
                return _JobDescription;
            }
            set
            {
                _JobDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets the public instance ID. This is only used for evaluation and formatting strings.
        /// it will not be sent to the NotificationServer via data contract
        /// </summary>
        public int JobInstanceID
        {
            get
            {
                return _JobInstanceID;
            }
            set
            {
                _JobInstanceID = value;
            }
        }

        /// <summary>
        /// Gets or sets the Event. This is only used for evaluation and formatting strings.
        /// it will not be sent to the NotificationServer via data contract
        /// </summary>
        public EventBase Event
        {
            get
            {
                return _Event;
            }
            set
            {
                _Event = value;
            }
        }

        /// <summary>
        /// Gets or sets the result of the job. This is only used for evaluation and formatting strings.
        /// it will not be sent to the NotificationServer via data contract
        /// </summary>
        public JobResult Result
        {
            get
            {
                return _Result;
            }
            set
            {
                _Result = value;
            }
        }

        #endregion
    }
}
