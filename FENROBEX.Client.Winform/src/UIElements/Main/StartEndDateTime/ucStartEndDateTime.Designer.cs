namespace FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime
{
    partial class ucStartEndDateTime
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.grpControl = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblStartDateTime = new DevExpress.XtraEditors.LabelControl();
            this.teEndDateTime = new DevExpress.XtraEditors.TimeEdit();
            this.lblEndDateTime = new DevExpress.XtraEditors.LabelControl();
            this.teStartDateTime = new DevExpress.XtraEditors.TimeEdit();
            ((System.ComponentModel.ISupportInitialize)(this.grpControl)).BeginInit();
            this.grpControl.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.teEndDateTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.teStartDateTime.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // grpControl
            // 
            this.grpControl.Appearance.BorderColor = System.Drawing.Color.Silver;
            this.grpControl.Appearance.Options.UseBorderColor = true;
            this.grpControl.AppearanceCaption.BorderColor = System.Drawing.Color.Silver;
            this.grpControl.AppearanceCaption.Options.UseBorderColor = true;
            this.grpControl.Controls.Add(this.tableLayoutPanel1);
            this.grpControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpControl.Location = new System.Drawing.Point(0, 0);
            this.grpControl.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grpControl.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpControl.LookAndFeel.UseWindowsXPTheme = true;
            this.grpControl.Name = "grpControl";
            this.grpControl.Size = new System.Drawing.Size(271, 75);
            this.grpControl.TabIndex = 28;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblStartDateTime, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.teEndDateTime, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblEndDateTime, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.teStartDateTime, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(4, 20);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(263, 50);
            this.tableLayoutPanel1.TabIndex = 27;
            // 
            // lblStartDateTime
            // 
            this.lblStartDateTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblStartDateTime.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStartDateTime.Appearance.Options.UseFont = true;
            this.lblStartDateTime.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblStartDateTime.Location = new System.Drawing.Point(3, 6);
            this.lblStartDateTime.Name = "lblStartDateTime";
            this.lblStartDateTime.Size = new System.Drawing.Size(110, 13);
            this.lblStartDateTime.TabIndex = 25;
            this.lblStartDateTime.Text = "Start date and time:";
            // 
            // teEndDateTime
            // 
            this.teEndDateTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.teEndDateTime.EditValue = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.teEndDateTime.Location = new System.Drawing.Point(119, 29);
            this.teEndDateTime.Name = "teEndDateTime";
            this.teEndDateTime.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.teEndDateTime.Properties.Appearance.Options.UseFont = true;
            this.teEndDateTime.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.teEndDateTime.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.teEndDateTime.Properties.Mask.EditMask = "G";
            this.teEndDateTime.Size = new System.Drawing.Size(128, 20);
            this.teEndDateTime.TabIndex = 1;
            this.teEndDateTime.Enter += new System.EventHandler(this.teEndDateTime_Enter);
            this.teEndDateTime.Leave += new System.EventHandler(this.teEndDateTime_Leave);
            // 
            // lblEndDateTime
            // 
            this.lblEndDateTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblEndDateTime.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEndDateTime.Appearance.Options.UseFont = true;
            this.lblEndDateTime.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.lblEndDateTime.Location = new System.Drawing.Point(3, 32);
            this.lblEndDateTime.Name = "lblEndDateTime";
            this.lblEndDateTime.Size = new System.Drawing.Size(109, 13);
            this.lblEndDateTime.TabIndex = 26;
            this.lblEndDateTime.Text = "End date and time:";
            // 
            // teStartDateTime
            // 
            this.teStartDateTime.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.teStartDateTime.EditValue = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.teStartDateTime.Location = new System.Drawing.Point(119, 3);
            this.teStartDateTime.Name = "teStartDateTime";
            this.teStartDateTime.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.teStartDateTime.Properties.Appearance.Options.UseFont = true;
            this.teStartDateTime.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.teStartDateTime.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.teStartDateTime.Properties.Mask.EditMask = "G";
            this.teStartDateTime.Properties.NullText = "__/__/____";
            this.teStartDateTime.Size = new System.Drawing.Size(128, 20);
            this.teStartDateTime.TabIndex = 0;
            this.teStartDateTime.Enter += new System.EventHandler(this.teStartDateTime_Enter);
            this.teStartDateTime.Leave += new System.EventHandler(this.teStartDateTime_Leave);
            // 
            // ucStartEndDateTime
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.grpControl);
            this.Name = "ucStartEndDateTime";
            this.Size = new System.Drawing.Size(271, 75);
            ((System.ComponentModel.ISupportInitialize)(this.grpControl)).EndInit();
            this.grpControl.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.teEndDateTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.teStartDateTime.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.GroupControl grpControl;
        private DevExpress.XtraEditors.LabelControl lblEndDateTime;
        private DevExpress.XtraEditors.LabelControl lblStartDateTime;
        private DevExpress.XtraEditors.TimeEdit teEndDateTime;
        private DevExpress.XtraEditors.TimeEdit teStartDateTime;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
