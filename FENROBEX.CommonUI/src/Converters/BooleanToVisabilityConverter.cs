/*
 * Converts a bool to a Visibility for a binding, and back again. The converter parameter picks the
 * direction: "visibleOnTrue" shows the element for true, and any other parameter, null included,
 * shows it for false.
 */
namespace FENROBEX.CommonUI.Converters
{
    using System;
    using System.Windows.Data;
    using System.Windows;

    public class BooleanToVisabilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var p = (string)parameter;

            if (value is bool)
            {
                var boolValue = (bool)value;

                if (targetType == typeof(Visibility))
                {
                    if (p == "visibleOnTrue")
                        return boolValue ? Visibility.Visible : Visibility.Collapsed;
                    else
                        return boolValue ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            // Values that are not bool are returned unchanged, and so are bool values bound to a
            // target type other than Visibility.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden, or any parameter other than the two names, falls through to true.
            if ((Visibility)value == Visibility.Visible && (string)parameter == "visibleOnTrue")
                return true;
            else
            if ((Visibility)value == Visibility.Visible && (string)parameter == "visibleOnFalse")
                return false;
            else

            if ((Visibility)value == Visibility.Collapsed && (string)parameter == "visibleOnTrue")
                return false;
            else
            if ((Visibility)value == Visibility.Collapsed && (string)parameter == "visibleOnFalse")
                return true;

            return true;
        }
    }
}
