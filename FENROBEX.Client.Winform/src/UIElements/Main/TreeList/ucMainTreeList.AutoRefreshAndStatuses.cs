/*
 * Handles mouse clicks on the tree list and the timed refresh of its status cells. A shared mouse
 * handler updates the focused node and the caller's selection list according to the node type. On
 * right-button up it builds and shows the context menu; on a Ctrl+left click it passes the column
 * to OnMouseLeftClick, which may start a process for a node's IP cell. A timer tick stops the
 * timer, runs UpdateStatuses on the UI thread and restarts the timer, so each interval is counted
 * from the end of the previous refresh. UpdateStatuses__thread collects the visible nodes for the
 * current view and looks each one up in FENROBEXRepository. It writes cell values and error icons
 * between BeginUnboundLoad and EndUnboundLoad, then marks components that are being upgraded. The
 * Get...ForCell helpers get their text from the column objects in _Columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraPrinting;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Site;
using FENROBEX.Server.Common.Server;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    /// <summary>
    /// This class represents the TreeList of the main client module.
    /// </summary>
    public partial class ucMainTreeList : UserControl
    {
        #region private methods

        /// <summary>
        /// Handles both mouse down and mouse up; IsMouseUp selects the extra up-only work. The
        /// components list belongs to the caller and is changed in place. On a right click on a
        /// component, job or template node, it is reset to the clicked node only when that node is
        /// not already in it, so right-clicking inside a multi-selection keeps the whole selection
        /// for the context menu. Exceptions in the selection step are swallowed, and the rest of
        /// the method still runs.
        /// </summary>
        private void OnWinTreeMouseUpDown(bool IsMouseUp, List<object> components, MouseEventArgs e)
        {
            Point p = new Point(e.X, e.Y);
            // Converts client coordinates into the node and column under the cursor; the same
            // hitInfo is used by the Ctrl+click check at the end unless a left-button up
            // recomputes it.
            TreeListHitInfo hitInfo = treeList.CalcHitInfo(p); //get information about current node

            if (hitInfo == null)
                return;

            TreeListNode node = hitInfo.Node;
            ColumnHeaders selectedColumn;
            SolsaVelRecord component;
            string Server;
            string Component;
            object oComponent;
            TreeObject.TreeNodeType operationKey; //gets nodeType

            try
            {
                // Only the right button changes focus and selection; a left click leaves
                // components and the tree selection as they were.
                if (e.Button == MouseButtons.Right) //only allow/check for the right-mouse button
                {
                    // The node's Tag holds its TreeObject.TreeNodeType; clicking empty space or an
                    // untagged node gives Undefined, which clears the selection below.
                    if (node != null && node.Tag != null) //if selected node has a type (header, column, server, etc)
                        operationKey = (TreeObject.TreeNodeType)node.Tag; //gets the node type
                    else
                        operationKey = TreeObject.TreeNodeType.Undefined;

                    treeList.SetFocusedNode(node); //focus the treeview on the selected node

                    switch (operationKey)
                    {
                        case TreeObject.TreeNodeType.FENROBEXNode:
                        case TreeObject.TreeNodeType.FENROBEXSite:
                        case TreeObject.TreeNodeType.FENROBEXServer:
                            // Every return in this case leaves the whole method, so a component
                            // row with no data record, no name or no repository entry shows no
                            // context menu at all.
                            if ((treeList.GetDataRecordByNode(node) != null))
                            {
                                // Reads the cell by field name (the enum member's name), while the
                                // other methods in this file read the same cell by the enum's
                                // integer index.
                                oComponent = node.GetValue((ColumnHeaders.ComponentPhysicalName).ToString()); //gets the column header with the name of parent (for right clicked node)

                                Component = oComponent as string;

                                if (string.IsNullOrEmpty(Component))
                                    return;

                                // The root node's physical name is the server key; the repository
                                // is always queried as the pair (server name, component name).
                                Server = node.RootNode.GetValue((ColumnHeaders.ComponentPhysicalName).ToString()) as string; //gets the column header of the root node (component physical name of root server)

                                // A component that the repository no longer knows about is treated
                                // as removed, and the click is ignored.
                                if (!FENROBEXRepository.Instance.TryGetComponent(Server, Component, out component))
                                    return;
                            

                                // Keeps an existing multi-selection when the right-clicked node is
                                // already part of it; otherwise the clicked node becomes the only
                                // selected node in both the list and the tree.
                                if (!components.Contains(node))
                                {
                                    components.Clear();
                                    components.Add(node);//set the right clicked node as the selected node
                                    treeList.Selection.Clear();
                                    treeList.Selection.Add(node);
                                }

                            }
                            else
                                return;
                            break;

                        // Remote components always replace the selection, even when the node is
                        // already selected.
                        case TreeObject.TreeNodeType.FENROBEXRemoteComponent:
                            components.Clear();
                            components.Add(node);//set the right clicked node as the selected node
                            treeList.Selection.Clear();
                            treeList.Selection.Add(node);

                            break;

                        case TreeObject.TreeNodeType.Job:
                        case TreeObject.TreeNodeType.Template:
                            if (!components.Contains(node))
                            {
                                components.Clear();
                                components.Add(node);//set the right clicked node as the selected node
                                treeList.Selection.Clear();
                                treeList.Selection.Add(node);
                            }
                            break;

                        // Folder nodes also always become the single selection, so the context
                        // menu is built for the folder alone.
                        case TreeObject.TreeNodeType.JobsFolder:
                        case TreeObject.TreeNodeType.TemplatesFolder:
                            components.Clear();
                            components.Add(node);//set the right clicked node as the selected node
                            treeList.Selection.Clear();
                            treeList.Selection.Add(node);
                            break;

                        // Clicking outside any typed node empties both selections, so
                        // BuildContextMenu receives an empty list.
                        case TreeObject.TreeNodeType.Undefined:
                            components.Clear();
                            treeList.Selection.Clear();
                            break;
                    }
                }
            }
            catch { }

            // In a single-column tree, the menu and Ctrl+click handling run only when the root
            // component is a server record.
            if ((_IsSingleColumnTree && !(_RootComponent is SolsaVelServerRecord)))
                return;

            if (IsMouseUp)
            {
                //show context menu when on right-mouse up
                if (e.Button == MouseButtons.Right)
                {
                    p = new Point(e.X, e.Y);
                    // The menu is hidden before it is rebuilt from components and shown only if
                    // BuildContextMenu produced at least one item, so an empty menu never appears.
                    cmStripTreeView.Hide();
                    BuildContextMenu(components, p);
                    if (cmStripTreeView.Items.Count > 0)
                        cmStripTreeView.Show();
                }
                else//on left-mouse up, process click on cell
                {
                    p = new Point(e.X, e.Y);
                    // Recomputed for the left-button up, because hitInfo above was only relevant
                    // to the right-button selection logic.
                    hitInfo = treeList.CalcHitInfo(p); //get information about current node

                    // A click on the expand/collapse button is handed to the base handler and ends
                    // here, so it never counts as a Ctrl+click on a cell.
                    if (hitInfo.HitInfoType == HitInfoType.Button) //if the [+] or [-] is clicked (Collapse or Expand) exit
                    {
                        base.OnMouseUp(e);
                        return;
                    }
                }
            }

            // This check is not limited to mouse up, so it runs on left down and on left up
            // (unless the up hit the expand button). Keys.Control must be the only modifier:
            // Ctrl+Shift does not match. The column's Name must equal a ColumnHeaders member name
            // for Enum.Parse, which runs outside the try block above.
            if (hitInfo.Column != null && ModifierKeys == Keys.Control && e.Button == MouseButtons.Left) //if the ctrl key is pressed while clicking on a node
            {
                //Dynamically retrieve column name
                selectedColumn = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), hitInfo.Column.Name);

                OnMouseLeftClick(node, selectedColumn);
            }

        }

        /// <summary>
        /// Acts only for node records clicked in the FileFetcher_DeviceIP column. It reads the
        /// node's IP status and, when that status holds a usable value, starts iexplore.exe with
        /// the cell's text as the argument. Template nodes, untagged nodes and components missing
        /// from the repository are ignored, and any exception is swallowed.
        /// </summary>
        protected void OnMouseLeftClick(TreeListNode node, ColumnHeaders column)
        {
            if (node == null || node.Tag == null)
                return;

            if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.Template)
                return;
            
            try
            {
                object oName;
                // The cast to String throws if the cell holds another type; the empty catch below
                // then ends the method silently.
                oName = (String)node.GetValue((int)ColumnHeaders.ComponentPhysicalName); //gets the component physical name

                string componentPhysicalName = oName as string;

                string serverPhysicalName = node.RootNode.GetValue((int)ColumnHeaders.ComponentPhysicalName) as string;

                //if the component is null, it has been removed; Do nothing.
                SolsaVelRecord component = null;
                // The server key again comes from the root node, as in the other handlers.
                if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentPhysicalName, out component) )
                    return;

                if (component is SolsaVelNodeRecord && column == ColumnHeaders.FileFetcher_DeviceIP)
                {
                    //Only go to the IP if the column is the IP column
                    object status;
                    (component as SolsaVelNodeRecord).TryGetStatus((NodeParameter.IP), out status);

                    // Empty, "NOIP", "UPGRADE" and "INITIALIZE" values open nothing. For example,
                    // a status of "UPGRADE" skips the process start even though the cell may show
                    // text.
                    if ((status != null && (String)status != "" && (String)status != "NOIP" && (String)status != "UPGRADE" && (String)status != "INITIALIZE"))
                    {
                        Process process = new Process();
                        // The argument is the displayed cell value of the clicked column, not the
                        // status value checked above.
                        ProcessStartInfo processInfo = new ProcessStartInfo("iexplore.exe", (String)node.GetValue((int)column));


                        process.StartInfo = processInfo;
                        process.Start();
                    }
                }

            }
            catch
            {

            }
            
            
        }

        #endregion
        #region Public methods

        #region IsAutoRefreshEnabled

        /// <summary>
        /// Start the timer to updates the status of all components
        /// </summary>
        public void StartAutoRefresh()
        {
            // The flag is kept separately from the timer because RefreshTimer_Tick stops and
            // restarts the timer on every tick without touching the flag.
            _IsAutoRefreshEnabled = true;
            _RefreshTimer.Start();
        }

        /// <summary>
        /// Stop the timer to updates the status of all components
        /// </summary>
        public void StopAutoRefresh()
        {
            // Stopping here clears the flag. A tick that is already running still restarts the
            // timer in its finally block, so the timer can run again after this call.
            _IsAutoRefreshEnabled = false;
            _RefreshTimer.Stop();
        }

        /// <summary>
        /// Indicates if the automatic refresh timer is active
        /// </summary>
        public bool IsAutoRefreshEnabled
        {
            // Reports the flag set by StartAutoRefresh/StopAutoRefresh, not whether the timer is
            // running at this moment.
            get { return _IsAutoRefreshEnabled; }
        }

        /// <summary>
        /// The current interval used for the refresh timer
        /// </summary>
        public int AutoRefreshInterval
        {
            // Unlike the setter, the getter does not create the timer, so it needs _RefreshTimer
            // to exist already.
            get { return _RefreshTimer.Interval; }
            set
            {
                // Only values below MINIMUM_REFRESH_INTERVAL are rejected; a value equal to the
                // minimum is accepted.
                if (value < MINIMUM_REFRESH_INTERVAL)
                    throw new ArgumentOutOfRangeException("Must be above " + MINIMUM_REFRESH_INTERVAL);

                // Creates the timer when it is missing, so the interval can be set before the
                // timer is otherwise set up.
                if (_RefreshTimer == null)
                    _RefreshTimer = new Timer();

                // Changing the interval does not start or stop the timer; it keeps whatever
                // running state it had.
                _RefreshTimer.Interval = value;
            }
        }

        #endregion

        #endregion

        #region Protected methods

        #region RefreshTimer

        /// <summary>
        /// When the refresh timer expires, collects all visible nodes in the TreeList
        /// and updates their status
        /// </summary>
        protected void RefreshTimer_Tick(object sender, EventArgs e)
        {
            // Both early returns leave the timer running, so the next tick checks the global
            // switch and the window handle again.
            if (!Globals.ActivateTreelistRefresh) return;
            if (!IsHandleCreated)
                return;

            // Stopping before the update and restarting in finally means ticks cannot pile up
            // during a long refresh, and an exception from UpdateStatuses still restarts the
            // timer.
            _RefreshTimer.Stop();

            try
            {
                this.UpdateStatuses();
            }
            finally
            {
                _RefreshTimer.Start();
            }
        }

        /// <summary>
        /// Marshals the refresh onto the UI thread when needed. Invoke blocks until
        /// UpdateStatuses__thread has finished, so the tick's finally block restarts the timer only
        /// after the refresh is complete.
        /// </summary>
        private void UpdateStatuses()
        {
            if (InvokeRequired)
            {
                Invoke(new UpdateStatuses__delegate(UpdateStatuses__thread));
                return;
            }

            //do work here
            UpdateStatuses__thread();

        }

        protected delegate void UpdateStatuses__delegate();
        /// <summary>
        /// Runs one refresh pass and must be called on the UI thread. It picks the visible nodes
        /// for the current view, updates each visible column of each node from the repository, then
        /// marks upgrading components. Every return inside still passes through the finally block,
        /// which ends the unbound load.
        /// </summary>
        protected void UpdateStatuses__thread()
        {
            List<TreeListNode> visibleWinNodes = null;

            // Paired with EndUnboundLoad in the outer finally block, so the tree is released even
            // when the pass ends early or throws.
            treeList.BeginUnboundLoad();

            // Set only when the per-node-type switch writes a cell; it decides whether
            // Application.DoEvents runs before EndUnboundLoad.
            bool bRefreshed = false;

            try
            {
                if (_CurrentTreeListView == TreeListView.ComponentsView)
                {
                    // Components view: only the visible (expanded) component nodes are refreshed.
                    CollectVisibleTreeNodesOperation collectVisibleNodesOp = new CollectVisibleTreeNodesOperation();  //collects visible (not collapsed) treeview nodes
                    treeList.NodesIterator.DoOperation(collectVisibleNodesOp);
                    visibleWinNodes = collectVisibleNodesOp.VisibleNodes;
                }
                else if (_CurrentTreeListView == TreeListView.JobsView)
                {
                    // Jobs view: visible job nodes come first, and the visible component and
                    // server nodes are appended to the same list.
                    CollectVisibleTreeJobsOperation collectVisibleJobsOp = new CollectVisibleTreeJobsOperation();
                    treeList.NodesIterator.DoOperation(collectVisibleJobsOp);
                    visibleWinNodes = collectVisibleJobsOp.VisibleNodes;    //collects visible (un collapsed) nodes (jobs)

                    //Collect visible servers
                    CollectVisibleTreeNodesOperation collectVisibleServersOp = new CollectVisibleTreeNodesOperation();
                    treeList.NodesIterator.DoOperation(collectVisibleServersOp);
                    List<TreeListNode> visibleServers = collectVisibleServersOp.VisibleNodes;
                    visibleWinNodes.AddRange(visibleServers);
                }
                else
                {
                    // Any other view combines visible components and visible jobs into a new list,
                    // components first.
                    CollectVisibleTreeNodesOperation collectVisibleNodesOp = new CollectVisibleTreeNodesOperation();  //collects visible (not collapsed) treeview nodes
                    treeList.NodesIterator.DoOperation(collectVisibleNodesOp);
                    List<TreeListNode> visibleComponents = collectVisibleNodesOp.VisibleNodes;

                    //Collect Jobs
                    CollectVisibleTreeJobsOperation collectVisibleJobsOp = new CollectVisibleTreeJobsOperation();
                    treeList.NodesIterator.DoOperation(collectVisibleJobsOp);
                    List<TreeListNode> visibleJobs = collectVisibleJobsOp.VisibleNodes;    //collects visible (un collapsed) nodes (jobs)

                    visibleWinNodes = new List<TreeListNode>();
                    visibleWinNodes.AddRange(visibleComponents);
                    visibleWinNodes.AddRange(visibleJobs);


                }


                if (visibleWinNodes == null)
                    return;

                // These locals are shared by every node and column in the loop; in particular,
                // realValue keeps the last value written by a status helper.
                string status = string.Empty;
                object oComponent = null;
                double realValue = 0;
                SolsaVelRecord component = null;


                try
                {
                    // Each check below uses return rather than continue, so a node with a negative
                    // Id, a missing name or (in the components view) an unknown component ends the
                    // pass for all remaining nodes. It also skips the upgrade marking after the
                    // loop.
                    foreach (TreeListNode winNode in visibleWinNodes)
                    {
                        //if the tree no longer has nodes (data cleared) then return/exit
                        if (winNode.Id < 0)
                            return;

                        object oObject = winNode.GetValue((int)ColumnHeaders.ComponentPhysicalName); //gets the component physical name.
                        if (oObject == null)
                            return;

                        string componentPhysicalName = oObject as string;

                        if (string.IsNullOrEmpty(componentPhysicalName))
                            return;
                                        
                        // The root node's name is the server key for every repository lookup in
                        // this pass.
                        string serverPhysicalName = winNode.RootNode.GetValue((int)ColumnHeaders.ComponentPhysicalName) as string;

                        //if the component is null it has been removed; Do nothing.
                        if (_CurrentTreeListView == TreeListView.ComponentsView)
                        {
                            // Only the components view stops on an unknown component. The other
                            // two views go on with whatever the lookup returned, and then the type
                            // checks below match nothing for that node.
                            if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentPhysicalName, out component))
                                return;
                        }
                        else if (_CurrentTreeListView == TreeListView.JobsView)
                        {
                            FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentPhysicalName, out component);
                        }
                        else if (_CurrentTreeListView == TreeListView.SingleSiteNodes)
                        {
                            FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentPhysicalName, out component);
                        }

                        // Only filled for site records; the site branch uses it to decide whether
                        // any child component has an error.
                        Dictionary<string, RequestComponentInfo> localComponents = null;
                        if (component is SolsaVelSiteRecord)
                            localComponents = (component as SolsaVelSiteRecord).LocalComponents;
                                       
                        //Evaluate and update each cell's status
                        foreach (KeyValuePair<ColumnHeaders, ColumnBase> columnDefinition in _Columns)
                        {

                            // Hidden columns are skipped, and the physical-name column is never
                            // rewritten because every lookup depends on its value.
                            if (columnDefinition.Value.Visible && columnDefinition.Key != ColumnHeaders.ComponentPhysicalName)
                            {
                            
                                ColumnHeaders columnKey = columnDefinition.Key;

                                // The Components column text and the node's state icon come
                                // straight from the record, not from the column objects in
                                // _Columns.
                                if (columnDefinition.Key == ColumnHeaders.Components)
                                {
                                    if (component is SolsaVelNodeRecord)
                                    {
                                        (component as SolsaVelNodeRecord).TryGetStatus(NodeParameter.CurrentOperationStatus,out oComponent);

                                        if (oComponent != null)
                                        {
                                            UpdateTreeListColumnValue(winNode, columnKey, realValue, oComponent);
                                        }

                                        // An error sets the Error icon on the node and on every
                                        // ancestor. An ancestor goes back to Normal only when it
                                        // is itself evaluated here without an error.
                                        if ((component as SolsaVelNodeRecord).HasError)
                                        {
                                            //updating values of all parentnodes
                                            List<TreeListNode> parentNodes = GetParentNodes(winNode);
                                            SetNodeStateIcon(winNode, CellStatusStyle.Error);

                                            foreach (TreeListNode node in parentNodes)
                                            {
                                                SetNodeStateIcon(node, CellStatusStyle.Error);
                                            }
                                        }
                                        else
                                            SetNodeStateIcon(winNode, CellStatusStyle.Normal);

                                        
                                    }
                                    else if (component is SolsaVelSiteRecord)
                                    {
                                        (component as SolsaVelSiteRecord).TryGetStatus(SiteParameter.CurrentOperationStatus, out oComponent);
                                        if (oComponent != null)
                                        {
                                            UpdateTreeListColumnValue(winNode, columnKey, realValue, oComponent);
                                        }

                                        // A site counts as failing if any of its local component
                                        // names resolves in the repository to a record with
                                        // HasError. Names the repository doesn't know are ignored.
                                        // For example, with three local names where the second has
                                        // an error, the loop stops after the second and the site
                                        // gets the Error icon.
                                        bool bHasError = false;
                                        foreach (string node in localComponents.Keys)
                                        {
                                            SolsaVelRecord Nodecomponent;                                        
                                            if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, node, out Nodecomponent) && Nodecomponent.HasError)
                                            {
                                                bHasError = true;
                                                break;
                                            }
                                        }

                                        if (bHasError)
                                        {
                                            SetNodeStateIcon(winNode, CellStatusStyle.Error);

                                            //updating values in ParentNodes
                                            List<TreeListNode> parentNodes = GetParentNodes(winNode);
                                            foreach (TreeListNode node in parentNodes)
                                            {
                                                SetNodeStateIcon(node, CellStatusStyle.Error);
                                            }

                                        }
                                        else
                                            SetNodeStateIcon(winNode, CellStatusStyle.Normal);

                                    }
                                    else if (component is SolsaVelServerRecord)
                                    {
                                        // Server text, in order of priority: a RemoteServerName
                                        // status if present; otherwise the online text when the
                                        // status is Online; otherwise the remote-root text with
                                        // the URL for Offline, Loading or Unknown. Any other
                                        // status leaves the cell as it is.
                                        SolsaVelServerRecord server = (SolsaVelServerRecord)component;

                                        if ((component as SolsaVelServerRecord).TryGetStatus(ServerParameter.RemoteServerName, out oComponent))
                                        {
                                            // The logged-in user suffix is added only when
                                            // security is enabled and IsLoginRequired has the
                                            // value false; a null IsLoginRequired adds no suffix.
                                            if (server.IsSecurityEnabled && server.IsLoginRequired != null && !server.IsLoginRequired.Value)
                                            {
                                                string username = FENROBEXRepository.Instance.GetServerLoggedInUsername(server.PhysicalName);
                                                // When the repository has no logged-in username for
                                                // this server, "admin" is shown.
                                                if (string.IsNullOrEmpty(username))
                                                    username = "admin";
                                                // The translated template gets the username as its
                                                // first format argument, and the result is appended
                                                // in brackets.
                                                string usernameText = string.Format(LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTree_UserLoggedIn"), username);
                                                string text = oComponent + " [" + usernameText + "]";
                                                UpdateTreeListColumnValue(winNode, columnKey, realValue, text);
                                            }
                                            else
                                                UpdateTreeListColumnValue(winNode, columnKey, realValue, oComponent);
                                        }
                                        else if (component.Status == SolsaVelStatus.Online)
                                        {
                                            // This first value is replaced in both branches below;
                                            // it is never written to the cell as it stands.
                                            string text = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeServerOnLine") + " [" + server.ServerURL + "]";
                                            if (server.IsLastConnectionSuccessful)
                                            {
                                                text = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeServerOnLine");
                                                if (server.IsSecurityEnabled && server.IsLoginRequired != null && !server.IsLoginRequired.Value)
                                                {
                                                    string username = FENROBEXRepository.Instance.GetServerLoggedInUsername(server.PhysicalName);
                                                    if (string.IsNullOrEmpty(username))
                                                        username = "admin";
                                                    string usernameText = string.Format(LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTree_UserLoggedIn"), username);
                                                    UpdateTreeListColumnValue(winNode, columnKey, realValue, text + " [" + usernameText + "]");
                                                    // Continue moves on to the next column, so the URL
                                                    // is not appended when the user suffix is shown.
                                                    continue;
                                                }
                                                // With a successful last connection and no user
                                                // suffix, the cell reads the translated online text
                                                // followed by " [" + ServerURL + "]".
                                                text = text + " [" + server.ServerURL + "]";
                                                UpdateTreeListColumnValue(winNode, columnKey, realValue, text);
                                            }
                                            else
                                            {
                                                // An Online server whose last connection failed
                                                // shows the same remote-root text as an offline
                                                // server.
                                                text = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeRemoteRoot") + " [" + server.ServerURL + "]";
                                                UpdateTreeListColumnValue(winNode, columnKey, realValue, text);
                                            }
                                        }
                                        else if (component.Status == SolsaVelStatus.Offline || component.Status == SolsaVelStatus.Loading || component.Status == SolsaVelStatus.Unknown)
                                        {
                                            string text = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeRemoteRoot") + " [" + server.ServerURL + "]";
                                            UpdateTreeListColumnValue(winNode, columnKey, realValue, text);
                                        }

                                    }
                                }
                                else
                                {
                                    // Every other visible column is handled by node type; each
                                    // collected node is expected to carry a TreeNodeType in Tag.
                                    switch ((TreeObject.TreeNodeType)winNode.Tag)
                                    {
                                        case (TreeObject.TreeNodeType.FENROBEXServer):
                                            // On server rows, the IP column also decides the alert
                                            // select-image and the missing-database notice.
                                            if ((ColumnHeaders)columnDefinition.Key == ColumnHeaders.FileFetcher_DeviceIP)
                                            {
                                                //Cell Value and justifying out values
                                                oComponent = GetComponentStatusTextForCell(serverPhysicalName, componentPhysicalName, columnKey, out realValue, out status);

                                                SolsaVelManagerRecord managerComponent = FENROBEXRepository.Instance.GetManager(serverPhysicalName);

                                                // The alert needs all of these: the row is the root
                                                // server itself, its manager record exists and is
                                                // not loading, the server is neither running nor
                                                // loading, and the column helper returned the status
                                                // "DatabaseMissing".
                                                if (componentPhysicalName == serverPhysicalName && managerComponent != null && !managerComponent.IsManagerLoading && !managerComponent.IsServerRunning && !managerComponent.IsServerLoading && status == "DatabaseMissing")
                                                {
                                                    // The select-image list is attached only on demand,
                                                    // and the alert image is found by its key name in
                                                    // _SelectImageList.
                                                    if (treeList.SelectImageList == null)
                                                        treeList.SelectImageList = _SelectImageList;
                                                    winNode.SelectImageIndex = _SelectImageList.Images.IndexOfKey((SelectImage.Alert).ToString());
                                                    // Called on every refresh pass for as long as the
                                                    // condition holds.
                                                    NotifyServerDatabaseMissing();
                                                }
                                                else
                                                {
                                                    winNode.SelectImageIndex = -1;
                                                    // Detaching SelectImageList affects the whole tree,
                                                    // not just this row, whenever any server row fails
                                                    // the alert condition.
                                                    treeList.SelectImageList = null;
                                                }
                                            }
                                            else
                                                //Cell Value and justifying out values
                                                oComponent = GetComponentStatusTextForCell(serverPhysicalName, componentPhysicalName, columnKey, out realValue, out status);

                                            // For columns that GetComponentStatusTextForCell does
                                            // not handle it returns an empty string, so the cell
                                            // is cleared.
                                            UpdateTreeListColumnValue(winNode, columnKey, realValue, oComponent);


                                            bRefreshed = true;
                                            break;
                                        case (TreeObject.TreeNodeType.FENROBEXNode):
                                        case (TreeObject.TreeNodeType.FENROBEXSite):
                                            
                                            // Node and site rows refresh only these status
                                            // columns; any other visible column is left as it is
                                            // and the loop moves to the next column.
                                            if(((ColumnHeaders.Components == columnKey)||(ColumnHeaders.FileFetcher_DeviceIP == columnKey)||(ColumnHeaders.DataCoordinator_ServiceStatus == columnKey) 
                                                ||(ColumnHeaders.DAL_DatabaseStatus == columnKey)||(ColumnHeaders.FileFetcher_ServiceStatus == columnKey)))
                                            {
                                                //Cell Value and justifying out values
                                                oComponent = GetComponentStatusTextForCell(serverPhysicalName, componentPhysicalName, columnKey, out realValue, out status);

                                                UpdateTreeListColumnValue(winNode, columnKey, realValue, oComponent);

                                                bRefreshed = true;
                                            }
                                            else
                                                continue;
                                            break;
                                        case (TreeObject.TreeNodeType.Job):
                                            // Job rows update only the four job columns; continue
                                            // skips the rest without setting bRefreshed.
                                            if(!(ColumnHeaders.JobStatus == columnKey ||ColumnHeaders.LastOperation == columnKey ||
                                                 ColumnHeaders.NextOperation == columnKey || ColumnHeaders.LastResult == columnKey))
                                            {
                                                continue;
                                            }

                                            TreeListNode parent = winNode.ParentNode;
                                            string parentCode = (string)parent.GetValue((int)ColumnHeaders.ComponentPhysicalName);
                                            // The site code is the part of the parent's physical
                                            // name before the first ':'. For example, a parent
                                            // value "A:B" gives "A", and a value with no ':' is
                                            // used whole.
                                            string code = parentCode.Split(':')[0];
                                            SolsaVelRecord solsaVel = null;
                                            if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, code, out solsaVel))
                                            {
                                                SolsaVelSiteRecord siteRecord = solsaVel as SolsaVelSiteRecord;
                                                string jobKey = (string)winNode.GetValue((int)ColumnHeaders.ComponentPhysicalName);
                                                // The job key is the job row's own physical name; a
                                                // job no longer in the site's Jobs dictionary leaves
                                                // its cells unchanged.
                                                if (siteRecord.Jobs.ContainsKey(jobKey))
                                                {
                                                    //update jobrecord
                                                    JobRecord jobRecord = siteRecord.Jobs[jobKey];
                                                    // Refreshes the job record's statuses first so the
                                                    // column objects read its latest state.
                                                    jobRecord.RefreshJobStatuses();
                                                                                       
                                                    oComponent = GetJobStatusTextForCell(serverPhysicalName, jobRecord, columnKey, out realValue, out status);
                                                    UpdateTreeListColumnValue(winNode, columnKey, realValue, oComponent);

                                                    bRefreshed = true;
                                                }

                                            }
                                            break;
                                    }

                                }
                            }
                        }
                    }

                    //Code to refresh and Handle Remote
                    List<SolsaVelServerRecord> remoteServers = FENROBEXRepository.Instance.GetAllServers();                    
                    // After the node loop, each server with a component being upgraded or a
                    // non-empty upgrade queue marks those rows. Each server has its own try, so
                    // one failure is logged and the other servers are still processed.
                    remoteServers.ForEach(delegate(SolsaVelServerRecord Server)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(Server.ComponentBeingUpgraded) || Server.ComponentsUpgradeQueue.Count != 0)
                            {
                                // Rows are found by physical name, so the current and queued
                                // upgrade names must match the physical-name column.
                                TreeListNode Node = treeList.FindNodeByFieldValue((ColumnHeaders.ComponentPhysicalName).ToString(), Server.ComponentBeingUpgraded);
                                // Writes the column at index 2 directly instead of going through
                                // UpdateTreeListColumnValue.
                                if (Node != null)
                                    Node.SetValue(2, LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_Upgrading"));
                                List<string> Queue = Server.ComponentsUpgradeQueue;
                                for (int i = 0; i < Queue.Count; i++)
                                {
                                    TreeListNode UpgradeNode = treeList.FindNodeByFieldValue((ColumnHeaders.ComponentPhysicalName).ToString(), Queue[i]);
                                    // Positions are zero-based: with a queue of two names, the
                                    // first shows the translated position text followed by " 0"
                                    // and the second by " 1".
                                    if (UpgradeNode != null)
                                        UpgradeNode.SetValue(2, LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_UpgradePosition") + " " + i);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            Globals.Log.Report(FENROBEX.Logger.LogType.Error, "An error occurred while trying to update treelist with component status.", "system");
                        }
                    });                    
                }
                catch
                {
                    // Errors from the node loop are logged here; errors from collecting the
                    // visible nodes reach the outer catch, which swallows them without logging.
                    Globals.Log.Report(FENROBEX.Logger.LogType.Error, "An error occurred while trying to update treelist with component status.", "system");
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    // DoEvents runs only after at least one per-type cell was written, and before
                    // EndUnboundLoad. It has its own try so that EndUnboundLoad still runs if it
                    // throws.
                    if (bRefreshed)
                        Application.DoEvents();
                }
                catch { }
                try
                {
                    treeList.EndUnboundLoad();
                }
                catch { }
            }

        }

        /// <summary>
        /// Gets the display value for one of the four job columns from that column's
        /// GetStatusForCell, using the same flag pair as the component text helper (true, false).
        /// The tooltip helper uses the reverse pair. RealValue is always empty here because the
        /// column's return value is not kept, and any other column gives an empty string.
        /// </summary>
        private object GetJobStatusTextForCell(string serverPhysicalName,JobRecord jobRecord, ColumnHeaders Column, out double DisplayProgress, out string RealValue)
        {
            RealValue = string.Empty;
            DisplayProgress = 0;

            object oComponent = "###";
            string columnToolTip = string.Empty;
            CellStatusStyle status;
            // The four cases differ only in the dictionary key, so _Columns must contain each of
            // these job column keys.
            switch (Column)
            {
                case ColumnHeaders.JobStatus:
                    _Columns[ColumnHeaders.JobStatus].GetStatusForCell(serverPhysicalName, jobRecord, out oComponent, out DisplayProgress, out columnToolTip, out status, true, false);
                    break;
                case ColumnHeaders.LastOperation:
                    _Columns[ColumnHeaders.LastOperation].GetStatusForCell(serverPhysicalName, jobRecord, out oComponent, out DisplayProgress, out columnToolTip, out status, true, false);
                    break;
                case ColumnHeaders.NextOperation:
                    _Columns[ColumnHeaders.NextOperation].GetStatusForCell(serverPhysicalName, jobRecord, out oComponent, out DisplayProgress, out columnToolTip, out status, true, false);
                    break;
                case ColumnHeaders.LastResult:
                    _Columns[ColumnHeaders.LastResult].GetStatusForCell(serverPhysicalName, jobRecord, out oComponent, out DisplayProgress, out columnToolTip, out status, true, false);
                    break;
                default:
                    oComponent = string.Empty;
                    break;
            }
            return oComponent;
        }

        /// <summary>
        /// Gets the display value and progress for the IP and service/database status columns.
        /// RealValue is the string that GetStatusForCell returns; the server-row code compares it
        /// with "DatabaseMissing". Any other column, including Components, gives an empty string.
        /// </summary>
        private object GetComponentStatusTextForCell(string serverPhysicalName, string ComponentPhysicalName, ColumnHeaders Column, out double progressVal, out string RealValue)
        {

            RealValue = string.Empty;
            progressVal = 0;
            object oComponent = "###";            
            string columnToolTip = string.Empty;            
            CellStatusStyle status;

            switch (Column)
            {
                case ColumnHeaders.FileFetcher_DeviceIP:
                    RealValue = _Columns[ColumnHeaders.FileFetcher_DeviceIP].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out oComponent, out progressVal, out columnToolTip, out status, true, false);                    
                    break;

                case ColumnHeaders.FileFetcher_ServiceStatus:
                    RealValue = _Columns[ColumnHeaders.FileFetcher_ServiceStatus].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out oComponent, out progressVal, out columnToolTip, out status, true, false);
                    break;                

                case ColumnHeaders.DataCoordinator_ServiceStatus:
                    RealValue = _Columns[ColumnHeaders.DataCoordinator_ServiceStatus].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out oComponent, out progressVal, out columnToolTip, out status, true, false);                    
                    break;

                case ColumnHeaders.DAL_DatabaseStatus:
                    RealValue = _Columns[ColumnHeaders.DAL_DatabaseStatus].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out oComponent, out progressVal, out columnToolTip, out status, true, false);
                    break;

                default:
                    oComponent = string.Empty;
                    break;

            }
            return oComponent;
        }       

        /// <summary>
        /// Builds the tooltip for a component cell. Title is always empty, and an unknown component
        /// gives an empty tooltip. Obsolete and Newer components get a fixed translated tooltip
        /// whatever the column. Otherwise the column's GetStatusForCell is called with the flags
        /// false, true, and only its tooltip output is returned; columns outside the five listed
        /// give an empty tooltip.
        /// </summary>
        private string GetToolTipTextForCell(string serverPhysicalName, string ComponentPhysicalName, ColumnHeaders Column, out string Title)
        {
            Title = string.Empty;

            object value = null;
            string columnToolTip = string.Empty;
            double DisplayProgressValue = 0;

            CellStatusStyle status;

            SolsaVelRecord component = null;
            if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, ComponentPhysicalName, out component))
                return columnToolTip;

            // These two status checks run before the column switch, so the upgrade-related
            // messages take priority over the column's own tooltip.
            if (component.Status == SolsaVelStatus.Obsolete)
            {
                columnToolTip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ComponentNeedsUpgrade");
                return columnToolTip;
            }
            else if (component.Status == SolsaVelStatus.Newer)
            {
                columnToolTip = LanguagePack.Instance.Translate("MAIN_Components_ToolTip_ComponentIsNewer");
                return columnToolTip;
            }

            // Unlike the cell-text helper, this switch also covers the Components column.
            switch (Column)
            {
                case ColumnHeaders.Components:
                    _Columns[ColumnHeaders.Components].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out value, out DisplayProgressValue, out columnToolTip, out status, false, true);
                    break;

                case ColumnHeaders.FileFetcher_DeviceIP:
                    _Columns[ColumnHeaders.FileFetcher_DeviceIP].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out value, out DisplayProgressValue, out columnToolTip, out status, false, true);                    
                    break;

                case ColumnHeaders.FileFetcher_ServiceStatus:
                    _Columns[ColumnHeaders.FileFetcher_ServiceStatus].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out value, out DisplayProgressValue, out columnToolTip, out status, false, true);
                    break;

                case ColumnHeaders.DataCoordinator_ServiceStatus:
                    _Columns[ColumnHeaders.DataCoordinator_ServiceStatus].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out value, out DisplayProgressValue, out columnToolTip, out status, false, true);                    
                    break;

                case ColumnHeaders.DAL_DatabaseStatus:
                    _Columns[ColumnHeaders.DAL_DatabaseStatus].GetStatusForCell(serverPhysicalName, ComponentPhysicalName, out value, out DisplayProgressValue, out columnToolTip, out status, false, true);
                    break;
            }

            return columnToolTip;
        }

        #endregion

        #endregion
    }
}
