/*
 * Declares three int-backed enums that name server request types, server operations and server
 * parameters, each numbered explicitly without gaps: OperationRequestType runs 0–45,
 * ServerOperation 1–110 and ServerParameter 0–333. All three carry the DataContract attribute. In
 * each one, a leading run of members is marked EnumMember and the later run is not, so only the
 * leading run belongs to the serialized contract. Several names recur across these enums and the
 * Site enums with different numbers, so values carry their meaning between enums by name, not by
 * integer cast.
 */
using System;

namespace FENROBEX.Server.Common.Server
{
  #region OperationRequestType Enum
	/// <summary>
	/// DataContractSerializer writes enum values by member name rather than number. No EnumMember
	/// here sets Value, so the C# name itself is the wire text, and renaming a marked member
	/// changes what peers must send and receive.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public enum OperationRequestType : int
  {
		/// <summary>
		/// Values are pinned, so inserting or reordering members shifts nothing, while changing a
		/// number changes what any stored or cast integer decodes to. Import_Components at 0 is
		/// also the default value of an unset field of this type.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		Import_Components = 0,
		[System.Runtime.Serialization.EnumMember]
		Log_RemoveLogEntries = 1,
		[System.Runtime.Serialization.EnumMember]
		DisableNotification = 2,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_UpdateLastDatabaseStatus = 3,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_GetDatabaseStatistics = 4,
		/// <summary>
		/// EnableSecurity is 5 here but 28 in ServerOperation, so an integer cast between the two
		/// enums swaps names: (ServerOperation)5 is DeleteNode, and (OperationRequestType)28 is
		/// InstallDefaultCertificates.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
    EnableSecurity=5,
		[System.Runtime.Serialization.EnumMember]
    SetAsPrimarySecurityServer=6,
		[System.Runtime.Serialization.EnumMember]
    SetComponentStatus=7,
		[System.Runtime.Serialization.EnumMember]
    InitComponent=8,
		[System.Runtime.Serialization.EnumMember]
    ResetServiceHost=9,
		[System.Runtime.Serialization.EnumMember]
    GetOutputFileByEventID=10,
		[System.Runtime.Serialization.EnumMember]
    GetOutputFileByNotificationID=11,
		[System.Runtime.Serialization.EnumMember]
    GetOutputFileSizeByEventID=12,
		[System.Runtime.Serialization.EnumMember]
    GetOutputFileSizeByNotificationID=13,
		[System.Runtime.Serialization.EnumMember]
    SecurityIsUserNameExist = 14,
		[System.Runtime.Serialization.EnumMember]
    SecurityInstallDefaultCertificates=15,
		[System.Runtime.Serialization.EnumMember]
    UpdateRecipientAck=16,
    // Names the server and other parts use.
    DeleteLogEntries = 17,
    /// <summary>
    /// These members carry no EnumMember, starting with DeleteLogEntries at 17, so the data
    /// contract serializer does not count them as part of this contract. They still work as
    /// ordinary C# values in casts, switches and Enum.Parse.
    /// </summary>
    SetSecurityOnOff = 18,
    TestDatabaseConnection = 19,
    GetDatabaseDataStatistics = 20,
    SetMovingStatusOfComponent = 21,
    InitializeComponent = 22,
    /// <summary>
    /// GetJobOutputFile at 23 and GetEventOutputFile at 42 are separate values from
    /// GetOutputFileByEventID at 10, so an equality test or switch case on one never matches the
    /// others.
    /// </summary>
    GetJobOutputFile = 23,
    GetJobOutputFileForNotification = 24,
    GetJobOutputFileSize = 25,
    GetJobOutputFileSizeForNotification = 26,
    CheckForExistingUsername = 27,
    InstallDefaultCertificates = 28,
    RemoveLogEntry = 29,
    SetSecurity = 30,
    GetDatabaseReport = 31,
    SendRecipientAck = 32,
    UpdateDatabaseStatus = 33,
    LocalServerOperation = 34,
    ACKNOWLEDGE_NOTIFICATION = 35,
    DELETE_LOG_RECORDS = 36,
    SET_PRIMARY_SECURITY_SERVER = 37,
    INSTALL_SECURITY_CERTIFICATE = 38,
    DATABASE_STATISTICS = 39,
    ImportFromOlderVersion = 40,
    OPERATION_USE_TCP_BINDING = 41,
    GetEventOutputFile = 42,
    GetNotificationOutputFile = 43,
    GetEventOutputFileSize = 44,
    /// <summary>
    /// GetNotificationOutputFileSize at 45 is the highest value, giving 46 named values 0–45, and
    /// Enum.IsDefined is true only inside that range. C# lets two members share a number, and
    /// ToString then returns either name, so names stay one-to-one only while each new member takes
    /// an unused number from 46 up.
    /// </summary>
    GetNotificationOutputFileSize = 45
  }
  #endregion

