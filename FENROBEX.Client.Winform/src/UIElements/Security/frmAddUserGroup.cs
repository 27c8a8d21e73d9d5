/*
 * Modal dialog that hosts a ucAddUserGroup control and drives it with Add and Close buttons. Add
 * disables both buttons and asks the control to add the group. The control answers through
 * eAddUserGroupFinished: on success the form closes, otherwise both buttons are enabled again.
 * eUserInputChanged also enables both buttons. Server is passed straight through to the hosted
 * control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;

namespace FENROBEX.Client.Winform.UIElements.Security
{
	public class frmAddUserGroup : frmModalFormBase
	{
		private IContainer components;

        private ucAddUserGroup ucAddUserGroup1;

		private SimpleButton cmdAdd;

		private SimpleButton cmdClose;

        public SolsaVelServerRecord Server
        {
            get
            {
                return this.ucAddUserGroup1.Server;
            }
            set
            {
                this.ucAddUserGroup1.Server = value;
            }
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.ucAddUserGroup1 = new ucAddUserGroup();
			this.cmdClose = new SimpleButton();
			this.cmdAdd = new SimpleButton();
			this.grpButtons.SuspendLayout();
			this.grpButtonsDivider.BeginInit();
			this.pnlFormFill.BeginInit();
			this.pnlFormFill.SuspendLayout();
			base.SuspendLayout();
			this.grpButtons.Controls.Add(this.cmdAdd);
			this.grpButtons.Controls.Add(this.cmdClose);
			this.grpButtons.Location = new Point(0, 176);
			this.grpButtons.Size = new Size(370, 52);
			this.grpButtons.Controls.SetChildIndex(this.cmdClose, 0);
			this.grpButtons.Controls.SetChildIndex(this.grpButtonsDivider, 0);
			this.grpButtons.Controls.SetChildIndex(this.cmdAdd, 0);
			this.grpButtonsDivider.Appearance.BackColor = SystemColors.Control;
			this.grpButtonsDivider.Appearance.Options.UseBackColor = true;
			this.grpButtonsDivider.LookAndFeel.UseDefaultLookAndFeel = false;
			this.grpButtonsDivider.LookAndFeel.UseWindowsXPTheme = true;
			this.pnlFormFill.Controls.Add(this.ucAddUserGroup1);
			this.pnlFormFill.Size = new Size(370, 176);
            this.ucAddUserGroup1.Dock = DockStyle.Fill;
            this.ucAddUserGroup1.Location = new Point(2, 2);
            this.ucAddUserGroup1.Margin = new Padding(4);
            this.ucAddUserGroup1.Name = "ucAddUserGroup1";
            this.ucAddUserGroup1.Server = null;
            this.ucAddUserGroup1.Size = new Size(366, 172);
            this.ucAddUserGroup1.TabIndex = 0;
			this.cmdClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdClose.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.cmdClose.Appearance.Options.UseFont = true;
			this.cmdClose.DialogResult = DialogResult.Cancel;
			this.cmdClose.Location = new Point(283, 17);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new Size(75, 23);
			this.cmdClose.TabIndex = 1;
			this.cmdClose.Text = "Close";
			this.cmdClose.Click += new EventHandler(this.cmdCancel_Click);
			this.cmdAdd.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdAdd.Appearance.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.cmdAdd.Appearance.Options.UseFont = true;
			this.cmdAdd.Location = new Point(202, 17);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Size = new Size(75, 23);
			this.cmdAdd.TabIndex = 2;
			this.cmdAdd.Text = "Add";
			this.cmdAdd.Click += new EventHandler(this.cmdAdd_Click);
			base.AcceptButton = this.cmdAdd;
			base.AutoScaleDimensions = new SizeF(7f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.cmdClose;
			base.ClientSize = new Size(370, 228);
			this.MinimumSize = new Size(310, 37);
            base.Name = "frmAddUserGroup";
			this.Text = "Add UserGroup";
			this.grpButtons.ResumeLayout(false);
			this.grpButtonsDivider.EndInit();
			this.pnlFormFill.EndInit();
			this.pnlFormFill.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		public frmAddUserGroup()
		{
			this.InitializeComponent();
            // Handlers are attached after InitializeComponent because ucAddUserGroup1 is only
            // created there, so subscribing earlier would dereference null.
            this.ucAddUserGroup1.eAddUserGroupFinished += new ucAddUserGroup.NotifyAddUserGroupFinished__delegate(this.ucAddUserGroup1_eAddUserGroupFinished);
            this.ucAddUserGroup1.eUserInputChanged += new ucAddUserGroup.NotifyUserInputChanged__delegate(this.ucAddUserGroup1_eUserInputChanged);
		}

		private void cmdAdd_Click(object sender, EventArgs e)
		{
			// Both buttons stay disabled until one of the control's events enables them again.
			this.cmdClose.Enabled = false;
			this.cmdAdd.Enabled = false;
            this.ucAddUserGroup1.AddUserGroup();
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void ucAddUserGroup1_eAddUserGroupFinished(bool success)
		{
            if (success)
			{
				this.cmdClose.Enabled = true;
				base.Close();
				return;
			}
			this.cmdClose.Enabled = true;
			this.cmdAdd.Enabled = true;
		}

		private void ucAddUserGroup1_eUserInputChanged()
		{
			this.cmdClose.Enabled = true;
			this.cmdAdd.Enabled = true;
		}
	}
}
