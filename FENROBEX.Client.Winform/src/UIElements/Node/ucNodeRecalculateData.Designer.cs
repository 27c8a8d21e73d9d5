namespace FENROBEX.Client.Winform.UIElements.Node
{
    partial class ucNodeRecalculateData
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime ucStartEndDateTime1;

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
            this.ucStartEndDateTime1 = new FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime();
            this.SuspendLayout();
            // 
            // ucStartEndDateTime1
            // 
            this.ucStartEndDateTime1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ucStartEndDateTime1.Border = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.ucStartEndDateTime1.EndDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.EndDateTimeLabel = "End date and time:";
            this.ucStartEndDateTime1.GroupControlText = "";
            this.ucStartEndDateTime1.Location = new System.Drawing.Point(9, 10);
            this.ucStartEndDateTime1.Name = "ucStartEndDateTime1";
            this.ucStartEndDateTime1.Size = new System.Drawing.Size(262, 76);
            this.ucStartEndDateTime1.StartDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.StartDateTimeLabel = "Start date and time:";
            this.ucStartEndDateTime1.TabIndex = 4;
            this.ucStartEndDateTime1.eNotifyStartDateTimeChanged += new FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime.NotifyStartDateTimeChanged__delegate(this.ucStartEndDateTime1_eNotifyStartDateTimeChanged);
            this.ucStartEndDateTime1.eNotifyEndDateTimeChanged += new FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime.NotifyEndDateTimeChanged__delegate(this.ucStartEndDateTime1_eNotifyEndDateTimeChanged);
            // 
            // ucNodeRecalculateData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ucStartEndDateTime1);
            this.Name = "ucNodeRecalculateData";
            this.Size = new System.Drawing.Size(280, 89);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
