namespace FENROBEX.Data.Configurations.SystemElectricalMapping
{
    /// <summary>
    /// linkage between mapping and times
    /// </summary>
    public class MappingWithTimes : System.IComparable
    {
        #region Properties

        /// <summary>
        /// start time for mapping
        /// </summary>
        public long StartTime { get; private set; }

        /// <summary>
        /// end time for mapping
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// Mapping
        /// </summary>
        public ElectricalMapBase Mapping { get; set; }

        public string Name { get; set; }

        #endregion

        /// <summary>
        /// isNetwork picks an empty NetworkMap or FeederMap with the given ID. Name is not part of
        /// equality.
        /// </summary>
        public MappingWithTimes(long startTime, long endTime, uint id, bool isNetwork, string name)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Name = name;
            if (isNetwork)
            {
                this.Mapping = new NetworkMap(id);
            }
            else
            {
                this.Mapping = new FeederMap(id);
            }

        }

        public MappingWithTimes(long startTime, long endTime, ElectricalMapBase maaping,string name) 
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
            this.Mapping = maaping;
            this.Name = name;
        }

        #region METHODS

        public override bool Equals(object obj)
        {
            MappingWithTimes other = obj as MappingWithTimes;
            // A null or foreign argument is not equal. Name is not compared, so mappings that
            // differ only by name are equal.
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
            // Mapping is virtual, so this dispatches to NetworkMap or FeederMap equality; a null
            // Mapping throws.
            if (!this.Mapping.Equals(other.Mapping))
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
            // Only the start time orders mappings. The sorted collections rely on it and keep
            // start times unique.
            MappingWithTimes other = obj as MappingWithTimes;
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
