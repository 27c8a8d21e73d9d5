namespace FENROBEX.Client.Infrastructers.Data.Workspace.Proxy
{
    using FENROBEX.Client.Infrastructers.Enums;
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Class of Proxy
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType]
    [System.Xml.Serialization.XmlInclude(typeof(AutomaticSettingsProxy))]
    [System.Xml.Serialization.XmlInclude(typeof(ManualProxy))]
    public class Proxy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Proxy" /> class.
        /// </summary>
        public Proxy() 
        {
            // The parameterless constructor is used by XmlSerializer, so a missing ProxyType
            // attribute reads back as SystemProxy.
            ProxyType = Enums.ProxyType.SystemProxy;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Proxy" /> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public Proxy(ProxyType type)
        {
            // Subclasses such as ManualProxy set ProxyType themselves instead of calling this
            // overload.
            ProxyType = type;
        }

        /// <summary>
        /// Gets or sets the type of the proxy.
        /// </summary>
        /// <value>
        /// The type of the proxy.
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public ProxyType ProxyType { get; set; }
    }
}
