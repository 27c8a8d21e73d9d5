/*
 * Chooses a status picture for an overview status: the value picks valid or invalid, and the
 * converter parameter picks between the compliance and system image sets. The file is loaded from
 * the application bin folder under this assembly's resource folder. NotDefined, unknown states and
 * non-OverviewStatus values give null, so the bound image shows nothing.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class OverviewStatusToImageConverter : IValueConverter
    {
        #region [Public Methods]

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage retBitmapImage = null;
            if (value != null && value is OverviewStatus)
            {
                OverviewStatus state = (OverviewStatus)value;
                // assemblyName holds the folder constant, not an assembly name read from the
                // value.
                string assemblyName = DEFAULT_IMAGE_FOLDER;
                string imageName = string.Empty;
                string imageType = string.Empty;
                // The parameter is compared as text; only the exact, case-sensitive string
                // "compliance" selects the compliance images, while null or any other parameter
                // gets the system images.
                if (parameter != null)
                {
                    imageType = parameter.ToString();
                }

                switch (state)
                {
                    case OverviewStatus.Valid:
                        if (imageType == "compliance")
                        {
                            imageName = "ComplianceStatusValid.png";
                        }
                        else
                        {
                            imageName = "SystemStatusValid.png";
                        }
                        break;
                    case OverviewStatus.Invalid:
                        if (imageType == "compliance")
                        {
                            imageName = "ComplianceStatusInvalid.png";
                        }
                        else
                        {
                            imageName = "SystemStatusInvalid.png";
                        }
                        break;
                    // These cases leave imageName empty, which skips the load below and returns
                    // null.
                    case OverviewStatus.NotDefined:
                    default:
                        break;
                }
                if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(imageName))
                {
                    // Builds a path relative to the application bin folder, for example
                    // Resources_FENROBEX.Client.Infrastructers\SystemStatusValid.png.
                    retBitmapImage = IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(assemblyName, imageName));
                }
            }
            return retBitmapImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //Public Methods

        #region [Private Const]

        /// <summary>
        /// Folder name relative to the application bin, shared by both image sets; it matches the
        /// folder prefix the toolbar icon paths in this assembly use.
        /// </summary>
        private const string DEFAULT_IMAGE_FOLDER = "Resources_FENROBEX.Client.Infrastructers";

        #endregion //Private Const
    }
}
