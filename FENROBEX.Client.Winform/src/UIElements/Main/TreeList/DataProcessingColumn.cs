/*
 * Shows a tree-list node's data-coordinator service status in a progress-bar cell, builds that
 * cell's right-click menu from the status text, and turns menu clicks into operation codes.
 * OnCreateColumn installs the progress-bar editor. OnGetStatusForCell reads the node record's
 * ComponentStatus and SubComponentStatus from FENROBEXRepository and fills the cell text, progress
 * value, tooltip and style. It returns a status string whose values match case labels in
 * OnCreateContextMenu. The menu builder looks up the same server and component, then adds items
 * whose enabled state depends on the selection kind, whether the database is offline, whether the
 * service is stopped and whether the server is the local host. Each click handler forwards one
 * ucMainTreeList.ColumnOperations value through the inherited NotifyContextMenuItemActivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;
using System.Windows.Forms;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Server.Common.PQZIP;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    /// <summary>
    /// Column that shows a data-coordinator node's service state as a progress bar with caption
    /// text. It builds a state-dependent context menu whose items report the chosen operation to
    /// the base class rather than running it here.
    /// </summary>
    public class DataProcessingColumn : ColumnBase
    {
        public DataProcessingColumn()
        {
        }

        /// <summary>
        /// The header text comes from the language pack, so it follows the current translation and
        /// not a fixed English string.
        /// </summary>
        protected override string OnLoadLanguage()
        {
            return LanguagePack.Instance.Translate("TreeList_Column_DataCoordinator_ServiceStatus");
        }

        /// <summary>
        /// Configures the cell editor so OnGetStatusForCell can drive both a bar value and a text
        /// caption. The caption is the DisplayCell text, and the percent label is turned off.
        /// </summary>
        protected override void OnCreateColumn()
        {
            var progressBarEdit = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            progressBarEdit.ShowTitle = true;
            // ShowTitle is on and PercentView is off, so the bar shows the status caption instead
            // of a computed percentage.
            progressBarEdit.PercentView = false;
            progressBarEdit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            progressBarEdit.ProgressKind = DevExpress.XtraEditors.Controls.ProgressKind.Horizontal;
            progressBarEdit.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            progressBarEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            // The bar runs from 0 to 100, which matches OnGetStatusForCell scaling the fractional
            // progress by 100 (0.42 becomes 42).
            progressBarEdit.Maximum = 100;
            // Left-aligned text only takes effect because UseTextOptions is set on the next line.
            progressBarEdit.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            progressBarEdit.Appearance.Options.UseTextOptions = true;
            // The configured editor is attached to the column object held by the base class, so
            // every cell in this column renders through it.
            _TreeListColumn.ColumnEdit = progressBarEdit;
        }

        /// <summary>
        /// Appends items to the shared context menu for the status text in cellValue. It does not
        /// clear the menu, so items from other columns may already be present. The selection is
        /// classified as single, homogeneous multi-select or mixed. Only the first selected node is
        /// used to look up the server and component. The enabled state of each item is then set
        /// from the selection kind, database-offline state, the stopped flag and whether the server
        /// is local.
        /// </summary>
        protected override void OnCreateContextMenu(ContextMenuStrip contextMenu, ucMainTreeList.TreeListView treeView,
            string ServerPhysicalName,
            List<object> selectedObjects, bool isListHomogenous, bool isListHasSingleRoot, bool isObjectParent, string cellValue,
            object statusValue, bool isUpgradeRequired, bool isLockOpen)
        {
            ToolStripMenuItem menuItem = null;
            ToolStripSeparator sparatorItem;
            // These two flags stay false for a single selection. The enable and disable checks
            // below then fall through to the database, stopped and local-host conditions.
            bool isSelectionListHomogeneous = false;
            bool isSelectionListMixed = false;
            // Holds the index that Items.Add returns, so the enable flags are set on the item just
            // added.
            int menuIndex = 0;

            // With a null or empty selection there is nothing to act on, so no items are added.
            if (selectedObjects == null || selectedObjects.Count <= 0) return;
            // Multi-selection is split by the caller's isListHomogenous flag. For example, three
            // nodes of the same kind give homogeneous, while a mix of kinds gives mixed.
            if (selectedObjects.Count > 1)
            {
                if (isListHomogenous) isSelectionListHomogeneous = true;
                else isSelectionListMixed = true;
            }
            // A mixed selection gets no items from this column at all.
            if (isSelectionListMixed) return;

            // Only the first selected object is inspected. For a homogeneous selection it stands
            // in for the rest when the component is looked up.
            var node = selectedObjects[0] as TreeListNode;
            SolsaVelServerRecord serverRecord = null;
            // The server record is needed later for IsServerLocalHost, which decides whether the
            // open-folder items are enabled.
            serverRecord = FENROBEXRepository.Instance.GetServer(ServerPhysicalName);

            // The component key is read from the node's ComponentPhysicalName column. It is the
            // same key OnGetStatusForCell uses with TryGetComponent.
            string componentPhysicalName = (string)node.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());
            SolsaVelRecord component;
            // If the repository has no such component, the method returns before adding any item.
            if (!FENROBEXRepository.Instance.TryGetComponent(ServerPhysicalName, componentPhysicalName, out component)) return;

            // Only node records carry NodeParameter values. For any other record type the as-cast
            // gives null and the database counts as online.
            var nodeRecord = component as SolsaVelNodeRecord;
            bool isDatabaseOffline = false;
            // The database counts as offline only when the DatabaseStatus value's text equals
            // "DatabaseOffline" exactly. A missing value leaves the flag false.
            if (nodeRecord != null && nodeRecord[NodeParameter.DatabaseStatus] != null &&
                nodeRecord[NodeParameter.DatabaseStatus].ToString() == "DatabaseOffline")
            {
                isDatabaseOffline = true;
            }

            // Empty cell text ends the method here, before the switch.
            if (string.IsNullOrEmpty(cellValue)) return;

            // The case labels are the status strings produced for this column, grouped by the menu
            // they share.
            switch (cellValue)
            {
                case "":
                // A node still initializing gets no items.
                case "INITIALIZING":
                    break;
                // Paused and stopped states share one menu. Within it, the Enable item and several
                // others are further limited by whether the actual status is stopped.
                case "Pausing":
                case "Paused":
                case "Stopping":
                case "Stopped":
                    {
                        // isStopped comes from statusValue, not cellValue. A "Paused" cell whose
                        // status value is "Stopping" is therefore treated as stopped.
                        bool isStopped = statusValue.ToString() == "Stopped" || statusValue.ToString() == "Stopping";

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(tsmiLogViewer_Click));
                        // The same pattern recurs for each item: add it, keep its index, then
                        // disable it according to the flags. The checks are ordered, so a
                        // homogeneous multi-selection takes priority over the offline-database
                        // test.
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        // Separators are added without a duplicate check and group the items
                        // visually.
                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_FoldersSetup"), null, new EventHandler(tsmiDCFoldersSetup_Click));
                        // For folder setup, the enable checks sit inside the add block, so they
                        // apply only when the item was actually added in this call.
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            menuIndex = contextMenu.Items.Add(menuItem);
                            if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                            else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                            else if (isStopped) contextMenu.Items[menuIndex].Enabled = false;
                        }

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_ConfigureService"), null, new EventHandler(tsmiConfigureService_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        // Configure Service is explicitly enabled for a homogeneous
                        // multi-selection, so it can apply to several nodes at once. For a single
                        // selection it is disabled when the database is offline or the service is
                        // stopped.
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = true;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isStopped) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        // The reset item's caption uses a JobTreeList language key. It is disabled
                        // for multi-selection, an offline database or a stopped service.
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_ResetPQZIPFiles"), null, new EventHandler(tsmiResetPQZIPFiles_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isStopped) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(tsmiDCIncomingFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        // The three open-folder items are disabled whenever the server is not the
                        // local host.
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenBadFilesFolder"), null, new EventHandler(tsmiBadFilesFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenDataBackupFolder"), null, new EventHandler(tsmiDataBackupFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        // In this branch, Enable is disabled only when the status is Stopped or
                        // Stopping, so a paused service can be re-enabled.
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_Enable"), null, new EventHandler(tsmiDCEnable_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isStopped) contextMenu.Items[menuIndex].Enabled = false;
                    }
                    break;
                // The Disabled state gets the same item list as the paused and stopped group.
                // Nothing is gated on the stopped flag, and the Enable item is always left
                // enabled.
                case "Disabled":
                    {
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(tsmiLogViewer_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_FoldersSetup"), null, new EventHandler(tsmiDCFoldersSetup_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            menuIndex = contextMenu.Items.Add(menuItem);
                            if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                            else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                        }

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_ConfigureService"), null, new EventHandler(tsmiConfigureService_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        // As in the other groups, Configure Service stays enabled for a
                        // homogeneous multi-selection and is disabled only for a single selection
                        // on an offline database.
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = true;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_ResetPQZIPFiles"), null, new EventHandler(tsmiResetPQZIPFiles_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(tsmiDCIncomingFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenBadFilesFolder"), null, new EventHandler(tsmiBadFilesFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenDataBackupFolder"), null, new EventHandler(tsmiDataBackupFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_Enable"), null, new EventHandler(tsmiDCEnable_Click));
                        // The return value of Add is not kept because no enable rule applies to
                        // Enable in this state.
                        if (!contextMenu.Items.Contains(menuItem)) contextMenu.Items.Add(menuItem);
                    }
                    break;
                // A database error adds Refresh, Force File Parse and Disable, and leaves out
                // Configure Service and the reset item that the other states offer.
                case "Idle_DatabaseError":
                    {
                        // Refresh is added first and never disabled here.
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_Refresh"), null, new EventHandler(tsmiDCRefresh_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(tsmiLogViewer_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        // Force file parse attempt is added without an enable rule, so it stays
                        // enabled for any selection that reaches this case.
                        menuItem = new ToolStripMenuItem("Force file parse attempt", null, new EventHandler(tsmiDCForceFileParseAttempt_Click));
                        if (!contextMenu.Items.Contains(menuItem)) contextMenu.Items.Add(menuItem);

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem("Folders setup", null, new EventHandler(tsmiDCFoldersSetup_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            menuIndex = contextMenu.Items.Add(menuItem);
                            if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                            else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                        }

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(tsmiDCIncomingFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenBadFilesFolder"), null, new EventHandler(tsmiBadFilesFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenDataBackupFolder"), null, new EventHandler(tsmiDataBackupFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        // Disable is added without an enable rule.
                        menuItem = new ToolStripMenuItem("Disable", null, new EventHandler(tsmiDCDisable_Click));
                        if (!contextMenu.Items.Contains(menuItem)) contextMenu.Items.Add(menuItem);

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        // Unlike the default case, Recalculate Data is disabled for a homogeneous
                        // multi-selection in this state.
                        menuItem = new ToolStripMenuItem("Recalculate data", null, new EventHandler(tsmiDCRecalculateData_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                    }
                    break;
                // Bad-files-full combines Refresh with the Disabled-state items. It adds Disable
                // instead of Enable and ends with Recalculate Data.
                case "Bad files folder is full":
                    {
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_Refresh"), null, new EventHandler(tsmiDCRefresh_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(tsmiLogViewer_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_FoldersSetup"), null, new EventHandler(tsmiDCFoldersSetup_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            menuIndex = contextMenu.Items.Add(menuItem);
                            if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                            else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                        }

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_ConfigureService"), null, new EventHandler(tsmiConfigureService_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = true;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_ResetPQZIPFiles"), null, new EventHandler(tsmiResetPQZIPFiles_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(tsmiDCIncomingFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenBadFilesFolder"), null, new EventHandler(tsmiBadFilesFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenDataBackupFolder"), null, new EventHandler(tsmiDataBackupFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_Disable"), null, new EventHandler(tsmiDCDisable_Click));
                        if (!contextMenu.Items.Contains(menuItem)) contextMenu.Items.Add(menuItem);

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_RecalculateData"), null, new EventHandler(tsmiDCRecalculateData_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                    }
                    break;
                // Every other status value falls here. It gets the fullest menu, but only when the
                // caller reports that no upgrade is required. Otherwise this column adds nothing.
                default:
                    if (!isUpgradeRequired)
                    {
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_Refresh"), null, new EventHandler(tsmiDCRefresh_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(tsmiLogViewer_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        // Force file parse attempt has no enable rule here and stays enabled even
                        // for multi-selection or an offline database.
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_ForceFileParseAttempt"), null, new EventHandler(tsmiDCForceFileParseAttempt_Click));
                        if (!contextMenu.Items.Contains(menuItem)) contextMenu.Items.Add(menuItem);

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_ConfigureService"), null, new EventHandler(tsmiConfigureService_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = true;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("JobTreeList_ComponentsRightClickMenu_ResetPQZIPFiles"), null, new EventHandler(tsmiResetPQZIPFiles_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        // These are two separate ifs rather than an else-if chain. Either
                        // condition on its own disables the reset item, so the result is the same
                        // as in the other cases.
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        // Folder setup sits after the reset item here, while in the other states
                        // it comes before Configure Service. The menu order therefore differs by
                        // state.
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_FoldersSetup"), null, new EventHandler(tsmiDCFoldersSetup_Click));
                        if (!contextMenu.Items.Contains(menuItem))
                        {
                            menuIndex = contextMenu.Items.Add(menuItem);
                            if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                            else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                        }

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(tsmiDCIncomingFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenBadFilesFolder"), null, new EventHandler(tsmiBadFilesFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenDataBackupFolder"), null, new EventHandler(tsmiDataBackupFolder_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (!serverRecord.IsServerLocalHost) contextMenu.Items[menuIndex].Enabled = false;

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_Disable"), null, new EventHandler(tsmiDCDisable_Click));
                        if (!contextMenu.Items.Contains(menuItem)) contextMenu.Items.Add(menuItem);

                        sparatorItem = new ToolStripSeparator();
                        contextMenu.Items.Add(sparatorItem);

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_RecalculateData"), null, new EventHandler(tsmiDCRecalculateData_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        // In this case Recalculate Data stays enabled for a homogeneous
                        // multi-selection, so it can target several nodes. For a single node it is
                        // disabled only when the database is offline.
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = true;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        // Swap Parameters Data and Add Factor are offered only in this default
                        // case, and only for a single selection on an online database.
                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_SwapParametersData"), null, new EventHandler(tsmiDCSwapParametersData_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;

                        menuItem = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_AddFactor"), null, new EventHandler(tsmiAddFactorToParameters_Click));
                        if (!contextMenu.Items.Contains(menuItem)) menuIndex = contextMenu.Items.Add(menuItem);
                        if (isSelectionListHomogeneous) contextMenu.Items[menuIndex].Enabled = false;
                        else if (isDatabaseOffline) contextMenu.Items[menuIndex].Enabled = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Each handler below ignores its sender and arguments and passes one fixed
        /// ColumnOperations value to NotifyContextMenuItemActivated. Which operation runs is
        /// therefore decided by the enum value, not by the clicked item.
        /// </summary>
        private void tsmiResetPQZIPFiles_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ResetPQZIPFiles);
        }

        /// <summary>
        /// Raised by the Enable item in the paused, stopped and Disabled menus.
        /// </summary>
        private void tsmiDCEnable_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCEnable);
        }

        /// <summary>
        /// Raised by the Disable item in the database-error, bad-files-full and default menus.
        /// </summary>
        private void tsmiDCDisable_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCDisable);
        }

        private void tsmiDCRefresh_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCRefresh);
        }

        /// <summary>
        /// Reports the data-coordinator variant of the log viewer operation, not a generic one.
        /// </summary>
        private void tsmiLogViewer_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.LogViewerDataCoordinator);
        }

        private void tsmiDCForceFileParseAttempt_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCForceFileParseAttempt);
        }

        /// <summary>
        /// Shared by the Folders Setup item in every state that offers it, including the one with a
        /// literal caption.
        /// </summary>
        private void tsmiDCFoldersSetup_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCFoldersSetup);
        }

        private void tsmiDCTimeOfInterest_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCDefineTimeOfInterestInterval);
        }

        private void tsmiConfigureService_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCConfigureService);
        }

        /// <summary>
        /// The three open-folder operations are wired to items that are disabled unless the server
        /// is the local host.
        /// </summary>
        private void tsmiDCIncomingFolder_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCOpenIncomingFolder);
        }

        private void tsmiBadFilesFolder_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCOpenBadFilesFolder);
        }

        private void tsmiDataBackupFolder_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCOpenDataBackupFolder);
        }

        private void tsmiDCModifyDataChannels_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCModifyDataChannelsConf);
        }

        /// <summary>
        /// Raised by Recalculate Data, whose enabled state for multi-selection differs between the
        /// error states and the default menu.
        /// </summary>
        private void tsmiDCRecalculateData_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCRecalculateData);
        }

        private void tsmiDCSwapParametersData_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCSwapParametersData);
        }

        private void tsmiAddFactorToParameters_Click(object sender, System.EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.DCAddFactorToParameters);
        }

        /// <summary>
        /// Produces the display data for one node's cell and returns a status string. It returns
        /// null when there is no component name, the component is unknown, or the record is a site
        /// or a server. It returns "INITIALIZING" when a needed status value is missing and an
        /// empty string when the component status value is null. Otherwise it returns the raw
        /// component status for paused and stopped states, or the sub-component status in every
        /// other case. The two flags let callers skip the work needed for the cell text or the
        /// tooltip.
        /// </summary>
        protected override string OnGetStatusForCell(string ServerPhysicalName, string ComponentPhysicalName,
            out object DisplayCell,
            out double DisplayProgress,
            out string DisplayTooltip,
            out ucMainTreeList.CellStatusStyle CellStyle,
            bool ReturnDisplayCell, bool ReturnDisplayTooltip)
        {
            // All out parameters get defaults first, so every early return hands back a defined
            // cell, tooltip, zero progress and Normal style.
            DisplayCell = null;
            DisplayTooltip = string.Empty;
            DisplayProgress = 0;
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;
            object statusValue = null;
            string retStatusValue = string.Empty;

            // No component name means no row to describe, so null is returned.
            if (string.IsNullOrEmpty(ComponentPhysicalName)) return null;

            SolsaVelRecord component = null;

            if (FENROBEXRepository.Instance.TryGetComponent(ServerPhysicalName, ComponentPhysicalName, out component))
            {
                // Site and server rows belong to the tree but have no service status in this
                // column, so they return null with the defaults.
                if ((component is SolsaVelSiteRecord) || (component is SolsaVelServerRecord))
                {
                    return null;
                }

                // Without a ComponentStatus value the node is reported as "INITIALIZING" with an
                // empty cell.
                if (!(component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.ComponentStatus, out statusValue))
                {
                    DisplayCell = string.Empty;
                    DisplayTooltip = string.Empty;
                    return "INITIALIZING";
                }

                // A status entry that exists but holds null returns the empty string the variable
                // was initialized with.
                if (statusValue == null) return retStatusValue;

                retStatusValue = statusValue.ToString();

                // Pausing, Paused, Stopping and Stopped all display as one translated Disabled
                // text with Disabled style. The returned string still carries which of the four it
                // was.
                if (retStatusValue == "Pausing" || retStatusValue == "Paused" ||
                    retStatusValue == "Stopping" || retStatusValue == "Stopped")
                {
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_Disabled");
                    DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_ToolTip_Disabled");
                    CellStyle = ucMainTreeList.CellStatusStyle.Disabled;
                }
                else
                {
                    // For running states, the detailed activity comes from SubComponentStatus, and
                    // its text replaces the component status as the return value.
                    if ((component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.SubComponentStatus, out statusValue))
                    {
                        if (statusValue != null) retStatusValue = statusValue.ToString();
                        else retStatusValue = string.Empty;

                        object retValueProgress, retValueAvgPerf, retValueFile, retValueFileSize, retValueUncompressSpeed;
                        double douRetValueAvgPerfPQZipParsing, douRetValueUncompressSpeed;
                        DateTime fileDateTime;
                        TimeSpan fileSpan; int fileSequence;
                        string strFileDateTime;
                        long longRetValueBinarySize;
                        TimeSpan retBinarySpan;
                        object retValueAvgPerfRecalcSummaries;
                        double doubleRetValueAvgPerfRecalcSummaries;
                        string strAvgPerfRecalcSummaries, strRecalcEstimatedEndTime;
                        object retValueRecalcRemainingTime;
                        TimeSpan retRecalcRemainingTime;

                        // Each recognized activity maps to a translated cell and tooltip. The
                        // error states also switch the cell style to Error.
                        switch (retStatusValue)
                        {
                            case "Idle":
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_Idle");
                                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_Idle");
                                break;
                            // The four Idle_ variants other than plain Idle mark a stopped
                            // pipeline condition, so they share Error style.
                            case "Idle_Databasefull":
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_Idle_Databasefull");
                                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_Idle_Databasefull");
                                CellStyle = ucMainTreeList.CellStatusStyle.Error;
                                break;
                            case "Idle_NotEnoughDatabseFreeDiskSpace":
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_Idle_NotEnoughDatabseFreeDiskSpace");
                                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_Idle_NotEnoughDatabseFreeDiskSpace");
                                CellStyle = ucMainTreeList.CellStatusStyle.Error;
                                break;
                            case "Idle_DatabaseError":
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_Idle_DatabaseError");
                                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_Idle_DatabaseError");
                                CellStyle = ucMainTreeList.CellStatusStyle.Error;
                                break;
                            case "Idle_BadFilesFolderIsFull":
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_Idle_BadFilesFolderIsFull");
                                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_Idle_BadFilesFolderIsFull");
                                CellStyle = ucMainTreeList.CellStatusStyle.Error;
                                break;
                            case "ProcessFile_CheckingNextFileToProcess":
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_Scanning_Next_File");
                                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_Scanning_Next_File");
                                break;
                            // All five file-processing steps show one PQZIP parsing caption, a
                            // progress value and a detailed tooltip.
                            case "ProcessFile_ParsingFile":
                            case "ProcessFile_AddingRecordsToRecalc":
                            case "ProcessFile_ComputeSummaries":
                            case "ProcessFile_WriteDataToDatabase":
                            case "ProcessFile_AddEventsToBeExported":
                                {
                                    // The progress lookup happens only when the caller wants the
                                    // cell. DisplayProgress otherwise stays 0.
                                    if (ReturnDisplayCell)
                                    {
                                        double progress = 0;

                                        if ((component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.SubComponentAdvancePercent, out retValueProgress))
                                        {
                                            if (double.TryParse(retValueProgress.ToString(), out progress))
                                            {
                                                // SubComponentAdvancePercent is treated as a
                                                // fraction. For example, 0.42 becomes 42 on the 0 to
                                                // 100 bar. If the text does not parse, the bar stays
                                                // at 0.
                                                DisplayProgress = progress * 100;
                                            }
                                        }
                                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_PQZIPParsing");
                                    }

                                    // Tooltip parts fall back to "..." wherever a value is missing
                                    // or cannot be used. This keeps the four placeholders of the
                                    // translated tooltip filled.
                                    if (ReturnDisplayTooltip)
                                    {
                                        retValueAvgPerf = "...";
                                        if ((component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.BinaryAvgParsingPerf, out retValueAvgPerf))
                                        {
                                            // A stored NaN is caught by comparing its text with
                                            // the invariant "NaN" before parsing. Parsed values
                                            // are formatted with one decimal, so 12.36 becomes
                                            // "12.4" followed by the translated unit.
                                            if (retValueAvgPerf.ToString() != Double.NaN.ToString(System.Globalization.CultureInfo.InvariantCulture) &&
                                                double.TryParse(retValueAvgPerf.ToString(), out douRetValueAvgPerfPQZipParsing))
                                            {
                                                retValueAvgPerf = douRetValueAvgPerfPQZipParsing.ToString("F1", System.Globalization.CultureInfo.InvariantCulture) +
                                                    " " + LanguagePack.Instance.Translate("NodeDataCoordinator_ParsingPerformanceUnits");
                                            }
                                            else retValueAvgPerf = "...";
                                        }
                                        
                                        retValueFile = null;
                                        (component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.BinaryProcessingFileLongPath, out retValueFile);

                                        // The processing file's long path is parsed by PQZipUtils
                                        // for its embedded timestamp. That time is then converted
                                        // from UTC to local time for display.
                                        if (retValueFile != null)
                                        {
                                            PQZipUtils.TryGetInfoFromFileName(retValueFile.ToString(),
                                                out fileDateTime, out fileSpan, out fileSequence);

                                            fileDateTime = Globals.FromUTCToLocalTime(fileDateTime);
                                        }
                                        else
                                        {
                                            // DateTime.MinValue marks an unknown file time, and
                                            // the check below turns it into "...".
                                            fileDateTime = DateTime.MinValue;
                                        }

                                        strFileDateTime = "...";
                                        if (fileDateTime != DateTime.MinValue)
                                        {
                                            // The date and time are joined in the current
                                            // culture's short-date and long-time formats.
                                            strFileDateTime = fileDateTime.ToShortDateString() + " " + fileDateTime.ToLongTimeString();
                                        }

                                        string strRemainingTime = "...";
                                        retValueFileSize = null;
                                        retValueUncompressSpeed = null;
                                        // An estimate needs both the file size and the average
                                        // uncompress speed. If either is missing, "..." remains.
                                        if ((component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.BinaryProcessingFileBytesSize, out retValueFileSize) &&
                                            (component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.BinaryAvgUncompressingPerf, out retValueUncompressSpeed))
                                        {
                                            // Zero and NaN speeds are rejected. Dividing by them
                                            // would give infinity or NaN, and TimeSpan.FromSeconds
                                            // throws on both.
                                            if (long.TryParse(retValueFileSize.ToString(), out longRetValueBinarySize) &&
                                                double.TryParse(retValueUncompressSpeed.ToString(), out douRetValueUncompressSpeed) &&
                                                !Double.IsNaN(douRetValueUncompressSpeed) && douRetValueUncompressSpeed != 0)
                                            {
                                                // The size divided by the speed is taken as seconds.
                                                // For example, 5,000,000 divided by 250,000 gives 20
                                                // seconds, which RemainingTime turns into display
                                                // text.
                                                retBinarySpan = TimeSpan.FromSeconds(longRetValueBinarySize / douRetValueUncompressSpeed);
                                                strRemainingTime = LanguagePack.Instance.RemainingTime(retBinarySpan);
                                            }
                                        }

                                        // The raw file path, local file time, parsing rate and
                                        // remaining-time text fill the translated tooltip in that
                                        // order.
                                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_PQZIPParsing",
                                            retValueFile, strFileDateTime, retValueAvgPerf, strRemainingTime);
                                    }
                                }
                                break;
                            // All six recalculation steps share one caption. Their tooltip shows a
                            // rate and an estimated end time instead of a progress value.
                            case "RecalcSummaries_CheckingNextRecordToRecalc":
                            case "RecalcSummaries_GetBinaryData":
                            case "RecalcSummaries_GetSummary1Data":
                            case "RecalcSummaries_ComputeSummaries":
                            case "RecalcSummaries_WriteDataToDatabase":
                            case "RecalcSummaries_RemoveRecalcRecord":
                                {
                                    if (ReturnDisplayCell)
                                    {
                                        DisplayCell = LanguagePack.Instance.
                                            Translate("MAIN_Components_DataCoordinator_RecalculateSummaries");
                                    }
                                    if (ReturnDisplayTooltip)
                                    {
                                        // The empty-string default makes the parse below fail when
                                        // no value is returned, so the rate text stays "...".
                                        retValueAvgPerfRecalcSummaries = string.Empty;
                                        doubleRetValueAvgPerfRecalcSummaries = Double.NaN;
                                        (component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.RecalcAvgRecalculatePerf,
                                            out retValueAvgPerfRecalcSummaries);
                                        strAvgPerfRecalcSummaries = "...";
                                        if (double.TryParse(retValueAvgPerfRecalcSummaries.ToString(), out doubleRetValueAvgPerfRecalcSummaries) &&
                                            !Double.IsNaN(doubleRetValueAvgPerfRecalcSummaries))
                                        {
                                            // The rate is one hour in seconds divided by the
                                            // stored value. For example, 3600 / 2.0 gives 1800.0,
                                            // formatted invariantly with one decimal before the
                                            // translated unit.
                                            TimeSpan ts = TimeSpan.FromHours(1);
                                            doubleRetValueAvgPerfRecalcSummaries = ts.TotalSeconds / doubleRetValueAvgPerfRecalcSummaries;
                                            strAvgPerfRecalcSummaries = string.Format(doubleRetValueAvgPerfRecalcSummaries.
                                                ToString("F1", System.Globalization.CultureInfo.InvariantCulture)) +
                                                " " + LanguagePack.Instance.Translate("NodeDataCoordinator_RecalculatePerformanceUnits");
                                        }

                                        strRecalcEstimatedEndTime = "...";
                                        // If the status lookup leaves null, the null check below
                                        // keeps "..." as the end-time text.
                                        retValueRecalcRemainingTime = string.Empty;
                                        (component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.RecalcEstimatedEndTime,
                                           out retValueRecalcRemainingTime);
                                        if (retValueRecalcRemainingTime != null)
                                        {
                                            // The status is unboxed directly as a TimeSpan, so
                                            // this branch relies on the stored value having that
                                            // type.
                                            retRecalcRemainingTime = (TimeSpan)retValueRecalcRemainingTime;
                                            strRecalcEstimatedEndTime = LanguagePack.Instance.RemainingTime(retRecalcRemainingTime);
                                        }

                                        // The rate text and the remaining-time text fill the
                                        // recalculation tooltip's two placeholders.
                                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_RecalculateSummaries",
                                            strAvgPerfRecalcSummaries, strRecalcEstimatedEndTime);
                                    }
                                }
                                break;
                            // Truncation by time and by size share one caption and one tooltip.
                            case "TruncatingData_ByTime":
                            case "TruncatingData_BySize":
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_TruncatingData");
                                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_TruncatingData");
                                break;
                            case "DeletingData":
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_DeletingData");
                                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_DataCoordinator_DeletingData");
                                break;
                            // The maintenance steps share one translated caption, while the
                            // tooltip shows the raw step name so the steps can still be told
                            // apart.
                            case "DeleteOldFilesFromBackupDirectory":
                            case "ComputePQZipDirectoryFileSize":
                            case "ComputeBadFilesDirectoryFileSize":
                            case "ComputeBackupDirectoryFileSize":

                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_DataCoordinator_DoingMaintenance");
                                DisplayTooltip = retStatusValue;
                                break;
                            // Any sub-status not listed appears as its raw text in both the cell
                            // and the tooltip.
                            default:
                                DisplayCell = retStatusValue;
                                DisplayTooltip = retStatusValue;
                                break;
                        }
                    }
                    else
                    {
                        // If SubComponentStatus is missing, the cell gets a fixed literal, the
                        // tooltip is cleared and the node is reported as initializing.
                        DisplayCell = "#2#";
                        DisplayTooltip = string.Empty;
                        return "INITIALIZING";
                    }
                }

                // For a found node, this is either the paused or stopped component status or the
                // sub-component status chosen above.
                return retStatusValue;
            }

            // A component the repository cannot find returns null, with all out parameters left at
            // their defaults.
            return null;
        }
    }
}
