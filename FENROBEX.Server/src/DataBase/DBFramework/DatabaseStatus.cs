namespace FENROBEX.Server.DataBase.DBFramework
{
    /// <summary>
    /// Database Status
    /// This enum indicates database connection status
    /// </summary>
    public enum DatabaseStatus
    {
        /// <summary>
        /// Unknown is 0, the value of an unassigned status. The other codes are explicit and keep
        /// their numbers if members are reordered.
        /// </summary>
        Unknown = 0,
        DatabaseOnline = 1,
        DatabaseOffline = 2,
        DatabaseNotExists = 3,
        ServiceNotRunning = 4,
        ServiceNotAvailable = 5,
        BadConnectionString = 6,
        ErrorLoggingIn = 7,
        IncompatibleVersion = 8,
        CorruptDatabase = 9,
    }

}
