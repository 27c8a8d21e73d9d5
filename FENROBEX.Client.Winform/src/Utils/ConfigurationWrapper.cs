using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Proxy;
using System.ComponentModel;
using System.Xml.Serialization;

namespace FENROBEX.Client.Winform.Utils
{
    // Holds a list of all known configurations.    
    [XmlRootAttribute("ServersConfiguration")]
    public class ConfigurationWrapper
    {
        // A list of Details classes.
        [XmlElementAttribute("ServerConfigDetails")]
        public List<ServerConfigDetails> ServersConfigurations { get; set; }

        // Required by the XmlSerializer.
        public ConfigurationWrapper() { ServersConfigurations = new List<ServerConfigDetails>(); }
    }

    // A wrapper class to hold serializable Uri instances.
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "FENROBEXServer")]    
    public class ServerConfigDetails
    {
        // Backing store for the URL, which cannot be serialized directly.      
        [XmlIgnore]
        public Uri ServerURL;

        // The URL in a serializable form (a string).
        [XmlAttribute("uri")]
        [System.ComponentModel.Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string UriString
        {
            get
            {
                // A null ServerURL yields null, so the serializer writes no uri attribute.
                return ServerURL == null ? null : ServerURL.ToString();
            }
            set
            {
                // new Uri needs an absolute, well-formed address. A relative or malformed string
                // throws UriFormatException while the file is being deserialized.
                ServerURL = value == null ? null : new Uri(value);
            }
        }
        [XmlElementAttribute()]
        public string PhysicalName;
        /// <summary>
        /// The enum is written by member name, so renaming a Bindings member breaks files that were
        /// saved earlier.
        /// </summary>
        [XmlElementAttribute()]
        public FENROBEXProxyFactory.Bindings Binding;
        [XmlElementAttribute()]
        public string UserName;
        [XmlElementAttribute()]
        public string Password;
    }
}
