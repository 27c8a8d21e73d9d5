/*
 * Float counterpart of the double wrapper. SetValue takes only FENROBEXValue<float>, and
 * SetNativeValue parses invariant-culture text.
 */
using System;
using System.Globalization;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
  public class FloatFENROBEXValueWrapper : FENROBEXFloatPointValueWrapper<float>
  {
    public FloatFENROBEXValueWrapper(BaseValue value, FENROBEXType type)
      : base(value, type)
    {
    }

    protected override void SetValue(BaseValue value)
    {
      var typedValue = value as FENROBEXValue<float>;
      if (typedValue != null)
      {
        Value = typedValue.Value;
      }
    }

    /// <summary>
    /// Null or empty text sets NaN, and a failed parse keeps the previous Value. NumberStyles.Any
    /// also accepts signs, separators and currency symbols, so "1,234.5" gives 1234.5.
    /// </summary>
    protected override void SetNativeValue(string value)
    {
      if(string.IsNullOrEmpty(value))
      {
        Value = Single.NaN;
        return;
      }
      float v;
      if (float.TryParse(value,NumberStyles.Any,CultureInfo.InvariantCulture, out v))
      {
        Value = v;
      }
    }
  }
}
