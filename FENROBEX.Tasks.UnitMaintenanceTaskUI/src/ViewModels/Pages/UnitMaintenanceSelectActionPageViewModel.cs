/*
 * Wizard page where the user ticks any of four actions (configure, upgrade, certificate, CA
 * certificate) and picks a file for each ticked one. The checkbox and file properties read and
 * write straight through to the UnitMaintenanceWizardDataSource passed to the constructor. Browse
 * commands fetch a path from the dialog controller and then raise the change notification that the
 * path setters leave out. IsValid gates the page with the same exists-and-non-empty rules that the
 * IDataErrorInfo indexer turns into translated messages. SaveData then reads each ticked file's
 * bytes into the data source.
 */
using System.ComponentModel;
using System.IO;
using System;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Tasks.UnitMaintenanceTaskUI.Controllers;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Translator;
using System.Windows;

namespace FENROBEX.Tasks.UnitMaintenanceTaskUI.ViewModels.Pages
{
    public class UnitMaintenanceSelectActionPageViewModel : WizardPageBase, IDataErrorInfo
    {
        /// <summary>
        /// Static strings are translated once, when the type is first used; a later language change
        /// does not refresh them.
        /// </summary>
        private static string PAGE_NAME = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_AddTaskWizard_SelectAction", "Select action");
        private UnitMaintenanceWizardDataSource _exportWizardDataSource;
        private IDialogController _dialogController;
        private string _validationErrorMessage;
        private string _sourceFilePath;
        private const string MANDATORY_FIELD = "Mandatory field";
        private static string VALIDATION_UPDATE_WRONG_PATH = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_UpdateWrongPath", "Update file isn't found. Check the path!");
        private static string VALIDATION_UPGRADE_WRONG_PATH = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_UpgradeWrongPath", "Upgrade file isn't found. Check the path!");
        private static string VALIDATION_CERTIFICATE_WRONG_PATH = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_CertificateWrongPath", "Certificate file isn't found. Check the path!");
        private static string VALIDATION_CA_WRONG_PATH = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_CAWrongPath", "Certificate authority (CA) file isn't found. Check the path!");
        private static string VALIDATION_UPDATE_EMPTY_FILE = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_UpdateEmptyFile", "Configure unit file is Empty.");
        private static string VALIDATION_UPGRADE_EMPTY_FILE = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_UpgradeEmptyFile", "Upgrade unit file is Empty.");
        private static string VALIDATION_CERTIFICATE_EMPTY_FILE = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_CertificateEmptyFile", "Certificate file is Empty.");
        private static string VALIDATION_CA_EMPTY_FILE = TranslationManager.Instance.TranslateOrSetDefault("UnitMaintenanceTask_SelectAction_CAEmptyFile", "CA Certificate file is Empty.");
        /// <summary>
        /// Only these names are validated by the indexer; they must match the bound property names
        /// exactly, since the lookup compares strings.
        /// </summary>
        private static readonly string[] PropertiesToValidate = new string[] { "IsConfigureUnit", "IsUpgradeUnit", "IsCertificateFile", "IsCAFile", "UpdateSourceFilePath", "UpgradeSourceFilePath" , "CertificateSourceFilePath", "CASourceFilePath" };

        /// <summary>
        /// Set as a side effect of each indexer query, so it holds the result for whichever
        /// property the binding engine asked about last, including null when that property is
        /// valid.
        /// </summary>
        public string ValidationErrorMessage
        {
            get { return _validationErrorMessage; }
            set
            {
                _validationErrorMessage = value;
                RaisePropertyChanged("ValidationErrorMessage");
            }
        }

        /// <summary>
        /// Path setters raise no change notification; callers that change a path must raise it
        /// themselves, as the browse handlers do.
        /// </summary>
        public string UpgradeSourceFilePath
        {
            get { return _exportWizardDataSource.UpgradeSourceFilePath; }
            set { _exportWizardDataSource.UpgradeSourceFilePath = value;}
        }

        public string UpdateSourceFilePath
        {
            get { return _exportWizardDataSource.ConfigurationSourceFilePath; }
            set { _exportWizardDataSource.ConfigurationSourceFilePath = value;}
        }

