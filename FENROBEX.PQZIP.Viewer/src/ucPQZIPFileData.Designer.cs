namespace FENROBEX.PQZIP.Viewer
{
    partial class ucPQZIPFileData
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
            this.components = new System.ComponentModel.Container();
            this.lblPQZIPFile = new DevExpress.XtraEditors.LabelControl();
            this.toolTipController2 = new DevExpress.Utils.ToolTipController(this.components);
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.lblFilter = new DevExpress.XtraEditors.LabelControl();
            this.leRecordType = new DevExpress.XtraEditors.LookUpEdit();
            this.btnGo = new DevExpress.XtraEditors.SimpleButton();
            this.txtJumpRecord = new DevExpress.XtraEditors.TextEdit();
            this.lblRecord = new DevExpress.XtraEditors.LabelControl();
            this.btnRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.chkExpandAll = new DevExpress.XtraEditors.CheckEdit();
            this.pqzipTreeList = new DevExpress.XtraTreeList.TreeList();
            this.contextMenuStripTreeList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.findDuplicatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.statusBar = new DevExpress.XtraBars.Bar();
            this.statusText = new DevExpress.XtraBars.BarStaticItem();
            this.progressBar = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.totalRecords = new DevExpress.XtraBars.BarStaticItem();
            this.totalErrors = new DevExpress.XtraBars.BarStaticItem();
            this.streamPercentRead = new DevExpress.XtraBars.BarStaticItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.bgWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.leRecordType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtJumpRecord.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExpandAll.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pqzipTreeList)).BeginInit();
            this.contextMenuStripTreeList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPQZIPFile
            // 
            this.lblPQZIPFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPQZIPFile.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPQZIPFile.Appearance.Options.UseFont = true;
            this.lblPQZIPFile.AutoEllipsis = true;
            this.lblPQZIPFile.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblPQZIPFile.Location = new System.Drawing.Point(3, 5);
            this.lblPQZIPFile.LookAndFeel.SkinName = "Blue";
            this.lblPQZIPFile.LookAndFeel.UseDefaultLookAndFeel = false;
            this.lblPQZIPFile.Name = "lblPQZIPFile";
            this.lblPQZIPFile.Size = new System.Drawing.Size(546, 15);
            this.lblPQZIPFile.TabIndex = 17;
            this.lblPQZIPFile.Text = "File:";
            this.lblPQZIPFile.ToolTipController = this.toolTipController2;
            // 
            // toolTipController2
            // 
            this.toolTipController2.AutoPopDelay = 10000;
            this.toolTipController2.InitialDelay = 50;
            this.toolTipController2.ReshowDelay = 50;
            this.toolTipController2.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController2_GetActiveObjectInfo);
            // 
            // toolTipController1
            // 
            this.toolTipController1.AutoPopDelay = 10000;
            this.toolTipController1.InitialDelay = 50;
            this.toolTipController1.ReshowDelay = 50;
            this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);
            // 
            // lblFilter
            // 
            this.lblFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblFilter.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFilter.Appearance.Options.UseFont = true;
            this.lblFilter.Location = new System.Drawing.Point(312, 439);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(25, 13);
            this.lblFilter.TabIndex = 16;
            this.lblFilter.Text = "Filter:";
            // 
            // leRecordType
            // 
            this.leRecordType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.leRecordType.EditValue = "";
            this.leRecordType.Location = new System.Drawing.Point(343, 436);
            this.leRecordType.Name = "leRecordType";
            this.leRecordType.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.leRecordType.Properties.Appearance.Options.UseFont = true;
            this.leRecordType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.leRecordType.Properties.LookAndFeel.SkinName = "Blue";
            this.leRecordType.Properties.NullText = "";
            this.leRecordType.Properties.ShowFooter = false;
            this.leRecordType.Properties.ShowHeader = false;
            this.leRecordType.Properties.ShowLines = false;
            this.leRecordType.Size = new System.Drawing.Size(100, 19);
            this.leRecordType.TabIndex = 15;
            this.leRecordType.EditValueChanged += new System.EventHandler(this.leRecordType_EditValueChanged);
            // 
            // btnGo
            // 
            this.btnGo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnGo.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGo.Appearance.Options.UseFont = true;
            this.btnGo.Location = new System.Drawing.Point(268, 435);
            this.btnGo.LookAndFeel.SkinName = "Blue";
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(30, 23);
            this.btnGo.TabIndex = 14;
            this.btnGo.Text = "GO";
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            // 
            // txtJumpRecord
            // 
            this.txtJumpRecord.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtJumpRecord.Location = new System.Drawing.Point(214, 436);
            this.txtJumpRecord.Name = "txtJumpRecord";
            this.txtJumpRecord.Properties.LookAndFeel.SkinName = "Blue";
            this.txtJumpRecord.Properties.Mask.EditMask = "n0";
            this.txtJumpRecord.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.txtJumpRecord.Size = new System.Drawing.Size(48, 20);
            this.txtJumpRecord.TabIndex = 13;
            // 
            // lblRecord
            // 
            this.lblRecord.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblRecord.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRecord.Appearance.Options.UseFont = true;
            this.lblRecord.Location = new System.Drawing.Point(108, 439);
            this.lblRecord.Name = "lblRecord";
            this.lblRecord.Size = new System.Drawing.Size(100, 13);
            this.lblRecord.TabIndex = 12;
            this.lblRecord.Text = "Go to record number:";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRefresh.Appearance.Options.UseFont = true;
            this.btnRefresh.Location = new System.Drawing.Point(473, 435);
            this.btnRefresh.LookAndFeel.SkinName = "Blue";
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 11;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // chkExpandAll
            // 
            this.chkExpandAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkExpandAll.EditValue = true;
            this.chkExpandAll.Enabled = false;
            this.chkExpandAll.Location = new System.Drawing.Point(4, 436);
            this.chkExpandAll.Name = "chkExpandAll";
            this.chkExpandAll.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkExpandAll.Properties.Appearance.Options.UseFont = true;
            this.chkExpandAll.Properties.Caption = "Expand All";
            this.chkExpandAll.Properties.LookAndFeel.SkinName = "Blue";
            this.chkExpandAll.Size = new System.Drawing.Size(75, 18);
            this.chkExpandAll.TabIndex = 10;
            this.chkExpandAll.CheckStateChanged += new System.EventHandler(this.chkExpandAll_CheckStateChanged);
            // 
            // pqzipTreeList
            // 
            this.pqzipTreeList.AllowDrop = true;
            this.pqzipTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pqzipTreeList.Appearance.Empty.BackColor = System.Drawing.Color.Transparent;
            this.pqzipTreeList.Appearance.Empty.Options.UseBackColor = true;
            this.pqzipTreeList.BackgroundImage = global::FENROBEX.PQZIP.Viewer.Properties.Resources.DragAndDropWithTransparecy;
            this.pqzipTreeList.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pqzipTreeList.Location = new System.Drawing.Point(0, 25);
            this.pqzipTreeList.LookAndFeel.SkinName = "Blue";
            this.pqzipTreeList.Name = "pqzipTreeList";
            this.pqzipTreeList.Size = new System.Drawing.Size(552, 406);
            this.pqzipTreeList.TabIndex = 9;
            this.pqzipTreeList.ToolTipController = this.toolTipController1;
            this.pqzipTreeList.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(this.pqzipTreeList_NodeCellStyle);
            this.pqzipTreeList.CalcNodeDragImageIndex += new DevExpress.XtraTreeList.CalcNodeDragImageIndexEventHandler(this.pqzipTreeList_CalcNodeDragImageIndex);
            this.pqzipTreeList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pqzipTreeList_MouseDown);
            this.pqzipTreeList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pqzipTreeList_MouseDoubleClick);
            this.pqzipTreeList.DragOver += new System.Windows.Forms.DragEventHandler(this.pqzipTreeList_DragOver);
            this.pqzipTreeList.DragDrop += new System.Windows.Forms.DragEventHandler(this.pqzipTreeList_DragDrop);
            // 
            // contextMenuStripTreeList
            // 
            this.contextMenuStripTreeList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findDuplicatesToolStripMenuItem});
            this.contextMenuStripTreeList.Name = "contextMenuStripTreeList";
            this.contextMenuStripTreeList.Size = new System.Drawing.Size(155, 26);
            // 
            // findDuplicatesToolStripMenuItem
            // 
            this.findDuplicatesToolStripMenuItem.Name = "findDuplicatesToolStripMenuItem";
            this.findDuplicatesToolStripMenuItem.Size = new System.Drawing.Size(154, 22);
            this.findDuplicatesToolStripMenuItem.Text = "Find duplicates";
            this.findDuplicatesToolStripMenuItem.Click += new System.EventHandler(this.findDuplicatesToolStripMenuItem_Click);
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.statusBar});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.statusText,
            this.progressBar,
            this.totalRecords,
            this.totalErrors,
            this.streamPercentRead});
            this.barManager1.MaxItemId = 6;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemProgressBar1});
            this.barManager1.StatusBar = this.statusBar;
            // 
            // statusBar
            // 
            this.statusBar.BarName = "Status bar";
            this.statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.statusBar.DockCol = 0;
            this.statusBar.DockRow = 0;
            this.statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.statusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.statusText),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, this.progressBar, "", false, true, true, 193),
            new DevExpress.XtraBars.LinkPersistInfo(this.totalRecords, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.totalErrors, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.streamPercentRead, true)});
            this.statusBar.OptionsBar.AllowQuickCustomization = false;
            this.statusBar.OptionsBar.DrawDragBorder = false;
            this.statusBar.OptionsBar.UseWholeRow = true;
            this.statusBar.Text = "Status bar";
            // 
            // statusText
            // 
            this.statusText.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.statusText.Caption = "Status Text";
            this.statusText.Id = 0;
            this.statusText.Name = "statusText";
            this.statusText.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // progressBar
            // 
            this.progressBar.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.progressBar.Caption = "progressBar";
            this.progressBar.Edit = this.repositoryItemProgressBar1;
            this.progressBar.Id = 1;
            this.progressBar.Name = "progressBar";
            // 
            // repositoryItemProgressBar1
            // 
            this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
            // 
            // totalRecords
            // 
            this.totalRecords.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.totalRecords.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.totalRecords.Caption = "Total Records";
            this.totalRecords.Id = 2;
            this.totalRecords.Name = "totalRecords";
            this.totalRecords.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // totalErrors
            // 
            this.totalErrors.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.totalErrors.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.totalErrors.Caption = "Total Errors";
            this.totalErrors.Id = 4;
            this.totalErrors.Name = "totalErrors";
            this.totalErrors.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // streamPercentRead
            // 
            this.streamPercentRead.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.streamPercentRead.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.streamPercentRead.Caption = "# Read";
            this.streamPercentRead.Id = 5;
            this.streamPercentRead.Name = "streamPercentRead";
            this.streamPercentRead.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.PropertiesBar.AllowLinkLighting = false;
            this.barDockControlTop.Size = new System.Drawing.Size(552, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 461);
            this.barDockControlBottom.PropertiesBar.AllowLinkLighting = false;
            this.barDockControlBottom.Size = new System.Drawing.Size(552, 25);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.PropertiesBar.AllowLinkLighting = false;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 461);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(552, 0);
            this.barDockControlRight.PropertiesBar.AllowLinkLighting = false;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 461);
            // 
            // barAndDockingController1
            // 
            this.barAndDockingController1.LookAndFeel.SkinName = "Blue";
            this.barAndDockingController1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
            // 
            // bgWorker
            // 
            this.bgWorker.WorkerReportsProgress = true;
            this.bgWorker.WorkerSupportsCancellation = true;
            this.bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);
            this.bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorker_RunWorkerCompleted);
            this.bgWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgWorker_ProgressChanged);
            // 
            // ucPQZIPFileData
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblPQZIPFile);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.lblFilter);
            this.Controls.Add(this.btnGo);
            this.Controls.Add(this.txtJumpRecord);
            this.Controls.Add(this.lblRecord);
            this.Controls.Add(this.leRecordType);
            this.Controls.Add(this.chkExpandAll);
            this.Controls.Add(this.pqzipTreeList);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ucPQZIPFileData";
            this.Size = new System.Drawing.Size(552, 486);
            ((System.ComponentModel.ISupportInitialize)(this.leRecordType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtJumpRecord.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkExpandAll.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pqzipTreeList)).EndInit();
            this.contextMenuStripTreeList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblPQZIPFile;
        private DevExpress.XtraEditors.LabelControl lblFilter;
        private DevExpress.XtraEditors.LookUpEdit leRecordType;
        private DevExpress.XtraEditors.SimpleButton btnGo;
        private DevExpress.XtraEditors.TextEdit txtJumpRecord;
        private DevExpress.XtraEditors.LabelControl lblRecord;
        private DevExpress.XtraEditors.SimpleButton btnRefresh;
        private DevExpress.XtraEditors.CheckEdit chkExpandAll;
        private DevExpress.XtraTreeList.TreeList pqzipTreeList;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar statusBar;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
        private DevExpress.XtraBars.BarStaticItem statusText;
        private DevExpress.XtraBars.BarEditItem progressBar;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
        private DevExpress.XtraBars.BarStaticItem totalRecords;
        private DevExpress.XtraBars.BarStaticItem totalErrors;
        private DevExpress.XtraBars.BarStaticItem streamPercentRead;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTreeList;
        private System.Windows.Forms.ToolStripMenuItem findDuplicatesToolStripMenuItem;
        private DevExpress.Utils.ToolTipController toolTipController2;
        private System.ComponentModel.BackgroundWorker bgWorker;
    }
}
