/*
 * Drives the first page of the CSV export task wizard. It loads the task name, CSV separator,
 * export time type and output destination from the shared ExportDataWizardDataSource, exposes them
 * for binding with per-field errors, and writes them back in SaveData. The output goes to the
 * default path, a manual server path or a manual FTP path with credentials. The manual flag and a
 * single server-or-FTP selection together decide which fields are enabled and checked. A test
 * command sends the current path settings through the XML request function and reports the outcome
 * through ValidationResult and ValidationResultMessage, and any change to a destination field
 * resets that outcome to NotAnalyzed.
 */
using FENROBEX.AddOn;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using FENROBEX.CommonUI.ExportWizard.ViewModels;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.Data.Tasks.Enums;

namespace FENROBEX.Tasks.ExportCSVTaskUI.ViewModels
{


    /// <summary>
    /// Per-field messages come from the IDataErrorInfo indexer, while IsValid gives the page-level
    /// answer. Both use the forbidden-character lists built in the constructor.
    /// </summary>
    public class TaskInitialDataCSVConfigurationViewModel : SelectPageViewModel<TaskExportDataType>, IDataErrorInfo
    {

        #region Members
        /// <summary>
        /// Shared wizard state. InitData and the constructor read it, SaveData writes it back, and
        /// CleanUp resets its export data type.
        /// </summary>
        ExportDataWizardDataSource _wizardDataSource = null;
        bool _IsInEditMode = false;
        /// <summary>
        /// Characters forbidden in task names.
        /// </summary>
        List<string> _specialCharNotAllowed = null;
        List<string> _specialCharNotAllowedServerPath = null;
        List<string> _specialCharNotAllowedFTPPath = null;
        /// <summary>
        /// When true, IsValid rejects the page whatever the input.
        /// </summary>
        bool _isThereEditTaskError = false;
        protected Func<byte[], byte[]> _binaryRequest = null;
        protected Func<string, string> _xmlRequest = null;
        #endregion


