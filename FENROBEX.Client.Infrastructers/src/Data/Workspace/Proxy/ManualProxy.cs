namespace FENROBEX.Client.Infrastructers.Data.Workspace.Proxy
{
    using FENROBEX.Client.Infrastructers.Enums;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Class of manual proxy
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType]
    public class ManualProxy : Proxy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManualProxy" /> class.
        /// </summary>
        public ManualProxy() 
            : base()
        {
            // Overrides the SystemProxy default set by the base constructor, which runs first.
            ProxyType = Enums.ProxyType.ManualConfiguration;
            // Default bypass list, comma separated; an empty value in the XML replaces it.
            NoProxyFor = "localhost, 127.0.0.1";
        }

        /// <summary>
        /// Gets or sets the proxy server.
        /// </summary>
        /// <value>
        /// The proxy server.
        /// </value>
        [System.Xml.Serialization.XmlElement]
        public ProxyServer ProxyServer { get; set; }
        /// <summary>
        /// Gets or sets the no proxy for.
        /// </summary>
        /// <value>
        /// The no proxy for.
        /// </value>
        [System.Xml.Serialization.XmlElement]
        public string NoProxyFor { get; set; }

        /// <summary>
        /// Gets the by pass addresses.
        /// </summary>
        /// <returns></returns>
        internal string[] GetByPassAddresses()
        {
            // Null or empty input returns an empty array, never null.
            if (string.IsNullOrEmpty(NoProxyFor))
            {
                return new List<string>().ToArray();
            }

            string[] split = NoProxyFor.Split(',');
            if (split != null) 
            {
                for (int i = 0; i < split.Length; i++)
                {
                    split[i] = split[i].Trim();
                }

                return split;
            }

            return new List<string>().ToArray();
        }
    }
}
