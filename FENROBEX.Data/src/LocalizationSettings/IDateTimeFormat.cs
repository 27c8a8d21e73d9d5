namespace FENROBEX.Data.LocalizationSettings
{
    using TelroLor;
    using FENROBEX.Data.LocalizationSettings.Enums;

    /// <summary>
    /// Defines the DateTime Formating
    /// </summary>
    public interface IDateTimeFormat
    {
        /// <summary>
        /// Returns the Formated DateTime
        /// </summary>
        string GetDateTimeFormat(DateTimeFormatOptionEnum formatOption, bool spaceBetweenAMPM = true);
        /// <summary>
        /// Returns the Formatted TimeSpan
        /// </summary>
        string GetTimeSpanFormat(TimeSpanFormatOptionEnum timeSpanFormatOption);
        /// <summary>
        /// Returns the Day/MonthYear Order
        /// </summary>
        DateOrderEnum GetDayMonthYearOrder();
        /// <summary>
        /// Returns the Time Format
        /// </summary>
        TimeFormatEnum GetTimeFormat();
        /// <summary>
        /// Returns the date Separator
        /// </summary>
        string GetDateSeparator();
        /// <summary>
        /// Returns the Time Separator
        /// </summary>
        string GetTimeSeparator();
        /// <summary>
        /// Returns the CultureId
        /// </summary>
        string GetCultureID();
    }
}
