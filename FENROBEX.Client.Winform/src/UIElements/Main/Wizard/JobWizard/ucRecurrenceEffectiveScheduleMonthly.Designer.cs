using System.Windows.Forms;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard
{
    partial class ucRecurrenceEffectiveScheduleMonthly
    {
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

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl lblMonthDay;
        private DevExpress.XtraEditors.SpinEdit seMonthDays;
        private TableLayoutPanel tableLayoutPanel2;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMonthDay = new DevExpress.XtraEditors.LabelControl();
            this.seMonthDays = new DevExpress.XtraEditors.SpinEdit();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pnlRecurrenceFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMonthDays.Properties)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlRecurrenceFill
            // 
            this.pnlRecurrenceFill.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pnlRecurrenceFill.Appearance.Options.UseBackColor = true;
            this.pnlRecurrenceFill.Location = new System.Drawing.Point(0, 126);
            this.pnlRecurrenceFill.Size = new System.Drawing.Size(337, 24);
            // 
            // lblMonthDay
            // 
            this.lblMonthDay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblMonthDay.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMonthDay.Appearance.Options.UseFont = true;
            this.lblMonthDay.Location = new System.Drawing.Point(3, 7);
            this.lblMonthDay.Name = "lblMonthDay";
            this.lblMonthDay.Size = new System.Drawing.Size(151, 13);
            this.lblMonthDay.TabIndex = 8;
            this.lblMonthDay.Text = "Select the first day in the month:";
            // 
            // seMonthDays
            // 
            this.seMonthDays.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.seMonthDays.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seMonthDays.Location = new System.Drawing.Point(160, 4);
            this.seMonthDays.Name = "seMonthDays";
            this.seMonthDays.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.seMonthDays.Properties.Appearance.Options.UseFont = true;
            this.seMonthDays.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.seMonthDays.Properties.Mask.EditMask = "##;";
            this.seMonthDays.Properties.MaxValue = new decimal(new int[] {
            27,
            0,
            0,
            0});
            this.seMonthDays.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seMonthDays.Size = new System.Drawing.Size(48, 19);
            this.seMonthDays.TabIndex = 9;
            this.seMonthDays.EditValueChanged += new System.EventHandler(this.seMonthDays_EditValueChanged);
            this.seMonthDays.Leave += new System.EventHandler(this.seMonthDays_Leave);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.lblMonthDay, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.seMonthDays, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 30);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(331, 28);
            this.tableLayoutPanel2.TabIndex = 10;
            // 
            // ucRecurrenceEffectiveScheduleMonthly
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "ucRecurrenceEffectiveScheduleMonthly";
            this.Size = new System.Drawing.Size(337, 150);
            this.Controls.SetChildIndex(this.pnlRecurrenceFill, 0);
            this.Controls.SetChildIndex(this.tableLayoutPanel2, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pnlRecurrenceFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seMonthDays.Properties)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
