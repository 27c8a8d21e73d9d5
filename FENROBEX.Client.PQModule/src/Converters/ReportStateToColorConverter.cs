/*
 * Chooses a text colour for a report generation state. The five failure, cancel and over-long
 * range states give red, and every other state gives a fixed hex colour. Input that is not a
 * ReportGenerateState, including null, gives null. A new brush is created on each call.
 * ConvertBack throws, so the converter supports one-way bindings only.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using FENROBEX.Client.PQModule.Data;

namespace FENROBEX.Client.PQModule.Converters
{
    public class ReportStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ReportGenerateState)
            {
                switch ((ReportGenerateState)value)
                {
                    case ReportGenerateState.FailedToCreateReport:
                    case ReportGenerateState.FailedToDownload:
                    case ReportGenerateState.FailedToGetUpdateFromTask:
                    case ReportGenerateState.CanceledByUser:
                    case ReportGenerateState.TimeRangeIsTooLong:
                        return new SolidColorBrush(Colors.Red);
                    default:
                        return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#638AAE"));
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
