namespace FENROBEX.Client.Infrastructers.Data.Workspace.Proxy
{
    using System;

    /// <summary>
    /// Automatic  Settings  Proxy class
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType]
    public class AutomaticSettingsProxy : Proxy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutomaticSettingsProxy" /> class.
        /// </summary>
        public AutomaticSettingsProxy()
            : base()
        { 
        }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        [System.Xml.Serialization.XmlElement]
        public string URL { get; set; }

     }
}
