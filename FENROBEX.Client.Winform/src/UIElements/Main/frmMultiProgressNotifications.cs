/*
 * A modal dialog that shows the notifications of one server record in a hosted notifications
 * control, with Close and Disable buttons underneath. LoadData, or the Server property, hands the
 * record to the control. The control raises eSelectionChanged with whether any row is checked, and
 * the dialog routes that through EnableDisable to toggle the Disable button. Clicking Disable asks
 * the control to disable the checked notifications.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using Dac = FENROBEX.DBFramework;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// Dialog listing one server's notifications. The Disable button is enabled only while the grid
    /// reports at least one checked row.
    /// </summary>
    public class frmMultiProgressNotifications : frmModalFormBase
    {
        #region Components
        private IContainer components = null;
        #endregion

        #region Declarations
        private SimpleButton cmdDisable;
        private ucMultiProgressNotifications ucMultiProgressNotifications1;
        private SimpleButton cmdClose;
        #endregion

        #region Properties
        /// <summary>
        /// The getter casts the control's Component, so it throws InvalidCastException if that
        /// holds another type. Unlike LoadData, the setter leaves the window title unchanged.
        /// </summary>
        public SolsaVelServerRecord Server
        {
            get { return (SolsaVelServerRecord)ucMultiProgressNotifications1.Component; }
            set { ucMultiProgressNotifications1.Component = value; }
        }
        #endregion

        #region Constructor

        public frmMultiProgressNotifications()
        {
            InitializeComponent();

            // The handler is attached after InitializeComponent because
            // ucMultiProgressNotifications1 is only created there, and subscribing earlier would
            // throw NullReferenceException.
            ucMultiProgressNotifications1.eSelectionChanged += new ucMultiProgressNotifications.NotifySelectionChanged__delegate(this.ucMultiProgressNotifications1_eSelectionChanged);

            // Nothing is checked before the control raises eSelectionChanged, so the button starts
            // disabled.
            cmdDisable.Enabled = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Component is assigned even when Server is null. In that case the title keeps its
        /// previous text.
        /// </summary>
        public void LoadData(SolsaVelServerRecord Server)
        {
            ucMultiProgressNotifications1.Component = Server;

            // The title is translated even when Server is null, but it is only applied when a
            // record is present.
            string title = LanguageManager.Translate("NotificationsViewer_Title");
            if (Server != null)
            {
                // The translated title is a format string whose first placeholder gets
                // "VirtualName [PhysicalName]", e.g. "SRV1 [host01]".
                Text = String.Format(title, Server.VirtualName + " [" + Server.PhysicalName + "]");
            }
        }

        #region Language
        protected override void OnUILoadLanguage()
        {
            // The base captions are loaded first, then this dialog's buttons. LoadLanguage then
            // lets the hosted control update its own text in the same pass.
            base.OnUILoadLanguage();

            cmdClose.Text = LanguageManager.Translate("NotificationsViewer_Cmd_Close");
            cmdDisable.Text = LanguageManager.Translate("NotificationsViewer_Cmd_Disable");

            this.ucMultiProgressNotifications1.LoadLanguage();
        }
        #endregion

        #region Delegates
        /// <summary>
        /// The signature matches EnableDisable__thread, so Invoke can pass the bool as the single
        /// element of its argument array.
        /// </summary>
        private delegate void EnableDisable__delegate(bool enable);
        #endregion

        #region Multhtreading
        /// <summary>
        /// This can be called from a worker thread. Invoke is synchronous, so the caller blocks
        /// until the UI thread has updated the button.
        /// </summary>
        private void EnableDisable(bool enable)
        {

            if (InvokeRequired)
            {
                // The return stops the worker thread from also touching the button after Invoke
                // has completed on the UI thread.
                this.Invoke(new EnableDisable__delegate(EnableDisable__thread), new object[] { enable });
                return;
            }
            EnableDisable__thread(enable);
        }
        /// <summary>
        /// Runs only on the UI thread and copies the flag into cmdDisable.Enabled, so true from the
        /// control enables the button.
        /// </summary>
        private void EnableDisable__thread(bool enable)
        {
            if (enable)
            {
                cmdDisable.Enabled = true;
            }
            else
            {
                cmdDisable.Enabled = false;
            }
        }
        #endregion

        #region CallBack methods
        /// <summary>
        /// isAnySelected is the control's report of whether any row is checked, and it is passed
        /// straight on to EnableDisable.
        /// </summary>
        private void ucMultiProgressNotifications1_eSelectionChanged(bool isAnySelected)
        {
            this.EnableDisable(isAnySelected);
        }
        #endregion

        #region Handles events

        private void cmdClose_Click(object sender, EventArgs e)
        {
            // Escape also triggers this handler, because cmdClose is set as the form's
            // CancelButton.
            this.Close();
        }

        private void cmdDisable_Click(object sender, EventArgs e)
        {
            // No check is made here. The button is only enabled after the control has last
            // reported at least one checked row.
            ucMultiProgressNotifications1.DisableNotifications();
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here, and only if it was created; the base
            // class releases the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Layout is suspended while sizes and anchors are set, then resumed once. The 414-high
        /// fill panel plus the 52-high button group at y=414 gives the 466 client height.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucMultiProgressNotifications1 = new ucMultiProgressNotifications();
            this.cmdDisable = new DevExpress.XtraEditors.SimpleButton();
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Controls.Add(this.cmdDisable);
            this.grpButtons.Location = new System.Drawing.Point(0, 414);
            this.grpButtons.Size = new System.Drawing.Size(744, 52);
            this.grpButtons.Controls.SetChildIndex(this.cmdDisable, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = global::System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(2252, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucMultiProgressNotifications1);
            this.pnlFormFill.Size = new System.Drawing.Size(744, 414);
            // 
            // ucMultiProgressNotifications1
            // 
            this.ucMultiProgressNotifications1.Component = null;
            this.ucMultiProgressNotifications1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucMultiProgressNotifications1.GridCaption = "Check the components you wish to delete.";
            this.ucMultiProgressNotifications1.HideTitle = false;
            this.ucMultiProgressNotifications1.Location = new System.Drawing.Point(2, 2);
            this.ucMultiProgressNotifications1.Name = "ucMultiProgressNotifications1";
            this.ucMultiProgressNotifications1.ShowGroupPanelText = true;
            this.ucMultiProgressNotifications1.Size = new System.Drawing.Size(740, 410);
            this.ucMultiProgressNotifications1.TabIndex = 0;
            this.ucMultiProgressNotifications1.Title = "Progress";
            this.ucMultiProgressNotifications1.TotalResults = 0;
            // 
            // cmdDisable
            // 
            this.cmdDisable.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cmdDisable.Appearance.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmdDisable.Appearance.Options.UseFont = true;
            this.cmdDisable.Location = new System.Drawing.Point(576, 17);
            this.cmdDisable.Name = "cmdDisable";
            this.cmdDisable.Size = new System.Drawing.Size(75, 23);
            this.cmdDisable.TabIndex = 1;
            this.cmdDisable.Text = "Disable";
            this.cmdDisable.Click += new System.EventHandler(this.cmdDisable_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.cmdClose.Appearance.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(657, 17);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 2;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // frmMultiProgressNotifications
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(744, 466);
            this.Name = "frmMultiProgressNotifications";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Notifications Viewer";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion



        #endregion
    }
}
