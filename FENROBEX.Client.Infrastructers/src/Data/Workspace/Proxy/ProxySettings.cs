namespace FENROBEX.Client.Infrastructers.Data.Workspace.Proxy
{
    using System;

    /// <summary>
    /// Class of Proxy Settings
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType]
    public class ProxySettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxySettings" /> class.
        /// </summary>
        public ProxySettings() 
        {
            // Starts as a plain Proxy, so a new workspace uses the system proxy until another type
            // is chosen.
            CurrentProxy = new Proxy();     
            UseCredentialsSystemDefaults = true;
        }

        /// <summary>
        /// Gets or sets the type of the proxy.
        /// </summary>
        /// <value>
        /// The type of the proxy.
        /// </value>
        [System.Xml.Serialization.XmlElement]
        public Proxy CurrentProxy { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [bypass proxy server for local addresses].
        /// </summary>
        /// <value>
        /// <c>true</c> if [bypass proxy server for local addresses]; otherwise, <c>false</c>.
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public bool BypassProxyServerForLocalAddresses { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [use network system credentials].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use network system credentials]; otherwise, <c>false</c>.
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public bool UseCredentialsSystemDefaults { get; set; }

        /// <summary>
        /// Gets or sets the credentials.
        /// </summary>
        /// <value>
        /// The credentials.
        /// </value>
        [System.Xml.Serialization.XmlElement]
        public Credentials Credentials { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [save credentials].
        /// </summary>
        /// <value>
        /// <c>true</c> if [save credentials]; otherwise, <c>false</c>.
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public bool SaveCredentials { get; set; }

        /// <summary>
        /// Determines whether [should serialize credentials].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [should serialize credentials]; otherwise, <c>false</c>.
        /// </returns>
        public bool ShouldSerializeCredentials() 
        { 
            // XmlSerializer calls ShouldSerializeCredentials by name; with SaveCredentials false,
            // the user name and encrypted password are left out of the saved XML.
            return SaveCredentials; 
        } 
    }
}
