/*
 * Shows a DevExpress tree of servers, sites and nodes taken from FENROBEXRepository, and lets the
 * user tick components and give each one a user group ID, which builds a map from component
 * physical name to group ID. OnLoad loads the state images, creates the columns and calls
 * LoadData. LoadData rebuilds the tree through BuildTreeList and the recursive
 * BuildTreeListBranch, creates one group lookup editor per server in FillUpGroups, then ticks the
 * nodes listed in AssociatedComponents. The check handler and the group editor handlers share the
 * _CheckedNodes dictionary, keep a child's group ID from going above its parent's, and raise
 * eComponentSelectionChanged after each change. PrimarySecurityServer must be set before loading,
 * because BuildTreeList uses it to choose which servers to show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Columns;
using FENROBEX.Client.Winform.Properties;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main.UserComponentAccessTreeList
{
    public class ucUserComponentAccessTreeList : ucBase
    {
        #region Members
        /// <summary>
        /// The enum names are used as both the Name and the FieldName of the columns. The
        /// positional value arrays passed to AppendNode follow the order in which CreateTreeColumns
        /// creates the columns (name at index 0, physical name at 1), not the order of this enum.
        /// Selection never gets a column.
        /// </summary>
        enum ColumnHeaders
        {
            Selection,
            ComponentPhysicalName,
            ComponentName,
            UserGroup
        }

        /// <summary>
        /// Each name is the key of an image in _StateImageList, and nodes find their state image
        /// with IndexOfKey on that key.
        /// </summary>
        enum StateImage
        {
            Node,
            Site,
            Server,
            Empty
        }

        #region delegates
        /// <summary>
        /// Used by LoadData to marshal the rebuild onto the UI thread with Invoke.
        /// </summary>
        delegate void LoadData__delegate();
        /// <summary>
        /// Signature of eComponentSelectionChanged. It passes no arguments, so subscribers must
        /// read AssociatedComponents or CheckedNodes to see what changed.
        /// </summary>
        public delegate void NotifyComponentSelectionChanged__delegate();
        /// <summary>
        /// Used by UpdateTreeListColumnValue to run the cell write on the UI thread.
        /// </summary>
        delegate void UpdateTreeListColumnValue__delegate(TreeListNode Node, ColumnHeaders Col, object ObjectVal);
        #endregion

        /// <summary>
        /// Group IDs from the server: lower means more rights, so 1 outranks 2 and a child's ID may
        /// never be above its parent's.
        /// </summary>
        private const int VIEW_GROUP_ID = 2;
        /// <summary>
        /// When a ticked parent holds this ID, unticking one of its children ticks it again and
        /// keeps it at this ID, and ShowingEditor does not open the child's group editor.
        /// </summary>
        private const int ADMINISTRATOR_GROUP_ID = 1;
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl pnlFill;
        private DevExpress.XtraTreeList.TreeList componentTreeList;

        /// <summary>
        /// Assigned to the tree as its StateImageList in the constructor and filled by LoadImages,
        /// so the enum keys resolve to indexes.
        /// </summary>
        private ImageList _StateImageList;
        /// <summary>
        /// Holds one lookup editor per server physical name. FillUpGroups rebuilds it, and
        /// CustomNodeCellEdit picks an editor by the physical name of the node's top-level
        /// ancestor.
        /// </summary>
        private Dictionary<string, RepositoryItemLookUpEdit> _RepositoryItems;
        /// <summary>
        /// Maps the physical name of each ticked component to its group ID. AssociatedComponents
        /// and CheckedNodes return this same object, so outside readers see edits live, and a
        /// dictionary passed to the AssociatedComponents setter becomes the one the handlers write
        /// to.
        /// </summary>
        private Dictionary<string, int> _CheckedNodes;
        /// <summary>
        /// Two columns, UserGroupName and UserGroupID. It is filled only once, from the first
        /// server FillUpGroups visits, and later reloads reuse it because it is never reset to
        /// null. If that first server has no groups, the table stays empty.
        /// </summary>
        private DataTable _GroupsTable;
        /// <summary>
        /// BuildTreeList shows only servers whose SECURITY_FENROBEX_PRIMARY status equals this
        /// record's PhysicalName.
        /// </summary>
        private SolsaVelServerRecord _PrimarySecurityServer;

        #region Event region
        /// <summary>
        /// Raised at the end of every check change and every group edit.
        /// </summary>
        public event NotifyComponentSelectionChanged__delegate eComponentSelectionChanged;
        #endregion
        #endregion

        #region Lifetime
        /// <summary>
        /// Disposes the components container when disposing and it exists, then lets the base class
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a borderless panel that fills the control and holds the tree, and hooks
        /// CustomNodeCellEdit and ShowingEditor. AfterCheckNode is hooked in the constructor
        /// instead, so that ReadOnly can remove and add it again.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlFill = new DevExpress.XtraEditors.PanelControl();
            this.componentTreeList = new DevExpress.XtraTreeList.TreeList();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.componentTreeList)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFill.Controls.Add(this.componentTreeList);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 0);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(443, 393);
            this.pnlFill.TabIndex = 0;
            // 
            // componentTreeList
            // 
            this.componentTreeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.componentTreeList.Location = new System.Drawing.Point(0, 0);
            this.componentTreeList.Name = "componentTreeList";
            this.componentTreeList.OptionsView.ShowCheckBoxes = true;
            this.componentTreeList.Size = new System.Drawing.Size(443, 393);
            this.componentTreeList.TabIndex = 2;
            this.componentTreeList.CustomNodeCellEdit += new DevExpress.XtraTreeList.GetCustomNodeCellEditEventHandler(this.componentTreeList_CustomNodeCellEdit);
            this.componentTreeList.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.componentTreeList_ShowingEditor);
            // 
            // ucUserComponentAccessTreeList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlFill);
            this.Name = "ucUserComponentAccessTreeList";
            this.Size = new System.Drawing.Size(443, 393);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.componentTreeList)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Creates the image list and both dictionaries before any data is loaded. AfterCheckNode
        /// is subscribed here, and the ReadOnly setter removes or adds this same handler.
        /// </summary>
        public ucUserComponentAccessTreeList()
        {
            InitializeComponent();
            componentTreeList.OptionsView.ShowCheckBoxes = true;
            _StateImageList = new ImageList();
            componentTreeList.StateImageList = _StateImageList;
            _RepositoryItems = new Dictionary<string, RepositoryItemLookUpEdit>();
            _CheckedNodes = new Dictionary<string, int>();
            componentTreeList.OptionsView.ShowIndicator = false;
            componentTreeList.AfterCheckNode += new NodeEventHandler(componentTreeList_AfterCheckNode);
            _GroupsTable = null;
        }

        /// <summary>
        /// The order matters. Images must exist before nodes look up their state-image indexes, and
        /// the columns must exist before AppendNode maps its positional values onto them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            LoadImages();
            CreateTreeColumns();
            LoadData();
        }

        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
        }

        /// <summary>
        /// Guards the clear-and-refill of _RepositoryItems in FillUpGroups.
        /// </summary>
        private object _RepositoryItemLock = new object();
        #endregion

        #region Methods
        /// <summary>
        /// Adds the images in enum order under their enum names. It runs once from OnLoad, and a
        /// second call would add the same keys again.
        /// </summary>
        private void LoadImages()
        {
            _StateImageList.Images.Add(StateImage.Node.ToString(), Resources.G4k_32x321);
            _StateImageList.Images.Add(StateImage.Site.ToString(), Resources.Site_32x321);
            _StateImageList.Images.Add(StateImage.Server.ToString(), Resources.black_server);
            _StateImageList.Images.Add(StateImage.Empty.ToString(), Resources.EmptyIcon);
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread, Invoke blocks the caller until the
        /// rebuild has finished on the UI thread.
        /// </summary>
        public void LoadData()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new LoadData__delegate(LoadData__thread));
                return;
            }
            else
            {
                LoadData__thread();
            }
        }

        /// <summary>
        /// Clears and rebuilds the whole tree inside an unbound load. Groups are filled after the
        /// nodes exist, and user data comes last because FillUpUserData finds nodes by their hidden
        /// physical name. The finally block ends the unbound load and resumes layout even if a step
        /// throws.
        /// </summary>
        private void LoadData__thread()
        {
            this.SuspendLayout();
            componentTreeList.BeginUnboundLoad();
            try
            {
                componentTreeList.Nodes.Clear();
                BuildTreeList();
                FillUpGroups();
                componentTreeList.ExpandAll();              
                FillUpUserData();
            }
            finally
            {
                componentTreeList.EndUnboundLoad();
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// After this call, every repository item change rebuilds the whole tree through LoadData,
        /// which marshals to the UI thread when needed.
        /// </summary>
        public void ActivateRepositoryListener()
        {
            FENROBEXRepository.Instance.eItemRepositoryChanged += new FENROBEXRepository.NotifyItemRepositoryChanged__delegate(Instance_eItemRepositoryChanged);
        }

        /// <summary>
        /// Blanks the UserGroup cell of each node whose physical name is a key in
        /// AssociatedComponents. It does not untick those nodes and does not remove any dictionary
        /// entry.
        /// </summary>
        public void ClearUserData()
        {
            TreeListNode node;

            #region Set all node settings to null
            foreach (KeyValuePair<string, int> node_item in AssociatedComponents)
            {
                ColumnHeaders.ComponentPhysicalName.ToString();
                node = componentTreeList.FindNodeByFieldValue(ColumnHeaders.ComponentPhysicalName.ToString(), node_item.Key);
                if (node != null)
                {
                    node.SetValue(ColumnHeaders.UserGroup.ToString(), null);
                }
            }
            #endregion
        }

        /// <summary>
        /// Every column is created read-only and not editable, except UserGroup, which the group
        /// lookup editor changes. Users cannot move the columns but can resize and sort them.
        /// </summary>
        private void CreateColumn(ColumnHeaders header, string translation)
        {
            TreeListColumn col = componentTreeList.Columns.Add();
            col.Name = header.ToString();
            col.Caption = translation;
            col.FieldName = header.ToString();
            // Count already includes the column just added, so the visible indexes run 1, 2, 3 in
            // the order of creation.
            col.VisibleIndex = componentTreeList.Columns.Count;
            col.OptionsColumn.AllowSize = true;
            col.OptionsColumn.AllowMove = false;
            col.OptionsColumn.AllowSort = true;
            col.OptionsColumn.ReadOnly = true;
            col.OptionsColumn.AllowEdit = false;
            if (header == ColumnHeaders.ComponentPhysicalName)
            {
                // Hidden, but it still holds the physical name that FindNodeByFieldValue, GetValue
                // and the dictionary keys use.
                col.Visible = false;
            }

            if (header == ColumnHeaders.UserGroup)
            {
                col.OptionsColumn.ReadOnly = false;
                col.OptionsColumn.AllowEdit = true;
            }
        }

        /// <summary>
        /// Clears existing columns first so a second load does not duplicate them. The creation
        /// order gives ComponentName index 0 and ComponentPhysicalName index 1, which AppendNode
        /// arrays and GetValue(1) in SetCheckedSelectedTreeNodesOperation rely on.
        /// </summary>
        private void CreateTreeColumns()
        {
            componentTreeList.Columns.Clear();

            CreateColumn(ColumnHeaders.ComponentName, "Component");
            CreateColumn(ColumnHeaders.ComponentPhysicalName, "");
            CreateColumn(ColumnHeaders.UserGroup, "UserGroup");
        }

        /// <summary>
        /// Works in two passes: first it picks the servers that name PrimarySecurityServer as their
        /// primary security server, then it builds a root node with a label for each and expands
        /// its branch. Any exception ends the build quietly and leaves the nodes added so far.
        /// </summary>
        private void BuildTreeList()
        {
            this.componentTreeList.SuspendLayout();
            try
            {
                List<SolsaVelServerRecord> fenrobexServers = new List<SolsaVelServerRecord>();
                List<SolsaVelServerRecord> allServers = FENROBEXRepository.Instance.GetAllServers();
                //First get all SERVER connections
                #region SERVER CONNECTION LOADING
                foreach (SolsaVelServerRecord server in allServers)
                {
                        object val;
                        // Servers that report no SECURITY_FENROBEX_PRIMARY status are left out of
                        // the tree.
                        if (server.TryGetStatus(FENROBEX.Server.Common.Server.ServerParameter.SECURITY_FENROBEX_PRIMARY, out val))
                        {
                            if ((string)val == _PrimarySecurityServer.PhysicalName)
                            {
                                fenrobexServers.Add(server);
                            }
                        }
                   }
                    #endregion
                #region ServerNode - Site - Nodes
                foreach (SolsaVelServerRecord managerServer in fenrobexServers)
                {
                    string serverNameStr = string.Empty;
                    // Default label, kept whenever none of the branches below replaces it. For
                    // example, a server with a live description but security disabled still shows
                    // the remote-root text with its URL.
                    serverNameStr = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeRemoteRoot") + " [" + managerServer.ServerURL.ToString()+ "]";
                    object managerDescription; //This is the Live description stored in the Status area
                    
                    // When a live description is present, it replaces the label only if security
                    // is enabled and login is explicitly not required. The label then shows the
                    // logged-in user, or "admin" when the repository returns no name.
                    if (managerServer.TryGetStatus(FENROBEX.Server.Common.Server.ServerParameter.DESCRIPTION, out managerDescription))
                    {
                        if (managerServer.IsSecurityEnabled == true)
                        {
                            // IsLoginRequired can be null. A null value counts as neither required
                            // nor not required, so the default label stays.
                            if (managerServer.IsLoginRequired != null && managerServer.IsLoginRequired == false)
                            {
                                string username = FENROBEXRepository.Instance.GetServerLoggedInUsername(managerServer.PhysicalName);

                                if (string.IsNullOrEmpty(username))
                                {
                                    username = "admin";
                                }

                                string logginUserInformation = string.Format(LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTree_UserLoggedIn"),
                                                                                                     username);

                                serverNameStr = managerDescription + " [" + logginUserInformation + "]";
                            }
                        }                 
                    }
                    else
                    {
                        // Without a description, the label depends on status. An online server
                        // whose last connection succeeded gets the online text. Other online,
                        // missed-heartbeat, starting and offline servers get the remote-root text,
                        // and any other status keeps the default.
                        if (managerServer.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                        {
                            if (managerServer.IsLastConnectionSuccessful == true)
                            {
                                serverNameStr = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeServerOnLine") + " [" + managerServer.ServerURL + "]";
                            }
                            else
                            {
                                serverNameStr = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeRemoteRoot") + " [" + managerServer.ServerURL + "]";
                            }
                        }
                        else if(managerServer.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.MissedHeartbeat ||
                                managerServer.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Starting ||
                                managerServer.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Offline)
                        {
                            serverNameStr = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeRemoteRoot") + " [" + managerServer.ServerURL + "]"; 
                        }
                    }

                    // Value 0 fills ComponentName and value 1 fills ComponentPhysicalName. A null
                    // parent makes this a top-level node. The Tag tells BuildTreeListBranch to
                    // follow the server path.
                    TreeListNode rootNode = componentTreeList.AppendNode(new object[] { serverNameStr, managerServer.PhysicalName }, null);
                    rootNode.Tag = TreeObject.TreeNodeType.FENROBEXServer;
                    rootNode.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Server.ToString());
                    
                    // The branch builder needs the server's physical name in the hidden column,
                    // because it uses the top-level node's value as the repository key for the
                    // server.
                    BuildTreeListBranch(rootNode);
                    // The branch builder replaces the root with a fresh copy appended last.
                    rootNode = componentTreeList.Nodes[componentTreeList.Nodes.Count - 1];

                    #region REMOTE TREE LOADING
                    // The root and everything under it stay visible only when the manager reports
                    // IsServerRunning false and IsManagerRunning true. Any other combination hides
                    // the root.
                    if (FENROBEXRepository.Instance.GetManager(managerServer.PhysicalName).IsServerRunning == false &&
                        FENROBEXRepository.Instance.GetManager(managerServer.PhysicalName).IsManagerRunning == true)
                    {
                        rootNode.Visible = true;
                    }
                    else
                    {
                        rootNode.Visible = false;
                    }
                   
                    #endregion

                    List<TreeListNode> selectedNodes = new List<TreeListNode>();
                    componentTreeList.Selection.Remove(rootNode);
                    foreach (TreeListNode node in componentTreeList.Selection)
                    {
                        selectedNodes.Add(node);
                    }

                    foreach (TreeListNode treeNode in selectedNodes)
                    {
                        string phyName = treeNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString()).ToString();
                    }
                }
                #endregion
            }
            catch (Exception)
            {
                ;//no need to put on log file
            }
            finally
            {
                this.componentTreeList.ResumeLayout();
            }
        }

        /// <summary>
        /// Takes a placeholder node that carries a name, a physical name and a type Tag, and looks
        /// the component up in the repository. It appends a replacement node with the same tag and
        /// images under the placeholder's parent, deletes the placeholder, and adds children
        /// according to the type. It returns null for a null root, an empty physical name or a
        /// component the repository does not know, and otherwise returns the placeholder reference.
        /// The callers shown do not use the return value.
        /// </summary>
        private TreeListNode BuildTreeListBranch(TreeListNode root)
        {
            #region (root==null)
            if (root == null)
            {
                return null;
            }
            #endregion

            string componentPhysicalName = (string)root.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());

            #region ((string.IsNullOrEmpty( componentPhysicalName))
            if (string.IsNullOrEmpty(componentPhysicalName))
            {
                return null;
            }
            #endregion

            // The repository key for the server is taken from the top-level ancestor, because that
            // node holds the server's physical name.
            string serverPhysicalName = (string)root.RootNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
            SolsaVelRecord treeComponent = null;
            if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, componentPhysicalName, out treeComponent))
            {
                return null;
            }

            Dictionary<string, int> loadedComponents = new Dictionary<string, int>();

            string treeComponentName = string.Empty;

            #region  RENAMING PARENT
            this.componentTreeList.SuspendLayout();
            try
            {
                treeComponentName = string.Empty;
                // A server node keeps the label BuildTreeList computed. Other components show
                // VirtualName, or PhysicalName when VirtualName is null.
                if ((TreeObject.TreeNodeType)root.Tag == TreeObject.TreeNodeType.FENROBEXServer)
                {
                    treeComponentName = (string)root.GetValue(ColumnHeaders.ComponentName.ToString());
                }
                else
                {
                    if (treeComponent.VirtualName == null)
                    {
                        treeComponentName = treeComponent.PhysicalName;
                    }
                    else
                    {
                        treeComponentName = (string)treeComponent.VirtualName;
                    }
                }

                #region ADD CURRENT COMPONENT
                // Appended under the placeholder's own parent, so the replacement takes the last
                // position at that level. BuildTreeList relies on this to find the new root.
                TreeListNode node = componentTreeList.AppendNode(new object[] { treeComponentName, componentPhysicalName }, root.ParentNode);
                node.Tag = (TreeObject.TreeNodeType)root.Tag;

                node.StateImageIndex = root.StateImageIndex;
                node.ImageIndex = root.ImageIndex;
                
                
   
                // The placeholder is removed from the tree, but the code below still reads
                // root.Tag to decide which component type to expand.
                componentTreeList.DeleteNode(root);
                #endregion

                #region ANALYSE COMPONENT TYPE/SPECIAL PRINTING
                //Special Printing first
                if ((TreeObject.TreeNodeType)root.Tag == TreeObject.TreeNodeType.FENROBEXSite)
                {
                    SolsaVelSiteRecord site = (SolsaVelSiteRecord)treeComponent;
                    Dictionary<string, RequestComponentInfo> lComponents = site.LocalComponents;
                    foreach (KeyValuePair<string, RequestComponentInfo> lc in lComponents)
                    {
                        SolsaVelRecord sc = null;
                        if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, lc.Key, out sc))
                        {
                            continue;
                        }

                        if (sc != null)
                        {
                            // Builds the child's access path from the site's path, for example
                            // "A\B" plus "\" plus "C" gives "A\B\C". The record is changed in the
                            // repository, not only in the tree.
                            sc.FullAccessPath = treeComponent.FullAccessPath + "\\" + lc.Key;
                        }

                        TreeListNode lcNode = null;
                        SolsaVelRecord tCom;
                        if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, lc.Key, out tCom))
                        {
                            continue;
                        }

                        // A nested site is expanded recursively. Any record that is not a site
                        // record is treated as a node record.
                        if (tCom is SolsaVelSiteRecord)
                        {
                            lcNode = componentTreeList.AppendNode(new object[] { ((SolsaVelSiteRecord)(tCom)).VirtualName, tCom.PhysicalName }, node);
                            lcNode.Tag = TreeObject.TreeNodeType.FENROBEXSite;
                            lcNode.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Site.ToString());
                            // An ImageIndex of -1 shows no select image, so only the state image
                            // marks the type.
                            lcNode.ImageIndex = -1;
                            BuildTreeListBranch(lcNode);
                            componentTreeList.DeleteNode(lcNode);
                        }
                        else
                        {
                            lcNode = componentTreeList.AppendNode(new object[] { ((SolsaVelNodeRecord)(tCom)).VirtualName, tCom.PhysicalName }, node);
                            lcNode.Tag = TreeObject.TreeNodeType.FENROBEXNode;
                            lcNode.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Node.ToString());
                            lcNode.ImageIndex = -1;
                        }

                        if (lcNode != null)
                        {
                            // A physical name that appears twice makes Add throw. That ends the
                            // whole build through the catch in BuildTreeList.
                            loadedComponents.Add(tCom.PhysicalName, lcNode.Id);
                        }
                    }
                    //Then AGAIN
                    foreach (KeyValuePair<string, RequestComponentInfo> lc in lComponents)
                    {
                        if (lc.Value.LogicalParent != null)
                        {
                            if (loadedComponents.ContainsKey(lc.Value.LogicalParent) == true)
                            {
                                TreeListNode child = componentTreeList.FindNodeByID(loadedComponents[lc.Key]);
                                TreeListNode parent = componentTreeList.FindNodeByID(loadedComponents[lc.Value.LogicalParent]);
                                componentTreeList.MoveNode(child, parent);
                            }
                        }
                    }
                }
                else if ((TreeObject.TreeNodeType)root.Tag == TreeObject.TreeNodeType.FENROBEXServer)
                {
                    SolsaVelServerRecord site = (SolsaVelServerRecord)treeComponent;
                    foreach (string serverLocalComponent in site.LocalComponents)
                    {
                        SolsaVelRecord tCom = null;
                        if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, serverLocalComponent, out tCom) || tCom == null)
                        {
                            continue;
                        }

                        TreeListNode lcNode = null;
                        if (tCom is SolsaVelSiteRecord)
                        {
                            lcNode = componentTreeList.AppendNode(new object[] { ((SolsaVelSiteRecord)(tCom)).VirtualName, tCom.PhysicalName }, node);
                            lcNode.Tag = TreeObject.TreeNodeType.FENROBEXSite;
                            lcNode.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Site.ToString());
                            lcNode.ImageIndex = -1;
                        }
                        else
                        {
                            lcNode = componentTreeList.AppendNode(new object[] { ((SolsaVelNodeRecord)(tCom)).VirtualName, tCom.PhysicalName }, node);
                            lcNode.Tag = TreeObject.TreeNodeType.FENROBEXNode;
                            lcNode.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Node.ToString());
                            lcNode.ImageIndex = -1;
                        }

                        if (lcNode != null)
                        {
                            loadedComponents.Add(serverLocalComponent, lcNode.Id);
                        }
                    }
                    //Then AGAIN
                    site.LocalComponents.ForEach(serverLocalComponent =>
                    {
                        SolsaVelRecord solsaVelRecord = null;
                        if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, serverLocalComponent, out solsaVelRecord))
                        {
                            return;
                        }
                        if (solsaVelRecord is SolsaVelSiteRecord)
                        {
                            Dictionary<string, RequestComponentInfo> lComponents = ((SolsaVelSiteRecord)solsaVelRecord).LocalComponents;

                            foreach (KeyValuePair<string, RequestComponentInfo> lc in lComponents)
                            {
                                if (loadedComponents.ContainsKey(lc.Key))
                                {
                                    SolsaVelRecord childComponentRecord = null;
                                    if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, lc.Key, out childComponentRecord))
                                    {
                                        // Returning inside the lambda stops only the current
                                        // site's remaining children. The ForEach goes on with the
                                        // next server component.
                                        return;
                                    }
                                    if (childComponentRecord != null)
                                    {
                                        childComponentRecord.FullAccessPath = solsaVelRecord.FullAccessPath + "\\" + lc.Key;
                                    }

                                    if (lc.Value.LogicalParent != null && loadedComponents.ContainsKey(lc.Value.LogicalParent) == true)
                                    {
                                        TreeListNode child = componentTreeList.FindNodeByID(loadedComponents[lc.Key]);
                                        TreeListNode parent = componentTreeList.FindNodeByID(loadedComponents[lc.Value.LogicalParent]);
                                        componentTreeList.MoveNode(child, parent);
                                    }
                                    else
                                    {
                                        TreeListNode child = componentTreeList.FindNodeByID(loadedComponents[lc.Key]);
                                        TreeListNode parent = componentTreeList.FindNodeByID(loadedComponents[solsaVelRecord.PhysicalName]);
                                        componentTreeList.MoveNode(child, parent);
                                    }
                                }
                            }
                        }
                    });
                }
                else if ((TreeObject.TreeNodeType)root.Tag == TreeObject.TreeNodeType.FENROBEXNode)
                {
                    string localComponentText = (string)(((SolsaVelNodeRecord)(treeComponent))[FENROBEX.Server.Common.Node.NodeParameter.NAME]);
                    if (!string.IsNullOrEmpty(localComponentText))
                    {
                        UpdateTreeListColumnValue(root, ColumnHeaders.ComponentName, localComponentText);
                    }
                }
                #endregion
            }
            finally
            {
                this.componentTreeList.ResumeLayout();
            }
            #endregion
            return root;
        }

        /// <summary>
        /// Rebuilds one lookup editor for every server in the repository, not only the servers
        /// shown in the tree. Each editor shows group names and stores group IDs. A server physical
        /// name that appears twice makes Add throw.
        /// </summary>
        private void FillUpGroups()
        {
            //The issue is that we are the ones trying to create a RepositoryItem
            //we need it if we are trying to paint the tree
            lock (_RepositoryItemLock)
            {
                _RepositoryItems.Clear();
                List<SolsaVelServerRecord> servers = FENROBEXRepository.Instance.GetAllServers();
                foreach (SolsaVelServerRecord server in servers)
                {
                    Dictionary<int, string> groups = server.GetUserGroups();

                    if (_GroupsTable == null)
                    {
                        _GroupsTable = new DataTable();
                        DataColumn col = new DataColumn("UserGroupName", typeof(string));
                        _GroupsTable.Columns.Add(col);
                        col = new DataColumn("UserGroupID", typeof(Int32));
                        _GroupsTable.Columns.Add(col);

                        foreach (KeyValuePair<int, string> group in groups)
                        {
                            Int32 groupID = group.Key;
                            // Only the text before the first ':' is shown, so "Name:more" is
                            // displayed as "Name". A value without ':' is shown whole.
                            string[] groupName = group.Value.Split(':');
                            _GroupsTable.Rows.Add(new object[] { groupName[0], groupID });
                        }
                    }

                    RepositoryItemLookUpEdit look = new RepositoryItemLookUpEdit();
                    // EditValueChanged spreads a chosen group to the node's descendants, and Enter
                    // narrows the list to groups the parent allows.
                    look.EditValueChanged += new EventHandler(look_EditValueChanged);
                    look.Enter += new EventHandler(look_Enter);
                    look.NullText = string.Empty;
                    look.ShowHeader = false;
                    look.ShowFooter = false;
                    look.ShowLines = false;
                    look.ShowPopupShadow = false;
                    look.BestFitMode = BestFitMode.BestFit;
                    look.PopupFormMinSize = new Size(10, 10);
                    int col1 = look.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("UserGroupName"));
                    int col2 = look.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo("UserGroupID"));
                    // The ID column stays in the editor so it can serve as ValueMember, but it is
                    // hidden from the drop-down.
                    look.Columns[col2].Visible = false;

                    // Each editor gets its own copy of the table, so nothing done to one editor's
                    // data source changes _GroupsTable.
                    DataTable clone = _GroupsTable.Copy();
                    look.DataSource = clone;
                    look.ValueMember = "UserGroupID";
                    look.DisplayMember = "UserGroupName";

                    _RepositoryItems.Add(server.PhysicalName, look);
                }
            }
        }

        /// <summary>
        /// Ticks each node whose physical name is a key in AssociatedComponents and writes its
        /// group ID into the cell. Entries with no matching node are skipped but stay in the
        /// dictionary.
        /// </summary>
        private void FillUpUserData()
        {
            TreeListNode node;
            string physicalName;
            foreach (KeyValuePair<string, int> node_item in AssociatedComponents)
            {
                physicalName = ColumnHeaders.ComponentPhysicalName.ToString();
                node = componentTreeList.FindNodeByFieldValue(ColumnHeaders.ComponentPhysicalName.ToString(), node_item.Key);
                if (node != null)
                {
                    node.Checked = true;
                    node.SetValue(ColumnHeaders.UserGroup.ToString(), node_item.Value);
                }
            }
        }

        #region 2 way binding functions
        /// <summary>
        /// Writes one cell on the UI thread. From another thread, Invoke blocks until the write is
        /// done.
        /// </summary>
        private void UpdateTreeListColumnValue(TreeListNode Node, ColumnHeaders Col, object ObjectVal)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateTreeListColumnValue__delegate(UpdateTreeListColumnValue__thread), Node, Col, ObjectVal);
                                
            }
            else
            {               
                UpdateTreeListColumnValue__thread(Node, Col, ObjectVal);               
            }
             
        }

        private void UpdateTreeListColumnValue__thread(TreeListNode Node, ColumnHeaders Col, object ObjectVal)
        {
            Node.SetValue(Col.ToString(), ObjectVal);
        }
        #endregion
        #endregion

        #region Event handler
        /// <summary>
        /// Rebuilds the whole tree.
        /// </summary>
        private void Instance_eRepositoryChanged()
        {
            LoadData();
        }

        /// <summary>
        /// Any repository item change rebuilds the whole tree. LoadData moves the work to the UI
        /// thread when needed.
        /// </summary>
        private void Instance_eItemRepositoryChanged(object sender, RepositoryItemEventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Runs when the user picks a group in the focused row's editor, and writes that ID into
        /// the focused node. It then spreads the ID to every descendant: one with no group is
        /// ticked and takes the ID, one with a higher ID (fewer rights) is lowered to it, and one
        /// with a lower ID keeps its own. For example, choosing 1 lowers a child at 2 to 1. After
        /// that it records the node in _CheckedNodes and notifies subscribers.
        /// </summary>
        private void look_EditValueChanged(object sender, EventArgs e)
        {
            if(sender is LookUpEdit == false)
            {
                return;
            }

            TreeListNode node = componentTreeList.FocusedNode;
            LookUpEdit look = sender as LookUpEdit;
            Int32 editvalue = (Int32)look.EditValue;
            node.SetValue(ColumnHeaders.UserGroup.ToString(), editvalue);

            #region Get Parent and set
            string phyName = (string)node.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());

            #region Get All node children and set values on any child node value < editvalue to provide a null child to parent equation
            // The iterator visits every node in the tree, and the operation keeps only those that
            // have the edited node as an ancestor at any depth.
            GetAllNodeChildrenNodes nodeOps = new GetAllNodeChildrenNodes(node);
            this.componentTreeList.NodesIterator.DoOperation(nodeOps);

            List<TreeListNode> childrenNodes = nodeOps.ChildrenNodes;

            foreach (TreeListNode childrenNode in childrenNodes)
            {
                object childNodeValue = childrenNode.GetValue(ColumnHeaders.UserGroup.ToString());
                if (childNodeValue == null)
                {
                    childrenNode.Checked = true;
                    childrenNode.SetValue(ColumnHeaders.UserGroup.ToString(), editvalue);
                    string childPhyName = (string)childrenNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                    _CheckedNodes[childPhyName] = editvalue;
                }
                else
                {
                    Int32 intValue = (Int32)childNodeValue;
                    if (intValue > editvalue)
                    {
                        childrenNode.SetValue(ColumnHeaders.UserGroup.ToString(), editvalue);
                    }
                    // Descendants that already had a group follow the edited node's check state.
                    childrenNode.Checked = node.Checked;
                    string childPhyName = (string)childrenNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                    if (_CheckedNodes.ContainsKey(childPhyName))
                    {
                        // The dictionary value is only ever lowered here, matching the rule that a
                        // child's ID may not be above its parent's.
                        if (_CheckedNodes[childPhyName] > editvalue)
                        {
                            _CheckedNodes[childPhyName] = editvalue;
                        }
                    }
                    else
                    {
                        _CheckedNodes[phyName] = editvalue;
                    }
                }
            }
            #endregion
            // The edited node's own entry is set or added with the new ID, whether or not it
            // existed before.
            if (_CheckedNodes.ContainsKey(phyName))
            {
                _CheckedNodes[phyName] = editvalue;
            }
            else
            {
                _CheckedNodes.Add(phyName, editvalue);
            }


            #endregion

            // Subscribers are told after the tree cells and the dictionary are both up to date.
            NotifyComponentSelectionChanged();
        }

        /// <summary>
        /// Before the list opens, a non-server node is offered only groups whose ID is not above
        /// its parent's, so it can never be given fewer rights than the parent.
        /// </summary>
        private void look_Enter(object sender, EventArgs e)
        {
            // Only a lookup editor is handled. It is the in-place UserGroup editor of the focused
            // row.
            if (sender is LookUpEdit == false)
            {
                return;
            }
            
            LookUpEdit look = sender as LookUpEdit;
            TreeListNode node = componentTreeList.FocusedNode;

            // The data source is left unchanged when the parent is unticked, the node is unticked,
            // or no group has been chosen yet.
            if (node.ParentNode != null && node.ParentNode.Checked == false)
            {
                return;
            }

            if (node.Checked == false)
            {               
                return;
            }
            if (look.EditValue == null)
            {
                return;
            }

            Int32 editValGroup = (Int32)look.EditValue;

            // For a node that is not a server, rows with an ID above the parent's are removed from
            // a fresh copy. For example, with a parent at 2 and groups 1, 2 and 3, the list offers
            // only 1 and 2.
            if((TreeObject.TreeNodeType)node.Tag != TreeObject.TreeNodeType.FENROBEXServer)
            {
               
                TreeListNode parentNode = node.ParentNode;
                // This cast needs the parent to hold a group ID. The checks above have already
                // made sure the parent is ticked.
                Int32 parentVal = (Int32)parentNode.GetValue(ColumnHeaders.UserGroup.ToString());
            
                DataTable clone = _GroupsTable.Copy();
                // The rows are copied into an array first, because removing rows from the
                // collection while enumerating it would throw.
                DataRow[] arrayRows = new DataRow[clone.Rows.Count];
                clone.Rows.CopyTo(arrayRows, 0);

                foreach (DataRow row in arrayRows)
                {
                    if ((Int32)row["UserGroupID"] > parentVal)
                    {
                        clone.Rows.Remove(row);
                    }
                }

                look.Properties.DataSource = clone;
            }
            else
            {
                // A server node is offered every group, and its editor is bound to the shared
                // table itself rather than a copy.
                look.Properties.DataSource = _GroupsTable;
                look.Properties.ValueMember = "UserGroupID";
                look.Properties.DisplayMember = "UserGroupName";
            }                             
        }

        /// <summary>
        /// When a node is ticked, it takes the group of its nearest ticked ancestor below the
        /// server. If there is none, it takes the server's group when the server is ticked, and
        /// otherwise VIEW_GROUP_ID. It then ticks all descendants, giving VIEW_GROUP_ID to those
        /// not yet in _CheckedNodes. When a node is unticked, its entry and cell are cleared,
        /// except under a ticked administrator parent, which ticks it again at
        /// ADMINISTRATOR_GROUP_ID. Descendants are not unticked.
        /// </summary>
        private void componentTreeList_AfterCheckNode(object sender, NodeEventArgs e)
        {
            #region Checking nodes
            string nodePhyName = (string)e.Node.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());

            if (e.Node.Checked == true)
            {
                string serverPhyName = (string)e.Node.RootNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                string parentPhyKey = string.Empty;
                if(e.Node.ParentNode != null)
                {
                    parentPhyKey = (string)e.Node.ParentNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                }
                TreeListNode parentNode = e.Node.ParentNode;
                bool parentFound = false;
                // The walk goes up one level at a time and stops at the first ancestor found in
                // _CheckedNodes, or at the server node. For example, if C sits under B under A
                // under the server and B is recorded with 1, then C gets 1.
                while (parentNode != null && parentPhyKey != serverPhyName)
                {
                    if (_CheckedNodes.ContainsKey(parentPhyKey))
                    {
                        // a parentnode exists and was checked
                        _CheckedNodes[nodePhyName] = _CheckedNodes[parentPhyKey];
                        e.Node.SetValue(ColumnHeaders.UserGroup.ToString(), _CheckedNodes[nodePhyName]);
                        parentFound = true;
                        break;
                    }
                    parentNode = parentNode.ParentNode;
                    if (parentNode == null)
                    {
                        break;
                    }

                    parentPhyKey = (string)parentNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                }

                if (parentFound == false)
                {
                    // This is reached when the walk got to the server node, which includes a
                    // direct child of the server, whose loop never runs. A ticked server passes
                    // its group down. A server that is not ticked gives the default view group.
                    if (parentNode != null && parentPhyKey == serverPhyName)
                    {
                        //If a physical component was directly tagged don't change the value carried over
                        //on the first child node
                        if (_CheckedNodes.ContainsKey(serverPhyName))
                        {
                            _CheckedNodes[nodePhyName] = _CheckedNodes[serverPhyName];
                            e.Node.SetValue(ColumnHeaders.UserGroup.ToString(), _CheckedNodes[nodePhyName]);
                        }
                        else
                        {
                            _CheckedNodes[nodePhyName] = VIEW_GROUP_ID;
                            e.Node.SetValue(ColumnHeaders.UserGroup.ToString(), _CheckedNodes[nodePhyName]);
                        }
                    }
                    else
                    {
                        // No parent at all means the ticked node is the server itself, so it gets
                        // the view group.
                        _CheckedNodes[nodePhyName] = VIEW_GROUP_ID;
                        e.Node.SetValue(ColumnHeaders.UserGroup.ToString(), _CheckedNodes[nodePhyName]);
                    }
                }

                CheckAllParentNodeChildNode nodeOps = new CheckAllParentNodeChildNode(e.Node);
                this.componentTreeList.NodesIterator.DoOperation(nodeOps);
                // Descendants that already had an entry keep their group. Only newly ticked ones
                // get VIEW_GROUP_ID.
                foreach (TreeListNode newNode in nodeOps.CheckedNodes)
                {
                    string newPhyName = (string)newNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                    if (_CheckedNodes.ContainsKey(newPhyName))
                    {
                        continue;
                    }

                    _CheckedNodes[newPhyName] = VIEW_GROUP_ID;
                    newNode.SetValue(ColumnHeaders.UserGroup.ToString(), VIEW_GROUP_ID);
                }

                if (_CheckedNodes.Count == 0)
                {
                    object val = e.Node.GetValue(3);
                    if (val != null)
                    {
                        Int32 lastVal = (Int32)val;
                        _CheckedNodes[nodePhyName] = lastVal;
                        e.Node.Checked = true;
                    }
                    else
                    {
                        e.Node.SetValue(ColumnHeaders.UserGroup.ToString(), VIEW_GROUP_ID);
                        _CheckedNodes[nodePhyName] = VIEW_GROUP_ID;
                    }
                }
            }
            else
            {
                TreeListNode parentNode = e.Node.ParentNode;

                // A node under a parent has to respect the parent's rights: under a ticked
                // administrator parent the untick is reversed, and otherwise the node loses its
                // group and its entry.
                if (parentNode != null)
                {
                    HasCheckedChildren nodeOps = new HasCheckedChildren(e.Node);
                    this.componentTreeList.NodesIterator.DoOperation(nodeOps);

                    if (parentNode.Checked == true)
                    {
                        string nodeNewPhyName = (string)parentNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                        if(_CheckedNodes.ContainsKey(nodeNewPhyName) && _CheckedNodes[nodeNewPhyName] == ADMINISTRATOR_GROUP_ID)
                        {
                            e.Node.Checked = true;
                            _CheckedNodes[nodePhyName] = ADMINISTRATOR_GROUP_ID;
                        }
                        else
                        {
                            e.Node.Checked = false;
                            e.Node.SetValue(ColumnHeaders.UserGroup.ToString(), null);
                            _CheckedNodes.Remove(nodePhyName);
                        }
                    }
                    else
                    {
                        e.Node.SetValue(ColumnHeaders.UserGroup.ToString(), null);
                        e.Node.Checked = false;
                        _CheckedNodes.Remove(nodePhyName);
                    }
                }
                else
                {
                    // A top-level server node is simply removed from the map and its cell blanked.
                    _CheckedNodes.Remove(nodePhyName);
                    e.Node.SetValue(ColumnHeaders.UserGroup.ToString(), null);
                }
            }

            // Raised after both the tick and the untick paths.
            NotifyComponentSelectionChanged();
            #endregion
        }

        /// <summary>
        /// Gives the UserGroup cell the lookup editor of the node's server, found by the top-level
        /// ancestor's physical name. If that name is empty, the node's own physical name is used,
        /// and with neither the default editor stays. Other columns keep their default editor.
        /// </summary>
        private void componentTreeList_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e)
        {           
            if (e.Column.Name != ColumnHeaders.UserGroup.ToString())
            {
                return;
            }
            
            string nodePhyName = (string)e.Node.RootNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());

            if (string.IsNullOrEmpty(nodePhyName))
            {
                nodePhyName = (string)e.Node.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
                if (string.IsNullOrEmpty(nodePhyName))
                {
                    return;
                }
            }

            e.RepositoryItem = _RepositoryItems[nodePhyName];
            e.RepositoryItem.NullText = "";
        }

        /// <summary>
        /// Decides whether the group editor may open. A top-level node opens only when it is
        /// ticked. A child of a ticked parent whose group is ADMINISTRATOR_GROUP_ID never opens.
        /// Any other child opens only when it is ticked itself.
        /// </summary>
        private void componentTreeList_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string nodeParentPhyName = string.Empty;
            TreeListNode parentNode = null;
            TreeListNode node = componentTreeList.FocusedNode;
            parentNode = componentTreeList.FocusedNode.ParentNode;
            
            if (parentNode != null)
            {
                nodeParentPhyName = (string) parentNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());
            }

            if (parentNode == null)
            {
                if (node.Checked == false)
                {
                    e.Cancel = true;
                    return;
                }
                e.Cancel = false;
                return;
            }

            if (parentNode.Checked == true)
            {
                // A ticked parent is expected to hold a group ID, which the check handler sets
                // whenever it ticks a node.
                Int32 parentVal = (Int32)parentNode.GetValue(ColumnHeaders.UserGroup.ToString());
                if (parentVal == ADMINISTRATOR_GROUP_ID)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    if (node.Checked == false)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            else
            {
                if (node.Checked == false)
                {
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region Control Contract
        /// <summary>
        /// Returns and replaces the live dictionary rather than a copy, so after the setter the
        /// caller's own dictionary receives later edits. The tree shows the new entries only on the
        /// next LoadData, through FillUpUserData.
        /// </summary>
        public Dictionary<string, int> AssociatedComponents
        {
            get
            {
                return _CheckedNodes;
            }

            set
            {
                _CheckedNodes = value;
            }
        }

        /// <summary>
        /// The same dictionary as AssociatedComponents. Outside code can read it but cannot replace
        /// it through this property.
        /// </summary>
        public Dictionary<string, int> CheckedNodes
        {
            get { return _CheckedNodes; }
            private set { _CheckedNodes = value; }
        }

        /// <summary>
        /// The getter is the inverse of the tree's Editable option. The setter also hides the
        /// checkboxes and the focus highlight, and removes or adds the AfterCheckNode handler so
        /// that ticks are not processed while the control is read-only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return !componentTreeList.OptionsBehavior.Editable;
            }
            set
            {
                componentTreeList.OptionsBehavior.Editable = !value;
                componentTreeList.OptionsSelection.EnableAppearanceFocusedRow = !value;
                componentTreeList.OptionsSelection.EnableAppearanceFocusedCell = !value;
                componentTreeList.OptionsView.ShowCheckBoxes = !value;
                if (value)
                {
                    this.componentTreeList.AfterCheckNode -= new NodeEventHandler(this.componentTreeList_AfterCheckNode);
                }
                else
                {
                    this.componentTreeList.AfterCheckNode += new NodeEventHandler(this.componentTreeList_AfterCheckNode);
                }
            }
        }

        /// <summary>
        /// Read by BuildTreeList during each load. Changing it does not rebuild the tree until
        /// LoadData runs again.
        /// </summary>
        public SolsaVelServerRecord PrimarySecurityServer
        {
            get
            {
                return _PrimarySecurityServer;
            }
            set
            {
                _PrimarySecurityServer = value;
            }
        }
        #endregion

        #region Tree list operation classes
        /// <summary>
        /// Ticks every descendant of the given node at any depth and collects them. AfterCheckNode
        /// uses the list to give new descendants a default group.
        /// </summary>
        public class CheckAllParentNodeChildNode : TreeListOperation
        {
            private List<TreeListNode> _CheckedNodes;
            private TreeListNode _Parent;

            public CheckAllParentNodeChildNode(TreeListNode parent)
            {
                _CheckedNodes = new List<TreeListNode>();
                _Parent = parent;
            }

            public override void Execute(TreeListNode node)
            {
                // HasAsParent is false for the node itself, so the starting node is neither ticked
                // again nor listed.
                if (node != null && node.HasAsParent(_Parent))
                {
                    node.Checked = true;
                    _CheckedNodes.Add(node);
                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get
                {
                    return _CheckedNodes;
                }
            }

            /// <summary>
            /// Returning true makes the iterator go into every branch, so descendants at any depth
            /// are tested.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// The reverse of the previous operation: it ticks and collects every ancestor of the given
        /// node.
        /// </summary>
        public class CheckAllChildNodeParentNodes : TreeListOperation
        {
            private List<TreeListNode> _CheckedNodes;
            private TreeListNode _Child;

            public CheckAllChildNodeParentNodes(TreeListNode child)
            {
                _CheckedNodes = new List<TreeListNode>();
                _Child = child;
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null && _Child.HasAsParent(node))
                {
                    node.Checked = true;
                    _CheckedNodes.Add(node);
                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get { return _CheckedNodes; }
            }

            /// <summary>
            /// The whole tree is walked, because ancestors can sit at any level above the child.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Sets the check state of the nodes whose physical name is a key in the given map, with
        /// each key used at most once. If two nodes share a physical name, only the first one
        /// visited is changed.
        /// </summary>
        public class SetCheckedSelectedTreeNodesOperation : TreeListOperation
        {
            private Dictionary<string, string> _selectedKeys;
            private List<TreeListNode> _SetNodes;
            private bool _CheckNodes;

            public SetCheckedSelectedTreeNodesOperation(Dictionary<string, string> selectedNodeKeys, bool check)
            {
                // The keys are copied so that removing matched keys does not change the caller's
                // dictionary.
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
                    // Index 1 is the hidden ComponentPhysicalName column, given the column order
                    // in CreateTreeColumns.
                    string nodePhyName = ((object)node.GetValue(1)).ToString();
                    if (!_SetNodes.Contains(node) &&
                        _selectedKeys.ContainsKey(nodePhyName))
                    {
                        node.Checked = _CheckNodes;
                        _SetNodes.Add(node);
                        // Removing the matched key keeps a later node with the same physical name
                        // from being changed too.
                        _selectedKeys.Remove(nodePhyName);
                    }
                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get
                {
                    return _SetNodes;
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Collects every descendant of the given node without changing any state.
        /// look_EditValueChanged uses the list to spread a chosen group downward.
        /// </summary>
        public class GetAllNodeChildrenNodes : TreeListOperation
        {
            private TreeListNode _RootNode;
            private List<TreeListNode> _ChildrenNodes;

            public GetAllNodeChildrenNodes(TreeListNode rootNode)
            {
                _RootNode = rootNode;
                _ChildrenNodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                // The root itself is excluded, because a node is not its own parent.
                if (node != null && node.HasAsParent(_RootNode))
                {
                    _ChildrenNodes.Add(node);
                }
            }

            public List<TreeListNode> ChildrenNodes
            {
                get
                {
                    return _ChildrenNodes;
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Collects every ancestor of the given node, from any level, without changing any state.
        /// </summary>
        public class GetAllNodeParentNodes : TreeListOperation
        {
            private TreeListNode _ChildNode;
            private List<TreeListNode> _ParentsNodes;

            public GetAllNodeParentNodes(TreeListNode childNode)
            {
                _ChildNode = childNode;
                _ParentsNodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null && _ChildNode.HasAsParent(node))
                {
                    _ParentsNodes.Add(node);
                }
            }

            public List<TreeListNode> ParentsNodes
            {
                get
                {
                    return _ParentsNodes;
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Collects the ticked descendants of the given node. HasCheckedChilds is true when at
        /// least one was found.
        /// </summary>
        public class HasCheckedChildren : TreeListOperation
        {
            private TreeListNode _RootNode;
            private List<TreeListNode> _ChildNodes;

            public HasCheckedChildren(TreeListNode root)
            {
                _RootNode = root;
                _ChildNodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null && node.HasAsParent(_RootNode) && node.Checked == true)
                {
                    _ChildNodes.Add(node);
                }
            }

            public bool HasCheckedChilds
            {
                get
                {
                    return _ChildNodes.Count > 0;
                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Does nothing when no one has subscribed.
        /// </summary>
        private void NotifyComponentSelectionChanged()
        {
            if (eComponentSelectionChanged != null)
            {
                eComponentSelectionChanged();
            }
        }
    }
}
