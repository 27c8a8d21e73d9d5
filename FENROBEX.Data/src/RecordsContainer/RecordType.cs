/*
 * Holds the numeric codes for record kinds, plus small enums for request priority and the layout
 * of statistics data. RecordType values are set by hand and are not in sorted order, so check any
 * new value against all the others before adding it.
 */
namespace FENROBEX.Data.RecordsContainer
{
    /// <summary>
    /// In every pair shown, the plain name is the Get code plus 0x64. For example, GetInstantData
    /// 0x1 pairs with InstantData 0x65, and ObjectsRequest 0x18 pairs with ObjectsResponse 0x7C.
    /// </summary>
    public enum RecordType
    {
        GetInstantData = 0x1,
        GetBaseData = 0x2,
        SetBaseData = 0x19,
        GetEvents = 0x5,
        GetStatistics = 0x6,
        GetBasePQZ = 0x8,
        GetPushEvents = 0xD,
        SetInstantConfiguration = 0x14,
        GetInstantConfiguration = 0x15,
        GetBaseConfiguration = 0x16,
        OperationRequest = 0x17,
        ObjectsRequest = 0x18,
        ErrorRecord = 0x32,
        InstantData = 0x65,
        BaseData = 0x66,
        PQZFileRecord = 0x6B,
        BasePQZ = 0x6C,
        Events = 0x69,
        Statistics = 0x6A,
        PushEvents = 0x71,
        InstantConfiguration = 0x79,
        BaseConfiguration = 0x7A,
        ObjectsResponse = 0x7C,
        OperationResponse = 0x7B,
        /// <summary>
        /// None is -1, below every other member. The hex block ends at 0x7C (124), and the decimal
        /// block starts at 125, so the two ranges do not overlap.
        /// </summary>
        None = -1,
        // Names the server and other parts use.
        SetInstantData = 125,
        AlarmConfiguration = 126,
        Error = 127,
        AlarmData = 128,
        PQZipFile = 129,
        Comtrade = 130,
        EventRecord = 131,
        SetBaseDataRecord = 132,
        GetBaseConfigurationRecord = 133,
        ERROR = 134,
        STD_RAW_DATA_RECORD = 135,
        GetPQZFile = 136,
        GET_NOISE_ANALYSIS = 137,
        ErrorMessage = 138
    }

    public enum RequestPriority
    {
        High = 0,
        Medium = 1,
        Low = 2
    }

    public enum StatisticsDataFormat : byte
    {
        Regular = 0,
        WaveCyc = 1
    }

    public enum WaveCycStatFormat : byte
    {
        Linear = 0,
        // Names the server and other parts use.
        FLOATS_ARRAY = 1,
    }
}
