/*
 * Handles a drop on the main tree list by attaching the dragged site or node component to the
 * server, site or node row it lands on. Both rows are resolved to repository records, looked up
 * under the physical name of their root server. The handler then checks, in order: the record
 * lookups, whether the source already has a physical parent, the row types, authorization on the
 * source and target servers, and the target's kind, site context and identity. Most rejections set
 * the drop effect to None. After the user confirms, both records and their parent site names are
 * packed into a DragAndDropObject and run through OperationWithProgress, and the tree is refreshed
 * when the operation ends.
 */
using System;
using System.Text;
using System.Security.Authentication;
using System.ServiceProcess;
using System.Security;
using System.Security.Principal;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.Utils;

using FENROBEX.Server.Common.Node;
using DevExpress.XtraBars;
using System.Drawing;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Server;
using FENROBEX.Client.Winform.Utils;
using static FENROBEX.Client.Winform.Utils.TreeObject;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public partial class ucMainTreeList : UserControl
    {
        #region Controls Events

        private void treeList_DragDrop(object sender, DragEventArgs e)
        {
            // The dragged row is taken from the first data format on offer and cast to
            // TreeListNode.
            string[] formats = e.Data.GetFormats();
            TreeListNode dragNode = ((TreeListNode)e.Data.GetData(formats[0]));


            TreeListNode siteParent = FindFirstParentSiteForNode(dragNode);            
            
            string currNodePhysicalName = (string)dragNode.GetValue(TreeListColumnMap.PhysicalName);
            string parentSourcePhysicalName = String.Empty;

            // Repository component lookups are keyed by the root server's physical name, so the
            // row's root decides which server's records are searched.
            string rootPhysicalName = (string)dragNode.RootNode.GetValue(TreeListColumnMap.PhysicalName);
            SolsaVelServerRecord rootServer = FENROBEXRepository.Instance.GetServer(rootPhysicalName);

            // The source parent is the nearest site ancestor if there is one, else the direct
            // parent row, else empty for a top-level row.
            if (siteParent != null)
            {
                parentSourcePhysicalName = (string)siteParent.GetValue(TreeListColumnMap.PhysicalName);
            }
            else if (dragNode.ParentNode != null)
            {
                parentSourcePhysicalName = (string)dragNode.ParentNode.GetValue(TreeListColumnMap.PhysicalName);
            }

            SolsaVelRecord sourceRecord = null;
            bool isTargetAcceptable = false;

            // Only site and node rows set the acceptance flag; remote components and any other tag
            // leave it false.
            if (FENROBEXRepository.Instance.TryGetComponent(rootPhysicalName, currNodePhysicalName, out sourceRecord))
            {
                if ((TreeNodeType)dragNode.Tag == TreeNodeType.FENROBEXSite ||
                    (TreeNodeType)dragNode.Tag == TreeNodeType.FENROBEXNode)
                {
                    isTargetAcceptable = true;
                }
                else if ((TreeNodeType)dragNode.Tag == TreeNodeType.FENROBEXRemoteComponent)
                {
                    isTargetAcceptable = false;
                }
            }


            // Rejects a failed lookup, a component that already has a physical parent, and every
            // row type other than site or node.
            if (sourceRecord == null ||
                String.IsNullOrEmpty(sourceRecord.PhysicalParent) == false ||
                isTargetAcceptable != true)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Get authentication code
            if (rootServer.IsSecurityEnabled == true)
            {
                // Authorization is asked of the dragged component's own server for the
                // AttachComponent operation.
                AuthenticationCode code = rootServer.AuthorizeAction(rootPhysicalName, currNodePhysicalName, ServerOperation.AttachComponent);

                if (code != AuthenticationCode.Successful)
                {
                    // Only these three codes show a message; any other unsuccessful code still
                    // rejects the drop, but silently.
                    switch (code)
                    {
                        case AuthenticationCode.LoginError: MessageBox.Show(this, LanguagePack.Instance.Translate("Server_LoginErrorMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);                            
                            break;
                        case AuthenticationCode.InsufficientAccessRights: MessageBox.Show(this, LanguagePack.Instance.Translate("Server_InsufficientAccessRightsMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            break;
                        case AuthenticationCode.ServerError: MessageBox.Show(this, LanguagePack.Instance.Translate("Server_NetworkErrorMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }

                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

            // Drag coordinates are in screen space and must be converted to client space before
            // hit-testing.
            System.Drawing.Point localPoint = treeList.PointToClient(new Point(e.X, e.Y));
            TreeListNode hitNode = treeList.CalcHitInfo(localPoint).Node;

            // A drop on empty space returns without setting the effect.
            if (hitNode == null)
            {                
                return;
            }

            string hitNodePhysicalName = (string)hitNode.GetValue(TreeListColumnMap.PhysicalName);
            string rootHitNodePhysicalName = (string)hitNode.RootNode.GetValue(TreeListColumnMap.PhysicalName);


            string parentHitNodePhysicalName = String.Empty;
            
            SolsaVelRecord hitNodeRecord = null;

            if (FENROBEXRepository.Instance.TryGetComponent(rootHitNodePhysicalName, hitNodePhysicalName, out hitNodeRecord) == false)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            
            string rootServerPhysicalName = String.Empty;

            // A server record is its own root; any other record is checked against its
            // RelatedServer, which may differ from the source server, so a cross-server drop needs
            // permission on both.
            if (hitNodeRecord is SolsaVelServerRecord)
            {
                rootServerPhysicalName = hitNodeRecord.PhysicalName;
            }
            else
            {
                rootServerPhysicalName = hitNodeRecord.RelatedServer.PhysicalName;

            }
            SolsaVelServerRecord rootHitNodeServer = FENROBEXRepository.Instance.GetServer(rootServerPhysicalName);

            // Get Authentication Code
            if (rootHitNodeServer.IsSecurityEnabled == true)
            {
                AuthenticationCode code = rootHitNodeServer.AuthorizeAction(rootServerPhysicalName, hitNodePhysicalName, ServerOperation.AttachComponent);

                if (code != AuthenticationCode.Successful)
                {
                    switch (code)
                    {
                        case AuthenticationCode.LoginError: MessageBox.Show(this, LanguagePack.Instance.Translate("Server_LoginErrorMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        case AuthenticationCode.InsufficientAccessRights: MessageBox.Show(this, LanguagePack.Instance.Translate("Server_InsufficientAccessRightsMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            break;
                        case AuthenticationCode.ServerError: MessageBox.Show(this, LanguagePack.Instance.Translate("Server_NetworkErrorMsg"), String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }

                    e.Effect = DragDropEffects.None;
                    return;
                }
            }

            // A remote component row is no valid target, whatever record its name resolves to.
            if (hitNode.Tag is TreeNodeType && (TreeNodeType)hitNode.Tag == TreeNodeType.FENROBEXRemoteComponent)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // A node target needs an enclosing site with a non-empty physical name, or the drop is
            // rejected.
            if (hitNodeRecord is SolsaVelNodeRecord)
            {
                TreeListNode parentHitNode = FindFirstParentSiteForNode(hitNode);

                if (parentHitNode != null)
                {
                    parentHitNodePhysicalName = (string)parentHitNode.GetValue(TreeListColumnMap.PhysicalName);
                }

                if (parentHitNode == null || String.IsNullOrEmpty(parentHitNodePhysicalName))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }
            else if (hitNodeRecord is SolsaVelSiteRecord)
            {
                // For a site target the enclosing site is optional; the parent target name stays
                // empty when there is none.
                TreeListNode parentHitNode = FindFirstParentSiteForNode(hitNode);

                if (parentHitNode != null)
                {
                    parentHitNodePhysicalName = (string)parentHitNode.GetValue(TreeListColumnMap.PhysicalName);
                }
            }
            else if (hitNodeRecord is SolsaVelServerRecord)
            {
                // Blocks a drop back onto the server the source already sits under; e.g. a node
                // with no site ancestor directly under server S1 has parent name S1, so dropping
                // it on S1 is rejected.
                if(hitNodePhysicalName == parentSourcePhysicalName)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
            }
            else
            {
                // Records that are neither node, site nor server are never valid targets.
                e.Effect = DragDropEffects.None;
                return;
            }


             // A site may not be placed inside a node.
             if (sourceRecord is SolsaVelSiteRecord && hitNodeRecord is SolsaVelNodeRecord)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Dropping a component onto itself is rejected by comparing physical names.
            if (sourceRecord.PhysicalName == hitNodeRecord.PhysicalName)
            {
                e.Effect = DragDropEffects.None;
                return;
            }


            // Runs before the confirmation prompt, so it happens even when the user then answers
            // No.
            SaveTreeListVisibleComponents();

            // Column 0 holds the display text used in the confirmation message.
            string genericName = (string)dragNode.GetValue(0);
            string hitNodeName = String.Empty;

            if (hitNodeRecord is SolsaVelServerRecord)
            {
                // A server target is shown as its virtual name followed by its server URL in
                // square brackets.
                hitNodeName = rootHitNodeServer.VirtualName + " [" + rootHitNodeServer.ServerURL.ToString() + "]";
            }
            else
            {
                hitNodeName = (string)hitNode.GetValue(0);
            }

            StringBuilder msg = new StringBuilder();
            // The first translated part takes the dragged name as {0} and the target name as {1}.
            msg.AppendFormat(LanguagePack.Instance.Translate("TreeList_DragNDrop_ConfirmationMsg_Part1"), genericName, hitNodeName);
            msg.AppendLine();
            msg.AppendLine(LanguagePack.Instance.Translate("TreeList_DragNDrop_ConfirmationMsg_Part2"));

            // The second button, No, is the default, so pressing Enter declines the attach.
            DialogResult result = MessageBox.Show(this, msg.ToString(), String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);


            if (result == DialogResult.Yes)
            {
                DragAndDropObject data = new DragAndDropObject();

                data.SourceNode = sourceRecord;
                data.TargetNode = hitNodeRecord;
                data.ParentSourcePhysicalName = parentSourcePhysicalName;
                // This stays empty for a server target and for a site target without an enclosing
                // site.
                data.ParentTargetPhysicalName = parentHitNodePhysicalName;

                OperationWithProgress.DoOperationDelegate thread = new OperationWithProgress.DoOperationDelegate(AttachComponents__thread);
                OperationWithProgress progressTimer = new OperationWithProgress("AttachComponentThread", LanguagePack.Instance.Translate("Server_AddNode_AttachingNode"), thread);
                // The finished handler is subscribed before DoOperation starts, so the tree
                // refresh is in place when the attach completes.
                progressTimer.eOperationFinished += new OperationWithProgress.NotifyOperationFinishedHandler(operation_eOperationFinished);
                progressTimer.DoOperation(data);
            }
        }

        private void operation_eOperationFinished(object result, bool isCancelled, Exception error)
        {
            // Refreshes the tree whether the operation succeeded, was cancelled or failed; the
            // result and error are not inspected.
            NotifyTreeChanged();
        }

        #endregion
    }
}
