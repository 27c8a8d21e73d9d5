/*
 * Chooses a text brush for a component's file-transfer status. Blue means uploading, processing or
 * calculating historical data, green means finished, gray means canceled, red means an error or a
 * deleted component, and orange means already processed. Anything else falls through to black, so
 * the binding always gets a brush: null, an unlisted enum value or a value of another type.
 */
using System;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Enums.Upload;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class ComponentProcessStatusToForeGround : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ComponentTransferFilesStatus)
            {
                ComponentTransferFilesStatus cStatus = (ComponentTransferFilesStatus)value;
                switch (cStatus)
                {
                    case ComponentTransferFilesStatus.UploadAndProcess:
                    case ComponentTransferFilesStatus.CalculateHistoricalData:
                        return System.Windows.Media.Brushes.Blue;
           
                    case ComponentTransferFilesStatus.Finished:
                        return System.Windows.Media.Brushes.Green;
                    case ComponentTransferFilesStatus.Canceled:
                        return System.Windows.Media.Brushes.Gray;
                    case ComponentTransferFilesStatus.Error:
                    case ComponentTransferFilesStatus.ComponentDeleted:
                        return System.Windows.Media.Brushes.Red;
                    case ComponentTransferFilesStatus.AlreadyProccesed:
                        return System.Windows.Media.Brushes.Orange;
                    // Unlisted statuses break out of the switch here instead of returning, so they
                    // reach the black result below.
                    default:
                        break;
                }
            }

            return System.Windows.Media.Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported; converting a brush back throws.
            throw new NotImplementedException();
        }
    }

    
}