        /// <summary>
        /// Raising the checkbox's own name makes validating bindings re-query it, which also
        /// re-runs the file checks for all ticked actions.
        /// </summary>
        public bool IsConfigureUnit
        {
            get { return _exportWizardDataSource.IsConfigurationUnit; }
            set
            {
                _exportWizardDataSource.IsConfigurationUnit = value;
                RaisePropertyChanged("IsConfigureUnit");
            }
        }

        public bool IsUpgradeUnit
        {
            get { return _exportWizardDataSource.IsUpgradeUnit; }
            set
            {
                _exportWizardDataSource.IsUpgradeUnit = value;
                RaisePropertyChanged("IsUpgradeUnit");
            }
        }
         public bool IsCertificateFile
        {
            get { return _exportWizardDataSource.IsCertificateFile; }
            set
            {
                _exportWizardDataSource.IsCertificateFile = value;
                RaisePropertyChanged("IsCertificateFile");
            }
        }

         public bool IsCAFile
        {
            get { return _exportWizardDataSource.IsCAFile; }
            set
            {
                _exportWizardDataSource.IsCAFile = value;
                RaisePropertyChanged("IsCAFile");
            }
        }

        public string CertificateSourceFilePath
        {
            get { return _exportWizardDataSource.CertificateSourceFilePath; }
            set { _exportWizardDataSource.CertificateSourceFilePath = value;}
        }
        public bool IsCertificatePassword
        {
            get { return _exportWizardDataSource.IsCertificatePassword; }
            set
            {
                _exportWizardDataSource.IsCertificatePassword = value;
                RaisePropertyChanged("IsCertificateFile");
            }
        }

         public string CertificatePassword
        {
            get { return _exportWizardDataSource.CertificatePassword; }
            set { _exportWizardDataSource.CertificatePassword = value;}
        }

        public string CASourceFilePath
        {
            get { return _exportWizardDataSource.CASourceFilePath; }
            set { _exportWizardDataSource.CASourceFilePath = value;}
        }

        /// <summary>
        /// Kept only on this page and not forwarded to the data source, unlike the other path
        /// properties.
        /// </summary>
        public string SourceFilePath
        {
            get { return _sourceFilePath; }
            set
            {
                _sourceFilePath = value;
                RaisePropertyChanged("SourceFilePath");
            }
        }

