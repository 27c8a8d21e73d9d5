/*
 * Small dialog that carries a single size value. OK and Cancel both raise RequestClose and set
 * IsCancel. Both commands can always execute, because their can-execute check is CanClose, which
 * is always true.
 */
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Wizards
{
  public class ParameterSizeViewModel :
    NotificationObject,
    ICloseViewModel
  {
    public double ParameterSize { get; set; }

    public DelegateCommand CancelCommand { get; set; }

    public DelegateCommand OKCommand { get; set; }

    /// <summary>
    /// Defaults to false, so a window closed without either command reads as accepted.
    /// </summary>
    public bool IsCancel { get; private set; }

    public bool CanClose
    {
      get
      {
        return true;
      }
    }

    public event EventHandler RequestClose;

    public void Cancel()
    {
      this.IsCancel = true;
      if (this.RequestClose == null)
        return;
      this.RequestClose((object) this, EventArgs.Empty);
    }

    public void OK()
    {
      this.IsCancel = false;
      if (this.RequestClose == null)
        return;
      this.RequestClose((object) this, EventArgs.Empty);
    }

    public ParameterSizeViewModel(double size)
    {
      this.ParameterSize = size;
      this.CancelCommand = new DelegateCommand((Action) (() => this.Cancel()), (Func<bool>) (() => this.CanClose));
      this.OKCommand = new DelegateCommand((Action) (() => this.OK()), (Func<bool>) (() => this.CanClose));
    }
  }
}
