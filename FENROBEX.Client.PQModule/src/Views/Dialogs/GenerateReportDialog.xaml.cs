namespace FENROBEX.Client.PQModule.Views.Dialogs
{
    /// <summary>
    /// Shows the progress of a power-quality report that GenerateReportViewModel runs on the server,
    /// and opens or saves the downloaded report.
    /// </summary>
    public partial class GenerateReportDialog
    {
        public GenerateReportDialog()
        {
            InitializeComponent();
        }
    }
}
