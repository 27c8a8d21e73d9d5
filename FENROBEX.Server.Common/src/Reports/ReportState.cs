namespace FENROBEX.Server.Common.Reports
{
    /// <summary>
    /// Represents the state of a report.
    /// </summary>
    public enum ReportState
    {
        /// <summary>
        /// Report generation has not started.
        /// </summary>
        NotStarted,
        /// <summary>
        /// Report generation has started.
        /// </summary>
        Started,
        /// <summary>
        /// Report generation has created all requests.
        /// </summary>
        RequestsCreated,
        /// <summary>
        /// Report generation has received all responses to its requests.
        /// </summary>
        ResponsesReceived,
        /// <summary>
        /// Report generation has produced data for new report pages.
        /// </summary>
        DataGenerated,
        /// <summary>
        /// Report generation has received new report pages.
        /// </summary>
        LayoutCreated,
        /// <summary>
        /// Report generation has failed.
        /// </summary>
        Failed,
        /// <summary>
        /// Report generation has succeeded.
        /// </summary>
        Succeeded
    }
}
