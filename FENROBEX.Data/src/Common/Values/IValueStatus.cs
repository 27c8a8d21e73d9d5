/*
 * Gives data values a status: DataValueStatus lists the possible states as bytes, and IValueStatus
 * lets any type expose one through a read-write Status property. Members 0 to 9 have explicit
 * values; None continues implicitly at 10, and the list ends at UnknownDestorted = 65.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Common.Values
{
    /// <summary>
    /// Indicates the status of data value
    /// </summary>
    public enum DataValueStatus : byte
    {
        /// <summary>
        /// OK = 0 is what an unassigned DataValueStatus field holds, so a value whose status was
        /// never set reads as OK.
        /// </summary>
        [LocalizedDescription("Common_DataValueStatus_OK", "OK")]
        OK = 0,

        [LocalizedDescription("Common_DataValueStatus_HOLE", "Hole")]
        HOLE = 1,

        [LocalizedDescription("Common_DataValueStatus_FLAG_MISSED_DATA", "Flag - missed data")]
        FLAG_MISSED_DATA = 2,

        [LocalizedDescription("Common_DataValueStatus_FLAG_EVENT", "Flag - event")]
        FLAG_EVENT = 3,

        [LocalizedDescription("Common_DataValueStatus_FLAG_USER_DEFINE", "Flag - user define")]
        FLAG_USER_DEFINE = 4,

        [LocalizedDescription("Common_DataValueStatus_AVAILABILITY_SKIP", "Data skip")]
        AVAILABILITY_SKIP = 5,
        
        /// <summary>
        /// NOAP = 6 is the last member with LocalizedDescription; Flagged, Bad and everything after
        /// them carry none.
        /// </summary>
        [LocalizedDescription("Common_DataValueStatus_AVAILABILITY_DATA_NOT_APPLICABLE", "Data not applicable")]
        NOAP = 6,
        Flagged = 7,
        Bad = 8,

        /// <summary>
        /// A valid value taken from down-sampled current data.
        /// </summary>
        CurrentDataDownsampling = 9,
        None,
        Unknown,
        // Names the server and other parts use.
        Success,
        Valid,
        Invalid,
        BadData,
        InsufficientData,
        Not_Available,
        Good,
        DangerUsage,
        NaNEmpty,
        NoData,
        ManualOperation,
        NotSet,
        NotValid,
        Virtual,
        Real,
        Unacceptable,
        FunctionalPerformanceImpairment,
        InvalidMeasurement,
        NotEvaluated,
        FlaggedRC,
        NoConfigurationConnection,
        CorrectedData,
        /// <summary>
        /// MissingData = 34, Missing = 35, DataHole = 36 and HoleData = 38 are separate from HOLE =
        /// 1 and FLAG_MISSED_DATA = 2, so a check for one does not cover the others.
        /// </summary>
        MissingData,
        Missing,
        DataHole,
        ValueChangeNoChangeIndicator,
        HoleData,
        ReadError,
        WaitForData,
        NoDataValue,
        Exception,
        ValueNoDataFlag,
        OutOfRange,
        NotFlagged,
        NotExist,
        Normal,
        NOT_VALID_DATA,
        otherError,
        UNINITIALIZED,
        MeasureError,
        Visible,
        CalculationWarning,
        Okay,
        Measured,
        InvalidValueError,
        ConnectionFailure,
        ForNowUnused,
        NA,
        Inferred,
        Empty,
        Corrupted,
        Value,
        DataExist,
        UnknownDestorted
    }

    /// <summary>
    /// Represents a VALUE_STATUS interface
    /// </summary>
    public interface IValueStatus
    {
        /// <summary>
        /// Both accessors are required, so any code holding an IValueStatus can read the status and
        /// also overwrite it.
        /// </summary>
        DataValueStatus Status { get; set; }
    }
}
