using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Infrastructers.CustomControls
{
    /// <summary>
    /// Interaction logic for RenameLegendItemsView.xaml: the dialog of RenameLegendItemsViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class RenameLegendItemsView : DXWindow
    {
        public RenameLegendItemsView()
        {
            InitializeComponent();
        }
    }
}
