/*
 * Holds the identity and timing data of one logged-in user connection. Each instance gets a fresh
 * random SessionID when it is built. Its last-request stamp starts at construction time and is
 * refreshed through UpdateLastRequestTimeStamp.
 */
namespace FENROBEX.Server.Common.Comunication
{
    using FENROBEX.Data.Permissions;
    using TelroLor;
    using FENROBEX.Data.Permissions.Enums;
    using System;

    public class Session
    {
        public Guid SessionID { get; private set; }

        public Guid UserID { get; private set; }

        public SecurityLevelType UserType { get; private set; }

        /// <summary>
        /// Raw tick count from PQZDateTime.UtcNowTelroLor.TicksTelroLor, so any age check against
        /// it must use ticks from the same source.
        /// </summary>
        public long LastRequestTimeStamp { get; private set; }

        public string UserName { get; private set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// web browser connection user data
        /// </summary>
        public string URL { get; internal set; }

        public string MachineName { get; set; }

        public LoggedUserSourceType SourceType { get; set; }

        public Session(Guid userID, SecurityLevelType userType, DateTime startTime, string userURL, string sessionMachineName, LoggedUserSourceType st, string loggedInUserName)
        {
            this.SessionID = Guid.NewGuid();
            this.UserID = userID;
            this.UserType = userType;
            // Called here so a new session starts with its stamp at creation time rather than
            // zero.
            this.UpdateLastRequestTimeStamp();
            this.StartTime = startTime;
            this.MachineName = sessionMachineName;
            this.URL = userURL;
            this.SourceType = st;
            this.UserName = loggedInUserName;
            
        }

        /// <summary>
        /// Overwrites the stamp with the current TicksTelroLor value; because the setter is
        /// private, this is the only way to change it after construction.
        /// </summary>
        public void UpdateLastRequestTimeStamp()
        {

            this.LastRequestTimeStamp = PQZDateTime.UtcNowTelroLor.TicksTelroLor;

        }
    }
}
