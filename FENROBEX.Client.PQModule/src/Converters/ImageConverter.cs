/*
 * Turns a bound base image name into a bitmap from the module resource folder in the application
 * bin. A null or empty name returns null without trying to load anything, and a value that is not
 * a string makes the cast throw. Only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.PQModule.Converters
{
    /// <summary>
    /// Loads a module PNG by base name, e.g. "Chart" becomes
    /// Resources_FENROBEX.Client.PQModule\Chart.png.
    /// </summary>
    public class ImageConverter : IValueConverter
    {
        private const string MODULE_RESOURCES_PATH = @"Resources_FENROBEX.Client.PQModule\";
        private const string IMAGE_EXTENSION = ".png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            System.Windows.Media.Imaging.BitmapImage image = null;
            string imageName = (string)value;
            if (!string.IsNullOrEmpty(imageName))
            {
                // Uses plain concatenation, so a name that already ends in ".png" would become
                // "name.png.png".
                image = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + imageName + IMAGE_EXTENSION);
            }
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
