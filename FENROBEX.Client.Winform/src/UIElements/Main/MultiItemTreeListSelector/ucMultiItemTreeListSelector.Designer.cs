using System.Windows.Forms;
namespace FENROBEX.Client.Winform.UIElements.Main.MultiItemTreeListSelector
{
    partial class ucMultiItemTreeListSelector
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
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.panelMiddleFill = new DevExpress.XtraEditors.PanelControl();
            this.lblLeftSide = new DevExpress.XtraEditors.LabelControl();
            this.cmdAdd = new DevExpress.XtraEditors.SimpleButton();
            this.cmdRemove = new DevExpress.XtraEditors.SimpleButton();
            this.leftTreeList = new DevExpress.XtraTreeList.TreeList();
            this.panelBottomFill = new DevExpress.XtraEditors.PanelControl();
            this.cmdSelectNone = new DevExpress.XtraEditors.SimpleButton();
            this.cmdSelectAll = new DevExpress.XtraEditors.SimpleButton();
            this.rightpanelMiddleFill = new DevExpress.XtraEditors.PanelControl();
            this.rightTreeList = new DevExpress.XtraTreeList.TreeList();
            this.lblRightSide = new DevExpress.XtraEditors.LabelControl();
            this.rightpanelBottomFill = new DevExpress.XtraEditors.PanelControl();
            this.cmdRightSelectNone = new DevExpress.XtraEditors.SimpleButton();
            this.cmdRightSelectAll = new DevExpress.XtraEditors.SimpleButton();
            this.grpControl = new DevExpress.XtraEditors.GroupControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelMiddleFill)).BeginInit();
            this.panelMiddleFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.leftTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottomFill)).BeginInit();
            this.panelBottomFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rightpanelMiddleFill)).BeginInit();
            this.rightpanelMiddleFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rightTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightpanelBottomFill)).BeginInit();
            this.rightpanelBottomFill.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpControl)).BeginInit();
            this.grpControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Appearance.BorderColor = System.Drawing.Color.Blue;
            this.splitContainerControl1.Appearance.Options.UseBorderColor = true;
            this.splitContainerControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Location = new System.Drawing.Point(2, 21);
            this.splitContainerControl1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.panelMiddleFill);
            this.splitContainerControl1.Panel1.Controls.Add(this.panelBottomFill);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.rightpanelMiddleFill);
            this.splitContainerControl1.Panel2.Controls.Add(this.rightpanelBottomFill);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(650, 427);
            this.splitContainerControl1.SplitterPosition = 283;
            this.splitContainerControl1.TabIndex = 0;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // panelMiddleFill
            // 
            this.panelMiddleFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelMiddleFill.Controls.Add(this.lblLeftSide);
            this.panelMiddleFill.Controls.Add(this.cmdAdd);
            this.panelMiddleFill.Controls.Add(this.cmdRemove);
            this.panelMiddleFill.Controls.Add(this.leftTreeList);
            this.panelMiddleFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMiddleFill.Location = new System.Drawing.Point(0, 0);
            this.panelMiddleFill.Margin = new System.Windows.Forms.Padding(4);
            this.panelMiddleFill.Name = "panelMiddleFill";
            this.panelMiddleFill.Size = new System.Drawing.Size(283, 382);
            this.panelMiddleFill.TabIndex = 28;
            // 
            // lblLeftSide
            // 
            this.lblLeftSide.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLeftSide.Appearance.Options.UseFont = true;
            this.lblLeftSide.Location = new System.Drawing.Point(2, 4);
            this.lblLeftSide.Margin = new System.Windows.Forms.Padding(4);
            this.lblLeftSide.Name = "lblLeftSide";
            this.lblLeftSide.Size = new System.Drawing.Size(83, 17);
            this.lblLeftSide.TabIndex = 30;
            this.lblLeftSide.Text = "labelControl1";
            // 
            // cmdAdd
            // 
            this.cmdAdd.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdAdd.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAdd.Appearance.Options.UseFont = true;
            this.cmdAdd.Location = new System.Drawing.Point(239, 22);
            this.cmdAdd.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdAdd.Margin = new System.Windows.Forms.Padding(4);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(35, 29);
            this.cmdAdd.TabIndex = 29;
            this.cmdAdd.Text = ">>";
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // cmdRemove
            // 
            this.cmdRemove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cmdRemove.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRemove.Appearance.Options.UseFont = true;
            this.cmdRemove.Location = new System.Drawing.Point(239, 58);
            this.cmdRemove.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdRemove.Margin = new System.Windows.Forms.Padding(4);
            this.cmdRemove.Name = "cmdRemove";
            this.cmdRemove.Size = new System.Drawing.Size(35, 29);
            this.cmdRemove.TabIndex = 28;
            this.cmdRemove.Text = "<<";
            this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
            // 
            // leftTreeList
            // 
            this.leftTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.leftTreeList.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(196)))), ((int)(((byte)(68)))));
            this.leftTreeList.Appearance.FocusedCell.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.leftTreeList.Appearance.FocusedCell.Options.UseBackColor = true;
            this.leftTreeList.Appearance.FocusedCell.Options.UseFont = true;
            this.leftTreeList.Location = new System.Drawing.Point(2, 22);
            this.leftTreeList.Margin = new System.Windows.Forms.Padding(4);
            this.leftTreeList.Name = "leftTreeList";
            this.leftTreeList.OptionsBehavior.AllowExpandOnDblClick = false;
            this.leftTreeList.OptionsBehavior.AllowIncrementalSearch = true;
            this.leftTreeList.OptionsBehavior.Editable = false;
            this.leftTreeList.OptionsBehavior.ExpandNodeOnDrag = false;
            this.leftTreeList.OptionsBehavior.MoveOnEdit = false;
            this.leftTreeList.OptionsSelection.MultiSelect = true;
            this.leftTreeList.OptionsView.ShowCheckBoxes = true;
            this.leftTreeList.OptionsView.ShowColumns = false;
            this.leftTreeList.Size = new System.Drawing.Size(234, 351);
            this.leftTreeList.TabIndex = 27;
            this.leftTreeList.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.leftTreeList_AfterCheckNode);
            this.leftTreeList.MouseDoubleClick += new MouseEventHandler(this.leftTreeList_MouseDoubleClick);
            // 
            // panelBottomFill
            // 
            this.panelBottomFill.Controls.Add(this.cmdSelectNone);
            this.panelBottomFill.Controls.Add(this.cmdSelectAll);
            this.panelBottomFill.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottomFill.Location = new System.Drawing.Point(0, 382);
            this.panelBottomFill.Margin = new System.Windows.Forms.Padding(4);
            this.panelBottomFill.Name = "panelBottomFill";
            this.panelBottomFill.Size = new System.Drawing.Size(283, 41);
            this.panelBottomFill.TabIndex = 27;
            // 
            // cmdSelectNone
            // 
            this.cmdSelectNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdSelectNone.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectNone.Appearance.Options.UseFont = true;
            this.cmdSelectNone.Location = new System.Drawing.Point(61, 6);
            this.cmdSelectNone.Margin = new System.Windows.Forms.Padding(4);
            this.cmdSelectNone.Name = "cmdSelectNone";
            this.cmdSelectNone.Size = new System.Drawing.Size(48, 29);
            this.cmdSelectNone.TabIndex = 1;
            this.cmdSelectNone.Text = "None";
            this.cmdSelectNone.Click += new System.EventHandler(this.cmdSelectNone_Click);
            // 
            // cmdSelectAll
            // 
            this.cmdSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdSelectAll.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectAll.Appearance.Options.UseFont = true;
            this.cmdSelectAll.Location = new System.Drawing.Point(6, 6);
            this.cmdSelectAll.Margin = new System.Windows.Forms.Padding(4);
            this.cmdSelectAll.Name = "cmdSelectAll";
            this.cmdSelectAll.Size = new System.Drawing.Size(48, 29);
            this.cmdSelectAll.TabIndex = 0;
            this.cmdSelectAll.Text = "All";
            this.cmdSelectAll.Click += new System.EventHandler(this.cmdSelectAll_Click);
            // 
            // rightpanelMiddleFill
            // 
            this.rightpanelMiddleFill.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rightpanelMiddleFill.Controls.Add(this.rightTreeList);
            this.rightpanelMiddleFill.Controls.Add(this.lblRightSide);
            this.rightpanelMiddleFill.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rightpanelMiddleFill.Location = new System.Drawing.Point(0, 0);
            this.rightpanelMiddleFill.Margin = new System.Windows.Forms.Padding(4);
            this.rightpanelMiddleFill.Name = "rightpanelMiddleFill";
            this.rightpanelMiddleFill.Size = new System.Drawing.Size(357, 382);
            this.rightpanelMiddleFill.TabIndex = 29;
            // 
            // rightTreeList
            // 
            this.rightTreeList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rightTreeList.Appearance.FocusedCell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(196)))), ((int)(((byte)(68)))));
            this.rightTreeList.Appearance.FocusedCell.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rightTreeList.Appearance.FocusedCell.Options.UseBackColor = true;
            this.rightTreeList.Appearance.FocusedCell.Options.UseFont = true;
            this.rightTreeList.Location = new System.Drawing.Point(1, 22);
            this.rightTreeList.Margin = new System.Windows.Forms.Padding(4);
            this.rightTreeList.Name = "rightTreeList";
            this.rightTreeList.OptionsBehavior.AllowExpandOnDblClick = false;
            this.rightTreeList.OptionsBehavior.AllowIncrementalSearch = true;
            this.rightTreeList.OptionsBehavior.Editable = false;
            this.rightTreeList.OptionsBehavior.ExpandNodeOnDrag = false;
            this.rightTreeList.OptionsBehavior.MoveOnEdit = false;
            this.rightTreeList.OptionsSelection.MultiSelect = true;
            this.rightTreeList.OptionsView.ShowCheckBoxes = true;
            this.rightTreeList.OptionsView.ShowColumns = false;
            this.rightTreeList.Size = new System.Drawing.Size(352, 351);
            this.rightTreeList.TabIndex = 29;
            this.rightTreeList.AfterCheckNode += new DevExpress.XtraTreeList.NodeEventHandler(this.rightTreeList_AfterCheckNode);
            this.rightTreeList.MouseDoubleClick += new MouseEventHandler(this.rightTreeList_MouseDoubleClick);
            // 
            // lblRightSide
            // 
            this.lblRightSide.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRightSide.Appearance.Options.UseFont = true;
            this.lblRightSide.Location = new System.Drawing.Point(1, 4);
            this.lblRightSide.Margin = new System.Windows.Forms.Padding(4);
            this.lblRightSide.Name = "lblRightSide";
            this.lblRightSide.Size = new System.Drawing.Size(83, 17);
            this.lblRightSide.TabIndex = 28;
            this.lblRightSide.Text = "labelControl1";
            // 
            // rightpanelBottomFill
            // 
            this.rightpanelBottomFill.Controls.Add(this.cmdRightSelectNone);
            this.rightpanelBottomFill.Controls.Add(this.cmdRightSelectAll);
            this.rightpanelBottomFill.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.rightpanelBottomFill.Location = new System.Drawing.Point(0, 382);
            this.rightpanelBottomFill.Margin = new System.Windows.Forms.Padding(4);
            this.rightpanelBottomFill.Name = "rightpanelBottomFill";
            this.rightpanelBottomFill.Size = new System.Drawing.Size(357, 41);
            this.rightpanelBottomFill.TabIndex = 28;
            // 
            // cmdRightSelectNone
            // 
            this.cmdRightSelectNone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdRightSelectNone.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRightSelectNone.Appearance.Options.UseFont = true;
            this.cmdRightSelectNone.Location = new System.Drawing.Point(61, 6);
            this.cmdRightSelectNone.Margin = new System.Windows.Forms.Padding(4);
            this.cmdRightSelectNone.Name = "cmdRightSelectNone";
            this.cmdRightSelectNone.Size = new System.Drawing.Size(48, 29);
            this.cmdRightSelectNone.TabIndex = 2;
            this.cmdRightSelectNone.Text = "None";
            this.cmdRightSelectNone.Click += new System.EventHandler(this.cmdRightSelectNone_Click);
            // 
            // cmdRightSelectAll
            // 
            this.cmdRightSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdRightSelectAll.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRightSelectAll.Appearance.Options.UseFont = true;
            this.cmdRightSelectAll.Location = new System.Drawing.Point(6, 6);
            this.cmdRightSelectAll.Margin = new System.Windows.Forms.Padding(4);
            this.cmdRightSelectAll.Name = "cmdRightSelectAll";
            this.cmdRightSelectAll.Size = new System.Drawing.Size(48, 29);
            this.cmdRightSelectAll.TabIndex = 0;
            this.cmdRightSelectAll.Text = "All";
            this.cmdRightSelectAll.Click += new System.EventHandler(this.cmdRightSelectAll_Click);
            // 
            // grpControl
            // 
            this.grpControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.grpControl.Controls.Add(this.splitContainerControl1);
            this.grpControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpControl.Location = new System.Drawing.Point(0, 0);
            this.grpControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.grpControl.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpControl.Margin = new System.Windows.Forms.Padding(4);
            this.grpControl.Name = "grpControl";
            this.grpControl.Size = new System.Drawing.Size(654, 450);
            this.grpControl.TabIndex = 1;
            this.grpControl.Text = "groupControl1";
            // 
            // ucMultiItemTreeListSelector
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.grpControl);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ucMultiItemTreeListSelector";
            this.Size = new System.Drawing.Size(654, 450);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelMiddleFill)).EndInit();
            this.panelMiddleFill.ResumeLayout(false);
            this.panelMiddleFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.leftTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelBottomFill)).EndInit();
            this.panelBottomFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rightpanelMiddleFill)).EndInit();
            this.rightpanelMiddleFill.ResumeLayout(false);
            this.rightpanelMiddleFill.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rightTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightpanelBottomFill)).EndInit();
            this.rightpanelBottomFill.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpControl)).EndInit();
            this.grpControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        #region Private Fields
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraEditors.GroupControl grpControl;
        private DevExpress.XtraEditors.PanelControl panelMiddleFill;
        private DevExpress.XtraEditors.LabelControl lblLeftSide;
        private DevExpress.XtraEditors.SimpleButton cmdAdd;
        private DevExpress.XtraEditors.SimpleButton cmdRemove;
        private DevExpress.XtraEditors.PanelControl panelBottomFill;
        private DevExpress.XtraEditors.SimpleButton cmdSelectAll;
        private DevExpress.XtraEditors.PanelControl rightpanelMiddleFill;
        private DevExpress.XtraEditors.LabelControl lblRightSide;
        private DevExpress.XtraEditors.PanelControl rightpanelBottomFill;
        private DevExpress.XtraEditors.SimpleButton cmdRightSelectAll;
        private DevExpress.XtraEditors.SimpleButton cmdSelectNone;
        private DevExpress.XtraEditors.SimpleButton cmdRightSelectNone;
        private DevExpress.XtraTreeList.TreeList leftTreeList;
        private DevExpress.XtraTreeList.TreeList rightTreeList;        
        #endregion
    }
}
