/*
 * WPF converter that turns a compliance result into a text brush. Fail gives red,
 * FailByTargetComplianceNoAnalysis gives dark orange, and both pass variants give green. Any other
 * enum value, and any input that is not a ComplianceResultEnum, gives gray. A new brush is built
 * on every call, and ConvertBack throws, so bindings must be one-way.
 */
using FENROBEX.Data.PowerQuality.Enums;

namespace FENROBEX.Client.PQModule.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    public class ComplianceStatusToForegroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ComplianceResultEnum)
            {
                ComplianceResultEnum tempCompResult = (ComplianceResultEnum)value;
                switch (tempCompResult)
                {
                    case ComplianceResultEnum.Fail:
                        return new SolidColorBrush(Colors.Red);
                    case ComplianceResultEnum.FailByTargetComplianceNoAnalysis:
                        return new SolidColorBrush(Colors.DarkOrange);
                    case ComplianceResultEnum.Pass:
                    // Pass and PassByAssessedTimeNoAnalysis fall through to share one green brush.
                    case ComplianceResultEnum.PassByAssessedTimeNoAnalysis:
                        return new SolidColorBrush(Colors.Green);
                    default:
                        return new SolidColorBrush(Colors.Gray);
                }
            }
            else
            {
                return new SolidColorBrush(Colors.Gray);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
