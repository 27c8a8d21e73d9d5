/*
 * Code-behind for the wizard's XAML control. The constructor only loads the markup, and GetUI sets
 * its DataContext to the wizard view model.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.Tasks.ExportPQDIFTaskUI.ViewModels;

namespace FENROBEX.Tasks.ExportPQDIFTaskUI.View
{
    /// <summary>
    /// Interaction logic for ExportPQDiffWizardControl.xaml
    /// </summary> 
    public partial class ExportPQDiffWizardControl : UIElementView
    {
        public ExportPQDiffWizardControl()
        {
            InitializeComponent();
        } 

    }
}
