using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using static FENROBEX.Client.Winform.Utils.TreeObject;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace FENROBEX.Client.Winform.UIElements.Main.TreeList
{
    public partial class ucMainTreeList : System.Windows.Forms.UserControl
    {
        #region Private Constants
        /// <summary>
        /// Defines the default interval at which the tree will refresh itself.
        /// </summary>
        protected const int DEFAULT_REFRESH_INTERVAL = 1000;

        /// <summary>
        /// Defines the minimum interval at which the tree can refresh itself.
        /// </summary>
        protected const int MINIMUM_REFRESH_INTERVAL = 250;
        #endregion
        #region  Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        #endregion
        #region Component Designer generated code

        protected DevExpress.XtraTreeList.TreeList treeList;
        protected DevExpress.XtraEditors.LookUpEdit cboFilter;
        protected DevExpress.XtraEditors.LookUpEdit cboView;
        protected DevExpress.XtraEditors.LabelControl lblComponentListMessage;
        protected System.Windows.Forms.Panel panelControls;
        protected System.Windows.Forms.Button cmdListView;
        protected System.Windows.Forms.Button cmdLogicalTreeView;
        protected System.Windows.Forms.Button cmdPhysicalTreeView;
        protected System.Windows.Forms.Button cmdRefresh;
        protected System.Windows.Forms.ContextMenuStrip cmStripTreeView;
        protected DevExpress.Utils.ToolTipController toolTipController1;
        protected DevExpress.XtraEditors.SimpleButton cmdAddColumn;
        protected DevExpress.XtraEditors.GroupControl grpComponentsList;
        protected System.Windows.Forms.Panel pnlComponentsList;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucMainTreeList));
            this.treeList = new DevExpress.XtraTreeList.TreeList();
            this.cmStripTreeView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.panelControls = new System.Windows.Forms.Panel();
            this.cboView = new DevExpress.XtraEditors.LookUpEdit();
            this.cboFilter = new DevExpress.XtraEditors.LookUpEdit();
            this.cmdAddColumn = new DevExpress.XtraEditors.SimpleButton();
            this.cmdListView = new System.Windows.Forms.Button();
            this.cmdLogicalTreeView = new System.Windows.Forms.Button();
            this.cmdPhysicalTreeView = new System.Windows.Forms.Button();
            this.cmdRefresh = new System.Windows.Forms.Button();
            this.grpComponentsList = new DevExpress.XtraEditors.GroupControl();
            this.lblComponentListMessage = new DevExpress.XtraEditors.LabelControl();
            this.pnlComponentsList = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
            this.panelControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboView.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboFilter.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpComponentsList)).BeginInit();
            this.grpComponentsList.SuspendLayout();
            this.pnlComponentsList.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeList
            // 
            this.treeList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.treeList.Appearance.Empty.BackColor = System.Drawing.SystemColors.Control;
            this.treeList.Appearance.Empty.BackColor2 = System.Drawing.SystemColors.Control;
            this.treeList.Appearance.Empty.ForeColor = System.Drawing.Color.Black;
            this.treeList.Appearance.Empty.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.treeList.Appearance.Empty.Options.UseBackColor = true;
            this.treeList.Appearance.Empty.Options.UseForeColor = true;
            this.treeList.Appearance.EvenRow.BackColor = System.Drawing.Color.White;
            this.treeList.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(196)))), ((int)(((byte)(68)))));
            this.treeList.Appearance.FocusedCell.BorderColor = System.Drawing.Color.White;
            this.treeList.Appearance.FocusedCell.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.treeList.Appearance.FocusedCell.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(54)))), ((int)(((byte)(54)))), ((int)(((byte)(54)))));
            this.treeList.Appearance.FocusedCell.Options.UseBackColor = true;
            this.treeList.Appearance.FocusedCell.Options.UseBorderColor = true;
            this.treeList.Appearance.FocusedCell.Options.UseFont = true;
            this.treeList.Appearance.FocusedCell.Options.UseForeColor = true;
            this.treeList.Appearance.FocusedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.treeList.Appearance.FocusedRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.treeList.Appearance.FocusedRow.ForeColor = System.Drawing.Color.Black;
            this.treeList.Appearance.FocusedRow.Options.UseBackColor = true;
            this.treeList.Appearance.FocusedRow.Options.UseFont = true;
            this.treeList.Appearance.FocusedRow.Options.UseForeColor = true;
            this.treeList.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.treeList.Appearance.HeaderPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.treeList.Appearance.Row.BackColor = System.Drawing.SystemColors.Control;
            this.treeList.Appearance.Row.BackColor2 = System.Drawing.SystemColors.Control;
            this.treeList.Appearance.Row.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeList.Appearance.Row.Options.UseBackColor = true;
            this.treeList.Appearance.Row.Options.UseFont = true;
            this.treeList.Appearance.SelectedRow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.treeList.Appearance.SelectedRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.treeList.Appearance.SelectedRow.ForeColor = System.Drawing.Color.Black;
            this.treeList.Appearance.SelectedRow.Options.UseBackColor = true;
            this.treeList.Appearance.SelectedRow.Options.UseFont = true;
            this.treeList.Appearance.SelectedRow.Options.UseForeColor = true;
            this.treeList.ContextMenuStrip = this.cmStripTreeView;
            this.treeList.HorzScrollVisibility = DevExpress.XtraTreeList.ScrollVisibility.Never;
            this.treeList.Location = new System.Drawing.Point(5, 5);
            this.treeList.LookAndFeel.SkinName = "FENROBEXDefault";
            this.treeList.Name = "treeList";
            this.treeList.OptionsBehavior.AllowExpandOnDblClick = false;
            this.treeList.OptionsBehavior.AutoSelectAllInEditor = false;
            this.treeList.OptionsBehavior.DragNodes = true;
            this.treeList.OptionsBehavior.KeepSelectedOnClick = false;
            this.treeList.OptionsMenu.EnableColumnMenu = false;
            this.treeList.OptionsMenu.EnableFooterMenu = false;
            this.treeList.Size = new System.Drawing.Size(560, 566);
            this.treeList.TabIndex = 4;
            this.treeList.ToolTipController = this.toolTipController1;
            this.treeList.CustomNodeCellEdit += new DevExpress.XtraTreeList.GetCustomNodeCellEditEventHandler(treeList_CustomNodeCellEdit);
            this.treeList.NodeCellStyle += new DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler(treeList_NodeCellStyle);
            this.treeList.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(treeList_AfterCheckNode);
            this.treeList.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(treeList_FocusedNodeChanged);
            this.treeList.CustomDrawNodeCheckBox += new DevExpress.XtraTreeList.CustomDrawNodeCheckBoxEventHandler(treeList_CustomDrawNodeCheckBox);
            this.treeList.DragDrop += new System.Windows.Forms.DragEventHandler(treeList_DragDrop);
            this.treeList.KeyDown += new System.Windows.Forms.KeyEventHandler(treeList_KeyDown);
            this.treeList.MouseDown += new System.Windows.Forms.MouseEventHandler(treeList_MouseDown);
            this.treeList.MouseLeave += new System.EventHandler(treeList_MouseLeave);
            this.treeList.MouseUp += new System.Windows.Forms.MouseEventHandler(treeList_MouseUp);
            // 
            // cmStripTreeView
            // 
            this.cmStripTreeView.Name = "contextMenuStripTreeView";
            this.cmStripTreeView.Size = new System.Drawing.Size(61, 4);
            // 
            // toolTipController1
            // 
            this.toolTipController1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(225)))), ((int)(((byte)(245)))));
            this.toolTipController1.Appearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(225)))), ((int)(((byte)(245)))));
            this.toolTipController1.Appearance.BorderColor = System.Drawing.Color.Transparent;
            this.toolTipController1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolTipController1.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.toolTipController1.Appearance.Options.UseBackColor = true;
            this.toolTipController1.Appearance.Options.UseBorderColor = true;
            this.toolTipController1.Appearance.Options.UseFont = true;
            this.toolTipController1.AutoPopDelay = 600000;
            this.toolTipController1.CloseOnClick = DevExpress.Utils.DefaultBoolean.True;
            this.toolTipController1.InitialDelay = 750;
            this.toolTipController1.ReshowDelay = 750;
            this.toolTipController1.Rounded = true;
            this.toolTipController1.ToolTipType = DevExpress.Utils.ToolTipType.Standard;
            this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(toolTipController1_GetActiveObjectInfo);
            this.toolTipController1.BeforeShow += new DevExpress.Utils.ToolTipControllerBeforeShowEventHandler(toolTipController1_BeforeShow);
            // 
            // panelControls
            // 
            this.panelControls.Controls.Add(this.cboView);
            this.panelControls.Controls.Add(this.cboFilter);
            this.panelControls.Controls.Add(this.cmdAddColumn);
            this.panelControls.Controls.Add(this.cmdListView);
            this.panelControls.Controls.Add(this.cmdLogicalTreeView);
            this.panelControls.Controls.Add(this.cmdPhysicalTreeView);
            this.panelControls.Controls.Add(this.cmdRefresh);
            this.panelControls.Location = new System.Drawing.Point(-200, -146);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(560, 31);
            this.panelControls.TabIndex = 2;
            this.panelControls.Visible = false;
            // 
            // cboView
            // 
            this.cboView.Location = new System.Drawing.Point(369, 8);
            this.cboView.Name = "cboView";
            this.cboView.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboView.Properties.Appearance.Options.UseFont = true;
            this.cboView.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboView.Properties.DisplayMember = "Text";
            this.cboView.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboView.Properties.NullText = "";
            this.cboView.Properties.ValueMember = "Key";
            this.cboView.Size = new System.Drawing.Size(115, 19);
            this.cboView.TabIndex = 7;
            // 
            // cboFilter
            // 
            this.cboFilter.Location = new System.Drawing.Point(246, 8);
            this.cboFilter.Name = "cboFilter";
            this.cboFilter.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboFilter.Properties.Appearance.Options.UseFont = true;
            this.cboFilter.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboFilter.Properties.DisplayMember = "Text";
            this.cboFilter.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cboFilter.Properties.NullText = "";
            this.cboFilter.Properties.ValueMember = "Key";
            this.cboFilter.Size = new System.Drawing.Size(115, 19);
            this.cboFilter.TabIndex = 6;
            // 
            // cmdAddColumn
            // 
            this.cmdAddColumn.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdAddColumn.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAddColumn.Appearance.Options.UseFont = true;
            this.cmdAddColumn.Location = new System.Drawing.Point(485, 5);
            this.cmdAddColumn.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdAddColumn.Name = "cmdAddColumn";
            this.cmdAddColumn.Size = new System.Drawing.Size(75, 23);
            this.cmdAddColumn.TabIndex = 5;
            this.cmdAddColumn.Text = "Add Column";
            // 
            // cmdListView
            // 
            this.cmdListView.Image = ((System.Drawing.Image)(resources.GetObject("cmdListView.Image")));
            this.cmdListView.Location = new System.Drawing.Point(535, 4);
            this.cmdListView.Name = "cmdListView";
            this.cmdListView.Size = new System.Drawing.Size(23, 24);
            this.cmdListView.TabIndex = 1;
            this.cmdListView.UseVisualStyleBackColor = true;
            this.cmdListView.Visible = false;
            // 
            // cmdLogicalTreeView
            // 
            this.cmdLogicalTreeView.ImageIndex = 1;
            this.cmdLogicalTreeView.Location = new System.Drawing.Point(558, 4);
            this.cmdLogicalTreeView.Name = "cmdLogicalTreeView";
            this.cmdLogicalTreeView.Size = new System.Drawing.Size(23, 24);
            this.cmdLogicalTreeView.TabIndex = 1;
            this.cmdLogicalTreeView.UseVisualStyleBackColor = true;
            this.cmdLogicalTreeView.Visible = false;
            // 
            // cmdPhysicalTreeView
            // 
            this.cmdPhysicalTreeView.Image = ((System.Drawing.Image)(resources.GetObject("cmdPhysicalTreeView.Image")));
            this.cmdPhysicalTreeView.Location = new System.Drawing.Point(512, 4);
            this.cmdPhysicalTreeView.Name = "cmdPhysicalTreeView";
            this.cmdPhysicalTreeView.Size = new System.Drawing.Size(23, 24);
            this.cmdPhysicalTreeView.TabIndex = 1;
            this.cmdPhysicalTreeView.UseVisualStyleBackColor = true;
            this.cmdPhysicalTreeView.Visible = false;
            // 
            // cmdRefresh
            // 
            this.cmdRefresh.Image = ((System.Drawing.Image)(resources.GetObject("cmdRefresh.Image")));
            this.cmdRefresh.Location = new System.Drawing.Point(5, 3);
            this.cmdRefresh.Name = "cmdRefresh";
            this.cmdRefresh.Size = new System.Drawing.Size(24, 24);
            this.cmdRefresh.TabIndex = 1;
            this.cmdRefresh.UseVisualStyleBackColor = true;
            this.cmdRefresh.Click += new System.EventHandler(this.cmdRefresh_Click);
            // 
            // grpComponentsList
            // 
            this.grpComponentsList.Controls.Add(this.treeList);
            this.grpComponentsList.Controls.Add(this.lblComponentListMessage);
            this.grpComponentsList.Controls.Add(this.panelControls);
            this.grpComponentsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpComponentsList.Location = new System.Drawing.Point(0, 0);
            this.grpComponentsList.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpComponentsList.LookAndFeel.UseWindowsXPTheme = true;
            this.grpComponentsList.Name = "grpComponentsList";
            this.grpComponentsList.ShowCaption = false;
            this.grpComponentsList.Size = new System.Drawing.Size(570, 577);
            this.grpComponentsList.TabIndex = 5;
            // 
            // lblComponentListMessage
            // 
            this.lblComponentListMessage.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblComponentListMessage.Appearance.Options.UseFont = true;
            this.lblComponentListMessage.Location = new System.Drawing.Point(10, 10);
            this.lblComponentListMessage.Name = "lblComponentListMessage";
            this.lblComponentListMessage.Size = new System.Drawing.Size(43, 13);
            this.lblComponentListMessage.TabIndex = 3;
            this.lblComponentListMessage.Text = "Message";
            this.lblComponentListMessage.Visible = false;
            // 
            // pnlComponentsList
            // 
            this.pnlComponentsList.Controls.Add(this.grpComponentsList);
            this.pnlComponentsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlComponentsList.Location = new System.Drawing.Point(0, 0);
            this.pnlComponentsList.Name = "pnlComponentsList";
            this.pnlComponentsList.Size = new System.Drawing.Size(570, 577);
            this.pnlComponentsList.TabIndex = 6;
            // 
            // ucMainTreeList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pnlComponentsList);
            this.DoubleBuffered = true;
            this.Name = "ucMainTreeList";
            this.Size = new System.Drawing.Size(570, 577);
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
            this.panelControls.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cboView.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboFilter.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpComponentsList)).EndInit();
            this.grpComponentsList.ResumeLayout(false);
            this.grpComponentsList.PerformLayout();
            this.pnlComponentsList.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region Control Properties
        /// <summary>
        /// The root component of the fenrobex tree structure.
        /// </summary>
        public FENROBEX.Client.Winform.Utils.SolsaVelRecord RootComponent
        {
            get
            {
                return _RootComponent;
            }
            set
            {
                _RootComponent = value;
            }
        }

        /// <summary>
        /// Gets a dictionary containing the selected nodes
        /// </summary>
        public Dictionary<string, string> SelectedNodes
        {
            get
            {
                return _SelectedNodes;
            }
        }


        /// <summary>
        /// Gets/sets the TreeListView to be shown - default is NodesSitesView.
        /// When IsSingleColumnTree = true will be SingleSiteNodes.
        /// </summary>
        public TreeListView CurrentTreeListView
        {
            get
            {
                return _CurrentTreeListView;
            }
            set
            {
                _CurrentTreeListView = value;
            }
        }


        /// <summary>
        /// Get/sets the time (in millisecs) at which the TreeList will refresh itself.
        /// </summary>
        public int RefreshInterval
        {
            get
            {
                return this._RefreshTimer.Interval;
            }
            set
            {
                this._RefreshTimer.Stop();
                this._RefreshTimer.Interval = value;
                this._RefreshTimer.Start();
            }
        }


        /// <summary>
        /// Inidicates whether TreeList is loading or not
        /// </summary>
        public bool IsTreeListLoading
        {
            get
            {
                return this._IsTreeListLoading;
            }
        }

        /// <summary>
        /// Indicates whether the parent of this UIElement is Open.
        /// Useful in determining when to start refreshing the tree.
        /// </summary>
        public bool IsParentLockOpen
        {
            get
            {
                return this._IsParentLockOpen;
            }
            set
            {
                this._IsParentLockOpen = value;
            }
        }

        /// <summary>
        /// Indicates whether or not there was an exception loading the tree.
        /// </summary>
        public bool IsErrorLoadingTree
        {
            get
            {
                return this._IsErrorLoadingTree;
            }
            set
            {
                this._IsErrorLoadingTree = value;
                // If the error has been set from external func, notify the properties GUI
                if (this._IsErrorLoadingTree)
                {
                    NotifyErrorLoadingTree();
                }
            }
        }


        /// <summary>
        /// Gets a value indicating whether the treelist is empty
        /// </summary>
        public bool IsTreeEmpty
        {
            get
            {
                return this.treeList.Nodes.Count == 0;
            }
        }


        /// <summary>
        /// Used to hide objects (HashSet<TreeNodeType.Component | TreeNodeType.SMS | TreeNodeType.DataCollector>) from TreeList.
        /// </summary>
        public HashSet<TreeNodeType> ObjectsToHide
        {
            get
            {
                return _ObjectsToHide;
            }
            set
            {
                this._ObjectsToHide = value;
            }
        }


        /// <summary>
        /// Shows or hides the column headers.
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("Enables or disables the Drag N Drop action.")]
        public bool ShowColumnHeaders
        {
            get
            {
                return this.treeList.OptionsView.ShowColumns;
            }
            set
            {
                this.treeList.OptionsView.ShowColumns = value;
            }
        }



        /// <summary>
        /// Enables or disables the Drag N Drop action.
        /// </summary>
        [System.ComponentModel.Description("Enables or disables the Drag N Drop action.")]
        [System.ComponentModel.Category("Behavior")]
        public bool AllowDragAndDrop
        {
            get
            {
                return this.treeList.OptionsBehavior.DragNodes;
            }
            set
            {
                this.treeList.OptionsBehavior.DragNodes = value;
            }
        }




        /// <summary>
        /// Defines whether or not the treelist will display one or more columns
        /// </summary>
        [System.ComponentModel.Description("Defines whether or not the treelist will display one or more columns")]
        [System.ComponentModel.Category("Behavior")]
        public bool IsSingleColumnTree
        {
            get
            {
                return _IsSingleColumnTree;
            }
            set
            {
                _IsSingleColumnTree = value;
            }
        }


        /// <summary>
        /// Defines whether or not the treelist will display checkboxes near each node
        /// </summary>
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("Defines whether or not the treelist will display checkboxes near each node")]
        public bool ShowCheckboxes
        {
            get
            {
                return this.treeList.OptionsView.ShowCheckBoxes;
            }
            set
            {
                this.treeList.OptionsView.ShowCheckBoxes = value;
            }
        }



        /// <summary>
        /// Sets the border style of the group panel
        /// </summary>
        [System.ComponentModel.Description("Sets the border style of the group panel")]
        [System.ComponentModel.Category("Behavior")]
        public DevExpress.XtraEditors.Controls.BorderStyles SetGroupPanelBorder
        {
            get
            {
                return this.grpComponentsList.BorderStyle;
            }
            set
            {
                this.grpComponentsList.BorderStyle = value;
            }
        }
        #endregion
        #region Fields
        private Dictionary<ColumnHeaders, ColumnBase> _Columns;
        private Dictionary<string, List<TreeListNode>> _NodesByPhysicalNameIndex;
        private Dictionary<string, string> _SelectedNodes;
        private HashSet<string> _CheckedNodes;
        private TreeListView _CurrentTreeListView;
        private ImageList _StateImageList;
        private ImageList _SelectImageList;
        private System.Windows.Forms.Timer _RefreshTimer;
        private bool _IsAutoRefreshEnabled;
        private bool _IsTreeListLoading;
        private bool _IsErrorLoadingTree;
        private HashSet<TreeNodeType> _ObjectsToHide;
        private System.Windows.Forms.SortOrder _TreeListSort;
        private ColumnHeaders _SortedColumn;
        private bool _IsSingleColumnTree;
        private bool _IsRefreshInProgress;
        private bool _IsUnselectedVisible;
        private FENROBEX.Client.Winform.Utils.SolsaVelRecord _RootComponent;
        private bool _IsParentLockOpen;
        private Dictionary<string, bool> _ComponentsLoginStatus;
        private System.Collections.Specialized.StringCollection _VisibleComponents;
        private RepositoryItemTextEdit _DefaultColumnTextEdit;
        private RepositoryItemProgressBar _DefaultColumnProgressBarEdit;

        private object _RefreshSync = new object();

        // Used for locking the TreeListNode object
        private object _ObjectSync = new object();
        #endregion
        #region Constructor
        /// <summary>
        /// Initializes this control.
        /// </summary>
        public ucMainTreeList()
        {
            InitializeComponent();

            ///////////////////////
            // Initialize Members
            ///////////////////////

            this._RefreshTimer = new Timer();
            this._RootComponent = null;
            this._IsTreeListLoading = true;
            this.IsErrorLoadingTree = false;
            this._IsSingleColumnTree = false;
            this._IsParentLockOpen = false;

            this._Columns = new Dictionary<ColumnHeaders, ColumnBase>();
            this._NodesByPhysicalNameIndex = new Dictionary<string, List<TreeListNode>>();
            this._ObjectsToHide = new HashSet<TreeNodeType>();
            this._ComponentsLoginStatus = new Dictionary<string, bool>();

            this._DefaultColumnTextEdit = new RepositoryItemTextEdit();
            this._StateImageList = new ImageList();
            this._SelectImageList = new ImageList();
            this.treeList.StateImageList = this._StateImageList;

            this._TreeListSort = SortOrder.None;

            this.treeList.OptionsView.ShowIndicator = false;
            this.treeList.OptionsBehavior.EnableFiltering = false;
            this.treeList.OptionsBehavior.ShowEditorOnMouseUp = false;
            this.treeList.OptionsBehavior.AutoSelectAllInEditor = false;
            this.treeList.OptionsBehavior.KeepSelectedOnClick = false;
            this.treeList.OptionsSelection.MultiSelect = true;
            this.treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeList.OptionsSelection.EnableAppearanceFocusedRow = true;

            this.treeList.OptionsView.ShowCheckBoxes = false;

            this._SelectedNodes = new Dictionary<string, string>();
            this._CheckedNodes = new HashSet<string>();

            this._IsUnselectedVisible = true;

            this._VisibleComponents = new System.Collections.Specialized.StringCollection();

            this.cboFilter.Visible = false;
            this.cboView.Visible = false;
            this.cmdAddColumn.Visible = false;
            this.cmdRefresh.Visible = false;

            this.panelControls.Visible = false;
            this.panelControls.SendToBack();

            // Configure events
            this.treeList.BeforeDragNode += new BeforeDragNodeEventHandler(treeList_BeforeDragNode);
            this.treeList.MouseDoubleClick += new MouseEventHandler(treeList_MouseDoubleClick);
            this.treeList.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(treeList_CustomDrawNodeCell);
            this.treeList.CalcNodeDragImageIndex += new CalcNodeDragImageIndexEventHandler(treeList_CalcNodeDragImageIndex);
            this.treeList.GetStateImage += new GetStateImageEventHandler(treeList_GetStateImage);

            SuspendLayout();
            this.treeList.BeginUnboundLoad();
            try
            {
                ////////////////////
                // Configure UI
                ////////////////////

                this.treeList.BringToFront();

                LoadImages();
                CreateTreeListCols();

                if (!_IsSingleColumnTree)
                {
                    SwitchViewInTreeList(TreeListView.NodesSitesView);
                }
                else
                {
                    SwitchViewInTreeList(TreeListView.SingleSiteNodes);
                }
            }
            finally
            {
                treeList.EndUnboundLoad();
                ResumeLayout();
            }
        }


        /// <summary>
        /// Initializes this control.
        /// </summary>
        /// <param name="component">The root component of the tree structure.</param>
        public ucMainTreeList(FENROBEX.Client.Winform.Utils.SolsaVelRecord component)
            : this()
        {
            _RootComponent = component;
        }
        #endregion
    }
}
