/*
 * Event handlers for the main ribbon form: they connect the tree/map container, the ribbon
 * controls, the preference dialogs and the keyboard to the rest of the client. Clicks on tree or
 * map items are routed to the node, site, server, job or template editors. Before an editor opens,
 * the code checks the server manager, the running state, the live server connection and the user's
 * authorization. Ribbon zoom and brightness values reach the map only while the lock button is
 * Down, and treeContainer_eMapUnlocked keeps that button and drag-and-drop in step. Preference
 * events restyle the ribbon, refresh the tree or restart the application. Key combinations flip
 * the shared Globals debug, lab-mode and status-update flags, and closing the form saves the tree
 * layout before Exit runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.ServiceModel;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.XtraBars;
using DevExpress.Xpo;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using FENROBEX.DBFramework;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Client.Winform.UIElements.Main.Containers;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Client.Winform.UIElements.Preferences;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard;
using DevExpress.XtraTreeList;

namespace FENROBEX.Client.Winform
{
    public partial class frmMain : RibbonForm
    {

        #region Members
        #endregion

        #region Event Handling
        /// <summary>
        /// Opens the configuration, job or template editor for whatever the user clicked in the
        /// tree or map. Component is either an SolsaVelRecord (server, site or node) or a
        /// TreeListNode (job or template row). Which tab the editor opens on depends on the column
        /// that was clicked.
        /// </summary>
        private void treeContainer_eColumnSelectionChanged(ucMainTreeList.ColumnHeaders Column, object Component)
        {
            // Fallback tab, kept when the clicked column matches none of the four column cases
            // below.
            string uiTabPageToShow = "tabName";

            // The as-cast leaves physicalRecord null when Component is a TreeListNode, so the
            // record-only checks below are skipped for job and template rows.
            SolsaVelRecord physicalRecord = Component as SolsaVelRecord;
            // The list holds at most the one clicked record, because the ConfigNode, ConfigSite
            // and ConfigServer calls all take a list.
            List<SolsaVelRecord> selectedComponentsRecords = new List<SolsaVelRecord>();
            if (physicalRecord != null)
            {
                selectedComponentsRecords.Add(physicalRecord);
            }

            // A record that still needs an upgrade opens no editor at all.
            if (physicalRecord != null && physicalRecord.IsUpgradeRequired)
                return;
            
            // Example: clicking the DAL_DatabaseStatus cell of a site row ends in ConfigSite with
            // "tabDatabase"; any other column keeps "tabName".
            switch (Column)
            {
                case ucMainTreeList.ColumnHeaders.FileFetcher_DeviceIP:
                    uiTabPageToShow = "tabDevice";
                    break;
                case ucMainTreeList.ColumnHeaders.FileFetcher_ServiceStatus:
                    uiTabPageToShow = "tabSchedule";
                    break;
                case ucMainTreeList.ColumnHeaders.DataCoordinator_ServiceStatus:
                    uiTabPageToShow = "tabDataProcessing";
                    break;
                case ucMainTreeList.ColumnHeaders.DAL_DatabaseStatus:
                    uiTabPageToShow = "tabDatabase";
                    break;
            }

            //by default, if the component isn't running, and did not get valid data back from the server, we just don't show anything
            if (physicalRecord != null)
            {
                // A server is looked up by its own PhysicalName and every other record by its
                // RelatedServer's name, so non-server records must have RelatedServer set when
                // they reach this point.
                SolsaVelManagerRecord componentManager = null;
                //Check server connection
                if (physicalRecord is SolsaVelServerRecord)
                    componentManager = FENROBEXRepository.Instance.GetManager(physicalRecord.PhysicalName);
                else
                    componentManager = FENROBEXRepository.Instance.GetManager(physicalRecord.RelatedServer.PhysicalName);

                // No manager means no valid data from that server, so the click is ignored without
                // a message.
                if (componentManager == null)
                    return;

                // Servers are judged by the manager's IsServerRunning flag, while sites and nodes
                // are judged by their own IsRunning flag on the next check.
                if (physicalRecord is SolsaVelServerRecord && !componentManager.IsServerRunning)
                    return;

                if (!(physicalRecord is SolsaVelServerRecord) && !physicalRecord.IsRunning)
                    return;
            }

            //check if the configuration is for pqcdcs and pqcss but not for server
            if (Component is SolsaVelRecord)
            {
                // Component and physicalRecord are the same object here, so the type tests pick
                // the editor; a record of any other subtype opens nothing.
                if (physicalRecord is SolsaVelNodeRecord)
                {
                    ConfigNode(selectedComponentsRecords, uiTabPageToShow);
                }
                else if (physicalRecord is SolsaVelSiteRecord)
                {
                    ConfigSite(selectedComponentsRecords, uiTabPageToShow);
                }
                else if (physicalRecord is SolsaVelServerRecord)
                {
                    ConfigServer(selectedComponentsRecords, uiTabPageToShow);
                }
            }
            else if (Component is TreeListNode)
            {
                TreeListNode node = Component as TreeListNode;
                //Get Server
                SolsaVelRecord parentCompRecord = null;
                // The root row of any tree node is the server row, and its ComponentPhysicalName
                // column holds the server's physical name.
                string strServerPhysicalName = (string)node.RootNode.GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);
                // This lookup is replaced by the site's RelatedServer before it is used in either
                // branch.
                SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(strServerPhysicalName);
                if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.Job)
                {
                    //Get Job
                    string jobName = (string)node.GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);
                    //Get siteName        
                    TreeListNode parentNode = node.ParentNode;
                    string siteStr = (string)parentNode.GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);
                    // The parent row's value may carry extra parts after a colon, and only the
                    // text before the first colon is used as the site name; for example "A:B"
                    // gives "A".
                    string[] arrSiteStr = siteStr.Split(':');

                    // The site is resolved through the repository under the server name read from
                    // the root row.
                    if (!FENROBEXRepository.Instance.TryGetComponent(strServerPhysicalName, arrSiteStr[0], out parentCompRecord))
                        return;//Should not happen!

                    if (!(parentCompRecord is SolsaVelSiteRecord))
                        return; //should not happen!

                    // From here on the site's own RelatedServer is used for the connection check
                    // and the authorization.
                    server = parentCompRecord.RelatedServer;
                    if (server == null) return;                                        
                    //Check if server is online, if not throw message and return
                    if (!server.CheckServerConnection())
                    {
                        string msg = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                        MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Job edits and template edits are both authorized against the same
                    // AddModifyDelete_FileFetcher_Template operation, scoped to the site's
                    // physical name.
                    if (!AuthenticateUserAndAuthrizeAction(server, parentCompRecord.PhysicalName, ServerOperation.AddModifyDelete_FileFetcher_Template))
                        return;

                    //Modify job config file
                    if ((parentCompRecord as SolsaVelSiteRecord).Jobs.ContainsKey(jobName))
                    {
                        // Only jobs present in the site's Jobs dictionary under this name open an
                        // editor; other names fall through silently.
                        JobRecord job
                            = (parentCompRecord as SolsaVelSiteRecord).Jobs[jobName];
                        ModifyJob(job);
                    }
                }
                else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.Template)
                {
                    #region Get Template
                    // Template rows hold an integer id in the ComponentPhysicalName column,
                    // whereas job rows hold the job name string.
                    int templateId = (int)node.GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);
                    //Get siteName        
                    TreeListNode parentNode = node.ParentNode;
                    string siteStr = (string)parentNode.GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);
                    string[] arrSiteStr = siteStr.Split(':');

                    if (!FENROBEXRepository.Instance.TryGetComponent(strServerPhysicalName, arrSiteStr[0], out parentCompRecord))
                        return;//Should not happen!

                    if (!(parentCompRecord is SolsaVelSiteRecord))
                        return; //should not happen!

                    server = parentCompRecord.RelatedServer;
                    if (server == null) return;                    
                    //Check if server is online, if not throw message and return
                    if (!server.CheckServerConnection())
                    {
                        string msg = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                        MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    if (!AuthenticateUserAndAuthrizeAction(server, parentCompRecord.PhysicalName, ServerOperation.AddModifyDelete_FileFetcher_Template))
                        return;

                    // Templates is keyed by the integer id read from the row.
                    TemplateRecord template
                        = (parentCompRecord as SolsaVelSiteRecord).Templates[templateId];
                    #endregion
                    ModifyTemplate(template);
                }
            }

            return;
        }
        /// <summary>
        /// The editor value is updated only while the brightness item is visible, so a hidden
        /// editor keeps its last value.
        /// </summary>
        private void ucTreeMapContainer_eOpacityLevelChanged(string physicalName, int opacityLevel)
        {
            if (barEditItemBrightnessEditor.Visibility == BarItemVisibility.Always)
                barEditItemBrightnessEditor.EditValue = opacityLevel;
        }

        private void ucTreeMapContainer_eMapItemSelected(SolsaVelRecord comp, SolsaVelRecord parent)
        {
            // Only the selected component's physical name is passed to the tree, which then
            // selects the matching row.
            treeContainer.SetSelectedComponent(comp.PhysicalName);
        }

        private void ucTreeMapContainer_eTreeChanged()
        {
            // Any structural change reported by the map leads to a full rebuild of the tree list
            // instead of a partial update.
            HardRefreshTreeList();
        }
        #endregion

        private void repositoryItemZoomTrackBar1_ValueChanged(object sender, EventArgs e)
        {
            // Down on the lock button marks the map as unlocked (see treeContainer_eMapUnlocked),
            // so zoom changes are forwarded only in that state.
            if (barButtonItemLockUnlockComponents.Down)
            {
                DevExpress.XtraEditors.ZoomTrackBarControl barButtonItem
                    = sender as DevExpress.XtraEditors.ZoomTrackBarControl;
                treeContainer.SetMapZoom(barButtonItem.Value);
            }
        }

        private void repositoryItemTrackBar1_ValueChanged(object sender, EventArgs e)
        {
            // Brightness follows the same rule as zoom: the track bar value reaches the map only
            // while the lock button is Down.
            if (barButtonItemLockUnlockComponents.Down)
            {
                DevExpress.XtraEditors.TrackBarControl trackBar
                    = sender as DevExpress.XtraEditors.TrackBarControl;
                treeContainer.SetMapBrightness(trackBar.Value);
            }
            return;
        }

        private void lblStartTip_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void tsmiAddServer_Click(object sender, EventArgs e)
        {
            try
            {
                // The connect dialog loads its translated texts before it is shown modally; any
                // exception from creating or showing it is swallowed.
                UIElements.Main.frmConnectToServer f = new UIElements.Main.frmConnectToServer();
                f.LoadLanguage();
                f.ShowDialog(this);
            }
            catch
            { }
        }

        private void statusTimeText_ItemDoubleClick(object sender, ItemClickEventArgs e)
        {
            // The preferences dialog opens on its "RegionalSettings" page, and the using block
            // disposes it once the modal dialog closes.
            using (FENROBEX.Client.Winform.UIElements.Preferences.frmPreferences frmPropertiesdlg = new FENROBEX.Client.Winform.UIElements.Preferences.frmPreferences("RegionalSettings"))
            {
                frmPropertiesdlg.ShowDialog(this);
            }
        }

        private void frm_eSkinChanged(object sender, StyleChangedEvent e)
        {
            try
            {
                //Set this instance only (DefaultLookAndFeel)
                DevExpress.LookAndFeel.UserLookAndFeel.Default.SetStyle(DevExpress.LookAndFeel.LookAndFeelStyle.Skin, false, true, e.StyleName);

                // The ribbon colours and fonts are applied only after the skin itself has changed,
                // so they sit on top of the new skin.
                SetUIAccordingToStyle(e.StyleName);
            }
            catch
            {
                try //just in case, we try set skin style
                {
                    DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(e.StyleName);

                    SetUIAccordingToStyle(e.StyleName);
                }
                catch
                { }
            }
        }

        private void frm_eSecurityLevelChanged(int amount)
        {
            // The message is shown modally before the form closes, so the user reads the restart
            // notice first; Close then runs the closing handlers and RestartApplication follows.
            string strMsg = LanguagePack.Instance.Translate("Preferences_SecuritySettings_ApplicationRestartMsg");
            ShowMessage(strMsg, MessageBoxIcon.Information, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
            this.Close();
            RestartApplication();
        }
        private void frm_eLanguageChanged(LanguagePack.Language lang)
        {
            // A language change rebuilds the visible texts through RefreshUI and does not reload
            // the tree.
            RefreshUI();
        }
        private void frmServerConfig_eSecurityOptionModified(SolsaVelServerRecord server, bool isOn)
        {
            // Only switching security on triggers a full tree refresh; switching it off changes
            // nothing here.
            if (isOn == true)
            {
                HardRefreshTreeList();
            }
        }
        /// <summary>
        /// Only "FENROBEXDefault" and "Blue" change the ribbon appearance. Any other skin name
        /// leaves whatever the last of these two set.
        /// </summary>
        private void SetUIAccordingToStyle(string styleName)
        {
            //Check if the style is valid
            if (String.IsNullOrEmpty(styleName))
                return;

            // Exceptions while changing appearances are swallowed, so a failure partway can leave
            // some properties set and others not.
            try
            {
                switch (styleName)
                {
                    case "FENROBEXDefault":
                        // FENROBEXDefault turns on foreground overrides for items, the form
                        // caption, page group captions and the status time text, and makes the
                        // group caption and page header fonts bold.
                        barAndDockingController1.AppearancesRibbon.Item.ForeColor = Color.SandyBrown;
                        barAndDockingController1.AppearancesRibbon.Item.Options.UseForeColor = true;

                        barAndDockingController1.AppearancesRibbon.FormCaption.ForeColor = Color.SandyBrown;
                        barAndDockingController1.AppearancesRibbon.FormCaption.Options.UseForeColor = true;

                        barAndDockingController1.AppearancesRibbon.PageGroupCaption.ForeColor = Color.Black;
                        barAndDockingController1.AppearancesRibbon.PageGroupCaption.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point,
                            ((byte)(204)));
                        barAndDockingController1.AppearancesRibbon.PageGroupCaption.Options.UseForeColor = true;

                        barAndDockingController1.AppearancesRibbon.PageHeader.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point,
                            ((byte)(204)));

                        // The status clock is drawn light green only under FENROBEXDefault; the
                        // Blue case clears this override.
                        statusTimeText.Appearance.ForeColor = Color.FromArgb(128, 255, 128);
                        statusTimeText.Appearance.Options.UseForeColor = true;
                        break;
                    case "Blue":
                        // Blue turns off the foreground overrides that FENROBEXDefault turned on,
                        // so the skin's own colours show again.
                        barAndDockingController1.AppearancesRibbon.Item.Options.UseForeColor = false;

                        barAndDockingController1.AppearancesRibbon.PageHeader.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point,
                            ((byte)(204)));

                        barAndDockingController1.AppearancesRibbon.PageGroupCaption.Options.UseForeColor = false;
                        barAndDockingController1.AppearancesRibbon.PageGroupCaption.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point,
                            ((byte)(204)));

                        barAndDockingController1.AppearancesRibbon.FormCaption.Options.UseForeColor = false;

                        // Under Blue, both the second caption colour and the inactive caption
                        // colour take the system active-caption colour.
                        barAndDockingController1.AppearancesRibbon.FormCaptionForeColor2 = SystemColors.ActiveCaption;
                        barAndDockingController1.AppearancesRibbon.FormCaptionForeColorInactive = SystemColors.ActiveCaption;

                        barAndDockingController1.AppearancesRibbon.Gallery.GroupCaption.Options.UseBackColor = false;

                        statusTimeText.Appearance.Options.UseForeColor = false;
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        private void frmMain_SizeChanged(object sender, EventArgs e)
        {
            // Layout and tree updates are suspended for the whole change, and the finally block
            // resumes them even if a step throws.
            SuspendLayout();
            treeContainer.BeginUpdate();
            try
            {
                //Minimize application to system tray 
                if (Settings.Default.MinimizeToSystemTray)
                {
                    // With tray mode on, minimizing removes the taskbar button and shows the
                    // notify icon instead.
                    if (this.WindowState == FormWindowState.Minimized)
                    {
                        this.ShowInTaskbar = false;
                        notifyIcon.Visible = true;
                    }
                }
                else
                {
                    // With tray mode off, a minimized window keeps its taskbar button and the
                    // notify icon stays hidden.
                    if (this.WindowState == FormWindowState.Minimized)
                    {
                        this.ShowInTaskbar = true;
                        notifyIcon.Visible = false;
                    }
                }

                // Restoring to Normal or Maximized always brings back the taskbar button and hides
                // the notify icon, whatever the setting.
                if (this.WindowState == FormWindowState.Maximized || this.WindowState == FormWindowState.Normal)
                {
                    notifyIcon.Visible = false;
                    this.ShowInTaskbar = true;
                }
            }
            finally
            {
                treeContainer.EndUpdate();
                ResumeLayout(true);
            }
        }

        private void frmMain_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // F5 rebuilds the whole tree list from the repository data.
                case Keys.F5:
                    HardRefreshTreeList();
                    break;
                case Keys.F8:
                    break;
            }
        }

        private void frmMain_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+Alt combinations are handled here. The bare Control key event and the O key are
            // excluded, so Ctrl+Alt+O drops to the Ctrl branch below and logs out like Ctrl+O.
            if (e.Alt && e.Control && e.KeyCode.ToString() != "ControlKey" && e.KeyCode != Keys.O)
            {
                // Ctrl+Alt+F8 toggles debug mode. Switching it on also shows the tools, security
                // page and viewer button and unlocks the map; switching it off hides them but does
                // not relock the map.
                if (e.KeyCode == Keys.F8)
                {
                    if (Globals.IsDebugMode)
                    {
                        Globals.IsDebugMode = false;
                        //Make debugStatusText invisible.
                        debugStatus.Visibility = BarItemVisibility.Never;
                        barButtonItemPQZIPViewer.Visibility = BarItemVisibility.Never;
                        ribbonPageGroupTools.Visible = false;
                        ribbonSecurityPage.Visible = false;                        
                        Globals.Log.Report(LogType.Standard, "Debug Mode is OFF.", "system");
                    }
                    else
                    {
                        Globals.IsDebugMode = true;
                        //Make debugStatus visible.
                        debugStatus.Visibility = BarItemVisibility.Always;
                        barButtonItemPQZIPViewer.Visibility = BarItemVisibility.Always;
                        barButtonItemLockUnlockComponents.Down = true;
                        treeContainer.IsLockOpen = true;
                        ribbonPageGroupTools.Visible = true;
                        ribbonSecurityPage.Visible = true;                       
                        Globals.Log.Report(LogType.Standard, "Debug Mode is ON.", "system");
                    }
                }
                else if (e.KeyCode == Keys.L)
                {
                    //Open Excel File for multi language
                    openFileDialogLanguage.Title = LanguagePack.Instance.Translate("MAINForm_CustomLanguage_Title");
                    // The language file dialog starts at the My Computer folder and accepts one
                    // .xls or .xlsx workbook.
                    openFileDialogLanguage.InitialDirectory =
                        Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                    openFileDialogLanguage.Multiselect = false;
                    openFileDialogLanguage.Filter = "Excel 97-2003 Workbook (*.xls)|*.xls|Excel Workbook (*.xlsx)|*.xlsx";
                    openFileDialogLanguage.FileName = string.Empty;
                    DialogResult diagRes = openFileDialogLanguage.ShowDialog(this);
                    // Only Cancel aborts; any other result passes the chosen file name to
                    // LoadCustomLanguage.
                    if (diagRes == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }                    
                    LoadCustomLanguage(openFileDialogLanguage.FileName);
                }
                else if (e.KeyCode == Keys.S)
                {
                    // In debug mode Ctrl+Alt+S toggles status updates; outside debug mode it can
                    // only switch them on, and each change is written to the file log.
                    if (Globals.IsDebugMode)
                    {
                        if (Globals.ActivateStatusUpdate)
                        {
                            Globals.Log.Report(LogType.File, "Activation of Status Update is OFF.", "system");
                            Globals.ActivateStatusUpdate = false;
                        }
                        else
                        {
                            Globals.Log.Report(LogType.File, "Activation of Status Update is ON.", "system");
                            Globals.ActivateStatusUpdate = true;
                        }
                    }
                    else
                    {
                        Globals.ActivateStatusUpdate = true;
                        Globals.Log.Report(LogType.File, "Activation of Status Update is ON.", "system");
                    }

                }
                else if (e.KeyCode == Keys.W)
                {
                    if (Globals.IsDebugMode)
                    {
                        // The wizard is opened non-modally, and only in debug mode. It is flagged
                        // as loaded before it is shown, and the missing-database event flag is
                        // reset after it is shown.
                        UIElements.Main.Wizard.ComponentsCreationWizard.frmComponentsCreationWizard frmComponentsCreationWizardDlg = new UIElements.Main.Wizard.ComponentsCreationWizard.frmComponentsCreationWizard();

                        _IsComponentsCreationWizardLoaded = true;

                        frmComponentsCreationWizardDlg.Show(this);

                        _IsServerMissingDatabaseRunningEventFired = false;
                    }
                }
                else if (e.KeyCode == Keys.U)
                {
                    // Ctrl+Alt+U toggles lab mode; switching lab mode on also switches debug mode
                    // off and hides the debug status item.
                    if (Globals.IsUnofficialMode)
                    {
                        Globals.IsUnofficialMode = false;
                        //Make labMode invisible.
                        labMode.Visibility = BarItemVisibility.Never;
                        ribbonPageGroupMaintenance.Visible = false;
                        Globals.Log.Report(LogType.Standard, "Lab Mode is OFF.", "system");
                    }
                    else
                    {
                        Globals.IsUnofficialMode = true;
                        Globals.IsDebugMode = false;
                        debugStatus.Visibility = BarItemVisibility.Never;
                        //Make labMode visible.
                        labMode.Visibility = BarItemVisibility.Always;
                        ribbonPageGroupMaintenance.Visible = true;
                        Globals.Log.Report(LogType.Standard, "Lab Mode is ON.", "system");
                    }
                }
                else if (e.KeyCode == Keys.C)
                {
                    if (Globals.IsDebugMode == true)
                    {
                        // The debug console opens as a modal dialog with no owner form, and only
                        // in debug mode.
                        frmDebugModeConsole frmDebugModeConsoleDlg = new frmDebugModeConsole();
                        frmDebugModeConsoleDlg.ShowDialog();
                    }
                }
            }

            //Logout
            else if (e.Control && e.KeyCode.ToString() != "ControlKey")
            {
                // Ctrl+O logs out, and so does Ctrl+Alt+O because of the exclusion in the first
                // branch.
                if (e.KeyCode == Keys.O)
                {
                    #region Get server
                    var selectedComponents = treeContainer.GetSelectedComponents();
                    if (selectedComponents.Count == 0)
                        return;

                    // The first selected row's own ComponentPhysicalName is looked up as a server,
                    // so logout happens only when that row names a known server that has security
                    // enabled.
                    string strServerPhysicalName =
                        (string)((TreeListNode)selectedComponents[0]).GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);
                    SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(strServerPhysicalName);
                    #endregion

                    if (server != null && server.IsSecurityEnabled)
                        LogOut(server, UIElements.Security.LogOutOption.SwitchUser);
                }
            }
        }
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The tree layout is saved during FormClosing, which comes before FormClosed calls
            // Exit.
            treeContainer.SaveTreeListStatus();
            Globals.Log.Report(LogType.Standard, "Saved treelist status.", "system");
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            Exit();
        }

        private void frmMain_Activated(object sender, EventArgs e)
        {
        }

        private void treeContainer_eMapUnlocked(bool locked)
        {
            // A true argument puts the ribbon into the locked state: Down is cleared,
            // drag-and-drop and the brightness editor are turned off, and the zoom and brightness
            // handlers stop forwarding values. Both states use the same glyph and differ only in
            // caption, hint and Down.
            if (locked)
            {
                barButtonItemLockUnlockComponents.LargeGlyph = global::FENROBEX.Client.Winform.Properties.Resources.DragNDropLock_32x32;
                barButtonItemLockUnlockComponents.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_LockedComponents");
                barButtonItemLockUnlockComponents.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_LockedComponents_Tooltip");
                barButtonItemLockUnlockComponents.Down = false;
                treeContainer.AllowDragAndDrop = false;
                barEditItemBrightnessEditor.Enabled = false;
            }
            else
            {
                barButtonItemLockUnlockComponents.LargeGlyph = global::FENROBEX.Client.Winform.Properties.Resources.DragNDropLock_32x32;
                barButtonItemLockUnlockComponents.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_UnLockedComponents");
                barButtonItemLockUnlockComponents.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_UnLockedComponents_Tooltip");
                treeContainer.AllowDragAndDrop = true;
                barEditItemBrightnessEditor.Enabled = true;
                barButtonItemLockUnlockComponents.Down = true;
            }
        }
        private void frm_eFontCorrectionChanged(bool val)
        {
            // A font correction change only shows a translated information message; nothing is
            // reapplied here.
            MessageBox.Show(this, LanguagePack.Instance.Translate("Preferences_AppearanceSettings_FontCorrectionMessage"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        private void frm_eRefreshScreenIntervalChanged(int interval)
        {
            // The new interval is passed to the tree container unchanged.
            treeContainer.RefreshInterval = interval;
        }
        private void frm_eServerToClientCommunicationMethodChanged()
        {
            // Changing how the server talks to the client rebuilds the whole tree list.
            HardRefreshTreeList();
        }
   }
}
