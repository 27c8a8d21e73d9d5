namespace FENROBEX.Client.Winform.UIElements.Main.Map
{
	partial class ucMap
	{
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
			this.dockManager1 = new DevExpress.XtraBars.Docking.DockManager(this.components);
			this.bottomDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
			this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
			this.txtImageSize = new DevExpress.XtraEditors.TextEdit();
			this.lblContainerSize = new DevExpress.XtraEditors.LabelControl();
			this.lblImageSize = new DevExpress.XtraEditors.LabelControl();
			this.txtContainerSize = new DevExpress.XtraEditors.TextEdit();
			this.txtMouseLocation = new DevExpress.XtraEditors.TextEdit();
			this.lblMapSize = new DevExpress.XtraEditors.LabelControl();
			this.lblMouseLocation = new DevExpress.XtraEditors.LabelControl();
			this.txtMapSize = new DevExpress.XtraEditors.TextEdit();
			this.pnlFill = new DevExpress.XtraEditors.PanelControl();
			this.lblAddSiteMsg = new DevExpress.XtraEditors.LabelControl();
			this.peMap = new DevExpress.XtraEditors.PictureEdit();
			this.mapContextMenu = new System.Windows.Forms.ContextMenuStrip( this.components );
			( (System.ComponentModel.ISupportInitialize)( this.barAndDockingController1 ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.dockManager1 ) ).BeginInit();
			this.bottomDockPanel.SuspendLayout();
			this.dockPanel1_Container.SuspendLayout();
			( (System.ComponentModel.ISupportInitialize)( this.txtImageSize.Properties ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.txtContainerSize.Properties ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.txtMouseLocation.Properties ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.txtMapSize.Properties ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.pnlFill ) ).BeginInit();
			this.pnlFill.SuspendLayout();
			( (System.ComponentModel.ISupportInitialize)( this.peMap.Properties ) ).BeginInit();
			this.SuspendLayout();
			// 
			// barAndDockingController1
			// 
			this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
			// 
			// dockManager1
			// 
			this.dockManager1.Controller = this.barAndDockingController1;
			this.dockManager1.Form = this;
			this.dockManager1.RootPanels.AddRange( new DevExpress.XtraBars.Docking.DockPanel[] {
            this.bottomDockPanel} );
			this.dockManager1.TopZIndexControls.AddRange( new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "System.Windows.Forms.StatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl"} );
			// 
			// bottomDockPanel
			// 
			this.bottomDockPanel.Controls.Add( this.dockPanel1_Container );
			this.bottomDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
			this.bottomDockPanel.ID = new System.Guid( "374df36b-2f21-4461-9dc5-6ac351189edb" );
			this.bottomDockPanel.Location = new System.Drawing.Point( 0, 512 );
			this.bottomDockPanel.Margin = new System.Windows.Forms.Padding( 4 );
			this.bottomDockPanel.Name = "bottomDockPanel";
			this.bottomDockPanel.Options.ShowCloseButton = false;
			this.bottomDockPanel.OriginalSize = new System.Drawing.Size( 200, 200 );
			this.bottomDockPanel.Size = new System.Drawing.Size( 762, 200 );
			// 
			// dockPanel1_Container
			// 
			this.dockPanel1_Container.Controls.Add( this.txtImageSize );
			this.dockPanel1_Container.Controls.Add( this.lblContainerSize );
			this.dockPanel1_Container.Controls.Add( this.lblImageSize );
			this.dockPanel1_Container.Controls.Add( this.txtContainerSize );
			this.dockPanel1_Container.Controls.Add( this.txtMouseLocation );
			this.dockPanel1_Container.Controls.Add( this.lblMapSize );
			this.dockPanel1_Container.Controls.Add( this.lblMouseLocation );
			this.dockPanel1_Container.Controls.Add( this.txtMapSize );
			this.dockPanel1_Container.Location = new System.Drawing.Point( 3, 25 );
			this.dockPanel1_Container.Margin = new System.Windows.Forms.Padding( 4 );
			this.dockPanel1_Container.Name = "dockPanel1_Container";
			this.dockPanel1_Container.Size = new System.Drawing.Size( 756, 172 );
			this.dockPanel1_Container.TabIndex = 0;
			// 
			// txtImageSize
			// 
			this.txtImageSize.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.txtImageSize.Location = new System.Drawing.Point( 530, 4 );
			this.txtImageSize.Margin = new System.Windows.Forms.Padding( 4 );
			this.txtImageSize.Name = "txtImageSize";
			this.txtImageSize.Properties.ReadOnly = true;
			this.txtImageSize.Size = new System.Drawing.Size( 99, 22 );
			this.txtImageSize.TabIndex = 15;
			// 
			// lblContainerSize
			// 
			this.lblContainerSize.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblContainerSize.Location = new System.Drawing.Point( 80, 8 );
			this.lblContainerSize.Margin = new System.Windows.Forms.Padding( 4 );
			this.lblContainerSize.Name = "lblContainerSize";
			this.lblContainerSize.Size = new System.Drawing.Size( 86, 16 );
			this.lblContainerSize.TabIndex = 8;
			this.lblContainerSize.Text = "Container size:";
			// 
			// lblImageSize
			// 
			this.lblImageSize.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblImageSize.Location = new System.Drawing.Point( 454, 8 );
			this.lblImageSize.Margin = new System.Windows.Forms.Padding( 4 );
			this.lblImageSize.Name = "lblImageSize";
			this.lblImageSize.Size = new System.Drawing.Size( 67, 16 );
			this.lblImageSize.TabIndex = 14;
			this.lblImageSize.Text = "Image size:";
			// 
			// txtContainerSize
			// 
			this.txtContainerSize.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.txtContainerSize.Location = new System.Drawing.Point( 177, 4 );
			this.txtContainerSize.Margin = new System.Windows.Forms.Padding( 4 );
			this.txtContainerSize.Name = "txtContainerSize";
			this.txtContainerSize.Properties.ReadOnly = true;
			this.txtContainerSize.Size = new System.Drawing.Size( 100, 22 );
			this.txtContainerSize.TabIndex = 9;
			// 
			// txtMouseLocation
			// 
			this.txtMouseLocation.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.txtMouseLocation.Location = new System.Drawing.Point( 737, 4 );
			this.txtMouseLocation.Margin = new System.Windows.Forms.Padding( 4 );
			this.txtMouseLocation.Name = "txtMouseLocation";
			this.txtMouseLocation.Properties.ReadOnly = true;
			this.txtMouseLocation.Size = new System.Drawing.Size( 90, 22 );
			this.txtMouseLocation.TabIndex = 13;
			// 
			// lblMapSize
			// 
			this.lblMapSize.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblMapSize.Location = new System.Drawing.Point( 285, 8 );
			this.lblMapSize.Margin = new System.Windows.Forms.Padding( 4 );
			this.lblMapSize.Name = "lblMapSize";
			this.lblMapSize.Size = new System.Drawing.Size( 55, 16 );
			this.lblMapSize.TabIndex = 10;
			this.lblMapSize.Text = "Map size:";
			// 
			// lblMouseLocation
			// 
			this.lblMouseLocation.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.lblMouseLocation.Location = new System.Drawing.Point( 636, 8 );
			this.lblMouseLocation.Margin = new System.Windows.Forms.Padding( 4 );
			this.lblMouseLocation.Name = "lblMouseLocation";
			this.lblMouseLocation.Size = new System.Drawing.Size( 90, 16 );
			this.lblMouseLocation.TabIndex = 12;
			this.lblMouseLocation.Text = "Mouse location:";
			// 
			// txtMapSize
			// 
			this.txtMapSize.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.txtMapSize.Location = new System.Drawing.Point( 348, 4 );
			this.txtMapSize.Margin = new System.Windows.Forms.Padding( 4 );
			this.txtMapSize.Name = "txtMapSize";
			this.txtMapSize.Properties.ReadOnly = true;
			this.txtMapSize.Size = new System.Drawing.Size( 98, 22 );
			this.txtMapSize.TabIndex = 11;
			// 
			// pnlFill
			// 
			this.pnlFill.Controls.Add( this.lblAddSiteMsg );
			this.pnlFill.Controls.Add( this.peMap );
			this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlFill.Location = new System.Drawing.Point( 0, 0 );
			this.pnlFill.Margin = new System.Windows.Forms.Padding( 4 );
			this.pnlFill.Name = "pnlFill";
			this.pnlFill.Size = new System.Drawing.Size( 762, 512 );
			this.pnlFill.TabIndex = 1;
			// 
			// lblAddSiteMsg
			// 
			this.lblAddSiteMsg.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) | System.Windows.Forms.AnchorStyles.Right ) ) );
			this.lblAddSiteMsg.Appearance.Font = new System.Drawing.Font( "Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.lblAddSiteMsg.Appearance.Options.UseFont = true;
			this.lblAddSiteMsg.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblAddSiteMsg.Location = new System.Drawing.Point( 56, 270 );
			this.lblAddSiteMsg.Margin = new System.Windows.Forms.Padding( 4 );
			this.lblAddSiteMsg.Name = "lblAddSiteMsg";
			this.lblAddSiteMsg.Size = new System.Drawing.Size( 609, 90 );
			this.lblAddSiteMsg.TabIndex = 7;
			this.lblAddSiteMsg.Text = "Currently there\'s no map associated with the selected site. To add a map to a sit" +
				"e right click the site and select Configuration->Image.";
			// 
			// peMap
			// 
			this.peMap.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.peMap.Dock = System.Windows.Forms.DockStyle.Fill;
			this.peMap.Location = new System.Drawing.Point( 2, 2 );
			this.peMap.Margin = new System.Windows.Forms.Padding( 4 );
			this.peMap.Name = "peMap";
			this.peMap.Properties.AllowFocused = false;
			this.peMap.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.peMap.Properties.Appearance.Options.UseBackColor = true;
			this.peMap.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
			this.peMap.Properties.ContextMenuStrip = this.mapContextMenu;
			this.peMap.Properties.NullText = "  ";
			this.peMap.Properties.ShowMenu = false;
			this.peMap.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
			this.peMap.Size = new System.Drawing.Size( 758, 508 );
			this.peMap.TabIndex = 6;
			this.peMap.SizeChanged += new System.EventHandler( this.Map_SizeChanged );
			this.peMap.KeyUp += new System.Windows.Forms.KeyEventHandler( this.Map_KeyUp );
			this.peMap.MouseUp += new System.Windows.Forms.MouseEventHandler( this.Map_MouseUp );
			// 
			// mapContextMenu
			// 
			this.mapContextMenu.Name = "mapContextMenu";
			this.mapContextMenu.Size = new System.Drawing.Size( 61, 4 );
			// 
			// ucMap
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 120F, 120F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add( this.pnlFill );
			this.Controls.Add( this.bottomDockPanel );
			this.Margin = new System.Windows.Forms.Padding( 4 );
			this.Name = "ucMap";
			this.Size = new System.Drawing.Size( 762, 712 );
			this.KeyUp += new System.Windows.Forms.KeyEventHandler( this.Map_KeyUp );
			this.MouseUp += new System.Windows.Forms.MouseEventHandler( this.Map_MouseUp );
			( (System.ComponentModel.ISupportInitialize)( this.barAndDockingController1 ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.dockManager1 ) ).EndInit();
			this.bottomDockPanel.ResumeLayout( false );
			this.dockPanel1_Container.ResumeLayout( false );
			this.dockPanel1_Container.PerformLayout();
			( (System.ComponentModel.ISupportInitialize)( this.txtImageSize.Properties ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.txtContainerSize.Properties ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.txtMouseLocation.Properties ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.txtMapSize.Properties ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.pnlFill ) ).EndInit();
			this.pnlFill.ResumeLayout( false );
			( (System.ComponentModel.ISupportInitialize)( this.peMap.Properties ) ).EndInit();
			this.ResumeLayout( false );
		}
		#endregion
		private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
		private DevExpress.XtraBars.Docking.DockManager dockManager1;
		private DevExpress.XtraBars.Docking.DockPanel bottomDockPanel;
		private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
		private DevExpress.XtraEditors.PanelControl pnlFill;
		private DevExpress.XtraEditors.PictureEdit peMap;
		private DevExpress.XtraEditors.TextEdit txtImageSize;
		private DevExpress.XtraEditors.LabelControl lblContainerSize;
		private DevExpress.XtraEditors.LabelControl lblImageSize;
		private DevExpress.XtraEditors.TextEdit txtContainerSize;
		private DevExpress.XtraEditors.TextEdit txtMouseLocation;
		private DevExpress.XtraEditors.LabelControl lblMapSize;
		private DevExpress.XtraEditors.LabelControl lblMouseLocation;
		private DevExpress.XtraEditors.TextEdit txtMapSize;
		private System.Windows.Forms.ContextMenuStrip mapContextMenu;
		private DevExpress.XtraEditors.LabelControl lblAddSiteMsg;
	}
}
