namespace FENROBEX.Server.DataBase.Data
{
    /// <summary>
    /// Represents database column data types
    /// </summary>
    public enum DBDataType
    {
        /// <summary>
        /// String is 0, and the rest count up implicitly, from Integer at 1 to Byte at 10.
        /// </summary>
        String = 0,
        Integer ,
        Long,
        Decimal,
        Real,
        Float,
        Double,
        DateTime,
        Boolean,
        ByteArray,
        Byte,
        // Names the server and other parts use.
        Unassigned,
        Currency
     }
}
