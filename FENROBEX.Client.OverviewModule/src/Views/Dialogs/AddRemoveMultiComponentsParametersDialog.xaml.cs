namespace FENROBEX.Client.OverviewModule.Views.Dialogs
{
    /// <summary>
    /// Chooses the real-time parameters of several components of an electrical diagram (SelectRealTimeMulticomponentParamsViewModel).
    /// </summary>
    public partial class AddRemoveMultiComponentsParametersDialog
    {
        public AddRemoveMultiComponentsParametersDialog()
        {
            InitializeComponent();
        }
    }
}
