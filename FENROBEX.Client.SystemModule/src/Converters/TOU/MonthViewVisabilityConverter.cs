/*
 * Shows a day-name element only for the day that starts the week. With the parameter
 * "DaysNamesStartsAtSunday", a DayType of Sunday is Visible; with any other parameter, Monday is
 * Visible. Every other day is Collapsed. The Visibility result is given only when the value is a
 * DayType and the target type is Visibility; otherwise the value comes back unchanged. ConvertBack
 * throws.
 */
using FENROBEX.Data.TOU.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters.TOU
{
    /// <summary>
    /// MonthViewVisabilityConverter converts DayType=0 if parameter='DaysNamesStartsAtSunday' 
    /// or DaysType=1 for any other parameter to visibility.Visible,
    /// any other DayType returns visibility.Collapsed
    /// </summary>
    public class MonthViewVisabilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast requires the parameter to be a string or null, and a null parameter takes
            // the Monday branch.
            if((string)parameter == "DaysNamesStartsAtSunday")
            {
                if(value is DayType)
                {
                    DayType day = (DayType)value;
                    if (targetType == typeof(Visibility))
                    {
                        return day == DayType.Sunday ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                return value;

            }
            else
            {
                if (value is DayType)
                {
                    DayType day = (DayType)value;
                    if (targetType == typeof(Visibility))
                    {
                        return day == DayType.Monday ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                return value;

            }


        }
    
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
