/*
 * Carries, for one start-to-end span, a set of float values for each integer id, and is an element
 * type the union-by-time code can split and merge. Merging through AddData or AddOnlyDataList
 * unions the value sets id by id. Clone makes an independent copy for splitting, and Equals
 * compares the sets and then the times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Data.UnionDataByTimeUtil
{
    /// <summary>
    /// could be used for several valuesParam -> (datasets) start-endtime
    /// this is the data unit of the UnionDataByTime algorithm.
    /// </summary>
    /// <remarks>
    /// this is optimized and generic version of the ChannelsStartEndTime class with high performance.
    /// </remarks>
    public class DataWithStartEndTimes : ElementWithStartEndTime
    {
        /// <summary>
        /// each parameter is mapped to an id and each id is mapped to a set of values.
        /// </summary>
        public Dictionary<int, HashSet<float>> IDToDataSetMap { get; set; }

        public DataWithStartEndTimes(DataWithStartEndTimes dataWithStartEndTimes): 
            base(dataWithStartEndTimes.StartTime, dataWithStartEndTimes.EndTime )
        {
            // Each set is copied into a new HashSet, so changes to the clone's sets do not reach
            // the source.
            this.IDToDataSetMap = new Dictionary<int, HashSet<float>>();
            foreach (KeyValuePair<int, HashSet<float>> pair in dataWithStartEndTimes.IDToDataSetMap)
            {
                this.IDToDataSetMap.Add(pair.Key, new HashSet<float>(pair.Value));
            }
        }

        public DataWithStartEndTimes(Tuple<int, float> data, Int64 startTime, Int64 endTime)
            : base(startTime, endTime)
        {
            this.IDToDataSetMap = new Dictionary<int, HashSet<float>>();
            this.IDToDataSetMap.Add(data.Item1, new HashSet<float>() { data.Item2 });
        }

        public DataWithStartEndTimes(Int64 startTime, Int64 endTime)
            : base(startTime, endTime)
        {
            this.IDToDataSetMap = new Dictionary<int, HashSet<float>>();
        }

        /// <summary>
        /// Takes the base default span from Int64.MinValue to Int64.MaxValue.
        /// </summary>
        public DataWithStartEndTimes()
        {
            this.IDToDataSetMap = new Dictionary<int, HashSet<float>>();
        }

        public override void AddData(ElementWithStartEndTime newData)
        {
            // A newData of another type becomes null through the as-cast, and the next line then
            // throws NullReferenceException.
            DataWithStartEndTimes newDataWithStartEndTimes = newData as DataWithStartEndTimes;
            this.AddParameters(newDataWithStartEndTimes.IDToDataSetMap);
        }

        public override void AddOnlyDataList(ElementWithStartEndTime newData)
        {
            DataWithStartEndTimes newDataWithStartEndTimes = newData as DataWithStartEndTimes;
            this.AddParameters(newDataWithStartEndTimes.IDToDataSetMap);
        }

        public void AddParameters(Dictionary<int, HashSet<float>> idToDataSetMap)
        {
            HashSet<float> prmSet;
            foreach (KeyValuePair<int, HashSet<float>> pair in idToDataSetMap)
            {
                int id = pair.Key;
                if (!this.IDToDataSetMap.TryGetValue(id, out prmSet))
                {
                    prmSet = new HashSet<float>();
                    this.IDToDataSetMap.Add(id, prmSet);
                }
                // For example, {1:{0.5}} merged with {1:{0.5, 2}, 3:{7}} becomes {1:{0.5, 2},
                // 3:{7}}; repeated values collapse because each set holds a given float only once.
                prmSet.UnionWith(pair.Value);
            }
  
        }

        public override bool Equals(object obj)
        {
            DataWithStartEndTimes newDataWithStartEndTimes = obj as DataWithStartEndTimes;
            if (newDataWithStartEndTimes == null)
                return false;
            // Equal counts plus every id here being found in the other mean the two id sets match,
            // so no reverse pass is needed.
            if(this.IDToDataSetMap.Count != newDataWithStartEndTimes.IDToDataSetMap.Count)
                return false;
            foreach (KeyValuePair<int, HashSet<float>> pair in this.IDToDataSetMap)
            {
                HashSet<float> otherDataSet;
                HashSet<float> dataSet = pair.Value;
                if (!newDataWithStartEndTimes.IDToDataSetMap.TryGetValue(pair.Key, out otherDataSet))
                    return false;
                // In the same way, equal sizes plus containment of every value here make the two
                // value sets identical.
                if (otherDataSet.Count != dataSet.Count)
                    return false; 

                foreach(float val in dataSet)
                {
                    if(!otherDataSet.Contains(val))
                        return false;
                }
            }
            return base.Equals(obj);           
        }

        public override int GetHashCode()
        {
            // Only the times feed the hash, which still agrees with Equals because equal objects
            // have equal times.
            return base.GetHashCode();
        }

        public override object Clone()
        {
            return new DataWithStartEndTimes(this);
        }
    }
}
