/*
 * WPF code-behind for the export wizard view; it only loads its XAML, and the view model is
 * attached later through DataContext.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Tasks.ExportExcelTaskUI.View
{
    /// <summary>
    /// Interaction logic for ExportExcelWizardView.xaml
    /// </summary>
    public partial class ExportExcelWizardView : UIElementView
    {
        public ExportExcelWizardView()
        {
            InitializeComponent();
        }
    }
}
