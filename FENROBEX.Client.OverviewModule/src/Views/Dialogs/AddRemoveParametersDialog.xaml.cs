namespace FENROBEX.Client.OverviewModule.Views.Dialogs
{
    /// <summary>
    /// Chooses the real-time parameters of the overview components (SelectRealtimeParametersViewModel).
    /// </summary>
    public partial class AddRemoveParametersDialog
    {
        public AddRemoveParametersDialog()
        {
            InitializeComponent();
        }
    }
}
