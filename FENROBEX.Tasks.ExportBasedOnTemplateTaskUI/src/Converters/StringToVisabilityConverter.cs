/*
 * Maps a bound string to a WPF Visibility. Null or empty text collapses the element, and any other
 * text shows it. When the converter parameter is "visibleOnEmpty", that rule is inverted. Values
 * that are not strings, and target types other than Visibility, pass through unchanged. Converting
 * back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.Converters
{
    class StringToVisabilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter is accepted, but a parameter of any non-string type makes this cast
            // throw InvalidCastException.
            string converterParameter = (string) parameter;
            if (value is string)
            {
                string inputValue = (string) value;
                if (targetType == typeof (Visibility))
                {
                    if (converterParameter == "visibleOnEmpty")
                    {
                        return (string.IsNullOrEmpty(inputValue)) ? Visibility.Visible : Visibility.Collapsed;
                    }
                    return (string.IsNullOrEmpty(inputValue)) ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
