using FENROBEX.Data.FileProcess;
using System;
using System.Windows;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters
{
    /// <summary>
    /// Converts FileFetcherStatus to Visibility
    /// the converter get parameter that can be "message" or any string,
    /// if the string != "message" the converter will show only
    /// on FileFetcherStatusEnum.Downloading, otherwise it 
    /// will show on any other known state and hide on Downloading
    /// </summary>
    public class DownloadStateToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts the state of the FF to Visibility
        /// </summary>
        /// <param name="value">The state of the FF</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            // Hidden rather than Collapsed, so the element keeps its layout space while the state
            // is unknown.
            if (!(value is FileFetcherStatusEnum))
            {
                return Visibility.Hidden;
            }
            bool reverseCondition = true;
            // The match is exact and case-sensitive: only "message" flips the logic. A null or any
            // other parameter keeps the default, shown only while Downloading.
            if (parameter != null && parameter.ToString() == "message")
            {
                reverseCondition = false;
            }
            FileFetcherStatusEnum state = (FileFetcherStatusEnum)value;
            switch (state)
            {
                case FileFetcherStatusEnum.Disable:
                case FileFetcherStatusEnum.WaitForData:
                case FileFetcherStatusEnum.Scanning:                
                case FileFetcherStatusEnum.FailToConnect:
                case FileFetcherStatusEnum.FetchingData:
                case FileFetcherStatusEnum.WaitForTimer:
                    return reverseCondition ? Visibility.Hidden : Visibility.Visible;
                case FileFetcherStatusEnum.Downloading:
                    return reverseCondition ? Visibility.Visible : Visibility.Hidden;
                default:
                    // States not listed are hidden whatever the parameter is.
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            throw new NotImplementedException();
        }
    }
}
