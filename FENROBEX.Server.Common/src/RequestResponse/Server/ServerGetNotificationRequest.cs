/*
 * Defines a notification query in one of two forms: a single notification ID with status and type
 * filters, or a date range with a component list, a type filter and a record cap. Each constructor
 * fills only its own subset of fields. The rest keep their defaults: null for the nullable fields
 * and strings, false for the flags, and 0 for the cap. All fields are exposed as data members, so
 * the receiving side sees which form was used only by which fields are set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using static FENROBEX.Server.Common.NotificationMessages.NotifyMessage;
using System;


namespace FENROBEX.Server.Common.RequestResponse.Server
{
    [DataContract]
    [KnownType(typeof(ServerGetNotificationRequest))]
    [KnownType(typeof(MessageType))]
    [KnownType(typeof(NotificationStatus))]
    public class ServerGetNotificationRequest : BaseRequest
    {

        private int? _NotificationID;
        private DateTime? _StartDate;
        private DateTime? _EndDate;
        private string _PhysicalName;
        /// <summary>
        /// This is not nullable, so the bare and ID-based constructors leave it at 0, and a 0 sent
        /// here cannot be told apart from an unset cap.
        /// </summary>
        private int _MaxNumOfNotifications;
        /// <summary>
        /// Only the ID-based constructor sets the status; the date-range constructor leaves it
        /// null.
        /// </summary>
        private NotificationStatus? _Status;
        private MessageType? _Type;
        private bool _IncludeAttachmentData;
        private bool _IncludeFilePath;
        private List<string> _Components;



        /// <summary>
        /// The bare constructor leaves Components null, unlike the ID-based one, and leaves all
        /// filters and dates unset until the property setters are used.
        /// </summary>
        public ServerGetNotificationRequest(Guid ID)
            : base(ID)
        {
            _IncludeAttachmentData = false;
        }

        /// <summary>
        /// Use this constructor to get all the messages sent to a physical database.
        /// </summary>
        /// <param name="NotificationID">If set to null it will apply all the notifications addressed to physicalName</param>
        public ServerGetNotificationRequest(Guid ID, int? NotificationID, NotificationStatus? Status, MessageType? Type, bool IncludeAttachment)
            : base(ID)
        {
            _NotificationID = NotificationID;
            _Status = Status;
            _Type = Type;
            _IncludeAttachmentData = IncludeAttachment;
            // The ID-based form always gets an empty, non-null component list.
            _Components = new List<string>();
        }

        /// <summary>
        /// Use this constructor to get notifications between dates.
        /// </summary>
        public ServerGetNotificationRequest(Guid ID, DateTime StartDate, DateTime EndDate, List<string> Components, MessageType? Type, bool IncludeAttachment, bool IncludeFilePat, int MaxRecords)
            : base(ID)
        {
            // The DateTime arguments convert to nullable values, so this form always sets both
            // dates; nothing here checks that the start precedes the end.
            _StartDate = StartDate;
            _EndDate = EndDate;
            // Only this form sets PhysicalName, to an empty string; the other constructors leave
            // it null.
            _PhysicalName = string.Empty;
            // The caller's list is stored by reference, so later changes to it show up in the
            // request, and passing null leaves Components null.
            _Components = Components;
            _MaxNumOfNotifications = MaxRecords;
            _Type = Type;
            _IncludeAttachmentData = IncludeAttachment;
            // Only this constructor sets the file-path flag; the other two leave it false.
            _IncludeFilePath = IncludeFilePat;
        }

        [DataMember]
        public int? NotificationID
        {
            get
            {
                return _NotificationID;
            }
            set
            {
                _NotificationID = value;
            }
        }

        [DataMember]
        public DateTime? StartDate
        {
            get
            {
                return _StartDate;
            }
            set
            {
                _StartDate = value;
            }
        }

        [DataMember]
        public DateTime? EndDate
        {
            get
            {
                return _EndDate;
            }
            set
            {
                _EndDate = value;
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
        public int MaxNumOfNotifications
        {
            get
            {
                return _MaxNumOfNotifications;
            }
            set
            {
                _MaxNumOfNotifications = value;
            }
        }

        /// <summary>
        /// type == null means it will bring all the notifications.
        /// </summary>
        [DataMember]
        public MessageType? Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        [DataMember]
        public bool IncludeAttachmentData
        {
            get
            {
                return _IncludeAttachmentData;
            }
            set
            {
                _IncludeAttachmentData = value;
            }
        }

        [DataMember]
        public bool IncludeFilePath
        {
            get
            {
                return _IncludeFilePath;
            }
            set
            {
                _IncludeFilePath = value;
            }
        }

        [DataMember]
        public NotificationStatus? Status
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
        public List<string> Components
        {
            get { return _Components; }
            // The private setter lets deserialization restore the list; callers change its
            // contents through the getter.
            private set { _Components = value; }
        }
    }
}
