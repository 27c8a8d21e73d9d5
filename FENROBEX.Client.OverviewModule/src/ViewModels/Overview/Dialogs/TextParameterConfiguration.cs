/*
 * Edits a parameter's display name, with an option to fall back to a default name. Init takes the
 * current name from the data and builds the default from the measurement parameter. The
 * IsDefaultVal flag from the base class drives SetDefaults, which swaps between that default and
 * the last custom text.
 */
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Data.Measurements;
using Microsoft.Practices.ServiceLocation;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
  public class TextParameterConfiguration :
    LineDiagramParameterConfiguraion
  {
    private string _originValue;
    private string _value;
    private string _previousVal;
    private string _defaultName;
    private ISetupDialogController _sdc;

    public string Value
    {
      get
      {
        return this._value;
      }
      set
      {
        this._value = value;
        // Typing a name other than the default while the default is active remembers that name and
        // clears the flag. SetDefaults(false) then assigns the same text again, and because the
        // flag is already false, that nested set does not loop.
        if (this.IsDefaultVal && this._value != this._defaultName)
        {
          this._previousVal = this._value;
          this.IsDefaultVal = false;
        }
        this.RaisePropertyChanged("Value");
        this.RaiseConfigurationChangedEvent();
      }
    }

    public string ParameterCode { get; protected set; }

    public override bool IsConfiguraionChanged()
    {
      return this._originValue != this._value;
    }

    public TextParameterConfiguration(OverviewParameterConfigurationType type) : base(type)
    {
      this._sdc = ServiceLocator.Current.GetInstance<ISetupDialogController>();
    }

    internal override void Init(ParameterAttribureData paramData)
    {
      base.Init(paramData);
      MeasurementParameterBase parameter = paramData.Parameter;
      this._value = paramData.DisplayName;
      this._originValue = paramData.DisplayName;
      this.DisplayName = OverviewUtils.GetParameterNameOnlyPhase(parameter);
      this._defaultName = this.DisplayName;
    }

    protected override void SetDefaults(bool isDefault)
    {
      if (isDefault)
      {
        this._previousVal = this._value;
        this.Value = this._defaultName;
      }
      else
        this.Value = this._previousVal;
    }
  }
}
