/*
 * Defines the abstract base for request messages sent through data contracts. Every request
 * carries an ID fixed by its constructor, plus a tag, user name and password that callers set
 * afterwards.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace FENROBEX.Server.Common.RequestResponse
{
    [DataContract]
    public abstract class BaseRequest
    {
        private string _RequestTag;
        private string _UserName;
        private string _Password;
        private Guid _ID;


        public BaseRequest(Guid ID)
        {
            // The tag defaults to the string form of an empty Guid rather than null, so a request
            // that never sets a tag still carries a non-null tag.
            RequestTag = Guid.Empty.ToString();
            _ID = ID;
        }

        [DataMember]
        public Guid ID
        {
            get { return _ID; }
            // The private setter keeps the ID fixed for callers after construction, while
            // data-contract deserialization can still restore it.
            private set { _ID = value; }
        }

        [DataMember]
        public string RequestTag
        {
            get
            {
                return _RequestTag;
            }
            set
            {
                _RequestTag = value;
            }
        }

        [DataMember]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                _UserName = value;
            }
        }

         [DataMember]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                _Password = value;
            }
        }

    }
}
