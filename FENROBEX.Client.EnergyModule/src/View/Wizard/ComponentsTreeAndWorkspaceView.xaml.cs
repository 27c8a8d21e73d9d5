/*
 * Code-behind for the wizard's components tree and workspace step. It only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.EnergyModule.View.Wizard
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
