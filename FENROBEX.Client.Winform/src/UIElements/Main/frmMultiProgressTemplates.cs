/*
 * Hosts a ucMultiProgressTemplates control in a modal dialog with a remove button and a cancel
 * button, and drives one template-deletion run. A caller builds the form with an operation and a
 * dictionary of components, which are handed straight to the control. Clicking the remove button
 * disables both buttons, subscribes to the control's completion event and starts DeleteTemplates.
 * On completion the cancel button is relabelled as a close button and enabled again. The helpers
 * that change that button marshal onto the UI thread, because the completion event may arrive from
 * another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
	public class frmMultiProgressTemplates : frmModalFormBase
	{
        #region Inherited methods

        /// <summary>
        /// Load lanuage translated captions into the form controls.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            // Replaces the designer's English captions with translated ones; the child's grid
            // caption is assigned before its own LoadLanguage call.
            this.Text = LanguageManager.Translate("Server_RemoveMultipleTemplates_Title");
            this.cmdCancel.Text = LanguageManager.Translate("Server_RemoveMultipleTemplates_Cmd_Cancel");
            this.cmdRemoveTemplates.Text = LanguageManager.Translate("Server_RemoveMultipleTemplates_Cmd_DeleteTemplates");
            this.ucMultiProgressTemplates1.GridCaption = LanguageManager.Translate("Server_RemoveMultipleJobs_GridCaption"); 
            this.ucMultiProgressTemplates1.LoadLanguage();
        }

        #endregion

        #region Public methods

        public frmMultiProgressTemplates()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the child control exists before the operation
        /// and components are assigned to it.
        /// </summary>
        public frmMultiProgressTemplates(ucMutliProgressBase.Operation operation, Dictionary<object, object> components)
            : this()
        {
            this.ucMultiProgressTemplates1.SetOperation = operation;
            this.ucMultiProgressTemplates1.Components = components;
        }

		/// <summary>
		/// Lets a caller change the operation after construction by forwarding it to the child
		/// control.
		/// </summary>
		public void SetOperation(ucMutliProgressBase.Operation operation)
		{
			 this.ucMultiProgressTemplates1.SetOperation = operation;
		}

		private void ucMultiProgressJobs1_eProgressComplete(object Result, bool IsCancelled, Exception Error, string Message)
        {
            UpdateButtonText(LanguagePack.Instance.Translate("Server_RemoveMultipleTemplates_Cmd_Close"));
            Canceled = false;
            EnableCancelButton(true);
        }

		/// <summary>
		/// The cancel button is also the form's CancelButton with DialogResult Cancel, so Escape
		/// and a click both close the dialog.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void cmdRemoveTemplates_Click(object sender, System.EventArgs e)
		{
            // Both buttons are disabled so the run cannot be started twice or the dialog closed
            // mid-deletion; the completion handler re-enables only the cancel button.
            this.cmdRemoveTemplates.Enabled = false;
			this.cmdCancel.Enabled = false;
			// Attached before DeleteTemplates starts so a completion raised during the call is not
			// missed.
			this.ucMultiProgressTemplates1.eProgressComplete += new ucBase.NotifyProgressComplete__delegate(ucMultiProgressTemplates1_eProgressComplete);
			this.ucMultiProgressTemplates1.DeleteTemplates();
		}

        private void ucMultiProgressTemplates1_eProgressComplete(Object Result, Boolean IsCancelled, Exception Error, string Message)
        {
            // Ignores the result, cancel flag and error arguments. It relabels the cancel button
            // as a translated close button, clears Canceled and re-enables the button so a click
            // now closes the form.
            UpdateButtonText(LanguagePack.Instance.Translate("Server_RemoveMultipleTemplates_Cmd_Close"));
            Canceled = false;
            EnableCancelButton(true);
        }

        #endregion

        #region Member functions

        private delegate void UpdateButtonText__delegate(string text);
        /// <summary>
        /// From a non-UI thread, Invoke blocks until the UI thread has run
        /// UpdateButtonText__thread; on the UI thread it is called directly.
        /// </summary>
        private void UpdateButtonText(string text)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UpdateButtonText__delegate(UpdateButtonText__thread), new object[] { text });
            }
            else
            {
                UpdateButtonText__thread(text);
            }
        }
        private void UpdateButtonText__thread(string text)
        {
            this.cmdCancel.Text = text;
        }

        private delegate void EnableCancelButton__delegate(bool enable);
        /// <summary>
        /// Same thread marshalling as UpdateButtonText, applied to the cancel button's Enabled
        /// state.
        /// </summary>
        private void EnableCancelButton(bool enable)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EnableCancelButton__delegate(EnableCancelButton__thread), new object[] { enable });
            }
            else
            {
                EnableCancelButton__thread(enable);
            }
        }
        private void EnableCancelButton__thread(bool enable)
        {
            this.cmdCancel.Enabled = enable;
        }

        #endregion

		#region Windows Form Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The container is disposed only on an explicit Dispose, not from the finalizer; the
			// base form is disposed in both cases.
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.ucMultiProgressTemplates1 = new FENROBEX.Client.Winform.UIElements.Main.ucMultiProgressTemplates();
			this.cmdRemoveTemplates = new DevExpress.XtraEditors.SimpleButton();
			this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.grpButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
			this.pnlFormFill.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpButtons
			// 
			this.grpButtons.Controls.Add(this.cmdRemoveTemplates);
			this.grpButtons.Controls.Add(this.cmdCancel);
			this.grpButtons.Location = new System.Drawing.Point(0, 322);
			this.grpButtons.Size = new System.Drawing.Size(344, 58);
			this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
			this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
			this.grpButtons.Controls.SetChildIndex(this.cmdRemoveTemplates, 0);
			// 
			// grpButtonsDivider
			// 
			this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
			this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
			this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
			this.grpButtonsDivider.Size = new System.Drawing.Size(688, 5);
			// 
			// pnlFormFill
			// 
			this.pnlFormFill.Controls.Add(this.ucMultiProgressTemplates1);
			this.pnlFormFill.Size = new System.Drawing.Size(344, 322);
			// 
			// ucMultiProgressTemplates1
			// 
			this.ucMultiProgressTemplates1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucMultiProgressTemplates1.GridCaption = "Check the components you wish to delete.";
			this.ucMultiProgressTemplates1.HideTitle = true;
			this.ucMultiProgressTemplates1.Location = new System.Drawing.Point(2, 2);
			this.ucMultiProgressTemplates1.Name = "ucMultiProgressTemplates1";
			this.ucMultiProgressTemplates1.ShowGroupPanelText = true;
			this.ucMultiProgressTemplates1.Size = new System.Drawing.Size(340, 318);
			this.ucMultiProgressTemplates1.TabIndex = 0;
			this.ucMultiProgressTemplates1.Title = "Progress";
			// 
			// cmdRemoveTemplates
			// 
			this.cmdRemoveTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdRemoveTemplates.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmdRemoveTemplates.Appearance.Options.UseFont = true;
			this.cmdRemoveTemplates.Location = new System.Drawing.Point(134, 23);
			this.cmdRemoveTemplates.LookAndFeel.SkinName = "FENROBEXDefault";
			this.cmdRemoveTemplates.Name = "cmdRemoveTemplates";
			this.cmdRemoveTemplates.Size = new System.Drawing.Size(126, 23);
			this.cmdRemoveTemplates.TabIndex = 9;
			this.cmdRemoveTemplates.Text = "Remove templates";
			this.cmdRemoveTemplates.Click += new System.EventHandler(this.cmdRemoveTemplates_Click);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cmdCancel.Appearance.Options.UseFont = true;
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(266, 23);
			this.cmdCancel.LookAndFeel.SkinName = "FENROBEXDefault";
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 8;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// frmMultiProgressTemplates
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(344, 380);
			this.Name = "frmMultiProgressTemplates";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Remove Multiple Templates";
			this.grpButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
			this.pnlFormFill.ResumeLayout(false);
			this.ResumeLayout(false);

		}

        #endregion

        #region Variables

		private System.ComponentModel.IContainer components;
		private FENROBEX.Client.Winform.UIElements.Main.ucMultiProgressTemplates ucMultiProgressTemplates1;
		private DevExpress.XtraEditors.SimpleButton cmdRemoveTemplates;
		private DevExpress.XtraEditors.SimpleButton cmdCancel;
		#endregion


	}
}
