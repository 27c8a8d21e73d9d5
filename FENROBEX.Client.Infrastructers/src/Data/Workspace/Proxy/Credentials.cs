namespace FENROBEX.Client.Infrastructers.Data.Workspace.Proxy
{
    using FENROBEX.Security;
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Class of credentials
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlType]
    public class Credentials
    {
        /// <summary>
        /// Gets or sets the name of the network user.
        /// </summary>
        /// <value>
        /// The name of the network user.
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public string NetworkUserName { get; set; }
        /// <summary>
        /// Gets or sets the encrypted password.
        /// </summary>
        /// <value>
        /// The encrypted password.
        /// </value>
        [System.Xml.Serialization.XmlAttribute]
        public string EncryptedPassword { get; set; }

        /// <summary>
        /// Gets or sets the network password.
        /// </summary>
        /// <value>
        /// The network password.
        /// </value>
        [XmlIgnore]
        public string NetworkPassword 
        {
            get
            {
                 // Null or empty stored text yields null, not an empty string, so IsValid fails
                 // for a missing password.
                 if (string.IsNullOrEmpty ( EncryptedPassword ) )
                 {
                     return null;
                 }
                 // If decryption throws, the getter returns an empty string instead of propagating
                 // the error.
                 string decreptedPassword  =  string.Empty  ;
                 try
                 {
                     decreptedPassword = Encryption.DecryptWithTripleDES(EncryptedPassword);
                 }
                 catch (Exception)
                 {
                 }

                 return decreptedPassword;
            }
            // Null or empty values are ignored, so setting an empty password leaves the previous
            // encrypted value in place.
            set
            {
                try
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        EncryptedPassword = Encryption.EncryptWithTripleDES(value);
                    }

                }
                catch (Exception)
                {                   
                }
            }
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValid() 
        {
            // Depends on the decrypting getter, so a password that fails to decrypt makes the
            // credentials invalid.
            return !string.IsNullOrEmpty(NetworkUserName) && !string.IsNullOrEmpty(NetworkPassword);
        }
    }
}
