using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Xpo;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using FENROBEX.Client.Winform;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    ///   Form to modify the connection string of a component.
    /// </summary>
    public class frmModifyCompConnectionToDB : frmModalFormBase
    {
        /* Form Components 
        ################## */
        private IContainer components = null;

        private ucModifyCompConnectionToDB ucModifyCompConnectionToDB1;
        private SimpleButton cmdModifyConnection;
        private SimpleButton cmdCancel;

        private HelpProvider hpModifyConnection;

        /* Properties ...
        ################## */

        /// <summary>
        ///   Gets or sets the component record.
        /// </summary>
        public SolsaVelRecord Component
        {
            get
            {
                return this.ucModifyCompConnectionToDB1.Component;
            }
            set
            {
                this.ucModifyCompConnectionToDB1.Component = value;
            }
        }

        public frmModifyCompConnectionToDB()
        {
            InitializeComponent();
            HelpButtonClicked += new System.ComponentModel.CancelEventHandler(frmModifyCompConnectionToDB_HelpButtonClicked);
            this.ucModifyCompConnectionToDB1.eReadyForDBModification+=new ucModifyCompConnectionToDB.NotifyReadyForDBModification__delegate(ucModifyCompConnectionToDB1_eReadyForDBModification);
            cmdModifyConnection.Enabled=false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Init. Help provider: 
            hpModifyConnection.HelpNamespace =Globals.HelpNamespace;
            hpModifyConnection.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpModifyConnection.SetHelpKeyword(this, "Set New Component Database Connection");
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            this.Text = LanguageManager.Translate("Component_ModifyComponentDBConnection_Title");
        }

        private void ucModifyCompConnectionToDB1_eReadyForDBModification(bool ready)
        {
            if (ready)
            {
                cmdModifyConnection.Enabled = true;
            }
            else
            {
                cmdModifyConnection.Enabled = false;
            }
        }

        private void frmModifyCompConnectionToDB_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Help.ShowHelp(this, hpModifyConnection.HelpNamespace, hpModifyConnection.GetHelpNavigator(this), "Set New Component Database Connection");
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Canceled = true;
            this.Close();
        }

        private void cmdModifyConnection_Click(object sender, EventArgs e)
        {
            string msg=LanguageManager.Translate("Component_ModifyComponentDBConnection_ValidateMsg");
            string[] contextMsg = msg.Split('$');
            StringBuilder bldr = new StringBuilder();
            for (int idx = 0; idx < contextMsg.Length; idx++)
            {
                bldr.AppendLine(contextMsg[idx]);
            }
            DialogResult result=MessageBox.Show(this,bldr.ToString(), string.Empty, MessageBoxButtons.OKCancel,MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

            if (result == DialogResult.Cancel)
            {
                return;
            }

            if (!ucModifyCompConnectionToDB1.ModifyConnection())
            {
                return;
            }

            string mgs=LanguageManager.Translate("Component_ModifyComponentDBConnection_ModifyingConnectionMsg");
            frmProgressStatus frm = new frmProgressStatus(this.ucModifyCompConnectionToDB1, mgs, frmProgressStatus.StatusIcon.NoIcon);
            frm.eFormClosed += new frmProgressStatus.NotifyFormClosed__delegate(frm_eFormClosed);
            frm.ShowDialog(this.FindForm());

            if (this.ucModifyCompConnectionToDB1.IsFinishedSuccessfully)
            {
                // Advice about restart...
                msg = LanguageManager.Translate("Component_ModifyComponentDBConnection_RestartMsg");
                contextMsg = msg.Split('$');
                bldr = new StringBuilder();
                for (int idx = 0; idx < contextMsg.Length; idx++)
                {
                    bldr.AppendLine(contextMsg[idx]);
                }
                MessageBox.Show(this, bldr.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void frm_eFormClosed()
        {
            this.Canceled = false;
            this.Close();
        }

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucModifyCompConnectionToDB1 = new ucModifyCompConnectionToDB();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdModifyConnection = new DevExpress.XtraEditors.SimpleButton();
            this.hpModifyConnection = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdModifyConnection);
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Location = new System.Drawing.Point(0, 212);
            this.grpButtons.Size = new System.Drawing.Size(476, 46);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdModifyConnection, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(1045, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucModifyCompConnectionToDB1);
            this.pnlFormFill.Size = new System.Drawing.Size(476, 212);
            // 
            // ucModifyCompConnectionToDB1
            // 
            this.ucModifyCompConnectionToDB1.Component = null;
            this.ucModifyCompConnectionToDB1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucModifyCompConnectionToDB1.Location = new System.Drawing.Point(2, 2);
            this.ucModifyCompConnectionToDB1.Name = "ucModifyCompConnectionToDB1";
            this.ucModifyCompConnectionToDB1.Size = new System.Drawing.Size(472, 208);
            this.ucModifyCompConnectionToDB1.TabIndex = 0;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(389, 14);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdModifyConnection
            // 
            this.cmdModifyConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdModifyConnection.Location = new System.Drawing.Point(308, 14);
            this.cmdModifyConnection.Name = "cmdModifyConnection";
            this.cmdModifyConnection.Size = new System.Drawing.Size(75, 23);
            this.cmdModifyConnection.TabIndex = 2;
            this.cmdModifyConnection.Text = "Modify";
            this.cmdModifyConnection.Click += new System.EventHandler(this.cmdModifyConnection_Click);
            // 
            // frmModifyCompConnectionToDB
            // 
            this.AcceptButton = this.cmdModifyConnection;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(476, 258);
            this.Name = "frmModifyCompConnectionToDB";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Modify component connection to database";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
