/*
 * Turns a multi-binding of a sorting type and a flag into a column visibility. The result is
 * Visible only for ByNetworkFeeder paired with a boxed false, and Collapsed in every other case,
 * including a null values array.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FENROBEX.CommonUI.ExportWizard.Converters
{
    public class FeederNetworkColumnToVisibilityMultiConverter : IMultiValueConverter
    {

        #region Public Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            string status = (string)parameter;

            MeasurementParameterSortingType sortingType;

            // Nothing is read unless the array exists. For ByNetworkFeeder it must hold at least
            // two items, since values[1] is indexed.
            if(values != null ){
                // Parsing values[0].ToString() accepts an enum value or its name. For example,
                // {ByNetworkFeeder, true} stays Collapsed, while {ByNetworkFeeder, false} becomes
                // Visible.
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
                                // values[1] counts only when it is a boxed bool; an unset
                                // binding value leaves the column collapsed.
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
        /// Converting back is not supported and throws, so bindings using this converter must be
        /// one-way.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
