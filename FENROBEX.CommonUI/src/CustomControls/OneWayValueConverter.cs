using FENROBEX.Translator;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.CommonUI.CustomControls
{
    /// <summary>
    /// Base class for any value converter that is converting only in one direction, i.e. doesn't need converting back.
    /// </summary>
    public abstract class OneWayValueConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// ConvertBack always throws NotSupportedException with a translated message. Bindings that
        /// use a derived converter must be one-way.
        /// </summary>
        public object ConvertBack(
           object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_ThisIsAOneWayValueConverter", "This is a one-way value converter. ConvertBack method is not supported."));
        }
    }
}
