using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Security
{
    /// <summary>
    /// Encapsulates a username/password pair along with the ServerPhysicalName of the server from where the credentials have been sourced. 
    /// </summary>
    [DataContract]
    public class Credentials
    {
        [DataMember]
        public string Username;

        [DataMember]
        public string Password;

        [DataMember]
        public string ServerPhysicalName;

        [DataMember]
        public string RemoteAdminUsername;

        [DataMember]
        public string RemoteAdminPassword;

        /// <summary>
        /// This field is used in resource mapping context only. 
        /// </summary>
        [DataMember]
        public bool CredentialsCameFromRemoteServer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Credentials"/> class.
        /// </summary>
        public Credentials()
        {
            // Matches the bool default. The three-argument constructor chains here, so it also
            // starts as false.
            CredentialsCameFromRemoteServer = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Credentials"/> class.
        /// </summary>
        /// <param name="serverPhysicalName">Name of the server physical.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        public Credentials(string serverPhysicalName, string username, string password)
            : this()
        {
            // RemoteAdminUsername and RemoteAdminPassword stay null and have to be set separately.
            ServerPhysicalName = serverPhysicalName;
            Username = username;
            Password = password;
        }
    }
}
