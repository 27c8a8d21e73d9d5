/*
 * A plain value bundle with the settings needed to create a Server, passed to
 * ServersContainer.AddRootServer and AddRemoteServer.
 */
using System;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Infrastructers.Data
{
    public struct ServerSettings
    {
        /// <summary>
        /// Both ServersContainer add methods read ID.Value, so ID must have a value there.
        /// </summary>
        public Guid? ID;
        public string URL;
        public Credentials Credentials;
        public Guid SessionID;
        /// <summary>
        /// Only AddRemoteServer reads this field, and it requires a value.
        /// </summary>
        public ServerCompositeKey? ParentServerKey;
        public ConnectionState ConnectionState;
        public bool IsSaveCredentialsToFile;

        public ServerSettings(Guid? id, string url, Credentials credentials, 
            ServerCompositeKey? parentServerKey = null, ConnectionState connectionState = ConnectionState.NotDefined, bool isSaveCredentialsToFile = false, Guid? sessionID = null)
        {
            this.ID = id;
            this.URL = url;
            this.Credentials = credentials;
            this.ParentServerKey = parentServerKey;
            this.ConnectionState = connectionState;
            this.IsSaveCredentialsToFile = isSaveCredentialsToFile;
            
            // A missing session ID becomes Guid.Empty.
            if (sessionID == null)
            {
                this.SessionID = Guid.Empty;
            }
            else
            {
                this.SessionID = sessionID.Value;
            }     
        }
    }
}
