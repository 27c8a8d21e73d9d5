/*
 * Defines the numeric code sets for events, event filters, limits, segmentation, phases,
 * measurements and references as enums with no behaviour. Most fix their width as ushort or byte,
 * and a few use the default int. Many enums have a leading block of members followed by a further
 * block after a 'Names the server and other parts use' comment. Names in that second block often
 * repeat earlier ones with other case or spelling, but each has its own number. Many leading
 * members carry a LocalizedDescription key and caption, and the measurement enum also tags members
 * with a Type quantity string; both are attribute data, readable only through reflection.
 */
using System;
using System.Threading.Tasks;

using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Events.Enums
{
	#region EventTypesEnum

	/// <summary>
	/// Numbering starts at 1, so default(EventTypesEnum), or any zero-initialized field of this
	/// type, holds 0, which matches no named member. As a ushort the type can store 0 to 65535, but
	/// only 1 to 4 have names.
	/// </summary>
	public enum EventTypesEnum : ushort
	{
		[LocalizedDescription("Investigation_Wizard_SelectChartDisplayType_SystemEvents_Caption", "System")]
		EVENT_TYPE_SYSTEM = 1,
		[LocalizedDescription("Investigation_Wizard_SelectChartDisplayType_PQEvents_Caption", "Power Quality")]
		EVENT_TYPE_POWER_QUALITY = 2,
		[LocalizedDescription("Investigation_Wizard_SelectChartDisplayType_IOEvents_Caption", "Digital I/O, Analog I/O and Relay")]
		EVENT_TYPE_IO = 3,
		[LocalizedDescription("Investigation_Wizard_SelectChartDisplayType_CustomEvents_Caption", "Custom")]
		EVENT_TYPE_CUSTOM = 4
	}

	#endregion // EventTypesEnum

	#region EventClassEventConfigEnum

	/// <summary>
	/// Values run from 0 to 65 without a gap, so every stored number in that range maps to exactly
	/// one member. Only 0 to 13 carry a LocalizedDescription; a caption lookup on 14 or higher
	/// finds no attribute to read.
	/// </summary>
	public enum EventClassEventConfigEnum : ushort
	{
		[LocalizedDescription("Common_EventClass_DIP", "Dip")]
		EVENT_CLASSIFICATION_DIP = 0,
		[LocalizedDescription("Common_EventClass_SWELL", "Swell")]
		EVENT_CLASSIFICATION_SWELL = 1,
		[LocalizedDescription("Common_EventClass_INTERRUPTION", "Interruption")]
		EVENT_CLASSIFICATION_INTERRUPTION = 2,
		[LocalizedDescription("Common_EventClass_RVC", "RVC")]
		EVENT_CLASSIFICATION_RVC = 3,
		[LocalizedDescription("Common_EventClass_TRANSIENT", "Transient")]
		EVENT_CLASSIFICATION_TRANSIENT = 4,
		[LocalizedDescription("Common_EventClass_POSITIVE_TRANSIENT", "Positive transient")]
		EVENT_CLASSIFICATION_POSITIVE_TRANSIENT = 5,
		[LocalizedDescription("Common_EventClass_NOTCH", "Notch")]
		EVENT_CLASSIFICATION_NOTCH = 6,
		[LocalizedDescription("Common_EventClass_DigitalInput", "Digital input")]
		EVENT_CLASSIFICATION_DI = 7,
		[LocalizedDescription("Common_EventClass_CURRENT_HARMONIC_DISTORTION", "Current harmonic distortion")]
		EVENT_CLASSIFICATION_CURRENT_HARMONIC_DISTORTION = 8,
		[LocalizedDescription("Common_EventClass_CURRENT_THD", "Current THD")]
		EVENT_CLASSIFICATION_CURRENT_THD = 9,
		[LocalizedDescription("Common_EventClass_CURRENT_TDD", "Current TDD")]
		EVENT_CLASSIFICATION_CURRENT_TDD = 10,
		[LocalizedDescription("Common_EventClass_Custom", "Custom event")]
		EVENT_CLASSIFICATION_CUSTOM = 11,
		[LocalizedDescription("Common_EventClass_Aggregated", "Aggregated event")]
		EVENT_CLASSIFICATION_AGGREGATED = 12,
		[LocalizedDescription("Common_EventClass_OSCILATION", "Oscilation event")]
		EVENT_CLASSIFICATION_OSCILATION = 13,
		// Names the server and other parts use.
		回路跌落 = 14,
		供电电压跌落 = 15,
		直流暂升 = 16,
		直流暂降 = 17,
		短时中断 = 18,
		电压暂升 = 19,
		电压暂降 = 20,
		瞬变 = 21,
		/// <summary>
		/// Three members spell RVC with different case or prefix yet hold different numbers:
		/// EVENT_CLASSIFICATION_RVC is 3, RVC is 22 and rvc is 59. A comparison by number therefore
		/// matches only one of them.
		/// </summary>
		RVC = 22,
		门槛窗 = 23,
		自定义门槛窗 = 24,
		限制电压 = 25,
		Dip_Swell = 26,
		Dip = 27,
		OverDeviationDip = 28,
		Interruption = 29,
		Swell = 30,
		Transient_Oscilation = 31,
		Transient_Peak = 32,
		TransientRMS = 33,
		LongRMSVariation = 34,
		AggEvent = 35,
		InRushEvent = 36,
		/// <summary>
		/// DIP (37) and Dip (27), like Sag (41) and sag (52), differ only by letter case. C# keeps
		/// them as separate members with separate values, so only a case-sensitive name lookup can
		/// tell them apart.
		/// </summary>
		DIP = 37,
		Overvoltage = 38,
		Undervoltage = 39,
		Voltage_Dip = 40,
		Sag = 41,
		UndefinedEvent = 42,
		ChangeInIndependentMeasurements = 43,
		HarmonicVoltage = 44,
		HarmonicCurrent = 45,
		Interharmonic = 46,
		PqEvent = 47,
		Custom = 48,
		MnVoltage_NOT2 = 49,
		MnVoltage_NOT3 = 50,
		MnVoltage_NOT4 = 51,
		sag = 52,
		swell = 53,
		interruption = 54,
		lowFreqePhenomena = 55,
		highFreqePhenomena = 56,
		transientOscillation = 57,
		transientImpulse = 58,
		rvc = 59,
		rcm = 60,
		unbaland = 61,
		freqeuncyDeviation = 62,
		customEvent = 63,
		customEventRMS = 64,
		eventAggregation = 65
	}

	#endregion // EventClassEventConfigEnum

	#region EventConfigurationStageEnum

	/// <summary>
	/// The first four stages are 0 to 3, and a second set of stage names follows from 4 to 8.
	/// PREDETECT is 0 while Predetection is 8, and ACTIVATE is 1 while Activation is 5, so a test
	/// against one number does not match its look-alike.
	/// </summary>
	public enum EventConfigurationStageEnum : ushort
	{		
		PREDETECT = 0,
		ACTIVATE = 1,
		DEACTIVATE = 2,
		CANCEL = 3,
		// Names the server and other parts use.
		Prtrigger = 4,
		Activation = 5,
		Deactivation = 6,
		Cancelling = 7,
		Predetection = 8
	}

	#endregion // EventConfigurationStageEnum

	#region EventCreatingStatusEnum

	/// <summary>
	///  of AV Core enums
	/// </summary>
	public enum EventCreatingStatusEnum : Byte
	{
		/// <summary>
		/// EventUndefined is 0, so an unset byte field reads as EventUndefined rather than as
		/// enabled or disabled. EventDisabled (2) and Disabled (4) are distinct values.
		/// </summary>
		EventUndefined = 0,
		EventEnabled = 1,
		EventDisabled = 2,
		// Names the server and other parts use.
		Active = 3,
		Disabled = 4,
		GraphSystemEvent = 5
	}

	#endregion // EventCreatingStatusEnum

	#region EventDetectionTimeFormatEnum

	/// <summary>
	/// of AV Core enums
	/// </summary>
	public enum EventDetectionTimeFormatEnum : Byte
	{
		TIME_IN_NSEC = 0,    // Time of event detection is given as absolute time in nano-seconds. 
		TIME_IN_INTERVAL = 1, // Time of event detection is given as an offset to 'Event Trigger Time'. 
		// Names the server and other parts use.
		TimeFormatState = 2,
		PQSPACE_TICKS = 3,
		MICORSECONDS = 4
	}

	#endregion // EventDetectionTimeFormatEnum

	#region EventGeneratorName

	/// <summary>
	/// No underlying type is given, so the enum is int-backed, and System, being 0, is the default
	/// value.
	/// </summary>
	public enum EventGeneratorName
	{
		System = 0,
		Device = 1
	}

	#endregion // EventGeneratorName

	#region EventLogicOperatorEnum

	/// <summary>
	/// Members 0 to 6 each name a pairing of operands A and B, spelled out by the inline comments.
	/// Members 7 to 10 follow without captions. NONE is 10, not 0, so a zeroed field reads as AOnly
	/// rather than as NONE.
	/// </summary>
	public enum EventLogicOperatorEnum : byte
	{
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_AOnly", "Only")]
		AOnly = 0,   //A Only,
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_BOnly", "B Only")]
		BOnly = 1,   //B Only,
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_AAndB", "And")]
		AAndB = 2,   //A And B,
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_AOrB", "A Or B")]
		AOrB = 3,   //A Or B,
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_ANotB", "A Not B")]
		ANotB = 4,   //A Not B,
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_BNotA", "B Not A")]
		BNotA = 5,   //B Not A,
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_AXorB", "A Xor B")]
		AXorB = 6,    //A Xor B	   
		// Names the server and other parts use.
		AndNot = 7,
		OrNot = 8,
		XOR = 9,
		NONE = 10
	}

	#endregion // EventLogicOperatorEnum

	#region EventNotOperatorEnum

	/// <summary>
	/// Not is 0 and Yes is 1, so a zeroed field means Not. There (2) and NotThere (3) are separate
	/// values, not aliases of Yes and Not.
	/// </summary>
	public enum EventNotOperatorEnum : byte
	{
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_Not", "Not")]
		Not = 0,
		[LocalizedDescription("Setup_CreateEvent_LogicOperator_Yes", "   ")]
		Yes = 1,
		// Names the server and other parts use.
		There = 2,
		NotThere = 3
	}

	#endregion // EventNotOperatorEnum

	#region EventPhaseTypeEnum

	/// <summary>
	/// of AV Core enums
	/// </summary>
	public enum EventPhaseTypeEnum : Byte
	{
		AccordingToSpecified = 0,
		AllPhasesOfSameType = 1,
		SingleAndDifferentialSeperately = 2,
		SingleAndDifferentialSeperatelyMatchPhase = 3,
		OnlySinglePhase = 4,
		OnlyDifferntialPhase = 5,
		OnlyVoltage = 6,
		OnlyCurrent = 7,
		// Names the server and other parts use.
		DifferentPhases = 8,
		SetContainingOne = 9,
		ThreePhase = 10,
		OneTwoThreePhase1 = 11,
		OneTwoThreePhase2 = 12,
		OneTwoThreePhase3 = 13,
		OneOtherPhase = 14,
		OtherPhase = 15,
		SetContainingAll = 16,
		PositiveNegativeZeroSequence1 = 17,
		LogicWiseSelection = 18
	}

	#endregion // EventPhaseTypeEnum

	#region EventSeverity

	// Placeholders for future, don't change it
	public enum EventSeverity : byte
	{
		/// <summary>
		/// Numbers rise with severity and leave gaps (0, 30, 60, 120, 200), so a numeric comparison
		/// such as severity &gt;= Warning follows the listed order. Critical, at 201, sorts just
		/// above Fatal. As a byte the type can hold up to 255, but only these six values are named.
		/// </summary>
		Debug = 0,
		Info = 30,
		Warning = 60,
		Error = 120,
		Fatal = 200,
		// Names the server and other parts use.
		Critical = 201
	}

	#endregion // EventSeverity

	#region EventsPhasesEnum

	/// <summary>
	/// PH1 through PH31 each occupy one bit (1, 2, 4 up to 128), so they can be combined with | and
	/// tested with &amp;; for example, PH1 | PH2 | PH3 is 7. From 129 on the values are plain
	/// consecutive numbers, not bits: G is 129, the same bit pattern as PH1 | PH31. With no [Flags]
	/// attribute, ToString on PH1 | PH31 returns "G", and on 7 it returns "7". For the later
	/// members, only an equality test singles out one member.
	/// </summary>
	public enum EventsPhasesEnum : byte
	{
		PH1 = 1,
		PH2 = 2,
		PH3 = 4,
		NE = 8,
		GND_FREQUENCY = 16,
		PH12 = 32,
		PH23 = 64,
		PH31 = 128,
		// Names the server and other parts use.
		G = 129,
		A = 130,
		B = 131,
		C = 132,
		N = 133,
		AN = 134,
		BN = 135,
		CN = 136,
		VG = 137,
		VRS = 138,
		VST = 139,
		VTR = 140,
		VR = 141,
		VS = 142,
		VT = 143,
		PhaseA = 144,
		PhaseB = 145,
		PhaseC = 146,
		Ground = 147,
		Bus = 148,
		PhaseA_B = 149,
		PhaseB_C = 150,
		PhaseA_C = 151,
		PhaseA_B_C = 152,
		NotInPhase = 153,
		L1 = 154,
		L2 = 155,
		L3 = 156,
		PhaseN = 157,
		PhaseAVsB = 158,
		PhaseBVsC = 159,
		PhaseCVsA = 160,
		PhaseG = 161
	}

	#endregion // EventsPhasesEnum

	#region EventTransientTypeEnum

	/// <summary>
	/// The enum is int-backed. Transient (0) and Notch (1) carry captions; 2 to 5 carry none, so a
	/// display lookup on them finds no LocalizedDescription.
	/// </summary>
	public enum EventTransientTypeEnum
	{
		[LocalizedDescription("Setup_CreateEvent_TransientType_Transient", "Transient")]
		Transient = 0,
		[LocalizedDescription("Setup_CreateEvent_TransientType_Notch", "Notch (Negative transient)")]
		Notch = 1,
		// Names the server and other parts use.
		Overvoltage = 2,
		Level_1_A = 3,
		Level_1_A1 = 4,
		FirstHalfCycle = 5
	}

	#endregion // EventTransientTypeEnum

	#region FilterFieldValueType

	/// <summary>
	/// Only two values exist, and a zeroed field means Single.
	/// </summary>
	public enum FilterFieldValueType : byte
	{
		Single = 0,
		Range = 1
	}

	#endregion // FilterFieldValueType

	#region FilterTypeEnum

	/// <summary>
	/// Numbering starts at 1, so 0 is unnamed, and a zeroed field matches no filter type. The same
	/// idea appears under several numbers, for example CLASS 4, EventClass 24 and ClassFilter 43,
	/// or FEEDERS 13, Feeder 22, FEEDER 29 and FeederFilter 39. A switch on one of these values
	/// does not cover the others.
	/// </summary>
	public enum FilterTypeEnum : byte
	{
		CONFIG_ID = 1,
		DEVICE_INDEX = 2,
		DURATION = 3,
		CLASS = 4,
		USER_TAG = 5,
		SEVERITY = 6,
		DEVIATION = 7,
		CHANNELS = 8,
		PHASES = 9,
		SYSTEM_INDEX = 10,
		OBJECT_ID = 11,
		NETWORKS = 12,
		FEEDERS = 13,
		EVENT_STATUS = 14,
		GENERATED_BY = 15,
		START_EVENT = 16,
		IS_AGGREGATED = 17,
		// Names the server and other parts use.
		ChannelVoltageChannels = 18,
		DurationMilliseconds = 19,
		EventAssociatedProfileID = 20,
		AffectedPhase = 21,
		Feeder = 22,
		Network = 23,
		EventClass = 24,
		EventStatusIndex = 25,
		EventGeneratedBy = 26,
		Channel = 27,
		EVENT_CONFIG_ID = 28,
		FEEDER = 29,
		NETWORK = 30,
		Devaition = 31,
		ConfigurationID = 32,
		EventIndex = 33,
		ChannelFilter = 34,
		DeviationFilter = 35,
		DurationFilter = 36,
		ConfigIDFilter = 37,
		UserTagFilter = 38,
		FeederFilter = 39,
		NetworkFilter = 40,
		StartEventFilter = 41,
		IsAggregatedFilter = 42,
		ClassFilter = 43,
		SeverityFilter = 44,
		SystemIndexFilter = 45,
		DeviceIndexFilter = 46,
		EventStatusFilter = 47,
		GeneratedByFilter = 48,
	}

	#endregion // FilterTypeEnum

	#region GenerateByEnum

	/// <summary>
	/// MeasuringDevice is 0, so an unset value reads as generated by the measuring device. Several
	/// names differ only in case and are distinct values: DEVICE 13 and Device 24, SERVER 14 and
	/// Server 17. FENROBEX is 7 here but 3 in EventSourceEnum, so a cast between the two enums does
	/// not carry that member over.
	/// </summary>
	public enum GeneratedByEnum : byte
	{
		[LocalizedDescription("Common_GENERATED_BY_DEVICE", "Measuring device")]
		MeasuringDevice = 0,
		[LocalizedDescription("Common_GENERATED_BY_SERVER", "PQ Server")]
		PQServer = 1,
		[LocalizedDescription("Common_GENERATED_BY_DEVICE_G5", "G5")]
		Device_G5 = 2,
		[LocalizedDescription("Common_GENERATED_BY_DEVICE_PURE_3_PHASE", "Pure 3 phase")]
		Device_Pure_3_Phase = 3,
		[LocalizedDescription("Common_GENERATED_BY_DEVICE_PURE_SINGLE_PHASE", "Pure single phase")]
		Device_Pure_Single_Phase = 4,
		/// <summary>
		/// NotCalculated has no LocalizedDescription, unlike the five members before it, so a
		/// caption lookup for 5 has no attribute to read.
		/// </summary>
		NotCalculated = 5,
		// Names the server and other parts use.
		System = 6,
		FENROBEX = 7,
		Compliance = 8,
		Manual = 9,
		FENROBEXCommon = 10,
		Analytics = 11,
		Handler = 12,
		DEVICE = 13,
		SERVER = 14,
		NOT_VALUABLE = 15,
		UA_SERVER = 16,
		Server = 17,
		FENROBEXComputedConfig = 18,
		NoCustomerEvent = 19,
		Calculated = 20,
		Detected = 21,
		SystemAndUsers = 22,
		Trigger = 23,
		Device = 24,
		BinningConditionFilter = 25,
		User = 26,
		Software = 27,
		UTE = 28,
		ControlSignaling = 29
	}

	#endregion // GenerateByEnum

	#region EventLogSeverity

	/// <summary>
	/// This enum is int-backed, and its numbers match neither EventSeverity nor LogEventLevelEnum.
	/// Warning is 1 here, 60 in EventSeverity and 3 in LogEventLevelEnum, so a cast between these
	/// types does not keep the level.
	/// </summary>
	public enum EventLogSeverity
	{
		[LocalizedDescription("System_EventLogSeverity_Info", "Information")]
		Info = 0,
		[LocalizedDescription("System_EventLogSeverity_Warning", "Warning")]
		Warning = 1,
		[LocalizedDescription("System_EventLogSeverity_Error", "Error")]
		Error = 2,
		[LocalizedDescription("System_EventLogSeverity_None", "Not defined")]
		None = 3,
		// Names the server and other parts use.
		AppInfo = 4,
		Debug = 5,
		Alert = 6,
		Critical = 7,
		Informational = 8,
		Emergency = 9,
		Notice = 10,
		PQZ_EVTLOG_SEVERITY_INFO = 11,
		PQZ_EVTLOG_SEVERITY_WARNING = 12,
		PQZ_EVTLOG_SEVERITY_ERROR = 13,
		PQZ_EVTLOG_SEVERITY_DEBUG = 14,
		NORMAL = 15,
		Events = 16,
		Logging = 17
	}

	#endregion // EventLogSeverity

	#region EventSourceEnum

	/// <summary>
	/// of AV Core enums
	/// </summary>
	public enum EventSourceEnum : Byte
	{
		/// <summary>
		/// Unknown is 0 and is therefore the default for an unset source.
		/// </summary>
		Unknown = 0,
		Upstream = 1,
		DownStream = 2,
		FENROBEX = 3
	}

	#endregion // EventSourceEnum

	#region EventStatusEnum

	/// <summary>
	/// of AV Core enums
	/// </summary>
	public enum EventStatusEnum : Byte
	{
		/// <summary>
		/// New is 0, so a record with no status set reads as New. Names that differ only in case
		/// are separate values: ACTIVE is 5 and Active is 9, InProgress is 12 and Inprogress is 19,
		/// None is 14 and NONE is 22.
		/// </summary>
		New = 0,
		Open = 1,
		Closed = 2,
		// Names the server and other parts use.
		Start = 3,
		Exception = 4,
		ACTIVE = 5,
		Unmarked = 6,
		Unacknowledged = 7,
		Pending = 8,
		Active = 9,
		Initial = 10,
		Assumption = 11,
		InProgress = 12,
		UNACCEPTED_EVENT_OBJECT = 13,
		None = 14,
		Unread = 15,
		Reported = 16,
		Unknown = 17,
		Message = 18,
		Inprogress = 19,
		NOT_READY = 20,
		Success = 21,
		NONE = 22,
		Done = 23,
		NoExceptionFound = 24,
		NoStatus = 25,
		NA = 26,
		DisturbanceInitiated = 27,
		InsideInterest = 28
	}

	#endregion // EventStatusEnum

	#region KeywordTagEnum

	public enum KeywordTagEnum : byte
	{
		/// <summary>
		/// Values run from 1 to 16 without gaps, and 0 has no name.
		/// </summary>
		FTPFetcher = 1,
		Downloading = 2,
		DeviceFolder = 3,
		DataCoordinator = 4,
		FileParsing = 5,
		SummariesProcess = 6,
		Notifications = 7,
		Task = 8,
		StartupAndShutdown = 9,
		Request = 10,
		Configuration = 11,
		Database = 12,
		MathProcessor = 13,
		Security = 14,
		ComponentManager = 15,
		Comunication = 16
	}

	#endregion // KeywordTagEnum

	#region LimitEnum

	public enum LimitTypeEnum : byte
	{
		/// <summary>
		/// Only the first four members have explicit numbers. Each later member takes the previous
		/// value plus one, so MaximumEvents is 4, MinimumEvents is 5, AscFirst is 6 and Count, the
		/// last, is 56. Inserting or moving a member anywhere after EachFilter shifts the number of
		/// every member that follows it.
		/// </summary>
		TIME_DESC = 0,
		TIME_ASC = 1,
		None = 2,
		EachFilter = 3,
		MaximumEvents,
		MinimumEvents,
		// Names the server and other parts use.
		AscFirst,
		DescLast,
		Random,
		Top,
		Last,
		FIRST_OCCURED,
		LAST_OCCURED,
		/// <summary>
		/// UNLIMITED works out to 13, while Unlimited further down works out to 30. The two differ
		/// only by case and are separate values.
		/// </summary>
		UNLIMITED,
		Before,
		After,
		NewestToOldest,
		OldestToNewest,
		FirstEvents,
		LastEvents,
		NewestEvents,
		OldestEvents,
		Latest,
		MaximalCount,
		UpperLimit,
		AfterSystemIndex,
		History_Data_Base_Calc,
		TopCount,
		TopHighestSeverityEvents,
		FirstNEventsByStartDate,
		Unlimited,
		Amount,
		NoLimits,
		First,
		Exact,
		Ascending,
		Descending,
		FirstXEvents,
		LastXEvents,
		AllRecords,
		Down,
		Up,
		Nothing,
		Beginning,
		End,
		NoLimitation,
		EntireEvents,
		TILL,
		EventsStartCanExceedEndTime,
		FixLimitInconclusive,
		PerClass,
		NumberOfRecords,
		_MinLimit,
		XAmount,
		XAmountPerComp,
		FromBeginning,
		Count
	}

	#endregion // LimitEnum

	#region LogEventLevelEnum

	/// <summary>
	/// Values run from 1 to 5 with no zero member, so default(LogEventLevelEnum) is 0, not Debug.
	/// </summary>
	public enum LogEventLevelEnum : byte
	{
		Debug = 1,
		Info = 2,
		Warning = 3,
		Error = 4,
		Fatal = 5
	}

	#endregion // LogEventLevelEnum

	#region LogicBetweenEventsEnum

	/// <summary>
	/// Or is 1, so a zeroed field holds no named operator. And (2) and AndOperator (3) are distinct
	/// values.
	/// </summary>
	public enum LogicBetweenEventsEnum : byte
	{
		Or = 1,
		And = 2,
		// Names the server and other parts use.
		AndOperator = 3,
		IndependentOrCase = 4,
		IndependentAndCase = 5,
		Addition = 6,
		Multiplication = 7
	}

	#endregion // LogicBetweenEventsEnum

	#region PhaseMeasurementEnum

	public enum PhaseMeasurementWithDuplicationsEnum : byte
	{
		// Voltages
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV1N", "V1N")]
		UV1N = 1,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV2N", "V2N")]
		UV2N = 2,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV3N", "V3N")]
		UV3N = 3,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UVN", "VN")]
		UVN = 4,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV1G", "V1G")]
		UV1G = 5,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV2G", "V2G")]
		UV2G = 6,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV3G", "V3G")]
		UV3G = 7,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV12", "V12")]
		UV12 = 8,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV23", "V23")]
		UV23 = 9,
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV31", "V31")]
		UV31 = 10,

		// Currents
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UI1", "I1")]
		UI1 = 11,
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UI2", "I2")]
		UI2 = 12,
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UI3", "I3")]
		UI3 = 13,
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UIN", "IN")]
		UIN = 14,
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UIG", "IG")]
		UIG = 15,
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UI12", "I12")]
		UI12 = 16,
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UI23", "I23")]
		UI23 = 17,
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UI31", "I31")]
		UI31 = 18,

		// Frequency
		[FENROBEX.Data.Common.Attributes.Type("Freq")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UFrequency", "Frequency")]
		UFREQUENCY = 19,         

		// DC
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UVDC", "VDC")]
		UVDC = 20,         
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UIDC", "IDC")]
		UIDC = 21,

		// Auxiliary
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UIAUX", "I Auxiliary")]
		UIAUX = 22,

		// Power
		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UP1", "1")]
		UP1 = 50,
		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UP2", "2")]
		UP2 = 51,
		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UP3", "3")]
		UP3 = 52,
		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UPN", "N")]
		UPN = 53,
		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UP12", "12")]
		UP12 = 54,
		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UP23", "23")]
		UP23 = 55,
		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UP31", "31")]
		UP31 = 56,

		//Unbalance
		[FENROBEX.Data.Common.Attributes.Type("Line")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UL1", "L1")]
		UL1 = 57,
		[FENROBEX.Data.Common.Attributes.Type("Line")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UL2", "L2")]
		UL2 = 58,
		[FENROBEX.Data.Common.Attributes.Type("Line")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UL3", "L3")]
		UL3 = 59,
		[FENROBEX.Data.Common.Attributes.Type("Line")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_ULN", "LN")]
		ULN = 60,
		[FENROBEX.Data.Common.Attributes.Type("Line")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UL12", "L12")]
		UL12 = 61,
		[FENROBEX.Data.Common.Attributes.Type("Line")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UL23", "L23")]
		UL23 = 62,
		[FENROBEX.Data.Common.Attributes.Type("Line")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UL31", "L31")]
		UL31 = 63,

		/// <summary>
		/// 64 to 67 hold one combined member per quantity, in the same Voltage, Current, Power,
		/// Line order as the per-phase blocks above.
		/// </summary>
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UV123", "V123")]
		UV123 = 64,

		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UI123", "I123")]
		UI123 = 65,

		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UP123", "Total")]
		UP123 = 66,

		[FENROBEX.Data.Common.Attributes.Type("Line")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UL123", "L123")]
		UL123 = 67,


		//Leakages
		[FENROBEX.Data.Common.Attributes.Type("Voltage")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UVLEAK", "V Leakage")]
		UVLEAK = 80,
		[FENROBEX.Data.Common.Attributes.Type("Current")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UILEAK", "I Leakage")]
		UILEAK = 81,
		[FENROBEX.Data.Common.Attributes.Type("Power")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_UPDC", "DC")]
		UPDC = 82,

		/// <summary>
		/// These three group members carry a LocalizedDescription but no Type attribute, as do the
		/// members from 208 on. Code that reads the Type attribute gets nothing for them.
		/// </summary>
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_AllDupications", "All voltages and currents")]
		AllDuplications = 205,
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_VoltagesDuplications", "All voltages")]
		VoltagesDuplications = 206,
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_CurrentsDuplications", "All currents")]
		CurrentsDuplications = 207,
		/// <summary>
		/// None is the only member whose Type is Unknown.
		/// </summary>
		[FENROBEX.Data.Common.Attributes.Type("Unknown")]
		[LocalizedDescription("Common_Measurements_PhaseMeasurementEnum_None", "None")]
		None = 255,
		// Names the server and other parts use.
		AB = 208,
		BC = 209,
		ABN = 210,
		AVERAGE_ALL = 211,
		NETWORK = 212,
		SUM = 213,
		First_Phase_Duration = 214,
		Second_Phase_Duration = 215,
		Third_Phase_Duration = 216
	}

	#endregion // PhaseMeasurementEnum

	#region ReferenceTypeEnum

	/// <summary>
	/// of AV Core enums
	/// </summary>
	public enum ReferenceTypeEnum : Byte
	{
		/// <summary>
		/// NoReference is 0, so an unset byte field means no reference. Look-alike names hold
		/// separate numbers: PreviuosInterval is 5 and PreviousInterval is 29, Configuration is 2
		/// and Config is 10, NoReference is 0 and None is 43.
		/// </summary>
		NoReference = 0,      // No Reference 
		Nominal = 1,          // Nominal
		Configuration = 2,    // Configuration
		ParamCode = 3,        // ParamCode
		UserDefined = 4,      // User
		PreviuosInterval = 5, // PreviuosInterval
		Avg = 6,              // AVG
		IIR = 7,               // IIR
		// Names the server and other parts use.
		Moder = 8,
		Scope = 9,
		Config = 10,
		Threshold = 11,
		SlidingReference = 12,
		DeclaredReference = 13,
		PrevEvent = 14,
		AvgBeforeEvent = 15,
		AvgAfterEvent = 16,
		PercentOfCurrentValue = 17,
		AvgCycleTable = 18,
		AvgWeeklyTable = 19,
		Ar = 20,
		Ref = 21,
		MsrPrmRef_Nominal = 22,
		QuantityAndPhase = 23,
		QuantityOrPhases = 24,
		TwoQuantitiesOrPhases = 25,
		AverageQuantityAndPhase = 26,
		AverageQuantityOrPhases = 27,
		PercentConfigurationValue = 28,
		PreviousInterval = 29,
		NominalVoltage = 30,
		OtherMeasurementParameter = 31,
		SameMeasurementParameter = 32,
		ZeroAsBaseInAbsoluteVal = 33,
		AvgOfLastNSamplesInCycleWithRealValues = 34,
		AvgOfLastNSamplesInCycleWithAvgEvenIsMissingValue = 35,
		mvAbsolute = 36,
		FromUserDefinedVal = 37,
		FromCurrentConfVal = 38,
		FromHoursBackConfVal = 39,
		FromLocationRefMeasurement = 40,
		FromCurrentMeasurementAvg = 41,
		FromCurrentMeasurement = 42,
		None = 43,
		Rated = 44
	}

	#endregion // ReferenceTypeEnum

	#region ReferenceValueTypeEnum

	/// <summary>
	/// Four numbers line up with ReferenceTypeEnum: Nominal 1, UserDefined 4, PreviousInterval 5
	/// and Average 6 sit where Nominal, UserDefined, PreviuosInterval and Avg sit there, so a cast
	/// keeps those four. From 7 on the two types diverge: 7 is MovingAverage here and IIR there.
	/// There is no 0 member.
	/// </summary>
	public enum ReferenceValueTypeEnum : byte
	{
		[LocalizedDescription("Setup_CreateEvent_ReferenceValueType_Nominal", "Nominal")]
		Nominal = 1,
		/// <summary>
		/// UserDefined has no LocalizedDescription, unlike the other three leading members.
		/// </summary>
		UserDefined = 4,
		[LocalizedDescription("Setup_CreateEvent_ReferenceValueType_Average", "Average")]
		Average = 6,
		/// <summary>
		/// PreviousInterval is declared after Average but holds the smaller number, so enumeration
		/// by value lists it first.
		/// </summary>
		[LocalizedDescription("Setup_CreateEvent_ReferenceValueType_PreviousInterval", "Previous sample")]
		PreviousInterval = 5,
		// Names the server and other parts use.
		MovingAverage = 7,
		AverageOfNSamples = 8,
		None = 9,
		PercentOfNominal = 10,
		RMS_1_2 = 11
	}

	#endregion // ReferenceValueTypeEnum

	#region SegmentationTypeEnum

	/// <summary>
	/// ByFENROBEXStandards and every member after it have no explicit number, so they take 4, 5 and
	/// so on in declaration order; StillAtRange is 5 and Both is 16. Adding or reordering a member
	/// shifts every later value.
	/// </summary>
	public enum SegmentationTypeEnum : byte
	{
		None = 0,
		Class = 1,
		Configuration_ID = 2,
		PQZYear = 3,
		ByFENROBEXStandards,
		// Names the server and other parts use.
		StillAtRange,
		UnSegmented,
		Compress,
		AllEvents,
		COUNT,
		Event,
		Latest,
		_NoSignificantDifferences,
		PQEvents,
		Segmented,
		TimeSegmentation,
		Both
	}

	#endregion // SegmentationTypeEnum

	#region SubEngineEnum

	public enum SubEngineEnum : byte
	{
		/// <summary>
		/// Generic is 0 and the default. Only 0 to 6 carry inline comments. Similar names are
		/// separate values: CurrnetDistortion is 5 and CurrentDistortion is 33, Imbalance is 37 and
		/// Unbalance is 38, Transient is 14 and PositiveTransient is 30.
		/// </summary>
		Generic = 0,
		RVC = 1,                // RVC
		WaveEnvelop = 2,        // Wave Env
		PositiveWaveEnvelop = 3,// Wave Env Up
		NegativeWaveEnvelop = 4,// Wave Env Down
		CurrnetDistortion = 5,   // Current Distortion
		Oscillation = 6,         // Oscillation
		// Names the server and other parts use.
		ValErrorVoltReference = 7,
		OscillationCapture = 8,
		NPlusOneEvent = 9,
		NPlusOneEventAtt = 10,
		VoltageDipComplexFlag = 11,
		RapidVoltageChange = 12,
		VoltageHighPattenComplexFlag = 13,
		Transient = 14,
		Omission = 15,
		Swell = 16,
		RSV = 17,
		IEEE519_CURRENT_DISTORTION_EVENTS = 18,
		RmsVariationCount = 19,
		Inrush = 20,
		Sag = 21,
		Regular = 22,
		EventEngineStandard = 23,
		EventEngineCoverer = 24,
		EventEnginePowerQualityEvents = 25,
		EventEngineVoltageFluctuation = 26,
		EventEngineFlickerEngine = 27,
		ReferenceAndOrRVC = 28,
		PhaseUnbalance = 29,
		PositiveTransient = 30,
		NegativeTransient = 31,
		TransientInterruption = 32,
		CurrentDistortion = 33,
		NonHarmonic = 34,
		Voltage = 35,
		Harmonic = 36,
		Imbalance = 37,
		Unbalance = 38,
		NEUnbalance = 39,
		Undercurrent = 40,
		Tripping = 41,
		Deviation = 42,
		Frequency = 43,
		FrequencyHigh = 44,
		FrequencyLow = 45,
		RMS = 46
	}

	#endregion // SubEngineEnum
}
