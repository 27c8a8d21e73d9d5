/*
 * A Windows Forms user control that lists servers and their child branches in a DevExpress
 * TreeList and lets the caller switch between views that differ in visible columns and node types.
 * Refreshing either rebuilds every server from the repository or rebuilds one branch found by
 * physical name, then reapplies the current view's node filter and statuses, all inside an
 * unbound-load bracket. Each public entry point marshals onto the UI thread with a synchronous
 * Invoke before touching controls. Failures during loading are caught and recorded in
 * IsErrorLoadingTree rather than thrown, and selection, checked state and the root component
 * filter are carried across rebuilds through shared fields.
 */
namespace FENROBEX.Client.Winform.UIElements.Main.TreeList {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Forms;
  using DevExpress.XtraTreeList;
  using DevExpress.XtraTreeList.Nodes;
  using DevExpress.XtraTreeList.Nodes.Operations;
  using FENROBEX.Client.Winform.Properties;
  using FENROBEX.Client.Winform.Utils;
  using static FENROBEX.Client.Winform.Utils.TreeObject;
  using FENROBEX.Server.Common;

  public partial class ucMainTreeList : UserControl {
    /// <summary>
    /// Image keys for the state image list; LoadImages registers images under the ToString() name
    /// of a member, and nodes look them up with IndexOfKey, so the enum's numeric order plays no
    /// part in image indices here. A member without a registered image yields index -1 from
    /// IndexOfKey.
    /// </summary>
    private enum StateImage {
      Empty,
      NodeWarning,
      SiteWarning,
      ServerWarning,
      NodeError,
      SiteError,
      ServerError,
      Node,
      Site,
      NoServer,
      Warning,
      Server,
      JobScheduled,
      JobEvent,
      JobFolder,
      Template,
      TemplateFolder,
      FENROBEXRedModern,
      FENROBEXRedState,
      FENROBEXRed,
      FENROBEXYellowModern,
      FENROBEXYellowState,
      FENROBEXGreenModern,
      FENROBEXGreenState,
      FENROBEXGreyModern,
      FENROBEXGreyState,
      ClusterServerBlack,
      ClusterServerBlue,
      ClusterServerError,
      ClusterServerWarning,
      ClusterSiteBlack,
      ClusterSiteBlue,
      ClusterSiteError,
      ClusterSiteWarning,

      Modern_Template_16_1,
      Modern_Template_16_2,
      Modern_Template_16_3,
      Modern_Template_15_1,
      Modern_Template_15_2,
      Modern_Template_14_1,
      Modern_Template_14_2,

      Modern_TemplatesFolder_16_1,
      Modern_TemplatesFolder_16_2,
      Modern_TemplatesFolder_16_3,
      Modern_TemplatesFolder_15_1,
      Modern_TemplatesFolder_15_2,
      Modern_TemplatesFolder_14_1,
      Modern_TemplatesFolder_14_2,

      Modern_Job_Scheduled_16_1,
      Modern_Job_Scheduled_16_2,
      Modern_Job_Scheduled_16_3,
      Modern_Job_Scheduled_15_1,
      Modern_Job_Scheduled_15_2,
      Modern_Job_Scheduled_14_1,
      Modern_Job_Scheduled_14_2,

      Modern_Job_Event_16_1,
      Modern_Job_Event_16_2,
      Modern_Job_Event_16_3,
      Modern_Job_Event_15_1,
      Modern_Job_Event_15_2,
      Modern_Job_Event_14_1,
      Modern_Job_Event_14_2,

      Modern_Job_Folder_16_1,
      Modern_Job_Folder_16_2,
      Modern_Job_Folder_16_3,
      Modern_Job_Folder_15_1,
      Modern_Job_Folder_15_2,
      Modern_Job_Folder_14_1,
      Modern_Job_Folder_14_2,

      Modern_Site_State_16_1,
      Modern_Site_State_16_2,
      Modern_Site_State_16_3,
      Modern_Site_State_15_1,
      Modern_Site_State_15_2,
      Modern_Site_State_14_1,
      Modern_Site_State_14_2,

