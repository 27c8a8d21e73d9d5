/*
 * Status enumerations for database connection, data fetching and running state, all byte-backed
 * with implicit numbering; the first member of each (Connected, Connected, Initializing) is what
 * an unassigned field holds.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Common.Statuses
{
    public enum DataBaseStatus : byte
    {
        /// <summary>
        /// Only the first five members, 0 to 4, carry LocalizedDescription.
        /// </summary>
        [LocalizedDescription("Common_DataBaseStatus_Connected", "Connected")]
        Connected,
        [LocalizedDescription("Common_DataBaseStatus_NotConnected", "Not connected")]
        NotConnected,
        [LocalizedDescription("Common_DataBaseStatus_UpgradeNeeded", "Upgrade needed")]
        UpgradeNeeded,
        [LocalizedDescription("Common_DataBaseStatus_Error", "DB error")]
        Error,
        [LocalizedDescription("Common_DataBaseStatus_BlackListUnit", "Block Unit")]
        BlackListUnit,
        DatabaseNotCreated,
        NotAssigned,
        // Names the server and other parts use.
        UpgradeRequired,
        NoConnection,
        Normal,
        Disconnected,
        Opened,
        InvalidUserNamePassword,
        Active,
        Closed,
        UnavailableNow,
        ConnectionFailed,
        Corrupt,
        Connect,
        Disconnect,
        /// <summary>
        /// OK = 20 and Ok = 22 are distinct values, so a comparison with one never matches the
        /// other.
        /// </summary>
        OK,
        ConnectionIssuesHaveBeenDetected,
        Ok,
        Fatal,
        Corrupted,
        Load,
        Close,
        Off,
        Open,
        Overloaded,
        Operational,
        NotConfigured,
        Uninitialized,
        ZeroFeeders,
        SeriousWarning,
        Incompatible,
        Empty,
        Ready_TimestampRead,
        Approved,
        CanNotFindADC,
        Outdated,
        Upgrading,
        Deleted
    }

    /// <summary>
    /// Values run from Connected = 0 to RECONNECTING = 25; None is 7, not 0, so an unassigned value
    /// reads as Connected.
    /// </summary>
    public enum FetchingDataStatusEnum : byte
    {
        Connected,
        TimeOut,
        FailedToConnect,
        NotConnected,
        // Names the server and other parts use.
        DataAcquisitionFinished,
        ConnectedButUnableToFetchContinuouslyAndErrorsOccurred,
        NoData,
        None,
        Active,
        Busy,
        Passive,
        Disable,
        Pending,
        OK,
        FailedToFetch,
        Idle,
        Fetching,
        Disconnected,
        ComponentIsNotFetchingData,
        DataFetchingDenied,
        Receiving,
        Error,
        TIMEOUT_WITHOUT_RETRY,
        FAIL_TO_CONNECT,
        CONNECTING,
        RECONNECTING,
    }

    public enum RunningStatus : byte
    {
        Initializing,

        /// <summary>
        /// started indicates running
        /// </summary>
        Started,

        Stopping,

        /// <summary>
        /// Stoped = 3 and Stopped = 5 are separate values, so code testing for a stopped state has
        /// to name the one it actually receives.
        /// </summary>
        Stoped,

        UpgradeNeeded,
        // Names the server and other parts use.
        Stopped,
        HostNotInitiated,
        Running,
        Stop,
        OperationMood,
        DatabaseDisconnected,
        InsufficientAuthority,
        InvalidAccountInfo,
    }
}
