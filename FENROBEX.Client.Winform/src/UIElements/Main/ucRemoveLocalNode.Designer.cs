namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucRemoveLocalNode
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
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.txtNodeToRemoveTitle = new DevExpress.XtraEditors.LabelControl();
            this.lblPhysicalName = new DevExpress.XtraEditors.LabelControl();
            this.lblVirtualName = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseServerName = new DevExpress.XtraEditors.LabelControl();
            this.lblDatabaseName = new DevExpress.XtraEditors.LabelControl();
            this.txtPhysicalName = new DevExpress.XtraEditors.LabelControl();
            this.txtVirtualName = new DevExpress.XtraEditors.LabelControl();
            this.txtDatabaseServerName = new DevExpress.XtraEditors.LabelControl();
            this.txtDatabaseName = new DevExpress.XtraEditors.LabelControl();
            this.chkRemoveDatabase = new DevExpress.XtraEditors.CheckEdit();
            this.chkDeleteBaseDirectory = new DevExpress.XtraEditors.CheckEdit();
            this.lblRemoveDatabaseDesc = new DevExpress.XtraEditors.LabelControl();
            this.lblDeleteBaseDirectoryDesc = new DevExpress.XtraEditors.LabelControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRemoveDatabase.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeleteBaseDirectory.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Location = new System.Drawing.Point(3, 229);
            this.grpButtons.LookAndFeel.SkinName = "Blue";
            this.grpButtons.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.grpButtons.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtons.Size = new System.Drawing.Size(403, 5);
            this.grpButtons.Visible = false;
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(10, 10);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(352, 13);
            this.lblDescription.TabIndex = 30;
            this.lblDescription.Text = "Pressing the \"Remove Node\" button, will remove the node from the server.";
            // 
            // txtNodeToRemoveTitle
            // 
            this.txtNodeToRemoveTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNodeToRemoveTitle.Appearance.Options.UseFont = true;
            this.txtNodeToRemoveTitle.Location = new System.Drawing.Point(10, 29);
            this.txtNodeToRemoveTitle.Name = "txtNodeToRemoveTitle";
            this.txtNodeToRemoveTitle.Size = new System.Drawing.Size(90, 13);
            this.txtNodeToRemoveTitle.TabIndex = 31;
            this.txtNodeToRemoveTitle.Text = "Node to remove";
            // 
            // lblPhysicalName
            // 
            this.lblPhysicalName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPhysicalName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPhysicalName.Appearance.Options.UseFont = true;
            this.lblPhysicalName.Location = new System.Drawing.Point(3, 3);
            this.lblPhysicalName.Name = "lblPhysicalName";
            this.lblPhysicalName.Size = new System.Drawing.Size(14, 13);
            this.lblPhysicalName.TabIndex = 32;
            this.lblPhysicalName.Text = "ID:";
            // 
            // lblVirtualName
            // 
            this.lblVirtualName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblVirtualName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVirtualName.Appearance.Options.UseFont = true;
            this.lblVirtualName.Location = new System.Drawing.Point(3, 22);
            this.lblVirtualName.Name = "lblVirtualName";
            this.lblVirtualName.Size = new System.Drawing.Size(31, 13);
            this.lblVirtualName.TabIndex = 33;
            this.lblVirtualName.Text = "Name:";
            // 
            // lblDatabaseServerName
            // 
            this.lblDatabaseServerName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDatabaseServerName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseServerName.Appearance.Options.UseFont = true;
            this.lblDatabaseServerName.Location = new System.Drawing.Point(3, 41);
            this.lblDatabaseServerName.Name = "lblDatabaseServerName";
            this.lblDatabaseServerName.Size = new System.Drawing.Size(110, 13);
            this.lblDatabaseServerName.TabIndex = 34;
            this.lblDatabaseServerName.Text = "Database server name:";
            // 
            // lblDatabaseName
            // 
            this.lblDatabaseName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDatabaseName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatabaseName.Appearance.Options.UseFont = true;
            this.lblDatabaseName.Location = new System.Drawing.Point(3, 60);
            this.lblDatabaseName.Name = "lblDatabaseName";
            this.lblDatabaseName.Size = new System.Drawing.Size(78, 13);
            this.lblDatabaseName.TabIndex = 35;
            this.lblDatabaseName.Text = "Database name:";
            // 
            // txtPhysicalName
            // 
            this.txtPhysicalName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtPhysicalName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPhysicalName.Appearance.Options.UseFont = true;
            this.txtPhysicalName.Location = new System.Drawing.Point(119, 3);
            this.txtPhysicalName.Name = "txtPhysicalName";
            this.txtPhysicalName.Size = new System.Drawing.Size(9, 13);
            this.txtPhysicalName.TabIndex = 36;
            this.txtPhysicalName.Text = "...";
            // 
            // txtVirtualName
            // 
            this.txtVirtualName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtVirtualName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVirtualName.Appearance.Options.UseFont = true;
            this.txtVirtualName.Location = new System.Drawing.Point(119, 22);
            this.txtVirtualName.Name = "txtVirtualName";
            this.txtVirtualName.Size = new System.Drawing.Size(9, 13);
            this.txtVirtualName.TabIndex = 37;
            this.txtVirtualName.Text = "...";
            // 
            // txtDatabaseServerName
            // 
            this.txtDatabaseServerName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtDatabaseServerName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseServerName.Appearance.Options.UseFont = true;
            this.txtDatabaseServerName.Location = new System.Drawing.Point(119, 41);
            this.txtDatabaseServerName.Name = "txtDatabaseServerName";
            this.txtDatabaseServerName.Size = new System.Drawing.Size(9, 13);
            this.txtDatabaseServerName.TabIndex = 38;
            this.txtDatabaseServerName.Text = "...";
            // 
            // txtDatabaseName
            // 
            this.txtDatabaseName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtDatabaseName.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDatabaseName.Appearance.Options.UseFont = true;
            this.txtDatabaseName.Location = new System.Drawing.Point(119, 60);
            this.txtDatabaseName.Name = "txtDatabaseName";
            this.txtDatabaseName.Size = new System.Drawing.Size(9, 13);
            this.txtDatabaseName.TabIndex = 39;
            this.txtDatabaseName.Text = "...";
            // 
            // chkRemoveDatabase
            // 
            this.chkRemoveDatabase.EditValue = true;
            this.chkRemoveDatabase.Location = new System.Drawing.Point(8, 131);
            this.chkRemoveDatabase.Name = "chkRemoveDatabase";
            this.chkRemoveDatabase.Properties.Caption = "Remove database";
            this.chkRemoveDatabase.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkRemoveDatabase.Size = new System.Drawing.Size(194, 19);
            this.chkRemoveDatabase.TabIndex = 1;
            // 
            // chkDeleteBaseDirectory
            // 
            this.chkDeleteBaseDirectory.EditValue = true;
            this.chkDeleteBaseDirectory.Location = new System.Drawing.Point(8, 185);
            this.chkDeleteBaseDirectory.Name = "chkDeleteBaseDirectory";
            this.chkDeleteBaseDirectory.Properties.Caption = "Delete database directory";
            this.chkDeleteBaseDirectory.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.chkDeleteBaseDirectory.Size = new System.Drawing.Size(194, 19);
            this.chkDeleteBaseDirectory.TabIndex = 2;
            // 
            // lblRemoveDatabaseDesc
            // 
            this.lblRemoveDatabaseDesc.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRemoveDatabaseDesc.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblRemoveDatabaseDesc.Appearance.Options.UseFont = true;
            this.lblRemoveDatabaseDesc.Appearance.Options.UseForeColor = true;
            this.lblRemoveDatabaseDesc.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblRemoveDatabaseDesc.Location = new System.Drawing.Point(10, 155);
            this.lblRemoveDatabaseDesc.Name = "lblRemoveDatabaseDesc";
            this.lblRemoveDatabaseDesc.Size = new System.Drawing.Size(381, 13);
            this.lblRemoveDatabaseDesc.TabIndex = 42;
            this.lblRemoveDatabaseDesc.Text = "Uncheck this checkbox to leave the database as is.";
            // 
            // lblDeleteBaseDirectoryDesc
            // 
            this.lblDeleteBaseDirectoryDesc.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDeleteBaseDirectoryDesc.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblDeleteBaseDirectoryDesc.Appearance.Options.UseFont = true;
            this.lblDeleteBaseDirectoryDesc.Appearance.Options.UseForeColor = true;
            this.lblDeleteBaseDirectoryDesc.Location = new System.Drawing.Point(10, 210);
            this.lblDeleteBaseDirectoryDesc.Name = "lblDeleteBaseDirectoryDesc";
            this.lblDeleteBaseDirectoryDesc.Size = new System.Drawing.Size(272, 13);
            this.lblDeleteBaseDirectoryDesc.TabIndex = 43;
            this.lblDeleteBaseDirectoryDesc.Text = "Uncheck this checkbox to leave the node local files as is.";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblPhysicalName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblVirtualName, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblDatabaseServerName, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblDatabaseName, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.txtPhysicalName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtDatabaseName, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.txtVirtualName, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtDatabaseServerName, 1, 2);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(10, 48);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(381, 77);
            this.tableLayoutPanel1.TabIndex = 44;
            // 
            // ucRemoveLocalNode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.lblDeleteBaseDirectoryDesc);
            this.Controls.Add(this.lblRemoveDatabaseDesc);
            this.Controls.Add(this.chkDeleteBaseDirectory);
            this.Controls.Add(this.chkRemoveDatabase);
            this.Controls.Add(this.txtNodeToRemoveTitle);
            this.Controls.Add(this.lblDescription);
            this.Name = "ucRemoveLocalNode";
            this.Size = new System.Drawing.Size(403, 234);
            this.Controls.SetChildIndex(this.grpButtons, 0);
            this.Controls.SetChildIndex(this.lblDescription, 0);
            this.Controls.SetChildIndex(this.txtNodeToRemoveTitle, 0);
            this.Controls.SetChildIndex(this.chkRemoveDatabase, 0);
            this.Controls.SetChildIndex(this.chkDeleteBaseDirectory, 0);
            this.Controls.SetChildIndex(this.lblRemoveDatabaseDesc, 0);
            this.Controls.SetChildIndex(this.lblDeleteBaseDirectoryDesc, 0);
            this.Controls.SetChildIndex(this.tableLayoutPanel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRemoveDatabase.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkDeleteBaseDirectory.Properties)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.LabelControl txtNodeToRemoveTitle;
        private DevExpress.XtraEditors.LabelControl lblPhysicalName;
        private DevExpress.XtraEditors.LabelControl lblVirtualName;
        private DevExpress.XtraEditors.LabelControl lblDatabaseServerName;
        private DevExpress.XtraEditors.LabelControl lblDatabaseName;
        private DevExpress.XtraEditors.LabelControl txtPhysicalName;
        private DevExpress.XtraEditors.LabelControl txtVirtualName;
        private DevExpress.XtraEditors.LabelControl txtDatabaseServerName;
        private DevExpress.XtraEditors.LabelControl txtDatabaseName;
        private DevExpress.XtraEditors.CheckEdit chkRemoveDatabase;
        private DevExpress.XtraEditors.CheckEdit chkDeleteBaseDirectory;
        private DevExpress.XtraEditors.LabelControl lblRemoveDatabaseDesc;
        private DevExpress.XtraEditors.LabelControl lblDeleteBaseDirectoryDesc;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

    }
}
