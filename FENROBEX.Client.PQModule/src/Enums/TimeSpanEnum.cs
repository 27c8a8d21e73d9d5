/*
 * Enumerates fixed interval lengths from one second to one year, each with a localization key and
 * English fallback. Values are numbered explicitly 0 to 6 in ascending length, so numeric order
 * matches duration order.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.PQModule.Enums
{
	public enum TimeSpanEnum
	{
		[LocalizedDescription("Investigation_IntervalEnum_Second", "1 Second")]
		Second = 0,

		[LocalizedDescription("Investigation_IntervalEnum_Minute", "1 Minute")]
		Minute = 1,

		[LocalizedDescription("Investigation_IntervalEnum_Hour", "1 Hour")]
		Hour = 2,

		[LocalizedDescription("Investigation_IntervalEnum_Day", "1 Day")]
		Day = 3,

		[LocalizedDescription("Investigation_IntervalEnum_Week", "1 Week")]
		Week = 4,

		[LocalizedDescription("Investigation_IntervalEnum_Month", "1 Month")]
		Month = 5,

		[LocalizedDescription("Investigation_IntervalEnum_Year", "1 Year")]
		Year = 6,
	}
}
