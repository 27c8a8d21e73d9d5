/*
 * Connection settings workspace control whose code-behind only loads its markup-defined layout. It
 * adds no handlers or state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FENROBEX.Client.SetupModule.ViewModels.ClientSettings;

namespace FENROBEX.Client.SetupModule.Views.ClientSettings.Workspace;

/// <summary>
/// Interaction logic for ConnectionSettingsWorkspaceView.xaml
/// </summary>
public partial class ConnectionSettingsWorkspaceView : UserControl
{
    public ConnectionSettingsWorkspaceView()
    {
        InitializeComponent();
            
    }
}
