/*
 * Serializable settings shared by jobs: component names, template IDs, a file prefix, data root
 * and context, a time frame, and notification targets with flags for SMS, mail and popup. Each
 * member is a plain get/set property marked as a data member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FENROBEX.Server.Common.RequestResponse.Common;

namespace FENROBEX.Server.Common.Jobs
{
    [Serializable]
    [DataContract]
    public class JobParametersBase
    {
        private TimeFrameDefinition _TimeFrameDetails;

        private List<string> _Components;
        private List<int> _Templates;
        private string _Prefix;
        private string _DataRootDirectory;
        private string _DataContext;

        private List<string> _MailAddresses;
        private List<string> _SMSPhones;
        private bool _isSMS;
        private bool _isMail;
        private bool _isPopup;

        /// <summary>
        /// Each list getter creates an empty list when its field is null, which covers a caller
        /// assigning null and also data contract deserialization, which does not run the
        /// constructor, so these getters never return null.
        /// </summary>
        [DataMember]
        public List<string> Components
        {
            get
            {
                if (_Components == null)
                    _Components = new List<string>();
                return _Components;
            }
            set { _Components = value; }
        }

        [DataMember]
        public List<int> Templates
        {
            get
            {
                if (_Templates == null)
                    _Templates = new List<int>();
                return _Templates;
            }
            set { _Templates = value; }
        }

        [DataMember]
        public string Prefix
        {
            get { return _Prefix; }
            set { _Prefix = value; }
        }

        [DataMember]
        public string DataRootDirectory
        {
            get { return _DataRootDirectory; }
            set { _DataRootDirectory = value; }
        }

        [DataMember]
        public string DataContext
        {
            get { return _DataContext; }
            set { _DataContext = value; }
        }

        [DataMember]
        public List<string> MailAddresses
        {
            get
            {
                if (_MailAddresses == null)
                    _MailAddresses = new List<string>();
                return _MailAddresses;
            }
            set { _MailAddresses = value; }
        }

        [DataMember]
        public List<string> SMSPhones
        {
            get
            {
                if (_SMSPhones == null)
                    _SMSPhones = new List<string>();
                return _SMSPhones;
            }
            set { _SMSPhones = value; }
        }

        /// <summary>
        /// The three notification flags are not set by the constructor and so start as false.
        /// </summary>
        [DataMember]
        public bool isSMS
        {
            get { return _isSMS; }
            set { _isSMS = value; }
        }
        [DataMember]
        public bool isMail
        {
            get { return _isMail; }
            set { _isMail = value; }
        }

        [DataMember]
        public bool isPopup
        {
            get { return _isPopup; }
            set { _isPopup = value; }
        }

        /// <summary>
        /// Unlike the lists, TimeFrameDetails and the string properties have no default and stay
        /// null until assigned.
        /// </summary>
        [DataMember]
        public TimeFrameDefinition TimeFrameDetails
        {
            get { return _TimeFrameDetails; }
            set { _TimeFrameDetails = value; }
        }

        /// <summary>
        /// The four lists are also created here, so a new instance starts with empty lists rather
        /// than relying on the lazy getters.
        /// </summary>
        public JobParametersBase()
        {
            _Components = new List<string>();
            _Templates = new List<int>();
            _MailAddresses = new List<string>();
            _SMSPhones = new List<string>();

        }
    }
}
