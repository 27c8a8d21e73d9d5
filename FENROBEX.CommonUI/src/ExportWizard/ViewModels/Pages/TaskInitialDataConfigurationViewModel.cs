/*
 * A wizard page view model that collects the export task's name, its combine, scale and
 * time-format options and where output goes: the default location, a custom server folder, or an
 * FTP folder with user name, password and passive or active mode. SetInitialInput fills these from
 * the shared ExportWizardDataSource in edit mode, or with defaults for a new task, and SaveData
 * writes them back. Validation runs two ways: the IDataErrorInfo indexer returns per-field
 * messages and may trim or clean the field it checks, while IsValid decides whether the page as a
 * whole passes. TestPathCommand sends the chosen destination to the server through _xmlRequest and
 * records the outcome in ValidationResult and ValidationStatus, which ValidationResultMessage
 * turns into text. Setting any path, credential, output selection or FTP mode resets
 * ValidationResult to None, so a test result never outlives the input it checked.
 */
using Microsoft.Practices.Prism.Regions;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
	public class TaskInitialDataConfigurationViewModel : WizardPageBase, IDataErrorInfo
	{
		#region const

		/// <summary>
		/// Error text for empty task name and FTP credentials; the path fields use
		/// CANNOT_BE_EMPTY_STRING instead.
		/// </summary>
		private const string MANDATORY_FIELD = "*";
		/// <summary>
		/// Matches any character outside the printable ASCII range from space to tilde; the
		/// credential validators strip every such match.
		/// </summary>
		private const string NON_ASCII_CHARS_REX = @"[^ -~]";
		/// <summary>
		/// Limit for the task name and for each FTP credential; longer values are cut to this
		/// length.
		/// </summary>
		private const Int32 MAX_CHARS_ALLOWED_TASK_FIELD = 100;
		private const Int32 MAX_CHARS_ALLOWED_OUTPUT_FOLDER = 256;

		#endregion const

		#region members

		/// <summary>
		/// Shared wizard state: read by SetInitialInput and OnMoveBack, written by SaveData and,
		/// for a new task, by SetInitialInput.
		/// </summary>
		protected ExportWizardDataSource _wizardDataSource;

		private readonly List<string> _specialCharNotAllowed;
		private readonly List<string> _specialCharNotAllowedServerPath;
		private readonly List<string> _specialCharNotAllowedFTPPath;

		/// <summary>
		/// When true the task name box is disabled and IsValid always fails, so the page cannot
		/// pass.
		/// </summary>
		private bool _isThereEditTaskError;

		private string _taskName;

		protected Func<byte[], byte[]> _binaryRequest;
		/// <summary>
		/// Sends serialized request XML and returns the reply XML; the server-side path test
		/// depends on it.
		/// </summary>
		protected Func<string, string> _xmlRequest;

		#endregion members

		#region PrimitiveSimilar

		public string TaskName
		{
			get;
			set;
		}

		public bool IsTaskNameBoxEnabled
		{
			get;
			set;
		}

		public bool IsCombinedOutputFile
		{
			get;
			set;
		}

		public bool IsCombinedOutputAvailibale
		{
			get;
			set;
		}

		public bool IsScaleUnits
		{
			get;
			set;
		}

		public bool IsScaleUnitsAvailibale
		{
			get;
			set;
		}

		private readonly string CANNOT_BE_EMPTY_STRING = TranslationManager.Instance.TranslateOrSetDefault(TranslationConstants.Common_AddTaskWizard_ThisFieldIsRequired, "This field is required");
		/// <summary>
		/// Translated prefix followed by the characters held in _specialCharNotAllowed.
		/// </summary>
		private readonly string NOT_ALLOWED_CHAR_ERROR = TranslationManager.Instance.TranslateOrSetDefault(TranslationConstants.Common_AddTaskWizard_TaskNameCannotContainAnyOfTheFollowingCharacters, "Task name cannot contain any of the following characters") + $" :\n {@" \ / : * ? "" < > | "}";
		/// <summary>
		/// The server list allows backslash and colon, so ordinary drive and folder paths pass, but
		/// rejects forward slash.
		/// </summary>
		private readonly string NOT_ALLOWED_SERVER_PATH_CHAR_ERROR = TranslationManager.Instance.TranslateOrSetDefault(TranslationConstants.Common_AddTaskWizard_PathCannotContainAnyOfTheFollowingCharacters, "Path cannot contain any of the following characters") + $": / * \" < > | ";
		/// <summary>
		/// The FTP list allows forward slash and colon but rejects backslash.
		/// </summary>
		private readonly string NOT_ALLOWED_FTP_PATH_CHAR_ERROR = TranslationManager.Instance.TranslateOrSetDefault(TranslationConstants.Common_AddTaskWizard_PathCannotContainAnyOfTheFollowingCharacters, "Path cannot contain any of the following characters") + $": \\ * \" < > | ";
		/// <summary>
		/// Returned by the path pre-check when neither server nor FTP output is enabled, which
		/// disables the test command.
		/// </summary>
		private readonly string SELECTION_ERROR = TranslationManager.Instance.TranslateOrSetDefault(TranslationConstants.Common_AddTaskWizard_OutputPathIsDisabled, "Output Path Is Disabled");

		public IEnumerable<ValueAndDescription> TimeFormats
		{
			get
			{
				// Builds a fresh list from the enum on every read.
				return EnumHelper.GetAllValuesAndDescriptions<TimeFormats>();
			}
		}

		public TimeFormats TimeFormat
		{
			get;
			set;
		}

		#endregion PrimitiveSimilar

		#region Constructors

		public TaskInitialDataConfigurationViewModel(
			ExportWizardDataSource wizardDataSource,
			bool isInEditMode,
			bool isThereEditTaskError,
			Func<byte[], byte[]> binaryRequest,
			Func<string, string> xmlRequest,
			bool isCombinedOutputAvailibale = false,
			bool isScaleUnitsAvailibale = false)
		: base(TranslationManager.Instance.TranslateOrSetDefault(TranslationConstants.Common_AddTaskWizard_TaskInitialConfiguration, "Task Initial Configuration"))
		{
			// Set on the field, so no change notification is raised while the page is being built.
			_expanderVisibility = Visibility.Visible;

			_wizardDataSource = wizardDataSource;
			_isThereEditTaskError = isThereEditTaskError;
			IsTaskNameBoxEnabled = !isThereEditTaskError;
			ShowAdvancedSettings = true;

			IsCombinedOutputAvailibale = isCombinedOutputAvailibale;
			IsScaleUnitsAvailibale = isScaleUnitsAvailibale;

			// Runs before the forbidden-character lists below exist, so SetInitialInput and any
			// override must not call the validators that read those lists.
			SetInitialInput(isInEditMode);

			_specialCharNotAllowed = new List<string>() { @"\", "/", ":", "*", "?", "\"", "<", ">", "|" };     //in windows explorer
			_specialCharNotAllowedServerPath = new List<string>() { "/", "*", "\"", "<", ">", "|" };
			_specialCharNotAllowedFTPPath = new List<string>() { @"\", "*", "\"", "<", ">", "|" };

			// The command can run only when CanTestPath finds the current input free of local
			// errors.
			TestPathCommand = new RelayCommand(ValidatePathAtServerSide, () =>
			{
				return CanTestPath;
			});

			_binaryRequest = binaryRequest;
			_xmlRequest = xmlRequest;
			// Set after SetInitialInput, which had set None, so the page starts in Fail. The FTP
			// mode is then set to Passive for a new task; edit mode keeps the stored choice.
			ValidationResult = ValidationResultsEnum.Fail;
			if (!isInEditMode)
				SelectedFTPProtocolType = FTPProtocolTypeEnum.Passive;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// In edit mode only the case matching the stored output type is applied; the other fields'
		/// values are cleared, and FTP defaults to passive. An unknown type falls to default and
		/// leaves the output fields as they are.
		/// </summary>
		protected virtual void SetInitialInput(bool isInEditMode)
		{
			ValidationResult = ValidationResultsEnum.None;

			if (isInEditMode)
			{
				TaskName = _wizardDataSource.TaskName;
				IsCombinedOutputFile = _wizardDataSource.IsCombineOutputFile;
				IsScaleUnits = _wizardDataSource.IsScaleUnits;
				TimeFormat = _wizardDataSource.TimeFormat;
				switch (_wizardDataSource.TaskOutputPathType)
				{
					case TaskOutputPathTypeEnum.Defualt:
						IsSetOutputFolderManually = false;
						// Setting server as selected also makes FTP unselected, since
						// IsFTPOutputFolderSelected is its negation.
						IsServerOutputSelected = true;
						IsFTPOutputFolderSelected = false;
						ServerOuputFolderPath = "";
						FTPOuputFolderPath = "";
						FTPUserName = "";
						FTPPassword = "";
						SelectedFTPProtocolType = FTPProtocolTypeEnum.Passive;
						break;

					case TaskOutputPathTypeEnum.ServerCustomPath:
						IsSetOutputFolderManually = true;
						IsServerOutputSelected = true;
						ServerOuputFolderPath = _wizardDataSource.ServerCustomPath;
						FTPOuputFolderPath = "";
						FTPUserName = "";
						FTPPassword = "";
						SelectedFTPProtocolType = FTPProtocolTypeEnum.Passive;
						break;

					case TaskOutputPathTypeEnum.FTPPath:
						IsSetOutputFolderManually = true;
						IsServerOutputSelected = false;
						ServerOuputFolderPath = "";
						FTPOuputFolderPath = _wizardDataSource.FTPCustomPath;
						FTPUserName = _wizardDataSource.FTPUsername;
						FTPPassword = _wizardDataSource.FTPPassword;
						// The stored boolean maps back to the enum; setting the enum also
						// refreshes _isPassive.
						if (_wizardDataSource.IsUsingPassiveFTP)
						{
							SelectedFTPProtocolType = FTPProtocolTypeEnum.Passive;
						}
						else
						{
							SelectedFTPProtocolType = FTPProtocolTypeEnum.Active;
						}
						break;

					default:
						break;
				}
			}
			else
			{
				TaskName = "";
				// A new task starts with the default output type written straight into the shared
				// data source.
				_wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.Defualt;
				IsSetOutputFolderManually = false;
				IsServerOutputSelected = true;
				IsFTPOutputFolderSelected = false;
				ServerOuputFolderPath = "";
				FTPOuputFolderPath = "";
				FTPUserName = "";
				FTPPassword = "";
				SelectedFTPProtocolType = FTPProtocolTypeEnum.Passive;
				IsCombinedOutputFile = false;
				// Scaling is on by default for a new task.
				IsScaleUnits = true;
			}

		}
		/// <summary>
		/// Opens the expander when the data source holds a non-empty server or FTP custom path, so
		/// saved custom settings are visible.
		/// </summary>
		public override void OnMoveBack()
		{
			if (!string.IsNullOrEmpty(_wizardDataSource.ServerCustomPath) || !string.IsNullOrEmpty(_wizardDataSource.FTPCustomPath))
			{
				IsExpanderOpened = true;
			}
		}

		public override void SaveData()
		{
			_wizardDataSource.TaskName = TaskName;
			_wizardDataSource.IsCombineOutputFile = IsCombinedOutputFile;
			_wizardDataSource.IsScaleUnits = IsScaleUnits;
			_wizardDataSource.TimeFormat = TimeFormat;
			// In default mode only the type is written; stored custom paths and FTP credentials in
			// the data source are left as they were.
			if (IsSetOutputFolderManually == false)
			{
				_wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.Defualt;
			}
			else
			{
				// With manual output on, exactly one of these two branches runs, because FTP
				// selection is the negation of server selection.
				if (IsServerOutputEnabled)
				{
					_wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.ServerCustomPath;
					_wizardDataSource.ServerCustomPath = ServerOuputFolderPath;
				}
				else if (IsFTPOutputEnabled)
				{
					_wizardDataSource.TaskOutputPathType = TaskOutputPathTypeEnum.FTPPath;
					_wizardDataSource.FTPCustomPath = FTPOuputFolderPath;
					_wizardDataSource.FTPUsername = FTPUserName;
					_wizardDataSource.FTPPassword = FTPPassword;
					if (SelectedFTPProtocolType == FTPProtocolTypeEnum.Passive)
					{
						_wizardDataSource.IsUsingPassiveFTP = true;
					}
					else
					{
						_wizardDataSource.IsUsingPassiveFTP = false;
					}
				}
			}
		}

		#endregion Methods
		#region IDataErrorInfo

		#region const

		/// <summary>
		/// Only these property names get validated; every other name yields no error.
		/// </summary>
		private static readonly string[] PropertiesToValidate =
		{
			"TaskName",
			"ServerOuputFolderPath",
			"FTPOuputFolderPath",
			"FTPUserName",
			"FTPPassword"
		};

		#endregion const

		#region IDataErrorInfo Members

		string IDataErrorInfo.Error
		{
			// No object-level error is reported; all errors are per property.
			get { return null; }
		}
		string IDataErrorInfo.this[string propertyName]
		{
			get { return GetValidationError(propertyName); }
		}

		#endregion IDataErrorInfo Members

		#region Validation

		private string GetValidationError(string propertyName)
		{
			// Names outside the list return null without entering the switch.
			if (Array.IndexOf(PropertiesToValidate, propertyName) < 0)
				return null;

			string error = null;

			switch (propertyName)
			{
				case "TaskName":
					error = ValidateTaskName();
					break;

				case "ServerOuputFolderPath":
					// Path and credential errors are reported only while their mode is enabled, so
					// hidden fields show no error; for example FTP selected with manual output off
					// returns null for FTPUserName.
					if (IsServerOutputEnabled == true)
						error = ValidateServerPathField();
					break;

				case "FTPOuputFolderPath":
					if (IsFTPOutputEnabled == false)
						return null;
					error = ValidateFTPPathField();
					break;

				case "FTPUserName":
					if (IsFTPOutputEnabled == false)
						return null;
					error = ValidateFTPCredentialsUsername();
					break;

				case "FTPPassword":
					if (IsFTPOutputEnabled == false)
						return null;

					error = ValidateFTPCredentialsPassword();
					break;

				default:
					break;
			}
			return error;
		}

		/// <summary>
		/// Page gate used by the wizard. Unlike the indexer it never truncates or cleans values; it
		/// only checks the name, the enabled destination and its forbidden characters.
		/// </summary>
		public override bool IsValid()
		{
			if (_isThereEditTaskError == true)
				return false;

			if (_specialCharNotAllowed.Count >= 0)
			{
				foreach (string specialCharNotAllowed in _specialCharNotAllowed)
					if (TaskName.Contains(specialCharNotAllowed))
						return false;
			}

			if (IsServerOutputEnabled)
			{
				// ValidateServerOutputPath returns either null or the forbidden-character message,
				// so this branch passes only with a non-empty name and path and no forbidden
				// character.
				var res = ValidateServerOutputPath();

				if ((TaskName.Length > 0) && (ServerOuputFolderPath.Length > 0))
					if (string.IsNullOrEmpty(res) || (res.Equals(NOT_ALLOWED_SERVER_PATH_CHAR_ERROR) == false))

						return true;

				return false;
			}
			else if (IsFTPOutputEnabled)
			{
				// The FTP branch needs a non-empty path without forbidden characters and non-empty
				// credentials.
				if ((TaskName.Length > 0) && (FTPOuputFolderPath.Length > 0) && ValidateFTPOutputPath() == null
					&& !string.IsNullOrEmpty(FTPUserName) && !string.IsNullOrEmpty(FTPPassword))
					return true;

				return false;
			}
			else
			{
				// Default output needs only a non-empty task name.
				if ((TaskName.Length > 0))
					return true;

				return false;
			}
		}

		/// <summary>
		/// Empty names yield the mandatory marker; a forbidden character yields the full message. A
		/// valid name longer than 100 characters is cut to its first 100, for example 130
		/// characters become 100, and the change is raised so the box shows the shortened value;
		/// the check still returns null.
		/// </summary>
		private string ValidateTaskName()
		{
			if (string.IsNullOrEmpty(TaskName))
				return MANDATORY_FIELD;

			else if (_specialCharNotAllowed.Count > 0)
				foreach (string specialCharNotAllowed in _specialCharNotAllowed)
					if (TaskName.Contains(specialCharNotAllowed))
						return NOT_ALLOWED_CHAR_ERROR;

			if (TaskName.Length > MAX_CHARS_ALLOWED_TASK_FIELD)
			{
				TaskName = TaskName.Substring(0, MAX_CHARS_ALLOWED_TASK_FIELD);
				RaisePropertyChanged("TaskName");
			}

			return null;
		}

		/// <summary>
		/// Empty and forbidden-character checks come first; an acceptable path over 256 characters
		/// is cut to 256 and the setter resets the test result.
		/// </summary>
		private string ValidateServerPathField()
		{
			if (string.IsNullOrEmpty(ServerOuputFolderPath))
				return CANNOT_BE_EMPTY_STRING;

			else if (_specialCharNotAllowedServerPath.Count > 0)
				foreach (string specialCharNotAllowed in _specialCharNotAllowedServerPath)
					if (ServerOuputFolderPath.Contains(specialCharNotAllowed))
						return NOT_ALLOWED_SERVER_PATH_CHAR_ERROR;

			if (ServerOuputFolderPath.Length > MAX_CHARS_ALLOWED_OUTPUT_FOLDER)
			{
				ServerOuputFolderPath = ServerOuputFolderPath.Substring(0, MAX_CHARS_ALLOWED_OUTPUT_FOLDER);
				RaisePropertyChanged("ServerOuputFolderPath");
			}

			return null;
		}

		/// <summary>
		/// Same steps as the server path check, using the FTP character list and the same 256
		/// limit.
		/// </summary>
		private string ValidateFTPPathField()
		{
			if (string.IsNullOrEmpty(FTPOuputFolderPath))
				return CANNOT_BE_EMPTY_STRING;

			else if (_specialCharNotAllowedFTPPath.Count > 0)
				foreach (string specialCharNotAllowed in _specialCharNotAllowedFTPPath)
					if (FTPOuputFolderPath.Contains(specialCharNotAllowed))
						return NOT_ALLOWED_FTP_PATH_CHAR_ERROR;

			if (FTPOuputFolderPath.Length > MAX_CHARS_ALLOWED_OUTPUT_FOLDER)
			{
				FTPOuputFolderPath = FTPOuputFolderPath.Substring(0, MAX_CHARS_ALLOWED_OUTPUT_FOLDER);
				RaisePropertyChanged("FTPOuputFolderPath");
			}

			return null;
		}

		/// <summary>
		/// Non-printable and non-ASCII characters are removed rather than reported, for example a
		/// name with an accented letter loses that letter; the result is then cut to 100
		/// characters. Each rewrite goes through the setter and resets the test result.
		/// </summary>
		private string ValidateFTPCredentialsUsername()
		{
			if (string.IsNullOrEmpty(FTPUserName))
				return MANDATORY_FIELD;

			var regex = new Regex(NON_ASCII_CHARS_REX);

			string outStr = regex.Replace(FTPUserName, "");

			if (!outStr.Equals(FTPUserName))
			{
				FTPUserName = outStr;
				RaisePropertyChanged("FTPUserName");
			}

			if (FTPUserName.Length > MAX_CHARS_ALLOWED_TASK_FIELD)
			{
				FTPUserName = FTPUserName.Substring(0, MAX_CHARS_ALLOWED_TASK_FIELD);
				RaisePropertyChanged("FTPUserName");
			}
			return null;
		}

		/// <summary>
		/// Same cleaning and 100-character cut as the user name.
		/// </summary>
		private string ValidateFTPCredentialsPassword()
		{
			if (string.IsNullOrEmpty(FTPPassword))
				return MANDATORY_FIELD;

			var regex = new Regex(NON_ASCII_CHARS_REX);

			string outStr = regex.Replace(FTPPassword, "");

			if (!outStr.Equals(FTPPassword))
			{
				FTPPassword = outStr;
				RaisePropertyChanged("FTPPassword");
			}

			if (FTPPassword.Length > MAX_CHARS_ALLOWED_TASK_FIELD)
			{
				FTPPassword = FTPPassword.Substring(0, MAX_CHARS_ALLOWED_TASK_FIELD);
				RaisePropertyChanged("FTPPassword");
			}

			return null;
		}

		#endregion Validation

		#endregion IDataErrorInfo

		#region TestPath

		public RelayCommand TestPathCommand { get; private set; }

		/// <summary>
		/// Evaluated by the command each time it checks whether it can run; a null pre-check result
		/// means the test may run.
		/// </summary>
		private bool CanTestPath
		{
			get
			{
				string validationResult = ValidatePathInputValidation();

				if (validationResult != null)
					return false;

				return true;
			}
		}

		public bool ShowAdvancedSettings
		{
			get;
			set;
		}

		/// <summary>
		/// validates the path input for validity even before sending a command to the server
		/// </summary>
		/// <returns>returns an error msg in case input is not valid, and null if valid</returns>
		private string ValidatePathInputValidation()
		{
			if (IsServerOutputEnabled)
			{
				if (string.IsNullOrEmpty(ServerOuputFolderPath))
					return CANNOT_BE_EMPTY_STRING;

				return ValidateServerOutputPath();
			}
			else if (IsFTPOutputEnabled)
			{
				if (string.IsNullOrEmpty(FTPOuputFolderPath))
					return CANNOT_BE_EMPTY_STRING;

				return ValidateFTPOutputPath();
			}
			else
				return SELECTION_ERROR;
		}

		private string ValidateServerOutputPath()
		{
			if (_specialCharNotAllowedServerPath.Count > 0)
				foreach (string specialCharNotAllowed in _specialCharNotAllowedServerPath)
					if (ServerOuputFolderPath.Contains(specialCharNotAllowed[0]))
						return NOT_ALLOWED_SERVER_PATH_CHAR_ERROR;

			return null;
		}

		private string ValidateFTPOutputPath()
		{
			if (_specialCharNotAllowedFTPPath.Count > 0)
				foreach (string specialCharNotAllowed in _specialCharNotAllowedFTPPath)
					if (FTPOuputFolderPath.Contains(specialCharNotAllowed[0]))
						return NOT_ALLOWED_FTP_PATH_CHAR_ERROR;

			return null;
		}

		/// <summary>
		/// Sends one TestReportFTP operation record carrying the destination settings, then reads
		/// the first reply record. ValidationStatus starts at OK and is replaced on each failure:
		/// an empty reply or an unexpected record type gives NoRecordsInResponse, an ErrorRecord or
		/// a non-OK OperationResponseRecord gives its own status. Only an OK
		/// OperationResponseRecord sets Success.
		/// </summary>
		private void ValidatePathAtServerSide()
		{
			try
			{
				FENROBEXRequest request = new FENROBEXRequest();

				var configurations = GetValidationPathConfigurations();

				OperationRequestRecord record = new OperationRequestRecord(null, OperationType.TestReportFTP, configurations);
				request.AddRecord(record);
				String xml = PQZxmlWriter.WriteMessage(request, true, null, false);

				// If the reply does not parse as a FENROBEXResponse, res is null and the resulting
				// exception is handled by the catch below.
				FENROBEXResponse res = PQZxmlReader.ReadMessage(_xmlRequest(xml), null, false) as FENROBEXResponse;
				ValidationStatus = PQZStatus.OK;
				if (res.RecordsCount < 1)
				{
					ValidationResult = ValidationResultsEnum.Fail;
					ValidationStatus = PQZStatus.NoRecordsInResponse;
					return;
				}

				ErrorRecord err = res.GetRecord(0) as ErrorRecord;
				if (err != null)
				{
					ValidationResult = ValidationResultsEnum.Fail;
					ValidationStatus = err.Status;
					return;
				}

				OperationResponseRecord opResponse = res.GetRecord(0) as OperationResponseRecord;
				if (opResponse == null || opResponse.Status != PQZStatus.OK)
				{
					if (opResponse != null)
						ValidationStatus = opResponse.Status;
					else
						ValidationStatus = PQZStatus.NoRecordsInResponse;
					ValidationResult = ValidationResultsEnum.Fail;
					return;
				}

				ValidationResult = ValidationResultsEnum.Success;
			}
			catch (Exception)
			{
				// Any failure in building, sending or reading maps to NoRecordsInResponse, which
				// ValidationResultMessage shows as a connection failure.
				ValidationStatus = PQZStatus.NoRecordsInResponse;
				ValidationResult = ValidationResultsEnum.Fail;
			}
		}

		/// <summary>
		/// Returns null in default mode. Otherwise the passive flag is always added first, followed
		/// by the server path, or the FTP path and both credentials, for whichever mode is enabled.
		/// </summary>
		private ConfigurationParameterAndValueContainer GetValidationPathConfigurations()
		{
			ConfigurationParameterAndValueContainer cpvc = new ConfigurationParameterAndValueContainer();

			if (IsSetOutputFolderManually == false)
				return null;
			else
			{
				// _isPassive is kept in step with SelectedFTPProtocolType by its setter.
				cpvc.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_IS_PASSIVE, _isPassive);//pass passive FTP changed param
				if (IsServerOutputEnabled)
					cpvc.AddParamWithValue(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, ServerOuputFolderPath);
				else if (IsFTPOutputEnabled)
				{
					cpvc.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_PATH, FTPOuputFolderPath);
					cpvc.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_USERNAME, FTPUserName);
					cpvc.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FTP_PASSWORD, FTPPassword);
				}
			}
			return cpvc;
		}

		#endregion TestPath

		#region Expander
		private bool _isSetOutputFolderManually;
		private bool _isServerOutputSelected;
		private string _serverOuputFolderPath;
		private string _FTPOutputFolderPath;
		private string _FTPUserName;
		private string _FTPPassword;
		private bool _isPassive;
		private FTPProtocolTypeEnum _selectedFTPProtocolType;
		private ValidationResultsEnum _validationResult;
		private Visibility _expanderVisibility;
		private bool _isExpanderOpened;

		public Visibility ExpanderVisibility
		{
			get
			{
				return _expanderVisibility;
			}
			set
			{
				_expanderVisibility = value;
				RaisePropertyChanged("ExpanderVisibility");
			}
		}

		public bool IsExpanderOpened
		{
			get
			{
				return _isExpanderOpened;
			}
			set
			{
				_isExpanderOpened = value;
				RaisePropertyChanged("IsExpanderOpened");
			}
		}

		/// <summary>
		/// Changing manual mode changes both enabled flags, so every dependent field is
		/// re-announced and the last test result is cleared.
		/// </summary>
		public bool IsSetOutputFolderManually
		{
			get { return _isSetOutputFolderManually; }
			set
			{
				_isSetOutputFolderManually = value;
				RaisePropertyChanged("IsSetOutputFolderManually");
				RaisePropertyChanged("IsServerOutputEnabled");
				RaisePropertyChanged("IsFTPOutputEnabled");
				RaisePropertyChanged("ServerOuputFolderPath");
				RaisePropertyChanged("FTPOuputFolderPath");
				RaisePropertyChanged("FTPUserName");
				RaisePropertyChanged("FTPPassword");
				ValidationResult = ValidationResultsEnum.None;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		public bool IsServerOutputSelected
		{
			get { return _isServerOutputSelected; }
			set
			{
				_isServerOutputSelected = value;
				RaisePropertyChanged("IsServerOutputEnabled");
				RaisePropertyChanged("IsFTPOutputEnabled");
				RaisePropertyChanged("ServerOuputFolderPath");
				RaisePropertyChanged("FTPOuputFolderPath");
				RaisePropertyChanged("FTPUserName");
				RaisePropertyChanged("FTPPassword");
				ValidationResult = ValidationResultsEnum.None;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		/// <summary>
		/// Shares _isServerOutputSelected with IsServerOutputSelected; setting one always sets the
		/// other to the opposite value.
		/// </summary>
		public bool IsFTPOutputFolderSelected
		{
			get { return !_isServerOutputSelected; }
			set
			{
				_isServerOutputSelected = !value;
				RaisePropertyChanged("IsServerOutputEnabled");
				RaisePropertyChanged("IsFTPOutputEnabled");
				RaisePropertyChanged("ServerOuputFolderPath");
				RaisePropertyChanged("FTPOuputFolderPath");
				RaisePropertyChanged("FTPUserName");
				RaisePropertyChanged("FTPPassword");
				ValidationResult = ValidationResultsEnum.None;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		/// <summary>
		/// The empty private setter stores nothing; the value is always derived from manual mode
		/// and the server selection.
		/// </summary>
		public bool IsServerOutputEnabled
		{
			get
			{
				return IsSetOutputFolderManually && IsServerOutputSelected ? true : false;
			}
			private set { }
		}

		/// <summary>
		/// True only when manual mode is on and server output is not selected.
		/// </summary>
		public bool IsFTPOutputEnabled
		{
			get
			{
				return IsSetOutputFolderManually && IsFTPOutputFolderSelected ? true : false;
			}
			private set { }
		}

		public string ServerOuputFolderPath
		{
			get { return _serverOuputFolderPath; }
			set
			{
				_serverOuputFolderPath = value;
				RaisePropertyChanged("ServerOuputFolderPath");
				ValidationResult = ValidationResultsEnum.None;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		public string FTPOuputFolderPath
		{
			get { return _FTPOutputFolderPath; }
			set
			{
				_FTPOutputFolderPath = value;
				RaisePropertyChanged("FTPOuputFolderPath");
				ValidationResult = ValidationResultsEnum.None;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		public string FTPUserName
		{
			get { return _FTPUserName; }
			set
			{
				_FTPUserName = value;
				RaisePropertyChanged("FTPUserName");
				ValidationResult = ValidationResultsEnum.None;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		public string FTPPassword
		{
			get { return _FTPPassword; }
			set
			{
				_FTPPassword = value;
				RaisePropertyChanged("FTPPassword");
				ValidationResult = ValidationResultsEnum.None;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		public ValidationResultsEnum ValidationResult
		{
			get
			{
				return _validationResult;
			}
			set
			{
				_validationResult = value;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		public PQZStatus ValidationStatus
		{
			get;
			set;
		}

		/// <summary>
		/// Text appears only for Fail. OK or NoRecordsInResponse under Fail, as after an exception
		/// or an empty reply, shows a generic connection failure; any other status shows its own
		/// description.
		/// </summary>
		public string ValidationResultMessage
		{
			get
			{
				if (_validationResult == ValidationResultsEnum.Fail)
				{
					if (ValidationStatus == PQZStatus.NoRecordsInResponse || ValidationStatus == PQZStatus.OK)
					{
						return TranslationManager.Instance.TranslateOrSetDefault(TranslationConstants.Common_FileFetcherStatusEnum_FailToConnect, "Fail to connect");
					}
					else
					{
						return ValidationStatus.Description();
					}
				}

				return string.Empty;
			}
		}

		public IEnumerable<ValueAndDescription> FTPProtocolTypes
		{
			get { return EnumHelper.GetAllValuesAndDescriptions<FTPProtocolTypeEnum>(); }
		}

		/// <summary>
		/// Active clears _isPassive and every other value sets it, so the flag sent with the path
		/// test matches the selection.
		/// </summary>
		public FTPProtocolTypeEnum SelectedFTPProtocolType
		{
			get { return _selectedFTPProtocolType; }
			set
			{
				_selectedFTPProtocolType = value;
				if (_selectedFTPProtocolType == FTPProtocolTypeEnum.Active)
					_isPassive = false;
				else
					_isPassive = true;
				RaisePropertyChanged("SelectedFTPProtocolType");
				ValidationResult = ValidationResultsEnum.None;
				RaisePropertyChanged("ValidationResult", "ValidationResultMessage");
			}
		}

		#endregion Expander
	}
}
