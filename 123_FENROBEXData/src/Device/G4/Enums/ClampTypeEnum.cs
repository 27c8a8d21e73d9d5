using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Device.G4.Enums
{
	/// <summary>
	/// Members after Mini_Clamp_6A are numbered implicitly from 1 to 15, so reordering changes
	/// stored values.
	/// </summary>
	public enum ClampTypeEnum
	{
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

		[LocalizedDescriptionAttribute("Common_Clamp_attached", "Clamp attached")]
		Clamp_attached,

		[LocalizedDescriptionAttribute("Common_Clamp_detached", "Clamp detached")]
		Clamp_detached,

		/// <summary>
		/// Clamp_None is -1, outside the 0-based sequence, so an index cast must exclude it.
		/// </summary>
		[LocalizedDescriptionAttribute("Common_Clamp_None", "No Probe Detected")]
		Clamp_None = -1
	}
}
