/*
 * Drives the interactive side of the main tree list: tooltips, mouse and keyboard input, checkbox
 * changes, custom drawing of status cells and checkboxes, and moving dialogs and node clearing
 * onto the UI thread. Most handlers find the node under the cursor or in focus and read its kind
 * from the node Tag (a TreeNodeType). They look up the backing record in
 * FENROBEXRepository.Instance using the store name held on the root node and the component name
 * from the ComponentPhysicalName column, then pass the result out through the Notify methods.
 * Checkbox handling in single-column mode keeps _SelectedNodes, _CheckedNodes and the tree
 * selection in step under _RefreshSync, and uses _IsRefreshInProgress to ignore check events
 * raised during a refresh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Utils;
using System.Text;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraTreeList.Nodes.Operations;
using System.Threading;
using System.Drawing;
using System.Data;
using FENROBEX.Client.Winform.Utils;
using static FENROBEX.Client.Winform.Utils.TreeObject;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    /// <summary>
    /// Represents a host for GUI of the FENROBEX.Client.WinForm.UI.
    /// </summary>
    /// <remarks>
    /// Use this class to visualize the components of the FENROBEX configuration, their Jobs, and their Templates.
    /// </remarks>
    public partial class ucMainTreeList : UserControl
    {
        #region Auxiliaries
        /// <summary>
        /// Picks the state icon from the node kind and the style. Icons are looked up by key, which
        /// is the name of a StateImage member, so the image list keys must match those names
        /// exactly. ImageList.IndexOfKey returns -1 for a missing key. Default leaves the current
        /// StateImageIndex unchanged, and Normal and Disabled share the plain icon. Job and
        /// Template nodes are not touched. The Tag must hold a boxed TreeNodeType, because unboxing
        /// a null Tag throws.
        /// </summary>
        private void SetNodeStateIcon(TreeListNode node, CellStatusStyle style)
        {
            // node is a FENROBEXNode
            if ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXNode)
            {
                // dictate the color
                switch (style)
                {
                    // Default keeps whatever icon the node already shows.
                    case CellStatusStyle.Default:
                        break;
                    case CellStatusStyle.Attention:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.NodeWarning.ToString());
                        break;
                    case CellStatusStyle.Error:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.NodeError.ToString());
                        break;
                    // Normal and Disabled fall through to the same plain node icon.
                    case CellStatusStyle.Normal:
                    case CellStatusStyle.Disabled:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Node.ToString());
                        break;
                }
            }

            // node is a FENROBEXSite
            else if ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXSite)
            {
                switch (style)
                {
                    case CellStatusStyle.Default:
                        break;
                    case CellStatusStyle.Attention:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.SiteWarning.ToString());
                        break;
                    case CellStatusStyle.Error:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.SiteError.ToString());
                        break;
                    case CellStatusStyle.Normal:
                    case CellStatusStyle.Disabled:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Site.ToString());
                        break;
                }
            }

            // node is a FENROBEXServer
            else if ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXServer)
            {
                switch (style)
                {
                    case CellStatusStyle.Default:
                        break;
                    case CellStatusStyle.Attention:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.ServerWarning.ToString());
                        break;
                    case CellStatusStyle.Error:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.ServerError.ToString());
                        break;
                    case CellStatusStyle.Normal:
                    case CellStatusStyle.Disabled:
                        node.StateImageIndex = _StateImageList.Images.IndexOfKey(StateImage.Server.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Walks from the direct parent up to the root and collects only the ancestors tagged as
        /// sites, nearest first; ancestors of other kinds are skipped. Example: a job under site B,
        /// which sits under site A under a root node, gives [B, A]. A root node gives an empty
        /// list.
        /// </summary>
        private List<TreeListNode> GetParentNodes(TreeListNode child)
        {
            List<TreeListNode> result = new List<TreeListNode>();

            for (TreeListNode parent = child.ParentNode; parent != null; parent = parent.ParentNode)
            {
                if ((TreeNodeType)parent.Tag == TreeNodeType.FENROBEXSite)
                {
                    result.Add(parent);
                }
            }

            return result;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Builds the tooltip for the cell under the mouse and passes the same text to subscribers.
        /// Component nodes read their tooltip text from the repository record. Job nodes find their
        /// parent site record and then the job by name. Any exception inside the try block is
        /// swallowed, and the only effect is that no tooltip appears.
        /// </summary>
        private void toolTipController1_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.ControlMousePosition);
            TreeListNode node = hitInfo.Node;
            object columnName = string.Empty;
            String text = string.Empty;
            String cellText = string.Empty;

            // out of the bound
            if (hitInfo.Column == null)
            {
                return;
            }

            // Column Name must equal a ColumnHeaders member name. This parse runs before the try
            // block, so a column with any other name throws out of the handler.
            ColumnHeaders columnHeader = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), hitInfo.Column.Name);
            // The mouse is over a column but not over a row, for example the header. Subscribers
            // get a cleared tooltip with a null node.
            if (node == null)
            {
                NotifyColumnToolTipChanged(null, columnHeader, string.Empty);
                return;
            }

            // Nodes with a negative Id get no tooltip.
            if (node.Id < 0)
            {
                return;
            }

            try
            {
                // Without a data record behind the root node there is nothing to describe, so no
                // tooltip is shown.
                object dataRecord = treeList.GetDataRecordByNode(node.RootNode);
                if (dataRecord == null)
                    return;

                // The store name is taken from the root node's ComponentPhysicalName value. The
                // other handlers read it from column index 1 of the root node instead.
                String storeName = (String)node.RootNode.GetValue(ColumnHeaders.ComponentPhysicalName.ToString());

                if ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXNode || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXSite || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXServer)
                {
                    // The component name must be a non-empty string that the repository knows
                    // under this store. If it is not, no tooltip is shown.
                    columnName = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(node);

                    if (!(columnName is String))
                        return;
                    if (String.IsNullOrEmpty((String)columnName))
                        return;

                    SolsaVelRecord _SolsaVelTree = null;
                    if (!FENROBEXRepository.Instance.TryGetComponent(storeName, (String)columnName, out _SolsaVelTree))
                        return;


                    // cellText is filled by the call but is not used any further here.
                    text = GetToolTipTextForCell(storeName, (String)columnName, columnHeader, out cellText);
                }
                else if ((TreeNodeType)node.Tag == TreeNodeType.Job)
                {
                    // For a job, the parent's name is split on ':' and its first part names the
                    // site. For example, "SiteA:extra" looks up "SiteA".
                    TreeListNode parentNode = node.ParentNode;
                    object name = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(parentNode);

                    if (name == null)
                        return;

                    SolsaVelRecord _SolsaVelTree = null;
                    String[] names = ((String)name).Split(':');
                    if (!FENROBEXRepository.Instance.TryGetComponent(storeName, names[0], out _SolsaVelTree))
                        return;

                    // If the parent record is not a site record, this cast throws. The catch below
                    // swallows it and no tooltip appears.
                    var siteTree = (SolsaVelSiteRecord)_SolsaVelTree;
                    String jobName = (String)_Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(node);
                    // A job missing from the site's Jobs leaves text empty, so the check below
                    // ends the handler.
                    if (siteTree.Jobs.ContainsKey(jobName))
                    {
                        JobRecord jobTree = siteTree.Jobs[jobName];
                        text = GetJobToolTipTextForCell(storeName, jobTree, columnHeader, out cellText);
                    }
                }
                SuperToolTip sTooltip = new SuperToolTip();
                // Template nodes and lookups that came back empty all end here without a tooltip.
                if (String.IsNullOrEmpty(text))
                    return;

                StringBuilder sb = new StringBuilder();
                // '$' separates lines in the tooltip text. For example, "Status: OK$Jobs: 3"
                // becomes two lines, each ending with a newline from AppendLine.
                String[] chunkedString = text.Split('$');
                for (int i = 0; i < chunkedString.Length; i++)
                {
                    sb.AppendLine(chunkedString[i]);
                }

                // The node is passed as the tooltip's object, and the assembled text becomes the
                // tooltip body.
                e.Info = new ToolTipControlInfo(node, null);
                e.Info.Text = sb.ToString();

                NotifyColumnToolTipChanged(node, columnHeader, sb.ToString());
            }
            catch { }
        }
        /// <summary>
        /// Tooltips appear only when the control under the mouse is a TreeList that has focus.
        /// treeList_MouseUp refocuses the tree so this check passes after a click.
        /// </summary>
        private void toolTipController1_BeforeShow(object sender, ToolTipControllerShowEventArgs e)
        {
            // Show tooltips for only a tree list control
            e.Show = e.SelectedControl is DevExpress.XtraTreeList.TreeList && (e.SelectedControl as DevExpress.XtraTreeList.TreeList).Focused;
        }

        private void cmdRefresh_Click(object sender, EventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// Passes the column context-menu operation on to subscribers together with the components
        /// currently selected.
        /// </summary>
        private void column_eContextMenuItemActivated(object Sender, ColumnOperations Op)
        {
            List<Object> nodes = GetSelectedComponents();
            NotifyContextMenuItemActivated(Sender, Op, nodes);
        }

        /// <summary>
        /// A double-click on a cell passes an entity to subscribers for the clicked column.
        /// Component nodes send their repository record. Job and Template nodes send the tree node
        /// itself. Other kinds send null. Exceptions are swallowed.
        /// </summary>
        private void treeList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeListHitInfo hitInfo = treeList.CalcHitInfo(e.Location);
            TreeListNode node = hitInfo.Node;

            // check if there is a node under the cursor
            if (node == null)
            {
                return;
            }

            // ignore multiple selected components
            List<object> components = GetSelectedComponents();
            // With more than one component selected, the double-click is ignored.
            if (components.Count > 1)
                return;

            try
            {
                // The store name comes from column index 1 of the root node.
                String storeName = (String)node.RootNode.GetValue(1);
                Object entityToSend = null;

                if ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXNode || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXSite || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXServer)
                {
                    SolsaVelRecord _SolsaVelTree = null;
                    object node_component_name = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(node);
                    // If the repository has no record for this store and name, nothing is sent.
                    if (!FENROBEXRepository.Instance.TryGetComponent(storeName, (String)node_component_name, out _SolsaVelTree))
                        return;
                    entityToSend = _SolsaVelTree;
                }
                else if ((TreeNodeType)node.Tag == TreeNodeType.Job || (TreeNodeType)node.Tag == TreeNodeType.Template)
                    entityToSend = node;

                // The column is null when the click lands outside every column. Only the entity is
                // resolved then, and nothing is sent.
                if (hitInfo.Column != null)
                {
                    ColumnHeaders columnHdr = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), hitInfo.Column.Name);

                    // Only these five columns trigger a notification; double-clicks on other
                    // columns do nothing.
                    switch (columnHdr)
                    {
                        case ColumnHeaders.Components:
                            NotifyColumnSelectionChanged(ColumnHeaders.Components, entityToSend);
                            break;
                        case ColumnHeaders.FileFetcher_DeviceIP:
                            NotifyColumnSelectionChanged(ColumnHeaders.FileFetcher_DeviceIP, entityToSend);
                            var results = _Columns[columnHdr].GetColumnData(node);
                            if (results == null)
                                return;

                            break;
                        case ColumnHeaders.FileFetcher_ServiceStatus:
                            NotifyColumnSelectionChanged(ColumnHeaders.FileFetcher_ServiceStatus, entityToSend);
                            break;
                        case ColumnHeaders.DataCoordinator_ServiceStatus:
                            NotifyColumnSelectionChanged(ColumnHeaders.DataCoordinator_ServiceStatus, entityToSend);
                            break;
                        case ColumnHeaders.DAL_DatabaseStatus:
                            NotifyColumnSelectionChanged(ColumnHeaders.DAL_DatabaseStatus, entityToSend);
                            break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the tooltip text held by subscribers once the mouse leaves the tree.
        /// </summary>
        private void treeList_MouseLeave(object sender, EventArgs e)
        {
            NotifyColumnToolTipChanged(null, ColumnHeaders.Components, string.Empty);
        }

        /// <summary>
        /// A click on a column header steps the sort order through None, Ascending, Descending and
        /// back to None. The next order is chosen from the current _TreeListSort and passed to
        /// TreeSort with the clicked column. Parse errors on the column name are swallowed.
        /// </summary>
        private void treeList_MouseDown(object sender, MouseEventArgs e)
        {
            TreeListHitInfo hit = treeList.CalcHitInfo(e.Location);


            if (hit == null)
                return;

            try
            {
                if (hit.HitInfoType == HitInfoType.Column)
                {
                    ColumnHeaders columnHeader = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), hit.Column.Name);

                    if (_TreeListSort == SortOrder.None)
                    {
                        TreeSort(columnHeader, SortOrder.Ascending);
                    }
                    else if (_TreeListSort == SortOrder.Ascending)
                    {
                        TreeSort(columnHeader, SortOrder.Descending);
                    }
                    else if (_TreeListSort == SortOrder.Descending)
                    {
                        TreeSort(columnHeader, SortOrder.None);
                    }

                    return;
                }
            }
            catch { }
        }

        /// <summary>
        /// After a mouse release the current selection is gathered and passed first to
        /// OnWinTreeMouseUpDown, then to selection subscribers. Focus then returns to the tree so
        /// that tooltips keep passing the focus check in toolTipController1_BeforeShow.
        /// </summary>
        private void treeList_MouseUp(object sender, MouseEventArgs e)
        {
            List<object> nodes = GetSelectedComponents();

            OnWinTreeMouseUpDown(true, nodes, e);

            NotifyComponentSelectionChanged(nodes);

            treeList.Focus();
        }

        private void treeList_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keyboard path for the double-click behaviour. Enter on the focused cell sends the same
        /// entity and column notifications. Unlike the double-click, there is no multi-selection
        /// check and no try block.
        /// </summary>
        private void treeList_KeyDown(object sender, KeyEventArgs e)
        {
            // The Apps (context-menu) key is left to other handling and does nothing here.
            if (e.KeyValue == Convert.ToInt32(Keys.Apps))
            {
                return;
            }

            if (e.KeyValue == Convert.ToInt32(Keys.Enter))
            {
                // The focused column's Name must match a ColumnHeaders member name or the parse
                // throws.
                ColumnHeaders columnHeader = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), treeList.FocusedColumn.Name);
                TreeListNode node = treeList.FocusedNode;
                if (node == null)
                    return;

                String storeName = (String)node.RootNode.GetValue(1);
                object entityToSend = null;

                if ((TreeNodeType)node.Tag == TreeNodeType.FENROBEXNode || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXSite || (TreeNodeType)node.Tag == TreeNodeType.FENROBEXServer)
                {
                    SolsaVelRecord _SolsaVelTree = null;
                    object node_component_name = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(node);
                    if (!FENROBEXRepository.Instance.TryGetComponent(storeName, (String)node_component_name, out _SolsaVelTree))
                        return;
                    entityToSend = _SolsaVelTree;
                }
                else if ((TreeNodeType)node.Tag == TreeNodeType.Job || (TreeNodeType)node.Tag == TreeNodeType.Template)
                    entityToSend = node;

                // These are the same five columns as in the double-click handler. Other focused
                // columns send nothing.
                switch (columnHeader)
                {
                    case ColumnHeaders.Components:
                        NotifyColumnSelectionChanged(ColumnHeaders.Components, entityToSend);
                        break;
                    case ColumnHeaders.FileFetcher_DeviceIP:
                        NotifyColumnSelectionChanged(ColumnHeaders.FileFetcher_DeviceIP, entityToSend);
                        var results = _Columns[columnHeader].GetColumnData(node);
                        if (results == null)
                            return;

                        break;
                    case ColumnHeaders.FileFetcher_ServiceStatus:
                        NotifyColumnSelectionChanged(ColumnHeaders.FileFetcher_ServiceStatus, entityToSend);
                        break;
                    case ColumnHeaders.DataCoordinator_ServiceStatus:
                        NotifyColumnSelectionChanged(ColumnHeaders.DataCoordinator_ServiceStatus, entityToSend);
                        break;
                    case ColumnHeaders.DAL_DatabaseStatus:
                        NotifyColumnSelectionChanged(ColumnHeaders.DAL_DatabaseStatus, entityToSend);
                        break;
                }
            }
        }

        /// <summary>
        /// Tracks checkbox changes, but only in single-column mode and only for nodes that carry a
        /// Tag. Column index 1 holds the store name and index 0 the display name. The store name is
        /// the key for _SelectedNodes and _CheckedNodes.
        /// </summary>
        private void treeList_AfterCheckNode(object sender, NodeEventArgs e)
        {
            if (e.Node.Tag == null || !_IsSingleColumnTree)
                return;

            // return if a check event is triggered by RefreshData()
            if (_IsRefreshInProgress) { return; }

            String storeName = (String)e.Node.GetValue(1);
            String name = (String)e.Node.GetValue(0);

            lock (_RefreshSync)
            {
                // Setting the flag before changing treeList.Selection stops the check events that
                // the change may raise from coming back into this handler.
                _IsRefreshInProgress = true;
                try
                {
                    if (e.Node.Checked) // add the component pending for process
                    {
                        // The ContainsKey guard stops a store that is already recorded from being
                        // added to _SelectedNodes or the selection a second time.
                        if (!_SelectedNodes.ContainsKey(storeName))
                        {
                            _SelectedNodes.Add(storeName, name);
                            treeList.Selection.Add(e.Node);
                        }
                        _CheckedNodes.Add(storeName);
                        NotifyNoCheckboxesChecked(false);
                    }
                    else // e.Node.Checked - false; delete the component not pending for process anymore
                    {
                        _SelectedNodes.Remove(storeName);
                        treeList.Selection.Remove(e.Node);
                        _CheckedNodes.Remove(storeName);
                        // Subscribers are told that no boxes are checked only when the last
                        // checked store is removed.
                        if (_CheckedNodes.Count == 0)
                        {
                            NotifyNoCheckboxesChecked(true);
                        }
                    }
                    // Subscribers hear about every change that gets this far, whether it was a
                    // check or an uncheck.
                    NotifyCheckedBoxCheckedChanged(storeName, name);
                }
                catch { }
            }
            // The flag is cleared after the lock is released, so the next check event is handled
            // normally.
            _IsRefreshInProgress = false;
        }

        /// <summary>
        /// In single-column mode, when the root component is not a server record, site rows get
        /// tree lines and an empty image in place of a checkbox. Setting e.Handled stops DevExpress
        /// from drawing the default checkbox. The one-argument TryGetComponent looks the record up
        /// by store name alone. A failed lookup leaves resultNode null, and the row keeps its
        /// normal checkbox.
        /// </summary>
        private void treeList_CustomDrawNodeCheckBox(object sender, CustomDrawNodeCheckBoxEventArgs e)
        {
            if (this._IsSingleColumnTree && this._RootComponent != null && !(this._RootComponent is SolsaVelServerRecord))
            {
                String storeName = e.Node.GetValue(1).ToString();
                SolsaVelRecord resultNode = null;
                FENROBEXRepository.Instance.TryGetComponent(storeName, out resultNode);

                if (resultNode is SolsaVelSiteRecord)
                {
                    IndentInfo info = treeList.ViewInfo.RowsInfo[e.Node].IndentInfo;

                    // The vertical line sits at the middle of one indent level and runs from the
                    // row's vertical middle to its bottom edge. Example: Left 20, Top 40, Height
                    // 18, LevelWidth 18 gives x 29, y 49 and a length of 10.
                    int x = e.Bounds.Left + info.LevelWidth / 2;
                    int y = e.Bounds.Top + e.Bounds.Height / 2;
                    int y2 = e.Bounds.Height / 2 + 1;

                    Rectangle horzLine = new Rectangle(e.Bounds.Left, y, e.Bounds.Width, 1);
                    Rectangle vertLine;
                    // A site with no local components gets a zero-width vertical line, so nothing
                    // shows below it even when it is expanded.
                    if (((SolsaVelSiteRecord)resultNode).LocalComponents.Count == 0)
                        vertLine = new Rectangle(x, y, 0, y2);
                    else
                        vertLine = new Rectangle(x, y, 1, y2);

                    e.Graphics.FillRectangle(treeList.ViewInfo.RC.TreeLineBrush, horzLine);
                    // The line down to the children is drawn only while the site is expanded.
                    if (e.Node.Expanded)
                    {
                        e.Graphics.FillRectangle(treeList.ViewInfo.RC.TreeLineBrush, vertLine);
                    }

                    // A 16x16 area, inset 3 pixels from the left, is filled with the Empty state
                    // image.
                    Rectangle imgBounds = new Rectangle(new Point(e.Bounds.X + 3, e.Bounds.Y), new Size(16, 16));
                    e.Graphics.DrawImage(_StateImageList.Images[_StateImageList.Images.IndexOfKey(StateImage.Empty.ToString())], imgBounds);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Chooses the editor for the status columns. A number gives a progress bar and anything
        /// else plain text. A string such as "42" parses and gets the progress bar, while "Stopped"
        /// gets the text editor. A non-string value of 0 gets text and any other number gets the
        /// progress bar. Convert.ToInt32 turns null into 0, so a null value also gets text.
        /// </summary>
        private void treeList_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e)
        {
            if ((e.Column.Name == ColumnHeaders.FileFetcher_ServiceStatus.ToString())
                || e.Column.Name == ColumnHeaders.DataCoordinator_ServiceStatus.ToString()
                || e.Column.Name == ColumnHeaders.JobStatus.ToString())
            {
                var cell = e.Node.GetValue(e.Column);

                if (cell is String)
                {
                    int count;
                    if (int.TryParse((String)cell, out count))
                        e.RepositoryItem = _DefaultColumnProgressBarEdit;
                    else
                        e.RepositoryItem = _DefaultColumnTextEdit;
                }
                else
                {
                    if (Convert.ToInt32(cell) == 0)
                        e.RepositoryItem = _DefaultColumnTextEdit;
                    else
                        e.RepositoryItem = _DefaultColumnProgressBarEdit;
                }
            }
        }

        /// <summary>
        /// Replaces the text drawn on progress-bar status cells with the component's or job's
        /// status text, aligned to the left. The Components column is also aligned to the left.
        /// Every other column is drawn as it is. Any exception is swallowed and the cell keeps its
        /// default drawing.
        /// </summary>
        private void treeList_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            try
            {
                // The editor's type must be exactly RepositoryItemProgressBar; a class derived
                // from it does not match.
                if (e.Column.ColumnEdit != null && e.Column.ColumnEdit.GetType() == typeof(DevExpress.XtraEditors.Repository.RepositoryItemProgressBar))
                {
                    if (e.Node[e.Column] != null)
                    {
                        String statusText = string.Empty;
                        double percentDone = 0;

                        object columnName = _Columns[ColumnHeaders.ComponentPhysicalName].GetColumnData(e.Node);
                        ColumnHeaders columnHeader = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), e.Column.Name);

                        String storeName = (String)e.Node.RootNode.GetValue(1);
                        if (columnName is String)
                        {
                            // Component status columns take their text straight from
                            // GetComponentStatusTextForCell. JobStatus cells go through the parent
                            // site record to find the job.
                            if (columnHeader != ColumnHeaders.JobStatus)
                                e.CellText = (String)GetComponentStatusTextForCell(storeName, ((String)columnName), columnHeader, out percentDone, out statusText);
                            else
                            {
                                SolsaVelSiteRecord parentNodeTree = null;
                                TreeListNode parentNode = e.Node.ParentNode;

                                if (parentNode == null)
                                    return;

                                // The parent's column-1 value is split on ':' and its first part
                                // names the site record, just as in the tooltip handler.
                                String parentNodeColumnName = (String)parentNode.GetValue(1);
                                String[] chunkedParentNodeName = parentNodeColumnName.Split(':');
         
                                SolsaVelRecord _SolsaVelTree = null;
                                if (!FENROBEXRepository.Instance.TryGetComponent(storeName, chunkedParentNodeName[0], out _SolsaVelTree))
                                    return;
                                
                                // If the parent record is not a site record, or the job is not
                                // among its Jobs, the cell keeps its default text.
                                parentNodeTree = _SolsaVelTree as SolsaVelSiteRecord;

                                if (parentNodeTree == null)
                                    return;

                                string jobName = (String)e.Node.GetValue(1);
                                if (!parentNodeTree.Jobs.ContainsKey(jobName))
                                    return;

                                JobRecord jobTree = parentNodeTree.Jobs[jobName];
                                e.CellText = jobTree.GetComponentStatuseForCell(columnHeader, out percentDone, out statusText);
                            }
                            
                            //text attributes for CellInfo text
                            try
                            {
                                e.Appearance.Options.UseTextOptions = true;
                                e.Appearance.TextOptions.HAlignment = HorzAlignment.Near;

                                // The edit view info is recalculated so that the new CellText and
                                // alignment are laid out before drawing. Any view info that is
                                // neither a progress bar nor a text edit fails the cast and is
                                // caught by the outer catch.
                                if (e.EditViewInfo is DevExpress.XtraEditors.ViewInfo.ProgressBarViewInfo)
                                    ((DevExpress.XtraEditors.ViewInfo.ProgressBarViewInfo)e.EditViewInfo).CalcViewInfo(e.Graphics);
                                else
                                    ((DevExpress.XtraEditors.ViewInfo.TextEditViewInfo)e.EditViewInfo).CalcViewInfo(e.Graphics);
                            }
                            catch (InvalidOperationException ex)
                            {
                                // Invalid-operation errors are logged. Null-reference errors from
                                // this block are ignored.
                                Globals.Log.Report(Logger.LogType.Error, "An invalid operation exception occurred while trying to modify text appearance in TreeList.", ex, "system");
                            }
                            catch (NullReferenceException) { }
                        }
                    }
                }

                // set text align to near for the first column
                else if (e.Column.Name == ColumnHeaders.Components.ToString())
                {
                    e.Appearance.Options.UseTextOptions = true;
                    e.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
                }
            }
            catch { }
        }
        #endregion

        #region Cross-Thread Operations

        /// <summary>
        /// Shows a message box on the UI thread. Invoke blocks the calling thread until the box
        /// closes. The caller can read the button that was pressed from result once this returns.
        /// </summary>
        private void ShowMessage(string text, string title, MessageBoxIcon icon, MessageBoxButtons buttons
            ,MessageBoxDefaultButton defaultButton, MessageResult result)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ShowMessage_delegate(ShowMessage__thread), new object[] { text, title, icon, buttons, defaultButton, result });
                return;
            }

            ShowMessage__thread(text, title, icon, buttons, defaultButton, result);
        }


        private void ShowMessage__thread(string text, string title, MessageBoxIcon icon, MessageBoxButtons buttons
            , MessageBoxDefaultButton defaultButton, MessageResult result)
        {
            // Once the control is disposed, no box is shown and result is left unchanged.
            if (this.IsDisposed)
                return;

            DialogResult res = MessageBox.Show(this, text, title, buttons, icon, defaultButton);
            if(result != null)
                result.Result =  res;
        }        
        
        /// <summary>
        /// Shows a modal form owned by this control on the UI thread. Because Invoke blocks, a
        /// background caller waits until the dialog closes.
        /// </summary>
        private void ShowForm(frmModalFormBase frm)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ShowForm_delegate(ShowForm__thread), new object[] { frm });
                return;
            }

            ShowForm__thread(frm);
        }
   
        private void ShowForm__thread(frmModalFormBase frm)
        {
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Clears every tree node on the UI thread, waiting through Invoke when called from another
        /// thread.
        /// </summary>
        private void ClearNodes()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ClearNodes__delegate(ClearNodes__thread));
                return;
            }

            ClearNodes__thread();
        }

        private void ClearNodes__thread()
        {
            treeList.ClearNodes();
        }
        #endregion
        #region Notification to any subscribers (errors)

        /// <summary>
        /// Subscribe to be notified when the server database is missing.
        /// </summary>
        public event NotifyServerDatabaseMissing__delegate eServerDatabaseMissing;
        /// <summary>
        /// Raises eServerDatabaseMissing. The null check skips the call when there are no
        /// subscribers.
        /// </summary>
        private void NotifyServerDatabaseMissing()
        {
            if (eServerDatabaseMissing != null)
            {
                eServerDatabaseMissing();
            }
        }

        #endregion
    }
}
