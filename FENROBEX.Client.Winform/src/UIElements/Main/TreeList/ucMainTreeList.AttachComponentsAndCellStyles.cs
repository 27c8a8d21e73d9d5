/*
 * Runs a drag-and-drop "attach" of one tree component under another on a worker thread, and
 * supplies the tree's state images and status-cell colours. AttachComponents__thread reads the
 * dragged and target records from a progress object and builds the component data the repository
 * needs. It then branches on the target kind (node, site or server) and on whether both ends
 * belong to the same server. Same-server moves edit the repository directly and queue the affected
 * components for refresh. Cross-server moves check credentials, may ask the user about a local
 * connection string, and then hand off to a MoveComponentToRemote* call. The tree event handlers
 * look up each row's component through the repository, using the server tag held in the root
 * node's column 1, and turn its status into an image or cell appearance.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Linq;

using FENROBEX.Logger;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList;

using FENROBEX.Server.Common;
using FENROBEXServerCommon = FENROBEX.Server.Common;

#endregion

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public partial class ucMainTreeList : UserControl
    {
        #region Component Handling

        /// <summary>
        /// Worker-thread body for an attach started by drag and drop. dragObj must be a
        /// ProgressData whose ObjectData is a DragAndDropObject. Otherwise the cast or the null
        /// result of "as" throws before any try block is entered. There is no return value: the
        /// outcome reaches the caller only through ResultObj's Message, Progress, Result and
        /// IsCancelled fields.
        /// </summary>
        public void AttachComponents__thread(object dragObj)
        {
            Utils.OperationWithProgress.ProgressData ResultObj = dragObj as Utils.OperationWithProgress.ProgressData;
            // error collects failures from the repository steps. A failed step does not stop the
            // steps after it, and the flag is read only once, at the end, to choose the final
            // message and Result.
            bool error = false;
            Utils.SolsaVelRecord SourceComp = ((ucMainTreeList.DragAndDropObject)ResultObj.ObjectData).SourceNode;
            Utils.SolsaVelRecord TargetComp = ((ucMainTreeList.DragAndDropObject)ResultObj.ObjectData).TargetNode;
            // parentSource and parentTarget are the parent physical names carried by the drag
            // object. An empty parentSource is treated below as a component sitting directly under
            // its server.
            string parentSource = ((ucMainTreeList.DragAndDropObject)ResultObj.ObjectData).ParentSourcePhysicalName;
            string parentTarget = ((ucMainTreeList.DragAndDropObject)ResultObj.ObjectData).ParentTargetPhysicalName;
            int Progress = 0;

            // With either end missing, only the message is set. This return happens before the try
            // block, so Progress and Result keep whatever values the caller gave them.
            if (SourceComp == null || TargetComp == null)
            {
                ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                error = true;
                return;
            }

            try
            {
                // Data describes the moved component as sent to the repository: its name, the
                // X1/Y1/X2/Y2 values copied from the source record, its type and, later, its
                // logical parent. LogicalParent starts as null and is assigned only in the
                // node-target branches.
                FENROBEXServerCommon.FENROBEXSiteComponentData Data = new FENROBEXServerCommon.FENROBEXSiteComponentData();
                Data.PhysicalName = SourceComp.PhysicalName;
                Data.LogicalParent = null;
                Data.X1 = SourceComp.X1;
                Data.Y1 = SourceComp.Y1;
                Data.X2 = SourceComp.X2;
                Data.Y2 = SourceComp.Y2;

                // Only node and site sources get an explicit ComponentType here. Any other source
                // keeps the value the new FENROBEXSiteComponentData starts with, and that value is
                // also copied into DragObject.sourceType.
                if (SourceComp is Utils.SolsaVelNodeRecord) Data.ComponentType = FENROBEXServerCommon.SolsaVel.SolsaVelType.Node;
                else if (SourceComp is Utils.SolsaVelSiteRecord) Data.ComponentType = FENROBEXServerCommon.SolsaVel.SolsaVelType.Site;

                // IsCancelled is cleared before any work starts, so it is true afterwards only if
                // one of the cancel paths below sets it.
                ResultObj.IsCancelled = false;
                ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_AttachingNode");

                #region TEST-THREAD-LOG
                Globals.Log.Report(LogType.FileOnly, "Attaching component " + SourceComp.PhysicalName + " to component " + TargetComp.PhysicalName + "...", "system");
                #endregion

                try
                {
                    // The source server always comes from RelatedServer. A target that is itself a
                    // server record is used directly as its own parent server.
                    Utils.SolsaVelServerRecord ParentSourceServer = SourceComp.RelatedServer;
                    Utils.SolsaVelServerRecord ParentTargetServer = null;
                    if (TargetComp is Utils.SolsaVelServerRecord) ParentTargetServer = TargetComp as Utils.SolsaVelServerRecord;
                    else ParentTargetServer = TargetComp.RelatedServer;

                    // DragObject bundles source and target server, parent, name and type together
                    // with Data. Only the cross-server MoveComponentToRemote* calls consume it.
                    Utils.DNDObject DragObject = new Utils.DNDObject();
                    DragObject.SourceServerPhysicalName = ParentSourceServer.PhysicalName;
                    DragObject.SourceParentPhysicalName = parentSource;
                    DragObject.SourcePhysicalName = SourceComp.PhysicalName;
                    DragObject.sourceType = Data.ComponentType;
                    DragObject.TargetServerPhysicalName = ParentTargetServer.PhysicalName;
                    DragObject.TargetParentPhysicalName = parentTarget;
                    DragObject.TargetPhysicalName = TargetComp.PhysicalName;
                    DragObject.ComponentData = Data;
                    if (TargetComp is Utils.SolsaVelNodeRecord) DragObject.targetType = FENROBEXServerCommon.SolsaVel.SolsaVelType.Node;
                    else if (TargetComp is Utils.SolsaVelSiteRecord) DragObject.targetType = FENROBEXServerCommon.SolsaVel.SolsaVelType.Site;
                    else if (TargetComp is Utils.SolsaVelServerRecord) DragObject.targetType = FENROBEXServerCommon.SolsaVel.SolsaVelType.Server;

                    // The code first branches on the target kind and then on whether both ends
                    // share a server. A target that is neither a node, a site nor a server matches
                    // no branch, so error stays false and the success message is reported.
                    if (TargetComp is Utils.SolsaVelNodeRecord)
                    {
                        if (ParentTargetServer.PhysicalName == ParentSourceServer.PhysicalName)
                        {
                            // When source and target have the same parent, the component stays in
                            // the same site and only its logical parent changes to the target
                            // node. After that, the server and the source parent are queued for
                            // refresh.
                            if (parentSource == parentTarget)
                            {
                                Data.LogicalParent = TargetComp.PhysicalName;

                                // The arguments are the target's server, the target node's name,
                                // the shared parent site and Data, which now carries the target as
                                // LogicalParent.
                                if (!Utils.FENROBEXRepository.Instance.ChangeComponentLogicalParent(
                                    TargetComp.RelatedServer.PhysicalName,
                                    TargetComp.PhysicalName,
                                    parentSource,
                                    Data
                                    ))
                                {
                                    ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                                    error = true;
                                }
                                else
                                {
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, ParentSourceServer.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Server);
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentSource, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                }
                            }
                            else
                            {
                                // With different parents, three repository steps run. Progress
                                // climbs by 33 after each one (33, 66, 99) before the final 100.
                                // In step one the component is attached at its own server level,
                                // taken out of parentSource. The && short-circuits, so this step
                                // is skipped entirely when parentSource is empty, which is when
                                // the component already sits under the server.
                                if (!string.IsNullOrEmpty(parentSource) && !Utils.FENROBEXRepository.Instance.AttachComponent(
                                    ParentSourceServer.PhysicalName,
                                    ParentSourceServer.PhysicalName,
                                    parentSource,
                                    Data
                                    ))
                                {
                                    ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                                    error = true;
                                }

                                Progress = 33;
                                ResultObj.Progress = Progress;

                                // Step two attaches the component into parentTarget. A failure
                                // here sets error, but step three still runs.
                                if (!Utils.FENROBEXRepository.Instance.AttachComponent(
                                    ParentSourceServer.PhysicalName,
                                    parentTarget,
                                    parentSource,
                                    Data
                                    ))
                                {
                                    ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                                    error = true;
                                }

                                Progress += 33;
                                ResultObj.Progress = Progress;

                                // Step three: LogicalParent is set only now, after both attaches,
                                // so the two AttachComponent calls above send Data with a null
                                // logical parent.
                                Data.LogicalParent = TargetComp.PhysicalName;

                                if (!Utils.FENROBEXRepository.Instance.ChangeComponentLogicalParent(
                                    ParentSourceServer.PhysicalName,
                                    TargetComp.PhysicalName,
                                    parentTarget,
                                    Data
                                    ))
                                {
                                    ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                                    error = true;
                                }

                                Progress += 33;
                                ResultObj.Progress = Progress;

                                if (TargetComp is Utils.SolsaVelSiteRecord)
                                {
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, TargetComp.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                }

                                // An empty parentSource is replaced by the server name and the
                                // server is queued for refresh; otherwise both parent sites are
                                // queued. parentTarget is queued again after this if/else in
                                // either case.
                                if (string.IsNullOrEmpty(parentSource))
                                {
                                    parentSource = ParentSourceServer.PhysicalName;
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentSource, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Server);
                                }
                                else
                                {
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentTarget, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentSource, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                }

                                Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentTarget, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                            }
                        }
                        else
                        {
                            // Cross-server move. Credentials for the source server and then the
                            // target server are read into the same User/Password variables. On a
                            // server with security enabled, an empty user or password ends the
                            // method at once, with no message, progress or result set.
                            string User, Password;
                            Utils.FENROBEXRepository.Instance.GetUserCredentialsForServer(ParentSourceServer.PhysicalName, out User, out Password);
                            if (ParentSourceServer.IsSecurityEnabled)
                            {
                                if (string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password))
                                {
                                    return;
                                }
                            }

                            Utils.FENROBEXRepository.Instance.GetUserCredentialsForServer(ParentTargetServer.PhysicalName, out User, out Password);
                            if (ParentTargetServer.IsSecurityEnabled)
                            {
                                if (string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password))
                                {
                                    return;
                                }
                            }

                            // The component data must contain a "ConnectionString" key. The
                            // Dictionary indexer throws KeyNotFoundException when it is missing,
                            // and the catch below turns that into a failed result. A connection
                            // string that contains "local" makes the user decide before the move
                            // goes ahead.
                            Dictionary<string, string> Data2 = ParentSourceServer.GetComponentData(SourceComp.PhysicalName);
                            if (Data2["ConnectionString"].Contains("local"))
                            {
                                MessageResult res = new MessageResult();
                                // res carries the user's choice back from ShowMessage. Yes opens
                                // the connection editor for the source component, Cancel aborts
                                // with IsCancelled set, and No goes straight on to the move.
                                ShowMessage(
                                    FENROBEXServerCommon.LanguagePack.Instance.Translate("General_Msg_OperationError5"), string.Empty, MessageBoxIcon.Question, MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button1, res);
                                if (res.Result == DialogResult.Yes)
                                {
                                    FENROBEX.Client.Winform.UIElements.Main.frmModifyCompConnectionToDB frmDb = new FENROBEX.Client.Winform.UIElements.Main.frmModifyCompConnectionToDB();
                                    frmDb.LoadLanguage();
                                    frmDb.Component = SourceComp;
                                    ShowForm(frmDb);
                                    // If the editor is closed with Canceled set, the user is asked
                                    // again. No aborts the operation, while Yes falls through to
                                    // the move with no new connection details entered.
                                    if (frmDb.Canceled == true)
                                    {
                                        ShowMessage(
                                            FENROBEXServerCommon.LanguagePack.Instance.Translate("General_Msg_Operation3"), string.Empty, MessageBoxIcon.Question, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2, res);
                                        if (res.Result == DialogResult.No)
                                        {
                                            ResultObj.Result = false;
                                            ResultObj.IsCancelled = true;

                                            #region TEST-THREAD-LOG
                                            Globals.Log.Report(LogType.DebugOnly, "Attach component operation was canceled by the user.", "system");
                                            #endregion

                                            return;
                                        }
                                    }
                                }
                                else if (res.Result == DialogResult.Cancel)
                                {
                                    ResultObj.Result = false;
                                    ResultObj.IsCancelled = true;

                                    #region TEST-THREAD-LOG
                                    Globals.Log.Report(LogType.DebugOnly, "Attach component operation was canceled by the user.", "system");
                                    #endregion

                                    return;
                                }
                            }

                            // The repository call's return value is stored directly into error, so
                            // the final block below reports failure whenever this call returns
                            // true.
                            error = Utils.FENROBEXRepository.Instance.MoveComponentToRemoteNode(ResultObj, DragObject);
                        }
                    }
                    else if (TargetComp is Utils.SolsaVelSiteRecord)
                    {
                        // Site target on the same server. If the site already lists the component
                        // in LocalComponents, only the logical parent is rewritten, with
                        // Data.LogicalParent still null at this point. Otherwise the component is
                        // attached to the site.
                        if (ParentSourceServer.PhysicalName == ParentTargetServer.PhysicalName)
                        {
                            if (((Utils.SolsaVelSiteRecord)TargetComp).LocalComponents.ContainsKey(Data.PhysicalName))
                            {
                                if (!Utils.FENROBEXRepository.Instance.ChangeComponentLogicalParent(
                                    ParentSourceServer.PhysicalName,
                                    TargetComp.PhysicalName,
                                    parentTarget,
                                    Data
                                    ))
                                {
                                    ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                                    error = true;
                                }
                                else
                                {
                                    // A moved site is queued for refresh itself, so its own
                                    // children reload along with the server and the source parent.
                                    if (SourceComp is Utils.SolsaVelSiteRecord)
                                    {
                                        Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, Data.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                    }

                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, ParentSourceServer.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Server);
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentSource, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                }
                            }
                            else
                            {
                                if (!Utils.FENROBEXRepository.Instance.AttachComponent(
                                    ParentSourceServer.PhysicalName,
                                    TargetComp.PhysicalName,
                                    parentSource,
                                    Data
                                    ))
                                {
                                    ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                                    error = true;
                                }
                                else
                                {
                                    if (SourceComp is Utils.SolsaVelSiteRecord)
                                    {
                                        Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, Data.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                    }

                                    // Choosing what to refresh after the attach depends on the
                                    // tree nodes for the target and the old parent. If the old
                                    // parent lies beneath the target node, the whole server is
                                    // queued; if it lies elsewhere, both sites are queued. If no
                                    // tree node matches parentSource, the target site and the
                                    // server are queued.
                                    TreeListNode TargetNode = FindNodeByPhysicalName(TargetComp.PhysicalName);
                                    TreeListNode TargetParentNode = FindNodeByPhysicalName(parentSource);

                                    if (TargetParentNode != null)
                                    {
                                        if (TargetParentNode.HasAsParent(TargetNode))
                                        {
                                            Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, ParentSourceServer.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Server);
                                        }
                                        else
                                        {
                                            Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, TargetComp.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                            Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentSource, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                        }
                                    }
                                    else
                                    {
                                        Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, TargetComp.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                        Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, ParentSourceServer.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Server);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The credential checks are the same as in the cross-server node case:
                            // a secured server without a stored user or password ends the method
                            // without setting a result.
                            string User, Password;
                            Utils.FENROBEXRepository.Instance.GetUserCredentialsForServer(ParentSourceServer.PhysicalName, out User, out Password);
                            if (ParentSourceServer.IsSecurityEnabled)
                            {
                                if (string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password))
                                {
                                    return;
                                }
                            }

                            Utils.FENROBEXRepository.Instance.GetUserCredentialsForServer(ParentTargetServer.PhysicalName, out User, out Password);
                            if (ParentTargetServer.IsSecurityEnabled)
                            {
                                if (string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password))
                                {
                                    return;
                                }
                            }

                            Dictionary<string, string> Data2 = ParentSourceServer.GetComponentData(SourceComp.PhysicalName);
                            if (Data2["ConnectionString"].Contains("local"))
                            {
                                MessageResult res = new MessageResult();
                                // The prompt flow is the same as in the node case (Yes edits the
                                // connection, Cancel aborts, No continues), but the first question
                                // uses a different message key.
                                ShowMessage(
                                    FENROBEXServerCommon.LanguagePack.Instance.Translate("General_Msg_Operation1"), string.Empty, MessageBoxIcon.Question, MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button1, res);
                                if (res.Result == DialogResult.Yes)
                                {
                                    FENROBEX.Client.Winform.UIElements.Main.frmModifyCompConnectionToDB frmDb = new FENROBEX.Client.Winform.UIElements.Main.frmModifyCompConnectionToDB();
                                    frmDb.LoadLanguage();
                                    frmDb.Component = SourceComp;
                                    ShowForm(frmDb);
                                    if (frmDb.Canceled == true)
                                    {
                                        ShowMessage(
                                            FENROBEXServerCommon.LanguagePack.Instance.Translate("General_Msg_Operation3"), string.Empty, MessageBoxIcon.Question, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2, res);
                                        if (res.Result == DialogResult.No)
                                        {
                                            ResultObj.Result = false;
                                            ResultObj.IsCancelled = true;

                                            #region TEST-THREAD-LOG
                                            Globals.Log.Report(LogType.DebugOnly, "Attach component operation was canceled by the user.", "system");
                                            #endregion

                                            return;
                                        }
                                    }
                                }
                                else if (res.Result == DialogResult.Cancel)
                                {
                                    ResultObj.Result = false;
                                    ResultObj.IsCancelled = true;

                                    #region TEST-THREAD-LOG
                                    Globals.Log.Report(LogType.DebugOnly, "Attach component operation was canceled by the user.", "system");
                                    #endregion

                                    return;
                                }
                            }

                            // If the remote site already lists the component locally, the user is
                            // only warned. The method returns with Progress at 100, leaving
                            // Message and Result untouched, and no move is attempted.
                            if (((Utils.SolsaVelSiteRecord)TargetComp).LocalComponents.ContainsKey(Data.PhysicalName))
                            {
                                MessageResult res = new MessageResult();
                                ShowMessage(
                                    FENROBEXServerCommon.LanguagePack.Instance.Translate("General_Msg_Operation2"), string.Empty, MessageBoxIcon.Warning, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1, res);
                                ResultObj.Progress = 100;
                                return;
                            }

                            // As with the node move, the repository call's return value becomes
                            // error.
                            error = Utils.FENROBEXRepository.Instance.MoveComponentToRemoteSite(ResultObj, DragObject);
                        }
                    }
                    else if (TargetComp is Utils.SolsaVelServerRecord)
                    {
                        // Inside this branch TargetComp is always a server record, so the
                        // left-hand clause cannot hold. The same-server path therefore runs
                        // exactly when the target server's name equals the source server's name.
                        if ((!(TargetComp is Utils.SolsaVelServerRecord) && TargetComp.PhysicalParent == TargetComp.RelatedServer.PhysicalName) || (ParentTargetServer != null && ParentTargetServer.PhysicalName == ParentSourceServer.PhysicalName))
                        {
                            // A node being moved to server level is first detached from its site.
                            // That site record comes from GetComponent(parentSource) and is cast
                            // to a site. An empty parentSource counts as a failure, but the
                            // AttachComponent call below still runs in either case.
                            if (SourceComp is Utils.SolsaVelNodeRecord)
                            {
                                if (string.IsNullOrEmpty(parentSource))
                                {
                                    ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                                    error = true;
                                }
                                else
                                {
                                    Utils.SolsaVelRecord CompSource = Utils.FENROBEXRepository.Instance.GetComponent(ParentSourceServer.PhysicalName, parentSource);
                                    ((Utils.SolsaVelSiteRecord)CompSource).DetachComponentFromSite(SourceComp.PhysicalName);
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentSource, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                    Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, TargetComp.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Server);
                                }
                            }

                            // This attaches the component at server level, passing parentSource as
                            // its previous parent. On success, the old parent site and the server
                            // are queued for refresh.
                            if (!Utils.FENROBEXRepository.Instance.AttachComponent(
                                    ParentSourceServer.PhysicalName,
                                    TargetComp.PhysicalName,
                                    parentSource,
                                    Data
                            ))
                            {
                                ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                                error = true;
                            }
                            else
                            {
                                Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, parentSource, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Site);
                                Utils.FENROBEXRepository.Instance.AddComponentToRepositoryRefreshQueue(ParentSourceServer.PhysicalName, TargetComp.PhysicalName, FENROBEXServerCommon.Network.SolsaVel.SolsaVelInfo.ComponentType.Server);
                            }
                        }
                        else
                        {
                            // Cross-server move to a server: the same credential checks and
                            // local-connection prompt as the other branches run first, then the
                            // work is handed to MoveComponentToRemoteServer.
                            string User, Password;
                            Utils.FENROBEXRepository.Instance.GetUserCredentialsForServer(ParentSourceServer.PhysicalName, out User, out Password);
                            if (ParentSourceServer.IsSecurityEnabled)
                            {
                                if (string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password))
                                {
                                    return;
                                }
                            }

                            Utils.FENROBEXRepository.Instance.GetUserCredentialsForServer(ParentTargetServer.PhysicalName, out User, out Password);
                            if (ParentTargetServer.IsSecurityEnabled)
                            {
                                if (string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Password))
                                {
                                    return;
                                }
                            }

                            Dictionary<string, string> Data2 = ParentSourceServer.GetComponentData(SourceComp.PhysicalName);
                            if (Data2["ConnectionString"].Contains("local"))
                            {
                                MessageResult res = new MessageResult();
                                ShowMessage(
                                    FENROBEXServerCommon.LanguagePack.Instance.Translate("General_Msg_OperationError5"), string.Empty, MessageBoxIcon.Question, MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button1, res);
                                if (res.Result == DialogResult.Yes)
                                {
                                    FENROBEX.Client.Winform.UIElements.Main.frmModifyCompConnectionToDB frmDb = new FENROBEX.Client.Winform.UIElements.Main.frmModifyCompConnectionToDB();
                                    frmDb.LoadLanguage();
                                    frmDb.Component = SourceComp;
                                    ShowForm(frmDb);
                                    if (frmDb.Canceled == true)
                                    {
                                        ShowMessage(
                                            FENROBEXServerCommon.LanguagePack.Instance.Translate("General_Msg_Operation3"), string.Empty, MessageBoxIcon.Question, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2, res);
                                        if (res.Result == DialogResult.No)
                                        {
                                            ResultObj.Result = false;
                                            ResultObj.IsCancelled = true;

                                            #region TEST-THREAD-LOG
                                            Globals.Log.Report(LogType.DebugOnly, "Attach component operation was canceled by the user.", "system");
                                            #endregion

                                            return;
                                        }
                                    }
                                }
                                else if (res.Result == DialogResult.Cancel)
                                {
                                    ResultObj.Result = false;
                                    ResultObj.IsCancelled = true;

                                    #region TEST-THREAD-LOG
                                    Globals.Log.Report(LogType.DebugOnly, "Attach component operation was canceled by the user.", "system");
                                    #endregion

                                    return;
                                }
                            }

                            error = Utils.FENROBEXRepository.Instance.MoveComponentToRemoteServer(ResultObj, DragObject);
                        }
                    }

                    // Every path that reaches this point ends with Progress at 100 and with Result
                    // and Message taken from error. The early returns above skip this block.
                    if (!error)
                    {
                        ResultObj.Progress = 100;
                        ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_NodeAttached");
                        ResultObj.Result = true;
                    }
                    else
                    {
                        ResultObj.Progress = 100;
                        ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_NodeAttachingFailed");
                        ResultObj.Result = false;
                    }
                }
                catch (Exception)
                {
                    ResultObj.Progress = 100;
                    ResultObj.Message = FENROBEXServerCommon.LanguagePack.Instance.Translate("Server_AddNode_CouldNotAttachNode");
                    ResultObj.Result = false;

                    #region TEST-THREAD-LOG
                    Globals.Log.Report(LogType.FileAndEvent, "Failed to attach component during drag-and-drop operation.", "system");
                    #endregion
                }
            }
            catch (ThreadAbortException)
            {
                ResultObj.Result = false;
                ResultObj.IsCancelled = true;

                #region TEST-THREAD-LOG
                Globals.Log.Report(LogType.DebugOnly, "Attach component operation was canceled by the user.", "system");
                #endregion
            }
        }

        #endregion

        #region TreeList-Level Events

        /// <summary>
        /// Chooses a state image per tree row. Only server records are ever given an image. A
        /// reachable server with no erroring components gets the Server image, and an unreachable
        /// one gets NoServer. A reachable server that has erroring components, and every non-server
        /// row, keeps the image the tree already had. IndexOfKey yields -1 if the key is absent
        /// from the image list.
        /// </summary>
        void treeList_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            Utils.SolsaVelRecord Comp = null;
            object Name = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(e.Node);
            // A null or non-string physical-name cell means there is no component to look up, so
            // the row's image is left as it is.
            if (!(Name is string)) return;

            try
            {
                // Column 1 of the row's root node holds the server tag that scopes the repository
                // lookup, paired with the row's physical name. A non-string value there throws
                // InvalidCastException, which is logged below.
                string QueryTag = (string)e.Node.RootNode.GetValue(1);
                if (Utils.FENROBEXRepository.Instance.TryGetComponent(QueryTag, (string)Name, out Comp))
                {
                    if (Comp is Utils.SolsaVelServerRecord)
                    {
                        if (((Utils.SolsaVelServerRecord)Comp).IsLastConnectionSuccessful)
                        {
                            if (!Utils.FENROBEXRepository.Instance.ServerHasComponentsWithErrors(Comp.PhysicalName))
                                e.NodeImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Server.ToString());
                        }
                        else
                            e.NodeImageIndex = _StateImageList.Images.IndexOfKey(StateImage.NoServer.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                #region TEST-LOG
                Globals.Log.Report(LogType.FileAndEvent, "Failed to get node state image.", ex, "system");
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every dragged node shows image index 0, whatever component kind it is.
        /// </summary>
        void treeList_CalcNodeDragImageIndex(object sender, CalcNodeDragImageIndexEventArgs e)
        {
            e.ImageIndex = 0;
        }

        /// <summary>
        /// Routes cell styling by column. Each column's Name must match a ColumnHeaders member
        /// name, because Enum.Parse throws ArgumentException otherwise and nothing here catches it.
        /// Columns other than the four listed keep their default appearance.
        /// </summary>
        void treeList_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
        {
            string ColumnName = e.Column.Name;
            ColumnHeaders CurrentColumn = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), ColumnName);

            switch (CurrentColumn)
            {
                case ColumnHeaders.FileFetcher_DeviceIP: UpdateIPAddressColumnStyle(e); break;
                case ColumnHeaders.FileFetcher_ServiceStatus: UpdateFTPFetcherColumnStyle(e); break;
                case ColumnHeaders.DataCoordinator_ServiceStatus: UpdateDataCoordinatorColumnStyle(e); break;
                case ColumnHeaders.DAL_DatabaseStatus: UpdateDatabaseColumnStyle(e); break;
            }
        }

        #endregion
        #region Cell Row Style Logic

        /// <summary>
        /// The four Update*ColumnStyle methods share one pattern. Each reads the row's physical
        /// name, takes the server tag from root column 1, asks its own column for the cell's status
        /// style, and applies that style through SetCellStyle. A null, non-string or empty name
        /// leaves the cell unchanged, and any exception is logged with the cell left unstyled.
        /// </summary>
        private void UpdateIPAddressColumnStyle(GetCustomNodeCellStyleEventArgs e)
        {
            object Module = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(e.Node);

            try
            {
                // The server tag is cast before the name checks, so a non-string root value throws
                // and is logged even on rows the checks would have skipped.
                string ServerTag = (string)e.Node.RootNode.GetValue(1);

                if (!(Module is string)) return;
                if (string.IsNullOrEmpty((string)Module)) return;

                object Result;
                string Description;
                double AbsoluteValue;
                CellStatusStyle Style = CellStatusStyle.Normal;
                // Only Style is used from this call: Result, AbsoluteValue and Description are
                // discarded. Style's initial Normal is always replaced, because it is an out
                // argument.
                _Columns[ColumnHeaders.FileFetcher_DeviceIP].GetStatusForCell(ServerTag, (string)Module, out Result, out AbsoluteValue, out Description, out Style, false, false);

                SetCellStyle(e, Style);
            }
            catch (Exception ex)
            {
                #region TEST-LOG
                Globals.Log.Report(LogType.FileAndEvent, "Error while trying to update IP Address column style.", ex, "system");
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is the same steps as the IP column, but the status comes from the
        /// FileFetcher_ServiceStatus column.
        /// </summary>
        private void UpdateFTPFetcherColumnStyle(GetCustomNodeCellStyleEventArgs e)
        {
            object Module = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(e.Node);

            try
            {
                string ServerTag = (string)e.Node.RootNode.GetValue(1);

                if (!(Module is string)) return;
                if (string.IsNullOrEmpty((string)Module)) return;

                object Result;
                string Description;
                double AbsoluteValue;
                CellStatusStyle Style = CellStatusStyle.Normal;
                _Columns[ColumnHeaders.FileFetcher_ServiceStatus].GetStatusForCell(ServerTag, (string)Module, out Result, out AbsoluteValue, out Description, out Style, false, false);

                SetCellStyle(e, Style);
            }
            catch (Exception ex)
            {
                #region TEST-LOG
                Globals.Log.Report(LogType.FileAndEvent, "Error while trying to update Downloading column style.", ex, "system");
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is the same steps as the IP column, but the status comes from the
        /// DataCoordinator_ServiceStatus column.
        /// </summary>
        private void UpdateDataCoordinatorColumnStyle(GetCustomNodeCellStyleEventArgs e)
        {
            object Module = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(e.Node);

            try
            {
                string ServerTag = (string)e.Node.RootNode.GetValue(1);

                if (!(Module is string)) return;

                if (string.IsNullOrEmpty((string)Module)) return;

                object Result;
                string Description;
                double AbsoluteValue;
                CellStatusStyle Style = CellStatusStyle.Normal;
                _Columns[ColumnHeaders.DataCoordinator_ServiceStatus].GetStatusForCell(ServerTag, (string)Module, out Result, out AbsoluteValue, out Description, out Style, false, false);

                SetCellStyle(e, Style);
            }
            catch (Exception ex)
            {
                #region TEST-LOG
                Globals.Log.Report(LogType.FileAndEvent, "Error while trying to update Data Coordinator column style.", ex, "system");
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is the same steps as the IP column, but the status comes from the
        /// DAL_DatabaseStatus column.
        /// </summary>
        private void UpdateDatabaseColumnStyle(GetCustomNodeCellStyleEventArgs e)
        {
            object Module = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(e.Node);

            try
            {
                string ServerTag = (string)e.Node.RootNode.GetValue(1);

                if (!(Module is string)) return;

                if (string.IsNullOrEmpty((string)Module)) return;

                object Result;
                string Description;
                double AbsoluteValue;
                CellStatusStyle Style = CellStatusStyle.Normal;
                _Columns[ColumnHeaders.DAL_DatabaseStatus].GetStatusForCell(ServerTag, (string)Module, out Result, out AbsoluteValue, out Description, out Style, false, false);

                SetCellStyle(e, Style);
            }
            catch (Exception ex)
            {
                #region TEST-LOG
                Globals.Log.Report(LogType.FileAndEvent, "Error while trying to update Database column style.", ex, "system");
                #endregion
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps a status style to the cell appearance. Normal, Disabled and Attention change only
        /// the text colour, and any unlisted value falls back to black text. Error is the only
        /// style that also sets the background and the font.
        /// </summary>
        private void SetCellStyle(GetCustomNodeCellStyleEventArgs e, CellStatusStyle Style)
        {
            switch (Style)
            {
                case CellStatusStyle.Normal: e.Appearance.ForeColor = Color.Black; break;
                case CellStatusStyle.Disabled: e.Appearance.ForeColor = Color.Gray; break;
                case CellStatusStyle.Error:
                    e.Appearance.ForeColor = Color.Yellow;
                    // BackColor2 is set to the same dark red as BackColor, so a gradient fill, if
                    // one is applied, still draws as one solid colour.
                    e.Appearance.BackColor = Color.DarkRed;
                    e.Appearance.BackColor2 = Color.DarkRed;
                    // The new Font is built from the cell's current font, so it keeps the family
                    // and size and only adds bold.
                    e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
                    break;
                case CellStatusStyle.Attention: e.Appearance.ForeColor = Color.DarkOrange; break;
                default: e.Appearance.ForeColor = Color.Black; break;
            }
        }

        #endregion
    }
}
