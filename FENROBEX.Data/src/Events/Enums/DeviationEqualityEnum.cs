/*
 * Byte-backed deviation comparisons with explicit, gap-free values 0 to 21, so DeviationSmaller is
 * the default value. Because the values are written out, reordering the members leaves their
 * numbers unchanged.
 */
namespace FENROBEX.Data.Events.Enums
{
	public enum DeviationEqualityEnum : byte
	{
		DeviationSmaller = 0,
		DeviationBigger = 1,
		DeviationEqualOrSmaller = 2,
		DeviationEqualOrBigger = 3,
		// Names the server and other parts use.
		AboveOrEqual = 4,
		Above = 5,
		MoreThanOrEqualTo = 6,
		LessThan = 7,
		OutOf = 8,
		BiggerOrEqual = 9,
		BiggerThan = 10,
		BiggerEqualThan = 11,
		LessEqualThan = 12,
		AverageAboveDevAverageValue = 13,
		AbsoluteValueAboveDevAverageValue = 14,
		AverageBelowDevAverageValue = 15,
		AbsoluteValueBelowDevAverageValue = 16,
		LE = 17,
		Exclusion = 18,
		Inclusion = 19,
		EqualBiggerThan = 20,
		BiggerEquals = 21
	}
}
