/*
 * Shows event names as a flat, checkable list in a DevExpress TreeList and reports which ones are
 * checked. The base page's load flow calls OnGetData and then OnUILoadData, which passes the
 * List<string> result to OnUITreeLoadData. That method builds one top-level node per name and
 * pre-checks the names that InitializePage placed in _SelectedEvents, so InitializePage has to run
 * before the tree loads for those checks to appear. The buttons and readers run the nested
 * TreeListOperation classes through NodesIterator.DoOperation. Operations built with a null root
 * act only on top-level nodes, because a top-level node's ParentNode is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

using FENROBEX.Logger;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    public partial class ucJobPageJobEvents : ucWizardPageBase
    {        
        //This is the selectedEvents from the job that we are editing
        private List<string> _SelectedEvents; 
        /// <summary>
        /// Keyed and valued by the same physical name, so an entry only records that the name was
        /// seen; seeing a name again keeps a single entry.
        /// </summary>
        private Dictionary<string, string> _SelectedNodes;
        private SolsaVelRecord _Component;
        private bool _IsUnselectedVisible;

        /// <summary>
        /// Returns the list that InitializePage filled, not the current check state of the tree;
        /// GetSelectedEvents reads the tree itself.
        /// </summary>
        public List<string> SelectedEvents
        {
            get { return _SelectedEvents; }
        }

        /// <summary>
        /// Hard-codes page index 4 and the name "EventsPage"; the other constructor takes both from
        /// the caller.
        /// </summary>
        public ucJobPageJobEvents(SolsaVelRecord comp)
            : base()
        {
            InitializeComponent();
            _PageIndex = 4;
            _PageName = "EventsPage";
            _Component = comp;
            _SelectedNodes = new Dictionary<string, string>();
            _SelectedEvents = new List<string>();
            // With dragging off, every event stays a top-level node, which the null-root
            // operations below rely on.
            existingEventsTreelist.OptionsBehavior.DragNodes = false;
            // Starts true to match the designer's "Hide unselected" button text, so the first
            // click hides.
            _IsUnselectedVisible = true;
        }

        /// <summary>
        /// Does the same setup as the first constructor, except that the base class receives the
        /// index and name.
        /// </summary>
        public ucJobPageJobEvents(SolsaVelRecord comp, int pageIndex, string pageName)
            : base(pageIndex, pageName)
        {
            InitializeComponent();
            _Component = comp;
            _SelectedNodes = new Dictionary<string, string>();
            _SelectedEvents = new List<string>();
            existingEventsTreelist.OptionsBehavior.DragNodes = false;
            _IsUnselectedVisible = true;
        }

        /// <summary>
        /// Columns are created here rather than in the constructor; they must exist before
        /// BuildTreeList appends values into them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            existingEventsTreelist.OptionsView.ShowIndicator = false;
            existingEventsTreelist.OptionsBehavior.EnableFiltering = false;
            existingEventsTreelist.OptionsBehavior.ShowEditorOnMouseUp = false;
            existingEventsTreelist.OptionsBehavior.AutoSelectAllInEditor = false;
            CreateColumns();
        }

        /// <summary>
        /// The hide/show button is not translated here; its text changes only when
        /// cmdHideShowUnselectedComponents_Click runs.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblDescription.Text = LanguagePack.Instance.Translate("WizardJob_PageJobEvents_Description");
            cmdSelectAll.Text = LanguagePack.Instance.Translate("WizardJob_PageJobEvents_SelectAll");
            cmdNone.Text = LanguagePack.Instance.Translate("WizardJob_PageJobEvents_UnSelectAll");
        }

        public Progress LoadData()
        {
            return base.LoadData();
        }
            
        /// <summary>
        /// parameters[0] must be a List&lt;string&gt;, or the cast throws. The names are appended,
        /// so a second call adds duplicates instead of replacing the list.
        /// </summary>
        public override void InitializePage(params object[] parameters)
        {
            _SelectedEvents.AddRange((List<string>)parameters[0]);
        }
                
        /// <summary>
        /// Collects checked top-level nodes and returns their string tags in traversal order. For
        /// example, with nodes A, B and C where A and C are checked, the result is [A, C].
        /// </summary>
        public List<string> GetSelectedEvents()
        {
            List<string> existingEvents = new List<string>();
            // A null root restricts the scan to nodes whose ParentNode is null, which are the
            // top-level nodes.
            GetCheckedTreeNodesOperation op = new GetCheckedTreeNodesOperation(null);
            existingEventsTreelist.NodesIterator.DoOperation(op);

            foreach (TreeListNode node in op.CheckedNodes)
            {
                existingEvents.Add((string)node.Tag);
            }            
            return existingEvents;
        }

        /// <summary>
        /// Fails only when no top-level node is checked. It then shows the translated error with a
        /// hand icon and an empty caption, and returns false.
        /// </summary>
        public override bool ValidateData()
        {
            bool passed = true;
            string msg = string.Empty;
            if (GetSelectedEvents().Count == 0)
            {
                msg = LanguagePack.Instance.Translate("WizardJob_PageJobEvents_ErrorMsg");
                passed = false;
            }

            if(!passed)
            {
                MessageBox.Show(this, msg, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);            
            }
            return passed;
        }

        /// <summary>
        /// Column order matters, because BuildTreeList passes values by position: index 0 fills the
        /// visible Events column and index 1 fills the hidden InvisibleEvents column.
        /// </summary>
        private void CreateColumns()
        {
            TreeListColumn columnCaption = existingEventsTreelist.Columns.Add();
            columnCaption.Name = "Events";
            columnCaption.FieldName = "Events";
            columnCaption.Caption = "Events";
            columnCaption.Visible = true;
            columnCaption.VisibleIndex = 0;            
            columnCaption.OptionsColumn.ReadOnly = true;
            columnCaption.OptionsColumn.AllowEdit = false;
            columnCaption.OptionsColumn.AllowSize = false;
            columnCaption.OptionsColumn.AllowMove = false;
            columnCaption.OptionsColumn.AllowSort = false;

            TreeListColumn columnInvisibleCaption = existingEventsTreelist.Columns.Add();
            columnInvisibleCaption.Name = "InvisibleEvents";
            columnInvisibleCaption.FieldName = "InvisibleEvents";
            columnInvisibleCaption.Caption = "InvisibleEvents";
            columnInvisibleCaption.Visible = false;
            columnInvisibleCaption.OptionsColumn.ReadOnly = true;
            columnInvisibleCaption.OptionsColumn.AllowEdit = false;
            columnInvisibleCaption.OptionsColumn.AllowSize = false;
            columnInvisibleCaption.OptionsColumn.AllowMove = false;
            columnInvisibleCaption.OptionsColumn.AllowSort = false;
        }

        private object OnPhysicalTreeGetData(Progress Progress, params object[] Parameters)
        {
            List<string> eveNames = null;

            return eveNames;
        }

        protected override object OnGetData(Progress Progress, params object[] Parameters)
        {
            return OnPhysicalTreeGetData(Progress, Parameters);
        }

        protected override void OnUILoadData(Progress Progress, object Data, params object[] Parameters)
        {
            OnUITreeLoadData(Progress, Data, Parameters);
        }

        private void OnUITreeLoadData(Progress Progress, object Data, params object[] Parameters)
        {
            // Data must be a List<string>, or the cast throws. Null returns at once and leaves any
            // existing nodes untouched.
            List<string> connected = (List<string>)Data;
            if (connected == null) return;

            // The old nodes are cleared before layout is suspended, so reloading does not stack a
            // second copy of the list.
            existingEventsTreelist.ClearNodes();
            
            existingEventsTreelist.SuspendLayout();
            try
            {
                // BeginUnboundLoad and EndUnboundLoad wrap the appends so the TreeList processes
                // them as one batch.
                existingEventsTreelist.BeginUnboundLoad();
                BuildTreeList(connected);
                existingEventsTreelist.EndUnboundLoad();                
                // This runs after EndUnboundLoad because Nodes[0] only exists once the nodes are
                // built. It hides children of that first node whose tag is an
                // SolsaVelNodeRecord.
                HideVisibleTreeNodesOperation op = new HideVisibleTreeNodesOperation(existingEventsTreelist.Nodes[0]);
                existingEventsTreelist.NodesIterator.DoOperation(op);

                existingEventsTreelist.ExpandAll();

                // This pass runs after the nodes exist, because it matches their tags against
                // _SelectedEvents.
                SetCheckedSelectedTreeNodesOperation selNodes = new SetCheckedSelectedTreeNodesOperation(_SelectedEvents, true);
                existingEventsTreelist.NodesIterator.DoOperation(selNodes);
            }
            finally
            {
                existingEventsTreelist.ResumeLayout();
            }
        }

        /// <summary>
        /// Visits every node, and hides a node only when it is a direct child of the given root and
        /// carries an SolsaVelNodeRecord tag.
        /// </summary>
        public class HideVisibleTreeNodesOperation : TreeListOperation
        {
            private TreeListNode _RootNode;
            public HideVisibleTreeNodesOperation(TreeListNode RootNode)
            {
                _RootNode = RootNode;
            }

            public override void Execute(TreeListNode node)
            {
                SolsaVelNodeRecord comp = node.Tag as SolsaVelNodeRecord;
                if (comp != null && node.ParentNode == _RootNode)
                    node.Visible = false;
            }

            /// <summary>
            /// Returning true lets the iterator walk the whole tree, so the parent test in Execute
            /// decides which nodes are affected.
            /// </summary>
            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }


        /// <summary>
        /// Gathers checked nodes whose ParentNode equals the given root; a null root means
        /// top-level nodes only. A new instance is needed for each scan, because the list only
        /// grows.
        /// </summary>
        public class GetCheckedTreeNodesOperation : TreeListOperation
        {
            private TreeListNode _RootNode;
            private List<TreeListNode> _CheckedNodes;

            public GetCheckedTreeNodesOperation(TreeListNode RootNode)
            {
                _RootNode = RootNode;
                _CheckedNodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                // Unchecked nodes and nodes under another parent are skipped, so checked
                // grandchildren are never reported.
                if (node != null && node.ParentNode == _RootNode && node.Checked)
                    _CheckedNodes.Add(node);
            }

            public List<TreeListNode> CheckedNodes
            {
                get 
                { return _CheckedNodes; }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Sets Checked to one fixed value on every child of the root. With a null root, this
        /// covers every top-level node.
        /// </summary>
        public class SetCheckedTreeNodesOperation : TreeListOperation
        {
            private TreeListNode _RootNode;
            private List<TreeListNode> _CheckedNodes;
            private bool _CheckNodes;

            public SetCheckedTreeNodesOperation(TreeListNode RootNode, bool check)
            {
                _RootNode = RootNode;
                _CheckedNodes = new List<TreeListNode>();
                _CheckNodes = check;
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null && node.ParentNode == _RootNode)
                    node.Checked = _CheckNodes;
            }

            public List<TreeListNode> CheckedNodes
            {
                get
                { return _CheckedNodes; }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }


        /// <summary>
        /// Checks nodes whose string tag appears in the given key list. Each key is used at most
        /// once.
        /// </summary>
        public class SetCheckedSelectedTreeNodesOperation : TreeListOperation
        {
            private List<string> _selectedKeys;
            private List<TreeListNode> _SetNodes;
            private bool _CheckNodes;

            public SetCheckedSelectedTreeNodesOperation(List<string> selectedNodeKeys, bool check)
            {
                // The keys are copied so that removing matched keys does not change the caller's
                // list, such as _SelectedEvents.
                _selectedKeys = new List<string>();
                _SetNodes = new List<TreeListNode>();
                _selectedKeys.AddRange(selectedNodeKeys);

                _CheckNodes = check;
            }

            public override void Execute(TreeListNode node)
            {
                // When a key is matched it is removed, so only the first node carrying a duplicate
                // name is affected. For example, with keys [X] and nodes X, Y, X, only the first X
                // is checked.
                if (node != null && !_SetNodes.Contains(node) && _selectedKeys.Contains((string)node.Tag))
                {
                    node.Checked = _CheckNodes;
                    _SetNodes.Add(node);
                    _selectedKeys.Remove((string)node.Tag);
                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get
                { return _SetNodes; }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        private void existingEventsTreelist_AfterCheckNode(object sender, NodeEventArgs e)
        {
            if (e.Node.Tag == null)
                return;

            _SelectedNodes[(string)e.Node.Tag] = (string)e.Node.Tag;
        }

        /// <summary>
        /// Each name becomes a top-level node with a null parent, holding the name in both columns
        /// and in Tag. GetSelectedEvents and the pre-check pass both read Tag. Duplicate names
        /// produce duplicate nodes.
        /// </summary>
        private void BuildTreeList(List<string> items)
        {
            TreeListNode node = null;
			
			
            foreach (string item in items)
            {   
                node = existingEventsTreelist.AppendNode(new object[] { item, item }, null);
                node.Tag = (string)item;
            }            
        }

        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Checks every top-level node in one pass, with layout suspended. The finally block
        /// resumes layout even if the operation throws.
        /// </summary>
        private void cmdSelectAll_Click(object sender, EventArgs e)
        {
            existingEventsTreelist.SuspendLayout();
            try
            {
                SetCheckedTreeNodesOperation selOp = new SetCheckedTreeNodesOperation(null, true);
                existingEventsTreelist.NodesIterator.DoOperation(selOp);
            }
            finally
            {
                existingEventsTreelist.ResumeLayout();
            }
        }

        /// <summary>
        /// Mirrors cmdSelectAll_Click but sets Checked to false on every top-level node.
        /// </summary>
        private void cmdNone_Click(object sender, EventArgs e)
        {
            existingEventsTreelist.SuspendLayout();
            try
            {
                SetCheckedTreeNodesOperation unselOp = new SetCheckedTreeNodesOperation(null, false);
                existingEventsTreelist.NodesIterator.DoOperation(unselOp);
            }
            finally
            {
                existingEventsTreelist.ResumeLayout();
            }
        }

        /// <summary>
        /// Changes visibility only for unchecked top-level nodes; checked nodes are never touched.
        /// In hide mode, a node unchecked after the click stays visible until hide runs again.
        /// </summary>
        public class HideOrShowUnselectedNodes : TreeListOperation
        {
            private TreeListNode _RootNode;
            private bool _IsHidden;

            public HideOrShowUnselectedNodes(TreeListNode RootNode, bool hideNode)
            {
                _RootNode = RootNode;
                _IsHidden = hideNode;
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null)
                {
                    // Hide mode makes unchecked top-level nodes invisible.
                    if (node.ParentNode == _RootNode && _IsHidden && node.Checked == false)
                        node.Visible = false;

                    // Show mode makes unchecked top-level nodes visible again. This also covers
                    // nodes that were unchecked while hidden, because they are still unchecked.
                    if (node.ParentNode == _RootNode && _IsHidden == false && node.Checked == false)
                        node.Visible = true;

                }
            }

            public override bool NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Toggles between hiding and showing unchecked nodes. _IsUnselectedVisible and the button
        /// caption are flipped together so the next click does the opposite.
        /// </summary>
        private void cmdHideShowUnselectedComponents_Click(object sender, EventArgs e)
        {
            existingEventsTreelist.SuspendLayout();
            try
            {
                if (_IsUnselectedVisible)
                {
                    HideOrShowUnselectedNodes hideUnselectedOp = new HideOrShowUnselectedNodes(null, true);
                    existingEventsTreelist.NodesIterator.DoOperation(hideUnselectedOp);
                    _IsUnselectedVisible = false;
                    // After hiding, the caption is set from the components page's translation key
                    // to offer showing.
                    cmdHideShowUnselectedComponents.Text = LanguagePack.Instance.Translate("WizardJob_PageJobComponents_ShowUnselectedNodes");
                }
                else
                {
                    HideOrShowUnselectedNodes showUnselectedOp = new HideOrShowUnselectedNodes(null, false);
                    existingEventsTreelist.NodesIterator.DoOperation(showUnselectedOp);
                    _IsUnselectedVisible = true;
                    // After showing, the caption returns to the translated offer to hide.
                    cmdHideShowUnselectedComponents.Text = LanguagePack.Instance.Translate("WizardJob_PageJobComponents_HideUnselectedNodes");

                }
            }
            finally
            {
                existingEventsTreelist.ResumeLayout();
            }
        }
    }
}
