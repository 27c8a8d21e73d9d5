using System.Windows.Forms;
namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class frmAddFactor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.SimpleButton cmdClose;
        private ucAddFactor ucAddFactor1;
        private DevExpress.XtraEditors.SimpleButton cmdAddFactor;
        private HelpProvider hpAddFactor;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

            this.ucAddFactor1 = new ucAddFactor();
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.cmdAddFactor = new DevExpress.XtraEditors.SimpleButton();
            this.hpAddFactor = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            this.grpButtonsDivider.BeginInit();
            this.pnlFormFill.BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();

            this.grpButtons.Controls.Add(this.cmdAddFactor);
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Location = new System.Drawing.Point(0, 414);
            this.grpButtons.Size = new System.Drawing.Size(410, 54);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdAddFactor, 0);

            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(422, 5);

            this.pnlFormFill.Controls.Add(this.ucAddFactor1);
            this.pnlFormFill.Size = new System.Drawing.Size(410, 414);
            // 
            // ucAddFactor1
            // 
            this.ucAddFactor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucAddFactor1.Location = new System.Drawing.Point(2, 2);
            this.ucAddFactor1.Margin = new System.Windows.Forms.Padding(4);
            this.ucAddFactor1.Name = "ucAddFactor1";
            this.ucAddFactor1.NodeComponent = null;
            this.ucAddFactor1.Size = new System.Drawing.Size(406, 410);
            this.ucAddFactor1.TabIndex = 0;
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(323, 19);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 1;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // cmdAddFactor
            //
            this.cmdAddFactor.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.cmdAddFactor.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAddFactor.Appearance.Options.UseFont = true;
            this.cmdAddFactor.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdAddFactor.Location = new System.Drawing.Point(222, 19);
            this.cmdAddFactor.Name = "cmdAddFactor";
            this.cmdAddFactor.Size = new System.Drawing.Size(95, 23);
            this.cmdAddFactor.TabIndex = 2;
            this.cmdAddFactor.Text = "Add Factor";
            this.cmdAddFactor.Click += new System.EventHandler(this.cmdAddFactor_Click);

            // 
            // frmAddFactor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(410, 468);
            this.HelpButton = true;
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmAddFactor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Factor";


            this.grpButtons.ResumeLayout(false);
            this.grpButtonsDivider.EndInit();
            this.pnlFormFill.EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion


        public FENROBEX.Client.Winform.Utils.SolsaVelNodeRecord NodeComponent
        {
            get { return this.ucAddFactor1.NodeComponent; }
            set { this.ucAddFactor1.NodeComponent = value; }
        }
    }
}
