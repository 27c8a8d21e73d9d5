namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard
{
    partial class ucComponentCreationProgress
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.progressBarServer = new DevExpress.XtraEditors.ProgressBarControl();
            this.lblServerProgress = new DevExpress.XtraEditors.LabelControl();
            this.lblSiteProgress = new DevExpress.XtraEditors.LabelControl();
            this.progressBarSite = new DevExpress.XtraEditors.ProgressBarControl();
            this.lblNodeProgress = new DevExpress.XtraEditors.LabelControl();
            this.progressBarNode = new DevExpress.XtraEditors.ProgressBarControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.peResultServer = new DevExpress.XtraEditors.PictureEdit();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.peResultSite = new DevExpress.XtraEditors.PictureEdit();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.peResultNode = new DevExpress.XtraEditors.PictureEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarServer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarSite.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarNode.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peResultServer.Properties)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peResultSite.Properties)).BeginInit();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peResultNode.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.tableLayoutPanel3);
            this.pnlFill.Controls.Add(this.tableLayoutPanel2);
            this.pnlFill.Controls.Add(this.tableLayoutPanel1);
            this.pnlFill.Controls.Add(this.progressBarNode);
            this.pnlFill.Controls.Add(this.progressBarSite);
            this.pnlFill.Controls.Add(this.progressBarServer);
            this.pnlFill.Controls.Add(this.lblTitle);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            // 
            // bgWorker
            // 
            this.bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);
            this.bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorker_RunWorkerCompleted);
            this.bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgWorker_ProgressChanged);
            // 
            // lblTitle
            // 
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTitle.Appearance.Options.UseFont = true;
            this.lblTitle.Location = new System.Drawing.Point(40, 30);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(146, 16);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "Operations in progress... ";
            // 
            // progressBarServer
            // 
            this.progressBarServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarServer.Location = new System.Drawing.Point(40, 84);
            this.progressBarServer.Name = "progressBarServer";
            this.progressBarServer.Size = new System.Drawing.Size(417, 18);
            this.progressBarServer.TabIndex = 4;
            // 
            // lblServerProgress
            // 
            this.lblServerProgress.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblServerProgress.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblServerProgress.Appearance.Options.UseFont = true;
            this.lblServerProgress.Location = new System.Drawing.Point(3, 6);
            this.lblServerProgress.Name = "lblServerProgress";
            this.lblServerProgress.Size = new System.Drawing.Size(83, 13);
            this.lblServerProgress.TabIndex = 5;
            this.lblServerProgress.Text = "Server progress...";
            // 
            // lblSiteProgress
            // 
            this.lblSiteProgress.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblSiteProgress.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblSiteProgress.Appearance.Options.UseFont = true;
            this.lblSiteProgress.Location = new System.Drawing.Point(3, 7);
            this.lblSiteProgress.Name = "lblSiteProgress";
            this.lblSiteProgress.Size = new System.Drawing.Size(70, 13);
            this.lblSiteProgress.TabIndex = 7;
            this.lblSiteProgress.Text = "Site progress...";
            // 
            // progressBarSite
            // 
            this.progressBarSite.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarSite.Location = new System.Drawing.Point(40, 142);
            this.progressBarSite.Name = "progressBarSite";
            this.progressBarSite.Size = new System.Drawing.Size(417, 18);
            this.progressBarSite.TabIndex = 6;
            // 
            // lblNodeProgress
            // 
            this.lblNodeProgress.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblNodeProgress.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblNodeProgress.Appearance.Options.UseFont = true;
            this.lblNodeProgress.Location = new System.Drawing.Point(3, 6);
            this.lblNodeProgress.Name = "lblNodeProgress";
            this.lblNodeProgress.Size = new System.Drawing.Size(78, 13);
            this.lblNodeProgress.TabIndex = 9;
            this.lblNodeProgress.Text = "Node progress...";
            // 
            // progressBarNode
            // 
            this.progressBarNode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarNode.Location = new System.Drawing.Point(40, 198);
            this.progressBarNode.Name = "progressBarNode";
            this.progressBarNode.Size = new System.Drawing.Size(417, 18);
            this.progressBarNode.TabIndex = 8;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblServerProgress, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.peResultServer, 1, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(40, 52);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(417, 26);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // peResultServer
            // 
            this.peResultServer.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.peResultServer.EditValue = global::FENROBEX.Client.Winform.Properties.Resources.server_16x16;
            this.peResultServer.Location = new System.Drawing.Point(92, 3);
            this.peResultServer.Name = "peResultServer";
            this.peResultServer.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.peResultServer.Properties.Appearance.Options.UseBackColor = true;
            this.peResultServer.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peResultServer.Size = new System.Drawing.Size(22, 20);
            this.peResultServer.TabIndex = 6;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.peResultSite, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.lblSiteProgress, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(40, 108);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(417, 28);
            this.tableLayoutPanel2.TabIndex = 11;
            // 
            // peResultSite
            // 
            this.peResultSite.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.peResultSite.EditValue = global::FENROBEX.Client.Winform.Properties.Resources.Site_16x16;
            this.peResultSite.Location = new System.Drawing.Point(79, 4);
            this.peResultSite.Name = "peResultSite";
            this.peResultSite.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.peResultSite.Properties.Appearance.Options.UseBackColor = true;
            this.peResultSite.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peResultSite.Size = new System.Drawing.Size(22, 20);
            this.peResultSite.TabIndex = 8;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.peResultNode, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.lblNodeProgress, 0, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(40, 166);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(417, 26);
            this.tableLayoutPanel3.TabIndex = 12;
            // 
            // peResultNode
            // 
            this.peResultNode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.peResultNode.EditValue = global::FENROBEX.Client.Winform.Properties.Resources.G4k_16x16;
            this.peResultNode.Location = new System.Drawing.Point(87, 3);
            this.peResultNode.Name = "peResultNode";
            this.peResultNode.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.peResultNode.Properties.Appearance.Options.UseBackColor = true;
            this.peResultNode.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.peResultNode.Size = new System.Drawing.Size(22, 20);
            this.peResultNode.TabIndex = 10;
            // 
            // ucComponentCreationProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ucComponentCreationProgress";
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarServer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarSite.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarNode.Properties)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peResultServer.Properties)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peResultSite.Properties)).EndInit();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.peResultNode.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblTitle;
        private DevExpress.XtraEditors.ProgressBarControl progressBarServer;
        private DevExpress.XtraEditors.LabelControl lblServerProgress;
        private DevExpress.XtraEditors.LabelControl lblNodeProgress;
        private DevExpress.XtraEditors.ProgressBarControl progressBarNode;
        private DevExpress.XtraEditors.LabelControl lblSiteProgress;
        private DevExpress.XtraEditors.ProgressBarControl progressBarSite;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevExpress.XtraEditors.PictureEdit peResultSite;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.PictureEdit peResultServer;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private DevExpress.XtraEditors.PictureEdit peResultNode;
    }
}
