#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraLayout;

#endregion

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class frmAddServerWithURL : frmModalFormBase
    {
        //Control overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        private IContainer components;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.ucAddServerWithURL1 = new ucAddServerWithURL();
            this.cmdClose = new SimpleButton();
            this.cmdAdd = new SimpleButton();
            this.hpAddServer = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdAdd);
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpButtons.Location = new System.Drawing.Point(0, 62);
            this.grpButtons.Size = new System.Drawing.Size(377, 48);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdAdd, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(389, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucAddServerWithURL1);
            this.pnlFormFill.Size = new System.Drawing.Size(377, 62);
            // 
            // ucAddServerWithURL1
            // 
            this.ucAddServerWithURL1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucAddServerWithURL1.Location = new System.Drawing.Point(2, 2);
            this.ucAddServerWithURL1.Margin = new System.Windows.Forms.Padding(4);
            this.ucAddServerWithURL1.Name = "ucAddServerWithURL1";
            this.ucAddServerWithURL1.Size = new System.Drawing.Size(373, 58);
            this.ucAddServerWithURL1.TabIndex = 0;
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(290, 14);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 1;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // cmdAdd
            // 
            this.cmdAdd.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.cmdAdd.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAdd.Appearance.Options.UseFont = true;
            this.cmdAdd.Location = new System.Drawing.Point(209, 14);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(75, 23);
            this.cmdAdd.TabIndex = 2;
            this.cmdAdd.Text = "Add";
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // frmAddServerWithURL
            // 
            this.AcceptButton = this.cmdAdd;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(377, 110);
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmAddServerWithURL";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Server";
            this.KeyUp += new KeyEventHandler(frmAddServerWithURL_KeyUp);
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        private ucAddServerWithURL ucAddServerWithURL1;
        private SimpleButton cmdClose;
        private SimpleButton cmdAdd;
        private HelpProvider hpAddServer;
    } 
} 
