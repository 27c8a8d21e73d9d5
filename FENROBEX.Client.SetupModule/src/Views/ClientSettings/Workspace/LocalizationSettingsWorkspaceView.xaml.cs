/*
 * Localization settings workspace whose code-behind only loads its markup-defined layout. It
 * declares no members besides the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.SetupModule.ViewModels.ClientSettings;

namespace FENROBEX.Client.SetupModule.Views.ClientSettings.Workspace;

/// <summary>
/// Interaction logic for LocalizationSettingsWorkspaceView.xaml
/// </summary>
public partial class LocalizationSettingsWorkspaceView
{
    public LocalizationSettingsWorkspaceView()
    {
        InitializeComponent();
    }
    
}
