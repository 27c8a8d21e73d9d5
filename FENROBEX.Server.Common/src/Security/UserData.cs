using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using FENROBEX.Server.Common.Server;


namespace FENROBEX.Server.Common.Security
{
    /// <summary>
    /// class that holds the data of a user
    /// </summary>
    [DataContract]
    public class UserData
    {
        /// <summary>
        /// rep. the status of the user
        /// </summary>
        [DataContract]
        public enum UserStatus
        {
            /// <summary>
            /// activeUser = 0,
            /// </summary>
            [EnumMember]
            Active = 0,
            /// <summary>
            /// deleted user = 1
            /// </summary>
            [EnumMember]
            Deleted = 1,
            /// <summary>
            /// inactive user = 2
            /// </summary>
            [EnumMember]
            Inactive = 2
        }

        /// <summary>
        /// Defaults: an active Viewer with ID 0 and empty permission maps, so the maps are never
        /// null unless a caller or the serializer replaces them.
        /// </summary>
        public UserData()
        {
            _AuthorizedActions = new Dictionary<string, List<ServerOperation>>();
            _AuthorizedComponents = new Dictionary<string, int>();
            _Status = UserStatus.Active;
            _Type = UserTypes.Viewer;
            _UserID = 0;
            // Stamped in UTC when the object is built. The setter is private, so this value
            // changes only through deserialization.
            _ValidTimeStamp = DateTime.UtcNow;
        }

        private int _UserID;
        /// <summary>
        /// field that rep. the unique id of the user
        /// it will be set by the database
        /// </summary>
        [DataMember]
        public int UserID { get { return _UserID; } set { _UserID = value; } }

        private string _UserName;
        [DataMember]
        public string UserName { get { return _UserName; } set { _UserName = value; } }

        private string _Password;
        [DataMember]
        public string Password { get { return _Password; } set { _Password = value; } }

        private string _FirstName;
        [DataMember]
        public string FirstName { get { return _FirstName; } set { _FirstName = value; } }

        private string _LastName;
        [DataMember]
        public string LastName { get { return _LastName; } set { _LastName = value; } }

        private string _Email;
        [DataMember]
        public string Email { get { return _Email; } set { _Email = value; } }

        private string _Phone;
        [DataMember]
        public string Phone { get { return _Phone; } set { _Phone = value; } }

        private UserStatus _Status;
        [DataMember]
        public UserStatus Status { get { return _Status; } set { _Status = value; } }

        private UserTypes _Type;
        [DataMember]
        public UserTypes Type { get { return _Type; } set { _Type = value; } }

        /// <summary>
        /// Keyed by string, with each key holding the list of server operations allowed for it.
        /// </summary>
        private Dictionary<string, List<ServerOperation>> _AuthorizedActions;
        [DataMember]
        public Dictionary<string, List<ServerOperation>> AuthorizedActions
        {
            get { return _AuthorizedActions; }
            set { _AuthorizedActions = value; }
        }

        private Dictionary<string, int> _AuthorizedComponents;
        [DataMember]
        public Dictionary<string, int> AuthorizedComponents
        {
            get { return _AuthorizedComponents; }
            set { _AuthorizedComponents = value; }
        }

        private DateTime _ValidTimeStamp;
        /// <summary>
        /// field rep . if the data of the user is up to date compare to the DB
        /// </summary>
        [DataMember]
        public DateTime ValidTimeStamp
        {
            get { return _ValidTimeStamp; }
            private set { _ValidTimeStamp = value; }
        }
    }
}
