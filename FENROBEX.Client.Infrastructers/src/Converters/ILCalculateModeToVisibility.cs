/*
 * Shows an element only when the bound CalcMode matches the parameter text, "Auto" for Auto and
 * "Manual" for Manual. Any other mode, parameter or value type gives Hidden. The match is
 * case-sensitive, unlike ILCalculateTypeToBoolean, which lowercases. The converter works one way
 * only, because ConvertBack throws.
 */
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using System;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ILCalculateModeToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null parameter becomes an empty string, which matches neither mode, so the result
            // is Hidden.
            string strParameter = parameter == null ? string.Empty : parameter.ToString();

            if (value is CalcMode)
            {
                switch ((CalcMode)value)
                {
                    case CalcMode.Auto:
                        if (strParameter == "Auto")
                        {
                            return Visibility.Visible;
                        }
                        break;

                    case CalcMode.Manual:
                        if (strParameter == "Manual")
                        {
                            return Visibility.Visible; ;
                        }
                        break;

                    default:
                        break;
                }

                return Visibility.Hidden;
            }

            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
