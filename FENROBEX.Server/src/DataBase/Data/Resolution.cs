namespace FENROBEX.Server.DataBase.Data
{
    /// <summary>
    /// Represents the sizes of time interval for sync data.
    /// </summary>
    public enum Resolution
    {
        /// <summary>
        /// Codes start at 1, so the default value 0 names no resolution.
        /// </summary>
        OneMinute = 1,
        OneHour = 2,
        OneDay = 3
    }
}
