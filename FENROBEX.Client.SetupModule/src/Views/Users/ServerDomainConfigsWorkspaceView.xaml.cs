/*
 * Code-behind for a WPF user control whose layout lives in XAML.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SetupModule.Views.Users;

public partial class ServerDomainConfigsWorkspaceView : UserControl
{
    public ServerDomainConfigsWorkspaceView()
    {
        InitializeComponent();
    }
}
