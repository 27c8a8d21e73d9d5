/*
 * A DevExpress window that shows a wizard whose view model is assigned as DataContext.
 */
using System;
using System.Windows;
using FENROBEX.Client.CoreModule.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using DevExpress.Xpf.Core;

namespace FENROBEX.Client.CoreModule.Views
{
  public partial class WizardDialog : DXWindow
  {
    public WizardDialog()
    {
      this.InitializeComponent();
    }

    public WizardViewModel ViewModel
    {
      set
      {
        base.DataContext = value;
      }
    }

    /// <summary>
    /// After the content renders, the window drops topmost status and takes activation, so it no
    /// longer stays above other windows.
    /// </summary>
    private void DXWindow_ContentRendered(object sender, EventArgs e)
    {
      base.Topmost = false;
      base.Activate();
    }
  }
}
