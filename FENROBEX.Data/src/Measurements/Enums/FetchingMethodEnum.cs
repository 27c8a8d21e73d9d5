using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Enumeration of Fetching/Calculation methods for measurements
    /// </summary>
    public enum FetchingMethodEnum
    {
        /// <summary>
        /// Do not calculate
        /// </summary>
        [LocalizedDescription("Common_Measurements_Fetching_Method_NO_FETCH_AND_CALC", "Do not calculate")]
        NO_FETCH_AND_CALC = 0,

        /// <summary>
        /// Fetch instant from device
        /// </summary>
        [LocalizedDescription("Common_Measurements_Fetching_Method_FETCH_INSTANT", "Fetch instant from device")]
        FETCH_INSTANT,

        /// <summary>
        /// Fetch historical from device
        /// </summary>
        [LocalizedDescription("Common_Measurements_Fetching_Method_FETCH_HISTORICAL", "Fetch historical from device")]
        FETCH_HISTORICAL,


        /// <summary>
        /// Receive report from device
        /// </summary>
        [LocalizedDescription("Common_Measurements_Fetching_Method_FETCH_REPORT", "Receive report from device")]
        FETCH_REPORT,

        /// <summary>
        /// Calculate historical by server
        /// </summary>
        [LocalizedDescription("Common_Measurements_Fetching_Method_CALC_HISTORICAL", "Calculate historical by PQ server")]
        CALC_HISTORICAL,


        /// <summary>
        /// Calculated by device
        /// </summary>
        [LocalizedDescription("Common_Measurements_Fetching_Method_AUTO_FETCH", "Calculated by device")]
        AUTO_FETCH,


        /// <summary>
        /// Calculated by server
        /// </summary>
        [LocalizedDescription("Common_Measurements_Fetching_Method_AUTO_CALC", "Calculated by PQ server")]
        AUTO_CALC,

        /// <summary>
        /// Do not calculate and delete all historical at server side
        /// </summary>
        [LocalizedDescription("Common_Measurements_Fetching_Method_NONE_AND_DELETE", "Do not calculate and delete historical data")]
        NONE_AND_DELETE,
        Average,
        RecalcOldStored,
        Delete,
        Zero,
        CreateOnce,
        OnConfigurationChange,
        CreateOnDemand,
        FetchOnDevice,
        AutomaticCreate,
        AutomaticFetch,
        TransferedFromServer,
        DoNotCalculateHistoricalFromServer,
        DoNotCalculatAndDeleteHistoricalData,
        GetHistoricalAndCompareToRMSHalfCycle,
        CalculateHistoricalByServer,
        DeviceFetch,
        Calculation,
        OPCFetch,
        Auto,
        NonPresent,
        // Names the server and other parts use.
        TakeFromPQSoftware,
        PurelyReady,
        Fetch4,
        FetchEvents,
        FetchBuffer,
        FetchBinary,
        HistoricalData,
        InstantData,
        BinaryOnly,
        Instant,
        InstantWithoutSync,
        PQZIPFetch,
        Automatic,
        Inc,
        Calculate,
        Forbidden,
        Historical,
        Report,
        NotExist,
        Summary,
        Extended,
        Binaries,
        BinariesRegen,
        NONE,
        Binary_On_Demand,
        OnLine,
        DisplayInLVS,
        Binary,
        InstantWithReport,
        ApplyingAvgCalculationType,
        ROWSDevice,
        Custom,
        ROWSDatabase
    }
}
