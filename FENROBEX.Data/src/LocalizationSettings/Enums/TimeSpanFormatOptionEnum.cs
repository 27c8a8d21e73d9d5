namespace FENROBEX.Data.LocalizationSettings.Enums
{
    /// <summary>
    /// Defines the TimeSpan format types
    /// </summary>
    public enum TimeSpanFormatOptionEnum
    {
        /// <summary>
        /// Values 0 to 2 are explicit.
        /// </summary>
        HourMinutes = 0,
        MinutesSecondsMillisec = 1,
        TimeOnly = 2,
        // Names the server and other parts use.
        Standard = 3,
        Default = 4,
        Short = 5,
        OnlyTime = 6,
        NoHours = 7
    }
}
