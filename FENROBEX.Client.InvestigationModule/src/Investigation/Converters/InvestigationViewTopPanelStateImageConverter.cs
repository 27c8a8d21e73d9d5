/*
 * Does the same selected/unselected image choice for a single binding. The bound value is the
 * selection flag and the base image name comes from the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.Investigation.Converters
{
	public class InvestigationViewTopPanelStateImageConverter : IValueConverter
	{
		private const string MODULE_RESOURCES_PATH = "Resources_FENROBEX.Client.InvestigationModule\\";
		private const string SELECTED_PREFIX = "Selected";
		private const string UNSELECTED_PREFIX = "Unselected";
		private const string IMAGE_EXTENSION = ".png";

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			BitmapImage image = null;

			bool isSelected = (bool)value;
			// A missing ConverterParameter gives null here and the converter returns no image.
			string resourceName = (string)parameter;

			if (!String.IsNullOrEmpty(resourceName))
			{
				string prefix = isSelected ? SELECTED_PREFIX : UNSELECTED_PREFIX;
				// For example, parameter "Zoom" with a true value loads
				// "Resources_FENROBEX.Client.InvestigationModule\ZoomSelected.png".
				image = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + resourceName + prefix + IMAGE_EXTENSION);
			}

			return image;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
