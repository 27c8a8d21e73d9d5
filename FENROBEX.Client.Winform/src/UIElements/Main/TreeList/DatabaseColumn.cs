/*
 * Turns each component's database parameters into the database status column of the main tree
 * list, and builds that column's right-click menu. OnGetStatusForCell looks up a node, site or
 * server record in the shared FENROBEXRepository by server and component physical name. From it,
 * the method derives a status string, cell text, tooltip and cell style. For an online database it
 * also reads the service state, sizes, free space and the oldest and newest data dates.
 * OnCreateContextMenu switches on a status string, including several of the strings
 * OnGetStatusForCell returns, and appends localized items whose click handlers each pass one
 * ColumnOperations value to NotifyContextMenuItemActivated. The class keeps no state between
 * calls, so every call reads the repository afresh.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;

using DevExpress.XtraEditors;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.DBFramework;
using FENROBEX.Logger;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    using Node = FENROBEX.Server.Common.Node;
    using Site = FENROBEX.Server.Common.Site;
    using Server = FENROBEX.Server.Common.Server;

    /// <summary>
    /// A ColumnBase subclass with no fields of its own; each override looks the component up again
    /// on every call, so what it shows follows the record's parameters at the moment of the call
    /// rather than a copy taken earlier.
    /// </summary>
    public class DatabaseColumn : ColumnBase
    {
        /// <summary>
        /// Needs no setup, since the class holds no fields and every method gets its data from its
        /// arguments and the repository singleton.
        /// </summary>
        public DatabaseColumn()
        {
        }

        #region Abstract methods implementation
        /// <summary>
        /// Supplies the text for the TreeList_Column_DAL_DatabaseStatus key from the LanguagePack
        /// singleton; the key is fixed, so the result changes only with the language LanguagePack
        /// has loaded.
        /// </summary>
        protected override string OnLoadLanguage()
        {
            // Translate resolves the key against the current language pack on each call.
            return LanguagePack.Instance.Translate("TreeList_Column_DAL_DatabaseStatus");
        }

        /// <summary>
        /// Appends database actions to contextMenu for the right-clicked selection, choosing them
        /// by the status text in cellValue. A single selection gets items that are enabled unless
        /// the database is offline. A multi-selection of homogeneous objects gets the same items
        /// with most of them disabled, and a mixed multi-selection gets none. Items go after
        /// whatever contextMenu already holds, so the caller decides what comes before them.
        /// </summary>
        protected override void OnCreateContextMenu(ContextMenuStrip contextMenu, ucMainTreeList.TreeListView treeView, string serverPhysicalName, List<object> selectedObjects, bool isListHomogenous, bool isListHasSingleRoot, bool isObjectParent, string cellValue, object statusValue, bool isUpgradeRequired, bool isLockOpen)
        {
            ToolStripMenuItem menuItem;
            ToolStripSeparator separatorItem;
            // True only for a homogeneous multi-selection; items checked against it are disabled
            // right after being added, so the menu still lists the actions but none of them can
            // run on several objects at once.
            bool isListValid = false;
            // Set for a multi-selection that mixes object kinds; such a selection gets no items
            // from this column at all.
            bool isMultiDBSelectionNavigated = false;
            // Holds the index returned by the most recent Items.Add; every Enabled change below
            // goes to the item at this index, so each check must come after the Add of the item it
            // is meant for and before the next Add.
            int tsmiId = 0;

            // An empty or null status means there is nothing to act on, so the method returns
            // before touching the menu.
            if (string.IsNullOrEmpty(cellValue))
            {
                return;
            }

            // A single selection leaves both flags false, so its items stay enabled unless the
            // offline check below disables them.
            if (selectedObjects.Count > 1)
            {
                // Example: three selected nodes of one kind set isListValid, and the menu is built
                // as for one node but with most items disabled.
                if (isListHomogenous)
                {
                    isListValid = true;
                }
                else
                {
                    // Example: a node and a site selected together set this flag and the method
                    // returns with the menu unchanged.
                    isMultiDBSelectionNavigated = true;
                }
            }

            if (isMultiDBSelectionNavigated)
            {
                // Leaves the menu exactly as the caller built it for a mixed selection.
                return;
            }

            // The first selected object stands for the whole selection, which is why the
            // homogeneous check above matters; its ComponentPhysicalName cell names the component
            // to look up.
            DevExpress.XtraTreeList.Nodes.TreeListNode node = selectedObjects[0] as DevExpress.XtraTreeList.Nodes.TreeListNode;
            string physicalName = (string)node.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

            Utils.SolsaVelRecord record;
            // The same repository lookup OnGetStatusForCell makes; if the component is not in the
            // repository for this server, no items are added.
            if (!Utils.FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, physicalName, out record))
            {
                return;
            }

            // Check whether the database is offline
            bool isDbLogDeleted = false;
            // Compares the record's own DatabaseStatus parameter with "DatabaseOffline" for each
            // of the three record kinds, checking for null first so ToString cannot fail on a
            // missing value. The flag disables the log viewer, configure service, reindex, delete
            // and statistics items, while the refresh and new connection items ignore it.
            if (record != null && record is Utils.SolsaVelNodeRecord && ((Utils.SolsaVelNodeRecord)record)[Node.NodeParameter.DatabaseStatus] != null && ((Utils.SolsaVelNodeRecord)record)[Node.NodeParameter.DatabaseStatus].ToString() == "DatabaseOffline")
            {
                isDbLogDeleted = true;
            }
            else if (record != null && record is Utils.SolsaVelSiteRecord && ((Utils.SolsaVelSiteRecord)record)[Site.SiteParameter.DatabaseStatus] != null && ((Utils.SolsaVelSiteRecord)record)[Site.SiteParameter.DatabaseStatus].ToString() == "DatabaseOffline")
            {
                isDbLogDeleted = true;
            }
            else if (record != null && record is Utils.SolsaVelServerRecord && ((Utils.SolsaVelServerRecord)record)[Server.ServerParameter.DatabaseStatus] != null && ((Utils.SolsaVelServerRecord)record)[Server.ServerParameter.DatabaseStatus].ToString() == "DatabaseOffline")
            {
                isDbLogDeleted = true;
            }

            // cellValue picks the item set: an unknown or initializing status offers only a new
            // connection, DatabaseNotExists adds refresh and the log viewer, "Database is full"
            // adds the connection and service items as well, and any other text gets the full set.
            switch (cellValue)
            {
                case "":
                case "Unknown":
                case "INITIALIZING":
                    {
                        // Database status not known yet: only NEW DATABASE CONNECTION is offered for a known component
                        if (record != null)
                        {
                            // Added first in this case so that the server check below can disable
                            // it through tsmiId.
                            menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SetNewDatabaseConnection"), null, new EventHandler(this.tsmiModifyDBConnection_Click));
                            if (!contextMenu.Items.Contains(menuItem))
                            {
                                tsmiId = contextMenu.Items.Add(menuItem);
                            }
                            // Disabled for a homogeneous multi-selection; the offline flag is not
                            // applied to this item.
                            if (isListValid)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }

                            // For a server record the item also depends on the manager found by
                            // the server's physical name; with no manager found, the item keeps
                            // the state set above.
                            if (record is Utils.SolsaVelServerRecord)
                            {
                                Utils.SolsaVelServerRecord server = record as Utils.SolsaVelServerRecord;
                                Utils.SolsaVelManagerRecord manager = Utils.FENROBEXRepository.Instance.GetManager(server.PhysicalName);
                                if (manager != null)
                                {
                                    // When the manager reports that the local server holds no
                                    // database, the item is disabled and the method returns.
                                    if (!manager.IsLocalServerHasDatabase)
                                    {
                                        // The local server has no database, the New database Configure must be disabled.
                                        contextMenu.Items[tsmiId].Enabled = false;
                                        // Nothing else follows in this case, so returning here
                                        // leaves the menu as it would be after break.
                                        return;
                                    }
                                }
                            }
                        }

                        break;
                    }
                // Matches the DatabaseNotExists status text exactly; OnGetStatusForCell also
                // returns this string when the record's DatabaseStatus reads that way.
                case "DatabaseNotExists":
                    {
                        // Database does not exist, operations available: DB REFRESH, LOG VIEWER
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_Refresh"), null, new EventHandler(this.tsmiDBRefresh_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            // tsmiId now points at the refresh item, but the log viewer Add below
                            // overwrites it before any Enabled change, so refresh is never
                            // disabled in this case.
                            tsmiId = contextMenu.Items.Add(menuItem);
                        }

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            tsmiId = contextMenu.Items.Add(menuItem);
                        }
                        // Disables the log viewer, the item now at tsmiId, for a multi-selection,
                        // or for a single selection whose record reads DatabaseOffline.
                        if (isListValid)
                        {
                            contextMenu.Items[tsmiId].Enabled = false;
                        }
                        else
                        {
                            if (isDbLogDeleted)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }
                        }

                        break;
                    }
                // Same refresh and log viewer pair as DatabaseNotExists, followed by a separator,
                // the new connection item and, except for sites, the configure service item.
                case "Database is full":
                    {
                        // Database is full - operations available: DB REFRESH, LOG VIEWER, NEW DATABASE CONNECTION, CONFIGURE SERVICE
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_Refresh"), null, new EventHandler(this.tsmiDBRefresh_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            // As in the case above, this index is replaced by the log viewer's
                            // before it is used, so refresh stays enabled.
                            tsmiId = contextMenu.Items.Add(menuItem);
                        }

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            tsmiId = contextMenu.Items.Add(menuItem);
                        }
                        // The log viewer follows the usual rule: disabled for a multi-selection,
                        // otherwise disabled when the database was found offline.
                        if (isListValid)
                        {
                            contextMenu.Items[tsmiId].Enabled = false;
                        }
                        else
                        {
                            if (isDbLogDeleted)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }
                        }

                        // Separates the viewing items above from the configuration items below;
                        // separators are added without any check.
                        separatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(separatorItem);

                        // The new connection item is disabled only for a multi-selection; an
                        // offline database leaves it enabled.
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SetNewDatabaseConnection"), null, new EventHandler(this.tsmiModifyDBConnection_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            tsmiId = contextMenu.Items.Add(menuItem);
                        }
                        if (isListValid)
                        {
                            contextMenu.Items[tsmiId].Enabled = false;
                        }

                        // The first selected node's Tag holds its TreeNodeType; site nodes get no
                        // configure service item, while server and node entries do.
                        if ((Utils.TreeObject.TreeNodeType)((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag != Utils.TreeObject.TreeNodeType.FENROBEXSite)
                        {
                            // Configure service follows the usual rule: disabled for a
                            // multi-selection, otherwise disabled when the database is offline.
                            menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_ConfigureService"), null, new EventHandler(this.tsmiDBConfigureService_Click));
                            if (!contextMenu.Items.Contains(menuItem))
                            {
                                tsmiId = contextMenu.Items.Add(menuItem);
                            }
                            if (isListValid)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }
                            else
                            {
                                if (isDbLogDeleted)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                            }
                        }
                        break;
                    }
                // Reached for any status text not listed above, such as DatabaseOnline; it adds
                // the items of the full-database case and then the maintenance items.
                default:
                    {
                        // Database available: all operations available
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_Refresh"), null, new EventHandler(this.tsmiDBRefresh_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            // As in the other cases, refresh is followed by the log viewer Add
                            // before any Enabled change, so it stays enabled.
                            tsmiId = contextMenu.Items.Add(menuItem);
                        }

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            tsmiId = contextMenu.Items.Add(menuItem);
                        }
                        if (isListValid)
                        {
                            contextMenu.Items[tsmiId].Enabled = false;
                        }
                        else
                        {
                            if (isDbLogDeleted)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }
                        }

                        // Same separator position as in the full-database case: viewing items
                        // first, configuration items after.
                        separatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(separatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_SetNewDatabaseConnection"), null, new EventHandler(this.tsmiModifyDBConnection_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            tsmiId = contextMenu.Items.Add(menuItem);
                        }
                        if (isListValid)
                        {
                            contextMenu.Items[tsmiId].Enabled = false;
                        }

                        // Same site exclusion as in the full-database case, read from the first
                        // selected node's Tag.
                        if ((Utils.TreeObject.TreeNodeType)((DevExpress.XtraTreeList.Nodes.TreeListNode)selectedObjects[0]).Tag != Utils.TreeObject.TreeNodeType.FENROBEXSite)
                        {
                            menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_ConfigureService"), null, new EventHandler(this.tsmiDBConfigureService_Click));
                            if (!contextMenu.Items.Contains(menuItem))
                            {
                                tsmiId = contextMenu.Items.Add(menuItem);
                            }
                            if (isListValid)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }
                            else
                            {
                                if (isDbLogDeleted)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                            }
                        }

                        // Which maintenance items follow depends on the record kind: servers get
                        // reindex and delete log entries, nodes get reindex and delete data, sites
                        // get neither; any found record then gets the statistics report item.
                        if (record != null)
                        {
                            if (record is Utils.SolsaVelServerRecord)
                            {
                                // separator
                                separatorItem = new ToolStripSeparator();
                                // A separator opens the maintenance group for servers and nodes;
                                // sites get no separator here and go straight to the statistics
                                // item.
                                contextMenu.Items.Add(separatorItem);

                                // Each maintenance item follows the same rule: disabled for a
                                // multi-selection, otherwise disabled when the record's
                                // DatabaseStatus reads DatabaseOffline.
                                menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_Reindex"), null, new EventHandler(this.tsmiDBReindex_Click));
                                if (!contextMenu.Items.Contains(menuItem))
                                {
                                    tsmiId = contextMenu.Items.Add(menuItem);
                                }
                                if (isListValid)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                                else
                                {
                                    if (isDbLogDeleted)
                                    {
                                        contextMenu.Items[tsmiId].Enabled = false;
                                    }
                                }

                                // Server records get log entry deletion in place of the data
                                // deletion that node records get.
                                menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_DeleteLogEntries"), null, new EventHandler(this.tsmiDeleteLogEntries_Click));
                                if (!contextMenu.Items.Contains(menuItem))
                                {
                                    tsmiId = contextMenu.Items.Add(menuItem);
                                }
                                if (isListValid)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                                else
                                {
                                    if (isDbLogDeleted)
                                    {
                                        contextMenu.Items[tsmiId].Enabled = false;
                                    }
                                }
                            }
                            else if (record is Utils.SolsaVelNodeRecord)
                            {
                                // separator
                                separatorItem = new ToolStripSeparator();
                                contextMenu.Items.Add(separatorItem);

                                // Reindex for node records, under the same enable rule as for
                                // servers.
                                menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_Reindex"), null, new EventHandler(this.tsmiDBReindex_Click));
                                if (!contextMenu.Items.Contains(menuItem))
                                {
                                    tsmiId = contextMenu.Items.Add(menuItem);
                                }
                                if (isListValid)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                                else
                                {
                                    if (isDbLogDeleted)
                                    {
                                        contextMenu.Items[tsmiId].Enabled = false;
                                    }
                                }

                                // Node records get the delete data item, whose click is reported
                                // as DBTruncateData.
                                menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_DeleteData"), null, new EventHandler(this.tsmiDBTruncateData_Click));
                                if (!contextMenu.Items.Contains(menuItem))
                                {
                                    tsmiId = contextMenu.Items.Add(menuItem);
                                }
                                if (isListValid)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                                else
                                {
                                    if (isDbLogDeleted)
                                    {
                                        contextMenu.Items[tsmiId].Enabled = false;
                                    }
                                }
                            }

                            // Added for every found record kind, including sites, which get no
                            // other maintenance item.
                            menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_DatabaseStatisticsReport"), null, new EventHandler(this.tsmiDBStatisticsReport_Click));
                            if (!contextMenu.Items.Contains(menuItem))
                            {
                                tsmiId = contextMenu.Items.Add(menuItem);
                            }
                            if (isListValid)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }
                            else
                            {
                                if (isDbLogDeleted)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                            }
                        }
                        else
                        {
                            // With no record, reindex and delete data are added without a
                            // separator and without the statistics item; the offline flag is false
                            // here, since it needs a record.
                            menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_Reindex"), null, new EventHandler(this.tsmiDBReindex_Click));
                            if (!contextMenu.Items.Contains(menuItem))
                            {
                                tsmiId = contextMenu.Items.Add(menuItem);
                            }
                            if (isListValid)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }
                            else
                            {
                                if (isDbLogDeleted)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                            }

                            menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_Database_DeleteData"), null, new EventHandler(this.tsmiDBTruncateData_Click));
                            if (!contextMenu.Items.Contains(menuItem))
                            {
                                tsmiId = contextMenu.Items.Add(menuItem);
                            }
                            if (isListValid)
                            {
                                contextMenu.Items[tsmiId].Enabled = false;
                            }
                            else
                            {
                                if (isDbLogDeleted)
                                {
                                    contextMenu.Items[tsmiId].Enabled = false;
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Each click handler only passes a ColumnOperations value to the inherited
        /// NotifyContextMenuItemActivated; the operation itself runs wherever that notification is
        /// handled.
        /// </summary>
        private void tsmiDBRefresh_Click(object sender, EventArgs e)
        {
            // Attached to the refresh item in the DatabaseNotExists, full and default cases.
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBRefresh);
        }

        private void tsmiLogViewer_Click(object sender, EventArgs e)
        {
            // Attached to the log viewer item and reported as LogViewerDatabase.
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.LogViewerDatabase);
        }

        private void tsmiDBEnable_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBEnable);
        }

        private void tsmiDBDisable_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBDisable);
        }

        private void tsmiDBLoginSetup_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBLoginSetup);
        }

        /// <summary>
        /// Attached to the delete log entries item, which only server records get.
        /// </summary>
        private void tsmiDeleteLogEntries_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBDeleteLogEntries);
        }

        private void tsmiDBConfigureService_Click(object sender, EventArgs e)
        {
            // Attached to the configure service item, which every entry except a site gets in the
            // full-database and default cases.
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBConfigureService);
        }

        private void tsmiDBBackup_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBBackup);
        }

        private void tsmiDBRestore_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBRestore);
        }

        /// <summary>
        /// Attached to the delete data item, offered for node records and when no record was found.
        /// </summary>
        private void tsmiDBTruncateData_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBTruncateData);
        }

        /// <summary>
        /// Attached to the statistics report item, offered for every found record in the default
        /// case.
        /// </summary>
        private void tsmiDBStatisticsReport_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBStatisticsReport);
        }

        /// <summary>
        /// Attached to the reindex item wherever it is added.
        /// </summary>
        private void tsmiDBReindex_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DBReindex);
        }

        /// <summary>
        /// Attached to the new database connection item, offered for unknown, initializing, full
        /// and available databases.
        /// </summary>
        private void tsmiModifyDBConnection_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ModifyDBConnection);
        }

        /// <summary>
        /// Works out one component's database status and returns it as a string, filling the out
        /// parameters for display. It returns null when the component name is empty or not found,
        /// and "INITIALIZING" while the record has no DatabaseStatus yet. A null status gives an
        /// empty string; a pausing or stopped service gives that service state; anything else gives
        /// the DatabaseStatus text. ReturnDisplayCell and ReturnDisplayTooltip gate only the text
        /// built for an online database.
        /// </summary>
        protected override string OnGetStatusForCell(string ServerPhysicalName, string ComponentPhysicalName, out object DisplayCell, out double DisplayProgress, out string DisplayTooltip, out ucMainTreeList.CellStatusStyle CellStyle, bool ReturnDisplayCell, bool ReturnDisplayTooltip)
        {
            // Every out value gets a default first so that each early return leaves them assigned;
            // DisplayProgress is not changed after this.
            DisplayCell = null;
            DisplayTooltip = string.Empty;
            DisplayProgress = 0.0;
            string returnStatus = string.Empty;

            // Normal style stays in effect unless a failure case below switches to Error.
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;
            // statusValue is reused for each parameter read below; after the online check it may
            // hold ServiceStatus rather than DatabaseStatus.
            object statusValue = null;
            string status = string.Empty;

            // With no component name there is nothing to look up; null tells the caller there is
            // no status, unlike the empty string returned further down.
            if (string.IsNullOrEmpty(ComponentPhysicalName))
            {
                return null;
            }

            Utils.SolsaVelRecord record;
            // Looks up the same record OnCreateContextMenu reads, by server and component physical
            // name; a missing component returns null.
            if (!Utils.FENROBEXRepository.Instance.TryGetComponent(ServerPhysicalName, ComponentPhysicalName, out record))
            {
                return null;
            }

            // A record of any of the three kinds that lacks its DatabaseStatus parameter reports
            // "INITIALIZING" with empty cell and tooltip text, a string the context menu also
            // lists among its unknown statuses.
            if (record is Utils.SolsaVelNodeRecord && !((Utils.SolsaVelNodeRecord)record).TryGetStatus(Node.NodeParameter.DatabaseStatus, out statusValue))
            {
                DisplayCell = String.Empty;
                DisplayTooltip = String.Empty;
                return "INITIALIZING";
            }

            if (record is Utils.SolsaVelSiteRecord && !((Utils.SolsaVelSiteRecord)record).TryGetStatus(Site.SiteParameter.DatabaseStatus, out statusValue))
            {
                DisplayCell = String.Empty;
                DisplayTooltip = String.Empty;
                return "INITIALIZING";
            }

            if (record is Utils.SolsaVelServerRecord && !((Utils.SolsaVelServerRecord)record).TryGetStatus(Server.ServerParameter.DatabaseStatus, out statusValue))
            {
                DisplayCell = String.Empty;
                DisplayTooltip = String.Empty;
                return "INITIALIZING";
            }

            // Reached with null when the parameter exists but holds null, or when the record is
            // none of the three kinds; the empty status is returned and DisplayCell stays null.
            if (statusValue == null)
            {
                return status;
            }

            // From here status holds the DatabaseStatus text, which decides the switch below.
            status = statusValue.ToString();

            // For an online database the service state takes precedence: statusValue is replaced
            // by ServiceStatus, which the paused/stopped check below reads. The status string
            // itself still stays "DatabaseOnline"; that check reads the text of statusValue.
            if (status == "DatabaseOnline")
            {
                if (record is Utils.SolsaVelNodeRecord)
                {
                    ((Utils.SolsaVelNodeRecord)record).TryGetStatus(Node.NodeParameter.ServiceStatus, out statusValue);
                }
                else if (record is Utils.SolsaVelSiteRecord)
                {
                    ((Utils.SolsaVelSiteRecord)record).TryGetStatus(Site.SiteParameter.ServiceStatus, out statusValue);
                }
                else if (record is Utils.SolsaVelServerRecord)
                {
                    ((Utils.SolsaVelServerRecord)record).TryGetStatus(Server.ServerParameter.ServiceStatus, out statusValue);
                }
            }

            // When the database status is not DatabaseOnline, statusValue still holds
            // DatabaseStatus, so this test then matches only if the database status text is itself
            // one of the four service words. Example: DatabaseOnline with ServiceStatus "Paused"
            // returns "Paused", shows the disabled text and uses the error style.
            string serviceStatus = statusValue != null ? statusValue.ToString() : string.Empty;
            if (serviceStatus == "Pausing" || serviceStatus == "Paused" || serviceStatus == "Stopping" || serviceStatus == "Stopped")
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_Disabled");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Database_Disabled");
                CellStyle = ucMainTreeList.CellStatusStyle.Error;

                // The service state is returned in place of the database status, so the caller
                // sees "Paused" rather than "DatabaseOnline".
                return serviceStatus;
            }

            // Captured before the switch because the node branch reuses status for the size text;
            // the method still returns "DatabaseOnline" for an online database.
            returnStatus = status;
            switch (status)
            {
                // Cell text and tooltip are built separately, each only when the caller asks for
                // it, and both branch on the record kind since node, site and server records each
                // use their own parameter enum.
                case "DatabaseOnline":
                    {
                        #region Status = OK
                        if (ReturnDisplayCell)
                        {
                            if (record is Utils.SolsaVelNodeRecord)
                            {
                                Utils.SolsaVelNodeRecord node = record as Utils.SolsaVelNodeRecord;

                                // If DatabaseSize is missing or null, the whole cell text block is
                                // skipped and DisplayCell stays null.
                                node.TryGetStatus(Node.NodeParameter.DatabaseSize, out statusValue);
                                if (statusValue != null)
                                {
                                    status = statusValue.ToString();
                                }

                                if (statusValue != null)
                                {
                                    double databaseSize = double.NaN;
                                    // double.TryParse writes 0 when it fails, so size text that is
                                    // not a number shows as a zero size rather than NaN.
                                    double.TryParse(status, out databaseSize);

                                    // Verificam daca exista parametrul TotalFreeSpaceOnDisk
                                    node.TryGetStatus(Node.NodeParameter.IsTotalFreeSpaceOnDisk, out statusValue);
                                    bool isTotalFreeSpaceOnDisk;
                                    // A missing IsTotalFreeSpaceOnDisk parameter gives empty text.
                                    // If the text does not parse, the flag stays false and disk
                                    // space is ignored.
                                    bool.TryParse(Convert.ToString(statusValue), out isTotalFreeSpaceOnDisk);

                                    // Free space starts as NaN so that a missing TotalFreeSpace
                                    // can be told apart from zero; a value that is present but
                                    // does not parse becomes 0.
                                    double totalFreeSpace = double.NaN;
                                    double freeSpaceOnDisk = double.NaN;
                                    node.TryGetStatus(Node.NodeParameter.TotalFreeSpace, out statusValue);
                                    if (statusValue != null)
                                    {
                                        double.TryParse(statusValue.ToString(), out totalFreeSpace);
                                    }
                                    double freeSpace = totalFreeSpace;
                                    // With the disk flag set, freeSpace becomes the smaller of the
                                    // database's total free space and the disk's free space;
                                    // Math.Min gives NaN if either input is NaN.
                                    if (isTotalFreeSpaceOnDisk)
                                    {
                                        node.TryGetStatus(Node.NodeParameter.FreeSpaceOnDisk, out statusValue);
                                        double.TryParse(statusValue.ToString(), out freeSpaceOnDisk);
                                        freeSpace = Math.Min(freeSpaceOnDisk, totalFreeSpace);
                                    }

                                    // Sizes are read as megabytes. Example: 512 fails the 1024
                                    // test, becomes 0.5 and is shown as "0.500"; sizes of 1024 and
                                    // up are converted by ByteConverter to gigabytes and shown
                                    // with one decimal.
                                    string databaseSizeDisplayed = string.Empty;
                                    if (databaseSize < 1024d)
                                    {
                                        databaseSize = databaseSize / 1024d;
                                        // The invariant culture fixes a period as the decimal
                                        // separator whatever the user's regional settings.
                                        databaseSizeDisplayed = databaseSize.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        double databaseGigaSize = ByteConverter.ConvertMegaBytesTo(databaseSize, ByteConverter.ByteGroup.Giga);
                                        databaseSizeDisplayed = databaseGigaSize.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                    }

                                    string freeSpaceDisplayed = string.Empty;
                                    // The 1024 test uses the total free space, and below it the
                                    // total is shown as is, so the disk figure counts only in the
                                    // else branch. Example: total 5000 and disk 800 with the flag
                                    // set takes the else branch and converts 800, so the result
                                    // can drop to 1 or below and then keeps three decimals.
                                    if (totalFreeSpace < 1024d)
                                    {
                                        totalFreeSpace = totalFreeSpace / 1024d;
                                        freeSpaceDisplayed = totalFreeSpace.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                    }
                                    else
                                    {
                                        double gigaTotal = ByteConverter.ConvertMegaBytesTo(freeSpace, ByteConverter.ByteGroup.Giga);

                                        // A NaN result leaves the free space text empty, so the
                                        // cell text below is not set and DisplayCell stays null.
                                        if (!double.IsNaN(gigaTotal))
                                        {
                                            if (gigaTotal > 1d)
                                            {
                                                freeSpaceDisplayed = gigaTotal.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                            }
                                            else
                                            {
                                                freeSpaceDisplayed = gigaTotal.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                            }
                                        }
                                    }

                                    // Both parts must have text. The translation receives size and
                                    // free space as its two arguments; the size carries no unit
                                    // here, while the free space already ends with the gigabyte
                                    // unit.
                                    if ((string.IsNullOrEmpty(databaseSizeDisplayed) == false) && (string.IsNullOrEmpty(freeSpaceDisplayed) == false))
                                    {
                                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_Online", databaseSizeDisplayed, freeSpaceDisplayed);
                                    }
                                }
                            }
                            else if (record is Utils.SolsaVelSiteRecord)
                            {
                                // Site records follow the node scheme, but both sizes are guarded
                                // against NaN, so a missing parameter leaves its text empty
                                // instead of being formatted.
                                Utils.SolsaVelSiteRecord site = record as Utils.SolsaVelSiteRecord;

                                site.TryGetStatus(Site.SiteParameter.DatabaseSize, out statusValue);
                                double size = double.NaN;
                                if (statusValue != null)
                                {
                                    double.TryParse(statusValue.ToString(), out size);
                                }

                                site.TryGetStatus(Site.SiteParameter.TotalFreeSpace, out statusValue);
                                double siteFreeSpace = double.NaN;
                                if (statusValue != null)
                                {
                                    double.TryParse(statusValue.ToString(), out siteFreeSpace);
                                }
                                // As in the node branch, siteFree is the figure shown above 1024,
                                // while siteFreeSpace alone picks the branch and is shown below
                                // it.
                                double siteFree = siteFreeSpace;

                                // Verificam daca exista parametrul TotalFreeSpaceOnDisk
                                site.TryGetStatus(Site.SiteParameter.IsTotalFreeSpaceOnDisk, out statusValue);
                                bool isTotalFreeSpaceOnDisk;
                                bool.TryParse(Convert.ToString(statusValue), out isTotalFreeSpaceOnDisk);
                                double siteFreeSpaceOnDisk = double.NaN;
                                if (isTotalFreeSpaceOnDisk)
                                {
                                    site.TryGetStatus(Site.SiteParameter.FreeSpaceOnDisk, out statusValue);
                                    double.TryParse(statusValue.ToString(), out siteFreeSpaceOnDisk);
                                    siteFree = Math.Min(siteFreeSpaceOnDisk, siteFreeSpace);
                                }


                                string databaseSizeDisplayed = string.Empty;
                                // A missing DatabaseSize stays NaN and leaves the size text empty,
                                // which skips the cell text.
                                if (double.IsNaN(size) == false)
                                {
                                    if (size < 1024d)
                                    {
                                        size = size / 1024d;
                                        databaseSizeDisplayed = size.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        double gigaSize = ByteConverter.ConvertMegaBytesTo(size, ByteConverter.ByteGroup.Giga);
                                        databaseSizeDisplayed = gigaSize.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }

                                string freeSpaceDisplayed = string.Empty;
                                // A missing TotalFreeSpace leaves the free space text empty; the
                                // disk figure is reached only in the else branch.
                                if (double.IsNaN(siteFreeSpace) == false)
                                {
                                    if (siteFreeSpace < 1024d)
                                    {
                                        siteFreeSpace = siteFreeSpace / 1024d;
                                        freeSpaceDisplayed = siteFreeSpace.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                    }
                                    else
                                    {
                                        double gigaSize = ByteConverter.ConvertMegaBytesTo(siteFree, ByteConverter.ByteGroup.Giga);

                                        if (!double.IsNaN(gigaSize))
                                        {
                                            if (gigaSize > 1d)
                                            {
                                                freeSpaceDisplayed = gigaSize.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                            }
                                            else
                                            {
                                                freeSpaceDisplayed = gigaSize.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                            }
                                        }
                                    }
                                }

                                if ((string.IsNullOrEmpty(databaseSizeDisplayed) == false) && (string.IsNullOrEmpty(freeSpaceDisplayed) == false))
                                {
                                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_Online", databaseSizeDisplayed, freeSpaceDisplayed);
                                }
                            }
                            else if (record is Utils.SolsaVelServerRecord)
                            {
                                // Server records guard only the converted values: a missing size
                                // stays NaN, fails the 1024 test and reaches ByteConverter, and
                                // the IsNaN check then decides whether any text is set.
                                Utils.SolsaVelServerRecord server = record as Utils.SolsaVelServerRecord;

                                server.TryGetStatus(Server.ServerParameter.DatabaseSize, out statusValue);
                                double serverDatabaseSize = double.NaN;
                                if (statusValue != null)
                                {
                                    double.TryParse(statusValue.ToString(), out serverDatabaseSize);
                                }

                                server.TryGetStatus(Server.ServerParameter.TotalFreeSpace, out statusValue);
                                double serverFreeSpace = double.NaN;
                                if (statusValue != null)
                                {
                                    double.TryParse(statusValue.ToString(), out serverFreeSpace);
                                }
                                double serverFree = serverFreeSpace;

                                // Verificam daca exista parametrul TotalFreeSpaceOnDisk
                                server.TryGetStatus(Server.ServerParameter.IsTotalFreeSpaceOnDisk, out statusValue);
                                bool isTotalFreeSpaceOnDisk;
                                bool.TryParse(Convert.ToString(statusValue), out isTotalFreeSpaceOnDisk);
                                double serverFreeSpaceOnDisk = double.NaN;
                                if (isTotalFreeSpaceOnDisk)
                                {
                                    server.TryGetStatus(Server.ServerParameter.FreeSpaceOnDisk, out statusValue);
                                    double.TryParse(statusValue.ToString(), out serverFreeSpaceOnDisk);
                                    serverFree = Math.Min(serverFreeSpaceOnDisk, serverFreeSpace);
                                }

                                string databaseSizeDisplayed = string.Empty;
                                // Example: 300 becomes 300 / 1024 = 0.29296875 and is shown as
                                // "0.293".
                                if (serverDatabaseSize < 1024d)
                                {
                                    serverDatabaseSize = serverDatabaseSize / 1024d;
                                    databaseSizeDisplayed = serverDatabaseSize.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    double gigaSize = ByteConverter.ConvertMegaBytesTo(serverDatabaseSize, ByteConverter.ByteGroup.Giga);
                                    if (!double.IsNaN(gigaSize))
                                    {
                                        databaseSizeDisplayed = gigaSize.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }

                                string freeSpaceDisplayed = string.Empty;
                                // Free space below 1024 is shown from serverFreeSpace directly;
                                // larger totals convert serverFree, the disk-limited figure.
                                if (serverFreeSpace < 1024d)
                                {
                                    serverFreeSpace = serverFreeSpace / 1024d;
                                    freeSpaceDisplayed = serverFreeSpace.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                }
                                else
                                {
                                    double gigaSize = ByteConverter.ConvertMegaBytesTo(serverFree, ByteConverter.ByteGroup.Giga);

                                    if (!double.IsNaN(gigaSize))
                                    {
                                        if (gigaSize > 1d)
                                        {
                                            freeSpaceDisplayed = gigaSize.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                        }
                                        else
                                        {
                                            freeSpaceDisplayed = gigaSize.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_GigaBytes");
                                        }
                                    }
                                }

                                // As for nodes and sites, the cell text is set only when both the
                                // size and the free space have text.
                                if ((string.IsNullOrEmpty(databaseSizeDisplayed) == false) && (string.IsNullOrEmpty(freeSpaceDisplayed) == false))
                                {
                                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_Online", databaseSizeDisplayed, freeSpaceDisplayed);
                                }
                            }
                        }

                        // The tooltip is built only on request; the record kinds give different
                        // line counts, and only node records include the oldest and newest data
                        // dates.
                        if (ReturnDisplayTooltip)
                        {
                            if (record is Utils.SolsaVelNodeRecord)
                            {
                                Utils.SolsaVelNodeRecord node = record as Utils.SolsaVelNodeRecord;
                                object version = "---";
                                node.TryGetStatus(Node.NodeParameter.DatabaseVersion, out version);

                                object engine = "---";
                                node.TryGetStatus(Node.NodeParameter.DatabaseEngine, out engine);

                                // databaseSize keeps "---" when the parameter is missing and
                                // otherwise holds the formatted gigabyte figure; the tooltip
                                // appends the unit text either way.
                                object databaseSize = "---";
                                node.TryGetStatus(Node.NodeParameter.DatabaseSize, out statusValue);
                                if (statusValue != null)
                                {
                                    double xsize = double.NaN;
                                    double.TryParse(statusValue.ToString(), out xsize);
                                    // Same megabyte scaling as the cell text: under 1024 divided
                                    // by 1024 with three decimals, otherwise converted by
                                    // ByteConverter with one decimal.
                                    if (xsize < 1024d)
                                    {
                                        xsize = xsize / 1024d;
                                        databaseSize = xsize.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        xsize = ByteConverter.ConvertMegaBytesTo(xsize, ByteConverter.ByteGroup.Giga);
                                        databaseSize = xsize.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }

                                // Same formatting as the size; "---" marks a missing
                                // TotalFreeSpace, and the disk limit used for the cell text is not
                                // applied in the tooltip.
                                object freeSpace = "---";
                                node.TryGetStatus(Node.NodeParameter.TotalFreeSpace, out statusValue);
                                if (statusValue != null)
                                {
                                    double xsize = double.NaN;
                                    double.TryParse(statusValue.ToString(), out xsize);
                                    if (xsize < 1024d)
                                    {
                                        xsize = xsize / 1024d;
                                        freeSpace = xsize.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        xsize = ByteConverter.ConvertMegaBytesTo(xsize, ByteConverter.ByteGroup.Giga);
                                        freeSpace = xsize.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }

                                // The oldest data value is cast straight to DateTime and shown as
                                // a local short date plus time with seconds; "---" if the
                                // parameter is missing.
                                object minDate;
                                if (node.TryGetStatus(Node.NodeParameter.DatabaseOldestData, out minDate))
                                {
                                    DateTime min = (DateTime)minDate;
                                    long minTicks = min.Ticks;
                                    long Ticks;
                                    // Rebuilding the value from its tick count gives a DateTime of
                                    // unspecified kind before the UTC-to-local conversion.
                                    if (long.TryParse(minTicks.ToString(), out Ticks))
                                    {
                                        min = new DateTime(Ticks);
                                        min = Globals.FromUTCToLocalTime(min);
                                        string minStr = min.ToShortTimeString();
                                        // ToShortTimeString has no seconds, so they are spliced
                                        // in. With an AM or PM designator the first five
                                        // characters hold hours and minutes: "10:05 PM" with 30
                                        // seconds becomes "10:05:30 PM". Otherwise the seconds go
                                        // at the end, and "14:05" becomes "14:05:30".
                                        if (minStr.Contains("AM") || minStr.Contains("PM"))
                                        {
                                            string sufix = minStr.Substring(5);
                                            string body = minStr.Substring(0, 5);
                                            body = body + min.ToString(":ss");
                                            minStr = body + sufix;
                                        }
                                        else
                                        {
                                            minStr = minStr + min.ToString(":ss");
                                        }
                                        // The date and time are joined with a space, and the
                                        // result replaces the raw DateTime in minDate.
                                        minDate = min.ToShortDateString() + " " + minStr;
                                    }
                                    else
                                    {
                                        minDate = "---";
                                    }
                                }
                                else
                                {
                                    minDate = "---";
                                }

                                // The newest data date gets the same conversion and formatting as
                                // the oldest.
                                object maxDate;
                                if (node.TryGetStatus(Node.NodeParameter.DatabaseNewestData, out maxDate))
                                {
                                    DateTime max = (DateTime)maxDate;
                                    long maxTicks = max.Ticks;
                                    long Ticks;
                                    if (long.TryParse(maxTicks.ToString(), out Ticks))
                                    {
                                        max = new DateTime(Ticks);
                                        max = Globals.FromUTCToLocalTime(max);
                                        string maxStr = max.ToShortTimeString();
                                        if (maxStr.Contains("AM") || maxStr.Contains("PM"))
                                        {
                                            string sufix = maxStr.Substring(5);
                                            string body = maxStr.Substring(0, 5);
                                            body = body + max.ToString(":ss");
                                            maxStr = body + sufix;
                                        }
                                        else
                                        {
                                            maxStr = maxStr + max.ToString(":ss");
                                        }
                                        maxDate = max.ToShortDateString() + " " + maxStr;
                                    }
                                    else
                                    {
                                        maxDate = "---";
                                    }
                                }
                                else
                                {
                                    maxDate = "---";
                                }

                                // Node tooltip: six lines, from the version line to the newest
                                // data date; the size and free space lines always end with the
                                // gigabyte unit, even when the value is "---".
                                StringBuilder tooltip = new StringBuilder();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Database_Online", version));
                                tooltip.AppendLine();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_Engine") + ": " + engine);
                                tooltip.AppendLine();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_DatabaseSize") + ": " + databaseSize + " " + LanguagePack.Instance.Translate("General_GigaBytes"));
                                tooltip.AppendLine();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_TotalFreeSpace") + ": " + freeSpace + " " + LanguagePack.Instance.Translate("General_GigaBytes"));
                                tooltip.AppendLine();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_OldestData") + ": " + minDate);
                                tooltip.AppendLine();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_NewestData") + ": " + maxDate);
                                DisplayTooltip = tooltip.ToString();
                            }
                            else if (record is Utils.SolsaVelSiteRecord)
                            {
                                Utils.SolsaVelSiteRecord site = record as Utils.SolsaVelSiteRecord;
                                object version = "---";
                                site.TryGetStatus(Site.SiteParameter.DatabaseVersion, out version);

                                object engine = "---";
                                site.TryGetStatus(Site.SiteParameter.DatabaseEngine, out engine);

                                // The site size keeps "---" when DatabaseSize is missing, with the
                                // same scaling as the node tooltip otherwise.
                                object databaseSize = "---";
                                site.TryGetStatus(Site.SiteParameter.DatabaseSize, out statusValue);
                                double size = double.NaN;
                                if (statusValue != null)
                                {
                                    double.TryParse(statusValue.ToString(), out size);
                                    if (size < 1024d)
                                    {
                                        size = size / 1024d;
                                        databaseSize = size.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        size = ByteConverter.ConvertMegaBytesTo(size, ByteConverter.ByteGroup.Giga);
                                        databaseSize = size.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }

                                object freeSpace = "---";
                                site.TryGetStatus(Site.SiteParameter.TotalFreeSpace, out statusValue);
                                double free = double.NaN;
                                // The site tooltip is built only when TotalFreeSpace is present;
                                // otherwise DisplayTooltip stays empty even though version, engine
                                // and size were read.
                                if (statusValue != null)
                                {
                                    double.TryParse(statusValue.ToString(), out free);
                                    if (free < 1024d)
                                    {
                                        free = free / 1024d;
                                        freeSpace = free.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        free = ByteConverter.ConvertMegaBytesTo(free, ByteConverter.ByteGroup.Giga);
                                        freeSpace = free.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                    }

                                    // Four lines: version, engine, size and free space; site
                                    // tooltips show no data dates.
                                    StringBuilder tooltip = new StringBuilder();
                                    tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Database_Online", version));
                                    tooltip.AppendLine();
                                    tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_Engine") + ": " + engine);
                                    tooltip.AppendLine();
                                    tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_DatabaseSize") + ": " + databaseSize + " " + LanguagePack.Instance.Translate("General_GigaBytes"));
                                    tooltip.AppendLine();
                                    tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_TotalFreeSpace") + ": " + freeSpace + " " + LanguagePack.Instance.Translate("General_GigaBytes"));
                                    DisplayTooltip = tooltip.ToString();
                                }
                            }
                            else if (record is Utils.SolsaVelServerRecord)
                            {
                                Utils.SolsaVelServerRecord server = record as Utils.SolsaVelServerRecord;
                                object version = "---";
                                server.TryGetStatus(Server.ServerParameter.DatabaseVersion, out version);

                                object engine = "---";
                                server.TryGetStatus(Server.ServerParameter.DatabaseEngine, out engine);

                                object databaseSize = "---";
                                server.TryGetStatus(Server.ServerParameter.DatabaseSize, out statusValue);

                                // Unlike the node and site tooltips, the server size is formatted
                                // even when missing: NaN fails the 1024 test and goes to
                                // ByteConverter, so the "---" default is replaced.
                                double size = double.NaN;
                                if (statusValue != null)
                                {
                                    double.TryParse(statusValue.ToString(), out size);
                                }

                                if (size < 1024d)
                                {
                                    // Example: 100 becomes 100 / 1024 = 0.09765625 and is shown as
                                    // "0.098".
                                    size = size / 1024d;
                                    databaseSize = size.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    double mbyte = ByteConverter.ConvertMegaBytesTo(size, ByteConverter.ByteGroup.Giga);
                                    databaseSize = mbyte.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                }

                                string freeSpace = "---";
                                server.TryGetStatus(Server.ServerParameter.TotalFreeSpace, out statusValue);
                                double free = double.NaN;
                                if (statusValue != null)
                                {
                                    double.TryParse(statusValue.ToString(), out free);
                                }

                                // A missing free space stays NaN, fails the 1024 test and reaches
                                // the IsNaN check, which sets an empty string; the "---" default
                                // is replaced on every path.
                                if (free < 1024d)
                                {
                                    free = free / 1024d;
                                    freeSpace = free.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    if (double.IsNaN(free))
                                    {
                                        freeSpace = String.Empty;
                                    }
                                    else
                                    {
                                        free = ByteConverter.ConvertMegaBytesTo(free, ByteConverter.ByteGroup.Giga);
                                        freeSpace = free.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }

                                StringBuilder tooltip = new StringBuilder();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Database_Online", version));
                                tooltip.AppendLine();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_Engine") + ": " + engine);
                                tooltip.AppendLine();
                                tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_DatabaseSize") + ": " + databaseSize + " " + LanguagePack.Instance.Translate("General_GigaBytes"));
                                tooltip.AppendLine();

                                // An empty free space prints the label with nothing after the
                                // colon and no unit, while any other value gets the gigabyte unit.
                                if (string.IsNullOrEmpty(freeSpace))
                                {
                                    tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_TotalFreeSpace") + ": " + freeSpace);
                                }
                                else
                                {
                                    tooltip.Append(LanguagePack.Instance.Translate("MAIN_Components_Database_DatabaseOnline_TotalFreeSpace") + ": " + freeSpace + " " + LanguagePack.Instance.Translate("General_GigaBytes"));
                                }
                                DisplayTooltip = tooltip.ToString();
                            }
                        }
                        #endregion Status OK.

                        break;
                    }
                // Unknown keeps the normal style; the listed failures below use the error style.
                case "Unknown":
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_Unknown");
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_Tooltip_Database_Unknown");
                        CellStyle = ucMainTreeList.CellStatusStyle.Normal;
                        break;
                    }
                // An offline database shows its offline texts in the error style; the context menu
                // reads the same DatabaseOffline value to disable most of its items.
                case "DatabaseOffline":
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_Offline");
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_Tooltip_Database_Offline");
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;
                        break;
                    }
                case "DatabaseNotExists":
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_NotExists");
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Database_NotExists");
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;
                        break;
                    }
                // ServiceNotRunning shows the same texts as DatabaseNotExists, while
                // ServiceNotAvailable below uses the service-not-running texts.
                case "ServiceNotRunning":
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_NotExists");
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_Database_NotExists");
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;
                        break;
                    }
                case "ServiceNotAvailable":
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_ServiceNotRunning");
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_Tooltip_Database_ServiceNotRunning");
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;
                        break;
                    }
                // The connection string, login and corrupt database failures each show their own
                // translated pair in the error style.
                case "BadConnectionString":
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_BadConnectionString");
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_Tooltip_Database_BadConnectionString");
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;
                        break;
                    }
                case "ErrorLoggingIn":
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_ErrorLoggingIn");
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_Tooltip_Database_ErrorLoggingIn");
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;
                        break;
                    }
                case "CorruptDatabase":
                    {
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_Database_CorruptDatabase");
                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_Tooltip_Database_CorruptDatabase");
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;
                        break;
                    }
                // IncompatibleVersion sets nothing, so DisplayCell stays null, the tooltip stays
                // empty and the style stays normal, while the status string is still returned.
                case "IncompatibleVersion":
                    {
                        break;
                    }
                // Any other status shows the raw DatabaseStatus value as both cell and tooltip in
                // the error style; statusValue is not null here, because the null case returned
                // earlier and only DatabaseOnline replaces it.
                default:
                    {
                        DisplayCell = statusValue;
                        DisplayTooltip = statusValue.ToString();
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;
                        break;
                    }
            }

            // Returns the DatabaseStatus text captured before the switch for every status that
            // reaches the switch, whatever the cell text became.
            return returnStatus;
        }
        #endregion Abstract methods implementation
    }
}
