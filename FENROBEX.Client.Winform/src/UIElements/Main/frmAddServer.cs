/*
 * Modal dialog that hosts the server-entry user control and drives adding a server through it. The
 * Add Server button stays disabled until the control reports that its engine fields are filled. On
 * click, the control's AddServer must return true before a progress dialog is shown, and that
 * dialog's close event marks the form as not canceled and closes it. Help requests from the form's
 * help button or from the control open the same "Add Server" keyword topic.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class frmAddServer : frmModalFormBase
    {

        public frmAddServer()
        {
            InitializeComponent();

            // Starts disabled; only the control's filled notification, handled at 209, can enable
            // it.
            cmdAddServer.Enabled = false;
            ucAddServer1.eDBEngineFieldsAreFilled +=new ucAddServer.NotifyDBEngineFieldsAreFilled__delegate(ucAddServer1_eDBEngineFieldsAreFilled);
            ucAddServer1.eHelpActivated += new ucAddServer.NotifyHelpActivated__delegate(ucAddServer1_eHelpActivated);
            this.HelpButtonClicked += new CancelEventHandler(frmAddServer_HelpButtonClicked);
        }



        /// <summary>
        /// Chains to the parameterless constructor, so the controls and event wiring exist before
        /// the record is handed to the embedded control.
        /// </summary>
        public frmAddServer(SolsaVelServerRecord ParentComponent):this()
        {
            ucAddServer1.Server = ParentComponent;
        }

        /// <summary>
        /// Passes straight through to the embedded control; the form keeps no copy of the record
        /// itself.
        /// </summary>
        public SolsaVelServerRecord Server
        {
            get { return ucAddServer1.Server; }
            set { ucAddServer1.Server = value; }
        }

        #region Help Providers Methods
        protected override void OnLoad(EventArgs e)
        {
            // The help button handler reads the namespace and navigator back from this provider,
            // so they are set here before any help request can arrive.
            hlpAddServer.HelpNamespace = Globals.HelpNamespace;

            hlpAddServer.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hlpAddServer.SetHelpKeyword(this, "Add Server");

            base.OnLoad(e);
        }
        #endregion

        #region Language and LookAndFeel Methods

        protected override void OnUILoadLanguage()
        {
            //GUI Controls
            cmdCancel.Text = LanguagePack.Instance.Translate("Server_AddServer_Cmd_Cancel");
            cmdAddServer.Text = LanguagePack.Instance.Translate("Server_AddServer_Cmd_AddServer");
            this.Text = LanguagePack.Instance.Translate("Server_AddServer_Title");

            // The embedded control translates its own labels; this form handles only its buttons
            // and title.
            ucAddServer1.LoadLanguage();
        }

        #endregion

        #region Sub-Controls Events

        private void ucAddServer1_eHelpActivated(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, hlpAddServer.HelpNamespace, HelpNavigator.KeywordIndex, "Add Server");
        }

        private void frmAddServer_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help.ShowHelp(this, hlpAddServer.HelpNamespace, hlpAddServer.GetHelpNavigator(this), "Add Server");
        }

        void ucAddServer1_eDBEngineFieldsAreFilled(bool areFilled)
        {
            cmdAddServer.Enabled = areFilled;
        }

        #endregion

        #region GUI Events

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Canceled = true;
            this.Close();
        }

        private void cmdAddServer_Click(object sender, EventArgs e)
        {
            // When AddServer returns false, nothing else happens and the dialog stays open for
            // corrections.
            if (ucAddServer1.AddServer())
            {
                frmProgressStatus frm = new frmProgressStatus(ucAddServer1,
                                                               LanguageManager.Translate("Server_AddServer_AddingServer"),
                                                               frmProgressStatus.StatusIcon.NoIcon);
                frm.eFormClosed += new frmProgressStatus.NotifyFormClosed__delegate(frm_eFormClosed);
                // ShowDialog blocks until the progress dialog closes; its close event then runs
                // frm_eFormClosed, which closes this form as well.
                frm.ShowDialog(this.FindForm());
            }
        }

        private void frm_eFormClosed()
        {
            Canceled = false;
            Close();
        }
        
        #region DataProgress Step

        private void progress_eFinished(Progress Sender)
        {
            // Unsubscribes first, so each Progress instance reports to this form only once.
            Sender.eFinished -= new Progress.FinishedHandler(progress_eFinished);

            // A null result counts as failure.
            bool Result = Sender.ResultValue == null ? false : (bool)Sender.ResultValue;

            // When raised off the UI thread, the call is marshalled with Invoke and the method
            // returns, so AddServerFinished always runs on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new AddSiteFinished__delegate(AddServerFinished), Result);
                return;
            }

            AddServerFinished(Result);
        }

        private delegate void AddSiteFinished__delegate(bool Result);
        private void AddServerFinished(bool Result)
        {
            // On a false result the form stays open and Canceled is left unchanged.
            if (Result)
            {
                Canceled = false;
                Close();
            }
        }

        #endregion

        #endregion

        private void frmAddServer_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Alt && e.Control)
            {
                // The key-up of the Ctrl key itself is skipped, so only Ctrl+Alt+F10 reaches the
                // fill call.
                if (e.KeyCode.ToString() != "ControlKey")
                {
                    if (e.KeyCode == Keys.F10)
                        ucAddServer1.FillUpUserFields();
                }
            }
        }


    }
}
