namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucEventViewerData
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
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.grdEventViewer = new DevExpress.XtraGrid.GridControl();
            this.cmEventViewer = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gvViewer = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdEventViewer)).BeginInit();
            this.cmEventViewer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvViewer)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.grdEventViewer);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(835, 589);
            this.panelControl1.TabIndex = 0;
            // 
            // grdEventViewer
            // 
            this.grdEventViewer.ContextMenuStrip = this.cmEventViewer;
            this.grdEventViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdEventViewer.Location = new System.Drawing.Point(0, 0);
            this.grdEventViewer.MainView = this.gvViewer;
            this.grdEventViewer.Name = "grdEventViewer";
            this.grdEventViewer.Size = new System.Drawing.Size(835, 589);
            this.grdEventViewer.TabIndex = 0;
            this.grdEventViewer.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvViewer});
            // 
            // cmEventViewer
            // 
            this.cmEventViewer.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openFileToolStripMenuItem});
            this.cmEventViewer.Name = "cmEventViewer";
            this.cmEventViewer.Size = new System.Drawing.Size(153, 48);
            // 
            // openFileToolStripMenuItem
            // 
            this.openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
            this.openFileToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.openFileToolStripMenuItem.Text = "Open file";
            this.openFileToolStripMenuItem.Click += new System.EventHandler(this.openFileToolStripMenuItem_Click);
            // 
            // gvViewer
            // 
            this.gvViewer.GridControl = this.grdEventViewer;
            this.gvViewer.Name = "gvViewer";
            this.gvViewer.OptionsBehavior.Editable = false;
            this.gvViewer.OptionsView.ShowIndicator = false;
            this.gvViewer.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gvViewer_RowCellStyle);
            this.gvViewer.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gvViewer_MouseUp);
            this.gvViewer.MouseMove += new System.Windows.Forms.MouseEventHandler(this.gvViewer_MouseMove);
            this.gvViewer.DoubleClick += new System.EventHandler(this.gvViewer_DoubleClick);
            // 
            // ucEventViewerData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.Name = "ucEventViewerData";
            this.Size = new System.Drawing.Size(835, 589);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdEventViewer)).EndInit();
            this.cmEventViewer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvViewer)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraGrid.GridControl grdEventViewer;
        private DevExpress.XtraGrid.Views.Grid.GridView gvViewer;
        private System.Windows.Forms.ContextMenuStrip cmEventViewer;
        private System.Windows.Forms.ToolStripMenuItem openFileToolStripMenuItem;
    }
}
