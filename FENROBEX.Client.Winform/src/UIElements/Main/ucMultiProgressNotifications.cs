/*
 * Shows notifications fetched from a server component in a DevExpress grid, lets the user tick
 * rows, and disables the ticked notifications on a background worker. A caller sets Component and
 * calls InitNotificationsGrid to store the query filters; OnLoad then builds the columns, applies
 * column visibility and fills the grid, and Search refills it for a list of component names.
 * LoadNotificatons resolves _FENROBEXServerComponent, which both the row-building loop and the
 * disable worker then use. Each row's state is kept as a DataRow.RowError string such as
 * "Success", "Disabled" or "Error". That string drives cell colour, whether the checkbox can be
 * edited, and which rows select-all and the worker touch.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms.Design;

using FENROBEX.Client.Winform.Utils;
using System.Drawing;

using FENROBEX.Server.Common;
using System.Drawing.Design;
using FENROBEX.Server.Common.NotificationMessages;

namespace FENROBEX.Client.Winform.UIElements.Main {
    public partial class ucMultiProgressNotifications : ucMutliProgressBase {
        #region ENUM, DELEGATE, CLASS, EVENTS

        /// <summary>
        /// Each member name, through ToString(), is the DataTable column name and grid FieldName
        /// used for lookups, so renaming a member renames the column it finds.
        /// </summary>
        public enum ColumnHeaders {
            Selection,
            ID,
            Component,
            Type,
            Subject,
            Body,
            Importance,
            InsertDate,
            Message,
            MsgStatus,
            Status
        }

        /// <summary>
        /// Lets UpdateGrid run its body on the UI thread through Control.Invoke when it is called
        /// from another thread.
        /// </summary>
        private delegate void UpdateGrid__delegate(bool begin);

        /// <summary>
        /// Lets the background worker move grid focus through Control.Invoke, because the grid may
        /// only be touched on the UI thread.
        /// </summary>
        private delegate void SetFocusedRow__delegate(int rowHandle);

        public delegate void NotifyFileLoadingFinished__delegate(int totalFiles);
        /// <summary>
        /// Subscribers receive the total passed to NotifyFileLoadingFinished; nothing is raised
        /// when there are no subscribers.
        /// </summary>
        public event NotifyFileLoadingFinished__delegate eFileLoadingFinished;

        public delegate void NotifySelectionChanged__delegate(bool isAnySelected);
        /// <summary>
        /// Carries true when at least one row is ticked, and false after unselect-all or after a
        /// disable run that followed select-all.
        /// </summary>
        public event NotifySelectionChanged__delegate eSelectionChanged;

        public delegate void NotifyMsgSelected__delegate(GridView view, int rowHandle);
        /// <summary>
        /// Raised on every row click with the view and the clicked row handle, so a subscriber can
        /// read the row, including its NotifyMessage, through view.GetDataRow.
        /// </summary>
        public event NotifyMsgSelected__delegate eMsgSelected;

        /// <summary>
        /// DisableNotifications sets GridView to gvProgress, and OnDoBackgroundWork casts
        /// e.Argument back to this type to read it.
        /// </summary>
        private class BackgroundArgs : ucBase.BackgroundArgsBase {
            public GridView GridView;
        }

        #endregion ENUM, DELEGATE, CLASS, EVENTS

        /// <summary>
        /// Must be set before OnLoad. When it is null the query returns no rows. A server record
        /// shows the Component column; any other record is hidden from that column and its
        /// RelatedServer is queried instead.
        /// </summary>
        public SolsaVelRecord Component {
            get { return _Component; }
            set { _Component = value; }
        }

        //Total amount of records for the query
        public int TotalResults {
            get { return _TotalResults; }
            set { _TotalResults = value; }
        }

        /// <summary>
        /// Read from the view, not the DataTable, so it follows what the view currently shows.
        /// </summary>
        public int TotalRecordsLoaded {
            get { return gvProgress.RowCount; }
        }

        private DateTime _StartDate;
        private DateTime _EndDate;
        private SolsaVelRecord _Component;
        private NotifyMessage.MessageType? _Type;
        private bool _IncludeAttachments;
        private int _MaxResults;
        /// <summary>
        /// Assigned only in LoadNotificatons and null before the first load. PopulateGridView and
        /// OnDoBackgroundWork both dereference it.
        /// </summary>
        private SolsaVelServerRecord _FENROBEXServerComponent;
        private int _TotalResults;
        /// <summary>
        /// Set by SelectAll_Click and cleared by UnselectAll_Click and after each disable run. It
        /// decides whether the context menu offers "select all" or "unselect all".
        /// </summary>
        private bool _IsAllSelected;
        #region CONSTRUCTORS

        /// <summary>
        /// The designer turns column moving and sorting off; these lines turn them back on and also
        /// enable grouping and the group panel with its menus.
        /// </summary>
        public ucMultiProgressNotifications()  {
            InitializeComponent();
            _IsAllSelected = false;
            this.gvProgress.OptionsCustomization.AllowColumnMoving = true;
            this.gvProgress.OptionsMenu.EnableColumnMenu = true;
            this.gvProgress.OptionsMenu.EnableGroupPanelMenu = true;
            this.gvProgress.OptionsView.ShowGroupPanel = true;
            this.gvProgress.OptionsCustomization.AllowGroup = true;
            this.gvProgress.OptionsCustomization.AllowSort = true;

        }

        #endregion CONSTRUCTORS

        #region EVENT HANDLERS

        /// <summary>
        /// The group panel is shown (see the constructor), so its caption is refreshed whenever the
        /// language is reloaded.
        /// </summary>
        protected override void OnUILoadLanguage() {
            base.OnUILoadLanguage();
            gvProgress.GroupPanelText = LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_GridView_Caption);
        }

        /// <summary>
        /// Columns must exist before FilterView indexes them by field name, and the filters from
        /// InitNotificationsGrid must already be stored before the grid is populated.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            this.CreateGridColumns(ucMutliProgressBase.Operation.ResetNotifications);
            base._HideTitle = true;
            this.FilterView();
            this.PopulateGridView();
            this.MaximizeGrid();
        }

        #endregion EVENT HANDLERS

        #region METHODS

       
        /// <summary>
        /// The confirmation defaults to No. On Yes the row work runs in OnDoBackgroundWork, which
        /// reads the grid view from these args and updates each row's status as it goes.
        /// </summary>
        public void DisableNotifications() {
            DialogResult dr = MessageBox.Show(this, LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Msg_Disable), String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dr == DialogResult.No) return;

            BackgroundArgs args = new BackgroundArgs();
            args.ThreadName = "DisableNotifications";
            args.GridView = gvProgress;
            DoBackgroundWork(args, false);
        }

        /// <summary>
        /// Only stores the filters and loads nothing. Call it before the control loads or before
        /// Search, or the defaults are used.
        /// </summary>
        public void InitNotificationsGrid(DateTime startDate, DateTime endDate, NotifyMessage.MessageType? type, bool includeAttachments, int maxResults) {
            this._StartDate = startDate;
            this._EndDate = endDate;
            this._Type = type;
            this._IncludeAttachments = includeAttachments;
            this._MaxResults = maxResults;
        }

        /// <summary>
        /// Re-runs the query with the stored filters plus these component names, and replaces the
        /// grid's data source with the new table.
        /// </summary>
        public void Search(List<string> Components) {
            this.PopulateGridView(Components);
        }

        /// <summary>
        /// Builds a fresh DataTable on every call. The value array passed to Rows.Add further down
        /// is positional, so its order must match the order in which columns are added here.
        /// </summary>
        protected void PopulateGridView(List<string> Components) {
            DataTable dt = new DataTable();
            DataColumn dcTmp;

            dcTmp = new DataColumn("Selection", typeof(bool));
            dt.Columns.Add(dcTmp);

            // ID holds the notification number as text and NotificationID holds the same number as
            // an int.
            dcTmp = new DataColumn("ID", typeof(String));
            dt.Columns.Add(dcTmp);
            dcTmp = new DataColumn("NotificationID", typeof(int));
            dt.Columns.Add(dcTmp);

            dcTmp = new DataColumn("Component", typeof(String));
            dt.Columns.Add(dcTmp);

            dcTmp = new DataColumn("Type", typeof(String));
            dt.Columns.Add(dcTmp);

            dcTmp = new DataColumn("Subject", typeof(String));
            dt.Columns.Add(dcTmp);

            dcTmp = new DataColumn("Body", typeof(String));
            dt.Columns.Add(dcTmp);

            dcTmp = new DataColumn("Importance", typeof(String));
            dt.Columns.Add(dcTmp);

            dcTmp = new DataColumn("InsertDate", typeof(String));
            dt.Columns.Add(dcTmp);

            dcTmp = new DataColumn("MsgStatus", typeof(String));
            dt.Columns.Add(dcTmp);

            // Holds the NotifyMessage object itself; the disable worker reads it back from this
            // column.
            dcTmp = new DataColumn("Message", typeof(Object));
            dt.Columns.Add(dcTmp);

            dcTmp = new DataColumn("Status", typeof(System.Drawing.Image));
            dt.Columns.Add(dcTmp);

            // An empty list, returned when there is no component or the server call throws, leaves
            // the grid bound to an empty table with the columns above.
            List<NotifyMessage> notifications = this.LoadNotificatons(_StartDate, _EndDate, Components, _Type, _IncludeAttachments, _MaxResults);


			foreach(NotifyMessage nm in notifications) {

                int notifID = nm.NotifyMessageID;
                string type = nm.MsgType.ToString();
                string subj = nm.Subject;
                // Only a few literal tags are removed, and line breaks become spaces, so the Body
                // cell stays on one line.
                string strippedMsg = this.ClearHTMLTags(nm.Body);
                string importance = nm.Importance.ToString();
                DateTime? dtime = Globals.FromUTCToLocalTime(nm.InsertDateTime);                                //Convert message time from DB in UTC time to local time
                string insertDateTime = string.Empty;
                // DateTime.MinValue is shown as an empty cell. Other values use a fixed dd/MM/yyyy
                // HH:mm:ss pattern with the invariant culture, so the text does not change with
                // the user's culture.
                if (dtime.HasValue && dtime.Value == DateTime.MinValue)
                    insertDateTime = null;
                else
                    insertDateTime = dtime.Value.ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                string component = string.Empty;
                SolsaVelRecord compo;
                // _FENROBEXServerComponent is assigned inside LoadNotificatons, so that call must
                // stay ahead of this loop. If the component is not found in the repository, the
                // Component cell stays empty.
                if (FENROBEXRepository.Instance.TryGetComponent(_FENROBEXServerComponent.PhysicalName, nm.PhysicalName, out compo)) {
                    // A server record is labelled by its ServerAlias and a site record by
                    // Gen_VirtualName. Either one falls back to PhysicalName when that value is
                    // empty.
                    if (compo is SolsaVelServerRecord) {
                        component = (string)(compo as SolsaVelServerRecord)[FENROBEX.Server.Common.Server.ServerParameter.ServerAlias];
                        if (String.IsNullOrEmpty(component)) component = compo.PhysicalName;
                    } else {
                        component = (string)((compo as SolsaVelSiteRecord)[FENROBEX.Server.Common.Site.SiteParameter.Gen_VirtualName]);
                        if (String.IsNullOrEmpty(component)) component = compo.PhysicalName;
                    }
                }

                // A status not matched by any case below leaves the MsgStatus cell empty.
                string sStatusName = string.Empty;
                switch (nm.Status) {
                    case NotifyMessage.NotificationStatus.UnProcessed:
                        sStatusName = LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_MessageStatus_UnProcessed);
                        break;

                    case NotifyMessage.NotificationStatus.Processed:
                        sStatusName = LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_MessageStatus_Processed);
                        break;

                    case NotifyMessage.NotificationStatus.Sent:
                        sStatusName = LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_MessageStatus_Sent);
                        break;

                    case NotifyMessage.NotificationStatus.Error:
                        sStatusName = LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_MessageStatus_Error);
                        break;

                    case NotifyMessage.NotificationStatus.Disabled:
                        sStatusName = LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_MessageStatus_Disabled);
                        break;
                }

                // The values are in column order: unticked, ID text, ID number, component, type,
                // subject, stripped body, importance, date text, status text, the message object,
                // and the default status image.
                System.Data.DataRow msgRow = dt.Rows.Add(
                      new object[] {
                               false
                              ,notifID.ToString()
                              ,notifID
                              ,component
                              ,type
                              ,subj
                              ,strippedMsg
                              ,importance
                              ,insertDateTime
                              ,sStatusName
                              ,nm
                              ,FENROBEX.Client.Winform.Properties.Resources.message
                });

                // Marking the row "Disabled" greys it out, blocks its checkbox editor, and makes
                // SelectAll_Click skip it.
                if (nm.Status == NotifyMessage.NotificationStatus.Disabled) {
                    this.UpdateDataRowErrorText(msgRow, "Disabled");
                }
            }
            // BestFitColumns runs after binding so that column widths are measured against the
            // loaded text.
            grdProgress.DataSource = dt;
            gvProgress.BestFitColumns();
        }

        /// <summary>
        /// The loop uses each index from zero to RowCount minus one as a row handle. Only ticked
        /// rows whose RowError is not "Success" are sent to the server, so running it again skips
        /// rows already disabled and retries failed ones.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e) {

            try {
                UpdateMouseIcon(Cursors.WaitCursor);

                GridView gv = ((BackgroundArgs)e.Argument).GridView;

                int iProcRows = 0;
                double iPercentageProc = 0;
                // iProcRows counts every visited row, ticked or not. With 4 rows and only the
                // third one ticked, progress is reported once, as 3/4*100 = 75.
                for (int indxRow = 0; indxRow < gvProgress.RowCount; indxRow++) {
                    iProcRows++;
                    DataRow drTmp = gvProgress.GetDataRow(indxRow);

                    if (((bool)drTmp["Selection"]) && drTmp.RowError != "Success") {
                     
                        NotifyMessage nm = (NotifyMessage)drTmp[ColumnHeaders.Message.ToString()];

                        try {
                            Dictionary<string, object> args = new Dictionary<string, object>();
                            args.Add("Notification", nm);

                            object oResult = _FENROBEXServerComponent.DisableNotification(nm);
                             iPercentageProc = (((double)iProcRows/gv.RowCount))*100;

                            bgWorker.ReportProgress((int)iPercentageProc);

                            // The server result is cast to bool. True shows the check image and
                            // marks "Success", which colours the row and locks its checkbox; false
                            // shows the error image and marks "Error".
                            if ((bool)oResult) {
                                this.UpdateGridView((DataView)gv.DataSource, ColumnHeaders.Status.ToString(), indxRow, Properties.Resources.check);
                                this.UpdateDataRowErrorText(drTmp, "Success");
                            } else {
                                this.UpdateGridView((DataView)gv.DataSource, ColumnHeaders.Status.ToString(), indxRow, Properties.Resources.error1);
                                this.UpdateDataRowErrorText(drTmp, "Error");
                            }

                            // Focus follows the row just processed. SetFocusedRow marshals the
                            // change to the UI thread and waits for it there.
                            SetFocusedRow(indxRow);
                        } catch (Exception ex) {
                            DataRow row = gv.GetDataRow(indxRow);
                            UpdateDataRowErrorText(row, ex.Message);
                            e.Result = false;
                            this.UpdateGridView((DataView)gv.DataSource, ColumnHeaders.Status.ToString(), indxRow, Properties.Resources.error1);
                            Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Error while trying to disable notificationID " + nm.NotifyMessageID, "system");
                        }
                        e.Result = true;
                    }
                }

                // After a select-all run, listeners are told nothing is selected. The flag is
                // reset, so the next context menu offers "select all" again.
                if (_IsAllSelected) {
                    this.NotifySelectionChanged(false);
                }
                _IsAllSelected = false;

                // Runs after the loop whether or not any row failed, because row exceptions are
                // caught inside the loop.
                _FENROBEXServerComponent.ClearLocalNotifications();
            } finally {
                // The wait cursor is restored even if something outside the per-row catch throws.
                UpdateMouseIcon(Cursors.Default);
            }
        }

        /// <summary>
        /// A tick answers true at once. An untick scans every row and reports true if any other row
        /// is still ticked, otherwise false.
        /// </summary>
        protected override void OnRepositoryItemCheckedChanged(bool isChecked) {
            if (isChecked) {
                NotifySelectionChanged(true);
                return;
            }

            for (int indxRow = 0; indxRow < gvProgress.RowCount; indxRow++) {
                DataRow drTmp = gvProgress.GetDataRow(indxRow);
                if (((bool)drTmp["Selection"])) {
                    NotifySelectionChanged(true);
                    return;
                }
            }

            NotifySelectionChanged(false);
        }

        /// <summary>
        /// The Message column is created so that the object value has a bound column, and it is
        /// hidden because it holds an object rather than display text.
        /// </summary>
        protected override void OnCreateGridColumns(Operation operation) {
            base.OnCreateGridColumns(operation);

            CreateColumn(ColumnHeaders.Component.ToString(), LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_Component));
            CreateColumn(ColumnHeaders.Type.ToString(), LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_Type));
            CreateColumn(ColumnHeaders.Subject.ToString(), LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_Subject));
            CreateColumn(ColumnHeaders.Body.ToString(), LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_Body));
            CreateColumn(ColumnHeaders.Importance.ToString(), LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_Importance));
            CreateColumn(ColumnHeaders.InsertDate.ToString(), LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_InsertDate));
            CreateColumn(ColumnHeaders.MsgStatus.ToString(), LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_MessageStatus));
            DevExpress.XtraGrid.Columns.GridColumn gcCol = CreateColumn(ColumnHeaders.Message.ToString(), LanguageManager.Translate(PQSLWResourceKeys.NotificationsViewer_Column_Message));
            gcCol.Visible = false;
        }

        /// <summary>
        /// ID stays visible but is kept out of the customization form, and Message is hidden from
        /// both the grid and the form. The Component column is hidden when the control is not
        /// showing a server record, but it stays in the form so the user can bring it back.
        /// </summary>
        private void FilterView() {

            gvProgress.Columns[ColumnHeaders.ID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvProgress.Columns[ColumnHeaders.ID.ToString()].Visible = true;
            gvProgress.Columns[ColumnHeaders.Selection.ToString()].OptionsColumn.ShowInCustomizationForm = false;

            gvProgress.Columns[ColumnHeaders.Component.ToString()].Visible = true;
            gvProgress.Columns[ColumnHeaders.Component.ToString()].OptionsColumn.ShowInCustomizationForm = true;

            gvProgress.Columns[ColumnHeaders.Type.ToString()].Visible = true;
            gvProgress.Columns[ColumnHeaders.Type.ToString()].OptionsColumn.ShowInCustomizationForm = true;

            gvProgress.Columns[ColumnHeaders.Subject.ToString()].Visible = true;
            gvProgress.Columns[ColumnHeaders.Subject.ToString()].OptionsColumn.ShowInCustomizationForm = true;

            gvProgress.Columns[ColumnHeaders.Body.ToString()].Visible = true;
            gvProgress.Columns[ColumnHeaders.Body.ToString()].OptionsColumn.ShowInCustomizationForm = true;

            gvProgress.Columns[ColumnHeaders.Importance.ToString()].Visible = true;
            gvProgress.Columns[ColumnHeaders.Importance.ToString()].OptionsColumn.ShowInCustomizationForm = true;

            gvProgress.Columns[ColumnHeaders.InsertDate.ToString()].Visible = true;
            gvProgress.Columns[ColumnHeaders.InsertDate.ToString()].OptionsColumn.ShowInCustomizationForm = true;

            gvProgress.Columns[ColumnHeaders.Status.ToString()].OptionsColumn.ShowInCustomizationForm = true;
            gvProgress.Columns[ColumnHeaders.Message.ToString()].Visible = false;
            gvProgress.Columns[ColumnHeaders.Message.ToString()].OptionsColumn.ShowInCustomizationForm = false;

            gvProgress.Columns[ColumnHeaders.MsgStatus.ToString()].Visible = true;
            gvProgress.Columns[ColumnHeaders.MsgStatus.ToString()].OptionsColumn.ShowInCustomizationForm = true;

            if (!(Component is SolsaVelServerRecord)) {
                gvProgress.Columns[ColumnHeaders.Component.ToString()].Visible = false;
                gvProgress.Columns[ColumnHeaders.Component.ToString()].OptionsColumn.ShowInCustomizationForm = true;
            }
        }

        //Get notifications list for the specified period and type
        private List<NotifyMessage> LoadNotificatons(DateTime StartDate, DateTime EndDate, List<string> Components, NotifyMessage.MessageType? Type, bool IncludeAttachment, int MaxRecords) {
            // Returns early without touching _FENROBEXServerComponent, so any earlier value is
            // kept.
            if (this.Component == null)
                return new List<NotifyMessage>();

            if (this.Component is SolsaVelServerRecord)
                _FENROBEXServerComponent = this.Component as SolsaVelServerRecord;
            else
                _FENROBEXServerComponent = this.Component.RelatedServer;

            try {
                // Any exception is swallowed and produces an empty list, so the grid shows no rows
                // instead of an error.
                return _FENROBEXServerComponent.GetNotifications(StartDate, EndDate, Components, Type, IncludeAttachment, false, MaxRecords);
            } catch {
                return new List<NotifyMessage>();
            }
        }

        #region POPUP MENU

        /// <summary>
        /// Rebuilt on each right click. An empty grid leaves the menu with no items, and otherwise
        /// exactly one item is added, chosen by _IsAllSelected.
        /// </summary>
        private void CreateContextMenu() {

            contextMenuGrid.Items.Clear();

            ToolStripMenuItem tmp = null;

            if (gvProgress.RowCount == 0)
                return;

            if (!_IsAllSelected) {
                tmp = new ToolStripMenuItem(LanguagePack.Instance.Translate(PQSLWResourceKeys.NotificationsViewer_GridContextMenu_SelectAll), null, SelectAll_Click);
                if (!contextMenuGrid.Items.Contains(tmp)) {
                    contextMenuGrid.Items.Add(tmp);
                }
            } else {
                tmp = new ToolStripMenuItem(LanguagePack.Instance.Translate(PQSLWResourceKeys.NotificationsViewer_GridContextMenu_UnselectAll), null, UnselectAll_Click);
                if (!contextMenuGrid.Items.Contains(tmp)) {
                    contextMenuGrid.Items.Add(tmp);
                }

            }
        }

        private void CreateGridContextMenu() {
            contextMenuGrid.Items.Clear();
        }

        #endregion POPUP MENU

        #region UTILS

        /// <summary>
        /// Only the literal &lt;br&gt;, &lt;h3&gt; and &lt;/h3&gt; are removed, and other markup is
        /// left in place. For example, "&lt;h3&gt;Alert&lt;/h3&gt;&lt;br&gt;Disk full" becomes
        /// "AlertDisk full".
        /// </summary>
        private String ClearHTMLTags(String text) {
            if (text.Contains("<br>")) {
                text = text.Replace("<br>", "");
            }
            if (text.Contains("<h3>")) {
                text = text.Replace("<h3>", "");
            }
            if (text.Contains("</h3>")) {
                text = text.Replace("</h3>", "");
            }
            if (text.Contains(Environment.NewLine)) {
                text = text.Replace(Environment.NewLine, " ");
            }

            return text;
        }

        #endregion UTILS

        #endregion METHODS

        #region EVENT HANDLERS

        #region POPUP MENU

        /// <summary>
        /// Every row except those marked "Disabled" is ticked. Rows marked "Success" can be ticked
        /// here, but the disable run skips them.
        /// </summary>
        private void SelectAll_Click(object sender, EventArgs e) {
            for (int indxRow = 0; indxRow < gvProgress.RowCount; indxRow++) {
                DataRow drTmp = gvProgress.GetDataRow(indxRow);
                if (((bool)drTmp["Selection"] == false) && drTmp.RowError != "Disabled") {
                    drTmp["Selection"] = true;
                }
            }
            _IsAllSelected = true;
            this.NotifySelectionChanged(true);
        }

        /// <summary>
        /// Clears every tick whatever the row's state, then reports that nothing is selected.
        /// </summary>
        private void UnselectAll_Click(object sender, EventArgs e) {
            for (int indxRow = 0; indxRow < gvProgress.RowCount; indxRow++) {
                DataRow drTmp = gvProgress.GetDataRow(indxRow);
                if (((bool)drTmp["Selection"] == true)) {
                    drTmp["Selection"] = false;
                }
            }
            _IsAllSelected = false;
            this.NotifySelectionChanged(false);
        }

        #endregion POPUP MENU

        #region THREAD SAFE

        /// <summary>
        /// Begin/EndDataUpdate calls must be paired and must run on the UI thread, so a call from
        /// another thread is forwarded through Invoke.
        /// </summary>
        private void UpdateGrid(bool begin) {
            if (this.InvokeRequired) {
                this.Invoke(new UpdateGrid__delegate(UpdateGrid__thread), new object[] { begin });
                return;
            }

            UpdateGrid__thread(begin);
        }

        private void UpdateGrid__thread(bool begin) {
            if (begin)
                gvProgress.BeginDataUpdate();
            else
                gvProgress.EndDataUpdate();
        }

        /// <summary>
        /// Invoke is synchronous, so the calling worker waits until the focus has changed on the UI
        /// thread.
        /// </summary>
        private void SetFocusedRow(int rowHandle) {
            if (this.InvokeRequired) {
                this.Invoke(new SetFocusedRow__delegate(SetFocusedRow__thread), new object[] { rowHandle });
                return;
            }
            SetFocusedRow__thread(rowHandle);
        }

        private void SetFocusedRow__thread(int rowHandle) {
            gvProgress.FocusedRowHandle = rowHandle;
        }

        #endregion THREAD SAFE

        /// <summary>
        /// Rows marked "Success" are drawn light sea green and rows marked "Disabled" light gray.
        /// "Error" and exception texts keep the default colour.
        /// </summary>
        private void gvProgress_RowCellStyle(object sender, RowCellStyleEventArgs e) {
            GridView view = sender as GridView;
            if (view == null) return;

            DataRow drTmp = view.GetDataRow(e.RowHandle);

            if (drTmp == null) return;

            if (drTmp.RowError == "Success") {
                e.Appearance.ForeColor = System.Drawing.Color.LightSeaGreen;
            } else if (drTmp.RowError == "Disabled") {
                e.Appearance.ForeColor = System.Drawing.Color.LightGray;
            }
        }

        /// <summary>
        /// Cancels the checkbox editor for rows marked "Success" or "Disabled", so those rows
        /// cannot be ticked by hand. Editors in other columns are left alone.
        /// </summary>
        private void gvProgress_ShowingEditor(object sender, CancelEventArgs e) {
           GridView view = sender as GridView;
           DataRow drTmp = view.GetDataRow(view.FocusedRowHandle);
            String sTmp = drTmp.RowError;
           if (view.FocusedColumn.FieldName == ColumnHeaders.Selection.ToString() && sTmp == "Success") {
                e.Cancel = true;
                return;
            }
            if (view.FocusedColumn.FieldName == ColumnHeaders.Selection.ToString() && sTmp == "Disabled") {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The menu is rebuilt on a right-button release so that its single item matches the
        /// current select-all state.
        /// </summary>
        private void grdProgress_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                CreateContextMenu();
            }
        }
        
        /// <summary>
        /// Each click raises eMsgSelected, even when the same row is clicked again.
        /// </summary>
        private void gvProgress_RowClick(object sender, RowClickEventArgs e) {
            NotifyMsgSelected((GridView)sender, e.RowHandle);
        }

        #endregion EVENT HANDLERS

        #region NOTIFICATION METHODS

        private void NotifyFileLoadingFinished(int totalFiles) {
            if (this.eFileLoadingFinished != null)
                this.eFileLoadingFinished(totalFiles);
        }

        /// <summary>
        /// Listeners are checked for null before the event is raised, so having no subscribers is
        /// harmless.
        /// </summary>
        private void NotifySelectionChanged(bool isAnySelected) {
            if (this.eSelectionChanged != null)
                this.eSelectionChanged(isAnySelected);
        }

        private void NotifyMsgSelected(GridView view, int rowHandle) {
            if (this.eMsgSelected != null)
                this.eMsgSelected(view, rowHandle);
        }
        #endregion NOTIFICATION METHODS
    }
}
