namespace FENROBEX.Client.OverviewModule.Views.Dialogs
{
    /// <summary>
    /// Asks whether to save the changed overview maps (SaveMapConfigurationsDialogsViewModel).
    /// </summary>
    public partial class SaveConfigurationDialog
    {
        public SaveConfigurationDialog()
        {
            InitializeComponent();
        }
    }
}
