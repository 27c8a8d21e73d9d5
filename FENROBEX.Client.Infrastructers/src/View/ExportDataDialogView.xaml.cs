using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Infrastructers.View
{
    /// <summary>
    /// Interaction logic for ExportDataDialogView.xaml: the progress of an export (ExportDataDialogViewModelBase: a chart,
    /// a view or an investigation to a file), closed when the view model raises RequestClose.
    /// </summary>
    public partial class ExportDataDialogView : DXWindow
    {
        public ExportDataDialogView()
        {
            InitializeComponent();
        }
    }
}
