using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucPQZIPViewer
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
            pnlFill = new DevExpress.XtraEditors.PanelControl();
            grdPQZIPFiles = new ucMultiProgressPQZIPFiles();
            pnlBottom = new DevExpress.XtraEditors.PanelControl();
            lblNumOfRecords = new DevExpress.XtraEditors.LabelControl();
            lblTotalRecords = new DevExpress.XtraEditors.LabelControl();
            pnlTop = new DevExpress.XtraEditors.PanelControl();
            grpFilter = new DevExpress.XtraEditors.GroupControl();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            txtTotalResults = new DevExpress.XtraEditors.SpinEdit();
            lblTotalResults = new DevExpress.XtraEditors.LabelControl();
            lblFilterSelection = new DevExpress.XtraEditors.LabelControl();
            cboStatus = new DevExpress.XtraEditors.LookUpEdit();
            cmdSearch = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)pnlFill).BeginInit();
            pnlFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pnlBottom).BeginInit();
            pnlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pnlTop).BeginInit();
            pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)grpFilter).BeginInit();
            grpFilter.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)txtTotalResults.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cboStatus.Properties).BeginInit();
            SuspendLayout();
            // 
            // pnlFill
            // 
            pnlFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlFill.Controls.Add(grdPQZIPFiles);
            pnlFill.Controls.Add(pnlBottom);
            pnlFill.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlFill.Location = new System.Drawing.Point(0, 88);
            pnlFill.Name = "pnlFill";
            pnlFill.Size = new System.Drawing.Size(1111, 620);
            pnlFill.TabIndex = 0;
            // 
            // grdPQZIPFiles
            // 
            grdPQZIPFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            grdPQZIPFiles.GridCaption = "Check the components you wish to delete.";
            grdPQZIPFiles.HideTitle = true;
            grdPQZIPFiles.Location = new System.Drawing.Point(0, 0);
            grdPQZIPFiles.Name = "grdPQZIPFiles";
            grdPQZIPFiles.FENROBEXNodeComponent = null;
            grdPQZIPFiles.PQZIPFilter = Filter.All;
            grdPQZIPFiles.Size = new System.Drawing.Size(1111, 593);
            grdPQZIPFiles.TabIndex = 2;
            grdPQZIPFiles.Title = "";
            grdPQZIPFiles.TotalResults = 0;
            // 
            // pnlBottom
            // 
            pnlBottom.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlBottom.Controls.Add(lblNumOfRecords);
            pnlBottom.Controls.Add(lblTotalRecords);
            pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnlBottom.Location = new System.Drawing.Point(0, 593);
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Size = new System.Drawing.Size(1111, 27);
            pnlBottom.TabIndex = 1;
            // 
            // lblNumOfRecords
            // 
            lblNumOfRecords.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            lblNumOfRecords.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lblNumOfRecords.Appearance.Options.UseFont = true;
            lblNumOfRecords.Location = new System.Drawing.Point(74, 6);
            lblNumOfRecords.Name = "lblNumOfRecords";
            lblNumOfRecords.Size = new System.Drawing.Size(0, 13);
            lblNumOfRecords.TabIndex = 3;
            // 
            // lblTotalRecords
            // 
            lblTotalRecords.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            lblTotalRecords.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lblTotalRecords.Appearance.Options.UseFont = true;
            lblTotalRecords.Location = new System.Drawing.Point(3, 6);
            lblTotalRecords.Name = "lblTotalRecords";
            lblTotalRecords.Size = new System.Drawing.Size(65, 13);
            lblTotalRecords.TabIndex = 2;
            lblTotalRecords.Text = "Total records:";
            // 
            // pnlTop
            // 
            pnlTop.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pnlTop.Controls.Add(grpFilter);
            pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            pnlTop.Location = new System.Drawing.Point(0, 0);
            pnlTop.Name = "pnlTop";
            pnlTop.Size = new System.Drawing.Size(1111, 88);
            pnlTop.TabIndex = 1;
            // 
            // grpFilter
            // 
            grpFilter.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            grpFilter.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            grpFilter.Appearance.Options.UseFont = true;
            grpFilter.Controls.Add(tableLayoutPanel1);
            grpFilter.Location = new System.Drawing.Point(3, 3);
            grpFilter.LookAndFeel.UseDefaultLookAndFeel = false;
            grpFilter.LookAndFeel.UseWindowsXPTheme = true;
            grpFilter.Name = "grpFilter";
            grpFilter.Size = new System.Drawing.Size(1105, 80);
            grpFilter.TabIndex = 0;
            grpFilter.Text = "Filter settings";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel1.Controls.Add(txtTotalResults, 1, 1);
            tableLayoutPanel1.Controls.Add(lblTotalResults, 0, 1);
            tableLayoutPanel1.Controls.Add(lblFilterSelection, 0, 0);
            tableLayoutPanel1.Controls.Add(cboStatus, 1, 0);
            tableLayoutPanel1.Controls.Add(cmdSearch, 2, 1);
            tableLayoutPanel1.Location = new System.Drawing.Point(15, 21);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(1085, 54);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // txtTotalResults
            // 
            txtTotalResults.Anchor = System.Windows.Forms.AnchorStyles.Left;
            txtTotalResults.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            txtTotalResults.Location = new System.Drawing.Point(218, 30);
            txtTotalResults.Name = "txtTotalResults";
            txtTotalResults.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            txtTotalResults.Properties.Appearance.Options.UseFont = true;
            txtTotalResults.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txtTotalResults.Properties.Mask.EditMask = "#########";
            txtTotalResults.Size = new System.Drawing.Size(118, 19);
            txtTotalResults.TabIndex = 2;
            // 
            // lblTotalResults
            // 
            lblTotalResults.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblTotalResults.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lblTotalResults.Appearance.Options.UseFont = true;
            lblTotalResults.Location = new System.Drawing.Point(3, 33);
            lblTotalResults.Name = "lblTotalResults";
            lblTotalResults.Size = new System.Drawing.Size(60, 13);
            lblTotalResults.TabIndex = 1;
            lblTotalResults.Text = "Total results:";
            // 
            // lblFilterSelection
            // 
            lblFilterSelection.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblFilterSelection.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            lblFilterSelection.Appearance.Options.UseFont = true;
            lblFilterSelection.Location = new System.Drawing.Point(3, 6);
            lblFilterSelection.Name = "lblFilterSelection";
            lblFilterSelection.Size = new System.Drawing.Size(209, 13);
            lblFilterSelection.TabIndex = 0;
            lblFilterSelection.Text = "Select a status for the displayed PQZIP files:";
            // 
            // cboStatus
            // 
            cboStatus.Anchor = System.Windows.Forms.AnchorStyles.Left;
            cboStatus.Location = new System.Drawing.Point(218, 3);
            cboStatus.Name = "cboStatus";
            cboStatus.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            cboStatus.Properties.Appearance.Options.UseFont = true;
            cboStatus.Properties.BestFitMode = DevExpress.XtraEditors.Controls.BestFitMode.BestFit;
            cboStatus.Properties.BestFitRowCount = 5;
            cboStatus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cboStatus.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] { new DevExpress.XtraEditors.Controls.LookUpColumnInfo("key", "key", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default) });
            cboStatus.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] { new DevExpress.XtraEditors.Controls.LookUpColumnInfo("text", "text") });
            cboStatus.Properties.DisplayMember = "text";
            cboStatus.Properties.DropDownRows = 1;
            cboStatus.Properties.NullText = "";
            cboStatus.Properties.PopupFormMinSize = new System.Drawing.Size(10, 10);
            cboStatus.Properties.PopupSizeable = false;
            cboStatus.Properties.PopupWidth = 80;
            cboStatus.Properties.ShowFooter = false;
            cboStatus.Properties.ShowHeader = false;
            cboStatus.Properties.ShowLines = false;
            cboStatus.Properties.ValueMember = "key";
            cboStatus.Size = new System.Drawing.Size(118, 19);
            cboStatus.TabIndex = 1;
            cboStatus.QueryPopUp += cboStatus_QueryPopUp;
            // 
            // cmdSearch
            // 
            cmdSearch.Anchor = System.Windows.Forms.AnchorStyles.Right;
            cmdSearch.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
            cmdSearch.Appearance.Options.UseFont = true;
            cmdSearch.Location = new System.Drawing.Point(1007, 28);
            cmdSearch.Name = "cmdSearch";
            cmdSearch.Size = new System.Drawing.Size(75, 23);
            cmdSearch.TabIndex = 3;
            cmdSearch.Text = "Search";
            cmdSearch.Click += cmdSearch_Click;
            // 
            // ucPQZIPViewer
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pnlFill);
            Controls.Add(pnlTop);
            Name = "ucPQZIPViewer";
            Size = new System.Drawing.Size(1111, 708);
            ((System.ComponentModel.ISupportInitialize)pnlFill).EndInit();
            pnlFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pnlBottom).EndInit();
            pnlBottom.ResumeLayout(false);
            pnlBottom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pnlTop).EndInit();
            pnlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)grpFilter).EndInit();
            grpFilter.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)txtTotalResults.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cboStatus.Properties).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.PanelControl pnlFill;
        private DevExpress.XtraEditors.PanelControl pnlTop;
        private DevExpress.XtraEditors.GroupControl grpFilter;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.LabelControl lblFilterSelection;
        private DevExpress.XtraEditors.LookUpEdit cboStatus;
        private DevExpress.XtraEditors.SimpleButton cmdSearch;
        private DevExpress.XtraEditors.LabelControl lblTotalResults;
        private DevExpress.XtraEditors.PanelControl pnlBottom;
        private DevExpress.XtraEditors.LabelControl lblTotalRecords;
        private DevExpress.XtraEditors.LabelControl lblNumOfRecords;
        private DevExpress.XtraEditors.SpinEdit txtTotalResults;
        private ucMultiProgressPQZIPFiles grdPQZIPFiles;

    }
}