      Modern_Site_Warning_16_1,
      Modern_Site_Warning_16_2,
      Modern_Site_Warning_16_3,
      Modern_Site_Warning_15_1,
      Modern_Site_Warning_15_2,
      Modern_Site_Warning_14_1,
      Modern_Site_Warning_14_2,

      Modern_Site_Error_16_1,
      Modern_Site_Error_16_2,
      Modern_Site_Error_16_3,
      Modern_Site_Error_15_1,
      Modern_Site_Error_15_2,
      Modern_Site_Error_14_1,
      Modern_Site_Error_14_2,

      Modern_Node_Warning_16_1,
      Modern_Node_Warning_16_2,
      Modern_Node_Warning_16_3,
      Modern_Node_Warning_15_1,
      Modern_Node_Warning_15_2,
      Modern_Node_Warning_14_1,
      Modern_Node_Warning_14_2,

      Modern_Node_Error_16_1,
      Modern_Node_Error_16_2,
      Modern_Node_Error_16_3,
      Modern_Node_Error_15_1,
      Modern_Node_Error_15_2,
      Modern_Node_Error_14_1,
      Modern_Node_Error_14_2,

      Modern_Node_State_16_1,
      Modern_Node_State_16_2,
      Modern_Node_State_16_3,
      Modern_Node_State_15_1,
      Modern_Node_State_15_2,
      Modern_Node_State_14_1,
      Modern_Node_State_14_2,

      Modern_Server_State_16_1,
      Modern_Server_State_16_2,
      Modern_Server_State_16_3,
      Modern_Server_State_15_1,
      Modern_Server_State_15_2,
      Modern_Server_State_14_1,
      Modern_Server_State_14_2,
      
      Modern_Server_Warning_16_1,
      Modern_Server_Warning_16_2,
      Modern_Server_Warning_16_3,
      Modern_Server_Warning_15_1,
      Modern_Server_Warning_15_2,
      Modern_Server_Warning_14_1,
      Modern_Server_Warning_14_2,

      Modern_Server_Error_16_1,
      Modern_Server_Error_16_2,
      Modern_Server_Error_16_3,
      Modern_Server_Error_15_1,
      Modern_Server_Error_15_2,
      Modern_Server_Error_14_1,
      Modern_Server_Error_14_2
    }

    /// <summary>
    /// Keys for the select image list, used the same way as StateImage: by name through IndexOfKey.
    /// </summary>
    private enum SelectImage {
      Locked,
      Unlocked,
      Alert
    }
    /// <summary>
    /// Parameterless delegate used to marshal ShowNodesForView__thread onto the UI thread.
    /// </summary>
    private delegate void ShowNodesForView__delegate ();

    /// <summary>
    /// The view field is set before both helpers run, because each one switches on
    /// _CurrentTreeListView; columns are laid out first, then nodes are filtered.
    /// </summary>
    public void SwitchViewInTreeList (TreeListView view) {
      _CurrentTreeListView = view;
      ShowColumnsForView();
      ShowNodesForView();
    }

    /// <summary>
    /// Invoke blocks until the UI thread has run the filter, so callers on worker threads see the
    /// finished result when this returns.
    /// </summary>
    private void ShowNodesForView () {
      if (InvokeRequired) {
        Invoke(new ShowNodesForView__delegate(ShowNodesForView__thread));
        return;
      }
      ShowNodesForView__thread();
    }

