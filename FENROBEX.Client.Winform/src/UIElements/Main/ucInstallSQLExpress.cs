using System;
using System.Text;
using System.Windows.Forms;

using FENROBEX.Server.Common;
using FENROBEX.DBFramework;
using FENROBEX.Server.Common.Security;
using FENROBEX.Logger;
using System.Security.Principal;

namespace FENROBEX.Client.Winform.UIElements.Main
{
    /// <summary>
    /// This user control is used to wrap the installation of SQL Express in a user friendly clean way.
    /// 
    /// To initiate the SQL Express installation, call InstallSQLExpress.
    /// 
    /// Prior to calling InstallSQLExpress, the integrator can subscribe to the following events:
    /// - eNotifyInstallationFinished: This event is invoked when the SQL Express installation completes.
    /// - eNotifyPathChanged: This event is invoked when the user changes the installation path.
    /// </summary>
    public partial class ucInstallSQLExpress : ucBase
    {
        #region Variables

        /// <summary>
        /// Source file for installing SQL Express.
        /// </summary>
        private string _InstallFile;

        #endregion

        /// <summary>
        /// Creates a new instance of this user control.
        /// </summary>
        public ucInstallSQLExpress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads Language Pack information.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            lblInstructions.Text = LanguagePack.Instance.Translate("SQLExpress_Instructions");
        }

        #region public void InstallSQLExpress()

