/*
 * Modal dialog that hosts ucConfigurationSelection above Cancel and Edit buttons. Edit reads the
 * control's set of checked configuration types, maps each one to the path the control resolved,
 * and starts a separate process with that path as its file name. Starts that fail are ignored, and
 * the form closes whether or not anything was launched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
	/// <summary>
	/// This is the selection screen to choiose which configuration file to edit.
	/// </summary>
	public class frmConfigurationSelection : frmModalFormBase
	{
		private System.ComponentModel.IContainer components;
		private ucConfigurationSelection ucConfigurationSelection1;
		private DevExpress.XtraEditors.SimpleButton cmdCancel;
		private DevExpress.XtraEditors.SimpleButton cmdEdit;

		#region Form Control Event Handlers

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Also runs on Enter, since cmdEdit is the form's AcceptButton; with nothing checked the
		/// loop does nothing and the form just closes.
		/// </summary>
		private void cmdEdit_Click(object sender, EventArgs e)
		{
			HashSet<ucConfigurationSelection.ConfigurationType> types = ucConfigurationSelection1.ConfigurationTypes;

			// HashSet enumeration order is not defined, so the processes may start in any order.
			foreach(ucConfigurationSelection.ConfigurationType type in types)
			{
				Process configProcess = new Process();
				ProcessStartInfo psi = null;

				// Each of the four enum values has a case, so psi is set for every type the
				// control can add.
				switch(type)
				{
					case ucConfigurationSelection.ConfigurationType.Manager:
						psi = new ProcessStartInfo(ucConfigurationSelection1.ManagerConfigPath);
						break;
					case ucConfigurationSelection.ConfigurationType.Servers:
						psi = new ProcessStartInfo(ucConfigurationSelection1.ServersConfigPath);
						break;
					case ucConfigurationSelection.ConfigurationType.Management:
						psi = new ProcessStartInfo(ucConfigurationSelection1.ManagementAppConfigPath);
						break;
					case ucConfigurationSelection.ConfigurationType.Service:
						psi = new ProcessStartInfo(ucConfigurationSelection1.ServiceAppConfigPath);
						break;
				}

				// A failed start, such as a null or nonexistent path, is discarded and the loop
				// moves on to the next type.
				try
				{
					configProcess.StartInfo = psi;
					configProcess.Start();
				}catch{}
			}

			// Closes even when every start failed; cmdEdit sets no DialogResult, unlike cmdCancel.
			Close();
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="frmConfigurationSelection"/> class.
		/// </summary>
		public frmConfigurationSelection()
		{
			InitializeComponent();
		}

		#endregion

		#region Windows Form Designer generated code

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ucConfigurationSelection1 = new ucConfigurationSelection();
			this.cmdCancel = new DevExpress.XtraEditors.SimpleButton();
			this.cmdEdit = new DevExpress.XtraEditors.SimpleButton();
			this.grpButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).BeginInit();
			this.pnlFormFill.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpButtons
			// 
			this.grpButtons.Controls.Add(this.cmdEdit);
			this.grpButtons.Controls.Add(this.cmdCancel);
			this.grpButtons.Location = new System.Drawing.Point(0, 165);
			this.grpButtons.Size = new System.Drawing.Size(370, 54);
			this.grpButtons.Controls.SetChildIndex(this.cmdCancel, 0);
			this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
			this.grpButtons.Controls.SetChildIndex(this.cmdEdit, 0);
			// 
			// grpButtonsDivider
			// 
			this.grpButtonsDivider.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
			this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
			this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
			// 
			// pnlFormFill
			// 
			this.pnlFormFill.Controls.Add(this.ucConfigurationSelection1);
			this.pnlFormFill.Size = new System.Drawing.Size(370, 165);
			// 
			// ucConfigurationSelection1
			// 
			this.ucConfigurationSelection1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ucConfigurationSelection1.Location = new System.Drawing.Point(2, 2);
			this.ucConfigurationSelection1.Name = "ucConfigurationSelection1";
			this.ucConfigurationSelection1.Size = new System.Drawing.Size(366, 161);
			this.ucConfigurationSelection1.TabIndex = 0;
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdCancel.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmdCancel.Appearance.Options.UseFont = true;
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(283, 19);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 1;
			this.cmdCancel.Text = "Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdEdit
			// 
			this.cmdEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdEdit.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmdEdit.Appearance.Options.UseFont = true;
			this.cmdEdit.Location = new System.Drawing.Point(202, 19);
			this.cmdEdit.Name = "cmdEdit";
			this.cmdEdit.Size = new System.Drawing.Size(75, 23);
			this.cmdEdit.TabIndex = 2;
			this.cmdEdit.Text = "Edit";
			this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
			// 
			// frmConfigurationSelection
			// 
			this.AcceptButton = this.cmdEdit;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(370, 219);
			this.Name = "frmConfigurationSelection";
			this.Text = "Configuration Selection";
			this.grpButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grpButtonsDivider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlFormFill)).EndInit();
			this.pnlFormFill.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
