namespace FENROBEX.Tasks.ExportPriredorTaskUI.View
{
    using AddOn.TaskUI.AddOnView;

    /// <summary>
    /// The Priredor report wizard's view (missing from the sources; written in the plainest form of its
    /// siblings, e.g. ExportExcelWizardView): the host binds the wizard view model as DataContext.
    /// </summary>
    public partial class PriredorWizardControl : UIElementView
    {
        public PriredorWizardControl()
        {
            InitializeComponent();
        }
    }
}
