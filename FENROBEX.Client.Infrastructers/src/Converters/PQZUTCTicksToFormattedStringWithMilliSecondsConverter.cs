/*
 * Formats a boxed long tick count as a local date-time string. The count is read as a UTC
 * PQZDateTime, shifted by the localization UtcOffset and formatted with the ExactDateTime pattern
 * from the localization settings. The PQZ minimum and maximum show as empty text. Any other input
 * type, or any failure, gives null. The converter works one way only, because ConvertBack throws.
 */
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using TelroLor;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class PQZUTCTicksToFormattedStringWithMilliSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is long)
            {
                try
                {
                    PQZDateTime pqzDateTime = new PQZDateTime((long)value);

                    // The minimum and maximum tick counts are treated as "no time" and show as an
                    // empty string rather than a date.
                    if (pqzDateTime.TicksTelroLor == PQZDateTime.MaxValue.TicksTelroLor ||
                        pqzDateTime.TicksTelroLor == PQZDateTime.MinValue.TicksTelroLor)
                    {
                        return string.Empty;
                    }

                    // The format comes from the shared localization settings, so the culture
                    // argument passed to Convert does not change the output.
                    string dateFormat = LocalizationSettings.Instance
                        .TimeFormatProvider.GetDateTimeFormat(
                            DateTimeFormatOptionEnum.ExactDateTime,
                            true);


                    var tmDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(pqzDateTime);

                    return tmDate.ToString(dateFormat);
                }
                catch (Exception)
                { }

                // A failure while building, shifting or formatting the time gives null, the same
                // as input that is not a long.
                return null;
            }


            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
