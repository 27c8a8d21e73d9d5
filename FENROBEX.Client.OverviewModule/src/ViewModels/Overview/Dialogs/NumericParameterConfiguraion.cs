/*
 * Edits a numeric setting that Init seeds from the parameter's FontSize. The view binds to
 * StringValue, and each assignment keeps the text, converts it through SetNativeValue and raises
 * the change event. The indexer and IsValidConfiguration flag text that does not parse as a float.
 */
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using System;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
  public class NumericParameterConfiguraion : LineDiagramParameterConfiguraion
  {
    private double _originValue;
    private double _value;
    private string _stringValue;

    public NumericParameterConfiguraion(OverviewParameterConfigurationType type) : base(type)
    {
    }

    public string StringValue
    {
      get
      {
        return this._stringValue;
      }
      set
      {
        this._stringValue = value;
        this.SetNativeValue(value);
        this.RaiseConfigurationChangedEvent();
      }
    }

    internal override void Init(ParameterAttribureData paramData)
    {
      base.Init(paramData);
      this._value = (double) paramData.FontSize;
      this._stringValue = this._value.ToString();
      this._originValue = this._value;
    }

    /// <summary>
    /// Differences below 0.001 count as unchanged. With an original of 12, the text 12.5 reports a
    /// change and 12.0004 does not.
    /// </summary>
    public override bool IsConfiguraionChanged()
    {
      return Math.Abs(this._value - this._originValue) >= 0.001;
    }

    public double GetNumericValue()
    {
      return this._value;
    }

    public override string this[string propertyName]
    {
      get
      {
        string str = (string) null;
        float result;
        if (propertyName == "StringValue" && !float.TryParse(this._stringValue, out result))
          str = "Incorrect value";
        return str;
      }
    }

    public override bool IsValidConfiguration()
    {
      float result;
      return float.TryParse(this._stringValue, out result);
    }

    /// <summary>
    /// Empty or null text sets NaN. Text that fails to parse leaves the previous number in place,
    /// so only the string shows the bad input.
    /// </summary>
    private void SetNativeValue(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        this._value = double.NaN;
      }
      else
      {
        double result;
        if (!double.TryParse(value, out result))
          return;
        this._value = result;
      }
    }
  }
}
