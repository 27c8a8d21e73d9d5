/*
 * Handles the events of the server configuration control's email, proxy, modem and SMS, security,
 * certificate, tab and reset-to-defaults sections. Most edit handlers return while IsLoadingData
 * is set, so filling the controls from a record is not counted as a user edit. Otherwise they pass
 * a field key and its label to SetFieldChanged. The reset buttons confirm with the user, ask the
 * first entry of ComponentRecords for the server defaults of a section's parameter list with a
 * five second timeout, and write the returned dictionary back through SetFieldsValues.
 */
#region Using Directives
using System;
using System.ServiceProcess;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

using FENROBEX.Client.Winform.Utils;
using FENROBEX.Client.Winform.UIElements.Main;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Security;
using FENROBEX.Client.Winform.UIElements.Security;
using FENROBEX.Logger;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors;
#endregion

namespace FENROBEX.Client.Winform.UIElements.Server
{
  public partial class ucServerConfig : ucComponentConfigBase
  {
    #region event handlers

    /// <summary>
    /// Pattern shared by the simple handlers below: skip while IsLoadingData is true so values set
    /// during loading are not recorded, then mark the given field key as changed together with the
    /// label shown for it.
    /// </summary>
    private void chkRemoveNullRows_CheckedChanged(object sender, EventArgs e)
    {
      if(IsLoadingData)
        return;

      SetFieldChanged("RemoveNullRows", lblRemoteNullRows);
    }

    /// <summary>
    /// The SMTP, sender, attachment and credential handlers each record under their own key; a new
    /// email control needs its own key and label pair here.
    /// </summary>
    private void txtSMTPGateway_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("SMTPGateway", lblSMTPGateway);
    }

