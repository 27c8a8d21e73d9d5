/*
 * Designer half of frmRemoveLocalNode: it fills pnlFormFill with the ucRemoveLocalNode component
 * and adds Remove node and Cancel buttons to grpButtons. The designer creates hpRemoveNode but
 * gives it no settings; OnLoad supplies its namespace and keyword.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class frmRemoveLocalNode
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
            // The designer adds components only when it needs them, so the container can be null.
            if (disposing && (components != null))
            {
                // Child controls are released by base.Dispose, not by this container.
                components.Dispose();
            }
            // The base call must run even when disposing is false, so the base form can release
            // its own resources.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucRemoveNode1 = new FENROBEX.Client.Winform.UIElements.Main.ucRemoveLocalNode();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdRemoveNode = new DevExpress.XtraEditors.SimpleButton();
            this.hpRemoveNode = new HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdRemoveNode);
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Location = new System.Drawing.Point(0, 286);
            this.grpButtons.Size = new System.Drawing.Size(490, 53);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdRemoveNode, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.Location = new System.Drawing.Point(-8, 3);
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(1180, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucRemoveNode1);
            this.pnlFormFill.Size = new System.Drawing.Size(490, 286);
            // 
            // ucRemoveNode1
            // 
            this.ucRemoveNode1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucRemoveNode1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucRemoveNode1.IsErrorOccurred = false;
            this.ucRemoveNode1.Location = new System.Drawing.Point(2, 2);
            this.ucRemoveNode1.Margin = new System.Windows.Forms.Padding(8, 8, 8, 8);
            this.ucRemoveNode1.Name = "ucRemoveNode1";
            this.ucRemoveNode1.Size = new System.Drawing.Size(486, 282);
            this.ucRemoveNode1.TabIndex = 0;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(403, 18);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdRemoveNode
            // 
            this.cmdRemoveNode.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cmdRemoveNode.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRemoveNode.Appearance.Options.UseFont = true;
            this.cmdRemoveNode.Location = new System.Drawing.Point(319, 18);
            this.cmdRemoveNode.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdRemoveNode.Name = "cmdRemoveNode";
            this.cmdRemoveNode.Size = new System.Drawing.Size(78, 23);
            this.cmdRemoveNode.TabIndex = 5;
            this.cmdRemoveNode.Text = "Remove node";
            this.cmdRemoveNode.Click += new System.EventHandler(this.cmdRemoveNode_Click);
            this.cmdRemoveNode.TextChanged += new System.EventHandler(this.cmdRemoveNode_TextChanged);
            // 
            // frmRemoveLocalNode
            // 
            this.AcceptButton = this.cmdRemoveNode;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(490, 339);
            this.HelpButton = true;
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmRemoveLocalNode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Remove Node";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Declared as ucRemoveLocalNode but named ucRemoveNode1; the code-behind uses this name.
        /// </summary>
        private ucRemoveLocalNode ucRemoveNode1;
        /// <summary>
        /// The code-behind turns this off during removal and back on after a failure.
        /// </summary>
        private SimpleButton cmdCancel;
        /// <summary>
        /// As AcceptButton it answers Enter, and its TextChanged handler resizes it next to
        /// cmdCancel.
        /// </summary>
        private SimpleButton cmdRemoveNode;
        /// <summary>
        /// Has no namespace until OnLoad sets it from Globals.
        /// </summary>
        private HelpProvider hpRemoveNode;

    }
}
