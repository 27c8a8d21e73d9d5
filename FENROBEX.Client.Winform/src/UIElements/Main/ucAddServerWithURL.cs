// Written from its callers (frmConnectToServer, frmAddServerWithURL; the original control is not in the
// sources): the address of a FENROBEX server to connect to. The binding follows the address' scheme.
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using FENROBEX.Server.Common.Proxy;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    public class ucAddServerWithURL : ucBase
    {
        public delegate void NotifyServerTypeSelected__delegate(bool isLocal, string url);
        public event NotifyServerTypeSelected__delegate eServerTypeSelected;

        private LabelControl lblServerURL;
        private TextEdit txtServerURL;

        public ucAddServerWithURL()
        {
            lblServerURL = new LabelControl();
            lblServerURL.Dock = DockStyle.Top;
            txtServerURL = new TextEdit();
            txtServerURL.Dock = DockStyle.Top;
            txtServerURL.EditValueChanged += new EventHandler(txtServerURL_EditValueChanged);
            Controls.Add(txtServerURL);
            Controls.Add(lblServerURL);
        }

        public string ServerURL
        {
            get { return (txtServerURL.Text ?? string.Empty).Trim(); }
            set { txtServerURL.Text = value; }
        }

        public FENROBEXProxyFactory.Bindings Binding
        {
            get
            {
                string url = ServerURL.ToLowerInvariant();
                if (url.StartsWith("https://")) return FENROBEXProxyFactory.Bindings.Https;
                if (url.StartsWith("net.pipe://")) return FENROBEXProxyFactory.Bindings.NamedPipes;
                return FENROBEXProxyFactory.Bindings.BasicHttp;
            }
        }

        public bool IsLocalServer
        {
            get
            {
                Uri uri;
                return Uri.TryCreate(ServerURL, UriKind.Absolute, out uri) && (uri.IsLoopback || uri.Host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Fills in the address of the server on this machine.
        /// </summary>
        public void FillUpUserFields()
        {
            ServerURL = Globals.ServerHttpURL;
        }

        protected override void OnUILoadLanguage()
        {
            lblServerURL.Text = LanguageManager.Translate("Server_AddServerWithURL_ServerURL") + ":";
        }

        private void txtServerURL_EditValueChanged(object sender, EventArgs e)
        {
            if (eServerTypeSelected != null)
                eServerTypeSelected(IsLocalServer, ServerURL);
        }
    }
}
