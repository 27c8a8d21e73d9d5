/*
 * Dialog code-behind whose save button asks a SetNetworkCredentialsViewModel DataContext to store
 * its credentials and then closes. Cancel closes without saving.
 */
using DevExpress.Xpf.Core;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for SetNetworkCredentialsDialog.xaml
    /// </summary>
    public partial class SetNetworkCredentialsDialog : DXWindow
    {
        public SetNetworkCredentialsDialog()
        {
            this.InitializeComponent();
        }

        private void SaveCredentialsHandler(object sender, RoutedEventArgs e)
        {
            // With a DataContext of another type, nothing is saved, but the dialog still closes.
            SetNetworkCredentialsViewModel vm = this.DataContext as SetNetworkCredentialsViewModel;
            if (vm != null)
                vm.SaveCredentialsToWorkspace();
            this.Close();
        }

        private void CancelHandler(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
