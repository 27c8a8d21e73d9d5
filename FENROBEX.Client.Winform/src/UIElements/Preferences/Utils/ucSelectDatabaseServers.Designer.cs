namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraTab;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class ucSelectDatabaseServers
    {
        private IContainer components;
        private LabelControl lblDescription;
        private GridControl grdLocalServers;
        private GridView gvLocalServers;
        private XtraTabControl xtraTabControl1;
        private XtraTabPage pageLocalServers;
        private XtraTabPage pageNetworkServers;
        private LabelControl lblLocalServersMessage;
        private GridControl grdNetworkServers;
        private GridView gvNetworkServers;
        private LabelControl lblNetworkServersMessage;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblDescription = new LabelControl();
            this.grdLocalServers = new GridControl();
            this.gvLocalServers = new GridView();
            this.xtraTabControl1 = new XtraTabControl();
            this.pageLocalServers = new XtraTabPage();
            this.lblLocalServersMessage = new LabelControl();
            this.pageNetworkServers = new XtraTabPage();
            this.grdNetworkServers = new GridControl();
            this.gvNetworkServers = new GridView();
            this.lblNetworkServersMessage = new LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.grdLocalServers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLocalServers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.pageLocalServers.SuspendLayout();
            this.pageNetworkServers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdNetworkServers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNetworkServers)).BeginInit();
            this.SuspendLayout();
			this.lblDescription.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(10, 10);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(183, 13);
            this.lblDescription.TabIndex = 18;
            this.lblDescription.Text = "Select a database server from the list...";
            this.grdLocalServers.Dock = DockStyle.Fill;
            this.grdLocalServers.Location = new System.Drawing.Point(0, 0);
            this.grdLocalServers.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grdLocalServers.MainView = this.gvLocalServers;
            this.grdLocalServers.Name = "grdLocalServers";
            this.grdLocalServers.Size = new System.Drawing.Size(389, 246);
            this.grdLocalServers.TabIndex = 22;
            this.grdLocalServers.ViewCollection.AddRange(new BaseView[] {this.gvLocalServers});
            this.grdLocalServers.DoubleClick += new System.EventHandler(this.grdLocalServers_DoubleClick);
            this.grdLocalServers.Click += this.grdLocalServers_AfterRowActivate;
            this.gvLocalServers.Appearance.Empty.BackColor = Color.Transparent;
            this.gvLocalServers.Appearance.Empty.Options.UseBackColor = true;
            this.gvLocalServers.Appearance.Row.BackColor = Color.Transparent;
            this.gvLocalServers.Appearance.Row.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.gvLocalServers.Appearance.Row.Options.UseBackColor = true;
            this.gvLocalServers.Appearance.Row.Options.UseFont = true;
            this.gvLocalServers.GridControl = this.grdLocalServers;
            this.gvLocalServers.Name = "gvLocalServers";
            this.gvLocalServers.OptionsBehavior.Editable = false;
            this.gvLocalServers.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvLocalServers.OptionsView.ShowGroupPanel = false;
            this.xtraTabControl1.Dock = DockStyle.Bottom;
            this.xtraTabControl1.Location = new System.Drawing.Point(0, 29);
            this.xtraTabControl1.LookAndFeel.SkinName = "FENROBEXDefault";
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.pageLocalServers;
            this.xtraTabControl1.Size = new System.Drawing.Size(397, 274);
            this.xtraTabControl1.TabIndex = 23;
            this.xtraTabControl1.TabPages.AddRange(new XtraTabPage[] {this.pageLocalServers, this.pageNetworkServers});
            this.xtraTabControl1.SelectedPageChanged += new TabPageChangedEventHandler(this.xtraTabControl1_SelectedPageChanged);
            this.pageLocalServers.BorderStyle = BorderStyle.None;
            this.pageLocalServers.Controls.Add(this.grdLocalServers);
            this.pageLocalServers.Controls.Add(this.lblLocalServersMessage);
            this.pageLocalServers.Name = "pageLocalServers";
            this.pageLocalServers.Size = new System.Drawing.Size(389, 246);
            this.pageLocalServers.Text = "Local Servers";
            this.lblLocalServersMessage.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.lblLocalServersMessage.Appearance.Options.UseFont = true;
            this.lblLocalServersMessage.Location = new System.Drawing.Point(3, 3);
            this.lblLocalServersMessage.Name = "lblLocalServersMessage";
            this.lblLocalServersMessage.Size = new System.Drawing.Size(9, 13);
            this.lblLocalServersMessage.TabIndex = 23;
            this.lblLocalServersMessage.Text = "...";
            this.pageNetworkServers.BorderStyle = BorderStyle.None;
            this.pageNetworkServers.Controls.Add(this.grdNetworkServers);
            this.pageNetworkServers.Controls.Add(this.lblNetworkServersMessage);
            this.pageNetworkServers.Name = "pageNetworkServers";
            this.pageNetworkServers.Size = new System.Drawing.Size(389, 246);
            this.pageNetworkServers.Text = "Network Servers";
            this.grdNetworkServers.Dock = DockStyle.Fill;
            this.grdNetworkServers.Location = new System.Drawing.Point(0, 0);
            this.grdNetworkServers.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grdNetworkServers.MainView = this.gvNetworkServers;
            this.grdNetworkServers.Name = "grdNetworkServers";
            this.grdNetworkServers.Size = new System.Drawing.Size(389, 246);
            this.grdNetworkServers.TabIndex = 23;
            this.grdNetworkServers.ViewCollection.AddRange(new BaseView[] {this.gvNetworkServers});
            this.grdNetworkServers.DoubleClick += new System.EventHandler(this.grdNetworkServers_DoubleClick);
            this.grdNetworkServers.Click += this.grdNetworkServers_AfterRowActivate;
            this.gvNetworkServers.Appearance.Empty.BackColor = Color.Transparent;
            this.gvNetworkServers.Appearance.Empty.Options.UseBackColor = true;
            this.gvNetworkServers.Appearance.Row.BackColor = Color.Transparent;
            this.gvNetworkServers.Appearance.Row.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.gvNetworkServers.Appearance.Row.Options.UseBackColor = true;
            this.gvNetworkServers.Appearance.Row.Options.UseFont = true;
            this.gvNetworkServers.GridControl = this.grdNetworkServers;
            this.gvNetworkServers.Name = "gvNetworkServers";
            this.gvNetworkServers.OptionsBehavior.Editable = false;
            this.gvNetworkServers.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvNetworkServers.OptionsView.ShowGroupPanel = false;
            this.lblNetworkServersMessage.Appearance.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.lblNetworkServersMessage.Appearance.Options.UseFont = true;
            this.lblNetworkServersMessage.Location = new System.Drawing.Point(3, 3);
            this.lblNetworkServersMessage.Name = "lblNetworkServersMessage";
            this.lblNetworkServersMessage.Size = new System.Drawing.Size(9, 13);
            this.lblNetworkServersMessage.TabIndex = 2;
            this.lblNetworkServersMessage.Text = "...";
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.lblDescription);
            this.Name = "ucSelectDatabaseServers";
            this.Size = new System.Drawing.Size(397, 303);
			((System.ComponentModel.ISupportInitialize)(this.grdLocalServers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvLocalServers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.pageLocalServers.ResumeLayout(false);
            this.pageLocalServers.PerformLayout();
            this.pageNetworkServers.ResumeLayout(false);
            this.pageNetworkServers.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdNetworkServers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvNetworkServers)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
