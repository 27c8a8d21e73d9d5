/*
 * Hosts a notifications viewer control in a resizable modal dialog. It passes the Component
 * through to that control and adds Close and Disable buttons plus keyword-indexed help. The
 * viewer's selection-changed event decides whether Disable is enabled, and a Disable click turns
 * the button off before asking the viewer to disable the selected notifications. When the base
 * form loads language texts, the title is built from the component's names, the button captions
 * are translated, and the viewer loads its own texts.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// Modal dialog that lists a component's notifications and lets the user disable the selected
    /// ones; the Component property must be set before the language texts load.
    /// </summary>
    public class frmNotificationsViewer : frmModalFormBase
    {
        IContainer components;
        private SimpleButton cmdClose;
        private ucNotificationsViewer ucNotificationsViewer1;
        private SimpleButton cmdDisable;
        private HelpProvider hpNotificationViewer;

        #region IDisposable Members

        /// <summary>
        /// Releases the designer container when disposing from code, then always lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion




        #region Component Designer generated code


        /// <summary>
        /// Fills the base form's fill panel with the viewer and places both buttons bottom-right in
        /// its button strip. Close carries DialogResult.Cancel and is the CancelButton, so Escape
        /// also closes the dialog. Disable starts disabled and its click is wired to
        /// cmdDelete_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.ucNotificationsViewer1 = new ucNotificationsViewer();
            this.cmdDisable = new DevExpress.XtraEditors.SimpleButton();
            this.grpButtons.SuspendLayout();
            this.hpNotificationViewer = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdDisable);
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Location = new System.Drawing.Point(0, 702);
            this.grpButtons.Size = new System.Drawing.Size(981, 52);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdDisable, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(10194, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucNotificationsViewer1);
            this.pnlFormFill.Size = new System.Drawing.Size(981, 702);
            // cmdClose
            // 

            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(894, 17);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 1;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            this.ucNotificationsViewer1.Component = null;
            this.ucNotificationsViewer1.Dock = DockStyle.Fill;
            this.ucNotificationsViewer1.Location = new Point(2, 2);
            this.ucNotificationsViewer1.Name = "ucNotificationsViewer1";
            this.ucNotificationsViewer1.Size = new System.Drawing.Size(977, 697);
            this.ucNotificationsViewer1.TabIndex = 0;
            // 
            // cmdDisable
            // 
            this.cmdDisable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDisable.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmdDisable.Appearance.Options.UseFont = true;
            this.cmdDisable.Enabled = false;
            this.cmdDisable.Location = new System.Drawing.Point(813, 17);
            this.cmdDisable.Name = "cmdDisable";
            this.cmdDisable.Size = new System.Drawing.Size(75, 23);
            this.cmdDisable.TabIndex = 2;
            this.cmdDisable.Text = "Disable";
            this.cmdDisable.Click += new System.EventHandler(this.cmdDelete_Click);// 
            // frmNotificationsViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(981, 754);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.HelpButton = true;
            this.MinimumSize = new System.Drawing.Size(250, 36);
            this.Name = "frmNotificationsViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }


        #endregion Component Designer generated code


        #region Public Properties
        /// <summary>
        /// Gets or sets the FENROBEX component.
        /// </summary>
        /// <value>The FENROBEX component.</value>
        public SolsaVelRecord Component
        {
            get
            {
                // The form keeps no copy of its own: the value lives only in the viewer control,
                // so reads return whatever the viewer holds.
                return ucNotificationsViewer1.Component;
            }
            set
            {
                // Setting the value does not refresh the title; the component is read again only
                // when OnUILoadLanguage runs.
                ucNotificationsViewer1.Component = value;
            }
        }
        /// <summary>
        /// Always null for this dialog.
        /// </summary>
        public ucLogViewer.LogView? View { get { return null; } }
        #endregion Public Properties




        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="frmNotificationsViewer"/> class.
        /// </summary>
        public frmNotificationsViewer()
        {
            InitializeComponent();

            // Keeps the Disable button in step with the viewer's selection, since the designer
            // starts it disabled.
            ucNotificationsViewer1.eSelectionChanged += new ucNotificationsViewer.NotifySelectionChanged__delegate(ucNotificationsViewer1_eSelectionChanged);

            this.HelpButtonClicked += new CancelEventHandler(frmNotificationsViewer_HelpButtonClicked);
        }
        #endregion Constructor

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The help file comes from the shared Globals setting and is looked up by keyword
            // index, so pressing F1 on the form opens the Notification Viewer entry.
            this.hpNotificationViewer.HelpNamespace = Globals.HelpNamespace;
            this.hpNotificationViewer.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            this.hpNotificationViewer.SetHelpKeyword(this, "Notification Viewer");
        }

        #region Overrides
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();

            // For example, a server record with no ComponentName and a PhysicalName of P gets the
            // translated title followed by " [P]".
            string _lComponentName = string.Empty;

            // Server components prefer their configured component name and fall back to the
            // physical name when it is null or empty; all other components show their virtual
            // name.
            if (Component is SolsaVelServerRecord  == true)
            {
                // The explicit string cast throws if the stored parameter has another type. A null
                // value passes through and is replaced by the physical name below.
                _lComponentName = (string)(Component as SolsaVelServerRecord)[FENROBEX.Server.Common.Server.ServerParameter.ComponentName];
                if (string.IsNullOrEmpty(_lComponentName) == true)
                {
                    _lComponentName = Component.PhysicalName;
                }
            }
            else
            {
                _lComponentName = Component.VirtualName;
            }



            // Component is dereferenced here and above without a null check, so it must be set
            // before this runs.
            this.Text = string.Format( LanguageManager.Translate ( "NotificationsViewer_Title", _lComponentName)) + " [" + Component.PhysicalName + "]";

            // The translated captions replace the designer's default English texts "Close" and
            // "Disable".
            this.cmdClose.Text = LanguageManager.Translate ("NotificationsViewer_Cmd_Close" );
            this.cmdDisable.Text = LanguageManager.Translate ("NotificationsViewer_Cmd_Disable" );

            // The viewer's own texts load only after the form's title and buttons are set.
            ucNotificationsViewer1.LoadLanguage();
        }
        #endregion Overrides
        void frmNotificationsViewer_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Uses the same keyword the help provider gets in OnLoad, so the title-bar help button
            // and F1 open the same index entry.
            Help.ShowHelp(this, this.hpNotificationViewer.HelpNamespace, HelpNavigator.KeywordIndex, "Notification Viewer");
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            // Because this button is the dialog's Cancel button, the modal result is Cancel.
            this.Close();
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            // The button is disabled before the call, so a second click cannot start another
            // disable of the same selection; it is re-enabled only through a later selection
            // change.
            this.cmdDisable.Enabled = false;
            ucNotificationsViewer1.DisableNotifications();
        }

        private void ucNotificationsViewer1_eSelectionChanged(bool isAnySelected)
        {
            // A true flag enables Disable and a false flag disables it. If the selection clears
            // after a disable, the button therefore stays off.
            if (isAnySelected==true)
            {
                this.cmdDisable.Enabled = true;
            }
            else
            {
                this.cmdDisable.Enabled = false;
            }
        }
    }
}
