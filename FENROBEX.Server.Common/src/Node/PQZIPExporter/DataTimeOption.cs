namespace FENROBEX.Server.Common.Node.PQZIPExporter
{
    /// <summary>
    /// PQZIP exporter time options.
    /// </summary>
    public enum DataTimeOption : int
    {
        /// <summary>
        /// These values are explicit and start at zero, so DataOverlapsTimeRange is the default.
        /// </summary>
        DataOverlapsTimeRange = 0,
        DataStartsInTimeRange = 1,
        DataEndsInTimeRange = 2,
        // Names the server and other parts use.
        UpdateHeader = 3,
        ChangeNothing = 4
    }
}
