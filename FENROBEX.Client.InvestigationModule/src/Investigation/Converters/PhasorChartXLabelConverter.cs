/*
 * Formats a phasor chart's angle axis label according to the workspace's angle mode setting.
 * Numeric text is converted, and any other text is returned unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Common.Units;

namespace FENROBEX.Client.Investigation.Converters
{
	public class PhasorChartXLabelConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}

			double rotateAngle;
			// Text that does not parse as a double is shown as it is.
			if (!double.TryParse(value.ToString(), out rotateAngle))
			{
				return value.ToString();
			}

			// The numbers' precision format comes from the localization settings, and the
			// angle-mode conversion is done by the shared investigation utility.
			string angle = CommonInvestigationUtils.ConvertAngleToPiStringAccordingAngeMode(rotateAngle, LocalizationSettings.Instance.NumberFormatSettings.NumbersPercisionFormat);
			
			// Only Radians and PiRadians get the radians unit description appended. Other modes
			// return the converted text with no unit added here.
			if (FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode == AngleModeEnum.Radians
				|| FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode == AngleModeEnum.PiRadians)
			{
				angle += EnumHelper.Description(UnitsEnum.STD_RADIANS);
			}
			
			return angle;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
