/*
 * Gives the display text of a configuration value. A null value, a NoValue, or text that is empty
 * or "NoValue" shows as blank. A double is formatted as a percentage, and any other value uses its
 * own ToString.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.LocalizationSettings;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Dynamic.Values
{

    public class DataAvailabilityValueViewModel : SimpleConfigurationValueViewModel
    {
        public DataAvailabilityValueViewModel(ConfigurationParameterAndValue value) : base(value)
        {
        }

        public override string StringValue
        {
            get
            {
                if (_val.ConfigurationValue == null)
                {
                    return string.Empty;
                }
                if (_val.ConfigurationValue is NoValue)
                {
                    return string.Empty;
                }
                string val = _val.ConfigurationValue.ToString();
                // This also blanks values that print as "NoValue" without being a NoValue
                // instance.
                if (val == "NoValue" || string.IsNullOrEmpty(val))
                {
                    return string.Empty;
                }
                // Only FENROBEXValue<double> counts as a percentage; any other numeric type falls
                // through to plain ToString.
                bool isPrecentageType = _val.ConfigurationValue is FENROBEXValue<double>;
                if (!isPrecentageType)
                {
                    return _val.ConfigurationValue.ToString();
                }
                ushort decimalPlaces = LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;
                FENROBEXValue<double> v = _val.ConfigurationValue as FENROBEXValue<double>;
                // The culture and the number of decimal places both come from the current
                // localization number settings, with "%" passed as the unit.
                return NumericFormatUtils.Format(v.Value, "%", LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), decimalPlaces);
            }
        }

    }
}