    /// <summary>
    /// Builds the set of node types allowed in the current view and runs ShowNodesOperation from
    /// the first top-level node. An empty tree is skipped, and a view value not listed here changes
    /// nothing.
    /// </summary>
    private void ShowNodesForView__thread () {
      switch (_CurrentTreeListView) {
        case TreeListView.NodesSitesView:
          var visibleForNodesSitesView = new List<TreeNodeType>();
          visibleForNodesSitesView.Add(TreeNodeType.FENROBEXNode);
          visibleForNodesSitesView.Add(TreeNodeType.FENROBEXSite);
          visibleForNodesSitesView.Add(TreeNodeType.FENROBEXServer);
          if (treeList.Nodes.Count > 0) {
            var showNodesOperation = new ShowNodesOperation(treeList.Nodes[0], visibleForNodesSitesView);
            treeList.NodesIterator.DoOperation(showNodesOperation);
          }
          break;
        // This view hides measuring devices (FENROBEXNode) but keeps sites and servers as parents of
        // jobs and templates.
        case TreeListView.JobsView:
          var visibleForJobsView = new List<TreeNodeType>();
          visibleForJobsView.Add(TreeNodeType.FENROBEXSite);
          visibleForJobsView.Add(TreeNodeType.FENROBEXServer);
          visibleForJobsView.Add(TreeNodeType.Job);
          visibleForJobsView.Add(TreeNodeType.JobsFolder);
          visibleForJobsView.Add(TreeNodeType.Template);
          visibleForJobsView.Add(TreeNodeType.TemplatesFolder);
          if (treeList.Nodes.Count > 0) {
            var showNodesOperation = new ShowNodesOperation(treeList.Nodes[0], visibleForJobsView);
            treeList.NodesIterator.DoOperation(showNodesOperation);
          }
          break;
        case TreeListView.All:
          var visibleForAll = new List<TreeNodeType>();
          visibleForAll.Add(TreeNodeType.FENROBEXNode);
          visibleForAll.Add(TreeNodeType.FENROBEXSite);
          visibleForAll.Add(TreeNodeType.FENROBEXServer);
          visibleForAll.Add(TreeNodeType.Job);
          visibleForAll.Add(TreeNodeType.JobsFolder);
          visibleForAll.Add(TreeNodeType.Template);
          visibleForAll.Add(TreeNodeType.TemplatesFolder);
          if (treeList.Nodes.Count > 0) {
            var showNodesOperation = new ShowNodesOperation(treeList.Nodes[0], visibleForAll);
            treeList.NodesIterator.DoOperation(showNodesOperation);
          }
          break;
        // Types listed in _ObjectsToHide are left out, but servers are always added, so this view
        // keeps its top-level server nodes even if the hide list names them. A null hide list
        // shows nodes, sites and servers.
        case TreeListView.SingleSiteNodes:
          var visibleForSingleSiteNodeView = new List<TreeNodeType>();
          if (_ObjectsToHide != null) {
            if (!_ObjectsToHide.Contains(TreeNodeType.FENROBEXNode)) {
              visibleForSingleSiteNodeView.Add(TreeNodeType.FENROBEXNode);
            }
            if (!_ObjectsToHide.Contains(TreeNodeType.FENROBEXSite)) {
              visibleForSingleSiteNodeView.Add(TreeNodeType.FENROBEXSite);
            }
            visibleForSingleSiteNodeView.Add(TreeNodeType.FENROBEXServer);
          } else {
            visibleForSingleSiteNodeView.Add(TreeNodeType.FENROBEXNode);
            visibleForSingleSiteNodeView.Add(TreeNodeType.FENROBEXSite);
            visibleForSingleSiteNodeView.Add(TreeNodeType.FENROBEXServer);
          }
          if (treeList.Nodes.Count > 0) {
            var showNodesOperation = new ShowNodesOperation(treeList.Nodes[0], visibleForSingleSiteNodeView);
            treeList.NodesIterator.DoOperation(showNodesOperation);
          }
          break;
      }
    }

