namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    partial class ucJobPageJobEvents
    {
        private System.ComponentModel.IContainer components;

        private DevExpress.XtraEditors.LabelControl lblDescription;
        private DevExpress.XtraTreeList.TreeList existingEventsTreelist;
        private DevExpress.XtraEditors.SimpleButton cmdSelectAll;
        private DevExpress.XtraEditors.SimpleButton cmdNone;
        private DevExpress.XtraEditors.SimpleButton cmdHideShowUnselectedComponents;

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
            this.existingEventsTreelist = new DevExpress.XtraTreeList.TreeList();
            this.cmdSelectAll = new DevExpress.XtraEditors.SimpleButton();
            this.cmdNone = new DevExpress.XtraEditors.SimpleButton();
            this.cmdHideShowUnselectedComponents = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.existingEventsTreelist)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.cmdHideShowUnselectedComponents);
            this.pnlFill.Controls.Add(this.cmdNone);
            this.pnlFill.Controls.Add(this.cmdSelectAll);
            this.pnlFill.Controls.Add(this.existingEventsTreelist);
            this.pnlFill.Controls.Add(this.lblDescription);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlFill.Size = new System.Drawing.Size(494, 309);
            // 
            // lblDescription
            // 
            this.lblDescription.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDescription.Appearance.Options.UseFont = true;
            this.lblDescription.Location = new System.Drawing.Point(40, 30);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(302, 16);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Select the events you wish to associate with this job";
            // 
            // existingEventsTreelist
            // 
            this.existingEventsTreelist.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.existingEventsTreelist.Location = new System.Drawing.Point(40, 52);
            this.existingEventsTreelist.Name = "existingEventsTreelist";
            this.existingEventsTreelist.OptionsView.ShowCheckBoxes = true;
            this.existingEventsTreelist.Size = new System.Drawing.Size(413, 207);
            this.existingEventsTreelist.TabIndex = 1;
            // 
            // cmdSelectAll
            // 
            this.cmdSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdSelectAll.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectAll.Appearance.Options.UseFont = true;
            this.cmdSelectAll.Location = new System.Drawing.Point(40, 265);
            this.cmdSelectAll.Name = "cmdSelectAll";
            this.cmdSelectAll.Size = new System.Drawing.Size(69, 23);
            this.cmdSelectAll.TabIndex = 5;
            this.cmdSelectAll.Text = "Select all";
            this.cmdSelectAll.Click += new System.EventHandler(this.cmdSelectAll_Click);
            // 
            // cmdNone
            // 
            this.cmdNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdNone.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdNone.Appearance.Options.UseFont = true;
            this.cmdNone.Location = new System.Drawing.Point(115, 265);
            this.cmdNone.Name = "cmdNone";
            this.cmdNone.Size = new System.Drawing.Size(69, 23);
            this.cmdNone.TabIndex = 6;
            this.cmdNone.Text = "Unselect all";
            this.cmdNone.Click += new System.EventHandler(this.cmdNone_Click);
            // 
            // cmdHideShowUnselectedComponents
            // 
            this.cmdHideShowUnselectedComponents.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdHideShowUnselectedComponents.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdHideShowUnselectedComponents.Appearance.Options.UseFont = true;
            this.cmdHideShowUnselectedComponents.Location = new System.Drawing.Point(190, 265);
            this.cmdHideShowUnselectedComponents.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdHideShowUnselectedComponents.Name = "cmdHideShowUnselectedComponents";
            this.cmdHideShowUnselectedComponents.Size = new System.Drawing.Size(103, 23);
            this.cmdHideShowUnselectedComponents.TabIndex = 7;
            this.cmdHideShowUnselectedComponents.Text = "Hide unselected";
            this.cmdHideShowUnselectedComponents.Click += new System.EventHandler(this.cmdHideShowUnselectedComponents_Click);
            // 
            // ucJobPageJobEvents
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucJobPageJobEvents";
            this.Size = new System.Drawing.Size(494, 309);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.pnlFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.existingEventsTreelist)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
