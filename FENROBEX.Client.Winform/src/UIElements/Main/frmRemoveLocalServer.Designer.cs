using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;


namespace FENROBEX.Client.Winform.UIElements.Main
{
    public class frmRemoveLocalServer : FENROBEX.Client.Winform.frmModalFormBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public frmRemoveLocalServer()
        {
            InitializeComponent();
            ucRemoveLocalServer1.eProgressComplete += new ucBase.NotifyProgressComplete__delegate(ucRemoveLocalServer1_eProgressComplete);
            this.HelpButtonClicked += new CancelEventHandler(frmRemoveLocalServer_HelpButtonClicked);
        }

        protected override void OnLoad(EventArgs e)
        {
            hpRemoveServer.HelpNamespace = Globals.HelpNamespace;
            hpRemoveServer.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpRemoveServer.SetHelpKeyword(this, "Remove Server");
            base.OnLoad(e);
        }

        protected override void OnUILoadLanguage()
        {
            this.Text = LanguagePack.Instance.Translate("Server_RemoveServer_Title");
            cmdCancel.Text = LanguagePack.Instance.Translate("Server_RemoveServer_Cmd_Cancel");
            cmdRemoveServer.Text = LanguagePack.Instance.Translate("Server_RemoveServer_Cmd_RemoveServer");
            ucRemoveLocalServer1.LoadLanguage();
        }

        public void LoadData(SolsaVelServerRecord ComponentDesc)
        {
            ucRemoveLocalServer1.LoadData(ComponentDesc);
        }

        private void frmRemoveLocalServer_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help.ShowHelp(this, hpRemoveServer.HelpNamespace, hpRemoveServer.GetHelpNavigator(this), "Remove Server");
        }

        private void ucRemoveLocalServer1_eProgressComplete(object Result, bool IsCancelled, Exception Error, string Message)
        {
            RemoveServerFinished((bool)Result);
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Canceled = true;
            this.Close();
        }

        private void cmdRemoveServer_Click(object sender, EventArgs e)
        {
            cmdRemoveServer.Enabled = false;
            cmdCancel.Enabled = false;
            ucRemoveLocalServer1.RemoveServer();
        }

        private void RemoveServerFinished(bool Result)
        {
            if (Result)
            {
                Canceled = false;
                this.Close();
                return;
            }

            cmdRemoveServer.Enabled = true;
            cmdCancel.Enabled = true;
        }

        private void cmdRemoveServer_TextChanged(object sender, EventArgs e)
        {
            DevExpress.XtraEditors.SimpleButton button = (DevExpress.XtraEditors.SimpleButton)sender;
            Globals.ResizeAndMoveButtonControl(button, cmdCancel);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdRemoveServer = new DevExpress.XtraEditors.SimpleButton();
            this.ucRemoveLocalServer1 = new FENROBEX.Client.Winform.UIElements.Main.ucRemoveLocalServer();
            this.hpRemoveServer = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdRemoveServer);
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Location = new System.Drawing.Point(0, 289);
            this.grpButtons.Size = new System.Drawing.Size(480, 50);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdRemoveServer, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(1269, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucRemoveLocalServer1);
            this.pnlFormFill.Size = new System.Drawing.Size(480, 289);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(393, 15);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdRemoveServer
            // 
            this.cmdRemoveServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRemoveServer.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRemoveServer.Appearance.Options.UseFont = true;
            this.cmdRemoveServer.Location = new System.Drawing.Point(292, 15);
            this.cmdRemoveServer.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdRemoveServer.Name = "cmdRemoveServer";
            this.cmdRemoveServer.Size = new System.Drawing.Size(95, 23);
            this.cmdRemoveServer.TabIndex = 5;
            this.cmdRemoveServer.Text = "Remove server";
            this.cmdRemoveServer.TextChanged += new System.EventHandler(this.cmdRemoveServer_TextChanged);
            this.cmdRemoveServer.Click += new System.EventHandler(this.cmdRemoveServer_Click);
            // 
            // ucRemoveLocalServer1
            // 
            this.ucRemoveLocalServer1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucRemoveLocalServer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucRemoveLocalServer1.IsErrorOccurred = false;
            this.ucRemoveLocalServer1.Location = new System.Drawing.Point(2, 2);
            this.ucRemoveLocalServer1.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.ucRemoveLocalServer1.Name = "ucRemoveLocalServer1";
            this.ucRemoveLocalServer1.Size = new System.Drawing.Size(476, 285);
            this.ucRemoveLocalServer1.TabIndex = 0;
            // 
            // frmRemoveLocalServer
            // 
            this.AcceptButton = this.cmdRemoveServer;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(480, 339);
            this.HelpButton = true;
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmRemoveLocalServer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Remove Server";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ucRemoveLocalServer ucRemoveLocalServer1;
        private DevExpress.XtraEditors.SimpleButton cmdRemoveServer;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private HelpProvider hpRemoveServer;
    }
}
