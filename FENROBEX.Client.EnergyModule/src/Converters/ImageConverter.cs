/*
 * Maps an image name bound as the value to a PNG bitmap under the module's resources folder,
 * loaded from the application's bin folder.
 */
using FENROBEX.Client.Infrastructers.Utils;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.EnergyModule.Converters
{
	public class ImageConverter : IValueConverter
	{
		#region Stuctures

		private const String MODULE_RESOURCES_PATH = "Resources_FENROBEX.Client.EnergyModule\\";
		private const String IMAGE_EXTENSION = ".png";

		#endregion

		#region Methods - IValueConverter

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			BitmapImage bitmapImage = null;
            // A non-string value makes this cast throw; null passes through to the empty check
            // below.
            String imageName = (String)value;
            if (!String.IsNullOrEmpty(imageName))
            {
				// Load image
				String imagePath = $"{MODULE_RESOURCES_PATH}{imageName}{IMAGE_EXTENSION}";
				bitmapImage = IfrastructuresUtils.LoadImageFromApplicationBin(imagePath);
			}

			// Null for a null or empty name, leaving the target without an image.
			return bitmapImage;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only: converting back is not supported.
			throw new NotSupportedException();
		}

		#endregion
	}
}
