/*
 * Turns a toolbar button type into its icon by mapping each handled type to a PNG path and loading
 * it through IfrastructuresUtils.LoadImageFromApplicationBin. Types without an icon, and values
 * that are not a ToolbarButtonType, return null, so the button shows no picture. The enum is the
 * same one that ToolbarCommand.Type holds, so a command's Type can feed this converter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ToolbarItemTypeToPictureConverter : IValueConverter
    {
        #region [Const]

        /// <summary>
        /// Each path is a folder name and a file name joined with a backslash and is passed to the
        /// loader as a relative path; renaming a file in that folder means changing its constant
        /// here.
        /// </summary>
        private const string ADD_ICON = @"Resources_FENROBEX.Client.Infrastructers\ToolbarButton_Add.png";
        private const string REMOVE_ICON = @"Resources_FENROBEX.Client.Infrastructers\ToolbarButton_Remove.png";
        private const string CANCEL_ICON = @"Resources_FENROBEX.Client.Infrastructers\ToolbarButton_Cancel.png";
        private const string EDIT_ICON = @"Resources_FENROBEX.Client.Infrastructers\ToolbarButton_Edit.png";
        private const string DOWNLOAD_ICON = @"Resources_FENROBEX.Client.Infrastructers\ToolbarButton_Download.png";
        private const string OPEN_ICON = @"Resources_FENROBEX.Client.Infrastructers\ToolbarButton_Open.png";
        private const string SAVE_ICON = @"Resources_FENROBEX.Client.Infrastructers\ToolbarButton_Save.png";

        #endregion //Const

        #region [Public Methods]

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage retBitmapImage = null;
            // A boxed enum of any other type, or a plain integer, fails this check and yields
            // null.
            if (value is FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType)
            {
                string imagePath = string.Empty;
                switch ((FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType)value)
                {
                    case FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType.Add:
                        imagePath = ADD_ICON;
                        break;
                    // Delete maps to the Remove icon; there is no Delete file among the constants.
                    case FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType.Delete:
                        imagePath = REMOVE_ICON;
                        break;
                    case FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType.Edit:
                        imagePath = EDIT_ICON;
                        break;
                    case FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType.Cancel:
                        imagePath = CANCEL_ICON;
                        break;
                    case FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType.Download:
                        imagePath = DOWNLOAD_ICON;
                        break;
                    case FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType.Open:
                        imagePath = OPEN_ICON;
                        break;
                    case FENROBEX.Client.Infrastructers.Commands.ToolbarButtonType.Save:
                        imagePath = SAVE_ICON;
                        break;
                    // Unlisted types, such as ToolbarButtonType.None, leave the path empty, so no
                    // load is attempted.
                    default:
                        break;
                }
                if (!string.IsNullOrEmpty(imagePath))
                {
                    retBitmapImage = IfrastructuresUtils.LoadImageFromApplicationBin(imagePath);
                }
            }
            return retBitmapImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion //[Public Methods]
    }
}
