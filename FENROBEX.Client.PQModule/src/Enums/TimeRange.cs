/*
 * Enumerates the time ranges a PQ view can cover, each tagged with a localization key and English
 * fallback text. Values are numbered implicitly from Online = 0, so inserting or reordering
 * members shifts the numbers of all later ones.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.PQModule.Enums
{
	public enum TimeRange
	{
		[LocalizedDescription("PQ_TimeRange_Online", "Online")]
		Online = 0,
		[LocalizedDescription("PQ_TimeRange_LastHour", "Last hour")]
		LastHour,
		[LocalizedDescription("PQ_TimeRange_LastDay", "Last day")]
		LastDay,
		[LocalizedDescription("PQ_TimeRange_LastWeek", "Last week")]
		LastWeek,
		[LocalizedDescription("PQ_TimeRange_LastMonth", "Last month")]
		LastMonth,
		[LocalizedDescription("PQ_TimeRange_LastYear", "Last year")]
		LastYear,
		[LocalizedDescription("PQ_TimeRange_Custom", "Custom")]
		Custom,
		/// <summary>
		/// These last five reuse the Investigation_ key set, not the PQ_ keys used above.
		/// </summary>
		[LocalizedDescription("Investigation_TimeIntervalType_All", "All")]
		All,
		[LocalizedDescription("Investigation_TimeIntervalType_SelectedInterval", "Selected interval")]
		SelectedInterval,
		[LocalizedDescription("Investigation_TimeIntervalType_ThisMonth", "This month")]
		ThisMonth,
		[LocalizedDescription("Investigation_TimeIntervalType_ThisWeek", "This week")]
		ThisWeek,
		[LocalizedDescription("Investigation_TimeIntervalType_Today", "Today")]
		Today
	}
}
