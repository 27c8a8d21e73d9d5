using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// channel type configuration with its times
    /// </summary>
    public class ChannelTypeAndTimes : System.IComparable
    {
        public ChannelTypeAndTimes(ChannelTypeEnum type, long startTime, long endTime)
        {
            Type = type;
            StartTime = startTime;
            EndTime = endTime;
        }
        #region Properties

        /// <summary>
        /// channel type in configuration
        /// </summary>
        public ChannelTypeEnum Type { get; set; }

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

        /// <summary>
        /// Equality is start time, end time and type. A null or non-matching argument becomes null
        /// through "as" and is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ChannelTypeAndTimes other = obj as ChannelTypeAndTimes;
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
            if (!this.Type.Equals(other.Type))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hashes only the start time, so items that are equal always share a hash, and items that
        /// differ only in end time or type collide.
        /// </summary>
        public override int GetHashCode()
        {
            return this.StartTime.GetHashCode();
        }

        /// <summary>
        /// compare between ChannelTypeAndTimes by start time
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Orders by start time alone. Two items with the same start and different end or type
            // compare as 0, and List.Sort is unstable, so their relative order is not fixed.
            ChannelTypeAndTimes other = obj as ChannelTypeAndTimes;
            if (this.StartTime < other.StartTime)
            {
                return -1;
            }
            if (this.StartTime > other.StartTime)
            {
                return 1;
            }
            return 0;
        }

        #endregion

    }
}
