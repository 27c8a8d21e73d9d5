/*
 * Response that carries a list of notification messages through DataContract serialization. The
 * KnownType attributes declare recipient, attachment, status, importance and list types to the
 * serializer as types it may meet in this response.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.NotificationMessages;

namespace FENROBEX.Server.Common.RequestResponse.Server
{
    [DataContract]
	[KnownType(typeof(Recipient))]						// Must be recognized public classes, or we must specify
    [KnownType(typeof(List<Recipient>))]	// these classes here explicitly.
    [KnownType(typeof(NotifyMessage.NotificationStatus))]
    [KnownType(typeof(NotifyMessage))]
    [KnownType(typeof(Attachment))]
    [KnownType(typeof(AttachmentType))]
    [KnownType(typeof(List<Attachment>))]
    [KnownType(typeof(NotifyMessage.ImportanceLevel))]
    [KnownType(typeof(List<int>))]
    [KnownType(typeof(List<NotifyMessage>))]
    [KnownType(typeof(ServerGetNotificationResponse))]
    public class ServerGetNotificationResponse : IResponse
    {
        private List<NotifyMessage> _Messages;
        
        /// <summary>
        /// Starts with an empty list. Deserialization does not run this constructor, and the setter
        /// accepts null.
        /// </summary>
        public ServerGetNotificationResponse()
        {
            _Messages = new List<NotifyMessage>();
            
        }

        [DataMember]
        public List<NotifyMessage> Messages
        {
            get { return _Messages; }
            set { _Messages = value; }
        }
    }

}
