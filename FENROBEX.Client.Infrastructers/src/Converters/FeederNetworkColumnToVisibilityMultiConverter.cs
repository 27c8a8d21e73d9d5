/*
 * Multi-binding converter that gives Visible only when the sort direction in the first value is
 * Upstream and the second value is false. Every other case gives Collapsed. The parameter is cast
 * to string, so it must be a string or null, or the cast throws.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class FeederNetworkColumnToVisibilityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;

            string selectedColumn = (string)parameter;

            MeasurementParameterSortingType sortingDirection;

            // The direction is parsed from the ToString text of values[0], so either the enum
            // itself or its name works. If values[0] is null, the ToString call throws. A failed
            // parse keeps Collapsed.
            if (values != null)
            {
                if (Enum.TryParse(values[0].ToString(), out sortingDirection))
                {
                    switch (sortingDirection)
                    {
                        // None and Unspecified end the same way as the default branch, with
                        // Collapsed.
                        case MeasurementParameterSortingType.None:
                            break;

                        case MeasurementParameterSortingType.Unspecified:
                            result = Visibility.Collapsed;
                            break;

                        case MeasurementParameterSortingType.Upstream:
                            // values[1] must be a boxed bool. For example, Upstream with false
                            // gives Visible, and Upstream with true stays Collapsed.
                            if (!(bool)(values[1]))
                            {
                                result = Visibility.Visible;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }


            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
