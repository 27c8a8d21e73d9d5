using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for AddInvestigationByDragAndDropFilesWindow.xaml: the dialog of AddInvestigationByDragAndDropViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class AddInvestigationByDragAndDropFilesWindow : DXWindow
    {
        public AddInvestigationByDragAndDropFilesWindow()
        {
            InitializeComponent();
        }
    }
}
