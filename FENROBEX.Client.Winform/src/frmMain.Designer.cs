// MainForm
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraTreeList;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;

using System;
using System.Data;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Diagnostics; // Process Class

using FENROBEX.Logger;
// ADO.NET Includes
using FENROBEX.DBFramework;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Text;

using DevExpress.Xpo;

using System.ServiceModel;

using System.ServiceProcess;
using System.Threading;

using FENROBEX.SMS;


// Events
using FENROBEX.Client.Winform.UIElements.Main.Containers;
using FENROBEX.Client.Winform.UIElements.Security;
using FENROBEX.Client.Winform.Utils;
namespace FENROBEX.Client.Winform
{
    public partial class frmMain : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.barButtonItemRefreshAdministration = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemLockUnlockComponents = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddNode = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteNode = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddSite = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteSite = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemFENROBEXStart = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemFENROBEXStop = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemPreferences = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemUpgrade = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonStatusBar1 = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.labMode = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemPictureEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.debugStatus = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemPictureEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.statusTimeText = new DevExpress.XtraBars.BarStaticItem();
            this.MainRibbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.AppMenu = new DevExpress.XtraBars.Ribbon.ApplicationMenu(this.components);
            this.barButtonItemAbout = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemHelp = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemLogoutAll = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemExit = new DevExpress.XtraBars.BarButtonItem();
            this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.barButtonRefresh = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemSites = new DevExpress.XtraBars.BarButtonItem();
            this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
            this.barEditItem2 = new DevExpress.XtraBars.BarEditItem();
            this.barButtonRefreshJobs = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonMaintenanceFilter = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonReportingFilter = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonSystemFilter = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonAddJob = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddTemplate = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteTemplate = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonDeleteJob = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemNodesAndSites = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemTasks = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemMap = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barEditItemZoomEditor = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemZoomTrackBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemZoomTrackBar();
            this.barEditItemBrightnessEditor = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemTrackBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemTrackBar();
            this.barButtonItemEventLogger = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemMaximizeMap = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemPQZIPViewer = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemImportPQZIPs = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddUser = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteUser = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemViewUser = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddAction = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddUserGroup = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemViewGroups = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemViewActions = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemSetSecurityServer = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemCleanServers = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemComponentsWizard = new DevExpress.XtraBars.BarButtonItem();
            this.StringLogMenuClearButton = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemAddServer = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemRemoveServer = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemResetSystem = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemClearPopups = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonViewPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupRefresh = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupSystemView = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonAdminPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupRefreshAdministration = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupComponents = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupMapTools = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupJobs = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupTemplates = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupFENROBEXService = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupPreferences = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupTools = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupMaintenance = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonSecurityPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupUserGroups = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupActions = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemPictureEdit4 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsbListView = new System.Windows.Forms.ToolStripButton();
            this.tsbTreeView = new System.Windows.Forms.ToolStripButton();
            this.tsbSort = new System.Windows.Forms.ToolStripButton();
            this.tsbProperties = new System.Windows.Forms.ToolStripButton();
            this.ClockTimer = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmStripNotifyIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.defaultBarAndDockingController1 = new DevExpress.XtraBars.DefaultBarAndDockingController(this.components);
            this.pnlFormFill = new DevExpress.XtraEditors.PanelControl();
            this.lblStartTip = new DevExpress.XtraEditors.LabelControl();
            this.treeContainer = new FENROBEX.Client.Winform.UIElements.Main.Containers.ucTreeContainer();
            this.usersContainer = new FENROBEX.Client.Winform.UIElements.Security.ucUserManager();
            this.Map = new DevExpress.XtraEditors.PictureEdit();
            this.openFileDialogLanguage = new System.Windows.Forms.OpenFileDialog();
            this.openFileDialogImportPQZIP = new System.Windows.Forms.OpenFileDialog();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.hlpMainForm = new System.Windows.Forms.HelpProvider();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.barButtonItemEditConfig = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainRibbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AppMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTrackBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Map.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.SuspendLayout();
            // 
            // barButtonItemRefreshAdministration
            // 
            this.barButtonItemRefreshAdministration.Caption = "Refresh";
            this.barButtonItemRefreshAdministration.Id = 48;
            this.barButtonItemRefreshAdministration.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemRefreshAdministration.LargeGlyph")));
            this.barButtonItemRefreshAdministration.LargeWidth = 85;
            this.barButtonItemRefreshAdministration.Name = "barButtonItemRefreshAdministration";
            this.barButtonItemRefreshAdministration.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemRefreshAdministration_ItemClick);
            // 
            // barButtonItemLockUnlockComponents
            // 
            this.barButtonItemLockUnlockComponents.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.barButtonItemLockUnlockComponents.Caption = "Locked Drag";
            this.barButtonItemLockUnlockComponents.Glyph = global::FENROBEX.Client.Winform.Properties.Resources.DragNDropLock_32x32;
            this.barButtonItemLockUnlockComponents.Hint = "Click to unlock the components and enable Drag and Drop";
            this.barButtonItemLockUnlockComponents.Id = 49;
            this.barButtonItemLockUnlockComponents.LargeGlyph = global::FENROBEX.Client.Winform.Properties.Resources.DragNDropUnlocked_32x32;
            this.barButtonItemLockUnlockComponents.LargeWidth = 85;
            this.barButtonItemLockUnlockComponents.Name = "barButtonItemLockUnlockComponents";
            this.barButtonItemLockUnlockComponents.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemLockUnlockComponents.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemLockUnlockComponents_ItemClick);
            // 
            // barButtonItemAddNode
            // 
            this.barButtonItemAddNode.Caption = "Add Node";
            this.barButtonItemAddNode.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddNode.Glyph")));
            this.barButtonItemAddNode.Hint = "Add Node";
            this.barButtonItemAddNode.Id = 5;
            this.barButtonItemAddNode.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddNode.LargeGlyph")));
            this.barButtonItemAddNode.LargeWidth = 85;
            this.barButtonItemAddNode.Name = "barButtonItemAddNode";
            this.barButtonItemAddNode.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAddNode_ItemClick);
            // 
            // barButtonItemDeleteNode
            // 
            this.barButtonItemDeleteNode.Caption = "Delete Node";
            this.barButtonItemDeleteNode.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemDeleteNode.Glyph")));
            this.barButtonItemDeleteNode.Hint = "Delete Node";
            this.barButtonItemDeleteNode.Id = 6;
            this.barButtonItemDeleteNode.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemDeleteNode.LargeGlyph")));
            this.barButtonItemDeleteNode.LargeWidth = 85;
            this.barButtonItemDeleteNode.Name = "barButtonItemDeleteNode";
            this.barButtonItemDeleteNode.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeleteNode_ItemClick);
            // 
            // barButtonItemAddSite
            // 
            this.barButtonItemAddSite.Caption = "Add Site";
            this.barButtonItemAddSite.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddSite.Glyph")));
            this.barButtonItemAddSite.Hint = "Add Site";
            this.barButtonItemAddSite.Id = 7;
            this.barButtonItemAddSite.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddSite.LargeGlyph")));
            this.barButtonItemAddSite.LargeWidth = 85;
            this.barButtonItemAddSite.Name = "barButtonItemAddSite";
            this.barButtonItemAddSite.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAddSite_ItemClick);
            // 
            // barButtonItemDeleteSite
            // 
            this.barButtonItemDeleteSite.Caption = "Delete Site";
            this.barButtonItemDeleteSite.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemDeleteSite.Glyph")));
            this.barButtonItemDeleteSite.Hint = "Delete Site";
            this.barButtonItemDeleteSite.Id = 8;
            this.barButtonItemDeleteSite.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemDeleteSite.LargeGlyph")));
            this.barButtonItemDeleteSite.LargeWidth = 85;
            this.barButtonItemDeleteSite.Name = "barButtonItemDeleteSite";
            this.barButtonItemDeleteSite.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeleteSite_ItemClick);
            // 
            // barButtonItemFENROBEXStart
            // 
            this.barButtonItemFENROBEXStart.Caption = "Start";
            this.barButtonItemFENROBEXStart.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemFENROBEXStart.Glyph")));
            this.barButtonItemFENROBEXStart.Hint = "Start FENROBEX service";
            this.barButtonItemFENROBEXStart.Id = 10;
            this.barButtonItemFENROBEXStart.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemFENROBEXStart.LargeGlyph")));
            this.barButtonItemFENROBEXStart.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemFENROBEXStart.Name = "barButtonItemFENROBEXStart";
            this.barButtonItemFENROBEXStart.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemFENROBEXStart.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemFENROBEXStart_ItemClick);
            // 
            // barButtonItemFENROBEXStop
            // 
            this.barButtonItemFENROBEXStop.Caption = "Stop";
            this.barButtonItemFENROBEXStop.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemFENROBEXStop.Glyph")));
            this.barButtonItemFENROBEXStop.Hint = "Stop FENROBEX Service";
            this.barButtonItemFENROBEXStop.Id = 11;
            this.barButtonItemFENROBEXStop.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemFENROBEXStop.LargeGlyph")));
            this.barButtonItemFENROBEXStop.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemFENROBEXStop.Name = "barButtonItemFENROBEXStop";
            this.barButtonItemFENROBEXStop.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemFENROBEXStop.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemFENROBEXStop_ItemClick);
            // 
            // barButtonItemPreferences
            // 
            this.barButtonItemPreferences.Caption = "Preferences";
            this.barButtonItemPreferences.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemPreferences.Glyph")));
            this.barButtonItemPreferences.Hint = "Preferences";
            this.barButtonItemPreferences.Id = 12;
            this.barButtonItemPreferences.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemPreferences.LargeGlyph")));
            this.barButtonItemPreferences.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemPreferences.Name = "barButtonItemPreferences";
            this.barButtonItemPreferences.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemPreferences.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemPreferences_ItemClick);
            // 
            // barButtonItemUpgrade
            // 
            this.barButtonItemUpgrade.Caption = "Upgrade";
            this.barButtonItemUpgrade.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemUpgrade.Glyph")));
            this.barButtonItemUpgrade.Hint = "Upgrade components";
            this.barButtonItemUpgrade.Id = 9;
            this.barButtonItemUpgrade.Name = "barButtonItemUpgrade";
            this.barButtonItemUpgrade.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.barButtonItemUpgrade.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemUpgrade_ItemClick);
            // 
            // ribbonStatusBar1
            // 
            this.ribbonStatusBar1.ItemLinks.Add(this.labMode);
            this.ribbonStatusBar1.ItemLinks.Add(this.debugStatus);
            this.ribbonStatusBar1.ItemLinks.Add(this.statusTimeText, true);
            this.ribbonStatusBar1.Location = new System.Drawing.Point(0, 624);
            this.ribbonStatusBar1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.ribbonStatusBar1.Name = "ribbonStatusBar1";
            this.ribbonStatusBar1.Ribbon = this.MainRibbonControl;
            this.ribbonStatusBar1.Size = new System.Drawing.Size(1094, 25);
            // 
            // labMode
            // 
            this.labMode.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.labMode.Edit = this.repositoryItemPictureEdit3;
            this.labMode.Glyph = ((System.Drawing.Image)(resources.GetObject("labMode.Glyph")));
            this.labMode.Id = 79;
            this.labMode.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("labMode.LargeGlyph")));
            this.labMode.Name = "labMode";
            this.labMode.Width = 0;
            // 
            // repositoryItemPictureEdit3
            // 
            this.repositoryItemPictureEdit3.Name = "repositoryItemPictureEdit3";
            this.repositoryItemPictureEdit3.UseParentBackground = true;
            // 
            // debugStatus
            // 
            this.debugStatus.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.debugStatus.Edit = this.repositoryItemPictureEdit2;
            this.debugStatus.EditValue = "";
            this.debugStatus.Glyph = ((System.Drawing.Image)(resources.GetObject("debugStatus.Glyph")));
            this.debugStatus.Hint = "Debug mode is ON";
            this.debugStatus.Id = 61;
            this.debugStatus.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("debugStatus.LargeGlyph")));
            this.debugStatus.Name = "debugStatus";
            this.debugStatus.Width = 0;
            // 
            // repositoryItemPictureEdit2
            // 
            this.repositoryItemPictureEdit2.AllowFocused = false;
            this.repositoryItemPictureEdit2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.repositoryItemPictureEdit2.Name = "repositoryItemPictureEdit2";
            this.repositoryItemPictureEdit2.ReadOnly = true;
            this.repositoryItemPictureEdit2.ShowMenu = false;
            this.repositoryItemPictureEdit2.UseParentBackground = true;
            // 
            // statusTimeText
            // 
            this.statusTimeText.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.statusTimeText.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.statusTimeText.Appearance.Options.UseForeColor = true;
            this.statusTimeText.Caption = "Client time:";
            this.statusTimeText.Id = 29;
            this.statusTimeText.Name = "statusTimeText";
            this.statusTimeText.TextAlignment = System.Drawing.StringAlignment.Near;
            this.statusTimeText.ItemDoubleClick += new DevExpress.XtraBars.ItemClickEventHandler(this.statusTimeText_ItemDoubleClick);
            // 
            // MainRibbonControl
            // 
            this.MainRibbonControl.ApplicationButtonDropDownControl = this.AppMenu;
            this.MainRibbonControl.ApplicationButtonText = null;
            this.MainRibbonControl.ApplicationIcon = ((System.Drawing.Bitmap)(resources.GetObject("MainRibbonControl.ApplicationIcon")));
            this.MainRibbonControl.AutoSizeItems = true;
            this.MainRibbonControl.BackColor = System.Drawing.Color.White;
            this.MainRibbonControl.Controller = this.barAndDockingController1;
            this.MainRibbonControl.ExpandCollapseItem.Id = 0;
            this.MainRibbonControl.ExpandCollapseItem.Name = "";
            this.MainRibbonControl.ExpandCollapseItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText;
            this.MainRibbonControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MainRibbonControl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.MainRibbonControl.Images = this.imageList1;
            this.MainRibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.MainRibbonControl.ExpandCollapseItem,
            this.barButtonRefresh,
            this.barButtonItemSites,
            this.barButtonItemAddNode,
            this.barButtonItemDeleteNode,
            this.barButtonItemAddSite,
            this.barButtonItemDeleteSite,
            this.barButtonItemUpgrade,
            this.barButtonItemFENROBEXStart,
            this.barButtonItemFENROBEXStop,
            this.barButtonItemPreferences,
            this.barButtonItemAbout,
            this.barButtonItemHelp,
            this.barButtonItemExit,
            this.statusTimeText,
            this.barEditItem1,
            this.barEditItem2,
            this.barButtonRefreshJobs,
            this.barButtonMaintenanceFilter,
            this.barButtonReportingFilter,
            this.barButtonSystemFilter,
            this.barButtonAddJob,
            this.barButtonItemAddTemplate,
            this.barButtonItemDeleteTemplate,
            this.barButtonDeleteJob,
            this.barButtonItemRefreshAdministration,
            this.barButtonItemLockUnlockComponents,
            this.barButtonItemNodesAndSites,
            this.barButtonItemTasks,
            this.barButtonItemMap,
            this.barButtonItem1,
            this.barEditItemZoomEditor,
            this.barEditItemBrightnessEditor,
            this.barButtonItemEventLogger,
            this.debugStatus,
            this.barButtonItemMaximizeMap,
            this.barButtonItemPQZIPViewer,
            this.barButtonItemImportPQZIPs,
            this.barButtonItemAddUser,
            this.barButtonItemDeleteUser,
            this.barButtonItemViewUser,
            this.barButtonItemAddAction,
            this.barButtonItemAddUserGroup,
            this.barButtonItemViewGroups,
            this.barButtonItemViewActions,
            this.barButtonItemSetSecurityServer,
            this.barButtonItemLogoutAll,
            this.labMode,
            this.barButtonItemCleanServers,
            this.barButtonItemComponentsWizard,
            this.StringLogMenuClearButton,
            this.barButtonItemAddServer,
            this.barButtonItemRemoveServer,
            this.barButtonItemResetSystem,
            this.barButtonItemClearPopups,
            this.barButtonItemEditConfig});
            this.MainRibbonControl.LargeImages = this.imageList1;
            this.MainRibbonControl.Location = new System.Drawing.Point(0, 0);
            this.MainRibbonControl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MainRibbonControl.MaxItemId = 133;
            this.MainRibbonControl.Name = "MainRibbonControl";
            this.MainRibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonViewPage,
            this.ribbonAdminPage,
            this.ribbonSecurityPage});
            this.MainRibbonControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemZoomTrackBar1,
            this.repositoryItemTrackBar1,
            this.repositoryItemPictureEdit1,
            this.repositoryItemPictureEdit2,
            this.repositoryItemPictureEdit3,
            this.repositoryItemTextEdit1,
            this.repositoryItemPictureEdit4});
            this.MainRibbonControl.SelectedPage = this.ribbonAdminPage;
            this.MainRibbonControl.ShowToolbarCustomizeItem = false;
            this.MainRibbonControl.Size = new System.Drawing.Size(1094, 151);
            this.MainRibbonControl.StatusBar = this.ribbonStatusBar1;
            this.MainRibbonControl.Toolbar.ShowCustomizeItem = false;
            this.MainRibbonControl.TransparentEditors = true;
            this.MainRibbonControl.ShowCustomizationMenu += new DevExpress.XtraBars.Ribbon.RibbonCustomizationMenuEventHandler(this.MainRibbonControl_ShowCustomizationMenu);
            this.MainRibbonControl.SelectedPageChanged += new System.EventHandler(this.MainRibbonControl_SelectedPageChanged);
            // 
            // AppMenu
            // 
            this.AppMenu.BottomPaneControlContainer = null;
            this.AppMenu.ItemLinks.Add(this.barButtonItemAbout);
            this.AppMenu.ItemLinks.Add(this.barButtonItemHelp);
            this.AppMenu.ItemLinks.Add(this.barButtonItemLogoutAll, true);
            this.AppMenu.ItemLinks.Add(this.barButtonItemExit, true);
            this.AppMenu.MenuAppearance.Menu.Font = ((System.Drawing.Font)(new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)))));
            this.AppMenu.MenuAppearance.Menu.Options.UseFont = true;
            this.AppMenu.MenuDrawMode = DevExpress.XtraBars.MenuDrawMode.SmallImagesText;
            this.AppMenu.Name = "AppMenu";
            this.AppMenu.Ribbon = this.MainRibbonControl;
            this.AppMenu.RightPaneControlContainer = null;
            this.AppMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.AppMenu_BeforePopup);
            // 
            // barButtonItemAbout
            // 
            this.barButtonItemAbout.Caption = "About";
            this.barButtonItemAbout.Id = 22;
            this.barButtonItemAbout.Name = "barButtonItemAbout";
            this.barButtonItemAbout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAbout_ItemClick);
            // 
            // barButtonItemHelp
            // 
            this.barButtonItemHelp.Caption = "Help";
            this.barButtonItemHelp.Glyph = global::FENROBEX.Client.Winform.Properties.Resources.Help_32x32;
            this.barButtonItemHelp.Id = 23;
            this.barButtonItemHelp.LargeGlyph = global::FENROBEX.Client.Winform.Properties.Resources.Help_32x32;
            this.barButtonItemHelp.Name = "barButtonItemHelp";
            this.barButtonItemHelp.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemHelp_ItemClick);
            // 
            // barButtonItemLogoutAll
            // 
            this.barButtonItemLogoutAll.Caption = "Log out all";
            this.barButtonItemLogoutAll.Id = 77;
            this.barButtonItemLogoutAll.Name = "barButtonItemLogoutAll";
            this.barButtonItemLogoutAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemLogoutAll_ItemClick);
            // 
            // barButtonItemExit
            // 
            this.barButtonItemExit.Caption = "Exit";
            this.barButtonItemExit.Id = 24;
            this.barButtonItemExit.Name = "barButtonItemExit";
            this.barButtonItemExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemExit_ItemClick);
            // 
            // barAndDockingController1
            // 
            this.barAndDockingController1.AppearancesBar.Bar.BackColor = System.Drawing.Color.White;
            this.barAndDockingController1.AppearancesBar.Bar.Font = ((System.Drawing.Font)(new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)))));
            this.barAndDockingController1.AppearancesBar.Bar.Options.UseBackColor = true;
            this.barAndDockingController1.AppearancesBar.Bar.Options.UseFont = true;
            this.barAndDockingController1.AppearancesBar.ItemsFont = ((System.Drawing.Font)(new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World)));
            this.barAndDockingController1.AppearancesBar.MainMenu.Options.UseTextOptions = true;
            this.barAndDockingController1.AppearancesBar.MainMenu.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.barAndDockingController1.AppearancesBar.StatusBar.BackColor = System.Drawing.Color.Black;
            this.barAndDockingController1.AppearancesBar.StatusBar.BackColor2 = System.Drawing.Color.Black;
            this.barAndDockingController1.AppearancesBar.StatusBar.Font = ((System.Drawing.Font)(new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)))));
            this.barAndDockingController1.AppearancesBar.StatusBar.Options.UseBackColor = true;
            this.barAndDockingController1.AppearancesBar.StatusBar.Options.UseFont = true;
            this.barAndDockingController1.AppearancesBar.SubMenu.Menu.Options.UseTextOptions = true;
            this.barAndDockingController1.AppearancesBar.SubMenu.Menu.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.barAndDockingController1.AppearancesRibbon.FormCaption.Font = ((System.Drawing.Font)(new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)))));
            this.barAndDockingController1.AppearancesRibbon.FormCaption.ForeColor = System.Drawing.Color.SandyBrown;
            this.barAndDockingController1.AppearancesRibbon.FormCaption.Options.UseFont = true;
            this.barAndDockingController1.AppearancesRibbon.FormCaption.Options.UseForeColor = true;
            this.barAndDockingController1.AppearancesRibbon.FormCaption.Options.UseTextOptions = true;
            this.barAndDockingController1.AppearancesRibbon.FormCaption.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.barAndDockingController1.AppearancesRibbon.FormCaptionForeColor2 = System.Drawing.Color.White;
            this.barAndDockingController1.AppearancesRibbon.FormCaptionForeColorInactive = System.Drawing.Color.White;
            this.barAndDockingController1.AppearancesRibbon.Gallery.GroupCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.barAndDockingController1.AppearancesRibbon.Gallery.GroupCaption.Options.UseBackColor = true;
            this.barAndDockingController1.AppearancesRibbon.Gallery.ItemDescription.Font = ((System.Drawing.Font)(new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)))));
            this.barAndDockingController1.AppearancesRibbon.Gallery.ItemDescription.Options.UseFont = true;
            this.barAndDockingController1.AppearancesRibbon.Item.BackColor = System.Drawing.Color.White;
            this.barAndDockingController1.AppearancesRibbon.Item.Font = ((System.Drawing.Font)(new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)))));
            this.barAndDockingController1.AppearancesRibbon.Item.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(233)))), ((int)(((byte)(156)))), ((int)(((byte)(91)))));
            this.barAndDockingController1.AppearancesRibbon.Item.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.barAndDockingController1.AppearancesRibbon.Item.Options.UseBackColor = true;
            this.barAndDockingController1.AppearancesRibbon.Item.Options.UseFont = true;
            this.barAndDockingController1.AppearancesRibbon.Item.Options.UseForeColor = true;
            this.barAndDockingController1.AppearancesRibbon.Item.Options.UseTextOptions = true;
            this.barAndDockingController1.AppearancesRibbon.Item.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.barAndDockingController1.AppearancesRibbon.ItemDisabled.Font = ((System.Drawing.Font)(new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)))));
            this.barAndDockingController1.AppearancesRibbon.ItemDisabled.Options.UseFont = true;
            this.barAndDockingController1.AppearancesRibbon.ItemDisabled.Options.UseTextOptions = true;
            this.barAndDockingController1.AppearancesRibbon.ItemDisabled.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.barAndDockingController1.AppearancesRibbon.PageGroupCaption.BackColor = System.Drawing.Color.White;
            this.barAndDockingController1.AppearancesRibbon.PageGroupCaption.Font = ((System.Drawing.Font)(new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)))));
            this.barAndDockingController1.AppearancesRibbon.PageGroupCaption.ForeColor = System.Drawing.Color.Black;
            this.barAndDockingController1.AppearancesRibbon.PageGroupCaption.Options.UseBackColor = true;
            this.barAndDockingController1.AppearancesRibbon.PageGroupCaption.Options.UseFont = true;
            this.barAndDockingController1.AppearancesRibbon.PageGroupCaption.Options.UseForeColor = true;
            this.barAndDockingController1.AppearancesRibbon.PageHeader.BackColor = System.Drawing.Color.White;
            this.barAndDockingController1.AppearancesRibbon.PageHeader.Font = ((System.Drawing.Font)(new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)))));
            this.barAndDockingController1.AppearancesRibbon.PageHeader.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.barAndDockingController1.AppearancesRibbon.PageHeader.Options.UseBackColor = true;
            this.barAndDockingController1.AppearancesRibbon.PageHeader.Options.UseFont = true;
            this.barAndDockingController1.LookAndFeel.SkinName = "FENROBEXDefault";
            this.barAndDockingController1.PaintStyleName = "Skin";
            this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Refresh.jpg");
            this.imageList1.Images.SetKeyName(1, "TreeView.jpg");
            this.imageList1.Images.SetKeyName(2, "ListView.jpg");
            this.imageList1.Images.SetKeyName(3, "Search.jpg");
            this.imageList1.Images.SetKeyName(4, "Sort.jpg");
            this.imageList1.Images.SetKeyName(5, "Properties.jpg");
            // 
            // barButtonRefresh
            // 
            this.barButtonRefresh.Caption = "Refresh";
            this.barButtonRefresh.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonRefresh.Glyph")));
            this.barButtonRefresh.Hint = "Refresh (F5)";
            this.barButtonRefresh.Id = 0;
            this.barButtonRefresh.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonRefresh.LargeGlyph")));
            this.barButtonRefresh.LargeWidth = 85;
            this.barButtonRefresh.Name = "barButtonRefresh";
            this.barButtonRefresh.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonRefresh_ItemClick);
            // 
            // barButtonItemSites
            // 
            this.barButtonItemSites.Id = 33;
            this.barButtonItemSites.Name = "barButtonItemSites";
            // 
            // barEditItem1
            // 
            this.barEditItem1.Edit = null;
            this.barEditItem1.Id = 50;
            this.barEditItem1.Name = "barEditItem1";
            // 
            // barEditItem2
            // 
            this.barEditItem2.Edit = null;
            this.barEditItem2.Id = 51;
            this.barEditItem2.Name = "barEditItem2";
            // 
            // barButtonRefreshJobs
            // 
            this.barButtonRefreshJobs.Caption = "Refresh";
            this.barButtonRefreshJobs.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonRefreshJobs.Glyph")));
            this.barButtonRefreshJobs.Id = 37;
            this.barButtonRefreshJobs.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonRefreshJobs.LargeGlyph")));
            this.barButtonRefreshJobs.LargeWidth = 85;
            this.barButtonRefreshJobs.Name = "barButtonRefreshJobs";
            this.barButtonRefreshJobs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonRefreshJobs_ItemClick);
            // 
            // barButtonMaintenanceFilter
            // 
            this.barButtonMaintenanceFilter.Caption = "Maintenance";
            this.barButtonMaintenanceFilter.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonMaintenanceFilter.Glyph")));
            this.barButtonMaintenanceFilter.Id = 38;
            this.barButtonMaintenanceFilter.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonMaintenanceFilter.LargeGlyph")));
            this.barButtonMaintenanceFilter.Name = "barButtonMaintenanceFilter";
            // 
            // barButtonReportingFilter
            // 
            this.barButtonReportingFilter.Caption = "Reporting";
            this.barButtonReportingFilter.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonReportingFilter.Glyph")));
            this.barButtonReportingFilter.Id = 39;
            this.barButtonReportingFilter.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonReportingFilter.LargeGlyph")));
            this.barButtonReportingFilter.Name = "barButtonReportingFilter";
            // 
            // barButtonSystemFilter
            // 
            this.barButtonSystemFilter.Caption = "System";
            this.barButtonSystemFilter.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonSystemFilter.Glyph")));
            this.barButtonSystemFilter.Id = 40;
            this.barButtonSystemFilter.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonSystemFilter.LargeGlyph")));
            this.barButtonSystemFilter.Name = "barButtonSystemFilter";
            // 
            // barButtonAddJob
            // 
            this.barButtonAddJob.Caption = "Add Job";
            this.barButtonAddJob.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonAddJob.Glyph")));
            this.barButtonAddJob.Id = 44;
            this.barButtonAddJob.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonAddJob.LargeGlyph")));
            this.barButtonAddJob.LargeWidth = 75;
            this.barButtonAddJob.Name = "barButtonAddJob";
            this.barButtonAddJob.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonAddJob.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonAddJob_ItemClick);
            // 
            // barButtonItemAddTemplate
            // 
            this.barButtonItemAddTemplate.Caption = "Add Template";
            this.barButtonItemAddTemplate.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddTemplate.Glyph")));
            this.barButtonItemAddTemplate.Id = 45;
            this.barButtonItemAddTemplate.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddTemplate.LargeGlyph")));
            this.barButtonItemAddTemplate.LargeWidth = 100;
            this.barButtonItemAddTemplate.Name = "barButtonItemAddTemplate";
            this.barButtonItemAddTemplate.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemAddTemplate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAddTemplate_ItemClick);
            // 
            // barButtonItemDeleteTemplate
            // 
            this.barButtonItemDeleteTemplate.Caption = "Delete Template";
            this.barButtonItemDeleteTemplate.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemDeleteTemplate.Glyph")));
            this.barButtonItemDeleteTemplate.Id = 46;
            this.barButtonItemDeleteTemplate.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemDeleteTemplate.LargeGlyph")));
            this.barButtonItemDeleteTemplate.LargeWidth = 100;
            this.barButtonItemDeleteTemplate.Name = "barButtonItemDeleteTemplate";
            this.barButtonItemDeleteTemplate.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemDeleteTemplate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeleteTemplate_ItemClick);
            // 
            // barButtonDeleteJob
            // 
            this.barButtonDeleteJob.Caption = "Delete Job";
            this.barButtonDeleteJob.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonDeleteJob.Glyph")));
            this.barButtonDeleteJob.Id = 47;
            this.barButtonDeleteJob.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonDeleteJob.LargeGlyph")));
            this.barButtonDeleteJob.LargeWidth = 75;
            this.barButtonDeleteJob.Name = "barButtonDeleteJob";
            this.barButtonDeleteJob.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonDeleteJob.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonDeleteJob_ItemClick);
            // 
            // barButtonItemNodesAndSites
            // 
            this.barButtonItemNodesAndSites.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.barButtonItemNodesAndSites.Caption = "Nodes/Sites";
            this.barButtonItemNodesAndSites.Hint = "Nodes and Sites view";
            this.barButtonItemNodesAndSites.Id = 52;
            this.barButtonItemNodesAndSites.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemNodesAndSites.LargeGlyph")));
            this.barButtonItemNodesAndSites.LargeWidth = 85;
            this.barButtonItemNodesAndSites.Name = "barButtonItemNodesAndSites";
            this.barButtonItemNodesAndSites.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemNodesAndSites.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemNodesAndSites_ItemClick);
            // 
            // barButtonItemTasks
            // 
            this.barButtonItemTasks.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.barButtonItemTasks.Caption = "Tasks";
            this.barButtonItemTasks.Hint = "Tasks view";
            this.barButtonItemTasks.Id = 53;
            this.barButtonItemTasks.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemTasks.LargeGlyph")));
            this.barButtonItemTasks.LargeWidth = 85;
            this.barButtonItemTasks.Name = "barButtonItemTasks";
            this.barButtonItemTasks.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemTasks.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemTasks_ItemClick);
            // 
            // barButtonItemMap
            // 
            this.barButtonItemMap.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.barButtonItemMap.Caption = "Map";
            this.barButtonItemMap.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemMap.Glyph")));
            this.barButtonItemMap.Hint = "Map View";
            this.barButtonItemMap.Id = 54;
            this.barButtonItemMap.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemMap.LargeGlyph")));
            this.barButtonItemMap.LargeWidth = 85;
            this.barButtonItemMap.Name = "barButtonItemMap";
            this.barButtonItemMap.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemMap.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemMap_ItemClick);
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 55;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // barEditItemZoomEditor
            // 
            this.barEditItemZoomEditor.Caption = "Zoom";
            this.barEditItemZoomEditor.Edit = this.repositoryItemZoomTrackBar1;
            this.barEditItemZoomEditor.Id = 56;
            this.barEditItemZoomEditor.Name = "barEditItemZoomEditor";
            this.barEditItemZoomEditor.Width = 100;
            // 
            // repositoryItemZoomTrackBar1
            // 
            this.repositoryItemZoomTrackBar1.Maximum = 5;
            this.repositoryItemZoomTrackBar1.Name = "repositoryItemZoomTrackBar1";
            this.repositoryItemZoomTrackBar1.ScrollThumbStyle = DevExpress.XtraEditors.Repository.ScrollThumbStyle.ArrowDownRight;
            this.repositoryItemZoomTrackBar1.ShowValueToolTip = true;
            this.repositoryItemZoomTrackBar1.UseParentBackground = true;
            this.repositoryItemZoomTrackBar1.ValueChanged += new System.EventHandler(this.repositoryItemZoomTrackBar1_ValueChanged);
            // 
            // barEditItemBrightnessEditor
            // 
            this.barEditItemBrightnessEditor.Caption = "Brightness";
            this.barEditItemBrightnessEditor.Edit = this.repositoryItemTrackBar1;
            this.barEditItemBrightnessEditor.Id = 57;
            this.barEditItemBrightnessEditor.Name = "barEditItemBrightnessEditor";
            this.barEditItemBrightnessEditor.Width = 100;
            // 
            // repositoryItemTrackBar1
            // 
            this.repositoryItemTrackBar1.Name = "repositoryItemTrackBar1";
            this.repositoryItemTrackBar1.UseParentBackground = true;
            this.repositoryItemTrackBar1.ValueChanged += new System.EventHandler(this.repositoryItemTrackBar1_ValueChanged);
            // 
            // barButtonItemEventLogger
            // 
            this.barButtonItemEventLogger.Caption = "Event Logger";
            this.barButtonItemEventLogger.Id = 58;
            this.barButtonItemEventLogger.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemEventLogger.LargeGlyph")));
            this.barButtonItemEventLogger.LargeWidth = 85;
            this.barButtonItemEventLogger.Name = "barButtonItemEventLogger";
            // 
            // barButtonItemMaximizeMap
            // 
            this.barButtonItemMaximizeMap.Caption = "Maximize Map";
            this.barButtonItemMaximizeMap.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemMaximizeMap.Glyph")));
            this.barButtonItemMaximizeMap.Hint = "Maximize Map";
            this.barButtonItemMaximizeMap.Id = 63;
            this.barButtonItemMaximizeMap.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemMaximizeMap.LargeGlyph")));
            this.barButtonItemMaximizeMap.LargeWidth = 85;
            this.barButtonItemMaximizeMap.Name = "barButtonItemMaximizeMap";
            this.barButtonItemMaximizeMap.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemMaximizeMap.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemMaximizeMap_ItemClick);
            // 
            // barButtonItemPQZIPViewer
            // 
            this.barButtonItemPQZIPViewer.Appearance.Font = ((System.Drawing.Font)(new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)))));
            this.barButtonItemPQZIPViewer.Appearance.Options.UseFont = true;
            this.barButtonItemPQZIPViewer.Caption = "PQZIP Viewer";
            this.barButtonItemPQZIPViewer.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemPQZIPViewer.Glyph")));
            this.barButtonItemPQZIPViewer.Hint = "PQZIP Viewer to read PQZIP files";
            this.barButtonItemPQZIPViewer.Id = 64;
            this.barButtonItemPQZIPViewer.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemPQZIPViewer.LargeGlyph")));
            this.barButtonItemPQZIPViewer.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemPQZIPViewer.Name = "barButtonItemPQZIPViewer";
            this.barButtonItemPQZIPViewer.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemPQZIPViewer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemPQZIPViewer_ItemClick);
            // 
            // barButtonItemImportPQZIPs
            // 
            this.barButtonItemImportPQZIPs.Caption = "Import PQZIPs";
            this.barButtonItemImportPQZIPs.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemImportPQZIPs.Glyph")));
            this.barButtonItemImportPQZIPs.Hint = "Import PQZIP files";
            this.barButtonItemImportPQZIPs.Id = 65;
            this.barButtonItemImportPQZIPs.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemImportPQZIPs.LargeGlyph")));
            this.barButtonItemImportPQZIPs.LargeWidth = 85;
            this.barButtonItemImportPQZIPs.Name = "barButtonItemImportPQZIPs";
            this.barButtonItemImportPQZIPs.DownChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem_DownChanged);
            this.barButtonItemImportPQZIPs.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemImportPQZIPs_ItemClick);
            // 
            // barButtonItemAddUser
            // 
            this.barButtonItemAddUser.Caption = "Add User";
            this.barButtonItemAddUser.Id = 68;
            this.barButtonItemAddUser.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddUser.LargeGlyph")));
            this.barButtonItemAddUser.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemAddUser.Name = "barButtonItemAddUser";
            // 
            // barButtonItemDeleteUser
            // 
            this.barButtonItemDeleteUser.Caption = "Delete User";
            this.barButtonItemDeleteUser.Id = 69;
            this.barButtonItemDeleteUser.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemDeleteUser.LargeGlyph")));
            this.barButtonItemDeleteUser.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemDeleteUser.Name = "barButtonItemDeleteUser";
            // 
            // barButtonItemViewUser
            // 
            this.barButtonItemViewUser.Caption = "View Users";
            this.barButtonItemViewUser.Id = 70;
            this.barButtonItemViewUser.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemViewUser.LargeGlyph")));
            this.barButtonItemViewUser.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemViewUser.Name = "barButtonItemViewUser";
            // 
            // barButtonItemAddAction
            // 
            this.barButtonItemAddAction.Caption = "Add Action";
            this.barButtonItemAddAction.Id = 71;
            this.barButtonItemAddAction.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddAction.LargeGlyph")));
            this.barButtonItemAddAction.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemAddAction.Name = "barButtonItemAddAction";
            this.barButtonItemAddAction.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAddAction_ItemClick);
            // 
            // barButtonItemAddUserGroup
            // 
            this.barButtonItemAddUserGroup.Caption = "Add User Group";
            this.barButtonItemAddUserGroup.Id = 72;
            this.barButtonItemAddUserGroup.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemAddUserGroup.LargeGlyph")));
            this.barButtonItemAddUserGroup.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemAddUserGroup.Name = "barButtonItemAddUserGroup";
            this.barButtonItemAddUserGroup.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAddUserGroup_ItemClick);
            // 
            // barButtonItemViewGroups
            // 
            this.barButtonItemViewGroups.Caption = "View User Groups";
            this.barButtonItemViewGroups.Id = 73;
            this.barButtonItemViewGroups.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemViewGroups.LargeGlyph")));
            this.barButtonItemViewGroups.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemViewGroups.Name = "barButtonItemViewGroups";
            this.barButtonItemViewGroups.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemViewGroups_ItemClick);
            // 
            // barButtonItemViewActions
            // 
            this.barButtonItemViewActions.Caption = "View Actions";
            this.barButtonItemViewActions.Id = 74;
            this.barButtonItemViewActions.Name = "barButtonItemViewActions";
            // 
            // barButtonItemSetSecurityServer
            // 
            this.barButtonItemSetSecurityServer.Caption = "Change Server";
            this.barButtonItemSetSecurityServer.Id = 75;
            this.barButtonItemSetSecurityServer.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemSetSecurityServer.LargeGlyph")));
            this.barButtonItemSetSecurityServer.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemSetSecurityServer.Name = "barButtonItemSetSecurityServer";
            // 
            // barButtonItemCleanServers
            // 
            this.barButtonItemCleanServers.Caption = "Clean Servers";
            this.barButtonItemCleanServers.Glyph = global::FENROBEX.Client.Winform.Properties.Resources.CleanServers_32x32;
            this.barButtonItemCleanServers.Hint = "Removes unidentified servers from the configuration file.";
            this.barButtonItemCleanServers.Id = 82;
            this.barButtonItemCleanServers.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemCleanServers.LargeGlyph")));
            this.barButtonItemCleanServers.LargeWidth = 85;
            this.barButtonItemCleanServers.Name = "barButtonItemCleanServers";
            this.barButtonItemCleanServers.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemCleanServers_ItemClick);
            // 
            // barButtonItemComponentsWizard
            // 
            this.barButtonItemComponentsWizard.Caption = "Wizard";
            this.barButtonItemComponentsWizard.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemComponentsWizard.Glyph")));
            this.barButtonItemComponentsWizard.Id = 96;
            this.barButtonItemComponentsWizard.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItemComponentsWizard.LargeGlyph")));
            this.barButtonItemComponentsWizard.LargeWidth = 85;
            this.barButtonItemComponentsWizard.Name = "barButtonItemComponentsWizard";
            this.barButtonItemComponentsWizard.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemComponentsWizard_ItemClick);
            // 
            // StringLogMenuClearButton
            // 
            this.StringLogMenuClearButton.Caption = "Clear Log";
            this.StringLogMenuClearButton.Id = 109;
            this.StringLogMenuClearButton.Name = "StringLogMenuClearButton";
            // 
            // barButtonItemAddServer
            // 
            this.barButtonItemAddServer.Caption = "Add Server";
            this.barButtonItemAddServer.Glyph = Properties.Resources.AddServer_32x32;
            this.barButtonItemAddServer.Hint = "Add Server";
            this.barButtonItemAddServer.Id = 114;
            this.barButtonItemAddServer.LargeGlyph = Properties.Resources.AddServer_32x32;
            this.barButtonItemAddServer.LargeWidth = 85;
            this.barButtonItemAddServer.Name = "barButtonItemAddServer";
            this.barButtonItemAddServer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemAddServer_ItemClick);
            // 
            // barButtonItemRemoveServer
            // 
            this.barButtonItemRemoveServer.Caption = "Delete Server";
            this.barButtonItemRemoveServer.Glyph = Properties.Resources.RemoveServer_32x32;
            this.barButtonItemRemoveServer.Hint = "Delete Server";
            this.barButtonItemRemoveServer.Id = 115;
            this.barButtonItemRemoveServer.LargeGlyph = Properties.Resources.RemoveServer_32x32;
            this.barButtonItemRemoveServer.LargeWidth = 85;
            this.barButtonItemRemoveServer.Name = "barButtonItemRemoveServer";
            this.barButtonItemRemoveServer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemRemoveServer_ItemClick);
            // 
            // barButtonItemResetSystem
            // 
            this.barButtonItemResetSystem.Caption = "Reset System";
            this.barButtonItemResetSystem.Glyph = Properties.Resources.exclamation_32x32;
            this.barButtonItemResetSystem.Id = 117;
            this.barButtonItemResetSystem.LargeGlyph = Properties.Resources.exclamation_32x32;
            this.barButtonItemResetSystem.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemResetSystem.Name = "barButtonItemResetSystem";
            this.barButtonItemResetSystem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemResetSystem_ItemClick);
            // 
            // barButtonItemClearPopups
            // 
            this.barButtonItemClearPopups.Caption = "Clear Popups";
            this.barButtonItemClearPopups.Glyph = Properties.Resources.clear_popups_32x32;
            this.barButtonItemClearPopups.Id = 129;
            this.barButtonItemClearPopups.LargeGlyph = Properties.Resources.clear_popups_32x32;
            this.barButtonItemClearPopups.LargeWidth = MIN_RIBBON_WIDTH;
            this.barButtonItemClearPopups.Name = "barButtonItemClearPopups";
            this.barButtonItemClearPopups.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemClearPopups_ItemClick);
            // 
            // ribbonViewPage
            // 
            this.ribbonViewPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupRefresh,
            this.ribbonPageGroupSystemView});
            this.ribbonViewPage.Name = "ribbonViewPage";
            this.ribbonViewPage.Text = "View";
            // 
            // ribbonPageGroupRefresh
            // 
            this.ribbonPageGroupRefresh.AllowMinimize = false;
            this.ribbonPageGroupRefresh.AllowTextClipping = false;
            this.ribbonPageGroupRefresh.ItemLinks.Add(this.barButtonRefresh);
            this.ribbonPageGroupRefresh.Name = "ribbonPageGroupRefresh";
            this.ribbonPageGroupRefresh.ShowCaptionButton = false;
            this.ribbonPageGroupRefresh.Text = "Refresh";
            // 
            // ribbonPageGroupSystemView
            // 
            this.ribbonPageGroupSystemView.ItemLinks.Add(this.barButtonItemNodesAndSites);
            this.ribbonPageGroupSystemView.ItemLinks.Add(this.barButtonItemTasks);
            this.ribbonPageGroupSystemView.ItemLinks.Add(this.barButtonItemMap);
            this.ribbonPageGroupSystemView.Name = "ribbonPageGroupSystemView";
            this.ribbonPageGroupSystemView.ShowCaptionButton = false;
            this.ribbonPageGroupSystemView.Text = "System Views";
            // 
            // ribbonAdminPage
            // 
            this.ribbonAdminPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupRefreshAdministration,
            this.ribbonPageGroupComponents,
            this.ribbonPageGroupMapTools,
            this.ribbonPageGroupJobs,
            this.ribbonPageGroupTemplates,
            this.ribbonPageGroupFENROBEXService,
            this.ribbonPageGroupPreferences,
            this.ribbonPageGroupTools,
            this.ribbonPageGroupMaintenance});
            this.ribbonAdminPage.Name = "ribbonAdminPage";
            this.ribbonAdminPage.Text = "Administration";
            // 
            // ribbonPageGroupRefreshAdministration
            // 
            this.ribbonPageGroupRefreshAdministration.AllowTextClipping = false;
            this.ribbonPageGroupRefreshAdministration.ItemLinks.Add(this.barButtonItemRefreshAdministration);
            this.ribbonPageGroupRefreshAdministration.ItemLinks.Add(this.barButtonItemLockUnlockComponents);
            this.ribbonPageGroupRefreshAdministration.Name = "ribbonPageGroupRefreshAdministration";
            this.ribbonPageGroupRefreshAdministration.ShowCaptionButton = false;
            // 
            // ribbonPageGroupComponents
            // 
            this.ribbonPageGroupComponents.AllowTextClipping = false;
            this.ribbonPageGroupComponents.ItemLinks.Add(this.barButtonItemAddServer);
            this.ribbonPageGroupComponents.ItemLinks.Add(this.barButtonItemRemoveServer);
            this.ribbonPageGroupComponents.ItemLinks.Add(this.barButtonItemAddNode);
            this.ribbonPageGroupComponents.ItemLinks.Add(this.barButtonItemDeleteNode);
            this.ribbonPageGroupComponents.ItemLinks.Add(this.barButtonItemAddSite);
            this.ribbonPageGroupComponents.ItemLinks.Add(this.barButtonItemDeleteSite);
            this.ribbonPageGroupComponents.ItemLinks.Add(this.barButtonItemComponentsWizard);
            this.ribbonPageGroupComponents.Name = "ribbonPageGroupComponents";
            this.ribbonPageGroupComponents.ShowCaptionButton = false;
            this.ribbonPageGroupComponents.Text = "Components";
            // 
            // ribbonPageGroupMapTools
            // 
            this.ribbonPageGroupMapTools.ItemLinks.Add(this.barEditItemZoomEditor);
            this.ribbonPageGroupMapTools.ItemLinks.Add(this.barEditItemBrightnessEditor);
            this.ribbonPageGroupMapTools.ItemLinks.Add(this.barButtonItemMaximizeMap);
            this.ribbonPageGroupMapTools.Name = "ribbonPageGroupMapTools";
            this.ribbonPageGroupMapTools.ShowCaptionButton = false;
            this.ribbonPageGroupMapTools.Text = "Map Tools";
            // 
            // ribbonPageGroupJobs
            // 
            this.ribbonPageGroupJobs.AllowMinimize = false;
            this.ribbonPageGroupJobs.AllowTextClipping = false;
            this.ribbonPageGroupJobs.ItemLinks.Add(this.barButtonAddJob);
            this.ribbonPageGroupJobs.ItemLinks.Add(this.barButtonDeleteJob);
            this.ribbonPageGroupJobs.Name = "ribbonPageGroupJobs";
            this.ribbonPageGroupJobs.ShowCaptionButton = false;
            this.ribbonPageGroupJobs.Text = "Jobs";
            // 
            // ribbonPageGroupTemplates
            // 
            this.ribbonPageGroupTemplates.AllowMinimize = false;
            this.ribbonPageGroupTemplates.AllowTextClipping = false;
            this.ribbonPageGroupTemplates.ItemLinks.Add(this.barButtonItemAddTemplate);
            this.ribbonPageGroupTemplates.ItemLinks.Add(this.barButtonItemDeleteTemplate);
            this.ribbonPageGroupTemplates.Name = "ribbonPageGroupTemplates";
            this.ribbonPageGroupTemplates.ShowCaptionButton = false;
            this.ribbonPageGroupTemplates.Text = "Templates";
            // 
            // ribbonPageGroupFENROBEXService
            // 
            this.ribbonPageGroupFENROBEXService.AllowTextClipping = false;
            this.ribbonPageGroupFENROBEXService.ItemLinks.Add(this.barButtonItemFENROBEXStart);
            this.ribbonPageGroupFENROBEXService.ItemLinks.Add(this.barButtonItemFENROBEXStop);
            this.ribbonPageGroupFENROBEXService.Name = "ribbonPageGroupFENROBEXService";
            this.ribbonPageGroupFENROBEXService.ShowCaptionButton = false;
            this.ribbonPageGroupFENROBEXService.Text = "FENROBEX Service";
            // 
            // ribbonPageGroupPreferences
            // 
            this.ribbonPageGroupPreferences.AllowTextClipping = false;
            this.ribbonPageGroupPreferences.ItemLinks.Add(this.barButtonItemPreferences);
            this.ribbonPageGroupPreferences.ItemLinks.Add(this.barButtonItemClearPopups);
            this.ribbonPageGroupPreferences.Name = "ribbonPageGroupPreferences";
            this.ribbonPageGroupPreferences.ShowCaptionButton = false;
            this.ribbonPageGroupPreferences.Text = "Preferences";
            // 
            // ribbonPageGroupTools
            // 
            this.ribbonPageGroupTools.AllowMinimize = false;
            this.ribbonPageGroupTools.AllowTextClipping = false;
            this.ribbonPageGroupTools.ItemLinks.Add(this.barButtonItemImportPQZIPs);
            this.ribbonPageGroupTools.ItemLinks.Add(this.barButtonItemPQZIPViewer);
            this.ribbonPageGroupTools.Name = "ribbonPageGroupTools";
            this.ribbonPageGroupTools.ShowCaptionButton = false;
            this.ribbonPageGroupTools.Text = "Tools";
            this.ribbonPageGroupTools.Visible = false;
            // 
            // ribbonPageGroupMaintenance
            // 
            this.ribbonPageGroupMaintenance.ItemLinks.Add(this.barButtonItemCleanServers);
            this.ribbonPageGroupMaintenance.ItemLinks.Add(this.barButtonItemResetSystem);
            this.ribbonPageGroupMaintenance.ItemLinks.Add(this.barButtonItemEditConfig);
            this.ribbonPageGroupMaintenance.Name = "ribbonPageGroupMaintenance";
            this.ribbonPageGroupMaintenance.ShowCaptionButton = false;
            this.ribbonPageGroupMaintenance.Text = "Maintenance";
            // 
            // ribbonSecurityPage
            // 
            this.ribbonSecurityPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupUserGroups,
            this.ribbonPageGroupActions});
            this.ribbonSecurityPage.Name = "ribbonSecurityPage";
            this.ribbonSecurityPage.Text = "Security";
            // 
            // ribbonPageGroupUserGroups
            // 
            this.ribbonPageGroupUserGroups.ItemLinks.Add(this.barButtonItemAddUserGroup);
            this.ribbonPageGroupUserGroups.ItemLinks.Add(this.barButtonItemViewGroups);
            this.ribbonPageGroupUserGroups.Name = "ribbonPageGroupUserGroups";
            this.ribbonPageGroupUserGroups.ShowCaptionButton = false;
            this.ribbonPageGroupUserGroups.Text = "User Groups";
            // 
            // ribbonPageGroupActions
            // 
            this.ribbonPageGroupActions.ItemLinks.Add(this.barButtonItemAddAction);
            this.ribbonPageGroupActions.ItemLinks.Add(this.barButtonItemViewActions);
            this.ribbonPageGroupActions.Name = "ribbonPageGroupActions";
            this.ribbonPageGroupActions.ShowCaptionButton = false;
            this.ribbonPageGroupActions.Text = "Actions";
            // 
            // repositoryItemPictureEdit1
            // 
            this.repositoryItemPictureEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            this.repositoryItemPictureEdit1.ShowMenu = false;
            this.repositoryItemPictureEdit1.UseParentBackground = true;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            this.repositoryItemTextEdit1.UseParentBackground = true;
            // 
            // repositoryItemPictureEdit4
            // 
            this.repositoryItemPictureEdit4.AllowFocused = false;
            this.repositoryItemPictureEdit4.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.repositoryItemPictureEdit4.Name = "repositoryItemPictureEdit4";
            this.repositoryItemPictureEdit4.ReadOnly = true;
            this.repositoryItemPictureEdit4.ShowMenu = false;
            this.repositoryItemPictureEdit4.UseParentBackground = true;
            // 
            // tsbRefresh
            // 
            this.tsbRefresh.Name = "tsbRefresh";
            this.tsbRefresh.Size = new System.Drawing.Size(23, 23);
            // 
            // tsbListView
            // 
            this.tsbListView.Name = "tsbListView";
            this.tsbListView.Size = new System.Drawing.Size(23, 23);
            // 
            // tsbTreeView
            // 
            this.tsbTreeView.Name = "tsbTreeView";
            this.tsbTreeView.Size = new System.Drawing.Size(23, 23);
            // 
            // tsbSort
            // 
            this.tsbSort.Name = "tsbSort";
            this.tsbSort.Size = new System.Drawing.Size(23, 23);
            // 
            // tsbProperties
            // 
            this.tsbProperties.Name = "tsbProperties";
            this.tsbProperties.Size = new System.Drawing.Size(23, 23);
            this.tsbProperties.Text = "Properties";
            // 
            // ClockTimer
            // 
            this.ClockTimer.Tick += new System.EventHandler(this.ClockTimer_Tick);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.cmStripNotifyIcon;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "notifyIcon1";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            this.notifyIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cmStripNotifyIcon_MouseDown);
            // 
            // cmStripNotifyIcon
            // 
            this.cmStripNotifyIcon.Name = "cmStripNotifyIcon";
            this.cmStripNotifyIcon.Size = new System.Drawing.Size(61, 4);
            this.defaultBarAndDockingController1.Controller.AppearancesRibbon.FormCaptionForeColorInactive = System.Drawing.Color.Black;
            this.defaultBarAndDockingController1.Controller.LookAndFeel.SkinName = "FENROBEXDefault";
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.lblStartTip);
            this.pnlFormFill.Controls.Add(this.treeContainer);
            this.pnlFormFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFormFill.Location = new System.Drawing.Point(0, 151);
            this.pnlFormFill.Name = "pnlFormFill";
            this.pnlFormFill.Size = new System.Drawing.Size(1094, 473);
            this.pnlFormFill.TabIndex = 3;
            // 
            // lblStartTip
            // 
            this.lblStartTip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lblStartTip.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.lblStartTip.Appearance.Font = ((System.Drawing.Font)(new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)))));
            this.lblStartTip.Appearance.Options.UseBackColor = true;
            this.lblStartTip.Appearance.Options.UseFont = true;
            this.lblStartTip.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblStartTip.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblStartTip.Location = new System.Drawing.Point(84, 127);
            this.lblStartTip.Name = "lblStartTip";
            this.lblStartTip.Size = new System.Drawing.Size(926, 75);
            this.lblStartTip.TabIndex = 1;
            this.lblStartTip.Text = resources.GetString("lblStartTip.Text");
            this.lblStartTip.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblStartTip_MouseDown);
            // 
            // treeContainer
            // 
            this.treeContainer.AllowDragAndDrop = true;
            this.treeContainer.CurrentTreeListView = FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList.TreeListView.NodesSitesView;
            this.treeContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeContainer.IsLockOpen = false;
            this.treeContainer.IsMapLocked = true;
            this.treeContainer.Location = new System.Drawing.Point(2, 2);
            this.treeContainer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.treeContainer.Name = "treeContainer";
            this.treeContainer.ParentFormWidth = 0;
            this.treeContainer.RefreshInterval = 1000;
            this.treeContainer.Size = new System.Drawing.Size(1090, 469);
            this.treeContainer.TabIndex = 0;
            // 
            // usersContainer
            // 
            this.usersContainer.Location = new System.Drawing.Point(0, 0);
            this.usersContainer.Modifier = null;
            this.usersContainer.Name = "usersContainer";
            this.usersContainer.PrimarySecurityServer = null;
            this.usersContainer.Size = new System.Drawing.Size(757, 570);
            this.usersContainer.TabIndex = 0;
            this.usersContainer.Title = "Users defined on server {0} [{1}]";
            // 
            // Map
            // 
            this.Map.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Map.Location = new System.Drawing.Point(2, 2);
            this.Map.MenuManager = this.MainRibbonControl;
            this.Map.Name = "Map";
            this.Map.Size = new System.Drawing.Size(988, 519);
            this.Map.TabIndex = 2;
            // 
            // openFileDialogLanguage
            // 
            this.openFileDialogLanguage.FileName = "openFileDialog1";
            // 
            // openFileDialogImportPQZIP
            // 
            this.openFileDialogImportPQZIP.FileName = "openFileDialog2";
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.AllowMoveBarOnToolbar = false;
            this.barManager.CloseButtonAffectAllTabs = false;
            this.barManager.DockingEnabled = false;
            this.barManager.Form = this;
            this.barManager.MaxItemId = 0;
            this.barManager.HighlightedLinkChanged += new DevExpress.XtraBars.HighlightedLinkChangedEventHandler(this.barManager_HighlightedLinkChanged);
            // 
            // hlpMainForm
            // 
            this.hlpMainForm.HelpNamespace = "";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.AllowMinimize = false;
            this.ribbonPageGroup1.AllowTextClipping = false;
            this.ribbonPageGroup1.ItemLinks.Add(this.barButtonRefresh);
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.ShowCaptionButton = false;
            this.ribbonPageGroup1.Text = "Refresh";
            // 
            // barButtonItem2
            // 
            this.barButtonItem2.Caption = "Refresh";
            this.barButtonItem2.Glyph = ((System.Drawing.Image)(resources.GetObject("barButtonItem2.Glyph")));
            this.barButtonItem2.Hint = "Refresh (F5)";
            this.barButtonItem2.Id = 0;
            this.barButtonItem2.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("barButtonItem2.LargeGlyph")));
            this.barButtonItem2.LargeWidth = 85;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // barButtonItemEditConfig
            // 
            this.barButtonItemEditConfig.Caption = "Edit Configuration";
            this.barButtonItemEditConfig.Glyph = Properties.Resources.pencil_32x32;
            this.barButtonItemEditConfig.Hint = "Edit Configuration";
            this.barButtonItemEditConfig.Id = 131;
            this.barButtonItemEditConfig.LargeGlyph = Properties.Resources.pencil_32x32;
            this.barButtonItemEditConfig.Name = "barButtonItemEditConfig";
            this.barButtonItemEditConfig.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemEditConfig_ItemClick);
            // 
            // frmMain
            // 
            this.AllowFormGlass = DevExpress.Utils.DefaultBoolean.True;
            this.Appearance.Font = ((System.Drawing.Font)(new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)))));
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1094, 649);
            this.Controls.Add(this.pnlFormFill);
            this.Controls.Add(this.ribbonStatusBar1);
            this.Controls.Add(this.MainRibbonControl);
            this.HelpButton = true;
            this.hlpMainForm.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.KeywordIndex);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimumSize = new System.Drawing.Size(602, 470);
            this.Name = "frmMain";
            this.Ribbon = this.MainRibbonControl;
            this.hlpMainForm.SetShowHelp(this, true);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.StatusBar = this.ribbonStatusBar1;
            this.Text = "PQSCADA Server";
            this.Activated += new System.EventHandler(this.frmMain_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.SizeChanged += new System.EventHandler(this.frmMain_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MainRibbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AppMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemZoomTrackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTrackBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Map.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
