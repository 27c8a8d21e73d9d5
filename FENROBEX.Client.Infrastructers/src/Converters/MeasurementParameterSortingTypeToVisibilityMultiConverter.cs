/*
 * Makes the same visibility choice as the single-value sort-mode converter, but for a
 * MultiBinding. Only the first bound value is read as the sort mode, and the string parameter
 * names the element. The mode-to-name lists are the same as that converter's, so a change to one
 * mode's list belongs in both. Visible is returned only for a listed name; every other case,
 * including a null first value, is Collapsed.
 */
using System;
using System.Globalization;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class MeasurementParameterSortingTypeToVisibilityMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {

            System.Windows.Visibility visibility = System.Windows.Visibility.Collapsed;
            // As in the single-value version, a non-string parameter fails this cast, and null
            // matches no name.
            string type = (string)parameter;
            MeasurementParameterSortingType sortType;
            // Only value[0] decides, so the array must hold at least one element. Later bindings
            // are never read, but WPF still runs Convert again when any of them changes.
            if (value[0] != null && Enum.TryParse<MeasurementParameterSortingType>(value[0].ToString(), out sortType))
            {

                switch (sortType)
                {
                    case MeasurementParameterSortingType.ByChannel:
                        if (type == "Channels" || type == "BasedOn" || type == "Quantity" || type == "Groups")
                        {
                            visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            visibility = System.Windows.Visibility.Collapsed;
                        }
                        break;
                    case MeasurementParameterSortingType.Phases:
                        // Phases shows the widest set, six names, including "Network" and
                        // "Feeder", which no other mode shows.
                        if (type == "Network" || type == "Feeder" || type == "Phases" || type == "BasedOn" || type == "Quantity" || type == "Groups")
                        {
                            visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            visibility = System.Windows.Visibility.Collapsed;
                        }
                        break;
                    case MeasurementParameterSortingType.Custom:
                        if (type == "CustomParameter" || type == "BasedOn" || type == "Quantity")
                        {
                            visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            visibility = System.Windows.Visibility.Collapsed;
                        }
                        break;
                    default:
                        break;
                }
            }

            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // ConvertBack throws, so this MultiBinding cannot push values back to its sources.
            throw new NotImplementedException();
        }
    }
}
