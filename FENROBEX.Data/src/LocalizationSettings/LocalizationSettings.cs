namespace FENROBEX.Data.LocalizationSettings
{
    using System.Globalization;
    using FENROBEX.Data.LocalizationSettings.Enums;

    /// <summary>
    /// The localization the process works with: how local time relates to UTC, how dates and numbers
    /// are written, the first day of the week and the language. One shared instance; programs set
    /// its parts from their own settings at start. Until then it follows the machine: its time zone,
    /// its culture and the culture's first day of the week.
    /// </summary>
    public class LocalizationSettings
    {
        private static readonly LocalizationSettings _instance = new LocalizationSettings();

        private LocalizationSettings()
        {
            UtcOffset = new TimeZoneUtcOffsetSettings(System.TimeZoneInfo.Local.Id);
            TimeFormatProvider = new AutoCultureDateTimeFormat();
            NumberFormatSettings = new NumbersFormatSettings();
            WeekStartsAt = WeekStartsAtEnum.Auto;
            CurrentLanguage = new LanguageSettings(CultureInfo.CurrentUICulture.Name);
        }

        public static LocalizationSettings Instance
        {
            get { return _instance; }
        }

        public IUtcOffsetSettings UtcOffset { get; set; }

        public IDateTimeFormat TimeFormatProvider { get; set; }

        public NumbersFormatSettings NumberFormatSettings { get; set; }

        public WeekStartsAtEnum WeekStartsAt { get; set; }

        public LanguageSettings CurrentLanguage { get; set; }
    }
}
