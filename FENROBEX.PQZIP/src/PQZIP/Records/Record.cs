/*
 * Base for PQZIP records, holding the record type set by subclasses, a length that starts at zero
 * and a lazily built list of invalid data messages.
 */
using System.Collections.Generic;

namespace FENROBEX.PQZIP.Records
{
    public class Record
    {
        #region Private and Protected Members
        protected int _RecordLength;
        protected int _RecordType;
        protected List<string> _InvalidData;
        #endregion

        public List<string> InvalidData
        {
            get
            {
                // The getter never returns null: after the list is set to null, the next read
                // creates a new empty list.
                if (_InvalidData == null)
                {
                    _InvalidData = new List<string>();
                }
                return _InvalidData;
            }
            set
            {
                _InvalidData = value;
            }
        }

        public int RecordType
        {
            get { return _RecordType; }
        }

        public int RecordLength
        {
            get { return _RecordLength; }
            set { _RecordLength = value; }
        }

        public Record()
        {
            _RecordLength = 0;
            _InvalidData = null;
        }
    }
}
