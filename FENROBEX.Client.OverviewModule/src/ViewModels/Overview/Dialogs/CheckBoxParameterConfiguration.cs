/*
 * A checkbox option in the parameter edit dialog. Setting IsChecked stores the value, notifies the
 * view and raises the base change event, so ParameterEditViewModel can recheck which options
 * changed.
 */
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
  public class CheckBoxParameterConfiguration :
    LineDiagramParameterConfiguraion
  {
    private bool _value;
    private bool _originValue;

    public CheckBoxParameterConfiguration(
      OverviewParameterConfigurationType type) : 
      base(type)
    {
    }

    public bool IsChecked
    {
      get
      {
        return this._value;
      }
      set
      {
        this._value = value;
        this.RaisePropertyChanged("IsChecked");
        this.RaiseConfigurationChangedEvent();
      }
    }

    /// <summary>
    /// A change means the current state differs from _originValue.
    /// </summary>
    public override bool IsConfiguraionChanged()
    {
      return this._value != this._originValue;
    }

    internal override void Init(ParameterAttribureData paramData)
    {
      base.Init(paramData);
    }
  }
}
