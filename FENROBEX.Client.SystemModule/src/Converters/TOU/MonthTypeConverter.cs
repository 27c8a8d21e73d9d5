/*
 * Converts between MonthNames and its integer value for a WPF binding. Convert parses the value's
 * text as a MonthNames name or number and returns the int. ConvertBack casts an
 * integer-convertible value back to MonthNames.
 */
using FENROBEX.Data.TOU.Enums;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters.TOU
{
    public class MonthTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {          
            MonthNames res = (MonthNames)0;
            // Enum.TryParse also accepts numeric text, so "3" gives (MonthNames)3 and returns 3.
            // When parsing fails, the zero member is returned as the enum itself, not as an int.
            if (Enum.TryParse(value.ToString(), out res))
                return (int)res;
            else
                return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            MonthNames month = (MonthNames)0;
            // Any conversion failure leaves month at zero, so bad input binds as (MonthNames)0.
            try
            {
                month = (MonthNames)System.Convert.ToInt32(value);
            }
            catch (System.Exception)
            {             
            }
  
            return month;
        }

    }
}
