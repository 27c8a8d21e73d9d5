/*
 * Modal selection window that sets DialogResult to true on OK and false on Cancel, so the code
 * that called ShowDialog can tell which button closed it.
 */
using System.Windows;

using DevExpress.Xpf.Core;

namespace FENROBEX.Client.SetupModule.Views.Users;

public partial class PermissionExceptionsSelectComponentsView : DXWindow
{
    public PermissionExceptionsSelectComponentsView()
    {
        InitializeComponent();
    }

    private void CancelHandler(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OkHandler(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
