/*
 * Declares two int-backed enums that name site request types and site parameters, numbered
 * explicitly without gaps: OperationRequestType runs 0–80 and SiteParameter 0–77. Both carry
 * DataContract, with members marked EnumMember up to 32 and 28 respectively and unmarked after
 * that, so only the marked runs are part of the serialized contract. Many names overlap with the
 * server enums at different numbers.
 */
namespace FENROBEX.Server.Common.Site
{
  #region OperationRequestType Enum
	/// <summary>
	/// This enum shares its name with FENROBEX.Server.Common.Server.OperationRequestType, so a file
	/// importing both namespaces must qualify it, and the two assign different numbers to the same
	/// names.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public enum OperationRequestType : int
  {
		[System.Runtime.Serialization.EnumMember]
		Site_Start = 0,
		[System.Runtime.Serialization.EnumMember]
		Site_Stop = 1,
		[System.Runtime.Serialization.EnumMember]
		Site_Restart = 2,
		[System.Runtime.Serialization.EnumMember]
		Site_AttachComponent = 3,
		[System.Runtime.Serialization.EnumMember]
		Site_DetachComponent = 4,
		[System.Runtime.Serialization.EnumMember]
		Site_UpdateComponent = 5,
		[System.Runtime.Serialization.EnumMember]
		Site_UpdateComponentMapLocation = 6,
		[System.Runtime.Serialization.EnumMember]
		ComponentsManager_StartService = 7,
		[System.Runtime.Serialization.EnumMember]
		ComponentsManager_PauseService = 8,
		[System.Runtime.Serialization.EnumMember]
		ComponentsManager_StopService = 9,
		[System.Runtime.Serialization.EnumMember]
		ComponentsManager_SynchronizeComponentsNow = 10,
		[System.Runtime.Serialization.EnumMember]
		EventManager_StartService = 11,
		[System.Runtime.Serialization.EnumMember]
		EventManager_PauseService = 12,
		[System.Runtime.Serialization.EnumMember]
		EventManager_StopService = 13,
		[System.Runtime.Serialization.EnumMember]
		EventTracker_StartService = 14,
		[System.Runtime.Serialization.EnumMember]
		EventTracker_PauseService = 15,
		[System.Runtime.Serialization.EnumMember]
		EventTracker_StopService = 16,
		[System.Runtime.Serialization.EnumMember]
		DAL_RebuildIndexes = 17,
		[System.Runtime.Serialization.EnumMember]
		Jobs_AssignJob = 18,
		[System.Runtime.Serialization.EnumMember]
		Jobs_UpdateJobDescription = 19,
		[System.Runtime.Serialization.EnumMember]
		Jobs_UpdateJobData = 20,
		[System.Runtime.Serialization.EnumMember]
		Jobs_UpdateJobTrigger = 21,
		[System.Runtime.Serialization.EnumMember]
		Jobs_RemoveJob = 22,
		[System.Runtime.Serialization.EnumMember]
		Jobs_TriggerJob = 23,
		[System.Runtime.Serialization.EnumMember]
		Jobs_StopJob = 24,
		[System.Runtime.Serialization.EnumMember]
		Jobs_GetJobInfo = 25,
		[System.Runtime.Serialization.EnumMember]
		Jobs_GetOutputFile = 26,
		[System.Runtime.Serialization.EnumMember]
		EventsTemplates_InsertTemplate = 27,
		[System.Runtime.Serialization.EnumMember]
		EventsTemplates_UpdateTemplate = 28,
		[System.Runtime.Serialization.EnumMember]
		EventsTemplates_DeleteTemplate = 29,
		[System.Runtime.Serialization.EnumMember]
		EventsTemplates_GetTemplate = 30,
		/// <summary>
		/// DATABASE_UpdateLastDatabaseStatus is 31 here and 3 in the server OperationRequestType,
		/// and DATABASE_GetDatabaseStatistics is 32 here against 4, so a value forwarded between
		/// the two enums keeps its meaning only when mapped by name.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		DATABASE_UpdateLastDatabaseStatus = 31,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_GetDatabaseStatistics = 32,
		// Names the server and other parts use.
		AddTemplate = 33,
		/// <summary>
		/// Members from AddTemplate at 33 onward lack EnumMember and sit outside the data contract.
		/// ModifyTemplate at 34 is a separate value from EventsTemplates_UpdateTemplate at 28, just
		/// as AddTemplate is from EventsTemplates_InsertTemplate at 27.
		/// </summary>
		ModifyTemplate = 34,
		DeleteTemplate = 35,
		GetTemplate = 36,
		AddTask = 37,
		DeleteTask = 38,
		PauseTask = 39,
		ResumeTask = 40,
		SetTaskData = 41,
		AttachTo = 42,
		DetachFrom = 43,
		SetProperties = 44,
		SetMapLocation = 45,
		GetDatabaseReport = 46,
		UpdateDatabaseStatus = 47,
		UpdateEventTemplate = 48,
		UpdateComponent = 49,
		AttachComponentToSite = 50,
		UpdateComponentCoordinates = 51,
		DetachComponentFromSite = 52,
		GetJobDetails = 53,
		CreateNewJob = 54,
		/// <summary>
		/// DeleteJob at 55, StopJob at 56 and RerunJob at 57 are distinct from Jobs_RemoveJob at
		/// 22, Jobs_StopJob at 24 and Jobs_TriggerJob at 23, and also from ServerOperation's
		/// DeleteJob at 12 and StopJob at 14.
		/// </summary>
		DeleteJob = 55,
		StopJob = 56,
		RerunJob = 57,
		GetTemplateData = 58,
		AddTemplateData = 59,
		DeleteTemplateData = 60,
		GetDatabaseOccupation = 61,
		ModifyEventJob = 62,
		RestartJob = 63,
		SetJobDescription = 64,
		SetJobParameters = 65,
		SetJobTrigger = 66,
		JobDeleteFromActiveJobs = 67,
		JobUpdate = 68,
		JobReAddToActiveJobs = 69,
		SetJobData = 70,
		SetScheduling = 71,
		UpdateJobDescription = 72,
		UpdateJobParams = 73,
		UpdateJobTrigger = 74,
		SuspendJob = 75,
		ModifyEffectiveOccurrence = 76,
		ResumeJob = 77,
		ModifyJobDetails = 78,
		UpdateComponents = 79,
		/// <summary>
		/// UpdateTrigger at 80 is the highest value, so 81 members cover 0–80 and Enum.IsDefined is
		/// true only in that range.
		/// </summary>
		UpdateTrigger = 80
  }
  #endregion

