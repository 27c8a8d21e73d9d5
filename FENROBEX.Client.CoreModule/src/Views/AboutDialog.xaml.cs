/*
 * Code-behind for a DevExpress window that builds its XAML-defined layout and closes itself from a
 * routed-event handler.
 */
using DevExpress.Xpf.Core;
using System.Windows;

namespace FENROBEX.Client.CoreModule.Views
{
    /// <summary>
    /// AboutDialog.xaml 的互動邏輯
    /// </summary>
    public partial class AboutDialog : DXWindow
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void CancelHandler(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes a ShowDialog call return false.
            this.Close();
        }
    }
}
