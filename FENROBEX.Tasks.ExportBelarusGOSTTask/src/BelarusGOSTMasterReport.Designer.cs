namespace FENROBEX.Tasks.ExportBelarusGOSTTask
{
    partial class BelarusGOSTMasterReport
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
