namespace FENROBEX.Client.Winform
{
    partial class ucCompServiceStatusBase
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
            this.cmdStart = new DevExpress.XtraEditors.SimpleButton();
            this.cmdPause = new DevExpress.XtraEditors.SimpleButton();
            this.cmdStop = new DevExpress.XtraEditors.SimpleButton();
            this.cmdConfigure = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtons)).BeginInit();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Location = new System.Drawing.Point(-1, 183);
            this.grpButtons.LookAndFeel.SkinName = "Blue";
            this.grpButtons.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.grpButtons.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtons.Size = new System.Drawing.Size(422, 5);
            // 
            // cmdStart
            // 
            this.cmdStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdStart.Appearance.Image = global::FENROBEX.Client.Winform.Properties.Resources.Start;
            this.cmdStart.Appearance.Options.UseImage = true;
            this.cmdStart.Image = global::FENROBEX.Client.Winform.Properties.Resources.Start;
            this.cmdStart.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.cmdStart.Location = new System.Drawing.Point(29, 191);
            this.cmdStart.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdStart.LookAndFeel.UseDefaultLookAndFeel = true;
            this.cmdStart.Name = "cmdStart";
            this.cmdStart.Size = new System.Drawing.Size(24, 23);
            this.cmdStart.TabIndex = 5;
            this.cmdStart.Visible = false;
            this.cmdStart.Click += new System.EventHandler(this.cmdStart_Click);
            // 
            // cmdPause
            // 
            this.cmdPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdPause.Appearance.Image = global::FENROBEX.Client.Winform.Properties.Resources.Pause;
            this.cmdPause.Appearance.Options.UseImage = true;
            this.cmdPause.Image = global::FENROBEX.Client.Winform.Properties.Resources.Pause;
            this.cmdPause.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.cmdPause.Location = new System.Drawing.Point(55, 191);
            this.cmdPause.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdPause.LookAndFeel.UseDefaultLookAndFeel = true;
            this.cmdPause.Name = "cmdPause";
            this.cmdPause.Size = new System.Drawing.Size(24, 23);
            this.cmdPause.TabIndex = 5;
            this.cmdPause.Visible = false;
            this.cmdPause.Click += new System.EventHandler(this.cmdPause_Click);
            // 
            // cmdStop
            // 
            this.cmdStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdStop.Appearance.Image = global::FENROBEX.Client.Winform.Properties.Resources.Stop;
            this.cmdStop.Appearance.Options.UseImage = true;
            this.cmdStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.cmdStop.Image = global::FENROBEX.Client.Winform.Properties.Resources.Stop;
            this.cmdStop.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.cmdStop.Location = new System.Drawing.Point(3, 191);
            this.cmdStop.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdStop.LookAndFeel.UseDefaultLookAndFeel = true;
            this.cmdStop.Name = "cmdStop";
            this.cmdStop.Size = new System.Drawing.Size(24, 23);
            this.cmdStop.TabIndex = 5;
            this.cmdStop.Visible = false;
            this.cmdStop.Click += new System.EventHandler(this.cmdStop_Click);
            // 
            // cmdConfigure
            // 
            this.cmdConfigure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdConfigure.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdConfigure.Appearance.Options.UseFont = true;
            this.cmdConfigure.Location = new System.Drawing.Point(335, 191);
            this.cmdConfigure.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdConfigure.LookAndFeel.UseDefaultLookAndFeel = true;
            this.cmdConfigure.Name = "cmdConfigure";
            this.cmdConfigure.Size = new System.Drawing.Size(75, 23);
            this.cmdConfigure.TabIndex = 6;
            this.cmdConfigure.Text = "Configure";
            this.cmdConfigure.Click += new System.EventHandler(this.cmdConfigure_Click);
            // 
            // ucCompServiceStatusBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.cmdStop);
            this.Controls.Add(this.cmdConfigure);
            this.Controls.Add(this.cmdPause);
            this.Controls.Add(this.cmdStart);
            this.Name = "ucCompServiceStatusBase";
            this.Size = new System.Drawing.Size(413, 221);
            this.Controls.SetChildIndex(this.cmdStart, 0);
            this.Controls.SetChildIndex(this.cmdPause, 0);
            this.Controls.SetChildIndex(this.cmdConfigure, 0);
            this.Controls.SetChildIndex(this.cmdStop, 0);
            this.Controls.SetChildIndex(this.grpButtons, 0);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtons)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        protected DevExpress.XtraEditors.SimpleButton cmdStart;
        protected DevExpress.XtraEditors.SimpleButton cmdPause;
        protected DevExpress.XtraEditors.SimpleButton cmdStop;
        protected DevExpress.XtraEditors.SimpleButton cmdConfigure;
    }
}
