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
        VBOOLEAN = 26


    }
}
