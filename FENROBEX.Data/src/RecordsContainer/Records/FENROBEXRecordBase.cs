/*
 * Base for records exchanged through the record containers. It carries an index, an optional
 * target object ID, a record type, a session ID and a user name. Equals compares index, type,
 * object ID and session ID but not UserName. Subclasses check their own fields first and then call
 * base.Equals. GetHashCode uses the index alone, which stays consistent because equal records
 * always share an index.
 */
using System;
namespace FENROBEX.Data.RecordsContainer.Records
{
    public class FENROBEXRecordBase
    {
        private int _recordID;
        private Guid? _objectID;
        /// <summary>
        /// Protected so that subclasses can replace the type after construction, as
        /// PushEventsRecord does.
        /// </summary>
        protected RecordType _recordType;
        private Guid _sessionID;

        public FENROBEXRecordBase(Guid? objectID, RecordType recordType)
        {         
            _objectID = objectID;
            _recordType = recordType;
        }

        /// <summary>
        /// Gets or sets the record index.
        /// </summary>
        /// <value>The record index.</value>
        public int RecordIndex
        {
            get
            {
                return _recordID;
            }
            set
            {
                _recordID = value;
            }
        }

        /// <summary>
        /// The ID of the target object
        /// </summary>
        /// <value>The Object I.</value>
        public Guid? ObjectID
        {
            get
            {
                return _objectID;
            }
            set
            {
                _objectID = value;
            }
        }

        /// <summary>
        /// Gets the type of the record.
        /// </summary>
        /// <value>The type of the record.</value>
        public RecordType RecordType
        {
            get
            {
                return _recordType;
            }
        }
        public Guid SessionID
        {
            get { return _sessionID; }
            set { _sessionID = value; }
        }

        public string UserName { get; set; }

        /// <summary>
        /// Size estimate used by subclasses that override it; StatisticsRecord counts its values.
        /// </summary>
        public virtual long GetSizeInBytes()
        {
            return 0;
        }

        public override bool Equals (object obj)
        {
            FENROBEXRecordBase second = obj as FENROBEXRecordBase;
            if (second == null) {
                return false;

            }
              
            if (!_recordID.Equals(second.RecordIndex))
                return false;

            if (!_recordType.Equals(second.RecordType))
                return false;

            // Two null IDs count as equal, while a null ID against a set one does not. Two set IDs
            // compare by Guid value.
            if ((_objectID == null || second.ObjectID == null)) {

                if ((_objectID == null && second.ObjectID != null) || (_objectID != null && second.ObjectID == null))
                    return false;


            } else if (!_objectID.Equals(second.ObjectID))
                return false;

            if (!_sessionID.Equals(second.SessionID))
                return false;

            return true;
        }

        /// <summary>
        /// Index-only hash: records that differ only in type or session fall into the same bucket,
        /// which Equals then separates.
        /// </summary>
        public override int GetHashCode ()
        {
            return _recordID.GetHashCode ();
        }
    }
}
