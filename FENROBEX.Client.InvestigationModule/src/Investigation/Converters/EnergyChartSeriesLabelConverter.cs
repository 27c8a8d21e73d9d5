/*
 * Reformats a series label whose text is a number followed by two space-separated parts. The
 * number is formatted with the user's localization settings, and anything else is returned
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;

namespace FENROBEX.Client.Investigation.Converters
{
	public class EnergyChartSeriesLabelConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}

			// Starts as the original text, so the empty catch below returns the label unchanged.
			string sValue = value.ToString();

			try
			{
				string[] array = value.ToString().Split(' ');

				double valueNumber;
				// If the first part is not a number, the plain text is returned.
				if (!double.TryParse(array[0], out valueNumber))
				{
					return value.ToString();
				}

				// The second part is glued to the formatted number with no space and the third
				// follows after a space. For "12.5 k Wh" the result is the formatted 12.5, then "k
				// Wh". With fewer than three parts, indexing throws and the catch keeps the
				// original text.
				sValue = NumericFormatUtils.Format(valueNumber, "", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces, null, true) + array[1] + " " + array[2];				
			}
			catch
			{
				// just return value as it is
			}

			return sValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
