/*
 * Rebuilds one branch of the main component tree from repository data. A placeholder node, whose
 * second column holds a component's physical name, is replaced by a freshly built node with the
 * same values, and child nodes are then appended for that component. For a site, hidden job and
 * template folders are filled, every local component gets a node, and sub-sites are built by
 * recursing into the same method; for a server, its listed components are added and then
 * re-parented by logical parent and by the repository's parent map. Both paths record node Ids by
 * physical name, apply the shared selection, check and visible-component sets, and end by
 * expanding the nodes named in those sets. SaveTreeListStatus moves a status save onto the
 * control's UI thread.
 */
using System;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Properties;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.RequestResponse.Utils;
using FENROBEX.Logger;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using System.Collections.Generic;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public partial class ucMainTreeList : UserControl
    {
        /// <summary>
        /// Returns null when root is null, its component name is empty, or the repository has no
        /// such component; otherwise returns the root it was given, even if building later threw.
        /// The rebuilt node is appended as the last child of root's parent, so a caller that needs
        /// it reads the parent's last child, as the site path below does.
        /// </summary>
        private TreeListNode BuildTreeListBranch(TreeListNode root)
        {
            // The second column (index 1) holds the physical name that every component lookup
            // below is keyed on.
            if (root == null) return null;
            var serverLocalComponent = (string)root.GetValue(1);
            if (string.IsNullOrEmpty(serverLocalComponent)) return null;
            // The top-level node's second column is taken as the server physical name; it is read
            // before root is deleted, and every repository lookup in this call uses it.
            string serverPhysicalName = (string)root.RootNode.GetValue(1);

            //根据ServerID获取Server对象
            SolsaVelServerRecord server =
                FENROBEXRepository.Instance.GetServer(serverPhysicalName);

            //根据ServerID和ComponentID获取Component对象
            SolsaVelRecord component = null;
            // Returning here happens before SuspendLayout, so no layout suspension is left
            // pending.
            if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, serverLocalComponent, out component))
                return null;
            // Maps each component physical name to the Id of the node made for it, so later passes
            // can find and move nodes with FindNodeByID even after earlier moves.
            Dictionary<string, int> loadedComponents = new Dictionary<string, int>();

            // Paired with ResumeLayout in the finally block, so layout resumes on every exit after
            // this point, including exceptions that are swallowed.
            this.treeList.SuspendLayout();
            try
            {
                // A server placeholder shows a translated label followed by the server URL in
                // brackets; every other type shows the virtual name, falling back to the physical
                // name when none is set.
                string text = string.Empty;
                //设置组件树的节点名称
                if ((TreeObject.TreeNodeType)root.Tag == TreeObject.TreeNodeType.FENROBEXServer)
                {
                    var serverRecord = component as SolsaVelServerRecord;
                    text = LanguagePack.Instance.Translate("MAIN_ComponentsPhysicaTreeRemoteRoot") + " [" + serverRecord.ServerURL.ToString() + "]";
                }
                else
                {
                    var v = FENROBEXRepository.Instance.GetComponentVirtualName(server.PhysicalName, component.PhysicalName);
                    if (string.IsNullOrEmpty(v))
                        v = component.PhysicalName;
                    text = v;
                }

                // The new node copies the display text and physical name, and AppendNode places it
                // last among root's siblings (at top level when root has no parent), so rebuilding
                // moves the node to the end of its level.
                var node = this.treeList.AppendNode(new object[] { text, serverLocalComponent }, root.ParentNode);

                // Type, images and expansion are copied before root is deleted; the later branches
                // still test root.Tag, which equals the value copied here.
                node.Tag = (TreeObject.TreeNodeType)root.Tag;

                node.StateImageIndex = root.StateImageIndex;
                node.ImageIndex = root.ImageIndex;
                node.Expanded = root.Expanded;

                // Selection and check state are looked up by physical name, so they carry over to
                // the replacement node.
                if (_SelectedNodes.ContainsKey(serverLocalComponent))
                    this.SetSelectedNode(node);

                if (ShowCheckboxes && _CheckedNodes.Contains(serverLocalComponent))
                    node.Checked = true;

                // Deleting root only after the replacement is fully set up keeps the branch
                // present in the tree at every step.
                this.treeList.DeleteNode(root);

                // Site nodes get two folder children whose second column is the site name plus a
                // suffix, so the key never collides with the site's own; a site named S gets
                // "S:JobsFolder" and "S:TemplatesFolder".
                if ((TreeObject.TreeNodeType)node.Tag == TreeObject.TreeNodeType.FENROBEXSite)
                {
                    #region 场站节点子树

                    //作业文件夹
                    string folderText = LanguagePack.Instance.Translate("MAIN_Jobs_JobsRoot");
                    var jobsFolder = this.treeList.AppendNode(new object[] { folderText, serverLocalComponent + ":JobsFolder" }, node);
                    jobsFolder.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobFolder.ToString());//文件夹状态
                    jobsFolder.Tag = TreeObject.TreeNodeType.JobsFolder; //文件夹类别
                    jobsFolder.Visible = false; //隐藏作业文件夹节点,在界面有所需的节点时再显示
                    // When the site is selected, focus goes to the jobs folder and then to the
                    // templates folder, so the templates folder ends up focused.
                    if (_SelectedNodes.ContainsKey(serverLocalComponent))//如果需要默认转到选中节点
                        this.treeList.SetFocusedNode(jobsFolder);

                    //模板文件夹
                    folderText = LanguagePack.Instance.Translate("MAIN_Jobs_TemplatesRoot");
                    var templatesFolder = this.treeList.AppendNode(new object[] { folderText, serverLocalComponent + ":TemplatesFolder" }, node);
                    templatesFolder.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.TemplateFolder.ToString());
                    templatesFolder.Tag = TreeObject.TreeNodeType.TemplatesFolder;
                    templatesFolder.Visible = false; //隐藏模板文件夹节点,在界面有所需的节点时再显示
                    if (_SelectedNodes.ContainsKey(serverLocalComponent))//如果需要默认转到选中节点
                        this.treeList.SetFocusedNode(templatesFolder);


                    (component as SolsaVelSiteRecord).RefreshStatuses();
                    var jobs = (component as SolsaVelSiteRecord).Jobs;
                    foreach (var pair in jobs)
                    {
                        // Each job node stores its dictionary key in the second column, the same
                        // key the selection lookup below uses.
                        var childNode = this.treeList.AppendNode(new object[] { pair.Value.Job.JobName, pair.Key }, jobsFolder);
                        childNode.Tag = TreeObject.TreeNodeType.Job;
                        // Scheduled jobs get the scheduled icon; every other trigger type gets the
                        // event icon.
                        if (pair.Value.Job.TrigType == FENROBEX.Client.Winform.Utils.JobBase.TriggerType.Scheduled)
                            childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobScheduled.ToString());//作业状态
                        else
                            childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobEvent.ToString());//作业状态

                        if (_SelectedNodes.ContainsKey(pair.Key))
                            this.SetSelectedNode(childNode);
                        
                        // Job and template nodes, like both folders, start hidden; nothing in this
                        // method makes them visible.
                        childNode.Visible = false;//隐藏节点,在界面有所需的节点时再显示
                    }

                    var templates = (component as SolsaVelSiteRecord).Templates;
                    foreach (var pair in templates)
                    {
                        var childNode = this.treeList.AppendNode(new object[] { pair.Value.TemplateName, pair.Key }, templatesFolder);
                        childNode.Tag = TreeObject.TreeNodeType.Template;
                        childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.Template.ToString());
                        // Template keys are turned into strings first because the selection map is
                        // keyed by string names.
                        if (_SelectedNodes.ContainsKey(pair.Key.ToString()))
                            this.SetSelectedNode(childNode);


                        childNode.Visible = false;//隐藏节点,在界面有所需的节点时再显示
                    }
                    #endregion
                }

                // This test uses the type the placeholder had: a site gets its local components, a
                // server its listed components, and a plain node only a name refresh.
                if ((TreeObject.TreeNodeType)root.Tag == TreeObject.TreeNodeType.FENROBEXSite)
                {
                    #region 场站子树

                    // Here LocalComponents is keyed by component name, and each value carries a
                    // LogicalParent name used for re-parenting once all nodes exist.
                    var localComponents = (component as SolsaVelSiteRecord).LocalComponents;

                    //当前场站Remmoting组件对象、不在本地运行的主机下 
                    foreach (var pair in localComponents)
                    {
                        SolsaVelRecord remotingComponent = null;
                        // Components the repository does not know are skipped and get no node.
                        if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, pair.Key, out remotingComponent))
                            continue;
                        if (remotingComponent != null)
                        {
                            // The access path extends the site's path with a backslash and the
                            // component name; for example a site path Root\Site and component Dev
                            // give Root\Site\Dev.
                            remotingComponent.FullAccessPath = component.FullAccessPath + "\\" + pair.Key;
                        }

                        TreeListNode remotingNode = null;
                        SolsaVelRecord remotingComponentInLocal;//在本机上运行的组件对象
                        // The same lookup is repeated, and this second result is the one used to
                        // build the node.
                        if (FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, pair.Key, out remotingComponentInLocal))
                        {
                            // Sub-sites get a site node, optional folders and a recursive build;
                            // any other component gets a plain node with no children.
                            if (remotingComponentInLocal is SolsaVelSiteRecord)
                            {
                                var v = FENROBEXRepository.Instance.GetComponentVirtualName(server.PhysicalName, pair.Key);
                                if (string.IsNullOrEmpty(v))
                                    v = pair.Key;
                                remotingNode = this.treeList.AppendNode(new object[] { v, remotingComponentInLocal.PhysicalName }, node);
                                remotingNode.Tag = TreeObject.TreeNodeType.FENROBEXSite;
                                remotingNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.Site.ToString());
                                // An ImageIndex of -1 leaves the node with only its state image.
                                remotingNode.ImageIndex = -1;
                                if (_SelectedNodes.ContainsKey(remotingComponentInLocal.PhysicalName))
                                    this.SetSelectedNode(remotingNode);

                                if (ShowCheckboxes && _CheckedNodes.Contains(remotingComponentInLocal.PhysicalName))
                                    remotingNode.Checked = true;

                                // In the single-site view, sub-sites get no job or template
                                // folders at this step.
                                if (_CurrentTreeListView != TreeListView.SingleSiteNodes)
                                {
                                    //作业文件夹
                                    string folderText = LanguagePack.Instance.Translate("MAIN_Jobs_JobsRoot");
                                    var jobsFolder = this.treeList.AppendNode(new object[] { folderText, remotingComponentInLocal.PhysicalName + ":JobsFolder" }, remotingNode);
                                    jobsFolder.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobFolder.ToString());
                                    jobsFolder.Tag = TreeObject.TreeNodeType.JobsFolder; //文件夹类别
                                    jobsFolder.Visible = false; //隐藏作业文件夹节点,在界面有所需的节点时再显示
                                    if (_SelectedNodes.ContainsKey(remotingComponentInLocal.PhysicalName))//如果需要默认转到选中节点
                                        this.treeList.SetFocusedNode(jobsFolder);

                                    //模板文件夹
                                    folderText = LanguagePack.Instance.Translate("MAIN_Jobs_TemplatesRoot");
                                    var templatesFolder = this.treeList.AppendNode(new object[] { folderText, remotingComponentInLocal.PhysicalName + ":TemplatesFolder" }, remotingNode);
                                    templatesFolder.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.TemplateFolder.ToString());
                                    templatesFolder.Tag = TreeObject.TreeNodeType.TemplatesFolder;
                                    templatesFolder.Visible = false; //隐藏模板文件夹节点,在界面有所需的节点时再显示
                                    if (_SelectedNodes.ContainsKey(remotingComponentInLocal.PhysicalName))//如果需要默认转到选中节点
                                        this.treeList.SetFocusedNode(templatesFolder);

                                    (remotingComponentInLocal as SolsaVelSiteRecord).RefreshStatuses();
                                    var jobs = (remotingComponentInLocal as SolsaVelSiteRecord).Jobs;
                                    foreach (var sitePair in jobs)
                                    {
                                        var childNode = this.treeList.AppendNode(new object[] { sitePair.Value.Job.JobName, sitePair.Key }, jobsFolder);
                                        childNode.Tag = TreeObject.TreeNodeType.Job;
                                        if (sitePair.Value.Job.TrigType == FENROBEX.Client.Winform.Utils.JobBase.TriggerType.Scheduled)
                                            childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobScheduled.ToString());//作业状态
                                        else
                                            childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobEvent.ToString());//作业状态
                                        if (_SelectedNodes.ContainsKey(sitePair.Key))
                                            this.SetSelectedNode(childNode);

                                        childNode.Visible = false;//隐藏节点,在界面有所需的节点时再显示
                                    }

                                    var templates = (remotingComponentInLocal as SolsaVelSiteRecord).Templates;
                                    foreach (var templatePair in templates)
                                    {
                                        var childNode = this.treeList.AppendNode(new object[] { templatePair.Value.TemplateName, templatePair.Key }, templatesFolder);
                                        childNode.Tag = TreeObject.TreeNodeType.Template;
                                        childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.Template.ToString());
                                        if (_SelectedNodes.ContainsKey(templatePair.Key.ToString()))
                                            this.SetSelectedNode(childNode);

                                        childNode.Visible = false;//隐藏节点,在界面有所需的节点时再显示
                                    }
                                }
                                //递归生成远端和远端下挂的节点
                                if (BuildTreeListBranch(remotingNode) != null)
                                    remotingNode = node.Nodes[node.Nodes.Count - 1];
                            }
                            else
                            {
                                // Non-site components are tagged as plain nodes; their display
                                // name falls back to the dictionary key when no virtual name
                                // exists.
                                var v = FENROBEXRepository.Instance.GetComponentVirtualName(server.PhysicalName, remotingComponentInLocal.PhysicalName);
                                if (string.IsNullOrEmpty(v))
                                    v = pair.Key;
                                remotingNode = this.treeList.AppendNode(new object[] { v, remotingComponentInLocal.PhysicalName }, node);
                                remotingNode.Tag = TreeObject.TreeNodeType.FENROBEXNode;
                                remotingNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.Node.ToString());
                                remotingNode.ImageIndex = -1;
                                if (_SelectedNodes.ContainsKey(remotingComponentInLocal.PhysicalName))
                                    this.SetSelectedNode(remotingNode);

                                if (ShowCheckboxes && _CheckedNodes.Contains(remotingComponentInLocal.PhysicalName))
                                    remotingNode.Checked = true;
                            }

                            // For a sub-site, the recursive call deleted this node and appended
                            // its replacement as the last child of node, so remotingNode was
                            // re-read from there and the stored Id belongs to the node now in the
                            // tree; if the call returned null, the original node is kept.
                            if (remotingNode != null)
                            {
                                // Dictionary.Add throws if a name repeats; the catch blocks below
                                // swallow that exception, which ends the rest of this build.
                                loadedComponents.Add(remotingComponentInLocal.PhysicalName, remotingNode.Id);
                            }
                        }
                    }

                    foreach (var pair in localComponents)
                    {
                        // Only pairs where both the component and its logical parent got nodes are
                        // moved; for example, if B names A as LogicalParent and both are loaded,
                        // B's node is moved under A's node.
                        if(pair.Value.LogicalParent != null && loadedComponents.ContainsKey(pair.Value.LogicalParent) && loadedComponents.ContainsKey(pair.Key))
                        {
                            var nodeCurr = this.treeList.FindNodeByID(loadedComponents[pair.Key]);
                            var nodeDest = this.treeList.FindNodeByID(loadedComponents[pair.Value.LogicalParent]);
                            this.treeList.MoveNode(nodeCurr, nodeDest);
                        }
                    }

                    // Expansion targets come from the control's own visible-component list when it
                    // has entries, otherwise from the saved VisibleComponents setting; names with
                    // no matching node are ignored.
                    var nodeToBeExpanded = new List<TreeListNode>();

                    if(_VisibleComponents.Count > 0)
                    {
                        foreach(string phyName in _VisibleComponents)
                        {
                            var n = this.FindNodeByPhysicalName(phyName);
                            if (n != null)
                                nodeToBeExpanded.Add(n);
                        }
                    }
                    else
                    {
                        // The setting can be null, in which case no node is added for expansion.
                        if(FENROBEX.Client.Winform.Properties.Settings.Default.VisibleComponents != null)
                        {
                            foreach (string phyName in Settings.Default.VisibleComponents)
                            {
                                var n = this.FindNodeByPhysicalName(phyName);
                                if (n != null)
                                    nodeToBeExpanded.Add(n);
                            }
                        }

                    }

                    // The collected nodes are handed to SetExpandedTreeNodesOperation, which the
                    // tree's node iterator then runs across its nodes.
                    SetExpandedTreeNodesOperation operation = new SetExpandedTreeNodesOperation(nodeToBeExpanded);
                    this.treeList.NodesIterator.DoOperation(operation);
                    #endregion

                }
                else if ((TreeObject.TreeNodeType)root.Tag == TreeObject.TreeNodeType.FENROBEXServer)
                {
                    #region 远程服务器节点下的组件子树
                    //当前场站Remmoting组件对象、不在本地运行的主机下 
                    var serverRecord = component as SolsaVelServerRecord;                    
                    // Here LocalComponents is a list of component names, not a dictionary; each
                    // name serves both as the lookup key and as the key stored in
                    // loadedComponents.
                    var localComponents = serverRecord.LocalComponents; 
                    foreach (var pair in localComponents)
                    {
                        SolsaVelRecord remotingComponent = null;
                        if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, pair, out remotingComponent))
                            continue;
                        if (remotingComponent == null)
                            continue;

                        //安全模式，无权限访问
                        if (serverRecord.IsSecurityEnabled == true)
                        {
                            // These flags belong to the server record, not the component, so when
                            // security is on and login is required every component is skipped and
                            // the server node gets no children.
                            if (serverRecord.IsLoginRequired == true)
                            {
                                continue;
                            }
                        }

                        TreeListNode remotingNode = null;                        
                        // Unlike the site path, sub-sites here are built inline without recursion,
                        // and their folders are created whatever the current view is.
                        if (remotingComponent is SolsaVelSiteRecord)
                        {
                            var v = FENROBEXRepository.Instance.GetComponentVirtualName(server.PhysicalName, pair);
                            if (string.IsNullOrEmpty(v))
                                v = pair;
                            remotingNode = this.treeList.AppendNode(new object[] { v, remotingComponent.PhysicalName }, node);
                            remotingNode.Tag = TreeObject.TreeNodeType.FENROBEXSite;
                            remotingNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.Site.ToString());
                            remotingNode.ImageIndex = -1;
                            if (_SelectedNodes.ContainsKey(remotingComponent.PhysicalName))
                                this.SetSelectedNode(remotingNode);
                            if (this.ShowCheckboxes && _CheckedNodes.Contains(remotingComponent.PhysicalName))
                                remotingNode.Checked = true;

                            //作业文件夹
                            string folderText = LanguagePack.Instance.Translate("MAIN_Jobs_JobsRoot");
                            // Folders built here never take focus from the selection, and their
                            // ImageIndex is cleared.
                            var jobsFolder = this.treeList.AppendNode(new object[] { folderText, remotingComponent.PhysicalName + ":JobsFolder" }, remotingNode);
                            jobsFolder.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobFolder.ToString());
                            jobsFolder.Tag = TreeObject.TreeNodeType.JobsFolder; //文件夹类别
                            jobsFolder.ImageIndex = -1;
                            jobsFolder.Visible = false; //隐藏作业文件夹节点,在界面有所需的节点时再显示

                            //模板文件夹
                            folderText = LanguagePack.Instance.Translate("MAIN_Jobs_TemplatesRoot");
                            var templatesFolder = this.treeList.AppendNode(new object[] { folderText, remotingComponent.PhysicalName + ":TemplatesFolder" }, remotingNode);
                            templatesFolder.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.TemplateFolder.ToString());
                            templatesFolder.Tag = TreeObject.TreeNodeType.TemplatesFolder;
                            templatesFolder.ImageIndex = -1;
                            templatesFolder.Visible = false; //隐藏模板文件夹节点,在界面有所需的节点时再显示

                            (remotingComponent as SolsaVelSiteRecord).RefreshStatuses();
                            var jobs = (remotingComponent as SolsaVelSiteRecord).Jobs;
                            foreach (var sitePair in jobs)
                            {
                                var childNode = this.treeList.AppendNode(new object[] { sitePair.Value.Job.JobName, sitePair.Key }, jobsFolder);
                                childNode.Tag = TreeObject.TreeNodeType.Job;
                                if (sitePair.Value.Job.TrigType == FENROBEX.Client.Winform.Utils.JobBase.TriggerType.Scheduled)
                                    childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobScheduled.ToString());//作业状态
                                else
                                    childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.JobEvent.ToString());//作业状态
                                if (_SelectedNodes.ContainsKey(sitePair.Key))
                                    this.SetSelectedNode(childNode);

                                childNode.Visible = false;//隐藏节点,在界面有所需的节点时再显示
                            }
                            // The folder is marked expanded although it stays hidden at this
                            // point.
                            jobsFolder.Expanded = true;

                            var templates = (remotingComponent as SolsaVelSiteRecord).Templates;
                            foreach (var templatePair in templates)
                            {
                                var childNode = this.treeList.AppendNode(new object[] { templatePair.Value.TemplateName, templatePair.Key }, templatesFolder);
                                childNode.Tag = TreeObject.TreeNodeType.Template;
                                childNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.Template.ToString());
                                if (_SelectedNodes.ContainsKey(templatePair.Key.ToString()))
                                    this.SetSelectedNode(childNode);

                                childNode.Visible = false;//隐藏节点,在界面有所需的节点时再显示
                            }
                            templatesFolder.Expanded = true;
                        }
                        else
                        {
                            var v = FENROBEXRepository.Instance.GetComponentVirtualName(server.PhysicalName, pair);
                            if (string.IsNullOrEmpty(v))
                                v = pair;
                            // Non-site components get a plain node with no children.
                            remotingNode = this.treeList.AppendNode(new object[] { v, remotingComponent.PhysicalName }, node);
                            remotingNode.Tag = TreeObject.TreeNodeType.FENROBEXNode;
                            remotingNode.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.Node.ToString());
                            remotingNode.ImageIndex = -1;
                            if (_SelectedNodes.ContainsKey(remotingComponent.PhysicalName))
                                this.SetSelectedNode(remotingNode);

                            if (ShowCheckboxes && _CheckedNodes.Contains(remotingComponent.PhysicalName))
                                remotingNode.Checked = true;
                        }

                        if (remotingNode != null)
                        {
                            // Keys here are the names from the list; a repeated name makes Add
                            // throw, which ends the build through the catch blocks below.
                            loadedComponents.Add(pair, remotingNode.Id);
                        }
                    }


                    // Second pass, run after every listed component has a node: children that a
                    // site lists among its own local components are moved beneath the right node.
                    // Inside this lambda, return acts like continue and moves on to the next name
                    // in the list.
                    localComponents.ForEach((localComponentName) =>
                    {
                        SolsaVelRecord remotingComponent = null;
                        if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, localComponentName,
                                                                    out remotingComponent))
                            return;
                        if (remotingComponent is SolsaVelSiteRecord)
                        {
                            var siteLocalComponents = (remotingComponent as SolsaVelSiteRecord).LocalComponents;
                            foreach (var pair in siteLocalComponents)
                            {
                                // Only children that also got a node in the first pass, meaning
                                // they are listed on the server too, are considered.
                                if(loadedComponents.ContainsKey(pair.Key))
                                {
                                    SolsaVelRecord remotingComponentInLocal = null;
                                    // A failed lookup here returns from the lambda, which abandons
                                    // the remaining children of this site, not only this one.
                                    if (!FENROBEXRepository.Instance.TryGetComponent(serverPhysicalName, pair.Key,
                                                                                out remotingComponentInLocal))
                                        return;
                                    if (remotingComponentInLocal != null)
                                    {
                                        // Same access-path rule as in the site branch: the site's
                                        // path, a backslash, then the child name.
                                        remotingComponentInLocal.FullAccessPath = remotingComponent.FullAccessPath + "\\" + pair.Key;
                                    }
                                    if (loadedComponents.ContainsKey(pair.Key))
                                    {
                                        // A child goes under its logical parent's node when that
                                        // parent has one; otherwise it goes under the node of the
                                        // site that lists it, if that site was loaded.
                                        if (pair.Value.LogicalParent != null && loadedComponents.ContainsKey(pair.Value.LogicalParent))
                                        {
                                            var nodeCurr = this.treeList.FindNodeByID(loadedComponents[pair.Key]);
                                            var nodeDest = this.treeList.FindNodeByID(loadedComponents[pair.Value.LogicalParent]);
                                            this.treeList.MoveNode(nodeCurr, nodeDest);
                                        }
                                        else if(loadedComponents.ContainsKey(remotingComponent.PhysicalName))
                                        {
                                            var nodeCurr = this.treeList.FindNodeByID(loadedComponents[pair.Key]);
                                            var nodeDest = this.treeList.FindNodeByID(loadedComponents[remotingComponent.PhysicalName]);
                                            this.treeList.MoveNode(nodeCurr, nodeDest);
                                        }

                                    }
                                    else if (loadedComponents.ContainsKey(pair.Value.LogicalParent))
                                    {
                                        
                                        var linkedNode = this.treeList.FindNodeByID(loadedComponents[pair.Value.LogicalParent]);
                                        var node2 = this.treeList.AppendNode(new object[] {pair.Key, pair.Key}, linkedNode);
                                        node2.Tag = TreeObject.TreeNodeType.FENROBEXRemoteComponent;
                                        node2.StateImageIndex = this._StateImageList.Images.IndexOfKey(StateImage.Warning.ToString());
                                        node2.ImageIndex = -1;

                                    }
                                }
                            }
                        }
                    });

                    // Third pass: the repository's map from component name to parent name
                    // re-parents nodes that are still directly under the server node.
                    Dictionary<string, string> parentComponents;
                    if(FENROBEXRepository.Instance.TryGetParentComponents(serverRecord.PhysicalName, out parentComponents))
                    {
                        foreach(KeyValuePair<string, string> pair in parentComponents)
                        {
                            if(loadedComponents.ContainsKey(pair.Key))
                            {
                                var n1 = this.treeList.FindNodeByID(loadedComponents[pair.Key]);
                                // Only nodes still at server level are moved, and a parent equal
                                // to the server itself means the node already sits in the right
                                // place.
                                if((TreeObject.TreeNodeType)n1.ParentNode.Tag == TreeObject.TreeNodeType.FENROBEXServer
                                    && pair.Value != serverRecord.PhysicalName)
                                {
                                    if (loadedComponents.ContainsKey(pair.Value))
                                    {
                                        var n2 = this.treeList.FindNodeByID(loadedComponents[pair.Value]);
                                        // Skips the move when n2 is already n1's parent.
                                        if (n1.ParentNode.Id != n2.Id)
                                            this.treeList.MoveNode(n1, n2);                                        
                                    }
                                }
                            }
                        }
                    }

                    // Same expansion rule as in the site branch: the control's list first,
                    // otherwise the saved setting.
                    var nodeToBeExpanded = new List<TreeListNode>();

                    if(_VisibleComponents.Count > 0)
                    {
                        foreach(string phyName in _VisibleComponents)
                        {
                            var n = this.FindNodeByPhysicalName(phyName);
                            if (n != null)
                                nodeToBeExpanded.Add(n);
                        }
                    }
                    else
                    {
                        if(FENROBEX.Client.Winform.Properties.Settings.Default.VisibleComponents != null)
                        {
                            foreach (string phyName in Settings.Default.VisibleComponents)
                            {
                                var n = this.FindNodeByPhysicalName(phyName);
                                if (n != null)
                                    nodeToBeExpanded.Add(n);
                            }
                        }

                    }

                    SetExpandedTreeNodesOperation operation = new SetExpandedTreeNodesOperation(nodeToBeExpanded);
                    this.treeList.NodesIterator.DoOperation(operation);
                    #endregion
                }                
                else if((TreeObject.TreeNodeType)root.Tag == TreeObject.TreeNodeType.FENROBEXNode)
                {
                    // A plain node gets no children; only its displayed name is refreshed, falling
                    // back to the physical name when no virtual name is set.
                    var v = FENROBEXRepository.Instance.GetComponentVirtualName(server.PhysicalName, component.PhysicalName);
                    if (string.IsNullOrEmpty(v))
                        v = component.PhysicalName;
                    this.UpdateTreeListColumnValue(root, ColumnHeaders.Components, 0d, v);
                }
            }
            catch (Exception)
            {
            }
            catch
            { }
            finally
            {
                // Runs on every exit, matching the SuspendLayout above; the catch blocks above
                // discard any exception, so a failure leaves a partly built branch and reports no
                // error.
                this.treeList.ResumeLayout();
            }

            // Root has already been removed from the tree by now; the recursive call above only
            // checks the result for null.
            return root;
        }

        /// <summary>
        /// Runs the status save on the control's UI thread: from another thread, Invoke blocks
        /// until SaveTreeListStatus__thread has finished there; on the UI thread it is called
        /// directly.
        /// </summary>
        public void SaveTreeListStatus()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SaveTreeListStatus__delegate(this.SaveTreeListStatus__thread));
            }
            else
            {
                this.SaveTreeListStatus__thread();
            }
        }
    }
}
