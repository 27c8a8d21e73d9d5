namespace FENROBEX.Server.DataBase.DBFramework
{
    /// <summary>
    /// Represents the way data is copied to database through bulk mechanism.
    /// </summary>
    public enum BulkCopyOptions
    {
        /// <summary>
        /// TableLock is 0, so an unset option means TableLock, not Default.
        /// </summary>
        TableLock = 0, // including all constrains
        Default = 1
    }
}
