/*
 * Code-behind for a WPF user control with no logic of its own: the constructor only calls
 * InitializeComponent, which loads the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.CommonUI;
using TelroLor;
using DevExpress.Xpf.Editors;
using FENROBEX.Data.Measurements.StandardParameter;
using System.Windows.Threading;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.CustomControls.ParametersSelection
{
    /// <summary>
    /// Interaction logic for ComponentsTreeAndWorkspaceViewComtrade.xaml
    /// </summary>
    public partial class ComponentsTreeAndWorkspaceViewComtrade : UserControl
    {
        public ComponentsTreeAndWorkspaceViewComtrade()
        {
            // This must run before any element declared in the markup is used, because it is what
            // creates those elements.
            InitializeComponent();
        }
    }
}
