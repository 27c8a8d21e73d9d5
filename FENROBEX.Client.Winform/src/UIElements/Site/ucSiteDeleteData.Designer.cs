using FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime;

namespace FENROBEX.Client.Winform.UIElements.Site
{
    partial class ucSiteDeleteData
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
            this.ucStartEndDateTime1 = new ucStartEndDateTime();
            this.SuspendLayout();
            // 
            // ucStartEndDateTime1
            // 
            this.ucStartEndDateTime1.EndDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.EndDateTimeLabel = "End date and time:";
            this.ucStartEndDateTime1.GroupControlText = " Delete Dates";
            this.ucStartEndDateTime1.Location = new System.Drawing.Point(12, 5);
            this.ucStartEndDateTime1.Name = "ucStartEndDateTime1";
            this.ucStartEndDateTime1.Size = new System.Drawing.Size(264, 98);
            this.ucStartEndDateTime1.StartDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.StartDateTimeLabel = "Start date and time:";
            this.ucStartEndDateTime1.TabIndex = 4;
            this.ucStartEndDateTime1.eNotifyStartDateTimeChanged += new ucStartEndDateTime.NotifyStartDateTimeChanged__delegate(this.ucStartEndDateTime1_eNotifyStartDateTimeChanged);
            this.ucStartEndDateTime1.eNotifyEndDateTimeChanged += new ucStartEndDateTime.NotifyEndDateTimeChanged__delegate(this.ucStartEndDateTime1_eNotifyEndDateTimeChanged);
            // 
            // ucSiteDeleteData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ucStartEndDateTime1);
            this.Name = "ucSiteDeleteData";
            this.Size = new System.Drawing.Size(288, 117);
            this.ResumeLayout(false);

        }

        #endregion

        private ucStartEndDateTime ucStartEndDateTime1;

    }
}
