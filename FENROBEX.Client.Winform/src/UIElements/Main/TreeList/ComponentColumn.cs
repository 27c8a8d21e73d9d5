/*
 * Supplies the Components column of the main tree list: its translated header, the right-click
 * menu for the selected rows, the status text and tooltip for its cells, and the raw cell value.
 * OnCreateContextMenu reads the node type from the Tag of the first selected TreeListNode. It then
 * looks up the matching server, node, site or job record in the repository singleton and adds
 * ToolStripMenuItems. Their Enabled state follows server status, database-offline flags, login
 * state and debug mode. Every click handler only forwards a ucMainTreeList.ColumnOperations value
 * to NotifyContextMenuItemActivated, so the action behind each item runs wherever that
 * notification is handled.
 */
namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    /// <summary>
    /// Plugs into ColumnBase through its On... overrides. Apart from one constant it keeps no
    /// fields, so each call works only from its arguments, the repository singleton and the global
    /// mode flags.
    /// </summary>
    public class ComponentColumn : ColumnBase
    {
        /// <summary>
        /// File name joined to the log folder that the server reports, to decide whether the server
        /// menu offers Import Components.
        /// </summary>
        private const string COMPONENTS_XML_FILE = "SolsaVels.xml";

        /// <summary>
        /// Header text comes from the language pack by key, so it follows whichever translation is
        /// active.
        /// </summary>
        protected override string OnLoadLanguage()
        {
            return FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_Column_Components");
        }

        /// <summary>
        /// Builds contextMenu for the current selection. The Tag of the first selected TreeListNode
        /// picks the branch: remote component, node, site, server, job, template, jobs folder or
        /// templates folder. A parent row first gets expand and collapse entries, and an empty
        /// selection gets Connect to Server. Items are added in display order with separators
        /// between groups, and each item's Enabled flag is set right after it is added. Several
        /// branches return as soon as their last item is placed. Any exception ends the build
        /// silently and keeps the items already added.
        /// </summary>
        protected override void OnCreateContextMenu(System.Windows.Forms.ContextMenuStrip contextMenu, ucMainTreeList.TreeListView treeView, string serverPhysicalName, System.Collections.Generic.List<object> selectedObjects, bool isListHomogenous, bool isListHasSingleRoot, bool isObjectParent, string cellValue, object statusValue, bool isUpgradeRequired, bool isLockOpen)
        {
            // A fresh ToolStripMenuItem or ToolStripSeparator is built into these for every entry;
            // they carry no state from one entry to the next.
            System.Windows.Forms.ToolStripMenuItem ctxMenuItem = null;
            System.Windows.Forms.ToolStripSeparator ctxSepMenuItem = null;
            // True only when more than one row is selected and isListHomogenous is true. Most
            // single-target items below are greyed out in that case, so an action meant for one
            // object cannot be started on a group.
            bool selectedObject_IsServer = false;
            // Set for a multi-row selection with isListHomogenous false. Such a selection ends the
            // method with at most the expand and collapse entries.
            bool multiSelectError = false;
            // Holds the index returned by the most recent Items.Add, so the Enabled changes
            // written after each item act on that item. It stays 0 until something is added.
            int itemIndex = 0;
            // Starts true and is cleared by a Stopped or Stopping status. The job, template and
            // folder branches also clear it from the owning site's own Status.
            bool serverRunning = true;

            try
            {
                // Remote-component rows are handled first, before any server lookup, and get a
                // single Delete item. The first selected object is cast to TreeListNode and its
                // Tag to TreeNodeType, so every branch expects the selection to hold tree nodes
                // whose Tag is that enum.
                if (selectedObjects != null && selectedObjects.Count > 0 &&
                    (FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType)(((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag) ==
                    FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType.FENROBEXRemoteComponent)
                {
                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Delete"), null, new System.EventHandler(tsmiDeleteComponent_Click));
                    // The Contains check before each Add keeps a given item object from being
                    // inserted into the collection twice; the same guard is used for every item
                    // below.
                    if (!contextMenu.Items.Contains(ctxMenuItem)) { contextMenu.Items.Add(ctxMenuItem); }

                    // Returning here keeps the remote-component menu to that one Delete entry.
                    return;
                }

                #region ComponentType != FENROBEXRemoteComponent

                // Filled only when something is selected. The node, site and server branches read
                // its database-offline parameter, ComponentBeingUpgraded and security flags from
                // it.
                FENROBEX.Client.Winform.Utils.SolsaVelServerRecord selectedServer = null;

                if (selectedObjects.Count > 0)
                {
                    // Without a server physical name no repository lookup can be made, so the menu
                    // is left as it stands.
                    if (string.IsNullOrEmpty(serverPhysicalName))
                        return;

                    // GetUserLoggedInData is called on the fetched record each time the menu
                    // opens, before any branch reads that record.
                    selectedServer = FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.GetServer(serverPhysicalName);
                    selectedServer.GetUserLoggedInData();
                }


                // statusValue is compared as text. Only the exact values Stopped and Stopping mark
                // the server as not running; any other status, database errors included, leaves
                // serverRunning true.
                if (((string)statusValue == "Stopped") || ((string)statusValue == "Stopping"))
                    serverRunning = false;

                // For a group (parent) row, Expand Branch and Collapse Branch go in first, so they
                // sit at the top whichever branch runs next.
                if (isObjectParent)
                {
                    // when group node selected
                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_ExpandBranch"), null, new System.EventHandler(tsmiExpandBranch_Click));
                    // Add returns the new item's position, which is kept in itemIndex so the item
                    // can be adjusted after it is added.
                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_CollapseBranch"), null, new System.EventHandler(tsmiCollapseBranch_Click));
                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }
                }

                if (selectedObjects != null && selectedObjects.Count > 0)
                {
                    // Worked cases: three rows selected with isListHomogenous true set
                    // selectedObject_IsServer and the menu is built with many items greyed out.
                    // Two rows with isListHomogenous false set multiSelectError and the method
                    // stops. A single row leaves both flags false.
                    if (selectedObjects.Count > 1)
                    {
                        if (isListHomogenous)
                            selectedObject_IsServer = true;
                        else
                            multiSelectError = true;
                    }

                    if (multiSelectError)
                        return;

                    // Node rows. Refresh comes first and is never disabled. The node record is
                    // then found by the value in the row's ComponentPhysicalName column.
                    if ((FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType)(((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag) ==
                        FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType.FENROBEXNode)
                    {
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Refresh"), null, new System.EventHandler(tsmiRefresh_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        DevExpress.XtraTreeList.Nodes.TreeListNode dataNode = selectedObjects[0] as DevExpress.XtraTreeList.Nodes.TreeListNode;
                        string componentPhysicalName = (string)dataNode.GetValue(((ucMainTreeList.ColumnHeaders.ComponentPhysicalName).ToString()));

                        FENROBEX.Client.Winform.Utils.SolsaVelRecord dataComponent = null;
                        // If the repository has no component by that name, the menu keeps only
                        // Refresh and any expand and collapse entries.
                        if (!FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentPhysicalName, out dataComponent))
                            return;

                        // The record is cast with as; the indexer reads below expect a
                        // SolsaVelNodeRecord.
                        FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord dataNodeComponent = dataComponent as FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord;

                        // The node counts as offline when its NodeDatabaseIsOffline parameter, or
                        // failing that the server's ServerDatabaseIsOffline parameter, reads
                        // exactly DatabaseOffline. The node value is tested first; the server
                        // value is tested only when the node value does not match.
                        bool database_is_offline = false;
                        if (dataNodeComponent[FENROBEX.Server.Common.Node.NodeParameter.NodeDatabaseIsOffline] != null &&
                            dataNodeComponent[FENROBEX.Server.Common.Node.NodeParameter.NodeDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            database_is_offline = true;
                        }
                        else if (selectedServer[FENROBEX.Server.Common.Server.ServerParameter.ServerDatabaseIsOffline] != null &&
                            selectedServer[FENROBEX.Server.Common.Server.ServerParameter.ServerDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            database_is_offline = true;
                        }

                        // Separates Refresh from the items that depend on the node's status.
                        ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                        contextMenu.Items.Add(ctxSepMenuItem);

                        // A DatabaseGeneralError status offers Set New Database Connection and
                        // then falls through to the shared Delete at the end of this branch.
                        // statusValue.ToString() is called without a null check, so a null status
                        // throws and the catch ends the menu after the separator.
                        if (statusValue.ToString() == "DatabaseGeneralError")
                        {
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SetNewDatabaseConnection"), null, new System.EventHandler(tsmiModifyDBConnection_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }
                            // for group selection
                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                        }
                        else
                        {
                            // A node whose database is of an older version gets only Upgrade and
                            // Delete. The method then returns, so the viewer and config items and
                            // the shared Delete at the end of the branch are not added.
                            if (statusValue.ToString() == "DatabaseOfOlderVersion")
                            {
                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Upgrade"), null, new System.EventHandler(tsmiUpgrade_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }
                                // Upgrade needs an online database and a selection with a single
                                // root.
                                if (database_is_offline || (!isListHasSingleRoot))
                                    contextMenu.Items[itemIndex].Enabled = false;

                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Delete"), null, new System.EventHandler(tsmiDeleteComponent_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                // Delete is also blocked while the server record's
                                // ComponentBeingUpgraded equals this node's physical name.
                                if (database_is_offline || (!isListHasSingleRoot))
                                    contextMenu.Items[itemIndex].Enabled = false;
                                else if (selectedServer.ComponentBeingUpgraded == dataNodeComponent.PhysicalName)
                                    contextMenu.Items[itemIndex].Enabled = false;

                                return;
                            }

                            // Node with a usual status: Log Viewer, the debug-only Event Viewer,
                            // Config, a separator, then the shared Delete.
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new System.EventHandler(tsmiLogViewer_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            // Log Viewer is disabled for a multi-selection or an offline database.
                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;

                            if (statusValue.ToString() == "DatabaseGeneralError")
                            {
                                contextMenu.Items[itemIndex].Enabled = false;
                            }

                            // debug mode
                            // ----------
                            if (FENROBEX.Client.Winform.Globals.IsDebugMode)
                            {
                                if (serverRunning && !database_is_offline)
                                {
                                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_EventViewer"), null, new System.EventHandler(tsmiEventViewer_Click));
                                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                    if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;

                                    if (statusValue.ToString() == "DatabaseGeneralError")
                                    {
                                        contextMenu.Items[itemIndex].Enabled = false;
                                    }
                                }
                            }
                            // ----------

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Config"), null, new System.EventHandler(tsmiConfig_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            // Config needs an online database and a single-root selection.
                            if (database_is_offline || (!isListHasSingleRoot))
                                contextMenu.Items[itemIndex].Enabled = false;

                            // Config is also greyed out for a Stopped status, even though
                            // serverRunning is only used by the debug item in this branch.
                            if (statusValue.ToString() == "DatabaseGeneralError" || statusValue.ToString() == "Stopped")
                            {
                                contextMenu.Items[itemIndex].Enabled = false;
                            }

                            ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                            contextMenu.Items.Add(ctxSepMenuItem);
                        }

                        // This Delete is shared by the DatabaseGeneralError path and the usual
                        // path. It is disabled for a selection with more than one root, or while
                        // the server is upgrading this node.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Delete"), null, new System.EventHandler(tsmiDeleteComponent_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (!isListHasSingleRoot)
                            contextMenu.Items[itemIndex].Enabled = false;
                        else if (selectedServer.ComponentBeingUpgraded == dataNodeComponent.PhysicalName)
                            contextMenu.Items[itemIndex].Enabled = false;
                    }
                    else if ((FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType)(((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag) ==
                        FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType.FENROBEXSite)
                    {
                        // Site rows. The site record is found by the ComponentPhysicalName column.
                        // Offline state is decided as for nodes: the site's parameter first, then
                        // the server's.
                        DevExpress.XtraTreeList.Nodes.TreeListNode dataNode = selectedObjects[0] as DevExpress.XtraTreeList.Nodes.TreeListNode;
                        string componentPhysicalName = (string)dataNode.GetValue(((ucMainTreeList.ColumnHeaders.ComponentPhysicalName).ToString()));

                        FENROBEX.Client.Winform.Utils.SolsaVelRecord dataComponent = null;
                        if (!FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentPhysicalName, out dataComponent))
                            return;

                        FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord dataSiteComponent = dataComponent as FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord;

                        bool database_is_offline = false;
                        if (dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline] != null &&
                            dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            database_is_offline = true;
                        }
                        else if (selectedServer[FENROBEX.Server.Common.Server.ServerParameter.ServerDatabaseIsOffline] != null &&
                            selectedServer[FENROBEX.Server.Common.Server.ServerParameter.ServerDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            database_is_offline = true;
                        }

                        // In the all-components and single-site-nodes views a site gets its
                        // management menu, and in the jobs view it gets job items. In any other
                        // view no site items are added.
                        if (treeView == ucMainTreeList.TreeListView.AllComponents || (treeView == ucMainTreeList.TreeListView.SingleSiteNodes))
                        {
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Refresh"), null, new System.EventHandler(tsmiRefresh_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                            contextMenu.Items.Add(ctxSepMenuItem);

                            // A site with an older database gets Upgrade, which needs a running
                            // server and an online database. It also gets Delete, which needs a
                            // running server and must not be the component being upgraded. Then
                            // the method returns.
                            if ((statusValue).ToString() == "DatabaseOfOlderVersion")
                            {
                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Upgrade"), null, new System.EventHandler(tsmiUpgrade_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                if (!serverRunning || database_is_offline)
                                    contextMenu.Items[itemIndex].Enabled = false;

                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Delete"), null, new System.EventHandler(tsmiDeleteComponent_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                if (!serverRunning)
                                    contextMenu.Items[itemIndex].Enabled = false;
                                else if (selectedServer.ComponentBeingUpgraded == dataSiteComponent.PhysicalName)
                                    contextMenu.Items[itemIndex].Enabled = false;

                                return;
                            }

                            // Add Node is disabled for a multi-selection, a stopped or stopping
                            // server, or an offline database. Add Site and Config below use the
                            // same rule.
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_AddNode"), null, new System.EventHandler(tsmiAddNode_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (!serverRunning || database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;

                            // debug mode
                            // ---------------------
                            if (FENROBEX.Client.Winform.Globals.IsDebugMode)
                            {
                                if (serverRunning && !database_is_offline)
                                {
                                    // Add Nodes is a debug-only entry, offered only while the
                                    // server runs with its database online.
                                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_AddNodes"), null, new System.EventHandler(tsmiAddNodes_Click));
                                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                    if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                }
                            }
                            // ---------------------

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_AddSite"), null, new System.EventHandler(tsmiAddSite_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (!serverRunning || database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;


                            // Separates the add items from the viewer, notification and config
                            // items.
                            ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                            contextMenu.Items.Add(ctxSepMenuItem);

                            // Log Viewer needs a single row and an online database but not a
                            // running server.
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new System.EventHandler(tsmiLogViewer_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;

                            // debug mode
                            // ---------- 
                            if (FENROBEX.Client.Winform.Globals.IsDebugMode)
                            {
                                if (serverRunning && !database_is_offline)
                                {
                                    // Debug-only Event Viewer, offered under the same running and
                                    // online condition as Add Nodes.
                                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("Event Viewer"), null, new System.EventHandler(tsmiEventViewer_Click));
                                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                    if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                }
                            }
                            // ----------

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_NotificationsManager"), null, new System.EventHandler(tsmiNotificationsManager_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (database_is_offline || selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Config"), null, new System.EventHandler(tsmiConfig_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (!serverRunning || database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;


                            ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                            contextMenu.Items.Add(ctxSepMenuItem);

                            // itemIndex is reset before the last item; the Enabled decisions below
                            // act on the index this Add returns.
                            itemIndex = 0;
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Delete"), null, new System.EventHandler(tsmiDeleteComponent_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            // Delete for sites: a parent row always disables it, with or without
                            // multi-selection. Otherwise, with the database online it is enabled
                            // unless the server is upgrading this site. With the database offline
                            // the item keeps the Enabled value it was built with.
                            if (selectedObject_IsServer && isObjectParent == true)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (isObjectParent)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else
                            {
                                if (!database_is_offline)
                                {
                                    if (selectedServer.ComponentBeingUpgraded == dataSiteComponent.PhysicalName)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                    else
                                        contextMenu.Items[itemIndex].Enabled = true;
                                }
                            }
                        }
                        else if (treeView == ucMainTreeList.TreeListView.JobsView)
                        {
                            // In the jobs view a site offers Refresh, Log Viewer and Event Log,
                            // then Add Job and Add Template. The viewers need a single row and an
                            // online database; the add items also need a running server.
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Refresh"), null, new System.EventHandler(tsmiRefresh_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new System.EventHandler(tsmiLogViewer_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer || database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;

                            // Event Log is wired to tsmiEventLog_Click, which raises the same
                            // EventViewer operation as the Event Viewer item.
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_EventLog"), null, new System.EventHandler(tsmiEventLog_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer || database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;

                            ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                            contextMenu.Items.Add(ctxSepMenuItem);

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_AddJob"), null, new System.EventHandler(tsmiAddJob_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (!serverRunning || database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_AddTemplate"), null, new System.EventHandler(tsmiAddTemplate_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (!serverRunning || database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;
                        }
                    }
                    else if ((FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType)(((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag) ==
                        FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType.FENROBEXServer)
                    {
                        if (selectedObjects.Count == 0)
                            return;

                        // Server rows. When this server's manager is running and reports no
                        // database on the local server, Create Database and Run Components Wizard
                        // lead the menu, followed by a separator. Without a manager record these
                        // are skipped and the rest of the menu is still built.
                        FENROBEX.Client.Winform.Utils.SolsaVelManagerRecord dataManagerRecord = FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.GetManager(serverPhysicalName);
                        if (dataManagerRecord != null)
                        {
                            if (dataManagerRecord.IsManagerRunning == true && (!dataManagerRecord.IsLocalServerHasDatabase))
                            {
                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_CreateDatabase"), null, new System.EventHandler(tsmiCreateDatabase_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { 
                                    itemIndex = contextMenu.Items.Add(ctxMenuItem); 
                                }
                                else
                                {
                                    if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                }

                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_RunComponentsWizard"), null, new System.EventHandler(tsmiRunComponentsWizard_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { 
                                    itemIndex = contextMenu.Items.Add(ctxMenuItem); 
                                }
                                else
                                {
                                    if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                }

                                ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                contextMenu.Items.Add(ctxSepMenuItem);
                            }
                        }

                        if (!(selectedObjects[0] is DevExpress.XtraTreeList.Nodes.TreeListNode))
                            return;

                        // From here on the server record fetched at the top is required; without
                        // it the menu ends after the database-creation items.
                        if (selectedServer == null)
                            return;

                        // For a server row, only the server-level ServerDatabaseIsOffline
                        // parameter decides the offline state.
                        bool database_is_offline = false;
                        if (selectedServer[FENROBEX.Server.Common.Server.ServerParameter.ServerDatabaseIsOffline] != null &&
                            selectedServer[FENROBEX.Server.Common.Server.ServerParameter.ServerDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            database_is_offline = true;
                        }

                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Refresh"), null, new System.EventHandler(tsmiRefresh_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        // Copy Link is disabled for a multi-selection; Refresh above is not.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_CopyLink"), null, new System.EventHandler(tsmiCopyLink_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (selectedObject_IsServer)
                            contextMenu.Items[itemIndex].Enabled = false;

                        // Restart Server, with its own separator, appears only in debug or
                        // unofficial mode and only when a single row is selected.
                        if (FENROBEX.Client.Winform.Globals.IsDebugMode || FENROBEX.Client.Winform.Globals.IsUnofficialMode)
                        {
                            if (!(selectedObject_IsServer))
                            {
                                ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                contextMenu.Items.Add(ctxSepMenuItem);

                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_RestartServer"), null, new System.EventHandler(tsmiRestartServer_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                if (selectedObject_IsServer)
                                    contextMenu.Items[itemIndex].Enabled = false;
                            }
                        }

                        // The full server menu is built only in the all-components and
                        // single-site-nodes views; any other view gets the short menu in the final
                        // else. The manager record is fetched again by the server's own
                        // PhysicalName, and a missing record ends the menu here.
                        if (treeView == ucMainTreeList.TreeListView.AllComponents || treeView == ucMainTreeList.TreeListView.SingleSiteNodes)
                        {
                            FENROBEX.Client.Winform.Utils.SolsaVelManagerRecord dataManagerRecord2 = FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.GetManager(selectedServer.PhysicalName);
                            if (dataManagerRecord2 == null)
                                return;

                            // When the manager reports that the server needs an upgrade, the menu
                            // holds Upgrade, Upgrade All and, for a non-parent row, Delete
                            // Database, and then returns. Only Upgrade All gets the
                            // multi-selection and offline checks, because itemIndex points at it
                            // when they run.
                            if (dataManagerRecord2.DoesServerNeedUpgrade)
                            {
                                ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                contextMenu.Items.Add(ctxSepMenuItem);

                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Upgrade"), null, new System.EventHandler(tsmiUpgrade_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_UpgradeAll"), null, new System.EventHandler(tsmiUpgradeAll_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                if (selectedObject_IsServer)
                                    contextMenu.Items[itemIndex].Enabled = false;
                                else if (database_is_offline)
                                    contextMenu.Items[itemIndex].Enabled = false;

                                if (isObjectParent == false)
                                {
                                    ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                    contextMenu.Items.Add(ctxSepMenuItem);

                                    // Delete Database is wired to tsmiDeleteComponent_Click, so it
                                    // raises the same Delete operation as the component Delete
                                    // items. It is left out for parent rows.
                                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DeleteDatabase"), null, new System.EventHandler(tsmiDeleteComponent_Click));
                                    if (!contextMenu.Items.Contains(ctxMenuItem)) { 
                                        itemIndex = contextMenu.Items.Add(ctxMenuItem); 
                                    }
                                    else
                                    {
                                        if (selectedObject_IsServer)
                                            contextMenu.Items[itemIndex].Enabled = false;
                                    }
                                }

                                return;
                            }
                            else
                            {
                                // Usual server menu: Disconnect and Change Communication Binding
                                // are always added. Everything after them depends on the manager
                                // reporting the server as running.
                                ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                contextMenu.Items.Add(ctxSepMenuItem);

                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DisconnectServer"), null, new System.EventHandler(tsmiDisconnect_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { 
                                    itemIndex = contextMenu.Items.Add(ctxMenuItem); 
                                }
                                else
                                {
                                    if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                }

                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_ChangeCommBinding"), null, new System.EventHandler(tsmiChangeCommunicationBinding_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                if (selectedObject_IsServer)
                                    contextMenu.Items[itemIndex].Enabled = false;

                                // Login items on a running server with security enabled: a null or
                                // true IsLoginRequired shows Log In, and false shows Log Out. In
                                // debug mode Log Out is a parent item whose drop-down holds Switch
                                // User, Log Out And Remove Credentials and Log Out.
                                if (dataManagerRecord2.IsServerRunning)
                                {
                                    if (selectedServer.IsSecurityEnabled)
                                    {
                                        if (selectedServer.IsLoginRequired == null || selectedServer.IsLoginRequired == true)
                                        {
                                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogIn"), null, new System.EventHandler(tsmiLogIn_Click));
                                            if (!contextMenu.Items.Contains(ctxMenuItem))
                                            {
                                                itemIndex = contextMenu.Items.Add(ctxMenuItem);
                                            }

                                            if (selectedObject_IsServer)
                                            {
                                                contextMenu.Items[itemIndex].Enabled = false;
                                            }
                                            else if (database_is_offline)
                                            {
                                                contextMenu.Items[itemIndex].Enabled = false;
                                            }
                                        }
                                        else
                                        {
                                            if (FENROBEX.Client.Winform.Globals.IsDebugMode)
                                            {
                                                System.Windows.Forms.ToolStripItem[] ctxSubItems = new System.Windows.Forms.ToolStripItem[3];

                                                // The three sub-items carry the click handlers. The
                                                // parent Log Out item is built from this array and
                                                // has no handler of its own.
                                                ctxSubItems[0] = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SubMenu_SwitchUser"), null, new System.EventHandler(tsmiSwitchUser_Click));
                                                ctxSubItems[1] = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SubMenu_LogOutAndRemoveCredentials"), null, new System.EventHandler(tsmiLogOutDiscardCredentials_Click));
                                                ctxSubItems[2] = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SubMenu_LogOut"), null, new System.EventHandler(tsmiLogOut_Click));

                                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogOut"), null, ctxSubItems);
                                            }
                                            else
                                            {
                                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogOut"), null, new System.EventHandler(tsmiLogOut_Click));
                                            }

                                            if (!contextMenu.Items.Contains(ctxMenuItem))
                                            {
                                                itemIndex = contextMenu.Items.Add(ctxMenuItem);
                                            }

                                            if (selectedObject_IsServer)
                                            {
                                                contextMenu.Items[itemIndex].Enabled = false;
                                            }
                                            else if (database_is_offline)
                                            {
                                                contextMenu.Items[itemIndex].Enabled = false;
                                            }
                                        }
                                    }

                                    // On a secured server the menu stops after Log In until a user
                                    // is logged in, which hides the site, viewer, config and
                                    // delete items. Worked case: IsSecurityEnabled true with
                                    // IsLoginRequired null returns here; with IsLoginRequired
                                    // false the menu continues.
                                    if (selectedServer.IsSecurityEnabled)
                                    {
                                        if ((selectedServer.IsSecurityEnabled) && (selectedServer.IsLoginRequired == null || selectedServer.IsLoginRequired == true))
                                            return;
                                    }

                                    ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                    contextMenu.Items.Add(ctxSepMenuItem);

                                    // Add Site is disabled for a Stopped or Stopping status, an
                                    // offline database, or a multi-selection.
                                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_AddSite"), null, new System.EventHandler(tsmiAddSite_Click));
                                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                    if (!serverRunning || database_is_offline)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                    else if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;

                                    // With status DatabaseOfNewerVersion, the viewer, manager,
                                    // config and import items are left out; Delete Database
                                    // further down can still be added.
                                    if ((string)statusValue != "DatabaseOfNewerVersion")
                                    {

                                        ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                        contextMenu.Items.Add(ctxSepMenuItem);

                                        if (FENROBEX.Client.Winform.Globals.IsDebugMode)
                                        {
                                            if (serverRunning && !database_is_offline)
                                            {
                                                // Debug-only Event Viewer, added only while the
                                                // server runs with its database online.
                                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("Event Viewer"), null, new System.EventHandler(tsmiEventViewer_Click));
                                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                                if (selectedObject_IsServer)
                                                    contextMenu.Items[itemIndex].Enabled = false;
                                            }
                                        }

                                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new System.EventHandler(tsmiLogViewer_Click));
                                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                        if (selectedObject_IsServer)
                                            contextMenu.Items[itemIndex].Enabled = false;
                                        else if (database_is_offline)
                                            contextMenu.Items[itemIndex].Enabled = false;


                                        // User Manager is offered only on secured servers. It is
                                        // enabled only on the primary security server, for a
                                        // single row, with the database online.
                                        if (selectedServer.IsSecurityEnabled)
                                        {
                                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_UserManager"), null, new System.EventHandler(tsmiUserManager_Click));
                                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                            if (selectedObject_IsServer)
                                                contextMenu.Items[itemIndex].Enabled = false;
                                            else if (database_is_offline)
                                                contextMenu.Items[itemIndex].Enabled = false;
                                            else if (!(selectedServer.IsPrimarySecurityServer))
                                                contextMenu.Items[itemIndex].Enabled = false;
                                        }

                                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_NotificationsManager"), null, new System.EventHandler(tsmiNotificationsManager_Click));
                                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                        if (database_is_offline)
                                            contextMenu.Items[itemIndex].Enabled = false;
                                        else if (selectedObject_IsServer)
                                            contextMenu.Items[itemIndex].Enabled = false;

                                        // Server Config uses tsmiServerConfig_Click, which raises
                                        // the same Config operation as the component Config item.
                                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Config"), null, new System.EventHandler(tsmiServerConfig_Click));
                                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                        if (selectedObject_IsServer)
                                            contextMenu.Items[itemIndex].Enabled = false;
                                        else if (!serverRunning || database_is_offline)
                                            contextMenu.Items[itemIndex].Enabled = false;

                                        // Only for a running server with its database online is
                                        // the configuration fetched: one ServerLogFolder
                                        // parameter, requested with a five-second timeout. A null
                                        // or empty result, or a missing key, leaves Import
                                        // Components out.
                                        if (serverRunning && (!database_is_offline))
                                        {
                                            System.Collections.Generic.List<FENROBEX.Server.Common.Server.ServerParameter> requestedConfig = new System.Collections.Generic.List<FENROBEX.Server.Common.Server.ServerParameter>();
                                            requestedConfig.Add(FENROBEX.Server.Common.Server.ServerParameter.ServerLogFolder);
                                            System.Collections.Generic.Dictionary<FENROBEX.Server.Common.Server.ServerParameter, object> resultConfig = selectedServer.GetServerConfig(requestedConfig, System.TimeSpan.FromSeconds(5));
                                            object valueLogFolder;
                                            if (resultConfig != null && resultConfig.Count > 0 && resultConfig.TryGetValue(FENROBEX.Server.Common.Server.ServerParameter.ServerLogFolder, out valueLogFolder))
                                            {
                                                // The components file is looked for by the client
                                                // with File.Exists on the folder path the server
                                                // reported, so Import Components appears only when
                                                // that path can be reached from this machine. For
                                                // example, a log folder of C:\Logs gives
                                                // C:\Logs\SolsaVels.xml.
                                                string componentsFile = System.IO.Path.Combine(((string)valueLogFolder), COMPONENTS_XML_FILE);
                                                if (System.IO.File.Exists(componentsFile))
                                                {
                                                    ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                                    contextMenu.Items.Add(ctxSepMenuItem);

                                                    // Import Components gets its own separator and is
                                                    // disabled for a multi-selection.
                                                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_ImportComponents"), null, new System.EventHandler(tsmiImportComponents_Click));
                                                    if (!contextMenu.Items.Contains(ctxMenuItem)) { 
                                                        itemIndex = contextMenu.Items.Add(ctxMenuItem); 
                                                    }

                                                    if (selectedObject_IsServer)
                                                        contextMenu.Items[itemIndex].Enabled = false;
                                                }
                                            }
                                        }
                                    }

                                    // Delete Database closes the running-server menu for
                                    // non-parent rows. It sits inside the running-server block, so
                                    // when the manager reports the server as not running this menu
                                    // has no delete entry.
                                    if (isObjectParent == false)
                                    {
                                        ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                                        contextMenu.Items.Add(ctxSepMenuItem);

                                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DeleteDatabase"), null, new System.EventHandler(tsmiDeleteComponent_Click));
                                        if (!contextMenu.Items.Contains(ctxMenuItem))
                                        {
                                            itemIndex = contextMenu.Items.Add(ctxMenuItem);
                                        }
                                        else
                                        {
                                            if (selectedObject_IsServer)
                                                contextMenu.Items[itemIndex].Enabled = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Short server menu for other views, such as the jobs view:
                            // Disconnect, Change Communication Binding, login items, then Log
                            // Viewer and Notifications Manager.
                            ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                            contextMenu.Items.Add(ctxSepMenuItem);

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DisconnectServer"), null, new System.EventHandler(tsmiDisconnect_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem))
                            {
                                itemIndex = contextMenu.Items.Add(ctxMenuItem);
                            }

                            else
                            {
                                if (selectedObject_IsServer)
                                    contextMenu.Items[itemIndex].Enabled = false;
                            }

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_ChangeCommBinding"), null, new System.EventHandler(tsmiChangeCommunicationBinding_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;

                            // A missing manager record ends this menu after the connection items.
                            FENROBEX.Client.Winform.Utils.SolsaVelManagerRecord dataManagerRecord3 = FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.GetManager(selectedServer.PhysicalName);
                            if (dataManagerRecord3 == null)
                                return;

                            if (dataManagerRecord3.IsServerRunning && selectedServer.IsSecurityEnabled)
                            {
                                // Here only an explicit true selects Log In. A null
                                // IsLoginRequired goes to the Log Out branch, and the security
                                // check further down then ends the menu.
                                if (selectedServer.IsLoginRequired == true)
                                {
                                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogIn"), null, new System.EventHandler(tsmiLogIn_Click));
                                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                    if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                    else if (database_is_offline)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                }
                                else
                                {
                                    if (FENROBEX.Client.Winform.Globals.IsDebugMode)
                                    {
                                        System.Windows.Forms.ToolStripItem[] ctxSubItems = new System.Windows.Forms.ToolStripItem[3];

                                        ctxSubItems[0] = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SubMenu_SwitchUser"), null, new System.EventHandler(tsmiSwitchUser_Click));
                                        ctxSubItems[1] = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SubMenu_LogOutAndRemoveCredentials"), null, new System.EventHandler(tsmiLogOutDiscardCredentials_Click));
                                        ctxSubItems[2] = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SubMenu_LogOut"), null, new System.EventHandler(tsmiLogOut_Click));

                                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogOut"), null, ctxSubItems);
                                    }
                                    else
                                    {
                                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogOut"), null, new System.EventHandler(tsmiLogOut_Click));
                                    }

                                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                    if (selectedObject_IsServer)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                    else if (database_is_offline)
                                        contextMenu.Items[itemIndex].Enabled = false;
                                }
                            }

                            // A secured server with IsLoginRequired null or true stops here,
                            // before the viewer items.
                            if (selectedServer.IsSecurityEnabled)
                            {
                                if ((selectedServer.IsSecurityEnabled) && (selectedServer.IsLoginRequired == null || selectedServer.IsLoginRequired == true))
                                    return;
                            }

                            ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                            contextMenu.Items.Add(ctxSepMenuItem);

                            // Log Viewer and Notifications Manager each need a single row and an
                            // online database.
                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new System.EventHandler(tsmiLogViewer_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;

                            ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_NotificationsManager"), null, new System.EventHandler(tsmiNotificationsManager_Click));
                            if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                            if (database_is_offline)
                                contextMenu.Items[itemIndex].Enabled = false;
                            else if (selectedObject_IsServer)
                                contextMenu.Items[itemIndex].Enabled = false;
                        }
                    }
                    else if ((FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType)(((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag) ==
                        FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType.Job)
                    {
                        bool isDatabaseOffLine = false;
                        // Job rows. The owning site is the job's parent node. The text before the
                        // first colon in the parent's second column (index 1) is the site's
                        // physical name: for a value like A:B the lookup uses A, and a value with
                        // no colon is used whole.
                        DevExpress.XtraTreeList.Nodes.TreeListNode JobNode = (DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0];

                        DevExpress.XtraTreeList.Nodes.TreeListNode componentNode = JobNode.ParentNode;
                        string componentValue = (string)componentNode.GetValue(1);
                        FENROBEX.Client.Winform.Utils.SolsaVelRecord dataComponent = null;

                        // Get component value
                        string[] valueParts = componentValue.Split(new char[] { ':' });
                        // If no such site is found, the menu keeps only what was added before this
                        // branch.
                        if (!FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, valueParts[0], out dataComponent))
                            return;

                        // For jobs, serverRunning follows the site's own Status instead of the
                        // statusValue passed in, so any site status other than Running disables
                        // the job actions. Offline state comes only from the site's parameter, not
                        // the server's.
                        FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord dataSiteComponent = dataComponent as FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord;
                        if (dataSiteComponent.Status != FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Running)
                            serverRunning = false;

                        if (dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline] != null &&
                            dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            isDatabaseOffLine = true;
                        }


                        // The job node's second column holds the job ID, which is the key into the
                        // site's Jobs dictionary.
                        string jobIdValue = (string)JobNode.GetValue(1);
                        if (dataSiteComponent.Jobs.ContainsKey(jobIdValue))
                        {
                            // look if job has been stopped previously. no point in stopping the job again
                            double columnJobStatusProgressBarValue = 0;
                            string columnJobStatusJobStatusValue = string.Empty;
                            FENROBEX.Client.Winform.Utils.JobRecord dataJob = dataSiteComponent.Jobs[jobIdValue];
                            // The job status is read for the JobStatus column, and its third
                            // output is compared with the text False. Any other value, empty
                            // included, offers Stop Job. The returned cell text is assigned to the
                            // cellValue parameter.
                            cellValue = dataJob.GetComponentStatuseForCell(ucMainTreeList.ColumnHeaders.JobStatus, out columnJobStatusProgressBarValue, out columnJobStatusJobStatusValue);
                            if (columnJobStatusJobStatusValue != "False")
                            {
                                ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_StopJob"), null, new System.EventHandler(tsmiStopJob_Click));
                                if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                                if (selectedObject_IsServer || !serverRunning || isDatabaseOffLine)
                                    contextMenu.Items[itemIndex].Enabled = false;
                            }
                        }

                        // Rerun Job is disabled for a multi-selection, a site that is not running,
                        // or an offline database. The block below also disables it for
                        // event-triggered jobs and for jobs whose IsExecuting status reads True.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_RerunJob"), null, new System.EventHandler(tsmiRerunJob_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (selectedObject_IsServer)
                            contextMenu.Items[itemIndex].Enabled = false;
                        else if (!serverRunning || isDatabaseOffLine)
                            contextMenu.Items[itemIndex].Enabled = false;

                        // Only scheduled jobs that are not executing can be re-run
                        if (dataSiteComponent.Jobs.ContainsKey(jobIdValue))
                        {
                            FENROBEX.Client.Winform.Utils.JobRecord dataJob = dataSiteComponent.Jobs[jobIdValue];
                            if (dataJob.TriggerType == FENROBEX.Client.Winform.Utils.JobBase.TriggerType.EventTriggered)
                                contextMenu.Items[itemIndex].Enabled = false;

                            // itemIndex still points at Rerun Job here, since nothing has been
                            // added since it.
                            string isExecutingJobNow;
                            if (dataJob.TryGetJobStatus("IsExecuting", out isExecutingJobNow) && isExecutingJobNow == "True")
                                contextMenu.Items[itemIndex].Enabled = false;
                        }

                        // Modify Job follows the same multi-selection, running and offline rules
                        // as Rerun Job.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_ModifyJob"), null, new System.EventHandler(tsmiModifyJob_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (selectedObject_IsServer)
                            contextMenu.Items[itemIndex].Enabled = false;
                        else if (!serverRunning || isDatabaseOffLine)
                            contextMenu.Items[itemIndex].Enabled = false;

                        // Delete Job stays enabled for a multi-selection, unlike Modify Job; it
                        // needs only a running site and an online database.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_DeleteJob"), null, new System.EventHandler(tsmiDeleteJob_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (!serverRunning || isDatabaseOffLine)
                            contextMenu.Items[itemIndex].Enabled = false;

                        ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                        contextMenu.Items.Add(ctxSepMenuItem);

                        // Event Log, after its own separator, needs a single row and an online
                        // database but not a running site.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_EventLog"), null, new System.EventHandler(tsmiEventLog_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (selectedObject_IsServer)
                            contextMenu.Items[itemIndex].Enabled = false;
                        else if (isDatabaseOffLine)
                            contextMenu.Items[itemIndex].Enabled = false;
                    }
                    else if ((FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType)(((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag) ==
                        FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType.Template)
                    {
                        bool isDatabaseOffLine = false;
                        // Template rows find their site exactly as job rows do, from the parent
                        // node's text before the first colon, with the same running and offline
                        // rules.
                        DevExpress.XtraTreeList.Nodes.TreeListNode TemplateNode = (DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0];

                        DevExpress.XtraTreeList.Nodes.TreeListNode componentNode = TemplateNode.ParentNode;
                        string componentValue = (string)componentNode.GetValue(1);
                        FENROBEX.Client.Winform.Utils.SolsaVelRecord dataComponent = null;

                        // Get component value
                        string[] valueParts = componentValue.Split(new char[] { ':' });
                        if (!FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, valueParts[0], out dataComponent))
                            return;

                        FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord dataSiteComponent = dataComponent as FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord;
                        if (dataSiteComponent.Status != FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Running)
                            serverRunning = false;

                        if (dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline] != null &&
                            dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            isDatabaseOffLine = true;
                        }

                        // Modify Template is disabled for a multi-selection, a site that is not
                        // running, or an offline database.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_ModifyTemplate"), null, new System.EventHandler(tsmiModifyTemplate_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (selectedObject_IsServer)
                            contextMenu.Items[itemIndex].Enabled = false;
                        else if (!serverRunning || isDatabaseOffLine)
                            contextMenu.Items[itemIndex].Enabled = false;

                        // Delete Template, like Delete Job, is not disabled for a multi-selection.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_DeleteTemplate"), null, new System.EventHandler(tsmiDeleteTemplate_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (!serverRunning || isDatabaseOffLine)
                            contextMenu.Items[itemIndex].Enabled = false;
                    }
                    else if ((FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType)(((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag) ==
                        FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType.JobsFolder)
                    {
                        bool isDatabaseOffLine = false;

                        // Jobs-folder rows pass the parent node's second-column text to the lookup
                        // whole, without splitting on a colon as job and template rows do. The
                        // templates folder below works the same way.
                        DevExpress.XtraTreeList.Nodes.TreeListNode ViewNode = (DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0];

                        DevExpress.XtraTreeList.Nodes.TreeListNode componentNode = ViewNode.ParentNode;
                        string componentValue = (string)componentNode.GetValue(1);
                        FENROBEX.Client.Winform.Utils.SolsaVelRecord dataComponent = null;
                        if (!FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentValue, out dataComponent))
                            return;

                        FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord dataSiteComponent = dataComponent as FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord;
                        if (dataSiteComponent.Status != FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Running)
                            serverRunning = false;
                        if (dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline] != null &&
                            dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            isDatabaseOffLine = true;
                        }

                        // Add Job is disabled for a multi-selection, a site that is not running,
                        // or an offline database.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_AddJob"), null, new System.EventHandler(tsmiAddJob_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (selectedObject_IsServer)
                            contextMenu.Items[itemIndex].Enabled = false;
                        else if (!serverRunning || isDatabaseOffLine)
                            contextMenu.Items[itemIndex].Enabled = false;
                    }
                    else if ((FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType)(((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag) ==
                        FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType.TemplatesFolder)
                    {
                        bool isDatabaseOffLine = false;

                        DevExpress.XtraTreeList.Nodes.TreeListNode ViewNode = (DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0];

                        DevExpress.XtraTreeList.Nodes.TreeListNode componentNode = ViewNode.ParentNode;
                        string componentValue = (string)componentNode.GetValue(1);
                        FENROBEX.Client.Winform.Utils.SolsaVelRecord dataComponent = null;
                        if (!FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentValue, out dataComponent))
                            return;

                        FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord dataSiteComponent = dataComponent as FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord;
                        if (dataSiteComponent.Status != FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Running)
                            serverRunning = false;
                        if (dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline] != null &&
                            dataSiteComponent[FENROBEX.Server.Common.Site.SiteParameter.SiteDatabaseIsOffline].ToString() == "DatabaseOffline")
                        {
                            isDatabaseOffLine = true;
                        }

                        // Add Template uses the same rule as Add Job in the jobs folder.
                        ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_AddTemplate"), null, new System.EventHandler(tsmiAddTemplate_Click));
                        if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                        if (selectedObject_IsServer)
                            contextMenu.Items[itemIndex].Enabled = false;
                        else if (!serverRunning || isDatabaseOffLine)
                            contextMenu.Items[itemIndex].Enabled = false;
                    }
                }
                else if (selectedServer != null)
                {

                    ctxSepMenuItem = new System.Windows.Forms.ToolStripSeparator();
                    contextMenu.Items.Add(ctxSepMenuItem);

                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_AddSite"), null, new System.EventHandler(tsmiAddNode_Click));
                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                    if (!serverRunning)
                        contextMenu.Items[itemIndex].Enabled = false;

                }
                else
                {
                    // With nothing selected no server was looked up, so Connect to Server is the
                    // only item offered after any expand and collapse entries.
                    ctxMenuItem = new System.Windows.Forms.ToolStripMenuItem(FENROBEX.Server.Common.LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_ConnectToServer"), null, new System.EventHandler(tsmiConnectToServer_Click));
                    if (!contextMenu.Items.Contains(ctxMenuItem)) { itemIndex = contextMenu.Items.Add(ctxMenuItem); }

                    return;
                }
                #endregion ComponentType != FENROBEXRemoteComponent

            }
            catch { }
        }

        #region Events

        #region Server & Node & Site
        /// <summary>
        /// Each click handler below forwards one ColumnOperations value to the base class's
        /// NotifyContextMenuItemActivated and does nothing else; the receiver of that notification
        /// carries out the action for the current selection.
        /// </summary>
        private void tsmiUpgrade_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.Upgrade);
        }
        private void tsmiUpgradeAll_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.UpgradeAll);
        }
        private void tsmiAddServer_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.AddServer);
        }
        private void tsmiEnableSecurity_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.EnableSecurity);
        }
        private void tsmiCreateDatabase_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.CreateDatabase);
        }
        private void tsmiRunComponentsWizard_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.RunComponentsWizard);
        }
        private void tsmiModifyDBConnection_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ModifyDBConnection);
        }
        private void tsmiAddNode_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.AddNode);
        }
        private void tsmiExpandBranch_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ExpandBranch);
        }
        private void tsmiCollapseBranch_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.CollapseBranch);
        }
        private void tsmiAddNodes_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.AddNodes);
        }
        private void tsmiAddSite_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.AddSite);
        }

        /// <summary>
        /// Both the Delete items and the Delete Database items on server rows are wired here, so
        /// all of them raise the Delete operation.
        /// </summary>
        private void tsmiDeleteComponent_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.Delete);
        }
        private void tsmiConnectToServer_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ConnectToServer);
        }
        private void tsmiDisconnect_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DisconnectFromServer);
        }
        private void tsmiChangeCommunicationBinding_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ChangeCommunicationBinding);
        }
        /// <summary>
        /// tsmiRefreshJob_Click raises this same Refresh operation.
        /// </summary>
        private void tsmiRefresh_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.Refresh);
        }
        private void tsmiImportComponents_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ImportComponents);
        }
        private void tsmiRename_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.Rename);
        }
        /// <summary>
        /// Config is also raised by tsmiServerConfig_Click, so component and server config items
        /// reach the same operation.
        /// </summary>
        private void tsmiConfig_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.Config);
        }
        private void tsmiCopyLink_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.CopyLink);
        }
        private void tsmiRestartServer_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.RestartServer);
        }
        /// <summary>
        /// tsmiEventLog_Click raises this same EventViewer operation, so the Event Log and Event
        /// Viewer items end up in one place.
        /// </summary>
        private void tsmiEventViewer_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.EventViewer);
        }
        private void tsmiServerConfig_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.Config);
        }
        private void tsmiNotificationsManager_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.NotificationsManager);
        }
        private void tsmiClearPopups_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ClearPopups);
        }
        private void tsmiLogViewer_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.LogViewer);
        }
        private void tsmiLogIn_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.LogIn);
        }
        /// <summary>
        /// Reached from the plain Log Out item and from the Log Out entry in the debug sub-menu.
        /// </summary>
        private void tsmiLogOut_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.LogOut);
        }
        private void tsmiLogOutDiscardCredentials_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.LogOutDiscardCredentials);
        }
        private void tsmiSwitchUser_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.SwitchUser);
        }
        private void tsmiUserManager_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.UserManager);
        }
        #endregion Server

        #region Job and Jobs View
        /// <summary>
        /// The Rerun Job item raises the RerunTask operation.
        /// </summary>
        private void tsmiRerunJob_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.RerunTask);
        }
        private void tsmiStopJob_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.StopJob);
        }
        private void tsmiAddJob_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.AddJob);
        }
        private void tsmiModifyJob_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ModifyJob);
        }
        private void tsmiRefreshJob_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.Refresh);
        }
        private void tsmiDeleteJob_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DeleteJob);
        }
        private void tsmiEventLog_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.EventViewer);
        }
        private void tsmiOpenOutputFolder_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.OpenOutputFolder);
        }
        private void tsmiAddTemplate_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.AddTemplate);
        }
        private void tsmiModifyTemplate_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ModifyTemplate);
        }
        private void tsmiDeleteTemplate_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DeleteTemplate);
        }
        #endregion Job and Jobs View

        #endregion Events

        /// <summary>
        /// Returns the component's Status as text. The result is an empty string when the component
        /// is unknown, its status is null, or a server record has no manager record or is shown as
        /// offline. When ReturnDisplayTooltip is set it also builds a multi-line tooltip laid out
        /// for a node, site or server record. DisplayCell, DisplayProgress and CellStyle always
        /// come back as empty text, zero and Normal.
        /// </summary>
        protected override string OnGetStatusForCell(string ServerPhysicalName, string ComponentPhysicalName, out object DisplayCell, out double DisplayProgress, out string DisplayTooltip, out ucMainTreeList.CellStatusStyle CellStyle, bool ReturnDisplayCell, bool ReturnDisplayTooltip)
        {
            string strReturnValue = string.Empty;
            // All out parameters are assigned before any early return, as C# requires, so callers
            // get these defaults even when the lookup fails.
            DisplayCell = string.Empty;
            DisplayTooltip = string.Empty;
            DisplayProgress = 0;
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;

            string objectStatus = string.Empty;
            object objStatusValue = null;
            FENROBEX.Client.Winform.Utils.SolsaVelRecord dataComponent = null;

            if (!FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.TryGetComponent(ServerPhysicalName, ComponentPhysicalName, out dataComponent))
                return strReturnValue;

            objStatusValue = dataComponent.Status;
            if (objStatusValue == null)
                return strReturnValue;

            // The status enum's name, for example DatabaseOfOlderVersion, becomes the return value
            // before any tooltip work. An exception while building the tooltip is swallowed by the
            // catch and this status is still returned.
            strReturnValue = objStatusValue.ToString();

            try
            {
                // check if tootip is required
                if (ReturnDisplayTooltip)
                {
                    // build the tooltip
                    System.Text.StringBuilder sbToolTip = new System.Text.StringBuilder();

                    // Node tooltip order: virtual name, description, physical name, then the
                    // version lines, then status. Each value is read from objStatusValue after
                    // TryGetStatus, so a null value shows as an empty field.
                    if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)
                    {
                        sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_VirtualName"));
                        sbToolTip.Append(" : ");
                        ((FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Node.NodeParameter.NodeVirtualName, out objStatusValue);
                        if (objStatusValue != null) objectStatus = objStatusValue.ToString(); else objectStatus = string.Empty;
                        sbToolTip.AppendLine(objectStatus);
                        sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Description"));
                        sbToolTip.Append(" : ");
                        ((FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Node.NodeParameter.NodeDescription, out objStatusValue);
                        if (objStatusValue != null) objectStatus = objStatusValue.ToString(); else objectStatus = string.Empty;
                        sbToolTip.AppendLine(objectStatus);
                        sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_PhysicalName"));
                        sbToolTip.Append(" : ");
                        sbToolTip.AppendLine(ComponentPhysicalName);
                        ((FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Node.NodeParameter.NodeCurrentVersion, out objStatusValue);
                        // A null current version becomes an empty string, so the version and
                        // database-version lines are skipped when no version is known.
                        if (objStatusValue == null)
                            objStatusValue = "";

                        if (!string.IsNullOrEmpty(objStatusValue.ToString()))
                        {
                            sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Version"));
                            sbToolTip.Append(" : ");
                            if (objStatusValue != null)
                                objectStatus = objStatusValue.ToString();
                            else
                                objectStatus = string.Empty;
                            sbToolTip.AppendLine(objectStatus);

                            object objLogicalDbVersion;
                            ((FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Node.NodeParameter.NodeLogicalDbVersion, out objLogicalDbVersion);

                            // The database version line is added only when a logical database
                            // version is present and is not the same object as the current
                            // version.
                            if (objStatusValue != null && objLogicalDbVersion != null && objStatusValue != objLogicalDbVersion)
                            {
                                sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DBVersion"));
                                sbToolTip.Append(" : ");
                                sbToolTip.AppendLine(objLogicalDbVersion.ToString());
                            }
                        }

                        sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Status"));
                        sbToolTip.Append(" : ");
                        objStatusValue = dataComponent.Status;
                        // Status line: older and newer database versions are replaced by
                        // translated explanations that end in a newline. Any other status is
                        // written as its enum name with no trailing newline, which makes it the
                        // tooltip's last line.
                        if (objStatusValue.ToString() == "DatabaseOfOlderVersion")
                        {
                            if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)
                                sbToolTip.AppendLine(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ComponentNeedsUpgrade"));
                        }
                        else if (objStatusValue.ToString() == "DatabaseOfNewerVersion")
                        {
                            if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord)
                                sbToolTip.AppendLine(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ComponentIsNewer"));
                        }
                        else if (objStatusValue != null)
                        {
                            objectStatus = objStatusValue.ToString();
                            sbToolTip.Append(objectStatus);
                        }
                        DisplayTooltip = sbToolTip.ToString();
                    }
                    else if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)
                    {
                        // Site tooltips follow the node layout. The version block is shown
                        // whenever a version object exists, even an empty one, and the status is
                        // compared as a SolsaVelStatus value rather than as text.
                        sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_VirtualName"));
                        sbToolTip.Append(" : ");
                        ((FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Site.SiteParameter.SiteVirtualName, out objStatusValue);
                        if (objStatusValue != null) objectStatus = objStatusValue.ToString(); else objectStatus = string.Empty;
                        sbToolTip.AppendLine(objectStatus);
                        if (objStatusValue != null) objStatusValue.ToString();
                        sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Description"));
                        sbToolTip.Append(" : ");
                        ((FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Site.SiteParameter.SiteDescription, out objStatusValue);
                        if (objStatusValue != null) objectStatus = objStatusValue.ToString(); else objectStatus = string.Empty;
                        sbToolTip.AppendLine(objectStatus);
                        sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_PhysicalName"));
                        sbToolTip.Append(" : ");
                        sbToolTip.AppendLine(ComponentPhysicalName);
                        ((FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Site.SiteParameter.SiteCurrentVersion, out objStatusValue);
                        if (objStatusValue != null)
                        {
                            sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Version"));
                            sbToolTip.Append(" : ");
                            if (objStatusValue != null)
                                objectStatus = objStatusValue.ToString();
                            else
                                objectStatus = string.Empty;
                            sbToolTip.AppendLine(objectStatus);

                            object objLogicalDbVersion;
                            ((FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Site.SiteParameter.SiteLogicalDbVersion, out objLogicalDbVersion);

                            if (objStatusValue != null && objLogicalDbVersion != null && objStatusValue != objLogicalDbVersion)
                            {
                                sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DBVersion"));
                                sbToolTip.Append(" : ");
                                sbToolTip.AppendLine(objLogicalDbVersion.ToString());
                            }
                        }

                        sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Status"));
                        sbToolTip.Append(" : ");
                        if (((FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)dataComponent).Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.DatabaseOfOlderVersion)
                        {
                            if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)
                                sbToolTip.AppendLine(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ComponentNeedsUpgrade"));
                        }
                        else if (((FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)dataComponent).Status ==FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.DatabaseOfNewerVersion)
                        {
                            if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)
                                sbToolTip.AppendLine(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ComponentIsNewer"));
                        }
                        else
                        {
                            objectStatus = ((FENROBEX.Client.Winform.Utils.SolsaVelSiteRecord)dataComponent).Status.ToString();
                            sbToolTip.Append(objectStatus);
                        }
                        DisplayTooltip = sbToolTip.ToString();
                    }
                    else if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelServerRecord)
                    {
                        // Server tooltips need the manager record; without one the method returns
                        // an empty string and the tooltip stays empty.
                        FENROBEX.Client.Winform.Utils.SolsaVelManagerRecord dataManagerRecord = FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.GetManager(dataComponent.PhysicalName);
                        if (dataManagerRecord == null)
                            return string.Empty;

                        // && binds tighter than ||, so this reads: (manager not running and status
                        // Stopped) or status OfflineConnecting or status
                        // OfflineConnectionRequired. Example: a server with status
                        // OfflineConnecting shows only the offline message even if its manager is
                        // running, and the method returns an empty string.
                        if ((dataManagerRecord != null) && (!dataManagerRecord.IsServerRunning)
                            && (dataComponent.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Stopped)
                            || ((dataComponent.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.OfflineConnecting)
                            || (dataComponent.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.OfflineConnectionRequired)))
                        {
                            sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ServerOffline"));
                            DisplayTooltip = sbToolTip.ToString();
                            return string.Empty;
                        }
                        else
                        {
                            sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_VirtualName"));
                            sbToolTip.Append(" : ");
                            ((FENROBEX.Client.Winform.Utils.SolsaVelServerRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Server.ServerParameter.ServerName, out objStatusValue);
                            if (objStatusValue != null)
                                objectStatus = objStatusValue.ToString();
                            else
                                objectStatus = string.Empty;

                            sbToolTip.AppendLine(objectStatus);

                            if (objStatusValue != null)
                                objStatusValue.ToString();

                            // The URL line comes from a separate GetServer lookup keyed by
                            // ServerPhysicalName, not from dataComponent.
                            FENROBEX.Client.Winform.Utils.SolsaVelServerRecord dataServer = FENROBEX.Client.Winform.Utils.FENROBEXRepository.Instance.GetServer(ServerPhysicalName);

                            sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_PhysicalName"));
                            sbToolTip.Append(" : ");
                            sbToolTip.AppendLine(ComponentPhysicalName);

                            sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("URL"));
                            sbToolTip.Append(" : ");
                            sbToolTip.AppendLine(dataServer.ServerURL.ToString());

                            // The status is tested for null only to gate the version lines;
                            // objStatusValue is then reused to hold the current version.
                            objStatusValue = dataComponent.Status;
                            if (objStatusValue != null)
                            {
                                ((FENROBEX.Client.Winform.Utils.SolsaVelServerRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Server.ServerParameter.ServerCurrentVersion, out objStatusValue);
                                sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Version"));
                                sbToolTip.Append(" : ");
                                if (objStatusValue != null)
                                    objectStatus = objStatusValue.ToString();
                                else
                                    objectStatus = string.Empty;
                                sbToolTip.AppendLine(objectStatus);

                                object objLogicalDbVersion;
                                // The database version label appears whenever the parameter lookup
                                // succeeds. Its value is written only when present and not the
                                // same object as the current version; otherwise the line is left
                                // blank.
                                if (((FENROBEX.Client.Winform.Utils.SolsaVelServerRecord)dataComponent).TryGetStatus(FENROBEX.Server.Common.Server.ServerParameter.ServerLogicalDbVersion, out objLogicalDbVersion))
                                {
                                    sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DBVersion"));
                                    sbToolTip.Append(" : ");
                                    if (objLogicalDbVersion != null && objStatusValue != objLogicalDbVersion)
                                        sbToolTip.AppendLine(objLogicalDbVersion.ToString());
                                    else
                                        sbToolTip.AppendLine();
                                }
                            }

                            sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Status"));
                            sbToolTip.Append(" : ");
                            if (dataComponent.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.DatabaseOfOlderVersion)
                            {
                                if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelServerRecord)
                                    sbToolTip.AppendLine(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ComponentNeedsUpgrade"));
                            }
                            else if (dataComponent.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.DatabaseOfNewerVersion)
                            {
                                if (dataComponent is FENROBEX.Client.Winform.Utils.SolsaVelServerRecord)
                                    sbToolTip.AppendLine(FENROBEX.Server.Common.LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ComponentIsNewer"));
                            }
                            else
                            {
                                // A record with status Stopped is shown as Running when the
                                // manager reports the server running. Example: IsServerRunning
                                // true with status Stopped gives Status : Running.
                                if ((dataManagerRecord != null) && (dataManagerRecord.IsServerRunning) &&
                                        (dataComponent.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Stopped))
                                {
                                    objectStatus = "Running";
                                }
                                else
                                    objectStatus = dataComponent.Status.ToString();

                                sbToolTip.Append(objectStatus);
                            }
                        }

                        DisplayTooltip = sbToolTip.ToString();
                    }

                }
            }
            catch { }

            return strReturnValue;
        }

        /// <summary>
        /// Job cells: refreshes the job's cached statuses when they are marked invalid, then, if
        /// asked, builds a tooltip from task ID, name, type and trigger type. The return value is
        /// always an empty string, and DisplayCell, DisplayProgress and CellStyle keep their
        /// defaults.
        /// </summary>
        protected override string OnGetStatusForCell(string ServerPhysicalName, FENROBEX.Client.Winform.Utils.JobRecord job, out object DisplayCell, out double DisplayProgress, out string DisplayTooltip, out ucMainTreeList.CellStatusStyle CellStyle, bool ReturnDisplayCell, bool ReturnDisplayTooltip)
        {
            DisplayCell = string.Empty;
            DisplayTooltip = string.Empty;
            DisplayProgress = 0;
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;

            string objectStatusValue = string.Empty;
            string objectStatus = string.Empty;

            // Get the cell Status
            if (!job.IsJobStatusesValid)
            {
                // The refresh comes before the tooltip so that TryGetJobStatus reads current
                // values; it runs even when no tooltip is requested.
                job.RefreshJobStatuses();
            }

            // check if tootip is required
            if (ReturnDisplayTooltip)
            {
                // build the tooltip
                System.Text.StringBuilder sbToolTip = new System.Text.StringBuilder();

                // Task ID and Task Name always appear, read from the wrapped Job object rather
                // than from the status table.
                sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("Task ID"));
                sbToolTip.Append(" : ");
                sbToolTip.AppendLine(job.Job.JobID);

                sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("Task Name"));
                sbToolTip.Append(" : ");
                sbToolTip.AppendLine(job.Job.JobName);

                // Task Type comes from case-insensitive substring tests in a fixed order, and the
                // first match wins: COMTRADE, PQDIF, PQZIP, NOTIFICATION, REPORT, FIRMWARE. A job
                // type of ComtradeReport becomes COMTRADE, not Report. A type matching none of
                // them gives the label an empty value.
                if (job.TryGetJobStatus("JobType", out objectStatusValue))
                {
                    sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("Task Type"));
                    sbToolTip.Append(" : ");
                    string task_type = string.Empty;
                    if ((objectStatusValue.ToUpperInvariant().Contains("COMTRADE")))
                    {
                        task_type = "COMTRADE";
                    }
                    else if ((objectStatusValue.ToUpperInvariant().Contains("PQDIF")))
                    {
                        task_type = "PQDIF";
                    }
                    else if ((objectStatusValue.ToUpperInvariant().Contains("PQZIP")))
                    {
                        task_type = "PQZIP";
                    }
                    else if ((objectStatusValue.ToUpperInvariant().Contains("NOTIFICATION")))
                    {
                        task_type = "Notification";
                    }
                    else if ((objectStatusValue.ToUpperInvariant().Contains("REPORT")))
                    {
                        task_type = "Report";
                    }
                    else if ((objectStatusValue.ToUpperInvariant().Contains("FIRMWARE")))
                    {
                        task_type = "Firmware and Configuration";
                    }
                    sbToolTip.AppendLine(task_type);
                }
                

                // The trigger type is appended as raw status text with no trailing newline, so
                // when present it is the tooltip's last line.
                if (job.TryGetJobStatus("TriggerType", out objectStatusValue))
                {
                    sbToolTip.Append(FENROBEX.Server.Common.LanguagePack.Instance.Translate("Trigger Type"));
                    sbToolTip.Append(" : ");
                    sbToolTip.Append(objectStatusValue);
                }
                
                DisplayTooltip = sbToolTip.ToString();
            }
            return objectStatus;
        }

        /// <summary>
        /// Reads this column's value from the node by the name of the base class's _TreeListColumn.
        /// A NullReferenceException, as with a null node or column, yields null instead of
        /// propagating; other exceptions are not caught.
        /// </summary>
        protected override object OnGetColumnData(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            try
            {
                return node.GetValue(_TreeListColumn.Name);
            }
            catch (System.NullReferenceException)
            {
                return null;
            }
        }
    }
}
