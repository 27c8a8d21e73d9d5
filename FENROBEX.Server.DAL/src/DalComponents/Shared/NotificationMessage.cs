/*
 * Carries one notification between the notification store and its callers. Public fields hold its
 * identity, content, sender, status, importance, type and insert time. Addresses, parameters,
 * attachments with their types, and email, phone and popup recipients live in collections created
 * by the constructor. Those collection properties are getter-only, so callers fill them in place
 * rather than replacing them.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.NotificationService;

namespace FENROBEX.Server.DAL.DalComponents.Shared
{
    public class NotificationMessage
    {
        List<string> _Addresses;
        Dictionary<string, byte[]> _Attachments;
        Dictionary<string, AttachmentType> _AttachmentType;
        Dictionary<string, string> _Parameters;
        /// <summary>
        /// Email and phone recipients map an int ID to a string, while popup recipients keep only
        /// the ID.
        /// </summary>
        Dictionary<int, string> _EmailRecipients;
        Dictionary<int, string> _PhoneRecipients;
        List<int> _PopupRecipientIDs;

        public string PhysicalName;
        public int NotifyMessageID;
        public string Subject;
        public string Body;
        public string Sender;
        public NotificationStatus Status;
        public int Importance;
        public NotificationType Type;
        public DateTime InsertDateTime;

        /// <summary>
        /// Creating every collection here means the getters never return null for a new message.
        /// </summary>
        public NotificationMessage()
        {
            _Addresses = new List<string>();
            _Parameters = new Dictionary<string, string>();
            _Attachments = new Dictionary<string, byte[]>();
            _AttachmentType = new Dictionary<string, AttachmentType>();
            _EmailRecipients = new Dictionary<int, string>();
            _PhoneRecipients = new Dictionary<int, string>();
            _PopupRecipientIDs = new List<int>();
        }
        public Dictionary<string, string> Parameters
        {
            get { return _Parameters; }
        }

        public List<string> Addresses
        {
            get { return _Addresses; }
        }

        public Dictionary<string, byte[]> Attachments
        {
            get { return _Attachments; }
        }

        public Dictionary<string, AttachmentType> AttachmentType
        {
            get { return _AttachmentType; }
        }

        public Dictionary<int, string> EmailRecipients
        {
            get { return _EmailRecipients; }
        }

        public Dictionary<int, string> PhoneRecipients
        {
            get { return _PhoneRecipients; }
        }

        public List<int> PopupRecipients
        {
            get { return _PopupRecipientIDs; }
        }

        /// <summary>
        /// Values are explicit, so each name keeps its number if members are reordered;
        /// INotifications uses this type for both notification and recipient status.
        /// </summary>
        public enum NotificationStatus
        {
            ToProcess = 0,
            Processed = 1,
            Sent = 2,
            Error = 3,
            Disabled = 4,
            // Names the server and other parts use.
            Read = 5,
            Pending = 6,
            Failed = 7,
            Success = 8,
            CancelledSixTimes = 9
        }

        /// <summary>
        /// No explicit values, so EMail is 0, SMS 1 and Popup 2, and reordering the members changes
        /// these numbers.
        /// </summary>
        public enum NotificationType
        {
            EMail,
            SMS,
            Popup
        }
    }
}
