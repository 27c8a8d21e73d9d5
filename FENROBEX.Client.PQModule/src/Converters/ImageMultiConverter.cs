/*
 * Multi-binding converter that loads either the selected or the unselected variant of a module
 * image. The selection word is appended after the base name. For example, true with "Home" loads
 * Resources_FENROBEX.Client.PQModule\HomeSelected.png. A null or empty name returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.PQModule.Converters
{
    public class ImageMultiConverter : IMultiValueConverter
    {
        private const string MODULE_RESOURCES_PATH = @"Resources_FENROBEX.Client.PQModule\";
        private const string SELECTED_PREFIX = "Selected";
        private const string UNSELECTED_PREFIX = "Unselected";
        private const string IMAGE_EXTENSION = ".png";

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            System.Windows.Media.Imaging.BitmapImage image = null;
            // values[0] must be a boxed bool and values[1] a string. Anything else, such as an
            // unset binding value, throws here before the name is checked.
            bool isSelected = (bool)values[0];
            string mediaName = (string)values[1];
            if (!string.IsNullOrEmpty(mediaName))
            {
                string selectedPrefix = isSelected ? SELECTED_PREFIX : UNSELECTED_PREFIX;
                image = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + mediaName + selectedPrefix + IMAGE_EXTENSION);
            }
            return image;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