  #region ServerOperation Enum
	/// <summary>
	/// Numbering starts at 1, so default(ServerOperation) is 0, which names no member:
	/// Enum.IsDefined returns false for it and ToString yields "0". Each value from 1 to 110
	/// carries exactly one name.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public enum ServerOperation : int
  {
		[System.Runtime.Serialization.EnumMember]
		AddServer = 1,
		[System.Runtime.Serialization.EnumMember]
		CreateDatabase = 2,
		[System.Runtime.Serialization.EnumMember]
		AddNode = 3,
		[System.Runtime.Serialization.EnumMember]
		AddSite = 4,
		[System.Runtime.Serialization.EnumMember]
		DeleteNode = 5,
		[System.Runtime.Serialization.EnumMember]
		DeleteSite = 6,
		[System.Runtime.Serialization.EnumMember]
		DeleteServer = 7,
		[System.Runtime.Serialization.EnumMember]
		ImportComponents = 8,
		[System.Runtime.Serialization.EnumMember]
		Upgrade = 9,
		[System.Runtime.Serialization.EnumMember]
		AddJob = 10,
		[System.Runtime.Serialization.EnumMember]
		ModifyJob = 11,
		[System.Runtime.Serialization.EnumMember]
		DeleteJob = 12,
		[System.Runtime.Serialization.EnumMember]
		RerunTask = 13,
		[System.Runtime.Serialization.EnumMember]
		StopJob = 14,
		/// <summary>
		/// StopJob is 14 here, while the Site OperationRequestType has both Jobs_StopJob at 24 and
		/// StopJob at 56, so a number passed between server and site enums keeps its name only when
		/// translated by name.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		AddTemplate = 15,
		[System.Runtime.Serialization.EnumMember]
		ModifyTemplate = 16,
		[System.Runtime.Serialization.EnumMember]
		DeleteTemplate = 17,
		[System.Runtime.Serialization.EnumMember]
		RefreshComponent = 18,
		[System.Runtime.Serialization.EnumMember]
		RefreshService = 19,
		[System.Runtime.Serialization.EnumMember]
		EnableDisableService = 20,
		[System.Runtime.Serialization.EnumMember]
		ConfigurationGet = 21,
		[System.Runtime.Serialization.EnumMember]
		ConfigurationSet = 22,
		[System.Runtime.Serialization.EnumMember]
		StatusesGet = 23,
		[System.Runtime.Serialization.EnumMember]
		StatusesSet = 24,
		[System.Runtime.Serialization.EnumMember]
		ModifyDBConnection = 25,
		[System.Runtime.Serialization.EnumMember]
		DisableNotifications = 26,
		[System.Runtime.Serialization.EnumMember]
		EventViewer = 27,
		/// <summary>
		/// EnableSecurity here is 28, and OperationRequestType has its own EnableSecurity at 5.
		/// Compare or convert the two through the name, for example Enum.Parse on the ToString
		/// text, not through the number.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		EnableSecurity = 28,
		[System.Runtime.Serialization.EnumMember]
		ResetPQZIPFiles = 29,
		[System.Runtime.Serialization.EnumMember]
		ResetPQZIPFolders = 30,
		[System.Runtime.Serialization.EnumMember]
		FTPForceConnection = 31,
		[System.Runtime.Serialization.EnumMember]
		DCForceFileParseAttempt = 32,
		[System.Runtime.Serialization.EnumMember]
		DCModifyDataChannelsConf = 33,
		[System.Runtime.Serialization.EnumMember]
		DCRecalculateData = 34,
		[System.Runtime.Serialization.EnumMember]
		DCSwapParametersData = 35,
		[System.Runtime.Serialization.EnumMember]
		DCDeleteData = 36,
		[System.Runtime.Serialization.EnumMember]
		DBBackup = 37,
		[System.Runtime.Serialization.EnumMember]
		DBRestore = 38,
		[System.Runtime.Serialization.EnumMember]
		DBTruncateData = 39,
		[System.Runtime.Serialization.EnumMember]
		DBReindex = 40,
		[System.Runtime.Serialization.EnumMember]
		RemoveLogEntries = 41,
		/// <summary>
		/// SetAsPrimarySecurityServer is 42 here and 6 in OperationRequestType, and casting 42 into
		/// OperationRequestType gives GetEventOutputFile.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		SetAsPrimarySecurityServer = 42,
		[System.Runtime.Serialization.EnumMember]
		AddUser = 43,
		[System.Runtime.Serialization.EnumMember]
		ModifyUser = 44,
		[System.Runtime.Serialization.EnumMember]
		DeleteUser = 45,
		[System.Runtime.Serialization.EnumMember]
		UserManager = 46,
		[System.Runtime.Serialization.EnumMember]
		LogRequest = 47,
		[System.Runtime.Serialization.EnumMember]
		SiteLogRequest = 48,
		[System.Runtime.Serialization.EnumMember]
		NodeLogRequest = 49,
		[System.Runtime.Serialization.EnumMember]
		NotificationsGet = 50,
		[System.Runtime.Serialization.EnumMember]
		PQZIPExport = 51,
		[System.Runtime.Serialization.EnumMember]
		TemplatesGet = 52,
		[System.Runtime.Serialization.EnumMember]
		AttachDetachComponent = 53,
		[System.Runtime.Serialization.EnumMember]
		UpdateComponent = 54,
		[System.Runtime.Serialization.EnumMember]
		UpdateComponentOnMapLocation = 55,
		[System.Runtime.Serialization.EnumMember]
		NotificationsUpdateAck = 56,
		[System.Runtime.Serialization.EnumMember]
		DCAddFactorToParameters = 57,
		[System.Runtime.Serialization.EnumMember]
		RestartServer = 58,
		[System.Runtime.Serialization.EnumMember]
		ConnectToServer = 59,
		[System.Runtime.Serialization.EnumMember]
		DisconnectFromServer = 60,
		[System.Runtime.Serialization.EnumMember]
		GraphsGet = 61,
		[System.Runtime.Serialization.EnumMember]
		EventsGet = 62,
		/// <summary>
		/// ViewDatabaseReport at 63 is the last member marked EnumMember. Values 64–110 below fall
		/// outside the contract, even where a name such as ViewDBReport at 69 or SetSecurity at 68
		/// resembles a marked one.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		ViewDatabaseReport = 63,
		// Names the server and other parts use.
		GetStatus = 64,
		SetStatus = 65,
		GetLog = 66,
		GetNotification = 67,
		SetSecurity = 68,
		ViewDBReport = 69,
		SendRecipientAck = 70,
		OptimizeDB = 71,
		DeleteData = 72,
		RecalculateData = 73,
		ActivateParse = 74,
		StartStopServices = 75,
		SwitchPhases = 76,
		ActivateDownload = 77,
		ResetFolders = 78,
		ExportPQZIPData = 79,
		GetTemplate = 80,
		AttachDetachComponents = 81,
		SetComponentProperties = 82,
		SetLocationOfComponentOnLocalMap = 83,
		GetGraphRequest = 84,
		GetEventsRequest = 85,
		CreateNode = 86,
		CreateSite = 87,
		AddConfigurations = 88,
		ReProcessJobResults = 89,
		DeleteConfigurations = 90,
		AddModifyDelete_FileFetcher_Template = 91,
		AlertAccessOperate = 92,
		ModifyConfiguration = 93,
		ModifyComponentDBConnection = 94,
		SwapParametersData = 95,
		AddFactorToParameters = 96,
		StreamDataFromSite = 97,
		ManageUsers = 98,
		DatabaseRebuildIndexes = 99,
		DatabaseRefreshNode = 100,
		DataPurge = 101,
		DatabaseStatisticsReport = 102,
		ServicesEnableDisable = 103,
		DataCoordinatorParseNow = 104,
		DataRecalculate = 105,
		JobScheduleEdit = 106,
		PQTemplatesEdit = 107,
		AttachComponent = 108,
		ListeningTransactionNode = 109,
		/// <summary>
		/// Start at 110 is the highest value. Enum.Parse with "Start" yields 110, and matching is
		/// case-sensitive unless the ignoreCase overload is used. A numeric string such as "110"
		/// also parses, and so does an out-of-range one such as "111", which gives an unnamed
		/// value.
		/// </summary>
		Start = 110
  }
  #endregion

