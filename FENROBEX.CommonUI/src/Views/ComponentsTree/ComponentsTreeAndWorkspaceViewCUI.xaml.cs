/*
 * Code-behind for the components tree and workspace user control; the constructor only loads the
 * XAML-defined layout.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.Views.ComponentsTree
{
    /// <summary>
    /// Interaction logic for ComponentsTreeAndWorkspaceViewCUI.xaml
    /// </summary>
    public partial class ComponentsTreeAndWorkspaceViewCUI : UserControl
    {
        public ComponentsTreeAndWorkspaceViewCUI()
        {
            InitializeComponent();
        }
    }
}
