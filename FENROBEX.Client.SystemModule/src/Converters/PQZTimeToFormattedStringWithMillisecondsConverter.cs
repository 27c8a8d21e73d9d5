/*
 * Formats a PQZDateTime for display in a WPF binding. The value is first shifted by
 * LocalizationSettings.Instance.UtcOffset.ConvertFromUTC, then formatted with the default
 * date-time format string from the shared TimeFormatProvider. The MaxValue and MinValue extremes
 * become an empty string. Any other input type, or any exception during lookup or formatting,
 * becomes null. ConvertBack throws.
 */
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using TelroLor;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters
{
    public class PQZTimeToFormattedStringWithMillisecondsConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            if (value is PQZDateTime)
            {
                try
                {
                    PQZDateTime pqzDateTime = (PQZDateTime)value;
                    // Both extremes are compared by TicksTelroLor, so a value at either bound
                    // shows as blank and is never passed to the offset conversion.
                    if (pqzDateTime.TicksTelroLor == PQZDateTime.MaxValue.TicksTelroLor ||
                        pqzDateTime.TicksTelroLor == PQZDateTime.MinValue.TicksTelroLor)
                    {
                        return string.Empty;
                    }
                    var formatString = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.dateTimeFormatDefault, true);
                    PQZDateTime newDate = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(pqzDateTime);
                    return newDate.ToString(formatString);
                }
                catch (Exception)
                {
                }
                // Reached only after an exception was caught above, so a failure in the settings,
                // the offset or the formatting shows as null instead of propagating out of the
                // converter.
                return null;
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
