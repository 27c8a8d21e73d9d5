/*
 * Turns a chart display type into a translated description string for one-way WPF bindings. If the
 * value's text is not a chart display type name, the result is an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.Converters
{
	public class ChartDisplayTypeToChartDescriptionConverter : IValueConverter
	{
		private const string CODE_PREFIX = "Investigation_ChartDescription_";

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string chartDescription = string.Empty;
			ChartDisplayType chartDisplayType;
			// The value is parsed from its text, so either the enum itself or its name string is
			// accepted.
			if (Enum.TryParse<ChartDisplayType>(value.ToString(), out chartDisplayType))
			{
				string translationCode = CODE_PREFIX + chartDisplayType.ToString();
				// The key is the prefix plus the enum name, e.g. Trend gives
				// "Investigation_ChartDescription_Trend". The fallback is the enum description
				// followed by " chart".
				chartDescription = TranslationManager.Instance.TranslateOrSetDefault(translationCode, EnumHelper.Description(chartDisplayType) + " chart");
			}

			return chartDescription;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
