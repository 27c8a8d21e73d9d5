namespace FENROBEX.Client.Winform.UIElements.Main.Containers
{
    partial class ucTreeContainer
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucTreeContainer));
            this.treeList = new FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList();
            this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            this.dockManager1 = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.Map = new FENROBEX.Client.Winform.UIElements.Main.Map.ucMap();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
            this.splitContainerControl1.Panel1.Controls.Add(this.treeList);
            this.splitContainerControl1.Panel2.Controls.Add(this.Map);
            this.splitContainerControl1.SplitterPosition = 869;
            this.splitContainerControl1.SplitGroupPanelCollapsing += new DevExpress.XtraEditors.SplitGroupPanelCollapsingEventHandler(this.splitContainerControl1_SplitGroupPanelCollapsing);
            // 
            // treeList
            // 
            this.treeList.AllowDragAndDrop = true;
            this.treeList.AutoRefreshInterval = 1000;
            this.treeList.AutoSize = true;
            this.treeList.CurrentTreeListView = FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList.TreeListView.NodesSitesView;
            this.treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeList.IsErrorLoadingTree = false;
            this.treeList.IsParentLockOpen = false;
            this.treeList.IsSingleColumnTree = false;
            this.treeList.Location = new System.Drawing.Point(0, 0);
            this.treeList.Name = "treeList";
            this.treeList.ObjectsToHide = ((System.Collections.Generic.HashSet<FENROBEX.Client.Winform.Utils.TreeObject.TreeNodeType>)(resources.GetObject("treeList.ObjectsToHide")));
            this.treeList.RefreshInterval = 1000;
            this.treeList.RootComponent = null;
            this.treeList.SetGroupPanelBorder = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.treeList.ShowCheckboxes = false;
            this.treeList.ShowColumnHeaders = true;
            this.treeList.Size = new System.Drawing.Size(869, 582);
            this.treeList.TabIndex = 0;
            // 
            // barAndDockingController1
            // 
            this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
            // 
            // dockManager1
            // 
            this.dockManager1.Controller = this.barAndDockingController1;
            this.dockManager1.Form = this;
            this.dockManager1.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "System.Windows.Forms.StatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl"});
            // 
            // Map
            // 
            this.Map.AllowItemsDragNDrop = false;
            this.Map.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Map.Location = new System.Drawing.Point(0, 0);
            this.Map.Name = "Map";
            this.Map.Size = new System.Drawing.Size(5, 582);
            this.Map.TabIndex = 0;
            // 
            // ucTreeContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucTreeContainer";
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region Children Controls
        private FENROBEX.Client.Winform.UIElements.Main.TreeList.ucMainTreeList treeList;
        private DevExpress.XtraBars.BarAndDockingController barAndDockingController1;
        private DevExpress.XtraBars.Docking.DockManager dockManager1;
        private FENROBEX.Client.Winform.UIElements.Main.Map.ucMap Map;
        #endregion



    }
}
