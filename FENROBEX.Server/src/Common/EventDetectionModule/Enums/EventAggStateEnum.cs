/*
 * Aggregation outcome; IsAggregationConditionSatisfied returns only Canceled, PartialAgg or
 * EnoughAgg from it.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.Enums
{
    internal enum EventAggStateEnum:byte
    {
        PartialAgg = 0,
        EnoughAgg = 1,
        UpdateNeeded = 2,
        DeleteNeeded = 3,
        Ignore = 4,
        Canceled = 5,
        CanceledAndDelete = 6
    }
}
