/*
 * Code-behind that copies the certificate password between the CertPassword box and the page view
 * model by hand, because WPF's PasswordBox.Password cannot be data bound: loading fills the box,
 * and each edit writes back.
 */
using System.Windows;
using System.Windows.Controls;

using FENROBEX.Tasks.UnitMaintenanceTaskUI.ViewModels.Pages;

namespace FENROBEX.Tasks.UnitMaintenanceTaskUI.View.Pages
{
    /// <summary>
    /// Interaction logic for UnitMaintenanceSelectActionPageView.xaml
    /// </summary>
    public partial class UnitMaintenanceSelectActionPageView : UserControl
    {
        public UnitMaintenanceSelectActionPageView()
        {
            InitializeComponent();
        }

        private void CertPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Edits are dropped while DataContext is unset or of another type.
            var vm = this.DataContext as UnitMaintenanceSelectActionPageViewModel;
            if (vm == null)
            {
                return;
            }

            vm.CertificatePassword = this.CertPassword.Password;
        }

        private void CertPassword_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as UnitMaintenanceSelectActionPageViewModel;
            if (vm == null)
            {
                return;
            }

            // Restores a password entered earlier when the page loads again; this raises
            // PasswordChanged, which writes the same value back.
            this.CertPassword.Password = vm.CertificatePassword;

        }
    }
}
