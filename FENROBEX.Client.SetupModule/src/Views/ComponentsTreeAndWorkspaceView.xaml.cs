/*
 * Code-behind for a WPF user control whose layout lives in XAML.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SetupModule.Views;

public partial class ComponentsTreeAndWorkspaceView : UserControl
{
    public ComponentsTreeAndWorkspaceView()
    {
        InitializeComponent();
    }
}