    /// <summary>
    /// Places each column by visible index or hides it for the current view. The physical-name
    /// column is hidden in every view here, although BuildTreeList stores each node's physical name
    /// in that second value. Example: the All view shows nine columns at indices 0 through 8, while
    /// SingleSiteNodes shows only Components.
    /// </summary>
    private void ShowColumnsForView () {
      switch (_CurrentTreeListView) {
        case TreeListView.NodesSitesView:
          _Columns[ColumnHeaders.Components].SetColumnVisibleIndex(0); //Components
          _Columns[ColumnHeaders.ComponentPhysicalName].ShowColumn(false); //Component Physical Name
          _Columns[ColumnHeaders.FileFetcher_DeviceIP].SetColumnVisibleIndex(1); //Device IP
          _Columns[ColumnHeaders.FileFetcher_ServiceStatus].SetColumnVisibleIndex(2); //Service Status
          _Columns[ColumnHeaders.DataCoordinator_ServiceStatus].SetColumnVisibleIndex(3); //Service Status
          _Columns[ColumnHeaders.DAL_DatabaseStatus].SetColumnVisibleIndex(4); //Database Status
          _Columns[ColumnHeaders.JobStatus].ShowColumn(false); //Job Status
          _Columns[ColumnHeaders.LastOperation].ShowColumn(false); //Last Operation
          _Columns[ColumnHeaders.NextOperation].ShowColumn(false); //Next Operation
          _Columns[ColumnHeaders.LastResult].ShowColumn(false); //Last Result
          break;
        case TreeListView.JobsView:
          _Columns[ColumnHeaders.Components].SetColumnVisibleIndex(0); //Components
          _Columns[ColumnHeaders.ComponentPhysicalName].ShowColumn(false); //Component Physical Name
          _Columns[ColumnHeaders.FileFetcher_DeviceIP].ShowColumn(false); //Device IP
          _Columns[ColumnHeaders.FileFetcher_ServiceStatus].ShowColumn(false); //Service Status
          _Columns[ColumnHeaders.DataCoordinator_ServiceStatus].ShowColumn(false); //Service Status
          _Columns[ColumnHeaders.DAL_DatabaseStatus].ShowColumn(false); //Database Status
          _Columns[ColumnHeaders.JobStatus].SetColumnVisibleIndex(1); //Job Status
          _Columns[ColumnHeaders.LastOperation].SetColumnVisibleIndex(2); //Last Operation
          _Columns[ColumnHeaders.NextOperation].SetColumnVisibleIndex(3); //Next Operation
          _Columns[ColumnHeaders.LastResult].SetColumnVisibleIndex(4); //Last Result
          break;
        case TreeListView.All:
          _Columns[ColumnHeaders.Components].SetColumnVisibleIndex(0); //Components
          _Columns[ColumnHeaders.ComponentPhysicalName].ShowColumn(false); //Component Physical Name
          _Columns[ColumnHeaders.FileFetcher_DeviceIP].SetColumnVisibleIndex(1); //Device IP
          _Columns[ColumnHeaders.FileFetcher_ServiceStatus].SetColumnVisibleIndex(2); //Service Status
          _Columns[ColumnHeaders.DataCoordinator_ServiceStatus].SetColumnVisibleIndex(3); //Service Status
          _Columns[ColumnHeaders.DAL_DatabaseStatus].SetColumnVisibleIndex(4); //Database Status
          _Columns[ColumnHeaders.JobStatus].SetColumnVisibleIndex(5); //Job Status
          _Columns[ColumnHeaders.LastOperation].SetColumnVisibleIndex(6); //Last Operation
          _Columns[ColumnHeaders.NextOperation].SetColumnVisibleIndex(7); //Next Operation
          _Columns[ColumnHeaders.LastResult].SetColumnVisibleIndex(8); //Last Result
          break;
        case TreeListView.SingleSiteNodes:
          _Columns[ColumnHeaders.Components].SetColumnVisibleIndex(0); //Components
          _Columns[ColumnHeaders.ComponentPhysicalName].ShowColumn(false); //Component Physical Name
          _Columns[ColumnHeaders.FileFetcher_DeviceIP].ShowColumn(false); //Device IP
          _Columns[ColumnHeaders.FileFetcher_ServiceStatus].ShowColumn(false); //Service Status
          _Columns[ColumnHeaders.DataCoordinator_ServiceStatus].ShowColumn(false); //Service Status
          _Columns[ColumnHeaders.DAL_DatabaseStatus].ShowColumn(false); //Database Status
          _Columns[ColumnHeaders.JobStatus].ShowColumn(false); //Job Status
          _Columns[ColumnHeaders.LastOperation].ShowColumn(false); //Last Operation
          _Columns[ColumnHeaders.NextOperation].ShowColumn(false); //Next Operation
          _Columns[ColumnHeaders.LastResult].ShowColumn(false); //Last Result
          break;
      }
    }

