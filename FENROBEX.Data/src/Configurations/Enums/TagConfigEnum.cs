/*
 * Byte-backed codes for what a tag or channel carries, from phase voltages and currents to event
 * and wiring names. Members up to NotSet carry a localization key with default text and a
 * SortOrder number. U1 to I, and every member after NotSet, carry neither. Values 0 to 48 are
 * written out, the remaining names take implicit values 49 to 249, and NotSet sits apart at 255.
 */
using FENROBEX.Translator.Utils;
using FENROBEX.Data.Common.Attributes;


namespace FENROBEX.Data.Configurations.Enums
{
	/// <summary>
	/// The byte base caps every value at 255, so an implicit member pushed past 255 fails to
	/// compile; only 250 to 254 are still free below NotSet.
	/// </summary>
	public enum TagConfigEnum : byte
	{
		/// <summary>
		/// NotConfigured (0) and NotSet (255) share one localization key and the label N/A, so
		/// their display text alone does not tell them apart.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_TagConfigEnum_NotSet", "N/A")]
		[SortOrder(0)]
		NotConfigured = 0,

		/// <summary>
		/// SortOrder numbers run independently of the byte values: NotConfigured and V1N both have
		/// 0, and V12 (8) sorts at 4, ahead of V1G (5) at 7.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_TagConfigEnum_V1N", "V1N")]
		[SortOrder(0)]
		V1N = 1,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_V2N", "V2N")]
		[SortOrder(1)]
		V2N = 2,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_V3N", "V3N")]
		[SortOrder(2)]
		V3N = 3,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_VN", "VN")]
		[SortOrder(3)]
		VN = 4,

       [LocalizedDescriptionAttribute("Common_TagConfigEnum_V1G", "V1G")]
       [SortOrder(7)]
       V1G = 5,

       [LocalizedDescriptionAttribute("Common_TagConfigEnum_V2G", "V2G")]
       [SortOrder(8)]
       V2G = 6,

       [LocalizedDescriptionAttribute("Common_TagConfigEnum_V3G", "V3G")]
       [SortOrder(9)]
       V3G = 7,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_V12", "V12")]
		[SortOrder(4)]
		V12 = 8,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_V23", "V23")]
		[SortOrder(5)]
		V23 = 9,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_V31", "V31")]
		[SortOrder(6)]
		V31 = 10,

		/// <summary>
		/// Currents take SortOrder 21 to 31, which leaves 12 to 20 unused, so every voltage,
		/// including VLEAK at 10 and VDC at 11, has a lower SortOrder than any current.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_TagConfigEnum_I1", "I1")]
		[SortOrder(21)]
		I1 = 11,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_I2", "I2")]
		[SortOrder(22)]
		I2 = 12,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_I3", "I3")]
		[SortOrder(23)]
		I3 = 13,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_IN", "IN")]
		[SortOrder(24)]
		IN = 14,

       [LocalizedDescriptionAttribute("Common_TagConfigEnum_IG", "IG")]
       [SortOrder(29)]
       IG = 15,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_I12", "I12")]
		[SortOrder(26)]
		I12 = 16,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_I23", "I23")]
		[SortOrder(27)]
		I23 = 17,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_I31", "I31")]
		[SortOrder(28)]
		I31 = 18,

		/// <summary>
		/// FREQUENCY and Custom both take SortOrder 254, the highest below NotSet's 255.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_TagConfigEnum_FREQEUCY", "Frequency")]
		[SortOrder(254)]
		FREQUENCY = 19,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_ILEAK", "I Leak")]
		[SortOrder(25)]
		ILEAK = 20,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_VLEAK", "V Leak")]
		[SortOrder(10)]
		VLEAK = 21,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_VDC", "V DC")]
		[SortOrder(11)]
		VDC = 22,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_IDC", "I DC")]
		[SortOrder(30)]
		IDC = 23,

      [LocalizedDescriptionAttribute("Common_TagConfigEnum_IAUX", "I Aux")]
      [SortOrder(31)]
      IAUX = 24,

		[LocalizedDescriptionAttribute("Common_TagConfigEnum_Custom", "Custom")]
		[SortOrder(254)]
		Custom = 25,

		/// <summary>
		/// U1 to I (26 to 29) have no description or SortOrder attribute.
		/// </summary>
		U1 = 26,

		U2 = 27,

		U3 = 28,

		I = 29,

