using System;
using System.Collections.Generic;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// A File Record contains the data of an entire PQZ file decomposed on usable chunk data.
    /// The ID of the record is the sessionID this File Record belongs to.
    /// </summary>
    public class PQZFileRecord : FENROBEXRecordBase
    {

        /// <summary>
        /// Equals is not overridden, so two file records with the same index, type, object and
        /// session compare equal whatever their chunks. GetSizeInBytes stays 0.
        /// </summary>
        private List<ChunkData> _Chunks;

        /// <summary>
        /// Called from the Scada for sending this PQZFileRecord to the client side of DataSession elements
        /// </summary>
        public PQZFileRecord(Guid? objectID) : base(objectID, RecordType.PQZFileRecord)
        {
            _Chunks = new List<ChunkData>();
        }

        /// <summary>
        /// List of ChunkData contained in this File Record. Comprises all the chunks in the PQZ file.
        /// </summary>
        public List<ChunkData> Chunks
        {
            get { return _Chunks; }
            // The setter can replace the list with any value, including null.
            set { _Chunks = value; }
        }

    }

}
