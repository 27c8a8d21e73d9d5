/*
 * Lists clamp and probe kinds as an int-backed enum whose values run without gaps from -1 to 33.
 * Members up to Clamp_detached, plus Clamp_None, carry a resource key and fallback text through
 * LocalizedDescriptionAttribute, while members from 16 onward carry none.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Device.G4.Enums
{
	/// <summary>
	/// Members after Mini_Clamp_6A are numbered implicitly from 1 to 15, so reordering changes
	/// stored values.
	/// </summary>
	public enum ClampTypeEnum
	{
		/// <summary>
		/// Mini_Clamp_6A is 0, so a default-initialized ClampTypeEnum reads as this clamp rather
		/// than Clamp_None.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_Mini_Clamp_6A", "Mini Clamp 6A")]
		Mini_Clamp_6A = 0,

		[LocalizedDescriptionAttribute("Common_Mini_1_6A_1A_1V", "Mini 1-6A:1A/1V")]
		Mini_1_6A_1A_1V,

		[LocalizedDescriptionAttribute("Common_Clamp_2", "Clamp 2")]
		Clamp_2,

		[LocalizedDescriptionAttribute("Common_Flex_clamp_3000A", "Flex clamp-3000A")]
      Flex_clamp_3000A,

		[LocalizedDescriptionAttribute("Common_Flex_clamp_300A", "Flex clamp-300A")]
		Flex_clamp_300A,

		[LocalizedDescriptionAttribute("Common_Clamp_5", "Clamp 5")]
		Clamp_5,

		[LocalizedDescriptionAttribute("Common_Clamp_6", "Clamp 6")]
		Clamp_6,

		[LocalizedDescriptionAttribute("Common_Mini_100A_1A_1mV", "Mini 100A:1A/1mV")]
		Mini_100A_1A_1mV,

		[LocalizedDescriptionAttribute("Common_Clamp_8", "Clamp 8")]
		Clamp_8,

		/// <summary>
		/// Clamp_Custom_I1 to Clamp_Custom_I5 take 9 to 13 in order, and the fourth is IN, not I4.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_Clamp_Custom_I1", "Custom clamp I1")]
		Clamp_Custom_I1,

		[LocalizedDescriptionAttribute("Common_Clamp_Custom_I2", "Custom clamp I2")]
		Clamp_Custom_I2,

		[LocalizedDescriptionAttribute("Common_Clamp_Custom_I3", "Custom clamp I3")]
		Clamp_Custom_I3,

		[LocalizedDescriptionAttribute("Common_Clamp_Custom_IN", "Custom clamp IN")]
		Clamp_Custom_IN,

		[LocalizedDescriptionAttribute("Common_Clamp_Custom_I5", "Custom clamp I5")]
		Clamp_Custom_I5,

		/// <summary>
		/// Clamp_detached ends the implicit run at 15. A member added above it would move it to 16,
		/// the value HAND_HELD_429_6_V already holds, and C# accepts such duplicate values without
		/// error.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_Clamp_attached", "Clamp attached")]
		Clamp_attached,

		[LocalizedDescriptionAttribute("Common_Clamp_detached", "Clamp detached")]
		Clamp_detached,

		/// <summary>
		/// Clamp_None is -1, outside the 0-based sequence, so an index cast must exclude it.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_Clamp_None", "No Probe Detected")]
		Clamp_None = -1,
		// Names the server and other parts use.
		HAND_HELD_429_6_V = 16,
		DEVICE_V = 17,
		HAND_HELD_100_5_LEM_2 = 18,
		HAND_HELD_420_5_I = 19,
		HAND_HELD_10_3_V = 20,
		HAND_HELD_2000_10_I = 21,
		HAND_HELD_1_1_V = 22,
		HAND_HELD_6000_10_LEM_2 = 23,
		HAND_HELD_1_1_V_60MHZ_NOHP = 24,
		HAND_HELD_2000_10_I_60MHZ_NOHP = 25,
		DDC_I_1MV = 26,
		DDC_I_100MV = 27,
		HAND_HELD_150_1_V_LEM1 = 28,
		HAND_HELD_150_1_V_LEM2 = 29,
		DEVICE = 30,
		HAND_HELD_150_5_LEM_1 = 31,
		HAND_HELD_1000_10_LEM_2 = 32,
		/// <summary>
		/// Indefinido, at 33, is the highest value in the enum.
		/// </summary>
		Indefinido = 33
	}
}
