using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.SolsaVel
{
    /// <summary>
    /// Defines the possible statuses of FENROBEX components
    /// </summary>
    [DataContractAttribute()]
    public enum SolsaVelStatus
    {
        /// <summary>
        /// Status is unknown
        /// </summary>
        [EnumMember()]
        Unknown = 0,
        /// <summary>
        /// Server is not running
        /// </summary>
        [EnumMember()]
        Stopped = 1,
        /// <summary>
        /// Server is running from an old database version
        /// </summary>
        [EnumMember()]
        DatabaseOfOlderVersion = 2,
        /// <summary>
        /// Server is running from a database of a newer version
        /// </summary>
        [EnumMember()]
        DatabaseOfNewerVersion = 3,
        /// <summary>
        /// No database exists for the server
        /// </summary>
        [EnumMember()]
        DatabaseMissing = 4,
        /// <summary>
        /// Database error that is not covered by the older, newer or missing database states.
        /// </summary>
        [EnumMember()]
        DatabaseGeneralError = 5,
        /// <summary>
        /// Server is being disposed
        /// </summary>
        [EnumMember()]
        Stopping = 6,
        /// <summary>
        /// Server is being initialized
        /// </summary>
        [EnumMember()]
        Starting = 7,
        /// <summary>
        /// Server is running
        /// </summary>
        [EnumMember()]
        Running = 8,
        /// <summary>
        /// Server has been deleted
        /// </summary>
        [EnumMember()]
        Deleted = 9,
        /// <summary>
        /// Server is moving to a new site
        /// </summary>
        [EnumMember()]
        Moving = 10,
        /// <summary>
        /// Server has been moved to a new site
        /// </summary>
        [EnumMember()]
        Moved = 11,
        /// <summary>
        /// Component has been closed
        /// </summary>
        [EnumMember()]
        Closed = 12,
        /// <summary>
        /// Component is paused
        /// </summary>
        [EnumMember()]
        Paused = 13,
        /// <summary>
        /// Component has failed
        /// </summary>
        [EnumMember()]
        Failed = 14,
        // Names the server and other parts use.
        WaitingForStart = 15,
        PassiveActivated = 16,
        IsMoving = 17,
        ComponentNotStarted = 18,
        Blocked = 19,
        Uninitialized = 20,
        UpgradeRequired = 21,
        Loading = 22,
        Broken = 23,
        ConfigInProgress = 24,
        Deconfigured = 25,
        InterMessaging = 26,
        MaintenanceInProgress = 27,
        NotResponding = 28,
        StopInProgress = 29,
        UpgradeInProgress = 30,
        OfflineConnecting = 31,
        OfflineConnectionRequired = 32,
        Online = 33,
        Offline = 34,
        Obsolete = 35,
        Newer = 36,
        Upgrade = 37,
        Database = 38,
        MissedHeartbeat = 39,
        Loaded = 40
    }
}
