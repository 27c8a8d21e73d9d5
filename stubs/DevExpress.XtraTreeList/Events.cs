// Stand-in for the DevExpress.XtraTreeList events, options and view info (DevExpress 19.1): no registry
// serves DevExpress and Mono has none. The tree list raises these from its DataGridView events.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public enum HitInfoType { None, Empty, Cell, Column, ColumnEdge, Button, StateImage, SelectImage, NodeCheckBox, RowIndicator, Row, HScrollBar, VScrollBar }
    public enum ScrollVisibility { Never, Always, Auto }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);
    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; private set; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
    public class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) : base(node) { }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public class CellValueChangedEventArgs : NodeEventArgs
    {
        public CellValueChangedEventArgs(TreeListColumn column, TreeListNode node, object value) : base(node) { Column = column; Value = value; }
        public TreeListColumn Column { get; private set; }
        public object Value { get; private set; }
    }

    public delegate void GetCustomNodeCellEditEventHandler(object sender, GetCustomNodeCellEditEventArgs e);
    /// <summary>Lets a handler choose the editor of one cell.</summary>
    public class GetCustomNodeCellEditEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellEditEventArgs(TreeListColumn column, TreeListNode node, RepositoryItem item) : base(node) { Column = column; RepositoryItem = item; }
        public TreeListColumn Column { get; private set; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);
    public class GetCustomNodeCellStyleEventArgs : NodeEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListColumn column, TreeListNode node, AppearanceObject appearance) : base(node) { Column = column; Appearance = appearance; }
        public TreeListColumn Column { get; private set; }
        public AppearanceObject Appearance { get; private set; }
    }

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
    /// <summary>Lets a handler change a cell's text and look before it is drawn, or draw it itself.</summary>
    public class CustomDrawNodeCellEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCellEventArgs(Graphics graphics, Rectangle bounds, TreeListColumn column, TreeListNode node, AppearanceObject appearance, BaseEditViewInfo editViewInfo, string cellText)
            : base(node)
        {
            Graphics = graphics; Bounds = bounds; Column = column; Appearance = appearance; EditViewInfo = editViewInfo; CellText = cellText;
        }
        public Graphics Graphics { get; private set; }
        public Rectangle Bounds { get; private set; }
        public TreeListColumn Column { get; private set; }
        public AppearanceObject Appearance { get; private set; }
        public BaseEditViewInfo EditViewInfo { get; private set; }
        public object CellValue { get { return EditViewInfo == null ? Node.GetValue(Column) : EditViewInfo.EditValue; } }
        public string CellText { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void CustomDrawNodeCheckBoxEventHandler(object sender, CustomDrawNodeCheckBoxEventArgs e);
    public class CustomDrawNodeCheckBoxEventArgs : NodeEventArgs
    {
        public CustomDrawNodeCheckBoxEventArgs(Graphics graphics, Rectangle bounds, TreeListNode node) : base(node) { Graphics = graphics; Bounds = bounds; }
        public Graphics Graphics { get; private set; }
        public Rectangle Bounds { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void CustomDrawNodeImagesEventHandler(object sender, CustomDrawNodeImagesEventArgs e);
    public class CustomDrawNodeImagesEventArgs : NodeEventArgs
    {
        public CustomDrawNodeImagesEventArgs(Graphics graphics, Rectangle bounds, TreeListNode node, int stateImageIndex, int selectImageIndex) : base(node)
        {
            Graphics = graphics; Bounds = bounds; StateImageIndex = stateImageIndex; SelectImageIndex = selectImageIndex;
        }
        public Graphics Graphics { get; private set; }
        public Rectangle Bounds { get; private set; }
        public int StateImageIndex { get; set; }
        public int SelectImageIndex { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);
    public class GetStateImageEventArgs : NodeEventArgs
    {
        public GetStateImageEventArgs(TreeListNode node, int imageIndex) : base(node) { NodeImageIndex = imageIndex; }
        public int NodeImageIndex { get; set; }
    }

    public delegate void BeforeDragNodeEventHandler(object sender, BeforeDragNodeEventArgs e);
    public class BeforeDragNodeEventArgs : NodeEventArgs
    {
        public BeforeDragNodeEventArgs(TreeListNode node) : base(node) { CanDrag = true; }
        public bool CanDrag { get; set; }
    }

    public delegate void CalcNodeDragImageIndexEventHandler(object sender, CalcNodeDragImageIndexEventArgs e);
    /// <summary>Lets a handler choose the drag image shown for the node under the mouse (-1 for none).</summary>
    public class CalcNodeDragImageIndexEventArgs : NodeEventArgs
    {
        public CalcNodeDragImageIndexEventArgs(TreeListNode node, int imageIndex) : base(node) { ImageIndex = imageIndex; }
        public int ImageIndex { get; set; }
    }

    /// <summary>What is at a point of a tree list.</summary>
    public class TreeListHitInfo
    {
        public TreeListHitInfo() { HitInfoType = HitInfoType.None; }
        public HitInfoType HitInfoType { get; internal set; }
        public TreeListNode Node { get; internal set; }
        public TreeListColumn Column { get; internal set; }
        public Rectangle Bounds { get; internal set; }
    }

    // ---- options ----

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TreeListOptionsBase
    {
        internal TreeList Owner { get; set; }
        protected void Set<T>(ref T field, T value) { field = value; Owner?.OnOptionsChanged(); }
    }

    public class TreeListOptionsView : TreeListOptionsBase
    {
        bool showCheckBoxes, showColumns = true, showIndicator = true, showHorzLines = true, showVertLines = true, showRoot = true, autoWidth = true;
        public bool ShowCheckBoxes { get { return showCheckBoxes; } set { Set(ref showCheckBoxes, value); } }
        public bool ShowColumns { get { return showColumns; } set { Set(ref showColumns, value); } }
        public bool ShowIndicator { get { return showIndicator; } set { Set(ref showIndicator, value); } }
        public bool ShowHorzLines { get { return showHorzLines; } set { Set(ref showHorzLines, value); } }
        public bool ShowVertLines { get { return showVertLines; } set { Set(ref showVertLines, value); } }
        public bool ShowRoot { get { return showRoot; } set { Set(ref showRoot, value); } }
        public bool AutoWidth { get { return autoWidth; } set { Set(ref autoWidth, value); } }
    }

    public class TreeListOptionsBehavior : TreeListOptionsBase
    {
        bool editable = true;
        public bool Editable { get { return editable; } set { Set(ref editable, value); } }
        public bool DragNodes { get; set; }
        public bool AllowExpandOnDblClick { get; set; } = true;
        public bool AllowIncrementalSearch { get; set; }
        public bool AutoSelectAllInEditor { get; set; } = true;
        public bool KeepSelectedOnClick { get; set; } = true;
        public bool MoveOnEdit { get; set; } = true;
        public bool ShowEditorOnMouseUp { get; set; }
        public bool EnableFiltering { get; set; }
        public bool ExpandNodeOnDrag { get; set; } = true;
    }

    public class TreeListOptionsSelection : TreeListOptionsBase
    {
        bool multiSelect;
        public bool MultiSelect { get { return multiSelect; } set { Set(ref multiSelect, value); } }
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }

    public class TreeListOptionsMenu : TreeListOptionsBase
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
    }

    /// <summary>The appearances of a tree list's parts.</summary>
    public class TreeListAppearanceCollection
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();

        internal void OnChanged(EventHandler handler)
        {
            foreach (AppearanceObject a in new[] { Row, Empty, EvenRow, FocusedRow, FocusedCell, SelectedRow, HeaderPanel }) a.Changed += handler;
        }
    }
}

namespace DevExpress.XtraTreeList.ViewInfo
{
    /// <summary>How far a node is indented: LevelWidth pixels per level.</summary>
    public class IndentInfo
    {
        internal IndentInfo(int level, int levelWidth) { Level = level; LevelWidth = levelWidth; }
        public int Level { get; private set; }
        public int LevelWidth { get; private set; }
    }

    public class RowInfo
    {
        internal RowInfo(TreeListNode node, int levelWidth) { Node = node; IndentInfo = new IndentInfo(node.Level, levelWidth); }
        public TreeListNode Node { get; private set; }
        public IndentInfo IndentInfo { get; private set; }
    }

    public class RowsInfo
    {
        readonly int levelWidth;
        internal RowsInfo(int levelWidth) { this.levelWidth = levelWidth; }
        public RowInfo this[TreeListNode node] { get { return node == null ? null : new RowInfo(node, levelWidth); } }
    }

    /// <summary>The brushes the tree list draws its lines with.</summary>
    public class TreeListResourceCache
    {
        public Brush TreeLineBrush { get { return SystemBrushes.ControlDark; } }
    }

    /// <summary>The layout of a tree list's rows.</summary>
    public class TreeListViewInfo
    {
        internal TreeListViewInfo(int levelWidth) { RowsInfo = new RowsInfo(levelWidth); RC = new TreeListResourceCache(); }
        public RowsInfo RowsInfo { get; private set; }
        public TreeListResourceCache RC { get; private set; }
    }
}

namespace DevExpress.XtraTreeList.Painter
{
    /// <summary>The images a tree list draws with: the drag images chosen by CalcNodeDragImageIndex.</summary>
    public class TreeListPainter
    {
        public ImageList NodeDragImages { get; } = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
    }
}
