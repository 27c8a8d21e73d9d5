/*
 * Handles every command chosen from the main tree's context menu. A pre-pass reads the first
 * selected tree entry and the root of its branch, both from column 1, and turns them into a
 * repository record, the owning server record and, for the leading run of node, site or server
 * entries, a list of records with flags for which kinds were seen. A switch on the chosen
 * operation then does one of three things: opens a dialog or configuration page, calls another
 * routine of the form, or wraps a remote request in OperationArguments and runs it on a new thread
 * through operation__thread. Many remote actions first pass AuthenticateUserAndAuthrizeAction and
 * end the whole handler when it refuses. A small helper quotes paths and addresses passed to
 * external programs.
 */
namespace FENROBEX.Client.Winform {
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.ServiceProcess;
  using System.Text;
  using System.ServiceModel;
  using System.Threading;
  using System.Windows.Forms;
  using DevExpress.XtraBars;
  using DevExpress.XtraBars.Ribbon;
  using DevExpress.XtraEditors;
  using DevExpress.XtraLayout;
  using DevExpress.XtraTreeList;
  using DevExpress.XtraTreeList.Nodes;
  using FENROBEX.Client.Winform.UIElements.Main;
  using FENROBEX.Client.Winform.UIElements.Main.TreeList;
  using FENROBEX.Client.Winform.UIElements.Node;
  using FENROBEX.Client.Winform.UIElements.Site;
  using FENROBEX.Client.Winform.UIElements.Server;
  using FENROBEX.Client.Winform.Utils;
  using FENROBEX.Server.Common;
  using FENROBEX.Server.Common.Network;
  using FENROBEX.Server.Common.Manager;
  using FENROBEX.Server.Common.Network.SolsaVel;
  using FENROBEX.Server.Common.Node;
  using FENROBEX.Server.Common.Site;
  using FENROBEX.Logger;
  using TreeObject = global::FENROBEX.Client.Winform.Utils.TreeObject;
  using ColumnOperations = global::FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList.ColumnOperations;
  using OperationRequestType = global::FENROBEX.Server.Common.Node.OperationRequestType;
  using FENROBEX.Client.Winform.UIElements.Main.Reports;
  using FENROBEX.Client.Winform.UIElements.Security;
  using System.Data;
  using FENROBEX.Server.Common.Server;

  public partial class frmMain : RibbonForm {

    #region Context Menu

