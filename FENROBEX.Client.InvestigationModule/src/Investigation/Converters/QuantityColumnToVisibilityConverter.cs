/*
 * Shows the quantity column only for chart types that plot a quantity.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Investigation.Converters
{
	public class QuantityColumnToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Visibility visibility = Visibility.Collapsed;

			ChartDisplayType chartDisplayType;
			if (value != null && Enum.TryParse<ChartDisplayType>(value.ToString(), out chartDisplayType))
			{
				// The seven listed types become Visible. Any other parsed type, a null value or
				// unparsable text leaves the column collapsed.
				switch (chartDisplayType)
				{
					case ChartDisplayType.Trend:
					case ChartDisplayType.FFT:
					case ChartDisplayType.RMS:
					case ChartDisplayType.Harmonics:
					case ChartDisplayType.Histogram:
					case ChartDisplayType.Waveform:
					case ChartDisplayType.Chart3D:
						visibility = Visibility.Visible;
						break;
				}
			}

			return visibility;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