  #region SiteParameter Enum
	/// <summary>
	/// Numbering runs 0–77 with no gap, so default(SiteParameter) is Gen_PhysicalName at 0. The
	/// block comments group the marked members for reading only and do not reset the count.
	/// </summary>
	[System.Runtime.Serialization.DataContract]
	public enum SiteParameter : int
  {
    /*General*/
		[System.Runtime.Serialization.EnumMember]
		Gen_PhysicalName = 0,
		[System.Runtime.Serialization.EnumMember]
		Gen_VirtualName = 1,
		[System.Runtime.Serialization.EnumMember]
		Gen_Description = 2,
		[System.Runtime.Serialization.EnumMember]
		Gen_Version = 3,
		[System.Runtime.Serialization.EnumMember]
		Gen_Status = 4,
		[System.Runtime.Serialization.EnumMember]
		Gen_Type = 5,
		[System.Runtime.Serialization.EnumMember]
		Gen_Map = 6,

    /*ComponentsManager*/
		[System.Runtime.Serialization.EnumMember]
		ComponentManager_ServiceStatus = 7,
		[System.Runtime.Serialization.EnumMember]
		ComponentManager_CurrentOperation = 8,
		[System.Runtime.Serialization.EnumMember]
		ComponentManager_CurrentSubOperation = 9,
		[System.Runtime.Serialization.EnumMember]
		Components_AllComponentsList = 10,

