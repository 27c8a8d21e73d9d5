/*
 * Report with one red multiline label that shows an error text; SetError fills it and makes it
 * visible.
 */
using FENROBEX.Translator;
using System;

namespace FENROBEX.Tasks.FaultLocationTasks.Output
{
    public partial class ErrorReport : DevExpress.XtraReports.UI.XtraReport
    {
        public ErrorReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses ToString, so the label shows the exception type, message and stack trace.
        /// </summary>
        internal void SetError(Exception ex)
        {
            SetError(ex.ToString());
        }
        internal void SetError(string error)
        {
            xrErrorMessoge.Text = error;
            xrErrorMessoge.Visible = true;
        }
    }
}
