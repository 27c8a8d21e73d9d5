/*
 * An IOException subtype with a parameterless and a message constructor.
 */
using System.IO;

namespace FENROBEX.Compression.Zlib
{
    public class ZStreamException : IOException
    {
        public ZStreamException()
        {
        }

        public ZStreamException(string s) : base(s)
        {
        }
    }
}