		/// <summary>
		/// Declaration position does not affect values: NotSet stays 255 even though the members
		/// after it restart at an explicit 30.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_TagConfigEnum_NotSet", "N/A")]
		[SortOrder(255)] 
		NotSet = 255,
		NotMapVoltageSignal = 30,
		NotMapVoltagePPSignal = 31,
		NotMapCurrentSignal = 32,
		NotMapCurrentPPSignal = 33,
		idle = 34,
		Vpn = 35,
		Vpp = 36,
		V4 = 37,
		VLN = 38,
		VLL = 39,
		Vall = 40,
		VLX = 41,
		VX = 42,
		I4 = 43,
		IGR = 44,
		IG1 = 45,
		IS = 46,
		IR = 47,
		IX = 48,
		/// <summary>
		/// From here values are implicit and continue from IX: INTERRUPTION is 49, ReactivePower
		/// 81, Tag1 82, up to VL3_Transient at 249. Inserting a name anywhere below shifts every
		/// later value by one.
		/// </summary>
		INTERRUPTION,
		MultiPhaseInterruption,
		MultiPhaseSag,
		MultiPhaseSwell,
		Multiple,
		SAG,
		SWELL,
		NONE,
		VL1L2,
		VL1L2L3,
		VL1L2L3N,
		ActivePower,
		Va,
		Vb,
		Vc,
		Ia,
		Ib,
		Ic,
		Vre,
		Vab,
		Event,
		LogicEvent,
		Topology,
		Va_ShortFaultClassification,
		Vb_ShortFaultClassification,
		Vc_ShortFaultClassification,
		Ve_ShortFaultClassification,
		Vr_ShortFaultClassification,
		Vre_ShortFaultClassification,
		Vre_LongFaultClassification,
		Vr_LongFaultClassification,
		Alarm,
		ReactivePower,
		// Names the server and other parts use.
		Tag1,
		Tag8,
		VoltageNR,
		VoltageNS,
		VoltageNT,
		VoltageN,
		VoltageGNR,
		VoltageGNS,
		VoltageGNT,
		VoltageNRS,
		VoltageNST,
		VoltageNTR,
		FrequencyThreeVplusI,
		AngleOneVoltage,
		CurrentA,
		CurrentB,
		CurrentC,
		CurrentN,
		CurrentG,
		AngleThreeVoltage,
		VoltageFourth,
		CurrentAB,
		CurrentBC,
		CurrentCA,
		MeanVoltageOneCycle,
		PH1Baseline,
		PH1_PH3Baseline,
		L1,
		L2,
		L3,
		N,
		L1_L2,
		L2_L3,
		L3_L1,
		L1_N,
		L2_N,
		L3_N,
		N_G,
		U0,
		UD,
		UI,
		Tag_AR,
		Tag_AN,
		I_L,
		I_LL,
		I_LLL,
		I_LLLN,
		VariSTG_I_L,
		VariSTG_I_LL,
		VariSTG_I_LLL,
		VariSTG_I_LLLN,
		I_LN,
		I_LLN,
		I_LLLLN,
		LN,
		LLLN,
		VariSTG_LN,
		VariSTG_LLLN,
		VariSTG_LLN,
		VariSTG_LLLLN,
		VariSTG_LLNN,
		VariSTG_LLLLNN,
		LNN,
		LLLNN,
		LLNN,
		LLLLNN,
		U_RS,
		U_ST,
		U_TR,
		Neutral,
		L,
		PositiveDC,
		NegativeDC,
		CURRENT_N,
		VOLTAGE_N,
		NoConfig,
		Ua,
		Uab,
		Ub,
		Ubc,
		Uc,
		Uca,
		UNREF,
		I_ND,
		II,
		IL4,
		IL5,
		IL6,
		IL7,
		IL8,
		IL9,
		IL10,
		UAB,
		UBC,
		UCA,
		INSTANTANEOUS_FREQUENCY,
		Virtual,
		L1N,
		L2N,
		L3N,
		Phase1,
		Phase2,
		Phase3,
		Null,
		VLNFund,
		VAFund,
		VLLFund,
		VBFund,
		VLLAvg,
		VLLAvgFund,
		VCFund,
		Unknown,
		A,
		Input2A2,
		B,
		Input2B2,
		C,
		Input2C2,
		AB,
		Input1A2,
		BC,
		Input1B2,
		CA,
		Input1C2,
		Input1N,
		G,
		Input1G,
		X,
		Input1X,
		CurrentRMS_LongPeriod,
		CurrentRMS_ShortPeriod,
		CurrentIn,
		RMS_LongPeriod,
		RMS_LongPeriod_PhaseToPhase,
		RMS_ShortPeriod,
		RMS_ShortPeriod_PhaseToPhase,
		In_PhaseToPhase,
		Dips,
		Surges,
		RapidVoltageChanges,
		D1,
		Voltage_AC_IntervalAverages,
		Iab,
		Condition,
		ISeqZero,
		ISeqPos,
		ISeqNeg,
		ISeqImbalance,
		A1,
		A2,
		A3,
		A4,
		A5,
		A6,
		A7,
		A8,
		A9,
		A10,
		A11,
		A12,
		A13,
		A14,
		A15,
		No,
		AllChannles,
		VL1_Transient,
		VL2_Transient,
		VL3_Transient
	}
}
