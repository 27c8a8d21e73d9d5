/*
 * Exposes the tree control's notifications and a set of node visitors that query and change the
 * tree. Each public event keeps its handlers in a private delegate field through custom add and
 * remove accessors. A matching Notify method invokes that field only when at least one handler is
 * attached. The nested TreeListOperation classes are meant to be run by the DevExpress node
 * iterator, which calls Execute on each visited node and asks NeedsVisitChildren whether to
 * descend into that node's children. Collecting visitors fill a list that the caller reads through
 * a property after the run, while the others set Checked, Visible or Expanded on the nodes they
 * visit.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Net.Security;
using System.Windows.Forms;

using FENROBEX.Client.Winform.Utils;
using static FENROBEX.Client.Winform.Utils.TreeObject;
using FENROBEX.Server.Common.Proxy;

using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Nodes;

#endregion Using Directives

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public partial class ucMainTreeList : UserControl
    {
        #region Events

        // The handlers of the events below (their custom accessors keep them here).
        private NotifyTreeChanged__delegate cd;
        private NotifyTreeLoadFinished__delegate ce;
        private ComponentSelectionChangedHandler cf;
        private ComponentFocusChangedHandler cg;
        private ContextMenuItemActivatedHandler ch;
        private ColumnSelectionChanged__delegate ci;
        private eColumnToolTipChanged__delegate cj;
        private eErrorLoadingTree__delegate ck;
        private eCheckedBoxCheckedChanged__delegate cl;
        private NotifyNoCheckboxesChecked__delegate cm;
        private NotifySecurityEnabledWithoutSSL__delegate cn;
        private NotifySslPolicyErrors__delegate co;

        public event NotifyTreeChanged__delegate eTreeChanged
        {
            add { cd += value; }
            remove { cd -= value; }
        }

        /// <summary>
        /// The null check matters because invoking a delegate field with no subscribers throws a
        /// NullReferenceException; every Notify method below follows the same pattern.
        /// </summary>
        private void NotifyTreeChanged()
        {
            if (cd != null)
            {
                cd();
            }
        }

        public event NotifyTreeLoadFinished__delegate eTreeLoadFinished
        {
            add { ce += value; }
            remove { ce -= value; }
        }

        private void NotifyTreeLoadFinished()
        {
            if (ce != null)
            {
                ce();
            }
        }

        public event ComponentSelectionChangedHandler eComponentSelectionChanged
        {
            add { cf += value; }
            remove { cf -= value; }
        }

        /// <summary>
        /// Handlers receive the caller's list itself, so a handler that changes it changes the
        /// caller's copy too.
        /// </summary>
        private void NotifyComponentSelectionChanged(List<object> SelectedComponents)
        {
            if (cf != null)
            {
                cf(SelectedComponents);
            }
        }

        public event ComponentFocusChangedHandler eComponentFocusChanged
        {
            add { cg += value; }
            remove { cg -= value; }
        }

        private void NotifyComponentFocusChanged(object FocusedComponent)
        {
            if (cg != null)
            {
                cg(FocusedComponent);
            }
        }

        public event ContextMenuItemActivatedHandler eContextMenuItemActivated
        {
            add { ch += value; }
            remove { ch -= value; }
        }

        /// <summary>
        /// Protected rather than private, so derived controls can raise this event as well;
        /// handlers always receive this control as the sender argument.
        /// </summary>
        protected void NotifyContextMenuItemActivated(object Sender, ColumnOperations Op, List<object> SelectedComponents)
        {
            if (ch != null)
            {
                ch(this, Op, SelectedComponents);
            }
        }

        public event ColumnSelectionChanged__delegate eColumnSelectionChanged
        {
            add { ci += value; }
            remove { ci -= value; }
        }

        private void NotifyColumnSelectionChanged(ColumnHeaders Column, object Component)
        {
            if (ci != null)
            {
                ci(Column, Component);
            }
        }

        /// <summary>
        /// The tooltip notification carries the node object, the column and the new text, in that
        /// order.
        /// </summary>
        private void NotifyColumnToolTipChanged(object node, ColumnHeaders column, string ToolTip)
        {
            if (cj != null)
            {
                cj(node, column, ToolTip);
            }
        }

        public event eColumnToolTipChanged__delegate eColumnToolTipChanged
        {
            add { cj += value; }
            remove { cj -= value; }
        }

        private void NotifyErrorLoadingTree()
        {
            if (ck != null)
            {
                ck();
            }
        }

        public event eErrorLoadingTree__delegate eErrorLoadingTree
        {
            add { ck += value; }
            remove { ck -= value; }
        }

        private void NotifyCheckedBoxCheckedChanged(string physicalName, string virtualName)
        {
            if (cl != null)
            {
                cl(physicalName, virtualName);
            }
        }

        public event eCheckedBoxCheckedChanged__delegate eCheckedBoxCheckedChanged
        {
            add { cl += value; }
            remove { cl -= value; }
        }

        private void NotifyNoCheckboxesChecked(bool noCheckboxes)
        {
            if (cm != null)
            {
                cm(noCheckboxes);
            }
        }

        public event NotifyNoCheckboxesChecked__delegate eNoCheckboxesChecked
        {
            add { cm += value; }
            remove { cm -= value; }
        }

        public event NotifySecurityEnabledWithoutSSL__delegate eSecurityEnabledWithoutSSL
        {
            add { cn += value; }
            remove { cn -= value; }
        }

        /// <summary>
        /// Reports the server's physical name together with the proxy binding in use, so handlers
        /// can tell which connection runs with security but without SSL.
        /// </summary>
        private void NotifySecurityEnabledWithoutSSL(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            if (cn != null)
            {
                cn(serverPhysicalName, binding);
            }
        }

        public event NotifySslPolicyErrors__delegate eSslPolicyErrors
        {
            add { co += value; }
            remove { co -= value; }
        }

        /// <summary>
        /// Passes the server address and the SslPolicyErrors flags unchanged; the flags may combine
        /// several errors.
        /// </summary>
        private void NotifySslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            if (co != null)
            {
                co(serverUri, policyErrors);
            }
        }

        #endregion Events

        #region public TreeQueries

        /// <summary>
        /// Sets Checked to one fixed value on every node whose column 1 value, as a string, is
        /// among the given keys; CheckedNodes lists the nodes that were set, whether to true or to
        /// false.
        /// </summary>
        public class SetCheckedSelectedTreeNodesOperation : TreeListOperation
        {
            private Dictionary<string, string> _selectedKeys;
            private List<TreeListNode> _SetNodes;

            private bool _CheckNodes;
            public SetCheckedSelectedTreeNodesOperation(Dictionary<string, string> selectedNodeKeys, bool check)
            {
                // The keys are copied into a private dictionary because Execute removes them as
                // they match; without the copy the caller's dictionary would be emptied.
                _selectedKeys = new Dictionary<string, string>();
                _SetNodes = new List<TreeListNode>();

                foreach (KeyValuePair<string, string> kvp in selectedNodeKeys)
                {
                    _selectedKeys.Add(kvp.Key, kvp.Value);

                }
                _CheckNodes = check;
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null)
                {
                    // Column 1 holds the node's key, so every visited node needs a value there.
                    string key = node.GetValue(1).ToString();
                    // Each key is used once: with keys {A, B} and nodes A, A2 (also keyed A) and
                    // B, node A is set and A is removed, so A2 is skipped and B is set, giving
                    // CheckedNodes = [A, B].
                    if (!_SetNodes.Contains(node) && _selectedKeys.ContainsKey(key))
                    {
                        node.Checked = _CheckNodes;
                        _SetNodes.Add(node);
                        _selectedKeys.Remove(key);
                    }

                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get { return _SetNodes; }
            }

            /// <summary>
            /// Always true, so the whole tree is searched rather than stopping after the keys run
            /// out.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }
        /// <summary>
        /// Hides or shows uncheckebd nodes
        /// </summary>
        public class HideOrShowUnselectedNodes : TreeListOperation
        {
            /// <summary>
            /// The node that stays visible regardless of its checked state.
            /// </summary>
            private TreeListNode _RootNode;
            private bool _IsHidden;

            public HideOrShowUnselectedNodes(TreeListNode RootNode, bool hideNode)
            {
                _RootNode = RootNode;
                _IsHidden = hideNode;
            }
            /// <summary>
            /// Nodes without a string physical name, or whose name contains a colon, are hidden
            /// whatever the flag says. Checked nodes are never changed by this visitor.
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                object obj = node.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());

                if (!(obj is string))
                {
                    node.Visible = false;
                    return;
                }

                if (((string)obj).Contains(":"))
                {
                    node.Visible = false;
                    return;
                }

                // Components are looked up by the physical name stored on the node's top-level
                // root plus the node's own name, so each subtree resolves against its own root.
                string physicalName = (string)node.RootNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                string logicalName = (string)obj;

                SolsaVelRecord record = null;
                // The bool result is ignored; only the record's type matters below, and a null
                // record fails the SolsaVelSiteRecord test.
                FENROBEXRepository.Instance.TryGetComponent(physicalName, logicalName, out record);

                // The given root and any site record stay visible, so hiding unchecked nodes still
                // leaves the tree's structure in view.
                if (node == _RootNode || record is SolsaVelSiteRecord)
                {
                    node.Visible = true;
                    return;
                }

                // With hideNode true an unchecked node is hidden, with false it is shown again, so
                // two runs with opposite flags undo each other.
                if (_IsHidden && !node.Checked)
                {
                    node.Visible = false;
                }
                if (!_IsHidden && !node.Checked)
                {
                    node.Visible = true;
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Visitor used to recursively collect all checked nodes of
        /// an openned tree.
        /// </summary>
        public class GetCheckedTreeNodesOperation : TreeListOperation
        {
            private TreeListNode _RootNode;
            private List<TreeListNode> _CheckedNodes;

            public GetCheckedTreeNodesOperation(TreeListNode RootNode)
            {
                _RootNode = RootNode;
                _CheckedNodes = new List<TreeListNode>();
            }
            /// <summary>
            /// Every checked node counts, the root included, in the order the iterator visits them.
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                if (node.Checked)
                {
                    _CheckedNodes.Add(node);
                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get { return _CheckedNodes; }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Visitor used to recursively find a node containing either a specific physical name or a Job.
        /// </summary>
        public class TreeListOperationFindNodeByPhysicalName : TreeListOperation
        {
            /// <summary>
            /// Stays null when no node matches, so callers must check Node for null.
            /// </summary>
            private TreeListNode _FoundNode = null;
            private TreeListColumn _Column;
            private object _Obj;

            /// <summary>
            /// Creates a search operation
            /// </summary>
            /// <param name="Column">The column to search (physical name or job id (which are ints))</param>
            /// <param name="obj">The value to search for, either a string for physical names or an int for Job Ids</param>
            public TreeListOperationFindNodeByPhysicalName(TreeListColumn Column, object obj)
            {
                _FoundNode = null;
                _Column = Column;

                _Obj = obj;
            }

            /// <summary>
            /// Only column 1 is compared. A string that parses as an int is treated as a job id:
            /// "42" matches a node whose value is the int 42, not the string "42".
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                object obj = node.GetValue(1);
                if (obj == null)
                {
                    return;
                }

                int JobID;
                if (_Obj is string && int.TryParse((string)_Obj, out JobID))
                {
                    if (obj is int && (int)obj == JobID)
                    {
                        _FoundNode = node;
                    }
                }
                else if (obj is String && _Obj is String) // component physical Name is requested
                {
                    if (((string)obj == (string)_Obj))
                    {
                        _FoundNode = node;
                    }
                }
                else if (obj is Int32 && _Obj is Int32) // job node is requested
                {
                    if ((int)obj == (int)_Obj)
                    {
                        _FoundNode = node;
                    }
                }
            }

            /// <summary>
            /// Once a match is found, the children of any further node are no longer visited.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return (_FoundNode == null);
            }

            public TreeListNode Node
            {
                get { return _FoundNode; }
            }
        }

        /// <summary>
        /// Visitor used to recursively collect all visible nodes
        /// that have the given node as an ancestor
        /// </summary>
        public class CollectChildNodesOperation : TreeListOperation
        {
            private TreeListNode parentNode;
            private List<TreeListNode> childNodes;

            public CollectChildNodesOperation(TreeListNode parentNode)
            {
                this.parentNode = parentNode;
                childNodes = new List<TreeListNode>();
            }
            /// <summary>
            /// Collects visible descendants at any depth, not only direct children, because
            /// HasAsParent tests the whole ancestor chain.
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                if (node.Visible && node.HasAsParent(parentNode))
                {
                    childNodes.Add(node);
                }
            }

            /// <summary>
            /// The whole tree is walked and filtered by ancestry, so the visitor can be run from
            /// the tree's top without knowing where the parent sits.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }

            public List<TreeListNode> ChildNodes
            {
                get { return childNodes; }
            }
        }

        /// <summary>
        /// Visitor used to recursively collect all visible job nodes of
        /// an openned tree.
        /// </summary>
        public class CollectVisibleTreeJobsOperation : TreeListOperation
        {
            private List<TreeListNode> _VisibleNodes;

            public CollectVisibleTreeJobsOperation()
            {
                _VisibleNodes = new List<TreeListNode>();
            }
            /// <summary>
            /// Each visited node must carry a TreeNodeType in Tag; a null Tag would throw when
            /// unboxed. The Contains check keeps the list free of duplicates if the same instance
            /// runs more than once.
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                if (node.Visible && (TreeNodeType)node.Tag == TreeNodeType.Job && !_VisibleNodes.Contains(node))
                {
                    VisibleNodes.Add(node);
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
            
            public List<TreeListNode> VisibleNodes
            {
                get { return _VisibleNodes; }
            }
        }

        /// <summary>
        /// Visitor used to recursively collect all visible FENROBEX of an openned tree.
        /// </summary>
        public class CollectVisibleTreeNodesOperation : TreeListOperation
        {
            private List<TreeListNode> _VisibleNodes;

            public CollectVisibleTreeNodesOperation()
            {
                _VisibleNodes = new List<TreeListNode>();
            }

            /// <summary>
            /// Unlike the job visitor, nodes without a Tag are skipped, so the tree may mix tagged
            /// and untagged nodes here.
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                if (node.Tag != null)
                {
                    // Only the node, site and server kinds are collected; jobs and folders are
                    // ignored even when visible.
                    if ((node.Visible) && ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXNode
                        || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXSite
                        || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXServer))
                    {
                        string nodeName = (string)node.GetValue(1);
                        if (!_VisibleNodes.Contains(node))
                        {
                            VisibleNodes.Add(node);
                        }
                        
                    }
                }

            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }

            public List<TreeListNode> VisibleNodes
            {
                get { return _VisibleNodes; }
            }

        }
        /// <summary>
        /// Visitor used to recursively collect all expanded FENROBEX of an openned tree.
        /// </summary>
        public class CollectExpandedTreeNodesOperation : TreeListOperation
        {
            private List<TreeListNode> _ExpandedNodes;

            public CollectExpandedTreeNodesOperation()
            {
                _ExpandedNodes = new List<TreeListNode>();
            }

            /// <summary>
            /// Collects nodes of the listed kinds that are both expanded and visible, for example
            /// to restore expansion later with SetExpandedTreeNodesOperation.
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                if (node.Tag != null)
                {
                    if ((node.Expanded) && ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXNode
                        || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXSite
                        || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXServer
                        || (TreeNodeType)node.Tag == TreeNodeType.JobsFolder
                        || (TreeNodeType)node.Tag == TreeNodeType.TemplatesFolder))
                    {
                        string nodeName = (string)node.GetValue(1);
                        if (node.Visible)
                        {
                            if (!_ExpandedNodes.Contains(node))
                            {
                                _ExpandedNodes.Add(node);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Children of a collapsed node are not visited, so an expanded node under a collapsed
            /// parent is not collected.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                if (node.Expanded)
                    return true;

                return false;
            }

            public List<TreeListNode> ExpandedNodes
            {
                get { return _ExpandedNodes; }
            }

        }

        /// <summary>
        /// Visitor to recursively expand all nodes contained in passed list.
        /// </summary>
        public class SetExpandedTreeNodesOperation : TreeListOperation
        {
            private List<TreeListNode> _ExpandedNodes;

            /// <summary>
            /// The caller's list is held by reference, not copied, so changing it before the run
            /// changes which nodes are expanded.
            /// </summary>
            public SetExpandedTreeNodesOperation(List<TreeListNode> nodes)
            {
                _ExpandedNodes = nodes;
            }

            /// <summary>
            /// Matching uses List.Contains, so the list must hold the tree's current node objects;
            /// nodes rebuilt since they were collected will not be found.
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                if (_ExpandedNodes.Contains(node))
                {
                    node.Expanded = true;
                }
            }

            /// <summary>
            /// All nodes are visited, including those under collapsed parents, so a listed node can
            /// be marked expanded while its parent stays collapsed.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Visitor to recursively show all nodes whose type is in the
        /// passed list and hide all others.
        /// </summary>
        public class ShowNodesOperation : TreeListOperation
        {
            private List<TreeListNode> _VisibleNodes;
            private TreeListNode _Root;
            private List<TreeNodeType> _NodeTypes;

            /// <summary>
            /// The types are copied, so later changes to the caller's list do not affect a run.
            /// </summary>
            public ShowNodesOperation(TreeListNode root, List<TreeNodeType> nodeTypes)
            {
                _Root = root;
                _VisibleNodes = new List<TreeListNode>();
                _NodeTypes = new List<TreeNodeType>();
                _NodeTypes.AddRange(nodeTypes);
            }

            /// <summary>
            /// Each node is judged only by its own Tag, the root included, so a shown child may sit
            /// under a hidden parent. Every visited node must carry a TreeNodeType in Tag.
            /// </summary>
            public override void Execute(TreeListNode node)
            {
                if (_NodeTypes.Contains((TreeNodeType)node.Tag))
                {
                    // The Contains check stops a second run of the same instance from listing a
                    // node twice, while its visibility is still set again.
                    if (!_VisibleNodes.Contains(node))
                    {
                        VisibleNodes.Add(node);
                    }                    
                    node.Visible = true;
                }
                else
                {
                    node.Visible = false;
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }

            public override bool CanContinueIteration(TreeListNode node)
            {
                return base.CanContinueIteration(node);
            }

            public List<TreeListNode> VisibleNodes
            {
                get { return _VisibleNodes; }
            }

        }

        #endregion
    }
} 
