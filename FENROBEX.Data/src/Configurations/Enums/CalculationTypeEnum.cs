/*
 * Int-backed list of calculation and data-source modes; the first three are pinned to 0, 1 and 2.
 */
namespace FENROBEX.Data.Configurations.Enums
{
    public enum CalculationTypeEnum
    {
        AUTOMATIC = 0,
        FORCE_RAW_DATA = 1,
        FORCE_DB_DATA = 2,
        /// <summary>
        /// Interpolar and every later member take implicit values counting on from 3, so Raw is 4
        /// and Rms is 40; inserting a member here shifts every later value.
        /// </summary>
        Interpolar,
        // Names the server and other parts use.
        Raw,
        Indirect,
        Regular,
        BaseRequest,
        Average,
        Maximum,
        Minimum,
        PerReportingInterval,
        BinaryOnly,
        RawData,
        LastValue,
        None,
        InstantaneousValues,
        KeepOriginalData,
        Original,
        NonFlagged,
        AggregateStatistics,
        EnergyStudy,
        Normal,
        Calculate,
        WaveForm,
        PQPCC,
        FFT,
        MaximumPQ,
        RealTime,
        Changed,
        ExcludingBadData,
        OnlyBinaryData,
        Trend,
        SnapShot,
        ALL_DATA,
        Delta,
        Binary,
        CalculativeOnly,
        DbOnly,
        NetworkFeeders,
        Rms
    }
}
