using FENROBEX.Client.Infrastructers.Utils;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.Client.OverviewModule.Converters
{
    /// <summary>
    /// Picks a selected or unselected image variant from a bound flag and a base name.
    /// </summary>
    public class ImageConverter : IMultiValueConverter
    {
        const string MODULE_RESOURCES_PATH = "Resources_FENROBEX.Client.OverviewModule\\";
        private const string SELECTED_PREFIX = "Selected";
        private const string UNSELECTED_PREFIX = "Unselected";
        private const string IMAGE_EXTENSION = ".png";

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            System.Windows.Media.Imaging.BitmapImage selectedImage = null;

            // Expects values[0] to be a bool and values[1] a string; other types are treated as
            // unselected and no image.
            bool isSelected = values[0] is bool && (bool)values[0];
            string imageSource = values[1] as string;

            if (!string.IsNullOrEmpty(imageSource))
            {
                string sufix = isSelected ? SELECTED_PREFIX : UNSELECTED_PREFIX;
                // For base name "Map" and a selected item this loads
                // "Resources_FENROBEX.Client.OverviewModule\MapSelected.png".
                selectedImage = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + imageSource + sufix + IMAGE_EXTENSION);
            }

            return selectedImage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
