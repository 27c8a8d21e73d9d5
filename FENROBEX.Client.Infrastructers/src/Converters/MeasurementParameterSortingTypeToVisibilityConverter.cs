/*
 * Decides whether a UI element tied to one grouping column is shown for the current
 * measurement-parameter sort mode. The bound value gives the sort mode and the converter parameter
 * names the element, for instance "Channels" or "Feeder". The element is Visible only if its name
 * is in that mode's list; otherwise it is Collapsed. Collapsed is also the result for null,
 * unparsable or unlisted sort values.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class MeasurementParameterSortingTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            System.Windows.Visibility visibility = System.Windows.Visibility.Collapsed;
            // The parameter must be a string or null, and any other type fails this cast. A null
            // or unknown name matches no list, so the element stays Collapsed.
            string type = (string)parameter;

            MeasurementParameterSortingType sortType;
            // Parsing value.ToString() accepts the enum itself or its name as a string, so a
            // string source property also works. A numeric string parses too; if it is not a
            // listed member, it reaches the default case and stays Collapsed.
            if (value != null && Enum.TryParse<MeasurementParameterSortingType>(value.ToString(), out sortType))
            {
                switch (sortType)
                {
                    // Example: ByChannel with parameter "Channels" gives Visible, while ByChannel
                    // with "Feeder" gives Collapsed, because "Feeder" is listed only for Phases.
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
                        // Custom has the shortest list: "Groups", which the other two modes show,
                        // is Collapsed here.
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

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
