using FENROBEX.AddOn.TaskUI.AddOnView;

namespace FENROBEX.Tasks.NotificationTaskUI.View
{
    /// <summary>
    /// The notification wizard's view (missing from the sources; written in the plainest form of its
    /// siblings, e.g. ExportExcelWizardView): the host binds the wizard view model as DataContext.
    /// </summary>
    public partial class NotificationWizardView : UIElementView
    {
        public NotificationWizardView()
        {
            InitializeComponent();
        }
    }
}