    /// <summary>
    /// Does nothing while the global refresh switch is off; otherwise runs the full reload
    /// synchronously on the UI thread.
    /// </summary>
    public void RefreshData () {
      if (!Globals.ActivateTreelistRefresh) {
        return;
      }
      if (InvokeRequired) {
        Invoke(new RefreshData__delegate(RefreshData__thread));
        return;
      }
      RefreshData__thread();
    }
    public void RefreshData__thread() {
      // Cleared first so that a true value afterwards describes this refresh only; the load steps
      // set it themselves when they catch an error.
      IsErrorLoadingTree = false;
      // BeginUnboundLoad is paired with EndUnboundLoad in the finally block, so the tree leaves
      // load mode even when loading throws. Errors in the steps set the error flag.
      treeList.BeginUnboundLoad();
      try {
        TreeLoadData();
        ShowNodesForView();
        UpdateStatuses();
      } catch {
        IsErrorLoadingTree = true;
      } finally {
        // Errors from ending the load or from the notification are swallowed here, so a full
        // refresh never throws to its caller.
        try {
          treeList.EndUnboundLoad();
          NotifyTreeLoadFinished();
        } catch {}
      }
    }
    /// <summary>
    /// Delegate used to marshal RefreshData__thread onto the UI thread.
    /// </summary>
    private delegate void RefreshData__delegate ();

    /// <summary>
    /// Same gate and marshalling as RefreshData, but reloads just the branch whose root has the
    /// given physical name.
    /// </summary>
    public void RefreshItemData (string rootPhysicalName) {
      if (!Globals.ActivateTreelistRefresh) {
        return;
      }
      if (InvokeRequired) {
        Invoke(new RefreshItemData__delegate(RefreshItemData__thread), rootPhysicalName);
        return;
      }
      RefreshItemData__thread(rootPhysicalName);
    }

    public void RefreshItemData__thread(string rootPhysicalName) {
      // Unlike the full refresh, the finally block here is not guarded, so an exception from
      // EndUnboundLoad or NotifyTreeLoadFinished reaches the caller.
      try {
        IsErrorLoadingTree = false;
        treeList.BeginUnboundLoad();
        TreeItemLoadData(rootPhysicalName);
        ShowNodesForView();
        UpdateStatuses();
      } catch {
        IsErrorLoadingTree = true;
      } finally {
        treeList.EndUnboundLoad();
        NotifyTreeLoadFinished();
      }
    }
    /// <summary>
    /// Delegate carrying the root physical name across Invoke.
    /// </summary>
    private delegate void RefreshItemData__delegate (string rootPhysicalName);

    /// <summary>
    /// Rebuilds the whole tree; runs on the UI thread through Invoke when called from another
    /// thread.
    /// </summary>
    public void TreeLoadData () {
      if (InvokeRequired) {
        Invoke(new TreeLoadData__delegate(TreeLoadData__thread));
        return;
      }
      TreeLoadData__thread();
    }
    /// <summary>
    /// Clears every node and rebuilds from the repository while layout is suspended. Any exception
    /// sets the error flag, and the label-hiding and docking steps after the failing line are
    /// skipped, so the message label can stay in front. Layout is resumed in every case.
    /// </summary>
    private void TreeLoadData__thread () {
      treeList.SuspendLayout();
      try {
        treeList.ClearNodes();
        BuildTreeList();
        treeList.Dock = DockStyle.Fill;
        lblComponentListMessage.Text = string.Empty;
        lblComponentListMessage.SendToBack();
        treeList.BringToFront();
      }
      catch (ArgumentNullException) {
        IsErrorLoadingTree = true;
      }
      catch (InvalidOperationException) {
        IsErrorLoadingTree = true;
      }
      catch (NullReferenceException) {
        IsErrorLoadingTree = true;
      }
      catch (Exception) {
        IsErrorLoadingTree = true;
      }
      finally {
        treeList.ResumeLayout();
      }
      // The loading flag is cleared even after a failed build, and the saved sort column and order
      // are reapplied only when the tree has columns.
      _IsTreeListLoading = false;
      if (treeList.Columns.Count > 0) {
        TreeSort(_SortedColumn, _TreeListSort);
      }
    }

