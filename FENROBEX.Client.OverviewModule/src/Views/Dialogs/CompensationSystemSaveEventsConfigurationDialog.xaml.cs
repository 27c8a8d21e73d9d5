using System.Windows;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Wizards;

namespace FENROBEX.Client.OverviewModule.Views.Dialogs
{
    /// <summary>
    /// Chooses the fault events and the time period searched for compensation systems; closes with true once the
    /// choice is applied (CompensationSystemSaveEventsConfigurationViewModel).
    /// </summary>
    public partial class CompensationSystemSaveEventsConfigurationDialog
    {
        public CompensationSystemSaveEventsConfigurationDialog()
        {
            InitializeComponent();
        }

        private void ApplyButtonHandler(object sender, RoutedEventArgs e)
        {
            (DataContext as CompensationSystemSaveEventsConfigurationViewModel)?.ApplySettings();
            DialogResult = true;
        }
    }
}
