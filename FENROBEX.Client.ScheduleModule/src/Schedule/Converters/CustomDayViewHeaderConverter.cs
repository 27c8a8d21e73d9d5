/*
 * Formats a bound DateTime as a day-view header in the application's chosen language.
 */
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.Schedule.Converters
{
    public class CustomDayViewHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The culture argument from the binding is ignored. The language comes from
            // LocalizationSettings, so headers follow the app setting even when the binding's
            // culture differs.
            CultureInfo currentCulture = new CultureInfo(LocalizationSettings.Instance.CurrentLanguage.Language); 
            // The "dddd, dd MMMM" pattern gives the full weekday name, a two-digit day and the
            // full month name, for example "Tuesday, 05 March" under English.
            return ((DateTime)value).ToString("dddd, dd MMMM", currentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
