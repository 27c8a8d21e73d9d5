/*
 * Chooses the visibility of template editor fields from the parameters template type and a field
 * name passed as the converter parameter. Each template type shows a different subset of Name,
 * InvestigationEvents, Event and Unit.
 */
using FENROBEX.CommonUI.Template;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Investigation.Converters
{
	public class TemplateTypeTovisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Values that are not a template type, including null, return null instead of a
			// Visibility.
			if (!(value is ParametersTemplateType))
			{
				return null;
			}

			ParametersTemplateType type = (ParametersTemplateType)value;

			// Without a field name there is nothing to decide, so null is returned.
			if(parameter == null)
			{
				return null;
			}

			string parameterStr = parameter.ToString();

			switch (type)
			{
				// Parameter-style templates show Name and InvestigationEvents and hide Event and
				// Unit.
				case ParametersTemplateType.Parameters:
				case ParametersTemplateType.DisturbancesParameters:
					switch (parameterStr)
					{
						case "Name":
						case "InvestigationEvents":
							return Visibility.Visible;
						case "Event":
						case "Unit":
							return Visibility.Collapsed;
					}
					break;

				// Channel templates show only the Unit field.
				case ParametersTemplateType.Channels:
					switch (parameterStr)
					{
						case "Name":
							return Visibility.Collapsed;
						case "InvestigationEvents":
							return Visibility.Collapsed;
						case "Event":
							return Visibility.Collapsed;
						case "Unit":
							return Visibility.Visible;
					}
					break;

				// Touple templates show only the Event field.
				case ParametersTemplateType.Touples:
					switch (parameterStr)
					{
						case "Name":
						case "InvestigationEvents":
							return Visibility.Collapsed;
						case "Event":
							return Visibility.Visible;
						case "Unit":
							return Visibility.Collapsed;
					}
					break;
			}

			// Reached for any other field name or template type, which yields null rather than
			// Visible or Collapsed.
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
