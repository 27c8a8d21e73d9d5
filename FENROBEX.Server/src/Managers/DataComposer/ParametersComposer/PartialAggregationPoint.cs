/*
 * Holds one open aggregation window between AggregateData calls: its SyncValue, its start time and
 * the end of its last included sample. StartTime long.MinValue with EndTime long.MaxValue marks
 * the slot empty. The duration-only constructor and Clear both produce that state with a new
 * AggregateAll SyncValue.
 */
using FENROBEX.Data.Synchronize;

namespace FENROBEX.Server.Managers.DataComposer.ParametersComposer {
    public class PartialAggregationPoint {
        public SyncValue Value { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public double NeededDuration { get; set; }

        public PartialAggregationPoint(double neededDuration) {
            Value = new SyncValue(new System.Collections.Generic.List<SyncAction>() { SyncAction.AggregateAll }, neededDuration);
            StartTime = long.MinValue;
            EndTime = long.MaxValue;
            NeededDuration = neededDuration;
        }

        public PartialAggregationPoint(SyncValue value, long startTime, long endTime) {
            Value = value;
            StartTime = startTime;
            EndTime = endTime;

            // The window length is copied from the SyncValue so that Clear can rebuild an empty
            // value of the same length.
            NeededDuration = value.NeededDuration;
        }

        public void Clear() {
            Value = new SyncValue(new System.Collections.Generic.List<SyncAction>() { SyncAction.AggregateAll }, NeededDuration);
            StartTime = long.MinValue;
            EndTime = long.MaxValue;
        }
    }
}
