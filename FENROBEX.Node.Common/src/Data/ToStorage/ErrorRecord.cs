using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    /// <summary>
    /// Represents a data record that is defined by the client to correspond a part of the binary data in the
    /// corrupted file
    /// </summary>
    public class ErrorRecord : FENROBEX.Server.Common.Data.DataRecord
    {
        /// <summary>
        /// Public field that the constructor sets to an empty list, so it is never null at first.
        /// </summary>
        public List<byte> BinaryData;

        public ErrorRecord()
        : base()
        {
            // Declared in DataRecord. The empty list is created here so that invalid-data entries
            // can be added straight away.
            _InvalidData = new List<string>();
            BinaryData = new List<byte>();
        }
    }
}
