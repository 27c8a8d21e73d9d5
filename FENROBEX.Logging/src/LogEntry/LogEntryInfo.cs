namespace Logging.Core
{
    /// <summary>
    /// Written for the build: MSSQLLogger and Logger use it and no file held it. A log entry with the
    /// product, place, host, user and correlation that MSSQLLogger writes into their own columns.
    /// </summary>
    public class LogEntryInfo : FENROBEX.Logging.LogEntry.LogEntryBase
    {
        public string Product { get; set; }
        public string Location { get; set; }
        public string Hostname { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string CorrelationId { get; set; }
    }
}
