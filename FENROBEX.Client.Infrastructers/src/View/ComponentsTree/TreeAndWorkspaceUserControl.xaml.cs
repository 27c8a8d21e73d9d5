/*
 * Code-behind for a XAML user control; the constructor does nothing beyond InitializeComponent,
 * which builds the declared layout.
 */
using System.Windows;
using System.Windows.Controls;
using DxTN = DevExpress.Xpf.Grid;
using DxTree = DevExpress.Xpf.Core;

namespace FENROBEX.Client.Infrastructers.View.ComponentsTree
{
    /// <summary>
    /// Interaction logic for TreeAndWorkspaceUserControl.xaml
    /// </summary>
    public partial class TreeAndWorkspaceUserControl : UserControl
    {
        public TreeAndWorkspaceUserControl()
        {
            InitializeComponent();
        }
    }
}
