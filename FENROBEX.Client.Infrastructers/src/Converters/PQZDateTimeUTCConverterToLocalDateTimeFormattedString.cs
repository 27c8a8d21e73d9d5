/*
 * Formats a UTC PQZDateTime as text in local time, using the user's chosen date-time format. The
 * pattern comes from LocalizationSettings.Instance.TimeFormatProvider and the offset from
 * LocalizationSettings.Instance.UtcOffset, so the output follows those shared settings at call
 * time. The parameter picks the pattern and can skip the local conversion. The MinValue and
 * MaxValue sentinels become empty text, and non-PQZDateTime input becomes null.
 */
using System;
using System.Windows.Data;
using TelroLor;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;



namespace FENROBEX.Client.Infrastructers.Converters
{
    /// <summary>
    /// Class converts UTC date to local formatted date string.
    /// </summary>
    public class PQZDateTimeUTCConverterToLocalDateTimeFormattedString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is PQZDateTime)
            {
                PQZDateTime utsDateTime = (PQZDateTime)value;

                // The check compares raw ticks with PQZDateTime.MinValue and MaxValue and treats
                // both extremes as no time. Either one returns an empty string before any
                // formatting or offset conversion.
                if (utsDateTime.TicksTelroLor == PQZDateTime.MaxValue.TicksTelroLor || utsDateTime.TicksTelroLor == PQZDateTime.MinValue.TicksTelroLor)
                {
                    return string.Empty;
                }

                // This default pattern is used when the parameter is null or is not one of the
                // strings recognized below.
                string formattedString = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDatesAndLongTimes, true);


                if (parameter != null)
                {
                    switch (parameter.ToString())
                    {

                        case "eventsFormat":
                            formattedString = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.EventDateTimeFormat, true);
                            break;
                        case "pqFormat":
                            formattedString = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.PowerQualityFormat, true);
                            break;
                        // "ignoreLocal" returns at once, formatting the stored UTC value with the
                        // default pattern and no offset. It is the only case that skips the
                        // conversion below.
                        case "ignoreLocal":
                            formattedString = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDatesAndLongTimes, true);
                            return utsDateTime.ToString(formattedString);
                        default:
                            break;

                    }
                }

                // In all other cases the UTC value is converted through the shared UtcOffset
                // before formatting, so the text shows local time.
                PQZDateTime local = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(utsDateTime);

                return local.ToString(formattedString);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
