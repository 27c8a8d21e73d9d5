/*
 * Pairs a measurement phase with the time span it applies to, giving value equality over phase,
 * start and end, and an ordering by start time alone for sorting.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// phase mapping with its times
    /// </summary>
    public class PhaseAndTimes : System.IComparable
    {
        public PhaseAndTimes(PhaseMeasurementEnum phase, long startTime, long endTime)
        {
            Phase = phase;
            StartTime = startTime;
            EndTime = endTime;
        }
        #region Properties

        /// <summary>
        /// phase in configuration
        /// </summary>
        public PhaseMeasurementEnum Phase { get; set; }

        /// <summary>
        /// start time for configuration
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// end time for configuration
        /// </summary>
        public long EndTime { get; set; }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            PhaseAndTimes other = obj as PhaseAndTimes;
            // A null or foreign argument becomes null through "as" and is never equal.
            if (other == null)
            {
                return false;
            }
            if (!this.StartTime.Equals(other.StartTime))
            {
                return false;
            }
            if (!this.EndTime.Equals(other.EndTime))
            {
                return false;
            }
            if (!this.Phase.Equals(other.Phase))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Start time is part of equality, so equal items always share a hash; items differing
            // only in end or phase collide.
            return this.StartTime.GetHashCode();
        }

        /// <summary>
        /// compare between MappingWithTimes by start time
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // A null or foreign argument leaves other null, so reading its StartTime throws.
            PhaseAndTimes other = obj as PhaseAndTimes;
            if (this.StartTime < other.StartTime)
            {
                return -1;
            }
            if (this.StartTime > other.StartTime)
            {
                return 1;
            }
            // Equal starts give 0 even when end or phase differ, e.g. starts 10 and 10 with ends
            // 20 and 30.
            return 0;
        }

        #endregion

    }
}
