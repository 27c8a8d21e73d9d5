namespace FENROBEX.Client.Winform.UIElements.Main
{
	public partial class frmRemoveLocalSite : FENROBEX.Client.Winform.frmModalFormBase
	{
		//Form overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCodeAttribute()] protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()] private void InitializeComponent()
		{
		    this.ucRemoveSite1 = new Main.ucRemoveLocalSite();
		    this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
		    this.cmdRemoveSite = new DevExpress.XtraEditors.SimpleButton();
		    this.hpRemoveSite = new System.Windows.Forms.HelpProvider();
		    this.grpButtons.SuspendLayout();
		    ((System.ComponentModel.ISupportInitialize)this.grpButtonsDivider).BeginInit();
		    ((System.ComponentModel.ISupportInitialize)this.pnlFormFill).BeginInit();
		    this.pnlFormFill.SuspendLayout();
		    this.SuspendLayout();
		    this.grpButtons.Controls.Add(this.cmdRemoveSite);
		    this.grpButtons.Controls.Add(this.cmdCancel);
		    this.grpButtons.Location = new System.Drawing.Point(0, 292);
		    this.grpButtons.Size = new System.Drawing.Size(485, 50);
		    this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
		    this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
		    this.grpButtons.Controls.SetChildIndex(this.cmdRemoveSite, 0);
		    this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
		    this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
		    this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
		    this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
		    this.grpButtonsDivider.Size = new System.Drawing.Size(1086, 5);
		    this.pnlFormFill.Controls.Add(this.ucRemoveSite1);
		    this.pnlFormFill.Size = new System.Drawing.Size(485, 292);
		    this.ucRemoveSite1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		    this.ucRemoveSite1.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.ucRemoveSite1.IsErrorOccurred = false;
		    this.ucRemoveSite1.Location = new System.Drawing.Point(2, 2);
		    this.ucRemoveSite1.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
		    this.ucRemoveSite1.Name = "ucRemoveSite1";
		    this.ucRemoveSite1.Size = new System.Drawing.Size(481, 288);
		    this.ucRemoveSite1.TabIndex = 0;
		    //
		    //cmdCancel
		    //
		    this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		    this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		    this.cmdCancel.Appearance.Options.UseFont = true;
		    this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		    this.cmdCancel.Location = new System.Drawing.Point(398, 15);
		    this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
		    this.cmdCancel.Name = "cmdCancel";
		    this.cmdCancel.Size = new System.Drawing.Size(75, 23);
		    this.cmdCancel.TabIndex = 4;
		    this.cmdCancel.Text = "Cancel";
		    this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
		    //
		    //cmdRemoveSite
		    //
		    this.cmdRemoveSite.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
		    this.cmdRemoveSite.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		    this.cmdRemoveSite.Appearance.Options.UseFont = true;
		    this.cmdRemoveSite.Location = new System.Drawing.Point(317, 15);
		    this.cmdRemoveSite.LookAndFeel.SkinName = "FENROBEXDefault";
		    this.cmdRemoveSite.Name = "cmdRemoveSite";
		    this.cmdRemoveSite.Size = new System.Drawing.Size(75, 23);
		    this.cmdRemoveSite.TabIndex = 5;
		    this.cmdRemoveSite.Text = "Remove site";
		    this.cmdRemoveSite.TextChanged += new System.EventHandler(this.cmdRemoveSite_TextChanged);
		    this.cmdRemoveSite.Click += new System.EventHandler(this.cmdRemoveSite_Click);
		    //
		    //frmRemoveLocalSite
		    //
		    this.AcceptButton = this.cmdRemoveSite;
		    this.AutoScaleDimensions = new System.Drawing.SizeF(7.0f, 16.0f);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.CancelButton = this.cmdCancel;
		    this.ClientSize = new System.Drawing.Size(485, 342);
		    this.HelpButton = true;
		    this.MinimumSize = new System.Drawing.Size(310, 37);
		    this.Name = "frmRemoveLocalSite";
		    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		    this.Text = "Remove Site";
		    this.grpButtons.ResumeLayout(false);
		    ((System.ComponentModel.ISupportInitialize)this.grpButtonsDivider).EndInit();
		    ((System.ComponentModel.ISupportInitialize)this.pnlFormFill).EndInit();
		    this.pnlFormFill.ResumeLayout(false);
		    this.ResumeLayout(false);
		}
		private System.Windows.Forms.HelpProvider hpRemoveSite;
		private DevExpress.XtraEditors.SimpleButton cmdRemoveSite;
		private DevExpress.XtraEditors.SimpleButton cmdCancel;
		private ucRemoveLocalSite ucRemoveSite1;
	}
}
