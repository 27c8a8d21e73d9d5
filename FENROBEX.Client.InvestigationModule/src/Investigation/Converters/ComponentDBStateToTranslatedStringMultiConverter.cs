/*
 * Builds the status text for a component database from three bound values: an exceeded-maximum
 * flag, a DataBaseStatus and the maximum component count. It returns either the translated limit
 * message with the count filled in, or the description of the status.
 */
namespace FENROBEX.Client.Investigation.Converters
{
    using FENROBEX.Data.Common.Statuses;
    using FENROBEX.Translator;
    using System;
    using System.Windows.Data;
    using System.Globalization;

    public class ComponentDBStateToTranslatedStringMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string returnV = string.Empty;
            // The values array must hold at least three entries. A value of the wrong type falls
            // back to a default: the flag to true, the status to Ready_TimestampRead and the count
            // to -1, so the limit message then reads "(-1)".
            bool isMaxNumberOfComponentsExceeded = values[0] is bool ? (bool)values[0] : true;
            DataBaseStatus dbStatus = values[1] is DataBaseStatus ? (DataBaseStatus)values[1] : DataBaseStatus.Ready_TimestampRead;
            int maxNumberOfComponents = values[2] is int ? (int)values[2] : -1;

            // When the flag is true and the status is Ready_TimestampRead, the maximum-components
            // message is shown. For example, with 20 the text reads "(20)".
            if (isMaxNumberOfComponentsExceeded && dbStatus == DataBaseStatus.Ready_TimestampRead)
            {
                returnV = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_MaximumNumberOfComponentsIsExceeded_Msg", "The maximum number of components per investigation ({0}) is exceeded");
                // The translated text must keep its {0} placeholder, or the count is dropped from
                // the message.
                returnV = string.Format(returnV, maxNumberOfComponents);
            }
            else
            {
                // Every other flag and status combination shows the status description, including
                // false with Ready_TimestampRead.
                return EnumHelper.Description(dbStatus);
            }

            return returnV;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported, since reading back throws.
            throw new NotImplementedException();
        }
    }
}
