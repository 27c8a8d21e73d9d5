namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucSelectComponentEvents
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
            this.lblTitles = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // ucMultiItemTreeListSelector1
            // 
            this.ucMultiItemTreeListSelector1.AutomaticallyRefreshLeftList = false;
            this.ucMultiItemTreeListSelector1.AutomaticallyRefreshRightList = false;
            this.ucMultiItemTreeListSelector1.CaptionText = "Events";
            this.ucMultiItemTreeListSelector1.DisplayCheckboxesInTreeLists = false;
            this.ucMultiItemTreeListSelector1.LabelLeftSide = "Available events";
            this.ucMultiItemTreeListSelector1.LabelRightSide = "Selected events";
            this.ucMultiItemTreeListSelector1.LeftSelectAllCaption = "All";
            this.ucMultiItemTreeListSelector1.LeftSelectNoneCaption = "None";
            this.ucMultiItemTreeListSelector1.Location = new System.Drawing.Point(10, 32);
            this.ucMultiItemTreeListSelector1.Name = "ucMultiItemTreeListSelector1";
            this.ucMultiItemTreeListSelector1.RightSelectAllCaption = "All";
            this.ucMultiItemTreeListSelector1.RightSelectNoneCaption = "None";
            this.ucMultiItemTreeListSelector1.ShowCaption = true;
            this.ucMultiItemTreeListSelector1.Size = new System.Drawing.Size(522, 362);
            this.ucMultiItemTreeListSelector1.TabIndex = 0;
            // 
            // lblTitles
            // 
            this.lblTitles.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitles.Appearance.Options.UseFont = true;
            this.lblTitles.Location = new System.Drawing.Point(10, 10);
            this.lblTitles.Name = "lblTitles";
            this.lblTitles.Size = new System.Drawing.Size(95, 16);
            this.lblTitles.TabIndex = 1;
            this.lblTitles.Text = "Select Events";
            // 
            // ucSelectComponentEvents
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(194)))), ((int)(((byte)(217)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.lblTitles);
            this.Controls.Add(this.ucMultiItemTreeListSelector1);
            this.Name = "ucSelectComponentEvents";
            this.Size = new System.Drawing.Size(540, 403);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private FENROBEX.Client.Winform.UIElements.Main.MultiItemTreeListSelector.ucMultiItemTreeListSelector ucMultiItemTreeListSelector1;
        private DevExpress.XtraEditors.LabelControl lblTitles;
    }
}
