namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Enumeration for overview status
    /// </summary>
    public enum OverviewStatus
    {
        /// <summary>
        /// ValidAndRecording was added last, so the first three keep the values 0 to 2.
        /// </summary>
        Valid,
        Invalid,
        NotDefined,
        ValidAndRecording,
        // Names the server and other parts use.
        Ok,
        Error,
        Warning,
        Recording,
        NoData,
        Good,
        Alarm,
    }
}
