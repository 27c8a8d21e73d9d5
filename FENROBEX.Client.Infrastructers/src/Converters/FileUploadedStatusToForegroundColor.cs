/*
 * Turns a per-file upload status into a foreground brush. Blue marks active upload or processing,
 * and gray marks waiting, canceled or disabled processing. Green marks finished upload or
 * processing, red marks failures, unsupported types or removed files, and orange marks files
 * processed already. All other input, null included, gets black, so this converter never returns
 * null.
 */
using System;
using System.Windows.Data;
using FENROBEX.Client.Infrastructers.Enums;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Media;

namespace FENROBEX.Client.Infrastructers.Converters
{
    public class FileUploadedStatusToForegroundColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
           // A type test, not a direct cast, keeps null or a wrongly typed bound value from
           // throwing; such input goes straight to black.
           if(value is FileStatus)
           {
               FileStatus fileStatus = (FileStatus)value;
               switch (fileStatus)
               {
                   case FileStatus.Uploading:
                   case FileStatus.Proccessing:
                       return System.Windows.Media.Brushes.Blue;
                   case FileStatus.Waiting:
                   case FileStatus.Canceled:
                   case FileStatus.ProcessDisabled: 
                       return System.Windows.Media.Brushes.Gray;
                   case FileStatus.FinishedToUpload:
                   case FileStatus.FinishedToProcess:
                       return System.Windows.Media.Brushes.Green;
                   case FileStatus.FailedToUpload:
                   case FileStatus.Error:
                   case FileStatus.UnsupportedFileType:
                   case FileStatus.FileWasRemoved:
                   
                       return System.Windows.Media.Brushes.Red;
                   case FileStatus.ProcessedAlready:
                       return System.Windows.Media.Brushes.Orange;
                   // A status outside the listed cases leaves the switch and gets the same black
                   // result as non-FileStatus input.
                   default:
                       break;
               }
           }
           
           return System.Windows.Media.Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }

    
}
