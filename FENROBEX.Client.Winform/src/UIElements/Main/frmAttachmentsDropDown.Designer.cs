namespace FENROBEX.Client.Winform.UIElements.Main
{
	partial class frmAttachmentsDropDown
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

		private void InitializeComponent()
		{
			this.cboAttachments = new DevExpress.XtraEditors.LookUpEdit();
			this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.cboAttachments.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// cboAttachments
			// 
			this.cboAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cboAttachments.Location = new System.Drawing.Point(0, 0);
			this.cboAttachments.Name = "cboAttachments";
			this.cboAttachments.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.cboAttachments.Properties.Appearance.Options.UseFont = true;
			this.cboAttachments.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
			this.cboAttachments.Properties.BestFitRowCount = 10;
			this.cboAttachments.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cboAttachments.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
				new DevExpress.XtraEditors.Controls.LookUpColumnInfo("key", "key"),
				new DevExpress.XtraEditors.Controls.LookUpColumnInfo("data", "data", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default)});
			this.cboAttachments.Properties.DisplayMember = "key";
			this.cboAttachments.Properties.NullText = "";
			this.cboAttachments.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
			this.cboAttachments.Properties.ShowFooter = false;
			this.cboAttachments.Properties.ShowHeader = false;
			this.cboAttachments.Properties.ShowPopupShadow = false;
			this.cboAttachments.Properties.ValueMember = "data";
			this.cboAttachments.Size = new System.Drawing.Size(284, 19);
			this.cboAttachments.TabIndex = 0;
			this.cboAttachments.EditValueChanged += new System.EventHandler(this.cboAttachments_EditValueChanged);
			this.cboAttachments.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cboAttachments_MouseDoubleClick);
			// 
			// cmdClose
			// 
			this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdClose.Location = new System.Drawing.Point(211, -3);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(75, 23);
			this.cmdClose.TabIndex = 1;
			this.cmdClose.Text = "simpleButton1";
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// frmAttachmentsDropDown
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdClose;
			this.ClientSize = new System.Drawing.Size(284, 19);
			this.Controls.Add(this.cboAttachments);
			this.Controls.Add(this.cmdClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAttachmentsDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.Activated += new System.EventHandler(this.frmAttachmentsDropDown_Activated);
			this.Shown += new System.EventHandler(this.frmAttachmentsDropDown_Shown);
			((System.ComponentModel.ISupportInitialize)(this.cboAttachments.Properties)).EndInit();
			this.ResumeLayout(false);
		}

		private DevExpress.XtraEditors.LookUpEdit cboAttachments;
		private DevExpress.XtraEditors.SimpleButton cmdClose;
	}
}