  #region ServerParameter Enum
	/// <summary>
	/// Block comments split the marked members into General, DBMaintenance, Database, Email, SMS,
	/// Popup, Log and Security. The groups are layout only: numbering runs on across them, so a
	/// group is a value range only as far as its members happen to be adjacent.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public enum ServerParameter : int
  {
    /*General*/
		[System.Runtime.Serialization.EnumMember]
		Gen_Status = 0,
		[System.Runtime.Serialization.EnumMember]
		Gen_Version = 1,
		[System.Runtime.Serialization.EnumMember]
		Gen_Type = 2,
		[System.Runtime.Serialization.EnumMember]
		Gen_BaseDataDirectory = 3,
		[System.Runtime.Serialization.EnumMember]
		Gen_VirtualName = 4,
		[System.Runtime.Serialization.EnumMember]
		Gen_HttpBaseHostAdressURI = 5,
		[System.Runtime.Serialization.EnumMember]
		Gen_NamedPipeHostAdressURI = 6,
		[System.Runtime.Serialization.EnumMember]
		Gen_SecureHttpHostAdressURI = 7,
		/// <summary>
		/// Components_ and Notifications_ members take 8–11 inside the General block, between
		/// Gen_SecureHttpHostAdressURI at 7 and Gen_ComponentsDirectory at 12, so the Gen_ prefix
		/// does not mark one contiguous range.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		Components_AllComponentsList = 8,
		[System.Runtime.Serialization.EnumMember]
		Components_AllSiteComponentsList = 9,
		[System.Runtime.Serialization.EnumMember]
		Components_AllSiteComponentsListWithChildren = 10,
		[System.Runtime.Serialization.EnumMember]
		Notifications_LastGUID = 11,
		[System.Runtime.Serialization.EnumMember]
		Gen_ComponentsDirectory = 12,
		[System.Runtime.Serialization.EnumMember]
		Gen_LoggerPath = 13,

		/*DBMaintenance*/
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_UseDatabaseMaintenance = 14,
		/// <summary>
		/// DBMtnc_Do members at 15–20 and DBMtnc_PeriodicTime members at 21–26 list the same six
		/// actions in the same order, so each PeriodicTime value is its Do value plus 6; for
		/// example, DoReindex is 15 and PeriodicTimeReindex is 21. The offset holds only while both
		/// runs keep that order and size.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_DoReindex = 15,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_DoTruncateLog = 16,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_DoShrinkLog = 17,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_DoShrinkDatabase = 18,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_DoShrinkLogger = 19,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_DoDeleteNulls = 20,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_PeriodicTimeReindex = 21,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_PeriodicTimeTruncateLog = 22,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_PeriodicTimeShrinkLog = 23,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_PeriodicTimeShrinkDatabase = 24,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_PeriodicTimeShrinkLogger = 25,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_PeriodicTimeDeleteNulls = 26,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_LoggerDeleteByTimeNeeded = 27,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_LoggerDeleteByRowsNeeded = 28,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_LoggerOldestLogsAllowed = 29,
		[System.Runtime.Serialization.EnumMember]
		DBMtnc_LoggerMaxNumberOfRows = 30,

		/*Database*/
		[System.Runtime.Serialization.EnumMember]
		DAL_DatabaseVersion = 31,
		/// <summary>
		/// DAL_LastDatabaseStatus at 32 and DATABASE_LastDatabaseStatus at 39 are separate members
		/// in the same block, as are DAL_DatabaseVersion at 31 and DatabaseVersion at 100, so an
		/// equality test on one never matches the other.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		DAL_LastDatabaseStatus = 32,
		[System.Runtime.Serialization.EnumMember]
		DAL_DataSizeInDatabase = 33,
		[System.Runtime.Serialization.EnumMember]
		DAL_AvailableDiskSpace = 34,
		[System.Runtime.Serialization.EnumMember]
		DAL_DatabaseName = 35,
		[System.Runtime.Serialization.EnumMember]
		DAL_DataSourceName = 36,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_TimeOfLastGoodDatabaseConnection = 37,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_TimeOfLastDatabaseConnectionError = 38,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_LastDatabaseStatus = 39,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_DataMaxSizeInDatabase = 40,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_LimitDataSizeInDatabase = 41,

		/*Email*/
		[System.Runtime.Serialization.EnumMember]
		Email_SMTPGateway = 42,
		[System.Runtime.Serialization.EnumMember]
		Email_DefaultServerEmail = 43,
		[System.Runtime.Serialization.EnumMember]
		Email_EnableProxySettings = 44,
		[System.Runtime.Serialization.EnumMember]
		Email_Proxy_Username = 45,
		[System.Runtime.Serialization.EnumMember]
		Email_Proxy_Password = 46,
		[System.Runtime.Serialization.EnumMember]
		Email_Proxy_Address = 47,
		[System.Runtime.Serialization.EnumMember]
		Email_Username = 48,
		[System.Runtime.Serialization.EnumMember]
		Email_Password = 49,
		/// <summary>
		/// Email_SendReattempts at 50 and SMS_SendReattempts at 60 share a suffix but not a value,
		/// and the prefix is part of the member name and so of its serialized text.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		Email_SendReattempts = 50,
		[System.Runtime.Serialization.EnumMember]
		Email_AllowEmailAttachments = 51,
		[System.Runtime.Serialization.EnumMember]
		Email_EnableEmailNotifications = 52,
		[System.Runtime.Serialization.EnumMember]
		Email_RecipientsEmails = 53,

		/*SMS*/
		[System.Runtime.Serialization.EnumMember]
		SMS_COMPort = 54,
		[System.Runtime.Serialization.EnumMember]
		SMS_BaudRate = 55,
		[System.Runtime.Serialization.EnumMember]
		SMS_DataBits = 56,
		[System.Runtime.Serialization.EnumMember]
		SMS_Parity = 57,
		[System.Runtime.Serialization.EnumMember]
		SMS_StopBits = 58,
		[System.Runtime.Serialization.EnumMember]
		SMS_FlowControl = 59,
		[System.Runtime.Serialization.EnumMember]
		SMS_SendReattempts = 60,
		[System.Runtime.Serialization.EnumMember]
		SMS_EnableSMSNotifications = 61,
		[System.Runtime.Serialization.EnumMember]
		SMS_RecipientsPhones = 62,

		/*Popup*/
		[System.Runtime.Serialization.EnumMember]
		Popup_IncludeAttachment = 63,
		[System.Runtime.Serialization.EnumMember]
		Popup_EnablePopupNotifications = 64,

		/*Log*/
		[System.Runtime.Serialization.EnumMember]
		Log_ALLKeywords = 65,

		/*Security*/
		[System.Runtime.Serialization.EnumMember]
		Security_IsSecurityActivated = 66,
		[System.Runtime.Serialization.EnumMember]
		Security_UserGroups = 67,
		[System.Runtime.Serialization.EnumMember]
		Security_AllUsers = 68,
		[System.Runtime.Serialization.EnumMember]
		Security_PrimarySecurityServerURL = 69,
		[System.Runtime.Serialization.EnumMember]
		Security_IsPrimarySecurityServer = 70,
		[System.Runtime.Serialization.EnumMember]
		Security_PrimarySecurityServerPhysicalName = 71,
		[System.Runtime.Serialization.EnumMember]
		Security_AdminPassword = 72,
		[System.Runtime.Serialization.EnumMember]
		Security_ServerOperations = 73,
		[System.Runtime.Serialization.EnumMember]
		Security_UserData = 74,
		[System.Runtime.Serialization.EnumMember]
		Security_IsPrimarySecurityServerOnLine = 75,
		[System.Runtime.Serialization.EnumMember]
		Security_RemoteAdminPassword = 76,
    /// <summary>
    /// Security_IsSecurePassword at 77 is the last marked member, so the marked values cover 0–77
    /// with no gap.
    /// </summary>
    [System.Runtime.Serialization.EnumMember]
    Security_IsSecurePassword = 77,
    // Names the server and other parts use.
    Status = 78,
    /// <summary>
    /// Version at 79 is distinct from Gen_Version at 1, ServerVersion at 286 and
    /// ServerCurrentVersion at 319. The four differ by number, so each integer decodes only to its
    /// own name.
    /// </summary>
    Version = 79,
    ProductName = 80,
    BaseDataDirectory = 81,
    LocalComponents = 82,
    Components = 83,
    LogFilePath = 84,
    LogLevel = 85,
    LogMaxSize = 86,
    LogNumberOfBackups = 87,
    LogEnableWindow = 88,
    AutomaticLogPruning = 89,
    MaximumLogEntryAge = 90,
    MaximumLogEntryCount = 91,
    LogAgeInDays = 92,
    LogCountInHundreds = 93,
    LogPruneOnStartup = 94,
    LogCompressBackups = 95,
    ServerAutoStart = 96,
    ServerAutoRestart = 97,
    ServerHeartBeatIntervalMilliseconds = 98,
    ServerWaitForCompletionMilliseconds = 99,
    DatabaseVersion = 100,
    LastDatabaseStatus = 101,
    DatabaseFreeSpace = 102,
    DatabaseDataSize = 103,
    DatabaseName = 104,
    DatabaseServerName = 105,
    DatabaseLastConnectionStatusImproved = 106,
    DatabaseLastConnectionErrorTime = 107,
    DatabaseLastConnectionGoodTime = 108,
    DatabaseMonitorEnableNotifications = 109,
    DatabaseMonitorMinTimeBetweenNotifications = 110,
    NotificationDataState = 111,
    EmailEncryptedConnection = 112,
    EmailAuthenticationRequired = 113,
    EmailServerType = 114,
    EmailTransmitInterval = 115,
    EmailAction = 116,
    EmailFrom = 117,
    EmailSenderSMTP = 118,
    EmailSenderPort = 119,
    EmailSSLEnabled = 120,
    EmailAdvertiserPort = 121,
    EmailAdvertiserURL = 122,
    EmailMaxRetrys = 123,
    SMSEnabled = 124,
    SMSServiceURL = 125,
    SMSSender = 126,
    SMSPort = 127,
    SMSTimeout = 128,
    EmailConnectionDetails = 129,
    EmailAdvertiseRunning = 130,
    EmailAdvertiseNotRunning = 131,
    LogTags = 132,
    AppendLargeLog = 133,
    Users = 134,
    OperationsList = 135,
    AccessLevel = 136,
    PrimarySecurityServerUri = 137,
    PrimarySecurityServerSecureMode = 138,
    SecondarySecurityServerUri = 139,
    SecondarySecurityServerPhysicalName = 140,
    PrimarySecurityServerPhysicalName = 141,
    PrimarySecurityServerOnline = 142,
    LogPruneInBackground = 143,
    LogWindowHeight = 144,
    ServerStable = 145,
    /// <summary>
    /// VirtualName at 146 differs from Gen_VirtualName at 4 here and from SiteParameter.VirtualName
    /// at 34, so a ServerParameter value cast to SiteParameter lands on another name or none:
    /// (SiteParameter)146 names no member, since SiteParameter ends at 77.
    /// </summary>
    VirtualName = 146,
    ComponentsFolder = 147,
    EnableDatabaseMaintenance = 148,
    Reindex = 149,
    TruncateLog = 150,
    ShrinkLog = 151,
    ShrinkDatabase = 152,
    EnableShrinkLogger = 153,
    ShrinkLoggerByTime = 154,
    ShrinkLoggerByRows = 155,
    ShrinkLoggerByTimeInterval = 156,
    ShrinkLoggerByRowsInterval = 157,
    RemoveNullRows = 158,
    SMTPGateway = 159,
    DefaultServerEmail = 160,
    AllowEmailAttachments = 161,
    RecipientsEmails = 162,
    Username = 163,
    Password = 164,
    ProxyAddress = 165,
    ProxyUsername = 166,
    ProxyPassword = 167,
    EnableProxySettings = 168,
    COMPort = 169,
    BaudRate = 170,
    DataBits = 171,
    Parity = 172,
    FlowControl = 173,
    RecipientsPhones = 174,
    EnableSecurity = 175,
    Local = 176,
    RemoteServer = 177,
    PhysicalNameRemote = 178,
    AdminPassword = 179,
    RemoteAdminPassword = 180,
    EnableSecurityPassword = 181,
    ReindexInterval = 182,
    ShrinkDatabaseInterval = 183,
    ShrinkLogInterval = 184,
    TruncateLogInterval = 185,
    EnableShrinkLoggerInterval = 186,
    ShrinkLoggerRowsNo = 187,
    ShrinkLoggerRowsNoInterval = 188,
    StopBits = 189,
    Remote = 190,
    BindType = 191,
    EnablePasswordSecurity = 192,
    RemoveNullRowsEnabled = 193,
    AllowAttachments = 194,
    DefaultSenderEmail = 195,
    Proxy = 196,
    EnabledProxySettings = 197,
    Port = 198,
    NumberOfReattempts = 199,
    LocalWebServerAdministratorSecurity = 200,
    RemoteWebServerURL = 201,
    WebServerAdministratorAccount = 202,
    WebServerAdministratorRemoteAccount = 203,
    ExecuteSqlFile = 204,
    LoggerSettings = 205,
    ExceptionSettings = 206,
    LastOpenLogDate = 207,
    SMTPPort = 208,
    ExceptionLoggerActivatedMode = 209,
    ExceptionLoggerToSQLActivated = 210,
    CurrentDatabaseScripts = 211,
    BackupScriptPath = 212,
    FilesPath = 213,
    SQLServerBackupPath = 214,
    SendingEmailsTempDirectory = 215,
    EnableReindex = 216,
    EnableTruncateLog = 217,
    EnableShrinkLog = 218,
    EnableShrinkDatabase = 219,
    ExceptionLoggerWMI = 220,
    ExceptionLoggerInMemory = 221,
    ExceptionLoggerToXML = 222,
    ExceptionLoggerToXMLFilePath = 223,
    ExceptionLoggerToTextfile = 224,
    ExceptionLoggerToTextfilePath = 225,
    WebServerRemoteURL = 226,
    AdminTimeOut = 227,
    QueryTimeOut = 228,
    QueryMaxResults = 229,
    /// <summary>
    /// DBName at 230, DatabaseName at 104 and DAL_DatabaseName at 35 are three separate members.
    /// SiteParameter.DatabaseName is 77, so the same name again maps to a different number across
    /// the two parameter enums.
    /// </summary>
    DBName = 230,
    DBServer = 231,
    DBType = 232,
    UseWindowsDBAuthentication = 233,
    DBUsername = 234,
    DBPassword = 235,
    PreferedLogSource = 236,
    LogRetentionDays = 237,
    LogPath = 238,
    LogLogicalActions = 239,
    EmailAllowAttachments = 240,
    EmailAlertRetries = 241,
    EmailAlertsCheckInterval = 242,
    EmailAlertsSendInterval = 243,
    EmailDefaultSmtpGateway = 244,
    EmailDefaultUsername = 245,
    EmailDefaultPassword = 246,
    EmailDefaultSender = 247,
    SMSAlertRetries = 248,
    SMSAlertsCheckInterval = 249,
    SMSAlertsSendInterval = 250,
    ModemCOMPort = 251,
    ModemBaudRate = 252,
    ModemDataBits = 253,
    ModemParity = 254,
    /// <summary>
    /// ModemStopBits at 255 is the last value that fits a byte. From ModemFlowControl at 256 upward
    /// a byte-sized copy wraps, so (byte)ModemFlowControl is 0 and casts back to Gen_Status. The
    /// int underlying type holds every value here.
    /// </summary>
    ModemStopBits = 255,
    ModemFlowControl = 256,
    DefaultNotificationLifeTime = 257,
    PopupAlertCheckInterval = 258,
    AlwaysSecurityOn = 259,
    SecurityOn = 260,
    RootSolsaVelsFolder = 261,
    DumpFolder = 262,
    EmailServerEmail = 263,
    EmailProxy = 264,
    SecurityEmailAttachmentsOn = 265,
    SMSCommunicationPort = 266,
    SMSModemBaud_Rate = 267,
    EmailProxyOn = 268,
    EnableLoggerShrink = 269,
    LimitLoggerByRows = 270,
    LimitLoggerByTime = 271,
    LimitLoggerByRowsInterval = 272,
    LimitLoggerByTimeInterval = 273,
    LoggerShrinkInterval = 274,
    SecurityPasswordOn = 275,
    Binding = 276,
    ServerURL = 277,
    SecurityMode = 278,
    PromoteAnonymousUser = 279,
    ServerCertificate = 280,
    ClientCertificate = 281,
    ServerAuthorityCertificate = 282,
    ClientAuthorityCertificate = 283,
    CertificatePassword = 284,
    RemoteServers = 285,
    ServerVersion = 286,
    EnableRemoteSecurity = 287,
    ServerName = 288,
    NODE_STATUS_VIRTUAL_NAME = 289,
    SERVER_SECURITY = 290,
    PRIMARY_SECURITY_SERVER = 291,
    SERVER_OPERATIONS = 292,
    NOTIFICATIONS_AVAILABLE = 293,
    /// <summary>
    /// LOG_OTHERKEYWORDS at 294 is unrelated by value to Log_ALLKeywords at 65, and Enum.Parse,
    /// even with ignoreCase, matches only a full member name, so neither text resolves to the
    /// other.
    /// </summary>
    LOG_OTHERKEYWORDS = 294,
    SERVER_SECURITY_GROUPS = 295,
    SERVER_USERS = 296,
    SERVER_COMPONENTS_TREE = 297,
    NODE_STATUS_CHILD_COMPONENTS = 298,
    NODE_STATUS_VALID = 299,
    NODE_STATUS_CPU_LOAD = 300,
    NODE_STATUS_MEMORY = 301,
    NODE_STATUS_THRESHOLDDETECTION = 302,
    NODE_STATUS_SCANNERSTATUS = 303,
    NODE_STATUS_SITESELECTION = 304,
    NODE_STATUS_LONGTERMRECORDING = 305,
    NODE_STATUS_NETWORK = 306,
    NODE_STATUS_ERROR = 307,
    SERVER_SECURITY_VERSION = 308,
    SERVER_DATABASEENGINENAME = 309,
    SERVER_IS_UPGRADING = 310,
    SERVER_REQUIRES_UPGRADE = 311,
    SERVER_UPGRADE_STATUS_REPORT = 312,
    SERVER_UPTIME = 313,
    SITE_STATUS_EVENT_EPISODE = 314,
    SITE_STATUS_TIMEOFLASTEVENT = 315,
    ComponentName = 316,
    ServerDatabaseIsOffline = 317,
    ServerLogFolder = 318,
    ServerCurrentVersion = 319,
    ServerLogicalDbVersion = 320,
    DatabaseStatus = 321,
    ServiceStatus = 322,
    DatabaseSize = 323,
    TotalFreeSpace = 324,
    IsTotalFreeSpaceOnDisk = 325,
    FreeSpaceOnDisk = 326,
    DatabaseEngine = 327,
    IsRunning = 328,
    RemoteServerName = 329,
    DataBaseServer = 330,
    SECURITY_FENROBEX_PRIMARY = 331,
    DESCRIPTION = 332,
    /// <summary>
    /// ServerAlias at 333 is the highest value. With numbering gapless from 0 there are 334
    /// members, and an integer v names one exactly when 0 &lt;= v &lt;= 333.
    /// </summary>
    ServerAlias = 333
  }
  #endregion
}
