/*
 * Multi-binding converter that gives false if any bound value is a false bool and true otherwise;
 * it converts one way only.
 */
using System;
using System.Windows.Data;

namespace FENROBEX.Tasks.UnitMaintenanceTaskUI.Converters
{
    public class BoolToEnableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (var value in values)
            {
                // Entries that are not bools are skipped, so an empty or all-non-bool array gives
                // true.
                if (value is bool &&  !(bool)value)
                {
                    return false;
                }
            }
            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
