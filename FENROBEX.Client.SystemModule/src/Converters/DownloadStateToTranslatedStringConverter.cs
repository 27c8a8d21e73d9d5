/*
 * Turns a FileFetcherStatusEnum value into display text for a WPF binding. For each of seven known
 * states it looks up a fixed translation key, with an English default, through TranslationManager.
 * States without a case fall back to the enum member's name. Values of other types pass through
 * unchanged rather than becoming null. ConvertBack throws, so the binding must be one way.
 */
using FENROBEX.Data.FileProcess;
using FENROBEX.Translator;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters
{
    public class DownloadStateToTranslatedStringConverter : IValueConverter
    {
        #region IValueConverter - Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is FileFetcherStatusEnum)
            {
                FileFetcherStatusEnum stateValue = (FileFetcherStatusEnum)value;
                // Every branch of the switch, default included, assigns this, so the empty
                // starting value is never returned.
                string strValue = string.Empty;
                switch (stateValue)
                {
                    case FileFetcherStatusEnum.Disable:
                        strValue = TranslationManager.Instance.TranslateOrSetDefault("System_DownloadStatatus_Disable", "Disabled");
                        break;
                    case FileFetcherStatusEnum.WaitForData:
                        strValue = TranslationManager.Instance.TranslateOrSetDefault("System_DownloadStatatus_WaitForData", "Wait for data");
                        break;
                    case FileFetcherStatusEnum.WaitForTimer:
                        // The key for WaitForTimer ends in WaitForDownloadSchedule rather than in
                        // the member name, so it can't be found by searching for the member name.
                        strValue = TranslationManager.Instance.TranslateOrSetDefault("System_DownloadStatatus_WaitForDownloadSchedule", "Waiting for scheduled download");
                        break;				
                    case FileFetcherStatusEnum.Scanning:
                        strValue = TranslationManager.Instance.TranslateOrSetDefault("System_DownloadStatatus_Scanning", "Scanning");
                        break;
                    case FileFetcherStatusEnum.Downloading:
                        strValue = TranslationManager.Instance.TranslateOrSetDefault("System_DownloadStatatus_Downloading", "Downloading");
                        break;
                    case FileFetcherStatusEnum.FailToConnect:
                        strValue = TranslationManager.Instance.TranslateOrSetDefault("System_DownloadStatatus_FailToConnect", "Fail to connect");
                        break;
                    case FileFetcherStatusEnum.FetchingData:
                        strValue = TranslationManager.Instance.TranslateOrSetDefault("System_DownloadStatatus_FetchingData", "Fetching data");
                        break;
                    // An unlisted member shows its untranslated name from ToString. A number cast
                    // to the enum that matches no member shows as that number.
                    default:
                        strValue = stateValue.ToString();
                        break;
                }
                return strValue;
            }
            // Non-enum input, including null, is returned as it is, so a string bound here is
            // shown unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }
}
