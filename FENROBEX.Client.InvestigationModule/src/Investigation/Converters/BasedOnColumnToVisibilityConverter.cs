namespace FENROBEX.Client.Investigation.Converters
{
    using FENROBEX.CommonUI.Enums;
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class BasedOnColumnToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Returns objects based on the value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed is the default for null, unparsable or unlisted chart types.
            var returnV = Visibility.Collapsed;

            ChartDisplayType chartYAxisType;
            // Parses by name, so the value may be the enum itself or its string form.
            if (value!= null && Enum.TryParse(value.ToString(), out chartYAxisType))
            {
                switch (chartYAxisType)
                {
                    case ChartDisplayType.AmplitudeDrop:
                    case ChartDisplayType.PercentageDeviation:
                    case ChartDisplayType.LinePeakPhasor:
                    case ChartDisplayType.LinePeakPercentageDeviation:
                    case ChartDisplayType.LinePeakTrend:
                    case ChartDisplayType.LinePeakAmplitudeDrop:
                        // These amplitude, deviation and line-peak types show the column only in
                        // RMS value based calculation mode.
                        if (FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.CalculationBaseMode == CalculationBaseMode.RmsValueBasedCalculation)
                        {
                            returnV = Visibility.Visible;
                        }

                        break;
                    // Line grid types always show the column, whatever the calculation mode.
                    case ChartDisplayType.LineGridPhasor:
                    case ChartDisplayType.LineGridTrend:
                        returnV = Visibility.Visible;
                        break;                 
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
        /// <returns>Returns Not Implemented Exception.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
