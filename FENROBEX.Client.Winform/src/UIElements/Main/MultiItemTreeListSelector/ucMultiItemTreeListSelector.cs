/*
 * A two-sided tree picker. The caller fills the id, parent, display-text and image maps, and
 * LoadData then builds the same hierarchy in a left tree (available) and a right tree (chosen);
 * every right item node starts hidden. After that, moving an item never adds or deletes nodes: it
 * only flips Visible on the matching copy in each tree, found through the hidden
 * "InvisibleParameters" column that holds each node's id. The >> and << buttons move a pending set
 * kept in _LeftCheckedItems or _RightCheckedItems. That set is filled from checkbox ticks in
 * checkbox mode or from the tree selection in list mode, while a double-click moves one node at
 * once in list mode only. _SelectedItems records the keys now on the right and, when filled before
 * LoadData, preselects them; the working maps are only created in OnLoad, so data must be supplied
 * after the control loads and before LoadData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

using System.Linq;

namespace FENROBEX.Client.Winform.UIElements.Main.MultiItemTreeListSelector
{
    public partial class ucMultiItemTreeListSelector : UserControl
    {
        #region Private Fields
        /// <summary>
        /// Holds copies of the images handed to LoadImages; both trees use it as their state image
        /// list, and the custom draw handlers look images up in it by key.
        /// </summary>
        private ImageList _ImageList;
        private Dictionary<string, int> _LeftItems;
        private Dictionary<string, int> _RightItems;
        /// <summary>
        /// Pending left items waiting to move right, keyed by node tag with the node Id as value.
        /// It is filled by leftTreeList_AfterCheckNode in checkbox mode or rebuilt from the
        /// selection by GetSelectedNodes in list mode, and cmdAdd_Click empties it after moving the
        /// items.
        /// </summary>
        private Dictionary<string, int> _LeftCheckedItems;
        /// <summary>
        /// Right-side counterpart of _LeftCheckedItems, consumed by cmdRemove_Click; cmdAdd_Click
        /// also adds every key it moves here so the right side mirrors the move.
        /// </summary>
        private Dictionary<string, int> _RightCheckedItems;
        /// <summary>
        /// Keys of the items currently shown on the right. LoadData reads it to preselect items,
        /// and the add, remove and double-click handlers keep it in step afterwards.
        /// </summary>
        private List<string> _SelectedItems;
        /// <summary>
        /// Ids that become item nodes in both trees; BuildTreeList iterates only the keys, so the
        /// values play no part in building nodes.
        /// </summary>
        private Dictionary<string, string> _ItemsKeys;
        /// <summary>
        /// Maps an item id to the id of its parent. Any id that appears as a value becomes a root
        /// header node, and an id that is both a key and a value is nested under its own parent by
        /// the last pass of BuildTreeList.
        /// </summary>
        private Dictionary<string, string> _ItemsParents;
        /// <summary>
        /// Display text per id, shown in the visible column; an id missing here ends up with null
        /// cell text.
        /// </summary>
        private Dictionary<string, string> _ItemsDictionary;
        /// <summary>
        /// Image key per id, resolved against _ImageList. Unlike the other maps it is created in
        /// the constructor, so it can be filled before the control loads.
        /// </summary>
        private Dictionary<string, string> _ItemsImages;
        /// <summary>
        /// X position that the left None button returns to when the All button is shown again; the
        /// constructor seeds it from the InitializeComponent layout.
        /// </summary>
        private int _LeftNoneButtonXLocation;
        private int _RightNoneButtonXLocation;
        private bool _AutomaticallyRefreshLeftList;
        private bool _AutomaticallyRefreshRightList;
        /// <summary>
        /// Backing flag for DisplayCheckboxesInTreeLists; it defaults to false, so the control
        /// starts in list mode.
        /// </summary>
        private bool _DisplayCheckboxInTreeLists;
        #endregion

        #region Public Properties

        /// <summary>
        /// Contains the checked items on the left side
        /// </summary>
        public Dictionary<string, int> LeftCheckedItems
        {
            // Returns the live dictionary, not a copy. It is null until OnLoad runs, and
            // cmdAdd_Click and a left double-click empty it when they finish.
            get { return _LeftCheckedItems; }
        }

        /// <summary>
        /// Contains the checked items on the right side
        /// </summary>
        public Dictionary<string, int> RightCheckedItems
        {
            // Live dictionary, null until OnLoad; cmdRemove_Click and a right double-click empty
            // it when they finish.
            get { return _RightCheckedItems; }
        }

        /// <summary>
        /// Contains the items on the right hand side
        /// </summary>
        public List<string> SelectedItems
        {
            // The live list. To preselect items, add keys here after the control has loaded and
            // before calling LoadData, because OnLoad replaces the list with a new empty one.
            get { return _SelectedItems; }
        }

        /// <summary>
        /// Get/Set the text that appears on top of the left listview
        /// </summary>
        [Category("Behavior"), Description("The text that appears on top of the left listview.")]
        public string LabelLeftSide
        {
            get { return lblLeftSide.Text; }
            set { lblLeftSide.Text = value; }
        }

        /// <summary>
        /// Get/Set the text that appears on top of the right listview
        /// </summary>
        [Category("Behavior"), Description("The text that appears on top of the right listview.")]
        public string LabelRightSide
        {
            get { return lblRightSide.Text; }
            set { lblRightSide.Text = value; }
        }

        /// <summary>
        /// Determines if the left list should be updated
        /// </summary>
        [Category("Behavior"), Description("Whether or not the left list should be refreshed.")]
        public bool AutomaticallyRefreshLeftList
        {
            get { return _AutomaticallyRefreshLeftList; }
            set { _AutomaticallyRefreshLeftList = value; }
        }

        /// <summary>
        /// Determines if the right list should be updated
        /// </summary>
        [Category("Behavior"), Description("Whether or not the right list should be refreshed.")]
        public bool AutomaticallyRefreshRightList
        {
            get { return _AutomaticallyRefreshRightList; }
            set { _AutomaticallyRefreshRightList = value; }
        }


        /// <summary>
        /// Hide or show the caption of the group control that surrounds the control
        /// </summary>
        [Category("Behavior"), Description("Hide or show the caption of the group control that surrounds the control.")]
        public bool ShowCaption
        {
            get { return grpControl.ShowCaption; }
            set { grpControl.ShowCaption = value; }
        }

        /// <summary>
        /// Get/Set the group control's caption text
        /// </summary>
        [Category("Behavior"), Description("The text of the caption of the group control")]
        public string CaptionText
        {
            get { return grpControl.Text; }
            set { grpControl.Text = value; }
        }

        /// <summary>
        /// Get/Set the left select all button's caption text
        /// </summary>
        [Category("Behavior"), Description("The text of the caption of the left select all button")]
        public string LeftSelectAllCaption
        {
            get { return cmdSelectAll.Text; }
            set { cmdSelectAll.Text = value; }
        }

        /// <summary>
        /// Get/Set the left select none button's caption text
        /// </summary>
        [Category("Behavior"), Description("The text of the caption of the left select none button")]
        public string LeftSelectNoneCaption
        {
            get { return cmdSelectNone.Text; }
            set { cmdSelectNone.Text = value; }
        }

        /// <summary>
        /// Get/Set the right select all button's caption text
        /// </summary>
        [Category("Behavior"), Description("The text of the caption of the right select all button")]
        public string RightSelectAllCaption
        {
            get { return cmdRightSelectAll.Text; }
            set { cmdRightSelectAll.Text = value; }
        }

        /// <summary>
        /// Get/Set the right select none button's caption text
        /// </summary>
        [Category("Behavior"), Description("The text of the caption of the right select none button")]
        public string RightSelectNoneCaption
        {
            get { return cmdRightSelectNone.Text; }
            set { cmdRightSelectNone.Text = value; }
        }

         
        /// <summary>
        /// If true, displays a checkbox next to each node in each tree list
        /// </summary>
        [Category("Behavior"), Description("If true, displays a checkbox on the left hand side of each node in each of the two tree lists")]
        public bool DisplayCheckboxesInTreeLists
        {
            get { return _DisplayCheckboxInTreeLists; }
            set
            {
                _DisplayCheckboxInTreeLists = value;
                // Both trees get the same value, so the two sides always share one mode. Switching
                // leaves _LeftCheckedItems and _RightCheckedItems as they are, so entries gathered
                // in one mode stay pending in the other.
                leftTreeList.OptionsView.ShowCheckBoxes = value;
                rightTreeList.OptionsView.ShowCheckBoxes = value;
            }
        }

        /// <summary>
        /// Get/Set wheter or not to show the border for the encapsulating group control
        /// </summary>
        [Category("Behavior"), Description("If true, displays the surrounding group control")]
        public DevExpress.XtraEditors.Controls.BorderStyles ShowGroupControl
        {
            // Reads and writes the group control's border style; InitializeComponent sets it to
            // UltraFlat.
            get { return grpControl.BorderStyle; }
            set { grpControl.BorderStyle = value; }
        }


        /// <summary>
        /// Get/Set whether to show or hide the left all button
        /// </summary>
        [Category("Behavior"), Description("If true, displays the left All button")]
        public bool ShowLeftAllButton
        {
            get { return cmdSelectAll.Visible; }
            set
            {
                // Hiding All slides None into All's slot so no gap is left. With the
                // InitializeComponent layout, None moves from X 61 to X 6 and 61 is saved; showing
                // All again puts None back at the saved X and keeps its Y.
                cmdSelectAll.Visible = value;
                if (cmdSelectAll.Visible == false && cmdSelectNone.Visible == true)
                {
                    _LeftNoneButtonXLocation = cmdSelectNone.Location.X;
                    cmdSelectNone.Location = cmdSelectAll.Location;
                }
                else
                {
                    // This branch also runs when None itself is hidden, and then too it restores
                    // None's X from _LeftNoneButtonXLocation.
                    cmdSelectNone.Location = new Point(_LeftNoneButtonXLocation, cmdSelectNone.Location.Y);
                }

            }
        }

        /// <summary>
        /// Get/Set whether to show or hide the right all button
        /// </summary>
        [Category("Behavior"), Description("If true, displays the right All button")]
        public bool ShowRightAllButton
        {
            get { return cmdRightSelectAll.Visible; }
            set
            {
                // Same sliding logic as ShowLeftAllButton for the right panel, using
                // _RightNoneButtonXLocation to remember where the right None button belongs.
                cmdRightSelectAll.Visible = value;
                if (cmdRightSelectAll.Visible == false && cmdRightSelectNone.Visible == true)
                {
                    _RightNoneButtonXLocation = cmdRightSelectNone.Location.X;
                    cmdRightSelectNone.Location = cmdRightSelectAll.Location;
                }
                else
                {
                    cmdRightSelectNone.Location = new Point(_RightNoneButtonXLocation, cmdRightSelectNone.Location.Y);
                }
            }
        }

        /// <summary>
        /// Get/Set whether to show or hide the left none button
        /// </summary>
        [Category("Behavior"), Description("If true, displays the left None button")]
        public bool ShowLeftNoneButton
        {
            get { return cmdSelectNone.Visible; }
            set
            {
                // Changes visibility only. ShowLeftAllButton reads this value when deciding
                // whether to slide None, so when both are changed, set None's visibility first.
                cmdSelectNone.Visible = value;
            }
        }


        /// <summary>
        /// Get/Set whether to show or hide the right none button
        /// </summary>
        [Category("Behavior"), Description("If true, displays the right None button")]
        public bool ShowRightNoneButton
        {
            get { return cmdRightSelectNone.Visible; }
            set
            {
                cmdRightSelectNone.Visible = value;
            }
        }


        /// <summary>
        /// Get/Set whether or not to show the left lower panel
        /// </summary>
        [Category("Behavior"), Description("If true, displays the left lower panel")]
        public bool ShowLeftLowerPanel
        {
            get { return panelBottomFill.Visible; }
            set
            {
                // Hides the whole bottom strip holding All and None. The tree panel, docked Fill
                // above it, then takes the freed space.
                panelBottomFill.Visible = value;
            }
        }

        /// <summary>
        /// Get/Set whether or not to show the right lower panel
        /// </summary>
        [Category("Behavior"), Description("If true, displays the right lower panel")]
        public bool ShowRightLowerPanel
        {
            get { return rightpanelBottomFill.Visible; }
            set
            {
                rightpanelBottomFill.Visible = value;
            }
        }

        /// <summary>
        /// Get/Set whether or not to show the border of the splitpanel
        /// </summary>
        [Category("Behavior"), Description("If true, displays the border of the split panel")]
        public DevExpress.XtraEditors.Controls.BorderStyles ShowSplitPanelBorder
        {
            get { return splitContainerControl1.BorderStyle; }
            set { splitContainerControl1.BorderStyle = value; }
        }

        /// <summary>
        /// Contains items Keys that will appear on tree, left tree contains
        /// these items until they are transfered to the right tree
        /// </summary>
        public Dictionary<string, string> ItemsKeys
        {
            // Null until OnLoad. There is no setter, so callers fill the returned dictionary
            // directly or through PopulateDictionary.
            get { return _ItemsKeys; }
        }


        /// <summary>
        /// Contains items parents that will appear on tree, left tree contains
        /// these items until they are transfered to the right tree
        /// </summary>
        public Dictionary<string, string> ItemsParents
        {
            // Null until OnLoad. Callers add child-id to parent-id entries to the returned
            // dictionary before calling LoadData.
            get { return _ItemsParents; }
        }

        /// <summary>
        /// Contains possible items that will appear on the tree, left tree contains
        /// these items until they are transfered to the  right tree
        /// </summary>
        public Dictionary<string, string> ItemsDictionary
        {
            // Null until OnLoad; callers map each id to the text shown for it in both trees.
            get { return _ItemsDictionary; }
        }

        /// <summary>
        /// Contains items images that will appear on tree, left tree contains
        /// these items until they are transfered to the right tree
        /// </summary>
        public Dictionary<string, string> ItemsImages
        {
            // Exists from construction, so image keys can be assigned before or after the control
            // loads; each value must match a key registered through LoadImages.
            get { return _ItemsImages; }
        }
        #endregion
        /// <summary>
        /// Tells GetSelectedNodes which tree's selection to copy into which pending dictionary.
        /// </summary>
        private enum SelectedTreeList { LeftTreeList, RightTreeList }



        #region Constructor
        /// <summary>
        /// Builds the layout, adjusts tree options and wires the node-image drawing. Only
        /// _ImageList and _ItemsImages are created here; every other collection waits for OnLoad.
        /// </summary>
        public ucMultiItemTreeListSelector()
        {
            InitializeComponent();
            this._ImageList = new ImageList();
            _ItemsImages = new Dictionary<string, string>();
            // Removes the row indicator column from the left edge of each tree.
            rightTreeList.OptionsView.ShowIndicator = false;
            leftTreeList.OptionsView.ShowIndicator = false;

            // _DisplayCheckboxInTreeLists is still false at this point, so this overrides the
            // designer's ShowCheckBoxes = true. The DisplayCheckboxesInTreeLists setter stores
            // the flag, which switches the handlers between checkbox mode and list mode, and
            // shows or hides the checkboxes to match.
            leftTreeList.OptionsView.ShowCheckBoxes = _DisplayCheckboxInTreeLists;
            rightTreeList.OptionsView.ShowCheckBoxes = _DisplayCheckboxInTreeLists;

            // Captures the None buttons' X positions (61 on both sides) before any Show*AllButton
            // setter can move them.
            _RightNoneButtonXLocation = cmdRightSelectNone.Location.X;
            _LeftNoneButtonXLocation = cmdSelectNone.Location.X;

            // These handlers are attached here rather than in InitializeComponent. Each sets
            // Handled on every call, so the trees' default node-image painting never runs.
            this.leftTreeList.CustomDrawNodeImages += new DevExpress.XtraTreeList.CustomDrawNodeImagesEventHandler(this.leftTreeList_CustomDrawNodeImages);
            this.rightTreeList.CustomDrawNodeImages += new DevExpress.XtraTreeList.CustomDrawNodeImagesEventHandler(this.rightTreeList_CustomDrawNodeImages);
            
        }

        #endregion

        /// <summary>
        /// Creates the working collections and the tree columns when the control loads. Before this
        /// point the ItemsKeys, ItemsParents, ItemsDictionary, SelectedItems and pending-item
        /// getters return null, and each later call replaces them with new empty instances.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            
            _RightItems = new Dictionary<string, int>();
            _LeftItems = new Dictionary<string, int>();
            _LeftCheckedItems = new Dictionary<string, int>();
            _RightCheckedItems = new Dictionary<string, int>();
            _ItemsKeys = new Dictionary<string, string>();
            _ItemsParents = new Dictionary<string, string>();
            _SelectedItems = new List<string>();
            _ItemsDictionary = new Dictionary<string, string>();

            CreateColumns();

            // base.OnLoad raises the Load event last, so Load subscribers already see the empty
            // collections and the columns and can fill the maps there.
            base.OnLoad(e);
        }

        /// <summary>
        /// Rebuilds both trees from the current maps; call it after the maps are filled. Each call
        /// clears and recreates every node, so visibility left by earlier moves is replaced by what
        /// _SelectedItems holds.
        /// </summary>
        public void LoadData()
        {
            OnTreeLoadData();
        }

        public void LoadLanguage()
        {
        }

        /// <summary>
        /// Copies each image with its key from the given list; calling again appends more images.
        /// The trees receive the state image list only when the passed list is non-empty, but the
        /// custom draw handlers use _ImageList either way.
        /// </summary>
        public void LoadImages(ImageList imagelist)
        {
            for (int i = 0; i < imagelist.Images.Count; i++)
            {
                // Keys[i] and Images[i] address the same entry, so each image keeps its key for
                // the IndexOfKey lookups in BuildTreeList and the draw handlers.
                _ImageList.Images.Add(imagelist.Images.Keys[i], imagelist.Images[i]);
            }
            if (imagelist.Images.Count > 0)
            {
                leftTreeList.StateImageList = _ImageList;
                rightTreeList.StateImageList = _ImageList;
            }
        }

        /// <summary>
        /// Copies the entries into _ItemsKeys. Dictionary.Add throws ArgumentException for a key
        /// that is already present, and the call fails before OnLoad because _ItemsKeys is still
        /// null then.
        /// </summary>
        public void PopulateDictionary(Dictionary<string, string> Values)
        {
            foreach (KeyValuePair<string, string> pair in Values)
            {
                _ItemsKeys.Add(pair.Key, pair.Value);
            }
        }


        /// <summary>
        /// Adds two columns to each tree: a visible one for display text and a hidden one holding
        /// the id. The AppendNode arrays are ordered {text, id} to match, and every
        /// FindNodeByFieldValue call searches "InvisibleParameters", so the names and the order
        /// must stay as they are.
        /// </summary>
        private void CreateColumns()
        {

            // Create an unbound column.
            DevExpress.XtraTreeList.Columns.TreeListColumn Column1 = leftTreeList.Columns.Add();
            Column1.Name = "Parameters";
            Column1.FieldName = "Parameters";
            Column1.Caption = "Parameters";
            Column1.Visible = true;
            Column1.VisibleIndex = 0;
            // ReadOnly and AllowEdit false keep text and ids from being edited in place, and
            // sorting is off so the trees keep the order in which BuildTreeList appended nodes.
            Column1.OptionsColumn.ReadOnly = true;
            Column1.OptionsColumn.AllowEdit = false;
            Column1.OptionsColumn.AllowSize = false;
            Column1.OptionsColumn.AllowMove = false;
            Column1.OptionsColumn.AllowSort = false;


            DevExpress.XtraTreeList.Columns.TreeListColumn Column2 = leftTreeList.Columns.Add();
            // The hidden id column. Moving a node between the trees depends on both copies of a
            // node holding the same id here.
            Column2.Name = "InvisibleParameters";
            Column2.FieldName = "InvisibleParameters";
            Column2.Caption = "InvisibleParameters";
            Column2.Visible = false;
            Column2.OptionsColumn.ReadOnly = true;
            Column2.OptionsColumn.AllowEdit = false;
            Column2.OptionsColumn.AllowSize = false;
            Column2.OptionsColumn.AllowMove = false;
            Column2.OptionsColumn.AllowSort = false;

            DevExpress.XtraTreeList.Columns.TreeListColumn Column3 = rightTreeList.Columns.Add();
            Column3.Name = "Parameters";
            Column3.FieldName = "Parameters";
            Column3.Caption = "Parameters";
            Column3.Visible = true;
            Column3.VisibleIndex = 0;
            Column3.OptionsColumn.ReadOnly = true;
            Column3.OptionsColumn.AllowEdit = false;
            Column3.OptionsColumn.AllowSize = false;
            Column3.OptionsColumn.AllowMove = false;
            Column3.OptionsColumn.AllowSort = false;


            DevExpress.XtraTreeList.Columns.TreeListColumn Column4 = rightTreeList.Columns.Add();
            Column4.Name = "InvisibleParameters";
            Column4.FieldName = "InvisibleParameters";
            Column4.Caption = "InvisibleParameters";
            Column4.Visible = false;
            Column4.OptionsColumn.ReadOnly = true;
            Column4.OptionsColumn.AllowEdit = false;
            Column4.OptionsColumn.AllowSize = false;
            Column4.OptionsColumn.AllowMove = false;
            Column4.OptionsColumn.AllowSort = false;

        }


        /// <summary>
        /// Clears and rebuilds both trees, then applies _SelectedItems. Selected keys are checked
        /// and hidden on the left and checked and shown on the right, and root nodes that have
        /// children but no visible child are hidden.
        /// </summary>
        private void OnTreeLoadData()
        {
            //Clear existing nodes
            leftTreeList.ClearNodes();
            rightTreeList.ClearNodes();
            
            //Suspend the drawing of the trees so that they appear faster
            leftTreeList.SuspendLayout();
            rightTreeList.SuspendLayout();

            try
            {                      
                // BeginUnboundLoad and EndUnboundLoad wrap every AppendNode made by BuildTreeList,
                // so each tree processes the additions as one batch.
                leftTreeList.BeginUnboundLoad();
                rightTreeList.BeginUnboundLoad();
                BuildTreeList();
                leftTreeList.EndUnboundLoad();
                rightTreeList.EndUnboundLoad();
                // Expanding the right tree means items shown later need no manual expand to be
                // seen.
                rightTreeList.ExpandAll();

      
                // The operation copies _SelectedItems, so the keys it removes as it matches them
                // leave the field unchanged. With check true and isLeftTree true, each preselected
                // left node is checked and hidden.
                SetCheckedSelectedTreeNodesOperation checkedLeftNodes = new SetCheckedSelectedTreeNodesOperation(_SelectedItems, true, true);
                leftTreeList.NodesIterator.DoOperation(checkedLeftNodes);

                //Hide nodes that don't have children as a result of pre-selecting nodes
                foreach (TreeListNode node in leftTreeList.Nodes)
                {
                    var ob = new GetVisibleNodesOperation(node);
                    leftTreeList.NodesIterator.DoOperation(ob);
                    // Example: header G with children A and B, both preselected. Both are hidden,
                    // ob finds no visible child, and G is hidden as well. A root item with no
                    // children is never hidden here because of the Count > 0 test.
                    if (node.Nodes.Count > 0 && ob.VisibleNodes.Count == 0)
                    {
                        node.Visible = false;
                    }
                }

                // With isLeftTree false, preselected right nodes are checked and shown, and their
                // parents are made visible.
                SetCheckedSelectedTreeNodesOperation checkedRightNodes = new SetCheckedSelectedTreeNodesOperation(_SelectedItems, true, false);
                rightTreeList.NodesIterator.DoOperation(checkedRightNodes);

                //Hide nodes that don't have children as a result of pre-selecting nodes
                foreach (TreeListNode node in rightTreeList.Nodes)
                {
                    var ob = new GetVisibleNodesOperation(node);
                    rightTreeList.NodesIterator.DoOperation(ob);
                    // Right headers created in BuildTreeList's first pass start visible, so this
                    // pass hides those whose items were not preselected.
                    if (node.Nodes.Count > 0 && ob.VisibleNodes.Count == 0)
                    {
                        node.Visible = false;
                    }
                }

            }
            finally
            {

                leftTreeList.ResumeLayout();
                rightTreeList.ResumeLayout();
            }
            this.ResumeLayout();
        }


        /// <summary>
        /// Builds both trees in three passes. The first puts item nodes under their parent headers,
        /// the second creates headers for every remaining parent id, and the third nests root nodes
        /// that themselves have a parent entry. The right copy of every item starts hidden.
        /// </summary>
        private void BuildTreeList()
        {

            TreeListNode childnode = null;
            foreach (KeyValuePair<string, string> myPair in _ItemsKeys)
            {

                string parentId = string.Empty;
                TreeListNode parentNode = null;
                TreeListNode rightParentNode = null;

                // An item with a parent gets a root header in each tree first;
                // FindNodeByFieldValue lets later items with the same parent reuse it instead of
                // creating it again.
                if (_ItemsParents.TryGetValue(myPair.Key, out parentId))
                {
                    parentNode = leftTreeList.FindNodeByFieldValue("InvisibleParameters", parentId);
                    rightParentNode = rightTreeList.FindNodeByFieldValue("InvisibleParameters", parentId);

                    if (parentNode == null)
                    {
                        string str = string.Empty;
                        // When the id has no display text, TryGetValue writes null into str, so
                        // the header's text is null rather than string.Empty.
                        _ItemsDictionary.TryGetValue(parentId, out str);
                        parentNode = leftTreeList.AppendNode(new object[] { str, parentId }, null);
                        parentNode.Tag = parentId;

                        // The Count > 0 test skips the lookup when no images are mapped. The
                        // custom draw handlers also draw images for root nodes from the same map.
                        if (_ItemsImages.Count > 0 && _ItemsImages.ContainsKey(parentId))
                        {
                            parentNode.StateImageIndex =
                                _ImageList.Images.IndexOfKey(_ItemsImages[parentId]);
                        }
                    }

                    if (rightParentNode == null)
                    {
                        string str = string.Empty;
                        _ItemsDictionary.TryGetValue(parentId, out str);
                        // A right header created here stays visible; OnTreeLoadData hides it
                        // afterwards if none of its items is preselected.
                        rightParentNode = rightTreeList.AppendNode(new object[] { str, parentId }, null);
                        rightParentNode.Tag = parentId;

                        if (_ItemsImages.Count > 0 && _ItemsImages.ContainsKey(parentId))
                        {
                            rightParentNode.StateImageIndex =
                                _ImageList.Images.IndexOfKey(_ItemsImages[parentId]);
                        }
                    }
                }

                string dictionaryValue = string.Empty;
                _ItemsDictionary.TryGetValue(myPair.Key, out dictionaryValue);
                // With no parent entry, parentNode is still null and the item becomes a root node.
                childnode = leftTreeList.AppendNode(new object[] { dictionaryValue, myPair.Key }, parentNode);
                childnode.Tag = myPair.Key;

                childnode = rightTreeList.AppendNode(new object[] { dictionaryValue, myPair.Key }, rightParentNode);
                childnode.Tag = myPair.Key;
                // Every right item starts hidden; only preselection in OnTreeLoadData or a later
                // move shows it.
                childnode.Visible = false;
            }




            // Parent ids can repeat among the values, and FindNodeByFieldValue keeps a header from
            // being created twice. This pass adds headers for parent ids that no item in
            // _ItemsKeys points to, such as a grandparent.
            foreach (string parentId in _ItemsParents.Values)
            {

                TreeListNode parentNode = leftTreeList.FindNodeByFieldValue("InvisibleParameters", parentId);

                if (parentNode == null)
                {
                    string str = string.Empty;
                    _ItemsDictionary.TryGetValue(parentId, out str);
                    parentNode = leftTreeList.AppendNode(new object[] { str, parentId }, null);
                    parentNode.Tag = parentId;

                    if (_ItemsImages.Count > 0 && _ItemsImages.ContainsKey(parentId))
                    {
                        parentNode.StateImageIndex =
                            _ImageList.Images.IndexOfKey(_ItemsImages[parentId]);
                    }
                }

                parentNode = rightTreeList.FindNodeByFieldValue("InvisibleParameters", parentId);

                if (parentNode == null)
                {
                    string str = string.Empty;
                    _ItemsDictionary.TryGetValue(parentId, out str);
                    parentNode = rightTreeList.AppendNode(new object[] { str, parentId }, null);
                    parentNode.Tag = parentId;

                    if (_ItemsImages.Count > 0 && _ItemsImages.ContainsKey(parentId))
                    {
                        parentNode.StateImageIndex = _ImageList.Images.IndexOfKey(_ItemsImages[parentId]);
                    }

                    // Right headers created in this pass start hidden, unlike those from the first
                    // pass.
                    parentNode.Visible = false;
                }

            }

            // The root nodes are copied into a list first because MoveNode takes nodes out of the
            // root collection, and a collection must not change while foreach enumerates it.
            List<TreeListNode> nodelist = new List<TreeListNode>();
            foreach (TreeListNode node in leftTreeList.Nodes)
            {
                nodelist.Add(node);
            }

            //move nodes that are parents of other nodes to their proper parents
            foreach (TreeListNode node in nodelist)
            {
                TreeListNode parentNode = null;
                string strParent;
                // Example: _ItemsKeys {A} and _ItemsParents {A→G, G→R}. Pass one makes root G with
                // A under it, pass two adds root R, and here G is moved under R, giving R > G > A.
                // Only root nodes are considered for moving.
                if (_ItemsParents.TryGetValue((string)node.Tag, out strParent))
                {
                    parentNode = leftTreeList.FindNodeByFieldValue("InvisibleParameters", strParent);
                    if (parentNode != null)
                    {
                        leftTreeList.MoveNode(node, parentNode);
                    }
                }
            }

            //move nodes that are parents of other nodes to their proper parents
            nodelist = new List<TreeListNode>();
            foreach (TreeListNode node in rightTreeList.Nodes)
            {
                nodelist.Add(node);
            }

            // Same nesting step for the right tree, using its own snapshot of root nodes.
            foreach (TreeListNode node in nodelist)
            {
                TreeListNode parentNode = null;
                string strParent;
                if (_ItemsParents.TryGetValue((string)node.Tag, out strParent))
                {
                    parentNode = rightTreeList.FindNodeByFieldValue("InvisibleParameters", strParent);
                    if (parentNode != null)
                    {
                        rightTreeList.MoveNode(node, parentNode);
                    }
                }
            }


        }
                

        /// <summary>
        /// In list mode, rebuilds the chosen side's pending dictionary from that tree's current
        /// selection, skipping untagged nodes and duplicate tags. In checkbox mode it does nothing,
        /// because the AfterCheckNode handlers and the All/None buttons already keep that
        /// dictionary current.
        /// </summary>
        private void GetSelectedNodes(SelectedTreeList treelist)
        {
            if (_DisplayCheckboxInTreeLists == false)
            {
                if (treelist == SelectedTreeList.LeftTreeList)
                {
                    this._LeftCheckedItems.Clear();

                    foreach (TreeListNode node in leftTreeList.Selection)
                    {
                        // The Tag holds the id set in BuildTreeList and is the lookup key. node.Id
                        // is stored only as the value and is never used to find a node.
                        if (node.Tag != null && !_LeftCheckedItems.ContainsKey(node.Tag.ToString()))
                        {
                            _LeftCheckedItems.Add(node.Tag.ToString(), node.Id);
                        }
                    }
                }
                else
                {
                    this._RightCheckedItems.Clear();
                    foreach (TreeListNode node in rightTreeList.Selection)
                    {
                        if (node.Tag != null && !_RightCheckedItems.ContainsKey(node.Tag.ToString()))
                        {
                            _RightCheckedItems.Add(node.Tag.ToString(), node.Id);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Replaces node-image drawing on the right tree, and draws nothing when no images are
        /// loaded. Root nodes get their mapped image at 16×16 at the top left of the image area.
        /// Deeper nodes get a connector instead: a 1-pixel horizontal line across the middle and,
        /// when expanded, a vertical line from the middle down.
        /// </summary>
        private void rightTreeList_CustomDrawNodeImages(object sender, DevExpress.XtraTreeList.CustomDrawNodeImagesEventArgs e)
        {
            if (_ImageList.Images.Count > 0)
            {
                if (e.Node.Level > 0)
                {
                    DevExpress.XtraTreeList.ViewInfo.IndentInfo indentInfo = rightTreeList.ViewInfo.RowsInfo[e.Node].IndentInfo;
                    // Example: bounds with top 100, height 18 and LevelWidth 18 give y = 109 and a
                    // vertical segment 10 pixels tall at Left + 9. That segment covers pixels 109
                    // to 118, one past the row's last pixel at 117.
                    int parentX = e.Bounds.Left + indentInfo.LevelWidth / 2;
                    int y = e.Bounds.Top + e.Bounds.Height / 2;
                    int height = e.Bounds.Height / 2 + 1;

                    System.Drawing.Rectangle rect1 = new Rectangle(e.Bounds.Left, y, e.Bounds.Width, 1);
                    System.Drawing.Rectangle rect2 = new Rectangle(parentX, y, 1, height);

                    e.Graphics.FillRectangle(rightTreeList.ViewInfo.RC.TreeLineBrush, rect1);
                    if (e.Node.Expanded)
                        e.Graphics.FillRectangle(rightTreeList.ViewInfo.RC.TreeLineBrush, rect2);
                }
                else
                {

                    Rectangle r = new Rectangle(new Point(e.Bounds.X, e.Bounds.Y), new Size(16, 16));
                    string imageKey = string.Empty;
                    // The tag is the node id. Its image key from _ItemsImages is turned into an
                    // index in _ImageList for drawing.
                    if (_ItemsImages.TryGetValue((string)e.Node.Tag, out imageKey))
                    {
                        int imageIndex = _ImageList.Images.IndexOfKey(imageKey);
                        e.Graphics.DrawImage(_ImageList.Images[imageIndex], r);
                    }
                }
            }
            // Set whether or not anything was drawn, so the tree's own image painting never runs.
            e.Handled = true;
        }


        /// <summary>
        /// Same drawing as rightTreeList_CustomDrawNodeImages, but with the left tree's view info
        /// and line brush.
        /// </summary>
        private void leftTreeList_CustomDrawNodeImages(object sender, DevExpress.XtraTreeList.CustomDrawNodeImagesEventArgs e)
        {
            if (_ImageList.Images.Count > 0)
            {
                if (e.Node.Level > 0)
                {
                    DevExpress.XtraTreeList.ViewInfo.IndentInfo indentInfo = leftTreeList.ViewInfo.RowsInfo[e.Node].IndentInfo;
                    int parentX = e.Bounds.Left + indentInfo.LevelWidth / 2;
                    int y = e.Bounds.Top + e.Bounds.Height / 2;
                    int height = e.Bounds.Height / 2 + 1;

                    System.Drawing.Rectangle rect1 = new Rectangle(e.Bounds.Left, y, e.Bounds.Width, 1);
                    System.Drawing.Rectangle rect2 = new Rectangle(parentX, y, 1, height);

                    e.Graphics.FillRectangle(leftTreeList.ViewInfo.RC.TreeLineBrush, rect1);
                    if (e.Node.Expanded)
                        e.Graphics.FillRectangle(leftTreeList.ViewInfo.RC.TreeLineBrush, rect2);
                }
                else
                {

                    Rectangle r = new Rectangle(new Point(e.Bounds.X, e.Bounds.Y), new Size(16, 16));
                    string imageKey = string.Empty;
                    if (_ItemsImages.TryGetValue((string)e.Node.Tag, out imageKey))
                    {
                        int imageIndex = _ImageList.Images.IndexOfKey(imageKey);
                        e.Graphics.DrawImage(_ImageList.Images[imageIndex], r);
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves the pending left items to the right. For each key it decides whether the left
        /// parent stays visible, carries a root node's direct children across, hides the left node
        /// and moves the selection to a neighbour, then shows, focuses and marks the right copy and
        /// records the key.
        /// </summary>
        private void cmdAdd_Click(object sender, System.EventArgs e)
        {

            // In list mode this replaces the pending set with the current left selection; in
            // checkbox mode the ticks gathered so far are used as they are.
            GetSelectedNodes(SelectedTreeList.LeftTreeList);

            foreach (KeyValuePair<string, int> pair in _LeftCheckedItems)
            {

                TreeListNode node = leftTreeList.FindNodeByFieldValue("InvisibleParameters", pair.Key);
                if (node.ParentNode != null)
                {
                    TreeListNode parentNode = node.ParentNode;
                    GetVisibleNodesOperation ob = new GetVisibleNodesOperation(node.ParentNode);
                    leftTreeList.NodesIterator.DoOperation(ob);

                    // The count includes this node, which is still visible. Example: header G with
                    // visible A and B. Moving A counts 2 and G stays; moving B next counts 1, and
                    // G is hidden because no child will remain.
                    if (ob.VisibleNodes.Count < 2)
                    {
                        parentNode.Visible = false;
                    }
                    else
                    {
                        parentNode.Visible = true;
                    }

                }
                else
                {


                    // A root node here is a header or a parentless item. Only its direct children
                    // are carried over: each is shown on the right, added to _SelectedItems and
                    // hidden on the left.
                    foreach (TreeListNode childnode in node.Nodes)
                    {

                        TreeListNode rightNode = rightTreeList.FindNodeByFieldValue("InvisibleParameters", childnode.Tag);
                        rightNode.Visible = true;


                        if (!_SelectedItems.Contains((string)childnode.Tag))
                        {
                            _SelectedItems.Add((string)childnode.Tag);
                        }



                        childnode.Visible = false;
                    }
                    node.ExpandAll();
                }


                // The neighbour is taken before the node is hidden, preferring the next visible
                // node and falling back to the previous one, so the selection stays on a visible
                // row of the left tree.
                TreeListNode selectedNode = node.NextVisibleNode;

                if (selectedNode == null)
                {
                    selectedNode = node.PrevVisibleNode;
                }
                

                // Taking the node out of Selection stops a hidden node from staying selected and
                // being picked up by the next GetSelectedNodes.
                leftTreeList.Selection.Remove(node);
                node.Visible = false;
                if (_DisplayCheckboxInTreeLists == true)
                {
                    node.Checked = false;
                }

                if (selectedNode != null)
                {
                    leftTreeList.Selection.Add(selectedNode);
                    leftTreeList.SetFocusedNode(selectedNode);
                }



                //right treelist

                if (!_RightCheckedItems.ContainsKey(pair.Key))
                {
                    // The moved key also becomes pending on the right, matching the Checked state
                    // set below in checkbox mode. In list mode cmdRemove_Click first rebuilds this
                    // dictionary from the selection.
                    _RightCheckedItems.Add(pair.Key, pair.Value);
                }

                TreeListNode rightNode2 = rightTreeList.FindNodeByFieldValue("InvisibleParameters", pair.Key);
                rightNode2.Visible = true;
                
                // Focus ends on the right copy of the last key moved.
                rightTreeList.SetFocusedNode(rightNode2);


                if (rightNode2.ParentNode != null)
                {
                    // The right parent is shown so the item does not sit under an invisible
                    // header.
                    rightNode2.ParentNode.Visible = true;
                }
    

                if (_DisplayCheckboxInTreeLists == true)
                {
                    rightNode2.Checked = true;
                }

                if (!_SelectedItems.Contains(pair.Key))
                {
                    // Ids that appear as parents in _ItemsParents are kept out of _SelectedItems;
                    // only item keys are recorded here.
                    if (!_ItemsParents.Values.Contains(pair.Key)) //don't include parent nodes
                    {
                        _SelectedItems.Add(pair.Key);
                    }
                }

            }

            // Cleared once after the loop, because removing entries from a dictionary while
            // foreach enumerates it throws InvalidOperationException.
            _LeftCheckedItems.Clear();
        }

        /// <summary>
        /// Moves the pending right items back to the left, following the same steps as cmdAdd_Click
        /// with the trees swapped; here keys are taken out of _SelectedItems instead of added.
        /// </summary>
        private void cmdRemove_Click(object sender, System.EventArgs e)
        {

            GetSelectedNodes(SelectedTreeList.RightTreeList);

            foreach (KeyValuePair<string, int> pair in _RightCheckedItems)
            {

                TreeListNode node = rightTreeList.FindNodeByFieldValue("InvisibleParameters", pair.Key);
                if (node.ParentNode != null)
                {

                    TreeListNode parentNode = node.ParentNode;
                    GetVisibleNodesOperation ob = new GetVisibleNodesOperation(node.ParentNode);
                    rightTreeList.NodesIterator.DoOperation(ob);

                    if (ob.VisibleNodes.Count < 2)
                    {
                        parentNode.Visible = false;
                    }
                    else
                    {
                        parentNode.Visible = true;
                    }
                    
                    // Example: _SelectedItems is ["G", "A"] and A under G is removed. G is removed
                    // here and A at the end of the loop, leaving the list empty. With any other
                    // count the parent id stays in the list.
                    if (_SelectedItems.Count == 2 && _SelectedItems.Contains((string)node.ParentNode.Tag))
                    {
                        _SelectedItems.Remove((string)node.ParentNode.Tag);
                    }
                }
                else
                {

                    // Each direct child of a root node is shown again on the left, dropped from
                    // _SelectedItems and hidden on the right.
                    foreach (TreeListNode childnode in node.Nodes)
                    {                        
                        TreeListNode leftNode = leftTreeList.FindNodeByFieldValue("InvisibleParameters", childnode.Tag);
                        leftNode.Visible = true;
                        

                        //remove all of its child nodes
                        if (_SelectedItems.Contains((string)childnode.Tag))
                        {
                            _SelectedItems.Remove((string)childnode.Tag);
                        }



                        childnode.Visible = false;
                    }
                    node.ExpandAll();
                }



                // As on the left, the neighbour is chosen before the node is hidden, next visible
                // first and previous visible otherwise.
                TreeListNode selectedNode = node.NextVisibleNode;

                if (selectedNode == null)
                {
                    selectedNode = node.PrevVisibleNode;
                }

                rightTreeList.Selection.Remove(node);
                node.Visible = false;
                if (_DisplayCheckboxInTreeLists == true)
                {
                    node.Checked = false;
                }

                if (selectedNode != null)
                {
                    rightTreeList.Selection.Add(selectedNode);
                    rightTreeList.SetFocusedNode(selectedNode);
                }



                if (!_LeftCheckedItems.ContainsKey(pair.Key))
                {
                    // The key becomes pending on the left, matching the Checked state set below in
                    // checkbox mode.
                    _LeftCheckedItems.Add(pair.Key, pair.Value);
                }

                TreeListNode leftNode2 = leftTreeList.FindNodeByFieldValue("InvisibleParameters", pair.Key);
                leftNode2.Visible = true;
                
                leftTreeList.SetFocusedNode(leftNode2);
                if (_DisplayCheckboxInTreeLists == true)
                {
                    leftNode2.Checked = true;
                }
                if (leftNode2.ParentNode != null)
                {
                    leftNode2.ParentNode.Visible = true;
                }

                if (_SelectedItems.Contains(pair.Key))
                {
                    // Parent ids are left in _SelectedItems by this step; only the count-of-two
                    // case above removes one.
                    if (!_ItemsParents.Values.Contains(pair.Key)) //don't remove parent nodes
                    {
                        _SelectedItems.Remove(pair.Key);
                    }
                }
            }

            // Cleared once after the loop, for the same reason as in cmdAdd_Click.
            _RightCheckedItems.Clear();

        }

        /// <summary>
        /// While checkboxes are shown, keeps _LeftCheckedItems equal to the set of checked left
        /// nodes. Remove on an absent key just returns false. In list mode the pending set comes
        /// from the selection instead, so ticks are ignored.
        /// </summary>
        private void leftTreeList_AfterCheckNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
        {
            if (_DisplayCheckboxInTreeLists == true)
            {
                if (e.Node.Checked)
                {
                    if (!_LeftCheckedItems.ContainsKey(e.Node.Tag.ToString()))
                    {
                        _LeftCheckedItems.Add(e.Node.Tag.ToString(), e.Node.Id);
                    }

                }
                else
                {
                    _LeftCheckedItems.Remove(e.Node.Tag.ToString());

                }
            }

        }

        /// <summary>
        /// Right-side counterpart of leftTreeList_AfterCheckNode, feeding _RightCheckedItems.
        /// </summary>
        private void rightTreeList_AfterCheckNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
        {
            if (_DisplayCheckboxInTreeLists == true)
            {
                if (e.Node.Checked)
                {
                    if (!_RightCheckedItems.ContainsKey(e.Node.Tag.ToString()))
                    {
                        _RightCheckedItems.Add(e.Node.Tag.ToString(), e.Node.Id);
                    }

                }
                else
                {

                    _RightCheckedItems.Remove(e.Node.Tag.ToString());

                }
            }
        }

        /// <summary>
        /// Makes every left root-level node pending. In checkbox mode the root nodes are checked
        /// and added; in list mode the pending set is reset and each root node is added and
        /// selected. Child nodes are left alone in both modes.
        /// </summary>
        private void cmdSelectAll_Click(object sender, System.EventArgs e)
        {
            leftTreeList.SuspendLayout();
            try
            {

               
                if (_DisplayCheckboxInTreeLists == true)
                {

                    // A null root makes the operation match nodes whose ParentNode is null, which
                    // is the root level.
                    SetCheckedTreeNodesOperation ob = new SetCheckedTreeNodesOperation(null, true);
                    leftTreeList.NodesIterator.DoOperation(ob);

                    foreach (TreeListNode node in ob.CheckedNodes)
                    {
                        if (!_LeftCheckedItems.ContainsKey(node.Tag.ToString()))
                        {
                            _LeftCheckedItems.Add(node.Tag.ToString(), node.Id);
                        }
                    }
                }
                else
                {

                    _LeftCheckedItems.Clear();

                    // leftTreeList.Nodes holds only the root level, so child items are neither
                    // selected nor made pending.
                    foreach (TreeListNode node in leftTreeList.Nodes)
                    {
                        if (node.Tag != null)
                        {

                            if (!_LeftCheckedItems.ContainsKey(node.Tag.ToString()))
                            {
                                _LeftCheckedItems.Add(node.Tag.ToString(), node.Id);
                                leftTreeList.Selection.Add(node);
                            }

                        }
                    }
                }
            }
            finally { leftTreeList.ResumeLayout(); }
        }

        /// <summary>
        /// Clears left pending state. In checkbox mode, root-level nodes are unchecked and their
        /// keys removed, while checked child nodes stay pending; in list mode the whole dictionary
        /// and the selection are cleared.
        /// </summary>
        private void cmdSelectNone_Click(object sender, System.EventArgs e)
        {
            leftTreeList.SuspendLayout();
            try
            {
                if (_DisplayCheckboxInTreeLists == true)
                {

                    SetCheckedTreeNodesOperation ob = new SetCheckedTreeNodesOperation(null, false);
                    leftTreeList.NodesIterator.DoOperation(ob);

                    // CheckedNodes lists every node the operation touched, here the root nodes it
                    // just unchecked, which is why their keys are removed.
                    foreach (TreeListNode node in ob.CheckedNodes)
                    {
                        if (_LeftCheckedItems.ContainsKey(node.Tag.ToString()))
                        {
                            _LeftCheckedItems.Remove(node.Tag.ToString());
                        }
                    }
                }
                else
                {
                    _LeftCheckedItems.Clear();
                    leftTreeList.Selection.Clear();
                }

            }
            finally
            {
                leftTreeList.ResumeLayout();
            }
        }

        /// <summary>
        /// Right-side counterpart of cmdSelectAll_Click, working on the right root level and
        /// _RightCheckedItems.
        /// </summary>
        private void cmdRightSelectAll_Click(object sender, System.EventArgs e)
        {

            rightTreeList.SuspendLayout();
            try
            {

                if (_DisplayCheckboxInTreeLists == true)
                {

                    SetCheckedTreeNodesOperation ob = new SetCheckedTreeNodesOperation(null, true);
                    rightTreeList.NodesIterator.DoOperation(ob);

                    foreach (TreeListNode node in ob.CheckedNodes)
                    {
                        if (!_RightCheckedItems.ContainsKey(node.Tag.ToString()))
                        {
                            _RightCheckedItems.Add(node.Tag.ToString(), node.Id);
                        }
                    }
                }
                else
                {
                    _RightCheckedItems.Clear();

                    foreach (TreeListNode node in rightTreeList.Nodes)
                    {
                        if (node.Tag != null)
                        {
                            if (!_RightCheckedItems.ContainsKey(node.Tag.ToString()))
                            {
                                _RightCheckedItems.Add(node.Tag.ToString(), node.Id);
                                rightTreeList.Selection.Add(node);
                            }
                        }
                    }
                }
            }
            finally
            {
                rightTreeList.ResumeLayout();
            }
        }

        /// <summary>
        /// Right-side counterpart of cmdSelectNone_Click; checked right child nodes stay pending in
        /// checkbox mode.
        /// </summary>
        private void cmdRightSelectNone_Click(object sender, System.EventArgs e)
        {

            rightTreeList.SuspendLayout();

            try
            {
                if (_DisplayCheckboxInTreeLists == true)
                {
                    SetCheckedTreeNodesOperation ob = new SetCheckedTreeNodesOperation(null, false);
                    rightTreeList.NodesIterator.DoOperation(ob);

                    foreach (TreeListNode node in ob.CheckedNodes)
                    {
                        if (_RightCheckedItems.ContainsKey(node.Tag.ToString()))
                        {
                            _RightCheckedItems.Remove(node.Tag.ToString());
                        }
                    }
                }

                else
                {
                    _RightCheckedItems.Clear();
                    rightTreeList.Selection.Clear();
                }
            }
            finally
            {
                rightTreeList.ResumeLayout();
            }
        }

        /// <summary>
        /// In list mode, moves the double-clicked left node to the right at once, without the
        /// pending set. Hits other than a cell or a column are ignored.
        /// </summary>
        private void leftTreeList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (_DisplayCheckboxInTreeLists == false)
            {
                TreeListHitInfo hitInfo = leftTreeList.CalcHitInfo(e.Location);
                TreeListNode node = hitInfo.Node;

                if ((hitInfo.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell || hitInfo.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Column) == false) { return; }

                if (node == null) { return; }

                // An item under a header takes this branch. A root node, or a node whose id is
                // some item's parent, takes the header branch below.
                if (node.ParentNode != null && _ItemsParents.Values.Contains((string)node.Tag) == false)
                {
                    var ob = new GetVisibleNodesOperation(node.ParentNode);
                    leftTreeList.NodesIterator.DoOperation(ob);

                    // The clicked node is still visible, so a count of 1 means it is the header's
                    // last visible child and the header is hidden.
                    if (ob.VisibleNodes.Count == 1)
                    {
                        node.ParentNode.Visible = false;
                    }
                    else
                    {
                        node.ParentNode.Visible = true;
                    }

                    TreeListNode rightSelectedNode = rightTreeList.FindNodeByFieldValue("InvisibleParameters", node.Tag);
                    // The right copy's parent is shown and expanded so the newly visible item can
                    // be seen.
                    rightSelectedNode.ParentNode.Visible = true;
                    rightSelectedNode.ParentNode.ExpandAll();
                    rightSelectedNode.Visible = true;
                    rightTreeList.SetFocusedNode(rightSelectedNode);

                    if (!_SelectedItems.Contains((string)node.Tag))
                    {
                        _SelectedItems.Add((string)node.Tag);
                    }
                    node.Visible = false;                            
                }
                else
                {
                    // Header branch: the right copy is shown, then each ancestor up to the root is
                    // shown. SetFocusedNode runs once per ancestor, so focus ends on the topmost
                    // one.
                    TreeListNode rightNode = rightTreeList.FindNodeByFieldValue("InvisibleParameters", node.Tag);
                    rightNode.Visible = true;

                    TreeListNode parentNode = rightNode.ParentNode;

                    if (rightNode.ParentNode == null)
                    {
                        rightTreeList.SetFocusedNode(rightNode);
                        rightNode.ExpandAll();
                    }

                    while (parentNode != null)
                    {
                        parentNode.Visible = true;
                        rightTreeList.SetFocusedNode(parentNode);
                        parentNode = parentNode.ParentNode;

                    }

                    //hide the left node

                    node.Visible = false;

                    // Collects every descendant of the left node. Each descendant's right copy is
                    // shown, its key added to _SelectedItems and its left copy hidden; the
                    // header's own key is not added.
                    var ob = new CollectChildNodesOperation(node);
                    leftTreeList.NodesIterator.DoOperation(ob);

                    foreach (TreeListNode childNode in ob.ChildNodes)
                    {

                        TreeListNode actualChildNode = rightTreeList.FindNodeByFieldValue("InvisibleParameters", childNode.Tag);
                        actualChildNode.Visible = true;

                        if (!_SelectedItems.Contains((string)childNode.Tag))
                        {
                            _SelectedItems.Add((string)childNode.Tag);
                        }

                        childNode.Visible = false;
                    }
                }
            }

            // This runs outside the list-mode test, so a double-click also drops pending left
            // entries in checkbox mode.
            _LeftCheckedItems.Clear();
        }

        /// <summary>
        /// Right-side counterpart of leftTreeList_MouseDoubleClick, moving a node back to the left
        /// and taking keys out of _SelectedItems.
        /// </summary>
        private void rightTreeList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (_DisplayCheckboxInTreeLists == false)
            {
                TreeListHitInfo hitInfo = rightTreeList.CalcHitInfo(e.Location);

                if ((hitInfo.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell || hitInfo.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Column) == false) { return; }

                TreeListNode node = hitInfo.Node;
                if (node == null) { return; }

                // The test is phrased the other way round from the left handler: root nodes and
                // parent ids take this header branch.
                if (node.ParentNode == null || _ItemsParents.Values.Contains((string)node.Tag))
                {
                    //it is a headernode
                    TreeListNode leftNode = leftTreeList.FindNodeByFieldValue("InvisibleParameters", node.Tag);
                    leftNode.Visible = true;

                    TreeListNode parentNode = leftNode.ParentNode;

                    if (leftNode.ParentNode == null)
                    {
                        leftTreeList.SetFocusedNode(leftNode);
                        leftNode.ExpandAll();
                    }


                    while (parentNode != null)
                    {
                        parentNode.Visible = true;
                        leftTreeList.SetFocusedNode(parentNode);
                        parentNode = parentNode.ParentNode;

                    }

                    //hide the right node

                    node.Visible = false;

                    var ob = new CollectChildNodesOperation(node);
                    rightTreeList.NodesIterator.DoOperation(ob);

                    foreach (TreeListNode childNode in ob.ChildNodes)
                    {

                        TreeListNode actualChildNode = leftTreeList.FindNodeByFieldValue("InvisibleParameters", childNode.Tag);
                        actualChildNode.Visible = true;

                        if (_SelectedItems.Contains((string)childNode.Tag))
                        {
                            _SelectedItems.Remove((string)childNode.Tag);
                        }

                        childNode.Visible = false;
                    }

                    // Unlike the left handler, the header's own key is removed as well;
                    // List.Remove returns false if the key was never there.
                    _SelectedItems.Remove((string)node.Tag);


                }
                else
                {
                    var ob = new GetVisibleNodesOperation(node.ParentNode);
                    rightTreeList.NodesIterator.DoOperation(ob);

                    if (ob.VisibleNodes.Count == 1)
                    {
                        node.ParentNode.Visible = false;
                    }
                    else
                    {
                        node.ParentNode.Visible = true;
                    }

                    TreeListNode leftSelectedNode = leftTreeList.FindNodeByFieldValue("InvisibleParameters", node.Tag);
                    leftSelectedNode.ParentNode.Visible = true;
                    leftSelectedNode.ParentNode.ExpandAll();
                    leftSelectedNode.Visible = true;
                    leftTreeList.SetFocusedNode(leftSelectedNode);
                    node.Visible = false;

                    if (_SelectedItems.Contains((string)node.Tag))
                    {
                        _SelectedItems.Remove((string)node.Tag);
                    }
                }
            }
            // Runs in both modes, as on the left side.
            _RightCheckedItems.Clear();
        }

        /// <summary>
        /// Tree operation that hides every tagged direct child of the given root; a null root
        /// targets the root level.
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

                if (node.Tag != null)
                {

                    if (node.ParentNode == _RootNode)
                    {
                        node.Visible = false;
                    }
                }
            }

            public override Boolean NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Visits the whole tree and collects the direct children of the given root whose Checked
        /// is true.
        /// </summary>
        public class GetCheckedTreeNodesOperation : TreeListOperation
        {
            private TreeListNode _RootNode;
            readonly List<TreeListNode> _CheckedNodes;
            public GetCheckedTreeNodesOperation(TreeListNode RootNode)
            {
                _RootNode = RootNode;
                _CheckedNodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null && node.ParentNode == _RootNode && node.Checked == true)
                {
                    _CheckedNodes.Add(node);
                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get { return _CheckedNodes; }
            }

            public override Boolean NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Sets Checked on each direct child of the given root and records it. CheckedNodes holds
        /// every node touched, whether this call checked or unchecked it.
        /// </summary>
        public class SetCheckedTreeNodesOperation : TreeListOperation
        {
            private TreeListNode _RootNode;
            readonly List<TreeListNode> _CheckedNodes;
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
                {
                    node.Checked = _CheckNodes;
                    _CheckedNodes.Add(node);
                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get { return _CheckedNodes; }
            }

            public override Boolean NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }


        /// <summary>
        /// Applies a list of keys to one tree by matching node Tags. Each matching node is checked
        /// or unchecked and shown or hidden according to the side, and its parent is made visible.
        /// </summary>
        public class SetCheckedSelectedTreeNodesOperation : TreeListOperation
        {
            List<string> _selectedItems;
            readonly List<TreeListNode> _SetNodes;
            private bool _CheckNodes;
            private bool _IsLeftTree;

            public SetCheckedSelectedTreeNodesOperation(List<string> selectedNodeKeys, bool check, bool isLeftTree)
            {
                // The keys are copied, so removing matched keys below never changes the caller's
                // list.
                _selectedItems = new List<string>();
                _SetNodes = new List<TreeListNode>();
                foreach (string key in selectedNodeKeys)
                {
                    _selectedItems.Add(key);
                }
                _CheckNodes = check;
                _IsLeftTree = isLeftTree;
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null && !_SetNodes.Contains(node) && _selectedItems.Contains((string)node.Tag))
                {
                    //ensure the node's parent node is visible
                    TreeListNode parentnode = node.ParentNode;
                    if (parentnode != null)
                    {
                        parentnode.Visible = true;
                    }

                    node.Checked = _CheckNodes;
                    
                    // The four cases: checking hides on the left and shows on the right,
                    // unchecking shows on the left and hides on the right. A preselected item
                    // therefore appears on one side only.
                    if (_CheckNodes == true && _IsLeftTree == true)
                    {
                        node.Visible = false;
                        
                    }
                    else if (_CheckNodes == true && _IsLeftTree == false)
                    {
                        node.Visible = true;
                        
                    }
                    else if (_CheckNodes == false && _IsLeftTree == true)
                    {
                        node.Visible = true;
                        
                    }
                    else if (_CheckNodes == false && _IsLeftTree == false)
                    {
                        node.Visible = false;               
                    }

                    _SetNodes.Add(node);
                    // Removing the key means only the first node met with that tag is handled; the
                    // _SetNodes.Contains test also stops a node from being handled twice.
                    _selectedItems.Remove((string)node.Tag);
                }
            }

            public List<TreeListNode> CheckedNodes
            {
                get { return _SetNodes; }
            }

            public override Boolean NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// For unchecked direct children of the given root, hides them when hideNode is true and
        /// shows them when it is false; checked nodes keep their visibility.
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
                    if (node.ParentNode == _RootNode && _IsHidden == true && node.Checked == false)
                    {
                        node.Visible = false;
                    }
                    if (node.ParentNode == _RootNode && _IsHidden == false && node.Checked == false)
                    {
                        node.Visible = true;
                    }
                }
            }

            public override Boolean NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Collects the direct children of the given root whose Visible is true. The move handlers
        /// use the count to decide whether a header still has anything to show.
        /// </summary>
        public class GetVisibleNodesOperation : TreeListOperation
        {
            private TreeListNode _RootNode;
            readonly List<TreeListNode> _childNodes;

            public GetVisibleNodesOperation(TreeListNode RootNode)
            {
                _RootNode = RootNode;
                _childNodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                if (node != null && node.ParentNode == _RootNode && node.Visible == true)
                {
                    _childNodes.Add(node);
                }
            }

            public override Boolean NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }

            public List<TreeListNode> VisibleNodes
            {
                get { return _childNodes; }
            }
        }


        /// <summary>
        /// Collects every descendant of the given node at any depth through HasAsParent, plus nodes
        /// whose parent's Tag is the same object as the given node's Tag. The given node itself is
        /// not included.
        /// </summary>
        public class CollectChildNodesOperation : TreeListOperation
        {
            TreeListNode parentNode;
            List<TreeListNode> childNodes;

            public CollectChildNodesOperation(TreeListNode parentNode)
            {
                this.parentNode = parentNode;
                childNodes = new List<TreeListNode>();
            }

            public override void Execute(TreeListNode node)
            {
                if (node.ParentNode != null)
                {
                    if (node.ParentNode.Tag == parentNode.Tag || node.HasAsParent(parentNode))
                    {
                        childNodes.Add(node);
                    }
                }
            }

            public List<TreeListNode> ChildNodes
            {
                get { return childNodes; }
            }

            public override Boolean NeedsVisitChildren(TreeListNode node)
            {
                return true;
            }
        }

        /// <summary>
        /// Parameterless delegate type used by the private eRefreshButtons event.
        /// </summary>
        private delegate void RefreshButtons__delegate();

        private event RefreshButtons__delegate eRefreshButtons;

        /// <summary>
        /// Raises eRefreshButtons only when a handler is attached, since invoking a null event
        /// throws NullReferenceException.
        /// </summary>
        private void NotifyRefreshButtons()
        {
            if (eRefreshButtons != null)
                eRefreshButtons();
        }

    }
}
