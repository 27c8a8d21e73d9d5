using FENROBEX.Data.FileProcess;
using System;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters
{
    /// <summary>
    /// Converts CalculationStateEnum to Visibility
    /// the converter get parameter that can be "message" or any string,
    /// if the string != "message" the converter will set visibility
    /// for hiding on CalculationStateEnum.None and CalculationStateEnum.EngineReadFile other wise it 
    /// will set value to visible
    /// </summary>
    public class ProcessFileStateToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Reutrns the visibility per the process state
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            // Values of any other type hide the element but keep its space.
            if (!(value is CalculationStateEnum))
            {
                return Visibility.Hidden;
            }
            bool reverseCondition = true;
            // As with the download converter, only an exact "message" flips the result.
            if (parameter != null && parameter.ToString() == "message")
            {
                reverseCondition = false;
            }
            CalculationStateEnum state = (CalculationStateEnum)value;
            switch (state)
            {
                case CalculationStateEnum.None:
                case CalculationStateEnum.EngineReadFile:
                    return reverseCondition ? Visibility.Hidden : Visibility.Visible;
                // These states are visible whatever the parameter is; only None and EngineReadFile
                // depend on it.
                case CalculationStateEnum.EngineProcessingFile:
                case CalculationStateEnum.WriteCalculatedInfo:
                case CalculationStateEnum.Analyze:
                    return Visibility.Visible;
                default:
                    // States not listed are hidden whatever the parameter is.
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            throw new NotImplementedException();
        }
    }
}
