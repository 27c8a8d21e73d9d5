/*
 * Declares state codes for file calculation, file processing, file fetching, parsing, record
 * reading and data transfer as enums with no behaviour. Leading members mostly carry a
 * LocalizedDescription key and caption, while those after the 'Names the server and other parts
 * use' comments carry none. In each enum the zero member is the default, so a field left unset
 * reads as that member.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.FileProcess
{
	#region CalculationStateEnum

	/// <summary>
	/// Disable is 0, so an unset state reads as disabled. The summary stages run 2, 3 and 4 in
	/// order, so CalculatingSummary1 + 1 is CalculatingSummary2. Disable (0), None (19) and NONE
	/// (24) are three separate values.
	/// </summary>
	public enum CalculationStateEnum : byte
	{
		[LocalizedDescription("Common_CalculationStateEnum_Disable", "Disabled")]
		Disable = 0,
		[LocalizedDescription("Common_CalculationStateEnum_Idle", "Idle")]
		Idle = 1,
		[LocalizedDescription("Common_CalculationStateEnum_CalculatingSummary1", "Summary 1")]
		CalculatingSummary1 = 2,
		[LocalizedDescription("Common_CalculationStateEnum_CalculatingSummary2", "Summary 2")]
		CalculatingSummary2 = 3,
		[LocalizedDescription("Common_CalculationStateEnum_CalculatingSummary3", "Summary 3")]
		CalculatingSummary3 = 4,
		[LocalizedDescription("Common_CalculationStateEnum_CalculatingEvents", "Calculating events")]
		CalculatingEvents = 5,
		[LocalizedDescription("Common_CalculationStateEnum_CalculatingCompliance", "Calculating compliance")]
		CalculatingCompliance = 6,
		[LocalizedDescription("Common_CalculationStateEnum_Pending", "Pending")]
		Pending = 7,
		// Names the server and other parts use.
		Calculated = 8,
		CalculatingResolution1 = 9,
		CalculatingResolution2 = 10,
		CalculatingResolution3 = 11,
		HistoricalNotCalculated = 12,
		Terminated = 13,
		Enabled = 14,
		findEventTimeBase = 15,
		running = 16,
		NeedToRecalc = 17,
		RecalcSuccsessfully = 18,
		None = 19,
		EngineReadFile = 20,
		EngineProcessingFile = 21,
		WriteCalculatedInfo = 22,
		Analyze = 23,
		NONE = 24,
		NotStarted = 25
	}

	#endregion // CalculationStateEnum

	#region FileProcessStatus

	/// <summary>
	/// WaitingToProcessed is 0 and the default. Many near-identical names are separate values:
	/// ProcessedAlready is 10, ProcessedAlreadyDone is 29 and ProcessedAlredy is 31; New is 18 and
	/// NEW is 26. A test against one of these numbers does not catch the others.
	/// </summary>
	public enum FileProcessStatus : byte
	{
		WaitingToProcessed = 0,
		Processing = 1,
		Processed = 2,
		FailToParse = 3,
		FailToStore = 4,
		PartlyProcessed = 5,
		WaitingForDownload = 6,
		Downloading = 7,
		FailToDownload = 8,
		ProcessDisabled = 9,
		ProcessedAlready = 10,
		// Names the server and other parts use.
		Downloaded = 11,
		MissingConfData = 12,
		Success = 13,
		InProgress = 14,
		PartSuccess = 15,
		Failed = 16,
		EmptyFileOrNoNewData = 17,
		New = 18,
		Handling = 19,
		NotStarted = 20,
		READY = 21,
		NON_PROCESSING = 22,
		EXISTS = 23,
		TEST_FILE = 24,
		NON_PROCESSED = 25,
		NEW = 26,
		FileSaved = 27,
		ProcessedDone = 28,
		ProcessedAlreadyDone = 29,
		ProcessedWithWarning = 30,
		ProcessedAlredy = 31,
		ParsingRunning = 32,
		RunningWithErrors = 33,
		Running = 34,
		AlreadyExists = 35,
		Error = 36,
		DataCalculation = 37,
		Malformed = 38,
		RunningWithMalformedInformation = 39,
		BadEncryptedFormat = 40,
		Missing = 41
	}

	#endregion // FileProcessStatus

	#region FileFetcherStatusEnum

	/// <summary>
	/// Disable (0) and Disabled (22) are distinct, and Error (19) is distinct from the transfer
	/// errors 20, 25 and 44. Only 0 to 6 have captions, so a display lookup on 7 or higher finds no
	/// LocalizedDescription.
	/// </summary>
	public enum FileFetcherStatusEnum : byte
	{
		[LocalizedDescription("Common_FileFetcherStatusEnum_Disable", "Disabled")]
		Disable = 0,
		[LocalizedDescription("Common_FileFetcherStatusEnum_WaitForData", "Waiting for data")]
		WaitForData = 1,
		[LocalizedDescription("Common_FileFetcherStatusEnum_Scanning", "Scanning")]
		Scanning = 2,
		[LocalizedDescription("Common_FileFetcherStatusEnum_Downloading", "Downloading")]
		Downloading = 3,
		[LocalizedDescription("Common_FileFetcherStatusEnum_FailToConnect", "Fail to connect")]
		FailToConnect = 4,
		[LocalizedDescription("Common_FileFetcherStatusEnum_FetchingData", "Fetching data")]
		FetchingData = 5,
		[LocalizedDescription("Common_FileFetcherStatusEnum_WaitForDownloadSchedule", "Waiting for download schedule")]
		WaitForDownloadSchedule = 6,
		// Names the server and other parts use.
		EndFetching = 7,
		Waiting = 8,
		FileFetcherStatus_Initialize = 9,
		FileFetcherStatus_Online = 10,
		FileFetcherStatus_Open = 11,
		FetchingFilesFromDevice = 12,
		WaitingToFetchFilesFromDevice = 13,
		FetchingFilesFromDeviceCompletedSuccessFully = 14,
		Scheduling = 15,
		WaitingForSchedule = 16,
		NotConfigured = 17,
		HTTPScanForNewFiles = 18,
		Error = 19,
		HTTPTransferError = 20,
		FTPScanForNewFiles = 21,
		Disabled = 22,
		Offline = 23,
		Running = 24,
		FileTransferError = 25,
		Warning = 26,
		Stoped = 27,
		IS_DISABLE = 28,
		WORKING_WITH_ERROR = 29,
		WORKING = 30,
		WAITING = 31,
		Active = 32,
		Busy = 33,
		Ready = 34,
		Enabled = 35,
		Terminated = 36,
		Pending = 37,
		NotSupporting = 38,
		NotFound = 39,
		Succeeded = 40,
		NoData = 41,
		Idle = 42,
		Processing = 43,
		FTP_Connection_Error = 44,
		WaitForTimer = 45,
		INVESTIGATION_NEEDED = 46,
		NONE = 47,
		INITIALIZING = 48,
		REGULAR_ONLINE = 49,
		WAVEFORM_DOWNLOAD = 50,
		OFFLINE_FILE_TRANSFERRING = 51,
		INVESTIGATION_IN_PROGRESS = 52,
		Connecting = 53,
		Cancelling = 54,
		Complete = 55,
		Failed = 56,
		FallingBehind = 57,
		RetryingFailedFiles = 58
	}

	#endregion // FileFetcherStatusEnum

	#region ParseErrorEnum

	public enum ParseErrorEnum
	{
		/// <summary>
		/// OK (0) and NoError (3) are different numbers, so a check against OK does not accept
		/// NoError.
		/// </summary>
		OK = 0,
		FrequencyNotFound = 1,
		PARSE_COMMON_FORMAT_ERROR = 2,
		// Names the server and other parts use.
		NoError = 3,
		NONE = 4
	}

	#endregion // ParseErrorEnum

	#region RecordCode

	public enum RecordCode
	{
		/// <summary>
		/// Success is 0, so an unset RecordCode reads as Success. EndOfStream (5) is a separate
		/// value from NoMoreRecords (2).
		/// </summary>
		Success = 0,
		Fail = 1,
		NoMoreRecords = 2,
		FileNotInitiated = 3,
		PartlyFail = 4,
		// Names the server and other parts use.
		EndOfStream = 5,
		SuccessWithWarnings = 6,
		FileSignature = 7
	}

	#endregion // RecordCode

	#region TransferDataStatus

	public enum TransferDataStatus : byte
	{
		/// <summary>
		/// Connected is 0, so a default TransferDataStatus reads as Connected, not NotDefined (3).
		/// The captions reuse keys that begin with Common_FileFetcherStatusEnum.
		/// </summary>
		[LocalizedDescription("Common_FileFetcherStatusEnum_Connected", "Connected")]
		Connected = 0,
		[LocalizedDescription("Common_FileFetcherStatusEnum_ComponentDoesNotExist", "Component doesn't exist")]
		ComponentDoesNotExist = 1,
		[LocalizedDescription("Common_FileFetcherStatusEnum_FailedToConnect", "Failed to connect")]
		FailedToConnect = 2,
		[LocalizedDescription("Common_FileFetcherStatusEnum_NotDefined", "Not defined")]
		NotDefined = 3,
		// Names the server and other parts use.
		ConfigurationPushToProblem = 4,
		ConnectionProblem = 5,
		Error = 6,
		Running = 7
	}

	#endregion // TransferDataStatus
}
