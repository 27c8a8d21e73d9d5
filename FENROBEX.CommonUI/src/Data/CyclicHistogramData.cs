/*
 * Holds one cyclic histogram result: a measurement info header plus an array of per-sample
 * entries. Clone runs the protected copy constructor, which builds a new Info and a new array, so
 * the copy does not share those containers with the source. Clear drops both references. A null
 * Info or Data in the source stays null in the copy.
 */
using FENROBEX.Data.Measurements.Statistics;
using System.Linq;

namespace FENROBEX.CommonUI.Data
{
   

    /// <summary>
    /// channels data holder
    /// </summary>
    public class CyclicHistogramData : IItemData, System.ICloneable
    {
        public WaveCycleStatisticMeasurmentInfo Info;
        public WaveCycStatValueSampleData[] Data;
        public CyclicHistogramData()
           
        {
        }

        protected CyclicHistogramData(CyclicHistogramData other)
        {

            // A null Info in the source leaves Info null here. Only the six properties assigned
            // below are carried into the new info object.
            if (other.Info != null)
            {
                Info = new WaveCycleStatisticMeasurmentInfo();
                Info.Format = other.Info.Format;
                Info.MaxPossibleBucketIndex = other.Info.MaxPossibleBucketIndex;
                Info.MaxRange = other.Info.MaxRange;
                Info.MinRange = other.Info.MinRange;
                Info.Nominal = other.Info.Nominal;
                Info.NumOfWaveSamples = other.Info.NumOfWaveSamples;
            }

            if (other.Data != null)
            {
                Data = new WaveCycStatValueSampleData[other.Data.Count()];
                for (int i = 0; i < other.Data.Count(); ++i)
                {
                    // Each slot gets a new wrapper built from the source element's SampleData, so
                    // replacing an element in one array does not change the other array.
                    Data[i] = new WaveCycStatValueSampleData(other.Data[i].SampleData);
                }
            }
        }

        /// <summary>
        /// clear .
        /// </summary>
        public void Clear()
        {
           
            // Clear sets both fields to null rather than emptying them, so readers must expect
            // null Info and Data afterwards.
            Info = null;
            Data = null;
        }

        public object Clone()
        {
            return new CyclicHistogramData(this);
        }
    }
}
