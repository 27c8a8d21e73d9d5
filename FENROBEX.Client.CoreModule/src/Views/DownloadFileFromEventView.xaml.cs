using DevExpress.Xpf.Core;

namespace FENROBEX.Client.CoreModule.Views
{
    /// <summary>
    /// Interaction logic for DownloadFileFromEventView.xaml: downloads a file attached to an event
    /// (DownloadFileFromEventViewModel) and offers to open or save it; closed when the view model raises RequestClose.
    /// </summary>
    public partial class DownloadFileFromEventView : DXWindow
    {
        public DownloadFileFromEventView()
        {
            InitializeComponent();
        }
    }
}
