/*
 * Loads the selected or unselected image for a top-panel button. The converter parameter is the
 * image base name and the bound value tells which variant to use. The bound value must be a bool,
 * since the cast throws for anything else. An empty or null parameter returns a null image.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.PQModule.Converters
{
    public class ViewTopPanelStateImageConverter : IValueConverter
    {
        private const string MODULE_RESOURCES_PATH = @"Resources_FENROBEX.Client.PQModule\";
        private const string SELECTED_PREFIX = "Selected";
        private const string UNSELECTED_PREFIX = "Unselected";
        private const string IMAGE_EXTENSION = ".png";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage image = null;
            bool isSelected = (bool)value;
            string imgpath = (string)parameter;
            if (!string.IsNullOrEmpty(imgpath))
            {
                // For a parameter "Chart" and true, the file loaded is
                // Resources_FENROBEX.Client.PQModule\ChartSelected.png.
                string selected = isSelected ? SELECTED_PREFIX : UNSELECTED_PREFIX;
                // With parameter "Chart" and false, the file is
                // Resources_FENROBEX.Client.PQModule\ChartUnselected.png.
                image = IfrastructuresUtils.LoadImageFromApplicationBin(MODULE_RESOURCES_PATH + imgpath + selected + IMAGE_EXTENSION);
            }
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
