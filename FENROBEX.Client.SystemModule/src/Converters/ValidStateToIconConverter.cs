/*
 * Picks a status icon for a device connection state shown through a one-way WPF binding. Each
 * listed state is sorted into one of three image files, whose name is joined to the resource
 * folder and passed to the image loader. A valid model gets the valid icon, the connection and
 * credential failures share the invalid icon, and UNDEFINED gets the not-defined icon.
 */
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Device;
using System;
using System.IO;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters
{
    public class ValidStateToIconConverter : IValueConverter
    {
        #region Constances
        /// <summary>
        /// The path is relative to the application folder; the images are loaded again on each
        /// conversion.
        /// </summary>
        private const string DEFAULT_RESOURCE_PATH = @"Resources_FENROBEX.Client.SystemModule\";
        /// <summary>
        /// Each file name is joined to DEFAULT_RESOURCE_PATH with Path.Combine, so the valid icon
        /// resolves to Resources_FENROBEX.Client.SystemModule\SystemValidIcon.png.
        /// </summary>
        private const string VALID_ICON = @"SystemValidIcon.png";
        private const string INVALID_ICON = @"SystemInvalidIcon.png";
        private const string NOTDEFINED_ICON = @"SystemNotDefinedIcon.png";
        #endregion

        #region IValueConverter - Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The type test comes before the cast, so a null value skips the switch instead of
            // throwing an invalid cast.
            if (value is DeviceConnectionStatusEnum)
            {
                switch ((DeviceConnectionStatusEnum)value)
                {
                    case DeviceConnectionStatusEnum.VALID_MODEL:
                        return
                            IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(DEFAULT_RESOURCE_PATH, VALID_ICON));
                    // Every kind of connection or credential failure shares the invalid icon.
                    case DeviceConnectionStatusEnum.BauDRateNotSupport:
                    case DeviceConnectionStatusEnum.FailToConnect:
                    case DeviceConnectionStatusEnum.INVALID_MODEL:
                    case DeviceConnectionStatusEnum.INVALID_PASSWORD:
                    case DeviceConnectionStatusEnum.INVALID_USER:
                        return
                            IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(DEFAULT_RESOURCE_PATH, INVALID_ICON));
                    case DeviceConnectionStatusEnum.UNDEFINED:
                        return
                            IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(DEFAULT_RESOURCE_PATH, NOTDEFINED_ICON));
                    default:
                        // States not listed, and values of any other type, give null, so no icon
                        // is shown.
                        return null;
                }
            }
            return null;
        }

        /// <summary>
        /// An icon cannot be turned back into a state, so any binding that writes back to its
        /// source throws here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }
}
