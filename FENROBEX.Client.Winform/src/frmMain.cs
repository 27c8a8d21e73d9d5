/*
 * Holds the constants, designer-created controls and runtime state of the application's main
 * ribbon window, together with its disposal logic. The controls here are ribbon pages, groups and
 * buttons, docking and bar controllers, a tray icon with its menu, file dialogs and a tree and
 * user-manager container. The runtime fields track the skin, the window state, map opacity, custom
 * language strings, alert popups and a set of one-shot status flags. Dispose releases the shared
 * component container before the base form tears down its window and child controls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform.UIElements.Main.Containers;
using FENROBEX.Client.Winform.UIElements.Security;
using FENROBEX.Server.Common.NotificationMessages;
using DevExpress.LookAndFeel;

namespace FENROBEX.Client.Winform
{
    ///-----------------------------------------------------------------
    /// Module : FENROBEX.Client.Winform
    /// File : frmMain.cs
    ///-----------------------------------------------------------------
    public partial class frmMain : RibbonForm
    {
        /// <summary>
        /// The file and FTP browser defaults name the same executable, so both kinds of location
        /// open in the same program unless something else is chosen.
        /// </summary>
        private const string DEFAULT_FILE_BROWSER = "explorer.exe";
        private const string DEFAULT_FTP_BROWSER = "explorer.exe";
        private const string DEFAULT_WEB_BROWSER = "iexplorer.exe";
        private const string DEFAULT_WEB_BROWSER_VISTA = "iexplore.exe";
        /// <summary>
        /// Declared as const, so each value is fixed at build time and cannot be changed at runtime
        /// or from configuration.
        /// </summary>
        private const int CLOCK_TIMER_INTERVAL_RESOLUTION = 250;
        /// <summary>
        /// int.MaxValue is the largest value an int can hold, so no other int setting can be larger
        /// than this limit.
        /// </summary>
        private const int POPUP_MAX_DISPLAY_INTERVAL = int.MaxValue;
        private const int POPUP_SNOOZE_CHECK_INTERVAL = 7000;
        private const int NOTIFICATIONS_CHECK_INTERVAL = 5000;
        private const int SHOW_POPUP_INTERVAL = 10000;
        private const int TEXT_MARGIN = 20;
        private const int MIN_RIBBON_WIDTH = 80;
        /// <summary>
        /// Two distinct codes for the window state, 0 and 1, which leave room for no third state in
        /// this pair.
        /// </summary>
        private const int FORM_NORMAL = 0;
        private const int FORM_MAXIMIZED = 1;
        /// <summary>
        /// A cap of 30 entries for a string-list log; a list kept at this size stops growing past
        /// 30 items.
        /// </summary>
        private const int STRING_LIST_LOG_MAX_SIZE = 30;
        /// <summary>
        /// A default size of 1096 by 770 pixels, available to restore the form when no other size
        /// is known.
        /// </summary>
        private const int FORM_DEFAULT_WIDTH = 1096;
        private const int FORM_DEFAULT_HEIGHT = 770;

        /// <summary>
        /// Container for designer-created components; Dispose releases everything registered in it
        /// as one step.
        /// </summary>
        private IContainer components;
        private ToolStripButton tsbRefresh;
        private ToolStripButton tsbListView;
        private ToolStripButton tsbTreeView;
        private ToolStripButton tsbSort;
        private ToolStripButton tsbProperties;
        private ImageList imageList1;
        /// <summary>
        /// A Windows Forms timer raises its Tick event on the UI thread, so its handlers can touch
        /// controls directly without marshalling.
        /// </summary>
        private System.Windows.Forms.Timer ClockTimer;
        private RibbonStatusBar ribbonStatusBar1;
        private BarAndDockingController barAndDockingController1;
        private ApplicationMenu AppMenu;
        private RibbonControl MainRibbonControl;
        private RibbonPageGroup ribbonPageGroupRefreshAdministration;
        private RibbonPageGroup ribbonPageGroupComponents;
        private RibbonPageGroup ribbonPageGroupFENROBEXService;
        private RibbonPageGroup ribbonPageGroupPreferences;
        private BarButtonItem barButtonRefresh;
        private BarButtonItem barButtonItemSites;
        private BarButtonItem barButtonItemAddNode;
        private BarButtonItem barButtonItemDeleteNode;
        private BarButtonItem barButtonItemAddSite;
        private BarButtonItem barButtonItemDeleteSite;
        private BarButtonItem barButtonItemUpgrade;
        private BarButtonItem barButtonItemFENROBEXStart;
        private BarButtonItem barButtonItemFENROBEXStop;
        private BarButtonItem barButtonItemPreferences;
        private BarButtonItem barButtonItemAbout;
        private BarButtonItem barButtonItemHelp;
        private BarButtonItem barButtonItemExit;
        private RibbonPage ribbonViewPage;
        private RibbonPageGroup ribbonPageGroupRefresh;
        private RibbonPage ribbonAdminPage;
        private BarStaticItem statusTimeText;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip cmStripNotifyIcon;
        private DefaultBarAndDockingController defaultBarAndDockingController1;
        private BarEditItem barEditItem1;
        private BarEditItem barEditItem2;
        private PanelControl pnlFormFill;
        private BarButtonItem barButtonRefreshJobs;
        private BarButtonItem barButtonMaintenanceFilter;
        private BarButtonItem barButtonReportingFilter;
        private BarButtonItem barButtonSystemFilter;
        private RibbonPageGroup ribbonPageGroupJobs;
        private BarButtonItem barButtonAddJob;
        private BarButtonItem barButtonItemAddTemplate;
        private BarButtonItem barButtonItemDeleteTemplate;
        private RibbonPageGroup ribbonPageGroupTemplates;
        private BarButtonItem barButtonDeleteJob;
        private BarButtonItem barButtonItemRefreshAdministration;
        private BarButtonItem barButtonItemLockUnlockComponents;
        private BarButtonItem barButtonItemNodesAndSites;
        private RibbonPageGroup ribbonPageGroupSystemView;
        private BarButtonItem barButtonItemTasks;
        private BarButtonItem barButtonItemMap;
        private PictureEdit Map;
        private BarButtonItem barButtonItem1;
        private BarEditItem barEditItemZoomEditor;
        private RepositoryItemZoomTrackBar repositoryItemZoomTrackBar1;
        private BarEditItem barEditItemBrightnessEditor;
        private RepositoryItemTrackBar repositoryItemTrackBar1;
        private RibbonPageGroup ribbonPageGroupMapTools;
        private BarButtonItem barButtonItemEventLogger;
        private RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private BarEditItem debugStatus;
        private RepositoryItemPictureEdit repositoryItemPictureEdit2;
        private ucTreeContainer treeContainer;
        private BarButtonItem barButtonItemMaximizeMap;
        private OpenFileDialog openFileDialogLanguage;
        private RibbonPageGroup ribbonPageGroupTools;
        private BarButtonItem barButtonItemPQZIPViewer;
        private BarButtonItem barButtonItemImportPQZIPs;
        private OpenFileDialog openFileDialogImportPQZIP;
        private BarManager barManager;
        private HelpProvider hlpMainForm;
        private BarButtonItem barButtonItemAddUser;
        private RibbonPage ribbonSecurityPage;
        private BarButtonItem barButtonItemDeleteUser;
        private BarButtonItem barButtonItemViewUser;
        private BarButtonItem barButtonItemAddAction;
        private BarButtonItem barButtonItemAddUserGroup;
        private RibbonPageGroup ribbonPageGroupUserGroups;
        private RibbonPageGroup ribbonPageGroupActions;
        private BarButtonItem barButtonItemViewGroups;
        private BarButtonItem barButtonItemViewActions;
        private ucUserManager usersContainer;
        private BarButtonItem barButtonItemSetSecurityServer;
        private RibbonPageGroup ribbonPageGroup1;
        private BarButtonItem barButtonItem2;
        private BarButtonItem barButtonItemLogoutAll;
        private BarEditItem labMode;
        private RepositoryItemPictureEdit repositoryItemPictureEdit3;
        private BarButtonItem barButtonItemCleanServers;
        private RibbonPageGroup ribbonPageGroupMaintenance;
        private BarButtonItem barButtonItemComponentsWizard;
        private BarButtonItem StringLogMenuClearButton;
        private RepositoryItemTextEdit repositoryItemTextEdit1;
        private BarButtonItem barButtonItemAddServer;
        private BarButtonItem barButtonItemRemoveServer;
        private BarButtonItem barButtonItemResetSystem;
        private RepositoryItemPictureEdit repositoryItemPictureEdit4;
        private LabelControl lblStartTip;
        private ContextMenuStrip contextMenuStrip1;
        private BarButtonItem barButtonItemClearPopups;
        private BarButtonItem barButtonItemEditConfig;

        /// <summary>
        /// Selected skin object and its name are held separately, so the two can drift apart if
        /// only one is updated.
        /// </summary>
        private DefaultSkin _SelectedSkin;
        private string _SelectedSkinName;
        /// <summary>
        /// Keeps the previous FormWindowState so a change, such as a restore after minimizing, can
        /// be told apart from the current state.
        /// </summary>
        private FormWindowState _LastWindowState;
        /// <summary>
        /// Opacity values stored by string key; a dictionary holds one value per key, so a later
        /// store for the same key replaces the earlier one.
        /// </summary>
        private Dictionary<string, int> _MapOpacityCache;
        /// <summary>
        /// Alerts indexed by integer id; each id maps to a single NotifyMessage.
        /// </summary>
        private Dictionary<int, NotifyMessage> _Alerts;
        /// <summary>
        /// A HashSet ignores duplicate adds, so marking the same alert id as displayed twice still
        /// leaves a single entry.
        /// </summary>
        private HashSet<int> _DisplayedAlerts;
        /// <summary>
        /// Per-alert snooze data keyed by the same integer ids used for the alert dictionaries.
        /// </summary>
        private Dictionary<int, TimeToSnooze> _SnoozedAlerts;
        /// <summary>
        /// All three notification timers are UI-thread Windows Forms timers, so their handlers
        /// never run at the same time as each other or as control events.
        /// </summary>
        private System.Windows.Forms.Timer _NotificationsSnoozeHandler;
        private System.Windows.Forms.Timer _NotificationsShowHandler;
        private System.Windows.Forms.Timer _NotificationsChecker;
        private int _MaxDisplayedPopups;
        /// <summary>
        /// A Stopwatch measures elapsed time from a start call, independent of changes to the
        /// system clock.
        /// </summary>
        private Stopwatch _NotificationSW;
        /// <summary>
        /// Custom language entries as string-to-string pairs, one translation per key.
        /// </summary>
        private Dictionary<string, string> _CustomLanguage;
        /// <summary>
        /// Boolean flags start false when the form is created and keep their value until code sets
        /// them again.
        /// </summary>
        private bool _IsManagerUnavailable;
        private bool _IsServerMissingDatabaseRunningEventFired;
        private bool _IsComponentsCreationWizardLoaded;
        private bool _IsHandlingSSLMessage;
        private bool _DisplayedHighLevelSecurityMsg;
        private bool _DisplayedMediumLevelSecurityMsg;
        private bool _IsServerConfigurationOpen;
        private List<BarButtonItem> _RibbonButtons;

        /// <summary>
        /// Standard dispose pattern: disposing is true when called through Dispose() and false from
        /// a finalizer, where managed objects must not be touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check covers the case where the component container was never created, so
            // disposal does not throw on a partly built form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Always called, even when disposing is false, so the base form can release its window
            // handle and child controls.
            base.Dispose(disposing);
        }
    }
}
