namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.TemplateWizard
{
    partial class ucTemplatePageParametersSelection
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
            this.ucMultiItemTreeListSelector1 = new FENROBEX.Client.Winform.UIElements.Main.MultiItemTreeListSelector.ucMultiItemTreeListSelector();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.ucMultiItemTreeListSelector1);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.Size = new System.Drawing.Size(604, 451);
            // 
            // ucMultiItemTreeListSelector1
            // 
            this.ucMultiItemTreeListSelector1.AutomaticallyRefreshLeftList = false;
            this.ucMultiItemTreeListSelector1.AutomaticallyRefreshRightList = false;
            this.ucMultiItemTreeListSelector1.CaptionText = "Parameters";
            this.ucMultiItemTreeListSelector1.DisplayCheckboxesInTreeLists = false;
            this.ucMultiItemTreeListSelector1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucMultiItemTreeListSelector1.LabelLeftSide = "Available parameters";
            this.ucMultiItemTreeListSelector1.LabelRightSide = "Selected parameters";
            this.ucMultiItemTreeListSelector1.LeftSelectAllCaption = "All";
            this.ucMultiItemTreeListSelector1.LeftSelectNoneCaption = "None";
            this.ucMultiItemTreeListSelector1.Location = new System.Drawing.Point(0, 0);
            this.ucMultiItemTreeListSelector1.Name = "ucMultiItemTreeListSelector1";
            this.ucMultiItemTreeListSelector1.RightSelectAllCaption = "All";
            this.ucMultiItemTreeListSelector1.RightSelectNoneCaption = "None";
            this.ucMultiItemTreeListSelector1.ShowCaption = false;
            this.ucMultiItemTreeListSelector1.ShowGroupControl = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ucMultiItemTreeListSelector1.ShowLeftAllButton = false;
            this.ucMultiItemTreeListSelector1.ShowLeftLowerPanel = false;
            this.ucMultiItemTreeListSelector1.ShowLeftNoneButton = false;
            this.ucMultiItemTreeListSelector1.ShowRightAllButton = false;
            this.ucMultiItemTreeListSelector1.ShowRightLowerPanel = false;
            this.ucMultiItemTreeListSelector1.ShowRightNoneButton = false;
            this.ucMultiItemTreeListSelector1.ShowSplitPanelBorder = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ucMultiItemTreeListSelector1.Size = new System.Drawing.Size(604, 451);
            this.ucMultiItemTreeListSelector1.TabIndex = 2;
            // 
            // ucTemplatePageParametersSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucTemplatePageParametersSelection";
            this.Size = new System.Drawing.Size(604, 451);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private FENROBEX.Client.Winform.UIElements.Main.MultiItemTreeListSelector.ucMultiItemTreeListSelector ucMultiItemTreeListSelector1;
    }
}
