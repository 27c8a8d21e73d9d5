/*
 * Picks a status icon image for a PQZStatus. OK gets the success icon, raw value 260 gets the
 * hourglass, raw value 4000000 gets no image, and every other status gets the failure icon. Images
 * are loaded by IfrastructuresUtils.LoadImageFromApplicationBin from the relative paths in the
 * constants below, and non-PQZStatus input yields null.
 */
using System;
using System.Windows.Data;

using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class PQZStatustToIconConverter : IValueConverter
    {
        /// <summary>
        /// Relative resource paths handed to LoadImageFromApplicationBin, one for each icon this
        /// converter can show.
        /// </summary>
        private const string successIcon = @"Resources_FENROBEX.Client.Infrastructers\SuccesfullConfirmationIcon.png";
        private const string failIcon = @"Resources_FENROBEX.Client.Infrastructers\FailureConfirmationIcon.png";
        private const string WaitingIcon = @"Resources_FENROBEX.Client.Infrastructers\hourglass.png";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is PQZStatus)
            {
                PQZStatus pqZstatus = (PQZStatus)value;
                
                if(pqZstatus == PQZStatus.OK)
                {
                    return IfrastructuresUtils.LoadImageFromApplicationBin(successIcon);
                }
                else if((int)pqZstatus == 260)
                {
                    return IfrastructuresUtils.LoadImageFromApplicationBin(WaitingIcon);
                }
                else if((int)pqZstatus == 4000000)
                {
                    // Returning null here leaves the image empty instead of showing the failure
                    // icon.
                    return null;
                }
                else
                {
                    return IfrastructuresUtils.LoadImageFromApplicationBin(failIcon);
                }
            }

            // Null, or a value of another type, also gives no image.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
