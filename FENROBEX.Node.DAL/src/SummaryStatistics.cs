/*
 * Holds summary statistics built from raw tick counts: first and last time, total available time
 * and a recalculation count. A null input stays null. It also derives the share of the span that
 * is covered by data.
 */
using System;

namespace FENROBEX.Node.DAL
{
    public class SummaryStatistics
    {
        public DateTime? _MinTime;
        public DateTime? _MaxTime;
        public TimeSpan? _TotalAvailableTime;
        public int? _RecalcRecordsCount;

        internal SummaryStatistics() { }
        /// <summary>
        /// Each tick value becomes a DateTime or TimeSpan only when present; a null input leaves
        /// the field null.
        /// </summary>
        internal SummaryStatistics(long? MinTime, long? MaxTime, long? TotalAvailableTime, int? RecalcRecordsCount)
        {
            if (MinTime.HasValue)
                _MinTime = new DateTime(MinTime.Value);
            else
                _MinTime = null;

            if (MaxTime.HasValue)
                _MaxTime = new DateTime(MaxTime.Value);
            else
                _MaxTime = null;

            if (TotalAvailableTime.HasValue)
                _TotalAvailableTime = new TimeSpan(TotalAvailableTime.Value);
            else
                _TotalAvailableTime = null;

            _RecalcRecordsCount = RecalcRecordsCount;
        }
		
		#region Params
		
		public DateTime? MinTime
		{
			get
			{
				return _MinTime;
			}
			internal set
			{
				_MinTime = value;
			}
		}
		
		public DateTime? MaxTime
		{
			get
			{
				return _MaxTime;
			}
			internal set
			{
				_MaxTime = value;
			}
		}
		
		public TimeSpan? TotalAvailableTime
		{
			get
			{
				return _TotalAvailableTime;
			}
			internal set
			{
				_TotalAvailableTime = value;
			}
		}
		
		public double? PercentOfDataAvailable
		{
			get
			{
				if (!_MinTime.HasValue || !_MaxTime.HasValue || !_TotalAvailableTime.HasValue)
					return null;

				// Ratio of available time to the span. For example min 0, max 100 and total 50
				// ticks give 0.5, and total 120 gives 1.2, capped to 1. If MinTime equals MaxTime,
				// a nonzero total gives +Infinity, capped to 1, while a zero total gives NaN,
				// which is not capped.
				var value = _TotalAvailableTime.Value.Ticks / (double)(_MaxTime.Value.Ticks - _MinTime.Value.Ticks);
				if (value > 1)
					return (double)1;
				else
					return value;
			}
		}

        public int? RecalcRecordsCount
        {
            get
            {
                return _RecalcRecordsCount;
            }

            internal set
            {
                _RecalcRecordsCount = value;
            }
        }

		#endregion
	}
}
