namespace FENROBEX.Tasks.ReportTask
{
    partial class MasterReportNRS
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
