namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// phase mapping with its times
    /// </summary>
    public class NameAndTimes : System.IComparable
    {
        public NameAndTimes(string name, long startTime, long endTime)
        {
            Name = name;
            StartTime = startTime;
            EndTime = endTime;
        }
        #region Properties

        /// <summary>
        /// phase in configuration
        /// </summary>
        public string Name { get; set; }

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
            NameAndTimes other = obj as NameAndTimes;
            // A null or non-matching argument is not equal. A null Name on this instance throws.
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
            if (!this.Name.Equals(other.Name))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return this.StartTime.GetHashCode();
        }

        /// <summary>
        /// compare between MappingWithTimes by start time
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Orders by start time only; equal starts compare as 0 whatever the name.
            NameAndTimes other = obj as NameAndTimes;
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
