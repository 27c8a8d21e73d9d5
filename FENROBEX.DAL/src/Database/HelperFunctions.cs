namespace FENROBEX.DAL.Database
{
    /// <summary>
    /// Static helpers for storage code; BoolToByte maps true to 1 and false to 0 for byte-typed
    /// columns.
    /// </summary>
    public class HelperFunctions
    {
        /// <summary>
        /// Converts bool to byte .
        /// </summary>
        public static byte BoolToByte(bool prmValue) { return prmValue ? (byte)1 : (byte)0; }
    }
}
