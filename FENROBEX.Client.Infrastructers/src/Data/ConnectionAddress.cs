/*
 * XML-serializable address pairing a connection type with a URL, both written as attributes.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Translator;
using System;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data
{
    [Serializable]
    [XmlType]
    public struct ConnectionAddress
    {

        [XmlAttribute]
        public ConnectionType PrefixURL { get; set; }
        [XmlAttribute]
        public String URL { get; set; }

        /// <summary>
        /// Chaining to this() zero-initializes the struct so the auto-property setters may run.
        /// </summary>
        public ConnectionAddress(ConnectionType connectionType, String url):this()
        {
            this.PrefixURL = connectionType;
            this.URL = url;
        }

        /// <summary>
        /// Prints the connection type's Description() text followed directly by the URL.
        /// </summary>
        public override string ToString()
        {
            return this.PrefixURL.Description() + this.URL;
        }
    }
}