    /// <summary>
    /// Runs one context-menu choice against the current tree selection. SelectedComponents holds
    /// TreeListNode rows. Column 1 of each row is that entry's key, and column 1 of the root row is
    /// the server key (rootID) that scopes every repository lookup below. Several cases use return
    /// rather than break, which leaves the whole handler at once. Inside a foreach, break only
    /// leaves the loop and then reaches the case's own break.
    /// </summary>
    private void OnContextMenuItemActivated(object Sender, ColumnOperations Op, List<object> SelectedComponents) {
      TreeListNode entry = null;
      SolsaVelRecord comp = null;
      string rootID = string.Empty;
      //Fill mass-properties for multiple selection
      SolsaVelServerRecord server = null;
      string selectedId = string.Empty;
      // The three kind flags describe what reached componentList. More than one can be true for a
      // mixed selection, and the configuration cases choose among them in a fixed order.
      bool nodesSelected = false;
      bool sitesSelected = false;
      bool serversSelected = false;
      SolsaVelRecord secondary = null;
      // Records found for the leading run of node, site or server entries. The configuration cases
      // hand this list to the config forms unchanged.
      List<SolsaVelRecord> componentList = new List<SolsaVelRecord>();

      // With an empty selection none of this runs. entry and server stay null and rootID stays
      // empty, so the cases that read them first check SelectedComponents.Count.
      if (SelectedComponents.Count > 0) {
        entry = SelectedComponents[0] as TreeListNode;
        // A first item that is not a TreeListNode, or a row with a negative Id, ends the handler
        // for every operation. This includes operations that need no selection at all.
        if (entry == null) {
          return;
        }
        if (entry.Id < 0) {
          return;
        }
        // Any exception in this block is swallowed, for example a failed cast of the tag or of
        // column 1. The handler then goes on with whatever was assigned before the failure, so
        // comp may still be null.
        try {
          object nodeid = entry.GetValue(1);
          // The root row of the branch is the server entry. Its key both fetches the server record
          // and is passed as the first argument of every TryGetComponent call.
          rootID = (string)entry.RootNode.GetValue(1);

          server = FENROBEXRepository.Instance.GetServer(rootID);

          // comp is only resolved when the first entry's key is a string and the row is tagged as
          // a node, site or server. A missing record for such a row ends the handler. Other row
          // kinds, such as jobs or templates, leave comp null.
          if (nodeid is string) {
            if (((TreeObject.TreeNodeType)entry.Tag == TreeObject.TreeNodeType.FENROBEXNode) || ((TreeObject.TreeNodeType)entry.Tag == TreeObject.TreeNodeType.FENROBEXSite) || ((TreeObject.TreeNodeType)entry.Tag == TreeObject.TreeNodeType.FENROBEXServer)) {
              if (!FENROBEXRepository.Instance.TryGetComponent(rootID, (string)nodeid, out comp)) {
                return;
              }
            }
          }

        } catch {
        }

        // The loop stops at the first row that is not a node, site or server. For a selection of
        // node A, then a job, then node B, only node A reaches componentList. Rows whose key is
        // not found are skipped without stopping the loop.
        foreach (object n in SelectedComponents) {
          if ((((TreeObject.TreeNodeType)((TreeListNode)n).Tag != TreeObject.TreeNodeType.FENROBEXNode) && ((TreeObject.TreeNodeType)((TreeListNode)n).Tag != TreeObject.TreeNodeType.FENROBEXSite) && ((TreeObject.TreeNodeType)((TreeListNode)n).Tag != TreeObject.TreeNodeType.FENROBEXServer))) {
            break;
          }

          selectedId = (string)((TreeListNode)n).GetValue(1);

          // Each record found sets one flag by its type, tested as site, then node, then server,
          // and is added to componentList whichever flag it set.
          if (FENROBEXRepository.Instance.TryGetComponent(rootID, selectedId, out secondary)) {
            if (secondary is SolsaVelSiteRecord) {
              sitesSelected = true;
            } else if (secondary is SolsaVelNodeRecord) {
              nodesSelected = true;
            } else if (secondary is SolsaVelServerRecord) {
              serversSelected = true;
            }
            componentList.Add(secondary);
          }
        }
      }


      // Operations with no case here fall out of the switch and do nothing.
      switch (Op) {
        case ColumnOperations.Refresh:
          // With a selection, each selected entry is refreshed on its own. With none, the whole
          // tree is reloaded by RefreshData. Expansion state and the selected component are saved
          // first, so the tree can be restored after its records change.
          if(SelectedComponents.Count > 0) {
            treeContainer.SaveTreeListStatus();
            treeContainer.SaveSelectedComponent();

            foreach(TreeListNode node in SelectedComponents) {
              string nid = (string)node.GetValue(1);
              SolsaVelRecord nrec = null;

              // A key that is not found ends the handler, so rows after it in the selection are
              // not refreshed.
              if(!FENROBEXRepository.Instance.TryGetComponent(rootID, nid, out nrec)) {
                return;
              }

              // A server is queued for a repository refresh under its own physical name, given as
              // both the server and the component argument, and its tree row's status is redrawn
              // right away. A site is queued under its related server's physical name.
              if(nrec is SolsaVelServerRecord) {
                FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(nrec.PhysicalName, nrec.PhysicalName, SolsaVelInfo.ComponentType.Server);
                treeContainer.UpdateComponentVisualStatus(nrec.PhysicalName);
              } else if(nrec is SolsaVelSiteRecord) {
                FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(nrec.RelatedServer.PhysicalName, nrec.PhysicalName, SolsaVelInfo.ComponentType.Site);
              } else if(nrec is SolsaVelNodeRecord) {
                // A node refresh is three blocking requests in turn, each with a time interval of
                // 120: database refresh signal, file fetcher refresh, then data coordinator
                // refresh. A FaultException from any one is logged as a single warning and skips
                // the rest for that node, and the loop goes on. Other exception types are not
                // caught here.
                try {
                  ((SolsaVelNodeRecord)nrec).RequestOperation(OperationRequestType.DALSignalDatabaseRefresh, null, 120);
                  ((SolsaVelNodeRecord)nrec).RequestOperation(OperationRequestType.RefreshFileFetcher, null, 120);
                  ((SolsaVelNodeRecord)nrec).RequestOperation(OperationRequestType.RefreshDataCoordinator, null, 120);
                } catch(FaultException) {
                  Globals.Log.Report(LogType.Warning, "Refresh operation failed for DAL and/or FileFetcher and/or DataCoordinator", "system");
                }
              } else {
                // Any other record type falls back to RefreshJob, which reads the selection
                // itself.
                if(SelectedComponents != null && SelectedComponents.Count > 0) {
                  RefreshJob();
                }
              }
            }
          } else {
            treeContainer.RefreshData();
          }
          break;

        case ColumnOperations.ClearPopups:
          ClearPopups();
          break;

        case ColumnOperations.AddServer:
          AddServer();
          break;

        case ColumnOperations.ConnectToServer:
          try {
            // The connect dialog is modal to this form. Any exception while loading its language
            // or showing it is swallowed.
            frmConnectToServer connectToServer = new frmConnectToServer();
            connectToServer.LoadLanguage();
            connectToServer.ShowDialog(this);
          } catch {
          }
          break;

        case ColumnOperations.DisconnectFromServer:
          try {
            if (SelectedComponents.Count == 0) {
              break;
            }

            // Disconnect acts on the first selected row only. Its key is given as both the server
            // key and the component key when the entry is removed from the repository.
            string selectionKey = (string)((TreeListNode) SelectedComponents[0]).GetValue(1);
            // The confirmation names the server as its virtual name followed by its URL in
            // brackets. When that text contains Globals.Default_Server, the second confirmation
            // message is used instead of the first. Any exception while building the text or
            // removing the entry is swallowed, and nothing further happens.
            string serverAddress = server.VirtualName + " [" + server.ServerURL.ToString() + "]";
            string message = string.Empty;

            if(serverAddress.Contains(Globals.Default_Server)) {
              message = string.Format(LanguagePack.Instance.Translate("TreeList_Disconnect_ConfirmationMsg2"), serverAddress);
            } else {
              message = string.Format(LanguagePack.Instance.Translate("TreeList_Disconnect_ConfirmationMsg"), serverAddress);
            }

            // Cancel is the default button, so pressing Enter keeps the server connected.
            DialogResult result = this.ShowMessage(message, MessageBoxIcon.Question, MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2);
            if (result == System.Windows.Forms.DialogResult.Cancel) {
              break;
            }
            FENROBEXRepository.Instance.RemoveComponentFromRepository(selectionKey, selectionKey);
          } catch {
          }
          break;

        case ColumnOperations.ChangeCommunicationBinding:
          // ChangeCommunicationBinding finds its own target. This case only requires that
          // something is selected.
          if (SelectedComponents.Count == 0) {
            break;
          }

          ChangeCommunicationBinding();
          break;

        case ColumnOperations.RestartServer:
          // Each selected row that resolves to a server record gets its own background thread.
          // Rows that are not servers are skipped.
          foreach (TreeListNode n in SelectedComponents) {
            //Start this operation on a different thread because it will cause a connection to drop
            string ServerName = (string)n.GetValue(1);
            SolsaVelRecord server_rec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, ServerName, out server_rec) && server_rec is SolsaVelServerRecord) {
              //There is a keepalive thread running, just spawn it and let him work on his own
              if (rootID == "http://localhost/fenrobex") {
                break;
              }
              // The manager record is looked up by the server's physical name and becomes the
              // thread's Component. Only ManagerOperation is set, to a keep-alive check with a
              // time interval of 120.
              SolsaVelManagerRecord mgr = FENROBEXRepository.Instance.GetManager(server_rec.PhysicalName);
              OperationArguments arguments = new OperationArguments() {
                Component = mgr,
                NodeOperation = null,
                SiteOperation = null,
                ServerOperation = null,
                ManagerOperation = FENROBEX.Server.Common.Manager.OperationRequestType.KeepAliveCheck,
                TimeInterval = 120,
              };
              // operation__thread receives the OperationArguments as its single object parameter.
              // The thread name Server_Restart identifies it while it runs.
              Thread restartThread = new Thread(new ParameterizedThreadStart(operation__thread));
              restartThread.Name = "Server_Restart";
              restartThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.CreateDatabase:
          // Any exception from the database-creation routine is swallowed, leaving the form as it
          // was.
          try {
            CreateDatabase();
          } catch {
          }
          break;

        case ColumnOperations.RunComponentsWizard:
          // Any exception from the components wizard is likewise swallowed.
          try {
            RunComponentsWizard();
          } catch {
          }
          break;

        case ColumnOperations.AddNode:
          SolsaVelRecord rec = null;
          // A node is only added when the first selected row resolves to a site record. Otherwise
          // the command does nothing. AddNode reads its target site itself.
          if (SelectedComponents.Count > 0) {

            string selectedServer = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, selectedServer, out rec) && rec is SolsaVelSiteRecord) {
              AddNode();
            }
          }

          break;

