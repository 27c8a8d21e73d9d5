/*
 * Code-behind for a WPF dialog that loads its XAML markup and closes itself when its cancel
 * handler receives a routed event.
 */
using DevExpress.Xpf.Grid;
using System.Windows;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for AddServerDialog.xaml
    /// </summary>
    public partial class AddServerDialog
    {
        public AddServerDialog()
        {
            InitializeComponent();
        }

        private void CancelHandler(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
