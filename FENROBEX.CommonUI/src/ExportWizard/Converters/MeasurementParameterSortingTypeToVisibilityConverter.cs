/*
 * Decides a control's visibility from the current sorting type and a string ConverterParameter
 * naming the control. ByAdditional shows CustomParameter and BasedOn; ByChannel shows Channels,
 * BasedOn and Groups; ByNetworkFeeder shows Phases and Groups. Everything else stays Collapsed,
 * including any other sorting type and a null value.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.CommonUI.ExportWizard.Converters
{
    public class MeasurementParameterSortingTypeToVisibilityConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            // The parameter must be a string or null. A null or unlisted name never matches, and
            // the comparisons below are case-sensitive.
            string status = (string)parameter;

            MeasurementParameterSortingType sortingType;

            if(value!=null)
                if(Enum.TryParse(value.ToString(),out sortingType))
                {
                 
                    switch (sortingType)
                    {
                        case MeasurementParameterSortingType.ByAdditional:
                            {
                                if(status == "CustomParameter"|| status=="BasedOn")
                                    visibility = Visibility.Visible;
                                break;
                            }
                        // For example, value ByChannel with parameter "Groups" gives Visible,
                        // while ByAdditional with "Groups" gives Collapsed.
                        case MeasurementParameterSortingType.ByChannel:
                            if(status == "Channels"||status=="BasedOn" || status=="Groups")
                                visibility = Visibility.Visible;
                            break;
                        case MeasurementParameterSortingType.ByNetworkFeeder:
                            if (status == "Phases" ||  status == "Groups")
                                visibility = Visibility.Visible;
                            break;
                        default:
                            break;
                    }
                }

            return visibility;
        }

        /// <summary>
        /// One-way only; this throws if a binding tries to convert back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
