using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class frmMultiProgressJobs
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.cmdRemoveJobs = new DevExpress.XtraEditors.SimpleButton();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.ucMultiProgressJobs1 = new FENROBEX.Client.Winform.UIElements.Main.ucMultiProgressJobs();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdRemoveJobs);
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Location = new System.Drawing.Point(0, 323);
            this.grpButtons.Size = new System.Drawing.Size(597, 52);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdRemoveJobs, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(3894, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucMultiProgressJobs1);
            this.pnlFormFill.Size = new System.Drawing.Size(597, 323);
            // 
            // cmdRemoveJobs
            // 
            this.cmdRemoveJobs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdRemoveJobs.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRemoveJobs.Appearance.Options.UseFont = true;
            this.cmdRemoveJobs.Location = new System.Drawing.Point(378, 17);
            this.cmdRemoveJobs.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdRemoveJobs.Name = "cmdRemoveJobs";
            this.cmdRemoveJobs.Size = new System.Drawing.Size(126, 23);
            this.cmdRemoveJobs.TabIndex = 7;
            this.cmdRemoveJobs.Text = "Remove jobs";
            this.cmdRemoveJobs.TextChanged += new System.EventHandler(this.cmdRemoveNode_TextChanged);
            this.cmdRemoveJobs.Click += new System.EventHandler(this.cmdRemoveJobs_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(510, 17);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // ucMultiProgressJobs1
            // 
            this.ucMultiProgressJobs1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucMultiProgressJobs1.GridCaption = "Check the tasks you wish to delete.";
            this.ucMultiProgressJobs1.HideTitle = true;
            this.ucMultiProgressJobs1.Location = new System.Drawing.Point(2, 2);
            this.ucMultiProgressJobs1.Name = "ucMultiProgressJobs1";
            this.ucMultiProgressJobs1.ShowGroupPanelText = true;
            this.ucMultiProgressJobs1.Size = new System.Drawing.Size(593, 319);
            this.ucMultiProgressJobs1.TabIndex = 1;
            this.ucMultiProgressJobs1.Title = "Progress";
            // 
            // frmMultiProgressJobs
            // 
            this.AcceptButton = this.cmdRemoveJobs;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(597, 375);
            this.Name = "frmMultiProgressJobs";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Remove Multiple Tasks";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private FENROBEX.Client.Winform.UIElements.Main.ucMultiProgressJobs ucMultiProgressJobs1;
        private DevExpress.XtraEditors.SimpleButton cmdRemoveJobs;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
    }
}
