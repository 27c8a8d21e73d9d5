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
		DELTA = 5
	}
}
