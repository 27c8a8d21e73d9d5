using System;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA {
   /// <summary>
   /// Holds and represents an aggregation data.
   /// </summary>
   public abstract class AggregationData : ICloneable {

      #region Members

      /// <summary>
      /// Ten minutes in ticks. ( 10 minutes * 60 seconds * 1000 miliseconds * 10000 tick per millisec. )
      /// </summary>
      protected const long TEN_MINUTES_IN_TICKS = 10L * 60L * 1000L * 10000L;

      /// <summary>
      /// keeps the Aggregation type.
      /// </summary>
      protected CodesAggregationType _AggregationType;

      /// <summary>
      /// Keeps the number of groups in a specific aggregation type.
      /// </summary>
      protected int _NumberOfGroupsInAggregation;

      /// <summary>
      /// Keeps the sum of all the values coming from the groups.
      /// </summary>
      protected double _SumValues;

      /// <summary>
      /// Holds the aggregation value.
      /// </summary>
      protected double _AggregationValue;

      /// <summary>
      /// Holds the start time of the group.
      /// </summary>
      protected long _StartTime;

      /// <summary>
      /// Holds the end time of the group.
      /// </summary>
      protected long _EndTime;

      /// <summary>
      /// Holds weather the aggregation is flaged.
      /// </summary>
      protected CodesFlaged _Flagd;

      /// <summary>
      /// Holds the number of groups in the aggregation.
      /// Meabns it is a counter of the groups in the aggregation.
      /// </summary>
      protected int _Counter;

      /// <summary>
      /// If false stands for at leat one parameter aggregated
      /// </summary>
      protected bool _AllNans;

      /// <summary>
      /// Holds the end time of the synchronisation.
      /// </summary>
      protected long _TenMinutesSyncEndTime;

      /// <summary>
      /// Holds the start time of the synchronisation.
      /// </summary>
      protected long _TenMinutesSyncStartTime;

      #endregion Members

      #region Init
      /// <summary>
      /// C'tor
      /// </summary>
      public AggregationData() {
         _SumValues = 0.0;
         _Counter = 0;
         _AggregationValue = double.NaN;
         _Flagd = CodesFlaged.MissingCycles;
         _AllNans = true;
      }

      #endregion Init

      /// <summary>
      /// Adds new value.
      /// </summary>
      /// <param name="Value"></param>
      /// <param name="StartTime"></param>
      /// <param name="EndTime"></param>
      public abstract void AddValue(double Value, long StartTime, long EndTime);

      /// <summary>
      /// Gets bool value  which weather the object is empty (has no inited members).
      /// </summary>
      public bool IsEmpty {
         // Counts added groups, including NaN ones, so a group with only NaN values is not empty.
         get { return ( this._Counter == 0); }
      }

      /// <summary>
      /// Aggregate the value.
      /// </summary>
      public virtual void Aggregate() { 
         // Root of the mean of summed values; derived types are expected to add squared values.
         // With no real values the result stays NaN.
         if (!_AllNans)  {
            // Divides the stored sum in place, so calling Aggregate twice divides again.
            _SumValues /= _Counter;
            _AggregationValue = Math.Sqrt(_SumValues);
         } 
      }

      /// <summary>
      /// Gets bool value  which weather the aggregation is full or not.
      /// Full means that we have a number of groups that are equals to the number of groups in a specific aggregation type.
      /// </summary>
      public abstract bool IsGroupFull { get;}

      /// <summary>
      /// Gets double value which holds the Aggregation Data value.
      /// </summary>
      public double AggregationValue {
         get { return _AggregationValue; }
      }

      /// <summary>
      /// Gets/Sets long value which holds the start time of the Aggregeation Data.
      /// </summary>
      public virtual long StartTime {
         get {
            return _StartTime;
         }
         set {
            _StartTime = value;
         }
      }

      /// <summary>
      /// Gets/Sets long value which holds the end time of the Aggregeation Data.
      /// </summary>
      public virtual long EndTime {
         get {
            return _EndTime;
         }
         set {
            _EndTime = value;
         }
      }

      /// <summary>
      /// Gets CodesFlaged value.
      /// </summary>
      public CodesFlaged Flagd {
         get {
            return _Flagd;
         }
      }

      /// <summary>
      /// public CodesAggregationType value;
      /// </summary>
      public CodesAggregationType AggregationType {
         get {
            return _AggregationType;
         }
      }

      /// <summary>
      /// Gets Double value.
      /// </summary>
      public double SumValues {
         get {
            return _SumValues;
         }
         set {
            _SumValues = value;
         }
      }

      /// <summary>
      /// Gets int value.
      /// </summary>
      public int Count {
         get {
            return _Counter;
         }
         set {
            _Counter = value;
         }
      }

      /// <summary>
      /// Clets the content.
      /// </summary>
      public virtual void Clear() {
         _SumValues = 0.0;
         _Counter = 0;
         _AggregationValue = double.NaN;
         _Flagd = CodesFlaged.MissingCycles;
         _AllNans = true;
      }

      /// <summary>
      /// Clones the data.
      /// </summary>
      /// <param name="CloneData"></param>
      protected void BaseClone(ref AggregationData CloneData) {
         // Sync window times, flag and aggregation value are not copied; the clone keeps its own
         // defaults.
         CloneData._SumValues = _SumValues;
         CloneData._Counter = _Counter;
         CloneData._StartTime = _StartTime;
         CloneData._EndTime = _EndTime;
         CloneData._AllNans = _AllNans;
      }


      protected void FindeSyncTenMinStartAndEndTimeStamps(long StartTime) {
         DateTime asDateTime = new DateTime(StartTime);
         // Rounds minutes down to a multiple of ten: 14:37 gives 14:30, and the window ends at
         // 14:40.
         int reminder = asDateTime.Minute / 10;
         reminder *= 10;
         // Seconds and sub-second ticks are dropped, so the start lies on a whole ten-minute
         // boundary; the DateTime kind is unspecified.
         DateTime asDateTimetenMin = new DateTime(asDateTime.Year, asDateTime.Month, asDateTime.Day, asDateTime.Hour, reminder, 0);
         _TenMinutesSyncStartTime = asDateTimetenMin.Ticks;
         _TenMinutesSyncEndTime = _TenMinutesSyncStartTime + TEN_MINUTES_IN_TICKS;
      }

      #region ICloneable Members

      /// <summary>
      /// Abstract method. Must be implemented.
      /// </summary>
      /// <returns></returns>
      public abstract object Clone();

      #endregion
   }

}
