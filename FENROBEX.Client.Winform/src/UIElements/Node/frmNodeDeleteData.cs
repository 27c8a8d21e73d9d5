/*
 * Runs a modal dialog that deletes a node's stored data over a time range the user picks in the
 * embedded date control. The record constructor accepts only a node record and keeps it for later
 * use. Delete checks the chosen start and end times, asks the user to confirm, and then sends a
 * DeleteData operation request carrying both times. It reports success or failure, and closes the
 * dialog only on success. Help is set up in OnLoad, and the title and button text come from the
 * language pack.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Node;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Node
{
    public class frmNodeDeleteData : frmModalFormBase
    {
        private IContainer components;
        private ucNodeDeleteData ucNodeDeleteData1;
        private DevExpress.XtraEditors.SimpleButton cmdDelete;
        private DevExpress.XtraEditors.SimpleButton cmdClose;
        private HelpProvider hpDeleteNodeData;

        // The Node this UI is representing.
        private SolsaVelNodeRecord _Component;

        protected override void Dispose(bool disposing)
        {
            // components may still be null here, so it is disposed only when set; base.Dispose
            // always runs afterwards.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ucNodeDeleteData1 = new FENROBEX.Client.Winform.UIElements.Node.ucNodeDeleteData();
            this.cmdDelete = new DevExpress.XtraEditors.SimpleButton();
            this.cmdClose = new DevExpress.XtraEditors.SimpleButton();
            this.hpDeleteNodeData = new HelpProvider();

            this.grpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
            this.pnlFormFill.SuspendLayout();
            this.SuspendLayout();

            // 
            // grpButtons
            // 
            this.grpButtons.Controls.Add(this.cmdClose);
            this.grpButtons.Controls.Add(this.cmdDelete);
            this.grpButtons.Location = new System.Drawing.Point(0, 114);
            this.grpButtons.Size = new System.Drawing.Size(353, 46);
            this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdDelete, 0);
            this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
            // 
            // grpButtonsDivider
            // 
            this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
            this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
            this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
            this.grpButtonsDivider.Size = new System.Drawing.Size(541, 6);
            // 
            // pnlFormFill
            // 
            this.pnlFormFill.Controls.Add(this.ucNodeDeleteData1);
            this.pnlFormFill.Size = new System.Drawing.Size(353, 114);
            // 
            // ucNodeDeleteData1
            // 
            this.ucNodeDeleteData1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ucNodeDeleteData1.BackColor = System.Drawing.Color.Transparent;
            this.ucNodeDeleteData1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucNodeDeleteData1.IsLocallyChanged = false;
            this.ucNodeDeleteData1.Location = new System.Drawing.Point(2, 2);
            this.ucNodeDeleteData1.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.ucNodeDeleteData1.Name = "ucNodeDeleteData1";
            this.ucNodeDeleteData1.Size = new System.Drawing.Size(349, 110);
            this.ucNodeDeleteData1.TabIndex = 0;
            // 
            // cmdDelete
            // 
            this.cmdDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDelete.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDelete.Appearance.Options.UseFont = true;
            this.cmdDelete.Location = new System.Drawing.Point(185, 17);
            this.cmdDelete.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdDelete.Name = "cmdDelete";
            this.cmdDelete.Size = new System.Drawing.Size(75, 23);
            this.cmdDelete.TabIndex = 1;
            this.cmdDelete.Text = "Delete";
            this.cmdDelete.TextChanged += new System.EventHandler(this.cmdDelete_TextChanged);
            this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdClose.Appearance.Options.UseFont = true;
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(266, 17);
            this.cmdClose.LookAndFeel.SkinName = "FENROBEXDefault";
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 2;
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // frmNodeDeleteData
            // 
            this.AcceptButton = this.cmdDelete;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(353, 160);
            this.HelpButton = true;
            this.MinimumSize = new System.Drawing.Size(300, 178);
            this.Name = "frmNodeDeleteData";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Delete Node Data";
            this.grpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
            this.pnlFormFill.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Both constructors run this same setup, because the record constructor chains here: the
        /// controls are built and the title-bar help button is hooked up.
        /// </summary>
        public frmNodeDeleteData()
        {
            InitializeComponent();
            this.HelpButtonClicked += new CancelEventHandler(frmNodeDeleteData_HelpButtonClicked);
        }

        public frmNodeDeleteData(SolsaVelRecord Component)
            : this()
        {
            // Any other record type, and also null (since "is" is false for null), throws
            // NotSupportedException, so a dialog built this way always holds a node.
            if (Component is SolsaVelNodeRecord)
            {
                _Component = (SolsaVelNodeRecord)Component;
            }
            else
            {
                throw new NotSupportedException("Must be a node");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Added to set Help Namespace and Index for HMTL Help.
            hpDeleteNodeData.HelpNamespace = Globals.HelpNamespace;
            // Help opens through the keyword index of the help file in Globals.HelpNamespace; this
            // is set before base.OnLoad runs.
            hpDeleteNodeData.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            hpDeleteNodeData.SetHelpKeyword(this, "Delete Data");
            base.OnLoad(e);
        }

        protected override void OnUILoadLanguage()
        {

            this.Text = LanguagePack.Instance.Translate("Node_DeleteData_Title");
            this.cmdClose.Text = LanguagePack.Instance.Translate("Node_DeleteData_Cmd_Close");
            this.cmdDelete.Text = LanguagePack.Instance.Translate("Node_DeleteData_Cmd_Delete");
            // The embedded control translates its own labels.
            this.ucNodeDeleteData1.LoadLanguage();

        }

        /// <summary>
        /// Handles the title-bar help button by opening the help file at its keyword entry.
        /// </summary>
        private void frmNodeDeleteData_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Allows context sensitive help for this form.
            Help.ShowHelp(this, hpDeleteNodeData.HelpNamespace, hpDeleteNodeData.GetHelpNavigator(this),"Delete Node Data");
        }

        private void cmdDelete_TextChanged(object sender, EventArgs e)
        {
            // Runs whenever Delete's caption changes, for example after translation in
            // OnUILoadLanguage, so that the longer or shorter text still fits beside Close.
            DevExpress.XtraEditors.SimpleButton cmd = sender as DevExpress.XtraEditors.SimpleButton;
            Globals.ResizeAndMoveButtonControl(cmd, this.cmdClose);
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            // An end time equal to 1 January 1900 means no end time was chosen, so the request
            // stops with a warning.
            DateTime emptyDateTime = new DateTime(1900, 1, 1);
            if(this.ucNodeDeleteData1.EndDateTime == emptyDateTime)
            {
                MessageBox.Show(
                    this,
                    LanguagePack.Instance.Translate("Node_DeleteData_DateErrorMsg"),
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;

            }

            // An equal start and end time passes this check. A start of 10:00 with an end of 09:00
            // is rejected.
            if (this.ucNodeDeleteData1.StartDateTime > this.ucNodeDeleteData1.EndDateTime)
            {
                MessageBox.Show(
                    this,
                    LanguagePack.Instance.Translate("Node_DeleteData_ErrorMsg"),
                    string.Empty,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;

            }

            // Button2 makes No the default answer, so pressing Enter does not delete anything.
            DialogResult OpenConfirmation =
                MessageBox.Show(
                    this,
                    LanguagePack.Instance.Translate("Node_DeleteData_DeletionConfirmation"),
                    string.Empty,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2);

            if (OpenConfirmation == DialogResult.No)
            {
                return;
            }

            try
            {
                // Disable the ability to close the window while the history is wiping
                this.cmdClose.Enabled = false;
                // Shows the wait cursor while the request blocks the UI thread.
                Cursor.Current = Cursors.WaitCursor;

                // The keys StartTime and EndTime carry the range that the DeleteData request acts
                // on.
                Dictionary<string, object> OperationPropertyBag = new Dictionary<string, object>();
                OperationPropertyBag.Add("StartTime", this.ucNodeDeleteData1.StartDateTime);
                OperationPropertyBag.Add("EndTime", this.ucNodeDeleteData1.EndDateTime);

                // Begin the operation
                object result = _Component.RequestOperation(OperationRequestType.DeleteData, OperationPropertyBag, 30);

                // A null result, or any string other than "True", shows the failure message and
                // leaves the dialog open so the user can try again.
                if (result != null)
                {
                    if ((string)result == "True")
                    {
                        MessageBox.Show(
                            this,
                            LanguagePack.Instance.Translate("Node_DeleteData_SuccessMsg"),
                            string.Empty,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);

                        // The dialog closes here only on success.
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show(
                            this,
                            LanguagePack.Instance.Translate("Node_DeleteData_FailureMsg"),
                            string.Empty,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(
                        this,
                        LanguagePack.Instance.Translate("Node_DeleteData_FailureMsg"),
                        string.Empty,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

            }
            finally
            {
                // Runs even if the request throws, so Close is enabled again and the cursor is
                // reset.
                this.cmdClose.Enabled = true;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Close is also the form's CancelButton with DialogResult Cancel, so pressing Esc ends up
        /// here too.
        /// </summary>
        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

    }
}
