/*
 * Maps an enum value to a bool that says whether it equals the member named by the converter
 * parameter, and maps true back to that member.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.CommonUI.Converters
{
    public class EnumBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // An undefined value gives UnsetValue before the parameter is parsed, e.g. a
            // combination of flags or a cast integer that names no member.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            if ((bool)value)
                return Enum.Parse(targetType, parameterString);

            // A false value leaves the bound source unchanged instead of clearing it.
            return Binding.DoNothing;
        }
    }
}
