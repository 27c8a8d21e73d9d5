/*
 * Lists duplication modes as explicit byte values from 0 to 28 with no gaps, and none of them
 * carries a display attribute.
 */
namespace FENROBEX.Data.Events.Enums
{
	/// <summary>
	/// Values 5 to 8 are the "WithoutNeutral" versions of 1 to 4, offset by 4.
	/// </summary>
	public enum DuplicationFlagEnum : byte
	{
		NoDuplication = 0,
		EveryPossibleDuplication = 1,
		EveryPossibleVoltageChannelDuplication = 2,
		EveryPossibleCurrentChannelDuplication = 3,
		EveryPossibleInRangeDuplication = 4,
		EveryPossibleDuplicationWithoutNeutral = 5,
		EveryPossibleVoltageChannelDuplicationWithoutNeutral = 6,
		EveryPossibleCurrentChannelDuplicationWithoutNeutral = 7,
		EveryPossibleInRangeDuplicationWithoutNeutral = 8,
      /// <summary>
      /// Value 9 falls outside the pairing of 5 to 8 with 1 to 4, since it has no counterpart among
      /// 1 to 4.
      /// </summary>
      EveryPossibleVoltageOrCurrentDuplicationWithoutNeutral = 9,
      // Names the server and other parts use.
      WithTimeRange = 10,
      Single = 11,
      DuplicationAllRegular = 12,
      DuplicationAllSynthetic = 13,
      DuplicationAllDerived = 14,
      DuplicationIDChannelRange = 15,
      DuplicationAllRegularNotNuturalOrDC = 16,
      DuplicationAllRegularVoltNotNuturalOrDC = 17,
      DuplicationAllRegularVoltAndRMSCNotNuturalOrDC = 18,
      DuplicationAllRegularCurrNotNuturalOrDC = 19,
      DuplicationIDChannelRangeAndNotNuturalOrDC = 20,
      /// <summary>
      /// Store (21) begins the Store_ members that run to 28. The 1st, 2nd and 3rd forms each have
      /// a _Stop_if_found variant, and 1st also has a _Continue variant.
      /// </summary>
      Store = 21,
      Store_Duplication_Only_1st_Stop_if_found = 22,
      Store_Duplication_Only_1st_Continue = 23,
      Store_Duplication_Only_1st = 24,
      Store_Duplication_Only_2nd_Stop_if_found = 25,
      Store_Duplication_Only_2nd = 26,
      Store_Duplication_Only_3rd_Stop_if_found = 27,
      Store_Duplication_Only_3rd = 28
   }
}