    /// <summary>
    /// Rebuilds a single branch; runs on the UI thread through Invoke when called from another
    /// thread.
    /// </summary>
    public void TreeItemLoadData (string rootPhysicalName) {
      if (InvokeRequired) {
        Invoke(new TreeItemLoadData__delegate(TreeItemLoadData__thread), rootPhysicalName);
        return;
      }
      TreeItemLoadData__thread(rootPhysicalName);
    }

    /// <summary>
    /// An unknown physical name returns at once, leaving the tree, the error flag and the loading
    /// flag unchanged.
    /// </summary>
    public void TreeItemLoadData__thread (string rootPhysicalName) {
      var rootComponentNode = FindNodeByPhysicalName(rootPhysicalName);
      if (rootComponentNode == null) {
        return;
      }

      treeList.SuspendLayout();
      try {
        // The old node's children are cleared and the branch is rebuilt from it; the returned node
        // takes the old node's place, and the old node is deleted. A null result returns early,
        // which still resumes layout in the finally block but skips clearing the loading flag and
        // the sort below.
        rootComponentNode.Nodes.Clear();
        var rootComponentNewNode = BuildTreeListBranch(rootComponentNode);
        if (rootComponentNewNode == null) {
          return;
        }
        treeList.DeleteNode(rootComponentNode);
        // In a single-column tree with a root component, the nodes recorded in _SelectedNodes are
        // selected again, since the rebuilt nodes carry no selection.
        if (_IsSingleColumnTree && _RootComponent != null) {
          var selectNodesOperation = new SetCheckedSelectedTreeNodesOperation(_SelectedNodes, true);
          treeList.NodesIterator.DoOperation(selectNodesOperation);
        }
        rootComponentNewNode.ExpandAll();
        treeList.Dock = DockStyle.Fill;
        lblComponentListMessage.Text = string.Empty;
        lblComponentListMessage.SendToBack();
        treeList.BringToFront();
        treeList.Show();
      } catch (InvalidOperationException) {
        IsErrorLoadingTree = true;
      }
      catch (ArgumentNullException) {
        IsErrorLoadingTree = true;
      } catch (NullReferenceException) {
        IsErrorLoadingTree = true;
      } catch (Exception) {
        IsErrorLoadingTree = true;
      } catch {
        IsErrorLoadingTree = true;
      } finally {
        treeList.ResumeLayout();
      }
      // Runs after a caught error too. The sort step below is outside the try: it reads the first
      // column's Name as a ColumnHeaders member, so a tree with no columns or a name that is not a
      // member throws to the caller. Sorting uses SortOrder.None, not the saved order used by a
      // full reload.
      _IsTreeListLoading = false;

      var header = (ColumnHeaders) Enum.Parse(typeof (ColumnHeaders), treeList.Columns[0].Name);
      TreeSort(header, SortOrder.None);
    }

