namespace FENROBEX.Data.LocalizationSettings.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Defines the Weeks Starting Point
    /// </summary>
    public enum WeekStartsAtEnum : byte
    {
        #region Values

        /// <summary>
        /// Auto is 0 and is the default. Sunday and Monday are 1 and 2, not DayOfWeek values, so
        /// convert them before comparing with DayOfWeek.
        /// </summary>
        [LocalizedDescription("Common_WeekStartsAt_Auto", "Auto")]
        Auto = 0,
        [LocalizedDescription("Common_WeekStartsAt_Sunday", "Sunday")]
        Sunday = 1,
        [LocalizedDescription("Common_WeekStartsAt_Monday", "Monday")]
        Monday = 2,

        #endregion
        Os,
        SystemTime,
        Shabbat,
        // Names the server and other parts use.
        LanguageDefault,
        Culture,
        DeviceLocal,
        Today
    }
}