		/*Database*/
		[System.Runtime.Serialization.EnumMember]
		DAL_DatabaseName = 11,
		[System.Runtime.Serialization.EnumMember]
		DAL_DataSourceName = 12,
		/// <summary>
		/// The Database block at 11–22 holds both DAL_ and DATABASE_ members.
		/// DAL_LastDatabaseStatus at 13 and DATABASE_LastDatabaseStatus at 20 are separate values,
		/// and both differ from the ServerParameter members of the same names at 32 and 39.
		/// </summary>
		[System.Runtime.Serialization.EnumMember]
		DAL_LastDatabaseStatus = 13,
		[System.Runtime.Serialization.EnumMember]
		DAL_DataSizeInDatabase = 14,
		[System.Runtime.Serialization.EnumMember]
		DAL_DataTimeInDatabase = 15,
		[System.Runtime.Serialization.EnumMember]
		DAL_AvailableDiskSpace = 16,
		[System.Runtime.Serialization.EnumMember]
		DAL_DatabaseVersion = 17,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_TimeOfLastGoodDatabaseConnection = 18,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_TimeOfLastDatabaseConnectionError = 19,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_LastDatabaseStatus = 20,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_DataMaxSizeInDatabase = 21,
		[System.Runtime.Serialization.EnumMember]
		DATABASE_LimitDataSizeInDatabase = 22,

		/*Jobs*/
		[System.Runtime.Serialization.EnumMember]
		Jobs_AssignedJobsStatus = 23,
		[System.Runtime.Serialization.EnumMember]
		Jobs_AvailableJobsTypes = 24,
		[System.Runtime.Serialization.EnumMember]
		Jobs_AvailableEvents = 25,

		/*PQDIFExplorer*/
		[System.Runtime.Serialization.EnumMember]
		PQDIF_SupportedParamsList = 26,

		/*EventsTemplates*/
		[System.Runtime.Serialization.EnumMember]
		EventsTemplates_GetAllTemplates = 27,
		[System.Runtime.Serialization.EnumMember]
		Reports_GetAllReports = 28,
		// Names the server and other parts use.
		IsOn = 29,
		/// <summary>
		/// Like IsOn at 29 above, every member from here to 77 lacks EnumMember and sits outside
		/// the data contract.
		/// </summary>
		InterfaceVersion = 30,
		HeartbeatInterval = 31,
		IndividualDataIntegrity = 32,
		GeneratedParameters = 33,
		/// <summary>
		/// VirtualName at 34, Gen_VirtualName at 1 and SiteVirtualName at 62 are three distinct
		/// members, while ServerParameter uses 146 and 4 for its VirtualName and Gen_VirtualName.
		/// </summary>
		VirtualName = 34,
		Jobs = 35,
		SiteName = 36,
		Map = 37,
		SiteJobs = 38,
		SiteJobAvailableEvents = 39,
		SiteJobAvailableTypes = 40,
		SiteEventTemplates = 41,
		SiteReports = 42,
		PhysicalName = 43,
		ComponentAppVersion = 44,
		ComponentDescription = 45,
		AlarmState = 46,
		BackgroundForeground = 47,
		ComponentIcon = 48,
		ComponentOpenColor = 49,
		ComponentOpenChildrenColor = 50,
		ComponentClosedColor = 51,
		ComponentIPAddress = 52,
		ComponentGPSLatitude = 53,
		ComponentGPSLongitude = 54,
		InternalPollsInMinutes = 55,
		TimeSyncError = 56,
		SiteEventTemplatesDetails = 57,
		Components = 58,
		MapImage = 59,
		SoundCard_MapScreen = 60,
		SiteDatabaseIsOffline = 61,
		SiteVirtualName = 62,
		SiteDescription = 63,
		SiteCurrentVersion = 64,
		SiteLogicalDbVersion = 65,
		DatabaseStatus = 66,
		ServiceStatus = 67,
		DatabaseSize = 68,
		TotalFreeSpace = 69,
		IsTotalFreeSpaceOnDisk = 70,
		FreeSpaceOnDisk = 71,
		DatabaseVersion = 72,
		DatabaseEngine = 73,
		CurrentOperationStatus = 74,
		Name = 75,
		DatabaseServerName = 76,
		/// <summary>
		/// DatabaseName at 77 is the highest value, giving 78 members. ServerParameter.DatabaseName
		/// is 104, so an integer cast between the two parameter enums does not carry this name.
		/// </summary>
		DatabaseName = 77
  }
  #endregion
}
