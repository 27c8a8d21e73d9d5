/*
 * Declares device setting codes as UInt16 enums whose members are each tagged with a
 * LocalizedDescription key and caption.
 */
using System;

using FENROBEX.Translator.Utils;
namespace FENROBEX.Data.G3.Enums
{
	#region ActivePhasesEnum

	/// <summary>
	/// In 1 to 7 each value is a bit sum of L1 1, L2 2 and L3 4: L1L2 is 3, L3L1 is 5, L2L3 is 6
	/// and L1L2L3 is 7. From 8 on the line-to-line members are plain consecutive numbers, so L12L23
	/// is 10, not L12 | L23, which is 8 | 9 = 9, the value of L23.
	/// </summary>
	public enum ActivePhasesEnum : UInt16
	{
		[LocalizedDescription("Common_G3_ActivePhases_L1", "L1")]
		L1 = 1,
		[LocalizedDescription("Common_G3_ActivePhases_L2", "L2")]
		L2 = 2,
		[LocalizedDescription("Common_G3_ActivePhases_L1L2", "L1 L2 (Average)")]
		L1L2 = 3,
		[LocalizedDescription("Common_G3_ActivePhases_L3", "L3")]
		L3 = 4,
		[LocalizedDescription("Common_G3_ActivePhases_L3L1", "L3 L1 (Average)")]
		L3L1 = 5,
		[LocalizedDescription("Common_G3_ActivePhases_L2L3", "L2 L3 (Average)")]
		L2L3 = 6,
		[LocalizedDescription("Common_G3_ActivePhases_L1L2L3", "L1 L2 L3 (Average)")]
		L1L2L3 = 7,
		[LocalizedDescription("Common_G3_ActivePhases_L12", "L12")]
		L12 = 8,
		[LocalizedDescription("Common_G3_ActivePhases_L23", "L23")]
		L23 = 9,
		[LocalizedDescription("Common_G3_ActivePhases_L12L23", "L12 L23 (Average)")]
		L12L23 = 10,
		[LocalizedDescription("Common_G3_ActivePhases_L31", "L31")]
		L31 = 11,
		[LocalizedDescription("Common_G3_ActivePhases_L31L12", "L31 L12 (Average)")]
		L31L12 = 12,
		[LocalizedDescription("Common_G3_ActivePhases_L23L31", "L23 L31 (Average)")]
		L23L31 = 13,
		[LocalizedDescription("Common_G3_ActivePhases_L12L23L31", "L12 L23 L31 (Average)")]
		L12L23L31 = 14
	}

	#endregion // ActivePhasesEnum

	#region AlarmStatus

	/// <summary>
	/// Off is 0, so an unset alarm status reads as Off.
	/// </summary>
	public enum AlarmStatus : UInt16
	{
		[LocalizedDescription("Common_G3_AlarmStatus_Off", "Off")]
		Off = 0,
		[LocalizedDescription("Common_G3_AlarmStatus_On", "On")]
		On = 1
	}

	#endregion AlarmStatus

	#region AuxiliaryPFEnum

	public enum AuxiliaryPFEnum : UInt16
	{
		[LocalizedDescription("Common_G3_AuxiliaryPF_Disable", "Disable")]
		Disable = 0,
		[LocalizedDescription("Common_G3_AuxiliaryPF_EnabledNC", "Enabled - N.C")]
		EnabledNC = 1,
		[LocalizedDescription("Common_G3_AuxiliaryPF_EnableNO", "Enabled N.O")]
		EnabledNO = 2
	}

	#endregion // AuxiliaryPFEnum

	#region CTPolarityEnum

	/// <summary>
	/// Normal is 0, so an unset polarity reads as Normal.
	/// </summary>
	public enum CTPolarityEnum : UInt16
	{
		[LocalizedDescription("Common_G3_CTPolarity_Normal", "Normal")]
		Normal = 0,
		[LocalizedDescription("Common_G3_CTPolarity_Reversed", "Reversed")]
		Reversed = 1
	}

	#endregion // CTPolarityEnum
}
