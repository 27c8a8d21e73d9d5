// Written from their callers (frmMain's commands, the event viewer, ucNodeConfig, the notification pop-ups; the
// original forms are not in the sources): the dialogs of the main window that host one of the client's controls
// (file download, multi-component progress, database statistics, PQZIP files, logs, events) or show a little
// data of their own (a notification message, the client binding, log removal, about).
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

using FENROBEX.Logger;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.NotificationMessages;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Client.Winform.UIElements.Main.Reports;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// A dialog hosting one control above a row of buttons.
    /// </summary>
    public class frmHostFormBase : frmModalFormBase
    {
        protected SimpleButton cmdClose;

        public frmHostFormBase()
        {
            cmdClose = new SimpleButton();
            cmdClose.Dock = DockStyle.Right;
            cmdClose.Click += (s, e) => Close();
            grpButtons.Controls.Add(cmdClose);
        }

        protected T Host<T>(T control) where T : Control
        {
            control.Dock = DockStyle.Fill;
            pnlFormFill.Controls.Add(control);
            return control;
        }

        protected SimpleButton AddButton(EventHandler click)
        {
            SimpleButton button = new SimpleButton();
            button.Dock = DockStyle.Right;
            button.Click += click;
            grpButtons.Controls.Add(button);
            return button;
        }

        protected override void OnUILoadLanguage()
        {
            cmdClose.Text = LanguageManager.Translate("General_Cmd_Close");
        }
    }

    /// <summary>
    /// Opens or saves a file that the server keeps (an event's or a message's attachment).
    /// </summary>
    public class frmOpenOrSaveFile : frmHostFormBase
    {
        private ucOpenSaveFile ucOpenSaveFile1;
        private SimpleButton cmdOpen;
        private SimpleButton cmdSave;

        public frmOpenOrSaveFile(object id, string fileName)
        {
            ucOpenSaveFile1 = Host(new ucOpenSaveFile());
            ucOpenSaveFile1.ID = id;
            ucOpenSaveFile1.FileName = fileName;
            cmdSave = AddButton((s, e) => ucOpenSaveFile1.Save());
            cmdOpen = AddButton((s, e) => ucOpenSaveFile1.Open());
        }

        public string ServerPhysicalName
        {
            get { return ucOpenSaveFile1.ServerPhysicalName; }
            set { ucOpenSaveFile1.ServerPhysicalName = value; }
        }

        public string SitePhysicalName
        {
            get { return ucOpenSaveFile1.SitePhysicalName; }
            set { ucOpenSaveFile1.SitePhysicalName = value; }
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = ucOpenSaveFile1.FileName;
            cmdOpen.Text = LanguageManager.Translate("OpenSaveFile_Cmd_Open");
            cmdSave.Text = LanguageManager.Translate("OpenSaveFile_Cmd_Save");
            ucOpenSaveFile1.LoadLanguage();
        }
    }

    /// <summary>
    /// Applies configuration data to several nodes, one progress row each; AppliedData is what was applied.
    /// </summary>
    public class frmMultiProgressCompConfiguration : frmHostFormBase
    {
        private ucMultiProgressCompConfiguration ucMultiProgressCompConfiguration1;

        public frmMultiProgressCompConfiguration(Dictionary<object, object> components, Dictionary<string, Dictionary<object, object>> dataToApply)
        {
            ucMultiProgressCompConfiguration1 = Host(new ucMultiProgressCompConfiguration());
            ucMultiProgressCompConfiguration1.SetOperation = ucMutliProgressBase.Operation.ComponentConfiguration;
            ucMultiProgressCompConfiguration1.Components = components;
            ucMultiProgressCompConfiguration1.ComponentsData = dataToApply;
            ucMultiProgressCompConfiguration1.eUpdateFinished += (applied) => AppliedData = applied;
        }

        public Dictionary<string, Dictionary<object, object>> AppliedData { get; private set; }

        public void SetParentLookAndFeel(UserLookAndFeel lookAndFeel)
        {
            LookAndFeel.Assign(lookAndFeel);
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("Node_ApplyConfiguration_Title");
            ucMultiProgressCompConfiguration1.LoadLanguage();
        }
    }

    /// <summary>
    /// Removes several nodes or sites, one progress row each.
    /// </summary>
    public class frmMultiProgressComponent : frmHostFormBase
    {
        private ucMultiProgressComponent ucMultiProgressComponent1;
        private SimpleButton cmdRemove;

        public frmMultiProgressComponent(ucMutliProgressBase.Operation operation, Dictionary<object, object> components)
        {
            ucMultiProgressComponent1 = Host(new ucMultiProgressComponent());
            ucMultiProgressComponent1.SetOperation = operation;
            ucMultiProgressComponent1.Components = components;
            cmdRemove = AddButton(cmdRemove_Click);
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("Server_RemoveMultipleComponents_Title");
            cmdRemove.Text = LanguageManager.Translate("Server_RemoveMultipleComponents_Cmd_Remove");
            ucMultiProgressComponent1.LoadLanguage();
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            cmdRemove.Enabled = false;
            cmdClose.Enabled = false;
            ucMultiProgressComponent1.eProgressComplete += (result, isCancelled, error, message) =>
                BeginInvoke(new MethodInvoker(() => { cmdClose.Enabled = true; Canceled = false; }));
            ucMultiProgressComponent1.DeleteNodes();
        }
    }

    /// <summary>
    /// The database statistics of a component.
    /// </summary>
    public class frmDatabaseStatisticsReport : frmHostFormBase
    {
        private ucDatabaseStatisticsReport ucDatabaseStatisticsReport1;

        public frmDatabaseStatisticsReport()
        {
            ucDatabaseStatisticsReport1 = Host(new ucDatabaseStatisticsReport());
        }

        public SolsaVelRecord Component
        {
            get { return ucDatabaseStatisticsReport1.Component; }
            set { ucDatabaseStatisticsReport1.Component = value; }
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("DatabaseStatisticsReport_Title");
            ucDatabaseStatisticsReport1.LoadLanguage();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ucDatabaseStatisticsReport1.BuildReport();
        }
    }

    /// <summary>
    /// The PQZIP files of a node.
    /// </summary>
    public class frmPQZIPViewer : frmHostFormBase
    {
        private ucPQZIPViewer ucPQZIPViewer1;

        public frmPQZIPViewer()
        {
            ucPQZIPViewer1 = Host(new ucPQZIPViewer());
        }

        public void LoadData(SolsaVelNodeRecord node)
        {
            ucPQZIPViewer1.FENROBEXNodeComponent = node;
            ucPQZIPViewer1.LoadData();
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("PQZIPViewer_Title");
            ucPQZIPViewer1.LoadLanguage();
        }
    }

    /// <summary>
    /// A component's log.
    /// </summary>
    public class frmLogViewer : frmHostFormBase
    {
        private ucLogViewer ucLogViewer1;
        private SimpleButton cmdRefresh;

        public frmLogViewer()
        {
            ucLogViewer1 = Host(new ucLogViewer());
            cmdRefresh = AddButton((s, e) => ucLogViewer1.LoadLog());
        }

        public SolsaVelRecord Component
        {
            get { return ucLogViewer1.Component; }
            set { ucLogViewer1.Component = value; }
        }

        public ucLogViewer.LogView? View
        {
            get { return ucLogViewer1.View; }
            set { ucLogViewer1.View = value; }
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("LogViewer_Title") + (Component != null ? " - " + Component.VirtualName : string.Empty);
            cmdRefresh.Text = LanguageManager.Translate("LogViewer_Cmd_Refresh");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ucLogViewer1.LoadLog();
        }
    }

    /// <summary>
    /// A component's events, newest first, as its server keeps them.
    /// </summary>
    public class frmEventViewer : frmHostFormBase
    {
        private ucEventViewerData ucEventViewerData1;
        private SimpleButton cmdRefresh;

        public frmEventViewer()
        {
            ucEventViewerData1 = Host(new ucEventViewerData());
            cmdRefresh = AddButton((s, e) => LoadEvents());
        }

        public SolsaVelRecord Component
        {
            get { return ucEventViewerData1.Component; }
            set { ucEventViewerData1.Component = value; }
        }

        public ucEventViewerData.EventView View
        {
            get { return ucEventViewerData1.View; }
            set { ucEventViewerData1.SetDefaultView(value); }
        }

        /// <summary>The job whose events are shown (jobs view), when one is picked.</summary>
        public object ComplementaryComponent { get; set; }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("EventViewer_Title") + (Component != null ? " - " + Component.VirtualName : string.Empty);
            cmdRefresh.Text = LanguageManager.Translate("EventViewer_Cmd_Refresh");
            ucEventViewerData1.LoadLanguage();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadEvents();
        }

        private void LoadEvents()
        {
            SolsaVelRecord component = Component;
            SolsaVelServerRecord server = component as SolsaVelServerRecord ?? (component != null ? component.RelatedServer : null);
            if (server == null) return;

            EventRequest request = new EventRequest(Guid.Empty);
            request.StartTime = DateTime.MinValue;
            request.EndTime = DateTime.MaxValue;
            request.PrimarySortField = EventRequest.EventSortField.EventTimestamp;
            request.PrimarySortDirection = EventRequest.SortDirection.Descending;
            JobRecord job = ComplementaryComponent as JobRecord;
            if (View == ucEventViewerData.EventView.JobsOnly)
            {
                request.Filter = EventRequest.EventsFilterEnum.JobEvents;
                if (job != null) request.JobName = job.Job.JobID;
            }

            string physicalName = component.PhysicalName.Split(':')[0];
            List<EventBase> events = server.GetComponentEvents(physicalName, request) ?? new List<EventBase>();
            Dictionary<string, List<EventBase>> data = new Dictionary<string, List<EventBase>>();
            data.Add(physicalName, events);
            ucEventViewerData1.SetData(data, true);
        }
    }

    /// <summary>
    /// A notification message: its subject, time, components and body.
    /// </summary>
    public class frmMessageData : frmHostFormBase
    {
        private MemoEdit meMessage;

        public frmMessageData()
        {
            meMessage = Host(new MemoEdit());
            meMessage.Properties.ReadOnly = true;
        }

        public NotifyMessage Message { get; set; }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = Message != null ? Message.Subject : string.Empty;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadLanguage();
            if (Message == null) return;

            StringBuilder text = new StringBuilder();
            text.AppendLine(Message.Subject);
            text.AppendLine(Globals.FromUTCToLocalTime(Message.InsertDateTime).ToString());
            if (Message.ComponentsVirtualName != null && Message.ComponentsVirtualName.Count > 0)
                text.AppendLine(string.Join(", ", Message.ComponentsVirtualName));
            text.AppendLine();
            text.AppendLine(Message.Body);
            meMessage.Text = text.ToString();
        }
    }

    /// <summary>
    /// How the client talks to a server: HTTP, HTTPS or named pipes.
    /// </summary>
    public class frmClientBindingSelection : frmHostFormBase
    {
        private RadioGroup rgBinding;
        private SimpleButton cmdApply;

        public frmClientBindingSelection()
        {
            rgBinding = Host(new RadioGroup());
            foreach (FENROBEXProxyFactory.Bindings binding in Enum.GetValues(typeof(FENROBEXProxyFactory.Bindings)))
                rgBinding.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem(binding, binding.ToString()));
            cmdApply = AddButton(cmdApply_Click);
        }

        public SolsaVelServerRecord Server { get; set; }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("ClientBindingSelection_Title");
            cmdApply.Text = LanguageManager.Translate("ClientBindingSelection_Cmd_Apply");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Server == null) return;
            FENROBEXProxyFactory.Bindings? binding = FENROBEXRepository.Instance.GetClientToServerBinding(Server.PhysicalName);
            rgBinding.EditValue = binding ?? Server.Binding;
        }

        private void cmdApply_Click(object sender, EventArgs e)
        {
            if (Server == null || !(rgBinding.EditValue is FENROBEXProxyFactory.Bindings)) return;
            FENROBEXRepository.Instance.UpdateServerConfiguration(Server.PhysicalName, (FENROBEXProxyFactory.Bindings)rgBinding.EditValue);
            Close();
        }
    }

    /// <summary>
    /// Removes a server's log records between two dates.
    /// </summary>
    public class frmRemoveLogEntries : frmHostFormBase
    {
        private DateEdit deStart;
        private DateEdit deEnd;
        private SimpleButton cmdRemove;

        public frmRemoveLogEntries()
        {
            FlowLayoutPanel dates = Host(new FlowLayoutPanel());
            deStart = new DateEdit();
            deEnd = new DateEdit();
            deStart.DateTime = DateTime.Today.AddMonths(-1);
            deEnd.DateTime = DateTime.Today;
            dates.Controls.Add(deStart);
            dates.Controls.Add(deEnd);
            cmdRemove = AddButton(cmdRemove_Click);
        }

        public SolsaVelServerRecord Server { get; set; }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            Text = LanguageManager.Translate("RemoveLogEntries_Title");
            cmdRemove.Text = LanguageManager.Translate("RemoveLogEntries_Cmd_Remove");
        }

        private void cmdRemove_Click(object sender, EventArgs e)
        {
            if (Server == null) return;
            Server.DeleteLogRecords(Globals.FromLocalTimeToUTC(deStart.DateTime), Globals.FromLocalTimeToUTC(deEnd.DateTime), null);
            Close();
        }
    }

    /// <summary>
    /// The application's name, version and maker.
    /// </summary>
    public class frmAboutBox : frmHostFormBase
    {
        private LabelControl lblAbout;

        public frmAboutBox()
        {
            lblAbout = Host(new LabelControl());
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadLanguage();
            Text = LanguageManager.Translate("About_Title");
            lblAbout.Text = Globals.ApplicationCaption + Environment.NewLine + Globals.ManufacturerName;
        }
    }
}