    /// <summary>
    /// Fills the tree with server nodes; runs on the UI thread through Invoke when called from
    /// another thread.
    /// </summary>
    private void BuildTreeList () {
      if (InvokeRequired) {
        Invoke(new BuildTreeList__delegate(BuildTreeList__thread));
        return;
      }
      BuildTreeList__thread();
    }
    private void BuildTreeList__thread () {
      treeList.SuspendLayout();
      try {
        var servers = FENROBEXRepository.Instance.GetAllServers();
        // Each server is wrapped in its own try, so a failure on one server sets the error flag
        // and moves on to the next. When the root component is a server record, only that server
        // is built.
        foreach (SolsaVelServerRecord server in servers) {
          try {
          if (_RootComponent is SolsaVelServerRecord && server.PhysicalName != _RootComponent.PhysicalName) {
            continue;
          }
          var serverName = string.Empty;
          // Display text is the translated root label followed by the server URL in brackets; the
          // second value is the physical name, which later lookups read back with GetValue(1).
          serverName = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeRemoteRoot") + " [" + server.ServerURL.ToString() + "]";
          var fenrobexServerNode = treeList.AppendNode(new object[] { serverName, server.PhysicalName }, null);
          fenrobexServerNode.Tag = TreeNodeType.FENROBEXServer;
          fenrobexServerNode.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Server.ToString());
          fenrobexServerNode.ImageIndex = _SelectImageList.Images.IndexOfKey(SelectImage.Alert.ToString());
          
          // With no manager, the node keeps its default visibility and gets no branch, checked
          // state or selection handling.
          var serverManager = FENROBEXRepository.Instance.GetManager(server.PhysicalName);
          if (serverManager != null) {
            // A server listed in the saved VisibleComponents setting is always shown; otherwise it
            // is shown only when its manager runs but the server does not, and hidden in every
            // other case.
            if (Settings.Default.VisibleComponents != null
                && Settings.Default.VisibleComponents.Contains(server.PhysicalName)) {
              fenrobexServerNode.Visible = true;
            } else if (serverManager != null && !serverManager.IsServerRunning && serverManager.IsManagerRunning) {
              fenrobexServerNode.Visible = true;
            } else {
              fenrobexServerNode.Visible = false;
            }

            // Clearing ImageIndex removes the Alert select image assigned above for servers whose
            // local server has a database.
            if (serverManager.IsLocalServerHasDatabase) {
              fenrobexServerNode.ImageIndex = -1;
            }

            if (ShowCheckboxes && _CheckedNodes.Contains(server.PhysicalName)) {
              fenrobexServerNode.Checked = true;
            }

            // Children are built before selection is restored, so selected child nodes exist when
            // _SelectedNodes is matched against them.
            BuildTreeListBranch(fenrobexServerNode);

            //For restoring Highlighted Items when refreshing
            if (_SelectedNodes.ContainsKey(server.PhysicalName)) {
              SetSelectedNode(fenrobexServerNode);
            }

            //For deleting left-over highlights (if exists)
            var nonGrayNode = new List<TreeListNode>();
            treeList.Selection.Remove(fenrobexServerNode);
            foreach (TreeListNode node in treeList.Selection) {
              nonGrayNode.Add(node);
            }
            foreach (TreeListNode nonGrayNodeItem in nonGrayNode) {
              var itemServerPhysicalName = nonGrayNodeItem.GetValue(1).ToString();
              if (!string.IsNullOrEmpty(itemServerPhysicalName) && !_SelectedNodes.ContainsKey(itemServerPhysicalName)) {
                treeList.Selection.Remove(nonGrayNodeItem);
              }
            }
            // In a single-column tree whose root is not a server, the root component's node is
            // moved to top level and the server node is deleted along with its remaining children,
            // leaving only that component's branch.
            if (_IsSingleColumnTree && _RootComponent != null && !(_RootComponent is SolsaVelServerRecord)) {
              var rootComponentNode = FindNodeByPhysicalName(_RootComponent.PhysicalName);
              treeList.MoveNode(rootComponentNode, null);
              var serverNode = FindNodeByPhysicalName(server.PhysicalName);
              treeList.DeleteNode(serverNode);
            }
          }
          } catch {
            IsErrorLoadingTree = true;
          }
        }
      }
      catch {
        IsErrorLoadingTree = true;
      }
      finally {
        treeList.ResumeLayout();
      }
    }

    /// <summary>
    /// Records the latest login result per physical name, adding the key on first report and
    /// overwriting it afterwards.
    /// </summary>
    private void frm_eLoginResult(string physicalName, bool success) {
      if (!_ComponentsLoginStatus.ContainsKey(physicalName)) {
        _ComponentsLoginStatus.Add(physicalName, success);
        return;
      }
      _ComponentsLoginStatus[physicalName] = success;
    }

