/*
 * Base for the editors shown in the parameter edit dialog. Each subclass keeps its own current and
 * original values and implements IsConfiguraionChanged. It calls RaiseConfigurationChangedEvent
 * whenever its value is set, so a listener on ConfigurationHasChanged can recheck the whole set.
 * Init hands in the parameter data after construction.
 */
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.ComponentModel;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
  public abstract class LineDiagramParameterConfiguraion :
    NotificationObject,
    IDataErrorInfo
  {
    private bool _isDefaultVal;
    public EventHandler ConfigurationHasChanged;

    public abstract bool IsConfiguraionChanged();

    public string DisplayName { get; set; }

    public ParameterAttribureData Data { get; protected set; }

    public OverviewParameterConfigurationType Type { get; protected set; }

    public LineDiagramParameterConfiguraion(OverviewParameterConfigurationType type)
    {
      this.Type = type;
    }

    public bool IsDefaultVal
    {
      get
      {
        return this._isDefaultVal;
      }
      set
      {
        // The field is updated before SetDefaults runs, so an override that sets other properties
        // already sees the new flag.
        this._isDefaultVal = value;
        this.SetDefaults(value);
        this.RaisePropertyChanged("IsDefaultVal");
      }
    }

    public virtual string Error
    {
      get
      {
        return "";
      }
    }

    /// <summary>
    /// By default IDataErrorInfo reports no error for any property; subclasses that take text input
    /// override this.
    /// </summary>
    public virtual string this[string propertyName]
    {
      get
      {
        return (string) null;
      }
    }

    public void RaiseConfigurationChangedEvent()
    {
      if (this.ConfigurationHasChanged == null)
        return;
      this.ConfigurationHasChanged((object) this, (EventArgs) null);
    }

    internal virtual void Init(ParameterAttribureData paramData)
    {
      this.Data = paramData;
    }

    protected virtual void SetDefaults(bool isDefault)
    {
    }

    public virtual bool IsValidConfiguration()
    {
      return true;
    }
  }
}
