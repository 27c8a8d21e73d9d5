namespace FENROBEX.Client.Winform
{
    partial class ucDebugModeConsole
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.grpDebugFeatures = new DevExpress.XtraEditors.GroupControl();
            this.grpUI = new System.Windows.Forms.GroupBox();
            this.chkEnableTimeUpdate = new DevExpress.XtraEditors.CheckEdit();
            this.chkEnableNotificationsCheckup = new DevExpress.XtraEditors.CheckEdit();
            this.chkEnableTreelistRefresh = new DevExpress.XtraEditors.CheckEdit();
            this.grpRepository = new System.Windows.Forms.GroupBox();
            this.chkEnableUpdateStatuses = new DevExpress.XtraEditors.CheckEdit();
            this.chkEnableRepository = new DevExpress.XtraEditors.CheckEdit();
            this.chkRefreshManagerStatus = new DevExpress.XtraEditors.CheckEdit();
            this.chkRefreshServerStatus = new DevExpress.XtraEditors.CheckEdit();
            this.chkRefreshComponentsStatus = new DevExpress.XtraEditors.CheckEdit();
            this.chkRefreshComponents = new DevExpress.XtraEditors.CheckEdit();
            this.chkRefreshServer = new DevExpress.XtraEditors.CheckEdit();
            this.chkComponentsRefresh = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.grpDebugFeatures)).BeginInit();
            this.grpDebugFeatures.SuspendLayout();
            this.grpUI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableTimeUpdate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableNotificationsCheckup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableTreelistRefresh.Properties)).BeginInit();
            this.grpRepository.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableUpdateStatuses.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableRepository.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshManagerStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshServerStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshComponentsStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshComponents.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshServer.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkComponentsRefresh.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpDebugFeatures
            // 
            this.grpDebugFeatures.Controls.Add(this.grpUI);
            this.grpDebugFeatures.Controls.Add(this.grpRepository);
            this.grpDebugFeatures.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpDebugFeatures.Location = new System.Drawing.Point(0, 0);
            this.grpDebugFeatures.Name = "grpDebugFeatures";
            this.grpDebugFeatures.Size = new System.Drawing.Size(424, 373);
            this.grpDebugFeatures.TabIndex = 0;
            this.grpDebugFeatures.Text = "Debug Features";
            // 
            // grpUI
            // 
            this.grpUI.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpUI.Controls.Add(this.chkEnableTimeUpdate);
            this.grpUI.Controls.Add(this.chkEnableNotificationsCheckup);
            this.grpUI.Controls.Add(this.chkEnableTreelistRefresh);
            this.grpUI.Location = new System.Drawing.Point(13, 264);
            this.grpUI.Name = "grpUI";
            this.grpUI.Size = new System.Drawing.Size(396, 102);
            this.grpUI.TabIndex = 6;
            this.grpUI.TabStop = false;
            this.grpUI.Text = "UI";
            // 
            // chkEnableTimeUpdate
            // 
            this.chkEnableTimeUpdate.Location = new System.Drawing.Point(13, 42);
            this.chkEnableTimeUpdate.Name = "chkEnableTimeUpdate";
            this.chkEnableTimeUpdate.Properties.Caption = "Enable Time Update";
            this.chkEnableTimeUpdate.Size = new System.Drawing.Size(211, 19);
            this.chkEnableTimeUpdate.TabIndex = 1;
            this.chkEnableTimeUpdate.CheckedChanged += new System.EventHandler(this.chkEnableTimeUpdate_CheckedChanged);
            // 
            // chkEnableNotificationsCheckup
            // 
            this.chkEnableNotificationsCheckup.Location = new System.Drawing.Point(13, 17);
            this.chkEnableNotificationsCheckup.Name = "chkEnableNotificationsCheckup";
            this.chkEnableNotificationsCheckup.Properties.Caption = "Enable Notifications Checkup";
            this.chkEnableNotificationsCheckup.Size = new System.Drawing.Size(211, 19);
            this.chkEnableNotificationsCheckup.TabIndex = 0;
            this.chkEnableNotificationsCheckup.CheckedChanged += new System.EventHandler(this.chkEnableNotificationsCheckup_CheckedChanged);
            // 
            // chkEnableTreelistRefresh
            // 
            this.chkEnableTreelistRefresh.Location = new System.Drawing.Point(13, 67);
            this.chkEnableTreelistRefresh.Name = "chkEnableTreelistRefresh";
            this.chkEnableTreelistRefresh.Properties.Caption = "Enable Treelist Refresh";
            this.chkEnableTreelistRefresh.Size = new System.Drawing.Size(141, 19);
            this.chkEnableTreelistRefresh.TabIndex = 2;
            this.chkEnableTreelistRefresh.CheckedChanged += new System.EventHandler(this.chkEnableTreelistRefresh_CheckedChanged);
            // 
            // grpRepository
            // 
            this.grpRepository.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpRepository.Controls.Add(this.chkComponentsRefresh);
            this.grpRepository.Controls.Add(this.chkRefreshServer);
            this.grpRepository.Controls.Add(this.chkRefreshComponents);
            this.grpRepository.Controls.Add(this.chkRefreshComponentsStatus);
            this.grpRepository.Controls.Add(this.chkRefreshServerStatus);
            this.grpRepository.Controls.Add(this.chkRefreshManagerStatus);
            this.grpRepository.Controls.Add(this.chkEnableUpdateStatuses);
            this.grpRepository.Controls.Add(this.chkEnableRepository);
            this.grpRepository.Location = new System.Drawing.Point(11, 34);
            this.grpRepository.Name = "grpRepository";
            this.grpRepository.Size = new System.Drawing.Size(398, 224);
            this.grpRepository.TabIndex = 5;
            this.grpRepository.TabStop = false;
            this.grpRepository.Text = "Repository";
            // 
            // chkEnableUpdateStatuses
            // 
            this.chkEnableUpdateStatuses.Location = new System.Drawing.Point(15, 44);
            this.chkEnableUpdateStatuses.Name = "chkEnableUpdateStatuses";
            this.chkEnableUpdateStatuses.Properties.Caption = "Enable Components Update Statuses";
            this.chkEnableUpdateStatuses.Size = new System.Drawing.Size(211, 19);
            this.chkEnableUpdateStatuses.TabIndex = 3;
            this.chkEnableUpdateStatuses.CheckedChanged += new System.EventHandler(this.chkEnableUpdateStatuses_CheckedChanged);
            // 
            // chkEnableRepository
            // 
            this.chkEnableRepository.Location = new System.Drawing.Point(15, 19);
            this.chkEnableRepository.Name = "chkEnableRepository";
            this.chkEnableRepository.Properties.Caption = "Enable Repository";
            this.chkEnableRepository.Size = new System.Drawing.Size(141, 19);
            this.chkEnableRepository.TabIndex = 0;
            this.chkEnableRepository.CheckedChanged += new System.EventHandler(this.chkEnableRepository_CheckedChanged);
            // 
            // chkRefreshManagerStatus
            // 
            this.chkRefreshManagerStatus.Location = new System.Drawing.Point(31, 69);
            this.chkRefreshManagerStatus.Name = "chkRefreshManagerStatus";
            this.chkRefreshManagerStatus.Properties.Caption = "Refresh Manager Status";
            this.chkRefreshManagerStatus.Size = new System.Drawing.Size(211, 19);
            this.chkRefreshManagerStatus.TabIndex = 4;
            this.chkRefreshManagerStatus.CheckedChanged += new System.EventHandler(this.chkRefreshManagerStatus_CheckedChanged);
            // 
            // chkRefreshServerStatus
            // 
            this.chkRefreshServerStatus.Location = new System.Drawing.Point(31, 94);
            this.chkRefreshServerStatus.Name = "chkRefreshServerStatus";
            this.chkRefreshServerStatus.Properties.Caption = "Refresh Server Status";
            this.chkRefreshServerStatus.Size = new System.Drawing.Size(211, 19);
            this.chkRefreshServerStatus.TabIndex = 5;
            this.chkRefreshServerStatus.CheckedChanged += new System.EventHandler(this.chkRefreshServerStatus_CheckedChanged);
            // 
            // chkRefreshComponentsStatus
            // 
            this.chkRefreshComponentsStatus.Location = new System.Drawing.Point(31, 119);
            this.chkRefreshComponentsStatus.Name = "chkRefreshComponentsStatus";
            this.chkRefreshComponentsStatus.Properties.Caption = "Refresh Components Status";
            this.chkRefreshComponentsStatus.Size = new System.Drawing.Size(211, 19);
            this.chkRefreshComponentsStatus.TabIndex = 6;
            this.chkRefreshComponentsStatus.CheckedChanged += new System.EventHandler(this.chkRefreshComponentsStatus_CheckedChanged);
            // 
            // chkRefreshComponents
            // 
            this.chkRefreshComponents.Location = new System.Drawing.Point(15, 144);
            this.chkRefreshComponents.Name = "chkRefreshComponents";
            this.chkRefreshComponents.Properties.Caption = "Refresh Components";
            this.chkRefreshComponents.Size = new System.Drawing.Size(211, 19);
            this.chkRefreshComponents.TabIndex = 7;
            this.chkRefreshComponents.CheckedChanged += new System.EventHandler(this.chkRefreshComponents_CheckedChanged);
            // 
            // chkRefreshServer
            // 
            this.chkRefreshServer.Location = new System.Drawing.Point(31, 169);
            this.chkRefreshServer.Name = "chkRefreshServer";
            this.chkRefreshServer.Properties.Caption = "Refresh Server";
            this.chkRefreshServer.Size = new System.Drawing.Size(211, 19);
            this.chkRefreshServer.TabIndex = 8;
            this.chkRefreshServer.CheckedChanged += new System.EventHandler(this.chkRefreshServer_CheckedChanged);
            // 
            // chkComponentsRefresh
            // 
            this.chkComponentsRefresh.Location = new System.Drawing.Point(31, 194);
            this.chkComponentsRefresh.Name = "chkComponentsRefresh";
            this.chkComponentsRefresh.Properties.Caption = "Refresh Components";
            this.chkComponentsRefresh.Size = new System.Drawing.Size(211, 19);
            this.chkComponentsRefresh.TabIndex = 9;
            this.chkComponentsRefresh.CheckedChanged += new System.EventHandler(this.chkComponentsRefresh_CheckedChanged);
            // 
            // ucDebugModeConsole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpDebugFeatures);
            this.Name = "ucDebugModeConsole";
            this.Size = new System.Drawing.Size(424, 373);
            ((System.ComponentModel.ISupportInitialize)(this.grpDebugFeatures)).EndInit();
            this.grpDebugFeatures.ResumeLayout(false);
            this.grpUI.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableTimeUpdate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableNotificationsCheckup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableTreelistRefresh.Properties)).EndInit();
            this.grpRepository.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableUpdateStatuses.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnableRepository.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshManagerStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshServerStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshComponentsStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshComponents.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkRefreshServer.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkComponentsRefresh.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpDebugFeatures;
        private DevExpress.XtraEditors.CheckEdit chkEnableUpdateStatuses;
        private DevExpress.XtraEditors.CheckEdit chkEnableNotificationsCheckup;
        private DevExpress.XtraEditors.CheckEdit chkEnableTreelistRefresh;
        private DevExpress.XtraEditors.CheckEdit chkEnableRepository;
        private DevExpress.XtraEditors.CheckEdit chkEnableTimeUpdate;
        private System.Windows.Forms.GroupBox grpUI;
        private System.Windows.Forms.GroupBox grpRepository;
        private DevExpress.XtraEditors.CheckEdit chkRefreshManagerStatus;
        private DevExpress.XtraEditors.CheckEdit chkRefreshComponentsStatus;
        private DevExpress.XtraEditors.CheckEdit chkRefreshServerStatus;
        private DevExpress.XtraEditors.CheckEdit chkRefreshServer;
        private DevExpress.XtraEditors.CheckEdit chkRefreshComponents;
        private DevExpress.XtraEditors.CheckEdit chkComponentsRefresh;
    }
}
