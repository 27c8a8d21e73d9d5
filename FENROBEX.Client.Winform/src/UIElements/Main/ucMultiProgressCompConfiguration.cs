/*
 * Shows one grid row per node or site component from _Components. When the control loads, it
 * starts a background worker that sends each row's requested parameters from ComponentsData to
 * that node through SetNodeConfig. The worker compares the values the node returns with the
 * requested ones and writes progress text, a status icon and a clickable report of mismatched
 * parameters back into the bound DataTable. The applied values are collected in one dictionary,
 * handed to OnBackgroundWorkComplete as the worker result, and raised to listeners through
 * eUpdateFinished.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;


namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucMultiProgressCompConfiguration : ucMutliProgressBase
    {

        #region Fields

        /// <summary>
        /// Keyed by component PhysicalName, which is the grid row ID. Each value maps a
        /// NodeParameter, boxed as Object, to its requested value. A row whose ID has no entry here
        /// throws in the worker and ends in the catch block with the error icon.
        /// </summary>
        private Dictionary<String, Dictionary<Object, Object>> _ComponentsData;
        /// <summary>
        /// Maps each component PhysicalName to the PhysicalName of its related server, filled by
        /// PopulateGridView and read by the worker to find the record in the repository.
        /// Dictionary.Add throws if two records share a PhysicalName or if PopulateGridView runs
        /// twice.
        /// </summary>
        private Dictionary<String, String> _ComponentServers;

        #endregion


        #region Properties
        /// <summary>
        /// Set this before the control loads: OnLoad hands the dictionary reference held at that
        /// moment to the background worker, so assigning a new dictionary afterwards has no effect
        /// on the running update.
        /// </summary>
        public Dictionary<String, Dictionary<Object, Object>> ComponentsData
        {
            get { return _ComponentsData; }
            set { _ComponentsData = value; }
        }

        #endregion

        public ucMultiProgressCompConfiguration()
        {
            InitializeComponent();
            this.gvProgress.OptionsMenu.EnableColumnMenu = false;
            ShowGroupPanelText = false;

            _ComponentsData = new Dictionary<string, Dictionary<object, object>>();
            _ComponentServers = new Dictionary<String, String>();
        }

        /// <summary>
        /// Builds the columns, binds the table, then maximizes the grid, and only then starts the
        /// worker, because the worker reads its row list back from gvProgress. With no rows bound,
        /// the loop does nothing and the completion event receives an empty dictionary.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.CreateGridColumns(Operation.ComponentConfiguration);
            this.PopulateGridView();
            this.MaximizeGrid();
            BackgroundArgs args = new BackgroundArgs() { GridView = gvProgress, Data = _ComponentsData, ThreadName = "Configuration Update Thread" };
            DoBackgroundWork(args, false);
        }

        /// <summary>
        /// Empties the grid caption and hides the title instead of loading translated texts.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            GridCaption = string.Empty;
            HideTitle = true;
        }

        /// <summary>
        /// Assumes the base call has already produced a column with field name ID; this override
        /// only hides it. Setting VisibleIndex to Columns.Count after Add gives each new column an
        /// index past all existing ones, so Name, Progress and Report appear left to right in that
        /// order.
        /// </summary>
        protected override void OnCreateGridColumns(Operation operation)
        {
            base.OnCreateGridColumns(operation);
            GridColumn column = this.gvProgress.Columns["ID"];
            column.Visible = false;

            // Add name column
            column = this.gvProgress.Columns.Add();
            column.Name = "Name";
            column.Caption = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_VirtualName");
            column.FieldName = "Name";
            column.VisibleIndex = this.gvProgress.Columns.Count;
            column.OptionsColumn.AllowMove = false;
            column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            column.OptionsColumn.ReadOnly = true;
            column.OptionsColumn.AllowEdit = false;
            column.OptionsFilter.AllowFilter = false;

            // Add progress column
            column = this.gvProgress.Columns.Add();
            column.Name = "Progress";
            column.Caption = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_Progress");
            column.FieldName = "Progress";
            column.VisibleIndex = this.gvProgress.Columns.Count;
            column.OptionsColumn.AllowMove = false;
            column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            column.OptionsColumn.ReadOnly = true;
            column.OptionsColumn.AllowEdit = false;
            column.OptionsFilter.AllowFilter = false;

            // Add report details column
            column = this.gvProgress.Columns.Add();
            column.Name = "Report";
            column.Caption = FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_Report");
            column.FieldName = "Report";
            column.VisibleIndex = this.gvProgress.Columns.Count;
            column.OptionsColumn.AllowMove = false;
            column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            column.OptionsColumn.ReadOnly = true;
            // ReadOnly stays true while AllowEdit is true, so the hyperlink editor can receive
            // clicks but the cell text cannot be changed.
            column.OptionsColumn.AllowEdit = true;
            column.OptionsFilter.AllowFilter = false;
            RepositoryItemHyperLinkEdit hyperLink = new RepositoryItemHyperLinkEdit();
            // Clicking the link opens the list of mismatched parameters for the focused row.
            hyperLink.OpenLink += new OpenLinkEventHandler(riHyperLink_OpenLink);
            hyperLink.Name = "riHyperLink";
            hyperLink.AutoHeight = false;
            column.ColumnEdit = hyperLink;

            // Hidden column bound to the ReportData field, which holds each row's wrongParameters
            // dictionary for the hyperlink handler.
            column = this.gvProgress.Columns.Add();
            column.Name = "ReportData";
            column.FieldName = "ReportData";
            column.VisibleIndex = this.gvProgress.Columns.Count;
            column.OptionsColumn.AllowMove = false;
            column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            column.OptionsColumn.ReadOnly = true;
            column.OptionsColumn.AllowEdit = true;
            column.OptionsFilter.AllowFilter = false;
            column.Visible = false;
        }

        /// <summary>
        /// The DataTable columns are declared in the same order as the positional values passed to
        /// Rows.Add below: ID, Name, Progress, Report, ReportData, Status.
        /// </summary>
        protected override void PopulateGridView()
        {
            DataTable table = new DataTable();
            DataColumn id = new DataColumn("ID", typeof(String));
            table.Columns.Add(id);
            DataColumn name = new DataColumn("Name", typeof(String));
            table.Columns.Add(name);
            DataColumn progress = new DataColumn("Progress", typeof(String));
            table.Columns.Add(progress);
            DataColumn report = new DataColumn("Report", typeof(String));
            table.Columns.Add(report);
            DataColumn reportData = new DataColumn("ReportData", typeof(Object)); // Keep clicking data
            table.Columns.Add(reportData);
            DataColumn imageColumn = new DataColumn("Status", typeof(Image));
            table.Columns.Add(imageColumn);


            if (_Components != null)
            {
                // OfType skips null values and any entries that are not SolsaVelRecord instances.
                foreach (SolsaVelRecord deviceRecord in _Components.Values.OfType<SolsaVelRecord>())
                {
                    // Every matched record gets a server mapping, but only names containing
                    // ELSNODE or ELSSITE get a grid row.
                    this._ComponentServers.Add(deviceRecord.PhysicalName, deviceRecord.RelatedServer.PhysicalName);
                    // A name containing ELSNODE must belong to a SolsaVelNodeRecord, or the cast
                    // throws. The Name cell then receives the SignalStrength status, which stays
                    // null if TryGetStatus finds none.
                    if (deviceRecord.PhysicalName.Contains("ELSNODE")) // Component is node, requires signal strength
                    {
                        object SS = null;
                        
                        ((SolsaVelNodeRecord)deviceRecord).TryGetStatus(NodeParameter.SignalStrength, out SS);
                        // Report starts empty and ReportData null, so the hyperlink handler does
                        // nothing until the worker fills them.
                        table.Rows.Add(deviceRecord.PhysicalName, SS, FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_Progress_InitialMsg") + "...", string.Empty, null, Resources.G4k_16x16);
                    }
                    else if (deviceRecord.PhysicalName.Contains("ELSSITE")) // Component is site, requires name
                    {
                        // For site records the Name cell shows the site's Name status, or stays
                        // empty if it is not available.
                        object name1 = null;
                        ((SolsaVelSiteRecord)deviceRecord).TryGetStatus(FENROBEX.Server.Common.Site.SiteParameter.Name, out name1);
                        table.Rows.Add(deviceRecord.PhysicalName, name1, FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_Progress_InitialMsg") + "...", string.Empty, null, Resources.Site_16x16);
                    }
                }
            }

            // Binding goes through the view, which is why the worker later casts
            // gridView.DataSource back to DataView.
            grdProgress.DataSource = table;
            gvProgress.BestFitColumns();
        }

        /// <summary>
        /// Writes by table row index. The worker passes view row positions, which match table rows
        /// only because sorting, filtering and column moving are disabled on the grid.
        /// </summary>
        protected override void OnUpdateGridView(DataView view, string column, int row, object value)
        {
            DataTable table = view.Table;
            table.Rows[row][column] = value;
        }
       

        /// <summary>
        /// For each grid row, the worker applies the config, re-checks every component applied so
        /// far against its request, updates the row, and reports progress. The wait cursor set here
        /// is restored in the finally block even if a call outside the per-row try throws.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            try
            {
                UpdateMouseIcon(Cursors.WaitCursor);

                DevExpress.XtraGrid.Views.Grid.GridView gridView = ((BackgroundArgs)e.Argument).GridView;
                Dictionary<String, Dictionary<Object, Object>> dataDictionary = ((BackgroundArgs)e.Argument).Data;

                // Shared across all rows and assigned to e.Result, so the completion handler
                // receives one dictionary with an entry for every row that reached the applied
                // stage.
                Dictionary<String, Dictionary<Object, Object>> appliedData = new Dictionary<string, Dictionary<object, object>>();

                Boolean hasErrors = false;
                int rowCount = 0;
                Double progressPercentage = 0;

                // rowCount rises before the try, so failed rows still count toward the percentage,
                // but progress is only reported after a row succeeds.
                for (int i = 0; i < gvProgress.RowCount; i++)
                {
                    rowCount++;
                    hasErrors = false;

                    DataRow dataRow = gvProgress.GetDataRow(i);
                    String key = (String)dataRow["ID"];
                    try
                    {
                        // Throws KeyNotFoundException if no configuration was supplied for this
                        // row's ID.
                        Dictionary<Object, Object> config = dataDictionary[key]; // Dictionary<parName, parValue>
                        Dictionary<Object, Object> newConfigDict = new Dictionary<object, object>();

                        // Find parameter values in their correct order
                        Dictionary<NodeParameter, Object> parValues = new Dictionary<NodeParameter, object>();
                        Dictionary<String, List<Object>> wrongParameters = new Dictionary<string, List<object>>();
                        
                        // Load new values into the config dictionary
                        foreach (KeyValuePair<Object, Object> kPair in config)
                        {
                            // Each key must be a boxed NodeParameter, or the cast throws and the
                            // row is marked failed.
                            parValues.Add((NodeParameter)kPair.Key, kPair.Value);
                        }

                        SolsaVelRecord componentRecord = null;
                        string serverName = _ComponentServers[key];
                        // If the repository does not return the component, newConfigDict stays
                        // empty, so every requested parameter is later counted as missing and the
                        // row shows the error report.
                        if (FENROBEXRepository.Instance.TryGetComponent(serverName, key, out componentRecord))
                        {
                            // The returned dictionary holds the values the node reports after
                            // applying the config, with a 30-second timeout passed to
                            // SetNodeConfig.
                            Dictionary<NodeParameter, Object> setConfigReturn = ((SolsaVelNodeRecord)componentRecord).SetNodeConfig(parValues, TimeSpan.FromSeconds(30));
                            foreach (KeyValuePair<NodeParameter, Object> kPair in setConfigReturn)
                            {
                                newConfigDict.Add(kPair.Key, kPair.Value);
                            }
                        }

                        // Configuration process has been performed, grab output config and compare with current
                        appliedData.Add(key, newConfigDict);
                        // Only components already in appliedData are compared, so earlier rows are
                        // checked again on every pass. On the third row, wrongParameters holds
                        // lists for rows one to three, but hasErrors is set only by the current
                        // key.
                        foreach (KeyValuePair<String, Dictionary<Object, Object>> kPair in dataDictionary)
                        {
                            if (appliedData.ContainsKey(kPair.Key))
                            {
                                List<Object> wrongParamList = new List<object>();
                                // Equals on boxed values also compares types, so a requested boxed
                                // Int32 5 does not match a returned Int64 5 and is listed as
                                // wrong.
                                foreach (Object par in kPair.Value.Keys)
                                {
                                    // Parameters missing from the applied data are wrong
                                    if (!appliedData[kPair.Key].ContainsKey(par))
                                    {
                                        wrongParamList.Add(par);
                                        continue;
                                    }

                                    // Process byte[] differently
                                    if (appliedData[kPair.Key][par] is Byte[])
                                    {
                                        // The comparison runs against the applied value itself,
                                        // not the requested one, and casting a Byte[] to Int32
                                        // throws InvalidCastException; the row then lands in the
                                        // catch block below and gets the error icon.
                                        if (((Byte[])appliedData[kPair.Key][par]).Length != (Int32)appliedData[kPair.Key][par])
                                        {
                                            wrongParamList.Add(par);
                                            continue;
                                        }
                                    }
                                    else if (!appliedData[kPair.Key][par].Equals(kPair.Value[par]))
                                    {
                                        wrongParamList.Add(par);
                                    }
                                }

                                // wrongParameters is rebuilt for each row, and dataDictionary keys
                                // are unique, so this Add cannot hit a duplicate.
                                wrongParameters.Add(kPair.Key, wrongParamList);

                                if (wrongParamList.Count > 0 && kPair.Key == key)
                                {
                                    hasErrors = true;
                                }
                            }
                        }
                        // Marked as finished whether or not mismatches were found; failed rows in
                        // the catch block keep the initial message instead.
                        UpdateGridView(((DataView)gridView.DataSource), "Progress", i, LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_Progress_FinishedMsg"));

                        // Update progress bar
                        progressPercentage = ((Double)rowCount / (Double)gridView.RowCount) * 100;
                        // The cast truncates the percentage. With three rows, the first finished
                        // row gives 1/3*100 = 33.33, reported as 33.
                        this.bgWorker.ReportProgress((Int32)progressPercentage);

                        e.Result = appliedData;

                        // Set icon and on report data grid column
                        if (hasErrors)
                        {
                            UpdateGridView(((DataView)gridView.DataSource), "Report", i, FENROBEX.Server.Common.LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_Report_Details"));
                            // Stores the whole wrongParameters dictionary; the link handler picks
                            // out the entry for this row's ID.
                            UpdateGridView(((DataView)gridView.DataSource), "ReportData", i, wrongParameters);
                            UpdateGridView(((DataView)gridView.DataSource), "Status", i, Resources.error1);
                            UpdateDataRowErrorText(dataRow, LanguageManager.Translate("Server_MultiProgress_Tooltip_Error"));
                        }
                        else
                        {
                            UpdateGridView(((DataView)gridView.DataSource), "Status", i, Resources.check);
                            UpdateDataRowErrorText(dataRow, LanguageManager.Translate("Server_MultiProgress_Tooltip_Success"));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A row that throws gets the exception message as its error text and the
                        // error icon, with no report link.
                        DataRow dr = gridView.GetDataRow(i);
                        this.UpdateDataRowErrorText(dr, ex.Message);
                        // A failed row still hands over the components applied so far, so
                        // OnBackgroundWorkComplete always receives the dictionary type.
                        e.Result = appliedData;
                        UpdateGridView(((DataView)gridView.DataSource), "Status", i, Resources.error1);
                        // The log entry names only the component key, not the exception message.
                        Globals.Log.Report(LogType.Error, "Error while trying to update configuration of component " + key, "system");
                    }
                }
            }
            finally
            {
                UpdateMouseIcon(Cursors.Default);
            }
        }

        /// <summary>
        /// Ignores isCancelled and exception and casts result directly, so the event receives
        /// whatever dictionary the worker stored last, or null if it stored none.
        /// </summary>
        protected override String OnBackgroundWorkComplete(Object result, Boolean isCancelled, Exception exception)
        {
            this.NotifyUpdateFinished((Dictionary<String, Dictionary<Object, Object>>)result);
            return "True";
        }

        /// <summary>
        /// Relies on Translate returning the lookup key unchanged when no translation exists. For a
        /// parameter named SignalStrength, the lookup key is Parameter_SignalStrength; if that
        /// string comes back unchanged, the plain SignalStrength is shown.
        /// </summary>
        private String TranslateParameterName(String Parameter)
        {
            String ParameterName = String.Empty;
            String string2translate = "Parameter_" + Parameter;
            ParameterName = FENROBEX.Server.Common.LanguagePack.Instance.Translate(string2translate);
            if (ParameterName == string2translate)
            {
                // No translate present, default to parameter
                ParameterName = Parameter;
            }

            return ParameterName;
        }

        /// <summary>
        /// Works on the focused row, returning silently if there is no row, no report dictionary,
        /// or no entry for its ID.
        /// </summary>
        private void riHyperLink_OpenLink(object sender, OpenLinkEventArgs e)
        {
            // Build message
            DataRow dataRow = gvProgress.GetFocusedDataRow();
            if (dataRow == null)
            {
                return;
            }

            Dictionary<String, List<Object>> reportData = dataRow["ReportData"] as Dictionary<String, List<Object>>; // Dictionary containing wrong parameters
            if (reportData == null)
            {
                return;
            }

            String id = (String)dataRow["ID"];
            if (!reportData.ContainsKey(id))
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            // Append rather than AppendLine, so the component name and colon follow the header
            // text on the same line, and each parameter then gets its own line.
            sb.Append(LanguageManager.Translate("Server_MultiProgress_ErrorMsg"));
            sb.AppendLine((String)dataRow["Name"] + ":");
            List<object> wrongParams = reportData[id];
            foreach (object param in wrongParams)
            {
                sb.AppendLine(TranslateParameterName(param.ToString()));
            }

            MessageBox.Show(this, sb.ToString(), String.Empty);
        }

        #region Events

        public delegate void NotifyUpdateFinished__delegate(Dictionary<String, Dictionary<Object, Object>> appliedData);
        public event NotifyUpdateFinished__delegate eUpdateFinished;
        /// <summary>
        /// Raised from OnBackgroundWorkComplete. Nothing happens if no handler is attached.
        /// </summary>
        private void NotifyUpdateFinished(Dictionary<String, Dictionary<Object, Object>> appliedData)
        {
            if (eUpdateFinished != null)
            {
                eUpdateFinished(appliedData);
            }
        }

        #endregion

        /// <summary>
        /// Travels to the worker through DoWorkEventArgs.Argument, carrying the grid view and the
        /// requested configuration dictionary.
        /// </summary>
        private class BackgroundArgs : ucBase.BackgroundArgsBase
        {
            public DevExpress.XtraGrid.Views.Grid.GridView GridView;
            public Dictionary<String, Dictionary<Object, Object>> Data;
        }
    }
}
