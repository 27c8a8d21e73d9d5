/*
 * Wizard page that exports the _serverInfoWitLicenseCode string, given at construction, as a
 * license request file, either saved where the user picks in a save dialog or written to the temp
 * folder and attached to a mail popup. Both commands are wired in the constructor, and each writes
 * that same string unchanged as the whole file content. Errors while writing the file, and in the
 * mail path also while opening the popup, are logged at low priority and then shown in a modal
 * message window instead of being rethrown.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Win32;
using System;
using System.IO;

using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard
{
    public class CreateLicenseRequestPageViewModel : WizardPageBase
    {
        private string _serverInfoWitLicenseCode;
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// Fixed name of the temp file used by the mail path; it also becomes the mail subject.
        /// </summary>
        private readonly string LICENSE_REQUEST_FILE_NAME = "licenseReq.lcn";

        public CreateLicenseRequestPageViewModel(string serverInfoWitLicenseCode, ILoggerFacade logger)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_CreateLicenseRequestFile", "Create License Request File"))
        {
            _serverInfoWitLicenseCode = serverInfoWitLicenseCode;
            _logger = logger;
            SaveLicenseRequestFileCommand = new DelegateCommand(SaveLicenseRequestFileCommandHandler);
            SendByEmailLicenseRequestFileCommand = new DelegateCommand(SendByEmailLicenseRequestFileCommandHandler);
        }

        public DelegateCommand SaveLicenseRequestFileCommand { get; set; }

        public DelegateCommand SendByEmailLicenseRequestFileCommand { get; set; }

        private void SaveLicenseRequestFileCommandHandler()
        {
            var saveFileDialog = new SaveFileDialog();

            saveFileDialog.FileName = "licenseReq";
            saveFileDialog.Title = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_SaveAs", "Save as");
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.DefaultExt = ".lcn";
            saveFileDialog.Filter = "FENROBEX License Files (.lcn)|*.lcn";

            // ShowDialog returns a nullable bool, so only an explicit OK writes the file;
            // cancelling or closing the dialog does nothing.
            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Creates or overwrites the file at the chosen path; the dialog's default
                    // extension gives a name without one the .lcn suffix.
                    File.WriteAllText(saveFileDialog.FileName, this._serverInfoWitLicenseCode);
                }
                catch (Exception ex)
                {
                    _logger.Log("Failed to create license request file: " + ex.Message, Category.Exception, Priority.Low);
                    MessageWindow messageWindow = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_Error", "Error"),
                                                                    TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_FailedToExportFile", "Failed to export file."),
                                                                    MessageWindowButtonType.OK);
                    messageWindow.ShowDialog();
                }
            }
        }

        private void SendByEmailLicenseRequestFileCommandHandler()
        {
            string originalDirectory = Environment.CurrentDirectory;

            try
            {
                string tempDirectory = System.IO.Path.GetTempPath();
                // GetTempPath ends with a directory separator, so plain concatenation forms a
                // valid path; every send reuses and overwrites this one temp file.
                string fullFilePathName = tempDirectory + LICENSE_REQUEST_FILE_NAME;

                File.WriteAllText(fullFilePathName, this._serverInfoWitLicenseCode);

                // The full temp path is passed both as the mail body and as the attachment.
                SendMailPopup(LICENSE_REQUEST_FILE_NAME, fullFilePathName, fullFilePathName);
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to open default email client. " + ex.Message, Category.Exception, Priority.Low);

                MessageWindow messageWindow = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_Error", "Error"),
                                                                TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_FailedOpenDefaultEmail", "Failed to open default email client."),
                                                                MessageWindowButtonType.OK);
                messageWindow.ShowDialog();
            }
            finally
            {
                // Restores the working directory captured at entry whether the send succeeded or
                // failed, so no change made while the mail popup ran outlives this handler.
                Environment.CurrentDirectory = originalDirectory;
            }

        }

        /// <summary>
        /// Any exception from the mail helper propagates to the caller's catch block.
        /// </summary>
        private void SendMailPopup(string subject, string body, string attachmentPath)
        {
            SendFileTo.MAPI objMail = new SendFileTo.MAPI();
            objMail.AddAttachment(attachmentPath);
            objMail.SendMailPopup(subject, body);
        }
    }
}
