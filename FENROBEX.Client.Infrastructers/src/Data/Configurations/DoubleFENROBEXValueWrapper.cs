/*
 * Wraps double-valued configuration values. SetValue accepts only FENROBEXValue<double> and
 * ignores any other value type.
 */
using System.Globalization;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class DoubleFENROBEXValueWrapper : FENROBEXFloatPointValueWrapper<double>
  {
    public DoubleFENROBEXValueWrapper(BaseValue value, FENROBEXType type)
      : base(value, type)
    {
    }

    protected override void SetValue(BaseValue value)
    {
      var typedValue = value as FENROBEXValue<double>;
      if (typedValue != null)
      {
        Value = typedValue.Value;
      }
    }

    /// <summary>
    /// Null or empty text sets NaN, and text that fails to parse leaves Value unchanged. Since
    /// thousands separators are allowed, "1,234.5" becomes 1234.5.
    /// </summary>
    protected override void SetNativeValue(string value)
    {
      if(string.IsNullOrEmpty(value))
      {
        Value =double.NaN;
        return;
      }
      double v;
      // Parses with the invariant culture, like the float wrapper.
      if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out v))
      {
        Value = v;
      }
      
    }
  }
}
