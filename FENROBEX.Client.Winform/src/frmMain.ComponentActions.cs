/*
 * Runs the main form's tree-driven actions: adding, deleting and configuring components, opening
 * viewers, handling login and logout, and starting a Windows service. Most actions read the
 * selection from treeContainer and take column 1 of the selected node and of its root node. Those
 * two values are looked up in FENROBEXRepository to get a record, and from it the owning server
 * record. Most actions then check the server connection and call AuthenticateUserAndAuthrizeAction
 * for the matching ServerOperation before opening a dialog. Every dialog is created, given
 * LoadLanguage and its data, then shown either modally with ShowDialog or modelessly with Show.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

using System.Linq;

using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;

using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Columns;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements;
using FENROBEX.Client.Winform.UIElements.Security;
using FENROBEX.Server.Common.Security;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Network;
using FENROBEX.Server.Common.Network.SolsaVel;

using FENROBEX.Logger;
using FENROBEX.SMS;
using System.ServiceProcess;
using FENROBEX.Client.Winform.UIElements.Main;


using DevExpress.Xpo;

namespace FENROBEX.Client.Winform
{
    public partial class frmMain : RibbonForm
    {
        #region ADD
        /// <summary>
        /// Opens the add-node dialog only when exactly one site is selected. Each guard returns
        /// silently: wrong selection count, a record that is not a site, no related server, or
        /// failed authorization. The one exception is an unreachable server, which shows a warning
        /// first.
        /// </summary>
        private void AddNode()
        {
            // GetSelectedComponents returns plain objects, so OfType keeps only tree nodes and
            // drops anything else in the selection.
            List<TreeListNode> nodes = treeContainer.GetSelectedComponents().OfType<TreeListNode>().ToList();
            SolsaVelRecord siteRecord;
            string physicalName = string.Empty;

            // Zero or several selected nodes leave siteRecord null, which ends the method at the
            // next check. For example, with two sites selected, Count is 2, siteRecord is null and
            // nothing opens.
            if (nodes == null || nodes.Count == 0 || nodes.Count > 1)
            {
                siteRecord = null;
            }
            else
            {
                // Column 1 of the selected node holds its physical name and column 1 of its root
                // holds the virtual server path. The repository lookup below is keyed by that
                // pair.
                physicalName = (string)nodes[0].GetValue(1);
                string virtualServerPath = (string)nodes[0].RootNode.GetValue(1);
                // The bool returned by TryGetComponent is not used; the outcome is judged by
                // testing siteRecord for null just below.
                FENROBEXRepository.Instance.TryGetComponent(virtualServerPath, physicalName, out siteRecord);
            }

            if (siteRecord == null)
            {
                return;
            }
            else
            {
                // Only site records can receive new nodes, so a selected server or node record
                // ends the action without a message.
                if (!(siteRecord is SolsaVelSiteRecord))
                {
                    return;
                }
            }

            SolsaVelServerRecord serverRecord = siteRecord.RelatedServer;

            if (serverRecord == null)
            {
                return;
            }

            // The connection check runs before authorization, so an unreachable server ends the
            // action with a warning and authorization is never attempted. The translated text's
            // format slot receives the server's VirtualName.
            if (!serverRecord.CheckServerConnection())
            {
                string msg = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), serverRecord.VirtualName);
                MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Authorization is for the AddNode operation on the owning server, scoped to the
            // selected physical name; a false result aborts the action.
            if (!AuthenticateUserAndAuthrizeAction(serverRecord, physicalName, ServerOperation.AddNode))
            {
                return;
            }

            // The tree's state is saved under the site's physical name before the modal dialog
            // opens, so it is captured while the tree still shows this selection.
            treeContainer.SaveTreeListStatus(siteRecord.PhysicalName);

            // The cast cannot fail, because the type test above already returned for any record
            // that is not a site. ShowDialog blocks until the dialog closes.
            UIElements.Main.frmAddNode dialog = new UIElements.Main.frmAddNode((SolsaVelSiteRecord)siteRecord);
            dialog.LoadLanguage();
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Runs the same guard chain as AddNode but opens frmAddNodes. It authorizes against the
        /// record's own PhysicalName rather than the cell value read from the node.
        /// </summary>
        private void AddNodes()
        {
            List<TreeListNode> nodes = treeContainer.GetSelectedComponents().OfType<TreeListNode>().ToList();
            SolsaVelRecord siteRecord;
            string physicalName, virtualServerPath;



            if (nodes == null || nodes.Count == 0 || nodes.Count > 1)
            {
                siteRecord = null;
            }
            else
            {
                physicalName = (string)nodes[0].GetValue(1);
                virtualServerPath = (string)nodes[0].RootNode.GetValue(1);
                FENROBEXRepository.Instance.TryGetComponent(virtualServerPath, physicalName, out siteRecord);
            }

            if (siteRecord == null)
            {
                return;
            }

            if (siteRecord != null)
            {
                if (!(siteRecord is SolsaVelSiteRecord))
                {
                    return;
                }
            }

            SolsaVelServerRecord serverRecord = siteRecord.RelatedServer;

            if (serverRecord == null)
            {
                return;
            }

            if (!serverRecord.CheckServerConnection())
            {
                string msg = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), serverRecord.VirtualName);
                MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!AuthenticateUserAndAuthrizeAction(serverRecord, siteRecord.PhysicalName, ServerOperation.AddNode))
            {
                return;
            }

            treeContainer.SaveTreeListStatus(siteRecord.PhysicalName);

            UIElements.Main.frmAddNodes dialog = new UIElements.Main.frmAddNodes((SolsaVelSiteRecord)siteRecord);
            dialog.LoadLanguage();
            dialog.ShowDialog(this);
        }
        /// <summary>
        /// Lets a site be added when either a server or a site is selected. The server used for the
        /// connection check and authorization is the selected record itself or that record's
        /// RelatedServer.
        /// </summary>
        private void AddSite()
        {
            List<TreeListNode> nodes = treeContainer.GetSelectedComponents().OfType<TreeListNode>().ToList();
            SolsaVelRecord selectedRecord;
            string physicalName, virtualServerPath;

            if (nodes == null || nodes.Count == 0 || nodes.Count > 1)
            {
                selectedRecord = null;
            }
            else
            {
                physicalName = (string)nodes[0].GetValue(1);
                virtualServerPath = (string)nodes[0].RootNode.GetValue(1);
                FENROBEXRepository.Instance.TryGetComponent(virtualServerPath, physicalName, out selectedRecord);
            }

            if (selectedRecord != null)
            {
                // Any record that is neither a server nor a site, such as a node record, ends the
                // action.
                if (!(selectedRecord is SolsaVelServerRecord) && !(selectedRecord is SolsaVelSiteRecord))
                {
                    return;
                }
            }

            if (selectedRecord == null)
            {
                return;
            }

            SolsaVelServerRecord serverRecord = null;

            // With a server selected, serverRecord is the selection itself. With a site selected,
            // it is that site's RelatedServer.
            if (selectedRecord is SolsaVelServerRecord)
            {
                serverRecord = (SolsaVelServerRecord)selectedRecord;
            }
            else
            {
                serverRecord = selectedRecord.RelatedServer;
            }

            if (serverRecord == null)
            {
                return;
            }

            if (!serverRecord.CheckServerConnection())
            {
                string msg = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), serverRecord.VirtualName);
                MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!AuthenticateUserAndAuthrizeAction(serverRecord, selectedRecord.PhysicalName, ServerOperation.AddSite))
            {
                return;
            }

            treeContainer.SaveTreeListStatus(selectedRecord.PhysicalName);

            // The dialog receives the selected record as it is, which may be either a server
            // record or a site record.
            UIElements.Main.frmAddSite dialog = new UIElements.Main.frmAddSite(selectedRecord);
            dialog.LoadLanguage();
            dialog.ShowDialog(this);
        }
        #endregion

        #region DELETE
        /// <summary>
        /// Deletes one or more node records. The first selected node alone is looked up,
        /// type-checked and used to find the server and check its connection. A single selection
        /// opens frmRemoveLocalNode, and several selections go to a progress dialog as a batch.
        /// </summary>
        private void DeleteNode()
        {
            List<TreeListNode> nodes = treeContainer.GetSelectedComponents().OfType<TreeListNode>().ToList();

            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            TreeListNode selectedNode = nodes[0];

            string physicalName = (string)nodes[0].GetValue(1);
            string virtualServerPath = (string)nodes[0].RootNode.GetValue(1);

            SolsaVelRecord selectedRecord;

            if (!FENROBEXRepository.Instance.TryGetComponent(virtualServerPath, physicalName, out selectedRecord))
            {
                return;
            }

            // Only the first selected record is checked to be a node; a failed lookup or any other
            // record type returns silently.
            if ((selectedRecord as SolsaVelNodeRecord) == null)
            {
                return;
            }

            SolsaVelNodeRecord selectedNodeRecord = (SolsaVelNodeRecord)selectedRecord;

            SolsaVelServerRecord serverRecord = selectedNodeRecord.RelatedServer;

            if (serverRecord == null)
            {
                return;
            }

            if (!serverRecord.CheckServerConnection())
            {
                string msg = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), serverRecord.VirtualName);
                MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The single-selection path authorizes DeleteNode for that node and lets
            // frmRemoveLocalNode handle the removal.
            if (nodes.Count == 1)
            {
                if (!AuthenticateUserAndAuthrizeAction(selectedNodeRecord.RelatedServer, selectedNodeRecord.PhysicalName, ServerOperation.DeleteNode))
                {
                    return;
                }

                UIElements.Main.frmRemoveLocalNode dialog = new UIElements.Main.frmRemoveLocalNode();
                dialog.LoadLanguage();
                dialog.LoadData(selectedNodeRecord);
                dialog.ShowDialog(this);
            }
            else
            {
                // Every selected node must share the first node's root path, or the method returns
                // without a message. For example, three nodes under the same server pass; if the
                // second node sits under another server, the loop breaks there and nothing is
                // deleted.
                bool virtualServerPathsEqual = true;
                string equalVirtualServerPath = virtualServerPath;

                foreach (TreeListNode tmpNode in nodes)
                {
                    string tmpPhisicalItem = (string)tmpNode.GetValue(1);
                    // virtualServerPath is overwritten on each pass. When the loop ends without a
                    // break, it still holds the common path, and the lookup loop below uses that
                    // value.
                    virtualServerPath = (string)tmpNode.RootNode.GetValue(1);

                    if (equalVirtualServerPath != virtualServerPath)
                    {
                        virtualServerPathsEqual = false;
                        break;
                    }
                }

                if (!virtualServerPathsEqual)
                {
                    return;
                }

                // Authorization is requested once for the whole batch, using the first node's
                // record and server.
                if (!AuthenticateUserAndAuthrizeAction(selectedNodeRecord.RelatedServer, selectedNodeRecord.PhysicalName, ServerOperation.DeleteNode))
                {
                    return;
                }

                // The batch is keyed by each record's PhysicalName with the record as the value,
                // which is the form frmMultiProgressComponent takes.
                Dictionary<object, object> nodesToDelete = new Dictionary<object, object>();
                foreach (TreeListNode tmpNode in nodes)
                {
                    string tmpPhisicalItem = (string)tmpNode.GetValue(1);
                    SolsaVelRecord tmprecord = null;
                    FENROBEXRepository.Instance.TryGetComponent(virtualServerPath, tmpPhisicalItem, out tmprecord);
                    nodesToDelete.Add(tmprecord.PhysicalName, tmprecord);
                }

                {
                    // Multiple nodes are removed through the DeleteSolsaVels operation of the
                    // multi-progress dialog rather than the single-node dialog.
                    UIElements.Main.frmMultiProgressComponent dialog = new UIElements.Main.frmMultiProgressComponent(ucMutliProgressBase.Operation.DeleteSolsaVels, nodesToDelete);
                    dialog.LoadLanguage();
                    dialog.ShowDialog(this);
                }
            }
        }
        /// <summary>
        /// Deletes one or more sites. The first selected node must resolve to a site record, and
        /// its server is connection-checked and authorized for DeleteSite. One selection opens
        /// frmRemoveLocalSite; more go to the batch progress dialog.
        /// </summary>
        private void DeleteSite()
        {
            List<TreeListNode> nodes = treeContainer.GetSelectedComponents().OfType<TreeListNode>().ToList();

            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            SolsaVelRecord selectedRecord;
            TreeListNode selectedNode = nodes[0];
            string physicalName = (string)selectedNode.GetValue(1);
            string virtualServerPath = (string)selectedNode.RootNode.GetValue(1);

            // The returned bool is not used. The `as` cast below gives null both when no record
            // was found and when the record is not a site, and either case returns.
            FENROBEXRepository.Instance.TryGetComponent(virtualServerPath, physicalName, out selectedRecord);

            SolsaVelSiteRecord selectedSiteRecord = selectedRecord as SolsaVelSiteRecord;

            if (selectedSiteRecord == null)
            {
                return;
            }

            SolsaVelServerRecord serverRecord = selectedSiteRecord.RelatedServer;

            if (serverRecord == null)
            {
                return;
            }

            if (!serverRecord.CheckServerConnection())
            {
                string msg = string.Format(LanguagePack.Instance.Translate("Server_NotRunningMsg"), serverRecord.VirtualName);
                MessageBox.Show(this, msg, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Authorization comes before the single-or-batch branch, so both paths require
            // DeleteSite permission on the first site's server.
            if (!AuthenticateUserAndAuthrizeAction(selectedSiteRecord.RelatedServer, selectedSiteRecord.PhysicalName, ServerOperation.DeleteSite))
            {
                return;
            }

            if (nodes.Count == 1)
            {
                UIElements.Main.frmRemoveLocalSite dialog = new UIElements.Main.frmRemoveLocalSite();
                dialog.LoadLanguage();
                dialog.LoadData(selectedSiteRecord);
                dialog.ShowDialog(this);
            }
            else
            {
                Dictionary<object, object> sitesToDelete = new Dictionary<object, object>();
                // Each lookup uses the first node's root path. Nodes whose lookup fails are left
                // out of the batch instead of stopping it.
                foreach (TreeListNode tmpNode in nodes)
                {
                    string tmpPhisicalItem = (string)tmpNode.GetValue(1);
                    SolsaVelRecord tmprecord = null;
                    if (FENROBEXRepository.Instance.TryGetComponent(virtualServerPath, tmpPhisicalItem, out tmprecord))
                    {
                        sitesToDelete.Add(tmprecord.PhysicalName, tmprecord);
                    }
                }

                UIElements.Main.frmMultiProgressComponent dialog = new UIElements.Main.frmMultiProgressComponent(ucMutliProgressBase.Operation.DeleteSolsaVels, sitesToDelete);
                dialog.LoadLanguage();
                dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Removes a server. Column 1 of the first selected node is used as the server's physical
        /// name for GetServer, and if no server record matches, nothing happens.
        /// </summary>
        private void DeleteServer()
        {
            List<TreeListNode> nodes = treeContainer.GetSelectedComponents().OfType<TreeListNode>().ToList();

            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            TreeListNode selectedNode = nodes[0];
            string physicalName = (string)selectedNode.GetValue(1);

            SolsaVelServerRecord serverRecord = FENROBEXRepository.Instance.GetServer(physicalName);

            if (serverRecord == null)
            {
                return;
            }

            // When the server's physical name equals this fixed local value, authorization is
            // skipped. Any other server needs DeleteServer permission before the dialog opens.
            if (serverRecord.PhysicalName != "http://localhost/fenrobex")
            {
                if (!AuthenticateUserAndAuthrizeAction(serverRecord, serverRecord.PhysicalName, ServerOperation.DeleteServer))
                {
                    return;
                }
            }

            UIElements.Main.frmRemoveLocalServer dialog = new UIElements.Main.frmRemoveLocalServer();
            dialog.LoadLanguage();
            dialog.LoadData(serverRecord);
            dialog.ShowDialog(this);

            // The full tree rebuild runs only when the dialog was not cancelled; a cancelled
            // removal leaves the tree as it was.
            if (!dialog.Canceled)
            {
                HardRefreshTreeList();
            }
        }

        /// <summary>
        /// Removes a component by name through its parent, but only when the parent is a server
        /// record. A null parent, an empty name or a parent of any other record type does nothing.
        /// </summary>
        private void DeleteUnrecognizedComponent(SolsaVelRecord parent, string componentPhysicalName)
        {
            if (parent == null || string.IsNullOrEmpty(componentPhysicalName))
            {
                return;
            }

            SolsaVelServerRecord server = parent as SolsaVelServerRecord;
            if (server != null)
            {
                server.RemoveComponent(componentPhysicalName, true, true);
            }
        }
        #endregion

        #region CONFIG

        private void RefreshTreelist()
        {
            // A light refresh that only asks treeContainer to reload its data, unlike
            // HardRefreshTreeList, which also rebuilds the repository.
            treeContainer.RefreshData();
        }

        /// <summary>
        /// The order of steps matters here. The tree state is saved and the selection captured
        /// first, then the repository is cleaned and reloaded. The ribbon buttons are reset last
        /// from the selection captured before the reload. Any exception is logged as an error under
        /// the "system" source and not rethrown.
        /// </summary>
        private void HardRefreshTreeList()
        {
            try
            {
                treeContainer.SaveAndSelect();
                List<object> selectedObjects = treeContainer.GetSelectedComponents();
                FENROBEXRepository.Instance.CleanAndRefreshAll();

                ResetMenuButtons(treeContainer.CurrentTreeListView, selectedObjects);
            }
            catch (Exception exc)
            {
                Globals.Log.Report(LogType.Error, "An error occurred during HardRefresh.", exc, "system");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Components must hold at least one record, or indexing [0] throws. Only the first record
        /// decides the authorization target: itself when it is a server, otherwise its
        /// RelatedServer. The whole list is then passed to LoadData.
        /// </summary>
        private void ConfigNode(List<SolsaVelRecord> Components, string section = null)
        {
            if (Components[0] is SolsaVelServerRecord)
            {
                if (!AuthenticateUserAndAuthrizeAction((SolsaVelServerRecord)Components[0], Components[0].PhysicalName, ServerOperation.ModifyConfiguration))
                {
                    return;
                }
            }
            else
            {
                if (!AuthenticateUserAndAuthrizeAction(Components[0].RelatedServer, Components[0].PhysicalName, ServerOperation.ModifyConfiguration))
                {
                    return;
                }
            }


            frmConfigBase<UIElements.Node.ucNodeConfig> config = null;

            // A null or empty section uses the default constructor; any other value is passed to
            // the constructor so the dialog can open at that section.
            if (string.IsNullOrEmpty(section))
            {
                config = new frmConfigBase<UIElements.Node.ucNodeConfig>();
            }
            else
            {
                config = new frmConfigBase<UIElements.Node.ucNodeConfig>(section);
            }

            config.LoadLanguage();
            config.LoadData(Components);
            config.ShowDialog(this);
        }

        /// <summary>
        /// Follows the same authorization and section rules as ConfigNode but hosts the site
        /// configuration control.
        /// </summary>
        private void ConfigSite(List<SolsaVelRecord> Components, string section = null)
        {
            if (Components[0] is SolsaVelServerRecord)
            {
                if (!AuthenticateUserAndAuthrizeAction((SolsaVelServerRecord)Components[0], Components[0].PhysicalName, ServerOperation.ModifyConfiguration))
                {
                    return;
                }
            }
            else
            {
                if (!AuthenticateUserAndAuthrizeAction(Components[0].RelatedServer, Components[0].PhysicalName, ServerOperation.ModifyConfiguration))
                {
                    return;
                }
            }

            frmConfigBase<UIElements.Site.ucSiteConfig> config = null;

            if (string.IsNullOrEmpty(section))
            {
                config = new frmConfigBase<UIElements.Site.ucSiteConfig>();
            }
            else
            {
                config = new frmConfigBase<UIElements.Site.ucSiteConfig>(section);
            }

            config.LoadLanguage();
            config.LoadData(Components);
            config.ShowDialog(this);
        }

        /// <summary>
        /// Follows the same authorization and section rules as ConfigNode for the server
        /// configuration control. It also wires three change notifications and marks the server
        /// configuration as open while the dialog runs.
        /// </summary>
        private void ConfigServer(List<SolsaVelRecord> Components, string section = null)
        {
            if (Components[0] is SolsaVelServerRecord)
            {
                if (!AuthenticateUserAndAuthrizeAction((SolsaVelServerRecord)Components[0], Components[0].PhysicalName, ServerOperation.ModifyConfiguration))
                {
                    return;
                }
            }
            else
            {
                if (!AuthenticateUserAndAuthrizeAction(Components[0].RelatedServer, Components[0].PhysicalName, ServerOperation.ModifyConfiguration))
                {
                    return;
                }
            }

            try
            {
                frmConfigBase<UIElements.Server.ucServerConfig> config = null;

                if (string.IsNullOrEmpty(section))
                {
                    config = new frmConfigBase<UIElements.Server.ucServerConfig>();
                }
                else
                {
                    config = new frmConfigBase<UIElements.Server.ucServerConfig>(section);
                }

                // The handlers are attached before ShowDialog, so changes to the popup limit,
                // security options or admin password made during the modal session reach this
                // form.
                config.eMaxAmountPopupChanged += new frmConfigBase<UIElements.Server.ucServerConfig>.NotifyMaxPopupChanged__delegate(frm_eMaxPopupChanged);
                config.eSecurityOptionModified += new frmConfigBase<UIElements.Server.ucServerConfig>.NotifySecurityOptionModified__delegate(frm_eSecurityOptionModified);
                config.eAdminPasswordChanged += new frmConfigBase<UIElements.Server.ucServerConfig>.NotifyAdminPasswordChanged__delegate(frm_eAdminPasswordChanged);

                config.LoadLanguage();
                config.LoadData(Components);
                // The flag is set just before the modal call and cleared in finally, so it is true
                // only while the dialog is showing. It is reset even if ShowDialog or any earlier
                // step in the try block throws.
                _IsServerConfigurationOpen = true;
                config.ShowDialog(this);
            }
            finally
            {
                _IsServerConfigurationOpen = false;
            }
        }

        /// <summary>
        /// Authorizes ModifyComponentDBConnection against the record itself when it is a server, or
        /// against its RelatedServer otherwise. Unlike the add and delete actions, it does no
        /// connection check.
        /// </summary>
        private void ModifyDBConnection(SolsaVelRecord Component)
        {
            if (Component is SolsaVelServerRecord)
            {
                if (!AuthenticateUserAndAuthrizeAction((SolsaVelServerRecord)Component, Component.PhysicalName, ServerOperation.ModifyComponentDBConnection))
                {
                    return;
                }
            }
            else
            {
                if (!AuthenticateUserAndAuthrizeAction(Component.RelatedServer, Component.PhysicalName, ServerOperation.ModifyComponentDBConnection))
                {
                    return;
                }
            }

            UIElements.Main.frmModifyCompConnectionToDB dialog = new UIElements.Main.frmModifyCompConnectionToDB();
            dialog.Component = Component;
            dialog.LoadLanguage();
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Opens the log viewer modelessly: Show returns at once, and each call creates a new
        /// window.
        /// </summary>
        private void OpenLogViewer(SolsaVelRecord Component)
        {
            UIElements.Main.frmLogViewer dialog = new UIElements.Main.frmLogViewer();
            dialog.Component = Component;

            dialog.LoadLanguage();
            dialog.Show(this);
        }

        /// <summary>
        /// Works the same as the overload above but also sets the viewer's initial View before
        /// showing it.
        /// </summary>
        private void OpenLogViewer(SolsaVelRecord Component, UIElements.Main.ucLogViewer.LogView view)
        {
            UIElements.Main.frmLogViewer dialog = new UIElements.Main.frmLogViewer();
            dialog.Component = Component;
            dialog.View = view;
            dialog.LoadLanguage();
            dialog.Show(this);
        }

        private void OpenEventViewer(SolsaVelRecord Component, object ComplementaryComponent)
        {
            UIElements.Main.frmEventViewer dialog = new UIElements.Main.frmEventViewer();
            dialog.Component = Component;

            // The current tree view chooses the event view. JobsView also passes the complementary
            // component, while NodesSitesView and SingleSiteNodes share SystemAndPowerQuality. Any
            // other view leaves the dialog's View unset here and ignores ComplementaryComponent.
            switch (treeContainer.CurrentTreeListView)
            {
                case UIElements.Main.TreeList.ucMainTreeList.TreeListView.JobsView:
                    {
                        dialog.View = UIElements.Main.ucEventViewerData.EventView.JobsOnly;
                        dialog.ComplementaryComponent = ComplementaryComponent;
                        break;
                    }
                case UIElements.Main.TreeList.ucMainTreeList.TreeListView.NodesSitesView:
                case UIElements.Main.TreeList.ucMainTreeList.TreeListView.SingleSiteNodes:
                    {
                        dialog.View = UIElements.Main.ucEventViewerData.EventView.SystemAndPowerQuality;
                        break;
                    }
            }
            dialog.LoadLanguage();
            dialog.Show(this);
        }

        /// <summary>
        /// A null node returns silently. Otherwise SwapParametersData must be authorized on the
        /// node's server before the modal dialog opens, and no connection check is made.
        /// </summary>
        private void SwapParametersData(SolsaVelNodeRecord Component)
        {
            if (Component == null)
            {
                return;
            }

            if (!AuthenticateUserAndAuthrizeAction(Component.RelatedServer, Component.PhysicalName, ServerOperation.SwapParametersData))
            {
                return;
            }

            UIElements.Main.frmSwapParametersData dialog = new UIElements.Main.frmSwapParametersData();
            dialog.NodeComponent = Component;
            dialog.LoadLanguage();
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Follows the same pattern as SwapParametersData, with the AddFactorToParameters operation
        /// and the add-factor dialog.
        /// </summary>
        private void AddFactorToParameters(SolsaVelNodeRecord Component)
        {
            if (Component == null)
            {
                return;
            }

            if (!AuthenticateUserAndAuthrizeAction(Component.RelatedServer, Component.PhysicalName, ServerOperation.AddFactorToParameters))
            {
                return;
            }

            UIElements.Main.frmAddFactor dialog = new UIElements.Main.frmAddFactor();
            dialog.NodeComponent = Component;
            dialog.LoadLanguage();
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Only a minimized window is restored to Normal; a maximized or normal window is left as
        /// it is.
        /// </summary>
        private void RestoreClient()
        {
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// The node must not be null, because RelatedServer is read without a check. Authorization
        /// uses the StreamDataFromSite operation.
        /// </summary>
        private void ResetPQZIPFiles(SolsaVelNodeRecord FENROBEXNodeComponent)
        {
            if (!AuthenticateUserAndAuthrizeAction(FENROBEXNodeComponent.RelatedServer, FENROBEXNodeComponent.PhysicalName, ServerOperation.StreamDataFromSite))
            {
                return;
            }

            UIElements.Main.frmPQZIPViewer dialog = new UIElements.Main.frmPQZIPViewer();
            dialog.LoadLanguage();
            dialog.LoadData(FENROBEXNodeComponent);
            dialog.ShowDialog(this);
        }
        #endregion

        #region Security
        /// <summary>
        /// frmLogin_eLoginResult is subscribed before the modal ShowDialog, so the login outcome
        /// reaches this form while the dialog is open.
        /// </summary>
        private void LogIn(SolsaVelServerRecord server)
        {
            UIElements.Security.frmUserLogIn dialog = new UIElements.Security.frmUserLogIn();
            dialog.Server = server;
            dialog.eLoginResult += new UIElements.Security.frmUserLogIn.NotifyLoginResult__delegate(frmLogin_eLoginResult);
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Asks for confirmation, finds credentials, acts according to option, then either shows a
        /// failure message or queues a refresh of the server.
        /// </summary>
        private void LogOut(SolsaVelServerRecord server, UIElements.Security.LogOutOption option)
        {
            // Choosing Cancel ends the method with nothing changed.
            DialogResult res = MessageBox.Show(this, LanguagePack.Instance.Translate("Security_LogOut_ValidationMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

            if (res == DialogResult.Cancel)
            {
                return;
            }

            string userName = string.Empty;
            string password = string.Empty;

            // Credentials stored in configuration come first. Only when no user name is stored are
            // they taken from the server's logged-in user data, if any.
            FENROBEXRepository.Instance.GetUserCredentialsFromConfiguration(server.PhysicalName, out userName, out password);

            bool logOutSucceed = true;

            if (string.IsNullOrEmpty(userName))
            {
                UserData data = server.GetUserLoggedInData();
                if (data != null)
                {
                    userName = data.UserName;
                    password = data.Password;
                }
            }

            switch (option)
            {
                case UIElements.Security.LogOutOption.LogOut:
                case UIElements.Security.LogOutOption.LogOutAndDiscardCredentials:
                    {
                        // For both logout options, the stored credentials are overwritten with
                        // empty strings whenever either value is known. This happens before
                        // server.LogOut runs, so they are cleared whatever its result.
                        if (!string.IsNullOrEmpty(userName) || !string.IsNullOrEmpty(password))
                        {
                            FENROBEXRepository.Instance.UpdateServerConfiguration(server.PhysicalName, string.Empty, string.Empty);
                        }

                        if (!server.LogOut(userName))
                        {
                            logOutSucceed = false;
                        }
                        break;
                    }
                // SwitchUser leaves the stored credentials alone and, when logout succeeds, opens
                // the login dialog again for the same server.
                case UIElements.Security.LogOutOption.SwitchUser:
                    {
                        if (!server.LogOut(userName))
                        {
                            logOutSucceed = false;
                        }
                        else
                        {
                            LogIn(server);
                        }
                        break;
                    }
            }

            if (!logOutSucceed)
            {
                StringBuilder sb = new StringBuilder();

                // The translated message is split at each '$' and each piece goes on its own line.
                // For example, "A$B" becomes the two lines "A" and "B".
                string[] arrayTranslator = LanguagePack.Instance.Translate("Security_Operation_Msg").Split(new char[] { '$' });
                for (int index = 0; index < arrayTranslator.Length; index++)
                {
                    sb.AppendLine(arrayTranslator[index]);
                }

                MessageBox.Show(this, sb.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The refresh is queued only after a successful logout, with the server's physical
            // name given both as the component and as its server.
            FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(server.PhysicalName, server.PhysicalName, SolsaVelInfo.ComponentType.Server);
        }

        /// <summary>
        /// Logs out without any prompt, change to stored configuration or refresh, and returns
        /// whether server.LogOut succeeded. When the server reports no logged-in data, LogOut is
        /// called with an empty user name.
        /// </summary>
        private bool LogOutQuietMode(SolsaVelServerRecord server)
        {
            bool logOutSucceed = true;

            string userName = string.Empty;
            string password = string.Empty;

            UserData data = server.GetUserLoggedInData();
            if (data != null)
            {
                userName = data.UserName;
                password = data.Password;
            }

            if (!server.LogOut(userName))
            {
                logOutSucceed = false;
            }

            return logOutSucceed;
        }

        /// <summary>
        /// A null server returns. Otherwise ManageUsers must be authorized before the user manager
        /// opens modelessly.
        /// </summary>
        private void UserManager(SolsaVelServerRecord server)
        {
            if (server == null)
            {
                return;
            }

            if (!AuthenticateUserAndAuthrizeAction(server, server.PhysicalName, ServerOperation.ManageUsers))
            {
                return;
            }

            UIElements.Security.frmUserManager dialog = new UIElements.Security.frmUserManager();
            dialog.Server = server;
            dialog.LoadLanguage();
            dialog.Show(this);
        }

        /// <summary>
        /// Switches security to the opposite of its current state for the server found under the
        /// first selected node's physical name. No confirmation, connection check or authorization
        /// happens here, and if no server record matches, nothing changes.
        /// </summary>
        private void EnableSecurity()
        {
            List<TreeListNode> nodes = treeContainer.GetSelectedComponents().OfType<TreeListNode>().ToList();

            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            TreeListNode selectedNode = nodes[0];

            string physicalName = (string)selectedNode.GetValue(1);

            SolsaVelServerRecord serverRecord = FENROBEXRepository.Instance.GetServer(physicalName);

            if (serverRecord == null)
            {
                return;
            }

            serverRecord.SetSecurity(!serverRecord.IsSecurityEnabled);
        }
        #endregion

        #region Notifications
        private void NotificationsManager(SolsaVelRecord component)
        {
            if (component == null)
            {
                return;
            }

            // Only server and site records have a notifications viewer; any other record is
            // ignored without a message.
            if ((!(component is SolsaVelServerRecord)) && (!(component is SolsaVelSiteRecord)))
            {
                return;
            }

            UIElements.Main.frmNotificationsViewer dialog = new UIElements.Main.frmNotificationsViewer();
            dialog.Component = component;
            dialog.LoadLanguage();
            dialog.Show(this);
        }
        #endregion

        #region PQSCADA
        /// <summary>
        /// The Start and Stop buttons are switched and the tree rebuilt only after the service
        /// start returns without throwing. Any exception skips all three steps and shows no
        /// message.
        /// </summary>
        private void StartPQSCADAService()
        {
            try
            {
                WindowsServiceUtils.StartPQSCADAService();
                barButtonItemFENROBEXStop.Enabled = true;
                barButtonItemFENROBEXStart.Enabled = false;
                HardRefreshTreeList();
            }
            catch
            {
            }
        }
        #endregion
    }
}
