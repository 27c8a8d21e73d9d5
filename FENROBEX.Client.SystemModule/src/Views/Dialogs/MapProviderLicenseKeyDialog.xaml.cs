/*
 * Code-behind for the map provider license key dialog, in which both buttons close the dialog.
 */
using FENROBEX.Client.SystemModule.ViewModules.Dialogs;
using System.Windows;
namespace FENROBEX.Client.SystemModule.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for MapProviderLicenseKeyDialog.xaml
    /// </summary>
    public partial class MapProviderLicenseKeyDialog
    {
        public MapProviderLicenseKeyDialog()
        {
            InitializeComponent();
        }

        void CancelHandler(object sender, RoutedEventArgs e)
        {
            // Only Cancel marks the bound view model as canceled, so IsCanceled is what separates
            // the two outcomes; if the DataContext is unset or of another type, the flag is
            // skipped but the dialog still closes.
            KeyLicenseViewModelBase viewModel = DataContext as KeyLicenseViewModelBase;
            if (viewModel != null)
                viewModel.IsCanceled = true;
            Close();
        }

        void OKHandler(object sender, RoutedEventArgs e)
        {
            Close();
        }   
    }
}
