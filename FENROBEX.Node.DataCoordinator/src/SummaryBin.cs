/*
 * Represents a time span as a start tick and an end tick, both fixed at construction. Two bins are
 * equal when both bounds match, and the hash is taken from the start tick alone.
 */
namespace FENROBEX.Node.DataCoordinator
{
    using System;
    
    using FENROBEX.Node.Common.Data;

    public class SummaryBin
    {
        #region member variables

        private long _StartTime;
        private long _EndTime;

        #endregion

        #region constructors

        public SummaryBin(long StartTime, long EndTime)
        {
            _StartTime = StartTime;
            _EndTime = EndTime;
        }

        /// <summary>
        /// Only the Ticks of each DateTime are kept, so their Kind is dropped and two DateTimes
        /// with equal ticks but different kinds produce equal bins.
        /// </summary>
        public SummaryBin(DateTime StartTime, DateTime EndTime)
            : this(StartTime.Ticks, EndTime.Ticks)
        {

        }

        #endregion

        #region public methods

        public long StartTime
        {
            get
            {
                return _StartTime;
            }
        }

        public long EndTime
        {
            get
            {
                return _EndTime;
            }
        }

        /// <summary>
        /// A null argument or one that is not a SummaryBin yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            SummaryBin Bin = obj as SummaryBin;
            if (Bin == null) return false;
            
            if (_StartTime != Bin._StartTime) return false;
            if (_EndTime != Bin._EndTime) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Bins that differ only in EndTime share a hash, which stays consistent with Equals
            // because equal bins always share a start.
            return (int)(_StartTime % Int32.MaxValue);
        }

        #endregion
    }
}
