using System;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// Parameters of a notification job: the subject and body of the message and whether
    /// attachments are sent with it. The recipients are in the base class.
    /// </summary>
    [Serializable]
    [DataContract]
    public class JobNotificationParameters : JobParametersBase
    {
        private string _Subject;
        private string _Body;
        private bool _AllowAttachments;

        [DataMember]
        public string Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }

        [DataMember]
        public string Body
        {
            get { return _Body; }
            set { _Body = value; }
        }

        [DataMember]
        public bool AllowAttachments
        {
            get { return _AllowAttachments; }
            set { _AllowAttachments = value; }
        }
    }
}
