namespace FENROBEX.Data.LocalizationSettings.Enums
{
    using FENROBEX.Translator.Utils;

    // Note: '24 Hours' option is the default option
    /// <summary>
    /// Define the TimeFormat 
    /// Note: '24 Hours' option is the default option
    /// </summary>
    public enum TimeFormatEnum
    {
        /// <summary>
        /// TwentyFourHours is 0, which is why it is the default option.
        /// </summary>
        [LocalizedDescription("Common_DateOrderEnum_TwentyFourHours", "24 hours")]
        TwentyFourHours = 0,
        [LocalizedDescription("Common_DateOrderEnum_AM_PM", "12 hours")]
        AM_PM = 1,
        // Names the server and other parts use.
        HH24 = 2,
        Hour12 = 3
    }
}
