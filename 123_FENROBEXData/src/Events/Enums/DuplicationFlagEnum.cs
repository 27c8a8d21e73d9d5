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
      EveryPossibleVoltageOrCurrentDuplicationWithoutNeutral = 9
   }
}
