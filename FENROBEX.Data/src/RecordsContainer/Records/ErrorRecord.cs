using FENROBEX.Data.Common;
using System;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// Error record holding the command status
    /// </summary>
    public class ErrorRecord : FENROBEXStatusRecordeBase
    {
        #region Constructor

        /// <summary>
        /// The status is kept by the base class; this record adds only a read-only view of it.
        /// </summary>
        public ErrorRecord(Guid? objectID, PQZStatus status) : base(objectID, RecordType.ErrorRecord, status)
        {        
        }

        #endregion //Constructor

        /// <summary>
        /// Error status
        /// </summary>
        public PQZStatus Status { get { return _status; } }
    }
}
