/*
 * Runs the main ribbon window's startup and its popup notification flow. The constructor creates
 * the alert collections, the three notification timers and a stopwatch, subscribes to tree
 * container events and gathers the ribbon buttons whose widths are evened out. OnLoad then applies
 * the skin icon, translations, saved lock state, window placement and settings, and wires and
 * starts the clock and notification timers. The checker tick copies new server notifications into
 * _Alerts, the show tick displays stored alerts that are neither shown nor snoozed, and the snooze
 * tick re-shows snoozed alerts whose interval has run out. All three ticks share _Alerts,
 * _DisplayedAlerts and _SnoozedAlerts under _AlertsLock and stop adding popups once the displayed
 * count reaches _MaxDisplayedPopups.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.Utils;
using DevExpress.XtraBars.Alerter;

using FENROBEX.Logger;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Client.Winform.UIElements.Main.Containers;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.NotificationMessages;
using System.Windows.Forms.VisualStyles;

using System.Diagnostics;

using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Reflection.Emit;

namespace FENROBEX.Client.Winform
{
    public partial class frmMain : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        /// <summary>
        /// Write-only cap on popups shown at once; the ticks accept a new popup while
        /// _DisplayedAlerts.Count &lt;= cap - 1, so a cap of 5 allows five. OnLoad overwrites it
        /// from settings, so a value set before the form loads is replaced.
        /// </summary>
        public int MaxDisplayedPopups
        {
            set
            {
                _MaxDisplayedPopups = value;
            }
        }

        /// <summary>
        /// Guards _Alerts, _DisplayedAlerts and _SnoozedAlerts; every tick takes it with
        /// Monitor.Enter(ref lockTaken) and releases it in finally only when it was actually taken.
        /// </summary>
        private object _AlertsLock = new object();

        /// <summary>
        /// Read once in OnLoad to choose the ribbon application icon, so it must be set before the
        /// form loads; values other than the three handled skins leave the designer icon in place.
        /// </summary>
        public DefaultSkin SelectedSkin
        {
            get
            {
                return _SelectedSkin;
            }
            set
            {
                _SelectedSkin = value;
            }
        }

        /// <summary>
        /// When non-empty, OnLoad passes this name to SetUIAccordingToStyle; null or empty skips
        /// the style step entirely.
        /// </summary>
        public string SelectedSkinName
        {
            get
            {
                return _SelectedSkinName;
            }
            set
            {
                _SelectedSkinName = value;
            }
        }

        public bool IsServerConfigurationOpen
        {
            get
            {
                return _IsServerConfigurationOpen;
            }
        }

        #region CONSTRUCTORS

        /// <summary>
        /// Only creates state and hooks events; timer intervals, Tick handlers and starting happen
        /// later in OnLoad, so nothing fires before the form loads.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            _LastWindowState = FormWindowState.Normal;
            // The tray icon starts hidden; OnLoad sets only its text.
            notifyIcon.Visible = false;
            _MapOpacityCache = new Dictionary<string, int>();

            barEditItemZoomEditor.Visibility = BarItemVisibility.Never;
            barButtonItemPQZIPViewer.Visibility = BarItemVisibility.Never;
            ribbonPageGroupMaintenance.Visible = false;
            barButtonItemHelp.Enabled = true;
            ribbonSecurityPage.Visible = false;

            // Default cap until OnLoad reads MaxAmountOfDisplayedPopups from settings.
            _MaxDisplayedPopups = 5;

            // All three collections are keyed by NotifyMessageID: _Alerts holds every accepted
            // message, _DisplayedAlerts the ids with a popup on screen, _SnoozedAlerts the ids
            // waiting out a snooze.
            _Alerts = new Dictionary<int, NotifyMessage>();
            _DisplayedAlerts = new HashSet<int>();
            _SnoozedAlerts = new Dictionary<int, TimeToSnooze>();

            // System.Windows.Forms timers raise Tick on the UI thread, so the tick handlers below
            // run there.
            _NotificationsSnoozeHandler = new System.Windows.Forms.Timer();
            _NotificationsShowHandler = new System.Windows.Forms.Timer();
            _NotificationsChecker = new System.Windows.Forms.Timer();
            // Started here and never reset, it is the clock the snooze tick compares against;
            // SnoozeStart values must be taken from this same stopwatch's Elapsed for the
            // difference to make sense.
            _NotificationSW = new Stopwatch();
            _NotificationSW.Start();

            debugStatus.Visibility = BarItemVisibility.Never;
            labMode.Visibility = BarItemVisibility.Never;

            _CustomLanguage = new Dictionary<string, string>();

            // Handlers are attached here, ahead of OnLoad calling treeContainer.Initialize.
            treeContainer.eContextMenuItemActivated += new ucTreeContainer.ContextMenuItemActivatedHandler(treeContainer_eContextMenuItemActivated);
            treeContainer.eComponentSelectionChanged += new ucTreeContainer.ComponentSelectionChangedHandler(treeContainer_eComponentSelectionChanged);
            treeContainer.eColumnToolTipChanged += new ucTreeContainer.eColumnToolTipChanged__delegate(treeContainer_eColumnToolTipChanged);
            treeContainer.eErrorLoadingTree += new ucTreeContainer.eErrorLoadingTree__delegate(treeContainer_eErrorLoadingTree);
            treeContainer.eColumnSelectionChanged += new ucTreeContainer.ColumnSelectionChanged__delegate(treeContainer_eColumnSelectionChanged);
            treeContainer.eMapUnlocked += new ucTreeContainer.NotifyMapUnlockedHandler(treeContainer_eMapUnlocked);

            treeContainer.eTreeLoadFinished += new ucTreeContainer.NotifyTreeLoadFinished__delegate(treeContainer_eTreeLoadFinished);

            treeContainer.eSecurityEnabledWithoutSSL += new ucTreeContainer.NotifySecurityEnabledWithoutSSL__delegate(treeContainer_eSecurityEnabledWithoutSSL);
            treeContainer.eSslPolicyErrors += new ucTreeContainer.NotifySslPolicyErrors__delegate(treeContainer_eSslPolicyErrors);
            _IsManagerUnavailable = true;

            _IsServerMissingDatabaseRunningEventFired = false;

            _IsComponentsCreationWizardLoaded = false;

            this.AllowFormGlass = DefaultBoolean.False;

            // LoadLanguage evens out LargeWidth over exactly this list, so a button missing from
            // it keeps its own width.
            _RibbonButtons = new List<BarButtonItem>();
            _RibbonButtons.Add(barButtonItemAddNode);
            _RibbonButtons.Add(barButtonItemAddSite);
            _RibbonButtons.Add(barButtonItemDeleteNode);
            _RibbonButtons.Add(barButtonItemDeleteSite);
            _RibbonButtons.Add(barButtonRefresh);
            _RibbonButtons.Add(barButtonItemFENROBEXStart);
            _RibbonButtons.Add(barButtonItemFENROBEXStop);
            _RibbonButtons.Add(barButtonItemPreferences);
            _RibbonButtons.Add(barButtonRefreshJobs);
            _RibbonButtons.Add(barButtonItemRefreshAdministration);
            _RibbonButtons.Add(barButtonItemLockUnlockComponents);
            _RibbonButtons.Add(barButtonAddJob);
            _RibbonButtons.Add(barButtonDeleteJob);
            _RibbonButtons.Add(barButtonItemAddTemplate);
            _RibbonButtons.Add(barButtonItemDeleteTemplate);
            _RibbonButtons.Add(barButtonItemTasks);
            _RibbonButtons.Add(barButtonItemNodesAndSites);
            _RibbonButtons.Add(barButtonItemMap);
        }

        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// base.OnLoad runs first; the steps after it depend on each other's order, as noted at
        /// each one.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);


            // Only three skin values change the icon; any other value falls through and keeps the
            // current icon.
            switch (_SelectedSkin)
            {
                case DefaultSkin.DorratorSkin:
                    MainRibbonControl.ApplicationIcon = FENROBEX.Client.Winform.Properties.Resources.DorratorLogo_32x32;
                    break;
                case DefaultSkin.NeptuneSkin:
                    MainRibbonControl.ApplicationIcon = FENROBEX.Client.Winform.Properties.Resources.Neptune_Logo;
                    break;
                case DefaultSkin.MELVEVOSkin:
                    MainRibbonControl.ApplicationIcon = FENROBEX.Client.Winform.Properties.Resources.MELVEVO_Logo_32x32;
                    break;
            }

            if (string.IsNullOrEmpty(_SelectedSkinName) == false)
            {
                this.SetUIAccordingToStyle(_SelectedSkinName);
            }

            // The tree is initialized before LoadLanguage, which ends by calling
            // treeContainer.LoadLanguage.
            treeContainer.Initialize();
            treeContainer.MaximizeTreeView(FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList.TreeListView.NodesSitesView, Width);

            // Sets the lock button to its locked caption; the IsLockOpen block further down
            // replaces that text, so it must run after this call.
            LoadLanguage();

            notifyIcon.Text = Globals.ApplicationCaption;

            // The clock timer only needs an interval and Start here; its Tick wiring is not set up
            // in OnLoad.
            ClockTimer.Interval = CLOCK_TIMER_INTERVAL_RESOLUTION;
            ClockTimer.Start();

            StartListeningToSystemEvents();



            hlpMainForm.HelpNamespace = Globals.HelpNamespace;
            hlpMainForm.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hlpMainForm.SetHelpKeyword(this, "View Console");

            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.frmMain_HelpButtonClicked);

            MainRibbonControl.SelectedPage = ribbonViewPage;

            barEditItemBrightnessEditor.Enabled = false;

            // Presses the Nodes and Sites view button to match the NodesSitesView passed to
            // ResetMenuButtons just below.
            barButtonItemNodesAndSites.Down = true;
            pnlFormFill.BringToFront();

            // Restored before the IsLockOpen check further down, which reads this value back from
            // the tree container.
            treeContainer.IsLockOpen = FENROBEX.Client.Winform.Properties.Settings.Default.IsLockOpen;
            ResetMenuButtons(FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList.TreeListView.NodesSitesView, null);

            ribbonPageGroupTools.Visible = false;

            // Both service buttons stay disabled here; treeContainer_eTreeLoadFinished calls
            // SetFENROBEXServiceButtons once the tree has loaded.
            barButtonItemFENROBEXStop.Enabled = false;
            barButtonItemFENROBEXStart.Enabled = false;

            // Overrides the constructor default of 5 and any value given through
            // MaxDisplayedPopups before load.
            this._MaxDisplayedPopups = FENROBEX.Client.Winform.Properties.Settings.Default.MaxAmountOfDisplayedPopups;

            // The checker, snooze and show timers get their interval, Tick handler and Start in
            // sequence; each tick returns at once while Globals.ActivateNotificationMonitoring is
            // false.
            _NotificationsChecker.Interval = NOTIFICATIONS_CHECK_INTERVAL;
            _NotificationsChecker.Tick += new EventHandler(NotificationsChecker_Tick);
            _NotificationsChecker.Start();

            _NotificationsSnoozeHandler.Interval = POPUP_SNOOZE_CHECK_INTERVAL;
            _NotificationsSnoozeHandler.Tick += new EventHandler(NotificationsSnoozeHandler_Tick);
            _NotificationsSnoozeHandler.Start();

            _NotificationsShowHandler.Interval = SHOW_POPUP_INTERVAL;
            _NotificationsShowHandler.Tick += new EventHandler(NotificationsShowHandler_Tick);
            _NotificationsShowHandler.Start();

            // An open lock switches the button to its pressed, unlocked look and enables drag and
            // drop with the map unlocked; a closed lock keeps the captions LoadLanguage set.
            if (treeContainer.IsLockOpen == true)
            {
                barButtonItemLockUnlockComponents.Down = true;
                barButtonItemLockUnlockComponents.LargeGlyph = FENROBEX.Client.Winform.Properties.Resources.DragNDropUnlocked_32x32;
                barButtonItemLockUnlockComponents.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_UnLockedComponents");
                barButtonItemLockUnlockComponents.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_UnLockedComponents_Tooltip");

                treeContainer.AllowDragAndDrop = true;
                treeContainer.IsMapLocked = false;
            }

            // Saved states other than the two compared values leave WindowState as it is.
            if (FENROBEX.Client.Winform.Properties.Settings.Default.MainFormState == (int)FormWindowState.Normal)
                this.WindowState = FormWindowState.Normal;
            else if (FENROBEX.Client.Winform.Properties.Settings.Default.MainFormState == 1)
                this.WindowState = FormWindowState.Maximized;

            // Point.Empty marks that no location was saved, so the form is centred; otherwise the
            // saved point is used with manual positioning.
            if (FENROBEX.Client.Winform.Properties.Settings.Default.MainFormLocation == Point.Empty)
                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            else
            {
                this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                this.Location = FENROBEX.Client.Winform.Properties.Settings.Default.MainFormLocation;
            }

            if (FENROBEX.Client.Winform.Properties.Settings.Default.MainFormSize == Size.Empty)
            {
                this.Size = new System.Drawing.Size(FORM_DEFAULT_WIDTH, FORM_DEFAULT_HEIGHT);
            }
            else
            {
                this.Size = new System.Drawing.Size(FORM_DEFAULT_WIDTH, FORM_DEFAULT_HEIGHT);
            }

            // Brought to front after pnlFormFill at the earlier BringToFront call, so the start
            // tip is drawn above the panel.
            lblStartTip.BringToFront();


        }

        /// <summary>
        /// Does nothing in the designer; at run time it translates every caption, hint, group and
        /// tab and then evens out ribbon button widths.
        /// </summary>
        private void LoadLanguage()
        {
            if (this.DesignMode == true)
                return;

            // Title is the translated form name, a space and the application version.
            this.Text = LanguagePack.Instance.Translate("MAIN_FormName") + " " + Globals.ApplicationVersion;

            statusTimeText.Caption = LanguagePack.Instance.Translate("General_ClientTime");
            barButtonItemAbout.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_About");
            barButtonItemExit.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Exit");

            barButtonItemAddNode.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddNode");
            barButtonItemAddNode.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddNode_Tooltip");
            barButtonItemAddSite.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddSite");
            barButtonItemAddSite.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddSite_Tooltip");
            barButtonItemAddServer.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddServer");
            barButtonItemAddServer.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddServer_Tooltip");
            barButtonItemDeleteNode.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteNode");
            barButtonItemDeleteNode.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteNode_Tooltip");
            barButtonItemDeleteSite.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteSite");
            barButtonItemDeleteSite.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteSite_Tooltip");
            barButtonItemRemoveServer.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteServer");
            barButtonItemRemoveServer.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteServer_Tooltip");
            barButtonRefresh.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Refresh");
            barButtonRefresh.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_Refresh_Tooltip");
            barButtonItemFENROBEXStart.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Start");
            barButtonItemFENROBEXStart.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Start_Tooltip");
            barButtonItemFENROBEXStop.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Stop");
            barButtonItemFENROBEXStop.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Stop_Tooltip");
            barButtonItemPreferences.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Preferences");
            barButtonItemPreferences.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Preferences_Tooltip");

            // The three refresh buttons on different pages reuse the same translation keys.
            barButtonRefreshJobs.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Refresh");
            barButtonRefreshJobs.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_Refresh_Tooltip");

            barButtonItemRefreshAdministration.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Refresh");
            barButtonItemRefreshAdministration.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_Refresh_Tooltip");

            barButtonItemLockUnlockComponents.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_LockedComponents");
            barButtonItemLockUnlockComponents.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_LockedComponents_Tooltip");

            barEditItemZoomEditor.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Zoom");

            barEditItemBrightnessEditor.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Brightness");
            barEditItemBrightnessEditor.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Brightness_Tooltip");

            barButtonItemComponentsWizard.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Wizard");
            barButtonItemComponentsWizard.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Wizard_Tooltip");

            barButtonItemClearPopups.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_ClearPopups");
            barButtonItemClearPopups.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_ClearPopups_Tooltip");

            barButtonAddJob.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddJob");
            barButtonAddJob.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddJob_Tooltip");
            barButtonDeleteJob.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteJob");
            barButtonDeleteJob.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteJob_Tooltip");

            barButtonItemAddTemplate.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddTemplate");
            barButtonItemAddTemplate.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_AddTemplate_Tooltip");
            barButtonItemDeleteTemplate.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteTemplate");
            barButtonItemDeleteTemplate.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_DeleteTemplate_Tooltip");

            barButtonItemTasks.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Tasks");
            barButtonItemTasks.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Tasks_Tooltip");

            barButtonItemNodesAndSites.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_NodesAndSites");
            barButtonItemNodesAndSites.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_NodesAndSites_Tooltip");
            barButtonItemMap.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_Map");
            barButtonItemMap.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_Map_Tooltip");



            ribbonPageGroupSystemView.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_SystemViews");
            ribbonPageGroupJobs.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_Jobs");
            ribbonPageGroupTemplates.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_Templates");
            ribbonPageGroupRefresh.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_Refresh");
            ribbonPageGroupComponents.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_Components");
            ribbonPageGroupFENROBEXService.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_FENROBEXService");
            ribbonPageGroupPreferences.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_Preferences");
            ribbonPageGroupMapTools.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Group_MapTools");

            ribbonAdminPage.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Tab_Administration");
            ribbonViewPage.Text = LanguagePack.Instance.Translate("MAINForm_Ribbon_Tab_View");



            // Measures each button caption in pixels, keeps the largest, raises it to
            // MIN_RIBBON_WIDTH if smaller, then gives every button that width plus TEXT_MARGIN.
            // Example: captions of 60 and 85 pixels with a smaller minimum give every button 85 +
            // TEXT_MARGIN.
            int maxWidth = 0;
            int temp;
            foreach (BarButtonItem curItem in _RibbonButtons)
            {
                temp = Globals.CalculateTextLengthInPixels(curItem.Caption, curItem.Font);
                if (maxWidth < temp)
                    maxWidth = temp;
            }
            if (maxWidth < MIN_RIBBON_WIDTH)
                maxWidth = MIN_RIBBON_WIDTH;
            foreach (BarButtonItem curItem in _RibbonButtons)
            {
                curItem.LargeWidth = (maxWidth + TEXT_MARGIN);
            }

            // Widths are fixed before the tree container translates its own texts.
            treeContainer.LoadLanguage();

            // Start tip text is set here; treeContainer_eTreeLoadFinished decides whether it
            // shows.
            lblStartTip.Text = LanguagePack.Instance.Translate("General_StartupHintMsg");
        }

        /// <summary>
        /// After every tree load the service buttons are refreshed, and the start tip is shown only
        /// while the tree is empty.
        /// </summary>
        private void treeContainer_eTreeLoadFinished()
        {
            SetFENROBEXServiceButtons();

            if (treeContainer.IsTreeEmpty == true)
                ShowStartTipLabel(true);
            else
                ShowStartTipLabel(false);
        }

        /// <summary>
        /// Called from outside the UI thread, it uses Invoke, which waits until OnTimeChanged has
        /// run on the UI thread; on the UI thread it calls it directly.
        /// </summary>
        private void TimeChanged()
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new OnTimeChanged__delegate(OnTimeChanged));
                return;
            }

            OnTimeChanged();
        }

        /// <summary>
        /// Skipped while Globals.ActivateTimeUpdate is false; any exception while building the text
        /// is swallowed, so the status bar keeps its previous caption.
        /// </summary>
        private void OnTimeChanged()
        {
            if (Globals.ActivateTimeUpdate == false)
                return;

            try
            {
                DateTime time = Globals.GetCurrentTimeWithCorrectOffset();


                // Hour is not padded and minute is padded to two digits, so 9:05 with a GMT offset
                // gives "<label> 9:05 [GMT <offset>]".
                StringBuilder text = new StringBuilder();
                text.Append(LanguagePack.Instance.Translate("General_ClientTime"));
                text.Append(" ");
                text.Append(time.Hour);
                text.Append(":");
                text.Append(time.Minute.ToString("D2"));
                text.Append(" [GMT ");
                text.Append(Globals.ConvertTimeSpanToGMTFormat(Globals.GetGMTOffset()));
                text.Append("]");

                statusTimeText.Caption = text.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Walks every server's notifications and stores a message only when its id is new and
        /// fewer than _MaxDisplayedPopups popups are shown. Example with a cap of 5: a count of 4
        /// passes 4 &lt;= 4, a count of 5 does not. A message turned away is not put into _Alerts,
        /// so a later tick considers it again.
        /// </summary>
        private void NotificationsChecker_Tick(object sender, EventArgs e)
        {
            if (Globals.ActivateNotificationMonitoring == false)
                return;

            // Servers whose Notifications is null are skipped.
            List<SolsaVelServerRecord> rec = FENROBEXRepository.Instance.GetAllServers();

            foreach (SolsaVelServerRecord server in rec)
            {
                if (server.Notifications != null)
                    foreach (NotifyMessage msg in server.Notifications)
                    {
                        // The lock is taken and released once per message, not once per tick.
                        bool lockTaken = false;
                        try
                        {
                            // Acquire the lock
                            Monitor.Enter(_AlertsLock, ref lockTaken);
                            // continue inside try still runs finally, so the lock is released for
                            // already-known ids.
                            if (_Alerts.ContainsKey(msg.NotifyMessageID))
                                continue;

                            if (!_DisplayedAlerts.Contains(msg.NotifyMessageID) && _DisplayedAlerts.Count <= _MaxDisplayedPopups - 1)
                            {
                                _Alerts.Add(msg.NotifyMessageID, msg);
                                _DisplayedAlerts.Add(msg.NotifyMessageID);
                                // The id is added to both _Alerts and _DisplayedAlerts before the
                                // popup is created, so the show tick will not show it a second
                                // time.
                                CreateAlertControl(msg);
                            }
                        }
                        finally
                        {
                            if (lockTaken)
                                Monitor.Exit(_AlertsLock);
                        }
                    }
            }
        }

        /// <summary>
        /// Returns early when nothing is snoozed; otherwise it re-shows each snoozed alert whose
        /// interval has elapsed, as long as room remains under the cap.
        /// </summary>
        private void NotificationsSnoozeHandler_Tick(object sender, EventArgs e)
        {
            if (Globals.ActivateNotificationMonitoring == false)
                return;

            if (_SnoozedAlerts.Count == 0)
                return;

            // The loop walks this copy because it removes entries from _SnoozedAlerts, and
            // removing from a Dictionary while enumerating it throws InvalidOperationException.
            Dictionary<int, TimeToSnooze> copySnoozedAlerts = new Dictionary<int, TimeToSnooze>();
            TimeSpan snoozed;

            bool lockTaken = false;
            try
            {
                // Acquire the lock
                Monitor.Enter(_AlertsLock, ref lockTaken);
                foreach (KeyValuePair<int, TimeToSnooze> item in _SnoozedAlerts)
                    copySnoozedAlerts.Add(item.Key, item.Value);



                foreach (KeyValuePair<int, TimeToSnooze> item in copySnoozedAlerts)
                {
                    // Stops once the displayed count reaches the cap; the remaining snoozed alerts
                    // stay snoozed until a later tick.
                    if (_DisplayedAlerts.Count > _MaxDisplayedPopups - 1)
                        break;

                    // Example: a SnoozeStart of 120 s, an interval of 300 s and 430 s elapsed give
                    // 310 s, which is at least 300, so the alert is shown again.
                    snoozed = _NotificationSW.Elapsed - item.Value.SnoozeStart;

                    // An id not in _Alerts stays in _SnoozedAlerts and is checked again on every
                    // later tick.
                    if (_Alerts.ContainsKey(item.Key) && snoozed >= item.Value.SnoozeInterval)
                    {
                        _DisplayedAlerts.Add(item.Key);
                        _SnoozedAlerts.Remove(item.Key);
                        CreateAlertControl(_Alerts[item.Key]);
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_AlertsLock);
            }
        }

        /// <summary>
        /// Shows stored alerts that have no popup yet and are not snoozed, working from a copy of
        /// _Alerts taken under the lock.
        /// </summary>
        private void NotificationsShowHandler_Tick(object sender, EventArgs e)
        {
            if (Globals.ActivateNotificationMonitoring == false)
                return;

            // Returns without taking the lock when the displayed count equals the cap.
            if (_DisplayedAlerts.Count == _MaxDisplayedPopups)
                return;

            Dictionary<int, NotifyMessage> copyAlerts = new Dictionary<int, NotifyMessage>();

            bool lockTaken = false;
            try
            {
                // Acquire the lock
                Monitor.Enter(_AlertsLock, ref lockTaken);
                foreach (KeyValuePair<int, NotifyMessage> item in _Alerts)
                    copyAlerts.Add(item.Key, item.Value);

                foreach (KeyValuePair<int, NotifyMessage> item in copyAlerts)
                {
                    // Entries already displayed or snoozed are skipped, and the loop ends once
                    // the cap is reached. Entries after that point wait for a later tick.
                    if (_DisplayedAlerts.Count > _MaxDisplayedPopups - 1)
                        break;
                    if ((_DisplayedAlerts.Contains(item.Key)) || (_SnoozedAlerts.ContainsKey(item.Key)))
                        continue;
                    _DisplayedAlerts.Add(item.Key);
                    CreateAlertControl(_Alerts[item.Key]);
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_AlertsLock);
            }
        }

        private void popupControl_FormClosing(object sender, AlertFormClosingEventArgs e)
        {
            AlertFormCloseReason closeReason = e.CloseReason;


        }
        #endregion METHODS

        /// <summary>
        /// Callers may hold _AlertsLock; off the UI thread, Invoke blocks until
        /// CreateAlertControl__thread has run on the UI thread. The timer ticks already run on the
        /// UI thread and take the direct call.
        /// </summary>
        private void CreateAlertControl(NotifyMessage message)
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new CreateAlertControl__delegate(CreateAlertControl__thread), new object[] { message });
                return;
            }
            CreateAlertControl__thread(message);
        }
    }
}
