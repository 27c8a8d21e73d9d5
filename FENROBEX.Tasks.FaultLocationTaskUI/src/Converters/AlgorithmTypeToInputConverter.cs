/*
 * Turns an AlgorithmType value into a WPF Visibility, so that input controls bound to the selected
 * algorithm are shown or hidden. The converter parameter lets one binding get a different answer
 * for the same value. Only one-way conversion is supported.
 */
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using System;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Tasks.FaultLocationTaskUI.Converters
{
    public class AlgorithmTypeToInputConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is AlgorithmType) {
                switch ((AlgorithmType)value) {
                    case AlgorithmType.MinMagnitude:
                    case AlgorithmType.Two_Ended_W_Sigma:{
                            return Visibility.Collapsed;
                    }
                    case AlgorithmType.EquivalentLumpedModel:
                        return Visibility.Visible;
                    default: {
                            // Algorithms not named above, such as X_To_Y, MaxDeltaAngle or
                            // Two_Ended, show their inputs. The one exception is a binding that
                            // passes the parameter "locationCorrection", which hides them.
                            if (parameter != null && parameter.ToString() == "locationCorrection")
                                return Visibility.Collapsed;
                            return Visibility.Visible;
                    }
                }
            }
            // A null value, or any value that is not an AlgorithmType, hides the control.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
