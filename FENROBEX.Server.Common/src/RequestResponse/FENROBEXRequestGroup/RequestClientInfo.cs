/*
 * Describes the client software sent with a request: an identifier, its version as a
 * System.Version and a culture string. Each is a data member with a plain getter and setter that
 * does no validation.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup
{
    [DataContract]
    public class RequestClientInfo
    {
        private string _SoftwareID;
        private Version _SoftwareVersion;
        private string _Culture;

        [DataMember]
        public string SoftwareID
        {
            get { return _SoftwareID; }
            set { _SoftwareID = value; }
        }

        [DataMember]
        public Version SoftwareVersion
        {
            get { return _SoftwareVersion; }
            set { _SoftwareVersion = value; }
        }

        [DataMember]
        public String Culture
        {
            get { return _Culture; }
            set { _Culture = value; }
        }
    }
}
