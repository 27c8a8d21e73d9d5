/*
 * Lets the user add a server by URL in a modal dialog. The embedded user control supplies the URL,
 * and the Add button parses it into a Uri and passes it to the shared repository singleton, whose
 * already-exists event this form subscribes to in its constructor. A parse failure keeps the
 * dialog open with a warning, while a completed add attempt closes it.
 */
#region

using System;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FENROBEX.Client.Winform.Utils;
using DevExpress.XtraLayout;

#endregion

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class frmAddServerWithURL : frmModalFormBase
    {
        /// <summary>
        /// Both fields are set by the user control's server-type event; _UrlString is overwritten
        /// with the control's ServerURL when Add is clicked.
        /// </summary>
        private bool _IsLocalServer = false;
        private string _UrlString;

        #region Constructor
        public frmAddServerWithURL()
		{
			InitializeComponent();
			
			this.ucAddServerWithURL1.eServerTypeSelected += new ucAddServerWithURL.NotifyServerTypeSelected__delegate(ucAddServerWithURL1_eServerTypeSelected);

            // Subscribes to the repository singleton so that a duplicate server is reported to the
            // user from this form.
            FENROBEXRepository.Instance.eServerAlreadyExists += new FENROBEXRepository.NotifyServerAlreadyExists__delegate(Instance_eServerAlreadyExists);
		}
        #endregion

		#region Event Handlers
        protected override void OnLoad(EventArgs e)
        {
            this.hpAddServer.HelpNamespace = Globals.HelpNamespace;
            this.hpAddServer.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            this.hpAddServer.SetHelpKeyword(this, "Connect to Server");
            base.OnLoad(e);
        }

        protected override void OnUILoadLanguage()
        {
            this.Text = LanguageManager.Translate("Server_AddServerWithURL_Title");
            this.cmdAdd.Text = LanguageManager.Translate("Server_AddServerWithURL_Cmd_Add");
            this.cmdClose.Text = LanguageManager.Translate("Server_AddServerWithURL_Cmd_Close");

            this.ucAddServerWithURL1.LoadLanguage();
        }
        #endregion

		#region UI Event Handlers

		private void cmdClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void cmdAdd_Click(object sender, EventArgs e)
		{
            this._UrlString = this.ucAddServerWithURL1.ServerURL;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Throws UriFormatException for text that is not a valid absolute URI, which skips
                // AddServer and Close and leaves the dialog open for correction.
                Uri uri = new Uri(this._UrlString);

                bool bAdded = FENROBEXRepository.Instance.AddServer(uri);
                if (!bAdded)
                {
                    // The translated message uses '$' as a line separator; for example, "A$B" is
                    // shown as two lines, A and B.
                    string[] lines = (LanguageManager.Translate("Server_AddServerWithURL_FailErrorMsg")).Split('$');
                    StringBuilder sbError = new StringBuilder();
                    for (int a = 0; a < lines.Length; a++)
                    {
                        sbError.AppendLine(lines[a]);
                    }
                    MessageBox.Show(this, sbError.ToString(),
						string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                // This runs whether or not the add succeeded, so a failed add closes the dialog
                // after its warning.
                this.Close();
            }
            catch (UriFormatException)
            {
                MessageBox.Show(this, LanguageManager.Translate("Server_AddServerWithURL_URLErrorMsg"),
					string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
		}
        
        #endregion

        private void frmAddServerWithURL_KeyUp(object sender, KeyEventArgs e)
        {
			// Ctrl and Alt must both be held; the ControlKey check ignores the release of the
			// Control key itself.
			if (e.Alt == true && e.Control == true && e.KeyCode.ToString() != "ControlKey")
			{
				if (e.KeyCode == Keys.P)
				{
					this.ucAddServerWithURL1.FillUpUserFields();
				}
			}
		}

        private void ucAddServerWithURL1_eServerTypeSelected(bool isLocal, string url)
        {
            this._IsLocalServer = isLocal;
            this._UrlString = url;
        }
	
        void Instance_eServerAlreadyExists(Uri serverUri)
        {
            MessageBox.Show(this, LanguageManager.Translate("Server_AddServerWithURL_ServerAlreadyExistsMsg"),
                string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
} 
