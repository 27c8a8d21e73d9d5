/*
 * Turns a FetchingDataStatusEnum value into display text for a WPF binding. For each of four
 * statuses it passes a fixed key and an English default text to
 * TranslationManager.TranslateOrSetDefault. Any other status, or a value of another type, yields
 * null, so the target gets no text. Conversion is one way, because ConvertBack throws.
 */
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Translator;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.SystemModule.Converters
{
    public class ComponentConnectionStateToTranslatedString : IValueConverter
    {
        #region IValueConverter - Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed value of this enum matches here. A null, or a value of any other type
            // (including the enum's underlying integer), skips straight to the final null return.
            if (value is FetchingDataStatusEnum)
            {
                switch ((FetchingDataStatusEnum)value)
                {
                    case FetchingDataStatusEnum.Connected:
                        return TranslationManager.Instance.TranslateOrSetDefault(
                            "SystemModule_Units_ComponentStatus_Connected",
                            "Connected to device"
                        );
                    case FetchingDataStatusEnum.TIMEOUT_WITHOUT_RETRY:
                        return TranslationManager.Instance.TranslateOrSetDefault(
                            "SystemModule_Units_ComponentStatus_TimeOut",
                            "Time out"
                        );
                    case FetchingDataStatusEnum.FAIL_TO_CONNECT:
                        return TranslationManager.Instance.TranslateOrSetDefault(
                            "SystemModule_Units_ComponentStatus_FailedToConnect",
                            "Failed to connect to device"
                        );
                    case FetchingDataStatusEnum.NotConnected:
                        return TranslationManager.Instance.TranslateOrSetDefault(
                            "SystemModule_Units_ComponentStatus_NotConnected",
                            "Not connected to device"
                        );
                    // Members outside the four handled cases fall here and show as null, so a
                    // status added to the enum needs its own case to get text.
                    default:
                        return null;
                }
            }
            return null;
        }

        //-----------------------------------------------------
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
        #endregion IValueConverter - Members
	}
}
