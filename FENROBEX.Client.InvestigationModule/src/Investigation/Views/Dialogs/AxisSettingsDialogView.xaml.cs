using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for AxisSettingsDialogView.xaml: the dialog of AxisSettingsDialogViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class AxisSettingsDialogView : DXWindow
    {
        public AxisSettingsDialogView()
        {
            InitializeComponent();
        }
    }
}
