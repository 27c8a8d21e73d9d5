using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using FENROBEX.CommonUI.ExportWizard.Enums;
using System.Windows.Media.Imaging;
using System.Windows;

namespace FENROBEX.CommonUI.ExportWizard.Converters
{
    /// <summary>
    /// Binding converter to convert from path validation status into a corresponding icon
    /// </summary>
    public class PathValidationToIconConverter : IValueConverter
    {
        #region Private Fields
        // an success icon
        private const string SUCCESS_ICON = @"ExportWizard\Resources\ok_34x32_transparent.png";
        // an fail icon
        private const string FAIL_ICON = @"ExportWizard\Resources\warning_33x33_transparent.png";
        #endregion Private Fields

        #region Methods

        /// <summary>
        /// Convert from accepting ValidationResultsEnum to returning an icon in form of object
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A direct cast, so a null or non-enum value throws here instead of falling through to
            // the default branch.
            ValidationResultsEnum enumValue = (ValidationResultsEnum)value;
            switch (enumValue)
            {
                case ValidationResultsEnum.Success:
                    {
                        return LoadImageFromApplicationBin(SUCCESS_ICON);
                    }
                case ValidationResultsEnum.Fail:
                    {

                        return LoadImageFromApplicationBin(FAIL_ICON);
                    }
                // Any other status shows no icon at all.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Not implemented, 1 way binding
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The icon is display-only, so a binding must never write back through this converter.
            throw new NotImplementedException();
        }
        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Load image from application bin folder by giving the full name image path
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private BitmapImage LoadImageFromApplicationBin(string imagePath)
        {
            // The icon path is relative to the assembly's folder, not the working directory, so
            // the image files must ship beside the DLL.
            string fullPath = Path.Combine(GetBinPath(), imagePath);
            // A missing file gives null and leaves the icon blank instead of throwing inside the
            // binding.
            if (File.Exists(fullPath))
            {
                BitmapImage image = null;
                // A file that exists but can't be decoded also yields null, so a bad image never
                // breaks the view.
                try
                {
                    image = new BitmapImage(new Uri(fullPath));
                }
                catch (Exception)
                {

                }
                return image;
            }
            return null;
        }

        /// <summary>
        /// Get the full path of the application's bin folder
        /// </summary>
        /// <returns></returns>
        private string GetBinPath()
        {
            // Uses the location of this assembly, which may differ from the host executable's
            // folder.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        #endregion Private Methods
    }
}
