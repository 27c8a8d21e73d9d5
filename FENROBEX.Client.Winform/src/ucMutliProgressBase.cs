/*
 * Base user control that shows per-item progress for a batch operation in a DevExpress grid, with
 * a title label above it. Derived controls call CreateGridColumns to build the layout, fill the
 * grid themselves, and report progress from any thread through UpdateGridView and
 * UpdateDataRowErrorText, which run on the UI thread. A row's error text becomes that row's
 * tooltip, and protected virtual hooks let subclasses add columns and react to selection or cell
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using FENROBEX.Server.Common;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace FENROBEX.Client.Winform
{
    public class ucMutliProgressBase : ucBase
    {
        #region Enum
        /// <summary>
        /// Chooses the grid layout in CreateGridColumns, where only ComponentConfiguration is
        /// handled differently: it gets no selection checkbox column.
        /// </summary>
        public enum Operation
        {
            ComponentConfiguration,
            DeleteSolsaVels,
            DeleteJobs,
            DeletePQZIPFiles,
            DeleteTemplates,
            ResetNotifications,
            DeleteManagersConfigurations
        }
        #endregion

        #region Declarations
        /// <summary>
        /// Operation stored by SetOperation or the two-argument constructor.
        /// </summary>
        protected Operation _Operation;
        /// <summary>
        /// Component map passed in by the caller and kept for derived controls.
        /// </summary>
        protected Dictionary<object, object> _Components;
        private IContainer components;
        /// <summary>
        /// Applied by MaximizeGrid when the control loads; changing HideTitle later has no visible
        /// effect until MaximizeGrid runs again.
        /// </summary>
        protected bool _HideTitle;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        protected DevExpress.XtraGrid.GridControl grdProgress;
        protected DevExpress.XtraGrid.Views.Grid.GridView gvProgress;
        protected DevExpress.XtraEditors.LabelControl lblTitle;
        protected DevExpress.Utils.ToolTipController toolTipController1;
        #endregion

        #region Properties

        /// <summary>
        /// Write-only; the stored value reaches the layout only when a derived control passes
        /// _Operation to CreateGridColumns.
        /// </summary>
        public Operation SetOperation
        {
            set { this._Operation = value; }
        }

        public Dictionary<object, object> Components
        {
            set { this._Components = value; }
        }

        #region Grid properties

        [Category("Behavior"), Description("The text that appears at the top of the grid.")]
        public string GridCaption
        {
            get { return gvProgress.GroupPanelText; }
            set { this.gvProgress.GroupPanelText = value; }
        }

        #endregion

        #region Top Title

        [Category("Behavior"), Description("The title of the control.")]
        public string Title
        {
            get { return this.lblTitle.Text; }
            set { this.lblTitle.Text = value; }
        }

        [Category("Behavior"), Description("Hides the title and maximizes the grid.")]
        public bool HideTitle
        {
            get { return _HideTitle; }
            set { _HideTitle = value; }
        }

        #endregion

        [Category("Behavior"), Description("Shows the group panel text.")]
        public bool ShowGroupPanelText
        {
            get { return gvProgress.OptionsView.ShowGroupPanel;  }
            set { gvProgress.OptionsView.ShowGroupPanel = value; }
        }
        #endregion

        #region Constructor

        public ucMutliProgressBase()
        {
            InitializeComponent();
            _HideTitle = false;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the designer controls exist and HideTitle is
        /// false before the operation and components are stored.
        /// </summary>
        public ucMutliProgressBase(Operation operation, Dictionary<object, object> components)
            : this()
        {
            this._Operation = operation;
            this._Components = components;
        }
        #endregion

        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after base loading, so HideTitle set before the control is shown decides the
            // layout.
            MaximizeGrid();
        }

        /// <summary>
        /// With HideTitle true, the grid fills the control and is brought to the front, covering
        /// the title label. Otherwise the grid goes back to its designer position below the label
        /// at y=27, is sent to the back and keeps its anchors.
        /// </summary>
        protected void MaximizeGrid()
        {
            this.SuspendLayout();
            try
            {
                if (_HideTitle == true)
                {
                    grdProgress.Dock = DockStyle.Fill; 
                    grdProgress.BringToFront();
                }
                else
                {
                    grdProgress.Dock = DockStyle.None; 
                    grdProgress.SendToBack();
                }
            }
            finally
            {                         
                this.ResumeLayout();
            }
        }


        #region Gridview

        /// <summary>
        /// Adds a read-only, non-editable column whose name and field name are the same string, so
        /// it binds to the DataTable column of that name.
        /// </summary>
        protected GridColumn CreateColumn(string name, string translation)
        {
            GridColumn column = gvProgress.Columns.Add();

            column.Name = name.ToString();
            column.Caption = translation;
            column.FieldName = name.ToString();
            // Columns.Count already includes the new column, so the first column added gets index
            // 1, the next 2, and so on; the relative order still matches the order of addition.
            column.VisibleIndex = gvProgress.Columns.Count;
            column.OptionsColumn.ReadOnly = true;
            column.OptionsColumn.AllowEdit = false;

            return column;
        }

        protected virtual void PopulateGridView()
        {
        }

        /// <summary>
        /// Builds columns in a fixed order: a selection checkbox (not for ComponentConfiguration),
        /// then ID, then any subclass columns from OnCreateGridColumns, then Status last. Derived
        /// controls override OnCreateGridColumns, not this method, to keep that order.
        /// </summary>
        protected virtual void CreateGridColumns(Operation operation)
        {
            GridColumn col0ID, col2Result;
            DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit iconColumn;

            switch (operation)
            {
                case Operation.ComponentConfiguration:
                    // do nothing     
                    break;
                default:

                    #region Row selection 

                    GridColumn column = gvProgress.Columns.Add();
                    column.Name = "Selection";
                    column.Caption = "";
                    column.FieldName = "";
                    column.VisibleIndex = gvProgress.Columns.Count;
                    column.OptionsColumn.AllowMove = false;
                    column.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
                    column.OptionsColumn.FixedWidth = true;
                    column.OptionsFilter.AllowFilter = false;

                    // Unbound Boolean column; the checkbox handler writes its value into the
                    // DataRow's "Selection" field, so the bound table must contain a column with
                    // that name.
                    column.UnboundType = DevExpress.Data.UnboundColumnType.Boolean;
                    column.Width = 60;

                    RepositoryItemCheckEdit repItemChkSelection = new RepositoryItemCheckEdit();
                    // Each call creates a new checkbox editor and wires it to
                    // richkSelection_CheckedChanged.
                    repItemChkSelection.CheckedChanged += new EventHandler(this.richkSelection_CheckedChanged);
                    repItemChkSelection.Name = "richkSelection";
                    repItemChkSelection.AutoHeight = false;
                    repItemChkSelection.ValueChecked = true;

                    column.ColumnEdit = repItemChkSelection;

                    #endregion
                    break;
            }

            #region ID column
            col0ID = gvProgress.Columns.Add();
            col0ID.Name = "ID";
            col0ID.Caption = LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_ID");
            col0ID.FieldName = @"ID";
            col0ID.VisibleIndex = gvProgress.Columns.Count;
            col0ID.OptionsColumn.AllowMove = false;
            col0ID.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            col0ID.OptionsColumn.ReadOnly = true;
            col0ID.OptionsColumn.AllowEdit = false;
            col0ID.OptionsFilter.AllowFilter = false;
            #endregion

            OnCreateGridColumns(operation);

            #region Result column
            col2Result = gvProgress.Columns.Add();
            col2Result.Name = "Status";
            col2Result.Caption = LanguagePack.Instance.Translate("Server_MultiProgress_GridColumn_Status");
            col2Result.FieldName = @"Status";
            col2Result.VisibleIndex = gvProgress.Columns.Count;
            col2Result.OptionsColumn.AllowMove = false;
            col2Result.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            col2Result.OptionsColumn.ReadOnly = true;
            col2Result.OptionsColumn.AllowEdit = false;
            col2Result.OptionsColumn.FixedWidth = true;
            col2Result.OptionsFilter.AllowFilter = false;
            // Status cells hold images; the picture editor below stores them as Image objects, and
            // values arrive through UpdateGridView with column "Status".
            col2Result.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            col2Result.Width = 50;

            iconColumn = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            iconColumn.Name = "riiStatus";
            iconColumn.AutoHeight = false;
            iconColumn.PictureStoreMode = DevExpress.XtraEditors.Controls.PictureStoreMode.Image;
            col2Result.ColumnEdit = iconColumn;
            #endregion
        }

        /// <summary>
        /// Hook called between the ID and Status columns so subclass columns appear in the middle.
        /// </summary>
        protected virtual void OnCreateGridColumns(Operation operation){}

        /// <summary>
        /// Called both when the user toggles a checkbox and when UpdateGridView sets "Selection".
        /// </summary>
        protected virtual void OnRepositoryItemCheckedChanged(bool isChecked) { } 

        /// <summary>
        /// Called at the end of every UpdateGridView, whatever the column name, after any base
        /// write has finished.
        /// </summary>
        protected virtual void OnUpdateGridView(DataView view, string column, int row, object value) { }

        #endregion

        #region CallBack methods

        /// <summary>
        /// Acts on the focused row, which is the row whose checkbox was clicked. The new checked
        /// state is copied into row["Selection"] before the hook runs.
        /// </summary>
        private void richkSelection_CheckedChanged(object sender, EventArgs e)
        {
            CheckEdit checkEdit = sender as CheckEdit;

            DataRow row = gvProgress.GetDataRow(gvProgress.FocusedRowHandle);
            row["Selection"] = checkEdit.Checked;

            OnRepositoryItemCheckedChanged(checkEdit.Checked);
        }

        /// <summary>
        /// http://forums.devexpress.com/showthread.php?t=175828
        /// http://community.devexpress.com/forums/p/34235/151387.aspx#151387
        /// </summary>
        protected void toolTipController1_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            //Get datarow with cursor position
            GridHitInfo hitinfo = gvProgress.CalcHitInfo(e.ControlMousePosition);
            // Handles tooltip requests: the grid's ToolTipController raises this event for the
            // object under the mouse.
            DataRow row = gvProgress.GetDataRow(hitinfo.RowHandle);

            // No tooltip appears outside a cell, off a data row, or for a row without error text.
            if ((hitinfo.Column == null) || (row == null)) { return; }
            if (String.IsNullOrEmpty(row.RowError)) { return; }


            string tooltipValue;
            string tooltipTitle = String.Empty;

            tooltipValue = row.RowError;

            if (String.IsNullOrEmpty(tooltipValue)) { return; }

            // Create a SuperToolTip and configure desired appearance.
            DevExpress.Utils.SuperToolTip superTip = new DevExpress.Utils.SuperToolTip();
            //Set links object as a tooltip object. You can get it in event args anytime.
            e.Info = new DevExpress.Utils.ToolTipControlInfo(row, tooltipValue);

            e.Info.SuperTip = superTip;
            e.Info.Title = tooltipTitle;
        }
        #endregion

        #region Multhreading
        protected delegate void UpdateGridView__delegate(DataView view, string column, int row, object value);

        /// <summary>
        /// Safe to call from worker threads: Invoke blocks the caller until the update has run on
        /// the UI thread, so updates happen in call order.
        /// </summary>
        protected void UpdateGridView(DataView view, string column, int row, object value)
        {
            if (InvokeRequired)
            {
                this.Invoke(new UpdateGridView__delegate(UpdateGridView__thread), new object[] { view, column, row, value });
                return;
            }
            UpdateGridView__thread(view, column, row, value);
        }

        /// <summary>
        /// The row argument indexes view.Table.Rows, not the DataView's sorted or filtered order.
        /// For example, row 3 is the fourth row added to the table whatever the grid shows. Only
        /// "Selection" and "Status" are written here; every other column name is left to
        /// OnUpdateGridView.
        /// </summary>
        protected void UpdateGridView__thread(DataView view, string column, int row, object value)
        {
            DataTable table = view.Table;
            switch (column)
            {
                case "Selection":
                case "Status":
                    table.Rows[row][column] = value;
                    if (column == "Selection") 
                    {
                        // The value for "Selection" must be a bool, or this cast throws.
                        OnRepositoryItemCheckedChanged((bool)value);  
                    }
                    break;
            }
            OnUpdateGridView(view, column, row, value);
        }

        protected delegate void UpdateDataRowErrorText__delegate(DataRow row, string value);

        /// <summary>
        /// Marshals to the UI thread like UpdateGridView. The error text becomes the row's tooltip,
        /// and an empty or null value stops the tooltip from appearing.
        /// </summary>
        protected void UpdateDataRowErrorText(DataRow row, string value)
        {
            if (InvokeRequired)
            {
                this.Invoke(new UpdateDataRowErrorText__delegate(UpdateDataRowErrorText__thread), new object[] { row, value });
                return;
            }
            UpdateDataRowErrorText__thread(row, value);
        }
        protected void UpdateDataRowErrorText__thread(DataRow row, string value)
        {
            row.RowError = value;
        }

        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // components owns the tooltip controller, so disposing it also stops the tooltip
            // handler.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grdProgress = new DevExpress.XtraGrid.GridControl();
            this.gvProgress = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.grdProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // grdProgress
            // 
            this.grdProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grdProgress.Location = new System.Drawing.Point(0, 27);
            this.grdProgress.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grdProgress.MainView = this.gvProgress;
            this.grdProgress.Name = "grdProgress";
            this.grdProgress.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCheckEdit1});
            this.grdProgress.Size = new System.Drawing.Size(549, 294);
            this.grdProgress.TabIndex = 0;
            this.grdProgress.ToolTipController = this.toolTipController1;
            this.grdProgress.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvProgress});
            // 
            // gvProgress
            // 
            this.gvProgress.GridControl = this.grdProgress;
            this.gvProgress.GroupPanelText = "Check the components you wish to delete.";
            this.gvProgress.Name = "gvProgress";
            this.gvProgress.OptionsCustomization.AllowColumnMoving = false;
            this.gvProgress.OptionsCustomization.AllowFilter = false;
            this.gvProgress.OptionsCustomization.AllowSort = false;
            this.gvProgress.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gvProgress.OptionsView.ShowIndicator = false;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // toolTipController1
            // 
            this.toolTipController1.AutoPopDelay = 7000;
            this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);
            // 
            // lblTitle
            // 
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.Options.UseFont = true;
            this.lblTitle.Location = new System.Drawing.Point(10, 10);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(49, 13);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "Progress";
            // 
            // ucMutliProgressBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.grdProgress);
            this.Name = "ucMutliProgressBase";
            this.Size = new System.Drawing.Size(549, 321);
            ((System.ComponentModel.ISupportInitialize)(this.grdProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #endregion

    }

}
