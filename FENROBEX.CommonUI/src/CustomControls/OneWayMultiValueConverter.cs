/*
 * Base for WPF multi-value converters that only convert forward. Derived classes supply Convert,
 * while ConvertBack always throws NotSupportedException with a message looked up through
 * TranslationManager by key, with an English default.
 */
using FENROBEX.Translator;
using System;
using System.Globalization;
using System.Windows.Data;

namespace FENROBEX.CommonUI.CustomControls
{
    public abstract class OneWayMultiValueConverter : IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(TranslationManager.Instance.TranslateOrSetDefault("Common_ExceptionsMessages_ThisIsAOneWayValueConverter", "This is a one-way value converter. ConvertBack method is not supported."));
        }
    }
}
