using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Reports
{
    /// <summary>
    /// Data type of a parameter.
    /// </summary>
    [DataContractAttribute()]
    public enum ParameterType
    {
        /// <summary>
        /// 32-bit integer.
        /// </summary>
        [EnumMember()]
        Int,
        /// <summary>
        /// 64-bit floating-point number.
        /// </summary>
        [EnumMember()]
        Double,
        /// <summary>
        /// 32-bit floating-point number.
        /// </summary>
        [EnumMember()]
        Float,
        /// <summary>
        /// Fixed-point decimal value.
        /// </summary>
        [EnumMember()]
        Decimal,
        /// <summary>
        /// String value.
        /// </summary>
        [EnumMember()]
        String,
        /// <summary>
        /// Collection of strings.
        /// </summary>
        [EnumMember()]
        StringList,
        /// <summary>
        /// Boolean value.
        /// </summary>
        [EnumMember()]
        Bool,
        /// <summary>
        /// Character value.
        /// </summary>
        [EnumMember()]
        Char,
        /// <summary>
        /// Time and date value.
        /// </summary>
        [EnumMember()]
        DateTime,
        /// <summary>
        /// Time span value.
        /// </summary>
        [EnumMember()]
        TimeSpan,
        /// <summary>
        /// A list item with one or more selections.
        /// </summary>
        [EnumMember()]
        List,
        /// <summary>
        /// Unknown data type.
        /// </summary>
        [EnumMember()]
        Unknown,
        // Names the server and other parts use.
        Long,
        BooleanParam,
        CharParam,
        DateTimeParam,
        DecimalParam,
        DoubleParam,
        FloatParam,
        IntegerParam,
        StringParam,
        TimeSpanParam,
        DiscreteParamWithValsId,
        DiscreteParamWithVals,
        ArrayString,
        Time
    }
}