        /// <summary>
        /// Initiates SQL Express Installation.
        /// 
        /// This method will first check that the current user is running the application as an Administrator
        /// and that the SQL Server prerequisites are properly installed. If successful, it will proceed to the 
        /// installation.
        /// 
        /// If any checks fail, an appropriate error message will be displayed.
        /// </summary>
        public void InstallSQLExpress()
        {
            // With no path, the method does nothing: the label and controls stay as they are and
            // no check runs.
            if (string.IsNullOrEmpty(txtPath.Text)) { return; }

            // The path box and the browse button are hidden so the path cannot change while the
            // checks and installation run.
            lblInstructions.Text = LanguagePack.Instance.Translate("SQLExpress_WaitMsg") + "...";
            txtPath.Visible = false;
            cmdSelectInstallation.Visible = false;
            
            #region Check Additional Requirements

            bool installed = false;
            try
            {
                // The wait cursor is set inside the try so the finally block restores the default
                // cursor on every exit path, including the early returns.
                Cursor.Current = Cursors.WaitCursor;
                WindowsIdentity account = SecurityUtils.GetCurrentUserAccount();

                #region User Run Permission Check
                // This code is used to check to see if the user that is installing
                // has the correct permissions. This has to be an administrator or at least be 
                // belonging to the administrators group.

                WindowsPrincipal principal = new WindowsPrincipal(account);

                // Membership in the built-in Administrators group is required. Without it, the
                // method stops before the prerequisites dialog opens or anything is installed.
                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    // The translated message uses '$' as a line separator, and each piece is
                    // appended as its own line.
                    string[] message = LanguagePack.Instance.Translate("SQLExpress_UserErrorMsg").Split('$');
                    StringBuilder msg_text = new StringBuilder();
                    for (int i = 0; i < message.Length; i++)
                    {
                        msg_text.AppendLine(message[i].ToString());
                    }
                    ShowMessage(msg_text.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                #endregion
                #region SQL 2008 Prerequisites
                frmCheckInstallPrerequisites frmCheck = new frmCheckInstallPrerequisites();
                frmCheck.ShowDialog(this);

                // The installer runs only after the prerequisites dialog has closed, because
                // ShowDialog blocks. It runs when the dialog reports no prerequisites, or
                // prerequisites without errors.
                if (frmCheck.HasPrerequisites)
                {
                    if (frmCheck.PrerequisitesHaveErrors)
                    {
                        // Display warning to the user, the installation should not proceed.
                        Globals.Log.Report(LogType.Error, "Some of the SQL Server 2008 Prerequisites are missing. Aborting installation.", "system");
                        ShowMessage(LanguagePack.Instance.Translate("SQLExpress_ErrorComponentsMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else
                    {
                        // Prerequisites are OK. Proceed to install SQL Express.
                        SQLServerInstaller.InstallSQLInstance(account, txtPath.Text, "FENROBEX", "SA_PASSWORD_PLACEHOLDER");
                        installed = true;
                        // The finished event is raised only after InstallSQLInstance returns
                        // without throwing. Any exception skips it.
                        NotifyInstallationFinished();
                    }
                }
                else
                {
                    // No Prerequisites are required. Proceed to install SQL Express.
                    SQLServerInstaller.InstallSQLInstance(account, txtPath.Text, "FENROBEX", "SA_PASSWORD_PLACEHOLDER");
                    installed = true;
                    NotifyInstallationFinished();
                }
                #endregion
            }
            catch (ArgumentNullException)
            {
                Globals.Log.Report(LogType.Error, "SQL Express 2008 Installation file was not found.", "system");
                ShowMessage(LanguagePack.Instance.Translate("SQLExpress_ErrorFileMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (ArgumentException)
            {
                Globals.Log.Report(LogType.Exception, "Error installing SQL Express 2008.", "system");

                // Each '$' in the translated text marks a line break. Every piece goes on its own
                // line, so a text with no '$' shows as one line.
                string[] message = LanguagePack.Instance.Translate("SQLExpress_ErrorMsg").Split('$');
                StringBuilder msg = new StringBuilder();
                for (int i = 0; i < message.Length; i++)
                {
                    msg.AppendLine(message[i].ToString());
                }

                ShowMessage(msg.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SQLServerInstaller.InstallSQLInstanceException ex)
            {
                Globals.Log.Report(LogType.Exception, ex.Message, "system");

                string[] message = LanguagePack.Instance.Translate("SQLExpress_ErrorMsg").Split('$');
                StringBuilder msg = new StringBuilder();
                for (int i = 0; i < message.Length; i++)
                {
                    msg.AppendLine(message[i].ToString());
                }

                ShowMessage(msg.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (SQLServerInstaller.InstallSQLInstanceRestartRequired ex)
            {
                Globals.Log.Report(LogType.Exception, ex.Message, "system");
                ShowMessage(LanguagePack.Instance.Translate("SQLExpress_RestartNeededMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                Globals.Log.Report(LogType.Exception, ex.Message, "system");

                string[] message = LanguagePack.Instance.Translate("SQLExpress_ErrorMsg").Split('$');
                StringBuilder msg = new StringBuilder();
                for (int i = 0; i < message.Length; i++)
                {
                    msg.AppendLine(message[i].ToString());
                }

                ShowMessage(msg.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                if (!installed)
                {
                    lblInstructions.Text = LanguagePack.Instance.Translate("SQLExpress_Instructions");
                    txtPath.Visible = true;
                    cmdSelectInstallation.Visible = true;
                }
            }

            #endregion
        }
        #endregion

        #region Events

        private void cmdSelectInstallation_Click(object sender, EventArgs e)
        {
            // The file name is cleared so the dialog does not open with the designer's placeholder
            // name filled in.
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "EXE (*.exe)|*.exe|MSI (*.msi)|*.msi|All files (*.*)|*.*";
            openFileDialog1.Multiselect = false;

            DialogResult dlgResult = openFileDialog1.ShowDialog();

            if (dlgResult == DialogResult.OK)
            {
                // Setting txtPath.Text fires EditValueChanged, which already raises the
                // path-changed event. The explicit notification below raises it a second time for
                // the same change.
                txtPath.Text = openFileDialog1.FileName;
                _InstallFile = txtPath.Text;

                if (!string.IsNullOrEmpty(_InstallFile))
                {
                    // Notify any host that subscribed to this event that the source path has changed in this UserControl.
                    NotifyPathChanged();
                }
            }
        }

        /// <summary>
        /// This fires on every edit, including typing and programmatic changes, so subscribers can
        /// see intermediate values.
        /// </summary>
        private void txtPath_EditValueChanged(object sender, EventArgs e)
        {
            NotifyPathChanged();
        }

        #endregion

        #region Public Events

        public delegate void NotifyInstallationFinished__delegate();

        /// <summary>
        /// This event is invoked when the SQL Express installation completes.
        /// </summary>
        public event NotifyInstallationFinished__delegate eNotifyInstallationFinished;

        /// <summary>
        /// The null check keeps the call from failing when no host has subscribed.
        /// </summary>
        private void NotifyInstallationFinished()
        {
            if (eNotifyInstallationFinished != null)
            {
                eNotifyInstallationFinished();
            }
        }

        public delegate void NotifyPathChanged__delegate();

        /// <summary>
        /// This event is invoked when the user changes the installation path.
        /// </summary>
        public event NotifyPathChanged__delegate eNotifyPathChanged;

        /// <summary>
        /// With no subscriber, nothing happens.
        /// </summary>
        private void NotifyPathChanged()
        {
            if (eNotifyPathChanged != null)
            {
                eNotifyPathChanged();
            }
        }

        #endregion
    }
}
