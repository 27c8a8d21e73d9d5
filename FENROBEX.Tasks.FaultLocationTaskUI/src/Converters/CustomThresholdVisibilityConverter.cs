/*
 * Shows a bound control only while the threshold nominal method is Custom. It hides the control
 * for BasedOnSystemNominal, and for null or any value of another type. Converting back throws.
 */
using FENROBEX.Tasks.FaultLocationTaskUI.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Tasks.FaultLocationTaskUI.Converters {
    class CustomThresholdVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture){
            if (value is ThresholdNominalMethod) {
                if((ThresholdNominalMethod)value == ThresholdNominalMethod.Custom)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
            return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
