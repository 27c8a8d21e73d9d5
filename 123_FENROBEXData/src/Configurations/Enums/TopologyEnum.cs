using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Configurations.Enums
{
	/// <summary>
	/// NONE has no localized description, unlike every other topology.
	/// </summary>
	public enum TopologyEnum : byte
	{
		NONE = 0,

		[LocalizedDescriptionAttribute("Common_TopologyEnum_SINGLE_LN", "LN")]
		SINGLE_LN = 1,

		[LocalizedDescriptionAttribute("Common_TopologyEnum_TRSPLIT_LLN", "2 Phase TR")]
		TRSPLIT_LLN = 2,

		[LocalizedDescriptionAttribute("Common_TopologyEnum_WYE", "WYE")]
		WYE = 3,

		[LocalizedDescriptionAttribute("Common_TopologyEnum_SINGLE_LL", "LL")]
		SINGLE_LL = 4,

		[LocalizedDescriptionAttribute("Common_TopologyEnum_DELTA", "Delta")]
		DELTA = 5,
		/// <summary>
		/// Names the G4 device map (FENROBEX.G4.Json, G4JsonMap) uses.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_TopologyEnum_SinglePhase", "SinglePhase")]
		SinglePhase = 6,
		[LocalizedDescriptionAttribute("Common_TopologyEnum_f3WYResistanceGround", "f3WYResistanceGround")]
		f3WYResistanceGround = 7,
		[LocalizedDescriptionAttribute("Common_TopologyEnum_f3DeltaWith2_to_1PT", "f3DeltaWith2_to_1PT")]
		f3DeltaWith2_to_1PT = 8,
		[LocalizedDescriptionAttribute("Common_TopologyEnum_f3WYDirect", "f3WYDirect")]
		f3WYDirect = 9,
		[LocalizedDescriptionAttribute("Common_TopologyEnum_f3WithOnly2VT", "f3WithOnly2VT")]
		f3WithOnly2VT = 10,
		ThreePhase,
		Lnln,
		Trifasico,
		Monofasico_F_N,
		BifasicoF_F_N,
		BifasicoF_F,
		Monofasico_F_F,
		// Names the server and other parts use.
		ThreeSinglePhaseWye,
		ThreePhaseThreeWireDelta,
		ThreePhaseFourWireDelta,
		Ph1,
		Ph2,
		Ph2Line,
		Ph3Star,
		Ph3Delta,
		LN3,
		LN4,
		LN5,
		LL2,
		SI1,
		DELTA_OPEN_CORNER,
		WYE_OPEN_PHASE,
		FourWire,
		RogoswskiFourWire,
		VT_4Wires,
		LL,
		VT_4WiresBaseVL2L3,
		Reference,
		SplitPhase,
		ThreePhaseStar,
		SinglePhaseDelta,
		ThreePhaseDelta,
		CommonAll,
		Single_Phase_LN,
		TwoPhaseSplit,
		ThreePhaseWYE,
		Single_Phase_LL,
		_2W5,
		_2W4,
		_3W4,
		_4W5,
		OneP2Wire,
		TwoP3Wire,
		ThreeP3Wire,
		ThreeP4Wire,
		Net3PWYE,
		ThreePh4w,
		OnePh3w,
		OnePh2w,
		TwoPh3w,
		TopologyThreeWire4W,
		TopologyThreeWireDelta,
		TopologyThreeWireOpenDelta,
		TopologyFourWireDelta,
		TopologyFourWireWye,
		OneAndHalfPhase3Wire,
		TwoPhase4Wire,
		ThreePhase4Wire,
		SinglePhase2Wire,
		SinglePhase3Wire,
		WyeNeutral,
		Ph11,
		Ph11_12_13,
		Ph11_12_13_14,
		Ph16,
		Ph16_17_18,
		Unsupported,
		Open_Delta,
		IT,
		Three_Wire_Delta,
		_3LNOr4LLN,
		Ito_Or_3LL,
		ThreePhaseShortWye,
		OpenWyeOpenDelta,
		OpenDelta,
		Unknown,
		TOPOLOGY_EMPTY,
		OnlySource,
		ThreeWire,
		Star,
		IdStar,
		Open,
		RF,
		_3_E3WDelta,
		_1_E4WWye,
		_2_E4WDelta,
		_4_E4BC250WireSplit,
		_5_E3BC250WireSplit,
		ThreePhase3wireDelta2Measure,
		ThreePhase3wireOpenDelta2Measure,
		ThreePhase3wireOpenDelta3Measure,
		ThreePhase3wireSimpleDelta3Measure,
		ThreePhase3wireSimpleOpenDelta3Measure,
		SinglePhase_L1,
		SinglePhase_L2,
		SinglePhase_L3,
		MONOPHASE,
		TWO_PHASE,
		ThreePhase4WireWye,
		Single,
		Delta2Wire,
		ThreePhaseFourwire_4LN3,
		ThreePhaseThreewire_3LN,
		kTopLL,
		kTopLLLG,
		kTopLN,
		kTopLLG,
		ThreePhase4WireLineToLine,
		SINGLE_PHASE_AND_NEUTRAL_BASED,
		ThreeLine4Wires,
		ThreeLine4WiresWithGround,
		WyeGrounded,
		SingleChannel,
		Scada_ThreePhaseToGround_SinglePhasePMs,
		Scada_ThreePhaseToGround_ThreePhasePMs,
		Scada_SinglePhaseToGround_SinglePhasePMs,
		EmphasysReport_Delta_ThreePhasePMs
	}
}
