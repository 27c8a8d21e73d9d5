/*
 * Dialog form that hosts ucFindDuplicateRecordsSelection above a bottom panel holding a Start
 * button, and passes the user control's chosen record types out through RecordTypes.
 */
using System;
using System.Windows.Forms;

namespace FENROBEX.PQZIP.Viewer
{
    public class frmFindDuplicateRecordsSelection : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ucFindDuplicateRecordsSelection ucFindDuplicateRecordsSelection1;
        private DevExpress.XtraEditors.PanelControl pnlTop;
        private DevExpress.XtraEditors.PanelControl pnlBottom;
        private DevExpress.XtraEditors.SimpleButton cmdFindDuplicates;

        public frmFindDuplicateRecordsSelection()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ucFindDuplicateRecordsSelection1 = new ucFindDuplicateRecordsSelection();
            this.pnlTop = new DevExpress.XtraEditors.PanelControl();
            this.pnlBottom = new DevExpress.XtraEditors.PanelControl();
            this.cmdFindDuplicates = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTop)).BeginInit();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottom)).BeginInit();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // ucFindDuplicateRecordsSelection1
            // 
            this.ucFindDuplicateRecordsSelection1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucFindDuplicateRecordsSelection1.Location = new System.Drawing.Point(0, 0);
            this.ucFindDuplicateRecordsSelection1.Name = "ucFindDuplicateRecordsSelection1";
            this.ucFindDuplicateRecordsSelection1.Size = new System.Drawing.Size(435, 227);
            this.ucFindDuplicateRecordsSelection1.TabIndex = 0;
            // 
            // pnlTop
            // 
            this.pnlTop.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlTop.Controls.Add(this.ucFindDuplicateRecordsSelection1);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(435, 227);
            this.pnlTop.TabIndex = 1;
            // 
            // pnlBottom
            // 
            this.pnlBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlBottom.Controls.Add(this.cmdFindDuplicates);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 183);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(435, 44);
            this.pnlBottom.TabIndex = 2;
            // 
            // cmdFindDuplicates
            // 
            this.cmdFindDuplicates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdFindDuplicates.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdFindDuplicates.Location = new System.Drawing.Point(348, 9);
            this.cmdFindDuplicates.Name = "cmdFindDuplicates";
            this.cmdFindDuplicates.Size = new System.Drawing.Size(75, 23);
            this.cmdFindDuplicates.TabIndex = 0;
            this.cmdFindDuplicates.Text = "Start";
            this.cmdFindDuplicates.Click += new System.EventHandler(this.cmdFindDuplicates_Click);
            // 
            // frmFindDuplicateRecordsSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdFindDuplicates;
            this.ClientSize = new System.Drawing.Size(435, 227);
            this.Controls.Add(this.pnlBottom);
            this.Controls.Add(this.pnlTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFindDuplicateRecordsSelection";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Duplicate Record Types Selection";
            ((System.ComponentModel.ISupportInitialize)(this.pnlTop)).EndInit();
            this.pnlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottom)).EndInit();
            this.pnlBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Reads straight from the hosted control on each call, so it returns whatever the user has
        /// selected at that moment.
        /// </summary>
        public System.Collections.Generic.HashSet<string> RecordTypes
        {
            get { return ucFindDuplicateRecordsSelection1.RecordTypes; }
        }

        /// <summary>
        /// Start has DialogResult.Cancel and is also the form's CancelButton, so clicking it or
        /// pressing Escape closes the form with a Cancel result.
        /// </summary>
        private void cmdFindDuplicates_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
