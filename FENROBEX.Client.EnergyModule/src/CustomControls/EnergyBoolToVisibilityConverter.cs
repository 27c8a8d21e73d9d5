/*
 * Maps a bool binding to Visible when true and to Collapsed otherwise; the multi-binding form
 * shows the element only when every value is true, and null or DependencyProperty.UnsetValue
 * counts as false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Linq;

namespace FENROBEX.Client.EnergyModule.CustomControls
{
    public class EnergyBoolToVisibilityConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value != DependencyProperty.UnsetValue && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // All returns true on an empty array, so no values gives Visible, while {true, false}
            // gives Collapsed; any value that is not null, not UnsetValue and not a bool makes the
            // cast throw.
            return values.All(v => v != null && v != DependencyProperty.UnsetValue && (bool)v) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