    private void txtDefaultServerEmail_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("DefaultServerEmail", lblDefaultSenderEmail);
    }

    private void chkAllowAttachments_CheckedChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("AllowEmailAttachments", lblAllowAttachments);
    }

    private void txtUsername_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("Username", lblUsername);
    }

    private void txtPassword_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("Password", lblPassword);
    }

    /// <summary>
    /// Proxy address and credential edits are recorded even while the proxy checkbox is cleared,
    /// because the guard checks only IsLoadingData.
    /// </summary>
    private void txtProxyAddress_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("ProxyAddress", lblProxy);
    }

    private void txtProxyUsername_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("ProxyUsername", lblProxyUsername);
    }

    private void txtProxyPassword_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("ProxyPassword", lblProxyPassword);
    }

    /// <summary>
    /// Proxy inputs are enabled or disabled before the loading guard, so their enabled state
    /// follows the checkbox even when its value is set while data is loading.
    /// </summary>
    private void chkEnableProxySettings_CheckedChanged(object sender, EventArgs e)
    {
      if (chkEnableProxySettings.Checked)
      {
        txtProxyAddress.Enabled = true;
        txtProxyPassword.Enabled = true;
        txtProxyUsername.Enabled = true;
      }
      else
      {
        txtProxyAddress.Enabled = false;
        txtProxyPassword.Enabled = false;
        txtProxyUsername.Enabled = false;
      }

      if (IsLoadingData)
        return;

      SetFieldChanged("EnableProxySettings", lblEnableProxySettings);
    }

    /// <summary>
    /// The modem settings record under keys such as COMPort and BaudRate, which are the strings
    /// passed to SetFieldChanged rather than the controls' names.
    /// </summary>
    private void cboPort_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("COMPort", lblPorts);
    }

    private void cboBaudRate_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("BaudRate", lblBaudRate);
    }

    private void cboDataBits_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("DataBits", lblDataBits);
    }

    private void cboParity_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("Parity", lblParity);
    }

    private void cboStopBits_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("StopBits", lblStopBits);
    }

    private void cboFlowControl_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("FlowControl", lblFlowControl);
    }

    /// <summary>
    /// The SMS retry count is recorded under the SMSSendReattempts key.
    /// </summary>
    private void txtSMSReattempts_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("SMSSendReattempts", lblSMSSendReattempts);
    }

    #region Security

    /// <summary>
    /// Tests the remote admin password only when a password is typed and the security radio group's
    /// value is "remote"; an empty password returns without any message.
    /// </summary>
    private void cmdTestRemoteAdminPassword_Click(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(txtRemoteAdminPassword.Text))
        return;

      if ((string)rgSecurity.EditValue == "remote")
      {
        try
        {
          // A malformed URL makes the Uri constructor throw, and the catch below reports it as an
          // incorrect URL; any other exception from the lookup or authentication shows the same
          // message.
          Uri uri = new Uri(txtURL.Text);
          FENROBEXProxyFactory.Bindings binding;
          SolsaVelServerRecord tempServer = FENROBEXRepository.Instance.GetServer(uri, out binding);

          // A null record from the repository is reported to the user as a server that does not
          // exist, and no authentication is tried.
          if (tempServer == null)
          {
            MessageBox.Show(this, LanguagePack.Instance.Translate("ServerSecurity_Config_ServerDoesNotExistMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
          }

          // Authenticates the fixed user name "admin" against the server's physical name; only
          // AuthenticationCode.Success counts as a pass, and every other code shows the failure
          // message.
          if (tempServer.AuthenticateUser(tempServer.PhysicalName, "admin", txtRemoteAdminPassword.Text) == AuthenticationCode.Success)
            MessageBox.Show(this, LanguagePack.Instance.Translate("ServerSecurity_Config_RemoteAdminPasswordTestPassed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
          else
            MessageBox.Show(this, LanguagePack.Instance.Translate("ServerSecurity_Config_RemoteAdminPasswordTestFailed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        catch
        {
          MessageBox.Show(this, LanguagePack.Instance.Translate("ServerSecurity_Config_IncorrectURLMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
    }

    /// <summary>
    /// While the show button is held down, PasswordChar is the null character, so the admin
    /// password appears as plain text; cmdShow_MouseUp restores the '*' mask when the button is
    /// released.
    /// </summary>
    private void cmdShow_MouseDown(object sender, MouseEventArgs e)
    {
      txtAdminPassword.Properties.PasswordChar = '\x0';
    }

    private void cmdShow_MouseUp(object sender, MouseEventArgs e)
    {
      txtAdminPassword.Properties.PasswordChar = '*';
    }

    /// <summary>
    /// Reinstalls the default certificates. It first asks for confirmation, because existing copies
    /// are removed. It then calls the server's own install routine. When the client and server are
    /// on different machines, it also removes and reinstalls the known certificate files from the
    /// client's certificates folder.
    /// </summary>
    private void cmdInstallDefaultCertificates_Click(object sender, EventArgs e)
    {
      string failedCertificatesMsg = string.Empty;
      // Button2 is the default, so pressing Enter cancels instead of removing certificates.
      DialogResult res = MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_RemoveExistingCertificatesMsg"), string.Empty, MessageBoxButtons.OKCancel, 
                                                                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

      if (res == DialogResult.Cancel)
      {
        MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_AbortCertificatesInstallationMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      try
      {
        bool result = true;

        #region Call script

        // The server-side result is kept and reported only after the client-side steps, which run
        // whether or not it succeeded.
        result = _Server.InstallDefaultCertificates();

        #endregion
        #region Install certificates

        // When client and server share a machine, the local store work is skipped and only the
        // server call's outcome is reported.
        if (!Globals.CheckIfServerAndClientOnSameMachine(_Server.ServerURL))
        {
          FileInfo executablePath = new FileInfo(Application.ExecutablePath);
          // The certificates folder is resolved next to the running executable; a missing folder
          // makes GetFiles throw, which reaches the outer catch and shows the general error
          // message.
          string certificatesFolderPath = Path.Combine(executablePath.DirectoryName, CERTIFICATES_FOLDER);
          DirectoryInfo folder = new DirectoryInfo(certificatesFolderPath);
          FileInfo[] certFiles = folder.GetFiles();

          // First pass: every known certificate is removed before any is installed. Authority
          // certificates go to the LocalMachine Root store, and client and server certificates to
          // the LocalMachine My store. Files with other names are ignored. A removal that throws
          // is not caught here and aborts the whole operation through the outer catch.
          for (int i = 0; i < certFiles.Length; i++)
          {
            switch (certFiles[i].Name)
            {
              case SERVER_AUTHORITY_CERT:
              case CLIENT_AUTHORITY_CERT:
                SSLCertificate.RemoveCertificate(certFiles[i].FullName, StoreName.Root, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                break;
              case CLIENT_CERT:
              case SERVER_CERT:
                SSLCertificate.RemoveCertificate(certFiles[i].FullName, StoreName.My, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                break;
            }
          }

          // Second pass: the same files are installed into the same stores. Each install failure
          // is caught per file, so the remaining files are still attempted.
          for (int i = 0; i < certFiles.Length; i++)
          {
            switch (certFiles[i].Name)
            {
              case SERVER_AUTHORITY_CERT:
              case CLIENT_AUTHORITY_CERT:
                
                try
                {
                  SSLCertificate.InstallCertificate(certFiles[i].FullName, StoreName.Root, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                }
                catch (Exception ex)
                {
                  // Each failure appends a comma and the file name, so two failed files A and B
                  // give ",A,B" with a leading comma, shown after the translated error text.
                  failedCertificatesMsg += "," + certFiles[i].Name;
                  Globals.Log.Report(LogType.Error, "Failed to install default certificate " + certFiles[i].Name, ex, "system");
                }
                break;
              case CLIENT_CERT:
              case SERVER_CERT:

                try
                {
                  SSLCertificate.InstallCertificate(certFiles[i].FullName, StoreName.My, StoreLocation.LocalMachine, CERTIFICATE_PASSWORD);
                }
                catch (Exception ex)
                {
                  failedCertificatesMsg += "," + certFiles[i].Name;
                  Globals.Log.Report(LogType.Error, "Failed to install default certificate " + certFiles[i].Name, ex, "system");
                }
                break;
            }
          }
        }

        #endregion
        #region Set the result

        // Four outcomes are possible. If client installs failed, the failed names are listed, with
        // the second message added when the server call also failed. If only the server call
        // failed, just the second message is shown. If everything succeeded, the result is logged
        // and confirmed.
        if (!string.IsNullOrEmpty(failedCertificatesMsg))
        {
          StringBuilder msg = new StringBuilder();
          string failMsg = LanguageManager.Translate("ServerSecurity_Config_CertificatesInstallationErrorMsg");
          failMsg = failMsg + " " + failedCertificatesMsg;
          msg.AppendLine(failMsg);

          if (!result)
            msg.AppendLine(LanguageManager.Translate("ServerSecurity_Config_CertificatesInstallationErrorMsg2"));

          MessageBox.Show(this, msg.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        else
        {
          if (!result)
            MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_CertificatesInstallationErrorMsg2"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
          else
          {
            Globals.Log.Report(LogType.Information, "Installed default certificates successfully on client machine.", "system");
            MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_CertificatesInstalledSuccessfullyMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
        }

        #endregion
      }
      catch (Exception ex)
      {
        Globals.Log.Report(LogType.Error, "Failed to install one or more certificates.", ex, "system");
        MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_GeneralCertificatesErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void chkEnableSecurityPassword_CheckedChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("EnablePasswordSecurity", lblEnableSecurityPassword);
    }

    /// <summary>
    /// Switching between local and remote security enables or disables the remote controls through
    /// SetRemoteSettings. It marks the chosen mode as changed and removes the change mark of the
    /// other mode, so only one mode is pending.
    /// </summary>
    private void rgSecurity_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      if ((string)rgSecurity.EditValue == "local")
      {
        SetRemoteSettings(false);

        SetFieldChanged("Local", lblLocal);
        RemoveChangedField("Remote", lblRemote);
      }
      else
      {
        SetRemoteSettings(true);

        SetFieldChanged("Remote", lblRemote);
        RemoveChangedField("Local", lblRemote);
      }
    }

    /// <summary>
    /// The remote password box and its test button are enabled only while a URL is entered;
    /// clearing the URL also clears the remote password. With an empty URL, the change is recorded
    /// only when security is enabled.
    /// </summary>
    private void txtURL_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      if (string.IsNullOrEmpty(txtURL.Text))
      {
        txtRemoteAdminPassword.Text = string.Empty;
        txtRemoteAdminPassword.Enabled = false;
        cmdTestRemoteAdminPassword.Enabled = false;

        if (!chkEnableSecurity.Checked)
          return;
      }
      else
      {
        // A URL equal to HTTP_PREFIX alone enables the controls but returns before recording, so
        // typing only the prefix does not mark Remote as changed.
        if (txtURL.Text == HTTP_PREFIX)
        {
          txtRemoteAdminPassword.Enabled = true;
          cmdTestRemoteAdminPassword.Enabled = true;

          return;
        }

        txtRemoteAdminPassword.Enabled = true;
        cmdTestRemoteAdminPassword.Enabled = true;
      }

      SetFieldChanged("Remote", lblRemote);
    }

    /// <summary>
    /// Enabling security asks for confirmation first. Answering No unchecks the box, which
    /// re-enters this handler with Checked false. That nested call applies the disabled settings
    /// and records the change before this call returns.
    /// </summary>
    private void chkEnableSecurity_CheckedChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      // The prompt also checks _IsDataLoading, in addition to the IsLoadingData guard above.
      if (!_IsDataLoading && chkEnableSecurity.Checked)
      {
        // The translated warning uses '$' as a line separator; each part becomes its own line, and
        // No is the default button.
        string[] MessageParts = LanguageManager.Translate("ServerSecurity_Config_EnableSecurityMsg").Split('$');
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < MessageParts.Length; i++)
          sb.AppendLine(MessageParts[i]);

        DialogResult result = MessageBox.Show(this, sb.ToString(), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

        if (result == DialogResult.No)
        {
          chkEnableSecurity.Checked = false;
          return;
        }
      }

      EnableSecuritySettings(chkEnableSecurity.Checked);
      SetFieldChanged("EnableSecurity", lblEnableSecurity);
    }

    /// <summary>
    /// Any change to the admin password clears the verification box, so the confirmation must be
    /// typed again for the new value. There is no loading guard here, so loading a password clears
    /// it too.
    /// </summary>
    private void txtAdminPassword_EditValueChanging(object sender, ChangingEventArgs e)
    {
      txtVerifyAdminPassword.Text = string.Empty;
    }

    private void txtAdminPassword_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      SetFieldChanged("AdminPassword", lblAdminPassword);
    }

    /// <summary>
    /// Remote password edits are recorded only while security is enabled.
    /// </summary>
    private void txtRemoteAdminPassword_EditValueChanged(object sender, EventArgs e)
    {
      if (IsLoadingData)
        return;

      if (!chkEnableSecurity.Checked)
        return;

      SetFieldChanged("RemoteAdminPassword", lblRemoteServerAdminPassword);
    }

    /// <summary>
    /// Opens the server selection dialog modally, passing the current server's physical name as the
    /// initiating server and loading its language first; the chosen server comes back through
    /// frm_eSecurityServerSelected.
    /// </summary>
    private void cmdBrowse_Click(object sender, EventArgs e)
    {
      frmSecurityServerSelection frmSecurityServerSelection = new frmSecurityServerSelection();
      frmSecurityServerSelection.eSecurityServerSelected += new frmSecurityServerSelection.NotifySecurityServerSelected__delegate(frm_eSecurityServerSelected);
      frmSecurityServerSelection.InitiatingServer = _Server.PhysicalName;
      frmSecurityServerSelection.LoadLanguage();
      frmSecurityServerSelection.ShowDialog(this);
    }

    /// <summary>
    /// Fills the URL box from the selected server and ignores a null server or one without a URL.
    /// </summary>
    private void frm_eSecurityServerSelected(SolsaVelServerRecord Server)
    {
      if (Server == null)
        return;
      if (Server.ServerURL == null)
        return;

      string uri = string.Empty;

      // For a server on this machine, the URL is rebuilt as HTTP_PREFIX, then the IP resolved from
      // the server's URL, then FENROBEX_POSTFIX. Otherwise the server's own URL is used unchanged.
      if (Server.CheckIfServerAndClientOnSameMachine(Globals.GetAllLocalMachineAddresses(false)))
      {
        IPAddress localIP = Globals.GetIPAddressOfMachine(Server.ServerURL.ToString());
        uri = HTTP_PREFIX + localIP.ToString();

        uri += FENROBEX_POSTFIX;

      }
      else
      {
        uri = Server.ServerURL.ToString();
      }


      // Setting the text raises txtURL_EditValueChanged, which, outside data loading, enables the
      // remote password controls and records the Remote change.
      txtURL.Text = uri;
    }

    #endregion

    /// <summary>
    /// Stores the selected page's name in _SelectedTab and passes it to NotifySelectedTabChanged.
    /// Layout is suspended during this and resumed in finally, even if the notification throws.
    /// </summary>
    private void xtraTabControl1_SelectedPageChanged(object sender, TabPageChangedEventArgs e)
    {
      this.SuspendLayout();

      try
      {
        this._SelectedTab = xtraTabControl1.SelectedTabPage.Name;

        NotifySelectedTabChanged(xtraTabControl1.SelectedTabPage.Name);
      }
      finally
      {
        this.ResumeLayout();
      }
    }

    /// <summary>
    /// Sizes the drop-down to show every row of its data without scrolling; for example, a table of
    /// 7 rows gives DropDownRows = 7. It expects the sender to be a LookUpEdit whose data source,
    /// when set, is a DataTable.
    /// </summary>
    private void cbo_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
    {
      LookUpEdit lookUpEdit = sender as LookUpEdit;

      if (lookUpEdit.Properties.DataSource == null)
        return;

      lookUpEdit.Properties.DropDownRows = ((System.Data.DataTable)lookUpEdit.Properties.DataSource).Rows.Count;
    }

    /// <summary>
    /// Every reset button follows the same steps. Cancel is the default answer. ComponentRecords[0]
    /// is taken as the server record. Defaults for the section's parameters are requested with a 5
    /// second timeout and applied through SetFieldsValues.
    /// </summary>
    private void cmdGeneralReset_Click(object sender, EventArgs e)
    {
      DialogResult result = MessageBox.Show(this, LanguageManager.Translate("ServerGeneral_Config_ConfirmMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

      if (result == DialogResult.Cancel)
        return;

      // If the first record is not a SolsaVelServerRecord, the reset returns without any message.
      SolsaVelServerRecord record = ComponentRecords[0] as SolsaVelServerRecord;

      if (record == null)
        return;

      List<ServerParameter> parameters = new List<ServerParameter>();
      //General parameters
      parameters.Add(ServerParameter.AdminTimeOut);

      // The general section resets only AdminTimeOut.
      Dictionary<ServerParameter, object> resultDict = record.GetServerDefaultConfig(parameters, TimeSpan.FromSeconds(5));

      SetFieldsValues(resultDict);
    }

    /// <summary>
    /// The query section resets the query timeout and maximum result count.
    /// </summary>
    private void cmdDataReset_Click(object sender, EventArgs e)
    {
      DialogResult result = MessageBox.Show(this, LanguageManager.Translate("ServerGeneral_Config_ConfirmMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

      if (result == DialogResult.Cancel)
        return;

      SolsaVelServerRecord record = ComponentRecords[0] as SolsaVelServerRecord;

      if (record == null)
        return;

      List<ServerParameter> parameters = new List<ServerParameter>();

      //Query parameters
      parameters.Add(ServerParameter.QueryTimeOut);
      parameters.Add(ServerParameter.QueryMaxResults);

      Dictionary<ServerParameter, object> resultDict = record.GetServerDefaultConfig(parameters, TimeSpan.FromSeconds(5));

      SetFieldsValues(resultDict);
    }

    /// <summary>
    /// The database section resets connection details, including the authentication mode and the
    /// stored credentials.
    /// </summary>
    private void cmdDatabaseReset_Click(object sender, EventArgs e)
    {
      DialogResult result = MessageBox.Show(this, LanguageManager.Translate("ServerGeneral_Config_ConfirmMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

      if (result == DialogResult.Cancel)
        return;

      SolsaVelServerRecord record = ComponentRecords[0] as SolsaVelServerRecord;

      if (record == null)
        return;

      List<ServerParameter> parameters = new List<ServerParameter>();

      //Database parameters
      parameters.Add(ServerParameter.DBName);
      parameters.Add(ServerParameter.DBServer);
      parameters.Add(ServerParameter.DBType);
      parameters.Add(ServerParameter.UseWindowsDBAuthentication);
      parameters.Add(ServerParameter.DBUsername);
      parameters.Add(ServerParameter.DBPassword);
      
      Dictionary<ServerParameter, object> resultDict = record.GetServerDefaultConfig(parameters, TimeSpan.FromSeconds(5));


      SetFieldsValues(resultDict);
    }

    /// <summary>
    /// The logger section resets log source, retention days, path, level and whether logical
    /// actions are logged.
    /// </summary>
    private void cmdLoggerReset_Click(object sender, EventArgs e)
    {
      DialogResult result = MessageBox.Show(this, LanguageManager.Translate("ServerGeneral_Config_ConfirmMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

      if (result == DialogResult.Cancel)
        return;

      SolsaVelServerRecord record = ComponentRecords[0] as SolsaVelServerRecord;

      if (record == null)
        return;

      List<ServerParameter> parameters = new List<ServerParameter>();

      //Logger parameters
      parameters.Add(ServerParameter.PreferedLogSource);
      parameters.Add(ServerParameter.LogRetentionDays);
      parameters.Add(ServerParameter.LogPath);
      parameters.Add(ServerParameter.LogLevel);
      parameters.Add(ServerParameter.LogLogicalActions);

      Dictionary<ServerParameter, object> resultDict = record.GetServerDefaultConfig(parameters, TimeSpan.FromSeconds(5));

      SetFieldsValues(resultDict);
    }

    /// <summary>
    /// The email section resets the alert timing and retry values, the SMTP gateway, sender and
    /// credentials, and also the proxy switch, address and proxy credentials.
    /// </summary>
    private void cmdEmailReset_Click(object sender, EventArgs e)
    {
      DialogResult result = MessageBox.Show(this, LanguageManager.Translate("ServerGeneral_Config_ConfirmMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

      if (result == DialogResult.Cancel)
        return;

      SolsaVelServerRecord record = ComponentRecords[0] as SolsaVelServerRecord;

      if (record == null)
        return;

      List<ServerParameter> parameters = new List<ServerParameter>();

      //E-Mail parameters
      parameters.Add(ServerParameter.EmailAllowAttachments);
      parameters.Add(ServerParameter.EmailAlertRetries);
      parameters.Add(ServerParameter.EmailAlertsCheckInterval);
      parameters.Add(ServerParameter.EmailAlertsSendInterval);
      parameters.Add(ServerParameter.EmailDefaultSmtpGateway);
      parameters.Add(ServerParameter.EmailDefaultUsername);
      parameters.Add(ServerParameter.EmailDefaultPassword);
      parameters.Add(ServerParameter.EmailDefaultSender);
      //proxy config
      parameters.Add(ServerParameter.Email_EnableProxySettings);
      parameters.Add(ServerParameter.Email_Proxy_Address);
      parameters.Add(ServerParameter.Email_Proxy_Username);
      parameters.Add(ServerParameter.Email_Proxy_Password);


      Dictionary<ServerParameter, object> resultDict = record.GetServerDefaultConfig(parameters, TimeSpan.FromSeconds(5));

      SetFieldsValues(resultDict);
    }

    /// <summary>
    /// The SMS section resets alert retries and intervals together with all modem serial settings.
    /// </summary>
    private void cmdSMSReset_Click(object sender, EventArgs e)
    {
      DialogResult result = MessageBox.Show(this, LanguageManager.Translate("ServerGeneral_Config_ConfirmMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

      if (result == DialogResult.Cancel)
        return;

      SolsaVelServerRecord record = ComponentRecords[0] as SolsaVelServerRecord;

      if (record == null)
        return;

      List<ServerParameter> parameters = new List<ServerParameter>();

      //SMS parameters
      parameters.Add(ServerParameter.SMSAlertRetries);
      parameters.Add(ServerParameter.SMSAlertsCheckInterval);
      parameters.Add(ServerParameter.SMSAlertsSendInterval);
      //modem settings
      parameters.Add(ServerParameter.ModemCOMPort);
      parameters.Add(ServerParameter.ModemBaudRate);
      parameters.Add(ServerParameter.ModemDataBits);
      parameters.Add(ServerParameter.ModemParity);
      parameters.Add(ServerParameter.ModemStopBits);
      parameters.Add(ServerParameter.ModemFlowControl);

      Dictionary<ServerParameter, object> resultDict = record.GetServerDefaultConfig(parameters, TimeSpan.FromSeconds(5));

      SetFieldsValues(resultDict);
    }

    private void cmdPopupReset_Click(object sender, EventArgs e)
    {
      DialogResult result = MessageBox.Show(this, LanguageManager.Translate("ServerGeneral_Config_ConfirmMsg"), string.Empty, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

      if (result == DialogResult.Cancel)
        return;

      SolsaVelServerRecord record = ComponentRecords[0] as SolsaVelServerRecord;

      if (record == null)
        return;

      List<ServerParameter> parameters = new List<ServerParameter>();

      //Popup parameters
      parameters.Add(ServerParameter.DefaultNotificationLifeTime);
      parameters.Add(ServerParameter.PopupAlertCheckInterval);

      Dictionary<ServerParameter, object> resultDict = record.GetServerDefaultConfig(parameters, TimeSpan.FromSeconds(5));

      SetFieldsValues(resultDict);

      // Unlike the other resets, the popup reset then clears IsLocallyChanged after applying the
      // defaults.
      IsLocallyChanged = false;
    }
    #endregion
  }
}
