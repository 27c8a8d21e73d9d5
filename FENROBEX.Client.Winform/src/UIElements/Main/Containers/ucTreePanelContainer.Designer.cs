using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraLayout.Utils;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.RequestResponse.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.Containers
{
    public partial class ucTreePanelContainer : ucDockPanelContainerBase
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.mainTreeList = new ucMainTreeList();
            this.mapControlLayout = new DevExpress.XtraLayout.LayoutControl();
            this.Map = new DevExpress.XtraEditors.PictureEdit();
            this.mapContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.bottomPnl = new DevExpress.XtraEditors.PanelControl();
            this.txtImageSize = new DevExpress.XtraEditors.TextEdit();
            this.lblImageSize = new DevExpress.XtraEditors.LabelControl();
            this.txtMouseLocation = new DevExpress.XtraEditors.TextEdit();
            this.lblMouseLocation = new DevExpress.XtraEditors.LabelControl();
            this.txtMapSize = new DevExpress.XtraEditors.TextEdit();
            this.lblMapSize = new DevExpress.XtraEditors.LabelControl();
            this.txtContainerSize = new DevExpress.XtraEditors.TextEdit();
            this.lblContainerSize = new DevExpress.XtraEditors.LabelControl();
            this.bottomDockPanel = new DevExpress.XtraBars.Docking.DockPanel();
            this.controlContainer1 = new DevExpress.XtraBars.Docking.ControlContainer();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelLeftDock)).BeginInit();
            this.panelLeftDock.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mapControlLayout)).BeginInit();
            this.mapControlLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Map.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomPnl)).BeginInit();
            this.bottomPnl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtImageSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMouseLocation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMapSize.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtContainerSize.Properties)).BeginInit();
            this.bottomDockPanel.SuspendLayout();
            this.controlContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // leftDockPanel
            // 
            this.leftDockPanel.Options.AllowDockBottom = false;
            this.leftDockPanel.Options.AllowDockFill = false;
            this.leftDockPanel.Options.AllowDockTop = false;
            this.leftDockPanel.Options.ShowCloseButton = false;
            this.leftDockPanel.Options.ShowMaximizeButton = false;
            this.leftDockPanel.Size = new System.Drawing.Size(197, 707);
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.mapControlLayout);
            this.pnlFill.Location = new Point(197, 0);
            this.pnlFill.Size = new Size(784, 643);
            // 
            // panelLeftDock
            // 
            this.panelLeftDock.Controls.Add(this.mainTreeList);
            this.panelLeftDock.Size = new Size(191, 675);
            // 
            // dockManager1
            // 
            this.dockManager1.DockingOptions.HideImmediatelyOnAutoHide = true;
            this.dockManager1.DockingOptions.ShowCloseButton = false;
            this.dockManager1.DockingOptions.ShowMaximizeButton = false;
            this.dockManager1.RootPanels.AddRange(new[] {
            this.bottomDockPanel});
            // 
            // mainTreeList
            // 
            this.mainTreeList.AllowDragAndDrop = true;
            this.mainTreeList.AutoRefreshInterval = 1000;
            this.mainTreeList.CurrentTreeListView = ucMainTreeList.TreeListView.SingleSiteNodes;
            this.mainTreeList.Dock = DockStyle.Fill;
            this.mainTreeList.IsErrorLoadingTree = false;
            this.mainTreeList.IsSingleColumnTree = true;
            this.mainTreeList.Location = new Point(0, 0);
            this.mainTreeList.Name = "mainTreeList";
            this.mainTreeList.RefreshInterval = 1000;
            this.mainTreeList.RootComponent = null;
            this.mainTreeList.SetGroupPanelBorder = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.mainTreeList.ShowCheckboxes = false;
            this.mainTreeList.ShowColumnHeaders = true;
            this.mainTreeList.Size = new Size(191, 675);
            this.mainTreeList.TabIndex = 0;
            // 
            // mapControlLayout
            // 
            this.mapControlLayout.Appearance.DisabledLayoutGroupCaption.ForeColor = SystemColors.GrayText;
            this.mapControlLayout.Appearance.DisabledLayoutGroupCaption.Options.UseForeColor = true;
            this.mapControlLayout.Appearance.DisabledLayoutItem.ForeColor = SystemColors.GrayText;
            this.mapControlLayout.Appearance.DisabledLayoutItem.Options.UseForeColor = true;
            this.mapControlLayout.Controls.Add(this.Map);
            this.mapControlLayout.Dock = DockStyle.Fill;
            this.mapControlLayout.Location = new Point(0, 0);
            this.mapControlLayout.Name = "mapControlLayout";
            this.mapControlLayout.OptionsCustomizationForm.EnableUndoManager = false;
            this.mapControlLayout.OptionsCustomizationForm.ShowLayoutTreeView = false;
            this.mapControlLayout.OptionsCustomizationForm.ShowLoadButton = false;
            this.mapControlLayout.OptionsCustomizationForm.ShowRedoButton = false;
            this.mapControlLayout.OptionsCustomizationForm.ShowSaveButton = false;
            this.mapControlLayout.OptionsCustomizationForm.ShowUndoButton = false;
            this.mapControlLayout.Root = this.layoutControlGroup1;
            this.mapControlLayout.Size = new Size(784, 643);
            this.mapControlLayout.TabIndex = 0;
            // 
            // Map
            // 
            this.Map.BackgroundImage = FENROBEX.Client.Winform.Properties.Resources.AddSiteMsg;
            this.Map.BackgroundImageLayout = ImageLayout.Center;
            this.Map.Location = new Point(2, 2);
            this.Map.Name = "Map";
            this.Map.Properties.Appearance.BackColor = Color.Transparent;
            this.Map.Properties.Appearance.Options.UseBackColor = true;
            this.Map.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.Map.Properties.ContextMenuStrip = this.mapContextMenu;
            this.Map.Properties.NullText = "  ";
            this.Map.Properties.ShowMenu = false;
            this.Map.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
            this.Map.Size = new Size(781, 640);
            this.Map.StyleController = this.mapControlLayout;
            this.Map.TabIndex = 4;
            this.Map.MouseUp += new MouseEventHandler(this.Map_MouseUp);
            this.Map.SizeChanged += new System.EventHandler(this.Map_SizeChanged);
            this.Map.KeyUp += new KeyEventHandler(this.Map_KeyUp);
            // 
            // mapContextMenu
            // 
            this.mapContextMenu.Name = "mapContextMenu";
            this.mapContextMenu.Size = new Size(61, 4);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1});
            this.layoutControlGroup1.Location = new Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new Size(784, 643);
            this.layoutControlGroup1.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Text = "layoutControlGroup1";
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.Map;
            this.layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            this.layoutControlItem1.Location = new Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlItem1.Size = new Size(782, 641);
            this.layoutControlItem1.Text = " ";
            this.layoutControlItem1.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItem1.TextSize = new Size(0, 0);
            this.layoutControlItem1.TextToControlDistance = 0;
            this.layoutControlItem1.TextVisible = false;
            // 
            // bottomPnl
            // 
            this.bottomPnl.Controls.Add(this.txtImageSize);
            this.bottomPnl.Controls.Add(this.lblImageSize);
            this.bottomPnl.Controls.Add(this.txtMouseLocation);
            this.bottomPnl.Controls.Add(this.lblMouseLocation);
            this.bottomPnl.Controls.Add(this.txtMapSize);
            this.bottomPnl.Controls.Add(this.lblMapSize);
            this.bottomPnl.Controls.Add(this.txtContainerSize);
            this.bottomPnl.Controls.Add(this.lblContainerSize);
            this.bottomPnl.Dock = DockStyle.Fill;
            this.bottomPnl.Location = new Point(0, 0);
            this.bottomPnl.Name = "bottomPnl";
            this.bottomPnl.Size = new Size(778, 32);
            this.bottomPnl.TabIndex = 2;
            // 
            // txtImageSize
            // 
            this.txtImageSize.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.txtImageSize.Location = new Point(366, 8);
            this.txtImageSize.Name = "txtImageSize";
            this.txtImageSize.Properties.ReadOnly = true;
            this.txtImageSize.Size = new Size(79, 20);
            this.txtImageSize.TabIndex = 7;
            // 
            // lblImageSize
            // 
            this.lblImageSize.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.lblImageSize.Location = new Point(305, 11);
            this.lblImageSize.Name = "lblImageSize";
            this.lblImageSize.Size = new Size(55, 13);
            this.lblImageSize.TabIndex = 6;
            this.lblImageSize.Text = "Image size:";
            // 
            // txtMouseLocation
            // 
            this.txtMouseLocation.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.txtMouseLocation.Location = new Point(532, 8);
            this.txtMouseLocation.Name = "txtMouseLocation";
            this.txtMouseLocation.Properties.ReadOnly = true;
            this.txtMouseLocation.Size = new Size(79, 20);
            this.txtMouseLocation.TabIndex = 5;
            // 
            // lblMouseLocation
            // 
            this.lblMouseLocation.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.lblMouseLocation.Location = new Point(451, 11);
            this.lblMouseLocation.Name = "lblMouseLocation";
            this.lblMouseLocation.Size = new Size(75, 13);
            this.lblMouseLocation.TabIndex = 4;
            this.lblMouseLocation.Text = "Mouse location:";
            // 
            // txtMapSize
            // 
            this.txtMapSize.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.txtMapSize.Location = new Point(221, 8);
            this.txtMapSize.Name = "txtMapSize";
            this.txtMapSize.Properties.ReadOnly = true;
            this.txtMapSize.Size = new Size(78, 20);
            this.txtMapSize.TabIndex = 3;
            // 
            // lblMapSize
            // 
            this.lblMapSize.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.lblMapSize.Location = new Point(170, 11);
            this.lblMapSize.Name = "lblMapSize";
            this.lblMapSize.Size = new Size(45, 13);
            this.lblMapSize.TabIndex = 2;
            this.lblMapSize.Text = "Map size:";
            // 
            // txtContainerSize
            // 
            this.txtContainerSize.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.txtContainerSize.Location = new Point(84, 8);
            this.txtContainerSize.Name = "txtContainerSize";
            this.txtContainerSize.Properties.ReadOnly = true;
            this.txtContainerSize.Size = new Size(80, 20);
            this.txtContainerSize.TabIndex = 1;
            // 
            // lblContainerSize
            // 
            this.lblContainerSize.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.lblContainerSize.Location = new Point(6, 11);
            this.lblContainerSize.Name = "lblContainerSize";
            this.lblContainerSize.Size = new Size(72, 13);
            this.lblContainerSize.TabIndex = 0;
            this.lblContainerSize.Text = "Container size:";
            // 
            // bottomDockPanel
            // 
            this.bottomDockPanel.Controls.Add(this.controlContainer1);
            this.bottomDockPanel.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.bottomDockPanel.ID = new System.Guid("12d5261c-cf84-4bb6-82f2-149886730ff9");
            this.bottomDockPanel.Location = new Point(197, 643);
            this.bottomDockPanel.Name = "bottomDockPanel";
            this.bottomDockPanel.Options.AllowDockFill = false;
            this.bottomDockPanel.Options.AllowDockLeft = false;
            this.bottomDockPanel.Options.AllowDockRight = false;
            this.bottomDockPanel.Options.ShowMaximizeButton = false;
            this.bottomDockPanel.Size = new Size(784, 64);
            // 
            // controlContainer1
            // 
            this.controlContainer1.Controls.Add(this.bottomPnl);
            this.controlContainer1.Location = new Point(3, 29);
            this.controlContainer1.Name = "controlContainer1";
            this.controlContainer1.Size = new Size(778, 32);
            this.controlContainer1.TabIndex = 0;
            // 
            // ucTreePanelContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = FENROBEX.Client.Winform.Properties.Resources.AddSiteMsg;
            this.Controls.Add(this.bottomDockPanel);
            this.Name = "ucTreePanelContainer";
            this.Size = new System.Drawing.Size(981, 707);
            this.Controls.SetChildIndex(this.leftDockPanel, 0);
            this.Controls.SetChildIndex(this.bottomDockPanel, 0);
            this.Controls.SetChildIndex(this.pnlFill, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelLeftDock)).EndInit();
            this.panelLeftDock.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mapControlLayout)).EndInit();
            this.mapControlLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Map.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomPnl)).EndInit();
            this.bottomPnl.ResumeLayout(false);
            this.bottomPnl.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtImageSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMouseLocation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtMapSize.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtContainerSize.Properties)).EndInit();
            this.bottomDockPanel.ResumeLayout(false);
            this.controlContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ucMainTreeList mainTreeList;
        private DevExpress.XtraLayout.LayoutControl mapControlLayout;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.PanelControl bottomPnl;
        private DevExpress.XtraEditors.TextEdit txtContainerSize;
        private DevExpress.XtraEditors.LabelControl lblContainerSize;
        private DevExpress.XtraEditors.TextEdit txtMouseLocation;
        private DevExpress.XtraEditors.LabelControl lblMouseLocation;
        private DevExpress.XtraEditors.TextEdit txtMapSize;
        private DevExpress.XtraEditors.LabelControl lblMapSize;
        private DevExpress.XtraEditors.TextEdit txtImageSize;
        private DevExpress.XtraEditors.LabelControl lblImageSize;
        private DevExpress.XtraBars.Docking.DockPanel bottomDockPanel;
        private DevExpress.XtraBars.Docking.ControlContainer controlContainer1;
        private DevExpress.XtraEditors.PictureEdit Map;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private System.Windows.Forms.ContextMenuStrip mapContextMenu;
    }
}
