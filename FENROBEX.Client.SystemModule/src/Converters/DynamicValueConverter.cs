// Written for the build: DevexpressDoubleClickBehavior routes the dynamic status/configuration columns' display
// text through DynamicValueConverter.Converter, which the first commit does not hold. It shows a cell's
// ConfigurationParameterAndValue the way the module's ToStringValue extension formats it.
namespace FENROBEX.Client.SystemModule.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using FENROBEX.Client.SystemModule.Utils.Dynamic;
    using FENROBEX.Data.Configurations;

    public class DynamicValueConverter : IValueConverter
    {
        public static readonly DynamicValueConverter Converter = new DynamicValueConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConfigurationParameterAndValue configurationValue = value as ConfigurationParameterAndValue;
            return configurationValue != null ? configurationValue.ToStringValue() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
