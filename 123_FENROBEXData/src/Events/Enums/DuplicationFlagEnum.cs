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
      DuplicationIDChannelRangeAndNotNuturalOrDC = 20
   }
}
