using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common.Node;


namespace FENROBEX.Client.Winform.UIElements.Main
{
    public class frmSwapParametersData : FENROBEX.Client.Winform.frmModalFormBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        public Utils.SolsaVelNodeRecord NodeComponent
        {
            get
            {
                return ucSwapParametersData1.NodeComponent;
            }
            set
            {
                ucSwapParametersData1.NodeComponent = value;
            }
        }

        public frmSwapParametersData()
        {
            InitializeComponent();
            this.HelpButtonClicked += new CancelEventHandler(frmSwapParametersData_HelpButtonClicked);
        }

        protected override void OnLoad(EventArgs e)
        {
            hpSwapPhases.HelpNamespace = Globals.HelpNamespace;
            hpSwapPhases.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpSwapPhases.SetHelpKeyword(this, "Swap Phases");
            base.OnLoad(e);
        }

        protected override void OnUILoadLanguage()
        {
            this.Text = LanguageManager.Translate("SwapParametersData_Title");
            cmdCancel.Text = LanguageManager.Translate("General_Select_Cmd_Cancel");
            cmdSwap.Text = LanguageManager.Translate("SwapParametersData_Cmd_Swap");
            ucSwapParametersData1.LoadLanguage();
        }

        private void frmSwapParametersData_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            Help.ShowHelp(this, hpSwapPhases.HelpNamespace, HelpNavigator.KeywordIndex, "Swap Phases");
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cmdSwap_Click(object sender, EventArgs e)
        {
            if (!ucSwapParametersData1.Swap())
            {
                return;
            }

            StringBuilder sbQuestion = new StringBuilder();
            foreach (string line in LanguageManager.Translate("SwapParametersData_RecalculateMsg").Split('$'))
            {
                sbQuestion.AppendLine(line);
            }

            DialogResult answer = MessageBox.Show(this, sbQuestion.ToString(), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            if (answer == DialogResult.Yes)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                DateTime startTimeUtc = Globals.FromLocalTimeToUTC(ucSwapParametersData1.StartTime);
                DateTime endTimeUtc = Globals.FromLocalTimeToUTC(ucSwapParametersData1.EndTime);
                parameters.Add("StartTime", startTimeUtc);
                parameters.Add("EndTime", endTimeUtc);

                object result = NodeComponent.RequestOperation(OperationRequestType.RecalculateData, parameters, 30);
                if (result != null)
                {
                    if (!Convert.ToBoolean(result))
                    {
                        StringBuilder sbNodes = new StringBuilder();
                        sbNodes.AppendLine(NodeComponent.PhysicalName);
                        string failureMessage = string.Format(LanguageManager.Translate("Node_RecalculateData_FailureMsg"), sbNodes.ToString());
                        MessageBox.Show(this, failureMessage, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(this, LanguageManager.Translate("Node_RecalculateData_SuccessMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        this.Close();
                    }
                }
            }

            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.ucSwapParametersData1 = new FENROBEX.Client.Winform.UIElements.Main.ucSwapParametersData();
            this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
            this.cmdSwap = new DevExpress.XtraEditors.SimpleButton();
            this.hpSwapPhases = new System.Windows.Forms.HelpProvider();
            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdSwap);
            this.grpButtons.Controls.Add(this.cmdCancel);
            this.grpButtons.Location = new System.Drawing.Point(0, 197);
            this.grpButtons.Size = new System.Drawing.Size(381, 52);
            this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdSwap, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(402, 5);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucSwapParametersData1);
            this.pnlFormFill.Size = new System.Drawing.Size(381, 197);
            // 
            // ucSwapParametersData1
            // 
            this.ucSwapParametersData1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucSwapParametersData1.Location = new System.Drawing.Point(2, 2);
            this.ucSwapParametersData1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.ucSwapParametersData1.Name = "ucSwapParametersData1";
            this.ucSwapParametersData1.NodeComponent = null;
            this.ucSwapParametersData1.Size = new System.Drawing.Size(377, 193);
            this.ucSwapParametersData1.TabIndex = 0;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.Appearance.Options.UseFont = true;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(294, 17);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // cmdSwap
            // 
            this.cmdSwap.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSwap.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSwap.Appearance.Options.UseFont = true;
            this.cmdSwap.Location = new System.Drawing.Point(213, 17);
            this.cmdSwap.Name = "cmdSwap";
            this.cmdSwap.Size = new System.Drawing.Size(75, 23);
            this.cmdSwap.TabIndex = 2;
            this.cmdSwap.Text = "Swap";
            this.cmdSwap.Click += new System.EventHandler(this.cmdSwap_Click);
            // 
            // frmSwapParametersData
            // 
            this.AcceptButton = this.cmdSwap;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(381, 249);
            this.HelpButton = true;
            this.MinimumSize = new System.Drawing.Size(310, 37);
            this.Name = "frmSwapParametersData";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Swap Parameters Data";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ucSwapParametersData ucSwapParametersData1;
        private DevExpress.XtraEditors.SimpleButton cmdSwap;
        private DevExpress.XtraEditors.SimpleButton cmdCancel;
        private HelpProvider hpSwapPhases;
    }
}
