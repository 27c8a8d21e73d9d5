/*
 * Runs the test buttons of the server configuration control. The serial-port test opens and closes
 * a connection with the chosen COM settings. The e-mail test builds an HTML message and sends it
 * through the entered SMTP gateway. The SMS test connects with the same serial settings and sends
 * one text to the entered number. Each test reports its result only through message boxes, and the
 * three events keep their handlers in private delegate fields that the Notify methods call when
 * set.
 */
#region Using directives
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Net.Mail;
using System.Text;
using FENROBEX.Server.Common;
using FENROBEX.Client.Winform.Utils;
#endregion


namespace FENROBEX.Client.Winform.UIElements.Server
{
    public partial class ucServerConfig : ucComponentConfigBase
    {
        #region Member Variables
        // The handlers of the events below (their custom accessors keep them here).
        private NotifySecurityOptionModified__delegate v;
        private NotifyAdminPasswordChanged__delegate w;
        private NotifyCloseConfiguration__delegate z;

        public event NotifySecurityOptionModified__delegate eSecurityOptionModified
        {
            add { v += value; }
            remove { v -= value; }
        }

        public event NotifyAdminPasswordChanged__delegate eAdminPasswordChanged
        {
            add { w += value; }
            remove { w -= value; }
        }

        public event NotifyCloseConfiguration__delegate eCloseConfiguration
        {
            add { z += value; }
            remove { z -= value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Disposes the designer's component container only on an explicit dispose, not from a
        /// finalizer, and then lets the base control release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Events
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event Arguments</param>
        private void cmdTestConnection_Click(object sender, EventArgs e)
        {
            // The button stays disabled while the port is probed so it can't be clicked again
            // mid-test. Every exit that follows re-enables it: the early return after a validation
            // error, or the finally block.
            cmdTestConnection.Enabled = false;
            // The checks below all run, and each failing one overwrites errMessage. If both the
            // port and the parity are empty, only the parity message is shown.
            string errMessage = string.Empty;
            bool isValid = true;

            if(cboPort.EditValue == null)
            {
                errMessage = "Please select a COM port.";
                isValid = false;
            }

            if(cboBaudRate.EditValue == null)
            {
                errMessage = "Please select the Baud rate.";
                isValid = false;
            }

            if(cboDataBits.EditValue == null)
            {
                errMessage = "Please select the Data bits.";
                isValid = false;
            }

            // Parity must have both a value and visible text before it counts as selected.
            if(cboParity.EditValue == null || string.IsNullOrEmpty(cboParity.Text))
            {
                errMessage = "Please select the Parity.";
                isValid = false;
            }

            if(cboStopBits.EditValue == null)
            {
                errMessage = "Please select the Stop bits.";
                isValid = false;
            }

            if(cboFlowControl.EditValue == null)
            {
                errMessage = "Please select the Flow Control.";
                isValid = false;
            }

            if(!isValid)
            {
                MessageBox.Show(this, errMessage, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                cmdTestConnection.Enabled = true;
                return;
            }

            // These direct casts expect the combos to hold a string, int, int, string, double and
            // string, in that order. They run before the try block below.
            string port = (string)cboPort.EditValue;
            int baudRate = (int)cboBaudRate.EditValue;
            int dataBits = (int)cboDataBits.EditValue;
            string parity = (string)cboParity.EditValue;
            double stopBits = (double)cboStopBits.EditValue;
            string flowControl = (string)cboFlowControl.EditValue;

            try
            {
                FENROBEX.SMS.MessagingModule mdm = new FENROBEX.SMS.MessagingModule();
                mdm.Port = port;
                // Numeric settings are turned into text and parsed as enum members. For example, a
                // baud rate of 9600 becomes "9600" and is parsed by name or numeric value. A value
                // that can't be parsed throws into the outer catch, which shows the
                // connection-failed message.
                mdm.BaudRate = (FENROBEX.SMS.BaudRate)Enum.Parse(typeof(FENROBEX.SMS.BaudRate), baudRate.ToString());
                mdm.DataBits = (FENROBEX.SMS.DataBits)Enum.Parse(typeof(FENROBEX.SMS.DataBits), dataBits.ToString());
                mdm.Parity = (FENROBEX.SMS.Parity)Enum.Parse(typeof(FENROBEX.SMS.Parity), parity);
                mdm.StopBits = (FENROBEX.SMS.StopBits)Enum.Parse(typeof(FENROBEX.SMS.StopBits), stopBits.ToString());
                mdm.FlowControl = (FENROBEX.SMS.FlowControl)Enum.Parse(typeof(FENROBEX.SMS.FlowControl), flowControl);

                bool connected = false;

                // Connect and Disconnect share one guard. An exception from either one counts as a
                // failed connection rather than an error.
                try
                {
                    connected = mdm.Connect();
                    mdm.Disconnect();
                }
                catch
                {
                    connected = false;
                }

                // Both failure paths show the same translated warning, so the user can't tell a
                // bad setting from a port that wouldn't open.
                if(connected)
                {
                    MessageBox.Show(this, LanguagePack.Instance.Translate("ServerSMS_Config_ConnectionSuccessful"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(this, LanguagePack.Instance.Translate("ServerSMS_Config_ConnectionFailed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch
            {
                MessageBox.Show(this, LanguagePack.Instance.Translate("ServerSMS_Config_ConnectionFailed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                cmdTestConnection.Enabled = true;
            }
        }

        /// <param name="sender">Event sender</param>
        /// <param name="e">Event Arguments</param>
        private void cmdTestEmail_Click(object sender, EventArgs e)
        {
            // Only the sender and target addresses are required here. The SMTP gateway, user name
            // and password are used exactly as typed.
            if(string.IsNullOrEmpty(txtDefaultServerEmail.Text) ||
               string.IsNullOrEmpty(txtTestEmailAddress.Text))
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerEmail_Config_MissingHostAndEmailsMsg"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
                        
            MailMessage mm = new MailMessage();

            // Set the to mail address
            try
            {
                // MailAddress throws on a malformed address. The handler turns that into a message
                // box and stops before anything is sent.
                mm.To.Add(new MailAddress(txtTestEmailAddress.Text));
            }
            catch
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerEmail_Config_InvalideTargetEmailMsg"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
            // Set the from mail address
            try
            {
                mm.From = new MailAddress(txtDefaultServerEmail.Text);
            }
            catch
            {
                // An invalid sender address is reported with the generic send-failed text, not a
                // message specific to the sender.
                MessageBox.Show(this, LanguageManager.Translate("ServerEmail_Config_FailedSendEmailMsg"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if(mm.To.Count == 0)
            {
                return;
            }

            // Set the subject
            mm.Subject = LanguageManager.Translate("ServerEmail_Config_TestMsg");
            // The body is plain HTML. The translated test text is inserted into a table cell
            // as-is, so any markup in the translation is kept.
            mm.IsBodyHtml = true;
            StringBuilder sb = new StringBuilder();

            sb.Append("<html><head><title>PQSCADA Automated Message</title><body>");
            sb.Append("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            sb.Append("<tr><td>");
            sb.Append("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
            sb.Append("<tr><td style=\"FONT-SIZE: 14pt;COLOR: blue; FONT-FAMILY: Arial, Monospace; \">");
            sb.Append("PQSCADA Management Studio</td></tr></table>");
            sb.Append("</td></tr>");
            sb.Append("<tr><td>");
            sb.Append("</td></tr>");
            sb.Append("<tr><td>");
            sb.Append(LanguageManager.Translate("ServerEmail_Config_TestMsg"));
            sb.Append("</td></tr>");
            sb.Append("<tr><td>");
            sb.Append("</td></tr>");
            sb.Append("<tr><td>");
            sb.Append("PLEASE DO NOT REPLY TO THIS E-MAIL!");
            sb.Append("</td></tr></table>");
            sb.Append("</body></html>");
            mm.Body = sb.ToString();
            // The gateway text is passed as the SMTP host, and the typed user name and password
            // become the network credentials for this one send.
            SmtpClient sc = new SmtpClient(txtSMTPGateway.Text);
            sc.Credentials = new System.Net.NetworkCredential(txtUsername.Text, txtPassword.Text);

            try
            {
                sc.Send(mm);
            }
            catch
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerEmail_Config_FailedSendEmailMsg"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A failed send shows an error to the user and is also written to the log as
                // Critical.
                Globals.Log.Report(Logger.LogType.Critical, "Failed to send test e-mail message with the current e-mail settings.", "system");
            }
        }

        /// <summary>
        /// Keeps the e-mail test button enabled only while a target address is typed.
        /// </summary>
        private void txtTestEmailAddress_EditValueChanged(object sender, EventArgs e)
        {
            if(string.IsNullOrEmpty(txtTestEmailAddress.Text))
            {
                cmdTestEmail.Enabled = false;
            }
            else
            {
                cmdTestEmail.Enabled = true;
            }
        }

        /// <summary>
        /// Keeps the SMS test button enabled only while a target number is typed, matching the
        /// guard in cmdTestSMS_Click.
        /// </summary>
        private void txtTestSMS_EditValueChanged(object sender, EventArgs e)
        {
            if(string.IsNullOrEmpty(txtTestSMS.Text))
            {
                cmdTestSMS.Enabled = false;
            }
            else
            {
                cmdTestSMS.Enabled = true;
            }
        }

        private void cmdTestSMS_Click(object sender, EventArgs e)
        {
            // This check repeats the button-enable rule, in case the click arrives with the field
            // empty.
            if(string.IsNullOrEmpty(txtTestSMS.Text))
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerSMS_Config_MissingTargetPhoneNumber"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                // Setup the SMS module
                FENROBEX.SMS.MessagingModule mdm = new FENROBEX.SMS.MessagingModule();
                // Unlike the connection test, nothing here checks the combos for null. A missing
                // selection throws on ToString and ends in the catch below as a connection
                // failure.
                mdm.BaudRate = (FENROBEX.SMS.BaudRate)Enum.Parse(typeof(FENROBEX.SMS.BaudRate), cboBaudRate.EditValue.ToString());
                mdm.DataBits = (FENROBEX.SMS.DataBits)Enum.Parse(typeof(FENROBEX.SMS.DataBits), cboDataBits.EditValue.ToString());
                mdm.DisableCheckPIN = true;
                mdm.FlowControl = (FENROBEX.SMS.FlowControl)Enum.Parse(typeof(FENROBEX.SMS.FlowControl), cboFlowControl.EditValue.ToString());
                mdm.Parity = (FENROBEX.SMS.Parity)Enum.Parse(typeof(FENROBEX.SMS.Parity), cboParity.EditValue.ToString());
                mdm.Port = (string)cboPort.EditValue;
                mdm.StopBits = (FENROBEX.SMS.StopBits)Enum.Parse(typeof(FENROBEX.SMS.StopBits), cboStopBits.EditValue.ToString());

                // Connect to the module
                if(!mdm.Connect())
                {
                    // When Connect returns false, the method returns without calling Disconnect.
                    MessageBox.Show(this, LanguageManager.Translate("ServerSMS_Config_SMSConnectionFailed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Send some text message to the target number
                string msg = LanguageManager.Translate("ServerEmail_Config_TestMsg");
                // Send returns a status string. The check below treats null or empty as a failed
                // send, and any other value as success.
                string retStatus = mdm.Send(txtTestSMS.Text, msg, false);

                // Disconnect and release the serial port
                mdm.Disconnect();

                if(string.IsNullOrEmpty(retStatus))
                {
                    MessageBox.Show(this, LanguageManager.Translate("ServerSMS_Config_SMSSendingFailed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                MessageBox.Show(this, LanguageManager.Translate("ServerSMS_Config_SMSConnectionSuccess"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch
            {
                MessageBox.Show(this, LanguageManager.Translate("ServerSMS_Config_SMSConnectionFailed"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void SetFieldApplied(string name, Control control)
        {
            // The field update must run on the thread that owns the control. From another thread,
            // Invoke marshals it there and blocks until it completes. On the UI thread it runs
            // directly.
            if(this.InvokeRequired)
            {
                this.Invoke(new SetFieldApplied__delegate(SetFieldApplied__thread), new object[] { name, control });
            }
            else
            {
                SetFieldApplied__thread(name, control);
            }
        }

        private delegate void SetFieldApplied__delegate(string name, Control control);

        private void SetFieldApplied__thread(string name, Control control)
        {
            SetFielApplied(name, control);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Raises eSecurityOptionModified with the server and both flags. With no subscribers, the
        /// call does nothing.
        /// </summary>
        private void NotifySecurityOptionModified(SolsaVelServerRecord server, bool isOn, bool changeBinding)
        {
            if(v != null)
            {
                v(server, isOn, changeBinding);
            }
        }

        /// <summary>
        /// Raises eAdminPasswordChanged for the given server, and only if a handler is attached.
        /// </summary>
        private void NotifyAdminPasswordChanged(SolsaVelServerRecord server)
        {
            if(w != null)
            {
                w(server);
            }
        }

        /// <summary>
        /// Raises eCloseConfiguration for the given server, and only if a handler is attached.
        /// </summary>
        private void NotifyCloseConfiguration(SolsaVelServerRecord server)
        {
            if(z != null)
            {
                z(server);
            }
        }
        #endregion

        #region Enums, Structures, Delegates
        /// <summary>
        /// Signature of the security-option event. It carries the server, whether the option is on,
        /// and whether the binding changes.
        /// </summary>
        public delegate void NotifySecurityOptionModified__delegate(SolsaVelServerRecord server, bool isOn, bool changeBinding);
        public delegate void NotifyAdminPasswordChanged__delegate(SolsaVelServerRecord server);
        public delegate void NotifyCloseConfiguration__delegate(SolsaVelServerRecord server);
        #endregion
    }
}
