/*
 * Picks a status icon file for an OverviewStatus and loads it from the infrastructure resource
 * folder under the application bin. The parameter "Web" gives the web icon for any status. The
 * parameter "compliance" selects the compliance icons, and any other parameter, including null,
 * selects the system icons. Values that are not a status, and unhandled statuses, give null.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Utils;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace FENROBEX.Client.OverviewModule.Converters
{
    public class OverviewStatusToImageConverter : IValueConverter
    {
        const string DEFAULT_IMAGE_FOLDER = "Resources_FENROBEX.Client.Infrastructers";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var image = default(BitmapImage);

            if (value != null && value is OverviewStatus)
            {
                var status = (OverviewStatus)value;

                var folder = DEFAULT_IMAGE_FOLDER;
                var param = string.Empty;
                var imageName = string.Empty;

                if (parameter != null)
                {
                    param = parameter.ToString();
                }

                // Web is checked before the status, so web.png is used whatever the status is.
                if (param == "Web")
                {
                    imageName = "web.png";
                }
                else
                {
                    switch (status)
                    {
                        case OverviewStatus.Valid:
                            // The match is exact and case-sensitive, so "Compliance" with a
                            // capital letter selects the system icons.
                            if (param == "compliance")
                            {
                                imageName = "ComplianceStatusValid.png";
                            }
                            else
                            {
                                imageName = "SystemStatusValid.png";
                            }                          
                            break;

                        case OverviewStatus.Invalid:
                            if (param == "compliance")
                            {
                                imageName = "ComplianceStatusInvalid.png";
                            }
                            else
                            {
                                imageName = "SystemStatusInvalid.png";
                            }                           
                            break;

                        // The compliance side shows its valid icon while recording, and the system
                        // side uses a GIF file instead of a PNG.
                        case OverviewStatus.ValidAndRecording:
                            if (param == "compliance")
                            {
                                imageName = "ComplianceStatusValid.png";
                            }
                            else
                            {
                                imageName = "SystemRecordingStatus.gif";
                            }                           
                            break;

                        // Leaves imageName empty, so no load is attempted and null is returned.
                        default:
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(folder) && !string.IsNullOrEmpty(imageName))
                {
                    image = IfrastructuresUtils.LoadImageFromApplicationBin(Path.Combine(folder, imageName));
                }
            }

            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
