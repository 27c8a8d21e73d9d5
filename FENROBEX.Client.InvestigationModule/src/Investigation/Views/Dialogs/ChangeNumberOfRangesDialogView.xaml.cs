using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for ChangeNumberOfRangesDialogView.xaml: the dialog of ChangeNumberOfRangesDialogViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class ChangeNumberOfRangesDialogView : DXWindow
    {
        public ChangeNumberOfRangesDialogView()
        {
            InitializeComponent();
        }
    }
}