        #region Constructor
        public TaskInitialDataCSVConfigurationViewModel(ExportDataWizardDataSource wizardDataSource, bool isEditMode, bool isThereEditTaskError,
            Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_TaskInitialConfiguration", "Task Initial Configuration"))
        {
            _wizardDataSource = wizardDataSource;
            // Re-raises DoNeedCSVCharConfiguration whenever the export data type selection
            // changes, so the separator controls follow the selection.
            SelectionChanged += DisplayCSVCharDisplayAccordingToDataTypeSelected;
            _isThereEditTaskError = isThereEditTaskError;
            _IsInEditMode = isEditMode;           
            _specialCharNotAllowed = new List<string>()
            {
                "\\",
                "/",
                ":",
                "*",
                "?",
                "\"",
                "<",
                ">",
                "|"
            };
            // Server paths forbid the forward slash but allow backslash and colon, so C:\Data
            // passes and D:/out fails. The FTP list below does the reverse for slashes and also
            // allows colons.
            _specialCharNotAllowedServerPath = new List<string>()
            {
                "/",
                "*",
                "\"",
                "<",
                ">",
                "|"
            };
            _specialCharNotAllowedFTPPath = new List<string>()
            {
                "\\",
                "*",
                "\"",
                "<",
                ">",
                "|"
            };

            // InitData runs before the command and request functions are assigned. The FTP
            // protocol is then set to passive for a new task; edit mode keeps the loaded mode.
            InitData(isEditMode);
            
            // The predicate re-reads CanTestPath, so whether the test button can run follows the
            // current destination fields.
            TestPathCommand = new RelayCommand(ValidatePathAtServerSide, () => CanTestPath);
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
            // This overrides the NotAnalyzed set inside InitData. For a new task the protocol
            // assignment below resets the result to NotAnalyzed through its setter, so only edit
            // mode starts in Fail.
            ValidationResult = ValidationResultsEnum.Fail;
            if (!isEditMode)
                SelectedFTPProtocolType = FTPProtocolTypeEnum.FTPPPassive;
            // These two values pass through the page unchanged unless edited, and SaveData writes
            // them back.
            WriteValueStatus = wizardDataSource.WriteValueStatus;
            TimeFormat = wizardDataSource.TimeFormat;
        }
        #endregion


        #region Over the Base Class
        /// <summary>
        /// Copies page values into the data source. When output is not set manually, only the path
        /// type is set to default and the stored server and FTP fields keep their values. Otherwise
        /// only the fields of the enabled destination are written.
        /// </summary>
        public override void SaveData()
        {
            _wizardDataSource.TaskName = TaskName;
            _wizardDataSource.IsCombineOutputFile = IsCombinedOutputFile;

            if (!IsSetOutputFolderManually)
            {
                _wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.DefaultPQMDataPath;
            }
            else if (IsServerOutputEnabled)
            {
                _wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.CustomServerPath;
                _wizardDataSource.ServerCustomPath = ServerOuputFolderPath;
            }
            else if (IsFTPOutputEnabled)
            {
                _wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.FTPServerPath;
                _wizardDataSource.FTPCustomPath = FTPOuputFolderPath;
                _wizardDataSource.FTPUsername = FTPUserName;
                _wizardDataSource.FTPPassword = FTPPassword;
                // Only the passive selection stores true; every other value stores false.
                if(SelectedFTPProtocolType == FTPProtocolTypeEnum.FTPPPassive)
                {
                    _wizardDataSource.IsUsingPassiveFTP = true;
                }
                else
                {
                    _wizardDataSource.IsUsingPassiveFTP = false;
                }
            }


            _wizardDataSource.SelectedCSVChar = SelectedCSVChar;
            // The export data type saved is the Value of the option that GetValue returns.
            OptionViewModel<TaskExportDataType> value = GetValue();
            _wizardDataSource.TaskExportDataType = value.Value;
            _wizardDataSource.WriteValueStatus = WriteValueStatus;
            _wizardDataSource.TimeFormat = TimeFormat;
        }

        /// <summary>
        /// Runs the same checks as the field errors, but in a different form. The server branch
        /// fails only on the server-path character error, and the FTP branch needs a path without
        /// forbidden characters, a name and non-empty credentials.
        /// </summary>
        public override bool IsValid()
        {
            if(_isThereEditTaskError)
            {
                return false;
            }
            // The task name is checked before the destination, so a name such as Daily:1 fails
            // even when the path is correct.
            foreach (var character in _specialCharNotAllowed)
            {
                if (TaskName.Contains(character))
                {
                    return false;
                }
            }
            if (IsServerOutputEnabled)
            {
                var serverResult = ValidateServerOutputPath();
                return (ServerOuputFolderPath.Length > 0 && TaskName.Length > 0 && (string.IsNullOrEmpty(serverResult) || !serverResult.Equals(NOT_ALLOWED_SERVER_PATH_CHAR_ERROR)));
            }
            else if (IsFTPOutputEnabled)
            {
                return (FTPOuputFolderPath.Length > 0 && TaskName.Length > 0 && ValidateFTPOutputPath() == null
                    && !string.IsNullOrEmpty(FTPUserName) && !string.IsNullOrEmpty(FTPPassword));
            }
            // With the default output path, only a non-empty task name is required; its characters
            // were already checked above.
            return TaskName.Length > 0;
        }

        public override void CleanUp()
        {
            if (_wizardDataSource != null)
            {
                // Leaves the data source with AbsoluteTime as its export data type before the base
                // cleanup runs.
                _wizardDataSource.TaskExportDataType = TaskExportDataType.AbsoluteTime;
            }
            base.CleanUp();
        }
        #endregion


        #region IDataErrors Implementation

        /// <summary>
        /// There is never an object-level error; all messages come from the indexer.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Binding asks for each property by name. A null result means the field shows no error.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        /// <summary>
        /// Returned for an empty task name in place of the longer empty-field message.
        /// </summary>
        private const string MANDATORY_FIELD = "*";
        private const string CANNOT_BE_EMPTY_STRING = "Field cannot be empty";
        private const string NOT_ALLOWED_CHAR_ERROR = "Task name cannot contain any of the following characters:\n \\ / : * ? \" < > | ";
        private const string NOT_ALLOWED_SERVER_PATH_CHAR_ERROR = "Path cannot contain any of the following characters: / * \" < > | ";
        private const string NOT_ALLOWED_FTP_PATH_CHAR_ERROR = "Path cannot contain any of the following characters: \\ * \" < > | ";
        /// <summary>
        /// Only these property names are validated; the indexer returns null for every other name.
        /// </summary>
        private static readonly string[] PropertiesToValidate = { nameof(TaskName), nameof(ServerOuputFolderPath), nameof(FTPOuputFolderPath), nameof(FTPUserName), nameof(FTPPassword) };

        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
                return null;

            string error = null;

            // A destination field is checked only while its destination is enabled, so disabled
            // fields report no error. For example, with manual output on and server selected,
            // FTPUserName returns null even when it is empty.
            switch (propertyName)
            {
                case nameof(TaskName):
                    error = ValidateTaskName();
                    break;
                case nameof(ServerOuputFolderPath):
                    if (IsServerOutputEnabled)
                    {
                        error = ValidateServerPathField(ServerOuputFolderPath);
                    }
                    else
                        return null;

                    break;
                case nameof(FTPOuputFolderPath):
                    if (IsFTPOutputEnabled)
                    {
                        error = ValidateFTPPathField(FTPOuputFolderPath);
                    }
                    else
                        return null;
                    break;
                case nameof(FTPUserName):
                    if (IsFTPOutputEnabled)
                    {
                        // The user name is checked with the FTP path rules. It must be non-empty
                        // and free of backslash, *, ", <, > and |.
                        error = ValidateFTPPathField(FTPUserName);
                    }
                    else
                        return null;
                    break;
                case nameof(FTPPassword):
                    if (IsFTPOutputEnabled)
                    {
                        // The password only needs to be non-empty; no character rule applies.
                        error = ValidateNotEmpty(FTPPassword);
                    }
                    else
                        return null;
                    break;
            }

            return error;
        }

