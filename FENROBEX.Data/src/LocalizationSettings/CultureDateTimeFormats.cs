namespace FENROBEX.Data.LocalizationSettings
{
    using System.Globalization;
    using FENROBEX.Data.LocalizationSettings.DateTimeFormat;
    using FENROBEX.Data.LocalizationSettings.Enums;

    /// <summary>
    /// Dates and times written the way a culture writes them: its order of day, month and year
    /// (from its short date pattern), its separators, and a 12 hour clock when its short time
    /// pattern has one.
    /// </summary>
    public class CustomCultureDateTimeFormat : CommonCultureDateTimeFormat
    {
        private readonly string _cultureID;

        public CustomCultureDateTimeFormat(string cultureID)
        {
            _cultureID = cultureID;
            CultureInfo culture = new CultureInfo(cultureID);
            DateTimeFormatInfo format = culture.DateTimeFormat;

            string datePattern = format.ShortDatePattern;
            int day = datePattern.IndexOf('d'), month = datePattern.IndexOf('M'), year = datePattern.IndexOf('y');
            if (year >= 0 && year < day && year < month)
                _dateOrder = DateOrderEnum.YearFirst;
            else if (month >= 0 && month < day)
                _dateOrder = DateOrderEnum.MonthFirst;
            else
                _dateOrder = DateOrderEnum.DayFirst;

            _timeFormat = format.ShortTimePattern.Contains("h") ? TimeFormatEnum.AM_PM : TimeFormatEnum.TwentyFourHours;
            _dateSeparator = format.DateSeparator;
            _timeSeparator = format.TimeSeparator;
            _milliscondsSeparator = culture.NumberFormat.NumberDecimalSeparator;
        }

        public override string GetCultureID()
        {
            return _cultureID;
        }

        public override string GetDateSeparator()
        {
            return _dateSeparator;
        }

        public override DateOrderEnum GetDayMonthYearOrder()
        {
            return _dateOrder;
        }

        public override TimeFormatEnum GetTimeFormat()
        {
            return _timeFormat;
        }

        public override string GetTimeSeparator()
        {
            return _timeSeparator;
        }
    }

    /// <summary>
    /// The format of the culture the process runs under.
    /// </summary>
    public class AutoCultureDateTimeFormat : CustomCultureDateTimeFormat
    {
        public AutoCultureDateTimeFormat() : base(CultureInfo.CurrentCulture.Name)
        {
        }
    }

    /// <summary>
    /// A date order, clock and separators chosen by the user; fractions of a second follow a ".".
    /// </summary>
    public class ManualDateTimeFormat : CommonCultureDateTimeFormat
    {
        public ManualDateTimeFormat(DateOrderEnum dateOrder, TimeFormatEnum timeFormat, string dateSeparator, string timeSeparator)
        {
            _dateOrder = dateOrder;
            _timeFormat = timeFormat;
            _dateSeparator = dateSeparator;
            _timeSeparator = timeSeparator;
            _milliscondsSeparator = ".";
        }

        /// <summary>
        /// The culture the process runs under, which the manual choices replace only for dates.
        /// </summary>
        public override string GetCultureID()
        {
            return CultureInfo.CurrentCulture.Name;
        }

        public override string GetDateSeparator()
        {
            return _dateSeparator;
        }

        public override DateOrderEnum GetDayMonthYearOrder()
        {
            return _dateOrder;
        }

        public override TimeFormatEnum GetTimeFormat()
        {
            return _timeFormat;
        }

        public override string GetTimeSeparator()
        {
            return _timeSeparator;
        }
    }
}