        /// <summary>
        /// Enum.TryParse accepts a member name or a numeric string; a null or unparsable unit type
        /// gives false, and only that one member gives true.
        /// </summary>
        public bool ShowCertificateCA
        {
            get 
            {
                ComponentUnitTypeEnum type;
                if(Enum.TryParse(_exportWizardDataSource.UnitType, out type))
                {
                    if (type == ComponentUnitTypeEnum.ComponentUnitTypeANValem12)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
        }

        public Window ParentWindow { get; set; }

        public DelegateCommand UpdateBrowseSourceFileCommand { get; set; }

        public DelegateCommand UpgradeBrowseSourceFileCommand { get; set; }

        public DelegateCommand CertificateBrowseSourceFileCommand { get; set; }

        public DelegateCommand CABrowseSourceFileCommand { get; set; }

        public UnitMaintenanceSelectActionPageViewModel(UnitMaintenanceWizardDataSource exportWizardDataSource, IDialogController dialogcController)
            : base(PAGE_NAME)
        {
            _exportWizardDataSource = exportWizardDataSource;
            _dialogController = dialogcController;
            // Each browse command runs its handler unconditionally, with no can-execute check.
            UpdateBrowseSourceFileCommand = new DelegateCommand(UpdateBrowseSourceFileCommandHandler);
            UpgradeBrowseSourceFileCommand = new DelegateCommand(UpgradeBrowseSourceFileCommandHandler);
            CertificateBrowseSourceFileCommand = new DelegateCommand(CertificateBrowseSourceFileCommandHandler);
            CABrowseSourceFileCommand = new DelegateCommand(CABrowseSourceFileCommandHandler);
        }

         /// <summary>
         /// An empty string from a cancelled dialog overwrites any earlier path, and that path then
         /// fails validation as a missing file.
         /// </summary>
         private void UpdateBrowseSourceFileCommandHandler()
        {
            UpdateSourceFilePath = _dialogController.BrowseSourceFileCommand();
            // Needed because the path setter raises nothing; it also makes validating bindings
            // re-query the indexer for the new path.
            RaisePropertyChanged("UpdateSourceFilePath");
        }

        private void UpgradeBrowseSourceFileCommandHandler()
        {
            UpgradeSourceFilePath = _dialogController.BrowseSourceFileCommand();
            RaisePropertyChanged("UpgradeSourceFilePath");
        }

        private void CertificateBrowseSourceFileCommandHandler()
        {
            CertificateSourceFilePath = _dialogController.BrowseSourceFileCommand();
            RaisePropertyChanged("CertificateSourceFilePath");
        }

        private void CABrowseSourceFileCommandHandler()
        {
            CASourceFilePath = _dialogController.BrowseSourceFileCommand();
            RaisePropertyChanged("CASourceFilePath");
        }

        /// <summary>
        /// Only ticked actions with a non-empty path are read; unticked ones leave whatever bytes
        /// the data source already held. An I/O exception from ReadAllBytes propagates to the
        /// caller, and fields read before it stay updated.
        /// </summary>
        public override void SaveData()
        {
            // A null data source skips saving entirely instead of throwing.
            if (_exportWizardDataSource != null)
            {
                if (IsConfigureUnit && !string.IsNullOrEmpty(UpdateSourceFilePath))
                {
                    _exportWizardDataSource.ConfigurationData = File.ReadAllBytes(UpdateSourceFilePath);
                }

                if (IsUpgradeUnit && !string.IsNullOrEmpty(UpgradeSourceFilePath))
                {
                    _exportWizardDataSource.UpgradeData = File.ReadAllBytes(UpgradeSourceFilePath);
                }

                if (IsCertificateFile && !string.IsNullOrEmpty(CertificateSourceFilePath))
                {
                    _exportWizardDataSource.CertificateData = File.ReadAllBytes(CertificateSourceFilePath);
                }
                if (IsCAFile && !string.IsNullOrEmpty(CASourceFilePath))
                {
                    _exportWizardDataSource.CAData = File.ReadAllBytes(CASourceFilePath);
                }
            }
        }

        /// <summary>
        /// Runs the same checks as ValidatePathesAndFiles but returns a bool: at least one action
        /// must be ticked, and each ticked action's file must exist and be non-empty. Checks run in
        /// the order configure, upgrade, certificate, CA and stop at the first failure.
        /// </summary>
        public override bool IsValid()
        {
            // With nothing ticked, no notification is raised, so this check alone produces no
            // message.
            if (!IsConfigureUnit && !IsUpgradeUnit && !IsCertificateFile && !IsCAFile)
            {
                return false;
            }
            
            if (IsConfigureUnit)
            {
                // File.Exists is false for null or empty paths, so a file that was never chosen
                // fails here. Raising PropertyChanged for the failing path makes validating
                // bindings fetch and show its message.
                if (!File.Exists(UpdateSourceFilePath) || (File.Exists(UpdateSourceFilePath) && (new FileInfo(UpdateSourceFilePath).Length == 0)))
                {
                    RaisePropertyChanged("UpdateSourceFilePath");
                    return false;
                }
            }

            if (IsUpgradeUnit)
            {
                if (!File.Exists(UpgradeSourceFilePath) || (File.Exists(UpgradeSourceFilePath) && (new FileInfo(UpgradeSourceFilePath).Length == 0)))
                {
                    RaisePropertyChanged("UpgradeSourceFilePath");
                    return false;
                }
            }

            if (IsCertificateFile)
            {
                if (!File.Exists(CertificateSourceFilePath) || (File.Exists(CertificateSourceFilePath) && (new FileInfo(CertificateSourceFilePath).Length == 0)))
                {
                    RaisePropertyChanged("CertificateSourceFilePath");
                    return false;
                }
            }

            if (IsCAFile)
            {
                if (!File.Exists(CASourceFilePath) || (File.Exists(CASourceFilePath) && (new FileInfo(CASourceFilePath).Length == 0)))
                {
                    RaisePropertyChanged("CASourceFilePath");
                    return false;
                }
            }

            return true;
        }

     
        /// <summary>
        /// There is no object-level error; all messages come per property through the indexer.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Example: with configure ticked and its path missing, a query for CASourceFilePath still
        /// returns the update wrong-path message, because all path properties share one validation
        /// routine.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                var error = GetValidationError(propertyName);
                // Assigning here raises ValidationErrorMessage change notifications during the
                // binding engine's query.
                ValidationErrorMessage = error;
                return error;
            }
        }

