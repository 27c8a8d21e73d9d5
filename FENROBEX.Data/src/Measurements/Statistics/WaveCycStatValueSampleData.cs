using System.Collections.Generic;

namespace FENROBEX.Data.Measurements.Statistics
{
    /// <summary>
    /// The histogram of one sample position of a cycle: bucket index to the number of cycles whose
    /// sample fell in that bucket.
    /// </summary>
    public class WaveCycStatValueSampleData
    {
        public WaveCycStatValueSampleData()
        {
            SampleData = new Dictionary<uint, uint>();
        }

        public WaveCycStatValueSampleData(Dictionary<uint, uint> sampleData)
        {
            SampleData = new Dictionary<uint, uint>(sampleData);
        }

        public Dictionary<uint, uint> SampleData { get; private set; }

        /// <summary>
        /// Adds the counter to the bucket's count.
        /// </summary>
        public void AddIndexAndCounter(uint bucketIndex, uint counter)
        {
            uint count;
            SampleData.TryGetValue(bucketIndex, out count);
            SampleData[bucketIndex] = count + counter;
        }
    }
}
