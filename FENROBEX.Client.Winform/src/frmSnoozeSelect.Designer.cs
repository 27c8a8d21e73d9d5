using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform {
    partial class frmSnoozeSelect {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.ucSnoozeSelect1 = new FENROBEX.Client.Winform.ucSnoozeSelect();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Location = new System.Drawing.Point(0, 200);
            this.grpButtons.Size = new System.Drawing.Size(170, 0);
            this.grpButtons.Visible = false;
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.Location = new System.Drawing.Point(-1, -2);
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(0, 5);
            this.grpButtonsDivider.Visible = false;
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucSnoozeSelect1);
            this.pnlFormFill.Size = new System.Drawing.Size(170, 200);
            // 
            // ucSnoozeSelect1
            // 
            this.ucSnoozeSelect1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucSnoozeSelect1.Location = new System.Drawing.Point(2, 2);
            this.ucSnoozeSelect1.MessageID = 0;
            this.ucSnoozeSelect1.Name = "ucSnoozeSelect1";
            this.ucSnoozeSelect1.Size = new System.Drawing.Size(166, 195);
            this.ucSnoozeSelect1.TabIndex = 0;
            // 
            // frmSnoozeSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(170, 200);
            this.MinimumSize = new System.Drawing.Size(0, 0);
            this.Name = "frmSnoozeSelect";
            this.Text = "Snooze";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmSnoozeSelect_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSnoozeSelect_FormClosing);
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ucSnoozeSelect ucSnoozeSelect1;
    }
}
