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
		f3WithOnly2VT = 10
	}
}
