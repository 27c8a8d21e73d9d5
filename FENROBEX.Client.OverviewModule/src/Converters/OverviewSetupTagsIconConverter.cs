/*
 * Loads a PNG named by the converter parameter from the infrastructure resource folder under the
 * application bin, ignoring the bound value. For example, the parameter "Tags" loads
 * "Resources_FENROBEX.Client.Infrastructers\Tags.png".
 */
using FENROBEX.Client.Infrastructers.Utils;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.OverviewModule.Converters
{
    public class OverviewSetupTagsIconConverter : IValueConverter
    {
        const string DEFAULT_IMAGE_FOLDER = "Resources_FENROBEX.Client.Infrastructers";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var image = default(BitmapImage);
            var folder = DEFAULT_IMAGE_FOLDER;

            var resourceName = string.Empty;
            var concatenatedPath = string.Empty;

            if (parameter != null)
            {
                resourceName = parameter.ToString();
            }

            // With a null parameter the name becomes ".png", which is not empty, so a load is
            // still attempted.
            concatenatedPath = $"{resourceName}.png";

            if (!string.IsNullOrEmpty(folder) && !string.IsNullOrEmpty(concatenatedPath))
            {
                image = IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(folder, concatenatedPath));
            }

            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
