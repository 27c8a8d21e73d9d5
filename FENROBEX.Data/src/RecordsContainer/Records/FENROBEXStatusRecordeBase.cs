/*
 * Adds a mutable PQZStatus to the base record; the two-argument constructor starts it at
 * PQZStatus.OK. The inherited Equals ignores Status, so subclasses compare it themselves, as
 * OperationResponseRecord does.
 */
using System;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.RecordsContainer.Records
{
	public class FENROBEXStatusRecordeBase : FENROBEXRecordBase
    {
        protected PQZStatus _status;
        public FENROBEXStatusRecordeBase(Guid? objectID, RecordType recordType) : this(objectID, recordType, PQZStatus.OK) {}

        public FENROBEXStatusRecordeBase(Guid? objectID, RecordType recordType, PQZStatus status) : base(objectID, recordType)
        {
            _status = status;
        }

        public PQZStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
