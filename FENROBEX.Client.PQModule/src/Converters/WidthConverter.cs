/*
 * Computes a width as the first value minus the second minus 80 pixels of chart padding. For
 * example, 500 and 120 give 300, and 150 and 120 give -50. Values that are not doubles fail the
 * cast, and the converter then returns null.
 */
using System;
using System.Windows.Data;

namespace FENROBEX.Client.PQModule.Converters
{
    public class WidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                double input = (double)values[0];
                double rectangleControlSize = (double)values[1];
                double chartPadding = 80;
                return input - rectangleControlSize - chartPadding;
            }
            catch (Exception ex)
            {

            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
