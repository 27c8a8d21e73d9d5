/*
 * Resolves a bare image name into a PNG inside the schedule module's resources folder and loads it
 * for the top panel. The prefix and extension are added here, so bindings pass only the name.
 */
using FENROBEX.Client.Infrastructers.Utils;
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.Schedule.Converters
{
    public class ScheduleViewTopPanelImageConverter:IValueConverter
    {
        private const string MODULE_RESOURCES_PATH = "Resources_FENROBEX.Client.ScheduleModule\\";
        private const string IMAGE_EXTENSION = ".png";

        /// <summary>
        /// Loads a module PNG by bare name, so "Foo" becomes
        /// Resources_FENROBEX.Client.ScheduleModule\Foo.png. Null or empty gives no image.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage imageSource = null;
            // A direct cast, so a non-string value throws InvalidCastException rather than giving
            // no image.
            string path = (string)value;

            if (!String.IsNullOrEmpty(path))
            {
                // The name is added as it stands. A name that already ends in ".png" would end up
                // with the extension twice.
                imageSource = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + path + IMAGE_EXTENSION);
            }
            return imageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; writing back throws.
            throw new NotImplementedException();
        }

        
    }
}
