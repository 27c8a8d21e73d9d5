/*
 * Holds a server's software identifier and version for data contract serialization, and can also
 * write them as a ServerInfo XML element.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup
{
    [DataContract]
    public class ServerInfo
    {
        private String _SoftwareID;
        private Version _SoftwareVersion;

        [DataMember]
        public String SoftwareID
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

        /// <summary>
        /// Writes nothing when the identifier is null or empty, so a version is only written
        /// together with an identifier. The version uses its ToString form.
        /// </summary>
        internal void ToXml(XmlWriter Writer)
        {
            if (String.IsNullOrEmpty(_SoftwareID)) return;

            Writer.WriteStartElement("ServerInfo");

            if (!String.IsNullOrEmpty(_SoftwareID)) Writer.WriteElementString("SoftwareID", _SoftwareID);
            if (_SoftwareVersion != null) Writer.WriteElementString("SoftwareVersion", _SoftwareVersion.ToString());

            Writer.WriteEndElement();
        }
    }
}
