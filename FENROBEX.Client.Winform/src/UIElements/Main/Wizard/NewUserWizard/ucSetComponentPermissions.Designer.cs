namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.NewUserWizard
{
    partial class ucSetComponentPermissions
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucSetComponentPermissions));
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.componentTreeList = new FENROBEX.Client.Winform.UIElements.Main.UserComponentAccessTreeList.ucUserComponentAccessTreeList();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlFill.Appearance.Options.UseBackColor = true;
            this.pnlFill.Controls.Add(this.componentTreeList);
            this.pnlFill.Controls.Add(this.lblTitle);
            this.pnlFill.LookAndFeel.SkinName = "FENROBEXDefault";
            this.pnlFill.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.pnlFill.LookAndFeel.UseDefaultLookAndFeel = false;
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Appearance.Options.UseFont = true;
            this.lblTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblTitle.Location = new System.Drawing.Point(40, 30);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(416, 32);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Select which components the user can access and the type of UserGroup that is ass" +
                "ociated to each component.";
            // 
            // componentTreeList
            // 
            this.componentTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.componentTreeList.AssociatedComponents = ((System.Collections.Generic.Dictionary<string, int>)(resources.GetObject("componentTreeList.AssociatedComponents")));
            this.componentTreeList.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.componentTreeList.Location = new System.Drawing.Point(40, 75);
            this.componentTreeList.Margin = new System.Windows.Forms.Padding(4);
            this.componentTreeList.Name = "componentTreeList";
            this.componentTreeList.PrimarySecurityServer = null;
            this.componentTreeList.ReadOnly = false;
            this.componentTreeList.Size = new System.Drawing.Size(416, 212);
            this.componentTreeList.TabIndex = 1;
            // 
            // ucSetComponentPermissions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucSetComponentPermissions";
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl lblTitle;
        private FENROBEX.Client.Winform.UIElements.Main.UserComponentAccessTreeList.ucUserComponentAccessTreeList componentTreeList;
    }
}
