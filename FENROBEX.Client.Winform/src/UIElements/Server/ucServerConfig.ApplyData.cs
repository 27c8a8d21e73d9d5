/*
 * Collects the server settings the user changed in this configuration control, checks them, and
 * sends them to the server record. OnUIGetDataToApply runs its security checks first. On the first
 * failure it shows an error, sets _CancelApply and stops. Otherwise it maps each name from
 * GetChangedFields to a ServerParameter key holding the value from the matching editor. The two
 * OnApplyData overloads cast those keys to ServerParameter and pass them to
 * SolsaVelServerRecord.SetServerConfig with a 30-second timeout, copying the returned results into
 * a plain dictionary. The flags _ChangeBinding, _IsSecurityOn and _AdminPasswordChanged are set
 * here but not read in this file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.Server.SMS;

namespace FENROBEX.Client.Winform.UIElements.Server
{
    public partial class ucServerConfig : ucComponentConfigBase
    {
        #region Overrides

        /// <summary>
        /// Returns one of three things. A failed check gives an empty dictionary with _CancelApply
        /// set to true. Cancelling the binding warning, or an interval that cannot be parsed, gives
        /// null, and _CancelApply is left as it was. Success gives the filled dictionary, and
        /// _CancelApply is reset to false.
        /// </summary>
        protected override Dictionary<object, object> OnUIGetDataToApply()
        {
            // Only the names in this collection get entries, so editors the user did not touch are
            // never sent to the server.
            var changedFields = this.GetChangedFields();
            var d = new Dictionary<object, object>();

            #region Chequeos

            // With security enabled, an empty admin password is refused even if the password field
            // was not edited this time.
            if (this.chkEnableSecurity.Checked && string.IsNullOrEmpty(this.txtAdminPassword.Text))
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_AdminPasswordMsg"), string.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this._CancelApply = true;
                return new Dictionary<object, object>();
            }

            // The confirmation check runs only when the password itself is among the changed
            // fields; VerifyAdminPassword is given both the password text and the retyped text.
            if (this.chkEnableSecurity.Checked && changedFields.Contains("AdminPassword") &&
                !this.VerifyAdminPassword(this.txtAdminPassword.Text, this.txtVerifyAdminPassword.Text))
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_AdminPasswordCheckupMsg"),
                    string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this._CancelApply = true;
                return new Dictionary<object, object>();
            }

            // This strength check depends only on chkEnableSecurityPassword, not on
            // chkEnableSecurity, and it runs even when the password was not changed.
            if (this.chkEnableSecurityPassword.Checked && !this._Server.CheckPasswordSecurity(this.txtAdminPassword.Text))
            {
                MessageBox.Show(this,
                    LanguageManager.Translate("ServerSecurity_Config_AdminPasswordStrengthMsg"), string.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this._CancelApply = true;
                return new Dictionary<object, object>();
            }

            // In remote mode the URL must first parse: the Uri constructor throws on text it
            // cannot read as an absolute URI, and the catch turns that into an error message. The
            // variable u itself is never used.
            if (this.chkEnableSecurity.Checked && (string)this.rgSecurity.EditValue == "remote")
            {
                try
                {
                    // Constructed only so that an unparseable URL throws here, before any
                    // connection attempt.
                    var u = new Uri(this.txtURL.Text);
                }
                catch
                {
                    MessageBox.Show(this,
                        LanguageManager.Translate("ServerSecurity_Config_IncorrectURLMsg"), string.Empty,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this._CancelApply = true;
                    return new Dictionary<object, object>();
                }
                // A false result and an exception from the connection check lead to the same
                // message, so the user sees one error for both an unreachable server and a failed
                // call.
                try
                {
                    if (!this._Server.CheckConnectionToRemoteServer(this.txtURL.Text))
                    {
                        MessageBox.Show(this,
                            LanguageManager.Translate("ServerSecurity_Config_ServerDoesNotExistMsg"),
                            string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        this._CancelApply = true;
                        return new Dictionary<object, object>();
                    }
                }
                catch
                {
                    MessageBox.Show(this,
                        LanguageManager.Translate("ServerSecurity_Config_ServerDoesNotExistMsg"),
                        string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this._CancelApply = true;
                    return new Dictionary<object, object>();
                }
            }
            
            // Runs after the URL and connection checks, so a missing remote admin password is
            // reported only once the remote server has been reached.
            if (this.chkEnableSecurity.Checked && (string)this.rgSecurity.EditValue == "remote" &&
                string.IsNullOrEmpty(this.txtRemoteAdminPassword.Text))
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_RemoteAdminPasswordMsg"), string.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Error); 
                this._CancelApply = true;
                return new Dictionary<object, object>();
            }

            // Unlike the checks above, this one does not require chkEnableSecurity. It compares
            // lower-cased strings, so only differences in letter case are ignored when detecting
            // that the remote URL is this server's own URL.
            if ((string) this.rgSecurity.EditValue == "remote" &&
                this._Server.ServerURL.ToString().ToLowerInvariant() == this.txtURL.Text.ToLowerInvariant())
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerSecurity_Config_CannotDefineCurrentServerAsItsOwnRemotePrimaryServer"), string.Empty,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this._CancelApply = true;
                return new Dictionary<object, object>();
            }

            // True only when the security checkbox was toggled in this edit, so the protocol
            // warning appears once per toggle and not on every apply.
            var warningSecurity = changedFields.Contains("EnableSecurity");

            if (this.chkEnableSecurity.Checked)
            {
                if (warningSecurity)
                {
                    // Any binding other than TCPIP_NET brings up a Yes/No/Cancel prompt whose
                    // default button is No (Button2).
                    if (this._Server.Binding != FENROBEXProxyFactory.Bindings.TCPIP_NET)
                    {
                        // Each '$' in the translated text becomes a line break: a text with two
                        // '$' separators is shown as three lines.
                        String[] parts = LanguageManager.Translate("ServerSecurity_Config_UnSecureProtocolSelected").Split('$');
                        StringBuilder cad = new StringBuilder();
                        for (int i = 0; i < parts.Length; i++) {
                            cad.AppendLine(parts[i]);
                        }
                        var r = MessageBox.Show(this,
                            cad.ToString(), string.Empty,
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                        // Cancel aborts the whole apply by returning null before any field is
                        // read. No sets _ChangeBinding to false and Yes sets it to true; in both
                        // cases collection continues.
                        if (r == DialogResult.Cancel)
                        {
                            return null;
                        }
                        else if (r == DialogResult.No)
                        {
                            this._ChangeBinding = false;
                        }
                        else
                        {
                            this._ChangeBinding = true;
                        }
                    }
                }
            }

            #endregion

            // The wait cursor is set here and is not restored in this method.
            Cursor.Current = Cursors.WaitCursor;

            // Names with no matching case are ignored. Most cases use Add, which throws if the
            // same key is added twice.
            foreach (var field in changedFields)
            {
                switch (field)
                {
                    // The text "#NULL#" is turned into null so the server setting is cleared. Any
                    // other text, empty included, is sent unchanged. The same rule is used for
                    // ComponentsFolder, SMTPGateway, DefaultServerEmail, Username, Password and
                    // the three proxy fields.
                    case "VirtualName":
                        string virtualName = this.txtVirtualName.Text;
                        if (virtualName == "#NULL#")
                        {
                            virtualName = null;
                        }
                        d.Add(ServerParameter.VirtualName, virtualName);
                        break;

                    case "ComponentsFolder":
                        string folder = this.txtComponentsFolder.Text;
                        if (folder == "#NULL#")
                        {
                            folder = null;
                        }
                        d.Add(ServerParameter.ComponentsFolder, folder);
                        break;

                    case "EnableDatabaseMaintenance":
                        d.Add(ServerParameter.EnableDatabaseMaintenance, this.chkEnableDatabaseMaintenance.Checked);
                        break;

                    case "Reindex":
                        d.Add(ServerParameter.Reindex, this.chkReindex.Checked);
                        break;

                    case "TruncateLog":
                        d.Add(ServerParameter.TruncateLog, this.chkTruncateLog.Checked);
                        break;

                    case "ShrinkLog":
                        d.Add(ServerParameter.ShrinkLog, this.chkShrinkLog.Checked);
                        break;

                    case "ShrinkDatabase":
                        d.Add(ServerParameter.ShrinkDatabase, this.chkShrinkDatabase.Checked);
                        break;

                    case "EnableShrinkLogger":
                        d.Add(ServerParameter.EnableShrinkLogger, this.chkEnableLoggerShrink.Checked);
                        break;

                    case "ShrinkLoggerByTime":
                        d.Add(ServerParameter.ShrinkLoggerByTime, this.chkShrinkLoggerByTime.Checked);
                        break;

                    case "ShrinkLoggerByRows":
                        d.Add(ServerParameter.ShrinkLoggerByRows, this.chkShrinkLoggerByRows.Checked);
                        break;

                    case "ShrinkLoggerByTimeInterval":
                        // The editor value is parsed as an integer number of days using the
                        // invariant culture: "7" becomes a TimeSpan of 7 days. A null value, or
                        // text such as "7.5" or "", falls through to the message and returns null,
                        // which discards every entry collected so far.
                        if (this.txtLimitLoggerByTimeInterval.EditValue != null)
                        {
                            int timeInterval;
                            if (int.TryParse(this.txtLimitLoggerByTimeInterval.EditValue.ToString(),
                                System.Globalization.NumberStyles.Integer,
                                System.Globalization.CultureInfo.InvariantCulture, out timeInterval))
                            {
                                var interval = TimeSpan.FromDays(timeInterval);
                                d.Add(ServerParameter.ShrinkLoggerByTimeInterval, interval);
                                // Leaves the switch case only on a successful parse; without it,
                                // control would reach the message and the null return.
                                break;
                            }
                        }
                        this.ShowMessage(LanguagePack.Instance.Translate("todo"));
                        return null;

                    // Same rule as the time interval, but the parsed row count is sent as a plain
                    // int.
                    case "ShrinkLoggerByRowsInterval":
                        if (this.txtLimitLoggerByRows.EditValue != null)
                        {
                            int rowsInterval;
                            if (int.TryParse(this.txtLimitLoggerByRows.EditValue.ToString(),
                                System.Globalization.NumberStyles.Integer,
                                System.Globalization.CultureInfo.InvariantCulture, out rowsInterval))
                            {
                                d.Add(ServerParameter.ShrinkLoggerByRowsInterval, rowsInterval);
                                break;
                            }
                        }
                        this.ShowMessage(LanguagePack.Instance.Translate("todo"));
                        return null;

                    case "RemoveNullRows":
                        d.Add(ServerParameter.RemoveNullRows, this.chkRemoveNullRows.Checked);
                        break;


                    case "SMTPGateway":
                        string gw = this.txtSMTPGateway.Text;
                        if (gw == "#NULL#")
                        {
                            gw = null;
                        }
                        d.Add(ServerParameter.SMTPGateway, gw);
                        break;

                    case "DefaultServerEmail":
                        string email = this.txtDefaultServerEmail.Text;
                        if (email == "#NULL#")
                        {
                            email = null;
                        }
                        d.Add(ServerParameter.DefaultServerEmail, email);
                        break;

                    case "AllowEmailAttachments":
                        d.Add(ServerParameter.AllowEmailAttachments, this.chkAllowAttachments.Checked);
                        break;

                    case "RecipientsEmails":
                        // The stored recipient list is sent as one string built by
                        // StringUtils.CollectionToString with a comma as separator.
                        var emails = StringUtils.CollectionToString(this._RecipientsEmails, ",");
                        d.Add(ServerParameter.RecipientsEmails, emails);
                        break;

                    case "Username":
                        string username = this.txtUsername.Text;
                        if (username == "#NULL#")
                        {
                            username = null;
                        }
                        d.Add(ServerParameter.Username, username);
                        break;

                    case "Password":
                        string password = this.txtPassword.Text;
                        if (password == "#NULL#")
                        {
                            password = null;
                        }
                        d.Add(ServerParameter.Password, password);
                        break;

                    case "ProxyAddress":
                        string proxyAddress = this.txtProxyAddress.Text;
                        if (proxyAddress == "#NULL#")
                        {
                            proxyAddress = null;
                        }
                        d.Add(ServerParameter.ProxyAddress, proxyAddress);
                        break;

                    case "ProxyUsername":
                        string proxyUsername = this.txtProxyUsername.Text;
                        if (proxyUsername == "#NULL#")
                        {
                            proxyUsername = null;
                        }
                        d.Add(ServerParameter.ProxyUsername, proxyUsername);
                        break;

                    case "ProxyPassword":
                        string proxyPassword = this.txtProxyPassword.Text;
                        if (proxyPassword == "#NULL#")
                        {
                            proxyPassword = null;
                        }
                        d.Add(ServerParameter.ProxyPassword, proxyPassword);
                        break;

                    case "EnableProxySettings":
                        bool enableProxySettings = this.chkEnableProxySettings.Checked;
                        d.Add(ServerParameter.EnableProxySettings, enableProxySettings);
                        break;


                    // The serial-port settings read EditValue with direct casts. Unboxing needs
                    // the exact type, so BaudRate and DataBits must hold a boxed int and StopBits
                    // a boxed double, or an InvalidCastException is thrown.
                    case "COMPort":
                        string port = (string)this.cboPort.EditValue;
                        d.Add(ServerParameter.COMPort, port);
                        break;

                    case "BaudRate":
                        int baudrate = (int)this.cboBaudRate.EditValue;
                        d.Add(ServerParameter.BaudRate, baudrate);
                        break;

                    case "DataBits":
                        int databits = (int)this.cboDataBits.EditValue;
                        d.Add(ServerParameter.DataBits, databits);
                        break;

                    case "Parity":
                        // The editor text is matched to an SMSParity member, and that member's
                        // name is sent as a string, not as the enum. Text that matches no case
                        // adds no Parity entry. A null EditValue throws at ToString.
                        switch (this.cboParity.EditValue.ToString())
                        {
                            case "None":
                                d.Add(ServerParameter.Parity, SMSParity.None.ToString());
                                break;
                            case "Odd":
                                d.Add(ServerParameter.Parity, SMSParity.Odd.ToString());
                                break;
                            case "Even":
                                d.Add(ServerParameter.Parity, SMSParity.Even.ToString());
                                break;
                            case "Mark":
                                d.Add(ServerParameter.Parity, SMSParity.Mark.ToString());
                                break;
                            case "Space":
                                d.Add(ServerParameter.Parity, SMSParity.Space.ToString());
                                break;
                        }
                        break;

                    case "StopBits":
                        double stopbits = (double)this.cboStopBits.EditValue;
                        d.Add(ServerParameter.SMS_StopBits, stopbits);
                        break;

                    case "FlowControl":
                        // Same mapping as Parity, using the SMSFlowControl names; unmatched text
                        // sends nothing.
                        switch (this.cboFlowControl.EditValue.ToString())
                        {
                            case "None":
                                d.Add(ServerParameter.FlowControl, SMSFlowControl.None.ToString());
                                break;
                            case "Hardware":
                                d.Add(ServerParameter.FlowControl, SMSFlowControl.Hardware.ToString());
                                break;
                            case "Xon_Xoff":
                                d.Add(ServerParameter.FlowControl, SMSFlowControl.Xon_Xoff.ToString());
                                break;
                        }
                        break;

                    case "SMSSendReattempts":
                        // int.Parse uses the current culture and throws FormatException on
                        // non-numeric text, unlike the interval cases, which show a message and
                        // return null.
                        int sMSSendReattempts = int.Parse(this.txtSMSReattempts.Text);
                        d.Add(ServerParameter.SMS_SendReattempts, sMSSendReattempts);
                        break;

                    case "RecipientsPhones":
                        var phones = StringUtils.CollectionToString(this._RecipientsPhones, ",");
                        d.Add(ServerParameter.RecipientsPhones, phones);
                        break;

                    case "EnableSecurity":
                        // _IsSecurityOn is set to match the checkbox whenever the security setting
                        // is part of the apply.
                        d.Add(ServerParameter.EnableSecurity, this.chkEnableSecurity.Checked);
                        if (this.chkEnableSecurity.Checked)
                        {
                            this._IsSecurityOn = true;
                        }
                        else
                        {
                            this._IsSecurityOn = false;
                        }
                        break;

                    case "Local":
                        // Local and Remote write through the indexer, not Add, so if both names
                        // are present the one handled later decides the value of Local.
                        d[ServerParameter.Local] = true;
                        break;

                    case "Remote":
                        // Local is set to false before the remote details. In remote mode the
                        // parsed URL is sent, and the repository lookup also adds the remote
                        // server's PhysicalName when a server is found. The bind value it returns
                        // is not used.
                        d[ServerParameter.Local] = false;
                        try
                        {
                            if ((string)this.rgSecurity.EditValue == "remote")
                            {
                                Uri remote = new Uri(this.txtURL.Text);
                                d.Add(ServerParameter.RemoteServer, remote);
                                FENROBEXProxyFactory.Bindings bind;
                                var remoteServer = FENROBEXRepository.Instance.GetServer(remote, out bind);
                                if (remoteServer != null)
                                {
                                    d.Add(ServerParameter.PhysicalNameRemote, remoteServer.PhysicalName);
                                }
                            }
                        }
                        catch
                        {
                            // Reached when the URL cannot be parsed; the RemoteServer setting is
                            // then sent as null.
                            d.Add(ServerParameter.RemoteServer, null);
                        }
                        break;

                    case "AdminPassword":
                        // The admin password is sent exactly as typed, and _AdminPasswordChanged
                        // records that it was part of this apply.
                        d.Add(ServerParameter.AdminPassword, this.txtAdminPassword.Text);
                        this._AdminPasswordChanged = true;
                        break;

                    case "RemoteAdminPassword":
                        d.Add(ServerParameter.RemoteAdminPassword, this.txtRemoteAdminPassword.Text);
                        break;

                    case "EnablePasswordSecurity":
                        d.Add(ServerParameter.EnableSecurityPassword, this.chkEnableSecurityPassword.Checked);
                        break;

                }
            }

            // Reached only when every check and parse above has passed.
            this._CancelApply = false;
            return d;
        }

        /// <summary>
        /// Each key must be a ServerParameter, or the cast throws InvalidCastException. Only the
        /// first entry of ComponentRecords is used. An empty input, or a first record that is not a
        /// SolsaVelServerRecord, gives an empty result without any call being made.
        /// </summary>
        protected override Dictionary<object, object> OnApplyData(Dictionary<object, object> DataToApply)
        {
            var d = new Dictionary<ServerParameter, object>();
            var r = new Dictionary<object, object>();

            foreach (var item in DataToApply)
            {
                d.Add((ServerParameter)item.Key, item.Value);
            }

            if (d.Count > 0)
            {
                var o = this.ComponentRecords[0];
                if (o is SolsaVelServerRecord)
                {
                    // The server call is given 30 seconds; each returned pair is copied with its
                    // key widened to object.
                    var results = ((SolsaVelServerRecord)o).SetServerConfig(d, TimeSpan.FromSeconds(30));
                    foreach (var item in results)
                    {
                        r.Add(item.Key, item.Value);
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Applies one group of settings per entity key, and every group goes to
        /// ComponentRecords[0], whatever the key is. The results are stored under the same entity
        /// key. An entity with no settings, or a first record of another type, gets no entry in the
        /// result.
        /// </summary>
        protected override Dictionary<string, Dictionary<object, object>> OnApplyData(Dictionary<string, Dictionary<object, object>> DataToApply)
        {
            var d = new Dictionary<ServerParameter, object>();
            var r = new Dictionary<string, Dictionary<object, object>>();

            foreach (var entity in DataToApply)
            {
                // d is shared across iterations, so it is cleared first to keep one entity's
                // settings from being sent with the next one.
                d.Clear();
                foreach (var item in entity.Value)
                {
                    d.Add((ServerParameter)item.Key, item.Value);
                }
                if (d.Count > 0)
                {
                    var o = this.ComponentRecords[0];
                    if (o is SolsaVelServerRecord)
                    {
                        var results = ((SolsaVelServerRecord)o).SetServerConfig(d, TimeSpan.FromSeconds(30));
                        var _result = new Dictionary<object, object>();
                        foreach (var item in results)
                        {
                            _result.Add(item.Key, item.Value);
                        }
                        r.Add(entity.Key, _result);
                    }
                }
            } 

            return r;
        }

        #endregion
    }
}
