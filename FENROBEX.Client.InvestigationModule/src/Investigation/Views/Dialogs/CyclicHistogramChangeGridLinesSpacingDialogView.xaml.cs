using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for CyclicHistogramChangeGridLinesSpacingDialogView.xaml: the dialog of CyclicHistogramChangeGridLinesSpacingDialogViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class CyclicHistogramChangeGridLinesSpacingDialogView : DXWindow
    {
        public CyclicHistogramChangeGridLinesSpacingDialogView()
        {
            InitializeComponent();
        }
    }
}
