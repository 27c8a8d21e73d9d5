namespace FENROBEX.Data.LocalizationSettings.Enums
{
    using FENROBEX.Translator.Utils;

    /// <summary>
    /// Defines the different types of the Datetime format types.
    /// </summary>
    public enum DateTimeFormatMode
    {
        /// <summary>
        /// AutoCulture is 0 and is the default mode.
        /// </summary>
        [LocalizedDescription("Common_DateTimeFormatMode_AutoCulture", "Auto culture")]
        AutoCulture = 0,
        [LocalizedDescription("Common_DateTimeFormatMode_CustomCulture", "Custom culture")]
        CustomCulture = 1,
        [LocalizedDescription("Common_DateTimeFormatMode_Manual", "Manual")]
        Manual = 2,
        DateTimeFormat = 3,
        // Names the server and other parts use.
        CULTURE_INVARIANT = 4,
        CULTURE_SPECIFIC = 5,
        FromCustomCulture = 6,
        FromCurrentCulture = 7,
        UseCustomCulture = 8,
        CreateFormat = 9,
        ManualFormat = 10,
        SystemDefault = 11
    }
}
