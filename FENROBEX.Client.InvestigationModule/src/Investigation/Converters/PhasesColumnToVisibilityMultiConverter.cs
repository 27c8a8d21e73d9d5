namespace FENROBEX.Client.Investigation.Converters
{
    using FENROBEX.CommonUI.Enums;
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class PhasesColumnToVisibilityMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            var returnV = Visibility.Collapsed;

            ////phase grouping algo - phase-by-phase or total phasor, phase grouping algo
            if (values != null)
            {
                MeasurementParameterSortingType measurementParamSortingType;

                // Visible only when sorting is phase-first and the second value parses as any
                // chart display type.
                if (Enum.TryParse(values[0].ToString(), out measurementParamSortingType) && measurementParamSortingType == MeasurementParameterSortingType.ParameterSortedByPhaseFirst)
                {
                    // This value is overwritten by TryParse; only whether the parse succeeds
                    // matters.
                    ChartDisplayType chartYAxisType = ChartDisplayType.AmplitudeDrop;//do not need it to be anything specific
                    if (Enum.TryParse(values[1].ToString(), out chartYAxisType))
                    {
                        returnV = Visibility.Visible;
                    }
                }
            }

            return returnV;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Returns new not implemented exception</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
