namespace FENROBEX.Data.LocalizationSettings.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Defines the UTC Offset Types
    /// </summary>
    public enum UTCOffsetType : byte
    {
        /// <summary>
        /// Values are implicit bytes: AutoTimeZone is 0, CustomTimeZone is 1 and Manual is 2.
        /// Reordering them changes stored settings.
        /// </summary>
        [LocalizedDescription("Common_UTCOffsetType_AutoCulture", "Time zone")]
        AutoTimeZone,
        [LocalizedDescription("Common_UTCOffsetType_CustomCulture", "Custom time zone")]
        CustomTimeZone,
        [LocalizedDescription("Common_UTCOffsetType_Manual", "Manual")]
        Manual,
        Specific,
        // Names the server and other parts use.
        FromTimeZone,
        FromCurrentTimeZone,
        CustomUTCOffset,
        ClientDefaultTimeZone
    }
}
