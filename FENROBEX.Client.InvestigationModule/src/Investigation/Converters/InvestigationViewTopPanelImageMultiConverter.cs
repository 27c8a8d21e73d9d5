/*
 * Chooses a top panel image from two bound values, a selection flag and a base resource name. It
 * loads the selected or unselected variant of that image.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Utils;
using System.Globalization;

namespace FENROBEX.Client.Investigation.Converters
{
	public class InvestigationViewTopPanelImageMultiConverter : IMultiValueConverter
	{
		private const string MODULE_RESOURCES_PATH = "Resources_FENROBEX.Client.InvestigationModule\\";
		private const string SELECTED_PREFIX = "Selected";
		private const string UNSELECTED_PREFIX = "Unselected";
		private const string IMAGE_EXTENSION = ".png";

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{			
			BitmapImage image = null;

			// A multi-binding must supply the bool first and the string second; other types make
			// the casts throw.
			bool isSelected = (bool)values[0];
			string resourceName = (string)values[1];

			if (!String.IsNullOrEmpty(resourceName))
			{
				string prefix = isSelected ? SELECTED_PREFIX : UNSELECTED_PREFIX;
				// The state word follows the name, so "Zoom" with true loads
				// "Resources_FENROBEX.Client.InvestigationModule\ZoomSelected.png" and with false
				// "ZoomUnselected.png".
				image = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + resourceName + prefix + IMAGE_EXTENSION);
			}

			return image;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
