/*
 * Wizard page that saves a deactivation license request, received as a string in the constructor,
 * to a file the user picks in a save dialog. The page title and dialog texts come from the
 * translation manager with English fallbacks. The page's command opens the dialog, writes the
 * stored text, and reports any write failure in a message window.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class DeactivateFilePage : WizardPageBase
    {
        public DelegateCommand SaveDeactivateLicenseRequestFileCommand { get; set; }

        /// <summary>
        /// Request text written unchanged to the chosen file; it is set once in the constructor and
        /// never changed here.
        /// </summary>
        string _deactivateLicense;
        public DeactivateFilePage(string deactivateLicense) : base(TranslationManager.Instance.TranslateOrSetDefault("Sistem_SaveDeactivateFilePage", "Save Deactivate License Request File"))
        {
            _deactivateLicense = deactivateLicense;
            SaveDeactivateLicenseRequestFileCommand = new DelegateCommand(SaveLicenseRequestFileCommandHandler);
        }

        private void SaveLicenseRequestFileCommandHandler()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = "licenseReq";
            dialog.Title = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_SaveAs", "Save as");
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dialog.RestoreDirectory = true;
            dialog.DefaultExt = ".lcn";
            dialog.Filter = "FENROBEX License Files (.lcn)|*.lcn";

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so both cancel (false) and null skip the write.
            if (result == true)
            {
                try
                {

                    // WriteAllText replaces any existing file of that name and writes the whole
                    // request in one call.
                    File.WriteAllText(dialog.FileName, _deactivateLicense);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                    var exceptionDialog = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_Error", "Error"),
                     TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_FailedToExportFile", "Failed to export file."),
                        MessageWindowButtonType.OK);

                    exceptionDialog.ShowDialog();
                }

            }
        }
    }
}
