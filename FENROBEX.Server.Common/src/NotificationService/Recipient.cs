/*
 * Holds one notification recipient's ID, name, email address and SMS phone number as a data
 * contract. Each value is kept in a private field behind a get/set property marked DataMember, and
 * setters store values as given without checks.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.NotificationService
{
    [DataContract]
    public class Recipient
    {
        private int _RecipientID;
        [DataMember]
        public int RecipientID
        {
            get { return _RecipientID; }
            set { _RecipientID = value; }
        }

        private string _Name;
        [DataMember]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        private string _EmailAddress;
        [DataMember]
        public string EmailAddress
        {
            get { return _EmailAddress; }
            set { _EmailAddress = value; }
        }

        private string _SMSPhoneNumber;
        [DataMember]
        public string SMSPhoneNumber
        {
            get { return _SMSPhoneNumber; }
            set { _SMSPhoneNumber = value; }
        }
    }
}
