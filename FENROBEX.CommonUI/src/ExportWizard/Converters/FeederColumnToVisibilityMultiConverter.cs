/*
 * A multi-binding converter that shows a column only when the first bound value names
 * ByNetworkFeeder and the second is a boxed false. Every other combination, and a null values
 * array, yields Collapsed.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FENROBEX.CommonUI.ExportWizard.Converters
{
    public class FeederColumnToVisibilityMultiConverter : IMultiValueConverter
    {

        #region Public Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            string status = (string)parameter;

            MeasurementParameterSortingType sortingType;

            if (values != null)
            {
                // values[0] is turned into text before parsing, so both an enum value and its name
                // match, and it must not be null because ToString is called on it. For example,
                // {"ByNetworkFeeder", false} gives Visible, while {"ByChannel", false} gives
                // Collapsed.
                if (Enum.TryParse(values[0].ToString(), out sortingType))
                {

                    switch (sortingType)
                    {
                        case MeasurementParameterSortingType.ByAdditional:
                            break;
                        case MeasurementParameterSortingType.ByChannel:
                            visibility = Visibility.Collapsed;
                            break;
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            {
                                // values[1] must be a boxed bool; anything else leaves the column collapsed.
                                if (values[1] is bool && !(bool)values[1])
                                {
                                    visibility = Visibility.Visible;
                                };
                                break;
                            }
                        default:
                            break;
                    }

                }
            }
            return visibility;
        }

        /// <summary>
        /// Only one-way bindings are supported; any attempt to push a value back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
