namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    partial class ucJobPageEffectiveSchedule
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
            this.lblDescription = new DevExpress.XtraEditors.LabelControl();
            this.grpRecurrencePattern = new DevExpress.XtraEditors.GroupControl();
            this.pnlRecurrenceSettings = new DevExpress.XtraEditors.PanelControl();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.ucReccurenceEffectiveScheduleDaily1 = new ucRecurrenceEffectiveScheduleDaily();
            this.ucReccurenceEffectiveScheduleFixed1 = new ucRecurrenceEffectiveScheduleFixed();
            this.ucRecurrenceEffectiveScheduleMonthly1 = new ucRecurrenceEffectiveScheduleMonthly();
            this.ucRecurrenceEffectiveScheduleWeekly1 = new ucRecurrenceEffectiveScheduleWeekly();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.txtScheduleDescription = new DevExpress.XtraEditors.MemoEdit();
            this.pnlDivider = new System.Windows.Forms.Panel();
            this.rgRecurrenceOptions = new DevExpress.XtraEditors.RadioGroup();
            this.txtDescription = new DevExpress.XtraEditors.MemoEdit();
            this.lblHelp = new DevExpress.XtraEditors.LabelControl();
            this.chkWaitForData = new DevExpress.XtraEditors.CheckEdit();
            this.txtWaitForData = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpRecurrencePattern)).BeginInit();
            this.grpRecurrencePattern.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRecurrenceSettings)).BeginInit();
            this.pnlRecurrenceSettings.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtScheduleDescription.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgRecurrenceOptions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkWaitForData.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtWaitForData.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.txtWaitForData);
            this.pnlFill.Controls.Add(this.chkWaitForData);
            this.pnlFill.Controls.Add(this.lblHelp);
            this.pnlFill.Controls.Add(this.txtDescription);
            this.pnlFill.Controls.Add(this.grpRecurrencePattern);
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlFill.Size = new System.Drawing.Size(494, 443);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(311, 16);
            this.lblDescription.TabIndex = 3;
            this.lblDescription.Text = "Select the effective schedule for the data in the report";
            this.lblDescription.ToolTipIconType = DevExpress.Utils.ToolTipIconType.Hand;
            // 
            // grpRecurrencePattern
            // 
            this.grpRecurrencePattern.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpRecurrencePattern.AppearanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpRecurrencePattern.AppearanceCaption.Options.UseFont = true;
            this.grpRecurrencePattern.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.grpRecurrencePattern.Controls.Add(this.pnlRecurrenceSettings);
            this.grpRecurrencePattern.Controls.Add(this.pnlDivider);
            this.grpRecurrencePattern.Controls.Add(this.rgRecurrenceOptions);
            this.grpRecurrencePattern.Location = new System.Drawing.Point(41, 51);
            this.grpRecurrencePattern.LookAndFeel.SkinName = "FENROBEXDefault";
            this.grpRecurrencePattern.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.grpRecurrencePattern.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpRecurrencePattern.Name = "grpRecurrencePattern";
            this.grpRecurrencePattern.Size = new System.Drawing.Size(412, 203);
            this.grpRecurrencePattern.TabIndex = 4;
            this.grpRecurrencePattern.Text = "Recurrence Pattern";
            // 
            // pnlRecurrenceSettings
            // 
            this.pnlRecurrenceSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlRecurrenceSettings.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlRecurrenceSettings.Appearance.Options.UseBackColor = true;
            this.pnlRecurrenceSettings.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlRecurrenceSettings.Controls.Add(this.pnlTop);
            this.pnlRecurrenceSettings.Controls.Add(this.pnlBottom);
            this.pnlRecurrenceSettings.Location = new System.Drawing.Point(92, 21);
            this.pnlRecurrenceSettings.Name = "pnlRecurrenceSettings";
            this.pnlRecurrenceSettings.Size = new System.Drawing.Size(315, 177);
            this.pnlRecurrenceSettings.TabIndex = 2;
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.ucReccurenceEffectiveScheduleDaily1);
            this.pnlTop.Controls.Add(this.ucReccurenceEffectiveScheduleFixed1);
            this.pnlTop.Controls.Add(this.ucRecurrenceEffectiveScheduleMonthly1);
            this.pnlTop.Controls.Add(this.ucRecurrenceEffectiveScheduleWeekly1);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(315, 115);
            this.pnlTop.TabIndex = 5;
            // 
            // ucReccurenceEffectiveScheduleDaily1
            // 
            this.ucReccurenceEffectiveScheduleDaily1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucReccurenceEffectiveScheduleDaily1.Location = new System.Drawing.Point(0, 0);
            this.ucReccurenceEffectiveScheduleDaily1.Name = "ucReccurenceEffectiveScheduleDaily1";
            this.ucReccurenceEffectiveScheduleDaily1.Size = new System.Drawing.Size(315, 115);
            this.ucReccurenceEffectiveScheduleDaily1.TabIndex = 1;
            // 
            // ucReccurenceEffectiveScheduleFixed1
            // 
            this.ucReccurenceEffectiveScheduleFixed1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucReccurenceEffectiveScheduleFixed1.Location = new System.Drawing.Point(0, 0);
            this.ucReccurenceEffectiveScheduleFixed1.Name = "ucReccurenceEffectiveScheduleFixed1";
            this.ucReccurenceEffectiveScheduleFixed1.Size = new System.Drawing.Size(315, 115);
            this.ucReccurenceEffectiveScheduleFixed1.TabIndex = 0;
            // 
            // ucRecurrenceEffectiveScheduleMonthly1
            // 
            this.ucRecurrenceEffectiveScheduleMonthly1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucRecurrenceEffectiveScheduleMonthly1.Location = new System.Drawing.Point(0, 0);
            this.ucRecurrenceEffectiveScheduleMonthly1.Name = "ucRecurrenceEffectiveScheduleMonthly1";
            this.ucRecurrenceEffectiveScheduleMonthly1.Size = new System.Drawing.Size(315, 115);
            this.ucRecurrenceEffectiveScheduleMonthly1.TabIndex = 3;
            // 
            // ucRecurrenceEffectiveScheduleWeekly1
            // 
            this.ucRecurrenceEffectiveScheduleWeekly1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucRecurrenceEffectiveScheduleWeekly1.Location = new System.Drawing.Point(0, 0);
            this.ucRecurrenceEffectiveScheduleWeekly1.Name = "ucRecurrenceEffectiveScheduleWeekly1";
            this.ucRecurrenceEffectiveScheduleWeekly1.Size = new System.Drawing.Size(315, 115);
            this.ucRecurrenceEffectiveScheduleWeekly1.TabIndex = 3;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.txtScheduleDescription);
            this.pnlBottom.Location = new System.Drawing.Point(4, 122);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(307, 54);
            this.pnlBottom.TabIndex = 4;
            // 
            // txtScheduleDescription
            // 
            this.txtScheduleDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtScheduleDescription.Location = new System.Drawing.Point(0, 0);
            this.txtScheduleDescription.Name = "txtScheduleDescription";
            this.txtScheduleDescription.Properties.AllowFocused = false;
            this.txtScheduleDescription.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtScheduleDescription.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtScheduleDescription.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.txtScheduleDescription.Properties.Appearance.Options.UseBackColor = true;
            this.txtScheduleDescription.Properties.Appearance.Options.UseFont = true;
            this.txtScheduleDescription.Properties.Appearance.Options.UseForeColor = true;
            this.txtScheduleDescription.Properties.AppearanceDisabled.BackColor = System.Drawing.SystemColors.Control;
            this.txtScheduleDescription.Properties.AppearanceDisabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtScheduleDescription.Properties.AppearanceDisabled.ForeColor = System.Drawing.Color.Black;
            this.txtScheduleDescription.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtScheduleDescription.Properties.AppearanceDisabled.Options.UseFont = true;
            this.txtScheduleDescription.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtScheduleDescription.Properties.AppearanceFocused.BackColor = System.Drawing.SystemColors.Control;
            this.txtScheduleDescription.Properties.AppearanceFocused.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtScheduleDescription.Properties.AppearanceFocused.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.txtScheduleDescription.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtScheduleDescription.Properties.AppearanceFocused.Options.UseFont = true;
            this.txtScheduleDescription.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtScheduleDescription.Properties.AppearanceReadOnly.BackColor = System.Drawing.SystemColors.Control;
            this.txtScheduleDescription.Properties.AppearanceReadOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtScheduleDescription.Properties.AppearanceReadOnly.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.txtScheduleDescription.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtScheduleDescription.Properties.AppearanceReadOnly.Options.UseFont = true;
            this.txtScheduleDescription.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtScheduleDescription.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtScheduleDescription.Properties.ReadOnly = true;
            this.txtScheduleDescription.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtScheduleDescription.Size = new System.Drawing.Size(307, 54);
            this.txtScheduleDescription.TabIndex = 7;
            this.txtScheduleDescription.TabStop = false;
            // 
            // pnlDivider
            // 
            this.pnlDivider.BackColor = System.Drawing.SystemColors.Control;
            this.pnlDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlDivider.Location = new System.Drawing.Point(83, 22);
            this.pnlDivider.Name = "pnlDivider";
            this.pnlDivider.Size = new System.Drawing.Size(4, 121);
            this.pnlDivider.TabIndex = 1;
            // 
            // rgRecurrenceOptions
            // 
            this.rgRecurrenceOptions.EditValue = -1;
            this.rgRecurrenceOptions.Location = new System.Drawing.Point(5, 23);
            this.rgRecurrenceOptions.Name = "rgRecurrenceOptions";
            this.rgRecurrenceOptions.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgRecurrenceOptions.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rgRecurrenceOptions.Properties.Appearance.Options.UseBackColor = true;
            this.rgRecurrenceOptions.Properties.Appearance.Options.UseFont = true;
            this.rgRecurrenceOptions.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgRecurrenceOptions.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(1, "Daily"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(2, "Weekly"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(3, "Monthly")});
            this.rgRecurrenceOptions.Size = new System.Drawing.Size(71, 81);
            this.rgRecurrenceOptions.TabIndex = 0;
            this.rgRecurrenceOptions.SelectedIndexChanged += new System.EventHandler(this.rgRecurrenceOptions_SelectedIndexChanged);
            // 
            // txtDescription
            // 
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.Location = new System.Drawing.Point(41, 294);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Properties.AllowFocused = false;
            this.txtDescription.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtDescription.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.txtDescription.Properties.Appearance.Options.UseBackColor = true;
            this.txtDescription.Properties.Appearance.Options.UseFont = true;
            this.txtDescription.Properties.Appearance.Options.UseForeColor = true;
            this.txtDescription.Properties.AppearanceDisabled.BackColor = System.Drawing.SystemColors.Control;
            this.txtDescription.Properties.AppearanceDisabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Properties.AppearanceDisabled.ForeColor = System.Drawing.Color.Black;
            this.txtDescription.Properties.AppearanceDisabled.Options.UseBackColor = true;
            this.txtDescription.Properties.AppearanceDisabled.Options.UseFont = true;
            this.txtDescription.Properties.AppearanceDisabled.Options.UseForeColor = true;
            this.txtDescription.Properties.AppearanceFocused.BackColor = System.Drawing.SystemColors.Control;
            this.txtDescription.Properties.AppearanceFocused.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Properties.AppearanceFocused.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.txtDescription.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.txtDescription.Properties.AppearanceFocused.Options.UseFont = true;
            this.txtDescription.Properties.AppearanceFocused.Options.UseForeColor = true;
            this.txtDescription.Properties.AppearanceReadOnly.BackColor = System.Drawing.SystemColors.Control;
            this.txtDescription.Properties.AppearanceReadOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDescription.Properties.AppearanceReadOnly.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.txtDescription.Properties.AppearanceReadOnly.Options.UseBackColor = true;
            this.txtDescription.Properties.AppearanceReadOnly.Options.UseFont = true;
            this.txtDescription.Properties.AppearanceReadOnly.Options.UseForeColor = true;
            this.txtDescription.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDescription.Properties.ReadOnly = true;
            this.txtDescription.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtDescription.Size = new System.Drawing.Size(412, 72);
            this.txtDescription.TabIndex = 6;
            this.txtDescription.TabStop = false;
            // 
            // lblHelp
            // 
            this.lblHelp.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHelp.Appearance.Options.UseFont = true;
            this.lblHelp.Location = new System.Drawing.Point(41, 275);
            this.lblHelp.Name = "lblHelp";
            this.lblHelp.Size = new System.Drawing.Size(56, 13);
            this.lblHelp.TabIndex = 7;
            this.lblHelp.Text = "Description:";
            // 
            // chkWaitForData
            // 
            this.chkWaitForData.Location = new System.Drawing.Point(39, 372);
            this.chkWaitForData.Name = "chkWaitForData";
            this.chkWaitForData.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkWaitForData.Properties.Appearance.Options.UseFont = true;
            this.chkWaitForData.Properties.Caption = "Wait for data";
            this.chkWaitForData.Size = new System.Drawing.Size(312, 19);
            this.chkWaitForData.TabIndex = 8;
            // 
            // txtWaitForData
            // 
            this.txtWaitForData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWaitForData.EditValue = "Checking this checkbox causes the system to pause the task\'s execution until all the data is available. The pause can last up to several hours.";
            this.txtWaitForData.Location = new System.Drawing.Point(41, 394);
            this.txtWaitForData.Name = "txtWaitForData";
            this.txtWaitForData.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtWaitForData.Properties.Appearance.Options.UseBackColor = true;
            this.txtWaitForData.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtWaitForData.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.txtWaitForData.Size = new System.Drawing.Size(412, 36);
            this.txtWaitForData.TabIndex = 9;
            // 
            // ucJobPageEffectiveSchedule
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobPageEffectiveSchedule";
            this.Size = new System.Drawing.Size(494, 443);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpRecurrencePattern)).EndInit();
            this.grpRecurrencePattern.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlRecurrenceSettings)).EndInit();
            this.pnlRecurrenceSettings.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtScheduleDescription.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgRecurrenceOptions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkWaitForData.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtWaitForData.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraEditors.GroupControl grpRecurrencePattern;
        private DevExpress.XtraEditors.PanelControl pnlRecurrenceSettings;
        private System.Windows.Forms.Panel pnlDivider;
        private DevExpress.XtraEditors.RadioGroup rgRecurrenceOptions;
        private ucRecurrenceEffectiveScheduleFixed ucReccurenceEffectiveScheduleFixed1;
        private ucRecurrenceEffectiveScheduleMonthly ucRecurrenceEffectiveScheduleMonthly1;
        private ucRecurrenceEffectiveScheduleDaily ucReccurenceEffectiveScheduleDaily1;
        private DevExpress.XtraEditors.LabelControl lblHelp;
        private DevExpress.XtraEditors.MemoEdit txtDescription;
        private DevExpress.XtraEditors.MemoEdit txtScheduleDescription;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel pnlTop;
        private ucRecurrenceEffectiveScheduleWeekly ucRecurrenceEffectiveScheduleWeekly1;
        private DevExpress.XtraEditors.MemoEdit txtWaitForData;
        private DevExpress.XtraEditors.CheckEdit chkWaitForData;
    }
}
