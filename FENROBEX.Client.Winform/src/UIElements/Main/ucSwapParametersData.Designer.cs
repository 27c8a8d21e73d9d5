namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucSwapParametersData
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.pnlFill = new DevExpress.XtraEditors.PanelControl();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.ucStartEndDateTime1 = new FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cboDestParameter = new DevExpress.XtraEditors.LookUpEdit();
            this.cboSourceParam = new DevExpress.XtraEditors.LookUpEdit();
            this.lblWith = new DevExpress.XtraEditors.LabelControl();
            this.lblSwap = new DevExpress.XtraEditors.LabelControl();
            this.lblDesc = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).BeginInit();
            this.pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDestParameter.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboSourceParam.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFill
            // 
            this.pnlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlFill.Controls.Add(this.groupControl1);
            this.pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFill.Location = new System.Drawing.Point(0, 0);
            this.pnlFill.Name = "pnlFill";
            this.pnlFill.Size = new System.Drawing.Size(306, 158);
            this.pnlFill.TabIndex = 0;
            // 
            // groupControl1
            // 
            this.groupControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupControl1.Controls.Add(this.ucStartEndDateTime1);
            this.groupControl1.Controls.Add(this.tableLayoutPanel1);
            this.groupControl1.Controls.Add(this.lblDesc);
            this.groupControl1.Location = new System.Drawing.Point(5, 4);
            this.groupControl1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.groupControl1.LookAndFeel.UseWindowsXPTheme = true;
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(295, 147);
            this.groupControl1.TabIndex = 6;
            // 
            // ucStartEndDateTime1
            // 
            this.ucStartEndDateTime1.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ucStartEndDateTime1.EndDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.EndDateTimeLabel = "End date and time:";
            this.ucStartEndDateTime1.GroupControlText = "";
            this.ucStartEndDateTime1.Location = new System.Drawing.Point(15, 83);
            this.ucStartEndDateTime1.Name = "ucStartEndDateTime1";
            this.ucStartEndDateTime1.Size = new System.Drawing.Size(275, 56);
            this.ucStartEndDateTime1.StartDateTime = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.ucStartEndDateTime1.StartDateTimeLabel = "Start date and time:";
            this.ucStartEndDateTime1.TabIndex = 5;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.cboDestParameter, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.cboSourceParam, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblWith, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblSwap, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 53);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(275, 24);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // cboDestParameter
            // 
            this.cboDestParameter.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboDestParameter.EditValue = "";
            this.cboDestParameter.Location = new System.Drawing.Point(162, 3);
            this.cboDestParameter.Name = "cboDestParameter";
            this.cboDestParameter.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDestParameter.Properties.Appearance.Options.UseFont = true;
            this.cboDestParameter.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboDestParameter.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboDestParameter.Properties.NullText = "";
            this.cboDestParameter.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboDestParameter.Properties.ShowFooter = false;
            this.cboDestParameter.Properties.ShowHeader = false;
            this.cboDestParameter.Properties.ShowLines = false;
            this.cboDestParameter.Size = new System.Drawing.Size(42, 19);
            this.cboDestParameter.TabIndex = 3;
            // 
            // cboSourceParam
            // 
            this.cboSourceParam.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cboSourceParam.Location = new System.Drawing.Point(89, 3);
            this.cboSourceParam.Name = "cboSourceParam";
            this.cboSourceParam.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboSourceParam.Properties.Appearance.Options.UseFont = true;
            this.cboSourceParam.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            this.cboSourceParam.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cboSourceParam.Properties.NullText = "";
            this.cboSourceParam.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            this.cboSourceParam.Properties.ShowFooter = false;
            this.cboSourceParam.Properties.ShowHeader = false;
            this.cboSourceParam.Properties.ShowLines = false;
            this.cboSourceParam.Size = new System.Drawing.Size(42, 19);
            this.cboSourceParam.TabIndex = 1;
            // 
            // lblWith
            // 
            this.lblWith.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblWith.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWith.Appearance.Options.UseFont = true;
            this.lblWith.Location = new System.Drawing.Point(137, 6);
            this.lblWith.Name = "lblWith";
            this.lblWith.Size = new System.Drawing.Size(19, 13);
            this.lblWith.TabIndex = 2;
            this.lblWith.Text = "with";
            // 
            // lblSwap
            // 
            this.lblSwap.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblSwap.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSwap.Appearance.Options.UseFont = true;
            this.lblSwap.Location = new System.Drawing.Point(3, 6);
            this.lblSwap.Name = "lblSwap";
            this.lblSwap.Size = new System.Drawing.Size(80, 13);
            this.lblSwap.TabIndex = 0;
            this.lblSwap.Text = "Swap parameter:";
            // 
            // lblDesc
            // 
            this.lblDesc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDesc.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesc.Appearance.Options.UseFont = true;
            this.lblDesc.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblDesc.Location = new System.Drawing.Point(15, 21);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(279, 26);
            this.lblDesc.TabIndex = 0;
            this.lblDesc.Text = "This operation allows for swapping data between two parameters.";
            // 
            // ucSwapParametersData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.pnlFill);
            this.Name = "ucSwapParametersData";
            this.Size = new System.Drawing.Size(306, 158);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFill)).EndInit();
            this.pnlFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cboDestParameter.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cboSourceParam.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.PanelControl pnlFill;
        private DevExpress.XtraEditors.LabelControl lblDesc;
        private DevExpress.XtraEditors.LookUpEdit cboSourceParam;
        private DevExpress.XtraEditors.LabelControl lblSwap;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.LookUpEdit cboDestParameter;
        private DevExpress.XtraEditors.LabelControl lblWith;
        private FENROBEX.Client.Winform.UIElements.Main.StartEndDateTime.ucStartEndDateTime ucStartEndDateTime1;
        private DevExpress.XtraEditors.GroupControl groupControl1;
    }
}
