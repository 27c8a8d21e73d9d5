using System;

namespace FENROBEX.Data.Configurations.Enums
{
    public enum FENROBEXType : UInt16
    {
        /// <summary>
        /// Values are explicit and backed by UInt16, so they can be stored without depending on
        /// member order.
        /// </summary>
        UNKNOWN = 0,
        INT1 = 1,
        UINT1 = 2,

        INT2 = 3,
        UINT2 = 4,

        INT4 = 5,
        UINT4 = 6,

        INT8 = 7,
        UINT8 = 8,

        REAL4 = 9,
        REAL8 = 10,

        STRING = 11,

        BOOL = 12,

        PQZTIME = 13,

        IMAGE = 14,

        /// <summary>
        /// The V-prefixed types have variable size, so their length must come with the data, unlike
        /// the fixed-width types above.
        /// </summary>
        VSTRING = 15, //Variable size string

        VINT1 = 16, //Variable size array of  byte

        VINT4 = 17,

        VUINT2 = 18,

        VUINT4 = 19,

        VREAL4 = 20,

        VREAL8 = 21,

        /// <summary>
        /// The upper 32 bits of the uint64 index hold the timestamp in the ION epoch.
        /// </summary>
        INT4M10K_ION = 22, //ION meters - they transmit values as timestamp in ion epoch, and precalculated uint64 index where uppper 32 bits is the timestamp 

        VINT8 = 23,

        /// <summary>
        /// Spceial type for Schneider gateway
        /// </summary>
        QUADPF_SCHNEIDER =24,
        VBINARY = 25,
        VBOOLEAN = 26,

        /// <summary>
        /// Register value types of the Modbus library (FENROBEX.Modbus): Bool is a flag read as one
        /// byte, BinaryArray a list of floats (phasor amplitude and angle pairs), Int64Array the raw
        /// register bytes, ToDoWaveData two 16-bit halves joined in decimal, and
        /// UnsignedFloatGenericFormat_0_1 a power factor folded into -1..1.
        /// </summary>
        Bool = 27,
        BinaryArray = 28,
        Int64Array = 29,
        ToDoWaveData = 30,
        UnsignedFloatGenericFormat_0_1 = 31,
        Bitset = 32,
        ListByte = 33,
        ListInt16 = 34,
        ListUInt64 = 35,

        /// <summary>
        /// Register types of devices read over Modbus ASCII.
        /// </summary>
        shortflag = 36,
        longflag = 37,
        longint = 38,
        shortfloat = 39,
        doubleint = 40,
        int32 = 41,
        doubledouble = 42,
        longlong = 43,
        bitfield = 44,
        aschar = 45,
        byte4 = 46,
        bool_value = 47,
        datetime = 48,

        /// <summary>
        /// The summary resolutions list configuration, whose value may be empty.
        /// </summary>
        SummaryResolutionsList = 49,

        /// <summary>
        /// An ASCII text value of the declared length (device parameter blocks).
        /// </summary>
        ASCII = 50,
        BinaryU,
        COMPONENT,
        Discrete,
        None,
        ZERO_SHORT,
        Vector_IntegerValue_Array_Int16,
        Network,
        Decimal,
        GUID,
        NotAssigned,
        GenericNumeric,
        VoltageRationNumeric,
        VoltageRatioPercentage,
        TIMESPAN,
        NAV_X_X_STRING,
        TimeSpan,
        GeographicCoordinates,
        IntUnsigned,
        PQZDeviceID,
        PQZServerID,
        PQZUserID,
        PQZGUIID,
        ChannelLink,
        Number,
        List,
        XML,
        All,
        ENUM,
        // Names the server and other parts use.
        NoValue,
        Int16,
        NetTime,
        NA,
        Duration,
        RANGE,
        Numeric,
        ARRAY,
        CHAR,
        UINT64,
        Char,
        Bin,
        PF,
        UUID,
        BIN000,
        BIN00F,
        Event,
        VARCHAR,
        WORD,
        INTEGER,
        SINGLELINESTRING,
        BINARY,
        GENERAL_ARRAY,
        NullableFENROBEXType,
        BoolFENROBEXType,
        ULInt,
        ArrayString,
        LocalizedString,
        Lst_String,
        FENROBEXGuid,
        FileConverter,
        FileConverterComponent,
        Text,
        StringCollection,
        ServerObject,
        Stream,
        CUSTOM,
        PQTYPE_UINT,
        PQTYPE_IPV4,
        WILDCARD,
        _DOUBLE,
        _LIST_DOUBLE,
        _LIST_INT32,
        uShort,
        Enumeration,
        IntArray,
        UShortArray,
        DoubleArray,
        RealTimeTrigger,
        Object,
        FENROBEX_INT,
        FENROBEX_DOUBLE,
        FENROBEX_INT_ARRAY,
        FENROBEX_DOUBLE_ARRAY,
        FENROBEX_BYTE,
        FENROBEX_FLOAT,
        FENROBEX_BOOLEAN,
        FENROBEX_SHORT,
        SingleFloat,
        DoubleFloat,
        SubHWDetection,
        MultipleString,
        M4,
        Init,
        LogicalObjectType_Component,
        Blob,
        Location,
        PqNotificationServer,
        FundamentalAmplitude,
        SGL,
        Fix,
        UIntEnum,
        FENROBEX_DATA_ARRAY_FLOAT,
        FMAT_TYPE_CHAR,
        Flags,
        Alarms,
        BitString,
        ByteType,
        BooleanValue,
        StringType,
        SingleFeeder,
        StringValueList,
        UInt8Extended,
        Client,
        Log,
        QBool,
        QString,
        UI1,
        System,
        FENROBEX_ENUM,
        FLOATING_POINT,
        String_Base64,
        StringListContainer,
        EMAIL_ADDRESS,
        ZBYTE,
        SHORT,
        UINTEGER,
        UTF8STRING,
        TAG,
        Type3


    }
}
