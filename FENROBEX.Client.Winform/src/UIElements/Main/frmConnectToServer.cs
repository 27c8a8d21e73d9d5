/*
 * A modal dialog that adds a server, given by its URL, to the FENROBEXRepository singleton. The
 * constructor subscribes to the repository's eServerAlreadyExists event, and FormClosed removes
 * that subscription. On Connect, a false result from AddServer leads to a translated warning whose
 * '$' characters act as line breaks; if the user confirms, the server is added again with an
 * explicit binding and the repository is started. A malformed URL and an InvalidOperationException
 * each produce their own message, and the form stays open for another try. ShowMessage moves
 * message boxes onto the UI thread when needed.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public partial class frmConnectToServer : frmModalFormBase
    {
        public frmConnectToServer()
        {
            InitializeComponent();
            // The singleton outlives this form, so the handler must be removed in
            // frmConnectToServer_FormClosed. Otherwise the repository keeps a reference to the
            // closed form and still calls its handler.
            FENROBEXRepository.Instance.eServerAlreadyExists += new FENROBEXRepository.NotifyServerAlreadyExists__delegate(Instance_eServerAlreadyExists);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Pressing F1 opens the keyword index of Globals.HelpNamespace at the "Connect to
            // Server" entry.
            this.hpConnectToServer.HelpNamespace = Globals.HelpNamespace;
            this.hpConnectToServer.SetHelpNavigator(this, HelpNavigator.KeywordIndex);
            this.hpConnectToServer.SetHelpKeyword(this, "Connect to Server");
            base.OnLoad(e);
        }

        protected override void OnUILoadLanguage()
        {
            this.Text = LanguageManager.Translate("Server_ConnectToServer_Title");
            this.cmdCancel.Text = LanguageManager.Translate("Server_ConnectToServer_Cmd_Cancel");
            this.cmdConnect.Text = LanguageManager.Translate("Server_ConnectToServer_Cmd_Connect");
            this.ucAddServerWithURL1.LoadLanguage();
        }

        #region Event Handlers
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void cmdConnect_Click(object sender, EventArgs e)
        {
            // An empty URL does nothing and shows no message.
            if (string.IsNullOrEmpty(ucAddServerWithURL1.ServerURL))
            {
                return;
            }
            // The button is disabled while the call runs to stop a second click from starting it
            // again. The finally block turns it back on in every outcome.
            cmdConnect.Enabled = false;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                try
                {
                    // A true result closes the dialog straight away. A false result shows the
                    // warning prompt below instead.
                    bool isValidHTTPSAddress = FENROBEXRepository.Instance.AddServer(new System.Uri(ucAddServerWithURL1.ServerURL));
                    if (!isValidHTTPSAddress)
                    {
                        string addServerConfirmMessage;
                        if (ucAddServerWithURL1.Binding == FENROBEX.Server.Common.Proxy.FENROBEXProxyFactory.Bindings.BasicHttp)
                        {
                            if (ucAddServerWithURL1.ServerURL.ToLowerInvariant().Contains("localhost") || ucAddServerWithURL1.ServerURL.ToLowerInvariant().Contains("127.0.0.1"))
                            {
                                addServerConfirmMessage = LanguageManager.Translate("Server_AddServerWithURL_FailErrorMsg2");
                            }
                            else
                            {
                                addServerConfirmMessage = LanguageManager.Translate("Server_AddServerWithURL_FailErrorMsg");
                            }
                        }
                        else
                        {
                            if (ucAddServerWithURL1.ServerURL.ToLowerInvariant().Contains("localhost") || ucAddServerWithURL1.ServerURL.ToLowerInvariant().Contains("127.0.0.1"))
                            {
                                addServerConfirmMessage = LanguageManager.Translate("Server_AddServerWithURL_FailErrorWithSSLMsg2");
                            }
                            else
                            {
                                addServerConfirmMessage = LanguageManager.Translate("Server_AddServerWithURL_FailErrorWithSSLMsg");
                            }
                        }
                        // Translated texts use '$' as a line separator, and each piece is appended
                        // as its own line. For example, "A$B" becomes "A" and "B" on separate
                        // lines.
                        string[] addServerConfirmMessage2 = addServerConfirmMessage.Split(new char[]
                        {
                            '$'
                        });
                        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                        for (int i = 0; i < addServerConfirmMessage2.Length; i++)
                        {
                            stringBuilder.AppendLine(addServerConfirmMessage2[i]);
                        }
                        DialogResult confirmAddServer = System.Windows.Forms.MessageBox.Show(this, stringBuilder.ToString(), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
                        if (confirmAddServer == DialogResult.OK)
                        {
                            // On OK, the server is added through the four-argument overload: an
                            // empty string, the binding chosen in the control, and true. The
                            // repository is then started with the same URL text. On Cancel the
                            // form stays open so the URL can be edited.
                            FENROBEXRepository.Instance.AddServer(new System.Uri(ucAddServerWithURL1.ServerURL), string.Empty, ucAddServerWithURL1.Binding, true);
                            FENROBEXRepository.Instance.StartRepository(ucAddServerWithURL1.ServerURL);
                            this.Close();
                        }
                    }
                    else
                    {
                        this.Close();
                    }
                }
                catch (InvalidOperationException)
                {
                    // An InvalidOperationException raised by either AddServer call or by
                    // StartRepository is shown as the server-exists message, and the form stays
                    // open.
                    string[] addServerConfirmMessage2 = LanguageManager.Translate("Server_ConnectToServer_ServerExistsErrorMsg").Split(new char[]
                    {
                        '$'
                    });
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    for (int i = 0; i < addServerConfirmMessage2.Length; i++)
                    {
                        stringBuilder.AppendLine(addServerConfirmMessage2[i]);
                    }
                    System.Windows.Forms.MessageBox.Show(this, stringBuilder.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (UriFormatException)
                {
                    // Raised by the Uri constructor when the entered text cannot be parsed as a
                    // URI.
                    string[] addServerConfirmMessage2 = LanguageManager.Translate("Server_AddServerWithURL_URLErrorMsg").Split(new char[]
                    {
                        '$'
                    });
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    for (int i = 0; i < addServerConfirmMessage2.Length; i++)
                    {
                        stringBuilder.AppendLine(addServerConfirmMessage2[i]);
                    }
                    System.Windows.Forms.MessageBox.Show(this, stringBuilder.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            finally
            {
                // Runs even after Close has been called, so the cursor is always restored.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                cmdConnect.Enabled = true;
            }
        }

        /// <summary>
        /// The Uri argument is ignored. The message goes through ShowMessage so it is shown on the
        /// UI thread.
        /// </summary>
        private void Instance_eServerAlreadyExists(Uri serverUri)
        {
            ShowMessage(LanguageManager.Translate("Server_AddServerWithURL_ServerAlreadyExistsMsg"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void frmConnectToServer_FormClosed(object sender, FormClosedEventArgs e)
        {
            FENROBEXRepository.Instance.eServerAlreadyExists -= new FENROBEXRepository.NotifyServerAlreadyExists__delegate(Instance_eServerAlreadyExists);
        }

        #endregion
        #region Methods

        #region Utility

        /// <summary>
        /// Off the UI thread, Invoke runs ShowMessage__thread on the form's thread and blocks the
        /// caller until the message box is dismissed. On the UI thread, the box is shown directly.
        /// </summary>
        private void ShowMessage(string msg, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (this.InvokeRequired == true)
            {
                this.Invoke(new ShowMessage__delegate(ShowMessage__thread), msg, buttons, icon);
                return;
            }

            ShowMessage__thread(msg, buttons, icon);
        }
        private delegate void ShowMessage__delegate(string msg, MessageBoxButtons buttons, MessageBoxIcon icon);
        private void ShowMessage__thread(string msg, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            MessageBox.Show(this, msg, string.Empty, buttons, icon);
        }
        #endregion

        #endregion
    }
}
