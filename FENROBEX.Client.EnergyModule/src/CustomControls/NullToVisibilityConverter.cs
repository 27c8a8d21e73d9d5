/*
 * Shows an element only when its bound value is a non-null reference.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace FENROBEX.Client.EnergyModule.CustomControls
{
    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only null collapses; false, an empty string or DependencyProperty.UnsetValue are
            // non-null and give Visible.
            return value == null ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
