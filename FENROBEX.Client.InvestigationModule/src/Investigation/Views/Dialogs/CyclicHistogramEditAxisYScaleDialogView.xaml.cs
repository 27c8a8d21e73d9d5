using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for CyclicHistogramEditAxisYScaleDialogView.xaml: the dialog of CyclicHistogramEditAxisYScaleDialogViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class CyclicHistogramEditAxisYScaleDialogView : DXWindow
    {
        public CyclicHistogramEditAxisYScaleDialogView()
        {
            InitializeComponent();
        }
    }
}