        case ColumnOperations.AddNodes:
          // rec was declared in the AddNode section. All sections of one switch share a single
          // scope, so it is reset here rather than declared again. section and other names further
          // down follow the same rule.
          rec = null;
          if (SelectedComponents.Count > 0) {

            string selectedServer = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, selectedServer, out rec) && rec is SolsaVelSiteRecord) {
              AddNodes();
            }
          }

          break;

        case ColumnOperations.AddSite:
          SolsaVelRecord site = null;
          if (SelectedComponents.Count > 0) {

            string selectedServer = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            // AddSite runs when the first selected row is either a site or a server record. Both
            // branches make the same call.
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, selectedServer, out site)) {
              if (site is SolsaVelSiteRecord) {
                AddSite();
              } else if (site is SolsaVelServerRecord) {
                AddSite();
              }
            }
          }
          break;

        case ColumnOperations.Delete:
          // Delete chooses by record type. A server is deleted without checking its connection.
          // Sites, nodes and remote components need server.IsLastConnectionSuccessful to be true;
          // otherwise a warning names the server and nothing is deleted.
          if (SelectedComponents.Count > 0) {
            string componentName = ((string)((TreeListNode)SelectedComponents[0]).GetValue(1));
            SolsaVelRecord record = null;


            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record) && record is SolsaVelServerRecord) {
              DeleteServer();
            } else if(server.IsLastConnectionSuccessful) {
              // The site and node tests are separate ifs, so each record type reaches only its own
              // delete routine.
              if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record)) {
                if(record is SolsaVelSiteRecord) {
                  DeleteSite();
                }

                if(record is SolsaVelNodeRecord) {
                  DeleteNode();
                }
              } else {
                // Case 'Remote' component from connected Sites
                if((TreeObject.TreeNodeType)((TreeListNode)SelectedComponents[0]).Tag != TreeObject.TreeNodeType.FENROBEXRemoteComponent) {
                  // A key that is not in the repository can only be deleted when its row is tagged
                  // as a remote component. Any other unknown row is left alone.
                  break;
                }

                // Verify the site hosting the remote component
                TreeListNode siteEntry = treeContainer.FindFirstParentSiteForNode((TreeListNode)SelectedComponents[0]);
                string siteID = string.Empty;
                // Without a parent site row above it in the tree, the remote component is not
                // deleted.
                if (siteEntry == null) {
                  break;
                }

                siteID = (string)siteEntry.GetValue(1);

                // The removal goes through the branch's server record, with the component key
                // exactly as it appears in the tree.
                SolsaVelRecord selected_server = FENROBEXRepository.Instance.GetServer(rootID);
                DeleteUnrecognizedComponent(selected_server, componentName);
              }
            } else {
              string msg = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
              MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
          }
          break;

        case ColumnOperations.ImportComponents:
          SolsaVelRecord selComponent = null;
          if (SelectedComponents.Count > 0) {
            string selectedServer = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            // Import only runs when the first selected row is a server, and it receives that
            // server record.
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, selectedServer, out selComponent) &&
                selComponent is SolsaVelServerRecord) {
              ImportComponents((SolsaVelServerRecord)selComponent);
            }
          }
          break;

        case ColumnOperations.Upgrade:
          // Both upgrade routines receive the raw selection and do their own filtering.
          Upgrade(SelectedComponents);
          break;

        case ColumnOperations.UpgradeAll:
          UpgradeAllComponents(SelectedComponents);
          break;

        case ColumnOperations.EnableSecurity:
          EnableSecurity();
          break;

        case ColumnOperations.Config:
          // Config opens one configuration form for componentList, chosen by the first flag set in
          // the order site, node, server. For a mixed selection of sites and nodes only ConfigSite
          // runs, and it still receives the whole list.
          if (SelectedComponents.Count > 0) {
            if (sitesSelected) {
              ConfigSite(componentList);
            } else if (nodesSelected) {
              ConfigNode(componentList);
            } else if (serversSelected) {
              ConfigServer(componentList);
            }
          }
          break;

        case ColumnOperations.ModifyDBConnection:
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord record = null;
            // Each record type has its own ModifyDBConnection overload, and the cast decides which
            // one runs.
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record)) {
              if(record is SolsaVelServerRecord) {
                ModifyDBConnection((SolsaVelServerRecord)record);
              }

              if(record is SolsaVelSiteRecord) {
                ModifyDBConnection((SolsaVelSiteRecord)record);
              }

              if (record is SolsaVelNodeRecord) {
                ModifyDBConnection((SolsaVelNodeRecord)record);
              }
            }
          }
          break;

        case ColumnOperations.LogViewer:
          // The four log-viewer cases differ only in the view they open for the first selected
          // record: the default view, then the downloading, data coordinator and database views.
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord record = null;
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record)) {
              OpenLogViewer(record);
            }
          }
          break;

        case ColumnOperations.LogViewerFTP:
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord record = null;
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record)) {
              OpenLogViewer(record, ucLogViewer.LogView.Downloading);
            }
          }
          break;

        case ColumnOperations.LogViewerDataCoordinator:
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord record = null;
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record)) {
              OpenLogViewer(record, ucLogViewer.LogView.DataCoordinator);
            }
          }
          break;

        case ColumnOperations.LogViewerDatabase:
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord record = null;
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record)) {
              OpenLogViewer(record, ucLogViewer.LogView.Database);
            }
          }
          break;

        case ColumnOperations.Rename:
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord record = null;
            // Rename reuses the site and node config forms, opened on their name tab. A selection
            // of servers only does nothing, because no branch handles serversSelected.
            string rename = "tabName";

            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record)) {
              if (SelectedComponents.Count > 0) {
                if (sitesSelected)
                {
                  ConfigSite(componentList, rename);
                }
                else if (nodesSelected)
                {
                  ConfigNode(componentList, rename);
                }
              }
            }
          }
          break;

        case ColumnOperations.CopyLink:
          // Copy link places the server's absolute URI on the clipboard. Other record types do
          // nothing, and clipboard exceptions are swallowed.
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord record = null;
            if (!FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out record)) {
              break;
            }

            if(record is SolsaVelServerRecord) {
              try {
                Clipboard.SetText((record as SolsaVelServerRecord).ServerURL.AbsoluteUri);
              } catch {
              }
            }
          }
          break;

        case ColumnOperations.ResetPQZIPFiles:
          SolsaVelRecord res_record = null;
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            // Resetting PQZIP files is only offered for a node record, which is passed on typed.
            if(FENROBEXRepository.Instance.TryGetComponent(rootID,componentName, out res_record) &&
               res_record is SolsaVelNodeRecord) {
              ResetPQZIPFiles((SolsaVelNodeRecord)res_record);
            }
          }
          break;

        case ColumnOperations.NotificationsManager:
          SolsaVelRecord notf_record = null;
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            // The notifications manager opens for a server or a site record. Both branches make
            // the same call.
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out notf_record)) {
              if(notf_record is SolsaVelServerRecord) {
                NotificationsManager(notf_record);
              } else if(notf_record is SolsaVelSiteRecord) {
                NotificationsManager(notf_record);
              }
            }
          }
          break;

        case ColumnOperations.EventViewer:
          // The event viewer has two paths. For a job row, the parent row's key is split on ':'
          // and its first part names the site: "SiteA:1" gives "SiteA". The job is then taken from
          // that site's Jobs by name. For a node, site or server row, the viewer opens for that
          // record with no job. Other row kinds do nothing.
          if (SelectedComponents.Count > 0) {
            SolsaVelRecord siteRecord = null;
            SolsaVelRecord nodeRecord = null;

            TreeListNode entryName = (TreeListNode)SelectedComponents[0];
            string nodeId = (string)entryName.GetValue(1);

            if((TreeObject.TreeNodeType)entryName.Tag == TreeObject.TreeNodeType.Job) {
              TreeListNode entryNode = entryName.ParentNode;
              string jobName = (string)entryName.GetValue(1);
              string pathName = (string)entryNode.GetValue(1);
              string[] name = pathName.Split(':');

              // A missing site or a record that is not a site ends the handler without a message.
              if (!FENROBEXRepository.Instance.TryGetComponent(rootID, name[0], out siteRecord)) {
                return;
              }

              if(!(siteRecord is SolsaVelSiteRecord)) {
                return;
              }

              // CheckServerConnection is asked before anything opens. When it returns false, a
              // message names the server and the case ends.
              if(!server.CheckServerConnection()) {
                string msgError = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                MessageBox.Show(this, msgError, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                break;
              }

              // Jobs is indexed directly by the job row's key, with no ContainsKey test first.
              JobRecord jr = (siteRecord as SolsaVelSiteRecord).Jobs[jobName];
              OpenEventViewer(siteRecord, jr);
            } else {
              if((TreeObject.TreeNodeType)entryName.Tag == TreeObject.TreeNodeType.FENROBEXNode ||
                 (TreeObject.TreeNodeType)entryName.Tag == TreeObject.TreeNodeType.FENROBEXSite ||
                 (TreeObject.TreeNodeType)entryName.Tag == TreeObject.TreeNodeType.FENROBEXServer) {

                if (!FENROBEXRepository.Instance.TryGetComponent(rootID, nodeId, out nodeRecord)) {
                  return;
                }

                // For component rows, a missing server record ends the case quietly before the
                // connection is checked.
                if(server == null) {
                  break;
                }

                if(!server.CheckServerConnection()) {
                  string msgError = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
                  MessageBox.Show(this, msgError, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                  break;
                }

                OpenEventViewer(nodeRecord, null);
              }
            }
          }
          break;

        case ColumnOperations.LogIn:
          SolsaVelRecord login_record = null;

          if (SelectedComponents.Count > 0) {
            // The log-in, log-out, discard-credentials and switch-user cases all need the first
            // row to be a server record. The last three share LogOut and differ only in the
            // LogOutOption they pass.
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out login_record) &&
               login_record is SolsaVelServerRecord) {
              LogIn((SolsaVelServerRecord)login_record);
            }
          }
          break;

        case ColumnOperations.LogOut:
          SolsaVelRecord logout_record = null;

          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out logout_record) &&
               logout_record is SolsaVelServerRecord) {
              LogOut((SolsaVelServerRecord)logout_record, LogOutOption.LogOut);
            }
          }
          break;


        case ColumnOperations.LogOutDiscardCredentials:
          SolsaVelRecord logoutdiscard_record = null;

          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out logoutdiscard_record) &&
               logoutdiscard_record is SolsaVelServerRecord) {
              LogOut((SolsaVelServerRecord)logoutdiscard_record, LogOutOption.LogOutAndDiscardCredentials);
            }
          }
          break;

        case ColumnOperations.SwitchUser:
          SolsaVelRecord switchUser_record = null;

          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out switchUser_record) &&
               switchUser_record is SolsaVelServerRecord) {
              LogOut((SolsaVelServerRecord)switchUser_record, LogOutOption.SwitchUser);
            }
          }
          break;

        case ColumnOperations.UserManager:
          SolsaVelRecord userManager_record = null;

          if (SelectedComponents.Count > 0) {
            // The user manager also opens only for a server record.
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out userManager_record) &&
               userManager_record is SolsaVelServerRecord) {
              UserManager((SolsaVelServerRecord)userManager_record);
            }
          }
          break;

        case ColumnOperations.DBReindex:
          if (SelectedComponents.Count > 0) {
            // Reindex acts on the pre-pass entry, the first selected row. Authorization and a
            // Yes/No confirmation both happen before the type test. A site or server record can
            // therefore pass both and still start nothing; only a node record gets a
            // DAL_RebuildIndexes thread.
            string componentName = (string)entry.GetValue(1);
            SolsaVelRecord reindex_rec = null;
            if(!FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out reindex_rec)) {
              break;
            }

            // Authorization is checked against the branch's server record with the component's
            // physical name. A refusal, like a No answer below, returns from the handler.
            if(!AuthenticateUserAndAuthrizeAction(server, reindex_rec.PhysicalName, ServerOperation.DatabaseRebuildIndexes)) {
              return;
            }

            DialogResult dlgRes = MessageBox.Show(this, LanguagePack.Instance.Translate("NodeDatabase_Reindex_Message"), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if(dlgRes == DialogResult.No) {
              return;
            }

            if (reindex_rec is SolsaVelNodeRecord) {
              OperationArguments arguments = new OperationArguments() {
                Component = reindex_rec,
                NodeOperation = OperationRequestType.DAL_RebuildIndexes,
                SiteOperation = null,
                TimeInterval = 120,
              };

              Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
              operationThread.Name = "DAL_RebuildIndexesOp";
              operationThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.DBRefresh:
          // Every selected entry is authorized before any refresh goes out.
          foreach (TreeListNode n in SelectedComponents) {
            string componentName = (string)n.GetValue(1);

            // This first pass authorizes with the row's tree key as the component name, and stops
            // on the first refusal before any request is sent.
            if(!AuthenticateUserAndAuthrizeAction(server, componentName, ServerOperation.DatabaseRefreshNode)) {
              return;
            }
          }

          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord refresh_rec = null;
            // Only node records get a database refresh thread, with a time interval of 120. These
            // threads are started without a name.
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out refresh_rec) && refresh_rec is SolsaVelNodeRecord) {
              OperationArguments arguments = new OperationArguments() {
                Component = refresh_rec,
                NodeOperation = OperationRequestType.DALSignalDatabaseRefresh,
                SiteOperation = null,
                TimeInterval = 120,
              };
              Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
              operationThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.DBConfigureService:
          // section is declared here and reassigned by later data-coordinator and FTP cases, which
          // share the switch scope.
          string section = "tabDatabase";
          if (SelectedComponents.Count > 0) {
            // Database configuration opens the forms on "tabDatabase". The flags are tested in
            // node, site, server order, unlike Config, which tests sites first.
            if (nodesSelected) {
              ConfigNode(componentList, section);
            } else if(sitesSelected) {
              ConfigSite(componentList, section);
            } else if (serversSelected) {
              ConfigServer(componentList, section);
            }
          }
          break;

        case ColumnOperations.DBTruncateData:
          // Truncation works on comp from the pre-pass. comp is null unless the first row was a
          // node, site or server found in the repository.
          if (comp == null) {
            break;
          }

          // A server record is authorized against itself. Any other record is authorized against
          // its RelatedServer, with its own physical name in both cases.
          if(comp is SolsaVelServerRecord) {
            if(!AuthenticateUserAndAuthrizeAction((SolsaVelServerRecord)comp, comp.PhysicalName, ServerOperation.DataPurge)) {
              return;
            }
          } else {
            if(!AuthenticateUserAndAuthrizeAction(comp.RelatedServer, comp.PhysicalName, ServerOperation.DataPurge)) {
              return;
            }
          }

          // The purge dialog receives the record and is shown modally with no owner window.
          frmNodeDeleteData dlgPurge = new frmNodeDeleteData(comp);
          dlgPurge.LoadLanguage();
          dlgPurge.ShowDialog();
          break;

        case ColumnOperations.DBDeleteLogEntries:
          if (SelectedComponents.Count > 0) {
            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord removeLogEntriesReord = null;
            if (!FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out removeLogEntriesReord)) {
              break;
            }

            frmRemoveLogEntries dlgRemove = new frmRemoveLogEntries();
            // The dialog's Server is set with an as-cast, so for a site or node record it receives
            // null.
            dlgRemove.Server = removeLogEntriesReord as SolsaVelServerRecord;
            dlgRemove.LoadLanguage();
            dlgRemove.ShowDialog();
          }
          break;

        case ColumnOperations.DBStatisticsReport:
          if (SelectedComponents.Count > 0) {
            if(comp == null) {
              break;
            }

            // The statistics report authorizes comp the same way as truncation. It then looks up
            // the first row's key again to give the record to the dialog.
            if(comp is SolsaVelServerRecord) {
              if (!AuthenticateUserAndAuthrizeAction(
                (SolsaVelServerRecord)comp,
                comp.PhysicalName,
                ServerOperation.DatabaseStatisticsReport)) {
                return;
              }
            } else {
              if (!AuthenticateUserAndAuthrizeAction(
                comp.RelatedServer,
                comp.PhysicalName,
                ServerOperation.DatabaseStatisticsReport)) {
                return;
              }
            }

            string componentName = (string)((TreeListNode)SelectedComponents[0]).GetValue(1);
            SolsaVelRecord databaseStatisticsReord = null;
            if (!FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out databaseStatisticsReord)) {
              break;
            }

            frmDatabaseStatisticsReport dlgDbStats = new frmDatabaseStatisticsReport();
            dlgDbStats.Component = databaseStatisticsReord;
            dlgDbStats.LoadLanguage();
            dlgDbStats.ShowDialog();
          }
          break;

        case ColumnOperations.DCDefineTimeOfInterestInterval:
          // The time-of-interest dialog is a generic config form hosting the node configuration
          // control, loaded with componentList whatever kinds it holds.
          var conf = new frmConfigBase<ucNodeConfig>();
          conf.LoadLanguage();
          conf.LoadData(componentList);
          conf.ShowDialog(this);
          break;

        case ColumnOperations.DCConfigureService:
          // Data-coordinator configuration opens the node form on "tabDataProcessing" without
          // looking at the kind flags.
          section = "tabDataProcessing";
          ConfigNode(componentList, section);
          break;

        case ColumnOperations.DCDisable:
          // Disable authorizes each node on its own and starts one named stop thread per node. A
          // refusal returns at once, but threads already started for earlier nodes keep running.
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec) && dataCoordSvcRec is SolsaVelNodeRecord) {
              if(!AuthenticateUserAndAuthrizeAction(server, dataCoordSvcRec.PhysicalName, ServerOperation.ServicesEnableDisable)) {
                return;
              }

              OperationArguments arguments = new OperationArguments() {
                Component = dataCoordSvcRec,
                NodeOperation = OperationRequestType.DataCoordinator_StopService,
                SiteOperation = null,
                TimeInterval = 120,
              };

              Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
              operationThread.Name = "DataCoordinator_StopServiceOp";
              operationThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.DCForceFileParseAttempt:
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec)) {
              // Force parse authorizes every record found, using the tree key, before testing that
              // it is a node. Only nodes get a parse thread.
              if (!AuthenticateUserAndAuthrizeAction(server,componentName, ServerOperation.DataCoordinatorParseNow)) {
                return;
              }

              if(dataCoordSvcRec is SolsaVelNodeRecord) {
                OperationArguments arguments = new OperationArguments() {
                  Component = dataCoordSvcRec,
                  NodeOperation = OperationRequestType.DataCoordinatorForceParse,
                  SiteOperation = null,
                  TimeInterval = 120,
                };

                Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
                operationThread.Name = "DataCoordinator_ParseNowOp";
                operationThread.Start(arguments);
              }
            }
          }
          break;

        // Enable mirrors disable: per-node authorization, then one named start thread per node.
        case ColumnOperations.DCEnable:
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec) && dataCoordSvcRec is SolsaVelNodeRecord) {
              if(!AuthenticateUserAndAuthrizeAction(server, dataCoordSvcRec.PhysicalName, ServerOperation.ServicesEnableDisable)) {
                return;
              }

              OperationArguments arguments = new OperationArguments() {
                Component = dataCoordSvcRec,
                NodeOperation = OperationRequestType.DataCoordinator_StartService,
                SiteOperation = null,
                TimeInterval = 120,
              };

              Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
              operationThread.Name = "DataCoordinator_StartServiceOp";
              operationThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.DCRefresh:
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec)) {
              // The data-coordinator refresh is authorized as a node database refresh and sends
              // RefreshDataCoordinator.
              if(!AuthenticateUserAndAuthrizeAction(server,componentName, ServerOperation.DatabaseRefreshNode)) {
                return;
              }

              if (dataCoordSvcRec is SolsaVelNodeRecord) {
                OperationArguments arguments = new OperationArguments() {
                  Component = dataCoordSvcRec,
                  NodeOperation = OperationRequestType.RefreshDataCoordinator,
                  SiteOperation = null,
                  TimeInterval = 120,
                };
                Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
                operationThread.Name = "DataCoordinator_RefreshOp";
                operationThread.Start(arguments);
              }
            }
          }
          break;

        case ColumnOperations.DCFoldersSetup:
          // Folder setup opens the node form on its folders tab. The data channels case below
          // opens it on its default tab.
          section = "tabFolders";
          ConfigNode(componentList, section);
          break;

        case ColumnOperations.DCModifyDataChannelsConf:
          ConfigNode(componentList);
          break;

        case ColumnOperations.DCOpenBadFilesFolder:
          // Each found record opens Explorer on a folder read from the node's status with
          // TryGetStatus. The path variable lives outside the loop and is only set for node
          // records. QuoteArgument passes a null path through unchanged.
          object bad_filepath = null;
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec)) {
              if(dataCoordSvcRec is SolsaVelNodeRecord) {
                (dataCoordSvcRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.BadFileFolder, out bad_filepath);
              }

              System.Diagnostics.Process ps = new System.Diagnostics.Process();
              ProcessStartInfo startInfo = new ProcessStartInfo("explorer.exe", QuoteArgument((string)bad_filepath));
              ps.StartInfo = startInfo;
              ps.Start();
            }
          }
          break;

        case ColumnOperations.DCOpenDataBackupFolder:
          // Same pattern as the bad-files folder, using the node's backup folder status.
          object backup_filepath = null;
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec)) {
              if(dataCoordSvcRec is SolsaVelNodeRecord) {
                (dataCoordSvcRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.BackupFolder, out backup_filepath);
              }

              System.Diagnostics.Process ps = new System.Diagnostics.Process();
              ProcessStartInfo startInfo = new ProcessStartInfo("explorer.exe", QuoteArgument((string)backup_filepath));
              ps.StartInfo = startInfo;
              ps.Start();
            }
          }
          break;

        case ColumnOperations.DCOpenIncomingFolder:
          // Same pattern again, using the node's incoming folder status.
          object filepath = null;
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec)) {
              if(dataCoordSvcRec is SolsaVelNodeRecord) {
                (dataCoordSvcRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.IncomingFolder, out filepath);
              }

              System.Diagnostics.Process ps = new System.Diagnostics.Process();
              ProcessStartInfo startInfo = new ProcessStartInfo("explorer.exe", QuoteArgument((string)filepath));
              ps.StartInfo = startInfo;
              ps.Start();
            }
          }
          break;

        case ColumnOperations.DCRecalculateData:
          // Recalculation authorizes every record found and collects only the nodes. It then opens
          // one modal dialog for all of them, even when no node was collected.
          List<SolsaVelRecord> nodes = new List<SolsaVelRecord>();
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec)) {
              if(!AuthenticateUserAndAuthrizeAction(server, componentName, ServerOperation.DataRecalculate)) {
                return;
              }

              if (dataCoordSvcRec is SolsaVelNodeRecord) {
                nodes.Add(dataCoordSvcRec);
              }
            }
          }

          frmNodeRecalculateData frmNodeRecalculateData = new frmNodeRecalculateData(nodes);
          frmNodeRecalculateData.LoadLanguage();
          frmNodeRecalculateData.ShowDialog(this);
          break;

        case ColumnOperations.DCSwapParametersData:
          // Swapping parameter data runs once per selected node, with no authorization step here.
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec) && dataCoordSvcRec is SolsaVelNodeRecord) {
              SwapParametersData(dataCoordSvcRec as SolsaVelNodeRecord);
            }
          }
          break;

        case ColumnOperations.DCAddFactorToParameters:
          // Adding a factor to parameters runs once per selected node, also without an
          // authorization step here.
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord dataCoordSvcRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out dataCoordSvcRec) && dataCoordSvcRec is SolsaVelNodeRecord) {
              AddFactorToParameters(dataCoordSvcRec as SolsaVelNodeRecord);
            }
          }
          break;

        case ColumnOperations.FTPDisable:
          // FTP disable authorizes each node for enabling or disabling services, then starts one
          // named stop thread per node.
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord fileFetcherRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out fileFetcherRec) && fileFetcherRec is SolsaVelNodeRecord) {
              if(!AuthenticateUserAndAuthrizeAction(server, fileFetcherRec.PhysicalName, ServerOperation.ServicesEnableDisable)) {
                return;
              }

              OperationArguments arguments = new OperationArguments() {
                Component = fileFetcherRec,
                NodeOperation = OperationRequestType.FileFetcher_StopService,
                SiteOperation = null,
                TimeInterval = 120,
              };

              Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
              operationThread.Name = "FileFetcher_StopServiceOp";
              operationThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.FTPRefresh:
          // FTP refresh acts only on the pre-pass entry and has no authorization step.
          if (SelectedComponents.Count > 0) {
            string componentName = (string)entry.GetValue(1);
            SolsaVelRecord fileFetcherRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID,componentName, out fileFetcherRec) &&
              fileFetcherRec is SolsaVelNodeRecord) {
              OperationArguments arguments = new OperationArguments() {
                Component = fileFetcherRec,
                NodeOperation = OperationRequestType.RefreshFileFetcher,
                SiteOperation = null,
                TimeInterval = 120,
              };

              Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
              operationThread.Name = "FileFetcher_RefreshOp";
              operationThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.FTPEnable:
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord fileFetcherRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out fileFetcherRec) && fileFetcherRec is SolsaVelNodeRecord) {
              if(!AuthenticateUserAndAuthrizeAction(server, fileFetcherRec.PhysicalName, ServerOperation.ServicesEnableDisable)) {
                return;
              }

              OperationArguments arguments = new OperationArguments() {
                Component = fileFetcherRec,
                NodeOperation = OperationRequestType.FileFetcher_StartService,
                SiteOperation = null,
                TimeInterval = 120,
              };

              Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
              operationThread.Name = "FileFetcher_StartServiceOp";
              operationThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.FTPFoldersSetup:
          section = "tabFolders";
          ConfigNode(componentList, section);
          break;

        case ColumnOperations.ResetPQZIPFolders:
          if (SelectedComponents.Count > 0) {
            string componentName = (string)entry.GetValue(1);
            SolsaVelRecord fileFetcherRec = null;
            if(FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out fileFetcherRec) && fileFetcherRec is SolsaVelNodeRecord) {
              StringBuilder msg = new StringBuilder();
              // The warning text is one translated string whose parts are separated by '$', and
              // each part becomes its own line: "A$B" shows as two lines. Cancel is the default
              // button. OK starts a FileFetcherClearPQZIP thread for the node.
              string[] lines = LanguagePack.Instance.Translate("MAIN_Components_FTPFetcher_ResetPQZIPFolders").Split('$');
              for (int i = 0; i < lines.Length; i++) {
                msg.AppendLine(lines[i]);
              }

              DialogResult dlgRes = MessageBox.Show(this, msg.ToString(), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

              if (dlgRes == DialogResult.Cancel) {
                break;
              }

              OperationArguments arguments = new OperationArguments() {
                Component = fileFetcherRec,
                NodeOperation = OperationRequestType.FileFetcherClearPQZIP,
                SiteOperation = null,
                TimeInterval = 120,
              };

              Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
              operationThread.Name = "FileFetcher_ResetPQZIPDirs";
              operationThread.Start(arguments);
            }
          }
          break;

        case ColumnOperations.FTPForceConnection:
          // entry is null only when the selection was empty, in which case there is nothing to
          // connect.
          if(entry == null) {
            break;
          }

          string forceComponentName = (string)entry.GetValue(1);
          SolsaVelRecord forceFileFetcherRec = null;
          if (FENROBEXRepository.Instance.TryGetComponent(rootID, forceComponentName, out forceFileFetcherRec) && forceFileFetcherRec is SolsaVelNodeRecord) {
            OperationArguments arguments = new OperationArguments() {
              Component = forceFileFetcherRec,
              NodeOperation = OperationRequestType.FileFetcherForceConnection,
              SiteOperation = null,
              TimeInterval = 120,
            };

            Thread operationThread = new Thread(new ParameterizedThreadStart(operation__thread));
            operationThread.Name = "FileFetcher_ConnectNowOp";
            operationThread.Start(arguments);
          }
          break;

        case ColumnOperations.FTPOpenIncomingFolder:
          // Opens Explorer on each node's recent-files local folder, following the same pattern as
          // the data-coordinator folder cases.
          object local_filepath = null;
          foreach (TreeListNode n in SelectedComponents) {
            TreeListNode entryName = (TreeListNode)n;
            string componentName = (string)entryName.GetValue(1);
            SolsaVelRecord fileFetcherRec = null;
            if (FENROBEXRepository.Instance.TryGetComponent(rootID, componentName, out fileFetcherRec)) {
              if(fileFetcherRec is SolsaVelNodeRecord) {
                (fileFetcherRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.FileParserRecentFilesLocalFolder, out local_filepath);
              }

              System.Diagnostics.Process ps = new System.Diagnostics.Process();
              ProcessStartInfo startInfo = new ProcessStartInfo("explorer.exe", QuoteArgument((string)local_filepath));
              ps.StartInfo = startInfo;
              ps.Start();
            }
          }
          break;

        case ColumnOperations.FTPScheduleOperation:
          // Schedule setup opens the node form on its schedule tab.
          section = "tabSchedule";
          ConfigNode(componentList, section);
          break;

        case ColumnOperations.IPSetup:
          // IP setup opens the node form on its device tab.
          section = "tabDevice";
          ConfigNode(componentList, section);
          break;

        case ColumnOperations.OpenFTP:

          // Each selected node with an FTP server address gets an ftp URL built from its status
          // values. A key that is not found ends the handler, even after earlier nodes were
          // opened.
          object ftp_ip = null;
          string url = string.Empty;

          if (SelectedComponents.Count > 0) {
            foreach(TreeListNode n in SelectedComponents) {
              TreeListNode entryName = (TreeListNode)n;
              string componentName = (string)entryName.GetValue(1);
              SolsaVelRecord fileFetcherRec = null;
              if (!FENROBEXRepository.Instance.TryGetComponent(rootID,componentName, out fileFetcherRec)) {
                return;
              }

              if (fileFetcherRec is SolsaVelNodeRecord) {
                (fileFetcherRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.FTPServerAddress, out ftp_ip);
                string serverIp = (string)ftp_ip;
                if (!string.IsNullOrEmpty(serverIp)) {
                  object username, password, port;
                  (fileFetcherRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.FTPUserName, out username);
                  string userName = (string)username;

                  (fileFetcherRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.FTPPassword, out password);
                  string pasword = (string)password;

                  (fileFetcherRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.FTPServerPort, out port);
                  string portNumber = (string)port;

                  url = "ftp://" + userName + ":" + pasword + "@" + serverIp + (string.IsNullOrEmpty(portNumber) ? string.Empty : ":" + portNumber) +"/";

                  System.Diagnostics.Process ps = new System.Diagnostics.Process();
                  ProcessStartInfo startInfo = new ProcessStartInfo();
                  try {
                    // The URL is opened through the shell's handler for ftp. On a Win32Exception
                    // the default browser from Globals.GetDefaultBrowser is started with the
                    // quoted server address alone, without user name, password or port.
                    System.Diagnostics.Process.Start(url);
                  } catch (System.ComponentModel.Win32Exception) {
                    Globals.Log.Report(LogType.Debug, "Failed to open Internet Explorer for FTP. Trying to locate default web browser instead.", "system");
                    string webbrowser = Globals.GetDefaultBrowser();
                    startInfo.UseShellExecute = false;
                    startInfo = new ProcessStartInfo(webbrowser, QuoteArgument((string)ftp_ip));
                    ps.StartInfo = startInfo;
                    ps.Start();
                  }
                }
              }
            }
          }
          break;

        case ColumnOperations.OpenIE:

          // OpenIE starts a browser at each node's FTP server address. The program is
          // DEFAULT_WEB_BROWSER_VISTA on Vista and DEFAULT_WEB_BROWSER on any other version.
          object ip = null;

          if (SelectedComponents.Count > 0) {
            foreach(TreeListNode n in SelectedComponents) {
              TreeListNode entryName = (TreeListNode)n;
              string componentName = (string)entryName.GetValue(1);
              SolsaVelRecord dataCoordSvcRec = null;
              if (!FENROBEXRepository.Instance.TryGetComponent(rootID,componentName, out dataCoordSvcRec)) {
                return;
              }

              if (dataCoordSvcRec is SolsaVelNodeRecord) {
                (dataCoordSvcRec as SolsaVelNodeRecord).TryGetStatus(NodeParameter.FTPServerAddress, out ip);
                string ftpIP = (string)ip;
                if (!string.IsNullOrEmpty(ftpIP)) {
                  System.Diagnostics.Process ps = new System.Diagnostics.Process();
                  ProcessStartInfo startInfo = null;
                  if (Globals.GetOperationSystemInfo() != Globals.WindowsVersion.VISTA) {
                    startInfo = new ProcessStartInfo(DEFAULT_WEB_BROWSER, QuoteArgument((string)ip));
                  } else
                  {
                    startInfo = new ProcessStartInfo(DEFAULT_WEB_BROWSER_VISTA, QuoteArgument((string)ip));
                  }

                  ps.StartInfo = startInfo;

                  // If the fixed browser cannot start, the default browser is tried. If that also
                  // fails, a warning is logged and an error box is shown for this node, and the
                  // loop moves on.
                  try {
                    ps.Start();
                  } catch (System.ComponentModel.Win32Exception) {
                    try {
                      Globals.Log.Report(LogType.Debug, "Failed to open Internet Explorer. Trying to locate default web browser instead.", "system");
                      string webbrowser = Globals.GetDefaultBrowser();
                      startInfo.UseShellExecute = false;
                      startInfo = new ProcessStartInfo(webbrowser, QuoteArgument((string)ip));
                      ps.StartInfo = startInfo;
                      ps.Start();
                    } catch {
                      Globals.Log.Report(LogType.Warning, "Failed to open default web browser.", "system");
                      MessageBox.Show(this, "Unable to open web browser.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                  }
                }
              }
            }
          }
          break;

        case ColumnOperations.AddJob:
          // Adding a job only requires a selection. AddJob, like DeleteJob, RerunJob and StopJob
          // below, reads its target itself.
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            AddJob();
          }
          break;

        case ColumnOperations.ModifyJob:

          if (SelectedComponents.Count > 0) {
            // Modifying a job finds the site the same way as the event viewer. It requires a
            // server record whose last connection succeeded, rather than a fresh connection check.
            TreeListNode entry_Job = SelectedComponents[0] as TreeListNode;
            SolsaVelRecord siteRecord = null;

            if (entry_Job == null) {
              break;
            }

            string jobName = (string)entry_Job.GetValue(1);
            TreeListNode entryName = (TreeListNode) entry_Job.ParentNode;
            string value = (string)entryName.GetValue(1);
            string[] name = value.Split(':');

            if (!FENROBEXRepository.Instance.TryGetComponent(rootID, name[0], out siteRecord)) {
              return;
            }

            if(!(siteRecord is SolsaVelSiteRecord)) {
              return;
            }

            if(server == null) {
              break;
            }

            if(!server.IsLastConnectionSuccessful) {
              string msgError = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
              MessageBox.Show(this, msgError, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              break;
            }

            // The job must be in the site's Jobs before authorization for job schedule editing is
            // asked. An unknown job name does nothing.
            if ((siteRecord as SolsaVelSiteRecord).Jobs.ContainsKey(jobName)) {
              if(!AuthenticateUserAndAuthrizeAction(server, siteRecord.PhysicalName, ServerOperation.JobScheduleEdit)) {
                return;
              }

              JobRecord jr = (siteRecord as SolsaVelSiteRecord).Jobs[jobName];
              ModifyJob(jr);
            }
          }
          break;

        case ColumnOperations.DeleteJob:
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            DeleteJob();
          }
          break;

        case ColumnOperations.RerunTask:
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            RerunJob();
          }
          break;

        case ColumnOperations.StopJob:
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            StopJob();
          }
          break;

        case ColumnOperations.OpenOutputFolder:
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            // The output-folder case looks up the parent row's full key without splitting it on
            // ':', and it requires that key to be a site record.
            TreeListNode entry_Job = SelectedComponents[0] as TreeListNode;
            SolsaVelRecord siteRecord = null;

            if (entry_Job == null) {
              break;
            }

            string jobName = (string)entry_Job.GetValue(1);
            TreeListNode entryName = (TreeListNode) entry_Job.ParentNode;
            string value = (string)entryName.GetValue(1);

            if (!FENROBEXRepository.Instance.TryGetComponent(rootID, value, out siteRecord)) {
              return;
            }

            if(!(siteRecord is SolsaVelSiteRecord)) {
              return;
            }

            string path = string.Empty;

            System.Diagnostics.Process ps = new System.Diagnostics.Process();
            ProcessStartInfo startInfo = new ProcessStartInfo("explorer.exe", path);
            ps.StartInfo = startInfo;
            ps.Start();
          }
          break;

        case ColumnOperations.EventLog:
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            // The event log follows the event viewer's job path, checking the connection before it
            // looks the job up by name, then opens EventLog for that job.
            TreeListNode entry_Job = SelectedComponents[0] as TreeListNode;
            SolsaVelRecord siteRecord = null;

            if (entry_Job == null) {
              break;
            }

            string jobName = (string)entry_Job.GetValue(1);
            TreeListNode entryName = (TreeListNode) entry_Job.ParentNode;
            string value = (string)entryName.GetValue(1);
            string[] name = value.Split(':');

            if (!FENROBEXRepository.Instance.TryGetComponent(rootID, name[0], out siteRecord)) {
              return;
            }

            if(!(siteRecord is SolsaVelSiteRecord)) {
              return;
            }

            if(server == null) {
              break;
            }

            if(!server.CheckServerConnection()) {
              string msgError = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
              MessageBox.Show(this, msgError, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              break;
            }

            JobRecord jobEntry = (siteRecord as SolsaVelSiteRecord).Jobs[jobName];
            EventLog(jobEntry);
          }
          break;

        case ColumnOperations.AddTemplate:
          // Adding a template only requires a selection. AddTemplate reads its target itself.
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            AddTemplate();
          }

          break;

        case ColumnOperations.ModifyTemplate:
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            TreeListNode entry_Job = SelectedComponents[0] as TreeListNode;
            SolsaVelRecord siteRecord = null;

            if (entry_Job == null) {
              break;
            }

            // A template row's column 1 holds an integer ID rather than a string key. That ID
            // indexes the site's Templates after a connection check and authorization for template
            // editing.
            int templateId = (int)entry_Job.GetValue(1);
            TreeListNode entryName = (TreeListNode) entry_Job.ParentNode;
            string value = (string)entryName.GetValue(1);
            string[] name = value.Split(':');

            if (!FENROBEXRepository.Instance.TryGetComponent(rootID, name[0], out siteRecord)) {
              return;
            }

            if(!(siteRecord is SolsaVelSiteRecord)) {
              return;
            }

            if(server == null) {
              break;
            }

            if(!server.CheckServerConnection()) {
              string msgError = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), server.VirtualName);
              MessageBox.Show(this, msgError, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
              break;
            }

            if(!AuthenticateUserAndAuthrizeAction(server, siteRecord.PhysicalName, ServerOperation.PQTemplatesEdit)) {
              return;
            }

            TemplateRecord tmp = (siteRecord as SolsaVelSiteRecord).Templates[templateId];
            ModifyTemplate(tmp);
          }
          break;

        case ColumnOperations.DeleteTemplate:
          if (SelectedComponents != null && SelectedComponents.Count > 0) {
            // Deleting a template only requires a selection. DeleteTemplate reads its target
            // itself.
            DeleteTemplate();
          }
          break;

        case ColumnOperations.ExpandBranch:
          if(SelectedComponents.Count > 0) {
            // Expand and collapse act only on the first selected row.
            treeContainer.ExpandNode((TreeListNode)SelectedComponents[0]);
          }
          break;

        case ColumnOperations.CollapseBranch:
          if(SelectedComponents.Count > 0) {
            treeContainer.CollapseNode((TreeListNode)SelectedComponents[0]);
          }
          break;

        // These operations have cases but no action, so choosing them does nothing.
        case ColumnOperations.DBLoginSetup:
          break;

        case ColumnOperations.DBSizeLimitationSetup:
          break;

        case ColumnOperations.Enable:
          break;

        case ColumnOperations.Disable:
          break;

        case ColumnOperations.DBEnable:
          break;

        case ColumnOperations.DBDisable:
          break;

        case ColumnOperations.DBBackup:
          break;

        case ColumnOperations.DBRestore:
          break;

      }
    }

    /// <summary>
    /// Wraps a command-line argument in double quotes after removing any quotes inside it, so a
    /// path with spaces arrives as one argument. My "Data" Files becomes "My Data Files" with outer
    /// quotes. Null or empty input is returned unchanged.
    /// </summary>
    private static string QuoteArgument(string value) {
      if (string.IsNullOrEmpty(value)) {
        return value;
      }
      return "\"" + value.Replace("\"", string.Empty) + "\"";
    }
    #endregion
  }

}
