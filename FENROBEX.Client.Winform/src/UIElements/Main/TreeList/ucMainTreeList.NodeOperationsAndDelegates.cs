/*
 * Declares, inside the partial ucMainTreeList control, the enums that name menu operations,
 * columns, views, cell styles and record types. It also declares a set of TreeListOperation
 * visitors, two small holder classes and the delegate signatures the control exposes. Each visitor
 * derives from TreeListOperation, so a tree walk calls Execute on every node it reaches and asks
 * NeedsVisitChildren whether to descend. Some visitors only change a node's Visible or Expanded
 * flag. Others also gather nodes into a list or dictionary that the caller reads through a
 * property after the walk. None of them clears what it gathered, so reusing one instance across
 * walks keeps adding to the same collection.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Net.Security;
using System.ServiceModel;

using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraTreeList.Columns;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraLayout;

using FENROBEX.Logger;
using FENROBEX.Client.Winform.Utils;
using static FENROBEX.Client.Winform.Utils.TreeObject;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Proxy;

using FENROBEX.SMS;
using System.ServiceProcess;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public partial class ucMainTreeList : UserControl
    {
        /// <summary>
        /// Members take implicit values counting up from 0 in declaration order (AddNodes is 0,
        /// UpgradeAll is 1), so inserting or reordering a member changes the number of every member
        /// after it.
        /// </summary>
        public enum ColumnOperations
        {
            AddNodes,
            UpgradeAll,
            Rename,
            Config,
            ExpandBranch,
            CollapseBranch,
            LogViewerFTP,
            LogViewerDataCoordinator,
            LogViewerDatabase,
            CopyLink,
            OpenOutputFolder,
            OpenIE,
            OpenFTP,
            IPSetup,
            FTPScheduleOperation,
            FTPFoldersSetup,
            FTPOpenIncomingFolder,
            DCFoldersSetup,
            DCDefineTimeOfInterestInterval,
            DCOpenIncomingFolder,
            DCOpenBadFilesFolder,
            DCOpenDataBackupFolder,
            DCConfigureService,
            DBLoginSetup,
            DBConfigureService,
            DBSizeLimitationSetup,
            DBStatisticsReport,
            AddServer,
            CreateDatabase,
            AddNode,
            AddSite,
            Delete,
            ImportComponents,
            Upgrade,
            Enable,
            Disable,
            NotificationsManager,
            Refresh,
            EnableSecurity,
            LogViewer,
            ModifyDBConnection,
            AddJob,
            ModifyJob,
            DeleteJob,
            RerunTask,
            StopJob,
            EventLog,
            EventViewer,
            AddTemplate,
            ModifyTemplate,
            DeleteTemplate,
            ResetPQZIPFiles,
            ResetPQZIPFolders,
            FTPEnable,
            FTPDisable,
            FTPForceConnection,
            FTPRefresh,
            DCEnable,
            DCDisable,
            DCForceFileParseAttempt,
            DCModifyDataChannelsConf,
            DCRecalculateData,
            DCSwapParametersData,
            DCAddFactorToParameters,
            DCRefresh,
            DBEnable,
            DBDisable,
            DBBackup,
            DBRestore,
            DBTruncateData,
            DBReindex,
            DBRefresh,
            DBDeleteLogEntries
            ,
            LogIn,
            LogOut,
            LogOutDiscardCredentials,
            SwitchUser,
            UserManager,
            RestartServer
            ,
            ConnectToServer,
            DisconnectFromServer
            ,
            ChangeCommunicationBinding
            ,
            RunComponentsWizard
            ,
            ClearPopups
        }
        #region Delegates declaration
        /// <summary>
        /// Member names double as column field names: CollectAllNodesWithSamePhysicalName reads a
        /// cell with GetValue(ColumnHeaders.ComponentPhysicalName.ToString()), so renaming a member
        /// changes the key that is looked up.
        /// </summary>
        public enum ColumnHeaders
        {
            Components,
            ComponentPhysicalName,
            FileFetcher_DeviceIP,
            FileFetcher_ServiceStatus,
            DataCoordinator_ServiceStatus,
            DAL_DatabaseStatus,
            JobStatus,
            LastOperation,
            NextOperation,
            LastResult,
            // Names the server and other parts use.
            EventTriggerCount,
            JobAssociateJob
        }

        /// <summary>
        /// Gathers hidden nodes at Level 1, the direct children of top-level nodes, but only when
        /// the type given is SolsaVelNodeRecord or SolsaVelSiteRecord; for any other type nothing
        /// is collected.
        /// </summary>
        public class CollectInvisibleTreeNodesOperation : TreeListOperation
        {
            /// <summary>
            /// Filled during the walk and read through InisibleNodes afterwards.
            /// </summary>
            private List<TreeListNode> _InvisibleNodes;
            private Type _DataType;

            public CollectInvisibleTreeNodesOperation(Type compType)
            {
                _InvisibleNodes = new List<TreeListNode>();
                _DataType = compType;
            }
            public override void Execute(TreeListNode node)
            {
                if (!node.Visible)
                {
                    #region MyRegion

                    // Both record types apply the same test, so a hidden top-level node (Level 0)
                    // or a hidden deeper node (Level 2 and below) is never added.
                    if (_DataType == typeof(SolsaVelNodeRecord))
                    {
                        if (node.Level == 1)
                        {
                            _InvisibleNodes.Add(node);
                        }
                    }
                    else if (_DataType == typeof(SolsaVelSiteRecord))
                    {
                        if (node.Level == 1)
                        {
                            _InvisibleNodes.Add(node);
                        }
                    }

                    #endregion
                }
            }


            /// <summary>
            /// Returning true makes the walk descend into every node, so hidden Level 1 nodes under
            /// every top-level node are reached.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }

            public List<TreeListNode> InisibleNodes
            {
                get { return _InvisibleNodes; }
            }
        }

        /// <summary>
        /// Keeps the first child level and hides everything below it. Top-level nodes (Level 0) are
        /// left untouched, and any type other than the two record types leaves the tree unchanged.
        /// </summary>
        public class ShowOnlyFirstLevelTreeNodesOperation : TreeListOperation
        {
            private List<TreeListNode> _Nodes;

            private Type _DataType;

            public ShowOnlyFirstLevelTreeNodesOperation(Type compType)
            {
                _Nodes = new List<TreeListNode>();

                _DataType = compType;
            }
            public override void Execute(TreeListNode node)
            {
                // For node records every Level 1 node is collected, visible or not.
                if (_DataType == typeof(SolsaVelNodeRecord))
                {
                    if (node.Level == 1)
                    {
                        _Nodes.Add(node);
                    }
                    else if (node.Level >= 1)
                    {
                        node.Visible = false;
                    }
                }
                else if (_DataType == typeof(SolsaVelSiteRecord))
                {
                    if (node.Level == 1)
                    {
                        // For site records a Level 1 node that is already hidden stays hidden and
                        // is left out of Nodes, unlike the node-record branch.
                        if (node.Visible)
                        {
                            _Nodes.Add(node);
                        }
                    }
                    else if (node.Level >= 1)
                    {
                        node.Visible = false;
                    }
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }

            public List<TreeListNode> Nodes
            {
                get { return _Nodes; }
            }
        }

        /// <summary>
        /// Reverses the filtering above in a type-specific way, and does nothing for any other
        /// type.
        /// </summary>
        public class MakeVisibleTreeNodesOperation : TreeListOperation
        {
            private Type _DataType;
            public MakeVisibleTreeNodesOperation(Type compType)
            {
                _DataType = compType;
            }

            public override void Execute(TreeListNode node)
            {
                // For node records the first child level is hidden and every other level is shown:
                // a Level 0 node becomes visible, a Level 1 node hidden and a Level 2 node
                // visible.
                if (_DataType == typeof(SolsaVelNodeRecord))
                {
                    if (node.Level == 1)
                    {
                        node.Visible = false;
                    }
                    else
                    {
                        node.Visible = true;
                    }
                }
                else if (_DataType == typeof(SolsaVelSiteRecord))
                {
                    // For site records every hidden node is shown and no node is hidden.
                    if (!node.Visible)
                    {
                        node.Visible = true;
                    }
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }


        /// <summary>
        /// Maps a node Id to its parent's Id for every node whose parent is neither null nor the
        /// root passed in. Visibility is not checked. For a tree R (Id 0) → A (Id 1) → B (Id 2), A
        /// is skipped because its parent is R, and B adds 2→1.
        /// </summary>
        public class CollectVisibleNodesThatHaveAParentNotServer : TreeListOperation
        {
            private TreeListNode _RootNode;
            private Dictionary<int, int> _IndexOfHasParentNodes;

            public CollectVisibleNodesThatHaveAParentNotServer(TreeListNode RootNode)
            {
                _RootNode = RootNode;
                _IndexOfHasParentNodes = new Dictionary<int, int>();
            }

            public override void Execute(TreeListNode node)
            {
                // Top-level nodes have no parent and are skipped here.
                if (node.ParentNode != null)
                {
                    if (node.ParentNode != _RootNode)
                    {
                        // Dictionary.Add throws ArgumentException on a duplicate key, so an Id
                        // visited twice by the same instance, for example in a second walk, makes
                        // Execute throw.
                        _IndexOfHasParentNodes.Add(node.Id, node.ParentNode.Id);
                    }
                }

            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }   

            public Dictionary<int, int> DictionaryOfIndices
            {
                get { return _IndexOfHasParentNodes; }
            }
        }

        /// <summary>
        /// Hides every node the walk reaches at any level; Execute does not read the stored root,
        /// so that root is hidden as well if the walk reaches it.
        /// </summary>
        public class HideVisibleTreeNodesOperation : TreeListOperation
        {
            private TreeListNode _RootNode;

            public HideVisibleTreeNodesOperation(TreeListNode RootNode)
            {
                _RootNode = RootNode;
            }

            public override void Execute(TreeListNode node)
            {
                if (node.Visible)
                {
                    node.Visible = false;
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }


        /// <summary>
        /// Hides each visited node that is not the given root, compared by reference.
        /// </summary>
        public class HideAllRootsNotEqualToGivenRootOperation : TreeListOperation
        {
            private TreeListNode _RootNode;

            public HideAllRootsNotEqualToGivenRootOperation(TreeListNode RootNode)
            {
                _RootNode = RootNode;
            }

            public override void Execute(TreeListNode node)
            {
                if (node != _RootNode)
                {
                    node.Visible = false;
                }
            }

            /// <summary>
            /// Returning false stops the walk from descending, so only the nodes the walk starts on
            /// are tested, and children keep their own Visible flags.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return false;
            }
        }


        /// <summary>
        /// Shows every hidden node and records exactly those nodes, so AllNodes afterwards lists
        /// only the nodes whose state this walk changed.
        /// </summary>
        public class ShowAllNodesOperation : TreeListOperation
        {
            private List<TreeListNode> _AllNodes;
            public ShowAllNodesOperation()
            {
                _AllNodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                if (!node.Visible)
                {
                    _AllNodes.Add(node);
                    node.Visible = true;
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }

            public List<TreeListNode> AllNodes
            {
                get { return _AllNodes; }
            }
        }

        /// <summary>
        /// Collects node, site and server entries whose ComponentPhysicalName cell equals the given
        /// name. The comparison is ordinal and case-sensitive, and a null cell matches only a null
        /// name.
        /// </summary>
        public class CollectAllNodesWithSamePhysicalName : TreeListOperation
        {
            private List<TreeListNode> _Nodes;
            private string _PhysicalName;

            public CollectAllNodesWithSamePhysicalName(string physicalName)
            {
                _PhysicalName = physicalName;
                _Nodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                // Tag is unboxed as TreeNodeType, so every visited node must carry that enum in
                // Tag; a null Tag or one of another type makes the cast throw.
                if ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXNode || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXSite || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXServer)
                {
                    // The cast requires the cell to hold a string or null; any other value type
                    // throws.
                    string op = (string)node.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                    if (op == _PhysicalName)
                    {
                        _Nodes.Add(node);
                    }
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }

            public List<TreeListNode> SimilarNodes
            {
                get { return _Nodes; }
            }
        }

        /// <summary>
        /// Expands or collapses the given node and the deeper nodes under the same top-level
        /// ancestor. Nodes at the given node's own level are left alone, except the given node
        /// itself.
        /// </summary>
        public class ExpandCollapseNode : TreeListOperation
        {
            private TreeListNode _Root;
            private bool _Expand;

            public ExpandCollapseNode(TreeListNode node, bool expand)
            {
                _Root = node;
                _Expand = expand;
            }

            public override void Execute(TreeListNode node)
            {
                if(_Expand)
                {
                    // The test compares only level and top-level ancestor, not descent. If the
                    // given node sits at Level 1, a sibling at Level 1 is skipped, but that
                    // sibling's Level 2 children are expanded too.
                    if(node.Level >= _Root.Level && _Root.RootNode == node.RootNode)
                    {
                        if (_Root.Id == node.Id)
                        {
                            node.Expanded = true;
                        }
                        else
                        {
                            if (_Root.Level == node.Level)
                            {
                                return;
                            }
                            else
                            {
                                node.Expanded = true;
                            }
                        }
                    }
                }
                else
                {
                    // Same selection as the expand branch, setting Expanded to false instead.
                    if (node.Level >= _Root.Level && _Root.RootNode == node.RootNode)
                    {
                        if(_Root.Id == node.Id)
                        {
                            node.Expanded = false;
                        }
                        else
                        {
                            if(_Root.Level == node.Level)
                            {
                                return;
                            }
                            else
                            {
                                node.Expanded = false;
                            }
                        }
                    }
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Groups the source and target records of a drag together with the physical names of their
        /// parents.
        /// </summary>
        private class DragAndDropObject
        {
            public SolsaVelRecord SourceNode;
            public SolsaVelRecord TargetNode;
            public string ParentSourcePhysicalName;
            public string ParentTargetPhysicalName;
        }

        /// <summary>
        /// Because this is a class, an instance passed through ShowMessage_delegate is shared with
        /// the caller, so a Result set inside the invoked method is visible once the call returns.
        /// </summary>
        private class MessageResult
        {
            public DialogResult Result;
        }

        /// <summary>
        /// Members take implicit values in declaration order, from NodesSitesView at 0 to
        /// ComponentsView at 6.
        /// </summary>
        public enum TreeListView
        {
            NodesSitesView,
            JobsView,
            All,
            SingleSiteNodes,
            // Names the server and other parts use.
            NodesAndSitesView,
            AllComponents,
            ComponentsView
        }

        enum TreeListSort
        {
            Ascending,
            Descending
        }

        public delegate void TreeLoadData__delegate();

        public delegate void TreeItemLoadData__delegate(string rootPhysicalName);

        /// <summary>
        /// These private signatures carry no parameters, or only a physical name and deleted flag,
        /// so calls of this shape can be invoked through Invoke or BeginInvoke.
        /// </summary>
        private delegate void BuildTreeList__delegate();
        private delegate void RefreshTreelist__delegate();
        private delegate void ClearNodes__delegate();
        private delegate void RefreshItem__delegate(string physicalName, bool isDeleted);
        /// <summary>
        /// Carries the target node, the column to update, a progress amount as double and the new
        /// cell value as object.
        /// </summary>
        private delegate void UpdateTreeListColumnValue__delegate(TreeListNode Node, ColumnHeaders Col, double Progress, object ObjectVal);
        public delegate void eErrorLoadingTree__delegate();

        public delegate void eColumnToolTipChanged__delegate(object node, ColumnHeaders column, string ToolTip);

        public delegate void eCheckedBoxCheckedChanged__delegate(string physicalName, string virtualName);

        private delegate void ShowForm_delegate(frmModalFormBase frm);

        /// <summary>
        /// Returns void; the chosen DialogResult travels back through the MessageResult argument
        /// instead.
        /// </summary>
        private delegate void ShowMessage_delegate(string text, string title, MessageBoxIcon icon, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton, MessageResult result);

        public delegate void SetSelectedComponents__delegate(List<object> LastSelectedComponents);
        private delegate void SetSelectedNodes__delegate();
        /// <summary>
        /// The only delegate here that returns a value: the TreeListNode matching the component
        /// passed in.
        /// </summary>
        private delegate TreeListNode SetFocusedComponent__delegate(object SelectedComponent);

        public delegate void NotifyTreeChanged__delegate();

        public delegate void NotifyTreeLoadFinished__delegate();

        public delegate void SaveTreeListStatus__delegate();

        public delegate void SaveTreeListVisibleComponents__delegate();

        public delegate void SaveSelectedNodes__delegate();

        public delegate void NotifyServerDatabaseMissing__delegate();

        public delegate void ColumnSelectionChanged__delegate(ColumnHeaders Column, object Component);

        public delegate void NotifyNoCheckboxesChecked__delegate(bool noCheckboxes);

        /// <summary>
        /// Reports the server address together with the SslPolicyErrors flags raised while
        /// validating its certificate.
        /// </summary>
        public delegate void NotifySslPolicyErrors__delegate(Uri serverUri, SslPolicyErrors policyErrors);

        /// <summary>
        /// Pairs a server's physical name with the FENROBEXProxyFactory binding it was reached
        /// over.
        /// </summary>
        public delegate void NotifySecurityEnabledWithoutSSL__delegate(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding);

        public delegate void ComponentFocusChangedHandler(object FocusedComponent);

        public delegate void ComponentSelectionChangedHandler(List<object> SelectedComponents);

        /// <summary>
        /// Passes the sender, the ColumnOperations member that was chosen and the components
        /// selected at that moment.
        /// </summary>
        public delegate void ContextMenuItemActivatedHandler(object Sender, ColumnOperations Op, List<object> SelectedComponents);


        /// <summary>
        /// Default is declared last, so its value is 4, while Normal is 0.
        /// </summary>
        public enum CellStatusStyle
        {
            Normal,
            Disabled,
            Attention,
            Error,
            // Names the server and other parts use.
            Default
        }

        public enum RecordType
        {
            Node,
            Site,
            Job,
            Template
        }
        #endregion
    }
}
