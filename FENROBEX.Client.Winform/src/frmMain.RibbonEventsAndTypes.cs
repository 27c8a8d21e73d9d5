/*
 * Adjusts the main form's ribbon whenever the selected ribbon page changes. It shows or hides
 * ribbon groups and bar items depending on which view button is pressed: nodes and sites, tasks,
 * or neither. It decides whether the components tree or the start tip label ends up on top, and
 * enables the brightness editor only for one selected site that has a map. The Shown handler opens
 * the components creation wizard once, after an earlier missing-database flag. RefreshUI moves a
 * language refresh onto the UI thread and then gives every ribbon button one common width. Two
 * ribbon handlers open the user-group and action dialogs for a single selected server that has
 * security enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Timers;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Office.Interop.Excel;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Client.Winform.UIElements.Main.Containers;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Client.Winform.UIElements.Main.Wizard.ComponentsCreationWizard;
using FENROBEX.Client.Winform.UIElements.Security;
using FENROBEX.Client.Winform.Utils;
using static FENROBEX.Client.Winform.Utils.TreeObject;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Manager;
using FENROBEX.Server.Common.NotificationMessages;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Site;

namespace FENROBEX.Client.Winform
{
  public partial class frmMain : RibbonForm
  {
    #region EVENTS HANDLER

    /// <summary>
    /// Pages 0 and 1 run the same three-way choice on the pressed view button. Page 2 shows only
    /// the actions and user-group groups. Any other index changes nothing after the brightness
    /// check below. The brightness editor is only ever disabled here, except in the page 1 branch
    /// for neither button, which can enable it again.
    /// </summary>
    private void MainRibbonControl_SelectedPageChanged(object sender, EventArgs e)
    {
      #region validate the map checked state

      // If the user is not within the map button, then his item is definitely going to be disabled. (Brightness Editor).
      if (!barButtonItemNodesAndSites.Down ||
        barButtonItemTasks.Down || !barButtonItemMap.Down)
        barEditItemBrightnessEditor.Enabled = false;

      #endregion

      #region New Main Layout

      // On page 0, the nodes-and-sites branch reloads a tree that failed to load through
      // RefreshTreelist, while the tasks branch and the branch for neither button call
      // treeContainer.RefreshData directly.
      if (MainRibbonControl.SelectedPage.PageIndex == 0)
      {
        //Set the tree bring to front because it may be covered by the true tip label
        treeContainer.BringToFront();

        // This branch and its page 1 twin are the only places here that call
        // SetFENROBEXServiceButtons.
        if (barButtonItemNodesAndSites.Down)
        {
          this.ribbonPageGroupActions.Visible = false;
          this.ribbonPageGroupUserGroups.Visible = false;
          this.ribbonPageGroupJobs.Visible = false;
          this.ribbonPageGroupTemplates.Visible = false;
          // The map tools group is hidden only in this branch and its page 1 twin; the other
          // branches leave it as a previous page change set it.
          this.ribbonPageGroupMapTools.Visible = false;
          this.ribbonPageGroupComponents.Visible = true;

          // The tools group is turned on only in debug mode and is never turned off in this
          // branch, so outside debug mode it keeps whatever visibility it had before.
          if (Globals.IsDebugMode)
            this.ribbonPageGroupTools.Visible = true;


          barButtonItemAddNode.Visibility = BarItemVisibility.Always;
          barButtonItemAddSite.Visibility = BarItemVisibility.Always;
          barButtonItemDeleteNode.Visibility = BarItemVisibility.Always;
          barButtonItemDeleteSite.Visibility = BarItemVisibility.Always;
          barButtonItemImportPQZIPs.Visibility = BarItemVisibility.Always;

          treeContainer.BringToFront(); //Set the components tree bring to front because it may be covered by the Map View (if opened before)

          if (treeContainer.IsErrorLoadingTree)
            RefreshTreelist();

          // This runs after the tree has been brought to front, so the tip label ends up on top
          // only when the tree has nothing to show.
          if (treeContainer.IsTreeEmpty)
            lblStartTip.BringToFront();

          SetFENROBEXServiceButtons();
        }
        else if (barButtonItemTasks.Down)
        {
          // The tasks view shows the jobs and templates groups and hides components and tools; the
          // add/delete bar items keep their previous visibility.
          this.ribbonPageGroupActions.Visible = false;
          this.ribbonPageGroupUserGroups.Visible = false;
          this.ribbonPageGroupJobs.Visible = true;
          this.ribbonPageGroupTemplates.Visible = true;
          this.ribbonPageGroupComponents.Visible = false;
          this.ribbonPageGroupTools.Visible = false;

          treeContainer.BringToFront(); //Set the components tree bring to front because it may be covered by the Map View (if opened before)

          if (treeContainer.IsErrorLoadingTree)
            treeContainer.RefreshData();

          if (treeContainer.IsTreeEmpty)
            lblStartTip.BringToFront();
        }
        else
        {
          this.ribbonPageGroupActions.Visible = false;
          this.ribbonPageGroupUserGroups.Visible = false;
          this.ribbonPageGroupJobs.Visible = false;
          this.ribbonPageGroupTemplates.Visible = false;
          this.ribbonPageGroupComponents.Visible = false;
          this.ribbonPageGroupTools.Visible = false;

          // The branch for neither button also makes the map button visible but leaves the
          // ImportPQZIPs item as it was.
          barButtonItemAddNode.Visibility = BarItemVisibility.Always;
          barButtonItemAddSite.Visibility = BarItemVisibility.Always;
          barButtonItemDeleteNode.Visibility = BarItemVisibility.Always;
          barButtonItemDeleteSite.Visibility = BarItemVisibility.Always;
          barButtonItemMap.Visibility = BarItemVisibility.Always;


          treeContainer.BringToFront(); //Set the components tree bring to front because it may be covered by the Map View (if opened before)

          if (treeContainer.IsErrorLoadingTree)
            treeContainer.RefreshData();

          if (treeContainer.IsTreeEmpty)
            lblStartTip.BringToFront();
        }
      }
      #endregion //New Main Layout

      #region Old Main Layout

      else if (MainRibbonControl.SelectedPage.PageIndex == 1)
      {
        //Set the tree bring to front because it may be covered by the true tip label
        treeContainer.BringToFront();

        // Page 1 checks for an empty tree once before the branch and again inside each of the
        // first two branches after the tree is brought forward; the branch for neither button has
        // no second check.
        if (treeContainer.IsTreeEmpty)
          lblStartTip.BringToFront();

        if (barButtonItemNodesAndSites.Down)
        {
          this.ribbonPageGroupActions.Visible = false;
          this.ribbonPageGroupUserGroups.Visible = false;
          this.ribbonPageGroupJobs.Visible = false;
          this.ribbonPageGroupTemplates.Visible = false;
          this.ribbonPageGroupMapTools.Visible = false;
          this.ribbonPageGroupComponents.Visible = true;

          if (Globals.IsDebugMode)
            this.ribbonPageGroupTools.Visible = true;

          barButtonItemAddNode.Visibility = BarItemVisibility.Always;
          barButtonItemAddSite.Visibility = BarItemVisibility.Always;
          barButtonItemDeleteNode.Visibility = BarItemVisibility.Always;
          barButtonItemDeleteSite.Visibility = BarItemVisibility.Always;
          barButtonItemImportPQZIPs.Visibility = BarItemVisibility.Always;

          treeContainer.BringToFront(); //Set the components tree bring to front because it may be covered by the Map View (if opened before)

          if (treeContainer.IsErrorLoadingTree)
            RefreshTreelist();

          if (treeContainer.IsTreeEmpty)
            lblStartTip.BringToFront();

          SetFENROBEXServiceButtons();
        }
        else if (barButtonItemTasks.Down)
        {
          this.ribbonPageGroupActions.Visible = false;
          this.ribbonPageGroupUserGroups.Visible = false;
          this.ribbonPageGroupJobs.Visible = true;
          this.ribbonPageGroupTemplates.Visible = true;
          this.ribbonPageGroupComponents.Visible = false;
          this.ribbonPageGroupTools.Visible = false;

          treeContainer.BringToFront(); //Set the components tree bring to front because it may be covered by the Map View (if opened before)

          if (treeContainer.IsErrorLoadingTree)
            treeContainer.RefreshData();

          if (treeContainer.IsTreeEmpty)
            lblStartTip.BringToFront();
        }
        else
        {
          this.ribbonPageGroupActions.Visible = false;
          this.ribbonPageGroupUserGroups.Visible = false;
          this.ribbonPageGroupJobs.Visible = false;
          this.ribbonPageGroupTemplates.Visible = false;
          this.ribbonPageGroupComponents.Visible = false;
          this.ribbonPageGroupTools.Visible = false;

          barButtonItemAddNode.Visibility = BarItemVisibility.Always;
          barButtonItemAddSite.Visibility = BarItemVisibility.Always;
          barButtonItemDeleteNode.Visibility = BarItemVisibility.Always;
          barButtonItemDeleteSite.Visibility = BarItemVisibility.Always;
          barButtonItemMap.Visibility = BarItemVisibility.Always;

          treeContainer.BringToFront(); //Set the components tree bring to front because it may be covered by the Map View (if opened before)

          // The maximize button's glyph, caption and hint switch between the NormalMap and
          // MaximizeMap resources and translation keys to match the current map state. When the
          // map is maximized, the tree view is also maximized with the single-site nodes view into
          // Panel1.
          if (treeContainer.IsMapMaximized)
          {
            treeContainer.MaximizeTreeView(ucMainTreeList.TreeListView.SingleSiteNodes, SplitCollapsePanel.Panel1);

            barButtonItemMaximizeMap.LargeGlyph = Resources.NormalMap_32x32;
            barButtonItemMaximizeMap.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_NormalMap");
            barButtonItemMaximizeMap.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_NormalMap_Tooltip");
          }
          else
          {
            barButtonItemMaximizeMap.LargeGlyph = Resources.MaximizeMap_32x32;
            barButtonItemMaximizeMap.Caption = LanguagePack.Instance.Translate("MAINForm_Ribbon_MaximizeMap");
            barButtonItemMaximizeMap.Hint = LanguagePack.Instance.Translate("MAINForm_Ribbon_MaximizeMap_Tooltip");
          }

          //Treelist validation
          var SelectedComponents = treeContainer.GetSelectedComponents();
          // The brightness editor is turned back on only when exactly one component is selected,
          // its tag is FENROBEXSite, and its repository record has a map. Two selected sites, or
          // one selected server, leave it disabled from the check at the top.
          if (SelectedComponents.Count == 1)
          {
            var selectedNode = SelectedComponents[0] as TreeListNode;
            if ((TreeNodeType)selectedNode.Tag == TreeNodeType.FENROBEXSite)
            {
              // The site's physical name and the physical name of its tree root together form the
              // repository lookup key, with the root name passed first to TryGetComponent.
              String compName =
                (string)
                selectedNode.GetValue(
                  ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());

              //Validate if component exists in the local file.
              String parentName =
                (string)
                selectedNode.RootNode.GetValue(
                  ucMainTreeList.ColumnHeaders.ComponentPhysicalName.ToString());


              // If the lookup fails, the && stops evaluation before the cast, so the editor simply
              // stays disabled.
              SolsaVelRecord component;
              // The cast to SolsaVelSiteRecord relies on a FENROBEXSite tree node always mapping to
              // a site record.
              if (FENROBEXRepository.Instance.TryGetComponent(parentName, compName, out component) &&
                  ((SolsaVelSiteRecord) component).HasMap)
              {
                barEditItemBrightnessEditor.Enabled = true;
              }
            }
          }

          // The tree reload happens after the brightness decision, so a failed earlier load does
          // not affect which node was read above.
          if (treeContainer.IsErrorLoadingTree)
            treeContainer.RefreshData();
        }
      }

      #endregion //EndOLD Main Layout

      else if (MainRibbonControl.SelectedPage.PageIndex == 2)
      {
        // The users page hides the job, template, map tool and component groups and shows actions
        // and user groups; tools appear only in debug mode.
        ribbonPageGroupJobs.Visible = false;
        ribbonPageGroupTemplates.Visible = false;
        ribbonPageGroupMapTools.Visible = false;
        ribbonPageGroupComponents.Visible = false;
        ribbonPageGroupActions.Visible = true;
        ribbonPageGroupUserGroups.Visible = true;
        if (Globals.IsDebugMode)
          this.ribbonPageGroupTools.Visible = true;
      }
    }

    /// <summary>
    /// Pairs a snooze length with its start time, both as TimeSpan values in public fields.
    /// </summary>
    private class TimeToSnooze
    {
      #region PUBLIC MEMEBERS

      public TimeSpan SnoozeInterval;
      public TimeSpan SnoozeStart;

      #endregion //PUBLIC MEMEBERS
    }

    private void MainRibbonControl_ShowCustomizationMenu(object sender, RibbonCustomizationMenuEventArgs e)
    {
      // Setting ShowCustomizationMenu to false stops the ribbon from opening its right-click
      // customization menu.
      e.ShowCustomizationMenu = false;
    }

    /// <summary>
    /// The wizard opens only after the form is visible, and only if the missing-database flag was
    /// set and no wizard has been loaded yet.
    /// </summary>
    private void frmMain_Shown(object sender, EventArgs e)
    {
      if (_IsServerMissingDatabaseRunningEventFired && !_IsComponentsCreationWizardLoaded)
      {
        var wizard = new frmComponentsCreationWizard();
        // The loaded flag is set before Show, so a later Shown event cannot open a second wizard.
        _IsComponentsCreationWizardLoaded = true;

        // Show(this) opens the wizard without blocking, with this form as its owner.
        wizard.Show(this);

        // Clearing the flag makes the condition false on any later Shown event.
        _IsServerMissingDatabaseRunningEventFired = false;
      }
    }

    #endregion //EVENTS HANDLER
    
    #region PRIVATE METHODS

    #region UPDATE LANGUAGE

    /// <summary>
    /// Callable from any thread. Off the UI thread it runs RefreshUI__thread through a blocking
    /// Invoke and returns; on the UI thread it runs it directly.
    /// </summary>
    private void RefreshUI()
    {
      if (InvokeRequired)
      {
        this.Invoke(new RefreshUI__delegate(RefreshUI__thread));
        return;
      }
      RefreshUI__thread();
    }
    private delegate void RefreshUI__delegate();
    /// <summary>
    /// Reloads translated text on the form and tree before measuring captions, because the button
    /// widths depend on the new language's wording.
    /// </summary>
    private void RefreshUI__thread()
    {
      try
      {
        LoadLanguage();
        treeContainer.LoadLanguage();
        treeContainer.RefreshData();

        //refresh the buttons width
        int MaxTextWidth = 0;
        int TextWidth;
        foreach (BarButtonItem button in _RibbonButtons)
        {
          TextWidth = Globals.CalculateTextLengthInPixels(button.Caption, button.Font);
          if (MaxTextWidth < TextWidth)
            MaxTextWidth = TextWidth;
        }
        if (MaxTextWidth < MIN_RIBBON_WIDTH)
          MaxTextWidth = MIN_RIBBON_WIDTH;

        foreach (BarButtonItem button in _RibbonButtons)
        {
          button.LargeWidth = MaxTextWidth + TEXT_MARGIN;
        }
      }
      catch
      {
      }
    }

    #endregion //UPDATE LANGUAGE

    #region RIBBON BUTTONS EVENTS

    /// <summary>
    /// Requires exactly one selected tree node tagged FENROBEXServer whose physical name resolves
    /// to a server in the repository. Any other selection returns without a message. A server with
    /// security disabled shows a translated warning instead of the dialog.
    /// </summary>
    private void barButtonItemAddUserGroup_ItemClick(object sender, ItemClickEventArgs e)
    {
      var SelectedComponents = treeContainer.GetSelectedComponents();

      if (SelectedComponents.Count != 1)
      {
        return;
      }

      var nd = SelectedComponents[0] as TreeListNode;
      if ((TreeNodeType)nd.Tag != TreeNodeType.FENROBEXServer)
      {
        return;
      }

      String serverName = treeContainer.GetNodePhysicalName(nd);

      var server = FENROBEXRepository.Instance.GetServer(serverName);

      if (server == null)
      {
        return;
      }

      if (!server.IsSecurityEnabled)
      {
        MessageBox.Show(this, LanguagePack.Instance.Translate("UserManager_SecurityDisabledErrorMsg2"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // The server is assigned to the dialog before the modal ShowDialog call, so the dialog has
      // it from the moment it opens.
      frmAddUserGroup frm = new frmAddUserGroup() { Server = server };
      frm.ShowDialog(this);
    }

    private void barButtonItemViewGroups_ItemClick(object sender, ItemClickEventArgs e)
    {
    }

    /// <summary>
    /// Runs the same selection, server and security checks as the user-group handler, but uses its
    /// own warning key and opens frmAddAction instead.
    /// </summary>
    private void barButtonItemAddAction_ItemClick(object sender, ItemClickEventArgs e)
    {
      var SelectedComponents = treeContainer.GetSelectedComponents();

      if (SelectedComponents.Count != 1)
      {
        return;
      }

      var nd = SelectedComponents[0] as TreeListNode;
      if ((TreeNodeType)nd.Tag != TreeNodeType.FENROBEXServer)
      {
        return;
      }

      String serverName = treeContainer.GetNodePhysicalName(nd);

      var server = FENROBEXRepository.Instance.GetServer(serverName);

      if (server == null)
      {
        return;
      }

      if (!server.IsSecurityEnabled)
      {
        MessageBox.Show(this, LanguagePack.Instance.Translate("UserManager_SecurityDisabledErrorMsg3"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      frmAddAction frm = new frmAddAction() { Server = server };
      frm.ShowDialog(this);
    }
    #endregion //RIBBON BUTTONS EVENTS

    /// <summary>
    /// Holds one path string in a public field of a reference type.
    /// </summary>
    private class PathObject
    {
      public string Path;
    };

    #endregion //PRIVATE METHODS
    #region Component operations

    /// <summary>
    /// Contains all components operations
    /// </summary>
    public enum ComponentOperations
    {
      AddNode,
      AddSite,
      Delete,
      Upgrade,
      UpgradeAll,
      Enable,
      Disable,
      Refresh,
      Rename,
      Config,
      COMTradeExport,
      PQDIFExport,
      PQZIPExport,
      CopyLink,
      AddJob,
      ModifyJob,
      DeleteJob,
      StopJob,
      OpenOutputFolder,
      EventLog,
      AddTemplate,
      ModifyTemplate,
      DeleteTemplate
    }

    /// <summary>
    /// Bundles one component with four nullable request types (node, site, server and manager) and
    /// an integer interval. Because each request type is nullable, any of them can be left unset.
    /// </summary>
    private class OperationArguments
    {
      #region PUBLIC MEMBERS

      public SolsaVelRecord Component;
      public FENROBEX.Server.Common.Node.OperationRequestType? NodeOperation;
      public FENROBEX.Server.Common.Site.OperationRequestType? SiteOperation;
      public FENROBEX.Server.Common.Server.OperationRequestType? ServerOperation;

      public FENROBEX.Server.Common.Manager.OperationRequestType? ManagerOperation;
      public int TimeInterval;

      #endregion //PUBLIC MEMBERS
    }

    #endregion //Component operations

    #region Threading

		/// <summary>
		/// These delegate types match the signatures of the methods they name, following the same
		/// pattern RefreshUI uses with its own delegate to run work on the UI thread.
		/// </summary>
		private delegate void CreateAlertControl__delegate(NotifyMessage message);
		private delegate void OnTimeChanged__delegate();
    private delegate void ShowStartTipLabel__delegate(bool show);
    private delegate void SetFENROBEXServiceButtons__delegate();
    private delegate void ResetMenuButtons__delegate(ucMainTreeList.TreeListView view, List<Object> SelectedComponents);
    /// <summary>
    /// Returns a DialogResult so a caller on another thread can get the user's button choice back
    /// through Invoke.
    /// </summary>
    private delegate DialogResult ShowMessage__delegate(String msg, MessageBoxIcon icon, MessageBoxButtons buttons, MessageBoxDefaultButton button);

    #endregion //Threading

    #region Enums and Structs

    /// <summary>
    /// Enumeration that defines the possible layouts for the components tree.
    /// </summary>
    private enum ComponentsListStyle
    {
      PhysicalTree,
      LogicalTree,
      List
    };

    /// <summary>
    /// Tells the main components tree apart from the jobs tree.
    /// </summary>
    private enum TreeListType
    {
      Main,
      Jobs
    }

    /// <summary>
    /// Enumeration that defines the possible tree list filters.
    /// </summary>
    public enum TreelistFilter
    {
      All,//!< All system components will be shown in the Components Tree List.
      Nodes,//!< Only the Nodes will be shown in the components tree.
      Sites,//!< Only the Sites will be shown in the components tree.
      Local //!< Only the Local Database will be shown in the components tree.
    }

    #endregion //Enums and Structs
  }
}
