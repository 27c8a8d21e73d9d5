namespace FENROBEX.Client.Infrastructers.Data.Workspace.Proxy
{
    using System;

    /// <summary>
    /// Class of Proxy Server
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType]
    public class ProxyServer
    {
        /// <summary>
        /// Gets or sets the server URL.
        /// </summary>
        /// <value>
        /// The server URL.
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public string ServerURL { get; set; }
        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public int? Port { get; set; }

        /// <summary>
        /// Determines whether [should serialize port].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [should serialize port]; otherwise, <c>false</c>.
        /// </returns>
        public bool ShouldSerializePort() 
        {
            // XmlSerializer calls ShouldSerializePort by name, so a null port writes no Port
            // element at all.
            return Port.HasValue; 
        }

        /// <summary>
        /// Gets the URI string.
        /// </summary>
        /// <returns></returns>
        public string GetURIString() 
        {
            // Never throws; any failure falls back to the raw ServerURL string, which may itself
            // be null.
            string uriString = string.Empty;
            try
            {
                UriBuilder uriBuilder = new UriBuilder(ServerURL);
                if (Port.HasValue)
                {
                    uriBuilder.Port = Port.Value;
                    uriString = uriBuilder.ToString();
                }
                else 
                {
                    uriString = ServerURL;
                }
            }
            catch (Exception) 
            {
                uriString = ServerURL;
            }

            return uriString;
        }
    }
}