        private string GetValidationError(string propertyName)
        {
            // Properties outside the list, such as SourceFilePath or CertificatePassword, are
            // never flagged.
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
            {
                return null;
            }
            string error = null;

            switch (propertyName)
            {
                case "IsConfigureUnit":
                case "IsUpgradeUnit":
                case "IsCertificateFile":
                case "IsCAFile":
                    // Checkbox queries first require at least one tick and then fall through to
                    // the same path checks, so a checkbox can show a file error.
                    error = ValidateAnyCheckBoxSelected();
                    break;

                case "UpdateSourceFilePath":
                case "UpgradeSourceFilePath":
                case "CertificateSourceFilePath":
                case "CASourceFilePath":
                    error = ValidatePathesAndFiles();
                    break;

                default:
                    break;
            }
            return error;
        }

        /// <summary>
        /// Returns the first problem in a fixed order, with the missing-file check before the
        /// empty-file check for each action. Example: configure ticked with an empty file and CA
        /// ticked with a missing path gives only the empty configure-file message; the CA message
        /// appears once the first problem is fixed.
        /// </summary>
        private string ValidatePathesAndFiles()
        {
            if (IsConfigureUnit && !File.Exists(UpdateSourceFilePath))
            {
                return VALIDATION_UPDATE_WRONG_PATH;
            } 

            // Reached only when the file exists, because the previous check has already returned
            // otherwise; FileInfo.Length is 0 for a zero-byte file.
            if (IsConfigureUnit && File.Exists(UpdateSourceFilePath) && (new FileInfo(UpdateSourceFilePath).Length == 0))
            {
                return VALIDATION_UPDATE_EMPTY_FILE;
            }

            if (IsUpgradeUnit && !File.Exists(UpgradeSourceFilePath))
            {
                return VALIDATION_UPGRADE_WRONG_PATH;
            }

            if (IsUpgradeUnit && File.Exists(UpgradeSourceFilePath) && (new FileInfo(UpgradeSourceFilePath).Length == 0))
            {
                return VALIDATION_UPGRADE_EMPTY_FILE;
            }

            if (IsCertificateFile && !File.Exists(CertificateSourceFilePath))
            {
                return VALIDATION_CERTIFICATE_WRONG_PATH;
            }

            if (IsCertificateFile && File.Exists(CertificateSourceFilePath) && (new FileInfo(CertificateSourceFilePath).Length == 0))
            {
                return VALIDATION_CERTIFICATE_EMPTY_FILE;
            }

            if (IsCAFile && !File.Exists(CASourceFilePath))
            {
                return VALIDATION_CA_WRONG_PATH;
            }

            if (IsCAFile && File.Exists(CASourceFilePath) && (new FileInfo(CASourceFilePath).Length == 0))
            {
                return VALIDATION_CA_EMPTY_FILE;
            }

            return null;
        }

        /// <summary>
        /// Shared by the four checkbox properties; when at least one is ticked, it defers to the
        /// path checks.
        /// </summary>
        private string ValidateAnyCheckBoxSelected()
        {
            if (!IsConfigureUnit && !IsUpgradeUnit && !IsCertificateFile && !IsCAFile)
            {
                return MANDATORY_FIELD;
            }

            return ValidatePathesAndFiles();
        }
    }
}
