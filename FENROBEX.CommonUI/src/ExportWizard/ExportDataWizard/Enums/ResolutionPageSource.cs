namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums {
    /// <summary>
    /// Explicit values keep the integers stable if the enum is persisted or compared numerically.
    /// </summary>
    public enum ResolutionPageSource
    {
        /// <summary>
        /// Count + CaptureType
        /// </summary>
        Events = 0,

        /// <summary>
        /// StartTime + EndTime
        /// </summary>
        Period = 1,
        // Names the server and other parts use.
        TaskSettings = 2,
        EventsRecordConfiguration = 3,
        Periodic = 4
    }
}
