/*
 * Loads a top panel image whose file name is taken directly from the bound string, for one-way
 * bindings.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Utils;
using System.Globalization;

namespace FENROBEX.Client.Investigation.Converters
{
	public class InvestigationViewTopPanelImageConverter : IValueConverter
	{	
		private const string MODULE_RESOURCES_PATH = "Resources_FENROBEX.Client.InvestigationModule\\";
		private const string IMAGE_EXTENSION = ".png";

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{	
			BitmapImage image = null;

			// Any value that is not a string makes this cast throw, while null passes through and
			// yields no image.
			string resourceName = (string)value;

			if (!String.IsNullOrEmpty(resourceName))
			{				
				// For example, "Zoom" loads
				// "Resources_FENROBEX.Client.InvestigationModule\Zoom.png".
				image = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + resourceName + IMAGE_EXTENSION);
			}

			// The result is null whenever the name is null or empty, so no image is shown.
			return image;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