        /// <summary>
        /// Returns MANDATORY_FIELD for a null or empty name, the character error at the first
        /// forbidden character found, or null. For example, Report|A returns
        /// NOT_ALLOWED_CHAR_ERROR.
        /// </summary>
        private string ValidateTaskName()
        {
            if (string.IsNullOrEmpty(TaskName))
            {
                return MANDATORY_FIELD;
            }

            foreach (var character in _specialCharNotAllowed)
            {
                if (TaskName.Contains(character))
                {
                    return NOT_ALLOWED_CHAR_ERROR;
                }
            }

            return null;
        }

        /// <summary>
        /// A null or empty value returns the empty-field message before any character scan. The FTP
        /// variant below follows the same steps with its own list and message.
        /// </summary>
        private string ValidateServerPathField(string field)
        {
            if (string.IsNullOrEmpty(field))
            {
                return CANNOT_BE_EMPTY_STRING;
            }
            foreach (var character in _specialCharNotAllowedServerPath)
            {
                if (field.Contains(character))
                {
                    return NOT_ALLOWED_SERVER_PATH_CHAR_ERROR;
                }
            }
            return null;
        }

        private string ValidateFTPPathField(string field)
        {
            if (string.IsNullOrEmpty(field))
            {
                return CANNOT_BE_EMPTY_STRING;
            }
            foreach (var character in _specialCharNotAllowedFTPPath)
            {
                if (field.Contains(character))
                {
                    return NOT_ALLOWED_FTP_PATH_CHAR_ERROR;
                }
            }
            return null;
        }
        private string ValidateNotEmpty(string field)
        {
            if (string.IsNullOrEmpty(field))
            {
                return CANNOT_BE_EMPTY_STRING;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Fills the page from the data source. Edit mode restores the name, the combine flag and
        /// the separator. A new task gets defaults and forces the data source to the default path,
        /// so the switch below clears every destination field.
        /// </summary>
        private void InitData(bool isInEditMode)
        {
            ValidationResult = ValidationResultsEnum.NotAnalyzed;
            // The separator choices are kept as these exact strings, including the literal [TAB].
            AvailableCSVChars = new ObservableCollection<string>(){",", ".", ":", ";", "_", "[TAB]" };
            if (isInEditMode)
            {
                // A stored separator outside the offered list falls back to a comma; for example,
                // a stored | loads as ",".
                if(AvailableCSVChars.Contains(_wizardDataSource.SelectedCSVChar))
                {
                    SelectedCSVChar = _wizardDataSource.SelectedCSVChar;
                }
                else
                {
                    SelectedCSVChar = ",";
                }
                
                TaskName = _wizardDataSource.TaskName;
                IsCombinedOutputFile = _wizardDataSource.IsCombineOutputFile;
            }
            else
            {
                SelectedCSVChar = ",";
                TaskName = "";
                _wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.DefaultPQMDataPath;
                IsCombinedOutputFile = false;

            }

            // For a new task AbsoluteTime is always selected. In edit mode only the option
            // matching the stored type is selected. The third argument is true for a new task and
            // false in edit mode.
            OptionViewModel<TaskExportDataType> optionAbsoluteTime = new OptionViewModel<TaskExportDataType>(EnumHelper.Description(TaskExportDataType.AbsoluteTime),
                TaskExportDataType.AbsoluteTime, !isInEditMode);
            if (_wizardDataSource.TaskExportDataType == TaskExportDataType.AbsoluteTime || !isInEditMode)
                optionAbsoluteTime.IsSelected = true;
            AddValue(optionAbsoluteTime);

            OptionViewModel<TaskExportDataType> optionRelativeTime = new OptionViewModel<TaskExportDataType>(EnumHelper.Description(TaskExportDataType.RelativeTime),
                TaskExportDataType.RelativeTime, !isInEditMode);
            if (_wizardDataSource.TaskExportDataType == TaskExportDataType.RelativeTime) optionRelativeTime.IsSelected = true;
            AddValue(optionRelativeTime);

            OptionViewModel<TaskExportDataType> optionNumberOfSeconds = new OptionViewModel<TaskExportDataType>(EnumHelper.Description(TaskExportDataType.NumberOfSeconds),
                TaskExportDataType.NumberOfSeconds, !isInEditMode);
            if (_wizardDataSource.TaskExportDataType == TaskExportDataType.NumberOfSeconds)
                optionNumberOfSeconds.IsSelected = true;
            AddValue(optionNumberOfSeconds);



            // Each case sets the manual flag and the selection together, fills only the active
            // destination's fields and empties the others. Later validation and SaveData therefore
            // see empty strings rather than stale values. A path type outside these three cases
            // leaves the destination properties as they were.
            switch (_wizardDataSource.TaskOutputPathType)
            {
                case TaskOutputPathTypeEnum.DefaultPQMDataPath:
                    IsSetOutputFolderManually = false;
                    // The default path still selects server, so turning manual output on later
                    // enables the server field first.
                    IsServerOutputSelected = true;
                    IsFTPOutputFolderSelected = false;
                    ServerOuputFolderPath = "";
                    FTPOuputFolderPath = "";
                    FTPUserName = "";
                    FTPPassword = "";
                    SelectedFTPProtocolType = FTPProtocolTypeEnum.FTPPPassive;
                    break;
                case TaskOutputPathTypeEnum.CustomServerPath:
                    IsSetOutputFolderManually = true;
                    IsServerOutputSelected = true;
                    IsFTPOutputFolderSelected = false;
                    ServerOuputFolderPath = _wizardDataSource.ServerCustomPath;
                    FTPOuputFolderPath = "";
                    FTPUserName = "";
                    FTPPassword = "";
                    SelectedFTPProtocolType = FTPProtocolTypeEnum.FTPPPassive;
                    break;
                case TaskOutputPathTypeEnum.FTPServerPath:
                    IsSetOutputFolderManually = true;
                    IsServerOutputSelected = false;
                    IsFTPOutputFolderSelected = true;
                    ServerOuputFolderPath = "";
                    FTPOuputFolderPath = _wizardDataSource.FTPCustomPath;
                    FTPUserName = _wizardDataSource.FTPUsername;
                    FTPPassword = _wizardDataSource.FTPPassword;
                    if (_wizardDataSource.IsUsingPassiveFTP)
                    {
                        SelectedFTPProtocolType = FTPProtocolTypeEnum.FTPPPassive;
                    }
                    else
                    {
                        SelectedFTPProtocolType = FTPProtocolTypeEnum.FTPPActive;
                    }
                    break;
            }
        }

        /// <summary>
        /// The argument is ignored; the method only asks the view to re-read
        /// DoNeedCSVCharConfiguration.
        /// </summary>
        private void DisplayCSVCharDisplayAccordingToDataTypeSelected(TaskExportDataType taskExportDataTypeSelected)
        {
            RaisePropertyChanged(nameof(DoNeedCSVCharConfiguration));
        }



        #region Data related
        public string TaskName { get; set; }
        /// <summary>
        /// True only when the selected export type is NumberOfSeconds. The setter stores nothing,
        /// so the value is always computed.
        /// </summary>
        public bool DoNeedCSVCharConfiguration
        {
            get
            {
                if (GetValue().Value == TaskExportDataType.NumberOfSeconds)
                    return true;
                else
                    return false;
            }
            private set
            {

            }
        }
        public ObservableCollection<string> AvailableCSVChars { get; set; }
        public string SelectedCSVChar { get; set; }

        public bool IsCombinedOutputFile { get; set; }

        private bool _isSetOutputFolderManually = false;
        /// <summary>
        /// Toggling this changes which destination fields are enabled. The setter therefore
        /// re-raises every dependent property and clears any earlier test result.
        /// </summary>
        public bool IsSetOutputFolderManually
        {
            get => _isSetOutputFolderManually;
            set
            {
                _isSetOutputFolderManually = value;
                RaisePropertyChanged(nameof(IsSetOutputFolderManually));
                RaisePropertyChanged(nameof(IsServerOutputEnabled));
                RaisePropertyChanged(nameof(IsFTPOutputEnabled));
                RaisePropertyChanged(nameof(ServerOuputFolderPath));
                RaisePropertyChanged(nameof(FTPOuputFolderPath));
                RaisePropertyChanged(nameof(FTPUserName));
                RaisePropertyChanged(nameof(FTPPassword));
                ValidationResult = ValidationResultsEnum.NotAnalyzed;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }

        private bool _isServerOutputSelected = false;

        /// <summary>
        /// IsFTPOutputFolderSelected reads and writes the negation of this same field, so server
        /// and FTP can never both be selected. Setting either one re-raises the same dependents and
        /// clears the test result.
        /// </summary>
        public bool IsServerOutputSelected
        {
            get => _isServerOutputSelected;
            set
            {
                _isServerOutputSelected = value;
                RaisePropertyChanged(nameof(IsServerOutputEnabled));
                RaisePropertyChanged(nameof(IsFTPOutputEnabled));
                RaisePropertyChanged(nameof(ServerOuputFolderPath));
                RaisePropertyChanged(nameof(FTPOuputFolderPath));
                RaisePropertyChanged(nameof(FTPUserName));
                RaisePropertyChanged(nameof(FTPPassword));
                ValidationResult = ValidationResultsEnum.NotAnalyzed;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }
        public bool IsFTPOutputFolderSelected
        {
            get => !_isServerOutputSelected;
            set
            {
                _isServerOutputSelected = !value;
                RaisePropertyChanged(nameof(IsServerOutputEnabled));
                RaisePropertyChanged(nameof(IsFTPOutputEnabled));
                RaisePropertyChanged(nameof(ServerOuputFolderPath));
                RaisePropertyChanged(nameof(FTPOuputFolderPath));
                RaisePropertyChanged(nameof(FTPUserName));
                RaisePropertyChanged(nameof(FTPPassword));
                ValidationResult = ValidationResultsEnum.NotAnalyzed;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }

            /// <summary>
            /// Each enabled flag combines the manual switch with the selection. Manual on with
            /// server selected enables only the server path; manual off disables both.
            /// </summary>
            public bool IsServerOutputEnabled
        {
            get => IsSetOutputFolderManually && IsServerOutputSelected;
            private set
            {
            }
        }

        public bool IsFTPOutputEnabled
        {
            get => IsSetOutputFolderManually && IsFTPOutputFolderSelected;
            private set
            {
            }
        }

        private string _serverOuputFolderPath = null;
        /// <summary>
        /// This setter and the three below clear the test result, since an earlier test no longer
        /// matches the changed input.
        /// </summary>
        public string ServerOuputFolderPath
        {
            get => _serverOuputFolderPath;
            set
            {
                _serverOuputFolderPath = value;
                RaisePropertyChanged(nameof(ServerOuputFolderPath));
                ValidationResult = ValidationResultsEnum.NotAnalyzed;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }

        private string _FTPOutputFolderPath = null;
        public string FTPOuputFolderPath
        {
            get => _FTPOutputFolderPath;
            set
            {
                _FTPOutputFolderPath = value;
                RaisePropertyChanged(nameof(FTPOuputFolderPath));
                ValidationResult = ValidationResultsEnum.NotAnalyzed;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }

        private string _FTPUserName = null;
        public string FTPUserName
        {
            get => _FTPUserName;
            set
            {
                _FTPUserName = value;
                RaisePropertyChanged(nameof(FTPUserName));
                ValidationResult = ValidationResultsEnum.NotAnalyzed;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }
        private string _FTPPassword = null;
        public string FTPPassword
        {
            get => _FTPPassword;
            set
            {
                _FTPPassword = value;
                RaisePropertyChanged(nameof(FTPPassword));
                ValidationResult = ValidationResultsEnum.NotAnalyzed;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }
        private ValidationResultsEnum _validationResult = ValidationResultsEnum.NotAnalyzed;
        public ValidationResultsEnum ValidationResult
        {
            get { return _validationResult; }
            set
            {
                _validationResult = value;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }
        public PQZStatus ValidationStatus { get; set; }

        /// <summary>
        /// Empty unless the result is Fail. A Fail with status NotDefined or OK shows the
        /// translated wrong-credentials text; any other status shows its enum description. For
        /// example, a test that threw an exception has NotDefined, so the credentials text appears.
        /// </summary>
        public string ValidationResultMessage
        {
            get
            {
                if (_validationResult == ValidationResultsEnum.Fail)
                {
                    if (ValidationStatus == PQZStatus.NotDefined || ValidationStatus == PQZStatus.OK)
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Common_WizardOutputFolder_ValidationResultMessage_Fail", "User name or password is incorrect");
                    }
                    return EnumHelper.Description((Enum)ValidationStatus);
                }
                return string.Empty;
            }

        }

        /// <summary>
        /// The setter of SelectedFTPProtocolType keeps this in sync. Every path test sends it as
        /// the passive flag, server tests included.
        /// </summary>
        private bool _isPassive = false;

        public IEnumerable<ValueAndDescription> FTPProtocolTypes => EnumHelper.GetAllValuesAndDescriptions<FTPProtocolTypeEnum>();
        private FTPProtocolTypeEnum _selectedFTPProtocolType = FTPProtocolTypeEnum.FTPPPassive;
        public FTPProtocolTypeEnum SelectedFTPProtocolType
        {
            get { return _selectedFTPProtocolType; }
            set
            {
                _selectedFTPProtocolType = value;
                // Only Active clears the flag; every other value counts as passive.
                if (_selectedFTPProtocolType == FTPProtocolTypeEnum.FTPPActive)
                {
                    _isPassive = false;
                }
                else
                {
                    _isPassive = true;
                }
                RaisePropertyChanged(nameof(SelectedFTPProtocolType));
                ValidationResult = ValidationResultsEnum.NotAnalyzed;
                RaisePropertyChanged(nameof(ValidationResult), nameof(ValidationResultMessage));
            }
        }

        public bool WriteValueStatus { get; set; }

        /// <summary>
        /// Offers every TimeFormats value with its description for selection; the chosen one is
        /// kept in TimeFormat.
        /// </summary>
        public IEnumerable<ValueAndDescription> TimeFormatsValues => EnumHelper.GetAllValuesAndDescriptions<TimeFormats>();
        public TimeFormats TimeFormat { get; set; }


        #region Test Path
        /// <summary>
        /// Runs ValidatePathAtServerSide, and only while CanTestPath holds.
        /// </summary>
        public RelayCommand TestPathCommand { get; private set; }

        private bool CanTestPath
        {
            get
            {
                if (ValidatePathInputValidation() == null)
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Returns the first input problem for the enabled destination. When manual output is off
        /// it returns SELECTION_ERROR, so the test stays unavailable for the default path.
        /// </summary>
        private string ValidatePathInputValidation()
        {
            if (IsServerOutputEnabled)
            {
                if (string.IsNullOrEmpty(ServerOuputFolderPath))
                {
                    return CANNOT_BE_EMPTY_STRING;
                }
                return ValidateServerOutputPath();
            }
            else if (IsFTPOutputEnabled)
            {
                if (string.IsNullOrEmpty(FTPOuputFolderPath))
                {
                    return CANNOT_BE_EMPTY_STRING;
                }
                return ValidateFTPOutputPath();
            }
            return SELECTION_ERROR;
        }

        /// <summary>
        /// Compares the first char of each one-character entry, which matches the strings checked
        /// by the field errors.
        /// </summary>
        private string ValidateServerOutputPath()
        {
            foreach (var character in _specialCharNotAllowedServerPath)
            {
                if (ServerOuputFolderPath.Contains(character[0]))
                {
                    return NOT_ALLOWED_SERVER_PATH_CHAR_ERROR;
                }
            }
            return null;
        }

        private string ValidateFTPOutputPath()
        {
            foreach (var character in _specialCharNotAllowedFTPPath)
            {
                if (FTPOuputFolderPath.Contains(character[0]))
                {
                    return NOT_ALLOWED_FTP_PATH_CHAR_ERROR;
                }
            }
            return null;
        }

        private const string SELECTION_ERROR = "Output Path Is Disabled";
        /// <summary>
        /// Sends a TestReportFTP request through the XML request function and reads the first
        /// response record. An error record, a missing record, a non-success status or any
        /// exception sets Fail. Only a NoError operation response sets OK.
        /// </summary>
        private void ValidatePathAtServerSide()
        {
            try
            {
                FENROBEXRequest validationPQZ = new FENROBEXRequest();
                var validationConfigurations = GetValidationPathConfigurations();
                OperationRequestRecord operationRequest = new OperationRequestRecord(null, Data.RecordsContainer.OperationType.TestReportFTP, validationConfigurations);
                validationPQZ.AddRecord(operationRequest);

                // The request is written as XML, sent through the host's XML function, and the
                // reply is parsed. A reply that is not a FENROBEXResponse becomes null, and the
                // RecordsCount access then throws; the catch turns that into Fail with NotDefined.
                string xml = PQZxmlWriter.WriteMessage(validationPQZ, true, null);
                var response = PQZxmlReader.ReadMessage(_xmlRequest(xml)) as FENROBEXResponse;
                // Provisional status: each failure branch below overwrites it, and the success
                // path keeps OK.
                ValidationStatus = PQZStatus.OK;
                if (response.RecordsCount < 1)
                {
                    ValidationStatus = PQZStatus.NotDefined;
                    ValidationResult = ValidationResultsEnum.Fail;
                    return;
                }
                ErrorRecord errorRecord = response.GetRecord(0) as ErrorRecord;
                if (errorRecord != null)
                {
                    ValidationStatus = errorRecord.Status;
                    ValidationResult = ValidationResultsEnum.Fail;
                    return;
                }
                OperationResponseRecord operationResponseRecord = response.GetRecord(0) as OperationResponseRecord;
                // A missing or non-OK operation response fails. The status comes from the response
                // when there is one and is NotDefined otherwise.
                if (operationResponseRecord == null || operationResponseRecord.Status != PQZStatus.OK)
                {
                    if (operationResponseRecord != null) ValidationStatus = operationResponseRecord.Status;
                    else ValidationStatus = PQZStatus.NotDefined;

                    ValidationResult = ValidationResultsEnum.Fail;
                    return;
                }
                ValidationResult = ValidationResultsEnum.OK;
            }
            catch (Exception)
            {
                ValidationStatus = PQZStatus.NotDefined;
                ValidationResult = ValidationResultsEnum.Fail;
            }

        }


        /// <summary>
        /// Builds the test parameters. When manual output is off it returns null. Otherwise it adds
        /// the passive flag, then either the server path or the FTP path, user name and password,
        /// depending on which destination is enabled.
        /// </summary>
        private ConfigurationParameterAndValueContainer GetValidationPathConfigurations()
        {
            ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            if (!IsSetOutputFolderManually)
            {
                return null;
            }
            configurationParameterAndValueContainer.AddParamWithValue<bool>(StandardConfigurationEnum.STD_TASK_FTP_IS_PASSIVE, _isPassive);
            if (IsServerOutputEnabled)
            {
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, ServerOuputFolderPath);
            }
            else if (IsFTPOutputEnabled)
            {
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_FTP_PATH, FTPOuputFolderPath);
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_FTP_USERNAME, FTPUserName);
                configurationParameterAndValueContainer.AddParamWithValue<string>(StandardConfigurationEnum.STD_TASK_FTP_PASSWORD, FTPPassword);
            }
            return configurationParameterAndValueContainer;
        }

        #endregion

        #endregion
    }
}
