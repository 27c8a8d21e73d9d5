/*
 * Code-behind for a user control whose layout is defined in XAML; its constructor only calls
 * InitializeComponent to build that layout.
 */
using System.Windows;
using System.Windows.Controls;
using DxTN = DevExpress.Xpf.Grid;
using DxTree = DevExpress.Xpf.Core;

namespace FENROBEX.Client.Infrastructers.View.ComponentsTree
{
    /// <summary>
    /// Interaction logic for ComponentsTreeAndWorkspaceView.xaml
    /// </summary>
    public partial class ComponentsTreeAndWorkspaceView : UserControl
    {
        public ComponentsTreeAndWorkspaceView()
        {
            InitializeComponent();

        }
    }
}
