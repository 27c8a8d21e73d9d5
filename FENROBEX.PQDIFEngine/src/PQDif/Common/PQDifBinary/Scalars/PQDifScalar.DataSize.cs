namespace FENROBEX.PQDif.Common.PQDifBinary.Scalars
{
    public partial class PQDifScalar<T>
    {
        /// <summary>
        /// The size in bytes of the value as ToByteArray writes it (byte 1, short/ushort/char 2,
        /// int/uint/float 4, long/ulong/double 8); other types throw as ToByteArray does.
        /// </summary>
        public int DataSize
        {
            get { return ToByteArray().Length; }
        }
    }
}
