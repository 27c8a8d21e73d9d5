/*
 * Holds boolean flags that a caller sets to choose which groups of measured parameters to collect;
 * the struct itself has no logic.
 */
using FENROBEX.Node.Common.Data;
namespace FENROBEX.Node.DataCoordinator
{
    /// <summary>
    /// Being a struct, assigning or passing it copies every flag, so changing a copy leaves the
    /// original unchanged, and a default instance has all flags false.
    /// </summary>
    public struct ParametersCollectionConfiguration
    {
        public bool IsClassANeeded;
        public bool IsCycleByCycleNeeded;
        public bool IssCycleByCycleRMSHarmonicNeeded;
        public bool IsCycleByCycleHarmonicPowerNeeded;
        public bool IsWaveformAndCrestFatorNeeded;
        public bool IsHarmonicGroupNeeded;
        public bool IsHarmonicSubGroupNeeded;
        public bool IsInterHarmonicNeeded;
        public bool IsInterHarmonicGroupNeeded;
        public bool IsInterHarmonicSubGroupNeeded;
        public bool IsNoneSupportedClassAParameters;
        public bool IsClassACurrentNeeded;
        public bool IsStatisticNeeded;  
        public bool IsFrequencyCycleByCycleStatisticsNeeded;
        /// <summary>
        /// The two aggregation intervals have separate flags, so either, both or neither may be
        /// set.
        /// </summary>
        public bool Is3SecAggregationNeeded;
        public bool Is10MinAggregationNeeded;
        public bool IsFrequencyWithFFTFilterNeeded;
        public bool IsCycleByCyclePowerNeeded;
        public bool IsCycleByCyclePowerHarmonicsNeeded;
        public bool IsCycleByCyclePowerFundamentalNeeded;
        public bool IsClassAPowerNeeded;
        public bool IsClassAPowerHarmonicsNeeded;
        public bool IsClassAPowerFundamentalNeeded;
        public bool IsInterHarmonicAngleNeeded; 
    }
}
