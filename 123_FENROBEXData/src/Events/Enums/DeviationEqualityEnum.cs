namespace FENROBEX.Data.Events.Enums
{
	/// <summary>
	/// Values are explicit from 0 to 3.
	/// </summary>
	public enum DeviationEqualityEnum : byte
	{
		DeviationSmaller = 0,
		DeviationBigger = 1,
		DeviationEqualOrSmaller = 2,
		DeviationEqualOrBigger = 3
	}
}