    /// <summary>
    /// Captions are loaded before the view is applied, and the view switch runs inside an
    /// unbound-load bracket that is closed even if it throws.
    /// </summary>
    protected override void OnLoad (EventArgs e) {
      LoadLanguage();
      SuspendLayout();
      treeList.BeginUnboundLoad();
      try {
        SwitchViewInTreeList(_CurrentTreeListView);
      } finally {
        treeList.EndUnboundLoad();
        ResumeLayout();
      }
      // The timer stays disabled while it is configured; the interval is the setting in
      // milliseconds, so a setting of 5000 gives a 5000 ms tick. The Tick handler is attached on
      // each call of this override, and the base Load event is raised only after auto-refresh has
      // been started.
      _RefreshTimer.Enabled = false;
      _RefreshTimer.Interval = (int)TimeSpan.FromMilliseconds(Settings.Default.RefreshScreenIntervalInMilliSeconds).TotalMilliseconds;
      _RefreshTimer.Tick += RefreshTimer_Tick;
      StartAutoRefresh();
      base.OnLoad(e);
    }

    /// <summary>
    /// Registers state and select images under the names of their enum members, which IndexOfKey
    /// later resolves to indices.
    /// </summary>
    private void LoadImages () {
      _StateImageList.Images.Add(StateImage.Node.ToString(), Resources.G4k_32x321);
      _StateImageList.Images.Add(StateImage.Site.ToString(), Resources.Site_32x321);
      _StateImageList.Images.Add(StateImage.Server.ToString(), Resources.black_server);
      _StateImageList.Images.Add(StateImage.Warning.ToString(), Resources.warning);
      _StateImageList.Images.Add(StateImage.NoServer.ToString(), Resources.NoServer_16x16);
      _StateImageList.Images.Add(StateImage.Empty.ToString(), Resources.EmptyIcon);
      _StateImageList.Images.Add(StateImage.NodeError.ToString(), Resources.NodeError_16x16);
      _StateImageList.Images.Add(StateImage.SiteError.ToString(), Resources.SiteError_32x32);
      _StateImageList.Images.Add(StateImage.ServerError.ToString(), Resources.ServerError_32x32);
      _StateImageList.Images.Add(StateImage.NodeWarning.ToString(), Resources.NodeWarning_32x32);
      _StateImageList.Images.Add(StateImage.SiteWarning.ToString(), Resources.SiteWarning_32x32);
      _StateImageList.Images.Add(StateImage.ServerWarning.ToString(), Resources.ServerWarning_32x32);
      // Drag images are added by position rather than by key, so their order sets their indices
      // among the painter's drag images.
      treeList.Painter.NodeDragImages.Images.Add(Resources.Arrow_16x16);
      treeList.Painter.NodeDragImages.Images.Add(Resources.NoDragDrop_16x16);
      _StateImageList.Images.Add(StateImage.JobScheduled.ToString(), Resources.job_16x16);
      _StateImageList.Images.Add(StateImage.JobEvent.ToString(), Resources.Event);
      _StateImageList.Images.Add(StateImage.JobFolder.ToString(), Resources.JobsFolder_16x16);
      _StateImageList.Images.Add(StateImage.Template.ToString(), Resources.template);
      _StateImageList.Images.Add(StateImage.TemplateFolder.ToString(), Resources.folder_templates);

      _SelectImageList.Images.Add(SelectImage.Alert.ToString(), Resources.Alert_16x16);
      _SelectImageList.Images.Add(SelectImage.Locked.ToString(), Resources.lock_16x16);
      _SelectImageList.Images.Add(SelectImage.Unlocked.ToString(), Resources.unlock_16x16);
    }

    /// <summary>
    /// Asks every column wrapper in _Columns to reload its own text for the current language.
    /// </summary>
    public void LoadLanguage() {
      foreach (var columnBasePair in _Columns) {
        columnBasePair.Value.LoadLanguage();
      }
    }
  }
}
