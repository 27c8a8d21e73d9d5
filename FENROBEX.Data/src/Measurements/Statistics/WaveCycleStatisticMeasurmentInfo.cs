using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Data.Measurements.Statistics
{
    /// <summary>
    /// How wave-cycle statistics are laid out: the nominal, the value range cut into buckets
    /// (0..MaxPossibleBucketIndex) and the number of sample positions in a cycle.
    /// </summary>
    public class WaveCycleStatisticMeasurmentInfo
    {
        public WaveCycStatFormat Format { get; set; }

        public float Nominal { get; set; }

        public uint MaxPossibleBucketIndex { get; set; }

        public float MinRange { get; set; }

        public float MaxRange { get; set; }

        public uint NumOfWaveSamples { get; set; }
    }
}
