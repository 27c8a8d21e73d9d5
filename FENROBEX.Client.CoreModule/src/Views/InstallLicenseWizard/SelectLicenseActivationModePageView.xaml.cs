/*
 * Code-behind for a license-wizard page; the constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.CoreModule.Views.InstallLicenseWizard
{
  /// <summary>
  /// Interaction logic for SelectLicenseActivationModePageView.xaml
  /// </summary>
  public partial class SelectLicenseActivationModePageView : UserControl
  {
    public SelectLicenseActivationModePageView()
    {
      this.InitializeComponent();
    }
  }
}
