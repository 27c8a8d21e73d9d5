// Written for the build: the first commit has no view for this dialog, only its callers (SystemController /
// the event wizard), which create it, set its view model as DataContext and call ShowDialog. Plainest form.
using System.Windows;

namespace FENROBEX.Client.SystemModule.Views.Dialogs
{
    public partial class DeleteDataFromDBDialog : Window
    {
        public DeleteDataFromDBDialog()
        {
            InitializeComponent();
        }
    }
}
