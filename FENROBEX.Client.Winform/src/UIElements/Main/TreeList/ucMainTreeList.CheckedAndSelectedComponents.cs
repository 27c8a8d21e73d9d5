/*
 * Manages the checked, selected and focused nodes of the main component tree, keeps the tree in
 * step with repository events, builds the right-click menu and decides whether a node may be
 * dragged. Most lookups find a node by its physical name, and the checked and visible node sets
 * are gathered by running node-iterator operations over the tree. Each node holds its display name
 * at value index 0 and its physical name at index 1. Methods that touch controls check
 * InvokeRequired and use a blocking Invoke to run on the UI thread. Full and single-item refreshes
 * share the _IsRefreshInProgress flag and the _RefreshSync lock, and save the selection and
 * visible components before the tree is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Security.Permissions;
using System.Security.Principal;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes.Operations;

using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Manager;
using FENROBEX.Server.Common.Network.SolsaVel;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Server.Common.Proxy;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public partial class ucMainTreeList : UserControl
    {
        #region Public Methods      
        /// <summary>
        /// Builds the job tooltip for the cell.
        /// </summary>
        /// <param name="serverPhysicalName">The server physical name.</param>
        /// <param name="jobRecord">The job record.</param>
        /// <param name="Column">The column.</param>
        /// <returns></returns>
        private string GetJobToolTipTextForCell(string serverPhysicalName, JobRecord jobRecord, ColumnHeaders Column, out string Title)
        {
            // Title is set to empty here and never filled, so callers always get an empty title.
            Title = string.Empty;
            object value = null;
            string ToolTip = string.Empty;
            double Progress = 0;
            CellStatusStyle Style;
            ColumnHeaders Col = Column;
            // Only the Components column produces a tooltip. Any other column returns the empty
            // string, because the status call below is the only thing that fills ToolTip.
            switch (Col)
            {
                case ColumnHeaders.Components:
                    // Value, Progress and Style come back as out parameters but are discarded.
                    // Only the tooltip text is used.
                    this._Columns[ColumnHeaders.Components].GetStatusForCell(serverPhysicalName, jobRecord, out value, out Progress, out ToolTip, out Style, false,true);
                    break;
            }
            return ToolTip;
        }

        /// <summary>
        /// Update a tree list column value.
        /// </summary>
        /// <param name="Node">The tree list node to update.</param>
        /// <param name="Col">The tree list column to update.</param>
        /// <param name="Progress">The progress of the job.</param>
        /// <param name="ObjectVal">The object value.</param>
        private void UpdateTreeListColumnValue(TreeListNode Node, ColumnHeaders Col, double Progress, object ObjectVal)
        {
            // Invoke is synchronous, so a background caller blocks until the column value has been
            // written on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateTreeListColumnValue__delegate(this.UpdateTreeListColumnValue__thread), new object[] { Node, Col, Progress, ObjectVal });
            }
            else
            {
                UpdateTreeListColumnValue__thread(Node, Col, Progress, ObjectVal);
            }
        }

        /// <summary>
        /// Update a tree list column value in a thread.
        /// </summary>
        /// <param name="Node">The tree list node to update.</param>
        /// <param name="Col">The tree list column to update.</param>
        /// <param name="Progress">The progress of the job.</param>
        /// <param name="ObjectVal">The object value.</param>
        private void UpdateTreeListColumnValue__thread(TreeListNode Node, ColumnHeaders Col, double Progress, object ObjectVal)
        {
            // _Columns is keyed by ColumnHeaders. A header with no entry in it throws
            // KeyNotFoundException.
            _Columns[Col].UpdateColumnValue(Node, Progress, ObjectVal);
        }

        /// <summary>
        /// Sorts the tree.
        /// </summary>
        /// <param name="ColumnName">Name of the column.</param>
        /// <param name="sort">The sort.</param>
        private void TreeSort(ColumnHeaders ColumnName, SortOrder sort)
        {
            // Clears the sort on every other visible column that is sorted, so that at most one
            // column stays sorted afterwards.
            foreach (TreeListColumn column in this.treeList.Columns)
            {
                if (column.Name != ColumnName.ToString())
                {
                    if (column.Name != ColumnName.ToString() && column.SortOrder != SortOrder.None && column.Visible)
                    {
                        this.treeList.Columns[column.Name].SortOrder = SortOrder.None;
                    }
                    // This reset runs once for each non-matching column. It is then overwritten by
                    // the switch below for all three SortOrder values.
                    this._TreeListSort = SortOrder.None;
                }
            }


            // Columns are looked up by the enum member's name, so each tree-list column's Name
            // must match its ColumnHeaders name. For example, ColumnHeaders.Components must map to
            // a column named "Components".
            switch (sort)
            {
                case SortOrder.Ascending:
                    this.treeList.Columns[ColumnName.ToString()].SortOrder = SortOrder.Ascending;
                    this._TreeListSort = SortOrder.Ascending;
                    break;
                case SortOrder.Descending:
                    this.treeList.Columns[ColumnName.ToString()].SortOrder = SortOrder.Descending;
                    this._TreeListSort = SortOrder.Descending;
                    break;
                case SortOrder.None:
                    this.treeList.Columns[ColumnName.ToString()].SortOrder = SortOrder.None;
                    this._TreeListSort = SortOrder.None;
                    break;
            }
            // The column is remembered even when the requested order is None.
            this._SortedColumn = ColumnName;
        }
        #endregion




        #region Support Methods

        /// <summary>
        /// Clears the focused components.
        /// </summary>
        public void ClearFocusedComponents()
        {
            // Only focus is removed. The selection is cleared separately by
            // ClearSelectedComponents.
            treeList.FocusedNode = null;
        }

        /// <summary>
        /// Clears the selected components.
        /// </summary>
        public void ClearSelectedComponents()
        {
            treeList.Selection.Clear();
        }

        /// <summary>
        /// Go throw all visible nodes and copy their status to checked dictionary.
        /// </summary>
        /// <returns>Dictionary of all checked nodes</returns>
        public Dictionary<string, string> GetCheckedComponents()
        {
            // Keys are physical names and values are display names. When the same physical name is
            // checked under two servers, the first server in repository order wins.
            Dictionary<string, string> Nodes = new Dictionary<string, string>();

            List<SolsaVelServerRecord> Servers = FENROBEXRepository.Instance.GetAllServers();
            foreach (SolsaVelServerRecord server in Servers)
            {
                // Each server's subtree is searched separately, starting from the node found by
                // the server's physical name.
                TreeListNode ServerNode = FindNodeByPhysicalName(server.PhysicalName);
                GetCheckedTreeNodesOperation op = new GetCheckedTreeNodesOperation(ServerNode);
                treeList.NodesIterator.DoOperation(op);
                foreach (TreeListNode node in op.CheckedNodes)
                {
                    // The direct cast throws InvalidCastException if either value is not a string.
                    string physicalName = (string)node.GetValue(1);
                    string Name = (string)node.GetValue(0);
                    if (!Nodes.ContainsKey(physicalName))
                    {
                        Nodes.Add(physicalName, Name);
                    }
                }
            }
            return Nodes;
        }

        /// <summary>
        /// Unlike GetCheckedComponents, this uses Add with no ContainsKey test, so a physical name
        /// that appears twice among the checked nodes throws ArgumentException.
        /// </summary>
        public Dictionary<string, string> GetCheckedComponentsOfServer(TreeListNode serverNode)
        {
            Dictionary<string, string> Nodes = new Dictionary<string, string>();

            GetCheckedTreeNodesOperation op = new GetCheckedTreeNodesOperation(serverNode);
            treeList.NodesIterator.DoOperation(op);
            foreach (TreeListNode node in op.CheckedNodes)
            {
                string physicalName = (string)node.GetValue(1);
                string Name = (string)node.GetValue(0);
                Nodes.Add(physicalName, Name);
            }
            return Nodes;
        }

        /// <summary>
        /// Same as the node overload, but it first finds the server node by its physical name.
        /// </summary>
        public Dictionary<string, string> GetCheckedComponentsOfServer(string serverPhysicalName)
        {
            Dictionary<string, string> Nodes = new Dictionary<string, string>();
            TreeListNode ServerNode = FindNodeByPhysicalName(serverPhysicalName);
            GetCheckedTreeNodesOperation op = new GetCheckedTreeNodesOperation(ServerNode);
            treeList.NodesIterator.DoOperation(op);
            foreach (TreeListNode node in op.CheckedNodes)
            {
                string physicalName = (string)node.GetValue(1);
                string Name = (string)node.GetValue(0);
                Nodes.Add(physicalName, Name);
            }
            return Nodes;
        }

        /// <summary>
        /// Only the first root node's subtree is scanned, so an empty tree throws on Nodes[0]. The
        /// server used for the lookups comes from the RootComponent field, not from the parameter.
        /// RootComponentName is used only to trim the path.
        /// </summary>
        public Dictionary<string, string> GetCheckedComponentsFullName(string RootComponentName)
        {
            Dictionary<string, string> Nodes = new Dictionary<string, string>();
            GetCheckedTreeNodesOperation op = new GetCheckedTreeNodesOperation(treeList.Nodes[0]);
            treeList.NodesIterator.DoOperation(op);
            foreach (TreeListNode node in op.CheckedNodes)
            {
                string physicalName = (string)node.GetValue(1);
                string serverPhysicalName = string.Empty;

                // A server record is its own server. Any other root record gives its
                // RelatedServer's physical name. The result is the same for every checked node.
                if (RootComponent is SolsaVelServerRecord)
                {
                    serverPhysicalName = RootComponent.PhysicalName;
                }
                else
                {
                    serverPhysicalName = RootComponent.RelatedServer.PhysicalName;
                }

                // An empty server physical name skips every node, which yields an empty
                // dictionary.
                if(!string.IsNullOrEmpty(serverPhysicalName))
                {
                    SolsaVelRecord comp;
                    // A node whose component is not in the repository is left out of the result.
                    if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName,
                                                physicalName, out comp))
                    {
                        string fullName = comp.FullAccessPath;
                        // The path is cut so that it starts at the root name. For example, a full
                        // path "S\Site\Node" with root "Site" gives "Site\Node". If the root name
                        // is absent, the full path is kept as it is.
                        int index = fullName.IndexOf(RootComponentName);
                        if (index >= 0)
                        {
                            fullName = fullName.Remove(0, index);
                        }
                        // Add throws ArgumentException on a duplicate physical name.
                        Nodes.Add(physicalName, fullName);
                    }
                }
            }
            return Nodes;
        }

        public void SetCheckedComponent(string PhysicalName, bool check)
        {
            // An empty name or a name with no matching node leaves both the tree and _CheckedNodes
            // unchanged.
            if (string.IsNullOrEmpty(PhysicalName))
            {
                return;
            }
            TreeListNode node = FindNodeByPhysicalName(PhysicalName);
            if (node == null)
            {
                return;
            }
            node.Checked = check;

            // The name is recorded whether check is true or false. Nothing in this method removes
            // names from _CheckedNodes.
            if (_CheckedNodes.Contains(PhysicalName) == false)
            {
                _CheckedNodes.Add(PhysicalName);
            }
        }

        public void SetCheckedComponents(List<string> physicalNames, bool check)
        {
            // A null list throws at Count. Names with no matching node are skipped without notice.
            if (physicalNames.Count == 0)
            {
                return;
            }

            foreach (string physicalName in physicalNames)
            {
                TreeListNode node = FindNodeByPhysicalName(physicalName);
                if (node != null)
                {
                    node.Checked = check;

                    if (_CheckedNodes.Contains(physicalName) == false)
                    {
                        _CheckedNodes.Add(physicalName);
                    }
                }
            }
        }

        public void SetAllComponentsChecked()
        {
            // Every visible node is checked. Its physical name is added with no Contains test,
            // unlike SetCheckedComponent and SetCheckedComponents.
            CollectVisibleTreeNodesOperation op = new CollectVisibleTreeNodesOperation();
            treeList.NodesIterator.DoOperation(op);
            foreach (TreeListNode child in op.VisibleNodes)
            {
                child.Checked = true;
                _CheckedNodes.Add(GetNodePhysicalName(child));
            }
        }

        public void SetAllComponentsCheckedFromSelectedRoot(string PhysicalName, bool check)
        {
            // If the physical name does not resolve to a node, nothing is checked.
            TreeListNode node = FindNodeByPhysicalName(PhysicalName);
            if (node == null)
            {
                return;
            }

            // The root and every child gathered by CollectChildNodesOperation are set to checked.
            // Only the children's names go into _CheckedNodes; the root's name is not added.
            node.Checked = true;
            CollectChildNodesOperation op = new CollectChildNodesOperation(node);
            treeList.NodesIterator.DoOperation(op);
            foreach (TreeListNode child in op.ChildNodes)
            {
                child.Checked = true;
                string childPhysicalName = GetNodePhysicalName(child);
                _CheckedNodes.Add(childPhysicalName);
            }
        }

        /// <summary>
        /// Go throw all visible nodes.
        /// </summary>
        /// <returns>List of all visible nodes</returns>
        public List<TreeListNode> GetAllVisibleNodes()
        {
            // The operation's own list is returned directly, not a copy.
            CollectVisibleTreeNodesOperation op = new CollectVisibleTreeNodesOperation();
            treeList.NodesIterator.DoOperation(op);
            return op.VisibleNodes;
        }

        /// <summary>
        /// Gets the last selected component record.
        /// </summary>
        /// <returns>The last selected component record</returns>
        public List<Object> GetSelectedComponents()
        {
            // The tree-list nodes themselves are collected as objects.
            // SetSelectedComponents__thread later reads their physical names back from them.
            List<Object> LastSelectedComponent = new List<object>();
            // Any exception while enumerating the selection is swallowed, and the nodes gathered
            // up to that point are returned.
            try
            {
                foreach (TreeListNode o in treeList.Selection)
                {
                    LastSelectedComponent.Add(o);
                }
            }
            catch
            {

            }
            return LastSelectedComponent;
        }

        /// <summary>
        /// Sets the selected component.
        /// </summary>
        /// <param name="SelectedComponent">Last selected component.</param>
        public TreeListNode SetSelectedComponent(Object SelectedComponent)
        {
            // The search is built from the first column and the given value. A match replaces the
            // whole selection with that one node, and a miss leaves the selection as it was.
            // Either way the found node or null is returned.
            TreeListOperationFindNodeByPhysicalName _op = new TreeListOperationFindNodeByPhysicalName(treeList.Columns[0], SelectedComponent);
            treeList.NodesIterator.DoOperation(_op);
            if (_op.Node != null)
            {
                treeList.Selection.Clear();
                treeList.Selection.Add(_op.Node);
            }
            return _op.Node;
        }

        /// <summary>
        /// Unselect Component Node
        /// </summary>
        /// <param name="SelectedComponent"></param>
        public void UnselectComponent(Object SelectedComponent)
        {
            // A value with no matching node is ignored.
            TreeListOperationFindNodeByPhysicalName _op = new TreeListOperationFindNodeByPhysicalName(treeList.Columns[0], SelectedComponent);
            treeList.NodesIterator.DoOperation(_op);
            if (_op.Node != null)
            {
                this.UnselectedNode(_op.Node);
            }
        }

        /// <summary>
        /// Sets the selected components.
        /// </summary>
        /// <param name="LastSelectedComponent">The last selected component.</param>
        public void SetSelectedComponents(List<Object> LastSelectedComponents)
        {
            // Marshals to the UI thread. Invoke blocks the caller until every component has been
            // processed.
            if (this.InvokeRequired)
            {
                this.Invoke(new SetSelectedComponents__delegate(this.SetSelectedComponents__thread), new object[] { LastSelectedComponents });
            }
            else
            {
                SetSelectedComponents__thread(LastSelectedComponents);
            }
        }


        /// <summary>
        /// Sets the selected components.
        /// </summary>
        /// <param name="LastSelectedComponents">The last selected component.</param>
        public void SetSelectedComponents__thread(List<Object> LastSelectedComponents)
        {
            // Items that are not TreeListNode are ignored. Each node's physical name at index 1 is
            // used as the search key. Because SetSelectedComponent clears the selection before
            // adding, only the last found node stays selected once the loop ends.
            foreach (object o in LastSelectedComponents)
            {
                if (o is TreeListNode)
                {
                    object TreeListNodePhysicalName = ((TreeListNode)o).GetValue(1);
                    SetSelectedComponent(TreeListNodePhysicalName);
                }
            }
        }


        /// <summary>
        /// Gets the last focused component record.
        /// </summary>
        /// <returns>The last focused component record</returns>
        public TreeListNode GetFocusedComponent()
        {
            // Returns null when no node has focus.
            return treeList.FocusedNode;
        }

        /// <summary>
        /// Sets the focused component.
        /// </summary>
        /// <param name="FocusedComponent">The last focused component.</param>
        public TreeListNode SetFocusedComponent(Object SelectedComponent)
        {
            TreeListNode Node;
            if (this.InvokeRequired)
            {
                // Invoke returns the delegate's return value, which is cast back to the found node
                // or null.
                Node = (TreeListNode)this.Invoke(new SetFocusedComponent__delegate(this.SetFocusedComponent__thread), new object[] { SelectedComponent });
            }
            else
            {
                Node = SetFocusedComponent__thread(SelectedComponent);
            }
            return Node;
        }

        /// <summary>
        /// Sets the focused component.
        /// </summary>
        /// <param name="LastSelectedComponents">The last focused component.</param>
        private TreeListNode SetFocusedComponent__thread(object SelectedComponent)
        {
            // If no node is found, focus is left unchanged and null is returned.
            TreeListOperationFindNodeByPhysicalName _op = new TreeListOperationFindNodeByPhysicalName(treeList.Columns[0], SelectedComponent);
            treeList.NodesIterator.DoOperation(_op);
            if (_op.Node != null)
            {
                // The node is focused by setting FocusedNode and also by calling SetFocusedNode.
                treeList.FocusedNode = _op.Node;
                treeList.SetFocusedNode(_op.Node);
            }

            return _op.Node;
        }

        /// <summary>
        /// Refresh the components and save their select state
        /// </summary>
        /// <param name="LastSelectedComponent"></param>
        public void SaveSelectAndRefresh()
        {

            // A refresh that is already running makes this call return at once. A caller that
            // passes this check before the flag is set waits on the lock and then runs its own
            // full refresh.
            if (_IsRefreshInProgress)
            {
                return;
            }

            try
            {
                lock (_RefreshSync)
                {
                    _IsRefreshInProgress = true;

                    // Selection and visible components are saved before the rebuild so that
                    // SetSelectedNodes can restore the selection onto the rebuilt nodes.
                    SaveSelectedNodes();
                    SaveTreeListVisibleComponents();
                    RefreshTreeList();
                    SetSelectedNodes();
                }
            }
            finally
            {
                // The finally block resets the flag even if a step throws, so a failed refresh
                // does not block later ones.
                _IsRefreshInProgress = false;
            }
        }

        /// <summary>
        /// Refreshes the node.
        /// </summary>
        /// <param name="physicalName">Name of the physical.</param>
        /// <param name="isDeleted">if set to <c>true</c> [is deleted].</param>
        public void SaveSelectAndRefresh(string physicalName, bool isDeleted)
        {

            // Shares the flag and lock with the full refresh, so a full refresh and an item
            // refresh never run at the same time.
            if (_IsRefreshInProgress)
            {
                return;
            }

            try
            {
                lock (_RefreshSync)
                {
                    _IsRefreshInProgress = true;

                    SaveSelectedNodes();
                    SaveTreeListVisibleComponents();
                    // Only the one item is refreshed. Unlike the full refresh, no SetSelectedNodes
                    // call follows.
                    RefreshItem(physicalName, isDeleted);
                }
            }
            finally
            {
                _IsRefreshInProgress = false;
            }
        }

        /// <summary>
        /// 选择并保存
        /// </summary>
        public void SaveAndSelect()
        {
            // Only the two save steps run here; nothing is refreshed or reselected.
            SaveSelectedNodes();
            SaveTreeListVisibleComponents();
        }

        /// <summary>
        /// Saves the tree list.
        /// </summary>
        public void SaveTreeList()
        {
            // Saves the selection together with the tree's saved status rather than its visible
            // components.
            SaveSelectedNodes();
            SaveTreeListStatus();
        }

        /// <summary>
        /// Builds the context menu.
        /// </summary>
        /// <param name="RecordType">Type of the record.</param>
        /// <param name="Components">The components.</param>
        private void BuildContextMenu(List<Object> components, Point Point)
        {
            // The menu is cleared first, so every path below that returns early leaves an empty
            // menu.
            this.cmStripTreeView.Items.Clear();
            TreeListHitInfo HitInfo = this.treeList.CalcHitInfo(Point);
            TreeListNode Node = HitInfo.Node;
            ColumnHeaders Column = ColumnHeaders.Components;
            // The column stays Components unless the point hits both a column and a node.
            // Enum.Parse then throws if the column's name is not a ColumnHeaders member.
            if (HitInfo.Column != null && HitInfo.Node != null)
            {
                Column = (ColumnHeaders)System.Enum.Parse(typeof(ColumnHeaders), HitInfo.Column.Name);
            }
            bool isMultiple = false;
            bool isSameRoot = true;
            bool hasChildren = false;
            string ComponentStatusText = string.Empty;
            double progress = 0;
            // Checks if multiple components were selected
            if (components.Count > 1)
            {
                // Check if multiple nodes are selected
                if (IsRecordListHomogenous(components, typeof(SolsaVelNodeRecord), TreeObject.TreeNodeType.FENROBEXNode))
                {
                    isMultiple = true;
                }
                else
                    if (IsRecordListHomogenous(components, typeof(SolsaVelSiteRecord), TreeObject.TreeNodeType.FENROBEXSite))
                    {
                        isMultiple = true;
                        foreach (object obj in components)
                        {
                            TreeListNode Node1 = obj as TreeListNode;
                            object ComponentPhysicalName = this._Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(Node1);
                            // Among sites, ComponentHasChildren is called only until one site
                            // reports children.
                            if (ComponentPhysicalName is string && !hasChildren)
                            {
                                hasChildren = ComponentHasChildren((string)ComponentPhysicalName);
                            }
                        }
                    }
                    else
                        if (IsRecordListHomogenous(components, typeof(TreeListNode), (TreeObject.TreeNodeType)((TreeListNode)(components[0])).Tag))
                        {
                            isMultiple = true;
                        }
                // isSameRoot becomes false when the selected nodes do not all have the same root.
                if (!DoAllNodesHaveTheSameRoot(components))
                {
                    isSameRoot = false;
                }
            }
            else
            {
                // Checks if node has children
                if (Node != null)
                {
                    // With zero or one component, a hit node is tested for children and isMultiple
                    // is set to true even though only one node is involved.
                    object ComponentPhysicalName = this._Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(Node);
                    if (ComponentPhysicalName is string)
                    {
                        hasChildren = ComponentHasChildren((string)ComponentPhysicalName);
                    }
                    isMultiple = true;
                }
            }

            if (components.Count == 0)
            {
                // An empty component list still gets a menu, built with no root name, no status
                // and no upgrade flag.
                this._Columns[Column].CreateContextMenu(this.cmStripTreeView, this._CurrentTreeListView, string.Empty, components, isMultiple, isSameRoot, hasChildren, string.Empty, null, false, _IsParentLockOpen);
            }
            else
            {
                // The first component is cast to TreeListNode, which throws InvalidCastException
                // for anything else. A node with no physical-name data gets no menu.
                TreeListNode treeListNode = (TreeListNode)components[0];
                if (this._Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(treeListNode) == null)
                {
                    return;
                }
                // The root node's physical name is used as the server physical name for the
                // repository lookup.
                string RootName = (string)treeListNode.RootNode.GetValue(1);
                int ProcessId = 0;
                Object ComponentStatus = null;
                // When the click missed every node, the first selected node supplies the tag that
                // picks the branch below.
                if (Node == null)
                {
                    Node = treeListNode;
                }
                if (this._Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(treeListNode) is string && isMultiple)
                {
                    SolsaVelRecord Component = null;
                    // Only node, site and server tags read the repository record. Its status, its
                    // upgrade flag and the job tooltip produced with the status text are passed to
                    // the menu builder. If the record is missing, no menu is built.
                    if ((TreeObject.TreeNodeType)Node.Tag == TreeObject.TreeNodeType.FENROBEXNode ||
                        (TreeObject.TreeNodeType)Node.Tag == TreeObject.TreeNodeType.FENROBEXSite ||
                        (TreeObject.TreeNodeType)Node.Tag == TreeObject.TreeNodeType.FENROBEXServer)
                    {

                        if (!FENROBEXRepository.Instance.TryGetComponent(RootName,
                            (string)this._Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(treeListNode), out Component))
                        {
                            return;
                        }
                        ComponentStatus = Component.Status.ToString();
                        string jobToolTip = string.Empty;
                        ComponentStatusText = (string)GetComponentStatusTextForCell(RootName,
                            (string)this._Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(treeListNode), Column, out progress, out jobToolTip);
                        this._Columns[Column].CreateContextMenu(this.cmStripTreeView, this._CurrentTreeListView, RootName, components, isMultiple, isSameRoot, hasChildren, jobToolTip, ComponentStatus, Component.IsUpgradeRequired, _IsParentLockOpen);

                    }
                    else
                    {
                        this._Columns[Column].CreateContextMenu(this.cmStripTreeView, this._CurrentTreeListView, RootName, components, isMultiple, isSameRoot, hasChildren, ComponentStatusText, ComponentStatus, false, _IsParentLockOpen);
                    }
                }
                else if (int.TryParse(this._Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(treeListNode).ToString(), out ProcessId))
                {

                    this._Columns[Column].CreateContextMenu(this.cmStripTreeView, this._CurrentTreeListView, RootName, components, isMultiple, isSameRoot, hasChildren, ComponentStatusText, ComponentStatus, false, _IsParentLockOpen);
                }
            }
        }

        /// <summary>
        /// Shows the error loading components.
        /// </summary>
        private void ShowErrorLoadingComponents()
        {
            // Layout is suspended while the label and tree change, and the finally block resumes
            // it even if a step throws.
            this.SuspendLayout();
            try
            {
                this.lblComponentListMessage.Text = LanguagePack.Instance.Translate("MAIN_ErrorLoadingComponents");
                this.lblComponentListMessage.Appearance.ForeColor = Color.DarkRed;
                this.lblComponentListMessage.BringToFront();
                this.lblComponentListMessage.Show();
                this.treeList.Visible = false;
                // Listeners are told the selection changed, with null in place of a component
                // list, because the tree is hidden.
                NotifyComponentSelectionChanged(null);
                // Marks the load as failed and as no longer loading, so the loading state does not
                // stay set after an error.
                IsErrorLoadingTree = true;
                this._IsTreeListLoading = false;
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Shows the no components message.
        /// </summary>
        private void ShowNoComponentsMessage()
        {
            this.SuspendLayout();
            try
            {
                // Unlike the error message, this leaves the tree visible and only docks the grey
                // label over it.
                this.lblComponentListMessage.Text = LanguagePack.Instance.Translate("MAIN_NoComponentsExist");
                this.lblComponentListMessage.Appearance.ForeColor = Color.DarkGray;
                this.lblComponentListMessage.Dock = DockStyle.Fill;
                this.lblComponentListMessage.BringToFront();
                this.lblComponentListMessage.Show();
            }
            finally
            {
                this.ResumeLayout();
            }
        }
        #endregion

        #region Repository Methods
        private void Instance_eSslPolicyErrors(Uri serverUri, System.Net.Security.SslPolicyErrors policyErrors)
        {
            // Passes the repository's SSL policy error straight on to this control's own
            // notification.
            NotifySslPolicyErrors(serverUri, policyErrors);
        }

        private void Instance_eSecurityEnabledWithoutSSL(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            // Passes the server name and binding straight on to this control's own notification.
            NotifySecurityEnabledWithoutSSL(serverPhysicalName, binding);
        }

        private void Instance_eServerLoaded(object sender, RepositoryItemEventArgs e)
        {
            // The server-loaded event is received but causes no action.
            return;
        }


         void Instance_eRepositoryChanged()
        {
            // Any repository-wide change triggers a full save, refresh and reselect.
            SaveSelectAndRefresh();
        }

         private void Instance_eNoMoreUpgradedComponents(string serverPhysicalName)
         {
             // The server's physical name is passed as both the server and the component, which
             // queues the server record itself for refresh.
             FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(serverPhysicalName, serverPhysicalName, SolsaVelInfo.ComponentType.FENROBEXServer);
         }

        void Instance_eItemRepositoryChanged(object sender, RepositoryItemEventArgs e)
        {
            // The event's ItemID is used as the physical name of the node to refresh or delete.
            SaveSelectAndRefresh(e.ItemID, e.IsDeleted);
        }

        void Instance_eLoginRequired(string serverPhysicalName)
        {
            // Visible components are saved before the tree is cleared, because clearing would lose
            // them. The repository then reloads everything for that server.
            SaveTreeListVisibleComponents();
            ClearComponents();
            FENROBEXRepository.Instance.ServerAllRefresh(serverPhysicalName);
        }

        void Instance_eRepositoriesEmpty()
        {
            // Empty repositories count as a finished load, so listeners waiting for the tree are
            // released.
            NotifyTreeLoadFinished();
        }

        void Instance_eProblemSavingConfiguration(string filePath)
        {
            

            // The translated text is split on '$'. Segment 1 is formatted with the file path and
            // every segment goes on its own line. For example, "A$B {0}$C" with path "x" gives the
            // lines "A", "B x" and "C".
            string[] Messages = LanguagePack.Instance.Translate("General_ConfigurationError").Split('$');
            StringBuilder msg = new StringBuilder();
            for (int i = 0; i < Messages.Length; i++)
            {
                if (i == 1)
                {
                    string str = string.Format(Messages[i], filePath);
                    msg.AppendLine(str);
                }
                else
                {
                    msg.AppendLine(Messages[i]);
                }
            }
            ShowMessage(msg.ToString(), string.Empty, MessageBoxIcon.Exclamation, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1, null);
        }
         
        private void Instance_eLocalMachineIPAndServerIPAreDifferent(string serverPhysicalName)
        {
            SolsaVelManagerRecord m = FENROBEXRepository.Instance.GetManager(serverPhysicalName);
            SolsaVelServerRecord s = FENROBEXRepository.Instance.GetServer(serverPhysicalName);
            // Nothing is shown if the manager or server is missing, if the parent form is not
            // frmMain, or if its server configuration is open. Only security-enabled servers get
            // the prompt.
            if (m == null)
            {
                return;
            }
            if (s == null)
            {
                return;
            }
            if (!(this.ParentForm is frmMain) || ((frmMain)this.ParentForm).IsServerConfigurationOpen)
            {
                return;
            }
            if (s.IsSecurityEnabled)
            {
                string serverName = s.VirtualName;
                // An empty virtual name, or one equal to the physical name, shows just the
                // physical name. Otherwise both are shown, so virtual "Alpha" and physical "srv01"
                // give "Alpha [srv01]".
                if (string.IsNullOrEmpty(serverName) || serverName == serverPhysicalName)
                {
                    serverName = serverPhysicalName;
                }
                else
                {
                    serverName = serverName + " [" + serverPhysicalName + "]";
                }

                // Only the first '$' segment is formatted with the server name. The rest are
                // appended unchanged.
                string[] msgLines = LanguagePack.Instance.Translate("Server_PrimarySecurityServerErrorMsg").Split('$');
                StringBuilder Description = new StringBuilder();
                for (int i = 0; i < msgLines.Length; i++)
                {
                    if (i == 0)
                    {
                        string str = string.Format(msgLines[i], serverName);
                        Description.AppendLine(str);
                    }
                    else
                        Description.AppendLine(msgLines[i]);
                }
                MessageResult result = new MessageResult();
                ShowMessage(Description.ToString(), string.Empty, MessageBoxIcon.Exclamation, MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1, result);

                // The result is read after ShowMessage returns. On OK, an asynchronous security
                // sync is requested and the server's data is then cleaned and fully reloaded.
                if (result.Result == DialogResult.OK)
                {
                    m.RequestOperation(OperationRequestType.Asynchronous, null, (int)(ManagerOperations.SyncSecurityClient));
                    FENROBEXRepository.Instance.ServerCleanAndRefreshAll(s.PhysicalName);
                }
            }
        }

        #endregion Repository Methods

        #region UI Methods

        /// <summary>
        /// Refreshes the tree list on the UI thread.
        /// </summary>
        private void RefreshTreeList()
        {
            // This is reached inside SaveSelectAndRefresh's lock. The blocking Invoke keeps the
            // lock held until RefreshData has finished on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new RefreshTreelist__delegate(this.RefreshTreeList__thread));
            }
            else
            {
                RefreshTreeList__thread();
            }
        }

        /// <summary>
        /// 刷新树
        /// </summary>
        private void RefreshTreeList__thread()
        {
            RefreshData();
        }

        /// <summary>
        /// 刷新节点
        /// </summary>
        /// <param name="physicalName"></param>
        /// <param name="isDeleted"></param>
        private void RefreshItem(string physicalName, bool isDeleted)
        {
            if (this.InvokeRequired)
            {
                // Blocking Invoke, so RefreshItem returns only after the node has been deleted or
                // refreshed.
                this.Invoke(new RefreshItem__delegate(RefreshItem__thread), new object[] { physicalName, isDeleted });
            }
            else
            {
                RefreshItem__thread(physicalName, isDeleted);
            }
        }

        /// <summary>
        /// 刷新节点
        /// </summary>
        /// <param name="physicalName"></param>
        /// <param name="isDeleted"></param>
        private void RefreshItem__thread(string physicalName, bool isDeleted)
        {
            TreeListNode Node = FindNodeByPhysicalName(physicalName);
            // For a deletion, the node is removed and listeners get the selection as it is after
            // removal. Otherwise the item's data is reloaded by physical name.
            if (isDeleted)
            {
                treeList.DeleteNode(Node);
                List<object> LastSelectedComponents = GetSelectedComponents();
                NotifyComponentSelectionChanged(LastSelectedComponents);
            }
            else
            {
                RefreshItemData(physicalName);
            }
        }
        #endregion

        #region events
        private void treeList_BeforeDragNode(object sender, BeforeDragNodeEventArgs e)
        {
            try
            {
                // Dragging is refused while more than one component is selected.
                if (this.GetSelectedComponents().Count > 1)
                {
                    e.CanDrag = false;
                    return;
                }
                TreeListNode node = e.Node;
                object physicalName = node.GetValue(1);
                string serverPhysicalName = (string)e.Node.RootNode.GetValue(1);
                if (physicalName is string)
                {
                    // Jobs, job folders, template folders and servers are refused, but the checks
                    // below still run.
                    if ((TreeObject.TreeNodeType)e.Node.Tag == TreeObject.TreeNodeType.Job ||
                        (TreeObject.TreeNodeType)e.Node.Tag == TreeObject.TreeNodeType.JobsFolder ||
                       (TreeObject.TreeNodeType)e.Node.Tag == TreeObject.TreeNodeType.TemplatesFolder ||
                       (TreeObject.TreeNodeType)e.Node.Tag == TreeObject.TreeNodeType.FENROBEXServer)
                    {
                        e.CanDrag = false;
                    }
                    SolsaVelServerRecord ServerRecord = FENROBEXRepository.Instance.GetServer(serverPhysicalName);
                    // A missing server record sets CanDrag to false. Reading its PhysicalName on
                    // the next line then throws, and the catch also leaves CanDrag false.
                    if (ServerRecord == null)
                    {
                        e.CanDrag = false;
                    }
                    string username, password;
                    FENROBEXRepository.Instance.GetUserCredentialsForServer(ServerRecord.PhysicalName, out username, out password);
                    // A security-enabled server with no stored user name or password returns
                    // without changing CanDrag, so any refusal set above still holds.
                    if (ServerRecord.IsSecurityEnabled && (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)))
                    {
                        return;
                    }
                }
                else
                {
                    // A node whose physical-name value is not a string cannot be dragged.
                    e.CanDrag = false;
                    return;
                }
            }
            catch
            {
                // Any exception in the checks refuses the drag.
                e.CanDrag = false;
            }
        }
        #endregion
    }
}
