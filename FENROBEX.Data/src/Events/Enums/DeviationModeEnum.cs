/*
 * Byte-backed deviation modes in which None is 3 rather than 0, so default(DeviationModeEnum) is
 * Percentage. Value 2 is unused, and the unlabelled members take 4 to 9.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Events.Enums
{
	public enum DeviationModeEnum : byte
	{
		/// <summary>
		/// None's default label is a single space.
		/// </summary>
		[LocalizedDescriptionAttribute("Setup_CreateEvent_DeviationMode_None", " ")]
		None = 3,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_DeviationMode_Percentage", "%")]
		Percentage = 0,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_DeviationMode_NumericValuePlus", "+")]
		NumericValuePlus = 1,
		// Names the server and other parts use.
		Values = 4,
		Default = 5,
		IndependentDeviation = 6,
		UnitDeviation = 7,
		PercentageDeviation = 8,
		Absolute = 9
	}
}
