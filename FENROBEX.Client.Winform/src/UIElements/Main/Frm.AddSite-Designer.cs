/*
 * Designer half of frmAddSite: it builds the embedded ucAddSite control, docked to fill
 * pnlFormFill, and puts Add Site and Cancel buttons in grpButtons. grpButtons, grpButtonsDivider
 * and pnlFormFill are configured but not created here, so they must exist before
 * InitializeComponent runs. Layout stays suspended until all settings are applied. Click,
 * TextChanged and KeyUp go to handlers in the code-behind, and Enter and Escape map to the two
 * buttons.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class frmAddSite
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
                // Child controls such as ucAddSite1 are not in this container; base.Dispose
                // releases them through the form's control tree.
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
            this.ucAddSite1 = new FENROBEX.Client.Winform.UIElements.Main.ucAddSite();
            this.cmdAddSite = new DevExpress.XtraEditors.SimpleButton();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.hpAddSite = new HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            //
            // grpButtons
            //
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Controls.Add(this.cmdAddSite);
            this.grpButtons.Location = new System.Drawing.Point(0, 456);
            this.grpButtons.Size = new System.Drawing.Size(533, 46);
            this.grpButtons.Controls.SetChildIndex(this.cmdAddSite, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(2807, 5);
            //
            // pnlFormFill
            //
            this.pnlFormFill.Controls.Add(this.ucAddSite1);
            this.pnlFormFill.Size = new System.Drawing.Size(533, 456);
            // 
            // ucAddSite1
            // 
            this.ucAddSite1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hpAddSite.SetHelpKeyword(this.ucAddSite1, "");
            this.hpAddSite.SetHelpNavigator(this.ucAddSite1, System.Windows.Forms.HelpNavigator.Topic);
            this.ucAddSite1.Location = new System.Drawing.Point(2, 2);
            this.ucAddSite1.Margin = new Padding(5, 5, 5, 5);
            this.ucAddSite1.Name = "ucAddSite1";
            this.ucAddSite1.ParentComponent = null;
            this.hpAddSite.SetShowHelp(this.ucAddSite1, true);
            this.ucAddSite1.Size = new System.Drawing.Size(529, 452);
            this.ucAddSite1.TabIndex = 0;
            // 
            // cmdAddSite
            // 
            this.cmdAddSite.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cmdAddSite.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAddSite.Appearance.Options.UseFont = true;
            this.cmdAddSite.Location = new System.Drawing.Point(367, 14);
            this.cmdAddSite.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdAddSite.Name = "cmdAddSite";
            this.cmdAddSite.Size = new System.Drawing.Size(75, 23);
            this.cmdAddSite.TabIndex = 1;
            this.cmdAddSite.Text = "Add Site";
            this.cmdAddSite.Click += new System.EventHandler(this.cmdAddSite_Click);
            this.cmdAddSite.TextChanged += new System.EventHandler(this.cmdAddSite_TextChanged);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(446, 14);
            this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 0;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // hpAddSite
            // 
            this.hpAddSite.HelpNamespace = "D:\\Development\\Various projects\\test.chm";
            // 
            // frmAddSite
            // 
            this.AcceptButton = this.cmdAddSite;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(533, 502);
            this.HelpButton = true;
            this.CancelButton = this.cmdCancel;
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmAddSite";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Site";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmAddSite_KeyUp);
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        /// <summary>
        /// Delegate used to finish the add process on the UI thread
        /// </summary>
        /// <param name="Result">True - success, False - an error occurred</param>
        private delegate void AddSiteFinished__delegate(bool Result);

        /// <summary>
        /// Fields referenced by the code-behind; renaming them means changing both partial files.
        /// </summary>
        private FENROBEX.Client.Winform.UIElements.Main.ucAddSite ucAddSite1;
        /// <summary>
        /// As AcceptButton, Enter triggers this button's Click.
        /// </summary>
        private SimpleButton cmdAddSite;
        /// <summary>
        /// Its DialogResult.Cancel and its CancelButton role let Escape or a click end the dialog.
        /// </summary>
        private SimpleButton cmdCancel;
        /// <summary>
        /// Shows help for ucAddSite1 with an empty keyword and the Topic navigator.
        /// </summary>
        private HelpProvider hpAddSite;
    }
}
