/*
 * Keeps the state of the main DevExpress tree list (expanded nodes, selected nodes, hidden or
 * shown branches) across reloads, and answers lookups about nodes by physical name, root and
 * ancestor site. Tree walks are done by building a node-operation object, running it over every
 * node with treeList.NodesIterator.DoOperation, and reading the result back from that object.
 * Expanded and selected nodes are saved by the value in column 1, written either to the user
 * settings or to the in-memory _VisibleComponents and _SelectedNodes. Selected nodes are restored
 * by finding each saved key again through FindNodeByPhysicalName. Methods that may be called off
 * the UI thread pass their work to a "__thread" twin through Invoke. CreateTreeListCols fills
 * _Columns, which the name and status-bar getters read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;


namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public partial class ucMainTreeList : UserControl
    {
        #region Methods and Functions

        /// <summary>
        /// Writes the labels of all expanded nodes into the persisted user setting
        /// VisibleComponents, so they survive an application restart.
        /// </summary>
        public void SaveTreeListStatus__thread()
        {
            // With an empty repository the tree has nothing worth keeping, so the stored setting
            // is left as it is.
            if (FENROBEXRepository.Instance.IsRepositoryEmpty)
            {
                return;
            }
            try
            {
                CollectExpandedTreeNodesOperation config_operation = new CollectExpandedTreeNodesOperation();

                // The operation visits every node and collects the expanded ones into
                // ExpandedNodes.
                treeList.NodesIterator.DoOperation(config_operation);
                // With no expanded nodes the earlier saved list is kept rather than being replaced
                // by an empty one.
                if (config_operation.ExpandedNodes.Count > 0)
                {
                    // Clear the StringCollection object:
                    if (Properties.Settings.Default.VisibleComponents == null)
                    {
                        // The setting may hold no collection yet; creating one lets the Clear and
                        // Add calls below run.
                        Properties.Settings.Default.VisibleComponents = new StringCollection();
                    }
                    Properties.Settings.Default.VisibleComponents.Clear();
                    object nodeLabel;
                    foreach (TreeListNode node in config_operation.ExpandedNodes)
                    {
                        // Column 1 holds the label used as the node's key; only string and int
                        // values are kept, and any other value, including null, is skipped.
                        nodeLabel = node.GetValue(1);
                        if (nodeLabel is string)
                        {
                            Properties.Settings.Default.VisibleComponents.Add((string)nodeLabel);
                        }
                        else if (nodeLabel is int)
                        {
                            // Int labels are stored as their decimal text, for example 42 becomes
                            // "42", because the setting holds only strings.
                            Properties.Settings.Default.VisibleComponents.Add(nodeLabel.ToString());
                        }
                    }
                    // Without Save the changes stay in memory and are lost when the application
                    // closes.
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception exc)
            {
                // Any failure is only logged, so a problem with the settings never stops the
                // caller.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Failed to save treelist status in settings.", exc, "system");
            }
        }

        /// <summary>
        /// Rebuilds _VisibleComponents from the tree's expanded nodes, then appends physicalName so
        /// that component counts as visible even though its node is not expanded yet.
        /// </summary>
        public void AddVisibleComponent(string physicalName)
        {
            // The rebuild must come first, because it clears _VisibleComponents and would
            // otherwise discard the name added below.
            SaveTreeListVisibleComponents();
            // A null or empty name still refreshes the list but adds nothing.
            if (string.IsNullOrEmpty(physicalName))
            {
                return;
            }
            try
            {
                _VisibleComponents.Add(physicalName);
            }
            catch
            {
                // This bare catch has no exception object, so only the message is logged.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Failed to save treelist status in settings.", "system");

            }
        }

        /// <summary>
        /// Tree list nodes must be read on the thread that owns the control, so calls from other
        /// threads are passed over through Invoke.
        /// </summary>
        public void SaveTreeListVisibleComponents()
        {
            if (InvokeRequired == true)
            {
                // Invoke is synchronous: the caller waits until the list has been rebuilt on the
                // UI thread.
                Invoke(new SaveTreeListVisibleComponents__delegate(SaveTreeListVisibleComponents__thread));
            }
            else
            {
                SaveTreeListVisibleComponents__thread();
            }
        }

        /// <summary>
        /// Rebuilds the in-memory _VisibleComponents from the labels of the expanded nodes, using
        /// the same column-1 rule as SaveTreeListStatus__thread.
        /// </summary>
        public void SaveTreeListVisibleComponents__thread()
        {
            if (FENROBEXRepository.Instance.IsRepositoryEmpty)
            {
                return;
            }
            try
            {
                CollectExpandedTreeNodesOperation config_operation = new CollectExpandedTreeNodesOperation();

                // The operation fills ExpandedNodes with every expanded node in the tree.
                treeList.NodesIterator.DoOperation(config_operation);
                // Unlike the settings version, this list is emptied when nothing is expanded, so
                // it always matches the tree as it is now.
                if (config_operation.ExpandedNodes.Count > 0)
                {
                    // Clear the StringCollection object:
                    _VisibleComponents.Clear();

                    object nodeLabel;
                    foreach (TreeListNode node in config_operation.ExpandedNodes)
                    {
                        // Labels that are neither string nor int are left out; int labels are
                        // stored as text.
                        nodeLabel = node.GetValue(1);
                        if (nodeLabel is string)
                        {
                            _VisibleComponents.Add((string)nodeLabel);
                        }
                        else if (nodeLabel is int)
                        {
                            _VisibleComponents.Add(nodeLabel.ToString());
                        }
                    }
                }
                else
                {
                    _VisibleComponents.Clear();
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed; the empty catch below also absorbs any
                // thrown object that does not derive from Exception.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "Failed to save treelist visible components", exc, "system");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hides or shows every unselected node in the tree, according to show, and remembers the
        /// choice.
        /// </summary>
        public void HideOrShowUnSelectedNodes(bool show)
        {
            // With no nodes there is no first root to hand to the operation, so the call does
            // nothing.
            if (treeList.Nodes.Count == 0)
            {
                return;
            }
            // The first root node and the flag go to the operation, which then runs over every
            // node.
            HideOrShowUnselectedNodes visibility_operation = new HideOrShowUnselectedNodes(treeList.Nodes[0], show);
            treeList.NodesIterator.DoOperation(visibility_operation);

            // The flag is stored only after the operation has run; an empty tree leaves it
            // unchanged.
            _IsUnselectedVisible = show;

        }

        /// <summary>
        /// Runs a visibility operation that is given the node whose physical name matches; when no
        /// node matches, the operation receives null.
        /// </summary>
        public void HideAllRootsNotEqualToGivenRoot(string PhysicalName)
        {
            TreeListNode my_Node = FindNodeByPhysicalName(PhysicalName);
            HideAllRootsNotEqualToGivenRootOperation visibility_operation = new HideAllRootsNotEqualToGivenRootOperation(my_Node);
            treeList.NodesIterator.DoOperation(visibility_operation);
        }

        #region Repository Related Functions
        /// <summary>
        /// Subscribes the handlers of this control to all ten repository events. Every handler is
        /// first removed and then added again, so calling this method more than once still leaves
        /// exactly one subscription per event, and no handler runs twice for a single event.
        /// </summary>
        public void ActivateRepositoryListener()
        {
            //First Unsubscribe to events to prevent duplicate entries:
            FENROBEXRepository.Instance.eLoginRequired -= new FENROBEXRepository.NotifyLoginRequired__delegate(this.Instance_eLoginRequired);
            FENROBEXRepository.Instance.eRepositoryChanged -= new FENROBEXRepository.NotifyRepositoryChanged__delegate(this.Instance_eRepositoryChanged);
            FENROBEXRepository.Instance.eItemRepositoryChanged -= new FENROBEXRepository.NotifyItemRepositoryChanged__delegate(this.Instance_eItemRepositoryChanged);
            FENROBEXRepository.Instance.eServerLoaded -= new FENROBEXRepository.NotifyServerLoaded__delegate(this.Instance_eServerLoaded);
            FENROBEXRepository.Instance.eNoMoreUpgradedComponents -= new FENROBEXRepository.NotifyNoMoreUpgradedComponents__delegate(this.Instance_eNoMoreUpgradedComponents);
            FENROBEXRepository.Instance.eLocalMachineIPAndServerIPAreDifferent -= new FENROBEXRepository.NotifyLocalMachineIPAndServerIPAreDifferent__delegate(this.Instance_eLocalMachineIPAndServerIPAreDifferent);
            FENROBEXRepository.Instance.eSecurityEnabledWithoutSSL -= new FENROBEXRepository.NotifySecurityEnabledWithoutSSL__delegate(this.Instance_eSecurityEnabledWithoutSSL);
            FENROBEXRepository.Instance.eProblemSavingConfiguration -= new FENROBEXRepository.NotifyProblemSavingConfiguration__delegate(this.Instance_eProblemSavingConfiguration);
            FENROBEXRepository.Instance.eRepositoriesEmpty -= new FENROBEXRepository.NotifyRepositoriesEmpty__delegate(this.Instance_eRepositoriesEmpty);
            FENROBEXRepository.Instance.eSslPolicyErrors -= new FENROBEXRepository.NotifySslPolicyErrors__delegate(this.Instance_eSslPolicyErrors);

            //Now Subscribe to events:
            FENROBEXRepository.Instance.eRepositoriesEmpty += new FENROBEXRepository.NotifyRepositoriesEmpty__delegate(this.Instance_eRepositoriesEmpty);
            FENROBEXRepository.Instance.eRepositoryChanged += new FENROBEXRepository.NotifyRepositoryChanged__delegate(this.Instance_eRepositoryChanged);
            FENROBEXRepository.Instance.eLoginRequired += new FENROBEXRepository.NotifyLoginRequired__delegate(this.Instance_eLoginRequired);
            FENROBEXRepository.Instance.eItemRepositoryChanged += new FENROBEXRepository.NotifyItemRepositoryChanged__delegate(this.Instance_eItemRepositoryChanged);
            FENROBEXRepository.Instance.eNoMoreUpgradedComponents += new FENROBEXRepository.NotifyNoMoreUpgradedComponents__delegate(this.Instance_eNoMoreUpgradedComponents);
            FENROBEXRepository.Instance.eServerLoaded += new FENROBEXRepository.NotifyServerLoaded__delegate(this.Instance_eServerLoaded);
            FENROBEXRepository.Instance.eLocalMachineIPAndServerIPAreDifferent += new FENROBEXRepository.NotifyLocalMachineIPAndServerIPAreDifferent__delegate(this.Instance_eLocalMachineIPAndServerIPAreDifferent);
            FENROBEXRepository.Instance.eSecurityEnabledWithoutSSL += new FENROBEXRepository.NotifySecurityEnabledWithoutSSL__delegate(this.Instance_eSecurityEnabledWithoutSSL);
            FENROBEXRepository.Instance.eProblemSavingConfiguration += new FENROBEXRepository.NotifyProblemSavingConfiguration__delegate(this.Instance_eProblemSavingConfiguration);
            FENROBEXRepository.Instance.eSslPolicyErrors += new FENROBEXRepository.NotifySslPolicyErrors__delegate(this.Instance_eSslPolicyErrors);

            // A trace entry marks that the handlers are in place.
            Globals.Log.Report(FENROBEX.Logger.LogType.Trace, "Activated Repository listener in treelist", "system");

        }


        #endregion
        
        /// <summary>
        /// Returns true only when a node with this physical name exists and the child-collecting
        /// operation finds at least one node under it.
        /// </summary>
        public bool ComponentHasChildren(string PhysicalName)
        {
            // The search matches against the tree's first column; when nothing matches, Node stays
            // null.
            TreeListOperationFindNodeByPhysicalName find_node_operation = new TreeListOperationFindNodeByPhysicalName(treeList.Columns[0], PhysicalName);
            treeList.NodesIterator.DoOperation(find_node_operation);
            if (find_node_operation.Node != null)
            {
                // A second walk over the tree collects the nodes below the one that was found.
                CollectChildNodesOperation child_one = new CollectChildNodesOperation(find_node_operation.Node);
                treeList.NodesIterator.DoOperation(child_one);
                if (child_one.ChildNodes.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the nodes collected under the component with this physical name, found the same
        /// way as in ComponentHasChildren.
        /// </summary>
        public List<TreeListNode> GetComponentChildren(string PhysicalName)
        {
            TreeListOperationFindNodeByPhysicalName find_node_operation = new TreeListOperationFindNodeByPhysicalName(treeList.Columns[0], PhysicalName);
            treeList.NodesIterator.DoOperation(find_node_operation);
            if (find_node_operation.Node != null)
            {
                CollectChildNodesOperation child_one = new CollectChildNodesOperation(find_node_operation.Node);
                treeList.NodesIterator.DoOperation(child_one);
                return child_one.ChildNodes;

            }
            // With no matching node, a new empty list is returned instead of null, so callers can
            // iterate over the result directly.
            return new List<TreeListNode>();
            
        }

        /// <summary>
        /// Searches inside the nodes of a node list and checks wheater this list 
        /// contains nodes of different types or not.
        /// </summary>
        public bool IsRecordListHomogenous(List<object> list, Type type, TreeObject.TreeNodeType nodeType)
        {
            // A null list counts as not homogenous, while an empty list gets through the loop and
            // returns true.
            if (list == null)
                return false;

            // Each element is cast to TreeListNode, so an element of another type throws
            // InvalidCastException.
            foreach (TreeListNode node in list)
            {
                // Tag is unboxed to TreeNodeType; a null Tag or a Tag of another type throws
                // instead of returning false.
                if ((TreeObject.TreeNodeType)node.Tag != nodeType)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false as soon as one node has a root different from the first root seen, and
        /// true otherwise, including for an empty list. A null list throws when the loop starts.
        /// </summary>
        public bool DoAllNodesHaveTheSameRoot(List<object> list)
        {
            // Null means that no root has been recorded yet.
            TreeListNode root = null;

            foreach (TreeListNode node in list)
            {
                // Example: nodes A and B under root R1 and C under R2; A records R1, B matches,
                // and C differs, so the method returns false.
                if (node.RootNode != root)
                {
                    if (root == null)
                    {
                        root = node.RootNode;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the display name of a node from the Components column entry in _Columns, which
        /// CreateTreeListCols must have filled first.
        /// </summary>
        public string GetNodeName(TreeListNode node)
        {
            if (node == null)
                return null;



            ColumnBase columnName = _Columns[ColumnHeaders.Components];
            object data = columnName.GetColumnData(node);
            if (data == null)
            {
                // A null node gives null but a node with no data gives an empty string, so callers
                // can tell "no node" apart from "unnamed node".
                return string.Empty;
            }
            return data.ToString();
        }

        /// <summary>
        /// Same pattern as GetNodeName, but reads the ComponentPhysicalName column, the key used by
        /// FindNodeByPhysicalName.
        /// </summary>
        public string GetNodePhysicalName(TreeListNode node)
        {
            if (node == null)
                return null;

            ColumnBase columnName = _Columns[ColumnHeaders.ComponentPhysicalName];
            object data = columnName.GetColumnData(node);
            if (data == null)
            {
                return string.Empty;
            }
            return data.ToString();
        }

        public string GetStatusBarValue(TreeListNode node, ColumnHeaders column)
        {
            // Lets the column object for the header produce the status-bar text; a header that is
            // missing from _Columns makes the lookup fail.
            return _Columns[column].GetStatusBarValue(node);
        }

        /// <summary>
        /// Returns the nearest ancestor whose Tag is FENROBEXSite, or null if there is none. The search
        /// starts at the parent, so the node itself is never returned even when it is a site. A
        /// null node throws.
        /// </summary>
        public TreeListNode FindFirstParentSiteForNode(TreeListNode node)
        {
            // The walk starts one level up; node.ParentNode throws on a null node before the loop
            // is reached.
            TreeListNode temp = node.ParentNode;
            do
            {
                // The Tag of every visited ancestor is unboxed to TreeNodeType, so an ancestor
                // with a null or differently typed Tag throws instead of being skipped.
                if (temp != null && node.HasAsParent(temp) && (TreeObject.TreeNodeType)temp.Tag == TreeObject.TreeNodeType.FENROBEXSite)
                {
                    return temp;
                }
                // A null parent means the walk has gone past the top root without finding a site.
                if (temp == null)
                {
                    return null;
                }
                temp = temp.ParentNode;
            }
            while (temp != null);
            return null;
        }

        public void BeginUpdate()
        {
            // Starts a batch of unbound node changes; it should always be paired with EndUpdate,
            // which ends the batch.
            treeList.BeginUnboundLoad();
        }

        public void EndUpdate()
        {
            treeList.EndUnboundLoad();
        }

        public void ExpandNode(TreeListNode node)
        {
            // Passes the node and true to an operation that runs over all nodes; CollapseNode does
            // the same with false.
            ExpandCollapseNode operation = new ExpandCollapseNode(node, true);
            treeList.NodesIterator.DoOperation(operation);
        }

        public void CollapseNode(TreeListNode node)
        {
            ExpandCollapseNode operation = new ExpandCollapseNode(node, false);
            treeList.NodesIterator.DoOperation(operation);
        }

        /// <summary>
        /// Sets a server node's state icon back to Normal when its repository record shows a good
        /// connection, no pending upgrade and no error; other node types and other states leave the
        /// icon unchanged.
        /// </summary>
        public void UpdateComponentVisualStatus(string physicalName)
        {
            TreeListNode node = FindNodeByPhysicalName(physicalName);
            if (node == null)
            {
                return;
            }

            // The root's column-1 value is the first key for the repository lookup, and the
            // physical name is the second; this hard cast expects that value to be a string.
            string parentNodeName = (string)node.RootNode.GetValue(1);
            if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.FENROBEXServer)
            {
                SolsaVelRecord server;
                // The Boolean result of TryGetComponent is not used; a failed lookup is caught by
                // the null check on server instead.
                FENROBEXRepository.Instance.TryGetComponent(parentNodeName, physicalName, out server);
                // Assumes the record found for a FENROBEXServer node is a SolsaVelServerRecord. A
                // null lookup result is skipped; a record of another type makes this line throw.
                if (server != null && ((SolsaVelServerRecord)server).IsLastConnectionSuccessful == true && ((SolsaVelServerRecord)server).IsUpgradeRequired == false && ((SolsaVelServerRecord)server).HasError == false)
                {
                    // Only a fully healthy server is reset to Normal; an unhealthy one keeps
                    // whatever icon it already had.
                    SetNodeStateIcon(node, CellStatusStyle.Normal);
                }
            }
        }

        public void ClearComponents()
        {
            // Passes the work to ClearNodes.
            ClearNodes();
        }

        public void SaveSelectedNodes()
        {
            // The selection has to be read on the UI thread, so calls from other threads are run
            // through Invoke, which waits for the work to finish.
            if (InvokeRequired)
            {
                Invoke(new SaveSelectedNodes__delegate(this.SaveSelectedNodes__thread));
            }
            else
            {
                SaveSelectedNodes__thread();
            }
        }

        /// <summary>
        /// Records the column-1 label of every selected node in _SelectedNodes, using the label as
        /// both key and value, so SetSelectedNodes__thread can select the same components again
        /// after the tree is rebuilt.
        /// </summary>
        private void SaveSelectedNodes__thread()
        {
            // The earlier snapshot is cleared first, so if the loop fails partway only the labels
            // read so far remain.
            _SelectedNodes.Clear();
            try
            {
                object nodeLabel;
                foreach (TreeListNode node in treeList.Selection)
                {
                    // Nodes still listed in the selection but no longer found in the tree by their
                    // Id are skipped.
                    if (treeList.FindNodeByID(node.Id) != null)
                    {
                        nodeLabel = node.GetValue(1);
                        if (nodeLabel is string)
                        {
                            // Two selected nodes with the same label are stored once; adding a
                            // duplicate key would throw.
                            if (!(_SelectedNodes.ContainsKey((string)nodeLabel)))
                            {
                                _SelectedNodes.Add((string)nodeLabel, (string)nodeLabel);
                            }
                        }
                        else if (nodeLabel is int)
                        {
                            // Int labels are stored as text, matching the string keys used
                            // elsewhere.
                            if(!(_SelectedNodes.ContainsKey(nodeLabel.ToString()))){
                                _SelectedNodes.Add(nodeLabel.ToString(), nodeLabel.ToString());
                            }
                        }
                    }
                }
            }
            catch (System.InvalidOperationException)
            {
                // Ignore.
            }
            catch (System.NullReferenceException)
            {
                // On a null reference the tree selection itself is cleared, and any error from
                // that clear is ignored.
                try
                {
                    treeList.Selection.Clear();
                }
                catch { }
            }
            catch (Exception exc)
            {
                // Other exceptions are logged; the final empty catch absorbs thrown objects that
                // do not derive from Exception.
                Globals.Log.Report(FENROBEX.Logger.LogType.Error, "An error occurred while saving selected nodes.", exc, "system");
            }
            catch
            {
            }
        }

        public void UnselectedNode(TreeListNode node)
        {
            // Removes the node from the multi-selection; focus is left unchanged.
            treeList.Selection.Remove(node);
        }

        public void UnfocusNode()
        {
            // Clearing the focused node leaves no node focused in the tree.
            treeList.FocusedNode = null;
        }

        /// <summary>
        /// Returns a new list on each call, with the ColumnOperations values in alphabetical order,
        /// so a caller can change its copy without affecting any other caller.
        /// </summary>
        public static List<ColumnOperations> GetAllOperations()
        {
            return new List<ColumnOperations>(){ColumnOperations.AddJob,
                                                ColumnOperations.AddNode,
                                                ColumnOperations.AddNodes,
                                                ColumnOperations.AddServer,
                                                ColumnOperations.AddSite,
                                                ColumnOperations.AddTemplate,
                                                ColumnOperations.CollapseBranch,
                                                ColumnOperations.Config,
                                                ColumnOperations.CopyLink,
                                                ColumnOperations.CreateDatabase,
                                                ColumnOperations.DBBackup,
                                                ColumnOperations.DBConfigureService,
                                                ColumnOperations.DBDeleteLogEntries,
                                                ColumnOperations.DBDisable,
                                                ColumnOperations.DBEnable,
                                                ColumnOperations.DBLoginSetup,
                                                ColumnOperations.DBRefresh,
                                                ColumnOperations.DBReindex,
                                                ColumnOperations.DBRestore,
                                                ColumnOperations.DBSizeLimitationSetup,
                                                ColumnOperations.DBTruncateData,
                                                ColumnOperations.DCConfigureService,
                                                ColumnOperations.DCDefineTimeOfInterestInterval,
                                                ColumnOperations.DCDisable,
                                                ColumnOperations.DCEnable,
                                                ColumnOperations.DCFoldersSetup,
                                                ColumnOperations.DCForceFileParseAttempt,
                                                ColumnOperations.DCModifyDataChannelsConf,
                                                ColumnOperations.DCOpenBadFilesFolder,
                                                ColumnOperations.DCOpenDataBackupFolder,
                                                ColumnOperations.DCOpenIncomingFolder,
                                                ColumnOperations.DCRecalculateData,
                                                ColumnOperations.DCRefresh,
                                                ColumnOperations.DCSwapParametersData,
                                                ColumnOperations.Delete,
                                                ColumnOperations.DeleteJob,
                                                ColumnOperations.DeleteTemplate,
                                                ColumnOperations.Disable,
                                                ColumnOperations.Enable,
                                                ColumnOperations.EnableSecurity,
                                                ColumnOperations.EventLog,
                                                ColumnOperations.EventViewer,
                                                ColumnOperations.ExpandBranch,
                                                ColumnOperations.FTPDisable,
                                                ColumnOperations.FTPEnable,
                                                ColumnOperations.FTPFoldersSetup,
                                                ColumnOperations.FTPForceConnection,
                                                ColumnOperations.FTPOpenIncomingFolder,
                                                ColumnOperations.FTPRefresh,
                                                ColumnOperations.FTPScheduleOperation,
                                                ColumnOperations.ImportComponents,
                                                ColumnOperations.IPSetup,
                                                ColumnOperations.LogViewer,
                                                ColumnOperations.LogViewerDatabase,
                                                ColumnOperations.LogViewerDataCoordinator,
                                                ColumnOperations.LogViewerFTP,
                                                ColumnOperations.ModifyDBConnection,
                                                ColumnOperations.ModifyJob,
                                                ColumnOperations.ModifyTemplate,
                                                ColumnOperations.NotificationsManager,
                                                ColumnOperations.OpenFTP,
                                                ColumnOperations.OpenIE,
                                                ColumnOperations.OpenOutputFolder,
                                                ColumnOperations.Refresh,
                                                ColumnOperations.Rename,
                                                ColumnOperations.RerunTask,
                                                ColumnOperations.ResetPQZIPFiles,
                                                ColumnOperations.ResetPQZIPFolders,
                                                ColumnOperations.StopJob,
                                                ColumnOperations.Upgrade,
                                                ColumnOperations.UpgradeAll
            };
        }

        /// <summary>
        /// Tries to find TreeListNode with the 'physicalName'
        /// </summary>
        /// <param name="physicalName"></param>
        /// <returns></returns>
        private TreeListNode FindNodeByPhysicalName(string physicalName)
        {
            // Matches physicalName against the tree's first column and returns the node that was
            // found, or null when none matches.
            TreeListOperationFindNodeByPhysicalName operation = new TreeListOperationFindNodeByPhysicalName(treeList.Columns[0], physicalName);
            treeList.NodesIterator.DoOperation(operation);
            return operation.Node;
        }

        /// <summary>
        /// Starts Selecting All Nodes that were previously Selected Before Clearing Tree
        /// </summary>
        private void SetSelectedNodes()
        {
            // Restores the selection on the UI thread, calling through Invoke when the call comes
            // from another thread.
            if (InvokeRequired == true)
            {
                Invoke(new SetSelectedNodes__delegate(this.SetSelectedNodes__thread));
            }
            else
            {
                SetSelectedNodes__thread();
            }
        }

        /// <summary>
        /// Selects again every node whose key is stored in _SelectedNodes. Keys that no longer
        /// match a node are skipped.
        /// </summary>
        private void SetSelectedNodes__thread()
        {
            try
            {

                List<string> selectedNodeKeys = new List<string>();
                // The keys are copied into a separate list, so the loop does not depend on
                // _SelectedNodes staying unchanged while nodes are focused or selected.
                selectedNodeKeys.AddRange(_SelectedNodes.Keys);
                TreeListNode desiredNode;
                foreach (string key in selectedNodeKeys)
                {
                    try
                    {
                        // With exactly one saved key, that component is also focused; with
                        // several, they are only added to the selection.
                        if (selectedNodeKeys.Count == 1)
                        {
                            SetFocusedComponent(key);
                        }
                        // Each key is looked up again because the tree may have been rebuilt since
                        // the keys were saved.
                        desiredNode = FindNodeByPhysicalName(key);
                        if (desiredNode != null)
                        {
                            // Nodes are added to the current selection, which is not cleared
                            // first.
                            treeList.Selection.Add(desiredNode);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        private List<TreeListNode> OnTreeLoadDataGetSelectedNodes()
        {
            // The nodes are copied into a new list, so the result still holds them after the
            // tree's selection changes.
            List<TreeListNode> SelectedNodes = new List<TreeListNode>();
            foreach (TreeListNode node in (treeList.Selection))
            {
                SelectedNodes.Add(node);
            }
            return SelectedNodes;
        }

        private void SetSelectedNode(TreeListNode node)
        {
            // With exactly one entry in SelectedNodes the node is focused; otherwise it is added
            // to the multi-selection.
            if (SelectedNodes.Count == 1)
            {
                treeList.SetFocusedNode(node);
            }
            else
            {
                treeList.Selection.Add(node);
            }
        }

        private void OnTreeLoadDataSetSelectedNodes(List<TreeListNode> SelectedNodes)
        {
            // A null list means there is nothing to restore.
            if (SelectedNodes == null)
            {
                return;
            }
            foreach (TreeListNode node in SelectedNodes)
            {
                treeList.Selection.Add(node);
            }
            // Example: with one node in the list, it is selected and then focused; with three, all
            // three are selected and focus is left as it was.
            if (SelectedNodes.Count == 1)
            {
                treeList.SetFocusedNode(SelectedNodes[0]);
            }
        }


        /// <summary>
        /// Builds the tree's columns in a fixed order and records each column object in _Columns
        /// under its ColumnHeaders key, which GetNodeName, GetNodePhysicalName and
        /// GetStatusBarValue then read.
        /// </summary>
        private void CreateTreeListCols()
        {
            // Only the tree's own columns are cleared here; _Columns is not cleared by this
            // method.
            treeList.Columns.Clear();

            ComponentColumn componentColumn = new ComponentColumn();
            // Columns that can raise context-menu actions are connected to
            // column_eContextMenuItemActivated before the column is created; the Components, IP
            // address, downloading, data-processing and database columns get this handler.
            componentColumn.eContextMenuItemActivated += new ColumnBase.ContextMenuItemActivatedHandler(this.column_eContextMenuItemActivated);
            // The header's enum name is used for both text arguments, so each column is created
            // from its ColumnHeaders value.
            componentColumn.CreateColumn(treeList, ColumnHeaders.Components.ToString(), ColumnHeaders.Components.ToString(), true, false);
            _Columns.Add(ColumnHeaders.Components, componentColumn);

            ComponentPhysicalNameColumn componentPhysicalNameColumn = new ComponentPhysicalNameColumn();
            // The physical-name column gets no context-menu handler and is created with false as
            // its first flag, unlike the other columns.
            componentPhysicalNameColumn.CreateColumn(treeList, ColumnHeaders.ComponentPhysicalName.ToString(), ColumnHeaders.ComponentPhysicalName.ToString(), false, false);
            _Columns.Add(ColumnHeaders.ComponentPhysicalName, componentPhysicalNameColumn);

            IPAddressColumn fileFetcher_DeviceIPColumn = new IPAddressColumn();
            fileFetcher_DeviceIPColumn.eContextMenuItemActivated += new ColumnBase.ContextMenuItemActivatedHandler(this.column_eContextMenuItemActivated);
            fileFetcher_DeviceIPColumn.CreateColumn(treeList, ColumnHeaders.FileFetcher_DeviceIP.ToString(), ColumnHeaders.FileFetcher_DeviceIP.ToString(), true, false);
            _Columns.Add(ColumnHeaders.FileFetcher_DeviceIP, fileFetcher_DeviceIPColumn);

            DownloadingColumn fileFetcher_ServiceStatusColumn = new DownloadingColumn();
            fileFetcher_ServiceStatusColumn.eContextMenuItemActivated += new ColumnBase.ContextMenuItemActivatedHandler(this.column_eContextMenuItemActivated);
            fileFetcher_ServiceStatusColumn.CreateColumn(treeList, ColumnHeaders.FileFetcher_ServiceStatus.ToString(), ColumnHeaders.FileFetcher_ServiceStatus.ToString(), true, false);
            _Columns.Add(ColumnHeaders.FileFetcher_ServiceStatus, fileFetcher_ServiceStatusColumn);

            DataProcessingColumn dc_ServiceStatusColumn = new DataProcessingColumn();
            dc_ServiceStatusColumn.eContextMenuItemActivated += new ColumnBase.ContextMenuItemActivatedHandler(this.column_eContextMenuItemActivated);
            dc_ServiceStatusColumn.CreateColumn(treeList, ColumnHeaders.DataCoordinator_ServiceStatus.ToString(), ColumnHeaders.DataCoordinator_ServiceStatus.ToString(), true, false);
            _Columns.Add(ColumnHeaders.DataCoordinator_ServiceStatus, dc_ServiceStatusColumn);

            DatabaseColumn databaseStatusColumn = new DatabaseColumn();
            databaseStatusColumn.eContextMenuItemActivated += new ColumnBase.ContextMenuItemActivatedHandler(this.column_eContextMenuItemActivated);
            databaseStatusColumn.CreateColumn(treeList, ColumnHeaders.DAL_DatabaseStatus.ToString(), ColumnHeaders.DAL_DatabaseStatus.ToString(), true, false);
            _Columns.Add(ColumnHeaders.DAL_DatabaseStatus, databaseStatusColumn);

            JobStatusColumn jobColumn = new JobStatusColumn();
            // The job, last-operation, next-operation and last-result columns are created without
            // a context-menu handler.
            jobColumn.CreateColumn(treeList, ColumnHeaders.JobStatus.ToString(), ColumnHeaders.JobStatus.ToString(), true, false);
            _Columns.Add(ColumnHeaders.JobStatus, jobColumn);

            LastOperationColumn lastOperationColumn = new LastOperationColumn();
            lastOperationColumn.CreateColumn(treeList, ColumnHeaders.LastOperation.ToString(), ColumnHeaders.LastOperation.ToString(), true, false);
            _Columns.Add(ColumnHeaders.LastOperation, lastOperationColumn);

            NextOperationColumn nextOperationColumn = new NextOperationColumn();
            nextOperationColumn.CreateColumn(treeList, ColumnHeaders.NextOperation.ToString(), ColumnHeaders.NextOperation.ToString(), true, false);
            _Columns.Add(ColumnHeaders.NextOperation, nextOperationColumn);

            LastResultColumn lastResultColumn = new LastResultColumn();
            lastResultColumn.CreateColumn(treeList, ColumnHeaders.LastResult.ToString(), ColumnHeaders.LastResult.ToString(), true, false);
            _Columns.Add(ColumnHeaders.LastResult, lastResultColumn);
        }
        #endregion
    }
}
