/*
 * Requests base PQZ data between two Int64 times. The constructor doesn't set IsEventsOnly, so it
 * stays false until assigned.
 */
using System;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class GetBasePQZRecord : FENROBEXRecordBase 
    {
        #region Property

        public Int64 StartTime { get; set; }

        public Int64 EndTime { get; set; }
        public bool IsEventsOnly { get; set; }
        #endregion Property

        public GetBasePQZRecord(Guid? objectID, Int64 startTime, Int64 endTime)
            : base(objectID, RecordType.GetBasePQZ)
            {
                this.StartTime = startTime;
                this.EndTime = endTime;
            }
    }
}
