/*
 * Turns a bound download status into a WPF Visibility. One converter serves two elements, told
 * apart by ConverterParameter, and every path ends in Visible or Hidden, never Collapsed.
 */
using FENROBEX.Client.Infrastructers.Enums.Download;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.Schedule.Converters
{
    public class DownloadProgressBarVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// With parameter "errorMessage" this drives the error text, otherwise the progress bar.
        /// The bar shows only while InProgress; the message shows on Completed or Error. Done and
        /// anything else hide both.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is DownloadStatus)
            {
                DownloadStatus download = (DownloadStatus)value;
                string returnValue = string.Empty;
                // A null parameter leaves returnValue empty, so the call is treated as the
                // progress-bar case.
                if (parameter != null)
                {
                    returnValue = parameter.ToString();
                }

                switch (download)
                {
                    case DownloadStatus.Downloading:
                        {
	                        // String equality here is ordinal and case-sensitive, so
	                        // "ErrorMessage" would take the progress-bar branch.
	                        if(returnValue == "errorMessage")
		                        return Visibility.Hidden;
	                        else
								return Visibility.Visible;
                        }
                    case DownloadStatus.Completed:
                        {
							if (returnValue == "errorMessage")
								return Visibility.Visible;
							else
								return Visibility.Hidden;
						}
                    case DownloadStatus.Error:
                        {
							if (returnValue == "errorMessage")
								return Visibility.Visible;
							else
								return Visibility.Hidden;
						}
                    case DownloadStatus.Done:
                        {
							return Visibility.Hidden;
						}
                    // Unlisted statuses break out to the final Hidden return.
                    default:
                        break;
                }
            }
            // Also reached when value is null or not a DownloadStatus, for example before the
            // binding source is set.
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Always throws, so a binding using this converter must not write back to its source.
            throw new NotImplementedException();
        }
    }
}
