namespace FENROBEX.Site.Common.Report
{
    public partial class EnergyXlsTemplateReport
    {
        /// <summary>
        /// A defined name the template lacks leaves that value out of the report; it is written to
        /// the trace and the report goes on.
        /// </summary>
        private void NotifyCodeNotFound(string CellCode)
        {
            System.Diagnostics.Trace.WriteLine("Energy report template: the defined name '" + CellCode + "' was not found in '" + _TemplateFilePath + "'");
        }
    }
}
