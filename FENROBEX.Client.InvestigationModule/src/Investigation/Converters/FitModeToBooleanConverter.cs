/*
 * Maps the fit mode to a checkbox-style boolean in both directions.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Globalization;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.Investigation.Converters
{
	public class FitModeToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool isFit = false;

			if (value != null)
			{
				// Compares by name, so both the enum and its string form are accepted, and null
				// gives false.
				isFit = value.ToString() == FitModeEnum.Fit.ToString();
			}

			return isFit;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			FitModeEnum fitMode = FitModeEnum.Normal;

			// A null or false value maps back to Normal.
			if (value != null && (bool)value)
			{
				fitMode = FitModeEnum.Fit;
			}

			return fitMode;
		}	
	}
}
