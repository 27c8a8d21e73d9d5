/*
 * Picks a view button's image from a multi-binding: values[0] names the assembly, values[1] the
 * image file, an optional values[2] bool says whether the view is selected, and an optional
 * values[3] SecurityState can mark it disabled. The path joins the assembly's resource folder with
 * a Selected, Unselected or Disabled prefix on the file name. Whenever no image is produced,
 * including on bad input, the default toolbar icon is loaded instead.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using FENROBEX.Client.Infrastructers.Utils;
using Security = FENROBEX.Data.Permissions;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ViewTokenToImageConverter : IMultiValueConverter
    {
        #region [Const]

        /// <summary>
        /// The assembly name from values[0] is appended to this prefix to form the resource folder
        /// name.
        /// </summary>
        private const string IMAGE_PREFIX = "Resources_FENROBEX.Client.";
        private const string DEFAULT_TOOL_BAR_IMAGE_PATH = IMAGE_PREFIX + @"Infrastructers\defaultToolBarIcon.png";
        private const string SELECTED_PREFIX = "Selected";
        private const string UNSELECTED_PREFIX = "Unselected";
        private const string DISABLED_FLAG = "Disabled";

        #endregion //Const

        #region [Public Methods]

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage retBitmapImage = null;
            // Fewer than two values, or a missing or empty assembly or image name, skip straight
            // to the default image.
            if (values != null && values.Length >= 2)
            {
                string assemblyName = values[0] as string;
                string imageName = values[1] as string;
                if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(imageName))
                {
                    bool isSelected = false;
                    bool isDisabled = false;

                    // An absent or non-bool third value counts as not selected.
                    if (values.Length > 2 && values[2] is bool)
                    {
                        isSelected = (bool)values[2];
                    }
                    if (values.Length > 3 && values[3] is FENROBEX.Data.Permissions.Enums.SecurityState)
                    {
                        // Only Unavailable, AddOnNotEnabled and FeatureUnavailable disable the
                        // image; None, Readable, Writeable and unknown states keep the
                        // selection-based image.
                        switch ((FENROBEX.Data.Permissions.Enums.SecurityState)values[3])
                        {
                            case FENROBEX.Data.Permissions.Enums.SecurityState.Unavailable:
                            case FENROBEX.Data.Permissions.Enums.SecurityState.AddOnNotEnabled:
                            case FENROBEX.Data.Permissions.Enums.SecurityState.FeatureUnavailable:
                                isDisabled = true;
                                break;
                            case FENROBEX.Data.Permissions.Enums.SecurityState.None:
                            case FENROBEX.Data.Permissions.Enums.SecurityState.Readable:
                            case FENROBEX.Data.Permissions.Enums.SecurityState.Writeable:
                            default:
                                break;
                        }
                    }
                    //read the buttons prefix and build the image path
                    string selectionType = isSelected ? SELECTED_PREFIX : UNSELECTED_PREFIX;
                    string imagePath = string.Empty;
                    if (!isDisabled)
                    {
                        // For example assembly "Main", image "Home.png", selected gives
                        // Resources_FENROBEX.Client.Main\SelectedHome.png.
                        imagePath = Path.Combine(IMAGE_PREFIX + assemblyName, selectionType + imageName);
                    }
                    else
                    {
                        // A disabled state overrides selection, so assembly "Main" with "Home.png"
                        // gives Resources_FENROBEX.Client.Main\DisabledHome.png whether or not the
                        // view is selected.
                        imagePath = Path.Combine(IMAGE_PREFIX + assemblyName, DISABLED_FLAG + imageName);
                    }
                    //read the image
                    retBitmapImage = IfrastructuresUtils.LoadImageFromApplicationBin(imagePath);
                }
            }

            //apply the default button image
            if (retBitmapImage == null)
            {
                // If the load for the built path returns null, this fallback to
                // Resources_FENROBEX.Client.Infrastructers\defaultToolBarIcon.png is used, so the
                // binding gets null only if this load also returns null.
                retBitmapImage = IfrastructuresUtils.LoadImageFromApplicationBin(DEFAULT_TOOL_BAR_IMAGE_PATH);
            }

            return retBitmapImage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //[Public Methods]
    }
}
