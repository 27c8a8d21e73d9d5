/*
 * Converts between a UTC PQZDateTime source and a local DateTime target. Convert turns the UTC
 * value into local time through the shared LocalizationSettings.Instance.UtcOffset, and
 * ConvertBack turns a local DateTime back into UTC. Both directions replace out-of-range dates
 * with a date 365 days after PQZDateTime.MinValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FENROBEX.Data.LocalizationSettings;
using TelroLor;

namespace FENROBEX.Client.Infrastructers.Converters
{
    /// <summary>
    /// Converts UTC time to local formatted date time.
    /// </summary>
    public class PQZUTCTimeToLocalDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is PQZDateTime)
            {
                PQZDateTime dateTimeUTC = (PQZDateTime)value;
                DateTime dateUTC = dateTimeUTC.DateTimeUTC;

                // Dates at or below MinValue, or above MaxValue, are replaced by MinValue plus 365
                // days before the offset is applied. MinValue itself matches the <= test and is
                // replaced too.
                if (dateUTC <= PQZDateTime.MinValue.DateTime || dateUTC > PQZDateTime.MaxValue.DateTime)
                {
                    dateUTC = PQZDateTime.MinValue.DateTime.Add(TimeSpan.FromDays(365));
                }

                return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(dateUTC);
            }
            else
            {
                // Non-PQZDateTime input, null included, yields the same substitute date, but
                // without offset conversion.
                return PQZDateTime.MinValue.DateTime.Add(TimeSpan.FromDays(365));
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                DateTime localDateTime = (DateTime)value;
                DateTime utcTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(localDateTime);

                // Applies the same range test as Convert, on the UTC side; an out-of-range local
                // date is stored as MinValue plus 365 days.
                if (utcTime <= PQZDateTime.MinValue.DateTimeUTC || utcTime > PQZDateTime.MaxValue.DateTime)
                {
                    return PQZDateTime.MinValue.AddDays(365);
                }
                else
                {
                    return new PQZDateTime(utcTime);
                }
            }
            else
            {
                // Anything that is not a DateTime goes back as PQZDateTime.MinValue itself, which
                // Convert then shows as the +365-day substitute.
                return PQZDateTime.MinValue;
            }
        }
    }
}
