namespace FENROBEX.Data.LocalizationSettings.Enums
{
    public enum NumbersFormatEnum
    {
        /// <summary>
        /// No values are assigned, so Auto is 0 and is the default.
        /// </summary>
        Auto,
        Manual,
        AutoCultureLocale,
        // Names the server and other parts use.
        InvariantCulture,
        Locale,
        CustomCulture,
        Dorratra
    }
}
