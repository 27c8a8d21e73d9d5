/*
 * Edits optional lower and upper limits for a parameter. Each limit is held twice: as the text the
 * view binds to, and as a float used for comparisons. float.MinValue and float.MaxValue mark a
 * disabled lower or upper limit. The enable flags, the text setters and Init keep text and float
 * in step and raise the change event. The indexer checks that each enabled field is numeric and
 * that min stays below max, and GetMinThreshold and GetMaxThreshold return the values to store.
 */
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
  public class ThresholdParameterConfiguration :
    LineDiagramParameterConfiguraion
  {
    private const float MIN_VALUE = float.MinValue;
    private const float MAX_VALUE = float.MaxValue;
    private string _minThresholdStr;
    private float _minThreshold;
    private string _maxThresholdStr;
    private float _originMinThreshold;
    private float _maxThreshold;
    private float _originMaxThreshold;
    private bool _isMinThresholdEnabled;
    private bool _isMaxThresholdEnabled;

    public ThresholdParameterConfiguration(
      OverviewParameterConfigurationType type) : 
      base(type)
    {
    }

    public string MinThreshold
    {
      get
      {
        return this._minThresholdStr;
      }
      set
      {
        this._minThresholdStr = value;
        // Unparsable text becomes NaN, which never equals the original and so counts as a change.
        // NaN also never fails the min >= max test, so the indexer reports the text itself
        // instead.
        this._minThreshold = this.GetNativeValue(value);
        this.RaisePropertyChanged("MinThreshold");
        this.RaiseConfigurationChangedEvent();
      }
    }

    public string MaxThreshold
    {
      get
      {
        return this._maxThresholdStr;
      }
      set
      {
        this._maxThresholdStr = value;
        this._maxThreshold = this.GetNativeValue(value);
        this.RaisePropertyChanged("MaxThreshold");
        this.RaiseConfigurationChangedEvent();
      }
    }

    public bool IsMinThresholdEnabled
    {
      get
      {
        return this._isMinThresholdEnabled;
      }
      set
      {
        this._isMinThresholdEnabled = value;
        // Turning the limit off sets the float to float.MinValue, which IsConfiguraionChanged then
        // compares with the original, so an original of 5 counts as changed. Turning it on
        // re-reads the text. Empty or unparsable text leaves 0, because a failed float.TryParse
        // writes 0 to its out argument.
        if (!value)
          this._minThreshold = MIN_VALUE;
        else
          float.TryParse(this._minThresholdStr, out this._minThreshold);
        this.RaisePropertyChanged("IsMinThresholdEnabled");
        this.RaisePropertyChanged("MinThreshold");
        this.RaiseConfigurationChangedEvent();
      }
    }

    public bool IsMaxThresholdEnabled
    {
      get
      {
        return this._isMaxThresholdEnabled;
      }
      set
      {
        this._isMaxThresholdEnabled = value;
        if (!value)
          this._maxThreshold = MAX_VALUE;
        else
          float.TryParse(this._maxThresholdStr, out this._maxThreshold);
        this.RaisePropertyChanged("IsMaxThresholdEnabled");
        this.RaisePropertyChanged("MaxThreshold");
        this.RaiseConfigurationChangedEvent();
      }
    }

    /// <summary>
    /// A change is any exact difference from the original in either limit; no tolerance is applied.
    /// </summary>
    public override bool IsConfiguraionChanged()
    {
      if ((double) this._minThreshold == (double) this._originMinThreshold)
        return (double) this._maxThreshold != (double) this._originMaxThreshold;
      return true;
    }

    internal override void Init(ParameterAttribureData paramData)
    {
      base.Init(paramData);
      MeasurementParameterBase parameter = paramData.Parameter;
      this.DisplayName = OverviewUtils.GetParameterNameOnlyPhase(parameter);
      this._originMinThreshold = paramData.MinThreshold;
      this._minThreshold = paramData.MinThreshold;
      // A disabled limit shows as empty text rather than as the extreme float.
      this._minThresholdStr = this._minThreshold == MIN_VALUE ? "" : this._minThreshold.ToString();
      // Enabling goes through the property setter, which re-parses the text just built and raises
      // the change event.
      if (paramData.MinThreshold != MIN_VALUE)
        this.IsMinThresholdEnabled = true;
      this._originMaxThreshold = paramData.MaxThreshold;
      this._maxThreshold = paramData.MaxThreshold;
      this._maxThresholdStr = this._maxThreshold == MAX_VALUE ? "" : this._maxThreshold.ToString();
      if (paramData.MaxThreshold != MAX_VALUE)
        this.IsMaxThresholdEnabled = true;
    }

    /// <summary>
    /// Callers get float.MinValue whenever the lower limit is off, whatever the float field holds.
    /// </summary>
    public float GetMinThreshold()
    {
      float num = MIN_VALUE;
      if (this._isMinThresholdEnabled)
        num = this._minThreshold;
      return num;
    }

    public float GetMaxThreshold()
    {
      float num = MAX_VALUE;
      if (this._isMaxThresholdEnabled)
        num = this._maxThreshold;
      return num;
    }

    /// <summary>
    /// Only enabled fields are checked, and non-numeric text takes priority over the range check.
    /// Otherwise min &gt;= max fails, so equal limits are rejected too; for example, min 10 and max
    /// 5 put the min/max message on both fields. When max is off its float is float.MaxValue, so
    /// the range check on min fails only when min itself is float.MaxValue.
    /// </summary>
    public override string this[string propertyName]
    {
      get
      {
        string str = (string) null;
        switch (propertyName)
        {
          case "MinThreshold":
            if (!this.IsMinThresholdEnabled)
              break;
            if (this.IsValidValue(this._minThresholdStr))
            {
              if ((double) this._minThreshold >= (double) this._maxThreshold)
              {
                str = TranslationManager.Instance.TranslateOrSetDefault(
                  "Overview_LineDiagram_MinMax_ErrorMessage",
                  "Min value can't be greater than max value!");
                break;
              }
              break;
            }
            str = TranslationManager.Instance.TranslateOrSetDefault(
              "Overview_LineDiagram_ValueShouldBeNumeric",
              "Invalid value, (The Value should be numeric)");
            break;
          case "MaxThreshold":
            if (!this.IsMaxThresholdEnabled)
              break;
            if (this.IsValidValue(this._maxThresholdStr))
            {
              if ((double) this._minThreshold >= (double) this._maxThreshold)
              {
                str = TranslationManager.Instance.TranslateOrSetDefault(
                  "Overview_LineDiagram_MinMax_ErrorMessage",
                  "Min value can't be greater than max value!");
                break;
              }
              break;
            }
            str = TranslationManager.Instance.TranslateOrSetDefault(
              "Overview_LineDiagram_ValueShouldBeNumeric",
              "Invalid value, (The Value should be numeric)");
            break;
        }
        return str;
      }
    }

    public override bool IsValidConfiguration()
    {
      // Both messages are null when the configuration is valid, and null + null concatenates to an
      // empty string.
      if (!string.IsNullOrEmpty(this["MinThreshold"] + this["MaxThreshold"]))
        return false;
      return true;
    }

    /// <summary>
    /// Text that is only whitespace is rejected before parsing.
    /// </summary>
    private bool IsValidValue(string strVal)
    {
      bool flag = true;
      if (string.IsNullOrWhiteSpace(strVal))
        flag = false;
      else if (!float.TryParse(strVal, out float _))
        flag = false;
      return flag;
    }

    private float GetNativeValue(string value)
    {
      float result = float.NaN;
      float num;
      if (float.TryParse(value, out num))
        result = num;
      return result;
    }
  }
}
