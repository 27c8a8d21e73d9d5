namespace FENROBEX.Client.Winform.UIElements.Main
{
    partial class ucInstallSQLExpress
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
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.lblInstructions = new DevExpress.XtraEditors.LabelControl();
            this.cmdSelectInstallation = new DevExpress.XtraEditors.SimpleButton();
            this.txtPath = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPath.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // lblInstructions
            // 
            this.lblInstructions.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblInstructions.Appearance.Options.UseFont = true;
            this.lblInstructions.Appearance.Options.UseTextOptions = true;
            this.lblInstructions.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lblInstructions.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblInstructions.Location = new System.Drawing.Point(10, 10);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(351, 26);
            this.lblInstructions.TabIndex = 32;
            this.lblInstructions.Text = "Click \"...\" and locate the installation file of SQL Express. When you're done click 'Install' to install or 'Cancel' to abort this operation.";
            // 
            // cmdSelectInstallation
            // 
            this.cmdSelectInstallation.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSelectInstallation.Appearance.Options.UseFont = true;
            this.cmdSelectInstallation.Location = new System.Drawing.Point(338, 50);
            this.cmdSelectInstallation.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdSelectInstallation.Name = "cmdSelectInstallation";
            this.cmdSelectInstallation.Size = new System.Drawing.Size(23, 23);
            this.cmdSelectInstallation.TabIndex = 1;
            this.cmdSelectInstallation.Text = "...";
            this.cmdSelectInstallation.Click += new System.EventHandler(this.cmdSelectInstallation_Click);
            // 
            // txtPath
            // 
            this.txtPath.Location = new System.Drawing.Point(10, 53);
            this.txtPath.Name = "txtPath";
            this.txtPath.Properties.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPath.Properties.Appearance.Options.UseFont = true;
            this.txtPath.Properties.LookAndFeel.SkinName = "FENROBEXDefault";
            this.txtPath.Size = new System.Drawing.Size(322, 19);
            this.txtPath.TabIndex = 0;
            this.txtPath.EditValueChanged += new System.EventHandler(this.txtPath_EditValueChanged);
            // 
            // ucInstallSQLExpress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.cmdSelectInstallation);
            this.Controls.Add(this.lblInstructions);
            this.Name = "ucInstallSQLExpress";
            this.Size = new System.Drawing.Size(369, 87);
            ((System.ComponentModel.ISupportInitialize)(this.txtPath.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private DevExpress.XtraEditors.LabelControl lblInstructions;
        private DevExpress.XtraEditors.SimpleButton cmdSelectInstallation;
        private DevExpress.XtraEditors.TextEdit txtPath;
    }
}
