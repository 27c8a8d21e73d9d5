/*
 * Lets the user pick a firmware file, a configuration file or both for a device update job, and
 * loads the picked files into memory when the page is validated. InitializePage fills the check
 * boxes, text boxes and cached data from a JobDeviceAndConfigurationParameters object, and the
 * check-box and text-box handlers keep the cached file names and data in step with the controls.
 * ValidateData checks the selection, rejects FTP and UNC paths, then calls TryToParseFile for each
 * file; only a full pass leaves fresh data in the fields that the public properties return. The
 * _IsLoading flag keeps the downgrade warning from appearing while the page is being filled in
 * code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Text;
using System.Windows.Forms;
using FENROBEX.Server.Common.Jobs;

namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobDeviceFirmwareAndConfigurationUpdateWizard
{
    /// <summary>
    /// Class containing the Firmware and Configuration(s) file Selection page
    /// </summary>
    public partial class ucJobPageFirmwareAndConfigurationFilesSelection : FENROBEX.Client.Winform.UIElements.Main.Wizard.ucWizardPageBase
    {
        #region Declarations

        /// <summary>
        /// Raw bytes of the firmware file; set from the job parameters or by a successful read in
        /// TryToParseFile, and cleared to null when the firmware box is unticked or its path is
        /// emptied.
        /// </summary>
        private byte[] _FirmwareData;
        /// <summary>
        /// Whole text of the configuration file, read with StreamReader; null after the
        /// configuration box is unticked or its path is emptied.
        /// </summary>
        private string _ConfigurationData;

        /// <summary>
        /// Path last typed, browsed or loaded; after a successful read it holds the absolute path
        /// from FileInfo.FullName, and ValidateData checks this field, not the text box, for remote
        /// prefixes.
        /// </summary>
        private string _FirmwareFileName;
        private string _ConfigurationFileName;

        private bool _ErrorWithFirmware;
        private bool _ErrorWithConfiguration;
        /// <summary>
        /// True from construction until InitializePage or FinishLoading runs; while true, ticking
        /// the downgrade box shows no warning.
        /// </summary>
        private bool _IsLoading;

        private string FTP_PREFIX = "ftp://";

        #endregion

        #region Properties

        /// <summary>
        /// Get - Firmware data
        /// </summary>
        public byte[] FirmwareData
        {
            // Holds the bytes from the last successful load or from the job parameters, not
            // necessarily the file now named in the text box.
            get { return _FirmwareData; }
        }

        /// <summary>
        /// Get - Configuration data
        /// </summary>
        public string ConfigurationData
        {
            get { return _ConfigurationData; }
        } 

        /// <summary>
        /// Get - Firmware filename
        /// </summary>
        public string FirmwareFileName
        {
            get { return _FirmwareFileName; }
        } 

        /// <summary>
        /// Get - Configuration file name
        /// </summary>
        public string ConfigurationFileName
        {
            get { return _ConfigurationFileName; }
        }

        /// <summary>
        /// Read live from the check box, so it reflects the current tick state.
        /// </summary>
        public bool EnableDowngrade
        {
            get { return this.chkEnableDowngrade.Checked; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Class' default constructor
        /// </summary>
        public ucJobPageFirmwareAndConfigurationFilesSelection()
        {
            // Every input starts disabled; a row's text box and browse button become usable only
            // when its check box is ticked, through the CheckedChanged handlers or InitializePage.
            this.InitializeComponent();

            this.chkConfigurationSelection.Checked = false;
            this.txtConfigurationFile.Enabled = false;
            this.cmdBrowseConfiguration.Enabled = false;

            this.chkFirmwareSelection.Checked = false;
            this.chkEnableDowngrade.Enabled = false;
            this.txtFirmwareFile.Enabled = false;
            this.cmdBrowseFirmware.Enabled = false;

            this._ErrorWithConfiguration = false;
            this._ErrorWithFirmware = false;
            // Stays true until the page is filled, so that setting the downgrade box in code does
            // not raise the warning dialog.
            this._IsLoading = true;
        }

        #endregion

        #region Protected and Public Methods

        /// <summary>
        /// Replaces the designer captions with translated text; the two file check boxes get a
        /// trailing colon because their text boxes follow them on the same row.
        /// </summary>
        protected override void OnUILoadLanguage()
        {
            base.OnUILoadLanguage();
            this.lblDescription.Text = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_Description");
            this.chkConfigurationSelection.Text = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_CheckBox_ConfigurationFile") + ":";
            this.chkFirmwareSelection.Text = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_CheckBox_FirmwareFile") + ":";
            this.chkEnableDowngrade.Text = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_CheckBox_EnableDowngrade");
        }

        /// <summary>
        /// Initializes page
        /// </summary>
        /// <param name="parameters">List of parameters to pass into page</param>
        /// <returns>void</returns>
        public override void InitializePage(params object[] parameters)
        {
            base.InitializePage(parameters);

            // Only the first parameter is used; any other type leaves the page empty with all
            // inputs disabled.
            JobDeviceAndConfigurationParameters deviceAndConfigUpdateParameters = parameters[0] as JobDeviceAndConfigurationParameters;

            if (deviceAndConfigUpdateParameters == null)
            {
                // Loading must still be marked finished here, or later user ticks of the downgrade
                // box would never show the warning.
                this._IsLoading = false;
                return;
            }

            // Setting Checked raises chkFirmwareSelection_CheckedChanged when the value changes;
            // unticking there clears the firmware name, text and data.
            this.chkFirmwareSelection.Checked = deviceAndConfigUpdateParameters.IsFirmwareUpgradeNeeded;

            if (this.chkFirmwareSelection.Checked)
            {
                this.txtFirmwareFile.Enabled = true;
                this.cmdBrowseFirmware.Enabled = true;
                this.chkEnableDowngrade.Enabled = true;

                // Setting the text raises txtFirmwareFile_EditValueChanged, which copies it into
                // _FirmwareFileName; the next lines then set the name and the preloaded bytes from
                // the parameters.
                this.txtFirmwareFile.Text = deviceAndConfigUpdateParameters.FirmwareName;
                // _IsLoading is still true here, so restoring a saved downgrade choice shows no
                // warning.
                this.chkEnableDowngrade.Checked = deviceAndConfigUpdateParameters.IsDowngradeEnabled;
                this._FirmwareFileName = deviceAndConfigUpdateParameters.FirmwareName;
                this._FirmwareData = deviceAndConfigUpdateParameters.FirmwareData;
            }
            else
            {
                this.txtFirmwareFile.Enabled = false;
                this.cmdBrowseFirmware.Enabled = false;
                this.chkEnableDowngrade.Enabled = false;
            }

            // Same pattern as the firmware row: the handler runs first, then the name and text are
            // restored when the box is ticked.
            this.chkConfigurationSelection.Checked = deviceAndConfigUpdateParameters.IsConfigurationUpdateNeeded;

            if (this.chkConfigurationSelection.Checked)
            {
                this.txtConfigurationFile.Enabled = true;
                this.cmdBrowseConfiguration.Enabled = true;
                this.txtConfigurationFile.Text = deviceAndConfigUpdateParameters.ConfigurationName;
                this._ConfigurationFileName = deviceAndConfigUpdateParameters.ConfigurationName;
                this._ConfigurationData =  deviceAndConfigUpdateParameters.ConfigurationData;
            }
            else
            {
                this.txtConfigurationFile.Enabled = false;
                this.cmdBrowseConfiguration.Enabled = false;
            }

            // From here on, user actions on the downgrade box raise the warning.
            this._IsLoading = false;
        }

        /// <summary>
        /// Validates the currently selected data
        /// </summary>
        /// <returns>True if successful or False if not</returns>
        public override bool ValidateData()
        {
            // The checks run in order and the first failure sets the one message shown: empty
            // firmware path, empty configuration path, nothing ticked, then a remote firmware path
            // and lastly a remote configuration path.
            bool btnPressedResult = true;
            string strMessage = string.Empty;

            // Whitespace-only text counts as empty, so "   " fails the same way as a blank box.
            if (this.chkFirmwareSelection.Checked && string.IsNullOrEmpty(this.txtFirmwareFile.Text.Trim()))
            {
                btnPressedResult = false;
                strMessage = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_FirmwareErrorMsg");
            }
            else if (this.chkConfigurationSelection.Checked && string.IsNullOrEmpty(this.txtConfigurationFile.Text.Trim()))
            {
                btnPressedResult = false;
                strMessage = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_ConfigurationErrorMsg");
            }
            else if (!this.chkFirmwareSelection.Checked && !this.chkConfigurationSelection.Checked)
            {
                btnPressedResult = false;
                strMessage = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_MissingFilesErrorMsg");
            }
            else
            {
                if (!string.IsNullOrEmpty(this._FirmwareFileName)
                    && (this._FirmwareFileName.ToLowerInvariant().StartsWith(this.FTP_PREFIX) ||
                    this._FirmwareFileName.ToLowerInvariant().StartsWith("\\\\")))
                {
                    btnPressedResult = false;
                    strMessage = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_NotLocalFileErrorMsg");
                }
                else
                {
                    // Checked only when the firmware name passed, so a bad firmware path is the
                    // only one reported when both are remote.
                    if (!string.IsNullOrEmpty(this._ConfigurationFileName)
                        && (this._ConfigurationFileName.ToLowerInvariant().StartsWith(this.FTP_PREFIX) ||
                        this._ConfigurationFileName.ToLowerInvariant().StartsWith("\\\\")))
                    {
                        btnPressedResult = false;
                        strMessage = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_NotLocalFileErrorMsg");
                    }
                }
            }

            if (btnPressedResult)
            {
                // An unticked row has an empty name, because its CheckedChanged handler cleared
                // it, so TryToParseFile returns true without reading anything.
                if (!TryToParseFile(this._FirmwareFileName, FileType.Firmware))
                {
                    // TryToParseFile has already shown its own error, so it returns here and skips
                    // the message box below.
                    return false;
                }

                // Runs only after the firmware file loaded, so a firmware failure leaves the
                // configuration data as it was.
                if (!TryToParseFile(this._ConfigurationFileName, FileType.Configuration))
                {
                    return false;
                }
            }

            if (!btnPressedResult)
            {
                // Only the earlier selection checks reach this box; file-read errors were reported
                // inside TryToParseFile.
                MessageBox.Show(this, strMessage, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return btnPressedResult;
        }

        /// <summary>
        /// Finish loading page and enable events executing
        /// </summary>
        public void FinishLoading()
        {
            // Another way to end the loading state, so the downgrade warning is shown for later
            // user ticks.
            this._IsLoading = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the open file dialog to select the file that will be uploaded
        /// </summary>
        private string ShowOpenFileDialog(bool isFirmwareSelection, bool isConfigurationSelection)
        {
            // Cleared so that the dialog opens without the last chosen path already in its name
            // field.
            this.openFileDialog1.FileName = string.Empty;

            // If neither flag is set, the dialog keeps whatever title, extension and filter the
            // previous call left.
            if (isFirmwareSelection)
            {
                this.openFileDialog1.DefaultExt = "fw";
                this.openFileDialog1.Title = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_FirmwareOpenFileDialogTitle");
                // The first filter entry is preselected, so only .fw files are listed until the
                // user switches to all files.
                this.openFileDialog1.Filter = "Firmware (*.fw)|*.fw|All files (*.*)|*.*";
            }
            else if (isConfigurationSelection)
            {
                this.openFileDialog1.DefaultExt = "cnfg";
                this.openFileDialog1.Title = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_ConfigurationOpenFileDialogTitle");
                this.openFileDialog1.Filter = "Configuration (*.cnfg)|*.cnfg|All files (*.*)|*.*";
            }

            this.openFileDialog1.Multiselect = false;

            DialogResult resultDialog = this.openFileDialog1.ShowDialog(this);

            // Any result other than Cancel returns the chosen name, and callers treat an empty
            // string as no selection.
            if (resultDialog == DialogResult.Cancel)
            {
                return string.Empty;
            }

            return this.openFileDialog1.FileName;
        }

        /// <summary>
        /// Try to parse the selected file
        /// </summary>
        /// <returns>True if successful, False otherwise</returns>
        private bool TryToParseFile(string filename, FileType fileType)
        {
            // A missing name means the file type was not selected, which counts as success with
            // nothing loaded.
            if (filename == null || string.IsNullOrEmpty(filename.Trim()))
            {
                return true;
            }

            // The locals start from the cached fields, but they are only written back after a
            // successful read.
            byte[] data = null;
            string text = string.Empty;

            switch (fileType)
            {
                case FileType.Firmware:
                    data = this._FirmwareData;
                    break;
                
                case FileType.Configuration:
                    text = this._ConfigurationData;
                    break;
            }
             
            FileInfo fileInfo = null;

            // Creating the FileInfo checks the path before any read; each exception type maps to
            // its own translated message, and the firmware and configuration variants differ only
            // in wording.
            try
            {
                fileInfo = new FileInfo(filename);
            }
            catch (SecurityException)
            {
                switch (fileType)
                {
                    case FileType.Firmware:
                        MessageBox.Show(this, LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_FirmwareErrorMsg5"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;

                    case FileType.Configuration:
                        MessageBox.Show(this, LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_ConfigurationErrorMsg5"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }

                return false;
            }
            catch (UnauthorizedAccessException)
            {
                switch (fileType)
                {
                    case FileType.Firmware:
                        MessageBox.Show(this, LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_FirmwareErrorMsg2"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;

                    case FileType.Configuration:
                        MessageBox.Show(this, LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_ConfigurationErrorMsg2"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }

                return false;
            }
            catch (NotSupportedException)
            {
                // Raised for path formats the file system classes cannot handle, so it reuses the
                // not-local-file message for both file types.
                MessageBox.Show(this, LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_NotLocalFileErrorMsg"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch
            {
                switch (fileType)
                {
                    case FileType.Firmware:
                        MessageBox.Show(this, LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_FirmwareErrorMsg3"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;

                    case FileType.Configuration:
                        MessageBox.Show(this, LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_ConfigurationErrorMsg3"), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }

                return false;
            }

            try
            {
                switch (fileType)
                {
                    case FileType.Firmware:

                        using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
                        {
                            // The buffer is sized from the stream length, so a 2048-byte file
                            // gives a 2048-byte array.
                            data = new byte[fs.Length];
                            fs.Read(data, 0, data.Length);
                        }

                        // Name and data are stored together only after the read finished, so a
                        // failed read never leaves a new name beside old bytes.
                        this._FirmwareFileName = fileInfo.FullName;
                        this._FirmwareData = data;
                        break;

                    case FileType.Configuration:
                        // StreamReader picks the encoding from a byte-order mark and falls back to
                        // UTF-8 without one.
                        using (StreamReader sr = new StreamReader(filename))
                        {
                            text = sr.ReadToEnd();
                        }

                        // FullName turns a relative entry such as "cfg\a.cnfg" into an absolute
                        // path under the current directory.
                        this._ConfigurationFileName = fileInfo.FullName;
                        this._ConfigurationData = text;
                        break;
                }
            }
            catch (UnauthorizedAccessException)
            {
                string strError = string.Empty;

                switch (fileType)
                {
                    case FileType.Firmware:
                        // The translated text takes the file name as {0}; at this point the field
                        // still holds the name that was passed in.
                        strError = string.Format(LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_FirmwareErrorMsg2"), this._FirmwareFileName);
                        break;

                    case FileType.Configuration:
                        strError = string.Format(LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_ConfigurationErrorMsg2"), this._ConfigurationFileName);
                        break;
                }

                // A '$' in the translated text marks a line break: "Cannot read$Check rights"
                // becomes two lines, each ended by a newline.
                string[] messages = strError.Split('$');

                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < messages.Length; i++)
                {
                    builder.AppendLine(messages[i]);
                }

                MessageBox.Show(this, builder.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch
            {
                string strError = string.Empty;

                switch (fileType)
                {
                    case FileType.Firmware:
                        // Any other read failure, such as a missing file or I/O error, ends here
                        // with the generic read message for the type.
                        strError = string.Format(LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_FirmwareErrorMsg3"), this._FirmwareFileName);
                        break;

                    case FileType.Configuration:
                        strError = string.Format(LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_ConfigurationErrorMsg3"), this._ConfigurationFileName);
                        break;
                }

                MessageBox.Show(this, strError, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);

                // A firmware read failure drops the firmware data and keeps the typed path as the name.
                if (fileType == FileType.Firmware)
                {
                    this._FirmwareData = null;
                    this._FirmwareFileName = this.txtFirmwareFile.Text;
                }

                return false;
            }

            return true;
        }

        #endregion

        #region Events

        private void chkEnableDowngrade_CheckedChanged(object sender, EventArgs e)
        {
            // Unticking never warns; ticking warns only after loading has ended.
            if (this.chkEnableDowngrade.Checked && !this._IsLoading)
            {
                // The warning text uses '$' as a line separator, split into lines the same way as
                // the read errors.
                string[] messages = LanguageManager.Translate("WizardJobDeviceFirmwareAndConfigurationUpdateWizard_DowngradeWarningMsg").Split('$');

                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < messages.Length; i++)
                {
                    builder.AppendLine(messages[i]);
                }

                MessageBox.Show(this, builder.ToString(), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
 

        private void chkFirmwareSelection_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking only enables the row and the downgrade box; the firmware name and data stay
            // empty until a path is typed, browsed or loaded.
            if (this.chkFirmwareSelection.Checked)
            {
                this.txtFirmwareFile.Enabled = true;
                this.cmdBrowseFirmware.Enabled = true;
                this.chkEnableDowngrade.Enabled = true;
            }
            else
            { 
                this.txtFirmwareFile.Enabled = false;
                this.cmdBrowseFirmware.Enabled = false;

                // The downgrade box is disabled but keeps its tick, so EnableDowngrade can still
                // return true after firmware is unticked.
                this.chkEnableDowngrade.Enabled = false;

                this._ErrorWithFirmware = false;
                this._FirmwareFileName = string.Empty;
                // Clearing the text also raises txtFirmwareFile_EditValueChanged, which empties
                // the name and data again.
                this.txtFirmwareFile.Text = string.Empty;
                this._FirmwareData = null;
            }
        }

        private void chkConfigurationSelection_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the firmware row without a downgrade option.
            if (this.chkConfigurationSelection.Checked)
            {
                this.txtConfigurationFile.Enabled = true;
                this.cmdBrowseConfiguration.Enabled = true;
            }
            else
            {
                this.txtConfigurationFile.Enabled = false;
                this.cmdBrowseConfiguration.Enabled = false;

                this._ErrorWithConfiguration = false;
                // Clearing the text raises txtConfigurationFile_EditValueChanged, which also
                // empties the name and data.
                this.txtConfigurationFile.Text = string.Empty;
                this._ConfigurationFileName = string.Empty;
                this._ConfigurationData = null;
            }
        }

        private void cmdBrowse_Click(object sender, EventArgs e)
        {
            // A cancelled dialog returns an empty string, so the stored name and the text box
            // keep their earlier path.
            string selectedFirmware = this.ShowOpenFileDialog(true, false);

            if (string.IsNullOrEmpty(selectedFirmware))
            {
                return;
            }

            // Only the path changes; the file is read during ValidateData, and the old bytes stay
            // until then.
            this._FirmwareFileName = selectedFirmware;

            // Setting the text raises txtFirmwareFile_EditValueChanged, which stores the same path
            // in the name again.
            this.txtFirmwareFile.Text = this._FirmwareFileName;
        }

        private void cmdBrowseConfiguration_Click(object sender, EventArgs e)
        {
            // A cancelled dialog returns an empty string and the earlier configuration path stays.
            string selectedConfiguration = this.ShowOpenFileDialog(false, true);

            if (string.IsNullOrEmpty(selectedConfiguration))
            {
                return;
            }

            this._ConfigurationFileName = selectedConfiguration;

            this.txtConfigurationFile.Text = this._ConfigurationFileName;
        }

        private void txtFirmwareFile_EditValueChanged(object sender, EventArgs e)
        {
            // Clearing the box, or leaving only spaces, drops both name and loaded bytes, so
            // TryToParseFile later skips the firmware.
            if (string.IsNullOrEmpty(this.txtFirmwareFile.Text.Trim()))
            {
                this._FirmwareFileName = string.Empty;
                this._FirmwareData = null;
            }
            else
            {
                // A typed path replaces the name but keeps any earlier bytes until TryToParseFile
                // reloads them from the new path.
                this._FirmwareFileName = this.txtFirmwareFile.Text;
            }
        }

        private void txtConfigurationFile_EditValueChanged(object sender, EventArgs e)
        {
            // Same rule as the firmware box: blank or whitespace text clears the name and the
            // configuration text.
            if (string.IsNullOrEmpty(this.txtConfigurationFile.Text.Trim()))
            {
                this._ConfigurationFileName = string.Empty;
                this._ConfigurationData = null;
            }
            else
            {
                // The name is stored untrimmed; TryToParseFile trims only to decide whether it is
                // empty.
                this._ConfigurationFileName = this.txtConfigurationFile.Text;
            }
        }
 
        #endregion

        #region Embedded Types
 

        /// <summary>
        /// Selects which cache TryToParseFile fills: Firmware reads bytes, Configuration reads
        /// text.
        /// </summary>
        private enum FileType
        {
            Firmware,
            Configuration
        }

        #endregion  
    }
}
