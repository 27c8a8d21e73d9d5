/*
 * Turns a boolean selection flag into a PNG bitmap. The binding parameter gives the image's base
 * name, and Selected or Unselected is appended before the extension. A shared utility loads the
 * file from the application's bin folder.
 */
using FENROBEX.Client.Infrastructers.Utils;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.EnergyModule.Converters
{
	public class EnergyViewTopPanelStateImageConverter : IValueConverter
	{
		#region Stuctures

		private const String MODULE_RESOURCES_PATH = "Resources_FENROBEX.Client.EnergyModule\\";
		private const String SELECTED_PREFIX = "Selected";
		private const String UNSELECTED_PREFIX = "Unselected";
		private const String IMAGE_EXTENSION = ".png";

		#endregion

		#region Methods - IValueConverter

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			BitmapImage bitmapImage = null;
			// The value must be a boxed Boolean; null or any other type makes this cast throw.
			Boolean isSelected = (Boolean)value;
			// The parameter must be a string or null, or this cast throws.
			String imageNamePart = (String)parameter;
			if (!String.IsNullOrEmpty(imageNamePart))
			{
				// Define suffix and build image path
				String selectionState = isSelected ? SELECTED_PREFIX : UNSELECTED_PREFIX;
				// A parameter "Power" with the value true gives
				// "Resources_FENROBEX.Client.EnergyModule\PowerSelected.png".
				String imagePath = $"{MODULE_RESOURCES_PATH}{imageNamePart}{selectionState}{IMAGE_EXTENSION}";

				// Load image
				bitmapImage = IfrastructuresUtils.LoadImageFromApplicationBin(imagePath);
			}

			// Null when the parameter is null or empty, so the target shows no image.
			return bitmapImage;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
