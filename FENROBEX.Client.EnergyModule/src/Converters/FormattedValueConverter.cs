/*
 * Formats a bound double as display text, taking the culture and decimal places from the shared
 * localization settings. The converter parameter picks the unit suffix: "Demand" adds the watt
 * unit description, "Consumption" adds the watt-hour description, and null or any other parameter
 * adds no unit. Converting back is not supported.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Windows.Data;

namespace FENROBEX.Client.EnergyModule.Converters
{
    public class FormattedValueConverter : IValueConverter
    {
        /// <summary>
        /// The culture argument is ignored. Culture and decimal places are read from
        /// LocalizationSettings.Instance on each call, so a settings change shows up at the next
        /// binding update.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed double is formatted; ints, floats, strings and null all give null.
            if (value is double)
            {
                double DemandAverageValue = (double)value;

                // NaN gives null, so the bound element shows nothing instead of a NaN text.
                if (Double.IsNaN(DemandAverageValue))
                {
                    return null;
                }
                else if (parameter == null)
                {
                    return NumericFormatUtils.Format(DemandAverageValue, "", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                }
                else if (parameter.ToString() == "Demand")
                {
                    return NumericFormatUtils.Format(DemandAverageValue, EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.Watt), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                }
                else if (parameter.ToString() == "Consumption")
                {
                    return NumericFormatUtils.Format(DemandAverageValue, EnumHelper.Description(FENROBEX.Data.Common.Units.UnitsEnum.STD_WATTHOURS), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                }
                else
                {
                    return NumericFormatUtils.Format(DemandAverageValue, "", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This makes the converter one-way, so a binding that writes a value back will throw.
            throw new NotSupportedException();
        }
    }
}
