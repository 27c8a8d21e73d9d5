/*
 * Shows a borderless, topmost, one-row lookup list of attachments bound to a DataTable, with the
 * "key" column as the visible name and "data" as the value, and opens an open-or-save dialog for
 * the row the user double-clicks. Table must be set before the form loads, because OnLoad binds it
 * once; a null table leaves the list empty. EditValueChanged records whether a value is selected,
 * and the double-click handler checks that first. Assigning ParentPopup makes this form close when
 * that alert form closes.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;


namespace FENROBEX.Client.Winform.UIElements.Main
{
	public partial class frmAttachmentsDropDown : Form
	{
		private DataTable _Table;
		/// <summary>
		/// Set true when the form is shown and cleared when the edit value becomes null; callers
		/// read it through IsDisplayed.
		/// </summary>
		private bool _IsDisplayed;
		private bool _IsMsgDisplayed;
		private string _ServerPhysicalName;
		private DevExpress.XtraBars.Alerter.AlertForm _ParentPopup;


		// properties
		public DataTable Table
		{
			get { return _Table; }
			set { _Table = value; }
		}

        public bool IsDisplayed
        {
            get { return _IsDisplayed; }
        }

        public string ServerPhysicalName
        {
            get { return _ServerPhysicalName; }
            set { _ServerPhysicalName = value; }
        }

        public DevExpress.XtraBars.Alerter.AlertForm ParentPopup
        {
            get { return _ParentPopup; }
            set 
            { 
                _ParentPopup = value;
                // The handler is attached on every assignment, so closing the assigned alert form
                // also closes this form.
                _ParentPopup.FormClosed += new FormClosedEventHandler(ParentPopup_FormClosed);
            }
        }


		// constructor
		public frmAttachmentsDropDown()
		{
			this.InitializeComponent();
            this.cboAttachments.Properties.AppearanceDropDown.BackColor = Color.LightYellow;

			_Table = null;
			_IsDisplayed = false;
			_IsMsgDisplayed = false;
		}


		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.cboAttachments.Dock = DockStyle.Fill;
			// Keeps the form one editor row tall, matching the designer's 19-pixel client height.
			this.Height = 19;

			this.LoadData();
		}

		// methods
		private void LoadData()
		{
			if(_Table == null)
			{
				return;
			}

			// The list is bound only here, so a Table assigned after the form loads is not shown.
			this.cboAttachments.Properties.DataSource = _Table;
			this.cboAttachments.Properties.DisplayMember = "key";
			this.cboAttachments.Properties.ValueMember = "data";
		}


		// event handlers
		private void cmdClose_Click(object sender, EventArgs e)
		{
            this.Close();
		}

		private void cboAttachments_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// While the edit value is null, a double-click shows only this
			// warning and opens nothing.
			if(_IsMsgDisplayed == true)
			{
				MessageBox.Show(null, "The file is too large to be opened.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				_IsDisplayed = true;

				return;
			}

            try
            {
                DataRowView drv = (DataRowView)this.cboAttachments.GetSelectedDataRow();

                if (drv == null)
                {
                    return;
                }

                // The row's key is passed as the file name, and its data value is cast to int as
                // the index for the dialog.
                string fileName = (string)drv["key"];
                int idx = (int)drv["Data"];

                frmOpenOrSaveFile dialog = new frmOpenOrSaveFile(idx, fileName);
                dialog.ServerPhysicalName = this.ServerPhysicalName;
                dialog.LoadLanguage();
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.Show();
                dialog.BringToFront();
            }
            catch
            {
            }
		}

		private void frmAttachmentsDropDown_Activated(object sender, EventArgs e)
		{
		}

		private void frmAttachmentsDropDown_Shown(object sender, EventArgs e)
		{
			_IsDisplayed = true;
		}

		private void cboAttachments_EditValueChanged(object sender, EventArgs e)
		{
			if(this.cboAttachments.EditValue == null)
			{
				// A null edit value makes the next double-click show the warning and marks the
				// drop-down as not displayed.
				_IsMsgDisplayed = true;
			
				_IsDisplayed = false;
			}
			else
			{
				_IsMsgDisplayed = false;
			}
		}

        private void ParentPopup_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Close();
        }

	}
}
