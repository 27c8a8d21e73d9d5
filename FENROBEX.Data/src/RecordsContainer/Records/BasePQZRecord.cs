/*
 * Holds a base PQZ reply: the requested and stored start and end times, a command status and a
 * list of data chunks, and reports its byte size from them. The constructor starts with an empty
 * chunk list and leaves the times and status at their defaults, so callers fill everything through
 * the read-write properties.
 */
using System;
using System.Collections.Generic;
using TelroLor;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class BasePQZRecord : FENROBEXRecordBase
    {
        private PQZDateTime _StartTime;
        private PQZDateTime _EndTime;
        private PQZDateTime _DBStartTime;
        private PQZDateTime _DBEndTime;
        private List<ChunkData> _Chunks;
        private PQZStatus _Status;	//command status Timeout of any other parameter that has to do with command status

        public BasePQZRecord(Guid? compID)
            : base(compID, RecordType.BasePQZ)
        {
            _Chunks = new List<ChunkData>();
        }


        #region Property

        public PQZDateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        public PQZDateTime EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        public PQZDateTime DBStartTime
        {
            get { return _DBStartTime; }
            set { _DBStartTime = value; }
        }

        public PQZDateTime DBEndTime
        {
            get { return _DBEndTime; }
            set { _DBEndTime = value; }
        }

        public List<ChunkData> Chunks
        {
            get { return _Chunks; }
            set { _Chunks = value; }
        }

        public PQZStatus Status
        {
            get { return _Status; }
            set { _Status = value; }
        }		//command status Timeout of any other parameter that has to do with command status

        #endregion Property

        /// <summary>
        /// Adds each chunk's own byte count, then a fixed 36 bytes for four 8-byte times and a
        /// 4-byte status. For example, chunks of 100 and 50 bytes give 186, and no chunks give 36.
        /// A null list set through Chunks makes the loop throw.
        /// </summary>
        public override long GetSizeInBytes()
        {
            long recordBytesCount = 0;
            foreach (ChunkData chunk in this._Chunks) // Calculate bytes
                recordBytesCount += chunk.GetSizeInBytes();

            recordBytesCount += 8 + 8 //Start + End Times
                                + 8 + 8 //DB Start + End Times
                                + 4; //Status

            return recordBytesCount;
        }
    }
}
