using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for ProcessItemsDialog.xaml: the approve-and-process dialog of ProcessItemsViewModel
    /// (deleting or running tasks, deleting components), closed when the view model raises RequestClose.
    /// </summary>
    public partial class ProcessItemsDialog : DXWindow
    {
        public ProcessItemsDialog()
        {
            InitializeComponent();
        }
    }
}
