namespace FENROBEX.Client.Winform.UIElements.Main
{
	partial class ucNotificationsViewer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		#region Component Designer generated code
		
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
		
		//'' <summary> 
		//'' Required method for Designer support - do not modify 
		//'' the contents of this method with the code editor.
		//'' </summary>
		private void InitializeComponent()
		{
			DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
			this.dockManager1 = new DevExpress.XtraBars.Docking.DockManager();
			this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController();
			this.dockPanelTop = new DevExpress.XtraBars.Docking.DockPanel();
			this.controlContainer1 = new DevExpress.XtraBars.Docking.ControlContainer();
			this.pnlTopFill = new DevExpress.XtraEditors.PanelControl();
			this.grpFilter = new DevExpress.XtraEditors.GroupControl();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.chkIncludeAttachments = new DevExpress.XtraEditors.CheckEdit();
			this.txtNumOfEntries = new DevExpress.XtraEditors.SpinEdit();
			this.chkEnableDates = new DevExpress.XtraEditors.CheckEdit();
			this.lblMaxNumOfEntries = new DevExpress.XtraEditors.LabelControl();
			this.lblStart = new DevExpress.XtraEditors.LabelControl();
			this.deStart = new DevExpress.XtraEditors.DateEdit();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip();
			this.lblEnd = new DevExpress.XtraEditors.LabelControl();
			this.deEnd = new DevExpress.XtraEditors.DateEdit();
			this.lblNotificationType = new DevExpress.XtraEditors.LabelControl();
			this.cboNotificationType = new DevExpress.XtraEditors.LookUpEdit();
			this.cmdApply = new DevExpress.XtraEditors.SimpleButton();
			this.lblIncludeAttachments = new DevExpress.XtraEditors.LabelControl();
			this.dockPanelRight = new DevExpress.XtraBars.Docking.DockPanel();
			this.controlContainer2 = new DevExpress.XtraBars.Docking.ControlContainer();
			this.pnlRightFill = new DevExpress.XtraEditors.PanelControl();
			this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
			this.grdAttachments = new DevExpress.XtraGrid.GridControl();
			this.gvAttachments = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.grdRecipients = new DevExpress.XtraGrid.GridControl();
			this.gvRecipients = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridView3 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.pnlRightTop = new DevExpress.XtraEditors.PanelControl();
			this.dockPanelLeft = new DevExpress.XtraBars.Docking.DockPanel();
			this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
			this.pnlLeftFill = new DevExpress.XtraEditors.PanelControl();
			this.mainTreeList = new FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList();
			this.dockPanelFill = new DevExpress.XtraBars.Docking.DockPanel();
			this.controlContainer3 = new DevExpress.XtraBars.Docking.ControlContainer();
			this.pnlFill = new DevExpress.XtraEditors.PanelControl();
			this.grdNotifications = new FENROBEX.Client.Winform.UIElements.Main.ucMultiProgressNotifications();
			this.lblNumOfRecords = new DevExpress.XtraEditors.LabelControl();
			this.lblTotalRecords = new DevExpress.XtraEditors.LabelControl();
			this.contextMenuGrid = new System.Windows.Forms.ContextMenuStrip();
			this.hideContainerRight = new DevExpress.XtraBars.Docking.AutoHideContainer();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.dockManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
			this.dockPanelTop.SuspendLayout();
			this.controlContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlTopFill)).BeginInit();
			this.pnlTopFill.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grpFilter)).BeginInit();
			this.grpFilter.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAttachments.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtNumOfEntries.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnableDates.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deStart.Properties.VistaTimeProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deStart.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deEnd.Properties.VistaTimeProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deEnd.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cboNotificationType.Properties)).BeginInit();
			this.dockPanelRight.SuspendLayout();
			this.controlContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlRightFill)).BeginInit();
			this.pnlRightFill.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
			this.splitContainerControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdAttachments)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvAttachments)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grdRecipients)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gvRecipients)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlRightTop)).BeginInit();
			this.dockPanelLeft.SuspendLayout();
			this.dockPanel1_Container.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlLeftFill)).BeginInit();
			this.pnlLeftFill.SuspendLayout();
			this.dockPanelFill.SuspendLayout();
			this.controlContainer3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
			this.pnlFill.SuspendLayout();
			this.SuspendLayout();
			//
			//dockManager1
			//
			this.dockManager1.Controller = this.barAndDockingController1;
			this.dockManager1.Form = this;
			this.dockManager1.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
				this.dockPanelTop,
				this.dockPanelRight,
				this.dockPanelLeft,
				this.dockPanelFill
			});
			this.dockManager1.TopZIndexControls.AddRange(new string[] {
				"DevExpress.XtraBars.BarDockControl",
				"System.Windows.Forms.StatusBar",
				"DevExpress.XtraBars.Ribbon.RibbonStatusBar",
				"DevExpress.XtraBars.Ribbon.RibbonControl"
			});
			this.dockManager1.Sizing += new DevExpress.XtraBars.Docking.SizingEventHandler(this.dockManager1_Sizing);
			//
			//barAndDockingController1
			//
			this.barAndDockingController1.PaintStyleName = "Skin";
			this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
			//
			//dockPanelTop
			//
			this.dockPanelTop.Controls.Add(this.controlContainer1);
			this.dockPanelTop.Dock = DevExpress.XtraBars.Docking.DockingStyle.Top;
			this.dockPanelTop.ID = new System.Guid("440acd58-1f68-4e81-b439-441b4366dedd");
			this.dockPanelTop.Location = new System.Drawing.Point(0, 0);
			this.dockPanelTop.Name = "dockPanelTop";
			this.dockPanelTop.Options.AllowDockBottom = false;
			this.dockPanelTop.Options.AllowDockFill = false;
			this.dockPanelTop.Options.AllowDockLeft = false;
			this.dockPanelTop.Options.AllowDockRight = false;
			this.dockPanelTop.Options.AllowFloating = false;
			this.dockPanelTop.Options.FloatOnDblClick = false;
			this.dockPanelTop.Options.ShowCloseButton = false;
			this.dockPanelTop.Options.ShowMaximizeButton = false;
			this.dockPanelTop.OriginalSize = new System.Drawing.Size(200, 136);
			this.dockPanelTop.Size = new System.Drawing.Size(976, 136);
			this.dockPanelTop.TabsPosition = DevExpress.XtraBars.Docking.TabsPosition.Top;
			this.dockPanelTop.Text = "Filters";
			//
			//controlContainer1
			//
			this.controlContainer1.Controls.Add(this.pnlTopFill);
			this.controlContainer1.Location = new System.Drawing.Point(3, 25);
			this.controlContainer1.Name = "controlContainer1";
			this.controlContainer1.Size = new System.Drawing.Size(970, 108);
			this.controlContainer1.TabIndex = 0;
			//
			//pnlTopFill
			//
			this.pnlTopFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlTopFill.Controls.Add(this.grpFilter);
			this.pnlTopFill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlTopFill.Location = new System.Drawing.Point(0, 0);
			this.pnlTopFill.Name = "pnlTopFill";
			this.pnlTopFill.Size = new System.Drawing.Size(970, 108);
			this.pnlTopFill.TabIndex = 0;
			//
			//grpFilter
			//
			this.grpFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.grpFilter.Controls.Add(this.tableLayoutPanel1);
			this.grpFilter.Location = new System.Drawing.Point(3, 3);
			this.grpFilter.LookAndFeel.UseDefaultLookAndFeel = false;
			this.grpFilter.LookAndFeel.UseWindowsXPTheme = true;
			this.grpFilter.Name = "grpFilter";
			this.grpFilter.Size = new System.Drawing.Size(964, 102);
			this.grpFilter.TabIndex = 1;
			this.grpFilter.Text = "Filter definitions";
			//
			//tableLayoutPanel1
			//
			this.tableLayoutPanel1.ColumnCount = 6;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.chkIncludeAttachments, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.txtNumOfEntries, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this.chkEnableDates, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblMaxNumOfEntries, 3, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblStart, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.deStart, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblEnd, 3, 1);
			this.tableLayoutPanel1.Controls.Add(this.deEnd, 4, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblNotificationType, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.cboNotificationType, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.cmdApply, 5, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblIncludeAttachments, 1, 2);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(5, 21);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(765, 77);
			this.tableLayoutPanel1.TabIndex = 5;
			//
			//chkIncludeAttachments
			//
			this.chkIncludeAttachments.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.chkIncludeAttachments.Location = new System.Drawing.Point(3, 57);
			this.chkIncludeAttachments.Name = "chkIncludeAttachments";
			this.chkIncludeAttachments.Properties.Caption = "";
			this.chkIncludeAttachments.Size = new System.Drawing.Size(18, 19);
			this.chkIncludeAttachments.TabIndex = 10;
			//
			//txtNumOfEntries
			//
			this.txtNumOfEntries.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.txtNumOfEntries.EditValue = new decimal(new int[] {100, 0, 0, 0});
			this.txtNumOfEntries.Location = new System.Drawing.Point(365, 4);
			this.txtNumOfEntries.Name = "txtNumOfEntries";
			this.txtNumOfEntries.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.txtNumOfEntries.Properties.Appearance.Options.UseFont = true;
			this.txtNumOfEntries.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {new DevExpress.XtraEditors.Controls.EditorButton()});
			this.txtNumOfEntries.Properties.Mask.EditMask = "#######";
			this.txtNumOfEntries.Size = new System.Drawing.Size(66, 20);
			this.txtNumOfEntries.TabIndex = 8;
			//
			//chkEnableDates
			//
			this.chkEnableDates.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.chkEnableDates.Location = new System.Drawing.Point(3, 32);
			this.chkEnableDates.Name = "chkEnableDates";
			this.chkEnableDates.Properties.Caption = "";
			this.chkEnableDates.Size = new System.Drawing.Size(18, 19);
			this.chkEnableDates.TabIndex = 6;
			this.chkEnableDates.CheckedChanged += new System.EventHandler(this.chkEnableDates_CheckedChanged);
			//
			//lblMaxNumOfEntries
			//
			this.lblMaxNumOfEntries.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblMaxNumOfEntries.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblMaxNumOfEntries.Appearance.Options.UseFont = true;
			this.lblMaxNumOfEntries.Location = new System.Drawing.Point(270, 8);
			this.lblMaxNumOfEntries.Name = "lblMaxNumOfEntries";
			this.lblMaxNumOfEntries.Size = new System.Drawing.Size(57, 13);
			this.lblMaxNumOfEntries.TabIndex = 4;
			this.lblMaxNumOfEntries.Text = "# of Entries:";
			//
			//lblStart
			//
			this.lblStart.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblStart.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblStart.Appearance.Options.UseFont = true;
			this.lblStart.Location = new System.Drawing.Point(27, 35);
			this.lblStart.Name = "lblStart";
			this.lblStart.Size = new System.Drawing.Size(92, 13);
			this.lblStart.TabIndex = 0;
			this.lblStart.Text = "Start date and time:";
			//
			//deStart
			//
			this.deStart.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.deStart.EditValue = new System.DateTime(2009, 9, 9, 16, 25, 53, 916);
			this.deStart.Location = new System.Drawing.Point(129, 32);
			this.deStart.Name = "deStart";
			this.deStart.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.deStart.Properties.Appearance.Options.UseFont = true;
			this.deStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.deStart.Properties.ContextMenuStrip = this.contextMenu;
			this.deStart.Properties.Mask.EditMask = "g";
			this.deStart.Properties.Mask.UseMaskAsDisplayFormat = true;
			this.deStart.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {new DevExpress.XtraEditors.Controls.EditorButton()});
			this.deStart.Size = new System.Drawing.Size(135, 19);
			this.deStart.TabIndex = 2;
			this.deStart.MouseUp += new System.Windows.Forms.MouseEventHandler(this.deStart_MouseUp);
			//
			//contextMenu
			//
			this.contextMenu.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Size = new System.Drawing.Size(61, 4);
			//
			//lblEnd
			//
			this.lblEnd.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblEnd.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblEnd.Appearance.Options.UseFont = true;
			this.lblEnd.Location = new System.Drawing.Point(270, 35);
			this.lblEnd.Name = "lblEnd";
			this.lblEnd.Size = new System.Drawing.Size(89, 13);
			this.lblEnd.TabIndex = 1;
			this.lblEnd.Text = "End date and time:";
			//
			//deEnd
			//
			this.deEnd.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.deEnd.EditValue = new System.DateTime(2009, 9, 9, 16, 25, 53, 916);
			this.deEnd.Location = new System.Drawing.Point(365, 32);
			this.deEnd.Name = "deEnd";
			this.deEnd.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.deEnd.Properties.Appearance.Options.UseFont = true;
			this.deEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.deEnd.Properties.ContextMenuStrip = this.contextMenu;
			this.deEnd.Properties.Mask.EditMask = "g";
			this.deEnd.Properties.Mask.UseMaskAsDisplayFormat = true;
			this.deEnd.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {new DevExpress.XtraEditors.Controls.EditorButton()});
			this.deEnd.Size = new System.Drawing.Size(135, 19);
			this.deEnd.TabIndex = 3;
			this.deEnd.MouseUp += new System.Windows.Forms.MouseEventHandler(this.deEnd_MouseUp);
			//
			//lblNotificationType
			//
			this.lblNotificationType.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblNotificationType.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblNotificationType.Appearance.Options.UseFont = true;
			this.lblNotificationType.Location = new System.Drawing.Point(27, 8);
			this.lblNotificationType.Name = "lblNotificationType";
			this.lblNotificationType.Size = new System.Drawing.Size(79, 13);
			this.lblNotificationType.TabIndex = 6;
			this.lblNotificationType.Text = "Notification type:";
			//
			//cboNotificationType
			//
			this.cboNotificationType.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.cboNotificationType.Location = new System.Drawing.Point(129, 5);
			this.cboNotificationType.Name = "cboNotificationType";
			this.cboNotificationType.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.cboNotificationType.Properties.Appearance.Options.UseFont = true;
			this.cboNotificationType.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
			this.cboNotificationType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cboNotificationType.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {new DevExpress.XtraEditors.Controls.LookUpColumnInfo("key", "key", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default), new DevExpress.XtraEditors.Controls.LookUpColumnInfo("text", "text")});
			this.cboNotificationType.Properties.DisplayMember = "text";
			this.cboNotificationType.Properties.DropDownRows = 10;
			this.cboNotificationType.Properties.NullText = "";
			this.cboNotificationType.Properties.PopupFormMinSize = new System.Drawing.Size(80, 0);
			this.cboNotificationType.Properties.PopupSizeable = false;
			this.cboNotificationType.Properties.ShowFooter = false;
			this.cboNotificationType.Properties.ShowHeader = false;
			this.cboNotificationType.Properties.ShowLines = false;
			this.cboNotificationType.Properties.ValueMember = "key";
			this.cboNotificationType.Size = new System.Drawing.Size(135, 19);
			this.cboNotificationType.TabIndex = 7;
			//
			//cmdApply
			//
			this.cmdApply.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.cmdApply.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.cmdApply.Appearance.Options.UseFont = true;
			this.cmdApply.Location = new System.Drawing.Point(506, 3);
			this.cmdApply.Name = "cmdApply";
			this.cmdApply.Size = new System.Drawing.Size(75, 23);
			this.cmdApply.TabIndex = 9;
			this.cmdApply.Text = "Apply";
			this.cmdApply.Click += new System.EventHandler(this.cmdApply_Click);
			//
			//lblIncludeAttachments
			//
			this.lblIncludeAttachments.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblIncludeAttachments.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblIncludeAttachments.Appearance.Options.UseFont = true;
			this.lblIncludeAttachments.Location = new System.Drawing.Point(27, 60);
			this.lblIncludeAttachments.Name = "lblIncludeAttachments";
			this.lblIncludeAttachments.Size = new System.Drawing.Size(96, 13);
			this.lblIncludeAttachments.TabIndex = 11;
			this.lblIncludeAttachments.Text = "Include attachments";
			//
			//dockPanelRight
			//
			this.dockPanelRight.Controls.Add(this.controlContainer2);
			this.dockPanelRight.Dock = DevExpress.XtraBars.Docking.DockingStyle.Right;
			this.dockPanelRight.ID = new System.Guid("ab0fc9c7-eeed-4287-83ff-91d4de3629bb");
			this.dockPanelRight.Location = new System.Drawing.Point(776, 136);
			this.dockPanelRight.Name = "dockPanelRight";
			this.dockPanelRight.Options.AllowDockBottom = false;
			this.dockPanelRight.Options.AllowDockFill = false;
			this.dockPanelRight.Options.AllowDockLeft = false;
			this.dockPanelRight.Options.AllowDockTop = false;
			this.dockPanelRight.Options.AllowFloating = false;
			this.dockPanelRight.Options.FloatOnDblClick = false;
			this.dockPanelRight.Options.ShowCloseButton = false;
			this.dockPanelRight.Options.ShowMaximizeButton = false;
			this.dockPanelRight.OriginalSize = new System.Drawing.Size(200, 200);
			this.dockPanelRight.Size = new System.Drawing.Size(200, 552);
			this.dockPanelRight.Text = "Attachments / Recipients";
			//
			//controlContainer2
			//
			this.controlContainer2.Controls.Add(this.pnlRightFill);
			this.controlContainer2.Controls.Add(this.pnlRightTop);
			this.controlContainer2.Location = new System.Drawing.Point(3, 25);
			this.controlContainer2.Name = "controlContainer2";
			this.controlContainer2.Size = new System.Drawing.Size(194, 524);
			this.controlContainer2.TabIndex = 0;
			//
			//pnlRightFill
			//
			this.pnlRightFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlRightFill.Controls.Add(this.splitContainerControl1);
			this.pnlRightFill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlRightFill.Location = new System.Drawing.Point(0, 0);
			this.pnlRightFill.Name = "pnlRightFill";
			this.pnlRightFill.Size = new System.Drawing.Size(194, 524);
			this.pnlRightFill.TabIndex = 0;
			//
			//splitContainerControl1
			//
			this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerControl1.Horizontal = false;
			this.splitContainerControl1.Location = new System.Drawing.Point(0, 0);
			this.splitContainerControl1.Name = "splitContainerControl1";
			//
			//splitContainerControl1.Panel1
			//
			this.splitContainerControl1.Panel1.Controls.Add(this.grdAttachments);
			this.splitContainerControl1.Panel1.Text = "Panel1";
			//
			//splitContainerControl1.Panel2
			//
			this.splitContainerControl1.Panel2.Controls.Add(this.grdRecipients);
			this.splitContainerControl1.Panel2.Text = "Panel2";
			this.splitContainerControl1.Size = new System.Drawing.Size(194, 524);
			this.splitContainerControl1.SplitterPosition = 242;
			this.splitContainerControl1.TabIndex = 0;
			this.splitContainerControl1.Text = "splitContainerControl1";
			//
			//grdAttachments
			//
			this.grdAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
			gridLevelNode1.RelationName = "Level1";
			this.grdAttachments.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {gridLevelNode1});
			this.grdAttachments.Location = new System.Drawing.Point(0, 0);
			this.grdAttachments.MainView = this.gvAttachments;
			this.grdAttachments.Name = "grdAttachments";
			this.grdAttachments.Size = new System.Drawing.Size(194, 242);
			this.grdAttachments.TabIndex = 0;
			this.grdAttachments.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.gvAttachments,
				this.gridView2
			});
			//
			//gvAttachments
			//
			this.gvAttachments.GridControl = this.grdAttachments;
			this.gvAttachments.Name = "gvAttachments";
			this.gvAttachments.OptionsView.ShowColumnHeaders = false;
			this.gvAttachments.OptionsView.ShowDetailButtons = false;
			this.gvAttachments.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gvAttachments.OptionsView.ShowGroupPanel = false;
			this.gvAttachments.OptionsView.ShowIndicator = false;
			//
			//gridView2
			//
			this.gridView2.GridControl = this.grdAttachments;
			this.gridView2.Name = "gridView2";
			//
			//grdRecipients
			//
			this.grdRecipients.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grdRecipients.Location = new System.Drawing.Point(0, 0);
			this.grdRecipients.MainView = this.gvRecipients;
			this.grdRecipients.Name = "grdRecipients";
			this.grdRecipients.Size = new System.Drawing.Size(194, 276);
			this.grdRecipients.TabIndex = 1;
			this.grdRecipients.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.gvRecipients,
				this.gridView3
			});
			//
			//gvRecipients
			//
			this.gvRecipients.GridControl = this.grdRecipients;
			this.gvRecipients.Name = "gvRecipients";
			this.gvRecipients.OptionsView.ShowColumnHeaders = false;
			this.gvRecipients.OptionsView.ShowDetailButtons = false;
			this.gvRecipients.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gvRecipients.OptionsView.ShowGroupPanel = false;
			this.gvRecipients.OptionsView.ShowIndicator = false;
			//
			//gridView3
			//
			this.gridView3.GridControl = this.grdRecipients;
			this.gridView3.Name = "gridView3";
			//
			//pnlRightTop
			//
			this.pnlRightTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlRightTop.Location = new System.Drawing.Point(0, 0);
			this.pnlRightTop.Name = "pnlRightTop";
			this.pnlRightTop.Size = new System.Drawing.Size(194, 0);
			this.pnlRightTop.TabIndex = 1;
			//
			//dockPanelLeft
			//
			this.dockPanelLeft.Controls.Add(this.dockPanel1_Container);
			this.dockPanelLeft.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
			this.dockPanelLeft.ID = new System.Guid("8dd99036-46f4-4aa5-90d8-bd43bd37eb07");
			this.dockPanelLeft.Location = new System.Drawing.Point(0, 136);
			this.dockPanelLeft.Name = "dockPanelLeft";
			this.dockPanelLeft.Options.AllowDockBottom = false;
			this.dockPanelLeft.Options.AllowDockFill = false;
			this.dockPanelLeft.Options.AllowDockRight = false;
			this.dockPanelLeft.Options.AllowDockTop = false;
			this.dockPanelLeft.Options.AllowFloating = false;
			this.dockPanelLeft.Options.FloatOnDblClick = false;
			this.dockPanelLeft.Options.ShowCloseButton = false;
			this.dockPanelLeft.Options.ShowMaximizeButton = false;
			this.dockPanelLeft.OriginalSize = new System.Drawing.Size(200, 200);
			this.dockPanelLeft.Size = new System.Drawing.Size(200, 552);
			this.dockPanelLeft.Text = "Components";
			//
			//dockPanel1_Container
			//
			this.dockPanel1_Container.Controls.Add(this.pnlLeftFill);
			this.dockPanel1_Container.Location = new System.Drawing.Point(3, 25);
			this.dockPanel1_Container.Name = "dockPanel1_Container";
			this.dockPanel1_Container.Size = new System.Drawing.Size(194, 524);
			this.dockPanel1_Container.TabIndex = 0;
			//
			//pnlLeftFill
			//
			this.pnlLeftFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlLeftFill.Controls.Add(this.mainTreeList);
			this.pnlLeftFill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlLeftFill.Location = new System.Drawing.Point(0, 0);
			this.pnlLeftFill.Name = "pnlLeftFill";
			this.pnlLeftFill.Size = new System.Drawing.Size(194, 524);
			this.pnlLeftFill.TabIndex = 0;
			//
			//mainTreeList
			//
			this.mainTreeList.AllowDragAndDrop = true;
			this.mainTreeList.AutoRefreshInterval = 1000;
			this.mainTreeList.CurrentTreeListView = FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList.TreeListView.SingleSiteNodes;
			this.mainTreeList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainTreeList.IsErrorLoadingTree = false;
			this.mainTreeList.IsParentLockOpen = false;
			this.mainTreeList.IsSingleColumnTree = true;
			this.mainTreeList.Location = new System.Drawing.Point(0, 0);
			this.mainTreeList.Name = "mainTreeList";
			this.mainTreeList.ObjectsToHide = null;
			this.mainTreeList.RefreshInterval = 1000;
			this.mainTreeList.RootComponent = null;
			this.mainTreeList.SetGroupPanelBorder = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.mainTreeList.ShowCheckboxes = true;
			this.mainTreeList.ShowColumnHeaders = false;
			this.mainTreeList.Size = new System.Drawing.Size(194, 524);
			this.mainTreeList.TabIndex = 0;
			//
			//dockPanelFill
			//
			this.dockPanelFill.Controls.Add(this.controlContainer3);
			this.dockPanelFill.Dock = DevExpress.XtraBars.Docking.DockingStyle.Fill;
			this.dockPanelFill.ID = new System.Guid("13716ccf-f525-42ba-ad09-cf98cb9bc72d");
			this.dockPanelFill.Location = new System.Drawing.Point(200, 136);
			this.dockPanelFill.Name = "dockPanelFill";
			this.dockPanelFill.Options.AllowDockLeft = false;
			this.dockPanelFill.Options.AllowDockRight = false;
			this.dockPanelFill.Options.AllowDockTop = false;
			this.dockPanelFill.Options.AllowFloating = false;
			this.dockPanelFill.Options.FloatOnDblClick = false;
			this.dockPanelFill.Options.ShowAutoHideButton = false;
			this.dockPanelFill.Options.ShowCloseButton = false;
			this.dockPanelFill.Options.ShowMaximizeButton = false;
			this.dockPanelFill.OriginalSize = new System.Drawing.Size(200, 200);
			this.dockPanelFill.Size = new System.Drawing.Size(576, 552);
			this.dockPanelFill.Text = "Notifications";
			//
			//controlContainer3
			//
			this.controlContainer3.Controls.Add(this.pnlFill);
			this.controlContainer3.Location = new System.Drawing.Point(3, 25);
			this.controlContainer3.Name = "controlContainer3";
			this.controlContainer3.Size = new System.Drawing.Size(570, 524);
			this.controlContainer3.TabIndex = 0;
			//
			//pnlFill
			//
			this.pnlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlFill.Controls.Add(this.grdNotifications);
			this.pnlFill.Controls.Add(this.lblNumOfRecords);
			this.pnlFill.Controls.Add(this.lblTotalRecords);
			this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlFill.Location = new System.Drawing.Point(0, 0);
			this.pnlFill.Name = "pnlFill";
			this.pnlFill.Size = new System.Drawing.Size(570, 524);
			this.pnlFill.TabIndex = 0;
			//
			//grdNotifications
			//
			this.grdNotifications.Component = null;
			this.grdNotifications.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grdNotifications.GridCaption = "Check the components you wish to delete.";
			this.grdNotifications.HideTitle = true;
			this.grdNotifications.Location = new System.Drawing.Point(0, 0);
			this.grdNotifications.Name = "grdNotifications";
			this.grdNotifications.ShowGroupPanelText = true;
			this.grdNotifications.Size = new System.Drawing.Size(570, 524);
			this.grdNotifications.TabIndex = 5;
			this.grdNotifications.Title = "Progress";
			this.grdNotifications.TotalResults = 0;
			//
			//lblNumOfRecords
			//
			this.lblNumOfRecords.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.lblNumOfRecords.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblNumOfRecords.Appearance.Options.UseFont = true;
			this.lblNumOfRecords.Location = new System.Drawing.Point(74, 499);
			this.lblNumOfRecords.Name = "lblNumOfRecords";
			this.lblNumOfRecords.Size = new System.Drawing.Size(0, 13);
			this.lblNumOfRecords.TabIndex = 4;
			//
			//lblTotalRecords
			//
			this.lblTotalRecords.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.lblTotalRecords.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblTotalRecords.Appearance.Options.UseFont = true;
			this.lblTotalRecords.Location = new System.Drawing.Point(3, 499);
			this.lblTotalRecords.Name = "lblTotalRecords";
			this.lblTotalRecords.Size = new System.Drawing.Size(65, 13);
			this.lblTotalRecords.TabIndex = 3;
			this.lblTotalRecords.Text = "Total records:";
			//
			//contextMenuGrid
			//
			this.contextMenuGrid.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.contextMenuGrid.Name = "contextMenuGrid";
			this.contextMenuGrid.Size = new System.Drawing.Size(61, 4);
			//
			//hideContainerRight
			//
			this.hideContainerRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.hideContainerRight.Location = new System.Drawing.Point(885, 0);
			this.hideContainerRight.Name = "hideContainerRight";
			this.hideContainerRight.Size = new System.Drawing.Size(19, 688);
			//
			//ucNotificationsViewer
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dockPanelFill);
			this.Controls.Add(this.dockPanelLeft);
			this.Controls.Add(this.dockPanelRight);
			this.Controls.Add(this.dockPanelTop);
			this.Name = "ucNotificationsViewer";
			this.Size = new System.Drawing.Size(976, 688);
			((System.ComponentModel.ISupportInitialize)(this.dockManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
			this.dockPanelTop.ResumeLayout(false);
			this.controlContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pnlTopFill)).EndInit();
			this.pnlTopFill.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grpFilter)).EndInit();
			this.grpFilter.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeAttachments.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtNumOfEntries.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnableDates.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deStart.Properties.VistaTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deStart.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deEnd.Properties.VistaTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deEnd.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cboNotificationType.Properties)).EndInit();
			this.dockPanelRight.ResumeLayout(false);
			this.controlContainer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pnlRightFill)).EndInit();
			this.pnlRightFill.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
			this.splitContainerControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdAttachments)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvAttachments)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grdRecipients)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gvRecipients)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlRightTop)).EndInit();
			this.dockPanelLeft.ResumeLayout(false);
			this.dockPanel1_Container.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pnlLeftFill)).EndInit();
			this.pnlLeftFill.ResumeLayout(false);
			this.dockPanelFill.ResumeLayout(false);
			this.controlContainer3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
			this.pnlFill.ResumeLayout(false);
			this.pnlFill.PerformLayout();
			this.ResumeLayout(false);
			
		}
		
		#endregion
		
		private DevExpress.XtraBars.Docking.DockManager dockManager1;
		private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
		private DevExpress.XtraBars.Docking.DockPanel dockPanelTop;
		private DevExpress.XtraBars.Docking.ControlContainer controlContainer1;
		private DevExpress.XtraBars.Docking.DockPanel dockPanelLeft;
		private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
		private DevExpress.XtraBars.Docking.DockPanel dockPanelFill;
		private DevExpress.XtraBars.Docking.ControlContainer controlContainer3;
		private DevExpress.XtraEditors.PanelControl pnlTopFill;
		private DevExpress.XtraEditors.PanelControl pnlLeftFill;
		private DevExpress.XtraEditors.PanelControl pnlFill;
		private DevExpress.XtraBars.Docking.DockPanel dockPanelRight;
		private DevExpress.XtraBars.Docking.ControlContainer controlContainer2;
		private DevExpress.XtraEditors.PanelControl pnlRightFill;
		private DevExpress.XtraBars.Docking.AutoHideContainer hideContainerRight;
		private FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList mainTreeList;
		private DevExpress.XtraEditors.PanelControl pnlRightTop;
		private DevExpress.XtraEditors.GroupControl grpFilter;
		private DevExpress.XtraEditors.LabelControl lblEnd;
		private DevExpress.XtraEditors.LabelControl lblStart;
		private DevExpress.XtraEditors.DateEdit deStart;
		private DevExpress.XtraEditors.LabelControl lblMaxNumOfEntries;
		private DevExpress.XtraEditors.DateEdit deEnd;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ContextMenuStrip contextMenuGrid;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private DevExpress.XtraEditors.CheckEdit chkEnableDates;
		private DevExpress.XtraEditors.SpinEdit txtNumOfEntries;
		private DevExpress.XtraEditors.LabelControl lblTotalRecords;
		private DevExpress.XtraEditors.LabelControl lblNumOfRecords;
		private DevExpress.XtraEditors.SimpleButton cmdApply;
		private FENROBEX.Client.Winform.UIElements.Main.ucMultiProgressNotifications grdNotifications;
		private DevExpress.XtraEditors.LabelControl lblNotificationType;
		private DevExpress.XtraEditors.LookUpEdit cboNotificationType;
		private DevExpress.XtraEditors.CheckEdit chkIncludeAttachments;
		private DevExpress.XtraEditors.LabelControl lblIncludeAttachments;
		private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
		private DevExpress.XtraGrid.GridControl grdAttachments;
		private DevExpress.XtraGrid.Views.Grid.GridView gvAttachments;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
		private DevExpress.XtraGrid.GridControl grdRecipients;
		private DevExpress.XtraGrid.Views.Grid.GridView gvRecipients;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView3;
	}
}
