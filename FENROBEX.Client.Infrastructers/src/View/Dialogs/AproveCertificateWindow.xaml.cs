/*
 * Code-behind for a WPF window whose constructor only loads the XAML markup paired with this
 * class.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for AproveCertificateWindow.xaml
    /// </summary>
    public partial class AproveCertificateWindow
    {
        public AproveCertificateWindow()
        {
            InitializeComponent();
        }
    }
}
