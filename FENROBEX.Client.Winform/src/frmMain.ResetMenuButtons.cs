/*
 * Decides which ribbon commands on the main form are enabled, based on the current tree view mode
 * and the selected tree nodes. ResetMenuButtons__thread first resets the buttons to a baseline. It
 * then branches on the view (the two node/site views, the jobs view or the combined view) and on
 * whether zero, one or several items are selected. For a selected node it takes the component name
 * from column 1 and the database name from column 1 of the root node, and looks the record up in
 * the FENROBEXRepository singleton. It enables add, delete, upgrade, server and wizard commands
 * from the record's type, online status, repository existence and whether treeContainer reports
 * children. Exceptions are swallowed, so a failure leaves the buttons as far as they had been set.
 */
#region USING DIRECTIVES

using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList.Nodes;
using Microsoft.Win32;
using FENROBEX.Client.Winform.UIElements.Main.TreeList;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Windows.Forms;
using OracleClient = System.Data.Common.DbProviderFactory;

#endregion USING DIRECTIVES

namespace FENROBEX.Client.Winform
{
    public partial class frmMain : RibbonForm
    {
        #region METHODS (MORE)

        /// <summary>
        /// Sets the visible state of menu buttons, depending on selected object in treelist
        /// and tree view state.
        /// </summary>
        private void ResetMenuButtons__thread(ucMainTreeList.TreeListView view, List<object> SelectedComponents)
        {
            // This reset is the baseline every branch builds on: a branch only switches on what
            // its case permits, so any button a branch does not touch stays disabled. Add Server
            // starts enabled. barButtonItemImportPQZIPs is not reset here, so it keeps whatever
            // value an earlier call left unless a branch below sets it.
            barButtonItemDeleteNode.Enabled = false;
            barButtonItemDeleteSite.Enabled = false;
            barButtonItemAddNode.Enabled = false;
            barButtonItemAddSite.Enabled = false;
            barButtonItemUpgrade.Enabled = false;
            barButtonAddJob.Enabled = false;
            barButtonItemAddTemplate.Enabled = false;
            barButtonDeleteJob.Enabled = false;
            barButtonItemDeleteTemplate.Enabled = false;
            barButtonItemComponentsWizard.Enabled = false;
            barButtonItemFENROBEXStart.Enabled = false;
            barButtonItemFENROBEXStop.Enabled = false;
            barButtonItemAddServer.Enabled = true;
            barButtonItemRemoveServer.Enabled = false;

            barButtonItemComponentsWizard.Enabled = false;

            // The empty catch at the end of this try covers the whole switch. A failed cast or
            // null dereference stops processing and leaves each button in whatever state it had
            // reached, with no error shown.
            try
            {
                // A view value not listed in the switch gets only the baseline above.
                switch (view)
                {
                    // Both node/site views share one branch. The selected items are expected to be
                    // TreeListNodes whose column values and tag identify a repository component.
                    case ucMainTreeList.TreeListView.NodesSitesView:
                    case ucMainTreeList.TreeListView.SingleSiteNodes:

                        // An empty or null selection repeats the baseline disabling. Add Server is
                        // not touched here, so it stays enabled.
                        if (SelectedComponents == null || SelectedComponents.Count == 0)
                        {
                            barButtonItemDeleteNode.Enabled = false;
                            barButtonItemDeleteSite.Enabled = false;
                            barButtonItemAddNode.Enabled = false;
                            barButtonItemAddSite.Enabled = false;
                            barButtonItemUpgrade.Enabled = false;
                            barButtonAddJob.Enabled = false;
                            barButtonItemAddTemplate.Enabled = false;
                            barButtonDeleteJob.Enabled = false;
                            barButtonItemDeleteTemplate.Enabled = false;
                            barButtonItemFENROBEXStart.Enabled = false;
                            barButtonItemFENROBEXStop.Enabled = false;
                            barButtonItemRemoveServer.Enabled = false;
                            barButtonItemComponentsWizard.Enabled = false;
                        }
                        else if (SelectedComponents.Count == 1)
                        {
                            // component stays null if the lookup below throws. In that case the
                            // whole record block is skipped, and the buttons keep the baseline
                            // states.
                            SolsaVelRecord component = null;

                            // A selected item that is not a TreeListNode returns at once with the
                            // baseline states.
                            TreeListNode selectedNode = SelectedComponents[0] as TreeListNode;
                            if (selectedNode == null)
                                return;
                            // Exceptions from the casts and the lookup are swallowed by this inner
                            // catch, not the outer one. Control then continues to the null check
                            // on component.
                            try
                            {
                                // Column 1 of a node holds the component name, and column 1 of its
                                // root node holds the database name. Together they form the
                                // repository key, so a node named "S1" under a root showing "DbA"
                                // is looked up as ("DbA", "S1").
                                object o = selectedNode.GetValue(1);
                                string name = (string)o;
                                string databaseName = (string)selectedNode.RootNode.GetValue(1);
                                // When no record is found, the method returns with the baseline
                                // states. The FENROBEXNode test only re-applies the disabled
                                // Delete Node state the baseline already set.
                                if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, name, out component))
                                {
                                    if ((TreeObject.TreeNodeType)selectedNode.Tag == TreeObject.TreeNodeType.FENROBEXNode)
                                    {
                                        barButtonItemDeleteNode.Enabled = false;
                                    }
                                    return;
                                }
                            }
                            catch { }

                            // The record's runtime type picks one block: node, site or server. A
                            // record of any other type gets only the upgrade check at the end.
                            if (component != null)
                            {
                                if (component is SolsaVelNodeRecord)
                                {
                                    // Delete Node requires the component to exist in the
                                    // repository under its PhysicalName. Import PQZIPs is enabled
                                    // for every node record, whether or not it exists.
                                    if (FENROBEXRepository.Instance.IsComponentExists(component.PhysicalName))
                                    {
                                        barButtonItemDeleteNode.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonItemDeleteNode.Enabled = false;
                                    }
                                    barButtonItemImportPQZIPs.Enabled = true;
                                }
                                else if (component is SolsaVelSiteRecord)
                                {
                                    // An offline site keeps every add and delete button disabled.
                                    // Only the upgrade check at the end can change a button for
                                    // it.
                                    if (component.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                                    {
                                        barButtonItemDeleteNode.Enabled = false;
                                        barButtonItemAddNode.Enabled = true;
                                        barButtonItemAddSite.Enabled = true;
                                        barButtonAddJob.Enabled = true;
                                        barButtonItemAddTemplate.Enabled = true;

                                        // Delete Site needs the site to both exist in the
                                        // repository and have no children in the tree, so a site
                                        // still holding nodes cannot be deleted from here.
                                        if (FENROBEXRepository.Instance.IsComponentExists(component.PhysicalName))
                                        {
                                            if (treeContainer.ComponentHasChildren(component.PhysicalName))
                                            {
                                                barButtonItemDeleteSite.Enabled = false;
                                            }
                                            else
                                            {
                                                barButtonItemDeleteSite.Enabled = true;
                                            }
                                        }
                                        else
                                        {
                                            barButtonItemDeleteSite.Enabled = false;
                                        }
                                    }
                                }
                                else if (component is SolsaVelServerRecord)
                                {
                                    // For an online server, Add Site stays disabled while the tree
                                    // list is still loading. An offline server keeps Add Site
                                    // disabled from the baseline.
                                    if (component.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                                    {
                                        if (treeContainer.IsTreeListLoading)
                                        {
                                            barButtonItemAddSite.Enabled = false;
                                        }
                                        else
                                        {
                                            barButtonItemAddSite.Enabled = true;
                                        }

                                        barButtonItemUpgrade.Enabled = false;
                                    }

                                    // The manager is fetched for every server record, whether the
                                    // server is online or offline.
                                    SolsaVelManagerRecord manager = FENROBEXRepository.Instance.GetManager(component.PhysicalName);

                                    // The wizard is enabled here for any server. The security
                                    // branch below turns it off again for a secured server that
                                    // has children and does not require login.
                                    barButtonItemComponentsWizard.Enabled = true;
                                    barButtonItemImportPQZIPs.Enabled = false;
                                    // With no manager, Stop, Add Server and Remove Server are
                                    // disabled, and Start keeps its baseline disabled state. Add
                                    // Server is turned back on further down if the server exists
                                    // in the repository.
                                    if (manager == null)
                                    {
                                        barButtonItemFENROBEXStop.Enabled = false;
                                        barButtonItemFENROBEXStop.Enabled = false;
                                        barButtonItemAddServer.Enabled = false;
                                        barButtonItemRemoveServer.Enabled = false;
                                    }
                                    else if (manager.IsLocalServerHasDatabase)
                                    {
                                        // A manager that reports a local server with a database
                                        // hands the service buttons to SetFENROBEXServiceButtons.
                                        // Any other manager leaves Start and Stop at their
                                        // baseline disabled state.
                                        SetFENROBEXServiceButtons();
                                    }
                                    // The cast holds because this block runs only when the is-test
                                    // above matched SolsaVelServerRecord.
                                    if (FENROBEXRepository.Instance.IsComponentExists(component.PhysicalName))
                                    {
                                        SolsaVelServerRecord server = (SolsaVelServerRecord)component;
                                        // There are three outcomes. A secured server that requires
                                        // login gets Add and Remove Server disabled. A secured
                                        // server without required login gets Remove Server and the
                                        // wizard only when it has no children. An unsecured server
                                        // gets Remove Server only when it has no children.
                                        if (server.IsSecurityEnabled)
                                        {
                                            // IsLoginRequired is nullable, and null counts as
                                            // login not required, so it falls to the children
                                            // check.
                                            if (server.IsLoginRequired != null && server.IsLoginRequired.Value)
                                            {
                                                barButtonItemAddServer.Enabled = false;
                                                barButtonItemRemoveServer.Enabled = false;
                                            }
                                            else
                                            {
                                                if (treeContainer.ComponentHasChildren(component.PhysicalName))
                                                {
                                                    barButtonItemRemoveServer.Enabled = false;
                                                    barButtonItemComponentsWizard.Enabled = false;
                                                }
                                                else
                                                {
                                                    barButtonItemRemoveServer.Enabled = true;
                                                    barButtonItemComponentsWizard.Enabled = true;
                                                }
                                            }
                                            
                                        }
                                        else
                                        {
                                            // On an unsecured server the wizard keeps the enabled
                                            // state set above, even when the server has children.
                                            if (treeContainer.ComponentHasChildren(component.PhysicalName))
                                            {
                                                barButtonItemRemoveServer.Enabled = false;
                                            }
                                            else
                                            {
                                                barButtonItemRemoveServer.Enabled = true;
                                            }
                                        }
                                        
                                        // This assignment overrides the disabling done for a
                                        // missing manager or a required login. For every server
                                        // found in the repository, Add Server therefore ends
                                        // enabled.
                                        barButtonItemAddServer.Enabled = true;  // we can add servers below all servers
                                    }
                                    else
                                    {
                                        // A server missing from the repository only clears Delete
                                        // Site. Remove Server keeps its baseline disabled state,
                                        // and Add Server keeps its earlier value.
                                        barButtonItemDeleteSite.Enabled = false;
                                    }
                                }
                                // Checking IsUpgradeRequired can raise
                                // FENROBEX.Server.Common.CommunicationException, and that is treated as
                                // "no upgrade". It covers every component type, so it also
                                // overrides the Upgrade=false set for an online server above.
                                try
                                {
                                    if (component.IsUpgradeRequired)
                                    {
                                        barButtonItemUpgrade.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonItemUpgrade.Enabled = false;
                                    }
                                }
                                catch (FENROBEX.Server.Common.CommunicationException)
                                {
                                    barButtonItemUpgrade.Enabled = false;
                                }
                            }
                        }
                        else
                        {
                            // Import PQZIPs is disabled for any multi-selection in these views,
                            // before any lookup runs.
                            barButtonItemImportPQZIPs.Enabled = false;

                            // The dictionary serves as a set of distinct record types, with key
                            // and value the same Type. For example, two node records and one site
                            // record give Count 2, so neither the node branch nor the site branch
                            // applies. In that case only the server buttons are changed at the
                            // end.
                            Dictionary<Type, Type> typesDict = new Dictionary<Type, Type>();
                            // The foreach casts each element to TreeListNode. A non-node element
                            // throws, and the outer catch ends processing.
                            foreach (TreeListNode tln in SelectedComponents)
                            {
                                string name = (string)tln.GetValue(1);
                                string databaseName = (string)tln.RootNode.GetValue(1);
                                SolsaVelRecord r = null;
                                // One unresolved node returns immediately, before the server
                                // buttons are disabled at the end. Add Server therefore stays
                                // enabled from the baseline in that case.
                                if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, name, out r))
                                {
                                    return;
                                }
                                if (!typesDict.ContainsKey(r.GetType()))
                                    typesDict.Add(r.GetType(), r.GetType());
                            }

                            // For several nodes, Delete Node also needs them all under one root
                            // node, and so under one database name. This root check reads
                            // treeContainer.GetSelectedComponents() rather than the
                            // SelectedComponents argument.
                            if (typesDict.Count == 1 && (typesDict.ContainsKey(typeof(SolsaVelNodeRecord))))
                            {
                                List<object> selectedObjects = treeContainer.GetSelectedComponents();
                                if (!treeContainer.DoAllNodesHaveTheSameRoot(selectedObjects))
                                {
                                    barButtonItemDeleteNode.Enabled = false;
                                }
                                else
                                {
                                    barButtonItemDeleteNode.Enabled = true;
                                }
                            }

                            else if (typesDict.Count == 1 && typesDict.ContainsKey(typeof(SolsaVelSiteRecord)))
                            {
                                // Each site is checked for children by its column-1 name, not by a
                                // record's PhysicalName.
                                int countOfSitesWithChildren = 0;
                                foreach (TreeListNode tln in SelectedComponents)
                                {
                                    string name = (string)tln.GetValue(1);
                                    if (treeContainer.ComponentHasChildren(name))
                                    {
                                        countOfSitesWithChildren++;
                                    }
                                    else
                                    {
                                        // This per-site false is always replaced by the assignment
                                        // after the loop, so only the final count matters. For
                                        // example, three sites with one holding children give a
                                        // count of 1, and Delete Site is disabled.
                                        barButtonItemDeleteSite.Enabled = false;
                                    }
                                }
                                if (countOfSitesWithChildren == 0)
                                {
                                    barButtonItemDeleteSite.Enabled = true;
                                }
                                else
                                {
                                    barButtonItemDeleteSite.Enabled = false;
                                }
                                // Sites under different roots cannot be deleted together. When
                                // they share a root, the result equals the children test above.
                                List<object> selectedObjects = treeContainer.GetSelectedComponents();
                                if (!treeContainer.DoAllNodesHaveTheSameRoot(selectedObjects))
                                {
                                    barButtonItemDeleteSite.Enabled = false;
                                }
                                else
                                {
                                    barButtonItemDeleteSite.Enabled = countOfSitesWithChildren == 0;
                                }
                            }

                            // Add Server and Remove Server are disabled for every multi-selection
                            // that got past the lookup loop, whatever the mix of types.
                            barButtonItemAddServer.Enabled = false;
                            barButtonItemRemoveServer.Enabled = false;
                        }
                        break;
                    // In the jobs view, job and template commands are gated mostly by the online
                    // status of the site that owns the selected item.
                    case ucMainTreeList.TreeListView.JobsView:
                        // For an empty selection, Upgrade, the server commands and the wizard keep
                        // their baseline states, and Add Server stays enabled.
                        if (SelectedComponents == null || SelectedComponents.Count == 0)
                        {
                            barButtonAddJob.Enabled = false;
                            barButtonDeleteJob.Enabled = false;
                            barButtonItemAddTemplate.Enabled = false;
                            barButtonItemDeleteTemplate.Enabled = false;
                            barButtonItemDeleteNode.Enabled = false;
                            barButtonItemDeleteSite.Enabled = false;
                            barButtonItemAddNode.Enabled = false;
                            barButtonItemAddSite.Enabled = false;
                        }
                        else if (SelectedComponents.Count == 1)
                        {
                            TreeListNode selectedNode = SelectedComponents[0] as TreeListNode;

                            // For a selected site record, Add Job and Add Template follow its
                            // online status, while Add Node and Add Site are enabled in either
                            // status. Delete Site needs the looked-up record to exist in the
                            // repository and have no children.
                            if (SelectedComponents[0] is SolsaVelSiteRecord)
                            {
                                string name = (string)selectedNode.GetValue(1);
                                string databaseName = (string)selectedNode.RootNode.GetValue(1);
                                SolsaVelRecord record = null;
                                if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, name, out record))
                                {
                                    return;
                                }

                                if (((SolsaVelSiteRecord)SelectedComponents[0]).Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                                {
                                    barButtonAddJob.Enabled = true;
                                    barButtonItemAddTemplate.Enabled = true;
                                }
                                else
                                {
                                    barButtonAddJob.Enabled = false;
                                    barButtonItemAddTemplate.Enabled = false;
                                }

                                barButtonItemAddNode.Enabled = true;
                                barButtonItemAddSite.Enabled = true;

                                if (FENROBEXRepository.Instance.IsComponentExists(record.PhysicalName))
                                {
                                    if (treeContainer.ComponentHasChildren(record.PhysicalName))
                                    {
                                        barButtonItemDeleteSite.Enabled = false;
                                    }
                                    else
                                    {
                                        barButtonItemDeleteSite.Enabled = true;
                                    }
                                }
                                else
                                {
                                    barButtonItemDeleteSite.Enabled = false;
                                }
                            }
                            else if (SelectedComponents[0] is TreeListNode
                                && selectedNode.Tag != null)
                            {

                                // Each tagged node type below finds its owning site, looks it up
                                // in the repository, and enables only the command for that type
                                // when the site is online. If the site lookup fails, the method
                                // returns with the baseline states.
                                if ((TreeObject.TreeNodeType)selectedNode.Tag
                                    == TreeObject.TreeNodeType.Template)
                                {
                                    TreeListNode templateNode =
                                        (TreeListNode)SelectedComponents[0];
                                    // A template node's parent is treated as its site node. The
                                    // database name comes from that site node's root.
                                    TreeListNode siteNode = templateNode.ParentNode;
                                    string siteName = (string)siteNode.GetValue
                                        (1);
                                    // Only the text before the first ':' is used as the lookup
                                    // name, so "S1:x" gives "S1" and a name without a colon is
                                    // used whole.
                                    string[] siteNameArr = siteName.Split(':');

                                    string databaseName = (string)siteNode.RootNode.GetValue(1);
                                    SolsaVelRecord site = null;
                                    if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, siteNameArr[0], out site))
                                    {
                                        return;
                                    }
                                    // If the found record is not a site, siteRecord is null.
                                    // Reading Status then throws into the outer catch, leaving
                                    // Delete Template disabled.
                                    SolsaVelSiteRecord siteRecord = site as SolsaVelSiteRecord;
                                    if (siteRecord.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                                    {
                                        barButtonItemDeleteTemplate.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonItemDeleteTemplate.Enabled = false;
                                    }
                                }
                                else if ((TreeObject.TreeNodeType)selectedNode.Tag
                                    == TreeObject.TreeNodeType.Job)
                                {
                                    TreeListNode jobNode =
                                        (TreeListNode)SelectedComponents[0];
                                    TreeListNode siteNode = jobNode.ParentNode;
                                    string siteName = (string)siteNode.GetValue(1);
                                    // A job whose parent shows a null or empty name returns with
                                    // the baseline states. Otherwise the same colon split as for
                                    // templates applies.
                                    if (string.IsNullOrEmpty(siteName))
                                    {
                                        return;
                                    }
                                    string[] siteNameArr = siteName.Split(':');

                                    // The database name is read from the job node's root, which is
                                    // also the root of its parent site node.
                                    string databaseName = (string)jobNode.RootNode.GetValue(1);
                                    SolsaVelRecord site = null;
                                    if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, siteNameArr[0], out site))
                                    {
                                        return;
                                    }
                                    SolsaVelSiteRecord siteRecord = site as SolsaVelSiteRecord;
                                    if (siteRecord.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                                    {
                                        barButtonDeleteJob.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonDeleteJob.Enabled = false;
                                    }
                                }
                                else if ((TreeObject.TreeNodeType)selectedNode.Tag
                                    == TreeObject.TreeNodeType.TemplatesFolder)
                                {
                                    TreeListNode folderNode =
                                        (TreeListNode)SelectedComponents[0];
                                    // A templates folder's parent name is used whole, without the
                                    // colon split applied to templates and jobs.
                                    TreeListNode siteNode = folderNode.ParentNode;
                                    string siteName = (string)siteNode.GetValue(1);
                                    string databaseName = (string)folderNode.RootNode.GetValue(1);
                                    SolsaVelRecord site = null;
                                    if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, siteName, out site))
                                    {
                                        return;
                                    }
                                    SolsaVelSiteRecord siteRecord = site as SolsaVelSiteRecord;
                                    if (siteRecord.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                                    {
                                        barButtonItemAddTemplate.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonItemAddTemplate.Enabled = false;
                                    }
                                }
                                else if ((TreeObject.TreeNodeType)selectedNode.Tag
                                    == TreeObject.TreeNodeType.JobsFolder)
                                {
                                    TreeListNode folderNode =
                                        (TreeListNode)SelectedComponents[0];
                                    TreeListNode siteNode = folderNode.ParentNode;
                                    // A jobs folder with no parent node returns with the baseline
                                    // states. The templates folder branch above has no such guard.
                                    if (siteNode == null)
                                        return;
                                    string siteName = (string)siteNode.GetValue(1);
                                    string databaseName = (string)folderNode.RootNode.GetValue(1);
                                    SolsaVelRecord site = null;
                                    if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, siteName, out site))
                                    {
                                        return;
                                    }
                                    SolsaVelSiteRecord siteRecord = site as SolsaVelSiteRecord;
                                    if (siteRecord.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                                    {
                                        barButtonAddJob.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonAddJob.Enabled = false;
                                    }
                                }
                                else if ((TreeObject.TreeNodeType)selectedNode.Tag
                                    == TreeObject.TreeNodeType.FENROBEXSite)
                                {
                                    // When the selected node is tagged as a site, an offline site
                                    // leaves every command disabled. An online site enables the
                                    // add commands, and enables Delete Site when the site exists
                                    // and has no children.
                                    TreeListNode siteNode =
                                        (TreeListNode)SelectedComponents[0];
                                    string name = (string)siteNode.GetValue(1);
                                    string databaseName = (string)siteNode.RootNode.GetValue(1);
                                    SolsaVelRecord record = null;
                                    if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, name , out record))
                                    {
                                        return;
                                    }
                                    SolsaVelSiteRecord siteRecord = record as SolsaVelSiteRecord;
                                    if (siteRecord.Status == FENROBEX.Server.Common.SolsaVel.SolsaVelStatus.Online)
                                    {
                                        barButtonAddJob.Enabled = true;
                                        barButtonItemAddTemplate.Enabled = true;
                                        barButtonItemDeleteNode.Enabled = false;

                                        barButtonItemAddNode.Enabled = true;
                                        barButtonItemAddSite.Enabled = true;

                                        if (FENROBEXRepository.Instance.IsComponentExists(siteRecord.PhysicalName))
                                        {
                                            if (treeContainer.ComponentHasChildren(siteRecord.PhysicalName))
                                            {
                                                barButtonItemDeleteSite.Enabled = false;
                                            }
                                            else
                                            {
                                                barButtonItemDeleteSite.Enabled = true;
                                            }
                                        }
                                        else
                                        {
                                            barButtonItemDeleteSite.Enabled = false;
                                        }
                                    }
                                }
                            }
                        }
                        else if (treeContainer.
                            IsRecordListHomogenous(
                            SelectedComponents,
                            typeof(TreeListNode),
                            TreeObject.TreeNodeType.Job)
                            )
                        {
                            // Several selected items that IsRecordListHomogenous reports as
                            // Job-tagged TreeListNodes enable Delete Job, without checking any
                            // site's status. Every other multi-selection in this view keeps the
                            // baseline.
                            barButtonDeleteJob.Enabled = true;
                            barButtonAddJob.Enabled = false;
                            barButtonItemAddTemplate.Enabled = false;
                            barButtonItemDeleteTemplate.Enabled = false;
                        }
                        break;
                    // In the combined view, a single node is handled by its tag. Unlike the jobs
                    // view, the job, template and folder commands here are enabled without
                    // checking whether the owning site is online.
                    case ucMainTreeList.TreeListView.All:
                        // An empty selection also disables Upgrade. Add Server stays enabled from
                        // the baseline.
                        if (SelectedComponents == null || SelectedComponents.Count == 0)
                        {
                            barButtonAddJob.Enabled = false;
                            barButtonDeleteJob.Enabled = false;
                            barButtonItemAddTemplate.Enabled = false;
                            barButtonItemDeleteTemplate.Enabled = false;
                            barButtonItemDeleteNode.Enabled = false;
                            barButtonItemDeleteSite.Enabled = false;
                            barButtonItemAddNode.Enabled = false;
                            barButtonItemAddSite.Enabled = false;
                            barButtonItemUpgrade.Enabled = false;
                        }
                        else if (SelectedComponents.Count == 1)
                        {
                            // A single item that is not a TreeListNode, or a node without a tag,
                            // leaves the baseline states.
                            if (SelectedComponents[0] is TreeListNode)
                            {
                                TreeListNode node = SelectedComponents[0] as TreeListNode;

                                if (node.Tag == null)
                                    return;

                                if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.FENROBEXNode)
                                {
                                    SolsaVelRecord record = null;
                                    TreeListNode selectedNode = SelectedComponents[0] as TreeListNode;
                                    if (selectedNode == null)
                                        return;
                                    object o = selectedNode.GetValue(1);
                                    string databaseName = (string)selectedNode.RootNode.GetValue(1);
                                    // The repository lookup runs only when column 1 holds a
                                    // string. Otherwise record stays null, and the next line
                                    // throws into the outer catch.
                                    if (o is string && !FENROBEXRepository.Instance.TryGetComponent(databaseName, (string)o, out record))
                                    {
                                        return;
                                    }

                                    // IsUpgradeRequired has no local catch here. Any exception it
                                    // raises reaches the outer catch, so the delete and add states
                                    // below are never set for that call.
                                    if (record.IsUpgradeRequired)
                                    {
                                        barButtonItemUpgrade.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonItemUpgrade.Enabled = false;
                                    }

                                    // A selected node turns the site commands off and Add Node
                                    // off. Delete Node needs the node's PhysicalName to exist in
                                    // the repository.
                                    barButtonItemDeleteSite.Enabled = false;
                                    barButtonItemAddSite.Enabled = false;
                                    if (FENROBEXRepository.Instance.IsComponentExists(record.PhysicalName))
                                    {
                                        barButtonItemDeleteNode.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonItemDeleteNode.Enabled = false;
                                    }
                                    barButtonItemAddNode.Enabled = false;
                                }
                                else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.FENROBEXSite)
                                {
                                    SolsaVelRecord record = null;
                                    TreeListNode selectedNode = SelectedComponents[0] as TreeListNode;
                                    if (selectedNode == null)
                                        return;
                                    object o = selectedNode.GetValue(1);
                                    string databaseName = (string)selectedNode.RootNode.GetValue(1);
                                    if (o is string && !FENROBEXRepository.Instance.TryGetComponent(databaseName, (string)o, out record))
                                    {
                                        return;
                                    }

                                    // The upgrade state for a site is read the same way as for a
                                    // node, with no local exception handling.
                                    if (record.IsUpgradeRequired)
                                    {
                                        barButtonItemUpgrade.Enabled = true;
                                    }
                                    else
                                    {
                                        barButtonItemUpgrade.Enabled = false;
                                    }

                                    // A site in the combined view enables Add Job, Add Template,
                                    // Add Node and Add Site whether it is online or offline.
                                    barButtonAddJob.Enabled = true;
                                    barButtonItemAddTemplate.Enabled = true;
                                    barButtonDeleteJob.Enabled = false;
                                    barButtonItemDeleteTemplate.Enabled = false;
                                    barButtonItemDeleteNode.Enabled = false;

                                    barButtonItemAddNode.Enabled = true;
                                    barButtonItemAddSite.Enabled = true;

                                    // Delete Site needs the site to exist in the repository and to
                                    // have no children in the tree, as in the other views.
                                    if (FENROBEXRepository.Instance.IsComponentExists(record.PhysicalName))
                                    {
                                        if (treeContainer.ComponentHasChildren(record.PhysicalName))
                                        {
                                            barButtonItemDeleteSite.Enabled = false;
                                        }
                                        else
                                        {
                                            barButtonItemDeleteSite.Enabled = true;
                                        }
                                    }
                                    else
                                    {
                                        barButtonItemDeleteSite.Enabled = false;
                                    }
                                }
                                else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.FENROBEXServer)
                                {
                                    // A server node is decided from tree state alone, with no
                                    // repository lookup. Remove Server and the wizard keep their
                                    // baseline disabled states, and Add Server stays enabled.
                                    barButtonItemDeleteNode.Enabled = false;
                                    barButtonItemDeleteSite.Enabled = false;
                                    barButtonItemAddNode.Enabled = false;
                                    barButtonAddJob.Enabled = false;
                                    barButtonItemAddTemplate.Enabled = false;
                                    barButtonDeleteJob.Enabled = false;
                                    barButtonItemDeleteTemplate.Enabled = false;

                                    if (treeContainer.IsTreeListLoading)
                                    {
                                        barButtonItemAddSite.Enabled = false;
                                    }
                                    else
                                    {
                                        barButtonItemAddSite.Enabled = true;
                                    }

                                    barButtonItemUpgrade.Enabled = false;
                                }
                                else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.Template)
                                {
                                    // Template, job and folder nodes are decided from the tag
                                    // alone. Each enables only its own add or delete command.
                                    barButtonItemDeleteTemplate.Enabled = true;
                                    barButtonAddJob.Enabled = false;
                                    barButtonItemAddTemplate.Enabled = false;
                                    barButtonDeleteJob.Enabled = false;
                                }
                                else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.Job)
                                {
                                    barButtonDeleteJob.Enabled = true;
                                    barButtonAddJob.Enabled = false;
                                    barButtonItemAddTemplate.Enabled = false;
                                    barButtonItemDeleteTemplate.Enabled = false;
                                }
                                else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.TemplatesFolder)
                                {
                                    barButtonItemDeleteTemplate.Enabled = false;
                                    barButtonAddJob.Enabled = false;
                                    barButtonItemAddTemplate.Enabled = true;
                                    barButtonDeleteJob.Enabled = false;
                                    barButtonItemDeleteNode.Enabled = false;
                                    barButtonItemDeleteSite.Enabled = false;
                                    barButtonItemAddNode.Enabled = false;
                                    barButtonItemAddSite.Enabled = false;
                                }
                                else if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.JobsFolder)
                                {
                                    barButtonDeleteJob.Enabled = false;
                                    barButtonAddJob.Enabled = true;
                                    barButtonItemAddTemplate.Enabled = false;
                                    barButtonItemDeleteTemplate.Enabled = false;
                                    barButtonItemDeleteNode.Enabled = false;
                                    barButtonItemDeleteSite.Enabled = false;
                                    barButtonItemAddNode.Enabled = false;
                                    barButtonItemAddSite.Enabled = false;
                                }
                            }
                        }
                        else
                        {
                            // Several selected items are reduced to a set of record types, as in
                            // the node/site views. Any failed lookup returns before any button
                            // here is set.
                            Dictionary<Type, Type> typesDict = new Dictionary<Type, Type>();
                            foreach (TreeListNode tln in SelectedComponents)
                            {
                                string name = (string)tln.GetValue(1);
                                string databaseName = (string)tln.RootNode.GetValue(1);
                                SolsaVelRecord r = null;
                                if (!FENROBEXRepository.Instance.TryGetComponent(databaseName, name, out r))
                                {
                                    return;
                                }
                                if (!typesDict.ContainsKey(r.GetType()))
                                    typesDict.Add(r.GetType(), r.GetType());
                            }

                            if (typesDict.Count == 1 && (typesDict.ContainsKey(typeof(SolsaVelNodeRecord))))
                            {
                                // Unlike the node/site views, there is no same-root check here.
                                // Any selection made only of node records enables Delete Node.
                                barButtonItemDeleteNode.Enabled = true;
                            }
                            else if (typesDict.Count == 1 && typesDict.ContainsKey(typeof(SolsaVelSiteRecord)))
                            {
                                // Several sites enable Delete Site only when none has children,
                                // checked by column-1 name. No same-root check is made in this
                                // view.
                                int countOfSitesWithChildren = 0;
                                foreach (TreeListNode tln in SelectedComponents)
                                {
                                    string name = (string)tln.GetValue(1);
                                    if (treeContainer.ComponentHasChildren(name))
                                    {
                                        countOfSitesWithChildren++;
                                    }
                                    else
                                    {
                                        // This per-site false is always replaced by the assignment
                                        // after the loop.
                                        barButtonItemDeleteSite.Enabled = false;
                                    }
                                }
                                if (countOfSitesWithChildren == 0)
                                {
                                    barButtonItemDeleteSite.Enabled = true;
                                }
                                else
                                {
                                    barButtonItemDeleteSite.Enabled = false;
                                }
                            }
                            else if (treeContainer.
                                IsRecordListHomogenous(
                                SelectedComponents,
                                typeof(TreeListNode),
                                TreeObject.TreeNodeType.Job)
                                )
                            {
                                // This branch is reached only when the loop above found a
                                // repository record for every selected node, and those records
                                // were neither all nodes nor all sites. In this view, Add Server
                                // keeps its enabled baseline for every multi-selection.
                                barButtonDeleteJob.Enabled = true;
                                barButtonAddJob.Enabled = false;
                                barButtonItemAddTemplate.Enabled = false;
                                barButtonItemDeleteTemplate.Enabled = false;
                            }
                        }
                        break;
                }
            }
            catch { }
        }

        #endregion METHODS (MORE)
    }
}
