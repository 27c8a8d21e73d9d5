/*
 * Shows the file-fetcher state of each node component in a tree-list column, drawn as a progress
 * bar with text, and builds that column's right-click menu. OnCreateColumn attaches a progress-bar
 * editor on a 0–100 scale. OnGetStatusForCell reads status entries from the component's record in
 * FENROBEXRepository and turns them into cell text, tooltip, a progress value and a cell style,
 * and it also returns a raw status key. OnCreateContextMenu adds and disables menu items based on
 * the cell value, the selection, whether the database is reported offline and whether the server
 * is the local host. Every click handler only forwards a ColumnOperations value through
 * NotifyContextMenuItemActivated, so the real work for a click happens outside this class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;


using System.Windows.Forms;
using System.Drawing;

using DevExpress.XtraTreeList.Nodes;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.PQZIP;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    /// <summary>
    /// Column for the fetcher status of node components. It overrides the ColumnBase hooks for
    /// header text, editor creation, context-menu building and per-cell status. It declares no
    /// fields of its own, so each value it uses is either read on demand from FENROBEXRepository
    /// and LanguagePack or passed in by the caller.
    /// </summary>
    public class DownloadingColumn : ColumnBase
    {
        /// <summary>
        /// The constructor does no work. The header text, the cell editor and the menus all come
        /// from the overrides below.
        /// </summary>
        public DownloadingColumn()
        {
        }

        /// <summary>
        /// Returns the header caption by looking up one fixed key in the LanguagePack singleton, so
        /// the caption follows whatever language the pack currently holds.
        /// </summary>
        protected override string OnLoadLanguage()
        {
           return LanguagePack.Instance.Translate("TreeList_Column_FileFetcher_ServiceStatus");
        }

        protected override void OnCreateColumn()
        {

            // Builds a DevExpress progress-bar repository item for the column's cells. A new
            // instance is made on each call and attached to the column at the end of the method.
            DevExpress.XtraEditors.Repository.RepositoryItemProgressBar ObjRepositoryItemProgressBar = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            
            // ShowTitle turns on text drawn over the bar. With PercentView off, that text isn't
            // shown as a percentage of the bar position.
            ObjRepositoryItemProgressBar.ShowTitle = true;
            ObjRepositoryItemProgressBar.PercentView = false;
            ObjRepositoryItemProgressBar.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            ObjRepositoryItemProgressBar.ProgressKind = DevExpress.XtraEditors.Controls.ProgressKind.Horizontal;
            ObjRepositoryItemProgressBar.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            
            // With a Custom format type and a Maximum of 100, the bar uses the same 0–100 scale as
            // the DisplayProgress value from OnGetStatusForCell. That method stores a fraction
            // such as 0.25 as 25, which fills a quarter of the bar.
            ObjRepositoryItemProgressBar.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            ObjRepositoryItemProgressBar.Maximum = 100;
            // The text is aligned to the near edge. UseTextOptions has to be true, or the
            // appearance ignores the HAlignment set on the line above.
            ObjRepositoryItemProgressBar.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            ObjRepositoryItemProgressBar.Appearance.Options.UseTextOptions = true;

            // Setting ColumnEdit makes the cells of the inherited _TreeListColumn use this
            // progress-bar editor. The settings above take effect only through this assignment.
            this._TreeListColumn.ColumnEdit = ObjRepositoryItemProgressBar;
        }

        /// <summary>
        /// Adds items to the given menu according to the fetcher state in cellValue. No item is
        /// added when the selection is null or empty, when several rows of different kinds are
        /// selected, when cellValue is null or empty, or when the first selected row's component
        /// can't be found. Otherwise each case adds its own items and separators, then disables
        /// some of them because of a multi-row selection, an offline database, a matching
        /// statusValue or a server that isn't local.
        /// </summary>
        protected override void OnCreateContextMenu(ContextMenuStrip contextMenu, ucMainTreeList.TreeListView treeView, string ServerPhysicalName, List<object> selectedObjects, bool isListHomogenous, bool isListHasSingleRoot, bool isObjectParent, string cellValue, object statusValue, bool isUpgradeRequired, bool isLockOpen)
        {

            ToolStripMenuItem tsmi;
            ToolStripSeparator tss;
            // These two flags classify a multi-row selection by isListHomogenous. A single
            // selected row leaves both false, so the selection-based disabling below never applies
            // to it.
            bool isMultipleSelectHomogenous = false;
            bool isMultipleSelectNotHomogenous = false;
            // Holds the position that Items.Add returned for the item being configured. Each
            // Enabled = false below indexes the menu with it.
            int index = 0;

            // Every step of the method sits inside this check, so a null or empty selection leaves
            // the menu unchanged.
            if (selectedObjects != null && selectedObjects.Count > 0)
            {
                if (selectedObjects.Count > 1)
                {
                    if (isListHomogenous)
                    {
                        isMultipleSelectHomogenous = true;
                    }
                    else
                    {
                        isMultipleSelectNotHomogenous = true;
                    }
                }

                // A multi-selection of mixed row kinds returns here, before any item is added.
                if (isMultipleSelectNotHomogenous)
                {
                    return;
                }
                

                // A null or empty cell value also returns here and leaves the menu untouched.
                if (string.IsNullOrEmpty(cellValue))
                {
                    return;
                }

                SolsaVelServerRecord server = null;
                // The server record is used only by the Open Incoming Folder items, which read
                // IsServerLocalHost from it.
                server = FENROBEXRepository.Instance.GetServer(ServerPhysicalName);

                // Only the first selected row is read. Its ComponentPhysicalName cell, looked up
                // by the column header name, picks the component used for the database-offline
                // test. The other rows of a homogeneous multi-selection are not read.
                TreeListNode ObjNode = selectedObjects[0] as TreeListNode;
                string componentPhysicalName = (string)ObjNode.GetValue(ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

                SolsaVelRecord component;
                // A component the repository doesn't know ends the method with no items added.
                if (!FENROBEXRepository.Instance.TryGetComponent(ServerPhysicalName, componentPhysicalName, out component))
                {
                    return;
                }

                // Only node records are checked for the offline description. For any other record
                // type the as-cast yields null and databaseOffline stays false.
                SolsaVelNodeRecord node = component as SolsaVelNodeRecord;

                bool databaseOffline = false;

                if (node != null)
                {
                    // The description is compared as text, so only the exact value
                    // "DatabaseOffline" sets the flag. A missing entry or any other text leaves it
                    // false. Most items below are disabled while the flag is set.
                    if (node[NodeParameter.Component_StatusDescription] != null && node[NodeParameter.Component_StatusDescription].ToString() == "DatabaseOffline")
                    {
                        databaseOffline = true;
                    }
                }

                // Each case adds its items in a fixed order, with separators between groups. A new
                // ToolStripMenuItem starts enabled, so the only changes made below are Enabled =
                // false and, in one place, an image.
                switch (cellValue)
                {
                    // These two values add nothing to the menu. INITIALIZING is also the key
                    // OnGetStatusForCell returns when a status entry is not yet available on the
                    // node.
                    case "":
                    case "INITIALIZING":
                        break;

                    // The Starting menu holds the log viewer, the scheduling and setup items, the
                    // incoming folder and a Disable entry. The scheduling and setup items are also
                    // disabled when statusValue itself reads Starting.
                    case "Starting":

                        #region Starting

                        // 1. LogViewer
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));

                        // The item is added only if the menu doesn't already hold this instance.
                        // Add returns the new position, which the checks below use to disable it.
                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        // A multi-row selection disables the log viewer, and so does an offline
                        // database. A single row with the database online keeps it enabled.
                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if(databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        // Separators are added without any test, so they appear even when every
                        // item around them is disabled.
                        contextMenu.Items.Add(tss);



                        // 2. Schedual Operation
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_ScheduleOperation"), null, new EventHandler(this.tsmiScheduleOperation_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        // Schedule Operation has a third condition: it is disabled when
                        // statusValue reads Starting. The tests form an else-if chain, but each of
                        // them leads to the same disabled result, so their order doesn't change
                        // the outcome.
                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (statusValue.ToString() == "Starting")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        

                        // 3. IP Setup
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_IPSetup"), null, new EventHandler(this.tsmiIPSetup_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        // IP Setup follows the same three disable rules as Schedule Operation.
                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (statusValue.ToString() == "Starting")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }


                        // 4. Folders Setup
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_FoldersSetup"), null, new EventHandler(this.tsmiFoldersSetup_Click));

                        // Unlike the items above, Folders Setup runs its disable tests inside the
                        // add block, so they apply only when this call actually adds the item.
                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);

                            if (isMultipleSelectHomogenous)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (databaseOffline)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (statusValue.ToString() == "Starting")
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                        }



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 5. Open Incoming Folder
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(this.tsmiOpenIncomingFolder_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        // Open Incoming Folder is disabled whenever the server isn't the local
                        // host, whatever the selection or database state.
                        if (!server.IsServerLocalHost)
                            contextMenu.Items[index].Enabled = false;



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 6. Disable
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_Disable"), null, new EventHandler(this.tsmiFTPEnable_Click));

                        // When this branch adds the Disable entry, it disables it at once. The
                        // entry shows in the Starting menu but can't be clicked. It is wired to
                        // the FTPEnable handler.
                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);

                            contextMenu.Items[index].Enabled = false;

                        }
                        else
                        {
                            if (statusValue.ToString() == "Starting")
                            {
                                contextMenu.Items[index].Enabled = false;

                            }
                        }

                        #endregion

                        break;

                    // The Stopping menu has the same items and order as Starting. Stopping is the
                    // statusValue that disables the scheduling and setup items, and an Enable
                    // entry takes the place of Disable.
                    case "Stopping":


                        #region Stopping

                        // 1. LogViewer
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 2. Schedual Operation
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_ScheduleOperation"), null, new EventHandler(this.tsmiScheduleOperation_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (statusValue.ToString() == "Stopping")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }


                        // 3. IP Setup
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_IPSetup"), null, new EventHandler(this.tsmiIPSetup_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (statusValue.ToString() == "Stopping")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }


                        // 4. Folders Setup
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_FoldersSetup"), null, new EventHandler(this.tsmiFoldersSetup_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);

                            if (isMultipleSelectHomogenous)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (databaseOffline)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (statusValue.ToString() == "Stopping")
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                        }



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 5. Open Incoming Folder
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(this.tsmiOpenIncomingFolder_Click));

                        // The Open Incoming Folder rule is the same as in Starting: only a
                        // local-host server keeps the item enabled.
                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (!server.IsServerLocalHost)
                            contextMenu.Items[index].Enabled = false;



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 6. Enable
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_Enable"), null, new EventHandler(this.tsmiFTPEnable_Click));

                        // The Enable entry is disabled as soon as this branch adds it, so in the
                        // Stopping menu it shows but can't be clicked.
                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);

                            contextMenu.Items[index].Enabled = false;

                        }
                        else
                        {
                            if (statusValue.ToString() == "Stopping")
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                        }


                        #endregion

                        break;

                    // The Disabled menu keeps the Starting layout, with three differences. The
                    // scheduling and setup items are disabled only by the selection or the
                    // database state, never by statusValue. The menu ends with an Enable entry.
                    // That entry has no disable test, so it stays enabled.
                    case "Disabled":

                        #region Disabled

                        // 1. LogViewer
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 2. Schedual Operation
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_ScheduleOperation"), null, new EventHandler(this.tsmiScheduleOperation_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        // There is no statusValue test here, so a single row with the database
                        // online can open Schedule Operation while the fetcher is disabled.
                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }


                        // 3. IP Setup
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_IPSetup"), null, new EventHandler(this.tsmiIPSetup_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }


                        // 4. Folders Setup
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_FoldersSetup"), null, new EventHandler(this.tsmiFoldersSetup_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);

                            if (isMultipleSelectHomogenous)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (databaseOffline)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                        }



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 5. Open Incoming Folder
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(this.tsmiOpenIncomingFolder_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        // Open Incoming Folder again depends only on whether the server is the
                        // local host.
                        if (!server.IsServerLocalHost)
                            contextMenu.Items[index].Enabled = false;



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 6. Enable
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_Enable"), null, new EventHandler(this.tsmiFTPEnable_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            // The Enable item's position isn't stored, because nothing below
                            // changes the item. It stays enabled.
                            contextMenu.Items.Add(tsmi);
                        }

                        #endregion

                        break;

                    // The Stopped menu disables the scheduling and setup items and the Enable
                    // entry when statusValue reads Stopped. Otherwise its rules match the Disabled
                    // case.
                    case "Stopped":

                        #region Stopped

                        // 1. LogViewer
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }


                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);


     
                        // 2. Schedual Operation
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_ScheduleOperation"), null, new EventHandler(this.tsmiScheduleOperation_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (statusValue.ToString() == "Stopped")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }


                        // 3. IP Setup
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_IPSetup"), null, new EventHandler(this.tsmiIPSetup_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (isMultipleSelectHomogenous)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (databaseOffline)
                        {
                            contextMenu.Items[index].Enabled = false;
                        }
                        else if (statusValue.ToString() == "Stopped")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }


                        // 4. Folders Setup
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_FoldersSetup"), null, new EventHandler(this.tsmiFoldersSetup_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);

                            if (isMultipleSelectHomogenous)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (databaseOffline)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (statusValue.ToString() == "Stopped")
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                        }



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 5. Open Incoming Folder
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(this.tsmiOpenIncomingFolder_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);
                        }

                        if (!server.IsServerLocalHost)
                            contextMenu.Items[index].Enabled = false;



                        // SEPERATOR
                        tss = new ToolStripSeparator();
                        contextMenu.Items.Add(tss);



                        // 6. Enable
                        tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_Enable"), null, new EventHandler(this.tsmiFTPEnable_Click));

                        if (!contextMenu.Items.Contains(tsmi))
                        {
                            index = contextMenu.Items.Add(tsmi);

                        }

                        // The Enable entry is disabled when statusValue reads Stopped. Any other
                        // statusValue leaves it enabled.
                        if (statusValue.ToString() == "Stopped")
                        {
                            contextMenu.Items[index].Enabled = false;
                        }

                        #endregion

                        break;

                    // These error-like cell values share one menu: log viewer, Refresh, Force
                    // Connection Attempt, scheduling and setup items, incoming folder, and a
                    // Disable entry. Here the Disable entry is wired to the FTPDisable handler.
                    case "Error_NoIP":
                    case "UnknownIP":
                    case "NoNewFiles":
                    case "NoConnection":
                        {
                            #region "Error"

                            // 1. LogViewer
                            tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));

                            if (!contextMenu.Items.Contains(tsmi))
                            {
                                index = contextMenu.Items.Add(tsmi);
                            }

                            if (isMultipleSelectHomogenous)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (databaseOffline)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }



                            // SEPERATOR
                            tss = new ToolStripSeparator();
                            contextMenu.Items.Add(tss);



                            // 2. Refresh
                            tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_Refresh"), null, new EventHandler(this.tsmiFTPRefresh_Click));

                            // Refresh has no disable tests, so it stays enabled for any selection
                            // and any database state.
                            if (!contextMenu.Items.Contains(tsmi))
                            {
                                index = contextMenu.Items.Add(tsmi);
                            }



                            // SEPERATOR
                            tss = new ToolStripSeparator();
                            contextMenu.Items.Add(tss);



                            // 3. ForceConnectionAttempt
                            tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_ForceConnectionAttempt"), null, new EventHandler(this.tsmiForceConnectionAttempt_Click));

                            if (!contextMenu.Items.Contains(tsmi))
                            {
                                index = contextMenu.Items.Add(tsmi);
                            }

                            // Force Connection Attempt is disabled with no condition in the
                            // error-like menu. index points at it because of the Add just above.
                            contextMenu.Items[index].Enabled = false;



                            // SEPERATOR
                            tss = new ToolStripSeparator();
                            contextMenu.Items.Add(tss);




                            // 4. Schedual Operation
                            tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_ScheduleOperation"), null, new EventHandler(this.tsmiScheduleOperation_Click));

                            if (!contextMenu.Items.Contains(tsmi))
                            {
                                index = contextMenu.Items.Add(tsmi);
                            }

                            // Schedule Operation in the error-like menu has no statusValue test.
                            // Only the selection and the database flag disable it.
                            if (isMultipleSelectHomogenous)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (databaseOffline)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }



                            // SEPERATOR
                            tss = new ToolStripSeparator();
                            contextMenu.Items.Add(tss);


                            // 5. IP Setup
                            tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_IPSetup"), null, new EventHandler(this.tsmiIPSetup_Click));

                            if (!contextMenu.Items.Contains(tsmi))
                            {
                                index = contextMenu.Items.Add(tsmi);
                            }

                            if (isMultipleSelectHomogenous)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }
                            else if (databaseOffline)
                            {
                                contextMenu.Items[index].Enabled = false;
                            }

                            
                            // 6. Folders Setup
                            tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_FoldersSetup"), null, new EventHandler(this.tsmiFoldersSetup_Click));

                            // As in the other menus, Folders Setup is disabled only inside its add
                            // block.
                            if (!contextMenu.Items.Contains(tsmi))
                            {
                                index = contextMenu.Items.Add(tsmi);

                                if (isMultipleSelectHomogenous)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }
                                else if (databaseOffline)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }
                            }



                            // SEPERATOR
                            tss = new ToolStripSeparator();
                            contextMenu.Items.Add(tss);



                            // 7. Open Incoming Folder
                            tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(this.tsmiOpenIncomingFolder_Click));

                            if (!contextMenu.Items.Contains(tsmi))
                            {
                                index = contextMenu.Items.Add(tsmi);
                            }

                            // The incoming-folder rule is the same here: a remote server disables
                            // the item.
                            if (!server.IsServerLocalHost)
                                contextMenu.Items[index].Enabled = false;


                            // SEPERATOR
                            tss = new ToolStripSeparator();
                            contextMenu.Items.Add(tss);



                            // 8. Disable
                            tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_Disable"), null, new EventHandler(this.tsmiFTPDisable_Click));

                            // The Disable item's position isn't kept, since nothing below changes
                            // it. It stays enabled.
                            if (!contextMenu.Items.Contains(tsmi))
                            {
                                contextMenu.Items.Add(tsmi);
                            }

                            #endregion
                        }
                        break;


                    // Any cell value not listed above lands here. When isUpgradeRequired is true
                    // the whole block is skipped and no item is added.
                    default:
                        {
                            #region default


                            if (!isUpgradeRequired)
                            {

                                // 1. Refresh
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_Refresh"), null, new EventHandler(this.tsmiFTPRefresh_Click));

                                // Refresh comes first in this menu and has no disable tests.
                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    index = contextMenu.Items.Add(tsmi);
                                }


                                // 3. LogViewer
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_LogViewer"), null, new EventHandler(this.tsmiLogViewer_Click));
                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    index = contextMenu.Items.Add(tsmi);
                                }

                                // The log-viewer rules match the other menus: a multi-row
                                // selection or an offline database disables it.
                                if (isMultipleSelectHomogenous)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }
                                else if (databaseOffline)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }

                                // SEPERATOR
                                tss = new ToolStripSeparator();
                                contextMenu.Items.Add(tss);



                                // 4. ForceConnectionAttempt
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_ForceConnectionAttempt"), null, new EventHandler(this.tsmiForceConnectionAttempt_Click));

                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    // Force Connection Attempt is added without storing its
                                    // position, so this menu never disables it.
                                    contextMenu.Items.Add(tsmi);
                                }


                                // SEPERATOR
                                tss = new ToolStripSeparator();
                                contextMenu.Items.Add(tss);




                                // 5. Schedual Operation
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_ScheduleOperation"), null, new EventHandler(this.tsmiScheduleOperation_Click));

                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    index = contextMenu.Items.Add(tsmi);
                                }

                                // The scheduling and setup items here depend only on the selection
                                // and the database flag. statusValue isn't consulted in this case.
                                if (isMultipleSelectHomogenous)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }
                                else if (databaseOffline)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }


                                // 6. IP Setup
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_IPSetup"), null, new EventHandler(this.tsmiIPSetup_Click));

                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    index = contextMenu.Items.Add(tsmi);
                                }

                                if (isMultipleSelectHomogenous)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }
                                else if (databaseOffline)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }


                                // 7. Folders Setup
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_FoldersSetup"), null, new EventHandler(this.tsmiFoldersSetup_Click));

                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    index = contextMenu.Items.Add(tsmi);

                                    if (isMultipleSelectHomogenous)
                                    {
                                        contextMenu.Items[index].Enabled = false;
                                    }
                                    else if (databaseOffline)
                                    {
                                        contextMenu.Items[index].Enabled = false;
                                    }
                                }



                                // SEPERATOR
                                tss = new ToolStripSeparator();
                                contextMenu.Items.Add(tss);



                                // 8. Open Incoming Folder
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_OpenIncomingFolder"), null, new EventHandler(this.tsmiOpenIncomingFolder_Click));

                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    index = contextMenu.Items.Add(tsmi);
                                }

                                // The incoming folder depends on the local-host test, as
                                // everywhere else.
                                if (!server.IsServerLocalHost)
                                    contextMenu.Items[index].Enabled = false;



                                // SEPERATOR
                                tss = new ToolStripSeparator();
                                contextMenu.Items.Add(tss);



                                // 9. Reset PQZIP folders
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_DataCoordinator_ResetPQZIPFolders"), null, new EventHandler(this.tsmiResetPQZIPFolderS_Click));

                                // Reset PQZIP Folders appears only in this menu and follows the
                                // same selection and database rules as the setup items.
                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    index = contextMenu.Items.Add(tsmi);
                                }

                                if (isMultipleSelectHomogenous)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                }
                                else if (databaseOffline)
                                {
                                    contextMenu.Items[index].Enabled = false;
                                    // When the database is offline, this item is disabled and also
                                    // gets a lock icon from the project resources. tsmi is the
                                    // instance just created, so the icon lands on that same item.
                                    // A multi-row selection disables it without the icon, because
                                    // the else-if chain stops at its first match.
                                    tsmi.Image = FENROBEX.Client.Winform.Properties.Resources.lock_16x16;
                                }




                                // SEPERATOR
                                tss = new ToolStripSeparator();
                                contextMenu.Items.Add(tss);



                                // 10. Disable
                                tsmi = new ToolStripMenuItem(LanguagePack.Instance.Translate("TreeList_ComponentsRightClickMenu_FTPFetcher_Disable"), null, new EventHandler(this.tsmiFTPDisable_Click));

                                // Disable closes this menu and is never disabled here.
                                if (!contextMenu.Items.Contains(tsmi))
                                {
                                    contextMenu.Items.Add(tsmi);
                                }

                            }

                            #endregion
                        }
                        break;
                }
            }
        }


        #region CONTEXT MENU OPTIONS


        /// <summary>
        /// The handlers below carry no logic of their own. Each maps its menu item to one
        /// ColumnOperations value and raises it through the inherited
        /// NotifyContextMenuItemActivated. What a click does is decided by whoever handles that
        /// notification.
        /// </summary>
        private void tsmiOpenIExplorer_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.OpenIE);
        }

        private void tsmiOpenInFTP_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.OpenFTP);
        }


        /// <summary>
        /// This handler is wired to the Enable entries in the Stopping, Disabled and Stopped menus,
        /// and to the Disable entry in the Starting menu.
        /// </summary>
        private void tsmiFTPEnable_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.FTPEnable);
        }

        /// <summary>
        /// This handler is wired to the Disable entries of the error-like and default menus.
        /// </summary>
        private void tsmiFTPDisable_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.FTPDisable);
        }

        /// <summary>
        /// Refresh is wired only in the error-like and default menus.
        /// </summary>
        private void tsmiFTPRefresh_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.FTPRefresh);
        }

        /// <summary>
        /// Schedule Operation is wired in every menu built above.
        /// </summary>
        private void tsmiScheduleOperation_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.FTPScheduleOperation);
        }

        /// <summary>
        /// The log viewer is wired in every menu and raises the LogViewerFTP operation.
        /// </summary>
        private void tsmiLogViewer_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.LogViewerFTP);
        }

        private void tsmiIPSetup_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.IPSetup);
        }

        private void tsmiFoldersSetup_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.FTPFoldersSetup);
        }

        /// <summary>
        /// Open Incoming Folder raises FTPOpenIncomingFolder. Whether it can be clicked depends
        /// only on the local-host test in the menu builder.
        /// </summary>
        private void tsmiOpenIncomingFolder_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.FTPOpenIncomingFolder);
        }

        /// <summary>
        /// Only the default menu wires this handler.
        /// </summary>
        private void tsmiResetPQZIPFolderS_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.ResetPQZIPFolders);
        }

        /// <summary>
        /// This handler is wired in the error-like menu, where the item is always disabled, and in
        /// the default menu, where it is always enabled.
        /// </summary>
        private void tsmiForceConnectionAttempt_Click(object sender, EventArgs e)
        {
            NotifyContextMenuItemActivated(ucMainTreeList.ColumnOperations.FTPForceConnection);
        }
        #endregion


        /// <summary>
        /// Works out what a cell shows for one component: DisplayCell text, DisplayTooltip,
        /// DisplayProgress on a 0–100 scale and CellStyle. It also returns a raw status key. The
        /// key is null when there is nothing to show, INITIALIZING while a needed status entry is
        /// missing, and otherwise the fetcher status or its description string. ReturnDisplayCell
        /// and ReturnDisplayTooltip are read only in the successful idle branch.
        /// </summary>
        protected override string OnGetStatusForCell(string ServerPhysicalName, string ComponentPhysicalName,
            out object DisplayCell, out double DisplayProgress, out string DisplayTooltip, out ucMainTreeList.CellStatusStyle CellStyle,
            bool ReturnDisplayCell, bool ReturnDisplayTooltip)
        {

            // All out parameters get defaults first. Every early return therefore leaves a null
            // cell, an empty tooltip, zero progress and the Normal style unless a branch changes
            // them.
            DisplayCell = null;
            DisplayTooltip = string.Empty;
            DisplayProgress = 0.0;
            CellStyle = ucMainTreeList.CellStatusStyle.Normal;

            // status is reused for two lookups: first the fetcher status, then its description.
            // The default branch of the idle switch prints whichever it holds last, which is the
            // description.
            object status = null;
            string statusString = string.Empty;

            //----------------------------------------------

            if (string.IsNullOrEmpty(ComponentPhysicalName))
            {
                // A missing component name returns null, with the defaults set above.
                return null;
            }

            SolsaVelRecord serviceComponent = null;
            // A component the repository doesn't know also returns null.
            if (!FENROBEXRepository.Instance.TryGetComponent(ServerPhysicalName, ComponentPhysicalName, out serviceComponent))
            {
                return null;
            }

            // Site and server rows return null. Every other record is treated as a
            // SolsaVelNodeRecord from here on.
            if (serviceComponent is SolsaVelSiteRecord || serviceComponent is SolsaVelServerRecord)
            {
                return null;
            }


            //----------------------------------------------

            if (!((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFTPFetcher, out status))
            {
                // A missing fetcher-status entry shows an empty cell and returns the INITIALIZING
                // key.
                DisplayCell = string.Empty;
                DisplayTooltip = string.Empty;

                return "INITIALIZING";
            }
            else if (status == null)
            {
                // A status entry that is present but null returns an empty key, with all defaults
                // still in place.
                return statusString;
            }


            //----------------------------------------------

            statusString = status.ToString();

            // Pausing, Paused, Stopping and Stopped all show the same translated disabled text and
            // tooltip, with the Disabled style. The raw status is returned unchanged, so the
            // caller still gets which of the four it was. The description entry isn't read in
            // these states.
            if (statusString == "Pausing" || statusString == "Paused" || statusString == "Stopping" || statusString == "Stopped")
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_Disabled");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_Disabled");

                CellStyle = ucMainTreeList.CellStatusStyle.Disabled;

                return statusString;
            }


            //----------------------------------------------

            if (!((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFTPFetcherDescription, out status))
            {
                // A missing description entry shows a fixed placeholder literal in the cell and
                // returns INITIALIZING, even though the fetcher status itself was known.
                DisplayCell = "#2#";
                DisplayTooltip = string.Empty;

                return "INITIALIZING";
            }
            else if (status != null)
            {
                // From here on, statusString holds the description, not the fetcher status. A null
                // description becomes empty, falls through every test below and reaches the final
                // return with DisplayCell still null.
                statusString = status.ToString();
            }
            else
            {
                statusString = string.Empty;
            }

            // check status
            if (statusString == "Error_NoIP")
            {
                // Each Error_ description sets a translated cell text and tooltip, uses the Error
                // style and returns the description. The tests compare whole strings, so their
                // order doesn't affect which branch runs.
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NoIP");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NoIP");

                CellStyle = ucMainTreeList.CellStatusStyle.Error;

                return statusString;
            }
                        else if (statusString == "Error_IncomingDirectoryNotExist")
            {
                // A missing incoming directory uses its own text pair but the same Error style and
                // return as the other error descriptions.
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_IncomingDirectoryNotExist");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_IncomingDirectoryNotExist");

                CellStyle = ucMainTreeList.CellStatusStyle.Error;

                return statusString;
            }

            else if (statusString == "Error_IncomingDirectoryIsFull")
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_IncomingDirectoryIsFull");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_IncomingDirectoryIsFull");

                CellStyle = ucMainTreeList.CellStatusStyle.Error;

                return statusString;
            }
            else if (statusString == "Error_NotEnoughDiskSpace")
            {
                // Low disk space is reported through the description alone. No size or free-space
                // figure is read here.
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NotEnoughDiskSpace");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NotEnoughDiskSpace");

                CellStyle = ucMainTreeList.CellStatusStyle.Error;

                return statusString;
            }
            else if (statusString == "Error_DatabaseError")
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_DatabaseError");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_DatabaseError");

                CellStyle = ucMainTreeList.CellStatusStyle.Error;

                return statusString;
            }



            else if (statusString == "GetFile_PreperingScanProcedure")
            {
                // The GetFile_ stages before downloading set only the text and tooltip. CellStyle
                // stays Normal and DisplayProgress stays 0.
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_PreperingScanProcedure");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_PreperingScanProcedure");

                return statusString;
            }
            else if (statusString == "GetFile_GettingDirectoriesInfo")
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_GettingDirectoriesInfo");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_GettingDirectoriesInfo");

                return statusString;
            }
            else if (statusString == "GetFile_GettingFilesInfo")
            {
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_GettingFilesInfo");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_GettingFilesInfo");

                return statusString;
            }
            else if (statusString == "GetFile_DownloadingFile")
            {
                // The generic downloading texts are set first. They remain when the speed entry is
                // null, can't be parsed, is NaN or is zero, and only a usable speed replaces them
                // below.
                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_DownloadingFile");
                DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_DownloadingFile");
                

                object downloadSpeed;
                // The speed entry is read through TryGetStatus. When the node has no such entry,
                // the else branch further down sets the same generic texts.
                if (((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusDownloadFile_DownloadSpeed, out downloadSpeed))
                {
                    float fltDownloadSpeed;

                    if (downloadSpeed != null)
                    {
                        // The speed is turned to text and parsed with float.TryParse under the
                        // current culture. Both a stored number and its text form go through this
                        // same path.
                        if (float.TryParse(downloadSpeed.ToString(), out fltDownloadSpeed))
                        {
                            // NaN and exactly zero count as no speed and keep the generic texts
                            // and tooltip.
                            if (!float.IsNaN(fltDownloadSpeed) && fltDownloadSpeed != 0f)
                            {
                                string DownloadSpeed;
                                NumericConverter.ValueGroup aGroup;

                                // NumericConverter formats the speed with invariant culture and
                                // reports which size group the number was scaled into. That group
                                // chooses the unit suffix below.
                                NumericConverter.DecimalValue2String(fltDownloadSpeed, true, CultureInfo.InvariantCulture, 1, out DownloadSpeed, out aGroup);

                                // For example, a formatted value "2.5" in group MB becomes "2.5
                                // MB/sec". A group other than B, kB or MB leaves the number
                                // without a unit.
                                switch (aGroup)
                                {
                                    case NumericConverter.ValueGroup.B:

                                        DownloadSpeed = DownloadSpeed + " B/sec";

                                        break;

                                    case NumericConverter.ValueGroup.kB:

                                        DownloadSpeed = DownloadSpeed + " kB/sec";

                                        break;

                                    case NumericConverter.ValueGroup.MB:

                                        DownloadSpeed = DownloadSpeed + " MB/sec";

                                        break;
                                }

                                //-----------------------------------------------------------------

                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_DownloadingFileAt", DownloadSpeed);


                                // fileName stays null and fileTimeStamp stays DateTime.MinValue
                                // unless the node reports a non-null file name.
                                object fileName = null;
                                DateTime fileTimeStamp = DateTime.MinValue;

                                if (((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusDownloadFile_FileName, out fileName) && fileName != null)
                                {
                                    TimeSpan tSpanCycle;
                                    int schedualeListIndex;
                                    // PQZipUtils.TryGetInfoFromFileName parses the file name. Only
                                    // its timestamp output is used. The bool result and the cycle
                                    // and list-index outputs are ignored.
                                    PQZipUtils.TryGetInfoFromFileName(fileName.ToString(), out fileTimeStamp, out tSpanCycle, out schedualeListIndex);

                                    // The parsed timestamp goes through Globals.FromUTCToLocalTime
                                    // before it is formatted for the tooltip.
                                    fileTimeStamp = Globals.FromUTCToLocalTime(fileTimeStamp);
                                }

                                //-----------------------------------------------------------------

                                StringBuilder sb = new StringBuilder();

                                // The tooltip starts with the speed line. The file-name and
                                // timestamp parts follow only when a file name was found.
                                string tooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_DownloadingFileAt", DownloadSpeed);
                                sb.Append(tooltip);

                                if (fileName != null)
                                {
                                    // The character with code 36 is appended before the file part
                                    // and again before the timestamp part, so the tooltip is one
                                    // string with three parts.
                                    sb.Append(Convert.ToChar(36));

                                    string file = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_FileBeingDownloaded", fileName);
                                    sb.Append(file);

                                    sb.Append(Convert.ToChar(36));

                                    // The date and time use the current culture's short patterns,
                                    // joined by a space.
                                    string date = fileTimeStamp.ToShortDateString() + " " + fileTimeStamp.ToShortTimeString();

                                    string timestamp = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_FileBeingDownloadedTimeStamp", date);
                                    sb.Append(timestamp);
                                }


                                //-----------------------------------------------------------------

                                object downloadSize = null;

                                if (((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusDownloadFile_Size, out downloadSize))
                                {
                                    Double bytes = ByteConverter.ConvertBytesTo(Convert.ToInt64(downloadSize), ByteConverter.ByteGroup.MB);
                                    downloadSize = bytes.ToString("F0", CultureInfo.InvariantCulture) + " " + LanguagePack.Instance.Translate("General_MegaBytes");
                                }

                                // Only the tooltip is set here. DisplayCell already holds the text
                                // with the speed, set above.
                                DisplayTooltip = sb.ToString();
                            }

                        }
                    }


                }
                else
                {
                    // Without a speed entry on the node, the generic downloading texts stay. The
                    // progress lookup below still runs.
                    DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_DownloadingFile");
                    DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_DownloadingFile");

                }

                //-----------------------------------------------------------------

                double tmpPercentage = 0.0;
                object percentage;

                // The percentage is parsed with double.TryParse. When the entry is missing, null
                // or can't be parsed, DisplayProgress stays 0.
                if (((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusDownloadFile_Percentage, out percentage) && percentage != null && double.TryParse(percentage.ToString(), out tmpPercentage))
                {
                    // The node stores a fraction, so 0.37 becomes 37. That matches the Maximum of
                    // 100 given to the progress bar in OnCreateColumn.
                    DisplayProgress = tmpPercentage * 100;
                }

                // GetFile_DownloadingFile is returned whatever speed, file or progress was found.
                return statusString;

            }
            else if (statusString == "Idle" || statusString == "Idle_OutOfSchdual")
            {
                // Idle and Idle_OutOfSchdual read the result of the last job, which chooses the
                // text. The description string is returned in both cases.
                object tmpLastOperationState;

                if (!((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusLastFTPJobResult, out tmpLastOperationState))
                {
                    // A missing last-job result shows a fixed placeholder literal, with no tooltip
                    // and the Normal style.
                    DisplayCell = "###";

                    return statusString;
                }



                // The result is matched as text in the switch below.
                string lastOperationState = tmpLastOperationState.ToString();

                switch (lastOperationState)
                {
                    // The four successful results share one branch. They differ only in the
                    // tooltip chosen further down.
                    case "Successful":
                    case "Successful_FileWasDownloaded":
                    case "Successful_NoNeededFiles":
                    case "Successful_NoNeededFilesInTimeRange":

                        #region Successful

                        // While idle within the schedule, the cell shows the time until the next
                        // attempt. Idle_OutOfSchdual takes the else branch below and shows the
                        // time until the next scheduled download.
                        if (statusString != "Idle_OutOfSchdual")
                        {
                            // "Successful", "Successful_FileWasDownloaded", "Successful_NoNeededFiles", "Successful_NoNeededFilesInTimeRange"

                            string temp = string.Empty;

                            // The suspended-till lookup and the RemainingTime call run only if the
                            // caller asked for cell or tooltip text. With both flags false,
                            // DisplayCell stays null.
                            if ((ReturnDisplayCell) || (ReturnDisplayTooltip))
                            {
                                //-----------------------------------------------------------------
                                object nextOperationTimeSpanObject = null;
                                ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject);

                                TimeSpan nextOperationTimeSpan;

                                if (nextOperationTimeSpanObject == null)
                                {
                                    nextOperationTimeSpan = TimeSpan.Zero;
                                }
                                else
                                {
                                    // A null entry counts as TimeSpan.Zero. Any other value is
                                    // unboxed, so the node must store this entry as a TimeSpan.
                                    nextOperationTimeSpan = (TimeSpan)nextOperationTimeSpanObject;
                                }



                                //-----------------------------------------------------------------

                                // do not remove! used also for tool tip
                                temp = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan);

                                // The cell always uses the plain next-attempt text. The four
                                // success kinds are told apart only in the tooltip.
                                DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp);
                            }

                            if (ReturnDisplayTooltip)
                            {
                                // Each success kind picks its own tooltip key, all filled with the
                                // same remaining-time text. The default branch uses the plain key.
                                switch (lastOperationState)
                                {
                                    case "Successful":

                                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NextAttempt", temp);
                                        break;

                                    case "Successful_FileWasDownloaded":

                                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NextAttempt_AfterDownload", temp);
                                        break;

                                    case "Successful_NoNeededFiles":

                                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NextAttempt_NoNeededFiles", temp);
                                        break;

                                    case "Successful_NoNeededFilesInTimeRange":

                                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NextAttempt_NoNeededFilesInLimitesTimeRange", temp);
                                        break;

                                    default: // should not get here

                                        DisplayTooltip = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NextAttempt", temp);
                                        break;
                                }
                            }

                        }
                        else
                        {
                            // Out of schedule, the time comes from the last-finished-operation
                            // entry rather than the suspended-till entry used above. Neither
                            // ReturnDisplay flag is checked on this path.
                            object nextOperationTimeSpanObject11 = null;
                            ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusLastFTPOperationFinished_TimeSpan, out nextOperationTimeSpanObject11);

                            TimeSpan nextOperationTimeSpan11;

                            if (nextOperationTimeSpanObject11 == null)
                            {
                                nextOperationTimeSpan11 = TimeSpan.Zero;
                            }
                            else
                            {
                                // As above, a non-null entry is unboxed as a TimeSpan.
                                nextOperationTimeSpan11 = (TimeSpan)nextOperationTimeSpanObject11;
                            }




                            string temp11 = string.Empty;

                            // Only the largest non-zero unit is shown. For example, 1 day 6 hours
                            // gives "1 " plus the Days word, and 0 days 2 hours 40 minutes gives
                            // "2 " plus the Hours word. A zero or negative span leaves the text
                            // empty.
                            if (nextOperationTimeSpan11.Days > 0)
                                temp11 += nextOperationTimeSpan11.Days + " " + LanguagePack.Instance.Translate("General_Days"); // Days
                            else if (nextOperationTimeSpan11.Hours > 0)
                                temp11 += nextOperationTimeSpan11.Hours + " " + LanguagePack.Instance.Translate("General_Hours"); // Hours
                            else if (nextOperationTimeSpan11.Minutes > 0)
                                temp11 += nextOperationTimeSpan11.Minutes + " " + LanguagePack.Instance.Translate("General_Minutes"); // Minutes
                            else if (nextOperationTimeSpan11.Seconds > 0)
                                temp11 += nextOperationTimeSpan11.Seconds + " " + LanguagePack.Instance.Translate("General_Seconds"); // Seconds

                            // The translated template is used as a string.Format pattern, and the
                            // unit text fills its first placeholder.
                            string tip11 = string.Format(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher__ToolTip_TimeLeftForNextDownloadSchedual"), temp11);

                            // The cell shows the out-of-schedule text. The timing detail appears
                            // only in the tooltip.
                            DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_OutOfSchedual");
                            DisplayTooltip = tip11;
                        }

                        #endregion

                        break;

                    case "Error_DownloadFailed":

                        #region Error_DownloadFailed

                        // Each error result from here to Error_UnknownError follows the same
                        // pattern: translated cell text, remaining time until the suspended-till
                        // moment, a two-line tooltip and the Error style. None of them checks
                        // ReturnDisplayCell or ReturnDisplayTooltip.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_DownloadFailed");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject1;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject1);

                        TimeSpan nextOperationTimeSpan1;

                        // A null suspended-till entry becomes TimeSpan.Zero before RemainingTime
                        // formats it.
                        if (nextOperationTimeSpanObject1 == null)
                        {
                            nextOperationTimeSpan1 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan1 = (TimeSpan)nextOperationTimeSpanObject1;
                        }



                        //-----------------------------------------------------------------

                        string temp1 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan1);


                        //-----------------------------------------------------------------

                        StringBuilder sb1 = new StringBuilder();
                        // AppendLine ends the error description with Environment.NewLine, which
                        // puts the next-attempt text on a second tooltip line.
                        sb1.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_DownloadFailed"));

                        sb1.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp1));

                        DisplayTooltip = sb1.ToString();

                        // The Error style comes from the last job's result, even though the
                        // description says the fetcher is idle.
                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Error_ListDirectoryFailed":

                        #region Error_ListDirectoryFailed

                        // A directory-listing failure uses the same structure with its own
                        // translation keys.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ListDirectoryFailed");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject2;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject2);

                        TimeSpan nextOperationTimeSpan2;

                        if (nextOperationTimeSpanObject2 == null)
                        {
                            nextOperationTimeSpan2 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan2 = (TimeSpan)nextOperationTimeSpanObject2;
                        }



                        //-----------------------------------------------------------------

                        string temp2 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan2);


                        //-----------------------------------------------------------------

                        StringBuilder sb2 = new StringBuilder();
                        sb2.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_ListDirectoryFailed"));

                        sb2.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp2));

                        DisplayTooltip = sb2.ToString();

                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Error_CantWriteFile":

                        #region Error_CantWriteFile

                        // A file that can't be written is handled the same way: error text,
                        // next-attempt line and the Error style.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_CantWriteFile");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject3;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject3);

                        TimeSpan nextOperationTimeSpan3;

                        if (nextOperationTimeSpanObject3 == null)
                        {
                            nextOperationTimeSpan3 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan3 = (TimeSpan)nextOperationTimeSpanObject3;
                        }



                        //-----------------------------------------------------------------

                        string temp3 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan3);


                        //-----------------------------------------------------------------

                        StringBuilder sb3 = new StringBuilder();
                        sb3.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_CantWriteFile"));

                        sb3.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp3));

                        DisplayTooltip = sb3.ToString();

                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Error_NoConnection":

                        #region Error_NoConnection

                        // A connection failure in the last job reads the same suspended-till
                        // entry. A null value shows as zero remaining time.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NoConnection");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject4;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject4);

                        TimeSpan nextOperationTimeSpan4;

                        if (nextOperationTimeSpanObject4 == null)
                        {
                            nextOperationTimeSpan4 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan4 = (TimeSpan)nextOperationTimeSpanObject4;
                        }



                        //-----------------------------------------------------------------

                        string temp4 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan4);


                        //-----------------------------------------------------------------

                        StringBuilder sb4 = new StringBuilder();
                        sb4.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NoConnection"));

                        sb4.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp4));

                        DisplayTooltip = sb4.ToString();

                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Error_InvalidIP":

                        #region Error_InvalidIP

                        // An invalid-IP result follows the same pattern as the other job errors.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_InvalidIP");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject5;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject5);

                        TimeSpan nextOperationTimeSpan5;

                        if (nextOperationTimeSpanObject5 == null)
                        {
                            nextOperationTimeSpan5 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan5 = (TimeSpan)nextOperationTimeSpanObject5;
                        }



                        //-----------------------------------------------------------------

                        string temp5 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan5);


                        //-----------------------------------------------------------------

                        StringBuilder sb5 = new StringBuilder();
                        sb5.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_InvalidIP"));

                        sb5.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp5));

                        DisplayTooltip = sb5.ToString();

                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Error_InvalidLogin":

                        #region Error_InvalidLogin

                        // The Error_InvalidLogin result maps to the LoginFailure translation keys
                        // for both cell and tooltip.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_LoginFailure");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject6;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject6);

                        TimeSpan nextOperationTimeSpan6;

                        if (nextOperationTimeSpanObject6 == null)
                        {
                            nextOperationTimeSpan6 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan6 = (TimeSpan)nextOperationTimeSpanObject6;
                        }



                        //-----------------------------------------------------------------

                        string temp6 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan6);


                        //-----------------------------------------------------------------

                        StringBuilder sb6 = new StringBuilder();
                        sb6.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_LoginFailure"));

                        sb6.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp6));

                        DisplayTooltip = sb6.ToString();

                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Error_NoDirectoriesOnDevice":

                        #region Error_NoDirectoriesOnDevice

                        // When the last job found no directories on the device, the same two-line
                        // tooltip and the Error style are used.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NoDirectoriesOnDevice");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject7;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject7);

                        TimeSpan nextOperationTimeSpan7;

                        if (nextOperationTimeSpanObject7 == null)
                        {
                            nextOperationTimeSpan7 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan7 = (TimeSpan)nextOperationTimeSpanObject7;
                        }



                        //-----------------------------------------------------------------

                        string temp7 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan7);


                        //-----------------------------------------------------------------

                        StringBuilder sb7 = new StringBuilder();
                        sb7.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_NoDirectoriesOnDevice"));

                        sb7.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp7));

                        DisplayTooltip = sb7.ToString();

                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Error_Timeout":

                        #region Error_Timeout

                        // A timeout result is shown like the other errors, with the time until the
                        // next attempt on the second tooltip line.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_TimeoutError");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject8;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject8);

                        TimeSpan nextOperationTimeSpan8;

                        if (nextOperationTimeSpanObject8 == null)
                        {
                            nextOperationTimeSpan8 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan8 = (TimeSpan)nextOperationTimeSpanObject8;
                        }



                        //-----------------------------------------------------------------

                        string temp8 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan8);


                        //-----------------------------------------------------------------

                        StringBuilder sb8 = new StringBuilder();
                        sb8.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_TimeoutError"));

                        sb8.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp8));

                        DisplayTooltip = sb8.ToString();

                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Error_UnknownError":

                        #region Error_UnknownError

                        // Unknown errors still get the Error style and a next-attempt line, so
                        // every listed error result is displayed the same way.
                        DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_UnknownError");


                        //-----------------------------------------------------------------

                        object nextOperationTimeSpanObject9 = null;
                        ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusFetcherSuspendedTill, out nextOperationTimeSpanObject9);

                        TimeSpan nextOperationTimeSpan9;

                        if (nextOperationTimeSpanObject9 == null)
                        {
                            nextOperationTimeSpan9 = TimeSpan.Zero;
                        }
                        else
                        {
                            nextOperationTimeSpan9 = (TimeSpan)nextOperationTimeSpanObject9;
                        }



                        //-----------------------------------------------------------------

                        string temp9 = LanguagePack.Instance.RemainingTime(nextOperationTimeSpan9);


                        //-----------------------------------------------------------------

                        StringBuilder sb9 = new StringBuilder();
                        sb9.AppendLine(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ToolTip_UnknownError"));

                        sb9.Append(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_NextAttempt", temp9));

                        DisplayTooltip = sb9.ToString();

                        CellStyle = ucMainTreeList.CellStatusStyle.Error;

                        #endregion

                        break;

                    case "Unavailable":

                        #region Unavailable

                        // Unavailable shows text only when out of schedule, using the same unit
                        // formatting as the success branch. Within the schedule this result leaves
                        // DisplayCell null and the style Normal.
                        if (statusString == "Idle_OutOfSchdual")
                        {

                            object nextOperationTimeSpanObject10 = null;
                            ((SolsaVelNodeRecord)serviceComponent).TryGetStatus(NodeParameter.Component_StatusLastFTPOperationFinished_TimeSpan, out nextOperationTimeSpanObject10);

                            TimeSpan nextOperationTimeSpan10;

                            if (nextOperationTimeSpanObject10 == null)
                            {
                                nextOperationTimeSpan10 = TimeSpan.Zero;
                            }
                            else
                            {
                                nextOperationTimeSpan10 = (TimeSpan)nextOperationTimeSpanObject10;
                            }




                            string temp10 = string.Empty;

                            // As in the success branch, only the largest non-zero unit of the span
                            // is written, and an all-zero span gives empty text.
                            if (nextOperationTimeSpan10.Days > 0)
                                temp10 += nextOperationTimeSpan10.Days + " " + LanguagePack.Instance.Translate("General_Days"); // Days
                            else if (nextOperationTimeSpan10.Hours > 0)
                                temp10 += nextOperationTimeSpan10.Hours + " " + LanguagePack.Instance.Translate("General_Hours"); // Hours
                            else if (nextOperationTimeSpan10.Minutes > 0)
                                temp10 += nextOperationTimeSpan10.Minutes + " " + LanguagePack.Instance.Translate("General_Minutes"); // Minutes
                            else if (nextOperationTimeSpan10.Seconds > 0)
                                temp10 += nextOperationTimeSpan10.Seconds + " " + LanguagePack.Instance.Translate("General_Seconds"); // Seconds

                            string tip = string.Format(LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher__ToolTip_TimeLeftForNextDownloadSchedual"), temp10);

                            DisplayCell = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_OutOfSchedual");
                            DisplayTooltip = tip;
                        }

                        #endregion

                        break;

                    default:

                        #region default

                        // Any other result shows the description and the result joined by a slash;
                        // for example, description "Idle" with result "Busy" gives "Idle/Busy".
                        // The tooltip stays empty.
                        DisplayCell = status + "/" + lastOperationState;

                        #endregion

                        break;
                }




                // Both idle descriptions return their own string, whatever text was chosen above.
                return statusString;
            }

            //----------------------------------------------

            return statusString;
        }

    }
}
