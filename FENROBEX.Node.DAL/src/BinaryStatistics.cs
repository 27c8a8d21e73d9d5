/*
 * Holds how much time the stored binary data covers: the earliest time, the latest time and the
 * total time for which data exists, built from tick counts passed in by the DAL.
 * PercentOfDataAvailable compares the total covered time with the span between min and max. It
 * returns null whenever any of the three values is missing.
 */
using System;

namespace FENROBEX.Node.DAL
{
    /// <summary>
    /// Provides statistical data
    /// </summary>
    public class BinaryStatistics
    {

        public Nullable<DateTime> _MinTime;
        public Nullable<DateTime> _MaxTime;
        public Nullable<TimeSpan> _TotalAvailableTime;

        internal BinaryStatistics()
        {
        }

        /// <summary>
        /// Each argument is a tick count. A missing value stays null rather than becoming
        /// DateTime.MinValue or TimeSpan.Zero, so PercentOfDataAvailable can report that the figure
        /// is not known.
        /// </summary>
        internal BinaryStatistics (Nullable<long> minTime, Nullable<long> maxTime, Nullable<long> totalAvailableTime)
        {

            if (minTime.HasValue)
            {
                _MinTime = new DateTime(minTime.Value);
            }
            else
            {
                _MinTime = null;
            }

            if (maxTime.HasValue)
            {
                _MaxTime = new DateTime(maxTime.Value);
            }
            else
            {
                _MaxTime = null;
            }

            if (totalAvailableTime.HasValue)
            {
                _TotalAvailableTime = new TimeSpan(totalAvailableTime.Value);
            }
            else
            {
                _TotalAvailableTime = null;
            }


        }

        /// <summary>
        /// Gets the binary data min time
        /// </summary>
        public Nullable<DateTime> MinTime
        {
            get { return _MinTime; }
            internal set { _MinTime = value; }
        }


        /// <summary>
        /// Gets the binary data max time
        /// </summary>
        public Nullable<DateTime> MaxTime
        {
            get { return _MaxTime; }
            internal set { _MaxTime = value; }
        }

        /// <summary>
        /// The binary data time span (min to max)
        /// </summary>
        public Nullable<TimeSpan> TotalAvailableTime
        {
            get { return _TotalAvailableTime; }
            internal set { _TotalAvailableTime = value; }
        }

        /// <summary>
        /// Gets the percentage of data available (calculated between TotalAvailableTime  and MaxTime and MinTime)
        /// </summary>
        public Nullable<double> PercentOfDataAvailable
        {
            get
            {
                if (!_MinTime.HasValue || !_MaxTime.HasValue || !_TotalAvailableTime.HasValue)
                {
                    return null;
                }
                else
                {

                    // Works in ticks: 5 hours of data between 08:00 and 18:00 gives 5 / 10 = 0.5.
                    double _Percent = (double)_TotalAvailableTime.Value.Ticks / (double)(_MaxTime.Value.Ticks - _MinTime.Value.Ticks);
                    // When the total exceeds the min-to-max span, for example 12 hours over a
                    // 10-hour span, the raw 1.2 is capped to 1.0.
                    if (_Percent > 1.0)
                    {
                        _Percent = 1.0;
                    }

                    return _Percent;
                }
            }

        }

    }
}
