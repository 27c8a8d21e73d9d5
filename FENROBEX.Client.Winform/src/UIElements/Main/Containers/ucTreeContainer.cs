/*
 * Places a tree list in the left panel and a map in the right panel of a split container, and
 * passes most public calls straight through to the tree. The two children are kept in step: a
 * selection change in the tree reloads the map, and picking an item on the map focuses the
 * matching component in the tree. Events from both children are caught in the constructor and
 * raised again as this control's own events, so the owning form subscribes only here. Showing,
 * hiding or maximizing a panel goes through SetPanelCollapsed. Each of those calls first sets
 * _IsSplitterCollapsing, which the collapsing handler reads and clears to tell code-driven changes
 * from splitter drags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceModel;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;

using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Client.Winform.UIElements.Main.Map;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.Properties;
using static FENROBEX.Client.Winform.Utils.TreeObject;
using FENROBEX.Server.Common.Proxy;
using System.Net.Security;


namespace FENROBEX.Client.Winform.UIElements.Main.Containers
{ 
    public partial class ucTreeContainer : ucPanelContainerBase
    {
        #region Private declarations
        /// <summary>
        /// Backing value for ParentFormWidth; it is only stored and returned here, never used in
        /// any layout.
        /// </summary>
        private int _ParentFormWidth;
        /// <summary>
        /// Set to true just before every code-driven SetPanelCollapsed call and cleared by
        /// splitContainerControl1_SplitGroupPanelCollapsing once a collapse is allowed. While it is
        /// false, that handler treats a collapse as a splitter drag and may cancel it, so any new
        /// collapse or expand call must set it first.
        /// </summary>
        private bool _IsSplitterCollapsing;
        #endregion

        #region Constructors
        /// <summary>
        /// Subscribes to the children's events, so the control works without Initialize; Initialize
        /// adds language, the repository listener and the first data load.
        /// </summary>
        public ucTreeContainer()
        {
            // Must run before the subscriptions below, because it is what creates treeList and
            // Map.
            InitializeComponent();
            // Starts as false, so until a method requests a change every collapse is handled as
            // user-driven.
            _IsSplitterCollapsing = false;
            this.Map.eMapItemSelected += new ucMap.NotifyMapItemSelected__delegate(Map_eMapItemSelected);
            this.Map.eOpacityLevelChanged += new ucMap.NotifyOpacityLevelChanged__delegate(Map_eOpacityLevelChanged);
            this.Map.eMapUnlocked += new ucMap.NotifyMapUnlockedHandler(Map_eMapUnlocked);
            treeList.eContextMenuItemActivated += new ucMainTreeList.ContextMenuItemActivatedHandler(treeList_eContextMenuItemActivated);
            treeList.eComponentSelectionChanged += new ucMainTreeList.ComponentSelectionChangedHandler(treeList_eComponentSelectionChanged);
            treeList.eColumnSelectionChanged += new ucMainTreeList.ColumnSelectionChanged__delegate(treeList_eColumnSelectionChanged);
            treeList.eColumnToolTipChanged += new ucMainTreeList.eColumnToolTipChanged__delegate(treeList_eColumnToolTipChanged);
            treeList.eTreeChanged += new ucMainTreeList.NotifyTreeChanged__delegate(treeList_eTreeChanged);
            treeList.eTreeLoadFinished += new ucMainTreeList.NotifyTreeLoadFinished__delegate(treeList_eTreeLoadFinished);
            treeList.eServerDatabaseMissing += new ucMainTreeList.NotifyServerDatabaseMissing__delegate(treeList_eServerDatabaseMissing);
            treeList.eSecurityEnabledWithoutSSL += new ucMainTreeList.NotifySecurityEnabledWithoutSSL__delegate(treeList_eSecurityEnabledWithoutSSL);
            treeList.eSslPolicyErrors += new ucMainTreeList.NotifySslPolicyErrors__delegate(treeList_eSslPolicyErrors);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Pure pass-through to the tree's IsParentLockOpen; the container holds no copy of this
        /// value.
        /// </summary>
        public bool IsLockOpen 
        {
            get { return this.treeList.IsParentLockOpen; }
            set { this.treeList.IsParentLockOpen = value; }
        }

        public ucMainTreeList.TreeListView CurrentTreeListView
        {
            get { return treeList.CurrentTreeListView; }
            set { treeList.CurrentTreeListView = value; }
        }

        public bool IsTreeListLoading
        {
            get { return treeList.IsTreeListLoading; }
        }

        /// <summary>
        /// The getter reads only the tree, while the setter writes both the tree and the map so
        /// drag and drop is switched on or off for both panels together.
        /// </summary>
        public bool AllowDragAndDrop
        {
            get { return treeList.AllowDragAndDrop; }
            set 
            { 
                treeList.AllowDragAndDrop = value;
                this.Map.AllowItemsDragNDrop = value;
            }
        }

        public int RefreshInterval
        {
            get { return treeList.RefreshInterval; }
            set { treeList.RefreshInterval = value; }
        }

        public bool IsErrorLoadingTree
        {
            get { return treeList.IsErrorLoadingTree; }
        }

        public int ParentFormWidth
        {
            set { _ParentFormWidth = value; }
            get { return _ParentFormWidth; }
        }

        public bool IsMapMaximized
        {
            get { return splitContainerControl1.IsPanelCollapsed; }
        }

        public bool IsMapLocked
        {
            get { return Map.IsMapLocked; }
            set { Map.IsMapLocked = value; }
        }


        public bool IsTreeEmpty
        {
            get { return this.treeList.IsTreeEmpty; }
        }

        /// <summary>
        /// Width in pixels that ShowMap gives the tree panel and the splitter. It is a public
        /// mutable field, so callers can change it before calling ShowMap.
        /// </summary>
        public int DEFAULT_TREELIST_WIDTH = 200;
        #endregion

        #region Overrides
        /// <summary>
        /// On first load the tree takes the whole control in NodesSitesView and the map panel is
        /// collapsed, whatever panel state the designer left.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            MaximizeTreeView(ucMainTreeList.TreeListView.NodesSitesView, this.Width);
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Turns off drag and drop on both panels, then loads the tree's language, starts its
        /// repository listener and fetches its data, in that order.
        /// </summary>
        public void Initialize()
        {
            treeList.AllowDragAndDrop = false;
            this.Map.AllowItemsDragNDrop = false;
            treeList.LoadLanguage();            
            treeList.ActivateRepositoryListener();
            treeList.RefreshData();
        }

        public bool ComponentHasChildren(string physicalName)
        {
            return treeList.ComponentHasChildren(physicalName);
        }

        public bool IsRecordListHomogenous(List<Object> list, Type type, TreeNodeType nodeType)
        {
            return treeList.IsRecordListHomogenous(list, type, nodeType);
        }

        /// <summary>
        /// Changes the view in treelist
        /// </summary>
        /// <param name="view">TreeListView</param>
        public void SwitchViewInTreeList(ucMainTreeList.TreeListView view)
        {
            treeList.SwitchViewInTreeList(view);
        }

        public void BeginUpdate()
        {
            treeList.BeginUpdate();
        }

        public void EndUpdate()
        {
            treeList.EndUpdate();
        }

        public List<Object> GetSelectedComponents()
        {
            return treeList.GetSelectedComponents();
        }

        public void RefreshData()
        {
            treeList.RefreshData();
        }

        /// <summary>
        /// Loads the map with the tree's current selection. This is the same list the
        /// selection-changed handler passes on, so it can resync the map on demand.
        /// </summary>
        public void LoadMapData()
        {
            List<Object> components = GetSelectedComponents();
            this.Map.LoadData(components);            
        }

        public DevExpress.XtraTreeList.Nodes.TreeListNode FindFirstParentSiteForNode(DevExpress.XtraTreeList.Nodes.TreeListNode selectedNode)
        {
            return treeList.FindFirstParentSiteForNode(selectedNode);
        }

        public void ExpandNode(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            treeList.ExpandNode(node);
        }

        public void CollapseNode(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            treeList.CollapseNode(node);
        }

        public String GetStatusBarValue(DevExpress.XtraTreeList.Nodes.TreeListNode node, ucMainTreeList.ColumnHeaders column)
        {
            return treeList.GetStatusBarValue(node, column);
        }

        public string GetNodeName(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            return treeList.GetNodeName(node);
        }

        public String GetNodePhysicalName(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            return treeList.GetNodePhysicalName(node);
        }

        public void SetSelectedComponent(string physicalName)
        {
            treeList.SetSelectedComponent(physicalName);
        }

        public void UnselectComponent(string physicalName)
        {
            treeList.UnselectComponent(physicalName);
        }

        public void UnselectNode(DevExpress.XtraTreeList.Nodes.TreeListNode node)
        {
            treeList.UnselectedNode(node);
        }

        public void UnfocusNode()
        {
            treeList.UnfocusNode();
        }

        public void SetFocusedComponent(string physicalName)
        {
            treeList.SetFocusedComponent(physicalName);
        }

        public void SaveSelectedComponent()
        {
            treeList.SaveSelectedNodes();
        }

        public void SaveSelectAndRefresh()
        {
            treeList.SaveSelectAndRefresh();
        }

        public void SaveAndSelect()
        {
            treeList.SaveAndSelect();
        }
        
        public void SaveTreeList()
        {
            treeList.SaveTreeList();
        }

        public void LoadLanguage()
        {
            treeList.LoadLanguage();
            this.Map.LoadLanguage();
        }
                
        public void ClearSelectedComponents()
        {
            treeList.ClearSelectedComponents();
        }

        public void ClearFocusedComponents()
        {            
            treeList.ClearFocusedComponents();
        }

        public void ClearComponents()
        {            
            treeList.ClearComponents();
        }

        /// <summary>
        /// Maximizes the treeview maximizing the view width. Maximizes the Panel1 and view
        /// </summary>
        /// <param name="view">TreeListView</param>
        public void MaximizeTreeView(ucMainTreeList.TreeListView view, int width)
        {
            // Switches the view before layout is suspended as well as again inside the try block.
            SwitchViewInTreeList(view);
            // Layout and tree updates are suspended while panels switch, and the finally block
            // below resumes both even if a call throws.
            this.SuspendLayout();
            BeginUpdate();
            try
            {                
                SwitchViewInTreeList(view);
                // Case where the tree panel is the one collapsed (map maximized): the container is
                // expanded while Panel1 is still the target. Only then is the target moved to
                // Panel2 and collapsed, so the tree fills the control.
                if (splitContainerControl1.IsPanelCollapsed && splitContainerControl1.CollapsePanel == DevExpress.XtraEditors.SplitCollapsePanel.Panel1)
                {
                    // The collapsing handler clears the flag each time it lets a change through,
                    // so it is set before each of the two SetPanelCollapsed calls.
                    _IsSplitterCollapsing = true;
                    splitContainerControl1.SetPanelCollapsed(false);
                    splitContainerControl1.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
                    _IsSplitterCollapsing = true;
                    splitContainerControl1.SetPanelCollapsed(true);
                }
                else if (splitContainerControl1.IsPanelCollapsed == false)
                {
                    // Case where both panels are visible: collapsing Panel2 hides the map. If
                    // Panel2 is already collapsed, neither branch runs, because the tree already
                    // fills the control.
                    _IsSplitterCollapsing = true;
                    splitContainerControl1.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
                    splitContainerControl1.SetPanelCollapsed(true);                    
                }
            }
            finally
            {
                // Paired with the BeginUpdate and SuspendLayout above; without the finally block,
                // a throw would leave the tree frozen and layout suspended.
                EndUpdate();
                this.ResumeLayout();
            }
        }


        /// <summary>
        /// Switches the view and collapses the given panel
        /// </summary>
        /// <param name="view"></param>
        /// <param name="panelToCollapse"></param>
        public void MaximizeTreeView(ucMainTreeList.TreeListView view, DevExpress.XtraEditors.SplitCollapsePanel panelToCollapse)
        {
            // Unlike the other overload, this one collapses whichever panel the caller passes:
            // Panel2 hides the map and Panel1 hides the tree. It does not check the current
            // collapsed state first.
            this.SuspendLayout();
            BeginUpdate();
            try
            {
                SwitchViewInTreeList(view);
                // Marks the following collapse as code-driven, so the collapsing handler does not
                // cancel it in SingleSiteNodes view.
                _IsSplitterCollapsing = true;
                splitContainerControl1.CollapsePanel = panelToCollapse;
                splitContainerControl1.SetPanelCollapsed(true);
            }
            finally
            {
                EndUpdate();
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Calls the map's LoadMapItems without passing any component list, unlike LoadMapData.
        /// </summary>
        public void ClearMap()
        {
            Map.LoadMapItems();
        }

        /// <summary>
        /// Shows both panels with the tree in SingleSiteNodes view at DEFAULT_TREELIST_WIDTH.
        /// Because that view is now active, later splitter drags cannot collapse a panel.
        /// </summary>
        public void ShowMap()
        {
            this.SuspendLayout();
            BeginUpdate();
            try
            {                
                SwitchViewInTreeList(ucMainTreeList.TreeListView.SingleSiteNodes);
                // Marks the expand as code-driven; otherwise the handler would cancel it, because
                // the view was just switched to SingleSiteNodes.
                _IsSplitterCollapsing = true;
                splitContainerControl1.SetPanelCollapsed(false);
                splitContainerControl1.Panel1.Width = DEFAULT_TREELIST_WIDTH;
                // The map gets what remains after the tree width and 6 more pixels: with the
                // default 200 and a container 1000 wide, Panel2 becomes 1000 - 200 - 6 = 794.
                splitContainerControl1.Panel2.Width = splitContainerControl1.Width - DEFAULT_TREELIST_WIDTH - 6;
                splitContainerControl1.SplitterPosition = DEFAULT_TREELIST_WIDTH;                
            }
            finally
            {
                EndUpdate();
                // ResumeLayout(true) forces an immediate layout so the new panel widths take
                // effect at once.
                this.ResumeLayout(true);
            }
        }

        public void SetMapZoom(int value)
        {
            this.Map.SetMapZooming(value);
        }

        public void SetMapBrightness(int value)
        {
            this.Map.SetMapBrightness(value);
        }

        public void SaveTreeListStatus()
        {
            this.treeList.SaveTreeListStatus();
        }

        /// <summary>
        /// Despite sharing the name of the overload above, this one only adds the named component
        /// to the tree's visible components through AddVisibleComponent.
        /// </summary>
        public void SaveTreeListStatus(string physicalName)
        {
            this.treeList.AddVisibleComponent(physicalName);
        }

        public void UpdateComponentVisualStatus(string physicalName)
        {
            this.treeList.UpdateComponentVisualStatus(physicalName);
        }

        public bool DoAllNodesHaveTheSameRoot(List<object> objs)
        {
            return this.treeList.DoAllNodesHaveTheSameRoot(objs);
        }
        #endregion

        #region Events
        /// <summary>
        /// Re-raises the map's lock state change unchanged to this control's subscribers.
        /// </summary>
        private void Map_eMapUnlocked(bool locked)
        {
            NotifyMapUnlocked(locked);
        }
        private void Map_eOpacityLevelChanged(string physicalName, int opacityLevel)
        {
            NotifyOpacityLevelChanged(physicalName, opacityLevel);
        }

        /// <summary>
        /// Selecting an item on the map moves the tree focus to the component with the same
        /// PhysicalName, so the two panels point at the same record. The parent argument is not
        /// used.
        /// </summary>
        private void Map_eMapItemSelected(SolsaVelRecord comp, SolsaVelRecord parent)
        {
            this.treeList.SetFocusedComponent(comp.PhysicalName);
        }

        /// <summary>
        /// Passes the tree's SSL policy failure on to subscribers with the same server Uri and
        /// error flags.
        /// </summary>
        void treeList_eSslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            NotifySslPolicyErrors(serverUri, policyErrors);
        }

        /// <summary>
        /// Relays the tree's report that security is on for a server binding without SSL, keeping
        /// the server name and binding.
        /// </summary>
        void treeList_eSecurityEnabledWithoutSSL(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            NotifySecurityEnabledWithoutSSL(serverPhysicalName, binding);
        }

        void treeList_eServerDatabaseMissing()
        {
            NotifyServerDatabaseMissing();
        }

        void treeList_eTreeLoadFinished()
        {
            NotifyTreeLoadFinished();
        }

        // Notification from treelist whenever a reload tree is required
        void treeList_eTreeChanged()
        {            
            // The tree's change notice is handled here by refreshing the tree itself. It is not
            // passed on as this control's own eTreeChanged.
            treeList.RefreshData();
        }

        // When selection changed , reload map
        void treeList_eComponentSelectionChanged(System.Collections.Generic.List<object> SelectedComponents)
        {
            // The map is reloaded before subscribers are told, so anything they read from the map
            // already reflects the new selection.
            Map.LoadData(SelectedComponents);
            NotifyComponentSelectionChanged(SelectedComponents);
        }

        void treeList_eContextMenuItemActivated(object Sender, ucMainTreeList.ColumnOperations Op, System.Collections.Generic.List<object> SelectedComponents)
        {
            // Goes through NotifyContextMenuItemActivated, which sends this container as the
            // sender instead of the one passed in by the tree.
            NotifyContextMenuItemActivated(Sender, Op, SelectedComponents);
        }

        void treeList_eColumnSelectionChanged(ucMainTreeList.ColumnHeaders Column, object Component)
        {
            NotifyColumnSelectionChanged(Column, Component);
        }

        void treeList_eColumnToolTipChanged(object node, ucMainTreeList.ColumnHeaders column, string ToolTip)
        {
            NotifyColumnToolTipChanged(node, column, ToolTip);
        }

        /// <summary>
        /// Only in SingleSiteNodes view, the tree width follows Panel1's width after the splitter
        /// moves. Other views keep their own width.
        /// </summary>
        private void splitContainerControl1_SplitterMoved(object sender, EventArgs e)
        {
            this.SuspendLayout();
            try
            {
                if (CurrentTreeListView == ucMainTreeList.TreeListView.SingleSiteNodes)
                {
                    treeList.Width = splitContainerControl1.Panel1.Width;
                }
            }
            finally
            {
                this.ResumeLayout(true);
            }
        }

        /// <summary>
        /// Tells code-driven collapses (flag true) from splitter drags (flag false) and cancels
        /// some drags.
        /// </summary>
        private void splitContainerControl1_SplitGroupPanelCollapsing(object sender, DevExpress.XtraEditors.SplitGroupPanelCollapsingEventArgs e)
        {
            // A drag in SingleSiteNodes view may not collapse a panel, so that view always keeps
            // both tree and map visible.
            if (!_IsSplitterCollapsing && CurrentTreeListView == ucMainTreeList.TreeListView.SingleSiteNodes)
            {
                e.Cancel = true; // if site view only disable splitter collaposing on drag
                return;
            }

            // If a panel is already collapsed, a drag may not restore it; only ShowMap or
            // MaximizeTreeView change it.
            if (!_IsSplitterCollapsing && splitContainerControl1.IsPanelCollapsed)
            {
                e.Cancel = true; // if collapsed and the user drags the splitter out then disable also
                return;
            }

            // The change is allowed, and the flag is cleared so that the next change counts as a
            // drag unless a method sets the flag again.
            _IsSplitterCollapsing = false;
        }

        #region Public Events
        public delegate void NotifyMapItemSelected__delegate(SolsaVelRecord comp, SolsaVelRecord parent);
        public event NotifyMapItemSelected__delegate eMapItemSelected;
        private void NotifyMapItemSelected(SolsaVelRecord comp, SolsaVelRecord parent)
        {
            if (eMapItemSelected != null)
                eMapItemSelected(comp, parent);
        }


        public delegate void NotifyOpacityLevelChanged__delegate(string physicalName, int opacityLevel);
        public event NotifyOpacityLevelChanged__delegate eOpacityLevelChanged;
        /// <summary>
        /// Each Notify method checks for subscribers first, because invoking an event with no
        /// handlers attached would throw a NullReferenceException.
        /// </summary>
        private void NotifyOpacityLevelChanged(string physicalName, int opacityLevel)
        {
            if (eOpacityLevelChanged != null)
                eOpacityLevelChanged(physicalName, opacityLevel);
        }

        public delegate void NotifyServerDatabaseMissing__delegate();
        public event NotifyServerDatabaseMissing__delegate eServerDatabaseMissing;
        private void NotifyServerDatabaseMissing()
        {
            if (eServerDatabaseMissing != null)
                eServerDatabaseMissing();
        }

        public delegate void NotifyTreeChanged__delegate();
        public event NotifyTreeChanged__delegate eTreeChanged;
        private void NotifyTreeChanged()
        {
            if (eTreeChanged != null)
                eTreeChanged();
        }

        public delegate void NotifyTreeLoadFinished__delegate();
        public event NotifyTreeLoadFinished__delegate eTreeLoadFinished;
        private void NotifyTreeLoadFinished()
        {
            if (eTreeLoadFinished != null)
                eTreeLoadFinished();
        }

        /// <summary>
        /// Event notification for when component(s) are selected
        /// </summary>
        /// <param name="SelectedComponents">Collection of selected components</param>
        public delegate void ComponentSelectionChangedHandler(List<object> SelectedComponents);
        /// <summary>
        /// Raised after the map has loaded the same list, carrying the tree's selected components
        /// as they arrived.
        /// </summary>
        public event ComponentSelectionChangedHandler eComponentSelectionChanged;
        private void NotifyComponentSelectionChanged(List<Object> SelectedComponents)
        {
            if (eComponentSelectionChanged != null)
                eComponentSelectionChanged(SelectedComponents);
        }

        /// <summary>
        /// Event notification for when components is focused
        /// </summary>
        /// <param name="FocusedComponent">The focused component </param>
        public delegate void ComponentFocusChangedHandler(Object FocusedComponent);
        public event ComponentFocusChangedHandler eComponentFocusChanged;
        private void NotifyComponentFocusChanged(Object FocusedComponent)
        {
            if (eComponentFocusChanged != null)
                eComponentFocusChanged(FocusedComponent);
        }

        /// <summary>
        /// Event for when the conext menu item (in taskbar) is selected
        /// </summary>
        /// <param name="Sender">The sender of this event</param>
        /// <param name="Op">The column operation related to the context menu item.</param>
        /// <param name="SelectedComponents">The components selected when context menu item was clicked</param>
        public delegate void ContextMenuItemActivatedHandler(object Sender, ucMainTreeList.ColumnOperations Op, System.Collections.Generic.List<object> SelectedComponents);
        public event ContextMenuItemActivatedHandler eContextMenuItemActivated;
        protected void NotifyContextMenuItemActivated(object Sender, ucMainTreeList.ColumnOperations Op, List<Object> SelectedComponents)
        {
            // Subscribers always receive this container as the sender, not the tree's original
            // sender.
            if (eContextMenuItemActivated!=null)
                eContextMenuItemActivated(this, Op, SelectedComponents);
        }

        /// <summary>
        /// Event for selecting filter column and component cell-value
        /// </summary>
        /// <param name="Column">The column</param>
        /// <param name="Component">the Value</param>
        public delegate void ColumnSelectionChanged__delegate(ucMainTreeList.ColumnHeaders Column, object Component);
        public event ColumnSelectionChanged__delegate eColumnSelectionChanged;
        private void NotifyColumnSelectionChanged(ucMainTreeList.ColumnHeaders Column, object Component)
        {
            if (eColumnSelectionChanged != null)
                eColumnSelectionChanged(Column, Component);            
        }

        private void NotifyColumnToolTipChanged(object node, ucMainTreeList.ColumnHeaders column, string ToolTip)
        {
            if (eColumnToolTipChanged != null)
                eColumnToolTipChanged(node, column, ToolTip);
        }

        /// <summary>
        /// Carries the node, the column and the tooltip text from the tree's own tooltip event
        /// unchanged.
        /// </summary>
        public delegate void eColumnToolTipChanged__delegate(object node, ucMainTreeList.ColumnHeaders column, string ToolTip);
        public event eColumnToolTipChanged__delegate eColumnToolTipChanged;


        private void NotifyErrorLoadingTree()
        {
            if (eErrorLoadingTree != null)
                eErrorLoadingTree();
        }

        public delegate void eErrorLoadingTree__delegate();
        public event eErrorLoadingTree__delegate eErrorLoadingTree;
        
        private void NotifyCheckedBoxCheckedChanged(string physicalName, string virtualName)
        {
            if (eCheckedBoxCheckedChanged != null)
                eCheckedBoxCheckedChanged(physicalName, virtualName);
        }

        public delegate void eCheckedBoxCheckedChanged__delegate(string physicalName, string virtualName);
        public event eCheckedBoxCheckedChanged__delegate eCheckedBoxCheckedChanged;
        public delegate void NotifyMapUnlockedHandler(bool locked);
        public event NotifyMapUnlockedHandler eMapUnlocked;
        /// <summary>
        /// Protected instead of private, so derived containers can raise the map lock change
        /// themselves.
        /// </summary>
        protected void NotifyMapUnlocked(bool locked)
        {
            if (eMapUnlocked != null)
                eMapUnlocked(locked);
        }

        public delegate void NotifySecurityEnabledWithoutSSL__delegate(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding);
        public event NotifySecurityEnabledWithoutSSL__delegate eSecurityEnabledWithoutSSL;
        private void NotifySecurityEnabledWithoutSSL(string serverPhysicalName, FENROBEXProxyFactory.Bindings binding)
        {
            if (eSecurityEnabledWithoutSSL != null)
                eSecurityEnabledWithoutSSL(serverPhysicalName, binding);
        }

        public delegate void NotifySslPolicyErrors__delegate(Uri serverUri, SslPolicyErrors policyErrors);
        public event NotifySslPolicyErrors__delegate eSslPolicyErrors;
        /// <summary>
        /// Raised only through treeList_eSslPolicyErrors, so subscribers receive exactly what the
        /// tree reported.
        /// </summary>
        private void NotifySslPolicyErrors(Uri serverUri, SslPolicyErrors policyErrors)
        {
            if (eSslPolicyErrors != null)
                eSslPolicyErrors(serverUri, policyErrors);
        }
        #endregion
        #endregion
    }
}
