using System.Collections.Generic;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.Measurements.Statistics
{
    /// <summary>
    /// Wave-cycle statistics of one parameter: Info, and one histogram per sample position.
    /// Its list form (as the XML format carries it) is, for each of Info.NumOfWaveSamples sample
    /// positions, the number of its buckets followed by a (bucket index, count) pair per bucket,
    /// the same layout as the binary format.
    /// </summary>
    public class WaveCycleStatisticParameterValue : StatisticsParameterValue
    {
        public WaveCycleStatisticParameterValue(MeasurementParameterBase parameter, PQZStatus status)
            : base(parameter, status)
        {
        }

        public WaveCycleStatisticParameterValue(MeasurementParameterBase parameter, PQZStatus status, WaveCycleStatisticMeasurmentInfo info)
            : base(parameter, status)
        {
            Info = info;
        }

        public WaveCycleStatisticParameterValue(MeasurementParameterBase parameter, PQZStatus status, WaveCycleStatisticMeasurmentInfo info, WaveCycStatValueSampleData[] data)
            : this(parameter, status, info)
        {
            Data = data;
        }

        public WaveCycleStatisticMeasurmentInfo Info { get; private set; }

        public WaveCycStatValueSampleData[] Data { get; private set; }

        /// <summary>
        /// The data in its list form (see the class summary).
        /// </summary>
        public List<float> ConvertDataToListFormat()
        {
            List<float> list = new List<float>();
            foreach (WaveCycStatValueSampleData sample in Data)
            {
                list.Add(sample.SampleData.Count);
                foreach (KeyValuePair<uint, uint> pair in sample.SampleData)
                {
                    list.Add(pair.Key);
                    list.Add(pair.Value);
                }
            }
            return list;
        }

        /// <summary>
        /// Fills the data from its list form (see the class summary); Info gives the number of
        /// sample positions.
        /// </summary>
        public void ConvertListToData(List<float> list)
        {
            Data = new WaveCycStatValueSampleData[Info.NumOfWaveSamples];
            int index = 0;
            for (int i = 0; i < Data.Length; i++)
            {
                Data[i] = new WaveCycStatValueSampleData();
                int numOfBuckets = (int)list[index++];
                for (int j = 0; j < numOfBuckets; j++)
                {
                    Data[i].AddIndexAndCounter((uint)list[index], (uint)list[index + 1]);
                    index += 2;
                }
            }
        }
    }
}
