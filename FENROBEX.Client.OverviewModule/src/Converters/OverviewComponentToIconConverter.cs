/*
 * Turns an overview component view model into a bitmap decoded from its ImageSource stream. One
 * image per UnitType is cached in the converter instance, so every component of the same unit type
 * shares the first decoded image. Null or foreign input, an empty UnitType, a missing or empty
 * stream, and any exception give null; exceptions are also logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.OverviewModule.Converters
{
    public class OverviewComponentToIconConverter : IValueConverter
    {
        Dictionary<string, BitmapImage> _iconMap = new Dictionary<string, BitmapImage>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var details = value as OverviewComponentViewModel;
                if (details != null)
                {
                    if (string.IsNullOrEmpty(details.UnitType))
                    {
                        return null;
                    }

                    BitmapImage image;
                    // On a cache hit the stored image is returned and this component's own stream
                    // is ignored, even if it differs.
                    if (!_iconMap.TryGetValue(details.UnitType, out image))
                    {
                        var source = details.ImageSource;
                        if (source != null && source.Length > 0)
                        {
                            // Rewinds the stream so decoding starts at its first byte even if the
                            // stream was read before.
                            source.Seek(0, SeekOrigin.Begin);

                            image = new BitmapImage();
                            image.BeginInit();
                            image.StreamSource = source;
                            image.EndInit();

                            // Only built images are cached, so a unit type whose stream was empty
                            // is tried again on the next call.
                            _iconMap[details.UnitType] = image;
                        }
                    }

                    return image;
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
