/*
 * Formats a database-size configuration value for display by treating the stored double as
 * mebibytes and passing the equivalent byte count to the shared byte formatter, using the
 * configured number of decimal places.
 */
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class DBSizeValueViewModel : SimpleConfigurationValueViewModel
    {
        public DBSizeValueViewModel(FENROBEX.Data.Configurations.ConfigurationParameterAndValue value) : base(value)
        {
        }

        public override string StringValue
        {
            get
            {
                FENROBEXValue<double> doubleConfigurationValue = this._val.ConfigurationValue as FENROBEXValue<double>;
                // A value that is not a double, or that is NaN, displays as empty text.
                if (doubleConfigurationValue == null || double.IsNaN(doubleConfigurationValue.Value))
                {
                    return string.Empty;
                }
                // Multiplying by 1024 * 1024 converts mebibytes to bytes, so a stored 1.5 is
                // passed as 1572864 bytes.
                return string.Format("{0}", NumericFormatUtils.FormatBytes(doubleConfigurationValue.Value * (1024 * 1024), true, (int)LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces));
            }
        }
    }
}
