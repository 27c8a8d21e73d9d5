/*
 * Byte-backed comparison operators whose values do not follow declaration order: Greater is 0,
 * Less 1, GTE 2 and LTE 3, and 4 and 5 are unused. Only the first eight members carry a localized
 * label.
 */
using FENROBEX.Translator.Utils;


namespace FENROBEX.Data.Events.Enums
{
	/// <summary>
	/// Contains all the different comparison operators for a custom event
	/// </summary>
	public enum CustomEventOperatorEnum : byte
	{
		/// <summary>
		/// Less is 1, so an uninitialised operator reads as Greater (0) rather than as Less.
		/// </summary>
		[LocalizedDescriptionAttribute("Setup_CreateEvent_Operator_Less", "Is less than")]
		Less = 1,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_Operator_Greater", "Is greater than")]
		Greater = 0,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_Operator_LTE", "Is less than or equal")]
		LTE = 3,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_Operator_GTE", "Is greater than or equal")]
		GTE = 2,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_Operator_IsBetween", "Is between")]
		IsBetween = 6,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_Operator_IsBetweenOrEqual", "Is between or equal")]
		IsBetweenOrEqual = 7,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_Operator_IsNotBetween", "Is not between")]
		IsNotBetween = 8,

		[LocalizedDescriptionAttribute("Setup_CreateEvent_Operator_IsNotBetweenOrEqual", "Is not between or equal")]
		IsNotBetweenOrEqual = 9,
		/// <summary>
		/// Implicit numbering continues from IsNotBetweenOrEqual, so IsBetweenWithRound is 10,
		/// IsNotBetweenWithRound 11, LessThan 12 and InsideOrEqual 34.
		/// </summary>
		IsBetweenWithRound,
		IsNotBetweenWithRound,
		// Names the server and other parts use.
		LessThan,
		GreaterThen,
		LessThanOrEqual,
		GreaterThenOrEqual,
		Between,
		BetweenIncludes,
		NotBetween,
		NotIncludingBetween,
		IsBetweenInclusive,
		IsNotBetweenInclusive,
		Equal,
		MoreOrEqual,
		AndNot_IsLess,
		AndNot_IsLessOrEqual,
		More,
		OrNot_IsMore,
		LessOrEqual,
		OrNot_IsMoreOrEqual,
		GreaterOrEqual,
		Outside,
		Inside,
		OutsideOrEqual,
		InsideOrEqual
	}
}
