/*
 * Ribbon and application-menu handlers for the main form. Most handlers either open a modal dialog
 * or pass the click to a form method such as HardRefreshTreeList, DeleteServer or AddJob. Handlers
 * that act on a selection first read treeContainer.GetSelectedComponents, check how many items
 * there are, and check the node type taken from each node's Tag. If those checks fail, they return
 * without showing anything. The Map, NodesAndSites and Tasks buttons work as one exclusive view
 * group: each shows its own ribbon groups and releases the other two. Exit saves window, lock and
 * tree state, stops repository syncing and ends the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Client.Winform.UIElements.Main.Containers;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Client.Winform.UIElements.Preferences;
using FENROBEX.Client.Winform.Utils;
using static FENROBEX.Client.Winform.Utils.TreeObject;
using FENROBEX.Logger;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform
{
    public partial class frmMain : RibbonForm
    {
        /// <summary>
        /// Runs each time the application menu is about to open, so the "Log out of all" item
        /// matches the current login state. A server counts as logged in only when security is
        /// enabled and IsLoginRequired holds a value of false. A null value, or security turned
        /// off, does not count. The loop stops at the first server that qualifies.
        /// </summary>
        private void AppMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            List<SolsaVelServerRecord> allServers = FENROBEXRepository.Instance.GetAllServers();

            var isThereLoggedInServers = false;

            foreach (var server in allServers)
            {
                if (server.IsSecurityEnabled)
                {
                    if (server.IsLoginRequired != null)
                    {
                        if (!server.IsLoginRequired.Value) //Server is logged in:
                        {
                            isThereLoggedInServers = true;
                            break;
                        }
                    }
                }
            }

            if (isThereLoggedInServers) //Show the "Log out of all" button:
            {
                // Enabled and Visibility always change together, so the item is never visible
                // while disabled or hidden while enabled.
                barButtonItemLogoutAll.Enabled = true;
                barButtonItemLogoutAll.Visibility = BarItemVisibility.Always;
            }
            else //Hide the log out of all button:
            {
                barButtonItemLogoutAll.Visibility = BarItemVisibility.Never;
                barButtonItemLogoutAll.Enabled = false;
            }
        }

        private void barButtonItemEditConfig_ItemClick(object sender, ItemClickEventArgs e)
        {
            UIElements.Preferences.Utils.frmConfigurationSelection frm = new UIElements.Preferences.Utils.frmConfigurationSelection();
            frm.ShowDialog(this);
        }

        private void barButtonItemCleanServers_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Button2 (Cancel) is the default button, so pressing Enter dismisses the prompt
            // without cleaning anything.
            DialogResult result = MessageBox.Show(this, LanguagePack.Instance.Translate("General_ServerCleaningInitialMsg"), 
                string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);

            if (result == DialogResult.Cancel) return;

            // The cleanup runs on the UI thread. The completion message below appears only after
            // this call returns.
            FENROBEXRepository.Instance.CleanDuplicateServerConfigurationsAndRepositories();

            MessageBox.Show(this, LanguagePack.Instance.Translate("General_ServerCleaningMsg"), 
                string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void barButtonItemAddServer_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Any exception raised while creating, localizing or showing the connect dialog is
            // caught and discarded, so nothing is reported to the user.
            try
            {
                frmConnectToServer frm = new frmConnectToServer();
                frm.LoadLanguage();
                frm.ShowDialog(this);
            }
            catch { }
        }

        private void barButtonItemClearPopups_ItemClick(object sender, ItemClickEventArgs e)
        {
            ClearPopups();
        }

        private void barButtonItemResetSystem_ItemClick(object sender, ItemClickEventArgs e)
        {
            frmMultiProgressServers frm = new frmMultiProgressServers();
            frm.LoadLanguage();
            frm.ShowDialog(this);
        }

        /// <summary>
        /// A server is removed only when exactly one item is selected, that item is a server node
        /// with no child nodes, and the server is not waiting for a login. For example, a
        /// security-enabled server with IsLoginRequired = true returns here. A server with
        /// IsLoginRequired = null, or with security turned off, goes on to DeleteServer.
        /// </summary>
        private void barButtonItemRemoveServer_ItemClick(object sender, ItemClickEventArgs e)
        {
            List<object> selectedItems = this.treeContainer.GetSelectedComponents();

            if (selectedItems.Count > 1 || selectedItems.Count < 1) return;

            TreeListNode node = selectedItems[0] as TreeListNode;
            if ((TreeNodeType)node.Tag != TreeNodeType.FENROBEXServer) return; //Not a server:
            if (node.HasChildren) return; //Server has sites \ components:

            // Repository records are keyed by the physical name shown in the tree. The components
            // wizard looks servers up with the same key.
            string serverPhysicalName = this.treeContainer.GetNodePhysicalName(node);
            SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(serverPhysicalName);

            if (server.IsSecurityEnabled)
            {
                if (server.IsLoginRequired != null)
                {
                    if (server.IsLoginRequired.Value)
                        return;
                }
            }
            
            DeleteServer();
        }

        /// <summary>
        /// Import is only offered for a single selected node of type FENROBEXNode.
        /// </summary>
        private void barButtonItemImportPQZIPs_ItemClick(object sender, ItemClickEventArgs e)
        {
            List<object> selectedItems = this.treeContainer.GetSelectedComponents();

            if (selectedItems.Count > 1 || selectedItems.Count == 0) return;

            TreeListNode node = selectedItems[0] as TreeListNode;
            if ((TreeNodeType)node.Tag != TreeNodeType.FENROBEXNode) return;

            // The dialog is a shared form field, so every property is set again on each click.
            // Clearing FileName stops the previous selection from being pre-filled.
            this.openFileDialogImportPQZIP.Title = LanguagePack.Instance.Translate("ImportPQZIPFiles_Title");
            this.openFileDialogImportPQZIP.Multiselect = true;
            this.openFileDialogImportPQZIP.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
            // The text before the bar is what the dialog displays; the pattern after it chooses
            // the files. With Multiselect on, every chosen file is returned through FileNames.
            this.openFileDialogImportPQZIP.Filter = "PQZIP Files (*.PQZIP)|*.pqzip"; // set filter
            this.openFileDialogImportPQZIP.FileName = string.Empty; //Clear recent files.
            
            DialogResult result = this.openFileDialogImportPQZIP.ShowDialog(this);
            // Only Cancel stops here. Any other result reads the chosen file names.
            if (result == System.Windows.Forms.DialogResult.Cancel) return;

            List<string> fileNames = this.openFileDialogImportPQZIP.FileNames.ToList();
        }

        /// <summary>
        /// Down already shows the toggle state after the click. Down = true means unlocked:
        /// drag-and-drop is allowed, the map is unlocked and IsLockOpen is set. Exit saves
        /// IsLockOpen under the "IsLockOpen" setting. The glyph, caption and hint change to match
        /// the new state.
        /// </summary>
        private void barButtonItemLockUnlockComponents_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (barButtonItemLockUnlockComponents.Down == true)
            {
                barButtonItemLockUnlockComponents.LargeGlyph = Properties.Resources.DragNDropUnlocked_32x32;
                barButtonItemLockUnlockComponents.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_UnLockedComponents");
                barButtonItemLockUnlockComponents.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_UnLockedComponents_Tooltip");
                
                this.treeContainer.AllowDragAndDrop = true;
                this.treeContainer.IsMapLocked = false;
                this.treeContainer.IsLockOpen = true;

                List<object> selectedItems = this.treeContainer.GetSelectedComponents();

                // The && stops evaluation early, so the cast to TreeListNode runs only when
                // exactly one item is selected. The brightness editor is enabled only for a single
                // selected site. Locking again leaves it as it is.
                if (selectedItems.Count == 1 && (TreeNodeType)(selectedItems[0] as TreeListNode).Tag == TreeNodeType.FENROBEXSite)
                {
                    barEditItemBrightnessEditor.Enabled = true;

                }
            }
            else
            {
                barButtonItemLockUnlockComponents.LargeGlyph = Properties.Resources.DragNDropLock_32x32;
                barButtonItemLockUnlockComponents.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_LockedComponents");
                barButtonItemLockUnlockComponents.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_LockedComponents_Tooltip");

                this.treeContainer.AllowDragAndDrop = false;
                this.treeContainer.IsMapLocked = true;
                this.treeContainer.IsLockOpen = false;
            }
        }

        /// <summary>
        /// First the tree is rebuilt from the repository, then the service buttons are updated so
        /// they match the reloaded state. barButtonRefresh uses the same two steps.
        /// </summary>
        private void barButtonItemRefreshAdministration_ItemClick(object sender, ItemClickEventArgs e)
        {
            HardRefreshTreeList();
            this.SetFENROBEXServiceButtons();
        }

        private void barButtonItemMaximizeMap_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The branch depends on the state before the click. A maximized map goes back to the
            // default tree width; otherwise the split collapses to Panel1. In both cases the
            // button then shows the action that is still available, so after restoring it offers
            // "Maximize" again.
            if (this.treeContainer.IsMapMaximized)
            {
                this.treeContainer.MaximizeTreeView(ucMainTreeList.TreeListView.SingleSiteNodes, 
                    this.treeContainer.DEFAULT_TREELIST_WIDTH);
                this.barButtonItemMaximizeMap.LargeGlyph = Properties.Resources.MaximizeMap_32x32;
                this.barButtonItemMaximizeMap.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_MaximizeMap");
                this.barButtonItemMaximizeMap.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_MaximizeMap_Tooltip");
            }
            else
            {
                this.treeContainer.MaximizeTreeView(ucMainTreeList.TreeListView.SingleSiteNodes, SplitCollapsePanel.Panel1);
                this.barButtonItemMaximizeMap.LargeGlyph = Properties.Resources.NormalMap_32x32;
                this.barButtonItemMaximizeMap.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_NormalMap");
                this.barButtonItemMaximizeMap.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_NormalMap_Tooltip");
            }
        }

        private void barButtonItemPreferences_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Every preferences event is wired before ShowDialog, so each change made in the
            // dialog reaches the main form while the dialog is still open. This dialog is shown
            // without an owner window.
            frmPreferences frm = new frmPreferences();
            frm.eSkinChanged += new frmPreferences.NotifySkinChanged__delegate (this.frm_eSkinChanged);
            frm.eLanguageChanged += new frmPreferences.NotifyLanguageChangedHandler(this.frm_eLanguageChanged);
            frm.eRefreshScreenIntervalChanged += new frmPreferences.NotifyRefreshScreenIntervalChanged__delegate (this.frm_eRefreshScreenIntervalChanged);
            frm.eFontCorrectionChanged += new frmPreferences.NotifyFontCorrectionChanged__delegate (this.frm_eFontCorrectionChanged);
            frm.eServerToClientCommunicationMethodChanged += new frmPreferences.NotifyServerToClientCommunicationMethodChanged__delegate(frm_eServerToClientCommunicationMethodChanged);
            frm.eMaxPopupChanged += new frmPreferences.NotifyMaxPopupChanged__delegate (this.frm_eMaxPopupChanged);
            frm.eSecurityLevelChanged += new frmPreferences.NotifySecurityLevelChanged__delegate (this.frm_eSecurityLevelChanged);
            frm.ShowDialog();
            
        }

        private void barButtonItemFENROBEXStop_ItemClick(object sender, ItemClickEventArgs e)
        {
            // After the service stops, the tree is rebuilt so the nodes reflect the stopped
            // service. The Start handler does not refresh the tree.
            StopPQSCADAService();
            HardRefreshTreeList();
        }

        private void barButtonItemFENROBEXStart_ItemClick(object sender, ItemClickEventArgs e)
        {
            StartPQSCADAService();
        }

        private void barButtonItemUpgrade_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        private void barButtonItemDeleteSite_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.DeleteSite();
        }

        private void barButtonItemAddSite_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.AddSite();
        }

        private void barButtonItemDeleteNode_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.DeleteNode();
        }

        private void barButtonItemAddNode_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.AddNode();
        }

        private void barButtonRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            HardRefreshTreeList();
            this.SetFENROBEXServiceButtons();
        }

        private void barButtonItemAbout_ItemClick(object sender, ItemClickEventArgs e)
        {
            frmAboutBox frm = new frmAboutBox();
            frm.ShowDialog(this);
        }

        private void barButtonItemExit_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.Close();
        }

        private void barButtonItemHelp_ItemClick(object sender, ItemClickEventArgs e)
        {          
            Help.ShowHelp(this, this.hlpMainForm.HelpNamespace);
        }

        private void barButtonRefreshJobs_ItemClick(object sender, ItemClickEventArgs e)
        {            
            // Only the tree is refreshed here. The service buttons stay as they were, unlike the
            // Refresh and Refresh Administration buttons.
            HardRefreshTreeList();
        }

        private void barButtonItemAddTemplate_ItemClick(object sender, ItemClickEventArgs e)
        {
            AddTemplate();
        }

        private void barButtonItemDeleteTemplate_ItemClick(object sender, ItemClickEventArgs e)
        {
            DeleteTemplate();
        }

        private void barButtonDeleteJob_ItemClick(object sender, ItemClickEventArgs e)
        {
            DeleteJob();
        }

        private void barButtonAddJob_ItemClick(object sender, ItemClickEventArgs e)
        {
            AddJob();
        }

        /// <summary>
        /// The wizard opens only after a chain of checks. Exactly one TreeListNode must be selected
        /// and it must be a server. The repository must have both a server record and a manager
        /// record for the node's physical name, and the manager must be running. Any failed check
        /// returns without a message, except the database/upgrade check, which warns the user
        /// first.
        /// </summary>
        private void barButtonItemComponentsWizard_ItemClick(object sender, ItemClickEventArgs e)
        {
            List<object> selectedItems = this.treeContainer.GetSelectedComponents();
            if (selectedItems.Count != 1) return;
            if (!(selectedItems[0] is TreeListNode)) return;

            TreeListNode node = selectedItems[0] as TreeListNode;
            if ((TreeNodeType)node.Tag != TreeNodeType.FENROBEXServer) return;

            string addr = (string)node.GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);

            SolsaVelServerRecord server = FENROBEXRepository.Instance.GetServer(addr);
            if (server == null) return;

            SolsaVelManagerRecord manager = FENROBEXRepository.Instance.GetManager(addr);
            if (manager == null) return;
            if (!manager.IsManagerRunning) return;

            // If the manager reports a local database or an upgrade is required, the wizard is not
            // opened and the warning is shown.
            if (manager.IsLocalServerHasDatabase || manager.IsUpgradeRequired)
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("General_ServerHasDatabaseMsg"),
                 string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                return;
            }

            UIElements.Main.Wizard.ComponentsCreationWizard.frmComponentsCreationWizard frm = new UIElements.Main.Wizard.ComponentsCreationWizard.frmComponentsCreationWizard();
            frm.LoadLanguage();
            frm.LoadData();
            // The server is assigned after LoadLanguage and LoadData have already run.
            frm.Server = server;
            frm.ShowDialog();
            
        }

        /// <summary>
        /// The three view buttons act as a radio group. When a click would release the
        /// already-pressed Map button, the else branch presses it again, so one view always stays
        /// selected. SuspendLayout and ResumeLayout wrap the ribbon and panel changes, and the
        /// finally block resumes layout even if a step throws.
        /// </summary>
        private void barButtonItemMap_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.SuspendLayout();
            try
            {
                if (barButtonItemMap.Down == true)
                {
                    this.ribbonPageGroupJobs.Visible = false;
                    this.ribbonPageGroupTemplates.Visible = false;
                    this.ribbonPageGroupComponents.Visible = false;
                    this.ribbonPageGroupMapTools.Visible = true;
                    this.barButtonItemTasks.Down = false;
                    this.barButtonItemNodesAndSites.Down = false;

                    // The selection is captured before the tree switches views. The loop below
                    // works from this saved list.
                    List<object> selectedItems = this.treeContainer.GetSelectedComponents();

                    this.treeContainer.SwitchViewInTreeList(ucMainTreeList.TreeListView.NodesSitesView);

                    //Get Sites:
                    String phName;
                    foreach (object o in selectedItems)
                    {
                        if (o is TreeListNode)
                        {
                            TreeListNode node = o as TreeListNode;
                            // For a job or template item, this walks up the parents to the nearest
                            // site and focuses that site by its physical name. If no site is found
                            // before a null parent, nothing is focused. When several items are
                            // selected, each site found is passed to SetFocusedComponent in
                            // selection order.
                            if ((TreeNodeType)node.Tag == TreeNodeType.Job ||
                                (TreeNodeType)node.Tag == TreeNodeType.JobsFolder ||
                                (TreeNodeType)node.Tag == TreeNodeType.Template ||
                                (TreeNodeType)node.Tag == TreeNodeType.TemplatesFolder)
                            {
                                while (true)
                                {
                                    node = node.ParentNode;

                                    if (node == null) break;

                                    if ((TreeNodeType)node.Tag != TreeNodeType.FENROBEXSite) continue;

                                    phName = (String)node.GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);
                                    this.treeContainer.SetFocusedComponent(phName);
                                    break;
                                }
                            }
                        }
                    }

                    // The start tip is sent behind everything else so the map panel shown next is
                    // not covered.
                    this.lblStartTip.SendToBack();
                    this.treeContainer.ShowMap();
                }
                else
                {
                    barButtonItemMap.Down = true;
                }
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Uses the same radio-group pattern as the Map button. It brings the main panel forward,
        /// shows only the components ribbon group and releases the other two view buttons.
        /// </summary>
        private void barButtonItemNodesAndSites_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.SuspendLayout();
            try
            {
                if (this.barButtonItemNodesAndSites.Down == true)
                {
                    this.pnlFormFill.BringToFront();
                    this.ribbonPageGroupJobs.Visible = false;
                    this.ribbonPageGroupTemplates.Visible = false;
                    this.ribbonPageGroupMapTools.Visible = false;
                    this.ribbonPageGroupComponents.Visible = true;
                    this.barButtonItemTasks.Down = false;
                    this.barButtonItemMap.Down = false;

                    List<object> selectedItems = this.treeContainer.GetSelectedComponents();
                    this.treeContainer.SwitchViewInTreeList(ucMainTreeList.TreeListView.NodesSitesView);
                    // Job and template items do not belong in the nodes-and-sites view, so they
                    // are deselected after the switch. Other selected items stay selected.
                    foreach (object o in selectedItems)
                    {
                        if (o is TreeListNode)
                        {
                            TreeListNode node = o as TreeListNode;
                            if ((TreeNodeType)node.Tag == TreeNodeType.Job ||
                                (TreeNodeType)node.Tag == TreeNodeType.JobsFolder ||
                                (TreeNodeType)node.Tag == TreeNodeType.Template || 
                                (TreeNodeType)node.Tag == TreeNodeType.TemplatesFolder)
                            {
                                this.treeContainer.UnselectNode(node);
                            }
                        }
                    }

                    // The start tip is brought forward only when the tree has no items, so it
                    // covers an empty view but not a filled one.
                    if (this.treeContainer.IsTreeEmpty)
                    {
                        this.lblStartTip.BringToFront();
                    }

                    this.treeContainer.MaximizeTreeView(ucMainTreeList.TreeListView.NodesSitesView, this.Width);

                }
                else
                {
                    barButtonItemNodesAndSites.Down = true;
                }
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Switches to the jobs view with the same radio-group pattern. The tree changes are made
        /// between BeginUpdate and EndUpdate, and the inner finally always ends the update, even if
        /// switching or deselecting throws.
        /// </summary>
        private void barButtonItemTasks_ItemClick(object sender, ItemClickEventArgs e)
        {
            this.SuspendLayout();
            try
            {
                if (this.barButtonItemTasks.Down == true)
                {
                    this.pnlFormFill.BringToFront();
                    this.ribbonPageGroupJobs.Visible = true;
                    this.ribbonPageGroupTemplates.Visible = true;
                    this.ribbonPageGroupComponents.Visible = false;
                    this.ribbonPageGroupMapTools.Visible = false;
                    this.barButtonItemNodesAndSites.Down = false;
                    this.barButtonItemMap.Down = false;

                    List<object> selectedItems = this.treeContainer.GetSelectedComponents();
                    this.treeContainer.BeginUpdate();
                    try
                    {
                        this.treeContainer.SwitchViewInTreeList(ucMainTreeList.TreeListView.JobsView);
                        for (int i = 0; i < selectedItems.Count; i++)
                        {
                            object o = selectedItems[i];

                            if (o is TreeListNode)
                            {
                                TreeListNode node = o as TreeListNode;
                                // Selected FENROBEX node items are deselected by physical name,
                                // and focus is removed, because the jobs view shows jobs and
                                // templates. An exception for one node is swallowed so the loop
                                // moves on to the next item.
                                if ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXNode)
                                {
                                    try
                                    {
                                        string nodePhysicalName = (string)node.GetValue((int)ucMainTreeList.ColumnHeaders.ComponentPhysicalName);
                                        this.treeContainer.UnselectComponent(nodePhysicalName);
                                        this.treeContainer.UnfocusNode();
                                    }
                                    catch { }
                                }
                            }
                        }

                        this.treeContainer.MaximizeTreeView(ucMainTreeList.TreeListView.JobsView, this.Width);
                    }
                    finally
                    {
                        this.treeContainer.EndUpdate();
                    }

                    if (this.treeContainer.IsTreeEmpty)
                    {
                        this.lblStartTip.BringToFront();
                    }
                }
                else
                {
                    this.barButtonItemTasks.Down = true;
                }
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        private void barButtonItemPQZIPViewer_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Starts the viewer executable from the application's startup folder. A
            // Win32Exception, raised for example when the file cannot be started, leads to the
            // fallback below. Other exception types are not caught here.
            try
            {
                Process process = new Process();
                string path = Path.Combine(Application.StartupPath, "FENROBEX.PQZIP.Viewer.exe");
                ProcessStartInfo psi = new ProcessStartInfo(path);
                process.StartInfo = psi;
                process.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
                string startupPath = Application.StartupPath;
                // The fallback applies only when the client runs from its project bin folder
                // inside a source tree. In any other location the failure ends silently, without a
                // message.
                if (startupPath.Contains(@"FENROBEX.Client.Winform\bin"))
                {
                    int indexOfApplication = startupPath.IndexOf(@"FENROBEX.Client.Winform\bin");
                    // The base path keeps everything before the project folder. For example,
                    // "C:\src\FENROBEX.Client.Winform\bin\Debug" becomes "C:\src\".
                    string basePath = startupPath.Substring(0, indexOfApplication);

                    try
                    {
                        // The fallback always looks in the viewer project's x86 Debug output under
                        // the shared base path. The message below appears only if that attempt
                        // fails too.
                        startupPath = Path.Combine(basePath, @"FENROBEX.PQZIP.Viewer\bin\x86\Debug");
                        string path = Path.Combine(startupPath, "FENROBEX.PQZIP.Viewer.exe");
                        Process process = new Process();
                        ProcessStartInfo psi = new ProcessStartInfo(path);
                        process.StartInfo = psi;
                        process.Start();

                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        MessageBox.Show(this, LanguagePack.Instance.Translate("General_MissingApplicationMsg"),
                            string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        private void barButtonItemLogoutAll_ItemClick(object sender, ItemClickEventArgs e)
        {
            // A logout is attempted on every repository server, not only on those the menu check
            // treats as logged in. Each server for which LogOutQuietMode returns false is added as
            // "VirtualName [PhysicalName]" below a header line. The message box appears only when
            // at least one logout failed.
            List<SolsaVelServerRecord> allServers = FENROBEXRepository.Instance.GetAllServers();
            StringBuilder errors = new StringBuilder();
            errors.AppendLine(LanguagePack.Instance.Translate("Security_LogOut_FailureMsg"));
            bool errorFound = false;
            
            foreach (var server in allServers)
            {
                if (!LogOutQuietMode(server))
                {
                    errorFound = true;
                    errors.AppendLine(server.VirtualName + " [" + server.PhysicalName + "]");
                }       
            }

            if (errorFound)
            {
                MessageBox.Show(this, errors.ToString(),
                      string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Shutdown runs in a fixed order: log the start, store the window state, stop repository
        /// syncing, store the lock state, write the settings file, save the tree, hide the tray
        /// icon, stop listening to system events, then exit the application.
        /// </summary>
        private void Exit()
        {
            Globals.Log.Report(LogType.FileAndEvent, "Management shutdown has been initiated...", "system");

            #region Save app window size and loaction.

            //Save the last location and size:
            if (WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default["MainFormState"] = 0;
                Properties.Settings.Default["MainFormSize"] = this.Size;
                Properties.Settings.Default["MainFormLocation"] = this.Location;
            }
            else if (this.WindowState == FormWindowState.Maximized)
            {
                Properties.Settings.Default["MainFormState"] = 1;
                Properties.Settings.Default["MainFormSize"] = this.Size;
                Properties.Settings.Default["MainFormLocation"] = this.Location;
            }

            Globals.Log.Report(LogType.FileAndEvent, "Saved Management window state, size and location.", "system");
            #endregion

            Globals.Log.Report(LogType.FileAndEvent, "Stopping the Repository service.", "system");
            // Repository syncing is stopped with a five-second time limit before the remaining
            // state is saved.
            FENROBEXRepository.Instance.StopSyncRepositories(TimeSpan.FromSeconds(5));


            Properties.Settings.Default["IsLockOpen"] = treeContainer.IsLockOpen;
            Globals.Log.Report(LogType.FileAndEvent, "Saved Lock state.", "system");

            // A single Save call writes both the window values and the lock value set above. The
            // tree is saved separately through SaveTreeList.
            Properties.Settings.Default.Save();

            treeContainer.SaveTreeList();

            // The tray icon is hidden before exit so it does not stay in the notification area
            // after the process ends.
            notifyIcon.Visible = false;

            Globals.Log.Report(LogType.FileAndEvent, "Exiting Management.", "system");
            this.StopListeningToSystemEvents();
            Application.Exit();
        }
    }
}
