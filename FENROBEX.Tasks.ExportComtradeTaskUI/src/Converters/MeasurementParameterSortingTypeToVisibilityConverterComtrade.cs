/*
 * Turns a sorting type (the bound value) and a section name (the converter parameter) into Visible
 * or Collapsed. This lets one binding per section show it only under the sorting modes that list
 * it. The conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using FENROBEX.CommonUI.Enums;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.Converters
{
    public class MeasurementParameterSortingTypeToVisibilityConverterComtrade : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Collapsed is the fallback in every case not listed below: a null value, a value that
            // does not parse, an enum member with no case, or a parameter missing from that case's
            // list.
            var currentVisibility = Visibility.Collapsed;
            // A null parameter matches no name and gives Collapsed, but a parameter that is not a
            // string makes this cast throw.
            var visibleParameter = (string)parameter;

            if (value != null)
            {
                // Going through ToString() lets the value be either the enum itself or its name.
                // For example, "Sequence" with parameter "Phases" gives Visible, while "Sequence"
                // with "Channels" gives Collapsed.
                if (Enum.TryParse(value.ToString(), out MeasurementParameterSortingType currentAggregatedMeasurementType))
                {
                    switch (currentAggregatedMeasurementType)
                    {
                        case MeasurementParameterSortingType.Type:
                            if (visibleParameter == "BasedOn" || visibleParameter == "Channels" || visibleParameter == "Groups")
                                currentVisibility = Visibility.Visible;
                            break;
                        case MeasurementParameterSortingType.Sequence:
                            if (visibleParameter == "Phases" || visibleParameter == "Groups")
                                currentVisibility = Visibility.Visible;
                            break;
                        case MeasurementParameterSortingType.Custom:
                            if (visibleParameter == "CustomParameter" || visibleParameter == "BasedOn")
                                currentVisibility = Visibility.Visible;
                            break;

                    }
                }
            }

            return currentVisibility;
        }

        /// <summary>
        /// Any binding that uses this converter must stay one-way, because pushing a value back to
        /// the source throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
