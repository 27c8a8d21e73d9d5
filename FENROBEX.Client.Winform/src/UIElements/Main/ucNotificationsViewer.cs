/*
 * Hosts a notifications browser with a component tree on the left, filter editors on top, the
 * notification grid in the centre and attachment and recipient grids on the right. OnLoad roots
 * and checks the tree from Component, fills the type lookup, sets default filters, builds the side
 * grid columns and runs a first Search. Search reads the filters, converts the dates to UTC and
 * hands them, with the physical names of the chosen components, to grdNotifications. Apply re-runs
 * Search through the background worker, which marshals back to the UI thread. Selecting a message
 * fetches its attachments from the owning server and lists its recipients; Component lives inside
 * grdNotifications, so set it before the control loads.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.NotificationMessages;
using FENROBEX.Server.Common.NotificationService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class ucNotificationsViewer : ucBase
    {
        
        /// <summary>
        /// Enum member names, through ToString, become both the Name and the FieldName of the side
        /// grid columns. They must match the DataTable column names built in
        /// PopulateAttachmentsGrid and PopulateRecipientsGrid, or the columns show nothing.
        /// </summary>
        private enum ColumnHeaders
        {
            EntryID, 
            ComponentName, 
            ComponentPhysicalName, 
            Time, 
            Severity, 
            Message, 
            FileName,
            FilePath,
            RecipientName,
            RecipientEmail,
            RecipientPhone,
            RecipientID
        };

        private enum LogTypeColors
        {
            Default,
            Red,
            Orange,
            Gray,
            Unknown
        }

        /// <summary>
        /// Key of the "All" row in the notification type lookup. Search__thread compares the
        /// selected key against it and sends a null type filter when they match, so it must differ
        /// from every MessageType value placed in the same lookup.
        /// </summary>
        private const int ALL_NOTIFICATION_TYPES = 255;
        /// <summary>
        /// Written into txtNumOfEntries by SetDefaultFilterValues, replacing the designer's
        /// starting value of 100.
        /// </summary>
        private const int DEFAULT_TOTAL_RESULTS = 1000;

        private DataTable _ResultsTable;
        private Dictionary<int, List<string>> _KeywordsDict;
        private HashSet<string> _CheckedKeywords;


        public delegate void NotifySelectionChanged__delegate(bool isAnySelected);


        #region Properties
        /// <summary>
        /// The getter guards against a missing grdNotifications and then returns null; the setter
        /// writes straight through to the embedded grid. Set it before OnLoad, because OnLoad and
        /// Search both branch on whether it is a SolsaVelServerRecord and Search does nothing while
        /// it is null.
        /// </summary>
        public SolsaVelRecord Component
        {
            get
            {
                if (grdNotifications != null)
                {
                    return grdNotifications.Component;
                }
                return null;
            }
            set
            {
                grdNotifications.Component = value;       
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Configures the tree as a single-column checkbox list without drag and drop and wires the
        /// notification grid's selection events before OnLoad runs.
        /// </summary>
        public ucNotificationsViewer()
        {
            InitializeComponent();

            mainTreeList.IsSingleColumnTree = true;
            mainTreeList.RootComponent = null;
            mainTreeList.AllowDragAndDrop = false;
            mainTreeList.ShowCheckboxes = true;

            // The designer assigns ObjectsToHide null, so the set is created here before the
            // FENROBEXNode type is added to it; without this the Add call would throw.
            if (mainTreeList.ObjectsToHide == null)
            {
                mainTreeList.ObjectsToHide = new HashSet<TreeObject.TreeNodeType>();
            }
            mainTreeList.ObjectsToHide.Add(TreeObject.TreeNodeType.FENROBEXNode);

            // eSelectionChanged is re-raised to this control's own subscribers, and eMsgSelected
            // fills the attachment and recipient grids for the chosen message.
            grdNotifications.eSelectionChanged +=new ucMultiProgressNotifications.NotifySelectionChanged__delegate(grdNotifications_eSelectionChanged);
            grdNotifications.eMsgSelected += new ucMultiProgressNotifications.NotifyMsgSelected__delegate(grdNotifications_eMsgSelected);

            _ResultsTable = new DataTable();
            _KeywordsDict = new Dictionary<int, List<string>>();
            _CheckedKeywords = new HashSet<string>();
        }
        #endregion
        #region Methods
        #region Abstract Methods Implementation
        /// <summary>
        /// Order matters here: the lookup data source must exist before SetDefaultFilterValues
        /// selects its first row, and that selection must exist before Search casts the lookup's
        /// EditValue to int.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // BeginUpdate and EndUpdate sit in try/finally, so the tree and the layout are resumed
            // even if switching the view throws.
            this.SuspendLayout();
            mainTreeList.BeginUpdate();
            try
            {
                mainTreeList.SwitchViewInTreeList(ucMainTreeList.TreeListView.SingleSiteNodes);
            }
            finally
            {
                mainTreeList.EndUpdate();
                this.ResumeLayout();
            }

            mainTreeList.ActivateRepositoryListener();
            mainTreeList.RefreshData(); 

            // 
            // notification type combo datasource
            // 
            DataTable notificationTypeDataSource = new DataTable();
            // Key is typed int and is the lookup's ValueMember, so EditValue comes back as an int
            // and Search__thread can cast it directly.
            DataColumn dc = new DataColumn("key", typeof(int));
            notificationTypeDataSource.Columns.Add(dc);
            dc = new DataColumn("text", typeof(string));
            notificationTypeDataSource.Columns.Add(dc);
            notificationTypeDataSource.Rows.Add(ALL_NOTIFICATION_TYPES, LanguageManager.Translate("NotificationsViewer_NotificationType_All"));
            notificationTypeDataSource.Rows.Add(NotifyMessage.MessageType.Popup, LanguageManager.Translate("NotificationsViewer_NotificationType_Popup")); 
            notificationTypeDataSource.Rows.Add(NotifyMessage.MessageType.SMS, LanguageManager.Translate("NotificationsViewer_NotificationType_SMS")); 
            notificationTypeDataSource.Rows.Add(NotifyMessage.MessageType.Email, LanguageManager.Translate("NotificationsViewer_NotificationType_Email"));
            cboNotificationType.Properties.DataSource = notificationTypeDataSource;


            // A server record roots the tree, checks it with all its descendants and hides every
            // other root. Any other component is checked alone and the left panel is hidden,
            // because Search ignores the tree for non-server components. With no Component every
            // node is checked, but Search then returns at once.
            if (Component != null)
            {
                mainTreeList.RootComponent = Component;
                if (Component is SolsaVelServerRecord)
                {
                    mainTreeList.SetCheckedComponent(Component.PhysicalName, true);     
                    mainTreeList.SetAllComponentsCheckedFromSelectedRoot(Component.PhysicalName, true);
                    mainTreeList.HideAllRootsNotEqualToGivenRoot(Component.PhysicalName);
                }
                else
                {
                    mainTreeList.SetCheckedComponent(Component.PhysicalName, true);
                    dockPanelLeft.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
                }
            }
            else
            {
                mainTreeList.SetAllComponentsChecked();
            }

            // The side grids need their columns before any message is selected, and the initial
            // Search fills the centre grid with the default filters.
            SetDefaultFilterValues();
            InitializeAttachmentsGrid();
            InitializeRecipientsGrid();            
            
            Search();
        }

        /// <summary>
        /// Translates panel, label and button captions. The centre panel caption is plain for a
        /// server record; otherwise it formats the translated template with the virtual and
        /// physical names, e.g. a template containing {0}, with names Boiler and B12, shows "Boiler
        /// [B12]".
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            dockPanelLeft.Text = LanguageManager.Translate("NotificationsViewer_DockPanel_Components");
            dockPanelRight.Text = LanguageManager.Translate("NotificationsViewer_DockPanel_AttachmentsRecipients");
            dockPanelTop.Text = LanguageManager.Translate("NotificationsViewer_DockPanel_Filters");
            string displayText = string.Empty;
            if (Component is SolsaVelServerRecord)
            {
                displayText = LanguageManager.Translate("NotificationsViewer_DockPanel_NotifyEntries");
            }
            else
            {
                displayText = LanguageManager.Translate("NotificationsViewer_DockPanel_NotifyEntriesForComponent");
                displayText = string.Format(displayText, (Component.VirtualName + " [" + Component.PhysicalName +"]"));
            }
            dockPanelFill.Text = displayText;
            grpFilter.Text = LanguageManager.Translate("NotificationsViewer_Group_Title");
            lblStart.Text = LanguageManager.Translate("NotificationsViewer_StartDateTime") + ":";
            lblEnd.Text = LanguageManager.Translate("NotificationsViewer_EndDateTime") + ":";
            lblMaxNumOfEntries.Text = LanguageManager.Translate("NotificationsViewer_NumOfEntries") + ":";
            lblNotificationType.Text = LanguageManager.Translate("NotificationsViewer_NotifyType") + ":";
            grdNotifications.GridCaption = LanguageManager.Translate("NotificationsViewer_GridView_Caption");
            cmdApply.Text = LanguageManager.Translate("NotificationsViewer_Cmd_Apply");
        }
        #endregion
        private delegate void Search__delegate();
        /// <summary>
        /// Search can be called from the background worker, as OnDoBackgroundWork does. Invoke then
        /// runs Search__thread on the UI thread and blocks the worker until it finishes, so all
        /// control reads and grid updates happen on the thread that owns them.
        /// </summary>
        public void Search()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Search__delegate(Search__thread));
                return;
            }
            Search__thread();
        }
        /// <summary>
        /// Gathers the filter values from the editors, prepares grdNotifications with them, then
        /// asks it to search for a list of component physical names. Exits quietly when Component
        /// or the notification grid is missing.
        /// </summary>
        private void Search__thread() 
        {
            if (Component == null)
            {
                return;
            }

            if (grdNotifications == null)
            {
                return;
            }

            _KeywordsDict.Clear();
            _CheckedKeywords.Clear();

            //clear attachments / recipients grids
            if (gvAttachments.DataSource != null)
            {
                ((DataView)gvAttachments.DataSource).Table.Clear();
            }
            // The side grids hold DataViews over tables built by the Populate methods. Clearing
            // their rows keeps attachments and recipients from the previously selected message
            // from showing next to a new result set, while their columns stay.
            if (gvRecipients.DataSource != null)
            {
                ((DataView)gvRecipients.DataSource).Table.Clear();
            }

            //calculate UTC times according to time zone
            DateTime startTimestampInUTC = Globals.FromLocalTimeToUTC(deStart.DateTime);
            DateTime endTimestampInUTC = Globals.FromLocalTimeToUTC(deEnd.DateTime);
            // The date range is passed whatever chkEnableDates says; that checkbox only toggles
            // whether the date editors can be edited.
            NotifyMessage.MessageType? notificationType = null;
            bool includeAttachments = chkIncludeAttachments.Checked;
            // The decimal spin value is truncated by the cast, e.g. 250.7 becomes 250.
            int totalResults = (int)txtNumOfEntries.Value;

            
            // A selected key of 255 means all types, so notificationType stays null; any other key
            // is cast back to a MessageType.
            if ((int)cboNotificationType.EditValue != ALL_NOTIFICATION_TYPES)
            {
                notificationType = (NotifyMessage.MessageType)cboNotificationType.EditValue;
            }

            // InitNotificationsGrid must run before Search on the grid, since it hands over the
            // range, type, attachment flag and row limit the search uses.
            grdNotifications.InitNotificationsGrid(startTimestampInUTC, endTimestampInUTC, notificationType, includeAttachments, totalResults);

            SolsaVelServerRecord serverSelected = null;
            Dictionary<string, string> checkedComponents = null;
            // A non-server component searches only its own physical name; a server searches every
            // component checked under it in the tree. The dictionary maps physical to virtual
            // name, and only its keys are passed on.
            if (!(Component is SolsaVelServerRecord))
            {
                checkedComponents = new Dictionary<string, string>();
                checkedComponents.Add(Component.PhysicalName, Component.VirtualName);
                grdNotifications.Search(checkedComponents.Keys.ToList());
            }
            else
            {
                serverSelected = Component as SolsaVelServerRecord;
                // Copying from another dictionary cannot produce duplicate keys, so the Add calls
                // in the loop cannot throw on a repeated name.
                Dictionary<string, string> checkedOfSelectedServer = mainTreeList.GetCheckedComponentsOfServer(serverSelected.PhysicalName);
                checkedComponents = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> entry in checkedOfSelectedServer)
                {
                    checkedComponents.Add(entry.Key, entry.Value);
                }

                grdNotifications.Search(checkedComponents.Keys.ToList());
            }
        }

        public void DisableNotifications()
        {
            grdNotifications.DisableNotifications();
        }

        /// <summary>
        /// Rebuilds the shared date-range menu on each right click of either date editor; every
        /// item sets both deStart and deEnd together.
        /// </summary>
        private void CreateContextMenu()
        {
            // Clearing first keeps repeated right clicks from stacking up copies of the same five
            // items.
            contextMenu.Items.Clear();

            ToolStripMenuItem newItem = null;
            newItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastYear"), null, lastYearToolStripMenuItem_Click);
            if (!contextMenu.Items.Contains(newItem))
            {
                contextMenu.Items.Add(newItem);
            }

            newItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastMonth"), null, lastMonthToolStripMenuItem_Click);
            if (!contextMenu.Items.Contains(newItem))
            {
                contextMenu.Items.Add(newItem);
            }

            newItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastWeek"), null, lastWeekToolStripMenuItem_Click);
            if (!contextMenu.Items.Contains(newItem))
            {
                contextMenu.Items.Add(newItem);
            }

            newItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastDay"), null, lastDayToolStripMenuItem_Click);
            if (!contextMenu.Items.Contains(newItem))
            {
                contextMenu.Items.Add(newItem);
            }

            newItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("ContextMenu_LastHour"), null, lastHourToolStripMenuItem_Click);
            if (!contextMenu.Items.Contains(newItem))
            {
                contextMenu.Items.Add(newItem);
            }
        }

        /// <summary>
        /// Sets a 1000-row limit, enables the date editors and selects lookup row 0, which OnLoad
        /// fills with the "All" entry. The range ends now and starts one day earlier with
        /// milliseconds dropped, e.g. now 14:30:45.678 gives a start at 14:30:45.000 the previous
        /// day.
        /// </summary>
        private void SetDefaultFilterValues()
        {
            txtNumOfEntries.Text = DEFAULT_TOTAL_RESULTS.ToString();

            // set dates
            DateTime now = DateTime.Now;
            DateTime nowOnMinutePrecision = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, 0);
            nowOnMinutePrecision = nowOnMinutePrecision.AddDays(-1);
            deStart.EditValue = nowOnMinutePrecision;
            deEnd.EditValue = now;

            chkEnableDates.Checked = true;
            EnableDates();

            // notification type
            cboNotificationType.ItemIndex = 0;
        }

        private void PopulateKeywordsCheckedList(List<string> Keywords)
        {
      
        }

        private void ApplyKeywordFilters()
        {
    
        }

        /// <summary>
        /// Both date editors follow chkEnableDates, and the checkbox's CheckedChanged handler calls
        /// this again on every toggle.
        /// </summary>
        private void EnableDates()
        {
            if (chkEnableDates.Checked)
            {
                deStart.Enabled = true;
                deEnd.Enabled = true;
            }
            else
            {
                deStart.Enabled = false;
                deEnd.Enabled = false;
            }
        }

        #region Attachment and Recipients Grid Methods
        /// <summary>
        /// Adds a column to the given view whose Name and FieldName are the same string, so binding
        /// relies on the data table using that column name.
        /// </summary>
        private GridColumn CreateColumn(GridView view, string name, string translation)
        {
            GridColumn newColumn = view.Columns.Add();
            newColumn.Name = name.ToString();
            newColumn.Caption = translation;
            newColumn.FieldName = name.ToString();
            // Count already includes the new column, so the first column gets VisibleIndex 1, the
            // second 2, and so on, which keeps creation order.
            newColumn.VisibleIndex = view.Columns.Count;

            // Recipient columns are read-only. Attachment columns stay editable, which lets the
            // hyperlink editor on FileName be activated and raise OpenLink.
            if (view == gvRecipients)
            {
                newColumn.OptionsColumn.ReadOnly = true;
                newColumn.OptionsColumn.AllowEdit = false;
            }
            else
            {
                newColumn.OptionsColumn.ReadOnly = false;
                newColumn.OptionsColumn.AllowEdit = true;
            }

            return newColumn;
        }

        private void InitializeAttachmentsGrid()
        {
            CreateAttachmentsGridColumns();
            // set grid layout
            FilterAttachmentsGrid();
        }
        /// <summary>
        /// FileName gets a hyperlink editor whose OpenLink handler launches the file. FilePath is
        /// created so the handler can read the path from the focused row.
        /// </summary>
        private void CreateAttachmentsGridColumns()
        {
            //create grid view columns according to ColumnHeaders enum
            GridColumn column;
            column = CreateColumn(gvAttachments,
                                  ColumnHeaders.FileName.ToString(),
                                  LanguageManager.Translate("NotificationsViewer_AttachmentsGrid_Column_FileName"));
            RepositoryItemHyperLinkEdit linkeditor = new RepositoryItemHyperLinkEdit();
            column.ColumnEdit = linkeditor;
            linkeditor.OpenLink += hyperlink_OpenLink;

            column = CreateColumn(gvAttachments,
                                  ColumnHeaders.FilePath.ToString(),
                                  LanguageManager.Translate("NotificationsViewer_AttachmentsGrid_Column_FilePath"));
        }
        /// <summary>
        /// FilePath stays bound but hidden and is kept out of the customization form, so users
        /// cannot bring it back; hyperlink_OpenLink still reads it by field name.
        /// </summary>
        private void FilterAttachmentsGrid()
        {
            gvAttachments.Columns[ColumnHeaders.FileName.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvAttachments.Columns[ColumnHeaders.FileName.ToString()].Visible = true;

            gvAttachments.Columns[ColumnHeaders.FilePath.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvAttachments.Columns[ColumnHeaders.FilePath.ToString()].Visible = false;
        }
        /// <summary>
        /// A null collection leaves the grid as it is, which after a Search is empty. Each
        /// attachment's Data fills the FilePath column; GetMsgAttachments is called with
        /// IncludePath true for this.
        /// </summary>
        private void PopulateAttachmentsGrid(ICollection<Attachment> attachments)
        {
            if (attachments == null)
            {
                return;
            }
            DataTable atttachmentDataSource = new DataTable();

            DataColumn dc = new DataColumn("FileName", typeof(string));
            atttachmentDataSource.Columns.Add(dc);
            dc = new DataColumn("FilePath", typeof(string));
            atttachmentDataSource.Columns.Add(dc);

            foreach (Attachment attachment in attachments)
            {
                atttachmentDataSource.Rows.Add(attachment.Name, attachment.Data);
            }

            grdAttachments.DataSource = atttachmentDataSource;
        }
        /// <summary>
        /// Attachments are read from the server that owns the component: the Component itself when
        /// it is a server record, otherwise its RelatedServer.
        /// </summary>
        private void GetMsgAttachments(int MsgID, bool IncludeAttachments, bool IncludePath ,out ICollection<Attachment> Attachments)
        {
            SolsaVelServerRecord server;
            if (Component is SolsaVelServerRecord)
            {
                server = Component as SolsaVelServerRecord;
            }
            else
            {
                server = Component.RelatedServer;
            }
            server.GetNotificationAttachments(MsgID, IncludeAttachments, IncludePath, out Attachments);
        }

        /// <summary>
        /// Recipients, unlike attachments, show column headers, overriding the designer's setting
        /// for this view.
        /// </summary>
        private void InitializeRecipientsGrid()
        {
            CreateRecipientsGridColumns();

            gvRecipients.OptionsView.ShowColumnHeaders = true;
            // set grid layout
            FilterRecipientsGrid();
        }
        private void CreateRecipientsGridColumns()
        {
            //create grid view columns according to ColumnHeaders enum
            GridColumn column;
            column = CreateColumn(gvRecipients,
                                  ColumnHeaders.RecipientName.ToString(),
                                  LanguageManager.Translate("NotificationsViewer_RecipientsGrid_Column_Name"));
            column = CreateColumn(gvRecipients,
                                  ColumnHeaders.RecipientEmail.ToString(),
                                  LanguageManager.Translate("NotificationsViewer_RecipientsGrid_Column_Email"));
            column = CreateColumn(gvRecipients,
                                  ColumnHeaders.RecipientPhone.ToString(),
                                  LanguageManager.Translate("NotificationsViewer_RecipientsGrid_Column_Phone"));
            // RecipientID has no translated caption because FilterRecipientsGrid hides it from
            // view and from the customization form.
            column = CreateColumn(gvRecipients,
                                  ColumnHeaders.RecipientID.ToString(),
                                  "RecipientID");
        }
        private void FilterRecipientsGrid()
        {
            gvRecipients.Columns[ColumnHeaders.RecipientName.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvRecipients.Columns[ColumnHeaders.RecipientName.ToString()].Visible = true;

            gvRecipients.Columns[ColumnHeaders.RecipientEmail.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvRecipients.Columns[ColumnHeaders.RecipientEmail.ToString()].Visible = true;

            gvRecipients.Columns[ColumnHeaders.RecipientPhone.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvRecipients.Columns[ColumnHeaders.RecipientPhone.ToString()].Visible = true;

            gvRecipients.Columns[ColumnHeaders.RecipientID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
            gvRecipients.Columns[ColumnHeaders.RecipientID.ToString()].Visible = false;
        }
        /// <summary>
        /// A null list leaves the grid unchanged. A new table replaces the data source each time,
        /// so rows from an earlier message are dropped.
        /// </summary>
        private void PopulateRecipientsGrid(List<Recipient> recipients)
        {
            if (recipients == null)
            {
                return;
            }
            DataTable recipientsDataSource = new DataTable();

            DataColumn dc = new DataColumn("RecipientName", typeof(string));
            recipientsDataSource.Columns.Add(dc);
            dc = new DataColumn("RecipientEmail", typeof(string));
            recipientsDataSource.Columns.Add(dc);
            dc = new DataColumn("RecipientPhone", typeof(string));
            recipientsDataSource.Columns.Add(dc);
            dc = new DataColumn("RecipientID", typeof(string));
            recipientsDataSource.Columns.Add(dc);

            foreach (Recipient recipient in recipients)
            {
                // Only recipients with an email address or an SMS number are listed, e.g. one with
                // just a phone is shown and one with neither is skipped.
                if (!string.IsNullOrEmpty(recipient.EmailAddress) || !string.IsNullOrEmpty(recipient.SMSPhoneNumber))
                {
                    recipientsDataSource.Rows.Add(recipient.Name,
                                                  recipient.EmailAddress,
                                                  recipient.SMSPhoneNumber,
                                                  recipient.RecipientID);
                }
            }

            grdRecipients.DataSource = recipientsDataSource;
        }
        #endregion

        #region Events
        #region Background Worker
        /// <summary>
        /// Runs on the worker thread started by cmdApply_Click; Search marshals the actual work
        /// back to the UI thread.
        /// </summary>
        protected override void OnDoBackgroundWork(DoWorkEventArgs e)
        {
            Search();
        }
        #endregion

        #region Components List Events (Maximize, Restore)
        /// <summary>
        /// Each of these menu handlers asks DateTimeUtils for a named range and writes both ends
        /// into the date editors; nothing is searched until Apply is pressed.
        /// </summary>
        private void lastYearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DateTime startTime;
            DateTime endTime;
            DateTimeUtils.CalculateTimeRange(DateTimeUtils.TimeRange.LastYear, out startTime, out endTime);

            deStart.EditValue = startTime;
            deEnd.EditValue = endTime;
        }

        private void lastMonthToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DateTime startTime;
            DateTime endTime;
            DateTimeUtils.CalculateTimeRange(DateTimeUtils.TimeRange.LastMonth, out startTime, out endTime);

            deStart.EditValue = startTime;
            deEnd.EditValue = endTime;
        }

        private void lastWeekToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DateTime startTime;
            DateTime endTime;
            DateTimeUtils.CalculateTimeRange(DateTimeUtils.TimeRange.LastWeek, out startTime, out endTime);

            deStart.EditValue = startTime;
            deEnd.EditValue = endTime;
        }

        private void lastDayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DateTime startTime;
            DateTime endTime;
            DateTimeUtils.CalculateTimeRange(DateTimeUtils.TimeRange.LastDay, out startTime, out endTime);

            deStart.EditValue = startTime;
            deEnd.EditValue = endTime;
        }

        private void lastHourToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DateTime startTime;
            DateTime endTime;
            DateTimeUtils.CalculateTimeRange(DateTimeUtils.TimeRange.LastHour, out startTime, out endTime);

            deStart.EditValue = startTime;
            deEnd.EditValue = endTime;
        }

        /// <summary>
        /// Opens the log entry removal dialog modally against the server owning the component,
        /// loading its language before it is shown.
        /// </summary>
        private void deleteLogEntries_Click(object sender, EventArgs e)
        {
            frmRemoveLogEntries rle = new frmRemoveLogEntries();
    
            if (Component is SolsaVelServerRecord)
            {
                rle.Server = (SolsaVelServerRecord)Component;
            }
            else
            {
                SolsaVelServerRecord server = Component.RelatedServer;
                // A non-server component without a related server gets no dialog.
                if (server == null)
                {
                    return;
                }

                rle.Server = server;
            }

            rle.LoadLanguage();
            rle.ShowDialog(this);
        }

        /// <summary>
        /// Hides the top, right and left panels at once so the notification grid fills the control.
        /// </summary>
        private void maximizeView_Click(object sender, EventArgs e)
        {
            dockPanelTop.HideImmediately();
            dockPanelRight.HideImmediately();
            dockPanelLeft.HideImmediately();
        }

        private void restoreView_Click(object sender, EventArgs e)
        {
            dockPanelRight.Restore();
            // The left panel is restored only for a server record, matching OnLoad, which hides it
            // for single components.
            if (Component is SolsaVelServerRecord)
            {
                dockPanelLeft.Restore();
            }
            dockPanelTop.Restore();
        }
        #endregion

        #region Notifictions Grid Events
        /// <summary>
        /// Fires when the user selects a message in the centre grid. The row's ID column is read as
        /// a string and parsed, and the Message column holds the NotifyMessage object whose
        /// Recipients fill the right-hand grid.
        /// </summary>
        private void grdNotifications_eMsgSelected(GridView view, int rowHandle)
        {
            DataRow SelectedRow = view.GetDataRow(rowHandle);
            if (SelectedRow == null)
            {
                return;
            }
   
            string msgIDString = SelectedRow["ID"] as string;
            int MsgID = int.Parse(msgIDString);
            NotifyMessage msg = SelectedRow["Message"] as NotifyMessage;

            ICollection<Attachment> attachments = null;
            // The attachment flag is read from the checkbox now, not the value that was in force
            // when the search ran.
            GetMsgAttachments(MsgID, chkIncludeAttachments.Checked, true , out attachments);
            PopulateAttachmentsGrid(attachments);
            PopulateRecipientsGrid(msg.Recipients);
        }

        /// <summary>
        /// Ignores the link text in the event and opens the hidden FilePath value of the focused
        /// attachment row via Process.Start.
        /// </summary>
        private void hyperlink_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
            object url = gvAttachments.GetRowCellValue(gvAttachments.FocusedRowHandle, ColumnHeaders.FilePath.ToString());
            // Rows whose path is missing or DBNull are ignored, so clicking them does nothing.
            if (url == null || url == DBNull.Value) 
            {
                return;
            }
            Process myProcess = new Process();
            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo((string)url);
            myProcess.StartInfo = myProcessStartInfo;
            myProcess.Start();    
        }
        #endregion Notifictions Grid Events

        #region Notifictions View Events
        /// <summary>
        /// Forwards the embedded grid's selection state to whoever subscribed to this control's
        /// eSelectionChanged.
        /// </summary>
        private void grdNotifications_eSelectionChanged(bool isAnySelected)
        {
            NotifySelectionChanged(isAnySelected);
        }
        #endregion

        #region Top Dock Panel Events

        /// <summary>
        /// Starting the worker while a search is still running throws InvalidOperationException;
        /// that case is reported to the user as busy instead of queuing a second search.
        /// </summary>
        private void cmdApply_Click(object sender, EventArgs e)
        {
            try
            {
                bgWorker.RunWorkerAsync();
            }
            catch (System.InvalidOperationException)
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("NotificationsViewer_BusyMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }    
        }

        private void lstKeywords_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            ApplyKeywordFilters();
        }

        private void cmdLoadKeywords_Click(object sender, EventArgs e)
        {
            if (Component == null)
            {
                return;
            }

            SolsaVelServerRecord server;
            if (Component is SolsaVelServerRecord)
            {
                server = Component as SolsaVelServerRecord;
            }
            else
            {
                server = Component.RelatedServer;
            }

            Dictionary<string, string> checkedComponents = mainTreeList.GetCheckedComponents();
            DateTime? startTimestamp = DateTime.Parse(deStart.Text);
            DateTime? endTimestamp = DateTime.Parse(deEnd.Text);
        }
        #endregion
        #region Filter And Context Menu Events
        /// <summary>
        /// Right-button release on either date editor rebuilds the context menu the designer
        /// attached to both of them.
        /// </summary>
        private void deStart_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                CreateContextMenu();
            }
        }
        private void deEnd_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                CreateContextMenu();
            }
        }
        private void chkEnableDates_CheckedChanged(object sender, EventArgs e)
        {
            EnableDates();
        }
        /// <summary>
        /// Cancels any resize of the top filter panel unless it stays exactly 138 pixels high and
        /// at least 576 wide, e.g. a drag to 600 by 140 is refused.
        /// </summary>
        private void dockManager1_Sizing(object sender, DevExpress.XtraBars.Docking.SizingEventArgs e)
        {
            if (e.Panel.Name == dockPanelTop.Name)
            {
                if (e.NewSize.Width < 576 || e.NewSize.Height != 138)
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion
        #endregion

        #region Notify Events
        /// <summary>
        /// Raised with true when the embedded notification grid reports that something is selected,
        /// false otherwise.
        /// </summary>
        public event NotifySelectionChanged__delegate eSelectionChanged;
        /// <summary>
        /// Raising the event with no subscribers is a no-op, because of the null check.
        /// </summary>
        private void NotifySelectionChanged(bool isAnySelected)
        {
            if (eSelectionChanged != null)
            {
                eSelectionChanged(isAnySelected);
            }
        }
        #endregion
        #endregion
    }
}
