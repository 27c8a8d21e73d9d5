/*
 * Accumulates amplitude and angle pairs over a ten-minute window aligned to the clock and reduces
 * them to the angle of their amplitude-weighted vector sum. The first AddValue after construction
 * or Clear sets the window from the group start time. Later calls count groups that start inside
 * it, mark it full when a group reaches or crosses its end, and flag OK once group durations add
 * up to ten minutes.
 */
using FENROBEX.Server.Common.Data.Codes;
using System;

namespace FENROBEX.Node.MathTools.ClassA
{
   public class VectorThreeSecondsAggregation : AggregationData
   {
      protected bool _IsFullGroup;
      protected long _Duration;
      /// <summary>
      /// Running sums of amplitude times sin and cos of each angle; Aggregate combines only these,
      /// while _SumValues holds the plain amplitude sum.
      /// </summary>
      protected double _SumSin;
      protected double _SumCos;

      public VectorThreeSecondsAggregation()
         : base() {
         _AggregationType = CodesAggregationType.ThreeSeconds;
         _NumberOfGroupsInAggregation = 30000;
         _IsFullGroup = false;
         _TenMinutesSyncEndTime = 0L;
         _TenMinutesSyncStartTime = 0L;
         _Duration = 0L;
         _SumSin = 0.0d; 
         _SumCos = 0.0d;
      }

      /// <summary>
      /// The single-value overload throws NotSupportedException, because every value here needs an
      /// angle; callers must use the four-argument overload.
      /// </summary>
      public override void AddValue(double Value, long GroupStartTime, long GroupEndTime) {
         throw new System.NotSupportedException();
      }

      /// <summary>
      /// Adds value.
      /// </summary>
      /// <param name="AmpValue"></param>
      /// <param name="AngValue"></param>
      /// <param name="GroupStartTime"></param>
      /// <param name="GroupEndTime"></param>
      public void AddValue(double AmpValue, double AngValue , long GroupStartTime, long GroupEndTime) {
         // An empty aggregation takes its window from the first group, rounded down to ten
         // minutes: a start of 12:37:15 gives 12:30:00 to 12:40:00.
         if (_Counter == 0) {
            FindeSyncTenMinStartAndEndTimeStamps(GroupStartTime);
            _StartTime = _TenMinutesSyncStartTime;
            _EndTime = _TenMinutesSyncEndTime;
            _Duration = 0L;
         }

         if ((_TenMinutesSyncStartTime <= GroupStartTime)) {
            if (( _TenMinutesSyncEndTime >= GroupEndTime) || ( _EndTime == 0 )) {
               // A NaN amplitude or angle still advances the counter and duration, but adds
               // nothing to the sums.
               if (!double.IsNaN(AmpValue) && !double.IsNaN(AngValue)) {
                  _SumValues += AmpValue;
                  _SumSin += AmpValue * Math.Sin(AngValue);
                  _SumCos += AmpValue * Math.Cos(AngValue);
                  _AllNans = false;
                  _AllNans = false;
               }
               _Counter++;
               _Duration += GroupEndTime - GroupStartTime;
               if (GroupEndTime == _TenMinutesSyncEndTime) {
                  _IsFullGroup = true;
               }
            }
         }
         // A group that starts inside the window but ends past its end is still counted, and it
         // closes the window.
         if ((_TenMinutesSyncStartTime <= GroupStartTime ) && (( GroupEndTime > _TenMinutesSyncEndTime) )) {
            if (!double.IsNaN(AmpValue) && !double.IsNaN(AngValue)) {
               _SumValues += AmpValue;
               _SumSin += AmpValue * Math.Sin(AngValue);
               _SumCos += AmpValue * Math.Cos(AngValue);
               _AllNans = false;
               _AllNans = false;
            }
            _Counter++;
            _Duration += GroupEndTime - GroupStartTime;
            _IsFullGroup = true;
         }
         // Ten minutes is 6,000,000,000 ticks, so the OK flag needs the group durations to cover
         // the whole window.
         if (_Duration >= TEN_MINUTES_IN_TICKS) {
            _Flagd = CodesFlaged.OK;
         }
      }

      public override void Aggregate() {
         // Atan2 gives the direction of the summed vectors: amplitude 1 at angle 0 plus amplitude
         // 1 at π/2 gives sin sum 1, cos sum 1 and a result of π/4.
         if (!_AllNans) {
            _AggregationValue = Math.Atan2(_SumSin, _SumCos);
         }
      }

      public override bool IsGroupFull {
         get {
            return _IsFullGroup;
         }
      }

      public override void Clear() {
         _SumValues = 0.0d;
         _SumSin = 0.0d;
         _SumCos = 0.0d;
         _Counter = 0;
         _AggregationValue = double.NaN;
         _IsFullGroup = false;
         _TenMinutesSyncEndTime = 0L;
         _Flagd = CodesFlaged.MissingCycles;
         _AllNans = true;
      }

      /// <summary>
      /// Copies the vector sums, full state and duration here, and BaseClone copies the sum,
      /// counter, times and NaN state.
      /// </summary>
      public override object Clone() {
         VectorThreeSecondsAggregation vectorData = new VectorThreeSecondsAggregation();
         vectorData._SumSin = _SumSin;
         vectorData._SumCos = _SumCos;
         vectorData._IsFullGroup = _IsFullGroup;
         vectorData._Duration = _Duration;
         AggregationData aggrData = vectorData;
         BaseClone(ref aggrData);
         return aggrData;
      }
   }
}
