using DevExpress.Xpf.Core;

namespace FENROBEX.Client.CoreModule.Views
{
    /// <summary>
    /// Interaction logic for DownloadNewVersionDialog.xaml: the new client version offer of
    /// DownloadNewVersionViewModel, closed when the view model raises RequestClose.
    /// </summary>
    public partial class DownloadNewVersionDialog : DXWindow
    {
        public DownloadNewVersionDialog()
        {
            InitializeComponent();
        }
    }
}
