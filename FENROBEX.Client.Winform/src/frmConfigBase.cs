/*
 * Hosts a generic configuration dialog around one user control of type TConfigUserControl. The
 * constructor creates the control, sizes the form to fit it above the inherited button group and
 * subscribes to its events. Data comes in through LoadData and leaves through the Apply, Reload
 * and Close buttons, each of which acts through the user control. The control's change flag
 * decides whether Apply is enabled and what the Close button says. Server configuration controls
 * get extra subscriptions whose events the dialog raises again to its own subscribers, and closing
 * with local changes asks the user before discarding them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Server;

using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform
{
    /// <summary>
    /// TConfigUserControl needs a parameterless constructor because the form creates its own
    /// instance. Checks against ucServerConfig, ucNodeConfig and ucSiteConfig choose the titles,
    /// help keywords and extra event wiring.
    /// </summary>
    public class frmConfigBase<TConfigUserControl> : frmModalFormBase
        where TConfigUserControl : ucComponentConfigBase, new()
    {
        /// <summary>
        /// Builds and wires the user control. The same body is repeated in the constructor that
        /// takes a tab name, so any change here must be made to both.
        /// </summary>
        public frmConfigBase()
        {
            InitializeComponent();

            _UserControl = new TConfigUserControl();
            // The control's size is read before Dock is set to Fill. For example, a 400x300
            // control over a 48-pixel button group gives a 400x350 client area, including the
            // extra 2 pixels.
            ClientSize = new System.Drawing.Size(_UserControl.Width, _UserControl.Height + this.grpButtons.Height + 2);
            _UserControl.Dock = DockStyle.Fill;            
            // Raises the minimum size to at least the size just computed, keeping any larger
            // minimum already set, so the dialog can't be shrunk below its starting size.
            MinimumSize = new System.Drawing.Size(Math.Max(Width, MinimumSize.Width), Math.Max(Height, MinimumSize.Height));

            _UserControl.eIsLocallyChangedFlagChanged
                += new ucConfigBase.IsLocallyChangedFlagChangedHandler(UserControl_eIsLocallyChangedFlagChanged);
            _UserControl.eDataChanged
                += new ucComponentConfigBase.DataChangedHandler(UserControl_eDataChanged);
            _UserControl.eLoadingComplete
                += new ucComponentConfigBase.NotifyLoadingComplete__delegate(UserControl_eLoadingComplete);
            _UserControl.eSelectedTabChanged
                += new ucComponentConfigBase.NotifySelectedTabChanged__delegate(UserControl_eSelectedTabChanged);

            // Only server configuration exposes the security, admin password and close-request
            // events. Node and site controls skip this wiring.
            if (_UserControl is ucServerConfig) {
                ((ucServerConfig)_UserControl).eSecurityOptionModified
                    += new ucServerConfig.NotifySecurityOptionModified__delegate(frmConfigBase_eSecurityOptionModified);
                ((ucServerConfig)_UserControl).eAdminPasswordChanged
                    += new ucServerConfig.NotifyAdminPasswordChanged__delegate(frmConfigBase_eAdminPasswordChanged);
                ((ucServerConfig)_UserControl).eCloseConfiguration
                    += new ucServerConfig.NotifyCloseConfiguration__delegate(frmConfigBase_eCloseConfiguration);
                
            }

            this.pnlFormFill.Controls.Add(_UserControl);
            // Brings the button group above the newly added control in z-order.
            this.grpButtons.BringToFront();

            // HideButtons already hides Reset for the three known control types, and the next line
            // hides it for any other type as well.
            HideButtons(_UserControl);
            cmdReset.Visible = false;
        }
        
        /// <summary>
        /// Does the same setup as the parameterless constructor, then preselects a tab by name once
        /// the control is in the panel.
        /// </summary>
        public frmConfigBase(string SelectedTab)
        {
            InitializeComponent();

            _UserControl = new TConfigUserControl();
            ClientSize = new System.Drawing.Size(_UserControl.Width, _UserControl.Height + this.grpButtons.Height + 2);
            _UserControl.Dock = DockStyle.Fill;
            MinimumSize = new System.Drawing.Size(Math.Max(Width, MinimumSize.Width), Math.Max(Height, MinimumSize.Height));

            _UserControl.eIsLocallyChangedFlagChanged
                += new ucConfigBase.IsLocallyChangedFlagChangedHandler(UserControl_eIsLocallyChangedFlagChanged);
            _UserControl.eDataChanged
                += new ucComponentConfigBase.DataChangedHandler(UserControl_eDataChanged);
            _UserControl.eLoadingComplete
                += new ucComponentConfigBase.NotifyLoadingComplete__delegate(UserControl_eLoadingComplete);
            _UserControl.eSelectedTabChanged
                += new ucComponentConfigBase.NotifySelectedTabChanged__delegate(UserControl_eSelectedTabChanged);

            if (_UserControl is ucServerConfig) {
                ((ucServerConfig)_UserControl).eSecurityOptionModified
                    += new ucServerConfig.NotifySecurityOptionModified__delegate(frmConfigBase_eSecurityOptionModified);
                ((ucServerConfig)_UserControl).eAdminPasswordChanged
                    += new ucServerConfig.NotifyAdminPasswordChanged__delegate(frmConfigBase_eAdminPasswordChanged);
                ((ucServerConfig)_UserControl).eCloseConfiguration
                    += new ucServerConfig.NotifyCloseConfiguration__delegate(frmConfigBase_eCloseConfiguration);

            }

            this.pnlFormFill.Controls.Add(_UserControl);
            this.grpButtons.BringToFront();

            HideButtons(_UserControl);
            cmdReset.Visible = false;

            // OnLoad reads _UserControl.SelectedTab. When it is non-empty, the help keyword comes
            // from SetHelpTopic instead of from the control type.
            _UserControl.SetSelectedTab(SelectedTab);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Help is looked up by keyword index in the shared help namespace.
            this.hpConfiguration.HelpNamespace = Globals.HelpNamespace;
            this.hpConfiguration.SetHelpNavigator(this, HelpNavigator.KeywordIndex);

            // With no tab selected, the keyword follows the control type. A type not listed here
            // sets no keyword.
            if (string.IsNullOrEmpty(_UserControl.SelectedTab)) {
                if (_UserControl is FENROBEX.Client.Winform.UIElements.Server.ucServerConfig)
                    this.hpConfiguration.SetHelpKeyword(this, "Server Configuration");
                else if (_UserControl is FENROBEX.Client.Winform.UIElements.Node.ucNodeConfig)
                    this.hpConfiguration.SetHelpKeyword(this, "Node Configuration");
                else if (_UserControl is FENROBEX.Client.Winform.UIElements.Site.ucSiteConfig)
                    this.hpConfiguration.SetHelpKeyword(this, "Site Configuration");
            } else
                SetHelpTopic(_UserControl.SelectedTab);

            // base.OnLoad raises Load, so the help provider is configured before Load subscribers
            // run.
            base.OnLoad(e);
        }

        /// <summary>
        /// Disables the user control while it loads the given components. The control is enabled
        /// again only when it raises eLoadingComplete, not when this method returns. The load-time
        /// timers are stopped before the call and restarted in finally, even if loading throws.
        /// </summary>
        public void LoadData(List<SolsaVelRecord> Components)
        {
            StopLoadTimeTimer();
            _UserControl.Enabled = false;
            try {                
                _UserControl.LoadData(Components);
            } finally {
                ResetLoadTimeTimer();
            }
        }

        /// <summary>
        /// Maps a tab's control name to a help keyword. A name not listed leaves the current
        /// keyword unchanged. Called from OnLoad and on every tab change.
        /// </summary>
        private void SetHelpTopic(string tabName) {
            switch (tabName) {
                case "tabDevice":
                    this.hpConfiguration.SetHelpKeyword(this, "IP Setup - Downloading Recorded Data");
                    break;
                case "tabSchedule":
                    this.hpConfiguration.SetHelpKeyword(this, "Download Schedule Configuration");
                    break;
                case "tabDataProcessing":
                    this.hpConfiguration.SetHelpKeyword(this, "Data Processing Configuration");
                    break;
                case "tabFolders":
                    this.hpConfiguration.SetHelpKeyword(this, "Folders Configuration");
                    break;
                case "tabDatabase":
                    this.hpConfiguration.SetHelpKeyword(this, "Database Configuration");
                    break;
                case "tabName":
                    this.hpConfiguration.SetHelpKeyword(this, "General Node Configuration");
                    break;
                case "tabSiteName":
                    this.hpConfiguration.SetHelpKeyword(this, "Name Configuration");
                    break;
                case "tabImage":
                    this.hpConfiguration.SetHelpKeyword(this, "Image Configuration");
                    break;
                case "tabServerGeneral":
                    this.hpConfiguration.SetHelpKeyword(this, "General Server Configuration");
                    break;
                case "tabData":
                    this.hpConfiguration.SetHelpKeyword(this, "Data Configuration");
                    break;
                case "tabServerDatabase":
                    this.hpConfiguration.SetHelpKeyword(this, "Automatic Maintenance");
                    break;
                case "tabEmail":
                    this.hpConfiguration.SetHelpKeyword(this, "E-mail");
                    break;
                case "tabSMS":
                    this.hpConfiguration.SetHelpKeyword(this, "SMS");
                    break;
                case "tabPopup":
                    this.hpConfiguration.SetHelpKeyword(this, "Pop-up");
                    break;
                case "tabLogger":
                    this.hpConfiguration.SetHelpKeyword(this, "Logger Configuration");
                    break;
                case "tabSecurity":
                    this.hpConfiguration.SetHelpKeyword(this, "Security Configuration");
                    break;
            };
        }

        /// <summary>
        /// Each of the three known control types hides both Reset and Reload. Any other type leaves
        /// their visibility untouched.
        /// </summary>
        private void HideButtons(ucComponentConfigBase Control) {
            if (Control is FENROBEX.Client.Winform.UIElements.Node.ucNodeConfig) {
                cmdReset.Visible = false;
                cmdReload.Visible = false;
                return;
            };
            if (Control is FENROBEX.Client.Winform.UIElements.Site.ucSiteConfig) {
                cmdReset.Visible = false;
                cmdReload.Visible = false;
                return;
            };
            if (Control is FENROBEX.Client.Winform.UIElements.Server.ucServerConfig) {
                cmdReset.Visible = false;
                cmdReload.Visible = false;
                return;
            };
        }



        protected override void OnUILoadLanguage()
        {
            SetButtonsState(_UserControl.IsLocallyChanged);
            this.cmdClose.Text = LanguagePack.Instance.Translate("General_Config_Cmd_Close");
            this.cmdApply.Text = LanguagePack.Instance.Translate("General_Config_Cmd_Apply");
            this.cmdReload.Text = LanguagePack.Instance.Translate("General_Config_Cmd_Reload");
            this.cmdReset.Text = LanguagePack.Instance.Translate("General_Config_Cmd_DefaultSettings");

            // The dialog title is picked by control type, and any other type keeps its current
            // text.
            if (_UserControl is FENROBEX.Client.Winform.UIElements.Node.ucNodeConfig) this.Text = LanguagePack.Instance.Translate("NodeBasic_Config_Title");
            else if (_UserControl is FENROBEX.Client.Winform.UIElements.Site.ucSiteConfig) this.Text = LanguagePack.Instance.Translate("SiteBasic_Config_Title");
            else if (_UserControl is FENROBEX.Client.Winform.UIElements.Server.ucServerConfig) this.Text = LanguagePack.Instance.Translate("ServerGeneral_Config_Title");

            // The user control translates its own captions after the dialog's buttons.
            _UserControl.LoadLanguage();
        }

        private delegate void SetButtonsState_delegate(bool IsLocallyChanged);
        /// <summary>
        /// When called off the UI thread, marshals to it with a blocking Invoke, so the caller
        /// waits until the buttons are updated. The buttons themselves are changed only on the UI
        /// thread.
        /// </summary>
        private void SetButtonsState(bool IsLocallyChanged)
        {            
            if (InvokeRequired)
                this.Invoke(new SetButtonsState_delegate(SetButtonsState__thread), new object[] { IsLocallyChanged });
            else SetButtonsState__thread(IsLocallyChanged);
        }

        /// <summary>
        /// With unsaved local changes, the Close button reads Cancel and Apply is enabled. With
        /// none, it reads Close and Apply is disabled.
        /// </summary>
        private void SetButtonsState__thread(bool IsLocallyChanged)
        {
            if (IsLocallyChanged)
            {
                this.cmdClose.Text = LanguagePack.Instance.Translate("General_Config_Cmd_Cancel");
                this.cmdApply.Enabled = true;
            }
            else
            {
                this.cmdClose.Text = LanguagePack.Instance.Translate("General_Config_Cmd_Close");
                this.cmdApply.Enabled = false;
            }
        }

        /// <summary>
        /// Closes the dialog on the server control's request unless its CancelApply flag is set.
        /// The close still passes through OnClosing, which may ask about unsaved changes.
        /// </summary>
        private void frmConfigBase_eCloseConfiguration(SolsaVelServerRecord server) {
            if (_UserControl is ucServerConfig)
                if (((ucServerConfig)_UserControl).CancelApply) return;
            this.Close();
        }

        private void UserControl_eSelectedTabChanged(string tabName) {
            SetHelpTopic(tabName);
        }

        private void frmConfigBase_eSecurityOptionModified(SolsaVelServerRecord server, bool isOn, bool changeBinding) {            
            NotifySecurityOptionModified(server, isOn, changeBinding);
        }

        private void frmConfigBase_eAdminPasswordChanged(SolsaVelServerRecord server) {            
            NotifyAdminPasswordChanged(server);
        }

        private void frmConfigBase_eMaxPopupChanged(int amount) {

            NotifyMaxPopupChanged(amount);
        }

        /// <summary>
        /// Counterpart of LoadData, which disables the user control before loading.
        /// </summary>
        private void UserControl_eLoadingComplete()
        {
            _UserControl.Enabled = true;
        }

        private void UserControl_eIsLocallyChangedFlagChanged(ucConfigBase Sender, bool IsLocallyChanged)
        {
            SetButtonsState(IsLocallyChanged);
        }

        /// <summary>
        /// Passes the changed components on to the base form's NotifyDataChanged.
        /// </summary>
        private void UserControl_eDataChanged(Object Sender, List<SolsaVelRecord> Components)
        {
            NotifyDataChanged(Components);
        }

        /// <summary>
        /// Applies through the user control, stopping the load-time timers around the call and
        /// restarting them in finally.
        /// </summary>
        private void cmdApply_Click(object sender, EventArgs e)
        {
            StopLoadTimeTimer();
            try {                            
                _UserControl.ApplyData();
            } finally {
                ResetLoadTimeTimer();
            }
        }

        /// <summary>
        /// Runs on a click or, because this is the CancelButton, on Escape. With local changes it
        /// sets Canceled before closing; without them it disables itself. Either way, Close then
        /// goes through the prompt in OnClosing.
        /// </summary>
        private void cmdClose_Click(object sender, EventArgs e)
        {
            if (_UserControl.IsLocallyChanged) Canceled = true;
            else cmdClose.Enabled = false;
            this.Close();
        }

        /// <summary>
        /// Asks before discarding local changes, and answering No returns without reloading.
        /// Otherwise the control refreshes its data between the timer stop and restart.
        /// </summary>
        private void cmdReload_Click(object sender, EventArgs e)
        {
            if (_UserControl.IsLocallyChanged)
            {
                DialogResult R = UIUtils.ShowMessage(this, LanguagePack.Instance.Translate(
                    "General_Config_UnsavedDataExists") + " " + LanguagePack.Instance.Translate(
                    "General_Config_AskDiscardChanges"), "", MessageBoxButtons.YesNo, MessageBoxIcon.None);
                if (R == DialogResult.No)
                    return;
            }

            StopLoadTimeTimer();
            try {
                _UserControl.RefreshData();
            } finally {
                ResetLoadTimeTimer();
            }
        }

        /// <summary>
        /// Answering No to the discard prompt sets e.Cancel and keeps the dialog open.
        /// base.OnClosing runs afterwards in every case, so Closing subscribers see the final
        /// e.Cancel.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (_UserControl.IsLocallyChanged)
            {
                DialogResult R = UIUtils.ShowMessage(this, LanguagePack.Instance.Translate(
                    "General_Config_UnsavedDataExists") + " " + LanguagePack.Instance.Translate(
                    "General_Config_AskDiscardChanges"), "", MessageBoxButtons.YesNo, MessageBoxIcon.None);
                if (R == DialogResult.No)
                    e.Cancel = true;
            }
            base.OnClosing(e);
        }



        public delegate void NotifyMaxPopupChanged__delegate(int amount);
        public event NotifyMaxPopupChanged__delegate eMaxAmountPopupChanged;
        private void NotifyMaxPopupChanged(int amount) {
            if (eMaxAmountPopupChanged != null)
                eMaxAmountPopupChanged(amount);

            Form owner = this.Owner;
            if (owner is frmMain) ((frmMain)owner).MaxDisplayedPopups = amount;
        }

        public delegate void NotifySecurityOptionModified__delegate(SolsaVelServerRecord server, bool isOn, bool changeBinding);
        /// <summary>
        /// Raised again with the same arguments when the server control raises
        /// eSecurityOptionModified, which is wired only for ucServerConfig.
        /// </summary>
        public event NotifySecurityOptionModified__delegate eSecurityOptionModified;
        private void NotifySecurityOptionModified(SolsaVelServerRecord server, bool isOn, bool changeBinding) {
            if (eSecurityOptionModified != null)
                eSecurityOptionModified(server, isOn, changeBinding);
        }

        public delegate void NotifyAdminPasswordChanged__delegate(SolsaVelServerRecord server);
        /// <summary>
        /// Raised again when the server control raises eAdminPasswordChanged, which is wired only
        /// for ucServerConfig.
        /// </summary>
        public event NotifyAdminPasswordChanged__delegate eAdminPasswordChanged;
        private void NotifyAdminPasswordChanged(SolsaVelServerRecord server) {
            if (eAdminPasswordChanged != null) {
                eAdminPasswordChanged(server);
            }
        }

        private void cmdReset_Click(object sender, EventArgs e){
            DialogResult R = System.Windows.Forms.MessageBox.Show(
                this,
                LanguagePack.Instance.Translate("General_Config_Cmd_DefaultSettings_Message"),
                string.Empty,
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question,
                System.Windows.Forms.MessageBoxDefaultButton.Button2
            );
        }

        /// <summary>
        /// Created once per form by the constructor and added to pnlFormFill. Every button and
        /// event handler acts through it.
        /// </summary>
        private ucComponentConfigBase _UserControl;
        
        /// <summary>
        /// Guards the two timer fields, which are created, replaced and set to null under this
        /// lock.
        /// </summary>
        private object _LoadTimeLock = new object();
        private System.Timers.Timer _LoadTimeRefreshTimer;
        private System.Diagnostics.Stopwatch _LoadTimeTimer;

        /// <summary>
        /// If either timer is missing it is created, with a 5-second interval for the
        /// System.Timers.Timer; if present, it is reset or stopped. Both are then started. Because
        /// StopLoadTimeTimer sets both fields to null, the usual stop-then-reset sequence always
        /// builds fresh instances.
        /// </summary>
        private void ResetLoadTimeTimer()
        {
            lock (_LoadTimeLock) {
                if (_LoadTimeTimer == null) _LoadTimeTimer = new System.Diagnostics.Stopwatch();
                else _LoadTimeTimer.Reset();

                if (_LoadTimeRefreshTimer == null) _LoadTimeRefreshTimer = new System.Timers.Timer(TimeSpan.FromSeconds(5).TotalMilliseconds);
                else _LoadTimeRefreshTimer.Stop();

                _LoadTimeRefreshTimer.Start();
                _LoadTimeTimer.Start();
            }
        }

        /// <summary>
        /// Stops both timers and sets them to null. Calling it when neither exists does nothing.
        /// </summary>
        private void StopLoadTimeTimer()
        {
            lock (_LoadTimeLock)
            {
                if (_LoadTimeRefreshTimer != null)
                {
                    _LoadTimeRefreshTimer.Stop();
                    _LoadTimeRefreshTimer = null;
                }
                if (_LoadTimeTimer != null)
                {
                    _LoadTimeTimer.Stop();
                    _LoadTimeTimer = null;
                }
            }
        }

        /// <summary>
        /// Stops the timers when the form closes, before the base handler runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            StopLoadTimeTimer();
            base.OnClosed(e);
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// These four buttons are added to the inherited grpButtons. Reload and Reset anchor
        /// bottom-left, and Apply and Close anchor bottom-right.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton cmdClose;
        private DevExpress.XtraEditors.SimpleButton cmdApply;
        private DevExpress.XtraEditors.SimpleButton cmdReset;
        private DevExpress.XtraEditors.SimpleButton cmdReload;
        private System.Windows.Forms.HelpProvider hpConfiguration;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the buttons to the inherited grpButtons and resizes the inherited panel and
        /// divider. Apply becomes the AcceptButton and Close the CancelButton, so Enter applies and
        /// Escape goes through cmdClose_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdReload = new DevExpress.XtraEditors.SimpleButton();
            this.cmdReset = new DevExpress.XtraEditors.SimpleButton();
            this.cmdApply = new DevExpress.XtraEditors.SimpleButton();
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.hpConfiguration = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Controls.Add(this.cmdApply);
            this.grpButtons.Controls.Add(this.cmdReset);
            this.grpButtons.Controls.Add(this.cmdReload);
            this.grpButtons.Location = new System.Drawing.Point(0, 177);
            this.grpButtons.Size = new System.Drawing.Size(398, 48);
            this.grpButtons.Controls.SetChildIndex(this.cmdReload, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdReset, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdApply, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(438, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFormFill.Dock = System.Windows.Forms.DockStyle.None;
            this.pnlFormFill.Size = new System.Drawing.Size(398, 179);
            // 
            // cmdReload
            // 
            this.cmdReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdReload.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdReload.Appearance.Options.UseFont = true;
            this.cmdReload.Location = new System.Drawing.Point(12, 13);
            this.cmdReload.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdReload.Name = "cmdReload";
            this.cmdReload.Size = new System.Drawing.Size(75, 23);
            this.cmdReload.TabIndex = 5;
            this.cmdReload.Text = "Reload";
            this.cmdReload.Click += new System.EventHandler(this.cmdReload_Click);
            // 
            // cmdReset
            // 
            this.cmdReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdReset.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdReset.Appearance.Options.UseFont = true;
            this.cmdReset.Location = new System.Drawing.Point(93, 13);
            this.cmdReset.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdReset.Name = "cmdReset";
            this.cmdReset.Size = new System.Drawing.Size(75, 23);
            this.cmdReset.TabIndex = 6;
            this.cmdReset.Text = "Reset";
            this.cmdReset.Click += new System.EventHandler(this.cmdReset_Click);
            // 
            // cmdApply
            // 
            this.cmdApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdApply.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdApply.Appearance.Options.UseFont = true;
            this.cmdApply.Location = new System.Drawing.Point(230, 13);
            this.cmdApply.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdApply.Name = "cmdApply";
            this.cmdApply.Size = new System.Drawing.Size(75, 23);
            this.cmdApply.TabIndex = 7;
            this.cmdApply.Text = "Apply";
            this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(311, 13);
            this.cmdClose.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 8;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // frmConfigBase
            // 
            this.AcceptButton = this.cmdApply;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(398, 225);
            this.Name = "frmConfigBase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
