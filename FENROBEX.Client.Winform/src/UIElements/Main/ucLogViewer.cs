// Written from its callers (frmMain's log commands through frmLogViewer, frmNotificationsViewer; the original
// control is not in the sources): a component's log records as its server keeps them, newest first; a view
// (downloading, data coordinator, database) shows the records with that keyword.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

using FENROBEX.Logger;
using FENROBEX.Server.Common.Server.Log;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public class ucLogViewer : ucBase
    {
        public enum LogView
        {
            Downloading,
            DataCoordinator,
            Database
        }

        private const int MAX_RECORDS = 1000;

        private GridControl grdLog;
        private GridView gvLog;

        public ucLogViewer()
        {
            grdLog = new GridControl();
            grdLog.Dock = DockStyle.Fill;
            gvLog = new GridView();
            grdLog.MainView = gvLog;
            Controls.Add(grdLog);
        }

        public SolsaVelRecord Component { get; set; }
        public LogView? View { get; set; }

        /// <summary>
        /// Reads the component's log records from its server and shows them.
        /// </summary>
        public void LoadLog()
        {
            DataTable table = new DataTable();
            table.Columns.Add(LanguageManager.Translate("LogViewer_Column_Time"), typeof(DateTime));
            table.Columns.Add(LanguageManager.Translate("LogViewer_Column_Severity"), typeof(string));
            table.Columns.Add(LanguageManager.Translate("LogViewer_Column_Component"), typeof(string));
            table.Columns.Add(LanguageManager.Translate("LogViewer_Column_Message"), typeof(string));

            SolsaVelRecord component = Component;
            SolsaVelServerRecord server = component as SolsaVelServerRecord ?? (component != null ? component.RelatedServer : null);
            if (server != null)
            {
                List<string> keywords = View.HasValue ? new List<string> { View.Value.ToString() } : null;
                List<LogRecord> records = server.GetLogRecords(component, new List<string> { component.PhysicalName }, null, null, MAX_RECORDS, LogType.Debug, keywords);
                records.Sort((a, b) => b.LogDateTime.CompareTo(a.LogDateTime));
                foreach (LogRecord record in records)
                    table.Rows.Add(record.LogDateTime, record.Severity.ToString(), record.ComponentPhysicalName, record.LogMessage);
            }
            grdLog.DataSource = table;
        }
    }
}
