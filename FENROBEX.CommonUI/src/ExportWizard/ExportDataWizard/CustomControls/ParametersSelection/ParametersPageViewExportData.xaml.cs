/*
 * Code-behind whose constructor only calls InitializeComponent to load the control's XAML; no
 * other logic lives here.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.CustomControls.ParametersSelection
{
    /// <summary>
    /// Interaction logic for ParametersPageViewExportData.xaml
    /// </summary>
    public partial class ParametersPageViewExportData : UserControl
    {
        public ParametersPageViewExportData()
        {
            InitializeComponent();
        }
    }
}
