/*
 * Code-behind whose constructor only calls InitializeComponent to load the control's XAML; it adds
 * no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.CustomControls.ParametersSelection
{
    /// <summary>
    /// Interaction logic for ComponentsTreeAndWorkspaceViewData.xaml
    /// </summary>
    public partial class ComponentsTreeAndWorkspaceViewData : UserControl
    {
        public ComponentsTreeAndWorkspaceViewData()
        {
            InitializeComponent();
        }
    }
}
