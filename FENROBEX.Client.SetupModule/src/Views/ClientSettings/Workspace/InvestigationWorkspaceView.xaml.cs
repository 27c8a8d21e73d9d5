/*
 * Investigation workspace control whose code-behind only loads its markup-defined layout. Any data
 * it shows comes through bindings to the DataContext it is given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using FENROBEX.Client.SetupModule.ViewModels.ClientSettings;
using Color = System.Windows.Media.Color;

namespace FENROBEX.Client.SetupModule.Views.ClientSettings.Workspace;

/// <summary>
/// Interaction logic for InvestigationWorkspaceView.xaml
/// </summary>
public partial class InvestigationWorkspaceView : UserControl
{
    public InvestigationWorkspaceView()
    {
        InitializeComponent();
    }
}
