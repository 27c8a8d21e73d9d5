/*
 * Maps a compliance result to a foreground brush for WPF bindings: Fail is red, Pass is green, and
 * the four no-result states are gray. Input that is not a ComplianceResultEnum, null included,
 * yields null instead of a brush, so the target property receives null.
 */
using System;
using System.Windows.Data;
using FENROBEX.Data.PowerQuality.Enums;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ComplianceStatusToForegroundConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is FENROBEX.Data.PowerQuality.Enums.ComplianceResultEnum)
            {
                FENROBEX.Data.PowerQuality.Enums.ComplianceResultEnum compStatus = (FENROBEX.Data.PowerQuality.Enums.ComplianceResultEnum)value;
                switch (compStatus)
                {
                    case ComplianceResultEnum.Fail:
                        return System.Windows.Media.Brushes.Red;
                    case ComplianceResultEnum.Pass:
                        return System.Windows.Media.Brushes.Green;
                    case ComplianceResultEnum.NotApplicable:
                    case ComplianceResultEnum.NoData:
                    case ComplianceResultEnum.NotCalculated:
                    case ComplianceResultEnum.UnknownStatus:
                        return System.Windows.Media.Brushes.Gray;
                    // Any other value of the enum, including an undefined number cast to it, is
                    // shown red like Fail.
                    default:
                        return System.Windows.Media.Brushes.Red;
                }
            }

            return null;
   
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter works one way only: a brush cannot be mapped back to a status, so a
            // two-way binding throws here.
            throw new NotImplementedException();
        }
    }
}
